/*
 * Rebinds the batch-editable child grids of the current form. For each field of the surface that
 * holds a nested surface, it looks up the related sub-surface by name and checks its grid options
 * for batch editing. It then finds the panel rendered for that field and loads the child rows,
 * either from a setup-specific stored procedure or from a child-surface query. Those rows are
 * bound to the panel's Repeater, and the first row is opened for editing when the field allows it.
 * Any exception is logged and the user is redirected to /error.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Telerik.Web.UI;
using System.Web.UI.HtmlControls;

public partial class controls_surface_custom_ExaminationDocumentPack_form : framework_business.ISurfaceBase
    {
        /// <summary>
        /// Must run after the form's panels and their Repeaters exist, because it only finds grids
        /// by control ID and never creates them.
        /// </summary>
        private void RebindChildGridBatchEdit()
        {

            // A single try wraps the whole loop, so one failing field stops the rebinding of every
            // later field as well.
            try
            {

                // Without a loaded parent item there is no record to read children for, so nothing
                // is bound.
                if (this.SurfaceAppItem != null)
                {
                    //*********************************
                    //get child surfaces that are grids
                    //*********************************
                    foreach (framework_business.oSurfaceField surfacefield in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(framework_business.oSurfaceField), "surfaceId,surfaceFieldTypeId", this.SurfaceApp.recId.ToString() + "," + (framework_library.oSurfaceFieldTypeEnum.Surface).ToString(), "", "pal_", false))
                    {

                        // Only the first surface whose name equals relationalSurface is used. If
                        // none matches, this new object stays and the recId test below decides
                        // whether the field is processed.
                        framework_business.oSurface subSurface = new framework_business.oSurface();
                        foreach (framework_business.oSurface subS in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(framework_business.oSurface), "name", surfacefield.relationalSurface, "", "pal_", false))
                        {
                            subSurface = subS;
                            break;
                        }

                        if (subSurface.recId > 0)
                        {
                            // Every grid options row of the sub-surface is visited, and each one
                            // that allows batch editing repeats the load and bind for the same
                            // panel.
                            foreach (framework_business.oSurfaceGridOptions gridOptions in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(framework_business.oSurfaceGridOptions), "surfaceId", subSurface.recId.ToString(), "", "pal_", false))
                            {
                                if (gridOptions.allowEdit && gridOptions.surfaceGridEditTypeId == framework_library.oSurfaceGridEditTypeEnum.Batch)
                                {

                                    Panel pnlSurfaceGridParent = null;
                                    // The panel ID follows the pattern
                                    // pnlSurfaceGrid_<surfaceId>_<fieldName>, and a field with no
                                    // such panel is skipped.
                                    if (((Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + surfacefield.surfaceId.ToString() + "_" + surfacefield.surfaceFieldName)) != null)
                                        pnlSurfaceGridParent = ((Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + surfacefield.surfaceId.ToString() + "_" + surfacefield.surfaceFieldName));
                                    if (pnlSurfaceGridParent != null)
                                    {
                                        int relationalValues = 0;
                                        // A missing or non-numeric relationalValues leaves 0,
                                        // which is then passed to the generic child queries.
                                        int.TryParse(surfacefield.relationalValues, out relationalValues);


                                        //***********************************************************
                                        //Get Child Table Data 
                                        //***********************************************************
                                        DataTable dtGrid = new DataTable();

                        // Under this setup code, a device-management child of the Profiles surface
                        // reads its rows from a procedure, and its panel is disabled. Otherwise, a
                        // mentorship child uses its own procedure, and all other children use the
                        // generic query. That query is the summarized one for controlled fields,
                        // keyed by SurfaceAppItemId rather than SurfaceAppItem.recId.
                        if (framework_business.handler.ReturnSetup(false).code == "STUD-1" && this.SurfaceApp.name == "Profiles" && subSurface.name.EndsWith("DeviceManagement"))
                        {

                            List<framework_library.oDynamicParam> prms = new List<framework_library.oDynamicParam>();
                            framework_library.oDynamicParam prm = new framework_library.oDynamicParam();
                            prm.paramDisplayName = "itemId";
                            prm.paramObject = SurfaceAppItemId;
                            prms.Add(prm);

                            dtGrid = framework_business.xData.GetTypedTableByProc("recId", typeof(framework_business.oSurfaceFieldData), "sp_STUD1_GetDeviceManagerChildData", prms, "pal_", false);

                            if (pnlSurfaceGridParent != null)
                                pnlSurfaceGridParent.Enabled = false;
                        }

     //stud1
                        else if (framework_business.handler.ReturnSetup(false).code == "STUD-1" && this.SurfaceApp.name == "ScholarInformation" && subSurface.name.Contains("Mentorship"))
                            {
                            List<framework_library.oDynamicParam> prms = new List<framework_library.oDynamicParam>();
                            framework_library.oDynamicParam prm = new framework_library.oDynamicParam();
                            prm.paramDisplayName = "ProfilesItemId";
                            prm.paramObject = SurfaceAppItemId;
                            prms.Add(prm);

                            framework_library.oDynamicParam prm2 = new framework_library.oDynamicParam();
                            prm2.paramDisplayName = "option";
                            // Field names are compared in upper case, so "MenteeList" sends option
                            // "2" and "MentorList" sends "1".
                            prm2.paramObject = surfacefield.surfaceFieldName.ToUpper().Contains("MENTEE") ? "2" : "1";
                            prms.Add(prm2);

                            dtGrid = framework_business.xData.GetTypedTableByProc("recId", typeof(framework_business.oSurfaceFieldData), "sp_STUD1_GetMentorshipChildSurfaceData", prms, "pal_", false);
                            }

                        else
                                        {

                                            //need to check if child surface is data controlled as querydata will change it's id
                                            if (surfacefield.isControlled)
                                                dtGrid = framework_business.xData.GetChildSurfaceQueryDataSummarized(subSurface.recId, SurfaceAppItemId, relationalValues, false);
                                            else
                                                dtGrid = framework_business.xData.GetChildSurfaceQueryData(subSurface.recId, SurfaceAppItem.recId, relationalValues, false);
                                        }

                                        // Stays null when the panel holds no Repeater, and the
                                        // edit step below then does nothing.
                                        Repeater dataGridView = null;
                               foreach (Control cntrl in pnlSurfaceGridParent.Controls)
                               {
                                    // This is an exact type match, so a control derived from
                                    // Repeater is not bound.
                                    if (cntrl.GetType() == typeof(System.Web.UI.WebControls.Repeater))
                                    {
                                        dataGridView = ((Repeater)cntrl);


                                        //surface contract and phases aggregates
                                        SetAggregates(dtGrid, subSurface.recId);


                                        //bind the data grid in edit mode
                                        dataGridView.DataSource = dtGrid;
                                        // Binding happens before the edit step because that step
                                        // reads the Items this creates.
                                        dataGridView.DataBind();

                                        // The "childButtons" session entry is cleared after each
                                        // grid is bound.
                                        framework_library.utils.disposeSession("childButtons");


                                    }
                                   
                               }

                   
                                        // Only the first row is opened, and only for fields that
                                        // are neither read-only nor controlled.
                                        if (dataGridView != null && dataGridView.Items.Count > 0 && !surfacefield.isReadOnly && !surfacefield.isControlled)
                                        {
                                            LinkButton btn = ((LinkButton)dataGridView.Items[0].FindControl("lnkEdit"));

                                            if (btn != null)
                                            {
                                                // int.Parse throws on a non-numeric CommandArgument,
                                                // and the catch below turns that into the error
                                                // redirect.
                                                int recordId = int.Parse(btn.CommandArgument);

                                                RepeaterItem item = dataGridView.Items[0];

                                                // Reuses the row already bound above instead of
                                                // looking it up again.
                                                EditChild(recordId, item, false);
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
                // The current method's name is taken by reflection so the log names this routine.
                framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, this.Session["user"], true);
                // Passing false lets the current request finish its lifecycle instead of ending
                // the response immediately.
                this.Response.Redirect("/error", false);
            }

        }

     

   
    }
