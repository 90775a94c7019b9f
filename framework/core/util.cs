using System;
using System.Web;
using System.Web.UI;
using framework_library;

namespace framework_business
{
    /// <summary>
    /// Runs an event handler's work and deals with its failure the way the surfaces' own handlers do.
    /// </summary>
    public static class util
    {
        /// <summary>
        /// Calls action(sender, e). When it throws, the failure is recorded with
        /// exception.HandleException (userAlert: the message is left for the error page) and,
        /// unless stayOnPage, the response is redirected to /error (ending the response when
        /// endResponse is true).
        /// </summary>
        public static void tryAction(object sender, Action<object, EventArgs> action, EventArgs e, bool userAlert, bool stayOnPage, bool endResponse)
        {
            try
            {
                action(sender, e);
            }
            catch (Exception ex)
            {
                HttpContext context = HttpContext.Current;
                exception.HandleException("surface:", action.Method.Name, ex, context != null && context.Session != null ? context.Session["user"] : null, userAlert);
                if (!stayOnPage && context != null) context.Response.Redirect("/error", endResponse);
            }
        }
    }
}
