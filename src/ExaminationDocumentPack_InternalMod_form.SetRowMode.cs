/*
 * Switches one repeater row of a grid-style surface between edit and view mode and, when the row
 * returns to view mode, collects what the user entered. SetRowMode loads the surface's field
 * definitions and this row's stored values, then relabels the header cells and shows or hides the
 * row's action links. It also hides or restores the action links on every other row, so only one
 * row has actions while it is being edited. It then walks the fields and binds each matching input
 * control. In edit mode inputs are filled from stored values; in view mode inputs are parsed into
 * an oSurfaceFieldData, copied into the display and sort labels, and appended to the caller's
 * surfaceData list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web;
using System.Reflection;
using System.Globalization;

using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : ISurfaceBase {


    #region SetRowMode
    /// <summary>
    /// repeaterItem must sit directly inside a Repeater whose first child contains the header
    /// cells. surfaceItem supplies surfaceId and recId, which are used both to query stored values
    /// and to stamp every entry produced. editMode true prepares the row for input and false reads
    /// the inputs back. surfaceData is only appended to, never cleared or reassigned here, so the
    /// caller owns its contents and any entries already in it.
    /// </summary>
    private void SetRowMode(RepeaterItem repeaterItem, oSurfaceItem surfaceItem, Boolean editMode, ref ArrayList surfaceData)
    {
        // Any failure, such as a found control that is not of the cast type or a missing header
        // row, jumps to the single catch at the end. Changes already made to the row's controls
        // stay in place when that happens.
        try
        {
            // Field definitions for this item's surface. The field loop further down handles them
            // in the order this call returns them, and each one is matched to controls in the row
            // by its surfaceFieldName.
            ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString(), "sequence", "pal_");
            // Stored values for this one surface item. The two criteria columns are given as one
            // comma-joined string, matched to a comma-joined value pair: surfaceId 4 and recId 17
            // give "4,17".
            DataTable surfaceDataTable = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", surfaceItem.surfaceId + "," + surfaceItem.recId, "recId", "pal_");
            // Setup is read only for its code, which decides whether the form-level button panel
            // is hidden while a row is being edited.
            oSetup Setup = handler.ReturnSetup();
            DataTable MyTable = new DataTable();
            // Clone copies the columns but no rows, so MyTable can receive the filtered rows of
            // one field at a time with the same schema as surfaceDataTable.
            MyTable = surfaceDataTable.Clone();

            Label lblValue = null;
            LinkButton lnkEdit = null;
            LinkButton lnkSaveRow = null;
            LinkButton lnkDelete = null;
            LinkButton lnkCancel = null;
            LinkButton lnkView = null;
            // The delete link is looked up under the id "lnkRemove", and the same id is used for
            // the other rows in the loop below.
            lnkEdit = ((LinkButton)repeaterItem.FindControl("lnkEdit"));
            lnkSaveRow = ((LinkButton)repeaterItem.FindControl("lnkSaveRow"));
            lnkDelete = ((LinkButton)repeaterItem.FindControl("lnkRemove"));
            lnkCancel = ((LinkButton)repeaterItem.FindControl("lnkCancel"));
            lnkView = ((LinkButton)repeaterItem.FindControl("lnkView"));
            // Controls[0] of the repeater is its first item, normally the header, and its first
            // control is searched for the header cells. If the repeater has no children, the index
            // throws and control passes to the catch.
            HtmlTableCell thEdit = ((HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thEdit"));
            HtmlTableCell thDelete = ((HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thDelete"));

            // Edit mode swaps the Edit/Delete actions for Save/Cancel and hides View. View mode
            // reverses every one of these changes, so the two branches must stay mirror images of
            // each other.
            if (editMode)
            {
                if (thEdit != null)
                {
                    thEdit.InnerText = "Save";
                }
                if (thDelete != null)
                {
                    thDelete.InnerText = "Cancel";
                }
                if (lblValue != null)
                {
                    lblValue.AddCssClass("noShow");
                }
                if (lnkEdit != null)
                {
                    lnkEdit.AddCssClass("noShow");
                }
                if (lnkSaveRow != null)
                {
                    lnkSaveRow.RemoveCssClass("noShow");
                }
                if (lnkDelete != null)
                {
                    lnkDelete.AddCssClass("noShow");
                }
                if (lnkCancel != null)
                {
                    lnkCancel.RemoveCssClass("noShow");
                }
                if (lnkView != null)
                {
                    lnkView.AddCssClass("noShow");
                }
                // Only when the setup code equals this value is the form's own button panel hidden
                // during row editing and shown again afterwards.
                if (Setup.code == "STUD-1")
                {
                    pnlFormButtons.Visible = false;
                    // The panel sits in an update panel, so it must be refreshed explicitly or a
                    // partial postback would not show the new visibility.
                    upButtons.Update();
                }

            }
            else
            {
                if (thEdit != null)
                {
                    thEdit.InnerText = "Edit";
                }
                if (thDelete != null)
                {
                    thDelete.InnerText = "Delete";
                }
                if (lblValue != null)
                {
                    lblValue.RemoveCssClass("noShow");
                }
                if (lnkEdit != null)
                {
                    lnkEdit.RemoveCssClass("noShow");
                }
                if (lnkSaveRow != null)
                {
                    lnkSaveRow.AddCssClass("noShow");
                }
                if (lnkDelete != null)
                {
                    lnkDelete.RemoveCssClass("noShow");
                }
                if (lnkCancel != null)
                {
                    lnkCancel.AddCssClass("noShow");
                }
                if (lnkView != null)
                {
                    lnkView.RemoveCssClass("noShow");
                }
                if (Setup.code == "STUD-1")
                {
                    pnlFormButtons.Visible = true;
                    upButtons.Update();
                }

            }

            //hide everything else
            foreach (RepeaterItem ri in ((Repeater)repeaterItem.Parent).Items)
            {
                // Every row except the one being switched loses its Edit, Delete and View links in
                // edit mode. This stops a second row from being opened before the first is saved
                // or cancelled. View mode restores them on all rows.
                if (ri != repeaterItem)
                {
                    LinkButton otherlnkEdit = null;
                    LinkButton otherlnkDelete = null;
                    LinkButton otherlnkView = null;
                    otherlnkEdit = ((LinkButton)ri.FindControl("lnkEdit"));
                    otherlnkDelete = ((LinkButton)ri.FindControl("lnkRemove"));
                    otherlnkView = ((LinkButton)ri.FindControl("lnkView"));
                    if (editMode)
                    {
                        if (otherlnkEdit != null)
                        {
                            otherlnkEdit.AddCssClass("noShow");
                        }

                        if (otherlnkDelete != null)
                        {
                            otherlnkDelete.AddCssClass("noShow");
                        }
                        if (otherlnkView != null)
                        {
                            otherlnkView.AddCssClass("noShow");
                        }

                    }
                    else
                    {
                        if (otherlnkEdit != null)
                        {
                            otherlnkEdit.RemoveCssClass("noShow");
                        }

                        if (otherlnkDelete != null)
                        {
                            otherlnkDelete.RemoveCssClass("noShow");
                        }

                        if (otherlnkView != null)
                        {
                            otherlnkView.RemoveCssClass("noShow");
                        }
                    }
                }
            }

            //Ok so need to fill the values here
            foreach (oSurfaceField field in fields)
            {
                //need to show only the columns that have data
                MyTable.Clear();
                // MyTable is cleared just before this, so after the copy it holds only the stored
                // rows for the current field. The later Rows[0] lookups therefore always read this
                // field's first stored value, never a row left over from the previous field.
                surfaceDataTable.AsEnumerable().Where(row => row.Field<int>("surfaceFieldID") == field.recId).CopyToDataTable(MyTable, LoadOption.OverwriteChanges);
                //for each row
                List<oSurfaceFieldData> fieldItems = framework_library.utils.ConvertDataTableToList(MyTable, typeof(oSurfaceFieldData)).Cast<oSurfaceFieldData>().ToList();
                // A grid field that is active but has no stored value gets one blank entry. That
                // entry lets the field still be bound and still appear in surfaceData. A field
                // with no stored value that is not both grid and active produces no entry at all.
                if (fieldItems.Count == 0 && field.isGrid && field.isActive)
                    fieldItems.Add(new oSurfaceFieldData());
                // The break at the end of this loop means only the first item is handled. Each
                // field therefore contributes at most one entry: its first stored row or the blank
                // placeholder.
                foreach (oSurfaceFieldData data in fieldItems)
                {
                    // The keys are stamped on every entry, including the blank placeholder, so
                    // each appended entry always carries this field, surface and item ids.
                    data.surfaceFieldID = field.recId;
                    data.surfaceId = surfaceItem.surfaceId;
                    data.surfaceItemId = surfaceItem.recId;
                    // Field value labels are found by the "lbl" prefix plus the field name. They
                    // are hidden in edit mode and shown in view mode, before any type-specific
                    // binding runs.
                    lblValue = ((Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName));

                    if (editMode)
                    {
                        if (lblValue != null)
                        {
                            lblValue.AddCssClass("noShow");
                        }
                    }
                    else
                    {
                        if (lblValue != null)
                        {
                            lblValue.RemoveCssClass("noShow");
                        }
                    }
                    // Only active grid fields whose type is not in this excluded list are bound,
                    // plus any field named "ParentSurfaceItemId" whatever its flags or type.
                    // Fields that fail the test skip the switch but are still appended below with
                    // whatever values they were loaded with.
                    if(field.isGrid && field.isActive && (field.surfaceFieldTypeId != pNums.FieldType.autocomplete.GetHashCode() && field.surfaceFieldTypeId != pNums.FieldType.inlineCheckBox.GetHashCode() && field.surfaceFieldTypeId != pNums.FieldType.theLabel.GetHashCode() && field.surfaceFieldTypeId != pNums.FieldType.link.GetHashCode() && field.surfaceFieldTypeId != pNums.FieldType.frequency.GetHashCode() && field.surfaceFieldTypeId != pNums.FieldType.UseValue.GetHashCode() && field.surfaceFieldTypeId != pNums.FieldType.attachment.GetHashCode() && field.surfaceFieldTypeId != pNums.FieldType.editLink.GetHashCode() && field.surfaceFieldTypeId != pNums.FieldType.confirmLink.GetHashCode() && field.surfaceFieldTypeId != pNums.FieldType.rejectLink.GetHashCode() &&
                       field.surfaceFieldTypeId != pNums.FieldType.unlockLink.GetHashCode() && field.surfaceFieldTypeId != pNums.FieldType.group.GetHashCode() && field.surfaceFieldTypeId != pNums.FieldType.showConfirm.GetHashCode() && field.surfaceFieldTypeId != pNums.FieldType.surveyGroup.GetHashCode() && field.surfaceFieldTypeId != pNums.FieldType.autocompleteCheck.GetHashCode() && field.surfaceFieldTypeId != pNums.FieldType.amendLink.GetHashCode() && field.surfaceFieldTypeId != pNums.FieldType.viewLink.GetHashCode()) || field.surfaceFieldName == "ParentSurfaceItemId")
                    {
                        // Each bound field has two labels: the visible value label and a
                        // "lblToSort" label. Every case below writes the same text into both.
                        Label lblToSort = ((Label)repeaterItem.FindControl("lblToSort" + field.surfaceFieldName));
                        Label lblFieldValue = ((Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName));

                        //if we need to switch this to a text label do it 
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                        {
                            // These types get no binding; the empty case just leaves the switch,
                            // and their entry is still appended afterwards.
                            case pNums.FieldType.html:
                            case pNums.FieldType.mRadioButtonsCompare:
                            case pNums.FieldType.mRadioButtons:
                            //don't care (not in grid)
                                break;
                            // A text field is HTML-encoded before it goes into the labels, while
                            // the textbox itself receives the raw stored text.
                            case pNums.FieldType.textbox:
                                TextBox txt = ((TextBox)repeaterItem.FindControl(field.surfaceFieldName));
                                if (txt != null)
                                {
                                    if (editMode)
                                    {
                                        txt.RemoveCssClass("noShow");
                                        string val = string.Empty;
                                        string fvalue = string.Empty;
                                        // With no stored row the textbox is emptied rather than
                                        // left with its previous text.
                                        if (MyTable.Rows.Count > 0)
                                            val = MyTable.Rows[0]["surfaceFieldValueChar"].ToString();
                                        fvalue = val;
                                        txt.Text = fvalue; //bind values
                                        lblFieldValue.Text = HttpUtility.HtmlEncode(fvalue);
                                        lblToSort.Text = HttpUtility.HtmlEncode(fvalue);

                                    }
                                    else
                                    {
                                        txt.AddCssClass("noShow");
                                        // In view mode the textbox text becomes the stored
                                        // character value, replacing whatever was loaded from the
                                        // database for this entry.
                                        data.surfaceFieldValueChar = txt.Text;
                                        lblFieldValue.Text = HttpUtility.HtmlEncode(data.surfaceFieldValueChar);
                                        lblToSort.Text = HttpUtility.HtmlEncode(data.surfaceFieldValueChar);
                                    }

                                }
                                break;
                            // Numeric values are written to the labels unencoded, since they are
                            // produced from a number column or from a parsed int.
                            case pNums.FieldType.numerictextbox:
                                TextBox numberBox = ((TextBox)repeaterItem.FindControl(field.surfaceFieldName));

                                if (numberBox != null)
                                {
                                    if (editMode)
                                    {
                                        numberBox.RemoveCssClass("noShow");

                                        string val = string.Empty;
                                        if (MyTable.Rows.Count > 0)
                                            val = MyTable.Rows[0]["surfaceFieldValueNum"].ToString();
                                        numberBox.Text = val; //bind values
                                        lblFieldValue.Text = val;
                                        lblToSort.Text = val;
                                    }
                                    else
                                    {
                                        numberBox.AddCssClass("noShow");
                                        int number = 0;
                                        // NumberStyles.Number allows thousands separators and a
                                        // decimal point, but an int parse succeeds only when any
                                        // fraction is zero. With a culture that uses comma
                                        // grouping, "1,234" gives 1234 and "12.00" gives 12, while
                                        // "12.5" fails and leaves 0.
                                        int.TryParse(numberBox.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out number);
                                        data.surfaceFieldValueNum = number;
                                        lblFieldValue.Text = data.surfaceFieldValueNum.ToString();
                                        lblToSort.Text = data.surfaceFieldValueNum.ToString();
                                    }
                                }
                                break;
                            // A currency field has two layouts. When the box is wrapped in an
                            // HtmlGenericControl and the field is flagged as currency, the class
                            // of the wrapper elements is switched. Otherwise the box's own CSS
                            // class is switched.
                            case pNums.FieldType.currency:
                                TextBox currencyBox = ((TextBox)repeaterItem.FindControl(field.surfaceFieldName));
                                if (currencyBox != null)
                                {
                                    // The type test is exact, so a wrapper of a class derived from
                                    // HtmlGenericControl takes the plain branch.
                                    if (field.isCurrency && (currencyBox.Parent.GetType() == typeof(HtmlGenericControl)))
                                    {
                                        HtmlGenericControl cparent = (HtmlGenericControl)currencyBox.Parent;
                                        // The label's parent is cast without a type check. If it
                                        // is not an HtmlGenericControl the cast throws and the
                                        // catch handles it.
                                        HtmlGenericControl cparentLabel = (HtmlGenericControl)lblFieldValue.Parent;

                                        if (cparent != null && cparentLabel != null)
                                        {
                                            if (editMode)
                                            {
                                                // The whole class attribute is replaced rather than
                                                // edited, so the wrappers end up with exactly
                                                // "input-group" or "input-group noShow" and lose any
                                                // other class they had.
                                                cparent.Attributes.Remove("class");
                                                cparent.Attributes.Add("class", "input-group");
                                                cparentLabel.Attributes.Remove("class");
                                                cparentLabel.Attributes.Add("class", "input-group noShow");
                                                string val = string.Empty;
                                                string fval = string.Empty;
                                                if (MyTable.Rows.Count > 0)
                                                    val = MyTable.Rows[0]["surfaceFieldValueDecimal"].ToString();
                                                fval = val;
                                                string tofval = fval;
                                                currencyBox.Text = tofval; //bind values
                                                lblFieldValue.Text = tofval;
                                                lblToSort.Text = tofval;
                                            }
                                            else
                                            {
                                                cparent.Attributes.Remove("class");
                                                cparent.Attributes.Add("class", "input-group noShow");
                                                cparentLabel.Attributes.Remove("class");
                                                cparentLabel.Attributes.Add("class", "input-group");
                                                decimal cparsedValue = default(decimal);
                                                // This parse uses the current culture with
                                                // NumberStyles.Number, the same rules as the numeric
                                                // field, but into a decimal so fractions are kept.
                                                decimal.TryParse(currencyBox.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out cparsedValue);
                                                data.surfaceFieldValueDecimal = cparsedValue;
                                                lblFieldValue.Text = framework_library.utils.returnFormattedDecimal(Convert.ToString(data.surfaceFieldValueDecimal),false);
                                                lblToSort.Text = framework_library.utils.returnFormattedDecimal(Convert.ToString(data.surfaceFieldValueDecimal), false);
                                            }
                                        }
                                    }
                                    else
                                    {

                                        // With no wrapper the stored decimal text is bound
                                        // unformatted in edit mode. Only view mode passes it
                                        // through returnFormattedDecimal.
                                        if (editMode)
                                        {
                                            currencyBox.RemoveCssClass("noShow");

                                            string val = string.Empty;
                                            if (MyTable.Rows.Count > 0)
                                                val = MyTable.Rows[0]["surfaceFieldValueDecimal"].ToString();
                                            currencyBox.Text = val; //bind values
                                            lblFieldValue.Text = val;
                                            lblToSort.Text = val;
                                        }
                                        else
                                        {
                                            currencyBox.AddCssClass("noShow");
                                            // Without a wrapper the raw text is parsed directly;
                                            // text that does not parse is stored as 0.
                                            decimal amount = 0;
                                            decimal.TryParse(currencyBox.Text, out amount);
                                            data.surfaceFieldValueDecimal = amount;

                                            lblFieldValue.Text = framework_library.utils.returnFormattedDecimal(Convert.ToString(data.surfaceFieldValueDecimal), false);
                                            lblToSort.Text = framework_library.utils.returnFormattedDecimal(Convert.ToString(data.surfaceFieldValueDecimal), false);
                                        }
                                    }
                                }
                                break;
                            // A load list uses four controls: a wrapping div, the dropdown, an
                            // optional "reason" textbox for free text, and a "sel" textbox holding
                            // the selected id. Binding happens only if the div, the dropdown and
                            // the "sel" box are all present.
                            case pNums.FieldType.loadList:
                                HtmlGenericControl cldvexisting = (HtmlGenericControl)repeaterItem.FindControl("div" + field.surfaceFieldName);
                                DropDownList cldlistexisting = ((DropDownList)repeaterItem.FindControl(field.surfaceFieldName));// as dropdown list
                                TextBox cldloadlisttextboxexisting = ((TextBox)repeaterItem.FindControl("reason" + field.surfaceFieldName));//as textbox
                                TextBox cldloadlisttextboxexistingselected = ((TextBox)repeaterItem.FindControl("sel" + field.surfaceFieldName));//as textbox

                                if (cldlistexisting != null && cldvexisting != null && cldloadlisttextboxexistingselected != null)
                                {
                                    if (editMode)
                                    {
                                        //set dropdown to the selected item
                                        string cldlistexistingselvalue = string.Empty;
                                        string localVal = string.Empty;
                                        if (MyTable.Rows.Count > 0)
                                            cldlistexistingselvalue = MyTable.Rows[0]["surfaceFieldLookupID"].ToString();
                                        // Split always yields at least one element, so vals is
                                        // never empty. After Reverse, vals[0] is the last
                                        // comma-separated token: a stored "3,7" gives "7", and an
                                        // empty value gives "".
                                        List<string> vals = cldlistexistingselvalue.Split(',').Reverse().Distinct().ToList<string>();// in case of orphans
                                        if (vals.Count > 0)
                                            localVal = vals[0].Replace(",,,,", "").Replace(",,,,,", "");
                                        // The chosen id is copied into the "sel" box, which view
                                        // mode falls back on when the dropdown gives no usable
                                        // choice.
                                        cldloadlisttextboxexistingselected.Text = localVal;
                                        //set seleceted item and textbox disable/enable as need be based on "other" 
                                        if (cldlistexisting.Items.FindByValue(localVal) != null)
                                        {
                                            cldlistexisting.ClearSelection();
                                            cldlistexisting.Items.FindByValue(localVal).Selected = true;
                                            if (cldloadlisttextboxexisting != null)
                                            {
                                                // The reason box is enabled and filled only when the
                                                // entry already has character text. Otherwise it is
                                                // disabled and cleared. This is decided only when
                                                // the stored id matches a dropdown item.
                                                if (data.surfaceFieldValueChar != string.Empty)
                                                {
                                                    string localSFVC = data.surfaceFieldValueChar;
                                                    localVal = localSFVC;
                                                    cldloadlisttextboxexisting.Enabled = true;
                                                    cldloadlisttextboxexisting.Text = localVal;
                                                }
                                                else
                                                {
                                                    cldloadlisttextboxexisting.Enabled = false;
                                                    cldloadlisttextboxexisting.Text = string.Empty;
                                                }
                                            }
                                        }
                                        // Clearing the class removes any "noShow" set by view
                                        // mode, so the dropdown group becomes visible.
                                        cldvexisting.Attributes.Remove("class");
                                    }
                                    else
                                    {

                                        // Add appends the attribute value here, while edit mode
                                        // removes the class attribute outright. A class already on
                                        // the div is therefore not replaced in the same way by the
                                        // two branches.
                                        cldvexisting.Attributes.Add("class", "noShow");
                                        int lcdlistvalue = 0;
                                        int.TryParse(cldlistexisting.SelectedValue, out lcdlistvalue);
                                        // The "sel" box is used when the dropdown value is not a
                                        // positive id, or when it equals the id already stored on
                                        // the entry. For example, a dropdown value of 0 with "sel"
                                        // holding "5,9" gives 9.
                                        if (lcdlistvalue <= 0 || lcdlistvalue == data.surfaceFieldLookupID)
                                        {
                                            string localVal = string.Empty;
                                            List<string> vals = cldloadlisttextboxexistingselected.Text.Split(',').Reverse().Distinct().ToList<string>();// in case of orphans
                                            if (vals.Count > 0)
                                                localVal = vals[0].Replace(",,,,", "").Replace(",,,,,", "");
                                            else
                                                localVal = string.Empty;
                                            int.TryParse(localVal, out lcdlistvalue);
                                        }
                                        // A positive id is stored. Reason text, when present, wins
                                        // over the item text for both the stored character value
                                        // and the labels; otherwise the dropdown item's text is
                                        // shown and the character value is cleared.
                                        if (lcdlistvalue > 0)
                                        {
                                            data.surfaceFieldLookupID = lcdlistvalue;
                                            if (cldloadlisttextboxexisting != null && cldloadlisttextboxexisting.Text != string.Empty)
                                            {
                                                data.surfaceFieldValueChar = cldloadlisttextboxexisting.Text;
                                                lblFieldValue.Text = HttpUtility.HtmlEncode(cldloadlisttextboxexisting.Text);
                                                lblToSort.Text = HttpUtility.HtmlEncode(cldloadlisttextboxexisting.Text);
                                            }
                                            else
                                            {
                                                // If the id is not among the dropdown items, the
                                                // labels are left empty even though the id itself is
                                                // still stored on the entry.
                                                lblFieldValue.Text = cldlistexisting.Items.FindByValue(lcdlistvalue.ToString()) != null ? HttpUtility.HtmlEncode(cldlistexisting.Items.FindByValue(lcdlistvalue.ToString()).Text) : string.Empty;
                                                lblToSort.Text = cldlistexisting.Items.FindByValue(lcdlistvalue.ToString()) != null ? HttpUtility.HtmlEncode(cldlistexisting.Items.FindByValue(lcdlistvalue.ToString()).Text) : string.Empty;
                                                data.surfaceFieldValueChar = string.Empty;
                                            }
                                        }
                                        else
                                        {
                                            // With no positive id both the lookup id and the
                                            // character value are reset, so a cleared selection is
                                            // recorded as empty rather than keeping the old
                                            // values.
                                            data.surfaceFieldLookupID = 0;
                                            lblFieldValue.Text = string.Empty;
                                            lblToSort.Text = string.Empty;
                                            data.surfaceFieldValueChar = string.Empty;
                                        }
                                    }
                                }
                                break;
                            // Combo boxes follow the same four-control pattern and id rules as the
                            // load list above. The one difference is that the "sel" box is written
                            // after the selection step, so it is set even when the stored id is
                            // not in the list.
                            case pNums.FieldType.combobox:
                                HtmlGenericControl cbdvexisting = (HtmlGenericControl)repeaterItem.FindControl("div" + field.surfaceFieldName);
                                DropDownList cblistexisting = ((DropDownList)repeaterItem.FindControl(field.surfaceFieldName));// as dropdown list
                                TextBox cbreasontextbox = ((TextBox)repeaterItem.FindControl("reason" + field.surfaceFieldName));//as textbox
                                TextBox cbselectedtextbox = ((TextBox)repeaterItem.FindControl("sel" + field.surfaceFieldName));//as textbox

                                if (cblistexisting != null && cbdvexisting != null && cbselectedtextbox != null)
                                {
                                    if (editMode)
                                    {
                                        //set dropdown to the selected item
                                        string cbselvalue = string.Empty;
                                        string cbVal = string.Empty;
                                        if (MyTable.Rows.Count > 0)
                                            cbselvalue = MyTable.Rows[0]["surfaceFieldLookupID"].ToString();
                                        List<string> vals = cbselvalue.Split(',').Reverse().Distinct().ToList<string>();// in case of orphans
                                        if (vals.Count > 0)
                                            cbVal = vals[0].Replace(",,,,", "").Replace(",,,,,", "");
                                        if (cblistexisting.Items.FindByValue(cbVal) != null)
                                        {
                                            cblistexisting.ClearSelection();
                                            cblistexisting.Items.FindByValue(cbVal).Selected = true;
                                            if (cbreasontextbox != null)
                                            {
                                                if (data.surfaceFieldValueChar != string.Empty)
                                                {
                                                    string reasonVal = string.Empty;
                                                    reasonVal = data.surfaceFieldValueChar;
                                                    cbreasontextbox.Enabled = true;
                                                    cbreasontextbox.Text = reasonVal;
                                                }
                                                else
                                                {
                                                    cbreasontextbox.Enabled = false;
                                                    cbreasontextbox.Text = string.Empty;
                                                }
                                            }
                                        }
                                        cbselectedtextbox.Text = cbVal;
                                        cbdvexisting.Attributes.Remove("class");
                                    }
                                    else
                                    {
                                        cbdvexisting.Attributes.Add("class", "noShow");
                                        int cblistvalue = 0;
                                        int.TryParse(cblistexisting.SelectedValue, out cblistvalue);
                                        // The same fallback applies as for the load list: a
                                        // non-positive dropdown value, or one equal to the id
                                        // already stored, makes the last token of the "sel" box
                                        // the id.
                                        if (cblistvalue <= 0 || cblistvalue == data.surfaceFieldLookupID)
                                        {
                                            string selVal = string.Empty;
                                            List<string> vals = cbselectedtextbox.Text.Split(',').Reverse().Distinct().ToList<string>();// in case of orphans
                                            if (vals.Count > 0)
                                                selVal = vals[0].Replace(",,,,", "").Replace(",,,,,", "");
                                            else
                                                selVal = string.Empty;
                                            int.TryParse(selVal, out cblistvalue);
                                        }
                                        if (cblistvalue > 0)
                                        {
                                            data.surfaceFieldLookupID = cblistvalue;
                                            if (cbreasontextbox != null && cbreasontextbox.Text != string.Empty)
                                            {
                                                data.surfaceFieldValueChar = cbreasontextbox.Text;
                                                lblFieldValue.Text = HttpUtility.HtmlEncode(data.surfaceFieldValueChar);
                                                lblToSort.Text = HttpUtility.HtmlEncode(data.surfaceFieldValueChar);
                                            }
                                            else
                                            {
                                                lblFieldValue.Text = cblistexisting.Items.FindByValue(cblistvalue.ToString()) != null ? HttpUtility.HtmlEncode(cblistexisting.Items.FindByValue(cblistvalue.ToString()).Text) : string.Empty;
                                                lblToSort.Text = cblistexisting.Items.FindByValue(cblistvalue.ToString()) != null ? HttpUtility.HtmlEncode(cblistexisting.Items.FindByValue(cblistvalue.ToString()).Text) : string.Empty;
                                                data.surfaceFieldValueChar = string.Empty;
                                            }
                                        }
                                        else
                                        {
                                            data.surfaceFieldLookupID = 0;
                                            lblFieldValue.Text = string.Empty;
                                            lblToSort.Text = string.Empty;
                                            data.surfaceFieldValueChar = string.Empty;
                                        }
                                    }
                                }
                                break;
                            // A list box keeps its selection in the labels rather than in a stored
                            // row. Edit mode reads the selection back from the label text, and
                            // view mode rebuilds that text.
                            case pNums.FieldType.listbox:
                                ListBox listBox = ((ListBox)repeaterItem.FindControl(field.surfaceFieldName));
                                if (listBox != null)
                                {
                                    if (editMode)
                                    {
                                        string lblFieldValueText = lblFieldValue.Text;
                                        listBox.ClearSelection();
                                        // Matching is by trimmed item text, not value. A label of
                                        // "Red; Blue" splits into "Red" and " Blue", and both trim
                                        // to match items. Items whose text is duplicated in the
                                        // list are all selected.
                                        foreach (string item in lblFieldValueText.Split(';')) //for each of our selected items
                                        {
                                            foreach (ListItem li in listBox.Items) //for each of the items in our list
                                            {
                                                if (li.Text.Trim() == item.Trim()) //if they should be selected then select them
                                                    li.Selected = true;
                                            }
                                        }
                                        listBox.Visible = true;
                                    }
                                    else
                                    {
                                        // Visible false stops the list box from being rendered at
                                        // all, unlike the CSS hiding used for the other controls.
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
                                        data.surfaceFieldValueChar = string.Join(",", selectedValues);
                                        lblFieldValue.Text = string.Join("; ", selectedTexts);
                                        lblToSort.Text = lblFieldValue.Text;
                                    }
                                }
                                break;
                            case pNums.FieldType.datePopup:
                                //so if its a year it has to come back in as a date || month = date || day = date..can kinda work it out
                                //y = '2012-01-01'
                                //m = '2012-12-01'
                                //d = '2012-12-20'
                                HtmlGenericControl dateGroup = (HtmlGenericControl)repeaterItem.FindControl("dvdt" + field.surfaceFieldName);
                                // The date group div is used without a null check. If only the
                                // textbox exists, setting its class throws and the catch handles
                                // it.
                                TextBox dateBox = ((TextBox)repeaterItem.FindControl(field.surfaceFieldName));

                                if (dateBox != null)
                                {
                                    //decide if is year/month/date
                                    string displayFormat = "";
                                    // The date type picks one format that is used both for showing
                                    // values and for reformatting parsed input, so a year field is
                                    // displayed as four digits and a month field as full month
                                    // name plus year.
                                    if (field.surfaceDateTypeId == pNums.SurfaceDateType.year)
                                        displayFormat = "yyyy";
                                    else if (field.surfaceDateTypeId == pNums.SurfaceDateType.month)
                                        displayFormat = "MMMM yyyy";
                                    else
                                        displayFormat = "dd/MM/yyyy";

                                    if (editMode)
                                    {

                                        dateGroup.Attributes.Remove("class");
                                        dateGroup.Attributes.Add("class", "input-group date ");
                                        dateBox.RemoveCssClass("noShow");
                                        // The script key is fixed, so when several date fields are
                                        // bound in the same request the page registers the picker
                                        // setup script only once.
                                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myGridDatePicker", "SetDatePicker();", true);
                                        string dvalue = string.Empty;
                                        // A stored date takes precedence over both defaults.
                                        // Without one, defaultToCurrent gives today's date in the
                                        // display format, and otherwise the configured default
                                        // text is used unchanged.
                                        if (field.defaultToCurrent)
                                            dvalue = DateTime.Now.ToString(displayFormat);
                                        else
                                            if (field.defaultValue != "")
                                                dvalue = field.defaultValue;
                                            else
                                                dvalue = "";

                                        if (MyTable.Rows.Count > 0 && MyTable.Rows[0]["surfaceFieldValueDate"].ToString() != string.Empty)
                                            dvalue = Convert.ToDateTime(MyTable.Rows[0]["surfaceFieldValueDate"].ToString()).ToString(displayFormat);
                                        dateBox.Text = dvalue; //bind value into label - formats however is needed on HtmlControls
                                        lblFieldValue.Text = HttpUtility.HtmlEncode(dvalue);
                                        lblToSort.Text = HttpUtility.HtmlEncode(dvalue);
                                    }
                                    else
                                    {
                                        dateGroup.Attributes.Remove("class");
                                        dateGroup.Attributes.Add("class", "input-group date noShow");
                                        dateBox.AddCssClass("noShow");
                                        // An empty box leaves the entry's date and both labels
                                        // untouched.
                                        if (dateBox.Text != string.Empty)
                                        {
                                            // As in the list cases, the last comma-separated token
                                            // is the one taken.
                                            List<string> vals = dateBox.Text.Split(',').Reverse().Distinct().ToList<string>();// in case of orphans
                                            if (vals.Count > 0)
                                                //set the date const
                                                if (field.surfaceDateTypeId == pNums.SurfaceDateType.year)
                                                    data.surfaceFieldValueDate = framework_library.utils.formatStringToDate(vals[0].Replace(",,,,", "").Replace(",,,,,", "") + "/01/01");
                                                else
                                                    data.surfaceFieldValueDate = framework_library.utils.formatStringToDate(vals[0].Replace(",,,,", "").Replace(",,,,,", "")); //convert their string to a date
                                            // The parsed date is formatted back with the display
                                            // format, so a year field typed as a bare year has
                                            // "/01/01" appended for parsing and then shows as just
                                            // the year again.
                                            lblFieldValue.Text = data.surfaceFieldValueDate.ToString(displayFormat); //bind value into label - put back in their original format so they are back to where they started
                                            lblToSort.Text = data.surfaceFieldValueDate.ToString(displayFormat); //bind value into label - put back in their original format so they are back to where they started
                                        }
                                    }
                                }
                                break;
                            // Check fields can be either a server CheckBox or an
                            // HtmlInputCheckBox. The type is told apart by its simple class name,
                            // so a subclass of either type is not bound.
                            case pNums.FieldType.check:
                                if (repeaterItem.FindControl(field.surfaceFieldName) == null)
                                    break;
                                if (repeaterItem.FindControl(field.surfaceFieldName).GetType().Name == "CheckBox")
                                {
                                    CheckBox cb = ((CheckBox)repeaterItem.FindControl(field.surfaceFieldName));
                                    CheckBox lbl = ((CheckBox)repeaterItem.FindControl("lblchk" + field.surfaceFieldName));

                                    if (cb != null && lbl != null)
                                    {
                                        // Visible false removes the editable box from the rendered
                                        // page in view mode. Only the read-only "lblchk" copy then
                                        // shows the value, and the CSS classes below matter only
                                        // while it is visible.
                                        cb.Visible = editMode; //leave irregardless

                                        if (editMode)
                                        {
                                            lbl.AddCssClass("noShow");
                                            cb.RemoveCssClass("noShow");

                                            Boolean bvalue = false;
                                            // An empty stored flag counts as false. Otherwise the
                                            // text must parse as a boolean, or the conversion
                                            // throws and the catch handles it.
                                            if (MyTable.Rows.Count > 0 && MyTable.Rows[0]["surfaceFieldValueBool"].ToString() != string.Empty)
                                                bvalue = Convert.ToBoolean(MyTable.Rows[0]["surfaceFieldValueBool"].ToString());
                                            cb.Checked = bvalue; //bind values
                                            lbl.Checked = bvalue;// current value
                                            if (bvalue)
                                                lblToSort.Text = "Yes";
                                            else
                                                lblToSort.Text = "No";
                                        }
                                        else
                                        {
                                            lbl.RemoveCssClass("noShow");
                                            cb.AddCssClass("noShow");

                                            // The editable box's state becomes the stored flag,
                                            // and the sort label shows "Yes" or "No" so that
                                            // sorting works on text.
                                            data.surfaceFieldValueBool = cb.Checked;
                                            lbl.Checked = cb.Checked;// current value
                                            if (data.surfaceFieldValueBool)
                                                lblToSort.Text = "Yes";//put back in their original format so they are back to where they started
                                            else
                                                lblToSort.Text = "No";
                                        }
                                    }
                                }
                                else if (repeaterItem.FindControl(field.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")//our new input checkbox
                                {
                                    // This variant manages visibility by replacing the whole class
                                    // attribute instead of adding or removing the "noShow" class,
                                    // but applies the same value rules.
                                    HtmlInputCheckBox cb = ((HtmlInputCheckBox)repeaterItem.FindControl(field.surfaceFieldName));
                                    HtmlInputCheckBox lbl = ((HtmlInputCheckBox)repeaterItem.FindControl("lblchk" + field.surfaceFieldName));

                                    if (cb != null && lbl != null)
                                    {

                                        cb.Visible = editMode; //leave irregardless

                                        if (editMode)
                                        {
                                            lbl.Attributes.Add("class", "noShow");
                                            cb.Attributes.Remove("class");
                                            Boolean bvalue = false;
                                            if (MyTable.Rows.Count > 0 && MyTable.Rows[0]["surfaceFieldValueBool"].ToString() != string.Empty)
                                                bvalue = Convert.ToBoolean(MyTable.Rows[0]["surfaceFieldValueBool"].ToString());
                                            cb.Checked = bvalue; //bind values
                                            lbl.Checked = bvalue;// current value
                                            if (bvalue)
                                                lblToSort.Text = "Yes";
                                            else
                                                lblToSort.Text = "No";
                                        }
                                        else
                                        {
                                            lbl.Attributes.Remove("class");
                                            cb.Attributes.Add("class", "noShow");
                                            data.surfaceFieldValueBool = cb.Checked;
                                            lbl.Checked = cb.Checked;// current value
                                            if (data.surfaceFieldValueBool)
                                                lblToSort.Text = "Yes";//put back in their original format so they are back to where they started
                                            else
                                                lblToSort.Text = "No";
                                        }
                                    }
                                }
                                break;
                            // This field is bound like a plain text field: the stored character
                            // value goes into the box as it is, and the box text is saved back as
                            // it is.
                            case pNums.FieldType.encryptedText:
                                {
                                    TextBox encryptedBox = ((TextBox)repeaterItem.FindControl(field.surfaceFieldName));
                                    if (encryptedBox != null)
                                    {
                                        if (editMode)
                                        {
                                            encryptedBox.RemoveCssClass("noShow");
                                            // Read-only fields are disabled while editing, so the
                                            // box shows the value but cannot be changed.
                                            encryptedBox.Enabled = !field.isReadOnly;
                                            string encrypted = string.Empty;
                                            string decodedValue = string.Empty;
                                            if (MyTable.Rows.Count > 0)
                                                encrypted = MyTable.Rows[0]["surfaceFieldValueChar"].ToString();
                                            decodedValue = encrypted;
                                            encryptedBox.Text = decodedValue; //bind values
                                            lblFieldValue.Text = HttpUtility.HtmlEncode(decodedValue);
                                            lblToSort.Text = HttpUtility.HtmlEncode(decodedValue);
                                        }
                                        else
                                        {
                                            encryptedBox.AddCssClass("noShow");
                                            data.surfaceFieldValueChar = encryptedBox.Text;
                                            lblFieldValue.Text = HttpUtility.HtmlEncode(data.surfaceFieldValueChar);
                                            lblToSort.Text = HttpUtility.HtmlEncode(data.surfaceFieldValueChar);
                                        }
                                    }
                                }
                                break;
                        }

                    }
                    //and finally
                    surfaceData.Add(data);

                    // Leaving after the first item means each field's first stored row, or its
                    // placeholder, is the only one bound and appended.
                    break;
                }
            }

        }
        catch (Exception ex)
        {
            // Log/Handle Exception
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false does not end the response at the redirect, so no abort exception is
            // raised and the method returns normally after the exception has been logged.
            Response.Redirect("/error",false);
        }
    }
    #endregion

}
