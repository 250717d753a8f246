/*
 * Registers friendly URL routing with automatic redirects turned off.
 */
using System.Web;
using System.Web.Optimization;
using System.Web.Routing;
using Microsoft.AspNet.FriendlyUrls;

namespace WEB_test

{
    public static class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            var settings = new Microsoft.AspNet.FriendlyUrls.FriendlyUrlSettings();
            // Requests that name the .aspx file are served as they are, not redirected.
            settings.AutoRedirectMode = Microsoft.AspNet.FriendlyUrls.RedirectMode.Off;
            routes.EnableFriendlyUrls(settings);
        }
    }
}
