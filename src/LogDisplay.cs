using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TagBar.GUI
{
    /// <summary>
    /// The one window that shows the log file that log4net writes. The file is read again each
    /// time the window is shown, while log4net holds it open.
    /// </summary>
    public class LogDisplay : Form
    {
        private static LogDisplay instance;

        private TextBox textBoxLog;
        private Label labelLog;

        private LogDisplay()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The configuration that writes the log.
        /// </summary>
        public string Log4NetConfigPath { get; set; }

        public string LogFilePath { get; set; }

        /// <summary>
        /// The window, or a new one once it has been disposed.
        /// </summary>
        public static LogDisplay GetInstance()
        {
            if (instance == null || instance.IsDisposed)
            {
                instance = new LogDisplay();
            }

            return instance;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (this.Visible)
            {
                this.ReadLog();
            }

            base.OnVisibleChanged(e);
        }

        private void ReadLog()
        {
            this.labelLog.Text = this.LogFilePath + ", written as "
                + this.Log4NetConfigPath + " says";
            if (!File.Exists(this.LogFilePath))
            {
                this.textBoxLog.Text = "There is no log file " + this.LogFilePath + " yet.";
                return;
            }

            using (StreamReader reader = new StreamReader(new FileStream(this.LogFilePath,
                FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                this.textBoxLog.Text = reader.ReadToEnd();
            }

            // Newest lines last, and in view.
            this.textBoxLog.SelectionStart = this.textBoxLog.TextLength;
            this.textBoxLog.ScrollToCaret();
        }

        private void InitializeComponent()
        {
            this.textBoxLog = new TextBox();
            this.labelLog = new Label();
            this.SuspendLayout();
            // 
            // textBoxLog
            // 
            this.textBoxLog.Dock = DockStyle.Fill;
            this.textBoxLog.Font = new Font(FontFamily.GenericMonospace, 8.25F);
            this.textBoxLog.Multiline = true;
            this.textBoxLog.Name = "textBoxLog";
            this.textBoxLog.ReadOnly = true;
            this.textBoxLog.ScrollBars = ScrollBars.Both;
            this.textBoxLog.WordWrap = false;
            // 
            // labelLog
            // 
            this.labelLog.Dock = DockStyle.Bottom;
            this.labelLog.Name = "labelLog";
            this.labelLog.Height = 20;
            // 
            // LogDisplay
            // 
            this.ClientSize = new Size(700, 400);
            this.Controls.Add(this.textBoxLog);
            this.Controls.Add(this.labelLog);
            this.Name = "LogDisplay";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "TagBar Log";
            this.ResumeLayout(false);
        }
    }
}
