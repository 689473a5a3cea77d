/*
 * Drops files and Last.fm links on TagControl buttons and checks what reaches the LastFmService
 * data file. Each test builds a SubmissionManager over a LastFmSharpManager signed in as alice. It
 * keeps the latest counters from FileStatusUpdate and uses DropHandled to wait for each drop,
 * while a LastFmService instance reads back the result through the same session. Counters add up
 * across the drops of one test, so later checks include earlier drops. The last test only raises
 * DragEnter and checks the effect it offers.
 */
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.XPath;
using LastFmStandIn;
using TagBar.GUI;
using TagBar.LastFm;
using Xunit;

namespace TagBar.Tests
{
    /// <summary>
    /// Drops on a TagControl, submitted by the SubmissionManager through the LastFmSharpManager to
    /// the stand-in.
    /// </summary>
    public class SubmissionTests : ScratchFolder
    {
        /// <summary>
        /// Links are built by appending an artist, album or track path to this prefix.
        /// </summary>
        private const string Music = "http://www.last.fm/music/";

        private readonly ConfigurationManager config = new ConfigurationManager();
        private readonly LastFmService service = new LastFmService();
        private readonly SubmissionManager submissionManager;
        private readonly string session;
        /// <summary>
        /// This event is set by DropHandled. As an AutoResetEvent it clears after each wait, so
        /// every Drop waits for its own signal.
        /// </summary>
        private readonly AutoResetEvent handled = new AutoResetEvent(false);
        /// <summary>
        /// Holds the latest FileStatusUpdate arguments, replaced on each update.
        /// </summary>
        private FilesProcessedEventArgs counters;

        public SubmissionTests()
        {
            this.config.Initialize();
            LastFmSharpManager lastFm = new LastFmSharpManager(string.Empty, string.Empty);
            // The session key comes from LastFmSharpManager, so the same key lets the service
            // field read alice's data.
            this.session = lastFm.GetSessionKey("alice");
            lastFm.SetSession(this.session);
            this.submissionManager = new SubmissionManager(lastFm, this.config);
            this.submissionManager.FileStatusUpdate += (sender, e) => this.counters = e;
            this.submissionManager.DropHandled += (sender, e) => this.handled.Set();
        }

        public override void Dispose()
        {
            // The manager is disposed before the base class deletes the scratch folder.
            this.submissionManager.Dispose();
            base.Dispose();
        }

        [Fact]
        public void TaggedFilesDroppedOnATagButtonTagTheirArtistsOnce()
        {
            DataObject files = new DataObject(DataFormats.FileDrop, new string[]
            {
                this.AudioFile("a", "Artist A", "Album A", "Song A"),
                this.AudioFile("b", "Artist B", "Album B", "Song B")
            });

            this.Drop(SubmitType.Tag, TagMode.Artist, "rock", files);

            Assert.Equal(new[] { "rock" }, this.service.GetTags(this.session, "Artist A", null, null));
            Assert.Equal(new[] { "rock" }, this.service.GetTags(this.session, "Artist B", null, null));
            // The values follow the order in Counters(): two files dropped, two read, two
            // submitted, no failures or doubles, 100 percent done and none still active.
            Assert.Equal(new[] { 2, 2, 2, 0, 0, 100, 0 }, this.Counters());

            this.Drop(SubmitType.Tag, TagMode.Artist, "rock", files);

            // Dropping the same two files again raises dropped and read to four. Submitted stays
            // at two, and both files count as double submissions.
            Assert.Equal(new[] { 4, 4, 2, 0, 2, 100, 0 }, this.Counters());
        }

        /// <summary>
        /// Spaces may be written as + or %20 in a link, and "_" fills the album place of a track
        /// link. Each expected record is looked up by XPath under the user element.
        /// </summary>
        [Theory]
        [InlineData(SubmitType.Tag, TagMode.Album, "Artist+A/Album+A", "Tag[@artist='Artist A'][@album='Album A'][@name='v']")]
        [InlineData(SubmitType.Tag, TagMode.Track, "Artist+A/_/Song+A", "Tag[@artist='Artist A'][@track='Song A'][@name='v']")]
        [InlineData(SubmitType.Love, TagMode.Track, "Artist+A/_/Song%20A", "Loved[@artist='Artist A'][@track='Song A']")]
        [InlineData(SubmitType.Ban, TagMode.Track, "Artist+A/_/Song+A", "Banned[@artist='Artist A'][@track='Song A']")]
        [InlineData(SubmitType.Playlist, TagMode.Track, "Artist+A/_/Song+A", "Playlist[@name='v']/Track[@artist='Artist A'][@track='Song A']")]
        public void ALinkIsSubmittedAsTheButtonSays(SubmitType submitType, TagMode tagMode, string link, string stored)
        {
            this.Drop(submitType, tagMode, "v", new DataObject(Music + link));

            Assert.Equal(1, this.counters.DropedUrls);
            Assert.Equal(1, this.counters.Submitted);
            Assert.NotNull(XDocument.Load(LastFmService.DataFile).Root.XPathSelectElement("User/" + stored));
        }

