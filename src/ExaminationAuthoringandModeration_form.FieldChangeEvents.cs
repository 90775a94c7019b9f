/*
 * Handles the change events raised by dynamically built form controls: text boxes, drop-down
 * lists, checkboxes, checkbox-list items and radio button lists. Each handler identifies its field
 * by the sender's control ID and looks up field, action or lookup records through xData. It then
 * updates related controls: calculated target text boxes, "reason" text boxes with their "req"
 * validators, dependent picklists, and the visibility of form sections. Reason boxes are found as
 * "reason" plus the ID in the sender's parent, and validators as "req" plus the ID in
 * pnlSurfaceForm. Every handler except the text box one catches all exceptions, logs them through
 * exception.HandleException and redirects to the error page.
 */
using System;
using System.Reflection;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : ISurfaceBase
{
    #region Surface Control Events
    /// <summary>
    /// Finds the field records named after the sender, then every field whose actionSource is that
    /// record's recId. For each such dependent field it runs the dependent's action and writes the
    /// result into the dependent's text box, so one edit can refresh several calculated fields.
    /// </summary>
    protected void surfaceTextBox_TextChanged(object sender, EventArgs e)
    {
        TextBox tb = (TextBox)sender;
        int action;
        string target, actionId, calcResult, calcAction;

        // When no record matches the sender's ID, the loop body never runs and nothing changes.
        foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", tb.ID))
        {
            foreach (oSurfaceField fieldCalc in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "actionSource", field.recId.ToString()))
            {
                // The target is located with this.FindControl and cast to TextBox when the result
                // is written, so each dependent field name must resolve to a TextBox in the page's
                // naming container.
                target = fieldCalc.surfaceFieldName;
                // The action number is the recId of an oSurfaceAction record. The variable is
                // reused below to hold a computed age, after actionId has already been taken from
                // it.
                action = fieldCalc.action;
                actionId = action.ToString();
                // The result is reset for each dependent, so a failed parse or an unhandled action
                // clears the target text rather than leaving a stale value.
                calcResult = string.Empty;
                // If no action record matches, the target is cleared. An unrecognised action name
                // falls to default and leaves calcResult unchanged.
                foreach (oSurfaceAction a in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", actionId))
                {
                    calcAction = a.action;
                    switch (calcAction)
                    {
                        case "VAT":
                            {
                                // When the setup is not VAT registered, the result stays empty and
                                // the target is cleared.
                                oSetup config = handler.ReturnSetup();
                                if (config.vatRegistered)
                                {
                                    // Empty or non-numeric text leaves the result empty.
                                    decimal amount;
                                    if (decimal.TryParse(tb.Text, out amount))
                                        calcResult = utils.CalculateVAT(config.vatRate, amount, false).ToString("N2");
                                }
                                break;
                            }
                        case "Age":
                            {
                                // Date fields are parsed with DateTime.TryParse using the current
                                // culture. Unparseable text leaves the result empty.
                                if (field.surfaceFieldTypeId == (int)pNums.FieldType.Date)
                                {
                                    DateTime dob;
                                    if (DateTime.TryParse(tb.Text, out dob))
                                    {
                                        action = utils.CalculateAge(dob);
                                        calcResult = action.ToString();
                                    }
                                }
                                else
                                {
                                    // Fields of any other type pass the raw text with a null date,
                                    // leaving the interpretation to utils.CalculateAge.
                                    action = utils.CalculateAge(null, tb.Text);
                                    calcResult = action.ToString();
                                }
                                break;
                            }
                        case "Gender":
                            {
                                // The gender is derived from the raw text through
                                // utils.formatGenderFromID.
                                calcResult = utils.formatGenderFromID(tb.Text).ToString();
                                break;
                            }
                        default:
                            break;
                    }
                }
                ((TextBox)this.FindControl(target)).Text = calcResult;
            }
        }
    }

    /// <summary>
    /// Handles reason-box enabling, cascading level and subject lists, visibility toggles and
    /// dynamic lookups for a drop-down selection. Any exception, including a null SelectedItem or a
    /// non-numeric value, ends in the error redirect.
    /// </summary>
    protected void surfaceDropDownList_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            if (sender is DropDownList)
            {
                DropDownList dd = (DropDownList)sender;

                string surfaceFieldName = dd.ID;
                string surfaceFieldCaption = dd.SelectedItem.Text.ToString();

                // dropdown has a corresponding textbox
                if (dd.Parent.FindControl("reason" + surfaceFieldName) != null)
                {
                    TextBox reasonTextBox = (TextBox)dd.Parent.FindControl("reason" + surfaceFieldName);
                    // The cast of a missing validator yields null, which is checked before each
                    // use.
                    RequiredFieldValidator req = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + surfaceFieldName);

                    string selectedValue = dd.SelectedItem.Value;
                    // A value of "0" is treated as no selection. It disables and clears the reason
                    // box without querying lookups.
                    if ((reasonTextBox != null) && (selectedValue == "0"))
                    {
                        reasonTextBox.Enabled = false;
                        reasonTextBox.Text = "";
                    }
                    else
                    {
                        // check for the wantsReason flag
                        foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", selectedValue))
                        {
                            // Each lookup record for the selected value decides the state. The box
                            // is enabled and required only when wantsReason is set.
                            if (lookup.wantsReason)
                            {
                                reasonTextBox.Enabled = true;
                                if (req != null)
                                {
                                    req.ControlToValidate = reasonTextBox.ID;
                                    req.Enabled = true;
                                }
                                reasonTextBox.Focus();
                            }
                            else
                            {
                                reasonTextBox.Enabled = false;
                                reasonTextBox.Text = "";
                                if (req != null)
                                    req.Enabled = false;
                            }
                        }
                    }
                }

                // Picking a level repopulates the subject list, and picking a subject repopulates
                // the subject code. int.Parse throws on non-numeric values, which the catch turns
                // into the error redirect.
                switch (surfaceFieldName)
                {
                    case "SubjectOverview_SubjectInformation_Level":
                        if (dd.SelectedValue != null && dd.SelectedValue != "")
                        {
                            int selectedLevelValue = int.Parse(dd.SelectedValue);
                            this.PopulateSubjectsFromLevel(selectedLevelValue);
                        }
                        break;

                    case "SubjectOverview_SubjectInformation_SubjectName":
                        if (dd.SelectedValue != null && dd.SelectedValue != "")
                        {
                            int selectedSubjectValue = int.Parse(dd.SelectedValue);
                            this.PopulateSubjectsCodeFromSubject(selectedSubjectValue);
                        }
                        break;

                    default:
                        break;
                }

                // Visibility toggles run for every selection, including "0".
                this.SetToggleViewActionVisibilityPicklist(dd);


                // do dynamic picklist drops here.
                if (dd.SelectedItem.Value != "0" && surfaceFieldCaption != "")
                {
                    // Dynamic drops only run when a real item with a non-empty caption is
                    // selected.
                    foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", dd.ID))
                    {
                        // The criteria string lines up with the comma-joined column names. For a
                        // field recId of 42 it ends in ",19,42", selecting field-type dependents
                        // with action 19 sourced from this field.
                        foreach (oSurfaceField dropField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "actionType,action,actionSource", ((int)pNums.ActionType.Field) + ",19," + field.recId))
                        {
                            List<oDynamicParam> lookupParams = new List<oDynamicParam>();
                            oDynamicParam param = new oDynamicParam();

                            param.paramDisplayName = "surfaceFieldId";
                            param.paramObject = dropField.recId;
                            lookupParams.Add(param);

                            param = new oDynamicParam();
                            param.paramDisplayName = "surfaceItemId";
                            param.paramObject = 0;
                            lookupParams.Add(param);

                            param = new oDynamicParam();
                            param.paramDisplayName = "unsavedItemValueToMatch";
                            param.paramObject = surfaceFieldCaption;
                            lookupParams.Add(param);

                            // The procedure receives the dependent field id, an item id of 0 and
                            // the selected caption. The first column of the first row becomes the
                            // dependent text box value, and a null or empty table leaves it
                            // unchanged.
                            DataTable dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", lookupParams);
                            if (dt != null)
                            {
                                if (dt.Rows.Count > 0)
                                {
                                    string value = dt.Rows[0][0].ToString();
                                    TextBox tb = (TextBox)pnlSurfaceForm.FindControl(dropField.surfaceFieldName);
                                    if (tb != null)
                                        tb.Text = value;
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Passing false to Response.Redirect stops it from ending the response, so no
            // ThreadAbortException is raised inside the catch.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Only the injury-on-duty checkbox has an effect: its checked state directly sets the employer
    /// details section's visibility. Other checkbox IDs do nothing.
    /// </summary>
    protected void surfaceCheckbox_OnCheckedChanged(object sender, EventArgs e)
    {
        try
        {
            CheckBox cb = (CheckBox)sender;
            string surfaceFieldName = cb.ID;

            /* SHOWS EMPLOYER GROUP*/
            if (surfaceFieldName == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryonDuty")
            {
                Control ctr = pnlSurfaceForm.FindControl("divvPatientInformation_EmployerDetailsInjuryonDuty");
                if (ctr != null)
                    ctr.Visible = cb.Checked;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true); Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// The sender is the individual checkbox of a list item, and its companion text box is found as
    /// its ID plus "Text" in the same parent.
    /// </summary>
    protected void surfaceCheckboxList_OnCheckedChanged(object sender, EventArgs e)
    {
        try
        {
            if (sender is CheckBox)
            {
                CheckBox cb = (CheckBox)sender;
                TextBox tb = (TextBox)cb.Parent.FindControl(cb.ID + "Text");
                if (tb != null)
                {
                    tb.Enabled = cb.Checked;
                    // Unchecking disables the companion box and clears its text, so no stale entry
                    // is posted with an unchecked item.
                    if (!tb.Enabled) tb.Text = "";
                }
                // Visibility toggles run even when the item has no companion text box.
                this.SetToggleViewActionVisibilityCheckboxList(cb);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Unlike the dropdown handler, there is no "0" shortcut. A lookup with no matching reason box
    /// leaves the reason handling out.
    /// </summary>
    protected void surfaceRadioButtonList_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // There is no type check on the sender, so any other control type throws and ends in
            // the error redirect. So does a null SelectedItem below.
            RadioButtonList rbl = (RadioButtonList)sender;
            string surfaceFieldName = rbl.ID;
            string surfaceFieldCaption = rbl.SelectedItem.Text.ToString();

            TextBox reasonTextBox = (TextBox)rbl.Parent.FindControl("reason" + surfaceFieldName);
            RequiredFieldValidator req = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + surfaceFieldName);

            string selectedValue = rbl.SelectedItem.Value;
            // The reason handling and the injury-on-duty block run once per lookup record. When no
            // record matches the selected value, both are skipped.
            foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", selectedValue))
            {
                if (reasonTextBox != null && lookup.wantsReason)
                {
                    reasonTextBox.Enabled = true;
                    if (req != null)
                    {
                        req.ControlToValidate = reasonTextBox.ID;
                        req.Enabled = true;
                    }
                    reasonTextBox.Focus();
                }
                else if (reasonTextBox != null)
                {
                    reasonTextBox.Text = "";
                    reasonTextBox.Enabled = false;
                    if (req != null) req.Enabled = false;
                }

                // The comparison lowercases the ID, so it matches regardless of the casing used in
                // the control ID.
                if (surfaceFieldName.ToLower() == "patientinformation_personresponsibleforaccountpaymentmainmemberofmedicalaid_injuryonduty")
                {
                    Control PnlCollapsableControl = pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty");
                    // "Yes" shows the employer details section, and any other caption hides it.
                    if (PnlCollapsableControl != null) PnlCollapsableControl.Visible = (surfaceFieldCaption == "Yes" ? true : false);

                    // Calling Update on the section's UpdatePanel makes the visibility change
                    // render during a partial postback.
                    UpdatePanel up = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty");
                    if (up != null) up.Update();
                    DropDownList ddlMedicalAid;
                    if (surfaceFieldCaption == "Yes")
                    {
                        // The preselection is skipped when the "Workmans Compensation Accident"
                        // item is absent.
                        ddlMedicalAid = (DropDownList)pnlSurfaceForm.FindControl("PatientInformation_MedicalAidIfapplicable_MedicalAidSchemeName");
                        if (ddlMedicalAid != null && ddlMedicalAid.Items.FindByText("Workmans Compensation Accident") != null)
                            ddlMedicalAid.SelectedValue = (ddlMedicalAid.Items.FindByText("Workmans Compensation Accident").Value);
                    }

                    PnlCollapsableControl = pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable");
                    // The medical aid section is shown only for "No". This means a caption that is
                    // neither "Yes" nor "No" hides both sections.
                    if (PnlCollapsableControl != null) PnlCollapsableControl.Visible = (surfaceFieldCaption == "No" ? true : false);

                    up = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable");
                    if (up != null) up.Update();
                }
            }
            // Visibility toggles run after the lookup loop, even when no lookup record was found.
            this.SetToggleViewActionVisibilityRadioButtonList(rbl);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion
}
