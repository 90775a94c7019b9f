/*
 * Refreshes the view panel for a surface item and fills grids that list child records of a related
 * surface. ReloadControl fills the view through one of two populate methods and then switches to
 * the view panel. BindChildGrid finds the app's active grid fields that point at a given surface
 * and loads child rows through stored procedures. It binds those rows to repeaters, with
 * aggregates recomputed before each bind, and can open the first row for inline editing or show a
 * single-record form. SetActiveTabForChild climbs the same field hierarchy two levels to record
 * which tab should be active. Failures in each helper go to exception.HandleException and redirect
 * to /error with endResponse false, so the request keeps running.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;
using Telerik.Web.UI;


public partial class controls_surface_custom_SubjectManagement_view : ISurfaceBase
{
    #region "Constants"

    /// <summary>
    /// Application-relative virtual paths, where '~' resolves to the application root, for surface
    /// controls, shared controls and temporary uploads.
    /// </summary>
    private const string surfacePath = "~/controls/surface/";
    private const string controlPath = "~/controls/";
    private const string tempPath = "~/upload/temp/";

    #endregion

    private bool mailSent = false;

    /// <summary>
    /// Acts only on a non-persisting reload of an item with a positive recId, so new or unsaved
    /// items get neither population nor a panel switch.
    /// </summary>
    public override void ReloadControl(oSurfaceItem item, bool isView, bool isNew, bool isPersisting = false)
    {
        handler.ReturnUser();
        
        if (!isPersisting)
        {
            if (item.recId > 0)
            {
                // A published app uses the custom populate routine; the false argument marks this
                // as the top-level item rather than a child form.
                if (SurfaceApp.isPublished)
                    PopulateSurfaceViewCustom(item, false);
                else
                    PopulateSurfaceView(item, false);

                // The panel switch happens only after population, so the view panel is never shown
                // with stale or empty controls.
                TogglePanels("pnlSurfaceView");
            }
        }
    }

    public override void SaveControl(bool finish, bool draft, bool closing)
    {

    }

    /// <summary>
    /// Resets the aggregate columns for surfaceId to zero in SurfaceGridTotals and
    /// SurfaceGridAverages, then has sumDataTable compute sums over surfaceData. Keys that are not
    /// configured keep whatever value an earlier call left in them. If no options row has
    /// showAggregate set, nothing is reset, but the sums still run.
    /// </summary>
    private void SetAggregates(DataTable surfaceData, int surfaceId)
    {
        try
        {
            // Works on the dictionaries returned by the properties and writes them back once all
            // edits are done.
            var dicTotal = SurfaceGridTotals;
            var dicAverage = SurfaceGridAverages;

            // get options: Admin will enter options for whether to show aggregation, and which subset of columns should be aggregated 
            foreach (oSurfaceGridOptions options in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceId.ToString(), "", "pal_", false))
            {
                if (options.showAggregate)
                {
                    // Every aggregate row for the surface is processed once for each options row
                    // with showAggregate set. Repeated passes do no harm because each pass only
                    // sets entries to zero.
                    foreach (oSurfaceGridAggregate agg in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridAggregate), "surfaceId", surfaceId.ToString(), "", "pal_", false))
                    {
                        // Resolves the aggregate's surfaceFieldId to its field record so the
                        // dictionaries can be keyed by column name.
                        foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", agg.surfaceFieldId.ToString(), "", "pal_", false))
                        {

                            // Remove-then-Add stands in for overwriting, because Dictionary.Add
                            // throws on a duplicate key. For example, if two aggregate rows both
                            // point at a field named Cost, Cost ends as 0 in both dictionaries
                            // instead of throwing.
                            if (dicTotal.ContainsKey(field.surfaceFieldName))
                                dicTotal.Remove(field.surfaceFieldName);

                            dicTotal.Add(field.surfaceFieldName, 0);

                            if (dicAverage.ContainsKey(field.surfaceFieldName))
                                dicAverage.Remove(field.surfaceFieldName);

                            dicAverage.Add(field.surfaceFieldName, 0);

                        }
                    }
                }
            }

            // Assigned back through the setters before summing, so sumDataTable sees the zeroed
            // columns.
            SurfaceGridTotals = dicTotal;
            SurfaceGridAverages = dicAverage;

            // create the sums
            sumDataTable(surfaceData);

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// surfaceId names the surface whose records are children. The inner loop takes grid fields of
    /// the current app (SurfaceApp.recId) whose relationalSurface equals that surface's name. For
    /// each such field, the matching panels are located by naming convention and rows are loaded
    /// for the current parent item (SurfaceAppItemId). The result is bound, or shown as a form, and
    /// the owning update panel is refreshed.
    /// </summary>
    private void BindChildGrid(int surfaceId)
    {
        try
        {
            // loop thru all parent surface grids
            foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_", false))
            {
                // loop thru all child surface grids
                foreach (oSurfaceField item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + "," + 1 + "," + (int)pNums.FieldType.Grid, "sequence", "pal_", false))
                {
                    // Declared per grid field, so an update panel found for one field is never
                    // refreshed for the next.
                    UpdatePanel upv = null;
                    // The body runs only if the field's parent record exists. The break at the end
                    // stops after the first parent.
                    foreach (oSurfaceField parentSurfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", item.parentId.ToString(), "", "pal_", false))
                    {
                        // populate child grid
                        if (item.relationalSurface == surface.name)
                        {
                            // Control ids follow a fixed pattern. For app 12 and field Visits the
                            // grid panel is pnlSurfaceGrid_v12_Visits, the form div is divvVisits,
                            // and the update panel uses the parent field's name.
                            HtmlGenericControl divForm = null;

                            Panel pnlGrid = null;
                            Panel pnlCompare = null;
                            Panel pnlForm = null;

                            // init form div
                            if (pnlSurfaceView.FindControl("divv" + item.surfaceFieldName) != null)
                                divForm = (HtmlGenericControl)pnlSurfaceView.FindControl("divv" + item.surfaceFieldName);

                            // init grid panel
                            if (pnlSurfaceView.FindControl("pnlSurfaceGrid_v"  + SurfaceApp.recId + "_" + item.surfaceFieldName) != null)
                                pnlGrid = (Panel)pnlSurfaceView.FindControl("pnlSurfaceGrid_v" + SurfaceApp.recId + "_" + item.surfaceFieldName);

                            if (pnlSurfaceView.FindControl("pnlSurfaceCompare_v" + SurfaceApp.recId + "_" + item.surfaceFieldName) != null)
                                pnlCompare = (Panel)pnlSurfaceView.FindControl("pnlSurfaceCompare_v" + SurfaceApp.recId + "_" + item.surfaceFieldName);

                            if (pnlSurfaceView.FindControl("pnlSurfaceForm_v" + SurfaceApp.recId + "_" + item.surfaceFieldName) != null)
                                pnlForm = (Panel)pnlSurfaceView.FindControl("pnlSurfaceForm_v" + SurfaceApp.recId + "_" + item.surfaceFieldName);

               
                            // init update panel
                            if (pnlSurfaceView.FindControl("upv" + parentSurfaceField.surfaceFieldName) != null)
                                upv = (UpdatePanel)pnlSurfaceView.FindControl("upv" + parentSurfaceField.surfaceFieldName);

                
                            // exit if no grid to display child records in
                            if (divForm == null)
                                break;            

                            // init table
                            DataTable dt = new DataTable();

                            // get relational surface
                            int relationalSurfaceId = 0;
                            // Takes the first surface with the relational name; its object is
                            // reused later for grid options and compare dropdowns.
                            oSurface relationalSurfaceObject = new oSurface();
                            foreach (oSurface result in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", item.relationalSurface, "", "pal_", false))
                            {
                                relationalSurfaceId = result.recId;
                                relationalSurfaceObject = result;
                                break;
                            }

                            // A surface that cannot be found ends processing of this field the
                            // same way a missing div does.
                            if (relationalSurfaceId <= 0)
                                break;    // exit if the relational surface could not be found
                        
                            // get limit
                            int limit = 0;
                            // relationalValues doubles as the row limit; non-numeric text leaves
                            // limit at 0. The value "1" also switches on form mode further down.
                            int.TryParse(item.relationalValues, out limit);


                            // if surface is controlled
                            //if controlled, try choosing only the most recent item, else get all attached items up to limit
                            if (item.isControlled)
                            {
                                // set params
                                List<oDynamicParam>  pList = new List<oDynamicParam>();

                                oDynamicParam p = new oDynamicParam();
                                p.paramDisplayName = "SurfaceID";
                                p.paramObject = relationalSurfaceId;
                                pList.Add(p);

                                p = new oDynamicParam();
                                p.paramDisplayName = "ParentSurfaceItemId";
                                p.paramObject = SurfaceAppItemId;
                                pList.Add(p);

                                p = new oDynamicParam();
                                p.paramDisplayName = "RowLimit";
                                p.paramObject = limit;
                                pList.Add(p);

                                //execute
                                dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceDataSummarized", pList, "pal_", false);
                            }
                            else  // else select all related items
                            {
                                // set params
                                List<oDynamicParam>  pList = new List<oDynamicParam>();

                                oDynamicParam p = new oDynamicParam();
                                p.paramDisplayName = "SurfaceID";
                                p.paramObject = relationalSurfaceId;
                                pList.Add(p);

                                p = new oDynamicParam();
                                p.paramDisplayName = "ParentSurfaceItemId";
                                p.paramObject = SurfaceAppItemId;
                                pList.Add(p);

                                p = new oDynamicParam();
                                p.paramDisplayName = "RowLimit";
                                p.paramObject = limit;
                                pList.Add(p);

                                //execute
                                dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", pList, "pal_", false);

                                // The fallback runs only for non-controlled grids that returned no
                                // rows for the current parent and have defaultToCurrent set.
                                if (dt.Rows.Count == 0 && item.defaultToCurrent)
                                {
                                    if (utils.verifySession("user"))
                                    {
                                        oUser user = (oUser)Session["user"];
                                        int userId = user.recId;
                                    }

                                    // get child items for current year surface item
                                    List<oDynamicParam>  pListCurrent = new List<oDynamicParam>();

                                    // The fallback query passes the outer surface's recId with
                                    // ParentSurfaceItemId 0 and no RowLimit parameter, replacing
                                    // the empty result.
                                    p = new oDynamicParam();
                                    p.paramDisplayName = "SurfaceID";
                                    p.paramObject = surface.recId;
                                    pListCurrent.Add(p);

                                    p = new oDynamicParam();
                                    p.paramDisplayName = "ParentSurfaceItemId";
                                    p.paramObject = 0;
                                    pListCurrent.Add(p);
                                    
                                    //execute
                                    dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", pListCurrent, "pal_", false);
                                }
                            }


                            // bind dt to grid
                            if (pnlGrid != null)
                            {
                                // Each Repeater in the grid panel is bound to the same table, with
                                // aggregates recomputed first. rpt ends up as the last Repeater
                                // found and is used for inline editing.
                                Repeater rpt = null;
                                foreach (Control c in pnlGrid.Controls)
                                {
                                    if (c.GetType() == typeof(Repeater))
                                    {
                                        rpt = (Repeater)c;
                                        SetAggregates(dt, surface.recId);
                                        rpt.DataSource = dt;
                                        rpt.DataBind();

                                    }
                                }

                                //if compare fields are set, show compare panel
                                if (item.isComparable && pnlCompare != null)
                                {
                                    BindCompareDropdowns(relationalSurfaceObject, item.surfaceFieldName);
                                    pnlCompare.Visible = true;
                                    pnlGrid.Visible = false;
                                }
                                else
                                {
                                    //if grid can be edited, show the first item and allow user to do so
                                    if(rpt != null && rpt.Items.Count > 0)
                                    {
                                        // Inline editing needs at least one row, an itemId column,
                                        // and a grid that is neither read-only nor controlled.
                                        if (dt.Rows.Count > 0 && dt.Columns["itemId"] != null && !item.isReadOnly && !item.isControlled)
                                        {
                                            // Only the first options row of the related surface
                                            // counts, because of the unconditional break below.
                                            foreach(oSurfaceGridOptions options in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", relationalSurfaceObject.recId.ToString(), "", "pal_", false))
                                            {
                                                if (options.allowEdit && options.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditType.InlineGrid)
                                                {
                                                    // Assumes row 0 of the table is the data behind
                                                    // repeater item 0, which holds because the repeater
                                                    // was just bound to this table.
                                                    int itemId = int.Parse(dt.Rows[0]["itemId"].ToString());
                                                    RepeaterItem rptItem = rpt.Items[0];
                                                    EditChild(itemId, rptItem, false);

                                                }
                                                break;
                                            }
                                        }
                                    }
                                }
                            }


                            // if we got a grid, that is set to be a form (1), then populate it
                            if (item.relationalValues == "1")
                            {
                                if (pnlForm != null)
                                {
                                    pnlForm.Visible = true;

                                    if (dt.Rows.Count > 0)
                                    {
                                        // DataTable column lookup ignores case, so itemID finds
                                        // the itemId column. Field<int> requires the value to be a
                                        // non-null int.
                                        int itemId = dt.Rows[0].Field<int>("itemID");
                                        oSurfaceItem childItem = new oSurfaceItem();
                                        // If the lookup returns nothing, an empty oSurfaceItem is
                                        // passed on; if it returns several, the last one is used.
                                        foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
                                        {
                                            childItem = surfaceItem;
                                        }
                                        // The true argument populates the child item into the view
                                        // rather than as the top-level item.
                                        PopulateSurfaceView(childItem, true);

                                        //get form update panel
                                        foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", surface.recId + "," + (int)pNums.FieldType.Group, "", "pal_", false))
                                        {
                                            if (pnlSurfaceView.FindControl("upv" + surfaceId.ToString() + sf.surfaceFieldName) != null)
                                                upv = (UpdatePanel)pnlSurfaceView.FindControl("upv" + surfaceId.ToString() + sf.surfaceFieldName );
                                        }
                                    }
                                }
                            }


                            // refresh the update panel for this control
                            if (upv != null)
                                upv.Update();

                            // Only the first matching parent field is processed for each grid
                            // field.
                            break;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Finds the first active grid field of the app that targets surfaceId, then its parent and
    /// grandparent fields. It sets ActiveTabPanel to the ClientID of the li named li_v plus the
    /// grandparent's name. If any link or the li is missing, ActiveTabPanel keeps its previous
    /// value.
    /// </summary>
    private void SetActiveTabForChild(int surfaceId)
    {
        try
        {
            // loop thru all parent surface grids
            foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_", false))
            {
                // loop thru all child surface grids
                foreach (oSurfaceField item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + "," + 1 + "," + (int)pNums.FieldType.Grid, "sequence", "pal_", false))
                {
                    // set active tab
                    if (item.relationalSurface == surface.name)
                    {
                        foreach (oSurfaceField parentSurfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", item.parentId.ToString(), "", "pal_", false))
                        {
                            foreach (oSurfaceField grandparentSurfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", parentSurfaceField.parentId.ToString(), "", "pal_", false))
                            {
                                // The tab list item belongs to the grandparent field. The cast is
                                // safe even when the control is missing, because casting null
                                // yields null.
                                HtmlGenericControl li = (HtmlGenericControl)pnlSurfaceView.FindControl("li_v" + grandparentSurfaceField.surfaceFieldName);

                                if (li != null)
                                    ActiveTabPanel = li.ClientID;

                                break;
                            }
                            break;
                        }
                        // Ends the field loop after the first matching grid field, even when no
                        // parent or grandparent was found.
                        break;
                    }
                }
            }
        }

        catch (Exception ex)

        {
            // Same error path as the other helpers; execution continues after the redirect is
            // queued.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
