/*
 * Handles a surface form's note attachments, inline field administration, view-state-backed
 * properties, document sub-form navigation and criterion feedback modals. Notes and attachments
 * are saved through xData. The first upload creates the note and keeps it in ViewState["newNote"],
 * so the later note save updates that same row instead of inserting another. Admin handlers take
 * the field name from the sender's ID, look up the matching oSurfaceField rows, then reload the
 * shared field editor and open a jQuery modal through registered startup script. Moving between
 * form states is done by packing the current surface context into an oSurfaceControlParcel in
 * Session and redirecting to the same URL with mode=form, and most handlers log exceptions through
 * exception.HandleException before redirecting to /error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Reflection;
using System.Web.UI;

using framework_business;
using framework_library;
using Telerik.Web.UI;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : ISurfaceBase
{
    #region Attachment Edits

    /// <summary>
    /// Runs once per uploaded file. It requires a session user and a note, then writes the file
    /// under the surface item's upload folder and inserts an oAttachment that points at the note.
    /// Several files added to one note share the note cached in ViewState["newNote"].
    /// </summary>
    protected void radUploadNotes_FileUploaded(object sender, FileUploadedEventArgs e)
    {
        oAttachment attachment = new oAttachment();
        try
        {
            // Get current logged in user
            oUser currentUser = new oUser();
            // Without a session user the upload is abandoned and the browser shows an alert, so
            // nothing is written to disk or to the database.
            if (utils.verifySession("user"))
                currentUser = (oUser)Session["user"];
            else
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "userAlert", "alert('No user login detected. Operation aborted.');", true);
                return;
            }

            // Create save on demand
            oNote currentNote = new oNote();
            // On the first upload for this note the note row is inserted here, so the attachment
            // has a recId to point at. Later uploads take the same note from ViewState.
            if (ViewState["newNote"] == null)
            {
                // An unsaved form item (id 0) is saved first so the note has an entity to belong
                // to. If PerformSave reports failure, the upload stops with nothing stored.
                if (SurfaceAppItemId == 0 && !PerformSave())
                    return;
                int surfaceItemId = SurfaceAppItemId;
                currentNote.caption = radNewNote.Content;
                currentNote.dateSaved = DateTime.Now;
                currentNote.entityId = surfaceItemId;
                currentNote.fieldName = hfFieldNameNote.Value;
                currentNote.isActive = true;
                currentNote.moduleId = 10;
                currentNote.title = currentUser.name + " (" + utils.fixDate(DateTime.Now) + ")";
                currentNote.typeId = (int)pNums.NoteType.Note;
                currentNote.userIdSaved = currentUser.recId;

                // The custom value is set only when the dropdown has a selected item; otherwise it
                // keeps its default.
                if (ddNoteCustom.SelectedItem != null)
                    currentNote.customValue = FindNoteCustomValue(ddNoteCustom.SelectedItem.Text);

                // The key returned by SaveTyped becomes the note's recId before the note is
                // cached, because the attachment below and btnSaveNote_Click both rely on that id.
                currentNote.recId = xData.SaveTyped("recId", typeof(oNote), currentNote);
                ViewState["newNote"] = currentNote;

            }
            else
                currentNote = (oNote)ViewState["newNote"];

            // Attachment object values
            attachment.entityId = currentNote.recId;
            // The attachment shares the note's field name and is tied to the note through
            // entityId. Its typeId is then set to 1 when the MIME type starts with "image" (e.g.
            // image/jpeg) and to 2 otherwise (e.g. application/pdf), and that value picks the
            // storage branch further down.
            attachment.fieldName = hfFieldNameNote.Value;
            attachment.moduleId = 17;
            attachment.isActive = true;

            // Determine if File content is Image or File
            attachment.typeId = e.File.ContentType.StartsWith("image") ? 1 : 2;

            // Folder should hold Surface App Item ID
            string folderStr = "surface/";
            // The folder is "surface/" plus the item's recId, so item 315 gives "surface/315", and
            // the four subfolders below all sit under ~/upload/surface/315/.
            folderStr += SurfaceAppItem.recId.ToString();
            attachment.folderName = folderStr;

            // separate inserts/updates
            int currentUserId = currentUser.recId;
            if (attachment.recId > 0)
            {
                attachment.userIdUpdated = currentUserId;
                attachment.dateUpdated = DateTime.Now;
            }
            else
            {
                attachment.userIdSaved = currentUserId;
                attachment.dateSaved = DateTime.Now;
            }


            // Build the file info for the client/database
            attachment.display = e.File.FileName.Remove(e.File.FileName.LastIndexOf("."));
            // The display name is the original name without its last extension, and the stored
            // name is the note id, an underscore, 9 random characters and the original extension.
            // For note 42 and "scan.v2.PNG" this gives display "scan.v2" and file "42_<9
            // chars>.PNG". A name with no dot makes LastIndexOf return -1, so Remove throws and
            // the catch block handles it.
            attachment.fileName = attachment.entityId + "_" + utils.RandomString(9, true) + e.File.FileName.Substring(e.File.FileName.LastIndexOf("."));

            // Save and resize image
            string imagePath = Server.MapPath("~/upload/" + attachment.folderName + "/image/");
            string thumbPath = Server.MapPath("~/upload/" + attachment.folderName + "/thumb/");
            string tempPath = Server.MapPath("~/upload/" + attachment.folderName + "/temp/");
            string filePath = Server.MapPath("~/upload/" + attachment.folderName + "/file/");

            // Server Validation
            utils.validateFolder(imagePath);
            // Each of the four folders is passed to utils.validateFolder before any SaveAs writes
            // into them.
            utils.validateFolder(thumbPath);
            utils.validateFolder(tempPath);
            utils.validateFolder(filePath);

            // Finally set the source path for sending file along src= string
            attachment.sourcePath = System.Configuration.ConfigurationManager.AppSettings["WebAddy"];

            // Create the local Image
            if (attachment.typeId == 1)
            {
                // Images are saved to temp first and resized from there into the image folder with
                // 400. The thumbnail is then cropped to 383 x 264 from that resized copy, so these
                // three calls must keep this order. Non-images skip resizing and go straight to
                // the file folder.
                e.File.SaveAs(tempPath + attachment.fileName);
                utils.ResizeImage(tempPath + attachment.fileName, imagePath, attachment.fileName, 400, true);
                utils.ResizeCropImagePrecise(imagePath + attachment.fileName, thumbPath, attachment.fileName, 383, 264, false);
            }
            else
                e.File.SaveAs(filePath + attachment.fileName);

            // Update or save new
            if (attachment.recId > 0)
            {
                xData.UpdateTyped("recId", attachment.recId.ToString(), typeof(oAttachment), attachment);
                utils.disposeSession("Attachment");
            }
            else
                attachment.recId = xData.SaveTyped("recId", typeof(oAttachment), attachment);

        }
        catch (Exception ex)
        {
            // The session "attachment" object is passed along as logging context. Redirect with
            // false does not end the response, so the request completes normally.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["attachment"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Only rebinds the notes list for a saved item. ViewState["newNote"] is left untouched, so a
    /// note already inserted by an upload stays, and the next save updates it.
    /// </summary>
    protected void btnCancelNote_Click(object sender, EventArgs e)
    {
        if (SurfaceAppItemId != 0)
            BindSurfaceNotes(SurfaceAppItemId);

    }

    /// <summary>
    /// Saves the note text. It inserts a new note when no upload has created one yet; otherwise it
    /// updates the cached note's caption and clears the cache so the next note starts fresh.
    /// </summary>
    protected void btnSaveNote_Click(object sender, EventArgs e)
    {
        try
        {
            // Get current logged in user
            oUser currentUser = new oUser();
            // Unlike the upload handler, a missing session user here sends the browser to /home
            // instead of showing an alert.
            if (utils.verifySession("user"))
                currentUser = (oUser)Session["user"];
            else
            {
                Response.Redirect("/home", false);
                return;
            }


            // In the insert path the new note is not cached, so ViewState stays null and the next
            // save or upload starts another note.
            if (ViewState["newNote"] == null)
            {
                if (SurfaceAppItemId == 0 && !PerformSave())
                    return;
                int surfaceItemId = SurfaceAppItemId;
                oNote currentNote = new oNote();
                currentNote.caption = radNewNote.Content;
                currentNote.dateSaved = DateTime.Now;
                currentNote.entityId = surfaceItemId;
                currentNote.isActive = true;
                currentNote.moduleId = 10;
                currentNote.title = currentUser.name + " (" + utils.fixDate(DateTime.Now) + ")";
                currentNote.fieldName = hfFieldNameNote.Value;
                currentNote.typeId = (int)pNums.NoteType.Note;
                currentNote.userIdSaved = currentUser.recId;
                currentNote.recId = xData.SaveTyped("recId", typeof(oNote), currentNote);

            }
            else
            {
                oNote currentNote = (oNote)ViewState["newNote"];
                currentNote.caption = radNewNote.Content;
                xData.UpdateTyped("recId", currentNote.recId.ToString(), typeof(oNote), currentNote);
                // Clearing the cache after the update means the next upload or save creates a new
                // note rather than overwriting this one.
                ViewState["newNote"] = null;
            }

            BindSurfaceNotes(SurfaceAppItemId);
            // After rebinding, the forcePostBack script is registered with the form panel's client
            // id so the browser posts that panel back and shows the refreshed notes and files.
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "forceFileRefresh", "forcePostBack('" + pnlSurfaceForm.ClientID + "');", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("Attachments:", MethodBase.GetCurrentMethod().Name, ex, Session["attachment"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion

    #region Admin

    /// <summary>
    /// Shows or hides the admin toolbar and each active field's inline controls. Controls are found
    /// in pnlSurfaceForm by prefix plus surfaceFieldName; for field "Grade" these are lnkInEdGrade,
    /// lnkInAdGrade, lnkInDelGrade, lnkInMoveGrade and pnlInlineGrade. Any control not rendered is
    /// skipped by the null checks, and the default false hides everything.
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

                // Only active fields of this surface are visited, in sequence order.
                foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", SurfaceApp.recId + ",1", "sequence"))
                {
                    // Edit
                    LinkButton editLink = (LinkButton)pnlSurfaceForm.FindControl("lnkInEd" + field.surfaceFieldName);
                    if (editLink != null)
                        editLink.Visible = show;

                    // Add Child
                    LinkButton addLink = (LinkButton)pnlSurfaceForm.FindControl("lnkInAd" + field.surfaceFieldName);
                    if (addLink != null)
                        addLink.Visible = show;

                    // Remove
                    LinkButton delLink = (LinkButton)pnlSurfaceForm.FindControl("lnkInDel" + field.surfaceFieldName);
                    if (delLink != null)
                        delLink.Visible = show;

                    // move handle
                    HtmlAnchor moveHandle = (HtmlAnchor)pnlSurfaceForm.FindControl("lnkInMove" + field.surfaceFieldName);
                    if (moveHandle != null)
                        moveHandle.Visible = show;

                    // panel to inform admin field type
                    Panel fieldType = (Panel)pnlSurfaceForm.FindControl("pnlInline" + field.surfaceFieldName);
                    if (fieldType != null)
                        fieldType.Visible = show;
                }
                // Session["InlineApp"] is set on both show and hide calls.
                Session["InlineApp"] = SurfaceApp;

            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Saves the layout order. It walks the direct children of pnlSurfaceForm in their current
    /// order, gives each recognised field control a sequence number, and batch-updates the matching
    /// oSurfaceField rows. Nested controls are not visited.
    /// </summary>
    private void SaveFieldPositions()
    {
        try
        {
            if (SurfaceApp != null)
            {
                int surfaceId = SurfaceApp.recId;
                // Three independent counters number each kind of control from 1. For children
                // li_fName, li_fAge, divfNotes, Email the sequences are Name 1, Age 2, Notes 1,
                // Email 1.
                int legacyLIcounter = 0;
                int legacyDIVcounter = 0;

                int allcounter = 0;

                ArrayList items = new ArrayList();
                foreach (Control ctr in pnlSurfaceForm.Controls)
                {
                    if (ctr.ID != null)
                    {
                        string fieldName = string.Empty;
                        int sequence = 0;
                        // The li_f and divf prefixes are tested before the exclusion list. Any
                        // other ID starting with val, lnk, up, req, pnl or lbl is skipped. Replace
                        // strips every occurrence of the prefix, not only the leading one.
                        if (ctr.ID.StartsWith("li_f"))
                        {
                            // The counter rises even when no database row matches later, so a
                            // sequence reflects position among all controls of that kind.
                            legacyLIcounter++;
                            fieldName = ctr.ID.Replace("li_f", "");
                            sequence = legacyLIcounter;
                        }
                        else if (ctr.ID.StartsWith("divf"))
                        {
                            legacyDIVcounter++;
                            fieldName = ctr.ID.Replace("divf", "");
                            sequence = legacyDIVcounter;
                        }
                        else if (!ctr.ID.StartsWith("val") && !ctr.ID.StartsWith("lnk") && !ctr.ID.StartsWith("up") && !ctr.ID.StartsWith("req") && !ctr.ID.StartsWith("pnl") && !ctr.ID.StartsWith("lbl"))
                        {
                            allcounter++;
                            fieldName = ctr.ID;
                            sequence = allcounter;
                        }
                        if (surfaceId > 0 && fieldName != string.Empty)
                        {
                            // Only the first row returned for a name gets the new sequence,
                            // because of the break. Other rows with the same name keep their old
                            // value.
                            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceId + "," + fieldName);
                            foreach (oSurfaceField surfaceField in surfaceFields)
                            {
                                surfaceField.sequence = sequence;
                                items.Add(surfaceField);
                                break;
                            }
                        }
                    }
                }

                // The update and the success message happen only when at least one row matched. If
                // UpdateTypedCollection returns false, no message is shown and no exception is
                // raised.
                if (items.Count > 0)
                {
                    if (xData.UpdateTypedCollection("recId", typeof(oSurfaceField), items))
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
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnSavePositions_Click(object sender, EventArgs e)
    {
        try
        {
            // SaveFieldPositions has its own catch and redirect, so this outer catch handles only
            // what escapes it.
            SaveFieldPositions();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnSaveField_Click(object sender, EventArgs e)
    {
        try
        {
            // The boolean result of SaveControlData is not used here, and the page stays as it is.
            // btnCloseField_Click is the variant that acts on a successful save.
            surfaceField.SaveControlData();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnCloseField_Click(object sender, EventArgs e)
    {
        try
        {
            // The context is packed and redirected only after a successful save. On failure the
            // editor stays open with no redirect.
            if (surfaceField.SaveControlData())
            {
                oSurfaceControlParcel parcel = new oSurfaceControlParcel();
                // Session["Inline"] carries the item id across the redirect.
                Session["Inline"] = SurfaceAppItemId;

                // Child surfaces also carry the child-parent ids and childAppName; otherwise the
                // parcel holds the same fields as the else branch.
                if (IsChildSurface)
                {
                    parcel.SurfaceApp = SurfaceApp;
                    parcel.SurfaceAppItem = SurfaceAppItem;
                    parcel.ParentSurfaceId = ParentSurfaceId;
                    parcel.ParentSurfaceItemId = ParentSurfaceItemId;
                    parcel.ChildParentSurfaceId = ChildParentSurfaceId;
                    parcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                    parcel.IsChildSurface = IsChildSurface;
                    parcel.IsClone = IsClone;
                    Session["SurfaceControlParcel"] = parcel;
                    Session["childAppName"] = SurfaceApp.name;
                    // Split('?')[0] drops the whole query string and only ?mode=form is appended.
                    // With false, no ThreadAbortException is raised, so the catch never sees one.
                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                }
                else
                {
                    parcel.SurfaceApp = SurfaceApp;
                    parcel.SurfaceAppItem = SurfaceAppItem;
                    parcel.ParentSurfaceId = ParentSurfaceId;
                    parcel.ParentSurfaceItemId = ParentSurfaceItemId;
                    parcel.IsChildSurface = IsChildSurface;
                    parcel.IsClone = IsClone;
                    Session["SurfaceControlParcel"] = parcel;
                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnManagePicklists_Click(object sender, EventArgs e)
    {
        try
        {
            // Only registers script, so the "#modLoookups" id must match the markup's element id
            // exactly for anything to open.
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myPicklistModal", "$('#modLoookups').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnGrid_Click(object sender, EventArgs e)
    {
        try
        {
            // Nothing happens when SurfaceApp is null. Otherwise the app is placed in
            // Session["surface"] before the grid options control is reloaded and its modal opened.
            if (SurfaceApp != null)
            {
                Session["surface"] = SurfaceApp;
                surfaceGrids1.ReloadControl();
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myGridOptionsModal", "$('#modGridOptions').modal();", true);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the field editor in new-field mode with a blank field. The modal id is built from the
    /// app name, so app "Exam" targets #modFieldExam. A null SurfaceApp sends the browser to /home.
    /// </summary>
    protected void btnNewField_Click(object sender, EventArgs e)
    {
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
            {
                Response.Redirect("/home", false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Starts a child field. The parent name comes from the sender's ID minus "lnkInAd", so
    /// lnkInAdGrade gives Grade. The new field is a Textbox whose parentId is the first matching
    /// row's recId. With no match, the editor still opens with parentId left unset.
    /// </summary>
    protected void btnNewGroupField_Click(object sender, EventArgs e)
    {
        oSurfaceField field = new oSurfaceField();
        try
        {
            // The exact-type comparison means a subclass of LinkButton is rejected, and nothing
            // happens.
            if (sender.GetType() == typeof(LinkButton) && SurfaceApp != null)
            {
                string fieldName = ((LinkButton)sender).ID.Replace("lnkInAd", "");
                int surfaceId = SurfaceApp.recId;
                field.surfaceId = surfaceId;
                if (surfaceId > 0 && fieldName != string.Empty)
                {
                    ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceId + "," + fieldName);
                    // The loop variable hides the page's surfaceField member only inside the loop.
                    // After the loop, surfaceField is the field editor control again.
                    foreach (oSurfaceField surfaceField in surfaceFields)
                    {
                        field.surfaceFieldTypeId = (int)pNums.FieldType.Textbox;
                        field.parentId = surfaceField.recId;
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
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Loads the first row matching the name from lnkInEd&lt;name&gt; and opens the editor in edit
    /// mode (false). With no match, a blank oSurfaceField is edited. The ":first" selector opens
    /// only the first element carrying that id.
    /// </summary>
    protected void lnkEditField_Click(object sender, EventArgs e)
    {
        oSurfaceField field = new oSurfaceField();
        try
        {
            if (sender.GetType() == typeof(LinkButton) && SurfaceApp != null)
            {
                string fieldName = ((LinkButton)sender).ID.Replace("lnkInEd", "");
                int surfaceId = SurfaceApp.recId;
                if (surfaceId > 0 && fieldName != string.Empty)
                {
                    ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceId + "," + fieldName);
                    foreach (object surfaceField in surfaceFields)
                    {
                        field = (oSurfaceField)surfaceField;
                        break;
                    }

                    Session["surface"] = SurfaceApp;

                    surfaceField.ReloadControl(false, field);
                    upSurfaceField.Update();
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myEditField", "$('#modField" + SurfaceApp.name + ":first').modal();", true);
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
    /// Deletes the first row matching the name from lnkInDel&lt;name&gt;. On success it rebuilds
    /// the form with BuildControl, then packs the context and redirects as btnCloseField_Click
    /// does. A failed delete stops the loop without a message.
    /// </summary>
    protected void lnkRemoveField_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                string fieldName = ((LinkButton)sender).ID.Replace("lnkInDel", "");
                int surfaceId = SurfaceApp.recId;
                if (surfaceId > 0 && fieldName != string.Empty)
                {
                    ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceId + "," + fieldName);
                    foreach (oSurfaceField surfaceField in surfaceFields)
                    {
                        if (xData.DeleteTyped("recId", surfaceField.recId.ToString(), typeof(oSurfaceField)))
                        {
                            BuildControl(SurfaceApp);
                            oSurfaceControlParcel parcel = new oSurfaceControlParcel();
                            Session["Inline"] = SurfaceAppItemId;
                            if (IsChildSurface)
                            {
                                parcel.SurfaceApp = SurfaceApp;
                                parcel.SurfaceAppItem = SurfaceAppItem;
                                parcel.ParentSurfaceId = ParentSurfaceId;
                                parcel.ParentSurfaceItemId = ParentSurfaceItemId;
                                parcel.ChildParentSurfaceId = ChildParentSurfaceId;
                                parcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                                parcel.IsChildSurface = IsChildSurface;
                                parcel.IsClone = IsClone;
                                Session["SurfaceControlParcel"] = parcel;
                                Session["childAppName"] = SurfaceApp.name;
                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                            }
                            else
                            {
                                parcel.SurfaceApp = SurfaceApp;
                                parcel.SurfaceAppItem = SurfaceAppItem;
                                parcel.ParentSurfaceId = ParentSurfaceId;
                                parcel.ParentSurfaceItemId = ParentSurfaceItemId;
                                parcel.IsChildSurface = IsChildSurface;
                                parcel.IsClone = IsClone;
                                Session["SurfaceControlParcel"] = parcel;
                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                            }
                            break;
                        }
                        else
                        {
                            break;
                        }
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

    protected void btnClosePicklist_Click(object sender, EventArgs e)
    {
        try
        {
            // Reloads the field editor with a blank field and true as the third argument, then
            // toggles the picklist modal closed.
            surfaceField.ReloadControl(false, new oSurfaceField(), true);
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myPicklistModalHide", "$('#modLoookups').modal('toggle');", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnCloseCategory_Click(object sender, EventArgs e)
    {
        try
        {
            // Reloads both the field editor and surfaceLookups1 before closing the categories
            // modal. Errors here are logged under "surfaceLookups" rather than "surface:".
            surfaceField.ReloadControl(false, new oSurfaceField(), true);
            surfaceLookups1.ReloadControl();
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myPicklistModal", "$('#modLookupCategories').modal('toggle');", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnCloseGridOptions_Click(object sender, EventArgs e)
    {
        try
        {
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Backed by ViewState. When nothing is stored, a new empty dictionary is returned but not
    /// saved, so edits to it are lost unless the dictionary is assigned back through the setter.
    /// </summary>
    public Dictionary<string, decimal> SurfaceGridTotals
    {
        get
        {
            if (ViewState["totalsDictionary"] == null)
                return new Dictionary<string, decimal>();
            else
                return (Dictionary<string, decimal>)ViewState["totalsDictionary"];
        }
        set { ViewState["totalsDictionary"] = value; }
    }

    /// <summary>
    /// Same storage pattern as SurfaceGridTotals, under the "averagesDictionary" key.
    /// </summary>
    public Dictionary<string, decimal> SurfaceGridAverages
    {
        get
        {
            if (ViewState["averagesDictionary"] == null)
                return new Dictionary<string, decimal>();
            else
                return (Dictionary<string, decimal>)ViewState["averagesDictionary"];
        }
        set { ViewState["averagesDictionary"] = value; }
    }


    /// <summary>
    /// Returns the stored options when set. Otherwise it queries by SurfaceApp.recId and keeps the
    /// last row returned, or a new default object when there are none. The fallback is not written
    /// back, so each read queries again until the setter is used.
    /// </summary>
    public oSurfaceGridOptions MainGridOptions
    {
        get
        {
            if (ViewState["mainGridOptions"] == null)
            {
                oSurfaceGridOptions options = new oSurfaceGridOptions();
                foreach (oSurfaceGridOptions opt in xData.GetTypedByCriteriaSpecific("redId", typeof(oSurfaceGridOptions), "surfaceId", SurfaceApp.recId.ToString()))
                    options = opt;
                return options;
            }
            else
                return (oSurfaceGridOptions)ViewState["mainGridOptions"];
        }
        set { ViewState["mainGridOptions"] = value; }
    }

    /// <summary>
    /// Read-only. When ViewState holds nothing, it queries the oSurface rows whose recId equals
    /// SurfaceApp.recId, so SurfaceApp must be non-null on that path.
    /// </summary>
    public ArrayList MainSurface { get { return ViewState["mainSurface"] == null ? xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", SurfaceApp.recId.ToString()) : (ArrayList)ViewState["mainSurface"]; } }

    public DataTable MainFieldTable
    {
        // The fallback returns the active fields of SurfaceApp as a DataTable ordered by sequence.
        get { return ViewState["mainFieldTable"] == null ? xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", SurfaceApp.recId + ",1", "sequence") : (DataTable)ViewState["mainFieldTable"]; }
        set { ViewState["mainFieldTable"] = value; }
    }

    public DataTable ChildFieldTable
    {
        // Same query as MainFieldTable, keyed by ParentSurfaceId instead of SurfaceApp.recId.
        get { return ViewState["childFieldTable"] == null ? xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", ParentSurfaceId + ",1", "sequence") : (DataTable)ViewState["childFieldTable"]; }
        set { ViewState["childFieldTable"] = value; }
    }

    /// <summary>
    /// Returns the active lookups of the active category named "Suburbs". If several categories
    /// match, the last one wins; if none match, an empty DataTable is returned. There is no setter.
    /// </summary>
    public DataTable SuburbTable
    {
        get
        {
            if (ViewState["suburbTable"] == null)
            {
                DataTable dt = new DataTable();
                foreach (oSurfaceLookupCategory category in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory), "lookupCategory,isActive", "Suburbs,1"))
                    dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookup), "categoryId,isActive", category.recId + ",1");

                return dt;
            }
            else
                return (DataTable)ViewState["suburbTable"];
        }
    }

    /// <summary>
    /// The getter goes through handler.ReturnUser, while the setter writes Session["user"]
    /// directly, the same key the note handlers check.
    /// </summary>
    public oUser User
    {
        get
        {
            return handler.ReturnUser();
        }
        set { Session["user"] = value; }
    }

    #endregion

    #region Document Buttons


    /// <summary>
    /// Switches to a document sub-form. It reloads the current item, clears ActiveTabPanel, turns
    /// off the wizard, and packs the context, including IsSubChildSurface, into the parcel.
    /// childAppName becomes the app name plus the suffix, so "Exam" plus "_ExamDocs" gives
    /// "Exam_ExamDocs", and the browser is redirected. An unsaved item (recId 0) does nothing, and
    /// exceptions go to the calling click handler's catch.
    /// </summary>
    private void ProcessDocAppDisplay(string path)
    {
        int appId = SurfaceAppItem.recId;
        if (appId > 0)
        {
            foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", appId.ToString()))
            {
                //# Commit new Document app item to surface object

                SurfaceAppItem = surfaceItem;

                // Current App Item                
                SurfaceAppItemId = surfaceItem.recId;

                // Document form wont allow tabs so no two home pages
                ActiveTabPanel = string.Empty;
                // Display One DOC - no wizzard on single
                SurfaceApp.isWizzard = false;

                // Store new objects for Doc form
                oSurfaceControlParcel parcel = new oSurfaceControlParcel();
                parcel.SurfaceApp = SurfaceApp;
                parcel.SurfaceAppItem = surfaceItem;
                parcel.ParentSurfaceId = ParentSurfaceId;
                parcel.ParentSurfaceItemId = ParentSurfaceItemId;
                parcel.ChildParentSurfaceId = ChildParentSurfaceId;
                parcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                parcel.IsChildSurface = IsChildSurface;
                parcel.IsSubChildSurface = IsSubChildSurface;
                parcel.IsClone = IsClone;


                Session["SurfaceControlParcel"] = parcel;

                //# Run child surface on top of this document
                Session["childAppName"] = SurfaceApp.name + path;
                // Session["pdView"] is given the same value as childAppName.
                Session["pdView"] = Session["childAppName"];
                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
            }
        }
    }

    protected void lnkExamDocuments_Click(object sender, EventArgs e)
    {
        try
        {
            // The three document link handlers differ only in the suffix passed here.
            ProcessDocAppDisplay("_ExamDocs");
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }


    protected void lnkInternalModeration_Click(object sender, EventArgs e)
    {
        try
        {
            ProcessDocAppDisplay("_InternalMod");
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkExternalModeration_Click(object sender, EventArgs e)
    {
        try
        {
            ProcessDocAppDisplay("_ExternalMod");
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion

    /// <summary>
    /// The first read computes the role once from examHandler for ParentSurfaceItemId and User and
    /// caches it in ViewState. Later reads and postbacks reuse the cached value, even if the parent
    /// item changes, unless the setter overrides it.
    /// </summary>
    public int CurrentRole
    {
        get
        {
            if (ViewState["current-role"] == null)
            {
                ViewState["current-role"] = examHandler.GetSubjectResourceRole(ParentSurfaceItemId, User);
                return (int)ViewState["current-role"];
            }
            else
            {
                return (int)ViewState["current-role"];
            }
        }
        set { ViewState["current-role"] = value; }
    }

    #region Criterion Dropdown changes
    /// <summary>
    /// Looks at this surface's fields with surfaceFieldTypeId 6 and uses only the first one whose
    /// name ends in "_Number". Its relationalFields text is parsed as the criterion number;
    /// non-numeric text leaves 0, which is still passed on. The feedback is loaded, its update
    /// panel refreshed and the modal opened.
    /// </summary>
    private void OpenCriterion(int surfaceId, int parentItemId, int itemId)
    {
        ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", surfaceId + ",6");
        foreach (oSurfaceField surfaceField in fields)
        {
            if (surfaceField.surfaceFieldName.EndsWith("_Number"))
            {
                // has criterion number and exists
                int criterionNumber = 0;
                int.TryParse(surfaceField.relationalFields, out criterionNumber);

                CriterionFeedback.LoadCriterionFeedback(surfaceId, parentItemId, criterionNumber, itemId);
                upCrierionFeedback.Update();
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "OpenCrierionModal", "$('#modComplianceFeedback').modal();", true);


                break;
            }
        }
    }


    /// <summary>
    /// A positive result from SaveCriterionFeedback is used as an oSurface recId: 57 rebinds the
    /// child grid of surface 57, then the modal is toggled closed. Zero or less leaves the modal
    /// open and the grid unchanged. There is no try/catch here.
    /// </summary>
    protected void btnCiterionSave_Click(object sender, EventArgs e)
    {
        int saveResult = 0;

        saveResult = CriterionFeedback.SaveCriterionFeedback();

        if (saveResult > 0)
        {
            // Refresh Child GRid
            foreach (oSurface childSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", saveResult.ToString()))
            {
                BindChildGrid(childSurface);
                break;
            }

            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SaveCrierionModal", "$('#modComplianceFeedback').modal('toggle');", true);
        }
    }
    #endregion
}
