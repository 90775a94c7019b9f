/*
 * Turns bulk-edit inputs into surface field data records, maps a number onto a banded lookup
 * table, and prepares this grid's comparison dropdowns, tab selection and column totals.
 * SaveBulkUpdate loads the item's stored field data once, then for each bulk field starts from its
 * stored record (or a new one) and overwrites the value from the panel control named "bulk_" plus
 * the field name. The two CalculateLookup overloads run the same band search and differ only in
 * where they read the lookup surface id. BindCompareDropdowns binds one dropdown per column and
 * raises ddlCompare_SelectedIndexChanged for each. sumDataTable fills SurfaceGridTotals and
 * SurfaceGridAverages, which getTotalFor and getAverageFor then format, and every catch block logs
 * through exception.HandleException and redirects to /error with the response left running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Reflection;

using Telerik.Web.UI;

using framework_library;
using framework_business;

public partial class controls_surface_custom_SubjectManagement_grid : ISurfaceBase
{
    /// <summary>
    /// Adds one record to surfaceData for each bulk field that is not LongText or File, and returns
    /// true, or false after logging and redirecting. Nothing here writes to storage; the records
    /// only go into surfaceData.
    /// </summary>
    private bool SaveBulkUpdate(oSurfaceItem _surfaceItem, ArrayList bulkFields, ref ArrayList surfaceData)
    {
        try
        {
            // All stored field data for this surface and item is read once, ordered by recId, and
            // each field's rows are then picked out in memory.
            DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData),
                "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId");
            DataTable dtBuffer = new DataTable();
            // Clone copies only the schema, so dtBuffer can take filtered rows with the same
            // columns.
            dtBuffer = dt.Clone();
            foreach (oSurfaceField bulkField in bulkFields)
            {
                // skip long text and file field types.
                if (bulkField.surfaceFieldTypeId != (int)pNums.FieldType.LongText &&
                    bulkField.surfaceFieldTypeId != (int)pNums.FieldType.File)
                {
                    oSurfaceFieldData surfaceDataItem = new oSurfaceFieldData();

                    // Clearing on each pass keeps the previous field's rows out of the buffer.
                    dtBuffer.Clear();
                    // When the field has no stored row the buffer stays empty, and the new record
                    // created above is used.
                    dt.AsEnumerable().Where(x => Convert.ToInt64(x["surfaceFieldId"]) == bulkField.recId).CopyToDataTable(dtBuffer, LoadOption.OverwriteChanges);

                    // Only the first match is taken, which is the lowest recId given the ordering
                    // of the load; any other stored rows for the same field are ignored.
                    foreach (oSurfaceFieldData storedData in utils.ConvertDataTableToList(dtBuffer, typeof(oSurfaceFieldData)))
                    {
                        surfaceDataItem = storedData;
                        break;
                    }

                    // set sure values
                    surfaceDataItem.surfaceFieldID = bulkField.recId;
                    // The keys are set after the load, so a new record gets them and a stored one
                    // keeps matching its item.
                    surfaceDataItem.surfaceId = _surfaceItem.surfaceId;
                    surfaceDataItem.surfaceItemId = _surfaceItem.recId;

                    // A field type outside these cases still has its record added, with its value
                    // left as loaded.
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), bulkField.surfaceFieldTypeId))
                    {
                        // join surfaceFieldData on surfaceFieldId = bulkField_recId
                        // and on surfaceId and surfaceItemId
                        case pNums.FieldType.Number_Int_:
                            TextBox intField = (TextBox)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);

                            // The ParentSurfaceItemId field is never overwritten here, so it keeps
                            // its stored value, or the default on a new record.
                            if (intField != null && bulkField.surfaceFieldName != "ParentSurfaceItemId")
                            {
                                int value = 0;
                                // A failed parse leaves 0, so a blank or non-numeric box stores 0
                                // over any stored value.
                                int.TryParse(intField.Text, out value);
                                surfaceDataItem.surfaceFieldValueNum = value;
                            }
                            break;
                        case pNums.FieldType.Number_Dec_:
                            TextBox decimalField = (TextBox)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);

                            if (decimalField != null)
                            {
                                decimal value = new decimal();
                                // Parsing uses the current culture; text that fails to parse
                                // stores 0.
                                decimal.TryParse(decimalField.Text, out value);
                                surfaceDataItem.surfaceFieldValueDecimal = value;
                            }
                            break;
                        case pNums.FieldType.Dropdown: // a pick list (type 6); the framework gives Lookup a value of its own
                        case pNums.FieldType.Lookup:
                            DropDownList ddlField = (DropDownList)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);

                            if (ddlField != null)
                            {
                                // A non-empty relationalObject other than "0" keeps the selected
                                // value as text; otherwise it becomes an integer lookup id, with 0
                                // when parsing fails.
                                if (bulkField.relationalObject.Length > 0 && bulkField.relationalObject != "0")
                                    surfaceDataItem.surfaceFieldValueChar = ddlField.SelectedValue.ToString();
                                else
                                {
                                    int value = 0;
                                    int.TryParse(ddlField.SelectedValue, out value);
                                    surfaceDataItem.surfaceFieldLookupID = value;
                                }
                            }
                            break;
                        case pNums.FieldType.MultiSelect:
                            TextBox multiSelectField = (TextBox)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);

                            if (multiSelectField != null) surfaceDataItem.surfaceFieldValueChar = multiSelectField.Text;
                            break;
                    }
                    // The record is added even when its control is missing, carrying its keys and
                    // its unchanged value.
                    surfaceData.Add(surfaceDataItem);
                }
            }

            return true;
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:",
                MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);

            Response.Redirect("/error", false);

            return false;
        }
    }

    /// <summary>
    /// Reads actionValue as the id of a surface whose rows are bands with Bottom, Top and Lookup
    /// columns, and returns the Lookup of the first band that holds sourceValue. The first band has
    /// no lower limit and the last no upper limit: with bands 0–10 A, 11–20 B and 21–30 C, a value
    /// of -4 gives A, 15 gives B, 100 gives C, and 10.5 falls between bands and matches nothing.
    /// </summary>
    private string CalculateLookup(oSurfaceField lookupField, decimal sourceValue)
    {
        string lookupValueToSet = "";

        try
        {
            int surfaceIdToGetLookups = 0;
            // A missing or non-numeric actionValue parses to 0, and the search is skipped.
            int.TryParse(lookupField.actionValue, out surfaceIdToGetLookups);

            if (surfaceIdToGetLookups > 0)
            {
                DataTable dtLookup = xData.GetSurfaceDataAll(surfaceIdToGetLookups, true);

                // Columns ending in _Bottom, _Top or _Lookup are renamed to fixed names so the
                // search can read them whatever their prefix.
                foreach (DataColumn dc in dtLookup.Columns)
                {
                    // remove the prefix to make code
                    // easier in the evaluator code below
                    if (dc.ColumnName.EndsWith("_Bottom"))
                        dc.ColumnName = "Bottom";
                    else if (dc.ColumnName.EndsWith("_Top"))
                        dc.ColumnName = "Top";
                    else if (dc.ColumnName.EndsWith("_Lookup"))
                        dc.ColumnName = "Lookup";
                }

                // If any of the three columns is missing, nothing is searched and the initial
                // value is returned.
                if (dtLookup.Columns["Bottom"] != null && dtLookup.Columns["Top"] != null
                    && dtLookup.Columns["Lookup"] != null)
                {
                    // Order matters because the search stops at the first matching band; ToTable
                    // below materialises the sorted view.
                    dtLookup.DefaultView.Sort = "Bottom ASC"; // just in case

                    int rowIndex = 0;

                    foreach (DataRow row in dtLookup.DefaultView.ToTable().Rows)
                    {
                        decimal bottomValue = new decimal();

                        // The first row is let through even when Bottom does not parse, since its
                        // lower limit is never tested.
                        if (decimal.TryParse(row["Bottom"].ToString(), out bottomValue) // int value
                            ||
                            rowIndex == 0) // is first row (we'll make this value less than or equals)
                        {
                            decimal topValue = new decimal();

                            // Likewise the last row passes without a numeric Top, since only its
                            // lower limit is checked.
                            if (decimal.TryParse(row["Top"].ToString(), out topValue) // int value
                                ||
                                rowIndex == dtLookup.Rows.Count - 1) // is last row (we'll make this value greater than or equals)
                            {
                                // First row: only the upper limit applies, so any value at or
                                // below its Top matches.
                                if (rowIndex == 0)
                                {
                                    if (sourceValue <= topValue)
                                    {
                                        lookupValueToSet = row["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (rowIndex == dtLookup.Rows.Count - 1)
                                {
                                    if (sourceValue >= bottomValue)
                                    {
                                        lookupValueToSet = row["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (sourceValue >= bottomValue && sourceValue <= topValue)
                                {
                                    lookupValueToSet = row["Lookup"].ToString();
                                    break;
                                }

                                // The index advances only for rows that passed both parse checks
                                // and did not match.
                                rowIndex++;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:",
                MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);

            Response.Redirect("/error", false);
        }

        // The returned value stays at its initial value when no band matches or an exception was
        // handled.
        return lookupValueToSet;
    }

    /// <summary>
    /// Same band search as the oSurfaceField overload, with the lookup surface id read from the
    /// row's actionValue column; a change to the matching rules belongs in both.
    /// </summary>
    private string CalculateLookup(DataRow lookupFieldRow, decimal sourceValue)
    {
        string lookupValueToSet = "";

        try
        {
            int surfaceIdToGetLookups = 0;
            int.TryParse(lookupFieldRow["actionValue"].ToString(), out surfaceIdToGetLookups);

            if (surfaceIdToGetLookups > 0)
            {
                DataTable dtLookup = xData.GetSurfaceDataAll(surfaceIdToGetLookups, true);

                foreach (DataColumn dc in dtLookup.Columns)
                {
                    // remove the prefix to make code
                    // easier in the evaluator code below
                    if (dc.ColumnName.EndsWith("_Bottom"))
                        dc.ColumnName = "Bottom";
                    else if (dc.ColumnName.EndsWith("_Top"))
                        dc.ColumnName = "Top";
                    else if (dc.ColumnName.EndsWith("_Lookup"))
                        dc.ColumnName = "Lookup";
                }

                if (dtLookup.Columns["Bottom"] != null && dtLookup.Columns["Top"] != null
                    && dtLookup.Columns["Lookup"] != null)
                {
                    dtLookup.DefaultView.Sort = "Bottom ASC"; // just in case

                    int rowIndex = 0;

                    // The sorted view is copied to a table here, so rows are visited in ascending
                    // Bottom order.
                    foreach (DataRow row in dtLookup.DefaultView.ToTable().Rows)
                    {
                        decimal bottomValue = new decimal();

                        if (decimal.TryParse(row["Bottom"].ToString(), out bottomValue) // int value
                            ||
                            rowIndex == 0) // is first row (we'll make this value less than or equals)
                        {
                            decimal topValue = new decimal();

                            if (decimal.TryParse(row["Top"].ToString(), out topValue) // int value
                                ||
                                rowIndex == dtLookup.Rows.Count - 1) // is last row (we'll make this value greater than or equals)
                            {
                                if (rowIndex == 0)
                                {
                                    if (sourceValue <= topValue)
                                    {
                                        lookupValueToSet = row["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (rowIndex == dtLookup.Rows.Count - 1)
                                {
                                    if (sourceValue >= bottomValue)
                                    {
                                        lookupValueToSet = row["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (sourceValue >= bottomValue && sourceValue <= topValue)
                                {
                                    lookupValueToSet = row["Lookup"].ToString();
                                    break;
                                }

                                rowIndex++;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:",
                MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);

            Response.Redirect("/error", false);
        }

        return lookupValueToSet;
    }

    /// <summary>
    /// The repeater ID must be "rpt" followed by a surface field recId, because int.Parse throws on
    /// anything else.
    /// </summary>
    private void KeepSelectedGridTab(Repeater repeater)
    {   // When a user clicks an entry on a tabbed grid, keep
        // track of both the sheet selected AND the entry ID
        // that is to be edited or added to.
        if (SurfaceApp != null && MainGridOptions.isTabbed)
        {
            // we use the Repeater ID to find out which Grid { Repeater}
            // we need to get the sheet number based off a collection of 
            // root level surface fields
            int rptSurfaceFieldId = int.Parse(repeater.ID.Replace("rpt", ""));

            // Criteria names and values pair up by position: surfaceId, isActive 1, parentId 0 and
            // surfaceFieldTypeId 1, ordered by sequence, which gives the order of the tabs.
            ArrayList listRootSurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0,1", "sequence");

            int sheetNumber = 0;

            foreach (oSurfaceField surfaceField in listRootSurfaceFields)
            {
                // sheetNumber is one-based while jQuery :eq is zero-based, so the third root field
                // gives sheetNumber 3 and selects li:eq(2).
                sheetNumber++;

                if (surfaceField.recId == rptSurfaceFieldId)
                {
                    string script = @"$('#gSurfaceTabs li:eq(" + (sheetNumber - 1) + @") a').tab('show');";
                    // ScriptManager registers a given type and key only once per request, so only
                    // the first script registered under "ClickGridTab" is emitted.
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "ClickGridTab", script, true);

                    break; // we're done here
                }
            }
        }
    }

    /// <summary>
    /// For each module row returned, the template is built from controlPath joined with that
    /// module's control, together with surfacePath.
    /// </summary>
    private static void BuildControl(oSurface surface)
    {
        // get module 10 and build its template on the surface
        foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", "10", ""))
            surfaceHandler.BuildSurfaceAppTemplate(surface, controlPath + module.control, surfacePath, true);
    }

    /// <summary>
    /// Each of the columns 1..columnCount has a dropdown named ddlCompare_{column}__{surface
    /// recId}, with __{parentSurface} appended when parentSurface is set; the first comparable
    /// filter field supplies its display text.
    /// </summary>
    private void BindCompareDropdowns(oSurface surface, string parentSurface = "")
    {
        try
        {
            // bind the comparison selectors

            // get the root surfaceField
            oSurfaceField rootField = null;

            // Only the first filter-and-comparable field by sequence is used; with none, no
            // dropdown is bound.
            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                            "surfaceId,isFilter,isComparable", surface.recId + ",1,1", "sequence"))
            {
                rootField = field;
                break;
            }

            if (rootField != null)
            {
                for (int i = 1; i <= surface.columnCount; i++)
                {
                    DropDownList ddl = null;

                    if (parentSurface != "")
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId + "__" + parentSurface) != null)
                            ddl = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId + "__" + parentSurface);
                    }
                    else
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId) != null)
                            ddl = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId);
                    }

                    // IsChildSurface takes priority, and this branch queries with SurfaceApp and
                    // ParentSurfaceItemId instead of the surface argument.
                    if (IsChildSurface)
                    {
                        DataTable dtResults = new DataTable();

                        List<oDynamicParam> dynamicParams = new List<oDynamicParam>();
                        dynamicParams.Add(new oDynamicParam { paramDisplayName = "SurfaceID", paramObject = SurfaceApp.recId });
                        dynamicParams.Add(new oDynamicParam { paramDisplayName = "ParentSurfaceItemId", paramObject = ParentSurfaceItemId });

                        dtResults = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", dynamicParams);

                        ddl.DataSource = dtResults;
                        ddl.DataValueField = "itemID";
                        ddl.DataTextField = rootField.surfaceFieldName;

                        if (rootField.surfaceFieldTypeId == (int)pNums.FieldType.Calendar)
                        {
                            // The expression column copies the root field's values as DateTime so
                            // the dd/MM/yyyy format string can apply to them.
                            dtResults.Columns.Add("dateField", typeof(DateTime), rootField.surfaceFieldName);
                            ddl.DataTextField = "dateField";
                            ddl.DataTextFormatString = "{0:dd/MM/yyyy}";
                        }
                    }
                    else if (parentSurface != "")
                    {
                        // With a parent surface but no SurfaceAppItem, no data source is set in
                        // this branch before DataBind.
                        if (SurfaceAppItem != null)
                        {
                            DataTable dtResults = new DataTable();

                            List<oDynamicParam> dynamicParams = new List<oDynamicParam>();
                            dynamicParams.Add(new oDynamicParam { paramDisplayName = "SurfaceID", paramObject = surface.recId });
                            dynamicParams.Add(new oDynamicParam { paramDisplayName = "ParentSurfaceItemId", paramObject = SurfaceAppItem.recId });

                            dtResults = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", dynamicParams);

                            ddl.DataSource = dtResults;
                            ddl.DataValueField = "itemID";
                            ddl.DataTextField = rootField.surfaceFieldName;

                            if (rootField.surfaceFieldTypeId == (int)pNums.FieldType.Calendar)
                            {
                                dtResults.Columns.Add("dateField", typeof(DateTime), rootField.surfaceFieldName);
                                ddl.DataTextField = "dateField";
                                ddl.DataTextFormatString = "{0:dd/MM/yyyy}";
                            }
                        }
                    }
                    else
                    {
                        // In this branch each item's value is its surfaceItemId, whereas the
                        // procedure branches use itemID.
                        ArrayList dataForDropdown = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData),
                            "surfaceId,surfaceFieldID", surface.recId + "," + rootField.recId, "");

                        ddl.DataSource = dataForDropdown;
                        ddl.DataValueField = "surfaceItemId";

                        // Only ShortText and Calendar set a text field here; other types leave
                        // DataTextField unset.
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), rootField.surfaceFieldTypeId))
                        {
                            case pNums.FieldType.ShortText:
                                ddl.DataTextField = "surfaceFieldValueChar";
                                break;
                            case pNums.FieldType.Calendar:
                                ddl.DataTextField = "surfaceFieldValueDate";
                                ddl.DataTextFormatString = "{0:dd/MM/yyyy}";
                                break;
                        }
                    }

                    ddl.DataBind();

                    // Column i preselects index min(i-1, 3) when the list is long enough: column 2
                    // with five items picks index 1, column 6 picks 3, and column 3 with only two
                    // items falls through to index 1.
                    if (i > 3 && ddl.Items.Count > 3)
                    {
                        ddl.SelectedIndex = 3;
                        // The handler is called directly because setting SelectedIndex in code
                        // does not raise SelectedIndexChanged.
                        ddlCompare_SelectedIndexChanged(ddl, EventArgs.Empty);
                    }
                    else if (i > 2 && ddl.Items.Count > 2)
                    {
                        ddl.SelectedIndex = 2;
                        ddlCompare_SelectedIndexChanged(ddl, EventArgs.Empty);
                    }
                    else if (i > 1 && ddl.Items.Count > 1)
                    {
                        ddl.SelectedIndex = 1;
                        ddlCompare_SelectedIndexChanged(ddl, EventArgs.Empty);
                    }
                    else
                        ddlCompare_SelectedIndexChanged(ddl, EventArgs.Empty);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:",
                MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);

            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// TryGetValue leaves 0 for an unknown field, so a missing key prints a formatted zero; for
    /// example a total of 1234.5 with "0.00" gives "1234.50".
    /// </summary>
    protected string getTotalFor(string field, string formatString)
    {
        decimal total = new decimal();
        SurfaceGridTotals.TryGetValue(field, out total);

        return total.ToString(formatString);
    }

    protected string getAverageFor(string field, string formatString)
    {
        decimal average = new decimal();
        SurfaceGridAverages.TryGetValue(field, out average);

        return average.ToString(formatString);
    }

    /// <summary>
    /// Totals are added onto whatever SurfaceGridTotals already holds and are not reset here;
    /// averages divide each total by the row count. Three rows holding 10, blank and 20 give a
    /// total of 30 and an average of 10, since the blank counts as 0 and still counts as a row.
    /// </summary>
    private void sumDataTable(DataTable dt)
    {
        try
        {
            if (dt.Rows.Count > 0)
            {
                // The keys are copied first because assigning into the dictionary while
                // enumerating its Keys throws.
                List<string> totalKeys = new List<string>(SurfaceGridTotals.Keys);

                for (int row = 0; row < dt.Rows.Count; row++)
                {
                    foreach (string key in totalKeys)
                    {
                        if (dt.Columns.Contains(key))
                        {
                            // A blank cell is written back into dt as 0, so the caller's table is
                            // changed as well as summed.
                            if (dt.Rows[row][key].ToString() == "") dt.Rows[row][key] = 0;
                            SurfaceGridTotals[key] += Convert.ToDecimal(dt.Rows[row][key]);
                        }
                    }
                }

                List<string> averageKeys = new List<string>(SurfaceGridAverages.Keys);
                foreach (string key in averageKeys)
                {
                    // Each average key must also be a totals key; one that is not throws, and
                    // control passes to the handler below. The outer row-count check means this
                    // never divides by zero.
                    SurfaceGridAverages[key] = SurfaceGridTotals[key] / dt.Rows.Count;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:",
                MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);

            Response.Redirect("/error", false);
        }
    }

    #region PageEvents

    protected void Page_Init(object sender, EventArgs e)
    {   // handles the fact that there could be
        // additional surface data
        if (SurfaceApp != null && SurfaceAppItem == null)
        {
            oSurfaceItem newItem = new oSurfaceItem();
            newItem.surfaceId = SurfaceApp.recId;
        }
    }

    #endregion PageEvents
}
