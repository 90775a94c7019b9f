/*
 * Runs the examination document pack form's child navigation and the lists shown for its item. The
 * child-form handler finds the pack's parent paper, stores a parcel in Session and redirects to
 * this page in form mode. EditChild uses the child surface's first grid options record to decide
 * whether a child row opens in a form, in its row or across the whole grid. The attachment and
 * note binders loop over the surface's active fields of one type and fill each matching display
 * through BindAttachments or BindNotes, which build HTML strings. On an error, every method logs
 * it and redirects to /error without aborting the request.
 */
using System;
using System.Collections;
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
/// Members of the pack form that the class calls and no piece of it holds: the child row edit, the
/// attachment and note lists of the item's fields, and the inline design buttons.
/// </summary>
public partial class controls_surface_custom_ExaminationDocumentPack_form : ISurfaceBase
{
    /// <summary>
    /// Opens the pack in its documents or moderation form (CommandArgument "_ExamDocs",
    /// "_InternalMod", "_ExternalMod"), as those forms move between each other: the pack's own surface
    /// and item under its paper, shown by the form that Session["childAppName"] names (the surface's
    /// name plus the suffix).
    /// </summary>
    protected void lnkChildForm_Click(object sender, EventArgs e)
    {
        try
        {
            // An unsaved item (recId 0) has no pack rows, so the click does nothing and the page
            // stays as it is.
            if (SurfaceAppItem != null && SurfaceAppItem.recId > 0)
            {
                oSurfaceControlParcel parcel = new oSurfaceControlParcel();
                parcel.SurfaceApp = SurfaceApp;
                parcel.SurfaceAppItem = SurfaceAppItem;
                // the pack's parent (its paper) is kept on the pack's row, or in the pack's field
                // data when the surface is not published
                int paperItemId = 0;
                // In both branches the loop overwrites paperItemId, so the last returned row wins;
                // if none is returned, paperItemId stays 0.
                if (SurfaceApp.isPublished)
                    foreach (oExaminationDocumentPack pack in xData.GetTypedByCriteriaSpecific("recId", typeof(oExaminationDocumentPack), "itemID", SurfaceAppItem.recId.ToString(), "", "publ_", false))
                        paperItemId = pack.ParentSurfaceItemId;
                else
                    foreach (oSurfaceFieldData parentData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldName", SurfaceAppItem.recId + ",ParentSurfaceItemId", "", "pal_", false))
                        paperItemId = parentData.surfaceFieldValueNum;
                // The parent fields are set only when a paper row comes back for paperItemId;
                // otherwise the parcel carries only the pack's own surface and item.
                foreach (oSurfaceItem paper in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", paperItemId.ToString(), "", "pal_", false))
                {
                    parcel.ParentSurfaceId = paper.surfaceId;
                    parcel.ParentSurfaceItemId = paper.recId;
                    parcel.IsChildSurface = true;
                }
                // Session carries the parcel across the redirect, which starts a new request.
                Session["SurfaceControlParcel"] = parcel;
                // For example, a surface named "Pack" clicked with CommandArgument "_InternalMod"
                // stores "Pack_InternalMod".
                Session["childAppName"] = SurfaceApp.name + ((LinkButton)sender).CommandArgument;
                // Split('?')[0] drops the current query string, so ".../page?mode=grid&x=1"
                // becomes ".../page?mode=form"; passing false lets the rest of the request finish
                // instead of aborting it.
                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens a child grid's row item the way its own surface's grid options say: a form (1) loads the
    /// child surface's form into the child placeholder (PersistChildEdit), a row (2) switches that row
    /// and a whole grid (3) switches the grid. editMode false fills the row without entering edit mode.
    /// </summary>
    private void EditChild(int itemId, RepeaterItem rptItem, bool editMode = true)
    {
        try
        {
            // If itemId matches no item, or the child surface has no grid options row, the method
            // does nothing.
            foreach (oSurfaceItem _childItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                foreach (oSurfaceGridOptions _gridOptions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", _childItem.surfaceId.ToString(), "", "pal_", false))
                {
                    // Enum.ToObject does not check that the id is defined, so an unknown edit type
                    // matches no case and nothing happens.
                    switch ((pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), _gridOptions.surfaceGridEditTypeId))
                    {
                        case pNums.SurfaceGridEditType.Form:
                            PersistChildEdit(itemId);
                            break;

                        case pNums.SurfaceGridEditType.Row:
                            // Row and grid editing need the repeater row, so a call with a null
                            // rptItem only works in form mode.
                            if (rptItem != null)
                                ToggleRowEdit(itemId, _childItem, editMode, rptItem);
                            break;

                        case pNums.SurfaceGridEditType.Grid:
                            // The whole grid is reached through the row's parent, which must be
                            // the Repeater itself.
                            if (rptItem != null && rptItem.Parent is Repeater)
                                ToggleGridEdit(editMode, (Repeater)rptItem.Parent, itemId, _childItem.surfaceId);
                            break;
                    }

                    // only the first grid options record of the child surface counts
                    break;
                }
                // Only the first item returned for itemId is used.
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
    /// Lists the item's attachments in the display of each attachment field of the surface
    /// (<field>fAttachments on the form, <field>vAttachments in view mode).
    /// </summary>
    private void BindSurfaceAttachments(int itemId, bool isView)
    {
        try
        {
            // A missing surface or an unsaved item (itemId 0 or less) leaves every display
            // untouched.
            if (SurfaceApp == null || itemId <= 0)
                return;

            foreach (oSurfaceField _field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.Attachment + ",1", "sequence", "pal_", false))
            {
                // The display id is the field name plus a suffix, so a field "Exam" in view mode
                // looks up "ExamvAttachments"; the as cast skips any field without a matching
                // HtmlGenericControl.
                HtmlGenericControl _display = pnlSurfaceForm.FindControl(_field.surfaceFieldName + (isView ? "vAttachments" : "fAttachments")) as HtmlGenericControl;
                if (_display != null)
                    BindAttachments(itemId, _display, _field.surfaceFieldName);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Lists the item's notes in the display of each notes field of the surface (<field>fNotes on the
    /// form, <field>vNotes in view mode).
    /// </summary>
    private void BindSurfaceNotes(int itemId, bool isView)
    {
        try
        {
            if (SurfaceApp == null || itemId <= 0)
                return;

            foreach (oSurfaceField _field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.Notes + ",1", "sequence", "pal_", false))
            {
                // BindNotes receives no field name, so every notes field of the surface shows the
                // same item-level notes.
                HtmlGenericControl _display = pnlSurfaceForm.FindControl(_field.surfaceFieldName + (isView ? "vNotes" : "fNotes")) as HtmlGenericControl;
                if (_display != null)
                    BindNotes(itemId, _display);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Writes the links to the item's files of one attachment field (pal_attachment moduleId 10) into
    /// parentControl.
    /// </summary>
    private void BindAttachments(int itemId, HtmlGenericControl parentControl, string fieldName)
    {
        try
        {
            // The container is cleared first, so a field with no attachments shows nothing instead
            // of a stale list.
            parentControl.InnerHtml = "";

            StringBuilder sb = new StringBuilder();
            foreach (oAttachment attachment in xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId,fieldName,isActive", "10," + itemId.ToString() + "," + fieldName + ",1", "dateSaved", "pal_", false))
            {
                // For example, sourcePath "S", folderName "F", fileName "a.pdf" and typeId 2 give
                // "S/upload/F/file/a.pdf"; any other typeId uses "/image/".
                string folder = attachment.typeId == 2 ? "/file/" : "/image/";
                string sourcePath = attachment.sourcePath + "/upload/" + attachment.folderName + folder + attachment.fileName;
                sb.AppendLine("<a class=\"list-group-item\" href=\"" + HttpUtility.HtmlAttributeEncode(sourcePath) + "\" target=\"_blank\">" + HttpUtility.HtmlEncode(attachment.display) + "</a>");
            }

            // The list-group wrapper is added only when at least one link was written; otherwise
            // the container stays empty.
            if (sb.Length > 0)
                parentControl.InnerHtml = "<div class=\"list-group\">" + sb.ToString() + "</div>";
        }
        catch (Exception ex)
        {
            exception.HandleException("Attachments:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Writes the item's notes (moduleId 10, typeId 1) into parentControl as collapsible panels,
    /// newest first, each followed by its own files (moduleId 17); only the newest panel starts
    /// expanded.
    /// </summary>
    private void BindNotes(int itemId, HtmlGenericControl parentControl)
    {

        try
        {
            // Cleared first, so the container ends up empty when the item has no notes.
            parentControl.InnerHtml = "";

            ArrayList lcl = new ArrayList();

            if (parentControl.ID.IndexOf("LabelfNotes") > 0)
                parentControl.ID.Replace("LabelfNotes", "");
            else
                parentControl.ID.Replace("fNotes", "").Replace("vNotes", "");

            // The notes are collected into a list so they can be sorted by dateSaved below.
            foreach (oNote note in xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "moduleId,entityId,typeId", 10 + "," + itemId.ToString() + "," + 1, "", "pal_"))
                lcl.Add(note);

            if (lcl == null || lcl.Count <= 0)
                return;

            oNote[] notes = lcl.OfType<oNote>().OrderByDescending(n => n.dateSaved).ToArray();

            StringBuilder sb = new StringBuilder();
            bool first = true;

            foreach (oNote note in notes)
            {
                // The ids divfNote<recId> and tog<recId> tie each heading's toggle to its own
                // body; the runat text is plain markup in the InnerHtml string and creates no
                // server control.
                sb.Append("<div style=\"margin-bottom:5px\" class=\"panel panel-success\" runat=\"server\" id=\"divfNote" + note.recId + "\" > ");
                sb.AppendLine("<div style=\"padding:0px 0px 0px 5px\" class=\"panel-heading\">");
                sb.AppendLine(HttpUtility.HtmlEncode(note.title));
                sb.AppendLine("<a role=\"button\" data-toggle=\"collapse\" class=\"pull-right\" data-parent=\"#accordion\" ");
                sb.AppendLine(" href=\"#tog" + note.recId + "\" aria-expanded=\"true\" aria-controls=\"tog" + note.recId + "\">");
                sb.AppendLine("<span class=\"glyphicon glyphicon-resize-vertical\" aria-hidden=\"true\"></span>");
                sb.AppendLine("</a>");
                sb.AppendLine("</div>");

                // Only the first note after sorting, the newest, gets the "in" class and so
                // renders expanded.
                if (first)
                {
                    sb.AppendLine("<div id=\"tog" + note.recId + "\" class=\"panel-collapse collapse in\" role=\"tabpanel\" aria-labelledby=\"headingOne\">");
                    first = false;
                }
                else
                    sb.AppendLine("<div id=\"tog" + note.recId + "\" class=\"panel-collapse collapse\" role=\"tabpanel\" aria-labelledby=\"headingOne\">");

                sb.AppendLine("<div class=\"panel-body\">");
                sb.AppendLine("<div class=\"row\">");
                sb.AppendLine("<div class=\"col-md-12\">");
                sb.AppendLine("<div class=\"form-horizontal\">");
                sb.AppendLine("<div class=\"row\">");

                // The custom value line appears only when the note has one, prefixed by each
                // matching note type's customItem label.
                if ((note.customValue) != string.Empty)
                {
                    sb.AppendLine("<div style=\"padding:0px 0px 0px 10px\">");
                    foreach (oNoteType noteType in xData.GetTypedByCriteriaSpecific("recId", typeof(oNoteType), "recId", note.typeId.ToString(), "", "pal_"))
                        sb.AppendLine("<b>" + HttpUtility.HtmlEncode(noteType.customItem) + ": ");
                    sb.AppendLine(HttpUtility.HtmlEncode(note.customValue) + "</b></div>");
                }


                sb.AppendLine("<div style=\"padding:0px 0px 0px 10px\">" + note.caption + "</div>");

                // A note's files are stored under moduleId 17, with the note's recId as the
                // entity.
                ArrayList attachments = xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId", "17" + "," + note.recId.ToString(), "", "pal_");

                if (attachments.Count > 0)
                {
                    sb.AppendLine("<div class=\"list-group\">");

                    foreach (oAttachment attachment in attachments)
                    {
                        string userName = "";
                        // The saver's name comes from the first matching user row and stays empty
                        // if there is none.
                        foreach (ovUserShared user in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", attachment.userIdSaved.ToString(), "", "pal_"))
                        {
                            userName = user.name;
                            break;
                        }

                        // For example, user "Ann" with a dateSaved formatted by utils.fixDate
                        // gives "(Ann - <date>)", which becomes the image preview's caption.
                        string title = "(" + userName + " - " + utils.fixDate(attachment.dateSaved) + ")";


                        string physicalPath = "";
                        string sourcePath = "";
                        string attachmentLink = "";

                        // Files (typeId 2) open in a new tab; anything else opens in the
                        // #image-preview modal.
                        if (attachment.typeId == 2)
                        {
                            physicalPath = Server.MapPath("~/upload/" + attachment.folderName + "/file/" + attachment.fileName);
                            sourcePath = attachment.sourcePath + "/upload/" + attachment.folderName + "/file/" + attachment.fileName;

                            // When the file is not under /file, the link falls back to the folder
                            // itself; Replace removes every "/file" in the path, so
                            // "S/upload/F/file/a.pdf" becomes "S/upload/F/a.pdf".
                            if (!File.Exists(physicalPath))
                            {
                                physicalPath = physicalPath.Replace("/file", "");
                                sourcePath = sourcePath.Replace("/file", "");
                            }


                            attachmentLink = "<a class=\"list-group-item\" href=\"" + HttpUtility.HtmlAttributeEncode(sourcePath) + "\" target=\"_blank\"><img  height=\"20px\" width=\"20px\" src=\""
                                + GetFileTypeImage(physicalPath)
                                + "\" />" + HttpUtility.HtmlEncode(attachment.display) + "</a>";

                        }
                        else
                        {
                            physicalPath = Server.MapPath("~/upload/" + attachment.folderName + "/image/" + attachment.fileName);
                            sourcePath = attachment.sourcePath + "/upload/" + attachment.folderName + "/image/" + attachment.fileName;

                            attachmentLink = "<a class=\"palette-preview list-group-item\" href=\"#\" data-toggle=\"modal\" data-title=\""
                                + HttpUtility.HtmlAttributeEncode(attachment.display) + "\" data-caption=\"" + HttpUtility.HtmlAttributeEncode(title) + "\" data-target=\"#image-preview\" data-image=\"" + HttpUtility.HtmlAttributeEncode(sourcePath) + "\"><img  height=\"20px\" width=\"20px\" src=\""
                                + GetFileTypeImage(physicalPath)
                                + "\" />" + HttpUtility.HtmlEncode(attachment.display) + "</a>";
                        }

                        sb.AppendLine(attachmentLink);
                    }

                    sb.AppendLine("</div>");
                }

                // These seven closing tags match the panel, collapse, body, row, column,
                // form-horizontal and inner row divs opened for each note.
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");

            }

            // The HTML is written once, after all notes are built.
            parentControl.InnerHtml = sb.ToString();
        }
        catch (Exception ex)
        {
            exception.HandleException("Task:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }


    /// <summary>
    /// The icon shown beside a note's file: the image itself for pictures, else a generic file icon.
    /// </summary>
    private string GetFileTypeImage(string physicalPath)
    {
        // The extension is lowercased before comparing, so "Scan.JPG" gives ".jpg" and the image
        // icon; a path with no extension gives "" and the file icon.
        string extension = Path.GetExtension(physicalPath).ToLower();
        if (extension == ".png" || extension == ".jpg" || extension == ".jpeg" || extension == ".gif")
            return "/images/image.png";
        return "/images/file.png";
    }

    /// <summary>
    /// Shows or hides the design buttons and each active field's inline links and panel; the
    /// default false hides them.
    /// </summary>
    private void EnableInlineButtons(bool show = false)
    {
        try
        {
            // Without a surface nothing changes and Session["InlineApp"] is not set.
            if (SurfaceApp != null)
            {
                btnNewField.Visible = show;
                btnGrid.Visible = show;
                lblPipe1.Visible = show;
                lblPipe2.Visible = show;
                btnLookCat.Visible = show;

                // Each control id is a prefix plus the field name, for example "lnkInEd" + "Title"
                // gives "lnkInEdTitle"; controls that are not found are skipped.
                foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", SurfaceApp.recId + ",1", "sequence", "pal_", false))
                {
                    LinkButton lnkAdd = (LinkButton)pnlSurfaceForm.FindControl("lnkInEd" + field.surfaceFieldName);

                    if (lnkAdd != null)
                        lnkAdd.Visible = show;

                    LinkButton lnkEdit = (LinkButton)pnlSurfaceForm.FindControl("lnkInAd" + field.surfaceFieldName);

                    if (lnkEdit != null)
                        lnkEdit.Visible = show;

                    LinkButton lnkRemove = (LinkButton)pnlSurfaceForm.FindControl("lnkInDel" + field.surfaceFieldName);

                    if (lnkRemove != null)
                        lnkRemove.Visible = show;

                    HtmlAnchor lnkMove = (HtmlAnchor)pnlSurfaceForm.FindControl("lnkInMove" + field.surfaceFieldName);

                    if (lnkMove != null)
                        lnkMove.Visible = show;

                    Panel panel = (Panel)pnlSurfaceForm.FindControl("pnlInline" + field.surfaceFieldName);

                    if (panel != null)
                        panel.Visible = show;
                }

                // The surface is stored on every call, whether the buttons are being shown or
                // hidden.
                Session["InlineApp"] = SurfaceApp;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
