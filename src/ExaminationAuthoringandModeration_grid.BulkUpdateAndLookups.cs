/*
 * Turns the bulk-update panel's inputs into field-data records and maps numbers to labels through
 * range tables held in another surface. It also reopens the grid tab a repeater belongs to, fills
 * the column compare dropdowns, and adds up grid columns into the shared SurfaceGridTotals and
 * SurfaceGridAverages dictionaries, which getTotalFor and getAverageFor read back while rendering.
 * Those dictionaries must already hold their keys before sumDataTable runs, because the key set
 * decides which columns are summed. Most methods catch their own errors: they log through
 * exception.HandleException and redirect to /error with false, so the response is not ended and
 * the caller keeps running.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Reflection;
using Telerik.Web.UI;

using framework_library;
using framework_business;
using xData = framework_business.xData;
using System.Security.Cryptography;
using System.Net.Mail;


public partial class controls_surface_custom_ExaminationAuthoringandModeration_grid : ISurfaceBase
{
    /// <summary>
    /// For each bulk field except Label and PreRender, starts from the stored record for this item
    /// and field if there is one, or a new record if not. It stamps the ids, reads the typed value
    /// from the control named "bulk_" plus the field name in pnlBulkUpdate, and appends the record
    /// to surfaceData. Records are only collected here, never written. On error it returns false,
    /// and any records added before the failure stay in surfaceData.
    /// </summary>
    private bool SaveBulkUpdate(oSurfaceItem _surfaceItem, ArrayList bulkFields, ref ArrayList surfaceData)
    {
        try
        {
            // Populate the data table
            DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId");

            // Clone the datatable to help with searching
            DataTable selectDt = new DataTable();
            // Clone copies only the schema, so selectDt starts with no rows and can be reused as
            // the target for each field's matching rows.
            selectDt = dt.Clone();

            // Look at each field in the bulk update list and add to the oSurfaceFieldData
            foreach (oSurfaceField bulkField in bulkFields)
            {
                // Ignore Text and Pre-Render fields
                if (bulkField.surfaceFieldTypeId != (int)pNums.FieldType.Label && bulkField.surfaceFieldTypeId != (int)pNums.FieldType.PreRender)
                {
                    oSurfaceFieldData objSurfaceFieldData = new oSurfaceFieldData();

                    // Try and find the existing row in the data table...
                    selectDt.Clear();
                    // Both sides are compared as strings, so the match works whatever type the
                    // surfaceFieldID column has.
                    dt.AsEnumerable().Where(r => r["surfaceFieldID"].ToString() == bulkField.recId.ToString()).CopyToDataTable(selectDt, LoadOption.OverwriteChanges);
                    foreach(oSurfaceFieldData storedData in utils.ConvertDataTableToList(selectDt, typeof(oSurfaceFieldData)))
                    {
                        // Only the first stored match is used; if there are duplicates, the later
                        // rows are ignored and the other properties of the loaded record are kept.
                        objSurfaceFieldData = storedData;
                        break;
                        // We found it, break the foreach loop
                    }

                    // The ids are set on both new and loaded records, so a fresh record is still
                    // tied to this field, surface and item.
                    objSurfaceFieldData.surfaceFieldID = bulkField.recId;
                    objSurfaceFieldData.surfaceId = _surfaceItem.surfaceId;
                    objSurfaceFieldData.surfaceItemId = _surfaceItem.recId;
                    // Types with no case here, such as Text or Date, get no value from a control,
                    // but their record is still added with the ids and any stored values.
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), bulkField.surfaceFieldTypeId))
                    {
                        case pNums.FieldType.Number:
                            TextBox tbxNum = (TextBox)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
                            {
                                // The ParentSurfaceItemId field is never overwritten from the
                                // panel, and neither is a field whose textbox is missing; both
                                // keep their stored or default number.
                                if (tbxNum != null && bulkField.surfaceFieldName!= "ParentSurfaceItemId")
                                {
                                    int newVal = 0;
                                    // A failed parse leaves 0, so blank or non-numeric text such
                                    // as "12a" stores 0 rather than keeping the old value.
                                    int.TryParse(tbxNum.Text, out newVal);
                                    objSurfaceFieldData.surfaceFieldValueNum = newVal;
                                }
                                break;
                            }

                        case pNums.FieldType.Sum:
                            {
                                TextBox tbxSum = (TextBox)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
                                if (tbxSum != null)
                                {
                                    decimal newVal;
                                    newVal = 0;
                                    // Parsing uses the current culture; unparsable text stores 0m.
                                    decimal.TryParse(tbxSum.Text, out newVal);
                                    objSurfaceFieldData.surfaceFieldValueDecimal = newVal;
                                }
                                break;
                            }
                        case pNums.FieldType.Lookup:
                            {
                                DropDownList ddl = (DropDownList)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
                                if (ddl != null)
                                {
                                    // Check Non Standard lookup returns Char instead of Int
                                    if (bulkField.relationalObject.Length > 0 && bulkField.relationalObject != "0")
                                        objSurfaceFieldData.surfaceFieldValueChar = ddl.SelectedValue.ToString();
                                    else
                                    {
                                        // Lookups without a relationalObject store an integer id;
                                        // an empty selection parses to 0.
                                        int newVal = 0;
                                        int.TryParse(ddl.SelectedValue, out newVal);
                                        objSurfaceFieldData.surfaceFieldLookupID = newVal;
                                    }
                                }
                                break;
                            }
                        case pNums.FieldType.FreeField:
                            {
                                TextBox tbxFF = (TextBox)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
                                // The text is copied as it is, and an empty box stores an empty
                                // string.
                                if (tbxFF != null)
                                    objSurfaceFieldData.surfaceFieldValueChar = tbxFF.Text;

                                break;
                            }
                    }
                    // The record is added even when no matching control was found, so every field
                    // that is not Label or PreRender yields one entry.
                    surfaceData.Add(objSurfaceFieldData);
                }
            }

        }
        catch (Exception exc)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            Response.Redirect("/error", false);
            return false;
        }
        return true;
    }

    /// <summary>
    /// actionValue holds the id of a range surface whose rows have columns ending in _Bottom, _Top
    /// and _Lookup. The rows are sorted by Bottom and the Lookup of the first row whose range holds
    /// sourceValue is returned. The first row is open below and the last row open above. For
    /// example, with rows (none..50 "Fail"), (51..69 "Pass") and (70..none "Merit"), 45 gives
    /// "Fail", 60 "Pass", 85 "Merit", and 50.5 gives "" because it falls in the gap. The result is
    /// also "" when the id is not positive, a column is missing, or an error occurs.
    /// </summary>
    private string CalculateLookup(oSurfaceField lookupField, decimal sourceValue)
    {
        string ret = "";
        try
        {
            int surfaceId = 0;
            int.TryParse(lookupField.actionValue, out surfaceId);
            if (surfaceId > 0)
            {
                DataTable ranges;
                ranges = xData.GetSurfaceDataAll(surfaceId, true, false);
                foreach (DataColumn col in ranges.Columns)
                {
                    // The suffixes are renamed to fixed names so the lookup works whatever the
                    // range surface's field names are; two columns with the same suffix would
                    // raise DuplicateNameException, which is caught and gives "".
                    if (col.ColumnName.EndsWith("_Bottom"))
                        col.ColumnName
                           = "Bottom";
                    if (col.ColumnName.EndsWith("_Top"))
                        col.ColumnName
                           = "Top";
                    if (col.ColumnName.EndsWith("_Lookup"))
                        col.ColumnName
                           = "Lookup";
                }
                // All three columns are required, otherwise the method returns "" without
                // scanning.
                if (ranges.Columns["Bottom"] != null && ranges.Columns["Top"] != null && ranges.Columns["Lookup"] != null)
                {
                    ranges.DefaultView.Sort = "Bottom";
                    // ToTable materializes the sorted view, so the foreach and the row count
                    // follow the sorted order.
                    ranges = ranges.DefaultView.ToTable();
                    int count = 0;
                    foreach (DataRow row in ranges.Rows)
                    {
                        decimal bottom = 0;
                        // An unparsable Bottom is allowed only on the first row and an unparsable
                        // Top only on the last; any value that fails to parse stays 0.
                        if (decimal.TryParse(row["Bottom"].ToString(), out bottom) || count == 0)
                        {
                            decimal top = 0;
                            if (decimal.TryParse(row["Top"].ToString(), out top) || count == ranges.Rows.Count - 1)
                            {
                                if (count == 0)
                                {
                                    // On the first row only the top bound is checked, so any value
                                    // up to top matches, negatives included.
                                    if (sourceValue <= top)
                                    {
                                        ret = row["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (count == ranges.Rows.Count - 1)
                                {
                                    // On the last row only the bottom bound is checked, so any
                                    // larger value matches.
                                    if (sourceValue >= bottom)
                                    {
                                        ret = row["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else
                                {
                                    // Both bounds are inclusive; if ranges overlap, the row with
                                    // the lower Bottom wins because the loop stops at the first
                                    // match.
                                    if (sourceValue >= bottom && sourceValue <= top)
                                    {
                                        ret = row["Lookup"].ToString();
                                        break;
                                    }
                                }
                                count++;
                            }
                        }
                    }
                }
            }

        }
        catch (Exception err)
        {
            // ret is set only just before a break, so an error still returns "" or a value already
            // found.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
        return ret;
    }

    /// <summary>
    /// Same range search as the oSurfaceField overload, but reads the range surface id from the
    /// row's actionValue column; if that column is missing the lookup fails inside the try and
    /// returns "".
    /// </summary>
    private string CalculateLookup(DataRow lookupFieldRow, decimal sourceValue)
    {
        string ret = "";        
        try
        {
            int surfaceId = 0;
            int.TryParse(lookupFieldRow["actionValue"].ToString(), out surfaceId);
            if (surfaceId > 0)
            {
                DataTable ranges;
                ranges = xData.GetSurfaceDataAll(surfaceId, true, false);
                foreach (DataColumn col in ranges.Columns)
                {
                    if (col.ColumnName.EndsWith("_Bottom"))
                        col.ColumnName = "Bottom";
                    if (col.ColumnName.EndsWith("_Top"))
                        col.ColumnName = "Top";
                    if (col.ColumnName.EndsWith("_Lookup"))
                        col.ColumnName = "Lookup";
                }
                if (ranges.Columns["Bottom"] != null && ranges.Columns["Top"] != null && ranges.Columns["Lookup"] != null)
                {
                    ranges.DefaultView.Sort = "Bottom";
                    // Sorting must happen before the scan, because the first/last-row rules depend
                    // on position.
                    ranges = ranges.DefaultView.ToTable();

                    int count = 0;

                    foreach (DataRow row in ranges.Rows)
                    {
                        decimal bottom = 0;
                        if (decimal.TryParse(row["Bottom"].ToString(), out bottom) || count == 0)
                        {
                            decimal top = 0;
                            if (decimal.TryParse(row["Top"].ToString(), out top) || count == ranges.Rows.Count - 1)
                            {
                                // First range has no bottom, last range has no top
                                if (count == 0)
                                {
                                    if (sourceValue <= top)
                                    {
                                        ret = row["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (count == ranges.Rows.Count - 1)
                                {
                                    if (sourceValue >= bottom)
                                    {
                                        ret = row["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (sourceValue >= bottom && sourceValue <= top)
                                {
                                    ret = row["Lookup"].ToString();
                                    break;
                                }

                                // count advances only for rows that passed both parse checks and
                                // did not match.
                                count++;
                            }
                        }
                    }
                }
            }

        }
        catch (Exception err)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
        return ret;
    }

    /// <summary>
    /// Repeater ids have the form "rpt" plus a field recId, so "rpt42" gives field 42. Its 1-based
    /// position among the app's active top-level PreRender fields, ordered by sequence, selects the
    /// tab. With tabs [10, 42, 7] tabIndex reaches 2, and the script shows li:eq(1). There is no
    /// try here, so an id with other text makes int.Parse throw to the caller.
    /// </summary>
    private void KeepSelectedGridTab(Repeater repeater)
    {
        if (base.SurfaceApp != null && MainGridOptions.isTabbed)
        {
            int fieldId = int.Parse(repeater.ID.Replace("rpt", ""));
            // By position, isActive is 1, parentId is 0 and the type is PreRender, which limits
            // the list to the top-level tab fields.
            ArrayList tabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId",
                base.SurfaceApp.recId + ",1,0," + (int)pNums.FieldType.PreRender, "sequence");
            int tabIndex = 0;
            foreach (oSurfaceField sf in tabs)
            {
                tabIndex++;
                if (sf.recId == fieldId)
                {
                    // jQuery's :eq is zero-based, hence tabIndex - 1; the fixed key "ClickGridTab"
                    // means only the first such registration per page request is emitted.
                    string script = @"$('#gSurfaceTabs li:eq(" + (tabIndex - 1) + @") a').tab('show');";
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "ClickGridTab", script, true);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Static, so controlPath and surfacePath must be static members. Each module record whose
    /// recId equals the Utils module id has its control path passed to BuildSurfaceAppTemplate with
    /// the surface and surfacePath.
    /// </summary>
    private static void BuildControl(oSurface surface)
    {
        // Build the Controls that need to be built at runtime
        foreach (oModule moduleControl in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", ((int)pNums.Modules.Utils).ToString(), ""))
        {
            framework_business.surfaceHandler.BuildSurfaceAppTemplate(surface, controlPath + moduleControl.control, surfacePath, true);
        }
    }

    /// <summary>
    /// Takes the first field, by sequence, that is both filter and comparable. Then, for each
    /// column 1..columnCount, it fills that column's compare dropdown and preselects item i-1,
    /// capped at index 3. Column 3 with 5 items selects index 2, and column 5 selects index 3.
    /// Column 2 with only 1 item keeps the default selection, and the change handler runs in every
    /// case.
    /// </summary>
    private void BindCompareDropdowns(oSurface surface, string parentSurface = "")
    {
        try
        {
            oSurfaceField compareField = null;
            foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                "surfaceId,isFilter,isComparable", surface.recId.ToString() + ",1,1", "sequence"))
            {
                compareField = sf;
                break;
            }

            if (compareField != null)
            {
                for (int i = 1; i <= surface.columnCount; i++)
                {
                    DropDownList ddlCompare = null;

                    // Module dropdowns carry the parent suffix: column 2 of surface 12 under
                    // parent "P" is "ddlCompare_2__12__P", while without a parent it is
                    // "ddlCompare_2__12".
                    if (parentSurface != "") // Is this a ISurfaceModule for comapring calcullated fields from other modules?
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId.ToString() + "__" + parentSurface) != null)
                            ddlCompare = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId.ToString() + "__" + parentSurface);
                    }
                    else
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId) != null)
                            ddlCompare = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId);

                    }

                    // A missing dropdown leaves ddlCompare null, so the property sets below throw
                    // and the catch logs and redirects.
                    if (base.IsChildSurface)
                    {
                        //get list
                        DataTable dtChild = new DataTable();
                        List<oDynamicParam> paramList = new List<oDynamicParam>();
                        // The child branch queries by the app's recId and ParentSurfaceItemId,
                        // whereas the parentSurface branch below uses the passed surface and
                        // SurfaceAppItem.recId as the parent.
                        paramList.Add(new oDynamicParam() { paramDisplayName = "SurfaceID", paramObject = base.SurfaceApp.recId });
                        paramList.Add(new oDynamicParam() { paramDisplayName = "ParentSurfaceItemId", paramObject = base.ParentSurfaceItemId });

                        dtChild = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData),
                            "sp_GetChildSurfaceData", paramList);
                        ddlCompare.DataSource = dtChild;
                        ddlCompare.DataValueField = "itemID";
                        ddlCompare.DataTextField = compareField.surfaceFieldName;

                        if (compareField.surfaceFieldTypeId == (int)pNums.FieldType.Date)
                        {
                            // The expression column copies the field's value as a DateTime, so the
                            // dd/MM/yyyy format string applies to it rather than to raw text.
                            dtChild.Columns.Add("dateField", typeof(DateTime), compareField.surfaceFieldName);
                            ddlCompare.DataTextField = "dateField";
                            ddlCompare.DataTextFormatString = "{0:dd/MM/yyyy}";
                        }
                    }
                    else if (parentSurface != "")
                    {
                        // Without a current item no data source is set, and DataBind below binds
                        // nothing new.
                        if (base.SurfaceAppItem != null)
                        {
                            DataTable dtChild = new DataTable();
                            List<oDynamicParam> paramList = new List<oDynamicParam>();
                            paramList.Add(new oDynamicParam() { paramDisplayName = "SurfaceID", paramObject = surface.recId });
                            paramList.Add(new oDynamicParam() { paramDisplayName = "ParentSurfaceItemId", paramObject = base.SurfaceAppItem.recId });

                            dtChild = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData),
                                "sp_GetChildSurfaceData", paramList);
                            ddlCompare.DataSource = dtChild;
                            ddlCompare.DataValueField = "itemID";
                            ddlCompare.DataTextField = compareField.surfaceFieldName;

                            if (compareField.surfaceFieldTypeId == (int)pNums.FieldType.Date)
                            {
                                dtChild.Columns.Add("dateField", typeof(DateTime), compareField.surfaceFieldName);
                                ddlCompare.DataTextField = "dateField";
                                ddlCompare.DataTextFormatString = "{0:dd/MM/yyyy}";
                            }
                        }
                    }
                    else
                    {
                        // Without a parent, the options are this surface's stored values of the
                        // compare field; the value is the item id, and only Text and Date fields
                        // get a display column.
                        ArrayList list = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData),
                            "surfaceId,surfaceFieldID",
                            surface.recId + "," + compareField.recId, "");
                        ddlCompare.DataSource = list;
                        ddlCompare.DataValueField = "surfaceItemId";
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), compareField.surfaceFieldTypeId))
                        {
                            case pNums.FieldType.Text:
                                ddlCompare.DataTextField = "surfaceFieldValueChar";
                                break;
                            case pNums.FieldType.Date:
                                ddlCompare.DataTextField = "surfaceFieldValueDate";
                                ddlCompare.DataTextFormatString = "{0:dd/MM/yyyy}";
                                break;
                        }
                    }
                    ddlCompare.DataBind();
                    if (i > 3 && ddlCompare.Items.Count > 3)
                    {
                        ddlCompare.SelectedIndex = 3;
                        // Setting SelectedIndex from code raises no event, so the handler is
                        // called directly to apply the default comparison.
                        ddlCompare_SelectedIndexChanged(ddlCompare, System.EventArgs.Empty);
                    }
                    else if (i > 2 && ddlCompare.Items.Count > 2)
                    {
                        ddlCompare.SelectedIndex = 2;
                        ddlCompare_SelectedIndexChanged(ddlCompare, System.EventArgs.Empty);
                    }
                    else if (i > 1 && ddlCompare.Items.Count > 1)
                    {
                        ddlCompare.SelectedIndex = 1;
                        ddlCompare_SelectedIndexChanged(ddlCompare, System.EventArgs.Empty);
                    }
                    else
                        ddlCompare_SelectedIndexChanged(ddlCompare, System.EventArgs.Empty);
                }
            }
        }
        catch (Exception exc)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// A missing key leaves TryGetValue's out value at 0, so an unsummed field renders as zero in
    /// the given format, e.g. "0.00" for "N2".
    /// </summary>
    protected string getTotalFor(string field, string formatString)
    {
        decimal total;
        total = 0;
        SurfaceGridTotals.TryGetValue(field, out total);
        return total.ToString(formatString);
    }

    /// <summary>
    /// Reads the value set by sumDataTable's averaging step; unknown fields render as zero.
    /// </summary>
    protected string getAverageFor(string field, string formatString)
    {
        decimal average;
        average = 0;
        SurfaceGridAverages.TryGetValue(field, out average);
        return average.ToString(formatString);
    }

    /// <summary>
    /// Adds each row's value to the running total for every key already in SurfaceGridTotals that
    /// is also a column of dt. Totals are not reset here, so repeated calls accumulate. Each
    /// average key is then set to its total divided by the row count; for cells 4, blank and 5 the
    /// total is 9 and the average 3. An average key absent from the totals throws
    /// KeyNotFoundException, which is caught.
    /// </summary>
    private void sumDataTable(DataTable dt)
    {
        try
        {
            if (dt.Rows.Count > 0)
            {
                // The keys are copied first because assigning through the dictionary's indexer
                // while enumerating its Keys invalidates the enumerator.
                List<string> keys = new List<string>(SurfaceGridTotals.Keys);
                for (int rowCount = 0; rowCount < dt.Rows.Count; rowCount++)
                {
                    foreach (string  key in keys)
                    {
                        if (dt.Columns.Contains(key))
                        {
                            // A blank cell is written back into the caller's table as 0, so it is
                            // counted in the row total used for averaging.
                            if (dt.Rows[rowCount][key].ToString() == "") dt.Rows[rowCount][key] = 0;
                            // Text that is not numeric makes Convert.ToDecimal throw, which the
                            // catch handles by logging and redirecting.
                            SurfaceGridTotals[key] += Convert.ToDecimal(dt.Rows[rowCount][key]);
                        }
                    }
                }
                foreach (string key in new List<string>(SurfaceGridAverages.Keys))
                    SurfaceGridAverages[key] = SurfaceGridTotals[key] / dt.Rows.Count;
            }
        }
        catch (Exception exc)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void Page_Init(object sender, EventArgs e)
    {
        //hack to allow use of bulkupdate method
        if (base.SurfaceApp != null && base.SurfaceAppItem == null)
        {
            oSurfaceItem item = new oSurfaceItem();
            item.surfaceId = base.SurfaceApp.recId;
        }
    }
}
