/*
 * Opens a child surface for editing in a modal, formats grid footer totals and averages, adds up
 * those totals and averages from a DataTable, and builds a keyed note value. PersistChildEdit
 * finds the item's surface and its grid options, and for Modal edit types it loads that surface's
 * control, links it to this surface, and shows it in a modal on the parent. sumDataTable adds onto
 * whatever the totals dictionary already holds, so its keys must be set up first, and it must run
 * before getTotalFor and getAverageFor can show non-zero values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using framework_business;
using framework_library;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using pSurfaceGridEditType = framework_business.pNums.SurfaceGridEditType;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : ISurfaceBase
{
    /// <summary>
    /// An itemId of zero or less does nothing.
    /// </summary>
    private void PersistChildEdit(int itemId)
    {
        if (itemId > 0)
        {
            foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                foreach (oSurfaceGridOptions surfaceOption in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceItem.surfaceId.ToString(), "", "pal_", false))
                {
                    // The stored integer is cast to the edit type enum, and only the Modal edit
                    // type opens a child here.
                    pSurfaceGridEditType editType = (pSurfaceGridEditType)Enum.ToObject(typeof(pSurfaceGridEditType), surfaceOption.surfaceGridEditTypeId);
                    if (editType == pSurfaceGridEditType.Modal)
                    {
                        foreach (oSurface subSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceItem.surfaceId.ToString(), "", "pal_", false))
                        {
                            // LoadControl needs the .ascx file on disk, so it is generated first
                            // when it is missing.
                            if (!File.Exists(Server.MapPath(surfacePath + subSurface.name + ".ascx")))
                                BuildControl(subSurface);

                            ISurfaceBase ctlSurface = (ISurfaceBase)LoadControl(surfacePath + subSurface.name + ".ascx");
                            // Adding the item's recId to the name keeps control IDs unique per
                            // item, for example surface "Grades" and item 42 give "Grades42".
                            ctlSurface.ID = subSurface.name + surfaceItem.recId;

                            ctlSurface.SurfaceApp = subSurface;
                            // The child keeps this surface's item and surface ids as its parent
                            // link.
                            ctlSurface.ParentSurfaceItemId = SurfaceAppItemId;
                            ctlSurface.ParentSurfaceId = SurfaceApp.recId;
                            ctlSurface.SurfaceAppItem = surfaceItem;
                            ctlSurface.SurfaceAppItemId = surfaceItem.recId;
                            ctlSurface.IsChildSurface = true;

                            Panel pnlSurfaceFieldModal = (Panel)ctlSurface.FindControl("pnlSurfaceFieldModal");
                            // The child's own modal panel is hidden because the child already sits
                            // inside the parent's modal.
                            if (pnlSurfaceFieldModal != null) pnlSurfaceFieldModal.Visible = false;

                            var subChildSuffix = string.Empty;
                            // When this control is itself a child, the "Sub" placeholder, label
                            // and panel are used, so the nested child opens in a second modal and
                            // does not replace the one showing this control.
                            if (IsChildSurface)
                            {
                                subChildSuffix = "Sub";
                                ctlSurface.IsSubChildSurface = true;
                            }

                            PlaceHolder plcChildApp = Parent.FindControl("plcChildApp" + subChildSuffix) as PlaceHolder;
                            Label lblChildAppTitle = Parent.FindControl("lblChildAppTitle" + subChildSuffix) as Label;
                            UpdatePanel upChildApp = Parent.FindControl("upChildApp" + subChildSuffix) as UpdatePanel;
                            if (plcChildApp != null)
                            {
                                // Clearing first leaves exactly one child control in the
                                // placeholder.
                                plcChildApp.Controls.Clear();
                                plcChildApp.Controls.Add(ctlSurface);
                                lblChildAppTitle.Text = subSurface.surface;
                                ChildAppItem = surfaceItem;
                                // Both flags false means the child opens as an edit of an existing
                                // item, not a view or a new record.
                                ChildIsView = false;
                                ChildIsNew = false;
                                ctlSurface.ReloadControl(ChildAppItem, ChildIsView, ChildIsNew, false);
                                upChildApp.Update();
                            }
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myChildAppEdit", "$('#modChildApp" + subChildSuffix + "').modal();", true);
                        }
                    }
                }
            }
        }
    }

    protected string getTotalFor(string field, string formatString)
    {
        decimal total;
        total = 0;
        // A field with no entry leaves the out value at 0, so it prints as a formatted zero.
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

    private void sumDataTable(DataTable dt)
    {
        try
        {
            // An empty table leaves the averages unchanged, which also avoids dividing by zero
            // rows.
            if (dt.Rows.Count > 0)
            {
                // The keys are copied because changing dictionary values while enumerating its
                // Keys collection would throw.
                List<string> fields = new List<string>(SurfaceGridTotals.Keys);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    foreach (string field in fields)
                        if (dt.Columns.Contains(field) && dt.Rows[i][field].ToString() != "")
                            SurfaceGridTotals[field] += Convert.ToDecimal(dt.Rows[i][field].ToString());
                }

                // Each average is its total divided by all rows, blank cells included: "10", "",
                // "5" give a total of 15 and an average of 15 / 3 = 5. Every average key must also
                // be a totals key.
                List<string> averages = new List<string>(SurfaceGridAverages.Keys);
                foreach (string field in averages)
                    SurfaceGridAverages[field] = SurfaceGridTotals[field] / dt.Rows.Count;
            }
        }
        catch (Exception ex)
        {
            // A failure, such as a non-numeric cell, is logged and then redirects to /error;
            // passing false means the response is not ended right away.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    private string FindNoteCustomValue(string customValue)
    {
        switch (customValue)
        {
            // Landlord and tenant notes are keyed by the selected dropdown value: selected value 7
            // gives "Landlords_7", and a missing dropdown gives "Landlords_". Any other value is
            // returned unchanged.
            case "Landlords":
                var ddlLandlord = (DropDownList)pnlSurfaceForm.FindControl("Landlord_LandlordDetails_Landlord");
                string landlordId = ddlLandlord != null ? ddlLandlord.SelectedValue : "";
                customValue = string.Format("{0}_{1}", customValue, landlordId);
                break;
            case "Tenants":
                var ddlTenant = (DropDownList)pnlSurfaceForm.FindControl("Tenant_CurrentTenant_Tenant");
                string tenantId = ddlTenant != null ? ddlTenant.SelectedValue : "";
                customValue = string.Format("{0}_{1}", customValue, tenantId);
                break;
            case "LeaseManagement":
                // Lease notes are keyed by the current item's recId instead of by a dropdown.
                int itemId = SurfaceAppItem.recId;
                customValue = string.Format("{0}_{1}", customValue, itemId);
                break;
        }

        return customValue;
    }
}
