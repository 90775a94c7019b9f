using System.Web.UI;

namespace site
{
    /// <summary>
    /// the site's text box (web.config maps every asp:TextBox to it): Mono's HtmlTextWriter writes the
    /// page's indentation tabs into a multi-line box's text, which a browser posts back as part of the
    /// value, so each save would add tabs; this one renders its text area without indentation
    /// </summary>
    public class TextBox : System.Web.UI.WebControls.TextBox
    {
        protected override void Render(HtmlTextWriter writer)
        {
            int indent = writer.Indent;
            writer.Indent = 0;
            base.Render(writer);
            writer.Indent = indent;
        }
    }
}
