/*
 * Displays one tag as a clickable label that accepts drops of files or last.fm music links and
 * passes them to a SubmissionManager along with this control's submit type, tag mode and value.
 * Reinitialize stores that state and derives the tooltip, name, caption, colour and font from it.
 * The drag and mouse handlers are wired on both the inner label and the control itself, because
 * the label fills the control. Font and colour changes, made from the context menu or in code,
 * resize the control and raise PropertiesChanged so a host can react.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using log4net;
using System.Text.RegularExpressions;
using System.Web;
using TagBar.Properties;
using TagBar.LastFm;

namespace TagBar.GUI
{
    public class TagControl : UserControl
    {
        #region Logging Support

        private static readonly ILog log = LogManager.GetLogger(typeof(TagControl));

        #endregion Logging Support

        /// <summary>
        /// Reinitialize sets these, and the drop handler reads them. A control built with the
        /// parameterless constructor has no SubmissionManager until Reinitialize runs.
        /// </summary>
        private SubmissionManager submissionManager;
        private ConfigurationManager config;
        private string categoryName;
        private string tagItemName;
        private string tagItemValue;
        /// <summary>
        /// Decides the tooltip, the config colour and font, and which kinds of last.fm link
        /// DragEnter accepts.
        /// </summary>
        private SubmitType submitType;
        private TagMode tagMode;

        private IContainer components;
        private Label labelText;
        private ToolTip toolTip;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem selectFontToolStripMenuItem;
        private ToolStripMenuItem selectColorToolStripMenuItem;
        private ColorDialog colorDialog;
        private FontDialog fontDialog;

        public string CategoryName
        {
            get { return categoryName; }
            set { categoryName = value; }
        }

        public string TagItemName
        {
            get { return tagItemName; }
            set { tagItemName = value; }
        }

        public string TagItemValue
        {
            get { return this.tagItemValue; }
            set { this.tagItemValue = value; }
        }

        public Color TextColor
        {
            get { return labelText.ForeColor; }
            set { labelText.ForeColor = value; }
        }

        /// <summary>
        /// Keeps the label caption and the control's own Text in step, so either can be read back.
        /// </summary>
        public override string Text
        {
            get { return base.Text; }
            set
            {
                labelText.Text = value;

                base.Text = value;
            }
        }

        public bool ToolStripMenuEnabled
        {
            // Reports whether any context menu is attached. InitializeComponent builds the menu
            // but never attaches it, so this starts false.
            get
            {
                if (ContextMenuStrip == null)
                {
                    return false;
                }

                return true;
            }
            set
            {
                // True attaches the built-in font and colour menu, and false detaches it.
                if (value == true)
                {
                    ContextMenuStrip = contextMenuStrip;
                }
                else
                {
                    ContextMenuStrip = null;
                }
            }
        }

        public event EventHandler PropertiesChanged;
        
        public TagControl()
        {
            InitializeComponent();
        }

        public TagControl(SubmissionManager submissionManager, ConfigurationManager config, string categoryName, string tagItemName, string tagItemValue, SubmitType submitType)
            : this(submissionManager, config, categoryName, tagItemName, tagItemValue, submitType, TagMode.Track)
        {
        }

        /// <summary>
        /// The six-argument overload forwards here with TagMode.Track. InitializeComponent runs
        /// first through this(), so the label and tooltip already exist.
        /// </summary>
        public TagControl(SubmissionManager submissionManager, ConfigurationManager config, string categoryName, string tagItemName, string tagItemValue, SubmitType submitType, TagMode tagMode)
            : this()
        {
            Reinitialize(submissionManager, config, categoryName, tagItemName, tagItemValue, submitType, tagMode);
        }

        /// <summary>
        /// Can be called again to repurpose an existing control. Each call overwrites all stored
        /// state and re-derives the appearance.
        /// </summary>
        public void Reinitialize(SubmissionManager submissionManager, ConfigurationManager config, string categoryName, string tagItemName, string tagItemValue, SubmitType submitType, TagMode tagMode)
        {
            this.submissionManager = submissionManager;
            this.config = config;
            this.categoryName = categoryName;
            this.tagItemName = tagItemName;
            this.tagItemValue = tagItemValue;
            this.submitType = submitType;
            this.tagMode = tagMode;

            // Removing each handler before adding it leaves exactly one subscription after
            // repeated calls. This includes the DragDrop and DragEnter subscriptions that
            // InitializeComponent already made on this control.
            DragDrop -= new DragEventHandler(lblTag_DragDrop);
            DragDrop += new DragEventHandler(lblTag_DragDrop);
            DragEnter -= new DragEventHandler(lblTag_DragEnter);
            DragEnter += new DragEventHandler(lblTag_DragEnter);
            DragLeave -= new EventHandler(lblTag_DragLeave);
            DragLeave += new EventHandler(lblTag_DragLeave);
            
            //Create Tooltip
            string tooltip = String.Empty;
            // The enum value prints by name. Tag in Track mode gives "Tag: Track", a Playlist
            // control with value "Mix" gives "Add to Playlist: Mix", and Love gives "Love".
            switch (submitType)
            {
                case SubmitType.Tag:
                    {
                        tooltip += "Tag: " + tagMode;
                        break;
                    }

                case SubmitType.Playlist:
                    {
                        tooltip += "Add to Playlist: " + TagItemValue;
                        break;
                    }

                default:
                    {
                        tooltip += submitType;
                        break;
                    }
            }
            toolTip.SetToolTip(labelText, tooltip);

            // Built from category, item and value, so category "Genre", item "rock" and value
            // "rock" give "tagControl_Genre_rock_rock".
            Name = "tagControl_" + categoryName + "_" + tagItemName + "_" + tagItemValue;

            labelText.Text = TagItemName;

            // A tag mode or submit type with no case here keeps the label's current colour and
            // font.
            switch (submitType)
            {
                case SubmitType.Tag:
                    {
                        switch (tagMode)
                        {
                            case TagMode.Artist:
                                {
                                    labelText.ForeColor = config.TagTextColorArtist;
                                    // The label has no font of its own and inherits this one.
                                    // Assigning it therefore also raises the label's FontChanged,
                                    // which resizes the control and raises PropertiesChanged.
                                    this.Font = config.TagFontArtist;
                                    break;
                                }

                            case TagMode.Track:
                                {
                                    labelText.ForeColor = config.TagTextColorTrack;
                                    this.Font = config.TagFontTrack;
                                    break;
                                }

                            case TagMode.Album:
                                {
                                    labelText.ForeColor = config.TagTextColorAlbum;
                                    this.Font = config.TagFontAlbum;
                                    break;
                                }

                        }
                        break;
                    }

                case SubmitType.Playlist:
                    {
                        labelText.ForeColor = config.TagTextColorPlaylist;
                        this.Font = config.TagFontPlaylist;
                        break;
                    }

                case SubmitType.Love:
                    {
                        labelText.ForeColor = config.TagTextColorLove;
                        this.Font = config.TagFontLove;
                        break;
                    }

                case SubmitType.Ban:
                    {
                        labelText.ForeColor = config.TagTextColorBan;
                        this.Font = config.TagFontBan;
                        break;
                    }
            }
            // This runs last, after the Text and Font changes have already reset Width to the bare
            // preferred width, and it adds 6 pixels. A preferred width of 40 gives 46.
            Width = labelText.PreferredWidth + 6;
        }

        /// <summary>
        /// DragEnter has already chosen the effect, so this hands the raw data object over
        /// unchanged.
        /// </summary>
        private void lblTag_DragDrop(object sender, DragEventArgs e)
        {
            if (log.IsInfoEnabled) { log.Info("File drop received onto " + TagItemName); }
            submissionManager.Submit(e.Data, submitType, tagMode, TagItemValue);
        }

        private void lblTag_DragEnter(object sender, DragEventArgs e)
        {
            // Makes a drag entering the control look like a hover to subscribers of MouseEnter.
            OnMouseEnter(e);

            bool match = false;
            try
            {
                if (e.Data.GetDataPresent(typeof(System.String)))
                {
                    // Only the first line of a multi-line text drop is examined, after
                    // URL-decoding so escaped characters compare literally.
                    string[] urlDrops = ((string)e.Data.GetData(typeof(System.String))).Split('\n');
                    string UrlAddress = HttpUtility.UrlDecode(urlDrops[0]);
                    List<string> matchStrings = new List<string>();
                    matchStrings.Add(@"http://www.last.fm/music/");
                    matchStrings.Add(@"http://beta.last.fm/music/");

                    Regex regexToMatch = null;
                    foreach (string matchString in matchStrings)
                    {
                        // Each prefix is used as a regex pattern without anchoring, so it can
                        // match anywhere in the string. The Replace below removes every
                        // occurrence, not only the leading one.
                        Regex candidate = new Regex(matchString);
                        if (candidate.IsMatch(UrlAddress))
                        {
                            regexToMatch = candidate;
                            break;
                        }
                    }
                    if (regexToMatch == null)
                    {
                        // Every early return inside the try still passes through the finally.
                        // There match is false, so the effect becomes None.
                        if (log.IsInfoEnabled) { log.Info("A string has been dropped that couldn't be parsed. String=" + UrlAddress); }
                        return;
                    }

                    string[] arrayWebSite = (regexToMatch.Replace(UrlAddress, "")).TrimEnd('/').Split('/');

                    // The prefix and a trailing slash have been stripped, so the segment count
                    // decides the link kind. "Artist" gives 1, "Artist/Album" gives 2 and
                    // "Artist/x/Track" gives 3.
                    switch (arrayWebSite.Length)
                    {
                        // A bare artist link is accepted only by a Tag control in Artist mode.
                        case 1:
                            {
                                // Artist
                                if (!((submitType == SubmitType.Tag) && (tagMode == TagMode.Artist)))
                                {
                                    return;
                                }
                                break;
                            }
                        case 2:
                            {
                                // Album
                                if (!((submitType == SubmitType.Tag) && (tagMode == TagMode.Album)))
                                {
                                    return;
                                }
                                break;
                            }
                        case 3:
                            {
                                // Track or Playlist
                                if (!((submitType == SubmitType.Tag) && (tagMode == TagMode.Track)))
                                {
                                    if (!((submitType == SubmitType.Love) || (submitType == SubmitType.Ban) || (submitType == SubmitType.Playlist)))
                                    {
                                        return;
                                    }
                                }
                                break;
                            }
                        default:
                            {
                                // Zero segments, or more than three, reject the drop.
                                if (log.IsWarnEnabled) { log.Warn("Uneccpected last fm URL: " + urlDrops[0]); }
                                return;
                            }
                    }
                    match = true;
                }

                // Test to see if file was dragged from 
                // Windows Explorer

                else if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    match = true;
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to match drag content on MouseOver", ex);
            }
            finally
            {
                if (match)
                {
                    e.Effect = DragDropEffects.Copy;
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
            }
        }

        private void lblTag_DragLeave(object sender, EventArgs e)
        {
            OnMouseLeave(e);
        }

        /// <summary>
        /// The label covers the whole control, so the mouse handlers re-raise its events as this
        /// control's events. Subscribers to TagControl see them, with this control as sender.
        /// </summary>
        private void labelText_MouseEnter(object sender, EventArgs e)
        {
            OnMouseEnter(e);

        }

        private void labelText_MouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove(e);
        }

        private void labelText_MouseLeave(object sender, EventArgs e)
        {
            OnMouseLeave(e);
        }

        /// <summary>
        /// Raised when the label's fore colour or this control's back colour changes, as wired in
        /// InitializeComponent.
        /// </summary>
        private void properties_changed(object sender, EventArgs e)
        {
            if (PropertiesChanged != null)
            {
                PropertiesChanged(this, new EventArgs());
            }
        }

        private void labelText_TextChanged(object sender, EventArgs e)
        {
            // No padding is added here. Only Reinitialize adds the extra 6 pixels, so a later text
            // change shrinks the control to the bare label width.
            Width = labelText.PreferredWidth;
        }

        /// <summary>
        /// Also reached when this control's Font is set, through the inherited label font, so both
        /// the font dialog and Reinitialize end up here.
        /// </summary>
        private void labelText_FontChanged(object sender, EventArgs e)
        {
            Width = labelText.PreferredWidth;
            if (PropertiesChanged != null)
            {
                PropertiesChanged(this, new EventArgs());
            }
        }

        private void labelText_Click(object sender, EventArgs e)
        {
            this.OnClick(e);
        }

        private void selectFontToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog opens on the current font. Cancelling leaves everything unchanged.
            fontDialog.Font = this.Font;
            if (fontDialog.ShowDialog() == DialogResult.OK)
            {
                this.Font = fontDialog.Font;
            }
        }

        private void selectColorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            colorDialog.Color = TextColor;
            if (colorDialog.ShowDialog() == DialogResult.OK)
            {
                // Setting TextColor changes the label's ForeColor, which raises PropertiesChanged
                // through properties_changed.
                TextColor = colorDialog.Color;
            }
        }

        private void labelText_MouseDown(object sender, MouseEventArgs e)
        {
            this.OnMouseDown(e);
        }

        private void labelText_MouseUp(object sender, MouseEventArgs e)
        {
            this.OnMouseUp(e);
        }

        protected override void Dispose(bool disposing)
        {
            // The tooltip and context menu were created with components as their container, so
            // they are disposed here along with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both the label and the control get AllowDrop and the drag handlers, so drops land
        /// whichever of the two receives them. The "blabla" caption and the 44 by 27 size are
        /// replaced once Reinitialize sets the real text.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelText = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.selectColorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.colorDialog = new System.Windows.Forms.ColorDialog();
            this.fontDialog = new System.Windows.Forms.FontDialog();
            this.selectFontToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelText
            // 
            this.labelText.AllowDrop = true;
            this.labelText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelText.Location = new System.Drawing.Point(0, 0);
            this.labelText.Margin = new System.Windows.Forms.Padding(0);
            this.labelText.Name = "labelText";
            this.labelText.Size = new System.Drawing.Size(44, 27);
            this.labelText.TabIndex = 0;
            this.labelText.Text = "blabla";
            this.labelText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelText.TextChanged += new System.EventHandler(this.labelText_TextChanged);
            this.labelText.MouseLeave += new System.EventHandler(this.labelText_MouseLeave);
            this.labelText.MouseMove += new System.Windows.Forms.MouseEventHandler(this.labelText_MouseMove);
            this.labelText.Click += new System.EventHandler(this.labelText_Click);
            this.labelText.DragDrop += new System.Windows.Forms.DragEventHandler(this.lblTag_DragDrop);
            this.labelText.FontChanged += new System.EventHandler(this.labelText_FontChanged);
            this.labelText.MouseDown += new System.Windows.Forms.MouseEventHandler(this.labelText_MouseDown);
            this.labelText.ForeColorChanged += new System.EventHandler(this.properties_changed);
            this.labelText.MouseUp += new System.Windows.Forms.MouseEventHandler(this.labelText_MouseUp);
            this.labelText.DragEnter += new System.Windows.Forms.DragEventHandler(this.lblTag_DragEnter);
            this.labelText.DragLeave += new System.EventHandler(this.lblTag_DragLeave);
            this.labelText.MouseEnter += new System.EventHandler(this.labelText_MouseEnter);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectFontToolStripMenuItem,
            this.selectColorToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(153, 70);
            // 
            // selectColorToolStripMenuItem
            // 
            this.selectColorToolStripMenuItem.Image = global::TagBar.Properties.Resources.color;
            this.selectColorToolStripMenuItem.Name = "selectColorToolStripMenuItem";
            this.selectColorToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.selectColorToolStripMenuItem.Text = "Select Color";
            this.selectColorToolStripMenuItem.Click += new System.EventHandler(this.selectColorToolStripMenuItem_Click);
            // 
            // colorDialog
            // 
            this.colorDialog.FullOpen = true;
            // 
            // selectFontToolStripMenuItem
            // 
            this.selectFontToolStripMenuItem.Image = global::TagBar.Properties.Resources.font;
            this.selectFontToolStripMenuItem.Name = "selectFontToolStripMenuItem";
            this.selectFontToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.selectFontToolStripMenuItem.Text = "Select Font";
            this.selectFontToolStripMenuItem.Click += new System.EventHandler(this.selectFontToolStripMenuItem_Click);
            // 
            // TagControl
            // 
            this.AllowDrop = true;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.labelText);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "TagControl";
            this.Size = new System.Drawing.Size(44, 27);
            this.BackColorChanged += new System.EventHandler(this.properties_changed);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.lblTag_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.lblTag_DragEnter);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
