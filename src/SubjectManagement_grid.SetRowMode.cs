/*
 * Switches one row of a repeater-based grid between edit mode and display mode, and moves each
 * field's value between stored records and the row's controls. Entering edit mode fills the inputs
 * from the stored field data and hides the labels. Leaving edit mode reads the inputs back into
 * oSurfaceFieldData records and rewrites the labels from them. While one row is in edit mode, the
 * edit, remove and view links of every other row are hidden. Each processed record is appended to
 * the caller's surfaceData list. Any exception is logged and the response is redirected to the
 * error page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_library;
using System.Reflection;
using framework_business;
using System.Data;
using System.Collections;
using Telerik.Web.UI;
using System.Web.UI.HtmlControls;
using System.Net.Mail;
using System.Web.Security;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web.Script.Serialization;

public partial class controls_surface_custom_SubjectManagement_grid : ISurfaceBase
{
    /// <summary>
    /// With editMode true the row is being opened, and stored values flow into the controls. With
    /// editMode false the row is being closed, and control values flow into the records. Records
    /// are appended to surfaceData in both modes, and each field contributes at most one record, so
    /// the caller gets no more entries than there are fields.
    /// </summary>
    private void SetRowMode(RepeaterItem repeaterItem, oSurfaceItem surfaceItem, bool editMode, ref ArrayList surfaceData)
    {
        // Any exception below ends in the catch block. Records already appended to surfaceData for
        // earlier fields stay in the list.
        try {

            //control vars
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString(), "sequence", "pal_", false);
            // All field data rows of this surface item are fetched in one call. The per-field loop
            // further down then only filters them in memory.
            DataTable surfaceFieldsData = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", surfaceItem.surfaceId + "," + surfaceItem.recId, "recId", "pal_", false);
            DataTable surfaceFieldsDataRow = new DataTable();
            // Clone copies the column schema but no rows. The result is a scratch table with the
            // same columns, which each field iteration clears and refills. The empty table created
            // just above is discarded.
            surfaceFieldsDataRow = surfaceFieldsData.Clone();

            Label lbl = null;
            LinkButton lnkEdit = null;
            LinkButton lnkSaveRow = null;
            LinkButton lnkDelete = null;
            LinkButton lnkCancel = null;
            LinkButton lnkView = null;

            // Any of these links may be missing from the item template. Every use below checks for
            // null first.
            lnkEdit = (LinkButton)repeaterItem.FindControl("lnkEdit");
            lnkSaveRow = (LinkButton)repeaterItem.FindControl("lnkSaveRow");
            lnkDelete = (LinkButton)repeaterItem.FindControl("lnkRemove");
            lnkCancel = (LinkButton)repeaterItem.FindControl("lnkCancel");
            lnkView = (LinkButton)repeaterItem.FindControl("lnkView");
            // The Edit and Delete column headings are looked up under the first child of the
            // parent repeater's first item. If a heading is not found, its text is left as it is.
            HtmlTableCell thEdit = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell thDelete = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thDelete");
            // In edit mode the headings read Save and Cancel, and the row shows only its save and
            // cancel links. Display mode restores Edit and Delete and the edit, remove and view
            // links. Visibility is switched by adding or removing the noShow CSS class, so hidden
            // links are still part of the page.
            if (editMode)
            {
                if (thEdit != null) thEdit.InnerText = "Save";
                if (thDelete != null) thDelete.InnerText = "Cancel";
                if (lbl != null) lbl.AddCssClass("noShow");
                if (lnkEdit != null) lnkEdit.AddCssClass("noShow");
                if (lnkSaveRow != null) lnkSaveRow.RemoveCssClass("noShow");
                if (lnkDelete != null) lnkDelete.AddCssClass("noShow");
                if (lnkCancel != null) lnkCancel.RemoveCssClass("noShow");
                if (lnkView != null) lnkView.AddCssClass("noShow");
            }
            else
            {
                if (thEdit != null) thEdit.InnerText = "Edit";
                if (thDelete != null) thDelete.InnerText = "Delete";
                if (lbl != null) lbl.RemoveCssClass("noShow");
                if (lnkEdit != null) lnkEdit.RemoveCssClass("noShow");
                if (lnkSaveRow != null) lnkSaveRow.AddCssClass("noShow");
                if (lnkDelete != null) lnkDelete.RemoveCssClass("noShow");
                if (lnkCancel != null) lnkCancel.AddCssClass("noShow");
                if (lnkView != null) lnkView.RemoveCssClass("noShow");
            }

            // While this row is in edit mode, every other row's edit, remove and view links are
            // hidden. They are shown again when the row leaves edit mode, so other rows offer none
            // of those actions in the meantime.
            foreach (RepeaterItem rowItem in ((Repeater)repeaterItem.Parent).Items)
            {
                // This reference comparison skips the current row, whose links were already set
                // above.
                if (rowItem != repeaterItem)
                {
                    LinkButton lnkEdit2 = (LinkButton)rowItem.FindControl("lnkEdit");
                    LinkButton lnkDelete2 = (LinkButton)rowItem.FindControl("lnkRemove");
                    LinkButton lnkView2 = (LinkButton)rowItem.FindControl("lnkView");

                    if (editMode)
                    {
                        if (lnkEdit2 != null) lnkEdit2.AddCssClass("noShow");
                        if (lnkDelete2 != null) lnkDelete2.AddCssClass("noShow");
                        if (lnkView2 != null) lnkView2.AddCssClass("noShow");
                    }
                    else
                    {
                        if (lnkEdit2 != null) lnkEdit2.RemoveCssClass("noShow");
                        if (lnkDelete2 != null) lnkDelete2.RemoveCssClass("noShow");
                        if (lnkView2 != null) lnkView2.RemoveCssClass("noShow");
                    }
                }
            }

            // Fields are handled one at a time. For each field, the scratch table is refilled with
            // only that field's stored rows, and the edit-mode branches read the stored value from
            // its first row.
            foreach (oSurfaceField field in surfaceFields)
            {

                // Clearing is needed because CopyToDataTable adds into the target table. Without
                // it, rows of earlier fields would remain and Rows[0] could belong to another
                // field.
                surfaceFieldsDataRow.Clear();

                //copy the current field's rows from the surface item data
                surfaceFieldsData.AsEnumerable()
                    .Where(row => row.Field<int>("surfaceFieldId") == field.recId)
                    .CopyToDataTable(surfaceFieldsDataRow, LoadOption.OverwriteChanges);

                // Fields with no stored rows give an empty list; an active grid field then gets a
                // new record, so its entered value is still collected.
                List<oSurfaceFieldData> surfaceItemFieldData = utils.ConvertDataTableToList(surfaceFieldsDataRow, typeof(oSurfaceFieldData)).Cast<oSurfaceFieldData>().ToList();
                // A field that is not an active grid field and has no stored rows gets no record.
                // The loop below then does not run, and nothing is added to surfaceData for that
                // field.
                if (surfaceItemFieldData.Count == 0 && field.isGrid && field.isActive)
                    surfaceItemFieldData.Add(new oSurfaceFieldData());

                // Only the first record in the converted list is handled: the break at the end of
                // this body leaves as soon as that record has been added. Example: a field with
                // three stored rows still contributes exactly one record.
                foreach (oSurfaceFieldData thisData in surfaceItemFieldData)
                {
                    //update the surface data values
                    thisData.surfaceFieldID = field.recId;
                    // Together with the field id set just above, these identifiers tie every
                    // record to this field, surface and item. That includes a new record created
                    // for an empty active grid field.
                    thisData.surfaceId = surfaceItem.surfaceId;
                    thisData.surfaceItemId = surfaceItem.recId;

                    // A field's row label is named lbl plus the field name. It is hidden in edit
                    // mode and shown otherwise, even for field types that the switch below skips.
                    lbl = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);

                    if (editMode)
                    {
                        if (lbl != null) lbl.AddCssClass("noShow");
                    }
                    else if (lbl != null) lbl.RemoveCssClass("noShow");

                    //update the label column text according to the field type
                    if (field.isGrid && field.isActive
                        && (field.surfaceFieldTypeId != 1
                            && field.surfaceFieldTypeId != 2
                            && field.surfaceFieldTypeId != 16
                            && field.surfaceFieldTypeId != 12
                            && field.surfaceFieldTypeId != 10
                            && field.surfaceFieldTypeId != 24
                            && field.surfaceFieldTypeId != 18
                            && field.surfaceFieldTypeId != 28
                            && field.surfaceFieldTypeId != 22
                            && field.surfaceFieldTypeId != 14
                            && field.surfaceFieldTypeId != 11
                            && field.surfaceFieldTypeId != 29
                            && field.surfaceFieldTypeId != 23
                            && field.surfaceFieldTypeId != 21
                            && field.surfaceFieldTypeId != 19
                            && field.surfaceFieldTypeId != 13
                            && field.surfaceFieldTypeId != 27
                            )
                        || field.surfaceFieldName == "ParentSurfaceItemId"
                        )
                    {
                        // Only fields that pass the test above reach here. These are active grid
                        // fields whose type id is not in the listed set, plus the field named
                        // ParentSurfaceItemId whatever its type or flags. Each case finds its
                        // input under the field name. Most cases write the same text to both the
                        // lbl label and the lblToSort label.
                        Label lblToSorter = (Label)repeaterItem.FindControl("lblToSort" + field.surfaceFieldName);
                        Label lbl2 = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);

                        // The numeric type id is converted to the enum without a range check. An
                        // id with no matching handled member falls to the default case, and the
                        // record is still added unchanged after the switch.
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                        {
                            // Email and Link fields follow one pattern. Edit mode shows the text
                            // box holding the stored character value. Display mode copies the box
                            // text into surfaceFieldValueChar. Label text is HTML-encoded, so
                            // markup typed into the box is shown as text.
                            case pNums.FieldType.Email:  //Email

                                TextBox txtEMail = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                // When the input control is missing, the labels and the record are
                                // left unchanged. The record is still added to surfaceData,
                                // because this break leaves only the switch.
                                if (txtEMail == null) break;

                                if (editMode)
                                {
                                    txtEMail.RemoveCssClass("noShow");
                                    string sVal = string.Empty;
                                    string text = string.Empty;
                                    // With no stored row for the field, the box and labels start
                                    // empty.
                                    if (surfaceFieldsDataRow.Rows.Count > 0) sVal = surfaceFieldsDataRow.Rows[0]["surfaceFieldValueChar"].ToString();
                                    text = sVal;
                                    txtEMail.Text = text;
                                    lbl2.Text = HttpUtility.HtmlEncode(text);
                                    lblToSorter.Text = HttpUtility.HtmlEncode(text);
                                }
                                else
                                {
                                    txtEMail.AddCssClass("noShow");
                                    // The box text is stored as typed; no format check is applied
                                    // here.
                                    thisData.surfaceFieldValueChar = txtEMail.Text;
                                    lbl2.Text = HttpUtility.HtmlEncode(thisData.surfaceFieldValueChar);
                                    lblToSorter.Text = HttpUtility.HtmlEncode(thisData.surfaceFieldValueChar);
                                }

                                break;
                            case pNums.FieldType.NumberBox:  //Number Box

                                TextBox txtNumber = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtNumber == null) break;

                                if (editMode)
                                {
                                    txtNumber.RemoveCssClass("noShow");
                                    string sVal = string.Empty;
                                    // The stored number is shown in its default ToString form.
                                    if (surfaceFieldsDataRow.Rows.Count > 0) sVal = surfaceFieldsDataRow.Rows[0]["surfaceFieldValueNum"].ToString();
                                    txtNumber.Text = sVal;
                                    lbl2.Text = sVal;
                                    lblToSorter.Text = sVal;
                                }
                                else
                                {
                                    txtNumber.AddCssClass("noShow");
                                    int iNum = 0;
                                    // Parsing uses the current culture with NumberStyles.Number,
                                    // so a leading sign and group separators are accepted.
                                    // Example: 1,234 parses to 1234 under a culture that groups
                                    // with commas. Text that fails to parse, such as an empty box
                                    // or letters, stores 0, and the labels then show 0.
                                    int.TryParse(txtNumber.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out iNum);
                                    thisData.surfaceFieldValueNum = iNum;
                                    lbl2.Text = thisData.surfaceFieldValueNum.ToString();
                                    lblToSorter.Text = thisData.surfaceFieldValueNum.ToString();
                                }

                                break;
                            // Currency inputs have two layouts. When the field is flagged as
                            // currency and the text box sits directly inside an
                            // HtmlGenericControl, visibility is switched on the wrapper divs of
                            // the box and the label. Otherwise the box itself gets or loses the
                            // noShow class.
                            case pNums.FieldType.Currency:  //Currency

                                TextBox txtCurrency = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtCurrency == null) break;
                                // GetType() == typeof(...) is an exact type match. A parent of a
                                // subclass of HtmlGenericControl therefore takes the plain layout
                                // branch below.
                                if (field.isCurrency && txtCurrency.Parent.GetType() == typeof(System.Web.UI.HtmlControls.HtmlGenericControl))
                                {
                                    HtmlGenericControl divTxtCurrency = (HtmlGenericControl)(txtCurrency.Parent);
                                    HtmlGenericControl divlblCurrency = (HtmlGenericControl)(lbl2.Parent);

                                    if (divTxtCurrency == null || divlblCurrency == null) break;

                                    if (editMode)
                                    {
                                        // The class attribute is removed and then set again.
                                        // Afterwards the wrapper div carries only input-group, and
                                        // any other classes it had are dropped.
                                        divTxtCurrency.Attributes.Remove("class");
                                        divTxtCurrency.Attributes.Add("class", "input-group");
                                        divlblCurrency.Attributes.Remove("class");
                                        divlblCurrency.Attributes.Add("class", "input-group noShow");

                                        string sVal = string.Empty;
                                        string text = string.Empty;
                                        // Edit mode shows the stored decimal in its raw ToString
                                        // form. The formatted form is produced only when the row
                                        // leaves edit mode.
                                        if (surfaceFieldsDataRow.Rows.Count > 0) sVal = surfaceFieldsDataRow.Rows[0]["surfaceFieldValueDecimal"].ToString();
                                        text = sVal;
                                        string result = text;

                                        txtCurrency.Text = result;
                                        lbl2.Text = result;
                                        lblToSorter.Text = result;
                                    }
                                    else
                                    {
                                        divTxtCurrency.Attributes.Remove("class");
                                        divTxtCurrency.Attributes.Add("class", "input-group noShow");
                                        divlblCurrency.Attributes.Remove("class");
                                        divlblCurrency.Attributes.Add("class", "input-group");

                                        decimal amount = 0.00m;
                                        // Unparsable text stores 0. Both labels then show the
                                        // stored amount passed through
                                        // utils.returnFormattedDecimal, the formatter that both
                                        // layouts use for display.
                                        decimal.TryParse(txtCurrency.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out amount);
                                        thisData.surfaceFieldValueDecimal = amount;
                                        lbl2.Text = utils.returnFormattedDecimal(Convert.ToString(thisData.surfaceFieldValueDecimal));
                                        lblToSorter.Text = utils.returnFormattedDecimal(Convert.ToString(thisData.surfaceFieldValueDecimal));
                                    }
                                }
                                else
                                {
                                    if (editMode)
                                    {
                                        txtCurrency.RemoveCssClass("noShow");
                                        string sVal = string.Empty;
                                        if (surfaceFieldsDataRow.Rows.Count > 0) sVal = surfaceFieldsDataRow.Rows[0]["surfaceFieldValueDecimal"].ToString();
                                        txtCurrency.Text = sVal;
                                        lbl2.Text = sVal;
                                        lblToSorter.Text = sVal;
                                    }
                                    else
                                    {
                                        txtCurrency.AddCssClass("noShow");
                                        decimal amount = 0.00m;
                                        // This overload also parses with the current culture and
                                        // number style, so both layouts accept the same input.
                                        decimal.TryParse(txtCurrency.Text, out amount);
                                        thisData.surfaceFieldValueDecimal = amount;
                                        lbl2.Text = utils.returnFormattedDecimal(Convert.ToString(thisData.surfaceFieldValueDecimal));
                                        lblToSorter.Text = utils.returnFormattedDecimal(Convert.ToString(thisData.surfaceFieldValueDecimal));
                                    }
                                }
                                break;
                            // Dropdown and Lookup fields are handled the same way. The chosen id
                            // is carried in the sel text box beside the list. An optional reason
                            // text box can replace the list item's text in the labels.
                            case pNums.FieldType.Dropdown:  //Dropdown

                                HtmlGenericControl divDropdown = (System.Web.UI.HtmlControls.HtmlGenericControl)repeaterItem.FindControl("div" + field.surfaceFieldName);
                                DropDownList ddlDropdown = (DropDownList)repeaterItem.FindControl(field.surfaceFieldName);
                                TextBox txtReasonDdl = (TextBox)repeaterItem.FindControl("reason" + field.surfaceFieldName);
                                TextBox txtSelectedId = (TextBox)repeaterItem.FindControl("sel" + field.surfaceFieldName);

                                // The reason box is optional. If the wrapper div, the list or the
                                // sel box is missing, this field is left unchanged.
                                if (ddlDropdown == null || divDropdown == null || txtSelectedId == null ) break;

                                if (editMode)
                                {
                                    string sVal = string.Empty;
                                    string text = string.Empty;
                                    if (surfaceFieldsDataRow.Rows.Count > 0) sVal = surfaceFieldsDataRow.Rows[0]["surfaceFieldLookupID"].ToString();
                                    // Split, Reverse and Distinct put the last comma-separated
                                    // piece first. Example: a stored value of 4,9 gives the list
                                    // 9,4, so 9 is used. An empty value gives one empty piece,
                                    // which selects an item only if one has an empty value.
                                    List<string> list = sVal.Split(',').Reverse().Distinct().ToList();
                                    if (list.Count > 0) text = list[0].Replace(",,,,", "").Replace(",,,,,", "");

                                    // When the stored id is not among the list items, the current
                                    // selection and the reason box are left as they are. The id is
                                    // still written to the sel box.
                                    if(ddlDropdown.Items.FindByValue(text) != null)
                                    {
                                        ddlDropdown.ClearSelection();
                                        ddlDropdown.Items.FindByValue(text).Selected = true;

                                        if(txtReasonDdl != null)
                                        {
                                            // The reason box is enabled only when the record
                                            // already holds character text. Otherwise it is
                                            // disabled and emptied.
                                            if(thisData.surfaceFieldValueChar != string.Empty)
                                            {
                                                string sValReason = thisData.surfaceFieldValueChar;
                                                string textReason = string.Empty;
                                                textReason = sValReason;
                                                txtReasonDdl.Enabled = true;
                                                txtReasonDdl.Text = textReason;
                                            }
                                            else
                                            {
                                                txtReasonDdl.Enabled = false;
                                                txtReasonDdl.Text = string.Empty;
                                            }
                                        }
                                    }
                                    // The sel box carries the stored id, so display mode can fall
                                    // back to it when the list gives no usable selection.
                                    txtSelectedId.Text = text;
                                    
                                    // Removing the class attribute shows the wrapper div. Display
                                    // mode hides it again with noShow.
                                    divDropdown.Attributes.Remove("class");
                                }
                                else
                                {
                                    divDropdown.Attributes.Add("class", "noShow");
                                    
                                    int iVal = 0;
                                    // An empty or non-numeric selected value parses to 0.
                                    int.TryParse(ddlDropdown.SelectedValue, out iVal);
                                    // If no positive id is selected, or the selection equals the
                                    // id already on the record, the id comes from the last
                                    // comma-separated piece of the sel box instead. Example:
                                    // selection 0 with a sel box holding 7 gives 7. A sel box that
                                    // is empty or non-numeric gives 0.
                                    if (iVal <= 0 || iVal == thisData.surfaceFieldLookupID)
                                    {
                                        // if iVal is 0, we need to carry over at least the previous dataval ID, otherwise its lost
                                        string text = string.Empty;
                                        List<string> list = txtSelectedId.Text.Split(',').Reverse().Distinct().ToList();
                                        if (list.Count > 0) text = list[0].Replace(",,,,", "").Replace(",,,,,", ""); else text = string.Empty;
                                        int.TryParse(text, out iVal);
                                    }

                                    // Only a positive id is stored. Otherwise the lookup id, the
                                    // character value and both labels are cleared.
                                    if(iVal > 0)
                                    {
                                        thisData.surfaceFieldLookupID = iVal;
                                        
                                        // Non-empty reason text becomes both the stored character
                                        // value and the label text. Without it, the labels show
                                        // the list item's text and the character value is emptied,
                                        // so an earlier reason does not remain on the record.
                                        if(txtReasonDdl != null && txtReasonDdl.Text != string.Empty)
                                        {
                                            thisData.surfaceFieldValueChar = txtReasonDdl.Text;
                                            lbl2.Text = HttpUtility.HtmlEncode(txtReasonDdl.Text);
                                            lblToSorter.Text = HttpUtility.HtmlEncode(txtReasonDdl.Text);
                                        }
                                        else
                                        {
                                            // If the id matches no list item, the labels are left
                                            // empty while the id is still stored.
                                            lbl2.Text = ddlDropdown.Items.FindByValue(iVal.ToString()) != null ? HttpUtility.HtmlEncode(ddlDropdown.Items.FindByValue(iVal.ToString()).Text) : string.Empty;
                                            lblToSorter.Text = ddlDropdown.Items.FindByValue(iVal.ToString()) != null ? HttpUtility.HtmlEncode(ddlDropdown.Items.FindByValue(iVal.ToString()).Text) : string.Empty;
                                            thisData.surfaceFieldValueChar = string.Empty;
                                        }   
                                    }
                                    else
                                    {
                                        thisData.surfaceFieldLookupID = 0;
                                        lbl2.Text = string.Empty;
                                        lblToSorter.Text = string.Empty;
                                        thisData.surfaceFieldValueChar = string.Empty;
                                    }
                                }
                                break;

                            case pNums.FieldType.Listbox:  //Listbox

                                ListBox listBox = (ListBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (listBox == null) break;

                                if (editMode)
                                {
                                    // Edit mode rebuilds the selection from the label text, not
                                    // from stored data. Items are matched by trimmed text, and
                                    // every item whose text matches a piece is selected.
                                    string strList = lbl2.Text;

                                    listBox.ClearSelection();
                                    foreach (string item in strList.Split(';'))
                                    {
                                        foreach (ListItem li in listBox.Items)
                                        {
                                            if (li.Text.Trim() == item.Trim())
                                                li.Selected = true;
                                        }
                                    }

                                    // The list box is switched with Visible rather than a CSS
                                    // class, so it is rendered only in edit mode.
                                    listBox.Visible = true;
                                }
                                else
                                {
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
                                    // Example: items A with value 3 and B with value 8 selected
                                    // store 3,8 and show A; B. Splitting A; B on ';' and trimming
                                    // turns it back into A and B on the next edit. With no
                                    // selection, both the stored value and the labels are empty.
                                    thisData.surfaceFieldValueChar = string.Join(",", selectedValues);
                                    lbl2.Text = string.Join("; ", selectedTexts);
                                    lblToSorter.Text = lbl2.Text;
                                }

                                break;
                            case pNums.FieldType.DatePickerCtrl:  //DatePicker

                                HtmlGenericControl divDateTime = (System.Web.UI.HtmlControls.HtmlGenericControl)repeaterItem.FindControl("dvdt" + field.surfaceFieldName);
                                TextBox txtDateTime = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtDateTime == null) break;

                                var dateFormat = "";
                                // The display format follows the field's date type: year only,
                                // full month name with year, or day/month/year for every other
                                // type. The same format fills the box and both labels.
                                if (field.surfaceDateTypeId == pNums.SurfaceDateType.Year) dateFormat = "yyyy";
                                else if (field.surfaceDateTypeId == pNums.SurfaceDateType.MonthYear) dateFormat = "MMMM yyyy";
                                else dateFormat = "dd/MM/yyyy";

                                if (editMode)
                                {
                                    divDateTime.Attributes.Remove("class");
                                    divDateTime.Attributes.Add("class", "input-group date ");
                                    txtDateTime.RemoveCssClass("noShow");
                                    
                                    // The startup script is registered under a fixed key and page
                                    // type. Several date fields on the page therefore still
                                    // produce a single SetDatePicker call.
                                    System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myGridDatePicker", "SetDatePicker();", true);

                                    string dateText = string.Empty;

                                    // Default order: the current date when defaultToCurrent is
                                    // set, else the field's default text, else empty. A stored
                                    // date, read just below, overrides any of these.
                                    if (field.defaultToCurrent) dateText = DateTime.Now.ToString(dateFormat);
                                    else if (field.defaultValue != "") dateText = field.defaultValue;
                                    else dateText = "";

                                    // The stored value's string form is parsed again with
                                    // Convert.ToDateTime under the current culture, then
                                    // reformatted with the field's format.
                                    if (surfaceFieldsDataRow.Rows.Count > 0 && surfaceFieldsDataRow.Rows[0]["surfaceFieldValueDate"].ToString() != string.Empty) dateText = Convert.ToDateTime(surfaceFieldsDataRow.Rows[0]["surfaceFieldValueDate"].ToString()).ToString(dateFormat);

                                    txtDateTime.Text = dateText;
                                    lbl2.Text = dateText;
                                    lblToSorter.Text = dateText;
                                }
                                else
                                {
                                    divDateTime.Attributes.Remove("class");
                                    divDateTime.Attributes.Add("class", "input-group date noShow");
                                    txtDateTime.AddCssClass("noShow");
                                    // An empty box leaves the record's date and both labels
                                    // unchanged.
                                    if (txtDateTime.Text != string.Empty)
                                    {
                                        List<string> list = txtDateTime.Text.Split(',').Reverse().Distinct().ToList();
                                        // The last comma-separated piece is parsed with
                                        // utils.formatStringToDate. For year-only fields, /01/01
                                        // is appended before parsing, so the year text gets month
                                        // and day parts.
                                        if (list.Count > 0) if (field.surfaceDateTypeId == pNums.SurfaceDateType.Year) thisData.surfaceFieldValueDate = utils.formatStringToDate(list[0].Replace(",,,,", "").Replace(",,,,,", "") + "/01/01"); else thisData.surfaceFieldValueDate = utils.formatStringToDate(list[0].Replace(",,,,", "").Replace(",,,,,", ""));
                                        // The labels show the parsed date reformatted with the
                                        // field's format, not the raw box text.
                                        lbl2.Text = (thisData.surfaceFieldValueDate).ToString(dateFormat);
                                        lblToSorter.Text = (thisData.surfaceFieldValueDate).ToString(dateFormat);
                                    }
                                }

                                break;
                            case pNums.FieldType.Checkbox:  //Checkbox

                                if (repeaterItem.FindControl(field.surfaceFieldName) == null) break;
                                // The input may be a server CheckBox or an HtmlInputCheckBox, and
                                // its type name decides which branch runs. Any other control type
                                // leaves the field unchanged.
                                if (repeaterItem.FindControl(field.surfaceFieldName).GetType().Name == "CheckBox")
                                {
                                    CheckBox chkCheckbox = (CheckBox)repeaterItem.FindControl(field.surfaceFieldName);
                                    // A second check box, named lblchk plus the field name,
                                    // mirrors the value for display. For this field type the lbl
                                    // label is not written; only the sort label gets Yes or No.
                                    CheckBox lblCheckbox = (CheckBox)repeaterItem.FindControl("lblchk" + field.surfaceFieldName);

                                    if (chkCheckbox == null || lblCheckbox == null) break;

                                    // Visible follows editMode, so outside edit mode the input is
                                    // not rendered. Its Checked property is still read below to
                                    // fill the record.
                                    chkCheckbox.Visible = editMode;

                                    if (editMode)
                                    {
                                        lblCheckbox.AddCssClass("noShow");
                                        chkCheckbox.RemoveCssClass("noShow");

                                        bool sVal = false;
                                        // The stored flag is parsed from its string form. An empty
                                        // value counts as unchecked.
                                        if (surfaceFieldsDataRow.Rows.Count > 0 && surfaceFieldsDataRow.Rows[0]["surfaceFieldValueBool"].ToString() != string.Empty) sVal = Convert.ToBoolean(surfaceFieldsDataRow.Rows[0]["surfaceFieldValueBool"].ToString());

                                        chkCheckbox.Checked = sVal;
                                        lblCheckbox.Checked = sVal;
                                        if (sVal) lblToSorter.Text = "Yes"; else lblToSorter.Text = "No";
                                    }
                                    else
                                    {
                                        lblCheckbox.RemoveCssClass("noShow");
                                        chkCheckbox.AddCssClass("noShow");

                                        // The input's state goes both to the record and to the
                                        // display check box, so the two stay in agreement.
                                        thisData.surfaceFieldValueBool = chkCheckbox.Checked;
                                        lblCheckbox.Checked = chkCheckbox.Checked;
                                        if (thisData.surfaceFieldValueBool) lblToSorter.Text = "Yes"; else lblToSorter.Text = "No";
                                    }
                                }
                                else if (repeaterItem.FindControl(field.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                {
                                    HtmlInputCheckBox chkCheckbox = (HtmlInputCheckBox)repeaterItem.FindControl(field.surfaceFieldName);
                                    HtmlInputCheckBox lblCheckbox = (HtmlInputCheckBox)repeaterItem.FindControl("lblchk" + field.surfaceFieldName);

                                    if (chkCheckbox == null || lblCheckbox == null) break;

                                    chkCheckbox.Visible = editMode;

                                    if (editMode)
                                    {
                                        // The HTML check boxes are toggled through their class
                                        // attribute. noShow is written on the one being hidden,
                                        // and the attribute is removed from the one being shown.
                                        lblCheckbox.Attributes.Add("class", "noShow");
                                        chkCheckbox.Attributes.Remove("class");

                                        bool sVal = false;
                                        // As in the CheckBox branch, an empty stored flag counts
                                        // as unchecked.
                                        if (surfaceFieldsDataRow.Rows.Count > 0 && surfaceFieldsDataRow.Rows[0]["surfaceFieldValueBool"].ToString() != string.Empty) sVal = Convert.ToBoolean(surfaceFieldsDataRow.Rows[0]["surfaceFieldValueBool"].ToString());

                                        chkCheckbox.Checked = sVal;
                                        lblCheckbox.Checked = sVal;
                                        if (sVal) lblToSorter.Text = "Yes"; else lblToSorter.Text = "No";
                                    }
                                    else
                                    {
                                        lblCheckbox.Attributes.Remove("class");
                                        chkCheckbox.Attributes.Add("class", "noShow");

                                        thisData.surfaceFieldValueBool = chkCheckbox.Checked;
                                        lblCheckbox.Checked = chkCheckbox.Checked;
                                        if (thisData.surfaceFieldValueBool) lblToSorter.Text = "Yes"; else lblToSorter.Text = "No";
                                    }
                                }

                                break;
                            case pNums.FieldType.Link: //Link

                                TextBox txtReadOnly = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtReadOnly == null) break;

                                if (editMode)
                                {
                                    txtReadOnly.RemoveCssClass("noShow");
                                    // Read-only fields show the box disabled in edit mode. Display
                                    // mode still copies whatever text the box holds into the
                                    // record.
                                    txtReadOnly.Enabled = !field.isReadOnly;
                                    string sVal = string.Empty;
                                    string text = string.Empty;
                                    if (surfaceFieldsDataRow.Rows.Count > 0) sVal = surfaceFieldsDataRow.Rows[0]["surfaceFieldValueChar"].ToString();
                                    text = sVal;
                                    txtReadOnly.Text = text;
                                    lbl2.Text = HttpUtility.HtmlEncode(text);
                                    lblToSorter.Text = HttpUtility.HtmlEncode(text);
                                }
                                else
                                {
                                    txtReadOnly.AddCssClass("noShow");
                                    thisData.surfaceFieldValueChar = txtReadOnly.Text;
                                    lbl2.Text = HttpUtility.HtmlEncode(thisData.surfaceFieldValueChar);
                                    lblToSorter.Text = HttpUtility.HtmlEncode(thisData.surfaceFieldValueChar);
                                }

                                break;
                            case pNums.FieldType.Lookup:  //Lookup

                                HtmlGenericControl divLookup = (System.Web.UI.HtmlControls.HtmlGenericControl)repeaterItem.FindControl("div" + field.surfaceFieldName);
                                DropDownList ddlLookup = (DropDownList)repeaterItem.FindControl(field.surfaceFieldName);
                                TextBox txtReason = (TextBox)repeaterItem.FindControl("reason" + field.surfaceFieldName);
                                TextBox txtSelected = (TextBox)repeaterItem.FindControl("sel" + field.surfaceFieldName);

                                // The flow matches the Dropdown case. The reason box is optional;
                                // the wrapper div, the list and the sel box are required.
                                if (ddlLookup == null || divLookup == null || txtSelected == null) break;

                                if (editMode)
                                {
                                    string sVal = string.Empty;
                                    string text = string.Empty;
                                    if (surfaceFieldsDataRow.Rows.Count > 0) sVal = surfaceFieldsDataRow.Rows[0]["surfaceFieldLookupID"].ToString();
                                    List<string> list = sVal.Split(',').Reverse().Distinct().ToList();
                                    // As in the Dropdown case, the last comma-separated piece of
                                    // the stored id is used, and an empty value gives an empty
                                    // piece.
                                    if (list.Count > 0) text = list[0].Replace(",,,,", "").Replace(",,,,,", "");

                                    if (ddlLookup.Items.FindByValue(text) != null)
                                    {
                                        ddlLookup.ClearSelection();
                                        ddlLookup.Items.FindByValue(text).Selected = true;

                                        if (txtReason != null)
                                        {
                                            if (thisData.surfaceFieldValueChar != string.Empty)
                                            {
                                                string sValReason = thisData.surfaceFieldValueChar;
                                                string textReason = string.Empty;
                                                textReason = sValReason;
                                                txtReason.Enabled = true;
                                                txtReason.Text = textReason;
                                            }
                                            else
                                            {
                                                txtReason.Enabled = false;
                                                txtReason.Text = string.Empty;
                                            }
                                        }
                                    }

                                    txtSelected.Text = text;
                                    divLookup.Attributes.Remove("class");
                                }
                                else
                                {
                                    divLookup.Attributes.Add("class", "noShow");

                                    int iVal = 0;
                                    int.TryParse(ddlLookup.SelectedValue, out iVal);
                                    // A missing, non-numeric or unchanged selection falls back to
                                    // the id carried in the sel box, exactly as in the Dropdown
                                    // case.
                                    if (iVal <= 0 || iVal == thisData.surfaceFieldLookupID)
                                    {
                                        // if iVal is 0, we need to carry over at least the previous dataval ID, otherwise its lost
                                        string text = string.Empty;
                                        List<string> list = txtSelected.Text.Split(',').Reverse().Distinct().ToList();
                                        if (list.Count > 0) text = list[0].Replace(",,,,", "").Replace(",,,,,", ""); else text = string.Empty;
                                        int.TryParse(text, out iVal);
                                    }

                                    if (iVal > 0)
                                    {
                                        thisData.surfaceFieldLookupID = iVal;

                                        if (txtReason != null && txtReason.Text != string.Empty)
                                        {
                                            thisData.surfaceFieldValueChar = txtReason.Text;
                                            lbl2.Text = HttpUtility.HtmlEncode(thisData.surfaceFieldValueChar);
                                            lblToSorter.Text = HttpUtility.HtmlEncode(thisData.surfaceFieldValueChar);
                                        }
                                        else
                                        {
                                            // An id matching no list item leaves both labels empty
                                            // while the id is still stored.
                                            lbl2.Text = ddlLookup.Items.FindByValue(iVal.ToString()) != null ? HttpUtility.HtmlEncode(ddlLookup.Items.FindByValue(iVal.ToString()).Text) : string.Empty;
                                            lblToSorter.Text = ddlLookup.Items.FindByValue(iVal.ToString()) != null ? HttpUtility.HtmlEncode(ddlLookup.Items.FindByValue(iVal.ToString()).Text) : string.Empty;
                                            thisData.surfaceFieldValueChar = string.Empty;
                                        }
                                    }
                                    else
                                    {
                                        thisData.surfaceFieldLookupID = 0;
                                        lbl2.Text = string.Empty;
                                        lblToSorter.Text = string.Empty;
                                        thisData.surfaceFieldValueChar = string.Empty;
                                    }
                                }

                                break;
                            // Types without a case here leave the record as it was loaded or
                            // created.
                            default:
                                break;
                        }
                    }

                    //save text back to the sync array
                    surfaceData.Add(thisData);
                    // This break, not the loop condition, ends the inner loop once the field's
                    // first record has been added.
                    break;

                }
            }
        }
        catch (Exception ex)
        {
            // The error is logged with this method's name and the session's user object. Redirect
            // with false does not end the response, so this method then returns normally to its
            // caller.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);

            /* send to error page */
            Response.Redirect("/error", false);
        }
    }
}
