using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : ISurfaceBase
{
    /// <summary>
    /// The names the form compares patient types (Session["PatientType"]) and user types with.
    /// </summary>
    private static class oUtils
    {
        /// <summary>Patient types: 1 adult, 2 baby.</summary>
        public enum patientTypes
        {
            pat_1 = 1,
            pat_2 = 2
        }

        /// <summary>User types (oUser.userType): 5 is the mimic, judged by its mimicUserType.</summary>
        public enum usrType
        {
            usr_5 = 5
        }
    }

    /// <summary>
    /// Shows the item's notes in the form's notes control (every note of the item, newest first;
    /// read-only when isView) and empties the note editor of the add-note pop-up.
    /// </summary>
    private void BindSurfaceNotes(int itemId, bool isView = false)
    {
        try
        {
            oSurfaceFieldData noteData = new oSurfaceFieldData();
            noteData.surfaceItemId = itemId;
            noteData.surfaceId = SurfaceApp.recId;
            notes.ReloadControl(noteData, false, isView);
            radNewNote.Content = string.Empty;
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Shows the item's files in the form's files control (the files of the item the form shows);
    /// a new item, not yet saved, has none to show.
    /// </summary>
    private void BindSurfaceAttachments(int itemId, bool isView = false)
    {
        try
        {
            files.Visible = itemId > 0;
            hfFieldNameFile.Value = string.Empty;
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the first row of a child grid whose grid option edits in place: the row's item becomes
    /// the child item and its row switches to edit mode (unless isView keeps it read-only), as a
    /// row edit of the grid does.
    /// </summary>
    private void EditChild(int itemId, RepeaterItem item, bool isView = false)
    {
        try
        {
            foreach (oSurfaceItem childItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                ChildAppItem = childItem;
                ChildIsNew = false;
                ChildIsView = isView;
                if (!isView)
                    ToggleRowEdit(itemId, childItem, true, item);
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
    /// Writes the notes of an item (pal_note, moduleId 10, typeId 1), newest first, into the
    /// given label control: each note's title, custom value, caption and the files attached to
    /// it (moduleId 17). The newest note is shown open, the others collapsed.
    /// </summary>
    private void BindNotes(int itemId, HtmlGenericControl parentControl)
    {
        try
        {
            parentControl.InnerHtml = "";

            oNote[] notes = xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "moduleId,entityId,typeId", 10 + "," + itemId.ToString() + "," + 1, "", "pal_", false)
                .OfType<oNote>().OrderByDescending(n => n.dateSaved).ToArray();
            if (notes.Length <= 0)
                return;

            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (oNote note in notes)
            {
                sb.Append("<div style=\"margin-bottom:5px\" class=\"panel panel-success\" id=\"divfNote" + note.recId + "\" > ");
                sb.AppendLine("<div style=\"padding:0px 0px 0px 5px\" class=\"panel-heading\">");
                sb.AppendLine(HttpUtility.HtmlEncode(note.title));
                sb.AppendLine("<a role=\"button\" data-toggle=\"collapse\" class=\"pull-right\" href=\"#tog" + note.recId + "\" aria-expanded=\"true\" aria-controls=\"tog" + note.recId + "\">");
                sb.AppendLine("<span class=\"glyphicon glyphicon-resize-vertical\" aria-hidden=\"true\"></span>");
                sb.AppendLine("</a>");
                sb.AppendLine("</div>");
                sb.AppendLine("<div id=\"tog" + note.recId + "\" class=\"panel-collapse collapse" + (first ? " in" : "") + "\" role=\"tabpanel\">");
                first = false;
                sb.AppendLine("<div class=\"panel-body\">");

                if (note.customValue != string.Empty)
                {
                    sb.AppendLine("<div style=\"padding:0px 0px 0px 10px\">");
                    foreach (oNoteType noteType in xData.GetTypedByCriteriaSpecific("recId", typeof(oNoteType), "recId", note.typeId.ToString(), "", "pal_", false))
                        sb.AppendLine("<b>" + HttpUtility.HtmlEncode(noteType.customItem) + ": ");
                    sb.AppendLine(HttpUtility.HtmlEncode(note.customValue) + "</b></div>");
                }

                sb.AppendLine("<div style=\"padding:0px 0px 0px 10px\">" + note.caption + "</div>");
                sb.Append(AttachmentLinks(xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId", "17," + note.recId.ToString(), "", "pal_", false)));
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
            }

            parentControl.InnerHtml = sb.ToString();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Writes the files of an item's field (pal_attachment, moduleId 10, fieldName) into the given
    /// label control as links to where the uploads keep them.
    /// </summary>
    private void BindAttachments(int itemId, HtmlGenericControl parentControl, string fieldName)
    {
        try
        {
            parentControl.InnerHtml = AttachmentLinks(xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId,fieldName,isActive", "10," + itemId.ToString() + "," + fieldName + ",1", "dateSaved", "pal_", false));
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// The files as a list of links (an image under its image folder, any other file under its
    /// file folder); empty when there are none.
    /// </summary>
    private string AttachmentLinks(ArrayList attachments)
    {
        StringBuilder sb = new StringBuilder();
        foreach (oAttachment attachment in attachments)
        {
            string sourcePath = attachment.sourcePath + "/upload/" + attachment.folderName + (attachment.typeId == 1 ? "/image/" : "/file/") + attachment.fileName;
            sb.AppendLine("<a class=\"list-group-item\" target=\"_blank\" href=\"" + HttpUtility.HtmlAttributeEncode(sourcePath) + "\">" + HttpUtility.HtmlEncode(attachment.display) + "</a>");
        }
        return sb.Length == 0 ? "" : "<div class=\"list-group\">" + sb + "</div>";
    }

    /// <summary>
    /// The clone, view and edit links of the document-pack grid all open the pack in its own view:
    /// the parcel carries the pack's surface and item, with this item as its parent, as the grid
    /// hands a child item over to its view (?mode=view).
    /// </summary>
    protected void lnkHandleDocPackView_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int packItemId = 0;
                int.TryParse(((LinkButton)sender).CommandArgument, out packItemId);
                if (packItemId > 0)
                {
                    foreach (oSurfaceItem packItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", packItemId.ToString(), "", "pal_", false))
                    {
                        foreach (oSurface packSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", packItem.surfaceId.ToString(), "", "pal_", false))
                        {
                            oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();
                            surfaceControlParcel.SurfaceApp = packSurface;
                            surfaceControlParcel.SurfaceAppItem = packItem;
                            surfaceControlParcel.IsView = true;
                            surfaceControlParcel.ParentSurfaceId = SurfaceApp.recId;
                            surfaceControlParcel.ParentSurfaceItemId = SurfaceAppItemId;
                            surfaceControlParcel.ChildParentSurfaceId = 0;
                            surfaceControlParcel.ChildParentSurfaceItemId = 0;
                            surfaceControlParcel.IsChildSurface = true;
                            surfaceControlParcel.IsSubChildSurface = false;
                            surfaceControlParcel.IsClone = false;
                            Session["SurfaceControlParcel"] = surfaceControlParcel;
                            Session["childAppName"] = packSurface.name;
                            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
                            break;
                        }
                        break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
