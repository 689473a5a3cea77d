using System;
using System.Threading;
using log4net;

namespace TagBar.LastFm
{
    /// <summary>
    /// Keeps the signed-in user's tags and playlists for the preferences rows. Initialize makes a
    /// new instance for each submitter, so listeners subscribe to the current one again.
    /// </summary>
    public class ListManager
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ListManager));

        private static ListManager instance;

        private readonly ILastFmSubmitter lastFmSubmitter;

        private ListManager(ILastFmSubmitter lastFmSubmitter)
        {
            this.lastFmSubmitter = lastFmSubmitter;
            this.Tags = new string[0];
            this.Playlists = new string[0];
        }

        /// <summary>
        /// Raised, on the thread that fetched them, when the lists have arrived.
        /// </summary>
        public event EventHandler ListRetrieved;

        public string[] Tags { get; private set; }

        public string[] Playlists { get; private set; }

        public static void Initialize(ILastFmSubmitter lastFmSubmitter)
        {
            instance = new ListManager(lastFmSubmitter);
        }

        /// <summary>
        /// Null until Initialize has been called.
        /// </summary>
        public static ListManager GetInstance()
        {
            return instance;
        }

        public void RefreshLists(bool inBackground)
        {
            if (inBackground)
            {
                ThreadPool.QueueUserWorkItem(state => this.Retrieve());
            }
            else
            {
                this.Retrieve();
            }
        }

        private void Retrieve()
        {
            try
            {
                this.Tags = this.lastFmSubmitter.GetUserTags();
                this.Playlists = this.lastFmSubmitter.GetPlaylists();
            }
            catch (Exception ex)
            {
                log.Error("Failed to retrieve the tags and playlists of "
                    + this.lastFmSubmitter.UserName, ex);
                return;
            }

            EventHandler handler = this.ListRetrieved;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