        [Fact]
        public void RemoveButtonsTakeOneTagOrAllTagsOff()
        {
            this.service.AddTag(this.session, "Artist A", null, null, "rock");
            this.service.AddTag(this.session, "Artist A", null, null, "pop");
            DataObject link = new DataObject(Music + "Artist+A");

            this.Drop(SubmitType.Special_RemoveValue, TagMode.Artist, "pop", link);
            Assert.Equal(new[] { "rock" }, this.service.GetTags(this.session, "Artist A", null, null));

            // An empty value for RemoveValue counts as a failure and leaves the tags as they were.
            this.Drop(SubmitType.Special_RemoveValue, TagMode.Artist, string.Empty, link);
            Assert.Equal(1, this.counters.Failed);
            Assert.Equal(new[] { "rock" }, this.service.GetTags(this.session, "Artist A", null, null));

            this.Drop(SubmitType.Special_RemoveKey, TagMode.Artist, string.Empty, link);
            Assert.Empty(this.service.GetTags(this.session, "Artist A", null, null));
            // Submitted counts the first and third drops, the two that did not fail.
            Assert.Equal(2, this.counters.Submitted);
        }

        [Fact]
        public void AFileThatLacksWhatItsSubmissionNeedsFailsAndTheRestGoOn()
        {
            string untagged = this.AudioFile("untagged", null, null, null);
            string noTitle = this.AudioFile("notitle", "Artist A", "Album A", null);
            string notAudio = System.IO.Path.Combine(this.Folder, "notes.txt");
            System.IO.File.WriteAllText(notAudio, "no audio");
            string good = this.AudioFile("good", "Artist B", "Album B", "Song B");

            this.Drop(SubmitType.Love, TagMode.Track, "love", new DataObject(
                DataFormats.FileDrop, new string[] { untagged, noTitle, notAudio, good }));

            // Of four files, two are counted as read, only the fully tagged one is submitted, and
            // the other three fail; percent done still reaches 100.
            Assert.Equal(new[] { 4, 2, 1, 3, 0, 100, 0 }, this.Counters());
        }

        /// <summary>
        /// The test expects Copy only when the link fits the mode: an artist link for Artist, an
        /// artist/album link for Album, and a track link for Track. Any other pairing gets None.
        /// </summary>
        [Theory]
        [InlineData("Artist", SubmitType.Tag, TagMode.Artist, DragDropEffects.Copy)]
        [InlineData("Artist", SubmitType.Tag, TagMode.Track, DragDropEffects.None)]
        [InlineData("Artist/Album", SubmitType.Tag, TagMode.Album, DragDropEffects.Copy)]
        [InlineData("Artist/_/Track", SubmitType.Love, TagMode.Track, DragDropEffects.Copy)]
        [InlineData("Artist/_/Track", SubmitType.Tag, TagMode.Artist, DragDropEffects.None)]
        public void ATagButtonTakesOnlyTheLinksItCanSubmit(string link, SubmitType submitType, TagMode tagMode, DragDropEffects effect)
        {
            TagControl tagControl = new TagControl(this.submissionManager, this.config, "Genres", "b", "b", submitType, tagMode);
            DragEventArgs e = new DragEventArgs(new DataObject(Music + link), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);

            // The event is raised on the button's first child, the same label that Drop targets.
            Raise(tagControl.Controls[0], "OnDragEnter", e);

            Assert.Equal(effect, e.Effect);
        }

        private int[] Counters()
        {
            return new[]
            {
                this.counters.DropedFiles, this.counters.ReadAudioTags, this.counters.Submitted, this.counters.Failed,
                this.counters.DoubleSubmissions, this.counters.PrecentDone, this.counters.ActiveSubmissions
            };
        }

        /// <summary>
        /// Drops on the button's label, which fills the button, and waits until the drop is handled.
        /// </summary>
        private void Drop(SubmitType submitType, TagMode tagMode, string value, IDataObject data)
        {
            TagControl tagControl = new TagControl(this.submissionManager, this.config, "Genres", value, value, submitType, tagMode);
            Raise(tagControl.Controls[0], "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
            Assert.True(this.handled.WaitOne(10000));
        }
    }
}
