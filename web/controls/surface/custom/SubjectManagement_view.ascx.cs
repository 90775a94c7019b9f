using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// the members of the subject view that no piece in src/ holds
/// </summary>
public partial class controls_surface_custom_SubjectManagement_view : ISurfaceBase
{
    #region Properties

    /// <summary>
    /// Returns the main grid's totals in a dictionary.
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

                foreach (object o in xData.GetTypedByCriteriaSpecific("redId", typeof(oSurfaceGridOptions), "surfaceId", SurfaceApp.recId.ToString(), "", "pal_", false))
                    gridOptions = (oSurfaceGridOptions)o;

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
    /// True when the view was opened from another view (the parcel's IsView).
    /// </summary>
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

    #endregion

    #region Notes, files and child rows

    /// <summary>
    /// Shows the notes of the item (itemId) in the view's notes control, read-only when isView.
    /// </summary>
    private void BindSurfaceNotes(int itemId, bool isView = true)
    {
        try
        {
            controls_module_surfacenotes notesControl = pnlSurfaceView.FindControl("notes") as controls_module_surfacenotes;
            if (notesControl != null)
            {
                oSurfaceFieldData itemNotes = new oSurfaceFieldData();
                itemNotes.surfaceId = SurfaceApp.recId;
                itemNotes.surfaceItemId = itemId;
                notesControl.ReloadControl(itemNotes, false, isView);
                notesControl.Visible = itemId > 0;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Shows the files of the item (itemId) in the view's files control; when isView they are
    /// only listed (the upload part is hidden). An item not yet saved has no files to show.
    /// </summary>
    private void BindSurfaceAttachments(int itemId, bool isView = true)
    {
        try
        {
            Control filesControl = pnlSurfaceView.FindControl("files");
            if (filesControl != null)
            {
                filesControl.Visible = itemId > 0;
                Control uploadPart = filesControl.FindControl("pnlUploadFiles");
                if (uploadPart != null)
                    uploadPart.Visible = !isView;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the child item itemId of a child grid row (rptItem) for editing the way its surface's
    /// grid options say: a row edit or a whole grid edit in place, a form edit in the child modal
    /// (PersistChildEdit). With FindDefault the item is the one the row itself carries (its
    /// lnkEdit argument) instead of itemId.
    /// </summary>
    private void EditChild(int itemId, RepeaterItem rptItem, bool FindDefault = false)
    {
        try
        {
            if (FindDefault && rptItem != null)
            {
                LinkButton rowEdit = rptItem.FindControl("lnkEdit") as LinkButton;
                if (rowEdit != null)
                    int.TryParse(rowEdit.CommandArgument, out itemId);
            }

            foreach (oSurfaceItem childItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                foreach (oSurfaceGridOptions childGrid in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childItem.surfaceId.ToString(), "", "pal_", false))
                {
                    switch ((pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), childGrid.surfaceGridEditTypeId))
                    {
                        case pNums.SurfaceGridEditType.InlineRows:
                            if (rptItem != null)
                                ToggleRowEdit(itemId, childItem, true, rptItem);
                            break;
                        case pNums.SurfaceGridEditType.InlineGrid:
                            if (rptItem != null && rptItem.Parent is Repeater)
                                ToggleGridEdit(true, (Repeater)rptItem.Parent, itemId, childItem.surfaceId);
                            break;
                        default:
                            PersistChildEdit(itemId);
                            break;
                    }
                    // Only the first grid options row of the child surface decides.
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

    #endregion
}
