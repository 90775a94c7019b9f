// Stand-in for Telerik's RadAsyncUpload (Telerik.Web.UI is not served by any registry): the members the
// surfaces call. It renders a file input; the chosen files post back with the page (a full postback) and
// each one raises FileUploaded on that postback and is listed in UploadedFiles.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadAsyncUpload : WebControl, IPostBackDataHandler
    {
        private readonly List<UploadedFile> uploadedFiles = new List<UploadedFile>();

        /// <summary>
        /// raised once per file posted with the page
        /// </summary>
        public event FileUploadedEventHandler FileUploaded;

        /// <summary>
        /// the files posted with this request
        /// </summary>
        public List<UploadedFile> UploadedFiles { get { return uploadedFiles; } }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Page.RegisterRequiresPostBack(this);
            // files only travel with a full postback, never with an UpdatePanel's partial one
            ScriptManager sm = ScriptManager.GetCurrent(Page);
            if (sm != null)
                sm.RegisterPostBackControl(this);
            if (Page.Form != null)
                Page.Form.Enctype = "multipart/form-data";
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "file");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute("multiple", "multiple");
            writer.AddAttribute("onchange", Page.ClientScript.GetPostBackEventReference(this, string.Empty));
            if (!string.IsNullOrEmpty(CssClass))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            uploadedFiles.Clear();
            HttpFileCollection files = Page.Request.Files;
            for (int i = 0; i < files.Count; i++)
                if (files.GetKey(i) == UniqueID && files[i].ContentLength > 0 && !string.IsNullOrEmpty(files[i].FileName))
                    uploadedFiles.Add(new UploadedFile(files[i]));
            return uploadedFiles.Count > 0;
        }

        public void RaisePostDataChangedEvent()
        {
            foreach (UploadedFile file in uploadedFiles)
                if (FileUploaded != null)
                    FileUploaded(this, new FileUploadedEventArgs(file));
        }
    }

    public delegate void FileUploadedEventHandler(object sender, FileUploadedEventArgs e);

    /// <summary>
    /// the event data of RadAsyncUpload.FileUploaded
    /// </summary>
    public class FileUploadedEventArgs : EventArgs
    {
        public FileUploadedEventArgs(UploadedFile file) { File = file; }

        public UploadedFile File { get; private set; }
    }

    /// <summary>
    /// a file posted through RadAsyncUpload
    /// </summary>
    public class UploadedFile
    {
        private readonly HttpPostedFile posted;

        public UploadedFile(HttpPostedFile posted) { this.posted = posted; }

        /// <summary>
        /// the file's name without the client's folders
        /// </summary>
        public string FileName { get { return System.IO.Path.GetFileName(posted.FileName.Replace('\\', '/')); } }

        public string ContentType { get { return posted.ContentType; } }

        /// <summary>
        /// the extension with its dot, e.g. ".pdf"
        /// </summary>
        public string GetExtension() { return System.IO.Path.GetExtension(FileName); }

        public void SaveAs(string fileName) { posted.SaveAs(fileName); }
    }
}
