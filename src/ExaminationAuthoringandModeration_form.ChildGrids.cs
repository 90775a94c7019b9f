/*
 * Binds each child surface's rows into the grids and forms already built inside pnlSurfaceForm,
 * marks the tab that holds a child surface as active, and fills content-type labels with stored
 * HTML. BindChildGrid reads field settings from MainFieldTable and finds its containers by ID. It
 * picks a data source by setup code, surface name and field flags, binds every repeater in the
 * grid panel, and may open the first row for inline edit. It can then show the form panel and
 * refresh an update panel. Each method sends failures to the shared exception handler and
 * redirects to /error without ending the response.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Reflection;
using framework_library;
using framework_business;
using System.Linq;


// custom using

using Telerik.Web.UI;
using System.Web.UI.DataVisualization.Charting;
using System.Net.Mail;
using System.Net.Sockets;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : ISurfaceBase
{
    /// <summary>
    /// Binds the given child surface's data into its grid, and possibly its form. The lookups
    /// depend on pnlSurfaceForm already holding the controls named after the field, so it must run
    /// after they are built.
    /// </summary>
    private void BindChildGrid(oSurface childSurface)
    {
        try
        {
            foreach (oSurface surface in this.MainSurface)
            {
                // Takes the field rows whose surfaceId is the child's recId. Field<int> throws if
                // that column is null or not an int, and the catch block below then stops all
                // binding.
                foreach (DataRow fieldrow in this.MainFieldTable.AsEnumerable().Where(row => row.Field<int>("surfaceId") == childSurface.recId).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    // TryParse leaves false for anything other than a true/false string, so a
                    // DBNull value (which becomes "") counts as false.
                    bool.TryParse(fieldrow["isControlled"].ToString(), out isControlled);
                    bool.TryParse(fieldrow["isReadOnly"].ToString(), out isReadOnly);
                    // int.Parse throws on empty or non-numeric values, which also lands in the
                    // catch block.
                    int surId = int.Parse(fieldrow["surfaceId"].ToString());
                    int _parentId = int.Parse(fieldrow["parentId"].ToString());
                    string fieldName = fieldrow["surfaceFieldName"].ToString();
                    string relationalSurface = fieldrow["relationalSurface"].ToString();
                    string relationalValues = fieldrow["relationalValues"].ToString();
                    bool defCurr = false;
                    bool.TryParse(fieldrow["defaultToCurrent"].ToString(), out defCurr);
                    bool isComp = false;
                    bool.TryParse(fieldrow["isComparable"].ToString(), out isComp);

                    // Iterates fields sharing this row's parentId, but every path through the body
                    // ends in break. Only the first sibling is handled, and its name matters only
                    // for the "up" update-panel lookup.
                    foreach (DataRow childfield in this.MainFieldTable.AsEnumerable().Where(row => row.Field<int>("parentId") == _parentId).ToList())
                    {
                        HtmlGenericControl div = null;
                        Panel pnlForm = null;
                        Panel pnlGrid = null;
                        Panel pnlCompare = null;
                        UpdatePanel up = null;

                        string childFieldName = childfield["surfaceFieldName"].ToString();
                        
                        // Containers are found by ID convention. With SurfaceApp.recId 12 and
                        // fieldName "Devices", the grid panel is "pnlSurfaceGrid_12_Devices" and
                        // the wrapper is "divDevices".
                        if (this.pnlSurfaceForm.FindControl("div" + fieldName) != null)
                            div = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("div" + fieldName);

                        if (this.pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + this.SurfaceApp.recId.ToString() + "_" + fieldName) != null)
                            pnlGrid = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + this.SurfaceApp.recId.ToString() + "_" + fieldName);

                        if (this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + this.SurfaceApp.recId.ToString() + "_" + fieldName) != null)
                            pnlCompare = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + this.SurfaceApp.recId.ToString() + "_" + fieldName);

                        if (this.pnlSurfaceForm.FindControl("pnlSurfaceForm_" + this.SurfaceApp.recId.ToString() + "_" + fieldName) != null)
                            pnlForm = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceForm_" + this.SurfaceApp.recId.ToString() + "_" + fieldName);

                        if (this.pnlSurfaceForm.FindControl("up" + childFieldName) != null)
                            up = (UpdatePanel)this.pnlSurfaceForm.FindControl("up" + childFieldName);

                        // With no wrapper div on the page, nothing is bound for this field row and
                        // the loop moves on to the next row.
                        if (div == null)
                            break;

                        DataTable dt = new DataTable();
                        int childId = childSurface.recId;
                        if (childId <= 0)
                            break;

                        // relationalValues doubles as a row limit. "5" gives 5, and a non-numeric
                        // value leaves 0. The value "1" also switches on form mode further down.
                        int rowLimit = 0;
                        int.TryParse(relationalValues, out rowLimit);

                        // Only the "STUD-1" setup takes these stored-procedure paths. For its
                        // Profiles device-management child, the grid panel is also disabled.
                        if (handler.ReturnSetup().code == "STUD-1" && this.SurfaceApp.name == "Profiles" && childSurface.name.EndsWith("DeviceManagement"))
                        {
                            List<oDynamicParam> parameters = new List<oDynamicParam>();

                            oDynamicParam param = new oDynamicParam();
                            param.paramDisplayName = "itemId";
                            param.paramObject = this.SurfaceAppItemId;
                            parameters.Add(param);

                            dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetDeviceManagerChildData", parameters, "pal_");

                            if (pnlGrid != null)
                            {
                                pnlGrid.Enabled = false;
                            }
                        }
                        else if (handler.ReturnSetup().code == "STUD-1" && this.SurfaceApp.name == "ScholarInformation" && childSurface.name.Contains("Mentorship"))
                        {
                            List<oDynamicParam> parameters = new List<oDynamicParam>();

                            oDynamicParam param = new oDynamicParam();
                            param.paramDisplayName = "ProfilesItemId";
                            param.paramObject = this.SurfaceAppItemId;
                            parameters.Add(param);

                            oDynamicParam optionParam = new oDynamicParam();
                            optionParam.paramDisplayName = "option";
                            // A field name containing "MENTEE" in any case, such as "myMentees",
                            // sends option "2". Any other name sends "1".
                            optionParam.paramObject = fieldName.ToUpper().Contains("MENTEE") ? "2" : "1";
                            parameters.Add(optionParam);
      
                            dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetMentorshipChildSurfaceData", parameters, "pal_");
                        }
                        else if (isControlled)
                            dt = xData.GetChildSurfaceQueryDataSummarized(childId, this.SurfaceAppItemId, rowLimit, false);
                        else
                        {
                            // Published child surfaces are read with the current user's recId.
                            // Unpublished ones are read with the row limit alone.
                            if (childSurface.isPublished)
                                dt = xData.GetChildPublishedSurfaceData(childId, this.SurfaceAppItemId, handler.ReturnUser().recId, rowLimit);
                            else
                                dt = xData.GetChildSurfaceQueryData(childId, this.SurfaceAppItemId, rowLimit);

                            // When the item has no child rows and the field defaults to current,
                            // the query is repeated with item id 0 and limit 0.
                            if (dt.Rows.Count == 0 && defCurr)
                            {
                                int personid = utils.verifySession("user") ? ((oUser)Session["user"]).recId : 0;
                                dt = xData.GetChildSurfaceQueryData(childId, 0, 0);
                            }
                        }
                            
                        if (pnlGrid != null)
                        {
                            Repeater rptGrid = null;

                            // Every Repeater directly inside the grid panel gets the same table.
                            // Aggregates are set on the table before each bind. rptGrid ends up
                            // holding the last repeater found.
                            foreach (Control c in pnlGrid.Controls)
                            {
                                if (c.GetType() == typeof(Repeater))
                                {
                                    rptGrid = (Repeater)c;
                                    SetAggregates(dt, childSurface.recId);

                                    rptGrid.DataSource = dt;

                                    rptGrid.DataBind();
                                    utils.disposeSession("childButtons");
                                }
                            }

                            // Inline edit of the first row needs a bound repeater with rows, an
                            // itemId column, and a field that is neither read-only nor summarized
                            // (isControlled). Summarized data has no single row to edit.
                            if (rptGrid != null && rptGrid.Items.Count > 0 && dt.Rows.Count > 0 && dt.Columns["itemId"] != null && !isReadOnly && !isControlled)
                            {
                                // Grid options for the child surface decide whether the first row
                                // opens for inline edit.
                                List<oSurfaceGridOptions> gridOptions = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childSurface.recId.ToString(), "", "pal_").Cast<oSurfaceGridOptions>().ToList();

                                foreach (oSurfaceGridOptions surfaceGridOption in gridOptions)
                                {
                                    // Only the first option is examined. If it does not allow edit
                                    // in BatchEdit mode, the loop stops without editing.
                                    if (!surfaceGridOption.allowEdit || surfaceGridOption.surfaceGridEditTypeId != (int)gridEdittypes.BatchEdit)
                                        break;

                                    // int.Parse throws if the first row's itemId is empty or not
                                    // numeric.
                                    int id = int.Parse(dt.Rows[0]["itemId"].ToString());
                                    RepeaterItem item = rptGrid.Items[0];

                                    this.EditChild(id, item, false);
                                    break;
                                }
                            }
                        }

                        // When relationalValues is exactly "1", the form panel is shown instead of
                        // the grid only. If there is a first row, the update panel for the child's
                        // type-2 fields is used in place of the "up" + childFieldName one. When
                        // several such fields match, the last one found wins.
                        if (relationalValues == "1" && pnlForm != null)
                        {
                            pnlForm.Visible = true;

                            if (dt.Rows.Count > 0)
                            {
                                // DataTable column lookup falls back to a case-insensitive match,
                                // so "itemID" finds an "itemId" column. Field<int> throws if that
                                // value is null or not stored as an int.
                                int _id = dt.Rows[0].Field<int>("itemID");

                                oSurfaceItem pItem = new oSurfaceItem();

                                foreach (oSurfaceItem _item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", _id.ToString(), "", "pal_"))
                                {
                                    pItem = _item;
                                }

                                foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", childSurface.recId + "," + (int)pNums.FieldType.Group, "", "pal_").Cast<oSurfaceField>().ToList())
                                {
                                    // Update panel IDs here are "upv" plus the child recId plus
                                    // the field name, so child 40 with field "Details" gives
                                    // "upv40Details".
                                    if (this.pnlSurfaceForm.FindControl("upv" + childSurface.recId.ToString() + sf.surfaceFieldName) != null)
                                        up = (UpdatePanel)this.pnlSurfaceForm.FindControl("upv" + childSurface.recId.ToString() + sf.surfaceFieldName);
                                }
                            }
                        }

                        // Without an update panel there is nothing to refresh. Update() throws if
                        // the panel's UpdateMode is Always, and that exception reaches the catch
                        // block.
                        if (up == null)
                            break;

                        up.Update();
                        break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Logs the failure with the method name and the session user. Passing false to
            // Redirect lets the page lifecycle keep running instead of aborting the thread.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Walks from a child surface to the tab that contains it, and stores that tab's client ID in
    /// ActiveTabPanel. The walk goes child surface, then the app's active detail-view field
    /// pointing at it (first by sequence), then that field's parent, then the parent's parent,
    /// which is the tab field.
    /// </summary>
    private void SetActiveTabForChild(int surfaceId)
    {
        try
        {
            foreach (oSurface _surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_"))
            {
                foreach (oSurfaceField _surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", this.SurfaceApp.recId + ",1," + (int)pNums.FieldType.DetailView, "sequence", "pal_"))
                {
                    // Fields are matched to the child surface by its name, not by its recId.
                    if (_surfaceField.relationalSurface == _surface.name)
                    {
                        foreach (oSurfaceField _parentSurfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", _surfaceField.parentId.ToString(), "", "pal_"))
                        {
                            foreach (oSurfaceField tabField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", _parentSurfaceField.parentId.ToString(), "", "pal_"))
                            {
                                HtmlGenericControl li;

                                // The tab list item is prefixed "li_f" while the form panel is
                                // visible and "li_v" otherwise. For tab field "General", that
                                // gives "li_fGeneral" or "li_vGeneral".
                                if (this.pnlSurfaceForm.Visible)
                                    li = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("li_f" + tabField.surfaceFieldName);
                                else
                                    li = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("li_v" + tabField.surfaceFieldName);

                                // If the list item is missing, ActiveTabPanel is left unchanged.
                                // The breaks that follow then end every outer loop as well.
                                if (li == null)
                                    break;
                                this.ActiveTabPanel = li.ClientID;

                                break;
                            }

                            // These breaks limit the walk to the first match at each level.
                            break;
                        }

                        break;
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
    /// Replaces the text of each content-type label on the form with the HTML of its linked content
    /// record. Fields are taken in sequence order.
    /// </summary>
    private void PopulateSurfaceFormContentType(int _surfaceId)
    {
        try
        {
            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", _surfaceId + ",1," + (int)pNums.FieldType.ContentType, "sequence", "pal_"))
            {
                // Checkbox and checklist fields are skipped, and only fields whose type converts
                // to ContentType go on.
                if (field.surfaceFieldTypeId != (int)pNums.FieldType.CheckBox && field.surfaceFieldTypeId != (int)pNums.FieldType.CheckList)
                {
                    pNums.FieldType type = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId);
                    if (type == pNums.FieldType.ContentType)
                    {
                        // The label's ID must equal the field name. Fields with no matching label
                        // are skipped.
                        Label lbl = (Label)this.pnlSurfaceForm.FindControl(field.surfaceFieldName);

                        if (lbl != null)
                        {
                            foreach (oContent c in xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "recId", field.contentId.ToString(), "", "pal_"))
                            {
                                // Label.Text is written without encoding, so the HTML renders as
                                // markup. If several records came back, the last one would win.
                                lbl.Text = c.contentHTML;
                            }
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
}
