/*
 * Checks the Log window against a file that log4net is still writing, and the version check
 * against a local HTTP server that answers one request. The log test opens the window afresh after
 * each message to see the new line. The version test serves a fixed newest version and compares it
 * with three running versions.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using TagBar.GUI;
using Xunit;

namespace TagBar.Tests
{
    public class LogAndVersionTests : ScratchFolder
    {
        [Fact]
        public void TheLogWindowShowsTheLogThatLog4netHoldsOpenAndReadsItAgain()
        {
            string logFile = Path.Combine(this.Folder, "TagBar.log");
            // Nothing has been logged yet, so the file does not exist and the window must say so.
            Assert.Contains("no log file", ShownLog(logFile));

            FileAppender appender = new FileAppender();
            appender.File = logFile;
            appender.Layout = new PatternLayout("%message%newline");
            appender.ActivateOptions();
            // A repository named by a fresh GUID keeps this appender apart from any other log4net
            // configuration in the process.
            string repository = Guid.NewGuid().ToString();
            BasicConfigurator.Configure(LogManager.CreateRepository(repository), appender);
            try
            {
                ILog log = LogManager.GetLogger(repository, "test");
                log.Info("first line");
                Assert.Contains("first line", ShownLog(logFile));
                log.Info("second line");
                Assert.Contains("second line", ShownLog(logFile));
            }
            finally
            {
                // Closing the appender releases the log file before the scratch folder is deleted.
                appender.Close();
            }
        }

        [Theory]
        [InlineData("1.1.0.0", true)]
        [InlineData("1.2.0.0", false)]
        [InlineData("1.10.0.0", false)]
        public void ANewerVersionIsToldAndTheSameOrAnOlderOneIsNot(string running, bool newer)
        {
            // Binding to port 0 lets the system pick a free port, which is released at once and
            // then given to the HttpListener.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            using (HttpListener server = new HttpListener())
            {
                server.Prefixes.Add("http://127.0.0.1:" + port + "/");
                server.Start();
                Task.Run(() =>
                {
                    // GetContext serves a single request, which is all one call to
                    // CheckNewVersionAvailable makes, since XDocument.Load fetches the file once.
                    HttpListenerContext context = server.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes("<version>1.2.0.0</version>");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });
                global::VersionChecker.Version.VersionChecker checker = new global::VersionChecker.Version.VersionChecker();
                checker.UriVersionXml = new Uri("http://127.0.0.1:" + port + "/ver/version.xml");

                Assert.Equal(newer, checker.CheckNewVersionAvailable(running, false));
            }
        }

        /// <summary>
        /// Shows the Log window over the file, as the tray menu does, and closes it again.
        /// </summary>
        private static string ShownLog(string logFile)
        {
            LogDisplay display = LogDisplay.GetInstance();
            display.LogFilePath = logFile;
            display.Show();
            string text = Field<TextBox>(display, "textBoxLog").Text;
            display.Dispose();
            return text;
        }
    }
}
