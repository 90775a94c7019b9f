using System;
using System.Web;
using System.Web.Routing;

namespace ASP
{
    /// <summary>
    /// the application: routes the site's pages
    /// </summary>
    public class global_asax : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            RouteTable.Routes.MapPageRoute("home", "home", "~/pages/home.aspx");
            RouteTable.Routes.MapPageRoute("signin", "signin", "~/pages/signin.aspx");
        }
    }
}
