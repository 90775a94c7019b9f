/*
 * Switches one row of a repeater grid between edit mode and display mode, and gathers that row's
 * field values. The field definitions for the item's surface and every stored value for the item
 * are loaded once at the start. The row's own action links, the grid's header cells and the other
 * rows' action links are then switched for the requested mode. Each field then has its inputs
 * filled from the stored data (edit) or read back into a record (display), and that record is
 * appended to the caller's list. Visibility is driven mostly by adding or removing the "noShow"
 * CSS class, so hidden controls still render. Any exception is logged, and the user is redirected
 * to the error page.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Globalization;


using framework_library;
using pNums = framework_business.pNums;
using framework_business;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_grid : ISurfaceBase
{
    /// <summary>
    /// Fills surfaceData with at most one oSurfaceFieldData per field: one for each field that has
    /// a stored row, plus one for each active grid field without one. In edit mode the appended
    /// records still hold their loaded values, apart from the ids set below. In display mode the
    /// handled types get the values read from the row's inputs. The list comes in by ref and is
    /// only appended to, so the caller decides whether it starts empty.
    /// </summary>
    private void SetRowMode(RepeaterItem repeaterItem, oSurfaceItem surfaceItem, bool editMode, ref ArrayList surfaceData)
    {
        try
        {
            // Field definitions for this surface, ordered by their sequence column. Their order
            // sets the order in which records are appended to surfaceData.
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString(), "sequence", "pal_", false);
            // Every stored value for this surface item is loaded in one query. Each field's rows
            // are then filtered out of this table in memory, rather than queried once per field.
            DataTable dt_fieldData = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", surfaceItem.surfaceId + "," + surfaceItem.recId, "recId", "pal_", false);
            DataTable dt_tmpFieldData = new DataTable();
            // Clone copies only the columns and constraints, not the rows. The temporary table can
            // then take the filtered rows of each field with the same schema. The empty table
            // created just above is discarded.
            dt_tmpFieldData = dt_fieldData.Clone();

            Label lblItem = null;
            LinkButton lnkE;
            LinkButton lnkS;
            LinkButton lnkR;
            LinkButton lnkC;
            LinkButton lnkV;
            // These are the row's own action links. Any that the item template doesn't contain
            // come back null and are skipped by the checks below.
            lnkE = (LinkButton)repeaterItem.FindControl("lnkEdit");
            lnkS = (LinkButton)repeaterItem.FindControl("lnkSaveRow");
            lnkR = (LinkButton)repeaterItem.FindControl("lnkRemove");
            lnkC = (LinkButton)repeaterItem.FindControl("lnkCancel");
            lnkV = (LinkButton)repeaterItem.FindControl("lnkView");
            // repeaterItem.Parent is the Repeater, and its first child is taken as the header
            // item, whose first child is searched for the header cells. Relabelling these cells
            // changes the column headings for the whole grid, not only for this row.
            HtmlTableCell thE = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell thR = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thDelete");
            // In edit mode this row shows Save and Cancel and hides Edit, Remove and View; display
            // mode reverses each of these. The links stay in the page either way, because only the
            // noShow class changes.
            if (editMode)
            {
                if (thE != null) thE.InnerText = "Save";
                if (thR != null) thR.InnerText = "Cancel";
                if (lblItem != null) lblItem.AddCssClass("noShow");
                if (lnkE != null) lnkE.AddCssClass("noShow");
                if (lnkS != null) lnkS.RemoveCssClass("noShow");
                if (lnkR != null) lnkR.AddCssClass("noShow");
                if (lnkC != null) lnkC.RemoveCssClass("noShow");
                if (lnkV != null) lnkV.AddCssClass("noShow");
            }
            else
            {
                if (thE != null) thE.InnerText = "Edit";
                if (thR != null) thR.InnerText = "Delete";
                if (lblItem != null) lblItem.RemoveCssClass("noShow");
                if (lnkE != null) lnkE.RemoveCssClass("noShow");
                if (lnkS != null) lnkS.AddCssClass("noShow");
                if (lnkR != null) lnkR.RemoveCssClass("noShow");
                if (lnkC != null) lnkC.AddCssClass("noShow");
                if (lnkV != null) lnkV.RemoveCssClass("noShow");
            }
            // The cast requires the row's parent to be a Repeater; any other parent throws and
            // ends in the catch below. While one row is in edit mode, every other row loses its
            // Edit, Remove and View links, so no second row can be opened. Leaving edit mode
            // brings them back on every other row.
            foreach (RepeaterItem ri in ((Repeater)repeaterItem.Parent).Items)
            {
                if (ri != repeaterItem)
                {
                    LinkButton lnkE2;
                    LinkButton lnkR2;
                    LinkButton lnkV2;
                    lnkE2 = (LinkButton)ri.FindControl("lnkEdit");
                    lnkR2 = (LinkButton)ri.FindControl("lnkRemove");
                    lnkV2 = (LinkButton)ri.FindControl("lnkView");
                    if (editMode)
                    {
                        if (lnkE2 != null) lnkE2.AddCssClass("noShow");
                        if (lnkR2 != null) lnkR2.AddCssClass("noShow");
                        if (lnkV2 != null) lnkV2.AddCssClass("noShow");
                    }
                    else
                    {
                        if (lnkE2 != null) lnkE2.RemoveCssClass("noShow");
                        if (lnkR2 != null) lnkR2.RemoveCssClass("noShow");
                        if (lnkV2 != null) lnkV2.RemoveCssClass("noShow");
                    }
                }
            }


            foreach (oSurfaceField f in surfaceFields)
            {
                // The table is cleared for each field so that rows from the previous field can't
                // remain. Every later Rows[0] read depends on the table holding only this field's
                // rows.
                dt_tmpFieldData.Clear();
                // Field<int> needs surfaceFieldId to be a non-null integer in every row.
                // LoadOption.OverwriteChanges loads the copied rows with both their current and
                // original versions set to the source values.
                dt_fieldData.AsEnumerable().Where(row => row.Field<int>("surfaceFieldId") == f.recId).CopyToDataTable(dt_tmpFieldData, LoadOption.OverwriteChanges);
                // The break at the end of this body means only the first stored record of each
                // field is processed. An active grid field with no stored record gets a new one.
                List<oSurfaceFieldData> fieldItems = utils.ConvertDataTableToList(dt_tmpFieldData, typeof(oSurfaceFieldData)).Cast<oSurfaceFieldData>().ToList();
                // A field that is inactive or not a grid field, and has no stored row, gets no
                // record. Its inner loop then never runs and nothing is appended for it.
                if (fieldItems.Count == 0 && f.isGrid && f.isActive)
                    fieldItems.Add(new oSurfaceFieldData());
                foreach (oSurfaceFieldData fd in fieldItems)
                {
                    // The ids are set on loaded and new records alike, so every appended record
                    // points at this field, this surface and this item.
                    fd.surfaceFieldID = f.recId;
                    fd.surfaceId = surfaceItem.surfaceId;
                    fd.surfaceItemId = surfaceItem.recId;

                    // The display label for a field is found by the prefix "lbl" plus the field
                    // name. It is hidden in edit mode and shown in display mode, the opposite of
                    // the field's input.
                    lblItem = (Label)repeaterItem.FindControl("lbl" + f.surfaceFieldName);
                    if (editMode)
                    {
                        if (lblItem != null) lblItem.AddCssClass("noShow");
                    }
                    else
                    {
                        if (lblItem != null) lblItem.RemoveCssClass("noShow");
                    }

                    // Only active grid fields whose type id is not in this list have their inputs
                    // handled below, together with the field named ParentSurfaceItemId whatever
                    // its flags or type. Fields left out still reach surfaceData.Add, carrying
                    // their loaded or default values.
                    if ((f.isGrid && f.isActive
                        && f.surfaceFieldTypeId != 1
                        && f.surfaceFieldTypeId != 2
                        && f.surfaceFieldTypeId != 16
                        && f.surfaceFieldTypeId != 12
                        && f.surfaceFieldTypeId != 10
                        && f.surfaceFieldTypeId != 24
                        && f.surfaceFieldTypeId != 18
                        && f.surfaceFieldTypeId != 28
                        && f.surfaceFieldTypeId != 22
                        && f.surfaceFieldTypeId != 14
                        && f.surfaceFieldTypeId != 11
                        && f.surfaceFieldTypeId != 29
                        && f.surfaceFieldTypeId != 23
                        && f.surfaceFieldTypeId != 21
                        && f.surfaceFieldTypeId != 19
                        && f.surfaceFieldTypeId != 13
                        && f.surfaceFieldTypeId != 27)
                        || (f.surfaceFieldName == "ParentSurfaceItemId"))
                    {
                        // A second label, found by the prefix "lblToSort" plus the field name,
                        // gets the same text as lblItem in every branch that sets one.
                        Label lblToSort = (Label)repeaterItem.FindControl("lblToSort" + f.surfaceFieldName);
                        if (lblItem == null) { lblItem = (Label)repeaterItem.FindControl("lbl" + f.surfaceFieldName); }

                        // The numeric type id is cast to pNums.FieldType. Ids that match no case
                        // below fall through to default and change nothing.
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), f.surfaceFieldTypeId))
                        {
                            //Hyperlink
                            case pNums.FieldType.Hyperlink:
                                // These four types, together with MultipleChoice and default,
                                // toggle no input and keep whatever values the record was loaded
                                // with.
                                break;
                            //HyperlinkNoValidate
                            case pNums.FieldType.HyperlinkNoValidate:
                                break;
                            //Html
                            case pNums.FieldType.Html:
                                break;
                            //ContentHook
                            case pNums.FieldType.ContentHook:
                                break;
                            //Date
                            case pNums.FieldType.Date:
                                // The date input is a TextBox whose ID is the field name. If the
                                // row has none, this field type is skipped.
                                TextBox txtBoxD = (TextBox)repeaterItem.FindControl(f.surfaceFieldName);
                                if (txtBoxD == null)
                                    break;
                                // The picker wrapper is found by the prefix "dvdt" plus the field
                                // name. Its class attribute is removed and set again as a whole in
                                // both modes.
                                HtmlGenericControl divtxtBoxDDatePicker = (HtmlGenericControl)repeaterItem.FindControl("dvdt" + f.surfaceFieldName);
                                string dateFormat = "";
                                // The format follows the date type. For 5 March 2021, Year gives
                                // "2021", MonthAndYear gives the current culture's month name plus
                                // the year, such as "March 2021", and any other type gives
                                // "05/03/2021".
                                if (f.surfaceDateTypeId == pNums.SurfaceDateType.Year) dateFormat = "yyyy"; else if (f.surfaceDateTypeId == pNums.SurfaceDateType.MonthAndYear) dateFormat = "MMMM yyyy"; else dateFormat = "dd/MM/yyyy";
                                if (editMode)
                                {
                                    divtxtBoxDDatePicker.Attributes.Remove("class");
                                    divtxtBoxDDatePicker.Attributes.Add("class", "input-group date ");
                                    txtBoxD.RemoveCssClass("noShow");
                                    // RegisterStartupScript takes a fixed type and key. If several
                                    // date fields or rows register in the same response, the
                                    // script is emitted only once.
                                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myGridDatePicker", "SetDatePicker();", true);
                                    string dateText = string.Empty;
                                    // The starting text is the current date when defaultToCurrent
                                    // is set, otherwise the default value. A stored date in the
                                    // field's first row replaces either of these.
                                    if (f.defaultToCurrent) dateText = System.DateTime.Now.ToString(dateFormat);
                                    else if (f.defaultValue != "") dateText = f.defaultValue;
                                    else dateText = "";
                                    // A stored date is converted from its string form and shown in
                                    // the field's format. For example, a stored 5 March 2021 on a
                                    // Year field shows "2021".
                                    if (dt_tmpFieldData.Rows.Count > 0)
                                        if (dt_tmpFieldData.Rows[0]["surfaceFieldValueDate"].ToString() != string.Empty)
                                            dateText = Convert.ToDateTime(dt_tmpFieldData.Rows[0]["surfaceFieldValueDate"].ToString()).ToString(dateFormat);
                                    txtBoxD.Text = dateText;
                                    lblItem.Text = dateText;
                                    lblToSort.Text = dateText;
                                }
                                else
                                {
                                    divtxtBoxDDatePicker.Attributes.Remove("class");
                                    divtxtBoxDDatePicker.Attributes.Add("class", "input-group date noShow");

                                    txtBoxD.AddCssClass("noShow");
                                    // When the date box is empty, the record keeps the date it was
                                    // loaded with and the labels keep their current text.
                                    if (txtBoxD.Text != string.Empty)
                                    {
                                        // Keeps the last comma-separated segment of the posted
                                        // text. For example "01/02/2020,05/06/2021" becomes
                                        // "05/06/2021".
                                        string text = txtBoxD.Text.Split(',').Reverse().Distinct().First().Replace(",,,,", "").Replace(",,,,,", "");
                                        // A Year field holds only the year, so "2021" becomes
                                        // "2021/01/01" before it is passed to
                                        // utils.formatStringToDate.
                                        if (f.surfaceDateTypeId == pNums.SurfaceDateType.Year) fd.surfaceFieldValueDate = utils.formatStringToDate(text + "/01/01");
                                        else fd.surfaceFieldValueDate = utils.formatStringToDate(text);
                                        lblItem.Text = fd.surfaceFieldValueDate.ToString(dateFormat);
                                        lblToSort.Text = fd.surfaceFieldValueDate.ToString(dateFormat);
                                    }
                                }
                                break;
                            case pNums.FieldType.Boolean:
                                // The control named after the field is checked by its runtime type
                                // name. A CheckBox and an HtmlInputCheckBox take different
                                // branches, and any other type sets nothing for this field.
                                if (repeaterItem.FindControl(f.surfaceFieldName) == null) break;
                                if (repeaterItem.FindControl(f.surfaceFieldName).GetType().Name == "CheckBox")
                                {
                                    CheckBox chk = (CheckBox)repeaterItem.FindControl(f.surfaceFieldName);
                                    // The read-only copy is found by the prefix "lblchk" plus the
                                    // field name. Both checkboxes must exist, or the field is
                                    // skipped.
                                    CheckBox chkLabel = (CheckBox)repeaterItem.FindControl("lblchk" + f.surfaceFieldName);
                                    if (chk == null || chkLabel == null) break;
                                    // The editable checkbox is rendered only in edit mode. The
                                    // read-only copy keeps Visible as it is and is shown or hidden
                                    // only by its class.
                                    chk.Visible = editMode;
                                    if (editMode)
                                    {
                                        chkLabel.AddCssClass("noShow");
                                        chk.RemoveCssClass("noShow");
                                        bool isChecked = false;
                                        // The stored flag is read from its string form, and an
                                        // empty value leaves it unchecked. Text that
                                        // Convert.ToBoolean cannot read throws and ends in the
                                        // catch below.
                                        if (dt_tmpFieldData.Rows.Count > 0 && dt_tmpFieldData.Rows[0]["surfaceFieldValueBool"].ToString() != string.Empty) isChecked = Convert.ToBoolean(dt_tmpFieldData.Rows[0]["surfaceFieldValueBool"].ToString());
                                        chk.Checked = isChecked;
                                        chkLabel.Checked = isChecked;

                                        if (isChecked) { lblToSort.Text = "Yes"; } else { lblToSort.Text = "No"; }
                                    }
                                    else
                                    {
                                        chkLabel.RemoveCssClass("noShow");
                                        chk.AddCssClass("noShow");

                                        // The record takes the editable checkbox's Checked state.
                                        // The read-only copy mirrors it, and the sort label gets
                                        // "Yes" or "No".
                                        fd.surfaceFieldValueBool = chk.Checked;
                                        chkLabel.Checked = chk.Checked;

                                        if (fd.surfaceFieldValueBool) { lblToSort.Text = "Yes"; } else { lblToSort.Text = "No"; }
                                    }
                                }
                                else if (repeaterItem.FindControl(f.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                {
                                    // This is the same logic for HtmlInputCheckBox. Here the class
                                    // attribute is set or removed as a whole instead of adding or
                                    // removing one class, so Remove("class") also drops any other
                                    // classes on the input.
                                    HtmlInputCheckBox chk = (HtmlInputCheckBox)repeaterItem.FindControl(f.surfaceFieldName);
                                    HtmlInputCheckBox chkLabel = (HtmlInputCheckBox)repeaterItem.FindControl("lblchk" + f.surfaceFieldName);
                                    if (chk == null || chkLabel == null) break;
                                    chk.Visible = editMode;
                                    if (editMode)
                                    {
                                        chkLabel.Attributes.Add("class", "noShow");
                                        chk.Attributes.Remove("class");
                                        bool isChecked = false;
                                        if (dt_tmpFieldData.Rows.Count > 0 && dt_tmpFieldData.Rows[0]["surfaceFieldValueBool"].ToString() != string.Empty) isChecked = Convert.ToBoolean(dt_tmpFieldData.Rows[0]["surfaceFieldValueBool"].ToString());
                                        chk.Checked = isChecked;
                                        chkLabel.Checked = isChecked;

                                        if (isChecked) { lblToSort.Text = "Yes"; } else { lblToSort.Text = "No"; }
                                    }
                                    else
                                    {
                                        chkLabel.Attributes.Remove("class");
                                        chk.Attributes.Add("class", "noShow");

                                        fd.surfaceFieldValueBool = chk.Checked;
                                        chkLabel.Checked = chk.Checked;

                                        if (fd.surfaceFieldValueBool) { lblToSort.Text = "Yes"; } else { lblToSort.Text = "No"; }
                                    }
                                }

                                break;
                            //DataBoundDropdown
                            case pNums.FieldType.DataBoundDropdown:
                                // A data-bound dropdown uses four controls: a wrapper found by the
                                // prefix "div", the dropdown named after the field, an optional
                                // reason box ("reason") and a selection box ("sel"). Without the
                                // first three the field is skipped.
                                HtmlGenericControl divddlDataBound = (HtmlGenericControl)repeaterItem.FindControl("div" + f.surfaceFieldName);
                                DropDownList ddlDataBound = (DropDownList)repeaterItem.FindControl(f.surfaceFieldName);
                                TextBox reasonddlDataBound = (TextBox)repeaterItem.FindControl("reason" + f.surfaceFieldName);
                                TextBox seldlDataBound = (TextBox)repeaterItem.FindControl("sel" + f.surfaceFieldName);
                                if (ddlDataBound == null || divddlDataBound == null || seldlDataBound == null) break;
                                if (editMode)
                                {
                                    string storedIds = string.Empty;
                                    string selectedId = string.Empty;
                                    // The stored lookup id is read as text, and only its last
                                    // comma-separated segment is used. For example, "4,12" gives
                                    // "12". With no stored row the text stays empty.
                                    if (dt_tmpFieldData.Rows.Count > 0) storedIds = dt_tmpFieldData.Rows[0]["surfaceFieldLookupID"].ToString();
                                    selectedId = storedIds.Split(',').Reverse().Distinct().First().Replace(",,,,", "").Replace(",,,,,", "");

                                    // The dropdown selection changes only when the id matches an
                                    // item value. Otherwise the current selection is kept.
                                    if (ddlDataBound.Items.FindByValue(selectedId) != null)
                                    {
                                        ddlDataBound.ClearSelection();
                                        ddlDataBound.Items.FindByValue(selectedId).Selected = true;
                                        // The reason box is filled from the loaded record, not
                                        // from the table row. It is enabled only when that record
                                        // carries text, and is otherwise disabled and cleared.
                                        if (reasonddlDataBound != null)
                                            if (fd.surfaceFieldValueChar != string.Empty)
                                            {
                                                string storedReason = fd.surfaceFieldValueChar;
                                                string reasonText = string.Empty;
                                                reasonText = storedReason;
                                                reasonddlDataBound.Enabled = true;
                                                reasonddlDataBound.Text = reasonText;
                                            }
                                            else
                                            {
                                                reasonddlDataBound.Enabled = false;
                                                reasonddlDataBound.Text = string.Empty;
                                            }
                                    }
                                    // The selection box always gets the id worked out above, even
                                    // when the dropdown had no matching item. Display mode falls
                                    // back to this text.
                                    seldlDataBound.Text = selectedId;
                                    divddlDataBound.Attributes.Remove("class");
                                }
                                else
                                {
                                    divddlDataBound.Attributes.Add("class", "noShow");

                                    int lookupId = 0;
                                    // A non-numeric or empty selected value leaves lookupId at 0.
                                    int.TryParse(ddlDataBound.SelectedValue, out lookupId);
                                    // When the dropdown gives no positive id, or only repeats the
                                    // id already on the record, the last segment of the selection
                                    // box is used instead. For example, the dropdown at 7 with a
                                    // record at 7 and a selection box holding "7,9" gives 9.
                                    if (lookupId <= 0 || lookupId == fd.surfaceFieldLookupID)
                                    {
                                        string selText = string.Empty;
                                        selText = seldlDataBound.Text.Split(',').Reverse().Distinct().First().Replace(",,,,", "").Replace(",,,,,", "");
                                        int.TryParse(selText, out lookupId);
                                    }
                                    if (lookupId > 0)
                                    {
                                        fd.surfaceFieldLookupID = lookupId;
                                        // With a positive id, any reason text takes priority. It
                                        // is stored on the record and shown, HTML-encoded, in
                                        // place of the item text. Without reason text, the label
                                        // shows the item's text and the stored reason is cleared.
                                        if (reasonddlDataBound != null && reasonddlDataBound.Text != string.Empty)
                                        {
                                            fd.surfaceFieldValueChar = reasonddlDataBound.Text;
                                            lblItem.Text = HttpUtility.HtmlEncode(reasonddlDataBound.Text);
                                            lblToSort.Text = HttpUtility.HtmlEncode(reasonddlDataBound.Text);
                                        }
                                        else
                                        {
                                            // If the id matches no dropdown item, the id is still
                                            // stored but both labels are left empty.
                                            lblItem.Text = ddlDataBound.Items.FindByValue(lookupId.ToString()) != null ? HttpUtility.HtmlEncode(ddlDataBound.Items.FindByValue(lookupId.ToString()).Text) : string.Empty;
                                            lblToSort.Text = ddlDataBound.Items.FindByValue(lookupId.ToString()) != null ? HttpUtility.HtmlEncode(ddlDataBound.Items.FindByValue(lookupId.ToString()).Text) : string.Empty;
                                            fd.surfaceFieldValueChar = string.Empty;
                                        }
                                    }
                                    else
                                    {
                                        // With no positive id from either source, the lookup, the
                                        // reason and both labels are all cleared.
                                        fd.surfaceFieldLookupID = 0;
                                        lblItem.Text = string.Empty;
                                        lblToSort.Text = string.Empty;
                                        fd.surfaceFieldValueChar = string.Empty;
                                    }
                                }
                                break;
                            //Text
                            case pNums.FieldType.Text:
                                // A text field's input is a TextBox named after the field. If it
                                // is missing, the field is skipped.
                                TextBox txtBoxT = (TextBox)repeaterItem.FindControl(f.surfaceFieldName);
                                if (txtBoxT == null)
                                    break;
                                if (editMode)
                                {
                                    txtBoxT.RemoveCssClass("noShow");
                                    string storedValue = string.Empty;
                                    string text = string.Empty;
                                    // The stored text is taken from the field's first row, which
                                    // is the same record as fd.
                                    if (dt_tmpFieldData.Rows.Count > 0) storedValue = dt_tmpFieldData.Rows[0]["surfaceFieldValueChar"].ToString();
                                    text = storedValue;

                                    txtBoxT.Text = text;
                                    // The labels get HTML-encoded text, while the TextBox gets the
                                    // plain text.
                                    lblItem.Text = HttpUtility.HtmlEncode(text);
                                    lblToSort.Text = HttpUtility.HtmlEncode(text);
                                }
                                else
                                {
                                    txtBoxT.AddCssClass("noShow");
                                    // The whole typed text is stored.
                                    fd.surfaceFieldValueChar = txtBoxT.Text;
                                    lblItem.Text = HttpUtility.HtmlEncode(fd.surfaceFieldValueChar);
                                    lblToSort.Text = HttpUtility.HtmlEncode(fd.surfaceFieldValueChar);
                                }

                                break;
                            //TextArea
                            case pNums.FieldType.TextArea:
                                // A text area uses the same steps as Text. The only difference is
                                // that its input is disabled in edit mode when the field is
                                // read-only.
                                TextBox txtBoxA = (TextBox)repeaterItem.FindControl(f.surfaceFieldName);
                                if (txtBoxA == null)
                                    break;
                                if (editMode)
                                {
                                    txtBoxA.RemoveCssClass("noShow");
                                    txtBoxA.Enabled = (f.isReadOnly) ? false : true;
                                    string storedValue = string.Empty;
                                    string text = string.Empty;
                                    if (dt_tmpFieldData.Rows.Count > 0) storedValue = dt_tmpFieldData.Rows[0]["surfaceFieldValueChar"].ToString();
                                    text = storedValue;

                                    txtBoxA.Text = text;
                                    lblItem.Text = HttpUtility.HtmlEncode(text);
                                    lblToSort.Text = HttpUtility.HtmlEncode(text);
                                }
                                else
                                {
                                    txtBoxA.AddCssClass("noShow");
                                    // As with Text, the whole text is stored and the labels show
                                    // it HTML-encoded.
                                    fd.surfaceFieldValueChar = txtBoxA.Text;
                                    lblItem.Text = HttpUtility.HtmlEncode(fd.surfaceFieldValueChar);
                                    lblToSort.Text = HttpUtility.HtmlEncode(fd.surfaceFieldValueChar);
                                }

                                break;
                            //Numeric
                            case pNums.FieldType.Numeric:
                                TextBox txtBoxN = (TextBox)repeaterItem.FindControl(f.surfaceFieldName);
                                if (txtBoxN == null)
                                    break;
                                if (editMode)
                                {
                                    txtBoxN.RemoveCssClass("noShow");

                                    string storedValue = string.Empty;
                                    // The stored number is shown with the column's own ToString,
                                    // without any number formatting.
                                    if (dt_tmpFieldData.Rows.Count > 0) storedValue = dt_tmpFieldData.Rows[0]["surfaceFieldValueNum"].ToString();
                                    txtBoxN.Text = storedValue;
                                    lblItem.Text = storedValue;
                                    lblToSort.Text = storedValue;
                                }
                                else
                                {
                                    txtBoxN.AddCssClass("noShow");

                                    int number = 0;
                                    // NumberStyles.Number accepts signs, surrounding spaces and
                                    // the current culture's group separator, so "1,234" under a
                                    // culture whose group separator is a comma gives 1234. Text
                                    // that cannot be parsed, such as "12.5" or an empty box,
                                    // stores 0, replacing the loaded value.
                                    int.TryParse(txtBoxN.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out number);
                                    fd.surfaceFieldValueNum = number;
                                    lblItem.Text = fd.surfaceFieldValueNum.ToString();
                                    lblToSort.Text = fd.surfaceFieldValueNum.ToString();
                                }
                                break;
                            //Decimal
                            case pNums.FieldType.Decimal:
                                TextBox txtBoxC = (TextBox)repeaterItem.FindControl(f.surfaceFieldName);
                                if (txtBoxC == null)
                                    break;
                                // The currency layout applies only when the TextBox sits directly
                                // inside an HtmlGenericControl. Otherwise the plain branch below
                                // toggles the TextBox itself.
                                if (f.isCurrency && txtBoxC.Parent.GetType() == typeof(HtmlGenericControl))
                                {
                                    HtmlGenericControl div_CurrencyTxt = (HtmlGenericControl)txtBoxC.Parent;
                                    // The label's parent is cast as the display wrapper. A parent
                                    // of any other type throws and ends in the catch below.
                                    HtmlGenericControl div_Currency = (HtmlGenericControl)lblItem.Parent;
                                    if (div_CurrencyTxt == null || div_Currency == null)
                                        break;

                                    // The two wrappers swap: edit mode shows the input group and
                                    // hides the display group, and display mode does the reverse.
                                    if (editMode)
                                    {
                                        div_CurrencyTxt.Attributes.Remove("class");
                                        div_CurrencyTxt.Attributes.Add("class", "input-group");
                                        div_Currency.Attributes.Remove("class");
                                        div_Currency.Attributes.Add("class", "input-group noShow");
                                        string storedValue = string.Empty;
                                        string text = string.Empty;
                                        if (dt_tmpFieldData.Rows.Count > 0) storedValue = dt_tmpFieldData.Rows[0]["surfaceFieldValueDecimal"].ToString();
                                        text = storedValue;
                                        txtBoxC.Text = text;
                                        lblItem.Text = text;
                                        lblToSort.Text = text;
                                    }
                                    else
                                    {
                                        div_CurrencyTxt.Attributes.Remove("class");
                                        div_CurrencyTxt.Attributes.Add("class", "input-group noShow");
                                        div_Currency.Attributes.Remove("class");
                                        div_Currency.Attributes.Add("class", "input-group");
                                        decimal amount = 0;
                                        // The typed amount is read with the current culture's
                                        // separators, and text that cannot be parsed stores 0.
                                        // Both labels show the text returned by
                                        // utils.returnFormattedDecimal for the stored amount.
                                        decimal.TryParse(txtBoxC.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out amount);
                                        fd.surfaceFieldValueDecimal = amount;
                                        lblItem.Text = utils.returnFormattedDecimal(Convert.ToString(fd.surfaceFieldValueDecimal));
                                        lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(fd.surfaceFieldValueDecimal));
                                    }

                                }
                                else
                                {
                                    if (editMode)
                                    {
                                        txtBoxC.RemoveCssClass("noShow");

                                        string storedValue = string.Empty;
                                        if (dt_tmpFieldData.Rows.Count > 0) storedValue = dt_tmpFieldData.Rows[0]["surfaceFieldValueDecimal"].ToString();
                                        txtBoxC.Text = storedValue;
                                        lblItem.Text = storedValue;
                                        lblToSort.Text = storedValue;
                                    }
                                    else
                                    {
                                        txtBoxC.AddCssClass("noShow");

                                        decimal amount = 0;
                                        // This overload also parses with NumberStyles.Number and
                                        // the current culture, so it accepts the same input as the
                                        // currency branch. Failure also stores 0.
                                        decimal.TryParse(txtBoxC.Text, out amount);
                                        fd.surfaceFieldValueDecimal = amount;
                                        lblItem.Text = utils.returnFormattedDecimal(Convert.ToString(fd.surfaceFieldValueDecimal));
                                        lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(fd.surfaceFieldValueDecimal));
                                    }

                                }

                                break;
                            //MultipleChoice
                            case pNums.FieldType.MultipleChoice:
                                break;
                            //MultipleResponse
                            case pNums.FieldType.MultipleResponse:
                                // A multiple-response field uses a ListBox named after the field.
                                // Unlike the other types, it is shown or hidden through Visible
                                // rather than through a class.
                                ListBox ddlListBox = (ListBox)repeaterItem.FindControl(f.surfaceFieldName);
                                if (ddlListBox == null)
                                    break;
                                if (editMode)
                                {
                                    ddlListBox.Visible = true;

                                    ddlListBox.ClearSelection();
                                    // The selection is rebuilt from the label's current text.
                                    // "Red; Blue" splits into "Red" and " Blue", and after
                                    // trimming each matches the item with that text. Items whose
                                    // own text contains ';' cannot be matched this way.
                                    foreach (var part in lblItem.Text.Split(';'))
                                        foreach (ListItem li in ddlListBox.Items)
                                            if (li.Text.Trim() == part.Trim())
                                                li.Selected = true;
                                }
                                else
                                {
                                    ddlListBox.Visible = false;
                                    // Selected values are stored joined with "," and their
                                    // texts shown joined with "; ", which edit mode reads back.
                                    List<string> selectedValues = new List<string>();
                                    List<string> selectedTexts = new List<string>();
                                    // For example, selected items with values "3" and "5" and
                                    // texts "Red" and "Blue" store "3,5" and show "Red; Blue".
                                    foreach (ListItem li in ddlListBox.Items)
                                    {
                                        if (li.Selected)
                                        {
                                            selectedValues.Add(li.Value);
                                            selectedTexts.Add(li.Text.Trim());
                                        }
                                    }
                                    fd.surfaceFieldValueChar = string.Join(",", selectedValues);
                                    lblItem.Text = string.Join("; ", selectedTexts);
                                    lblToSort.Text = lblItem.Text;
                                }
                                break;
                            //DataBoundLargeDropdown
                            case pNums.FieldType.DataBoundLargeDropdown:
                                // This repeats the DataBoundDropdown logic with the same control
                                // prefixes. The difference is that missing controls are skipped by
                                // an enclosing if rather than by a break.
                                HtmlGenericControl divddlDataBoundLarge = (HtmlGenericControl)repeaterItem.FindControl("div" + f.surfaceFieldName);
                                DropDownList ddlDataBoundLarge = (DropDownList)repeaterItem.FindControl(f.surfaceFieldName);
                                TextBox reasonddlDataBoundLarge = (TextBox)repeaterItem.FindControl("reason" + f.surfaceFieldName);
                                TextBox seldlDataBoundLarge = (TextBox)repeaterItem.FindControl("sel" + f.surfaceFieldName);
                                if (ddlDataBoundLarge != null && divddlDataBoundLarge != null && seldlDataBoundLarge != null)
                                    if (editMode)
                                    {
                                        string storedIds = string.Empty;
                                        string selectedId = string.Empty;
                                        if (dt_tmpFieldData.Rows.Count > 0)
                                            storedIds = dt_tmpFieldData.Rows[0]["surfaceFieldLookupID"].ToString();
                                        // Only the last comma-separated segment of the stored
                                        // lookup id is used, as in DataBoundDropdown.
                                        selectedId = storedIds.Split(',').Reverse().Distinct().First().Replace(",,,,", "").Replace(",,,,,", "");
                                        if (ddlDataBoundLarge.Items.FindByValue(selectedId) != null)
                                        {
                                            ddlDataBoundLarge.ClearSelection();
                                            ddlDataBoundLarge.Items.FindByValue(selectedId).Selected = true;
                                            if (reasonddlDataBoundLarge != null)
                                                if (fd.surfaceFieldValueChar != string.Empty)
                                                {
                                                    string storedReason = fd.surfaceFieldValueChar;
                                                    string reasonText = string.Empty;
                                                    reasonText = storedReason;
                                                    reasonddlDataBoundLarge.Enabled = true;
                                                    reasonddlDataBoundLarge.Text = reasonText;
                                                }
                                                else
                                                {
                                                    reasonddlDataBoundLarge.Enabled = false;
                                                    reasonddlDataBoundLarge.Text = string.Empty;
                                                }
                                        }
                                        seldlDataBoundLarge.Text = selectedId;
                                        divddlDataBoundLarge.Attributes.Remove("class");
                                    }
                                    else
                                    {
                                        divddlDataBoundLarge.Attributes.Add("class", "noShow");
                                        int lookupId = 0;
                                        int.TryParse(ddlDataBoundLarge.SelectedValue, out lookupId);
                                        // The fallback to the selection box applies when the
                                        // dropdown gives no positive id or only repeats the
                                        // record's current id.
                                        if (lookupId <= 0 || lookupId == fd.surfaceFieldLookupID)
                                        {
                                            string selText = string.Empty;
                                            selText = seldlDataBoundLarge.Text.Split(',').Reverse().Distinct().First().Replace(",,,,", "").Replace(",,,,,", "");
                                            int.TryParse(selText, out lookupId);
                                        }
                                        if (lookupId > 0)
                                        {
                                            fd.surfaceFieldLookupID = lookupId;
                                            if (reasonddlDataBoundLarge != null && reasonddlDataBoundLarge.Text != string.Empty)
                                            {
                                                fd.surfaceFieldValueChar = reasonddlDataBoundLarge.Text;
                                                // The reason text, stored on the record, is shown
                                                // HTML-encoded in both labels.
                                                lblItem.Text = HttpUtility.HtmlEncode(fd.surfaceFieldValueChar);
                                                lblToSort.Text = HttpUtility.HtmlEncode(fd.surfaceFieldValueChar);
                                            }
                                            else
                                            {
                                                lblItem.Text = ddlDataBoundLarge.Items.FindByValue(lookupId.ToString()) != null ? HttpUtility.HtmlEncode(ddlDataBoundLarge.Items.FindByValue(lookupId.ToString()).Text) : string.Empty;
                                                lblToSort.Text = ddlDataBoundLarge.Items.FindByValue(lookupId.ToString()) != null ? HttpUtility.HtmlEncode(ddlDataBoundLarge.Items.FindByValue(lookupId.ToString()).Text) : string.Empty;
                                                fd.surfaceFieldValueChar = string.Empty;
                                            }
                                        }
                                        else
                                        {
                                            fd.surfaceFieldLookupID = 0;
                                            lblItem.Text = string.Empty;
                                            lblToSort.Text = string.Empty;
                                            fd.surfaceFieldValueChar = string.Empty;
                                        }

                                    }
                                break;
                            // Any other field type changes no input, and its record keeps its
                            // loaded values.
                            default:
                                break;
                        }
                    }
                    // The record is appended whether or not its type was handled above.
                    surfaceData.Add(fd);
                    break;
                }
            }
        }
        catch (Exception exc)
        {

            // The error is logged with this method's name and the session user. With false as the
            // second argument, Redirect doesn't end the response, so the rest of the request still
            // runs. The caller keeps any records appended before the failure.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
