/*
 * Keeps the grid totals, averages, grid options, surface and field tables and the suburb lookup in
 * ViewState-backed properties, and loads them through xData when nothing is stored under their
 * key. The getters return the loaded value without storing it, so only the setters fill the cache.
 * The event handlers drive a note and attachment modal. btnfAddNotes_Click clears and opens the
 * modal and records which button opened it. radUploadNotes_FileUploaded creates the note on the
 * first upload and caches it in ViewState["newNote"], so later uploads attach to that same note
 * and btnSaveNote_Click updates it and clears the cache. Uploaded files go under
 * ~/upload/surface/{item id}/ and each one gets an oAttachment record.
 */
#region Using Directives
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Reflection;
using Telerik.Web.UI;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Configuration;
using framework_library;
using framework_business;
#endregion

public partial class controls_surface_custom_ExaminationAuthoringandModeration_view : ISurfaceBase
{
    #region Properties

    /// <summary>
    /// Returns the main grid's totals in a dictionary.
    /// </summary>
    public Dictionary<string, decimal> SurfaceGridTotals
    {
        // An empty dictionary is returned when nothing is stored, but it is not saved, so changes
        // to it are lost unless the caller assigns it back through the setter.
        get
        {
            if (ViewState["totalsDictionary"] == null)
                return new Dictionary<string, decimal>();
            else
                return (Dictionary<string, decimal>)ViewState["totalsDictionary"];
        }
        set
        {
            ViewState["totalsDictionary"] = value;
        }
    }

