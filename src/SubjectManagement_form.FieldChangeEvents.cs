using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_library;
using framework_business;
using System.Web.Security;
using System.Web.Services;
using System.Web.Mail;
using Telerik.Web.UI;

public partial class controls_surface_custom_SubjectManagement_form : ISurfaceBase
{

    protected void surfaceDropDownList_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            if (sender is DropDownList)
            {
                DropDownList surfaceDDLField = (DropDownList)sender;
                string surfaceDDLFieldName = surfaceDDLField.ID;
                string selectedText = surfaceDDLField.SelectedItem.Text.ToString();

                if (handler.ReturnSetup(false).code == "STUD-1" && (SurfaceApp.name == "DeviceManagement" || SurfaceApp.name.StartsWith("Mentorship")) && surfaceDDLFieldName.EndsWith("Email"))
                {
                    // A value that does not parse as an integer also leaves 0, so it is treated
                    // the same as the "New Requestor" option and clears the fields.
                    int selectedValue = 0;
                    int.TryParse(surfaceDDLField.SelectedItem.Value, out selectedValue);

                    //then the user has selected the "New Requestor" option from the dropdown
                    //clear all the student fields
                    if (selectedValue == 0)
                    {
                        // The search goes two levels up from the dropdown. An "ItemId" textbox is
                        // matched at the outer level, and "Profiles" textboxes are matched one
                        // level further down. Controls nested any deeper are not reached.
                        foreach (System.Web.UI.Control riOuter in surfaceDDLField.Parent.Parent.Controls)
                        {
                            if (riOuter is TextBox && riOuter.ID.EndsWith("ItemId"))((TextBox)riOuter).Text = "";
                            else
                                foreach (System.Web.UI.Control riInner in riOuter.Controls)
                                    if (riInner is TextBox && riInner.ID.Contains("Profiles")) ((TextBox)riInner).Text = "";
                        }
                    }

                    else
                    {
                        //then the user has selected an existing requestor

                        //get the surface object

                        foreach (oSurface os in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", "Profiles", "", "pal_", false))
                        {
                            System.Data.DataTable students = xData.GetSurfaceItemData(os.recId, selectedValue, false);

                            // If there is no data for the selected requestor, the fields are left
                            // as they were and are not cleared.
                            if (students != null && students.Rows.Count > 0)
                            {
                                foreach (System.Web.UI.Control riOuter in surfaceDDLField.Parent.Parent.Controls)
                                {
                                    if (riOuter is TextBox && riOuter.ID.EndsWith("ItemId"))
                                    {
                                        var itemIdField = (TextBox)riOuter;
                                        // Only the first returned row is used. If the lookup
                                        // returns several rows for the selected value, the others
                                        // are ignored.
                                        if (students.Rows[0]["itemID"] != null) itemIdField.Text = students.Rows[0]["itemID"].ToString();
                                    }

                                    else //set the values in the profile detail fields
                                        foreach (System.Web.UI.Control riInner in riOuter.Controls)
                                        {
                                            if (riInner is TextBox && riInner.ID.Contains("Profiles"))
                                            {
                                                TextBox profilesFieldTextBox = (TextBox)riInner;

                                                // A textbox whose ID ends in "ItemId" takes the
                                                // row's itemID directly and is never matched against
                                                // columns by suffix.
                                                if (profilesFieldTextBox.ID.EndsWith("ItemId") && students.Rows[0]["itemID"] != null) profilesFieldTextBox.Text = students.Rows[0]["itemID"].ToString();
                                                else
                                                {
                                                    //need to find the columns (profile fields) in the table that match the suffix
                                                    //so for example:
                                                    //the profiles fields
                                                    //   info_Person_FirstName_FirstName                   <-- this textbox needs the value of the column that ends in FirstName
                                                    //   info_Person_Surname_Surname                       <-- this textbox needs the value of the column that ends in Surname etc....

                                                    string columnSuffix = "_" + profilesFieldTextBox.ID.Substring(profilesFieldTextBox.ID.LastIndexOf("_") + 1).Replace("Profiles", "");

                                                    // If no column ends in the suffix, the textbox keeps
                                                    // whatever value it had before.
                                                    foreach (System.Data.DataColumn dc in students.Columns)
                                                        if (dc.ColumnName.EndsWith(columnSuffix)) profilesFieldTextBox.Text = students.Rows[0][dc].ToString();
                                                }
                                            }
                                        }
                                }
                            }
                        }
                    }
                }
                else if (handler.ReturnSetup(false).code == "STUD-1" && SurfaceApp.name == "Profiles" && surfaceDDLFieldName.EndsWith("_School"))
                {
                    //then the school dropdown is selected, look up the school dean by referencing the school setup surface and set the textbox value
                    int selectedValue = 0;
                    int.TryParse(surfaceDDLField.SelectedItem.Value, out selectedValue);

                    oUser _user = new oUser();
                    // With no user in the session, a new oUser is used, so its recId is passed to
                    // the school query.
                    if (utils.verifySession("user"))
                        _user = (oUser)Session["user"];

                    // The dean stays empty when the selection is 0 or no match is found. The dean
                    // textbox below is then cleared rather than left unchanged.
                    string schoolDean = "";

                    if (selectedValue > 0)
                    {
                        string schoolName = surfaceDDLField.SelectedItem.Text;
                        //get the school setup surface
                        foreach (oSurface os in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "surface", "School Setup", "", "pal_", false))
                        {
                            //then we can execute the table select command
                            System.Data.DataTable schools = xData.GetSurfaceQueryDataPaged(os.recId, 0, 100, "", "", _user.recId, 0, "", false, false);

                            //then find the school name column and the dean column
                            System.Data.DataColumn schoolNameColumn = null;
                            System.Data.DataColumn deanColumn = null;

                            // Columns are matched by suffix, and a later column with the same
                            // suffix replaces an earlier one. A column ending in "School" is never
                            // also checked for "Dean".
                            foreach (System.Data.DataColumn dc in schools.Columns)
                            {
                                if (dc.ColumnName.EndsWith("School")) schoolNameColumn = dc;
                                else if (dc.ColumnName.EndsWith("Dean")) deanColumn = dc;
                            }

                            if (schoolNameColumn != null && deanColumn != null)
                            {
                                //find the school match in the table and set the dean text
                                foreach (System.Data.DataRow dr in schools.Rows)
                                {
                                    // The match is exact and case-sensitive on the visible text.
                                    // If the name appears in several rows, the last matching row
                                    // sets the dean.
                                    if (dr[schoolNameColumn].ToString() == schoolName) schoolDean = dr[deanColumn].ToString();
                                }
                            }
                        }
                    }

                    // The search starts three levels up, one more than the requestor branch,
                    // because the dean field sits in a separate sub-form whose ID ends in
                    // "_ProfilesDean".
                    foreach (System.Web.UI.Control riOuter in surfaceDDLField.Parent.Parent.Parent.Controls)
                    {
                        //find the sub surface form with the name */ProfilesDean
                        if (riOuter.ID != null && riOuter.ID.EndsWith("_ProfilesDean"))
                        {
                            //find the text box ending in Profiles_dean and set the value 
                            foreach (System.Web.UI.Control riInner in riOuter.Controls)
                                foreach (System.Web.UI.Control riTextbox in riInner.Controls)
                                    if (riTextbox is TextBox && riTextbox.ID.Contains("Profiles") && riTextbox.ID.Contains("Dean")) ((TextBox)riTextbox).Text = schoolDean;
                        }
                    }
                }

                //set any reason textbox controls enabled or disabled based upon the value of the picklist selected
                //only support the scenario where their are yes / no drop down lists

                else if (surfaceDDLField.Parent.FindControl("reason" + surfaceDDLFieldName) != null)
                {

                    TextBox reasonTextbox = (TextBox)surfaceDDLField.Parent.FindControl("reason" + surfaceDDLFieldName);
                    RequiredFieldValidator reasonTextbox_RequiredFieldValidator = ((RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + surfaceDDLFieldName));
                    string selectedValue = surfaceDDLField.SelectedItem.Value;

                    // A value of "0" always disables and clears the reason box without a lookup.
                    // Any other value is looked up as an oSurfaceLookup recId, and that record's
                    // wantsReason flag decides the state.
                    if (reasonTextbox != null && selectedValue == "0")
                    {
                        reasonTextbox.Enabled = false;
                        reasonTextbox.Text = "";
                    }
                    else
                    {
                        // If no lookup record matches the selected value, the reason box keeps its
                        // current state.
                        foreach (oSurfaceLookup welmedexLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", selectedValue, "", "pal_", false))
                        {
                            if (welmedexLookup.wantsReason)
                            {
                                reasonTextbox.Enabled = true;
                                // The validator is pointed at the reason box and enabled, and
                                // disabled again on the other path.
                                if (reasonTextbox_RequiredFieldValidator != null)
                                {
                                    reasonTextbox_RequiredFieldValidator.ControlToValidate = reasonTextbox.ID;
                                    reasonTextbox_RequiredFieldValidator.Enabled = true;
                                }
                                reasonTextbox.Focus();

                            }
                            else
                            {
                                reasonTextbox.Enabled = false;
                                reasonTextbox.Text = "";
                                if (reasonTextbox_RequiredFieldValidator != null) reasonTextbox_RequiredFieldValidator.Enabled = false;
                            }
                        }

                    }
                }

                // This check runs after the branches above whatever the outcome, and it needs an
                // exact ID match.
                if (surfaceDDLFieldName == "PatientType_PatientType_PatientType")
                {
                    SetPatientType(surfaceDDLFieldName);
                }

                //update the toggle view actions
                //container panels

                SetToggleViewActionVisibilityPicklist(surfaceDDLField);

                // Auto-population is skipped for the 0 option or an empty text. The text, not the
                // value, is what gets matched in the lookup procedure.
                if (surfaceDDLField.SelectedItem.Value != "0" && selectedText != "")
                {
                    //if the value in this picklist is NOT 0 se need to check whether there are any actions that want to autpopulate textbox fields with values based upon the selected value of the text of a list picklist
                    //1. get the surface field record
                    //2. get any field records for this surface field record with a field actionType =1 (Lookup) and field action =19 (Lookup field (textbox) on this surface - select where Prompt = <selected> add select Action Value = <newvalue> where recid = <actionSource>)
                    //3. get the field action source textbox and set its value with the value of the lookup

                    foreach (oSurfaceField welmedex in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", surfaceDDLField.ID, "", "pal_", false))
                    {
                        // The lookup fields found are those whose actionSource is this dropdown's
                        // field record, with the Lookup action type and action 19.
                        foreach (oSurfaceField sfLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "actionType,action,actionSource", (int)pNums.ActionType.Lookup + ",19," + welmedex.recId, "", "pal_", false))
                        {
                            List<oDynamicParam> paramsList = new List<oDynamicParam>();

                            oDynamicParam param1 = new oDynamicParam();
                            param1.paramDisplayName = "surfaceFieldId";
                            param1.paramObject = sfLookup.recId;
                            paramsList.Add(param1);

                            oDynamicParam param2 = new oDynamicParam();
                            param2.paramDisplayName = "surfaceItemId";
                            // An item ID of 0 makes the procedure match against the unsaved
                            // selected text instead of a stored item.
                            param2.paramObject = 0;
                            paramsList.Add(param2);

                            oDynamicParam param3 = new oDynamicParam();
                            param3.paramDisplayName = "unsavedItemValueToMatch";
                            param3.paramObject = selectedText;
                            paramsList.Add(param3);

                            System.Data.DataTable sfData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", paramsList, "pal_", false);
                            if (sfData != null && sfData.Rows.Count > 0)
                            {
                                // Only the first column of the first row is used as the textbox
                                // value.
                                string sfTextboxValue = sfData.Rows[0][0].ToString();
                                //find the textbox in surface form controls and set the value

                                TextBox sfTextbox = (TextBox)pnlSurfaceForm.FindControl(sfLookup.surfaceFieldName);

                                if (sfTextbox != null) sfTextbox.Text = sfTextboxValue;
                            }

                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // false lets the current response finish instead of ending the thread. Any error
            // anywhere in the handler sends the user to the error page after it is logged.
            Response.Redirect("/error", false);
        }
    }

    protected void surfaceCheckbox_OnCheckedChanged(object sender, EventArgs e)
    {
        try
        {
            CheckBox surfaceCheckbox = (System.Web.UI.WebControls.CheckBox)sender;

            //injury on duty

            if (surfaceCheckbox.ID == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryonDuty")
            {
                // This handler uses the "divv" prefixed container, while the radio button handler
                // uses "divf". Each one only toggles the container whose ID it names.
                if (pnlSurfaceForm.FindControl("divvPatientInformation_EmployerDetailsInjuryonDuty") != null)
                    pnlSurfaceForm.FindControl("divvPatientInformation_EmployerDetailsInjuryonDuty").Visible = surfaceCheckbox.Checked;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void surfaceCheckboxList_OnCheckedChanged(object sender, EventArgs e)
    {
        try
        {
            // A sender that is not a CheckBox is ignored, including the toggle update.
            if (sender is CheckBox)
            {
                CheckBox surfaceCheckBoxListOption = (System.Web.UI.WebControls.CheckBox)sender;

                //profile information - email etc captured in profile surface if student
                //need to enable or disable the textbox depening upon whether the relevent checkbox is checked or not

                TextBox otherTextbox = (TextBox)surfaceCheckBoxListOption.Parent.FindControl(surfaceCheckBoxListOption.ID + "Text");
                if (otherTextbox != null)
                {
                    otherTextbox.Enabled = surfaceCheckBoxListOption.Checked;
                    if (!otherTextbox.Enabled) otherTextbox.Text = "";
                }

                //update the toggle view actions

                SetToggleViewActionVisibilityCheckboxList(surfaceCheckBoxListOption);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }



    protected void surfaceRadioButtonList_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            RadioButtonList surfaceRBLField = (RadioButtonList)sender;
            string surfaceRBLFieldName = surfaceRBLField.ID;
            string selectedText = surfaceRBLField.SelectedItem.Text.ToString();
            //set any reason textbox controls enabled or disabled based upon the value of the picklist selected

            TextBox reasonTextbox = (TextBox)surfaceRBLField.Parent.FindControl("reason" + surfaceRBLFieldName);
            // Unlike the dropdown handler, there is no "0" short-circuit. Every selected value is
            // looked up, and the validator is switched on or off together with the box.
            RequiredFieldValidator reasonTextbox_RequiredFieldValidator = ((RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + surfaceRBLFieldName));

            string selectedValue = surfaceRBLField.SelectedItem.Value;

            foreach (oSurfaceLookup welmedexLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", selectedValue, "", "pal_", false))
            {
                if (reasonTextbox != null && welmedexLookup.wantsReason)
                {
                    reasonTextbox.Enabled = true;
                    if (reasonTextbox_RequiredFieldValidator != null)
                    {
                        reasonTextbox_RequiredFieldValidator.ControlToValidate = reasonTextbox.ID;
                        reasonTextbox_RequiredFieldValidator.Enabled = true;
                    }

                    reasonTextbox.Focus();

                }
                else if (reasonTextbox != null)
                {
                    reasonTextbox.Text = "";
                    reasonTextbox.Enabled = false;
                    if (reasonTextbox_RequiredFieldValidator != null) reasonTextbox_RequiredFieldValidator.Enabled = false;
                }

                //medical aid - injury on duty
                if (surfaceRBLFieldName.ToLower() == "patientinformation_personresponsibleforaccountpaymentmainmemberofmedicalaid_injuryonduty")
                {
                    if (pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty") != null)
                        pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty").Visible = (selectedText == "Yes");

                    // The panels are refreshed explicitly so that the visibility changes reach the
                    // page in a partial postback.
                    if (pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty") != null)
                        ((UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty")).Update();

                    // "Yes" picks the scheme by its display text; this is skipped when that item
                    // is missing.
                    if (selectedText == "Yes")
                    {
                        DropDownList ddlMedicalAidScheme = (DropDownList)pnlSurfaceForm.FindControl("PatientInformation_MedicalAidIfapplicable_MedicalAidSchemeName");
                        if (ddlMedicalAidScheme != null && ddlMedicalAidScheme.Items.FindByText("Workmans Compensation Accident") != null)
                            ddlMedicalAidScheme.SelectedValue = ddlMedicalAidScheme.Items.FindByText("Workmans Compensation Accident").Value;
                    }

                    // The employer details section and the medical aid section are shown in
                    // opposite cases: "Yes" shows employer details, "No" shows medical aid. Any
                    // other text hides both.
                    if (pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable") != null)
                        pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable").Visible = (selectedText == "No");

                    if (pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable") != null)
                        ((UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable")).Update();
                }
            }

            //update the toggle view actions

            SetToggleViewActionVisibilityRadioButtonList(surfaceRBLField);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
