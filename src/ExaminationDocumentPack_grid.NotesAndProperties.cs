/*
 * Keeps a surface grid control's state in ViewState and saves user notes and their uploaded
 * attachments through xData. Most property getters return the ViewState entry when present;
 * otherwise they query xData each time and do not store the result. The upload handler and the
 * save button share ViewState["newNote"]. The first uploaded file creates the note and stores it
 * there, so later files attach to that same note. Saving then writes the final caption and clears
 * the key; if nothing was uploaded, it creates a fresh note instead. Both handlers stop early when
 * no user is in session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
using Telerik.Web.UI;
using framework_library;
using framework_business;

public partial class controls_surface_custom_ExaminationDocumentPack_grid : ISurfaceBase
{
    #region properties
    /// <summary>Dictionary to save gridview totals for footer bind</summary>
    public Dictionary<String, decimal> SurfaceGridTotals
    {
        get
        {
            // When nothing is stored, a new empty dictionary is returned without being saved, so
            // entries added to it are lost unless the dictionary is assigned back through the
            // setter.
            if (ViewState["totalsDictionary"] == null)
                return new Dictionary<String, decimal>();
            else
                return (Dictionary<String, decimal>)ViewState["totalsDictionary"];
        }
        set
        {
            // Stored in ViewState so the totals survive the postback until the footer is bound.
            ViewState["totalsDictionary"] = value;
        }
    }

    /// <summary>Dictionary to save gridview averages for footer bind</summary>
    public Dictionary<String, decimal> SurfaceGridAverages
    {
        get
        {
            // Same fallback as the totals: an empty, unsaved dictionary when the key is missing.
            if (ViewState["averagesDictionary"] == null)
                return new Dictionary<String, decimal>();
            else
                return (Dictionary<String, decimal>)ViewState["averagesDictionary"];
        }
        set
        {
            ViewState["averagesDictionary"] = value;
        }
    }

    /// <summary>Grid options of the main surface</summary>
    public oSurfaceGridOptions MainGridOptions
    {
        get
        {

            // The queried result is not written back here, so every read before the setter is used
            // runs the query again.
            if (ViewState["mainGridOptions"] == null)
            {
                oSurfaceGridOptions oSurfaceGridOptions = new oSurfaceGridOptions();

                // Each match overwrites the variable, so the last returned item wins; with no
                // match the default-constructed options object is returned.
                foreach (oSurfaceGridOptions oItem in xData.GetTypedByCriteriaSpecific("redId", typeof(oSurfaceGridOptions), "surfaceId", SurfaceApp.recId.ToString(), "", "pal_", false))
                    oSurfaceGridOptions = oItem;
            

                return oSurfaceGridOptions;
            }
            else
                return (oSurfaceGridOptions)ViewState["mainGridOptions"];

        }
        set
        {
            ViewState["mainGridOptions"] = value;
        }
    }
    /// <summary>ArrayList of the main surface</summary>
    public ArrayList MainSurface
    {
        get
        {
            // There is no setter, so unless the key is filled elsewhere this query runs on every
            // read.
            if (ViewState["mainSurface"] == null)
                return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", SurfaceApp.recId.ToString(), "", "pal_", false);
            else
                return (ArrayList)ViewState["mainSurface"];
        }
    }

    /// <summary>DataTable of the Fields for the Main Surface</summary>
    public DataTable MainFieldTable
    {
        get
        {
            // Filter fields and values are comma-joined pairs, here surfaceId = the app's recId
            // and isActive = 1, ordered by surfaceId.
            if (ViewState["mainFieldTable"] == null)
                return xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", SurfaceApp.recId.ToString() + ",1", "surfaceId", "pal_", false);
            else
                return (DataTable)ViewState["mainFieldTable"];
        }
        set
        {
            ViewState["mainFieldTable"] = value;
        }
    }

    /// <summary>DataTable of the Fields for the Child Surface</summary>
    public DataTable ChildFieldTable
    {
        get
        {
            // Same lookup as the main table, but keyed on ParentSurfaceId and ordered by sequence.
            if (ViewState["childFieldTable"] == null)
                return xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", ParentSurfaceId + ",1", "sequence", "pal_", false);
            else
                return (DataTable)ViewState["childFieldTable"];
        }
        set
        {
            ViewState["childFieldTable"] = value;
        }
    }

    /// <summary>DataTable of the suburb denotion table</summary>
    public DataTable SuburbTable
    {
        get
        {
            if (ViewState["suburbTable"] == null)
            {

                DataTable lookupValues = new DataTable();
                // Each active category named Suburbs replaces the table, so only the last
                // category's lookups are returned; with no category the result is an empty
                // DataTable with no columns.
                foreach (oSurfaceLookupCategory oCategory in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory), "lookupCategory,isActive", "Suburbs,1", "", "pal_", false))
                {

                    lookupValues = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookup), "categoryId,isActive", oCategory.recId.ToString() + ",1", "", "pal_", false);
                }

                return lookupValues;
            }
            else
                return (DataTable)ViewState["suburbTable"];
        }
    }

    /// <summary>Object model representing User</summary>
    public oUser User
    {
        get
        {
            // Reads go through handler.ReturnUser while writes go straight to Session["user"].
            return handler.ReturnUser();
        }
        set
        {
            Session["user"] = value;
        }
    }
    #endregion

    #region base events

    /// <summary>Upload Event</summary>
    /// <param name="sender">Object that raise the event.</param>
    /// <param name="e">Event parametres.</param>
    protected void radUploadNotes_FileUploaded(object sender, FileUploadedEventArgs e)
    {
        oAttachment oAttachment = new oAttachment();
        try
        {

            //validate page parameters            
            oUser oUser = new oUser();
            // Without a session user, the client gets an alert and the method returns before
            // anything is saved.
            if (utils.verifySession("user"))
                oUser = (oUser)Session["user"];
            else
            {
                ScriptManager.RegisterStartupScript(base.Page, Page.GetType(), "userAlert", "alert('No user login detected. Operation aborted.');", true);
                return;
            }

            oNote oNote = new oNote();
            // Only the first file of a batch creates the note; later uploads reuse the stored note
            // so all files hang off one recId.
            if (ViewState["newNote"] == null)
            {

                int entityId = SurfaceAppItemId;
                oNote = new oNote();
                oNote.caption = radNewNote.Content;

                oNote.dateSaved = DateTime.Now;

                oNote.entityId = entityId;
                oNote.fieldName = hfFieldNameNote.Value;
                oNote.isActive = true;
                oNote.moduleId = 10;
                // The title is the user's name followed by the formatted current date in brackets.
                oNote.title = oUser.name + " (" + utils.fixDate(DateTime.Now) + ")";
                oNote.typeId = (int)pNums.NoteType.UserGenerated;
                oNote.userIdSaved = oUser.recId;
                if (ddNoteCustom.SelectedItem != null)
                    oNote.customValue = ddNoteCustom.SelectedItem.Text;

                // SaveTyped returns the new key, which the attachment below needs as its entityId.
                oNote.recId = xData.SaveTyped("recId", typeof(oNote), oNote, "pal_", false);
                ViewState["newNote"] = oNote;
            }
            else
                oNote = (oNote)ViewState["newNote"];

            oAttachment.entityId = oNote.recId;
            oAttachment.fieldName = hfFieldNameNote.Value;
            oAttachment.moduleId = 17;
            oAttachment.isActive = true;
            // Content types beginning with "image" become type 1 and are resized; every other type
            // becomes 2 and is stored unchanged.
            oAttachment.typeId = e.File.ContentType.StartsWith("image") ? 1 : 2;
            string folderName = "surface/";
            folderName = folderName + SurfaceAppItem.recId.ToString();
            oAttachment.folderName = folderName;
            int userId = oUser.recId;

            // Chooses between update stamps and creation stamps by whether the attachment already
            // has a key.
            if (oAttachment.recId > 0)
            {
                oAttachment.userIdUpdated = userId;
                oAttachment.dateUpdated = DateTime.Now;
            }

            else
            {
                oAttachment.userIdSaved = userId;
                oAttachment.dateSaved = DateTime.Now;
            }


            // The display name is the file name minus its last extension, e.g. "scan.v2.pdf" gives
            // "scan.v2"; a name with no dot makes LastIndexOf return -1, Remove throws, and the
            // catch below handles it.
            oAttachment.display = e.File.FileName.Remove(e.File.FileName.LastIndexOf("."));
            // Builds a unique stored name, e.g. note 42 and "scan.pdf" give "42_" plus nine random
            // characters plus ".pdf".
            oAttachment.fileName = oAttachment.entityId + "_" + utils.RandomString(9, true) + e.File.FileName.Substring(e.File.FileName.LastIndexOf("."));
            // All four subfolders sit under ~/upload/surface/{item recId}/ and are checked by
            // validateFolder before any file is written.
            string folder = Server.MapPath("~/upload/" + oAttachment.folderName + "/image/");
            string thumbFolder = Server.MapPath("~/upload/" + oAttachment.folderName + "/thumb/");
            string tempFolder = Server.MapPath("~/upload/" + oAttachment.folderName + "/temp/");
            string fileFolder = Server.MapPath("~/upload/" + oAttachment.folderName + "/file/");
            utils.validateFolder(folder);
            utils.validateFolder(thumbFolder);
            utils.validateFolder(tempFolder);
            utils.validateFolder(fileFolder);

            oAttachment.sourcePath = ConfigurationManager.AppSettings["WebAddy"];

            if (oAttachment.typeId == 1)
            {
                // The original goes to temp first, is resized to 400 into the image folder, and
                // the 383x264 thumbnail is then cut from that resized copy, so the resize must run
                // before the crop.
                e.File.SaveAs(tempFolder + oAttachment.fileName);
                utils.ResizeImage(tempFolder + oAttachment.fileName, folder, oAttachment.fileName, 400, true);
                utils.ResizeCropImagePrecise(folder + oAttachment.fileName, thumbFolder, oAttachment.fileName, 383, 264, false);
            }
            else
            {
                // Non-image files are written once, unchanged, to the file folder.
                e.File.SaveAs(fileFolder + oAttachment.fileName);
            }




            // Updates and clears the "Attachment" session entry when a key exists; otherwise
            // inserts and keeps the new key.
            if (oAttachment.recId > 0)
            {
                xData.UpdateTyped("recId", oAttachment.recId.ToString(), typeof(oAttachment), oAttachment, "pal_", false);
                utils.disposeSession("Attachment");
            }
            else
            {
                oAttachment.recId = xData.SaveTyped("recId", typeof(oAttachment), oAttachment, "pal_", false);
            }


        }
        catch (Exception ex)
        {
            // Logs the error and redirects with endResponse false, so the response is not aborted
            // at this point.
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["attachment"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>Cancel Note Upload</summary>
    /// <param name="sender">Object that raise the event.</param>
    /// <param name="e">Event parametres.</param>
    protected void btnCancelNote_Click(object sender, EventArgs e)
    {
    }

    /// <summary>Save Note</summary>
    /// <param name="sender">Object that raise the event.</param>
    /// <param name="e">Event parametres.</param>
    protected void btnSaveNote_Click(object sender, EventArgs e)
    {
        try
        {

            //validate page parameters            
            oUser oUser = new oUser();
            if (utils.verifySession("user"))
                oUser = (oUser)Session["user"];
            else
            {
                // Without a session user, the browser is sent home and nothing is saved.
                Response.Redirect("/home", false);
                return;
            }

            // No upload happened in this round, so a new note is built from the editor content and
            // saved directly.
            if (ViewState["newNote"] == null)
            {

                int entityId = SurfaceAppItemId;
                oNote oNote = new oNote();
                oNote.caption = radNewNote.Content;
                oNote.dateSaved = DateTime.Now;
                oNote.entityId = entityId;
                oNote.isActive = true;
                oNote.moduleId = 10;
                oNote.title = oUser.name + " (" + utils.fixDate(DateTime.Now) + ")";
                oNote.fieldName = hfFieldNameNote.Value;
                oNote.typeId = (int)pNums.NoteType.UserGenerated;
                oNote.userIdSaved = oUser.recId;

                // This note is not put in ViewState, so a later upload starts a separate note.
                oNote.recId = xData.SaveTyped("recId", typeof(oNote), oNote, "pal_", false);
            }
            else
            {
                // The note created by the uploads gets the final editor text as its caption before
                // it is updated.
                oNote oNote = (oNote)ViewState["newNote"];
                oNote.caption = radNewNote.Content;
                xData.UpdateTyped("recId", oNote.recId.ToString(), typeof(oNote), oNote, "pal_", false);
                // Clearing the key makes the next upload or save begin a new note instead of
                // touching this one.
                ViewState["newNote"] = null;
            }

        }
        catch (Exception ex)
        {
            // Errors are logged under the "Attachments:" label and the user is redirected to the
            // error page.
            framework_library.exception.HandleException("Attachments:", MethodBase.GetCurrentMethod().Name, ex, Session["attachment"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion


}
