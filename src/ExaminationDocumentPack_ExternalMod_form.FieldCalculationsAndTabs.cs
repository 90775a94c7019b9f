/*
 * Works out derived form values (age, birth date, banded lookups, room counts), shows or hides
 * patient fields by patient type, starts new items, fills the comparison dropdowns and sets which
 * wizard tab is shown on the form. Most methods find controls by building their IDs from surface
 * field names, so a renamed field must keep the matching prefixes ("bulk_", "li_f", "lbl_f",
 * "ddlCompare_") used here. SetPatientType writes Session["PatientType"] and then calls
 * SetCustomVisible, which reads it back. The guarded methods log through exception.HandleException
 * and then call Response.Redirect("/error", false). With false the response is not ended, so each
 * method returns normally after a failure, and CalculateLookup returns an empty string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;
using System.Text;
using System.Reflection;

public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : ISurfaceBase
{
    /// <summary>
    /// Resets the bulk-update inputs for the given fields, looking each one up as "bulk_" plus the
    /// field name inside pnlBulkUpdate. Dropdowns lose their selection, and Numeric, Int and
    /// Telephone text boxes are emptied. Every other field type is skipped. A field whose control
    /// is missing moves on to the next field with continue. A control with that ID but of another
    /// type fails the cast and goes to the catch block.
    /// </summary>
    private void ClearBulkUpdate(ArrayList bulkFields)
    {
        try
        {
            foreach (oSurfaceField field in bulkFields)
            {
                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                {
                    case pNums.FieldType.Dropdown:
                        DropDownList ddl = (DropDownList)pnlBulkUpdate.FindControl("bulk_" + field.surfaceFieldName);
                        if (ddl == null) continue;
                        ddl.ClearSelection();
                        break;
                    case pNums.FieldType.Numeric:
                    case pNums.FieldType.Int:
                        TextBox tb = (TextBox)pnlBulkUpdate.FindControl("bulk_" + field.surfaceFieldName);
                        if (tb == null) continue;
                        tb.Text = "";
                        break;
                    case pNums.FieldType.Telephone:
                        TextBox txt = (TextBox)pnlBulkUpdate.FindControl("bulk_" + field.surfaceFieldName);
                        if (txt == null) continue;
                        txt.Text = "";
                        break;
                    default:
                        continue;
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
    /// Writes the whole number of years between the date typed in the source box and the current
    /// time into the destination box. Nothing happens if either box is missing or the source box is
    /// empty. The source text is parsed by utils.formatStringToDate, so its accepted formats decide
    /// what input works.
    /// </summary>
    private void CalculateAge(String sourceID, String destinationID)
    {
        oAge age = new oAge();
        TextBox sourceBox = (TextBox)pnlSurfaceForm.FindControl(sourceID);
        TextBox destinationBox = (TextBox)pnlSurfaceForm.FindControl(destinationID);
        if (sourceBox != null && sourceBox.Text != string.Empty && destinationBox != null)
        {
            age = utils.FormatAge(utils.formatStringToDate(sourceBox.Text), DateTime.Now);
            destinationBox.Text = age.years.ToString();
        }
    }

    /// <summary>
    /// Maps a number to a band label held in another surface, whose ID is read from the field's
    /// actionValue. That surface's columns ending in _Bottom, _Top and _Lookup are renamed to
    /// Bottom, Top and Lookup. If any of the three is missing, or the ID does not parse to a
    /// positive number, the result is "". If two columns end with the same suffix, the second
    /// rename throws a duplicate-name error, which the catch block handles. The result is the
    /// Lookup text of the first band that matches, so a value equal to one band's Top and the next
    /// band's Bottom takes the earlier band.
    /// </summary>
    private String CalculateLookup(oSurfaceField lookupField, Decimal sourceValue)
    {
        String fieldValue = "";
        try
        {
            int lookupSurfaceId = 0;
            int.TryParse(lookupField.actionValue, out lookupSurfaceId);

            // int.TryParse leaves 0 on failure, so a blank or non-numeric actionValue stops here
            // with an empty result.
            if (lookupSurfaceId <= 0) return fieldValue;

            DataTable dt = xData.GetSurfaceDataAll(lookupSurfaceId, true, false);
            foreach (DataColumn dc in dt.Columns)
                if (dc.ColumnName.EndsWith("_Bottom")) dc.ColumnName = "Bottom";
                else if (dc.ColumnName.EndsWith("_Top")) dc.ColumnName = "Top";
                else if (dc.ColumnName.EndsWith("_Lookup")) dc.ColumnName = "Lookup";
            if (dt.Columns["Bottom"] == null || dt.Columns["Top"] == null || dt.Columns["Lookup"] == null) return fieldValue;
            // The rows are sorted by Bottom through the default view, and the loop below walks
            // that sorted copy.
            dt.DefaultView.Sort = "Bottom";
            dt = dt.DefaultView.ToTable();
            int i = 0;
            foreach (DataRow dr in dt.Rows)
            {
                Decimal bottom = 0; //For the first record, if the Bottom number is empty, we'll just set to Zero
                if (Decimal.TryParse(dr["Bottom"].ToString(), out bottom) || i == 0)
                {
                    Decimal top = 0; //For the last row, an empty Top value means there is no upper limit
                    if (Decimal.TryParse(dr["Top"].ToString(), out top) || i == dt.Rows.Count - 1)
                    {
                        // Only Top is compared on the first row, so anything at or below its Top
                        // matches, including values below its Bottom. Only Bottom is compared on
                        // the last row, so anything at or above it matches. Example with bands
                        // (blank-10 "A"), (10-20 "B"), (20-blank "C"). For 15, the first row fails
                        // because 15 > 10, and the second row gives "B" because 10 <= 15 <= 20.
                        // For 25, the third row is last and 25 >= 20, so the result is "C".
                        if (i == 0)
                        {
                            if (sourceValue <= top) //very first record and less than or equal to the top value
                            {
                                fieldValue = dr["Lookup"].ToString();
                                break;
                            }
                        }
                        else if (i == dt.Rows.Count - 1)
                        {
                            if (sourceValue >= bottom) //very last record and more than or greater than the bottom value
                            {
                                fieldValue = dr["Lookup"].ToString();
                                break;
                            }
                        }
                        else if (sourceValue >= bottom && sourceValue <= top) //between first and last
                        {
                            fieldValue = dr["Lookup"].ToString();
                            break;
                        }
                        i++;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        return fieldValue;
    }

    /// <summary>
    /// Does the same banded lookup as the overload above, except that the lookup surface ID is read
    /// from the "actionValue" column of a data row rather than from a field object. The renaming,
    /// sorting and first, middle and last row rules are identical, so a change to one overload
    /// normally needs the same change in the other.
    /// </summary>
    private String CalculateLookup(DataRow lookupFieldRow, Decimal sourceValue)
    {
        String fieldValue = "";
        try
        {
            int lookupSurfaceId = 0;
            int.TryParse(lookupFieldRow["actionValue"].ToString(), out lookupSurfaceId);

            if (lookupSurfaceId <= 0) return fieldValue;

            // Loads every row of the lookup surface. The suffix renaming below lets the loop use
            // fixed column names whatever prefix the lookup surface gives its columns.
            DataTable dt = xData.GetSurfaceDataAll(lookupSurfaceId, true, false);
            foreach (DataColumn dc in dt.Columns)
                if (dc.ColumnName.EndsWith("_Bottom")) dc.ColumnName = "Bottom";
                else if (dc.ColumnName.EndsWith("_Top")) dc.ColumnName = "Top";
                else if (dc.ColumnName.EndsWith("_Lookup")) dc.ColumnName = "Lookup";
            if (dt.Columns["Bottom"] == null || dt.Columns["Top"] == null || dt.Columns["Lookup"] == null) return fieldValue;
            dt.DefaultView.Sort = "Bottom";
            dt = dt.DefaultView.ToTable();
            int i = 0;
            foreach (DataRow dr in dt.Rows)
            {
                Decimal bottom = 0; //For the first record, if the Bottom number is empty, we'll just set to Zero
                if (Decimal.TryParse(dr["Bottom"].ToString(), out bottom) || i == 0)
                {
                    Decimal top = 0; //For the last row, an empty Top value means there is no upper limit
                    if (Decimal.TryParse(dr["Top"].ToString(), out top) || i == dt.Rows.Count - 1)
                    {
                        // The first row only needs sourceValue <= Top, and the last row only needs
                        // sourceValue >= Bottom. Middle rows need both bounds, and both bounds are
                        // inclusive.
                        if (i == 0)
                        {
                            if (sourceValue <= top) //very first record and less than or equal to the top value
                            {
                                fieldValue = dr["Lookup"].ToString();
                                break;
                            }
                        }
                        else if (i == dt.Rows.Count - 1)
                        {
                            if (sourceValue >= bottom) //very last record and more than or greater than the bottom value
                            {
                                fieldValue = dr["Lookup"].ToString();
                                break;
                            }
                        }
                        else if (sourceValue >= bottom && sourceValue <= top) //between first and last
                        {
                            fieldValue = dr["Lookup"].ToString();
                            break;
                        }
                        i++;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        return fieldValue;
    }

    /// <summary>
    /// Sets the session patient type from the selected item of the given dropdown. Any text
    /// containing "Adult" counts as Adult and everything else counts as Child. It then calls
    /// SetCustomVisible, which reads the session value written here, so the order of these two
    /// steps matters. A dropdown with no selected item throws and ends in the catch block.
    /// </summary>
    private void SetPatientType(String sourceID)
    {
        try
        {
            DropDownList ddlPatientType = (DropDownList)pnlSurfaceForm.FindControl(sourceID);
            if (ddlPatientType != null)
            {
                if (ddlPatientType.SelectedItem.Text.Contains("Adult"))
                    Session["PatientType"] = (int)pNums.PatientTypes.Adult;
                else
                    Session["PatientType"] = (int)pNums.PatientTypes.Child;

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
    /// Fills the count box that belongs to a room-type dropdown. It reads the lookup row whose
    /// recId is the selected value and uses its CustomCode, or "1" when CustomCode is blank or
    /// whitespace. Nothing is written if no lookup row is found, if the dropdown ID matches none of
    /// the cases, or if the target text box is not on the form.
    /// </summary>
    private void SetRoomTypeCountTextField(DropDownList list)
    {
        String sourceID = list.SelectedValue;
        DataTable dtRoomType = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookup), "recId", sourceID, "", "pal_", false);

        if (utils.TableIsValid(dtRoomType))
        {
            String newVal = string.IsNullOrWhiteSpace(dtRoomType.Rows[0]["CustomCode"].ToString()) ? "1" : dtRoomType.Rows[0]["CustomCode"].ToString();
            switch (list.ID)
            {
                case "Bedrooms_Bedrooms_BedroomTypes":
                    TextBox tbBedroomCount = (TextBox)pnlSurfaceForm.FindControl("Bedrooms_Bedrooms_Count");
                    if (tbBedroomCount == null) break;
                    tbBedroomCount.Text = newVal;
                    break;
                case "Bathrooms_Bathrooms_BathroomTypes":
                    // The bathroom dropdown writes to the PropertySetup_PropertySetupGroup_Count
                    // box, not to a Bathrooms_ ID like the other room types use.
                    TextBox tbBathroomCount = (TextBox)pnlSurfaceForm.FindControl("PropertySetup_PropertySetupGroup_Count");
                    if (tbBathroomCount == null) break;
                    tbBathroomCount.Text = newVal;
                    break;
                case "ReceptionRooms_ReceptionRooms_ReceptionRoomTypes":
                    TextBox tbReceptionCount = (TextBox)pnlSurfaceForm.FindControl("ReceptionRooms_ReceptionsRooms_Count");
                    if (tbReceptionCount == null) break;
                    tbReceptionCount.Text = newVal;
                    break;
                case "Garages_Garages_Garages":
                    TextBox tbGarageCount = (TextBox)pnlSurfaceForm.FindControl("Garages_Garages_Count");
                    if (tbGarageCount == null) break;
                    tbGarageCount.Text = newVal;
                    break;
                case "OtherRooms_OtherRooms_OtherRoomTypes":
                    TextBox tbOtherRoomCount = (TextBox)pnlSurfaceForm.FindControl("OtherRooms_OtherRooms_Count");
                    if (tbOtherRoomCount != null) tbOtherRoomCount.Text = newVal;
                    break;
            }
        }
    }

    /// <summary>
    /// Turns the ID number in the source box into a birth date through utils.FormatBirthdayFromID
    /// and writes it as dd/MM/yyyy. Unlike CalculateAge, this does not check for an empty source
    /// box, so any input handling is left to that utility.
    /// </summary>
    private void CalculatebirthdayFromID(String sourceID, String destinationID)
    {
        oAge age = new oAge();
        TextBox sourceBox = (TextBox)pnlSurfaceForm.FindControl(sourceID);
        TextBox destinationBox = (TextBox)pnlSurfaceForm.FindControl(destinationID);
        if (sourceBox != null && destinationBox != null)
            destinationBox.Text = utils.FormatBirthdayFromID(sourceBox.Text).ToString("dd/MM/yyyy");
    }

    /// <summary>
    /// Makes the client reopen the grid tab of the repeater being handled. It does this only when a
    /// surface is loaded and the main grid is tabbed. The field ID is the repeater ID with "rpt"
    /// removed, for example "rpt42" gives 42. An ID that is not numeric once "rpt" is removed makes
    /// int.Parse throw, and this method has no catch block.
    /// </summary>
    private void KeepSelectedGridTab(Repeater repeater)
    {
        if (SurfaceApp != null && MainGridOptions.isTabbed)
        {
            int surfaceFieldID = int.Parse(repeater.ID.Replace("rpt", ""));
            // Loads the surface's active top-level Repeater fields in sequence order. The position
            // of the field in this list is taken to be its position in the #gSurfaceTabs list, so
            // the two orders must match.
            ArrayList alTabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + pNums.FieldType.Repeater.GetHashCode(), "sequence", "pal_", false);
            int i = 0;
            foreach (oSurfaceField sf in alTabs)
            {
                i++;
                if (sf.recId == surfaceFieldID)
                {
                    // The counter is 1-based and jQuery's :eq is 0-based. If the third field
                    // matches, i is 3 and the script shows li:eq(2).
                    String script = "$('#gSurfaceTabs li:eq(" + (i - 1) + ") a').tab('show');";
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "ClickGridTab", script, true);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// For each SurfaceApp module record, builds the surface's template from that module's control
    /// path under controlPath and writes it to surfacePath.
    /// </summary>
    private static void BuildControl(oSurface surface)
    {
        foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", pNums.oModule.SurfaceApp.GetHashCode().ToString(), "", "pal_", false))
            surfaceHandler.BuildSurfaceAppTemplate(surface, controlPath + module.control, surfacePath, true);
    }

    /// <summary>
    /// Starts a blank item for the current surface. It clears the loaded item, its ID and the
    /// active tab first, so that later code does not treat the form as an existing record. The form
    /// is filled and shown only when no out-of-numbers modal was raised.
    /// </summary>
    private void NewItem()
    {
        oSurface surface = SurfaceApp;
        SurfaceAppItem = null;
        SurfaceAppItemId = 0;
        ActiveTabPanel = string.Empty;
        oSurfaceItem item = new oSurfaceItem();
        item.surfaceId = surface.recId;
        bool showOutOfNumbersModal = false;
        // Only for the "STUD-1" setup, each active AutoNumber field whose action is
        // GeneratePatientNumber checks that the user still has an unused exam number. The stored
        // procedure is called once per such field.
        if (handler.ReturnSetup(false).code == "STUD-1")
        {
            foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId,actionType", item.surfaceId + ",1," + pNums.FieldType.AutoNumber.GetHashCode()+","+pNums.CustomAction.GeneratePatientNumber.GetHashCode(), "", "pal_", false))
            {
                int userId = 0;
                // When no user is in the session, userId stays 0 and is passed to the stored
                // procedure anyway.
                if (utils.verifySession("user")) userId = ((oUser)Session["user"]).recId;
                List<oDynamicParam> dynParams = new List<oDynamicParam>();
                oDynamicParam dynParam = new oDynamicParam();
                dynParam.paramDisplayName = "userId";
                dynParam.paramObject = userId;
                dynParams.Add(dynParam);                
                // An empty result means no exam number is left for this user. The modal text is
                // set only when both of its controls are found, but the modal script is registered
                // and the form is held back in every such case.
                if (xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId", dynParams, "pal_", false).Rows.Count == 0)
                {
                    Label lblModCleanTitle = (Label)FindControl("lblModCleanTitle");
                    Literal litModCleanBody = (Literal)FindControl("litModCleanBody");
                    if (lblModCleanTitle != null && litModCleanBody != null)
                    {
                        lblModCleanTitle.Text = "All Exam Numbers used";
                        StringBuilder strBody = new StringBuilder();
                        strBody.AppendLine("Please note that there are no more Exam Numbers available to your user profile. Please contact Anna or Ben to re-issue Exam Numbers to your profile.");
                        litModCleanBody.Text = strBody.ToString();
                    }
                    showOutOfNumbersModal = true;
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showModClean", "$('#modClean" + SurfaceApp.name + "').modal();", true);
                }                
            }
        }
        if (!showOutOfNumbersModal)
        {
            // Published surfaces use the custom form builder and unpublished ones use the standard
            // builder. Both receive the new item and true.
            if (SurfaceApp.isPublished) PopulateSurfaceFormCustom(item, true);
            else PopulateSurfaceForm(item, true);

            TogglePanels("pnlSurfaceForm");
            if (SurfaceApp.isModal) ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
        }
    }

    /// <summary>
    /// Shows patient fields for adults or for children, based on Session["PatientType"]. Nothing
    /// changes when that session value is not set. A value that is neither Adult nor Child leaves
    /// both flags false, so every control listed here is hidden. Controls not found are skipped.
    /// </summary>
    private void SetCustomVisible()
    {
        try
        {
            if (utils.verifySession("PatientType"))
            {
                bool isAdult = Convert.ToInt32(Session["PatientType"].ToString()) == (int)pNums.PatientTypes.Adult;
                bool isChild = Convert.ToInt32(Session["PatientType"].ToString()) == (int)pNums.PatientTypes.Child;
                bool isAll = (Convert.ToInt32(Session["PatientType"].ToString()) == 3);
                Control ctrl = FindControl("srtPatientInformation_PatientDetails_IDPassportNumber");
                if (ctrl != null) ctrl.Visible = isAdult;

                ctrl = FindControl("srtPatientInformation_PatientDetails_TelephoneH");
                if (ctrl != null) ctrl.Visible = isAdult;

                ctrl = FindControl("srtPatientInformation_PatientDetails_TelephoneW");
                if (ctrl != null) ctrl.Visible = isAdult;

                ctrl = FindControl("srtPatientInformation_PatientDetails_EmailAddress");
                if (ctrl != null) ctrl.Visible = isAdult;

                ctrl = FindControl("srtPatientInformation_PatientDetails_NumberofChildren");
                if (ctrl != null) ctrl.Visible = isAdult;

                ctrl = FindControl("srtPatientInformation_PatientDetails_AgesofChildren");
                if (ctrl != null) ctrl.Visible = isAdult;

                ctrl = FindControl("srtPatientInformation_PatientDetails_EmployerName");
                if (ctrl != null) ctrl.Visible = isAdult;

                ctrl = FindControl("srtPatientInformation_PatientDetails_Occupation");
                if (ctrl != null) ctrl.Visible = isAdult;

                ctrl = FindControl("srtPatientInformation_PatientDetails_Age");
                if (ctrl != null) ctrl.Visible = isChild;

                ctrl = FindControl("srtPatientInformation_PatientDetails_BirthHeightcm");
                if (ctrl != null) ctrl.Visible = isChild;

                ctrl = FindControl("srtPatientInformation_PatientDetails_BirthWeightkg");
                if (ctrl != null) ctrl.Visible = isChild;

                ctrl = FindControl("srtPatientInformation_PatientDetails_CurrentHeightcm");
                if (ctrl != null) ctrl.Visible = isChild;

                ctrl = FindControl("srtPatientInformation_PatientDetails_CurrentWeightkg");
                if (ctrl != null) ctrl.Visible = isChild;

                ctrl = FindControl("srtPatientInformation_PatientDetails_Placeholder");
                if (ctrl != null) ctrl.Visible = isChild;

                ctrl = FindControl("divfPatientInformation_MotherDetails");
                if (ctrl != null) ctrl.Visible = isChild;

                ctrl = FindControl("divfPatientInformation_FatherDetails");
                if (ctrl != null) ctrl.Visible = isChild;

                ctrl = FindControl("divfPatientInformation_SpouseDetailsifapplicable");
                if (ctrl != null) ctrl.Visible = isAdult;

                ctrl = FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromPatient");
                if (ctrl != null) ctrl.Visible = isAdult;

                ctrl = FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromSpouse");
                if (ctrl != null) ctrl.Visible = isAdult;

                ctrl = FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromMother");
                if (ctrl != null) ctrl.Visible = isChild;

                ctrl = FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromFather");
                if (ctrl != null) ctrl.Visible = isChild;

                ctrl = FindControl("srtPatientInformation_EmergencyContact_CopyFromSpouse");
                if (ctrl != null) ctrl.Visible = isAdult;

                ctrl = FindControl("srtPatientInformation_EmergencyContact_CopyFromMother");
                if (ctrl != null) ctrl.Visible = isChild;

                ctrl = FindControl("srtPatientInformation_EmergencyContact_CopyFromFather");
                if (ctrl != null) ctrl.Visible = isChild;


                // The update panels around the changed controls are refreshed so that a partial
                // postback re-renders the new visibility. Each panel is skipped if it is not on
                // the form.
                if (FindControl("upPatientInformation_PatientDetails") != null) ((UpdatePanel)FindControl("upPatientInformation_PatientDetails")).Update();
                if (FindControl("upPatientInformation_SpouseDetailsifapplicable") != null) ((UpdatePanel)FindControl("upPatientInformation_SpouseDetailsifapplicable")).Update();
                if (FindControl("upPatientInformation_FatherDetails") != null) ((UpdatePanel)FindControl("upPatientInformation_FatherDetails")).Update();
                if (FindControl("upPatientInformation_MotherDetails") != null) ((UpdatePanel)FindControl("upPatientInformation_MotherDetails")).Update();
                if (FindControl("upPatientInformation_PersonResponsibleforAccountPayment") != null) ((UpdatePanel)FindControl("upPatientInformation_PersonResponsibleforAccountPayment")).Update();
                if (FindControl("upPatientInformation_EmergencyContact") != null) ((UpdatePanel)FindControl("upPatientInformation_EmergencyContact")).Update();
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills one comparison dropdown per surface column and pre-selects an item in each. Only the
    /// first field, by sequence, that is both a filter and comparable supplies the display text.
    /// Nothing is bound when the surface has no such field. With parentSurface set, the dropdown
    /// IDs get a "__" plus parentSurface suffix.
    /// </summary>
    private void BindCompareDropdowns(oSurface surface, String parentSurface = "")
    {
        try
        {
            oSurfaceField field = null;
            foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter,isComparable", surface.recId + ",1,1", "sequence", "pal_", false))
            {
                field = sf;
                break;
            }
            if (field != null)
            {
                for (int y = 1; y <= surface.columnCount; y++)
                {
                    DropDownList ddlCompare = null;
                    DataView dv = null;
                    if (parentSurface != "")
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + y + "__" + surface.recId + "__" + parentSurface) != null)
                            ddlCompare = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + y + "__" + surface.recId + "__" + parentSurface);
                    }
                    else
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + y + "__" + surface.recId) != null)
                            ddlCompare = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + y + "__" + surface.recId);
                    }

                    // A child surface lists the query rows of the parent item. When the field is a
                    // date, a computed DateTime column "dateField" is added so the text can be
                    // shown as dd/MM/yyyy.
                    if (IsChildSurface)
                    {
                        DataTable dt = new DataTable();
                        dt = xData.GetChildSurfaceQueryData(SurfaceApp.recId, base.ParentSurfaceItemId);
                        dv = dt.DefaultView;

                        ddlCompare.DataSource = dt;
                        ddlCompare.DataValueField = "itemID";
                        ddlCompare.DataTextField = field.surfaceFieldName;

                        dv = dt.DefaultView;
                        dv.Sort = field.surfaceFieldName + " DESC";
                        if (field.surfaceFieldTypeId == pNums.FieldType.Date.GetHashCode())
                        {
                            dt.Columns.Add("dateField", typeof(DateTime), field.surfaceFieldName);
                            ddlCompare.DataTextField = "dateField";
                            ddlCompare.DataTextFormatString = "{0:dd/MM/yyyy}";
                            dv.Sort = field.surfaceFieldName + " DESC";
                        }
                    }
                    else if (parentSurface != "")
                    {
                        // Inside a parent surface, rows come from the currently loaded item. If no
                        // item is loaded, no data source is set before DataBind.
                        if (SurfaceAppItem != null)
                        {
                            DataTable dt = new DataTable();
                            dt = xData.GetChildSurfaceQueryData(surface.recId, SurfaceAppItem.recId);
                            dv = dt.DefaultView;

                            ddlCompare.DataValueField = "itemID";
                            ddlCompare.DataTextField = field.surfaceFieldName;

                            if (field.surfaceFieldTypeId == pNums.FieldType.Date.GetHashCode())
                            {
                                dt.Columns.Add("dateField", typeof(DateTime), field.surfaceFieldName);
                                ddlCompare.DataTextField = "dateField";
                                ddlCompare.DataTextFormatString = "{0:dd/MM/yyyy}";
                                dv.Sort = field.surfaceFieldName + " DESC";
                            }

                            ddlCompare.DataSource = dv;
                        }
                    }
                    else
                    {
                        // A standalone surface lists the stored values of that one field, keyed by
                        // surfaceItemId. Textbox values sort A to Z and date values sort newest
                        // first. Other field types leave both the text field and the sort unset.
                        dv = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID", surface.recId + "," + field.recId, "", "pal_", false).DefaultView;
                        ddlCompare.DataValueField = "surfaceItemId";
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                        {
                            case pNums.FieldType.Textbox:
                                ddlCompare.DataTextField = "surfaceFieldValueChar";
                                dv.Sort = "surfaceFieldValueChar";
                                break;
                            case pNums.FieldType.Date:
                                ddlCompare.DataTextField = "surfaceFieldValueDate";
                                ddlCompare.DataTextFormatString = "{0:dd/MM/yyyy}";
                                dv.Sort = "surfaceFieldValueDate DESC";
                                break;
                        }
                        ddlCompare.DataSource = dv;
                    }
                    ddlCompare.DataBind();
                    // Column y pre-selects index y-1, capped at 3, and drops to a lower index when
                    // there are fewer items. For example, column 4 with 3 items gets index 2, and
                    // column 1 keeps the default index 0. The change handler is called in every
                    // case so that each column loads its data straight away.
                    if (y > 3 && ddlCompare.Items.Count > 3)
                    {
                        ddlCompare.SelectedIndex = 3;
                        ddlCompare_SelectedIndexChanged(ddlCompare, EventArgs.Empty);
                    }
                    else if (y > 2 && ddlCompare.Items.Count > 2)
                    {
                        ddlCompare.SelectedIndex = 2;
                        ddlCompare_SelectedIndexChanged(ddlCompare, EventArgs.Empty);
                    }
                    else if (y > 1 && ddlCompare.Items.Count > 1)
                    {
                        ddlCompare.SelectedIndex = 1;
                        ddlCompare_SelectedIndexChanged(ddlCompare, EventArgs.Empty);
                    }
                    else ddlCompare_SelectedIndexChanged(ddlCompare, EventArgs.Empty);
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
    /// Chooses which wizard tab is shown and sets the Previous, Next and Finish buttons. A tab
    /// counts as visible when it is not hidden from the wizard and the user's level meets its
    /// accessLevel. Mimic users are checked against mimicUserType instead. Every other tab's list
    /// item is hidden with an inline style.
    /// </summary>
    private void SetLastTabUsed(ArrayList fieldTabs)
    {
        int tabId = 0;
        try
        {
            int finalTab = 0;
            int curTab = 0;
            int availTabs = 0;

            //figure out the real number of tabs to display and the last tab the user can see
            foreach (oSurfaceField field in fieldTabs)
            {
                if (!field.isHiddenFromWizzard)
                {
                    if ((User.userType >= field.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= field.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                    {
                        availTabs++;
                    }
                }
            }

            // finalTab is the 1-based position in the full list of the last visible tab. availTabs
            // is how many tabs are visible. Example: with 5 tabs where only the second is hidden
            // from the wizard, availTabs is 4 and finalTab is 5.
            for (int i = 0; i < fieldTabs.Count; i++)
            {
                oSurfaceField field = (oSurfaceField)fieldTabs[i];
                if (!field.isHiddenFromWizzard)
                {
                    if ((User.userType >= field.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= field.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                    {
                        //keep recording the last tab a user can see
                        finalTab = i + 1;
                    }
                }
            }
            // lastTabCompleted holds a tab's record ID, not its position. A value of 0, or having
            // no loaded item, starts the wizard at the first visible tab.
            if (SurfaceAppItem != null) tabId = SurfaceAppItem.lastTabCompleted;
            int x = 0;
            // x is the position in the full list and curTab counts only visible tabs. In the
            // example above, the tab at x=3 is labelled "(Step 2 of 4)". It shows Finish only when
            // x equals finalTab, and Next otherwise.
            foreach (oSurfaceField field in fieldTabs)
            {
                x++;
                if (!field.isHiddenFromWizzard && ((User.userType >= field.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= field.accessLevel && User.userType == (int)pNums.UserType.Mimic)))
                {
                    curTab++;
                    if (tabId > 0)
                    {

                        HtmlGenericControl li = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);
                        // When resuming, the first tab is hidden unless it is the saved tab, so
                        // the wizard does not open on the first step.
                        if (x == 1 && field.recId != tabId)
                        {
                            li.Attributes.Add("style", "display: none");
                            continue;
                        }
                        if (field.recId == tabId)
                        {
                            btnPrevious.Visible = true;
                            btnCancelWizzard.Visible = false;
                            li.Attributes.Remove("style");
                            ActiveTabPanel = li.ClientID;
                            HiddenField hfTabIndex = this.Page.Master.FindControl("hfTabIndex") as HiddenField;
                            // The tab index goes into the master page's hidden field only on the
                            // first load. On postback it is cleared, which leaves the client's
                            // current tab as it is.
                            if (!Page.IsPostBack) hfTabIndex.Value = (x - 1).ToString();
                            else
                                hfTabIndex.Value = "";

                            if (pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName) != null)
                            {
                                Label lblTab = (Label)pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName);
                                // The "(Step " check stops the step text from being added again
                                // each time this method runs on the same label.
                                if (!lblTab.Text.Contains("(Step ")) lblTab.Text = lblTab.Text + " (Step " + curTab.ToString() + " of " + availTabs.ToString() + ")";
                            }
                            if (x == finalTab) //if we are at the last tab...
                            {
                                btnFinish.Visible = true;
                                // The validation group is the list item ID without "li_". For a
                                // field named Details that is "fDetails", so only that tab's
                                // validators run.
                                btnFinish.ValidationGroup = li.ID.Replace("li_", "");
                                btnNext.Visible = false;
                            }
                            else
                            {
                                btnFinish.Visible = false;
                                btnNext.Visible = true;
                                btnNext.ValidationGroup = li.ID.Replace("li_", "");
                            }
                            // The loop stops at the saved tab, so the list items of later tabs
                            // keep their current markup.
                            break;
                        }
                        else
                        {
                            li.Attributes.Remove("style");
                            li.Attributes.Remove("class");
                            li.Attributes.Add("class", "tb-item");
                            li.Attributes.Add("style", "display: none");
                        }

                    }
                    else
                    {
                        HtmlGenericControl li = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);
                        if (li == null)
                        { continue; }

                        // With no saved tab, the first visible tab becomes active and every later
                        // visible tab is hidden.
                        if (curTab == 1)
                        {
                            li.Attributes.Remove("style");
                            ActiveTabPanel = li.ClientID;
                            HiddenField hfTabIndex = this.Page.Master.FindControl("hfTabIndex") as HiddenField;
                            if (!Page.IsPostBack) hfTabIndex.Value = (x - 1).ToString();
                            else
                                hfTabIndex.Value = "";

                            if (pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName) != null)
                            {
                                Label lblTab = (Label)pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName);
                                if (!lblTab.Text.Contains("(Step ")) lblTab.Text = lblTab.Text + " (Step " + curTab.ToString() + " of " + availTabs.ToString() + ")";
                            }
                            if (x == finalTab) //if we are at the last tab...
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
                else
                {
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
    /// Walks the given tabs and reads the client ID of each list item found in the form panel.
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
                    String liClientID = li.ClientID;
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
