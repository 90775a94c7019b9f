/*
 * Opens a child surface's editor in a modal for a chosen item, turns grid rows into per-column
 * totals and averages for display, and builds per-record keys for notes. The totals and averages
 * live in the shared SurfaceGridTotals and SurfaceGridAverages dictionaries, whose keys must
 * already be filled in, since sumDataTable only updates existing keys. sumDataTable has to run
 * before getTotalFor and getAverageFor are rendered, or they show whatever the dictionaries held
 * before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Reflection;
using System.Data;

using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationDocumentPack_form : ISurfaceBase
{
    /// <summary>
    /// Looks up the item record, then its surface's grid options, and acts only when an option's
    /// edit type is Child; an itemId of zero or less does nothing.
    /// </summary>
    private void PersistChildEdit(int itemId)
    {
        if (itemId > 0)
        {
            foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                foreach (oSurfaceGridOptions sgo in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceItem.surfaceId.ToString(), "", "pal_", false))
                {
                    switch ((framework_business.pNums.SurfaceGridEditType)Enum.ToObject(typeof(framework_business.pNums.SurfaceGridEditType), sgo.surfaceGridEditTypeId))
                    {
                        case framework_business.pNums.SurfaceGridEditType.Child:

                            foreach (oSurface childSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceItem.surfaceId.ToString(), "", "pal_", false))
                            {
                                // LoadControl needs the .ascx file on disk, so the surface's
                                // control is generated first when it is not there yet.
                                if (!System.IO.File.Exists(Server.MapPath(surfacePath + childSurface.name + ".ascx"))) { BuildControl(childSurface); }

                                //dynamically load the control
                                ISurfaceBase control = (ISurfaceBase)this.LoadControl(surfacePath + childSurface.name + ".ascx");
                                // The ID joins the surface name and the item id, so surface
                                // "Notes" with item 42 gives "Notes42".
                                control.ID = childSurface.name + surfaceItem.recId;

                                control.SurfaceApp = childSurface;
                                control.ParentSurfaceItemId = this.SurfaceAppItemId;
                                control.ParentSurfaceId = this.SurfaceApp.recId;
                                control.SurfaceAppItem = surfaceItem;
                                control.SurfaceAppItemId = surfaceItem.recId;
                                control.IsChildSurface = true;
                                Panel pnlField = (Panel)control.FindControl("pnlSurfaceFieldModal");
                                if (pnlField != null) pnlField.Visible = false;
                                //put the control in the placeholder
                                string subfix = String.Empty;
                                // When this control is itself a child, the "Sub" placeholder,
                                // label, update panel and modal are used, so a nested child opens
                                // in a second modal instead of replacing its parent's.
                                if (this.IsChildSurface)
                                {
                                    subfix = "Sub";
                                    control.IsSubChildSurface = true;
                                }
                                PlaceHolder plcChildApp = this.Parent.FindControl("plcChildApp" + subfix) as PlaceHolder;
                                Label lblChildAppTitle = this.Parent.FindControl("lblChildAppTitle" + subfix) as Label;
                                UpdatePanel upChildApp = this.Parent.FindControl("upChildApp" + subfix) as UpdatePanel;

                                // The title label and the update panel are used inside this block
                                // too, so the parent is expected to hold all three controls
                                // together.
                                if (plcChildApp != null)
                                {                                    
                                    // Clearing first keeps a single child editor in the
                                    // placeholder.
                                    plcChildApp.Controls.Clear();                                    
                                    plcChildApp.Controls.Add(control);                                    
                                    lblChildAppTitle.Text = childSurface.surface;
                                    // The child is opened in edit mode (neither view nor new), and
                                    // the same state is kept on this control and passed to
                                    // ReloadControl.
                                    this.ChildAppItem = surfaceItem;
                                    this.ChildIsView = false;
                                    this.ChildIsNew = false;
                                    control.ReloadControl(this.ChildAppItem, this.ChildIsView, this.ChildIsNew, false);
                                    upChildApp.Update();
                                }

                                // The modal script is registered even when no placeholder was
                                // found; ScriptManager adds a given type and key only once per
                                // request.
                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myChildAppEdit", "$('#modChildApp" + subfix + "').modal();", true);
                            }
                            break;

                        default:
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// TryGetValue sets the out value to zero when the field is missing, so an unknown field with
    /// format "N2" renders "0.00".
    /// </summary>
    protected string getTotalFor(string field, string formatString)
    {
        decimal total;
        total = 0;
        SurfaceGridTotals.TryGetValue(field, out total);

        return total.ToString(formatString);
    }
    protected string getAverageFor(string field, string formatString)
    {
        decimal average;
        average = 0;
        SurfaceGridAverages.TryGetValue(field, out average);

        return average.ToString(formatString);
    }
    /// <summary>
    /// Adds each row's values onto the existing totals without resetting them first; columns not
    /// present in the table and empty cells are skipped, and an empty table changes nothing.
    /// </summary>
    private void sumDataTable(System.Data.DataTable dt)
    {
        try
        {
            if (dt.Rows.Count > 0)
            {
                List<string> fields = new List<string>(SurfaceGridTotals.Keys); 
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    foreach (var item in fields)
                    {
                        if (dt.Columns.Contains(item)) { 
                            if (dt.Rows[i][item].ToString() != "")
                                SurfaceGridTotals[item] += Convert.ToDecimal(dt.Rows[i][item].ToString());
                        }
                    }
                }

                List<string> keys = new List<string>(SurfaceGridAverages.Keys);
                foreach (var key in keys)
                {
                    // Divides by every row, blank ones included: a total of 30 over 4 rows, one of
                    // them empty, gives 7.5. Every average key must also be a totals key.
                    SurfaceGridAverages[key] = SurfaceGridTotals[key] / dt.Rows.Count;
                }
            }
        }
        catch (Exception ex)
        {
            // A non-numeric cell or a missing key ends up here; the error is logged and
            // Response.Redirect is called with false, so the current response is not ended at
            // once.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);

            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Adds the selected landlord, the selected tenant or the current item's recId to the known
    /// values; "Tenants" with selection "17" gives "Tenants_17", a missing dropdown gives
    /// "Tenants_", and any other value comes back unchanged.
    /// </summary>
    private string FindNoteCustomValue(string customValue)
    {
        switch (customValue)
        {
            case "Landlords":
                DropDownList ddlLandlord = (DropDownList)pnlSurfaceForm.FindControl("Landlord_LandlordDetails_Landlord");
                string landlord = ddlLandlord != null ? ddlLandlord.SelectedValue : "";
                customValue = string.Format("{0}_{1}", customValue, landlord);
                break;
            case "Tenants":
                DropDownList ddlTenant = (DropDownList)pnlSurfaceForm.FindControl("Tenant_CurrentTenant_Tenant");
                string tenant = ddlTenant != null ? ddlTenant.SelectedValue : "";
                customValue = string.Format("{0}_{1}", customValue, tenant);
                break;
             case "LeaseManagement":
                customValue = string.Format("{0}_{1}", customValue, this.SurfaceAppItem.recId);
                break;
        }
       
        return customValue;
    }
}
