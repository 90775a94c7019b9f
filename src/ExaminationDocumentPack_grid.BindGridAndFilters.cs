/*
 * Shows one configured surface as a paged grid of rows that can be filtered and searched.
 * ReloadControl sets the page size and the New button, rebuilds the filter list boxes, then binds
 * a page. Selections in the list boxes become an IN-clause string through BuildSurfaceGridFilter.
 * The count query and the paged data query both receive that same string, along with the search
 * box text. When the setup code is "STUD-1" and the surface is Profiles, extra steps preselect a
 * status filter from the routed canvas title and hide grid columns according to a companion
 * columns surface. Most failures go to the exception helper and then redirect to /error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Reflection;
using Telerik.Web.UI;
using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationDocumentPack_grid : ISurfaceBase {
    const string surfacePath = "~/controls/surface/";
    const string controlPath = "~/controls/";
    const string tempPath = "~/upload/temp/";

    private bool mailSent;

    /// <summary>
    /// Binds the datasource to the surfaceGrid repeater and populates the filter lists
    /// </summary>
    public override void ReloadControl(framework_business.oSurfaceItem item, bool isView, bool isNew, bool isPersisting = false) {
        oUser tempUser = handler.ReturnUser();
        int startIndex = 0;
        // Default page size, used unless the grid options give a positive pagingCount.
        int maxRecords = 50;

        if (MainGridOptions.pagingCount > 0) {
            maxRecords = MainGridOptions.pagingCount;
            // The page-size dropdown is only set when it already has a matching item, because
            // setting SelectedValue to a value that is not in the list throws.
            if (ddSurfaceEntries.Items.FindByValue(MainGridOptions.pagingCount.ToString()) != null)
                ddSurfaceEntries.SelectedValue = MainGridOptions.pagingCount.ToString();
        }

        // The button is hidden only when both clauses hold. A candidate whose mimicUserType
        // reaches addAccessType makes the second clause false, so the button shows. A
        // non-candidate whose userType reaches addAccessType makes the first clause false, so it
        // shows. A non-candidate below addAccessType meets both clauses, so it is hidden.
        if ((tempUser.userType < this.MainGridOptions.addAccessType || tempUser.userType == (int)enumUserSecurityLevel.CANDIDATE)
            && (tempUser.mimicUserType < this.MainGridOptions.addAccessType || tempUser.userType != (int)enumUserSecurityLevel.CANDIDATE))
            btnNew.Visible = false;
        else
            btnNew.Visible = true;

        // The filter lists are built before the STUD-1 preselect, because that step looks up the
        // list boxes and their items. They are then rebuilt with retainSelections true, so every
        // other list is narrowed to rows matching the preselected status.
        BindSurfaceGridColumnFilters(false);

        //STUDENT-1-CUSTOM
        if (handler.ReturnSetup().code == "STUD-1" && base.SurfaceApp.name == "Profiles") {
            STUD1_PreSelectProfilesFilter();
            BindSurfaceGridColumnFilters(true);
        }

        // startIndex is passed as 0, but BindSurfaceGrid recalculates it from the page number box.
        BindSurfaceGrid(startIndex, maxRecords);
    }

    public override void SaveControl(bool finish, bool draft, bool closing) {
    }

    /// <summary>
    /// Binds a data source to the specified Surface repeater.
    /// </summary>
    private int BindSurfaceGrid(int startIndex, int maxRecords) {
        // Ends up as the number of rows on the bound page, not the total matching count shown in
        // lblCount.
        int totalRecords = 0;

        try {
            oUser tempUser = handler.ReturnUser();
            oSetup tempSetup = handler.ReturnSetup();

            if (base.SurfaceApp != null) {
                oSurface tempSurface = base.SurfaceApp;
                DataTable surfaceData = new DataTable();
                string surfaceGridFilter = BuildSurfaceGridFilter();
                string surfaceSearch = txbSearchSurface.Value;
                int tempIndicatorId = 0;

                // The session user, when present, replaces the user returned by the handler.
                if (utils.verifySession("user"))
                    tempUser = (oUser)Session["user"];

                // For surfaces linked to users, a userType of 1 restricts the data to that user's
                // recId through the indicator id. Otherwise the indicator stays 0.
                if (tempSurface.linkUser && tempUser.userType == 1)
                    tempIndicatorId = tempUser.recId;

                int tempRowCount = 0;
                // The count uses the same search text and filter as the paged query, so the page
                // count matches the data that is actually returned.
                if (tempSurface.isPublished)
                    tempRowCount = xData.GetPublishedSurfaceDataCount(tempSurface.recId, tempIndicatorId, surfaceSearch, surfaceGridFilter);
                else
                    tempRowCount = xData.GetSurfaceQueryDataCount(tempSurface.recId, tempIndicatorId, surfaceSearch, surfaceGridFilter);

                // This is ceiling division. For example, 120 rows with 50 per page gives (120 +
                // 49) / 50 = 3 pages. Zero rows gives 0, which Math.Max raises to 1.
                lblPageCount.Text = Math.Max(1, (tempRowCount + maxRecords - 1) / maxRecords).ToString();

                // With a single page there is nowhere to move, so the back, next and page number
                // inputs are all disabled.
                if (lblPageCount.Text == "1") {
                    btnPageBack.Enabled = false;
                    btnPageNext.Enabled = false;
                    txbPageNumber.Disabled = true;
                } else {
                    btnPageBack.Enabled = true;
                    btnPageNext.Enabled = true;
                    txbPageNumber.Disabled = false;
                }

                lblCount.Text = tempRowCount.ToString();

                int tempPageNum = 1;
                // If the entry is not a number, TryParse leaves tempPageNum at 0, and the steps
                // below treat 0 as page 1.
                if (txbPageNumber.Value != string.Empty)
                    int.TryParse(txbPageNumber.Value, out tempPageNum);

                // Clamps the page number to the last page. Entering 7 when there are 3 pages gives
                // page 3, so startIndex becomes 100 with 50 per page.
                if (tempPageNum > int.Parse(lblPageCount.Text))
                    tempPageNum = int.Parse(lblPageCount.Text);

                // Zero or negative page numbers start at the first row.
                if (tempPageNum > 0)
                    startIndex = (tempPageNum - 1) * maxRecords;
                else
                    startIndex = 0 * maxRecords;

                // Writes the corrected page number back to the box, so the next postback starts
                // from a valid page.
                if (tempPageNum > 0)
                    txbPageNumber.Value = tempPageNum.ToString();
                else
                    txbPageNumber.Value = "1";

                // The sort comes from the surface's grid options and may be an empty string.
                string surfaceOrderBy = BuildSurfaceOrderBy(base.SurfaceApp.recId);

                // The paged queries take the User property's recId separately from
                // tempIndicatorId, which carries the user restriction.
                if (tempSurface.isPublished)
                    surfaceData = xData.GetPublishedSurfaceDataPaged(tempSurface.recId, startIndex, maxRecords,
                            surfaceOrderBy, surfaceSearch, User.recId, tempIndicatorId, surfaceGridFilter);
                else
                    surfaceData = xData.GetSurfaceQueryDataPaged(tempSurface.recId, startIndex, maxRecords,
                            surfaceOrderBy, surfaceSearch, User.recId, tempIndicatorId, surfaceGridFilter);
                if (surfaceData != null)
                    totalRecords = surfaceData.Rows.Count;
                // Each Repeater found directly inside pnlSurfaceGrid is bound to the same table.
                // The aggregate totals are reset and recomputed from that table before every
                // DataBind.
                foreach (Control baseTable in pnlSurfaceGrid.Controls) {
                    if (baseTable.GetType() == typeof(Repeater)) {
                        Repeater gridRepeater = (Repeater)baseTable;
                        SetAggregates(surfaceData, tempSurface.recId);
                        gridRepeater.DataSource = surfaceData;
                        gridRepeater.DataBind();

                        //STUDENT-1-CUSTOM
                        if (tempSetup.code == "STUD-1" && base.SurfaceApp.name.StartsWith("Profiles"))
                            STUD1_SetProfilesVisibleColumns(gridRepeater, tempUser);
                    }
                }
            }
        } catch (Exception ex) {
            // Redirect is called with endResponse false, so the method still runs on and returns
            // the row count reached so far.
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

        return totalRecords;
    }

    /// <summary>
    /// Adds sort statement (if any) - worked on with surface builder
    /// </summary>
    private string BuildSurfaceOrderBy(int surfaceId) {
        // The last options row found for the surface supplies the sort. If there are no options,
        // the result is an empty string.
        string strReturn = "";

        foreach (oSurfaceGridOptions tempOptions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions),
                 "surfaceId", surfaceId.ToString())) {
            strReturn = tempOptions.defaultSort;
        }

        return strReturn;
    }

    /// <summary>
    /// Sets up the aggregate data table
    /// </summary>
    private void SetAggregates(DataTable surfaceData, int surfaceId) {
        try {
            // Works on the stored totals and averages dictionaries and writes them back after
            // every aggregate field has been reset.
            Dictionary<string, decimal> gridTotals = SurfaceGridTotals;
            Dictionary<string, decimal> gridAverages = SurfaceGridAverages;

            foreach (oSurfaceGridOptions tempOptions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions),
                     "surfaceId", surfaceId.ToString())) {
                // Aggregates are only prepared when showAggregate is set on the options row, and
                // the aggregate list is queried again for each such row.
                if (tempOptions.showAggregate) {
                    foreach (oSurfaceGridAggregate tempAggregate in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridAggregate), "surfaceId", surfaceId.ToString())) {
                        foreach (oSurfaceField tempField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", tempAggregate.surfaceFieldId.ToString())) {
                            // The key is removed and then added with 0, so a field left over from
                            // an earlier bind is reset instead of causing a duplicate-key
                            // exception from Add.
                            if (gridTotals.ContainsKey(tempField.surfaceFieldName))
                                gridTotals.Remove(tempField.surfaceFieldName);
                            gridTotals.Add(tempField.surfaceFieldName, 0);

                            if (gridAverages.ContainsKey(tempField.surfaceFieldName))
                                gridAverages.Remove(tempField.surfaceFieldName);
                            gridAverages.Add(tempField.surfaceFieldName, 0);
                        }
                    }
                }
            }

            SurfaceGridTotals = gridTotals;
            SurfaceGridAverages = gridAverages;
            // sumDataTable then fills the reset entries from the rows on the current page.
            sumDataTable(surfaceData);
        } catch (Exception ex) {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Displays OnGrid surface columns
    /// </summary>
    private void STUD1_SetProfilesVisibleColumns(Repeater repeater, oUser user) {
        try {
            // Only runs when the routed canvas title contains the lower-cased surface name. The
            // same title then names the canvas whose display text selects the columns surface,
            // "<display> Columns".
            if (handler.GetRoutedData("canvas-title").Contains(base.SurfaceApp.name.ToLower())) {
                foreach (oCanvas tempCanvas in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "name", handler.GetRoutedData("canvas-title"))) {
                    foreach (oSurface tempSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "surface", tempCanvas.display + " Columns")) {
                        // Reads up to 500 rows of the columns surface. Each row names a grid
                        // column and says whether it is shown.
                        DataTable surfaceData = xData.GetSurfaceQueryDataPaged(tempSurface.recId, 0, 500, "", "", user.recId);
                        oSurfaceField fieldField = new oSurfaceField();
                        oSurfaceField filterField = new oSurfaceField();

                        foreach (oSurfaceField tempField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", tempSurface.recId.ToString())) {
                            // The field whose name ends in "Field" supplies the column key, and
                            // the one ending in "OnGrid" supplies the visibility flag. If several
                            // fields match, the later one wins.
                            if (tempField.surfaceFieldName.EndsWith("Field"))
                                fieldField = tempField;
                            else if (tempField.surfaceFieldName.EndsWith("OnGrid"))
                                filterField = tempField;
                        }

                        // If either field or its data column is missing, the loop is left without
                        // touching any header.
                        if (fieldField.recId <= 0 || filterField.recId <= 0 || surfaceData.Columns[fieldField.surfaceFieldName] == null || surfaceData.Columns[filterField.surfaceFieldName] == null) {
                            break;
                        }

                        foreach (DataRow displayRow in surfaceData.Rows) {
                            // Header cells are looked up in the repeater's first child, by id "th"
                            // followed by the column key.
                            HtmlTableCell colHeader = (HtmlTableCell)repeater.Controls[0].Controls[0].FindControl("th" + displayRow[fieldField.surfaceFieldName].ToString());
                            if (colHeader != null) {
                                // Any flag other than "1" marks the header with data-visible false
                                // and data-priority 99. A flag of "1" removes data-visible.
                                if (displayRow[filterField.surfaceFieldName].ToString() != "1") {
                                    colHeader.Attributes.Add("data-visible", "false");
                                    colHeader.Attributes["data-priority"] = "99";
                                } else {
                                    colHeader.Attributes.Remove("data-visible");
                                }
                            }
                        }

                        // Only the first matching columns surface is applied.
                        break;
                    }
                }
            }
        } catch (Exception ex) {
            // Errors here are logged without a redirect, so the grid stays visible even if the
            // column settings fail.
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
        }
    }

    private void STUD1_PreSelectProfilesFilter() {
        try {
            // Only filter fields of this surface whose display name is "Status" are considered, in
            // sequence order.
            foreach (oSurfaceField tempField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter,surfaceFieldDisplay", base.SurfaceApp.recId + ",1,Status", "sequence")) {
                HtmlGenericControl divFilter = (HtmlGenericControl)divFilterColumns.FindControl("divFilter_" + tempField.surfaceFieldName);
                ListBox lbFilter = (ListBox)divFilterColumns.FindControl("colFilter_" + tempField.surfaceFieldName);

                if (divFilter != null && lbFilter != null && handler.GetRoutedData("canvas-title").Contains(base.SurfaceApp.name.ToLower())) {
                    // The status is what is left of the canvas title once the lower-cased surface
                    // name is removed. For example, "profilesactive" on the Profiles surface
                    // leaves "active".
                    string receivedStatus = handler.GetRoutedData("canvas-title").Replace(base.SurfaceApp.name.ToLower(), "");

                    if (receivedStatus.Length > 0) {
                        ListItem selectedItem = null;

                        foreach (ListItem li in lbFilter.Items) {
                            // Items are compared with spaces removed and lower-cased, so the item
                            // text "In Progress" matches the status "inprogress".
                            if (li.Text.Replace(" ", "").ToLower() == receivedStatus) {
                                selectedItem = li;
                                break;
                            }
                        }

                        // If no item matches, a "-" item is added and selected, so the filter
                        // still applies a selection instead of falling back to every status.
                        if (selectedItem == null) {
                            lbFilter.Items.Add(new ListItem("-", "-"));
                            lbFilter.Items.FindByValue("-").Selected = true;
                        } else {
                            lbFilter.Items.FindByValue(selectedItem.Value).Selected = true;
                        }

                        // The list box is disabled so the preselected status cannot be changed
                        // from the page.
                        lbFilter.Attributes.Add("disabled", "true");
                    }
                }
            }
        }
        catch (Exception ex) {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Builds surface filter into sql useable where statement.
    /// </summary>
    private string BuildSurfaceGridFilter() {
        string strReturn = "";

        try {
            // When filtering is turned off for the grid, no filter text is produced and every row
            // is eligible.
            if (MainGridOptions.allowFilter == false)
                return strReturn;

            StringBuilder strFilter = new StringBuilder();
            // Each filter field is paired with its list box by the id "colFilter_" plus the field
            // name. Fields with no list box add nothing.
            foreach (oSurfaceField tempField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter", base.SurfaceApp.recId + ",1", "sequence")) {
                ListBox lbFilter = (ListBox)divFilterColumns.FindControl("colFilter_" + tempField.surfaceFieldName);
                if (lbFilter != null) {
                    bool isNumeric = false;

                    if (tempField.surfaceFieldTypeId == (int)pNums.FieldType.Number || tempField.surfaceFieldTypeId == (int)pNums.FieldType.Decimal)//int/decimal
                        isNumeric = true;

                    int[] indexArray = lbFilter.GetSelectedIndices();
                    string selectedItems = "";
                    for (int i = 0; i < indexArray.Count(); i++) {
                        // Single quotes are doubled before the value is placed inside a quoted
                        // literal.
                        string itemValue = lbFilter.Items[indexArray[i]].Value.Replace("'", "''");

                        // The "(blank)" item stands for an empty value.
                        if (itemValue == "(blank)")
                            itemValue = "";

                        decimal numericValue;
                        // For Number and Decimal fields, any selected value that does not parse as
                        // an invariant-culture decimal is dropped. Values that parse are left
                        // unquoted.
                        if (isNumeric && itemValue != "" && !decimal.TryParse(itemValue, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out numericValue))
                            continue;

                        // Text values are wrapped in single quotes and joined with ", ".
                        if (selectedItems == string.Empty)
                            selectedItems = (isNumeric ? "" : "'") + itemValue + (isNumeric ? "" : "'");
                        else
                            selectedItems = selectedItems + ", " + (isNumeric ? "" : "'") + itemValue + (isNumeric ? "" : "'");
                    }

                    // Each field's clause is joined to the previous ones with AND. For example,
                    // Status with Open and Closed plus a numeric Year of 2020 gives Status IN
                    // ('Open', 'Closed') followed by AND Year IN (2020).
                    if (selectedItems != string.Empty) {
                        if (strFilter.ToString() == string.Empty)
                            strFilter.AppendLine(tempField.surfaceFieldName + " IN (" + selectedItems + ") ");
                        else
                            strFilter.AppendLine(" AND " + tempField.surfaceFieldName + " IN (" + selectedItems + ") ");
                    }
                }
            }

            strReturn = strFilter.ToString();
        } catch (Exception ex) {
            // After an error, strReturn is still empty, so callers get no filter.
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

        return strReturn;
    }

    private void BindSurfaceGridColumnFilters(bool retainSelections) {
        // Becomes true once any filter list box is shown. The finally block uses it to show or
        // hide the whole filter area.
        bool bExists = false;

        try {
            if (base.SurfaceApp == null)
                return;

            if (MainGridOptions.allowFilter == false)
                return;

            string strQuery = "";
            string strSearch = txbSearchSurface.Value;
            // With retainSelections true, the data is narrowed by the current selections first, so
            // each list only offers values that still occur together with the other selections.
            if (retainSelections)
                strQuery = BuildSurfaceGridFilter();

            int tempIndicatorId = 0;
            oUser tempUser = new oUser();
            if (utils.verifySession("user"))
                tempUser = (oUser)Session["user"];

            if (base.SurfaceApp.linkUser && tempUser.userType == 1)
                tempIndicatorId = tempUser.recId;

            // The count is used as the page size, so the fetch returns every matching row in one
            // page.
            int tempRowCount = 0;
            if (base.SurfaceApp.isPublished)
                tempRowCount = xData.GetPublishedSurfaceDataCount(base.SurfaceApp.recId, tempIndicatorId, strSearch, strQuery);
            else
                tempRowCount = xData.GetSurfaceQueryDataCount(base.SurfaceApp.recId, tempIndicatorId, strSearch, strQuery);

            DataTable surfaceData = new DataTable();
            if (base.SurfaceApp.isPublished)
                surfaceData = xData.GetPublishedSurfaceDataPaged(base.SurfaceApp.recId, 0, tempRowCount, "",
                    strSearch, User.recId, tempIndicatorId, strQuery);
            else
                surfaceData = xData.GetSurfaceQueryDataPaged(base.SurfaceApp.recId, 0, tempRowCount, "",
                    strSearch, User.recId, tempIndicatorId, strQuery);

            int tempAccessLevel = 0;
            // The recId of the last matching "Visible" action is kept. Fields with that action
            // depend on the selection in a source field.
            foreach (oSurfaceAction tempAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", 3 + ",Visible")) {
                tempAccessLevel = tempAction.recId;
            }

            bool blnColumnVisible = true;

            ArrayList arrSurfaceField = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter", base.SurfaceApp.recId + ",1", "sequence");
            foreach (oSurfaceField tempField in arrSurfaceField) {
                blnColumnVisible = true;

                //reset/clear drill down filter
                HtmlGenericControl divFilter = (HtmlGenericControl)divFilterColumns.FindControl("divFilter_" + tempField.surfaceFieldName);
                ListBox lbFilter = (ListBox)divFilterColumns.FindControl("colFilter_" + tempField.surfaceFieldName);
                if (lbFilter != null && divFilter != null) {
                    // A conditional field is shown only when its source field's list box has a
                    // selected value in the semicolon-separated actionValue. For example, "A;B"
                    // becomes "|A||B|", and a selected "B" matches "|B|".
                    if (tempField.actionType == 3 && tempField.action == tempAccessLevel) {
                        blnColumnVisible = false;
                        string strAllowable = "";

                        foreach (string tempAllowable in tempField.actionValue.Split(';'))
                            strAllowable += "|" + tempAllowable + "|";

                        foreach (oSurfaceField tempSource in arrSurfaceField) {
                            if (tempSource.recId == tempField.actionSource) {
                                ListBox lbSource = (ListBox)divFilterColumns.FindControl("colFilter_" + tempSource.surfaceFieldName);
                                // If the source list box is missing, the field stays hidden.
                                if (lbSource == null)
                                    break;

                                foreach (ListItem tempItem in lbSource.Items) {
                                    if (tempItem.Selected == true && strAllowable.Contains("|" + tempItem.Value + "|")) {
                                        blnColumnVisible = true;
                                        break;
                                    }
                                }

                                break;
                            }
                        }
                    }

                    if (blnColumnVisible) {
                        divFilter.Visible = true;
                        divFilter.Attributes.Remove("style");
                    } else {
                        // A hidden filter is emptied, so BuildSurfaceGridFilter gets no selections
                        // from it.
                        lbFilter.ClearSelection();
                        lbFilter.Items.Clear();
                        divFilter.Attributes.Add("style", "display: none");
                        continue;
                    }

                    // The current selections are saved before the items are cleared, so they can
                    // be restored after the list is rebuilt.
                    int[] indexArray = lbFilter.GetSelectedIndices();
                    string[] selected = new string[indexArray.Count()];
                    for (int i = 0; i < indexArray.Count(); i++)
                        selected[i] = lbFilter.Items[indexArray[i]].Value;

                    // The list is built from the distinct values of this column in the fetched
                    // rows.
                    DataTable tempColumns = surfaceData.DefaultView.ToTable(true, tempField.surfaceFieldName);

                    lbFilter.ClearSelection();
                    lbFilter.Items.Clear();
                    foreach (DataRow tempColRow in tempColumns.Rows) {
                        if (tempField.surfaceFieldTypeId == (int)pNums.FieldType.Date) {//date objects
                            // Year-only date fields list the parsed year. A value that does not
                            // parse is listed as it stands.
                            if (tempField.surfaceDateTypeId == pNums.SurfaceDateType.Year) {//year only
                                DateTime tempValue = new DateTime();
                                if (DateTime.TryParse(tempColRow[0].ToString(), out tempValue))
                                    tempColRow[0] = tempValue.Year.ToString();
                                lbFilter.Items.Add(new ListItem(tempColRow[0].ToString(), tempColRow[0].ToString()));
                            } else {
                                // Other dates skip blanks, display text formatted by
                                // utils.formatDateToString, and use a yyyy-MM-dd value.
                                if (tempColRow[0].ToString().Trim() != string.Empty) {
                                    string strDisplayDate = utils.formatDateToString(DateTime.Parse(tempColRow[0].ToString()));
                                    string strSortableDate = string.Format("{0:yyyy-MM-dd}", tempColRow[0]);

                                    lbFilter.Items.Add(new ListItem(strDisplayDate, strSortableDate));
                                }
                            }
                        } else {
                            // Non-date values are listed with the same text and value, and blanks
                            // are skipped.
                            if (tempColRow[0].ToString().Trim() != string.Empty)
                                lbFilter.Items.Add(new ListItem(tempColRow[0].ToString(), tempColRow[0].ToString()));
                        }
                    }

                    bExists = true;
                    if (retainSelections) {
                        // Saved selections are selected again where the value still exists. For
                        // STUD-1 Profiles, a missing value is added back and selected, so the
                        // preselected status survives narrowing.
                        foreach (string s in selected) {
                            if (lbFilter.Items.FindByValue(s) != null)
                                lbFilter.Items.FindByValue(s).Selected = true;
                            else if (handler.ReturnSetup().code == "STUD-1" && base.SurfaceApp.name == "Profiles") {//STUDENT-1-CUSTOM
                                lbFilter.Items.Add(new ListItem(s, s));
                                lbFilter.Items.FindByValue(s).Selected = true;
                            }
                        }
                    }
                }
            }
        } catch (Exception ex) {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        } finally {
            // Runs even after the early returns, so the filter area is hidden whenever no filter
            // list box was shown.
            if (bExists)
                divFilterColumns.Visible = true;
            else
                divFilterColumns.Visible = false;
        }
    }

    /// <summary>
    /// Clones an existing surface item and opens it in form mode
    /// </summary>
    /// <param name="itemId">The item to clone</param>
    private void CloneSurface(int itemId) {
        try {
            // For each matching item, the surface and item are placed in a clone parcel in
            // session, and the page reloads in form mode without its other query values. Redirect
            // is called with endResponse false, so the loop carries on.
            foreach (oSurfaceItem tempItem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString())) {
                base.IsClone = true;

                oSurfaceControlParcel surfaceParcel = new oSurfaceControlParcel();
                surfaceParcel.SurfaceApp = base.SurfaceApp;
                surfaceParcel.SurfaceAppItem = tempItem;
                surfaceParcel.IsClone = true;
                base.Session["SurfaceControlParcel"] = surfaceParcel;

                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
            }
        } catch (Exception ex) {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Shows / hides given heading panel depending on active panel state
    /// </summary>
    /// <param name="show">A value indicating whether or not to show the heading button</param>
    /// <param name="btn">The control to show/hide</param>
    private void ToggleHeadingButtonVisibility(bool show, LinkButton btn) {
        try {
            // The button is hidden by adding this class. Except removes empty entries and repeated
            // classes, so "btn noShowSurfaceAdd" becomes "btn" when shown and gets the class
            // exactly once when hidden.
            string cssName = "noShowSurfaceAdd";

            if (show)
                btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new[] { "", cssName }).ToArray());
            else
                btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new[] { "", cssName }).Concat(new[] { cssName }).ToArray());
        } catch { }
    }

    /// <summary>
    /// Both panel names keep New and Bulk Update available and hide Edit, and differ only in which
    /// panel is visible. An unknown name changes nothing but still updates the heading.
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

        // Refreshes upHeading so the changed button classes reach the page.
        upHeading.Update();
    }
}
