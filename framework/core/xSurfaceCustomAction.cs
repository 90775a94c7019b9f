using System;
using System.Web;

namespace framework_business
{
    /// <summary>
    /// The custom actions a surface runs after a save (its surfaceActionId names the action).
    /// </summary>
    public static class xSurfaceCustomAction
    {
        /// <summary>
        /// The "Surface Save" action: e-mails the admin address that the surface's item was saved,
        /// with a link to the surface's page under webAddress. The body is the e-mail template
        /// (pal_template) with recId templateId when one is given, its {Surface}, {ItemId},
        /// {User} and {WebAddress} replaced; else a short notice. Returns the path to redirect
        /// to afterwards: none (an empty string).
        /// </summary>
        public static string SurfaceSave(oSurface surface, oSurfaceItem item, int userId, string webAddress, string adminAddress, string fromAddress, int templateId = 0)
        {
            string userName = string.Empty;
            foreach (oUser user in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", userId.ToString(), "", "pal_", false))
            {
                userName = (user.name + " " + user.surname).Trim();
                break;
            }
            string link = (webAddress ?? string.Empty).TrimEnd('/') + "/pages/" + surface.name.ToLower();

            string body = "<p>" + HttpUtility.HtmlEncode(surface.surface) + " item " + item.recId + " was saved by " + HttpUtility.HtmlEncode(userName) + ".</p>"
                + "<p><a href=\"" + HttpUtility.HtmlAttributeEncode(link) + "\">" + HttpUtility.HtmlEncode(link) + "</a></p>";
            if (templateId > 0)
            {
                foreach (oTemplate template in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "recId", templateId.ToString(), "", "pal_", false))
                {
                    body = template.templateContent.Replace("{Surface}", surface.surface).Replace("{ItemId}", item.recId.ToString())
                        .Replace("{User}", userName).Replace("{WebAddress}", webAddress);
                    break;
                }
            }

            oEmail email = new oEmail();
            email.fromAddress = fromAddress;
            email.toAddress = adminAddress;
            email.Body = body;
            communication.SendAnEmail(email);
            return string.Empty;
        }
    }
}
