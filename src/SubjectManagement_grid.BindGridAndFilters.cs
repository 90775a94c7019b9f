using framework_business;
using framework_library;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;




public partial class controls_surface_custom_SubjectManagement_grid : ISurfaceBase
{
    private const string surfacePath = "~/controls/surface/";
    private const string controlPath = "~/controls/";
    private const string tempPath = "~/upload/temp/";
    private bool mailSent;

    /// <summary>
    /// code to reload control after postback
    /// </summary>
    public override void ReloadControl(oSurfaceItem item, bool isView, bool isNew, bool isPersisting = false)
    {

        //get vars
        oUser cUser = framework_business.handler.ReturnUser();


        //set drop down list to last used if exists
        int surfaceEntryAmount = 0;
        int surfaceEntryAmountToDisplay = 50;
        // With no stored page size, paging defaults to 50. A stored size not among the dropdown's
        // values still drives paging, but the dropdown keeps its default.
        if (MainGridOptions.pagingCount > 0)
        {
            surfaceEntryAmountToDisplay = MainGridOptions.pagingCount;
            //if the value does not exist, default the dropdownlist to first entry
            if (ddSurfaceEntries.Items.FindByValue(MainGridOptions.pagingCount.ToString()) != null)
                ddSurfaceEntries.SelectedValue = MainGridOptions.pagingCount.ToString();    //set the selected value of the page count dropdownlist
        }


        //potential read only control updates=============            
        //add
        btnNew.Visible = (cUser.userType >= MainGridOptions.addAccessType && cUser.userType != (int)pNums.UserType.Mimic) || (cUser.mimicUserType >= MainGridOptions.addAccessType && cUser.userType == (int)pNums.UserType.Mimic); //users other than mimicked users


        //filters
        BindSurfaceGridColumnFilters(false);

        // stud 1 special case of Profiles surface: when the Profiles surface is called from the Profiles[XXX] canvas
        // a special Subject filter is preselected showing ONLY the non-default entries of this surface, i.e. each Profiles[XXX] canvas
        // has its own grid with the required columns displayed depending on the canvas and the default Side and Default data cannot be accessed
        // this has been implemented to avoid the column issue of the surface namely that the first two if not three column headers are fixed
        // thereby not allowing the column data to span across the grid. if only the relevant columns are required for the Profiles[XXX] canvas
        // the issue is, so far, resolved
        //
        // NOTE: this has been implemented to take account also for the Checklist surface, which is used in a similar manner on
        // Checklist[XXX] canvases. the Profiles and Checklist surfaces and potentially any other surface modelled on the Profiles surface structure
        // need to adhere to certain conventions:
        // 1) first two columns are AUTOCLICK and NAME
        // 2) third AND not fourth column is STATUS. note that the "Active" status is typically hidden and all profiles below the Canvas
        // Level have the "Active" status
        // 3) fourth AND not third column is the classification field 
        // 4) the School Level columns are fields with the term School as part of the name, e.g. Primary School, Secondary School and will always be present
        // in the surface
        // 5) finally, for the purposes of the branching logic, the "implements" dropdown allowed value are of the form XXX :: Default
        // the PMS specific branching logic stops the cascade, which would have displayed the default fields and side logic, when the specific School, i.e. the XXX
        // is selected. this allows the Default logic to work properly
        //
        // additionally, for the Checklist surface, the expectation is that there is a matching Surface canvas such as Checklist[XXX] where the XXX will match the School 
        // the system is configured to use subjects from

        // there can be other code using this style of configuration e.g. SetProfilesVisibleColumns
        if (framework_business.handler.ReturnSetup(false).code == "STUD-1" && SurfaceApp.name == "Profiles")
        {
            // The Status filter must be preselected before this second bind. The bind with
            // retainSelections set rebuilds the lists from data filtered by that selection and
            // keeps it selected.
            STUD1_PreSelectProfilesFilter();
            BindSurfaceGridColumnFilters(true);
        }

        // surfaceEntryAmount is passed as 0; BindSurfaceGrid works out the real start index from
        // the page number box.
        BindSurfaceGrid(surfaceEntryAmount, surfaceEntryAmountToDisplay);

    }

    /// <summary>
    /// save control
    /// </summary>
    public override void SaveControl(bool finish, bool draft, bool closing)
    {
    }

