/*
 * Holds a category's colour in the colour button's own BackColor and its separator choice in the
 * check box, so both properties read and write those widgets directly. Both user edits lead to
 * properties_Changed, which raises PropertiesChanged with the control as sender. A colour pick
 * raises it only when the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TagBar.GUI.Preferences
{
    /// <summary>
    /// Chooses a category's colour and whether separators stand between its buttons.
    /// </summary>
    public class TagCategoryPrefsChooser : UserControl
    {
        private Label labelColor;
        private Button buttonColor;
        private CheckBox checkBoxSeparators;
        private ColorDialog colorDialog;

        public TagCategoryPrefsChooser()
        {
            this.InitializeComponent();
        }

        public event EventHandler PropertiesChanged;

        public Color PanelColor
        {
            get { return this.buttonColor.BackColor; }
            set { this.buttonColor.BackColor = value; }
        }

        public bool ShowSeparators
        {
            get { return this.checkBoxSeparators.Checked; }
            // Setting this property raises PropertiesChanged whenever the value differs, through
            // CheckedChanged, while setting PanelColor never does.
            set { this.checkBoxSeparators.Checked = value; }
        }

        private void buttonColor_Click(object sender, EventArgs e)
        {
            this.colorDialog.Color = this.PanelColor;
            if (this.colorDialog.ShowDialog() == DialogResult.OK)
            {
                this.PanelColor = this.colorDialog.Color;
                this.properties_Changed(sender, e);
            }
        }

        private void properties_Changed(object sender, EventArgs e)
        {
            if (this.PropertiesChanged != null)
            {
                this.PropertiesChanged(this, e);
            }
        }

        private void InitializeComponent()
        {
            this.labelColor = new Label();
            this.buttonColor = new Button();
            this.checkBoxSeparators = new CheckBox();
            this.colorDialog = new ColorDialog();
            this.SuspendLayout();
            this.labelColor.AutoSize = true;
            this.labelColor.Location = new Point(6, 10);
            this.labelColor.Text = "Category colour:";
            this.buttonColor.FlatStyle = FlatStyle.Flat;
            this.buttonColor.Location = new Point(110, 5);
            this.buttonColor.Size = new Size(60, 22);
            this.buttonColor.Click += new EventHandler(this.buttonColor_Click);
            this.checkBoxSeparators.AutoSize = true;
            this.checkBoxSeparators.Location = new Point(190, 8);
            this.checkBoxSeparators.Text = "Separators between the buttons";
            this.checkBoxSeparators.CheckedChanged += new EventHandler(this.properties_Changed);
            this.colorDialog.FullOpen = true;
            this.Controls.Add(this.labelColor);
            this.Controls.Add(this.buttonColor);
            this.Controls.Add(this.checkBoxSeparators);
            this.Name = "TagCategoryPrefsChooser";
            this.Size = new Size(450, 32);
            this.ResumeLayout(false);
        }
    }
}
