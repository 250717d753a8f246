<%@ Application Language="C#" %>
<script runat="server">
    void Application_Start(object sender, EventArgs e)
    {
        WEB_test.RouteConfig.RegisterRoutes(System.Web.Routing.RouteTable.Routes);
    }
</script>