    /// <summary>
    /// binds the surface grid
    /// </summary>
    private int BindSurfaceGrid(int startIndex, int maxRecords)
    {
        int returnCount = 0;
        try
        {
            oUser user = framework_business.handler.ReturnUser();
            oSetup setup = framework_business.handler.ReturnSetup(false);

            if (SurfaceApp != null)
            {
                oSurface surface = SurfaceApp;
                DataTable dt = new DataTable();

                //build filter
                string filter = BuildSurfaceGridFilter();

                //search surface
                string searchSurface = txbSearchSurface.Value;
                int userId = 0;

                // A session user replaces the one from ReturnUser. This user decides the linkUser
                // restriction below.
                if (utils.verifySession("user"))
                    user = (oUser)Session["user"];

                //users can only view surfaces, which are linked to their own user account
                //this is specified with the 'restrict to logged in user' checkbox on a surface
                if (surface.linkUser && user.userType == (int)pNums.UserType.User)
                    userId = user.recId;

                //get grid entry count
                int surfaceEntryCount = 0;
                // Published surfaces read through the published data calls and the rest through
                // the query calls. The count and the paged fetch must use the same source, or the
                // page totals will not match the rows.
                if (surface.isPublished)
                    surfaceEntryCount = xData.GetPublishedSurfaceDataCount(surface.recId, userId, searchSurface, filter, false);
                else
                    surfaceEntryCount = xData.GetSurfaceQueryDataCount(surface.recId, userId, searchSurface, filter, false);

                //set label
                decimal surfacePageCount = surfaceEntryCount / maxRecords;
                if ((surfacePageCount).ToString().Contains("."))
                    lblPageCount.Text = (int.Parse(((surfaceEntryCount / maxRecords) + 1).ToString().Substring(0, ((surfaceEntryCount / maxRecords) + 1).ToString().IndexOf(".")))
                                            + 2).ToString();
                else
                    lblPageCount.Text = ((surfaceEntryCount / maxRecords) + 1).ToString();

                //disable or enable back/forward buttons
                if (lblPageCount.Text == "1")
                {
                    btnPageBack.Enabled = false;
                    btnPageNext.Enabled = false;
                    txbPageNumber.Disabled = true;
                }
                else
                {
                    btnPageBack.Enabled = true;
                    btnPageNext.Enabled = true;
                    txbPageNumber.Disabled = false;
                }

                lblCount.Text = surfaceEntryCount.ToString();

                //get start index
                int pageNumber = 1;
                // A value that does not parse leaves pageNumber at 0, which falls to page 1 below.
                if (txbPageNumber.Value != string.Empty)
                    int.TryParse(txbPageNumber.Value, out pageNumber);

                //if the value is greater than it can be, set the value to max
                if (pageNumber > int.Parse(lblPageCount.Text))
                    pageNumber = int.Parse(lblPageCount.Text);

                // The start index is zero-based. For example, page 3 with 50 per page starts at
                // row 100.
                if (pageNumber > 0)
                    startIndex = (pageNumber - 1) * maxRecords;
                else
                    startIndex = 0 * maxRecords;

                //set page to one if no page has been selected
                if (pageNumber > 0)
                    txbPageNumber.Value = pageNumber.ToString();
                else
                    txbPageNumber.Value = "1";




                //get ordering
                String orderBy = BuildSurfaceOrderBy(SurfaceApp.recId);

                //get and bind grid data
                //collect surface data
                if (surface.isPublished)
                    dt = xData.GetPublishedSurfaceDataPaged(surface.recId, startIndex, maxRecords, orderBy, searchSurface, User.recId, userId, filter, false, false);
                else
                    dt = xData.GetSurfaceQueryDataPaged(surface.recId, startIndex, maxRecords, orderBy, searchSurface, User.recId, userId, filter, false, false);


                if (dt != null)
                    returnCount = dt.Rows.Count;

                // Only Repeater children are bound. Aggregates are reset before binding so the
                // item templates see the new totals.
                foreach (Control c in pnlSurfaceGrid.Controls)
                {
                    if (c.GetType() == typeof(Repeater))
                    {
                        Repeater repMain = (Repeater)c;

                        //add up aggregates
                        SetAggregates(dt, surface.recId);

                        repMain.DataSource = dt;
                        repMain.DataBind();

                        // Column hiding must follow DataBind, because the header cells exist only
                        // once the repeater has bound.
                        if (setup.code == "STUD-1" && SurfaceApp.name.StartsWith("Profiles"))
                            STUD1_SetProfilesVisibleColumns(repMain, user);


                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            // The false argument lets the request continue instead of throwing
            // ThreadAbortException; code after the call still runs.
            Response.Redirect("/error", false);
        }

        return returnCount;
    }

    /// <summary>
    /// gets surface order by
    /// </summary>
    private string BuildSurfaceOrderBy(int surfaceId)
    {
        string orderBy = "";

        // If several grid option records exist, the defaultSort of the last one read is used. With
        // none, the order is an empty string.
        foreach (oSurfaceGridOptions gridOption in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceId.ToString(), string.Empty))
            orderBy = gridOption.defaultSort;

        return orderBy;
    }

    /// <summary>
    /// sets aggregates
    /// </summary>
    private void SetAggregates(DataTable surfaceData, int surfaceId)
    {
        try
        {
            Dictionary<string, decimal> totals = SurfaceGridTotals;
            Dictionary<string, decimal> averages = SurfaceGridAverages;

            foreach (oSurfaceGridOptions gridOption in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceId.ToString(), string.Empty))
            {
                // Totals are only set up when the grid option enables aggregates; otherwise the
                // stored dictionaries are passed on unchanged.
                if (gridOption.showAggregate)
                {
                    foreach (oSurfaceGridAggregate gridAggregate in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridAggregate), "surfaceId", surfaceId.ToString(), string.Empty))
                    {
                        foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", gridAggregate.surfaceFieldId.ToString(), string.Empty))
                        {
                            // Each aggregated field is reset to 0 before sumDataTable runs, so
                            // totals are not carried over from the last bind. The remove and add
                            // also prevent a duplicate-key exception.
                            if (totals.ContainsKey(field.surfaceFieldName))
                                totals.Remove(field.surfaceFieldName);
                            totals.Add(field.surfaceFieldName, 0);

                            if (averages.ContainsKey(field.surfaceFieldName))
                                averages.Remove(field.surfaceFieldName);
                            averages.Add(field.surfaceFieldName, 0);
                        }
                    }
                }
            }

            // The dictionaries are written back through the properties so the reset values are
            // kept beyond this method.
            SurfaceGridTotals = totals;
            SurfaceGridAverages = averages;

            sumDataTable(surfaceData);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    ///<summary>
    /// this is a special arrangement to focus the Profile[canvas-title] surfaces on only their portion of the Profiles surface
    /// so the user sees only the relevant columns to the subject they are interested in and not fields relating to other subjects.
    /// 
    /// The basic premise is to check for the presence of a particular boolean which determines whether the column is displayed or not. 
    /// Depending on the value of this boolean, the column will be added to the existing columns or not.
    /// The reason for this check is that the number of columns are fixed prior to entry into the code by virtue of the ascx code in this appilcation
    /// render the page grid column structure based on a "hard" list of columns. When the profile page happens to come from a canvas with one of those
    /// "hard" columns depending upon the value of this boolean, the code does not have the ability to insert the column because it is fixed beforehand
    /// In the future it maybe preferable to move away from this method of arranging columns to a more dynamic lightweight system when the fixed columns
    /// need to be moved into the same system as the remaining columns on the page grid
    ///             
    /// this function will now automatically check for surfaces containing the current canvas title which include "Columns" in their name
    /// then determines if that surface contains 1) a field with the suffix, i.e. Field e.g. Country Field 2) a field with the suffix OnGrid - e.g. Country OnGrid
    /// e.g. if a surface is called Country Columns and is located in the Country canvas, the system will check for the presence of Country Field and Country OnGrid
    /// if these two fields do not exist or are not found by object name, then nothing happens.
    /// if these fields exist and are found: the system will select all the data based on the ownership of the canvas, i.e. all checklists read
    /// 
    /// </summary>
    private void STUD1_SetProfilesVisibleColumns(Repeater repeater, oUser user)
    {
        try
        {
            // Runs only when the routed canvas title contains the surface name in lower case, for
            // example a title of profilessecondary for the Profiles surface.
            if( framework_business.handler.GetRoutedData("canvas-title").Contains(SurfaceApp.name.ToLower()) )
            {
                foreach (oCanvas canvasData in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "name", framework_business.handler.GetRoutedData("canvas-title"), string.Empty))
                {
                    // The companion surface is found by name, as the canvas display name followed
                    // by " Columns". Only the first such surface is used, because of the break
                    // below.
                    foreach (oSurface columns in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "surface", (canvasData.display + " Columns"), string.Empty))
                    {
                        // Up to 500 rows are read, with no user restriction, search or filter.
                        DataTable dt = framework_business.xData.GetSurfaceQueryDataPaged(columns.recId, 0, 500, "", "", user.recId, 0, "", false, false);

                        oSurfaceField field = new oSurfaceField(); // this will be the field e.g. "Secondary Field"
                        oSurfaceField fieldToggle = new oSurfaceField(); // this will be the field's visible toggle
                        foreach (oSurfaceField ff in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", columns.recId.ToString(), string.Empty))
                        {
                            // Among the fields, the last whose name ends in Field and the last
                            // ending in OnGrid are used.
                            if (ff.surfaceFieldName.EndsWith("Field"))
                                field = ff;
                            else if (ff.surfaceFieldName.EndsWith("OnGrid"))
                                fieldToggle = ff;
                        }

                        // If either field, or its column in the data, is missing, nothing is
                        // changed. This break leaves the loop over surfaces.
                        if (field.recId <= 0 || fieldToggle.recId <= 0 || dt.Columns[field.surfaceFieldName] == null || dt.Columns[fieldToggle.surfaceFieldName] == null)
                            break;// not found

                        foreach (DataRow dr in dt.Rows)
                        {
                            // need to identify the cell from the repeater with the column, i.e. CountryField OnGrid field which will be of the form thCountryFieldOnGrid
                            HtmlTableCell th = (HtmlTableCell)repeater.Controls[0].Controls[0].FindControl("th" + dr[field.surfaceFieldName].ToString());
                            if (th != null)
                            {
                                // Only the value 1 keeps a column shown; any other value, empty
                                // included, hides it.
                                if (dr[fieldToggle.surfaceFieldName].ToString() != "1")
                                {
                                    th.Attributes.Add("data-visible", "false");
                                    th.Attributes["data-priority"] = "99"; // Bootstrap data-priority of 99 "takes" away the priority of the field, i.e. it doesn't have a priority
                                }
                                else
                                    th.Attributes.Remove("data-visible");

                            }

                        }

                        break; // found what we need then break
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
        }
    }

    ///<summary>
    /// this is a special arrangement to focus the Profile[canvas-title] surfaces on only their portion of the Profiles surface
    /// dynamically
    /// 
    /// prerequisites of the Profile surface:
    /// 1) first two columns are AUTOCLICK and NAME
    /// 2) third AND not fourth column is STATUS. note that the "Active" status is typically hidden and all profiles below the Canvas
    /// Level have the "Active" status
    /// 3) fourth AND not third column is the classification field 
    /// 4) the School Level columns are fields with the term School as part of the name, e.g. Primary School, Secondary School and will always be present
    /// in the surface
    /// 5) finally, for the purposes of the branching logic, the "implements" dropdown allowed value are of the form XXX :: Default
    /// 
    /// </summary>
    private void STUD1_PreSelectProfilesFilter()
    {
        try
        {
            // Only filter fields displayed as Status on this surface are preselected.
            foreach (oSurfaceField field in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter,surfaceFieldDisplay", SurfaceApp.recId + ",1,Status", "sequence"))
            {
                HtmlGenericControl filterDiv = (HtmlGenericControl)divFilterColumns.FindControl("divFilter_" + field.surfaceFieldName);
                ListBox filterList = (ListBox)divFilterColumns.FindControl("colFilter_" + field.surfaceFieldName);
                if (filterDiv != null && filterList != null && framework_business.handler.GetRoutedData("canvas-title").Contains(SurfaceApp.name.ToLower()) )
                {
                    // The surface name is stripped from the canvas title to get the school part,
                    // for example profilessecondary becomes secondary.
                    string displayValue = framework_business.handler.GetRoutedData("canvas-title").Replace(SurfaceApp.name.ToLower(), "");
                    if (displayValue.Length > 0)
                    {
#pragma warning disable 182
                        ListItem filterOverride = null;

                        foreach (ListItem li in filterList.Items)
                            if (li.Text.Replace(" ", "").ToLower() == displayValue)
                            {
                                filterOverride = li;
                                break;
                            }


                        // 1) not found then create a new ListItem representing an All/Non-Existent entry?
                        if (filterOverride == null)
                        {
                            // With no matching item, a "-" entry is selected. The filter then
                            // matches rows whose value is "-", which keeps Default rows out.
                            filterList.Items.Add(new ListItem("-", "-"));
                            filterList.Items.FindByValue("-").Selected = true;
                        }
                        else 
                            filterList.Items.FindByValue(filterOverride.Value).Selected = true;

                        // whether 1 or 2 set the field as disabled because the data is dependent upon which canvas selected
                        filterList.Attributes.Add("disabled", "true");
#pragma warning restore 182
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
    /// builds surface grid filter
    /// </summary>
    private string BuildSurfaceGridFilter()
    {
        string filterSql = "";

        try
        {
            // With filtering off for the grid, an empty filter is returned and every row is shown.
            if (!MainGridOptions.allowFilter)
                return filterSql;

            System.Text.StringBuilder sbFilter = new System.Text.StringBuilder();

            foreach (oSurfaceField field in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter", SurfaceApp.recId + ",1", "sequence"))
            {
                ListBox colFilter = (ListBox)divFilterColumns.FindControl("colFilter_" + field.surfaceFieldName);
                if (colFilter != null)
                {
                    bool bNumeric = false;
                    if (field.surfaceFieldTypeId == (int)oDataType.numeric || field.surfaceFieldTypeId == (int)oDataType.checkbox)
                        bNumeric = true;

                    int[] selectedIndices = colFilter.GetSelectedIndices();

                    string sFilter = "";
                    for (int i = 0; i < selectedIndices.Count(); i++)
                    {
                        // Single quotes are doubled so values are quoted as SQL string literals.
                        string sValue = colFilter.Items[selectedIndices[i]].Value.Replace("'", "''");
                        // The "(blank)" entry stands for an empty value.
                        if (sValue == "(blank)")
                            sValue = "";

                        //unquoted values must be numbers
                        decimal numericValue;
                        // Numeric and checkbox fields are left unquoted, so any value that is not
                        // a plain invariant-culture decimal is dropped.
                        if (bNumeric && !decimal.TryParse(sValue, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out numericValue))
                            continue;

                        //build the filter
                        if (sFilter == string.Empty)
                            sFilter = (bNumeric ? "" : "'") + sValue + (bNumeric ? "" : "'");
                        else
                            sFilter = sFilter + ", " + (bNumeric ? "" : "'") + sValue + (bNumeric ? "" : "'");
                    }

                    //build the sql filter statement
                    if (sFilter != string.Empty)
                    {
                        // Each field adds an IN clause, and the clauses are joined with AND. For
                        // example: Level IN ('A', 'B') AND Year IN (2020).
                        if (sbFilter.ToString() == string.Empty)
                            sbFilter.AppendLine(field.surfaceFieldName + " IN (" + sFilter + ") ");
                        else
                            sbFilter.AppendLine(" AND " + field.surfaceFieldName + " IN (" + sFilter + ") ");
                    }
                }
            }

            filterSql = sbFilter.ToString();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }

        return filterSql;
    }

    /// <summary>
    /// binds the surface grid column filters
    /// </summary>
    private void BindSurfaceGridColumnFilters(bool retainSelections)
    {
        bool visibleDiv = false;
        try
        {
            if (SurfaceApp == null)
                return;

            if (!MainGridOptions.allowFilter)
                return;

            string filter = "";
            //search surface
            string searchSurface = txbSearchSurface.Value;

            //build where
            if (retainSelections)
                filter = BuildSurfaceGridFilter();

            //get grid entry count
            int userId = 0;
            oUser user = new oUser();

            if (utils.verifySession("user"))
                user = (oUser)Session["user"];

            //users can only view surfaces, which are linked to their own user account
            //this is specified with the 'restrict to logged in user' checkbox on a surface
            if (SurfaceApp.linkUser && user.userType == (int)pNums.UserType.User)
                userId = user.recId;

            int surfaceEntryCount = 0;
            if (SurfaceApp.isPublished)
                surfaceEntryCount = xData.GetPublishedSurfaceDataCount(SurfaceApp.recId, userId, searchSurface, filter, false);
            else
                surfaceEntryCount = xData.GetSurfaceQueryDataCount(SurfaceApp.recId, userId, searchSurface, filter, false);

            //populate fields with distinct values
            DataTable dt = new DataTable();

            if (SurfaceApp.isPublished)
                dt = xData.GetPublishedSurfaceDataPaged(SurfaceApp.recId, 0, surfaceEntryCount, "", searchSurface, User.recId, userId, filter, false, false);
            else
                dt = xData.GetSurfaceQueryDataPaged(SurfaceApp.recId, 0, surfaceEntryCount, "", searchSurface, User.recId, userId, filter, false, false);

            //get actionId
            int actionId = 0;
            // If several actions match, the last recId read wins; if none match, actionId stays 0.
            foreach (oSurfaceAction action in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", ((int)oSurfaceAction.oActionType.VisibilityAndRequired).ToString() + ",Visible", string.Empty))
                actionId = action.recId;

            ArrayList arrSurfaceField = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter", SurfaceApp.recId + ",1", "sequence");

            //get surface fields
            bool bHideDiv = false;
            foreach (oSurfaceField field in arrSurfaceField)
            {
                bHideDiv = false;
                HtmlGenericControl filterDiv = (HtmlGenericControl)divFilterColumns.FindControl("divFilter_" + field.surfaceFieldName);
                ListBox filterList = (ListBox)divFilterColumns.FindControl("colFilter_" + field.surfaceFieldName);



                if (filterList != null && filterDiv != null)
                {
                    //test action rules to determine whether the column should be shown
                    if (field.actionType == (int)oSurfaceAction.oActionType.VisibilityAndRequired && field.action == actionId)
                    {
                        // A field tied to the Visible action starts hidden and is shown only when
                        // a selected value in its source filter list is one of its action values.
                        bHideDiv = true; //stays hidden unless a selected source value matches the action values

                        //1st build array of actionValues
                        string allActionValue = "";
                        // Each value is wrapped in pipes so the Contains test below matches whole
                        // values only. For example, "A;B" becomes "|A||B|", so "|A|" matches but a
                        // value that merely contains A does not.
                        foreach (string arrActionValue in field.actionValue.Split(';'))
                            allActionValue = allActionValue + "|" + arrActionValue + "|";

                        //2nd loop through surfaces relevant fields
                        foreach (oSurfaceField actionField in arrSurfaceField)
                        {
                            if (actionField.recId == field.actionSource)
                            {
                                ListBox cSource = (ListBox)divFilterColumns.FindControl("colFilter_" + actionField.surfaceFieldName);

                                //validation
                                if (cSource == null)
                                    break;

                                //3rd loop through selected action values
                                foreach (ListItem item in cSource.Items)
                                {
                                    if (item.Selected == true && allActionValue.Contains("|" + item.Value + "|"))
                                    {
                                        bHideDiv = false;
                                        break;
                                    }
                                }
                                // Only the first field whose recId equals actionSource is checked,
                                // whether or not a value matched.
                                break;
                            }
                        }
                    }



                    //if hiding the div, remove all items
                    if (!bHideDiv)
                    {
                        filterDiv.Visible = true;
                        filterDiv.Attributes.Remove("style");
                    }
                    else
                    {
                        // A hidden filter also loses its items, so it adds nothing to the SQL
                        // built by BuildSurfaceGridFilter.
                        filterList.ClearSelection();
                        filterList.Items.Clear();
                        filterDiv.Attributes.Add("style", "display: none");
                        // Hidden filters skip the rebind below and do not make the filter panel
                        // visible.
                        continue;
                    }



                    //get last selections
                    int[] selectedIndices = filterList.GetSelectedIndices();
                    string[] selectedValues = new string[selectedIndices.Count()];
                    for (int i = 0; i < selectedIndices.Count(); i++)
                        selectedValues[i] = filterList.Items[selectedIndices[i]].Value;


                    // DefaultView.ToTable with distinct set to true keeps one row per value of
                    // this column, so each value appears once in the list. For example, rows
                    // Maths, Maths, Art become two items.
                    DataTable dtFilter = dt.DefaultView.ToTable(true, new string[] { field.surfaceFieldName });

                    //data source
                    filterList.ClearSelection();
                    filterList.Items.Clear();

                    foreach (DataRow dr in dtFilter.Rows)
                    {
                        if (field.surfaceFieldTypeId == (int)oDataType.date)
                        {
                            // Year-type dates show only the year, with the year as both text and
                            // value. A value that does not parse is kept as it stands, and empty
                            // values are not skipped here.
                            if (field.surfaceDateTypeId == (int)oDataTypeDate.year)
                            {
                                DateTime parsedDate;
                                parsedDate = DateTime.MinValue;
                                if (DateTime.TryParse(dr[0].ToString(), out parsedDate))
                                    dr[0] = parsedDate.Year.ToString();

                                filterList.Items.Add(new ListItem(dr[0].ToString(), dr[0].ToString()));
                            }
                            else if (dr[0].ToString().Trim() != string.Empty)
                            {
                                // The text uses the library's display format, while the value is
                                // yyyy-MM-dd. Filter SQL is therefore built from the ISO value,
                                // not the displayed text.
                                string listItemText = framework_library.utils.formatDateToString(DateTime.Parse(dr[0].ToString()));
                                string listItemValue = String.Format("{0:yyyy-MM-dd}", dr[0]);
                                filterList.Items.Add(new ListItem(listItemText, listItemValue));
                            }
                        }
                        else if (dr[0].ToString().Trim() != string.Empty)
                        {
                            filterList.Items.Add(new ListItem(dr[0].ToString(), dr[0].ToString()));
                        }
                    }

                    visibleDiv = true;
                    // Selections are read before the list is cleared and reapplied only when
                    // retainSelections is true; otherwise every rebind starts with nothing
                    // selected.
                    if (retainSelections)
                    {
                        //reselect
                        foreach (string sSelected in selectedValues)
                            if (filterList.Items.FindByValue(sSelected) != null)
                                filterList.Items.FindByValue(sSelected).Selected = true;
                            else if (framework_business.handler.ReturnSetup(false).code == "STUD-1" && SurfaceApp.name == "Profiles" )
                            {
                                // For STUD-1 Profiles, a selection no longer in the data is added
                                // back as its own item and kept selected, so the filter
                                // preselected from the canvas survives the rebind.
                                filterList.Items.Add(new ListItem(sSelected, sSelected));
                                filterList.Items.FindByValue(sSelected).Selected = true;
                            }
 
                    }
                }
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
        finally
        {
            // The filter panel shows only if at least one filter list was rebound; this runs in
            // finally, so it also applies after an exception or an early return.
            if (visibleDiv)
                divFilterColumns.Visible = true;
            else
                divFilterColumns.Visible = false;
        }
    }


    /// <summary>
    /// opens a clone of the surface item in form mode
    /// </summary>
    private void CloneSurface(int itemId)
    {
        try
        {
            foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString(), string.Empty))
            {
                IsClone = true;
                pNums.SurfaceGridEditType oSurfaceGridEdit = (pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), SurfaceAppGridEditTypeId);

                oSurfaceControlParcel cSurfaceParcel = new oSurfaceControlParcel();
                cSurfaceParcel.SurfaceApp = SurfaceApp;
                cSurfaceParcel.SurfaceAppItem = surfaceItem;
                cSurfaceParcel.IsClone = true;

                Session["SurfaceControlParcel"] = cSurfaceParcel;

                // The query string is removed and mode=form added. The form reads the clone from
                // the session parcel, so the parcel must be stored before this redirect.
                Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0] + "?mode=form", false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// toggles new entry button visibility
    /// </summary>
    private void ToggleHeadingButtonVisibility(bool show, LinkButton btn)
    {
        try
        {
            string noShowClass = "noShowSurfaceAdd";

            // The hide class is removed, along with empty entries from repeated spaces, before it
            // is added again once. Toggling therefore never stacks duplicate classes.
            if (show)
                btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new string[] { "", noShowClass }).ToArray());
            else
                btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new string[] { "", noShowClass }).Concat(new string[] { noShowClass }).ToArray());
        }
        catch { }
    }

    /// <summary>
    /// toggles the visibility of panels
    /// </summary>
    private void TogglePanels(string panelName)
    {
        switch (panelName)
        {
            case "pnlSurfaceGrid":
                ToggleHeadingButtonVisibility(true, btnNew);
                ToggleHeadingButtonVisibility(true, btnBulkUpdate);

                ToggleHeadingButtonVisibility(false, btnEdit);
               
                pnlSurfaceGrid.Visible = true;
                pnlSurfaceCompare.Visible = false;
                break;
            case "pnlSurfaceCompare":
                ToggleHeadingButtonVisibility(true, btnNew);
                ToggleHeadingButtonVisibility(true, btnBulkUpdate);

                ToggleHeadingButtonVisibility(false, btnEdit);
     
                pnlSurfaceGrid.Visible = false;
                pnlSurfaceCompare.Visible = true;
                break;
        }

        // The heading update panel is refreshed so the button class changes render on partial
        // postbacks.
        upHeading.Update();
    }
}
