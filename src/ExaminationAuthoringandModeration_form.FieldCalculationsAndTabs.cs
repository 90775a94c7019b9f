/*
 * Helpers for a surface form page. They clear bulk-update inputs, fill derived fields (age,
 * birthday from an ID number, lookup bands, room counts), switch patient-specific controls, bind
 * the compare dropdowns, start a new item and drive the wizard tab display. Controls are found by
 * composed ID strings such as "bulk_" or "li_f" plus a field name, so these methods depend on the
 * form builder using the same naming. State is shared through Session ("PatientType", "user") and
 * page properties such as SurfaceApp, SurfaceAppItem and ActiveTabPanel; SetPatientType writes the
 * value that SetCustomVisible then reads. Many methods catch every exception, log it and redirect
 * to the error page without ending the response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Reflection;
using System.Data;

using System.Net.Mail;
using Telerik.Web.UI;

using framework_business;
using framework_library;
using static framework_business.pNums;
using oModule = framework_business.oModule;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : ISurfaceBase
{

    #region "Variables"

	#endregion

	#region "Page Events"

    #endregion

    #region "Methods"


    /// <summary>
    /// Clear all Bulk Update Form fields
    /// </summary>
    /// <param name="bulkFields">List of fields included in the Bulk Update Form</param>
    private void ClearBulkUpdate(ArrayList bulkFields)
    {

        // Resets each bulk-update input to empty so the next bulk edit starts blank. Inputs are
        // looked up in pnlBulkUpdate as "bulk_" plus the field name, and the null checks skip
        // fields whose control was never rendered.
        try
        {

            foreach (oSurfaceField field in bulkFields)
            {
                // Form and option fields are passed over before the type switch, so no "bulk_"
                // control is looked up for them.
                if (field.surfaceFieldTypeId == FieldType.fieldForm.GetHashCode()
                    || field.surfaceFieldTypeId == FieldType.fieldOption.GetHashCode())
                    continue;

                // The stored type id is cast back to the FieldType enum. Types with no case here,
                // such as text or date fields, fall to default and keep their values.
                switch ((FieldType)Enum.ToObject(typeof(FieldType), field.surfaceFieldTypeId))
                {

                    case FieldType.fieldTextarea:

                        TextBox txt = (TextBox)pnlBulkUpdate.FindControl("bulk_" + field.surfaceFieldName);
                        if (txt != null) txt.Text = "";

                        break;

                    case FieldType.fieldNumber:

                        TextBox txtNumber = (TextBox)pnlBulkUpdate.FindControl("bulk_" + field.surfaceFieldName);
                        if (txtNumber != null) txtNumber.Text = "";

                        break;

                    // Dropdowns are reset with ClearSelection rather than emptied, so their bound
                    // item lists stay in place.
                    case FieldType.fieldSelect:

                        DropDownList list = (DropDownList)pnlBulkUpdate.FindControl("bulk_" + field.surfaceFieldName);
                        if (list != null) list.ClearSelection();

                        break;

                    case FieldType.fieldRepeat:

                        TextBox rep = (TextBox)pnlBulkUpdate.FindControl("bulk_" + field.surfaceFieldName);
                        if (rep != null) rep.Text = "";

                        break;

                    default:
                        break;
                }
            }

        }
        catch (Exception ex)
        {

            // Logs the failure with the method name and the session user. Passing false to
            // Redirect lets the request continue instead of aborting it, so control returns to the
            // caller after this block.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);

        }

    }

    /// <summary>
    /// Calculate Age
    /// </summary>
    private void CalculateAge(String sourceID, String destinationID)
    {
        oAge age = new oAge();

        // Both boxes come from pnlSurfaceForm using the IDs the caller passes. The age is written
        // only when the source holds text and the destination exists, so a blank date leaves the
        // destination unchanged.
        TextBox sourceTXT = (TextBox)pnlSurfaceForm.FindControl(sourceID);
        TextBox destTXT = (TextBox)pnlSurfaceForm.FindControl(destinationID);

        if (sourceTXT != null && sourceTXT.Text != string.Empty && destTXT != null)
        {

            // The text is parsed by utils.formatStringToDate and measured against the current
            // server time. Only whole years are written: a birth date 30 years and 11 months ago
            // gives "30".
            age = utils.FormatAge(utils.formatStringToDate(sourceTXT.Text), DateTime.Now);
            destTXT.Text = age.years.ToString();

        }
    }

    /// <summary>
    /// Calculate Lookup Value
    /// </summary>
    private String CalculateLookup(oSurfaceField lookupField, decimal sourceValue)
    {
        // Returns the Lookup text of the band that sourceValue falls in. The result stays empty
        // when no band matches, the lookup id is not positive, a column is missing or an error
        // occurs.
        String outValue = "";

        try
        {

            int lookupID = 0;
            // actionValue holds the id of the surface whose rows form the band table. A
            // non-numeric value leaves lookupID at 0, so the whole lookup is skipped.
            int.TryParse(lookupField.actionValue, out lookupID);

            if (lookupID > 0)
            {
                // Get list of lookups
                DataTable lookupData = xData.GetSurfaceDataAll(lookupID);

                // Remove surface ID from column name
                foreach (DataColumn dc in lookupData.Columns)
                {
                    // Column names come back with a surface-specific prefix. Any column ending in
                    // "_Bottom", "_Top" or "_Lookup" is renamed to the bare name, and the next
                    // check requires all three.
                    if (dc.ColumnName.EndsWith("_Bottom"))
                        dc.ColumnName = "Bottom";
                    else if (dc.ColumnName.EndsWith("_Top"))
                        dc.ColumnName = "Top";
                    else if (dc.ColumnName.EndsWith("_Lookup"))
                        dc.ColumnName = "Lookup";
                }

                if (lookupData.Columns["Bottom"] != null && lookupData.Columns["Top"] != null && lookupData.Columns["Lookup"] != null)
                {

                    // Rows are read from a copy sorted by Bottom, so the first row is the lowest
                    // band and the last row the highest.
                    lookupData.DefaultView.Sort = "Bottom";

                    // Loop through values
                    int counter = 0;
                    foreach (DataRow dataRow in lookupData.DefaultView.ToTable().Rows)
                    {

                        decimal bottom;
                        decimal top;

                        // The first row is accepted even when its Bottom is not a number. Together
                        // with the Top rule below, this makes it an open-ended lowest band.
                        if (decimal.TryParse(dataRow["Bottom"].ToString(), out bottom) || counter == 0)
                        {

                            // The last row is accepted even when its Top is not a number, so it
                            // matches everything from its Bottom upward.
                            if (decimal.TryParse(dataRow["Top"].ToString(), out top) || counter == (lookupData.Rows.Count - 1))
                            {

                                // Example with bands (0–10 "A"), (11–20 "B"), (21–blank "C"). A
                                // value of 5 matches row 0 because 5 <= 10. A value of 15 misses
                                // row 0 and falls in [11,20], returning "B". A value of 50 misses
                                // rows 0 and 1, then on the last row 50 >= 21 returns "C". Both
                                // band ends are inclusive.
                                if (counter == 0)
                                {
                                    if (sourceValue <= top)
                                    {
                                        outValue = dataRow["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (counter == (lookupData.Rows.Count - 1))
                                {
                                    if (sourceValue >= bottom)
                                    {
                                        outValue = dataRow["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (sourceValue >= bottom && sourceValue <= top)
                                {
                                    outValue = dataRow["Lookup"].ToString();
                                    break;
                                }

                                // counter marks the row position for the first-row and last-row
                                // checks. It advances only for rows that passed both parse tests
                                // above.
                                counter++;
                            }
                        }
                    }

                }

            }
        }
        catch (Exception ex)
        {

            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);

        }

        // After an exception the redirect is already queued, but the empty default is still
        // returned to the caller.
        return outValue;

    }

    /// <summary>
    /// Calculate Lookup Value
    /// </summary>
    private String CalculateLookup(DataRow lookupFieldRow, decimal sourceValue)
    {
        // Runs the same band search as the overload above, but reads the lookup surface id from
        // the "actionValue" column of a data row instead of an oSurfaceField. Keep the two
        // overloads in step when changing the band rules.
        String outValue = "";

        try
        {

            int lookupID = 0;
            int.TryParse(lookupFieldRow["actionValue"].ToString(), out lookupID);

            if (lookupID > 0)
            {
                // Get list of lookups
                DataTable lookupData = xData.GetSurfaceDataAll(lookupID);

                // Remove surface ID from column name
                foreach (DataColumn dc in lookupData.Columns)
                {
                    // As above, the surface-specific prefixes are stripped so the band columns can
                    // be read by fixed names.
                    if (dc.ColumnName.EndsWith("_Bottom"))
                        dc.ColumnName = "Bottom";
                    else if (dc.ColumnName.EndsWith("_Top"))
                        dc.ColumnName = "Top";
                    else if (dc.ColumnName.EndsWith("_Lookup"))
                        dc.ColumnName = "Lookup";
                }

                if (lookupData.Columns["Bottom"] != null && lookupData.Columns["Top"] != null && lookupData.Columns["Lookup"] != null)
                {

                    lookupData.DefaultView.Sort = "Bottom";

                    // Loop through values
                    int counter = 0;
                    foreach (DataRow dataRow in lookupData.DefaultView.ToTable().Rows)
                    {

                        decimal bottom;
                        decimal top;

                        // As in the other overload, an unparseable Bottom is tolerated only on the
                        // first row.
                        if (decimal.TryParse(dataRow["Bottom"].ToString(), out bottom) || counter == 0)
                        {

                            // An unparseable Top is tolerated only on the last row.
                            if (decimal.TryParse(dataRow["Top"].ToString(), out top) || counter == (lookupData.Rows.Count - 1))
                            {

                                // The first row checks only the upper bound, the last row only the
                                // lower bound, and middle rows check both ends inclusively.
                                if (counter == 0)
                                {
                                    if (sourceValue <= top)
                                    {
                                        outValue = dataRow["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (counter == (lookupData.Rows.Count - 1))
                                {
                                    if (sourceValue >= bottom)
                                    {
                                        outValue = dataRow["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (sourceValue >= bottom && sourceValue <= top)
                                {
                                    outValue = dataRow["Lookup"].ToString();
                                    break;
                                }

                                counter++;
                            }
                        }
                    }

                }

            }
        }
        catch (Exception ex)
        {

            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);

        }

        // An empty string means no band matched or the lookup could not run.
        return outValue;

    }
    /// <summary>
    /// Saves the patient type chosen in the source dropdown to Session, then immediately reapplies
    /// control visibility for it.
    /// </summary>
    private void SetPatientType(String sourceID)
    {
        try
        {

            DropDownList sourceList = (DropDownList)pnlSurfaceForm.FindControl(sourceID);
            if (sourceList != null)
            {
                // Any selected text containing "Adult" stores 1; every other selection stores 2.
                // SetCustomVisible compares this number with oUtils.patientTypes.
                if (sourceList.SelectedItem.Text.Contains("Adult"))
                    Session["PatientType"] = 1; //Adult
                else
                    Session["PatientType"] = 2; //Baby


                // Visibility is recalculated right after the Session write, so this request
                // already renders the matching fields.
                SetCustomVisible();

            }

        }
        catch (Exception ex)
        {

            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);

        }
    }
    /// <summary>
    /// Copies the count linked to the chosen room type into the count box that belongs to the given
    /// dropdown.
    /// </summary>
    private void SetRoomTypeCountTextField(DropDownList list)
    {
        string roomType_id = list.SelectedValue.ToString();
        // The selected value is used as the recId of an oSurfaceLookup row, and that row's
        // CustomCode is the count to copy.
        DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookup), "recId", roomType_id);
        if(utils.TableIsValid(dt))
        {
            // A blank or whitespace CustomCode falls back to "1". For example, a room type with an
            // empty CustomCode yields a count of 1.
            string value = string.IsNullOrWhiteSpace(dt.Rows[0]["CustomCode"].ToString()) ? "1" : dt.Rows[0]["CustomCode"].ToString();
            // The dropdown ID chooses the target box. An ID not listed here leaves every box
            // unchanged, and a missing target box ends the method without writing.
            switch(list.ID)
            {
                case "Bedrooms_Bedrooms_BedroomTypes":
                    {
                        TextBox txt = (TextBox)pnlSurfaceForm.FindControl("Bedrooms_Bedrooms_Count");
                        if (txt == null)
                            return;
                        txt.Text = value;
                        break;
                    }
                case "Bathrooms_Bathrooms_BathroomTypes":
                    {
                        // The bathroom dropdown writes to this PropertySetup-named box, so
                        // renaming either control means changing this case.
                        TextBox txt = (TextBox)pnlSurfaceForm.FindControl("PropertySetup_PropertySetupGroup_Count");
                        if (txt == null)
                            return;
                        txt.Text = value;
                        break;
                    }
                case "ReceptionRooms_ReceptionRooms_ReceptionRoomTypes":
                    {
                        TextBox txt = (TextBox)pnlSurfaceForm.FindControl("ReceptionRooms_ReceptionsRooms_Count");
                        if (txt == null)
                            return;
                        txt.Text = value;
                        break;
                    }
                case "Garages_Garages_Garages":
                    {
                        TextBox txt = (TextBox)pnlSurfaceForm.FindControl("Garages_Garages_Count");
                        if (txt == null)
                            return;
                        txt.Text = value;
                        break;
                    }
                case "OtherRooms_OtherRooms_OtherRoomTypes":
                    {
                        TextBox txt = (TextBox)pnlSurfaceForm.FindControl("OtherRooms_OtherRooms_Count");
                        if (txt != null)
                            txt.Text = value;
                        break;
                    }
            }
            
        }
    }
    /// <summary>
    /// Fills the destination box with the birth date that utils.FormatBirthdayFromID derives from
    /// the source text, formatted as day/month/year, e.g. "05/03/1990".
    /// </summary>
    private void CalculatebirthdayFromID(String sourceID, String destinationID)
    {
        oAge age = new oAge();

        TextBox sourceTXT = (TextBox)pnlSurfaceForm.FindControl(sourceID);
        TextBox destTXT = (TextBox)pnlSurfaceForm.FindControl(destinationID);

        // Unlike CalculateAge there is no empty-text check; the source text is passed on whenever
        // both boxes exist.
        if (sourceTXT != null && destTXT != null)

            destTXT.Text = utils.FormatBirthdayFromID(sourceTXT.Text).ToString("dd/MM/yyyy");

    }
    /// <summary>
    /// Keep the correct tab selected that was selected when the user clicked on the Edit button
    /// </summary>
    /// <param name="repeater">The Repeater that rendered the grid tabs on the form</param>
    private void KeepSelectedGridTab(Repeater repeater)
    {
        // Only tabbed main grids need their tab restored, and without a loaded SurfaceApp there is
        // no tab list to search.
        if (SurfaceApp != null && MainGridOptions.isTabbed)
        {
            // The repeater ID is "rpt" followed by the grid field's recId, so "rpt42" gives 42. An
            // ID in any other form makes int.Parse throw, and this method has no handler of its
            // own.
            int fieldGridId = int.Parse(repeater.ID.Replace("rpt", ""));

            // Fetches the surface's active top-level form fields (parentId 0) in sequence order,
            // the same order the tab strip lists them.
            ArrayList fieldTabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + FieldType.fieldForm.GetHashCode(), "sequence");

            int tabCount = 0;
            foreach (oSurfaceField field in fieldTabs) 
            {
                tabCount++;
                if (field.recId == fieldGridId)
                {
                    // tabCount is 1-based but jQuery's :eq is 0-based, so the third tab becomes
                    // li:eq(2). The registered script shows that tab through Bootstrap's tab call
                    // once the page loads.
                    string jsCode = "$('#gSurfaceTabs li:eq(" + (tabCount - 1) + ") a').tab('show');";
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "ClickGridTab", jsCode, true);

                    break;
                }
            }
        }
    }

    #region "Modal Methods"

    /// <summary>
    /// Builds the surface app template from the control of the wizard system module. Because the
    /// method is static, controlPath and surfacePath must also be static members of this class.
    /// </summary>
    static void BuildControl(framework_business.oSurface surface)
    {
        // Get wizard module
        ArrayList modules = xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", ((int)utils.systemModules.wizard).ToString());

        // Get module control
        foreach (oModule module in modules)
            surfaceHandler.BuildSurfaceAppTemplate(surface, controlPath + module.control, surfacePath);

    }

    #endregion

    /// <summary>
    /// Resets the form to a blank item for the current surface and shows it. If the exam-number
    /// check finds no codes left for the user, a message modal is shown instead.
    /// </summary>
    void NewItem()
    {
        // Get surface attributes
        oSurface surface = SurfaceApp;

        // The current item and its id are cleared before the blank form is built, so the form no
        // longer refers to a previously opened item.
        SurfaceAppItem = null;
        SurfaceAppItemId = 0;

        // Reset active tab
        ActiveTabPanel = String.Empty;

        // Build item attributes
        oSurfaceItem item = new oSurfaceItem();
        item.surfaceId = surface.recId; // Surface id

        // check exam numbers
        bool exam_noFound = false;
        // The exam-number check runs only when the setup code equals "STUD-1". It then runs once
        // for each active button field of this surface whose action is srtAddLinkAutoNo.
        if (handler.ReturnSetup().code == "STUD-1")
			foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId,actionType", item.surfaceId + ",1," + FieldType.fieldButton.GetHashCode() + "," + (int)sysUserActions.srtAddLinkAutoNo, ""))
				{
					// The current user's recId is sent to the stored procedure; with no user in
					// Session, 0 is sent.
					int userId = 0;
					if (utils.verifySession("user"))
						userId = ((oUser)(Session["user"])).recId;
					List<oDynamicParam> param = new List<oDynamicParam>();
					oDynamicParam p = new oDynamicParam();
					p.paramDisplayName = "userId";
					p.paramObject = userId;
					param.Add(p);
					// The procedure returns the next item code for that user. An empty table means
					// none are left.
					DataTable exam_no_adv = xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId", param);
					if(exam_no_adv.Rows.Count == 0)
					{
						// The message is written into this control's clean-up modal labels. If
						// either label is missing, the modal still opens but keeps its previous
						// text.
						Label lblModCleanTitle = (Label)this.FindControl("lblModCleanTitle");
						Literal litModCleanBody = (Literal)this.FindControl("litModCleanBody");
						if (lblModCleanTitle != null && litModCleanBody != null)
						{
							lblModCleanTitle.Text = "All Exam Numbers used";
							StringBuilder sb = new StringBuilder();
							sb.AppendLine("Please note that there are no more Exam Numbers available to your user profile. Please contact Anna or Beth to re-issue Exam Numbers to your profile.");
							litModCleanBody.Text = sb.ToString();
						}
						exam_noFound = true;
						// The modal id carries the surface name, so each surface opens its own
						// dialog. Every matching button uses the same script key, and a key is
						// registered only once per page type.
						ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showModClean", "$('#modClean" + SurfaceApp.name + "').modal();", true);
					}
				}



		// When no code is available the form is neither populated nor shown, so the user sees only
		// the message modal.
		if (!exam_noFound)
		{
			// Published surfaces are filled by PopulateSurfaceFormCustom and unpublished ones by
			// PopulateSurfaceForm; both receive the new item and the same true flag.
			if (SurfaceApp.isPublished)
				PopulateSurfaceFormCustom(item, true);
			else
				PopulateSurfaceForm(item, true);

			TogglePanels("pnlSurfaceForm");

			// Modal surfaces also open the form dialog on page load, using an id suffixed with the
			// surface name.
			if (SurfaceApp.isModal)
				ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
		}

    }
    /// <summary>
    /// Shows adult-only or baby-only patient fields according to the "PatientType" value in
    /// Session, then refreshes the panels that hold them. Without that Session value, nothing
    /// changes.
    /// </summary>
    private void SetCustomVisible()
    {
        try
        {

            if (utils.verifySession("PatientType"))
            {
                // isAdult and isBaby compare the stored number with pat_1 and pat_2. A value
                // matching neither makes both false, which hides every listed control that exists.
                bool isAdult = Convert.ToInt32(Session["PatientType"].ToString()) == (int)oUtils.patientTypes.pat_1;
                bool isBaby = Convert.ToInt32(Session["PatientType"].ToString()) == (int)oUtils.patientTypes.pat_2;
                int patientType = Convert.ToInt32(Session["PatientType"].ToString());


                Control ctl;

                //Patient Information
                ctl = this.FindControl("srtPatientInformation_PatientDetails_IDPassportNumber");
                // Each control is looked up by its generated ID and skipped if absent, so this
                // list can name fields that a given form does not render.
                if (ctl != null) ctl.Visible = isAdult;

                ctl = this.FindControl("srtPatientInformation_PatientDetails_TelephoneH");
                if (ctl != null) ctl.Visible = isAdult;

                ctl = this.FindControl("srtPatientInformation_PatientDetails_TelephoneW");
                if (ctl != null) ctl.Visible = isAdult;

                ctl = this.FindControl("srtPatientInformation_PatientDetails_EmailAddress");
                if (ctl != null) ctl.Visible = isAdult;

                ctl = this.FindControl("srtPatientInformation_PatientDetails_NumberofChildren");
                if (ctl != null) ctl.Visible = isAdult;

                ctl = this.FindControl("srtPatientInformation_PatientDetails_AgesofChildren");
                if (ctl != null) ctl.Visible = isAdult;

                ctl = this.FindControl("srtPatientInformation_PatientDetails_EmployerName");
                if (ctl != null) ctl.Visible = isAdult;

                ctl = this.FindControl("srtPatientInformation_PatientDetails_Occupation");
                if (ctl != null) ctl.Visible = isAdult;


                ctl = this.FindControl("srtPatientInformation_PatientDetails_Age");
                if (ctl != null) ctl.Visible = isBaby;

                ctl = this.FindControl("srtPatientInformation_PatientDetails_BirthHeightcm");
                if (ctl != null) ctl.Visible = isBaby;

                ctl = this.FindControl("srtPatientInformation_PatientDetails_BirthWeightkg");
                if (ctl != null) ctl.Visible = isBaby;

                ctl = this.FindControl("srtPatientInformation_PatientDetails_CurrentHeightcm");
                if (ctl != null) ctl.Visible = isBaby;

                ctl = this.FindControl("srtPatientInformation_PatientDetails_CurrentWeightkg");
                if (ctl != null) ctl.Visible = isBaby;

                ctl = this.FindControl("srtPatientInformation_PatientDetails_Placeholder");
                if (ctl != null) ctl.Visible = isBaby;

                // Mother's Details
                ctl = this.FindControl("divfPatientInformation_MotherDetails");
                // The mother and father sections are toggled as whole "divf" containers rather
                // than field by field.
                if (ctl != null) ctl.Visible = isBaby;

                // Father's Details
                ctl = this.FindControl("divfPatientInformation_FatherDetails");
                if (ctl != null) ctl.Visible = isBaby;

                // Spouse Details
                ctl = this.FindControl("divfPatientInformation_SpouseDetailsifapplicable");
                // Spouse details follow the adult flag, so they are hidden for babies.
                if (ctl != null) ctl.Visible = isAdult;


                // Person Responsible For Account Payment
                ctl = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromPatient");
                if (ctl != null) ctl.Visible = isAdult;

                ctl = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromSpouse");
                if (ctl != null) ctl.Visible = isAdult;

                ctl = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromMother");
                // The copy-from buttons offer mother and father as sources for babies, and patient
                // and spouse as sources for adults.
                if (ctl != null) ctl.Visible = isBaby;

                ctl = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromFather");
                if (ctl != null) ctl.Visible = isBaby;
                


                // Emergency Contact
                ctl = this.FindControl("srtPatientInformation_EmergencyContact_CopyFromSpouse");
                if (ctl != null) ctl.Visible = isAdult;

                ctl = this.FindControl("srtPatientInformation_EmergencyContact_CopyFromMother");
                if (ctl != null) ctl.Visible = isBaby;

                ctl = this.FindControl("srtPatientInformation_EmergencyContact_CopyFromFather");
                if (ctl != null) ctl.Visible = isBaby;

                //Update Panels
                if (this.FindControl("upPatientInformation_PatientDetails") != null)
                    ((UpdatePanel)this.FindControl("upPatientInformation_PatientDetails")).Update();

                // Calling Update on each panel makes a partial postback re-render it, so the
                // visibility changes above reach the browser even when only the dropdown's panel
                // posted back.
                if (this.FindControl("upPatientInformation_SpouseDetailsifapplicable") != null)
                    ((UpdatePanel)this.FindControl("upPatientInformation_SpouseDetailsifapplicable")).Update();

                if (this.FindControl("upPatientInformation_FatherDetails") != null)
                    ((UpdatePanel)this.FindControl("upPatientInformation_FatherDetails")).Update();

                if (this.FindControl("upPatientInformation_MotherDetails") != null)
                    ((UpdatePanel)this.FindControl("upPatientInformation_MotherDetails")).Update();

                if (this.FindControl("upPatientInformation_PersonResponsibleforAccountPayment") != null)
                    ((UpdatePanel)this.FindControl("upPatientInformation_PersonResponsibleforAccountPayment")).Update();

                if (this.FindControl("upPatientInformation_EmergencyContact") != null)
                    ((UpdatePanel)this.FindControl("upPatientInformation_EmergencyContact")).Update();




            }

        }
        catch (Exception ex)
        {

            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);

        }
    }

    

    /// <summary>
    /// Bind Compare Dropdown Field
    /// </summary>
    private void BindCompareDropdowns(oSurface surface, string parentSurface = "")
    {
        try
        {
            // The first comparable filter field, by sequence, supplies the values shown in every
            // compare dropdown. If there is none, nothing is bound.
            oSurfaceField field = null;

            foreach (oSurfaceField sfield in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter,isComparable", surface.recId + ",1,1", "sequence"))
            {
                field = sfield;
                break;
            }

            if (field != null)
            {
                // Binds one dropdown per display column, named "ddlCompare_" + column + "__" +
                // surface id, with "__" + parentSurface appended for nested surfaces. For example,
                // column 2 of surface 7 under "5" is "ddlCompare_2__7__5".
                for (int x = 1; x <= surface.columnCount; x++)
                {
                    DropDownList comparelist = null;
                    DataView dataView = null;

                    if (parentSurface != "")
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + x + "__" + surface.recId + "__" + parentSurface) != null)
                            comparelist = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + x + "__" + surface.recId + "__" + parentSurface);
                    }
                    else
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + x + "__" + surface.recId) != null)
                            comparelist = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + x + "__" + surface.recId);


                    // A child surface lists the items under ParentSurfaceItemId. itemID is the
                    // value, the field's column is the text, and the list is sorted newest-first
                    // by that column.
                    if (IsChildSurface)
                    {
                        DataTable childItemTable = new DataTable();
                        childItemTable = xData.GetChildSurfaceQueryData(SurfaceApp.recId, ParentSurfaceItemId);

                        dataView = childItemTable.DefaultView;

                        // Binding to the DataTable binds its DefaultView, so the descending sort
                        // set on dataView below still applies to the list.
                        comparelist.DataSource = childItemTable;
                        comparelist.DataValueField = "itemID";
                        comparelist.DataTextField = field.surfaceFieldName;

                        dataView = childItemTable.DefaultView;
                        dataView.Sort = field.surfaceFieldName + " DESC";

                        if (field.surfaceFieldTypeId == FieldType.fieldDateTime.GetHashCode())
                        {

                            // For date fields, a computed DateTime column is added whose
                            // expression is the field column, so DataTextFormatString can render
                            // it as day/month/year.
                            childItemTable.Columns.Add("dateField", typeof(DateTime), field.surfaceFieldName);

                            comparelist.DataTextField = "dateField";
                            comparelist.DataTextFormatString = "{0:dd/MM/yyyy}";

                            dataView.Sort = field.surfaceFieldName + " DESC";

                        }
                    }
                    else if (parentSurface != "")
                    {
                        // Under a parent surface, the list shows the children of the open item.
                        // With no open item, no data source is assigned before DataBind.
                        if (SurfaceAppItem != null)
                        {
                            DataTable childItemTable = new DataTable();
                            childItemTable = xData.GetChildSurfaceQueryData(surface.recId, SurfaceAppItem.recId);

                            dataView = childItemTable.DefaultView;

                            comparelist.DataValueField = "itemID";
                            comparelist.DataTextField = field.surfaceFieldName;

                            if (field.surfaceFieldTypeId == FieldType.fieldDateTime.GetHashCode())
                            {

                                childItemTable.Columns.Add("dateField", typeof(DateTime), field.surfaceFieldName);

                                comparelist.DataTextField = "dateField";
                                comparelist.DataTextFormatString = "{0:dd/MM/yyyy}";

                                dataView.Sort = field.surfaceFieldName + " DESC";

                            }

                            comparelist.DataSource = dataView;

                        }
                    }
                    else
                    {

                        // Top-level surfaces bind directly to the stored values of this field, one
                        // row per item, with surfaceItemId as the value.
                        dataView = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID", surface.recId + "," + field.recId).DefaultView;

                        comparelist.DataValueField = "surfaceItemId";

                        // Text fields display and sort by the character value; dates display by
                        // the date value and sort newest-first. Other types set neither a text
                        // column nor a sort here.
                        switch ((FieldType)Enum.ToObject(typeof(FieldType), field.surfaceFieldTypeId))
                        {
                            case FieldType.fieldText:

                                comparelist.DataTextField = "surfaceFieldValueChar";
                                dataView.Sort = "surfaceFieldValueChar";
                                break;

                            case FieldType.fieldDateTime:

                                comparelist.DataTextField = "surfaceFieldValueDate";
                                comparelist.DataTextFormatString = "{0:dd/MM/yyyy}";

                                dataView.Sort = "surfaceFieldValueDate DESC";
                                break;

                            default:

                                break;
                        }

                        comparelist.DataSource = dataView;

                    }

                    comparelist.DataBind();

                    // Each column preselects a different item so the columns start on different
                    // records. Column x takes index min(x-1, items-1, 3); for example, column 5
                    // with two items gets index 1, while column 1 keeps the default selection.
                    if (x > 3 && comparelist.Items.Count > 3)
                    {
                        comparelist.SelectedIndex = 3;
                        // Calling the change handler directly loads the comparison for the
                        // preselected item as if the user had picked it. The last branch calls it
                        // without changing the selection.
                        ddlCompare_SelectedIndexChanged(comparelist, EventArgs.Empty);
                    }
                    else if (x > 2 && comparelist.Items.Count > 2)
                    {
                        comparelist.SelectedIndex = 2;
                        ddlCompare_SelectedIndexChanged(comparelist, EventArgs.Empty);
                    }
                    else if (x > 1 && comparelist.Items.Count > 1)
                    {
                        comparelist.SelectedIndex = 1;
                        ddlCompare_SelectedIndexChanged(comparelist, EventArgs.Empty);
                    }
                    else
                        ddlCompare_SelectedIndexChanged(comparelist, EventArgs.Empty);

                }
            }

        }
        catch (Exception ex)
        {

            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);

        }
    }

    /// <summary>
    /// Highlight the last tab the user completed
    /// </summary>
    private void SetLastTabUsed(ArrayList fieldTabs)
    {
        // Lays out the wizard tabs so that only one stays visible: the first accessible tab for a
        // new item, or the last completed tab when resuming. That tab gets its step label and the
        // Next or Finish button.
        int lastTabComp = 0;

        try
        {

            int lastWizardTab = 0;
            int stepNumber = 0;
            int wizzardCount = 0;

            foreach (oSurfaceField field in fieldTabs)
            {
                if (field.isHiddenFromWizzard == false)
                {
                    // A tab counts when it is not hidden from the wizard and the user's level
                    // reaches its accessLevel. usr_5 users are judged by mimicUserType instead of
                    // userType. Because && binds before ||, the test reads (own level and not
                    // usr_5) or (mimic level and usr_5).
                    if (User.userType >= field.accessLevel && User.userType != oUtils.usrType.usr_5.GetHashCode() 
                        || User.mimicUserType >= field.accessLevel && User.userType == oUtils.usrType.usr_5.GetHashCode())
                        
                        wizzardCount += 1;
                }
            }

            // lastWizardTab ends as the 1-based position of the last accessible tab. For example,
            // tabs [hidden A, B, C, D] with B–D accessible give wizzardCount 3 and lastWizardTab
            // 4.
            for (int i = 0; i < fieldTabs.Count; i++)
            {
                oSurfaceField field = (oSurfaceField)fieldTabs[i];
                //if the current field is not hidden and the user may access it, remember its position as the last wizard tab
                if (field.isHiddenFromWizzard == false)
                {
                    if (User.userType >= field.accessLevel && User.userType != oUtils.usrType.usr_5.GetHashCode() 
                        || User.mimicUserType >= field.accessLevel && User.userType == oUtils.usrType.usr_5.GetHashCode())
                        
                        lastWizardTab = i+1;

                }
            }


            if (SurfaceAppItem != null)
                lastTabComp = SurfaceAppItem.lastTabCompleted;

            // fieldCount is the tab's 1-based position among all tabs, while stepNumber counts
            // only accessible tabs. fieldCount is compared with lastWizardTab, and stepNumber
            // feeds the "Step n of m" label.
            int fieldCount = 0;
            foreach (oSurfaceField field in fieldTabs)
            {
                fieldCount += 1;

                if (field.isHiddenFromWizzard == false)
                {
                    if (User.userType >= field.accessLevel && User.userType != oUtils.usrType.usr_5.GetHashCode() 
                        || User.mimicUserType >= field.accessLevel && User.userType == oUtils.usrType.usr_5.GetHashCode())
                    {

                        stepNumber += 1;

                        // A positive lastTabCompleted on the loaded item means the wizard resumes
                        // at that tab; otherwise it starts at the first accessible tab.
                        if (lastTabComp > 0)
                        {

                            HtmlGenericControl fieldPanel = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);

                            // When resuming, the tab in position 1 is hidden unless it is the
                            // resumed tab itself.
                            if (fieldCount == 1 && field.recId != lastTabComp)
                            {
                                // hide the first section of form accept for last tab completed 
                                fieldPanel.Attributes.Add("style", "display: none");
                                continue;

                            }

                            // Example: resuming at D in [hidden A, B, C, D] hides B and C, labels
                            // D "Step 3 of 3" and shows Finish, because D's position 4 equals
                            // lastWizardTab.
                            if (field.recId == lastTabComp)
                            {
                                // Resuming on a tab offers Previous and removes the cancel button.
                                btnPrevious.Visible = true;
                                btnCancelWizzard.Visible = false;

                                fieldPanel.Attributes.Remove("style");
                                ActiveTabPanel = fieldPanel.ClientID;

                                // The 0-based tab position is stored in the master page's
                                // hfTabIndex only on first load; a postback clears it.
                                if (this.IsPostBack == false)
                                    //cache tab panel
                                    //hid field controls tab index and saves field panel id
                                    ((System.Web.UI.WebControls.HiddenField)this.Page.Master.FindControl("hfTabIndex")).Value = (fieldCount - 1).ToString();
                                else
                                    ((System.Web.UI.WebControls.HiddenField)this.Page.Master.FindControl("hfTabIndex")).Value = "";

                                //add the step numbering to the tab label
                                if (pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName) != null)
                                {
                                    Label questionNumbering = (Label)pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName);
                                    // The step suffix is added only once, so repeated calls on
                                    // postbacks do not stack "(Step ...)" text.
                                    if(!questionNumbering.Text.Contains("(Step "))
                                        questionNumbering.Text = questionNumbering.Text + " (Step " + stepNumber.ToString() + " of " + wizzardCount.ToString() + ")";
                                }

                                

                                // On the last accessible tab, Finish replaces Next. Either button
                                // validates with a group named after the panel ID minus "li_", so
                                // "li_fDetails" gives "fDetails". The loop then stops, leaving
                                // later tabs untouched.
                                if (fieldCount == lastWizardTab)
                                {
                                    //hide the next button and enable the finish button instead
                                    btnFinish.Visible = true;
                                    btnFinish.ValidationGroup = fieldPanel.ID.Replace("li_", "");

                                    btnNext.Visible = false;
                                    break;
                                }
                                else
                                {
                                    btnFinish.Visible = false;
                                    btnNext.Visible = true;
                                    btnNext.ValidationGroup = fieldPanel.ID.Replace("li_", "");
                                    break;
                                }


                            }
                            else
                            {
                                // Accessible tabs before the resumed one are reset to the tb-item
                                // class and hidden.
                                fieldPanel.Attributes.Remove("style");
                                fieldPanel.Attributes.Remove("class");

                                fieldPanel.Attributes.Add("class", "tb-item");
                                fieldPanel.Attributes.Add("style", "display: none");
                                continue;

                            }
                        }

                        else
                        {

                            HtmlGenericControl fieldPanel = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);

                            //Set tab display
                            if (fieldPanel != null)
                            {
                                // With no resume point, the tab at stepNumber 1 is shown and made
                                // active, and every later accessible tab is hidden. For example,
                                // [hidden A, B, C, D] shows B as "Step 1 of 3" with Next.
                                if (stepNumber == 1)
                                {
                                    fieldPanel.Attributes.Remove("style");
                                    ActiveTabPanel = fieldPanel.ClientID;

                                    if (this.IsPostBack == false)
                                        //cache tab panel
                                        //hid field controls tab index and saves field panel id
                                        ((System.Web.UI.WebControls.HiddenField)this.Page.Master.FindControl("hfTabIndex")).Value = (fieldCount - 1).ToString(); //if not post back assign to property
                                    else
                                        ((System.Web.UI.WebControls.HiddenField)this.Page.Master.FindControl("hfTabIndex")).Value = ""; //but if post back clear it

                                    //add the step numbering to the tab label
                                    if (pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName) != null)
                                    {
                                        Label questionNumbering = (Label)pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName);
                                        if (!questionNumbering.Text.Contains("(Step "))
                                            questionNumbering.Text = questionNumbering.Text + " (Step " + stepNumber.ToString() + " of " + wizzardCount.ToString() + ")";
                                    }

                                    

                                    if (fieldCount == lastWizardTab)
                                    {
                                        btnFinish.Visible = true;
                                        btnFinish.ValidationGroup = fieldPanel.ID.Replace("li_", "");

                                        btnNext.Visible = false;
                                        continue;

                                    }
                                    else
                                    {
                                        btnFinish.Visible = false;
                                        btnNext.Visible = true;
                                        btnNext.ValidationGroup = fieldPanel.ID.Replace("li_", "");
                                        continue;

                                    }

                                }
                                else
                                {
                                    fieldPanel.Attributes.Remove("style");
                                    fieldPanel.Attributes.Remove("class");

                                    fieldPanel.Attributes.Add("class", "tb-item");
                                    fieldPanel.Attributes.Add("style", "display: none");
                                    continue;
                                }
                            }
                            // Missing panels are skipped. Every accessible tab path ends in
                            // continue or break, so only hidden or inaccessible tabs reach the
                            // block below.
                            continue;
                        }
                    }


                }





                //hide tabs that are hidden from the wizard or not accessible to the user
                {
                    // Tabs hidden from the wizard or above the user's level are kept out of view.
                    HtmlGenericControl fieldPanel = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);
                    if (fieldPanel != null)
                        fieldPanel.Attributes.Add("style", "display: none");
                }
            }


        }
        catch (Exception ex)
        {

            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);

        }

    }

    /// <summary>
    /// Set the current tab as active
    /// </summary>
    private void SetActiveTab(ArrayList fieldTabs)
    {
        try
        {

            foreach (oSurfaceField field in fieldTabs)
            {

                // Panels are found by the same "li_f" plus field name IDs that SetLastTabUsed
                // uses, and tabs without a panel are passed over.
                HtmlGenericControl fieldPanel = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);
                if (fieldPanel != null)
                {
                    string panelClientId = fieldPanel.ClientID;

                }

            }


        }
        catch (Exception ex)
        {

            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);

        }
    }


    #endregion

}
