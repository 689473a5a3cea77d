/*
 * These tests drive the TagBar window through its private fields and protected event methods
 * rather than real input. Most tests first save a signed-in configuration whose entries read as
 * category before the slash and tag after it, then run their checks inside WithBar against a live
 * bar. The checks cover one panel per category, the first-start preferences flow, drop counting in
 * the info box, fading, dragging, the tray icon, and the bar's place being kept between runs. The
 * first-start test builds and shows the form itself and answers the preferences dialog through
 * WhenPreferencesOpen.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TagBar.GUI;
using Xunit;

namespace TagBar.Tests
{
    public class TagBarGUITests : ScratchFolder
    {
        [Fact]
        public void EachCategoryGetsAPanelAndTheComboBoxShowsOneAtATime()
        {
            // Two Genres tags and one Moods tag yield the two panels and the two Genres buttons
            // asserted below.
            SignedInSettings("Genres/rock", "Genres/pop", "Moods/calm").SaveConfiguration();

            WithBar(tagBar =>
            {
                TagControlPanelContainer container = Field<TagControlPanelContainer>(tagBar, "tagControlPanelContainer");
                ComboBox comboBox = Field<ComboBox>(tagBar, "comboBoxTag");
                TagControlPanel genres = container.TagControlPanels["Genres"];
                TagControlPanel moods = container.TagControlPanels["Moods"];
                TagControl[] buttons = genres.Controls.Cast<TagControl>().ToArray();

                // Categories appear in the order they were first listed in the settings.
                Assert.Equal(new[] { "Genres", "Moods" }, comboBox.Items.Cast<string>());
                Assert.Equal(2, container.TagControlPanels.Count);
                Assert.Equal(new[] { "rock", "pop" }, buttons.Select(b => b.TagItemName));
                // rock ends at or before pop begins, so the buttons run left to right without
                // overlapping.
                Assert.True(buttons[0].Right <= buttons[1].Left);
                Assert.True(genres.Visible);
                Assert.False(moods.Visible);

                // Setting SelectedItem in code is enough to swap the visible panel; no click is
                // needed.
                comboBox.SelectedItem = "Moods";

                Assert.False(genres.Visible);
                Assert.True(moods.Visible);
            });
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheFirstStartOpensThePreferencesAndCancelWithNoUserEndsTheProgram(bool signIn)
        {
            // The handler's write lands in this local, so the final assertion can read it after
            // the form's thread is done.
            CloseReason closed = CloseReason.None;
            OnThreadOfItsOwn(() =>
            {
                using (TagBarGUI tagBar = new TagBarGUI())
                {
                    tagBar.FormClosing += (sender, e) => closed = e.CloseReason;
                    // The handler is registered before Show because the first start opens the
                    // preferences dialog.
                    WhenPreferencesOpen(dialog =>
                    {
                        if (signIn)
                        {
                            Field<TextBox>(dialog, "textBoxUserName").Text = "alice";
                            Field<Button>(dialog, "buttonSignIn").PerformClick();
                            Field<TextBox>(dialog, "textBoxCategory").Text = "Genres";
                            Field<Button>(dialog, "buttonAddCategory").PerformClick();
                        }

                        // With signIn the dialog is confirmed holding user alice and category
                        // Genres; otherwise it is cancelled with no user.
                        Field<Button>(dialog, signIn ? "buttonOK" : "buttonCancel").PerformClick();
                    });

                    tagBar.Show();

                    // Once Show returns, the combo box already holds the category added in the
                    // dialog, or nothing after Cancel.
                    Assert.Equal(signIn ? new[] { "Genres" } : new string[0], Field<ComboBox>(tagBar, "comboBoxTag").Items.Cast<string>());
                }
            });

            // Cancel with no user ends the program through Application.Exit; a confirmed sign-in
            // leaves closed at None.
            Assert.Equal(signIn ? CloseReason.None : CloseReason.ApplicationExitCall, closed);
        }

        [Fact]
        public void ADropOnATagButtonIsCountedInTheInfoBoxThatGrowsUnderTheMouse()
        {
            SignedInSettings("Genres/rock").SaveConfiguration();
            // Two files share artist and album, and the third carries no tags at all.
            string[] files =
            {
                this.AudioFile("a", "Artist A", "Album A", "Song A"),
                this.AudioFile("b", "Artist A", "Album A", "Song B"),
                this.AudioFile("untagged", null, null, null)
            };

            WithBar(tagBar =>
            {
                InfoBox infoBox = Field<InfoBox>(tagBar, "infoBox");
                Control rock = Field<TagControlPanelContainer>(tagBar, "tagControlPanelContainer").TagControlPanels["Genres"].Controls[0];

                // The drop goes to the rock button's first child and carries the three paths as
                // file-drop data, with Copy allowed.
                Raise(rock.Controls[0], "OnDragDrop", new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                // Drops are counted asynchronously, so the test waits until all three are counted
                // as submissions.
                WaitFor(() => infoBox.Submissions == 3);

                // The three dropped files split one each into submitted, failed and double
                // submission, which adds up to 3.
                Assert.Equal(new[] { 3, 1, 1, 1 }, new[] { infoBox.Droped, infoBox.Submitted, infoBox.Failed, infoBox.DoubleSubmission });
                Raise(infoBox, "OnMouseEnter", EventArgs.Empty);
                Assert.Equal(infoBox.HeightBig, infoBox.Height);
                // The real cursor is put 20 pixels below the box before the leave event, so it
                // lies outside the box when the box shrinks back.
                Cursor.Position = new Point(infoBox.Left + 10, infoBox.Bottom + 20);
                Raise(infoBox, "OnMouseLeave", EventArgs.Empty);
                Assert.Equal(infoBox.HeightSmall, infoBox.Height);
            });
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheBarFadesAfterTheMouseLeftItUnlessFadeIsOff(bool fade)
        {
            ConfigurationManager config = SignedInSettings("Genres/rock");
            config.Fade = fade;
            config.SaveConfiguration();

            WithBar(tagBar =>
            {
                // Leaving the bar hands back to the GUI thread at once: the fade timer does the waiting.
                Stopwatch watch = Stopwatch.StartNew();
                Raise(tagBar, "OnMouseLeave", EventArgs.Empty);
                Assert.InRange(watch.ElapsedMilliseconds, 0, 500);
                if (fade)
                {
                    WaitFor(() => tagBar.Opacity <= config.FadeTo);
                    // The range lets the last step land up to one FadeInterval below FadeTo.
                    Assert.InRange(tagBar.Opacity, config.FadeTo - config.FadeInterval, config.FadeTo);
                    // Entering the bar again restores it, so both cases end with the timer stopped
                    // and full opacity.
                    Raise(tagBar, "OnMouseEnter", EventArgs.Empty);
                }

                Assert.False(Field<System.Windows.Forms.Timer>(tagBar, "tmrFade").Enabled);
                Assert.Equal(1, tagBar.Opacity);
            });
        }

        [Fact]
        public void DraggingTheBarMovesItByTheMousesTravelWithTheInfoBoxUnderIt()
        {
            SignedInSettings("Genres/rock").SaveConfiguration();

            WithBar(tagBar =>
            {
                InfoBox infoBox = Field<InfoBox>(tagBar, "infoBox");
                Point start = tagBar.Location;

                // Pressing at (10,5) and moving to (25,12) is a travel of (15,7); after the button
                // is released, the move to (50,50) must not shift the bar.
                Raise(tagBar, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 5, 0));
                Raise(tagBar, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 25, 12, 0));
                Raise(tagBar, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 25, 12, 0));
                Raise(tagBar, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 50, 50, 0));

                Assert.Equal(new Point(start.X + 15, start.Y + 7), tagBar.Location);
                // The info box is right-aligned with the bar and overlaps its bottom edge by one
                // pixel.
                Assert.Equal(tagBar.Right, infoBox.Right);
                Assert.Equal(tagBar.Bottom - 1, infoBox.Top);
            });
        }

        [Fact]
        public void TheTrayIconHidesAndShowsTheBarAndHoldsTheMenu()
        {
            SignedInSettings("Genres/rock").SaveConfiguration();

            WithBar(tagBar =>
            {
                InfoBox infoBox = Field<InfoBox>(tagBar, "infoBox");
                NotifyIcon notifyIcon = Field<NotifyIcon>(tagBar, "notifyIcon");

                // The first double click hides both windows and the second brings both back.
                Raise(notifyIcon, "OnDoubleClick", EventArgs.Empty);
                Assert.False(tagBar.Visible || infoBox.Visible);
                Raise(notifyIcon, "OnDoubleClick", EventArgs.Empty);
                Assert.True(tagBar.Visible && infoBox.Visible);
                Assert.Equal(new[] { "Preferences", "Log", "Exit" }, notifyIcon.ContextMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text));
            });
        }

        [Fact]
        public void ExitSavesTheBarsPlaceAndTheNextStartPutsItThere()
        {
            SignedInSettings("Genres/rock").SaveConfiguration();

            WithBar(tagBar =>
            {
                tagBar.Location = new Point(40, 60);
                // Exit is clicked after the move so that the new place is what gets saved.
                Field<Button>(tagBar, "buttonExit").PerformClick();
            });

            // A second bar starts from the saved settings and must open at the same point.
            WithBar(tagBar => Assert.Equal(new Point(40, 60), tagBar.Location));
        }
    }
}