    /// <summary>
    /// Returns the main grid's averages in a dictionary.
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
        set
        {
            ViewState["averagesDictionary"] = value;
        }
    }

    /// <summary>
    /// Returns the main grid's Options, from the grid options table.
    /// </summary>
    public oSurfaceGridOptions MainGridOptions
    {
        get
        {
            if (ViewState["mainGridOptions"] == null)
            {
                oSurfaceGridOptions gridOptions = new oSurfaceGridOptions();

                // The loop keeps only the last matching row, so if two option rows exist for the
                // surface the later one returned wins; with none, a default oSurfaceGridOptions is
                // returned.
                foreach (oSurfaceGridOptions options in xData.GetTypedByCriteriaSpecific("redId", typeof(oSurfaceGridOptions), "surfaceId", SurfaceApp.recId.ToString(), "", "pal_", false))
                    gridOptions = options;

                return gridOptions;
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
    /// Returns the main (parent) surface.
    /// </summary>
    public ArrayList MainSurface
    {
        get
        {
            // This property has no setter here, so the ViewState branch is used only if the key is
            // filled elsewhere; otherwise every read queries by the surface recId.
            if (ViewState["mainSurface"] == null)
                return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", SurfaceApp.recId.ToString(), "", "pal_", false);
            else
                return (ArrayList)ViewState["mainSurface"];
        }
    }

    /// <summary>
    /// Returns the main (parent) field table.
    /// </summary>
    public DataTable MainFieldTable
    {
        get
        {
            if (ViewState["mainFieldTable"] == null)
            {
                // The criteria names and values pair up by comma position, so a surface recId of
                // 42 gives "42,1" for surfaceId = 42 and isActive = 1, with rows ordered by
                // sequence.
                return xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", this.SurfaceApp.recId.ToString() + ",1", "sequence", "pal_", false);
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
    /// Returns the selected child's (parent of detail) field table.
    /// </summary>
    public DataTable ChildFieldTable
    {
        get
        {
            if (ViewState["childFieldTable"] == null)
            {
                // Same query as MainFieldTable, but keyed on ParentSurfaceId instead of the
                // current surface.
                return xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", this.ParentSurfaceId + ",1", "sequence", "pal_", false);
            }
            else
                return (DataTable)ViewState["childFieldTable"];
        }
        set
        {
            ViewState["childFieldTable"] = value;
        }
    }

    /// <summary>
    /// Returns the Suburb look up table.
    /// </summary>
    public DataTable SuburbTable
    {
        get
        {
            if (ViewState["suburbTable"] == null)
            {
                DataTable dtSuburb = new DataTable();
                // Finds the active lookup category named "Suburbs" and loads its active lookups;
                // with several such categories the last one's table is returned.
                foreach (oSurfaceLookupCategory oSuburbCategory in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory), "lookupCategory,isActive", "Suburbs,1", "", "pal_", false))
                {
                    dtSuburb = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookup), "categoryId,isActive", oSuburbCategory.recId.ToString() + ",1", "", "pal_", false);
                }
                // With no matching category this is a new DataTable with no columns or rows.
                return dtSuburb;
            }
            else
                return (DataTable)ViewState["suburbTable"];
        }
    }

    /// <summary>
    /// Gets or sets the active user stored in session.
    /// </summary>
    public oUser User
    {
        // Reads through handler.ReturnUser while the setter writes Session["user"] directly, which
        // is the same key the handlers below read.
        get
        {
            return handler.ReturnUser();
        }
        set
        {
            Session["user"] = value;
        }
    }

    private bool IsFromView
    {
        get
        {
            // A missing or empty value counts as false; a stored bool round-trips through ToString
            // as "True" or "False", which bool.Parse accepts.
            if (ViewState["isFromView"] == null || ViewState["isFromView"].ToString() == string.Empty)
                return false;
            else
                return bool.Parse(ViewState["isFromView"].ToString());
        }
        set
        {
            ViewState["isFromView"] = value;
        }
    }

    #endregion

    #region Events

    protected void btnfAddNotes_Click(object sender, EventArgs e)
    {
        // Clears any custom note type and empties the editor so the modal opens blank each time.
        lblNoteTypeCustom.Text = string.Empty;
        divNoteCustom.Visible = false;

        radNewNote.Content = "";

        // The cast assumes the sender is a LinkButton; any other control type throws
        // InvalidCastException here.
        LinkButton lbOpenTrigger = (LinkButton)sender;
        string lbOpenID = lbOpenTrigger.ID;

        // The button's ID is stored as the note's fieldName, tying the note to the field whose
        // button opened the modal.
        hfFieldNameNote.Value = lbOpenID;

        // Both modal containers are scrolled to the top before the note modal, whose id ends in
        // SurfaceApp.name, is opened.
        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myfNoteModalScroll", " $(\"#modChildApp\").scrollTop(0);", true);
        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myfNoteModalScrollSub", " $(\"#modChildAppSub\").scrollTop(0);", true);
        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myfNoteModal", "$('#modAddNote" + SurfaceApp.name + "').modal();", true);

        // Refreshes the update panel so the cleared editor and hidden field reach the client
        // within the partial postback.
        upAddNote.Update();


    }

    protected void radUpload_FileUploaded(object sender, FileUploadedEventArgs e)
    {
        oAttachment attachment = new oAttachment();

        try
        {
            oUser activeUser = new oUser();

            // Without a user in session the upload is stopped and an alert is shown; no file is
            // written.
            if (utils.verifySession("user"))
                activeUser = (oUser)Session["user"];
            else
            {
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "userAlert", "alert('No user login detected. Operation aborted.');", true);
                return;
            }

            // With no positive item id the handler writes no file and saves no record.
            if (SurfaceAppItemId > 0)
            {
                int recId = SurfaceAppItemId;

                attachment.entityId = recId;
                attachment.fieldName = hfFieldNameFile.Value;
                // Module 10 marks the attachment as belonging to a surface item, in contrast with
                // 17 used for notes below.
                attachment.moduleId = 10; //Surface
                attachment.isActive = true;

                // Content type "image/png" gives 1 (image); "application/pdf" gives 2 (file).
                attachment.typeId = e.File.ContentType.StartsWith("image") ? 1 : 2; //Check if file uploaded is an image or a general file attachment.

                string folderName = "surface/";
                folderName += recId.ToString();
                attachment.folderName = folderName;
                
                int userId = activeUser.recId;

                // Selects update stamps or save stamps by whether recId is positive; the matching
                // branch below picks UpdateTyped or SaveTyped the same way.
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

                // For "report.final.pdf" on item 42 the display is "report.final" and the stored
                // name is "42_" plus nine random characters plus ".pdf". A name with no dot makes
                // LastIndexOf return -1, Remove then throws, and the catch block handles it.
                attachment.display = e.File.FileName.Remove(e.File.FileName.LastIndexOf("."));
                attachment.fileName = attachment.entityId + "_" + utils.RandomString(9, true) + e.File.FileName.Substring(e.File.FileName.LastIndexOf("."));

                // Each item has four folders: image, thumb, temp and file; all are passed to
                // validateFolder before any write.
                string folderPath = Server.MapPath("~/upload/" + attachment.folderName + "/image/");
                string folderPathThumb = Server.MapPath("~/upload/" + attachment.folderName + "/thumb/");
                string tempPath = Server.MapPath("~/upload/" + attachment.folderName + "/temp/");
                string filePath = Server.MapPath("~/upload/" + attachment.folderName + "/file/");

                utils.validateFolder(folderPath);
                utils.validateFolder(folderPathThumb);
                utils.validateFolder(tempPath);
                utils.validateFolder(filePath);

                // The base web address is stored with the record.
                attachment.sourcePath = ConfigurationManager.AppSettings["WebAddy"];

                if (attachment.typeId == 1)
                {
                    // Images land in temp first; the 383 by 264 thumbnail and the 400 copy are
                    // both produced from that temp file.
                    e.File.SaveAs(tempPath + attachment.fileName);

                    utils.ResizeCropImagePrecise(tempPath + attachment.fileName, folderPathThumb, attachment.fileName, 383, 264, false);
                    utils.ResizeImage(tempPath + attachment.fileName, folderPath, attachment.fileName, 400, true, true);


                }
                else
                {
                    // Non-image files are stored once, unchanged, in the file folder.
                    e.File.SaveAs(filePath + attachment.fileName);
                }

                if (attachment.recId > 0)
                {
                    xData.UpdateTyped("recId", attachment.recId.ToString(), typeof(oAttachment), attachment, "pal_", false);
                    utils.disposeSession("Attachment");
                }
                else
                {
                    // The id returned by SaveTyped is written back onto the attachment.
                    attachment.recId = xData.SaveTyped("recId", typeof(oAttachment), attachment, "pal_", false);
                }
            }
        }
        catch (Exception ex)
        {
            // The error is logged with Session["attachment"] as context; passing false to Redirect
            // lets the request finish instead of aborting the thread.
            exception.HandleException("Attachments:", MethodInfo.GetCurrentMethod().Name, ex, Session["attachment"], true);
            Response.Redirect("/error", false);
        }

    }

    protected void btnCloseFileModal_Click(object sender, EventArgs e)
    {
        if (SurfaceAppItemId != 0)
        {

            // Rebinds the attachment list for the current item, passing whether the view panel is
            // shown.
            BindSurfaceAttachments(SurfaceAppItemId, pnlSurfaceView.Visible);

            // Client script posts back the view panel so it displays the newly uploaded files.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "forceFileRefresh", "forcePostBack('" + pnlSurfaceView.ClientID + "');", true);
        }
    }

    protected void radUploadNotes_FileUploaded(object sender, FileUploadedEventArgs e)
    {
        oAttachment attachment = new oAttachment();

        try
        {
            oUser activeUser = new oUser();

            if (utils.verifySession("user"))
                activeUser = (oUser)Session["user"];
            else
            {
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "userAlert", "alert('No user login detected. Operation aborted.');", true);
                return;
            }

            oNote note = new oNote();

            // The first upload in a note session creates the note from the editor contents and
            // caches it, so several files in one session share one note.
            if (ViewState["newNote"] == null)
            {
                if (SurfaceAppItemId > 0)
                {

                    int recId = SurfaceAppItemId;
                    note.caption = radNewNote.Content;
                    note.dateSaved = DateTime.Now;
                    note.entityId = recId;
                    note.fieldName = hfFieldNameNote.Value;
                    note.isActive = true;
                    note.moduleId = 10;
                    note.title = activeUser.name + " (" + utils.fixDate(DateTime.Now) + ")";
                    note.typeId = 1;
                    note.userIdSaved = activeUser.recId;

                    // The custom note value is the selected item's text, and is set only when
                    // something is selected.
                    if (ddNoteCustom.SelectedItem != null)
                        note.customValue = ddNoteCustom.SelectedItem.Text;


                    // The saved recId is needed before caching, as attachments link to it through
                    // entityId.
                    note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_", false);

                    ViewState["newNote"] = note;
                }
            }
            else
                note = (oNote)ViewState["newNote"];


            attachment.entityId = note.recId;
            attachment.fieldName = hfFieldNameNote.Value;
            // Module 17 ties this attachment to the note record instead of directly to the surface
            // item.
            attachment.moduleId = 17; //Note
            attachment.isActive = true;

            attachment.typeId = e.File.ContentType.StartsWith("image") ? 1 : 2; //Check if file uploaded is an image or a general file attachment.

            string folderName = "surface/";
            // Files still go in the surface item's folder, keyed by SurfaceAppItem.recId, not by
            // the note id.
            folderName += SurfaceAppItem.recId.ToString();
            attachment.folderName = folderName;
            
            int userId = activeUser.recId;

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

            string folderPath = Server.MapPath("~/upload/" + attachment.folderName + "/image/");
            string folderPathThumb = Server.MapPath("~/upload/" + attachment.folderName + "/thumb/");
            string tempPath = Server.MapPath("~/upload/" + attachment.folderName + "/temp/");
            string filePath = Server.MapPath("~/upload/" + attachment.folderName + "/file/");

            utils.validateFolder(folderPath);
            utils.validateFolder(folderPathThumb);
            utils.validateFolder(tempPath);
            utils.validateFolder(filePath);

            attachment.sourcePath = ConfigurationManager.AppSettings["WebAddy"];

            // Unlike the item upload, the resized copy is made first and the thumbnail is cropped
            // from that resized image rather than from the temp file.
            if (attachment.typeId == 1)
            {
                e.File.SaveAs(tempPath + attachment.fileName);
                utils.ResizeImage(tempPath + attachment.fileName, folderPath, attachment.fileName, 400, true);
                utils.ResizeCropImagePrecise(folderPath + attachment.fileName, folderPathThumb, attachment.fileName, 383, 264, false);
            }
            else
            {
                e.File.SaveAs(filePath + attachment.fileName);
            }

            if (attachment.recId > 0)
            {
                xData.UpdateTyped("recId", attachment.recId.ToString(), typeof(oAttachment), attachment, "pal_", false);
                utils.disposeSession("Attachment");
            }
            else
            {
                attachment.recId = xData.SaveTyped("recId", typeof(oAttachment), attachment, "pal_", false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["attachment"], true);
            Response.Redirect("/error", false);
        }

    }

    protected void btnCancelNote_Click(object sender, EventArgs e)
    {
        if (SurfaceAppItemId != 0)
        {
            // Rebinds the notes list for the current item.
            BindSurfaceNotes(SurfaceAppItemId, true);
        }
    }

    protected void btnSaveNote_Click(object sender, EventArgs e)
    {
        try
        {
            oUser activeUser = new oUser();

            if (utils.verifySession("user"))
                activeUser = (oUser)Session["user"];
            else
            {
                // Without a session user this handler redirects home instead of showing an alert.
                Response.Redirect("/home", false);
                return;
            }

            // With no note cached, a new note is saved from the editor text; if an upload already
            // created it, only its caption is updated.
            if (ViewState["newNote"] == null)
            {
                if (SurfaceAppItemId > 0)
                {
                    int recId = SurfaceAppItemId;

                    oNote note = new oNote();
                    note.caption = radNewNote.Content;
                    note.dateSaved = DateTime.Now;
                    note.entityId = recId;
                    note.isActive = true;
                    note.moduleId = 10;
                    note.title = activeUser.name + " (" + utils.fixDate(DateTime.Now) + ")";
                    note.fieldName = hfFieldNameNote.Value;
                    note.typeId = 1;
                    note.userIdSaved = activeUser.recId;

                    note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_", false);
                }
            }
            else
            {
                oNote note = (oNote)ViewState["newNote"];
                note.caption = radNewNote.Content;
                xData.UpdateTyped("recId", note.recId.ToString(), typeof(oNote), note, "pal_", false);
                // Clearing the cache ensures the next note or upload starts a new note instead of
                // editing this one.
                ViewState["newNote"] = null;
            }


            // Rebinds notes and forces a client postback of the view panel so the saved note
            // appears.
            BindSurfaceNotes(SurfaceAppItemId, true);
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "forceFileRefresh", "forcePostBack('" + pnlSurfaceView.ClientID + "');", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("Attachments:", MethodInfo.GetCurrentMethod().Name, ex, Session["attachment"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion

}
