/*
 * Saves every row of an editable repeater grid for one surface and then switches each row back to
 * read-only display. It loads the surface's field definitions and all stored field values once. It
 * picks out four action definitions (divide, lookup, lookup field, sum). For STUD-1 primary
 * caregiver child grids it also fetches monthly income totals from a stored procedure. For each
 * row it reads the input control of every eligible field into an oSurfaceFieldData record, hides
 * the inputs and fills the labels. It then inserts new records and updates existing ones in two
 * batches, and refreshes the item in the query table. Fields are visited in sequence order, so a
 * column can reuse a value captured from an earlier column in the same row.
 */
using framework_business;
using framework_library;
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : ISurfaceBase
{
    #region Surface Methods
    //Specific Surface Grid Save
    private void SaveSurfaceGrid(Repeater rptEdit, int surfaceId, bool isChildSurface = true, int parentSurfaceItemId = 0)
    {
        // Any exception ends the whole method at once; rows already saved in earlier loop passes
        // stay saved, and later rows are not processed.
        try
        {
            // Fields come back ordered by sequence, which fixes the order columns are handled in
            // each row; the income type and pre-interview capture below depend on that order.
            DataTable surfaceFields = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence");
            // All stored values for the surface are fetched in one query and then filtered in
            // memory per item and field through MatchesItemField, instead of querying once per
            // cell.
            DataTable surfaceFieldData = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId", surfaceId.ToString());

            var SurfaceFieldsData = surfaceFields.AsEnumerable();
            var SurfaceFieldsDataHd = surfaceFieldData.AsEnumerable();

            // The header cells are looked up under the first child of the repeater's first
            // control, which is where the header template's controls sit; a missing cell is simply
            // left alone.
            var thEdit = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            var thDelete = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thDelete");
            if (thEdit != null)
                thEdit.InnerText = "Edit";
            if (thDelete != null)
                thDelete.InnerText = "Delete";

            // surItemId is filled once from the first row and then kept for every later row;
            // userId stays 0 when no user is in session and is written as createdBy on new items.
            int surItemId = 0, userId = 0;

            if (utils.verifySession("user"))
                userId = ((oUser)Session["user"]).recId;

            //Gets the monthly income totals if this is the caregiver income table for STUD-1
            DataTable calculateIncomeSalary = new DataTable();
            // When any condition fails, calculateIncomeSalary stays an empty table, so the
            // Rows.Count check in the Money case fails and the pre-interview fallback is used.
            if(handler.ReturnSetup().code == "STUD-1" && isChildSurface)
                if(SurfaceApp != null)
                    if(SurfaceApp.name.Contains("PrimaryCaregivers") && parentSurfaceItemId != 0)
                    {
                        // The procedure is keyed by the parent item id; its first row is later
                        // indexed by column name, using the text typed into the Type of Income
                        // field.
                        var parameters = new System.Collections.Generic.List<oDynamicParam>();
                        var parentItemIdParam = new oDynamicParam();
                        parentItemIdParam.paramDisplayName = "surfaceItemId";
                        parentItemIdParam.paramObject = parentSurfaceItemId;
                        parameters.Add(parentItemIdParam);
                        calculateIncomeSalary = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculateTotalMonthlyIncomePostInterview", parameters);
                    }

            #region Surface Actions

            // Starting from fresh objects lets the later recId comparisons run even when an action
            // is never found in the collection.
            oSurfaceAction surfaceDivideAction = new oSurfaceAction(); //store divide action
            oSurfaceAction surfaceLookupAction = new oSurfaceAction(); //store lookup action
            oSurfaceAction surfaceLookupFieldAction = new oSurfaceAction(); //store lookup field action
            oSurfaceAction surfaceSumAction = new oSurfaceAction(); //store sum action

            //Get the surface actions
            foreach (oSurfaceAction action in xData.GetTypedCollection("recId", typeof(oSurfaceAction), string.Empty))
            {
                // Within an action type, the action text tells the kinds apart; an action whose
                // text matches none of these names is ignored.
                if (action.actionType == (int)pNums.ActionType.Lookup_Action)
                {
                    if (action.action == "Divide")
                        surfaceDivideAction = action;
                    else if (action.action == "Lookup")
                        surfaceLookupAction = action;
                    else if (action.action == "Lookup Field")
                        surfaceLookupFieldAction = action;
                }
                else if(action.actionType == (int)pNums.ActionType.Action_Agregation)
                {
                    if (action.action == "Sum")
                        surfaceSumAction = action;
                }

                //If all actions are assigned
                if (surfaceDivideAction.recId > 0 && surfaceLookupAction.recId > 0 && surfaceLookupFieldAction.recId > 0 && surfaceSumAction.recId > 0)
                {
                    // The scan stops as soon as all four slots hold a positive recId; before that,
                    // a later action with the same name replaces an earlier one.
                    break;
                }
            }

            #endregion

            // Each repeater row is one surface item; its fields are gathered and saved as a batch
            // before the next row starts.
            foreach (RepeaterItem item in rptEdit.Items)
            {
                //Store values for salary pre and post interview
                string AmtTypeOfIncome = string.Empty;
                // These two locals are reset for every row, so values carry from one column to the
                // next only inside the same row.
                decimal AmtPreInterview = 0;

                //Get the parent item Id from the first row of a child surface
                if(item.ItemIndex == 0)
                    if (item.FindControl("hfParentSurfaceItemId") != null && isChildSurface)
                    {
                        // Only the first row's hidden field is read; an empty value leaves
                        // surItemId at 0, which makes every row of a child surface create a new
                        // item.
                        var hfParentSurfaceItemId = (HiddenField)item.FindControl("hfParentSurfaceItemId");
                        if (hfParentSurfaceItemId.Value != "")
                            surItemId = Convert.ToInt32(hfParentSurfaceItemId.Value);
                    }

                LinkButton lnkEdit = null;
                LinkButton lnkSaveRow = null;
                LinkButton lnkRemove = null;
                LinkButton lnkCancel = null;
                LinkButton lnkView = null;

                // FindControl returns null for a control the row template does not contain; only
                // the presence of lnkEdit decides below whether the row is saved at all.
                lnkEdit = (LinkButton)item.FindControl("lnkEdit");
                lnkSaveRow = (LinkButton)item.FindControl("lnkSaveRow");
                lnkRemove = (LinkButton)item.FindControl("lnkRemove");
                lnkCancel = (LinkButton)item.FindControl("lnkCancel");
                lnkView = (LinkButton)item.FindControl("lnkView");

                #region Get surface item

                //Get the surface item Id picked up from the surface data row
                var surData = new SurfaceItemHolder();

                #endregion

                // A row without an Edit link is skipped completely: nothing is saved, nothing is
                // toggled and the query table is not refreshed for it.
                if (lnkEdit != null)
                {
                    //If there is an existing Id grab the value from the control itself
                    surData.itemId = int.Parse(lnkEdit.CommandArgument);

                    //Create new surface item if this is a new record of a child surface (it will override existing value if there is any)
                    oSurfaceItem newItem;
                    // A new item is created for each row only while no parent item id was captured
                    // from the first row; the new id replaces the one from the Edit link.
                    if (surItemId == 0 && isChildSurface)
                    {
                        newItem = new oSurfaceItem();
                        newItem.createdBy = userId;
                        newItem.dateCreated = DateTime.Now;
                        newItem.isActive = true;
                        newItem.isDeleted = false;
                        newItem.isWizardCompleted = false;
                        newItem.lastTabCompleted = 0;
                        newItem.surfaceId = surfaceId;
                        // The value returned by SaveTyped is used as the new item's id, and every
                        // field record of this row is tied to it.
                        surData.itemId = xData.SaveTyped("recId", typeof(oSurfaceItem), newItem);
                    }

                    // The row goes back to display mode: Edit, Remove and View are shown, and Save
                    // and Cancel are hidden through the noShow CSS class.
                    if (lnkEdit != null)
                        lnkEdit.RemoveCssClass("noShow");
                    if (lnkSaveRow != null)
                        lnkSaveRow.AddCssClass("noShow");
                    if (lnkRemove != null)
                        lnkRemove.RemoveCssClass("noShow");
                    if (lnkCancel != null)
                        lnkCancel.AddCssClass("noShow");
                    if (lnkView != null)
                        lnkView.RemoveCssClass("noShow");


                    // arrValid collects records to insert and arrValid_HD collects records to
                    // update; the recId check at the end of each field decides which list a record
                    // joins.
                    ArrayList arrValid, arrValid_HD;

                    arrValid = new ArrayList();
                    arrValid_HD = new ArrayList();

                    //Get all editable fields form surface
                    foreach (DataRow row in SurfaceFieldsData.Where(grdFields => grdFields.Field<bool>("isGrid").Equals(true)
                        && grdFields.Field<bool>("isActive").Equals(true)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Header)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Page_Break)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Section_Break)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Label)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Attachment)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.HorizontalRule)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.ComboGrouping)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Image)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Time)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Password)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Rating)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.DateRange)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Address)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.pnCaseWorker)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.pnClient)
                        && !grdFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.ClientHistory)
                        || grdFields.Field<string>("surfaceFieldName").Equals("ParentSurfaceItemId")))
                    {
                        // The context carries the row's item holder and the field id; its
                        // predicates MatchesItemField and MatchesItemActionSource filter the
                        // preloaded tables by them.
                        var valid = new FieldContext2();
                        valid.item = surData;
                        // Required columns use int.Parse and throw on bad data; optional columns
                        // below use TryParse and fall back to 0 when empty.
                        int SurFieldTypeId = int.Parse(row["surfaceFieldTypeId"].ToString());
                        valid._recId = int.Parse(row["recId"].ToString());

                        int dateTypeId = 0;
                        // A date type of 0 means plain full-date parsing in the DateTime case;
                        // only YearOnly changes the handling.
                        int.TryParse(row["surfaceDateTypeId"].ToString(), out dateTypeId);

                        String controlId = row["surfaceFieldName"].ToString();
                        String fieldDisplay = row["surfaceFieldDisplay"].ToString();

                        int iActionType = 0;
                        int.TryParse(row["actionType"].ToString(), out iActionType);

                        int iActionId = 0;
                        // The action column holds the recId of an oSurfaceAction, which is
                        // compared to the four actions found above to choose the calculation.
                        int.TryParse(row["action"].ToString(), out iActionId);

                        valid._actionSource = 0;
                        int.TryParse(row["actionSource"].ToString(), out valid._actionSource);

                        String strActionValue = row["actionValue"].ToString();

                        // Only the stored-row branch below assigns recId, so a record built here
                        // or in the new-record branches reaches the insert-or-update check with
                        // the recId the constructor gave it.
                        var data = new oSurfaceFieldData();

                        //If a new child surface item was created, create its surface item data
                        if(surItemId == 0 && isChildSurface)
                        {
                            // A freshly created child item has no stored values, so a new record
                            // is built and tied to the new item id.
                            data = new oSurfaceFieldData();
                            data.surfaceId = surfaceId;
                            data.surfaceFieldID = valid._recId;
                            data.surfaceItemId = valid.item.itemId;
                        }
                        else //Otherwise, load the existing surface item data
                        {
                            // currentrow holds the stored values for this item and this field.
                            var currentrow = SurfaceFieldsDataHd.Where(valid.MatchesItemField);

                            // When there is no stored value and no real item id, the field is
                            // skipped; with no item to attach to, nothing can be saved.
                            if (currentrow.Count() == 0 && valid.item.itemId <= 0)
                            {
                                continue;
                            }
                            else
                            {
                                if (currentrow.Count() == 0)
                                {
                                    // The item exists but this field has never been stored, so a
                                    // new record is made and later inserted.
                                    data = new oSurfaceFieldData();
                                    data.surfaceId = surfaceId;
                                    data.surfaceFieldID = valid._recId;
                                    data.surfaceItemId = valid.item.itemId;
                                }
                                else
                                {
                                    // Each pass overwrites the same object, so when several stored
                                    // rows match, the values of the last one are kept.
                                    foreach (DataRow theRow in currentrow.ToList())
                                    {
                                        // Copying every stored typed value makes sure an update
                                        // does not blank the columns that the field-type switch
                                        // below leaves untouched.
                                        data.recId = int.Parse(theRow["recId"].ToString());
                                        data.surfaceFieldID = valid._recId;
                                        data.surfaceItemId = valid.item.itemId;
                                        data.surfaceId = surfaceId;

                                        var storedDateTime = DateTime.Now;

                                        // TryParse always assigns its out value, so an empty or
                                        // unparsable column gives DateTime.MinValue rather than
                                        // the DateTime.Now set above.
                                        DateTime.TryParse(theRow["surfaceFieldValueDate"].ToString(), out storedDateTime);
                                        data.surfaceFieldValueDate = storedDateTime;

                                        DateTime.TryParse(theRow["surfaceFieldValueTime"].ToString(), out storedDateTime);
                                        data.surfaceFieldValueTime = storedDateTime;

                                        data.surfaceFieldValueChar = theRow["surfaceFieldValueChar"].ToString();

                                        Decimal storedDecimal = default(Decimal);
                                        Decimal.TryParse(theRow["surfaceFieldValueDecimal"].ToString(), out storedDecimal);
                                        data.surfaceFieldValueDecimal = storedDecimal;

                                        int storedNum = default(int);
                                        int.TryParse(theRow["surfaceFieldValueNum"].ToString(), out storedNum);
                                        data.surfaceFieldValueNum = storedNum;

                                        int storedLookupId = 0;
                                        int.TryParse(theRow["surfaceFieldLookupID"].ToString(), out storedLookupId);
                                        data.surfaceFieldLookupID = storedLookupId;

                                        Boolean storedBool = false;

                                        Boolean.TryParse(theRow["surfaceFieldValueBool"].ToString(), out storedBool);
                                        data.surfaceFieldValueBool = storedBool;
                                    }
                                }
                            }
                        }

                        //Get the control as a generic control and store the value
                        var lbl = (Label)item.FindControl("lblToSort" + controlId);
                        // lblToSort and lbl prefixes find two display labels for the same field,
                        // and each case below writes the same text into both.
                        var lblNormal = (Label)item.FindControl("lbl" + controlId);

                        // Enum.ToObject accepts any integer, so a type id with no matching case
                        // falls through the switch; its record is still saved with the values
                        // loaded above.
                        pNums.FieldType fieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), SurFieldTypeId);

                        if (lblNormal != null)
                            lblNormal.RemoveCssClass("noShow");

                        switch (fieldType)
                        {
                            case pNums.FieldType.TextBox:
                                // TextBox fields hide the input and show the stored text in both
                                // labels.
                                var ctrTxt = (TextBox)item.FindControl(controlId);
                                if (ctrTxt != null)
                                {
                                    ctrTxt.AddCssClass("noShow");

                                    //Verify if it is a backward action and assign the value
                                    if (iActionType == (int)pNums.ActionType.Lookup_Action && iActionId == surfaceLookupFieldAction.recId)
                                    {
                                        // For the lookup field action, the textbox content is
                                        // ignored; the value comes from the first column of the
                                        // first row that the procedure returns for this field and
                                        // item, and no rows clears it.
                                        var oParam = new System.Collections.Generic.List<oDynamicParam>();

                                        oDynamicParam _param = new oDynamicParam();
                                        _param.paramDisplayName = "surfaceFieldId";
                                        _param.paramObject = valid._recId;
                                        oParam.Add(_param);

                                        _param = new oDynamicParam();
                                        _param.paramDisplayName = "surfaceItemId";
                                        _param.paramObject = valid.item.itemId;
                                        oParam.Add(_param);

                                        var dtLookupValue = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", oParam);
                                        if (dtLookupValue != null && dtLookupValue.Rows.Count > 0)
                                        {
                                            ctrTxt.Text = dtLookupValue.Rows[0][0].ToString();
                                            data.surfaceFieldValueChar = ctrTxt.Text;
                                        }
                                        else
                                        {
                                            ctrTxt.Text = "";
                                            data.surfaceFieldValueChar = "";
                                        }
                                    }
                                    else
                                    {
                                        // Ordinary text fields store exactly what was typed.
                                        data.surfaceFieldValueChar = ctrTxt.Text;

                                        //Stores the type of income
                                        if (handler.ReturnSetup().code == "STUD-1" && isChildSurface)
                                            if (SurfaceApp != null)
                                                if (SurfaceApp.name.Contains("PrimaryCaregivers") && parentSurfaceItemId != 0)
                                                {
                                                    // The typed income type is kept so that a later Post
                                                    // Interview money column in the same row can use it
                                                    // as a column name in the income totals table.
                                                    if(fieldDisplay == "Type of Income")
                                                        AmtTypeOfIncome = data.surfaceFieldValueChar;
                                                }
                                    }

                                    // Whatever was stored, whether typed or looked up, is echoed
                                    // into both labels so that display matches the saved value.
                                    lblNormal.Text = data.surfaceFieldValueChar;
                                    lbl.Text = data.surfaceFieldValueChar;
                                }
                                else
                                {
                                    //Jump Column
                                }
                                break;
                            case pNums.FieldType.Number:
                                // The ParentSurfaceItemId field saves the method argument rather
                                // than reading any control; with the default argument this stores
                                // 0.
                                if (controlId == "ParentSurfaceItemId")
                                    data.surfaceFieldValueNum = parentSurfaceItemId;
                                else
                                {
                                    var ctrNumer = (TextBox)item.FindControl(controlId);

                                    if (ctrNumer != null)
                                    {
                                        ctrNumer.AddCssClass("noShow");

                                        int enteredNumber = default(int);
                                        // Text that is not a whole number is saved as 0, and the
                                        // labels then show 0.
                                        int.TryParse(ctrNumer.Text, out enteredNumber);
                                        data.surfaceFieldValueNum = enteredNumber;

                                        lblNormal.Text = data.surfaceFieldValueNum.ToString();
                                        lbl.Text = data.surfaceFieldValueNum.ToString();
                                    }
                                    else
                                    {
                                        //Jump Column
                                    }
                                }
                                break;
                            case pNums.FieldType.Money:
                                // Money fields are saved as decimals and shown through
                                // utils.returnFormattedDecimal.
                                var ctrMoney = (TextBox)item.FindControl(controlId);

                                if (ctrMoney != null)
                                {
                                    //Calculates the post interview salary from the income totals
                                    if (handler.ReturnSetup().code == "STUD-1" && isChildSurface && SurfaceApp != null
                                        && SurfaceApp.name.Contains("PrimaryCaregivers") && parentSurfaceItemId != 0 && fieldDisplay.Contains("Post Interview"))
                                    {
                                        // Example: with income type Salary typed earlier and a
                                        // totals row whose Salary column holds 1500, 1500 is
                                        // saved; a missing column or an empty table falls back to
                                        // the pre-interview amount captured earlier in the row.
                                        if (AmtTypeOfIncome != string.Empty && calculateIncomeSalary.Rows.Count > 0 && calculateIncomeSalary.Columns[AmtTypeOfIncome] != null)
                                        {
                                            Decimal amount = default(Decimal);
                                            Decimal.TryParse(calculateIncomeSalary.Rows[0][AmtTypeOfIncome].ToString(), out amount);
                                            data.surfaceFieldValueDecimal = amount;
                                        }
                                        else
                                            data.surfaceFieldValueDecimal = AmtPreInterview;
                                    }
                                    else
                                    {
                                        // Outside the post-interview case the typed amount is
                                        // used; text that is not a decimal saves 0.
                                        Decimal amount = default(Decimal);
                                        Decimal.TryParse(ctrMoney.Text, out amount);

                                        data.surfaceFieldValueDecimal = amount;
                                    }

                                    // The pre-interview amount is recorded only after the saved
                                    // value is set, so a later Post Interview column in the same
                                    // row can fall back to it.
                                    ctrMoney.AddCssClass("noShow");

                                    lblNormal.Text = utils.returnFormattedDecimal(Convert.ToString(data.surfaceFieldValueDecimal), false);
                                    lbl.Text = utils.returnFormattedDecimal(Convert.ToString(data.surfaceFieldValueDecimal), false);

                                    //Stores salary pre interview
                                    if (handler.ReturnSetup().code == "STUD-1" && isChildSurface)
                                        if(SurfaceApp != null)
                                            if (SurfaceApp.name.Contains("PrimaryCaregivers") && parentSurfaceItemId != 0)
                                                if(fieldDisplay.Contains("Pre-Interview"))
                                                    AmtPreInterview = data.surfaceFieldValueDecimal;
                                }
                                else
                                {
                                    //Jump Column
                                }
                                break;
                            case pNums.FieldType.Dropdown:
                                // A dropdown stores only the selected lookup id and shows the
                                // selected item's text.
                                var ctrDrop = (DropDownList)item.FindControl(controlId);
                                if (ctrDrop != null)
                                {
                                    ctrDrop.AddCssClass("noShow");
                                    int selectedLookupId = default(int);
                                    Int32.TryParse(ctrDrop.SelectedValue, out selectedLookupId);
                                    // A selection of 0 or a non-number clears the lookup id.
                                    if (selectedLookupId > 0)
                                        data.surfaceFieldLookupID = selectedLookupId;
                                    else
                                        data.surfaceFieldLookupID = 0;

                                    // The label shows the selected item's text, while the stored
                                    // value is its id.
                                    lblNormal.Text = ctrDrop.SelectedItem.Text;
                                    lbl.Text = ctrDrop.SelectedItem.Text;
                                }
                                else
                                {
                                    //Jump Column
                                }
                                break;
                            case pNums.FieldType.ListBox:
                                // A list box stores the values of the selected items in a
                                // comma-separated string and shows their texts joined by
                                // semicolons.
                                var ctrListBox = (ListBox)item.FindControl(controlId);

                                if (ctrListBox != null)
                                {
                                    var lookupFieldTxt = string.Empty;
                                    var lookupFieldValue = string.Empty;

                                    // Example: selected items with value 3 and text Red and value
                                    // 5 and text Blue store 3,5 and display Red; Blue; with no
                                    // selection both strings stay empty.
                                    foreach (ListItem li in ctrListBox.Items)
                                        if (li.Selected)
                                            if (lookupFieldTxt == string.Empty)
                                            {
                                                lookupFieldTxt = li.Value.ToString();
                                                lookupFieldValue = li.Text.ToString();
                                            }
                                            else
                                            {
                                                lookupFieldTxt += "," + li.Value;
                                                lookupFieldValue += "; " + li.Text.ToString();
                                            }

                                    // The list box is hidden through Visible rather than the
                                    // noShow class, so it is not rendered in the response at all.
                                    ctrListBox.Visible = false;
                                    data.surfaceFieldValueChar = lookupFieldTxt;

                                    lblNormal.Text = lookupFieldValue;
                                    lbl.Text = lookupFieldValue;
                                }
                                else
                                {
                                    //Jump Column
                                }
                                break;
                            case pNums.FieldType.DateTime:
                                var ctrDate = (TextBox)item.FindControl(controlId);

                                if (ctrDate != null)
                                {
                                    ctrDate.AddCssClass("noShow");

                                    // Empty date text leaves surfaceFieldValueDate as it was
                                    // loaded or constructed and leaves the labels unchanged.
                                    if (ctrDate.Text != string.Empty)
                                    {
                                        // A year-only entry gets /01/01 appended, so it is saved
                                        // as the first of January of that year.
                                        if (dateTypeId == (int)pNums.DateType.YearOnly)
                                            data.surfaceFieldValueDate = utils.formatStringToDate(ctrDate.Text + "/01/01");
                                        else
                                            data.surfaceFieldValueDate = utils.formatStringToDate(ctrDate.Text);

                                        // Dates are shown as day, month and year, whatever format
                                        // they were typed in.
                                        lblNormal.Text = data.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        lbl.Text = data.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                    }
                                    else
                                    {
                                        //Dont set this date, make it empty
                                    }
                                }
                                break;
                            case pNums.FieldType.CheckBoxList:
                                // A missing checkbox control is skipped.
                                if (item.FindControl(controlId) == null)
                                    break;
                                // The runtime type name tells a server CheckBox from an
                                // HtmlInputCheckBox; each has a display twin found with the lblchk
                                // prefix, and nothing is saved unless both are present.
                                if (item.FindControl(controlId).GetType().Name == "CheckBox")
                                {
                                    var ctrChBoList = (CheckBox)item.FindControl(controlId);
                                    var lblChk = (CheckBox)item.FindControl("lblchk" + controlId);
                                    if (ctrChBoList != null)
                                        if (lblChk != null)
                                        {
                                            ctrChBoList.AddCssClass("noShow");
                                            lblChk.RemoveCssClass("noShow");
                                            data.surfaceFieldValueBool = ctrChBoList.Checked;
                                            lblChk.Checked = ctrChBoList.Checked;
                                            // The sort label gets Yes or No, while the twin
                                            // checkbox shows the ticked state.
                                            if (data.surfaceFieldValueBool == true)
                                                lbl.Text = "Yes";
                                            else
                                                lbl.Text = "No";
                                        }
                                }
                                else if (item.FindControl(controlId).GetType().Name == "HtmlInputCheckBox")
                                {
                                    var ctrChBoList = (HtmlInputCheckBox)item.FindControl(controlId);
                                    var lblChk = (HtmlInputCheckBox)item.FindControl("lblchk" + controlId);

                                    if (ctrChBoList != null)
                                        if (lblChk != null)
                                        {
                                            // For the HTML checkbox the class attribute is set to
                                            // noShow directly, and the display twin has its class
                                            // attribute removed to make it visible.
                                            ctrChBoList.Attributes.Add("class", "noShow");
                                            lblChk.Attributes.Remove("class");
                                            data.surfaceFieldValueBool = ctrChBoList.Checked;
                                            lblChk.Checked = ctrChBoList.Checked;
                                            if (data.surfaceFieldValueBool == true)
                                                lbl.Text = "Yes";
                                            else
                                                lbl.Text = "No";
                                        }
                                }
                                break;
                            case pNums.FieldType.HiddenField:
                                // Hidden fields are rendered as TextBox controls and are handled
                                // like plain text.
                                var hiddenField = (TextBox)item.FindControl(controlId);
                                if (hiddenField != null)
                                {
                                    hiddenField.AddCssClass("noShow");
                                    data.surfaceFieldValueChar = hiddenField.Text;
                                    lblNormal.Text = data.surfaceFieldValueChar;
                                    lbl.Text = data.surfaceFieldValueChar;
                                }
                                else
                                {
                                    //Jump Column
                                }
                                break;
                            case pNums.FieldType.Calculation:
                                // A calculation's text value is cleared first, so any branch below
                                // that computes nothing saves an empty string.
                                data.surfaceFieldValueChar = string.Empty;

                                var ctrCalc = (TextBox)item.FindControl(controlId);
                                // This if has no braces and governs the whole if/else chain that
                                // follows, so a missing control skips every calculation and leaves
                                // the cleared value.
                                if (ctrCalc != null)

                                    //If Action from Surface is a lookup and is a backward lookup
                                    if (iActionType == (int)pNums.ActionType.Lookup_Action && iActionId == surfaceDivideAction.recId)
                                    {
                                        // The divide action reads the dividend from the field
                                        // named by actionSource and the divisor from the field
                                        // whose id is stored in actionValue, both from this row's
                                        // inputs.
                                        var helpValidDivide = new LookupCalculationContext();
                                        helpValidDivide.itemFilter = valid;

                                        decimal? dividend = null;
                                        decimal? divisor = null;
                                        bool isMoney = false;

                                        helpValidDivide.src2FieldId = 0;
                                        // actionValue holds the divisor field id; text that is not
                                        // a number leaves 0.
                                        int.TryParse(strActionValue, out helpValidDivide.src2FieldId);

                                        decimal dResult = 0;

                                        // For each candidate field, the id is compared first to
                                        // the dividend source and then to the divisor source, and
                                        // the row's typed text is parsed into the matching one.
                                        foreach (DataRow theRow in SurfaceFieldsData.Where(helpValidDivide.MatchesSecondarySource).ToList())
                                        {
                                            int src1Id = int.Parse(theRow["recId"].ToString());
                                            int controlType = int.Parse(theRow["surfaceFieldTypeId"].ToString());
                                            string controlName = theRow["surfaceFieldName"].ToString();

                                            if (src1Id == helpValidDivide.itemFilter._actionSource)
                                            {
                                                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), controlType))
                                                {
                                                    case pNums.FieldType.TextBox:
                                                        var dividendText = (TextBox)item.FindControl(controlName);

                                                        // Text that does not parse leaves the dividend null,
                                                        // which makes the result empty further down.
                                                        if (dividendText != null && decimal.TryParse(dividendText.Text, out dResult))
                                                            dividend = dResult;
                                                        else
                                                        { }
                                                        break;
                                                    case pNums.FieldType.Number:
                                                    case pNums.FieldType.Money:
                                                        var dividendNumText = (TextBox)item.FindControl(controlName);

                                                        if (dividendNumText != null && decimal.TryParse(dividendNumText.Text, out dResult))
                                                            dividend = dResult;
                                                        break;
                                                }

                                                // The result is formatted as money only when the
                                                // dividend field is a Money field.
                                                if (controlType == (int)pNums.FieldType.Money)
                                                    isMoney = true;
                                            }
                                            else if (src1Id == helpValidDivide.src2FieldId)
                                            {
                                                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), controlType))
                                                {
                                                    case pNums.FieldType.TextBox:

                                                        var divisorText = (TextBox)item.FindControl(controlName);
                                                        // The divisor is read the same way as the dividend,
                                                        // but the divisor's field type has no effect on
                                                        // formatting.
                                                        if (divisorText != null && decimal.TryParse(divisorText.Text, out dResult))
                                                            divisor = dResult;
                                                        break;
                                                    case pNums.FieldType.Number:
                                                    case pNums.FieldType.Money:
                                                        var divisorNumText = (TextBox)item.FindControl(controlName);
                                                        if (divisorNumText != null && decimal.TryParse(divisorNumText.Text, out dResult))
                                                            divisor = dResult;
                                                        break;
                                                }
                                            }
                                        }

                                        // Example: dividend 100 and divisor 8 give 12.5, shown
                                        // formatted for money or, for numbers, rounded by
                                        // decimal.Round with banker's rounding to 12; a divisor of
                                        // 0 or a missing operand saves an empty string.
                                        if (dividend.HasValue && divisor.HasValue && divisor != default(decimal))
                                        {
                                            if (isMoney)
                                                data.surfaceFieldValueChar = utils.returnFormattedDecimal((dividend / divisor).ToString(), false);
                                            else
                                                data.surfaceFieldValueChar = (decimal.Round(dividend.Value / divisor.Value, 0)).ToString();
                                        }
                                        else
                                            data.surfaceFieldValueChar = string.Empty;
                                        //FINISH Backward Action
                                    }
                                    else if (iActionType == (int)pNums.ActionType.Lookup_Action && iActionId == surfaceLookupAction.recId)
                                    {
                                        // The lookup action takes the number typed in the action
                                        // source field and passes it to CalculateLookup together
                                        // with this field's definition row.
                                        decimal dResult = 0;

                                        Boolean hasResult = false;

                                        //Take the value of the action source field
                                        foreach (DataRow theRow in SurfaceFieldsData.Where(valid.MatchesItemActionSource).ToList())
                                        {
                                            // Both paths end in break, so only the first matching
                                            // source field is examined.
                                            String controlName = theRow["surfaceFieldName"].ToString();
                                            var txt = (TextBox)item.FindControl(controlName);

                                            if (txt == null)
                                                break;
                                            else
                                                hasResult = decimal.TryParse(txt.Text, out dResult);
                                            break;
                                        }
                                        // When the source text is not a number, the cleared empty
                                        // value is saved.
                                        if(hasResult)
                                            data.surfaceFieldValueChar = CalculateLookup(row, dResult);
                                        //FINISH Backward Action
                                    }
                                    else if (iActionType == (int)pNums.ActionType.Action_Agregation && iActionId == surfaceSumAction.recId)
                                    {
                                        // For the sum action, actionValue names the surface to
                                        // aggregate; the total for the action source field and
                                        // this item is stored as a decimal.
                                        var aggregationSurfaceId = 0;

                                        if(int.TryParse(strActionValue, out aggregationSurfaceId))
                                            data.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(aggregationSurfaceId, valid._actionSource, valid.item.itemId);

                                        //FINISH Sum Action
                                    }
                                    else
                                    {
                                        // With no recognised action, a numeric text goes to the
                                        // decimal column and anything else goes to the text
                                        // column.
                                        var calculatedValue = new decimal();

                                        if (decimal.TryParse(ctrCalc.Text, out calculatedValue))
                                            data.surfaceFieldValueDecimal = calculatedValue;
                                        else
                                            data.surfaceFieldValueChar = ctrCalc.Text;

                                        // For colour management the raw calculation text is put in
                                        // session; each such field overwrites it, so the last one
                                        // processed in the grid remains.
                                        if (iActionType == (int)pNums.ActionType.Color_Management)
                                            Session["surfaceCodeUsed"] = ctrCalc.Text;
                                    }
                                break;
                            case pNums.FieldType.RadioButton:
                                // A radio field is rendered as a dropdown inside a div, with an
                                // optional reason textbox; the whole div is hidden after saving.
                                var tableForRadio = (HtmlGenericControl)item.FindControl("div" + controlId);
                                var ctrRadio = (DropDownList)item.FindControl(controlId);
                                var txtReason = (TextBox)item.FindControl("reason" + controlId);

                                if (ctrRadio != null && tableForRadio != null)
                                {
                                    tableForRadio.Attributes.Add("class", "noShow");
                                    int selectedLookupId = default(int);
                                    Int32.TryParse(ctrRadio.SelectedValue, out selectedLookupId);
                                    if (selectedLookupId > 0)
                                        data.surfaceFieldLookupID = selectedLookupId;
                                    else
                                        data.surfaceFieldLookupID = 0;

                                    // When the reason box is enabled, its text is saved raw and
                                    // shown HTML-encoded; otherwise the selected option's text is
                                    // shown and the text value is cleared.
                                    if (txtReason != null && txtReason.Enabled)
                                    {
                                        lblNormal.Text = Server.HtmlEncode(txtReason.Text);
                                        lbl.Text = Server.HtmlEncode(txtReason.Text);

                                        data.surfaceFieldValueChar = txtReason.Text;
                                    }
                                    else
                                    {
                                        lblNormal.Text = ctrRadio.SelectedItem.Text;
                                        lbl.Text = ctrRadio.SelectedItem.Text;

                                        data.surfaceFieldValueChar = string.Empty;
                                    }
                                }
                                else
                                {
                                    //Jump Column
                                }
                                break;
                            // These types are excluded by the field filter, so they are reached
                            // only through a field named ParentSurfaceItemId, and even then
                            // nothing is read.
                            case pNums.FieldType.Attachment:
                                break;
                            case pNums.FieldType.Password:
                                break;
                            case pNums.FieldType.Label:
                                break;
                            case pNums.FieldType.pnClient:
                                break;
                        }


                        // Records that got a recId from stored data are updated; all others are
                        // inserted.
                        if (data.recId == 0)
                            arrValid.Add(data);
                        else
                            arrValid_HD.Add(data);
                    }
                    // Both batches are written once per row, after every field has been processed.
                    if (arrValid.Count > 0)
                        xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), arrValid);
                    if (arrValid_HD.Count > 0)
                        xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), arrValid_HD);

                    // The item is refreshed in the query table even when both lists were empty.
                    xData.SaveSurfaceItemToQueryTable(surfaceId, surData.itemId);
                }
            }
        }
        catch (Exception ex)
        {
            // log this exception
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false keeps Redirect from ending the response with an exception, so the
            // method returns normally after logging.
            Response.Redirect("/error", false);
        }
    }

    #endregion
}
