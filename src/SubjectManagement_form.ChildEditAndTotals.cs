/*
 * Opens a surface item's child surface in a modal for editing, supplies grid totals and averages
 * to the markup, and builds keys for note categories. PersistChildEdit looks up the item, its grid
 * options and its surface, loads the child control, hands it references to this control's surface
 * and item, and places it on the parent page before a startup script shows the modal. sumDataTable
 * adds row values into the SurfaceGridTotals and SurfaceGridAverages dictionaries, which
 * getTotalFor and getAverageFor then read. Only keys already present in those dictionaries are
 * filled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

public partial class controls_surface_custom_SubjectManagement_form : ISurfaceBase
{
    /// <summary>
    ///     Checks if the surface item is edited through its child surface and loads that surface
    ///     control into the child app modal for editing.
    /// </summary>
    void PersistChildEdit(int itemId)
    {
        // An id of zero or below does nothing.
        if (itemId > 0)
        {
            foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId",
                                                                           itemId.ToString(), "", "pal_", false))
            {
                foreach (
                    oSurfaceGridOptions options in xData.GetTypedByCriteriaSpecific("recId",
                                                                                    typeof(oSurfaceGridOptions),
                                                                                    "surfaceId",
                                                                                    item.surfaceId.ToString(), "",
                                                                                    "pal_", false))
                {
                    // Enum.ToObject does not validate the stored id, so an id with no matching
                    // member simply fails the ElementEdit check.
                    var editType = (framework_business.pNums.SurfaceGridEditType)
                                            Enum.ToObject(typeof(framework_business.pNums.SurfaceGridEditType), options.surfaceGridEditTypeId);

                    if (editType == pNums.SurfaceGridEditType.ElementEdit)
                    {
                        foreach (oSurface s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId",
                                                                                item.surfaceId.ToString(), "", "pal_",
                                                                                false))
                        {
                            //Make sure the file it's there
                            if (!File.Exists(Server.MapPath(surfacePath + s.name + ".ascx"))) BuildControl(s);

                            var childBubble = (ISurfaceBase)LoadControl(surfacePath + s.name + ".ascx");
                            // The control ID joins the surface name and the item id, so surface
                            // "Lease" with item 12 gives "Lease12".
                            childBubble.ID = s.name + item.recId;
                            childBubble.SurfaceApp = s;
                            // The parent references point at this control's own item and surface.
                            childBubble.ParentSurfaceItemId = SurfaceAppItemId;
                            childBubble.ParentSurfaceId = SurfaceApp.recId;
                            childBubble.SurfaceAppItem = item;
                            childBubble.SurfaceAppItemId = item.recId;
                            childBubble.IsChildSurface = true;

                            var modalPanel = (Panel)childBubble.FindControl("pnlSurfaceFieldModal");
                            // The child's own field modal is hidden when it exists, so it does not
                            // show inside the child modal.
                            if (modalPanel != null) modalPanel.Visible = false;

                            string subName = string.Empty;
                            // When this control is already a child, it uses the "Sub" placeholder,
                            // title and update panel. This nests one level deeper instead of
                            // replacing the modal that hosts this control.
                            if (IsChildSurface)
                            {
                                subName = "Sub";
                                childBubble.IsSubChildSurface = true;
                            }

                            // These controls are looked up on the parent. Once the placeholder is
                            // found, the title and update panel are used without null checks.
                            var childPlaceholder = this.Parent.FindControl("plcChildApp" + subName) as PlaceHolder;
                            var childTitle = this.Parent.FindControl("lblChildAppTitle" + subName) as Label;
                            var childUpdatePanel = this.Parent.FindControl("upChildApp" + subName) as UpdatePanel;
                            if (childPlaceholder != null)
                            {
                                // Clearing first leaves only this child in the placeholder.
                                childPlaceholder.Controls.Clear();
                                childPlaceholder.Controls.Add(childBubble);
                                childTitle.Text = s.surface;

                                // The state is stored on this control before ReloadControl, and
                                // the child opens in edit mode, neither view-only nor new.
                                ChildAppItem = item;
                                ChildIsView = false;
                                ChildIsNew = false;
                                childBubble.ReloadControl(ChildAppItem, ChildIsView, ChildIsNew, false);
                                childUpdatePanel.Update();
                            }

                            // This runs even when no placeholder was found. ScriptManager keeps
                            // one script per type and key in a request.
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myChildAppEdit",
                                                                     "$('#modChildApp" + subName + "').modal();", true);

                        }
                    }
                }
            } //end foreach item found
        }
    }

    protected string getTotalFor(String field, String formatString)
    {
        decimal value = 0;
        // A missing field leaves value at 0, so the formatted zero is returned.
        SurfaceGridTotals.TryGetValue(field, out value);

        return value.ToString(formatString);
    }

    protected string getAverageFor(String field, String formatString)
    {
        decimal value = 0;
        SurfaceGridAverages.TryGetValue(field, out value);

        return value.ToString(formatString);
    }

    private void sumDataTable(DataTable dt)
    {
        try
        {
            if (dt.Rows.Count > 0)
            {
                // The keys are copied because assigning dictionary entries while enumerating Keys
                // would throw.
                List<string> keys = new List<string>(SurfaceGridTotals.Keys);

                //Calculate Total
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Missing columns and empty cells are skipped. A non-numeric cell throws and
                    // ends in the catch below.
                    foreach (string k in keys)
                        if (dt.Columns.Contains(k))
                            if (dt.Rows[i][k].ToString() != "")
                                SurfaceGridTotals[k] += Convert.ToDecimal(dt.Rows[i][k].ToString());
                }

                //Calculate Average
                List<string> keysAvg = new List<string>(SurfaceGridAverages.Keys);
                // Totals accumulate onto existing values. Each average divides by every row, blank
                // cells included: a total of 30 over 4 rows gives 7.5. An average key with no
                // matching total key throws.
                foreach (string k in keysAvg) SurfaceGridAverages[k] = (SurfaceGridTotals[k] / dt.Rows.Count);
            }
        }
        catch (Exception exc)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            // Passing false lets the current response finish instead of ending it immediately.
            Response.Redirect("/error", false);
        }
    }

    private string FindNoteCustomValue(string customValue)
    {
        switch (customValue)
        {
            // The selected id is appended, so Landlords with value 7 gives "Landlords_7". A
            // missing dropdown gives "Landlords_". Values not listed are returned unchanged.
            case "Landlords":
                var ddlLandlord = (DropDownList)pnlSurfaceForm.FindControl("Landlord_LandlordDetails_Landlord");
                var landlordId = ddlLandlord != null ? ddlLandlord.SelectedValue : "";
                customValue = string.Format("{0}_{1}", customValue, landlordId);
                break;

            case "Tenants":
                var ddlTenant = (DropDownList)pnlSurfaceForm.FindControl("Tenant_CurrentTenant_Tenant");
                var tenantId = ddlTenant != null ? ddlTenant.SelectedValue : "";
                customValue = string.Format("{0}_{1}", customValue, tenantId);
                break;

            case "LeaseManagement":
                // Lease notes are keyed by the current item's id rather than by a dropdown.
                var leaseId = SurfaceAppItem.recId;
                customValue = string.Format("{0}_{1}", customValue, leaseId);
                break;

        }

        return customValue;
    }

}
