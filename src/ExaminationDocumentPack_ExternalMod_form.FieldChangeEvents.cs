/*
 * Handles postbacks from the controls of a dynamically built surface form: drop-down lists, single
 * check boxes, check box list items, radio button lists, buttons and image edit links. Selection
 * handlers fill related text boxes from Profiles or School Setup surface data. They also enable or
 * disable reason text boxes and their required-field validators according to the selected lookup's
 * wantsReason flag, and write values returned by a stored procedure into dependent text boxes.
 * Button clicks either stream a generated PDF report or call PerformSave with the tab and section
 * to return to. The four selection handlers catch exceptions, log them through HandleException and
 * redirect to /error without ending the response.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Reflection;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Net.Mail;
using System.Data;
using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : framework_business.ISurfaceBase
{

    #region Page_Load
    /// <summary>
    /// Runs at most one of three mutually exclusive branches: the STUD-1 profile fill, the STUD-1
    /// dean fill, or the reason-box toggle. It then always runs the patient type check, the
    /// visibility toggle and the dependent value lookup. Because the STUD-1 branches are tested
    /// first, an Email or School field that matches them never gets reason-box handling, even if a
    /// reason control exists.
    /// </summary>
    protected void surfaceDropDownList_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Senders that are not a DropDownList are ignored and nothing below runs.
            if (sender is DropDownList)
            {
                DropDownList surfaceField = (DropDownList)sender;
                String surfaceFieldName = surfaceField.ID;
                // If no item is selected, SelectedItem is null and the resulting exception is
                // handled by the catch block, which redirects to the error page.
                String selectedText = surfaceField.SelectedItem.Text;

                // All three conditions must hold: setup code STUD-1, a DeviceManagement or
                // Mentorship-prefixed surface app, and a control ID ending in "Email".
                // ReturnSetup(false) is called again for the next branch rather than being reused.
                if (handler.ReturnSetup(false).code == "STUD-1"
                    && (this.SurfaceApp.name == "DeviceManagement" || this.SurfaceApp.name.StartsWith("Mentorship"))
                    && surfaceFieldName.EndsWith("Email"))
                {
                    int profilesItemId = 0;
                    // TryParse leaves profilesItemId at 0 when the value is not numeric, so a
                    // placeholder entry and an unparsable value both take the clearing path below.
                    int.TryParse(surfaceField.SelectedItem.Value, out profilesItemId);

                    // The clearing walk goes to the grandparent and checks only two levels down.
                    // Direct TextBox children whose ID ends in "ItemId" are emptied, and TextBox
                    // grandchildren whose ID contains "Profiles" are emptied.
                    if (profilesItemId == 0)
                    {
                        foreach (Control child in surfaceField.Parent.Parent.Controls)
                        {
                            if (child is TextBox && child.ID.EndsWith("ItemId"))
                                ((TextBox)child).Text = "";
                            else
                                foreach (Control child1 in child.Controls)
                                {
                                    if (child1 is TextBox && child1.ID.Contains("Profiles"))
                                        ((TextBox)child1).Text = "";

                                }
                        }
                    }
                    else
                        foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", "Profiles", "", "pal_"))
                        {
                            // Runs once for each surface named "Profiles". A surface with no item
                            // for the selected ID yields null or no rows and is skipped. If
                            // several surfaces return data, the last one processed sets the boxes.
                            DataTable profileData = xData.GetSurfaceItemData(surface.recId, profilesItemId);
                            if (profileData != null && profileData.Rows.Count > 0)
                                foreach (Control child in surfaceField.Parent.Parent.Controls)
                                {
                                    // A direct TextBox child ending in "ItemId" takes the profile
                                    // row's itemID. Other children are searched one level deeper.
                                    if (child is TextBox && child.ID.EndsWith("ItemId"))
                                    {
                                        TextBox textBox = (TextBox)child;
                                        if (profileData.Rows[0]["itemID"] != null) textBox.Text = profileData.Rows[0]["itemID"].ToString();
                                    }
                                    else
                                        foreach (Control child1 in child.Controls)
                                        {
                                            if (child1 is TextBox && child1.ID.Contains("Profiles"))
                                            {
                                                TextBox textBox = (TextBox)child1;
                                                // Nested Profiles boxes ending in "ItemId" also take
                                                // itemID. Every other Profiles box is filled from a
                                                // column matched by a suffix of its own ID.
                                                if (textBox.ID.EndsWith("ItemId") && profileData.Rows[0]["itemID"] != null)
                                                    textBox.Text = profileData.Rows[0]["itemID"].ToString();
                                                else
                                                {
                                                    // Takes the text after the last underscore and
                                                    // removes "Profiles". For example, ID
                                                    // "Student_Contact_ProfilesCell" gives
                                                    // "ProfilesCell", then "Cell", then the suffix
                                                    // "_Cell". With no underscore, LastIndexOf returns
                                                    // -1, so the whole ID is used.
                                                    String columnSuffix = "_" + textBox.ID.Substring(textBox.ID.LastIndexOf("_") + 1).Replace("Profiles", "");
                                                    // Every column whose name ends with the suffix is
                                                    // copied in turn, so when several columns match, the
                                                    // last one in column order wins. When none match,
                                                    // the box keeps its text.
                                                    foreach (DataColumn column in profileData.Columns)
                                                        if (column.ColumnName.EndsWith(columnSuffix)) textBox.Text = profileData.Rows[0][column].ToString();
                                                }
                                            }
                                        }
                                }
                        }
                }
                else if (handler.ReturnSetup(false).code == "STUD-1" && this.SurfaceApp.name == "Profiles" && surfaceFieldName.EndsWith("_School"))
                {
                    // Dean branch: on the Profiles surface app, a control ID ending in "_School"
                    // looks up the dean for the chosen school. A non-numeric value leaves schoolId
                    // at 0.
                    int schoolId = 0;
                    int.TryParse(surfaceField.SelectedItem.Value, out schoolId);

                    oUser user = new oUser();
                    // Uses the session user when verifySession confirms one. Otherwise a newly
                    // constructed oUser is passed to the query below.
                    if (utils.verifySession("user")) user = (oUser)Session["user"];

                    // Stays empty when schoolId is 0 or no row matches. The loop at the end then
                    // writes the empty string, which clears the Dean box.
                    String dean = "";

                    if (schoolId > 0)
                    {
                        // Rows are matched on the displayed school text, not on the selected
                        // value.
                        String school = surfaceField.SelectedItem.Text;
                        foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "surface", "School Setup", "", "pal_"))
                        {
                            // Calls the paged query with arguments 0 and 100 and the user's recId.
                            // Only the rows this call returns are searched.
                            DataTable schoolSetupData = xData.GetSurfaceQueryDataPaged(surface.recId, 0, 100, "", "", user.recId, 0);
                            DataColumn fieldSchool = null;
                            DataColumn fieldDean = null;
                            // Takes the last column ending in "School" and the last ending in
                            // "Dean". Because of the else-if, a column is tested for "Dean" only
                            // if it does not end in "School".
                            foreach (DataColumn field in schoolSetupData.Columns)
                            {
                                if (field.ColumnName.EndsWith("School")) fieldSchool = field;
                                else if (field.ColumnName.EndsWith("Dean")) fieldDean = field;
                            }

                            // Both columns must be found, or this surface adds nothing to the
                            // result.
                            if (fieldSchool != null && fieldDean != null)
                                foreach (DataRow row in schoolSetupData.Rows)
                                {
                                    // The comparison is exact and case-sensitive. When several
                                    // rows share the school name, the last row's dean is kept.
                                    if (row[fieldSchool].ToString() == school) dean = row[fieldDean].ToString();
                                }
                        }
                    }

                    // Climbs three levels to the great-grandparent, then looks two levels down
                    // inside each container whose ID ends in "_ProfilesDean" for TextBoxes with
                    // both "Profiles" and "Dean" in their ID.
                    foreach (Control child2 in surfaceField.Parent.Parent.Parent.Controls)
                    {
                        // The null check is needed because controls such as literals can have no
                        // ID, and calling EndsWith on null would throw.
                        if (child2.ID != null && child2.ID.EndsWith("_ProfilesDean"))
                            foreach (Control child1 in child2.Controls)
                                foreach (Control child in child1.Controls)
                                    if (child is TextBox && child.ID.Contains("Profiles") && child.ID.Contains("Dean"))
                                        ((TextBox)child).Text = dean;
                    }
                }
                else if (surfaceField.Parent.FindControl("reason" + surfaceFieldName) != null)
                {
                    // Reached only when a sibling control named "reason" plus the field ID exists.
                    // For example, "Exam_Result" pairs with "reasonExam_Result" here and with
                    // validator "reqExam_Result" below.
                    TextBox txt = (TextBox)surfaceField.Parent.FindControl("reason" + surfaceFieldName);
                    // The validator is searched across the whole form panel, not among siblings,
                    // and may be absent.
                    RequiredFieldValidator reqField = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + surfaceFieldName);

                    string lookupId = surfaceField.SelectedItem.Value;
                    // The value "0" disables and empties the reason box without any lookup query.
                    if (txt != null && lookupId == "0")
                    {
                        txt.Enabled = false;
                        txt.Text = "";
                    }
                    else
                    {
                        // Loads the oSurfaceLookup whose recId equals the selected value. If none
                        // matches, the reason box and validator keep their current state.
                        foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", lookupId, "", "pal_"))
                            if (lookup.wantsReason)
                            {
                                txt.Enabled = true;
                                if (reqField != null)
                                {
                                    // The validator is pointed at the reason box each time before
                                    // it is enabled, so it always validates that box.
                                    reqField.ControlToValidate = txt.ID;
                                    reqField.Enabled = true;
                                }
                                // Moves focus to the newly enabled box so the user can type the
                                // reason.
                                txt.Focus();
                            }
                            else
                            {
                                // Clearing and disabling the box, then disabling its validator,
                                // keeps an empty hidden reason from blocking the postback.
                                txt.Enabled = false;
                                txt.Text = "";
                                if (reqField != null) reqField.Enabled = false;
                            }

                    }
                }

                // Runs after whichever branch above ran, but only for this one control ID.
                if (surfaceField.ID == "PatientType_PatientType_PatientType")
                    SetPatientType("PatientType_PatientType_PatientType");

                // Visibility rules are applied after the field-specific fill-ins, for every
                // drop-down.
                this.SetToggleViewActionVisibilityPicklist(surfaceField);

                
                // Skipped for the "0" placeholder value and for empty display text.
                if (surfaceField.SelectedItem.Value != "0" && selectedText != "")
                {
                    // Finds the field definitions registered under this control's ID. For each
                    // one, the inner query finds the fields that take their value from it, using
                    // action type REGEXP, action 19 and this field's recId as the source.
                    foreach (oSurfaceField actionSurfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", surfaceField.ID, "", "pal_"))
                    {
                        foreach (oSurfaceField howToDeterminValueField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "actionType,action,actionSource", (int)pNums.ActionType.REGEXP + ",19," + actionSurfaceField.recId, "", "pal_"))
                        {
                            List<oDynamicParam> pars = new List<oDynamicParam>();
                            pars.Add(new oDynamicParam() { paramDisplayName = "surfaceFieldId", paramObject = howToDeterminValueField.recId });
                            // An item ID of 0, together with the unsaved selected text, makes the
                            // procedure match against the value currently on screen rather than a
                            // stored item.
                            pars.Add(new oDynamicParam() { paramDisplayName = "surfaceItemId", paramObject = 0 });
                            pars.Add(new oDynamicParam() { paramDisplayName = "unsavedItemValueToMatch", paramObject = selectedText });

                            DataTable dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", pars, "pal_");
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                // Only the first column of the first returned row is used.
                                string matchedValue = dt.Rows[0][0].ToString();

                                // The dependent field's surfaceFieldName doubles as its control
                                // ID. A control with that ID that is not a TextBox makes the cast
                                // throw into the catch block.
                                TextBox target = (TextBox)pnlSurfaceForm.FindControl(howToDeterminValueField.surfaceFieldName);

                                if (target != null)
                                    target.Text = matchedValue;
                            }
                        }

                    }

                }

            }
        }
        catch (Exception ex)
        {
            // Logs with the handler name and session user. Redirect with false does not end the
            // response, so the rest of the page lifecycle still runs.
            framework_library.exception.HandleException("surface:",
                MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Only one check box ID reacts: it shows the employer details panel while checked and hides it
    /// when unchecked.
    /// </summary>
    protected void surfaceCheckbox_OnCheckedChanged(object sender, EventArgs e)
    {
        try
        {
            // A sender that is not a CheckBox makes this cast throw, and the exception is handled
            // by the catch block.
            CheckBox surfaceCheckBox = (CheckBox)sender;

            if (surfaceCheckBox.ID == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryonDuty")
            {
                Control pnl = pnlSurfaceForm.FindControl("divvPatientInformation_EmployerDetailsInjuryonDuty");
                if (pnl != null)
                    pnl.Visible = surfaceCheckBox.Checked;
            }

        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:",
                MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Handles a single option of a check box list, then applies the list's visibility rules.
    /// </summary>
    protected void surfaceCheckboxList_OnCheckedChanged(object sender, EventArgs e)
    {
        try
        {
            if (sender is CheckBox)
            {
                CheckBox surfaceField = (CheckBox)sender;

                // The companion box is the sibling whose ID adds "Text", so "Hobbies_Other" pairs
                // with "Hobbies_OtherText".
                TextBox optionTextBox = (TextBox)surfaceField.Parent.FindControl(surfaceField.ID + "Text");
                if (optionTextBox != null)
                {
                    optionTextBox.Enabled = surfaceField.Checked;
                    // Unchecking clears the box so the disabled option does not keep stale text.
                    if (optionTextBox.Enabled == false) optionTextBox.Text = "";
                }

                this.SetToggleViewActionVisibilityCheckboxList(surfaceField);
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:",
                MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }

    }
    protected void surfaceRadioButtonList_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            RadioButtonList surfaceField = (RadioButtonList)sender;
            string surfaceFieldName = surfaceField.ID;
            string selectedText = surfaceField.SelectedItem.Text;
            
            // Unlike the drop-down branch, this reason box may be missing, so every use below
            // checks it for null.
            TextBox txt = (TextBox)surfaceField.Parent.FindControl("reason" +
                surfaceFieldName);
            RequiredFieldValidator reqField = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + surfaceFieldName);

            string lookupId = surfaceField.SelectedItem.Value;

            

            // All the work runs inside this loop. If the selected value matches no lookup recId,
            // neither the reason toggle nor the injury-on-duty panels change, and only the
            // visibility rules run.
            foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", lookupId, "", "pal_"))
            {
                if (txt != null && lookup.wantsReason)
                {
                    txt.Enabled = true;
                    if (reqField != null)
                    {
                        reqField.ControlToValidate = txt.ID;
                        reqField.Enabled = true;
                    }
                    txt.Focus();
                }
                else if (txt != null)
                {
                    txt.Text = "";
                    txt.Enabled = false;
                    if (reqField != null) reqField.Enabled = false;
                }


                // ToLower makes this ID comparison case-insensitive.
                if (surfaceFieldName.ToLower() == "patientinformation_personresponsibleforaccountpaymentmainmemberofmedicalaid_injuryonduty")
                {
                    // The employer panel is shown only for "Yes". The UpdatePanel refresh then
                    // sends the change during a partial postback.
                    Control pnl = pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty");
                    if (pnl != null) pnl.Visible = selectedText == "Yes";

                    UpdatePanel up = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty");
                    if (up != null) up.Update();

                    // On "Yes", selects the workman's compensation scheme when the medical aid
                    // list contains that exact text. Otherwise the list is left as it is.
                    if (selectedText == "Yes")
                    {
                        DropDownList ddldft = (DropDownList)pnlSurfaceForm.FindControl("PatientInformation_MedicalAidIfapplicable_MedicalAidSchemeName");
                        if (ddldft != null && ddldft.Items.FindByText("Workmans Compensation Accident") != null) ddldft.SelectedValue = ddldft.Items.FindByText("Workmans Compensation Accident").Value;
                    }
                    Control pnl2 = pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable");
                    // The medical aid panel shows only for "No", so any other text hides both
                    // panels.
                    if (pnl2 != null) pnl2.Visible = selectedText == "No";



                    UpdatePanel up2 = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable");
                    if (up2 != null) up2.Update();

                }
            }

            // Runs once after the loop, whether or not any lookup matched.
            this.SetToggleViewActionVisibilityRadioButtonList(surfaceField);
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:",
                MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Report links are handled in the first switch and save buttons in the second. An ID listed in
    /// neither switch does nothing.
    /// </summary>
    protected void surfaceButton_Click(object sender, EventArgs e)
    {
        if (sender is LinkButton)
        {
            string senderName = ((LinkButton)sender).ID;
            switch (senderName)
            {
                case "ApplicantInformation_ApplicantInformation_SBFCandidateReport":
                    int surfaceId = this.SurfaceApp.recId;
                    int itemId = this.SurfaceAppItemId;
                    // Outside the Profiles app, the current item's ParentSurfaceItemId gives the
                    // profile item, and that item's record supplies the surface it belongs to. The
                    // report is then built for the parent profile.
                    if (this.SurfaceApp.name != "Profiles")
                    {
                        itemId = Convert.ToInt32(xData.GetSurfaceQueryItemData(surfaceId, itemId).Rows[0]["ParentSurfaceItemId"].ToString());
                        foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId",
                            itemId.ToString(), "", "pal_"))
                            surfaceId = item.surfaceId;
                    }

                    // Produces the report as HTML, which is converted to a PDF below.
                    String html = xSurfaceCustomMethod.GenerateSBFProfileReport(surfaceId, itemId);

                    //save to upload/documents
                    String destinationFileName = "SBF_" + this.SurfaceAppItemId + "_" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm") + ".pdf";
                    // validateFolder runs before the PDF is written to the folder. The file name
                    // uses a 12-hour "hh" clock, so two downloads of one item in the same minute
                    // get the same name and the later file replaces the earlier.
                    String destinationFileLocation = System.Web.HttpContext.Current.Server.MapPath("~/upload/documents/");
                    framework_library.utils.validateFolder(destinationFileLocation);

                    // If conversion fails, nothing is sent and the page renders as a normal
                    // postback.
                    if (!framework_library.utils.ConvertHTMLToPDFFile(html, destinationFileLocation + destinationFileName, true))
                        return;

                    // Clearing first drops any buffered page output. The attachment header then
                    // makes the browser download the file under its saved name.
                    Response.Clear();
                    Response.ContentType = "Application/pdf";
                    Response.AppendHeader("Content-Disposition", "attachment; filename=" + destinationFileName);
                    Response.TransmitFile(destinationFileLocation + destinationFileName);
                    Response.Flush();
                    // SuppressContent stops the page markup from being appended after the file.
                    // CompleteRequest skips the rest of the pipeline without the abort exception
                    // that Response.End raises.
                    Response.SuppressContent = true;
                    HttpContext.Current.ApplicationInstance.CompleteRequest();

                    break;
            }
        }

        // Each case sets the active tab before saving so the form reopens on that tab. Each
        // ProgressSave case passes its own ID up to the second underscore as the section, and the
        // two SaveModeration cases pass an empty string.
        if (sender is Button)
        {
            string senderName = ((Button)sender).ID;

            switch (senderName)
            {

                // Internal moderation part A covers criteria 1 to 7, part B covers 8 to 10 and
                // part C covers 11. Each part's cases pass the same section string.
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration" + "_" + "IMPARTAMODERATIONOFQUESTIONPAPER");
                    break;
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration" + "_" + "IMPARTAMODERATIONOFQUESTIONPAPER");
                    break;
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration" + "_" + "IMPARTAMODERATIONOFQUESTIONPAPER");
                    break;
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration" + "_" + "IMPARTAMODERATIONOFQUESTIONPAPER");
                    break;
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration" + "_" + "IMPARTAMODERATIONOFQUESTIONPAPER");
                    break;
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration" + "_" + "IMPARTAMODERATIONOFQUESTIONPAPER");
                    break;
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration" + "_" + "IMPARTAMODERATIONOFQUESTIONPAPER");
                    break;
                case "InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration" + "_" + "IMPARTBMODERATIONOFMARKINGGUIDELINE");
                    break;
                case "InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration" + "_" + "IMPARTBMODERATIONOFMARKINGGUIDELINE");
                    break;
                case "InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration" + "_" + "IMPARTBMODERATIONOFMARKINGGUIDELINE");
                    break;
                case "InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration" + "_" + "IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS");
                    break;
                // The final internal save passes no section, unlike the progress saves.
                case "InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration":
                    this.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "");
                    break;
                // External moderation repeats the internal layout: part A covers criteria 1 to 7,
                // part B covers 8 to 10, part C covers 11, and criterion 12 does the final save.
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration" + "_" + "EMPARTAMODERATIONOFQUESTIONPAPER");
                    break;
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration" + "_" + "EMPARTAMODERATIONOFQUESTIONPAPER");
                    break;
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration" + "_" + "EMPARTAMODERATIONOFQUESTIONPAPER");
                    break;
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration" + "_" + "EMPARTAMODERATIONOFQUESTIONPAPER");
                    break;
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration" + "_" + "EMPARTAMODERATIONOFQUESTIONPAPER");
                    break;
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration" + "_" + "EMPARTAMODERATIONOFQUESTIONPAPER");
                    break;
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration" + "_" + "EMPARTAMODERATIONOFQUESTIONPAPER");
                    break;
                case "ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration" + "_" + "EMPARTBMODERATIONOFMARKINGGUIDELINE");
                    break;
                case "ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration" + "_" + "EMPARTBMODERATIONOFMARKINGGUIDELINE");
                    break;
                case "ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration" + "_" + "EMPARTBMODERATIONOFMARKINGGUIDELINE");
                    break;
                case "ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration" + "_" + "EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS");
                    break;
                // The final external save passes no section.
                case "ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration":
                    this.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "");
                    break;
                
            }
        }

    }
    /// <summary>
    /// Stores the link's data-id and data-fieldId in session for the image upload modal, then opens
    /// the modal.
    /// </summary>
    protected void surfaceImageEdit_Click(object sender, EventArgs e)
    {
        if (sender is LinkButton)
        {
            LinkButton lnk = (LinkButton)sender;
            Session["surfaceImageItemId"] = lnk.Attributes["data-id"];
            Session["surfaceImageFieldId"] = lnk.Attributes["data-fieldId"];
        }

        // The modal script is registered even when the sender is not a LinkButton. In that case
        // the session keeps whatever item and field IDs were stored earlier.
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modImageUpload", "$('#modImageUpload').modal();", true);
    }
    #endregion
}
