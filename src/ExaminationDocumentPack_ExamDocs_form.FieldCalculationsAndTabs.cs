/*
 * Supports the exam-document form control with helper routines. They clear the bulk-update inputs,
 * derive values into form fields (years from a date, a birth date from an ID number, a band label
 * from a number, a count from a room type), show or hide fields by patient type, bind the compare
 * dropdowns and drive which wizard tab is shown. Most helpers find controls by composed IDs inside
 * pnlSurfaceForm, pnlBulkUpdate or pnlSurfaceCompare, and do nothing when a control is absent.
 * Patient type passes through Session["PatientType"]: SetPatientType writes it and then calls
 * SetCustomVisible, which reads it. Many methods catch any exception, pass it to the shared
 * exception handler and redirect to /error.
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
using System.Web.Script.Serialization;
using System.Reflection;

using framework_business;
using framework_library;
using Telerik.Web.UI;



public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : ISurfaceBase
{
    /// <summary>
    /// Resets every bulk-update input to empty so a new bulk edit starts blank. Each field's input
    /// is found as "bulk_" plus the field name. Section and group entries are skipped because they
    /// carry no input of their own. Text area, integer and currency inputs are text boxes and get
    /// empty text, a lookup dropdown loses its selection, and a field whose input is not on the
    /// panel is passed over.
    /// </summary>
    private void ClearBulkUpdate(ArrayList bulkFields)
    {
        try
        {
            foreach (oSurfaceField item in bulkFields)
            {
                if (item.surfaceFieldTypeId != (int)pNums.FieldType.Section
                    && item.surfaceFieldTypeId != (int)pNums.FieldType.Group)
                {
                    // The stored numeric type id is turned into the enum. Types without a case
                    // here, such as dates, fall through the switch and keep their value.
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), item.surfaceFieldTypeId))
                    {
                        case pNums.FieldType.TextArea:

                            TextBox tb = (TextBox)pnlBulkUpdate.FindControl("bulk_" + item.surfaceFieldName);
                            if (tb != null)
                            {
                                tb.Text = "";
                            }
                            break;

                        case pNums.FieldType.Integer:

                            TextBox tb2 = (TextBox)pnlBulkUpdate.FindControl("bulk_" + item.surfaceFieldName);
                            if (tb2 != null)
                            {
                                tb2.Text = "";
                            }
                            break;

                        case pNums.FieldType.Lookup:

                            DropDownList dl = (DropDownList)pnlBulkUpdate.FindControl("bulk_" + item.surfaceFieldName);
                            if (dl != null)
                            {
                                dl.ClearSelection();
                            }
                            break;

                        case pNums.FieldType.Currency:

                            TextBox tb3 = (TextBox)pnlBulkUpdate.FindControl("bulk_" + item.surfaceFieldName);
                            if (tb3 != null)
                            {
                                tb3.Text = "";
                            }
                            break;
                    }
                }
            }
        }
        catch (Exception e)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e, Session["user"], true);
            // Passing false to Redirect lets the current request carry on instead of ending the
            // response at this point, so code after the catch and the rest of the page lifecycle
            // still run.
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Writes the whole years between the date typed in the source box and the current time into
    /// the destination box. Nothing changes when either box is missing or the source text is empty;
    /// parsing and the year count are left to the utils helpers.
    /// </summary>
    private void CalculateAge(String sourceID, String destinationID)
    {
        // This starting instance is replaced by the FormatAge result before it is read.
        oAge age = new oAge();
        TextBox sourceField = (TextBox)pnlSurfaceForm.FindControl(sourceID);
        TextBox destinationField = (TextBox)pnlSurfaceForm.FindControl(destinationID);
        if (sourceField != null && sourceField.Text != string.Empty && destinationField != null)
        {
            age = utils.FormatAge(utils.formatStringToDate(sourceField.Text), DateTime.Now);
            destinationField.Text = age.years.ToString();
        }
    }

    /// <summary>
    /// Turns a numeric value into a label through a band table, kept as another surface whose id
    /// sits in the field's actionValue. Columns ending in _Bottom, _Top and _Lookup are renamed to
    /// fixed names, rows are ordered by Bottom, and the first matching band wins. The first band is
    /// open below (only Top is checked), the last is open above (only Bottom is checked), and
    /// middle bands include both ends. Example with bands 0–10 Low, 11–20 Mid, 21–30 High: -5 gives
    /// Low, 15 gives Mid, 99 gives High, and 10.5 falls between bands and gives an empty string.
    /// </summary>
    private string CalculateLookup(oSurfaceField lookupField, decimal sourceValue)
    {
        string lookup = string.Empty;
        try
        {
            int surfaceLookupId = 0;
            // A blank or non-numeric actionValue leaves the id at 0, so the check below returns an
            // empty label for both missing and invalid ids.
            int.TryParse(lookupField.actionValue, out surfaceLookupId);
            if (surfaceLookupId <= 0)
            {
                return lookup;
            }
            DataTable tableData = xData.GetSurfaceDataAll(surfaceLookupId, true, false);
            // Matching on the suffix lets the band columns carry whatever field prefix the lookup
            // surface uses, while the code below uses the plain names.
            foreach (DataColumn column in tableData.Columns)
            {
                if (column.ColumnName.EndsWith("_Bottom"))
                {
                    column.ColumnName = "Bottom";
                }
                else if (column.ColumnName.EndsWith("_Top"))
                {
                    column.ColumnName = "Top";
                }
                else if (column.ColumnName.EndsWith("_Lookup"))
                {
                    column.ColumnName = "Lookup";
                }
            }
            // Looking up an unknown column name returns null, so a lookup surface without all
            // three roles returns an empty label instead of failing on a row read.
            if (tableData.Columns["Bottom"] == null
                || tableData.Columns["Top"] == null
                || tableData.Columns["Lookup"] == null)
            {
                return lookup;
            }
            // The rows are copied in Bottom order into a new table, so the loop below checks bands
            // in ascending order.
            tableData.DefaultView.Sort = "Bottom";
            // ToTable copies the rows in the view's sort order, so the foreach below walks bands
            // from the lowest Bottom up.
            tableData = tableData.DefaultView.ToTable();
            // Counts row positions so the first and last rows can be treated as open-ended bands.
            int i = 0;
            foreach (DataRow row in tableData.Rows)
            {
                decimal bottom = new decimal();
                // The first row passes even when its Bottom is blank, and the last row passes even
                // when its Top is blank. That lets the outer bands leave their open end empty.
                if (decimal.TryParse(row["Bottom"].ToString(), out bottom)
                    || i == 0)
                {
                    decimal top = new decimal();
                    if (decimal.TryParse(row["Top"].ToString(), out top)
                        || i == tableData.Rows.Count - 1)
                    {
                        // With a single-row table this first-row branch applies and the last-row
                        // branch is never reached. Only Top is compared, so a value above it
                        // returns an empty label.
                        if (i == 0)
                        {
                            if (sourceValue <= top)
                            {
                                lookup = row["Lookup"].ToString();
                                break;
                            }
                            else
                            {
                                i++;
                                continue;
                            }
                        }
                        else if (i == tableData.Rows.Count - 1)
                        {
                            if (sourceValue >= bottom)
                            {
                                lookup = row["Lookup"].ToString();
                                break;
                            }
                            else
                            {
                                i++;
                                continue;
                            }
                        }

                        // Only middle rows get here, because the first-row and last-row branches
                        // either break or continue.
                        if (sourceValue >= bottom && sourceValue <= top)
                        {
                            lookup = row["Lookup"].ToString();
                            break;
                        }
                        else
                        {
                            // No continue is needed here; the loop simply moves on to the next
                            // band.
                            i++;
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e, Session["user"], true);
            Response.Redirect("/error", false);
        }

        return lookup;
    }

    /// <summary>
    /// The same band lookup as the oSurfaceField overload, except the lookup surface id is read
    /// from the actionValue column of a field data row. A DBNull value becomes an empty string,
    /// fails the parse and returns an empty label.
    /// </summary>
    private string CalculateLookup(DataRow lookupFieldRow, decimal sourceValue)
    {
        string lookup = string.Empty;
        try
        {
            int surfaceLookupId = 0;
            int.TryParse(lookupFieldRow["actionValue"].ToString(), out surfaceLookupId);
            if (surfaceLookupId <= 0)
            {
                return lookup;
            }
            DataTable tableData = xData.GetSurfaceDataAll(surfaceLookupId, true, false);
            foreach (DataColumn column in tableData.Columns)
            {
                if (column.ColumnName.EndsWith("_Bottom"))
                {
                    column.ColumnName = "Bottom";
                }
                else if (column.ColumnName.EndsWith("_Top"))
                {
                    column.ColumnName = "Top";
                }
                else if (column.ColumnName.EndsWith("_Lookup"))
                {
                    column.ColumnName = "Lookup";
                }
            }
            if (tableData.Columns["Bottom"] == null
                || tableData.Columns["Top"] == null
                || tableData.Columns["Lookup"] == null)
            {
                return lookup;
            }
            // The sorted view is copied into a new table, so bands are walked in Bottom order.
            tableData.DefaultView.Sort = "Bottom";
            tableData = tableData.DefaultView.ToTable();
            int i = 0;
            foreach (DataRow row in tableData.Rows)
            {
                decimal bottom = new decimal();
                if (decimal.TryParse(row["Bottom"].ToString(), out bottom)
                    || i == 0)
                {
                    decimal top = new decimal();
                    if (decimal.TryParse(row["Top"].ToString(), out top)
                        || i == tableData.Rows.Count - 1)
                    {
                        if (i == 0)
                        {
                            if (sourceValue <= top)
                            {
                                lookup = row["Lookup"].ToString();
                                break;
                            }
                            else
                            {
                                i++;
                                continue;
                            }
                        }
                        else if (i == tableData.Rows.Count - 1)
                        {
                            if (sourceValue >= bottom)
                            {
                                lookup = row["Lookup"].ToString();
                                break;
                            }
                            else
                            {
                                i++;
                                continue;
                            }
                        }

                        if (sourceValue >= bottom && sourceValue <= top)
                        {
                            lookup = row["Lookup"].ToString();
                            break;
                        }
                        else
                        {
                            i++;
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e, Session["user"], true);
            Response.Redirect("/error", false);
        }

        return lookup;
    }

    /// <summary>
    /// Records the patient type chosen in a dropdown and applies its field visibility. Selected
    /// text containing "Adult" (case-sensitive, so "adult" does not match) stores 1; any other text
    /// stores 2. SetCustomVisible then reads that value from the session.
    /// </summary>
    private void SetPatientType(String sourceID)
    {
        try
        {
            DropDownList sourceField = (DropDownList)pnlSurfaceForm.FindControl(sourceID);
            if (sourceField != null)
            {
                // A list with no items has no selected item, and the resulting exception is
                // handled by the catch below.
                if (sourceField.SelectedItem.Text.Contains("Adult"))
                {
                    Session["PatientType"] = 1;
                }
                else
                {
                    Session["PatientType"] = 2;
                }

                // Visibility is reapplied right away, so the form matches the newly stored type
                // within the same request.
                SetCustomVisible();
            }
        }
        catch (Exception e)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Copies the default count of the chosen room type into the count box paired with this
    /// dropdown. The lookup record is fetched by the dropdown's selected value. Unknown dropdown
    /// IDs, an invalid lookup result or a missing text box leave the form unchanged.
    /// </summary>
    private void SetRoomTypeCountTextField(DropDownList list)
    {
        string recId = list.SelectedValue;
        DataTable roomLookup = xData.GetTypedByCriteriaSpecificTable(
            "recId",
            typeof(oSurfaceLookup),
            "recId",
            recId,
            "",
            "pal_",
            false);

        if (!utils.TableIsValid(roomLookup))
        {
            return;
        }

        // A blank or whitespace-only CustomCode, including a DBNull that prints as empty, gives
        // "1". For example, CustomCode "3" writes 3 and an empty code writes 1.
        string count = string.IsNullOrWhiteSpace(roomLookup.Rows[0]["CustomCode"].ToString()) ? "1" : roomLookup.Rows[0]["CustomCode"].ToString();
        // Each case pairs a type dropdown ID with the ID of the count box it fills. The bathroom
        // dropdown writes to the PropertySetup group's Count box.
        switch (list.ID)
        {
            case "Bedrooms_Bedrooms_BedroomTypes":
                TextBox bedroomsTextField = (TextBox)pnlSurfaceForm.FindControl("Bedrooms_Bedrooms_Count");
                if (bedroomsTextField == null)
                {
                    return;
                }
                bedroomsTextField.Text = count;
                break;

            case "Bathrooms_Bathrooms_BathroomTypes":
                TextBox bathroomsTextField = (TextBox)pnlSurfaceForm.FindControl("PropertySetup_PropertySetupGroup_Count");
                if (bathroomsTextField == null)
                {
                    return;
                }
                bathroomsTextField.Text = count;
                break;

            case "ReceptionRooms_ReceptionRooms_ReceptionRoomTypes":
                TextBox receptionRoomsTextField = (TextBox)pnlSurfaceForm.FindControl("ReceptionRooms_ReceptionsRooms_Count");
                if (receptionRoomsTextField == null)
                {
                    return;
                }
                receptionRoomsTextField.Text = count;
                break;

            case "Garages_Garages_Garages":
                TextBox garagesTextField = (TextBox)pnlSurfaceForm.FindControl("Garages_Garages_Count");
                if (garagesTextField == null)
                {
                    return;
                }
                garagesTextField.Text = count;
                break;

            case "OtherRooms_OtherRooms_OtherRoomTypes":
                TextBox roomsTextField = (TextBox)pnlSurfaceForm.FindControl("OtherRooms_OtherRooms_Count");
                if (roomsTextField != null)
                {
                    roomsTextField.Text = count;
                }
                break;
        }
    }

    /// <summary>
    /// Fills the destination box with a birth date derived from the ID number in the source box
    /// through utils.FormatBirthdayFromID. Unlike CalculateAge, the source text is passed on even
    /// when empty.
    /// </summary>
    private void CalculatebirthdayFromID(string sourceID, string destinationID)
    {
        oAge age = new oAge();
        TextBox sourceField = (TextBox)pnlSurfaceForm.FindControl(sourceID);
        TextBox destinationField = (TextBox)pnlSurfaceForm.FindControl(destinationID);
        if (sourceField != null && destinationField != null)
        {
            // In this custom format the slash is replaced by the current culture's date separator,
            // so the written text follows the server culture.
            destinationField.Text = utils.FormatBirthdayFromID(sourceField.Text).ToString("dd/MM/yyyy");
        }
    }

    /// <summary>
    /// When the main grid is tabbed, reselects on the client the tab that the given repeater
    /// belongs to. The section id is the repeater ID with "rpt" removed, so "rpt42" gives 42. A
    /// remainder that is not a number makes int.Parse throw, and this method has no catch.
    /// </summary>
    private void KeepSelectedGridTab(Repeater repeater)
    {
        if (SurfaceApp != null)
        {
            if (MainGridOptions.isTabbed)
            {
                int activeTabID = int.Parse(repeater.ID.Replace("rpt", ""));
                // Fetches the active top-level sections of this app (parentId 0, section type) in
                // sequence order. The position found below assumes the rendered tabs follow this
                // same order.
                ArrayList tabs = xData.GetTypedByCriteriaSpecific(
                        "recId",
                        typeof(oSurfaceField),
                        "surfaceId,isActive,parentId,surfaceFieldTypeId",
                        SurfaceApp.recId + ",1,0," + (int)pNums.FieldType.Section,
                        "sequence",
                        "pal_",
                        false);

                int i = 0;
                foreach (oSurfaceField field in tabs)
                {
                    i++;
                    if (field.recId == activeTabID)
                    {
                        // i is one-based and jQuery's :eq is zero-based, hence i - 1. For example,
                        // a match on the third section selects li:eq(2).
                        string script = "$('#gSurfaceTabs li:eq(" + (i - 1) + ") a').tab('show');";
                        // The startup script runs after the page loads. ScriptManager ignores a
                        // second registration with the same type and key in one request.
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "ClickGridTab", script, true);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the app template for the given surface for each module record with recId 10. The path
    /// is the shared controlPath joined with the module's control name, together with surfacePath.
    /// The method is static and uses only static members.
    /// </summary>
    private static void BuildControl(oSurface surface)
    {
        foreach (oModule module in xData.GetTypedByCriteriaSpecific(
            "recId",
            typeof(oModule),
            "recId",
            10.ToString(),
            "",
            "pal_",
            false))
        {
            surfaceHandler.BuildSurfaceAppTemplate(surface, controlPath + module.control, surfacePath, true);
        }
    }

    /// <summary>
    /// Starts a new record. The current item, its id and the active tab panel are cleared first, so
    /// later code sees no existing item. When the setup code is "STUD-1", the surface's active
    /// query fields with the next-exam-doc-number action each check through a stored procedure that
    /// the user still has an item code left. If none is left, a notice modal is shown and the form
    /// is not opened.
    /// </summary>
    private void NewItem()
    {
        oSurface app = SurfaceApp;
        SurfaceAppItem = null;
        SurfaceAppItemId = 0;
        ActiveTabPanel = string.Empty;
        oSurfaceItem item = new oSurfaceItem();
        item.surfaceId = app.recId;

        bool isBlocking = false;

        if (handler.ReturnSetup().code == "STUD-1")
        {
            // Each matching query field runs the same check; one empty result is enough to block
            // the form.
            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific(
                "recId",
                typeof(oSurfaceField),
                "surfaceId,isActive,surfaceFieldTypeId,actionType",
                item.surfaceId + ",1," + (int)pNums.FieldType.Query + "," + (int)pNums.QueryAction.PopulateNextExamDocNo,
                "",
                "pal_",
                false))
            {
                int userId = 0;
                // Without a valid session user the procedure is called with userId 0.
                if (utils.verifySession("user"))
                {
                    userId = ((oUser)Session["user"]).recId;
                }

                List<oDynamicParam> parameters = new List<oDynamicParam>();
                parameters.Add(new oDynamicParam { paramDisplayName = "userId", paramObject = userId });
                // Zero rows from the procedure means no code is left for this user.
                if (xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId", parameters, "pal_", false).Rows.Count == 0)
                {
                    // The notice label and literal are optional; the form stays blocked even when
                    // they are not found.
                    Label title = (Label)this.FindControl("lblModCleanTitle");
                    Literal body = (Literal)this.FindControl("litModCleanBody");
                    if (title != null && body != null)
                    {
                        title.Text = "All Exam Numbers used";
                        StringBuilder content = new StringBuilder();
                        content.AppendLine(@"Please note that there are no more Exam Numbers available to your user profile. Please contact Jane or Mary to re-issue Exam Numbers to your profile.");
                        body.Text = content.ToString();
                    }

                    isBlocking = true;
                    // The modal's client ID is "modClean" followed by the app name, so each app on
                    // a page opens its own dialog.
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showModClean", "$('#modClean" + SurfaceApp.name + "').modal();", true);
                }
            }
        }

        if (!isBlocking)
        {
            // Published apps go through the custom population path and others through the standard
            // one; both get the new empty item.
            if (SurfaceApp.isPublished)
            {
                PopulateSurfaceFormCustom(item, true);
            }
            else
            {
                PopulateSurfaceForm(item, true);
            }
            // The form panel is brought forward before the optional modal is opened around it.
            TogglePanels("pnlSurfaceForm");

            if (SurfaceApp.isModal)
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
            }
        }
    }

    /// <summary>
    /// Shows or hides patient-information controls by the type stored in the session. Value 1 shows
    /// the adult-only controls and hides the paediatric ones, 2 does the reverse, and any other
    /// number hides both sets. Nothing happens when the session key is not set, and controls absent
    /// from the page are skipped.
    /// </summary>
    private void SetCustomVisible()
    {
        try
        {
            if (utils.verifySession("PatientType"))
            {
                // A non-numeric session value makes Convert.ToInt32 throw, which is handled by the
                // catch.
                Boolean isAdult = Convert.ToInt32(Session["PatientType"].ToString()) == 1;
                Boolean isPaed = Convert.ToInt32(Session["PatientType"].ToString()) == 2;
                int patientTypeId = Convert.ToInt32(Session["PatientType"].ToString());

                //Patient Details
                Control hiddenControl = this.FindControl("srtPatientInformation_PatientDetails_IDPassportNumber");
                if (hiddenControl != null) { hiddenControl.Visible = isAdult; }

                hiddenControl = this.FindControl("srtPatientInformation_PatientDetails_TelephoneH");
                if (hiddenControl != null) { hiddenControl.Visible = isAdult; }
                hiddenControl = this.FindControl("srtPatientInformation_PatientDetails_TelephoneW");
                if (hiddenControl != null) { hiddenControl.Visible = isAdult; }
                hiddenControl = this.FindControl("srtPatientInformation_PatientDetails_EmailAddress");
                if (hiddenControl != null) { hiddenControl.Visible = isAdult; }
                hiddenControl = this.FindControl("srtPatientInformation_PatientDetails_NumberofChildren");
                if (hiddenControl != null) { hiddenControl.Visible = isAdult; }
                hiddenControl = this.FindControl("srtPatientInformation_PatientDetails_AgesofChildren");
                if (hiddenControl != null) { hiddenControl.Visible = isAdult; }
                hiddenControl = this.FindControl("srtPatientInformation_PatientDetails_EmployerName");
                if (hiddenControl != null) { hiddenControl.Visible = isAdult; }
                hiddenControl = this.FindControl("srtPatientInformation_PatientDetails_Occupation");
                if (hiddenControl != null) { hiddenControl.Visible = isAdult; }

                hiddenControl = this.FindControl("srtPatientInformation_PatientDetails_Age");
                if (hiddenControl != null) { hiddenControl.Visible = isPaed; }
                hiddenControl = this.FindControl("srtPatientInformation_PatientDetails_BirthHeightcm");
                if (hiddenControl != null) { hiddenControl.Visible = isPaed; }
                hiddenControl = this.FindControl("srtPatientInformation_PatientDetails_BirthWeightkg");
                if (hiddenControl != null) { hiddenControl.Visible = isPaed; }
                hiddenControl = this.FindControl("srtPatientInformation_PatientDetails_CurrentHeightcm");
                if (hiddenControl != null) { hiddenControl.Visible = isPaed; }
                hiddenControl = this.FindControl("srtPatientInformation_PatientDetails_CurrentWeightkg");
                if (hiddenControl != null) { hiddenControl.Visible = isPaed; }
                hiddenControl = this.FindControl("srtPatientInformation_PatientDetails_Placeholder");
                if (hiddenControl != null) { hiddenControl.Visible = isPaed; }

                //Spouse Details
                hiddenControl = this.FindControl("divfPatientInformation_MotherDetails");
                if (hiddenControl != null) { hiddenControl.Visible = isPaed; }

                hiddenControl = this.FindControl("divfPatientInformation_FatherDetails");
                if (hiddenControl != null) { hiddenControl.Visible = isPaed; }

                hiddenControl = this.FindControl("divfPatientInformation_SpouseDetailsifapplicable");
                if (hiddenControl != null) { hiddenControl.Visible = isAdult; }

                //Finance
                hiddenControl = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromPatient");
                if (hiddenControl != null) { hiddenControl.Visible = isAdult; }
                hiddenControl = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromSpouse");
                if (hiddenControl != null) { hiddenControl.Visible = isAdult; }
                hiddenControl = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromMother");
                if (hiddenControl != null) { hiddenControl.Visible = isPaed; }
                hiddenControl = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromFather");
                if (hiddenControl != null) { hiddenControl.Visible = isPaed; }

                hiddenControl = this.FindControl("srtPatientInformation_EmergencyContact_CopyFromSpouse");
                if (hiddenControl != null) { hiddenControl.Visible = isAdult; }
                hiddenControl = this.FindControl("srtPatientInformation_EmergencyContact_CopyFromMother");
                if (hiddenControl != null) { hiddenControl.Visible = isPaed; }
                hiddenControl = this.FindControl("srtPatientInformation_EmergencyContact_CopyFromFather");
                if (hiddenControl != null) { hiddenControl.Visible = isPaed; }

                // Each update panel that is found is asked to re-render, so the visibility change
                // reaches the browser during a partial postback.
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
        catch (Exception e)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills each compare dropdown, one per surface column, with the surface's records. Each record
    /// is labelled by the first filterable, comparable field in sequence order; if no field
    /// qualifies nothing is bound. Data comes from child-surface query data for the parent item
    /// when this is a child surface, from the given surface's child data for the current item when
    /// parentSurface is set, and otherwise from the label field's stored values. Date labels are
    /// shown as day/month/year.
    /// </summary>
    private void BindCompareDropdowns(oSurface surface, string parentSurface = "")
    {
        try
        {
            oSurfaceField labelField = null;
            // Only the first field in sequence order is used; the loop breaks right after taking
            // it.
            foreach (oSurfaceField item in xData.GetTypedByCriteriaSpecific(
                "recId",
                typeof(oSurfaceField),
                "surfaceId,isFilter,isComparable",
                surface.recId + ",1,1",
                "sequence",
                "pal_",
                false))
            {
                labelField = item;
                break;
            }

            if (labelField != null)
            {
                // Dropdown IDs are "ddlCompare_" plus the column number, two underscores and the
                // surface id, with two underscores and the parent appended when one is given. For
                // example, column 2 of surface 7 under parent "5" is ddlCompare_2__7__5.
                for (int i = 1; i <= surface.columnCount; i++)
                {
                    DropDownList list = null;
                    DataView dv = null;

                    if (parentSurface != "")
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + i + "__" + surface.recId + "__" + parentSurface) != null)
                        {
                            list = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i + "__" + surface.recId + "__" + parentSurface);
                        }
                    }
                    else
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + i + "__" + surface.recId) != null)
                        {
                            list = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i + "__" + surface.recId);
                        }
                    }

                    if (IsChildSurface)
                    {
                        DataTable dt = new DataTable();
                        dt = xData.GetChildSurfaceQueryData(SurfaceApp.recId, base.ParentSurfaceItemId, 0, false);
                        dv = dt.DefaultView;
                        list.DataSource = dt;
                        list.DataValueField = "itemID";
                        list.DataTextField = labelField.surfaceFieldName;
                        dv = dt.DefaultView;
                        dv.Sort = labelField.surfaceFieldName + " DESC";
                        if (labelField.surfaceFieldTypeId == (int)pNums.FieldType.Date)
                        {
                            // The expression column converts the label value to DateTime, so the
                            // format string applies as a date.
                            dt.Columns.Add("dateField", typeof(DateTime), labelField.surfaceFieldName);
                            list.DataTextField = "dateField";
                            list.DataTextFormatString = "{0:dd/MM/yyyy}";
                            dv.Sort = labelField.surfaceFieldName + " DESC";
                        }
                    }
                    else if (parentSurface != "")
                    {
                        // With no current item, no new data source is set, but the list is still
                        // bound below.
                        if (SurfaceAppItem != null)
                        {
                            DataTable dt = new DataTable();
                            dt = xData.GetChildSurfaceQueryData(surface.recId, SurfaceAppItem.recId, 0, false);
                            dv = dt.DefaultView;
                            list.DataValueField = "itemID";
                            list.DataTextField = labelField.surfaceFieldName;
                            if (labelField.surfaceFieldTypeId == (int)pNums.FieldType.Date)
                            {
                                dt.Columns.Add("dateField", typeof(DateTime), labelField.surfaceFieldName);
                                list.DataTextField = "dateField";
                                list.DataTextFormatString = "{0:dd/MM/yyyy}";
                                dv.Sort = labelField.surfaceFieldName + " DESC";
                            }

                            list.DataSource = dv;
                        }
                    }
                    else
                    {
                        // Each row is one stored value of the label field for one item, so the
                        // item id is the option value.
                        dv = xData.GetTypedByCriteriaSpecificTable(
                            "recId",
                            typeof(oSurfaceFieldData),
                            "surfaceId,surfaceFieldID",
                            (surface.recId + "," + labelField.recId),
                            "",
                            "pal_",
                            false).DefaultView;
                        list.DataValueField = "surfaceItemId";
                        // Text labels sort ascending and date labels newest first.
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), labelField.surfaceFieldTypeId))
                        {
                            case pNums.FieldType.TextField:
                                list.DataTextField = "surfaceFieldValueChar";
                                dv.Sort = "surfaceFieldValueChar";

                                break;

                            case pNums.FieldType.Date:
                                list.DataTextField = "surfaceFieldValueDate";
                                list.DataTextFormatString = "{0:dd/MM/yyyy}";
                                dv.Sort = "surfaceFieldValueDate DESC";
                                break;
                        }

                        list.DataSource = dv;
                    }

                    list.DataBind();

                    // Column i preselects item i-1 when the list is long enough, capped at index
                    // 3. Example: column 3 with 5 items picks index 2, column 5 picks index 3, and
                    // column 3 with only 2 items falls to index 1. Column 1 keeps the default
                    // selection. The change handler runs for every column, whether or not the
                    // index changed.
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
                    {
                        ddlCompare_SelectedIndexChanged(list, EventArgs.Empty);
                    }
                }
            }
        }
        catch (Exception e)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Sets up the wizard tab strip. It counts the tabs the user may see, finds the position of the
    /// last one, and leaves a single tab shown: the item's last completed tab when one is stored,
    /// otherwise the first visible tab. That tab gets a "(Step n of m)" suffix on its label and the
    /// Next or Finish button with its validation group; the other tabs are hidden.
    /// </summary>
    private void SetLastTabUsed(ArrayList fieldTabs)
    {
        int lastTabUsed = 0;
        try
        {
            int lastTabIndex = 0;
            int currentTabIndex = 0;
            int tabIndexCount = 0;

            foreach (oSurfaceField item in fieldTabs)
            {
                if (!item.isHiddenFromWizzard)
                {
                    // A tab counts when it is not hidden from the wizard and the user's type
                    // reaches its access level. Administrators are judged by their mimic user type
                    // instead. The && pairs bind tighter than ||, so each side is a complete rule.
                    if (User.userType >= item.accessLevel && User.userType != (int)pNums.UserType.Administrator
                        || User.mimicUserType >= item.accessLevel && User.userType == (int)pNums.UserType.Administrator)
                    {
                        tabIndexCount += 1;
                    }
                }
            }

            for (int i = 0; i < fieldTabs.Count; i++)
            {
                oSurfaceField field = (oSurfaceField)fieldTabs[i];
                if (!field.isHiddenFromWizzard)
                {
                    if (User.userType >= field.accessLevel && User.userType != (int)pNums.UserType.Administrator
                        || User.mimicUserType >= field.accessLevel && User.userType == (int)pNums.UserType.Administrator)
                    {
                        // Keeps the one-based position, in the full list, of the last visible tab,
                        // so it can be compared directly with currentTabIndex below.
                        lastTabIndex = i + 1;
                    }
                }
            }

            if (SurfaceAppItem != null)
            {
                lastTabUsed = SurfaceAppItem.lastTabCompleted;
            }

            // showTabCount counts visible tabs so far and becomes the step number shown on the
            // label.
            int showTabCount = 0;
            foreach (oSurfaceField item in fieldTabs)
            {
                currentTabIndex += 1;
                if (!item.isHiddenFromWizzard)
                {
                    if (User.userType >= item.accessLevel && User.userType != (int)pNums.UserType.Administrator
                         || User.mimicUserType >= item.accessLevel && User.userType == (int)pNums.UserType.Administrator)
                    {
                        showTabCount = showTabCount + 1;

                        // Resume path: a stored last completed tab decides which tab is shown.
                        if (lastTabUsed > 0)
                        {
                            HtmlGenericControl tab = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + item.surfaceFieldName);
                            // The tab in first position is hidden and skipped unless it is the
                            // resumed tab.
                            if (currentTabIndex == 1)
                            {
                                if (item.recId != lastTabUsed)
                                {
                                    tab.Attributes.Add("style", "display: none");
                                    continue;
                                }
                            }

                            // Example: tabs A, B (hidden from the wizard), C and D, with D stored
                            // as last completed, give tabIndexCount 3 and lastTabIndex 4. A and C
                            // are hidden, and D shows as "(Step 3 of 3)" with Finish. The loop
                            // then stops, so later tabs keep their current attributes.
                            if (item.recId == lastTabUsed)
                            {
                                btnPrevious.Visible = true;
                                btnCancelWizzard.Visible = false;
                                tab.Attributes.Remove("style");
                                ActiveTabPanel = tab.ClientID;
                                HiddenField hf_tabIndex = this.Page.Master.FindControl("hfTabIndex") as HiddenField;
                                // The hidden field gets the tab's zero-based position only on the
                                // first load; on postback it is cleared.
                                if (!Page.IsPostBack)
                                {
                                    hf_tabIndex.Value = (currentTabIndex - 1).ToString();
                                }
                                else
                                {
                                    hf_tabIndex.Value = "";
                                }

                                if (pnlSurfaceForm.FindControl("lbl_f" + item.surfaceFieldName) != null)
                                {
                                    Label lbl_stepName = (Label)pnlSurfaceForm.FindControl("lbl_f" + item.surfaceFieldName);
                                    // The check stops the step suffix from being added twice when
                                    // the label already carries it from an earlier pass.
                                    if (!lbl_stepName.Text.Contains("(Step "))
                                    {
                                        lbl_stepName.Text = lbl_stepName.Text + " (Step " + showTabCount.ToString() + " of " + tabIndexCount.ToString() + ")";
                                    }
                                }

                                // When the shown tab is the last visible one, Finish replaces
                                // Next. Either button validates the group named by the tab ID
                                // without its "li_" prefix.
                                if (currentTabIndex == lastTabIndex)
                                {
                                    btnFinish.Visible = true;
                                    btnFinish.ValidationGroup = tab.ID.Replace("li_", "");
                                    btnNext.Visible = false;
                                }
                                else
                                {
                                    btnFinish.Visible = false;
                                    btnNext.Visible = true;
                                    btnNext.ValidationGroup = tab.ID.Replace("li_", "");
                                }
                                break;
                            }
                            else
                            {
                                tab.Attributes.Remove("style");
                                tab.Attributes.Remove("class");
                                tab.Attributes.Add("class", "tb-item");
                                tab.Attributes.Add("style", "display: none");
                                continue;
                            }
                        }

                        // Fresh path: no tab is stored, so the first visible tab becomes active.
                        HtmlGenericControl genTab = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + item.surfaceFieldName);
                        if (genTab == null)
                        {
                            continue;
                        }

                        // Only the first visible tab is shown. Later visible tabs are hidden, and
                        // the loop continues so every tab is processed.
                        if (showTabCount == 1)
                        {
                            genTab.Attributes.Remove("style");
                            ActiveTabPanel = genTab.ClientID;
                            HiddenField hf_tabIndex = this.Page.Master.FindControl("hfTabIndex") as HiddenField;
                            if (!Page.IsPostBack)
                            {
                                hf_tabIndex.Value = (currentTabIndex - 1).ToString();
                            }
                            else
                            {
                                hf_tabIndex.Value = "";
                            }

                            if (pnlSurfaceForm.FindControl("lbl_f" + item.surfaceFieldName) != null)
                            {
                                Label lbl_stepName = (Label)pnlSurfaceForm.FindControl("lbl_f" + item.surfaceFieldName);
                                if (!lbl_stepName.Text.Contains("(Step "))
                                {
                                    lbl_stepName.Text = lbl_stepName.Text + " (Step " + showTabCount.ToString() + " of " + tabIndexCount.ToString() + ")";
                                }
                            }

                            if (currentTabIndex == lastTabIndex)
                            {
                                btnFinish.Visible = true;
                                btnFinish.ValidationGroup = genTab.ID.Replace("li_", "");
                                btnNext.Visible = false;
                            }
                            else
                            {
                                btnFinish.Visible = false;
                                btnNext.Visible = true;
                                btnNext.ValidationGroup = genTab.ID.Replace("li_", "");
                            }
                        }
                        else
                        {
                            genTab.Attributes.Remove("style");
                            genTab.Attributes.Remove("class");
                            genTab.Attributes.Add("class", "tb-item");
                            genTab.Attributes.Add("style", "display: none");
                            continue;
                        }
                    }
                    else
                    {
                        // Tabs above the user's access level are hidden.
                        HtmlGenericControl genTab = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + item.surfaceFieldName);
                        if (genTab != null)
                        {
                            genTab.Attributes.Add("style", "display: none");
                        }
                    }
                }
                else
                {
                    // Tabs flagged as hidden from the wizard are hidden whatever the user's
                    // access.
                    HtmlGenericControl genTab = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + item.surfaceFieldName);
                    if (genTab != null)
                    {
                        genTab.Attributes.Add("style", "display: none");
                    }
                }
            }
        }
        catch (Exception e)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    private void SetActiveTab(ArrayList fieldTabs)
    {
        try
        {
            foreach (oSurfaceField item in fieldTabs)
            {
                HtmlGenericControl tab = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + item.surfaceFieldName);
                if (tab != null)
                {
                    String tabId = tab.ClientID;
                }
            }
        }
        catch (Exception e)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
