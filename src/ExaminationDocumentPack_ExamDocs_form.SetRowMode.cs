/*
 * Switches one repeater row of a dynamic surface form between edit mode and read mode, and in the
 * same pass gathers that row's field values. SetRowMode first loads the surface's field
 * definitions and the row's stored field data. It then flips the header captions, the row's own
 * action links and the other rows' links. Next it walks each field and finds controls by the
 * field's name, with or without prefixes such as lbl, lblToSort, div, sel, reason, dvdt and
 * lblchk. In edit mode it loads stored values into the inputs; in read mode it reads the inputs
 * back into an oSurfaceFieldData and the display labels. Each handled field-data object is
 * appended to the caller's surfaceData list, and any exception goes to the shared exception
 * handler before a redirect to the error page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik;
using Telerik.Web.UI;
using framework_library;
using framework_business;
using System.Data.SqlClient;
using System.Globalization;


public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : ISurfaceBase
{
    /// <summary>
    /// editMode true prepares the row for input from the stored rows; false reads what the user
    /// entered back out of the controls. Either way, at most one oSurfaceFieldData per field is
    /// appended to surfaceData, after any items the caller's list already holds.
    /// </summary>
    private void SetRowMode(RepeaterItem repeaterItem, oSurfaceItem surfaceItem, bool editMode, ref ArrayList surfaceData)
    {
        try
        {
            // Field definitions for the whole surface, ordered by sequence; this order is the
            // order in which entries are appended to surfaceData.
            ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString(), "sequence");
            // Stored values for this one row, matched on both surfaceId and surfaceItemId; the
            // criteria names are given as one comma-joined string, so the two values are joined
            // with a comma in the same order.
            DataTable fieldsData = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", surfaceItem.surfaceId + "," + surfaceItem.recId.ToString(), "recId");
            // Setup is used only to compare its code with STUD-1 below, which decides whether the
            // form's own button panel is hidden while a row is being edited.
            oSetup setup = handler.ReturnSetup(false);
            DataTable singleRowTable = new DataTable();
            // The clone has the same columns as fieldsData but no rows; it is reused for every
            // field as a scratch table and cleared before each refill.
            singleRowTable = fieldsData.Clone();

            // Find the controls in the repeater item
            Label lblControlValue = null;
            // Any of these links may be absent from a row's template, so every use below is
            // guarded by a null check, and a missing link is simply left alone.
            LinkButton lnkEdit = (LinkButton)repeaterItem.FindControl("lnkEdit");
            LinkButton lnkSaveRow = (LinkButton)repeaterItem.FindControl("lnkSaveRow");
            LinkButton lnkRemove = (LinkButton)repeaterItem.FindControl("lnkRemove");
            LinkButton lnkCancel = (LinkButton)repeaterItem.FindControl("lnkCancel");
            LinkButton lnkView = (LinkButton)repeaterItem.FindControl("lnkView");

            // The header cells are looked up under the repeater's first child control and that
            // control's first child, so the header must be the first thing rendered inside the
            // repeater; an empty Controls collection makes the indexer throw, which the catch
            // block handles.
            HtmlTableCell thEdit = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell thDelete = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thDelete");

            // In edit mode the row offers only Save and Cancel, and the header captions over those
            // columns are renamed to match; read mode restores Edit, Remove and View and the
            // captions Edit and Delete.
            if (editMode)
            {
                if (thEdit != null)
                    thEdit.InnerText = "Save";
                if (thDelete != null)
                    thDelete.InnerText = "Cancel";

                if (lblControlValue != null)
                    lblControlValue.AddCssClass("noShow");
                if (lnkEdit != null)
                    lnkEdit.AddCssClass("noShow");
                if (lnkSaveRow != null)
                    lnkSaveRow.RemoveCssClass("noShow");
                if (lnkRemove != null)
                    lnkRemove.AddCssClass("noShow");
                if (lnkCancel != null)
                    lnkCancel.RemoveCssClass("noShow");
                if (lnkView != null)
                    lnkView.AddCssClass("noShow");
                // For the STUD-1 setup the form's button panel is hidden during row editing and
                // shown again in read mode; upButtons.Update() is called so the changed visibility
                // is sent back with the refreshed region.
                if (setup.code == "STUD-1")
                {
                    pnlFormButtons.Visible = false;
                    upButtons.Update();
                }
            }
            else
            {
                if (thEdit != null)
                    thEdit.InnerText = "Edit";
                if (thDelete != null)
                    thDelete.InnerText = "Delete";

                if (lblControlValue != null)
                    lblControlValue.RemoveCssClass("noShow");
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
                if (setup.code == "STUD-1")
                {
                    pnlFormButtons.Visible = true;
                    upButtons.Update();
                }
            }

            // Every other row in the same repeater loses its Edit, Remove and View links while
            // this row is in edit mode and gets them back afterwards, so no other row offers those
            // actions during the edit. Save and Cancel on the other rows are not touched here.
            foreach (RepeaterItem ri in ((Repeater)repeaterItem.Parent).Items)
            {
                // A reference comparison is enough, because all the items come from the same Items
                // collection as repeaterItem.
                if (ri != repeaterItem)
                {
                    LinkButton lnkEdit1 = (LinkButton)ri.FindControl("lnkEdit");
                    LinkButton lnkRemove1 = (LinkButton)ri.FindControl("lnkRemove");
                    LinkButton lnkView1 = (LinkButton)ri.FindControl("lnkView");

                    if (editMode)
                    {
                        if (lnkEdit1 != null)
                            lnkEdit1.AddCssClass("noShow");
                        if (lnkRemove1 != null)
                            lnkRemove1.AddCssClass("noShow");
                        if (lnkView1 != null)
                            lnkView1.AddCssClass("noShow");
                    }
                    else
                    {
                        if (lnkEdit1 != null)
                            lnkEdit1.RemoveCssClass("noShow");
                        if (lnkRemove1 != null)
                            lnkRemove1.RemoveCssClass("noShow");
                        if (lnkView1 != null)
                            lnkView1.RemoveCssClass("noShow");
                    }
                }
            }

            // Fields are processed in sequence order. A field with no stored rows that is not an
            // active grid field leaves fieldItems empty, so it is skipped entirely and adds
            // nothing to surfaceData.
            foreach (oSurfaceField field in fields)
            {
                // oldRow is the first stored row for this field, or null when there is none; edit
                // mode reads stored values from it, so a field without a stored row shows an empty
                // or default value.
                DataRow oldRow = fieldsData.AsEnumerable().Where(x => x.Field<int>("surfaceFieldId").Equals(field.recId)).FirstOrDefault();
                singleRowTable.Clear();
                // CopyToDataTable refills the shared clone with this field's rows. When the field
                // has no stored rows, nothing is copied, and an active grid field gets a new record
                // below.
                fieldsData.AsEnumerable().Where(x => x.Field<int>("surfaceFieldId").Equals(field.recId)).CopyToDataTable(singleRowTable, LoadOption.OverwriteChanges);
                // The scratch table now holds only this field's rows, which are turned into typed
                // objects in the order of fieldsData, which was fetched ordered by recId.
                List<oSurfaceFieldData> fieldItems = utils.ConvertDataTableToList(singleRowTable, typeof(oSurfaceFieldData)).Cast<oSurfaceFieldData>().ToList();
                // Example: a new row with nothing stored yet for an active grid Text field gets
                // one empty oSurfaceFieldData, so its typed value can still be collected in read
                // mode; an inactive or non-grid field in the same state gets none.
                if (fieldItems.Count == 0 && field.isGrid && field.isActive)
                    fieldItems.Add(new oSurfaceFieldData());
                // Only the first item is handled: the break after surfaceData.Add leaves this loop
                // after one pass, so a field with several stored rows contributes a single entry.
                foreach (oSurfaceFieldData fd in fieldItems)
                { 
                    // These keys are set on every item, including a freshly created one, so each
                    // entry added to surfaceData is tied to this surface, this row and this field.
                    fd.surfaceFieldID = field.recId;
                    fd.surfaceId = surfaceItem.surfaceId;
                    fd.surfaceItemId = surfaceItem.recId;
                    // The field's display label has the same id as lblToView below; it is hidden
                    // while the inputs are shown and shown again in read mode.
                    lblControlValue = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);
                    if (editMode)
                    {
                        if (lblControlValue != null)
                            lblControlValue.AddCssClass("noShow");
                    }
                    else
                    {
                        if (lblControlValue != null)
                            lblControlValue.RemoveCssClass("noShow");
                    }

                    // Because && binds tighter than ||, the test reads as an active grid field of
                    // a type not in the excluded list, or any field named ParentSurfaceItemId.
                    // Example: an inactive field named ParentSurfaceItemId still enters the block,
                    // while an active grid Image field does not. A field that fails the test gets
                    // no control handling, but its fd is still added to surfaceData with the keys
                    // set above and the values it was loaded with.
                    if (field.isGrid && field.isActive
                        && field.surfaceFieldTypeId != (int)pNums.FieldType.HyperLink && field.surfaceFieldTypeId != (int)pNums.FieldType.fileSurfaceField 
                        && field.surfaceFieldTypeId != (int)pNums.FieldType.fileSurfaceMedia 
                        && field.surfaceFieldTypeId != (int)pNums.FieldType.Image && field.surfaceFieldTypeId != (int)pNums.FieldType.View
                        && field.surfaceFieldTypeId != (int)pNums.FieldType.Copy && field.surfaceFieldTypeId != (int)pNums.FieldType.DropDownList_Altered
                         && field.surfaceFieldTypeId != (int)pNums.FieldType.DropDownList_Dynamic && field.surfaceFieldTypeId != (int)pNums.FieldType.ButtonOrderUp
                         && field.surfaceFieldTypeId != (int)pNums.FieldType.ButtonOrderDown
                         && field.surfaceFieldTypeId != (int)pNums.FieldType.Label
                        && field.surfaceFieldTypeId != (int)pNums.FieldType.Relationship && field.surfaceFieldTypeId != (int)pNums.FieldType.Static &&
                         field.surfaceFieldTypeId != (int)pNums.FieldType.File && field.surfaceFieldTypeId != (int)pNums.FieldType.FileMP3 && field.surfaceFieldTypeId != (int)pNums.FieldType.pdfSignatureForm
                         && field.surfaceFieldTypeId != (int)pNums.FieldType.Barcode 
                        || field.surfaceFieldName == "ParentSurfaceItemId"
                        )
                    {
                        //Label 
                        Label lblToSort = (Label)repeaterItem.FindControl("lblToSort" + field.surfaceFieldName);
                        // Most cases below write the same text to both labels; the checkbox cases
                        // write only Yes or No to lblToSort.
                        Label lblToView = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);
                        // The stored integer type id is converted to the enum; an id with no
                        // matching member still converts, matches no case and leaves the controls
                        // untouched.
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                        {
                            case pNums.FieldType.Text:
                                // The input control's id is the field name itself, with no prefix.
                                TextBox txt = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txt != null)
                                {
                                    if (editMode)
                                    {
                                        txt.RemoveCssClass("noShow");

                                        // Whatever the box held before is replaced by the stored
                                        // value, or by an empty string when there is no stored
                                        // row.
                                        string old = String.Empty;
                                        string final = String.Empty;
                                        if (oldRow != null)
                                            old = oldRow["surfaceFieldValueChar"].ToString();

                                        final = old;

                                        txt.Text = final;
                                        // Labels are HTML-encoded because the value is free text;
                                        // the text box encodes its own rendered value.
                                        lblToView.Text = HttpUtility.HtmlEncode(final);
                                        lblToSort.Text = HttpUtility.HtmlEncode(final);

                                    }
                                    else
                                    {
                                        txt.AddCssClass("noShow");
                                        // The typed text is copied as is, with no trimming, so an
                                        // empty box stores an empty string.
                                        fd.surfaceFieldValueChar = txt.Text;

                                        lblToView.Text = HttpUtility.HtmlEncode(fd.surfaceFieldValueChar);
                                        lblToSort.Text = HttpUtility.HtmlEncode(fd.surfaceFieldValueChar);
                                    }
                                }
                                break;

                            case pNums.FieldType.Number:
                                TextBox txtNumber = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtNumber != null)
                                {
                                    if (editMode)
                                    {
                                        txtNumber.RemoveCssClass("noShow");

                                        // The stored number is shown as its plain ToString text,
                                        // so a DBNull column shows as an empty box rather than as
                                        // 0.
                                        string old = String.Empty;
                                        if (oldRow != null)
                                            old = oldRow["surfaceFieldValueNum"].ToString();

                                        txtNumber.Text = old;
                                        lblToView.Text = old;
                                        lblToSort.Text = old;
                                    }
                                    else
                                    {
                                        txtNumber.AddCssClass("noShow");
                                        int numVal = 0;
                                        // NumberStyles.Number accepts group separators, a leading
                                        // or trailing sign and a decimal point in the current
                                        // culture. Example: with a comma group separator, 1,234
                                        // becomes 1234, while abc fails and TryParse sets numVal
                                        // to 0, so 0 is stored and shown.
                                        int.TryParse(txtNumber.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out numVal);

                                        fd.surfaceFieldValueNum = numVal;

                                        //Value and sorting display on the label
                                        lblToView.Text = fd.surfaceFieldValueNum.ToString();
                                        lblToSort.Text = fd.surfaceFieldValueNum.ToString();
                                    }
                                }
                                break;

                            case pNums.FieldType.Decimal:
                                TextBox txtDecimal = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtDecimal != null)
                                {

                                    // Currency fields toggle wrapper elements instead of the
                                    // controls themselves; this branch runs only when the text
                                    // box's direct parent is an HtmlGenericControl, and any other
                                    // parent falls through to the plain branch below.
                                    if (field.isCurrency && txtDecimal.Parent.GetType() == typeof(HtmlGenericControl))
                                    {
                                        HtmlGenericControl divtxt = (HtmlGenericControl)txtDecimal.Parent;
                                        // Example: in edit mode the text box's wrapper gets class
                                        // input-group and the label's wrapper gets input-group
                                        // noShow; read mode swaps the two.
                                        HtmlGenericControl divlbl = (HtmlGenericControl)lblToView.Parent;
                                        if (divtxt != null && divlbl != null)
                                        {
                                            if (editMode)
                                            {
                                                // The class attribute is replaced wholesale, which
                                                // drops any other classes the wrapper had.
                                                divtxt.Attributes.Remove("class");
                                                divtxt.Attributes.Add("class", "input-group");
                                                divlbl.Attributes.Remove("class");
                                                divlbl.Attributes.Add("class", "input-group noShow");
                                                string old = String.Empty;
                                                string final = String.Empty;
                                                // Edit mode shows the stored decimal unformatted, in
                                                // the same form in the box and in both labels.
                                                if (oldRow != null)
                                                    old = oldRow["surfaceFieldValueDecimal"].ToString();


                                                final = old;

                                                txtDecimal.Text = final;
                                                lblToView.Text = final;
                                                lblToSort.Text = final;
                                            }
                                            else
                                            {
                                                divtxt.Attributes.Remove("class");
                                                divtxt.Attributes.Add("class", "input-group noShow");
                                                divlbl.Attributes.Remove("class");
                                                divlbl.Attributes.Add("class", "input-group");

                                                decimal decimalValue = 0;

                                                // A failed parse leaves decimalValue at 0, so unparseable
                                                // text is saved as 0.
                                                decimal.TryParse(txtDecimal.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimalValue);
                                                fd.surfaceFieldValueDecimal = decimalValue;

                                                // Read mode shows the value through
                                                // utils.returnFormattedDecimal, so the label can
                                                // differ from the raw text that was entered.
                                                lblToView.Text = utils.returnFormattedDecimal(Convert.ToString(fd.surfaceFieldValueDecimal), false);
                                                lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(fd.surfaceFieldValueDecimal), false);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Non-currency decimals, and currency ones whose text box
                                        // is not directly inside an HtmlGenericControl, toggle
                                        // noShow on the text box itself.
                                        if (editMode)
                                        {
                                            txtDecimal.RemoveCssClass("noShow");

                                            string old = String.Empty;

                                            if (oldRow != null)
                                                old = oldRow["surfaceFieldValueDecimal"].ToString();

                                            txtDecimal.Text = old;
                                            lblToView.Text = old;
                                            lblToSort.Text = old;
                                        }
                                        else
                                        {
                                            txtDecimal.AddCssClass("noShow");

                                            decimal decimalValue = default(decimal);

                                            // This overload also parses with NumberStyles.Number
                                            // in the current culture, so it accepts the same input
                                            // as the currency branch; a failed parse yields 0.
                                            decimal.TryParse(txtDecimal.Text, out decimalValue);
                                            fd.surfaceFieldValueDecimal = decimalValue;

                                            lblToView.Text = utils.returnFormattedDecimal(Convert.ToString(fd.surfaceFieldValueDecimal), false);
                                            lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(fd.surfaceFieldValueDecimal), false);
                                        }
                                    }
                                }
                                break;


                            case pNums.FieldType.DropDownList:
                                HtmlGenericControl divSelect = (HtmlGenericControl)repeaterItem.FindControl("div" + field.surfaceFieldName);
                                DropDownList dd = (DropDownList)repeaterItem.FindControl(field.surfaceFieldName);
                                TextBox txtReason = (TextBox)repeaterItem.FindControl("reason" + field.surfaceFieldName);
                                TextBox selectedValue = (TextBox)repeaterItem.FindControl("sel" + field.surfaceFieldName);
                    
                                // All three controls must exist for the field to be handled; the
                                // reason box is optional and is null-checked where it is used.
                                if (dd != null && divSelect != null && selectedValue != null)
                                {
                                    if (editMode)
                                    {
                                        string oldLookUp = String.Empty;
                                        string old = String.Empty;

                                        if (oldRow != null)
                                            oldLookUp = oldRow["surfaceFieldLookupID"].ToString();

                                        // The lookup value may hold several comma-separated ids;
                                        // splitting, reversing and removing duplicates puts the
                                        // last id first. Example: stored 3,7 gives 7 and 3, so old
                                        // becomes 7; an empty value gives a single empty string,
                                        // which matches only an item whose value is empty.
                                        List<string> remD = oldLookUp.Split(',').Reverse().Distinct().ToList();
                                        if (remD.Count > 0)
                                            old = remD[0].Replace(",,,,", "").Replace(",,,,,", "");

                                        // When the stored id is not among the list's items, the
                                        // current selection and the reason box are left as they
                                        // are.
                                        if (dd.Items.FindByValue(old) != null)
                                        {
                                            dd.ClearSelection();
                                            dd.Items.FindByValue(old).Selected = true;
                                            // The reason box is enabled only when the record
                                            // already holds a text value.
                                            if (txtReason != null)
                                                if (fd.surfaceFieldValueChar != String.Empty)
                                                {
                                                    // fd still holds the stored text here, because edit
                                                    // mode never writes the controls back into fd.
                                                    String valueFromRecords = fd.surfaceFieldValueChar;
                                                    String finalDisp = String.Empty;

                                                    finalDisp = valueFromRecords;
                                                    txtReason.Enabled = true;
                                                    txtReason.Text = finalDisp;
                                                }
                                                else
                                                {
                                                    txtReason.Enabled = false;
                                                    txtReason.Text = String.Empty;
                                                }
                                        }
                                        // Removing the class clears a noShow set in read mode, so
                                        // the dropdown's wrapper is shown.
                                        divSelect.Attributes.Remove("class");
                                    }
                                    else
                                    {
                                        // The class is set to noShow alone, replacing whatever
                                        // class the wrapper had.
                                        divSelect.Attributes.Add("class", "noShow");

                                        int lkpID = 0;

                                        // A non-numeric or empty SelectedValue makes TryParse set
                                        // lkpID to 0.
                                        int.TryParse(dd.SelectedValue, out lkpID);

                                        // When the dropdown gives nothing usable, or the same id
                                        // that was already stored, the sel text box is used
                                        // instead, taking its last comma-separated value. Example:
                                        // an empty SelectedValue and sel holding 5,9 give lkpID 9.
                                        if (lkpID <= 0 || lkpID == fd.surfaceFieldLookupID)
                                        {
                                            string oldLookUp = String.Empty;
                                            List<string> remD = selectedValue.Text.Split(',').Reverse().Distinct().ToList();

                                            if (remD.Count > 0)
                                                oldLookUp = remD[0].Replace(",,,,", "").Replace(",,,,,", "");
                                            else
                                                oldLookUp = String.Empty;

                                            int selLkpID;
                                            // If the sel text does not parse, lkpID keeps the
                                            // dropdown's value, so a dropdown value equal to the
                                            // stored id is still saved; the searchable case
                                            // differs here.
                                            if (int.TryParse(oldLookUp, out selLkpID))
                                                lkpID = selLkpID;
                                        }

                                        // Only a positive id is saved; zero or a negative id
                                        // clears the lookup, the text value and both labels.
                                        if (lkpID > 0)
                                        {
                                            fd.surfaceFieldLookupID = lkpID;
                                            // A non-empty reason takes priority: it is stored as
                                            // the text value and displayed in place of the item's
                                            // text.
                                            if (txtReason != null && txtReason.Text != String.Empty)
                                            {
                                                fd.surfaceFieldValueChar = txtReason.Text;

                                                lblToView.Text = HttpUtility.HtmlEncode(txtReason.Text);
                                                lblToSort.Text = HttpUtility.HtmlEncode(txtReason.Text);
                                            }
                                            else
                                            {
                                                // Otherwise the labels show the selected item's
                                                // text, or nothing when the id is not in the list,
                                                // and any earlier reason text is cleared from fd.
                                                lblToView.Text = dd.Items.FindByValue(lkpID.ToString()) != null ? HttpUtility.HtmlEncode(dd.Items.FindByValue(lkpID.ToString()).Text) : String.Empty;
                                                lblToSort.Text = dd.Items.FindByValue(lkpID.ToString()) != null ? HttpUtility.HtmlEncode(dd.Items.FindByValue(lkpID.ToString()).Text) : String.Empty;
                                                fd.surfaceFieldValueChar = String.Empty;

                                            }
                                        }
                                        else
                                        {
                                            fd.surfaceFieldLookupID = 0;
                                            lblToView.Text = String.Empty;
                                            lblToSort.Text = String.Empty;
                                            fd.surfaceFieldValueChar = String.Empty;
                                        }
                                    }

                                }
                                break;

                            case pNums.FieldType.DropDownListSearchable:
                                HtmlGenericControl divSelectSearchable = (HtmlGenericControl)repeaterItem.FindControl("div" + field.surfaceFieldName);
                                DropDownList ddSearchable = (DropDownList)repeaterItem.FindControl(field.surfaceFieldName);
                                TextBox txtReasonSearchable = (TextBox)repeaterItem.FindControl("reason" + field.surfaceFieldName);
                                TextBox selectedValueSearchable = (TextBox)repeaterItem.FindControl("sel" + field.surfaceFieldName);

                                // Follows the same flow as the plain dropdown, with the two
                                // differences noted below.
                                if (ddSearchable != null && divSelectSearchable != null && selectedValueSearchable != null)
                                {
                                    if (editMode)
                                    {
                                        string oldLookUp = String.Empty;
                                        string old = String.Empty;

                                        if (oldRow != null)
                                            oldLookUp = oldRow["surfaceFieldLookupID"].ToString();

                                        List<string> remD = oldLookUp.Split(',').Reverse().Distinct().ToList();
                                        if (remD.Count > 0)
                                            old = remD[0].Replace(",,,,", "").Replace(",,,,,", "");

                                        if (ddSearchable.Items.FindByValue(old) != null)
                                        {
                                            ddSearchable.ClearSelection();
                                            ddSearchable.Items.FindByValue(old).Selected = true;
                                            if (txtReasonSearchable != null)
                                                if (fd.surfaceFieldValueChar != String.Empty)
                                                {
                                                    String valueFromRecords = fd.surfaceFieldValueChar;
                                                    String finalDisp = String.Empty;

                                                    finalDisp = valueFromRecords;
                                                    txtReasonSearchable.Enabled = true;
                                                    txtReasonSearchable.Text = finalDisp;
                                                }
                                                else
                                                {
                                                    txtReasonSearchable.Enabled = false;
                                                    txtReasonSearchable.Text = String.Empty;
                                                }
                                        }
                                        // Unlike the plain dropdown, edit mode copies the resolved
                                        // stored id into the sel box, so read mode can fall back
                                        // to it; the copy happens even when old matched no item.
                                        selectedValueSearchable.Text = old;
                                        divSelectSearchable.Attributes.Remove("class");
                                    }
                                    else
                                    {
                                        divSelectSearchable.Attributes.Add("class", "noShow");

                                        int lkpID = 0;

                                        int.TryParse(ddSearchable.SelectedValue, out lkpID);

                                        if (lkpID <= 0 || lkpID == fd.surfaceFieldLookupID)
                                        {
                                            string oldLookUp = String.Empty;
                                            List<string> remD = selectedValueSearchable.Text.Split(',').Reverse().Distinct().ToList();

                                            if (remD.Count > 0)
                                                oldLookUp = remD[0].Replace(",,,,", "").Replace(",,,,,", "");
                                            else
                                                oldLookUp = String.Empty;

                                            // Here TryParse overwrites lkpID and sets it to 0 on
                                            // failure. Example: a dropdown value equal to the
                                            // stored id 4 and non-numeric sel text give 0, so the
                                            // lookup is cleared, where the plain dropdown would
                                            // keep 4.
                                            int.TryParse(oldLookUp, out lkpID);
                                        }

                                        if (lkpID > 0)
                                        {
                                            fd.surfaceFieldLookupID = lkpID;
                                            if (txtReasonSearchable != null && txtReasonSearchable.Text != String.Empty)
                                            {
                                                fd.surfaceFieldValueChar = txtReasonSearchable.Text;

                                                lblToView.Text = HttpUtility.HtmlEncode(fd.surfaceFieldValueChar);
                                                lblToSort.Text = HttpUtility.HtmlEncode(fd.surfaceFieldValueChar);
                                            }
                                            else
                                            {
                                                lblToView.Text = ddSearchable.Items.FindByValue(lkpID.ToString()) != null ? HttpUtility.HtmlEncode(ddSearchable.Items.FindByValue(lkpID.ToString()).Text) : String.Empty;
                                                lblToSort.Text = ddSearchable.Items.FindByValue(lkpID.ToString()) != null ? HttpUtility.HtmlEncode(ddSearchable.Items.FindByValue(lkpID.ToString()).Text) : String.Empty;
                                                fd.surfaceFieldValueChar = String.Empty;
                                            }
                                        }
                                        else
                                        {
                                            fd.surfaceFieldLookupID = 0;
                                            lblToView.Text = String.Empty;
                                            lblToSort.Text = String.Empty;
                                            fd.surfaceFieldValueChar = String.Empty;
                                        }
                                    }

                                }
                                break;
                            case pNums.FieldType.ListBox:
                                ListBox lstValue = (ListBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (lstValue != null)
                                {
                                    if (editMode)
                                    {
                                        // Edit mode rebuilds the selection from the label text,
                                        // not from stored data, and matches items by trimmed text.
                                        // Example: a label of Red; Blue splits into Red and a
                                        // space-led Blue, and both items are selected; an item
                                        // whose text contains a semicolon can never match.
                                        string oldLookUp = lblToView.Text;
                                        lstValue.ClearSelection();
                                        foreach (String itemText in oldLookUp.Split(';'))
                                        {
                                            foreach (ListItem itm in lstValue.Items)
                                            {
                                                if (itm.Text.Trim() == itemText.Trim()) itm.Selected = true;
                                            }
                                        }
                                        // This case toggles Visible instead of noShow, so in read
                                        // mode the list box is not rendered at all.
                                        lstValue.Visible = true;

                                    }
                                    else
                                    {
                                        lstValue.Visible = false;
                                        // Selected values are stored joined with "," and their
                                        // texts shown joined with "; ", which edit mode reads back.
                                        List<string> selectedValues = new List<string>();
                                        List<string> selectedTexts = new List<string>();
                                        foreach (ListItem li in lstValue.Items)
                                        {
                                            if (li.Selected)
                                            {
                                                selectedValues.Add(li.Value);
                                                selectedTexts.Add(li.Text.Trim());
                                            }
                                        }
                                        // Example: selecting items with values 2 and 5 and texts
                                        // Red and Blue stores 2,5 and shows Red; Blue. The texts
                                        // go to the labels without HTML encoding.
                                        fd.surfaceFieldValueChar = string.Join(",", selectedValues);
                                        lblToView.Text = string.Join("; ", selectedTexts);
                                        lblToSort.Text = lblToView.Text;
                                    }
                                }
                                break;
                            case pNums.FieldType.Date:

                                HtmlGenericControl divDate = (HtmlGenericControl)repeaterItem.FindControl("dvdt" + field.surfaceFieldName);
                                TextBox tbdt = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);

                                if (tbdt != null)
                                {
                                    // The chosen format is used both to fill the box and to write
                                    // the labels.
                                    string dateFormat = "";
                                    if (field.surfaceDateTypeId == pNums.SurfaceDateType.Year)
                                        dateFormat = "yyyy";
                                    else if (field.surfaceDateTypeId == pNums.SurfaceDateType.MonthAndYear)
                                        dateFormat = "MMMM yyyy";
                                    else
                                        dateFormat = "dd/MM/yyyy";

                                    //Edit mode
                                    if (editMode)
                                    {
                                        divDate.Attributes.Remove("class");
                                        divDate.Attributes.Add("class", "input-group date ");
                                        tbdt.RemoveCssClass("noShow");
                                        // The date-picker script is queued on each switch into
                                        // edit mode; with a fixed key, it is registered only once
                                        // per response even when several date fields are
                                        // processed.
                                        ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "myGridDatePicker", "SetDatePicker();", true);

                                        String old = String.Empty;

                                        // The default is the current date, then the field's
                                        // defaultValue, then empty; a stored non-empty date below
                                        // overrides any of these.
                                        if (field.defaultToCurrent)
                                            old = DateTime.Now.ToString(dateFormat);
                                        else if (field.defaultValue != "")
                                            old = field.defaultValue;
                                        else
                                            old = "";

                                        // The stored value is parsed with Convert.ToDateTime,
                                        // which uses the current culture, and is then reformatted
                                        // with dateFormat.
                                        if (oldRow != null)
                                        {
                                            if (oldRow["surfaceFieldValueDate"].ToString() != string.Empty)
                                                old = Convert.ToDateTime(oldRow["surfaceFieldValueDate"].ToString()).ToString(dateFormat);
                                        }

                                        tbdt.Text = old;
                                        lblToView.Text = HttpUtility.HtmlEncode(old);
                                        lblToSort.Text = HttpUtility.HtmlEncode(old);

                                    }
                                    //Read mode
                                    else
                                    {
                                        divDate.Attributes.Remove("class");
                                        divDate.Attributes.Add("class", "input-group date noShow");

                                        tbdt.AddCssClass("noShow");
                                        // An empty box leaves fd's date and both labels unchanged.
                                        if (tbdt.Text != String.Empty)
                                        {
                                            // As with the dropdowns, the last comma-separated
                                            // piece is the one used.
                                            List<string> remDD = tbdt.Text.Split(',').Reverse().Distinct().ToList();

                                            // Year-only fields hold just the year, so /01/01 is
                                            // appended before parsing to give the first of January
                                            // of that year; other date types go straight to
                                            // utils.formatStringToDate.
                                            if (remDD.Count > 0)
                                                if (field.surfaceDateTypeId == pNums.SurfaceDateType.Year)
                                                    fd.surfaceFieldValueDate = utils.formatStringToDate(remDD[0].Replace(",,,,", "").Replace(",,,,,", "") + "/01/01");
                                                else
                                                    fd.surfaceFieldValueDate = utils.formatStringToDate(remDD[0].Replace(",,,,", "").Replace(",,,,,", ""));

                                            // The labels show the parsed date in the field's
                                            // format, so what is displayed is the value held in
                                            // fd, not the raw typed text.
                                            lblToView.Text = fd.surfaceFieldValueDate.ToString(dateFormat);
                                            lblToSort.Text = fd.surfaceFieldValueDate.ToString(dateFormat);
                                        }
                                    }

                                }
                                break;

                            case pNums.FieldType.CheckBox:
                                // A field with no control named after it is skipped. The control's
                                // runtime type, ASP.NET CheckBox or HtmlInputCheckBox, decides
                                // which branch handles it.
                                if (repeaterItem.FindControl(field.surfaceFieldName) == null)
                                    break;
                                // The runtime type name is compared as a plain string, so a
                                // subclass of either checkbox type matches neither branch and the
                                // field is left untouched.
                                if (repeaterItem.FindControl(field.surfaceFieldName).GetType().Name == "CheckBox")
                                {
                                    CheckBox cb = (CheckBox)repeaterItem.FindControl(field.surfaceFieldName);

                                    CheckBox lblCB = (CheckBox)repeaterItem.FindControl("lblchk" + field.surfaceFieldName);
                                    if (cb != null && lblCB != null)
                                    {
                                        // The input checkbox is rendered only in edit mode; the
                                        // lblchk checkbox is kept in step with it and used as the
                                        // read-mode display.
                                        cb.Visible = editMode;

                                        if (editMode)
                                        {
                                            lblCB.AddCssClass("noShow");
                                            cb.RemoveCssClass("noShow");

                                            bool old = false;
                                            // No stored row, or an empty stored value, means
                                            // unchecked; otherwise the text is parsed with
                                            // Convert.ToBoolean, so it must read True or False.
                                            if (oldRow != null && oldRow["surfaceFieldValueBool"].ToString() != string.Empty)
                                                old = Convert.ToBoolean(oldRow["surfaceFieldValueBool"].ToString());

                                            cb.Checked = old;
                                            lblCB.Checked = old;

                                            if (old)
                                                lblToSort.Text = "Yes";
                                            else
                                                lblToSort.Text = "No";

                                        }
                                        else
                                        {
                                            lblCB.RemoveCssClass("noShow");
                                            cb.AddCssClass("noShow");
                                            // cb.Checked still holds the posted state even though
                                            // cb was just made invisible, so the user's choice is
                                            // captured.
                                            fd.surfaceFieldValueBool = cb.Checked;
                                            lblCB.Checked = cb.Checked;

                                            if (fd.surfaceFieldValueBool)
                                                lblToSort.Text = "Yes";
                                            else
                                                lblToSort.Text = "No";
                                        }
                                    }
                                }
                                else if (repeaterItem.FindControl(field.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                {
                                    // Same handling for a plain HTML checkbox, except that its
                                    // class attribute is set or removed directly.
                                    HtmlInputCheckBox cb = (HtmlInputCheckBox)repeaterItem.FindControl(field.surfaceFieldName);

                                    HtmlInputCheckBox lblCB = (HtmlInputCheckBox)repeaterItem.FindControl("lblchk" + field.surfaceFieldName);

                                    if (cb != null && lblCB != null)
                                    {
                                        cb.Visible = editMode;
                                        if (editMode)
                                        {
                                            // Setting class to noShow replaces any other class on
                                            // the element.
                                            lblCB.Attributes.Add("class", "noShow");
                                            cb.Attributes.Remove("class");

                                            bool old = false;
                                            if (oldRow != null && oldRow["surfaceFieldValueBool"].ToString() != string.Empty)
                                                old = Convert.ToBoolean(oldRow["surfaceFieldValueBool"].ToString());

                                            cb.Checked = old;
                                            lblCB.Checked = old;

                                            if (old)
                                                lblToSort.Text = "Yes";
                                            else
                                                lblToSort.Text = "No";

                                        }
                                        else
                                        {
                                            lblCB.Attributes.Remove("class");
                                            cb.Attributes.Add("class", "noShow");
                                            fd.surfaceFieldValueBool = cb.Checked;

                                            lblCB.Checked = cb.Checked;

                                            if (fd.surfaceFieldValueBool)
                                                lblToSort.Text = "Yes";
                                            else
                                                lblToSort.Text = "No";
                                        }
                                    }
                                }
                                break;


                            case pNums.FieldType.FieldFormatter:
                                TextBox txtFormatter = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtFormatter != null)
                                {
                                    if (editMode)
                                    {
                                        txtFormatter.RemoveCssClass("noShow");
                                        // Behaves like the Text case, except that edit mode
                                        // disables the box for fields marked read-only.
                                        txtFormatter.Enabled = !field.isReadOnly;

                                        string old = String.Empty;
                                        string final = String.Empty;
                                        if (oldRow != null)
                                            old = oldRow["surfaceFieldValueChar"].ToString();

                                        final = old;

                                        txtFormatter.Text = final;
                                        lblToView.Text = HttpUtility.HtmlEncode(final);
                                        lblToSort.Text = HttpUtility.HtmlEncode(final);

                                    }
                                    else
                                    {
                                        txtFormatter.AddCssClass("noShow");
                                        fd.surfaceFieldValueChar = txtFormatter.Text;

                                        lblToView.Text = HttpUtility.HtmlEncode(fd.surfaceFieldValueChar);
                                        lblToSort.Text = HttpUtility.HtmlEncode(fd.surfaceFieldValueChar);
                                    }
                                }
                                break;

                        }
                    }
                    // fd is appended whether or not its field passed the type test, so surfaceData
                    // carries the keys for every field that had an item.
                    surfaceData.Add(fd);
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            // The handler receives the method name and the session's user. Redirect with false
            // does not end the response, so the rest of the request still runs, and entries
            // already added to surfaceData stay in the list.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]); Response.Redirect("/error", false);
        }

    }
}
