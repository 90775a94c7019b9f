/*
 * Helpers for a form built from surface field definitions. They clear bulk-update inputs and
 * derive field values: an age from a date, a birth date from an ID number, a banded lookup against
 * another surface's rows, and a room count from a lookup code. They also switch
 * patient-type-specific controls, bind the compare dropdowns and lay out the step-by-step wizard
 * tabs. Controls are found by IDs built from field names with fixed prefixes such as "bulk_",
 * "li_f" and "lbl_f", so those IDs must match the ones the form builder produced. State is shared
 * through Session ("PatientType", "user") and the base properties SurfaceApp, SurfaceAppItem and
 * ActiveTabPanel. Most methods catch exceptions, log them through exception.HandleException and
 * redirect to /error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Linq;

using framework_business;
using framework_library;

using Telerik.Web.UI;

public partial class controls_surface_custom_ExaminationDocumentPack_form : ISurfaceBase
{
    /// <summary>
    /// Resets each bulk-update input in pnlBulkUpdate to empty, finding it as "bulk_" plus the
    /// field name. Every entry of bulkFields must be an oSurfaceField, otherwise the foreach cast
    /// throws and the catch below redirects.
    /// </summary>
    private void ClearBulkUpdate(ArrayList bulkFields)
    {
        try
        {
            foreach (oSurfaceField field in bulkFields)
            {
                // Labels and horizontal rules have no input, so there is nothing to clear.
                if (field.surfaceFieldTypeId == (int)pNums.FieldType.Label) continue;
                if (field.surfaceFieldTypeId == (int)pNums.FieldType.HR) continue;

                // The stored type id is turned into the enum; ids that match no case below, such
                // as plain text or date fields, leave their control unchanged.
                switch (((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId)))
                {
                    case pNums.FieldType.CheckBoxList:

                        // Checkbox and radio lists are held in the bulk panel as a TextBox, so
                        // clearing them means blanking its text. A control of another type under
                        // this ID makes the cast throw, and the catch handles it.
                        TextBox txtCBL = (TextBox)pnlBulkUpdate.FindControl("bulk_" + field.surfaceFieldName);
                        // Inside the switch, continue moves on to the next field of the foreach
                        // rather than only leaving the switch.
                        if (txtCBL == null) continue;
                        txtCBL.Text = "";

                        break;
                    case pNums.FieldType.RadioButtonList:

                        TextBox txtRBL = (TextBox)pnlBulkUpdate.FindControl("bulk_" + field.surfaceFieldName);
                        if (txtRBL == null) continue;
                        txtRBL.Text = "";

                        break;
                    case pNums.FieldType.DropDownList:

                        DropDownList ddl = (DropDownList)pnlBulkUpdate.FindControl("bulk_" + field.surfaceFieldName);
                        if (ddl == null) continue;
                        // ClearSelection only deselects; the items stay bound.
                        ddl.ClearSelection();

                        break;

                    case pNums.FieldType.FileUpload:

                        TextBox file = (TextBox)pnlBulkUpdate.FindControl("bulk_" + field.surfaceFieldName);
                        if (file != null) file.Text = "";

                        break;
                }
            }
        }
        catch (Exception ex)
        {
            // Logs the error with the method name and current user. Redirect with false does not
            // end the response, so no ThreadAbortException is raised and the page lifecycle goes
            // on.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Reads a date typed into the source TextBox, works out the age at the current time through
    /// utils.FormatAge and writes only the whole years into the destination. Nothing happens when
    /// either control is missing or the source is blank.
    /// </summary>
    private void CalculateAge(string sourceID, string destinationID)
    {
        oAge age = new oAge();

        TextBox source = (TextBox)pnlSurfaceForm.FindControl(sourceID);
        TextBox destination = (TextBox)pnlSurfaceForm.FindControl(destinationID);

        if (source != null && source.Text != string.Empty && destination != null)
        {
            age = utils.FormatAge(utils.formatStringToDate(source.Text), DateTime.Now);
            // Only the years part of the result is kept, so someone 34 years and 11 months old
            // shows as 34.
            destination.Text = age.years.ToString();
        }
    }

    /// <summary>
    /// Finds the band that sourceValue falls into, using the rows of another surface whose id is
    /// held in the field's actionValue, and returns that band's Lookup text. It returns an empty
    /// string when the id is not positive, the needed columns are missing, nothing matches, or an
    /// exception occurs.
    /// </summary>
    private string CalculateLookup(oSurfaceField lookupField, decimal sourceValue)
    {
        string lookupResult = "";

        try
        {
            int lookupRangeSurfaceId = 0;
            // TryParse leaves 0 when actionValue is empty or not numeric, and 0 skips the whole
            // lookup.
            int.TryParse(lookupField.actionValue, out lookupRangeSurfaceId);

            if (lookupRangeSurfaceId > 0)
            {
                DataTable lookupDT = xData.GetSurfaceDataAll(lookupRangeSurfaceId, true, false);

                // Any column ending in _Bottom, _Top or _Lookup is renamed to a fixed name so the
                // code below can address it whatever its prefix. A second column with the same
                // suffix would be renamed to a name already in use, which throws
                // DuplicateNameException and ends in the catch.
                foreach (DataColumn dc in lookupDT.Columns)
                    if (dc.ColumnName.EndsWith("_Bottom")) dc.ColumnName = "Bottom";
                    else if (dc.ColumnName.EndsWith("_Top")) dc.ColumnName = "Top";
                    else if (dc.ColumnName.EndsWith("_Lookup")) dc.ColumnName = "Lookup";

                // All three columns must exist, otherwise the result stays empty.
                if (lookupDT.Columns["Bottom"] != null && lookupDT.Columns["Top"] != null && lookupDT.Columns["Lookup"] != null)
                {
                    // ToTable below takes the rows in this sort order, so bands are tested from
                    // the lowest Bottom upwards.
                    lookupDT.DefaultView.Sort = "Bottom";
                    int rgCounter = 0;
                    // The first band is open below (matches when sourceValue <= Top), the last is
                    // open above (matches when sourceValue >= Bottom), and middle bands are
                    // inclusive at both ends. Example with bands 0–10 "Low", 11–20 "Mid", 21–30
                    // "High": -3 gives Low, 15 gives Mid, 50 gives High, and 10.5 lies between
                    // bands and gives "".
                    foreach (DataRow drLookup in lookupDT.DefaultView.ToTable().Rows)
                    {
                        decimal bottom = 0;
                        // The first band may have a blank Bottom, because only its Top is
                        // compared; bottom then stays 0 and is unused.
                        if (decimal.TryParse(drLookup["Bottom"].ToString(), out bottom) || rgCounter == 0)
                        {
                            decimal top = 0;
                            // Likewise the last band may have a blank Top, since only its Bottom
                            // is compared.
                            if (decimal.TryParse(drLookup["Top"].ToString(), out top) || rgCounter == lookupDT.Rows.Count - 1)
                            {
                                if (rgCounter == 0)
                                {
                                    if (sourceValue <= top)
                                    {
                                        lookupResult = drLookup["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (rgCounter == lookupDT.Rows.Count - 1)
                                {
                                    if (sourceValue >= bottom)
                                    {
                                        lookupResult = drLookup["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else
                                {
                                    if ((sourceValue >= bottom) && sourceValue <= top)
                                    {
                                        lookupResult = drLookup["Lookup"].ToString();
                                        break;
                                    }
                                }

                                // The counter advances only for rows that reached the band tests;
                                // rows dropped by a failed parse do not move it.
                                rgCounter++;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

        // Empty when no band matched or the lookup was skipped or failed.
        return lookupResult;
    }
    /// <summary>
    /// Same banded lookup as the oSurfaceField overload, but the range surface id comes from the
    /// actionValue column of a data row. A DBNull there gives an empty string, which fails TryParse
    /// and skips the lookup.
    /// </summary>
    private string CalculateLookup(DataRow lookupFieldRow, decimal sourceValue)
    {
        string lookupResult = "";

        try
        {
            int lookupRangeSurfaceId = 0;
            int.TryParse(lookupFieldRow["actionValue"].ToString(), out lookupRangeSurfaceId);

            if (lookupRangeSurfaceId > 0)
            {
                DataTable lookupDT = xData.GetSurfaceDataAll(lookupRangeSurfaceId, true, false);

                // Renames columns to Bottom, Top and Lookup, as in the other overload; two columns
                // with the same suffix throw and are caught.
                foreach (DataColumn dc in lookupDT.Columns)
                    if (dc.ColumnName.EndsWith("_Bottom")) dc.ColumnName = "Bottom";
                    else if (dc.ColumnName.EndsWith("_Top")) dc.ColumnName = "Top";
                    else if (dc.ColumnName.EndsWith("_Lookup")) dc.ColumnName = "Lookup";

                if (lookupDT.Columns["Bottom"] != null && lookupDT.Columns["Top"] != null && lookupDT.Columns["Lookup"] != null)
                {
                    lookupDT.DefaultView.Sort = "Bottom";
                    int rgCounter = 0;
                    // Same band rules: the first band is open below, the last open above, and
                    // middle bands are inclusive at both ends.
                    foreach (DataRow drLookup in lookupDT.DefaultView.ToTable().Rows)
                    {
                        decimal bottom = 0;
                        if (decimal.TryParse(drLookup["Bottom"].ToString(), out bottom) || rgCounter == 0)
                        {
                            decimal top = 0;
                            if (decimal.TryParse(drLookup["Top"].ToString(), out top) || rgCounter == lookupDT.Rows.Count - 1)
                            {
                                if (rgCounter == 0)
                                {
                                    if (sourceValue <= top)
                                    {
                                        lookupResult = drLookup["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (rgCounter == lookupDT.Rows.Count - 1)
                                {
                                    if (sourceValue >= bottom)
                                    {
                                        lookupResult = drLookup["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else
                                {
                                    if ((sourceValue >= bottom) && sourceValue <= top)
                                    {
                                        lookupResult = drLookup["Lookup"].ToString();
                                        break;
                                    }
                                }

                                rgCounter++;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

        return lookupResult;
    }

    /// <summary>
    /// Sets Session["PatientType"] to 1 when the selected dropdown text contains "Adult" and to 2
    /// otherwise, then reapplies control visibility. With no items in the list, SelectedItem is
    /// null and the resulting exception is caught.
    /// </summary>
    private void SetPatientType(string sourceID)
    {
        try
        {
            DropDownList source = (DropDownList)pnlSurfaceForm.FindControl(sourceID);

            if (source != null)
            {
                // Contains is case-sensitive, so a text such as "adult" gives type 2.
                if (source.SelectedItem.Text.Contains("Adult")) Session["PatientType"] = 1;
                else Session["PatientType"] = 2;

                // This call must come after the session write, because SetCustomVisible reads
                // Session["PatientType"].
                SetCustomVisible();
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Looks up the selected room type's oSurfaceLookup record and writes its CustomCode into the
    /// count TextBox paired with this dropdown's ID. Dropdown IDs not listed below change nothing.
    /// The method has no catch of its own, so exceptions reach the caller.
    /// </summary>
    private void SetRoomTypeCountTextField(DropDownList list)
    {
        string lookupRoomTypeId = list.SelectedValue.ToString();
        DataTable roomType = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookup), "recId", lookupRoomTypeId);

        if (utils.TableIsValid(roomType))
        {
            // A blank, whitespace or null CustomCode defaults to "1"; for example, "3" is written
            // as "3" and an empty code as "1".
            string customLCategoryId = string.IsNullOrWhiteSpace(roomType.Rows[0]["CustomCode"].ToString()) ? "1" : roomType.Rows[0]["CustomCode"].ToString();

            // Each case maps a dropdown ID to the count box it fills; the bathroom list fills the
            // PropertySetup_PropertySetupGroup_Count box.
            switch (list.ID)
            {
                case "Bedrooms_Bedrooms_BedroomTypes":

                    TextBox txtMasterBedroom = (TextBox)pnlSurfaceForm.FindControl("Bedrooms_Bedrooms_Count");
                    // Returning here has the same effect as break, since nothing follows the
                    // switch.
                    if (txtMasterBedroom == null) return;
                    txtMasterBedroom.Text = customLCategoryId;
                    break;

                case "Bathrooms_Bathrooms_BathroomTypes":

                    TextBox txtPropertySetupGroup = (TextBox)pnlSurfaceForm.FindControl("PropertySetup_PropertySetupGroup_Count");
                    if (txtPropertySetupGroup == null) return;
                    txtPropertySetupGroup.Text = customLCategoryId;
                    break;

                case "ReceptionRooms_ReceptionRooms_ReceptionRoomTypes":

                    TextBox txtReceptionsRooms = (TextBox)pnlSurfaceForm.FindControl("ReceptionRooms_ReceptionsRooms_Count");
                    if (txtReceptionsRooms == null) return;
                    txtReceptionsRooms.Text = customLCategoryId;
                    break;

                case "Garages_Garages_Garages":

                    TextBox txtGarages = (TextBox)pnlSurfaceForm.FindControl("Garages_Garages_Count");
                    if (txtGarages == null) return;
                    txtGarages.Text = customLCategoryId;
                    break;

                case "OtherRooms_OtherRooms_OtherRoomTypes":

                    TextBox txtOtherRooms = (TextBox)pnlSurfaceForm.FindControl("OtherRooms_OtherRooms_Count");
                    if (txtOtherRooms != null) txtOtherRooms.Text = customLCategoryId;
                    break;
            }
        }
    }
    /// <summary>
    /// Derives a birth date from the ID number in the source box through utils.FormatBirthdayFromID
    /// and writes it as day/month/year. Unlike CalculateAge, it runs even when the source text is
    /// empty.
    /// </summary>
    private void CalculatebirthdayFromID(string sourceID, string destinationID)
    {
        oAge age = new oAge();

        TextBox source = (TextBox)pnlSurfaceForm.FindControl(sourceID);
        TextBox destination = (TextBox)pnlSurfaceForm.FindControl(destinationID);

        // In a .NET custom format the "/" is the current culture's date separator, not always a
        // literal slash.
        if (source != null && destination != null) destination.Text = utils.FormatBirthdayFromID(source.Text).ToString("dd/MM/yyyy");
    }

    /// <summary>
    /// Re-selects the client-side grid tab whose container field owns this repeater. The repeater
    /// ID must be "rpt" followed by the field id, since int.Parse throws on anything else and there
    /// is no catch here.
    /// </summary>
    private void KeepSelectedGridTab(Repeater repeater)
    {
        if (base.SurfaceApp != null && this.MainGridOptions.isTabbed)
        {
            int fieldId = int.Parse(repeater.ID.Replace("rpt", ""));
            // Active Container fields of this surface with parentId 0, in sequence order; their
            // order gives the tab positions.
            ArrayList tabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", base.SurfaceApp.recId + ",1,0," + (int)pNums.FieldType.Container, "sequence");

            int counter = 0;
            foreach (oSurfaceField sf in tabs)
            {
                counter++;

                if (sf.recId == fieldId)
                {
                    // The jQuery :eq selector is zero-based, so the counter is reduced by one.
                    // Example: containers 10, 42, 57 and repeater "rpt42" give counter 2 and
                    // li:eq(1).
                    string script = "$('#gSurfaceTabs li:eq(" + (counter - 1) + ") a').tab('show');";
                    // ScriptManager ignores a second registration with the same type and key, so
                    // only one tab switch is emitted per request.
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "ClickGridTab", script, true);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Builds the surface template using the control path of the module record whose recId is
    /// Surface_Form.
    /// </summary>
    private void BuildControl(oSurface surface)
    {
        foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", ((int)pNums.Module.Surface_Form).ToString())) surfaceHandler.BuildSurfaceAppTemplate(surface, controlPath + module.control, surfacePath, true);
    }

    /// <summary>
    /// Opens a blank item of the current surface in the form, unless the item-cap check finds no
    /// item code left for the user.
    /// </summary>
    private void NewItem()
    {
        oSurface surface = base.SurfaceApp;
        // Clears the loaded item, its id and the active tab, so nothing from an earlier item
        // carries into the blank form.
        base.SurfaceAppItem = null;
        base.SurfaceAppItemId = 0;
        base.ActiveTabPanel = string.Empty;

        oSurfaceItem item = new oSurfaceItem();
        item.surfaceId = surface.recId;

        bool itemCapExceeded = false;

        // The cap check runs only under one particular setup code. It covers each active Header
        // field with the ItemCap action, asking the stored procedure for the user's next item
        // code.
        if (handler.ReturnSetup().code == "STUD-1")
        {
            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId,actionType", item.surfaceId + ",1," + ((int)pNums.FieldType.Header).ToString() + "," + ((int)pNums.SurfaceActionType.ItemCap).ToString()))
            {
                int userId = 0;
                // A request without a user in session checks codes for userId 0.
                if (utils.verifySession("user")) userId = ((oUser)Session["user"]).recId;

                List<oDynamicParam> paramList = new List<oDynamicParam>();
                oDynamicParam oUserId = new oDynamicParam() { paramDisplayName = "userId", paramObject = userId };
                paramList.Add(oUserId);

                DataTable nextItemCode = xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId", paramList);

                // No row back means no code remains. The notice modal gets its title and body when
                // both controls exist and is opened in either case, and the form is held back.
                if (nextItemCode.Rows.Count == 0)
                {
                    Label modClean_Title = (Label)this.FindControl("lblModCleanTitle");
                    Literal modClean_Body = (Literal)this.FindControl("litModCleanBody");

                    if (modClean_Title != null && modClean_Body != null)
                    {
                        modClean_Title.Text = "All Exam Numbers used";
                        StringBuilder modClean_BodyContent = new StringBuilder();
                        modClean_BodyContent.AppendLine("Please note that there are no more Exam Numbers available to your user profile. Please contact Anna or Beth to re-issue Exam Numbers to your profile.");
                        modClean_Body.Text = modClean_BodyContent.ToString();
                    }

                    itemCapExceeded = true;
                    // The modal's client ID is built from the surface name, so it must match the
                    // markup.
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showModClean", "$('#modClean" + base.SurfaceApp.name + "').modal();", true);
                }
            }
        }

        if (!itemCapExceeded)
        {
            // Published surfaces are filled by the custom population routine, others by the
            // generic one; both get the new item.
            if (base.SurfaceApp.isPublished) this.PopulateSurfaceFormCustom(item, true);
            else this.PopulateSurfaceForm(item, true);

            TogglePanels("pnlSurfaceForm");
            // Modal surfaces also need a startup script to open the form dialog.
            if (base.SurfaceApp.isModal) ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + base.SurfaceApp.name + "').modal();", true);
        }
    }

    /// <summary>
    /// Shows one set of patient controls for type 1 and another for type 2, then refreshes their
    /// update panels. A missing or non-numeric session value means nothing is changed, or the catch
    /// handles the FormatException.
    /// </summary>
    private void SetCustomVisible()
    {
        try
        {
            if (utils.verifySession("PatientType"))
            {
                // The two flags exclude each other; a stored value that is neither 1 nor 2 hides
                // every control toggled below.
                bool patientAdult = Convert.ToInt32(Session["PatientType"].ToString()) == 1;
                bool patientPinkRibbon = Convert.ToInt32(Session["PatientType"].ToString()) == 2;

                // Each lookup skips quietly when the control is absent from the current form.
                Control ctrl = this.FindControl("srtPatientInformation_PatientDetails_IDPassportNumber");
                if (ctrl != null) ctrl.Visible = patientAdult;

                ctrl = this.FindControl("srtPatientInformation_PatientDetails_TelephoneH");
                if (ctrl != null) ctrl.Visible = patientAdult;

                ctrl = this.FindControl("srtPatientInformation_PatientDetails_TelephoneW");
                if (ctrl != null) ctrl.Visible = patientAdult;

                ctrl = this.FindControl("srtPatientInformation_PatientDetails_EmailAddress");
                if (ctrl != null) ctrl.Visible = patientAdult;

                ctrl = this.FindControl("srtPatientInformation_PatientDetails_NumberofChildren");
                if (ctrl != null) ctrl.Visible = patientAdult;

                ctrl = this.FindControl("srtPatientInformation_PatientDetails_AgesofChildren");
                if (ctrl != null) ctrl.Visible = patientAdult;

                ctrl = this.FindControl("srtPatientInformation_PatientDetails_EmployerName");
                if (ctrl != null) ctrl.Visible = patientAdult;

                ctrl = this.FindControl("srtPatientInformation_PatientDetails_Occupation");
                if (ctrl != null) ctrl.Visible = patientAdult;



                // These detail fields and the mother and father sections are shown only for type
                // 2.
                ctrl = this.FindControl("srtPatientInformation_PatientDetails_Age");
                if (ctrl != null) ctrl.Visible = patientPinkRibbon;

                ctrl = this.FindControl("srtPatientInformation_PatientDetails_BirthHeightcm");
                if (ctrl != null) ctrl.Visible = patientPinkRibbon;

                ctrl = this.FindControl("srtPatientInformation_PatientDetails_BirthWeightkg");
                if (ctrl != null) ctrl.Visible = patientPinkRibbon;

                ctrl = this.FindControl("srtPatientInformation_PatientDetails_CurrentHeightcm");
                if (ctrl != null) ctrl.Visible = patientPinkRibbon;

                ctrl = this.FindControl("srtPatientInformation_PatientDetails_CurrentWeightkg");
                if (ctrl != null) ctrl.Visible = patientPinkRibbon;

                ctrl = this.FindControl("srtPatientInformation_PatientDetails_Placeholder");
                if (ctrl != null) ctrl.Visible = patientPinkRibbon;

                ctrl = this.FindControl("divfPatientInformation_MotherDetails");
                if (ctrl != null) ctrl.Visible = patientPinkRibbon;

                ctrl = this.FindControl("divfPatientInformation_FatherDetails");
                if (ctrl != null) ctrl.Visible = patientPinkRibbon;



                // The spouse section follows the type 1 flag.
                ctrl = this.FindControl("divfPatientInformation_SpouseDetailsifapplicable");
                if (ctrl != null) ctrl.Visible = patientAdult;



                // The "copy from" buttons follow the same split: patient and spouse for type 1,
                // mother and father for type 2.
                ctrl = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromPatient");
                if (ctrl != null) ctrl.Visible = patientAdult;

                ctrl = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromSpouse");
                if (ctrl != null) ctrl.Visible = patientAdult;

                ctrl = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromMother");
                if (ctrl != null) ctrl.Visible = patientPinkRibbon;

                ctrl = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromFather");
                if (ctrl != null) ctrl.Visible = patientPinkRibbon;



                ctrl = this.FindControl("srtPatientInformation_EmergencyContact_CopyFromSpouse");
                if (ctrl != null) ctrl.Visible = patientAdult;

                ctrl = this.FindControl("srtPatientInformation_EmergencyContact_CopyFromMother");
                if (ctrl != null) ctrl.Visible = patientPinkRibbon;

                ctrl = this.FindControl("srtPatientInformation_EmergencyContact_CopyFromFather");
                if (ctrl != null) ctrl.Visible = patientPinkRibbon;



                // Update forces these panels to re-render during an asynchronous postback. It
                // throws unless a panel's UpdateMode is Conditional, which would send the request
                // to the catch.
                if (this.FindControl("upPatientInformation_PatientDetails") != null) ((UpdatePanel)this.FindControl("upPatientInformation_PatientDetails")).Update();
                if (this.FindControl("upPatientInformation_SpouseDetailsifapplicable") != null) ((UpdatePanel)this.FindControl("upPatientInformation_SpouseDetailsifapplicable")).Update();
                if (this.FindControl("upPatientInformation_FatherDetails") != null) ((UpdatePanel)this.FindControl("upPatientInformation_FatherDetails")).Update();
                if (this.FindControl("upPatientInformation_MotherDetails") != null) ((UpdatePanel)this.FindControl("upPatientInformation_MotherDetails")).Update();
                if (this.FindControl("upPatientInformation_PersonResponsibleforAccountPayment") != null) ((UpdatePanel)this.FindControl("upPatientInformation_PersonResponsibleforAccountPayment")).Update();
                if (this.FindControl("upPatientInformation_EmergencyContact") != null) ((UpdatePanel)this.FindControl("upPatientInformation_EmergencyContact")).Update();
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills each compare column dropdown from the first filterable, comparable field and selects a
    /// default entry in each. Without such a field nothing is bound. Column i looks for the
    /// dropdown "ddlCompare_{i}__{surfaceId}", with "__{parentSurface}" appended when a parent
    /// surface is given.
    /// </summary>
    private void BindCompareDropdowns(oSurface surface, string parentSurface = "")
    {
        try
        {
            oSurfaceField field = null;
            // The loop takes only the first field in sequence order and stops.
            foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter,isComparable", surface.recId + ",1,1", "sequence"))
            {
                field = surfaceField;
                break;
            }

            if (field != null)
            {
                for (int i = 1; i <= surface.columnCount; i++)
                {
                    DropDownList ddlList = null;
                    DataView dv = null;

                    if (parentSurface != "")
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + i + "__" + surface.recId + "__" + parentSurface) != null) 
                            ddlList = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i + "__" + surface.recId + "__" + parentSurface);
                    }
                    else
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + i + "__" + surface.recId) != null) 
                            ddlList = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i + "__" + surface.recId);
                    }

                    // For a child surface, the items come from the child query for this app and
                    // its parent item; values are itemID and text is the field's column, newest
                    // first.
                    if (IsChildSurface)
                    {
                        DataTable dtSource = new DataTable();

                        dtSource = xData.GetChildSurfaceQueryData(base.SurfaceApp.recId, base.ParentSurfaceItemId, 0);
                        dv = dtSource.DefaultView;

                        // Binding a DataTable goes through its DefaultView, the same view as dv,
                        // so the sort set on dv still applies.
                        ddlList.DataSource = dtSource;
                        ddlList.DataValueField = "itemID";
                        ddlList.DataTextField = field.surfaceFieldName;
                        dv = dtSource.DefaultView;
                        dv.Sort = field.surfaceFieldName + " DESC";

                        if (field.surfaceFieldTypeId == (int)pNums.FieldType.DateField)
                        {
                            // Adds a computed DateTime column mirroring the field so the
                            // dd/MM/yyyy format string can be applied to it.
                            dtSource.Columns.Add("dateField", typeof(System.DateTime), field.surfaceFieldName);
                            ddlList.DataTextField = "dateField";
                            ddlList.DataTextFormatString = "{0:dd/MM/yyyy}";
                            dv.Sort = field.surfaceFieldName + " DESC";
                        }
                    }
                    else
                    {
                        // When a parent surface is named, items come from the child query of this
                        // surface for the loaded item; only date fields get a descending sort
                        // here.
                        if (parentSurface != "")
                        {
                            if (base.SurfaceAppItem != null)
                            {
                                DataTable dtSource = new DataTable();

                                dtSource = xData.GetChildSurfaceQueryData(surface.recId, base.SurfaceAppItem.recId, 0);
                                dv = dtSource.DefaultView;

                                ddlList.DataValueField = "itemID";
                                ddlList.DataTextField = field.surfaceFieldName;
                                if (field.surfaceFieldTypeId == (int)pNums.FieldType.DateField)
                                {
                                    dtSource.Columns.Add("dateField", typeof(System.DateTime), field.surfaceFieldName);
                                    ddlList.DataTextField = "dateField";
                                    ddlList.DataTextFormatString = "{0:dd/MM/yyyy}";
                                    dv.Sort = field.surfaceFieldName + " DESC";
                                }
                                ddlList.DataSource = dv;

                            }
                        }
                        else
                        {
                            // On a top-level surface, items are the stored values of this field,
                            // keyed by surfaceItemId. Text fields show and sort by their text
                            // ascending, and date fields by their date, newest first.
                            dv = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID", surface.recId.ToString() + "," + field.recId.ToString()).DefaultView;
                            ddlList.DataValueField = "surfaceItemId";

                            switch (((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId)))
                            {
                                case pNums.FieldType.TextBox:
                                    // text entry - display/sort as default
                                    ddlList.DataTextField = "surfaceFieldValueChar";
                                    dv.Sort = "surfaceFieldValueChar";
                                    break;
                                case pNums.FieldType.DateField:
                                    // date entry - display and sort in date format
                                    ddlList.DataTextField = "surfaceFieldValueDate";
                                    ddlList.DataTextFormatString = "{0:dd/MM/yyyy}";
                                    dv.Sort = "surfaceFieldValueDate DESC";
                                    break;
                            }

                            ddlList.DataSource = dv;
                        }
                    }

                    ddlList.DataBind();

                    // Column i preselects index i-1, capped at 3, when the list is long enough;
                    // otherwise it takes the highest index that exists. Example: with 2 items,
                    // column 3 gets index 1. Each dropdown then has its change handler run to load
                    // its column.
                    if (i > 3 && ddlList.Items.Count > 3)
                    {
                        ddlList.SelectedIndex = 3;
                        ddlCompare_SelectedIndexChanged(ddlList, EventArgs.Empty);
                    }
                    else if (i > 2 && ddlList.Items.Count > 2)
                    {
                        ddlList.SelectedIndex = 2;
                        ddlCompare_SelectedIndexChanged(ddlList, EventArgs.Empty);
                    }
                    else if (i > 1 && ddlList.Items.Count > 1)
                    {
                        ddlList.SelectedIndex = 1;
                        ddlCompare_SelectedIndexChanged(ddlList, EventArgs.Empty);
                    }
                    else
                        ddlCompare_SelectedIndexChanged(ddlList, EventArgs.Empty);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Lays out the wizard tabs. One pass counts the tabs this user may see, another finds the list
    /// position of the last such tab, and a third shows one tab, hides the rest, sets the step
    /// label, the browser tab index and the Next or Finish button.
    /// </summary>
    private void SetLastTabUsed(ArrayList fieldTabs)
    {
        int lastTabCompleted = 0;

        try
        {
            int tabCount = 0;
            int visibleTabCount = 0;

            int stageCount = 0;

            foreach (oSurfaceField field in fieldTabs)
            {
                if (!field.isHiddenFromWizzard)
                {
                    // && binds tighter than ||, so a tab counts when a non-candidate's userType
                    // reaches its accessLevel, or when a candidate's mimicUserType does.
                    if (this.User.userType >= field.accessLevel && this.User.userType != (int)enumUserSecurityLevel.CANDIDATE || (this.User.mimicUserType >= field.accessLevel && this.User.userType == (int)enumUserSecurityLevel.CANDIDATE)) stageCount++;
                }
            }

            for (int f = 0; f < fieldTabs.Count; f++)
            {
                oSurfaceField field = (oSurfaceField)fieldTabs[f];

                if (!field.isHiddenFromWizzard)
                {
                    if (this.User.userType >= field.accessLevel && this.User.userType != (int)enumUserSecurityLevel.CANDIDATE || (this.User.mimicUserType >= field.accessLevel && this.User.userType == (int)enumUserSecurityLevel.CANDIDATE))
                    {
                        // Ends as the one-based list position of the last permitted tab, hidden
                        // tabs included. Example: A allowed, B hidden from the wizard, C allowed,
                        // D no access gives stageCount 2 and tabCount 3.
                        tabCount = f + 1;
                    }
                }
            }

            // lastTabCompleted holds a field recId, not a position; it is compared with
            // field.recId below.
            if (base.SurfaceAppItem != null) lastTabCompleted = base.SurfaceAppItem.lastTabCompleted;

            int tabIndex = 0;

            foreach (oSurfaceField field in fieldTabs)
            {
                // Counts every tab, hidden ones too, so it can be compared with tabCount and used
                // as a list position.
                tabIndex++;

                if (!field.isHiddenFromWizzard)
                {
                    if (this.User.userType >= field.accessLevel && this.User.userType != (int)enumUserSecurityLevel.CANDIDATE || (this.User.mimicUserType >= field.accessLevel && this.User.userType == (int)enumUserSecurityLevel.CANDIDATE))
                    {
                        visibleTabCount++;

                        // Resume path: the saved tab is shown and the tabs before it are hidden.
                        if (lastTabCompleted > 0)
                        {
                            HtmlGenericControl li = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);
                            // A first tab that is not the saved one is hidden at once and skips
                            // the class reset below, though it still counts toward the step
                            // number.
                            if (tabIndex == 1 && field.recId != lastTabCompleted)
                            {
                                li.Attributes.Add("style", "display: none");
                                continue;
                            }

                            // On the saved tab, Previous is offered, Cancel is hidden and this tab
                            // becomes ActiveTabPanel. The break below leaves the later tabs'
                            // attributes untouched.
                            if (field.recId == lastTabCompleted)
                            {
                                btnPrevious.Visible = true;
                                btnCancelWizzard.Visible = false;

                                li.Attributes.Remove("style");
                                base.ActiveTabPanel = li.ClientID;

                                HiddenField hfBrowserTabIndex = (HiddenField)this.Page.Master.FindControl("hfTabIndex") as HiddenField;
                                // The zero-based position goes to the master page's hidden field
                                // only on first load and is cleared on postback. Example: a saved
                                // tab third in the list gives "2".
                                if (!this.Page.IsPostBack) hfBrowserTabIndex.Value = (tabIndex - 1).ToString();
                                else hfBrowserTabIndex.Value = "";

                                if (pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName) != null)
                                {
                                    Label lblTabText = (Label)pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName);
                                    // The step suffix is added only once, so reloads do not repeat
                                    // it. Example: the second permitted tab of four reads "(Step 2
                                    // of 4)".
                                    if (!lblTabText.Text.Contains("(Step ")) lblTabText.Text += " (Step " + visibleTabCount.ToString() + " of " + stageCount.ToString() + ")";
                                }

                                // If the saved tab is the last permitted one, Finish replaces
                                // Next. Both buttons validate the group named by the li ID without
                                // "li_", so "li_fDetails" gives "fDetails".
                                if (tabIndex == tabCount)
                                {
                                    btnFinish.Visible = true;
                                    btnFinish.ValidationGroup = li.ID.Replace("li_", "");
                                    btnNext.Visible = false;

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
                            // Permitted tabs before the saved one are reset to the plain tb-item
                            // class and hidden.
                            li.Attributes.Remove("style");

                            li.Attributes.Remove("class");
                            li.Attributes.Add("class", "tb-item");
                            li.Attributes.Add("style", "display: none");
                        }
                        else
                        {
                            HtmlGenericControl li = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);
                            if (li != null)
                            {
                                // On a fresh item, the first permitted tab is shown and becomes
                                // active, and each later one is hidden.
                                if (visibleTabCount == 1)
                                {
                                    li.Attributes.Remove("style");
                                    base.ActiveTabPanel = li.ClientID;
                                    HiddenField hfBrowserTabIndex = (HiddenField)this.Page.Master.FindControl("hfTabIndex") as HiddenField;
                                    if (!this.Page.IsPostBack) hfBrowserTabIndex.Value = (tabIndex - 1).ToString();
                                    else hfBrowserTabIndex.Value = "";

                                    if (pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName) != null)
                                    {
                                        Label lblTabText = (Label)pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName);
                                        if (!lblTabText.Text.Contains("(Step ")) lblTabText.Text += " (Step " + visibleTabCount.ToString() + " of " + stageCount.ToString() + ")";
                                    }

                                    if (tabIndex == tabCount)
                                    {
                                        btnFinish.Visible = true;
                                        btnFinish.ValidationGroup = li.ID.Replace("li_", "");
                                        btnNext.Visible = false;
                                    }
                                    else
                                    {
                                        btnFinish.Visible = false;
                                        btnNext.Visible = true;
                                        btnNext.ValidationGroup = li.ID.Replace("li_", "");
                                    }
                                }
                                else
                                {
                                    li.Attributes.Remove("style");

                                    li.Attributes.Remove("class");
                                    li.Attributes.Add("class", "tb-item");
                                    li.Attributes.Add("style", "display: none");
                                }
                            }
                        }
                    }
                    else
                    {
                        // Tabs the user's level does not reach are hidden.
                        HtmlGenericControl li = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);
                        if (li != null) li.Attributes.Add("style", "display: none");
                    }
                }
                else
                {
                    // Tabs marked hidden from the wizard are always hidden.
                    HtmlGenericControl li = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);
                    if (li != null) li.Attributes.Add("style", "display: none");
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Resolves each tab's "li_f" list item in pnlSurfaceForm and skips tabs without one; errors go
    /// to the common handler.
    /// </summary>
    private void SetActiveTab(ArrayList fieldTabs)
    {
        try
        {
            foreach (oSurfaceField field in fieldTabs)
            {
                HtmlGenericControl li = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);
                if (li != null)
                {
                    string activeTabClientId = li.ClientID;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
