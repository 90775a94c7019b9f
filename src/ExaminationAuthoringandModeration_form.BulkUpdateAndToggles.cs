/*
 * Gathers bulk-edit input, checks field values for uniqueness, sends a registration notice email
 * and switches parts of the surface page between display and edit states. SaveBulkUpdate reads the
 * stored field data for one item and overlays the values typed into the "bulk_" controls. It does
 * not write anything itself; it appends one oSurfaceFieldData per eligible field to the caller's
 * list. IsDuplicate and SendRegistrationEmail each run their own data lookup and, respectively,
 * report on pnlResult or send an email. The toggle methods change only control state: CSS classes,
 * visibility, header text and selections in repeaters and heading buttons. ToggleRowEdit hands the
 * row that matches an item id to SetRowMode.
 */
using framework_business;
using static framework_business.pNums;
using framework_library;
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : ISurfaceBase
{
    #region Bulk Update
    /// <summary>
    /// Builds one oSurfaceFieldData for each bulk field except RadioButton and Grid fields and adds
    /// it to surfaceData. Returns true when every field is processed. Any exception is logged, the
    /// response is redirected to the error page and the method returns false, leaving whatever
    /// entries were already added in surfaceData.
    /// </summary>
    private bool SaveBulkUpdate(oSurfaceItem _surfaceItem, ArrayList bulkFields, ref ArrayList surfaceData)
    {
        try
        {
            // Loads every stored field value for this item in one query; the criteria names and
            // values are paired by comma position, e.g. surfaceId 4 and recId 17 give "4,17".
            DataTable Values = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId", "pal_", false);
            DataTable dt = new DataTable();
            // Clone copies only the columns, giving an empty table with the same schema that is
            // refilled for each field below.
            dt = Values.Clone();
            foreach (oSurfaceField bulkField in bulkFields)
            {
                // RadioButton and Grid fields are skipped entirely, so no entry is produced for
                // them.
                if (bulkField.surfaceFieldTypeId != FieldType.RadioButton.GetHashCode() && bulkField.surfaceFieldTypeId != FieldType.Grid.GetHashCode())
                {
                    oSurfaceFieldData data = new oSurfaceFieldData();
                    // Emptying dt first keeps the rows of the previous field from being picked up
                    // for this one.
                    dt.Clear();

                    // Copies only the stored rows belonging to this field into dt.
                    Values.AsEnumerable().Where(row => row.Field<int>("surfaceFieldId") == bulkField.recId).CopyToDataTable(dt, LoadOption.OverwriteChanges);

                    // Only the first matching stored row is used. When there is none, data stays
                    // the fresh object created above, so the field gets a new record instead of an
                    // updated one.
                    foreach (oSurfaceFieldData row in utils.ConvertDataTableToList(dt, typeof(oSurfaceFieldData)))
                    {
                        data = row;
                        break;
                    }

                    // The identifiers are set on both reused and new records so each entry points
                    // at this field, surface and item.
                    data.surfaceFieldID = bulkField.recId;
                    data.surfaceId = _surfaceItem.surfaceId;
                    data.surfaceItemId = _surfaceItem.recId;
                    switch ((FieldType)Enum.ToObject(typeof(FieldType), bulkField.surfaceFieldTypeId))
                    {
                        case FieldType.Number:
                            // Bulk inputs are found by the id "bulk_" plus the field name, e.g.
                            // field "Score" gives "bulk_Score". The direct cast throws if a
                            // control of another type has that id, and the catch below handles it.
                            TextBox _number = (TextBox)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
                            // ParentSurfaceItemId is left alone, so its number keeps its stored or
                            // default value.
                            if (_number != null && bulkField.surfaceFieldName != "ParentSurfaceItemId")
                            {
                                int _intValue = 0;
                                // A failed parse leaves 0, so blank or non-numeric text such as
                                // "abc" is stored as 0.
                                int.TryParse(_number.Text, out _intValue);
                                data.surfaceFieldValueNum = _intValue;
                            }
                            break;
                        case FieldType.Decimal:
                            TextBox _decimal = (TextBox)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
                            if (_decimal != null)
                            {
                                decimal _decValue = new decimal();
                                // As with numbers, text that does not parse as a decimal stores 0.
                                decimal.TryParse(_decimal.Text, out _decValue);
                                data.surfaceFieldValueDecimal = _decValue;
                            }
                            break;
                        case FieldType.DropDown:
                            DropDownList _drpdwn = (DropDownList)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
                            if (_drpdwn != null)
                            {
                                // Fields with a relational object, other than an empty string or
                                // "0", store text in surfaceFieldValueChar. All other dropdowns
                                // store an integer in surfaceFieldLookupID.
                                if (bulkField.relationalObject.Length > 0 && bulkField.relationalObject != "0")
                                {
                                    // For the "oSurface" relation the visible item text is stored
                                    // rather than its value.
                                    if (bulkField.relationalObject == "oSurface" && _drpdwn.SelectedItem != null)
                                    {
                                        data.surfaceFieldValueChar = _drpdwn.SelectedItem.Text;
                                    }
                                    else
                                    {
                                        data.surfaceFieldValueChar = _drpdwn.SelectedValue.ToString();
                                    }
                                }
                                else
                                {
                                    // An empty or non-numeric selected value is stored as lookup
                                    // id 0.
                                    int _ddValue = 0;
                                    int.TryParse(_drpdwn.SelectedValue, out _ddValue);
                                    data.surfaceFieldLookupID = _ddValue;
                                }
                            }
                            break;
                        case FieldType.Textbox:
                            TextBox _txt = (TextBox)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
                            if (_txt != null)
                            {
                                data.surfaceFieldValueChar = _txt.Text;
                            }
                            break;
                    }
                    // An entry is added even when no matching control was found; it then carries
                    // only the stored values and the identifiers set above.
                    surfaceData.Add(data);
                }
            }
            return true;
        }
        catch (Exception ex)
        {
            // Redirect is called with false so the current response is not ended at this point,
            // which lets the method still return false.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
            return false;
        }
    }

    #endregion Bulk Update

    /// <summary>
    /// Returns true at the first record for the same field on another item whose value equals
    /// textToCheck. It then writes "&lt;display name&gt; is not unique." to lblResult and shows
    /// pnlResult. Otherwise it returns false and leaves the result panel untouched.
    /// </summary>
    private bool IsDuplicate(int surfaceItemId, oSurfaceField field, string textToCheck, bool isNum = false)
    {
        // The second criterion value is the item id prefixed with "~<>", e.g. field 9 and item 17
        // give "9,~<>17".
        foreach (oSurfaceFieldData sfd in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldId,surfaceItemId", field.recId.ToString() + ",~<>" + surfaceItemId.ToString(), "", "pal_", false))
        {
            if (isNum)
            {
                // Numbers are compared as strings, so the match must be exact: a stored 7 does not
                // match "07" or "7.0".
                if (sfd.surfaceFieldValueNum.ToString() == textToCheck)
                {
                    lblResult.Text = field.surfaceFieldDisplay + " is not unique.";
                    pnlResult.Visible = true;
                    return true;
                }
                continue;
            }

            // Text values are compared case-insensitively through ToLower, so "ABC" matches a
            // stored "abc".
            if (sfd.surfaceFieldValueChar.ToLower() == textToCheck.ToLower())
            {
                lblResult.Text = field.surfaceFieldDisplay + " is not unique.";
                pnlResult.Visible = true;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Fills a stored template with the registration details and sends it to the address in the
    /// "admin" app setting. The patient's email only appears inside the body. Returns the result of
    /// SendAnEmail.
    /// </summary>
    private bool SendRegistrationEmail(string firstName, string surname, string email, string patientNumber, string contactNumber, string registrationDate)
    {
        string body = string.Empty;
        string subject = string.Empty;
        oEmail message = new oEmail();
        // Only templates with templateTypeId 5 are searched.
        foreach (oTemplate template in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateTypeId", 5.ToString(), "", "pal_", false))
        {
            // The template name is matched case-insensitively and the first match wins. If none
            // matches, body and subject stay empty and an empty message is still sent.
            if (template.templateName.ToLower() == "patient registration notification")
            {
                body = template.templateContent;
                subject = template.templateName;
                break;
            }
        }
        // Placeholders are replaced case-sensitively and must match exactly, braces included; a
        // null argument removes the placeholder from the body.
        body = body.Replace("{FirstName}", firstName);
        body = body.Replace("{Surname}", surname);
        body = body.Replace("{Email}", email);
        body = body.Replace("{PatientNumber}", patientNumber);
        body = body.Replace("{ContactNumber}", contactNumber);
        body = body.Replace("{RegistrationDate}", registrationDate);
        // The web address comes from the "WebAddy" app setting, not from a parameter.
        body = body.Replace("{WebAddress}", ConfigurationManager.AppSettings["WebAddy"]);

        handler.ReturnSetup(false);

        // Sender, blind copy and recipient all come from app settings ("from", "bcc", "admin").
        message.fromAddress = ConfigurationManager.AppSettings["from"];
        message.bccAddress = ConfigurationManager.AppSettings["bcc"];
        message.toAddress = ConfigurationManager.AppSettings["admin"];
        message.Subject = subject;
        message.Body = body;
        return communication.SendAnEmail(message, "");
    }

    /// <summary>
    /// Shows or hides a heading button by removing or adding the "noShowSurfaceAdd" class. Because
    /// Except is a set operation, empty entries and repeated class names are also dropped: "btn
    /// btn noShowSurfaceAdd" becomes "btn" when shown. Hiding "btn" gives "btn noShowSurfaceAdd",
    /// with the class added exactly once. Any exception is swallowed, so a failure leaves the
    /// button unchanged.
    /// </summary>
    private void ToggleHeadingButtonVisibility(bool show, LinkButton btn)
    {
        try
        {
            string noShowCss = "noShowSurfaceAdd";
            if (show)
            {
                // Showing strips the hide class and empty entries and keeps the remaining classes
                // in their original order.
                btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new[] { "", noShowCss }).ToArray());
            }
            else
            {
                // Hiding first strips any existing copy of the hide class and then appends one, so
                // repeated calls never stack it.
                btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new[] { "", noShowCss }).Concat(new[] { noShowCss }).ToArray());
            }
        }
        catch { }
    }

    /// <summary>
    /// Only the name "pnlSurfaceForm" changes panels: it hides the New heading button and shows the
    /// form. Any other name only refreshes the heading and hides the result panel.
    /// </summary>
    private void TogglePanels(string panelName)
    {
        if (panelName == "pnlSurfaceForm")
        {
            ToggleHeadingButtonVisibility(false, btnNew);
            pnlSurfaceForm.Visible = true;
        }
        // The heading is refreshed for every name, so a class change made on btnNew reaches the
        // page.
        upHeading.Update();
        pnlResult.Visible = false;
    }

    /// <summary>
    /// Switches every row of a grid repeater between display and inline edit. It rewrites the
    /// header texts, swaps the row link buttons and, for each eligible field, shows either the
    /// display label or the editor. Editors of read-only fields stay hidden even in edit mode.
    /// Errors are logged and the response is redirected, and changes already made stay in place.
    /// </summary>
    private void ToggleGridEdit(bool editMode, Repeater rptEdit, int itemID, int surfaceId)
    {
        try
        {
            // Fields of the surface are loaded once, ordered by sequence, and reused for every
            // row.
            ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence", "pal_", false);
            // The header cells are searched inside the first child of the repeater's first child
            // control; the indexing throws if the repeater has no child controls, and the catch
            // handles that.
            HtmlTableCell _thEdit = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell _thRemove = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thRemove");
            if (editMode)
            {
                // In edit mode the header columns read Save/Cancel, otherwise Edit/Delete,
                // matching the row links swapped below.
                if (_thEdit != null) _thEdit.InnerText = "Save";
                if (_thRemove != null) _thRemove.InnerText = "Cancel";
            }
            else
            {
                if (_thEdit != null) _thEdit.InnerText = "Edit";
                if (_thRemove != null) _thRemove.InnerText = "Delete";
            }

            foreach (RepeaterItem item in rptEdit.Items)
            {
                LinkButton _lnkEdit = null;
                LinkButton _lnkSaveRow = null;
                LinkButton _lnkRemove = null;
                LinkButton _lnkCancel = null;
                LinkButton _lnkView = null;
                _lnkEdit = (LinkButton)item.FindControl("lnkEdit");
                _lnkSaveRow = (LinkButton)item.FindControl("lnkSaveRow");
                _lnkRemove = (LinkButton)item.FindControl("lnkRemove");
                _lnkCancel = (LinkButton)item.FindControl("lnkCancel");
                _lnkView = (LinkButton)item.FindControl("lnkView");
                // Edit mode hides Edit, Remove and View and shows SaveRow and Cancel; display mode
                // does the reverse. Links missing from a row are skipped.
                if (editMode)
                {
                    if (_lnkEdit != null) _lnkEdit.AddCssClass("noShow");
                    if (_lnkSaveRow != null) _lnkSaveRow.RemoveCssClass("noShow");
                    if (_lnkRemove != null) _lnkRemove.AddCssClass("noShow");
                    if (_lnkCancel != null) _lnkCancel.RemoveCssClass("noShow");
                    if (_lnkView != null) _lnkView.AddCssClass("noShow");
                }
                else
                {
                    if (_lnkEdit != null) _lnkEdit.RemoveCssClass("noShow");
                    if (_lnkSaveRow != null) _lnkSaveRow.AddCssClass("noShow");
                    if (_lnkRemove != null) _lnkRemove.RemoveCssClass("noShow");
                    if (_lnkCancel != null) _lnkCancel.AddCssClass("noShow");
                    if (_lnkView != null) _lnkView.RemoveCssClass("noShow");
                }

                foreach (oSurfaceField field in fields)
                {
                    // Because && binds tighter than ||, a field named ParentSurfaceItemId passes
                    // whatever its isGrid, isActive or type values. All other fields must be
                    // active grid fields of a type not listed here. Label is among the excluded
                    // types, so the Label case below is reached only by ParentSurfaceItemId.
                    if (field.isGrid && field.isActive && field.surfaceFieldTypeId != FieldType.RadioButton.GetHashCode() && field.surfaceFieldTypeId != FieldType.Grid.GetHashCode() && field.surfaceFieldTypeId != FieldType.PasswordTxt.GetHashCode() && field.surfaceFieldTypeId != FieldType.HiddenField.GetHashCode() && field.surfaceFieldTypeId != FieldType.FileOperation.GetHashCode() && field.surfaceFieldTypeId != FieldType.Signature.GetHashCode() && field.surfaceFieldTypeId != FieldType.RichTextbox.GetHashCode() && field.surfaceFieldTypeId != FieldType.Html.GetHashCode() && field.surfaceFieldTypeId != FieldType.CurrencyTextbox.GetHashCode() && field.surfaceFieldTypeId != FieldType.MultiLineTxt.GetHashCode() && field.surfaceFieldTypeId != FieldType.Image.GetHashCode() && field.surfaceFieldTypeId != FieldType.Rating.GetHashCode() && field.surfaceFieldTypeId != FieldType.FGrid.GetHashCode() && field.surfaceFieldTypeId != FieldType.NumericTextbox.GetHashCode() && field.surfaceFieldTypeId != FieldType.Calender.GetHashCode() && field.surfaceFieldTypeId != FieldType.Label.GetHashCode() && field.surfaceFieldTypeId != FieldType.Hyperlink.GetHashCode() || field.surfaceFieldName == "ParentSurfaceItemId")
                    {
                        // Each field's display label has the id "lbl" plus the field name, e.g.
                        // "lblScore"; lbl is also used by the dropdown and list cases below.
                        var lbl = (Label)item.FindControl("lbl" + field.surfaceFieldName);
                        FieldType _fldType = (FieldType)Enum.ToObject(typeof(FieldType), field.surfaceFieldTypeId);
                        if (lbl != null)
                        {
                            // A currency label inside an HtmlGenericControl wrapper is toggled
                            // through the wrapper's class. The wrapper becomes "input-group
                            // noShow" only for editable fields in edit mode, and "input-group"
                            // otherwise.
                            if (field.isCurrency && lbl.Parent.GetType() == typeof(HtmlGenericControl))
                            {
                                HtmlGenericControl divCurrency = (HtmlGenericControl)lbl.Parent;
                                if (editMode)
                                {
                                    if (!field.isReadOnly)
                                    {
                                        divCurrency.Attributes.Remove("class");
                                        divCurrency.Attributes.Add("class", "input-group noShow");
                                    }
                                    else
                                    {
                                        divCurrency.Attributes.Remove("class");
                                        divCurrency.Attributes.Add("class", "input-group");
                                    }
                                }
                                else
                                {
                                    divCurrency.Attributes.Remove("class");
                                    divCurrency.Attributes.Add("class", "input-group");
                                }
                            }
                            else
                            {
                                // A plain label is hidden only when editing an editable field;
                                // read-only fields keep showing their value in edit mode.
                                if (editMode)
                                {
                                    if (!field.isReadOnly)
                                    {
                                        lbl.AddCssClass("noShow");
                                    }
                                    else
                                    {
                                        lbl.RemoveCssClass("noShow");
                                    }
                                }
                                else
                                {
                                    lbl.RemoveCssClass("noShow");
                                }
                            }
                        }

                        // In edit mode the cell of an editable field gets the "noPad" class and an
                        // onfocus handler calling setChildFocus(this). In every other case only
                        // its class attribute is removed.
                        HtmlTableCell td = (HtmlTableCell)item.FindControl("td" + field.surfaceFieldName);
                        if (td != null)
                        {
                            if (editMode)
                            {
                                if (!field.isReadOnly)
                                {
                                    td.Attributes.Add("class", "noPad");
                                    td.Attributes.Add("onfocus", "setChildFocus(this)");
                                }
                                else
                                {
                                    td.Attributes.Remove("class");
                                }
                            }
                            else
                            {
                                td.Attributes.Remove("class");
                            }
                        }
                        switch (_fldType)
                        {
                            case FieldType.CheckBox:
                                // The editor may be a server CheckBox or an HtmlInputCheckBox,
                                // chosen by the control's type name. Each is paired with a display
                                // checkbox whose id is "lblchk" plus the field name, and both must
                                // exist for anything to change.
                                if (item.FindControl(field.surfaceFieldName) == null)
                                    break;
                                if (item.FindControl(field.surfaceFieldName).GetType().Name == "CheckBox")
                                {
                                    CheckBox checkBox = (CheckBox)item.FindControl(field.surfaceFieldName);
                                    CheckBox lblchkBox = (CheckBox)item.FindControl("lblchk" + field.surfaceFieldName);
                                    if (checkBox != null && lblchkBox != null)
                                    {
                                        if (editMode)
                                        {
                                            if (!field.isReadOnly)
                                            {
                                                lblchkBox.AddCssClass("noShow");
                                                checkBox.RemoveCssClass("noShow");
                                            }
                                            else
                                            {
                                                lblchkBox.RemoveCssClass("noShow");
                                                checkBox.AddCssClass("noShow");
                                            }
                                        }
                                        else
                                        {
                                            lblchkBox.RemoveCssClass("noShow");
                                            checkBox.AddCssClass("noShow");
                                        }
                                    }
                                }
                                else
                                {
                                    if (item.FindControl(field.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                    {
                                        HtmlInputCheckBox checkBox = (HtmlInputCheckBox)item.FindControl(field.surfaceFieldName);
                                        HtmlInputCheckBox lblchkBox = (HtmlInputCheckBox)item.FindControl("lblchk" + field.surfaceFieldName);
                                        if (checkBox != null && lblchkBox != null)
                                        {
                                            if (editMode)
                                            {
                                                if (!field.isReadOnly)
                                                {
                                                    // HtmlInputCheckBox has no CSS helpers here, so the
                                                    // whole class attribute is set or removed instead.
                                                    lblchkBox.Attributes.Add("class", "noShow");
                                                    checkBox.Attributes.Remove("class");
                                                }
                                                else
                                                {
                                                    checkBox.Attributes.Add("class", "noShow");
                                                    lblchkBox.Attributes.Remove("class");
                                                }
                                            }
                                            else
                                            {
                                                checkBox.Attributes.Add("class", "noShow");
                                                lblchkBox.Attributes.Remove("class");
                                            }
                                        }
                                    }
                                }
                                break;

                            case FieldType.DateSeven:
                                HtmlGenericControl divDate;
                                // The date editor's parent is cast directly to HtmlGenericControl,
                                // so a different parent type throws and is handled by the catch.
                                TextBox txtDate = (TextBox)item.FindControl(field.surfaceFieldName);
                                if (txtDate != null)
                                {
                                    divDate = (HtmlGenericControl)txtDate.Parent;
                                    if (divDate != null)
                                    {
                                        if (editMode)
                                        {
                                            // The date wrapper keeps "input-group date" only when
                                            // editing an editable field; in all other cases it
                                            // also gets "noShow".
                                            if (!field.isReadOnly)
                                            {
                                                divDate.Attributes.Remove("class");
                                                divDate.Attributes.Add("class", "input-group date");
                                            }
                                            else
                                            {
                                                divDate.Attributes.Remove("class");
                                                divDate.Attributes.Add("class", "input-group date noShow");
                                            }
                                        }
                                        else
                                        {
                                            divDate.Attributes.Remove("class");
                                            divDate.Attributes.Add("class", "input-group date noShow");
                                        }
                                    }
                                }
                                break;

                            case FieldType.DropDown:
                            case FieldType.DropDownList:
                                HtmlGenericControl divDD;
                                DropDownList ddl;
                                // The dropdown sits in a wrapper with the id "div" plus the field
                                // name. Both the wrapper and the list must exist.
                                divDD = (HtmlGenericControl)item.FindControl("div" + field.surfaceFieldName);
                                ddl = (DropDownList)item.FindControl(field.surfaceFieldName);
                                if (ddl != null && divDD != null)
                                {
                                    if (editMode)
                                    {
                                        if (!field.isReadOnly)
                                        {
                                            // Before showing the list, the item whose text equals
                                            // the label text is selected, so editing starts from
                                            // the displayed value. If no item has that text, the
                                            // current selection is kept.
                                            if (lbl != null && ddl.Items.FindByText(lbl.Text) != null)
                                            {
                                                ddl.ClearSelection();
                                                ddl.Items.FindByText(lbl.Text).Selected = true;
                                            }
                                            divDD.Attributes.Remove("class");
                                        }
                                        else
                                        {
                                            // Assigning "noShow" replaces the wrapper's whole
                                            // class attribute. Removing the attribute in the
                                            // editable branch is what makes the wrapper visible.
                                            divDD.Attributes.Add("class", "noShow");
                                        }
                                    }
                                    else
                                    {
                                        divDD.Attributes.Add("class", "noShow");
                                    }
                                }
                                break;

                            case FieldType.CheckBoxList:
                                // Multi-choice fields are edited in a ListBox and are shown or
                                // hidden through Visible rather than CSS, so a hidden box is not
                                // rendered at all.
                                ListBox box = (ListBox)item.FindControl(field.surfaceFieldName);
                                if (box != null)
                                {
                                    if (editMode)
                                    {
                                        if (!field.isReadOnly)
                                        {
                                            // The label holds the chosen texts separated by
                                            // semicolons. "Red; Blue" selects the items whose
                                            // trimmed text is "Red" or "Blue". The old selection
                                            // is cleared only when a label exists.
                                            string txt = lbl != null ? lbl.Text : null;
                                            if (txt != null) box.ClearSelection();
                                            foreach (string selectedText in (txt == null ? new string[0] : txt.Split(';')))
                                            {
                                                foreach (ListItem litem in box.Items)
                                                    if (litem.Text.Trim() == selectedText.Trim())
                                                        litem.Selected = true;
                                            }
                                            box.Visible = true;
                                        }
                                        else
                                        {
                                            box.Visible = false;
                                        }
                                    }
                                    else
                                    {
                                        box.Visible = false;
                                    }
                                }
                                break;

                            case FieldType.Decimal:
                                TextBox _currText = (TextBox)item.FindControl(field.surfaceFieldName);
                                if (_currText != null)
                                {
                                    // A currency decimal is toggled through its wrapper div, and
                                    // the break skips the textbox-level toggling below. The
                                    // wrapper is "input-group" when editing an editable field and
                                    // "input-group noShow" otherwise.
                                    if (field.isCurrency && _currText.Parent.GetType() == typeof(HtmlGenericControl))
                                    {
                                        HtmlGenericControl div = (HtmlGenericControl)_currText.Parent;
                                        if (div != null)
                                        {
                                            if (editMode)
                                            {
                                                if (!field.isReadOnly)
                                                {
                                                    div.Attributes.Remove("class");
                                                    div.Attributes.Add("class", "input-group");
                                                }
                                                else
                                                {
                                                    div.Attributes.Remove("class");
                                                    div.Attributes.Add("class", "input-group noShow");
                                                }
                                            }
                                            else
                                            {
                                                div.Attributes.Remove("class");
                                                div.Attributes.Add("class", "input-group noShow");
                                            }
                                        }
                                        break;
                                    }

                                    // A non-currency decimal textbox is shown only when editing an
                                    // editable field.
                                    if (editMode)
                                    {
                                        if (!field.isReadOnly)
                                        {
                                            _currText.RemoveCssClass("noShow");
                                        }
                                        else
                                        {
                                            _currText.AddCssClass("noShow");
                                        }
                                    }
                                    else
                                    {
                                        _currText.AddCssClass("noShow");
                                    }
                                }
                                break;

                            case FieldType.Email:
                            case FieldType.Number:
                            case FieldType.Textbox:
                                // Email, number and plain text editors follow the same rule:
                                // visible only in edit mode and only when the field is not
                                // read-only.
                                TextBox _txtBox = (TextBox)item.FindControl(field.surfaceFieldName);
                                if (_txtBox != null)
                                {
                                    if (editMode)
                                    {
                                        if (!field.isReadOnly)
                                        {
                                            _txtBox.RemoveCssClass("noShow");
                                        }
                                        else
                                        {
                                            _txtBox.AddCssClass("noShow");
                                        }
                                    }
                                    else
                                    {
                                        _txtBox.AddCssClass("noShow");
                                    }
                                }
                                break;

                            case FieldType.Label:
                                // Label-type fields have no editor, so their label is always
                                // shown.
                                if (lbl != null)
                                {
                                    lbl.RemoveCssClass("noShow");
                                }
                                break;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and the response is redirected without ending it; toggles already
            // applied remain.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Switches one repeater row to the requested mode when its Edit link's CommandArgument equals
    /// itemId. Rows with another id are left unchanged. The fields list filled by SetRowMode is
    /// discarded. A missing lnkEdit or a non-numeric argument throws, which is logged and
    /// redirected.
    /// </summary>
    private void ToggleRowEdit(int itemId, oSurfaceItem item, bool editMode, RepeaterItem rptItem)
    {
        try
        {
            ArrayList fields = new ArrayList();
            LinkButton _lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");
            if (int.Parse(_lnkEdit.CommandArgument) == itemId)
            {
                SetRowMode(rptItem, item, editMode, ref fields);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
