/*
 * Opens a child surface for editing inside a modal, sums and averages grid columns from a
 * DataTable, and builds note keys from form selections. PersistChildEdit reads the child item, its
 * grid options and its surface, then loads the child control and puts it into placeholders on the
 * parent. sumDataTable adds each row's values onto whatever SurfaceGridTotals already holds and
 * then derives SurfaceGridAverages from those totals. getTotalFor and getAverageFor read those two
 * dictionaries, so they show sums only after sumDataTable has run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using Telerik.Web.UI;
using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : ISurfaceBase
{
    #region Methods

    /// <summary>
    /// Does nothing when itemId is zero or negative.
    /// </summary>
    private void PersistChildEdit(Int32 itemId)
    {
        if (itemId > 0)
        {
            foreach (oSurfaceItem childItem in
                xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                foreach (oSurfaceGridOptions gridOption in
                    xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childItem.surfaceId.ToString(), "", "pal_", false))
                {
                    pNums.SurfaceGridEditType editType =
                        (pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), gridOption.surfaceGridEditTypeId);

                    // Only grid options whose edit type is Surface open a child control; any other
                    // edit type is passed over.
                    if (editType == pNums.SurfaceGridEditType.Surface)
                    {
                        foreach (oSurface surface in
                            xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", childItem.surfaceId.ToString(), "", "pal_", false))
                        {
                            // LoadControl needs the .ascx file on disk, so BuildControl generates
                            // it first when it is missing.
                            if (!File.Exists(Server.MapPath(surfacePath + surface.name + ".ascx")))
                                BuildControl(surface);

                            ISurfaceBase childSurface = (ISurfaceBase)LoadControl(surfacePath + surface.name + ".ascx");

                            // The ID joins the surface name and the item recId, for example
                            // "Notes" and 42 give "Notes42", so each item's control gets its own
                            // ID.
                            childSurface.ID = surface.name + childItem.recId;
                            childSurface.SurfaceApp = surface;
                            childSurface.ParentSurfaceItemId = this.SurfaceAppItemId;
                            childSurface.ParentSurfaceId = this.SurfaceApp.recId;
                            childSurface.SurfaceAppItem = childItem;
                            childSurface.SurfaceAppItemId = childItem.recId;
                            childSurface.IsChildSurface = true;

                            // Hides the child's own field modal, because the child is already
                            // being shown inside the parent's modal.
                            Panel pnlSurfaceFieldModal = (Panel)childSurface.FindControl("pnlSurfaceFieldModal");

                            if (pnlSurfaceFieldModal != null)
                                pnlSurfaceFieldModal.Visible = false;

                            String childAppSuffix = String.Empty;

                            // A surface that is itself a child uses the "Sub" set of parent
                            // controls and the "#modChildAppSub" modal, so a nested edit does not
                            // replace the first-level child.
                            if (this.IsChildSurface)
                            {
                                childAppSuffix = "Sub";
                                childSurface.IsSubChildSurface = true;
                            }

                            PlaceHolder plcChildApp =
                                this.Parent.FindControl("plcChildApp" + childAppSuffix) as PlaceHolder;

                            Label lblChildAppTitle =
                                this.Parent.FindControl("lblChildAppTitle" + childAppSuffix) as Label;

                            UpdatePanel upChildApp =
                                this.Parent.FindControl("upChildApp" + childAppSuffix) as UpdatePanel;

                            // When the placeholder is found, the title label and update panel with
                            // the same suffix are used without null checks.
                            if (plcChildApp != null)
                            {
                                plcChildApp.Controls.Clear();
                                plcChildApp.Controls.Add((Control)childSurface);
                                lblChildAppTitle.Text = surface.surface;

                                this.ChildAppItem = childItem;
                                this.ChildIsView = false;
                                this.ChildIsNew = false;

                                // The child is reloaded in edit mode, meaning neither view-only
                                // nor new.
                                childSurface.ReloadControl(
                                    this.ChildAppItem,
                                    this.ChildIsView,
                                    this.ChildIsNew,
                                    false);

                                upChildApp.Update();
                            }

                            // This calls the Bootstrap modal() function on the client to open the
                            // dialog, whether or not a placeholder was found.
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myChildAppEdit", "$('#modChildApp" + childAppSuffix + "').modal();", true);
                        }
                    }
                }
            }
        }
    }
    
    protected String getTotalFor(String field, String formatString)
    {
        Decimal value = 0.0m;
        // A field with no entry leaves value at 0, so a format of "N2" gives "0.00".
        SurfaceGridTotals.TryGetValue(field, out value);
        return value.ToString(formatString);
    }

    protected String getAverageFor(String field, String formatString)
    {
        Decimal value = 0.0m;
        SurfaceGridAverages.TryGetValue(field, out value);
        return value.ToString(formatString);
    }

    private void sumDataTable(DataTable dt)
    {
        try
        {
            if (dt.Rows.Count > 0)
            {
                // The keys are copied to a list because changing dictionary values while looping
                // over Keys directly would throw.
                List<String> keys = new List<String>(this.SurfaceGridTotals.Keys);

                for (Int32 i = 0; i < dt.Rows.Count; i++)
                {
                    foreach (String key in keys)
                    {
                        // Columns that are missing and blank cells are skipped. Text that is not
                        // numeric makes Convert throw, which leads to the catch block.
                        if (dt.Columns.Contains(key) && dt.Rows[i][key].ToString() != "")
                            this.SurfaceGridTotals[key] += Convert.ToDecimal(dt.Rows[i][key].ToString());
                    }
                }

                List<String> avgKeys = new List<String>(this.SurfaceGridAverages.Keys);

                // Each average divides by the full row count, blank cells included: a total of 30
                // over 3 rows gives 10. An average key that has no matching total key throws.
                foreach (String key in avgKeys)
                    this.SurfaceGridAverages[key] = this.SurfaceGridTotals[key] / dt.Rows.Count;
            }
        }
        catch (Exception ex)
        {
            // Logs the error and then redirects with false, so the rest of the request still runs.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Adds a suffix to the three known note keys, for example "Tenants" with selection "17" gives
    /// "Tenants_17". Any other value is returned unchanged.
    /// </summary>
    private String FindNoteCustomValue(String customValue)
    {
        if (customValue == "Landlords")
        {
            DropDownList ddlLandlord = (DropDownList)pnlSurfaceForm.FindControl("Landlord_LandlordDetails_Landlord");
            // When the dropdown is missing, the result ends in an underscore, as in "Landlords_".
            String suffix = ddlLandlord != null ? ddlLandlord.SelectedValue : "";
            customValue = String.Format("{0}_{1}", customValue, suffix);
        }

        if (customValue == "Tenants")
        {
            DropDownList ddlTenant = (DropDownList)pnlSurfaceForm.FindControl("Tenant_CurrentTenant_Tenant");
            String suffix = ddlTenant != null ? ddlTenant.SelectedValue : "";
            customValue = String.Format("{0}_{1}", customValue, suffix);
        }

        if (customValue == "LeaseManagement")
        {
            // Lease notes are keyed by the current item's recId instead of a dropdown selection.
            Int32 suffix = this.SurfaceAppItem.recId;
            customValue = String.Format("{0}_{1}", customValue, suffix);
        }

        return customValue;
    }

    #endregion
}
