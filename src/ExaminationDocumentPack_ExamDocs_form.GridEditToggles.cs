/*
 * Helper methods for a surface form page that turn bulk-update inputs into field-data objects,
 * check a field value against other items for uniqueness, send an admin notification email built
 * from a stored template, and switch a repeater grid between display and edit mode. SaveBulkUpdate
 * reads controls named "bulk_" plus the field name inside pnlBulkUpdate and appends one
 * oSurfaceFieldData per non-upload field to a list owned by the caller. It reuses the stored
 * record for a field when one exists. ToggleGridEdit and ToggleRowEdit work on repeater rows whose
 * controls are found by the field name, alone or with prefixes such as "lbl", "td", "div" and
 * "lblchk". Visibility is driven mainly by adding or removing the "noShow" CSS class rather than
 * by Visible. SaveBulkUpdate, ToggleGridEdit and ToggleRowEdit pass errors to
 * exception.HandleException and then redirect to /error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections;
using Telerik.Web.UI;
using framework_business;
using framework_library;
using System.Data;
using FieldType = framework_business.pNums.FieldType;

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : ISurfaceBase
{
    #region Helper methods    

    /// <summary>
    /// Builds one oSurfaceFieldData per selected bulk field for a single surface item and appends
    /// it to surfaceData; the caller owns the list and decides what to persist. Returns true when
    /// every field was processed, or false after logging and redirecting if anything throws.
    /// </summary>
    private bool SaveBulkUpdate(oSurfaceItem _surfaceItem, ArrayList bulkFields, ref ArrayList surfaceData)
    {

        // All stored field data for this surface and item is loaded once, and then filtered per
        // field in memory instead of being queried once per field.
        try
        {
            //Get all surface item data for bulk update
            DataTable itemData = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId");

            //Create a resultset to store the data in
            DataTable fieldRows = new DataTable();

            //Create object type specific datatable
            fieldRows = itemData.Clone();

            //Loop through all fields that where selected for bulk update
            foreach (oSurfaceField _bulkField in bulkFields)
            {
                //Check that the field selected, is not an upload field
                if (!(_bulkField.surfaceFieldTypeId == (int)FieldType.Upload || _bulkField.surfaceFieldTypeId == (int)FieldType.CustomUpload))
                {
                    //Create a new surface item data object
                    oSurfaceFieldData _surfaceItemData = new oSurfaceFieldData();

                    //Clear the resultset, for the next field that will be selected.
                    fieldRows.Clear();

                    //Select all surface item data, specific to the field being processed
                    itemData.AsEnumerable().Where(r => r.Field<int>("surfaceFieldID") == _bulkField.recId).CopyToDataTable(fieldRows, LoadOption.OverwriteChanges);

                    // Only the first stored row for the field is taken, so an existing record,
                    // with its recId, is reused and overwritten. When the field has no stored row,
                    // the fresh object created above is kept.
                    foreach (oSurfaceFieldData _storedData in utils.ConvertDataTableToList(fieldRows, typeof(oSurfaceFieldData)))
                    {
                        _surfaceItemData = _storedData;
                        break;
                    }


                    //Populate the part of the surface item data object, that is not specific to the field being processed
                    _surfaceItemData.surfaceFieldID = _bulkField.recId;
                    // These identifiers are set on every object, including one taken from storage,
                    // so new and existing records end up pointing at the same surface, item and
                    // field.
                    _surfaceItemData.surfaceId = _surfaceItem.surfaceId;
                    _surfaceItemData.surfaceItemId = _surfaceItem.recId;


                    //Set the field values based on the type of data to capture
                    switch (((FieldType)Enum.ToObject(typeof(FieldType), _bulkField.surfaceFieldTypeId)))
                    {
                        // Only Number, Decimal, Select and CustomTextLine set a value here. For
                        // any other non-upload type the object is still added to surfaceData,
                        // carrying only its identifiers and any stored values.
                        case FieldType.Number:

                            // The bulk input control is looked up by the naming rule "bulk_" +
                            // field name inside pnlBulkUpdate; a missing control leaves the value
                            // untouched.
                            TextBox _number = (TextBox)(pnlBulkUpdate.FindControl("bulk_" + _bulkField.surfaceFieldName));
                            // ParentSurfaceItemId is deliberately left with its stored value even
                            // when a bulk textbox for it exists.
                            if (_number != null && _bulkField.surfaceFieldName != "ParentSurfaceItemId" )
                            {
                                int _intvalue = 0;
                                // A failed parse is not reported: TryParse leaves 0, so text such
                                // as "12a" or an empty box stores 0.
                                int.TryParse(_number.Text, out _intvalue);
                                _surfaceItemData.surfaceFieldValueNum = _intvalue;
                            }



                            break;
                        // The same approach as Number: unparsable or empty text stores 0m.
                        case FieldType.Decimal:
                            TextBox _decimal = (TextBox)(pnlBulkUpdate.FindControl("bulk_" + _bulkField.surfaceFieldName));
                            if (_decimal != null)
                            {
                                decimal _decvalue = new decimal();
                                decimal.TryParse(_decimal.Text, out _decvalue);
                                _surfaceItemData.surfaceFieldValueDecimal = _decvalue;
                            }
                            break;
                        // Select fields store text when the field has a relational object, and
                        // otherwise store an integer lookup id.
                        case FieldType.Select:
                            DropDownList _dropdown = (DropDownList)(pnlBulkUpdate.FindControl("bulk_" + _bulkField.surfaceFieldName));
                            if (_dropdown != null)
                            {
                                // A relationalObject of "0" is treated the same as an empty one
                                // and falls through to the lookup-id branch.
                                if (_bulkField.relationalObject.Length > 0 && _bulkField.relationalObject != "0")
                                {
                                    // For "oSurface" the visible item text is stored rather than
                                    // the value; every other relational object stores
                                    // SelectedValue.
                                    if (_bulkField.relationalObject == "oSurface" && _dropdown.SelectedItem != null)
                                        _surfaceItemData.surfaceFieldValueChar = _dropdown.SelectedItem.Text;
                                    else
                                        _surfaceItemData.surfaceFieldValueChar = _dropdown.SelectedValue;

                                }
                                else
                                {
                                    // A selected value that is not an integer, including an empty
                                    // selection, stores lookup id 0.
                                    int _foriegnFieldId = 0;
                                    int.TryParse(_dropdown.SelectedValue, out _foriegnFieldId);
                                    _surfaceItemData.surfaceFieldLookupID = _foriegnFieldId;
                                }
                            }

                            break;
                        // The free text is copied as is, with no trimming or length check.
                        case FieldType.CustomTextLine:
                            TextBox _textLine = (TextBox)(pnlBulkUpdate.FindControl("bulk_" + _bulkField.surfaceFieldName));
                            if (_textLine != null)
                            {
                                _surfaceItemData.surfaceFieldValueChar = _textLine.Text;

                            }
                            break;

                    }

                    // The object is added even when its input control was not found, so the list
                    // always has one entry per non-upload bulk field.
                    surfaceData.Add(_surfaceItemData);

                }
            }
            return true;
        }
        catch (Exception _error)
        {
            // The error is logged with the user from session, and Response.Redirect is called with
            // endResponse false so the method can still return false to its caller.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, _error, Session["user"], true);
            Response.Redirect("/error", false);
            return false;
        }
    }
    /// <summary>
    /// Returns true as soon as any other item already holds the same value for this field, and
    /// shows a "not unique" message in pnlResult as a side effect. The query is built from the
    /// field id and from the current item id prefixed with "~&lt;&gt;".
    /// </summary>
    private bool IsDuplicate(int surfaceItemId, oSurfaceField field, string textToCheck, bool isNum = false)
    {

        //Get all surface items for selected surface
        foreach (oSurfaceFieldData _data in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldId,surfaceItemId", field.recId.ToString() + ",~<>" + surfaceItemId.ToString(), ""))
        {
            // isNum selects the numeric column instead of the text column for comparison.
            if (isNum)
            {

                // The comparison is on the string form of the stored number, so 42 matches "42"
                // but not "042" or "42.0".
                if (_data.surfaceFieldValueNum.ToString() == textToCheck)
                {
                    // The message uses the display name, not the internal field name, and remains
                    // visible until something else hides pnlResult, for example TogglePanels.
                    this.lblResult.Text = field.surfaceFieldDisplay + " is not unique.";
                    this.pnlResult.Visible = true;
                    return true;

                }
            }
            else
            {

                // Text values are compared without regard to case, so "Smith" and "SMITH" count as
                // duplicates; whitespace is not trimmed.
                if (_data.surfaceFieldValueChar.ToLower() == textToCheck.ToLower())
                {
                    this.lblResult.Text = field.surfaceFieldDisplay + " is not unique.";
                    this.pnlResult.Visible = true;
                    return true;

                }
            }
        }
        // No match leaves lblResult and pnlResult unchanged.
        return false;

    }
    /// <summary>
    /// Fills the "patient registration notification" template with the given values and sends it to
    /// the admin address from configuration, returning the result of SendAnEmail. The email
    /// parameter only fills the {Email} token and is not the recipient.
    /// </summary>
    private bool SendRegistrationEmail(string firstName, string surname, string email, string patientNumber, string contactNumber, string registrationDate)
    {

        // These stay empty unless a matching template is found; _emailName is assigned but not
        // used in what follows.
        string _emailContent = string.Empty;
        string _emailName = string.Empty;

        //Create a new oEmail obeject
        oEmail _email = new oEmail();

        //Retrieve all email templates
        foreach (oTemplate _template in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateTypeId", "5", ""))
        {
            //Check the template with the typed name exists
            if (_template.templateName.ToLower() == "patient registration notification")
            {
                // The first template whose name matches without regard to case is used, and the
                // search then stops.
                _emailContent = _template.templateContent;
                _emailName = _template.templateName;
                break;
            }
        }

        //Replace all the tokens in the email
        _emailContent = _emailContent.Replace("{FirstName}", firstName);
        // Token replacement is case-sensitive, so "{surname}" would be left in the body. A null
        // argument removes its token, because string.Replace treats a null replacement as empty.
        _emailContent = _emailContent.Replace("{Surname}", surname);
        _emailContent = _emailContent.Replace("{Email}", email);
        _emailContent = _emailContent.Replace("{PatientNumber}", patientNumber);
        _emailContent = _emailContent.Replace("{ContactNumber}", contactNumber);
        _emailContent = _emailContent.Replace("{RegistrationDate}", registrationDate);
        // {WebAddress} comes from the "WebAddy" app setting, not from the request.
        _emailContent = _emailContent.Replace("{WebAddress}", ConfigurationManager.AppSettings["WebAddy"]);


        //Return the system setup
        handler.ReturnSetup();

        // The from, bcc and to addresses all come from app settings; the subject is not set in
        // this method.
        _email.fromAddress = ConfigurationManager.AppSettings["from"];
        _email.bccAddress = ConfigurationManager.AppSettings["bcc"];
        _email.toAddress = ConfigurationManager.AppSettings["admin"];
        _email.Body = _emailContent;

        //Send the email
        return communication.SendAnEmail(_email, string.Empty);
    }
    /// <summary>
    /// Shows or hides a heading button by adding or removing the "noShowSurfaceAdd" class while
    /// keeping its other classes. Because Except also removes duplicates and empty entries, "btn
    /// btn btn-add" becomes "btn btn-add" whichever way the toggle goes.
    /// </summary>
    private void ToggleHeadingButtonVisibility(bool show, LinkButton btn)
    {
        try
        {
            // With show false the class list is rebuilt without this class and then gets it
            // appended once, so calling hide repeatedly never stacks the class.
            string _noShow = "noShowSurfaceAdd";
            if (show)
                btn.CssClass = (string.Join(" ", btn.CssClass.Split(' ').Except(new string[] { "", _noShow }).ToArray()));
            else
                btn.CssClass = (string.Join(" ", btn.CssClass.Split(' ').Except(new string[] { "", _noShow }).Concat(new[] { _noShow }).ToArray()));
        }
        catch
        {

        }
    }
    /// <summary>
    /// Only "pnlSurfaceForm" is acted on: it hides btnNew and shows the form. Any name still
    /// refreshes upHeading and hides pnlResult, which clears a message left by IsDuplicate.
    /// </summary>
    private void TogglePanels(string panelName)
    {

        if (panelName == ("pnlSurfaceForm"))
        {
            ToggleHeadingButtonVisibility(false, btnNew);
            pnlSurfaceForm.Visible = true;
        }
        // upHeading is refreshed so the button class change made above reaches the client on a
        // partial postback.
        upHeading.Update();
        pnlResult.Visible = false;
    }
    /// <summary>
    /// Switches every row of rptEdit between display and inline edit mode for the fields of the
    /// given surface. Header cells are relabelled, the row action buttons are swapped, and each
    /// field's label and editor are shown or hidden by field type and read-only flag. itemID is not
    /// used in the body.
    /// </summary>
    private void ToggleGridEdit(bool editMode, Repeater rptEdit, int itemID, int surfaceId)
    {
        try
        {
            //Get all the surface items for the supplied surface
            ArrayList _fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence");

            // The header cells are taken from the repeater's first control, so the header template
            // has to render first and hold "thEdit" and "thRemove"; a missing cell is skipped.
            HtmlTableCell _thEdit = ((HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit"));
            HtmlTableCell _thRemove = ((HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thRemove"));
            if (editMode)
            {
                if (_thEdit != null) _thEdit.InnerText = "Save";
                if (_thRemove != null) _thRemove.InnerText = "Cancel";
            }
            else
            {
                if (_thEdit != null) _thEdit.InnerText = "Edit";
                if (_thRemove != null) _thRemove.InnerText = "Delete";
            }

            //Loop through the repeater items using the fields to get the controls
            foreach (RepeaterItem _row in rptEdit.Items)
            {
                // Each row has at most five action buttons. In edit mode Save and Cancel show and
                // Edit, Delete and View hide, and display mode reverses this. Any button absent
                // from the row is ignored.
                LinkButton _editButton = null;
                LinkButton _saveButton = null;
                LinkButton _deleteButton = null;
                LinkButton _cancelButton = null;
                LinkButton _viewButton = null;
                _editButton = ((LinkButton)_row.FindControl("lnkEdit"));
                _saveButton = ((LinkButton)_row.FindControl("lnkSaveRow"));
                _deleteButton = ((LinkButton)_row.FindControl("lnkRemove"));
                _cancelButton = ((LinkButton)_row.FindControl("lnkCancel"));
                _viewButton = ((LinkButton)_row.FindControl("lnkView"));

                if (editMode)
                {
                    if (_editButton != null) _editButton.AddCssClass("noShow");
                    if (_saveButton != null)
                    {
                        _saveButton.RemoveCssClass("noShow"); ;
                    }
                    if (_deleteButton != null) _deleteButton.AddCssClass("noShow");
                    if (_cancelButton != null) _cancelButton.RemoveCssClass("noShow");
                    if (_viewButton != null) _viewButton.AddCssClass("noShow");


                }
                else
                {
                    if (_editButton != null) _editButton.RemoveCssClass("noShow");
                    if (_saveButton != null)
                    {
                        _saveButton.AddCssClass("noShow");
                    }
                    if (_deleteButton != null) _deleteButton.RemoveCssClass("noShow");
                    if (_cancelButton != null) _cancelButton.AddCssClass("noShow");
                    if (_viewButton != null) _viewButton.RemoveCssClass("noShow");
                }


                // Fields come back ordered by their sequence value, and each one is matched to row
                // controls through its surfaceFieldName.
                foreach (oSurfaceField _field in _fields)
                {
                    // Because of the final ||, a field named ParentSurfaceItemId is processed even
                    // when it is not a grid field, is inactive or has an excluded type. Any other
                    // field must be an active grid field whose type is not in this exclusion list.
                    if ((_field.isGrid && _field.isActive && _field.surfaceFieldTypeId != ((int)FieldType.Upload) &&
                       _field.surfaceFieldTypeId != ((int)FieldType.CustomUpload) && _field.surfaceFieldTypeId != 16 &&
                       _field.surfaceFieldTypeId != 12
                        && _field.surfaceFieldTypeId != 10 && _field.surfaceFieldTypeId != 24
                         && _field.surfaceFieldTypeId != 18
                           && _field.surfaceFieldTypeId != 28
                            && _field.surfaceFieldTypeId != 22
                             && _field.surfaceFieldTypeId != 14
                               && _field.surfaceFieldTypeId != 11
                               && _field.surfaceFieldTypeId != 29
                               && _field.surfaceFieldTypeId != 23
                               && _field.surfaceFieldTypeId != 21
                               && _field.surfaceFieldTypeId != 19
                               && _field.surfaceFieldTypeId != (int)FieldType.Heading
                               && _field.surfaceFieldTypeId != 27
                  ) || _field.surfaceFieldName == "ParentSurfaceItemId")
                    {

                        // The read-only label "lbl" + field name is what the row shows in display
                        // mode. Its text is also used below to preselect dropdowns and list boxes.
                        Label _label = ((Label)_row.FindControl("lbl" + _field.surfaceFieldName));

                        FieldType _fieldType = ((FieldType)Enum.ToObject(typeof(FieldType), _field.surfaceFieldTypeId));


                        // A currency field whose label sits inside an HtmlGenericControl has the
                        // wrapper hidden instead of the label itself.
                        if (_label != null)
                        {

                            // The whole class attribute is replaced here, so any other classes on
                            // the wrapper are lost; the result is either "input-group" or
                            // "input-group noShow".
                            if (_field.isCurrency && _label.Parent.GetType() == typeof(HtmlGenericControl))
                            {
                                HtmlGenericControl _parentControl = (HtmlGenericControl)_label.Parent;

                                if (editMode)
                                {

                                    if (!_field.isReadOnly)
                                    {
                                        _parentControl.Attributes.Remove("class");
                                        _parentControl.Attributes.Add("class", "input-group noShow");
                                    }
                                    else
                                    {
                                        _parentControl.Attributes.Remove("class");
                                        _parentControl.Attributes.Add("class", "input-group");


                                    }

                                }
                                else
                                {
                                    _parentControl.Attributes.Remove("class");
                                    _parentControl.Attributes.Add("class", "input-group");

                                }
                            }
                            else
                            {


                                // Editable fields hide their label while editing so that only the
                                // editor shows; read-only fields keep the label visible in both
                                // modes.
                                if (editMode)
                                {

                                    if (!_field.isReadOnly) _label.AddCssClass("noShow");
                                    else
                                        _label.RemoveCssClass("noShow");
                                }
                                else
                                {
                                    _label.RemoveCssClass("noShow");
                                }
                            }
                        }
                        // The cell "td" + field name gets the "noPad" class and an onfocus call to
                        // setChildFocus only when the field can be edited. Otherwise its class
                        // attribute is removed entirely.
                        HtmlTableCell _td = ((HtmlTableCell)_row.FindControl("td" + _field.surfaceFieldName));
                        if (_td != null)
                        {
                            if (editMode)
                            {
                                if (!_field.isReadOnly)
                                {
                                    _td.Attributes.Add("class", "noPad");
                                    _td.Attributes.Add("onfocus", "setChildFocus(this)");
                                }
                                else {
                                   _td.Attributes.Remove("class");
                                } 
                            }
                            else
                            {
                                _td.Attributes.Remove("class");
                            } 
                        }

                        // This switch shows the editor control and mirrors the label logic above.
                        // The editor is visible only in edit mode on a field that is not
                        // read-only.
                        switch (_fieldType)
                        {
                            case FieldType.Upload:

                                break;
                            case FieldType.CustomUpload:

                                break;
                            // Text, Number and CustomTextLine editors are textboxes named exactly
                            // as the field, hidden with "noShow" except while being edited.
                            case FieldType.Text:
                                TextBox _text = ((TextBox)_row.FindControl(_field.surfaceFieldName));

                                if (_text != null)
                                {
                                    if (editMode)
                                    {
                                        if (!_field.isReadOnly) _text.RemoveCssClass("noShow");
                                        else
                                            _text.AddCssClass("noShow");
                                    }
                                    else
                                    {
                                        _text.AddCssClass("noShow");
                                    }
                                }
                                break;
                            case FieldType.Number:
                                TextBox _number = ((TextBox)_row.FindControl(_field.surfaceFieldName));

                                if (_number != null)
                                {
                                    if (editMode)
                                    {
                                        if (!_field.isReadOnly) _number.RemoveCssClass("noShow");
                                        else
                                            _number.AddCssClass("noShow");
                                    }
                                    else
                                    {
                                        _number.AddCssClass("noShow");
                                    }
                                }
                                break;
                            // A currency decimal is shown through its HtmlGenericControl wrapper,
                            // which gets the opposite visibility to the label's wrapper. The
                            // wrapper is "input-group" while editing an editable field and
                            // "input-group noShow" otherwise.
                            case FieldType.Decimal:

                                TextBox _decimal = ((TextBox)_row.FindControl(_field.surfaceFieldName));

                                if (_decimal != null)
                                {
                                    if (_field.isCurrency && _decimal.Parent.GetType() == typeof(HtmlGenericControl))
                                    {
                                        HtmlGenericControl _parentControl = (HtmlGenericControl)_decimal.Parent;

                                        if (_parentControl != null)
                                        {
                                            if (editMode)
                                            {
                                                
                                                    if (!_field.isReadOnly)
                                                    {
                                                        _parentControl.Attributes.Remove("class");
                                                        _parentControl.Attributes.Add("class", "input-group");
                                                    }
                                                    else
                                                    {
                                                        _parentControl.Attributes.Remove("class");
                                                        _parentControl.Attributes.Add("class", "input-group noShow");
                                                    }
                                                
                                            }
                                            else
                                            {
                                                _parentControl.Attributes.Remove("class");
                                                _parentControl.Attributes.Add("class", "input-group noShow");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (editMode)
                                        {
                                            if (!_field.isReadOnly) _decimal.RemoveCssClass("noShow");
                                            else
                                                _decimal.AddCssClass("noShow");
                                        }
                                        else
                                        {
                                            _decimal.AddCssClass("noShow");
                                        }
                                    }
                                }
                                break;
                            // The dropdown is shown or hidden through its wrapper div "div" +
                            // field name, and both controls must exist or the field is skipped.
                            case FieldType.Select:
                                HtmlGenericControl _divSelect = ((HtmlGenericControl)_row.FindControl("div" + _field.surfaceFieldName));
                                DropDownList _dropdown = ((DropDownList)_row.FindControl(_field.surfaceFieldName));


                                if (_dropdown != null && _divSelect != null)
                                {
                                    if (editMode)
                                    {
                                        if (!_field.isReadOnly)
                                        {
                                            // The current label text is used to preselect the
                                            // matching dropdown item. If there is no match, or no
                                            // "lbl" label in the row, the existing selection is
                                            // kept.
                                            if (_label != null && _dropdown.Items.FindByText(_label.Text) != null)
                                            {
                                                _dropdown.ClearSelection();
                                                _dropdown.Items.FindByText(_label.Text).Selected = true;
                                            }
                                            _divSelect.Attributes.Remove("class");

                                        }
                                        else
                                        {
                                            _divSelect.Attributes.Add("class", "noShow");
                                        }
                                    }
                                    else
                                    {
                                        _divSelect.Attributes.Add("class", "noShow");
                                    }
                                }

                                break;
                            // The multi-select list box is toggled with Visible rather than a CSS
                            // class, so while hidden it is not rendered at all.
                            case FieldType.CustomSelect2:
                                ListBox _multiSelect = ((ListBox)_row.FindControl(_field.surfaceFieldName));

                                if (_multiSelect != null)
                                {
                                    if (editMode)
                                    {
                                        if (!_field.isReadOnly)
                                        {
                                            // The label holds the selected texts joined by ';'.
                                            // For example "A; B" selects the items whose trimmed
                                            // text is "A" or "B".
                                            string selectedText = _label != null ? _label.Text : null;

                                            // The selection is only cleared when a label exists;
                                            // without one the list keeps its current selection and
                                            // nothing new is selected.
                                            if (selectedText != null) _multiSelect.ClearSelection();

                                            foreach (string _itemText in (selectedText == null ? new string[0] : selectedText.Split(';')))
                                            {
                                                foreach (ListItem _listItem in _multiSelect.Items)
                                                { if (_listItem.Text.Trim() == _itemText.Trim()) _listItem.Selected = true; }
                                              
                                            }
                                            _multiSelect.Visible = true;

                                        }
                                        else
                                        {
                                            _multiSelect.Visible = false;
                                        }
                                    }
                                    else
                                    {
                                        _multiSelect.Visible = false;
                                    }
                                }


                                break;

                            // The date textbox is expected to sit in an HtmlGenericControl wrapper
                            // whose class is replaced with "input-group date", plus "noShow" when
                            // hidden.
                            case FieldType.Date:

                                TextBox _date = ((TextBox)_row.FindControl(_field.surfaceFieldName));

                                if (_date != null)
                                {
                                    HtmlGenericControl _parentControl = (HtmlGenericControl)_date.Parent;

                                    if (_parentControl != null)
                                    {
                                        if (editMode)
                                        {
                                            if (!_field.isReadOnly)
                                            {
                                                _parentControl.Attributes.Remove("class");
                                                _parentControl.Attributes.Add("class", "input-group date");
                                            }
                                            else
                                            {
                                                _parentControl.Attributes.Remove("class");
                                                _parentControl.Attributes.Add("class", "input-group date noShow");
                                            }

                                        }
                                        else
                                        {
                                            _parentControl.Attributes.Remove("class");
                                            _parentControl.Attributes.Add("class", "input-group date noShow");
                                        }
                                    }
                                }
                                break;

                            // Boolean fields come in two control kinds told apart by exact runtime
                            // type name. A paired control "lblchk" + field name of the same kind
                            // is the display copy that swaps visibility with the editable one.
                            case FieldType.Boolean:

                                // A Boolean field whose control is missing from the row is
                                // skipped.
                                if (_row.FindControl(_field.surfaceFieldName) == null)
                                    break;
                                if (_row.FindControl(_field.surfaceFieldName).GetType().Name == ("CheckBox"))
                                {
                                    CheckBox _checkboxB = ((CheckBox)_row.FindControl(_field.surfaceFieldName));
                                    // Both checkboxes must be present, otherwise this field is
                                    // left unchanged.
                                    CheckBox _checkboxBlabel = ((CheckBox)_row.FindControl("lblchk" + _field.surfaceFieldName));
                                    if (_checkboxB != null && _checkboxBlabel != null)
                                    {
                                        if (editMode)
                                        {
                                            if (!_field.isReadOnly)
                                            {
                                                _checkboxBlabel.AddCssClass("noShow");
                                                _checkboxB.RemoveCssClass("noShow");
                                            }

                                            else
                                            {
                                                _checkboxBlabel.RemoveCssClass("noShow");
                                                _checkboxB.AddCssClass("noShow");
                                            }
                                        }
                                        else
                                        {
                                            _checkboxBlabel.RemoveCssClass("noShow");
                                            _checkboxB.AddCssClass("noShow");
                                        }
                                    }
                                }
                                else
                                {

                                    // For HtmlInputCheckBox the class attribute is set or removed
                                    // directly because it has no CssClass property; any other
                                    // control type is ignored.
                                    if (_row.FindControl(_field.surfaceFieldName).GetType().Name == ("HtmlInputCheckBox"))
                                    {
                                        HtmlInputCheckBox _htmlcheck = ((HtmlInputCheckBox)_row.FindControl(_field.surfaceFieldName));
                                        HtmlInputCheckBox _htmlchecklabel = ((HtmlInputCheckBox)_row.FindControl("lblchk" + _field.surfaceFieldName));
                                        if (_htmlcheck != null && _htmlchecklabel != null)
                                        {
                                            if (editMode)
                                            {
                                                if (!_field.isReadOnly)
                                                {
                                                    _htmlchecklabel.Attributes.Add("class", "noShow");
                                                    _htmlcheck.Attributes.Remove("class");
                                                }
                                                else
                                                {
                                                    _htmlcheck.Attributes.Add("class", "noShow");
                                                    _htmlchecklabel.Attributes.Remove("class");
                                                }
                                            }
                                            else
                                            {
                                                _htmlcheck.Attributes.Add("class", "noShow");
                                                _htmlchecklabel.Attributes.Remove("class");
                                            }

                                        }

                                    }
                                }
                                break;
                            #region select2

                            // This case follows the same rules as Select: it preselects by label
                            // text and shows or hides the "div" + field name wrapper.
                            case FieldType.CustomSearchSelect:
                                HtmlGenericControl _divSelect2 = ((HtmlGenericControl)_row.FindControl("div" + _field.surfaceFieldName));
                                DropDownList _dropdown2 = ((DropDownList)_row.FindControl(_field.surfaceFieldName));


                                if (_dropdown2 != null && _divSelect2 != null)
                                {
                                    if (editMode)
                                    {
                                        if (!_field.isReadOnly)
                                        {
                                            if (_label != null && _dropdown2.Items.FindByText(_label.Text) != null)
                                            {
                                                _dropdown2.ClearSelection();
                                                _dropdown2.Items.FindByText(_label.Text).Selected = true;
                                            }
                                            _divSelect2.Attributes.Remove("class");

                                        }
                                        else
                                        {
                                            _divSelect2.Attributes.Add("class", "noShow");
                                        }
                                    }
                                    else
                                    {
                                        _divSelect2.Attributes.Add("class", "noShow");
                                    }
                                }
                                break;
                            #endregion


                            case FieldType.CustomTextLine:
                                TextBox _customTextLine = ((TextBox)_row.FindControl(_field.surfaceFieldName));

                                if (_customTextLine != null)
                                {
                                    if (editMode)
                                    {
                                        if (!_field.isReadOnly) _customTextLine.RemoveCssClass("noShow");
                                        else
                                            _customTextLine.AddCssClass("noShow");
                                    }
                                    else
                                    {
                                        _customTextLine.AddCssClass("noShow");
                                    }
                                }
                                break;
                            // Headings are excluded by the filter above unless named
                            // ParentSurfaceItemId. When a heading does reach here its label is
                            // always shown, and continue moves on to the next field.
                            case FieldType.Heading:

                                if (_label == null) continue;

                                _label.RemoveCssClass("noShow");

                                break;
                            default:
                                break;

                        }
                    }
                }
            }
        }
        catch (Exception _error)
        {
            // Any failure, such as a control of an unexpected type in the row, ends the loop for
            // all remaining rows, then the error is logged and the page redirects.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, _error, Session["user"], true);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Applies SetRowMode to rptItem only when that row belongs to itemId, so calling this for
    /// every repeater row switches just one row.
    /// </summary>
    private void ToggleRowEdit(int itemId, oSurfaceItem item, bool editMode, RepeaterItem rptItem)
    {
        try
        {
            ArrayList surfaceFieldData = new ArrayList();

            // The row's item id is read from the CommandArgument of its "lnkEdit" button. A
            // missing button or a non-numeric argument throws and goes to the catch below.
            if (int.Parse((rptItem.FindControl("lnkEdit") as LinkButton).CommandArgument) == itemId)
            {
                // surfaceFieldData is a fresh list that is dropped afterwards, so anything
                // SetRowMode adds to it is not kept.
                SetRowMode(rptItem, item, editMode, ref surfaceFieldData);
            }
        }
        catch (Exception _error)
        {
            // The error is handled as in the other methods: it is logged with the session user and
            // the page redirects to /error without ending the response.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, _error, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion

}
