/*
 * Opens a related item's edit form as a child surface inside a modal on the parent page, and also
 * supplies grid column totals and averages and a suffixed key for notes. PersistChildEdit goes
 * from the item record to its surface's grid options and then to the surface record. It then loads
 * or builds that surface's .ascx, wires it to this surface as its parent, and shows it through a
 * placeholder, title label and update panel found on the parent. sumDataTable fills
 * SurfaceGridTotals and SurfaceGridAverages, which getTotalFor and getAverageFor read when
 * formatting values for display.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using framework_library;
using framework_business;
using Telerik.Web.UI;
using System.Collections.Generic;
using System.Net.Mail;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Reflection;


public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : ISurfaceBase
{
    private void PersistChildEdit(int itemId)
    {
        // An id of zero or below does nothing, so no lookups run for an unsaved item.
        if (itemId > 0)
        {
            foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                foreach (oSurfaceGridOptions surfaceGrid in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceItem.surfaceId.ToString(), "", "pal_", false))
                {
                    // The stored edit type id is cast to the enum; only EditForm is acted on, and
                    // any other edit type leaves this loop without effect.
                    pNums.SurfaceGridEditType editType = (pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), surfaceGrid.surfaceGridEditTypeId);
                    #region Edit Form
                    if (editType == pNums.SurfaceGridEditType.EditForm)
                    {
                        foreach (oSurface s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceItem.surfaceId.ToString(), "", "pal_", false))
                        {
                         
                            // The control file is generated when it is absent, so that LoadControl
                            // below has a file at that path.
                            if (!System.IO.File.Exists(Server.MapPath(surfacePath + s.name + ".ascx")))
                                BuildControl(s);   

                            ISurfaceBase control = (ISurfaceBase)LoadControl(surfacePath + s.name + ".ascx");
                            // The ID joins the surface name and the item id, e.g. surface "Notes"
                            // and item 12 give "Notes12", so different items get different control
                            // IDs.
                            control.ID = s.name + surfaceItem.recId;
                            control.SurfaceApp = s;
                            control.ParentSurfaceItemId = SurfaceAppItemId;
                            control.ParentSurfaceId = SurfaceApp.recId;
                            control.SurfaceAppItem = surfaceItem;
                            control.SurfaceAppItemId = surfaceItem.recId;
                            control.IsChildSurface = true;

                            Panel modal = (Panel)control.FindControl("pnlSurfaceFieldModal");
                            if (modal != null)
                                modal.Visible = false;

                            //Loads Control in Modals
                            string subChild = string.Empty;
                            // When this surface is itself a child, the "Sub" suffix selects a
                            // second set of containers (plcChildAppSub, upChildAppSub,
                            // modChildAppSub), keeping a nested child apart from the first-level
                            // one.
                            if (IsChildSurface)
                            {
                                subChild = "Sub";
                                control.IsSubChildSurface = true;
                            }

                            PlaceHolder plc = this.Parent.FindControl("plcChildApp" + subChild) as PlaceHolder;
                            Label lblTitle = this.Parent.FindControl("lblChildAppTitle" + subChild) as Label;
                            UpdatePanel up = this.Parent.FindControl("upChildApp" + subChild) as UpdatePanel;

                            // Clearing the placeholder first leaves at most one child control in
                            // it.
                            if (plc != null)
                            {
                                plc.Controls.Clear();
                                plc.Controls.Add(control);
                                lblTitle.Text = s.surface;

                                // The child state is stored on this surface as an edit of an
                                // existing item, neither view-only nor new, and the same values
                                // are passed to the child's ReloadControl.
                                ChildAppItem = surfaceItem;
                                ChildIsView = false;
                                ChildIsNew = false;
                                ((ISurfaceBase)control).ReloadControl(ChildAppItem, ChildIsView, ChildIsNew, false);
                                up.Update();
                            }
                            // The modal-opening script is registered whether or not the
                            // placeholder was found.
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myChildAppEdit", "$('#modChildApp" + subChild + "').modal();", true);
                        }
                    }
                    #endregion
                }
            }
        }
    }

    protected string getTotalFor(string field, string formatString)
    {
        // TryGetValue sets value to zero when the field has no entry, so a missing field formats
        // as zero rather than throwing.
        decimal value = new decimal(); SurfaceGridTotals.TryGetValue(field, out value);
        return value.ToString(formatString);
    }

    protected string getAverageFor(string field, string formatString)
    {
        decimal value = new decimal(); SurfaceGridAverages.TryGetValue(field, out value);
        return value.ToString(formatString);
    }

    private void sumDataTable(DataTable dt)
    {
        try
        {
            if (dt.Rows.Count > 0)
            {
                // The keys are copied into a list because the loop writes to the dictionary, and
                // changing a Dictionary while enumerating its Keys throws.
                List<string> totalKeys = new List<string>(SurfaceGridTotals.Keys);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    foreach (string field in totalKeys)
                    {
                        // Only fields that already have a total entry and a matching column are
                        // summed, and empty cells are skipped. Totals add onto whatever the
                        // dictionary already holds, because nothing here resets them.
                        if (dt.Columns.Contains(field))
                            if (dt.Rows[i][field].ToString() != "")
                                SurfaceGridTotals[field] += Convert.ToDecimal(dt.Rows[i][field].ToString());
                    }
                }

                // Each average divides the total by the number of rows, blanks included. For
                // example, a total of 30 over 3 rows gives 10, even if one of those cells was
                // empty.
                List<string> averageKeys = new List<string>(SurfaceGridAverages.Keys);
                foreach (string field in averageKeys)
                    SurfaceGridAverages[field] = SurfaceGridTotals[field] / dt.Rows.Count;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // The error is logged before redirecting. Passing false lets the current request
            // finish instead of ending it at once.
            Response.Redirect("/error", false);
        }
    }

    private string FindNoteCustomValue(string customValue)
    {  
        // "Landlords" and "Tenants" get the selected dropdown value appended, and
        // "LeaseManagement" gets this item's recId. For example, "Tenants" with tenant 42 selected
        // gives "Tenants_42", and a missing dropdown gives "Tenants_". Any other value is returned
        // unchanged.
        switch (customValue)
        {
            case "Landlords":
                DropDownList drpLandlord = (DropDownList)pnlSurfaceForm.FindControl("Landlord_LandlordDetails_Landlord");
                string SelectedLandlordValue = drpLandlord == null ? "" : drpLandlord.SelectedValue;
                customValue = String.Format("{0}_{1}", customValue, SelectedLandlordValue);
                break;

            case "Tenants":
                DropDownList drpTenant = (DropDownList)pnlSurfaceForm.FindControl("Tenant_CurrentTenant_Tenant");
                string SelectedTenantValue = drpTenant == null ? "" : drpTenant.SelectedValue;
                customValue = String.Format("{0}_{1}", customValue, SelectedTenantValue);
                break;

            case "LeaseManagement":
                int value = SurfaceAppItem.recId;
                customValue = String.Format("{0}_{1}", customValue, value);
                break;
        }

        return customValue;
    }

}
