/*
 * Opens an existing child record in a modal editor, totals and averages grid columns, and builds
 * keys for note categories. PersistChildEdit goes from the item to its surface's grid options and,
 * for modal editing only, to the surface definition. It calls BuildControl when the surface's
 * .ascx file is missing, loads the control into the parent page's child placeholder and shows the
 * modal on the client. sumDataTable adds row values into SurfaceGridTotals and then derives
 * SurfaceGridAverages from them, and getTotalFor and getAverageFor read those dictionaries by
 * field name. FindNoteCustomValue appends a record id to certain category names.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using framework_business;
using framework_library;
using System.IO;
using System.Web.Script.Serialization;
using System.Data.SqlClient;

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : ISurfaceBase
{
    private void PersistChildEdit(int itemId)
    {
        // Ids of zero or less do nothing.
        if (itemId > 0)
        {
            List<oSurfaceItem> surfaceItems = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_");
            foreach (oSurfaceItem surfaceItem in surfaceItems)
            {
                List<oSurfaceGridOptions> gridOptionsList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceItem.surfaceId.ToString(), "", "pal_");
                foreach (oSurfaceGridOptions gridOptions in gridOptionsList)
                {
                    // The stored numeric edit type is turned into the enum, and only Modal options
                    // go on to load a control; every other edit type is skipped.
                    pNums.SurfaceGridEditType editType = (pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), gridOptions.surfaceGridEditTypeId);
                    if (editType == pNums.SurfaceGridEditType.Modal)
                    {
                        List<oSurface> surfaces = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceItem.surfaceId.ToString(), "", "pal_");
                        foreach (oSurface surface in surfaces)
                        {
                            // The control must be generated before LoadControl, which needs the
                            // file on disk.
                            if (!File.Exists(Server.MapPath(surfacePath + surface.name + ".ascx")))
                                BuildControl(surface);

                            ISurfaceBase ctl = (ISurfaceBase)(Page.LoadControl(surfacePath + surface.name + ".ascx"));
                            // The ID joins the surface name and item recId, so "Orders" and item
                            // 12 give "Orders12", keeping controls for different items apart.
                            ctl.ID = surface.name + surfaceItem.recId;
                            ctl.SurfaceApp = surface;
                            ctl.ParentSurfaceItemId = SurfaceAppItemId;
                            ctl.ParentSurfaceId = SurfaceApp.recId;
                            ctl.SurfaceAppItem = surfaceItem;
                            ctl.SurfaceAppItemId = surfaceItem.recId;
                            ctl.IsChildSurface = true;

                            // The child's own field modal is hidden so the parent's modal is the
                            // only one shown.
                            Panel foundlocation = (Panel)ctl.FindControl("pnlSurfaceFieldModal");
                            if (foundlocation != null)
                                foundlocation.Visible = false;

                            string childChildAppSuffix = string.Empty;
                            // A surface that is itself a child uses the "Sub" controls, for
                            // example plcChildAppSub and #modChildAppSub, so the nested editor
                            // opens in a second-level modal.
                            if (IsChildSurface)
                            {
                                childChildAppSuffix = "Sub";
                                ctl.IsSubChildSurface = true;
                            }

                            PlaceHolder plcChildApp = this.Parent.FindControl("plcChildApp" + childChildAppSuffix) as PlaceHolder;
                            Label lblChildAppTitle = this.Parent.FindControl("lblChildAppTitle" + childChildAppSuffix) as Label;
                            UpdatePanel upChildApp = this.Parent.FindControl("upChildApp" + childChildAppSuffix) as UpdatePanel;
                            // Only the placeholder is null-checked, so the title label and update
                            // panel must exist whenever it does.
                            if (plcChildApp != null)
                            {
                                // Clearing first leaves exactly one child surface in the
                                // placeholder.
                                plcChildApp.Controls.Clear();
                                plcChildApp.Controls.Add(ctl);
                                lblChildAppTitle.Text = surface.surface;
                                ChildAppItem = surfaceItem;
                                ChildIsView = false;
                                ChildIsNew = false;
                                // Both flags are false, so the child reloads as an edit of an
                                // existing item, not as a view or a new record.
                                ctl.ReloadControl(ChildAppItem, ChildIsView, ChildIsNew);
                                upChildApp.Update();
                            }
                            // The script is registered even when no placeholder was found, and a
                            // second registration under the same key in one request is ignored.
                            ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "myChildAppEdit", "$('#modChildApp" + childChildAppSuffix + "').modal();", true);
                        }
                    }
                }
            }
        }
    }

    protected string getTotalFor(string field, string formatString)
    {
        decimal result = 0;
        // On a missing field TryGetValue leaves zero, so an unknown field formatted with "N2"
        // shows "0.00".
        SurfaceGridTotals.TryGetValue(field, out result);
        return result.ToString(formatString);
    }

    protected string getAverageFor(string field, string formatString)
    {
        decimal result = 0;
        SurfaceGridAverages.TryGetValue(field, out result);
        return result.ToString(formatString);
    }

    private void sumDataTable(DataTable dt)
    {
        try
        {
            // An empty table leaves totals and averages unchanged and avoids dividing by zero.
            if (dt.Rows.Count > 0)
            {
                // Keys are copied first because assigning to the dictionary while enumerating its
                // Keys would throw.
                List<string> keys = new List<string>(SurfaceGridTotals.Keys);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    foreach (string item in keys)
                    {
                        if (dt.Columns.Contains(item))
                        {
                            // Blank cells are skipped, and non-numeric text throws into the catch
                            // below.
                            if (dt.Rows[i][item].ToString() != "")
                                SurfaceGridTotals[item] += Convert.ToDecimal(dt.Rows[i][item].ToString());
                        }
                    }
                }

                // Each average is its total over every row, blanks included: a total of 30 over 4
                // rows gives 7.5. Each average key must also be a totals key.
                List<string> averagekeys = new List<string>(SurfaceGridAverages.Keys);
                foreach (string item in averagekeys)
                {
                    SurfaceGridAverages[item] = SurfaceGridTotals[item] / dt.Rows.Count;
                }
            }
        }
        catch (Exception ex)
        {
            // Failures are logged and redirected to /error. Passing false lets the request finish
            // instead of aborting the thread.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    private string FindNoteCustomValue(string customValue)
    {
        // "Tenants" with tenant 7 selected becomes "Tenants_7", and a missing dropdown gives
        // "Tenants_". Any other value comes back unchanged.
        switch (customValue)
        {
            case "Landlords":
                    {
                        var detailsLandlordDropDownList = (DropDownList)pnlSurfaceForm.FindControl("Landlord_LandlordDetails_Landlord");
                        var landlordId = detailsLandlordDropDownList != null ? detailsLandlordDropDownList.SelectedValue : "";
                      customValue = string.Format("{0}_{1}", customValue, landlordId);
                        break;
                    }

            case "Tenants":
                    {
                        var currentTenantDropDownList = (DropDownList)pnlSurfaceForm.FindControl("Tenant_CurrentTenant_Tenant");
                        var tenantId = currentTenantDropDownList != null ? currentTenantDropDownList.SelectedValue : "";
                        customValue = string.Format("{0}_{1}", customValue, tenantId);
                        break;
                    }

            case "LeaseManagement":
                    {
                        // Lease management uses the current item's recId rather than a dropdown
                        // selection.
                        var leaseManagementId = SurfaceAppItem.recId;
                        customValue = string.Format("{0}_{1}", customValue, leaseManagementId);
                        break;
                    }
        }

        return customValue;
    }
}
