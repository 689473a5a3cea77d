/*
 * Turns drops of audio files or Last.fm links on a tag button into Last.fm calls. Submit runs on
 * the caller's thread, copies the dropped data into a Drop and queues it. A single background
 * worker takes the drops in order and reads artist, album and track from each file's audio tags or
 * from each link's path; Send then chooses the call to make on the current ILastFmSubmitter. One
 * FilesProcessedEventArgs object holds running counters that only the worker changes, and every
 * FileStatusUpdate handler receives that same object. A set of keys remembers what has been sent,
 * so a repeat is counted and skipped.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using log4net;

namespace TagBar.LastFm
{
    public delegate void FileStatusUpdateEventHandler(object sender, FilesProcessedEventArgs e);

    /// <summary>
    /// The counters since the program started, and how far the drop in hand has come.
    /// </summary>
    public class FilesProcessedEventArgs : EventArgs
    {
        /// <summary>
        /// The number of queued drops not yet finished, copied from the manager's counter at each
        /// update.
        /// </summary>
        public int ActiveSubmissions { get; set; }

        public int DropedFiles { get; set; }

        public int DropedUrls { get; set; }

        public int ReadAudioTags { get; set; }

        public int Submitted { get; set; }

        public int Failed { get; set; }

        public int DoubleSubmissions { get; set; }

        /// <summary>
        /// Percent of the current drop's items handled, from 0 to 100.
        /// </summary>
        public int PrecentDone { get; set; }
    }

    /// <summary>
    /// Takes the audio files and Last.fm links dropped on a tag button and submits them, one drop
    /// after the other, on a worker thread of its own. The events are raised on that thread.
    /// </summary>
    public class SubmissionManager : IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SubmissionManager));

        /// <summary>
        /// Filled by Submit and drained by the worker. CompleteAdding in Dispose lets the worker's
        /// loop end instead of blocking.
        /// </summary>
        private readonly BlockingCollection<Drop> drops = new BlockingCollection<Drop>();
        /// <summary>
        /// Keys of each successful submission since this manager was created. Only the worker
        /// thread reads or writes it.
        /// </summary>
        private readonly HashSet<string> submissions = new HashSet<string>();
        private readonly FilesProcessedEventArgs counters = new FilesProcessedEventArgs();
        /// <summary>
        /// Submit raises it and the worker lowers it, on different threads, so both sides use
        /// Interlocked.
        /// </summary>
        private int activeSubmissions;
        /// <summary>
        /// Volatile so that the worker sees the write made by Dispose without a lock.
        /// </summary>
        private volatile bool disposed;

        /// <summary>
        /// The settings hold nothing that a submission needs.
        /// </summary>
        public SubmissionManager(ILastFmSubmitter lastFmSubmitter, ConfigurationManager config)
        {
            this.LastFmSubmitter = lastFmSubmitter;
            Thread worker = new Thread(this.Work);
            worker.Name = "Submission";
            // As a background thread, the worker does not keep the process alive when the program
            // exits.
            worker.IsBackground = true;
            worker.Start();
        }

        public event EventHandler StartHandleDrop;

        public event EventHandler DropHandled;

        public event FileStatusUpdateEventHandler FileStatusUpdate;

        /// <summary>
        /// Settable, so a submitter for another user can be swapped in. Send reads it once for each
        /// item.
        /// </summary>
        public ILastFmSubmitter LastFmSubmitter { get; set; }

        /// <summary>
        /// Queues a file drop, or a drop of Last.fm links (one a line), for the worker.
        /// </summary>
        public void Submit(IDataObject data, SubmitType submitType, TagMode tagMode, string value)
        {
            Drop drop = new Drop();
            drop.SubmitType = submitType;
            drop.TagMode = tagMode;
            drop.Value = value;
            // When a drop holds both files and text, the files are used.
            if (data.GetDataPresent(DataFormats.FileDrop))
            {
                drop.FileDrop = true;
                drop.Items = (string[])data.GetData(DataFormats.FileDrop);
            }
            else if (data.GetDataPresent(typeof(string)))
            {
                // Each line holds one link. Splitting on both CR and LF with empty entries removed
                // handles CRLF text, so "a\r\nb" gives a and b.
                drop.Items = ((string)data.GetData(typeof(string))).Split(
                    new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                log.Warn("A drop holds neither files nor text");
                return;
            }

            // Counted before queueing, so ActiveSubmissions already includes this drop when the
            // worker reports on it.
            Interlocked.Increment(ref this.activeSubmissions);
            this.drops.Add(drop);
        }

        /// <summary>
        /// Takes no more drops; the worker ends after the item in hand.
        /// </summary>
        public void Dispose()
        {
            // The flag stops the item loop and skips any drops still queued. CompleteAdding then
            // releases the worker if it is waiting on an empty queue.
            this.disposed = true;
            this.drops.CompleteAdding();
        }

        private void Work()
        {
            // Blocks while the queue is empty.
            foreach (Drop drop in this.drops.GetConsumingEnumerable())
            {
                if (this.disposed)
                {
                    break;
                }

                try
                {
                    this.Raise(this.StartHandleDrop);
                    // A drop with no items raises StartHandleDrop and DropHandled but no status
                    // update.
                    for (int i = 0; i < drop.Items.Length && !this.disposed; i++)
                    {
                        this.HandleItem(drop, drop.Items[i]);
                        // The drop counts as active until its last item is done.
                        if (i == drop.Items.Length - 1)
                        {
                            Interlocked.Decrement(ref this.activeSubmissions);
                        }

                        this.counters.ActiveSubmissions = this.activeSubmissions;
                        // Integer division: with three items the updates read 33, 66 and 100.
                        this.counters.PrecentDone = (i + 1) * 100 / drop.Items.Length;
                        FileStatusUpdateEventHandler handler = this.FileStatusUpdate;
                        if (handler != null)
                        {
                            handler(this, this.counters);
                        }
                    }

                    this.Raise(this.DropHandled);
                }
                catch (Exception ex)
                {
                    // HandleItem catches its own exceptions, so anything that reaches here comes
                    // from an event handler. The rest of that drop is skipped, and the worker goes
                    // on with the next drop.
                    log.Error("Failed to report on a drop", ex);
                }
            }
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void HandleItem(Drop drop, string item)
        {
            string artist = null;
            string album = null;
            string track = null;
            try
            {
                if (drop.FileDrop)
                {
                    this.counters.DropedFiles++;
                    // TagLib chooses the reader from the file. An unreadable or unsupported file
                    // throws here and is counted as failed below.
                    using (TagLib.File file = TagLib.File.Create(item))
                    {
                        if (!file.Tag.IsEmpty)
                        {
                            // Counts files that have any tag. The values are used either way, and
                            // empty ones fail in Send.
                            this.counters.ReadAudioTags++;
                        }

                        // Falls back to the album artist when the file names no performer.
                        artist = file.Tag.FirstPerformer ?? file.Tag.FirstAlbumArtist;
                        album = file.Tag.Album;
                        track = file.Tag.Title;
                    }
                }
                else
                {
                    // .../music/Artist, .../music/Artist/Album or .../music/Artist/_/Track
                    this.counters.DropedUrls++;
                    // UrlDecode turns %20 and + into spaces, so names are sent as plain text.
                    string url = HttpUtility.UrlDecode(item.Trim());
                    int start = url.IndexOf("/music/", StringComparison.Ordinal);
                    // 7 is the length of /music/. For example, .../music/Artist/_/Track gives
                    // Artist, _ and Track, so artist and track are set and album stays null. A
                    // link without /music/ gives no parts and fails in Send, and four or more
                    // parts leave both album and track null.
                    string[] parts = start < 0
                        ? new string[0] : url.Substring(start + 7).TrimEnd('/').Split('/');
                    artist = parts.Length > 0 ? parts[0] : null;
                    album = parts.Length == 2 ? parts[1] : null;
                    track = parts.Length == 3 ? parts[2] : null;
                }

                this.Send(drop, artist, album, track);
            }
            catch (Exception ex)
            {
                log.Error("Failed to submit " + item, ex);
                this.counters.Failed++;
            }
        }

        private void Send(Drop drop, string artist, string album, string track)
        {
            // Tags go on what the button's mode names; the other kinds always go on a track.
            TagMode mode = drop.SubmitType == SubmitType.Love
                || drop.SubmitType == SubmitType.Ban
                || drop.SubmitType == SubmitType.Playlist ? TagMode.Track : drop.TagMode;
            // Only the level named by the mode is kept. In Artist mode both album and track are
            // dropped, so a tag button in that mode puts its tag on the artist of a track link.
            album = mode == TagMode.Album ? album : null;
            track = mode == TagMode.Track ? track : null;
            if (String.IsNullOrEmpty(artist)
                || (mode == TagMode.Album && String.IsNullOrEmpty(album))
                || (mode == TagMode.Track && String.IsNullOrEmpty(track))
                || (drop.SubmitType == SubmitType.Special_RemoveValue
                    && String.IsNullOrEmpty(drop.Value)))
            {
                log.Warn(String.Format("Not enough to submit: artist={0}, album={1}, track={2}",
                    artist, album, track));
                this.counters.Failed++;
                return;
            }

            ILastFmSubmitter submitter = this.LastFmSubmitter;
            // String.Join writes nulls as empty text. The user is part of the key, so the same
            // drop is still sent for a different user.
            string key = String.Join("\n", submitter.UserName, drop.SubmitType,
                drop.Value, artist, album, track);
            if (this.submissions.Contains(key))
            {
                this.counters.DoubleSubmissions++;
                return;
            }

            switch (drop.SubmitType)
            {
                case SubmitType.Tag:
                    submitter.AddTag(artist, album, track, drop.Value);
                    break;
                case SubmitType.Playlist:
                    submitter.AddToPlaylist(drop.Value, artist, track);
                    break;
                case SubmitType.Love:
                    submitter.Love(artist, track);
                    break;
                case SubmitType.Ban:
                    submitter.Ban(artist, track);
                    break;
                case SubmitType.Special_RemoveKey:
                    // Removes every tag the user has on that artist, album or track.
                    foreach (string tag in submitter.GetTags(artist, album, track))
                    {
                        submitter.RemoveTag(artist, album, track, tag);
                    }

                    break;
                case SubmitType.Special_RemoveValue:
                    submitter.RemoveTag(artist, album, track, drop.Value);
                    break;
            }

            // Recorded only after the call returns. A call that throws ends up in HandleItem's
            // catch, is counted as failed, and can be tried again by a later drop.
            this.submissions.Add(key);
            this.counters.Submitted++;
        }

        /// <summary>
        /// One queued drop. Submit fills it and the worker only reads it.
        /// </summary>
        private class Drop
        {
            public bool FileDrop;
            public string[] Items;
            public SubmitType SubmitType;
            public TagMode TagMode;
            public string Value;
        }
    }
}
