using System;
using System.Collections;
using System.Web;
using System.Web.Routing;
using framework_library;

namespace framework_business
{
    /// <summary>
    /// What the current request knows: its route values, the site's setup row and the signed-in user.
    /// </summary>
    public static class handler
    {
        /// <summary>
        /// The value of a route parameter of the current request (e.g. "canvas-title" of
        /// /pages/{canvas-title}); an empty string when the route has no such value.
        /// </summary>
        public static string GetRoutedData(string key)
        {
            HttpContext context = HttpContext.Current;
            if (context == null || context.Request.RequestContext == null || context.Request.RequestContext.RouteData == null) return string.Empty;
            object value = context.Request.RequestContext.RouteData.Values[key];
            return value == null ? string.Empty : value.ToString();
        }

        /// <summary>
        /// The site's setup (the first row of pal_setup by recId); an empty oSetup when there is
        /// none. cache lets xData serve it from its cache.
        /// </summary>
        public static oSetup ReturnSetup(bool cache = true)
        {
            foreach (oSetup setup in xData.GetTypedCollection("recId", typeof(oSetup), "recId", "pal_", cache))
                return setup;
            return new oSetup();
        }

        /// <summary>
        /// The signed-in user (Session["user"]); an empty oUser when nobody is signed in.
        /// </summary>
        public static oUser ReturnUser()
        {
            if (utils.verifySession("user")) return (oUser)HttpContext.Current.Session["user"];
            return new oUser();
        }
    }
}
