/*
 * Saves rich-text notes with uploaded files for a surface grid and exposes grid, field, suburb and
 * user data held in ViewState or Session. The upload handler creates one note on the first file
 * and caches it in ViewState["newNote"], so later files attach to that same note. The save button
 * then updates the cached note's caption and clears the cache, or inserts a new note if nothing
 * was uploaded. Property getters return the ViewState value when present and otherwise query
 * through xData with the "pal_" prefix, returning that result without writing it back to
 * ViewState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_grid : ISurfaceBase
{
    /// <summary>
    /// Runs once per uploaded file; a missing session user shows a browser alert and stops before
    /// anything is saved.
    /// </summary>
    protected void radUploadNotes_FileUploaded(object sender, Telerik.Web.UI.FileUploadedEventArgs e)
    {
        oNote newNote;
        oAttachment newAttachment = new oAttachment();

        try
        {
            oUser user = new oUser();

            if (utils.verifySession("user")) { user = ((oUser)(Session["user"])); }
            else { ScriptManager.RegisterStartupScript(Page, Page.GetType(), "userAlert", "alert('No user login detected. Operation aborted.');", true); return; }

            #region Attachment Postback

            // Only the first file creates the note; caching it here lets every later file reuse
            // the same note recId as its entityId.
            if (this.ViewState["newNote"] == null)
            {
                int surfaceEntityId = base.SurfaceAppItemId;
                newNote = new oNote();
                newNote.caption = radNewNote.Content;
                newNote.dateSaved = DateTime.Now;
                newNote.entityId = surfaceEntityId;
                newNote.fieldName = hfFieldNameNote.Value;//this is a hidden field that should be populated
                newNote.isActive = true;
                newNote.moduleId = 10;
                newNote.title = user.name + " (" + utils.fixDate(DateTime.Now) + ")";
                newNote.typeId = 1;
                newNote.userIdSaved = user.recId;
                if(ddNoteCustom.SelectedItem != null)
                {
                    newNote.customValue = ddNoteCustom.SelectedItem.Text;
                }
                // SaveTyped inserts the note and returns the new recId, which must be set before
                // caching because attachments link to it.
                newNote.recId = xData.SaveTyped("recId", typeof(oNote), newNote, "pal_");
                this.ViewState["newNote"] = newNote;
            }
            else
            {
                newNote = (oNote)this.ViewState["newNote"];
            }

            newAttachment.entityId = newNote.recId;
            newAttachment.fieldName = hfFieldNameNote.Value;
            newAttachment.moduleId = 17;
            newAttachment.isActive = true;
            // The MIME type picks the branch below: "image/png" gives type 1 (resized image), and
            // something like "application/pdf" gives type 2 (plain file).
            newAttachment.typeId = e.File.ContentType.StartsWith("image") ? 1 : 2;

            string folderName = "surface/";
            folderName += base.SurfaceAppItem.recId.ToString();

            newAttachment.folderName = folderName;

            int userId = user.recId;
            if (newAttachment.recId > 0)
            {
                newAttachment.userIdUpdated = userId;
                newAttachment.dateUpdated = DateTime.Now;
            }
            else
            {
                newAttachment.userIdSaved = (userId);
                newAttachment.dateSaved = DateTime.Now;
            }

            // With "report.v2.pdf", the last dot gives extension ".pdf" and display "report.v2".
            // With no dot, the extension is empty and the display is the whole name.
            int extensionIndex = e.File.FileName.LastIndexOf(".");
            string extension = extensionIndex >= 0 ? e.File.FileName.Substring(extensionIndex) : "";

            newAttachment.display = extensionIndex >= 0 ? e.File.FileName.Remove(extensionIndex) : e.File.FileName;

            // For entityId 57 this gives "57_", a random part from utils.RandomString, then
            // ".pdf", so files on the same note get distinct stored names.
            newAttachment.fileName = newAttachment.entityId
                    + "_"
                    + utils.RandomString(9, true)
                    + extension;

            // All four folders sit under ~/upload/surface/{SurfaceAppItem.recId}/, and each is
            // passed to utils.validateFolder before any SaveAs writes into one.
            string imagePath = Server.MapPath("~/upload/" + newAttachment.folderName + "/image/");
            string thumbPath = Server.MapPath("~/upload/" + newAttachment.folderName + "/thumb/");
            string tempPath = Server.MapPath("~/upload/" + newAttachment.folderName + "/temp/");
            string otherPath = Server.MapPath("~/upload/" + newAttachment.folderName + "/file/");

            utils.validateFolder(imagePath);
            utils.validateFolder(thumbPath);
            utils.validateFolder(tempPath);
            utils.validateFolder(otherPath);

            newAttachment.sourcePath = ConfigurationManager.AppSettings["WebAddy"];

            // The order matters: the original goes to temp, a copy resized at 400 goes to image,
            // and the 383x264 thumbnail is cropped from that resized image file, not from temp.
            if (newAttachment.typeId == 1)
            {
                e.File.SaveAs(tempPath + newAttachment.fileName);
                utils.ResizeImage(tempPath + newAttachment.fileName, imagePath, newAttachment.fileName, 400, true);
                utils.ResizeCropImagePrecise(imagePath + newAttachment.fileName, thumbPath, newAttachment.fileName, 383, 264, false);
            }
            else e.File.SaveAs(otherPath + newAttachment.fileName);

            // This branch chooses between updating an existing attachment row and inserting a new
            // one; an insert stores the returned recId on the object.
            if (newAttachment.recId > 0)
            {
                xData.UpdateTyped("recId", newAttachment.recId.ToString(), typeof(oAttachment), newAttachment, "pal_");
                utils.disposeSession("Attachment");
            }
            else
            {
                newAttachment.recId = xData.SaveTyped("recId", typeof(oAttachment), newAttachment, "pal_");
            }

            #endregion
        }
        catch (Exception ex)
        {
            // The error is logged with the method name, then the user is redirected with false, so
            // the request is not aborted at this point.
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["attachment"], true);
            Response.Redirect("/error", false);
        }
    }
    protected void btnCancelNote_Click(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Clicking save without a session user redirects home and saves nothing.
    /// </summary>
    protected void btnSaveNote_Click(object sender, EventArgs e)
    {
        try
        {
            oUser user = new oUser();

            if (utils.verifySession("user")) { user = ((oUser)(Session["user"])); }
            else { Response.Redirect(@"/home", false); return; }

            // No file was uploaded for this note, so the note is inserted here directly; the
            // ViewState cache stays empty.
            if (this.ViewState["newNote"] == null)
            {
                int surfaceEntityId = base.SurfaceAppItemId;
                oNote newNote = new oNote();
                newNote.caption = radNewNote.Content;
                newNote.dateSaved = DateTime.Now;
                newNote.entityId = surfaceEntityId;
                newNote.isActive = true;
                newNote.moduleId = 10;
                newNote.title = user.name + " (" + utils.fixDate(DateTime.Now) + ")";
                newNote.fieldName = hfFieldNameNote.Value;
                newNote.typeId = 1;
                newNote.userIdSaved = user.recId;
                newNote.recId = xData.SaveTyped("recId", typeof(oNote), newNote, "pal_");
            }
            else
            {
                // The note was already inserted by the upload handler, so only the caption is
                // refreshed from the editor. Clearing ViewState afterwards makes the next upload
                // start a new note.
                oNote newNote = (oNote)this.ViewState["newNote"];
                newNote.caption = radNewNote.Content;
                xData.UpdateTyped("recId", newNote.recId.ToString(), typeof(oNote), newNote, "pal_");
                this.ViewState["newNote"] = null;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Attachments:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["attachment"], true);
            Response.Redirect("/error", false);
        }
    }

    #region Properties

    /// <summary>
    /// When nothing is stored, a new empty dictionary is returned but not saved. Changes made to it
    /// are lost unless the dictionary is assigned back through the setter.
    /// </summary>
    public Dictionary<string, decimal> SurfaceGridTotals
    {
        get
        {
            if (this.ViewState["totalsDictionary"] == null)
                return new Dictionary<string, decimal>();
            else
                return (Dictionary<string, decimal>)this.ViewState["totalsDictionary"];
        }
        set
        {
            this.ViewState["totalsDictionary"] = value;
        }
    }
    /// <summary>
    /// Same pattern as SurfaceGridTotals, kept under its own key "averagesDictionary".
    /// </summary>
    public Dictionary<string, decimal> SurfaceGridAverages
    {
        get
        {
            if (this.ViewState["averagesDictionary"] == null)
                return new Dictionary<string, decimal>();
            else
                return (Dictionary<string, decimal>)this.ViewState["averagesDictionary"];
        }
        set
        {
            this.ViewState["averagesDictionary"] = value;
        }
    }

    /// <summary>
    /// If several rows match surfaceId, the loop keeps the last one. If none match, a default
    /// oSurfaceGridOptions is returned.
    /// </summary>
    public oSurfaceGridOptions MainGridOptions
    {
        get
        {
            if (this.ViewState["mainGridOptions"] == null)
            {
                oSurfaceGridOptions mainGridOptions = new oSurfaceGridOptions();
                foreach (oSurfaceGridOptions aItem in xData.GetTypedByCriteriaSpecific("redId", typeof(oSurfaceGridOptions), "surfaceId", "" + base.SurfaceApp.recId + "", "", "pal_"))
                {
                    mainGridOptions = aItem;
                }
                return mainGridOptions;
            }
            else
                return (oSurfaceGridOptions)this.ViewState["mainGridOptions"];
        }
        set { this.ViewState["mainGridOptions"] = value; }
    }
    /// <summary>
    /// Read-only. When ViewState has no value, the database is queried again on every access.
    /// </summary>
    public ArrayList MainSurface
    {
        get
        {
            if (this.ViewState["mainSurface"] == null)
                return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", "" + base.SurfaceApp.recId + "", "", "pal_");
            else
                return (ArrayList)this.ViewState["mainSurface"];
        }
    }

    /// <summary>
    /// The criteria pair up by position: "surfaceId,isActive" with "{id},1" selects active fields
    /// of this surface, ordered by surfaceId.
    /// </summary>
    public System.Data.DataTable MainFieldTable
    {
        get
        {
            if (this.ViewState["mainFieldTable"] == null)
                return xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", "" + base.SurfaceApp.recId.ToString() + ",1", "surfaceId", "pal_");
            else
                return (System.Data.DataTable)this.ViewState["mainFieldTable"];
        }
        set { this.ViewState["mainFieldTable"] = value; }
    }
    /// <summary>
    /// Same query as MainFieldTable, but for ParentSurfaceId and ordered by sequence.
    /// </summary>
    public System.Data.DataTable ChildFieldTable
    {
        get
        {
            if (this.ViewState["childFieldTable"] == null)
                return xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", "" + base.ParentSurfaceId + ",1", "sequence", "pal_");
            else
                return (System.Data.DataTable)this.ViewState["childFieldTable"];
        }
        set { this.ViewState["childFieldTable"] = value; }
    }

    /// <summary>
    /// Finds active lookup categories named "Suburbs" and returns the active lookups of the last
    /// one found. If there is no such category, an empty DataTable is returned.
    /// </summary>
    public System.Data.DataTable SuburbTable
    {
        get
        {
            if (ViewState["suburbTable"] == null)
            {
                DataTable tableReturn = new DataTable();
                foreach (oSurfaceLookupCategory category in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory), "lookupCategory,isActive", "Suburbs,1", "", "pal_"))
                {
                    tableReturn = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookup), "categoryId,isActive", "" +category.recId + ",1", "", "pal_");
                }
                return tableReturn;
            }
            else return (DataTable)ViewState["suburbTable"];

        }
    }
    #region User
    /// <summary>
    /// The setter writes Session["user"], which is the same key the handlers above check through
    /// utils.verifySession.
    /// </summary>
    public oUser User
    {
        get { return handler.ReturnUser(); }
        set { Session["user"] = value; }
    }
    #endregion

    #endregion
}
