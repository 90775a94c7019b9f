/*
 * Renders a surface item's notes and their attachments as collapsible Bootstrap panels, and stores
 * files uploaded either to the item or to a note. It also runs the inline form-designer actions
 * for adding, editing, removing and reordering fields. Notes and attachments are read and written
 * through xData with the "pal_" prefix, using module id 10 when the entity is the surface item and
 * 17 when it is a note. A note created during a note-file upload is cached in
 * ViewState["newNote"], so later uploads and the final save reuse that record. Designer actions
 * put SurfaceApp in Session["surface"] and open modals through startup scripts.
 */
using System;
using System.Data;
using System.Configuration;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Reflection;
using System.Net.Mail;
using framework_business;
using framework_library;
using Telerik.Web.UI;

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : framework_business.ISurfaceBase
{

    /// <summary>
    /// Builds the HTML for every note stored against item itemId (module 10, type 1) and writes it
    /// into parentControl, newest first. The first panel is expanded and the rest are collapsed.
    /// Each panel shows the note's optional custom value, its caption and a list of its
    /// attachments. Any exception is logged and the response is redirected to /error.
    /// </summary>
    private void BindNotes(int itemId, HtmlGenericControl parentControl)
    {

        try
        {
            // Clearing first means an item without notes, or a failure before the end, shows an
            // empty control rather than a stale list.
            parentControl.InnerHtml = "";

            ArrayList noteList = new ArrayList();

            if (parentControl.ID.IndexOf("LabelfNotes") > 0)
                parentControl.ID.Replace("LabelfNotes", "");
            else
                parentControl.ID.Replace("fNotes", "").Replace("vNotes", "");

            // The criteria values are one comma-separated string matched position by position to
            // the field list. For example, item 42 gives "10,42,1" for moduleId, entityId and
            // typeId.
            foreach (oNote note in xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "moduleId,entityId,typeId", 10 + "," + itemId.ToString() + "," + 1, "", "pal_"))
                noteList.Add(note);

            if (noteList == null || noteList.Count <= 0)
                return;

            // Sorting by dateSaved descending puts the latest note in the first panel, which is
            // the one rendered expanded.
            oNote[] notes = noteList.OfType<oNote>().OrderByDescending(n => n.dateSaved).ToArray();

            StringBuilder sb = new StringBuilder();
            bool first = true;

            foreach (oNote note in notes)
            {
                // The ids "divfNote{recId}" and "tog{recId}" tie each heading's toggle link to its
                // own collapsible body, and recId keeps them distinct between notes.
                sb.Append("<div style=\"margin-bottom:5px\" class=\"panel panel-success\" runat=\"server\" id=\"divfNote" + note.recId + "\" > ");
                sb.AppendLine("<div style=\"padding:0px 0px 0px 5px\" class=\"panel-heading\">");
                sb.AppendLine(HttpUtility.HtmlEncode(note.title));
                sb.AppendLine("<a role=\"button\" data-toggle=\"collapse\" class=\"pull-right\" data-parent=\"#accordion\" ");
                sb.AppendLine(" href=\"#tog" + note.recId + "\" aria-expanded=\"true\" aria-controls=\"tog" + note.recId + "\">");
                sb.AppendLine("<span class=\"glyphicon glyphicon-resize-vertical\" aria-hidden=\"true\"></span>");
                sb.AppendLine("</a>");
                sb.AppendLine("</div>");

                // Only the first note's body gets the "in" class, so the newest note opens
                // expanded and the others start folded.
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

                // The custom-value line appears only when customValue is not empty. Each note type
                // matching note.typeId adds a bold "label: " prefix from its customItem, and the
                // value and the closing tags follow once.
                if ((note.customValue) != string.Empty)
                {
                    sb.AppendLine("<div style=\"padding:0px 0px 0px 10px\">");
                    foreach (oNoteType noteType in xData.GetTypedByCriteriaSpecific("recId", typeof(oNoteType), "recId", note.typeId.ToString(), "", "pal_"))
                        sb.AppendLine("<b>" + HttpUtility.HtmlEncode(noteType.customItem) + ": ");
                    sb.AppendLine(HttpUtility.HtmlEncode(note.customValue) + "</b></div>");
                }


                sb.AppendLine("<div style=\"padding:0px 0px 0px 10px\">" + note.caption + "</div>");

                // Note attachments are stored under module 17 with the note's recId as entity,
                // which is how radUploadNotes_FileUploaded writes them.
                ArrayList attachments = xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId", "17" + "," + note.recId.ToString(), "", "pal_");

                if (attachments.Count > 0)
                {
                    sb.AppendLine("<div class=\"list-group\">");

                    foreach (oAttachment attachment in attachments)
                    {
                        // The user name stays empty when no user matches attachment.userIdSaved,
                        // which yields a caption of the form "( - date)".
                        string userName = "";
                        foreach (ovUserShared user in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", attachment.userIdSaved.ToString(), "", "pal_"))
                        {
                            userName = user.name;
                            break;
                        }

                        // This caption is passed to the image preview modal as data-caption, in
                        // the form "(name - date)", with the date formatted by utils.fixDate.
                        string title = "(" + userName + " - " + utils.fixDate(attachment.dateSaved) + ")";


                        string physicalPath = "";
                        string sourcePath = "";
                        string attachmentLink = "";

                        // Type 2 is a non-image file, linked so it opens in a new tab. Any other
                        // type is treated as an image and opened in the #image-preview modal.
                        // Uploads set type 1 for content types starting with "image" and type 2
                        // otherwise.
                        if (attachment.typeId == 2)
                        {
                            physicalPath = Server.MapPath("~/upload/" + attachment.folderName + "/file/" + attachment.fileName);
                            sourcePath = attachment.sourcePath + "/upload/" + attachment.folderName + "/file/" + attachment.fileName;

                            // When nothing exists at the mapped path, the "/file" segment is
                            // stripped from both strings, pointing them one folder up. For
                            // example, ".../surface/42/file/x.pdf" becomes ".../surface/42/x.pdf".
                            if (!File.Exists(physicalPath))
                            {
                                physicalPath = physicalPath.Replace("/file", "");
                                sourcePath = sourcePath.Replace("/file", "");
                            }


                            // The icon is chosen by GetFileTypeImage from the physical path, while
                            // the link uses the public URL built from sourcePath. Both are encoded
                            // for the attribute context.
                            attachmentLink = "<a class=\"list-group-item\" href=\"" + HttpUtility.HtmlAttributeEncode(sourcePath) + "\" target=\"_blank\"><img  height=\"20px\" width=\"20px\" src=\""
                                + GetFileTypeImage(physicalPath)
                                + "\" />" + HttpUtility.HtmlEncode(attachment.display) + "</a>";

                        }
                        else
                        {
                            // Image attachments are read from the "/image" folder, where the
                            // upload handlers write the resized copy.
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

                // These seven closing tags match the divs opened for the panel, the collapse body,
                // panel-body, row, column, form-horizontal and inner row. The heading div was
                // already closed above.
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");
                sb.AppendLine("</div>");

            }

            // The HTML is written only once at the end, so an exception mid-build leaves the
            // control as cleared above.
            parentControl.InnerHtml = sb.ToString();
        }
        catch (Exception ex)
        {
            exception.HandleException("Task:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Stores the clicked button's id in hfFieldNameFile so the upload handler can save it as the
    /// attachment's fieldName. It then scrolls both child modals to the top and opens the add-file
    /// modal whose id carries SurfaceApp.name.
    /// </summary>
    protected void btnfAddFile_Click(object sender, EventArgs e)
    {
        LinkButton btn = (LinkButton)sender;
        String fieldName = btn.ID;

        hfFieldNameFile.Value = fieldName;

        // Each script is registered under a distinct key because ScriptManager registers only one
        // script per type and key.
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfFileModalScroll", " $(\"#modChildApp\").scrollTop(0);", true);
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfFileModalScrollSub", " $(\"#modChildAppSub\").scrollTop(0);", true);
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfFileModal", "$('#modAddFile" + SurfaceApp.name + "').modal();", true);

        // Refreshing the update panel sends the new hidden-field value to the client during a
        // partial postback.
        upAddFile.Update();
    }

    /// <summary>
    /// Resets the note editor and hides the custom-type area so no earlier input carries over. It
    /// then stores the clicked button's id in hfFieldNameNote and opens the add-note modal for this
    /// surface.
    /// </summary>
    protected void btnfAddNotes_Click(object sender, EventArgs e)
    {
        lblNoteTypeCustom.Text = string.Empty;
        divNoteCustom.Visible = false;

        radNewNote.Content = "";

        LinkButton btn = (LinkButton)sender;
        String fieldName = btn.ID;

        hfFieldNameNote.Value = fieldName;

        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfNoteModalScroll", " $(\"#modChildApp\").scrollTop(0);", true);
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfNoteModalScrollSub", " $(\"#modChildAppSub\").scrollTop(0);", true);
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfNoteModal", "$('#modAddNote" + SurfaceApp.name + "').modal();", true);
        upAddNote.Update();
    }

    /// <summary>
    /// Stores a file uploaded against the surface item itself as a module 10 attachment. A
    /// logged-in user is required; without one, the handler alerts and stops before touching the
    /// item. Failures are logged with Session["attachment"] as context, and the response is
    /// redirected to /error.
    /// </summary>
    protected void radUpload_FileUploaded(object sender, FileUploadedEventArgs e)
    {
        oAttachment attachment = new oAttachment();

        try
        {
            oUser user = new oUser();

            if (utils.verifySession("user"))
                user = (oUser)Session["user"];
            else
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "userAlert", "alert('No user login detected. Operation aborted.');", true);
                return;
            }


            // An unsaved item is saved first so its recId can serve as entityId and as part of the
            // folder name. If that save reports failure, nothing is stored.
            if (SurfaceAppItemId == 0)
            {
                if (!PerformSave(false, false, false, false, ""))
                    return;
            }

            int surfaceItemid = SurfaceAppItemId;

            attachment.entityId = surfaceItemid;
            attachment.fieldName = hfFieldNameFile.Value;
            attachment.moduleId = 10;
            attachment.isActive = true;
            // Image content types get type 1 and are resized; all others get type 2 and are stored
            // unchanged. BindNotes uses this type to pick the folder and the link style.
            attachment.typeId = (e.File.ContentType.StartsWith("image") ? 1 : 2);

            String folderName = "surface/";
            folderName += surfaceItemid.ToString();

            attachment.folderName = folderName;

            int userId = user.recId;

            if (attachment.recId > 0)
            {
                attachment.userIdUpdated = userId;
                attachment.dateUpdated = DateTime.Now;
            }
            else
            {
                attachment.userIdSaved = userId;
                attachment.dateSaved = DateTime.Now;
            }

            // The display name is the client file name without its extension. The stored name is
            // "{entityId}_{9 random chars}{extension}", so "report.pdf" on item 42 becomes display
            // "report" and a name like "42_abcdefghi.pdf". A name with no dot makes LastIndexOf
            // return -1, Remove throws, and the catch below handles it.
            attachment.display = e.File.FileName.Remove(e.File.FileName.LastIndexOf("."));
            attachment.fileName = attachment.entityId + "_" + utils.RandomString(9, true) + e.File.FileName.Substring(e.File.FileName.LastIndexOf("."));

            // All four folders under "~/upload/surface/{itemId}/" are created if needed before
            // saving, whatever the file type.
            String sImagesPath = Server.MapPath("~/upload/" + attachment.folderName + "/image/");
            String sTumbsPath = Server.MapPath("~/upload/" + attachment.folderName + "/thumb/");
            String sTempImagesPath = Server.MapPath("~/upload/" + attachment.folderName + "/temp/");
            String sTempFilesPath = Server.MapPath("~/upload/" + attachment.folderName + "/file/");

            utils.validateFolder(sImagesPath);
            utils.validateFolder(sTumbsPath);
            utils.validateFolder(sTempImagesPath);
            utils.validateFolder(sTempFilesPath);

            // The "WebAddy" app setting is the base address that readers prepend to "/upload/..."
            // to build the public URL.
            attachment.sourcePath = ConfigurationManager.AppSettings["WebAddy"];

            // An image is first saved to "/temp". A 383×264 crop for "/thumb" and a 400-size copy
            // for "/image" are both made from that temp file. Other files go straight to "/file".
            if (attachment.typeId == 1)
            {
                e.File.SaveAs(sTempImagesPath + attachment.fileName);
                utils.ResizeCropImagePrecise(sTempImagesPath + attachment.fileName, sTumbsPath, attachment.fileName, 383, 264, false);
                utils.ResizeImage(sTempImagesPath + attachment.fileName, sImagesPath, attachment.fileName, 400, true, true);
            }
            else
                e.File.SaveAs(sTempFilesPath + attachment.fileName);

            // SaveTyped returns the new record id, which is written back onto the attachment.
            if (attachment.recId > 0)
            {
                xData.UpdateTyped("recId", attachment.recId.ToString(), typeof(oAttachment), attachment, "pal_");
                utils.disposeSession("Attachment");
            }
            else
                attachment.recId = xData.SaveTyped("recId", typeof(oAttachment), attachment, "pal_");
        }
        catch (Exception ex)
        {
            exception.HandleException("Attachments:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["attachment"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// After the file modal closes, this rebinds the item's attachments and forces a postback of
    /// the form panel so new uploads appear. It does nothing while the item is still unsaved.
    /// </summary>
    protected void btnCloseFileModal_Click(object sender, EventArgs e)
    {
        if (SurfaceAppItemId != 0)
        {
            BindSurfaceAttachments(SurfaceAppItemId);
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "forceFileRefresh", "forcePostBack('" + pnlSurfaceForm.ClientID + "');", true);
        }
    }

    /// <summary>
    /// Stores a file attached to a note that is being written. The first upload creates the note,
    /// saving the item first if needed, and caches it in ViewState["newNote"]. Later uploads in the
    /// same editing session reuse the cached note, so all files land on one note, which
    /// btnSaveNote_Click then updates with the final text.
    /// </summary>
    protected void radUploadNotes_FileUploaded(object sender, FileUploadedEventArgs e)
    {
        oAttachment attachment = new oAttachment();

        try
        {
            oUser user = new oUser();

            if (utils.verifySession("user"))
                user = (oUser)Session["user"];
            else
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "userAlert", "alert('No user login detected. Operation aborted.');", true);
                return;
            }

            oNote note = new oNote();

            if (this.ViewState["newNote"] == null)
            {
                if (SurfaceAppItemId == 0)
                {
                    if (!PerformSave(false, false, false, false, ""))
                        return;
                }

                int surfaceItemid = SurfaceAppItemId;

                // The note is saved with whatever the editor holds at upload time.
                // btnSaveNote_Click later overwrites the caption with the final content.
                note.caption = radNewNote.Content;
                note.dateSaved = DateTime.Now;
                note.entityId = surfaceItemid;
                note.fieldName = hfFieldNameNote.Value;
                note.isActive = true;
                note.moduleId = 10;
                note.title = user.name + " (" + utils.fixDate(DateTime.Now) + ")";
                note.typeId = 1;
                note.userIdSaved = user.recId;

                // The custom value is taken from the selected dropdown entry's text through
                // FindNoteCustomValue. It is left unset when nothing is selected.
                if (ddNoteCustom.SelectedItem != null)
                    note.customValue = FindNoteCustomValue(ddNoteCustom.SelectedItem.Text);

                note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_");

                this.ViewState["newNote"] = note;

            }
            else
                note = (oNote)this.ViewState["newNote"];

            // Module 17 with the note's recId as entity is the pairing BindNotes queries to list a
            // note's files.
            attachment.entityId = note.recId;
            attachment.fieldName = hfFieldNameNote.Value;
            attachment.moduleId = 17;
            attachment.isActive = true;
            attachment.typeId = (e.File.ContentType.StartsWith("image") ? 1 : 2);

            // The folder is named after SurfaceAppItem.recId, not the note, so note files share
            // the item's upload folder.
            String folderName = "surface/";
            folderName += SurfaceAppItem.recId.ToString();

            attachment.folderName = folderName;

            int userId = user.recId;

            if (attachment.recId > 0)
            {
                attachment.userIdUpdated = userId;
                attachment.dateUpdated = DateTime.Now;
            }
            else
            {
                attachment.userIdSaved = userId;
                attachment.dateSaved = DateTime.Now;
            }

            attachment.display = e.File.FileName.Remove(e.File.FileName.LastIndexOf("."));
            attachment.fileName = attachment.entityId + "_" + utils.RandomString(9, true) + e.File.FileName.Substring(e.File.FileName.LastIndexOf("."));

            String sImagesPath = Server.MapPath("~/upload/" + attachment.folderName + "/image/");
            String sTumbsPath = Server.MapPath("~/upload/" + attachment.folderName + "/thumb/");
            String sTempImagesPath = Server.MapPath("~/upload/" + attachment.folderName + "/temp/");
            String sTempFilesPath = Server.MapPath("~/upload/" + attachment.folderName + "/file/");

            utils.validateFolder(sImagesPath);
            utils.validateFolder(sTumbsPath);
            utils.validateFolder(sTempImagesPath);
            utils.validateFolder(sTempFilesPath);

            attachment.sourcePath = ConfigurationManager.AppSettings["WebAddy"];

            // The order differs from item uploads. Here the 400-size copy is made first, and the
            // thumbnail is cropped from that copy in "/image" rather than from the temp file.
            if (attachment.typeId == 1)
            {
                e.File.SaveAs(sTempImagesPath + attachment.fileName);
                utils.ResizeImage(sTempImagesPath + attachment.fileName, sImagesPath, attachment.fileName, 400, true);
                utils.ResizeCropImagePrecise(sImagesPath + attachment.fileName, sTumbsPath, attachment.fileName, 383, 264, false);
            }
            else
                e.File.SaveAs(sTempFilesPath + attachment.fileName);

            if (attachment.recId > 0)
            {
                xData.UpdateTyped("recId", attachment.recId.ToString(), typeof(oAttachment), attachment, "pal_");
                utils.disposeSession("Attachment");
            }
            else
                attachment.recId = xData.SaveTyped("recId", typeof(oAttachment), attachment, "pal_");
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["attachment"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Rebinds the notes of a saved item on cancel, so a note already created by an upload still
    /// appears in the list.
    /// </summary>
    protected void btnCancelNote_Click(object sender, EventArgs e)
    {

        if (SurfaceAppItemId != 0)
            BindSurfaceNotes(SurfaceAppItemId);
    }

    /// <summary>
    /// Saves the note editor content. With no cached note, it inserts a new module 10 note of type
    /// 1, titled with the user's name and the formatted current date. With a note cached by an
    /// upload, it updates that record's caption and clears the cache so the next note starts fresh.
    /// It then rebinds the notes and forces a postback of the form panel.
    /// </summary>
    protected void btnSaveNote_Click(object sender, EventArgs e)
    {
        try
        {
            oUser user = new oUser();

            if (utils.verifySession("user"))
                user = (oUser)Session["user"];
            else
            {
                // Without a session user, the request is sent to /home instead of showing an
                // alert.
                Response.Redirect("/home", false);
                return;
            }


            if (this.ViewState["newNote"] == null)
            {
                // As with uploads, an unsaved item is saved first so the note has an entity id. A
                // failed save stops the handler.
                if (SurfaceAppItemId == 0)
                {
                    if (!PerformSave(false, false, false, false, ""))
                        return;
                }


                int surfaceItemid = SurfaceAppItemId;
                oNote note = new oNote();

                note.caption = radNewNote.Content;
                note.dateSaved = DateTime.Now;
                note.entityId = surfaceItemid;
                note.isActive = true;
                note.moduleId = 10;
                note.title = user.name + " (" + utils.fixDate(DateTime.Now) + ")";
                note.fieldName = hfFieldNameNote.Value;
                note.typeId = 1;
                note.userIdSaved = user.recId;

                note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_");
            }
            else
            {
                oNote note = (oNote)this.ViewState["newNote"];
                note.caption = radNewNote.Content;
                xData.UpdateTyped("recId", note.recId.ToString(), typeof(oNote), note, "pal_");
                this.ViewState["newNote"] = null;
            }

            BindSurfaceNotes(SurfaceAppItemId);

            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "forceFileRefresh", "forcePostBack('" + pnlSurfaceForm.ClientID + "');", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("Attachments:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["attachment"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Shows or hides the designer toolbar. For each active field of the surface, in sequence
    /// order, it also shows or hides the edit, add, remove and move links and the inline panel.
    /// These are found in pnlSurfaceForm by a prefix plus surfaceFieldName, and controls not found
    /// are skipped. The default of false hides everything.
    /// </summary>
    private void EnableInlineButtons(bool show = false)
    {
        try
        {
            if (SurfaceApp != null)
            {
                btnNewField.Visible = show;
                btnGrid.Visible = show;
                lblPipe1.Visible = show;
                lblPipe2.Visible = show;
                btnLookCat.Visible = show;

                // The criteria "surfaceId,isActive" with values "{id},1" limit the loop to active
                // fields, and "sequence" orders them.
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

                // SurfaceApp is stored in Session["InlineApp"] whether the buttons were shown or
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

    /// <summary>
    /// Derives each field's sequence from the order of controls in pnlSurfaceForm and writes every
    /// found field in one collection update. Three counters number the ids separately: "li_f" ids,
    /// "divf" ids, and ids not starting with val, lnk, up, req, pnl or lbl. For example, controls
    /// li_fA, divfB and li_fC give A=1, C=2 and B=1.
    /// </summary>
    private void SaveFieldPositions()
    {
        try
        {
            if (SurfaceApp != null)
            {
                int surfaceId = SurfaceApp.recId;
                int count = 0;
                int count2 = 0;
                int count3 = 0;

                ArrayList updatedFields = new ArrayList();

                foreach (Control control in pnlSurfaceForm.Controls)
                {
                    if (control.ID != null)
                    {
                        ArrayList sfl = new ArrayList();
                        string surfaceFieldName = string.Empty;
                        int fieldSequence = 0;

                        // The field name is the id with the prefix removed. Controls of the third
                        // kind use their whole id as the field name.
                        if (control.ID.StartsWith("li_f"))
                        {
                            count++;
                            surfaceFieldName = control.ID.Replace("li_f", "");
                            fieldSequence = count;
                        }
                        else if (control.ID.StartsWith("divf"))
                        {
                            count2++;
                            surfaceFieldName = control.ID.Replace("divf", "");
                            fieldSequence = count2;
                        }
                        else if (!control.ID.StartsWith("val")
                            && !control.ID.StartsWith("lnk")
                            && !control.ID.StartsWith("up")
                            && !control.ID.StartsWith("req")
                            && !control.ID.StartsWith("pnl")
                            && !control.ID.StartsWith("lbl"))
                        {
                            count3++;
                            surfaceFieldName = control.ID;
                            fieldSequence = count3;
                        }

                        // Only a field found by surfaceId and name receives a sequence, and only
                        // the first match is taken.
                        if (surfaceId > 0 && surfaceFieldName != string.Empty)
                        {
                            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceId + "," + surfaceFieldName, "", "pal_", false))
                            {
                                field.sequence = fieldSequence;
                                updatedFields.Add(field);
                                break;
                            }
                        }
                    }
                }

                // The success message is shown only when at least one field matched and the
                // collection update returns true.
                if (updatedFields.Count > 0)
                {
                    if (xData.UpdateTypedCollection("recId", typeof(oSurfaceField), updatedFields, "pal_", false))
                    {
                        pnlResult.Visible = true;
                        lblResult.Text = "Layout was saved successfully.";
                        upSurface.Update();
                        
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Saves the field layout through SaveFieldPositions. That method already handles its own
    /// errors, so this catch applies only to exceptions raised outside it.
    /// </summary>
    protected void btnSavePositions_Click(object sender, EventArgs e)
    {
        try
        {
            SaveFieldPositions();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Delegates saving to the field editor control, discarding its result. The editor modal stays
    /// open, unlike btnCloseField_Click.
    /// </summary>
    protected void btnSaveField_Click(object sender, EventArgs e)
    {
        try
        {
            surfaceField.SaveControlData();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Saves the field and, only if the save succeeds, packs the current surface state into a
    /// parcel in Session["SurfaceControlParcel"]. It then redirects to the same page in form mode
    /// so the form is rebuilt with the new field. Child surfaces also carry the child-parent ids
    /// and store the app name in Session["childAppName"].
    /// </summary>
    protected void btnCloseField_Click(object sender, EventArgs e)
    {
        try
        {
            if (surfaceField.SaveControlData())
            {
                oSurfaceControlParcel parcel = new oSurfaceControlParcel();

                Session["Inline"] = SurfaceAppItemId;

                if (IsChildSurface)
                {
                    parcel.SurfaceApp = SurfaceApp;
                    parcel.SurfaceAppItem = SurfaceAppItem;
                    parcel.ParentSurfaceId = ParentSurfaceId;
                    parcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                    parcel.ChildParentSurfaceId = ChildParentSurfaceId;
                    parcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                    parcel.IsChildSurface = IsChildSurface;
                    parcel.IsClone = IsClone;

                    Session["SurfaceControlParcel"] = parcel;
                    Session["childAppName"] = SurfaceApp.name;
                    // Splitting on '?' keeps the URL without its query string before "?mode=form"
                    // is appended. Passing false lets the request finish rather than ending the
                    // response immediately.
                    Response.Redirect(Request.Url.AbsoluteUri.Split(new[] { '?' })[0] + "?mode=form", false);
                }
                else
                {
                    parcel.SurfaceApp = SurfaceApp;
                    parcel.SurfaceAppItem = SurfaceAppItem;
                    parcel.ParentSurfaceId = ParentSurfaceId;
                    parcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                    parcel.IsChildSurface = IsChildSurface;
                    parcel.IsClone = IsClone;

                    Session["SurfaceControlParcel"] = parcel;
                    Response.Redirect(Request.Url.AbsoluteUri.Split(new[] { '?' })[0] + "?mode=form", false);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the lookups modal through a startup script; no server data is loaded here.
    /// </summary>
    protected void btnManagePicklists_Click(object sender, EventArgs e)
    {
        try
        {
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myPicklistModal", "$('#modLoookups').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Session["surface"] is set to the current app before surfaceGrids1 is reloaded and the grid
    /// options modal is opened. Without an app, nothing happens.
    /// </summary>
    protected void btnGrid_Click(object sender, EventArgs e)
    {
        try
        {
            if (SurfaceApp != null)
            {
                Session["surface"] = SurfaceApp;
                surfaceGrids1.ReloadControl();
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myGridOptionsModal", "$('#modGridOptions').modal();", true);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the field editor in new mode with a blank field after putting SurfaceApp in
    /// Session["surface"]. Without an app, the user is sent to /home.
    /// </summary>
    protected void btnNewField_Click(object sender, EventArgs e)
    {
        new oSurface();

        try
        {
            if (SurfaceApp != null)
            {
                Session["surface"] = SurfaceApp;
                surfaceField.ReloadControl(true, new oSurfaceField());
                upSurfaceField.Update();
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myNewField", "$('#modField" + SurfaceApp.name + "').modal();", true);
            }
            else
                Response.Redirect("/home", false);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// The clicked link's id minus "lnkInAd" names the parent field. The new field starts as a Text
    /// field with parentId set to that field's recId, then opens in the editor in new mode. If no
    /// field matches, the new field has only surfaceId set.
    /// </summary>
    protected void btnNewGroupField_Click(object sender, EventArgs e)
    {
        oSurfaceField field = new oSurfaceField();
        ArrayList fields = new ArrayList();

        try
        {

            if (sender.GetType() == typeof(LinkButton) && SurfaceApp != null)
            {
                LinkButton lb = (LinkButton)sender;
                string surfaceFieldName = lb.ID.Replace("lnkInAd", "");
                int surfaceId = SurfaceApp.recId;

                field.surfaceId = surfaceId;

                if (surfaceId > 0 && surfaceFieldName != string.Empty)
                {
                    foreach (oSurfaceField fld in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceId + "," + surfaceFieldName, "", "pal_", false))
                    {
                        field.surfaceFieldTypeId = (int)pNums.FieldType.Text;
                        field.parentId = fld.recId;
                        break;
                    }

                    Session["surface"] = SurfaceApp;

                    surfaceField.ReloadControl(true, field);

                    upSurfaceField.Update();
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myEditField", "$('#modField" + SurfaceApp.name + "').modal();", true);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Loads the field named by the clicked link's id minus "lnkInEd" and opens it in the editor in
    /// edit mode. If none matches, the editor receives a blank field. The ":first" selector opens
    /// only the first modal with that id.
    /// </summary>
    protected void lnkEditField_Click(object sender, EventArgs e)
    {
        oSurfaceField field = new oSurfaceField();
        ArrayList fields = new ArrayList();

        try
        {

            if (sender.GetType() == typeof(LinkButton) && SurfaceApp != null)
            {
                LinkButton lb = (LinkButton)sender;
                string surfaceFieldName = lb.ID.Replace("lnkInEd", "");
                int surfaceId = SurfaceApp.recId;

                if (surfaceId > 0 && surfaceFieldName != string.Empty)
                {
                    foreach (object fld in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceId + "," + surfaceFieldName, "", "pal_", false))
                    {
                        field = (oSurfaceField)fld;
                        break;
                    }

                    Session["surface"] = SurfaceApp;

                    surfaceField.ReloadControl(false, field);

                    upSurfaceField.Update();
                    // The ":first" selector matters when more than one element carries the same
                    // modal id on the page.
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myEditField", "$('#modField" + SurfaceApp.name + ":first').modal();", true);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Deletes the field named by the clicked link's id minus "lnkInDel". On success, it rebuilds
    /// the control from SurfaceApp and redirects in form mode with a parcel, as btnCloseField_Click
    /// does. A failed delete stops without rebuilding or redirecting.
    /// </summary>
    protected void lnkRemoveField_Click(object sender, EventArgs e)
    {
        ArrayList fields = new ArrayList();

        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton lb = (LinkButton)sender;
                string surfaceFieldName = lb.ID.Replace("lnkInDel", "");
                int surfaceId = SurfaceApp.recId;

                if (surfaceId > 0 && surfaceFieldName != string.Empty)
                {
                    foreach (oSurfaceField fld in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceId + "," + surfaceFieldName, "", "pal_", false))
                    {
                        if (!xData.DeleteTyped("recId", fld.recId.ToString(), typeof(oSurfaceField), "pal_", false))
                        {
                            break;
                        }
                        else
                        {
                            // The control is rebuilt from SurfaceApp before the parcel is stored
                            // and the page redirects.
                            BuildControl(SurfaceApp);

                            oSurfaceControlParcel parcel = new oSurfaceControlParcel();

                            Session["Inline"] = SurfaceAppItemId;

                            if (IsChildSurface)
                            {
                                parcel.SurfaceApp = SurfaceApp;
                                parcel.SurfaceAppItem = SurfaceAppItem;
                                parcel.ParentSurfaceId = ParentSurfaceId;
                                parcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                                parcel.ChildParentSurfaceId = ChildParentSurfaceId;
                                parcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                                parcel.IsChildSurface = IsChildSurface;
                                parcel.IsClone = IsClone;

                                Session["SurfaceControlParcel"] = parcel;
                                Session["childAppName"] = SurfaceApp.name;
                                Response.Redirect(Request.Url.AbsoluteUri.Split(new[] { '?' })[0] + "?mode=form", false);
                            }
                            else
                            {
                                parcel.SurfaceApp = SurfaceApp;
                                parcel.SurfaceAppItem = SurfaceAppItem;
                                parcel.ParentSurfaceId = ParentSurfaceId;
                                parcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                                parcel.IsChildSurface = IsChildSurface;
                                parcel.IsClone = IsClone;

                                Session["SurfaceControlParcel"] = parcel;
                                Response.Redirect(Request.Url.AbsoluteUri.Split(new[] { '?' })[0] + "?mode=form", false);
                            }

                            // The break ensures only the first matching field is deleted and only
                            // one redirect is issued.
                            break;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    
    /// <summary>
    /// Reloads the field editor with a blank field, passing true as the third argument, then
    /// toggles the lookups modal closed.
    /// </summary>
    protected void btnClosePicklist_Click(object sender, EventArgs e)
    {
        try
        {
            surfaceField.ReloadControl(false, new oSurfaceField(), true);
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myPicklistModalHide", "$('#modLoookups').modal('toggle');", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
