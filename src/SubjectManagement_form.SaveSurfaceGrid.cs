/*
 * Writes the edited rows of a repeater-backed grid of surface fields back to field-data records,
 * then switches each row from edit mode to display mode. It looks up the Divide, Lookup, Lookup
 * Field and Sum action definitions once. Then, for each repeater row that has an edit link, it
 * builds one field-data object per qualifying field definition, either from the stored record or
 * from scratch, and fills it from the row's input control or from a calculated action. New objects
 * are inserted and existing ones updated in one batch per row, and the row is then sent to the
 * query table. Under the "STUD-1" setup with a PrimaryCaregivers child surface, values are carried
 * between fields of the same row, so the processing order of fields by "sequence" matters. Any
 * exception is logged and the response is redirected to the error page.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections;
using System.Collections.Generic;


using framework_business;
using framework_library;

public partial class controls_surface_custom_SubjectManagement_form : ISurfaceBase
{
    /// <summary>
    /// rptEdit must have its header item at Controls[0], with the header cells inside its first
    /// child control. surfaceId selects both the field definitions and the stored data.
    /// isChildSurface and parentSurfaceItemId control whether new surface items are created and
    /// whether the PrimaryCaregivers income handling applies.
    /// </summary>
    private void SaveSurfaceGrid(Repeater rptEdit, int surfaceId, bool isChildSurface = false, int parentSurfaceItemId = 0)
    {
        try
        {
            // Definitions are ordered by "sequence". A later Decimal field in a row can read the
            // income type or pre-interview value captured from an earlier field in the same row,
            // so this order decides whether those values exist yet.
            DataTable dtFields = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence");
            // All stored field data for the surface is read once, before any row is processed.
            // Records inserted during this call are therefore not visible to the row lookups
            // further down.
            DataTable dtFieldsData = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId", surfaceId.ToString(), "");

            // These are deferred LINQ views over the two tables. The Where queries below re-scan
            // them for every row and field.
            EnumerableRowCollection<DataRow> dataRows = dtFields.AsEnumerable();
            EnumerableRowCollection<DataRow> dataRowsFieldData = dtFieldsData.AsEnumerable();

            // If the repeater has no child controls, the indexing here throws. The catch block at
            // the end then handles that exception.
            HtmlTableCell thEdit = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell thDelete = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thDelete");
            if (thEdit != null)
                thEdit.InnerText = "Edit";
            if (thDelete != null)
                thDelete.InnerText = "Delete";

            // Shared by all rows. It is set only from the first row's hidden parent id on a child
            // surface. While it stays 0 on a child surface, every row with an edit link gets a new
            // surface item.
            int _itemId = 0;
            // Stays 0 when there is no "user" session, and 0 is then stored as the creator of any
            // new surface item.
            int _userId = 0;
            if (utils.verifySession("user"))
                _userId = ((oUser)Session["user"]).recId;

            // Stays an empty table unless the STUD-1 PrimaryCaregivers condition below holds. The
            // Post Interview branch checks for rows before it reads this table.
            DataTable dt = new DataTable();
            // The same setup, surface name and parent-id test is repeated in the TextBox and
            // Decimal cases below. A change here must be matched there.
            if (handler.ReturnSetup().code == "STUD-1" && isChildSurface && SurfaceApp != null
                && SurfaceApp.name.Contains("PrimaryCaregivers") && parentSurfaceItemId != 0)
            {

                // The procedure receives the parent item id under the parameter name
                // "surfaceItemId".
                List<framework_library.oDynamicParam> oPs = new List<framework_library.oDynamicParam>();
                framework_library.oDynamicParam oP = new framework_library.oDynamicParam();
                oP.paramDisplayName = "surfaceItemId";
                oP.paramObject = parentSurfaceItemId;
                oPs.Add(oP);

                // The first row of this result is read later by column name. Each column name is
                // matched against a row's "Type of Income" text to find that row's post-interview
                // income.
                dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculateTotalMonthlyIncomePostInterview", oPs);

            }

            oSurfaceAction oAction_Divide = new oSurfaceAction();
            oSurfaceAction oAction_Lookup = new oSurfaceAction();
            oSurfaceAction oAction_LookupField = new oSurfaceAction();
            oSurfaceAction oAction_Sum = new oSurfaceAction();
            // Finds the Divide, Lookup, Lookup Field and Sum action definitions. The early exit
            // waits for all four. An action that is never found keeps recId 0, which then matches fields
            // whose action parsed to 0.
            foreach (oSurfaceAction item in xData.GetTypedCollection("recId", typeof(oSurfaceAction)))
            {

                // Only Calculation and Aggregation actions are considered. Other action types are
                // ignored.
                if (item.actionType == (int)pNums.ActionType.Calculation)
                {//Mathematical operation
                    if (item.action == "Divide")
                        oAction_Divide = item;
                    else if (item.action == "Lookup")
                        oAction_Lookup = item;
                    else if (item.action == "Lookup Field")
                        oAction_LookupField = item;
                }
                else if (item.actionType == (int)pNums.ActionType.Aggregation)
                {//Aggregation
                    if (item.action == "Sum")
                        oAction_Sum = item;
                }

                // Stop scanning once the four required actions are found. When several actions
                // share a name, the last one seen before the exit wins.
                if (oAction_Divide.recId > 0 && oAction_Lookup.recId > 0 && oAction_LookupField.recId > 0 && oAction_Sum.recId > 0)
                {
                    break;
                }
            }


            // Rows without an edit link are skipped entirely, so nothing is saved for them.
            foreach (RepeaterItem reptItem in rptEdit.Items)
            {
                // Per-row state, reset for each row. rowItemId becomes the edit link's argument or
                // a newly created item id.
                int rowItemId = 0;
                // Set by a "Type of Income" TextBox field and read by a later "Post Interview"
                // Decimal field in the same row.
                string rptItemTypeOfIncome = string.Empty;
                // Set by a "Pre-Interview" Decimal field. A later "Post Interview" field falls
                // back to it when no income-type column matches. It stays 0 if no such field
                // precedes.
                Decimal rptItemPreIncome = 0;
                // Only the first row's hidden field is read, and only on child surfaces. The value
                // then applies to every following row.
                if (reptItem.ItemIndex == 0 && reptItem.FindControl("hfParentSurfaceItemId") != null && isChildSurface)
                {
                    HiddenField hfParentSurfaceItemId = (HiddenField)reptItem.FindControl("hfParentSurfaceItemId");
                    // An empty value leaves _itemId at 0. A non-numeric value makes
                    // Convert.ToInt32 throw, which ends the whole save in the catch block.
                    if (hfParentSurfaceItemId.Value != "")
                        _itemId = Convert.ToInt32(hfParentSurfaceItemId.Value);
                }

                LinkButton _lnkEdit = null;
                LinkButton _lnkSaveRow = null;
                LinkButton _lnkRemove = null;
                LinkButton _lnkCancel = null;
                LinkButton _lnkView = null;
                
                // FindControl returns null for a missing control, and casting null succeeds. Each
                // button is therefore null-checked before use.
                _lnkEdit = (LinkButton)reptItem.FindControl("lnkEdit");
                _lnkSaveRow = (LinkButton)reptItem.FindControl("lnkSaveRow");
                _lnkRemove = (LinkButton)reptItem.FindControl("lnkRemove");
                _lnkCancel = (LinkButton)reptItem.FindControl("lnkCancel");
                _lnkView = (LinkButton)reptItem.FindControl("lnkView");

                if (_lnkEdit != null)
                {
                    // The edit link's CommandArgument must be an integer item id, otherwise
                    // int.Parse throws. A value of 0 or less marks a row with no stored item.
                    rowItemId = int.Parse(_lnkEdit.CommandArgument);

                    // On a child surface without a parent item id, a new active, non-deleted
                    // surface item is saved for this row. Its returned id replaces rowItemId. With
                    // three rows, three items are created.
                    if (_itemId == 0 && isChildSurface)
                    {
                        oSurfaceItem oSurfaceItem = new oSurfaceItem();
                        oSurfaceItem.createdBy = _userId;
                        oSurfaceItem.dateCreated = DateTime.Now;
                        oSurfaceItem.isActive = true;
                        oSurfaceItem.isDeleted = false;
                        oSurfaceItem.isWizardCompleted = false;
                        oSurfaceItem.lastTabCompleted = 0;
                        oSurfaceItem.surfaceId = surfaceId;
                        rowItemId = xData.SaveTyped("recId", typeof(oSurfaceItem), oSurfaceItem);
                    }

                    // Puts the row into display mode: Edit, Remove and View are shown; Save and
                    // Cancel are hidden with the "noShow" class.
                    if (_lnkEdit != null)
                        _lnkEdit.RemoveCssClass("noShow");
                    if (_lnkSaveRow != null)
                        _lnkSaveRow.AddCssClass("noShow");
                    if (_lnkRemove != null)
                        _lnkRemove.RemoveCssClass("noShow");
                    if (_lnkCancel != null)
                        _lnkCancel.AddCssClass("noShow");
                    if (_lnkView != null)
                        _lnkView.RemoveCssClass("noShow");

                    // Objects with recId 0 go to the insert list. Objects with a recId loaded from
                    // a stored record go to the update list.
                    ArrayList toSaveFieldData = new ArrayList();
                    ArrayList toUpdateFieldData = new ArrayList();
                    // Because && binds tighter than ||, the whole chain of tests applies only to
                    // the first alternative. A field named "ParentSurfaceItemId" is therefore
                    // included even if it is not a grid field, is inactive or has an excluded type
                    // id.
                    foreach (DataRow grdFields in dataRows.Where(grdFields => grdFields.Field<bool>("isGrid").Equals(true)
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
                                                    && !grdFields.Field<int>("surfaceFieldTypeId").Equals(27)
                                                    || grdFields.Field<string>("surfaceFieldName").Equals("ParentSurfaceItemId")))
                    {
                       
                        // Type id and recId must be numeric, or int.Parse throws and the save
                        // stops.
                        int surfaceFieldTypeId = int.Parse(grdFields["surfaceFieldTypeId"].ToString());
                        int surfaceFieldId = int.Parse(grdFields["recId"].ToString());
                        int surfaceDateTypeId = 0;
                        // Blank or non-numeric values leave these optional settings at 0. An
                        // action id of 0 can still equal the recId of an action definition that
                        // was never found.
                        int.TryParse(grdFields["surfaceDateTypeId"].ToString(), out surfaceDateTypeId);
                        string surfaceFieldName = grdFields["surfaceFieldName"].ToString();
                        string surfaceFieldDisplay = grdFields["surfaceFieldDisplay"].ToString();
                        int actionType = 0;
                        int.TryParse(grdFields["actionType"].ToString(), out actionType);
                        int action = 0;
                        int.TryParse(grdFields["action"].ToString(), out action);
                        int actionSource = 0;
                        int.TryParse(grdFields["actionSource"].ToString(), out actionSource);
                        // The "actionValue" column holds the second source field id for Divide and
                        // the child surface to sum over for Sum.
                        string actionValue = grdFields["actionValue"].ToString();

                        oSurfaceFieldData oSurfaceFieldData = new oSurfaceFieldData();
                        // New item on a child surface: there is no stored data to look up, so a
                        // fresh object bound to the new item is used.
                        if (_itemId == 0 && isChildSurface)
                        {
                            oSurfaceFieldData = new oSurfaceFieldData();
                            oSurfaceFieldData.surfaceId = surfaceId;
                            oSurfaceFieldData.surfaceFieldID = surfaceFieldId;
                            oSurfaceFieldData.surfaceItemId = rowItemId;
                        }
                        else
                        {

                            // Matches the stored record for this field and this row's item.
                            EnumerableRowCollection<DataRow> dataRowSelectedSurface = dataRowsFieldData.Where(whereclause => whereclause.Field<Int32>("surfaceFieldId") == surfaceFieldId
                                                                                        && whereclause.Field<Int32>("surfaceItemId") == rowItemId);

                            // With no stored record and no valid item id, the field is skipped and
                            // nothing is written for it.
                            if (dataRowSelectedSurface.Count() == 0 && rowItemId <= 0)
                            {
                                continue;
                            }

                            // The item exists but this field has no record yet, so a new one is
                            // inserted for it.
                            if (dataRowSelectedSurface.Count() == 0)
                            {
                                //create new surfaceFieldData row
                                oSurfaceFieldData = new oSurfaceFieldData();
                                oSurfaceFieldData.surfaceId = surfaceId;
                                oSurfaceFieldData.surfaceFieldID = surfaceFieldId;
                                oSurfaceFieldData.surfaceItemId = rowItemId;
                            }
                            else
                            {
                                // Copies every stored value into the object, so the later update
                                // keeps the columns this field's case does not overwrite. If
                                // several records match, each pass overwrites the object, so the
                                // last match supplies recId and values.
                                foreach (DataRow fieldDataRow in dataRowSelectedSurface.ToList())
                                {
                                    oSurfaceFieldData.recId = int.Parse(fieldDataRow["recId"].ToString());
                                    oSurfaceFieldData.surfaceFieldID = surfaceFieldId;
                                    oSurfaceFieldData.surfaceItemId = rowItemId;
                                    oSurfaceFieldData.surfaceId = surfaceId;
                                    DateTime surfaceFieldValueDate;
                                    // A value that fails to parse, including an empty one, becomes
                                    // DateTime.MinValue.
                                    DateTime.TryParse(fieldDataRow["surfaceFieldValueDate"].ToString(), out surfaceFieldValueDate);
                                    oSurfaceFieldData.surfaceFieldValueDate = surfaceFieldValueDate;
                                    DateTime surfaceFieldValueTime;
                                    DateTime.TryParse(fieldDataRow["surfaceFieldValueTime"].ToString(), out surfaceFieldValueTime);
                                    oSurfaceFieldData.surfaceFieldValueTime = surfaceFieldValueTime;
                                    oSurfaceFieldData.surfaceFieldValueChar = fieldDataRow["surfaceFieldValueChar"].ToString();
                                    Decimal surfaceFieldValueDecimal = 0;
                                    Decimal.TryParse(fieldDataRow["surfaceFieldValueDecimal"].ToString(), out surfaceFieldValueDecimal);
                                    oSurfaceFieldData.surfaceFieldValueDecimal = surfaceFieldValueDecimal;
                                    int surfaceFieldValueNum = 0;
                                    int.TryParse(fieldDataRow["surfaceFieldValueNum"].ToString(), out surfaceFieldValueNum);
                                    oSurfaceFieldData.surfaceFieldValueNum = surfaceFieldValueNum;
                                    int surfaceFieldLookupID = 0;
                                    int.TryParse(fieldDataRow["surfaceFieldLookupID"].ToString(), out surfaceFieldLookupID);
                                    oSurfaceFieldData.surfaceFieldLookupID = surfaceFieldLookupID;
                                    bool surfaceFieldValueBool = false;
                                    bool.TryParse(fieldDataRow["surfaceFieldValueBool"].ToString(), out surfaceFieldValueBool);
                                    oSurfaceFieldData.surfaceFieldValueBool = surfaceFieldValueBool;
                                }
                            }
                        }

                        // Display labels are found by the "lblToSort" and "lbl" prefixes plus the
                        // field name. Most cases below set both labels once the input control is
                        // found, so those labels must exist in the row.
                        Label _lblToSort = (Label)reptItem.FindControl("lblToSort" + surfaceFieldName);
                        Label _lbl = (Label)reptItem.FindControl("lbl" + surfaceFieldName);

                        // Enum.ToObject does not check the id. An id with no matching case leaves
                        // the object as loaded or created, and it is still queued for saving.
                        pNums.FieldType fieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceFieldTypeId);
                        if (_lbl != null) _lbl.RemoveCssClass("noShow");

                        switch (fieldType)
                        {
                            // Each input case hides its control and copies the control's value
                            // into the matching typed column of the object.
                            case pNums.FieldType.TextBox:
                                TextBox txt = (TextBox)reptItem.FindControl(surfaceFieldName);
                                if (txt != null)
                                {
                                    txt.AddCssClass("noShow");

                                    //If from surfaceAction, get the lookup value
                                    if (actionType == (int)pNums.ActionType.Calculation && action == oAction_LookupField.recId)
                                    {
                                        //Get the lookup value from the surface items.
                                        List<framework_library.oDynamicParam> oPL = new List<framework_library.oDynamicParam>();
                                        oDynamicParam oP = new oDynamicParam();
                                        oP.paramDisplayName = "surfaceFieldId";
                                        oP.paramObject = surfaceFieldId;
                                        oPL.Add(oP);

                                        oP = new oDynamicParam();
                                        oP.paramDisplayName = "surfaceItemId";
                                        oP.paramObject = rowItemId;
                                        oPL.Add(oP);

                                        // Only the first column of the first row is used. A null
                                        // or empty result clears the value.
                                        DataTable dtLookupField = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", oPL);
                                        if (dtLookupField != null && dtLookupField.Rows.Count > 0)
                                        {
                                            txt.Text = dtLookupField.Rows[0][0].ToString();
                                            oSurfaceFieldData.surfaceFieldValueChar = txt.Text;
                                        }
                                        else
                                        {
                                            txt.Text = "";
                                            oSurfaceFieldData.surfaceFieldValueChar = "";
                                        }
                                    }
                                    else
                                    {
                                        // Plain text is stored as typed. In the STUD-1
                                        // PrimaryCaregivers case, the "Type of Income" field's
                                        // text is also kept for the Post Interview field later in
                                        // this row.
                                        oSurfaceFieldData.surfaceFieldValueChar = txt.Text;
                                        if (handler.ReturnSetup().code == "STUD-1" && isChildSurface && SurfaceApp != null
                                        && SurfaceApp.name.Contains("PrimaryCaregivers") && parentSurfaceItemId != 0 && surfaceFieldDisplay == "Type of Income")
                                            rptItemTypeOfIncome = oSurfaceFieldData.surfaceFieldValueChar;
                                    }

                                    // The labels are set without HTML encoding, unlike the
                                    // Telephone case.
                                    _lbl.Text = oSurfaceFieldData.surfaceFieldValueChar;
                                    _lblToSort.Text = oSurfaceFieldData.surfaceFieldValueChar;
                                }
                                break;
                            case pNums.FieldType.Integer:
                                // The parent-link field always stores the parentSurfaceItemId
                                // argument, whatever the row shows, and no labels are updated for
                                // it.
                                if (surfaceFieldName == "ParentSurfaceItemId")
                                    oSurfaceFieldData.surfaceFieldValueNum = parentSurfaceItemId;
                                else
                                {
                                    TextBox txtInt = (TextBox)reptItem.FindControl(surfaceFieldName);
                                    if (txtInt != null)
                                    {
                                        txtInt.AddCssClass("noShow");
                                        int newValue = 0;
                                        // Blank or non-numeric input stores 0.
                                        int.TryParse(txtInt.Text, out newValue);
                                        oSurfaceFieldData.surfaceFieldValueNum = newValue;
                                        _lbl.Text = oSurfaceFieldData.surfaceFieldValueNum.ToString();
                                        _lblToSort.Text = oSurfaceFieldData.surfaceFieldValueNum.ToString();
                                    }
                                }
                                break;
                            case pNums.FieldType.Decimal:
                                TextBox txtdec = (TextBox)reptItem.FindControl(surfaceFieldName);
                                if (txtdec != null)
                                {
                                    // In the STUD-1 PrimaryCaregivers case, a "Post Interview"
                                    // field ignores its text box. It takes its value from the
                                    // procedure result instead.
                                    if (handler.ReturnSetup().code == "STUD-1" && isChildSurface && SurfaceApp != null
                                        && SurfaceApp.name.Contains("PrimaryCaregivers") && parentSurfaceItemId != 0
                                        && surfaceFieldDisplay.Contains("Post Interview"))
                                    {
                                        // Example: if the row's type of income text is "X" and dt
                                        // has a column "X" with 1200 in its first row, 1200 is
                                        // stored. With no matching column, or an empty table, the
                                        // row's pre-interview value is stored instead.
                                        if (rptItemTypeOfIncome != string.Empty && dt.Rows.Count > 0 && dt.Columns[rptItemTypeOfIncome] != null)
                                        {
                                            Decimal totalIncome = 0;
                                            Decimal.TryParse(dt.Rows[0][rptItemTypeOfIncome].ToString(), out totalIncome);

                                            oSurfaceFieldData.surfaceFieldValueDecimal = totalIncome;
                                        }
                                        else
                                            oSurfaceFieldData.surfaceFieldValueDecimal = rptItemPreIncome;
                                    }
                                    else
                                    {
                                        // Blank or non-numeric input stores 0.
                                        Decimal newValue = 0;
                                        Decimal.TryParse(txtdec.Text, out newValue);
                                        oSurfaceFieldData.surfaceFieldValueDecimal = newValue;
                                    }
                                    txtdec.AddCssClass("noShow");
                                    // Both labels show the value formatted by
                                    // utils.returnFormattedDecimal.
                                    _lbl.Text = utils.returnFormattedDecimal(Convert.ToString(oSurfaceFieldData.surfaceFieldValueDecimal));
                                    _lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(oSurfaceFieldData.surfaceFieldValueDecimal));

                                    // Captures the pre-interview amount after it is stored. A
                                    // "Post Interview" field processed later in the same row can
                                    // then fall back to it.
                                    if (handler.ReturnSetup().code == "STUD-1" && isChildSurface && SurfaceApp != null
                                        && SurfaceApp.name.Contains("PrimaryCaregivers") && parentSurfaceItemId != 0
                                        && surfaceFieldDisplay.Contains("Pre-Interview"))
                                        rptItemPreIncome = oSurfaceFieldData.surfaceFieldValueDecimal;
                                }
                                break;
                            case pNums.FieldType.Dropdown:
                                DropDownList ddlDropDown = (DropDownList)reptItem.FindControl(surfaceFieldName);
                                if (ddlDropDown != null)
                                {
                                    // A non-numeric selected value parses to 0.
                                    ddlDropDown.AddCssClass("noShow");
                                    int newValue = 0;
                                    int.TryParse(ddlDropDown.SelectedValue, out newValue);
                                    // Dropdown value 0 or non-numeric means no selection, so the
                                    // lookup id is cleared.
                                    if (newValue > 0)
                                        oSurfaceFieldData.surfaceFieldLookupID = newValue;
                                    else
                                        oSurfaceFieldData.surfaceFieldLookupID = 0;
                                    // The labels show the selected item's text, not the stored id.
                                    _lbl.Text = ddlDropDown.SelectedItem.Text;
                                    _lblToSort.Text = ddlDropDown.SelectedItem.Text;
                                }
                                break;
                            // Selected values are joined with "," for storage and texts with "; "
                            // for display. For example, items A (value 3) and B (value 7) give
                            // "3,7" and "A; B". With no selection, an empty string is stored.
                            case pNums.FieldType.MultiLookup:
                                ListBox lbDetails = (ListBox)reptItem.FindControl(surfaceFieldName);
                                if (lbDetails != null)
                                {

                                    string value = string.Empty;
                                    string text = string.Empty;
                                    foreach (ListItem item in lbDetails.Items)
                                        if (item.Selected)
                                        {
                                            if (value == string.Empty)
                                            {
                                                value = item.Value.ToString();
                                                text = item.Text.ToString();
                                            }

                                            else
                                            {
                                                value = value + "," + item.Value;
                                                text = text + "; " + item.Text.ToString();
                                            }
                                        }

                                    // The list box is hidden by making it invisible on the server,
                                    // not through the "noShow" class.
                                    lbDetails.Visible = false;
                                    oSurfaceFieldData.surfaceFieldValueChar = value;
                                    _lbl.Text = text;
                                    _lblToSort.Text = text;
                                }
                                break;
                            case pNums.FieldType.Date:
                                TextBox txtDate = (TextBox)reptItem.FindControl(surfaceFieldName);
                                if (txtDate != null)
                                {
                                    txtDate.AddCssClass("noShow");
                                    // An empty date leaves the stored date and both labels
                                    // unchanged.
                                    if (txtDate.Text != string.Empty)
                                    {
                                        // A year-only entry "YYYY" is expanded to "YYYY/01/01"
                                        // before conversion, so it is stored as the first of
                                        // January of that year.
                                        if (surfaceDateTypeId == (int)pNums.DateType.YearOnly)
                                            oSurfaceFieldData.surfaceFieldValueDate = utils.formatStringToDate(txtDate.Text + "/01/01");
                                        else
                                            oSurfaceFieldData.surfaceFieldValueDate = utils.formatStringToDate(txtDate.Text);

                                        // Both labels always use the day/month/year format,
                                        // whatever format was entered.
                                        _lbl.Text = oSurfaceFieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        _lblToSort.Text = oSurfaceFieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                    }
                                }
                                break;
                            case pNums.FieldType.CheckBox:
                                // The control may be a server CheckBox or an HtmlInputCheckBox, so
                                // the branch is picked by runtime type name. A missing control is
                                // skipped.
                                if (reptItem.FindControl(surfaceFieldName) == null)
                                    break;
                                if (reptItem.FindControl(surfaceFieldName).GetType().Name == "CheckBox")
                                {
                                    // The companion "lblchk" checkbox is the display copy. Both
                                    // checkboxes must exist for anything to change, and only the
                                    // sort label gets "Yes" or "No".
                                    CheckBox chk = (CheckBox)reptItem.FindControl(surfaceFieldName);
                                    CheckBox chkLbl = (CheckBox)reptItem.FindControl("lblchk" + surfaceFieldName);
                                    if (chk != null && chkLbl != null)
                                    {
                                        chk.AddCssClass("noShow");
                                        chkLbl.RemoveCssClass("noShow");
                                        oSurfaceFieldData.surfaceFieldValueBool = chk.Checked;

                                        chkLbl.Checked = chk.Checked;
                                        if (oSurfaceFieldData.surfaceFieldValueBool)
                                            _lblToSort.Text = "Yes";
                                        else
                                            _lblToSort.Text = "No";
                                    }
                                }
                                else if (reptItem.FindControl(surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                {
                                    HtmlInputCheckBox htmlChk = (HtmlInputCheckBox)reptItem.FindControl(surfaceFieldName);
                                    HtmlInputCheckBox htmlChkLbl = (HtmlInputCheckBox)reptItem.FindControl("lblchk" + surfaceFieldName);
                                    if (htmlChk != null && htmlChkLbl != null)
                                    {
                                        // Replaces the whole class attribute with "noShow", and
                                        // removes the display copy's class attribute entirely
                                        // instead of removing a single class.
                                        htmlChk.Attributes.Add("class", "noShow");
                                        htmlChkLbl.Attributes.Remove("class");
                                        oSurfaceFieldData.surfaceFieldValueBool = htmlChk.Checked;

                                        htmlChkLbl.Checked = htmlChk.Checked;
                                        if (oSurfaceFieldData.surfaceFieldValueBool)
                                            _lblToSort.Text = "Yes";
                                        else
                                            _lblToSort.Text = "No";
                                    }
                                }
                                break;
                            case pNums.FieldType.Telephone:
                                TextBox telphone = (TextBox)reptItem.FindControl(surfaceFieldName);
                                if (telphone != null)
                                {
                                    telphone.AddCssClass("noShow");
                                    // The raw text is stored. Only the label output is
                                    // HTML-encoded.
                                    oSurfaceFieldData.surfaceFieldValueChar = telphone.Text;
                                    _lbl.Text = Server.HtmlEncode(oSurfaceFieldData.surfaceFieldValueChar);
                                    _lblToSort.Text = Server.HtmlEncode(oSurfaceFieldData.surfaceFieldValueChar);
                                }
                                break;
                            case pNums.FieldType.Computed:
                                // Clears the stored text first, so a Computed field keeps a text
                                // value only if one of the branches below sets one.
                                oSurfaceFieldData.surfaceFieldValueChar = "";
                                TextBox txtComputed = (TextBox)reptItem.FindControl(surfaceFieldName);
                                if (txtComputed != null)
                                {
                                    // Divide reads both operands from the row's current input
                                    // controls, not from stored data. The numerator comes from the
                                    // field with id actionSource, and the denominator from the
                                    // field whose id is in actionValue.
                                    if (actionType == (int)pNums.ActionType.Calculation && action == oAction_Divide.recId)
                                    {
                                        decimal? numerator = null;
                                        decimal? denominator = null;
                                        bool isCurrency = false;

                                        int divisorFieldId = 0;
                                        int.TryParse(actionValue, out divisorFieldId);

                                        // One pass over the definitions finds both operand fields.
                                        // If either field is missing or its text does not parse,
                                        // that operand stays null.
                                        foreach (DataRow fieldRow in dataRows.Where(whereclause => whereclause.Field<Int32>("recId") == actionSource
                                                                                    || whereclause.Field<Int32>("recId") == divisorFieldId).ToList())
                                        {
                                            int itemId = int.Parse(fieldRow["recId"].ToString());
                                            int itemTypeId = int.Parse(fieldRow["surfaceFieldTypeId"].ToString());
                                            string itemName = fieldRow["surfaceFieldName"].ToString();

                                            if (itemId == actionSource)
                                            {
                                                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), itemTypeId))
                                                {
                                                    case pNums.FieldType.TextBox:
                                                        TextBox operandTextBox = (TextBox)reptItem.FindControl(itemName);
                                                        decimal operand = 0;
                                                        if (operandTextBox != null && decimal.TryParse(operandTextBox.Text, out operand))
                                                            numerator = operand;
                                                        break;
                                                    case pNums.FieldType.Integer:
                                                    case pNums.FieldType.Decimal:
                                                        TextBox operandNumberBox = (TextBox)reptItem.FindControl(itemName);
                                                        if (operandNumberBox != null && decimal.TryParse(operandNumberBox.Text, out operand))
                                                            numerator = operand;
                                                        break;
                                                    default: break;
                                                }

                                                // The result is treated as currency only when the
                                                // numerator's field is a Decimal field.
                                                if (itemTypeId == (int)pNums.FieldType.Decimal)
                                                    isCurrency = true;
                                            }
                                            else if (itemId == divisorFieldId)
                                            {
                                                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), itemTypeId))
                                                {
                                                    case pNums.FieldType.TextBox:
                                                        TextBox operandTextBox = (TextBox)reptItem.FindControl(itemName);
                                                        decimal operand = 0;
                                                        if (operandTextBox != null && decimal.TryParse(operandTextBox.Text, out operand))
                                                            denominator = operand;
                                                        break;
                                                    case pNums.FieldType.Integer:
                                                    case pNums.FieldType.Decimal:
                                                        TextBox operandNumberBox = (TextBox)reptItem.FindControl(itemName);
                                                        if (operandNumberBox != null && decimal.TryParse(operandNumberBox.Text, out operand))
                                                            denominator = operand;
                                                        break;
                                                    default: break;
                                                }

                                            }
                                        }

                                        // Example: 10 / 4 = 2.5. As currency it is formatted by
                                        // returnFormattedDecimal. Otherwise decimal.Round with 0
                                        // places rounds halves to even, giving 2, and 3.5 would
                                        // give 4. A missing operand or a zero denominator stores
                                        // "".
                                        if (numerator.HasValue && denominator.HasValue && denominator != 0)
                                        {
                                            if (isCurrency)
                                                oSurfaceFieldData.surfaceFieldValueChar = utils.returnFormattedDecimal((numerator / denominator).ToString());
                                            else
                                                oSurfaceFieldData.surfaceFieldValueChar = decimal.Round((decimal)(numerator / denominator), 0).ToString();
                                        }
                                        else
                                            oSurfaceFieldData.surfaceFieldValueChar = "";
                                    }
                                    else if (actionType == (int)pNums.ActionType.Calculation && action == oAction_Lookup.recId)
                                    {
                                        // Lookup uses only the first definition with id
                                        // actionSource. A missing text box or non-numeric text
                                        // leaves the stored text as "".
                                        decimal sourceValue = 0;
                                        bool hasSourceValue = false;
                                        foreach (DataRow fieldRow in dataRows.Where(whereclause => whereclause.Field<Int32>("recId") == actionSource).ToList())
                                        {
                                            string itemName = fieldRow["surfaceFieldName"].ToString();

                                            TextBox sourceTextBox = (TextBox)reptItem.FindControl(itemName);

                                            if (sourceTextBox == null)
                                            {
                                                break;
                                            }
                                            else
                                                hasSourceValue = decimal.TryParse(sourceTextBox.Text, out sourceValue);

                                            break;
                                        }

                                        // The string returned by CalculateLookup for this field's
                                        // definition and the parsed source value is stored as
                                        // text.
                                        if (hasSourceValue)
                                            oSurfaceFieldData.surfaceFieldValueChar = CalculateLookup(grdFields, sourceValue);
                                    }
                                    else if (actionType == (int)pNums.ActionType.Aggregation && action == oAction_Sum.recId)
                                    {
                                        //Sum the value of the field from other surface using the surfaceitemid.
                                        int sourceSurfaceId = 0;
                                        // actionValue must hold the id of the surface to sum over.
                                        // The sum for field actionSource and this row's item is
                                        // stored in the decimal column. If actionValue is not an
                                        // integer, the decimal value keeps what was loaded.
                                        if (int.TryParse(actionValue, out sourceSurfaceId))
                                            oSurfaceFieldData.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(sourceSurfaceId, actionSource, rowItemId, false);
                                    }
                                    else
                                    {
                                        // Numeric text goes to the decimal column. Any other text
                                        // goes to the text column, which was cleared above.
                                        Decimal newValue = 0;
                                        if (Decimal.TryParse(txtComputed.Text, out newValue))
                                            oSurfaceFieldData.surfaceFieldValueDecimal = newValue;
                                        else
                                            oSurfaceFieldData.surfaceFieldValueChar = txtComputed.Text;

                                        // For code-generating fields, the text is also put in
                                        // Session["surfaceCodeUsed"].
                                        if (actionType == (int)pNums.ActionType.GenerateCode)//code generating
                                            Session["surfaceCodeUsed"] = txtComputed.Text;
                                    }
                                }
                                break;
                            case pNums.FieldType.LookupDropdown:
                                HtmlGenericControl divLookup = (HtmlGenericControl)reptItem.FindControl("div" + surfaceFieldName);
                                DropDownList ddlDropDownLookup = (DropDownList)reptItem.FindControl(surfaceFieldName);
                                TextBox txtreason = (TextBox)reptItem.FindControl("reason" + surfaceFieldName);
                                // Both the dropdown and its wrapper div must exist. The wrapper's
                                // class attribute is replaced with "noShow".
                                if (ddlDropDownLookup != null && divLookup != null)
                                {
                                    divLookup.Attributes.Add("class", "noShow");

                                    int newValue = 0;
                                    int.TryParse(ddlDropDownLookup.SelectedValue, out newValue);
                                    if (newValue > 0)
                                        oSurfaceFieldData.surfaceFieldLookupID = newValue;
                                    else
                                        oSurfaceFieldData.surfaceFieldLookupID = 0;

                                    // An enabled reason box takes priority: its text is stored and
                                    // displayed. Otherwise the selected item's text is displayed
                                    // and the stored text is cleared.
                                    if (txtreason != null && txtreason.Enabled)
                                    {
                                        _lbl.Text = txtreason.Text;
                                        _lblToSort.Text = txtreason.Text;
                                        oSurfaceFieldData.surfaceFieldValueChar = txtreason.Text;
                                    }
                                    else
                                    {
                                        _lbl.Text = ddlDropDownLookup.SelectedItem.Text;
                                        _lblToSort.Text = ddlDropDownLookup.SelectedItem.Text;
                                        oSurfaceFieldData.surfaceFieldValueChar = string.Empty;
                                    }
                                }
                                break;
                            // These field types change nothing here. Their object is still queued,
                            // so a stored record is updated with its loaded values, and a new item
                            // gets an empty record inserted.
                            case pNums.FieldType.WYSIWYG:
                                break;
                            case pNums.FieldType.TextArea:
                                break;
                            case pNums.FieldType.fxFileUpload:
                                break;
                            case pNums.FieldType.fileUpload:
                                break;
                        }//switch
                        // recId is still 0 only for objects created in this pass. Objects filled
                        // from a stored record carry that record's recId.
                        if (oSurfaceFieldData.recId == 0)
                            toSaveFieldData.Add(oSurfaceFieldData);
                        else
                            toUpdateFieldData.Add(oSurfaceFieldData);

                    }//foreach
                    // Inserts and updates are sent as one collection each per row, after all of
                    // that row's fields are processed.
                    if (toSaveFieldData.Count > 0)
                        xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), toSaveFieldData);
                    if (toUpdateFieldData.Count > 0)
                        xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), toUpdateFieldData);

                    //Save the item to the query table.
                    xData.SaveSurfaceItemToQueryTable(surfaceId, rowItemId, false);


                }//if (_lnkEdit != null)
            }//foreach (RepeaterItem reptItem in rptEdit.Items)
        }//try
        catch (Exception ex)
        {
            // Logs the error with the method name and the session user, if any.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false lets the current request finish instead of aborting the thread, so
            // code after this method still runs before the redirect is sent.
            System.Web.HttpContext.Current.Response.Redirect("/error", false);
        }
    }
}
