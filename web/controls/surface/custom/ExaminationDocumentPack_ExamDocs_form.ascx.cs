using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using framework_business;
using framework_library;

/// <summary>
/// The members of the exam documents form that the code calls and no piece of the class in src/
/// holds: the attachments and notes lists of the form's file and note fields, the inline edit of a
/// child grid's row, the file-type icon of a listed file and the application instance the page
/// class of a compiled control offers.
/// </summary>
public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : ISurfaceBase
{
    /// <summary>
    /// The site's application class, as the page class that ASP.NET compiles for a control with a
    /// Global.asax offers it.
    /// </summary>
    protected global::ASP.global_asax ApplicationInstance
    {
        get { return ((global::ASP.global_asax)(this.Context.ApplicationInstance)); }
    }

    /// <summary>
    /// Lists the files of each attachment field of the surface for the item: the field's
    /// "<field>fAttachments" container on the form ("<field>vAttachments" when isView).
    /// </summary>
    private void BindSurfaceAttachments(int itemId, bool isView = false)
    {
        try
        {
            foreach (DataRow fieldRow in this.MainFieldTable.AsEnumerable().Where(fields => fields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Attachment)).ToList())
            {
                string fieldName = fieldRow["surfaceFieldName"].ToString();
                HtmlGenericControl attachmentList = pnlSurfaceForm.FindControl(fieldName + (isView ? "vAttachments" : "fAttachments")) as HtmlGenericControl;

                if (attachmentList != null)
                    BindAttachments(itemId, attachmentList, fieldName);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Writes the active files of the item that were added through the field fieldName (pal_attachment
    /// moduleId 10) into parentControl as a list of links, files to their download and images to
    /// their picture. An item of 0 or below lists nothing.
    /// </summary>
    private void BindAttachments(int itemId, HtmlGenericControl parentControl, string fieldName)
    {
        try
        {
            parentControl.InnerHtml = "";

            if (itemId <= 0)
                return;

            StringBuilder sb = new StringBuilder();

            foreach (oAttachment attachment in xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId,fieldName,isActive", 10 + "," + itemId.ToString() + "," + fieldName + ",1", "", "pal_"))
            {
                string userName = "";
                foreach (oUser user in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", attachment.userIdSaved.ToString(), "", "pal_"))
                {
                    userName = user.name;
                    break;
                }

                string physicalPath = Server.MapPath("~/upload/" + attachment.folderName + (attachment.typeId == 1 ? "/image/" : "/file/") + attachment.fileName);
                string sourcePath = attachment.sourcePath + "/upload/" + attachment.folderName + (attachment.typeId == 1 ? "/image/" : "/file/") + attachment.fileName;

                sb.AppendLine("<a class=\"list-group-item\" href=\"" + HttpUtility.HtmlAttributeEncode(sourcePath) + "\" target=\"_blank\"><img height=\"20px\" width=\"20px\" src=\""
                    + GetFileTypeImage(physicalPath) + "\" />" + HttpUtility.HtmlEncode(attachment.display)
                    + " (" + HttpUtility.HtmlEncode(userName) + " - " + utils.fixDate(attachment.dateSaved) + ")</a>");
            }

            if (sb.Length > 0)
                parentControl.InnerHtml = "<div class=\"list-group\">" + sb.ToString() + "</div>";
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Lists the notes of the item in each notes field of the surface: the field's "<field>fNotes"
    /// container on the form ("<field>vNotes" when isView).
    /// </summary>
    private void BindSurfaceNotes(int itemId, bool isView = false)
    {
        try
        {
            foreach (DataRow fieldRow in this.MainFieldTable.AsEnumerable().Where(fields => fields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Notes)).ToList())
            {
                HtmlGenericControl notesList = pnlSurfaceForm.FindControl(fieldRow["surfaceFieldName"].ToString() + (isView ? "vNotes" : "fNotes")) as HtmlGenericControl;

                if (notesList != null)
                {
                    // BindNotes leaves the list as it was when the item has no notes.
                    notesList.InnerHtml = "";
                    if (itemId > 0)
                        BindNotes(itemId, notesList);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the child item itemId of a child grid for editing in the way its surface's grid
    /// options say: in its row (Row), the whole grid (Grid), or its own form in the child dialog
    /// (Form). isView opens nothing in a row or the grid but switches them back to display.
    /// </summary>
    private void EditChild(int itemId, RepeaterItem rptItem, bool isView)
    {
        try
        {
            foreach (oSurfaceItem childItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                foreach (oSurfaceGridOptions childGrid in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childItem.surfaceId.ToString(), "", "pal_", false))
                {
                    switch ((pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), childGrid.surfaceGridEditTypeId))
                    {
                        case pNums.SurfaceGridEditType.Row:
                            if (rptItem != null)
                                ToggleRowEdit(itemId, childItem, !isView, rptItem);
                            break;
                        case pNums.SurfaceGridEditType.Grid:
                            if (rptItem != null && rptItem.Parent is Repeater)
                                ToggleGridEdit(!isView, (Repeater)rptItem.Parent, itemId, childItem.surfaceId);
                            break;
                        case pNums.SurfaceGridEditType.Form:
                            PersistChildEdit(itemId);
                            break;
                    }
                    // Only the first grid option of the child surface decides.
                    break;
                }
                break;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// The icon of a file by its extension (~/images/filetypes/<ext>.png), or the plain file icon
    /// when there is none for the extension.
    /// </summary>
    private string GetFileTypeImage(string physicalPath)
    {
        string extension = Path.GetExtension(physicalPath).TrimStart('.').ToLower();

        if (extension != string.Empty && File.Exists(Server.MapPath("~/images/filetypes/" + extension + ".png")))
            return ResolveUrl("~/images/filetypes/" + extension + ".png");

        return ResolveUrl("~/images/filetypes/file.png");
    }
}
