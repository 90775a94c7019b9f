/*
 * Loads a surface form, binds its child grids and fills its static content. ReloadControl runs
 * only when not persisting and for an existing or new item: it sets the layout toggle and inline
 * buttons by user type, populates the form, then derives ages, patient type and panel state.
 * BindChildGrid matches field metadata rows in MainFieldTable to a child surface, finds that
 * field's placeholder controls and loads child rows from one of several sources. It resets grid
 * aggregates before binding the repeater, may open the first row for inline editing, and refreshes
 * an update panel. SetActiveTabForChild walks a child surface up to its tab, and
 * PopulateSurfaceFormContentType fills labels with stored content HTML.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using framework_business;
using framework_library;
using Telerik.Web.UI;

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : ISurfaceBase
{
    /// <summary>
    /// App-relative roots, resolved through the ~ prefix, for surface controls, shared controls and
    /// temporary uploads.
    /// </summary>
    private const string surfacePath = "~/controls/surface/";
    private const string controlPath = "~/controls/";
    private const string tempPath = "~/upload/temp/";
    private bool mailSent;

    /// <summary>
    /// Does nothing when isPersisting is true. Otherwise it acts only for a saved item (recId above
    /// zero) or a new one, so a blank item with recId 0 that is not new is left untouched.
    /// </summary>
    public override void ReloadControl(oSurfaceItem item, bool isView, bool isNew, bool isPersisting = false)
    {
        oUser user = handler.ReturnUser();

        #region new items only
        if (!isPersisting)
        {
            if ((item.recId > 0 | isNew))
            {
                // && binds tighter than ||. The toggle shows for any non-patient above account
                // level, or for a patient whose mimicked user type is above account level. A plain
                // patient who mimics no higher type gets neither.
                if (user.userType > (int)pNums.userType.accountLevel && user.userType != (int)pNums.userType.patient || (user.mimicUserType > (int)pNums.userType.accountLevel && user.userType == (int)pNums.userType.patient))
                    chkToggleLayout.Visible = true;
                else
                {
                    // Users who cannot switch layout also lose the inline buttons, so the hidden
                    // toggle and the buttons stay consistent.
                    chkToggleLayout.Visible = false;
                    EnableInlineButtons(false);
                }

                // check for published
                if (SurfaceApp.isPublished)
                    PopulateSurfaceFormCustom(item, isNew);
                else
                    PopulateSurfaceForm(item, isNew);

                #region age
                // Each call names a date-of-birth field and the age field it fills. The calls come
                // after population, so they see the item's loaded values.
                CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");
                #endregion

                #region type of patient
                SetPatientType("PatientType_PatientType_PatientType");
                #endregion

                TogglePanels("pnlSurfaceForm");
            }
        }
        #endregion
    }

    /// <summary>
    /// Passes the finish, draft and closing flags to PerformSave unchanged.
    /// </summary>
    public override void SaveControl(bool finish, bool draft, bool closing)
    {
        PerformSave(finish, draft, closing);
    }

    /// <summary>
    /// Zeroes the totals and averages kept for every aggregated field of the surface, then passes
    /// the data to sumDataTable. Resetting first keeps sums from an earlier bind from carrying into
    /// this one.
    /// </summary>
    private void SetAggregates(DataTable surfaceData, int surfaceId)
    {
        try
        {
            Dictionary<string, decimal> GridTotals = this.SurfaceGridTotals;
            Dictionary<string, decimal> GridAverages = this.SurfaceGridAverages;

            // Aggregates are reset only when a grid option for this surface has showAggregate set.
            // If several options have it, the same keys are reset again with the same result.
            foreach (oSurfaceGridOptions option in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceId.ToString(), string.Empty))
            {
                if (option.showAggregate)
                {
                    foreach (oSurfaceGridAggregate aggregate in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridAggregate), "surfaceId", surfaceId.ToString(), string.Empty))
                    {
                        // The aggregate holds only a field id, so the field is looked up by recId
                        // to get the name used as the dictionary key.
                        foreach (oSurfaceField sField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", aggregate.surfaceFieldId.ToString(), string.Empty))
                        {
                            // Dictionary.Add throws on a duplicate key. Removing the entry first
                            // turns each pair of lines into a reset to 0.
                            if (GridTotals.ContainsKey(sField.surfaceFieldName)) GridTotals.Remove(sField.surfaceFieldName);
                            GridTotals.Add(sField.surfaceFieldName, 0);

                            if (GridAverages.ContainsKey(sField.surfaceFieldName)) GridAverages.Remove(sField.surfaceFieldName);
                            GridAverages.Add(sField.surfaceFieldName, 0);
                        }
                    }
                }
            }

            // Writes the dictionaries back through the properties before sumDataTable runs, so
            // summing starts from the zeroed entries.
            this.SurfaceGridTotals = GridTotals;
            this.SurfaceGridAverages = GridAverages;
            sumDataTable(surfaceData);
        }
        catch (Exception surfaceException)
        {
            // Logs the failure and redirects with endResponse false. The response is not ended
            // there, so the rest of the page lifecycle still runs.
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, surfaceException, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Loads and binds the grid for one child surface. Failures, including int.Parse on bad
    /// metadata, are logged and lead to the /error redirect.
    /// </summary>
    private void BindChildGrid(oSurface childSurface)
    {
        try
        {
            // The loop variable is not read in the body, so the matching work repeats once for
            // each entry in MainSurface.
            foreach (oSurface surface in this.MainSurface)
            {
                // ReSharper disable once PossibleInvalidCastExceptionInForeachLoop
                foreach (DataRow dr in this.MainFieldTable.AsEnumerable().Where(myRow => myRow["relationalSurface"].ToString() == childSurface.name).ToList())
                {
                    int surfaceId = int.Parse(dr["surfaceId"].ToString());
                    bool isControlled = false;
                    bool isReadOnly = false;
                    // TryParse leaves false for anything other than a true/false string, so empty
                    // or null-derived metadata counts as unset.
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dr["isReadOnly"].ToString(), out isReadOnly);

                    // The parent id groups this field with its sibling rows, and the inner query
                    // searches those siblings for the embedded surface region.
                    int parentFieldId = int.Parse(dr["parentId"].ToString());
                    string fieldName = dr["surfaceFieldName"].ToString();
                    string relationalSurface = dr["relationalSurface"].ToString();
                    string relationalOption = dr["relationalValues"].ToString();
                    bool defaultToCurrentValue = false;
                    bool.TryParse(dr["defaultToCurrent"].ToString(), out defaultToCurrentValue);

                    bool isComparable = false;
                    bool.TryParse(dr["isComparable"].ToString(), out isComparable);

                    // Only rows under the same parent that have the Surface field type qualify.
                    // The break at the end of this loop limits processing to the first such row.
                    foreach (DataRow regionDr in this.MainFieldTable.AsEnumerable().Where(myRow => myRow["parentId"].ToString() == parentFieldId.ToString() && myRow["surfaceFieldTypeId"].ToString() == ((int)pNums.FieldType.Surface).ToString()).ToList())
                    {
                        HtmlGenericControl fieldUI = null;
                        Panel pnlChild = null;
                        Panel pnlChildForm = null;
                        UpdatePanel upControl = null;

                        string _childSurfaceName = regionDr["surfaceFieldName"].ToString();

                        // Control IDs combine a prefix, the app's recId and the field name. For
                        // example, recId 12 and field "Docs" give "pnlSurfaceGrid_12_Docs" and
                        // "pnlSurfaceForm_12_Docs".
                        if (pnlSurfaceForm.FindControl("div" + fieldName) != null) { fieldUI = (HtmlGenericControl)pnlSurfaceForm.FindControl("div" + fieldName); }
                        if (pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + base.SurfaceApp.recId.ToString() + "_" + fieldName) != null) { pnlChild = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + base.SurfaceApp.recId.ToString() + "_" + fieldName); }
                        if (pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + base.SurfaceApp.recId.ToString() + "_" + fieldName) != null) { Panel pnlChildCompare = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + base.SurfaceApp.recId.ToString() + "_" + fieldName); }
                        if (pnlSurfaceForm.FindControl("pnlSurfaceForm_" + base.SurfaceApp.recId.ToString() + "_" + fieldName) != null) { pnlChildForm = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceForm_" + base.SurfaceApp.recId.ToString() + "_" + fieldName); }
                        if (pnlSurfaceForm.FindControl("up" + _childSurfaceName) != null) { upControl = (UpdatePanel)pnlSurfaceForm.FindControl("up" + _childSurfaceName); }

                        // Without the field's div there is nothing to render into. The break
                        // leaves the region loop and moves on to the next metadata row.
                        if (fieldUI == null) break;

                        DataTable childData = new DataTable();
                        int childSurfaceId = childSurface.recId;
                        // A child surface with no positive id cannot be queried, so the row is
                        // skipped the same way.
                        if (childSurfaceId <= 0)
                            break;

                        int option = 0;
                        // Any relational value that is not numeric becomes option 0 for the
                        // queries below.
                        int.TryParse(relationalOption, out option);

                        // Under setup code STUD-1, two app/child pairings load their rows from
                        // stored procedures instead of the generic child queries.
                        if ((handler.ReturnSetup(false).code == "STUD-1")
                            && ((base.SurfaceApp.name == "Profiles") && (childSurface.name.EndsWith("DeviceManagement"))))
                        {
                            List<oDynamicParam> dynamicParams = new List<oDynamicParam>();
                            oDynamicParam studentParam = new oDynamicParam();
                            studentParam.paramDisplayName = "itemId";
                            studentParam.paramObject = base.SurfaceAppItemId;
                            dynamicParams.Add(studentParam);
                            // The procedure receives the current app item id as "itemId". The
                            // child panel is then disabled, so the grid is shown but cannot be
                            // used.
                            childData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetDeviceManagerChildData", dynamicParams);

                            if (pnlChild != null)
                                pnlChild.Enabled = false;
                        }
                        else if ((handler.ReturnSetup(false).code == "STUD-1")
                            && ((base.SurfaceApp.name == "ScholarInformation") && (childSurface.name.Contains("Mentorship"))))
                        {
                            List<oDynamicParam> dynamicParams = new List<oDynamicParam>();

                            oDynamicParam studentParam = new oDynamicParam();
                            studentParam.paramDisplayName = "ProfilesItemId";
                            studentParam.paramObject = base.SurfaceAppItemId;
                            dynamicParams.Add(studentParam);

                            oDynamicParam optionParam = new oDynamicParam();
                            optionParam.paramDisplayName = "option";
                            // Any field name that contains "mentee" in any letter case sends "2";
                            // every other name sends "1".
                            optionParam.paramObject = fieldName.ToUpper().Contains("MENTEE") ? "2" : "1";
                            dynamicParams.Add(optionParam);

                            childData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetMentorshipChildSurfaceData", dynamicParams);
                        }
                        else if (isControlled)
                            childData = xData.GetChildSurfaceQueryDataSummarized(childSurfaceId, base.SurfaceAppItemId, option);
                        else
                        {
                            // Published children are read through a query that also takes the
                            // current user's id; unpublished ones use the plain child query.
                            if (childSurface.isPublished)
                                childData = xData.GetChildPublishedSurfaceData(childSurfaceId, base.SurfaceAppItemId, handler.ReturnUser().recId, option);
                            else
                                childData = xData.GetChildSurfaceQueryData(childSurfaceId, base.SurfaceAppItemId, option);

                            // When a default-to-current field finds no rows for this item, the
                            // query runs again with item id 0 and option 0 so the grid shows those
                            // rows instead of staying empty.
                            if ((childData.Rows.Count == 0 && defaultToCurrentValue))
                            {
                                if (utils.verifySession("user"))
                                {
                                    oUser user = (oUser)Session["user"];
                                    int currentUser = user.recId;
                                }
                                childData = xData.GetChildSurfaceQueryData(childSurfaceId, 0, 0);
                            }
                        }
                   
                        #region data for the child control                      
                        // Only direct children of the grid panel are searched for a Repeater; a
                        // repeater nested deeper is not found.
                        if (pnlChild != null)
                        {
                            Repeater rptChild = null;
                            foreach (Control ctrl in pnlChild.Controls)
                            {
                                if (ctrl.GetType() == typeof(Repeater))
                                {
                                    rptChild = (Repeater)ctrl;

                                    // Aggregates are reset for the child surface before binding,
                                    // so totals reflect only these rows.
                                    SetAggregates(childData, childSurface.recId);
                                    rptChild.DataSource = childData;
                                    rptChild.DataBind();

                                    // The "childButtons" session entry is cleared after each bind.
                                    utils.disposeSession("childButtons");
                                }
                            }

                            // Inline editing opens automatically only when rows were bound, the
                            // data has an itemId column, and the field is neither read-only nor
                            // controlled.
                            if ((rptChild != null && rptChild.Items.Count > 0) && (childData.Rows.Count > 0 && childData.Columns["itemId"] != null) && (!isReadOnly && !isControlled))
                            {
                                // Both branches break, so only the first grid option returned for
                                // the child surface is examined.
                                foreach (oSurfaceGridOptions childGrid in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childSurface.recId.ToString(), string.Empty))
                                {
                                    if (childGrid.allowEdit && childGrid.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditType.InlineEdit)
                                    {
                                        // The first data row and the first repeater item are
                                        // paired on the assumption that both come in the same
                                        // order. EditChild is called with false as its third
                                        // argument.
                                        int recordId = int.Parse(childData.Rows[0]["itemId"].ToString());
                                        RepeaterItem rptItem = rptChild.Items[0];
                                        EditChild(recordId, rptItem, false);
                                        break;
                                    }
                                    break;
                                }
                            }
                        }
                        #endregion

                        #region compare child surface
                        // Exact string comparison, so a value such as " 1" or "01" does not open
                        // the child form even though it parses to 1.
                        if (relationalOption == "1")
                        {
                            if (pnlChildForm != null)
                            {
                                pnlChildForm.Visible = true;
                                #region update upanel
                                if (childData.Rows.Count > 0)
                                {
                                    // DataTable column lookup ignores letter case here, so
                                    // "itemID" finds an itemId column. Field<int> throws if the
                                    // value is DBNull or not an int.
                                    int itemId = childData.Rows[0].Field<int>("itemID");
                                    oSurfaceItem childItem = new oSurfaceItem();
                                    // If the lookup returns several items, the last one is kept.
                                    foreach (oSurfaceItem currentSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), string.Empty))
                                    {
                                        childItem = currentSurface;
                                    }

                                    // Criteria columns and values are matched by position in two
                                    // comma-separated lists. For example, child surface 7 filters
                                    // on surfaceId 7 and the Picklist field type.
                                    foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", childSurface.recId.ToString() + "," + ((int)pNums.FieldType.Picklist).ToString(), string.Empty))
                                    {
                                        // The last picklist whose "upv" panel exists replaces the
                                        // "up" panel found earlier, so that panel is the one
                                        // refreshed.
                                        if (pnlSurfaceForm.FindControl("upv" + childSurface.recId.ToString() + field.surfaceFieldName) != null)
                                        {
                                            upControl = (UpdatePanel)pnlSurfaceForm.FindControl("upv" + childSurface.recId.ToString() + field.surfaceFieldName);
                                        }
                                    }
                                }
                                #endregion
                            }
                        }
                        #endregion

                        if (upControl != null)
                            upControl.Update();
                        // Ends after the first qualifying region row, so each metadata row
                        // triggers at most one bind.
                        break;
                    }
                }
            }
        }
        catch (Exception surfaceException)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, surfaceException, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Sets ActiveTabPanel to the tab holding a child surface. The path goes from the child surface
    /// to the Surface-type field that names it, then to its parent section, then to that section's
    /// parent tab. The tab's li client id is stored.
    /// </summary>
    private void SetActiveTabForChild(int surfaceId)
    {
        try
        {
            foreach (oSurface childSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), string.Empty))
            {
                // Results are ordered by sequence, and the break after the first name match means
                // the earliest such field wins.
                foreach (oSurfaceField sField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", base.SurfaceApp.recId.ToString() + ",1," + ((int)pNums.FieldType.Surface).ToString(), "sequence"))
                {
                    if (sField.relationalSurface == childSurface.name)
                    {
                        foreach (oSurfaceField sectionField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", sField.parentId.ToString(), string.Empty))
                        {
                            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", sectionField.parentId.ToString(), string.Empty))
                            {
                                HtmlGenericControl li;
                                // The form and view layouts use different tab prefixes, li_f or
                                // li_v, so the prefix follows whichever panel is visible.
                                if (pnlSurfaceForm.Visible)
                                    li = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);
                                else
                                    li = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_v" + field.surfaceFieldName);

                                // When no li is found, ActiveTabPanel keeps its previous value.
                                if (li != null)
                                {
                                    base.ActiveTabPanel = li.ClientID;
                                }
                                break;
                            }
                            break;
                        }
                        break;
                    }
                }
            }
        }
        catch (Exception surfaceException)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, surfaceException, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills each active content-directory label on the surface with the HTML of the content record
    /// it references. Failures lead to the same logging and /error redirect as the other methods.
    /// </summary>
    private void PopulateSurfaceFormContentType(int _surfaceId)
    {
        try
        {
            foreach (oSurfaceField sField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", _surfaceId + ",1," + ((int)pNums.FieldType.ContentDirectory).ToString(), "sequence"))
            {
                if ((sField.surfaceFieldTypeId == (int)pNums.FieldType.ContentDirectory) || (sField.surfaceFieldTypeId == (int)pNums.FieldType.LookupCategory))
                {
                    pNums.FieldType controlType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), sField.surfaceFieldTypeId);

                    if (controlType == pNums.FieldType.ContentDirectory)
                    {
                        // The label shares the field name as its ID. The cast throws if another
                        // control type has that ID, and the catch below handles the exception.
                        Label lblField = (Label)pnlSurfaceForm.FindControl(sField.surfaceFieldName);
                        if (lblField != null)
                        {
                            // If the content id matches several records, the last one's HTML is
                            // kept. If none match, the label text stays as it was.
                            foreach(oContent content in xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "recId", sField.contentId.ToString(), string.Empty))
                            {
                                lblField.Text = content.contentHTML;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception surfaceException)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, surfaceException, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
