namespace TagBar.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// The images of Resources.resx, by name.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager(
                        "TagBar.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceManager;
            }
        }

        internal static Bitmap close
        {
            get { return (Bitmap)ResourceManager.GetObject("close"); }
        }

        internal static Bitmap close_small
        {
            get { return (Bitmap)ResourceManager.GetObject("close_small"); }
        }

        internal static Bitmap color
        {
            get { return (Bitmap)ResourceManager.GetObject("color"); }
        }

        internal static Bitmap configure
        {
            get { return (Bitmap)ResourceManager.GetObject("configure"); }
        }

        internal static Bitmap font
        {
            get { return (Bitmap)ResourceManager.GetObject("font"); }
        }

        internal static Bitmap log
        {
            get { return (Bitmap)ResourceManager.GetObject("log"); }
        }

        internal static Bitmap wait
        {
            get { return (Bitmap)ResourceManager.GetObject("wait"); }
        }
    }
}
