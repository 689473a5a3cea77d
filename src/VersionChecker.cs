using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml.Linq;

namespace VersionChecker.Version
{
    /// <summary>
    /// Reads the newest version from the XML at UriVersionXml, which is a single element
    /// holding a version number: &lt;version&gt;1.2.0.0&lt;/version&gt;.
    /// </summary>
    public class VersionChecker
    {
        public Uri UriVersionXml { get; set; }

        public string HomePageUrl { get; set; }

        public string HomePageName { get; set; }

        public string WindowName { get; set; }

        /// <summary>
        /// Tells whether the newest version is newer than the given one. With showMessage a newer
        /// version is said in a message that offers to open the home page in the browser.
        /// </summary>
        public bool CheckNewVersionAvailable(string version, bool showMessage)
        {
            System.Version newest = new System.Version(
                XDocument.Load(this.UriVersionXml.AbsoluteUri).Root.Value.Trim());
            bool newer = newest > new System.Version(version);
            if (newer && showMessage && MessageBox.Show(String.Format(
                "Version {0} is out; this is {1}. Open the {2} ({3})?",
                newest, version, this.HomePageName, this.HomePageUrl),
                this.WindowName, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                Process.Start(this.HomePageUrl);
            }

            return newer;
        }
    }
}
