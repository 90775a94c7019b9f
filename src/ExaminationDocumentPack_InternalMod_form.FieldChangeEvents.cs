/*
 * Event handlers for the dynamic controls of a surface form: drop-down lists, checkboxes, checkbox
 * lists, radio button lists, buttons and image-edit links. The drop-down handler fills profile or
 * dean textboxes from stored surface data, or turns a "reason" textbox and its validator on or off
 * from the chosen lookup's wantsReason flag. It then copies lookup action values into dependent
 * textboxes. The radio list handler applies the same reason logic and shows or hides the medical
 * aid panels. The button handler streams a generated PDF report for one link button, and for a
 * fixed set of save buttons sets the active tab before calling PerformSave. The change handlers
 * log errors and redirect to /error, while the button and image handlers have no catch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Reflection;
using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : ISurfaceBase
{
    #region Events
    /// <summary>
    /// Runs at most one of three branches in order (student email fill, school dean fill, reason
    /// toggle). It then runs the patient type check, the visibility toggle and the lookup action
    /// fill, whatever branch ran, so these apply to every drop-down posting here.
    /// </summary>
    protected void surfaceDropDownList_SelectedIndexChanged(Object sender, EventArgs e)
    {
        try
        {
            if (sender is DropDownList)
            {
                DropDownList s = (DropDownList)sender;
                String sId = s.ID;
                String ddlText = s.SelectedItem.Text;

                #region student auto-complete
                // Both the setup code and the app name are compared case-sensitively, and the
                // control ID must end in "Email" for the profile fill to run.
                if (handler.ReturnSetup().code == "STUD-1" && (SurfaceApp.name == "DeviceManagement" || SurfaceApp.name.StartsWith("Mentorship")) && sId.EndsWith("Email"))
                {
                    Int32 itemId = 0;
                    Int32.TryParse(s.SelectedItem.Value, out itemId); // student email textbox changed (auto-populaated)

                    // A value of "0" and a value that fails to parse both leave itemId at 0, so
                    // both clear the fields instead of loading a record.
                    if (itemId == 0) // reset
                    {
                        // Searches the drop-down's grandparent. Its direct TextBox children ending
                        // in "ItemId" are emptied, and for any other child only one more level is
                        // scanned, so deeper nested Profiles textboxes are not reached.
                        foreach (Control c in s.Parent.Parent.Controls) // find and clear controls on this surface
                        {
                            if (c is TextBox && (c as TextBox).ID.EndsWith("ItemId")) // clear hidden itemId field
                                (c as TextBox).Text = "";
                            else
                            {
                                foreach (Control child in c.Controls)
                                {
                                    if (child is TextBox && (child as TextBox).ID.Contains("Profiles")) // clear textbox fields of 'Profiles' object
                                        (child as TextBox).Text = "";
                                }
                            }
                        }
                    }
                    else
                    {
                        // Each surface record named "Profiles" is read for this item. If several
                        // have rows, the fill runs once per surface and the last one written to a
                        // textbox wins.
                        foreach (oSurface profilesSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", "Profiles", "", "pal_"))
                        {
                            DataTable dt = xData.GetSurfaceItemData(profilesSurface.recId, itemId, false);

                            if (dt != null && dt.Rows.Count > 0)
                            {
                                foreach (Control c in s.Parent.Parent.Controls) // find and set controls with record data on this surface
                                {
                                    if (c is TextBox && (c as TextBox).ID.EndsWith("ItemId"))
                                    {
                                        TextBox tb = (TextBox)c;

                                        // The DataRow indexer returns DBNull.Value rather than
                                        // null for an empty cell, which ToString turns into an
                                        // empty string. A missing itemID column throws and lands
                                        // in the catch.
                                        if (dt.Rows[0]["itemID"] != null)
                                            tb.Text = dt.Rows[0]["itemID"].ToString();
                                    }
                                    else
                                    {
                                        foreach (Control child in c.Controls)
                                        {
                                            if (child is TextBox && (child as TextBox).ID.Contains("Profiles"))
                                            {
                                                TextBox tb = (TextBox)child;

                                                if (tb.ID.EndsWith("ItemId") && dt.Rows[0]["itemID"] != null)
                                                    tb.Text = dt.Rows[0]["itemID"].ToString();
                                                else
                                                {
                                                    // Builds a column suffix from the textbox ID. For
                                                    // "x_ProfilesPhone" the part after the last "_" is
                                                    // "ProfilesPhone", Replace strips "Profiles" to give
                                                    // "Phone", and the match is "_Phone". Every column
                                                    // ending "_Phone" is copied, so the last such column
                                                    // in column order wins. An ID with no "_" uses the
                                                    // whole ID.
                                                    String match = "_" + tb.ID.Substring(tb.ID.LastIndexOf("_") + 1).Replace("Profiles", "");

                                                    foreach (DataColumn column in dt.Columns)
                                                    {
                                                        if (column.ColumnName.EndsWith(match))
                                                            tb.Text = dt.Rows[0][column].ToString();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (handler.ReturnSetup().code == "STUD-1" && SurfaceApp.name == "Profiles" && sId.EndsWith("_School"))
                {
                    // School branch: when a school is picked on the Profiles app, the dean is
                    // looked up by the school's display text and written into the dean textboxes.
                    Int32 schoolId = 0;
                    Int32.TryParse(s.SelectedItem.Value, out schoolId);
                    // Falls back to a new oUser when the session check fails, and that object's
                    // recId is what the paged query receives as the user.
                    oUser user = new oUser();

                    if (utils.verifySession("user"))
                        user = (oUser)Session["user"];

                    // Starts empty, so a school value of 0, an unparsable value or no matching row
                    // clears the dean textboxes instead of leaving an old value.
                    String deanId = "";

                    if (schoolId > 0)
                    {
                        String schoolName = s.SelectedItem.Text;

                        foreach (oSurface schoolSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "surface", "School Setup", "", "pal_"))
                        {
                            // Reads one page of School Setup data for the current user; rows
                            // outside that page are not searched.
                            DataTable dt = xData.GetSurfaceQueryDataPaged(schoolSurface.recId, 0, 100, "", "", user.recId, 0, "", false, false);
                            DataColumn schoolColumn = null;
                            DataColumn deanColumn = null;

                            // Columns are picked by name suffix. If several end in "School" or
                            // "Dean", the last one found is used, and both must exist or no dean
                            // is set.
                            foreach (DataColumn c in dt.Columns)
                            {
                                if (c.ColumnName.EndsWith("School"))
                                    schoolColumn = c;
                                else if (c.ColumnName.EndsWith("Dean"))
                                    deanColumn = c;
                            }

                            if (schoolColumn != null && deanColumn != null)
                            {
                                foreach (DataRow dr in dt.Rows)
                                {
                                    // Exact, case-sensitive comparison with the selected display
                                    // text. If several rows match, the last one's dean wins.
                                    if (dr[schoolColumn].ToString() == schoolName)
                                        deanId = dr[deanColumn].ToString();
                                }
                            }

                        }
                    }

                    // Goes three levels up from the drop-down, then two levels down inside any
                    // control whose ID ends in "_ProfilesDean", to reach the dean textbox.
                    foreach (Control c in s.Parent.Parent.Parent.Controls)
                    {
                        if (c.ID != null && c.ID.EndsWith("_ProfilesDean"))
                        {
                            foreach (Control g in c.Controls)
                            {
                                foreach (Control f in g.Controls)
                                {
                                    if (f is TextBox && f.ID.Contains("Profiles") && f.ID.Contains("Dean"))
                                        (f as TextBox).Text = deanId;
                                }
                            }
                        }
                    }
                }
                #endregion
                else if (s.Parent.FindControl("reason" + sId) != null)
                {
                    // Reached only when the drop-down's parent holds a textbox named "reason" plus
                    // this ID. The validator is searched in the whole form panel, not just the
                    // parent.
                    TextBox reason = (TextBox)s.Parent.FindControl("reason" + sId);
                    RequiredFieldValidator req = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + sId);
                    string val = s.SelectedItem.Value;

                    // A value of "0" disables and empties the reason box without querying lookups.
                    if (reason != null && val == "0")
                    {
                        reason.Enabled = false;
                        reason.Text = "";
                    }
                    else
                    {
                        // Loads the lookup record whose recId equals the selected value. If none
                        // matches, the loop body never runs and the reason box keeps its current
                        // state.
                        foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", val, "", "pal_"))
                        {
                            if (lookup.wantsReason)
                            {
                                reason.Enabled = true;

                                if (req != null)
                                {
                                    // The validator is pointed at the reason box before it is
                                    // enabled, so the next validation requires reason text.
                                    req.ControlToValidate = reason.ID;
                                    req.Enabled = true;
                                }

                                reason.Focus();
                            }
                            else
                            {
                                reason.Enabled = false;
                                reason.Text = "";
                                if (req != null)
                                    req.Enabled = false;
                            }
                        }
                    }
                }

                if (s.ID == "PatientType_PatientType_PatientType")
                    SetPatientType("PatientType_PatientType_PatientType");

                // Runs for every drop-down, after the branch above has set any reason or profile
                // fields.
                SetToggleViewActionVisibilityPicklist(s);

                // selection changed, so set textbox values to this surface's field-types that sets values from lookup search actions
                if (s.SelectedItem.Value != "0" && ddlText != "")
                {
                    // Skipped for value "0" or empty text. For each field named as this drop-down,
                    // finds the fields whose actionType, action and actionSource match the three
                    // comma-joined values in order, actionSource being this field's recId.
                    foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", s.ID, "", "pal_"))
                    {
                        foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "actionType,action,actionSource", ((Int32)pNums.ActionType.DatasourceActions).ToString() + ",19," + field.recId, "", "pal_"))
                        {
                            List<oDynamicParam> procParams = new List<oDynamicParam>();
                            procParams.Add(new oDynamicParam() { paramDisplayName = "surfaceFieldId", paramObject = sf.recId });
                            procParams.Add(new oDynamicParam() { paramDisplayName = "surfaceItemId", paramObject = 0 });
                            procParams.Add(new oDynamicParam() { paramDisplayName = "unsavedItemValueToMatch", paramObject = ddlText });

                            // The procedure gets the dependent field, item 0 and the selected
                            // text. Only the first cell of the first row is copied into the
                            // textbox named by that field, and a missing textbox is skipped.
                            DataTable dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", procParams, "pal_");

                            if (dt != null && dt.Rows.Count > 0)
                            {
                                String itemText = dt.Rows[0][0].ToString();
                                TextBox tbox = (TextBox)pnlSurfaceForm.FindControl(sf.surfaceFieldName);
                                if (tbox != null)
                                    tbox.Text = itemText;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception exc)
        {
            // Logs with the method name and session user, then redirects with endResponse false,
            // which avoids the ThreadAbortException that ending the response would raise.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"]); Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Reacts only to one checkbox ID and shows its panel while checked. A sender that is not a
    /// CheckBox fails the cast and goes to the catch.
    /// </summary>
    protected void surfaceCheckbox_OnCheckedChanged(Object sender, EventArgs e)
    {
        try
        {
            CheckBox s = (CheckBox)sender;

            //IA surface: Personincharge > Main Member Of Medical Aid > yes > show compensation panel
            if (s.ID == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryonDuty")
            {
                Control c = pnlSurfaceForm.FindControl("divvPatientInformation_EmployerDetailsInjuryonDuty");

                if (c != null)
                    c.Visible = s.Checked;
            }
        }
        catch (Exception exc) { exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"]); Response.Redirect("/error", false); }
    }

    /// <summary>
    /// Pairs each checkbox with an optional textbox named ID plus "Text". Unchecking disables and
    /// empties it, so stale text is not submitted, and the visibility toggle runs either way.
    /// </summary>
    protected void surfaceCheckboxList_OnCheckedChanged(Object sender, EventArgs e)
    {
        try
        {
            if (sender is CheckBox)
            {
                CheckBox s = (CheckBox)sender;

                // A plain cast, so a null result is fine but a control of another type with that
                // name throws into the catch.
                TextBox other = (TextBox)s.Parent.FindControl(s.ID + "Text");

                if (other != null)
                {
                    other.Enabled = s.Checked;

                    if (!other.Enabled)
                        other.Text = "";
                }

                SetToggleViewActionVisibilityCheckboxList(s);
            }
        }
        catch (Exception exc) { exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"]); Response.Redirect("/error", false); }
    }

    /// <summary>
    /// Applies the reason toggle and the medical aid panel rules for a radio list. Both sit inside
    /// the lookup loop, so they only run when the selected value matches an oSurfaceLookup record.
    /// </summary>
    protected void surfaceRadioButtonList_SelectedIndexChanged(Object sender, EventArgs e)
    {
        try
        {
            RadioButtonList rbl = (RadioButtonList)sender;
            String sId = rbl.ID;
            String rblText = rbl.SelectedItem.Text;

            // A radio list without a matching "reason" textbox leaves the reason handling out.
            TextBox reason = (TextBox)rbl.Parent.FindControl("reason" + sId);
            RequiredFieldValidator req = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + sId);
            string val = rbl.SelectedItem.Value;

            // Looks up the selected value. A value without a lookup record changes neither the
            // reason box nor the panels below, but the visibility toggle after the loop still
            // runs.
            foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", val, "", "pal_"))
            {
                if (reason != null && lookup.wantsReason)
                {
                    reason.Enabled = true;

                    if (req != null)
                    {
                        req.ControlToValidate = reason.ID;
                        req.Enabled = true;
                    }

                    reason.Focus();
                }
                else if (reason != null)
                {
                    reason.Text = "";
                    reason.Enabled = false;

                    if (req != null)
                        req.Enabled = false;
                }

                //IA surface: Personincharge > MainMemberOfMedicalAid > show Compensation panel
                if (sId.ToLower() == "patientinformation_personresponsibleforaccountpaymentmainmemberofmedicalaid_injuryonduty")
                {
                    // The ID is compared in lower case, while the answer text must be exactly
                    // "Yes" or "No".
                    Control employerDetailsDiv = pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty");

                    if (employerDetailsDiv != null)
                        employerDetailsDiv.Visible = (rblText == "Yes");

                    // Update refreshes the panel's markup on a partial postback, so the Visible
                    // change reaches the browser.
                    UpdatePanel upEmployerDetails = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty");
                    if (upEmployerDetails != null)
                        upEmployerDetails.Update();

                    // Main Member: if Yes > change Medical Aid Scheme to Compensation
                    if (rblText == "Yes")
                    {
                        DropDownList ddl = (DropDownList)pnlSurfaceForm.FindControl("PatientInformation_MedicalAidIfapplicable_MedicalAidSchemeName");

                        if (ddl != null && ddl.Items.FindByText("Workmans Compensation Accident") != null) // select ddl val not text colum
                            ddl.SelectedValue = ddl.Items.FindByText("Workmans Compensation Accident").Value;
                    }

                    // Main Member: if No > hide Medical Aid section
                    Control medicalAidDiv = pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable");

                    // Shown only for "No"; "Yes" and any other text hide the medical aid section.
                    if (medicalAidDiv != null)
                        medicalAidDiv.Visible = (rblText == "No");

                    UpdatePanel upMedicalAid = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable");

                    if (upMedicalAid != null)
                        upMedicalAid.Update();
                }
            }

            // Runs after the loop for every radio list, even when no lookup record matched.
            SetToggleViewActionVisibilityRadioButtonList(rbl);
        }
        catch (Exception exc) { exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"]); Response.Redirect("/error", false); }
    }

    /// <summary>
    /// Has no try/catch, so errors here are not sent to the error page. The link button export and
    /// the button switches are checked independently of each other.
    /// </summary>
    protected void surfaceButton_Click(Object sender, EventArgs e)
    {
        #region surface report export button
        if (sender is LinkButton)
        {
            string lId = ((LinkButton)sender).ID;

            if (lId == "ApplicantInformation_ApplicantInformation_SBFCandidateReport")
            {
                // Starts from the current surface and item, which a Profiles app uses directly.
                Int32 surfaceId = SurfaceApp.recId;
                Int32 surfaceItemId = SurfaceAppItemId;

                // report is generated from the parent profile record
                if (SurfaceApp.name != "Profiles")
                {
                    // Takes ParentSurfaceItemId from the first row of this item's data; no rows or
                    // an empty value throw. The surface is then taken from the oSurfaceItem with
                    // that recId, the last one if several match.
                    surfaceItemId = Convert.ToInt32(xData.GetSurfaceQueryItemData(surfaceId, surfaceItemId, false).Rows[0]["ParentSurfaceItemId"].ToString());

                    foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString(), "", "pal_"))
                        surfaceId = item.surfaceId;
                }

                String html = xSurfaceCustomMethod.GenerateSBFProfileReport(surfaceId, surfaceItemId);
                // Uses the current item ID, not the parent's, and a timestamp to the minute with a
                // 12-hour "hh". Item 42 exported at 15:07 gets a name starting "SBF_42_" and
                // ending "-03-07.pdf".
                String fileName = "SBF_" + SurfaceAppItemId + "_" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm") + ".pdf";
                String folder = HttpContext.Current.Server.MapPath("~/upload/documents/");
                utils.validateFolder(folder);

                // The file is streamed only when conversion reports success. Otherwise nothing is
                // sent and the page renders as a normal postback.
                if (utils.ConvertHTMLToPDFFile(html, folder + fileName, true, "", "", false, ""))
                {
                    Response.Clear();
                    Response.ContentType = "Application/pdf";
                    Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
                    Response.TransmitFile(folder + fileName);
                    Response.Flush();
                    // Suppressing content and completing the request keeps page markup out of the
                    // PDF download without the thread abort that Response.End raises.
                    Response.SuppressContent = true;
                    ApplicationInstance.CompleteRequest();
                }
            }
        }
        #endregion

        #region regular buttons
        if (sender is Button)
        {
            // Both switches run in turn, but their case IDs are distinct, so at most one case acts
            // and an unlisted button ID does nothing here.
            string bId = ((Button)sender).ID;

            //IA
            switch (bId)
            {
                //multi-tabbed logic
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave":
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave":
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave":
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave":
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave":
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave":
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave":
                    // The tab is set before PerformSave so that tab is the active one after the
                    // save.
                    base.ActiveTabPanel = "InternalModeration"; // set active tabpanel
                    PerformSave(false, false, false, true, "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER"); // save and stay on this page, and go to repeater
                    break;

                case "InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave":
                case "InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave":
                case "InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave":
                    base.ActiveTabPanel = "InternalModeration"; // set active tabpanel
                    PerformSave(false, false, false, true, "InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE"); // save and stay on this page
                    break;

                case "InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave":
                    base.ActiveTabPanel = "InternalModeration"; // set active tabpanel
                    PerformSave(false, false, false, true, "InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS"); // save and stay on this page
                    break;

                case "InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration":
                    base.ActiveTabPanel = "InternalModeration"; // set active tabpanel
                    // Unlike the progress saves, this final save passes an empty section name.
                    PerformSave(false, false, false, true, ""); // save and stay on this page
                    break;
            }

            //EM
            switch (bId)
            {
                //multi-tabbed logic
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave":
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave":
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave":
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave":
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave":
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave":
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave":
                    base.ActiveTabPanel = "ExternalModeration"; // set active tabpanel
                    PerformSave(false, false, false, true, "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER"); // save and stay on this page, and go to repeater
                    break;

                case "ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave":
                case "ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave":
                case "ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave":
                    base.ActiveTabPanel = "ExternalModeration"; // set active tabpanel
                    PerformSave(false, false, false, true, "ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE"); // save and stay on this page
                    break;

                case "ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave":
                    base.ActiveTabPanel = "ExternalModeration"; // set active tabpanel
                    PerformSave(false, false, false, true, "ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS"); // save and stay on this page
                    break;

                case "ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration":
                    base.ActiveTabPanel = "ExternalModeration"; // set active tabpanel
                    PerformSave(false, false, false, true, ""); // save and stay on this page
                    break;
            }
        }
        #endregion
    }

    /// <summary>
    /// Stores the link's data-id and data-fieldId in session for the upload dialog. The modal
    /// script is registered under a fixed key, so it is added once per request even when the sender
    /// is not a LinkButton, leaving earlier session values in place.
    /// </summary>
    protected void surfaceImageEdit_Click(Object sender, EventArgs e)
    {
        if (sender is LinkButton)
        {
            LinkButton b = (LinkButton)sender;
            Session["surfaceImageItemId"] = b.Attributes["data-id"];
            Session["surfaceImageFieldId"] = b.Attributes["data-fieldId"];
        }

        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "modImageUpload", "$('#modImageUpload').modal();", true);
    }
    #endregion
}
