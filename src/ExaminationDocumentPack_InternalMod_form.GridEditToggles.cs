/*
 * Part of a page control that collects bulk-edit inputs into field-data records, checks one
 * field's value against other stored values for uniqueness, mails an administrator a filled-in
 * registration template, and switches repeater rows and the heading button between display and
 * edit states. Edit and display are toggled mainly by adding or removing the noShow class, or by
 * replacing a wrapper's whole class attribute, so the markup's control IDs must follow the naming
 * patterns used here ("bulk_", "lbl", "td", "div", "lblchk" plus the field name). The methods
 * share the page's controls pnlBulkUpdate, lblResult, pnlResult, btnNew, pnlSurfaceForm and
 * upHeading. Errors in the bulk save and the grid toggles are passed to exception.HandleException
 * with the session user and the response is redirected to /error without ending the request.
 */
using Telerik.Web.UI;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : ISurfaceBase {

    /// <summary>
    /// Builds one oSurfaceFieldData per bulk field (file-library and image fields skipped) and
    /// appends it to surfaceData; returns true when every field was processed, false after logging
    /// and redirecting on any exception.
    /// </summary>
    private bool SaveBulkUpdate(oSurfaceItem _surfaceItem, ArrayList bulkFields, ref ArrayList surfaceData) {
        try {
            // Loads every stored field value for this surface and item once, so each bulk field
            // below is matched in memory instead of by a separate query.
            DataTable _surfaceDataTable = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData),
                                              "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId,
                                              "recId", "pal_", false);

            DataTable _newTable = new DataTable();
            // Clone copies only the schema, giving an empty table with the same columns that each
            // field's matching rows are copied into.
            _newTable = _surfaceDataTable.Clone();

            // Each entry is cast to oSurfaceField, so bulkFields must hold only that type or the
            // cast throws and the catch block runs.
            foreach (oSurfaceField bulkField in bulkFields) {
                // File-library and image fields are left out entirely and get no record in
                // surfaceData.
                if (bulkField.surfaceFieldTypeId != pNums.FieldType.FileLibrary.GetHashCode() && bulkField.surfaceFieldTypeId != pNums.FieldType.Image.GetHashCode()) {
                    oSurfaceFieldData _surfaceFieldData = new oSurfaceFieldData();
                    // The scratch table is reused for every field, so it is emptied first;
                    // otherwise rows from earlier fields would stay and the first row picked below
                    // could belong to another field.
                    _newTable.Clear();
                    _surfaceDataTable.AsEnumerable().Where(p => p.Field<int>("surfaceFieldId") == bulkField.recId)
                        .CopyToDataTable(_newTable, LoadOption.OverwriteChanges);
                    // Only the first stored row for this field is taken, so its existing values
                    // and recId are carried over; when none is stored, the fresh object from above
                    // is used.
                    foreach (oSurfaceFieldData storedData in utils.ConvertDataTableToList(_newTable, typeof(oSurfaceFieldData))) {
                        _surfaceFieldData = storedData;
                        break;
                    }
                    // The key columns are always set, whether the record was found or newly
                    // created.
                    _surfaceFieldData.surfaceFieldID = bulkField.recId;
                    _surfaceFieldData.surfaceId = _surfaceItem.surfaceId;
                    _surfaceFieldData.surfaceItemId = _surfaceItem.recId;
                    // The stored type id is turned back into the FieldType enum so each input
                    // control is read in the way its type needs.
                    switch (((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), bulkField.surfaceFieldTypeId))) {
                        case pNums.FieldType.Integer:
                            TextBox tbInt = (TextBox)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
                            // ParentSurfaceItemId is never taken from the bulk form, so a stored
                            // parent link keeps its value.
                            if (tbInt != null && bulkField.surfaceFieldName != "ParentSurfaceItemId") {
                                int parsed = 0;
                                // TryParse yields 0 on bad input, so "12a" or an empty box stores
                                // 0 rather than failing.
                                int.TryParse(tbInt.Text, out parsed);
                                _surfaceFieldData.surfaceFieldValueNum = parsed;
                            }
                            break;
                        case pNums.FieldType.Decimal:
                            TextBox tbDec = (TextBox)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
                            if (tbDec != null) {
                                decimal _decimal;
                                _decimal = 0.0m;
                                // Parsing uses the current culture; text that does not parse, such
                                // as "abc", stores 0.0.
                                decimal.TryParse(tbDec.Text, out _decimal);
                                _surfaceFieldData.surfaceFieldValueDecimal = _decimal;
                            }
                            break;
                        case pNums.FieldType.DropDown:
                            DropDownList ddl = (DropDownList)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
                            if (ddl != null) {
                                // A field tied to a related object stores text; one without ("" or
                                // "0") stores the selected value as a lookup id.
                                if (bulkField.relationalObject.Length > 0 && bulkField.relationalObject != "0") {
                                    // For oSurface relations the visible item text is stored,
                                    // otherwise the item value; a list with no selected item falls
                                    // back to SelectedValue.
                                    if (bulkField.relationalObject == "oSurface" && ddl.SelectedItem != null)
                                        _surfaceFieldData.surfaceFieldValueChar = ddl.SelectedItem.Text;
                                    else
                                        _surfaceFieldData.surfaceFieldValueChar = ddl.SelectedValue.ToString();
                                } else {
                                    // A non-numeric or empty selected value becomes lookup id 0.
                                    int parsed = 0;
                                    int.TryParse(ddl.SelectedValue, out parsed);
                                    _surfaceFieldData.surfaceFieldLookupID = parsed;
                                }
                            }
                            break;
                        // Text fields store the box content as typed, with no trimming.
                        case pNums.FieldType.Textbox:
                            TextBox tb = (TextBox)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
                            if (tb != null)
                                _surfaceFieldData.surfaceFieldValueChar = tb.Text;
                            break;
                        // Other field types still get a record in surfaceData, carrying only the
                        // key columns and any stored values found above.
                        default:
                            break;
                    }
                    // Records are appended to the caller's list; items already in it are left in
                    // place.
                    surfaceData.Add(_surfaceFieldData);
                }
            }

            return true;
        } catch (Exception ex) {
            // On any failure the error is logged and the user is sent to the error page, while
            // false tells the caller not to go on with saving.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
            return false;
        }
    }

    /// <summary>
    /// Returns true on the first stored value of this field that equals textToCheck, and shows
    /// "&lt;display name&gt; is not unique." in the result panel as a side effect; returns false
    /// when nothing matches or no rows come back.
    /// </summary>
    private bool IsDuplicate(int surfaceItemId, oSurfaceField field, string textToCheck, bool isNum = false) {
        // The criteria pair the field's recId with surfaceItemId written after the ~<> marker, and
        // the rows are filtered by that query before the comparison below.
        foreach (oSurfaceFieldData existing in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldId,surfaceItemId",
            field.recId + ",~<>" + surfaceItemId, "", "pal_", false)) {
            if (isNum) {
                // Numbers are compared as strings, so textToCheck must be in plain integer form:
                // "7" matches a stored 7 but "007" or "7.0" do not.
                if (existing.surfaceFieldValueNum.ToString() == textToCheck) {
                    lblResult.Text = field.surfaceFieldDisplay + " is not unique.";
                    pnlResult.Visible = true;
                    return true;
                }
            } else {
                // Text is compared case-insensitively by lower-casing both sides, so "Smith" and
                // "SMITH" count as duplicates; surrounding spaces still make values differ.
                if (existing.surfaceFieldValueChar.ToLower() == textToCheck.ToLower()) {
                    lblResult.Text = field.surfaceFieldDisplay + " is not unique.";
                    pnlResult.Visible = true;
                    return true;
                }
            }
        }
        // Reaching here means no other stored value matched, and lblResult and pnlResult are left
        // unchanged.
        return false;
    }

    /// <summary>
    /// Fills the email template named "patient registration notification" with the given details
    /// and sends it to the configured admin address; the patient's email appears only inside the
    /// body.
    /// </summary>
    private bool SendRegistrationEmail(string firstName, string surname, string email, string patientNumber, string contactNumber, string registrationDate) {
        string templateContent = string.Empty;

        oEmail newEmail = new oEmail();

        // Only email templates are searched, and the first whose name matches case-insensitively
        // is used; with no match the body stays empty.
        foreach (oTemplate template in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateTypeId", (int)pNums.TemplateType.EmailTemplate + "", "", "pal_", false)) {
            if (template.templateName.ToLower() == "patient registration notification") {
                templateContent = template.templateContent;
                break;
            }
        }

        // Replace is case-sensitive, so the template must use the exact placeholder spelling; a
        // null argument removes its placeholder instead of inserting text.
        templateContent = templateContent.Replace("{FirstName}", firstName);
        templateContent = templateContent.Replace("{Surname}", surname);
        templateContent = templateContent.Replace("{Email}", email);
        templateContent = templateContent.Replace("{PatientNumber}", patientNumber);
        templateContent = templateContent.Replace("{ContactNumber}", contactNumber);
        templateContent = templateContent.Replace("{RegistrationDate}", registrationDate);
        // When the WebAddy setting is absent the lookup returns null and {WebAddress} is removed
        // from the body.
        templateContent = templateContent.Replace("{WebAddress}", ConfigurationManager.AppSettings["WebAddy"]);

        handler.ReturnSetup(false);
        newEmail.fromAddress = ConfigurationManager.AppSettings["from"];
        newEmail.bccAddress = ConfigurationManager.AppSettings["bcc"];
        // The recipient, sender and bcc come from appSettings and not from the parameters.
        newEmail.toAddress = ConfigurationManager.AppSettings["admin"];
        newEmail.Body = templateContent;

        // The result of the send is returned unchanged to the caller.
        return communication.SendAnEmail(newEmail, "");
    }


    /// <summary>
    /// Shows or hides a heading button by removing or appending the noShowSurfaceAdd class while
    /// leaving its other classes; any error, such as a null button or class string, is swallowed.
    /// </summary>
    private void ToggleHeadingButtonVisibility(bool show, LinkButton btn) {
        try {
            string noshowHide = "noShowSurfaceAdd";
            // Except removes empty tokens, the toggle class and repeated names, so "btn  btn
            // noShowSurfaceAdd x" becomes "btn x" when shown and "btn x noShowSurfaceAdd" when
            // hidden, never with two copies.
            if (show)
                btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new string[] { "", noshowHide }).ToArray());
            else
                btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new string[] { "", noshowHide }).Concat(new string[]{noshowHide}).ToArray());
        } catch {
        }
    }

    /// <summary>
    /// Only the surface form panel is handled; any other name just refreshes the heading and hides
    /// the result panel.
    /// </summary>
    private void TogglePanels(string panelName) {
        // Opening the form hides the New button so a second add cannot be started while the form
        // is open.
        if (panelName == pnlSurfaceForm.ID) {
            ToggleHeadingButtonVisibility(false, btnNew);
            pnlSurfaceForm.Visible = true;
        }
        // The heading update panel is refreshed so the changed button class reaches the browser on
        // a partial postback.
        upHeading.Update();
        pnlResult.Visible = false;
    }

    /// <summary>
    /// Puts every row of rptEdit into edit or display mode: header captions, row action links,
    /// value labels, cell attributes and each type's input control are switched together; fields
    /// are read fresh for surfaceId on every call.
    /// </summary>
    private void ToggleGridEdit(bool editMode, Repeater rptEdit, int itemID, int surfaceId) {
        try {
            // Fields come back ordered by their sequence column.
            ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence", "pal_", false); 

            // The header cells are looked up in the repeater's first child's first control, so the
            // header template must be rendered there; with an empty control tree the indexing
            // throws and the catch block runs.
            HtmlTableCell thEdit = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell thRemove = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thRemove");
            // In edit mode the column captions read Save/Cancel to match the per-row links shown
            // below.
            if (editMode) {
                if (thEdit != null) thEdit.InnerText = "Save";
                if (thRemove != null) thRemove.InnerText = "Cancel";
            } else {
                if (thEdit != null) thEdit.InnerText = "Edit";
                if (thRemove != null) thRemove.InnerText = "Delete";
            }

            // Only data rows are visited, because Items holds no header or footer.
            foreach (RepeaterItem rptItem in rptEdit.Items) {
                LinkButton editLink = null;
                LinkButton saveLink = null;
                LinkButton removeLink = null;
                LinkButton cancelLink = null;
                LinkButton viewLink = null;

                editLink = (LinkButton)rptItem.FindControl("lnkEdit");
                saveLink = (LinkButton)rptItem.FindControl("lnkSaveRow");
                removeLink = (LinkButton)rptItem.FindControl("lnkRemove");
                cancelLink = (LinkButton)rptItem.FindControl("lnkCancel");
                viewLink = (LinkButton)rptItem.FindControl("lnkView");

                // Edit mode hides Edit, Remove and View and shows Save and Cancel; display mode
                // does the reverse, so each row shows one set of actions at a time.
                if (editMode) {
                    if (editLink != null) editLink.AddCssClass("noShow");
                    if (saveLink != null) saveLink.RemoveCssClass("noShow");
                    if (removeLink != null) removeLink.AddCssClass("noShow");
                    if (cancelLink != null) cancelLink.RemoveCssClass("noShow");
                    if (viewLink != null) viewLink.AddCssClass("noShow");
                } else {
                    if (editLink != null) editLink.RemoveCssClass("noShow");
                    if (saveLink != null) saveLink.AddCssClass("noShow");
                    if (removeLink != null) removeLink.RemoveCssClass("noShow");
                    if (cancelLink != null) cancelLink.AddCssClass("noShow");
                    if (viewLink != null) viewLink.RemoveCssClass("noShow");
                }

                // The field list is the same for every row, so each row is matched against every
                // field definition.
                foreach (oSurfaceField field in fields) {
                    if ((field.isGrid && field.isActive
                    && field.surfaceFieldTypeId != (int)pNums.FieldType.FileLibrary
                    && field.surfaceFieldTypeId != (int)pNums.FieldType.Image
                    && field.surfaceFieldTypeId != (int)pNums.FieldType.TreeSelect
                    && field.surfaceFieldTypeId != (int)pNums.FieldType.Graph
                    && field.surfaceFieldTypeId != (int)pNums.FieldType.CreatedDate
                    && field.surfaceFieldTypeId != (int)pNums.FieldType.DropDownTextbox
                    && field.surfaceFieldTypeId != (int)pNums.FieldType.Metric
                    && field.surfaceFieldTypeId != (int)pNums.FieldType.DateTextbox
                    && field.surfaceFieldTypeId != (int)pNums.FieldType.Party
                    && field.surfaceFieldTypeId != (int)pNums.FieldType.Template
                    && field.surfaceFieldTypeId != (int)pNums.FieldType.IndicatesCompleteIncomplete
                    && field.surfaceFieldTypeId != (int)pNums.FieldType.ModifiedDate
                    && field.surfaceFieldTypeId != (int)pNums.FieldType.Memo
                    && field.surfaceFieldTypeId != (int)pNums.FieldType.Notes
                    && field.surfaceFieldTypeId != (int)pNums.FieldType.CreatedBy
                    && field.surfaceFieldTypeId != (int)pNums.FieldType.Description
                    && field.surfaceFieldTypeId != (int)pNums.FieldType.Email
                    ) || field.surfaceFieldName == "ParentSurfaceItemId") {
                        // The read-only label is taken here before the switch, because the
                        // drop-down, lookup and multi-select cases preselect their inputs from its
                        // text.
                        Label lblField = (Label)rptItem.FindControl("lbl" + field.surfaceFieldName);

                        pNums.FieldType _type = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId);

                        if (lblField != null) {
                            // A currency label sits inside an input-group wrapper, so the whole
                            // wrapper's class is replaced instead of changing the label's own
                            // class.
                            if (field.isCurrency && lblField.Parent.GetType() == typeof(HtmlGenericControl)) {
                                HtmlGenericControl _parentGroup = (HtmlGenericControl)lblField.Parent;
                                if (editMode) {
                                    if (!field.isReadOnly) {
                                        _parentGroup.Attributes.Remove("class");
                                        _parentGroup.Attributes.Add("class", "input-group noShow");
                                    } else {
                                        _parentGroup.Attributes.Remove("class");
                                        _parentGroup.Attributes.Add("class", "input-group");
                                    }
                                } else {
                                    _parentGroup.Attributes.Remove("class");
                                    _parentGroup.Attributes.Add("class", "input-group");
                                }
                            } else {
                                // Editable fields hide their label while editing; read-only fields
                                // keep the label visible in both modes.
                                if (editMode) {
                                    if (!field.isReadOnly)
                                        lblField.AddCssClass("noShow");
                                    else
                                        lblField.RemoveCssClass("noShow");
                                } else
                                    lblField.RemoveCssClass("noShow");
                            }
                        }

                        // The cell around an editable value gets the noPad class and an onfocus
                        // handler that calls setChildFocus; the handler stays after leaving edit
                        // mode because only the class is removed.
                        HtmlTableCell tdParent = (HtmlTableCell)rptItem.FindControl("td" + field.surfaceFieldName);

                        if (tdParent != null) {
                            if (editMode) {
                                if (!field.isReadOnly) {
                                    tdParent.Attributes.Add("class", "noPad");
                                    tdParent.Attributes.Add("onfocus", "setChildFocus(this)");
                                } else
                                    tdParent.Attributes.Remove("class");
                            } else
                                tdParent.Attributes.Remove("class");
                        }

                        // Each case shows the editor only for an editable field in edit mode and
                        // hides it in every other combination.
                        switch (_type) {
                            case pNums.FieldType.ModifiedDate:
                                break;
                            case pNums.FieldType.ModifiedBy:
                                break;
                            case pNums.FieldType.CreatedBy:
                                break;
                            // Integer, Textbox and MultiTextbox inputs are toggled by the noShow
                            // class on the control itself.
                            case pNums.FieldType.Integer:
                                TextBox tbInt = (TextBox)rptItem.FindControl(field.surfaceFieldName);
                                if (tbInt != null) {
                                    if (editMode) {
                                        if (!field.isReadOnly)
                                            tbInt.RemoveCssClass("noShow");
                                        else
                                            tbInt.AddCssClass("noShow");
                                    } else
                                        tbInt.AddCssClass("noShow");
                                }
                                break;
                            // For currency decimals the shared wrapper's class is set after the
                            // label step above, so when label and box share one wrapper, the value
                            // set here is the one that remains.
                            case pNums.FieldType.Decimal:
                                TextBox tbDec = (TextBox)rptItem.FindControl(field.surfaceFieldName);
                                if (tbDec != null) {
                                    // The wrapper class is replaced whole: "input-group" to show,
                                    // "input-group noShow" to hide.
                                    if (field.isCurrency && tbDec.Parent.GetType() == typeof(HtmlGenericControl)) {
                                        HtmlGenericControl _parentGroup = (HtmlGenericControl)tbDec.Parent;
                                        if (_parentGroup != null) {
                                            if (editMode) {
                                                if (!field.isReadOnly) {
                                                    _parentGroup.Attributes.Remove("class");
                                                    _parentGroup.Attributes.Add("class", "input-group");
                                                } else {
                                                    _parentGroup.Attributes.Remove("class");
                                                    _parentGroup.Attributes.Add("class", "input-group noShow");
                                                }
                                            } else {
                                                _parentGroup.Attributes.Remove("class");
                                                _parentGroup.Attributes.Add("class", "input-group noShow");
                                            }
                                        }
                                    } else {
                                        if (editMode) {
                                            if (!field.isReadOnly)
                                                tbDec.RemoveCssClass("noShow");
                                            else
                                                tbDec.AddCssClass("noShow");
                                        } else
                                            tbDec.AddCssClass("noShow");
                                    }
                                }
                                break;
                            case pNums.FieldType.DropDown:
                                HtmlGenericControl ddlDivD = (HtmlGenericControl)rptItem.FindControl("div" + field.surfaceFieldName);
                                DropDownList ddlD = (DropDownList)rptItem.FindControl(field.surfaceFieldName);
                                if (ddlD != null && ddlDivD != null) {
                                    if (editMode) {
                                        if (!field.isReadOnly) {
                                            // The drop-down is preselected by matching the label's
                                            // displayed text, so the item text must equal what the
                                            // label shows. Without a label the selection is kept.
                                            if (lblField != null && ddlD.Items.FindByText(lblField.Text) != null) {
                                                ddlD.ClearSelection();
                                                ddlD.Items.FindByText(lblField.Text).Selected = true;
                                            }
                                            ddlDivD.Attributes.Remove("class");
                                        } else
                                            ddlDivD.Attributes.Add("class", "noShow");
                                    } else
                                        ddlDivD.Attributes.Add("class", "noShow");
                                }
                                break;
                            // Lookups reuse the drop-down approach: the item whose text equals the
                            // label is selected and the wrapper div is shown by clearing its
                            // class.
                            case pNums.FieldType.Lookup:
                                HtmlGenericControl lookupDiv = (HtmlGenericControl)rptItem.FindControl("div" + field.surfaceFieldName);
                                DropDownList lookupList = (DropDownList)rptItem.FindControl(field.surfaceFieldName);
                                if (lookupList != null && lookupDiv != null) {
                                    if (editMode) {
                                        if (!field.isReadOnly) {
                                            // Without a label, or with no item of matching text,
                                            // the current selection is kept.
                                            ListItem lookupItem = lblField != null ? lookupList.Items.FindByText(lblField.Text) : null;
                                            if (lookupItem != null) {
                                                lookupList.ClearSelection();
                                                lookupItem.Selected = true;
                                            }
                                            // Removing the class attribute drops every class on
                                            // the div, not just noShow.
                                            lookupDiv.Attributes.Remove("class");
                                        } else
                                            lookupDiv.Attributes.Add("class", "noShow");
                                    } else
                                        lookupDiv.Attributes.Add("class", "noShow");
                                }
                                break;
                            case pNums.FieldType.Textbox:
                                TextBox tb = (TextBox)rptItem.FindControl(field.surfaceFieldName);
                                if (tb != null) {
                                    if (editMode) {
                                        if (!field.isReadOnly)
                                            tb.RemoveCssClass("noShow");
                                        else
                                            tb.AddCssClass("noShow");
                                    } else
                                        tb.AddCssClass("noShow");
                                }
                                break;
                            case pNums.FieldType.MultiTextbox:
                                TextBox tbm = (TextBox)rptItem.FindControl(field.surfaceFieldName);
                                if (tbm != null) {
                                    if (editMode) {
                                        if (!field.isReadOnly)
                                            tbm.RemoveCssClass("noShow");
                                        else
                                            tbm.AddCssClass("noShow");
                                    } else
                                        tbm.AddCssClass("noShow");
                                }
                                break;
                            // The label holds the selected texts separated by ';' and each part is
                            // matched against trimmed item text; for example "Red; Blue" selects
                            // items "Red" and "Blue".
                            case pNums.FieldType.SelectMultiple:
                                ListBox selectmultiple = (ListBox)rptItem.FindControl(field.surfaceFieldName);
                                if (selectmultiple != null) {
                                    if (editMode) {
                                        if (!field.isReadOnly) {
                                            string sValues = lblField != null ? lblField.Text : null;
                                            if (sValues != null) selectmultiple.ClearSelection();
                                            // The selection is cleared only when a label was
                                            // found, so without one the list's existing selection
                                            // is kept.
                                            foreach (string sValue in (sValues == null ? new string[0] : sValues.Split(';')))
                                                foreach (ListItem item in selectmultiple.Items)
                                                    if (item.Text.Trim() == sValue.Trim())
                                                        item.Selected = true;
                                            // This list is toggled through Visible instead of a
                                            // CSS class, so when hidden it is not rendered at all.
                                            selectmultiple.Visible = true;
                                        } else
                                            selectmultiple.Visible = false;
                                    } else
                                        selectmultiple.Visible = false;
                                }
                                break;
                            // The date box sits in a date-picker wrapper, and the wrapper's whole
                            // class is set to "input-group date" to show or "input-group date
                            // noShow" to hide.
                            case pNums.FieldType.Date:
                                TextBox tDate = (TextBox)rptItem.FindControl(field.surfaceFieldName);
                                if (tDate != null) {
                                    // The direct parent is cast to HtmlGenericControl, so the
                                    // markup must wrap the box in such an element or the cast
                                    // throws and the catch block runs.
                                    HtmlGenericControl dateGroup = (HtmlGenericControl)tDate.Parent;
                                    if (dateGroup != null) {
                                        if (editMode) {
                                            if (!field.isReadOnly) {
                                                dateGroup.Attributes.Remove("class");
                                                dateGroup.Attributes.Add("class", "input-group date");
                                            } else {
                                                dateGroup.Attributes.Remove("class");
                                                dateGroup.Attributes.Add("class", "input-group date noShow");
                                            }
                                        } else {
                                            dateGroup.Attributes.Remove("class");
                                            dateGroup.Attributes.Add("class", "input-group date noShow");
                                        }
                                    }
                                }
                                break;
                            case pNums.FieldType.Boolean:
                                // A missing Boolean control is skipped. Both server CheckBox and
                                // HtmlInputCheckBox markup are supported.
                                if (rptItem.FindControl(field.surfaceFieldName) == null)
                                    break;
                                // The exact runtime type name is compared, so a control of any
                                // other type named neither "CheckBox" nor "HtmlInputCheckBox"
                                // matches neither branch and is left unchanged.
                                if (rptItem.FindControl(field.surfaceFieldName).GetType().Name == "CheckBox") {
                                    CheckBox cBox = (CheckBox)rptItem.FindControl(field.surfaceFieldName);
                                    // The display copy of the value is a second checkbox with the
                                    // "lblchk" prefix, and both must exist for any toggling to
                                    // happen.
                                    CheckBox lblText = (CheckBox)rptItem.FindControl("lblchk" + field.surfaceFieldName);
                                    if (cBox != null && lblText != null) {
                                        if (editMode) {
                                            if (!field.isReadOnly) {
                                                lblText.AddCssClass("noShow");
                                                cBox.RemoveCssClass("noShow");
                                            } else {
                                                lblText.RemoveCssClass("noShow");
                                                cBox.AddCssClass("noShow");
                                            }
                                        } else {
                                            lblText.RemoveCssClass("noShow");
                                            cBox.AddCssClass("noShow");
                                        }
                                    }
                                } else if (rptItem.FindControl(field.surfaceFieldName).GetType().Name == "HtmlInputCheckBox") {
                                    // Html checkboxes have no CssClass, so the class attribute is
                                    // set to noShow or removed as a whole.
                                    HtmlInputCheckBox cBox = (HtmlInputCheckBox)rptItem.FindControl(field.surfaceFieldName);
                                    HtmlInputCheckBox lblText = (HtmlInputCheckBox)rptItem.FindControl("lblchk" + field.surfaceFieldName);
                                    if (cBox != null && lblText != null) {
                                        if (editMode) {
                                            if (!field.isReadOnly) {
                                                lblText.Attributes.Add("class", "noShow");
                                                cBox.Attributes.Remove("class");
                                            } else {
                                                cBox.Attributes.Add("class", "noShow");
                                                lblText.Attributes.Remove("class");
                                            }
                                        } else {
                                            cBox.Attributes.Add("class", "noShow");
                                            lblText.Attributes.Remove("class");
                                        }
                                    }
                                }
                                break;
                            case pNums.FieldType.Description:
                                if (lblField != null)
                                    lblField.RemoveCssClass("noShow");
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        } catch (Exception ex) {
            // Any exception in the toggling is logged with the session user and the page is
            // redirected to /error without ending the current response.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Passes only the row whose Edit link's CommandArgument equals itemId to SetRowMode, with a
    /// new empty field list by reference.
    /// </summary>
    private void ToggleRowEdit(int itemId, oSurfaceItem item, bool editMode, RepeaterItem rptItem) {
        try {
            ArrayList fields = new ArrayList();
            // A missing lnkEdit or a non-numeric CommandArgument throws here and goes to the catch
            // block, which logs the error and redirects.
            if (int.Parse(((LinkButton)rptItem.FindControl("lnkEdit")).CommandArgument) == itemId)
                SetRowMode(rptItem, item, editMode, ref fields);            
        } catch (Exception ex) {
            // Errors are handled as in the other methods of this class: logged with the session
            // user, then a redirect to /error that does not end the response.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
