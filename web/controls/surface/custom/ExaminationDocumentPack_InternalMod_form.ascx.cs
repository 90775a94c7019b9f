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

/// <summary>
/// the members of the pack's internal moderation form that no piece in src/ holds
/// </summary>
public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : ISurfaceBase
{
    /// <summary>
    /// the site's application (what the page compiler gives a control under this name)
    /// </summary>
    protected global::ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }

    #region Notes and attachments

    /// <summary>
    /// Lists the notes of the surface item in the form's notes area (fNotes in pnlSurfaceForm).
    /// isView is accepted as the callers pass it; the notes are listed the same way in both.
    /// </summary>
    private void BindSurfaceNotes(int itemId, bool isView = false)
    {
        HtmlGenericControl notesArea = pnlSurfaceForm.FindControl("fNotes") as HtmlGenericControl;
        if (notesArea != null)
            BindNotes(itemId, notesArea);
    }

    /// <summary>
    /// Lists the files of the surface item (all its fields) in the form's files area
    /// (fAttachments in pnlSurfaceForm). isView is accepted as the callers pass it.
    /// </summary>
    private void BindSurfaceAttachments(int itemId, bool isView = false)
    {
        HtmlGenericControl filesArea = pnlSurfaceForm.FindControl("fAttachments") as HtmlGenericControl;
        if (filesArea != null)
            BindAttachments(itemId, filesArea, string.Empty);
    }

    /// <summary>
    /// Writes the item's active notes (pal_note moduleId 10, typeId 1), newest first, into
    /// parentControl: each note's title, custom value, caption and the files attached to it
    /// (pal_attachment moduleId 17).
    /// </summary>
    private void BindNotes(int itemId, HtmlGenericControl parentControl)
    {
        try
        {
            parentControl.InnerHtml = "";

            oNote[] notes = xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "moduleId,entityId,typeId,isActive", 10 + "," + itemId.ToString() + "," + 1 + ",1", "", "pal_", false)
                .OfType<oNote>().OrderByDescending(n => n.dateSaved).ToArray();
            if (notes.Length == 0)
                return;

            StringBuilder sb = new StringBuilder();
            foreach (oNote note in notes)
            {
                sb.AppendLine("<div class=\"panel panel-success\" id=\"divfNote" + note.recId + "\">");
                sb.AppendLine("<div class=\"panel-heading\">" + HttpUtility.HtmlEncode(note.title) + "</div>");
                sb.AppendLine("<div class=\"panel-body\">");

                if (note.customValue != string.Empty)
                {
                    sb.Append("<div><b>");
                    foreach (oNoteType noteType in xData.GetTypedByCriteriaSpecific("recId", typeof(oNoteType), "recId", note.typeId.ToString(), "", "pal_", false))
                        sb.Append(HttpUtility.HtmlEncode(noteType.customItem) + ": ");
                    sb.AppendLine(HttpUtility.HtmlEncode(note.customValue) + "</b></div>");
                }

                sb.AppendLine("<div>" + note.caption + "</div>");

                ArrayList attachments = xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId", "17," + note.recId.ToString(), "", "pal_", false);
                if (attachments.Count > 0)
                {
                    sb.AppendLine("<div class=\"list-group\">");
                    foreach (oAttachment attachment in attachments)
                        sb.AppendLine(AttachmentLink(attachment));
                    sb.AppendLine("</div>");
                }

                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
            }

            parentControl.InnerHtml = sb.ToString();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Writes the item's active files (pal_attachment moduleId 10, entityId = the item; of the field
    /// fieldName when one is given) into parentControl as links to their files.
    /// </summary>
    private void BindAttachments(int itemId, HtmlGenericControl parentControl, string fieldName)
    {
        try
        {
            parentControl.InnerHtml = "";

            string criteriaFields = "moduleId,entityId,isActive";
            string criteriaValues = "10," + itemId.ToString() + ",1";
            if (!string.IsNullOrEmpty(fieldName))
            {
                criteriaFields += ",fieldName";
                criteriaValues += "," + fieldName;
            }

            ArrayList attachments = xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), criteriaFields, criteriaValues, "dateSaved", "pal_", false);
            if (attachments.Count == 0)
                return;

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<div class=\"list-group\">");
            foreach (oAttachment attachment in attachments)
                sb.AppendLine(AttachmentLink(attachment));
            sb.AppendLine("</div>");

            parentControl.InnerHtml = sb.ToString();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// A link to an attached file (~/upload/{folder}/file/ for a file, /image/ for an image),
    /// captioned by its display and who saved it when.
    /// </summary>
    private string AttachmentLink(oAttachment attachment)
    {
        string userName = "";
        foreach (ovUserShared user in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", attachment.userIdSaved.ToString(), "", "pal_", false))
        {
            userName = user.name;
            break;
        }

        string source = ResolveUrl("~/upload/" + attachment.folderName + (attachment.typeId == 2 ? "/file/" : "/image/") + attachment.fileName);
        return "<a class=\"list-group-item\" href=\"" + HttpUtility.HtmlAttributeEncode(source) + "\" target=\"_blank\">"
            + HttpUtility.HtmlEncode(attachment.display) + " (" + HttpUtility.HtmlEncode(userName) + " - " + utils.fixDate(attachment.dateSaved) + ")</a>";
    }

    #endregion

    #region Child grids

    /// <summary>
    /// Opens a child grid's row for editing: a criterion's compliance feedback row (a child surface
    /// named IMComplianceFeedback..., the rows the grids take from examHandler) in the criterion
    /// modal (OpenCriterion); any other row as its surface's grid options say: on its row (row
    /// edit), the whole grid (grid edit), or the child's form in the child placeholder (form).
    /// FindDefault: the row is looked up in rptItem's repeater by the item's Edit link rather than
    /// taken as given.
    /// </summary>
    private void EditChild(int itemId, RepeaterItem rptItem, bool FindDefault = false)
    {
        try
        {
            if (FindDefault && rptItem != null && rptItem.Parent is Repeater)
            {
                foreach (RepeaterItem row in ((Repeater)rptItem.Parent).Items)
                {
                    LinkButton edit = row.FindControl("lnkEdit") as LinkButton;
                    if (edit != null && edit.CommandArgument == itemId.ToString())
                    {
                        rptItem = row;
                        break;
                    }
                }
            }

            foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                foreach (oSurface childSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", item.surfaceId.ToString(), "", "pal_", false))
                {
                    if (childSurface.name.StartsWith("IMComplianceFeedback"))
                    {
                        OpenCriterion(childSurface.recId, SurfaceAppItemId, itemId);
                        return;
                    }
                }

                foreach (oSurfaceGridOptions gridOptions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", item.surfaceId.ToString(), "", "pal_", false))
                {
                    switch (gridOptions.surfaceGridEditTypeId)
                    {
                        case (int)pNums.SurfaceGridEditType.GridRowEdit:
                            if (rptItem != null)
                                ToggleRowEdit(itemId, item, true, rptItem);
                            break;
                        case (int)pNums.SurfaceGridEditState.Edit:
                            if (rptItem != null && rptItem.Parent is Repeater)
                                ToggleGridEdit(true, (Repeater)rptItem.Parent, itemId, item.surfaceId);
                            break;
                        default:
                            PersistChildEdit(itemId);
                            break;
                    }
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

    #endregion
}
