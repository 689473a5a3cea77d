/*
 * Edits a row whose properties read and write its widgets directly; the submit type and tag mode
 * come from drop-down lists filled in the constructor. Edits of the name, value and tag mode raise
 * Modified. A change of submit type first refills the value suggestions through UpdateList and
 * then raises Modified. The four buttons only raise their events with the row as sender, so
 * whoever holds the rows does the adding, removing and moving.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TagBar.LastFm;

namespace TagBar.GUI.Preferences
{
    public delegate void AddListItemEventHandler(object sender, EventArgs e);

    public delegate void RemoveListItemEventHandler(object sender, EventArgs e);

    public delegate void MoveItemUpEventHandler(object sender, EventArgs e);

    public delegate void MoveItemDownEventHandler(object sender, EventArgs e);

    /// <summary>
    /// One row of a category's page: a tag button's name, value, submit type and tag mode, and
    /// the buttons that add a row below it, remove it and move it up or down. Every event is
    /// raised with the row as sender.
    /// </summary>
    public class TagItem : UserControl
    {
        private TextBox textBoxName;
        private ComboBox comboBoxValue;
        private ComboBox comboBoxSubmitType;
        private ComboBox comboBoxTagMode;
        private Button buttonAdd;
        private Button buttonRemove;
        private Button buttonUp;
        private Button buttonDown;
        private ToolTip toolTip;

        public TagItem()
        {
            this.InitializeComponent();
            this.comboBoxSubmitType.Items.AddRange(new object[]
            {
                SubmitType.Tag, SubmitType.Playlist, SubmitType.Love, SubmitType.Ban,
                SubmitType.Special_RemoveKey, SubmitType.Special_RemoveValue
            });
            this.comboBoxTagMode.Items.AddRange(new object[]
            {
                TagMode.Artist, TagMode.Track, TagMode.Album
            });
            // These assignments must follow AddRange, since SelectedItem can only pick an item
            // already in the list. Selecting the submit type also runs UpdateList through
            // SelectedIndexChanged.
            this.SubmitType = SubmitType.Tag;
            this.TagMode = TagMode.Artist;
        }

        public event EventHandler Modified;

        public event AddListItemEventHandler AddListItem;

        public event RemoveListItemEventHandler RemoveListItem;

        public event MoveItemUpEventHandler MoveItemUp;

        public event MoveItemDownEventHandler MoveItemDown;

        public string TagItemName
        {
            get { return this.textBoxName.Text; }
            set { this.textBoxName.Text = value; }
        }

        public string TagItemValue
        {
            get { return this.comboBoxValue.Text; }
            set { this.comboBoxValue.Text = value; }
        }

        public SubmitType SubmitType
        {
            // The cast needs an item to be selected, which the constructor's defaults ensure.
            get { return (SubmitType)this.comboBoxSubmitType.SelectedItem; }
            set { this.comboBoxSubmitType.SelectedItem = value; }
        }

        public TagMode TagMode
        {
            get { return (TagMode)this.comboBoxTagMode.SelectedItem; }
            set { this.comboBoxTagMode.SelectedItem = value; }
        }

        /// <summary>
        /// Offers the user's tags as values of a tag row and the playlists for a playlist row.
        /// </summary>
        public void UpdateList()
        {
            // The text is saved and put back, so refilling the items keeps the user's value even
            // when it is not among the new suggestions.
            string value = this.comboBoxValue.Text;
            this.comboBoxValue.Items.Clear();
            ListManager listManager = ListManager.GetInstance();
            // Without a ListManager, and for Love, Ban and Special_RemoveKey rows, the value list
            // stays empty.
            if (listManager != null)
            {
                if (this.SubmitType == SubmitType.Playlist)
                {
                    this.comboBoxValue.Items.AddRange(listManager.Playlists);
                }
                else if (this.SubmitType == SubmitType.Tag
                    || this.SubmitType == SubmitType.Special_RemoveValue)
                {
                    this.comboBoxValue.Items.AddRange(listManager.Tags);
                }
            }

            this.comboBoxValue.Text = value;
        }

        private void edit_Changed(object sender, EventArgs e)
        {
            if (this.Modified != null)
            {
                this.Modified(this, e);
            }
        }

        private void comboBoxSubmitType_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateList();
            this.edit_Changed(sender, e);
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            if (this.AddListItem != null)
            {
                this.AddListItem(this, e);
            }
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            if (this.RemoveListItem != null)
            {
                this.RemoveListItem(this, e);
            }
        }

        private void buttonUp_Click(object sender, EventArgs e)
        {
            if (this.MoveItemUp != null)
            {
                this.MoveItemUp(this, e);
            }
        }

        private void buttonDown_Click(object sender, EventArgs e)
        {
            if (this.MoveItemDown != null)
            {
                this.MoveItemDown(this, e);
            }
        }

        /// <summary>
        /// Lays the controls out left to right with 3-pixel gaps, and each button is made 24 by 22
        /// first. For example, the name box takes 3 to 113, the value list starts at 116, the
        /// submit type at 249, the tag mode at 382 and the buttons at 455, 482, 509 and 536. The
        /// final left of 563 becomes the row's width.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxName = new TextBox();
            this.comboBoxValue = new ComboBox();
            this.comboBoxSubmitType = new ComboBox();
            this.comboBoxTagMode = new ComboBox();
            this.buttonAdd = new Button();
            this.buttonRemove = new Button();
            this.buttonUp = new Button();
            this.buttonDown = new Button();
            this.toolTip = new ToolTip();
            this.SuspendLayout();
            this.textBoxName.Width = 110;
            this.textBoxName.TextChanged += new EventHandler(this.edit_Changed);
            this.toolTip.SetToolTip(this.textBoxName, "The button's text");
            this.comboBoxValue.Width = 130;
            this.comboBoxValue.TextChanged += new EventHandler(this.edit_Changed);
            this.toolTip.SetToolTip(this.comboBoxValue, "The tag, or the playlist");
            this.comboBoxSubmitType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxSubmitType.Width = 130;
            this.comboBoxSubmitType.SelectedIndexChanged +=
                new EventHandler(this.comboBoxSubmitType_SelectedIndexChanged);
            this.comboBoxTagMode.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxTagMode.Width = 70;
            this.comboBoxTagMode.SelectedIndexChanged += new EventHandler(this.edit_Changed);
            this.buttonAdd.Text = "+";
            this.buttonAdd.Click += new EventHandler(this.buttonAdd_Click);
            this.toolTip.SetToolTip(this.buttonAdd, "Add a row below");
            this.buttonRemove.Text = "-";
            this.buttonRemove.Click += new EventHandler(this.buttonRemove_Click);
            this.toolTip.SetToolTip(this.buttonRemove, "Remove this row");
            this.buttonUp.Text = "^";
            this.buttonUp.Click += new EventHandler(this.buttonUp_Click);
            this.toolTip.SetToolTip(this.buttonUp, "Move up");
            this.buttonDown.Text = "v";
            this.buttonDown.Click += new EventHandler(this.buttonDown_Click);
            this.toolTip.SetToolTip(this.buttonDown, "Move down");
            int left = 3;
            foreach (Control control in new Control[]
            {
                this.textBoxName, this.comboBoxValue, this.comboBoxSubmitType,
                this.comboBoxTagMode, this.buttonAdd, this.buttonRemove, this.buttonUp,
                this.buttonDown
            })
            {
                if (control is Button)
                {
                    control.Size = new Size(24, 22);
                }

                control.Location = new Point(left, 3);
                left += control.Width + 3;
                this.Controls.Add(control);
            }

            this.Name = "TagItem";
            this.Size = new Size(left, 28);
            this.ResumeLayout(false);
        }
    }
}
