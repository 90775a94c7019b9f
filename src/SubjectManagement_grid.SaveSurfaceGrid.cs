/*
 * Saves a data grid of dynamic form fields that is built on a Repeater, switches its rows between
 * edit and display, and applies or clears bulk edits. SaveSurfaceGrid goes through each row that
 * has an edit button. It creates a new item where needed, reads each grid field's editor into a
 * field-data record, hides the editor and fills the display labels. It then inserts new records
 * and updates existing ones in two batches and refreshes the item's query table. EditSurface picks
 * a form redirect, a row edit or a whole-grid edit from the surface's edit type. PerformBulkUpdate
 * writes bulk values and logs a note, and ClearBulkUpdate empties the bulk panel's inputs. Each
 * method logs any exception and redirects to "/error" without ending the response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using System.Web.UI.HtmlControls;
using System.Linq.Expressions;
using Telerik.Web.UI;
using framework_business;
using framework_library;

public partial class controls_surface_custom_SubjectManagement_grid : framework_business.ISurfaceBase
{

    /// <summary>
    /// Saves every Repeater row that has an "lnkEdit" button. The field definitions are loaded once
    /// and shared by all rows. Actions, existing data and new items are handled per row.
    /// parentSurfaceItemId is used only for the NUMBER field named "ParentSurfaceItemId", so the
    /// default of 0 stores 0 there.
    /// </summary>
    private void SaveSurfaceGrid(Repeater rptEdit, int surfaceId, int parentSurfaceItemId = 0) 
    {
      try 
      {
        // These field definitions, ordered by "sequence", drive the field loop for every row and
        // are also searched by the divide and lookup calculations.
        ArrayList surfacefields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence", "pal_", false);

        // The header cells are looked up inside the Repeater's first control. If the Repeater has
        // no child controls, Controls[0] throws and the catch block handles it before any row is
        // saved.
        HtmlTableCell tdEdit = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
        HtmlTableCell tdDelete = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thDelete");

        if (tdEdit != null)
          tdEdit.InnerText = "Edit";

        if (tdDelete != null)
          tdDelete.InnerText = "Delete";
        
        // Zero means "no parent item". It selects the create-new path for child surfaces in the
        // row loop below.
        int rowParentItemId = 0;
        int userId = 0;
       
        // Without a "user" session, userId stays 0 and new items are saved with createdBy 0.
        if(utils.verifySession("user"))
          userId = ((oUser)Session["user"]).recId;

        foreach (RepeaterItem rptItem in rptEdit.Items)
        {
          // Only the first row is read for the parent id, so rowParentItemId is set once and then applies to
          // every later row in the loop.
          if (rptItem.ItemIndex == 0)
          {
            if (rptItem.FindControl("hfParentSurfaceItemId") != null)
            {
              // The parent id is read only on child surfaces. On other surfaces rowParentItemId
              // stays 0, and because IsChildSurface is also false, rows there take the
              // lookup-existing-data path.
              if (base.IsChildSurface)
              {
                HiddenField hfParentSurfaceItemId = (HiddenField)rptItem.FindControl("hfParentSurfaceItemId");
                // Convert.ToInt32 throws on non-numeric text, which aborts the whole save through
                // the catch block.
                if (hfParentSurfaceItemId.Value != "") {
                  // A non-empty parent id makes rowParentItemId non-zero, which sends every row down the
                  // lookup-and-update path instead of creating new items.
                  rowParentItemId = Convert.ToInt32(hfParentSurfaceItemId.Value);
                }
              }
            }
          }

          LinkButton lnkEdit = null,
                     lnkSaveRow = null,
                     lnkRemove = null,
                     lnkCancel = null,
                     lnkView = null;

          // FindControl returns null for a missing control and casting null is allowed, so each
          // missing button stays null and is skipped by the checks below.
          lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");
          lnkSaveRow = (LinkButton)rptItem.FindControl("lnkSaveRow");
          lnkRemove = (LinkButton)rptItem.FindControl("lnkRemove");
          lnkCancel = (LinkButton)rptItem.FindControl("lnkCancel");
          lnkView = (LinkButton)rptItem.FindControl("lnkView");
         
          // A row without an edit button is skipped entirely, so none of its fields is saved.
          if (lnkEdit != null)
          {
            // The item id comes from the edit button's CommandArgument. Int32.Parse throws on
            // empty or non-numeric text, which stops the loop in the catch block while earlier
            // rows stay saved.
            int itemId = Int32.Parse(lnkEdit.CommandArgument);

            //save the surfaceitem details only if child_surface and new item
            if (rowParentItemId == 0)
            {
              // Only a child surface with no parent id gets a new oSurfaceItem. itemId is then
              // replaced by the key that SaveTyped returns, so all field data of this row attaches
              // to the new item.
              if (base.IsChildSurface)
              {
                //Save the surface item row
                oSurfaceItem surfaceItem = new oSurfaceItem();
                surfaceItem.createdBy = userId;
                surfaceItem.dateCreated = DateTime.Now;
                surfaceItem.isActive = true;
                surfaceItem.isDeleted = false;
                surfaceItem.isWizardCompleted = false;
                surfaceItem.lastTabCompleted = 0;
                surfaceItem.surfaceId = surfaceId;

                itemId = xData.SaveTyped("recId", typeof(oSurfaceItem), surfaceItem, "pal_", false);
              }
            }

            // The row goes back to display state: edit, remove and view are shown, while save and
            // cancel are hidden with the "noShow" class.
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

            //Calculation and sum actions
            oSurfaceAction saDivide = new oSurfaceAction();
            oSurfaceAction saLookup = new oSurfaceAction();
            oSurfaceAction saSum = new oSurfaceAction();

            // All actions are reloaded for each row. If several actions share a name such as
            // "Divide", the last one in the collection wins.
            foreach (oSurfaceAction surfaceAction in xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_", false))
            {
              if (surfaceAction.actionType == (int)pNums.ActionType.Calculation)//calculation action
              {
                if (surfaceAction.action == "Divide")
                  saDivide = surfaceAction;
                else if (surfaceAction.action == "Lookup")
                  saLookup = surfaceAction;
              }
              else if (surfaceAction.actionType == (int)pNums.ActionType.Aggregation)//sum action
              {
                if (surfaceAction.action == "Sum")
                  saSum = surfaceAction;
              }              
            }


            // New and existing records are collected separately so they can be written in one
            // insert batch and one update batch after the field loop.
            ArrayList surfaceItemDataset = new ArrayList();
            ArrayList modifiedSurfaceItemDataset = new ArrayList();

            foreach (oSurfaceField field in surfacefields)
            {
              // Only active grid fields whose type is not in this excluded list are saved. The
              // "ParentSurfaceItemId" field is always included by name, whatever its flags or
              // type.
              if ((field.isGrid &&
                  field.isActive &&
                  field.surfaceFieldTypeId != (int)pNums.FieldType.AUTONUMBER && //autonumber
                  field.surfaceFieldTypeId != (int)pNums.FieldType.MAP && //MAP
                  field.surfaceFieldTypeId != (int)pNums.FieldType.PARAGRAPH && //Paragraph
                  field.surfaceFieldTypeId != (int)pNums.FieldType.CHECKBOXLIST &&//CHECKBOXLIST
                  field.surfaceFieldTypeId != (int)pNums.FieldType.FIELDLABEL && 
                  field.surfaceFieldTypeId != (int)pNums.FieldType.FILE &&//File upload
                  field.surfaceFieldTypeId != (int)pNums.FieldType.HEADING && //Heading
                  field.surfaceFieldTypeId != (int)pNums.FieldType.PLACEHOLDER && //Placeholder
                  field.surfaceFieldTypeId != (int)pNums.FieldType.ACTIONBUTTON && //ActionButton
                  field.surfaceFieldTypeId != (int)pNums.FieldType.YESNOUNKNOWN && //YesNoUnknown
                  field.surfaceFieldTypeId != (int)pNums.FieldType.YESNOWITHTRANSFERREDTO && //YesNoWithTransferred
                  field.surfaceFieldTypeId != (int)pNums.FieldType.DBSEARCH &&//DBSearch
                  field.surfaceFieldTypeId != (int)pNums.FieldType.PERSONSEARCH && //PersonSearch
                  field.surfaceFieldTypeId != (int)pNums.FieldType.LINKFIELDS && //Link fields
                  field.surfaceFieldTypeId != (int)pNums.FieldType.QUERY && //Query
                  field.surfaceFieldTypeId != (int)pNums.FieldType.LINE)//Line
                   || field.surfaceFieldName == "ParentSurfaceItemId")
              {
                oSurfaceFieldData data;

                // New items get fresh data records. Existing items reuse their stored record, and
                // a field with no stored record gets a fresh one, so its entered value is saved.
                if (rowParentItemId == 0 && base.IsChildSurface)
                {
                  data = new oSurfaceFieldData();
                  data.surfaceId = surfaceId;
                  data.surfaceFieldID = field.recId;
                  data.surfaceItemId = itemId;
                }
                else
                {
                  // Criteria names and values are comma-joined in matching order. For example,
                  // surface 5, item 12 and field 30 give the values "5,12,30". Only the first
                  // record found is used.
                  ArrayList arr = xData.GetTypedByCriteriaSpecific("recId",
                       typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", surfaceId + "," + itemId + "," + field.recId,
                       "", "pal_", false);

                  if (arr != null && arr.Count > 0)
                  {
                    data = (oSurfaceFieldData)arr[0];
                  }
                  else
                  {
                    data = new oSurfaceFieldData();
                    data.surfaceId = surfaceId;
                    data.surfaceFieldID = field.recId;
                    data.surfaceItemId = itemId;
                  }
                }


                // Two labels per field: "lbl" plus the field name is the visible text, and
                // "lblToSort" plus the field name holds a copy for sorting. For a field named Age
                // these are "lblAge" and "lblToSortAge".
                Label lblTemp = (Label)rptItem.FindControl("lblToSort" + field.surfaceFieldName);

                Label lbl = (Label)rptItem.FindControl("lbl" + field.surfaceFieldName);

                // Enum.ToObject turns the stored int into FieldType. An id with no matching case
                // in the switch leaves the record's values untouched, but the record is still
                // queued for saving below.
                pNums.FieldType type = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId);

                if (lbl != null)
                  lbl.RemoveCssClass("noShow");
                                            
                

                switch (type)
                {
                    //TEXTBOX
                  case pNums.FieldType.TEXTBOX:

                    // TEXTBOX stores the raw text and shows an HTML-encoded copy in both labels,
                    // so entered markup is displayed as text.
                    TextBox txtBox = (TextBox)rptItem.FindControl(field.surfaceFieldName);

                    if (txtBox != null)
                    {                    
                      txtBox.AddCssClass("noShow");
                      data.surfaceFieldValueChar = txtBox.Text;
                      lbl.Text = HttpUtility.HtmlEncode(data.surfaceFieldValueChar);
                      lblTemp.Text = HttpUtility.HtmlEncode(data.surfaceFieldValueChar);
                    }
                  break;

                    //NUMBER
                  case pNums.FieldType.NUMBER:

                    // The ParentSurfaceItemId field takes the method argument rather than any
                    // control value.
                    if (field.surfaceFieldName == "ParentSurfaceItemId")
                      data.surfaceFieldValueNum = parentSurfaceItemId;
                    else
                    {                                    
                      txtBox = (TextBox)rptItem.FindControl(field.surfaceFieldName);

                      if (txtBox != null)
                      {
                        txtBox.AddCssClass("noShow");
                        // A failed TryParse leaves 0. For example, "abc", "" and "12.5" all store
                        // 0 in an int field.
                        int number = 0;
                        int.TryParse(txtBox.Text, out number);
                        data.surfaceFieldValueNum = number;
                        lbl.Text = data.surfaceFieldValueNum.ToString();
                        lblTemp.Text = data.surfaceFieldValueNum.ToString();
                      }
                    }
                  break;

                    //DOLLAR
                  case pNums.FieldType.DOLLAR:
                    txtBox = (TextBox)rptItem.FindControl(field.surfaceFieldName);

                    if (txtBox != null)
                    {
                      txtBox.AddCssClass("noShow");
                      // For example, "12.50" stores 12.50 and unparsable text stores 0. The labels
                      // show the result of utils.returnFormattedDecimal.
                      decimal number = 0.00M;
                      decimal.TryParse(txtBox.Text, out number);
                      data.surfaceFieldValueDecimal = number;
                      lbl.Text = utils.returnFormattedDecimal(Convert.ToString(data.surfaceFieldValueDecimal), false);
                      lblTemp.Text = utils.returnFormattedDecimal(Convert.ToString(data.surfaceFieldValueDecimal), false); ;
                    }
                  break;

                    //DROPDOWN
                  case pNums.FieldType.DROPDOWN:
                    // The selected value is stored as a lookup id, and a non-numeric value gives
                    // 0. The labels show the selected item's text instead of the id.
                    DropDownList drop = (DropDownList)rptItem.FindControl(field.surfaceFieldName);

                    if (drop != null)
                    {
                      drop.AddCssClass("noShow");
                      int lookupID = 0;
                      int.TryParse(drop.SelectedValue, out lookupID);
                      data.surfaceFieldLookupID = lookupID;
                      lbl.Text = HttpUtility.HtmlEncode(drop.SelectedItem.Text);
                      lblTemp.Text = HttpUtility.HtmlEncode(drop.SelectedItem.Text);
                    }
                  break;
                  case pNums.FieldType.MULTISELECTLIST:
                    // Selected values are joined with "," for storage and their texts with "; "
                    // for display. For example, values 3 and 7 with texts A and B give "3,7" and
                    // "A; B". No selection stores an empty string.
                    ListBox multiSelect = (ListBox)rptItem.FindControl(field.surfaceFieldName);
                    if (multiSelect != null)
                    {
                      var correctResult = string.Empty;
                      var displayResults = string.Empty;

                      foreach (ListItem item in multiSelect.Items)
                      {
                        if (item.Selected)
                        {
                          if(correctResult == string.Empty)
                          {
                            correctResult = item.Value.ToString();
                            displayResults = item.Text.ToString();
                          }
                          else
                          {
                            correctResult = correctResult + "," + item.Value;
                            displayResults = displayResults + "; " + item.Text.ToString();
                          }
                        }
                      }

                      // The list box is hidden with Visible = false, so it is not rendered at all,
                      // unlike the other editors, which stay in the markup under "noShow".
                      multiSelect.Visible = false;
                      data.surfaceFieldValueChar = correctResult;
                      lbl.Text = HttpUtility.HtmlEncode(displayResults);
                      lblTemp.Text = HttpUtility.HtmlEncode(displayResults);
                    }
                  break;

                    //DATE                    
                  case pNums.FieldType.DATE:
                    // Empty text leaves the record's date as it was, and the labels keep their
                    // current text.
                    txtBox = (TextBox)rptItem.FindControl(field.surfaceFieldName);

                    if (txtBox != null)
                    {
                      txtBox.AddCssClass("noShow");
                      if (txtBox.Text != string.Empty)
                      {
                        // For CUSTOMDATE fields, "/01/01" is appended to the entered text before
                        // parsing. The labels show the date in dd/MM/yyyy form.
                        if(field.surfaceDateTypeId == (int)pNums.DateType.CUSTOMDATE)
                          data.surfaceFieldValueDate = utils.formatStringToDate(txtBox.Text + "/01/01");      
                        else
                          data.surfaceFieldValueDate = utils.formatStringToDate(txtBox.Text);

                        lbl.Text = data.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                        lblTemp.Text = data.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                      }
                    }
                  break;

                    //CHECKBOX
                  case pNums.FieldType.CHECKBOX:
                    // The control type is checked by name because the checkbox may be a server
                    // CheckBox or an HtmlInputCheckBox. A missing control is skipped.
                    if (rptItem.FindControl(field.surfaceFieldName) == null)
                      break;
                    // The server CheckBox path toggles classes with the extension methods, and the
                    // HtmlInputCheckBox path edits the class attribute directly. In both, the
                    // "lblchk" checkbox mirrors the value and the sort label gets "Yes" or "No".
                    if (rptItem.FindControl(field.surfaceFieldName).GetType().Name == "CheckBox")
                    {
                      CheckBox chkBox = (CheckBox)rptItem.FindControl(field.surfaceFieldName);
                      CheckBox chkLabel = (CheckBox)rptItem.FindControl("lblchk" + field.surfaceFieldName);
                      if (chkBox != null && chkLabel != null)
                      {
                        chkBox.AddCssClass("noShow");
                        chkLabel.RemoveCssClass("noShow");
                        data.surfaceFieldValueBool = chkBox.Checked;
                        chkLabel.Checked = chkBox.Checked;
                        if (data.surfaceFieldValueBool)
                          lblTemp.Text = "Yes";
                        else
                          lblTemp.Text = "No";
                      }
                    }
                    else if (rptItem.FindControl(field.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                    {
                      HtmlInputCheckBox chkBox = (HtmlInputCheckBox)rptItem.FindControl(field.surfaceFieldName);
                      HtmlInputCheckBox chkLabel = (HtmlInputCheckBox)rptItem.FindControl("lblchk" + field.surfaceFieldName);
                      if (chkBox != null && chkLabel != null)
                      {
                        // Attributes.Add sets the class to "noShow", and Attributes.Remove on the
                        // display checkbox drops its whole class attribute, so any other classes
                        // are lost.
                        chkBox.Attributes.Add("class", "noShow");
                        chkLabel.Attributes.Remove("class");
                        data.surfaceFieldValueBool = chkBox.Checked;
                        chkLabel.Checked = chkBox.Checked;
                        if (data.surfaceFieldValueBool)
                          lblTemp.Text = "Yes";
                        else
                          lblTemp.Text = "No";
                      }
                    }
                    
                  break;


                    //FIELDLINK->COLOUR FIELD
                  case pNums.FieldType.COLOUR:
                    txtBox = (TextBox)rptItem.FindControl(field.surfaceFieldName);
                    if (txtBox != null)
                    {
                      txtBox.AddCssClass("noShow");
                      data.surfaceFieldValueChar = txtBox.Text;
                      lbl.Text = HttpUtility.HtmlEncode(data.surfaceFieldValueChar);
                      lblTemp.Text = HttpUtility.HtmlEncode(data.surfaceFieldValueChar);
                    }

                  break;
                    //CALCULATION
                  case pNums.FieldType.CALCULATION:
                    // The char value is cleared first, so a divide that cannot be computed or a
                    // lookup with unparsable input ends with an empty string.
                    data.surfaceFieldValueChar = "";
                    txtBox = (TextBox)rptItem.FindControl(field.surfaceFieldName);
                    if (txtBox != null)
                    {
                      // Divide: actionSource is the dividend field's id and actionValue holds the
                      // divisor field's id as text. Both values are read from this row's current
                      // controls, not from stored data.
                      if(field.actionType == (int)pNums.SurfaceActionType.CALCULATION && field.action == saDivide.recId)
                      {//divide

                        decimal? dividend = null;
                        decimal? divisor = null;
                        bool keepDecimals = false;

                        foreach (oSurfaceField searchField in surfacefields)
                        {
                          int fieldId = 0;                          
                          // A non-numeric actionValue gives fieldId 0, so no divisor is found and
                          // the result stays empty.
                          int.TryParse(field.actionValue, out fieldId);
                          

                          decimal num = 0;
                          if (searchField.recId == field.actionSource)
                          {                            
                            //Get the 1st part of the division
                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), searchField.surfaceFieldTypeId))
                            { 
                              case pNums.FieldType.TEXTBOX:
                                txtBox = (TextBox)rptItem.FindControl(searchField.surfaceFieldName);
                                if (txtBox != null)
                                {
                                  if (decimal.TryParse(txtBox.Text, out num))
                                  {
                                    dividend = num;
                                  }
                                }
                                break;
                              case pNums.FieldType.NUMBER:
                              case pNums.FieldType.DOLLAR:
                                txtBox = (TextBox)rptItem.FindControl(searchField.surfaceFieldName);
                                if (txtBox != null)
                                {
                                  if (decimal.TryParse(txtBox.Text, out num))
                                  {
                                    dividend = num;
                                  }
                                }
                                break;
                            }
                              
                            // A DOLLAR dividend keeps decimals; otherwise the quotient is rounded
                            // to a whole number. For example, 10 / 4 = 2.5 becomes "2", because
                            // decimal.Round rounds midpoints to even; 14 / 4 = 3.5 becomes "4".
                            if (searchField.surfaceFieldTypeId == (int)pNums.FieldType.DOLLAR)
                              keepDecimals = true;
                          }
                          else if (fieldId > 0 && searchField.recId == fieldId)
                          {
                            //get the 2nd part of the division
                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), searchField.surfaceFieldTypeId))
                            {
                              case pNums.FieldType.TEXTBOX:
                                txtBox = (TextBox)rptItem.FindControl(searchField.surfaceFieldName);
                                if (txtBox != null)
                                {
                                  if (decimal.TryParse(txtBox.Text, out num))
                                  {
                                    divisor = num;
                                  }
                                }
                                break;
                              case pNums.FieldType.NUMBER:
                              case pNums.FieldType.DOLLAR:
                                txtBox = (TextBox)rptItem.FindControl(searchField.surfaceFieldName);
                                if (txtBox != null)
                                {
                                  if (decimal.TryParse(txtBox.Text, out num))
                                  {
                                    divisor = num;
                                  }
                                }
                                break;
                            }
                          }
                        }

                        //Calculate. if both are values, and divisor is not 0
                        if (dividend != null && divisor != null && divisor != 0.0M)
                        {
                          if (keepDecimals)
                          {
                            data.surfaceFieldValueChar = utils.returnFormattedDecimal((dividend / divisor).ToString(), false);

                          }
                          else
                          {
                            data.surfaceFieldValueChar = decimal.Round((decimal)dividend / (decimal)divisor, 0).ToString();

                          }
                        }
                        else
                        {
                          data.surfaceFieldValueChar = "";
                        }
                      }
                      else if (field.actionType == (int)pNums.SurfaceActionType.CALCULATION && field.action == saLookup.recId)
                      {//lookup

                        decimal number = 0.0M;

                        bool usedToCalculate = false;
                        // Lookup: the first field whose id equals actionSource supplies the
                        // number. CalculateLookup runs only when that field's textbox parses as a
                        // decimal; otherwise the cleared empty value stays.
                        foreach (oSurfaceField searchField in surfacefields)
                        {
                          if (searchField.recId == field.actionSource)
                          {
                            txtBox = (TextBox)rptItem.FindControl(searchField.surfaceFieldName);
                            if (txtBox != null)
                            {
                              usedToCalculate = decimal.TryParse(txtBox.Text, out number);
                            }
                            break;
                          }
                        } 
                        
                        if (usedToCalculate)
                        {
                          data.surfaceFieldValueChar = CalculateLookup(field, number);
                        }
                      }
                      else if (field.actionType == (int)pNums.SurfaceActionType.SUM && field.action == saSum.recId)
                      {//sum
                        
                        // Sum: actionValue must parse as an int field id. Otherwise nothing is
                        // stored, and the result goes into the decimal value, not the char value.
                        int sumFormulaFieldId = 0;                        
                        
                        if (int.TryParse(field.actionValue, out sumFormulaFieldId))
                          data.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(sumFormulaFieldId, field.actionSource, itemId, false);
                      }
                      else
                      {
                        // Any other calculation field stores numeric text as a decimal and other
                        // text as a string. For example, "42" sets only the decimal, and "A-1"
                        // sets only the char value.
                        decimal number = 0.0M;
                        if (decimal.TryParse(txtBox.Text, out number))
                          data.surfaceFieldValueDecimal = number;
                        else
                          data.surfaceFieldValueChar = txtBox.Text;

                        // A SYSTEMFIELD action also copies the raw text into
                        // Session["surfaceCodeUsed"], overwriting the value from any earlier row.
                        if (field.actionType == (int)pNums.SurfaceActionType.SYSTEMFIELD)
                        {
                          Session["surfaceCodeUsed"] = txtBox.Text;
                        }
                      }
                    }
                  break;

                    //AUTONUMBER
                  case pNums.FieldType.AUTONUMBER:
                  break;

                    //PARAGRAPH
                  case pNums.FieldType.PARAGRAPH:
                  break;

                    //image
                  case pNums.FieldType.IMAGE:
                  break;

                    //file
                  case pNums.FieldType.FILE:
                  break;
                  
                    //Heading
                  case pNums.FieldType.HEADING:
                  break;

                    //map
                  case pNums.FieldType.MAP:
                  break;
                }

                // A zero recId sends the record to the insert batch, and any other value sends it
                // to the update batch.
                if (data.recId == 0)
                  surfaceItemDataset.Add(data);
                else
                  modifiedSurfaceItemDataset.Add(data);
              }                            
            }

            // Each batch call is skipped when its list is empty, so a row with no new records
            // makes no insert call.
            if (surfaceItemDataset.Count > 0)
            {
              xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), surfaceItemDataset, "pal_", false);
            }
            if (modifiedSurfaceItemDataset.Count > 0)
            {
              xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), modifiedSurfaceItemDataset, "pal_", false);
            }
            // The query table is refreshed for every saved row, after that row's field data has
            // been written.
            xData.SaveSurfaceItemToQueryTable(surfaceId, itemId, true, false);
          }
        }
      }
      catch (Exception ex)
      {
        // Redirect with false does not end the response, so execution continues past the catch.
        // Rows already written before the failure remain saved.
        exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
        Response.Redirect("/error", false);
      }
    }

    /// <summary>
    /// Looks up the item by id, and the final break means only the first match is handled; no match
    /// does nothing. Published surfaces always go to the form. Otherwise the grid edit type chooses
    /// a redirect, a single-row edit or a whole-grid edit.
    /// </summary>
    private void EditSurface(int itemId, RepeaterItem rptItem)
    {
      try
      {
        foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("rcId",
                 typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
        {
          base.SurfaceAppItem = surfaceItem;
          base.SurfaceAppItemId = surfaceItem.recId;
          base.ActiveTabPanel = string.Empty;
          pNums.SurfaceGridEditType editMode = (pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), base.SurfaceAppGridEditTypeId);

          oSurfaceControlParcel parcel = new oSurfaceControlParcel();
          
          // For a published surface the edit type is ignored. The parcel goes into
          // Session["SurfaceControlParcel"] and the request is redirected to the form.
          if (base.SurfaceApp.isPublished)
          {
            parcel.SurfaceApp = base.SurfaceApp;
            parcel.SurfaceAppItem = surfaceItem;
            Session["SurfaceControlParcel"] = parcel;
            // Split('?')[0] drops any existing query string, so for example "/page?x=1" becomes
            // "/page?mode=form". Because the redirect does not end the response, the break is
            // needed to skip the switch below.
            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
            break;
          }
          switch (editMode)
          {
            // INLINE and the default case take the same form-redirect path as a published surface.
            case pNums.SurfaceGridEditType.INLINE:

              //Redirect to the form
              parcel.SurfaceApp = base.SurfaceApp;
              parcel.SurfaceAppItem = surfaceItem;
              Session["SurfaceControlParcel"] = parcel;
              Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
              break;

            //Row edit: turn the clicked row into an editable row (or multiple rows, depending on the tab)
            case pNums.SurfaceGridEditType.ROW:

              // Without a RepeaterItem there is no row to toggle, so the row edit does nothing.
              if (rptItem != null)
              {
                //Set row access mode
                ToggleRowEdit(itemId, surfaceItem, true, rptItem);

                //When a grid row is edited, keep the tab that is selected active
                if (rptItem.Parent.GetType() == typeof(Repeater))
                  KeepSelectedGridTab((Repeater)rptItem.Parent);
              }
              break;

            case pNums.SurfaceGridEditType.GRID:

              //Grid edit: Toggle all rows for that tab to edit mode
              if (rptItem != null)
              {
                // All rows of the parent Repeater switch to edit mode. The parent is cast to
                // Repeater without a check, and a failed cast is handled by the catch block.
                ToggleGridEdit(true, (Repeater)rptItem.Parent, itemId, surfaceItem.surfaceId);
              }
              break;

            default:

              //Redirect to the form
              parcel.SurfaceApp = base.SurfaceApp;
              parcel.SurfaceAppItem = surfaceItem;
              Session["SurfaceControlParcel"] = parcel;
              Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
              break;
          }
          break;
        }

      }
      catch (Exception ex)
      {
        exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
        Response.Redirect("/error", false);
      }
    }

    /// <summary>
    /// Returns one row to display mode, but only when its edit button's CommandArgument equals the
    /// item's recId. surfaceData is passed on by reference, so SetRowMode can fill the caller's
    /// list.
    /// </summary>
    private void SaveSurfaceRow(ref oSurfaceItem _surfaceItem, ref ArrayList surfaceData, RepeaterItem rptItem)
    {
      try
      {
        //Get the grid fields
        xData.GetTypedByCriteriaSpecific("recId",
               typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence", "pal_", false);

        LinkButton lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");
        LinkButton lnkSaveRow = (LinkButton)rptItem.FindControl("lnkSaveRow");

        // A row without "lnkEdit", or with a non-numeric argument, throws here and the catch block
        // handles it.
        int itemId = Int32.Parse(lnkEdit.CommandArgument);

        if (itemId == _surfaceItem.recId)
          SetRowMode(rptItem, _surfaceItem, false, ref surfaceData);
      }
      catch (Exception ex)
      {
        exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
        Response.Redirect("/error", false);
      }
    }
    
    /// <summary>
    /// Returns true only when SaveBulkUpdate and the item update both succeed. In that case the
    /// field data is updated, the query table is refreshed and a note is logged, in that order. The
    /// item is stamped with the current time and user before anything is written.
    /// </summary>
    private bool PerformBulkUpdate(oSurfaceItem item, ArrayList bulkFields)
    {
      bool blnReturn = false;

      try
      {
        oUser workingUser = handler.ReturnUser();

        item.dateUpdated = DateTime.Now;
        item.updatedBy = workingUser.recId;
        item.isActive = true;
        item.isDeleted = false;

        ArrayList surfaceData = new ArrayList();

        // SaveBulkUpdate fills surfaceData by reference. If it returns false, nothing is written
        // and the method returns false.
        if (SaveBulkUpdate(item, bulkFields, ref surfaceData))
          //Update surface item
          if (xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSurfaceItem), item, "pal_", false))
          {
            xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), surfaceData, "pal_", false);
            xData.SaveSurfaceItemToQueryTable(item.surfaceId, item.recId, true, false);

            // The flag is set before the note is written, so an exception while logging still
            // returns true after the catch block has redirected.
            blnReturn = true;


            //For logging purposes, get the title of the record
            string fieldName = "";

            // The note records the name of the first active PLACEHOLDER field of SurfaceApp, or an
            // empty string when there is none.
            foreach (oSurfaceField placeholderField in xData.GetTypedByCriteriaSpecific("recId",
              typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.PLACEHOLDER + ",1", "", "pal_", false))
            {
              fieldName = placeholderField.surfaceFieldName;
              break;
            }
            //Log
            oNote log = new oNote();
            log.moduleId = (int)pNums.Module.SURFACE;
            log.typeId = (int)pNums.NoteType.ALERT;
            log.entityId = item.recId;
            log.title = "Surface Item Details Edited";
            log.caption = "The surface item details were edited.";
            log.dateSaved = DateTime.Now;
            log.userIdSaved = workingUser.recId;
            log.isActive = true;
            log.fieldName = fieldName;
            // The key returned by SaveTyped is stored back on the note.
            log.recId = xData.SaveTyped("recId", typeof(oNote), log, "pal_", false);
          }
      }
      catch (Exception ex)
      {
        exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
        Response.Redirect("/error", false);
      }

      return blnReturn;
    }

    /// <summary>
    /// Resets bulk panel controls named "bulk_" plus the field name. COLOUR, NUMBER and DOLLAR
    /// textboxes are emptied and dropdowns lose their selection. Other types, and controls not
    /// found in pnlBulkUpdate, are left as they are.
    /// </summary>
    private void ClearBulkUpdate(ArrayList bulkFields)
    {
      try
      {
        foreach (oSurfaceField field in bulkFields)
          if (field.surfaceFieldTypeId != (int)pNums.FieldType.AUTONUMBER && //autonumber
              field.surfaceFieldTypeId != (int)pNums.FieldType.MAP)//MAP
          {
            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
            {
              case pNums.FieldType.COLOUR:

                TextBox txtBox = (TextBox)pnlBulkUpdate.FindControl("bulk_" + field.surfaceFieldName);
                if (txtBox != null)
                  txtBox.Text = "";
                break;

              case pNums.FieldType.NUMBER:

                txtBox = (TextBox)pnlBulkUpdate.FindControl("bulk_" + field.surfaceFieldName);
                if (txtBox != null)
                  txtBox.Text = "";
                break;

              case pNums.FieldType.DOLLAR:
                

                txtBox = (TextBox)pnlBulkUpdate.FindControl("bulk_" + field.surfaceFieldName);
                if (txtBox != null)
                  txtBox.Text = "";

                break;

              case pNums.FieldType.DROPDOWN:
                DropDownList ddl = (DropDownList)pnlBulkUpdate.FindControl("bulk_" + field.surfaceFieldName);
                if (ddl != null)
                  ddl.ClearSelection();
                break;
            }
          }
      }
      catch (Exception ex)
      {
        exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
        Response.Redirect("/error", false);
      }
    }
}
