/*
 * Rebinds the editable child grids shown on a form once its parent item is loaded. For each grid
 * field on the current surface, it finds the child surface named by the field, keeps only grids
 * whose options allow editing in Edit mode, and locates the panel that holds the grid. Rows come
 * from one of two stored procedures for special cases, or from a summarized or full child query.
 * They are bound to the panel's repeater, and the first row may then be opened for editing. Any
 * error is logged and the user is sent to the error page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using framework_library;
using framework_business;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : ISurfaceBase
{
    private void RebindChildGridBatchEdit()
    {
        try
        {
            // Child rows are keyed on the loaded parent item, so nothing runs until one exists.
            if (SurfaceAppItem != null)
            {
                // Criteria are passed as comma-separated column names with matching values, here
                // this surface's id and the Grid field type.
                foreach (oSurfaceField item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", SurfaceApp.recId + "," + (int)pNums.FieldType.Grid, "", "pal_", false))
                {
                    // If no surface matches the name, this empty instance remains and the recId
                    // check below decides whether to go on.
                    oSurface childSurface = new oSurface();
                    // Only the first surface with a matching name is used.
                    foreach (object o in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", item.relationalSurface, "", "pal_", false))
                    {
                        childSurface = (oSurface)o;
                        break;
                    }
                    if (childSurface.recId > 0)
                    {
                        foreach (oSurfaceGridOptions gridOption in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childSurface.recId.ToString(), "", "pal_", false))
                        {
                            if (gridOption.allowEdit && gridOption.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditState.Edit)
                            {
                                Panel pnl = null;
                                // The panel id joins surface id and field name; for example,
                                // surface 12 with field "Notes" gives "pnlSurfaceGrid_12_Notes".
                                if (pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + item.surfaceId.ToString() + "_" + item.surfaceFieldName) != null)
                                {
                                    pnl = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + item.surfaceId.ToString() + "_" + item.surfaceFieldName);
                                }
                                if (pnl != null)
                                {
                                    int relationalParentValueId = 0;
                                    // A non-numeric relationalValues leaves the parent value id at
                                    // 0.
                                    int.TryParse(item.relationalValues, out relationalParentValueId);
                                    DataTable dt = new DataTable();
                                    // When the setup code is STUD-1, Profiles device-management
                                    // grids are loaded by stored procedure from the item id, and
                                    // their panel is disabled so they cannot be edited.
                                    if (handler.ReturnSetup(false).code == "STUD-1" && SurfaceApp.name == "Profiles" && childSurface.name.EndsWith("DeviceManagement"))
                                    {
                                        List<oDynamicParam> dParams = new List<oDynamicParam>();
                                        oDynamicParam devParam = new oDynamicParam();
                                        devParam.paramDisplayName = "itemId";
                                        devParam.paramObject = SurfaceAppItemId;
                                        dParams.Add(devParam);
                                        dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetDeviceManagerChildData", dParams, "pal_", false);
                                        if (pnl != null) pnl.Enabled = false;
                                    }
                                    else if (handler.ReturnSetup(false).code == "STUD-1" && SurfaceApp.name == "ScholarInformation" && childSurface.name.Contains("Mentorship"))
                                    {
                                        List<oDynamicParam> mParams = new List<oDynamicParam>();
                                        oDynamicParam mentParam = new oDynamicParam();
                                        mentParam.paramDisplayName = "ProfilesItemId";
                                        mentParam.paramObject = SurfaceAppItemId;
                                        mParams.Add(mentParam);
                                        oDynamicParam mentParam2 = new oDynamicParam();
                                        mentParam2.paramDisplayName = "option";
                                        // The option is "2" when the field name contains MENTEE in
                                        // any letter case, and "1" otherwise.
                                        mentParam2.paramObject = item.surfaceFieldName.ToUpper().Contains("MENTEE") ? "2": "1";
                                        mParams.Add(mentParam2);
                                        dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetMentorshipChildSurfaceData", mParams, "pal_", false);

                                    }
                                    else if (item.isControlled)
                                    {
                                        // Controlled fields use the summarized query keyed on
                                        // SurfaceAppItemId, while other fields use the full query
                                        // keyed on SurfaceAppItem.recId.
                                        dt = xData.GetChildSurfaceQueryDataSummarized(childSurface.recId, SurfaceAppItemId, relationalParentValueId, false);
                                    }
                                    else
                                    {
                                        dt = xData.GetChildSurfaceQueryData(childSurface.recId, SurfaceAppItem.recId, relationalParentValueId, false);
                                    }
                                    Repeater rpt = null;
                                    foreach (Control ctl in pnl.Controls)
                                    {
                                        // Only an exact Repeater type matches, not a subclass. If
                                        // the panel holds several repeaters, each is bound and the
                                        // last one stays in rpt.
                                        if (ctl.GetType() == typeof(Repeater))
                                        {
                                            rpt = (Repeater)ctl;
                                            SetAggregates(dt, childSurface.recId);
                                            rpt.DataSource = dt;
                                            rpt.DataBind();
                                            // The stored child buttons are cleared from session
                                            // after each bind.
                                            utils.disposeSession("childButtons");
                                        }
                                    }
                                    // The first row is opened for editing only when rows exist and
                                    // the field is neither read-only nor controlled.
                                    if (rpt != null && rpt.Items.Count > 0 && !item.isReadOnly && !item.isControlled)
                                    {
                                        LinkButton cmd = (LinkButton)rpt.Items[0].FindControl("lnkEdit");
                                        if (cmd != null)
                                        {
                                            // int.Parse throws on a non-numeric argument, and that
                                            // error is handled by the catch below.
                                            int argument = int.Parse(cmd.CommandArgument);
                                            RepeaterItem currItem = rpt.Items[0];
                                            EditChild(argument, currItem, false);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (System.Exception err)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            // Passing false lets the current response finish without being ended at once.
            Response.Redirect("/error", false);
        }
    }
}
