/*
 * Handles server-side change events from the form's picklists, checkboxes, checkbox lists and
 * radio button lists, and updates nearby controls to match the new choice. The dropdown handler
 * picks one of three paths, based on the setup code, the surface app name and the control ID. Each
 * path fills profile boxes, fills a dean box or switches a reason box and its validator. The
 * handler then runs the patient-type and toggle-view helpers and copies lookup-action values into
 * target text boxes. Every handler passes exceptions to the shared handler and redirects to
 * "/error" without ending the response.
 */
using System;
using System.Web.Configuration;
using System.Security.Cryptography;
using System.Collections.Generic;

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : framework_business.ISurfaceBase
{
    #region Events
    /// <summary>
    /// Senders that are not DropDownLists fall through with no effect. Only one of the three
    /// branches runs, but the patient-type, toggle-view and lookup-action steps after them run for
    /// every dropdown.
    /// </summary>
    protected void surfaceDropDownList_SelectedIndexChanged(object sender, EventArgs e)
    {
        #region logic
        try
        {
            if (sender is System.Web.UI.WebControls.DropDownList)
            {

                System.Web.UI.WebControls.DropDownList ddl = (System.Web.UI.WebControls.DropDownList)sender;
                string dropDownId = ddl.ID;
                // The text is later compared against "" to skip empty choices, and it is the value
                // handed to the lookup procedure for matching.
                string ddlText = string.Format("{0}", ddl.SelectedItem.Text);

                // First branch: applies under setup code "STUD-1" on the DeviceManagement app or
                // any app whose name starts with "Mentorship", and only when the control ID ends
                // in "Email".
                if (framework_business.handler.ReturnSetup(false).code == "STUD-1" && (base.SurfaceApp.name == "DeviceManagement" || base.SurfaceApp.name.StartsWith("Mentorship")) && dropDownId.EndsWith("Email"))
                {
                    // A non-numeric value leaves selectedSrcRecId at 0, so it is handled like the
                    // empty choice and clears the linked boxes.
                    Int32 selectedSrcRecId = 0; Int32.TryParse(ddl.SelectedItem.Value, out selectedSrcRecId);
                    //container control
                    if (selectedSrcRecId == 0)
                    {
                        // The dropdown's grandparent is treated as the field container. Its direct
                        // TextBox children ending in "ItemId" are cleared, and for every other
                        // child, the nested TextBoxes whose IDs contain "Profiles" are cleared.
                        foreach (System.Web.UI.Control con in ddl.Parent.Parent.Controls)
                        {
                            if (con is System.Web.UI.WebControls.TextBox && con.ID.EndsWith("ItemId")) { ((System.Web.UI.WebControls.TextBox)con).Text = ""; }
                            else 
                            {
                                foreach (System.Web.UI.Control con1 in con.Controls)
                                {
                                    if (con1 is System.Web.UI.WebControls.TextBox && con1.ID.Contains("Profiles")) { ((System.Web.UI.WebControls.TextBox)con1).Text = ""; }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Every surface named "Profiles" is searched for an item with the selected
                        // record ID. If more than one has data, the later one overwrites the
                        // boxes.
                        foreach (oSurface surf in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", "Profiles", "", "pal_"))
                        {
                            System.Data.DataTable dtCurr = framework_business.xData.GetSurfaceItemData(surf.recId, selectedSrcRecId, false);
                            // Only the first returned row is used for all boxes.
                            if (dtCurr != null && dtCurr.Rows.Count > 0)
                            {
                                //container control
                                foreach (System.Web.UI.Control con in ddl.Parent.Parent.Controls)
                                {
                                    if (con is System.Web.UI.WebControls.TextBox && con.ID.EndsWith("ItemId")) 
                                    { 
                                        System.Web.UI.WebControls.TextBox t1 = (System.Web.UI.WebControls.TextBox)con;
                                        if (dtCurr.Rows[0]["itemID"] != null) t1.Text = dtCurr.Rows[0]["itemID"].ToString(); 
                                    }
                                    else
                                    {
                                        foreach (System.Web.UI.Control con1 in con.Controls)
                                        {
                                            //text controls
                                            if (con1 is System.Web.UI.WebControls.TextBox && con1.ID.Contains("Profiles")) 
                                            {
                                                System.Web.UI.WebControls.TextBox t = (System.Web.UI.WebControls.TextBox)con1;
                                                // Boxes ending in "ItemId" take the row's itemID,
                                                // and all other Profiles boxes are filled by
                                                // matching a column name suffix.
                                                if (t.ID.EndsWith("ItemId") && dtCurr.Rows[0]["itemID"] != null) t.Text = dtCurr.Rows[0]["itemID"].ToString();
                                                else
                                                {
                                                    // Example: box "Form_ProfilesPhone" yields
                                                    // "ProfilesPhone", then "Phone", then "_Phone",
                                                    // which matches a column such as "Profiles_Phone".
                                                    // Every column ending in the suffix is written in
                                                    // turn, so the last match wins.
                                                    string columnName = "_" + t.ID.Substring(t.ID.LastIndexOf("_") + 1).Replace("Profiles", "");
                                                    foreach (System.Data.DataColumn c in dtCurr.Columns)
                                                    {
                                                        if (c.ColumnName.EndsWith(columnName)) t.Text = dtCurr.Rows[0][c].ToString();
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
                else if (framework_business.handler.ReturnSetup(false).code == "STUD-1" && base.SurfaceApp.name == "Profiles" && dropDownId.EndsWith("_School"))
                {
                    // Second branch: the School picklist on the Profiles app under setup code
                    // "STUD-1". It looks up the dean for the chosen school.
                    Int32 idSelectedCurrObj = 0;
                    Int32.TryParse(ddl.SelectedItem.Value, out idSelectedCurrObj);

                    oUser currUser = new oUser();
                    // When no verified "user" session entry exists, a new oUser is used and its
                    // recId goes to the query.
                    if (framework_library.utils.verifySession("user")) currUser = ((oUser)Session["user"]);

                    // Stays empty when nothing is chosen or no school matches, so the dean box is
                    // cleared in those cases.
                    string dean = "";

                    if (idSelectedCurrObj > 0)
                    {
                        string ddlCurrText = ddl.SelectedItem.Text;
                        //get the school setup functions..
                        foreach (oSurface surface in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "surface", "School Setup", "", "pal_"))
                        {
                            System.Data.DataTable dtInvestigator = framework_business.xData.GetSurfaceQueryDataPaged(surface.recId, 0, 100, "", "", currUser.recId, 0, "", false, false);
                            System.Data.DataColumn dataColSchool = null; System.Data.DataColumn dataColDean = null;
                            // Columns are chosen by name suffix, and the last one ending in
                            // "School" wins. Because of the else-if, a column ending in "School"
                            // can never serve as the dean column.
                            foreach (System.Data.DataColumn column in dtInvestigator.Columns)
                            {
                                if (column.ColumnName.EndsWith("School"))
                                    dataColSchool = column;
                                else if (column.ColumnName.EndsWith("Dean")) dataColDean = column;
                            }
                            
                            if (dataColSchool != null && dataColDean != null) foreach (System.Data.DataRow dr in dtInvestigator.Rows)
                                {
                                    // Rows are matched on the displayed school text, not on the
                                    // selected ID. When several rows match, the last row's dean is
                                    // kept.
                                    if (dr[dataColSchool].ToString() == ddlCurrText)
                                    {
                                        dean = dr[dataColDean].ToString();
                                    }
                                }
                        }
                    }

                    // This search starts one level higher than the email branch, at the
                    // great-grandparent. It finds containers ending in "_ProfilesDean", then looks
                    // two levels down for TextBoxes whose IDs contain both "Profiles" and "Dean".
                    foreach (System.Web.UI.Control container in ddl.Parent.Parent.Parent.Controls)
                    {
                        // Generated controls can have a null ID, so the null check keeps EndsWith
                        // from throwing.
                        if (container.ID != null && container.ID.EndsWith("_ProfilesDean"))
                        {
                            foreach (System.Web.UI.Control ctrl in container.Controls)
                            {
                                foreach(System.Web.UI.Control ctrl1 in ctrl.Controls)
                                {
                                    if (ctrl1 is System.Web.UI.WebControls.TextBox && ctrl1.ID.Contains("Profiles") && ctrl1.ID.Contains("Dean")) ((System.Web.UI.WebControls.TextBox)ctrl1).Text = dean;
                                } 
                            }
                        }
                    }

                }
                else if (ddl.Parent.FindControl("reason" + dropDownId) != null)
                {
                    // Third branch: any dropdown that has a sibling named "reason" plus its ID.
                    // The box is found among the dropdown's siblings, while the validator is found
                    // anywhere in the form panel by "req" plus the ID.
                    System.Web.UI.WebControls.TextBox txtReason = (System.Web.UI.WebControls.TextBox)ddl.Parent.FindControl("reason" + dropDownId);
                    System.Web.UI.WebControls.RequiredFieldValidator reqReason = (System.Web.UI.WebControls.RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + dropDownId);

                    string idString = ddl.SelectedItem.Value;

                    // Value "0" is the empty choice, so the reason box is disabled and emptied
                    // without touching the validator.
                    if (txtReason != null && idString == "0")
                    {
                        txtReason.Enabled = false;
                        txtReason.Text = "";
                    }
                    else
                    {
                        // Loads the lookups whose recId equals the selected value. If none is
                        // found, the box and validator keep their current state.
                        foreach (oSurfaceLookup lookup in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", idString))
                        {
                            if (lookup.wantsReason)
                            {
                                txtReason.Enabled = true;
                                // The validator is pointed at the reason box and enabled only when
                                // a reason is wanted; it is switched off on the other path.
                                if (reqReason != null)
                                {
                                    reqReason.ControlToValidate = txtReason.ID;
                                    reqReason.Enabled = true;
                                }

                                // Places the cursor in the reason box after the postback so the
                                // user can type the required reason.
                                txtReason.Focus();
                            }
                            else
                            {
                                txtReason.Enabled = false;
                                txtReason.Text = "";
                                if (reqReason != null) reqReason.Enabled = false;
                            }
                        }
                    }
                }

                // The patient-type logic runs for only this one field ID, while the toggle-view
                // helper runs for every dropdown.
                if (ddl.ID == "PatientType_PatientType_PatientType") SetPatientType("PatientType_PatientType_PatientType");
                SetToggleViewActionVisibilityPicklist(ddl);

                // Lookup actions run only for a real selection whose text is not empty.
                if (ddl.SelectedItem.Value != "0" && ddlText != "")
                {
                    // Finds the field definitions named after the dropdown ID. For each one, it
                    // finds every field whose actionType is Lookup, whose action is 19 and whose
                    // actionSource is that field's recId, with criteria names and values passed as
                    // matching comma-separated lists.
                    foreach (oSurfaceField sourceField in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", ddl.ID))
                    {
                        foreach (oSurfaceField targetField in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "actionType,action,actionSource", String.Format("{0},{1},{2}", (Int32)framework_business.pNums.ActionType.Lookup, 19, sourceField.recId)))
                        {
                            List<framework_library.oDynamicParam> paramColl = new List<framework_library.oDynamicParam>();

                            framework_library.oDynamicParam param1 = new framework_library.oDynamicParam();
                            // The procedure receives the target field's ID, item ID 0 and the
                            // chosen text. For example, choosing "Yes" sends
                            // unsavedItemValueToMatch = "Yes".
                            param1.paramDisplayName = "surfaceFieldId"; param1.paramObject = targetField.recId; paramColl.Add(param1);
                            framework_library.oDynamicParam param2 = new framework_library.oDynamicParam();
                            param2.paramDisplayName = "surfaceItemId"; param2.paramObject = 0; paramColl.Add(param2);
                            framework_library.oDynamicParam param3 = new framework_library.oDynamicParam();
                            param3.paramDisplayName = "unsavedItemValueToMatch"; param3.paramObject = ddlText; paramColl.Add(param3);

                            System.Data.DataTable dt = framework_business.xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", paramColl);
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                // Only the first cell of the first row is used. It goes into the
                                // text box whose ID equals the target field's name, and nothing is
                                // written if no such box exists.
                                string newDdlText = dt.Rows[0][0].ToString();

                                System.Web.UI.WebControls.TextBox txtNewVal = (System.Web.UI.WebControls.TextBox)(pnlSurfaceForm.FindControl(targetField.surfaceFieldName));
                                if (txtNewVal != null) txtNewVal.Text = newDdlText;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e1) { framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, e1, Session["user"], true); Response.Redirect("/error", false); }
        #endregion logic
    }
    /// <summary>
    /// Only this one checkbox has behaviour here: it shows or hides the employer-details block,
    /// found by the "divv" prefix (the radio handler uses "divf"). Any other checkbox does nothing.
    /// </summary>
    protected void surfaceCheckbox_OnCheckedChanged(object sender, EventArgs e)
    {
        #region logic
        try
        {
            System.Web.UI.WebControls.CheckBox chk = (System.Web.UI.WebControls.CheckBox)sender;
            if (chk.ID == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryonDuty")
            {
                System.Web.UI.Control div = pnlSurfaceForm.FindControl("divvPatientInformation_EmployerDetailsInjuryonDuty");
                if (div != null) div.Visible = chk.Checked;
            }
        }
        catch (Exception e1) { framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, e1, Session["user"], true); Response.Redirect("/error", false); }
        #endregion logic
    }
    /// <summary>
    /// A checkbox in a list may have a partner box whose ID is the checkbox ID plus "Text".
    /// Checking enables it, and unchecking disables and empties it so no old text is kept.
    /// </summary>
    protected void surfaceCheckboxList_OnCheckedChanged(object sender, EventArgs e)
    {
        #region logic
        try
        {
            if (sender is System.Web.UI.WebControls.CheckBox)
            {
                System.Web.UI.WebControls.CheckBox chk = (System.Web.UI.WebControls.CheckBox)sender;
                System.Web.UI.WebControls.TextBox txt = (System.Web.UI.WebControls.TextBox)chk.Parent.FindControl(chk.ID + "Text");
                if (txt != null)
                {
                    txt.Enabled = chk.Checked;
                    if (txt.Enabled == false) txt.Text = "";
                }

                // Toggle-view visibility is applied for every checkbox, whether or not a partner
                // box exists.
                SetToggleViewActionVisibilityCheckboxList(chk);
            }
        }
        catch (Exception e1) { framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, e1, Session["user"], true); Response.Redirect("/error", false); }
        #endregion logic
    }
    /// <summary>
    /// Unlike the dropdown handler, this one casts the sender without a type check and does not
    /// treat value "0" specially. Reason handling and the injury-on-duty toggles happen only inside
    /// the lookup loop, so when no lookup is found, neither runs.
    /// </summary>
    protected void surfaceRadioButtonList_SelectedIndexChanged(object sender, EventArgs e)
    {
        #region logic
        try
        {

            System.Web.UI.WebControls.RadioButtonList rdoList = (System.Web.UI.WebControls.RadioButtonList)sender;
            string dropDownId = rdoList.ID;

            string ddlText = string.Format("{0}", rdoList.SelectedItem.Text);

            // Without a reason box the lookup branches leave the reason handling out.
            System.Web.UI.WebControls.TextBox txtReason = (System.Web.UI.WebControls.TextBox)rdoList.Parent.FindControl("reason" + dropDownId);
            System.Web.UI.WebControls.RequiredFieldValidator reqReason = (System.Web.UI.WebControls.RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + dropDownId);

            string idString = rdoList.SelectedItem.Value;

            // Because the toggles sit inside this loop, they run once for each lookup returned.
            foreach (oSurfaceLookup lookup in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", idString))
            {
                if (txtReason != null && lookup.wantsReason) 
                {
                    txtReason.Enabled = true;
                    if (reqReason != null)
                    {
                        reqReason.ControlToValidate = txtReason.ID;
                        reqReason.Enabled = true;
                    }

                    txtReason.Focus(); 
                }
                else if (txtReason != null) 
                {
                    txtReason.Text = ""; 
                    txtReason.Enabled = false;
                    if(reqReason != null)
                    reqReason.Enabled = false;
                }

                
                // The ID is compared in lower case, so its casing does not affect the match.
                if (dropDownId.ToLower() == "patientinformation_personresponsibleforaccountpaymentmainmemberofmedicalaid_injuryonduty")
                {
                    System.Web.UI.Control div = pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty");
                    // "Yes" shows the employer section and "No" shows the medical aid section, and
                    // any other text hides both. Each change is followed by Update on its
                    // UpdatePanel so a partial postback redraws that area.
                    if (div != null) div.Visible = ddlText == "Yes";
                    System.Web.UI.UpdatePanel up = ((System.Web.UI.UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty"));
                    if (up != null) up.Update();

                    if (ddlText == "Yes")
                    {
                        System.Web.UI.WebControls.DropDownList ddl = (System.Web.UI.WebControls.DropDownList)pnlSurfaceForm.FindControl("PatientInformation_MedicalAidIfapplicable_MedicalAidSchemeName");
                        // "Yes" preselects the workers' compensation scheme; this is skipped when
                        // the list has no item with exactly that text.
                        if (ddl != null && ddl.Items.FindByText("Workmans Compensation Accident") != null) ddl.SelectedValue = ddl.Items.FindByText("Workmans Compensation Accident").Value;
                    }
                    System.Web.UI.Control divM = pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable");
                    if (divM != null) divM.Visible = ddlText == "No";
                    System.Web.UI.UpdatePanel upM = ((System.Web.UI.UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable"));
                    if (upM != null) upM.Update();
                }
            }

            // Runs after the loop, so toggle-view visibility is applied even when no lookup
            // matched the selection.
            SetToggleViewActionVisibilityRadioButtonList(rdoList);
           
        }
        catch (Exception e1) { framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, e1, Session["user"], true); Response.Redirect("/error", false); }
        #endregion logic
    }
    #endregion events
}
