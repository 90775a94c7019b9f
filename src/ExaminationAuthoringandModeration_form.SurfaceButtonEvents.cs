/*
 * Handles the postback clicks of the form's link buttons and buttons, picking an action from the
 * clicked control's ID. The report actions find the item to report on, render its report as HTML,
 * convert it to a PDF under the upload folder and stream that file back as a download. The status
 * action reads the button's own text as its state, writes visit-log records through xData and then
 * flips the text and colour class. The copy actions overwrite fields in one section of
 * pnlSurfaceForm with values from another, and some of them then refresh an UpdatePanel. An ID
 * with no matching case changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using Telerik.Web.UI;
using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : ISurfaceBase
{
    /// <summary>
    /// Serves as the click handler for both LinkButton and Button controls. The sender's runtime
    /// type picks which switch runs, and the control's ID picks the case inside it. An unknown ID
    /// falls through both switches, leaving the page and storage as they were.
    /// </summary>
    protected void surfaceButton_Click(object sender, EventArgs e)
    {
        // LinkButton does not derive from Button in ASP.NET, so for any one sender at most one of
        // the two type checks below succeeds.
        if (sender is LinkButton)
        {
            // This switch has only the report case, so any other link button ID does nothing here.
            switch (((LinkButton)sender).ID)
            {
                // Builds the candidate report for the item the form is showing, or for that item's
                // parent when the current app is not Profiles, and sends it to the browser as a
                // PDF attachment.
                case "ApplicantInformation_ApplicantInformation_SBFCandidateReport":

                    // Only surfaceItemId gets its initial value in this declaration, and surfaceId
                    // is assigned on the next statement. Both start as the current app and item,
                    // and the block below replaces them with the parent's values when the app is
                    // not Profiles.
                    int surfaceId, surfaceItemId = SurfaceAppItemId;

                    surfaceId = SurfaceApp.recId;

                    // This is an exact, case-sensitive string comparison. In the Profiles app the
                    // current item and app are passed to the report unchanged.
                    if (SurfaceApp.name != "Profiles")
                    {
                        // The first row's ParentSurfaceItemId becomes the item to report on. An
                        // empty table makes Rows[0] throw. A null column gives an empty string,
                        // which Convert.ToInt32 rejects, so the current item must have a numeric
                        // parent row.
                        DataTable queryRow = xData.GetSurfaceQueryItemData(surfaceId, surfaceItemId, false);
                        surfaceItemId = Convert.ToInt32(queryRow.Rows[0]["ParentSurfaceItemId"].ToString());

                        // Looks up the parent item by recId to find the surface that owns it. If
                        // several rows come back, the last one's surfaceId wins. If none come
                        // back, surfaceId stays the current app's recId. Example: app 5, item 42,
                        // parent item 17 on surface 9 gives a report for surface 9, item 17.
                        foreach (oSurfaceItem surfaceItem in (List<oSurfaceItem>)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString(), "", "pal_"))
                        {
                            surfaceId = surfaceItem.surfaceId;
                        }
                    }

                    // The report is generated from the resolved pair, not from the app and item
                    // the form is showing.
                    string profileReport = xSurfaceCustomMethod.GenerateSBFProfileReport(surfaceId, surfaceItemId);

                    // The name uses SurfaceAppItemId, the clicked item, rather than the resolved
                    // parent. In the example above the file is named SBF_42_ plus a timestamp,
                    // even though its content is for item 17. The stamp stops at minutes, so two
                    // clicks for the same item in the same minute produce the same path.
                    string strPDFOutputFileName = "SBF_" + (SurfaceAppItemId) + "_" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm") + ".pdf";
                    // The file path below is this MapPath result with the file name appended
                    // directly, and no separator is added between them.
                    string strPDFOutputBaseFolder = HttpContext.Current.Server.MapPath("~/upload/documents/");

                    // Called with the target folder before the PDF is written into it.
                    utils.validateFolder(strPDFOutputBaseFolder);

                    // When the conversion reports failure, the handler returns before touching
                    // Response. The postback then renders the page as usual and no download
                    // starts.
                    if (!utils.ConvertHTMLToPDFFile(profileReport, strPDFOutputBaseFolder + strPDFOutputFileName))
                        return;

                    // Clear drops any output already buffered, so the response body is only the
                    // PDF. The attachment disposition asks the browser to save the file under the
                    // generated name rather than show it inline.
                    Response.Clear();
                    Response.ContentType = "Application/pdf";
                    Response.AppendHeader("Content-Disposition", "attachment; filename=" + strPDFOutputFileName);
                    Response.TransmitFile(strPDFOutputBaseFolder + strPDFOutputFileName);
                    Response.Flush();
                    // SuppressContent keeps the page's rendered markup from being sent after the
                    // file. CompleteRequest skips the remaining pipeline events. Unlike
                    // Response.End it does not throw, so the handler returns normally after the
                    // break and the page lifecycle still runs with its output suppressed.
                    Response.SuppressContent = true;
                    HttpContext.Current.ApplicationInstance.CompleteRequest();

                    break;
            }
        }
        // Plain Button controls handle the status toggle, the copy actions and a second report
        // action.
        if (sender is Button)
        {
            // The button's Text is the only state the toggle uses. It is compared on each click
            // and rewritten at the end of each branch, so the next click takes the other branch.
            Button toggleButton = (Button)sender;

            switch (toggleButton.ID)
            {
	            // Starts or ends a visit for the current item by writing oMedicalPatientVisitLog
	            // records, then restyles the button to match.
	            case "PatientProfile_PatientStatus":

		            // Only the exact text "Status: Pending" starts a visit, and any other text
		            // runs the closing branch. Example: the first click on a Pending button closes
		            // stale open logs, saves a new log and shows In Progress. A second click
		            // closes that new log and shows Pending again.
		            if(toggleButton.Text == "Status: Pending"){

                        // Only the sign-in time and item are set on the new log. signOutDate is
                        // not assigned here, so the log counts as open under the year test below
                        // unless its type gives that field a later default.
                        oMedicalPatientVisitLog visitLog = new oMedicalPatientVisitLog();

                        visitLog.signInDate = DateTime.Now;
                        visitLog.surfaceItemId = SurfaceAppItemId;

                        // Every existing log for this item that is still open gets a sign-out time
                        // of now. Logs that already have one keep it. This
                        // runs before the save on line 82, so the new log is not closed by the
                        // same loop.
                        foreach (oMedicalPatientVisitLog visit in (List<oMedicalPatientVisitLog>)xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", SurfaceAppItemId.ToString(), "signInDate DESC", "pal_"))
		                {
			                // A sign-out year after 1900 marks a log as closed. A year of 1900 or
			                // earlier, such as year 1 for DateTime.MinValue, counts as still open.
			                // Example: a log whose sign-out year is 1 is closed now, and a log
			                // signed out during a real visit is skipped.
			                if (visit.signOutDate.Year > 1900)
				                continue;

			                visit.signOutDate = DateTime.Now;
			                // Each open log is written back on its own by recId. Each one also
			                // gets its own DateTime.Now, so logs closed in the same click can
			                // differ by the time between iterations.
			                xData.UpdateTyped("recId", visit.recId.ToString(), typeof(oMedicalPatientVisitLog), visit, "pal_");
		                }

                        // The new log is saved only after every open log for the item has been
                        // closed, so at most this one log is left open.
                        xData.SaveTyped("recId", typeof(oMedicalPatientVisitLog), visitLog, "pal_");

                        // Exactly one of the three colour classes stays on the button. Removing
                        // the other two covers a button that arrives carrying any of them,
                        // including btn-danger, which neither branch adds.
                        toggleButton.AddCssClass("btn-success");
                        toggleButton.RemoveCssClass("btn-warning");
                        toggleButton.RemoveCssClass("btn-danger");

                        toggleButton.Text = "Status: In Progress";

		            } else {

                        // Going back to Pending only closes open logs and creates no new one. Pressing
                        // it when no log exists changes nothing in storage.
                        foreach (oMedicalPatientVisitLog visit in (List<oMedicalPatientVisitLog>)xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", SurfaceAppItemId.ToString(), "signInDate DESC", "pal_"))
		                {
			                // This is the same open-log test as in the other branch. Logs with a
			                // sign-out year after 1900 are left untouched.
			                if (visit.signOutDate.Year > 1900)
				                continue;

			                visit.signOutDate = DateTime.Now;
			                xData.UpdateTyped("recId", visit.recId.ToString(), typeof(oMedicalPatientVisitLog), visit, "pal_");
		                }

                        // This mirrors the styling in the other branch, leaving only btn-warning
                        // on the button.
                        toggleButton.AddCssClass("btn-warning");
                        toggleButton.RemoveCssClass("btn-success");
                        toggleButton.RemoveCssClass("btn-danger");

                        toggleButton.Text = "Status: Pending";
		            }
	
                    break;

                // Each FindControl looks the ID up in pnlSurfaceForm and the result is cast
                // directly. A missing control therefore throws NullReferenceException, and a
                // control of another type throws InvalidCastException. Titles are copied by
                // SelectedIndex, which selects the same title only while both drop-downs list the
                // same items in the same order. This case also copies all twelve address lines,
                // which the spouse, mother and father variants do not.
                case "PatientInformation_PersonResponsibleforAccountPayment_CopyFromPatient":

                    ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Title")).SelectedIndex;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_FirstNames")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_FirstNames")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Surname")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Surname")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_IDPassportNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_IDPassportNumber")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_DateofBirth")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_DateofBirth")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_MobileNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_MobileNumber")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneH")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_TelephoneH")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneW")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_TelephoneW")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmailAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_EmailAddress")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PostalAddress1")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress1")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PostalAddress2")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress2")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PostalAddress3")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress3")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PostalAddress4")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress4")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PostalAddress5")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress5")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PostalAddress6")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress6")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PhysicalAddress1")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PhysicalAddress1")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PhysicalAddress2")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PhysicalAddress2")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PhysicalAddress3")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PhysicalAddress3")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PhysicalAddress4")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PhysicalAddress4")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PhysicalAddress5")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PhysicalAddress5")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PhysicalAddress6")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PhysicalAddress6")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmployerName")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_EmployerName")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Occupation")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Occupation")).Text;

                    break;

                // Overwrites the name, ID, birth date, phone, email, employer and occupation
                // fields, but leaves the responsible person's address lines untouched. Example:
                // CopyFromPatient followed by CopyFromSpouse leaves the spouse's name with the
                // patient's addresses.
                case "PatientInformation_PersonResponsibleforAccountPayment_CopyFromSpouse":

                    ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_Title")).SelectedIndex;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_FirstNames")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_FirstNames")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Surname")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_Surname")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_IDPassportNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_IDPassportNumber")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_DateofBirth")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_DateofBirth")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_MobileNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_MobileNumber")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneH")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_TelephoneH")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneW")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_TelephoneW")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmailAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_EmailAddress")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmployerName")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_EmployerName")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Occupation")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_Occupation")).Text;

                    break;

                // This uses the same field set as the spouse case, with the mother section as the
                // source. Address lines keep their earlier values.
                case "PatientInformation_PersonResponsibleforAccountPayment_CopyFromMother":

                    ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_Title")).SelectedIndex;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_FirstNames")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_FirstNames")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Surname")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_Surname")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_IDPassportNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_IDPassportNumber")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_DateofBirth")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_DateofBirth")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_MobileNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_MobileNumber")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneH")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_TelephoneH")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneW")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_TelephoneW")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmailAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_EmailAddress")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmployerName")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_EmployerName")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Occupation")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_Occupation")).Text;

                    break;

                // This uses the same field set as the spouse case, with the father section as the
                // source. Address lines keep their earlier values.
                case "PatientInformation_PersonResponsibleforAccountPayment_CopyFromFather":

                    ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_Title")).SelectedIndex;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_FirstNames")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_FirstNames")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Surname")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_Surname")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_IDPassportNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_IDPassportNumber")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_DateofBirth")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_DateofBirth")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_MobileNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_MobileNumber")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneH")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_TelephoneH")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneW")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_TelephoneW")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmailAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_EmailAddress")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmployerName")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_EmployerName")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Occupation")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_Occupation")).Text;

                    break;

                // Copies the title, names and three phone numbers into the emergency contact
                // section. Relationship is set to fixed text rather than copied. Email, ID and
                // address fields of the contact are not touched.
                case "PatientInformation_EmergencyContact_CopyFromFather":

                    ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_Title")).SelectedIndex;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_FirstNames")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_FirstNames")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Surname")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_Surname")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_MobileNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_MobileNumber")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneH")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_TelephoneH")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneW")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_TelephoneW")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Relationship")).Text = "Father";
                    break;

                // This is the same field set as the father case, with the mother section as the
                // source and fixed Relationship text.
                case "PatientInformation_EmergencyContact_CopyFromMother":

                    ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_Title")).SelectedIndex;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_FirstNames")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_FirstNames")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Surname")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_Surname")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_MobileNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_MobileNumber")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneH")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_TelephoneH")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneW")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_TelephoneW")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Relationship")).Text = "Mother";
                    break;

                // This is the same field set as the father case, with the spouse section as the
                // source. The Relationship text is written exactly as it stands here.
                case "PatientInformation_EmergencyContact_CopyFromSpouse":

                    ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_Title")).SelectedIndex;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_FirstNames")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_FirstNames")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Surname")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_Surname")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_MobileNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_MobileNumber")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneH")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_TelephoneH")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneW")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_TelephoneW")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Relationship")).Text = "Spouce";
                    break;

                // Update re-renders this section's UpdatePanel in a partial postback, which
                // matters when the panel's UpdateMode is Conditional. Only this case, the next one
                // and the two CopyAll cases call Update. The other copy cases do not.
                case "PatientInformation_SpouseDetailsIfapplicable_CopyPatientAddress":
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_ResidentialAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_ResidentialAddress")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_PostalAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress")).Text;
                    ((UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_SpouseDetailsIfapplicable")).Update();
                    break;

                // Postal is overwritten with the residential text in one direction only, so an
                // empty residential address clears the postal field.
                case "PatientInformation_PatientDetails_CopyResidentialToPostal":
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_ResidentialAddress")).Text;
                    ((UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_PatientDetails")).Update();
                    break;

                // Fills the main-member section from the patient, copying Gender as well as Title
                // by SelectedIndex, with the same matching-list requirement. No employer or
                // occupation field is copied in this case.
                case "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_CopyAllFromPatient":

                    ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Title")).SelectedIndex;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Surname")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Surname")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_FirstNames")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_FirstNames")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_IDPassportNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_IDPassportNumber")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_DateofBirth")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_DateofBirth")).Text;
                    ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Gender")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Gender")).SelectedIndex;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_MobileNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_MobileNumber")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_TelephoneH")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_TelephoneH")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_TelephoneW")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_TelephoneW")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_EmailAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_EmailAddress")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_ResidentialAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_ResidentialAddress")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_PostalAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress")).Text;
                    ((UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid")).Update();
                    break;

                // EmployerName is copied here but Occupation is not.
                case "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_CopyAllFromSpouse":

                    ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_Title")).SelectedIndex;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Surname")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_Surname")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_FirstNames")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_FirstNames")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_IDPassportNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_IDPassportNumber")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_DateofBirth")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_DateofBirth")).Text;
                    ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Gender")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_Gender")).SelectedIndex;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_MobileNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_MobileNumber")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_TelephoneH")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_TelephoneH")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_TelephoneW")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_TelephoneW")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_EmailAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_EmailAddress")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_ResidentialAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_ResidentialAddress")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_PostalAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_PostalAddress")).Text;
                    ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_EmployerName")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_EmployerName")).Text;
                    ((UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid")).Update();
                    break;

                // Uses the same item resolution, file naming and streaming as the link-button
                // report case above. Here a failed conversion only skips the response block, and
                // since nothing follows the switch the page then renders normally.
                case "ApplicantInformation_ApplicantInformation_SBFCandidateReport":

                    // These variables start as the current app and item and are replaced by the
                    // parent's when the app is not Profiles.
                    int reportSurfaceId = SurfaceApp.recId;
                    int reportSurfaceItemId = SurfaceAppItemId;

                    if (SurfaceApp.name != "Profiles")
                    {
                        DataTable parentRow = xData.GetSurfaceQueryItemData(reportSurfaceId, reportSurfaceItemId, false);
                        // As in the link-button case, the query must return a first row with a
                        // numeric ParentSurfaceItemId, or this line throws.
                        reportSurfaceItemId = Convert.ToInt32(parentRow.Rows[0]["ParentSurfaceItemId"].ToString());

                        // The last matching item's surfaceId wins. With no match, reportSurfaceId
                        // stays the current app's recId.
                        foreach (oSurfaceItem parentItem in (List<oSurfaceItem>)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", reportSurfaceItemId.ToString(), "", "pal_"))
                        {
                            reportSurfaceId = parentItem.surfaceId;
                        }
                    }

                    // The report HTML is built for the resolved surface and item pair.
                    string candidateReport = xSurfaceCustomMethod.GenerateSBFProfileReport(reportSurfaceId, reportSurfaceItemId);

                    // Like the link-button case, the name carries the clicked item's id rather
                    // than the resolved parent's, with a timestamp down to the minute.
                    string reportFileName = "SBF_" + (SurfaceAppItemId) + "_" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm") + ".pdf";
                    string reportFolder = HttpContext.Current.Server.MapPath("~/upload/documents/");

                    utils.validateFolder(reportFolder);

                    // The response is rewritten only when the PDF file was produced. Otherwise the
                    // postback renders the page as usual.
                    if (utils.ConvertHTMLToPDFFile(candidateReport, reportFolder + reportFileName))
                    {
                        Response.Clear();
                        Response.ContentType = "Application/pdf";
                        Response.AppendHeader("Content-Disposition", "attachment; filename=" + reportFileName);
                        Response.TransmitFile(reportFolder + reportFileName);
                        Response.Flush();
                        // Suppressing content and completing the request keep the page markup out
                        // of the download without throwing, so the handler still returns normally.
                        Response.SuppressContent = true;
                        HttpContext.Current.ApplicationInstance.CompleteRequest();
                    }

                    break;
            }
        }
    }
}
