/*
 * Handles clicks from the buttons of a generated surface form and chooses an action from the
 * clicked control's server ID. The report buttons build HTML for a surface row, render it to a PDF
 * file under the upload folder, and send that file back as a download before ending the request.
 * The status button opens or closes visit-log records for the current item and then changes its
 * own text and CSS classes. That text comes back on the next postback, so it decides what the next
 * click does. The other buttons copy values between controls found inside pnlSurfaceForm, and some
 * of them also refresh an UpdatePanel. All actions work from SurfaceApp, SurfaceAppItemId and the
 * xData data layer, which this partial class shares with its other parts.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using framework_library;
using framework_business;
// Using required for custom methods
using System.Reflection;

public partial class controls_surface_custom_SubjectManagement_form : framework_business.ISurfaceBase // User control
{
    #region Event Handlers

    #endregion

    #region Control Event Handlers

    /// <summary>
    /// This is the single handler wired to the form's buttons. It first branches on the sender's
    /// type and then on its ID. A sender of any other type, or an ID that no case lists, passes
    /// through without any effect. The report ID appears in both branches, so the report works
    /// whether the control is rendered as a link or as a button.
    /// </summary>
    protected void surfaceButton_Click(object sender, EventArgs e)
    {
        // LinkButton and Button are separate WebControl classes and neither derives from the
        // other, so a sender matches at most one of the two branches.
        if (sender is LinkButton)
        {
            LinkButton oButton = (LinkButton)sender;
                var sendId = oButton.ID;
                // The cases compare against the control's server-side ID, not its ClientID. Each
                // case string must therefore equal the ID exactly as it is set on the control.
                switch(sendId)
                {        
                    // This is the only link-button case. It runs the same report steps as the
                    // Button case further down.
                    case "ApplicantInformation_ApplicantInformation_SBFCandidateReport":
                        #region Module Report
                        // The report starts from the current surface and row. For the Profiles
                        // surface these values are used unchanged.
                        int surfaceId = SurfaceApp.recId;
                        int surfaceItemId = SurfaceAppItemId;

                        // The comparison with "Profiles" is exact and case-sensitive, so every
                        // other name takes the parent-row path. That path reads the parent ID from
                        // the first row of the query result. If the result has no rows, Rows[0]
                        // throws. If the parent value is DBNull, it becomes an empty string and
                        // Convert.ToInt32 throws a FormatException.
                        if(SurfaceApp.name != "Profiles")
                        {
                            //set parentid (any surface rows except for profiles) - recursive up one level
                            surfaceItemId = Convert.ToInt32(xData.GetSurfaceQueryItemData(surfaceId, surfaceItemId).Rows[0]["ParentSurfaceItemId"].ToString());

                            //get surfaceId from parent surfaceItemId
                            var parentItems = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString());
                            // Each returned item overwrites surfaceId, so the last one wins. If
                            // nothing matches, surfaceId keeps the current surface's recId even
                            // though surfaceItemId now names the parent row.
                            foreach (oSurfaceItem item in parentItems)
                            {
                                surfaceId = item.surfaceId;
                            }
                        }

                        //Create html
                        string html_to_save = xSurfaceCustomMethod.GenerateSBFProfileReport(surfaceId, surfaceItemId);

                        //Set file name
                        string file_name = "SBF_" + SurfaceAppItemId + "_" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm") + ".pdf";

                        //Create a path
                        string path = HttpContext.Current.Server.MapPath("~/upload/documents/");

                        //Validate and create directory if needed
                        utils.validateFolder(path);

                        //Determine if the save and stream was successful
                        if (utils.ConvertHTMLToPDFFile(html_to_save, path + file_name, true))
                        {
                            //Set response
                            Response.Clear();
                            // Response.Clear() runs just before this line and discards any page
                            // markup already buffered, so the body holds only the PDF. The whole
                            // block runs only when the conversion returns true. On false nothing
                            // is sent and the page renders as an ordinary postback.
                            Response.ContentType = "Application/pdf";
                            // The "attachment" disposition makes the browser download the file
                            // instead of showing it inline. The file name needs no quoting because
                            // it contains only letters, digits, underscores, dashes and a dot. For
                            // item 42 clicked at 14:05, the time part renders as "02-05", because
                            // "hh" is the 12-hour hour. A second click within the same minute
                            // produces the same name.
                            Response.AppendHeader("Content-Disposition", "attachment; filename=" + file_name);
                            // TransmitFile writes the file to the output stream without loading it
                            // into memory first.
                            Response.TransmitFile(path + file_name);
                            // Flush sends the headers and the file bytes to the client before the
                            // request is cut short.
                            Response.Flush();
                            // SuppressContent stops the page's own rendered HTML from being
                            // appended after the file bytes, which would otherwise end up inside
                            // the downloaded file.
                            Response.SuppressContent = true;
                            // CompleteRequest skips the remaining pipeline events without the
                            // ThreadAbortException that Response.End raises. The current page
                            // still finishes rendering on the server, which is why SuppressContent
                            // is set first.
                            HttpContext.Current.ApplicationInstance.CompleteRequest();
                        }
                    #endregion
                        // This ends the only link-button case. Any other link-button ID leaves the
                        // switch untouched.
                        break;
                }
        }
        else if (sender is Button)
        {
            Button oButton = (Button)sender;
                var sendId = oButton.ID;
                // The ID match here follows the same exact-string rule as in the link-button
                // branch.
                switch(sendId)
                {        
                    // The button's current text is the only state this case reads. Whatever text
                    // the last postback left on the button decides whether this click opens or
                    // closes a visit.
                    case "PatientProfile_PatientStatus":
                        // oLog is declared for both paths but is assigned and saved only on the
                        // sign-in path.
                        oMedicalPatientVisitLog oLog;

                        // The text must match exactly. Any other text, including "Status: In
                        // Progress", takes the sign-out path.
                        if(oButton.Text == "Status: Pending")
                        {
                            #region Set the patientVisit signIn/signOut date
                            //Add new visit and set signInDate = now
                            oLog = new oMedicalPatientVisitLog();
                            // The sign-in time uses server local time through DateTime.Now, the
                            // same clock that the sign-out stamps below use.
                            oLog.signInDate = DateTime.Now;
                            // This links the new log to the current surface row. The queries below
                            // find logs by the same surfaceItemId, so a later click will see and
                            // close this log.
                            oLog.surfaceItemId = SurfaceAppItemId;

                            //Set the signOutDate of the last log (open log)
                            foreach (oMedicalPatientVisitLog item in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", SurfaceAppItemId.ToString(), "signInDate DESC"))
                            {
                                // Every log for this item that is still open gets the same
                                // sign-out time; a sign-out time already set is kept. This
                                // loop runs before the new log is saved, so the log opened above
                                // is not touched.
                                if (item.signOutDate.Year > 1900)
                                    continue;

                                // The year check just above treats any date in year 1900 or
                                // earlier as unset, for example a default DateTime in year 1. Only
                                // logs with such a date are stamped here.
                                item.signOutDate = DateTime.Now;
                                // Each stamped log is written back on its own by recId. All of
                                // these writes finish before the new log is saved.
                                xData.UpdateTyped("recId", item.recId.ToString(), typeof(oMedicalPatientVisitLog), item);
                            }

                            //Save the log
                            xData.SaveTyped("recId", typeof(oMedicalPatientVisitLog), oLog);
                            #endregion

                            #region Update the status of the patient
                            //Update the status
                            oButton.AddCssClass("btn-success");
                            // The warning class is removed so the in-progress look does not mix
                            // with the pending look.
                            oButton.RemoveCssClass("btn-warning");
                            // The danger class is removed as well, so a button that carries it
                            // from elsewhere also switches to the in-progress look.
                            oButton.RemoveCssClass("btn-danger");
                            // This new text does not equal "Status: Pending", so the next click
                            // takes the sign-out path.
                            oButton.Text = "Status: In Progress";
                            #endregion
                        }
                        else
                        {
                            #region Set the signOut date
                            //Set the signOutDate of the last log (open log)
                            foreach (oMedicalPatientVisitLog item in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", SurfaceAppItemId.ToString(), "signInDate DESC"))
                            {
                                // Same as on sign-in: every open log for the item is stamped, and
                                // no new log is opened, so the newest log is closed.
                                if (item.signOutDate.Year > 1900)
                                    continue;

                                // If no log for the item is open, the loop changes nothing and
                                // only the button's look and text flip back.
                                item.signOutDate = DateTime.Now;
                                // As on sign-in, each closed log is saved individually by its
                                // recId.
                                xData.UpdateTyped("recId", item.recId.ToString(), typeof(oMedicalPatientVisitLog), item);
                            }
                            #endregion

                            #region Update the status of the patient
                            //Update the status
                            oButton.AddCssClass("btn-warning");
                            // The success class is removed so the pending look replaces the
                            // in-progress look.
                            oButton.RemoveCssClass("btn-success");
                            // The danger class is cleared here too, matching the sign-in path.
                            oButton.RemoveCssClass("btn-danger");
                            // This restores the exact text the check above looks for, so the next
                            // click opens a new visit.
                            oButton.Text = "Status: Pending";
                            #endregion
                        }
                        // This ends the status case. Nothing else in the form changes on either
                        // path.
                        break;
                    // This case copies the patient's title, names, ID number, date of birth, phone
                    // numbers, email, six postal lines, six physical lines, employer and
                    // occupation into the payment section. The title is copied by SelectedIndex,
                    // so both dropdowns must list the same titles in the same order for the copied
                    // position to mean the same title. Every FindControl result is cast directly.
                    // A missing ID yields null and then a NullReferenceException, and a control of
                    // another type causes an InvalidCastException.
                    case "PatientInformation_PersonResponsibleforAccountPayment_CopyFromPatient":
                        #region Copy Patient Details
                        // dropdownlist
                        ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Title")).SelectedIndex;

                        // textbox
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
                        #endregion
                        // No UpdatePanel is refreshed in this case. The copied values appear with
                        // whatever part of the page this postback re-renders.
                        break;
                    // The spouse variant copies title, names, ID number, date of birth, phone
                    // numbers, email, employer and occupation, but no address lines. The payment
                    // section's address fields keep whatever they held before. The title again
                    // depends on matching dropdown order.
                    case "PatientInformation_PersonResponsibleforAccountPayment_CopyFromSpouse":
                        #region Copy Spouse Details
                        // dropdownlist
                        ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_Title")).SelectedIndex;

                        // textbox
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
                        #endregion
                        // This ends the spouse copy into the payment section.
                        break;
                    // The mother variant copies the same set of fields as the spouse variant, also
                    // without addresses, and its title is copied by position.
                    case "PatientInformation_PersonResponsibleforAccountPayment_CopyFromMother":
                        #region Copy Mother Details
                        // dropdownlist
                        ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_Title")).SelectedIndex;

                        // textbox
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
                        #endregion
                        // This ends the mother copy into the payment section.
                        break;
                    // The father variant follows the same rules as the mother variant: same
                    // fields, no address lines, and the title copied by index.
                    case "PatientInformation_PersonResponsibleforAccountPayment_CopyFromFather":
                        #region Copy Father Details
                        // dropdownlist
                        ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_Title")).SelectedIndex;

                        // textbox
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
                        #endregion
                        // This ends the father copy into the payment section.
                        break;
                    // The emergency contact gets only the title, names and three phone numbers
                    // from the father. ID number, date of birth and email are not copied. The
                    // relationship field is set to a fixed string instead of a copied value, which
                    // overwrites anything typed there.
                    case "PatientInformation_EmergencyContact_CopyFromFather":
                        #region Copy Father Details
                        // dropdownlist
                        ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_Title")).SelectedIndex;

                        // textbox
                        ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_FirstNames")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_FirstNames")).Text;
                        ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Surname")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_Surname")).Text;
                        ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_MobileNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_MobileNumber")).Text;
                        ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneH")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_TelephoneH")).Text;
                        ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneW")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_TelephoneW")).Text;
                        ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Relationship")).Text = "Father"; // Relationship
                        #endregion
                        // This ends the father copy into the emergency contact.
                        break;
                    // This copies the same emergency-contact fields from the mother's section and
                    // sets the fixed relationship text for a mother.
                    case "PatientInformation_EmergencyContact_CopyFromMother":
                        #region Copy Mother Details
                        // dropdownlist
                        ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_Title")).SelectedIndex;

                        // textbox
                        ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_FirstNames")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_FirstNames")).Text;
                        ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Surname")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_Surname")).Text;
                        ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_MobileNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_MobileNumber")).Text;
                        ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneH")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_TelephoneH")).Text;
                        ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneW")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_TelephoneW")).Text;
                        ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Relationship")).Text = "Mother"; // Relationship
                        #endregion
                        // This ends the mother copy into the emergency contact.
                        break;
                    // This copies the same emergency-contact fields from the spouse section,
                    // reading the "SpouseDetailsifapplicable" IDs as written, and sets a fixed
                    // relationship string.
                    case "PatientInformation_EmergencyContact_CopyFromSpouse":
                        #region Copy Spouse Details
                        // dropdownlist
                        ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_Title")).SelectedIndex;

                        // textbox
                        ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_FirstNames")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_FirstNames")).Text;
                        ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Surname")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_Surname")).Text;
                        ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_MobileNumber")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_MobileNumber")).Text;
                        ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneH")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_TelephoneH")).Text;
                        ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneW")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_TelephoneW")).Text;
                        ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Relationship")).Text = "Spouce"; // Relationship
                        #endregion
                        // This ends the spouse copy into the emergency contact.
                        break;
                    // The fields are written into the spouse section, and the spouse panel is
                    // refreshed so they show after a partial postback.
                    case "PatientInformation_SpouseDetailsIfapplicable_CopyPatientAddress":
                        #region CopyPatientAddress
                        ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_ResidentialAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_ResidentialAddress")).Text;
                        ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_PostalAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress")).Text;
                        ((UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_SpouseDetailsIfapplicable")).Update();
                        #endregion
                        // This ends the address copy into the spouse section.
                        break;
                    // The patient's residential address overwrites whatever is in the postal field
                    // of the same section. Calling Update() on the section's panel marks it to be
                    // re-rendered on an asynchronous postback, so the copied text shows.
                    case "PatientInformation_PatientDetails_CopyResidentialToPostal":
                        #region CopyResidentialToPostal
                        ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress")).Text = ((TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_ResidentialAddress")).Text;
                        ((UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_PatientDetails")).Update();
                        #endregion
                        // This ends the residential-to-postal copy.
                        break;
                    // Unlike the payment-section copies, this main-member variant also copies
                    // gender by SelectedIndex. It uses the single residential and postal address
                    // fields instead of numbered lines. It then refreshes the main-member panel so
                    // the values show after a partial postback. Both the gender and title
                    // dropdowns must have the same order as their sources.
                    case "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_CopyAllFromPatient":
                        #region Copy Patient Details
                        // dropdownlist
                        ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Title")).SelectedIndex;

                        // textbox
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
                        #endregion
                        // This ends the patient copy into the main-member section.
                        break;
                    // Also copies the spouse's employer name, which the patient variant does not.
                    case "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_CopyAllFromSpouse":
                        #region Copy Spouse Details
                        // dropdownlist
                        ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Title")).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_Title")).SelectedIndex;

                        // textbox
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
                        #endregion
                        // This ends the spouse copy into the main-member section.
                        break;
                    // This is the same report flow as the link-button case. It is reached when the
                    // report control is a Button instead.
                    case "ApplicantInformation_ApplicantInformation_SBFCandidateReport":
                        #region Module Report
                        // The current surface is used as-is for Profiles and replaced by the
                        // parent's surface otherwise.
                        int reportSurfaceId = SurfaceApp.recId;
                        // This starts as the clicked row and becomes the parent row for any
                        // surface other than Profiles.
                        int reportItemId = SurfaceAppItemId;

                        // The same rule applies as in the link-button branch. The name match is
                        // exact, Rows[0] throws on an empty result, and a DBNull parent value
                        // makes Convert.ToInt32 throw.
                        if (SurfaceApp.name != "Profiles")
                        {
                            //use the parent row for any surface except profiles
                            reportItemId = Convert.ToInt32(xData.GetSurfaceQueryItemData(reportSurfaceId, reportItemId).Rows[0]["ParentSurfaceItemId"].ToString());

                            //resolve the surface of the parent row
                            foreach (oSurfaceItem parentItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", reportItemId.ToString()))
                            {
                                // The last matching item sets reportSurfaceId. With no match,
                                // reportSurfaceId keeps the current surface while reportItemId
                                // already points at the parent.
                                reportSurfaceId = parentItem.surfaceId;
                            }
                        }

                        //Build the report and its target file
                        string reportHtml = xSurfaceCustomMethod.GenerateSBFProfileReport(reportSurfaceId, reportItemId);
                        // The file name uses the clicked row's SurfaceAppItemId, not the parent
                        // reportItemId. Two child rows with the same parent therefore get
                        // differently named files that hold the same report. For example, clicking
                        // row 7 at 09:30 gives "SBF_7_" plus the date and "-09-30.pdf".
                        string reportFileName = "SBF_" + SurfaceAppItemId + "_" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm") + ".pdf";
                        // The file name is appended to this string directly, so the mapped folder
                        // path must end with a separator for the combined path to point inside the
                        // folder.
                        string reportFolder = HttpContext.Current.Server.MapPath("~/upload/documents/");
                        // This call runs before the conversion, so the target folder exists by the
                        // time the PDF is written.
                        utils.validateFolder(reportFolder);

                        //Stream the pdf when it was written
                        if (utils.ConvertHTMLToPDFFile(reportHtml, reportFolder + reportFileName, true))
                        {
                            // This drops any buffered page output so only the file goes out. It
                            // runs only after the conversion returned true.
                            Response.Clear();
                            // This marks the body as a PDF for the browser.
                            Response.ContentType = "Application/pdf";
                            // The attachment disposition with an unquoted name works because the
                            // name has no spaces.
                            Response.AppendHeader("Content-Disposition", "attachment; filename=" + reportFileName);
                            // This streams the written file from disk without buffering it whole.
                            Response.TransmitFile(reportFolder + reportFileName);
                            // This pushes the headers and bytes to the client before the request
                            // ends.
                            Response.Flush();
                            // This keeps the page's rendered markup from being appended after the
                            // PDF bytes.
                            Response.SuppressContent = true;
                            // This ends the request without a ThreadAbortException. Rendering
                            // still runs, which is why output is suppressed just before.
                            HttpContext.Current.ApplicationInstance.CompleteRequest();
                        }
                        #endregion
                        // Any Button ID not listed above leaves the switch without effect.
                        break;
                }
        }
    }
    #endregion
}
