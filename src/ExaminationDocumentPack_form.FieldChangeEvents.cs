/*
 * Server-side postback handlers for a data-driven surface form. Each handler reacts to one kind of
 * control change. It fills or clears sibling text boxes that it finds by walking the control tree,
 * turns reason boxes and their validators on or off from lookup records, and shows or hides
 * sections. It then hands the control to the shared SetToggleViewActionVisibility helpers. Lookups
 * go through xData using criteria strings of field names and values. The list, checkbox and radio
 * handlers catch any exception, log it and redirect to /error. The button handler either streams a
 * generated PDF or calls PerformSave with a section name.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Reflection;

using framework_business;
using framework_library;


using System.Web.UI.HtmlControls;
using System.Security.Cryptography;
using System.Drawing.Imaging;

public partial class controls_surface_custom_ExaminationDocumentPack_form : ISurfaceBase
{
    #region Events

    /// <summary>
    /// Up to three mutually exclusive branches run first (email autofill, school dean lookup,
    /// reason box). After them, the patient type check, the toggle visibility and the prepopulate
    /// step run for whatever dropdown raised the event.
    /// </summary>
    protected void surfaceDropDownList_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Senders that are not a DropDownList are ignored without error.
            if (sender is DropDownList)
            {
                DropDownList lst = (DropDownList)sender;
                string strId = lst.ID;
                // With no selected item, SelectedItem is null and this throws, so control goes to
                // the catch block and the error redirect.
                string selectedText = lst.SelectedItem.Text.ToString();

                //autochange
                if (handler.ReturnSetup(false).code == "STUD-1" && (base.SurfaceApp.name == "DeviceManagement" || base.SurfaceApp.name.StartsWith("Mentorship")) && strId.EndsWith("Email"))
                {
                    // TryParse leaves selValue at 0 for a non-numeric value, so such a value takes
                    // the clearing path below.
                    int selValue = 0;
                    int.TryParse(lst.SelectedItem.Value, out selValue);

                    // A value of zero clears the ItemId box and every Profiles text box one level
                    // inside the grandparent's children.
                    if (selValue == 0)
                    {
                        // Only direct children of the grandparent and their immediate children are
                        // searched, so deeper text boxes are not reached.
                        foreach (Control control in lst.Parent.Parent.Controls)
                        {
                            if (control is TextBox && control.ID.EndsWith("ItemId")) ((TextBox)control).Text = "";
                            else
                            {
                                foreach (Control innerControl in control.Controls)
                                {
                                    if (innerControl is TextBox && innerControl.ID.Contains("Profiles")) ((TextBox)innerControl).Text = "";
                                }
                            }
                        }
                    }
                    else
                    {
                        // Every surface named "Profiles" is queried, and a later surface
                        // overwrites boxes filled from an earlier one.
                        foreach (oSurface srf in (List<oSurface>)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", "Profiles", "", "pal_", false))
                        {
                            // Gets the stored data of item selValue on that surface, and only its
                            // first row is used below.
                            DataTable dt = xData.GetSurfaceItemData(srf.recId, selValue, false);

                            if (dt != null && dt.Rows.Count > 0)
                            {
                                foreach (Control control in lst.Parent.Parent.Controls)
                                {
                                    if (control is TextBox && control.ID.EndsWith("ItemId"))
                                    {
                                        TextBox txt = (TextBox)control;

                                        // A database null comes back as DBNull.Value, which
                                        // ToString turns into an empty string.
                                        if (dt.Rows[0]["itemID"] != null) txt.Text = dt.Rows[0]["itemID"].ToString();
                                    }
                                    else
                                    {
                                        foreach (Control innerControl in control.Controls)
                                        {
                                            if (innerControl is TextBox && innerControl.ID.Contains("Profiles"))
                                            {
                                                TextBox txt = (TextBox)innerControl;

                                                // Profiles boxes ending in ItemId get the item id,
                                                // and every other Profiles box gets a column chosen
                                                // by the suffix below.
                                                if (txt.ID.EndsWith("ItemId") && dt.Rows[0]["itemID"] != null) txt.Text = dt.Rows[0]["itemID"].ToString();
                                                else
                                                {
                                                    //get field
                                                    string field = "_" + txt.ID.Substring(txt.ID.LastIndexOf("_") + 1).Replace("Profiles", "");
                                                    // The suffix comes from the last underscore segment
                                                    // with "Profiles" removed. For example, ID
                                                    // "A_B_ProfilesPhone" gives "_Phone", which matches
                                                    // a column such as "Contact_Phone". If several
                                                    // columns end that way, the last one wins.
                                                    foreach (DataColumn dc in dt.Columns)
                                                    {
                                                        if (dc.ColumnName.EndsWith(field))
                                                        {
                                                            txt.Text = dt.Rows[0][dc].ToString();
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
                }
                else if (handler.ReturnSetup(false).code == "STUD-1" && base.SurfaceApp.name == "Profiles" && strId.EndsWith("_School"))
                {
                    // For this branch, the selected school's dean is looked up in the "School
                    // Setup" surfaces and written into the Dean boxes.
                    int selValue = 0;
                    int.TryParse(lst.SelectedItem.Value, out selValue);

                    // Without a session user, a new oUser is used, and its recId is what gets
                    // passed to the paged query.
                    oUser user = new oUser();
                    if (utils.verifySession("user")) user = (oUser)Session["user"];
                    // deanName stays empty when nothing is selected, the value is not positive, or
                    // no row matches, so the Dean boxes are cleared.
                    string deanName = "";

                    if (selValue > 0)
                    {
                        string selValueText = lst.SelectedItem.Text;

                        // This query matches on the "surface" field, whereas the email branch
                        // matches on "name".
                        foreach (oSurface srf in (List<oSurface>)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "surface", "School Setup", "", "pal_", false))
                        {
                            // Only page 0 with 100 rows is searched, so a school beyond the first
                            // 100 rows is not found.
                            DataTable dt = xData.GetSurfaceQueryDataPaged(srf.recId, 0, 100, "", "", user.recId, 0, "", false, false);

                            // Columns are found by name suffix, and the last column ending in
                            // "School" or "Dean" is the one kept.
                            DataColumn schoolCol = null; DataColumn deanCol = null;
                            foreach (DataColumn dc in dt.Columns)
                            {
                                if (dc.ColumnName.EndsWith("School")) schoolCol = dc;
                                else if (dc.ColumnName.EndsWith("Dean")) deanCol = dc;
                            }

                            if (schoolCol != null && deanCol != null)
                            {
                                foreach(DataRow dr in dt.Rows)
                                {
                                    // Rows are matched on the display text, not the value. If
                                    // several rows match, the last row's dean is used.
                                    if (dr[schoolCol].ToString() == selValueText) deanName = dr[deanCol].ToString();
                                }
                            }
                        }
                    }

                    // The walk starts three parents up, one level higher than the email branch,
                    // and goes into panels whose ID ends in _ProfilesDean.
                    foreach (Control ctrlPanel in lst.Parent.Parent.Parent.Controls)
                    {
                        // Controls without an ID have a null ID, so the check avoids calling
                        // EndsWith on null.
                        if (ctrlPanel.ID != null && ctrlPanel.ID.EndsWith("_ProfilesDean"))
                        {
                            foreach (Control ctrl in ctrlPanel.Controls)
                            {
                                foreach (Control ctrl2 in ctrl.Controls)
                                {
                                    if (ctrl2 is TextBox && ctrl2.ID.Contains("Profiles") && ctrl2.ID.Contains("Dean"))
                                    {
                                        ((TextBox)ctrl2).Text = deanName;
                                    }
                                }
                            }
                        }
                    }
                }
                //code to activate custom reason box 
                else if (lst.Parent.FindControl("reason" + strId) != null)
                {
                    // The reason box is found in the list's own container and the validator in the
                    // whole form panel, both by prefixing the list ID. The direct cast throws if
                    // the found control is not a TextBox.
                    TextBox reason = (TextBox)lst.Parent.FindControl("reason" + strId);
                    RequiredFieldValidator req = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + strId);

                    string selValue = lst.SelectedItem.Value;

                    // A selection of "0" disables and empties the reason box.
                    if (reason != null && selValue == "0")
                    {
                        reason.Enabled = false;
                        reason.Text = "";
                    }
                    else
                    {
                        // The selected value is used as the lookup recId. If no lookup record
                        // matches, the reason box and validator keep their current state.
                        foreach (oSurfaceLookup lkp in (List<oSurfaceLookup>)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", selValue, "", "pal_", false))
                        {
                            if (lkp.wantsReason)
                            {
                                reason.Enabled = true;
                                // The validator is pointed at the reason box and enabled only when
                                // a reason is wanted.
                                if (req != null)
                                {
                                    // The validator is pointed at the reason box so that a blank
                                    // reason fails validation.
                                    req.ControlToValidate = reason.ID;
                                    req.Enabled = true;
                                }
                                // Focus moves to the box so the user can type the reason straight
                                // away.
                                reason.Focus();
                            }
                            else
                            {
                                reason.Enabled = false;
                                reason.Text = "";
                                // Disabling the validator lets the form be submitted with the
                                // reason box emptied.
                                if (req != null) req.Enabled = false;
                            }
                        }
                    }
                }

                // Only the list with this exact ID sets the patient type.
                if (lst.ID == "PatientType_PatientType_PatientType") SetPatientType("PatientType_PatientType_PatientType");

                // Runs after whichever branch above was taken, so visibility toggles apply to
                // every dropdown.
                SetToggleViewActionVisibilityPicklist(lst);

                //10 prepopulate
                if (lst.SelectedItem.Value != "0" && selectedText != "")
                {
                    // For each field definition with this list's name, the inner query finds
                    // fields whose actionType is PrepopulateField, whose action is 19 and whose
                    // actionSource is this field's recId. The criteria names and values are paired
                    // by position in the comma lists.
                    foreach (oSurfaceField fld in (List<oSurfaceField>)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", lst.ID, "", "pal_", false))
                    {
                        foreach (oSurfaceField entry in (List<oSurfaceField>)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "actionType,action,actionSource", ((int)pNums.ActionType.PrepopulateField).ToString() + ",19," + fld.recId.ToString(), "", "pal_", false))
                        {
                            // The procedure receives the target field id, item id 0 for an unsaved
                            // item, and the selected text to match on.
                            List<oDynamicParam> paramList = new List<oDynamicParam>();
                            paramList.Add(new oDynamicParam() { paramDisplayName = "surfaceFieldId", paramObject = entry.recId });
                            paramList.Add(new oDynamicParam() { paramDisplayName = "surfaceItemId", paramObject = 0 });
                            paramList.Add(new oDynamicParam() { paramDisplayName = "unsavedItemValueToMatch", paramObject = selectedText });
                            DataTable dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", paramList, "pal_", false);

                            if (dt != null && dt.Rows.Count > 0)
                            {
                                // Only the first cell of the first returned row is used as the
                                // value to fill in.
                                string value = dt.Rows[0][0].ToString();

                                // A missing target is skipped, but a target that is not a TextBox
                                // makes the cast throw.
                                TextBox txt = (TextBox)pnlSurfaceForm.FindControl(entry.surfaceFieldName);
                                if (txt != null) txt.Text = value;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The exception is logged together with the session user before redirecting.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);//logs exception
            // With endResponse false, the request is not aborted, so the page lifecycle carries on
            // after the redirect is set.
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Reacts to a single checkbox, and only one hard-coded ID has any effect.
    /// </summary>
    protected void surfaceCheckbox_OnCheckedChanged(object sender, EventArgs e)
    {
        try
        {
            // A sender that is not a CheckBox makes this cast throw, and the catch block handles
            // it.
            CheckBox chk = (CheckBox)sender;
            //site
            if (chk.ID == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryonDuty")
            {
                Control ctrl = pnlSurfaceForm.FindControl("divvPatientInformation_EmployerDetailsInjuryonDuty");
                // The employer details section is shown exactly while the box is checked.
                if (ctrl != null) ctrl.Visible = chk.Checked;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);//logs exception
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Each checkbox in a list may have a companion text box whose ID is the checkbox ID plus
    /// "Text".
    /// </summary>
    protected void surfaceCheckboxList_OnCheckedChanged(object sender, EventArgs e)
    {
        try
        {
            if (sender is CheckBox)
            {
                CheckBox chk = (CheckBox)sender;

                string strId = chk.ID;
                // The companion is searched in the checkbox's parent container, and the direct
                // cast throws if it is not a TextBox.
                TextBox reason = (TextBox)chk.Parent.FindControl(strId + "Text");

                if (reason != null)
                {
                    reason.Enabled = chk.Checked;
                    // Unchecking disables the companion box and clears what was typed in it.
                    if (!reason.Enabled) reason.Text = "";
                }

                // Visibility toggles run whether or not a companion box was found.
                SetToggleViewActionVisibilityCheckboxList(chk);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);//logs exception
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Handles radio lists in the same way as the dropdown reason logic, plus a site-specific block
    /// for one list.
    /// </summary>
    protected void surfaceRadioButtonList_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // A sender that is not a RadioButtonList makes this cast throw, and the catch block
            // handles it.
            RadioButtonList lst = (RadioButtonList)sender;

            string strId = lst.ID;
            string selectedText = lst.SelectedItem.Text.ToString(); ;

            TextBox reason = (TextBox)lst.Parent.FindControl("reason" + strId);
            RequiredFieldValidator req = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + strId);

            string selValue = lst.SelectedItem.Value;
            // If no lookup record matches the selected value, the loop body never runs, so neither
            // the reason box nor the site-specific visibility is updated.
            foreach (oSurfaceLookup lkp in (List<oSurfaceLookup>)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", selValue, "", "pal_", false))
            {
                // The reason box is enabled and the validator pointed at it only when the lookup
                // asks for a reason.
                if (reason != null && lkp.wantsReason) {
                    reason.Enabled = true;
                    if (req != null) {
                        req.ControlToValidate = reason.ID;
                        req.Enabled = true;
                    }
                    reason.Focus();
                }
                else if (reason != null) {
                    // Otherwise the box is emptied and disabled, and its validator turned off.
                    reason.Text = ""; 
                    reason.Enabled = false;
                    if (req != null) req.Enabled = false;
                }

                #region site specific

                // The ID is lowered, so this comparison ignores case.
                if (strId.ToLower() == "patientinformation_personresponsibleforaccountpaymentmainmemberofmedicalaid_injuryonduty")
                {
                    Control ctrl = pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty");
                    // "Yes" shows the employer details, and any other text hides them.
                    if (ctrl != null) ctrl.Visible = selectedText == "Yes";
                    UpdatePanel up = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty");
                    // Calling Update re-renders that panel's content in a partial postback.
                    if (up != null) up.Update();

                    // set med aid scheme to workmans comp
                    if (selectedText == "Yes")
                    {
                        DropDownList ddl = (DropDownList)pnlSurfaceForm.FindControl("PatientInformation_MedicalAidIfapplicable_MedicalAidSchemeName");
                        // The scheme is chosen by its display text, only when an item with that
                        // exact text exists.
                        if (ddl != null && ddl.Items.FindByText("Workmans Compensation Accident") != null) ddl.SelectedValue = ddl.Items.FindByText("Workmans Compensation Accident").Value;
                    }

                    ctrl = pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable");
                    // The medical aid section is shown only for "No", so text that is neither Yes
                    // nor No hides both sections.
                    if (ctrl != null) ctrl.Visible = selectedText == "No"; 
                    up = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable");
                    if (up != null) up.Update();
                }

                #endregion
            }

            // Code for show data when select answer yes or no on toggle panel based on actionItemVisibilitySource
            SetToggleViewActionVisibilityRadioButtonList(lst);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);//logs exception
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// This handler has no try/catch, so exceptions here are not turned into the error redirect.
    /// </summary>
    protected void surfaceButton_Click(object sender, EventArgs e)
    {
        if (sender is LinkButton)
        {
            switch (((LinkButton)sender).ID)
            {
                case "ApplicantInformation_ApplicantInformation_SBFCandidateReport":
                    //print sbf profile
                    int surfaceId = base.SurfaceApp.recId, itemId = base.SurfaceAppItemId;

                    // Outside the Profiles surface, the report is built for the parent item. Its
                    // id is read from ParentSurfaceItemId, and Rows[0] throws when no row comes
                    // back.
                    if (base.SurfaceApp.name != "Profiles")
                    {
                        itemId = Convert.ToInt32(xData.GetSurfaceQueryItemData(surfaceId, itemId, false).Rows[0]["ParentSurfaceItemId"].ToString());
                        // The parent item's own surfaceId replaces the current one, and if several
                        // records match, the last one is used.
                        foreach (oSurfaceItem item in (List<oSurfaceItem>)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
                            surfaceId = item.surfaceId;
                    }


                    // The report is produced as HTML and then converted to a PDF file.
                    string strHTML = xSurfaceCustomMethod.GenerateSBFProfileReport(surfaceId, itemId);
                    
                    // The name uses the current item id, not the resolved parent id, plus a
                    // timestamp in which "hh" is a 12-hour hour with no AM/PM marker.
                    string strFile = "SBF_" + SurfaceAppItemId + "_" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm") + ".pdf", strPath = HttpContext.Current.Server.MapPath("~/upload/documents/");

                    // Makes sure the upload folder exists before the file is written.
                    utils.validateFolder(strPath);

                    // If conversion fails, the method returns and the postback renders as usual
                    // with no download.
                    if (!utils.ConvertHTMLToPDFFile(strHTML, strPath + strFile)) return;

                    // Clearing drops any page output already buffered, so only the file is sent.
                    Response.Clear();
                    Response.ContentType = "Application/pdf";
                    Response.AppendHeader("Content-Disposition", "attachment; filename=" + strFile);
                    Response.TransmitFile(strPath + strFile);
                    Response.Flush();
                    // SuppressContent keeps the rest of the page from being rendered into the
                    // download.
                    Response.SuppressContent = true;
                    // CompleteRequest skips to the end of the pipeline without the thread abort
                    // that Response.End causes.
                    HttpContext.Current.ApplicationInstance.CompleteRequest();
                    break;
            }
        }
        else if (sender is Button)
        {
            // Progress-save buttons are routed by ID, and every criterion in a part passes that
            // part's section name.
            string btnId = ((Button)sender).ID;
            switch (btnId)
            {
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave":
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave":
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave":
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave":
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave":
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave":
                case "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave":
                    // Setting the active tab keeps the moderation tab open after the postback.
                    base.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER");
                    break;
                case "InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave":
                case "InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave":
                case "InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave":
                    base.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE");
                    break;
                case "InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave":
                    base.ActiveTabPanel = "InternalModeration";
                    PerformSave(false, false, false, true, "InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS");
                    break;
                case "InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration":
                    base.ActiveTabPanel = "InternalModeration";
                    // The final save button passes an empty section name instead of a part's name.
                    PerformSave(false, false, false, true, "");
                    break;

                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave":
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave":
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave":
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave":
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave":
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave":
                case "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave":
                    // External moderation mirrors the internal cases, with its own tab and section
                    // names.
                    base.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER");
                    break;
                case "ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave":
                case "ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave":
                case "ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave":
                    base.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE");
                    break;
                case "ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave":
                    base.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS");
                    break;
                case "ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration":
                    base.ActiveTabPanel = "ExternalModeration";
                    PerformSave(false, false, false, true, "");
                    break;
                // Buttons with any other ID do nothing.
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Stores which image is being edited and opens the upload modal.
    /// </summary>
    protected void surfaceImageEdit_Click(object sender, EventArgs e)
    {
        if (sender is LinkButton) {
            LinkButton lnk = (LinkButton)sender;

            // The item and field ids come from the link's data attributes. An absent attribute
            // stores null in the session.
            Session["surfaceImageItemId"] = lnk.Attributes["data-id"];
            Session["surfaceImageFieldId"] = lnk.Attributes["data-fieldId"];
        }

        // The script is registered for any sender, so the jQuery modal opens even when the sender
        // is not a LinkButton.
        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "modImageUpload", "$('#modImageUpload').modal();", true);
    }
    #endregion
}
