using System;
using System.Windows.Forms;

namespace TagBar.GUI
{
    /// <summary>
    /// Starts TagBar. Run it in TagBar.exe's folder: the log4net configuration and the log are
    /// found from the working folder.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            TagBarGUI tagBar = new TagBarGUI();

            // Mono draws a caption on a tool window even without text and control box, and it
            // would fill the whole bar; a single border leaves the bar as it is on Windows.
            if (Type.GetType("Mono.Runtime") != null)
            {
                tagBar.FormBorderStyle = FormBorderStyle.FixedSingle;
            }

            Application.Run(tagBar);
        }
    }
}
