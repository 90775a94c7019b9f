/*
 * Re-binds the batch-edit child grids on the current surface item. For each child-surface field of
 * the parent surface, it finds the named child surface and its grid options, and acts only when
 * editing is allowed in batch-edit mode. Rows come from one of two stored procedures for
 * particular setup and surface combinations, or else from the summarized or plain child query.
 * They are bound to the Repeaters in the field's panel. When the grid has rows and is editable,
 * its first row is opened through EditChild; any exception is logged and the response goes to
 * /error.
 */
using Telerik.Web.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Linq;
using System.Reflection;

using framework_library;
using framework_business;
using util = framework_library.utils;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : ISurfaceBase
{
    /// <summary>
    /// Does nothing unless SurfaceAppItem is set, so the parent item must be loaded before this
    /// runs.
    /// </summary>
    private void RebindChildGridBatchEdit()
    {
        try
        {
            if (SurfaceAppItem != null)
            {
                // Criteria fields and values are paired by position in comma lists: surfaceId must
                // equal SurfaceApp.recId and surfaceFieldTypeId the ChildSurface type.
                var oSurfaceFieldChilds = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", SurfaceApp.recId + "," + (int)surfaceFieldItemTypes.ChildSurface, "", "pal_");

                // check if any of the child fields are a grid
                foreach (oSurfaceField oSurfaceFieldChild in oSurfaceFieldChilds)
                {
                    oSurface oChildSurface = new oSurface();
                    // Only the first surface whose name equals relationalSurface is kept; the loop
                    // breaks after it.
                    foreach (var item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", oSurfaceFieldChild.relationalSurface, "", "pal_"))
                    {
                        oChildSurface = (oSurface)item;
                        break;
                    }

                    // Skips fields whose relationalSurface names no surface with a positive recId.
                    if (oChildSurface.recId > 0)
                    {
                        // get options for child surface that may exist
                        foreach (oSurfaceGridOptions childGridOptions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", oChildSurface.recId.ToString(), "", "pal_"))
                        {
                            // Grids that disallow editing or use another edit type are left
                            // untouched here.
                            if (childGridOptions.allowEdit && childGridOptions.surfaceGridEditTypeId == (int)gridEdittypes.BatchEdit)
                            {
                                #region Get DataSource
                                Panel _ParentTemplatePanel = null;

                                // The panel id follows the pattern
                                // pnlSurfaceGrid_{surfaceId}_{fieldName}, so surfaceId 12 and
                                // field Notes give pnlSurfaceGrid_12_Notes.
                                if (pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + oSurfaceFieldChild.surfaceId.ToString() + "_" + oSurfaceFieldChild.surfaceFieldName) != null)
                                    _ParentTemplatePanel = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + oSurfaceFieldChild.surfaceId.ToString() + "_" + oSurfaceFieldChild.surfaceFieldName);

                                if (_ParentTemplatePanel != null)
                                {
                                    int rowLimit = 0;
                                    // A non-numeric relationalValues leaves the limit at 0, which
                                    // is still passed to the child queries.
                                    int.TryParse(oSurfaceFieldChild.relationalValues, out rowLimit);

                                    DataTable childSurfaceData = new DataTable();

                                    // get device management data
                                    if (handler.ReturnSetup().code == "STUD-1" && SurfaceApp.name == "Profiles" && oChildSurface.name.EndsWith("DeviceManagement"))
                                    {
                                        // pass ProfilesItemId
                                        List<oDynamicParam> deviceParams = new List<oDynamicParam>();
                                        // The procedure receives the parent item's id under the
                                        // parameter name itemId.
                                        oDynamicParam deviceParam = new oDynamicParam();
                                        deviceParam.paramDisplayName = "itemId";
                                        deviceParam.paramObject = SurfaceAppItemId;

                                        deviceParams.Add(deviceParam);

                                        childSurfaceData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetDeviceManagerChildData", deviceParams, "pal_", false);

                                        // Disabling the panel also disables the controls inside
                                        // it, so these rows are shown but cannot be changed.
                                        if (_ParentTemplatePanel != null)
                                            _ParentTemplatePanel.Enabled = false;
                                    }
                                    // get mentorship data
                                    else if (handler.ReturnSetup().code == "STUD-1" && SurfaceApp.name == "ScholarInformation" && oChildSurface.name.Contains("Mentorship"))
                                    {
                                        List<oDynamicParam> mentorshipParams = new List<oDynamicParam>();
                                        oDynamicParam intChildParam = new oDynamicParam();
                                        intChildParam.paramDisplayName = "ProfilesItemId";
                                        intChildParam.paramObject = SurfaceAppItemId;
                                        mentorshipParams.Add(intChildParam);

                                        oDynamicParam optionParam = new oDynamicParam();
                                        optionParam.paramDisplayName = "option";
                                        // Any field name containing MENTEE in any letter case,
                                        // such as MenteeList, sends option 2; all others send 1.
                                        optionParam.paramObject = oSurfaceFieldChild.surfaceFieldName.ToUpper().Contains("MENTEE") ? "2" : "1";
                                        mentorshipParams.Add(optionParam);

                                        childSurfaceData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetMentorshipChildSurfaceData", mentorshipParams, "pal_", false);
                                    }
                                    // if regular data
                                    else if (oSurfaceFieldChild.isControlled)
                                        childSurfaceData = xData.GetChildSurfaceQueryDataSummarized(oChildSurface.recId, SurfaceAppItemId, rowLimit, false);
                                    else
                                        childSurfaceData = xData.GetChildSurfaceQueryData(oChildSurface.recId, SurfaceAppItem.recId, rowLimit, false);
                                    #endregion

                                    Repeater childSurfaceRepeater = null;

                                    // Only direct children of the panel are searched, and every
                                    // Repeater found is bound with the same table, so
                                    // childSurfaceRepeater ends as the last one found.
                                    foreach (Control ctlChild in _ParentTemplatePanel.Controls)
                                        if (ctlChild.GetType() == typeof(Repeater))
                                        {
                                            // prepare the panel holder and repeater
                                            childSurfaceRepeater = (Repeater)ctlChild;
                                            // Aggregates are computed from the child surface's
                                            // data before binding, so the bound rows reflect them.
                                            SetAggregates(childSurfaceData, oChildSurface.recId);
                                            childSurfaceRepeater.DataSource = childSurfaceData;
                                            childSurfaceRepeater.DataBind();

                                            // remove session variable for child buttons
                                            util.disposeSession("childButtons");
                                        }

                                    // Controlled fields use the summarized query and read-only
                                    // fields are not edited, so neither opens a row; an empty grid
                                    // has no row to open.
                                    if (childSurfaceRepeater != null && childSurfaceRepeater.Items.Count > 0 && !oSurfaceFieldChild.isReadOnly && !oSurfaceFieldChild.isControlled)
                                    {
                                        // get rep control item
                                        LinkButton lnkRepeat = (LinkButton)childSurfaceRepeater.Items[0].FindControl("lnkEdit");

                                        if (lnkRepeat != null)
                                        {
                                            // int.Parse throws on a non-numeric CommandArgument,
                                            // which lands in the catch below and redirects.
                                            int childRecId = int.Parse(lnkRepeat.CommandArgument);

                                            RepeaterItem repeaterItem = childSurfaceRepeater.Items[0];

                                            // The first row's record id and item are handed to
                                            // EditChild, with false as its third argument.
                                            EditChild(childRecId, repeaterItem, false);
                                        }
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
            // Logs under the surface prefix with the current method name and the session's user
            // object.
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, exc, Session["user"]);
            // Passing false lets the redirect happen without ending the response through a thread
            // abort.
            Response.Redirect("/error", false);
        }
    }
}
