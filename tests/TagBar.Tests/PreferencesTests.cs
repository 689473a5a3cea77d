/*
 * Drives the preferences controls as a user would, by clicking their buttons and setting their
 * private fields reached by reflection, then checks what ends up in the settings. One test edits a
 * TagItemManager's rows directly. Another fills in the PreferencesDialog, presses OK and reloads
 * the saved file. The last opens the dialog from a running bar to see which values its rows offer
 * once alice's LastFmService data arrives. The helpers find rows by looking one level into each
 * panel that a manager holds.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LastFmStandIn;
using TagBar.GUI;
using TagBar.GUI.Preferences;
using TagBar.LastFm;
using Xunit;

namespace TagBar.Tests
{
    public class PreferencesTests : ScratchFolder
    {
        [Fact]
        public void RowsAddedMovedAndRemovedByTheirOwnButtonsMakeTheItemList()
        {
            using (Form form = new Form())
            {
                TagItemManager manager = new TagItemManager("Genres");
                form.Controls.Add(manager);
                TagItem rock = new TagItem();
                rock.TagItemName = "rock";
                rock.TagItemValue = "rock";
                manager.ShowItems(new List<TagItem> { rock }, Color.Khaki, false);
                form.Show();

                TagItem love = AddRowBelow(manager, rock);
                love.TagItemName = "love";
                love.TagItemValue = "love";
                love.SubmitType = SubmitType.Love;
                // This row has a name but no value, and the test expects it to stay out of
                // ItemList.
                TagItem empty = AddRowBelow(manager, love);
                empty.TagItemName = "no value";
                Assert.Equal("rock love", Names(manager));

                Click(love, "^");
                Assert.Equal("love rock", Names(manager));
                // Moving the first row up changes nothing.
                Click(love, "^");
                Assert.Equal("love rock", Names(manager));
                Click(love, "v");
                Assert.Equal("rock love", Names(manager));

                Click(rock, "-");
                Assert.Equal("love", Names(manager));
                // The remaining item keeps the SubmitType that was set on its row.
                Assert.Equal(SubmitType.Love, manager.ItemList[0].SubmitType);
            }
        }

        [Fact]
        public void OkWritesTheSignInThePagesAndTheLooksToTheSettings()
        {
            ConfigurationManager config = new ConfigurationManager();
            config.Initialize();
            config.Start();
            CategoryParameters moods = new CategoryParameters();
            foreach (string name in new[] { "calm", "sad" })
            {
                SimpleTagItem sti = new SimpleTagItem("Moods", name, name, SubmitType.Tag, TagMode.Track);
                moods.ItemsDict[sti] = sti;
            }

            config.CategoryManager["Moods"] = moods;

            using (PreferencesDialog dialog = new PreferencesDialog(config, null))
            {
                dialog.Show();
                // Signing in with no user name must leave a message on the dialog.
                Field<Button>(dialog, "buttonSignIn").PerformClick();
                Assert.NotEqual(string.Empty, Field<Label>(dialog, "labelMessage").Text);
                Field<TextBox>(dialog, "textBoxUserName").Text = "alice";
                Field<Button>(dialog, "buttonSignIn").PerformClick();
                Field<TextBox>(dialog, "textBoxCategory").Text = "Genres";
                Field<Button>(dialog, "buttonAddCategory").PerformClick();
                // The new category gets the second tab, after Moods. The first control on that
                // page is searched for the single empty row it starts with.
                TagItem row = Rows(Field<TabControl>(dialog, "tabControlCategories").TabPages[1].Controls[0]).Single();
                row.TagItemName = "rock";
                row.TagItemValue = "rock";
                Field<TagControl>(dialog, "tagControlLove").Font = new Font(FontFamily.GenericSerif, 14F);

                Field<Button>(dialog, "buttonOK").PerformClick();

                Assert.Equal(DialogResult.OK, dialog.DialogResult);
            }

            // The reloaded manager is not started, yet it must hold everything that OK saved.
            ConfigurationManager loaded = new ConfigurationManager();
            loaded.Initialize();
            loaded.LoadConfiguration();
            Assert.Equal("alice", loaded.UserName);
            LastFmSharpManager lastFm = new LastFmSharpManager(string.Empty, string.Empty);
            // The saved session key must lead back to alice.
            lastFm.SetSession(loaded.SessionKeys.Single(k => k.Key == "alice").Value);
            Assert.Equal("alice", lastFm.UserName);
            Assert.Equal(new[] { "Moods", "Genres" }, loaded.CategoryManager.Keys.Cast<string>());
            Assert.Equal(new[] { "calm", "sad" }, loaded.CategoryManager["Moods"].ItemsDict.Values.Cast<SimpleTagItem>().Select(i => i.TagItemName));
            // A row left at its defaults is expected to be saved as a Tag on the Artist.
            Assert.Equal(
                new[] { new SimpleTagItem("Genres", "rock", "rock", SubmitType.Tag, TagMode.Artist) },
                loaded.CategoryManager["Genres"].ItemsDict.Values.Cast<SimpleTagItem>());
            Assert.Equal(14F, loaded.TagFontLove.Size);
        }

        [Fact]
        public void TagRowsOfferTheUsersTagsAndPlaylistRowsThePlaylistsOnceTheyArrive()
        {
            // Alice's tag on Artist A and her playlist Mix are written straight into LastFmService
            // under her session, so the dialog has exactly one of each to offer.
            ConfigurationManager config = SignedInSettings("Genres/rock");
            string session = config.SessionKeys.Single().Value;
            new LastFmService().AddTag(session, "Artist A", null, null, "jazz");
            new LastFmService().AddToPlaylist(session, "Mix", "Artist A", "Song A");
            SimpleTagItem mix = new SimpleTagItem("Genres", "mix", "Mix", SubmitType.Playlist, TagMode.Track);
            config.CategoryManager["Genres"].ItemsDict[mix] = mix;
            config.SaveConfiguration();

            WithBar(tagBar =>
            {
                ComboBox[] values = null;
                // The handler is set up before the menu click, since it has to run from within the
                // dialog's modal loop.
                WhenPreferencesOpen(dialog =>
                {
                    values = Rows(Field<TabControl>(dialog, "tabControlCategories").TabPages[0].Controls[0])
                        .Select(row => Field<ComboBox>(row, "comboBoxValue")).ToArray();
                    // The combo boxes fill in later, so the test lets messages run until every one
                    // of them has items.
                    WaitFor(() => values.All(value => value.Items.Count > 0));
                    dialog.Close();
                });
                Field<ToolStripMenuItem>(tagBar, "ToolStripMenuItemPreferences").PerformClick();

                // The first row found must offer the playlist names, and the second must offer the
                // user's tags.
                Assert.Equal(new[] { "Mix" }, values[0].Items.Cast<string>());
                Assert.Equal(new[] { "jazz" }, values[1].Items.Cast<string>());
            });
        }

        private static IEnumerable<TagItem> Rows(Control manager)
        {
            // Rows sit one level down, inside the panels that the manager holds.
            return manager.Controls.Cast<Control>().SelectMany(panel => panel.Controls.OfType<TagItem>());
        }

        private static string Names(TagItemManager manager)
        {
            return string.Join(" ", manager.ItemList.Select(item => item.TagItemName));
        }

        private static void Click(TagItem row, string button)
        {
            // Buttons are told apart by their text; Single fails if a row has none, or several,
            // with that text.
            row.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
        }

        private static TagItem AddRowBelow(TagItemManager manager, TagItem row)
        {
            List<TagItem> before = Rows(manager).ToList();
            Click(row, "+");
            // The new row is the one that was not there before the click.
            return Rows(manager).Except(before).Single();
        }
    }
}
