// Stand-in for Telerik's RadEditor (Telerik.Web.UI is not served by any registry): a text area whose
// Content posts back with the page.
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadEditor : WebControl, IPostBackDataHandler
    {
        /// <summary>
        /// the editor's text (HTML)
        /// </summary>
        public string Content
        {
            get { return (string)ViewState["Content"] ?? string.Empty; }
            set { ViewState["Content"] = value; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (!string.IsNullOrEmpty(CssClass))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
            writer.RenderBeginTag(HtmlTextWriterTag.Textarea);
            writer.WriteEncodedText(Content);
            writer.RenderEndTag();
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null || posted == Content)
                return false;
            Content = posted;
            return true;
        }

        public void RaisePostDataChangedEvent() { }
    }

    /// <summary>
    /// Stand-in for Telerik's RadProgressManager: the uploads here show no progress, so it renders nothing.
    /// </summary>
    public class RadProgressManager : WebControl
    {
        protected override void Render(HtmlTextWriter writer) { }
    }
}
