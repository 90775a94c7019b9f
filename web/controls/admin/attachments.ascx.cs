/*
 * Lets a signed-in user add, list and remove the files of the item that the enclosing surface
 * shows. An upload first checks for a user and a saved item, then writes the file to disk, and
 * only then stores its pal_attachment record. The repeater's "remove" command deletes the record
 * first and then the files it names. OnPreRender rebinds the list on every request, after the
 * event handlers have run, so a change shows in the same response. Every step finds the item again
 * through EntityId, and a failure in either handler goes to exception.HandleException followed by
 * /error.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;
using Telerik.Web.UI;

/// <summary>
/// The files of a surface item (pal_attachment, moduleId 10, entityId = the item's recId): lists
/// them, uploads new ones and removes them. The item is the one the enclosing surface shows (its
/// SurfaceAppItemId). Files are kept as the surfaces' own uploads keep them: folderName
/// "surface/{itemId}", a file under ~/upload/{folderName}/file/, an image (typeId 1) resized under
/// ~/upload/{folderName}/image/ with a thumbnail under .../thumb/.
/// </summary>
public partial class controls_admin_attachments : UserControl
{
    /// <summary>
    /// The module of a surface item's files, as the surfaces write them.
    /// </summary>
    private const int surfaceModuleId = 10;

    protected Panel pnlAttachments;
    protected Panel pnlUploadFiles;
    protected RadAsyncUpload radUploadFiles;
    protected Label lblFilesResult;
    protected Repeater rptFiles;
    protected Label lblNoFiles;

    #region Events

    protected void radUploadFiles_FileUploaded(object sender, FileUploadedEventArgs e)
    {
        try
        {
            oUser user = handler.ReturnUser();
            // A recId of 0 means no one is signed in, so nothing is written to disk or to the
            // database.
            if (user.recId == 0)
            {
                lblFilesResult.Text = "No user login detected. The file was not saved.";
                return;
            }

            int entityId = EntityId();
            // An unsaved item has no recId yet, so a file would have no entity to belong to.
            if (entityId <= 0)
            {
                lblFilesResult.Text = "Save the item before adding files.";
                return;
            }

            oAttachment attachment = new oAttachment();
            attachment.moduleId = surfaceModuleId;
            attachment.entityId = entityId;
            attachment.isActive = true;
            // The content type decides how the file is stored: "image/png" gives typeId 1 (resized
            // copies), while "application/pdf" gives 2 (kept as uploaded).
            attachment.typeId = e.File.ContentType.StartsWith("image") ? 1 : 2;
            attachment.folderName = "surface/" + entityId;
            attachment.userIdSaved = user.recId;
            attachment.dateSaved = DateTime.Now;
            attachment.display = Path.GetFileNameWithoutExtension(e.File.FileName);
            // For item 42 the name is "42_", then nine random characters, then the upload's
            // extension; the random part makes a clash between two uploads of the same name
            // unlikely.
            attachment.fileName = entityId + "_" + utils.RandomString(9, true) + e.File.GetExtension();
            attachment.sourcePath = ConfigurationManager.AppSettings["WebAddy"] ?? string.Empty;

            string imagesPath = Server.MapPath("~/upload/" + attachment.folderName + "/image/");
            string thumbsPath = Server.MapPath("~/upload/" + attachment.folderName + "/thumb/");
            string tempImagesPath = Server.MapPath("~/upload/" + attachment.folderName + "/temp/");
            string filesPath = Server.MapPath("~/upload/" + attachment.folderName + "/file/");
            // All four folders are ensured whatever the file's type, so the branch below can write
            // to any of them.
            utils.validateFolder(imagesPath);
            utils.validateFolder(thumbsPath);
            utils.validateFolder(tempImagesPath);
            utils.validateFolder(filesPath);

            if (attachment.typeId == 1)
            {
                // The original lands in temp/, and both the 383×264 thumbnail and the 400-wide
                // image are made from that copy.
                e.File.SaveAs(tempImagesPath + attachment.fileName);
                utils.ResizeCropImagePrecise(tempImagesPath + attachment.fileName, thumbsPath, attachment.fileName, 383, 264, false);
                utils.ResizeImage(tempImagesPath + attachment.fileName, imagesPath, attachment.fileName, 400, true, true);
            }
            else
                e.File.SaveAs(filesPath + attachment.fileName);

            // The record is saved only after the disk writes; an exception in them skips this line
            // and leaves no record.
            attachment.recId = xData.SaveTyped("recId", typeof(oAttachment), attachment, "pal_", false);
            lblFilesResult.Text = "File added.";
        }
        catch (Exception ex)
        {
            exception.HandleException("attachments:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false lets the page finish its life cycle instead of ending the request at
            // this call.
            Response.Redirect("/error", false);
        }
    }

    protected void rptFiles_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        try
        {
            if (e.CommandName != "remove")
                return;

            // Criteria values join in field order, e.g. argument 7 on item 42 gives "7,10,42", so
            // a posted id matches only a file of this module and of the shown item.
            foreach (oAttachment attachment in xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "recId,moduleId,entityId", e.CommandArgument + "," + surfaceModuleId + "," + EntityId(), "", "pal_", false))
            {
                // Disk files go only after the record delete succeeds; all three folders are tried
                // because the record does not say which one holds the file.
                if (xData.DeleteTyped("recId", attachment.recId.ToString(), typeof(oAttachment), "pal_", false))
                {
                    foreach (string folder in new string[] { "/image/", "/thumb/", "/file/" })
                    {
                        string path = Server.MapPath("~/upload/" + attachment.folderName + folder + attachment.fileName);
                        if (File.Exists(path))
                            File.Delete(path);
                    }
                    lblFilesResult.Text = "File removed.";
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("attachments:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        // Binding here, after the upload and remove handlers, makes the list reflect their
        // changes.
        BindFiles();
    }

    #endregion

    #region Files

    /// <summary>
    /// Lists the item's active files, newest first.
    /// </summary>
    private void BindFiles()
    {
        List<oAttachment> files = new List<oAttachment>();
        int entityId = EntityId();
        if (entityId > 0)
            files = xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId,isActive", surfaceModuleId + "," + entityId + ",1", "dateSaved DESC", "pal_", false).Cast<oAttachment>().ToList();

        rptFiles.DataSource = files;
        rptFiles.DataBind();
        lblNoFiles.Visible = files.Count == 0;
    }

    /// <summary>
    /// The address of a file: an image under image/, any other file under file/ (or straight in
    /// the folder when it is not under file/, as older uploads are).
    /// </summary>
    protected string AttachmentUrl(object dataItem)
    {
        oAttachment attachment = (oAttachment)dataItem;
        string folder = "/upload/" + attachment.folderName + (attachment.typeId == 1 ? "/image/" : "/file/");
        // For folder "surface/42", a non-image resolves to /upload/surface/42/file/x.pdf when that
        // file exists, and otherwise to /upload/surface/42/x.pdf.
        if (attachment.typeId != 1 && !File.Exists(Server.MapPath("~" + folder + attachment.fileName)))
            folder = "/upload/" + attachment.folderName + "/";
        return (attachment.sourcePath ?? string.Empty) + folder + attachment.fileName;
    }

    /// <summary>
    /// Who saved the file and when, e.g. "(Ann - 01/02/2024 10:30)".
    /// </summary>
    protected string AttachmentSaved(object dataItem)
    {
        oAttachment attachment = (oAttachment)dataItem;
        string userName = string.Empty;
        // When no user matches, the name stays empty and the text reads "( - date)".
        foreach (ovUserShared user in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", attachment.userIdSaved.ToString(), "", "pal_", false))
            userName = user.name;
        return "(" + userName + " - " + utils.fixDate(attachment.dateSaved) + ")";
    }

    /// <summary>
    /// The item the enclosing surface shows (0 when none).
    /// </summary>
    private int EntityId()
    {
        Control parent = Parent;
        // Walks up to the nearest ISurfaceBase; if none is found, parent ends null and the method
        // returns 0.
        while (parent != null && !(parent is ISurfaceBase))
            parent = parent.Parent;

        ISurfaceBase surface = (ISurfaceBase)parent;
        if (surface == null)
            return 0;
        // The id is preferred, and the loaded item's recId is the fallback.
        if (surface.SurfaceAppItemId > 0)
            return surface.SurfaceAppItemId;
        return surface.SurfaceAppItem == null ? 0 : surface.SurfaceAppItem.recId;
    }

    #endregion
}
