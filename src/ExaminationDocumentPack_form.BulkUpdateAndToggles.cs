/*
 * Builds surface field-data records from the bulk-update panel, checks a field value for
 * uniqueness, sends a registration notification email from a stored template, and switches
 * repeater grid rows between view and edit display. SaveBulkUpdate starts from each field's stored
 * record for the surface item, so values it does not overwrite carry over, and it appends its
 * results to a list the caller owns. Grid toggling finds controls by naming conventions: the field
 * name alone for editors, or prefixed with lbl, td, div or lblchk, and bulk_ for the bulk panel.
 * ToggleRowEdit narrows a mode change to the one repeater row whose edit link carries the given
 * item id. The data and grid methods log failures and start a redirect to the error page instead
 * of throwing.
 */
using System;
using System.Configuration;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.DataVisualization.Charting;

using System.Data;

using System.Data.SqlClient;

using System.Data.Common;

using Telerik.Web.UI;

using framework_business;
using framework_library;
using static framework_business.pNums;

using System.Reflection;

public partial class controls_surface_custom_ExaminationDocumentPack_form : ISurfaceBase
{
    /// <summary>
    /// Turns the bulk panel's inputs into one oSurfaceFieldData per bulk field and appends each to
    /// surfaceData. It returns true when every field was processed. On any exception it logs,
    /// starts a redirect to /error and returns false, and records added before the failure stay in
    /// surfaceData.
    /// </summary>
    private bool SaveBulkUpdate(oSurfaceItem _surfaceItem, ArrayList bulkFields, ref ArrayList surfaceData)
    {
        try
        {
            // Loads every stored field value for this item once, filtered on surfaceId and
            // surfaceItemId with the two values comma-joined in the same order as the column list,
            // then reuses the table for each field instead of querying per field.
            DataTable dtCurrentRecords = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId");
            DataTable newRows = new DataTable();
            // Clone copies only the schema, so newRows starts empty and can receive one field's
            // matching rows on each pass.
            newRows = dtCurrentRecords.Clone();
            foreach (oSurfaceField bulkField in bulkFields)
            {

                // Header types hold no value, so they produce no record at all and nothing is
                // added to surfaceData for them.
                if (bulkField.surfaceFieldTypeId != (int)FieldType.SectionHeader &&
                    bulkField.surfaceFieldTypeId != (int)FieldType.FormHeader)
                {
                    oSurfaceFieldData sfd = new oSurfaceFieldData();
                    // Cleared on every pass so rows copied for an earlier field cannot be read as
                    // this field's stored value.
                    newRows.Clear();
                    dtCurrentRecords.AsEnumerable().Where(row => row.Field<Int32>("surfaceFieldId") == bulkField.recId).
                        CopyToDataTable(newRows, LoadOption.OverwriteChanges);

                    // Takes only the first stored row for this field, if there is one, so the
                    // existing record is updated in place. With no stored row, sfd stays the fresh
                    // object created above and is treated as a new value.
                    foreach (oSurfaceFieldData item in utils.ConvertDataTableToList(newRows, typeof(oSurfaceFieldData)))
                    {
                        sfd = item;
                        break;
                    }

                    // The keys are set whether the record was found or new, which ties a new
                    // record to this field and item before it is saved.
                    sfd.surfaceFieldID = bulkField.recId;
                    sfd.surfaceId = _surfaceItem.surfaceId;
                    sfd.surfaceItemId = _surfaceItem.recId;

                    // The numeric type id is mapped onto the FieldType enum so the switch can
                    // branch on it. Types with no case below still yield a record that carries the
                    // stored values or defaults unchanged.
                    FieldType EnumValue = (FieldType)Enum.ToObject(typeof(FieldType), bulkField.surfaceFieldTypeId);
                    switch (EnumValue)
                    {
                        case FieldType.Integer:
                            // Each bulk editor is found by the prefix bulk_ plus the field name.
                            // When no such control exists, the stored value is kept.
                            System.Web.UI.WebControls.TextBox txtInteger = (System.Web.UI.WebControls.TextBox)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
                            if (txtInteger != null)
                            {
                                // ParentSurfaceItemId is never taken from the bulk panel, so the
                                // item's stored parent link passes through unchanged.
                                if (bulkField.surfaceFieldName != "ParentSurfaceItemId")
                                {
                                    int number = 0;
                                    // TryParse sets number to 0 on failure, so blank or
                                    // non-numeric text saves 0. For example, "12a" stores 0 and
                                    // "12" stores 12.
                                    int.TryParse(txtInteger.Text, out number);
                                    sfd.surfaceFieldValueNum = number;
                                }
                            }
                            break;
                        case FieldType.Decimal:
                            System.Web.UI.WebControls.TextBox dec = (System.Web.UI.WebControls.TextBox)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
                            if (dec != null)
                            {
                                decimal dnum = new decimal();
                                dnum = 0;
                                // As with integers, text that fails to parse stores 0m rather than
                                // keeping the earlier value.
                                decimal.TryParse(dec.Text, out dnum);
                                sfd.surfaceFieldValueDecimal = dnum;
                            }
                            break;
                        case FieldType.DropDown:
                            System.Web.UI.WebControls.DropDownList dllUpdate = (System.Web.UI.WebControls.DropDownList)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
                            if (dllUpdate != null)
                            {
                                // A drop-down bound to a related object stores its choice as text.
                                // One with no relation, meaning an empty string or "0", stores a
                                // numeric lookup id instead.
                                if (bulkField.relationalObject.Length > 0 && bulkField.relationalObject != "0")
                                {
                                    // For the oSurface relation, the visible item text is stored
                                    // instead of the value. Other relations store SelectedValue.
                                    if (bulkField.relationalObject == "oSurface" && dllUpdate.SelectedItem != null)
                                        sfd.surfaceFieldValueChar = dllUpdate.SelectedItem.Text;
                                    else
                                        sfd.surfaceFieldValueChar = dllUpdate.SelectedValue.ToString();

                                }
                                else
                                {
                                    int lookupId = 0;
                                    // A non-numeric selected value, such as an empty placeholder
                                    // entry, stores lookup id 0.
                                    int.TryParse(dllUpdate.SelectedValue, out lookupId);
                                    sfd.surfaceFieldLookupID = lookupId;
                                }
                            }
                            break;
                        case FieldType.Varchar:
                            System.Web.UI.WebControls.TextBox vch = (System.Web.UI.WebControls.TextBox)pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
                            if (vch != null)
                            {
                                sfd.surfaceFieldValueChar = vch.Text;
                            }
                            break;
                    }
                    // Added whether or not a matching editor control was found, so every
                    // value-bearing bulk field yields exactly one record.
                    surfaceData.Add(sfd);
                }
            }
            return true;
        }
        catch (Exception ex)
        {
            // Redirect is called with endResponse false, so the thread is not aborted and the
            // method still returns false to its caller.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
            return false;
        }
    }
    /// <summary>
    /// Reports whether any other stored record for the same field already holds the given value. It
    /// compares either the numeric column or, case-insensitively, the text column. On the first
    /// match it shows the "not unique" message in the result panel and returns true. With no
    /// records it returns false.
    /// </summary>
    private bool IsDuplicate(int surfaceItemId, oSurfaceField field, string textToCheck, bool isNum = false)
    {

        // Fetches this field's stored values. The item criterion is the item id prefixed with ~<>,
        // combined with the field id in the same comma-joined order as the column list.
        ArrayList existingData = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldId,surfaceItemId", field.recId + ",~<>" + surfaceItemId.ToString(), "");
        foreach (oSurfaceFieldData fd in existingData)
        {
            if (isNum == true)
            {
                // The numeric value is compared as its default string form, so the caller's text
                // must match exactly. For example, 42 matches "42" but not "042" or "42.0".
                if (fd.surfaceFieldValueNum.ToString() == textToCheck)
                {
                    // The message uses the field's display name, and the result panel is made
                    // visible so the user sees why the save stopped.
                    lblResult.Text = field.surfaceFieldDisplay + " is not unique.";
                    pnlResult.Visible = true;
                    return true;
                }
            }
            else
            {
                // Both sides are lowercased, so "Smith" and "SMITH" count as the same value.
                if (fd.surfaceFieldValueChar.ToLower() == textToCheck.ToLower())
                {
                    lblResult.Text = field.surfaceFieldDisplay + " is not unique.";
                    pnlResult.Visible = true;
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Fills the stored patient registration notification template with the given details and mails
    /// it to the address in the admin app setting. The email parameter only fills the {Email}
    /// placeholder and is not a recipient. It returns the result of communication.SendAnEmail.
    /// </summary>
    private bool SendRegistrationEmail(string firstName, string surname, string email, string patientNumber, string contactNumber, string registrationDate)
    {

        string msg = string.Empty;
        string subject = string.Empty;

        oEmail mailItem = new oEmail();

        // Scans templates of type id 5 for one named "patient registration notification", ignoring
        // case. The first match supplies both the body and the subject.
        foreach (oTemplate item in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateTypeId", "5", ""))
        {

            if (item.templateName.ToLower() == "patient registration notification")
            {
                msg = item.templateContent;
                subject = item.templateName;
                break;
            }
        }



        // When no template matched, msg is still empty, the replacements change nothing, and an
        // email with an empty subject and body is still sent.
        msg = msg.Replace("{FirstName}", firstName);
        msg = msg.Replace("{Surname}", surname);
        msg = msg.Replace("{Email}", email);
        msg = msg.Replace("{PatientNumber}", patientNumber);
        msg = msg.Replace("{ContactNumber}", contactNumber);
        msg = msg.Replace("{RegistrationDate}", registrationDate);
        // The {WebAddress} placeholder comes from the WebAddy app setting, not from a parameter.
        msg = msg.Replace("{WebAddress}", ConfigurationManager.AppSettings.Get("WebAddy"));


        handler.ReturnSetup(false);

        // The from, bcc and to addresses all come from app settings. Only the subject and body
        // depend on the template and the arguments.
        mailItem.fromAddress = ConfigurationManager.AppSettings.Get("from");
        mailItem.bccAddress = ConfigurationManager.AppSettings.Get("bcc");
        mailItem.toAddress = ConfigurationManager.AppSettings.Get("admin");
        mailItem.Subject = subject;
        mailItem.Body = msg;

        return communication.SendAnEmail(mailItem, "");

    }
    /// <summary>
    /// Shows or hides a heading button by removing or adding the noShowSurfaceAdd CSS class. All
    /// other classes are kept.
    /// </summary>
    private void ToggleHeadingButtonVisibility(bool show, LinkButton btn)
    {
        try
        {
            // Splitting on spaces and applying Except also drops empty entries and repeated class
            // names, because Except returns distinct items. For example, "btn  btn
            // noShowSurfaceAdd" becomes "btn" when shown and "btn noShowSurfaceAdd" when hidden.
            string strRemove = "noShowSurfaceAdd";
            if (show)
                btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new[] { "", strRemove }).ToArray());
            else
                btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new[] { "", strRemove }).Concat(new[] { strRemove }).ToArray());

        }
        catch { }


    }

    /// <summary>
    /// Switches the page into a named panel state. Only "pnlSurfaceForm" has its own handling.
    /// Every call refreshes the heading update panel and hides the result message.
    /// </summary>
    private void TogglePanels(string panelName)
    {
        if (panelName == "pnlSurfaceForm")
        {
            // Opening the form hides the New button so the user cannot start another item while
            // the form is open.
            ToggleHeadingButtonVisibility(false, this.btnNew);
            pnlSurfaceForm.Visible = true;
        }
        // upHeading is refreshed explicitly so the button's class change reaches the browser on a
        // partial postback.
        upHeading.Update();
        // Clears any earlier message, such as the uniqueness warning that IsDuplicate shows.
        this.pnlResult.Visible = false;
    }

    /// <summary>
    /// Puts every row of a grid repeater, and its header labels, into edit mode or view mode. It
    /// swaps the row action buttons and shows either the read-only labels or the editors for each
    /// grid column of the surface. Read-only fields keep their label in edit mode. Errors are
    /// logged and followed by a redirect to the error page.
    /// </summary>
    private void ToggleGridEdit(bool editMode, Repeater rptEdit, int itemID, int surfaceId)
    {
        try
        {
            //Header
            ArrayList surfaceInfo = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence");
            // The header cells are looked up under the repeater's first child control, which is
            // its header template item. Without that item, the index throws and control passes to
            // the catch below.
            HtmlTableCell EditCell = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell RemoveCell = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thRemove");
            // In edit mode the same two header columns are relabelled, turning Edit/Delete into
            // Save/Cancel.
            if (editMode == true)
            {
                if (EditCell != null)
                    EditCell.InnerText = "Save";
                if (RemoveCell != null)
                    RemoveCell.InnerText = "Cancel";
            }
            else
            {
                if (EditCell != null)
                    EditCell.InnerText = "Edit";
                if (RemoveCell != null)
                    RemoveCell.InnerText = "Delete";
            }


            foreach (RepeaterItem item in rptEdit.Items)
            {
                LinkButton btnToggle = null;
                LinkButton btnToggleSave = null;
                LinkButton btnRemove = null;
                LinkButton btnCancel = null;
                LinkButton btnViewLink = null;

                // Each row has paired buttons. Edit and Save, Delete and Cancel are shown one at a
                // time, and View is hidden while the row is being edited.
                btnToggle = (LinkButton)item.FindControl("lnkEdit");
                btnToggleSave = (LinkButton)item.FindControl("lnkSaveRow");
                btnRemove = (LinkButton)item.FindControl("lnkRemove");
                btnCancel = (LinkButton)item.FindControl("lnkCancel");
                btnViewLink = (LinkButton)item.FindControl("lnkView");

                if (editMode == true)
                {
                    if (btnToggle != null)
                        btnToggle.AddCssClass("noShow");

                    if (btnToggleSave != null)
                        btnToggleSave.RemoveCssClass("noShow");

                    if (btnRemove != null)
                        btnRemove.AddCssClass("noShow");

                    if (btnCancel != null)
                        btnCancel.RemoveCssClass("noShow");

                    if (btnViewLink != null)
                        btnViewLink.AddCssClass("noShow");
                }
                else
                {
                    if (btnToggle != null)
                        btnToggle.RemoveCssClass("noShow");

                    if (btnToggleSave != null)
                        btnToggleSave.AddCssClass("noShow");

                    if (btnRemove != null)
                        btnRemove.RemoveCssClass("noShow");

                    if (btnCancel != null)
                        btnCancel.AddCssClass("noShow");

                    if (btnViewLink != null)
                        btnViewLink.RemoveCssClass("noShow");
                }

                // Fields come ordered by sequence. Only active grid columns of value-bearing types
                // are toggled, and ParentSurfaceItemId is always included whatever its flags.
                foreach (oSurfaceField field in surfaceInfo)
                {
                    if ((field.isGrid &&
                            field.isActive &&
                            field.surfaceFieldTypeId != (int)FieldType.SectionHeader &&
                            field.surfaceFieldTypeId != (int)FieldType.FormHeader &&
                            field.surfaceFieldTypeId != (int)FieldType.HiddenValue &&
                            field.surfaceFieldTypeId != (int)FieldType.FileUpload &&
                            field.surfaceFieldTypeId != (int)FieldType.Label &&
                            field.surfaceFieldTypeId != (int)FieldType.LookupField &&
                            field.surfaceFieldTypeId != (int)FieldType.Signature &&
                            field.surfaceFieldTypeId != (int)FieldType.TimeField &&
                            field.surfaceFieldTypeId != (int)FieldType.Department &&
                            field.surfaceFieldTypeId != (int)FieldType.FileAttach &&
                            field.surfaceFieldTypeId != (int)FieldType.LineBreak &&
                            field.surfaceFieldTypeId != (int)FieldType.MultiSelect &&
                            field.surfaceFieldTypeId != (int)FieldType.MemberAttendance &&
                            field.surfaceFieldTypeId != (int)FieldType.EmailField &&
                            field.surfaceFieldTypeId != (int)FieldType.Spacer &&
                            field.surfaceFieldTypeId != (int)FieldType.CheckBoxList &&
                            field.surfaceFieldTypeId != (int)FieldType.RadioButton) ||
                       field.surfaceFieldName == "ParentSurfaceItemId")
                    {

                        // lbl plus the field name is the row's read-only display of the value.
                        // Later cases also read its text to preselect list editors.
                        Label lbl = (Label)item.FindControl("lbl" + field.surfaceFieldName);

                        FieldType EnumValue = (FieldType)Enum.ToObject(typeof(FieldType), field.surfaceFieldTypeId);

                        // A currency label sits inside an input-group wrapper, so that wrapper's
                        // class is replaced as a whole. Other labels just gain or lose noShow.
                        if (lbl != null)
                            if (field.isCurrency && lbl.Parent.GetType() == typeof(System.Web.UI.HtmlControls.HtmlGenericControl))
                            {
                                HtmlGenericControl divparent = (HtmlGenericControl)lbl.Parent;
                                if (editMode == true)
                                {
                                    if (!field.isReadOnly)
                                    {
                                        divparent.Attributes.Remove("class");
                                        divparent.Attributes.Add("class", "input-group noShow");
                                    }
                                    else
                                    {
                                        divparent.Attributes.Remove("class");
                                        divparent.Attributes.Add("class", "input-group");
                                    }
                                }
                                else
                                {
                                    divparent.Attributes.Remove("class");
                                    divparent.Attributes.Add("class", "input-group");
                                }


                            }
                            else
                            {
                                if (editMode == true)
                                {
                                    if (!field.isReadOnly)
                                        lbl.AddCssClass("noShow");
                                    else
                                        lbl.RemoveCssClass("noShow");
                                }
                                else
                                    lbl.RemoveCssClass("noShow");

                            }

                        // In edit mode an editable cell gets the noPad class and an onfocus
                        // handler that calls setChildFocus. In view mode, and for read-only
                        // fields, the class attribute is removed.
                        HtmlTableCell tableCell = (HtmlTableCell)item.FindControl("td" + field.surfaceFieldName);
                        if (tableCell != null)
                            if (editMode == true)
                            {
                                if (!field.isReadOnly)
                                {
                                    tableCell.Attributes.Add("class", "noPad");
                                    tableCell.Attributes.Add("onfocus", "setChildFocus(this)");
                                }
                                else
                                    tableCell.Attributes.Remove("class");
                            }
                            else
                                tableCell.Attributes.Remove("class");


                        switch (EnumValue)
                        {
                            // These types have no per-row editor to switch, so only the label and
                            // cell handling above applies to them.
                            case FieldType.HiddenValue:
                            case FieldType.Signature:
                            case FieldType.LineBreak:
                            case FieldType.Spacer:
                            case FieldType.ImagePicker:
                            case FieldType.ImageUpload:
                            case FieldType.FileUpload:
                            case FieldType.Label:
                            case FieldType.FileAttach:
                                break;
                            case FieldType.Text:
                                // Text, integer and varchar editors are shown only in edit mode
                                // for editable fields, so the editor and the label above are never
                                // visible together.
                                System.Web.UI.WebControls.TextBox txt = (System.Web.UI.WebControls.TextBox)item.FindControl(field.surfaceFieldName);
                                if (txt != null)
                                {
                                    if (editMode == true)
                                    {
                                        if (!field.isReadOnly)
                                            txt.RemoveCssClass("noShow");
                                        else
                                            txt.AddCssClass("noShow");
                                    }
                                    else
                                        txt.AddCssClass("noShow");

                                }
                                break;
                            case FieldType.Integer:
                                System.Web.UI.WebControls.TextBox txtInteger = (System.Web.UI.WebControls.TextBox)item.FindControl(field.surfaceFieldName);
                                if (txtInteger != null)
                                {
                                    if (editMode == true)
                                    {
                                        if (!field.isReadOnly)
                                            txtInteger.RemoveCssClass("noShow");
                                        else
                                            txtInteger.AddCssClass("noShow");
                                    }
                                    else
                                        txtInteger.AddCssClass("noShow");
                                }
                                break;
                            case FieldType.Decimal:
                                System.Web.UI.WebControls.TextBox dec = (System.Web.UI.WebControls.TextBox)item.FindControl(field.surfaceFieldName);

                                if (dec != null)
                                {
                                    // For currency decimals, the editor's input-group parent is
                                    // shown or hidden instead of the text box, so the currency
                                    // addon moves with it.
                                    if (field.isCurrency && dec.Parent.GetType() == typeof(System.Web.UI.HtmlControls.HtmlGenericControl))
                                    {
                                        HtmlGenericControl divparent = (HtmlGenericControl)dec.Parent;
                                        if (divparent != null)
                                            if (editMode == true)
                                            {
                                                if (!field.isReadOnly)
                                                {
                                                    divparent.Attributes.Remove("class");
                                                    divparent.Attributes.Add("class", "input-group");
                                                }
                                                else
                                                {
                                                    divparent.Attributes.Remove("class");
                                                    divparent.Attributes.Add("class", "input-group noShow");
                                                }
                                            }
                                            else
                                            {
                                                divparent.Attributes.Remove("class");
                                                divparent.Attributes.Add("class", "input-group noShow");
                                            }
                                    }
                                    else
                                    {
                                        if (editMode == true)
                                        {
                                            if (!field.isReadOnly)
                                                dec.RemoveCssClass("noShow");
                                            else
                                                dec.AddCssClass("noShow");
                                        }
                                        else
                                            dec.AddCssClass("noShow");
                                    }
                                }
                                break;
                            case FieldType.DropDown:
                                HtmlGenericControl divDDL = (HtmlGenericControl)item.FindControl("div" + field.surfaceFieldName);
                                System.Web.UI.WebControls.DropDownList dll = (System.Web.UI.WebControls.DropDownList)item.FindControl(field.surfaceFieldName);

                                if (dll != null && divDDL != null)
                                {
                                    if (editMode == true)
                                    {
                                        if (!field.isReadOnly)
                                        {
                                            // Before the drop-down is shown, the item whose text
                                            // equals the label is selected, so the editor opens on
                                            // the value the row displayed. With no matching text,
                                            // the current selection is kept.
                                            if (lbl != null && dll.Items.FindByText(lbl.Text) != null)
                                            {
                                                dll.ClearSelection();
                                                dll.Items.FindByText(lbl.Text).Selected = true;
                                            }
                                            // Removing the class attribute from the wrapper div is
                                            // what makes the drop-down visible. Adding noShow
                                            // hides it again.
                                            divDDL.Attributes.Remove("class");
                                        }
                                        else
                                            divDDL.Attributes.Add("class", "noShow");

                                    }
                                    else
                                        divDDL.Attributes.Add("class", "noShow");
                                }
                                break;
                            case FieldType.ListBox:
                                ListBox lb = (ListBox)item.FindControl(field.surfaceFieldName);
                                if (lb != null)
                                {
                                    if (editMode == true)
                                    {
                                        if (!field.isReadOnly)
                                        {
                                            // The label holds multiple choices joined by
                                            // semicolons. Each trimmed part selects the list item
                                            // with the same trimmed text, so "Red; Blue" selects
                                            // "Red" and "Blue".
                                            String[] values = lbl != null ? lbl.Text.Split(';') : new String[0];
                                            // The selection is cleared only when a label exists.
                                            // Without one, values is empty and the current
                                            // selection is left as it is.
                                            if (lbl != null) lb.ClearSelection();
                                            foreach (String s in values)
                                                foreach (ListItem li in lb.Items)
                                                    if (li.Text.Trim() == s.Trim())
                                                        li.Selected = true;


                                            // Unlike the other editors, the list box is hidden
                                            // through Visible, which keeps it out of the rendered
                                            // page entirely rather than hiding it with CSS.
                                            lb.Visible = true;
                                        }
                                        else
                                            lb.Visible = false;

                                    }
                                    else
                                        lb.Visible = false;
                                }
                                break;
                            case FieldType.Date:
                                System.Web.UI.WebControls.TextBox date = (System.Web.UI.WebControls.TextBox)item.FindControl(field.surfaceFieldName);
                                if (date != null)
                                {
                                    // The date box's parent is cast directly to
                                    // HtmlGenericControl. A parent of any other type throws, and
                                    // control passes to the catch below.
                                    HtmlGenericControl divparent = (HtmlGenericControl)date.Parent;
                                    if (divparent != null)
                                        if (editMode == true)
                                        {
                                            if (!field.isReadOnly)
                                            {
                                                divparent.Attributes.Remove("class");
                                                divparent.Attributes.Add("class", "input-group date");
                                            }
                                            else
                                            {
                                                divparent.Attributes.Remove("class");
                                                divparent.Attributes.Add("class", "input-group date noShow");
                                            }
                                        }
                                        else
                                        {
                                            divparent.Attributes.Remove("class");
                                            divparent.Attributes.Add("class", "input-group date noShow");
                                        }
                                }
                                break;
                            case FieldType.CheckBox:
                                // The check box may be a web control or an HTML input. Its runtime
                                // type name picks the branch, and a missing control skips the
                                // field.
                                if (item.FindControl(field.surfaceFieldName) == null)
                                    break;
                                if (item.FindControl(field.surfaceFieldName).GetType().Name == "CheckBox")
                                {
                                    System.Web.UI.WebControls.CheckBox chk = (System.Web.UI.WebControls.CheckBox)item.FindControl(field.surfaceFieldName);
                                    // lblchk plus the field name is a second check box used as the
                                    // read-only display. It is swapped with the editable one in
                                    // the same way labels are swapped with editors.
                                    System.Web.UI.WebControls.CheckBox lblChk = (System.Web.UI.WebControls.CheckBox)item.FindControl("lblchk" + field.surfaceFieldName);
                                    if (chk != null && lblChk != null)
                                    {
                                        if (editMode == true)
                                        {
                                            if (!field.isReadOnly)
                                            {
                                                lblChk.AddCssClass("noShow");
                                                chk.RemoveCssClass("noShow");
                                            }
                                            else
                                            {
                                                lblChk.RemoveCssClass("noShow");
                                                chk.AddCssClass("noShow");
                                            }
                                        }
                                        else
                                        {
                                            lblChk.RemoveCssClass("noShow");
                                            chk.AddCssClass("noShow");
                                        }
                                    }
                                }
                                else
                                    if (item.FindControl(field.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                    {
                                        System.Web.UI.HtmlControls.HtmlInputCheckBox chk = (System.Web.UI.HtmlControls.HtmlInputCheckBox)item.FindControl(field.surfaceFieldName);
                                        System.Web.UI.HtmlControls.HtmlInputCheckBox lblChk = (System.Web.UI.HtmlControls.HtmlInputCheckBox)item.FindControl("lblchk" + field.surfaceFieldName);
                                        if (chk != null && lblChk != null)
                                        {
                                            if (editMode == true)
                                            {
                                                if (!field.isReadOnly)
                                                {
                                                    // HTML check boxes have no CssClass, so noShow is
                                                    // set directly as the class attribute, and removing
                                                    // the attribute shows the control.
                                                    lblChk.Attributes.Add("class", "noShow");
                                                    chk.Attributes.Remove("class");
                                                }
                                                else
                                                {
                                                    chk.Attributes.Add("class", "noShow");
                                                    lblChk.Attributes.Remove("class");
                                                }
                                            }
                                            else
                                            {
                                                chk.Attributes.Add("class", "noShow");
                                                lblChk.Attributes.Remove("class");
                                            }
                                        }
                                    }
                                break;
                            case FieldType.Varchar:
                                System.Web.UI.WebControls.TextBox vch = (System.Web.UI.WebControls.TextBox)item.FindControl(field.surfaceFieldName);
                                if (vch != null)
                                {
                                    if (editMode == true)
                                    {
                                        if (!field.isReadOnly)
                                            vch.RemoveCssClass("noShow");
                                        else
                                            vch.AddCssClass("noShow");
                                    }
                                    else
                                        vch.AddCssClass("noShow");
                                }
                                break;
                            case FieldType.Project:
                                HtmlGenericControl div = (HtmlGenericControl)item.FindControl("div" + field.surfaceFieldName);
                                System.Web.UI.WebControls.DropDownList ddl = (System.Web.UI.WebControls.DropDownList)item.FindControl(field.surfaceFieldName);
                                if (ddl != null && div != null)
                                {
                                    if (editMode == true)
                                    {
                                        if (!field.isReadOnly)
                                        {
                                            // Project fields behave like drop-downs: the item
                                            // matching the label text is preselected and the
                                            // wrapper div is shown or hidden.
                                            if (lbl != null && ddl.Items.FindByText(lbl.Text.ToString()) != null)
                                            {
                                                ddl.ClearSelection();
                                                ddl.Items.FindByText(lbl.Text.ToString()).Selected = true;
                                            }
                                            div.Attributes.Remove("class");
                                        }
                                        else
                                            div.Attributes.Add("class", "noShow");
                                    }
                                    else
                                        div.Attributes.Add("class", "noShow");
                                }
                                break;
                            case FieldType.CheckBoxList:
                                // A check box list's label is shown in both modes.
                                if (lbl != null)
                                    lbl.RemoveCssClass("noShow");
                                break;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // As in SaveBulkUpdate, the redirect does not end the response, so the method returns
            // normally after logging.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Applies the edit or view mode to one repeater row, only when its lnkEdit command argument
    /// parses to itemId. It passes the row, item and mode to SetRowMode with a new empty list that
    /// is not used after the call.
    /// </summary>
    private void ToggleRowEdit(int itemId, oSurfaceItem item, bool editMode, RepeaterItem rptItem)
    {
        try
        {
            ArrayList data = new ArrayList();

            // A row without lnkEdit, or one whose argument is not an integer, throws here, and
            // control passes to the logging and error redirect below.
            if (int.Parse(((LinkButton)rptItem.FindControl("lnkEdit")).CommandArgument) == itemId)
            {
                SetRowMode(rptItem, item, editMode, ref data);
            }
        }


        catch (Exception ex)
        {
            // Logs against this method's name and starts a redirect to /error without ending the
            // response.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
