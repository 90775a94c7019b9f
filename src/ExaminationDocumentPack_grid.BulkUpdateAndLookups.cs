/*
 * Backs a grid surface page with four jobs: it turns the bulk-edit panel's inputs into field-data
 * objects for a save, it maps a number to a label using band rows (Bottom/Top/Lookup) read from
 * another surface, it binds and preselects the compare dropdowns, and it keeps footer totals and
 * averages for the grid. SurfaceGridTotals and SurfaceGridAverages are shared state: sumDataTable
 * adds into them and getTotalFor/getAverageFor read them back when the page renders. Most methods
 * catch exceptions the same way: they log through exception.HandleException, then call
 * Response.Redirect("/error", false), which does not end the response, so the method goes on to
 * return its default value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Data;
using System.Reflection;
using framework_business;
using System.Web.UI;
using framework_library;
using Telerik.Web.UI;

public partial class controls_surface_custom_ExaminationDocumentPack_grid : ISurfaceBase
{
    /// <summary>
    /// Loads every stored value row for this surface item once. For each bulk field that is not a
    /// Grid or Label, it takes that field's existing row, or a blank object if none exists, and
    /// overwrites the value from the panel control named "bulk_" + field name. It then appends the
    /// object to surfaceData. Returns true on success, or false after the error redirect.
    /// </summary>
    private bool SaveBulkUpdate(oSurfaceItem _surfaceItem, ArrayList bulkFields, ref ArrayList surfaceData)
    {
        try
        {
            DataTable surfaceDataTable = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId", "pal_", false);
            DataTable surfaceFieldDataRows = new DataTable();

            // Clone copies only the schema, so the table can receive the filtered rows for one
            // field with the same columns.
            surfaceFieldDataRows = surfaceDataTable.Clone();
            foreach (oSurfaceField bulkField in bulkFields)
            {
                if (bulkField.surfaceFieldTypeId != (int)pNums.FieldType.Grid && bulkField.surfaceFieldTypeId != (int)pNums.FieldType.Label)
                {
                    oSurfaceFieldData surfaceFieldData = new oSurfaceFieldData();
                    // Emptied on each pass so that rows loaded for the previous field cannot be
                    // read as this field's data.
                    surfaceFieldDataRows.Clear();
                    surfaceDataTable.AsEnumerable().Where(dataRow => dataRow.Field<int>("surfaceFieldId").Equals(bulkField.recId)).CopyToDataTable(surfaceFieldDataRows, LoadOption.OverwriteChanges);
                    // Only the first matching row is used, and any further rows for the same field
                    // are ignored. With no match, the freshly constructed object stays in place
                    // and becomes a new record.
                    foreach (oSurfaceFieldData surfaceFieldDataRow in utils.ConvertDataTableToList(surfaceFieldDataRows, typeof(oSurfaceFieldData)))
                    {
                        surfaceFieldData = surfaceFieldDataRow;
                        break;
                    }

                    // These ids are set on both paths, so a new object is tied to the right field,
                    // surface and item.
                    surfaceFieldData.surfaceFieldID = bulkField.recId;
                    surfaceFieldData.surfaceId = _surfaceItem.surfaceId;
                    surfaceFieldData.surfaceItemId = _surfaceItem.recId;

                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), bulkField.surfaceFieldTypeId))
                    {
                        case pNums.FieldType.Number:
                            TextBox Tnumber = (TextBox)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);

                            // ParentSurfaceItemId is left out so its stored value is never
                            // replaced from a text box. Text that does not parse stores 0; for
                            // example, "" or "12a" both give 0.
                            if (Tnumber != null && bulkField.surfaceFieldName != "ParentSurfaceItemId")
                            {
                                int number = 0;
                                int.TryParse(Tnumber.Text, out number);
                                surfaceFieldData.surfaceFieldValueNum = number;
                            }
                            else
                            {
                                // hidden field nothing we need to do
                            }

                            break;
                        case pNums.FieldType.Decimal:
                            TextBox Tdecimal = (TextBox)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);

                            // As with numbers, unparseable text such as "3,5x" makes TryParse
                            // return 0, and that 0 is stored.
                            if (Tdecimal != null)
                            {
                                decimal Decimal = 0;
                                decimal.TryParse(Tdecimal.Text, out Decimal);
                                surfaceFieldData.surfaceFieldValueDecimal = Decimal;
                            }
                            else
                            {
                                // hidden field nothing we need to do
                            }
                            break;
                        case pNums.FieldType.Lookup:
                            DropDownList Tlookup = (DropDownList)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);

                            if (Tlookup != null)
                                if (bulkField.relationalObject.Length > 0 && bulkField.relationalObject != "0")
                                {
                                    surfaceFieldData.surfaceFieldValueChar = Tlookup.SelectedValue.ToString();
                                }
                                else
                                {
                                    int lookup = 0;
                                    int.TryParse(Tlookup.SelectedValue, out lookup);
                                    surfaceFieldData.surfaceFieldLookupID = lookup;
                                }
                            break;
                        case pNums.FieldType.ChildGrid:
                            TextBox TchildGrid = (TextBox)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);

                            // Child grid content is stored verbatim as character data.
                            if (TchildGrid != null)
                                surfaceFieldData.surfaceFieldValueChar = TchildGrid.Text;
                            break;
                        // Other field types, such as Text or Date, keep whatever value was loaded
                        // from the database. They are still appended below.
                        default:
                            break;
                    }

                    // Fields whose control is missing are appended too, so hidden fields carry
                    // their existing values back into the save.
                    surfaceData.Add(surfaceFieldData);
                }
            }

            return true;
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
            return false;
        }
    }

    /// <summary>
    /// The field's actionValue holds the id of the surface that contains the bands; a value of zero
    /// or one that does not parse returns "". The rows are sorted by Bottom and the first band that
    /// contains sourceValue supplies its Lookup text. The result is "" when the band columns are
    /// missing, no band matches, or an error occurs.
    /// </summary>
    private string CalculateLookup(oSurfaceField lookupField, decimal sourceValue)
    {
        string response = "";
        try
        {
            int surfaceId = 0;

            int.TryParse(lookupField.actionValue, out surfaceId);
            if (surfaceId > 0)
            {
                DataTable dt = xData.GetSurfaceDataAll(surfaceId, true, false);

                // Suffix-named columns get a fixed name so the band logic can work on any surface.
                // Exactly one column per suffix is expected; a second one would clash with the
                // renamed column, and the resulting exception ends up in the catch.
                foreach (DataColumn dc in dt.Columns)
                    if (dc.ColumnName.EndsWith("_Bottom"))
                        dc.ColumnName = "Bottom";
                    else if (dc.ColumnName.EndsWith("_Top"))
                        dc.ColumnName = "Top";
                    else if (dc.ColumnName.EndsWith("_Lookup"))
                        dc.ColumnName = "Lookup";

                if (dt.Columns["Bottom"] != null && dt.Columns["Top"] != null && dt.Columns["Lookup"] != null)
                {
                    dt.DefaultView.Sort = "Bottom"; // force drilldown order
                    decimal paramLow = 0;
                    decimal paramHigh = 0;

                    int rowCount = 0;
                    // ToTable materialises the view, so rows are enumerated in the sorted Bottom
                    // order.
                    foreach (DataRow paramRow in dt.DefaultView.ToTable().Rows)
                    {
                        // The first band may have a blank Bottom and the last band a blank Top; a
                        // failed TryParse leaves 0 there, and the open end is never compared.
                        // Worked example with bands (blank–10 → A), (10–20 → B), (20–blank → C): 5
                        // gives A, 15 gives B, 25 gives C. A value of 10 gives A, because the
                        // first row is tested first.
                        if (decimal.TryParse(paramRow["Bottom"].ToString(), out paramLow) || rowCount == 0)
                        {
                            if (decimal.TryParse(paramRow["Top"].ToString(), out paramHigh) || rowCount == dt.Rows.Count - 1)
                            {
                                if (rowCount == 0)
                                {
                                    if (sourceValue <= paramHigh)
                                    {
                                        response = paramRow["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (rowCount == dt.Rows.Count - 1)
                                {
                                    if (sourceValue >= paramLow)
                                    {
                                        response = paramRow["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (sourceValue >= paramLow && sourceValue <= paramHigh)
                                {
                                    response = paramRow["Lookup"].ToString();
                                    break;
                                }
                                // rowCount counts only rows that passed both parse checks, and it
                                // is compared with the table's full row count to recognise the
                                // final open-ended band.
                                rowCount++;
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

        return response;
    }

    /// <summary>
    /// Same band search as the oSurfaceField overload. It is for callers that hold the field
    /// definition as a DataRow, and it reads the target surface id from that row's actionValue
    /// column.
    /// </summary>
    private string CalculateLookup(DataRow lookupFieldRow, decimal sourceValue)
    {
        string response = "";
        try
        {
            int surfaceId = 0;

            int.TryParse(lookupFieldRow["actionValue"].ToString(), out surfaceId);
            if (surfaceId > 0)
            {
                DataTable dt = xData.GetSurfaceDataAll(surfaceId, true, false);

                foreach (DataColumn dc in dt.Columns)
                    if (dc.ColumnName.EndsWith("_Bottom"))
                        dc.ColumnName = "Bottom";
                    else if (dc.ColumnName.EndsWith("_Top"))
                        dc.ColumnName = "Top";
                    else if (dc.ColumnName.EndsWith("_Lookup"))
                        dc.ColumnName = "Lookup";

                if (dt.Columns["Bottom"] != null && dt.Columns["Top"] != null && dt.Columns["Lookup"] != null)
                {
                    dt.DefaultView.Sort = "Bottom"; // force drilldown order
                    decimal paramLow = 0;
                    decimal paramHigh = 0;

                    int rowCount = 0;
                    foreach (DataRow paramRow in dt.DefaultView.ToTable().Rows)
                    {
                        if (decimal.TryParse(paramRow["Bottom"].ToString(), out paramLow) || rowCount == 0)
                        {
                            if (decimal.TryParse(paramRow["Top"].ToString(), out paramHigh) || rowCount == dt.Rows.Count - 1)
                            {
                                if (rowCount == 0)
                                {
                                    if (sourceValue <= paramHigh)
                                    {
                                        response = paramRow["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (rowCount == dt.Rows.Count - 1)
                                {
                                    if (sourceValue >= paramLow)
                                    {
                                        response = paramRow["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (sourceValue >= paramLow && sourceValue <= paramHigh)
                                {
                                    response = paramRow["Lookup"].ToString();
                                    break;
                                }
                                rowCount++;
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
        return response;
    }

    /// <summary>
    /// The repeater id is "rpt" followed by a grid field recId, for example "rpt57" → 57. The
    /// method finds that field's position among the app's active top-level grid fields in sequence
    /// order and emits a script that reopens the tab at that zero-based index. There is no catch
    /// here, so an id whose remainder is not numeric throws a FormatException to the caller.
    /// </summary>
    private void KeepSelectedGridTab(Repeater repeater)
    {
        if (SurfaceApp != null && MainGridOptions.isTabbed)
        {
            int newTab = int.Parse(repeater.ID.Replace("rpt", ""));
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + (int)pNums.FieldType.Grid, "sequence", "pal_", false);
            int i = 0;
            foreach (oSurfaceField surfaceField in surfaceFields)
            {
                i++;
                if (surfaceField.recId == newTab)
                {
                    // i counts from 1, so it is reduced by one for jQuery's zero-based :eq. Worked
                    // example: fields 40, 57, 63 with "rpt57" give i = 2, which becomes li:eq(1).
                    string script = "$('#gSurfaceTabs li:eq(" + (i - 1) + ") a').tab('show');";
                    // ScriptManager registers one script per type and key, so repeated calls
                    // within one request add no duplicate tab switch.
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "ClickGridTab", script, true);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the surface app template using the control of the module record whose recId is 10,
    /// combined with the class's static controlPath and surfacePath.
    /// </summary>
    private static void BuildControl(oSurface surface)
    {
        foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", (10).ToString(), "", "pal_", false))
            surfaceHandler.BuildSurfaceAppTemplate(surface, controlPath + module.control, surfacePath, true);
    }

    /// <summary>
    /// Uses the first filter field marked comparable (lowest sequence) as the text of every compare
    /// dropdown. It fills one dropdown per surface column, choosing the data source by mode: a
    /// child surface, an explicit parent surface, or a plain surface. It then preselects a
    /// different entry per column and raises the change handler for each.
    /// </summary>
    private void BindCompareDropdowns(oSurface surface, string parentSurface = "")
    {
        try
        {
            oSurfaceField surfaceFilterField = null;

            foreach (oSurfaceField ofilterField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter,isComparable", surface.recId + ",1,1", "sequence", "pal_", false))
            {
                surfaceFilterField = ofilterField;
                break;
            }

            // With no comparable filter field, no dropdown is bound at all.
            if (surfaceFilterField != null)
            {
                for (int i = 1; i <= surface.columnCount; i++)
                {
                    DropDownList ddlCompare = null;
                    // Control names look like "ddlCompare_2__15" or, with a parent,
                    // "ddlCompare_2__15__7" (column 2, surface 15, parent 7).
                    if (parentSurface != "")
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId + "__" + parentSurface) != null)
                            ddlCompare = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId + "__" + parentSurface);
                    }
                    else
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId) != null)
                            ddlCompare = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId);
                    }

                    // If the dropdown was not found, ddlCompare stays null, and the first
                    // assignment below throws; the catch then handles it.
                    if (IsChildSurface)
                    {
                        DataTable dt = new DataTable();

                        List<oDynamicParam> parmsList = new List<oDynamicParam>();
                        oDynamicParam parm = new oDynamicParam();
                        parm.paramDisplayName = "SurfaceID";
                        parm.paramObject = SurfaceApp.recId;
                        parmsList.Add(parm);
                        parm = new oDynamicParam();
                        parm.paramDisplayName = "ParentSurfaceItemId";
                        parm.paramObject = ParentSurfaceItemId;
                        parmsList.Add(parm);
                        // The stored procedure returns child rows of the app for the current
                        // parent item; itemID becomes each option's value.
                        dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", parmsList, "pal_", false);

                        ddlCompare.DataSource = dt;
                        ddlCompare.DataValueField = "itemID";
                        ddlCompare.DataTextField = surfaceFilterField.surfaceFieldName;
                        if (surfaceFilterField.surfaceFieldTypeId == (int)pNums.FieldType.Date)
                        {
                            // The expression column converts the filter field to a DateTime so
                            // that the dd/MM/yyyy format string can apply to the displayed text.
                            dt.Columns.Add("dateField", typeof(DateTime), surfaceFilterField.surfaceFieldName);
                            ddlCompare.DataTextField = "dateField";
                            ddlCompare.DataTextFormatString = "{0:dd/MM/yyyy}";
                        }
                    }
                    else if (parentSurface != "")
                    {
                        // With no current item, no data source is assigned, but DataBind below
                        // still runs on the dropdown.
                        if (SurfaceAppItem != null)
                        {
                            DataTable dt = new DataTable();

                            List<oDynamicParam> parmsList = new List<oDynamicParam>();
                            oDynamicParam parm = new oDynamicParam();
                            parm.paramDisplayName = "SurfaceID";
                            parm.paramObject = surface.recId;
                            parmsList.Add(parm);
                            parm = new oDynamicParam();
                            parm.paramDisplayName = "ParentSurfaceItemId";
                            parm.paramObject = SurfaceAppItem.recId;
                            parmsList.Add(parm);
                            dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", parmsList, "pal_", false);

                            ddlCompare.DataSource = dt;
                            ddlCompare.DataValueField = "itemID";
                            ddlCompare.DataTextField = surfaceFilterField.surfaceFieldName;
                            if (surfaceFilterField.surfaceFieldTypeId == (int)pNums.FieldType.Date)
                            {
                                dt.Columns.Add("dateField", typeof(DateTime), surfaceFilterField.surfaceFieldName);
                                ddlCompare.DataTextField = "dateField";
                                ddlCompare.DataTextFormatString = "{0:dd/MM/yyyy}";
                            }
                        }
                    }
                    else
                    {
                        // Plain surfaces bind directly to the stored values of the filter field,
                        // using the owning surfaceItemId as each option's value.
                        ArrayList surfaceData = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID", surface.recId + "," + surfaceFilterField.recId.ToString(), "", "pal_", false);

                        ddlCompare.DataSource = surfaceData;
                        ddlCompare.DataValueField = "surfaceItemId";
                        // Only Text and Date choose a text property. Other field types leave
                        // DataTextField as it was.
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceFilterField.surfaceFieldTypeId))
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
                    // Spreads the selections across columns: column 1 keeps index 0, column 2
                    // picks index 1, column 3 picks index 2, and columns 4 and up pick index 3,
                    // each only when the list has enough items. Column 4 with just 2 items falls
                    // through to index 1. The handler runs in every branch, so content that
                    // depends on the dropdown also loads for the default selection.
                    if (i > 3 && ddlCompare.Items.Count > 3)
                    {
                        ddlCompare.SelectedIndex = 3;
                        ddlCompare_SelectedIndexChanged(ddlCompare, EventArgs.Empty);
                    }
                    else if (i > 2 && ddlCompare.Items.Count > 2)
                    {
                        ddlCompare.SelectedIndex = 2;
                        ddlCompare_SelectedIndexChanged(ddlCompare, EventArgs.Empty);
                    }
                    else if (i > 1 && ddlCompare.Items.Count > 1)
                    {
                        ddlCompare.SelectedIndex = 1;
                        ddlCompare_SelectedIndexChanged(ddlCompare, EventArgs.Empty);
                    }
                    else
                        ddlCompare_SelectedIndexChanged(ddlCompare, EventArgs.Empty);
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
    /// A field with no entry in SurfaceGridTotals renders as zero in the given format, for example
    /// "0.00" for "N2".
    /// </summary>
    protected string getTotalFor(string field, string formatString)
    {
        decimal value = 0;

        SurfaceGridTotals.TryGetValue(field, out value);

        return value.ToString(formatString);
    }

    /// <summary>
    /// Reads the averages that sumDataTable computed; a missing field gives a formatted zero, as
    /// for totals.
    /// </summary>
    protected string getAverageFor(string field, string formatString)
    {
        decimal value = 0;

        SurfaceGridAverages.TryGetValue(field, out value);

        return value.ToString(formatString);
    }

    /// <summary>
    /// Adds each row's value into every existing total key that matches a column name, then sets
    /// each average to its total divided by the row count. It only updates keys that already exist
    /// and never resets them, so the totals keep growing if this runs again on the same
    /// dictionaries.
    /// </summary>
    private void sumDataTable(DataTable dt)
    {
        try
        {
            if (dt.Rows.Count > 0)
            {
                // The keys are copied first, because assigning dictionary values while enumerating
                // its Keys would invalidate the enumerator.
                List<string> SurfaceGridTotalKeys = new List<string>(SurfaceGridTotals.Keys);

                for (int i = 0; i < dt.Rows.Count; i++)
                    foreach (string key in SurfaceGridTotalKeys)
                        if (dt.Columns.Contains(key))
                        {
                            // Blank and DBNull cells both convert to "" and are written back into
                            // the table as 0, so the table itself is modified. Example: Marks
                            // values 10, blank, 20 give a total of 30.
                            if (dt.Rows[i][key].ToString() == "")
                                dt.Rows[i][key] = 0;
                            SurfaceGridTotals[key] += Convert.ToDecimal(dt.Rows[i][key]);
                        }

                List<string> SurfaceGridAverageKeys = new List<string>(SurfaceGridAverages.Keys);

                // Every average key must also be a total key, or the lookup throws and the catch
                // handles it. Continuing the example: 30 / 3 rows gives an average of 10.
                foreach (string key in SurfaceGridAverageKeys)
                    SurfaceGridAverages[key] = SurfaceGridTotals[key] / dt.Rows.Count;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Runs in the Init stage, before view state is loaded, so the check sees SurfaceApp and
    /// SurfaceAppItem as they stand at that early point.
    /// </summary>
    protected void Page_Init(object sender, EventArgs e)
    {
        if (SurfaceApp != null && SurfaceAppItem == null)
        {
            oSurfaceItem soSurface = new oSurfaceItem();
            soSurface.surfaceId = SurfaceApp.recId;
        }
    }
}
