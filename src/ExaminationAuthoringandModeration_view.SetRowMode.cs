/*
 * Switches one repeater row of a surface grid between edit and display mode and collects that
 * row's field values. SetRowMode loads the surface's field definitions and the item's stored field
 * data. It sets the header captions and the row's action links for the chosen mode, and hides or
 * restores the action links on every other row. For each field it copies that field's stored rows
 * into a scratch table and takes the first record; for handled field types it either fills the
 * input control from stored data (edit) or reads the control back into the record (display),
 * refreshing the display and sort labels. Each processed record is appended to the caller's list,
 * and any exception is logged before redirecting to an error page.
 */
#region
using framework_business;
using framework_library;
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using Telerik.Web.UI;
#endregion

#region

public partial class controls_surface_custom_ExaminationAuthoringandModeration_view : ISurfaceBase
{
    /// <summary>
    /// Visibility is toggled throughout by adding or removing the "noShow" CSS class rather than by
    /// setting Visible, except for checkboxes and list boxes. surfaceData belongs to the caller and
    /// is only appended to, never cleared, so repeated calls accumulate records. In edit mode the
    /// appended records carry the stored values unchanged, because only display mode writes control
    /// values into them; the call with editMode false is therefore the one that captures what the
    /// user typed.
    /// </summary>
    private void SetRowMode(RepeaterItem repeaterItem, oSurfaceItem surfaceItem, bool editMode, ref ArrayList surfaceData)
    {
        // Any exception in the lookups, casts or label updates skips the rest of the row and is
        // handled in the catch block at the end.
        try
        {
            #region var

            // Field definitions are fetched with the surface's id as the single criterion; the
            // loop further down walks them in the order this call returns.
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                "surfaceId", surfaceItem.surfaceId.ToString(), "sequence", "pal_", false);
            // The criteria string pairs with the comma-separated column list, so surfaceId 5 and
            // item recId 42 give "5,42". The result holds the stored values of every field for
            // this one item.
            DataTable data = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData),
                "surfaceId,surfaceItemId", surfaceItem.surfaceId + "," + surfaceItem.recId, "recId", "pal_", false);
            // Clone copies only the schema of data, not its rows, so fieldData starts empty but
            // has the columns that CopyToDataTable below needs to append matching rows.
            DataTable fieldData = new DataTable();
            fieldData = data.Clone();
            #endregion

            LinkButton lnkEdit = null;
            LinkButton lnkSaveRow = null;
            LinkButton lnkRemove = null;
            LinkButton lnkCancel = null;
            LinkButton lnkView = null;
            Label lblF = null;

            // Casts return null when a template lacks a link, and every later use is guarded, so a
            // row template may omit any of these buttons.
            lnkEdit = (LinkButton)repeaterItem.FindControl("lnkEdit");
            lnkSaveRow = (LinkButton)repeaterItem.FindControl("lnkSaveRow");
            lnkRemove = (LinkButton)repeaterItem.FindControl("lnkRemove");
            lnkCancel = (LinkButton)repeaterItem.FindControl("lnkCancel");
            lnkView = (LinkButton)repeaterItem.FindControl("lnkView");

            // The header cells are looked up through the repeater's first child and that child's
            // first control, so this relies on the header item being rendered first. If the
            // repeater has no children, the indexer throws and the catch block handles it.
            HtmlTableCell thEdit = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell thDelete = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thDelete");

            if (editMode)
            {
                // While a row is being edited, the action columns are relabelled to match the Save
                // and Cancel links shown in that row.
                if (thEdit != null) thEdit.InnerText = "Save";
                if (thDelete != null) thDelete.InnerText = "Cancel";

                if (lblF != null) lblF.AddCssClass("noShow");
                // In edit mode this row shows only Save and Cancel; the else branch restores Edit,
                // Delete and View and hides Save and Cancel again.
                if (lnkEdit != null) lnkEdit.AddCssClass("noShow");
                if (lnkSaveRow != null) lnkSaveRow.RemoveCssClass("noShow");
                if (lnkRemove != null) lnkRemove.AddCssClass("noShow");
                if (lnkCancel != null) lnkCancel.RemoveCssClass("noShow");
                if (lnkView != null) lnkView.AddCssClass("noShow");
            }
            else
            {
                if (thEdit != null) thEdit.InnerText = "Edit";
                if (thDelete != null) thDelete.InnerText = "Delete";

                if (lblF != null) lblF.RemoveCssClass("noShow");
                if (lnkEdit != null) lnkEdit.RemoveCssClass("noShow");
                if (lnkSaveRow != null) lnkSaveRow.AddCssClass("noShow");
                if (lnkRemove != null) lnkRemove.RemoveCssClass("noShow");
                if (lnkCancel != null) lnkCancel.AddCssClass("noShow");
                if (lnkView != null) lnkView.RemoveCssClass("noShow");
            }

            // Every other row loses its Edit, Delete and View links while this row is in edit
            // mode, and gets them back when it leaves it. Their Save and Cancel links are not
            // touched here.
            foreach (RepeaterItem ri in ((Repeater)repeaterItem.Parent).Items)
            {
                if (ri != repeaterItem)
                {
                    lnkEdit = (LinkButton)ri.FindControl("lnkEdit");
                    lnkRemove = (LinkButton)ri.FindControl("lnkRemove");
                    lnkView = (LinkButton)ri.FindControl("lnkView");

                    if (editMode)
                    {
                        if (lnkEdit != null) lnkEdit.AddCssClass("noShow");
                        if (lnkRemove != null) lnkRemove.AddCssClass("noShow");
                        if (lnkView != null) lnkView.AddCssClass("noShow");
                    }
                    else
                    {
                        if (lnkEdit != null) lnkEdit.RemoveCssClass("noShow");
                        if (lnkRemove != null) lnkRemove.RemoveCssClass("noShow");
                        if (lnkView != null) lnkView.RemoveCssClass("noShow");
                    }
                }
            }



            // Each field is processed independently against the shared fieldData scratch table.
            foreach (oSurfaceField field in surfaceFields)
            {
                #region baseSurfaceDataManaged

                // Clearing before each field keeps the previous field's rows from being mixed into
                // this field's data.
                fieldData.Clear();

                // This overload appends matching rows to fieldData and returns nothing. When no
                // stored row matches this field, fieldData stays empty, and an active grid field
                // gets a new record below.
                data.AsEnumerable()
                    .Where(row => row.Field<Int32>("surfaceFieldId") == field.recId)
                    .CopyToDataTable(fieldData, LoadOption.OverwriteChanges);

                // fieldItems is built from fieldData, and the value-loading branches below also
                // read fieldData.Rows[0] directly. A field that is not both grid and active and
                // has no stored row yields an empty list, so nothing is appended for it.
                List<oSurfaceFieldData> fieldItems = utils.ConvertDataTableToList(fieldData, typeof(oSurfaceFieldData)).Cast<oSurfaceFieldData>().ToList();
                if (fieldItems.Count == 0 && field.isGrid && field.isActive)
                    fieldItems.Add(new oSurfaceFieldData());
                // Because of the break at the end of the body, only the first record of each field
                // is handled and appended, even when several stored rows match.
                foreach (oSurfaceFieldData fieldRecord in fieldItems)
                {
                    // The ids are set on every record, including a new empty one, so the appended
                    // record is linked to this field, surface and item whatever its origin.
                    fieldRecord.surfaceFieldID = field.recId;
                    fieldRecord.surfaceId = surfaceItem.surfaceId;
                    fieldRecord.surfaceItemId = surfaceItem.recId;

                    // lblF now refers to this field's display label. It is hidden while the input
                    // is shown and shown again in display mode.
                    lblF = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);
                    if (editMode)
                    {
                        if (lblF != null) lblF.AddCssClass("noShow");
                    }
                    else
                    {
                        if (lblF != null) lblF.RemoveCssClass("noShow");
                    }


                    // Value handling runs only for active grid fields whose type id is outside the
                    // listed set, or for any field named ParentSurfaceItemId regardless of its
                    // flags or type. Fields that fail this test are still appended below with only
                    // their ids set.
                    if ((field.isGrid && field.isActive
                        && field.surfaceFieldTypeId != 1 && field.surfaceFieldTypeId != 2
                        && field.surfaceFieldTypeId != 16 && field.surfaceFieldTypeId != 12
                        && field.surfaceFieldTypeId != 10 && field.surfaceFieldTypeId != 24
                        && field.surfaceFieldTypeId != 18 && field.surfaceFieldTypeId != 28
                        && field.surfaceFieldTypeId != 22 && field.surfaceFieldTypeId != 14
                        && field.surfaceFieldTypeId != 11 && field.surfaceFieldTypeId != 29
                        && field.surfaceFieldTypeId != 23 && field.surfaceFieldTypeId != 21
                        && field.surfaceFieldTypeId != 19 && field.surfaceFieldTypeId != 13
                        && field.surfaceFieldTypeId != 27) || (field.surfaceFieldName == "ParentSurfaceItemId"))
                    {
                        // The sort label and the display label are assumed to exist in the row
                        // template for every handled field, since the cases below write to them
                        // without a null check.
                        Label lblToSort = (Label)repeaterItem.FindControl("lblToSort" + field.surfaceFieldName);
                        Label lbltxt = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);

                        // The numeric type id is cast to the enum; ids that match none of the
                        // cases fall through the switch without changing any control or record.
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                        {

                            case pNums.FieldType.Textbox:
                                #region TextBox

                                TextBox txt = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txt != null)
                                {
                                    if (editMode)
                                    {
                                        txt.RemoveCssClass("noShow");

                                        // Edit mode reads the stored value from fieldData rather
                                        // than from the control, so any unsaved text left in the
                                        // box is replaced by the stored value. No stored row gives
                                        // an empty box.
                                        string val = string.Empty;
                                        if (fieldData.Rows.Count > 0)
                                            val = fieldData.Rows[0]["surfaceFieldValueChar"].ToString();

                                        txt.Text = val;
                                        // Text labels are HTML-encoded before display because the
                                        // value is free user text; the numeric and date cases
                                        // below write their values unencoded.
                                        lbltxt.Text = HttpUtility.HtmlEncode(val);
                                        lblToSort.Text = HttpUtility.HtmlEncode(val);
                                    }
                                    else
                                    {
                                        txt.AddCssClass("noShow");
                                        // Display mode takes whatever the user typed as the
                                        // record's character value, including an empty string.
                                        fieldRecord.surfaceFieldValueChar = txt.Text;
                                        lbltxt.Text = HttpUtility.HtmlEncode(fieldRecord.surfaceFieldValueChar);
                                        lblToSort.Text = HttpUtility.HtmlEncode(fieldRecord.surfaceFieldValueChar);
                                    }
                                }

                                #endregion
                                break;
                            case pNums.FieldType.TextboxNumeric:
                                #region TextBox

                                TextBox txtNum = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtNum != null)
                                {
                                    if (editMode)
                                    {
                                        txtNum.RemoveCssClass("noShow");

                                        string val = string.Empty;
                                        if (fieldData.Rows.Count > 0)
                                            val = fieldData.Rows[0]["surfaceFieldValueNum"].ToString();

                                        txtNum.Text = val;
                                        lbltxt.Text = val;
                                        lblToSort.Text = val;
                                    }
                                    else
                                    {
                                        txtNum.AddCssClass("noShow");
                                        // TryParse leaves num at 0 on failure, so "abc" or an
                                        // empty box is stored and shown as 0.
                                        int num = 0;
                                        int.TryParse(txtNum.Text, out num);

                                        fieldRecord.surfaceFieldValueNum = num;
                                        lbltxt.Text = fieldRecord.surfaceFieldValueNum.ToString();
                                        lblToSort.Text = fieldRecord.surfaceFieldValueNum.ToString();
                                    }
                                }

                                #endregion
                                break;
                            case pNums.FieldType.TextboxNumericDecimal:
                                #region TextBoxNumericDecimal

                                TextBox txtDec = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtDec != null)
                                {
                                    if (editMode)
                                    {
                                        txtDec.RemoveCssClass("noShow");

                                        string val = string.Empty;
                                        if (fieldData.Rows.Count > 0)
                                            val = fieldData.Rows[0]["surfaceFieldValueDecimal"].ToString();

                                        txtDec.Text = val;
                                        lbltxt.Text = val;
                                        lblToSort.Text = val;
                                    }
                                    else
                                    {
                                        txtDec.AddCssClass("noShow");
                                        // An unparsable entry is stored as 0. The labels show the
                                        // value through utils.returnFormattedDecimal, not the raw
                                        // typed text.
                                        Decimal dec = 0;
                                        Decimal.TryParse(txtDec.Text, out dec);

                                        fieldRecord.surfaceFieldValueDecimal = dec;
                                        lbltxt.Text = utils.returnFormattedDecimal(Convert.ToString(fieldRecord.surfaceFieldValueDecimal), false); ;
                                        lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(fieldRecord.surfaceFieldValueDecimal), false); ;
                                    }
                                }

                                #endregion
                                break;
                            case pNums.FieldType.DropDownList:
                                #region DropDown

                                DropDownList ddl = (DropDownList)repeaterItem.FindControl(field.surfaceFieldName);
                                if (ddl != null)
                                {
                                    if (editMode)
                                    {
                                        ddl.RemoveCssClass("noShow");

                                        string val = string.Empty;
                                        if (fieldData.Rows.Count > 0)
                                            val = fieldData.Rows[0]["surfaceFieldLookupID"].ToString();

                                        // The stored lookup id is selected only if the list
                                        // contains it; otherwise the list keeps its current
                                        // selection, and that item's text is what the labels show.
                                        if (ddl.Items.FindByValue(val) != null)
                                            ddl.SelectedValue = val;

                                        lbltxt.Text = HttpUtility.HtmlEncode(ddl.SelectedItem.Text);
                                        lblToSort.Text = HttpUtility.HtmlEncode(ddl.SelectedItem.Text);
                                    }
                                    else
                                    {
                                        ddl.AddCssClass("noShow");
                                        int num = 0;
                                        // A non-numeric selected value, for example an empty
                                        // placeholder, is stored as lookup id 0.
                                        int.TryParse(ddl.SelectedValue, out num);

                                        fieldRecord.surfaceFieldLookupID = num;
                                        lbltxt.Text = HttpUtility.HtmlEncode(ddl.SelectedItem.Text);
                                        lblToSort.Text = HttpUtility.HtmlEncode(ddl.SelectedItem.Text);
                                    }
                                }

                                #endregion
                                break;
                            case pNums.FieldType.DateTimePicker:
                                #region DateTimePicker

                                TextBox dtp = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (dtp != null)
                                {
                                    if (editMode)
                                    {
                                        dtp.RemoveCssClass("noShow");

                                        string val = string.Empty;
                                        // A stored null date leaves the picker empty; otherwise
                                        // the value is reformatted as day/month/year, which is the
                                        // text format read back in display mode.
                                        if (fieldData.Rows.Count > 0 && !fieldData.Rows[0].IsNull("surfaceFieldValueDate"))
                                            val = Convert.ToDateTime(fieldData.Rows[0]["surfaceFieldValueDate"].ToString()).ToString("dd/MM/yyyy");

                                        dtp.Text = val;
                                        lbltxt.Text = val;
                                        lblToSort.Text = val;
                                    }
                                    else
                                    {
                                        dtp.AddCssClass("noShow");

                                        // An empty picker leaves the record's date and both labels
                                        // unchanged, so clearing the box does not clear a date in
                                        // the record.
                                        if (dtp.Text != string.Empty)
                                        {
                                            fieldRecord.surfaceFieldValueDate = utils.formatStringToDate(dtp.Text);
                                            lbltxt.Text = fieldRecord.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                            lblToSort.Text = fieldRecord.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        }
                                    }
                                }

                                #endregion
                                break;
                            case pNums.FieldType.CheckBox:
                                #region CheckBox
                                // The control is looked up once to bail out when missing and again
                                // to test its runtime type name, because a field may use either a
                                // web CheckBox or a plain HTML checkbox.
                                if (repeaterItem.FindControl(field.surfaceFieldName) == null)
                                    break;
                                if (repeaterItem.FindControl(field.surfaceFieldName).GetType().Name == "CheckBox")
                                {
                                    CheckBox cb = (CheckBox)repeaterItem.FindControl(field.surfaceFieldName);
                                    // The "lblchk" checkbox is a read-only copy shown in display
                                    // mode. Both controls must exist, or this field is skipped
                                    // entirely.
                                    CheckBox lblcb = (CheckBox)repeaterItem.FindControl("lblchk" + field.surfaceFieldName);
                                    if (cb != null && lblcb != null)
                                    {
                                        // Visible is tied to editMode as well as the CSS class, so
                                        // in display mode the editable box is not rendered at all,
                                        // while its Checked value is still read on the server
                                        // below.
                                        cb.Visible = editMode;
                                        if (editMode)
                                        {
                                            lblcb.AddCssClass("noShow");
                                            cb.RemoveCssClass("noShow");

                                            bool val = false;
                                            if (fieldData.Rows.Count > 0 && !fieldData.Rows[0].IsNull("surfaceFieldValueBool"))
                                                val = Convert.ToBoolean(fieldData.Rows[0]["surfaceFieldValueBool"].ToString());

                                            cb.Checked = val;
                                            lblcb.Checked = val;
                                            if (val)
                                            {
                                                // The sort label gets a textual Yes or No, because
                                                // the checkbox state itself cannot be used for
                                                // sorting.
                                                lblToSort.Text = "Yes";
                                            }
                                            else
                                            {
                                                lblToSort.Text = "No";
                                            }
                                        }
                                        else
                                        {
                                            lblcb.RemoveCssClass("noShow");
                                            cb.AddCssClass("noShow");

                                            // The edited state is stored in the record and
                                            // mirrored into the read-only checkbox so the display
                                            // matches what will be saved.
                                            fieldRecord.surfaceFieldValueBool = cb.Checked;
                                            lblcb.Checked = cb.Checked;

                                            if (fieldRecord.surfaceFieldValueBool)
                                            {
                                                lblToSort.Text = "Yes";
                                            }
                                            else
                                            {
                                                lblToSort.Text = "No";
                                            }
                                        }
                                    }
                                }
                                else if(repeaterItem.FindControl(field.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                {
                                    HtmlInputCheckBox cb = (HtmlInputCheckBox)repeaterItem.FindControl(field.surfaceFieldName);
                                    HtmlInputCheckBox lblcb = (HtmlInputCheckBox)repeaterItem.FindControl("lblchk" + field.surfaceFieldName);
                                    if (cb != null && lblcb != null)
                                    {
                                        cb.Visible = editMode;
                                        if (editMode)
                                        {
                                            // HTML checkboxes have their class attribute set or
                                            // removed outright instead of using the CSS helpers,
                                            // so removing it also drops any other classes on the
                                            // element.
                                            lblcb.Attributes.Add("class", "noShow");
                                            cb.Attributes.Remove("class");

                                            bool val = false;
                                            if (fieldData.Rows.Count > 0 && !fieldData.Rows[0].IsNull("surfaceFieldValueBool"))
                                                val = Convert.ToBoolean(fieldData.Rows[0]["surfaceFieldValueBool"].ToString());

                                            cb.Checked = val;
                                            lblcb.Checked = val;
                                            if (val)
                                            {
                                                lblToSort.Text = "Yes";
                                            }
                                            else
                                            {
                                                lblToSort.Text = "No";
                                            }
                                        }
                                        else
                                        {
                                            lblcb.Attributes.Remove("class");
                                            cb.Attributes.Add("class", "noShow");

                                            fieldRecord.surfaceFieldValueBool = cb.Checked;
                                            lblcb.Checked = cb.Checked;

                                            if (fieldRecord.surfaceFieldValueBool)
                                            {
                                                lblToSort.Text = "Yes";
                                            }
                                            else
                                            {
                                                lblToSort.Text = "No";
                                            }
                                        }
                                    }
                                }
                                #endregion
                                break;
                            case pNums.FieldType.MultiSelect:
                                #region ListBox
                                ListBox lb = (ListBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (lb != null)
                                {
                                    if (editMode)
                                    {
                                        // Edit mode rebuilds the selection from the display label,
                                        // not from stored data. A label of "Red; Blue" splits to
                                        // "Red" and " Blue", and after trimming each item whose
                                        // text equals one of them is selected.
                                        String[] val = lbltxt.Text.Split(new char[] { ';' });

                                        // Clearing first ensures that only the items named in the
                                        // label end up selected.
                                        lb.ClearSelection();
                                        foreach (String value in val)
                                        {
                                            foreach (ListItem li in lb.Items)
                                            {
                                                if (li.Text.Trim() == value.Trim())
                                                    li.Selected = true;
                                            }
                                        }                                       

                                        lb.Visible = true;
                                    }
                                    else
                                    {
                                        lb.Visible = false;
                                        // Selected values are stored joined with "," and their
                                        // texts shown joined with "; ", which edit mode reads back.
                                        List<string> selectedValues = new List<string>();
                                        List<string> selectedTexts = new List<string>();
                                        foreach (ListItem li in lb.Items)
                                        {
                                            if (li.Selected)
                                            {
                                                selectedValues.Add(li.Value);
                                                selectedTexts.Add(li.Text.Trim());
                                            }
                                        }
                                        // For example, selecting items with values 3 and 7 and
                                        // texts Red and Blue stores "3,7" and shows "Red; Blue".
                                        fieldRecord.surfaceFieldValueChar = string.Join(",", selectedValues);
                                        lbltxt.Text = string.Join("; ", selectedTexts);
                                        lblToSort.Text = lbltxt.Text;
                                    }
                                }
                                #endregion
                                break;
                            case pNums.FieldType.TextBoxMultiline:
                                #region TextBoxMultiline

                                HtmlTextArea htmlArea = (HtmlTextArea)repeaterItem.FindControl(field.surfaceFieldName);
                                if (htmlArea != null)
                                {
                                    if (editMode)
                                    {
                                        // Only the "noShow" substring is removed, so any other
                                        // classes on the text area survive. If the class attribute
                                        // is absent there is nothing to remove.
                                        if (htmlArea.Attributes["class"] != null)
                                            htmlArea.Attributes["class"] = htmlArea.Attributes["class"].Replace("noShow", "");

                                        string val = string.Empty;
                                        if (fieldData.Rows.Count > 0)
                                            val = fieldData.Rows[0]["surfaceFieldValueChar"].ToString();

                                        htmlArea.Value = val;
                                        lbltxt.Text = HttpUtility.HtmlEncode(val);
                                        lblToSort.Text = HttpUtility.HtmlEncode(val);
                                    }
                                    else
                                    {
                                        // Display mode sets the class attribute to "noShow"
                                        // instead of appending to it, so the edit-mode Replace
                                        // above can later strip it again.
                                        htmlArea.Attributes.Add("class", "noShow");
                                        fieldRecord.surfaceFieldValueChar = htmlArea.Value;
                                        lbltxt.Text = HttpUtility.HtmlEncode(fieldRecord.surfaceFieldValueChar);
                                        lblToSort.Text = HttpUtility.HtmlEncode(fieldRecord.surfaceFieldValueChar);
                                    }
                                }

                                #endregion
                                break;
                        }
                    }

                    // The record goes to the caller's list whether or not a case above changed it;
                    // in edit mode it holds the stored values as loaded.
                    surfaceData.Add(fieldRecord);
                    break;
                }
                #endregion
            }
        }
        catch (Exception ex)
        {
            // The exception is logged with this method's name and the session user, then the user
            // is sent to the error page. Passing false to Redirect lets the current response
            // continue instead of ending it with an abort.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

}
#endregion
