using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// Members of the pack view that the class uses and no piece of it holds: the grid options and
/// aggregates it reads, the child row edit and the attachment and note lists of the item's fields.
/// </summary>
public partial class controls_surface_custom_ExaminationDocumentPack_view : ISurfaceBase
{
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

                foreach (object o in xData.GetTypedByCriteriaSpecific("redId", typeof(oSurfaceGridOptions), "surfaceId", SurfaceApp.recId.ToString(), "", "pal_", false))
                    gridOptions = (oSurfaceGridOptions)o;

                return gridOptions;
            }
            else
                return (oSurfaceGridOptions)ViewState["mainGridOptions"];
        }
    }

    /// <summary>
    /// The grid totals by surface field name, kept in view state.
    /// </summary>
    public Dictionary<String, decimal> SurfaceGridTotals
    {
        get { if (ViewState["totalsDictionary"] == null) { return new Dictionary<string, decimal>(); } else { return (Dictionary<String, decimal>)ViewState["totalsDictionary"]; } }
        set { ViewState["totalsDictionary"] = value; }
    }

    /// <summary>
    /// The grid averages by surface field name, kept in view state.
    /// </summary>
    public Dictionary<String, decimal> SurfaceGridAverages
    {
        get { if (ViewState["averagesDictionary"] == null) { return new Dictionary<string, decimal>(); } else { return (Dictionary<String, decimal>)ViewState["averagesDictionary"]; } }
        set { ViewState["averagesDictionary"] = value; }
    }

    private bool IsFromView
    {
        get
        {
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

    /// <summary>
    /// Opens a child grid's row item the way its own surface's grid options say: a form (1) loads the
    /// child surface into the child placeholder (PersistChildEdit), a row (2) switches that row and a
    /// whole grid (3) switches the grid. editMode false fills the row without entering edit mode.
    /// </summary>
    private void EditChild(int itemId, RepeaterItem rptItem, bool editMode = true)
    {
        try
        {
            foreach (oSurfaceItem childItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                foreach (oSurfaceGridOptions gridOptions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childItem.surfaceId.ToString(), "", "pal_", false))
                {
                    switch ((pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), gridOptions.surfaceGridEditTypeId))
                    {
                        case pNums.SurfaceGridEditType.Form:
                            PersistChildEdit(itemId);
                            break;

                        case pNums.SurfaceGridEditType.Row:
                            if (rptItem != null)
                                ToggleRowEdit(itemId, childItem, editMode, rptItem);
                            break;

                        case pNums.SurfaceGridEditType.Grid:
                            if (rptItem != null && rptItem.Parent is Repeater)
                                ToggleGridEdit(editMode, (Repeater)rptItem.Parent, itemId, childItem.surfaceId);
                            break;
                    }

                    // only the first grid options record of the child surface counts
                    break;
                }
                break;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Lists the item's files (pal_attachment moduleId 10) in the display of each attachment field
    /// (<field>vAttachments in the view, <field>fAttachments otherwise).
    /// </summary>
    private void BindSurfaceAttachments(int itemId, bool isView = true)
    {
        try
        {
            if (SurfaceApp == null || itemId <= 0)
                return;

            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.Attachment + ",1", "sequence", "pal_", false))
            {
                HtmlGenericControl display = pnlSurfaceView.FindControl(field.surfaceFieldName + (isView ? "vAttachments" : "fAttachments")) as HtmlGenericControl;
                if (display == null)
                    continue;

                StringBuilder sb = new StringBuilder();
                foreach (oAttachment attachment in xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId,fieldName,isActive", "10," + itemId.ToString() + "," + field.surfaceFieldName + ",1", "dateSaved", "pal_", false))
                {
                    string folder = attachment.typeId == 2 ? "/file/" : "/image/";
                    string sourcePath = attachment.sourcePath + "/upload/" + attachment.folderName + folder + attachment.fileName;
                    sb.AppendLine("<a class=\"list-group-item\" href=\"" + HttpUtility.HtmlAttributeEncode(sourcePath) + "\" target=\"_blank\">" + HttpUtility.HtmlEncode(attachment.display) + "</a>");
                }
                display.InnerHtml = sb.Length > 0 ? "<div class=\"list-group\">" + sb.ToString() + "</div>" : "";
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Lists the item's notes (pal_note moduleId 10, typeId 1), newest first, in the display of each
    /// notes field (<field>vNotes in the view, <field>fNotes otherwise).
    /// </summary>
    private void BindSurfaceNotes(int itemId, bool isView = true)
    {
        try
        {
            if (SurfaceApp == null || itemId <= 0)
                return;

            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.Notes + ",1", "sequence", "pal_", false))
            {
                HtmlGenericControl display = pnlSurfaceView.FindControl(field.surfaceFieldName + (isView ? "vNotes" : "fNotes")) as HtmlGenericControl;
                if (display == null)
                    continue;

                StringBuilder sb = new StringBuilder();
                foreach (oNote note in xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "moduleId,entityId,typeId", "10," + itemId.ToString() + ",1", "dateSaved DESC", "pal_", false))
                {
                    sb.AppendLine("<div class=\"panel panel-success\"><div class=\"panel-heading\">" + HttpUtility.HtmlEncode(note.title) + "</div>");
                    sb.AppendLine("<div class=\"panel-body\">" + note.caption + "</div></div>");
                }
                display.InnerHtml = sb.ToString();
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
