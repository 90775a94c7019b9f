/*
 * Switches one repeater row of a grid between editing and display for a single surface item. When
 * editMode is true, each field's stored value is loaded from the database rows into the row's
 * input controls, and the inputs are shown. When editMode is false, the inputs are read back into
 * oSurfaceFieldData objects, formatted into the display and sort labels, and hidden. In both modes
 * the header captions, this row's action links and the other rows' links are switched. At most one
 * data object per field is appended to surfaceData for the caller to persist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using framework_library;
using Telerik.Web.UI;
using System.Web.Configuration;
using framework_business;
using System.Reflection;
using System.Globalization;
 
public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : ISurfaceBase
{
    /// <summary>
    /// A true editMode puts the row into editing and a false one takes it out, harvesting the
    /// entered values. The caller passes the row being switched. Its parent must be a Repeater,
    /// because it is cast to one when the other rows are walked; otherwise the cast throws and the
    /// catch block runs. Objects are appended to surfaceData in field sequence order, and nothing
    /// already in it is removed.
    /// </summary>
    private void SetRowMode(RepeaterItem repeaterItem,oSurfaceItem surfaceItem, bool editMode, ref ArrayList surfaceData)
    {
        // Any failure from a lookup, cast or conversion below lands in the catch at the end, so
        // the row can be left half switched.
        try
        {
            // Field definitions of the item's surface are ordered by sequence. Each one drives one
            // pass of the field loop further down, so this order is also the order of objects
            // added to surfaceData.
            var surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString(), "sequence");
            // Every stored value for this surface and item is loaded once and filtered per field
            // later. The column list and the value list are matching comma-joined strings:
            // surfaceId 5 and recId 12 give "5,12".
            DataTable surfaceFieldData = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData),"surfaceId,surfaceItemId", surfaceItem.surfaceId + "," + surfaceItem.recId, "recId");
            // Only the setup's code is used. It decides whether the form-level button panel is
            // toggled together with the row.
            oSetup siteSetup = handler.ReturnSetup(false);

            DataTable dTable = new DataTable();
            // Clone copies only the column schema, so dTable starts with no rows. It is refilled
            // as a per-field scratch table, and the table created on the line above is discarded
            // at once.
            dTable = surfaceFieldData.Clone();
            // lbl is reassigned per field inside the loop, where each field's display label is
            // found by its "lbl" prefix.
            Label lbl = null;
            LinkButton edit = null;
            LinkButton save = null;
            LinkButton remove = null;
            LinkButton cancel = null;
            LinkButton view = null;
            // The row's action links are found by fixed IDs. A missing link comes back null, and
            // every use below checks for that.
            edit = (LinkButton)repeaterItem.FindControl("lnkEdit");
            save = (LinkButton)repeaterItem.FindControl("lnkSaveRow");
            remove = (LinkButton)repeaterItem.FindControl("lnkRemove");
            cancel = (LinkButton)repeaterItem.FindControl("lnkCancel");
            view = (LinkButton)repeaterItem.FindControl("lnkView");

            // The header cells are searched under the first control of the repeater's first child.
            // If they are not found they stay null and the captions are left unchanged.
            HtmlTableCell edit_TD = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell delete_TD= (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thDelete");

            // Entering edit retitles the header columns Save and Cancel, hides edit, remove and
            // view, and shows save and cancel. The else branch reverses each of these.
            if (editMode)
            {
                if (edit_TD != null) edit_TD.InnerText = "Save";
                if (delete_TD != null) delete_TD.InnerText = "Cancel";
                if (lbl != null) lbl.AddCssClass("noShow");
                if (edit != null) edit.AddCssClass("noShow");
                if (save != null) save.RemoveCssClass("noShow");
                if (remove != null) remove.AddCssClass("noShow");
                if (cancel != null) cancel.RemoveCssClass("noShow");
                if (view != null) view.AddCssClass("noShow");

                // For a site whose setup code equals this value, the form's own buttons are hidden
                // while a row is edited and shown again afterwards. upButtons.Update() follows
                // each change so that region is refreshed too.
                if (siteSetup.code == "STUD-1")
                {
                    this.pnlFormButtons.Visible = false;
                    this.upButtons.Update();
                }
            }
            else
            {
                // Leaving edit restores the header captions and makes edit, remove and view
                // available again while hiding save and cancel.
                if (edit_TD != null) edit_TD.InnerText = "Edit";
                if (delete_TD != null) delete_TD.InnerText = "Delete";
                if (lbl != null) lbl.RemoveCssClass("noShow");
                if (edit != null) edit.RemoveCssClass("noShow");
                if (save != null) save.AddCssClass("noShow");
                if (remove != null) remove.RemoveCssClass("noShow");
                if (cancel != null) cancel.AddCssClass("noShow");
                if (view != null) view.RemoveCssClass("noShow");

                if (siteSetup.code == "STUD-1")
                {
                    this.pnlFormButtons.Visible = true;
                    this.upButtons.Update();
                }
            }

          

            // While one row is edited, the edit, remove and view links of every other row are
            // hidden, so no other row can be acted on. Leaving edit shows them again.
            foreach (RepeaterItem ri in ((Repeater)repeaterItem.Parent).Items)
            {
                // This is a reference comparison. The current row is skipped because its links
                // were already set above.
                if (ri != repeaterItem)
                {
                    LinkButton edit2 = (LinkButton)ri.FindControl("lnkEdit");
                    LinkButton remove2 = (LinkButton)ri.FindControl("lnkRemove");
                    LinkButton view2 = (LinkButton)ri.FindControl("lnkView");

                    if (editMode)
                    {
                        if (edit2 != null) edit2.AddCssClass("noShow");
                        if (remove2 != null) remove2.AddCssClass("noShow");
                        if (view2 != null) view2.AddCssClass("noShow");
                    }
                    else
                    {
                        if (edit2 != null) edit2.RemoveCssClass("noShow");
                        if (remove2 != null) remove2.RemoveCssClass("noShow");
                        if (view2 != null) view2.RemoveCssClass("noShow");
                    }
                }
            }

            // For each field, its stored rows are copied into dTable and turned into objects. The
            // first object is then bound to the controls and added to surfaceData.
            foreach (oSurfaceField field in surfaceFields)
            {
                // dTable is reused across fields, so it is cleared first. Otherwise rows of
                // earlier fields would remain, and the Rows[0] reads below would pick up another
                // field's value.
                dTable.Clear();
                // Rows are kept whose surfaceFieldId equals this field's recId, and they are
                // loaded into the cleared scratch table. When no row matches, dTable stays empty,
                // and the edit-mode reads guarded by Rows.Count fall back to empty or default
                // values.
                surfaceFieldData.AsEnumerable().Where(row => row.Field<Int32>("surfaceFieldId") == field.recId).CopyToDataTable(dTable, LoadOption.OverwriteChanges);
                // The typed objects carry the stored values. fld.surfaceFieldValueChar and
                // fld.surfaceFieldLookupID from here are what the lookup and yes/no branches
                // compare against.
                List<oSurfaceFieldData> fieldItems = utils.ConvertDataTableToList(dTable, typeof(oSurfaceFieldData)).Cast<oSurfaceFieldData>().ToList();
                // An active grid field with no stored data gets one blank object, so it is still
                // bound and still reaches surfaceData. A field failing this test with no data adds
                // nothing for that field.
                if (fieldItems.Count == 0 && field.isGrid && field.isActive)
                    fieldItems.Add(new oSurfaceFieldData());
                foreach (oSurfaceFieldData fld in fieldItems)
                {
                    // The identifiers are stamped onto every object, including a blank one, so the
                    // caller can tell which field, surface and item each value belongs to.
                    fld.surfaceFieldID = field.recId;
                    fld.surfaceId = surfaceItem.surfaceId;
                    fld.surfaceItemId = surfaceItem.recId;
                
                    // The field's display label is hidden while editing and shown otherwise. This
                    // happens for every field, even one excluded from the type-specific binding
                    // below.
                    lbl = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);

                    if (editMode)
                    {
                        if (lbl != null) lbl.AddCssClass("noShow");
                    }
                    else
                    {
                        if (lbl != null) lbl.RemoveCssClass("noShow");
                    }

                    // Only active grid fields whose type is outside the listed set are bound by
                    // the switch. A field named ParentSurfaceItemId is also bound whatever its
                    // flags or type. The others skip the switch, but their object is still added
                    // to surfaceData.
                    if ((field.isGrid && field.isActive && field.surfaceFieldTypeId != (Int32)pNums.FieldType._FldTextArea && field.surfaceFieldTypeId != (Int32)pNums.FieldType._fldSignature && field.surfaceFieldTypeId != (Int32)pNums.FieldType._fldQuestionnaire  && field.surfaceFieldTypeId != (Int32)pNums.FieldType._fldFileUpload && field.surfaceFieldTypeId != (Int32)pNums.FieldType._fldChooserControl && field.surfaceFieldTypeId != (Int32)pNums.FieldType._fldMultiselect && field.surfaceFieldTypeId != (Int32)pNums.FieldType._fldFormTemplateValues && field.surfaceFieldTypeId != (Int32)pNums.FieldType._fldLearningMaterialUpload  && field.surfaceFieldTypeId != (Int32)pNums.FieldType._fldReportUpload && field.surfaceFieldTypeId != (Int32)pNums.FieldType._fldSurfaceList  && field.surfaceFieldTypeId != (Int32)pNums.FieldType._fldgMapLocation && field.surfaceFieldTypeId != (Int32)pNums.FieldType._fldExamSpecific_FeedbackList && field.surfaceFieldTypeId != (Int32)pNums.FieldType._fldOnlineAssessment && field.surfaceFieldTypeId != (Int32)pNums.FieldType._fldCMSDocLibraryFileChooser && field.surfaceFieldTypeId != (Int32)pNums.FieldType._fldScoreCard && field.surfaceFieldTypeId != (Int32)pNums.FieldType._fldAddPDFPages && field.surfaceFieldTypeId != (Int32)pNums.FieldType._fldHTMLSummaryfield) || field.surfaceFieldName == "ParentSurfaceItemId")
                    {
                        // The sort label and the display label are found by prefixing the field
                        // name. The cases below use both without null checks, so the row template
                        // has to provide them for every bound field.
                        Label lblToSort = (Label)repeaterItem.FindControl("lblToSort" + field.surfaceFieldName);
                        Label fieldLabel = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);
                        // The stored type id is converted to the enum. An id with no matching case
                        // passes through the switch without binding anything.
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                        {
                            // Plain text: edit mode copies the stored text into the box. View mode
                            // copies the box text into fld. Both modes mirror it into the labels.
                            case pNums.FieldType._FldTextBox:
                                TextBox txtBox = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtBox != null)
                                {
                                    if (editMode)
                                    {
                                        txtBox.RemoveCssClass("noShow");
                                        string name = string.Empty;
                                        string name2 = string.Empty;
                                        // Only the first stored row is read. With no stored row
                                        // the box starts empty.
                                        if (dTable.Rows.Count > 0) name = dTable.Rows[0]["surfaceFieldValueChar"].ToString();
                                        name2 = name;

                                        txtBox.Text = name2;
                                        // The labels receive HTML-encoded text, so markup typed
                                        // into the box is shown literally instead of rendered.
                                        fieldLabel.Text = HttpUtility.HtmlEncode(name2);
                                        lblToSort.Text = HttpUtility.HtmlEncode(name2);
                                    }
                                    else
                                    {
                                        txtBox.AddCssClass("noShow");
                                        // The entered text becomes the field's character value
                                        // handed back through surfaceData.
                                        fld.surfaceFieldValueChar = txtBox.Text;
                                        fieldLabel.Text = HttpUtility.HtmlEncode(fld.surfaceFieldValueChar);
                                        lblToSort.Text = HttpUtility.HtmlEncode(fld.surfaceFieldValueChar);
                                    }
                                }
                                break;
                            // Whole number: the stored numeric column is shown for editing, and
                            // the entered text is parsed back into surfaceFieldValueNum.
                            case pNums.FieldType._FldTextInt:
                                TextBox intBox = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (intBox != null)
                                {
                                    if (editMode)
                                    {
                                        intBox.RemoveCssClass("noShow");
                                        string value = string.Empty;
                                        // The numeric column's text form is used unformatted for
                                        // the box and both labels.
                                        if (dTable.Rows.Count > 0) value = dTable.Rows[0]["surfaceFieldValueNum"].ToString();
                                        intBox.Text = value;
                                        fieldLabel.Text = value;
                                        lblToSort.Text = value;
                                    }
                                    else
                                    {
                                        intBox.AddCssClass("noShow");
                                        int iValue = 0;
                                        // NumberStyles.Number with the current culture accepts
                                        // group separators and a sign: under an English culture
                                        // "1,234" gives 1234. A text that fails to parse stores 0,
                                        // and the labels then show "0".
                                        Int32.TryParse(intBox.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out iValue);
                                        fld.surfaceFieldValueNum = iValue;
                                        fieldLabel.Text = fld.surfaceFieldValueNum.ToString();
                                        lblToSort.Text = fld.surfaceFieldValueNum.ToString();
                                    }
                                }
                                break;
                            // Decimal: a currency field whose box sits inside a generic HTML
                            // element is handled by swapping the wrapper classes. Every other
                            // decimal box is shown or hidden directly.
                            case pNums.FieldType._fldTextDecimal:
                                TextBox decimalBox = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (decimalBox != null)
                                {
                                    // The parent's exact type is compared. A box under any other
                                    // parent falls to the plain branches below even when the field
                                    // is a currency field.
                                    if (field.isCurrency && decimalBox.Parent.GetType() == typeof(HtmlGenericControl))
                                    {
                                        // The label's parent is cast the same way, so a currency
                                        // field needs wrapper elements around both the box and the
                                        // label.
                                        HtmlGenericControl parent = (HtmlGenericControl)decimalBox.Parent; ;

                                        HtmlGenericControl parentLabel = (HtmlGenericControl)fieldLabel.Parent;
                                        if (parent != null && parentLabel != null)
                                        {
                                            if (editMode)
                                            {
                                                // The whole class attribute is replaced, so any
                                                // other class on the wrappers is dropped. Edit mode
                                                // shows the input wrapper and hides the label
                                                // wrapper.
                                                parent.Attributes.Remove("class");
                                                parent.Attributes.Add("class", "input-group");
                                                parentLabel.Attributes.Remove("class");
                                                parentLabel.Attributes.Add("class", "input-group noShow");

                                                string value = string.Empty;
                                                string value2=string.Empty;
                                                if (dTable.Rows.Count > 0) value = dTable.Rows[0]["surfaceFieldValueDecimal"].ToString();
                                                value2 = value;
                                                decimalBox.Text = value2;
                                                fieldLabel.Text = value2;
                                                lblToSort.Text = value2;
                                            }
                                            else
                                            {
                                                // Leaving edit hides the input wrapper and shows the
                                                // label wrapper, again replacing each class
                                                // attribute entirely.
                                                parent.Attributes.Remove("class");
                                                parent.Attributes.Add("class", "input-group noShow");
                                                parentLabel.Attributes.Remove("class");
                                                parentLabel.Attributes.Add("class", "input-group");
                                                decimal value = 0;
                                                // A failed parse leaves value at 0, which is stored.
                                                // Both labels get the text produced by
                                                // utils.returnFormattedDecimal from the stored
                                                // decimal.
                                                decimal.TryParse(decimalBox.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
                                                fld.surfaceFieldValueDecimal = value;
                                                fieldLabel.Text = utils.returnFormattedDecimal(Convert.ToString(fld.surfaceFieldValueDecimal),false);
                                                lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(fld.surfaceFieldValueDecimal), false);
                                            }
                                        }
                                        // This break leaves the switch so the plain decimal
                                        // branches below never run for a wrapped currency field.
                                        break;
                                    }
                                    else if (editMode)
                                    {
                                        // A plain decimal box is shown and filled with the raw
                                        // stored decimal text. The labels get the same unformatted
                                        // text.
                                        decimalBox.RemoveCssClass("noShow");
                                        string value = string.Empty;
                                        if (dTable.Rows.Count > 0) value = dTable.Rows[0]["surfaceFieldValueDecimal"].ToString();
                                        decimalBox.Text = value;
                                        fieldLabel.Text = value;
                                        lblToSort.Text = value;
                                    }
                                    else
                                    {
                                        decimalBox.AddCssClass("noShow");
                                        decimal value = 0;
                                        // Here the whole TextBox text is parsed. A failed parse
                                        // stores 0.
                                        decimal.TryParse(decimalBox.Text, out value);
                                        fld.surfaceFieldValueDecimal = value;
                                        fieldLabel.Text = utils.returnFormattedDecimal(Convert.ToString(fld.surfaceFieldValueDecimal), false);
                                        lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(fld.surfaceFieldValueDecimal), false);
                                    }
                                }
                                break;
                            // Lookup: a dropdown, a hidden "sel" text box holding the chosen id,
                            // an optional "reason" box and a "div" wrapper work together. The id
                            // is saved in surfaceFieldLookupID and the reason text in
                            // surfaceFieldValueChar.
                            case pNums.FieldType._fldLookup:
                                HtmlGenericControl divLookupSurface = (HtmlGenericControl)repeaterItem.FindControl("div" + field.surfaceFieldName);
                                DropDownList lstLookup = (DropDownList)repeaterItem.FindControl(field.surfaceFieldName);
                                TextBox lookupReason = (TextBox)repeaterItem.FindControl("reason" + field.surfaceFieldName);
                                TextBox selectedVal = (TextBox)repeaterItem.FindControl("sel" + field.surfaceFieldName);
                                // Without the dropdown, the wrapper or the selection box, the
                                // field is left untouched. The reason box is optional.
                                if (lstLookup != null && divLookupSurface != null && selectedVal != null)
                                {
                                    if (editMode)
                                    {
                                        string value = string.Empty;
                                        string value2 = string.Empty;
                                        if (dTable.Rows.Count > 0) value = dTable.Rows[0]["surfaceFieldLookupID"].ToString();
                                        // The stored value is split on commas, reversed and
                                        // deduplicated, and the first entry is kept, so the last
                                        // comma-separated part wins: "4,9" gives "9" and "7" gives
                                        // "7". Split always returns at least one element, so the
                                        // count check passes.
                                        List<string> Values = value.Split(',').Reverse().Distinct().ToList<string>();
                                        if (Values.Count > 0) value2 = Values[0].Replace(",,,,", "").Replace(",,,,,", "");
                                        // The stored id is preselected only when the list contains
                                        // it. The reason box is then enabled and filled only if
                                        // the stored character value is non-empty; otherwise it is
                                        // disabled and cleared.
                                        if (lstLookup.Items.FindByValue(value2) != null)
                                        {
                                            lstLookup.ClearSelection();
                                            lstLookup.Items.FindByValue(value2).Selected = true;
                                            if (lookupReason != null)
                                            {
                                                if (fld.surfaceFieldValueChar != string.Empty)
                                                {
                                                    string reasonValue = fld.surfaceFieldValueChar;
                                                    string reasonValue2 = string.Empty;
                                                    reasonValue2 = reasonValue;

                                                    lookupReason.Enabled = true;
                                                    lookupReason.Text = reasonValue2;
                                                }
                                                else
                                                {
                                                    lookupReason.Enabled = false;
                                                    lookupReason.Text = string.Empty;
                                                }
                                            }
                                        }
                                        // The selection box receives the stored id even when the
                                        // dropdown lacks that item. View mode uses it as a
                                        // fallback.
                                        selectedVal.Text = value2;
                                        // Removing the class shows the lookup wrapper while
                                        // editing.
                                        divLookupSurface.Attributes.Remove("class");
                                    }
                                    else
                                    {
                                        // The wrapper's class is set to noShow so the lookup
                                        // controls disappear in display mode.
                                        divLookupSurface.Attributes.Add("class", "noShow");
                                        int lookupId = 0;
                                        // An empty or non-numeric selection leaves lookupId at 0.
                                        int.TryParse(lstLookup.SelectedValue, out lookupId);

                                        // If the dropdown gives no positive id, or the same id as
                                        // the stored one, the last comma part of the selection box
                                        // is used. Dropdown "0" with selection "3,8" yields 8.
                                        // Stored 5, dropdown 5 and selection "6" yields 6.
                                        if (lookupId <= 0 || lookupId == fld.surfaceFieldLookupID)
                                        {
                                            string val = string.Empty;
                                            List<string> Values = selectedVal.Text.Split(',').Reverse().Distinct().ToList<string>();
                                            if (Values.Count > 0) val = Values[0].Replace(",,,,", "").Replace(",,,,,", "");
                                            else val = string.Empty;
                                            Int32.TryParse(val, out lookupId);
                                        }

                                        // A positive id is saved. Non-empty reason text is stored
                                        // and shown in preference to the dropdown text. Otherwise
                                        // the labels show the matching item's text, or nothing if
                                        // the id is not in the list, and the character value is
                                        // cleared.
                                        if (lookupId > 0)
                                        {
                                            fld.surfaceFieldLookupID = lookupId;

                                            if (lookupReason != null && lookupReason.Text != string.Empty)
                                            {
                                                fld.surfaceFieldValueChar = lookupReason.Text;
                                                fieldLabel.Text = HttpUtility.HtmlEncode(lookupReason.Text);
                                                lblToSort.Text = HttpUtility.HtmlEncode(lookupReason.Text);
                                            }
                                            else
                                            {
                                                fieldLabel.Text = lstLookup.Items.FindByValue(lookupId.ToString()) != null ? HttpUtility.HtmlEncode(lstLookup.Items.FindByValue(lookupId.ToString()).Text) : string.Empty;
                                                lblToSort.Text = lstLookup.Items.FindByValue(lookupId.ToString()) != null ? HttpUtility.HtmlEncode(lstLookup.Items.FindByValue(lookupId.ToString()).Text) : string.Empty;
                                                fld.surfaceFieldValueChar = string.Empty;
                                            }
                                        }
                                        else
                                        {
                                            // Without a positive id the lookup, its reason and
                                            // both labels are cleared, so the caller receives an
                                            // empty selection.
                                            fld.surfaceFieldLookupID = 0;
                                            fieldLabel.Text = string.Empty;
                                            lblToSort.Text = string.Empty;
                                            fld.surfaceFieldValueChar = string.Empty;
                                        }
                                    }
                                }
                                break;
                            // Yes/no fields follow the lookup flow step for step. They use the
                            // same stored column, the same last-comma-part rule, the same dropdown
                            // fallback and the same reason handling.
                            case pNums.FieldType._fldTextYesNo:
                                HtmlGenericControl divYesNo = (HtmlGenericControl)repeaterItem.FindControl("div" + field.surfaceFieldName);
                                DropDownList lstYesNo = (DropDownList)repeaterItem.FindControl(field.surfaceFieldName);
                                TextBox yesNoReason = (TextBox)repeaterItem.FindControl("reason" + field.surfaceFieldName);
                                TextBox yesNoSelected = (TextBox)repeaterItem.FindControl("sel" + field.surfaceFieldName);
                                if (lstYesNo != null && divYesNo != null && yesNoSelected != null)
                                {
                                    if (editMode)
                                    {
                                        string value = string.Empty;
                                        string value2 = string.Empty;
                                        // The stored value is read from the lookup id column, as
                                        // for lookups.
                                        if (dTable.Rows.Count > 0) value = dTable.Rows[0]["surfaceFieldLookupID"].ToString();
                                        List<string> Values = value.Split(',').Reverse().Distinct().ToList<string>();
                                        // As for lookups, the last comma-separated part is kept:
                                        // "1,2" gives "2".
                                        if (Values.Count > 0) value2 = Values[0].Replace(",,,,", "").Replace(",,,,,", "");
                                        if (lstYesNo.Items.FindByValue(value2) != null)
                                        {
                                            lstYesNo.ClearSelection();
                                            lstYesNo.Items.FindByValue(value2).Selected = true;
                                            if (yesNoReason != null)
                                            {
                                                if (fld.surfaceFieldValueChar != string.Empty)
                                                {
                                                    string reasonValue = fld.surfaceFieldValueChar;
                                                    string reasonValue2 = string.Empty;
                                                    reasonValue2 = reasonValue;

                                                    yesNoReason.Enabled = true;
                                                    yesNoReason.Text = reasonValue2;
                                                }
                                                else
                                                {
                                                    yesNoReason.Enabled = false;
                                                    yesNoReason.Text = string.Empty;
                                                }
                                            }
                                        }
                                        yesNoSelected.Text = value2;
                                        divYesNo.Attributes.Remove("class");
                                    }
                                    else
                                    {
                                        divYesNo.Attributes.Add("class", "noShow");
                                        int yesNoId = 0;
                                        int.TryParse(lstYesNo.SelectedValue, out yesNoId);

                                        // The same fallback as for lookups: the selection box
                                        // decides when the dropdown has no positive value or still
                                        // equals the stored id.
                                        if (yesNoId <= 0 || yesNoId == fld.surfaceFieldLookupID)
                                        {
                                            string val = string.Empty;
                                            List<string> Values = yesNoSelected.Text.Split(',').Reverse().Distinct().ToList<string>();
                                            if (Values.Count > 0) val = Values[0].Replace(",,,,", "").Replace(",,,,,", "");
                                            else val = string.Empty;
                                            Int32.TryParse(val, out yesNoId);
                                        }

                                        // A positive id is saved, with the reason text preferred
                                        // over the item text for the labels.
                                        if (yesNoId > 0)
                                        {
                                            fld.surfaceFieldLookupID = yesNoId;

                                            if (yesNoReason != null && yesNoReason.Text != string.Empty)
                                            {
                                                fld.surfaceFieldValueChar = yesNoReason.Text;
                                                fieldLabel.Text = HttpUtility.HtmlEncode(fld.surfaceFieldValueChar);
                                                lblToSort.Text = HttpUtility.HtmlEncode(fld.surfaceFieldValueChar);
                                            }
                                            else
                                            {
                                                fieldLabel.Text = lstYesNo.Items.FindByValue(yesNoId.ToString()) != null ? HttpUtility.HtmlEncode(lstYesNo.Items.FindByValue(yesNoId.ToString()).Text) : string.Empty;
                                                lblToSort.Text = lstYesNo.Items.FindByValue(yesNoId.ToString()) != null ? HttpUtility.HtmlEncode(lstYesNo.Items.FindByValue(yesNoId.ToString()).Text) : string.Empty;
                                                fld.surfaceFieldValueChar = string.Empty;
                                            }
                                        }
                                        else
                                        {
                                            // Without a positive id everything for the field is
                                            // cleared.
                                            fld.surfaceFieldLookupID = 0;
                                            fieldLabel.Text = string.Empty;
                                            lblToSort.Text = string.Empty;
                                            fld.surfaceFieldValueChar = string.Empty;
                                        }
                                    }
                                }
                                break;
                            // Multi-select: edit mode rebuilds the selection from the label text.
                            // Display mode writes the chosen values and texts back.
                            case pNums.FieldType._fldMultiSelect:
                                ListBox multi = (ListBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (multi != null)
                                {
                                    if (editMode)
                                    {
                                        // The label text, rather than the stored data, is the
                                        // source of the selection when editing starts.
                                        string displayText = fieldLabel.Text;
                                        multi.ClearSelection();
                                        // The label is split on ';' and both sides are trimmed
                                        // before comparing to item texts. "Red; Blue" gives "Red"
                                        // and " Blue", which select the items whose text is Red or
                                        // Blue.
                                        foreach (string val in displayText.Split(';'))
                                        {
                                            foreach (ListItem item in multi.Items)
                                            {
                                                if (item.Text.Trim() == val.Trim()) item.Selected = true;
                                            }
                                        }
                                        // Visible decides whether the list box is rendered at all,
                                        // rather than hiding it with a class.
                                        multi.Visible = true;
                                    }
                                    else
                                    {
                                        multi.Visible = false;
                                        // Selected values are stored joined with "," and their
                                        // texts shown joined with "; ", which edit mode reads back.
                                        List<string> selectedValues = new List<string>();
                                        List<string> selectedTexts = new List<string>();
                                        foreach (ListItem li in multi.Items)
                                        {
                                            if (li.Selected)
                                            {
                                                selectedValues.Add(li.Value);
                                                selectedTexts.Add(li.Text.Trim());
                                            }
                                        }
                                        // Selected items with values 2 and 5 and texts A and B
                                        // give a stored value of "2,5" and a label of "A; B". The
                                        // sort label copies the display label.
                                        fld.surfaceFieldValueChar = string.Join(",", selectedValues);
                                        fieldLabel.Text = string.Join("; ", selectedTexts);
                                        lblToSort.Text = fieldLabel.Text;
                                    }
                                }
                                break;
                            // Date: the format depends on the field's date type. Edit mode shows a
                            // picker input; display mode parses the entered text back into
                            // surfaceFieldValueDate.
                            case pNums.FieldType._fldDate:
                                HtmlGenericControl divDate = (HtmlGenericControl)repeaterItem.FindControl("dvdt" + field.surfaceFieldName);
                                TextBox date = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (date != null)
                                {
                                    string format = "";
                                    // A year field uses "yyyy", a month field "MMMM yyyy", and
                                    // every other date field "dd/MM/yyyy". The month name follows
                                    // the current culture.
                                    if (field.surfaceDateTypeId == pNums.SurfaceDateType._Year) format = "yyyy";
                                    else if (field.surfaceDateTypeId == pNums.SurfaceDateType._Month) format = "MMMM yyyy";
                                    else format = "dd/MM/yyyy";

                                    if (editMode)
                                    {
                                        divDate.Attributes.Remove("class");
                                        divDate.Attributes.Add("class", "input-group date ");
                                        date.RemoveCssClass("noShow");
                                        // The script is registered under one fixed key and page
                                        // type, so several date fields in the same request add it
                                        // only once.
                                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myGridDatePicker", "SetDatePicker();", true);
                                        string dateText = String.Empty;
                                        // The starting text is the current date when the field
                                        // defaults to it, then the configured default value, then
                                        // empty. A stored date below overrides all three.
                                        if (field.defaultToCurrent) dateText = DateTime.Now.ToString(format);
                                        else if (field.defaultValue != "") dateText = field.defaultValue;
                                        else dateText = "";

                                        // A non-empty stored date is converted from its text and
                                        // reformatted with the field's format.
                                        if (dTable.Rows.Count > 0 && dTable.Rows[0]["surfaceFieldValueDate"].ToString() != string.Empty)
                                            dateText = Convert.ToDateTime(dTable.Rows[0]["surfaceFieldValueDate"].ToString()).ToString(format);
                                        
                                        date.Text = dateText;
                                        fieldLabel.Text = HttpUtility.HtmlEncode(dateText);
                                        lblToSort.Text = HttpUtility.HtmlEncode(dateText);

                                    }
                                    else
                                    {
                                        divDate.Attributes.Remove("class");
                                        divDate.Attributes.Add("class", "input-group date noShow");
                                        date.AddCssClass("noShow");
                                        // An empty box leaves the date loaded from storage and the
                                        // labels as they were.
                                        if (date.Text != string.Empty)
                                        {
                                            // The last comma-separated part is parsed. For a year
                                            // field "/01/01" is appended, so a bare year parses as
                                            // the first of January of that year.
                                            List<string> Values = date.Text.Split(',').Reverse().Distinct().ToList<string>();
                                            if (Values.Count > 0)
                                                if (field.surfaceDateTypeId == pNums.SurfaceDateType._Year) fld.surfaceFieldValueDate = framework_library.utils.formatStringToDate(Values[0].Replace(",,,,", "").Replace(",,,,,", "") + "/01/01");
                                                else fld.surfaceFieldValueDate = framework_library.utils.formatStringToDate(Values[0].Replace(",,,,", "").Replace(",,,,,", ""));

                                            // Both labels show the parsed date in the field's
                                            // format, so a typed value is displayed in one
                                            // consistent form.
                                            fieldLabel.Text = fld.surfaceFieldValueDate.ToString(format);
                                            lblToSort.Text = fld.surfaceFieldValueDate.ToString(format);
                                        }
                                    }
                                }
                                break;
                            case pNums.FieldType._fldCheckBox:
                                // The control is looked up by name and its exact type name decides
                                // the branch. If no control with that name exists, the field is
                                // skipped.
                                if (repeaterItem.FindControl(field.surfaceFieldName) == null)
                                    break;
                                if (repeaterItem.FindControl(field.surfaceFieldName).GetType().Name == "CheckBox")
                                {
                                    CheckBox cb = (CheckBox)repeaterItem.FindControl(field.surfaceFieldName);                                   
                                    // The "lblchk" checkbox is the display copy. Both it and the
                                    // input checkbox must exist before anything is changed.
                                    CheckBox lblcb = (CheckBox)repeaterItem.FindControl("lblchk" + field.surfaceFieldName);
                                    if (cb != null && lblcb != null)
                                    {
                                        // The input checkbox is rendered only while editing. Its
                                        // state is mirrored to the display copy so the same tick
                                        // shows in both modes.
                                        cb.Visible = editMode;
                                        if (editMode)
                                        {
                                            lblcb.AddCssClass("noShow");
                                            cb.RemoveCssClass("noShow");

                                            bool isChecked = false;
                                            // Convert.ToBoolean on the stored text expects "True"
                                            // or "False". An empty value leaves the box unchecked;
                                            // any other text throws.
                                            if (dTable.Rows.Count > 0 && dTable.Rows[0]["surfaceFieldValueBool"].ToString() != string.Empty) isChecked = Convert.ToBoolean(dTable.Rows[0]["surfaceFieldValueBool"].ToString());
                                            cb.Checked = isChecked;
                                            lblcb.Checked = isChecked;
                                            if (isChecked) lblToSort.Text = "Yes";
                                            else lblToSort.Text = "No";
                                        }
                                        else
                                        {
                                            lblcb.RemoveCssClass("noShow");
                                            cb.AddCssClass("noShow");
                                            // The checked state is stored as the boolean value.
                                            // The sort label uses "Yes" or "No" so the column
                                            // sorts as text.
                                            fld.surfaceFieldValueBool = cb.Checked;
                                            lblcb.Checked = cb.Checked;
                                            if (fld.surfaceFieldValueBool) lblToSort.Text = "Yes";
                                            else lblToSort.Text = "No";
                                        }
                                    }
                                }
                                else if (repeaterItem.FindControl(field.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                {
                                    // The HTML input checkbox variant follows the same flow, but
                                    // it sets and removes the class attribute itself.
                                    HtmlInputCheckBox cb = (HtmlInputCheckBox)repeaterItem.FindControl(field.surfaceFieldName);
                                    HtmlInputCheckBox lblcb = (HtmlInputCheckBox)repeaterItem.FindControl("lblchk" + field.surfaceFieldName);
                                    if (cb != null && lblcb != null)
                                    {
                                        cb.Visible = editMode;
                                        if (editMode)
                                        {
                                            // Add sets the display copy's class to noShow, and
                                            // removing the input's class attribute clears every
                                            // class on it, showing it.
                                            lblcb.Attributes.Add("class", "noShow");
                                            cb.Attributes.Remove("class");
                                            bool isChecked = false;
                                            if (dTable.Rows.Count > 0 && dTable.Rows[0]["surfaceFieldValueBool"].ToString() != string.Empty) isChecked = Convert.ToBoolean(dTable.Rows[0]["surfaceFieldValueBool"].ToString());
                                            cb.Checked = isChecked;
                                            lblcb.Checked = isChecked;
                                            if (isChecked) lblToSort.Text = "Yes";
                                            else lblToSort.Text = "No";
                                        }
                                        else
                                        {
                                            // Leaving edit shows the display copy and hides the
                                            // input, then stores and mirrors the checked state.
                                            lblcb.Attributes.Remove("class");
                                            cb.Attributes.Add("class", "noShow");
                                            fld.surfaceFieldValueBool = cb.Checked;
                                            lblcb.Checked = cb.Checked;
                                            if (fld.surfaceFieldValueBool) lblToSort.Text = "Yes";
                                            else lblToSort.Text = "No";
                                        }
                                    }
                                }
                                break;

                            // Email: this is handled like a plain text box, except that the box is
                            // disabled while editing when the field is read-only.
                            case pNums.FieldType._fldEmailFieldForEmailNotification:
                                TextBox emailBox = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (emailBox != null)
                                {
                                    if (editMode)
                                    {
                                        emailBox.RemoveCssClass("noShow");
                                        // A read-only field still shows its stored address, but
                                        // the box cannot be edited.
                                        emailBox.Enabled = !field.isReadOnly;
                                        string name = string.Empty;
                                        string name2 = string.Empty;
                                        if (dTable.Rows.Count > 0) name = dTable.Rows[0]["surfaceFieldValueChar"].ToString();
                                        name2 = name;

                                        emailBox.Text = name2;
                                        fieldLabel.Text = HttpUtility.HtmlEncode(name2);
                                        lblToSort.Text = HttpUtility.HtmlEncode(name2);
                                    }
                                    else
                                    {
                                        emailBox.AddCssClass("noShow");
                                        // The entered address is taken as-is into the character
                                        // value.
                                        fld.surfaceFieldValueChar = emailBox.Text;

                                        fieldLabel.Text = HttpUtility.HtmlEncode(fld.surfaceFieldValueChar);
                                        lblToSort.Text = HttpUtility.HtmlEncode(fld.surfaceFieldValueChar);
                                    }
                                }
                                break;                                
                            
                        }
                    }
                    
                    // The object is appended whether or not the switch bound it, so excluded field
                    // types still pass their stored values and identifiers to the caller.
                    surfaceData.Add(fld);
                    // This break ends the inner loop after the first object. Only one object per
                    // field reaches surfaceData, and any further stored rows for that field are
                    // not processed.
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            // The exception is logged with this method's name and the session user. Passing false
            // to Redirect lets the current request finish instead of aborting it.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

      
}
