using System;
using LastFmStandIn;

namespace TagBar.LastFm
{
    /// <summary>
    /// Talks to Last.fm for one user, who is set by a stored session key. Here the service is
    /// the stand-in of stubs/.
    /// </summary>
    public class LastFmSharpManager : ILastFmSubmitter, IDisposable
    {
        private readonly LastFmService service = new LastFmService();
        private string sessionKey;

        /// <summary>
        /// The stand-in checks no API account, so the key and secret go no further.
        /// </summary>
        public LastFmSharpManager(string apiKey, string apiSecret)
        {
        }

        public string UserName { get; private set; }

        public bool HasSession
        {
            get { return this.sessionKey != null; }
        }

        /// <summary>
        /// Signs the user in and returns the session key to store.
        /// </summary>
        public string GetSessionKey(string userName)
        {
            return this.service.GetSession(userName);
        }

        /// <summary>
        /// Throws for a key that the service does not know.
        /// </summary>
        public void SetSession(string sessionKey)
        {
            this.UserName = this.service.GetUserName(sessionKey);
            this.sessionKey = sessionKey;
        }

        public void AddTag(string artist, string album, string track, string tag)
        {
            this.service.AddTag(this.sessionKey, artist, album, track, tag);
        }

        public void RemoveTag(string artist, string album, string track, string tag)
        {
            this.service.RemoveTag(this.sessionKey, artist, album, track, tag);
        }

        public string[] GetTags(string artist, string album, string track)
        {
            return this.service.GetTags(this.sessionKey, artist, album, track);
        }

        public void Love(string artist, string track)
        {
            this.service.Love(this.sessionKey, artist, track);
        }

        public void Ban(string artist, string track)
        {
            this.service.Ban(this.sessionKey, artist, track);
        }

        public void AddToPlaylist(string playlist, string artist, string track)
        {
            this.service.AddToPlaylist(this.sessionKey, playlist, artist, track);
        }

        public string[] GetUserTags()
        {
            return this.service.GetUserTags(this.sessionKey);
        }

        public string[] GetPlaylists()
        {
            return this.service.GetPlaylists(this.sessionKey);
        }

        /// <summary>
        /// Ends the session: nothing more is sent.
        /// </summary>
        public void Dispose()
        {
            this.sessionKey = null;
        }
    }
}
