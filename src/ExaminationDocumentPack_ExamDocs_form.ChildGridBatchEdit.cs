/*
 * Rebinds every batch-editable child grid on the current form for the loaded parent record. For
 * each Grid-type field of this surface, it finds the related child surface by name and reads that
 * surface's grid options. If the options allow in-grid editing, it looks up the panel built
 * earlier under pnlSurfaceForm, loads the child rows and binds them to each Repeater in that
 * panel. Rows come from stored procedures for two STUD-1 cases, and otherwise from summarized or
 * plain child-surface queries. When rows exist and the field is editable and not controlled, the
 * first row is opened through EditChild, and any exception is logged before redirecting to the
 * error page.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

using framework_library;
using framework_business;
using System.Web.Configuration;
using Telerik.Web.UI;

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : ISurfaceBase
    {
		/// <summary>
		/// Container searched for the generated child grid panels, whose IDs follow the pattern
		/// pnlSurfaceGrid_{surfaceId}_{fieldName}.
		/// </summary>
		protected System.Web.UI.WebControls.Panel pnlSurfaceForm;
		private void RebindChildGridBatchEdit()
        {
            try
            {
                // Without a loaded parent item there is no record to fetch children for, so
                // nothing is rebound.
                if (SurfaceAppItem != null)
                {
                    // Criteria names and values are paired by position in comma-separated strings,
                    // so surfaceId matches this surface's recId and surfaceFieldTypeId matches the
                    // Grid field type.
                    foreach (oSurfaceField s in xData.GetTypedByCriteriaSpecific(
                        "recId"
                        , typeof(oSurfaceField)
                        , "surfaceId,surfaceFieldTypeId"
                        , SurfaceApp.recId + "," + (int)pNums.FieldType.Grid
                        , ""
                        , "pal_"
                        , false))
                    {
                        // Only the first surface whose name equals relationalSurface is kept, and
                        // the recId check below skips the field when no usable surface was found.
                        oSurface childSurface = new oSurface();
                        foreach (object o in xData.GetTypedByCriteriaSpecific(
                            "recId"
                            , typeof(oSurface)
                            , "name"
                            , s.relationalSurface
                            , ""
                            , "pal_"
                            , false))
                        {
                            childSurface = (oSurface)o;
                            break;
                        }

                        if (childSurface.recId > 0)
                        {
                            foreach (oSurfaceGridOptions gridOptions in xData.GetTypedByCriteriaSpecific(
                                "recId"
                                , typeof(oSurfaceGridOptions)
                                , "surfaceId"
                                , childSurface.recId.ToString()
                                , ""
                                , "pal_"
                                , false))
                            {
                                // Only grids that allow editing and use the in-grid edit type are
                                // rebound here.
                                if (gridOptions.allowEdit && gridOptions.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditType.Grid) //batch edit
                                {
                                    System.Web.UI.WebControls.Panel panelChildSurfaceContents = null;

                                    // The ID must match the one used when the panel was created;
                                    // for example, surface 12 with field "Devices" gives
                                    // "pnlSurfaceGrid_12_Devices".
                                    if (pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + s.surfaceId.ToString() + "_" + s.surfaceFieldName) != null)
                                    {
                                        panelChildSurfaceContents = (System.Web.UI.WebControls.Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + s.surfaceId.ToString() + "_" + s.surfaceFieldName);
                                    }

                                    if (panelChildSurfaceContents != null)
                                    {
                                        int maxCount = 0;
                                        // relationalValues is passed to the queries as maxCount,
                                        // and a non-numeric value leaves it at 0 because TryParse
                                        // fails.
                                        int.TryParse(s.relationalValues, out maxCount);

                                        DataTable childData = new DataTable();

                                        // For setup STUD-1 on the Profiles surface,
                                        // device-management children come from a stored procedure
                                        // keyed by the parent item id, and the panel is disabled.
                                        if (handler.ReturnSetup(false).code == "STUD-1" && SurfaceApp.name == "Profiles" && childSurface.name.EndsWith("DeviceManagement"))
                                        {
                                            List<oDynamicParam> innerParams = new List<oDynamicParam>();

                                            oDynamicParam innerParam = new oDynamicParam();
                                            innerParam.paramDisplayName =  "itemId";
                                            innerParam.paramObject = SurfaceAppItemId;
                                            innerParams.Add(innerParam);

                                            childData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetDeviceManagerChildData", innerParams, "pal_", false);
                                            if (panelChildSurfaceContents != null)
                                                panelChildSurfaceContents.Enabled = false;

                                        }
                                        else if (handler.ReturnSetup(false).code == "STUD-1" && SurfaceApp.name == "ScholarInformation" && childSurface.name.Contains("Mentorship"))
                                        {
                                            List<oDynamicParam> innerParams = new List<oDynamicParam>();

                                            oDynamicParam innerParam = new oDynamicParam();
                                            innerParam.paramDisplayName =  "ProfilesItemId";
                                            innerParam.paramObject = SurfaceAppItemId;
                                            innerParams.Add(innerParam);

                                            oDynamicParam innerParam2 = new oDynamicParam();
                                            innerParam2.paramDisplayName =  "option";
                                            // Fields whose upper-cased name contains MENTEE send
                                            // option "2", and all other fields send "1".
                                            innerParam2.paramObject = s.surfaceFieldName.ToUpper().Contains("MENTEE") ? "2" : "1";
                                            innerParams.Add(innerParam2);

                                            // The mentorship procedure receives the parent item id
                                            // as ProfilesItemId together with the option chosen
                                            // above.
                                            childData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetMentorshipChildSurfaceData", innerParams, "pal_", false);
                                        }
                                        else if (s.isControlled)
                                            childData = xData.GetChildSurfaceQueryDataSummarized(childSurface.recId, SurfaceAppItemId, maxCount, false);
                                        else
                                            childData = xData.GetChildSurfaceQueryData(childSurface.recId, SurfaceAppItem.recId, maxCount, false);

                                        System.Web.UI.WebControls.Repeater r = null;

                                        // Every Repeater directly inside the panel is bound to the
                                        // same table, and r is left pointing at the last one
                                        // found, which is the one used for the auto-edit below.
                                        foreach (System.Web.UI.Control c in panelChildSurfaceContents.Controls)
                                            if (c.GetType() == typeof(System.Web.UI.WebControls.Repeater))
                                            {
                                                r = (System.Web.UI.WebControls.Repeater)c;

                                                // SetAggregates receives the table and the child
                                                // surface id before binding.
                                                SetAggregates(childData, childSurface.recId);

                                                r.DataSource = childData;
                                                r.DataBind();

                                                utils.disposeSession("childButtons");
                                            }

                                        // The first row is opened for editing only when binding
                                        // produced rows and the field is neither read-only nor
                                        // controlled.
                                        if (r != null && r.Items.Count > 0 && !s.isReadOnly && !s.isControlled)
                                        {
                                            System.Web.UI.WebControls.LinkButton lnkEditChild = (System.Web.UI.WebControls.LinkButton)r.Items[0].FindControl("lnkEdit");
                                            if (lnkEditChild != null)
                                            {
                                                // The row's recId is read from the edit button's
                                                // CommandArgument; int.Parse throws on a non-numeric
                                                // value, and that exception is handled by the catch
                                                // below.
                                                int itemRecId = int.Parse(lnkEditChild.CommandArgument);
                                                System.Web.UI.WebControls.RepeaterItem selectedItem = r.Items[0];
                                                this.EditChild(itemRecId, selectedItem, false);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged under the current method name with the session user, and
                // Redirect with false does not end the response immediately.
                exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
                Response.Redirect("/error", false);
            }
        }
        
    }
