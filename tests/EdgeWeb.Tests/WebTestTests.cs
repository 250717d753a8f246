/*
 * Tests for a web page served through WebSite against a running EgWebSvr service. They write tags
 * with edge_API and check the callback's comma-separated values, which buttons are enabled, and
 * the tag values read back through EdgeEnv. The first class starts and stops its own service
 * around one test. The second class shares one service and site across its tests through a class
 * fixture, and reopens the page before each test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using RTedge;
using Xunit;

namespace EdgeWeb.Tests
{
    public class WebTestOpenTests
    {
        [Fact]
        public void OpeningDefaultFillsTheListsCountsThePageThenShowsValuesAndRunState()
        {
            EdgeEnv.UseShipped();
            edge_API api = new edge_API();
            using (WebSite site = new WebSite())
            {
                // EgWebSvr is not running: nothing to show, and the next callback tries again
                Assert.Equal("", site.Callback());
                Assert.Equal("", site.Callback());

                Process service = EdgeEnv.StartService(new StringBuilder());
                try
                {
                    // Once the service is up, the first callback still returns nothing but counts
                    // one page open. Values only come back from the second callback.
                    Assert.Equal("", site.Callback());
                    Assert.Equal(1u, EdgeEnv.Read("SERVICE.EgWebSvr.PageOpenCnt"));
                    // The last field follows the IoSmpl state: 2 before Connect and Run are
                    // written, 0 with Run true, and 1 after Run is set back to false.
                    Assert.Equal("0,0,0,0,0,0,2", site.Callback());

                    api.EgTagWrite("SERVICE.IoSmpl.Connect", true);
                    api.EgTagWrite("SERVICE.IoSmpl.Run", true);
                    api.EgTagWrite("SERVICE.IoSmpl.OUT.ans", 9);
                    api.EgTagWrite("SERVICE.IoSmpl.IN.Double", 1.5);
                    Assert.Equal("0,1.5,0,9,0,0,0", site.Callback());
                    api.EgTagWrite("SERVICE.IoSmpl.Run", false);
                    Assert.Equal("0,1.5,0,9,0,0,1", site.Callback());
                    // The counter is still 1 after three more callbacks, so only the opening
                    // callback counts a page open.
                    Assert.Equal(1u, EdgeEnv.Read("SERVICE.EgWebSvr.PageOpenCnt"));

                    // the page's own script shows them
                    string dom = Browse(site.Url);
                    Assert.Contains("<span id=\"Labelans\">9</span>", dom);
                    Assert.Contains("<span id=\"val_in1\">1.5</span>", dom);
                    Assert.True(WebSite.Enabled(dom, "ButtonStart"));
                    Assert.False(WebSite.Enabled(dom, "ButtonPause"));
                }
                finally
                {
                    EdgeEnv.Stop(service);
                }
            }
        }

        static string Browse(string url)
        {
            // Each call gets a fresh profile directory, so runs share no browser state. The
            // virtual time budget gives the page's script time to run before the DOM is dumped.
            ProcessStartInfo psi = new ProcessStartInfo("chromium",
                "--headless --no-sandbox --disable-gpu --disable-quic --no-first-run --disable-background-networking " +
                "--disable-component-update --disable-sync --virtual-time-budget=5000 --dump-dom " +
                "--user-data-dir=" + Path.Combine(Path.GetTempPath(), "edgeweb-chromium-" + Guid.NewGuid().ToString("N")) + " " + url);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            Process p = Process.Start(psi);
            // Stderr is drained asynchronously and discarded, so a full error pipe cannot stall
            // the browser while stdout is read.
            p.ErrorDataReceived += (s, e) => { };
            p.BeginErrorReadLine();
            // Stdout is read to the end before WaitForExit, so the process never blocks on a full
            // output pipe.
            string dom = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return dom;
        }
    }

    /// <summary>
    /// xUnit builds the Running fixture once for this class, so these tests share the service, the
    /// site and their tag state.
    /// </summary>
    public class WebTestButtonTests : IClassFixture<WebTestButtonTests.Running>
    {
        /// <summary>
        /// EgWebSvr and the site, with the page's lists filled by its first callback.
        /// </summary>
        public class Running : IDisposable
        {
            public readonly Process Service;
            public readonly WebSite Site;

            public Running()
            {
                EdgeEnv.UseShipped();
                Service = EdgeEnv.StartService(new StringBuilder());
                Site = new WebSite();
                Site.Callback();
            }

            public void Dispose()
            {
                Site.Dispose();
                EdgeEnv.Stop(Service);
            }
        }

        private readonly WebSite site;
        private readonly edge_API api = new edge_API();

        public WebTestButtonTests(Running running)
        {
            site = running.Site;
            // xUnit creates a new class instance for each test, so the page is reopened before
            // every test.
            site.Open();
        }

        [Fact]
        public void WriteButtonWritesTheBoxesToIn0To2AndSkipsABoxThatDoesNotParse()
        {
            // Float is set first, so its unchanged 2.5 after the click shows that box 3, holding
            // "x", was skipped.
            api.EgTagWrite("SERVICE.IoSmpl.IN.Float", 2.5f);

            // Box 1 goes to IN.Int and box 2 to IN.Double.
            site.Click("Button書込", "&TextBoxin1=5&TextBoxin2=1.25&TextBoxin3=x");

            Assert.Equal(5, EdgeEnv.Read("SERVICE.IoSmpl.IN.Int"));
            Assert.Equal(1.25, EdgeEnv.Read("SERVICE.IoSmpl.IN.Double"));
            Assert.Equal(2.5f, EdgeEnv.Read("SERVICE.IoSmpl.IN.Float"));
        }

        [Fact]
        public void StartAndPauseSendToIoSmplOnlyWhenItIsConnected()
        {
            // receive as IoSmpl would
            List<int> got = new List<int>();
            // The variable is set before the second edge_API is built so that it registers as
            // IoSmpl and receives the messages sent to it.
            Environment.SetEnvironmentVariable("EGHG_SERVICE", "IoSmpl");
            edge_API ioSmpl = new edge_API();
            edge_API.EDGECONFIG config = ioSmpl.EDGE_CONFIG_DEFAULT;
            // The handler locks the list because the test thread reads it too.
            config.mInstMessFunc = (sender, no, data) => { lock (got) got.Add(no); return 0; };
            Assert.Equal(0, ioSmpl.EgInit(config));
            try
            {
                api.EgTagWrite("SERVICE.IoSmpl.Connect", false);
                string page = site.Click("ButtonStart");
                Assert.False(WebSite.Enabled(page, "ButtonStart"));
                Assert.False(WebSite.Enabled(page, "ButtonPause"));
                site.Click("ButtonPause");
                // The sleep gives any stray message time to arrive before the test asserts that
                // none did.
                System.Threading.Thread.Sleep(300);
                Assert.Empty(got);

                api.EgTagWrite("SERVICE.IoSmpl.Connect", true);
                page = site.Click("ButtonStart");
                Assert.False(WebSite.Enabled(page, "ButtonStart"));
                Assert.True(WebSite.Enabled(page, "ButtonPause"));
                page = site.Click("ButtonPause");
                Assert.True(WebSite.Enabled(page, "ButtonStart"));
                Assert.False(WebSite.Enabled(page, "ButtonPause"));
                // Start and Pause arrive as messages 102 and 103, in that order, only after
                // Connect is true.
                Assert.True(EdgeEnv.WaitFor(() => { lock (got) return got.Count == 2; }));
                Assert.Equal(new[] { 102, 103 }, got);
            }
            finally
            {
                ioSmpl.EgFinalize();
                // The variable is restored to EgWebSvr because later tests share this process.
                Environment.SetEnvironmentVariable("EGHG_SERVICE", "EgWebSvr");
            }
        }

        [Fact]
        public void StopAndResumeButtonsToggleTheRefresh()
        {
            string page = site.Click("Button停止");
            // Stop sets Hidden_Pause1 to "1", and Start clears it to empty. The two buttons swap
            // their enabled states each time.
            Assert.Equal("1", WebSite.Value(page, "Hidden_Pause1"));
            Assert.True(WebSite.Enabled(page, "Button開始"));
            Assert.False(WebSite.Enabled(page, "Button停止"));

            page = site.Click("Button開始");
            Assert.Equal("", WebSite.Value(page, "Hidden_Pause1"));
            Assert.False(WebSite.Enabled(page, "Button開始"));
            Assert.True(WebSite.Enabled(page, "Button停止"));
        }
    }
}
