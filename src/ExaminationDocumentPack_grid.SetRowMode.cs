/*
 * Switches one repeater row of a grid between edit and display mode, and in the same pass moves
 * field values between stored records, the row's input controls and its display labels. In edit
 * mode the stored values of the surface item are read from the field-data table into the inputs
 * and labels. In display mode the values now in the inputs are parsed into oSurfaceFieldData
 * records. The header cells and the action links of this row and of the other rows are toggled
 * with the noShow CSS class, so while one row is edited the others lose their edit, delete and
 * view links. Every field that yields a record adds it to the caller's surfaceData list, and
 * controls are found by IDs built from the field name, so the markup must use the same prefixes.
 */
using System;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Linq;
using System.Globalization;
using framework_business;
using framework_library;
using Telerik.Web.UI;

public partial class controls_surface_custom_ExaminationDocumentPack_grid : framework_business.ISurfaceBase
{




    /// <summary>
    /// Preconditions: repeaterItem must sit directly in a Repeater, because its Parent is cast to
    /// one, and surfaceItem supplies the surfaceId and recId used to load records. With editMode
    /// true, stored data fills the inputs. With false, the inputs are read back into loaded or new
    /// records, which are appended to surfaceData. Any exception is handled inside, so the caller
    /// never sees one.
    /// </summary>
    private void SetRowMode(RepeaterItem repeaterItem, oSurfaceItem surfaceItem, bool editMode, ref ArrayList surfaceData)
    {
        // The try covers the whole method, so a failed cast, a missing index or a Convert call on
        // unexpected stored text all end in the catch at the bottom.
        try
        {

            // Field definitions for the whole surface, selected by surfaceId; the criteria and
            // ordering arguments are passed to xData as they stand.
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString(), "sequence", "pal_", false);

            // Stored values for this one surface item, matched on both surfaceId and
            // surfaceItemId; rows of all its fields come back in one table and are split per field
            // in the loop below.
            DataTable surfaceFieldDataTable = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", surfaceItem.surfaceId + "," + surfaceItem.recId, "recId", "pal_", false);
            DataTable innerDT = new DataTable();
            // Clone copies only the column schema, so innerDT starts empty but accepts the
            // filtered rows of the table above.
            innerDT = surfaceFieldDataTable.Clone();

            Label lblValue = null;
            LinkButton linkEdit = null;
            LinkButton lnkUpdate = null;
            LinkButton lnkRemove = null;
            LinkButton lnkCancel = null;
            LinkButton lnkView = null;
            // The row's link buttons are found by fixed IDs; any that the item template lacks stay
            // null and the checks below skip them.
            linkEdit = (LinkButton)repeaterItem.FindControl("lnkEdit");
            lnkUpdate = (LinkButton)repeaterItem.FindControl("lnkSaveRow");
            lnkRemove = (LinkButton)repeaterItem.FindControl("lnkRemove");
            lnkCancel = (LinkButton)repeaterItem.FindControl("lnkCancel");
            lnkView = (LinkButton)repeaterItem.FindControl("lnkView");

            // The header cells are searched from the first child of the Repeater's first control,
            // which is the header item when the Repeater has a header template; if the cells are
            // not found, the header text is left unchanged.
            HtmlTableCell thEdit = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell thDelete = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thDelete");


            // While editing, the header reads Save and Cancel, and the row shows only its save and
            // cancel links, hiding its edit, delete and view links.
            if (editMode)
            {
                if (thEdit != null)
                    thEdit.InnerText = "Save";

                if (thDelete != null)
                    thDelete.InnerText = "Cancel";

                if (lblValue != null)
                    lblValue.AddCssClass("noShow");

                /*EDIT */
                if (linkEdit != null)
                    linkEdit.AddCssClass("noShow");

                /*SAVE*/
                if (lnkUpdate != null)
                    lnkUpdate.RemoveCssClass("noShow");

                /*DELETE*/
                if (lnkRemove != null)
                    lnkRemove.AddCssClass("noShow");

                /*CANCEL*/
                if (lnkCancel != null)
                    lnkCancel.RemoveCssClass("noShow");

                /*VIEW*/
                if (lnkView != null)
                    lnkView.AddCssClass("noShow");
            }
            else
            {
                // Leaving edit mode restores the Edit and Delete header text and swaps the links
                // back, hiding save and cancel.
                if (thEdit != null)
                    thEdit.InnerText = "Edit";

                if (thDelete != null)
                    thDelete.InnerText = "Delete";

                if (lblValue != null)
                    lblValue.RemoveCssClass("noShow");

                /*EDIT*/
                if (linkEdit != null)
                    linkEdit.RemoveCssClass("noShow");

                /*SAVE */
                if (lnkUpdate != null)
                    lnkUpdate.AddCssClass("noShow");

                /*DELETE*/
                if (lnkRemove != null)
                    lnkRemove.RemoveCssClass("noShow");

                /*CANCEL*/
                if (lnkCancel != null)
                    lnkCancel.AddCssClass("noShow");

                /*VIEW*/
                if (lnkView != null)
                    lnkView.RemoveCssClass("noShow");
            }


            // Every other row of the same Repeater loses its edit, delete and view links while
            // this row is being edited, so no second row can be started from those links. Leaving
            // edit mode shows them on all other rows again.
            foreach (RepeaterItem ri in ((Repeater)repeaterItem.Parent).Items)
            {
                if (ri != repeaterItem)
                {
                    LinkButton lnkEditOther = (LinkButton)ri.FindControl("lnkEdit");
                    LinkButton lnkDeleteOther = (LinkButton)ri.FindControl("lnkRemove");
                    LinkButton lnkViewOther = (LinkButton)ri.FindControl("lnkView");

                    if (editMode)
                    {
                        if (lnkEditOther != null)
                            lnkEditOther.AddCssClass("noShow");

                        if (lnkDeleteOther != null)
                            lnkDeleteOther.AddCssClass("noShow");

                        if (lnkViewOther != null)
                            lnkViewOther.AddCssClass("noShow");
                    }
                    else
                    {
                        if (lnkEditOther != null)
                            lnkEditOther.RemoveCssClass("noShow");

                        if (lnkDeleteOther != null)
                            lnkDeleteOther.RemoveCssClass("noShow");

                        if (lnkViewOther != null)
                            lnkViewOther.RemoveCssClass("noShow");
                    }
                }
            }

            



            foreach (oSurfaceField field in surfaceFields)
            {
                // innerDT is reused for every field, so it is cleared first; otherwise rows of the
                // previous field would be read as this field's value.
                innerDT.Clear();
                // Keeps only the stored rows for this field. If the field has no stored rows,
                // innerDT stays empty, and an active grid field gets a new record below.
                surfaceFieldDataTable.AsEnumerable().Where(r => r.Field<int>("surfaceFieldId") == field.recId).CopyToDataTable(innerDT, LoadOption.OverwriteChanges);
                // The field's rows become records. In edit mode these records carry the stored
                // values, and in display mode their values are overwritten from the inputs below.
                List<oSurfaceFieldData> fieldItems = utils.ConvertDataTableToList(innerDT, typeof(oSurfaceFieldData)).Cast<oSurfaceFieldData>().ToList();
                // A blank record is created only for an active grid field with no stored rows; any
                // other field without rows adds nothing to surfaceData.
                if (fieldItems.Count == 0 && field.isGrid && field.isActive)
                    fieldItems.Add(new oSurfaceFieldData());
                // Only the first record is handled, because the break after surfaceData.Add ends
                // this loop after one pass. This matches the edit branches, which all read
                // innerDT.Rows[0].
                foreach (oSurfaceFieldData fieldData in fieldItems)
                {
                    // The keys come from the field and the surface item, so a new record is tied
                    // to this row and a loaded record keeps matching keys.
                    fieldData.surfaceFieldID = field.recId;
                    fieldData.surfaceId = surfaceItem.surfaceId;
                    fieldData.surfaceItemId = surfaceItem.recId;

                    // The field's display label is hidden while editing and shown otherwise; the
                    // same control is found again below as lblOtherValue.
                    lblValue = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);
                    if (editMode)
                    {
                        if (lblValue != null)
                            lblValue.AddCssClass("noShow");
                    }
                    else
                    {
                        if (lblValue != null)
                            lblValue.RemoveCssClass("noShow");
                    }

                    // Because && binds tighter than ||, this reads as (an active grid field whose
                    // type is not in the excluded list) or (the field named ParentSurfaceItemId).
                    // So that field is handled even when it is inactive or not a grid field.
                    // Excluded types, such as labels, files, tabs and calculated fields, get no
                    // control handling, but their record is still added below.
                    if (field.isGrid && field.isActive && field.surfaceFieldTypeId != (int)pNums.FieldType.Confirm_Delete &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.TemplateFields &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.File &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.FILES &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.GRID_PLACEHOLDER &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.Grid &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.Image &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.LabelHideShow &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.Label &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.NEWLINE &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.NotifyType &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.SendEmail &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.URL &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.Notify &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.Tab &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.Calculated &&
                            field.surfaceFieldTypeId != (int)pNums.FieldType.TABLEGrid || field.surfaceFieldName=="ParentSurfaceItemId"
                        )
                    {
                        // lblSort is a second label per field that receives the same text as the
                        // display label; the cases below write to both without checking for null,
                        // so the template needs both for every handled field.
                        Label lblSort = (Label)repeaterItem.FindControl("lblToSort" + field.surfaceFieldName);
                        Label lblOtherValue = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);

                        // The stored integer is turned into the FieldType enum. Types without a
                        // case here, and numbers matching no member, leave the controls untouched.
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                        {
                            // Edit mode copies the stored text into the textbox and shows it
                            // HTML-encoded in both labels; display mode takes the posted text into
                            // the record and shows it encoded.
                            case pNums.FieldType.EmailInput:
                                TextBox textbox = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);

                                if (textbox != null)
                                {
                                    if (editMode)
                                    {
                                        textbox.RemoveCssClass("noShow");
                                        // With no stored row the value stays empty, so a new
                                        // record starts with a blank textbox.
                                        string valueChar = string.Empty;
                                        string value = string.Empty;
                                        if (innerDT.Rows.Count > 0)
                                            valueChar = innerDT.Rows[0]["surfaceFieldValueChar"].ToString();

                                        value = valueChar;

                                        textbox.Text = value;
                                        lblOtherValue.Text = System.Web.HttpUtility.HtmlEncode(value);
                                        lblSort.Text = System.Web.HttpUtility.HtmlEncode(value);
                                    }
                                    else
                                    {
                                        // In display mode the value comes from the posted textbox,
                                        // not from the database; this is how an edited row's input
                                        // reaches surfaceData.
                                        textbox.AddCssClass("noShow");
                                        fieldData.surfaceFieldValueChar = textbox.Text;

                                        lblOtherValue.Text = System.Web.HttpUtility.HtmlEncode(fieldData.surfaceFieldValueChar);
                                        lblSort.Text = System.Web.HttpUtility.HtmlEncode(fieldData.surfaceFieldValueChar);
                                    }
                                }
                                break;

                            // This type is edited through a TextBox carrying the field's name and
                            // is kept in surfaceFieldValueNum.
                            case pNums.FieldType.DropDown:
                                int i = 0;
                                TextBox textboxValue = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (textboxValue != null)
                                {
                                    if (editMode)
                                    {
                                        textboxValue.RemoveCssClass("noShow");
                                        string numValue = string.Empty;
                                        if (innerDT.Rows.Count > 0)
                                            numValue = innerDT.Rows[0]["surfaceFieldValueNum"].ToString();

                                        // The stored number is shown as the DataTable formats it,
                                        // without encoding.
                                        textboxValue.Text = numValue;
                                        lblOtherValue.Text = numValue;
                                        lblSort.Text = numValue;
                                    }
                                    else
                                    {
                                        textboxValue.AddCssClass("noShow");
                                        // Parsing uses the current culture and allows group
                                        // separators, so in a culture whose group separator is a
                                        // comma, "1,234" becomes 1234. Text that does not parse
                                        // leaves i at 0, and 0 is stored.
                                        int.TryParse(textboxValue.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out i);
                                        fieldData.surfaceFieldValueNum = i;
                                        lblOtherValue.Text = fieldData.surfaceFieldValueNum.ToString();
                                        lblSort.Text = fieldData.surfaceFieldValueNum.ToString();
                                    }
                                }

                                break;

                            // A currency field whose textbox sits in an HtmlGenericControl is
                            // toggled by rewriting the class of that wrapper and of the label's
                            // parent. Every other decimal field toggles the textbox itself.
                            case pNums.FieldType.DecimalInput_Standalone:
                                textbox = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (textbox != null)
                                {
                                    // The parent check compares exact types, so a wrapper of a
                                    // derived control type goes to the plain branch.
                                    if (field.isCurrency && textbox.Parent.GetType() == typeof(HtmlGenericControl))
                                    {
                                        HtmlGenericControl placeHolder = (HtmlGenericControl)textbox.Parent; // input_group
                                        HtmlGenericControl lblPlaceHolder = (HtmlGenericControl)lblOtherValue.Parent;

                                        // This break leaves the whole switch, so no control is
                                        // changed, but the record is still added below.
                                        if (placeHolder == null || lblPlaceHolder == null)
                                            break;

                                        if (editMode)
                                        {
                                            // The class attribute is removed before it is added,
                                            // so each wrapper ends up with exactly the listed
                                            // classes.
                                            placeHolder.Attributes.Remove("class");
                                            placeHolder.Attributes.Add("class", "input-group");

                                            lblPlaceHolder.Attributes.Remove("class");
                                            lblPlaceHolder.Attributes.Add("class", "input-group noShow");

                                            string valueDecimal = string.Empty;
                                            string valueText = string.Empty;
                                            // The decimal is shown as the DataTable formats it for
                                            // the current culture, which is the same culture used
                                            // to parse it back in display mode.
                                            if (innerDT.Rows.Count > 0)
                                                valueDecimal = innerDT.Rows[0]["surfaceFieldValueDecimal"].ToString();

                                            valueText = valueDecimal;

                                            string newValue = valueText;
                                            textbox.Text = newValue;
                                            lblOtherValue.Text = newValue;
                                            lblSort.Text = newValue;
                                        }
                                        else
                                        {
                                            placeHolder.Attributes.Remove("class");
                                            placeHolder.Attributes.Add("class", "input-group noShow");

                                            lblPlaceHolder.Attributes.Remove("class");
                                            lblPlaceHolder.Attributes.Add("class", "input-group");

                                            decimal decimalValue = 0;
                                            // An empty or unparsable entry stores 0, and both
                                            // labels then show utils.returnFormattedDecimal of the
                                            // stored value.
                                            decimal.TryParse(textbox.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimalValue);
                                            fieldData.surfaceFieldValueDecimal = decimalValue;
                                            lblOtherValue.Text = utils.returnFormattedDecimal(Convert.ToString(fieldData.surfaceFieldValueDecimal), false);
                                            lblSort.Text = utils.returnFormattedDecimal(Convert.ToString(fieldData.surfaceFieldValueDecimal), false);
                                        }
                                    }
                                    else
                                    {
                                        if (editMode)
                                        {
                                            textbox.RemoveCssClass("noShow");
                                            string valueChar = string.Empty;
                                            if (innerDT.Rows.Count > 0)
                                                valueChar = innerDT.Rows[0]["surfaceFieldValueDecimal"].ToString();

                                            textbox.Text = valueChar;
                                            lblOtherValue.Text = valueChar;
                                            lblSort.Text = valueChar;
                                        }
                                        else
                                        {
                                            textbox.AddCssClass("noShow");
                                            decimal decimalValue = 0;
                                            // This overload parses with the current culture's
                                            // defaults; as in the currency branch, a failure
                                            // stores 0.
                                            decimal.TryParse(textbox.Text, out decimalValue);
                                            fieldData.surfaceFieldValueDecimal = decimalValue;
                                            lblOtherValue.Text = utils.returnFormattedDecimal(Convert.ToString(fieldData.surfaceFieldValueDecimal), false);
                                            lblSort.Text = utils.returnFormattedDecimal(Convert.ToString(fieldData.surfaceFieldValueDecimal), false);
                                        }
                                    }
                                }
                                break;

                            // A lookup field uses four controls: a wrapper div, the dropdown, an
                            // optional reason textbox, and a "sel" textbox that carries the chosen
                            // id between edit and display. Without the dropdown, the div or the
                            // sel box, the field is left as it is.
                            case pNums.FieldType.Lookup_Standalone:
                                HtmlGenericControl htmlBlock = (HtmlGenericControl)repeaterItem.FindControl("div" + field.surfaceFieldName);
                                DropDownList ddList = (DropDownList)repeaterItem.FindControl(field.surfaceFieldName);
                                TextBox reasonBox = (TextBox)repeaterItem.FindControl("reason" + field.surfaceFieldName);
                                TextBox selected = (TextBox)repeaterItem.FindControl("sel" + field.surfaceFieldName);
                                if (ddList != null && htmlBlock != null && selected != null)
                                {
                                    if (editMode)
                                    {
                                        string valueChar = string.Empty;
                                        string value = string.Empty;
                                        if (innerDT.Rows.Count > 0)
                                            valueChar = innerDT.Rows[0]["surfaceFieldLookupID"].ToString();

                                        // The stored id text may hold several comma-separated ids.
                                        // Reversing and taking the first keeps the last one, so
                                        // "3,7" gives "7", and an empty value gives "".
                                        List<string> lookupIDs = valueChar.Split(',').Reverse().Distinct().ToList();
                                        if (lookupIDs.Count > 0)
                                            value = lookupIDs[0].Replace(",,,,", "").Replace(",,,,,", "");

                                        // The dropdown is set only when the id is one of its item
                                        // values; otherwise its selection stays as rendered, but
                                        // the id is still written to the sel box.
                                        if (ddList.Items.FindByValue(value) != null)
                                        {
                                            ddList.ClearSelection();
                                            ddList.Items.FindByValue(value).Selected = true;
                                            // The else pairs with the inner if. The reason box is
                                            // enabled and filled only when the loaded record
                                            // already has text, and is disabled and emptied
                                            // otherwise. A missing reason box skips both.
                                            if (reasonBox != null)
                                                if (fieldData.surfaceFieldValueChar != string.Empty)
                                                {
                                                    string lookupValueChar = fieldData.surfaceFieldValueChar;
                                                    string lookupValue = string.Empty;
                                                    lookupValue = lookupValueChar;

                                                    reasonBox.Enabled = true;
                                                    reasonBox.Text = lookupValue;
                                                }
                                                else
                                                {
                                                    reasonBox.Enabled = false;
                                                    reasonBox.Text = string.Empty;
                                                }
                                        }


                                        // The sel box keeps the id, so display mode can recover it
                                        // when the dropdown gives no usable value.
                                        selected.Text = value;
                                        // Removing the class attribute shows the lookup block
                                        // while editing.
                                        htmlBlock.Attributes.Remove("class");

                                    }
                                    else
                                    {
                                        htmlBlock.Attributes.Add("class", "noShow");
                                        int lookupID = 0;
                                        // A non-numeric or empty SelectedValue fails to parse and
                                        // leaves lookupID at 0.
                                        int.TryParse(ddList.SelectedValue, out lookupID);
                                        // When the dropdown gives 0 or less, or the same id the
                                        // record already holds, the id is read back from the last
                                        // comma-separated entry of the sel box. For example,
                                        // dropdown "0" with sel "5" yields 5.
                                        if (lookupID <= 0 || lookupID == fieldData.surfaceFieldLookupID)
                                        {//Value not in ddlist or hasnt changed
                                            string valueChar = string.Empty;
                                            List<string> decimalValues = selected.Text.Split(',').Reverse().Distinct().ToList();
                                            if (decimalValues.Count > 0)
                                                valueChar = decimalValues[0].Replace(",,,,", "").Replace(",,,,,", "");
                                            else
                                                valueChar = string.Empty;

                                            int.TryParse(valueChar, out lookupID);
                                        }

                                        // A positive id is stored. Typed reason text is kept and
                                        // shown in the labels; without it, the reason is cleared
                                        // and the labels show the encoded item text, or nothing if
                                        // the id is not in the list.
                                        if (lookupID > 0)
                                        {
                                            fieldData.surfaceFieldLookupID = lookupID;
                                            if (reasonBox != null && reasonBox.Text != string.Empty)
                                            {
                                                fieldData.surfaceFieldValueChar = reasonBox.Text;

                                                lblOtherValue.Text = System.Web.HttpUtility.HtmlEncode(reasonBox.Text);
                                                lblSort.Text = System.Web.HttpUtility.HtmlEncode(reasonBox.Text);
                                            }
                                            else
                                            {
                                                lblOtherValue.Text = ddList.Items.FindByValue(lookupID.ToString()) != null ? System.Web.HttpUtility.HtmlEncode(ddList.Items.FindByValue(lookupID.ToString()).Text) : string.Empty;
                                                lblSort.Text = ddList.Items.FindByValue(lookupID.ToString()) != null ? System.Web.HttpUtility.HtmlEncode(ddList.Items.FindByValue(lookupID.ToString()).Text) : string.Empty;
                                                fieldData.surfaceFieldValueChar = string.Empty;
                                            }
                                        }
                                        else
                                        {
                                            // With no usable id, both the id and the reason are
                                            // cleared and the labels emptied.
                                            fieldData.surfaceFieldLookupID = 0;
                                            lblOtherValue.Text = string.Empty;
                                            lblSort.Text = string.Empty;
                                            fieldData.surfaceFieldValueChar = string.Empty;
                                        }
                                    }
                                }

                                break;

                            // Multi-select values pass from display to edit through the label
                            // text. Edit mode selects the items whose trimmed text equals one of
                            // the ';'-separated parts of the label, so "Red; Blue" selects Red and
                            // Blue.
                            case pNums.FieldType.MultiSelect:
                                ListBox listBox = (ListBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (listBox != null)
                                {
                                    if (editMode)
                                    {
                                        // Matching is on item text, not value, and against the
                                        // label as last set, not against the stored record.
                                        string lblValues = lblOtherValue.Text;
                                        listBox.ClearSelection();
                                        foreach (string valueCheck in lblValues.Split(';'))
                                        {
                                            foreach (ListItem item in listBox.Items)
                                            {
                                                if (item.Text.Trim() == valueCheck.Trim())
                                                    item.Selected = true;
                                            }
                                        }
                                        // Visible is used here instead of the noShow class, so
                                        // outside edit mode the list box is not rendered at all.
                                        listBox.Visible = true;
                                    }
                                    else
                                    {
                                        // The list box keeps its posted selection while hidden,
                                        // which is what the loop below reads.
                                        listBox.Visible = false;
                                        // Selected values are stored joined with "," and their
                                        // texts shown joined with "; ", which edit mode reads back.
                                        List<string> selectedValues = new List<string>();
                                        List<string> selectedTexts = new List<string>();
                                        foreach (ListItem li in listBox.Items)
                                        {
                                            if (li.Selected)
                                            {
                                                selectedValues.Add(li.Value);
                                                selectedTexts.Add(li.Text.Trim());
                                            }
                                        }
                                        fieldData.surfaceFieldValueChar = string.Join(",", selectedValues);
                                        lblOtherValue.Text = string.Join("; ", selectedTexts);
                                        lblSort.Text = lblOtherValue.Text;
                                    }
                                }
                                break;

                            // The wrapper div is looked up with the "dvdt" prefix and is toggled
                            // together with the date textbox.
                            case pNums.FieldType.Date:
                                HtmlGenericControl div = (HtmlGenericControl)repeaterItem.FindControl("dvdt" + field.surfaceFieldName);
                                TextBox dateTextbox = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (dateTextbox != null)
                                {
                                    // The format follows the field's date type: year only, month
                                    // name and year, or day/month/year for any other type.
                                    string fmt = "";
                                    if (field.surfaceDateTypeId == pNums.SurfaceDateType.EpiDateYEAR)
                                        fmt = "yyyy";
                                    else if (field.surfaceDateTypeId == pNums.SurfaceDateType._EpiDateMONTH)
                                        fmt = "MMMM yyyy";
                                    else
                                        fmt = "dd/MM/yyyy";

                                    if (editMode)
                                    {
                                        div.Attributes.Remove("class");
                                        div.Attributes.Add("class", "input-group date ");
                                        dateTextbox.RemoveCssClass("noShow");
                                        // The startup script is registered under one fixed key and
                                        // the page type, so several date fields on the page
                                        // register it once per request.
                                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myGridDatePicker", "SetDatePicker();", true);
                                        string value = string.Empty;

                                        // The starting value is the current date or the field's
                                        // configured default; a non-empty stored date then
                                        // replaces it.
                                        if (field.defaultToCurrent)
                                            value = DateTime.Now.ToString(fmt);
                                        else if (field.defaultValue != "")
                                            value = field.defaultValue;
                                        else
                                            value = "";

                                        // The stored value is turned into text and parsed again
                                        // with Convert.ToDateTime, so the current culture must
                                        // read back its own date text.
                                        if (innerDT.Rows.Count > 0)
                                            if (innerDT.Rows[0]["surfaceFieldValueDate"].ToString() != string.Empty)
                                                value = Convert.ToDateTime(innerDT.Rows[0]["surfaceFieldValueDate"].ToString()).ToString(fmt);

                                        string newDate = value;
                                        dateTextbox.Text = newDate;
                                        lblOtherValue.Text = newDate;
                                        lblSort.Text = newDate;
                                    }
                                    else
                                    {
                                        div.Attributes.Remove("class");
                                        div.Attributes.Add("class", "input-group date noShow");
                                        dateTextbox.AddCssClass("noShow");
                                        // An empty date box leaves the record's date and both
                                        // labels unchanged.
                                        if (dateTextbox.Text != string.Empty)
                                        {
                                            // As with lookups, only the last comma-separated entry
                                            // of the box is used.
                                            List<string> dateValues = dateTextbox.Text.Split(',').Reverse().Distinct().ToList();
                                            // The inner if owns the else. A year-only field gets
                                            // "/01/01" appended, so the typed year becomes the
                                            // first day of that year before
                                            // utils.formatStringToDate converts it; other date
                                            // types pass the text on unchanged.
                                            if (dateValues.Count > 0)
                                                if (field.surfaceDateTypeId == pNums.SurfaceDateType.EpiDateYEAR)
                                                    fieldData.surfaceFieldValueDate = utils.formatStringToDate(dateValues[0].Replace(",,,,", "").Replace(",,,,,", "") + "/01/01");
                                                else
                                                    fieldData.surfaceFieldValueDate = utils.formatStringToDate(dateValues[0].Replace(",,,,", "").Replace(",,,,,", ""));

                                            // The labels are rebuilt from the converted date in
                                            // the field's format, so they show the stored value,
                                            // not the raw typed text.
                                            lblOtherValue.Text = fieldData.surfaceFieldValueDate.ToString(fmt);
                                            lblSort.Text = fieldData.surfaceFieldValueDate.ToString(fmt);
                                        }
                                    }
                                }
                                break;

                            // This type can appear as either a server CheckBox or an
                            // HtmlInputCheckBox, and each has its own branch below.
                            case pNums.FieldType.Checkbox_inc_BOOL:

                                // The control type is checked by class name because the same field
                                // can be rendered as a server CheckBox or as an HtmlInputCheckBox.
                                // If the control is missing, the field is skipped.
                                if (repeaterItem.FindControl(field.surfaceFieldName) == null)
                                    break;
                                // The class name must match exactly, so a control of a derived
                                // class matches neither branch and the field is skipped.
                                if (repeaterItem.FindControl(field.surfaceFieldName).GetType().Name == "CheckBox")
                                {
                                    CheckBox checkbox = (CheckBox)repeaterItem.FindControl(field.surfaceFieldName);
                                    CheckBox checkboxText = (CheckBox)repeaterItem.FindControl("lblchk" + field.surfaceFieldName);
                                    if (checkbox != null && checkboxText != null)
                                    {
                                        // Visible follows editMode, so the editable checkbox is
                                        // rendered only while editing, and the "lblchk" checkbox
                                        // mirrors its value for display.
                                        checkbox.Visible = editMode;
                                        if (editMode)
                                        {
                                            checkboxText.AddCssClass("noShow");
                                            checkbox.RemoveCssClass("noShow");
                                            bool value = false;
                                            // An empty stored value counts as false. Any other
                                            // text goes through Convert.ToBoolean, which accepts
                                            // True or False in any letter case and throws into the
                                            // catch for anything else.
                                            if (innerDT.Rows.Count > 0 && innerDT.Rows[0]["surfaceFieldValueBool"].ToString() != string.Empty)
                                                value = Convert.ToBoolean(innerDT.Rows[0]["surfaceFieldValueBool"].ToString());

                                            checkbox.Checked = value;
                                            checkboxText.Checked = value;
                                            // lblSort receives Yes or No for the value; in this
                                            // case the lbl display label is not written.
                                            if(value)
                                                lblSort.Text = "Yes";
                                            else
                                                lblSort.Text = "No";
                                        }
                                        else
                                        {
                                            checkboxText.RemoveCssClass("noShow");
                                            checkbox.AddCssClass("noShow");
                                            // In display mode the posted state of the editable
                                            // checkbox is stored and copied to the display
                                            // checkbox.
                                            fieldData.surfaceFieldValueBool = checkbox.Checked;
                                            checkboxText.Checked = checkbox.Checked;
                                            if (fieldData.surfaceFieldValueBool)
                                                lblSort.Text = "Yes";
                                            else
                                                lblSort.Text = "No";
                                        }
                                    }
                                }
                                else if (repeaterItem.FindControl(field.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                {
                                    // The flow matches the server CheckBox branch, but visibility
                                    // is switched by setting or removing the class attribute
                                    // itself.
                                    HtmlInputCheckBox checkbox = (HtmlInputCheckBox)repeaterItem.FindControl(field.surfaceFieldName);
                                    HtmlInputCheckBox checkboxText = (HtmlInputCheckBox)repeaterItem.FindControl("lblchk" + field.surfaceFieldName);
                                    if (checkbox != null && checkboxText != null)
                                    {
                                        checkbox.Visible = editMode;
                                        if (editMode)
                                        {
                                            checkboxText.Attributes.Add("class", "noShow");
                                            checkbox.Attributes.Remove("class");
                                            bool value = false;
                                            if (innerDT.Rows.Count > 0 && innerDT.Rows[0]["surfaceFieldValueBool"].ToString() != string.Empty)
                                                value = Convert.ToBoolean(innerDT.Rows[0]["surfaceFieldValueBool"].ToString());

                                            checkbox.Checked = value;
                                            checkboxText.Checked = value;
                                            if (value)
                                                lblSort.Text = "Yes";
                                            else
                                                lblSort.Text = "No";

                                        }
                                        else
                                        {
                                            checkboxText.Attributes.Remove("class");
                                            checkbox.Attributes.Add("class", "noShow");
                                            fieldData.surfaceFieldValueBool = checkbox.Checked;
                                            checkboxText.Checked = checkbox.Checked;
                                            if (fieldData.surfaceFieldValueBool)
                                                lblSort.Text = "Yes";
                                            else
                                                lblSort.Text = "No";

                                        }
                                    }
                                }

                                break;

                            // Phone input follows the email flow, with one addition: while
                            // editing, the textbox is disabled when the field is read-only.
                            case pNums.FieldType.PhoneInput:
                                textbox = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (textbox != null)
                                {
                                    if (editMode)
                                    {
                                        textbox.RemoveCssClass("noShow");
                                        textbox.Enabled = !field.isReadOnly;
                                        string valueChar = string.Empty;
                                        string newvalueChar = string.Empty;
                                        if (innerDT.Rows.Count > 0)
                                            valueChar = innerDT.Rows[0]["surfaceFieldValueChar"].ToString();

                                        newvalueChar = valueChar;

                                        textbox.Text = newvalueChar;
                                        lblOtherValue.Text = System.Web.HttpUtility.HtmlEncode(newvalueChar);
                                        lblSort.Text = System.Web.HttpUtility.HtmlEncode(newvalueChar);
                                    }
                                    else
                                    {
                                        textbox.AddCssClass("noShow");
                                        fieldData.surfaceFieldValueChar = textbox.Text;

                                        lblOtherValue.Text = System.Web.HttpUtility.HtmlEncode(fieldData.surfaceFieldValueChar);
                                        lblSort.Text = System.Web.HttpUtility.HtmlEncode(fieldData.surfaceFieldValueChar);
                                    }
                                }
                                break;

                            // The logic matches Lookup_Standalone, with its own control variables:
                            // edit mode restores the stored id, and display mode reads back the
                            // dropdown or the sel box.
                            case pNums.FieldType.Lookup:
                                HtmlGenericControl lookupBlock = (HtmlGenericControl)repeaterItem.FindControl("div" + field.surfaceFieldName);
                                DropDownList lookupList = (DropDownList)repeaterItem.FindControl(field.surfaceFieldName);
                                TextBox lookupReason = (TextBox)repeaterItem.FindControl("reason" + field.surfaceFieldName);
                                TextBox lookupSelected = (TextBox)repeaterItem.FindControl("sel" + field.surfaceFieldName);
                                if (lookupList != null && lookupBlock != null && lookupSelected != null)
                                {
                                    if (editMode)
                                    {
                                        string valueChar = string.Empty;
                                        string value = string.Empty;
                                        if (innerDT.Rows.Count > 0)
                                            valueChar = innerDT.Rows[0]["surfaceFieldLookupID"].ToString();

                                        List<string> lookupIDs = valueChar.Split(',').Reverse().Distinct().ToList();
                                        if (lookupIDs.Count > 0)
                                            value = lookupIDs[0].Replace(",,,,", "").Replace(",,,,,", "");

                                        if (lookupList.Items.FindByValue(value) != null)
                                        {
                                            lookupList.ClearSelection();
                                            lookupList.Items.FindByValue(value).Selected = true;
                                            if (lookupReason != null)
                                                if (fieldData.surfaceFieldValueChar != string.Empty)
                                                {
                                                    string reasonValueChar = fieldData.surfaceFieldValueChar;
                                                    string reasonValue = string.Empty;
                                                    reasonValue = reasonValueChar;

                                                    lookupReason.Enabled = true;
                                                    lookupReason.Text = reasonValue;
                                                }
                                                else
                                                {
                                                    lookupReason.Enabled = false;
                                                    lookupReason.Text = string.Empty;
                                                }
                                        }

                                        lookupSelected.Text = value;
                                        lookupBlock.Attributes.Remove("class");
                                    }
                                    else
                                    {
                                        lookupBlock.Attributes.Add("class", "noShow");
                                        int lookupID = 0;
                                        int.TryParse(lookupList.SelectedValue, out lookupID);
                                        // The same fallback applies: when the dropdown gives
                                        // nothing new, the id comes from the last entry of the sel
                                        // box.
                                        if (lookupID <= 0 || lookupID == fieldData.surfaceFieldLookupID)
                                        {
                                            string valueChar = string.Empty;
                                            List<string> selectedValues = lookupSelected.Text.Split(',').Reverse().Distinct().ToList();
                                            if (selectedValues.Count > 0)
                                                valueChar = selectedValues[0].Replace(",,,,", "").Replace(",,,,,", "");
                                            else
                                                valueChar = string.Empty;

                                            int.TryParse(valueChar, out lookupID);
                                        }

                                        if (lookupID > 0)
                                        {
                                            fieldData.surfaceFieldLookupID = lookupID;
                                            if (lookupReason != null && lookupReason.Text != string.Empty)
                                            {
                                                fieldData.surfaceFieldValueChar = lookupReason.Text;

                                                lblOtherValue.Text = System.Web.HttpUtility.HtmlEncode(fieldData.surfaceFieldValueChar);
                                                lblSort.Text = System.Web.HttpUtility.HtmlEncode(fieldData.surfaceFieldValueChar);
                                            }
                                            else
                                            {
                                                lblOtherValue.Text = lookupList.Items.FindByValue(lookupID.ToString()) != null ? System.Web.HttpUtility.HtmlEncode(lookupList.Items.FindByValue(lookupID.ToString()).Text) : string.Empty;
                                                lblSort.Text = lookupList.Items.FindByValue(lookupID.ToString()) != null ? System.Web.HttpUtility.HtmlEncode(lookupList.Items.FindByValue(lookupID.ToString()).Text) : string.Empty;
                                                fieldData.surfaceFieldValueChar = string.Empty;
                                            }
                                        }
                                        else
                                        {
                                            fieldData.surfaceFieldLookupID = 0;
                                            lblOtherValue.Text = string.Empty;
                                            lblSort.Text = string.Empty;
                                            fieldData.surfaceFieldValueChar = string.Empty;
                                        }
                                    }
                                }

                                break;
                        }
                    }
                    // The record is added in both modes, so in edit mode the caller receives the
                    // loaded records with their keys reset from this row.
                    surfaceData.Add(fieldData);
                    // This break ends the record loop after the first record of the field.
                    break;
                }
            }
        }
        catch (Exception err)
        {
            // The exception is logged with the method name and the session user. The redirect
            // passes false for endResponse, so the request is not ended here and processing goes
            // on after this method returns. By then surfaceData may already hold records for the
            // fields handled before the failure.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

}
