/*
 * Saves an editable grid of surface items and manages the edit modes that lead into it.
 * SaveSurfaceGrid walks each repeater row, reads the input control for each eligible field, and
 * writes one oSurfaceFieldData record per field. New records are inserted and existing ones
 * updated, then the item's query-table entry is refreshed and the row's controls go back to view
 * mode. EditSurface picks one of three ways to open an item for editing: a form page reached by
 * redirect, row-level editing, or whole-grid editing. SaveSurfaceRow, PerformBulkUpdate and
 * ClearBulkUpdate cover single-row saves, bulk edits with an audit note, and resetting the
 * bulk-update inputs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Reflection;
using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_grid : ISurfaceBase
{
    /// <summary>
    /// saves the values entered in the grid rows and sets the rows back to view mode
    /// </summary>
    private void SaveSurfaceGrid(Repeater rptEdit, int surfaceId, int parentSurfaceItemId = 0)
    {
        // Any exception in the loop below is logged and the user is redirected to the error page,
        // so rows processed before the failure keep what was already saved.
        try
        {
            // Field definitions for this surface, ordered by sequence; the same list drives both
            // which values are saved and which fields the divide and lookup calculations read
            // from.
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(),"sequence");
            //update header of edit and delete
            HtmlTableCell thEdit = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            // The header cells sit in the repeater's header template, reached through the first
            // child control; either may be missing, hence the null checks.
            HtmlTableCell thDelete = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thDelete");
            if (thEdit != null) thEdit.InnerText = "Edit";
            if (thDelete != null) thDelete.InnerText = "Delete";

            // Read only from the first row and then reused for every row, so a single hidden value
            // decides whether the whole grid is treated as new child items.
            int intCompareParentItemId = 0; //used when parent item is selected, see if any rows were added or updated
            // Stays 0 when no "user" session value exists, and the new items below then record 0
            // as their creator.
            int intCurrentUserId = 0;
            if (framework_library.utils.verifySession("user"))
                intCurrentUserId = ((oUser)Session["user"]).recId;

            // Rows without an lnkEdit control, such as separators, are passed over without being
            // saved.
            foreach (RepeaterItem ri in rptEdit.Items)
            {
                
                if (ri.ItemIndex == 0)
                {
                    // The hidden field is consulted only on a child surface; on other surfaces
                    // intCompareParentItemId stays 0 but the create branch is still skipped
                    // because IsChildSurface is false.
                    if (ri.FindControl("hfParentSurfaceItemId") != null && IsChildSurface)
                    {
                        //get parent
                        HiddenField hfParentSurfaceItemId = (HiddenField)ri.FindControl("hfParentSurfaceItemId");
                        // An empty hidden value leaves intCompareParentItemId at 0, which makes
                        // every row below create a fresh surface item.
                        if (hfParentSurfaceItemId.Value != "")
                            intCompareParentItemId = Convert.ToInt32(hfParentSurfaceItemId.Value);
                    }
                }
                //set link controls
                LinkButton lnkEdit = null;
                LinkButton lnkSaveRow = null;
                LinkButton lnkRemove = null;
                LinkButton lnkCancel = null;
                LinkButton lnkView = null;
       
                // A missing control gives null here, and each use below checks for it before
                // changing CSS classes.
                lnkEdit = (LinkButton)ri.FindControl("lnkEdit");
                lnkSaveRow = (LinkButton)ri.FindControl("lnkSaveRow");
                lnkRemove = (LinkButton)ri.FindControl("lnkRemove");
                lnkCancel = (LinkButton)ri.FindControl("lnkCancel");
                lnkView = (LinkButton)ri.FindControl("lnkView");

                if (lnkEdit != null)
                {
                    // The row's item id comes from the edit link's CommandArgument; text that is
                    // not an integer throws and ends the save through the catch block.
                    int surfaceItemId = int.Parse(lnkEdit.CommandArgument);

                    // On a child surface with no parent id, every row becomes a brand-new surface
                    // item, and the id returned by SaveTyped replaces the one from the link so its
                    // field data attaches to the new item.
                    if (intCompareParentItemId == 0 && IsChildSurface)
                    {
                        oSurfaceItem item = new oSurfaceItem();
                        item.createdBy = intCurrentUserId;
                        item.dateCreated = DateTime.Now;
                        item.isActive = true;
                        item.isDeleted = false;
                        item.isWizardCompleted = false;
                        item.lastTabCompleted = 0;
                        item.surfaceId = surfaceId;                 
                        // The returned value is used as the new item's id for every field record
                        // written for this row.
                        surfaceItemId = xData.SaveTyped("recId", typeof(oSurfaceItem), item, "pal_");                        
                    }

                    //toggle visibily of link buttons                                        
                    if (lnkEdit != null) lnkEdit.RemoveCssClass("noShow");
                    // The edit, remove and view links lose the noShow class and the save and
                    // cancel links gain it, returning the row to its view-mode controls.
                    if (lnkSaveRow != null) lnkSaveRow.AddCssClass("noShow");
                    if (lnkRemove != null) lnkRemove.RemoveCssClass("noShow");
                    if (lnkCancel != null) lnkCancel.AddCssClass("noShow");
                    if (lnkView != null) lnkView.RemoveCssClass("noShow");

                    // The defaults are default-constructed objects, so a calculated field is
                    // matched against them when no action of that kind is defined.
                    oSurfaceAction actionDivide = new oSurfaceAction();
                    oSurfaceAction actionLookup = new oSurfaceAction();
                    oSurfaceAction actionAggregate = new oSurfaceAction();
                    // All surface actions are reloaded for every row; when several share a name,
                    // the last one returned wins.
                    foreach (oSurfaceAction surfaceAction in  xData.GetTypedCollection("recId", typeof(oSurfaceAction),""))
                    {
                        // Only the Divide and Lookup calculations and the Sum aggregation are
                        // recognised; any other action leaves the defaults in place.
                        if (surfaceAction.actionType == (int)pNums.ActionType.Calculation)
                        {
                            if (surfaceAction.action == "Divide")
                                actionDivide = surfaceAction;
                            else if (surfaceAction.action == "Lookup")
                                actionLookup = surfaceAction;
                        }
                        else if (surfaceAction.actionType == (int)pNums.ActionType.Aggregation)
                        {
                            if (surfaceAction.action == "Sum")
                                actionAggregate = surfaceAction;
                        }
                    }

                    // Records are split by recId so that unsaved ones are inserted and stored ones
                    // are updated, each in one batch call after the field loop.
                    ArrayList newSurfaceFieldData = new ArrayList();
                    ArrayList updatedSurfaceFieldData = new ArrayList();
                    foreach (oSurfaceField _surfaceField in surfaceFields)
                    {
                        //only grid fields that hold data, plus the field where the parent id is saved
                        if ((_surfaceField.isGrid && _surfaceField.isActive &&
                            _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.SurfaceItemHeaderControl &&
                            _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.HyperLink &&
                            _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Button &&
                            _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.FileDownload &&
                            _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.FileUpload &&
                            _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.DynamicTable &&
                            _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.FieldGroupExpandKey &&
                            _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.GoogleMap &&
                            _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.iFrame &&
                            _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.LookupForeignTable &&
                            _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Map &&
                            _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.SelfReferencing &&
                            _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.ModuleName &&
                            _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Label &&
                            _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Item &&
                            _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.TabControl) ||
                            _surfaceField.surfaceFieldName == "ParentSurfaceItemId")
                        {

                            // For a newly created item no stored values can exist yet, so the
                            // lookup is skipped and every field starts as a new record.
                            oSurfaceFieldData data;
                            if (intCompareParentItemId == 0 && IsChildSurface)
                            {
                                data = new oSurfaceFieldData();
                                data.surfaceId = surfaceId;
                                data.surfaceFieldID = _surfaceField.recId;
                                data.surfaceItemId = surfaceItemId;
                            }
                            else
                            {
                                //find existing field data item saved
                                ArrayList arrFieldData = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", surfaceId + "," + surfaceItemId + "," + _surfaceField.recId,"");
                                // When no stored value exists for a field on an existing item,
                                // a fresh record with recId 0 is created, so its entered value is saved.
                                if (arrFieldData != null && arrFieldData.Count > 0)
                                    data = (oSurfaceFieldData)arrFieldData[0];
                                else
                                {
                                    data = new oSurfaceFieldData();
                                    data.surfaceId = surfaceId;
                                    data.surfaceFieldID = _surfaceField.recId;
                                    data.surfaceItemId = surfaceItemId;
                                }
                            }

                            // Each field has two labels: "lbl" + name is the visible view-mode
                            // text and "lblToSort" + name holds the same text for sorting.
                            Label lblCtrlText = (Label)ri.FindControl("lblToSort" + _surfaceField.surfaceFieldName);
                            Label lblCtrl = (Label)ri.FindControl("lbl" + _surfaceField.surfaceFieldName);
                            // The stored type id is cast to the enum; an id with no matching
                            // member falls through the switch and only the empty record is saved.
                            pNums.FieldType currentType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), _surfaceField.surfaceFieldTypeId);

                            // The visible label is shown for every field before the type-specific
                            // code fills it in.
                            if (lblCtrl != null)  lblCtrl.RemoveCssClass("noShow");
                            
                            switch (currentType)
                            {
                                // Text fields store the raw input but show it HTML-encoded, so
                                // markup typed into the cell appears as text in both labels.
                                case pNums.FieldType.Char:
                                    TextBox txtCtrlChar = (TextBox)ri.FindControl(_surfaceField.surfaceFieldName);
                                    if (txtCtrlChar != null)
                                    {
                                        txtCtrlChar.AddCssClass("noShow");
                                        data.surfaceFieldValueChar = txtCtrlChar.Text;
                                        lblCtrl.Text = Server.HtmlEncode(data.surfaceFieldValueChar);
                                        lblCtrlText.Text = Server.HtmlEncode(data.surfaceFieldValueChar);
                                    }
                                    else
                                    {
                                    }
                                    break;
                                // The parent-id field is not read from the row; it takes the
                                // parentSurfaceItemId argument, which is 0 when the caller passes
                                // none.
                                case pNums.FieldType.Number:                                                                     
                                    if (_surfaceField.surfaceFieldName == "ParentSurfaceItemId")
                                        data.surfaceFieldValueNum = parentSurfaceItemId;
                                    else 
                                    {
                                        TextBox txtCtrlNum = (TextBox)ri.FindControl(_surfaceField.surfaceFieldName);
                                        if (txtCtrlNum != null)
                                        {
                                            txtCtrlNum.AddCssClass("noShow");
                                            int intTmp = 0;
                                            // Input that does not parse stores 0, so "12a" or an
                                            // empty box saves and shows 0.
                                            Int32.TryParse(txtCtrlNum.Text, out intTmp);
                                            data.surfaceFieldValueNum = intTmp;
                                            lblCtrl.Text = data.surfaceFieldValueNum.ToString();
                                            lblCtrlText.Text = data.surfaceFieldValueNum.ToString();
                                        }
                                        else
                                        {
                                        }
                                    }
                                    break;
                                case pNums.FieldType.Currency:
                                    TextBox txtCtrlCurrency = (TextBox)ri.FindControl(_surfaceField.surfaceFieldName);
                                    if (txtCtrlCurrency != null)
                                    {
                                        txtCtrlCurrency.AddCssClass("noShow");
                                        Decimal decTmp = 0;
                                        // Unparsable text stores 0, and both labels show the value
                                        // passed through utils.returnFormattedDecimal.
                                        Decimal.TryParse(txtCtrlCurrency.Text, out decTmp);
                                        data.surfaceFieldValueDecimal = decTmp;
                                        lblCtrl.Text = utils.returnFormattedDecimal(Convert.ToString(data.surfaceFieldValueDecimal));
                                        lblCtrlText.Text = utils.returnFormattedDecimal(Convert.ToString(data.surfaceFieldValueDecimal));
                                    }
                                    else
                                    {
                                    }
                                    break;
                                case pNums.FieldType.SelectOne:                                    
                                    DropDownList ddlCtrl = (DropDownList)ri.FindControl(_surfaceField.surfaceFieldName);
                                    if (ddlCtrl != null)
                                    {
                                        ddlCtrl.AddCssClass("noShow");
                                        int intLookupId = 0;
                                        // A non-numeric selected value stores lookup id 0, while
                                        // the labels still show the selected item's text.
                                        Int32.TryParse(ddlCtrl.SelectedValue, out intLookupId);
                                        data.surfaceFieldLookupID = intLookupId;
                                        lblCtrl.Text = ddlCtrl.SelectedItem.Text;
                                        lblCtrlText.Text = ddlCtrl.SelectedItem.Text;                                                                                                                                                                   
                                    }
                                    else
                                    {
                                    }
                                    break;                                
                                // Selected values are joined with "," for storage and their texts
                                // with "; " for display; picking values 3 and 7 with texts A and B
                                // stores "3,7" and shows "A; B".
                                case pNums.FieldType.SelectMany:                                   
                                    ListBox lstBox = (ListBox)ri.FindControl(_surfaceField.surfaceFieldName);
                                    if (lstBox != null)
                                    {
                                        string lstValue = string.Empty;
                                        string lblValue = string.Empty;
                                        foreach (ListItem item in lstBox.Items)
                                        {
                                            if (item.Selected)
                                            {
                                                if (lstValue == string.Empty)
                                                {
                                                    lstValue = item.Value.ToString();
                                                    lblValue = item.Text.ToString();
                                                }
                                                else
                                                {
                                                    lstValue = lstValue + "," + item.Value;
                                                    lblValue = lblValue + "; " + item.Text.ToString();
                                                }
                                            }
                                        }
                                        // The list box is hidden by turning off Visible rather
                                        // than through the noShow class the other field types use.
                                        lstBox.Visible = false;
                                        data.surfaceFieldValueChar = lstValue;
                                        lblCtrl.Text = lblValue;
                                        lblCtrlText.Text = lblValue;
                                    }
                                    else
                                    {
                                    }
                                    
                                    break;
                                // An empty date box leaves the record's date value unchanged and
                                // does not update the labels.
                                case pNums.FieldType.Date:
                                    TextBox txtCtrlDate = (TextBox)ri.FindControl(_surfaceField.surfaceFieldName);
                                    if (txtCtrlDate != null)
                                    {
                                        txtCtrlDate.AddCssClass("noShow");
                                        if (txtCtrlDate.Text != string.Empty)
                                        {
                                            // Year-only fields are completed to the first of
                                            // January before conversion, so "2021" becomes
                                            // "2021/01/01".
                                            if (_surfaceField.surfaceDateTypeId == pNums.SurfaceDateType.Year)
                                                data.surfaceFieldValueDate = utils.formatStringToDate(txtCtrlDate.Text + "/01/01");
                                            else
                                                data.surfaceFieldValueDate = utils.formatStringToDate(txtCtrlDate.Text);                                            
                                            // Both labels use the fixed day/month/year format
                                            // whatever text was entered.
                                            lblCtrl.Text = data.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                            lblCtrlText.Text = data.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        }
                                        else
                                        {
                                        }   
                                    }
                                    break;
                                case pNums.FieldType.Boolean:
                                    // The Boolean control can be a server CheckBox or an
                                    // HtmlInputCheckBox. A missing control is skipped.
                                    if (ri.FindControl(_surfaceField.surfaceFieldName) == null)
                                        break;
                                    // The control's runtime type name chooses between the two
                                    // checkbox kinds; any other control type saves nothing for
                                    // this field.
                                    if (ri.FindControl(_surfaceField.surfaceFieldName).GetType().Name == "CheckBox")
                                    {                                        
                                        CheckBox chkCtrl = (CheckBox)ri.FindControl(_surfaceField.surfaceFieldName);
                                        CheckBox chkCtrlCheck = (CheckBox)ri.FindControl("lblchk" + _surfaceField.surfaceFieldName);
                                        
                                        // The editable box and its read-only mirror "lblchk" +
                                        // name must both exist; the mirror is then shown with the
                                        // same checked state and the sort label gets Yes or No.
                                        if (chkCtrl != null && chkCtrlCheck!=null)
                                        {
                                            chkCtrl.AddCssClass("noShow");
                                            chkCtrlCheck.RemoveCssClass("noShow");
                                            data.surfaceFieldValueBool = chkCtrl.Checked;
                                            chkCtrlCheck.Checked = chkCtrl.Checked;
                                            if (data.surfaceFieldValueBool)
                                                lblCtrlText.Text = "Yes";
                                            else
                                                lblCtrlText.Text = "No";                                                                                        
                                        }
                                    }
                                    else if (ri.FindControl(_surfaceField.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                    {                                        
                                        HtmlInputCheckBox chkCtrl = (HtmlInputCheckBox)ri.FindControl(_surfaceField.surfaceFieldName);
                                        HtmlInputCheckBox chkCtrlCheck = (HtmlInputCheckBox)ri.FindControl("lblchk" + _surfaceField.surfaceFieldName);
                                        
                                        if (chkCtrl != null && chkCtrlCheck != null)
                                        {
                                            // Setting the class attribute replaces any other
                                            // classes on the input, and removing the mirror's
                                            // class attribute clears all its classes.
                                            chkCtrl.Attributes.Add("class","noShow");
                                            chkCtrlCheck.Attributes.Remove("class");
                                            data.surfaceFieldValueBool = chkCtrl.Checked;
                                            chkCtrlCheck.Checked = chkCtrl.Checked;
                                            if (data.surfaceFieldValueBool)
                                                lblCtrlText.Text = "Yes";
                                            else
                                                lblCtrlText.Text = "No";
                                        }
                                    }                                
                                    break;
                                // Lookup values are stored and shown exactly as typed, without
                                // parsing or encoding.
                                case pNums.FieldType.Lookup:   
                                    
                                    TextBox txtCtrlLooked = (TextBox)ri.FindControl(_surfaceField.surfaceFieldName);
                                    if (txtCtrlLooked != null)
                                    {
                                        txtCtrlLooked.AddCssClass("noShow");
                                        data.surfaceFieldValueChar = txtCtrlLooked.Text;
                                        lblCtrl.Text = data.surfaceFieldValueChar;
                                        lblCtrlText.Text = data.surfaceFieldValueChar;
                                    }
                                    else
                                    {
                                    }
                                    break;
                                // The text value is cleared first, so a calculation that cannot
                                // finish saves an empty string rather than an older result.
                                case pNums.FieldType.Calculated:

                                    data.surfaceFieldValueChar = "";

                                    TextBox txtCtrl = (TextBox)ri.FindControl(_surfaceField.surfaceFieldName);
                                    if (txtCtrl != null)
                                    {
                                        // Divide reads both operands from the input boxes of the
                                        // same row, so it uses the values just entered rather than
                                        // stored ones.
                                        if (_surfaceField.actionType == (int)pNums.ActionType.Calculation && _surfaceField.action == actionDivide.recId)
                                        {
                                            decimal? x = null;
                                            decimal? y = null;
                                            bool converted = false;
                                            // One pass over the fields finds the numerator, whose
                                            // recId equals actionSource, and the denominator,
                                            // whose recId is actionValue read as an integer.
                                            foreach (oSurfaceField findDivideField in surfaceFields)
                                            {
                                                int intLookedUpValue = 0;
                                                // actionValue is parsed again on each pass; when it
                                                // is not a positive integer no denominator is found
                                                // and the result stays empty.
                                                Int32.TryParse(_surfaceField.actionValue, out intLookedUpValue);

                                                decimal val = 0;
                                                // Char, Number and Currency source fields are
                                                // accepted if their text parses as a decimal; other
                                                // field types leave the operand null.
                                                if (findDivideField.recId == _surfaceField.actionSource)
                                                {
                                                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), findDivideField.surfaceFieldTypeId))
                                                    {
                                                        case pNums.FieldType.Char:             
                                                            TextBox txtDivideValueChar = (TextBox)ri.FindControl(findDivideField.surfaceFieldName);
                                                            if (txtDivideValueChar != null && decimal.TryParse(txtDivideValueChar.Text, out val))
                                                                x = val;
                                                            else { }
                                                            break;
                                                        case pNums.FieldType.Number:
                                                        case pNums.FieldType.Currency:
                                                            TextBox txtDivideValueNumericCur = (TextBox)ri.FindControl(findDivideField.surfaceFieldName);
                                                            if (txtDivideValueNumericCur != null && decimal.TryParse(txtDivideValueNumericCur.Text, out val))
                                                                x = val;
                                                            break;
                                                    }

                                                    // A Currency numerator marks the result for currency
                                                    // formatting instead of whole-number rounding.
                                                    if (findDivideField.surfaceFieldTypeId == (int)pNums.FieldType.Currency)
                                                        converted = true;
                                                }
                                                else if (intLookedUpValue > 0 && findDivideField.recId == intLookedUpValue)
                                                {
                                                    // Same parsing as the numerator, applied to the
                                                    // field named by actionValue.
                                                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), findDivideField.surfaceFieldTypeId))
                                                    {
                                                        case pNums.FieldType.Char:
                                                            TextBox txtDivideValueChar = (TextBox)ri.FindControl(findDivideField.surfaceFieldName);
                                                            if (txtDivideValueChar != null && decimal.TryParse(txtDivideValueChar.Text, out val))
                                                                y = val;
                                                            else { }
                                                            break;
                                                        case pNums.FieldType.Number:
                                                        case pNums.FieldType.Currency:
                                                            TextBox txtDivideValueNumericCur = (TextBox)ri.FindControl(findDivideField.surfaceFieldName);
                                                            if (txtDivideValueNumericCur != null && decimal.TryParse(txtDivideValueNumericCur.Text, out val))
                                                                y = val;
                                                            break;
                                                    }
                                                }
                                            }
                                            // A missing operand or a zero denominator leaves the
                                            // empty string set above, so a divide by zero saves no
                                            // value.
                                            if (x != null && y != null)
                                            {
                                                if (y!=0)
                                                {
                                                    // Without currency formatting the quotient is
                                                    // rounded with Decimal.Round's default to-even rule:
                                                    // 7 / 2 = 3.5 gives 4 and 5 / 2 = 2.5 gives 2.
                                                    if(converted)                                                        
                                                        data.surfaceFieldValueChar = utils.returnFormattedDecimal((x/y).ToString());
                                                    else                                                        
                                                        data.surfaceFieldValueChar = Decimal.Round((decimal)(x/y),0).ToString();
                                                }
                                            }
                                        }   
                                        else if (_surfaceField.actionType == (int)pNums.ActionType.Calculation && _surfaceField.action == actionLookup.recId)
                                        {
                                            // Lookup takes the first field whose recId equals
                                            // actionSource, parses its text, and stores what
                                            // CalculateLookup returns for that number.
                                            decimal x = 0;
                                            bool parsed = false;
                                            foreach (oSurfaceField findAnotherField in surfaceFields)
                                            {
                                                if(findAnotherField.recId==_surfaceField.actionSource)
                                                {
                                                    TextBox txtAnotherField = (TextBox)ri.FindControl(findAnotherField.surfaceFieldName);
                                                    if (txtAnotherField != null)                                                        
                                                        parsed = Decimal.TryParse(txtAnotherField.Text, out x);                                                        
                                                    // The search stops at the first matching field even
                                                    // if its text box is missing, in which case parsed
                                                    // stays false.
                                                    break;
                                                }
                                            }
                                            // Unparsable or missing input leaves the value empty.
                                            if(parsed) data.surfaceFieldValueChar = CalculateLookup(_surfaceField,x);
                                        }
                                        else if (_surfaceField.actionType == (int)pNums.ActionType.Aggregation && _surfaceField.action == actionAggregate.recId)
                                        {
                                            // For a Sum, actionValue names the surface to
                                            // aggregate and actionSource the field within it; the
                                            // result is stored as a decimal keyed to this row's
                                            // item id.
                                            int sumSurfaceId = 0;
                                            if (Int32.TryParse(_surfaceField.actionValue,out sumSurfaceId))
                                            {
                                                data.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(sumSurfaceId, _surfaceField.actionSource, surfaceItemId, false);                                                    
                                            }
                                        }
                                        else
                                        {
                                            // A plain calculated field keeps numeric input as a
                                            // decimal and anything else as text, so only one of
                                            // the two values is set.
                                            decimal x = 0;
                                            if (decimal.TryParse(txtCtrl.Text, out x))
                                                 data.surfaceFieldValueDecimal = x;
                                            else data.surfaceFieldValueChar = txtCtrl.Text;                                                                                                

                                            // For item-code fields the entered text is also put in
                                            // the session under "surfaceCodeUsed", overwriting any
                                            // earlier value.
                                            if(_surfaceField.actionType==(int)pNums.ActionType.Item_Code) Session["surfaceCodeUsed"] = txtCtrl.Text;
                                        }
                                    }
                                    break;
                                // Relational, repeating and item fields read no input here, but
                                // their records still reach the save lists below.
                                case pNums.FieldType.SelectOneRelational:
                                    break;
                                case pNums.FieldType.SelectManyRelational:
                                    break;
                                case pNums.FieldType.RepeatingFieldSet:
                                    break;
                                case pNums.FieldType.Item:
                                    break;
                            }

                            // recId 0 marks a record not yet stored, whether created for a new
                            // item or because no value existed.
                            if (data.recId == 0) newSurfaceFieldData.Add(data);
                            else updatedSurfaceFieldData.Add(data);
                        }
                    }

                    // Empty lists are skipped so no empty batch reaches the data layer.
                    if(newSurfaceFieldData.Count>0) xData.SaveTypedCollection("recId",typeof(oSurfaceFieldData),newSurfaceFieldData);
                    if(updatedSurfaceFieldData.Count>0) xData.UpdateTypedCollection("recId",typeof(oSurfaceFieldData),updatedSurfaceFieldData);                    

                    // Runs once per saved row, after its field data is written, so the query table
                    // reflects the new values.
                    xData.SaveSurfaceItemToQueryTable(surfaceId,surfaceItemId,true);
                }
            }

        }
        catch (Exception ex)
        {
            // The session user is passed along with the exception; the cast assumes the value is
            // an oUser or null.
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, (oUser)Session["user"]);
            // Passing false stops Redirect from ending the response, so control returns normally
            // to the caller.
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// opens a surface item for editing, either on the form
    /// or as a grid row or grid in edit mode
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="rptItem"></param>
    private void EditSurface(int itemId, RepeaterItem rptItem)
    {
        // Errors while loading the item or changing mode are logged and followed by a redirect to
        // the error page.
        try
        {            
            // The query can return several rows, but the break at the end of the loop means only
            // the first is opened.
            foreach (oSurfaceItem _surfaceItem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString(), ""))
            {
                // The item and its id are kept in page state for the edit handlers, and the active
                // tab is reset so editing starts with no tab selected.
                SurfaceAppItem = _surfaceItem;
                SurfaceAppItemId = _surfaceItem.recId;
                ActiveTabPanel = string.Empty;
                // The grid's configured edit type is cast to the enum; values with no matching
                // member take the default branch.
                pNums.SurfaceGridEditType foundEditType = (pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), SurfaceAppGridEditTypeId);
                //process edit differently
                oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();
                // A published surface always opens in the form view, whatever edit type the grid
                // is set to.
                if (SurfaceApp.isPublished)
                {
                    surfaceControlParcel.SurfaceApp = SurfaceApp;
                    surfaceControlParcel.SurfaceAppItem = _surfaceItem;
                    Session["SurfaceControlParcel"] = surfaceControlParcel;
                    // The query string is stripped and replaced, so "/page?id=5" becomes
                    // "/page?mode=form"; the parcel in session tells that page which item to load.
                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                    // This break leaves the foreach loop, since Redirect with false does not stop
                    // execution.
                    break;
                }
                // Apart from the form redirect, each mode needs the clicked row; a null rptItem
                // then does nothing for row or grid editing.
                switch (foundEditType)
                {
                    case pNums.SurfaceGridEditType.ScreenForm:
                        surfaceControlParcel.SurfaceApp = SurfaceApp;
                        surfaceControlParcel.SurfaceAppItem = _surfaceItem;
                        Session["SurfaceControlParcel"] = surfaceControlParcel;
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                        break;
                    // Only the clicked row switches to edit mode, and the selected grid tab is
                    // then kept when the row's parent is a Repeater.
                    case pNums.SurfaceGridEditType.OnRowControlForm:
                        if (rptItem != null)
                        {
                            ToggleRowEdit(itemId, _surfaceItem, true, rptItem);
                            if (rptItem.Parent.GetType() == typeof(Repeater))
                                KeepSelectedGridTab((Repeater)rptItem.Parent);
                        }
                        break;
                    // Grid-cell editing switches the whole repeater holding the row into edit mode
                    // for this item's surface.
                    case pNums.SurfaceGridEditType.GridCellForm:
                        if (rptItem != null)
                        {
                            Repeater rptEdit = (Repeater)rptItem.Parent;
                            ToggleGridEdit(true, rptEdit, itemId, _surfaceItem.surfaceId);            
                        }
                        break;
                    // Any other edit type falls back to the same form redirect as ScreenForm.
                    default: 
                        surfaceControlParcel.SurfaceApp = SurfaceApp;
                        surfaceControlParcel.SurfaceAppItem = _surfaceItem;
                        Session["SurfaceControlParcel"] = surfaceControlParcel;
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                        break;                    
                }
                // Ends the loop after the first item, for every branch above.
                break;
            }

        }
        catch (Exception ex)
        {
            // Same logging and non-ending redirect as the other handlers in this class.
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, (oUser)Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Switches a grid row back to view mode through SetRowMode, but only when the row's edit link
    /// carries the id of the given item; surfaceData is passed by reference so SetRowMode can
    /// change it for the caller.
    /// </summary>
    private void SaveSurfaceRow(ref oSurfaceItem _surfaceItem,ref ArrayList surfaceData, RepeaterItem rptItem)
    {
        try
        {            
            // Loads the surface's active fields ordered by sequence, matching "1" as the isActive
            // criterion.
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1","sequence");
            LinkButton lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");
            LinkButton lnkSaveRow = (LinkButton)rptItem.FindControl("lnkSaveRow");

            // A row for a different item is left untouched; a missing edit link or a non-numeric
            // argument throws and goes to the catch block.
            if(Int32.Parse(lnkEdit.CommandArgument)==_surfaceItem.recId)
                SetRowMode(rptItem,_surfaceItem,false,ref surfaceData);                            
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, (oUser)Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// performs update on a subset of surface items returns true on success
    /// </summary>
    /// <param name="item"></param>
    /// <param name="bulkFields"></param>
    /// <returns></returns>
    private bool PerformBulkUpdate(oSurfaceItem item, ArrayList bulkFields)
    {
        // Returned as false when the field save, the item update or an exception stops the process
        // early.
        bool blnSuccess = false;
        try
        {
            // The item is stamped as updated by the current user and marked active and not deleted
            // before anything is written.
            oUser user = handler.ReturnUser();
            item.dateUpdated = DateTime.Now;
            item.updatedBy = user.recId;
            item.isActive = true;
            item.isDeleted = false;
            ArrayList bulkDataItems = new ArrayList();
            // SaveBulkUpdate fills bulkDataItems through its ref argument; if it reports failure,
            // nothing is stored and false is returned.
            if (SaveBulkUpdate(item, bulkFields,ref bulkDataItems))
            {                
                // Field data and the query table are written only after the item row update
                // succeeds.
                if (xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSurfaceItem), item))
                {
                    // The field records are always sent as updates, with no split into new and
                    // existing records.
                    xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), bulkDataItems);
                    xData.SaveSurfaceItemToQueryTable(item.surfaceId,item.recId,true);
                    // Success is set before the audit note is written, so an exception while
                    // writing the note still returns true after the error redirect.
                    blnSuccess = true;
                    //fetch the module name
                    string strModuleName = "";
                    // The first active ModuleName field of the current app supplies the note's
                    // field name; with none it stays empty.
                    foreach (oSurfaceField moduleNameField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.ModuleName + ",1", "", "pal_", false))
                    {
                        strModuleName = moduleNameField.surfaceFieldName;
                        break;
                    }

                    // Each successful bulk update leaves a surface log note tied to the item's id
                    // and the user who made the change.
                    oNote _note = new oNote();
                    _note.moduleId = (int)pNums.Module.SurfaceModule;
                    _note.typeId = (int)pNums.NoteType.SurfaceLog;
                    _note.entityId = item.recId;
                    _note.title = "Surface Item Details Edited";
                    _note.caption = "The surface item details were edited.";
                    _note.dateSaved = DateTime.Now;
                    _note.userIdSaved = user.recId;
                    _note.isActive = true;
                    _note.fieldName = strModuleName;
                    // The id returned by SaveTyped is written back onto the note object.
                    _note.recId = xData.SaveTyped("recId", typeof(oNote), _note);
                }
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, (oUser)Session["user"]);
            Response.Redirect("/error", false);
        }
        // Also reached after the catch block, since its redirect does not end the response.
        return blnSuccess;
    }
    /// <summary>
    /// clears bulk update surface
    /// </summary>
    /// <param name="bulkFields"></param>
    private void ClearBulkUpdate(ArrayList bulkFields)
    {
        try
        {
            // Each bulk input is found by the field name prefixed with "bulk_" inside
            // pnlBulkUpdate; a missing control is skipped.
            foreach (oSurfaceField _field in bulkFields)
            {
                // The two nested checks leave out header and hyperlink fields; all other types
                // reach the switch.
                if (_field.surfaceFieldTypeId != (int)pNums.FieldType.SurfaceItemHeaderControl)
                if (_field.surfaceFieldTypeId != (int)pNums.FieldType.HyperLink)
                {
                    // Only Number, Currency, SelectOne and Lookup inputs are cleared; other field
                    // types keep what was entered.
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), _field.surfaceFieldTypeId))
                    {
                        case pNums.FieldType.Number:
                            // Number, Currency and Lookup boxes are emptied by setting their text
                            // to an empty string.
                            TextBox txtCtrlNum = (TextBox)pnlBulkUpdate.FindControl("bulk_" + _field.surfaceFieldName);
                            if (txtCtrlNum != null) txtCtrlNum.Text = "";
                            break;
                        case pNums.FieldType.Currency:
                            TextBox txtCtrlCur = (TextBox)pnlBulkUpdate.FindControl("bulk_" + _field.surfaceFieldName);
                            if (txtCtrlCur != null) txtCtrlCur.Text = "";
                            break;
                        // Drop-down lists have their selection cleared instead, keeping their list
                        // items.
                        case pNums.FieldType.SelectOne:
                            DropDownList ddlCtrl = (DropDownList)pnlBulkUpdate.FindControl("bulk_" + _field.surfaceFieldName);
                            if (ddlCtrl != null) ddlCtrl.ClearSelection();
                            break;
                        case pNums.FieldType.Lookup:
                            TextBox txtCtrlLooked = (TextBox)pnlBulkUpdate.FindControl("bulk_" + _field.surfaceFieldName);
                            if (txtCtrlLooked != null) txtCtrlLooked.Text = "";
                            break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, (oUser)Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
