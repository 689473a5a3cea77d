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
            LogDisplay display = LogDisplay.GetInstance();
            display.LogFilePath = Path.Combine(this.Folder, "TagBar.log");
            display.Show();
            Assert.Contains("no log file", Field<TextBox>(display, "textBoxLog").Text);
            display.Dispose();

            FileAppender appender = new FileAppender();
            appender.File = Path.Combine(this.Folder, "TagBar.log");
            appender.Layout = new PatternLayout("%message%newline");
            appender.ActivateOptions();
            string repository = Guid.NewGuid().ToString();
            BasicConfigurator.Configure(LogManager.CreateRepository(repository), appender);
            try
            {
                ILog log = LogManager.GetLogger(repository, "test");
                log.Info("first line");
                display = LogDisplay.GetInstance();
                display.LogFilePath = appender.File;
                display.Show();
                Assert.Contains("first line", Field<TextBox>(display, "textBoxLog").Text);
                display.Dispose();

                log.Info("second line");
                display = LogDisplay.GetInstance();
                display.LogFilePath = appender.File;
                display.Show();
                Assert.Contains("second line", Field<TextBox>(display, "textBoxLog").Text);
                display.Dispose();
            }
            finally
            {
                appender.Close();
            }
        }

        [Theory]
        [InlineData("1.1.0.0", true)]
        [InlineData("1.2.0.0", false)]
        [InlineData("1.10.0.0", false)]
        public void ANewerVersionIsToldAndTheSameOrAnOlderOneIsNot(string running, bool newer)
        {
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
    }
}
