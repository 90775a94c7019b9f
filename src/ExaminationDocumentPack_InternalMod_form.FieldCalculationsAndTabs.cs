/*
 * Computes dependent field values and drives tab and wizard display for a surface form. It works
 * on controls found by composed IDs inside pnlSurfaceForm, pnlBulkUpdate and pnlSurfaceCompare.
 * The value helpers read one control and write another: ages, birthdays, room counts and band
 * lookups. SetPatientType stores an adult or child flag in Session, and SetCustomVisible then
 * reads that flag to show or hide patient fields. NewItem resets the current item and, if an
 * exam-number check passes, fills and shows a blank form, while SetLastTabUsed and
 * KeepSelectedGridTab choose which tab is shown. Many methods log exceptions and queue a redirect
 * to the error page instead of rethrowing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using framework_business;
using framework_library;
using Telerik.Web.UI;
using FieldType = framework_business.pNums.FieldType;
using UserType = framework_business.pNums.UserType;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : ISurfaceBase
{
    #region Custom Functions

    /// <summary>
    /// Blanks the bulk-update editors for the given fields, finding each one in pnlBulkUpdate by
    /// the ID "bulk_" plus the field name. Tab and Section fields have no editor and are skipped,
    /// and a field whose control is absent is passed over. If a control's type differs from what
    /// its field type expects, the cast throws and the catch block handles it.
    /// </summary>
    private void ClearBulkUpdate(ArrayList bulkFields)
    {
        try
        {
            foreach (oSurfaceField surfaceField in bulkFields)
            {
                if (surfaceField.surfaceFieldTypeId != FieldType.Tab.GetHashCode() && surfaceField.surfaceFieldTypeId != FieldType.Section.GetHashCode())
                {
                    // Only ShortText, LongText, StaticList and DynamicLookup are cleared; other
                    // field types fall through the switch untouched. Inside a case, continue and
                    // break have the same effect, because nothing follows the switch in the loop.
                    switch ((FieldType)Enum.ToObject(typeof(FieldType), surfaceField.surfaceFieldTypeId))
                    {
                        case FieldType.ShortText:
                            TextBox txtShortText = (TextBox)pnlBulkUpdate.FindControl("bulk_" + surfaceField.surfaceFieldName);
                            if (txtShortText == null)
                                continue;
                            txtShortText.Text = "";
                            break;
                        case FieldType.LongText:
                            TextBox txtLongText = (TextBox)pnlBulkUpdate.FindControl("bulk_" + surfaceField.surfaceFieldName);
                            if (txtLongText == null)
                                continue;
                            txtLongText.Text = "";
                            break;
                        case FieldType.StaticList:
                            DropDownList ddl = (DropDownList)pnlBulkUpdate.FindControl("bulk_" + surfaceField.surfaceFieldName);
                            if (ddl == null)
                                continue;
                            // ClearSelection unsets the selected item, and a DropDownList with
                            // nothing selected shows its first item.
                            ddl.ClearSelection();
                            break;
                        case FieldType.DynamicLookup:
                            TextBox txtDynamicLookup = (TextBox)pnlBulkUpdate.FindControl("bulk_" + surfaceField.surfaceFieldName);
                            if (txtDynamicLookup != null)
                                txtDynamicLookup.Text = "";
                            break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Redirect with endResponse false does not abort the request, so processing goes on
            // after the error page is queued. The same log-and-redirect pattern is used in the
            // other catch blocks here.
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Writes the whole years between the date in sourceID and now into destinationID, as computed
    /// by utils.FormatAge. Nothing happens if either control is missing or the source is empty. A
    /// date that fails to parse is not caught here, so the exception reaches the caller.
    /// </summary>
    private void CalculateAge(string sourceID, string destinationID)
    {
        framework_library.oAge age = new framework_library.oAge();
        TextBox source = (TextBox)pnlSurfaceForm.FindControl(sourceID);
        TextBox destination = (TextBox)pnlSurfaceForm.FindControl(destinationID);

        if (source != null && source.Text != string.Empty && destination != null)
        {
            age = utils.FormatAge(utils.formatStringToDate(source.Text), DateTime.Now);
            destination.Text = age.years.ToString();
        }
    }

    /// <summary>
    /// Maps sourceValue to a band label stored in another surface, whose ID is in
    /// lookupField.actionValue. That surface's data needs columns ending in _Bottom, _Top and
    /// _Lookup, which are renamed so rows can be read by fixed names. If any of the three is
    /// missing, or actionValue is not a positive number, the result stays an empty string.
    /// </summary>
    private string CalculateLookup(oSurfaceField lookupField, decimal sourceValue)
    {
        string returnValue = "";

        try
        {
            int surfaceId = 0;
            int.TryParse(lookupField.actionValue, out surfaceId);
            if (surfaceId > 0)
            {
                DataTable dtData = xData.GetSurfaceDataAll(surfaceId, true, false);
                // Renaming a second column to a name the table already has throws
                // DuplicateNameException, so a surface with two columns sharing a suffix ends in
                // the catch block.
                foreach (DataColumn column in dtData.Columns)
                    if (column.ColumnName.EndsWith("_Bottom"))
                        column.ColumnName = "Bottom";
                    else if (column.ColumnName.EndsWith("_Top"))
                        column.ColumnName = "Top";
                    else if (column.ColumnName.EndsWith("_Lookup"))
                        column.ColumnName = "Lookup";

                if (dtData.Columns["Bottom"] != null && dtData.Columns["Top"] != null && dtData.Columns["Lookup"] != null)
                {
                    // Rows are walked in Bottom order, so the first and last bands are the
                    // open-ended ones. The first band matches when the value is at most its Top,
                    // whatever its Bottom. The last band matches when the value is at least its
                    // Bottom. Every other band matches Bottom <= value <= Top, inclusive. Example
                    // with bands sorted as (blank,10,Low), (10,20,Mid), (20,blank,High): 5 gives
                    // Low, 10 gives Low because the first match wins, 15 gives Mid and 25 gives
                    // High.
                    dtData.DefaultView.Sort = "Bottom";
                    int counter = 0;
                    foreach (DataRow dr in dtData.DefaultView.ToTable().Rows)
                    {
                        decimal bottom = 0;
                        // Bottom may be unparsable only on the first row and Top only on the last,
                        // since those ends are open; the index checks keep those rows from being
                        // skipped. An unparsable bound is left at zero, and the branch chosen for
                        // that row does not read it.
                        if (decimal.TryParse(dr["Bottom"].ToString(), out bottom) || counter == 0)
                        {
                            decimal top = 0;
                            if (decimal.TryParse(dr["Top"].ToString(), out top) || counter == dtData.Rows.Count - 1)
                            {
                                if (counter == 0)
                                {
                                    if (sourceValue <= top)
                                    {
                                        returnValue = dr["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (counter == dtData.Rows.Count - 1)
                                {
                                    if (sourceValue >= bottom)
                                    {
                                        returnValue = dr["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (sourceValue >= bottom && sourceValue <= top)
                                {
                                    returnValue = dr["Lookup"].ToString();
                                    break;
                                }
                                // The counter advances only for rows that passed both parse checks
                                // and did not match. It is compared with the table's row count to
                                // detect the last band.
                                counter++;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

        // An empty string means no band matched, the lookup surface was unusable, or an error was
        // handled.
        return returnValue;
    }

    /// <summary>
    /// Performs the same band lookup as the oSurfaceField overload, but reads the lookup surface ID
    /// from the row's actionValue column. A row without that column throws, ends in the catch block
    /// and returns an empty result.
    /// </summary>
    private string CalculateLookup(DataRow lookupFieldRow, decimal sourceValue)
    {
        string returnValue = "";

        try
        {
            int surfaceId = 0;
            int.TryParse(lookupFieldRow["actionValue"].ToString(), out surfaceId);
            if (surfaceId > 0)
            {
                DataTable dtData = xData.GetSurfaceDataAll(surfaceId, true, false);
                foreach (DataColumn column in dtData.Columns)
                    if (column.ColumnName.EndsWith("_Bottom"))
                        column.ColumnName = "Bottom";
                    else if (column.ColumnName.EndsWith("_Top"))
                        column.ColumnName = "Top";
                    else if (column.ColumnName.EndsWith("_Lookup"))
                        column.ColumnName = "Lookup";

                if (dtData.Columns["Bottom"] != null && dtData.Columns["Top"] != null && dtData.Columns["Lookup"] != null)
                {
                    dtData.DefaultView.Sort = "Bottom";
                    int counter = 0;
                    foreach (DataRow dr in dtData.DefaultView.ToTable().Rows)
                    {
                        decimal bottom = 0;
                        if (decimal.TryParse(dr["Bottom"].ToString(), out bottom) || counter == 0)
                        {
                            decimal top = 0;
                            if (decimal.TryParse(dr["Top"].ToString(), out top) || counter == dtData.Rows.Count - 1)
                            {
                                if (counter == 0)
                                {
                                    if (sourceValue <= top)
                                    {
                                        returnValue = dr["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (counter == dtData.Rows.Count - 1)
                                {
                                    if (sourceValue >= bottom)
                                    {
                                        returnValue = dr["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (sourceValue >= bottom && sourceValue <= top)
                                {
                                    returnValue = dr["Lookup"].ToString();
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
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

        return returnValue;
    }

    /// <summary>
    /// Classifies the patient from the selected text of the sourceID dropdown. Text containing
    /// "Adult" (case-sensitive) stores Adult in Session["PatientType"]; anything else stores Child.
    /// SetCustomVisible is called straight away, so field visibility matches the new type in the
    /// same request. A list with no selected item throws on SelectedItem, and the catch block
    /// handles it.
    /// </summary>
    private void SetPatientType(string sourceID)
    {
        try
        {
            DropDownList maritalStatus = (DropDownList)pnlSurfaceForm.FindControl(sourceID);

            if (maritalStatus != null)
            {
                if (maritalStatus.SelectedItem.Text.Contains("Adult"))
                    Session["PatientType"] = (int)pNums.PatientTypes.Adult; // TRUE ADULT
                else
                    Session["PatientType"] = (int)pNums.PatientTypes.Child;

                SetCustomVisible();
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Copies the room count for the chosen room type into the matching count textbox. The selected
    /// value is used as the recId of a lookup record whose CustomCode holds the count. A list ID
    /// outside the five cases, or a missing lookup row, changes nothing. The bathroom list writes
    /// to the box with ID PropertySetup_PropertySetupGroup_Count.
    /// </summary>
    private void SetRoomTypeCountTextField(DropDownList list)
    {
        string value = list.SelectedValue;
        DataTable dtLook = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookup), "recId", value, "", "pal_", false);
        if (utils.TableIsValid(dtLook))
        {
            // Example: a CustomCode of "3" puts 3 in the count box, while an empty or whitespace
            // CustomCode puts 1.
            string count = (string.IsNullOrWhiteSpace(dtLook.Rows[0]["CustomCode"].ToString()) ? "1" : dtLook.Rows[0]["CustomCode"].ToString());
            switch (list.ID)
            {
                case "Bedrooms_Bedrooms_BedroomTypes":
                    TextBox txtBedroomCount = (TextBox)pnlSurfaceForm.FindControl("Bedrooms_Bedrooms_Count");
                    if (txtBedroomCount == null)
                        return;
                    txtBedroomCount.Text = count;
                    break;
                case "Bathrooms_Bathrooms_BathroomTypes":
                    TextBox txtBathroomCount = (TextBox)pnlSurfaceForm.FindControl("PropertySetup_PropertySetupGroup_Count");
                    if (txtBathroomCount == null)
                        return;
                    txtBathroomCount.Text = count;
                    break;
                case "ReceptionRooms_ReceptionRooms_ReceptionRoomTypes":
                    TextBox txtReceptionCount = (TextBox)pnlSurfaceForm.FindControl("ReceptionRooms_ReceptionsRooms_Count");
                    if (txtReceptionCount == null)
                        return;
                    txtReceptionCount.Text = count;
                    break;
                case "Garages_Garages_Garages":
                    TextBox txtGaragesCount = (TextBox)pnlSurfaceForm.FindControl("Garages_Garages_Count");
                    if (txtGaragesCount == null)
                        return;
                    txtGaragesCount.Text = count;
                    break;
                case "OtherRooms_OtherRooms_OtherRoomTypes":
                    TextBox txtOtherCount = (TextBox)pnlSurfaceForm.FindControl("OtherRooms_OtherRooms_Count");
                    if (txtOtherCount != null)
                        txtOtherCount.Text = count;
                    break;
            }
        }
    }

    /// <summary>
    /// Fills destinationID with the date that utils.FormatBirthdayFromID derives from the sourceID
    /// text, written as dd/MM/yyyy. Unlike CalculateAge, an empty source is still passed on, and no
    /// exception is caught here.
    /// </summary>
    private void CalculatebirthdayFromID(string sourceID, string destinationID)
    {
        framework_library.oAge age = new framework_library.oAge();
        TextBox source = (TextBox)pnlSurfaceForm.FindControl(sourceID);
        TextBox destination = (TextBox)pnlSurfaceForm.FindControl(destinationID);

        if (source != null && destination != null)
            destination.Text = utils.FormatBirthdayFromID(source.Text).ToString("dd/MM/yyyy");
    }

    /// <summary>
    /// Re-selects a grid tab on the client after a postback, but only when the grid is tabbed. The
    /// repeater's ID must be "rpt" followed by the tab field's recId, so "rpt42" gives 42. Any
    /// other ID makes int.Parse throw, and nothing here catches it.
    /// </summary>
    private void KeepSelectedGridTab(Repeater repeater)
    {
        if (SurfaceApp != null && MainGridOptions.isTabbed)
        {
            int tabFieldId = int.Parse(repeater.ID.Replace("rpt", ""));
            // Loads the surface's active top-level tab fields (parentId 0, tab type) in sequence
            // order. A field's position in this list is taken as its tab's index in the strip.
            ArrayList surfaceFieldTabList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + FieldType.Tab.GetHashCode(), "sequence", "pal_", false);
            int position = 0;
            foreach (oSurfaceField field in surfaceFieldTabList)
            {
                position++;
                if (field.recId == tabFieldId)
                {
                    // position counts from one, but jQuery's :eq counts from zero, so the third
                    // tab in sequence gives :eq(2). The script calls the Bootstrap tab plugin's
                    // show on that tab's link inside #gSurfaceTabs.
                    string script = "$('#gSurfaceTabs li:eq(" + (position - 1) + ") a').tab('show');";
                    // Because the key is fixed, only the first registration with this key and type
                    // is emitted in a request.
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "ClickGridTab", script, true);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Builds the surface app template for the given surface from each module record with recId 10,
    /// joining controlPath with the module's control path. Being static, it can use only static
    /// members and the passed surface.
    /// </summary>
    private static void BuildControl(oSurface surface)
    {
        foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", 10.ToString(), "", "pal_", false))
        {
            surfaceHandler.BuildSurfaceAppTemplate(surface, controlPath + module.control, surfacePath, true);
        }
    }

    /// <summary>
    /// Starts a blank item. It clears the current item, its ID and the active tab so no earlier
    /// selection carries over, then shows the form unless the exam-number check below fails.
    /// </summary>
    private void NewItem()
    {
        oSurface surface = SurfaceApp;
        SurfaceAppItem = null;
        SurfaceAppItemId = 0;
        ActiveTabPanel = string.Empty;

        oSurfaceItem item = new oSurfaceItem();
        item.surfaceId = surface.recId;

        bool modGotErr = false;

        // The exam-number check runs only when the setup code equals this value. For each active
        // AutoNumber field with the DoctorIssueNumber action, a stored procedure is asked for the
        // current user's next item code.
        if (framework_business.handler.ReturnSetup(false).code == "STUD-1")
        {
            foreach (oSurfaceField doctorIssueNumberField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId,actionType", item.surfaceId + ",1," + FieldType.AutoNumber.GetHashCode() + "," + CustomSurfaceFieldAction.DoctorIssueNumber.GetHashCode(), "", "pal_", false))
            {
                int userId = 0;
                // If Session holds no user, the procedure is called with userId 0.
                if (utils.verifySession("user"))
                    userId = ((oUser)Session["user"]).recId;

                List<framework_library.oDynamicParam> lstSqlParams = new List<framework_library.oDynamicParam>();
                framework_library.oDynamicParam pUserId = new framework_library.oDynamicParam();
                pUserId.paramDisplayName = "userId";
                pUserId.paramObject = userId;
                lstSqlParams.Add(pUserId);

                DataTable dtLookup = xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId", lstSqlParams, "pal_");

                // An empty result means the user has no codes left. The modal's title and body are
                // filled if those controls exist, the modClean modal for this surface is opened,
                // and modGotErr stops the form from being filled.
                if (dtLookup.Rows.Count == 0)
                {
                    Label lblModCleanTitle = (Label)this.FindControl("lblModCleanTitle");
                    Literal litModCleanBody = (Literal)this.FindControl("litModCleanBody");
                    if (lblModCleanTitle != null && litModCleanBody != null)
                    {
                        lblModCleanTitle.Text = "All Exam Numbers used";
                        StringBuilder mySB = new StringBuilder();
                        mySB.AppendLine("Please note that there are no more Exam Numbers available to your user profile. Please contact Alex or Sam to re-issue Exam Numbers to your profile.");
                        litModCleanBody.Text = mySB.ToString();
                    }
                    modGotErr = true;
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showModClean", "$('#modClean" + SurfaceApp.name + "').modal();", true);
                }
            }
        }

        // Published surfaces use the custom form builder and others use the generic one, and both
        // receive the blank item with surfaceId set. The form panel is then shown, and opened as a
        // modal only if the surface is set to be modal.
        if (!modGotErr)
        {
            if (SurfaceApp.isPublished)
                PopulateSurfaceFormCustom(item, true);
            else
                PopulateSurfaceForm(item, true);

            TogglePanels("pnlSurfaceForm");
            if (SurfaceApp.isModal)
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
        }
    }

    /// <summary>
    /// Shows or hides patient fields by the type stored in Session["PatientType"] by
    /// SetPatientType. Adult-only fields include ID, telephones, email, children, employer,
    /// occupation and spouse details. Minor-only fields include age, birth and current
    /// measurements, and mother and father details. A value that is neither type hides both groups,
    /// and nothing changes if the session key is absent.
    /// </summary>
    private void SetCustomVisible()
    {
        try
        {
            if (utils.verifySession("PatientType"))
            {
                bool isAdult = Convert.ToInt32(Session["PatientType"].ToString()) == (int)pNums.PatientTypes.Adult;
                bool isMinor = Convert.ToInt32(Session["PatientType"].ToString()) == (int)pNums.PatientTypes.Child;
                int patientType = Convert.ToInt32(Session["PatientType"].ToString());

                Control ctrl = this.FindControl("srtPatientInformation_PatientDetails_IDPassportNumber");
                if (ctrl != null) ctrl.Visible = isAdult;
                ctrl = this.FindControl("srtPatientInformation_PatientDetails_TelephoneH");
                if (ctrl != null) ctrl.Visible = isAdult;
                ctrl = this.FindControl("srtPatientInformation_PatientDetails_TelephoneW");
                if (ctrl != null) ctrl.Visible = isAdult;
                ctrl = this.FindControl("srtPatientInformation_PatientDetails_EmailAddress");
                if (ctrl != null) ctrl.Visible = isAdult;
                ctrl = this.FindControl("srtPatientInformation_PatientDetails_NumberofChildren");
                if (ctrl != null) ctrl.Visible = isAdult;
                ctrl = this.FindControl("srtPatientInformation_PatientDetails_AgesofChildren");
                if (ctrl != null) ctrl.Visible = isAdult;
                ctrl = this.FindControl("srtPatientInformation_PatientDetails_EmployerName");
                if (ctrl != null) ctrl.Visible = isAdult;
                ctrl = this.FindControl("srtPatientInformation_PatientDetails_Occupation");
                if (ctrl != null) ctrl.Visible = isAdult;

                ctrl = this.FindControl("srtPatientInformation_PatientDetails_Age");
                if (ctrl != null) ctrl.Visible = isMinor;
                ctrl = this.FindControl("srtPatientInformation_PatientDetails_BirthHeightcm");
                if (ctrl != null) ctrl.Visible = isMinor;
                ctrl = this.FindControl("srtPatientInformation_PatientDetails_BirthWeightkg");
                if (ctrl != null) ctrl.Visible = isMinor;
                ctrl = this.FindControl("srtPatientInformation_PatientDetails_CurrentHeightcm");
                if (ctrl != null) ctrl.Visible = isMinor;
                ctrl = this.FindControl("srtPatientInformation_PatientDetails_CurrentWeightkg");
                if (ctrl != null) ctrl.Visible = isMinor;
                ctrl = this.FindControl("srtPatientInformation_PatientDetails_Placeholder");
                if (ctrl != null) ctrl.Visible = isMinor;
                ctrl = this.FindControl("divfPatientInformation_MotherDetails");
                if (ctrl != null) ctrl.Visible = isMinor;
                ctrl = this.FindControl("divfPatientInformation_FatherDetails");
                if (ctrl != null) ctrl.Visible = isMinor;
                ctrl = this.FindControl("divfPatientInformation_SpouseDetailsifapplicable");
                if (ctrl != null) ctrl.Visible = isAdult;

                // The copy-from buttons follow the same rule, so only copy sources that are
                // visible for this patient type can be chosen.
                ctrl = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromPatient");
                if (ctrl != null) ctrl.Visible = isAdult;
                ctrl = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromSpouse");
                if (ctrl != null) ctrl.Visible = isAdult;
                ctrl = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromMother");
                if (ctrl != null) ctrl.Visible = isMinor;
                ctrl = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromFather");
                if (ctrl != null) ctrl.Visible = isMinor;

                ctrl = this.FindControl("srtPatientInformation_EmergencyContact_CopyFromSpouse");
                if (ctrl != null) ctrl.Visible = isAdult;
                ctrl = this.FindControl("srtPatientInformation_EmergencyContact_CopyFromMother");
                if (ctrl != null) ctrl.Visible = isMinor;
                ctrl = this.FindControl("srtPatientInformation_EmergencyContact_CopyFromFather");
                if (ctrl != null) ctrl.Visible = isMinor;

                // Each UpdatePanel holding a toggled control is refreshed, so a partial postback
                // sends the new visibility to the browser; absent panels are skipped.
                if (this.FindControl("upPatientInformation_PatientDetails") != null)
                    ((UpdatePanel)this.FindControl("upPatientInformation_PatientDetails")).Update();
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
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills each compare-column dropdown with a surface's items and picks a default, then runs
    /// ddlCompare_SelectedIndexChanged so each column loads its item. Items are listed by the
    /// surface's first filter-and-comparable field in sequence order. If there is no such field,
    /// nothing happens.
    /// </summary>
    private void BindCompareDropdowns(oSurface surface, string parentSurface = "")
    {
        try
        {
            oSurfaceField firstCell = null;

            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter,isComparable", surface.recId + "," + "1" + ",1", "sequence", "pal_", false))
            {
                firstCell = field;
                break;
            }

            if (firstCell != null)
            {
                // Columns run from 1 to surface.columnCount. The dropdown for column i is
                // ddlCompare_i__surfaceId, with __parentSurface appended when a parent surface
                // name is given.
                for (int i = 1; i <= surface.columnCount; i++)
                {
                    DropDownList list = null;
                    DataView view = null;

                    if (parentSurface != "")
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId.ToString() + "__" + parentSurface) != null)
                            list = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId.ToString() + "__" + parentSurface);
                    }
                    else if (pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId.ToString()) != null)
                        list = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId.ToString());


                    // There are three data sources. A child surface uses the current app's query
                    // data under the parent item. A call with parentSurface uses that surface's
                    // child query data for the current item. Otherwise the stored values of the
                    // first field are used, keyed by surfaceItemId.
                    if (IsChildSurface)
                    {
                        DataTable dtQuery = new DataTable();
                        dtQuery = xData.GetChildSurfaceQueryData(SurfaceApp.recId, base.ParentSurfaceItemId, 0);

                        view = dtQuery.DefaultView;
                        // Binding a DataTable uses its DefaultView, so the sort set on view below
                        // still applies to this list.
                        list.DataSource = dtQuery;
                        list.DataValueField = "itemID";
                        list.DataTextField = firstCell.surfaceFieldName;
                        view = dtQuery.DefaultView;
                        view.Sort = firstCell.surfaceFieldName + " DESC";

                        if (firstCell.surfaceFieldTypeId == FieldType.Date.GetHashCode())
                        {
                            // Date fields get a computed DateTime column whose expression is the
                            // field's column, so the dd/MM/yyyy format applies to real dates, and
                            // the list shows that column instead.
                            dtQuery.Columns.Add("dateField", typeof(DateTime), firstCell.surfaceFieldName);
                            list.DataTextField = "dateField";
                            list.DataTextFormatString = "{0:dd/MM/yyyy}";
                            view.Sort = firstCell.surfaceFieldName + " DESC";
                        }
                    }
                    else if (parentSurface != "")
                    {
                        // If there is no current item, this branch sets no new data source.
                        if (SurfaceAppItem != null)
                        {
                            DataTable dtParentSurfaceQueryData = new DataTable();
                            dtParentSurfaceQueryData = xData.GetChildSurfaceQueryData(surface.recId, SurfaceAppItem.recId, 0);
                            view = dtParentSurfaceQueryData.DefaultView;
                            list.DataValueField = "itemID";
                            list.DataTextField = firstCell.surfaceFieldName;

                            if (firstCell.surfaceFieldTypeId == FieldType.Date.GetHashCode())
                            {
                                dtParentSurfaceQueryData.Columns.Add("dateField", typeof(DateTime), firstCell.surfaceFieldName);
                                list.DataTextField = "dateField";
                                list.DataTextFormatString = "{0:dd/MM/yyyy}";
                                view.Sort = firstCell.surfaceFieldName + " DESC";
                            }

                            list.DataSource = view;
                        }
                    }
                    else
                    {
                        view = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID", surface.recId + "," + firstCell.recId, "", "pal_", false).DefaultView;
                        list.DataValueField = "surfaceItemId";

                        // Only Date and MediumText set a text field and sort here; for other types
                        // both are left as they were.
                        switch ((FieldType)Enum.ToObject(typeof(FieldType), firstCell.surfaceFieldTypeId))
                        {
                            case FieldType.Date:
                                list.DataTextField = "surfaceFieldValueDate";
                                list.DataTextFormatString = "{0:dd/MM/yyyy}";
                                view.Sort = "surfaceFieldValueDate DESC";
                                break;
                            case FieldType.MediumText:
                                list.DataTextField = "surfaceFieldValueChar";
                                view.Sort = "surfaceFieldValueChar";
                                break;
                        }

                        list.DataSource = view;
                    }

                    list.DataBind();

                    // Column i defaults to index i - 1, capped at 3, and drops to a lower index
                    // when the list is short. Column 2 with 5 items selects 1, column 5 with 5
                    // items selects 3, column 3 with 2 items selects 1, and column 1 keeps the
                    // first item. Every column then raises the change handler so its data is
                    // shown.
                    if (i > 3 && list.Items.Count > 3)
                    {
                        list.SelectedIndex = 3;
                        ddlCompare_SelectedIndexChanged(list, EventArgs.Empty);
                    }
                    else if (i > 2 && list.Items.Count > 2)
                    {
                        list.SelectedIndex = 2;
                        ddlCompare_SelectedIndexChanged(list, EventArgs.Empty);
                    }
                    else if (i > 1 && list.Items.Count > 1)
                    {
                        list.SelectedIndex = 1;
                        ddlCompare_SelectedIndexChanged(list, EventArgs.Empty);
                    }
                    else
                        ddlCompare_SelectedIndexChanged(list, EventArgs.Empty);
                }
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Drives the step-by-step wizard view of the form's tabs. A tab counts for a user if it is not
    /// hidden from the wizard and the user's type is at least its accessLevel; ExternalStudent
    /// users are checked by mimicUserType instead. If the item has a saved last completed tab, that
    /// tab is shown with its step number and the others are hidden; otherwise the first counted tab
    /// is shown. Next or Finish is then shown, carrying that tab's validation group.
    /// </summary>
    private void SetLastTabUsed(ArrayList fieldTabs)
    {
        int lastTabCompleted = 0;

        try
        {
            int totalTabCount = 0;
            int visibleTabCount = 0;
            int totalStepCount = 0;

            // totalTabCount is the number of counted tabs and serves as the m in "Step n of m".
            foreach (oSurfaceField field in fieldTabs)
            {
                if (field.isHiddenFromWizzard)
                    continue;
                if ((User.userType >= field.accessLevel && User.userType != Convert.ToInt32(UserType.ExternalStudent)) || (User.mimicUserType >= field.accessLevel && User.userType == Convert.ToInt32(UserType.ExternalStudent)))
                    totalTabCount++;
            }
            // visibleTabCount ends as the one-based position of the last counted tab in the full
            // list, hidden tabs included. A shown tab at that position gets Finish instead of
            // Next. Example: tabs A (hidden), B, C and D (above the user's level) give
            // totalTabCount 2 and visibleTabCount 3.
            for (int i = 0; i < fieldTabs.Count; i++)
            {
                oSurfaceField field = (oSurfaceField)fieldTabs[i];

                if (field.isHiddenFromWizzard)
                    continue;
                if ((User.userType >= field.accessLevel && User.userType != Convert.ToInt32(UserType.ExternalStudent)) || (User.mimicUserType >= field.accessLevel && User.userType == Convert.ToInt32(UserType.ExternalStudent)))
                    visibleTabCount = i + 1;

            }

            // lastTabCompleted holds the recId of a tab field, or 0 when there is no item or no
            // saved tab.
            if (this.SurfaceAppItem != null)
                lastTabCompleted = this.SurfaceAppItem.lastTabCompleted;

            // currentTabCount is the one-based position in the full list, and totalStepCount is
            // the one-based position among counted tabs. Continuing the example with the saved tab
            // C: B is hidden, and C is shown as Step 2 of 2 at position 3. That position equals
            // visibleTabCount, so Finish is shown.
            int currentTabCount = 0;
            foreach (oSurfaceField field in fieldTabs)
            {
                currentTabCount++;
                if (field.isHiddenFromWizzard)
                {
                    HtmlGenericControl li = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);
                    if (li != null)
                        li.Attributes.Add("style", "display: none");
                    continue;
                }
                if ((User.userType >= field.accessLevel && User.userType != Convert.ToInt32(UserType.ExternalStudent)) || (User.mimicUserType >= field.accessLevel && User.userType == Convert.ToInt32(UserType.ExternalStudent)))
                {
                    totalStepCount++;
                    if (lastTabCompleted > 0)
                    {
                        HtmlGenericControl li = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);
                        if (li == null)
                            continue;
                        // The first tab in the list is hidden unless it is the saved one.
                        if (currentTabCount == 1 && field.recId != lastTabCompleted)
                        {
                            li.Attributes.Add("style", "display: none");
                            continue;
                        }
                        if (field.recId == lastTabCompleted)
                        {
                            btnPrevious.Visible = true;
                            btnCancelWizzard.Visible = false;
                            li.Attributes.Remove("style");
                            ActiveTabPanel = li.ClientID;
                            HiddenField hfTabIndex = (this.Page.Master.FindControl("hfTabIndex") as HiddenField);
                            // On first load the hidden field gets the zero-based tab index, so
                            // position 3 gives "2"; on postback it is cleared. A master page
                            // without hfTabIndex makes this throw into the catch block.
                            if (!this.Page.IsPostBack)
                                hfTabIndex.Value = (currentTabCount - 1).ToString();
                            else
                                hfTabIndex.Value = "";

                            if (pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName) != null)
                            {
                                Label lbl = (Label)pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName);
                                // The check stops the step suffix from being appended twice when
                                // the method runs again on the same label.
                                if (!lbl.Text.Contains("(Step "))
                                    lbl.Text = lbl.Text + " (Step " + totalStepCount.ToString() + " of " + totalTabCount.ToString() + ")";
                            }

                            if (currentTabCount == visibleTabCount)
                            {
                                btnFinish.Visible = true;
                                // The validation group is the tab's li ID without "li_", which is
                                // "f" plus the field name.
                                btnFinish.ValidationGroup = li.ID.Replace("li_", "");
                                btnNext.Visible = false;
                                // Breaking here leaves the tabs after the saved one as they were.
                                break;
                            }
                            else
                            {
                                btnFinish.Visible = false;
                                btnNext.Visible = true;
                                btnNext.ValidationGroup = li.ID.Replace("li_", "");
                                break;
                            }
                        }
                        else
                        {
                            li.Attributes.Remove("style");
                            li.Attributes.Remove("class");
                            li.Attributes.Add("class", "tb-item");
                            li.Attributes.Add("style", "display: none");
                            continue;
                        }
                    }
                    else
                    {
                        HtmlGenericControl li = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);
                        if (li == null)
                            continue;
                        // With no saved tab, only the first counted tab (totalStepCount 1) is
                        // shown and made active. Every later counted tab is hidden, and the loop
                        // continues so all of them are handled.
                        if (totalStepCount == 1)
                        {
                            li.Attributes.Remove("style");
                            ActiveTabPanel = li.ClientID;
                            HiddenField hfTabIndex = (this.Page.Master.FindControl("hfTabIndex") as HiddenField);
                            if (!this.Page.IsPostBack)
                                hfTabIndex.Value = (currentTabCount - 1).ToString();
                            else
                                hfTabIndex.Value = "";

                            if (pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName) != null)
                            {
                                Label lbl = (Label)pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName);
                                if (!lbl.Text.Contains("(Step "))
                                    lbl.Text = lbl.Text + " (Step " + totalStepCount.ToString() + " of " + totalTabCount.ToString() + ")";
                            }

                            if (currentTabCount == visibleTabCount)
                            {
                                btnFinish.Visible = true;
                                btnFinish.ValidationGroup = li.ID.Replace("li_", "");
                                btnNext.Visible = false;
                                continue;
                            }
                            else
                            {
                                btnFinish.Visible = false;
                                btnNext.Visible = true;
                                btnNext.ValidationGroup = li.ID.Replace("li_", "");
                                continue;
                            }
                        }
                        else
                        {
                            li.Attributes.Remove("style");
                            li.Attributes.Remove("class");
                            li.Attributes.Add("class", "tb-item");
                            li.Attributes.Add("style", "display: none");
                            continue;
                        }
                    }
                }
                else
                {
                    // Tabs the user may not access are hidden but keep their classes.
                    HtmlGenericControl li = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);
                    if (li != null)
                        li.Attributes.Add("style", "display: none");
                }
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    private void SetActiveTab(ArrayList fieldTabs)
    {
        try
        {
            foreach (oSurfaceField field in fieldTabs)
            {
                HtmlGenericControl li = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);
                if (li != null)
                {
                    string actTab = li.ClientID;
                }
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion
}
