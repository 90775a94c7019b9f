/*
 * Saves the rows of an editable Repeater grid as surface field data and switches each saved row
 * from input controls to read-only labels. It loads the surface's field structure and stored
 * values once and finds the Divide, Lookup, Lookup Field and Sum action records. Then, for each
 * row that has an edit link, it walks the grid fields, starts each field's oSurfaceFieldData from
 * its stored row or as a new one, fills it from the row's control by field type, and hides the
 * input while showing its label. Per row, new values are inserted and stored ones updated in two
 * batch calls, and then the item is written to the query table. Within a row, values read from
 * earlier fields feed later ones, so the order of the structure rows matters.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using System.Linq;
using System.Collections;
using System.Net.Mail;
using framework_library;
using framework_business;

public partial class controls_surface_custom_ExaminationDocumentPack_form : ISurfaceBase
{
    /// <summary>
    /// Expects rptEdit's header item to sit at Controls[0].Controls[0]. For a child surface, the
    /// first row's hidden parent id decides whether new surface items are created.
    /// parentSurfaceItemId feeds the ParentSurfaceItemId field and turns on the STUD-1 income
    /// handling when it is not 0. Rows saved before an exception stay saved.
    /// </summary>
    private void SaveSurfaceGrid(Repeater rptEdit, int surfaceId, bool isChildSurface, int parentSurfaceItemId = 0)
    {
        
        // One try covers the whole save, so any throw stops work on the remaining rows and goes to
        // the error handling at the end.
        try
        {

            #region Load the collections needed

            // The foreach further down visits the structure rows in the table's row order. The
            // STUD-1 income logic needs the Type of Income and Pre-Interview fields to come before
            // the Post Interview fields in that order.
            DataTable fStructure = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), 
                "surfaceId", surfaceId.ToString(), "sequence", "pal_", false);

            // Holds the stored values for every item of this surface. It is loaded once and
            // filtered per field with gItem.MatchesItemField, rather than queried once per cell.
            DataTable fValues = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData),
                "surfaceId", surfaceId.ToString(), "", "pal_", false);

            EnumerableRowCollection<DataRow> itemStructures = fStructure.AsEnumerable();
            EnumerableRowCollection<DataRow> itemValues = fValues.AsEnumerable();

            // Both header lookups index into the repeater's first control. A repeater with no
            // controls throws here, and the catch handles it.
            HtmlTableCell thEdit = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell thDelete = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thDelete");

            // FindControl returns null when a template has no such cell, so each header text is
            // set only if the cell exists.
            if (thEdit != null) thEdit.InnerText = "Edit";
            if (thDelete != null) thDelete.InnerText = "Delete";

            // Declared outside the row loop, so the value read from the first row applies to every
            // later row.
            int parentItemId = 0;
            int userId = 0;
            // Stays 0 when there is no user in the session. That 0 becomes createdBy on any new
            // surface item.
            if (utils.verifySession("user")) userId = ((oUser)Session["user"]).recId;

            // Stays an empty table unless the STUD-1 branch below fills it. The currency case
            // checks dt.Rows.Count > 0 before it reads a value, so an empty table makes it fall
            // back to the pre-interview amount.
            DataTable dt = new DataTable();
            // The same STUD-1 and PrimaryCaregivers test is repeated in the field cases below. The
            // procedure's first row is read there by a column named after the row's Type of Income
            // text.
            if (handler.ReturnSetup(false).code == "STUD-1" & isChildSurface
                && SurfaceApp != null
                && SurfaceApp.name.Contains("PrimaryCaregivers")
                && parentSurfaceItemId != 0)
            {
                List<oDynamicParam> listParams = new List<oDynamicParam>();
                oDynamicParam param1 = new oDynamicParam();
                param1.paramDisplayName = "surfaceItemId";
                param1.paramObject = parentSurfaceItemId;
                listParams.Add(param1);

                dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData),
                    "sp_STUD1_CalculateTotalMonthlyIncomePostInterview", listParams, "pal_", false);
            }

            // Each placeholder keeps the default recId of a new oSurfaceAction until a matching
            // record replaces it. A field whose action id matches no found record falls to the
            // plain handling of its type.
            oSurfaceAction divAction = new oSurfaceAction();
            oSurfaceAction lookupAction = new oSurfaceAction();
            oSurfaceAction lookupFieldAction = new oSurfaceAction();
            oSurfaceAction sumAction = new oSurfaceAction();
            // If two records share a name and type, the last one read before the early break is
            // kept.
            foreach (oSurfaceAction action in xData.GetTypedCollection("recId", typeof(oSurfaceAction),"","pal_",false))
            {
                if(action.actionType == (int)pNums.SurfaceActionTypes.Calculations)
                {
                    if (action.action == "Divide") divAction = action;
                    else if (action.action == "Lookup") lookupAction = action;
                    else if (action.action == "Lookup Field") lookupFieldAction = action;
                }
                else if(action.actionType == (int)pNums.SurfaceActionTypes.Aggregation)
                {
                    if(action.action == "Sum") sumAction = action;
                }
                // The loop stops as soon as the Divide, Lookup, Lookup Field and Sum actions all
                // have ids.
                if (divAction.recId > 0 && lookupAction.recId > 0 && lookupFieldAction.recId > 0 && sumAction.recId > 0) break;
            }

            #endregion

            #region Loop through all grid items

            // Each row is saved on its own: its values are batched and written, and its
            // query-table entry is refreshed, before the next row starts.
            foreach (RepeaterItem eItem in rptEdit.Items)
            {

                //This record's values
                ItemClosure gFields = new ItemClosure();
                // Both are reset for every row. A Type of Income text or a Pre-Interview amount
                // affects only the later fields of the same row.
                string typeOfIncome = string.Empty;
                Decimal preInterviewIncome = 0;
                #region Grid: Set the surface item id

                // Only the first row is checked. If the hidden field is empty, parentItemId stays
                // 0, and later rows of a child surface then create new items.
                if (eItem.ItemIndex == 0 && eItem.FindControl("hfParentSurfaceItemId") != null & isChildSurface)
                {
                    HiddenField hfParentSurfaceItemId = (HiddenField)eItem.FindControl("hfParentSurfaceItemId");
                    // A value that is not numeric makes Convert.ToInt32 throw, and the catch
                    // handles it.
                    if (hfParentSurfaceItemId.Value != "")
                        parentItemId = Convert.ToInt32(hfParentSurfaceItemId.Value);

                }

                // Rows whose template has no lnkEdit skip the save entirely. The other links may
                // be missing and are null-checked one by one.
                LinkButton lnkEdit = null;
                LinkButton lnkSave = null;
                LinkButton lnkRemove = null;
                LinkButton lnkCancel = null;
                LinkButton lnkView = null;

                lnkEdit = (LinkButton)eItem.FindControl("lnkEdit");
                lnkSave = (LinkButton)eItem.FindControl("lnkSaveRow");
                lnkRemove = (LinkButton)eItem.FindControl("lnkRemove");
                lnkCancel = (LinkButton)eItem.FindControl("lnkCancel");
                lnkView = (LinkButton)eItem.FindControl("lnkView");

                if (lnkEdit != null)
                {
                    // CommandArgument must parse as an int. Otherwise int.Parse throws, the catch
                    // handles it, and no further rows are saved.
                    gFields.itemId = int.Parse(lnkEdit.CommandArgument);
                    // On a child surface with no parent item id, each row gets a newly created
                    // oSurfaceItem. The id returned by SaveTyped replaces the command argument, so
                    // every field value of the row is linked to the new item.
                    if (parentItemId == 0 & isChildSurface)
                    {
                        //save the pItem
                        oSurfaceItem item = new oSurfaceItem();
                        item.createdBy = userId;
                        item.dateCreated = DateTime.Now;
                        item.isActive = true;
                        item.isDeleted = false;
                        item.isWizardCompleted = false;
                        item.lastTabCompleted = 0;
                        item.surfaceId = surfaceId;
                        gFields.itemId = xData.SaveTyped("recId", typeof(oSurfaceItem), item, "pal_", false);
                    }
                    // Puts the row into read mode: edit, remove and view are shown, and save and
                    // cancel are hidden with the noShow class.
                    if (lnkEdit != null) lnkEdit.RemoveCssClass("noShow");
                    if (lnkSave != null) lnkSave.AddCssClass("noShow");
                    if (lnkRemove != null) lnkRemove.RemoveCssClass("noShow");
                    if (lnkCancel != null) lnkCancel.AddCssClass("noShow");
                    if (lnkView != null) lnkView.RemoveCssClass("noShow");

                    // Values whose recId is 0 go to itemsToAdd and the others to itemsToUpdate.
                    // Both lists are written once, after all fields of the row are done.
                    ArrayList itemsToAdd = new ArrayList();
                    ArrayList itemsToUpdate = new ArrayList();

                    // Keeps structure rows whose isGrid and isActive are both true and whose type
                    // is not in the excluded list. A row named ParentSurfaceItemId is kept
                    // whatever its flags or type.
                    foreach (DataRow grdFields in fStructure.AsEnumerable().Where(
                        grdFields => !(!grdFields.Field<bool>("isGrid").Equals(true) || !grdFields.Field<bool>("isActive").Equals(true)
                        || grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.label)
                        || grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.number)
                        || grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.fileUpload)
                        || grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.email)
                        || grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.repeater)
                        || grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.htmlTable)
                        || grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.percentage)
                        || grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.checkboxNoLabel)
                        || grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.radioButton)
                        || grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.hyperlink)
                        || grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.checkboxList)
                        || grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.caps)
                        || grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.address)
                        || grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.image)
                        || grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.yearPicker)
                        || grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.lookup))
                        || grdFields.Field<string>("surfaceFieldName").Equals("ParentSurfaceItemId")).ToList())
                    {
                       
                        #region surfaceFields

                        // gItem's _recId, _actionSource and aou are read by the MatchesItemField
                        // and MatchesItemSourceField predicates used below.
                        ItemFieldClosure gItem = new ItemFieldClosure();

                        gItem.aou = gFields;
                        int surfaceFieldTypeId = int.Parse(grdFields["surfaceFieldTypeId"].ToString());
                        gItem._recId = int.Parse(grdFields["recId"].ToString());
                        
                        int surfaceDateTypeId = 0;
                        // An empty or null column converts to an empty string, so TryParse leaves
                        // surfaceDateTypeId at 0. The same holds for the action columns below.
                        Int32.TryParse(grdFields["surfaceDateTypeId"].ToString(), out surfaceDateTypeId);

                        string surfaceFieldName = grdFields["surfaceFieldName"].ToString();
                        string surfaceFieldDisplay = grdFields["surfaceFieldDisplay"].ToString();
                        #region Action fields
                     
                        int actionType = 0;
                        // action holds an action record id. It is compared with the recId of the
                        // Divide, Lookup, Lookup Field and Sum records found earlier.
                        Int32.TryParse(grdFields["actionType"].ToString(), out actionType);

                        int action = 0;
                        Int32.TryParse(grdFields["action"].ToString(), out action);

                        gItem._actionSource = 0;
                        // The Divide case takes the dividend from the field whose id is
                        // _actionSource, and the Sum case passes _actionSource on as its source
                        // field.
                        Int32.TryParse(grdFields["actionSource"].ToString(), out gItem._actionSource);

                        // Kept as raw text. The Divide case parses it as the second source field
                        // id, and the Sum case parses it as the child relation id.
                        string actionValue = grdFields["actionValue"].ToString();
                        #endregion

                        #endregion

                        #region Values

                        // A new object keeps the default recId of 0, so a value that is not filled
                        // from a stored row is inserted rather than updated.
                        oSurfaceFieldData surfaceValue = new oSurfaceFieldData();

                        // A row of a new child item has no stored values yet, so every field gets
                        // a fresh value tied to the new item id.
                        if (parentItemId == 0 & isChildSurface)
                        {
                            surfaceValue = new oSurfaceFieldData();
                            surfaceValue.surfaceId = surfaceId;
                            surfaceValue.surfaceFieldID = gItem._recId;
                            surfaceValue.surfaceItemId = gItem.aou.itemId;

                        }
                        else
                        {
                            #region Load field values for row
                            // Count() runs the filter over all stored values, and ToList() below
                            // runs it again.
                            EnumerableRowCollection<DataRow> rows = itemValues.Where(gItem.MatchesItemField); 
                            if (rows.Count() == 0)
                            {
                                // With no stored value and no positive item id, the field is
                                // skipped and nothing is saved for it.
                                if (gItem.aou.itemId > 0)
                                {
                                    surfaceValue = new oSurfaceFieldData();
                                    surfaceValue.surfaceId = surfaceId;
                                    surfaceValue.surfaceFieldID = gItem._recId;
                                    surfaceValue.surfaceItemId = gItem.aou.itemId;
                                }
                                else
                                {
                                    continue;
                                }               
                            }
                            else
                            {
                                // If several stored rows match, each one overwrites surfaceValue,
                                // and the last one wins.
                                foreach (DataRow item in rows.ToList())
                                {
                                    //this is an existing surface Value

                                    surfaceValue.recId = int.Parse(item["recId"].ToString());
                                    surfaceValue.surfaceFieldID = gItem._recId;
                                    surfaceValue.surfaceItemId = gItem.aou.itemId;
                                    surfaceValue.surfaceId = surfaceId;

                                    DateTime date;
                                    // A failed parse, as with an empty column, leaves date at
                                    // DateTime.MinValue. Time gets the same treatment.
                                    DateTime.TryParse(item["surfaceFieldValueDate"].ToString(), out date);
                                    surfaceValue.surfaceFieldValueDate = date;

                                    DateTime time;
                                    DateTime.TryParse(item["surfaceFieldValueTime"].ToString(), out time);
                                    surfaceValue.surfaceFieldValueTime = time;

                                    // All typed columns are copied, so an update writes back the
                                    // stored values of every column the field-type case below does
                                    // not set.
                                    surfaceValue.surfaceFieldValueChar = item["surfaceFieldValueChar"].ToString();

                                    Decimal decimalValue = 0;
                                    Decimal.TryParse(item["surfaceFieldValueDecimal"].ToString(), out decimalValue);
                                    surfaceValue.surfaceFieldValueDecimal = decimalValue;

                                    int intValue = 0;
                                    Int32.TryParse(item["surfaceFieldValueNum"].ToString(), out intValue);
                                    surfaceValue.surfaceFieldValueNum = intValue;

                                    int lookupValue = 0;
                                    Int32.TryParse(item["surfaceFieldLookupID"].ToString(), out lookupValue);
                                    surfaceValue.surfaceFieldLookupID = lookupValue;

                                    bool boolValue = false;
                                    Boolean.TryParse(item["surfaceFieldValueBool"].ToString(), out boolValue);
                                    surfaceValue.surfaceFieldValueBool = boolValue;

                                }
                            }

                        #endregion
                        }

                        #endregion

                        #region Populate from grid

                        // Both labels are named after the field with a prefix. Most cases below
                        // set their text without a null check, so a template that has the input
                        // must have both labels too.
                        Label lblToSort = (Label)eItem.FindControl("lblToSort" + surfaceFieldName);
                        Label lbl = (Label)eItem.FindControl("lbl" + surfaceFieldName);

                        // Enum.ToObject does not check the number. A type id with no case below
                        // leaves the loaded value as it was, and it is still queued for saving.
                        pNums.FieldType iFieldType = (pNums.FieldType)Enum.ToObject(
                            typeof(pNums.FieldType), surfaceFieldTypeId);
                        
                        // Uses the lbl from above and needs no per-case handling.
                        if (lbl != null) lbl.RemoveCssClass("noShow");

                        switch (iFieldType)
                        {
#region Logic for each field type

                            case pNums.FieldType.textBox:

                                TextBox txt = (TextBox)eItem.FindControl(surfaceFieldName);
                                if (txt != null)
                                {
                                    // The noShow class hides the input, and the label set below
                                    // shows the value instead.
                                    txt.AddCssClass("noShow");
                                    
                                    // For a Lookup Field action, the typed text is ignored. The
                                    // first column of the procedure's first row, found by field id
                                    // and item id, becomes both the shown text and the stored
                                    // value. An empty result clears both.
                                    if (actionType == (int)pNums.SurfaceActionTypes.Calculations 
                                        && action == lookupFieldAction.recId)
                                    {
                                        //Lookup and populate from another surface:
                                        List<oDynamicParam> lookupParams = new List<oDynamicParam>();
                                        oDynamicParam fieldIdParam = new oDynamicParam();
                                        fieldIdParam.paramDisplayName = "surfaceFieldId";
                                        fieldIdParam.paramObject = gItem._recId;
                                        lookupParams.Add(fieldIdParam);

                                        oDynamicParam itemIdParam = new oDynamicParam();
                                        itemIdParam.paramDisplayName = "surfaceItemId";
                                        itemIdParam.paramObject = gItem.aou.itemId;
                                        lookupParams.Add(itemIdParam);

                                        DataTable lookupTable = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), 
                                            "sp_GetSurfaceActionLookupFieldValue", lookupParams, "pal_", false);

                                        if (lookupTable != null && lookupTable.Rows.Count > 0)
                                        {
                                            txt.Text = lookupTable.Rows[0][0].ToString();
                                            surfaceValue.surfaceFieldValueChar = txt.Text;
                                        }
                                        else
                                        {
                                            txt.Text = "";
                                            surfaceValue.surfaceFieldValueChar = "";
                                        }
                                    }
                                    else
                                    {
                                        surfaceValue.surfaceFieldValueChar = txt.Text;
                                        // In a STUD-1 PrimaryCaregivers row, the Type of Income
                                        // text is kept so that the row's later Post Interview
                                        // currency fields can pick the procedure column with that
                                        // name.
                                        if (handler.ReturnSetup(false).code == "STUD-1" & isChildSurface 
                                            && SurfaceApp != null 
                                            && SurfaceApp.name.Contains("PrimaryCaregivers")
                                            && parentSurfaceItemId != 0
                                            && surfaceFieldDisplay == "Type of Income")
                                            typeOfIncome = surfaceValue.surfaceFieldValueChar;
                                    }
                                    // The label is HTML-encoded for display, while
                                    // surfaceFieldValueChar keeps the raw text.
                                    lbl.Text = Server.HtmlEncode(surfaceValue.surfaceFieldValueChar);
                                    lblToSort.Text = Server.HtmlEncode(surfaceValue.surfaceFieldValueChar);
                                }
                                break;
                            case pNums.FieldType.integer:

                                // The ParentSurfaceItemId field takes the method argument and not
                                // a control's value, so it needs no control in the row.
                                if(surfaceFieldName == "ParentSurfaceItemId")
                                    surfaceValue.surfaceFieldValueNum = parentSurfaceItemId;
                                else
                                {
                                    TextBox txtInt = (TextBox)eItem.FindControl(surfaceFieldName);
                                    if (txtInt != null)
                                    {
                                        txtInt.AddCssClass("noShow");

                                        int value = 0;
                                        // Text that is not a whole number is stored as 0.
                                        Int32.TryParse(txtInt.Text, out value);
                                        surfaceValue.surfaceFieldValueNum = value;

                                        lbl.Text = surfaceValue.surfaceFieldValueNum.ToString();
                                        lblToSort.Text = surfaceValue.surfaceFieldValueNum.ToString();
                                    }
                                }                                                              
                                break;
                            case pNums.FieldType.currency:
                                TextBox txtcount = (TextBox)eItem.FindControl(surfaceFieldName);
                                if (txtcount != null)
                                {
                                    // In a STUD-1 PrimaryCaregivers row, a Post Interview currency
                                    // ignores its text box. If Type of Income is A and dt has a
                                    // column A holding 1500, it stores 1500. If not, it stores the
                                    // row's last Pre-Interview amount, for example 1200, or 0 when
                                    // no Pre-Interview field came before it.
                                    if (handler.ReturnSetup(false).code == "STUD-1" & isChildSurface 
                                        && SurfaceApp != null
                                        && SurfaceApp.name.Contains("PrimaryCaregivers")
                                        && parentSurfaceItemId != 0
                                        && surfaceFieldDisplay.Contains("Post Interview"))
                                                if (typeOfIncome != string.Empty && dt.Rows.Count > 0 && dt.Columns[typeOfIncome] != null)
                                                {
                                                    Decimal s = 0;
                                                    // A null or non-numeric cell stores 0.
                                                    Decimal.TryParse(dt.Rows[0][typeOfIncome].ToString(), out s);
                                                    surfaceValue.surfaceFieldValueDecimal = s;
                                                }
                                                else surfaceValue.surfaceFieldValueDecimal = preInterviewIncome;
                                    else
                                    {
                                        // Outside that case, typed text that does not parse is
                                        // stored as 0.
                                        Decimal decValue = 0;
                                        Decimal.TryParse(txtcount.Text, out decValue);
                                        surfaceValue.surfaceFieldValueDecimal = decValue;
                                    }

                                    txtcount.AddCssClass("noShow");
                                    // The label shows the decimal through
                                    // utils.returnFormattedDecimal, not the raw text that was
                                    // typed.
                                    lbl.Text = utils.returnFormattedDecimal(Convert.ToString(surfaceValue.surfaceFieldValueDecimal), false);
                                    lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(surfaceValue.surfaceFieldValueDecimal), false);
                                    // Keeps the saved Pre-Interview amount so that later Post
                                    // Interview fields of the same row can fall back to it.
                                    if (handler.ReturnSetup(false).code == "STUD-1" & isChildSurface 
                                        && SurfaceApp != null 
                                        && SurfaceApp.name.Contains("PrimaryCaregivers")
                                        && parentSurfaceItemId != 0)
                                            if (surfaceFieldDisplay.Contains("Pre-Interview")) 
                                                preInterviewIncome = surfaceValue.surfaceFieldValueDecimal;
                                    


                                }
                                break;
                            case pNums.FieldType.htmlSelect:

                                DropDownList ddlType = (DropDownList)eItem.FindControl(surfaceFieldName);
                                if (ddlType != null)
                                {
                                    ddlType.AddCssClass("noShow");
                                    int id = 0;
                                    Int32.TryParse(ddlType.SelectedValue, out id);
                                    // A selection of 0 or one that does not parse clears the
                                    // lookup id.
                                    if (id > 0)
                                        surfaceValue.surfaceFieldLookupID = id;
                                    else
                                        surfaceValue.surfaceFieldLookupID = 0;
                                    // The label shows the selected item's text, while the stored
                                    // value is the lookup id.
                                    lbl.Text = ddlType.SelectedItem.Text;
                                    lblToSort.Text = ddlType.SelectedItem.Text;
                                }
                                break;
                            case pNums.FieldType.listbox:
                                #region listBox

                                ListBox ddl = (ListBox)eItem.FindControl(surfaceFieldName);
                                if (ddl != null)
                                {
                                    // Selected items are joined in list order: values 3 and 7 with
                                    // texts A and B store "3,7" and show "A; B". With nothing
                                    // selected, both are empty.
                                    string vals = string.Empty;
                                    string text = string.Empty;
                                    foreach (ListItem item in ddl.Items)
                                        if (item.Selected)
                                        {
                                            if (vals == string.Empty)
                                            {
                                                vals = item.Value.ToString();
                                                text = item.Text.ToString();
                                            }
                                            else
                                            {
                                                vals = vals + "," + item.Value;
                                                text = text + "; " + item.Text.ToString();
                                            }

                                        }
                                    // Visible is set to false rather than the noShow class, so the
                                    // list box is not rendered in read mode.
                                    ddl.Visible = false;
                                    surfaceValue.surfaceFieldValueChar = vals;
                                    lbl.Text = text;
                                    lblToSort.Text = text;
                                }

                                #endregion
                                break;

                            case pNums.FieldType.date:

                                TextBox txtDate = (TextBox)eItem.FindControl(surfaceFieldName);
                                if (txtDate != null)
                                {
                                    txtDate.AddCssClass("noShow");
                                    
                                    // Empty text leaves the date at its loaded value and the
                                    // labels unchanged.
                                    if (txtDate.Text != string.Empty)
                                    {
                                        // A year-only field has "/01/01" appended, so it is stored
                                        // as the first of January of that year.
                                        if (surfaceDateTypeId == pNums.SurfaceDateType.Year)
                                            surfaceValue.surfaceFieldValueDate = utils.formatStringToDate(txtDate.Text + "/01/01");
                                        else
                                            surfaceValue.surfaceFieldValueDate = utils.formatStringToDate(txtDate.Text);
                                        // Both labels use day/month/year order, whatever format
                                        // the input was in.
                                        lbl.Text = surfaceValue.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        lblToSort.Text = surfaceValue.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                    }
                                }
                                break;
                            case pNums.FieldType.checkbox:

                                // The control may be a server CheckBox or an HtmlInputCheckBox,
                                // and its runtime type name picks the branch. Any other type saves
                                // the loaded value unchanged.
                                if (eItem.FindControl(surfaceFieldName) == null)
                                    break;
                                if (eItem.FindControl(surfaceFieldName).GetType().Name == "CheckBox")
                                {
                                    CheckBox chkSurface = (CheckBox)eItem.FindControl(surfaceFieldName);
                                    // The lblchk companion check box mirrors the input's state for
                                    // read mode, and lblToSort gets Yes or No as sortable text.
                                    CheckBox chkList = (CheckBox)eItem.FindControl("lblchk" + surfaceFieldName);

                                    if (chkSurface != null && chkList != null)
                                    {
                                        chkSurface.AddCssClass("noShow");
                                        chkList.RemoveCssClass("noShow");
                                        surfaceValue.surfaceFieldValueBool = chkSurface.Checked;
                                        chkList.Checked = chkSurface.Checked;

                                        if (surfaceValue.surfaceFieldValueBool)
                                            lblToSort.Text = "Yes";
                                        else
                                            lblToSort.Text = "No";
                                    }
                                }
                                else if (eItem.FindControl(surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                {
                                    HtmlInputCheckBox chkSurface = (HtmlInputCheckBox)eItem.FindControl(surfaceFieldName);
                                    HtmlInputCheckBox chkList = (HtmlInputCheckBox)eItem.FindControl("lblchk" + surfaceFieldName);

                                    if (chkSurface != null && chkList != null)
                                    {
                                        // HtmlInputCheckBox has no CSS helper here, so the class
                                        // attribute is set directly on the input and removed from
                                        // the companion box.
                                        chkSurface.Attributes.Add("class", "noShow");
                                        chkList.Attributes.Remove("class");
                                        surfaceValue.surfaceFieldValueBool = chkSurface.Checked;
                                        chkList.Checked = chkSurface.Checked;

                                        if (surfaceValue.surfaceFieldValueBool)
                                            lblToSort.Text = "Yes";
                                        else
                                            lblToSort.Text = "No";
                                    }
                                }

                                break;
                            case pNums.FieldType.ajaxLookupVersion2:
                                TextBox ajaxLookup = (TextBox)eItem.FindControl(surfaceFieldName);
                                if (ajaxLookup != null)
                                {
                                    ajaxLookup.AddCssClass("noShow");
                                    // The lookup text box's raw text is stored as it is.
                                    surfaceValue.surfaceFieldValueChar = ajaxLookup.Text;
                                    lbl.Text = Server.HtmlEncode(surfaceValue.surfaceFieldValueChar);
                                    lblToSort.Text = Server.HtmlEncode(surfaceValue.surfaceFieldValueChar);
                                }
                                break;
                            case pNums.FieldType.textArea:

                                // Clearing first means the value stays empty unless a branch below
                                // sets it. That includes a missing control or a failed Lookup
                                // parse. The Sum branch and a numeric plain entry set only the
                                // decimal value.
                                surfaceValue.surfaceFieldValueChar = "";

                                TextBox txtBox = (TextBox)eItem.FindControl(surfaceFieldName);
                                // Branch order decides the case: Divide, then Lookup, then Sum,
                                // then plain text.
                                if (txtBox != null)
                                    if (actionType == (int)pNums.SurfaceActionTypes.Calculations && action == divAction.recId)
                                    {
                                        //then do the divide calc
                                        ActionCalculationBinding calcObject = new ActionCalculationBinding();
                                        // MatchesSecondSource reads calcObject and its aox to
                                        // filter the structure rows. The loop then uses each kept
                                        // row as the dividend when its id equals _actionSource, or
                                        // as the divisor when its id equals src2FieldId.
                                        calcObject.aox = gItem;
                                        
                                        decimal? dividend = null;
                                        decimal? divisor = null;
                                        bool isCurrency = false;

                                        calcObject.src2FieldId = 0;
                                        // actionValue that is not numeric leaves src2FieldId at 0,
                                        // so only the dividend can be found.
                                        Int32.TryParse(actionValue, out calcObject.src2FieldId);
                                        decimal fieldValue;
                                        fieldValue = 0;
                                        foreach (DataRow calcFields in fStructure.AsEnumerable().Where(calcObject.MatchesSecondSource).ToList())
                                        {
                                            int calcFieldId = int.Parse(calcFields["recId"].ToString());
                                            int calcFieldTypeId = int.Parse(calcFields["surfaceFieldTypeId"].ToString());
                                            string textControlName = calcFields["surfaceFieldName"].ToString();

                                            // Only text box, integer and currency sources are
                                            // read. Other types or unparsable text leave dividend
                                            // null, and the result is then cleared.
                                            if (calcFieldId == calcObject.aox._actionSource)
                                            {
                                                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), calcFieldTypeId))
                                                {
                                                    case pNums.FieldType.textBox:
                                                        TextBox tbxField = (TextBox)eItem.FindControl(textControlName);
                                                        if (tbxField != null
                                                            && decimal.TryParse(tbxField.Text, out fieldValue))
                                                            dividend = fieldValue;
                                                        break;
                                                    case pNums.FieldType.integer:
                                                    case pNums.FieldType.currency:
                                                        TextBox sourceTxtInt = (TextBox)eItem.FindControl(textControlName);
                                                        if (sourceTxtInt != null
                                                            && decimal.TryParse(sourceTxtInt.Text, out fieldValue))
                                                            dividend = fieldValue;
                                                        break;
                                                }
                                                // The result is formatted as currency when the
                                                // dividend field is a currency field, even if its
                                                // text did not parse.
                                                if (calcFieldTypeId == (int)pNums.FieldType.currency) isCurrency = true;
                                            }

                                            else if (calcFieldId == calcObject.src2FieldId)
                                            {
                                                switch (
                                                    (pNums.FieldType)
                                                        Enum.ToObject(typeof (pNums.FieldType), calcFieldTypeId))
                                                {
                                                    case pNums.FieldType.textBox:
                                                        TextBox tbxField =
                                                            (TextBox) eItem.FindControl(textControlName);
                                                        if (tbxField == null
                                                            || !decimal.TryParse(tbxField.Text, out fieldValue))
                                                        {                                                          
                                                            // Inside the switch, continue moves on to the next
                                                            // calc field. A second source that is missing or not
                                                            // numeric leaves divisor null, so the division result
                                                            // is cleared.
                                                            continue;
                                                        }
                                                        divisor = fieldValue;                                                        
                                                        break;
                                                    case pNums.FieldType.integer:
                                                    case pNums.FieldType.currency:
                                                        TextBox divisorTxtInt = (TextBox) eItem.FindControl(textControlName);
                                                        if (divisorTxtInt != null
                                                            && decimal.TryParse(divisorTxtInt.Text, out fieldValue))
                                                            divisor = fieldValue;
                                                        break;
                                                        // A divisor field of any other type is skipped.
                                                        default:
                                                        continue;
                                                        
                                                }
                                            }
                                        }


                                        // With dividend 10 and divisor 4, a currency source stores
                                        // the formatted 2.5. Otherwise Math.Round(2.5, 0) rounds
                                        // half to even and stores "2". A null or zero divisor
                                        // stores an empty string.
                                        if (dividend != null && divisor != null && divisor != 0)
                                        {
                                            if (isCurrency)
                                            {
                                                surfaceValue.surfaceFieldValueChar = utils.returnFormattedDecimal((dividend / divisor).ToString(), false);
                                            }
                                            else
                                            {
                                                surfaceValue.surfaceFieldValueChar= Math.Round(dividend.Value / divisor.Value, 0).ToString();
                                            }
                                            
                                        }
                                        else
                                            surfaceValue.surfaceFieldValueChar  = "";

                                    }
                                    else if (actionType == (int)pNums.SurfaceActionTypes.Calculations && action == lookupAction.recId)
                                    {
                                       
                                        // Only the first structure row kept by
                                        // MatchesItemSourceField is used, because the loop breaks
                                        // on its first pass whether or not the control exists.
                                        decimal lookupVal = 0;
                                        bool calcLookup = false;
                                        foreach (DataRow lookupFields in fStructure.AsEnumerable().Where(gItem.MatchesItemSourceField).ToList())
                                        {
                                            string textControlName = lookupFields["surfaceFieldName"].ToString();

                                            TextBox tbxField = (TextBox)eItem.FindControl(textControlName);
                                            if (tbxField == null)
                                            {
                                                break;                                                
                                            }
                                            else
                                            {
                                                calcLookup = decimal.TryParse(tbxField.Text, out lookupVal);                                              
                                                break;
                                            }                                
                                        }
                                        // The number is passed to CalculateLookup with this
                                        // field's structure row only when the source text parsed
                                        // as a decimal.
                                        if (calcLookup)
                                            surfaceValue.surfaceFieldValueChar = CalculateLookup(grdFields, lookupVal);
                                    }
                                    else if (actionType == (int)pNums.SurfaceActionTypes.Aggregation && action == sumAction.recId )
                                    {
                                        //sum it up
                                        int surfaceChildRel = 0;
                                        // For Sum, actionValue must parse as the child relation
                                        // id. The aggregate for that relation, the source field
                                        // and this item goes into the decimal value, and the text
                                        // stays empty. A non-numeric actionValue leaves the loaded
                                        // decimal as it was.
                                        if(int.TryParse(actionValue, out surfaceChildRel))
                                            surfaceValue.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(surfaceChildRel, gItem._actionSource, gItem.aou.itemId, false);

                                    }
                                    else
                                    {
                                        // Numeric text such as 12.5 goes into the decimal value
                                        // and leaves the text value empty. Other text such as abc
                                        // goes into the text value, and the decimal keeps its
                                        // loaded value.
                                        decimal d = 0;
                                        if (decimal.TryParse(txtBox.Text, out d))
                                            surfaceValue.surfaceFieldValueDecimal = d;
                                        else surfaceValue.surfaceFieldValueChar = txtBox.Text;

                                        // For a DataSync field, the raw text is put in the session
                                        // under surfaceCodeUsed. A later DataSync field in any row
                                        // overwrites it.
                                        if (actionType == (int) pNums.SurfaceActionTypes.DataSync)
                                            Session["surfaceCodeUsed"] = txtBox.Text;

                                    }
                                break;
                            case pNums.FieldType.htmlSelectNomenclature:

                                // Hides the whole wrapper div. When the reason text box is
                                // enabled, its text becomes both the label and the stored text.
                                // Otherwise the selected item's text is shown and the stored text
                                // is cleared.
                                HtmlGenericControl div = (HtmlGenericControl)eItem.FindControl("div" + surfaceFieldName);
                                DropDownList ddlOther = (DropDownList)eItem.FindControl(surfaceFieldName);
                                TextBox txtOtherDesc = (TextBox)eItem.FindControl("reason"+surfaceFieldName);
                                if (ddlOther != null && div != null)
                                {
                                    div.Attributes.Add("class", "noShow");
                                    int id = 0;
                                    Int32.TryParse(ddlOther.SelectedValue, out id);
                                    if (id > 0)
                                        surfaceValue.surfaceFieldLookupID = id;
                                    else
                                        surfaceValue.surfaceFieldLookupID = 0;

                                    if(txtOtherDesc != null && txtOtherDesc.Enabled)
                                    {
                                        lbl.Text = Server.HtmlEncode(txtOtherDesc.Text);
                                        lblToSort.Text = Server.HtmlEncode(txtOtherDesc.Text);
                                        surfaceValue.surfaceFieldValueChar = txtOtherDesc.Text;
                                    }
                                    else
                                    {
                                        lbl.Text = ddlOther.SelectedItem.Text;
                                        lblToSort.Text = ddlOther.SelectedItem.Text;
                                        surfaceValue.surfaceFieldValueChar = string.Empty;
                                    }
                                }
                                break;
                            #region Other

                            // These types save their loaded or new value unchanged. They can only
                            // be reached through the ParentSurfaceItemId row, because the field
                            // filter excludes them.
                            case pNums.FieldType.repeater:
                                break;

                            case pNums.FieldType.hyperlink:
                                break;
                            case pNums.FieldType.email:
                                break;
                            case pNums.FieldType.yearPicker:
                                break;
                            #endregion
#endregion
                           
                        }

                        #endregion
                        
                        #region Prepare for saving to database

                        // Values filled from a stored row keep its recId, so they are updated. New
                        // values still have recId 0, so they are inserted.
                        if (surfaceValue.recId == 0)
                            itemsToAdd.Add(surfaceValue);
                        else
                            itemsToUpdate.Add(surfaceValue);

                        #endregion
                    }

                    #region Save to database

                    // The insert batch runs before the update batch, and neither runs when its
                    // list is empty.
                    if (itemsToAdd.Count > 0)
                        xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), itemsToAdd, "pal_", false);
                    if (itemsToUpdate.Count > 0)
                        xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), itemsToUpdate, "pal_", false);

                    // Called for every row that reaches this point, even when no field values were
                    // queued.
                    xData.SaveSurfaceItemToQueryTable(surfaceId, gFields.itemId, false, false);

                    #endregion
                }
                #endregion
            }
        #endregion
        }
        catch (Exception ex)
        {
            // Logs the error with this method's name and the session user. Response.Redirect with
            // false does not end the response at once, so the rest of the page lifecycle still
            // runs.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"],true);
            Response.Redirect("/error", false);
        }
    }
}
