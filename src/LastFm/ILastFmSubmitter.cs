namespace TagBar.LastFm
{
    /// <summary>
    /// What TagBar sends to Last.fm and asks of it for the signed-in user. An artist is named by
    /// artist alone (album and track null), an album by artist and album, a track by artist and
    /// track.
    /// </summary>
    public interface ILastFmSubmitter
    {
        string UserName { get; }

        bool HasSession { get; }

        void AddTag(string artist, string album, string track, string tag);

        void RemoveTag(string artist, string album, string track, string tag);

        /// <summary>
        /// The user's tags on the artist, album or track.
        /// </summary>
        string[] GetTags(string artist, string album, string track);

        void Love(string artist, string track);

        void Ban(string artist, string track);

        void AddToPlaylist(string playlist, string artist, string track);

        /// <summary>
        /// Every tag the user has used.
        /// </summary>
        string[] GetUserTags();

        string[] GetPlaylists();
    }
}
