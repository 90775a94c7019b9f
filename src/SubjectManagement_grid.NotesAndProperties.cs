/*
 * Handles the notes panel of a surface item: saving a note's text, uploading files attached to
 * that note, and exposing per-page data such as grid totals, grid options and field tables. The
 * upload handler and the save button share one note through ViewState["newNote"]. The first upload
 * inserts the note so that attachments have a note id to point at, and a later save updates that
 * note's caption and clears the entry. A save with no prior upload inserts a fresh note instead.
 * Most properties return the ViewState copy when one exists and otherwise run a data query,
 * without writing the query result back to ViewState.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;
using Telerik.Web.UI;

public partial class controls_surface_custom_SubjectManagement_grid : ISurfaceBase
{
    /// <summary>
    /// Runs once for each uploaded file. It attaches the file to the note cached in ViewState,
    /// creating and saving that note first if none is cached yet.
    /// </summary>
    protected void radUploadNotes_FileUploaded(object sender, FileUploadedEventArgs e)
    {
        oAttachment attachment = new oAttachment();
        try
        {
            oUser user = new oUser();
            // Without a session user, a browser alert is queued and the method returns before any
            // note, file or attachment is written.
            if (utils.verifySession("user"))
                user = (oUser)Session["user"];
            else
            {
                System.Web.UI.ScriptManager.RegisterStartupScript(
                  this.Page, this.Page.GetType(), "userAlert",
                  "alert('No user login detected. Operation aborted.');", true);
                return;
            }

            oNote newNote = new oNote();
            // Only the first upload in a sequence creates the note. Later uploads reuse the cached
            // note, so several files share one note instead of each getting its own.
            if (ViewState["newNote"] == null)
            {
                newNote.caption = radNewNote.Content;
                newNote.dateSaved = DateTime.Now;

                newNote.entityId = SurfaceAppItemId;
                newNote.fieldName = hfFieldNameNote.Value;
                newNote.isActive = true;
                newNote.moduleId = 10; // Surface moduleId = 10
                newNote.title = user.name + " (" + utils.fixDate(DateTime.Now) + ")";
                newNote.typeId = 1;
                newNote.userIdSaved = user.recId;
                if (ddNoteCustom.SelectedItem != null)
                    newNote.customValue = ddNoteCustom.SelectedItem.Text;

                // The id returned by the insert becomes the attachment's entityId further down, so
                // the note must be saved before the attachment is built.
                newNote.recId = xData.SaveTyped(nameof(newNote.recId), typeof(oNote), newNote, "pal_", false);
                ViewState["newNote"] = newNote;
            }
            else
                newNote = (oNote)ViewState["newNote"];

            attachment.entityId = newNote.recId;
            attachment.fieldName = hfFieldNameNote.Value;
            attachment.moduleId = 17; // Note moduleId = 17
            attachment.isActive = true;
            // Content types starting with "image" get typeId 1 and go through the resize path.
            // Every other type gets 2 and is stored unchanged in the file folder.
            attachment.typeId = e.File.ContentType.StartsWith("image") ? 1 : 2;
            string folder = @"surface/";
            folder += this.SurfaceAppItem.recId.ToString();
            attachment.folderName = folder;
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
            // The display name is the file name without its extension, so "report.pdf" becomes
            // "report". A name with no '.' makes LastIndexOf return -1, Remove throws, and the
            // catch block redirects to /error.
            attachment.display = e.File.FileName.Remove(e.File.FileName.LastIndexOf('.'));
            // Builds the stored name from the note id, nine random characters and the original
            // extension. For note 42 and "photo.jpg" the result has the form "42_" plus nine
            // characters plus ".jpg", which keeps two uploads of the same file apart.
            attachment.fileName = attachment.entityId + "_" + utils.RandomString(9, true) + e.File.FileName.Substring(e.File.FileName.LastIndexOf('.'));
            // Files live under ~/upload/surface/{surface item id}/, with image, thumb, temp and
            // file subfolders.
            string imagePath = Server.MapPath("~/upload/" + attachment.folderName + "/image/");
            string imageThumbPath = Server.MapPath("~/upload/" + attachment.folderName + "/thumb/");
            string imageTempPath = Server.MapPath("~/upload/" + attachment.folderName + "/temp/");
            string filePath = Server.MapPath("~/upload/" + attachment.folderName + "/file/");

            // All four folders are checked before any SaveAs call, whichever path the file then
            // takes.
            utils.validateFolder(imagePath);
            utils.validateFolder(imageThumbPath);
            utils.validateFolder(imageTempPath);
            utils.validateFolder(filePath);

            attachment.sourcePath = System.Configuration.ConfigurationManager.AppSettings["WebAddy"];
            if (attachment.typeId == 1)
            {
                // The order of these three steps matters. The raw image lands in temp, a 400-sized
                // copy is written to image, and the thumbnail is cropped from that resized copy at
                // 383 by 264, so it depends on the second step having finished.
                e.File.SaveAs(imageTempPath + attachment.fileName);
                utils.ResizeImage(imageTempPath + attachment.fileName, imagePath, attachment.fileName, 400, true);
                utils.ResizeCropImagePrecise(imagePath + attachment.fileName, imageThumbPath, attachment.fileName, 383, 264, false);
            }
            else
                e.File.SaveAs(filePath + attachment.fileName);

            if (attachment.recId > 0)
            {
                xData.UpdateTyped(nameof(attachment.recId), attachment.recId.ToString(), typeof(oAttachment), attachment, "pal_", false);
                utils.disposeSession("Attachment");
            }
            else
            {
                attachment.recId = xData.SaveTyped(nameof(attachment.recId), typeof(oAttachment), attachment, "pal_", false);
            }
        }
        catch (Exception ex)
        {
            // The exception is logged together with whatever Session["attachment"] holds. The
            // redirect passes false, so the current response is not ended at this point.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["attachment"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnCancelNote_Click(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Saves the note text. If an upload already inserted the note, only its caption is updated;
    /// otherwise a new note row is inserted.
    /// </summary>
    protected void btnSaveNote_Click(object sender, EventArgs e)
    {
        try
        {
            oUser user = new oUser();
            // Unlike the upload handler, a missing session user sends the browser to /home instead
            // of showing an alert.
            if (utils.verifySession("user"))
                user = (oUser)Session["user"];
            else
            {
                Response.Redirect("/home", false);
                return;
            }
            // This insert path leaves customValue unset, while the upload path fills it from
            // ddNoteCustom.
            if(ViewState["newNote"] == null)
            {
                int entityId = SurfaceAppItemId;
                oNote newNote = new oNote();

                newNote.caption = radNewNote.Content;
                newNote.dateSaved = DateTime.Now;

                newNote.entityId = entityId;
                newNote.isActive = true;
                newNote.moduleId = 10; // Surface moduleId = 10
                newNote.title = user.name + " (" + utils.fixDate(DateTime.Now) + ")";
                newNote.fieldName = hfFieldNameNote.Value;
                newNote.typeId = 1;
                newNote.userIdSaved = user.recId;


                newNote.recId = xData.SaveTyped(nameof(newNote.recId), typeof(oNote), newNote, "pal_", false);
            }
            else
            {
                // Takes the note inserted by the upload handler, refreshes its caption from the
                // editor and clears ViewState, so the next note starts as a new insert.
                oNote savedNote = (oNote)ViewState["newNote"];
                savedNote.caption = radNewNote.Content;
                xData.UpdateTyped(nameof(savedNote.recId), savedNote.recId.ToString(), typeof(oNote), savedNote, "pal_", false);
                ViewState["newNote"] = null;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Attachments:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["attachment"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// When nothing is stored, each read returns a new empty dictionary. Changes made to that
    /// returned object are lost unless it is assigned back through the setter.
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
        set
        {
            ViewState["totalsDictionary"] = value;
        }
    }

    /// <summary>
    /// Same pattern as SurfaceGridTotals, stored under a separate ViewState key.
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

    public oSurfaceGridOptions MainGridOptions
    {
        get
        {
            if (ViewState["mainGridOptions"] == null)
            {
                oSurfaceGridOptions returnGridOptions = new oSurfaceGridOptions();
                // Walks every matching options row and keeps only the last one. If no row matches,
                // it falls back to a default-constructed options object.
                foreach (oSurfaceGridOptions gridOptions in xData.GetTypedByCriteriaSpecific("redId", typeof(oSurfaceGridOptions), "surfaceId"
                    , SurfaceApp.recId.ToString(), "", "pal_", false))
                    returnGridOptions = gridOptions;
                return returnGridOptions;
            }
            else
                return (oSurfaceGridOptions)ViewState["mainGridOptions"];
        }
        set
        {
            ViewState["mainGridOptions"] = value;
        }
    }

    public System.Collections.ArrayList MainSurface
    {
        get
        {
            if (ViewState["mainSurface"] == null)
            {
                // There is no setter here, so this query runs again on each read while ViewState
                // holds nothing.
                return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId"
                   , SurfaceApp.recId.ToString(), "", "pal_", false);
            }

            else
                return (System.Collections.ArrayList)ViewState["mainSurface"];
        }
    }

    public System.Data.DataTable MainFieldTable
    {
        get
        {
            if (ViewState["mainFieldTable"] == null)
            {
                // The criteria columns and values are matched by comma position. For surface 7 the
                // value string is "7,1", meaning surfaceId 7 and isActive 1, and rows are ordered
                // by surfaceId.
                return xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive"
                    , SurfaceApp.recId.ToString() + ",1", "surfaceId", "pal_", false);
            }
            else
                return (System.Data.DataTable)ViewState["mainFieldTable"];
        }
        set
        {
            ViewState["mainFieldTable"] = value;
        }
    }

    public System.Data.DataTable ChildFieldTable
    {
        get
        {
            if (ViewState["childFieldTable"] == null)
            {
                // Uses the same criteria pairing for ParentSurfaceId, but orders the fields by
                // sequence.
                return xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive"
                    , ParentSurfaceId + ",1", "sequence", "pal_", false);
            }
            else
                return (System.Data.DataTable)ViewState["childFieldTable"];
        }
        set 
        {
            ViewState["childFieldTable"] = value;
        }
    }

    public System.Data.DataTable SuburbTable
    {
        get
        {
            if(ViewState["suburbTable"] == null)
            {
                System.Data.DataTable suburbTable = new System.Data.DataTable();
                // If several active "Suburbs" categories exist, only the last category's lookups
                // are kept. If none exist, the result is an empty DataTable with no columns.
                foreach (oSurfaceLookupCategory suburbCategory in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory)
                    , "lookupCategory,isActive", "Suburbs,1", "", "pal_", false))
                    suburbTable = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookup)
                        , "categoryId,isActive", suburbCategory.recId.ToString() + ",1", "", "pal_", false);
                return suburbTable;
            }
            return (System.Data.DataTable)ViewState["suburbTable"];
        }
    }

    public oUser User
    {
        get
        {
            // The getter goes through handler.ReturnUser, while the setter writes Session["user"]
            // directly.
            return handler.ReturnUser();
        }
        set
        {
            Session["user"] = value;
        }
    }
}
