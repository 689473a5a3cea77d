using System.Linq;
using System.Windows.Forms;
using LastFmStandIn;
using TagBar.Base;
using TagBar.GUI;
using Xunit;

namespace TagBar.Tests
{
    public class TagBarGUITests : ScratchFolder
    {
        [Fact]
        public void EachCategoryGetsAPanelAndTheComboBoxShowsOneAtATime()
        {
            ConfigurationManager config = new ConfigurationManager();
            config.Initialize();
            config.Start();
            config.CheckForUpdate = false;
            config.UserName = "alice";
            config.SessionKeys.Add(new StringKeyValuePair("alice", new LastFmService().GetSession("alice")));
            foreach (string item in new[] { "Genres/rock", "Genres/pop", "Moods/calm" })
            {
                string[] names = item.Split('/');
                if (!config.CategoryManager.Contains(names[0]))
                {
                    config.CategoryManager[names[0]] = new CategoryParameters();
                }

                SimpleTagItem sti = new SimpleTagItem(names[0], names[1], names[1], SubmitType.Tag, TagMode.Artist);
                config.CategoryManager[names[0]].ItemsDict[sti] = sti;
            }

            config.SaveConfiguration();

            OnThreadOfItsOwn(() =>
            {
                using (TagBarGUI tagBar = new TagBarGUI())
                {
                    tagBar.Show();
                    TagControlPanelContainer container = Field<TagControlPanelContainer>(tagBar, "tagControlPanelContainer");
                    ComboBox comboBox = Field<ComboBox>(tagBar, "comboBoxTag");
                    TagControlPanel genres = container.TagControlPanels["Genres"];
                    TagControlPanel moods = container.TagControlPanels["Moods"];
                    TagControl[] buttons = genres.Controls.Cast<TagControl>().ToArray();

                    Assert.Equal(new[] { "Genres", "Moods" }, comboBox.Items.Cast<string>());
                    Assert.Equal(2, container.TagControlPanels.Count);
                    Assert.Equal(new[] { "rock", "pop" }, buttons.Select(b => b.TagItemName));
                    Assert.True(buttons[0].Right <= buttons[1].Left);
                    Assert.True(genres.Visible);
                    Assert.False(moods.Visible);

                    comboBox.SelectedItem = "Moods";

                    Assert.False(genres.Visible);
                    Assert.True(moods.Visible);
                }
            });
        }
    }
}
