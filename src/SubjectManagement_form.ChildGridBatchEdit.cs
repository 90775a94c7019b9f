/*
 * Rebinds the batch-edit child grids on the current form from fresh data. For each child-surface
 * field of the current surface, it finds the linked child surface by name and checks that
 * surface's grid options for editing in batch-edit mode. It then locates the field's panel, loads
 * the child rows from one of four sources and binds them to the repeater inside that panel. When
 * rows exist and the field is neither read-only nor controlled, the first row is opened for
 * editing through EditChild. Any exception is logged and the response is redirected to the error
 * page.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Data;
using System.Web;
using framework_business;
using framework_library;
using Telerik.Web.UI;
using System.Linq;
using System.Web.UI.HtmlControls;
using static framework_business.pNums;



public partial class controls_surface_custom_SubjectManagement_form : ISurfaceBase
{
    /// <summary>
    /// Does nothing unless SurfaceAppItem is set, so it must be called after the current item has
    /// been loaded.
    /// </summary>
    private void RebindChildGridBatchEdit()
    {
        try
        {
            //rebind the divs so they display properly
            if (SurfaceAppItem != null)
            {
                // Criteria are passed as a comma-separated column list with a matching
                // comma-separated value list: the current surface's recId and the ChildSurface
                // field type cast to int.
                foreach (oSurfaceField s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", SurfaceApp.recId + "," + (int)SurfaceFieldType.ChildSurface, "", "pal_", false))
                {
                    // A fresh object stands in until a match is found, and the recId > 0 test
                    // below decides whether the lookup succeeded.
                    oSurface linkedChildSurface = new oSurface();

                    // Only the first surface whose name equals relationalSurface is kept; the
                    // break ignores any later duplicates.
                    foreach (oSurface linkedChildSurfaceCandidate in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", s.relationalSurface, "", "pal_", false))
                    {
                        linkedChildSurface = linkedChildSurfaceCandidate;
                        break;
                    }

                    if (linkedChildSurface.recId > 0)
                    {
                        // Every grid-options row for the child surface is visited, so if several
                        // rows qualify the grid is rebound once per row.
                        foreach (oSurfaceGridOptions childSurfaceOptions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", linkedChildSurface.recId.ToString(), "", "pal_", false))
                        {
                            if (childSurfaceOptions.allowEdit)
                            {
                                if (childSurfaceOptions.surfaceGridEditTypeId == (int)SurfaceGridEditType.BatchEdit)
                                {
                                    Panel pnlChildGridArea = null;
                                    // The panel id is built as "pnlSurfaceGrid_" + surfaceId + "_"
                                    // + field name, for example "pnlSurfaceGrid_12_Devices", and
                                    // must match the id given when the form was built; if no panel
                                    // is found the field is skipped.
                                    if (pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + s.surfaceId.ToString() + "_" + s.surfaceFieldName) != null)
                                    {

                                        pnlChildGridArea = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + s.surfaceId.ToString() + "_" + s.surfaceFieldName);

                                        int rowLimit;
                                        // A non-numeric or empty relationalValues leaves rowLimit
                                        // at 0, which is then passed to the child query.
                                        int.TryParse(s.relationalValues, out rowLimit);

                                        DataTable dt = new DataTable();
                                        // Two site-specific cases, chosen by the setup code and
                                        // the surface names, use stored procedures; all other
                                        // fields fall through to the generic child queries.
                                        if (handler.ReturnSetup(false).code == "STUD-1" && SurfaceApp.name == "Profiles" && linkedChildSurface.name.EndsWith("DeviceManagement"))
                                        {
                                            List<oDynamicParam> lstDynParams = new List<oDynamicParam>();
                                            oDynamicParam dpItemId = new oDynamicParam();
                                            dpItemId.paramDisplayName = "itemId";
                                            dpItemId.paramObject = SurfaceAppItemId;
                                            lstDynParams.Add(dpItemId);
                                            // Rows come from a stored procedure keyed on the
                                            // current item id.
                                            dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetDeviceManagerChildData", lstDynParams, "pal_", false);
                                            // Disabling the panel keeps the device grid from being
                                            // edited.
                                            if (pnlChildGridArea != null)
                                                pnlChildGridArea.Enabled = false;
                                        }
                                        //the normal source has Mentorship chidlSurface, but it has a filter that we want to get past, letting us get at the all Mentor/GS pair data
                                        else if (handler.ReturnSetup(false).code == "STUD-1" && SurfaceApp.name == "ScholarInformation" && linkedChildSurface.name.Contains("Mentorship"))
                                        {
                                            List<oDynamicParam> lstDynParams = new List<oDynamicParam>();
                                            oDynamicParam dpItemId = new oDynamicParam();
                                            dpItemId.paramDisplayName = "ProfilesItemId";
                                            dpItemId.paramObject = SurfaceAppItemId;
                                            lstDynParams.Add(dpItemId);
                                            oDynamicParam dpOption = new oDynamicParam();
                                            dpOption.paramDisplayName = "option";
                                            // Option "2" is sent when the field name contains
                                            // MENTEE in any letter case, and option "1" otherwise.
                                            dpOption.paramObject = s.surfaceFieldName.ToUpper().Contains("MENTEE") ? "2" : "1";
                                            lstDynParams.Add(dpOption);
                                            //Do not go through behind the scenes caching framework
                                            dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetMentorshipChildSurfaceData", lstDynParams, "pal_", false);
                                        }

                                        //The controlled scenario is going to be ok because we already have the principal item needed for system operations
                                        //If we are not controlled, we need the principal item in order to maintain relational integrity with the DB
                                        else if (s.isControlled)
                                            dt = xData.GetChildSurfaceQueryDataSummarized(linkedChildSurface.recId, SurfaceAppItemId, rowLimit, false);
                                        else //there must be a primary item bec. you are in form, but it won't be cached as such if it's new, hence the SurfaceAppItemId test
                                            dt = xData.GetChildSurfaceQueryData(linkedChildSurface.recId, SurfaceAppItem.recId, rowLimit, false);

                                        //get the repeater from the template and bind the grid
                                        Repeater rpChildSurface = null;
                                        // The panel is known to be non-null here because of the
                                        // FindControl check above. If the panel holds more than
                                        // one Repeater, each one is bound and rpChildSurface ends
                                        // up as the last of them.
                                        foreach (Control c in pnlChildGridArea.Controls)
                                        {
                                            if (c.GetType() == typeof(Repeater))
                                            {
                                                rpChildSurface = (Repeater)c;
                                                // Aggregates are computed on the same table before
                                                // it is bound.
                                                SetAggregates(dt, linkedChildSurface.recId);
                                                rpChildSurface.DataSource = dt;
                                                rpChildSurface.DataBind();
                                                // Clears the "childButtons" session entry after each
                                                // bind.
                                                utils.disposeSession("childButtons");
                                            }
                                        }

                                        // Opens the first row for editing only when the grid has
                                        // rows and the field allows direct editing.
                                        if (rpChildSurface != null && rpChildSurface.Items.Count > 0 && !s.isReadOnly && !s.isControlled)
                                        {
                                            LinkButton lb = (LinkButton)rpChildSurface.Items[0].FindControl("lnkEdit");
                                            if (lb != null)
                                            {
                                                // int.Parse throws on a non-numeric CommandArgument,
                                                // which sends control to the catch block and the
                                                // error redirect.
                                                int param = int.Parse(lb.CommandArgument);
                                                RepeaterItem ri = rpChildSurface.Items[0];

                                                // Passes the row's id and its RepeaterItem to
                                                // EditChild.
                                                EditChild(param, ri, false);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception x)
        {
            // Logs the failure with this method's name and the session user.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, x, Session["user"], true);
            // Passing false means the response is not ended here, so the redirect is issued and
            // the method simply returns.
            Response.Redirect("/error", false);
        }

    }
}
