/*
 * Rebinds the batch-edit child grids shown on a surface form. For each relational field of the
 * current surface, it finds the child surface by name and checks that surface's grid options for
 * editable batch mode. It then locates the matching panel, loads child rows through one of four
 * data paths, and binds them to the panel's repeater. When the field is neither read-only nor
 * controlled, it opens the first row for editing. Any exception goes to the shared exception
 * handler, and the response redirects to the error page without ending the request.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Linq;
using Telerik.Web.UI;
using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : ISurfaceBase
{

    /// <summary>
    /// Does nothing while SurfaceAppItem is null, and needs the grid panels to already exist inside
    /// pnlSurfaceForm, because fields without a panel are skipped silently.
    /// </summary>
    private void RebindChildGridBatchEdit()
    {
        try
        {
            if (SurfaceAppItem != null)
            {
                // Column names and values are both comma-joined and matched in order, so surface
                // 12 produces the value string "12," followed by the integer of the
                // RelationalSurface enum member.
                foreach (oSurfaceField o in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", SurfaceApp.recId + "," + (int)surfaceFieldTypes.RelationalSurface, "", "pal_", false))
                {
                    oSurface childSurface = new oSurface();
                    // Only the first surface whose name equals the field's relationalSurface is
                    // used; any further matches are ignored by the break.
                    foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", o.relationalSurface, "", "pal_", false))
                    {
                        childSurface = surface;
                        break;
                    }
                    // If no surface matched, childSurface is still the freshly constructed object,
                    // and the field is processed only when that object's recId is positive.
                    if (childSurface.recId > 0)
                    {
                        // Every qualifying options row triggers its own load and bind, so
                        // duplicate batch-edit option rows rebind the same grid more than once.
                        foreach (oSurfaceGridOptions go in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childSurface.recId + "", "", "pal_", false))
                            if (go.allowEdit && go.surfaceGridEditTypeId == (int)surfaceGridEditTypes.BatchEdit)
                            {
                                Panel pnlGrid = null;
                                // The panel ID is built as pnlSurfaceGrid_, the field's surfaceId,
                                // an underscore and the field name, for example
                                // pnlSurfaceGrid_12_Devices.
                                if (pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + o.surfaceId + "_" + o.surfaceFieldName) != null)
                                    pnlGrid = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + o.surfaceId + "_" + o.surfaceFieldName);
                                if (pnlGrid != null)
                                {
                                    int relationalId = 0;
                                    // An empty or non-numeric relationalValues leaves relationalId
                                    // at 0 and does not throw.
                                    int.TryParse(o.relationalValues, out relationalId);
                                    DataTable childTable = new DataTable();

                                    // The two setup-specific branches are tested before the
                                    // generic ones. ReturnSetup is called again for each test.
                                    if (handler.ReturnSetup(false).code == "STUD-1" && SurfaceApp.name == "Profiles" && childSurface.name.EndsWith("DeviceManagement"))
                                    {
                                        List<oDynamicParam> parms = new List<oDynamicParam>();
                                        oDynamicParam opm = new oDynamicParam();
                                        opm.paramDisplayName = "itemId";
                                        opm.paramObject = SurfaceAppItemId;
                                        parms.Add(opm);

                                        childTable = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetDeviceManagerChildData", parms, "pal_", false);
                                        if (pnlGrid != null) pnlGrid.Enabled = false;
                                    }
                                    else if (handler.ReturnSetup(false).code == "STUD-1" && SurfaceApp.name == "ScholarInformation" && childSurface.name.Contains("Mentorship"))
                                    {
                                        List<oDynamicParam> parms = new List<oDynamicParam>();
                                        oDynamicParam SIOParams = new oDynamicParam();
                                        SIOParams.paramDisplayName = "ProfilesItemId";
                                        SIOParams.paramObject = SurfaceAppItemId;
                                        parms.Add(SIOParams);
                                        oDynamicParam option = new oDynamicParam();
                                        option.paramDisplayName = "option";
                                        // The check ignores case, so any field name containing
                                        // mentee sends option "2"; every other name sends "1".
                                        option.paramObject = o.surfaceFieldName.ToUpper().Contains("MENTEE") ? "2" : "1";
                                        parms.Add(option);
                                        childTable = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetMentorshipChildSurfaceData", parms, "pal_", false);
                                    }
                                    else if (o.isControlled)
                                        childTable = xData.GetChildSurfaceQueryDataSummarized(childSurface.recId, SurfaceAppItemId, relationalId, false);
                                    else
                                        childTable = xData.GetChildSurfaceQueryData(childSurface.recId, SurfaceAppItem.recId, relationalId, false);

                                    Repeater rptControl = null;
                                    // Only direct child controls of the panel are searched. If
                                    // several are repeaters, each is bound in turn, and the last
                                    // one is kept for the edit step below.
                                    foreach (Control c in pnlGrid.Controls) if (c.GetType() == typeof(Repeater))
                                        {
                                            rptControl = (Repeater)c;

                                            // Aggregates are set on the same table before binding,
                                            // so the repeater sees them during DataBind.
                                            SetAggregates(childTable, childSurface.recId);

                                            rptControl.DataSource = childTable;
                                            rptControl.DataBind();
                                            // The childButtons session entry is cleared after
                                            // every bind.
                                            utils.disposeSession("childButtons");
                                        }
                                    if (rptControl != null && rptControl.Items.Count > 0 && !o.isReadOnly && !o.isControlled)
                                    {
                                        LinkButton lnkEdit = (LinkButton)rptControl.Items[0].FindControl("lnkEdit");
                                        if (lnkEdit != null)
                                        {
                                            // A CommandArgument that is not an integer makes Parse
                                            // throw, which ends in the catch block and the error
                                            // redirect.
                                            int childRowId = Int32.Parse(lnkEdit.CommandArgument);
                                            RepeaterItem ri = rptControl.Items[0];
                                            EditChild(childRowId, ri, false);
                                        }
                                    }
                                }
                            }
                    }
                }
            }
        }
        catch (Exception exc)
        {
            // The handler receives this method's name and the session user. Setting false on the
            // redirect lets the current request finish instead of aborting the thread.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }


}
