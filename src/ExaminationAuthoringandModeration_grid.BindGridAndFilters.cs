/*
 * Renders a read-only, paged grid for an examination authoring and moderation surface, with column
 * filters that narrow it. ReloadControl fills the filter list boxes from the surface data,
 * optionally preselects a Profiles filter, and then binds the grid. BuildSurfaceGridFilter turns
 * list box selections into a SQL-style WHERE fragment, and both binding paths share it.
 * BindSurfaceGrid adds an assignment clause for users below Student level, counts matching rows to
 * set the paging labels, and then loads one page into the repeater. The filter list boxes are both
 * input and output: their selections drive the queries, and the query results then refill their
 * items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Net.Mail;
using System.Net.Configuration;
using System.Web.Script.Serialization;

//phoenix
using framework_business;
using framework_library;
using Telerik.Web.UI;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_grid : ISurfaceBase {
    protected Label lblPanelHeading;
    protected Label lblSurfaceName;
    protected LinkButton btnNew;
    protected LinkButton btnBulkUpdate;
    protected LinkButton btnEdit;
    protected LinkButton lnkCompareView;
    protected LinkButton lnkGridView;
    protected UpdatePanel upHeading;
    /// <summary>
    /// Each filterable surface field has a colFilter_&lt;fieldName&gt; list box and a
    /// divFilter_&lt;fieldName&gt; wrapper. Code finds them through divFilterColumns.FindControl,
    /// so these IDs must match the field's surfaceFieldName exactly.
    /// </summary>
    protected ListBox colFilter_SubjectOverview_SubjectInformation_Year;
    protected HtmlGenericControl divFilter_SubjectOverview_SubjectInformation_Year;
    protected ListBox colFilter_SubjectOverview_SubjectInformation_Type;
    protected HtmlGenericControl divFilter_SubjectOverview_SubjectInformation_Type;
    protected ListBox colFilter_SubjectOverview_SubjectInformation_Level;
    protected HtmlGenericControl divFilter_SubjectOverview_SubjectInformation_Level;
    protected ListBox colFilter_SubjectOverview_SubjectInformation_Paper;
    protected HtmlGenericControl divFilter_SubjectOverview_SubjectInformation_Paper;
    protected ListBox colFilter_SubjectOverview_SubjectInformation_SubjectName;
    protected HtmlGenericControl divFilter_SubjectOverview_SubjectInformation_SubjectName;
    protected ListBox colFilter_SubjectOverview_SubjectInformation_Status;
    protected HtmlGenericControl divFilter_SubjectOverview_SubjectInformation_Status;
    protected LinkButton lnkRefreshFilterSurfaceGrid;
    protected LinkButton lnkRemoveFilterSurfaceGrid;
    protected LinkButton lnkFilterSurfaceGrid;
    protected HtmlGenericControl divFilterColumns;
    protected DropDownList ddSurfaceEntries;
    protected LinkButton btnPageBack;
    protected HtmlInputText txbPageNumber;
    protected Label lblPageCount;
    protected Label lblCount;
    protected LinkButton btnPageNext;
    protected HtmlInputText txbSearchSurface;
    protected Button btnSearch;
    protected Panel pnlSurfaceGridFilter;
    protected Repeater rptExaminationAuthoringandModeration0;
    protected Panel pnlSurfaceGrid;
    protected Panel pnlSurfaceCompare;
    protected UpdatePanel upSurface;
    protected controls_module_userLink userLink;
    protected RadAsyncUpload radUpload;
    protected RadProgressManager radProgress;
    protected Panel pnlFiles;
    protected HiddenField hfFieldNameFile;
    protected Button btnCloseFileModal;
    protected UpdatePanel upAddFile;
    protected controls_admin_attachments files;
    protected controls_module_surfacenotes notes;
    protected RadEditor radNewNote;
    protected RadAsyncUpload radUploadNotes;
    protected RadProgressManager radProgressNotes;
    protected Label lblNoteTypeCustom;
    protected DropDownList ddNoteCustom;
    protected HtmlGenericControl divNoteCustom;
    protected Panel pnlNotes;
    protected HiddenField hfFieldNameNote;
    protected Button btnCancelNote;
    protected Button btnSaveNote;
    protected UpdatePanel upAddNote;
    protected controls_admin_imageUpload imageUpload;
    protected ValidationSummary sumBulkUpdate;
    protected Label lblBulkUpdateResult;
    protected Panel pnlBulkUpdateResult;
    protected Panel pnlBulkUpdate;
    protected UpdatePanel upBulkUpdate;
    protected Button btnSaveBulkUpdate;
    protected Label lblModCleanTitle;
    protected Literal litModCleanBody;
    
    //controls
    private const string surfacePath = "~/controls/surface/";
    private const string controlPath = "~/controls/";
    private const string tempPath = "~/upload/temp/";
    private bool mailSent;
    /// <summary>
    /// Casts the request context's profile and application instance to the site's generated types,
    /// so they can be used without a cast at each call.
    /// </summary>
    protected new System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; } }
    protected ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)this.Context.ApplicationInstance; } }

    /// <summary>
    /// Sets the page size and the add-button access, then binds the filters before the grid. The
    /// grid's WHERE clause is read from the filter selections, so the grid must be bound last.
    /// </summary>
    public override void ReloadControl(oSurfaceItem item, bool isView, bool isNew, bool isPersisting = false) {
        oUser user = handler.ReturnUser();
        
        // grid settings
        int startIndex = 0;
        // Default of 50 rows per page. The positive-value check below keeps a zero pagingCount
        // from reaching the page-count division in BindSurfaceGrid.
        int maxRecords = 50;
        if (MainGridOptions.pagingCount > 0) {
            maxRecords = MainGridOptions.pagingCount;
            // Syncs the page-size dropdown only when it already offers the configured size, so an
            // unlisted size still pages correctly but leaves the dropdown as it was.
            if (ddSurfaceEntries.Items.FindByValue(MainGridOptions.pagingCount.ToString()) != null)
                ddSurfaceEntries.SelectedValue = MainGridOptions.pagingCount.ToString();
        }

        //check access
        btnNew.Visible = (user.userType >= MainGridOptions.addAccessType && user.userType != (int)pNums.UserType.Mimic) || (user.mimicUserType >= MainGridOptions.addAccessType && user.userType == (int)pNums.UserType.Mimic);
        
        // load filters before grid to preselect any profile filters
        BindSurfaceGridColumnFilters(false);

        //pre-select column filter for Profiles
        oSetup setup = handler.ReturnSetup(false);
        if (setup.code == "STUD-1" && SurfaceApp.name == "Profiles") {
            // The first bind ignores selections. Once the Profiles status value is preselected, a
            // second bind with retention narrows every list box's items to the rows that match it.
            STUD1_PreSelectProfilesFilter();
            BindSurfaceGridColumnFilters(true);
        }

        // load grid data and filters
        BindSurfaceGrid(startIndex, maxRecords);
    }
    
    /// <summary>
    /// Left empty because this grid only lists records and saves nothing.
    /// </summary>
    public override void SaveControl(bool finish, bool draft, bool closing) {
        // this surface doesn't have the ability to update
    }

    /// <summary>
    /// Counts the matching rows, works out the page count and the start row from the page box, and
    /// binds that page to each Repeater inside pnlSurfaceGrid. Returns the number of rows bound, or
    /// 0 when SurfaceApp is null or an error sends the user to /error.
    /// </summary>
    private int BindSurfaceGrid(int startIndex, int maxRecords) {
        int rows = 0;

        try {
            oUser user = handler.ReturnUser();
            oSetup setup = handler.ReturnSetup(false);

            if (SurfaceApp != null) {
                oSurface surface = (oSurface)SurfaceApp;
                DataTable surfaceData = new DataTable();
                string surfaceGridWhere = BuildSurfaceGridFilter();
                string filter = txbSearchSurface.Value;
                // Users below Student level only see records where their display name fills one of
                // the five SubjectResources role columns.
                if (user.userType < (int)pNums.UserType.Student) {
                    // show current records I have been assigned specific module roles
                    string userDisplay = (user.userDisplay ?? "").Replace("'", "''");
                    // Joins the role clause to any column-filter clause with AND, so both must
                    // hold.
                    if (surfaceGridWhere != string.Empty)
                        surfaceGridWhere = surfaceGridWhere + " AND ";
                    else
                        surfaceGridWhere = surfaceGridWhere + " ";
                    surfaceGridWhere = surfaceGridWhere
                        + " (SubjectOverview_SubjectResources_Examiner = '" + userDisplay
                        + "' OR SubjectOverview_SubjectResources_InternalModerator = '" + userDisplay
                        + "' OR SubjectOverview_SubjectResources_Reviewer = '" + userDisplay
                        + "' OR SubjectOverview_SubjectResources_ExternalModerator = '" + userDisplay
                        + "' OR SubjectOverview_SubjectResources_AssessmentSpecialist = '" + userDisplay
                        + "') ";
                }

                int linkUserId = 0;
                // When a session user exists, it replaces the handler's user for the link-user
                // check.
                if (framework_library.utils.verifySession("user")) user = (oUser)Session["user"];
                // Linked surfaces restrict plain User accounts to rows tied to their own recId,
                // and 0 means no restriction.
                if (surface.linkUser && user.userType == (int)pNums.UserType.User)
                    linkUserId = user.recId;

                int grossRecords = 0;
                // Published and unpublished surfaces are read through separate data calls. The
                // count and the paged fetch below use the same branch so that they agree.
                if (surface.isPublished)
                    grossRecords = xData.GetPublishedSurfaceDataCount(surface.recId, linkUserId, filter, surfaceGridWhere, false);
                else
                    grossRecords = xData.GetSurfaceQueryDataCount(surface.recId, linkUserId, filter, surfaceGridWhere, false);

                // update paging labels
                if ((grossRecords / maxRecords).ToString().Contains(".")) lblPageCount.Text = (int.Parse((grossRecords / maxRecords + 1).ToString().Substring(0, (grossRecords / maxRecords + 1).ToString().IndexOf("."))) + 2).ToString();
                else lblPageCount.Text = (grossRecords / maxRecords + 1).ToString();

                // With a single page there is nothing to step through, so the back and next
                // buttons and the page box are disabled.
                if (lblPageCount.Text == "1") {
                    btnPageBack.Enabled = false;
                    btnPageNext.Enabled = false;
                    txbPageNumber.Disabled = true;
                } else {
                    btnPageBack.Enabled = true;
                    btnPageNext.Enabled = true;
                    txbPageNumber.Disabled = false;
                }
                lblCount.Text = grossRecords.ToString();

                // An empty or unparsable page box leaves pageNumber at 1 or 0. A number above the
                // page count is clamped to the last page.
                int pageNumber = 1;
                if (txbPageNumber.Value != string.Empty)
                    int.TryParse(txbPageNumber.Value, out pageNumber);
                if (pageNumber > int.Parse(lblPageCount.Text))
                    pageNumber = int.Parse(lblPageCount.Text);

                // Converts the page to a zero-based row offset: page 3 at 50 per page starts at
                // row 100. A zero or negative page starts at row 0.
                if (pageNumber > 0)
                    startIndex = (pageNumber - 1) * maxRecords;
                else
                    startIndex = (0) * maxRecords;

                // reset paging if needed
                if (pageNumber > 0)
                    txbPageNumber.Value = pageNumber.ToString();
                else
                    txbPageNumber.Value = "1";

                // build surface order by
                string surfaceOrderBy = BuildSurfaceOrderBy(SurfaceApp.recId);

                // grid data
                if (surface.isPublished)
                    surfaceData = xData.GetPublishedSurfaceDataPaged(surface.recId, startIndex, maxRecords, surfaceOrderBy, filter, User.recId, linkUserId, surfaceGridWhere, false, false);
                else
                    surfaceData = xData.GetSurfaceQueryDataPaged(surface.recId, startIndex, maxRecords, surfaceOrderBy, filter, User.recId, linkUserId, surfaceGridWhere, false, false);

                if (surfaceData != null)
                    rows = surfaceData.Rows.Count;

                foreach (Control cntrl in pnlSurfaceGrid.Controls) {
                    if (cntrl.GetType() == typeof(Repeater)) {
                        Repeater rpt = (Repeater)cntrl;
                        // Aggregates are reset and computed from this page's DataTable before
                        // binding, so the totals reflect only the rows shown.
                        SetAggregates(surfaceData, surface.recId);
                        rpt.DataSource = surfaceData;
                        rpt.DataBind();

                        //customize grid for module surface
                        if (setup.code == "STUD-1" && SurfaceApp.name.StartsWith("Profiles"))
                            STUD1_SetProfilesVisibleColumns(rpt, user);
                    }
                }
            }
        } catch (Exception ex) {
            // Errors are logged and the response is redirected to /error without ending it, so the
            // method still returns the rows counted so far.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

        return rows;
    }

    /// <summary>
    /// Reads the surface's grid options and returns defaultSort. When several option records exist,
    /// the last one wins, and with none the order-by is empty.
    /// </summary>
    private string BuildSurfaceOrderBy(int surfaceId) {
        string orderBy = "";

        foreach (oSurfaceGridOptions opts in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceId.ToString(), "", "pal_", false))
            orderBy = opts.defaultSort;

        return orderBy;
    }

    /// <summary>
    /// When a grid option has showAggregate set, this resets the total and average entry for each
    /// aggregate field to 0. It then writes the dictionaries back to their properties and hands the
    /// data to sumDataTable.
    /// </summary>
    private void SetAggregates(DataTable surfaceData, int surfaceId) {
        try {
            Dictionary<string, decimal> totals = this.SurfaceGridTotals;
            Dictionary<string, decimal> avgs = this.SurfaceGridAverages;

            foreach (oSurfaceGridOptions gridOpt in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceId.ToString(), "", "pal_", false)) {
                if (gridOpt.showAggregate) {
                    foreach (oSurfaceGridAggregate aggColumn in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridAggregate), "surfaceId", surfaceId.ToString(), "", "pal_", false)) {
                        foreach (oSurfaceField f in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", aggColumn.surfaceFieldId.ToString(), "", "pal_", false)) {
                            // Removing the key before adding it avoids the duplicate-key exception
                            // of Dictionary.Add and zeroes any value left from an earlier bind.
                            if (totals.ContainsKey(f.surfaceFieldName))
                                totals.Remove(f.surfaceFieldName);
                            totals.Add(f.surfaceFieldName, 0);

                            if (avgs.ContainsKey(f.surfaceFieldName))
                                avgs.Remove(f.surfaceFieldName);
                            avgs.Add(f.surfaceFieldName, 0);
                        }
                    }
                }
            }

            this.SurfaceGridTotals = totals;
            this.SurfaceGridAverages = avgs;

            sumDataTable(surfaceData);
        } catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Uses a companion "&lt;canvas display&gt; Columns" surface to hide grid headers whose OnGrid
    /// flag is not 1. Errors here are only logged, so the grid still shows with all its columns.
    /// </summary>
    private void STUD1_SetProfilesVisibleColumns(Repeater repeater, oUser user) {
        try {
            // Runs only when the routed canvas title contains the surface name in lower case.
            if (handler.GetRoutedData("canvas-title").Contains(SurfaceApp.name.ToLower())) {
                foreach (oCanvas canvas in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "name", handler.GetRoutedData("canvas-title"), "", "pal_", false)) {
                    foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "surface", canvas.display + " Columns", "", "pal_", false)) {
                        // Reads up to 500 column-setting rows, unsorted and unfiltered.
                        DataTable data = xData.GetSurfaceQueryDataPaged(surface.recId, 0, 500, "", "", user.recId, 0, "", false, false);
                        oSurfaceField fieldFilter = new oSurfaceField();
                        oSurfaceField fieldVisible = new oSurfaceField();
                        foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surface.recId.ToString(), "", "pal_", false)) {
                            // A field whose name ends in "Field" holds the header cell suffix, and
                            // one ending in "OnGrid" holds the visibility flag. If several fields
                            // match, the last one wins.
                            if (field.surfaceFieldName.EndsWith("Field"))
                                fieldFilter = field;
                            else if (field.surfaceFieldName.EndsWith("OnGrid"))
                                fieldVisible = field;
                        }

                        // make sure linked fields are valid
                        if (fieldFilter.recId <= 0 || fieldVisible.recId <= 0 || data.Columns[fieldFilter.surfaceFieldName] == null || data.Columns[fieldVisible.surfaceFieldName] == null) break;

                        foreach (DataRow row in data.Rows) {
                            // The repeater's first item holds the header template, and its cells
                            // are found by the ID "th" followed by the row's field value.
                            HtmlTableCell cell = (HtmlTableCell)repeater.Controls[0].Controls[0].FindControl("th" + row[fieldFilter.surfaceFieldName]);
                            if (cell != null)
                                if (row[fieldVisible.surfaceFieldName].ToString() != "1") {
                                    cell.Attributes.Add("data-visible", "false");
                                    // A priority of 99 marks the hidden column as the lowest
                                    // priority for the grid's client-side display.
                                    cell.Attributes["data-priority"] = "99";
                                } else
                                    cell.Attributes.Remove("date-visible");
                        }
                        // Only the first matching Columns surface is applied.
                        break;
                    }
                }
            }
        } catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
        }
    }

    /// <summary>
    /// Selects the Status filter item that matches the profile page in the route, then disables the
    /// list box so the user cannot change it.
    /// </summary>
    private void STUD1_PreSelectProfilesFilter() {
        try {
            // preselect current profile selection in the column filters
            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter,surfaceFieldDisplay", SurfaceApp.recId + ",1,Status", "sequence", "pal_", false)) {
                HtmlGenericControl divFilter = (HtmlGenericControl)divFilterColumns.FindControl("divFilter_" + field.surfaceFieldName);
                ListBox lbFilter = (ListBox)divFilterColumns.FindControl("colFilter_" + field.surfaceFieldName);
                if (divFilter != null && lbFilter != null && handler.GetRoutedData("canvas-title").Contains(SurfaceApp.name.ToLower())) {
                    // The profile page is the canvas title with the surface name removed: for the
                    // surface "Profiles", the title "profilesinprogress" leaves "inprogress".
                    string profilePage = handler.GetRoutedData("canvas-title").Replace(SurfaceApp.name.ToLower(), "");
                    if (profilePage.Length > 0) {
                        // deal with items that don't exist
                        ListItem selected = null;
                        foreach (ListItem li in lbFilter.Items) {
                            // Compares item text with spaces removed and lower-cased, so "In
                            // Progress" matches "inprogress".
                            if (li.Text.Replace(" ", "").ToLower() == profilePage) {
                                selected = li;
                                break;
                            }
                        }

                        // When no item matches, a "-" item is added and selected, so the filter
                        // still holds a selection for that page.
                        if (selected == null) {
                            lbFilter.Items.Add(new ListItem("-", "-"));
                            lbFilter.Items.FindByValue("-").Selected = true;
                        } else
                            lbFilter.Items.FindByValue(selected.Value).Selected = true;

                        // The disabled attribute only affects the rendered element, and the
                        // selection made above stays on the server control.
                        lbFilter.Attributes.Add("disabled", "true");
                    }
                }
            }
        } catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Builds one "&lt;field&gt; IN (...)" clause for each filter list box with a selection,
    /// joining them with AND in field sequence. Returns an empty string when filtering is off or
    /// nothing is selected.
    /// </summary>
    private string BuildSurfaceGridFilter() {
        string surfaceGridWhere = "";

        try {
            // Returns early when the grid does not allow filters, so no list box is read.
            if (!MainGridOptions.allowFilter) return surfaceGridWhere;

            StringBuilder builder = new StringBuilder();

            foreach (oSurfaceField f in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter", SurfaceApp.recId + ",1", "sequence", "pal_", false)) {
                ListBox lbFilter = (ListBox)divFilterColumns.FindControl("colFilter_" + f.surfaceFieldName);

                if (lbFilter != null) {
                    bool noQuote = false;

                    // do not use quotes on int or decimals
                    if (f.surfaceFieldTypeId == (int)pNums.FieldType.Number || f.surfaceFieldTypeId == (int)pNums.FieldType.Decimal)
                        noQuote = true;

                    int[] selected = lbFilter.GetSelectedIndices();

                    string condition = "";
                    for (int i = 0; i < selected.Count(); i++) {
                        // Doubles single quotes so the value stays inside its SQL string literal.
                        string selectedValue = lbFilter.Items[selected[i]].Value.Replace("'", "''");

                        // The "(blank)" item stands for an empty value and becomes '' in the
                        // clause.
                        if (selectedValue == "(blank)")
                            selectedValue = "";

                        // numbers are written as they are, anything else is written as a quoted literal
                        decimal numericValue;
                        // A Number field value is left unquoted only when it parses as an
                        // invariant-culture decimal. Selecting 10 and 12 on such a field gives IN
                        // (10, 12), while a non-numeric value on that field is still quoted.
                        bool quoteValue = !noQuote || !decimal.TryParse(selectedValue, NumberStyles.Number, CultureInfo.InvariantCulture, out numericValue);

                        if (condition == string.Empty)
                            condition = (quoteValue ? "'" : "") + selectedValue + (quoteValue ? "'" : "");
                        else
                            condition = condition + ", " + (quoteValue ? "'" : "") + selectedValue + (quoteValue ? "'" : "");
                    }

                    // A list box with no selection adds nothing. After the first clause each new
                    // one starts with " AND ", and AppendLine puts every clause on its own line.
                    if (condition != string.Empty)
                        if (builder.ToString() == string.Empty)
                            builder.AppendLine(f.surfaceFieldName + " IN (" + condition + ") ");
                        else
                            builder.AppendLine(" AND " + f.surfaceFieldName + " IN (" + condition + ") ");
                }
            }

            surfaceGridWhere = builder.ToString();
        } catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

        return surfaceGridWhere;
    }

    /// <summary>
    /// Refills every filter list box with the distinct non-empty values of its column across all
    /// matching rows. It hides list boxes whose conditional-visibility rule is not met, and shows
    /// divFilterColumns only when at least one list box was filled. With retainSelections true, the
    /// current selections also filter the data and are re-applied afterwards.
    /// </summary>
    private void BindSurfaceGridColumnFilters(bool retainSelections) {
        bool display = false;

        try {
            if (SurfaceApp == null) return;
            if (!MainGridOptions.allowFilter) return;

            string surfaceGridWhere = "";
            string filter = txbSearchSurface.Value;

            // Without retention the WHERE clause stays empty, so the values come from the whole
            // surface, narrowed only by the search box and the link user.
            if (retainSelections)
                surfaceGridWhere = BuildSurfaceGridFilter();

            int linkUserId = 0;
            oUser user = new oUser();
            if (framework_library.utils.verifySession("user")) user = (oUser)Session["user"];
            if (SurfaceApp.linkUser && user.userType == (int)pNums.UserType.User)
                linkUserId = user.recId;

            int grossRecords = 0;
            if (SurfaceApp.isPublished)
                grossRecords = xData.GetPublishedSurfaceDataCount(SurfaceApp.recId, linkUserId, filter, surfaceGridWhere, false);
            else
                grossRecords = xData.GetSurfaceQueryDataCount(SurfaceApp.recId, linkUserId, filter, surfaceGridWhere, false);

            // Fetches all matching rows by passing the count as the page size, so every distinct
            // value can be offered.
            DataTable surfaceData = new DataTable();
            if (SurfaceApp.isPublished)
                surfaceData = xData.GetPublishedSurfaceDataPaged(SurfaceApp.recId, 0, grossRecords, "", filter, User.recId, linkUserId, surfaceGridWhere, false, false);
            else
                surfaceData = xData.GetSurfaceQueryDataPaged(SurfaceApp.recId, 0, grossRecords, "", filter, User.recId, linkUserId, surfaceGridWhere, false, false);

            // Finds the recId of the Filter action named "Visible". A field with that action is
            // shown only when its source filter has a matching selection.
            int surfaceAction = 0;
            foreach (oSurfaceAction sa in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", ((int)pNums.SurfaceFieldAction.Filter).ToString() + ",Visible", "", "pal_", false))
                surfaceAction = sa.recId;

            bool show = true;
            ArrayList filterFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter", SurfaceApp.recId + ",1", "sequence", "pal_", false);
            foreach (oSurfaceField f in filterFields) {
                show = true;
                HtmlGenericControl divFilter = (HtmlGenericControl)divFilterColumns.FindControl("divFilter_" + f.surfaceFieldName);
                ListBox lbFilter = (ListBox)divFilterColumns.FindControl("colFilter_" + f.surfaceFieldName);

                // check filter conditions
                if (lbFilter != null && divFilter != null) {
                    // check to see if filter should be shown
                    if (f.actionType == (int)pNums.SurfaceFieldAction.Filter && f.action == surfaceAction) {
                        show = false;
                        string filterValues = "";
                        // Wraps each allowed value in pipes, so "A;B" becomes "|A||B|". Testing
                        // for "|A|" then matches whole values only and not substrings.
                        foreach (string val in f.actionValue.Split(';'))
                            filterValues = filterValues + "|" + val + "|";

                        // The source field is looked up among the same filter fields. A missing
                        // source list box leaves the field hidden.
                        foreach (oSurfaceField lupF in filterFields) {
                            if (lupF.recId == f.actionSource) {
                                ListBox lbSource = (ListBox)divFilterColumns.FindControl("colFilter_" + lupF.surfaceFieldName);
                                if (lbSource != null) {
                                    foreach (ListItem lbSourceItem in lbSource.Items) {
                                        if (lbSourceItem.Selected && filterValues.Contains("|" + lbSourceItem.Value + "|")) {
                                            show = true;
                                            break;
                                        }
                                    }
                                }
                                break;
                            }
                        }
                    }

                    // hide or show filter dropdown
                    if (show) {
                        divFilter.Visible = true;
                        divFilter.Attributes.Remove("style");
                    } else {
                        // A hidden filter loses its items and selection, so BuildSurfaceGridFilter
                        // adds no clause for it.
                        lbFilter.ClearSelection();
                        lbFilter.Items.Clear();
                        divFilter.Attributes.Add("style", "display: none");
                        continue;
                    }

                    // add available values
                    int[] selected = lbFilter.GetSelectedIndices();
                    string[] selectedValues = new string[selected.Count()];
                    for (int i = 0; i < selected.Count(); i++)
                        selectedValues[i] = lbFilter.Items[selected[i]].Value;

                    // ToTable with distinct set to true returns one row per unique value of this
                    // column.
                    DataTable distinctColumnData = surfaceData.DefaultView.ToTable(true, new string[] { f.surfaceFieldName });
                    lbFilter.ClearSelection();
                    lbFilter.Items.Clear();

                    foreach (DataRow dr in distinctColumnData.Rows) {
                        // special handling for date fields to conform to timezones
                        if (f.surfaceFieldTypeId == (int)pNums.FieldType.DateTime) {
                            if (f.surfaceDateTypeId == (int)pNums.FieldDateType.Date) {
                                // only show dates
                                lbFilter.Items.Add(new ListItem(dr[0].ToString(), dr[0].ToString()));
                            } else {
                                if (dr[0].ToString().Trim() != string.Empty) {
                                    // now time display and sorting (by converting to date string)
                                    string listItemText = framework_library.utils.formatDateToString(DateTime.Parse(dr[0].ToString()));
                                    string listItemValue = String.Format("{0:yyyy-MM-dd}", dr[0]);
                                    lbFilter.Items.Add(new ListItem(listItemText, listItemValue));
                                }
                            }
                        } else {
                            // Other field types skip empty values, so no blank item is added from
                            // the data.
                            if (dr[0].ToString().Trim() != string.Empty)
                                lbFilter.Items.Add(new ListItem(dr[0].ToString(), dr[0].ToString()));
                        }
                    }

                    // Marks that at least one visible filter was filled, which the finally block
                    // uses to show the filter area.
                    display = true;

                    // re-select previously selected values
                    if (retainSelections)
                        foreach (string s in selectedValues)
                            if (lbFilter.Items.FindByValue(s) != null)
                                lbFilter.Items.FindByValue(s).Selected = true;
                            else {
                                // handle profiles
                                oSetup setup = handler.ReturnSetup(false);
                                if (setup.code == "STUD-1" && SurfaceApp.name == "Profiles") {
                                    lbFilter.Items.Add(new ListItem(s, s));
                                    lbFilter.Items.FindByValue(s).Selected = true;
                                }
                            }
                }
            }
        } catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        } finally {
            // Runs even after an error or an early return, and hides the filter area when no list
            // box was filled.
            if (display)
                divFilterColumns.Visible = true;
            else
                divFilterColumns.Visible = false;
        }
    }

    /// <summary>
    /// Loads the item by recId, marks the control as a clone, and stores a parcel with the surface,
    /// the item and the clone flag in the session. It then redirects to the same URL, without its
    /// query string, in form mode.
    /// </summary>
    private void CloneSurface(int itemId) {
        try {
            foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false)) {
                base.IsClone = true;
                pNums.SurfaceGridEditType editType = (pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), base.SurfaceAppGridEditTypeId);

                oSurfaceControlParcel scp = new oSurfaceControlParcel();
                scp.SurfaceApp = base.SurfaceApp;
                scp.SurfaceAppItem = item;
                scp.IsClone = true;
                Session["SurfaceControlParcel"] = scp;

                // The false argument lets the request continue instead of ending it. If more than
                // one item matched, each pass would overwrite the parcel and the redirect.
                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
            }
        } catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Adds or removes the noShowSurfaceAdd CSS class. With "btn noShowSurfaceAdd", showing gives
    /// "btn" and hiding gives "btn noShowSurfaceAdd". Because Except returns distinct items,
    /// repeated classes are also collapsed to one. Any exception is ignored, so the button keeps
    /// its current classes.
    /// </summary>
    private void ToggleHeadingButtonVisibility(bool show, LinkButton btn) {
        try {
            string hide = "noShowSurfaceAdd";
            if (show)
                btn.CssClass = string.Join(" ", btn.CssClass
                                                    .Split(' ')
                                                    .Except(new[] { string.Empty, hide })
                                                    .ToArray());
            else
                btn.CssClass = string.Join(" ", btn
                                                    .CssClass
                                                    .Split(' ')
                                                    .Except(new[] { string.Empty, hide })
                                                    .Concat(new[] { hide })
                                                    .ToArray()); //read-only
        } catch { } //catch all for any permission down the line
    }

    /// <summary>
    /// Switches between the grid and compare panels. Both show the New and Bulk Update buttons and
    /// hide Edit. Any other panel name changes nothing, but the heading panel is still refreshed.
    /// </summary>
    private void TogglePanels(string panelName) {
        switch (panelName) {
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

        // The heading buttons sit in upHeading, so it has to be refreshed for their class changes
        // to show in a partial postback.
        upHeading.Update();
    }
}
