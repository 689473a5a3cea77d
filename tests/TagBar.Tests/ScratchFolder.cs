using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using LastFmStandIn;

// The tests share the process's environment and the stand-in's file setting.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TagBar.Tests
{
    /// <summary>
    /// Gives each test an empty application data folder, so the settings file and the
    /// stand-in's file start empty.
    /// </summary>
    public abstract class ScratchFolder : IDisposable
    {
        protected readonly string Folder = Path.Combine(
            Path.GetTempPath(), "tagbar-" + Guid.NewGuid().ToString("N"));

        protected ScratchFolder()
        {
            Directory.CreateDirectory(this.Folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", this.Folder);
            LastFmService.DataFile = Path.Combine(this.Folder, "TagBar", "LastFmStandIn.xml");
        }

        protected string SettingsFile
        {
            get { return Path.Combine(this.Folder, "TagBar", "TagBar.xml"); }
        }

        public virtual void Dispose()
        {
            Directory.Delete(this.Folder, true);
        }

        protected static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(owner);
        }

        /// <summary>
        /// Raises a control's event as Windows Forms does, through its protected On method.
        /// </summary>
        protected static void Raise(Control control, string onEvent, EventArgs e)
        {
            typeof(Control).GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { e });
        }

        protected static void OnThreadOfItsOwn(Action action)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>
        /// A short silent WAV file, with ID3v2 tags unless artist is null.
        /// </summary>
        protected string AudioFile(string name, string artist, string album, string title)
        {
            string path = Path.Combine(this.Folder, name + ".wav");
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                writer.Write(36 + 800);
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(8000);
                writer.Write(8000);
                writer.Write((short)1);
                writer.Write((short)8);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(800);
                writer.Write(new byte[800]);
            }

            if (artist != null)
            {
                using (TagLib.File file = TagLib.File.Create(path))
                {
                    TagLib.Tag tag = file.GetTag(TagLib.TagTypes.Id3v2, true);
                    tag.Performers = new string[] { artist };
                    tag.Album = album;
                    tag.Title = title;
                    file.Save();
                }
            }

            return path;
        }
    }
}
