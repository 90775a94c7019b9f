/*
 * Reads the values entered on a dynamically built surface form back into one field-data record per
 * configured field, then saves those records for one surface item in a single collection call.
 * SaveBubbleData loads the field definitions and any stored rows for the item. It finds each
 * field's control in pnlSurfaceForm by the field's name and turns the control's state into the
 * char, number, decimal, date, bool or lookup slot of the record, computing divided, looked-up and
 * aggregated values on the way. It returns false before the records are saved when a unique field
 * holds a duplicate value, and otherwise may send a registration email first. PersistChildApp
 * loads the control for the current child item's surface into the parent's placeholder, building
 * its .ascx first when it is absent, and passes on this instance's parent and child-item
 * properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.Web.UI;
using framework_library;
using framework_business;
using pNums = framework_business.pNums;
using System.Reflection;
using System.Security.Policy;
using System.Data.SqlClient;
using ListItem = System.Web.UI.WebControls.ListItem;
using System.Dynamic;


public partial class controls_surface_custom_SubjectManagement_form : ISurfaceBase
{
     /// <summary>
     /// Returns false as soon as a unique field holds a duplicate value, before SaveTypedCollection
     /// runs; otherwise every field record is saved and the method returns true. Records are
     /// gathered in surfaceFieldObjs in field order and written only at the end, so a record built
     /// earlier, such as the email-sent one, can still be changed after the loop.
     /// </summary>
     private bool SaveBubbleData(oSurfaceItem surfaceItem)
        {
            ArrayList surfaceFieldObjs = new ArrayList();
            ArrayList bubbleFields = new ArrayList();
                // Field definitions for the item's surface, ordered by sequence. This list drives
                // the main loop and is scanned again to find the operand fields of divide and
                // lookup calculations.
                bubbleFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString(), "sequence", "pal_");
                // All stored value rows for this surface and item, fetched once. The criteria
                // string joins both ids with a comma, so surfaceId 12 and recId 345 give "12,345".
                DataTable bubbleFieldDataTable = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", (surfaceItem.surfaceId.ToString() + ",") + surfaceItem.recId, "recId", "pal_");
                DataTable filterTable = new DataTable();
                // Clone copies the columns only, giving an empty table with the same schema that
                // is refilled for each field in the loop.
                filterTable = bubbleFieldDataTable.Clone();

                //need to find out what kind of action needs to happen
                oSurfaceAction divideAction = new oSurfaceAction();
                oSurfaceAction lookupAction = new oSurfaceAction();
                oSurfaceAction lookupControlAction = new oSurfaceAction();
                oSurfaceAction aggregationAction = new oSurfaceAction();


                // Every action is scanned, and a later match with the same name replaces an
                // earlier one, so the last Divide, Lookup, Lookup Field or Sum record wins. The
                // recIds picked here are what each field's action is compared with below.
                foreach (oSurfaceAction s in xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_"))
                {
                    if (s.actionType == (int)pNums.eSurfaceActionType.arithmetic)
                    {
                        // Names are matched exactly and case-sensitively; any other arithmetic or
                        // aggregation name is ignored.
                        if (s.action == "Divide")
                            divideAction = s;
                        else if (s.action == "Lookup")
                            lookupAction = s;
                        else if (s.action == "Lookup Field")
                            lookupControlAction = s;
                    }
                    else if (s.actionType == (int)pNums.eSurfaceActionType.aggregation)
                    {
                        if (s.action == "Sum")
                            aggregationAction = s;
                    }

                }


            //I need some special variables to generate combinations and patient numbers and such things.
            string firstName = "";
            // Like firstName, these are filled from specifically named patient fields while the
            // loop runs and are used only after it, for the registration email.
            string surName = "";
            string email = "";
            string patientNumber = "";
            string mobile = "";
            string dateString = "";
            // Set only when the email-sent checkbox is found. They let both the record and the
            // checkbox be overwritten with the send result after the loop.
            oSurfaceFieldData emailSentData = null;
            CheckBox emailSentBox = null;

            // Each field gets exactly one record added to surfaceFieldObjs, whatever its type or
            // active state, so the saved collection has one entry per field definition.
            foreach (oSurfaceField field in bubbleFields)
            {
                // A new binder per field carries the field to MatchesValue, which is then used as
                // the row filter.
                FieldBinder fieldBinder = new FieldBinder();
                fieldBinder.field = field;
                oSurfaceFieldData bubbleFieldData = new oSurfaceFieldData();
                // Clearing first keeps the previous field's rows out of the table; CopyToDataTable
                // then appends only the rows that MatchesValue accepts for this field.
                filterTable.Clear();
                bubbleFieldDataTable.AsEnumerable().Where(fieldBinder.MatchesValue).CopyToDataTable(filterTable, LoadOption.OverwriteChanges);

                // Only the first converted row is used. If none matched, bubbleFieldData stays the
                // fresh object made above, so the field is saved as a new record.
                foreach (oSurfaceFieldData sfd in framework_library.utils.ConvertDataTableToList(filterTable, typeof(oSurfaceFieldData)))
                {
                    bubbleFieldData = sfd;
                    break;
                }
                // The ids are stamped on existing and new records alike, so every record points at
                // this field, surface and item.
                bubbleFieldData.surfaceFieldID = fieldBinder.field.recId;
                bubbleFieldData.surfaceId = surfaceItem.surfaceId;
                bubbleFieldData.surfaceItemId = surfaceItem.recId;
                // Fieldsets, labels and inactive fields skip value reading, but their record is
                // still added below with the ids just set.
                if (fieldBinder.field.surfaceFieldTypeId != (int)framework_business.pNums.FieldType.Fieldset && fieldBinder.field.surfaceFieldTypeId != (int)framework_business.pNums.FieldType.Label && fieldBinder.field.isActive)
                {
                    // Enum.ToObject does not fail on an undefined number, so an unknown type id
                    // falls through to the default case and leaves the record's values as loaded.
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), fieldBinder.field.surfaceFieldTypeId))
                    {

                        //textbox
                        case pNums.FieldType.Textbox:
                            // Every case finds its control by the field's surfaceFieldName; when
                            // the control is absent, the record keeps whatever values it was
                            // loaded with.
                            TextBox tb = (TextBox)pnlSurfaceForm.FindControl(fieldBinder.field.surfaceFieldName);
                            if (tb != null)
                            {
                                // A Lookup Field action takes the value from a stored procedure
                                // instead of the user's input and writes it back into the textbox,
                                // so the page shows what is saved.
                                if (fieldBinder.field.actionType == (int)pNums.eSurfaceActionType.arithmetic && fieldBinder.field.action == lookupControlAction.recId)
                                {
                                    //get value from control below
                                    List<oDynamicParam> paramList = new List<oDynamicParam>();
                                    // The procedure gets two named parameters: the field's recId
                                    // and the item's recId.
                                    oDynamicParam param = new oDynamicParam();
                                    param.paramDisplayName = "surfaceFieldId";
                                    param.paramObject = fieldBinder.field.recId;
                                    paramList.Add(param);

                                    oDynamicParam param2 = new oDynamicParam();
                                    param2.paramDisplayName = "surfaceItemId";
                                    param2.paramObject = surfaceItem.recId;
                                    paramList.Add(param2);                                   

                                    DataTable lookupControlTable = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", paramList, "pal_");
                                    if (lookupControlTable != null && lookupControlTable.Rows.Count > 0)
                                    {
                                        // Only the first column of the first row is used. No row,
                                        // or a null table, clears both the textbox and the saved
                                        // text.
                                        tb.Text = lookupControlTable.Rows[0][0].ToString();
                                        bubbleFieldData.surfaceFieldValueChar = tb.Text;
                                    }
                                    else
                                    {
                                        tb.Text = "";
                                        bubbleFieldData.surfaceFieldValueChar = "";
                                    }

                                }
                                else
                                {
                                    if (fieldBinder.field.isUnique)
                                    {
                                        // A duplicate aborts the whole save with false. The last
                                        // argument is false here and true in the integer case
                                        // below.
                                        if (IsDuplicate(bubbleFieldData.surfaceItemId, fieldBinder.field, tb.Text, false))
                                            return false;
                                    }
                                    bubbleFieldData.surfaceFieldValueChar = tb.Text;
                                    // Four fixed field names feed the registration email
                                    // variables; their text is still stored like any other.
                                    if (fieldBinder.field.surfaceFieldName == "PatientInformation_PatientDetails_FirstNames")
                                        firstName = tb.Text;
                                    if (fieldBinder.field.surfaceFieldName == "PatientInformation_PatientDetails_Surname")
                                        surName = tb.Text;
                                    if (fieldBinder.field.surfaceFieldName == "PatientInformation_PatientDetails_EmailAddress")
                                        email = tb.Text;
                                    if (fieldBinder.field.surfaceFieldName == "PatientInformation_PatientDetails_MobileNumber")
                                        mobile = tb.Text;
                                }

                            }
                            break;

                        //textboxint
                        case pNums.FieldType.TextBoxInt:
                            // Integer textboxes check, in order, the parent link field, a Sum
                            // aggregation, and otherwise the typed number.
                            TextBox tbi = (TextBox)pnlSurfaceForm.FindControl(fieldBinder.field.surfaceFieldName);
                            if (tbi != null)
                            {
                                // The parent link field stores this instance's ParentSurfaceItemId
                                // rather than the textbox text.
                                if (fieldBinder.field.surfaceFieldName == "ParentSurfaceItemId")
                                {
                                    if (fieldBinder.field.surfaceFieldName == "ParentSurfaceItemId")
                                    {
                                        bubbleFieldData.surfaceFieldValueNum = ParentSurfaceItemId;
                                    }
                                }
                                else if (fieldBinder.field.actionType == (int)pNums.eSurfaceActionType.aggregation && fieldBinder.field.action == aggregationAction.recId)
                                {
                                    //find the child app item to add up to this one
                                    //sum up all the grid items this field should be aggregated on
                                    //get the action source
                                    int sourceSurfaceId = 0;
                                    // Sum reads the source surface id from actionValue. When that
                                    // is not a number the case breaks, and the record keeps its
                                    // loaded value.
                                    if (!int.TryParse(fieldBinder.field.actionValue, out sourceSurfaceId))
                                        break;

                                // The sum is fetched for the source surface, the field id held in
                                // actionSource and this item's recId.
                                decimal aggregationSum = xData.GetSurfaceAggregationSum(sourceSurfaceId, fieldBinder.field.actionSource, surfaceItem.recId, false);

                                int sum = 0;
                                // The integer slot gets the sum truncated toward zero: 12.9
                                // becomes 12 and -3.7 becomes -3. A truncated value outside the
                                // int range fails TryParse, and 0 is stored.
                                decimal aggregationSumTruncate = Math.Truncate(aggregationSum);
                                if (!int.TryParse(aggregationSumTruncate.ToString(), out sum))
                                    sum = 0;
                                bubbleFieldData.surfaceFieldValueNum = sum;
                            }
                            else
                            {
                                if (fieldBinder.field.isUnique)
                                {
                                    // Same duplicate rule as the text case, with true passed as
                                    // the last argument.
                                    if (IsDuplicate(bubbleFieldData.surfaceItemId, fieldBinder.field, tbi.Text, true))
                                        return false;
                                }
                                int numberIntCheck = 0;
                                // Text that is not a whole number, including an empty box, is
                                // saved as 0.
                                int.TryParse(tbi.Text, out numberIntCheck);
                                bubbleFieldData.surfaceFieldValueNum = numberIntCheck;
                                // A controlled field keeps a running limit in controlledValue.
                                // When the entered number exceeds it, the limit is raised by one,
                                // not to the entered number, and the field definition is written
                                // at once: a limit of 5 with input 9 becomes 6. That write happens
                                // inside the loop, so it is already stored even if a later unique
                                // field makes the method return false.
                                if (fieldBinder.field.isControlled && numberIntCheck > Convert.ToInt32(fieldBinder.field.controlledValue))
                                {
                                    int controlledInt = 0;
                                    int.TryParse(fieldBinder.field.controlledValue, out controlledInt);
                                    controlledInt++;
                                    fieldBinder.field.controlledValue = controlledInt.ToString();
                                    xData.UpdateTyped("recId", fieldBinder.field.recId.ToString(), typeof(oSurfaceField), fieldBinder.field, "pal_");
                                }
                                // The patient number comes from the parsed integer, so "0042"
                                // becomes "42" and non-numeric text becomes "0".
                                if (fieldBinder.field.surfaceFieldName == "PatientInformation_PatientDetails_PatientNumber")
                                    patientNumber = numberIntCheck.ToString();
                            }
                        }
                            break;

                        //textboxdecimal
                        case pNums.FieldType.TextBoxDecimal:
                            // Decimal textboxes check a Sum aggregation first, then Divide, and
                            // otherwise parse the typed text.
                            TextBox tbd = (TextBox)pnlSurfaceForm.FindControl(fieldBinder.field.surfaceFieldName);
                            if (tbd != null)
                            {
                                // Same aggregation as the integer case, but the decimal sum is
                                // stored without truncation.
                                if (fieldBinder.field.actionType == (int)pNums.eSurfaceActionType.aggregation && fieldBinder.field.action == aggregationAction.recId)
                                {
                                    //find the child app item to add up to this one
                                    //sum up all the grid items this field should be aggregated on
                                    //get the action source
                                    int sourceSurfaceId = 0;
                                    if (!int.TryParse(fieldBinder.field.actionValue, out sourceSurfaceId))
                                        break;

                                    bubbleFieldData.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(sourceSurfaceId, fieldBinder.field.actionSource, surfaceItem.recId, false);
                                }
                                else if (fieldBinder.field.actionType == (int)pNums.eSurfaceActionType.arithmetic && fieldBinder.field.action == divideAction.recId)
                                {
                                    // Divide takes the dividend from the field whose recId equals
                                    // actionSource and the divisor from the field whose recId
                                    // equals actionValue. Both are parsed as decimals from their
                                    // textboxes, whatever their numeric textbox type, so 10 and 4
                                    // store 2.5.
                                    decimal? calcOne = null;
                                    decimal? calcTwo = null;
                                    // The whole field list is scanned even after both operands are
                                    // found, so if several fields matched, the last parsable one
                                    // would win.
                                    foreach (oSurfaceField f in bubbleFields)
                                    {
                                        int divisorFieldId = 0;
                                        // An unparsable actionValue leaves divisorFieldId at 0, so
                                        // the divisor guard below never matches and the stored
                                        // result is 0.
                                        int.TryParse(fieldBinder.field.actionValue, out divisorFieldId);
                                        decimal decim = 0;

                                        // Because this is an if-else, a field that is both source
                                        // and divisor only sets the dividend.
                                        if (f.recId == fieldBinder.field.actionSource)
                                        {
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), f.surfaceFieldTypeId))
                                            {
                                                case pNums.FieldType.Textbox:
                                                    TextBox tbdi = (TextBox)pnlSurfaceForm.FindControl(f.surfaceFieldName);
                                                    if (tbdi != null)
                                                    {
                                                        if (decimal.TryParse(tbdi.Text, out decim))
                                                            calcOne = decim;
                                                    }
                                                    break;
                                                case pNums.FieldType.TextBoxInt:
                                                case pNums.FieldType.TextBoxDecimal:
                                                    TextBox tbdec = (TextBox)pnlSurfaceForm.FindControl(f.surfaceFieldName);
                                                    if (tbdec != null)
                                                    {
                                                        if (decimal.TryParse(tbdec.Text, out decim))
                                                            calcOne = decim;
                                                    }
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        else if (divisorFieldId > 0 && f.recId == divisorFieldId)
                                        {
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), f.surfaceFieldTypeId))
                                            {
                                                case pNums.FieldType.Textbox:
                                                    TextBox tbc = (TextBox)pnlSurfaceForm.FindControl(f.surfaceFieldName);
                                                    if (tbc != null)
                                                    {
                                                        if (decimal.TryParse(tbc.Text, out decim))
                                                            calcTwo = decim;
                                                    }
                                                    break;
                                                case pNums.FieldType.TextBoxInt:
                                                case pNums.FieldType.TextBoxDecimal:
                                                    TextBox tbcdec = (TextBox)pnlSurfaceForm.FindControl(f.surfaceFieldName);
                                                    if (tbcdec != null)
                                                    {
                                                        if (decimal.TryParse(tbcdec.Text, out decim))
                                                            calcTwo = decim;
                                                    }
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }

                                    // A missing operand, unparsable text or a zero divisor all
                                    // leave the value at 0. In the success path, the break leaves
                                    // the switch before that assignment.
                                    if (calcOne != null && calcTwo != null)
                                    {
                                        if (calcTwo != 0)
                                        {
                                            // Decimal division keeps up to 28 significant digits,
                                            // so 1 / 3 stores 0.3333333333333333333333333333.
                                            bubbleFieldData.surfaceFieldValueDecimal = (decimal)calcOne / (decimal)calcTwo;
                                            break;
                                        }
                                    }
                                    //just to be safe
                                    bubbleFieldData.surfaceFieldValueDecimal = 0;

                                }
                                else
                                {
                                    // Invalid or empty text is stored as 0.
                                    decimal numberDecCheck = 0;
                                    decimal.TryParse(tbd.Text, out numberDecCheck);
                                    bubbleFieldData.surfaceFieldValueDecimal = numberDecCheck;
                                }

                            }
                            break;

                        //dropdown
                        case pNums.FieldType.Dropdown:
                            DropDownList ddl = (DropDownList)pnlSurfaceForm.FindControl(fieldBinder.field.surfaceFieldName);
                            if (ddl != null)
                            {
                                //is it a relational object?
                                if (fieldBinder.field.relationalObject.Length > 0 && fieldBinder.field.relationalObject != "0")
                                {
                                    // A relational dropdown stores text instead of a lookup id:
                                    // for oSurface the visible item text, otherwise the selected
                                    // value.
                                    if (fieldBinder.field.relationalObject == "oSurface" && ddl.SelectedItem != null)
                                        bubbleFieldData.surfaceFieldValueChar = ddl.SelectedItem.Text;
                                    else
                                        bubbleFieldData.surfaceFieldValueChar = ddl.SelectedValue.ToString();


                                }
                                else
                                {
                                    // Otherwise the selected value is stored as a lookup id, or 0
                                    // if it is not an integer. A companion textbox named "reason"
                                    // plus the field name supplies optional text.
                                    int selectedLookupIndex = 0;
                                    int.TryParse(ddl.SelectedValue, out selectedLookupIndex);
                                    bubbleFieldData.surfaceFieldLookupID = selectedLookupIndex;

                                    //reason with dropdown
                                    TextBox tbb = (TextBox)pnlSurfaceForm.FindControl("reason" + fieldBinder.field.surfaceFieldName);
                                    if (tbb != null)
                                        bubbleFieldData.surfaceFieldValueChar = tbb.Text; 
                                }

                            }
                            break;

                        //listbox
                        case pNums.FieldType.Multiselect:
                            ListBox lb = (ListBox)pnlSurfaceForm.FindControl(fieldBinder.field.surfaceFieldName);
                            if (lb != null)
                            {
                                // Selected values are joined with commas in list order, so values
                                // 3 and 7 give "3,7"; no selection gives an empty string.
                                string multiString = string.Empty;
                                foreach (ListItem li in lb.Items)
                                {
                                    if (li.Selected)
                                    {
                                        if (multiString == string.Empty)
                                            multiString = li.Value.ToString(); 
                                        else
                                            multiString += "," + li.Value;
                                    }
                                }

                                bubbleFieldData.surfaceFieldValueChar = multiString;
                            }
                            break;

                        //datepicker 
                        case pNums.FieldType.Datepicker:
                            TextBox dpbox = (TextBox)pnlSurfaceForm.FindControl(fieldBinder.field.surfaceFieldName);
                            if (dpbox != null)
                            {
                                // An empty box leaves the stored date as loaded. The raw text of
                                // the registration date field is kept for the email.
                                if (dpbox.Text != string.Empty)
                                    bubbleFieldData.surfaceFieldValueDate = utils.formatStringToDate(dpbox.Text);
                                if (fieldBinder.field.surfaceFieldName == "PatientInformation_PatientDetails_RegistrationDate")
                                    dateString = dpbox.Text;
                            }
                            break;

                        //checkbox
                        case pNums.FieldType.Checkbox:
                            CheckBox cb = (CheckBox)pnlSurfaceForm.FindControl(fieldBinder.field.surfaceFieldName);
                            if (cb != null)
                            {
                                if (fieldBinder.field.surfaceFieldName == "PatientInformation_PatientDetails_EmailSent")
                                {
                                    // The earlier state of the email-sent box is kept in mailSent.
                                    // The box and its stored value are set from the send result
                                    // after the loop.
                                    mailSent = cb.Checked;
                                    // The record reference itself is kept, so assigning to
                                    // emailSentData after the loop changes the entry already in
                                    // surfaceFieldObjs.
                                    emailSentData = bubbleFieldData;
                                    emailSentBox = cb;
                                }
                                // This checked state may be replaced by the send result after the
                                // loop.
                                bubbleFieldData.surfaceFieldValueBool = cb.Checked;
                            }
                            break;

                        //radio button
                        case pNums.FieldType.RadioButton:
                            RadioButtonList rbl = (RadioButtonList)pnlSurfaceForm.FindControl(fieldBinder.field.surfaceFieldName);
                            if (rbl != null)
                            {
                                // As with dropdowns, the selected value becomes a lookup id, or 0
                                // when it is not an integer, with optional reason text beside it.
                                int selectedIndex = 0;
                                int.TryParse(rbl.SelectedValue, out selectedIndex);
                                bubbleFieldData.surfaceFieldLookupID = selectedIndex;

                                //reason with radio button
                                TextBox tbr = (TextBox)pnlSurfaceForm.FindControl("reason" + fieldBinder.field.surfaceFieldName);
                                if (tbr != null)
                                    bubbleFieldData.surfaceFieldValueChar = tbr.Text; 
                            }
                            break;

                        //memo
                        case pNums.FieldType.Comment:
                            TextBox tbm = (TextBox)pnlSurfaceForm.FindControl(fieldBinder.field.surfaceFieldName);
                            if (tbm != null)
                            {
                                bubbleFieldData.surfaceFieldValueChar = tbm.Text;
                            }
                            break;

                        case pNums.FieldType.TextboxCalculated:
                            TextBox tbca = (TextBox)pnlSurfaceForm.FindControl(fieldBinder.field.surfaceFieldName);
                            if (tbca != null)
                            {
                                // Calculated textboxes support Divide, Lookup and Sum. The divide
                                // branch mirrors the decimal case but also writes the formatted
                                // result into the textbox.
                                if (fieldBinder.field.actionType == (int)pNums.eSurfaceActionType.arithmetic && fieldBinder.field.action == divideAction.recId)
                                {
                                    decimal? calcOne = null;
                                    decimal? calcTwo = null;
                                    foreach (oSurfaceField f in bubbleFields)
                                    {
                                        int divisorFieldId = 0;
                                        int.TryParse(fieldBinder.field.actionValue, out divisorFieldId);
                                        decimal decim = 0;

                                        if (f.recId == fieldBinder.field.actionSource)
                                        {
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), f.surfaceFieldTypeId))
                                            {
                                                case pNums.FieldType.Textbox:
                                                    TextBox tbdi = (TextBox)pnlSurfaceForm.FindControl(f.surfaceFieldName);
                                                    if (tbdi != null)
                                                    {
                                                        if (decimal.TryParse(tbdi.Text, out decim))
                                                            calcOne = decim;
                                                    }
                                                    break;
                                                case pNums.FieldType.TextBoxInt:
                                                case pNums.FieldType.TextBoxDecimal:
                                                    TextBox tbdec = (TextBox)pnlSurfaceForm.FindControl(f.surfaceFieldName);
                                                    if (tbdec != null)
                                                    {
                                                        if (decimal.TryParse(tbdec.Text, out decim))
                                                            calcOne = decim;
                                                    }
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        else if (divisorFieldId > 0 && f.recId == divisorFieldId)
                                        {
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), f.surfaceFieldTypeId))
                                            {
                                                case pNums.FieldType.Textbox:
                                                    TextBox tbc = (TextBox)pnlSurfaceForm.FindControl(f.surfaceFieldName);
                                                    if (tbc != null)
                                                    {
                                                        if (decimal.TryParse(tbc.Text, out decim))
                                                            calcTwo = decim;
                                                    }
                                                    break;
                                                case pNums.FieldType.TextBoxInt:
                                                case pNums.FieldType.TextBoxDecimal:
                                                    TextBox tbcdec = (TextBox)pnlSurfaceForm.FindControl(f.surfaceFieldName);
                                                    if (tbcdec != null)
                                                    {
                                                        if (decimal.TryParse(tbcdec.Text, out decim))
                                                            calcTwo = decim;
                                                    }
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }

                                    // When an operand is missing or the divisor is zero, the
                                    // textbox is blanked and no decimal value is assigned in this
                                    // branch.
                                    if (calcOne != null && calcTwo != null)
                                    {
                                        if (calcTwo != 0)
                                        {
                                            // Same ratio as the decimal case, but written back to
                                            // the textbox as formatted text. It is also placed on
                                            // the saved record, and the break skips
                                            // the blanking below.
                                            tbca.Text = utils.returnFormattedDecimal(((decimal)calcOne / (decimal)calcTwo).ToString(), false);
                                            bubbleFieldData.surfaceFieldValueDecimal = (decimal)calcOne / (decimal)calcTwo;
                                            break;
                                        }
                                    }
                                    //just to be safe
                                    tbca.Text = "";


                                }
                                else if (fieldBinder.field.actionType == (int)pNums.eSurfaceActionType.arithmetic && fieldBinder.field.action == lookupAction.recId)
                                {
                                    //get value from control below
                                    decimal lookupValue = 0;
                                    // Lookup parses the source field's textbox as a decimal; the
                                    // scan stops at the first field whose recId equals
                                    // actionSource.
                                    bool gotValue = false;

                                    foreach (oSurfaceField f in bubbleFields)
                                    {
                                        if (f.recId == fieldBinder.field.actionSource)
                                        {
                                            TextBox tblookup = (TextBox)pnlSurfaceForm.FindControl(f.surfaceFieldName);
                                            if (tblookup != null)
                                            {
                                                gotValue = decimal.TryParse(tblookup.Text, out lookupValue);
                                            }
                                            break;
                                        }
                                    }

                                    // With no parsable source value the case breaks and the record
                                    // keeps its loaded text; otherwise CalculateLookup turns the
                                    // number into the stored text.
                                    if (!gotValue)
                                        break;
                                    //find value
                                    bubbleFieldData.surfaceFieldValueChar = CalculateLookup(fieldBinder.field, lookupValue);
                                }
                                else if (fieldBinder.field.actionType == (int)pNums.eSurfaceActionType.aggregation && fieldBinder.field.action == aggregationAction.recId)
                                {
                                    //find the child app item to add up to this one
                                    //sum up all the grid items this field should be aggregated on
                                    //get the action source
                                    int sourceSurfaceId = 0;
                                    if (!int.TryParse(fieldBinder.field.actionValue, out sourceSurfaceId))
                                        break;

                                    bubbleFieldData.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(sourceSurfaceId, fieldBinder.field.actionSource, surfaceItem.recId, false); 
                                }
                                else
                                {
                                    // Without an action, the text is saved as a decimal when it
                                    // parses and as plain text otherwise, so only one of the two
                                    // slots is set.
                                    decimal decim = 0;
                                    if (decimal.TryParse(tbca.Text, out decim))
                                        bubbleFieldData.surfaceFieldValueDecimal = decim;
                                    else
                                        bubbleFieldData.surfaceFieldValueChar = tbca.Text;
                                }

                            }
                            break;

                        // An address is spread over six textboxes named with the suffixes 1 to 6
                        // and packed into one string. Each present part adds "~n~text~|~" and each
                        // missing part adds an empty "~|~", so part positions stay fixed; part 6
                        // has no trailing separator, as in "~1~12 Main Rd~|~~2~~|~...~6~text".
                        case pNums.FieldType.Address:
                            TextBox tbaf = (TextBox)pnlSurfaceForm.FindControl(fieldBinder.field.surfaceFieldName + "1");
                            TextBox tbas = (TextBox)pnlSurfaceForm.FindControl(fieldBinder.field.surfaceFieldName + "2");
                            TextBox tbac = (TextBox)pnlSurfaceForm.FindControl(fieldBinder.field.surfaceFieldName + "3");
                            TextBox tbapo = (TextBox)pnlSurfaceForm.FindControl(fieldBinder.field.surfaceFieldName + "4");
                            TextBox tbap = (TextBox)pnlSurfaceForm.FindControl(fieldBinder.field.surfaceFieldName + "5");
                            TextBox tbar = (TextBox)pnlSurfaceForm.FindControl(fieldBinder.field.surfaceFieldName + "6");
                            string completeAddress = string.Empty;
                            if (tbaf != null)
                                completeAddress += "~1~" + tbaf.Text + "~|~";
                            else
                                completeAddress += "~|~";
                            if (tbas != null)
                                completeAddress += "~2~" + tbas.Text + "~|~";
                            else
                                completeAddress += "~|~";
                            if (tbac != null)
                                completeAddress += "~3~" + tbac.Text + "~|~";
                            else
                                completeAddress += "~|~";
                            if (tbapo != null)
                                completeAddress += "~4~" + tbapo.Text + "~|~";
                            else
                                completeAddress += "~|~";
                            // An empty fifth part is saved as South Africa.
                            if (tbap != null)
                            {
                                if (tbap.Text == String.Empty)
                                    completeAddress += "~5~South Africa~|~";
                                else
                                    completeAddress += "~5~" + tbap.Text + "~|~";
                            }
                            else
                                completeAddress += "~|~";
                            // A missing sixth box adds nothing, leaving the string ending with
                            // part five's separator.
                            if (tbar != null)
                                completeAddress += "~6~" + tbar.Text;

                            if (completeAddress.Substring(completeAddress.Length - 4).Equals("~|~") && completeAddress.Length > 4)
                                completeAddress = completeAddress.Substring(0, completeAddress.Length - 4);


                            bubbleFieldData.surfaceFieldValueChar = completeAddress;
                            break;

                        case pNums.FieldType.CheckboxGroup:
                            // The alternate view uses a CheckBoxList and records each selected
                            // item as its value followed by "~R~~|~", so items 3 and 9 give
                            // "3~R~~|~9~R~~|~"; unselected items add nothing.
                            if (fieldBinder.field.alternateView)
                            {
                                //checkbox group
                                CheckBoxList cbl = (CheckBoxList)pnlSurfaceForm.FindControl(fieldBinder.field.surfaceFieldName);
                                if (cbl != null)
                                {
                                    string cbgString = "";
                                    foreach (ListItem li in cbl.Items)
                                    {
                                        if (li.Selected)
                                            cbgString += li.Value.ToString() + "~R~" + "~|~";
                                    }
                                    bubbleFieldData.surfaceFieldValueChar = cbgString;
                                }
                            }
                            else
                            {
                                //find the panel associated
                                Panel p = (Panel)pnlSurfaceForm.FindControl(fieldBinder.field.surfaceFieldName);
                                // The panel form writes one entry per checkbox, checked or not, so
                                // an entry's position matches the checkbox's order. A checked box
                                // gives the part of its ID after the last underscore, then "~R~",
                                // then the text of a textbox named with the ID plus "Text". So
                                // cb_4 checked with "x" and cb_5 unchecked give "4~R~x~|~~R~~|~".
                                if (p != null)
                                {
                                    string panelString = "";
                                    foreach (Control c in p.Controls)
                                    {
                                        // The exact type test skips every other control in the
                                        // panel, including types derived from CheckBox.
                                        if (c.GetType() == typeof(CheckBox))
                                        {
                                            CheckBox pcb = (CheckBox)c;
                                            if (pcb.Checked)
                                            {
                                                string selectedID = "";
                                                string selectedText = "";
                                                // A checked box with no underscore after its first
                                                // character still adds an entry, but with empty id
                                                // and text, the same as an unchecked one.
                                                if (pcb.ID.LastIndexOf("_") > 0)
                                                {
                                                    selectedID = pcb.ID.Substring(pcb.ID.LastIndexOf("_") + 1);
                                                    TextBox cbText = (TextBox)pcb.Parent.FindControl(pcb.ID + "Text");
                                                    if (cbText != null)
                                                        selectedText += cbText.Text;
                                                }
                                                panelString += selectedID + "~R~" + selectedText + "~|~";
                                            }
                                            else
                                                panelString += "~R~" + "~|~";
                                        }
                                    }
                                    bubbleFieldData.surfaceFieldValueChar = panelString;
                                }
                            }
                            break;

                        case pNums.FieldType.RadToolImage:
                            // Image fields hand a freshly made record to SetSurfaceControlState;
                            // the field's own bubbleFieldData is still added below with only its
                            // ids set here.
                            oSurfaceFieldData sfd = new oSurfaceFieldData();
                            sfd.surfaceId = surfaceItem.surfaceId;
                            sfd.surfaceItemId = surfaceItem.recId;
                            sfd.surfaceFieldID = fieldBinder.field.recId;
                            ArrayList imageFieldData = new ArrayList();
                            imageFieldData.Add(sfd);
                            SetSurfaceControlState(surfaceItem, imageFieldData, fieldBinder.field, null);
                            break;

                        default:
                            break;
                    }
                }
                // Added whether or not a value was read, so skipped fields and fields with no
                // control still get a saved record.
                surfaceFieldObjs.Add(bubbleFieldData);
            }

            // The registration email is attempted only for a signed-in patient whose email-sent
            // state is still false, so a box that is already checked prevents a second send.
            if (utils.verifySession("user"))
            {
                oUser thisUser = (oUser)Session["user"];
                if (thisUser.userType == (int)pNums.eUser.patient)
                {
                    if (!mailSent)
                        mailSent = SendRegistrationEmail(firstName, surName, email, patientNumber, mobile, dateString);
                }
            }
            // When there is no email-sent checkbox, the send result is kept only in mailSent.
            if (emailSentData != null)
            {
                emailSentData.surfaceFieldValueBool = mailSent;
                emailSentBox.Checked = mailSent;
            }

            foreach (oSurfaceFieldData sfd in surfaceFieldObjs)
                sfd.surfaceItemId = surfaceItem.recId;

            // All records are written in one call after the loop, and only then is the item passed
            // to SaveSurfaceItemToQueryTable.
            xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), surfaceFieldObjs, "pal_");
            xData.SaveSurfaceItemToQueryTable(surfaceItem.surfaceId, surfaceItem.recId, false, false);

            return true;
    }


    /// <summary>
    /// Shows the current child item under this control's parent. The control file for the child's
    /// surface is generated if missing, loaded, given this instance's parent and child-item
    /// properties, and placed into the parent's placeholder, replacing what was there. Nothing is
    /// shown when ChildAppItem is null or the placeholder is not found, and any exception is logged
    /// before the response redirects to the error page.
    /// </summary>
    private void PersistChildApp()
    {
        try
        {


            if (ChildAppItem != null)
            {
                // The criteria select surfaces whose recId equals the child item's surfaceId; the
                // loop runs once for each record returned.
                ICollection surfaceColl = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", ChildAppItem.surfaceId.ToString(), "", "pal_");
                foreach (oSurface childApp in surfaceColl)
                {
                    // BuildControl has to run before LoadControl when the .ascx is absent, because
                    // LoadControl reads the file at that path.
                    if (!File.Exists(Server.MapPath(surfacePath + childApp.name + ".ascx")))
                        BuildControl(childApp);
                    // The cast requires the generated control to implement ISurfaceBase; otherwise
                    // it throws and the catch below handles it.
                    ISurfaceBase childBubble = (ISurfaceBase)LoadControl(surfacePath + childApp.name + ".ascx");
                    // The ID joins the surface name and the item recId, so different child items
                    // get different control IDs.
                    childBubble.ID = childApp.name + ChildAppItem.recId;
                    childBubble.SurfaceApp = childApp;
                    // The child's parent ids are this control's item and surface. They are set
                    // before ReloadControl so the child has them when it reloads.
                    childBubble.ParentSurfaceItemId = SurfaceAppItemId;
                    childBubble.ParentSurfaceId = SurfaceApp.recId;
                    childBubble.SurfaceAppItem = ChildAppItem;
                    childBubble.SurfaceAppItemId = ChildAppItem.recId;
                    childBubble.IsClone = ChildIsClone;
                    childBubble.IsChildSurface = true;

                    // The child's modal panel, when it has one, is hidden inside the parent.
                    Panel modalPanel = (Panel)childBubble.FindControl("pnlSurfaceFieldModal");
                    if (modalPanel != null)
                        modalPanel.Visible = false;

                    string subName = string.Empty;
                    // When this control is itself a child, its own child goes into the
                    // placeholders ending in Sub and is flagged as a sub child.
                    if (IsChildSurface)
                    {
                        subName = "Sub";
                        childBubble.IsSubChildSurface = true;
                    }

                    // These lookups use as, so a missing placeholder yields null and skips the
                    // block; the title and update panel are used without their own checks.
                    PlaceHolder childPlaceholder = this.Parent.FindControl("plcChildApp" + subName) as PlaceHolder;
                    Label childTitle = this.Parent.FindControl("lblChildAppTitle" + subName) as Label;
                    UpdatePanel childUpdatePanel = this.Parent.FindControl("upChildApp" + subName) as UpdatePanel;
                    if (childPlaceholder != null)
                    {
                        // Clearing first leaves exactly one child control in the placeholder.
                        childPlaceholder.Controls.Clear();
                        childPlaceholder.Controls.Add(childBubble);
                        // childTitle and childUpdatePanel are assumed to be present whenever the
                        // placeholder is present.
                        childTitle.Text = childApp.surface;
                        // ReloadControl runs only after the control is in the placeholder; then
                        // the update panel is refreshed and the child grid rebound.
                        childBubble.ReloadControl(ChildAppItem, ChildIsView, ChildIsNew, true);
                        childUpdatePanel.Update();

                        BindChildGrid(childApp);
                    }
                }
                
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false means Redirect does not end the response at once, so the rest of the
            // request still runs after it.
            Response.Redirect("/error", false);
        }
    }

}
