/*
 * Shows a saved item in view mode and fills the grids of related child surfaces. ReloadControl
 * fills the view only for a stored item when it is not persisting, and picks the custom or default
 * populate routine by the published flag. BindChildGrid matches the app's active group-container
 * fields to a surface by name, finds their view controls by naming convention, loads child rows
 * through stored procedures, binds them to repeaters after resetting aggregates, and can open the
 * first row for editing or show a single-record form. SetActiveTabForChild uses the same name
 * match to record which tab holds that group. Errors are logged and the response is redirected to
 * /error without ending it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Reflection;
using Telerik.Web.UI;

using framework_library;
using framework_business;

public partial class controls_surface_custom_ExaminationDocumentPack_view : ISurfaceBase
{
    /// <summary>
    /// Hides the base Profile with a typed cast of the context profile, so a profile of any other
    /// type throws InvalidCastException on access.
    /// </summary>
    protected new DefaultProfile Profile { get { return (DefaultProfile)base.Context.Profile; } }
    protected new ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)base.Context.ApplicationInstance; } }

    /// <summary>
    /// Does nothing when isPersisting is true or item.recId is 0 or negative, so an item that is
    /// not stored is never populated here.
    /// </summary>
    public override void ReloadControl(oSurfaceItem item, bool isView, bool isNew, bool isPersisting = false)
    {
        // Runs before the guard, so it happens even when no view is populated.
        handler.ReturnUser();
        if (isPersisting == false && item.recId > 0)
        {
            if (SurfaceApp.isPublished)
                PopulateSurfaceViewCustom(item);
            else
                PopulateSurfaceView(item);

                // Runs after either populate call and switches the visible panel by its id.
                TogglePanels("pnlSurfaceView");
        }
    }
    public override void SaveControl(Boolean finish, Boolean draft, Boolean closing)
    {
    }
    /// <summary>
    /// Zeroes the total and average entries for each field named by the surface's aggregate rows,
    /// then sums surfaceData. The reset happens only when a grid options row for the surface has
    /// showAggregate set, and keys not named by an aggregate keep their old values.
    /// </summary>
    private void SetAggregates(DataTable surfaceData, int surfaceId)
    {
        try
        {
            // reset dictionaries
            Dictionary<string, decimal> aSurfaceGridTotals = this.SurfaceGridTotals;
            Dictionary<string, decimal> aSurfaceGridAverages = this.SurfaceGridAverages;

            foreach (oSurfaceGridOptions options in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceId.ToString()))
            {
                if (options.showAggregate)
                {
                    foreach (oSurfaceGridAggregate aggregate in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridAggregate), "surfaceId", surfaceId.ToString()))
                    {
                        foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", aggregate.surfaceFieldId.ToString()))
                        {
                            // Remove then Add sets the key to 0 without the ArgumentException that
                            // Add throws on a duplicate key, which matters when several options
                            // rows repeat the inner loops.
                            if (aSurfaceGridTotals.ContainsKey(field.surfaceFieldName))
                                aSurfaceGridTotals.Remove(field.surfaceFieldName);
                            aSurfaceGridTotals.Add(field.surfaceFieldName, 0);

                            if (aSurfaceGridAverages.ContainsKey(field.surfaceFieldName))
                                aSurfaceGridAverages.Remove(field.surfaceFieldName);
                            aSurfaceGridAverages.Add(field.surfaceFieldName, 0);

                        }
                    }
                }
            }

            // Writes the same dictionary instances back through the properties before sumDataTable
            // reads them.
            this.SurfaceGridTotals = aSurfaceGridTotals;
            this.SurfaceGridAverages = aSurfaceGridAverages;
            // end reset dictionaries
            sumDataTable(surfaceData);

        }
        catch (Exception ex)
        {
            // Redirect with false does not end the response, so the page lifecycle goes on after
            // this method returns.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// For each active group container whose relationalSurface equals the given surface's name,
    /// loads that child surface's rows and binds them into controls under pnlSurfaceView.
    /// </summary>
    private void BindChildGrid(int surfaceId)
    {
        try
        {
            // If no surface has this recId, nothing is bound.
            foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString()))
            {
                // The criteria columns and values are comma-joined in the same order. For
                // SurfaceApp.recId 12 the values are "12,1," followed by the group-container type
                // value, and results come back ordered by sequence.
                foreach (oSurfaceField relatedChild in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + "," + 1 + "," + (int)eFieldType.groupContainer, "sequence"))
                {
                    // Declared per group so that the parent lookup can set it and the radio-button
                    // lookup below can replace it.
                    UpdatePanel updatePanel = null;

                    // The field whose recId equals the group's parentId names the update panel
                    // "upv" + its name. If that lookup returns nothing, the group is skipped.
                    foreach (oSurfaceField parentChild in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", relatedChild.parentId.ToString()))
                    {
                        if (relatedChild.relationalSurface == surface.name)
                        {
                            HtmlGenericControl hgc = null;
                            Panel pnlSurfaceGrid = null;
                            Panel pnlSurfaceCompare = null;
                            Panel formTableChild = null;

                            // Ids follow a fixed pattern. For app 12 and field "Results" the grid
                            // panel id is "pnlSurfaceGrid_v12_Results" and the wrapper is
                            // "divvResults".
                            if (pnlSurfaceView.FindControl("divv" + relatedChild.surfaceFieldName) != null)
                                hgc = (HtmlGenericControl)pnlSurfaceView.FindControl("divv" + relatedChild.surfaceFieldName);

                            if (pnlSurfaceView.FindControl("pnlSurfaceGrid_v" + SurfaceApp.recId + "_" + relatedChild.surfaceFieldName) != null)
                                pnlSurfaceGrid = (Panel)pnlSurfaceView.FindControl("pnlSurfaceGrid_v" + SurfaceApp.recId + "_" + relatedChild.surfaceFieldName);

                            if (pnlSurfaceView.FindControl("pnlSurfaceCompare_v" + SurfaceApp.recId + "_" + relatedChild.surfaceFieldName) != null)
                                pnlSurfaceCompare = (Panel)pnlSurfaceView.FindControl("pnlSurfaceCompare_v" + SurfaceApp.recId + "_" + relatedChild.surfaceFieldName);

                            if (pnlSurfaceView.FindControl("pnlSurfaceForm_v" + SurfaceApp.recId + "_" + relatedChild.surfaceFieldName) != null)
                                formTableChild = (Panel)pnlSurfaceView.FindControl("pnlSurfaceForm_v" + SurfaceApp.recId + "_" + relatedChild.surfaceFieldName);

                            if (pnlSurfaceView.FindControl("upv" + parentChild.surfaceFieldName) != null)
                                updatePanel = (UpdatePanel)pnlSurfaceView.FindControl("upv" + parentChild.surfaceFieldName);

                            // Without the wrapper div the group is skipped, and its update panel
                            // is not refreshed.
                            if (hgc == null) break;

                            DataTable childSurfaceItemIds = new DataTable();
                            int childSurfaceId = 0;
                            oSurface childSurface = new oSurface();

                            // Takes the first surface with the related name. If none exists,
                            // childSurfaceId stays 0 and the group is skipped.
                            foreach (oSurface aSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", relatedChild.relationalSurface))
                            {
                                childSurfaceId = aSurface.recId;
                                childSurface = aSurface;
                                break;
                            }
                            if (childSurfaceId <= 0) break;

                            // A relationalValues value that is not numeric leaves rowlimit at 0.
                            // For example "abc" gives 0 and "5" gives 5.
                            int rowlimit = 0;
                            int.TryParse(relatedChild.relationalValues, out rowlimit);

                            // Controlled groups read from the summarized procedure and never take
                            // the default-to-current fallback.
                            if (relatedChild.isControlled)
                            {
                                List<oDynamicParam> parameters = new List<oDynamicParam>();

                                parameters.Add(new oDynamicParam { paramDisplayName = "SurfaceID", paramObject = childSurfaceId });
                                parameters.Add(new oDynamicParam { paramDisplayName = "ParentSurfaceItemId", paramObject = SurfaceAppItemId });
                                parameters.Add(new oDynamicParam { paramDisplayName = "RowLimit", paramObject = rowlimit });

                                childSurfaceItemIds = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceDataSummarized", parameters);
                            }
                            else
                            {
                                List<oDynamicParam> parameters = new List<oDynamicParam>();

                                parameters.Add(new oDynamicParam { paramDisplayName = "SurfaceID", paramObject = childSurfaceId });
                                parameters.Add(new oDynamicParam { paramDisplayName = "ParentSurfaceItemId", paramObject = SurfaceAppItemId });
                                parameters.Add(new oDynamicParam { paramDisplayName = "RowLimit", paramObject = rowlimit });

                                childSurfaceItemIds = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", parameters);

                                // When no child rows come back and defaultToCurrent is set, the
                                // query runs again with the parent surface's own id,
                                // ParentSurfaceItemId 0 and no RowLimit parameter.
                                if (childSurfaceItemIds.Rows.Count == 0 && relatedChild.defaultToCurrent)
                                {
                                    List<oDynamicParam> parameters2 = new List<oDynamicParam>();

                                    parameters2.Add(new oDynamicParam { paramDisplayName = "SurfaceID", paramObject = surface.recId });
                                    parameters2.Add(new oDynamicParam { paramDisplayName = "ParentSurfaceItemId", paramObject = 0 });

                                    childSurfaceItemIds = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", parameters2);
                                }
                            }

                            if (pnlSurfaceGrid != null)
                            {
                                Repeater repeater = null;
                                // Only direct children are scanned. Each Repeater gets the
                                // aggregate reset (keyed on surface.recId) and a bind, and the
                                // last one found is kept for the edit check.
                                foreach (Control c in pnlSurfaceGrid.Controls)
                                {
                                    if (c.GetType() == typeof(Repeater))
                                    {
                                        repeater = (Repeater)c;
                                        SetAggregates(childSurfaceItemIds, surface.recId);
                                        repeater.DataSource = childSurfaceItemIds;
                                        repeater.DataBind();
                                    };
                                }

                                // In compare mode the compare panel replaces the grid and the
                                // expand-to-edit step below is skipped.
                                if (relatedChild.isComparable && pnlSurfaceCompare != null)
                                {
                                    BindCompareDropdowns(childSurface, relatedChild.surfaceFieldName);

                                    pnlSurfaceCompare.Visible = true;
                                    pnlSurfaceGrid.Visible = false;
                                }
                                else
                                if (repeater != null &&
                                    repeater.Items.Count > 0 &&
                                    childSurfaceItemIds.Rows.Count > 0 &&
                                    childSurfaceItemIds.Columns["itemId"] != null &&
                                    !relatedChild.isReadOnly &&
                                    !relatedChild.isControlled
                                    )
                                    foreach (oSurfaceGridOptions options in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childSurface.recId.ToString()))
                                    {
                                        // Reached only if the repeater bound items, the table has
                                        // rows and an itemId column, and the group is neither
                                        // read-only nor controlled. It then opens the first row
                                        // inline through EditChild.
                                        if (options.allowEdit && options.surfaceGridEditTypeId == (int)eSurfaceGridEditDisplayType.Expand)
                                        {
                                            //I know itemId immediately so let's go straight to children.
                                            int SurfaceItemIdInRepeater = int.Parse(childSurfaceItemIds.Rows[0]["itemId"].ToString());
                                            EditChild(SurfaceItemIdInRepeater, repeater.Items[0], false);
                                        }
                                        // Only the first grid options row of the child surface is
                                        // considered, whatever its settings.
                                        break;
                                    }
                            }

                            // The value "1", which also gives a row limit of 1, means a
                            // single-record form: the form panel is shown even when there are no
                            // rows, but it is filled only when a row exists.
                            if (relatedChild.relationalValues == "1" && formTableChild != null)
                            {
                                formTableChild.Visible = true;

                                if (childSurfaceItemIds.Rows.Count > 0)
                                {
                                    // Field<int> throws on DBNull or a non-int column, and the
                                    // outer catch then redirects to /error.
                                    int childsurfaceItemId = childSurfaceItemIds.Rows[0].Field<int>("itemID");

                                    oSurfaceItem item = new oSurfaceItem();
                                    // The last matching item wins. If none matches, an empty
                                    // oSurfaceItem is passed on.
                                    foreach (oSurfaceItem aItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", childsurfaceItemId.ToString()))
                                        item = aItem;

                                    PopulateSurfaceView(item, true);

                                    // see if we got any updatepanels for this item with a modified surfaceFieldName
                                    foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", surface.recId + "," + (int)eFieldType.radioButton))
                                    {
                                        // Radio-button panels carry the surface id before the
                                        // field name. For surfaceId 7 and field "Pass" the id is
                                        // "upv7Pass", and the last match found replaces the panel
                                        // chosen earlier.
                                        if (pnlSurfaceView.FindControl("upv" + surfaceId.ToString() + field.surfaceFieldName) != null)
                                            updatePanel = (UpdatePanel)pnlSurfaceView.FindControl("upv" + surfaceId.ToString() + field.surfaceFieldName);
                                    }
                                }
                            }
                            // Any of the lookups may have found no panel, so Update runs only on
                            // one that exists.
                            if (updatePanel != null)
                                updatePanel.Update();
                            // Ends the parent loop after handling one group, and the outer loop
                            // goes on to the next group container.
                            break;
                        }

                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Walks up two levels, from the group to its parent and then to that parent's parent, and
    /// stores the ClientID of the "li_v" + name tab in ActiveTabPanel. If the tab is missing,
    /// ActiveTabPanel is left unchanged.
    /// </summary>
    private void SetActiveTabForChild(int surfaceId)
    {
        try
        {
            foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString()))
            {

                foreach (oSurfaceField relatedChild in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + "," + 1 + "," + (int)eFieldType.groupContainer, "sequence"))
                {
                    if (relatedChild.relationalSurface == surface.name)
                    {
                        foreach (oSurfaceField parentChild in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", relatedChild.parentId.ToString()))
                        {
                            foreach (oSurfaceField childTabs in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", parentChild.parentId.ToString()))
                            {
                                HtmlGenericControl tab = (HtmlGenericControl)pnlSurfaceView.FindControl("li_v" + childTabs.surfaceFieldName);
                                if (tab == null) break;
                                ActiveTabPanel = tab.ClientID;
                                break;
                            }
                            break;
                        }
                        // Only the first group container that matches the surface name sets the
                        // tab, and later matches are ignored.
                        break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
