using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using LastFmStandIn;
using TagBar.Base;
using TagBar.GUI;
using TagBar.GUI.Preferences;
using Xunit;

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
        /// Raises a component's event as Windows Forms does, through its non-public On method.
        /// </summary>
        protected static void Raise(object component, string onEvent, EventArgs e)
        {
            component.GetType().GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(component, new object[] { e });
        }

        /// <summary>
        /// Settings with alice signed in to the stand-in and a tag button for each
        /// "Category/name" (tag and value alike, Tag, Artist); the caller saves them.
        /// </summary>
        protected static ConfigurationManager SignedInSettings(params string[] items)
        {
            ConfigurationManager config = new ConfigurationManager();
            config.Initialize();
            config.Start();
            config.CheckForUpdate = false;
            config.UserName = "alice";
            config.SessionKeys.Add(new StringKeyValuePair("alice", new LastFmService().GetSession("alice")));
            foreach (string item in items)
            {
                string[] names = item.Split('/');
                if (!config.CategoryManager.Contains(names[0]))
                {
                    config.CategoryManager[names[0]] = new CategoryParameters();
                }

                SimpleTagItem sti = new SimpleTagItem(names[0], names[1], names[1], SubmitType.Tag, TagMode.Artist);
                config.CategoryManager[names[0]].ItemsDict[sti] = sti;
            }

            return config;
        }

        /// <summary>
        /// Starts the bar from the saved settings, as Program.Main does, on a thread of its own.
        /// </summary>
        protected static void WithBar(Action<TagBarGUI> use)
        {
            OnThreadOfItsOwn(() =>
            {
                using (TagBarGUI tagBar = new TagBarGUI())
                {
                    tagBar.Show();
                    use(tagBar);
                }
            });
        }

        /// <summary>
        /// Handles the Preferences dialog once it is shown, from within its modal loop.
        /// </summary>
        protected static void WhenPreferencesOpen(Action<PreferencesDialog> handle)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Tick += (sender, e) =>
            {
                PreferencesDialog dialog = Application.OpenForms.OfType<PreferencesDialog>().FirstOrDefault();
                if (dialog != null && dialog.Visible)
                {
                    timer.Dispose();
                    handle(dialog);
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Lets the GUI thread handle its messages until the condition holds, for ten seconds at most.
        /// </summary>
        protected static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }

            Assert.True(condition());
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
