using System.Web.UI;

namespace site
{
    /// <summary>
    /// the site's update panel (web.config maps every asp:UpdatePanel to it): in an async postback Mono
    /// finds an updating panel's writer only through the panel directly around it, so a panel that
    /// updates inside an updating panel, with a panel between them that does not, throws ("Internal
    /// error. Invalid writer object."); such a panel is part of the outer panel's content and is
    /// written there in place
    /// </summary>
    public class UpdatePanel : System.Web.UI.UpdatePanel
    {
        protected override void RenderChildren(HtmlTextWriter writer)
        {
            if (IsInPartialRendering && InsideUpdatingPanel())
            {
                foreach (Control child in Controls) child.RenderControl(writer);
                return;
            }
            base.RenderChildren(writer);
        }

        // the panel directly around this one does not update and one further out does
        bool InsideUpdatingPanel()
        {
            bool closest = true;
            for (Control c = Parent; c != null; c = c.Parent)
            {
                System.Web.UI.UpdatePanel panel = c as System.Web.UI.UpdatePanel;
                if (panel == null) continue;
                if (panel.IsInPartialRendering) return !closest;
                closest = false;
            }
            return false;
        }
    }
}
