/*
 * Handles this form control's notes with attachments, and the inline admin tools that edit the
 * form's fields and layout. A note is saved on the first upload or on Save Note, whichever comes
 * first, and is kept in ViewState["newNote"]. Later uploads therefore reuse its record id, and
 * Save Note updates the note and clears it. The field handlers take a field name from the clicked
 * control's ID, look up the oSurfaceField rows for the current surface, and then do one of two
 * things: reload the shared surfaceField editor and open its modal by startup script, or persist
 * changes and redirect back with a context parcel in Session. The properties return
 * ViewState-cached grid and field data, or query it when nothing is cached.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using framework_library;
using framework_business;
using Telerik.Web.UI;
using System.IO;


public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : ISurfaceBase
{
    #region Events

    /// <summary>
    /// Stores one uploaded file as an attachment of the current note. A logged-in user in Session
    /// is required; without one, a browser alert is shown and nothing is saved. Attachments link to
    /// the note's record id, not to the surface item, so a note must exist first.
    /// </summary>
    protected void radUploadNotes_FileUploaded(object sender, FileUploadedEventArgs e)
    {
        oAttachment oAttachmentL = new oAttachment();

        try
        {
            oUser oUserL = new oUser();

            if (utils.verifySession("user"))
                oUserL = (oUser)Session["user"];
            else
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "userAlert", "alert('No user login detected. Operation aborted.');", true);
                return;
            }

            oNote oNoteL = new oNote();

            #region Save Note first if none is exists. Without a note and note id, attachment will be wrongly linked
            // A null entry means no note has been saved yet in this editing cycle. After the first
            // upload, later uploads take the else branch and attach to the same cached note.
            if (ViewState["newNote"] == null)
            {
                // The note needs a parent id. An item with id 0 is saved first through
                // PerformSave, and a false result ends the handler before any note or file is
                // written.
                if(SurfaceAppItemId == 0)
                    if (!this.PerformSave(false, false, false))
                        return;

                int intParentId = SurfaceAppItemId;

                oNoteL.caption = radNewNote.Content;
                oNoteL.dateSaved = DateTime.Now;
                oNoteL.entityId = intParentId;
                oNoteL.fieldName = hfFieldNameNote.Value;
                oNoteL.isActive = true;
                oNoteL.moduleId = 10;
                // The title is the user's name followed by the formatted current date in
                // parentheses.
                oNoteL.title = oUserL.name + " (" + utils.fixDate(DateTime.Now) + ")";
                oNoteL.typeId = 1;
                oNoteL.userIdSaved = oUserL.recId;
                // A custom value is set only when the dropdown has a selected item. Otherwise the
                // note keeps the property's default.
                if (ddNoteCustom.SelectedItem != null)
                    oNoteL.customValue = FindNoteCustomValue(ddNoteCustom.SelectedItem.Text);

                // SaveTyped returns the new record id. It is written back so the cached note
                // carries a usable id for the attachment below.
                oNoteL.recId = xData.SaveTyped("recId", typeof(oNote), oNoteL, "pal_");

                ViewState["newNote"] = oNoteL;
            }
            else
                oNoteL = (oNote)ViewState["newNote"];
            #endregion
            
            oAttachmentL.entityId = oNoteL.recId;
            oAttachmentL.fieldName = hfFieldNameNote.Value;
            oAttachmentL.moduleId = 17;
            oAttachmentL.isActive = true;
            // Any MIME type starting with "image" gives type 1: for example, "image/png" gives 1
            // and "application/pdf" gives 2. This value decides below between the resize path and
            // a plain file save.
            oAttachmentL.typeId = (e.File.ContentType.StartsWith("image")) ? 1 : 2; //1 - image, 2 - file
            
            string strFolder = "surface/";
            // The folder is per surface item, not per note. For example, item 42 gives
            // "surface/42", so all notes of one item share a folder.
            strFolder += SurfaceAppItem.recId.ToString();

            oAttachmentL.folderName = strFolder;

            int intUserId = oUserL.recId;

            // An attachment with a positive id gets updated-by and updated-on values. A new one
            // gets saved-by and saved-on values instead.
            if (oAttachmentL.recId > 0)
            {
                oAttachmentL.userIdUpdated = intUserId;
                oAttachmentL.dateUpdated = DateTime.Now;
            }
            else
            {
                oAttachmentL.userIdSaved = intUserId;
                oAttachmentL.dateSaved = DateTime.Now;
            }

            // The display name is the file name up to its last dot. For example, "report.v2.pdf"
            // gives "report.v2".
            oAttachmentL.display = e.File.FileName.Remove(e.File.FileName.LastIndexOf("."));
            // The stored name is the note id, an underscore, nine random characters and the
            // original extension. For example, note 15 with "scan.jpg" gives "15_" plus nine
            // characters plus ".jpg". This makes clashes between uploads with the same original
            // name unlikely.
            oAttachmentL.fileName = oAttachmentL.entityId + "_" + utils.RandomString(9, true) + e.File.FileName.Substring(e.File.FileName.LastIndexOf("."));
            
            // Each item folder has four subfolders under ~/upload: image, thumb, temp and file.
            // Images use the first three, and other files go to "file".
            string strPhotoFilePath = Server.MapPath("~/upload/" + oAttachmentL.folderName + "/image/");
            string strPhotoFilePathThumb = Server.MapPath("~/upload/" + oAttachmentL.folderName + "/thumb/");
            string strPhotoFilePathTemp = Server.MapPath("~/upload/" + oAttachmentL.folderName + "/temp/");
            string strPhotoFilePathFile = Server.MapPath("~/upload/" + oAttachmentL.folderName + "/file/");

            //--- CHECK IF UPLOAD FOLDERS EXIST, OR CREATE THEM ---
            utils.validateFolder(strPhotoFilePath);
            utils.validateFolder(strPhotoFilePathThumb);
            utils.validateFolder(strPhotoFilePathTemp);
            utils.validateFolder(strPhotoFilePathFile);

            //--- SET ANY EXTERNAL SOURCE FOR REFERENCE
            oAttachmentL.sourcePath = ConfigurationManager.AppSettings["WebAddy"];

            //--- CREATE THUMBNAIL AND CONVERT IMAGE TO STANDARD SIZE, OR SAVE DOCUMENTS ---
            if (oAttachmentL.typeId == 1)
            {
                // An image is first saved raw to temp. A resized copy is then written to the image
                // folder, and the thumbnail is cropped from that resized copy. The thumbnail reads
                // from the image folder, so the resize must run before it.
                e.File.SaveAs(strPhotoFilePathTemp + oAttachmentL.fileName);

                utils.ResizeImage(strPhotoFilePathTemp + oAttachmentL.fileName, strPhotoFilePath, oAttachmentL.fileName, 400, true);
                utils.ResizeCropImagePrecise(strPhotoFilePath + oAttachmentL.fileName, strPhotoFilePathThumb, oAttachmentL.fileName, 383, 264, false);
            }
            else
                e.File.SaveAs(strPhotoFilePathFile + oAttachmentL.fileName);


            // The update branch also disposes the "Attachment" session entry. A new attachment is
            // inserted, and its returned id is kept on the object.
            if (oAttachmentL.recId > 0)
            {
                xData.UpdateTyped("recId", oAttachmentL.recId.ToString(), typeof(oAttachment), oAttachmentL, "pal_");
                utils.disposeSession("Attachment");
            }
            else
            {
                oAttachmentL.recId = xData.SaveTyped("recId", typeof(oAttachment), oAttachmentL, "pal_");
            }
        }
        catch (Exception ex)
        {
            // Errors are logged through the exception handler and the user is sent to /error.
            // Passing false to Redirect lets the request finish instead of aborting the thread.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["attachment"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Cancel only rebinds the notes list for a saved item. It does not clear the note cached in
    /// ViewState.
    /// </summary>
    protected void btnCancelNote_Click(object sender, EventArgs e)
    {
        if (this.SurfaceAppItemId != 0)
            BindSurfaceNotes(this.SurfaceAppItemId);
    }
    /// <summary>
    /// Finalises the note being written. With no user in Session, it redirects home. If no upload
    /// has created a note yet, it inserts a new one from the editor content; this path sets no
    /// custom value. Otherwise it writes the current editor content into the cached note's caption,
    /// updates that record, and clears the cache so the next note starts fresh.
    /// </summary>
    protected void btnSaveNote_Click(object sender, EventArgs e)
    {
        try
        {
            oUser oUserL = new oUser();

            if (utils.verifySession("user"))
                oUserL = (oUser)Session["user"];
            else
            {
                Response.Redirect("/home", false);
                return;
            }
            #region moved to file upload event - save the note if none exists before upload
            if (ViewState["newNote"] == null)
            {
                // An unsaved item (id 0) is saved first so the note has a parent id. If that save
                // fails, nothing is written.
                if (SurfaceAppItemId == 0)
                    if (!this.PerformSave(false, false, false))
                        return;

                int intParentId = SurfaceAppItemId;

                oNote oNoteL = new oNote();
                oNoteL.caption = radNewNote.Content;
                oNoteL.dateSaved = DateTime.Now;
                oNoteL.entityId = intParentId;
                oNoteL.isActive = true;
                oNoteL.moduleId = 10;
                oNoteL.title = oUserL.name + " (" + utils.fixDate(DateTime.Now) + ")";
                oNoteL.fieldName = hfFieldNameNote.Value;
                oNoteL.typeId = 1;
                oNoteL.userIdSaved = oUserL.recId;
                
                oNoteL.recId = xData.SaveTyped("recId", typeof(oNote), oNoteL, "pal_");
            }
            else
            {
                oNote oNoteSaved = (oNote)ViewState["newNote"];
                oNoteSaved.caption = radNewNote.Content;
                xData.UpdateTyped("recId", oNoteSaved.recId.ToString(), typeof(oNote), oNoteSaved, "pal_");
                // Clearing the cache means the next upload or save creates a new note, not a
                // change to this one.
                ViewState["newNote"] = null;
            }

            // for saving notes
            #endregion
            BindSurfaceNotes(this.SurfaceAppItemId);
            // After the list is rebound, the client-side forcePostBack function is called with the
            // form panel's client ID.
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "forceFileRefresh", "forcePostBack('" + pnlSurfaceForm.ClientID + "');", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("Attachments:", MethodBase.GetCurrentMethod().Name, ex, Session["attachment"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Shows or hides every inline admin control; the default of false hides them. It toggles the
    /// toolbar buttons and separators, then finds each active field's edit, add, delete and move
    /// links and its inline panel by prefix plus field name. Controls that are not found are
    /// skipped. Nothing happens when SurfaceApp is null. The surface is also kept in
    /// Session["InlineApp"].
    /// </summary>
    private void EnableInlineButtons(bool show = false)
    {
        try
        {
            if (this.SurfaceApp != null)
            {
                btnNewField.Visible = show;
                btnGrid.Visible = show;
                lblPipe1.Visible = show;
                lblPipe2.Visible = show;
                btnLookCat.Visible = show;

                // Criteria pair a comma-separated column list with a comma-separated value list.
                // For example, surface 7 gives "surfaceId,isActive" matched to "7,1", ordered by
                // the "sequence" column.
                ArrayList arrSurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", this.SurfaceApp.recId + ",1", "sequence", "pal_");

                foreach (oSurfaceField oSurfaceFieldL in arrSurfaceFields)
                {
                    // Control IDs are a fixed prefix plus the field name. For example, field
                    // "Title" is matched by "lnkInEdTitle".
                    LinkButton lnkEdit = (LinkButton)pnlSurfaceForm.FindControl("lnkInEd" + oSurfaceFieldL.surfaceFieldName);
                    if (lnkEdit != null)
                        lnkEdit.Visible = show;

                    LinkButton lnkAdd = (LinkButton)pnlSurfaceForm.FindControl("lnkInAd" + oSurfaceFieldL.surfaceFieldName);
                    if (lnkAdd != null)
                        lnkAdd.Visible = show;

                    LinkButton lnkDel = (LinkButton)pnlSurfaceForm.FindControl("lnkInDel" + oSurfaceFieldL.surfaceFieldName);
                    if (lnkDel != null)
                        lnkDel.Visible = show;

                    HtmlAnchor lnkMove = (HtmlAnchor)pnlSurfaceForm.FindControl("lnkInMove" + oSurfaceFieldL.surfaceFieldName);
                    if (lnkMove != null)
                        lnkMove.Visible = show;

                    Panel pnlInline = (Panel)pnlSurfaceForm.FindControl("pnlInline" + oSurfaceFieldL.surfaceFieldName);
                    if (pnlInline != null)
                        pnlInline.Visible = show;
                }

                Session["InlineApp"] = this.SurfaceApp;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Saves the layout by walking the form panel's direct children in their current order and
    /// numbering them. There are three independent counters, each incremented before use so
    /// numbering starts at 1: one for IDs starting "li_f", one for IDs starting "divf", and one for
    /// any other ID not starting with val, lnk, up, req, pnl or lbl. For example, li_fName,
    /// li_fAge, divfAddress gives Name=1, Age=2, Address=1. Controls with a null ID are skipped.
    /// </summary>
    private void SaveFieldPositions()
    {
        try
        {
            if (this.SurfaceApp != null)
            {
                int intRecId = this.SurfaceApp.recId;

                int intFieldSeq = 0;
                int intGroupSeq = 0;
                int intDivSeq = 0;

                ArrayList arrFieldsToSave = new ArrayList();

                // Only direct children are visited. Controls nested inside them are not
                // renumbered.
                foreach (Control control in pnlSurfaceForm.Controls)
                {
                    if (control.ID != null)
                    {
                        ArrayList arrGroupFields = new ArrayList();
                        String strFieldName = string.Empty;
                        int intSeq = 0;

                        if (control.ID.StartsWith("li_f"))
                        {
                            intFieldSeq++;

                            // The prefix is removed to get the stored field name. For example,
                            // "li_fName" gives "Name".
                            strFieldName = control.ID.Replace("li_f", "");

                            intSeq = intFieldSeq;
                        }

                        else if (control.ID.StartsWith("divf"))
                        {
                            intGroupSeq++;

                            strFieldName = control.ID.Replace("divf", "");

                            intSeq = intGroupSeq;
                        }



                        else if (!control.ID.StartsWith("val") && !control.ID.StartsWith("lnk") && !control.ID.StartsWith("up") && !control.ID.StartsWith("req") && !control.ID.StartsWith("pnl") && !control.ID.StartsWith("lbl"))
                        {
                            // For the remaining IDs, the whole ID is used as the field name.
                            intDivSeq++;

                            strFieldName = control.ID;

                            intSeq = intDivSeq;
                        }

                        // IDs that matched none of the branches leave the name empty and need no
                        // lookup. A surface without a positive id is also skipped.
                        if (intRecId > 0 && strFieldName != string.Empty)
                        {
                            ArrayList arrSurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", intRecId + "," + strFieldName, "", "pal_");

                            // Only the first matching row takes the sequence, because the loop
                            // breaks after one iteration.
                            foreach (oSurfaceField oSurfaceFieldL in arrSurfaceFields)
                            {
                                oSurfaceFieldL.sequence = intSeq;
                                arrFieldsToSave.Add(oSurfaceFieldL);
                                break;
                            }

                        }
                    }
                }

                // All changes go in one batch update. The success message and panel refresh appear
                // only when the update reports true, and nothing is shown otherwise.
                if (arrFieldsToSave.Count > 0)
                {
                    if (xData.UpdateTypedCollection("recId", typeof(oSurfaceField), arrFieldsToSave, "pal_"))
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
            SaveFieldPositions();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Saves the editor's data and ignores the result. The page and modal stay as they are.
    /// </summary>
    protected void btnSaveField_Click(object sender, EventArgs e)
    {
        try
        {
            surfaceField.SaveControlData();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Saves the editor's data and, only when that succeeds, reloads the form in form mode. It
    /// stores the item id in Session["Inline"] and a parcel with the current surface context in
    /// Session["SurfaceControlParcel"]. A child surface also passes its child-parent ids and its
    /// app name in Session["childAppName"].
    /// </summary>
    protected void btnCloseField_Click(object sender, EventArgs e)
    {
        try
        {
            if (surfaceField.SaveControlData())
            {
                oSurfaceControlParcel oSurfaceControlParcelL = new oSurfaceControlParcel();

                Session["Inline"] = SurfaceAppItemId;

                if (IsChildSurface)
                {
                    oSurfaceControlParcelL.SurfaceApp = this.SurfaceApp;
                    oSurfaceControlParcelL.SurfaceAppItem = this.SurfaceAppItem;
                    oSurfaceControlParcelL.ParentSurfaceId = this.ParentSurfaceId;
                    oSurfaceControlParcelL.ParentSurfaceItemId = this.ParentSurfaceItemId;
                    oSurfaceControlParcelL.ChildParentSurfaceId = this.ChildParentSurfaceId;
                    oSurfaceControlParcelL.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                    oSurfaceControlParcelL.IsChildSurface = this.IsChildSurface;
                    oSurfaceControlParcelL.IsClone = this.IsClone;

                    Session["SurfaceControlParcel"] = oSurfaceControlParcelL;
                    Session["childAppName"] = this.SurfaceApp.name;

                    // Splitting on '?' drops the current query string. For example,
                    // "page.aspx?id=3" becomes "page.aspx?mode=form".
                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                }

                else
                {
                    oSurfaceControlParcelL.SurfaceApp = this.SurfaceApp;
                    oSurfaceControlParcelL.SurfaceAppItem = this.SurfaceAppItem;
                    oSurfaceControlParcelL.ParentSurfaceId = this.ParentSurfaceId;
                    oSurfaceControlParcelL.ParentSurfaceItemId = this.ParentSurfaceItemId;
                    oSurfaceControlParcelL.IsChildSurface = this.IsChildSurface;
                    oSurfaceControlParcelL.IsClone = this.IsClone;

                    Session["SurfaceControlParcel"] = oSurfaceControlParcelL;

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
            // The script opens the picklist modal with jQuery on the next client render.
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myPicklistModal", "$('#modLoookups').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Opens the grid options modal for the current surface. Session["surface"] is set before the
    /// grids control reloads, and nothing happens when SurfaceApp is null.
    /// </summary>
    protected void btnGrid_Click(object sender, EventArgs e)
    {
        try
        {
            if(this.SurfaceApp != null)
            {
                Session["surface"] = this.SurfaceApp;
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
    /// Opens the field editor for a brand-new field. The editor is reset with a blank oSurfaceField
    /// and true as the first argument, and the update panel is refreshed before the modal script is
    /// registered. A null SurfaceApp redirects home.
    /// </summary>
    protected void btnNewField_Click(object sender, EventArgs e)
    {
        oSurface oSurfaceL = new oSurface();

        try
        {
            if (this.SurfaceApp != null)
            {
                Session["surface"] = this.SurfaceApp;

                surfaceField.ReloadControl(true, new oSurfaceField(), false);
                upSurfaceField.Update();

                // The modal id is "modField" followed by the surface name. For example, a surface
                // named "Exams" opens "#modFieldExams".
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myNewField", "$('#modField" + this.SurfaceApp.name + "').modal();", true);
            }
            else
                Response.Redirect("/home", false);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Opens the editor for a new field inside a group. The sender's ID minus "lnkInAd" gives the
    /// group's field name. If a group row is found, the new field becomes a text field whose
    /// parentId is the group's record id. If none is found, the editor still opens with only
    /// surfaceId set. Only a sender whose exact type is LinkButton is handled.
    /// </summary>
    protected void btnNewGroupField_Click(object sender, EventArgs e)
    {
        oSurfaceField oSurfaceFieldL = new oSurfaceField();
        ArrayList arrSurfaces = new ArrayList();

        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                if (this.SurfaceApp != null)
                {
                    string strFieldName = ((LinkButton)sender).ID.Replace("lnkInAd", "");

                    int intRecId = this.SurfaceApp.recId;

                    oSurfaceFieldL.surfaceId = intRecId;

                    if (intRecId > 0 && strFieldName != string.Empty)
                    {
                        ArrayList arrSurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", intRecId + "," + strFieldName, "", "pal_");

                        foreach (oSurfaceField groupField in arrSurfaceFields)
                        {
                            oSurfaceFieldL.surfaceFieldTypeId = (int)pNums.FieldType.Text;
                            oSurfaceFieldL.parentId = groupField.recId;
                            break;
                        }

                        Session["surface"] = this.SurfaceApp;

                        surfaceField.ReloadControl(true, oSurfaceFieldL, false);
                        upSurfaceField.Update();

                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myEditField", "$('#modField" + this.SurfaceApp.name + "').modal();", true);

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
    /// <summary>
    /// Opens the editor on an existing field found from the sender's ID minus "lnkInEd". The first
    /// matching row is used, or a blank field when none matches. False as the first argument marks
    /// this as an edit, not a new field.
    /// </summary>
    protected void lnkEditField_Click(object sender, EventArgs e)
    {
        oSurfaceField oSurfaceFieldL = new oSurfaceField();
        ArrayList arrSurfaces = new ArrayList();

        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                if (this.SurfaceApp != null)
                {
                    string strFieldName = ((LinkButton)sender).ID.Replace("lnkInEd", "");

                    int intRecId = this.SurfaceApp.recId;


                    if (intRecId > 0 && strFieldName != string.Empty)
                    {
                        ArrayList arrSurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", intRecId + "," + strFieldName, "", "pal_");

                        foreach (oSurfaceField foundField in arrSurfaceFields)
                        {
                            oSurfaceFieldL = foundField;
                            break;
                        }

                        Session["surface"] = this.SurfaceApp;

                        surfaceField.ReloadControl(false, oSurfaceFieldL, false);
                        upSurfaceField.Update();

                        // The ":first" selector opens only the first element whose id matches this
                        // modal.
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myEditField", "$('#modField" + this.SurfaceApp.name + ":first').modal();", true);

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
    /// <summary>
    /// Deletes a field found from the sender's ID minus "lnkInDel". On a successful delete, it
    /// rebuilds the form and then redirects to form mode with the same Session parcel as the
    /// close-field handler. When the delete returns false, nothing further happens.
    /// </summary>
    protected void lnkRemoveField_Click(object sender, EventArgs e)
    {
        ArrayList arrSurfaces = new ArrayList();

        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                string strFieldName = ((LinkButton)sender).ID.Replace("lnkInDel", "");

                int intRecId = this.SurfaceApp.recId;

                if (intRecId > 0 && strFieldName != string.Empty)
                {
                    ArrayList arrSurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", intRecId + "," + strFieldName, "", "pal_");

                    foreach (oSurfaceField oSurfaceFieldL in arrSurfaceFields)
                    {
                        if (xData.DeleteTyped("recId", oSurfaceFieldL.recId.ToString(), typeof(oSurfaceField), "pal_"))
                        {
                            // The form is rebuilt from the surface definition before the redirect
                            // is issued.
                            BuildControl(this.SurfaceApp);

                            oSurfaceControlParcel oSurfaceControlParcelL = new oSurfaceControlParcel();

                            Session["Inline"] = SurfaceAppItemId;

                            if (IsChildSurface)
                            {
                                oSurfaceControlParcelL.SurfaceApp = this.SurfaceApp;
                                oSurfaceControlParcelL.SurfaceAppItem = this.SurfaceAppItem;
                                oSurfaceControlParcelL.ParentSurfaceId = this.ParentSurfaceId;
                                oSurfaceControlParcelL.ParentSurfaceItemId = this.ParentSurfaceItemId;
                                oSurfaceControlParcelL.ChildParentSurfaceId = this.ChildParentSurfaceId;
                                oSurfaceControlParcelL.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                                oSurfaceControlParcelL.IsChildSurface = this.IsChildSurface;
                                oSurfaceControlParcelL.IsClone = this.IsClone;

                                Session["SurfaceControlParcel"] = oSurfaceControlParcelL;
                                Session["childAppName"] = this.SurfaceApp.name;

                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                            }

                            else
                            {
                                oSurfaceControlParcelL.SurfaceApp = this.SurfaceApp;
                                oSurfaceControlParcelL.SurfaceAppItem = this.SurfaceAppItem;
                                oSurfaceControlParcelL.ParentSurfaceId = this.ParentSurfaceId;
                                oSurfaceControlParcelL.ParentSurfaceItemId = this.ParentSurfaceItemId;
                                oSurfaceControlParcelL.IsChildSurface = this.IsChildSurface;
                                oSurfaceControlParcelL.IsClone = this.IsClone;

                                Session["SurfaceControlParcel"] = oSurfaceControlParcelL;

                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                            }
                        }

                        // Only the first matching row is processed, whether or not its delete
                        // succeeded.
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
    protected void btnClosePicklist_Click(object sender, EventArgs e)
    {
        try
        {
            // Resets the field editor with a blank field and true as the third argument, then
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
    /// <summary>
    /// Closes the lookup categories modal. Like the picklist close handler it resets the field
    /// editor, and it also reloads the lookups control.
    /// </summary>
    protected void btnCloseCategory_Click(object sender, EventArgs e)
    {
        try
        {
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
    /// When nothing is stored, a new empty dictionary is returned but not saved. Changes to it
    /// persist only if it is assigned back through the setter.
    /// </summary>
    public Dictionary<String, decimal> SurfaceGridTotals
    {
        get { if (ViewState["totalsDictionary"] == null) { return new Dictionary<string, decimal>(); } else { return (Dictionary<String, decimal>)ViewState["totalsDictionary"]; } }
        set { ViewState["totalsDictionary"] = value; }
    }
    public Dictionary<String, decimal> SurfaceGridAverages
    {
        get { if (ViewState["averagesDictionary"] == null) { return new Dictionary<string, decimal>(); } else { return (Dictionary<String, decimal>)ViewState["averagesDictionary"]; } }
        set { ViewState["averagesDictionary"] = value; }
    }

    /// <summary>
    /// With no cached value, grid options are queried by surface id each time. The last row
    /// returned wins, and a new empty object is returned when there are none; the result is not
    /// written to ViewState. SurfaceApp must be non-null on that path.
    /// </summary>
    public oSurfaceGridOptions MainGridOptions
    {
        get
        {
            if (ViewState["mainGridOptions"] == null)
            {
                oSurfaceGridOptions oSurfaceGridOptionsL = new oSurfaceGridOptions();

                foreach (oSurfaceGridOptions oSurfaceGridOptionsData in xData.GetTypedByCriteriaSpecific("redId", typeof(oSurfaceGridOptions), "surfaceId", SurfaceApp.recId.ToString(), "", "pal_"))
                    oSurfaceGridOptionsL = oSurfaceGridOptionsData;

                return oSurfaceGridOptionsL;
            }
            else
                return (oSurfaceGridOptions)ViewState["mainGridOptions"];
        }
        set { ViewState["mainGridOptions"] = value; }
    }
    /// <summary>
    /// This property is read-only. While ViewState["mainSurface"] is empty, each read queries the
    /// surface record by its recId.
    /// </summary>
    public ArrayList MainSurface
    {
        get { if (ViewState["mainSurface"] == null) { return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", SurfaceApp.recId.ToString(), "", "pal_"); } else { return (ArrayList)ViewState["mainSurface"]; } }
    }
    /// <summary>
    /// When nothing is cached, this returns the current surface's active fields ordered by
    /// sequence, as a DataTable built fresh on every read.
    /// </summary>
    public DataTable MainFieldTable
    {
        get { if (ViewState["mainFieldTable"] == null) { return xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", SurfaceApp.recId.ToString() + ",1", "sequence", "pal_"); } else { return (DataTable)ViewState["mainFieldTable"]; } }
        set { ViewState["mainFieldTable"] = value; }
    }
    /// <summary>
    /// Same query as MainFieldTable, but keyed on ParentSurfaceId, so it returns the parent
    /// surface's active fields.
    /// </summary>
    public DataTable ChildFieldTable
    {
        get { if (ViewState["childFieldTable"] == null) { return xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", ParentSurfaceId + ",1", "sequence", "pal_"); } else { return (DataTable)ViewState["childFieldTable"]; } }
        set { ViewState["childFieldTable"] = value; }
    }

    /// <summary>
    /// When nothing is cached, it finds the active lookup categories named "Suburbs" and loads each
    /// one's active lookups. If several categories match, the last one's table is returned; if none
    /// match, an empty DataTable is returned. The result is not cached.
    /// </summary>
    public DataTable SuburbTable
    {
        get
        {
            if (ViewState["suburbTable"] == null)
            {
                DataTable dtDS = new DataTable();

                foreach (oSurfaceLookupCategory suburbCategory in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory), "lookupCategory,isActive", "Suburbs,1", "", "pal_"))
                    dtDS = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookup), "categoryId,isActive", suburbCategory.recId + ",1", "", "pal_");
                return dtDS;
            }
            else
                return (DataTable)ViewState["suburbTable"];

        }
    }


    /// <summary>
    /// Reads go through handler.ReturnUser, while writes go straight to Session["user"].
    /// </summary>
    public oUser User
    {
        get { return handler.ReturnUser(); }
        set { Session["user"] = value; }
    }

    #endregion
}
