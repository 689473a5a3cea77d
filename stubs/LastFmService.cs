// STAND-IN: Last.fm's web service and its sign-in can't be reached from here, and no package
// registry serves a client for them. This class stands in for both, in a namespace of its own:
// it keeps, per user, the tags on artists, albums and tracks, the loved and banned tracks and the
// playlists in one XML file, hands out a session key for a user name (no password, no browser)
// and refuses a session key it did not hand out. It checks no API account or signature.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace LastFmStandIn
{
    public class LastFmService
    {
        private static readonly object fileLock = new object();

        static LastFmService()
        {
            DataFile = Path.Combine(Environment.GetFolderPath(
                Environment.SpecialFolder.ApplicationData), "TagBar", "LastFmStandIn.xml");
        }

        /// <summary>
        /// Where the stand-in keeps what it holds.
        /// </summary>
        public static string DataFile { get; set; }

        /// <summary>
        /// Signs the user in, making the user known if need be, and returns the session key.
        /// </summary>
        public string GetSession(string userName)
        {
            lock (fileLock)
            {
                XDocument document = Load();
                XElement user = document.Root.Elements("User").FirstOrDefault(
                    u => (string)u.Attribute("name") == userName);
                if (user == null)
                {
                    user = new XElement("User", new XAttribute("name", userName),
                        new XAttribute("session", Guid.NewGuid().ToString("N")));
                    document.Root.Add(user);
                    Save(document);
                }

                return (string)user.Attribute("session");
            }
        }

        public string GetUserName(string sessionKey)
        {
            return Read(sessionKey, user => (string)user.Attribute("name"));
        }

        /// <summary>
        /// album and track are null for an artist; track is null for an album, album for a track.
        /// </summary>
        public void AddTag(string sessionKey, string artist, string album, string track, string tag)
        {
            Change(sessionKey, user =>
            {
                if (!Tags(user, artist, album, track).Any(t => (string)t.Attribute("name") == tag))
                {
                    user.Add(new XElement("Tag", Target(artist, album, track), new XAttribute("name", tag)));
                }
            });
        }

        public void RemoveTag(string sessionKey, string artist, string album, string track, string tag)
        {
            Change(sessionKey, user => Tags(user, artist, album, track)
                .Where(t => (string)t.Attribute("name") == tag).Remove());
        }

        public string[] GetTags(string sessionKey, string artist, string album, string track)
        {
            return Read(sessionKey, user => Tags(user, artist, album, track)
                .Select(t => (string)t.Attribute("name")).ToArray());
        }

        /// <summary>
        /// Every tag the user has put on anything.
        /// </summary>
        public string[] GetUserTags(string sessionKey)
        {
            return Read(sessionKey, user => user.Elements("Tag")
                .Select(t => (string)t.Attribute("name")).Distinct().ToArray());
        }

        public void Love(string sessionKey, string artist, string track)
        {
            Change(sessionKey, user => user.Add(new XElement("Loved", Target(artist, null, track))));
        }

        public void Ban(string sessionKey, string artist, string track)
        {
            Change(sessionKey, user => user.Add(new XElement("Banned", Target(artist, null, track))));
        }

        /// <summary>
        /// Adds the track to the user's playlist of that name, which is made if it isn't there.
        /// </summary>
        public void AddToPlaylist(string sessionKey, string playlist, string artist, string track)
        {
            Change(sessionKey, user =>
            {
                XElement list = user.Elements("Playlist").FirstOrDefault(
                    p => (string)p.Attribute("name") == playlist);
                if (list == null)
                {
                    list = new XElement("Playlist", new XAttribute("name", playlist));
                    user.Add(list);
                }

                list.Add(new XElement("Track", Target(artist, null, track)));
            });
        }

        public string[] GetPlaylists(string sessionKey)
        {
            return Read(sessionKey, user => user.Elements("Playlist")
                .Select(p => (string)p.Attribute("name")).ToArray());
        }

        private static object[] Target(string artist, string album, string track)
        {
            return new object[]
            {
                new XAttribute("artist", artist),
                album == null ? null : new XAttribute("album", album),
                track == null ? null : new XAttribute("track", track)
            };
        }

        private static System.Collections.Generic.IEnumerable<XElement> Tags(
            XElement user, string artist, string album, string track)
        {
            return user.Elements("Tag").Where(t => (string)t.Attribute("artist") == artist
                && (string)t.Attribute("album") == album
                && (string)t.Attribute("track") == track).ToList();
        }

        private static T Read<T>(string sessionKey, Func<XElement, T> read)
        {
            lock (fileLock)
            {
                return read(User(Load(), sessionKey));
            }
        }

        private static void Change(string sessionKey, Action<XElement> change)
        {
            lock (fileLock)
            {
                XDocument document = Load();
                change(User(document, sessionKey));
                Save(document);
            }
        }

        private static XElement User(XDocument document, string sessionKey)
        {
            XElement user = document.Root.Elements("User").FirstOrDefault(
                u => sessionKey != null && (string)u.Attribute("session") == sessionKey);
            if (user == null)
            {
                throw new UnauthorizedAccessException("Invalid session key");
            }

            return user;
        }

        private static XDocument Load()
        {
            return File.Exists(DataFile) ? XDocument.Load(DataFile) : new XDocument(new XElement("LastFm"));
        }

        private static void Save(XDocument document)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DataFile));
            document.Save(DataFile);
        }
    }
}
