using System.Collections.Generic;
using System.Windows.Forms;
using TagBar.LastFm;

namespace TagBar.GUI
{
    /// <summary>
    /// Holds one TagControlPanel a category and shows one of them at a time.
    /// </summary>
    public class TagControlPanelContainer : Panel
    {
        public TagControlPanelContainer()
        {
            this.TagControlPanels = new Dictionary<string, TagControlPanel>();
        }

        /// <summary>
        /// The panels by category name.
        /// </summary>
        public Dictionary<string, TagControlPanel> TagControlPanels { get; private set; }

        public SubmissionManager SubmissionManager { get; set; }

        public ConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// Adds the panel, hidden, under its name.
        /// </summary>
        public void AddTagControlPanel(TagControlPanel tagControlPanel)
        {
            tagControlPanel.Visible = false;
            this.TagControlPanels.Add(tagControlPanel.Name, tagControlPanel);
            this.Controls.Add(tagControlPanel);
        }

        public void SetTagControlPanelVisible(string categoryName)
        {
            foreach (KeyValuePair<string, TagControlPanel> panel in this.TagControlPanels)
            {
                panel.Value.Visible = panel.Key == categoryName;
            }
        }
    }
}
