/*
 * Runs a small always-on-top bar window whose category combo box switches between panels of tag
 * controls, with an info box window kept right-aligned just below it and an optional tray icon. On
 * Load, CustomInit builds the ConfigurationManager and applies the info box settings.
 * ApplyCustomSettings then creates the ILastFmSubmitter from a stored session key, creates or
 * updates the SubmissionManager and rebuilds the tag panels through SetUpControls; the preferences
 * dialog triggers it again when settings change. Mouse handlers shared by the form and its
 * children drag the form and cancel the opacity fade that tmrFade drives. Helpers that carry a
 * delegate type move updates onto the UI thread when called from another thread, and Dispose
 * releases the submitter and managers and saves the window location.
 */
#region Using directives
using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;
using log4net;
using log4net.Config;
using TagBar;
using TagBar.Properties;
using TagBar.Base;
using TagBar.GUI.Preferences;
using TagBar.LastFm;
using Version = VersionChecker.Version;
#endregion

namespace TagBar.GUI
{    
    public partial class TagBarGUI : System.Windows.Forms.Form
    {
        #region Private Variables

        private static readonly log4net.ILog log
            = log4net.LogManager.GetLogger(typeof(TagBarGUI));

        /// <summary>
        /// Fade progress; it starts as Visible, the enum's first member, and only tmrFade_Tick
        /// moves it to Fading or Faded.
        /// </summary>
        TagBarVisibilityState visibilityState;
        /// <summary>
        /// True from a left-button press until the next mouse-up; gen_MouseMove moves the form only
        /// while it is set.
        /// </summary>
        bool isBeeingDragged;
        System.Windows.Forms.Timer tmrFade;
        InfoBox infoBox;
        ContextMenuStrip contextMenuStrip;
        SubmissionManager submissionManager;
        ConfigurationManager config;
        private ToolStripMenuItem ToolStripMenuItemPreferences;
        private ToolStripMenuItem ToolStripMenuItemLog;
        private NotifyIcon notifyIcon;
        private ToolStripMenuItem ToolStripMenuItemExit;
        private ProgressBar progressBar;
        private Panel panelControls;
        private ComboBox comboBoxTag;
        private Button buttonExit;
        private TagControlPanelContainer tagControlPanelContainer;
        /// <summary>
        /// Holds the open dialog so ApplyCustomSettings can notify it and Dispose can release it;
        /// it is null whenever no dialog is shown.
        /// </summary>
        private PreferencesDialog preferencesDialog = null;
        /// <summary>
        /// Relative file name, resolved against the process's working directory by both the log4net
        /// setup and the log viewer.
        /// </summary>
        private string log4netConfigName = "TagBar.exe.log4net";
        /// <summary>
        /// Replaced only in ApplyCustomSettings after a session has been set, where the previous
        /// instance is disposed; the last one is disposed in Dispose.
        /// </summary>
        private ILastFmSubmitter lastFmSubmitter;
        /// <summary>
        /// Delegate types the helpers below use to re-invoke themselves on the UI thread.
        /// </summary>
        private delegate void UpdateSizeDelegate(int width);
        private delegate void UpdateCloseButtonSizeDelegate();
        private delegate void UpdateProgressBarDelegate(int percentComplete);
        private delegate void SetProgressBarVisibleDelegate(
            bool visible);
        private delegate void SetDropHandleVisibleDelegate(bool visible);
        private delegate void RepositionInfoBoxDelegate();

        private int guiThreadCount = 0;

        #endregion

