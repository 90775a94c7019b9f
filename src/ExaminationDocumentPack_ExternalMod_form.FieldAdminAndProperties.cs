/*
 * Handles a form's inline note and attachment uploads, its field-layout editing tools, its
 * ViewState-cached grid and field data, and its moves between document-pack views. Note saving and
 * file uploading share ViewState["newNote"], so the first action on a new note creates the record
 * and later actions reuse it. Handlers that leave the form fill an oSurfaceControlParcel into
 * Session["SurfaceControlParcel"], sometimes with Session["childAppName"], and then redirect to
 * the same page with "?mode=form". Field-editor actions put SurfaceApp into Session["surface"]
 * before reloading the surfaceField control and opening its modal. Unexpected errors are passed to
 * exception.HandleException and the user is sent to "/error".
 */
using framework_business;
using framework_library;
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Collections.Generic;
using Telerik.Web.UI;

public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : ISurfaceBase
{
    #region Inline Control Events
    /// <summary>
    /// Runs once for each uploaded file. A note must exist before files can link to it, so the
    /// first upload creates the note record, and the form's item too if needed, and caches the note
    /// in ViewState. Later uploads in the same editing session attach to that cached note. The file
    /// is stored under the item's upload folder and an oAttachment record is saved for it.
    /// </summary>
    protected void radUploadNotes_FileUploaded(object sender, FileUploadedEventArgs e)
    {
        // This method is to handle Attachments on this Surface
        // This handler is a bit different to the generic one as it saves the entity first
        // if it isn't already saved, then uses that RecId for the attachment linking

        oAttachment oAtt = new oAttachment();
        try
        {
            oUser oUser = new oUser();
            // When there is no session user, nothing is saved. A script alert tells the user why,
            // and the method returns before any record or file is written.
            if (utils.verifySession("user"))
                oUser = (oUser)Session["user"];
            else
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "userAlert", "alert('No user login detected. Operation aborted.');", true);
                return;
            }
            // save the form
            oNote oNote = new oNote();
            int newAppId = 0;
            // ViewState["newNote"] is empty until the first upload or note save, so this branch
            // runs once per note. After that the cached note is reused, and every file in the
            // batch links to the same note recId.
            if (ViewState["newNote"] == null)
            {
                // An unsaved item has SurfaceAppItemId 0. PerformSave is called first so the note
                // gets a real entityId. If that save fails the upload is dropped.
                if (SurfaceAppItemId == 0)
                    if (!PerformSave(false, false, false, false, "")) // new save with no redirect
                        return;

                newAppId = SurfaceAppItemId;
                oNote.caption = radNewNote.Content;
                oNote.dateSaved = DateTime.Now;
                oNote.entityId = newAppId;
                oNote.fieldName = hfFieldNameNote.Value;
                oNote.isActive = true;
                oNote.moduleId = 10; // Surface
                oNote.title = oUser.name + " (" + utils.fixDate(DateTime.Now) + ")";
                oNote.typeId = 1; // 1=General 2=Tasks
                oNote.userIdSaved = oUser.recId;
                // This is the only place a note's customValue is set. It comes from the text of
                // the selected dropdown entry, mapped through FindNoteCustomValue.
                if (ddNoteCustom.SelectedItem != null)
                    oNote.customValue = FindNoteCustomValue(ddNoteCustom.SelectedItem.Text);
                // SaveTyped returns the new record's key. The key is written back onto the note so
                // the attachments below can use it as their entityId.
                oNote.recId = xData.SaveTyped("recId", typeof(oNote), oNote, "pal_", false);

                // Caches the saved note so that btnSaveNote_Click updates this record instead of
                // creating a second note.
                ViewState["newNote"] = oNote;
            }
            else
                oNote = (oNote)ViewState["newNote"];

            // Attachments point at the note, not the surface item. Module 17 and the note's recId
            // together identify the owner.
            oAtt.entityId = oNote.recId;
            oAtt.fieldName = hfFieldNameNote.Value;
            oAtt.moduleId = 17;  // Notes
            oAtt.isActive = true;
            // The MIME type decides how the file is stored. For example, "image/png" gives typeId
            // 1 and goes through the resize path, while "application/pdf" gives 2 and is stored
            // unchanged.
            oAtt.typeId = e.File.ContentType.StartsWith("image") ? 1 : 2; // 1 = Image 2 = File
            // The folder is keyed by the surface item's recId. For example, item 57 gives
            // "surface/57", and its subfolders are image, thumb, temp and file.
            string sFolder = "surface/";
            sFolder = sFolder + SurfaceAppItem.recId.ToString();
            oAtt.folderName = sFolder;
            int userId = oUser.recId;
            // A freshly constructed attachment keeps whatever recId its constructor sets. That
            // recId decides whether the updated or the saved audit fields are filled here, and
            // later whether UpdateTyped or SaveTyped is called.
            if (oAtt.recId > 0)
            {
                oAtt.userIdUpdated = userId;
                oAtt.dateUpdated = DateTime.Now;
            }
            else
            {
                oAtt.userIdSaved = userId;
                oAtt.dateSaved = DateTime.Now;
            }
            // Splits the name at its last dot. For "report.final.pdf" with entityId 42, display
            // becomes "report.final" and fileName becomes "42_" plus nine random characters plus
            // ".pdf". The random part keeps repeated uploads of the same name apart. A name with
            // no dot makes LastIndexOf return -1, Remove then throws, and the catch block handles
            // it.
            oAtt.display = e.File.FileName.Remove(e.File.FileName.LastIndexOf("."));
            oAtt.fileName = oAtt.entityId + "_" + utils.RandomString(9, true) + e.File.FileName.Substring(e.File.FileName.LastIndexOf("."));
            // now do the upload based on the MODULE type, 
            // find the folder handler
            string GalleryRoot = Server.MapPath("~/upload/" + oAtt.folderName + "/image/");
            string ThumbRoot = Server.MapPath("~/upload/" + oAtt.folderName + "/thumb/");
            string TempRoot = Server.MapPath("~/upload/" + oAtt.folderName + "/temp/");
            string FilesRoot = Server.MapPath("~/upload/" + oAtt.folderName + "/file/");
            // Called for all four folders before any SaveAs, so the first upload for a new item
            // can write into them.
            utils.validateFolder(GalleryRoot);
            utils.validateFolder(ThumbRoot);
            utils.validateFolder(TempRoot);
            utils.validateFolder(FilesRoot);
            // Stores the configured base web address with the record.
            // ConfigurationManager.AppSettings returns null when the "WebAddy" key is absent.
            oAtt.sourcePath = ConfigurationManager.AppSettings["WebAddy"];
            if (oAtt.typeId == 1)
            {
                // upload to the temp area
                e.File.SaveAs(TempRoot + oAtt.fileName);
                // Images are first saved raw into temp. A resized copy goes to the gallery folder
                // with 400 passed as the size. The thumbnail is made from that gallery copy rather
                // than from the raw upload, so the two calls must run in this order.
                utils.ResizeImage(TempRoot + oAtt.fileName, GalleryRoot, oAtt.fileName, 400, true);
                utils.ResizeCropImagePrecise(GalleryRoot + oAtt.fileName, ThumbRoot, oAtt.fileName, 383, 264, false);
            }
            else
            {
                // Non-image files are kept as uploaded, under the unique fileName built above.
                e.File.SaveAs(FilesRoot + oAtt.fileName);
            }

            // Mirrors the audit branch above. An existing record is updated and the "Attachment"
            // session entry is disposed; otherwise the record is inserted and its new key is kept.
            if (oAtt.recId > 0)
            {
                xData.UpdateTyped("recId", oAtt.recId.ToString(), typeof(oAttachment), oAtt, "pal_", false);
                utils.disposeSession("Attachment");
            }
            else
            {
                // save it
                oAtt.recId = xData.SaveTyped("recId", typeof(oAttachment), oAtt, "pal_", false);
            }
        }
        catch (Exception ex)
        {
            // Logs with Session["attachment"] as context. The redirect passes false, so the
            // current request is not ended at this point.
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["attachment"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Discards the draft by rebinding the notes for the saved item. An unsaved item (id 0) has
    /// nothing to rebind.
    /// </summary>
    protected void btnCancelNote_Click(object sender, EventArgs e)
    {
        if (SurfaceAppItemId != 0)
            BindSurfaceNotes(SurfaceAppItemId, false);
    }

    /// <summary>
    /// Completes a note. If uploads already created it (ViewState["newNote"] set), only its caption
    /// is updated. Otherwise a new note is inserted here. Either way the notes list is rebound and
    /// a client-side postback is triggered on the form panel.
    /// </summary>
    protected void btnSaveNote_Click(object sender, EventArgs e)
    {
        try
        {
            // save the panel
            oUser oUser = new oUser();
            if (utils.verifySession("user"))
                oUser = (oUser)Session["user"];
            else
            {
                // Without a session user, nothing is saved and the browser is sent to "/home"
                // instead of shown an alert.
                Response.Redirect("/home", false);
                return;
            }

            if (ViewState["newNote"] == null)
            {
                // As in the upload handler, an unsaved item is saved first so the note gets a
                // valid entityId. If that save fails, nothing else happens.
                if (SurfaceAppItemId == 0)
                    if (!PerformSave(false, false, false, false, "")) // new save with no redirect
                        return;

                int newAppId = SurfaceAppItemId;
                oNote oNote = new oNote();
                oNote.caption = radNewNote.Content;
                oNote.dateSaved = DateTime.Now;
                oNote.entityId = newAppId;
                oNote.isActive = true;
                oNote.moduleId = 10; // surface
                oNote.title = oUser.name + " (" + utils.fixDate(DateTime.Now) + ")";
                oNote.fieldName = hfFieldNameNote.Value;
                oNote.typeId = 1; // 1=General 2=Tasks
                oNote.userIdSaved = oUser.recId;
                // Unlike the upload path, this insert sets no customValue and leaves
                // ViewState["newNote"] untouched, since the note is already complete.
                oNote.recId = xData.SaveTyped("recId", typeof(oNote), oNote, "pal_", false);
            }
            else
            {
                // Reuses the note created during upload so the attachments already linked to its
                // recId stay with it. Only the caption is refreshed from the editor.
                oNote oNote = (oNote)ViewState["newNote"];
                oNote.caption = radNewNote.Content;
                xData.UpdateTyped("recId", oNote.recId.ToString(), typeof(oNote), oNote, "pal_", false);
                // Clearing the cache means the next note starts a fresh record instead of
                // overwriting this one.
                ViewState["newNote"] = null;
            }

            // remove form controls and bind the main gridview again
            BindSurfaceNotes(SurfaceAppItemId, false);
            // Registers a startup call to the client function forcePostBack with the form panel's
            // client id, so the page refreshes after the partial update.
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "forceFileRefresh", "forcePostBack('" + pnlSurfaceForm.ClientID + "');", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("Attachments:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["attachment"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Shows or hides the layout-editing tools: the toolbar buttons plus each active field's inline
    /// controls. Controls are found by prefix plus surfaceFieldName, for example "lnkInEd" +
    /// "Address" = "lnkInEdAddress". The default false hides everything. When SurfaceApp is null
    /// the method does nothing.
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
                // loop all the fields and set the visibility of their inline controls
                foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", SurfaceApp.recId + ",1", "sequence", "pal_", false))
                {
                    // Each lookup is checked for null, so a field missing one of the five inline
                    // controls is skipped for that control and the loop carries on.
                    LinkButton lnkInlineEdit = (LinkButton)pnlSurfaceForm.FindControl("lnkInEd" + sf.surfaceFieldName);
                    if (lnkInlineEdit != null)
                        lnkInlineEdit.Visible = show;
                    LinkButton lnkInlineAdd = (LinkButton)pnlSurfaceForm.FindControl("lnkInAd" + sf.surfaceFieldName);
                    if (lnkInlineAdd != null)
                        lnkInlineAdd.Visible = show;
                    LinkButton lnkInlineDelete = (LinkButton)pnlSurfaceForm.FindControl("lnkInDel" + sf.surfaceFieldName);
                    if (lnkInlineDelete != null)
                        lnkInlineDelete.Visible = show;
                    HtmlAnchor lnkMove = (HtmlAnchor)pnlSurfaceForm.FindControl("lnkInMove" + sf.surfaceFieldName);
                    if (lnkMove != null)
                        lnkMove.Visible = show;
                    Panel pnlInline = (Panel)pnlSurfaceForm.FindControl("pnlInline" + sf.surfaceFieldName);
                    if (pnlInline != null)
                        pnlInline.Visible = show;
                }
                // save in for save later
                Session["InlineApp"] = SurfaceApp;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Persists the current on-screen order of the form's controls as each field's sequence. Three
    /// independent counters number labels ("li_f"), group blocks ("divf") and plain input controls.
    /// Each matched field record is collected and written in one batch update. The success message
    /// appears only if that update returns true.
    /// </summary>
    private void SaveFieldPositions()
    {
        try
        {
            if (SurfaceApp != null)
            {
                int surfaceId = SurfaceApp.recId;
                int sortCount = 0;
                int labelCount = 0;
                int groupCount = 0;
                ArrayList childCollection = new ArrayList();

                // build the collection of blocks
                foreach (Control c in pnlSurfaceForm.Controls)
                {
                    // Only child controls with an ID are considered. Literal markup and unnamed
                    // controls between fields do not affect numbering.
                    if (c.ID != null)
                    {
                        string fieldName = string.Empty;
                        int sort = 0;
                        // The counters run separately. For the IDs "li_fA", "li_fB", "divfC",
                        // "Email" in that order, A gets 1, B gets 2, C gets 1 and Email gets 1.
                        if (c.ID.StartsWith("li_f"))
                        {
                            labelCount++;
                            fieldName = c.ID.Replace("li_f", "");
                            sort = labelCount;
                        }
                        else if (c.ID.StartsWith("divf"))
                        {
                            groupCount++;
                            fieldName = c.ID.Replace("divf", "");
                            sort = groupCount;
                        }
                        else if (
                                !c.ID.StartsWith("val") &&
                                !c.ID.StartsWith("lnk") &&
                                !c.ID.StartsWith("up") &&
                                !c.ID.StartsWith("req") &&
                                !c.ID.StartsWith("pnl") &&
                                !c.ID.StartsWith("lbl"))
                        {
                            // Any ID that is not a label or group and does not start with val,
                            // lnk, up, req, pnl or lbl is treated as a field name and counted.
                            // Helper controls therefore do not consume sequence numbers.
                            sortCount++;
                            fieldName = c.ID;
                            sort = sortCount;
                        }
                        // save it
                        if ((surfaceId > 0) && (fieldName != string.Empty))
                        {
                            // Only the first record matching surface and field name is used. A
                            // name with no record adds nothing, and its number is simply left
                            // unused.
                            foreach (oSurfaceField osf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                                "surfaceId,surfaceFieldName", surfaceId.ToString() + "," + fieldName, "", "pal_", false))
                            {
                                osf.sequence = sort;
                                childCollection.Add(osf);
                                break;
                            }
                        }
                    }
                }
                // Nothing is written when no field matched. The result panel is shown only on a
                // successful update, followed by an explicit refresh of upSurface.
                if (childCollection.Count > 0)
                    if (xData.UpdateTypedCollection("recId", typeof(oSurfaceField), childCollection, "pal_", false))
                    {
                        pnlResult.Visible = true;
                        lblResult.Text = "Layout was saved successfully.";
                        upSurface.Update();
                    }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Wraps SaveFieldPositions, which already handles its own errors, so this catch sees only
    /// failures outside that method.
    /// </summary>
    protected void btnSavePositions_Click(object sender, EventArgs e)
    {
        try
        {
            SaveFieldPositions();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion

    #region Surface Field Control Handlers

    /// <summary>
    /// Saves the field editor's current data and stays on the page. Compare btnCloseField_Click,
    /// which also leaves the editor.
    /// </summary>
    protected void btnSaveField_Click(object sender, EventArgs e)
    {
        try
        {
            surfaceField.SaveControlData();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Leaves the field editor only when SaveControlData reports success. A failed save keeps the
    /// editor open. The parcel put in the session lets the form be rebuilt on the redirected page
    /// for this item.
    /// </summary>
    protected void btnCloseField_Click(object sender, EventArgs e)
    {
        try
        {
            // finalise the control
            if (surfaceField.SaveControlData())
            {
                oSurfaceControlParcel p = new oSurfaceControlParcel();
                // Session["Inline"] carries the current item id across the redirect that follows.
                Session["Inline"] = SurfaceAppItemId;
                // return to form
                if (IsChildSurface)
                {
                    // Child surfaces also carry their child-parent ids and set
                    // Session["childAppName"], which the top-level branch below does not do.
                    p.SurfaceApp = this.SurfaceApp;
                    p.SurfaceAppItem = this.SurfaceAppItem;
                    p.ParentSurfaceId = this.ParentSurfaceId;
                    p.ParentSurfaceItemId = base.ParentSurfaceItemId;
                    p.ChildParentSurfaceId = this.ChildParentSurfaceId;
                    p.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                    p.IsChildSurface = this.IsChildSurface;
                    p.IsClone = IsClone;
                    Session["SurfaceControlParcel"] = p;
                    // button the actual title to the one appended in the Session
                    Session["childAppName"] = SurfaceApp.name;
                    // return the page to the parent item form
                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                }
                else
                {
                    // For a top-level surface the parcel omits the child-parent ids. The redirect
                    // keeps everything before the first "?" of the current address and replaces
                    // the query with "?mode=form".
                    p.SurfaceApp = this.SurfaceApp;
                    p.SurfaceAppItem = this.SurfaceAppItem;
                    p.ParentSurfaceId = this.ParentSurfaceId;
                    p.ParentSurfaceItemId = base.ParentSurfaceItemId;
                    p.IsChildSurface = this.IsChildSurface;
                    p.IsClone = IsClone;
                    Session["SurfaceControlParcel"] = p;
                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Only opens the lookups modal in the browser. No server data is loaded here.
    /// </summary>
    protected void btnManagePicklists_Click(object sender, EventArgs e)
    {
        try
        {
            // show the manage picklist/lookups window
            // launch the modal
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myPicklistModal", "$('#modLoookups').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// The grid-options control reads the surface from Session["surface"], so it is set before
    /// ReloadControl. When SurfaceApp is null, no modal is shown.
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
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the field editor for a new field. The modal's element id includes SurfaceApp.name, so
    /// it targets this surface's editor. Without a SurfaceApp the user is sent to "/home".
    /// </summary>
    protected void btnNewField_Click(object sender, EventArgs e)
    {
        try
        {
            if (SurfaceApp != null)
            {
                Session["surface"] = SurfaceApp;
                // Passes true with a blank field, where lnkEditField_Click passes false with an
                // existing one.
                surfaceField.ReloadControl(true, new oSurfaceField(), false);
                upSurfaceField.Update();
                // show the popup
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myNewField", "$('#modField" + SurfaceApp.name + "').modal();", true);
            }
            else
                Response.Redirect("/home", false);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Prepares a new field inside an existing group. The group's name is taken from the clicked
    /// link's ID, for example "lnkInAdAddress" gives "Address". Only LinkButton senders are
    /// handled.
    /// </summary>
    protected void btnNewGroupField_Click(object sender, EventArgs e)
    {
        oSurfaceField field = new oSurfaceField();
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                if (SurfaceApp != null)
                {
                    string fieldName = ((LinkButton)sender).ID.Replace("lnkInAd", "");
                    int surfaceId = SurfaceApp.recId;

                    field.surfaceId = surfaceId;

                    // pull through the field defn as a reference
                    if (surfaceId > 0)
                        if (fieldName != string.Empty)
                        {
                            foreach (oSurfaceField osf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName",
                                surfaceId.ToString() + "," + fieldName, "", "pal_", false))
                            {
                                // The first matching record becomes the parent. When no record
                                // matches, the editor still opens, with only surfaceId set on the
                                // new field.
                                field.surfaceFieldTypeId = 3; // inner group container
                                field.parentId = osf.recId;
                                break;
                            }
                            // Session["surface"] is set before ReloadControl, as in the other
                            // editor handlers.
                            Session["surface"] = SurfaceApp;
                            // reset the controls
                            surfaceField.ReloadControl(true, field, false);
                            upSurfaceField.Update();
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myEditField", "$('#modField" + SurfaceApp.name + "').modal();", true);
                        }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the field editor on an existing field, named by the clicked link's ID minus "lnkInEd".
    /// </summary>
    protected void lnkEditField_Click(object sender, EventArgs e)
    {
        oSurfaceField field = new oSurfaceField();
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                if (SurfaceApp != null)
                {
                    string fieldName = ((LinkButton)sender).ID.Replace("lnkInEd", "");
                    int surfaceId = SurfaceApp.recId;

                    // pull through the field defn as a reference
                    if ((surfaceId > 0) && (fieldName != string.Empty))
                    {
                        // Takes the first matching record. With no match, field stays a blank
                        // oSurfaceField and the editor opens empty.
                        foreach (oSurfaceField osf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName",
                            surfaceId.ToString() + "," + fieldName, "", "pal_", false))
                        {
                            field = osf;
                            break;
                        }
                        Session["surface"] = SurfaceApp;
                        // reset the controls
                        surfaceField.ReloadControl(false, field, false);
                        upSurfaceField.Update();
                        // The ":first" selector opens only the first element matching the modal
                        // id.
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myEditField", "$('#modField" + SurfaceApp.name + ":first').modal();", true);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Deletes the field named by the link's ID minus "lnkInDel". SurfaceApp is read without a null
    /// check, so a null surface throws into the catch block.
    /// </summary>
    protected void lnkRemoveField_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                string fieldName = ((LinkButton)sender).ID.Replace("lnkInDel", "");
                int surfaceId = SurfaceApp.recId;
                // pull through the field defn as a reference
                if ((surfaceId > 0) && (fieldName != string.Empty))
                {
                    foreach (oSurfaceField osf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName",
                        surfaceId.ToString() + "," + fieldName, "", "pal_", false))
                    {
                        // Only a successful delete rebuilds the layout and redirects back to the
                        // form. The parcel is built the same way as in btnCloseField_Click.
                        if (xData.DeleteTyped("recId", osf.recId.ToString(), typeof(oSurfaceField), "pal_", false))
                        {
                            // rebuild the control layout
                            BuildControl(SurfaceApp);
                            oSurfaceControlParcel p = new oSurfaceControlParcel();
                            Session["Inline"] = SurfaceAppItemId;
                            // return to form
                            if (IsChildSurface)
                            {
                                p.SurfaceApp = this.SurfaceApp;
                                p.SurfaceAppItem = this.SurfaceAppItem;
                                p.ParentSurfaceId = this.ParentSurfaceId;
                                p.ParentSurfaceItemId = base.ParentSurfaceItemId;
                                p.ChildParentSurfaceId = this.ChildParentSurfaceId;
                                p.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                                p.IsChildSurface = this.IsChildSurface;
                                p.IsClone = IsClone;
                                Session["SurfaceControlParcel"] = p;
                                // button the actual title to the one appended in the Session
                                Session["childAppName"] = SurfaceApp.name;
                                // return the page to the parent item form
                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                            }
                            else
                            {
                                p.SurfaceApp = this.SurfaceApp;
                                p.SurfaceAppItem = this.SurfaceAppItem;
                                p.ParentSurfaceId = this.ParentSurfaceId;
                                p.ParentSurfaceItemId = base.ParentSurfaceItemId;
                                p.IsChildSurface = this.IsChildSurface;
                                p.IsClone = IsClone;
                                Session["SurfaceControlParcel"] = p;
                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                            }
                        }
                        // Stops after the first matching record whether or not the delete
                        // succeeded, so at most one record is removed per click.
                        break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Passing true as the third argument restores the Source and Relation picklists after lookups
    /// may have changed. The script then toggles the lookups modal closed.
    /// </summary>
    protected void btnClosePicklist_Click(object sender, EventArgs e)
    {
        try
        {
            // restore the picklist control back for 'Source' and 'Relation'
            surfaceField.ReloadControl(false, new oSurfaceField(), true);
            // launch the modal
            string script = "$('#modLoookups').modal('toggle');";
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myPicklistModalHide", script, true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Same restore as btnClosePicklist_Click, but surfaceLookups1 is also reloaded so new
    /// categories show up before the categories modal is toggled.
    /// </summary>
    protected void btnCloseCategory_Click(object sender, EventArgs e)
    {
        try
        {
            // restore the picklist control back for 'Source' and 'Relation'
            surfaceField.ReloadControl(false, new oSurfaceField(), true);
            surfaceLookups1.ReloadControl();
            // launch the modal
            string script = "$('#modLookupCategories').modal('toggle');";
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myPicklistModal", script, true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// The try block is empty, so this handler does no work beyond the postback itself.
    /// </summary>
    protected void btnCloseGridOptions_Click(object sender, EventArgs e)
    {
        try
        {
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion

    #region "Grid Functionality"

    
    /// <summary>
    /// When nothing is stored, the getter returns a new empty dictionary that is not saved. Changes
    /// made to it are lost unless the dictionary is assigned back through the setter. The averages
    /// property behaves the same way.
    /// </summary>
    public Dictionary<string, decimal> SurfaceGridTotals
    {
        get
        {
            if (ViewState["totalsDictionary"] == null)
                return new Dictionary<string, decimal>();
            return ((Dictionary<string, decimal>)ViewState["totalsDictionary"]);
        }
        set
        {
            ViewState["totalsDictionary"] = value;
        }
    }
    public Dictionary<string, decimal> SurfaceGridAverages
    {
        get
        {
            if (ViewState["averagesDictionary"] == null)
                return new Dictionary<string, decimal>();
            return ((Dictionary<string, decimal>)ViewState["averagesDictionary"]);
        }
        set
        {
            ViewState["averagesDictionary"] = value;
        }
    }
    /// <summary>
    /// When nothing is stored, the options for the current surface are queried on every read, and
    /// the last row returned wins. With no rows, a default oSurfaceGridOptions is returned. The
    /// query result is not cached; only a value assigned through the setter is kept.
    /// </summary>
    public oSurfaceGridOptions MainGridOptions
    {
        get
        {
            if (ViewState["mainGridOptions"] == null)
            {
                oSurfaceGridOptions op = new oSurfaceGridOptions();
                foreach (oSurfaceGridOptions o in xData.GetTypedByCriteriaSpecific("redId", typeof(oSurfaceGridOptions), "surfaceId", SurfaceApp.recId.ToString(), "", "pal_", false))
                    op = o;
                return op;
            }
            else
                return (oSurfaceGridOptions)ViewState["mainGridOptions"];
        }
        set
        {
            ViewState["mainGridOptions"] = value;
        }
    }

    /// <summary>
    /// Read-only. Without a stored value it queries the surface row for SurfaceApp.recId on every
    /// read.
    /// </summary>
    public ArrayList MainSurface
    {
        get
        {
            if (ViewState["mainSurface"] == null)
                return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", SurfaceApp.recId.ToString(), "", "pal_", false);
            else
                return (ArrayList)ViewState["mainSurface"];
        }
    }
   
    /// <summary>
    /// Without a stored table, the active fields of the current surface are fetched ordered by
    /// sequence. For recId 12 the criteria are "surfaceId,isActive" = "12,1". A fetched table is
    /// not saved unless it is assigned through the setter.
    /// </summary>
    public DataTable MainFieldTable
    {
        get
        {
            if (ViewState["mainFieldTable"] == null)
            {
                return xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", SurfaceApp.recId.ToString() + ",1", "sequence", "pal_", false);
            }
            else
                return (DataTable)ViewState["mainFieldTable"];
        }
        set
        {
            ViewState["mainFieldTable"] = value;
        }
    }
    /// <summary>
    /// Same query as MainFieldTable, but filtered by ParentSurfaceId, so it returns the parent
    /// surface's active fields.
    /// </summary>
    public DataTable ChildFieldTable
    {
        get
        {
            if (ViewState["childFieldTable"] == null)
            {
                return xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", ParentSurfaceId + ",1", "sequence", "pal_", false);
            }
            else
                return (DataTable)ViewState["childFieldTable"];
        }
        set
        {
            ViewState["childFieldTable"] = value;
        }
    }
    
    #endregion

    #region Custom Address Suburb Setup

    /// <summary>
    /// Finds the active lookup category named "Suburbs" and returns its active lookups. If several
    /// categories match, the last one's table is returned. With none, the result is an empty
    /// DataTable with no columns. Nothing is written to ViewState here.
    /// </summary>
    public DataTable SuburbTable
    {
        get
        {
            if (ViewState["suburbTable"] == null)
            {
                DataTable dt = new DataTable();
                foreach (oSurfaceLookupCategory soc in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory),
                    "lookupCategory,isActive", "Suburbs,1", "", "pal_", false))
                {
                    dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookup), "categoryId,isActive",
                        soc.recId.ToString() + ",1", "", "pal_", false);
                }
                return dt;
            }
            else
                return (DataTable)ViewState["suburbTable"];
        }
    }
    #endregion

    #region Doc Pack Nav
    /// <summary>
    /// The setter writes Session["user"], the same key the note handlers cast directly. The getter
    /// goes through framework_business.handler.ReturnUser.
    /// </summary>
    public oUser User
    {
        get
        {
            return framework_business.handler.ReturnUser();
        }
        set
        {
            Session["user"] = value;
        }
    }
    /// <summary>
    /// Reopens the current item in another document-pack view. The item is reloaded, the active tab
    /// is reset, and a parcel is stored in the session. The view name is the surface name plus
    /// path; for example, a surface named "DocPack" with "_ExternalMod" gives
    /// "DocPack_ExternalMod". The browser is then redirected back to "?mode=form". An unsaved item
    /// (recId 0) does nothing.
    /// </summary>
    private void ProcessDocAppDisplay(string path)
    {
        int appItemId = SurfaceAppItem.recId;
        if (appItemId > 0)
        {
            foreach (oSurfaceItem osi in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", appItemId.ToString(), "", "pal_", false))
            {
                SurfaceAppItem = osi;
                SurfaceAppItemId = osi.recId;
                // Clearing ActiveTabPanel opens the target view on its default tab instead of the
                // tab that was last shown.
                ActiveTabPanel = string.Empty;
                SurfaceApp.isWizzard = false; // stop the process cascade
                oSurfaceControlParcel p = new oSurfaceControlParcel();
                p.SurfaceApp = this.SurfaceApp;
                p.SurfaceAppItem = osi;
                p.ParentSurfaceId = ParentSurfaceId;
                p.ParentSurfaceItemId = base.ParentSurfaceItemId;
                p.ChildParentSurfaceId = ChildParentSurfaceId;
                p.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                p.IsChildSurface = IsChildSurface;
                p.IsSubChildSurface = IsSubChildSurface;
                p.IsClone = IsClone;
                Session["SurfaceControlParcel"] = p;
                // button the actual title to the one appended in the Session
                Session["childAppName"] = SurfaceApp.name + path;
                // The composed view name is stored in Session["pdView"] as well as in
                // Session["childAppName"].
                Session["pdView"] = Session["childAppName"];
                // return the page to the parent item form
                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
            }
        }
    }
    /// <summary>
    /// Each of the three navigation links calls ProcessDocAppDisplay and differs only in the suffix
    /// it passes.
    /// </summary>
    protected void lnkExamDocuments_Click(object sender, EventArgs e)
    {
        try
        {
            ProcessDocAppDisplay("_ExamDocs");
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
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
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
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
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// The first read computes the role from base.ParentSurfaceItemId and User and caches it in
    /// ViewState, so later postbacks reuse it without another lookup until a new value is assigned.
    /// </summary>
    public int CurrentRole
    {
        get
        {
            if (ViewState["current-role"] == null)
            {
                ViewState["current-role"] = examHandler.GetSubjectResourceRole(base.ParentSurfaceItemId, User);
                return (int)ViewState["current-role"];
            }
            else
            {
                return (int)ViewState["current-role"];
            }
        }
        set
        {
            ViewState["current-role"] = value;
        }
    }
    /// <summary>
    /// Opens the feedback modal for a criterion. It searches the surface's fields with type 6 for
    /// the first one whose name ends in "_Number". That field's relationalFields gives the source
    /// surface id. Only the first such field is used.
    /// </summary>
    private void OpenCriterion(int surfaceId, int parentItemId, int itemId)
    {
        try
        {
            foreach (oSurfaceField osf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", surfaceId + ",6", "", "pal_", false))
            {
                //get number field
                if (osf.surfaceFieldName.EndsWith("_Number"))
                {
                    int fromSurfaceId = 0;
                    // If relationalFields is not a number, TryParse leaves fromSurfaceId at 0 and
                    // the feedback control is still loaded with that value.
                    int.TryParse(osf.relationalFields, out fromSurfaceId);
                    // The feedback control is loaded before its update panel is refreshed and the
                    // modal opened, so the modal shows the new data.
                    CriterionFeedback.LoadCriterionFeedback(surfaceId, parentItemId, fromSurfaceId, itemId);
                    upCrierionFeedback.Update();
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "OpenCrierionModal", "$('#modComplianceFeedback').modal();", true);
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("External Moderation:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Saves the feedback and, when it returns a parent surface id above 0, rebinds that surface's
    /// child grid and closes the modal. A result of 0 or less leaves the modal open and the grid
    /// unchanged.
    /// </summary>
    protected void btnCiterionSave_Click(object sender, EventArgs e)
    {
        int masterParentId = 0;
        //save the feedback
        masterParentId = CriterionFeedback.SaveCriterionFeedback();
        if (masterParentId > 0)
        {
            // Only the first surface returned is bound.
            foreach (oSurface s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", masterParentId.ToString(), "", "pal_", false))
            {
                BindChildGrid(s);
                break;
            }
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SaveCrierionModal", "$('#modComplianceFeedback').modal('toggle');", true);
        }
    }
    #endregion
}
