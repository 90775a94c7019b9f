using System;
using System.Web;
using System.Web.Routing;

namespace ASP
{
    /// <summary>
    /// the site's application (Global.asax inherits it, so the surfaces' casts of
    /// Context.ApplicationInstance to ASP.global_asax hold): routes the site's pages
    /// </summary>
    public class global_asax : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            RouteTable.Routes.MapPageRoute("signin", "signin", "~/pages/signin.aspx");
            RouteTable.Routes.MapPageRoute("home", "home", "~/pages/home.aspx");
            RouteTable.Routes.MapPageRoute("error", "error", "~/pages/error.aspx");
            RouteTable.Routes.MapPageRoute("canvas", "pages/{canvas-title}", "~/pages/surface.aspx");
        }

        // Mono names no charset for web.config's responseEncoding alone: every response says UTF-8
        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            Response.Charset = "utf-8";
        }
    }
}
