using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;
using Telerik.Web.UI;

/// <summary>
/// The image of an image field of a surface item: shows it and uploads a new one. The surface's
/// surfaceImageEdit_Click puts the item's recId in Session["surfaceImageItemId"] and the field's
/// recId in Session["surfaceImageFieldId"] before it opens the modal. The image is kept as the
/// surfaces keep an image field's upload: resized to at most 800 wide into
/// ~/upload/surface/{itemId}/, with "{itemId}/{fileName}" as the field's value
/// (pal_surfaceFieldData.surfaceFieldValueChar).
/// </summary>
public partial class controls_admin_imageUpload : UserControl
{
    private const string tempPath = "~/upload/temp/";

    protected UpdatePanel upImageUpload;
    protected Panel pnlImageUpload;
    protected Image imgSurfaceImage;
    protected Label lblNoImage;
    protected RadAsyncUpload radUploadImage;
    protected Label lblImageResult;

    #region Events

    protected void radUploadImage_FileUploaded(object sender, FileUploadedEventArgs e)
    {
        try
        {
            int itemId = SessionId("surfaceImageItemId");
            int fieldId = SessionId("surfaceImageFieldId");
            if (fieldId <= 0)
            {
                lblImageResult.Text = "Choose the image field first.";
                return;
            }
            if (!e.File.ContentType.StartsWith("image"))
            {
                lblImageResult.Text = "The file is not an image.";
                return;
            }

            string fileName = Guid.NewGuid().ToString() + e.File.GetExtension();
            string tempFile = Server.MapPath(tempPath) + fileName;
            string path = Server.MapPath("~/upload/surface/" + itemId + "/");
            utils.validateFolder(Server.MapPath(tempPath));
            utils.validateFolder(path);
            e.File.SaveAs(tempFile);
            utils.ResizeImageMaxWidth(tempFile, path, fileName, true, true, 800);

            if (itemId <= 0)
            {
                // a new item: the surface moves the image to the item's folder once the item is saved
                if (utils.verifySession("SurfaceItemImagesNotLinked"))
                    Session["SurfaceItemImagesNotLinked"] = Session["SurfaceItemImagesNotLinked"] + ";" + path.TrimEnd('/') + "|" + fileName + "|" + fieldId;
                else
                    Session["SurfaceItemImagesNotLinked"] = path.TrimEnd('/') + "|" + fileName + "|" + fieldId;
                ViewState["pendingImage" + fieldId] = itemId + "/" + fileName;
            }
            else
                SaveFieldValue(itemId, fieldId, itemId + "/" + fileName);

            lblImageResult.Text = "Image uploaded.";
        }
        catch (Exception ex)
        {
            exception.HandleException("imageUpload:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        ShowImage();
    }

    #endregion

    #region Image

    /// <summary>
    /// Writes the image's path into the field's value row of the item (adding the row when the
    /// item has none yet) and refreshes the item's row in the surface's query table.
    /// </summary>
    private void SaveFieldValue(int itemId, int fieldId, string value)
    {
        oSurfaceItem item = null;
        foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            item = surfaceItem;
        if (item == null)
            return;

        oSurfaceFieldData fieldData = null;
        foreach (oSurfaceFieldData data in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", itemId + "," + fieldId, "", "pal_", false))
            fieldData = data;

        if (fieldData == null)
        {
            fieldData = new oSurfaceFieldData();
            fieldData.surfaceId = item.surfaceId;
            fieldData.surfaceItemId = itemId;
            fieldData.surfaceFieldID = fieldId;
            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", fieldId.ToString(), "", "pal_", false))
                fieldData.surfaceFieldName = field.surfaceFieldName;
            fieldData.surfaceFieldValueChar = value;
            fieldData.recId = xData.SaveTyped("recId", typeof(oSurfaceFieldData), fieldData, "pal_", false);
        }
        else
        {
            fieldData.surfaceFieldValueChar = value;
            xData.UpdateTyped("recId", fieldData.recId.ToString(), typeof(oSurfaceFieldData), fieldData, "pal_", false);
        }

        xData.SaveSurfaceItemToQueryTable(item.surfaceId, itemId);
    }

    /// <summary>
    /// Shows the image of the item's field from the session (or the one just uploaded for a new item).
    /// </summary>
    private void ShowImage()
    {
        int itemId = SessionId("surfaceImageItemId");
        int fieldId = SessionId("surfaceImageFieldId");
        pnlImageUpload.Visible = fieldId > 0;

        string value = string.Empty;
        if (itemId > 0 && fieldId > 0)
        {
            foreach (oSurfaceFieldData data in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", itemId + "," + fieldId, "", "pal_", false))
                value = data.surfaceFieldValueChar ?? string.Empty;
        }
        else if (fieldId > 0 && ViewState["pendingImage" + fieldId] != null)
            value = (string)ViewState["pendingImage" + fieldId];

        imgSurfaceImage.Visible = value != string.Empty;
        imgSurfaceImage.ImageUrl = value == string.Empty ? string.Empty : "/upload/surface/" + value;
        lblNoImage.Visible = value == string.Empty;
    }

    /// <summary>
    /// A recId the surface left in the session (as text or a number); 0 when none.
    /// </summary>
    private int SessionId(string key)
    {
        int id;
        return int.TryParse(Convert.ToString(Session[key]), out id) ? id : 0;
    }

    #endregion
}