        /// <summary>
        /// Logging is configured before anything else so later steps can log; if configuration
        /// fails, the stack trace goes only to the console and startup continues. The info box is
        /// created here, but configuration and data are applied in the Load handler once the form's
        /// handle exists.
        /// </summary>
        public TagBarGUI()
        {
            // give nice name to the thread
            Thread.CurrentThread.Name = "GUI" + guiThreadCount++;

            try
            {
                XmlConfigurator.Configure(new System.IO.FileInfo(
                    this.log4netConfigName));

                if (log.IsInfoEnabled)
                {
                    log.Info("Starting TagBar");
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine("Cannot configure log4net:\n" +
                    ex.StackTrace);
            }

            this.infoBox = new InfoBox();
            this.Visible = false;
            this.infoBox.Visible = false;
            this.InitializeComponent();

            return;
        }

        #region Utilities

        /// <summary>
        /// When called from a non-UI thread, Invoke runs this same method on the progress bar's
        /// thread and blocks until it returns; that second call sees InvokeRequired false and sets
        /// the value. The other helpers with a delegate type follow the same pattern.
        /// </summary>
        private void UpdateProgressBar(int percentComplete)
        {
            if (this.progressBar.InvokeRequired)
            {
                this.progressBar.Invoke(
                    new UpdateProgressBarDelegate(
                        this.UpdateProgressBar), percentComplete);
            }
            else
            {
                // The bar keeps its default 0 to 100 range; the only caller passes 0 or a value
                // between 1 and 99.
                this.progressBar.Value = percentComplete;
            }
        }

        private void SetProgressBarVisible(bool visible)
        {
            if (this.progressBar.InvokeRequired)
            {
                this.progressBar.Invoke(
                    new SetProgressBarVisibleDelegate(
                        this.SetProgressBarVisible), visible);
            }
            else
            {
                this.progressBar.Visible = visible;
            }
        }

        private void UpdateCloseButtonSize()
        {
            if (this.infoBox.InvokeRequired)
            {
                this.infoBox.Invoke(
                    new UpdateCloseButtonSizeDelegate(
                        this.UpdateCloseButtonSize));
            }
            else
            {
                // Keeps the close button square at the bar's height, e.g. a 21-pixel-high bar
                // gives a 21 by 21 button.
                this.buttonExit.Height = this.Height;
                this.buttonExit.Width = this.Height;
            }
        }

        private void RepositionInfoBox()
        {
            if (this.infoBox.InvokeRequired)
            {
                this.infoBox.Invoke(
                    new RepositionInfoBoxDelegate(
                        this.RepositionInfoBox));
            }
            else
            {
                // Right-aligns the info box with the bar, overlapping its top with the bar's
                // bottom edge by one pixel. Example: bar Left 100, Width 600, Top 0, Height 21 and
                // an info box Width of 200 give an info box Left of 500 and Top of 20.
                this.infoBox.Left = this.Left + this.Width - this.infoBox.Width;
                this.infoBox.Top = this.Top + this.Height - 1;
            }
        }

        /// <summary>
        /// The width comes from the caller and the height from the combo box's preferred height, so
        /// the bar stays one control row high; progressBar_VisibleChanged adds the progress bar's
        /// height separately. The close button and info box are refitted last because both depend
        /// on the new size.
        /// </summary>
        private void UpdateSize(int width)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new UpdateSizeDelegate(this.UpdateSize), width);
            }
            else
            {
                this.Width = width;
                this.Height = this.comboBoxTag.PreferredHeight;
                this.panelControls.MinimumSize = new Size(
                    this.Width, this.Height);
                this.UpdateCloseButtonSize();
                this.RepositionInfoBox();
            }
        }

        private void SetDropHandleVisible(bool visible)
        {
            if (this.infoBox.InvokeRequired)
            {
                this.infoBox.Invoke(new
                    SetDropHandleVisibleDelegate(
                    this.SetDropHandleVisible), visible);
            }
            else
            {
                // Toggled by the SubmissionManager's StartHandleDrop and DropHandled events
                // through the handlers below.
                this.infoBox.HandleDropVisible = visible;
            }
        }

        /// <summary>
        /// Must run before ApplyCustomSettings, which reads the config created here.
        /// </summary>
        private void CustomInit()
        {
            // Construct the Configuration Handler
            this.config = new ConfigurationManager();
            this.config.Initialize();
            this.config.Start();
            // Now Load the main configuration file
            try
            {
                // A load failure is logged and startup continues with whatever values the
                // ConfigurationManager holds after Initialize and Start.
                config.LoadConfiguration();
            }
            catch (Exception ex)
            {
                log.Warn("Failed to load configuration from default "
                    + "location", ex);
            }

            this.tmrFade.Enabled = config.Fade;
            this.infoBox.HeightBig = config.InfoBoxHeightBig;
            this.infoBox.HeightSmall = config.InfoBoxHeightSmall;
            this.infoBox.Width = config.InfoBoxWidth;
            this.infoBox.IsBig = false;
            this.infoBox.Hide();
            // RepositionInfoBox, called from ApplyCustomSettings, later moves the box under the
            // bar.
            this.infoBox.Location = config.WindowLocation;
            // Hovering over the info box counts as hovering over the bar, so it also stops and
            // restarts the fade.
            this.infoBox.GotFocus += new EventHandler(this.infoBox_GotFocus);
            this.infoBox.MouseActive += new
                EventHandler(this.gen_MouseEnterOrMove);
            this.infoBox.MouseInactive += new
                EventHandler(this.gen_MouseLeave);
            this.SetProgressBarVisible(false);
            // The enter/leave pair restores full opacity if a fade is under way and then enables
            // the fade timer according to config.Fade; the same pair follows every settings
            // change.
            this.gen_MouseEnterOrMove(new object(), new EventArgs());
            this.gen_MouseLeave(this, new EventArgs());

            if (config.CheckForUpdate)
            {
                try
                {
                    // Get the actual version of tagbar to compare w/ version
                    // in vesionXMLUri
                    string applicationVersion =
                        Assembly.GetExecutingAssembly().FullName.Split(',')[1].Remove(
                        0, 9);

                    // check for a newer version of TagBar
                    Version.VersionChecker vc = new Version.VersionChecker();
                    // Any failure in the version check is caught below and logged, so it never
                    // stops startup.
                    vc.UriVersionXml = new
                        Uri("http://updates.example/ver/version.xml");

                    vc.HomePageUrl = "http://updates.example/";
                    vc.HomePageName = "Homepage";
                    vc.WindowName = "TagBar";
                    vc.CheckNewVersionAvailable(applicationVersion, true);
                }
                catch (Exception ex)
                {
                    log.Error("Error checking for new version of tagbar.", ex);
                }
            }
        }

        /// <summary>
        /// Runs at Load, on the preferences dialog's OK result and on its ApplyConfig event, so it
        /// must stay repeatable. The submitter is rebuilt only when there is none or the configured
        /// user name has changed. The SubmissionManager is created once and afterwards only handed
        /// the current submitter, and the tag panels are rebuilt from scratch.
        /// </summary>
        private void ApplyCustomSettings()
        {
            // Start LastFmSharp
            if (this.lastFmSubmitter == null
                || this.lastFmSubmitter.UserName != this.config.UserName)
            {
                string sessionKey = String.Empty;

                // Takes the first SessionKeys entry whose key equals the user name; an empty user
                // name or no matching entry leaves sessionKey empty.
                if (this.config.UserName != String.Empty)
                {
                    // get session key
                    foreach (StringKeyValuePair skvp in this.config.SessionKeys)
                    {
                        if (skvp.Key == this.config.UserName)
                        {
                            sessionKey = skvp.Value;
                            break;
                        }
                    }
                }

                // Built before the key check so it can be disposed on the failure path.
                LastFmSharpManager lfsm = new LastFmSharpManager(
                    this.config.ApiKey,
                    this.config.ApiSecret);

                // Without a key no session can be set, so the new manager is disposed and any
                // existing submitter, possibly for a different user, stays in use.
                if (sessionKey == string.Empty)
                {
                    log.Warn("The session key for user "
                        + this.config.UserName
                        + " hasn't been found. LastFmSharpManager can't be "
                        + "initialized");
                    lfsm.Dispose();
                }
                else
                {
                    try
                    {
                        if (log.IsInfoEnabled)
                        {
                            log.Info(String.Format(
                                "Try to set user {0}",
                                this.config.UserName));
                        }

                        lfsm.SetSession(sessionKey);

                        if (log.IsInfoEnabled)
                        {
                            log.Info(String.Format(
                                "User {0} has been set",
                                lfsm.UserName));
                        }

                        // The submitter is stored only after SetSession returned without throwing.
                        // A failed login therefore leaves the previous submitter in place.
                        // A replaced submitter is disposed.
                        if (this.lastFmSubmitter != null)
                        {
                            ((IDisposable)this.lastFmSubmitter).Dispose();
                        }

                        this.lastFmSubmitter = lfsm;

                        // ListManager gets the new submitter before RefreshLists runs, and an open
                        // preferences dialog is told through RenewListManagerListRetrieved.
                        ListManager.Initialize(this.lastFmSubmitter);

                        if (this.preferencesDialog != null
                            && this.preferencesDialog.Visible)
                        {
                            this.preferencesDialog.RenewListManagerListRetrieved();
                        }

                        // Refreshing the lists.
                        ListManager.GetInstance().RefreshLists(true);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error starting LastFmSharpManager", ex);
                    }
                }
            }

            // The SubmissionManager only comes into existence once a submitter with a session
            // exists; until then submissionManager stays null, and SetUpControls passes null to
            // the panel container and to every TagControl.
            if (this.lastFmSubmitter != null
                && this.lastFmSubmitter.HasSession)
            {
                // Construct the SubmissionManager
                if (this.submissionManager == null)
                {
                    this.submissionManager = new SubmissionManager(
                        this.lastFmSubmitter,
                        this.config);
                    this.submissionManager.FileStatusUpdate
                        += new FileStatusUpdateEventHandler(
                        this.submissionManager_FileStatusUpdate);
                    this.submissionManager.DropHandled
                        += new EventHandler(
                        this.submissionManager_DropHandled);
                    this.submissionManager.StartHandleDrop
                        += new EventHandler(
                        this.submissionManager_StartHandleDrop);
                }
                else
                {
                    // Reusing the manager keeps its three handlers attached exactly once.
                    this.submissionManager.LastFmSubmitter =
                        this.lastFmSubmitter;
                }
            }

            this.UpdateSize(config.TagBarWidth);

            // Set TopLeft Corner of Screen
            switch (this.config.StartupLocation)
            {
                // Any StartupLocation value not listed here leaves the form's location unchanged.
                case TagBar.GUI.StartupLocation.TopLeft:
                    this.Location = new Point(0, 0);
                    break;
                // Centres the bar on the primary screen: a 1920-pixel-wide screen and a
                // TagBarWidth of 600 give x = 960 - 300 = 660.
                case TagBar.GUI.StartupLocation.TopCenter:
                    this.Location = new Point(
                        (Screen.PrimaryScreen.Bounds.Width / 2)
                        - (config.TagBarWidth / 2), 0);
                    break;
                case TagBar.GUI.StartupLocation.TopRight:
                    // With the same numbers, x = 1920 - 600 = 1320, so the bar touches the right
                    // edge.
                    this.Location = new Point(
                        Screen.PrimaryScreen.Bounds.Width - config.TagBarWidth,
                        0);
                    break;
                // Uses the location that Dispose saved at the previous shutdown.
                case TagBar.GUI.StartupLocation.Remember:
                    this.Location = config.WindowLocation;
                    break;
            }

            this.notifyIcon.Visible = this.config.DisplayTrayIcon;

            // SetUpControls will reset the comboBoxTag
            // So remember the selected Item.
            string selectedItem = String.Empty;
            // SelectedItem is null when the combo box is empty or nothing is selected, and
            // selectedItem then stays empty.
            if (this.comboBoxTag.SelectedItem != null)
            {
                selectedItem = (string)this.comboBoxTag.SelectedItem;
            }

            this.SetProgressBarVisible(false);
            this.SetUpControls();

            // After the rebuild, the previous category is reselected by name, or the first one is
            // chosen when nothing was selected; a resulting index change raises
            // SelectedIndexChanged, which shows the matching panel.
            if (this.comboBoxTag.Items.Count > 0)
            {
                if (selectedItem.Equals(String.Empty))
                {
                    this.comboBoxTag.SelectedIndex = 0;
                }
                else
                {
                    this.comboBoxTag.SelectedItem = selectedItem;
                }
            }

            this.infoBox.BackColor = this.config.InfoBoxColor;
            this.gen_MouseEnterOrMove(this, new EventArgs());
            this.gen_MouseLeave(this, new EventArgs());
            this.RepositionInfoBox();
            // Reasserted after the rebuild so the bar stays above other windows.
            this.TopMost = true;
        }

        /// <summary>
        /// Hooked to the preferences dialog's VisibleChanged, so the bar regains TopMost when the
        /// dialog is shown or hidden.
        /// </summary>
        private void ToTop(object sender, EventArgs e)
        {
            this.TopMost = true;
        }

        /// <summary>
        /// Clears the combo box and every panel, then builds one TagControlPanel per category in
        /// config.CategoryManager with one TagControl per item. The container and each TagControl
        /// receive the current submissionManager, so this runs after ApplyCustomSettings has
        /// settled it.
        /// </summary>
        void SetUpControls()
        {
            this.comboBoxTag.Items.Clear();
            this.tagControlPanelContainer.Controls.Clear();
            this.tagControlPanelContainer.TagControlPanels.Clear();
            this.tagControlPanelContainer.SubmissionManager = this.submissionManager;
            this.tagControlPanelContainer.ConfigurationManager = this.config;

            foreach (string categoryName in config.CategoryManager.Keys)
            {
                // A category name already present in the container is skipped with a warning, so
                // no panel or combo item is duplicated.
                if (tagControlPanelContainer.TagControlPanels.ContainsKey(
                    categoryName) == false)
                {
                    CategoryParameters categoryParameters =
                        config.CategoryManager[categoryName];
                    TagControlPanel tagControlPanel = new TagControlPanel();
                    tagControlPanel.BackColor = config.TagBarColor;
                    tagControlPanel.Name = categoryName;
                    tagControlPanel.FadeToColor =
                        categoryParameters.BackgroundColor;
                    tagControlPanel.ShowSeparator =
                        categoryParameters.ShowSeparators;
                    tagControlPanel.Dock = DockStyle.Fill;
                    // Each panel and tag control forwards its mouse events to the shared handlers,
                    // so the bar can be dragged and un-faded from any point on it.
                    tagControlPanel.MouseDown += new MouseEventHandler(
                        this.gen_MouseDown);
                    tagControlPanel.MouseEnter += new EventHandler(
                        this.gen_MouseEnterOrMove);
                    tagControlPanel.MouseMove += new MouseEventHandler(
                        this.gen_MouseMove);
                    tagControlPanel.MouseLeave += new EventHandler(
                        this.gen_MouseLeave);
                    tagControlPanel.MouseUp += new MouseEventHandler(
                        this.gen_MouseUp);

                    foreach (SimpleTagItem sti in
                        categoryParameters.ItemsDict.Values)
                    {
                        TagControl tagControl = new TagControl(
                            this.submissionManager,
                            config,
                            sti.CategoryName,
                            sti.TagItemName,
                            sti.TagItemValue,
                            sti.SubmitType,
                            sti.TagMode);
                        // Tag controls take the form's current height, which UpdateSize set just
                        // before this runs.
                        tagControl.Height = this.Height;
                        tagControl.ToolStripMenuEnabled = false;
                        tagControl.MouseMove += new MouseEventHandler(
                            this.gen_MouseMove);
                        tagControl.MouseEnter += new EventHandler(
                            this.gen_MouseEnterOrMove);
                        tagControl.MouseLeave += new EventHandler(
                            this.gen_MouseLeave);
                        tagControl.MouseDown += new MouseEventHandler(
                            this.gen_MouseDown);
                        tagControl.MouseUp += new MouseEventHandler(
                            this.gen_MouseUp);

                        tagControlPanel.AddTagControl(tagControl, false);
                    }

                    tagControlPanelContainer.AddTagControlPanel(tagControlPanel);
                    // A combo item is added only alongside its panel, so each item names a panel
                    // that SetTagControlPanelVisible can find.
                    comboBoxTag.Items.Add(categoryName);
                    tagControlPanel.Redraw();
                }
                else
                {
                    log.Warn("A TagControlPanel named " + categoryName
                        + " has previoulsy been added.");
                }
            }
        }

        #endregion

        #region Event Handlers

        void submissionManager_DropHandled(object sender, EventArgs e)
        {
            this.SetDropHandleVisible(false);
        }

        void submissionManager_StartHandleDrop(object sender, EventArgs e)
        {
            this.SetDropHandleVisible(true);
        }

        private void infoBox_GotFocus(object sender, EventArgs e)
        {
            this.BringToFront();
        }

        /// <summary>
        /// Shows the panel whose name is selected, then enables or disables the fade timer
        /// according to config.Fade.
        /// </summary>
        private void cboTag_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox tag = (ComboBox)sender;
            tagControlPanelContainer.SetTagControlPanelVisible(
                tag.SelectedItem.ToString());
            tmrFade.Enabled = config.Fade;
        }

        /// <summary>
        /// Copies the counters into the info box. Droped is files plus URLs, and Submissions is
        /// submitted plus failed plus double submissions, e.g. 5 submitted, 1 failed and 2 doubles
        /// show 8.
        /// </summary>
        void submissionManager_FileStatusUpdate(object sender,
            FilesProcessedEventArgs e)
        {
            infoBox.ActiveSubmissions = e.ActiveSubmissions;
            infoBox.Droped = e.DropedFiles + e.DropedUrls;
            infoBox.DropedFiles = e.DropedFiles;
            infoBox.DropedURLs = e.DropedUrls;
            infoBox.ReadAudioTags = e.ReadAudioTags;
            infoBox.Submissions = e.Submitted + e.Failed + e.DoubleSubmissions;
            infoBox.Submitted = e.Submitted;
            infoBox.Failed = e.Failed;
            infoBox.DoubleSubmission = e.DoubleSubmissions;

            // The progress bar shows only for values strictly between 0 and 100; at 0 or 100 it is
            // reset to 0 and hidden, which also shrinks the form through
            // progressBar_VisibleChanged.
            if (e.PrecentDone > 0 && e.PrecentDone < 100)
            {
                this.UpdateProgressBar(e.PrecentDone);
                this.SetProgressBarVisible(true);
            }
            else
            {
                this.UpdateProgressBar(0);
                this.SetProgressBarVisible(false);
            }
        }

        /// <summary>
        /// Cursor position within the control at the left-button press; gen_MouseMove uses it as
        /// the drag offset.
        /// </summary>
        private int _x;
        private int _y;

        /// <summary>
        /// Only a left press starts a drag; other buttons leave the state unchanged.
        /// </summary>
        private void gen_MouseDown(object sender,
            System.Windows.Forms.MouseEventArgs e)
        {
            // Set to false when mouse is released.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                this._x = e.X;
                this._y = e.Y;
                this.Cursor = Cursors.SizeAll;
                this.isBeeingDragged = true;
            }
        }

        private void gen_MouseMove(object sender,
            System.Windows.Forms.MouseEventArgs e)
        {
            // Every move also counts as an enter, so a faded bar reappears while the mouse is over
            // it.
            this.gen_MouseEnterOrMove(sender, new EventArgs());

            // move the form until the left button is released.
            if (e.Button == System.Windows.Forms.MouseButtons.Left
                && this.isBeeingDragged)
            {
                // Moves the form by the cursor's displacement from the press point: a press at X
                // 10 and a move to X 15 shifts the form 5 pixels right. The form moves with the
                // cursor, so after each move the cursor is back at the press point within the
                // control.
                this.Left = this.Left + e.X - this._x;
                this.Top = this.Top + e.Y - this._y;
                this.RepositionInfoBox();
            }
        }

        /// <summary>
        /// Any button's release ends the drag.
        /// </summary>
        private void gen_MouseUp(object sender,
            System.Windows.Forms.MouseEventArgs e)
        {
            // restore defaults
            this.Cursor = Cursors.Default;
            this.isBeeingDragged = false;
        }

        /// <summary>
        /// Leaving restarts fading only when config.Fade is set; entering again stops it.
        /// </summary>
        private void gen_MouseLeave(object sender, EventArgs e)
        {
            this.tmrFade.Enabled = config.Fade;
        }

        /// <summary>
        /// Acts only in the Fading and Faded states: it stops the timer and restores both windows
        /// to full opacity. visibilityState is not changed here, so each later enter or move
        /// repeats the restore.
        /// </summary>
        private void gen_MouseEnterOrMove(object sender, EventArgs e)
        {
            if (this.visibilityState != TagBarVisibilityState.Visible)
            {
                this.tmrFade.Enabled = false;
                this.infoBox.Opacity = 1;
                this.Opacity = 1;
            }
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Each tick lowers the bar and the info box by FadeInterval while the bar's opacity is
        /// above FadeTo. Example: from opacity 1 with FadeInterval 0.1 and FadeTo 0.5, about five
        /// ticks fade it, then the next tick stops the timer and marks Faded. A visible context
        /// menu also ends fading at the current opacity.
        /// </summary>
        private void tmrFade_Tick(object sender, EventArgs e)
        {
            if (this.Opacity > this.config.FadeTo
                && !this.contextMenuStrip.Visible)
            {
                this.Opacity = this.Opacity - this.config.FadeInterval;
                this.infoBox.Opacity -= this.config.FadeInterval;
                this.visibilityState = TagBarVisibilityState.Fading;
            }
            else
            {
                this.tmrFade.Enabled = false;
                this.visibilityState = TagBarVisibilityState.Faded;
            }
        }

        /// <summary>
        /// The explicit cast to EventArgs selects the base overload; passing e unchanged would
        /// resolve to this same method and recurse.
        /// </summary>
        private void gen_MouseEnterOrMove(object sender,
            System.Windows.Forms.MouseEventArgs e)
        {
            gen_MouseEnterOrMove(sender, (EventArgs)e);
        }

        private void gen_MouseEnterOrMove(object sender,
            System.Windows.Forms.DragEventArgs e)
        {
            gen_MouseEnterOrMove(sender, (EventArgs)e);
        }

        /// <summary>
        /// Opens the preferences dialog modally. While it is open, its ApplyConfig event applies
        /// settings without closing it, and the preferencesDialog field lets ApplyCustomSettings
        /// notify it.
        /// </summary>
        private void preferencesToolStripMenuItem_Click(
            object sender,
            EventArgs e)
        {
            // disable context menu to avoid losing preferencesDialog
            this.notifyIcon.ContextMenuStrip = null;

            // lastFmSubmitter might be null. It will be handled by
            // preferencesDialog.
            ILastFmSubmitter lfmSubmitter = null;
            // Stays null until a SubmissionManager exists, which requires a submitter with a
            // session.
            if (this.submissionManager != null)
            {
                lfmSubmitter = this.submissionManager.LastFmSubmitter;
            }

            // Create preferences dialog
            this.preferencesDialog = new PreferencesDialog(
                this.config,
                lfmSubmitter);

            preferencesDialog.VisibleChanged += new EventHandler(ToTop);
            preferencesDialog.ApplyConfig += new EventHandler(prefs_ApplyConfig);

            DialogResult dResult = preferencesDialog.ShowDialog();

            // OK applies the settings. Cancel exits the application when the API version is vSharp
            // and no user name is configured; any other result just closes the dialog.
            if (dResult == DialogResult.OK)
            {
                this.ApplyCustomSettings();
            }
            else if (dResult == DialogResult.Cancel
                && config.LastfmApiVersion == LastFmApiVersion.vSharp
                && config.UserName == String.Empty)
            {
                log.Warn("Exiting application because TagBar isn't authenticated");
                Application.Exit();
            }

            // The dialog is released and the field cleared before the tray menu is restored, so
            // ApplyCustomSettings no longer sees it.
            this.preferencesDialog.Dispose();
            this.preferencesDialog = null;
            this.notifyIcon.ContextMenuStrip = this.contextMenuStrip;
        }

        private void prefs_ApplyConfig(object sender, EventArgs e)
        {
            this.ApplyCustomSettings();
        }

        private void btnExit_MouseEnter(object sender, System.EventArgs e)
        {
            this.gen_MouseEnterOrMove(sender, e);
        }

        private void displayLogToolStripMenuItem_Click(
            object sender,
            EventArgs e)
        {
            // LogDisplay is a single shared instance, pointed at the same log4net configuration
            // file and at a log file path relative to the working directory.
            LogDisplay logDisplay = LogDisplay.GetInstance();
            logDisplay.Log4NetConfigPath = this.log4netConfigName;
            logDisplay.LogFilePath = "log\\TagBar.log";
            logDisplay.Show();

            return;
        }

        /// <summary>
        /// Toggles both windows together; on showing them, the enter/leave pair restores opacity
        /// and restarts fading as at startup.
        /// </summary>
        private void notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            if (this.Visible == false)
            {
                this.Visible = true;
                this.infoBox.Visible = true;
                this.gen_MouseEnterOrMove(this, new EventArgs());
                this.gen_MouseLeave(this, new EventArgs());
            }
            else
            {
                this.Visible = false;
                this.infoBox.Visible = false;
            }
        }
        
        // This is handled in Load, so that the form handle has already been
        // created by the time this methid executes. Creating the form's
        // handle is actaully necessary here, since this.Left and others need
        // accessing from other threads.
        private void TagBarGUI_Load(object sender, EventArgs e)
        {
            // CustomInit comes first because ApplyCustomSettings reads the configuration it loads.
            this.CustomInit();
            this.ApplyCustomSettings();

            this.Visible = true;
            this.infoBox.Visible = true;
            this.infoBox.IsBig = false;

            if (log.IsInfoEnabled)
            {
                log.Info("TagBar started");
            }

            // With no user name or no category, the preferences dialog opens at once, and
            // cancelling it there may end the application.
            if (this.config.UserName == String.Empty
                || this.config.CategoryManager.Count == 0)
            {
                this.preferencesToolStripMenuItem_Click(this, new EventArgs());
            }

            return;
        }

        /// <summary>
        /// Adds the progress bar's height when it is shown and removes it when hidden, e.g. a combo
        /// preferred height of 21 and the designer's 10-pixel bar give 31. The info box then
        /// follows the new bottom edge.
        /// </summary>
        private void progressBar_VisibleChanged(object sender, EventArgs e)
        {
            if (this.progressBar.Visible)
            {
                this.Height = this.comboBoxTag.PreferredHeight
                    + this.progressBar.Height;
            }
            else
            {
                this.Height = this.comboBoxTag.PreferredHeight;
            }

            this.RepositionInfoBox();
        }

        #endregion

        /// <summary>
        /// Hides both windows first, then releases the components, the shared LogDisplay, any open
        /// preferences dialog, the SubmissionManager and then the submitter. Finally it saves the
        /// location before base.Dispose tears the form down.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // hide all windows before destroying
            this.Visible = false;
            if (this.infoBox != null)
            {
                this.infoBox.Visible = false;
            }

            if (log.IsInfoEnabled)
            {
                log.Info("Dispose components");
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            try
            {
                // Failures here are logged so the rest of shutdown still runs.
                LogDisplay logDisplay = LogDisplay.GetInstance();
                if (logDisplay != null )
                {
                    if (log.IsInfoEnabled)
                    {
                        log.Info("Dispose components");
                    }

                    logDisplay.Dispose();
                    logDisplay = null;
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to get instance of LogDisplay " +
                    "and Dispose() it", ex);
            }

            if (this.preferencesDialog != null)
            {
                if (log.IsInfoEnabled)
                {
                    log.Info("Dispose preferencesDialog");
                }

                this.preferencesDialog.Dispose();
            }

            if (this.submissionManager != null)
            {
                if (log.IsInfoEnabled)
                {
                    log.Info("Dispose submissionManager");
                }

                // The SubmissionManager is released before the submitter it was built with.
                this.submissionManager.Dispose();
                this.submissionManager = null;
            }

            if (this.lastFmSubmitter != null)
            {
                if (log.IsInfoEnabled)
                {
                    log.Info("Dispose lastFmSubmitter");
                }

                ((IDisposable)this.lastFmSubmitter).Dispose();
                this.lastFmSubmitter = null;
            }

            // save settings before exit
            try
            {
                // Saved while the form still exists; StartupLocation.Remember restores it at the
                // next start.
                this.config.WindowLocation = this.Location;
                config.SaveConfiguration();
            }
            catch (Exception ex)
            {
                log.Error("Error saving configuration while "
                    + "Disposing", ex);
            }

            base.Dispose(disposing);

            if (log.IsInfoEnabled)
            {
                log.Info("TagBar has been properly shut down");
            }

            return;
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Owns the timer, context menu and tray icon created in InitializeComponent; Dispose
        /// releases them through it.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Builds the controls with layout suspended. The combo box docks left, the close button
        /// right and the tag panel container fills the rest of the top panel; the progress bar
        /// docks at the bottom and starts hidden. One context menu serves both the form and the
        /// tray icon, and the form and its children route mouse and drag events to the shared
        /// handlers.
        /// </summary>
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(
                typeof(TagBarGUI));
            this.tmrFade = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip =
                new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ToolStripMenuItemPreferences =
                new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemLog =
                new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemExit =
                new System.Windows.Forms.ToolStripMenuItem();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.panelControls = new System.Windows.Forms.Panel();
            this.tagControlPanelContainer =
                new TagControlPanelContainer();
            this.comboBoxTag = new System.Windows.Forms.ComboBox();
            this.buttonExit = new System.Windows.Forms.Button();
            this.contextMenuStrip.SuspendLayout();
            this.panelControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // tmrFade
            // 
            this.tmrFade.Tick += new System.EventHandler(this.tmrFade_Tick);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemPreferences,
            this.ToolStripMenuItemLog,
            this.ToolStripMenuItemExit});
            this.contextMenuStrip.Name = "contextMenuStripSubmissionType";
            this.contextMenuStrip.Size = new System.Drawing.Size(136, 70);
            // 
            // ToolStripMenuItemPreferences
            // 
            this.ToolStripMenuItemPreferences.Image = Resources.configure;
            this.ToolStripMenuItemPreferences.Name = "ToolStripMenuItemPreferences";
            this.ToolStripMenuItemPreferences.Size = new System.Drawing.Size(135, 22);
            this.ToolStripMenuItemPreferences.Text = "Preferences";
            this.ToolStripMenuItemPreferences.Click += new
                System.EventHandler(this.preferencesToolStripMenuItem_Click);
            // 
            // ToolStripMenuItemLog
            // 
            this.ToolStripMenuItemLog.DoubleClickEnabled = true;
            this.ToolStripMenuItemLog.Image = Resources.log;
            this.ToolStripMenuItemLog.ImageAlign = ContentAlignment.TopCenter;
            this.ToolStripMenuItemLog.Name = "ToolStripMenuItemLog";
            this.ToolStripMenuItemLog.Size = new System.Drawing.Size(135, 22);
            this.ToolStripMenuItemLog.Text = "Log";
            this.ToolStripMenuItemLog.Click += new
                System.EventHandler(this.displayLogToolStripMenuItem_Click);
            // 
            // ToolStripMenuItemExit
            // 
            this.ToolStripMenuItemExit.Image = Resources.close_small;
            this.ToolStripMenuItemExit.Name = "ToolStripMenuItemExit";
            this.ToolStripMenuItemExit.Size = new System.Drawing.Size(135, 22);
            this.ToolStripMenuItemExit.Text = "Exit";
            this.ToolStripMenuItemExit.Click += new System.EventHandler(
                this.btnExit_Click);
            // 
            // progressBar
            // 
            this.progressBar.Dock = DockStyle.Bottom;
            this.progressBar.Location = new System.Drawing.Point(0, 9);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(629, 10);
            this.progressBar.TabIndex = 4;
            this.progressBar.Visible = false;
            this.progressBar.VisibleChanged +=
                new EventHandler(progressBar_VisibleChanged);
            this.progressBar.MouseLeave +=
                new EventHandler(this.gen_MouseLeave);
            this.progressBar.MouseMove +=
                new MouseEventHandler(this.gen_MouseEnterOrMove);
            this.progressBar.MouseEnter +=
                new EventHandler(this.gen_MouseEnterOrMove);
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.contextMenuStrip;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "TagBar";
            this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
            // 
            // panelControls
            // 
            this.panelControls.Controls.Add(this.tagControlPanelContainer);
            this.panelControls.Controls.Add(this.comboBoxTag);
            this.panelControls.Controls.Add(this.buttonExit);
            this.panelControls.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControls.Location = new System.Drawing.Point(0, 0);
            this.panelControls.Margin = new System.Windows.Forms.Padding(0);
            this.panelControls.Name = "panelControls";
            this.panelControls.Size = new System.Drawing.Size(629, 21);
            this.panelControls.TabIndex = 5;
            // 
            // tagControlPanelContainer
            // 
            this.tagControlPanelContainer.BackColor = System.Drawing.Color.Transparent;
            this.tagControlPanelContainer.ConfigurationManager = null;
            this.tagControlPanelContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tagControlPanelContainer.Location = new System.Drawing.Point(88, 0);
            this.tagControlPanelContainer.Margin = new System.Windows.Forms.Padding(0);
            this.tagControlPanelContainer.Name = "tagControlPanelContainer";
            this.tagControlPanelContainer.Size = new System.Drawing.Size(520, 21);
            this.tagControlPanelContainer.SubmissionManager = null;
            this.tagControlPanelContainer.TabIndex = 11;
            this.tagControlPanelContainer.MouseLeave += new System.EventHandler(
                this.gen_MouseLeave);
            this.tagControlPanelContainer.MouseMove += new System.Windows.Forms.MouseEventHandler(
                this.gen_MouseMove);
            this.tagControlPanelContainer.MouseEnter += new System.EventHandler(
                this.gen_MouseEnterOrMove);
            // 
            // comboBoxTag
            // 
            this.comboBoxTag.AllowDrop = true;
            this.comboBoxTag.BackColor = System.Drawing.Color.White;
            this.comboBoxTag.Dock = System.Windows.Forms.DockStyle.Left;
            this.comboBoxTag.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTag.Location = new System.Drawing.Point(0, 0);
            this.comboBoxTag.MaxDropDownItems = 100;
            this.comboBoxTag.Name = "comboBoxTag";
            this.comboBoxTag.Size = new System.Drawing.Size(88, 21);
            this.comboBoxTag.TabIndex = 10;
            this.comboBoxTag.SelectedIndexChanged += new System.EventHandler(
                this.cboTag_SelectedIndexChanged);
            this.comboBoxTag.MouseEnter += new System.EventHandler(
                this.gen_MouseEnterOrMove);
            this.comboBoxTag.MouseMove += new System.Windows.Forms.MouseEventHandler(
                this.gen_MouseEnterOrMove);
            this.comboBoxTag.MouseLeave += new System.EventHandler(
                this.gen_MouseLeave);
            // 
            // buttonExit
            // 
            this.buttonExit.BackgroundImage = Resources.close;
            this.buttonExit.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonExit.Dock = System.Windows.Forms.DockStyle.Right;
            this.buttonExit.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonExit.Font = new System.Drawing.Font("Arial Black", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonExit.Location = new System.Drawing.Point(608, 0);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.buttonExit.Size = new System.Drawing.Size(21, 21);
            this.buttonExit.TabIndex = 9;
            this.buttonExit.TabStop = false;
            this.buttonExit.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.buttonExit.MouseLeave += new System.EventHandler(
                this.gen_MouseLeave);
            this.buttonExit.MouseMove += new System.Windows.Forms.MouseEventHandler(
                this.gen_MouseEnterOrMove);
            this.buttonExit.Click += new System.EventHandler(this.btnExit_Click);
            this.buttonExit.MouseEnter += new System.EventHandler(this.btnExit_MouseEnter);
            // 
            // TagBarGUI
            // 
            this.AllowDrop = true;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Menu;
            this.ClientSize = new System.Drawing.Size(629, 19);
            this.ContextMenuStrip = this.contextMenuStrip;
            this.ControlBox = false;
            this.Controls.Add(this.panelControls);
            this.Controls.Add(this.progressBar);
            this.ForeColor = System.Drawing.SystemColors.MenuText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Location = new System.Drawing.Point(10, 10);
            this.MaximizeBox = false;
            this.Name = "TagBarGUI";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.TagBarGUI_Load);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gen_MouseUp);
            this.DragLeave += new System.EventHandler(this.gen_MouseLeave);
            this.MouseEnter += new System.EventHandler(this.gen_MouseEnterOrMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gen_MouseDown);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.gen_MouseEnterOrMove);
            this.MouseLeave += new System.EventHandler(this.gen_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.gen_MouseMove);
            this.contextMenuStrip.ResumeLayout(false);
            this.panelControls.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region Subclasses

        /// <summary>
        /// Written by tmrFade_Tick and read by gen_MouseEnterOrMove; Visible is the default value
        /// of a new field.
        /// </summary>
        enum TagBarVisibilityState
        {
            Visible,
            Fading,
            Faded
        }

        #endregion

    }
}
