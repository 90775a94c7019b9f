/*
 * Saves each editable row of a surface's grid repeater as surface field data, then switches each
 * saved row from input controls to read-only labels. SaveSurfaceGrid first loads the surface's
 * field definitions, its stored field values and the calculation and aggregation actions, once
 * each. It then walks the repeater items. For each item with an edit button, it either creates a
 * new surface item or matches stored values, reads each qualifying field's control by field type
 * into an oSurfaceFieldData, and batches these into insert and update lists written once per row.
 * For the STUD-1 setup's PrimaryCaregivers child grid, post-interview income comes from a stored
 * procedure, keyed by the income type typed earlier in the same row; any exception is logged and
 * the response is redirected to the error page.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using framework_business;
using framework_library;
/* controls_surface_custom_ExaminationAuthoringandModeration_form inherits framework_business ISurfaceBase which has several commom methods for surface controls
 */
public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : ISurfaceBase
{
    /// <summary>
    /// rptEdit must already be bound, with items whose lnkEdit CommandArgument holds the item's
    /// recId. surfaceId selects both the field definitions and the stored data. isChildSurface and
    /// parentSurfaceItemId only matter for a child grid. There, a zero surfaceItemId creates a new
    /// surface item per row, and parentSurfaceItemId is written into the ParentSurfaceItemId field
    /// and drives the STUD-1 income lookup.
    /// </summary>
    private void SaveSurfaceGrid(Repeater rptEdit, int surfaceId, bool isChildSurface = false, int parentSurfaceItemId = 0)
    {
        // Every step shares this one try, so a failure in any row ends the processing of all
        // remaining rows.
        try
        {
            // Field definitions of this surface, read once; the per-row field loop and the divide
            // and lookup searches all filter this same set rather than query again.
            DataTable dtDynamics = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence", "pal_", false);
            // Every stored field value of this surface, across all its items; rows are later
            // matched by item id and field id to decide between insert and update.
            DataTable dtDynamicForSave = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId", surfaceId.ToString(), "", "pal_", false);
            EnumerableRowCollection<DataRow> fieldRows = dtDynamics.AsEnumerable(); //fields in form
            EnumerableRowCollection<DataRow> drSaveDynamic = dtDynamicForSave.AsEnumerable(); //all the data from the current surfaceId

            //this section gets the controls that have Edit and Delete
            HtmlTableCell thEdit = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            // Both header cells are looked up in the first child of the repeater's first control,
            // which is where a header template renders; the text is only set when a cell is
            // present.
            HtmlTableCell thDelete = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thDelete");
            if (thEdit != null) thEdit.InnerText = "Edit";
            if (thDelete != null) thDelete.InnerText = "Delete";

            // Set only from the first repeater item's hidden field on a child grid, then kept for
            // every later item. While it stays zero on a child grid, each row with an edit button
            // gets a new surface item.
            int surfaceItemId = 0;
            int userId = 0;
            // Stays zero when no user is in session; it is only used as createdBy on new surface
            // items.
            if (utils.verifySession("user")) userId = ((oUser)Session["user"]).recId;
            // Starts empty so that the later Rows.Count check sees zero rows whenever the STUD-1
            // branch below is not taken.
            DataTable dtPostInterview = new DataTable(); //for student surface FA calculations
            // array list so a single db call is made to save all rows in a repeater.  SaveTyped commits on each call.
            if (handler.ReturnSetup().code == "STUD-1" && isChildSurface && SurfaceApp != null && SurfaceApp.name.Contains("PrimaryCaregivers")
                && parentSurfaceItemId != 0)
            {
                // Only runs for the STUD-1 setup, on a child grid of an app whose name contains
                // PrimaryCaregivers and with a known parent item; the single parameter passes the
                // parent item id to the procedure.
                List<oDynamicParam> sqlParams = new List<oDynamicParam>();
                oDynamicParam pItemId = new oDynamicParam();
                pItemId.paramDisplayName = "surfaceItemId";
                pItemId.paramObject = parentSurfaceItemId;
                sqlParams.Add(pItemId);

                // The procedure name is built from the setup code with hyphens removed, so STUD-1
                // calls sp_STUD1_CalculateTotalMonthlyIncomePostInterview. Its first row is later
                // read by column name, with the column chosen by the income type typed in the row.
                dtPostInterview = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_" + handler.ReturnSetup().code.Replace("-", "") + "_CalculateTotalMonthlyIncomePostInterview",
                    sqlParams, "pal_", false);
            }
            
            //this is where the critical save takes place.

            oSurfaceAction saADivide = new oSurfaceAction();
            // Each holder starts as a new instance and is replaced by the matching action from the
            // full action collection. The field loop compares a field's action id with these
            // recIds to pick a calculation.
            oSurfaceAction saALookup = new oSurfaceAction();
            // saALookupField is part of the early-exit test below, so it is loaded wherever it
            // comes in the collection.
            oSurfaceAction saALookupField = new oSurfaceAction();
            // This holds the "Sum" action of actionType 6.
            oSurfaceAction saASum = new oSurfaceAction();
            //since many fields can use these, we only want to pull them out 1 time.
            foreach (oSurfaceAction surfaceAction in xData.GetTypedCollection("recId", typeof(oSurfaceAction),"", "pal_", false))
            {
                //for case options
                if (surfaceAction.actionType == (int)pNums.ActionType.Calculation)
                {
                    // Actions are matched by actionType and exact action name; until the loop
                    // breaks, a later action with the same type and name replaces an earlier one.
                    if (surfaceAction.action == "Divide") saADivide = surfaceAction;
                    else if (surfaceAction.action == "Lookup") saALookup = surfaceAction;
                    else if (surfaceAction.action == "Lookup Field") saALookupField = surfaceAction;
                }
                else if (surfaceAction.actionType == (int)pNums.ActionType.Aggregation)
                {
                    // Sum is the only aggregation action picked up here.
                    if (surfaceAction.action == "Sum") saASum = surfaceAction;
                }
                //exit case once all 4 are established
                if (saADivide.recId > 0 && saALookup.recId > 0 && saALookupField.recId > 0 && saASum.recId > 0) break; 
            }

            // Repeater.Items holds only data items, so header and footer templates are not
            // visited.
            foreach (RepeaterItem ri in rptEdit.Items)
            {
                // Becomes the recId from lnkEdit, or the new surface item's id when a child grid
                // row is inserted.
                int itemId = 0;

                // Both reset for each row. typeOfIncome comes from the Type of Income textbox and
                // incomeAmount from the Pre-Interview decimal field; a Post Interview field in the
                // same row reads them, but only if those fields come before it in fieldRows.
                string typeOfIncome = string.Empty;
                decimal incomeAmount = 0;

                // Checked only on the first item, and only on a child grid when the hidden field
                // exists; an empty value leaves surfaceItemId at zero.
                if (ri.ItemIndex == 0 && ri.FindControl("hfParentSurfaceItemId") != null && isChildSurface)
                {
                    HiddenField hfParentSurfaceItemId = (HiddenField)ri.FindControl("hfParentSurfaceItemId");
                    // Convert.ToInt32 throws on non-numeric text, which ends in the catch below.
                    if (hfParentSurfaceItemId.Value != "") surfaceItemId = Convert.ToInt32(hfParentSurfaceItemId.Value);
                }

                LinkButton lnkEdit = null;
                LinkButton lnkSaveRow = null;
                LinkButton lnkRemove = null;
                LinkButton lnkCancel = null;
                LinkButton lnkView = null;

                // Any of the row buttons may be absent from the item template, so each is
                // null-checked before its class is changed.
                lnkEdit = (LinkButton)ri.FindControl("lnkEdit");
                lnkSaveRow = (LinkButton)ri.FindControl("lnkSaveRow");
                lnkRemove = (LinkButton)ri.FindControl("lnkRemove");
                lnkCancel = (LinkButton)ri.FindControl("lnkCancel");
                lnkView = (LinkButton)ri.FindControl("lnkView");

                if (lnkEdit != null) //linkbutton with commandargument of recId - will be null if all fields are labels
                {
                    // The edit button's CommandArgument carries the item's recId; a non-numeric
                    // value throws and sends the whole save to the catch.
                    itemId = int.Parse(lnkEdit.CommandArgument);
                    //inserting new row
                    if (surfaceItemId == 0 && isChildSurface)
                    {
                        //create surfaceitem
                        oSurfaceItem saveItem = new oSurfaceItem();
                        // A fresh surface item is saved first so that its new id can be stamped on
                        // every field value of this row; the wizard flags start unset.
                        saveItem.createdBy = userId;
                        saveItem.dateCreated = DateTime.Now;
                        saveItem.isActive = true;
                        saveItem.isDeleted = false;
                        saveItem.isWizardCompleted = false;
                        saveItem.lastTabCompleted = 0;
                        saveItem.surfaceId = surfaceId;
                        // itemId is overwritten with the id SaveTyped returns, replacing the
                        // CommandArgument value.
                        itemId = xData.SaveTyped("recId", typeof(oSurfaceItem), saveItem, "pal_", false);
                    }
                    // After saving, the row is put into display mode: Edit, Remove and View lose
                    // noShow while Save and Cancel get it.
                    if (lnkEdit != null) lnkEdit.RemoveCssClass("noShow");
                    if (lnkSaveRow != null) lnkSaveRow.AddCssClass("noShow");
                    if (lnkRemove != null) lnkRemove.RemoveCssClass("noShow");
                    if (lnkCancel != null) lnkCancel.AddCssClass("noShow");
                    if (lnkView != null) lnkView.RemoveCssClass("noShow");

                    // Values with recId 0 go to insertRows and the rest to updateRows, so each row
                    // costs at most one insert call and one update call.
                    ArrayList insertRows = new ArrayList(); //create new record
                    ArrayList updateRows = new ArrayList(); //update

                    // Takes active grid fields whose type id is not in the excluded list, plus the
                    // ParentSurfaceItemId field whatever its type or flags.
                    foreach (DataRow drFields in fieldRows // build surfacefielddeta with current data

                        .Where(grdFields => (grdFields.Field<bool>("isGrid").Equals(true) //grid only
                        && grdFields.Field<bool>("isActive").Equals(true)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals(1)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals(2)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals(16)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals(12)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals(10)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals(24)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals(18)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals(28)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals(22)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals(11)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals(29)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals(23)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals(21)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals(19)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals(13)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals(27))
                        || grdFields.Field<string>("surfaceFieldName").Equals("ParentSurfaceItemId"))
                        )
                    {
                        // recId and surfaceFieldTypeId go through int.Parse and must be numeric.
                        // The action columns and surfaceDateTypeId use TryParse, so a null or
                        // blank value there becomes 0.
                        int fieldTypeId = int.Parse(drFields["surfaceFieldTypeId"].ToString());
                        int fieldId = int.Parse(drFields["recId"].ToString());
                        int dateOptionsId = 0;
                        int.TryParse(drFields["surfaceDateTypeId"].ToString(), out dateOptionsId);
                        string fieldName = drFields["surfaceFieldName"].ToString();
                        string displayName = drFields["surfaceFieldDisplay"].ToString();
                        int actionType = 0;
                        int.TryParse(drFields["actionType"].ToString(), out actionType);
                        int action = 0;
                        int.TryParse(drFields["action"].ToString(), out action);
                        int actionSource = 0;
                        int.TryParse(drFields["actionSource"].ToString(), out actionSource);
                        // Kept as text; the divide and sum branches parse it as a field id.
                        string actionValue = drFields["actionValue"].ToString();
                        oSurfaceFieldData sfd = new oSurfaceFieldData();
                        // On a child grid with no parent item id, every field becomes a new value
                        // tied to the surface item just created.
                        if ((surfaceItemId == 0 && isChildSurface)) // new row so insert
                        {
                            sfd = new oSurfaceFieldData();
                            sfd.surfaceId = surfaceId;
                            sfd.surfaceFieldID = fieldId;
                            sfd.surfaceItemId = itemId;
                        }
                        else
                        {
                            // Stored, non-deleted values for this item and field; whether any
                            // exist decides between update and insert.
                            EnumerableRowCollection<DataRow> editDataRows = drSaveDynamic 
                                .Where(newDataRows => newDataRows.Field<int>("surfaceItemId").Equals(itemId) 
                                    && newDataRows.Field<int>("surfaceFieldId").Equals(fieldId)
                                    && !newDataRows.Field<bool>("isDeleted").Equals(true));
                            // With no stored value and no real item id, the field is skipped
                            // entirely, so nothing is added to either list for it.
                            if (editDataRows.Count() == 0 && itemId <= 0) //blank row - user did not enter data so don't save
                            {
                                continue;
                            }
                            // An existing item with no stored value for this field gets a new
                            // value object, which is routed by its recId at the end of the loop.
                            if (editDataRows.Count() == 0) //new row - user entered some data
                            {
                                sfd = new oSurfaceFieldData();
                                sfd.surfaceId = surfaceId;
                                sfd.surfaceFieldID = fieldId;
                                sfd.surfaceItemId = itemId;
                            }
                            else
                            {
                                // Copies every stored column into sfd, so the switch below only
                                // overwrites what the row's control supplies and a field whose
                                // control is absent keeps its stored values. If several rows
                                // match, the values of the last one remain.
                                foreach (DataRow newDataRows in editDataRows.ToList()) //update
                                {
                                    sfd.recId = int.Parse(newDataRows["recId"].ToString());
                                    sfd.surfaceFieldID = fieldId;
                                    sfd.surfaceItemId = itemId;
                                    sfd.surfaceId = surfaceId;
                                    DateTime sdValueDate;
                                    // A failed TryParse leaves DateTime.MinValue when the column
                                    // is null or unparsable, and that value is what gets written
                                    // back.
                                    DateTime.TryParse(newDataRows["surfaceFieldValueDate"].ToString(), out sdValueDate);
                                    sfd.surfaceFieldValueDate = sdValueDate;
                                    DateTime fdValueTime;
                                    DateTime.TryParse(newDataRows["surfaceFieldValueTime"].ToString(), out fdValueTime);
                                    sfd.surfaceFieldValueTime = fdValueTime;
                                    sfd.surfaceFieldValueChar = newDataRows["surfaceFieldValueChar"].ToString();
                                    decimal decimalVal = 0;
                                    decimal.TryParse(newDataRows["surfaceFieldValueDecimal"].ToString(), out decimalVal);
                                    sfd.surfaceFieldValueDecimal = decimalVal;
                                    int fieldValueNum = 0;
                                    int.TryParse(newDataRows["surfaceFieldValueNum"].ToString(), out fieldValueNum);
                                    sfd.surfaceFieldValueNum = fieldValueNum;
                                    int fieldLookupId = 0;
                                    int.TryParse(newDataRows["surfaceFieldLookupID"].ToString(), out fieldLookupId);
                                    sfd.surfaceFieldLookupID = fieldLookupId;
                                    bool fieldValueBool = false;
                                    // bool.TryParse only accepts true or false text, in any case;
                                    // anything else stores false.
                                    bool.TryParse(newDataRows["surfaceFieldValueBool"].ToString(), out fieldValueBool);
                                    sfd.surfaceFieldValueBool = fieldValueBool;
                                } //end foreach
                            } //end else
                        } //end surfaceItemId if else

                        // Two labels per field: the one found by lblToSort plus the name and the
                        // one found by lbl plus the name. Most branches give both the same
                        // displayed value.
                        Label lblInGrid = (Label)ri.FindControl("lblToSort" + fieldName);
                        Label lblToSort = (Label)ri.FindControl("lbl" + fieldName);
                        // The type id is cast straight to the enum. An id with no matching case
                        // falls through the switch, and only the routing at the end applies.
                        pNums.FieldType fieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), fieldTypeId);

                        if (lblToSort != null) lblToSort.RemoveCssClass("noShow");
                        switch (fieldType)
                        {
                            case pNums.FieldType.textbox:
                                TextBox txtText = (TextBox)ri.FindControl(fieldName);
                                if (txtText != null)
                                {
                                    txtText.AddCssClass("noShow");
                                    // A Lookup Field calculation ignores what was typed. The value
                                    // comes from sp_GetSurfaceActionLookupFieldValue for this
                                    // field and item, taking the first column of the first row; an
                                    // empty result clears both the textbox and the stored text.
                                    if (actionType == (int)pNums.ActionType.Calculation && action == saALookupField.recId)
                                    {
                                        //get field value and return
                                        List<oDynamicParam> sqlParams = new List<oDynamicParam>();
                                        oDynamicParam pFieldId = new oDynamicParam();
                                        pFieldId.paramDisplayName = "surfaceFieldId";
                                        pFieldId.paramObject = fieldId;
                                        sqlParams.Add(pFieldId);
                                        oDynamicParam pItemId = new oDynamicParam();
                                        pItemId.paramDisplayName = "surfaceItemId";
                                        pItemId.paramObject = itemId;
                                        sqlParams.Add(pItemId);
                                        DataTable dtLookup = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue",
                                            sqlParams,
                                            "pal_", false);
                                        if (dtLookup != null && dtLookup.Rows.Count > 0)
                                        {
                                            txtText.Text = dtLookup.Rows[0][0].ToString();
                                            sfd.surfaceFieldValueChar = txtText.Text;
                                        }
                                        else
                                        {
                                            txtText.Text = "";
                                            sfd.surfaceFieldValueChar = "";
                                        }
                                    }
                                    else
                                    {
                                        sfd.surfaceFieldValueChar = txtText.Text;
                                        // Records the income type typed in this row, so a later
                                        // Post Interview decimal field in the same row can pick
                                        // its column from dtPostInterview.
                                        if (handler.ReturnSetup().code == "STUD-1" && isChildSurface  && SurfaceApp != null && SurfaceApp.name.Contains("PrimaryCaregivers") && parentSurfaceItemId != 0
                                            && displayName == "Type of Income") typeOfIncome = sfd.surfaceFieldValueChar;
                                    }
                                    //because extra fields have been added to grid, to get it to work around, you must take fieldname and place over value and in the grid lab
                                    lblInGrid.Text = Server.HtmlEncode(sfd.surfaceFieldValueChar); 
                                    // Both labels show the HTML-encoded value, so markup typed
                                    // into the box is displayed as text.
                                    lblToSort.Text = Server.HtmlEncode(sfd.surfaceFieldValueChar);
                                }
                                else
                                {
                                    //control is hidden and it was loaded from database, so no need to update
                                }
                                break;
                            case pNums.FieldType.numbertext:
                                // The ParentSurfaceItemId field never reads a control; it always
                                // takes the parentSurfaceItemId argument, which is 0 unless the
                                // caller passed one.
                                if (fieldName == "ParentSurfaceItemId") sfd.surfaceFieldValueNum = parentSurfaceItemId;
                                else
                                {
                                    TextBox txtNumber = (TextBox)ri.FindControl(fieldName);
                                    if (txtNumber != null)
                                    {
                                        txtNumber.AddCssClass("noShow");
                                        int fieldValueNum = 0;
                                        // Unparsable or empty input stores 0, and both labels then
                                        // show 0.
                                        int.TryParse(txtNumber.Text, out fieldValueNum);
                                        sfd.surfaceFieldValueNum = fieldValueNum;
                                        lblToSort.Text = sfd.surfaceFieldValueNum.ToString();
                                        lblInGrid.Text = sfd.surfaceFieldValueNum.ToString();
                                    }
                                    else
                                    {
                                        //control is hidden and it was loaded from database, so no need to update
                                    }
                                }
                                break;
                            case pNums.FieldType.decimaltext:
                                TextBox txtDecimalNumber = (TextBox)ri.FindControl(fieldName);
                                if (txtDecimalNumber != null)
                                {
                                    // The unbraced inner if-else belongs to this STUD-1 test, and
                                    // the outer else handles every other decimal field. Here the
                                    // box's text is ignored. If an income type was captured and
                                    // dtPostInterview has a column of that name, row 0 of that
                                    // column is used, parsed to 0 if not numeric; for example,
                                    // typed income type Wages reads column Wages. Otherwise the
                                    // Pre-Interview amount captured earlier in the row is used, or
                                    // 0 if none came first.
                                    if (handler.ReturnSetup().code == "STUD-1" && isChildSurface && SurfaceApp != null && SurfaceApp.name.Contains("PrimaryCaregivers") && parentSurfaceItemId != 0
                                        && displayName.Contains("Post Interview"))
                                        if (typeOfIncome != string.Empty && dtPostInterview.Rows.Count > 0 && dtPostInterview.Columns[typeOfIncome] != null)
                                        {
                                            decimal incomePostIncomeVal = 0;
                                            decimal.TryParse(dtPostInterview.Rows[0][typeOfIncome].ToString(), out incomePostIncomeVal);
                                            sfd.surfaceFieldValueDecimal = incomePostIncomeVal;
                                        }
                                        else sfd.surfaceFieldValueDecimal = incomeAmount;
                                    else
                                    {
                                        // Other decimal fields store the typed number, or 0 when
                                        // it does not parse.
                                        decimal decimalVal = 0;
                                        decimal.TryParse(txtDecimalNumber.Text, out decimalVal);
                                        sfd.surfaceFieldValueDecimal = decimalVal;
                                    }
                                    txtDecimalNumber.AddCssClass("noShow");
                                    // The decimal is converted to text before being passed to
                                    // utils.returnFormattedDecimal for both labels.
                                    lblInGrid.Text = utils.returnFormattedDecimal(Convert.ToString(sfd.surfaceFieldValueDecimal), false);
                                    lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(sfd.surfaceFieldValueDecimal), false);
                                    // Captured after this field's value is set, so a Post
                                    // Interview field later in the same row falls back to this
                                    // amount when no income-type column matches.
                                    if (handler.ReturnSetup().code == "STUD-1" && isChildSurface && SurfaceApp != null && SurfaceApp.name.Contains("PrimaryCaregivers") && parentSurfaceItemId != 0
                                        && displayName.Contains("Pre-Interview")) incomeAmount = sfd.surfaceFieldValueDecimal;
                                    
                                }
                                else
                                {
                                    //control is hidden and it was loaded from database, so no need to update
                                }
                                break;
                            case pNums.FieldType.dropdownlist:
                                DropDownList ddlDropList = (DropDownList)ri.FindControl(fieldName);
                                if (ddlDropList != null)
                                {
                                    ddlDropList.AddCssClass("noShow");
                                    int fieldLookupId = 0;
                                    int.TryParse(ddlDropList.SelectedValue, out fieldLookupId);
                                    // An unselected or non-positive value clears the lookup id.
                                    if (fieldLookupId > 0) sfd.surfaceFieldLookupID = fieldLookupId; else sfd.surfaceFieldLookupID = 0;
                                    // The labels show the selected item's text, while the stored
                                    // value is its numeric id.
                                    lblToSort.Text = ddlDropList.SelectedItem.Text;
                                    lblInGrid.Text = ddlDropList.SelectedItem.Text;
                                }
                                else
                                {
                                    //control is hidden and it was loaded from database, so no need to update
                                }
                                break;
                            case pNums.FieldType.multipledropdownlist:
                                ListBox lstList = (ListBox)ri.FindControl(fieldName);
                                if (lstList != null)
                                {
                                    // Selected values are joined with commas for storage, and
                                    // their texts with semicolons for display; for example, values
                                    // 3 and 7 with texts A and B give 3,7 and A; B. With nothing
                                    // selected, both stay empty.
                                    string fieldLookupIdList = string.Empty;
                                    string fieldLookupNameList = string.Empty;
                                    foreach (ListItem li in lstList.Items)
                                        if (li.Selected)
                                            if (fieldLookupIdList == string.Empty)
                                            {
                                                fieldLookupIdList = li.Value.ToString();
                                                fieldLookupNameList = li.Text.ToString();
                                            }
                                            else
                                            {
                                                fieldLookupIdList = fieldLookupIdList + "," + li.Value;
                                                fieldLookupNameList = fieldLookupNameList + "; " + li.Text.ToString();
                                            }
                                    // The list box is hidden through Visible rather than the
                                    // noShow class, so it is not rendered at all after this save.
                                    lstList.Visible = false;
                                    sfd.surfaceFieldValueChar = fieldLookupIdList;
                                    lblToSort.Text = fieldLookupNameList;
                                    lblInGrid.Text = fieldLookupNameList;
                                }
                                else
                                {
                                    //control is hidden and it was loaded from database, so no need to update
                                }
                                break;
                            case pNums.FieldType.date:
                                TextBox txtDateTime = (TextBox)ri.FindControl(fieldName);
                                if (txtDateTime != null)
                                {
                                    txtDateTime.AddCssClass("noShow");
                                   
                                    // Empty text leaves the date as it was (the stored date on an
                                    // update, the default on a new value) and leaves both labels
                                    // untouched.
                                    if (txtDateTime.Text != string.Empty)
                                    {
                                        // A year-only date gets /01/01 appended, so 2020 becomes
                                        // 2020/01/01 before formatStringToDate; both labels then
                                        // show the result as dd/MM/yyyy.
                                        if (dateOptionsId == pNums.SurfaceDateType.yyyyOnly) sfd.surfaceFieldValueDate = utils.formatStringToDate(txtDateTime.Text + "/01/01");
                                        else sfd.surfaceFieldValueDate = utils.formatStringToDate(txtDateTime.Text);
                                        lblToSort.Text = sfd.surfaceFieldValueDate.ToString("dd/MM/yyyy"); ;
                                        lblInGrid.Text = sfd.surfaceFieldValueDate.ToString("dd/MM/yyyy"); ;
                                    }
                                    else
                                    {
                                        //control is hidden and it was loaded from database, so no need to update
                                    }
                                }
                                break;
                            case pNums.FieldType.checkbox: //aspx checkbox
                                // The same field type is rendered either as a server CheckBox or
                                // as an HtmlInputCheckBox, so the control's runtime type picks the
                                // branch. A field with no control is skipped.
                                if (ri.FindControl(fieldName) == null)
                                    break;
                                // The runtime type name is compared as text, so a control of a
                                // derived type matches neither branch and the field keeps its
                                // stored value.
                                if (ri.FindControl(fieldName).GetType().Name == "CheckBox")
                                {
                                    CheckBox chkCheck = (CheckBox)ri.FindControl(fieldName);
                                    CheckBox chkLabel = (CheckBox)ri.FindControl("lblchk" + fieldName);
                                    if (chkCheck != null && chkLabel != null)
                                    {
                                        chkCheck.AddCssClass("noShow");
                                        chkLabel.RemoveCssClass("noShow");
                                        // The read-only checkbox, found by lblchk plus the name,
                                        // mirrors the input's state; only the grid label gets Yes
                                        // or No.
                                        sfd.surfaceFieldValueBool = chkCheck.Checked;
                                        chkLabel.Checked = chkCheck.Checked;
                                        if (sfd.surfaceFieldValueBool) lblInGrid.Text = "Yes"; else lblInGrid.Text = "No";
                                    }
                                    else
                                    {
                                        //control is hidden and it was loaded from database, so no need to update
                                    }
                                }
                                else if (ri.FindControl(fieldName).GetType().Name == "HtmlInputCheckBox")
                                {
                                    HtmlInputCheckBox chkCheck = (HtmlInputCheckBox)ri.FindControl(fieldName);
                                    HtmlInputCheckBox chkLabel = (HtmlInputCheckBox)ri.FindControl("lblchk" + fieldName);
                                    if (chkCheck != null && chkLabel != null)
                                    {
                                        // The class attribute is set directly on the HTML
                                        // checkbox. Removing it from the mirror box clears every
                                        // class that box had, not just noShow.
                                        chkCheck.Attributes.Add("class", "noShow");
                                        chkLabel.Attributes.Remove("class");
                                        sfd.surfaceFieldValueBool = chkCheck.Checked;
                                        chkLabel.Checked = chkCheck.Checked;
                                        if (sfd.surfaceFieldValueBool) lblInGrid.Text = "Yes"; else lblInGrid.Text = "No";
                                    }
                                    else
                                    {
                                        //control is hidden and it was loaded from database, so no need to update
                                    }
                                }
                                break;
                            case pNums.FieldType.Email:
                                TextBox txtEmail = (TextBox)ri.FindControl(fieldName);
                                if (txtEmail != null)
                                {
                                    txtEmail.AddCssClass("noShow");
                                    sfd.surfaceFieldValueChar = txtEmail.Text;
                                    lblToSort.Text = Server.HtmlEncode(sfd.surfaceFieldValueChar);
                                    lblInGrid.Text = Server.HtmlEncode(sfd.surfaceFieldValueChar);
                                }
                                else
                                {
                                    //control is hidden and it was loaded from database, so no need to update
                                }
                                break;
                            case pNums.FieldType.LookupDD:
                                // Cleared before the control is looked up, so the stored text is
                                // emptied even when the textbox is missing; any branch below that
                                // sets nothing leaves it empty.
                                sfd.surfaceFieldValueChar = "";
                                TextBox txtLookup = (TextBox)ri.FindControl(fieldName);
                                if (txtLookup != null)
                                {
                                    // Divide: actionSource is the field id of the dividend and
                                    // actionValue holds the field id of the divisor. Both are read
                                    // from this row's current textboxes, not from stored data.
                                    if (actionType == (int)pNums.ActionType.Calculation && action == saADivide.recId)
                                    {
                                        Decimal? firstVal;
                                        Decimal? secondVal;
                                        Decimal decimalResult;

                                        firstVal = null;
                                        secondVal = null;
                                        //next line is tricky - wanting to pull out decimal to calculate with
                                        //source one is defined in actionsource - source two is the value in source 2 is defined in actionvalue
                                        bool bolMonetaryCalc = false;
                                        int actionValue2FieldId = 0;
                                        int.TryParse(actionValue, out actionValue2FieldId);
                                        // Searches the active text, number and decimal fields of
                                        // the whole surface for the two operand fields; a field
                                        // whose box is missing or not numeric leaves its operand
                                        // null.
                                        foreach (DataRow newDataRows in fieldRows
                                        .Where(grdFields => grdFields.Field<bool>("isActive").Equals(true)
                                            && (grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.textbox)
                                            || grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.numbertext)
                                            || grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.decimaltext))).ToList())
                                        {
                                            int newFieldId = int.Parse(newDataRows["recId"].ToString());
                                            int fieldTypeIdDivide = int.Parse(newDataRows["surfaceFieldTypeId"].ToString());
                                            string fieldNameDivide = newDataRows["surfaceFieldName"].ToString();
                                            if (newFieldId == actionSource)
                                            {
                                                pNums.FieldType ftDivide = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), fieldTypeIdDivide);
                                                switch (ftDivide)
                                                {
                                                    case pNums.FieldType.textbox:
                                                        TextBox textBox = (TextBox)ri.FindControl(fieldNameDivide);
                                                        if (textBox != null && decimal.TryParse(textBox.Text, out decimalResult)) firstVal = decimalResult;
                                                        else
                                                        {
                                                        }
                                                        break;
                                                    case pNums.FieldType.numbertext:
                                                    case pNums.FieldType.decimaltext:
                                                        TextBox numberBox = (TextBox)ri.FindControl(fieldNameDivide);
                                                        if (numberBox != null && decimal.TryParse(numberBox.Text, out decimalResult)) firstVal = decimalResult;
                                                        break;
                                                }

                                                // The result is formatted as money only when the
                                                // dividend field is a decimal field; the divisor's
                                                // type does not matter.
                                                if (fieldTypeIdDivide == (int)pNums.FieldType.decimaltext) bolMonetaryCalc = true;
                                            }
                                            else if (newFieldId == actionValue2FieldId)
                                            {
                                                switch (((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), fieldTypeIdDivide)))
                                                {
                                                    case pNums.FieldType.textbox:
                                                        TextBox textBox = (TextBox)ri.FindControl(fieldNameDivide);
                                                        if (textBox != null && decimal.TryParse(textBox.Text, out decimalResult)) secondVal = decimalResult;
                                                        else continue;
                                                        break;
                                                    case pNums.FieldType.numbertext:
                                                    case pNums.FieldType.decimaltext:
                                                        TextBox numberBox = (TextBox)ri.FindControl(fieldNameDivide);
                                                        if (numberBox != null && decimal.TryParse(numberBox.Text, out decimalResult)) secondVal = decimalResult;
                                                        break;
                                                    default:
                                                        continue;
                                                }
                                            }
                                        } //end for loop

                                        // Both operands must be present and the divisor non-zero.
                                        // For example, 10 over 4 gives 2.5: a monetary result
                                        // passes this through returnFormattedDecimal, and
                                        // otherwise Math.Round's default to-even rule turns it
                                        // into 2.
                                        if (firstVal != null && secondVal != null && secondVal != 0)
                                        {
                                            if (bolMonetaryCalc) sfd.surfaceFieldValueChar = utils.returnFormattedDecimal((firstVal / secondVal).ToString(), false);
                                            else sfd.surfaceFieldValueChar = (Math.Round(firstVal.Value / secondVal.Value, 0)).ToString();
                                        }
                                        //no result so reset it back
                                        else sfd.surfaceFieldValueChar = "";
                                    }//end divide
                                    else if (actionType == (int)pNums.ActionType.Calculation && action == saALookup.recId) //we enter which record we want to reteive - placed in value2
                                    {
                                        // Lookup: takes the first active textbox field whose id is
                                        // actionSource, parses its text, and passes the number
                                        // with this field's definition row to CalculateLookup. A
                                        // missing box or non-numeric text leaves the stored text
                                        // empty.
                                        Decimal decimalResult = 0;
                                        bool bolFromAmount = false;
                                        //we retrieve the value stored in source1- which is a field id - and
                                        //we return the value stored in that field.
                                        foreach (DataRow newDataRows in fieldRows
                                            .Where(grdFields => grdFields.Field<bool>("isActive").Equals(true)
                                                && grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.textbox)
                                                && grdFields.Field<int>("recId").Equals(actionSource)))
                                        {
                                            string fieldNameLookup = newDataRows["surfaceFieldName"].ToString();
                                            TextBox sourceBox = (TextBox)ri.FindControl(fieldNameLookup);
                                            if (sourceBox == null)
                                            {
                                                break;
                                            }
                                            bolFromAmount = decimal.TryParse(sourceBox.Text, out decimalResult);
                                            break;
                                        }
                                        if (bolFromAmount) sfd.surfaceFieldValueChar = CalculateLookup(drFields, decimalResult);
                                        
                                    } //end lookup
                                    else if (actionType == (int)pNums.ActionType.Aggregation && action == saASum.recId)
                                    {
                                        // Sum: actionValue must parse as an id. It is passed with
                                        // actionSource and the item id to
                                        // GetSurfaceAggregationSum, and the result is stored as a
                                        // decimal; if it does not parse, nothing is set and the
                                        // text stays empty.
                                        int actionSourceValueId = 0;
                                        if (int.TryParse(actionValue, out actionSourceValueId))
                                            sfd.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(actionSourceValueId, actionSource, itemId);
                                    }
                                    else
                                    {     
                                        // Without a recognised action, numeric text is stored as a
                                        // decimal and anything else as text, never both. Item_Code
                                        // fields also place the typed text in session under
                                        // surfaceCodeUsed.
                                        decimal decimalResult = 0;
                                        if (decimal.TryParse(txtLookup.Text, out decimalResult)) sfd.surfaceFieldValueDecimal = decimalResult;
                                        else sfd.surfaceFieldValueChar = txtLookup.Text;
                                        if (actionType == (int)pNums.ActionType.Item_Code) //Surface Code
                                            Session["surfaceCodeUsed"] = txtLookup.Text;
                                        else
                                        {
                                            //normal so no need to do anything
                                        }
                                    }
                                }
                                else
                                {
                                    //control is hidden and it was loaded from database, calculation already there, so no need to update
                                }
                                break;
                            case pNums.FieldType.DropOtherDD:
                                // The container div, not the dropdown itself, gets noShow, so the
                                // whole dropdown-and-reason block is hidden after saving.
                                HtmlGenericControl htmlDrop = (HtmlGenericControl)ri.FindControl("div" + fieldName);
                                DropDownList ddlDrop = (DropDownList)ri.FindControl(fieldName);
                                TextBox txtReason = (TextBox)ri.FindControl("reason" + fieldName);
                                if (ddlDrop != null && htmlDrop != null)
                                {
                                    htmlDrop.Attributes.Add("class", "noShow");
                                    int fieldLookupId = 0;
                                    int.TryParse(ddlDrop.SelectedValue, out fieldLookupId);
                                    if (fieldLookupId > 0) sfd.surfaceFieldLookupID = fieldLookupId; else sfd.surfaceFieldLookupID = 0;

                                    // An enabled reason box takes precedence: its text is stored
                                    // and shown encoded. Otherwise the selected item's text is
                                    // shown and the stored text is cleared.
                                    if (txtReason != null && txtReason.Enabled) //this needs to be done anyway
                                    {
                                        lblInGrid.Text = Server.HtmlEncode(txtReason.Text);
                                        lblToSort.Text = Server.HtmlEncode(txtReason.Text);
                                        sfd.surfaceFieldValueChar = txtReason.Text;
                                    }
                                    else
                                    {
                                        lblInGrid.Text = ddlDrop.SelectedItem.Text; 
                                        lblToSort.Text = ddlDrop.SelectedItem.Text;
                                        sfd.surfaceFieldValueChar = string.Empty;
                                        //reason control is hidden and it was loaded from database, so no need to update
                                    }
                                }
                                else
                                {
                                    //control is hidden and it was loaded from database, so no need to update
                                }
                                break;
                            // These types read nothing from the row; whatever sfd already holds is
                            // still routed below, so an update writes back the stored values
                            // unchanged.
                            case pNums.FieldType.XXXYY:
                                break;
                            case pNums.FieldType.XXXYYY:
                                break;
                            case pNums.FieldType.Website:
                                break;
                            case pNums.FieldType.TextboxPassword:
                                break;
                        } //end switch
                        // Routing by recId: a value copied from a stored row updates that row, and
                        // a new one is inserted.
                        if (sfd.recId == 0) insertRows.Add(sfd); else updateRows.Add(sfd);
                    }
                    // Each non-empty list goes to the database in a single call for this row;
                    // empty lists are skipped.
                    if (insertRows.Count > 0) xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), insertRows, "pal_", false);
                    if (updateRows.Count > 0) xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), updateRows, "pal_", false);
                    // Called for every row that reaches this point, even when both lists were
                    // empty.
                    xData.SaveSurfaceItemToQueryTable(surfaceId, itemId);
                }
            }
        }
        catch (Exception ex)
        {
            // The method name is read by reflection for the log entry, and the session user passed
            // along may be null.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            // Passing false means the response is not ended here, so the request keeps running
            // after this method returns, and the redirect is sent when it finishes.
            Response.Redirect("/error", false);
        }
    }
}
