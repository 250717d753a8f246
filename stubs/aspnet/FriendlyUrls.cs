// STAND-IN for Microsoft.AspNet.FriendlyUrls, which NuGet does not serve here: only the members that
// 004_WEBtest/src/global.asax.cs uses. Each .aspx page of the site is served without its extension
// (/Default from Default.aspx); the .aspx path itself is still served as it is, with no redirect.
using System.IO;
using System.Web.Hosting;
using System.Web.Routing;

namespace Microsoft.AspNet.FriendlyUrls
{
    public enum RedirectMode
    {
        Off
    }

    public class FriendlyUrlSettings
    {
        public RedirectMode AutoRedirectMode { get; set; }
    }

    public static class RouteCollectionExtensions
    {
        public static void EnableFriendlyUrls(this RouteCollection routes, FriendlyUrlSettings settings)
        {
            string root = HostingEnvironment.MapPath("~/");
            foreach (string file in Directory.GetFiles(root, "*.aspx", SearchOption.AllDirectories))
            {
                string page = file.Substring(root.Length).TrimStart('/', '\\').Replace('\\', '/');
                string url = page.Substring(0, page.Length - ".aspx".Length);
                routes.MapPageRoute(url, url, "~/" + page);
            }
        }
    }
}
