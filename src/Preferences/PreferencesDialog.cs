/*
 * Builds an editable copy of the settings: one tab for each category, holding a TagItemManager
 * with that category's rows, and one TagControl for each kind of button's font and text color.
 * Nothing reaches the ConfigurationManager until WriteBack, which OK and Apply call. WriteBack
 * rebuilds the categories from the tabs, stores a new sign-in if there is one, and saves the file.
 * Each edit enables Apply through preferences_Modified. The value lists for the rows come from the
 * current ListManager; they can arrive on another thread and are passed to the dialog's thread
 * with BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using log4net;
using TagBar.Base;
using TagBar.LastFm;

namespace TagBar.GUI.Preferences
{
    /// <summary>
    /// The modal settings dialog: the Last.fm user, a page of tag buttons for each category, and
    /// how each kind of button looks. OK and Apply write everything back to the settings and save
    /// them; Cancel changes nothing.
    /// </summary>
    public class PreferencesDialog : Form
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(PreferencesDialog));

        /// <summary>
        /// Read while the dialog is built and written only in WriteBack.
        /// </summary>
        private readonly ConfigurationManager config;

        // A sign-in is kept here until OK or Apply.
        private string signedInUser;
        private string sessionKey;

        private GroupBox groupBoxUser;
        private TextBox textBoxUserName;
        private Button buttonSignIn;
        private Label labelSignedIn;
        private GroupBox groupBoxCategories;
        private TabControl tabControlCategories;
        private Panel panelCategory;
        private TextBox textBoxCategory;
        private Button buttonAddCategory;
        private Button buttonRemoveCategory;
        private GroupBox groupBoxLooks;
        private FlowLayoutPanel flowLayoutPanelLooks;
        private TagControl tagControlArtist;
        private TagControl tagControlTrack;
        private TagControl tagControlAlbum;
        private TagControl tagControlPlaylist;
        private TagControl tagControlLove;
        private TagControl tagControlBan;
        private Panel panelButtons;
        private Label labelMessage;
        private Button buttonOK;
        private Button buttonCancel;
        private Button buttonApply;

        /// <summary>
        /// lastFmSubmitter is null when nobody is signed in.
        /// </summary>
        public PreferencesDialog(ConfigurationManager config, ILastFmSubmitter lastFmSubmitter)
        {
            this.config = config;
            this.InitializeComponent();
            this.textBoxUserName.Text = config.UserName;
            // Shows the state of the session running now. A sign-in made in this dialog changes
            // the label but not that session.
            this.labelSignedIn.Text = lastFmSubmitter != null && lastFmSubmitter.HasSession
                ? "Signed in as " + lastFmSubmitter.UserName : "Not signed in";

            foreach (string categoryName in config.CategoryManager.Keys)
            {
                CategoryParameters categoryParameters = config.CategoryManager[categoryName];
                List<TagItem> items = new List<TagItem>();
                foreach (SimpleTagItem sti in categoryParameters.ItemsDict.Values)
                {
                    // The rows get copies, so edits in the dialog leave the stored items unchanged
                    // until WriteBack.
                    TagItem item = new TagItem();
                    item.TagItemName = sti.TagItemName;
                    item.TagItemValue = sti.TagItemValue;
                    item.SubmitType = sti.SubmitType;
                    item.TagMode = sti.TagMode;
                    // TagItemManager shows the last row of its list on top.
                    items.Insert(0, item);
                }

                this.AddCategoryPage(categoryName, items,
                    categoryParameters.BackgroundColor, categoryParameters.ShowSeparators);
            }

            // One row for each kind of button. WriteBack reads Font and TextColor back from each
            // of them.
            this.tagControlArtist = this.AddLook("Artist", SubmitType.Tag, TagMode.Artist);
            this.tagControlTrack = this.AddLook("Track", SubmitType.Tag, TagMode.Track);
            this.tagControlAlbum = this.AddLook("Album", SubmitType.Tag, TagMode.Album);
            this.tagControlPlaylist = this.AddLook("Playlist", SubmitType.Playlist, TagMode.Track);
            this.tagControlLove = this.AddLook("Love", SubmitType.Love, TagMode.Track);
            this.tagControlBan = this.AddLook("Ban", SubmitType.Ban, TagMode.Track);

            // Fills the rows with the lists the ListManager holds now. Lists that arrive later
            // come through the subscription below.
            this.UpdateLists();
            this.RenewListManagerListRetrieved();
            // Disabled last, so that any change event raised while the pages and rows were being
            // filled does not leave Apply enabled.
            this.buttonApply.Enabled = false;
        }

        /// <summary>
        /// Raised when Apply has written and saved the settings.
        /// </summary>
        public event EventHandler ApplyConfig;

        /// <summary>
        /// Refreshes the rows' value lists whenever the current ListManager's lists arrive.
        /// </summary>
        public void RenewListManagerListRetrieved()
        {
            // Null before ListManager.Initialize. Each Initialize call makes a new instance, so
            // this method has to run again afterwards for the dialog to keep getting updates.
            ListManager listManager = ListManager.GetInstance();
            if (listManager != null)
            {
                listManager.ListRetrieved += new EventHandler(this.listManager_ListRetrieved);
            }
        }

        private void listManager_ListRetrieved(object sender, EventArgs e)
        {
            // The event comes on the thread that fetched the lists. BeginInvoke needs a window
            // handle, and it runs UpdateLists on the dialog's thread without making the fetching
            // thread wait.
            if (this.IsHandleCreated && !this.IsDisposed)
            {
                this.BeginInvoke(new MethodInvoker(this.UpdateLists));
            }
        }

        private void UpdateLists()
        {
            // Controls[0] is the TagItemManager, the only control that AddCategoryPage puts on a
            // page.
            foreach (TabPage page in this.tabControlCategories.TabPages)
            {
                ((TagItemManager)page.Controls[0]).UpdateList();
            }
        }

        private void AddCategoryPage(string categoryName, List<TagItem> items,
            Color color, bool showSeparators)
        {
            TagItemManager tagItemManager = new TagItemManager(categoryName);
            tagItemManager.Dock = DockStyle.Fill;
            tagItemManager.ShowItems(items, color, showSeparators);
            // Subscribed after ShowItems, so any Modified event raised while the rows are filled
            // is not taken as an edit.
            tagItemManager.Modified += new EventHandler(this.preferences_Modified);
            TabPage page = new TabPage(categoryName);
            page.Controls.Add(tagItemManager);
            this.tabControlCategories.TabPages.Add(page);
            // Selecting each new page leaves the last category showing after construction and
            // shows a newly added category at once.
            this.tabControlCategories.SelectedTab = page;
        }

        private TagControl AddLook(string name, SubmitType submitType, TagMode tagMode)
        {
            TagControl tagControl = new TagControl(null, this.config, String.Empty, name,
                String.Empty, submitType, tagMode);
            // Lets the row's menu change its look, as the group box text tells the user.
            tagControl.ToolStripMenuEnabled = true;
            tagControl.PropertiesChanged += new EventHandler(this.preferences_Modified);
            this.flowLayoutPanelLooks.Controls.Add(tagControl);
            return tagControl;
        }

        /// <summary>
        /// Writes every page, the sign-in and the looks back to the settings and saves them.
        /// </summary>
        private void WriteBack()
        {
            // Only a sign-in made in this dialog changes the stored user and keys.
            if (this.sessionKey != null)
            {
                // Removing the user's old entry first keeps one session key per user name.
                this.config.SessionKeys.RemoveAll(skvp => skvp.Key == this.signedInUser);
                this.config.SessionKeys.Add(
                    new StringKeyValuePair(this.signedInUser, this.sessionKey));
                this.config.UserName = this.signedInUser;
            }

            // Cleared and rebuilt from the tabs, so removed tabs disappear and the tab order
            // becomes the category order.
            this.config.CategoryManager.Clear();
            foreach (TabPage page in this.tabControlCategories.TabPages)
            {
                TagItemManager tagItemManager = (TagItemManager)page.Controls[0];
                CategoryParameters categoryParameters = new CategoryParameters();
                categoryParameters.BackgroundColor = tagItemManager.TagItemColor;
                categoryParameters.ShowSeparators = tagItemManager.ShowSeparators;
                foreach (SimpleTagItem sti in tagItemManager.ItemList)
                {
                    // Keyed by the item itself, the same way LoadConfiguration fills ItemsDict.
                    categoryParameters.ItemsDict[sti] = sti;
                }

                // TagName is the name the page was created with, so it is the key a later load
                // reads back.
                this.config.CategoryManager[tagItemManager.TagName] = categoryParameters;
            }

            this.config.TagFontArtist = this.tagControlArtist.Font;
            this.config.TagTextColorArtist = this.tagControlArtist.TextColor;
            this.config.TagFontTrack = this.tagControlTrack.Font;
            this.config.TagTextColorTrack = this.tagControlTrack.TextColor;
            this.config.TagFontAlbum = this.tagControlAlbum.Font;
            this.config.TagTextColorAlbum = this.tagControlAlbum.TextColor;
            this.config.TagFontPlaylist = this.tagControlPlaylist.Font;
            this.config.TagTextColorPlaylist = this.tagControlPlaylist.TextColor;
            this.config.TagFontLove = this.tagControlLove.Font;
            this.config.TagTextColorLove = this.tagControlLove.TextColor;
            this.config.TagFontBan = this.tagControlBan.Font;
            this.config.TagTextColorBan = this.tagControlBan.TextColor;
            // Saving here makes OK and Apply write the file at once.
            this.config.SaveConfiguration();
        }

        private void preferences_Modified(object sender, EventArgs e)
        {
            this.buttonApply.Enabled = true;
        }

        private void buttonSignIn_Click(object sender, EventArgs e)
        {
            // Surrounding spaces are removed before the name is checked and used.
            string userName = this.textBoxUserName.Text.Trim();
            if (userName.Length == 0)
            {
                this.labelMessage.Text = "Enter your Last.fm user name first.";
                return;
            }

            try
            {
                // A short-lived manager that only fetches the key. This dialog never calls
                // SetSession, and Dispose clears the manager's key.
                using (LastFmSharpManager lfsm = new LastFmSharpManager(
                    this.config.ApiKey, this.config.ApiSecret))
                {
                    // Assigned only when GetSessionKey returns, so a failed attempt keeps any
                    // earlier sign-in made in this dialog.
                    this.sessionKey = lfsm.GetSessionKey(userName);
                }
            }
            catch (Exception ex)
            {
                log.Error("Signing in " + userName + " failed", ex);
                this.labelMessage.Text = "Signing in failed: " + ex.Message;
                return;
            }

            this.signedInUser = userName;
            this.labelSignedIn.Text = "Signed in as " + userName;
            this.labelMessage.Text = String.Empty;
            this.preferences_Modified(sender, e);
        }

        private void buttonAddCategory_Click(object sender, EventArgs e)
        {
            string categoryName = this.textBoxCategory.Text.Trim();
            if (categoryName.Length == 0)
            {
                this.labelMessage.Text = "Enter a name for the category.";
                return;
            }

            foreach (TabPage page in this.tabControlCategories.TabPages)
            {
                // Names are compared exactly, so two names that differ only in case make separate
                // categories.
                if (((TagItemManager)page.Controls[0]).TagName == categoryName)
                {
                    this.labelMessage.Text = "There is a category " + categoryName + " already.";
                    return;
                }
            }

            // A new category starts with one blank row, the bar's color and no separators.
            this.AddCategoryPage(categoryName, new List<TagItem>(new TagItem[] { new TagItem() }),
                this.config.TagBarColor, false);
            this.textBoxCategory.Text = String.Empty;
            this.labelMessage.Text = String.Empty;
            this.preferences_Modified(sender, e);
        }

        private void buttonRemoveCategory_Click(object sender, EventArgs e)
        {
            TabPage page = this.tabControlCategories.SelectedTab;
            if (page != null)
            {
                this.tabControlCategories.TabPages.Remove(page);
                // Disposing the page also disposes its TagItemManager. The category leaves the
                // settings only at WriteBack.
                page.Dispose();
                this.preferences_Modified(sender, e);
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.WriteBack();
            // Setting DialogResult closes the modal dialog. Cancel closes through its own
            // DialogResult and never reaches WriteBack.
            this.DialogResult = DialogResult.OK;
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            this.WriteBack();
            this.buttonApply.Enabled = false;
            // Raised after the save, so listeners read settings that are already on disk.
            if (this.ApplyConfig != null)
            {
                this.ApplyConfig(this, e);
            }
        }

        /// <summary>
        /// Docked controls are laid out from the last one added to the first. panelButtons takes
        /// the bottom edge, groupBoxUser the top, groupBoxLooks the bottom above the buttons, and
        /// groupBoxCategories, added first, fills what is left. Inside it, the tab control fills
        /// the space above panelCategory in the same way.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBoxUser = new GroupBox();
            this.textBoxUserName = new TextBox();
            this.buttonSignIn = new Button();
            this.labelSignedIn = new Label();
            this.groupBoxCategories = new GroupBox();
            this.tabControlCategories = new TabControl();
            this.panelCategory = new Panel();
            this.textBoxCategory = new TextBox();
            this.buttonAddCategory = new Button();
            this.buttonRemoveCategory = new Button();
            this.groupBoxLooks = new GroupBox();
            this.flowLayoutPanelLooks = new FlowLayoutPanel();
            this.panelButtons = new Panel();
            this.labelMessage = new Label();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.buttonApply = new Button();
            this.SuspendLayout();
            // 
            // groupBoxUser
            // 
            this.groupBoxUser.Controls.Add(this.textBoxUserName);
            this.groupBoxUser.Controls.Add(this.buttonSignIn);
            this.groupBoxUser.Controls.Add(this.labelSignedIn);
            this.groupBoxUser.Dock = DockStyle.Top;
            this.groupBoxUser.Height = 52;
            this.groupBoxUser.Text = "Last.fm user name";
            this.textBoxUserName.Location = new Point(10, 20);
            this.textBoxUserName.Name = "textBoxUserName";
            this.textBoxUserName.Width = 160;
            this.buttonSignIn.Location = new Point(180, 18);
            this.buttonSignIn.Name = "buttonSignIn";
            this.buttonSignIn.Size = new Size(75, 24);
            this.buttonSignIn.Text = "Sign in";
            this.buttonSignIn.Click += new EventHandler(this.buttonSignIn_Click);
            this.labelSignedIn.AutoSize = true;
            this.labelSignedIn.Location = new Point(270, 23);
            this.labelSignedIn.Name = "labelSignedIn";
            // 
            // groupBoxCategories
            // 
            this.groupBoxCategories.Controls.Add(this.tabControlCategories);
            this.groupBoxCategories.Controls.Add(this.panelCategory);
            this.groupBoxCategories.Dock = DockStyle.Fill;
            this.groupBoxCategories.Text = "Categories and their buttons";
            this.tabControlCategories.Dock = DockStyle.Fill;
            this.tabControlCategories.Name = "tabControlCategories";
            this.panelCategory.Controls.Add(this.textBoxCategory);
            this.panelCategory.Controls.Add(this.buttonAddCategory);
            this.panelCategory.Controls.Add(this.buttonRemoveCategory);
            this.panelCategory.Dock = DockStyle.Bottom;
            this.panelCategory.Height = 32;
            this.textBoxCategory.Location = new Point(4, 6);
            this.textBoxCategory.Name = "textBoxCategory";
            this.textBoxCategory.Width = 160;
            this.buttonAddCategory.Location = new Point(170, 4);
            this.buttonAddCategory.Name = "buttonAddCategory";
            this.buttonAddCategory.Size = new Size(110, 24);
            this.buttonAddCategory.Text = "Add category";
            this.buttonAddCategory.Click += new EventHandler(this.buttonAddCategory_Click);
            this.buttonRemoveCategory.Location = new Point(286, 4);
            this.buttonRemoveCategory.Name = "buttonRemoveCategory";
            this.buttonRemoveCategory.Size = new Size(150, 24);
            this.buttonRemoveCategory.Text = "Remove this category";
            this.buttonRemoveCategory.Click += new EventHandler(this.buttonRemoveCategory_Click);
            // 
            // groupBoxLooks
            // 
            this.groupBoxLooks.Controls.Add(this.flowLayoutPanelLooks);
            this.groupBoxLooks.Dock = DockStyle.Bottom;
            this.groupBoxLooks.Height = 56;
            this.groupBoxLooks.Text = "How each kind of button looks (right-click one to change it)";
            this.flowLayoutPanelLooks.Dock = DockStyle.Fill;
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.labelMessage);
            this.panelButtons.Controls.Add(this.buttonOK);
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Controls.Add(this.buttonApply);
            this.panelButtons.Dock = DockStyle.Bottom;
            this.panelButtons.Height = 36;
            this.labelMessage.ForeColor = Color.DarkRed;
            this.labelMessage.Location = new Point(6, 10);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new Size(360, 20);
            this.buttonOK.Location = new Point(380, 6);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 24);
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(460, 6);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 24);
            this.buttonCancel.Text = "Cancel";
            this.buttonApply.Location = new Point(540, 6);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new Size(75, 24);
            this.buttonApply.Text = "Apply";
            this.buttonApply.Click += new EventHandler(this.buttonApply_Click);
            // 
            // PreferencesDialog
            // 
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(624, 480);
            this.Controls.Add(this.groupBoxCategories);
            this.Controls.Add(this.groupBoxLooks);
            this.Controls.Add(this.groupBoxUser);
            this.Controls.Add(this.panelButtons);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PreferencesDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "TagBar Preferences";
            this.ResumeLayout(false);
        }
    }
}
