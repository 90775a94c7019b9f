/*
 * Reloads a surface form for an item, binds child-surface grids and sub-forms, finds the tab that
 * holds a child grid, and fills content-view labels. ReloadControl is the entry point on reload.
 * It sets whether the layout toggle is visible from the user's level, populates the form through
 * the published or unpublished path, then derives ages and patient type and toggles panels.
 * BindChildGrid finds the Table fields that point at a child surface, finds their containers in
 * pnlSurfaceForm by naming convention, loads the child rows from one of several sources and binds
 * them, calling SetAggregates first to reset grid totals and averages. Each private method catches
 * any exception, logs it with the session user and redirects to /error without ending the
 * response.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.UI.HtmlControls;
using framework_business;
using framework_library;
using System.Timers;
using System.Net.Mail;
using System.Web.Profile;
using ASP;
public partial class controls_surface_custom_ExaminationDocumentPack_form : ISurfaceBase
{
    /// <summary>
    /// Reloads the form for an existing or new item, unless the call is part of a persist cycle.
    /// </summary>
    public override void ReloadControl(oSurfaceItem item, bool isView, bool isNew, bool isPersisting = false)
    {
        oUser user = (oUser)handler.ReturnUser();
        
        // Because | binds tighter than &&, this reads as "not persisting, and either a stored
        // record (recId above zero) or a new one"; both sides of | are always evaluated.
        if (!isPersisting && item.recId > 0 | isNew)
        {
            // The toggle is shown to non-candidate users with a type above 3, or to candidates
            // whose mimic type is above 3; for example a candidate mimicking type 4 sees it.
            if ((user.userType > 3 && user.userType != (int)enumUserSecurityLevel.CANDIDATE) || (user.mimicUserType > 3 && user.userType == (int)enumUserSecurityLevel.CANDIDATE))
                chkToggleLayout.Visible = true;
            else
            {
                chkToggleLayout.Visible = false;
                // Users who cannot toggle the layout also lose the inline grid buttons.
                this.EnableInlineButtons(false);
            }
            // Published surfaces are populated through the custom path, others through the
            // standard one, before any derived fields are computed from the populated controls.
            if(SurfaceApp.isPublished)
                this.PopulateSurfaceFormCustom(item, isNew);
            else
                this.PopulateSurfaceForm(item, isNew);

             // Each call derives an age from a date-of-birth field into an age field, so
             // population must run first.
             CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
            CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");

            // Patient type and panel toggling run last, after all field values are in place.
            SetPatientType("PatientType_PatientType_PatientType");
            TogglePanels("pnlSurfaceForm");
        }
    }
    /// <summary>
    /// Saving is handed to PerformSave with the three flags unchanged and a fixed false as the
    /// fourth argument.
    /// </summary>
    public override void SaveControl(bool finish, bool draft, bool closing)
    {
       this.PerformSave(finish, draft, closing, false);
    }
    /// <summary>
    /// Resets the running total and average to zero for every field that has a grid aggregate on
    /// this surface, then sums the given rows through sumDataTable.
    /// </summary>
    private void SetAggregates(DataTable surfaceData, int surfaceId)
    {
        try
        {
            Dictionary<string, decimal> sgt = SurfaceGridTotals;
            Dictionary<string, decimal> sga = SurfaceGridAverages;
            // Only grid option records with showAggregate set lead to a reset; if none have it,
            // the dictionaries are written back unchanged and summing still runs.
            foreach (oSurfaceGridOptions tsgo in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceId.ToString()))
            {
                if (tsgo.showAggregate)
                {
                    // The aggregate list is loaded by surface id, so it is the same list for each
                    // qualifying grid option record.
                    List<oSurfaceGridAggregate> aggList = framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridAggregate), "surfaceId", surfaceId.ToString(), "", "pal_", false).Cast<oSurfaceGridAggregate>().ToList();
                    foreach (oSurfaceGridAggregate sag in aggList)
                    {
                        List<oSurfaceField> sfList = framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", sag.surfaceFieldId.ToString(), "", "pal_", false).Cast<oSurfaceField>().ToList();
                        foreach (oSurfaceField sf in sfList)
                        {
                            // Removing an existing key before adding it resets a field to zero and
                            // avoids the exception Add throws on a duplicate key.
                            if (sgt.ContainsKey(sf.surfaceFieldName)) sgt.Remove(sf.surfaceFieldName);
                            sgt.Add(sf.surfaceFieldName, 0);
                            if (sga.ContainsKey(sf.surfaceFieldName)) sga.Remove(sf.surfaceFieldName);
                            sga.Add(sf.surfaceFieldName, 0);
                        }
                    }
                }
            }
            // The dictionaries are written back through the property setters so whatever backs
            // those properties receives the reset values before summing.
            SurfaceGridTotals = sgt;
            SurfaceGridAverages = sga;

            this.sumDataTable(surfaceData);

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Loads and binds the data for a child surface into each Table field that refers to it, then
    /// refreshes the related update panel.
    /// </summary>
    private void BindChildGrid(oSurface childSurface)
    {
        try
        {
            foreach (oSurface tSurface in MainSurface)
            {
                EnumerableRowCollection<DataRow> query = MainFieldTable.AsEnumerable();
                // Selects Table-type field rows whose relationalSurface names this child surface;
                // the same fields are processed for each entry in MainSurface.
                List<DataRow> fieldList = query.Where(f => f.Field<string>("relationalSurface") == childSurface.name
                                                       && f.Field<int>("surfaceFieldTypeId") == (int)pNums.FieldType.Table)
                                                       .ToList();

                foreach (DataRow field in fieldList)
                {
                   
                    bool isControlled = false;
                    bool isReadOnlyChild = false;
                    // TryParse leaves the flag false when the column text is not a boolean, for
                    // example an empty value.
                    bool.TryParse(field["isControlled"].ToString(), out isControlled);
                    bool.TryParse(field["isReadOnly"].ToString(), out isReadOnlyChild);
                    // Int32.Parse throws on a non-numeric surfaceId or parentId, which ends up in
                    // the catch below.
                    int surfaceId = Int32.Parse(field["surfaceId"].ToString());
                    int _parentId = Int32.Parse(field["parentId"].ToString());
                    string surfaceFieldName = field["surfaceFieldName"].ToString();
                    string relationalSurface = field["relationalSurface"].ToString();
                    string relationalValues = field["relationalValues"].ToString();
                    bool bDefaultToParent = false;
                    bool.TryParse(field["defaultToCurrent"].ToString(), out bDefaultToParent);
                    bool isComparable = false;
                    bool.TryParse(field["isComparable"].ToString(), out isComparable);

                    // Finds the field row whose recId equals this field's parentId; its name gives
                    // the update panel to refresh.
                    List<DataRow> childRowList = (from f in query
                                                  where f.Field<int>("recId") == _parentId
                                                  select f).ToList();

                    foreach (DataRow childRow in childRowList)
                    {
                      
                        HtmlGenericControl div = null;
                        Panel pnlSurfaceGrid = null;
                        Panel pnlSurfaceCompare = null;
                        Panel pnlSurfaceForm = null;
                        UpdatePanel upForm = null;

                        string childSurfaceFieldName = childRow["surfaceFieldName"].ToString();

                        // Containers are found by naming convention; for application recId 12 and
                        // field "Meds" the grid panel id is "pnlSurfaceGrid_12_Meds".
                        if (this.pnlSurfaceForm.FindControl("div" + surfaceFieldName) != null)
                            div = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("div" + surfaceFieldName);

                        if (this.pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + SurfaceApp.recId.ToString() + "_" + surfaceFieldName) != null)
                            pnlSurfaceGrid = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + SurfaceApp.recId.ToString() + "_" + surfaceFieldName);

                        if (this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + SurfaceApp.recId.ToString() + "_" + surfaceFieldName) != null)
                            pnlSurfaceCompare = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + SurfaceApp.recId.ToString() + "_" + surfaceFieldName);

                        if (this.pnlSurfaceForm.FindControl("pnlSurfaceForm_" + SurfaceApp.recId.ToString() + "_" + surfaceFieldName) != null)
                            pnlSurfaceForm = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceForm_" + SurfaceApp.recId.ToString() + "_" + surfaceFieldName);

                        // The update panel name comes from the parent row's field name, not from
                        // the Table field's own name.
                        if (this.pnlSurfaceForm.FindControl("up" + childSurfaceFieldName) != null)
                            upForm = (UpdatePanel)this.pnlSurfaceForm.FindControl("up" + childSurfaceFieldName);

                        // With no outer div, or no valid child surface id, the loop over parent
                        // rows stops and nothing is bound for this field.
                        if (div == null)
                            break;

                        int childSurfaceId = childSurface.recId;
                        if (childSurfaceId <= 0)
                            break;

                        int relationalValuesSource = 0;
                        // Text that is not a number leaves the source at 0.
                        Int32.TryParse(relationalValues, out relationalValuesSource);//1- study, 2-applicant, 3-source record id

                        DataTable surfaceData = new DataTable();
                        // One setup code has two special cases that load child rows through stored
                        // procedures keyed by the current item id instead of the generic queries;
                        // device management grids are also disabled.
                        if (handler.ReturnSetup().code == "STUD-1" && SurfaceApp.name == "Profiles" && childSurface.name.EndsWith("DeviceManagement"))
                        {
                            List<oDynamicParam> sqlParams = new List<oDynamicParam>();

                            oDynamicParam sqlParam = new oDynamicParam();
                            sqlParam.paramDisplayName = "itemId";
                            sqlParam.paramObject = SurfaceAppItemId;
                            sqlParams.Add(sqlParam);

                            surfaceData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetDeviceManagerChildData", sqlParams);
                            if (pnlSurfaceGrid != null)
                                pnlSurfaceGrid.Enabled = false;
                        }
                        else if (handler.ReturnSetup().code == "STUD-1" && SurfaceApp.name == "ScholarInformation" && childSurface.name.Contains("Mentorship"))
                        {
                            List<oDynamicParam> sqlParams = new List<oDynamicParam>();
                            oDynamicParam sqlParam = new oDynamicParam();
                            sqlParam.paramDisplayName = "ProfilesItemId";
                            sqlParam.paramObject = SurfaceAppItemId;
                            sqlParams.Add(sqlParam);
                            oDynamicParam sqlParam2 = new oDynamicParam();
                            sqlParam2.paramDisplayName = "option";
                            // The option is chosen by a case-insensitive check of the Table
                            // field's name for "MENTEE".
                            if(surfaceFieldName.ToUpper().Contains("MENTEE"))
                                sqlParam2.paramObject = "2";//mentee
                            else
                                sqlParam2.paramObject = "1";//mentor
                            sqlParams.Add(sqlParam2);

                            surfaceData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetMentorshipChildSurfaceData", sqlParams);
                        }
                        else if (isControlled)
                            surfaceData = xData.GetChildSurfaceQueryDataSummarized(childSurfaceId, SurfaceAppItemId, relationalValuesSource);
                        else
                        {
                            if (childSurface.isPublished)
                                surfaceData = xData.GetChildPublishedSurfaceData(childSurfaceId, SurfaceAppItemId, handler.ReturnUser().recId, relationalValuesSource);
                            else
                                surfaceData = xData.GetChildSurfaceQueryData(childSurfaceId, SurfaceAppItemId, relationalValuesSource);

                            // When no child rows exist and the field is set to default to the
                            // current record, the data is reloaded with item id 0 and source 0.
                            if (surfaceData.Rows.Count == 0 && bDefaultToParent)
                            {
                                int sourceIdForChild = 0;
                                if (utils.verifySession("user"))
                                    sourceIdForChild = ((oUser)Session["user"]).recId;
                                surfaceData = xData.GetChildSurfaceQueryData(childSurfaceId, 0, 0);
                            }
                        }

                        if (pnlSurfaceGrid != null)
                        {
                            Repeater childGrid = null;

                            // Only direct children whose exact type is Repeater are bound; if
                            // several exist, each is bound and the last is kept.
                            foreach (Control c in pnlSurfaceGrid.Controls)
                            {
                                if(c.GetType() == typeof(Repeater))
                                {
                                    childGrid = (Repeater)c;

                                    // Totals and averages are reset and summed from these rows
                                    // before binding, so the grid shows the current figures.
                                    SetAggregates(surfaceData, childSurface.recId);

                                    childGrid.DataSource = surfaceData;
                                    childGrid.DataBind();

                                    // The "childButtons" session entry is cleared after each bind.
                                    utils.disposeSession("childButtons");
                                }
                            }
                            // Opens the first bound row for inline editing when the data has an
                            // itemId column and the field is neither read-only nor controlled.
                            if (childGrid != null && childGrid.Items.Count > 0 && surfaceData.Rows.Count > 0)
                            {//for edit to properly show editable (not in edit mode) the previous item must be populated. This is to fix that
                                if (surfaceData.Columns["itemId"] != null && !isReadOnlyChild && !isControlled)
                                {
                                    List<oSurfaceGridOptions> grids = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childSurface.recId.ToString(), "", "pal_", false).Cast<oSurfaceGridOptions>().ToList();
                                    foreach (oSurfaceGridOptions grid in grids)
                                    {
                                        if (grid.allowEdit && grid.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditType.Inline)
                                        {
                                            // The first data row's itemId is paired with the first
                                            // repeater item, so the grid order must follow the
                                            // data order.
                                            int itemId = Int32.Parse(surfaceData.Rows[0]["itemId"].ToString());
                                            RepeaterItem ri = childGrid.Items[0];
                                            EditChild(itemId, ri, false);
                                        }
                                        break;//we hard code to grab the first grid options only. For now that is fine
                                    }
                                }
                            }
                        }
                       
                        // Sub-forms are shown only when the relational value text is exactly "1".
                        if (relationalValues == "1" && pnlSurfaceForm != null)
                        {
                            pnlSurfaceForm.Visible = true;
                            if (surfaceData.Rows.Count > 0)
                            {//for edit to properly show editable (not in edit mode) the previous item must be populated. This is to fix that
                                int childItemId = surfaceData.Rows[0].Field<int>("itemID");
                                oSurfaceItem childItem = new oSurfaceItem();
                                List<oSurfaceItem> childItems = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", childItemId.ToString(), "", "pal_", false).Cast<oSurfaceItem>().ToList();
                                // If the lookup returns several items, the last one is kept.
                                foreach (oSurfaceItem tChildItem in childItems)
                                {
                                    childItem = tChildItem;
                                }

                                // The criteria names and values are paired by position: surfaceId
                                // with the child surface recId, surfaceFieldTypeId with 2.
                                List<oSurfaceField> sfList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", childSurface.recId.ToString() + ",2", "", "pal_", false).Cast<oSurfaceField>().ToList();
                                foreach (oSurfaceField tsf in sfList)
                                {
                                    // Each matching "upv" panel replaces the one found earlier, so
                                    // the last field with a panel is the one refreshed.
                                    if (this.pnlSurfaceForm.FindControl("upv" + childSurface.recId.ToString() + tsf.surfaceFieldName) != null)
                                        upForm = (UpdatePanel)this.pnlSurfaceForm.FindControl("upv" + childSurface.recId.ToString() + tsf.surfaceFieldName);
                                }
                            }
                        }

                        if (upForm != null)
                            upForm.Update();
                        // Only the first parent row is used for each Table field.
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
    /// <summary>
    /// Records in ActiveTabPanel the client id of the tab that holds the Table field pointing at
    /// the given child surface.
    /// </summary>
    private void SetActiveTabForChild(int surfaceId)
    {
        try
        {
            foreach (oSurface tsurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(),"", "pal_", false))
            {
                // Active Table fields of the current application are scanned in sequence order,
                // and the first whose relationalSurface matches the surface name is used.
                foreach (oSurfaceField tsf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId.ToString() + ",1," + ((int)pNums.FieldType.Table).ToString(), "sequence", "pal_", false))
                {
                    if (tsf.relationalSurface != tsurface.name)
                        continue;

                    // Walks two parent levels, from the Table field to its parent and then to that
                    // field's parent, whose name gives the tab element.
                    foreach (oSurfaceField firstOptionField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", tsf.parentId.ToString(),"", "pal_", false))
                    {
                        foreach (oSurfaceField groupField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", firstOptionField.parentId.ToString(),"", "pal_", false))
                        {
                            HtmlGenericControl li;
                            // The "li_f" prefix is used while the form panel is visible and "li_v"
                            // otherwise.
                            if (this.pnlSurfaceForm.Visible)
                                li = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("li_f" + groupField.surfaceFieldName);
                            else
                                li = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("li_v" + groupField.surfaceFieldName);

                            // If no tab element is found, ActiveTabPanel keeps its previous value.
                            if (li == null)
                                break;
                            ActiveTabPanel = li.ClientID;
                            break;
                        }
                        break;
                    }
                    break;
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
    /// Fills each active content-view label on the given surface with the HTML of its linked
    /// content record.
    /// </summary>
    private void PopulateSurfaceFormContentType(int _surfaceId)
    {
        try
        {
            foreach (oSurfaceField tsf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", _surfaceId.ToString() + ",1," + ((int)pNums.FieldType.ContentView).ToString(), "sequence", "pal_", false))
            {
                if (tsf.surfaceFieldTypeId != (int)pNums.FieldType.Label || tsf.surfaceFieldTypeId != (int)pNums.FieldType.Label)
                {
                    // The numeric type id is turned into the enum so it can be compared with
                    // ContentView.
                    pNums.FieldType fieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), tsf.surfaceFieldTypeId);
                    if (fieldType == pNums.FieldType.ContentView)
                    {
                        // The cast throws if a control with this name exists but is not a Label,
                        // which ends up in the catch below; a missing control is skipped.
                        Label l = (Label)this.pnlSurfaceForm.FindControl(tsf.surfaceFieldName);
                        if (l != null)
                        {

                            foreach (oContent content in xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "recId", tsf.contentId.ToString(), "", "pal_", false))
                            {
                                // If several content records match, the last one read sets the
                                // text.
                                l.Text = content.contentHTML;
                            }
                        }
                    }
                }
            }

        }
        catch (Exception ex)
        {
            // Errors are logged with the method name and session user; the redirect passes false,
            // so the response is not ended there.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
