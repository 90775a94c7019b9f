/*
 * Supports inline and bulk editing of surface items in a web form. It turns posted bulk-edit
 * controls into field-data records, checks a field value for uniqueness against other items, sends
 * a templated notice, and switches repeater rows between view and edit mode by changing CSS
 * classes, attributes and visibility. Field definitions and stored values come from xData queries
 * with the "pal_" prefix. Controls are located by the field's surfaceFieldName plus prefixes such
 * as bulk_, lbl, td, div and lblchk, so the markup must use the same names. IsDuplicate shows its
 * message in pnlResult, and TogglePanels hides that panel again.
 */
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


using framework_library;
using framework_business;
using Telerik.Web.UI;

public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : ISurfaceBase
{

    /// <summary>
    /// Builds one oSurfaceFieldData per bulk field, leaving out heading types, and appends each to
    /// surfaceData; nothing is written to storage here. Each record starts from the item's stored
    /// value for that field when one exists, so value slots the bulk form does not touch keep their
    /// saved contents. Returns true on success. On any exception it logs, redirects to /error and
    /// returns false, and records already appended stay in the list.
    /// </summary>
    private bool SaveBulkUpdate(oSurfaceItem _surfaceItem, ArrayList bulkFields, ref ArrayList surfaceData)
    {
        try
        {
            // Loads every stored field value for this one item in a single query. Criteria columns
            // and values are comma-separated and paired by position: surfaceId 3 and recId 40 give
            // "3,40".
            var dt = xData.GetTypedByCriteriaSpecificTable("recId",
                                    typeof(oSurfaceFieldData),
                                    "surfaceId,surfaceItemId",
                                    _surfaceItem.surfaceId + "," + _surfaceItem.recId,
                                    "recId",
                                    "pal_");

            DataTable dtTemp = new DataTable();

            // Clone copies only the schema, giving an empty table with the same columns that is
            // reused as a per-field buffer.
            dtTemp = dt.Clone();

            // The foreach casts each element to oSurfaceField, so any other object in bulkFields
            // throws and ends in the catch below.
            foreach (oSurfaceField item in bulkFields)
            {
                // Heading types carry no value, so they produce no record at all.
                if ((item.surfaceFieldTypeId != (int)pNums.FieldType.HTML_HEADING)
               && (item.surfaceFieldTypeId != (int)pNums.FieldType.SURFACE_HEADING))
                {
                    var d = new oSurfaceFieldData();
                    // The buffer is cleared for each field so rows from the previous field cannot
                    // carry over into this one.
                    dtTemp.Clear();

                    // Keeps only the stored rows for this field; Field<int> requires the
                    // surfaceFieldId column to hold int values.
                    dt.AsEnumerable().Where(r => r.Field<int>("surfaceFieldId") == item.recId).CopyToDataTable(dtTemp, LoadOption.OverwriteChanges);

                    // Only the first converted row is used. If the field has never been saved, d
                    // stays the empty record created above, so the result is a fresh record.
                    foreach (var r in framework_library.utils.ConvertDataTableToList(dtTemp, typeof(oSurfaceFieldData)))
                    {
                        d = (oSurfaceFieldData)r;
                        break;
                    }

                    // The ids are always set from the current field and item, so a fresh record is
                    // still tied to the right field and item.
                    d.surfaceFieldID = item.recId;
                    d.surfaceId = _surfaceItem.surfaceId;
                    d.surfaceItemId = _surfaceItem.recId;

                    // Controls are found in pnlBulkUpdate as "bulk_" plus the field name. When a
                    // control is missing, the loaded value is kept. Field types not listed in this
                    // switch still add their record with the loaded values unchanged.
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), item.surfaceFieldTypeId))
                    {
                        case pNums.FieldType.TEXTBOX_INTEGER:
                            var txtInt = (TextBox)pnlBulkUpdate.FindControl("bulk_" + item.surfaceFieldName);

                            // ParentSurfaceItemId is never taken from the bulk form, so its stored
                            // value passes through untouched.
                            if ((txtInt != null) && (item.surfaceFieldName != "ParentSurfaceItemId"))
                            {
                                var val = 0;
                                // On unparsable text TryParse leaves val at 0, so "abc" or an
                                // empty box stores 0 rather than keeping the old number.
                                int.TryParse(txtInt.Text, out val);

                                d.surfaceFieldValueNum = val;
                            }
                            break;
                        case pNums.FieldType.TEXTBOX_DECIMAL:
                            var txtDec = (TextBox)pnlBulkUpdate.FindControl("bulk_" + item.surfaceFieldName);

                            if (txtDec != null)
                            {
                                decimal val = 0;
                                // Follows the same rule as the integer case: "1,5x" or a blank box
                                // stores 0.
                                decimal.TryParse(txtDec.Text, out val);

                                d.surfaceFieldValueDecimal = val;
                            }
                            break;
                        case pNums.FieldType.DROPDOWNLIST:
                            var ddl = (DropDownList)pnlBulkUpdate.FindControl("bulk_" + item.surfaceFieldName);

                            if (ddl != null)
                            {
                                // A field with a relational object stores text in
                                // surfaceFieldValueChar. A field whose relationalObject is "" or
                                // "0" stores the selected value as an integer lookup id instead.
                                if ((item.relationalObject.Length > 0) && (item.relationalObject != "0"))
                                {
                                    //account for non-int lookups (statuses)
                                    if ((item.relationalObject == "oSurface") && (ddl.SelectedItem != null))
                                    {
                                        //record the text value instead
                                        d.surfaceFieldValueChar = ddl.SelectedItem.Text;
                                    }
                                    else
                                        d.surfaceFieldValueChar = ddl.SelectedValue;
                                }
                                else
                                {
                                    // A non-numeric SelectedValue, such as an empty placeholder
                                    // item, stores 0 as the lookup id.
                                    var val = 0;
                                    int.TryParse(ddl.SelectedValue, out val);

                                    d.surfaceFieldLookupID = val;
                                }
                            }
                            break;
                        case pNums.FieldType.TEXTBOX_CHAR:
                            var txtChar = (TextBox)pnlBulkUpdate.FindControl("bulk_" + item.surfaceFieldName);

                            // The box text is stored as typed, including an empty string.
                            if (txtChar != null)
                                d.surfaceFieldValueChar = txtChar.Text;
                            break;
                    }

                    // The record is added even when no control was found, so each non-heading
                    // field in bulkFields yields exactly one record.
                    surfaceData.Add(d);
                }
            }

            return true;

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            // Passing false keeps the response alive, so this method goes on to return false. The
            // caller sees the failure and must not treat surfaceData as complete.
            Response.Redirect("/error", false);

            return false;
        }
    }


    /// <summary>
    /// Returns true when another item already holds the same value for this field. The first match
    /// also writes "&lt;display name&gt; is not unique." to lblResult and shows pnlResult. isNum
    /// selects the numeric column instead of the text column.
    /// </summary>
    private bool IsDuplicate(int surfaceItemId, oSurfaceField Field, string textToCheck, bool isNum = false)
    {
        ArrayList currentList = new ArrayList();

        // Criteria pair surfaceFieldId with the field's recId, and surfaceItemId with the current
        // item id behind the ~<> marker. For example, field 12 and item 40 give "12,~<>40".
        currentList = xData.GetTypedByCriteriaSpecific("recId",
                                typeof(oSurfaceFieldData),
                                "surfaceFieldId,surfaceItemId",
                                Field.recId + ",~<>" + surfaceItemId,
                                "",
                                "pal_");

        //only scan if there are any saved items...
        if (currentList.Count > 0)
        {
            // Scans the stored values of this field and stops at the first hit.
            foreach (oSurfaceFieldData val in currentList)
            {
                // Numbers are compared as text: a stored 7 matches "7" but not "007" or "7.0", so
                // textToCheck must be in the plain ToString form.
                if (isNum)
                {
                    //is numeric
                    if (val.surfaceFieldValueNum.ToString() == textToCheck)
                    {
                        lblResult.Text = Field.surfaceFieldDisplay + " is not unique.";
                        pnlResult.Visible = true;

                        return true;
                    }
                }
                else
                {
                    //is char
                    if (val.surfaceFieldValueChar.ToLower() == textToCheck.ToLower())
                    {
                        // Text matching lowercases both sides, so "Smith" and "SMITH" count as the
                        // same value.
                        lblResult.Text = Field.surfaceFieldDisplay + " is not unique.";
                        pnlResult.Visible = true;

                        return true;
                    }
                }
            }
        }

        // An empty result, or a scan with no match, returns false and leaves pnlResult as it was.
        return false;

    }

    /// <summary>
    /// Fills the placeholders of a named template from the arguments and app settings, then mails
    /// it. The recipient is the "admin" address from configuration; the email argument only fills
    /// the {Email} placeholder. Returns whatever SendAnEmail returns.
    /// </summary>
    private bool SendRegistrationEmail(string firstName, string surname, string email, string patientNumber, string contactNumber, string registrationDate)
    {
        string content = string.Empty;
        string subject = string.Empty;

        oEmail msg = new oEmail();

        // Templates are fetched by type id "5" and then picked by name; the template name also
        // becomes the subject.
        var results = xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateTypeId", "5", "", "pal_");

        foreach (var val in results)
        {
            oTemplate result = (oTemplate)val;

            // Only the first template whose lowercased name matches is used. If none matches,
            // content and subject stay empty and an empty mail is still sent.
            if (result.templateName.ToLower() == "patient registration notification")
            {
                content = result.templateContent;
                subject = result.templateName;

                break;
            }
        }

        //find the right codes to replace...
        content = content.Replace("{FirstName}", firstName);
        content = content.Replace("{Surname}", surname);
        content = content.Replace("{Email}", email);
        content = content.Replace("{PatientNumber}", patientNumber);
        content = content.Replace("{ContactNumber}", contactNumber);
        content = content.Replace("{RegistrationDate}", registrationDate);
        // Placeholders match case-sensitively, so {firstname} would stay in the text. A missing
        // WebAddy setting yields null, and Replace with a null value removes the placeholder.
        content = content.Replace("{WebAddress}", ConfigurationManager.AppSettings["WebAddy"]);

        handler.ReturnSetup(false);

        // All three addresses come from configuration, and a missing key gives null here.
        msg.fromAddress = ConfigurationManager.AppSettings["from"];
        msg.bccAddress = ConfigurationManager.AppSettings["bcc"];
        msg.toAddress = ConfigurationManager.AppSettings["admin"];

        msg.Subject = subject;
        msg.Body = content;

        return communication.SendAnEmail(msg);
    }

    /// <summary>
    /// Shows or hides a button by removing or adding the noShowSurfaceAdd class while keeping its
    /// other classes. The empty catch swallows any failure, such as a null button, and leaves the
    /// button as it was.
    /// </summary>
    private void ToggleHeadingButtonVisibility(bool show, LinkButton btn)
    {
        try
        {
            string _hide = "noShowSurfaceAdd";

            // Splitting on spaces and excluding "" drops the empty entries that double spaces
            // leave, and Except also removes duplicate class names. For example, "btn  btn
            // noShowSurfaceAdd" becomes "btn" when shown and "btn noShowSurfaceAdd" when hidden,
            // so repeated calls never stack the hide class.
            if (show)
                btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new[] { "", _hide }));
            else
                btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new[] { "", _hide }).Concat(new[] { _hide }));
        }
        catch { }
    }

    /// <summary>
    /// Only "pnlSurfaceForm" changes anything here: it hides the New button and shows the form. Any
    /// other name just refreshes upHeading and hides pnlResult.
    /// </summary>
    private void TogglePanels(string panelName)
    {
        if (panelName == "pnlSurfaceForm")
        {
            ToggleHeadingButtonVisibility(false, btnNew);
            pnlSurfaceForm.Visible = true;
        }

        // Refreshing the heading update panel sends the button class change to the page during a
        // partial postback.
        upHeading.Update();
        // Hiding pnlResult clears any uniqueness message left by IsDuplicate when the view
        // switches.
        this.pnlResult.Visible = false;
    }

    /// <summary>
    /// Switches every row of rptEdit between view and edit mode at once, covering the header texts,
    /// the row buttons and, for each grid field, its label, cell and input. Only CSS classes,
    /// attributes, Visible and list selections change; nothing is saved. Fields of type
    /// TEXTBOX_DATETIME get no input toggle here.
    /// </summary>
    private void ToggleGridEdit(bool editMode, Repeater rptEdit, int itemID, int surfaceId)
    {
        try
        {
            ArrayList surfaceFields = new ArrayList();

            // Field definitions are loaded once, ordered by sequence, and reused for every row.
            surfaceFields = xData.GetTypedByCriteriaSpecific("recId",
                                                             typeof(oSurfaceField),
                                                             "surfaceId",
                                                             surfaceId.ToString(),
                                                             "sequence",
                                                             "pal_");
            // Controls[0].Controls[0] reaches into the repeater's first child, which is the header
            // item when a header template is defined. If the repeater has no children, the index
            // throws and the catch below handles it.
            var thEdit = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            var thRemove = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thRemove");

            // Edit mode relabels the header columns as Save and Cancel; view mode restores Edit
            // and Delete.
            if (editMode)
            {
                if (thEdit != null)
                    thEdit.InnerText = "Save";
                if (thRemove != null)
                    thRemove.InnerText = "Cancel";
            }
            else
            {
                if (thEdit != null)
                    thEdit.InnerText = "Edit";
                if (thRemove != null)
                    thRemove.InnerText = "Delete";
            }

            foreach (RepeaterItem item in rptEdit.Items)
            {
                LinkButton btnEdit;
                LinkButton btnSave;
                LinkButton btnRemove;
                LinkButton btnCancel;
                LinkButton btnView;

                // Row buttons are found by fixed ids, and a missing one is skipped by the null
                // checks below.
                btnEdit = (LinkButton)item.FindControl("lnkEdit");
                btnSave = (LinkButton)item.FindControl("lnkSaveRow");
                btnRemove = (LinkButton)item.FindControl("lnkRemove");
                btnCancel = (LinkButton)item.FindControl("lnkCancel");
                btnView = (LinkButton)item.FindControl("lnkView");

                // Edit mode shows Save and Cancel and hides Edit, Delete and View; view mode does
                // the reverse, so only one button set shows per row.
                if (editMode)
                {
                    if (btnEdit != null) btnEdit.AddCssClass("noShow");
                    if (btnSave != null) btnSave.RemoveCssClass("noShow");
                    if (btnRemove != null) btnRemove.AddCssClass("noShow");
                    if (btnCancel != null) btnCancel.RemoveCssClass("noShow");
                    if (btnView != null) btnView.AddCssClass("noShow");
                }
                else
                {
                    if (btnEdit != null) btnEdit.RemoveCssClass("noShow");
                    if (btnSave != null) btnSave.AddCssClass("noShow");
                    if (btnRemove != null) btnRemove.RemoveCssClass("noShow");
                    if (btnCancel != null) btnCancel.AddCssClass("noShow");
                    if (btnView != null) btnView.RemoveCssClass("noShow");
                }

                // Every field definition is checked against every row, so the work grows with rows
                // times fields.
                foreach (oSurfaceField field in surfaceFields)
                {
                    // Only active grid fields whose type is outside the excluded list are handled.
                    // Because && binds tighter than ||, a field named ParentSurfaceItemId is
                    // handled whatever its isGrid, isActive or type.
                    if ((field.isGrid) && (field.isActive) &&
                       (field.surfaceFieldTypeId != (int)pNums.FieldType.HTML_HEADING) &&
                       (field.surfaceFieldTypeId != (int)pNums.FieldType.SURFACE_HEADING) &&
                       (field.surfaceFieldTypeId != (int)pNums.FieldType.CHECKBOX) &&
                       (field.surfaceFieldTypeId != (int)pNums.FieldType.SURFACE_ATTACHMENT) &&
                       (field.surfaceFieldTypeId != (int)pNums.FieldType.HTML_COLUMN) &&
                       (field.surfaceFieldTypeId != (int)pNums.FieldType.PERCENTAGE) &&
                       (field.surfaceFieldTypeId != (int)pNums.FieldType.IMAGE_BROWSER) &&
                       (field.surfaceFieldTypeId != (int)pNums.FieldType.CURRENCY) &&
                       (field.surfaceFieldTypeId != (int)pNums.FieldType.USER_LOOKUP) &&
                       (field.surfaceFieldTypeId != (int)pNums.FieldType.HTML_INPUT_IMAGE) &&
                       (field.surfaceFieldTypeId != (int)pNums.FieldType.HTML_TEXTBOX_MULTILINE) &&
                       (field.surfaceFieldTypeId != (int)pNums.FieldType.INPUT_TYPE_CHECKBOX) &&
                       (field.surfaceFieldTypeId != (int)pNums.FieldType.DROPDOWNLIST_CHECKBOX_LIST) &&
                       (field.surfaceFieldTypeId != (int)pNums.FieldType.RAD_CALENDAR_INPUT) &&
                       (field.surfaceFieldTypeId != (int)pNums.FieldType.TEXT_CURRENT_USER) &&
                       (field.surfaceFieldTypeId != (int)pNums.FieldType.TEXTBOX_INVISIBLE) &&
                       (field.surfaceFieldTypeId != (int)pNums.FieldType.SURFACE_SIGNOFF_PROPERTIES) ||
                       (field.surfaceFieldName == "ParentSurfaceItemId"))
                    {

                        // The display label id is "lbl" plus the field name. lblGridview is reused
                        // below by the list cases to preselect values.
                        Label lblGridview = (Label)item.FindControl("lbl" + field.surfaceFieldName);
                        pNums.FieldType _fieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId);

                        if (lblGridview != null)
                        {
                            // A currency label sits inside a wrapper div, so the whole div is
                            // shown or hidden. The class attribute is removed first and then set,
                            // which replaces any earlier classes.
                            if ((field.isCurrency) && (lblGridview.Parent.GetType() == typeof(HtmlGenericControl)))
                            {
                                HtmlGenericControl currencyDiv = (HtmlGenericControl)lblGridview.Parent;

                                // In edit mode an editable field's display is hidden so its input
                                // can show, while a read-only field keeps its display. View mode
                                // always shows it.
                                if (editMode)
                                {
                                    if (!field.isReadOnly)
                                    {
                                        currencyDiv.Attributes.Remove("class");
                                        currencyDiv.Attributes.Add("class", "input-group noShow");
                                    }
                                    else
                                    {
                                        currencyDiv.Attributes.Remove("class");
                                        currencyDiv.Attributes.Add("class", "input-group");
                                    }
                                }
                                else
                                {
                                    currencyDiv.Attributes.Remove("class");
                                    currencyDiv.Attributes.Add("class", "input-group");
                                }
                            }
                            else
                            {
                                if (editMode)
                                {
                                    if (!field.isReadOnly)
                                        lblGridview.AddCssClass("noShow");
                                    else
                                        lblGridview.RemoveCssClass("noShow");
                                }
                                else
                                {
                                    lblGridview.RemoveCssClass("noShow");
                                }
                            }
                        }

                        // The cell id is "td" plus the field name. In edit mode an editable cell
                        // gets the noPad class and an onfocus handler. Leaving edit mode removes
                        // only the class, so the onfocus attribute stays on the cell.
                        HtmlTableCell lblGridTD = (HtmlTableCell)item.FindControl("td" + field.surfaceFieldName);

                        if (lblGridTD != null)
                        {
                            if (editMode)
                            {
                                if (!field.isReadOnly)
                                {
                                    lblGridTD.Attributes.Add("class", "noPad");
                                    lblGridTD.Attributes.Add("onfocus", "setChildFocus(this)");
                                }
                                else
                                    lblGridTD.Attributes.Remove("class");
                            }
                            else
                                lblGridTD.Attributes.Remove("class");
                        }

                        // After this switch nothing else runs for the field, so continue and break
                        // both move on to the next field of the same row.
                        switch (_fieldType)
                        {
                            // Date-time fields get no input toggle; only their label and cell
                            // change above.
                            case pNums.FieldType.TEXTBOX_DATETIME:
                                continue;

                            case pNums.FieldType.TEXTBOX_INTEGER:
                                TextBox txtInt = (TextBox)item.FindControl(field.surfaceFieldName);

                                if (txtInt == null)
                                    continue;

                                // The input shows only in edit mode for an editable field, which
                                // is exactly when the label above is hidden. When both controls
                                // exist, just one of them is visible.
                                if (editMode)
                                {
                                    if (!field.isReadOnly)
                                    {
                                        txtInt.RemoveCssClass("noShow");
                                    }
                                    else
                                    {
                                        txtInt.AddCssClass("noShow");
                                    }
                                }
                                else
                                {
                                    txtInt.AddCssClass("noShow");
                                }
                                break;
                            case pNums.FieldType.TEXTBOX_CHAR:
                                TextBox txtChar = (TextBox)item.FindControl(field.surfaceFieldName);

                                if (txtChar == null)
                                    continue;

                                if (editMode)
                                {
                                    if (!field.isReadOnly)
                                    {
                                        txtChar.RemoveCssClass("noShow");
                                    }
                                    else
                                    {
                                        txtChar.AddCssClass("noShow");
                                    }
                                }
                                else
                                {
                                    txtChar.AddCssClass("noShow");
                                }
                                break;
                            case pNums.FieldType.TEXTBOX_DECIMAL:
                                TextBox txtDec = (TextBox)item.FindControl(field.surfaceFieldName);

                                if (txtDec == null)
                                    continue;

                                // A currency decimal sits in an input-group div, so the div is
                                // toggled rather than the box, and its class is replaced as a
                                // whole.
                                if ((field.isCurrency) && (txtDec.Parent.GetType() == typeof(HtmlGenericControl)))
                                {
                                    HtmlGenericControl currencyDiv = (HtmlGenericControl)txtDec.Parent;

                                    if (currencyDiv == null)
                                        continue;

                                    if (editMode)
                                    {
                                        if (!field.isReadOnly)
                                        {
                                            currencyDiv.Attributes.Remove("class");
                                            currencyDiv.Attributes.Add("class", "input-group");
                                        }
                                        else
                                        {
                                            currencyDiv.Attributes.Remove("class");
                                            currencyDiv.Attributes.Add("class", "input-group noShow");
                                        }
                                    }
                                    else
                                    {
                                        currencyDiv.Attributes.Remove("class");
                                        currencyDiv.Attributes.Add("class", "input-group noShow");
                                    }

                                }
                                else
                                {
                                    // Non-currency decimals follow the same rule as integer boxes.
                                    if (editMode)
                                    {
                                        if (!field.isReadOnly)
                                        {
                                            txtDec.RemoveCssClass("noShow");
                                        }
                                        else
                                        {
                                            txtDec.AddCssClass("noShow");
                                        }
                                    }
                                    else
                                    {
                                        txtDec.AddCssClass("noShow");
                                    }
                                }
                                break;

                            case pNums.FieldType.DROPDOWNLIST:
                                // The dropdown is wrapped in a div whose id is "div" plus the
                                // field name. Both controls must exist, or the field is skipped.
                                HtmlGenericControl ddDiv = (HtmlGenericControl)item.FindControl("div" + field.surfaceFieldName);
                                DropDownList ddl = (DropDownList)item.FindControl(field.surfaceFieldName);

                                if ((ddl == null) || (ddDiv == null))
                                    continue;

                                if (editMode)
                                {
                                    if (!field.isReadOnly)
                                    {
                                        // When lblGridview was found above, its text picks the
                                        // list item matched by its display text.
                                        if (lblGridview != null && ddl.Items.FindByText(lblGridview.Text) != null)
                                        {
                                            ddl.ClearSelection();
                                            ddl.Items.FindByText(lblGridview.Text).Selected = true;
                                        }
                                        // Removing the class shows the wrapper; noShow is set on
                                        // it again in view mode or for read-only fields.
                                        ddDiv.Attributes.Remove("class");
                                    }
                                    else
                                    {
                                        ddDiv.Attributes.Add("class", "noShow");
                                    }
                                }
                                else
                                {
                                    ddDiv.Attributes.Add("class", "noShow");
                                }
                                break;

                            case pNums.FieldType.LISTBOX:
                                ListBox listBox = (ListBox)item.FindControl(field.surfaceFieldName);

                                if (listBox == null)
                                    continue;

                                if (editMode)
                                {
                                    if (!field.isReadOnly)
                                    {
                                        // The label text is split on ';', and each trimmed entry
                                        // selects the items whose trimmed text matches; for
                                        // example, "Red; Blue" selects Red and Blue. The old
                                        // selection is cleared only when a label exists, so with
                                        // no label it stays. Entries with no matching item are
                                        // ignored.
                                        var entries = lblGridview != null ? lblGridview.Text : null;

                                        if (entries != null) listBox.ClearSelection();

                                        foreach (string entry in (entries == null ? new string[0] : entries.Split(';')))
                                        {
                                            foreach (ListItem li in listBox.Items)
                                                if (li.Text.Trim() == entry.Trim()) li.Selected = true;
                                        }

                                        // The ListBox is toggled through Visible rather than a CSS
                                        // class, so when hidden it is not rendered at all.
                                        listBox.Visible = true;
                                    }
                                    else
                                    {
                                        listBox.Visible = false;
                                    }
                                }
                                else
                                {
                                    listBox.Visible = false;
                                }
                                break;
                            case pNums.FieldType.TEXTBOX_DATE:
                                TextBox txtDate = (TextBox)item.FindControl(field.surfaceFieldName);

                                if (txtDate == null)
                                    continue;

                                // The date box's direct parent is used as its input-group wrapper,
                                // and its class is replaced with "input-group date", plus noShow
                                // when hidden.
                                HtmlGenericControl dtDiv = (HtmlGenericControl)txtDate.Parent;

                                if (dtDiv == null)
                                    continue;

                                if (editMode)
                                {
                                    if (!field.isReadOnly)
                                    {
                                        dtDiv.Attributes.Remove("class");
                                        dtDiv.Attributes.Add("class", "input-group date");
                                    }
                                    else
                                    {
                                        dtDiv.Attributes.Remove("class");
                                        dtDiv.Attributes.Add("class", "input-group date noShow");
                                    }
                                }
                                else
                                {
                                    dtDiv.Attributes.Remove("class");
                                    dtDiv.Attributes.Add("class", "input-group date noShow");
                                }
                                break;
                            case pNums.FieldType.CHECKBOX:
                                // A field with no control is skipped.
                                if (item.FindControl(field.surfaceFieldName) == null)
                                    continue;
                                // The branch is chosen by runtime type name, so a subclass of
                                // CheckBox or HtmlInputCheckBox matches neither branch and is left
                                // untouched.
                                if (item.FindControl(field.surfaceFieldName).GetType().Name == "CheckBox")
                                {
                                    CheckBox chkBox = (CheckBox)item.FindControl(field.surfaceFieldName);
                                    // The "lblchk" control is a second checkbox of the same type
                                    // that serves as the display value; both must exist.
                                    CheckBox chkBoxLabel = (CheckBox)item.FindControl("lblchk" + field.surfaceFieldName);

                                    if ((chkBox == null) || (chkBoxLabel == null))
                                        continue;

                                    // An editable checkbox in edit mode swaps its display checkbox
                                    // for the real one; in every other case the display checkbox
                                    // shows.
                                    if (editMode)
                                    {
                                        if (!field.isReadOnly)
                                        {
                                            chkBoxLabel.AddCssClass("noShow");
                                            chkBox.RemoveCssClass("noShow");
                                        }
                                        else
                                        {
                                            chkBoxLabel.RemoveCssClass("noShow");
                                            chkBox.AddCssClass("noShow");
                                        }
                                    }
                                    else
                                    {
                                        chkBoxLabel.RemoveCssClass("noShow");
                                        chkBox.AddCssClass("noShow");
                                    }
                                }
                                else if (item.FindControl(field.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                {
                                    HtmlInputCheckBox chkHTMLBox = (HtmlInputCheckBox)item.FindControl(field.surfaceFieldName);
                                    HtmlInputCheckBox chkHTMLBoxLabel = (HtmlInputCheckBox)item.FindControl("lblchk" + field.surfaceFieldName);

                                    if ((chkHTMLBox == null) || (chkHTMLBoxLabel == null))
                                        continue;

                                    if (editMode)
                                    {
                                        if (!field.isReadOnly)
                                        {
                                            // For HTML checkboxes the whole class attribute is set
                                            // or removed, so any other classes on these inputs are
                                            // dropped.
                                            chkHTMLBoxLabel.Attributes.Add("class", "noShow");
                                            chkHTMLBox.Attributes.Remove("class");
                                        }
                                        else
                                        {
                                            chkHTMLBox.Attributes.Add("class", "noShow");
                                            chkHTMLBoxLabel.Attributes.Remove("class");
                                        }
                                    }
                                    else
                                    {
                                        chkHTMLBox.Attributes.Add("class", "noShow");
                                        chkHTMLBoxLabel.Attributes.Remove("class");
                                    }
                                }
                                break;
                            case pNums.FieldType.PERCENTAGE:
                                // Percentage boxes follow the same rule as integer boxes.
                                TextBox txtPerc = (TextBox)item.FindControl(field.surfaceFieldName);

                                if (txtPerc == null)
                                    continue;

                                if (editMode)
                                {
                                    if (!field.isReadOnly)
                                    {
                                        txtPerc.RemoveCssClass("noShow");
                                    }
                                    else
                                    {
                                        txtPerc.AddCssClass("noShow");
                                    }
                                }
                                else
                                {
                                    txtPerc.AddCssClass("noShow");
                                }
                                break;
                            case pNums.FieldType.HTML_TEXTBOX_LABEL:
                                // The label is shown in both modes, and this type has no separate
                                // input to toggle.
                                if (lblGridview == null)
                                    continue;

                                lblGridview.RemoveCssClass("noShow"); //should always be 'edittable'
                                break;

                            case pNums.FieldType.TEXTBOX_READONLY:
                                // This type is handled as a DropDownList inside a "div" wrapper,
                                // with the same preselect-by-label-text logic as the DROPDOWNLIST
                                // case.
                                HtmlGenericControl roDiv = (HtmlGenericControl)item.FindControl("div" + field.surfaceFieldName);
                                DropDownList roddl = (DropDownList)item.FindControl(field.surfaceFieldName);

                                if ((roddl == null) || (roDiv == null))
                                    continue;

                                if (editMode)
                                {
                                    if (!field.isReadOnly)
                                    {
                                        if (lblGridview != null && roddl.Items.FindByText(lblGridview.Text) != null)
                                        {
                                            roddl.ClearSelection();
                                            roddl.Items.FindByText(lblGridview.Text).Selected = true;
                                        }
                                        roDiv.Attributes.Remove("class");
                                    }
                                    else
                                    {
                                        roDiv.Attributes.Add("class", "noShow");
                                    }
                                }
                                else
                                {
                                    roDiv.Attributes.Add("class", "noShow");
                                }
                                break;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception, such as a failed cast on a control of another type, is logged and the
            // user is sent to /error. Any toggling done before the failure stays applied.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Calls SetRowMode for the given repeater row only when that row's Edit button carries itemId
    /// as its CommandArgument; for any other row nothing changes.
    /// </summary>
    private void ToggleRowEdit(int itemId, oSurfaceItem item, bool editMode, RepeaterItem rptItem)
    {
        try
        {
            ArrayList allSurfaceFields = new ArrayList();

            // lnkEdit must exist and its CommandArgument must parse as an int; otherwise the
            // exception reaches the catch and redirects to /error. allSurfaceFields is passed by
            // ref as an empty list.
            if (int.Parse(((LinkButton)rptItem.FindControl("lnkEdit")).CommandArgument) == itemId)
                SetRowMode(rptItem, item, editMode, ref allSurfaceFields);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
