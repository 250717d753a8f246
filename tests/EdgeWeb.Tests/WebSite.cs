using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace EdgeWeb.Tests
{
    /// <summary>
    /// The WEBtest site started by its own start-site.sh (nginx and fastcgi-mono-server4) in the
    /// store that EdgeEnv set, and a browser-like client of it.
    /// </summary>
    public class WebSite : IDisposable
    {
        public static readonly string Folder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../004_WEBtest"));
        public readonly string Url;
        private readonly Process site;
        private string viewState;

        public WebSite()
        {
            string port = File.ReadAllLines(Path.Combine(Folder, "site.env")).First(l => l.StartsWith("SITE_PORT=")).Substring(10);
            Url = "http://127.0.0.1:" + port + "/Default";
            ProcessStartInfo psi = new ProcessStartInfo("bash", Path.Combine(Folder, "start-site.sh"));
            psi.UseShellExecute = false;
            site = Process.Start(psi);
            // the first request compiles the page
            Assert.True(EdgeEnv.WaitFor(() => { try { Open(); return true; } catch (WebException) { return false; } }, 2400));
        }

        public string Open()
        {
            return Keep(new WebClient().DownloadString(Url));
        }

        /// <summary>
        /// The page's client callback, as WebForm_DoCallback posts it; returns its result.
        /// </summary>
        public string Callback()
        {
            string reply = Post("__CALLBACKID=__Page&__CALLBACKPARAM=&Hidden_Pause1=");
            Assert.StartsWith("0|", reply);
            return reply.Substring(2);
        }

        /// <summary>
        /// Clicks a button: posts the form with the button and the given fields.
        /// </summary>
        public string Click(string button, string fields = "")
        {
            return Keep(Post(Uri.EscapeDataString(button) + "=x" + fields));
        }

        public static bool Enabled(string page, string id)
        {
            Match input = Regex.Match(page, "<input[^>]*id=\"" + id + "\"[^>]*>");
            Assert.True(input.Success);
            return !input.Value.Contains("disabled");
        }

        public static string Value(string page, string id)
        {
            Match input = Regex.Match(page, "<input[^>]*id=\"" + id + "\"[^>]*>");
            Match value = Regex.Match(input.Value, "value=\"([^\"]*)\"");
            return value.Success ? value.Groups[1].Value : "";
        }

        private string Post(string fields)
        {
            WebClient client = new WebClient();
            client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
            return client.UploadString(Url, "__VIEWSTATE=" + Uri.EscapeDataString(viewState) + "&" + fields);
        }

        private string Keep(string page)
        {
            viewState = Value(page, "__VIEWSTATE");
            return page;
        }

        public void Dispose()
        {
            EdgeEnv.Stop(site);
        }
    }
}
