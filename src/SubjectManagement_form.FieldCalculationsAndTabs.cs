/*
 * Helper steps for the subject management surface form. They clear bulk-update inputs and fill
 * derived fields: an age from a date, a birthday from an ID, a label from a banded range table,
 * and a room count from a lookup's custom code. They also toggle patient-type dependent controls,
 * bind the compare dropdowns and drive the wizard tabs. Most controls are found by composed IDs
 * inside pnlSurfaceForm, pnlBulkUpdate or pnlSurfaceCompare, and a missing control is usually
 * skipped. SetPatientType writes Session["PatientType"] and then calls SetCustomVisible, which
 * reads it. NewItem and SetLastTabUsed both set ActiveTabPanel.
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

using Telerik.Web.UI;

using framework_business;

using framework_library;

/// <summary>
/// This partial class handles the form for the <see cref="controls_surface_custom_SubjectManagement_form"/>.
/// </summary>
public partial class controls_surface_custom_SubjectManagement_form : ISurfaceBase
{
  /// <summary>
  /// clears all the fields in the bulk update panel
  /// </summary>
  private void ClearBulkUpdate(ArrayList bulkFields)
  {
    try
    {
      // Each bulk input is found in pnlBulkUpdate by the prefix "bulk_" plus the field name, so a
      // field named "Weight" maps to "bulk_Weight". A control that isn't there is skipped rather
      // than treated as an error.
      foreach (oSurfaceField bulkField in bulkFields)
      {
        // Tab and display fields are skipped up front. Any other type not handled by the switch
        // below, such as dates or generated fields, is also left as it is.
        if ((pNums.FieldType)bulkField.surfaceFieldTypeId == pNums.FieldType.Tab || (pNums.FieldType)bulkField.surfaceFieldTypeId == pNums.FieldType.DisplayField)
        {
          continue;
        }

        // The stored integer type id is turned into a FieldType so it can be switched on. Number,
        // text-area and decimal inputs are emptied; dropdowns lose their selection but keep their
        // items.
        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), bulkField.surfaceFieldTypeId))
        {
          case pNums.FieldType.Number:
          {
            // The cast assumes the control found under this ID is a TextBox. Any other control
            // type throws and ends the whole loop in the catch below.
            TextBox bulkTextbox = (TextBox)this.pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
            if (bulkTextbox != null)
            {
              bulkTextbox.Text = "";
            }

            break;
          }
          case pNums.FieldType.Textarea:
          {
            TextBox bulkTextarea = (TextBox)this.pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
            if (bulkTextarea != null)
            {
              bulkTextarea.Text = "";
            }

            break;
          }
          case pNums.FieldType.Dropdown:
          {
            DropDownList bulkDropdownlist = (DropDownList)this.pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
            if (bulkDropdownlist != null)
            {
              bulkDropdownlist.ClearSelection();
            }

            break;
          }
          case pNums.FieldType.Decimal:
          {
            TextBox bulkTextbox = (TextBox)this.pnlBulkUpdate.FindControl("bulk_" + bulkField.surfaceFieldName);
            if (bulkTextbox != null)
            {
              bulkTextbox.Text = "";
            }

            break;
          }
        }
      }
    }
    catch (Exception exc)
    {
      // The error is logged against the session user and the response is sent to /error. Passing
      // false to Redirect leaves the rest of the request running instead of ending it here, so the
      // caller carries on after this method returns.
      exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, this.Session["user"], true);
      this.Response.Redirect("/error", false);
    }
  }

  /// <summary>
  /// Writes the whole years of age, measured from the date text in the source box up to the current
  /// moment, into the destination box. Only the years part of the computed age is used, so months
  /// and days are dropped. Nothing is written when either box is missing or the source text is
  /// empty.
  /// </summary>
  private void CalculateAge(string sourceID, string destinationID)
  {
    oAge age = new oAge();
    TextBox ageSource = (TextBox)this.pnlSurfaceForm.FindControl(sourceID);
    TextBox ageDest = (TextBox)this.pnlSurfaceForm.FindControl(destinationID);
    if (ageSource != null && ageSource.Text != string.Empty && ageDest != null)
    {
      age = utils.FormatAge(utils.formatStringToDate(ageSource.Text), DateTime.Now);
      ageDest.Text = age.years.ToString();
    }
  }

 /// <summary>
 /// Maps a numeric value to a label through a banded range table. The field's actionValue holds the
 /// id of another surface whose rows supply the bands. An empty string is returned when the id is
 /// non-numeric or not positive, when the table lacks any of the three band columns, or when the
 /// value falls in no band.
 /// </summary>
 private string CalculateLookup(oSurfaceField lookupField, decimal sourceValue)
  {
    string lookupDest = "";
    try
    {
      int lookupSource = 0;
      // TryParse leaves lookupSource at 0 for text that isn't an integer, and the check below
      // treats that as no lookup configured.
      int.TryParse(lookupField.actionValue, out lookupSource);
      if (lookupSource > 0)
      {
        DataTable lookupTable = xData.GetSurfaceDataAll(lookupSource, true, false);
        // Columns are renamed by suffix, so a column ending in "_Bottom", "_Top" or "_Lookup"
        // becomes "Bottom", "Top" or "Lookup". If two columns share a suffix, the second rename
        // clashes with the first, the DataTable throws, and control lands in the catch.
        foreach (DataColumn column in lookupTable.Columns)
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

        if (lookupTable.Columns["Bottom"] != null && lookupTable.Columns["Top"] != null && lookupTable.Columns["Lookup"] != null)
        {
          // Sorting the default view and copying it with ToTable gives a new table whose row order
          // follows Bottom, so the loop meets the lowest band first.
          lookupTable.DefaultView.Sort = "Bottom";
          lookupTable = lookupTable.DefaultView.ToTable();
          int i = 0;
          // The first band is open below (only Top is tested), the last band is open above (only
          // Bottom is tested), and middle bands include both ends. With sorted rows (blank, 10,
          // Low), (10, 20, Mid), (20, blank, High): 5 gives Low, 15 gives Mid and 25 gives High.
          // The value 10 gives Low, because the first match wins.
          foreach (DataRow row in lookupTable.Rows)
          {
            decimal bottom = 0.0M;
            // The "i == 0" clause lets the first row through with a blank Bottom, and the matching
            // clause on Top lets the last row through with a blank Top. An unparsed bound stays at
            // 0, but it is never compared in those positions. A middle row with an unreadable
            // bound is passed over without advancing i.
            if (decimal.TryParse(row["Bottom"].ToString(), out bottom) || i == 0)
            {
              decimal top = 0.0M;
              if (decimal.TryParse(row["Top"].ToString(), out top) || i == lookupTable.Rows.Count - 1)
              {
                //first row
                if (i == 0)
                {
                  if (sourceValue <= top)
                  {
                    lookupDest = row["Lookup"].ToString();
                    break;
                  }
                }
                //last row
                else if (i == lookupTable.Rows.Count - 1)
                {
                  if (sourceValue >= bottom)
                  {
                    lookupDest = row["Lookup"].ToString();
                    break;
                  }
                }
                else
                {
                  if (sourceValue >= bottom && sourceValue <= top)
                  {
                    lookupDest = row["Lookup"].ToString();
                    break;
                  }
                }
                i++;
              }
            }
          }
        }
      }
    }
    catch (Exception exc)
      {
        exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, this.Session["user"], true);
        this.Response.Redirect("/error", false);
      }

    return lookupDest;
  }

  /// <summary>
  /// Same banding as the overload above, but the lookup surface id is read from the "actionValue"
  /// column of a data row rather than from a field object. Both copies have to be changed together
  /// for the two callers to get the same results.
  /// </summary>
  private string CalculateLookup(DataRow lookupFieldRow, decimal sourceValue)
  {
    string lookupDest = "";
    try
    {
      int lookupSource = 0;
      // A DBNull cell turns into empty text that fails to parse, so lookupSource stays 0 and the
      // result is empty.
      int.TryParse(lookupFieldRow["actionValue"].ToString(), out lookupSource);
      if (lookupSource > 0)
      {
        DataTable lookupTable = xData.GetSurfaceDataAll(lookupSource, true, false);
        foreach (DataColumn column in lookupTable.Columns)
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

        if (lookupTable.Columns["Bottom"] != null && lookupTable.Columns["Top"] != null && lookupTable.Columns["Lookup"] != null)
        {
          lookupTable.DefaultView.Sort = "Bottom";
          lookupTable = lookupTable.DefaultView.ToTable();
          int i = 0;
          foreach (DataRow row in lookupTable.Rows)
          {
            decimal bottom = 0.0M;
            if (decimal.TryParse(row["Bottom"].ToString(), out bottom) || i == 0)
            {
              decimal top = 0.0M;
              if (decimal.TryParse(row["Top"].ToString(), out top) || i == lookupTable.Rows.Count - 1)
              {
                //first row
                if (i == 0)
                {
                  if (sourceValue <= top)
                  {
                    lookupDest = row["Lookup"].ToString();
                    break;
                  }
                }
                //last row
                else if (i == lookupTable.Rows.Count - 1)
                {
                  if (sourceValue >= bottom)
                  {
                    lookupDest = row["Lookup"].ToString();
                    break;
                  }
                }
                else
                {
                  if (sourceValue >= bottom && sourceValue <= top)
                  {
                    lookupDest = row["Lookup"].ToString();
                    break;
                  }
                }
                i++;
              }
            }
          }
        }
      }
    }
    catch (Exception exc)
    {
      exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, this.Session["user"], true);
      this.Response.Redirect("/error", false);
    }

    return lookupDest;
  }

  /// <summary>
  /// Records whether the patient is an adult from the selected text of the given dropdown, then
  /// reapplies field visibility. The test is a case-sensitive Contains, so any option text
  /// including "Adult" counts as adult, and every other option, including an empty one, counts as
  /// child. A dropdown with no selected item throws and goes to the catch.
  /// </summary>
  private void SetPatientType(string sourceID)
  {
    try
    {
      DropDownList patientTypeSource = (DropDownList)this.pnlSurfaceForm.FindControl(sourceID);
      if (patientTypeSource != null)
      {
        if (patientTypeSource.SelectedItem.Text.Contains("Adult"))
          Session["PatientType"] = (int)pNums.PatientTypes.Adult;
        else
          Session["PatientType"] = (int)pNums.PatientTypes.Child;

      // SetCustomVisible reads Session["PatientType"], so it has to run after the value is stored
      // above.
      SetCustomVisible();
      }
    }
    catch (Exception exc)
    {
      exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, this.Session["user"], true);
      this.Response.Redirect("/error", false);
    }
  }

  /// <summary>
  /// Copies a count for the selected room type into the matching count box. The selected value is
  /// used as a lookup recId, and that lookup's CustomCode becomes the count, defaulting to "1" when
  /// blank. For example, a type with CustomCode "2" chosen in Bedrooms_Bedrooms_BedroomTypes writes
  /// "2" into Bedrooms_Bedrooms_Count. No lookup row, an unlisted dropdown ID or a missing count
  /// box changes nothing.
  /// </summary>
  private void SetRoomTypeCountTextField(DropDownList list)
  {
    string typeId = list.SelectedValue.ToString();
    DataTable lookup = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookup), "recId", typeId, "", "pal_", false);
    if (utils.TableIsValid(lookup))
    {
      // Only the first lookup row is read.
      string count = string.IsNullOrWhiteSpace(lookup.Rows[0]["CustomCode"].ToString()) ? "1" : lookup.Rows[0]["CustomCode"].ToString();
      string ID = list.ID;
      // The count box IDs are spelled out for each dropdown rather than derived from the
      // dropdown's ID, so a renamed field needs its entry here changed as well.
      switch (ID)
      {
        case "Bedrooms_Bedrooms_BedroomTypes":
          TextBox bedCount = (TextBox)this.pnlSurfaceForm.FindControl("Bedrooms_Bedrooms_Count");
          if (bedCount != null)
          {
            bedCount.Text = count;
          }
          break;
        case "Bathrooms_Bathrooms_BathroomTypes":
          TextBox bathCount = (TextBox)this.pnlSurfaceForm.FindControl("PropertySetup_PropertySetupGroup_Count");
          if (bathCount != null)
          {
            bathCount.Text = count;
          }
          break;
        case "ReceptionRooms_ReceptionRooms_ReceptionRoomTypes":
          TextBox recCount = (TextBox)this.pnlSurfaceForm.FindControl("ReceptionRooms_ReceptionsRooms_Count");
          if (recCount != null)
          {
            recCount.Text = count;
          }
          break;
        case "Garages_Garages_Garages":
          TextBox garCount = (TextBox)this.pnlSurfaceForm.FindControl("Garages_Garages_Count");
          if (garCount != null)
          {
            garCount.Text = count;
          }
          break;
        case "OtherRooms_OtherRooms_OtherRoomTypes":
          TextBox othCount = (TextBox)this.pnlSurfaceForm.FindControl("OtherRooms_OtherRooms_Count");
          if (othCount != null)
          {
            othCount.Text = count;
          }
          break;
      }
    }
  }

  /// <summary>
  /// Fills the destination box with the birth date that utils.FormatBirthdayFromID derives from the
  /// ID text, formatted as day/month/four-digit year. Unlike CalculateAge, it runs even when the
  /// source text is empty and passes that empty text to the helper.
  /// </summary>
  private void CalculatebirthdayFromID(string sourceID, string destinationID)
  {
    TextBox bdaySource = (TextBox)this.pnlSurfaceForm.FindControl(sourceID);
    TextBox bdayDest = (TextBox)this.pnlSurfaceForm.FindControl(destinationID);
    if (bdaySource != null && bdayDest != null)
      bdayDest.Text = utils.FormatBirthdayFromID(bdaySource.Text).ToString("dd/MM/yyyy");
  }
  /// <summary>
  /// this keeps the selected tab open when the repeater is sorted
  /// </summary>
  private void KeepSelectedGridTab(Repeater repeater)
  {
    // Re-opens the grid tab that holds the given repeater after a sort. The repeater ID is
    // expected to be "rpt" plus a tab field id, so "rpt42" gives 42. Any other ID makes int.Parse
    // throw, and that exception reaches the caller.
    if (SurfaceApp != null)
    {
      if (MainGridOptions.isTabbed)
      {
        int fieldId = int.Parse(repeater.ID.Replace("rpt", ""));
        // Fetches the surface's active top-level tab fields in sequence order, and the tab's
        // zero-based position in that list picks the list item in #gSurfaceTabs. With tabs 10, 42
        // and 57 and repeater "rpt42", i reaches 2 and the script shows li:eq(1).
        ArrayList fieldTabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + (int)pNums.FieldType.Tab, "sequence", "pal_", false);
        int i = 0;
        foreach (oSurfaceField fieldTab in fieldTabs)
        {
          i++;
          if (fieldTab.recId == fieldId)
          {
            string script = "$('#gSurfaceTabs li:eq(" + (i - 1) + ") a').tab('show');";
            // Because of the fixed key "ClickGridTab", only one such script is registered per
            // request for this page type.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "ClickGridTab", script, true);
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Builds the app template for the surface from each module record whose recId is "10". It
  /// combines the static controlPath with the module's control path and uses surfacePath as the
  /// target. Being static, it touches no page state.
  /// </summary>
  private static void BuildControl(oSurface surface)
  {
    foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", "10", "", "pal_", false))
    {
      surfaceHandler.BuildSurfaceAppTemplate(surface, controlPath + module.control, surfacePath, true);
    }
  }

  /// <summary>
  /// when the form wizzard create button is clicked
  /// </summary>
  private void NewItem()
  {
    // Starts a blank item for the current surface. The stored item, its id and the active tab are
    // cleared first, so form population and tab selection don't pick up the previously opened
    // record.
    oSurface surfaceApp = SurfaceApp;

    //reset
    SurfaceAppItem = null;
    SurfaceAppItemId = 0;
    ActiveTabPanel = string.Empty;
    oSurfaceItem newItem = new oSurfaceItem();

    newItem.surfaceId = surfaceApp.recId;
    bool examNumbersUsedUp = false;

    // This applies only to a setup whose code is "STUD-1". For each active generate field of the
    // exam-number kind, the next item code for the current user is requested, with user id 0 when
    // no user is in session. An empty result means no exam numbers remain for that user.
    if (handler.ReturnSetup(false).code == "STUD-1")
    {
      foreach (oSurfaceField fld in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId,actionType", newItem.surfaceId + ",1," + ((int)pNums.FieldType.Generate).ToString() + "," + ((int)pNums.GenerateField.ExamNumber).ToString(), "", "pal_", false))
      {
        int userId = 0;
        if (utils.verifySession("user"))
          userId = ((oUser)this.Session["user"]).recId;
        List<oDynamicParam> callParams = new List<oDynamicParam>();
        oDynamicParam param = new oDynamicParam();
        param.paramDisplayName = "userId";
        param.paramObject = userId;
        callParams.Add(param);
        DataTable itemCodes = xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId", callParams, "pal_", false);
        if (itemCodes.Rows.Count == 0)
        {
          // The shared clean modal's text is filled only when both its title and body controls
          // exist. The flag is still set, and the modal opened, either way.
          Label lblTitle = (Label)this.FindControl("lblModCleanTitle");
          Literal litBody = (Literal)this.FindControl("litModCleanBody");
          if (lblTitle != null && litBody != null)
          {
            lblTitle.Text = "All Exam Numbers used";
            StringBuilder msg = new StringBuilder();
            msg.AppendLine("Please note that there are no more Exam Numbers available to your user profile. Please contact Alex or Sam to re-issue Exam Numbers to your profile.");
            litBody.Text = msg.ToString();
          }
          // This flag marks that the form must not open.
          examNumbersUsedUp = true;
          ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showModClean", "$('#modClean" + SurfaceApp.name + "').modal();", true);
        }
      }       
    }

    // When exam numbers ran out, the form is neither populated nor shown. Otherwise published
    // surfaces use the custom population path and unpublished ones the generic path, and the form
    // panel becomes the visible one. For modal surfaces, the modal whose ID is "modSurfaceForm"
    // plus the surface name is opened, e.g. "modSurfaceFormSubjects" for a surface named Subjects.
    if (!examNumbersUsedUp)
    {
      if (SurfaceApp.isPublished)
        PopulateSurfaceFormCustom(newItem, true);
      else
        PopulateSurfaceForm(newItem, true);


      TogglePanels("pnlSurfaceForm");

      if (SurfaceApp.isModal)
        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
    }
  }

  /// <summary>
  /// Shows or hides the patient detail controls according to the patient type in session, then
  /// refreshes their update panels. Nothing happens when the session value is absent, and a
  /// non-numeric value throws into the catch.
  /// </summary>
  private void SetCustomVisible()
  {
    try
    {
      if (utils.verifySession("PatientType"))
      {
        // The stored value is compared with Generic.Yes and Generic.No. A value equal to neither
        // makes both flags false, which hides every control listed below.
        bool AdultPatient = Convert.ToInt32(this.Session["PatientType"].ToString()) == (int)pNums.Generic.Yes;
        bool NonAdultPatient = Convert.ToInt32(this.Session["PatientType"].ToString()) == (int)pNums.Generic.No;

        // Adult-only controls: ID or passport, both phones, email, children, employer, occupation,
        // the spouse section, and the copy-from-patient and copy-from-spouse options. Child-only
        // controls: age, birth and current height and weight, the placeholder, the mother and
        // father sections, and the copy-from-mother and copy-from-father options. Controls not
        // found are skipped.
        Control ctrlField = this.FindControl("srtPatientInformation_PatientDetails_IDPassportNumber");
        if (ctrlField != null)
          ctrlField.Visible = AdultPatient;

        ctrlField = this.FindControl("srtPatientInformation_PatientDetails_TelephoneH");
        if (ctrlField != null)
          ctrlField.Visible = AdultPatient;

        ctrlField = this.FindControl("srtPatientInformation_PatientDetails_TelephoneW");
        if (ctrlField != null)
          ctrlField.Visible = AdultPatient;

        ctrlField = this.FindControl("srtPatientInformation_PatientDetails_EmailAddress");
        if (ctrlField != null)
          ctrlField.Visible = AdultPatient;

        ctrlField = this.FindControl("srtPatientInformation_PatientDetails_NumberofChildren");
        if (ctrlField != null)
          ctrlField.Visible = AdultPatient;

        ctrlField = this.FindControl("srtPatientInformation_PatientDetails_AgesofChildren");
        if (ctrlField != null)
          ctrlField.Visible = AdultPatient;

        ctrlField = this.FindControl("srtPatientInformation_PatientDetails_EmployerName");
        if (ctrlField != null)
          ctrlField.Visible = AdultPatient;

        ctrlField = this.FindControl("srtPatientInformation_PatientDetails_Occupation");
        if (ctrlField != null)
          ctrlField.Visible = AdultPatient;

        ctrlField = this.FindControl("srtPatientInformation_PatientDetails_Age");
        if (ctrlField != null)
          ctrlField.Visible = NonAdultPatient;

        ctrlField = this.FindControl("srtPatientInformation_PatientDetails_BirthHeightcm");
        if (ctrlField != null)
          ctrlField.Visible = NonAdultPatient;

        ctrlField = this.FindControl("srtPatientInformation_PatientDetails_BirthWeightkg");
        if (ctrlField != null)
          ctrlField.Visible = NonAdultPatient;

        ctrlField = this.FindControl("srtPatientInformation_PatientDetails_CurrentHeightcm");
        if (ctrlField != null)
          ctrlField.Visible = NonAdultPatient;

        ctrlField = this.FindControl("srtPatientInformation_PatientDetails_CurrentWeightkg");
        if (ctrlField != null)
          ctrlField.Visible = NonAdultPatient;

        ctrlField = this.FindControl("srtPatientInformation_PatientDetails_Placeholder");
        if (ctrlField != null)
          ctrlField.Visible = NonAdultPatient;

        ctrlField = this.FindControl("divfPatientInformation_MotherDetails");
        if (ctrlField != null)
          ctrlField.Visible = NonAdultPatient;

        ctrlField = this.FindControl("divfPatientInformation_FatherDetails");
        if (ctrlField != null)
          ctrlField.Visible = NonAdultPatient;

        ctrlField = this.FindControl("divfPatientInformation_SpouseDetailsifapplicable");
        if (ctrlField != null)
          ctrlField.Visible = AdultPatient;

        ctrlField = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromPatient");
        if (ctrlField != null)
          ctrlField.Visible = AdultPatient;

        ctrlField = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromSpouse");
        if (ctrlField != null)
          ctrlField.Visible = AdultPatient;

        ctrlField = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromMother");
        if (ctrlField != null)
          ctrlField.Visible = NonAdultPatient;

        ctrlField = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromFather");
        if (ctrlField != null)
          ctrlField.Visible = NonAdultPatient;


        ctrlField = this.FindControl("srtPatientInformation_EmergencyContact_CopyFromSpouse");
        if (ctrlField != null)
          ctrlField.Visible = AdultPatient;

        ctrlField = this.FindControl("srtPatientInformation_EmergencyContact_CopyFromMother");
        if (ctrlField != null)
          ctrlField.Visible = NonAdultPatient;

        ctrlField = this.FindControl("srtPatientInformation_EmergencyContact_CopyFromFather");
        if (ctrlField != null)
          ctrlField.Visible = NonAdultPatient;

        // Each update panel holding toggled controls is told to re-render, so the visibility
        // changes reach the browser during a partial postback. Panels not found are skipped.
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
    catch (Exception exc)
    {
      exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, this.Session["user"], true);
      this.Response.Redirect("/error", false);
    }
  }

  /// <summary>
  /// Binds the compare dropdowns, one per surface column, to the items that can be compared,
  /// labelled by the first filterable, comparable field in sequence order. The dropdown for column
  /// i is found as "ddlCompare_" + i + "__" + surface id, with "__" + parentSurface appended when a
  /// parent name is given. Every dropdown from 1 to columnCount has to exist, since its binding is
  /// used without a check.
  /// </summary>
  private void BindCompareDropdowns(oSurface surface, string parentSurface = "")
  {
    try
    {
      //find the first comparable filter field
      oSurfaceField displayLabel = null;
      // Only the first result is taken. When the surface has no such field, nothing is bound.
      foreach (var item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter,isComparable", surface.recId + ",1,1", "sequence", "pal_", false))
      {
        displayLabel = (oSurfaceField)item;
        break;
      }
      if (displayLabel != null)
      {
        for (int i = 1; i <= surface.columnCount; i++)
        {
          DropDownList ddlFieldName = null;
          DataView repDataView = null;
          if (parentSurface != "")
          {
            if (this.pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId.ToString() + "__" + parentSurface) != null)
            {
              ddlFieldName = (DropDownList)this.pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId.ToString() + "__" + parentSurface);
            }
          }
          else
          {
            if (this.pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId.ToString()) != null)
            {
              ddlFieldName = (DropDownList)this.pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId.ToString());
            }
          }

          // There are three data sources. A child surface lists only the items under
          // ParentSurfaceItemId. A named parent lists the child items of the currently open item,
          // and sets no new source when no item is open. Otherwise the stored values of the label
          // field are listed, one entry per stored value.
          if (IsChildSurface)
          {
            // This is a Child bind the lowest level dropdown with only data applicable to its parent
            DataTable repData = new DataTable();
            repData = xData.GetChildSurfaceQueryData(SurfaceApp.recId, ParentSurfaceItemId, 0, false);
            repDataView = repData.DefaultView;
            ddlFieldName.DataSource = repData;
            ddlFieldName.DataValueField = "itemID";
            ddlFieldName.DataTextField = displayLabel.surfaceFieldName;
            repDataView = repData.DefaultView;
            repDataView.Sort = displayLabel.surfaceFieldName + " DESC";
            // For date labels, a computed DateTime column "dateField" is added with the label
            // column as its expression, so the text can be formatted as dd/MM/yyyy. The view is
            // sorted newest first.
            if (displayLabel.surfaceFieldTypeId == (int)pNums.FieldType.Date)
            {
              repData.Columns.Add("dateField", typeof(DateTime), displayLabel.surfaceFieldName);
              ddlFieldName.DataTextField = "dateField";
              ddlFieldName.DataTextFormatString = "{0:dd/MM/yyyy}";
              repDataView.Sort = displayLabel.surfaceFieldName + " DESC";
            }
          }
          else if (parentSurface != "")
          {
            //Bind the Item.Compare thing against ChildSurfaceItem\s that are are applicable to the selected 'Parent' Item
            if (SurfaceAppItem != null)
            {
              DataTable repData = new DataTable();
              repData = xData.GetChildSurfaceQueryData(surface.recId, SurfaceAppItem.recId, 0, false);
              repDataView = repData.DefaultView;
              ddlFieldName.DataValueField = "itemID";
              ddlFieldName.DataTextField = displayLabel.surfaceFieldName;
              if (displayLabel.surfaceFieldTypeId == (int)pNums.FieldType.Date)
              {
                repData.Columns.Add("dateField", typeof(DateTime), displayLabel.surfaceFieldName);
                ddlFieldName.DataTextField = "dateField";
                ddlFieldName.DataTextFormatString = "{0:dd/MM/yyyy}";
                repDataView.Sort = displayLabel.surfaceFieldName + " DESC";
              }
              ddlFieldName.DataSource = repDataView;
            }
          }
          //other surfaces with no parent relationship or this is the top level parent
          else
          {
            string itemSelect = "surfaceId," + "surfaceFieldID";

            repDataView = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), itemSelect, surface.recId.ToString() + "," + displayLabel.recId.ToString(), "", "pal_", false).DefaultView;

            ddlFieldName.DataValueField = "surfaceItemId";
            // Only textbox and date labels set a text field: textbox values sort alphabetically
            // and dates sort newest first. Other label types leave DataTextField unset.
            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), displayLabel.surfaceFieldTypeId))
            {
              //Textbox
              case pNums.FieldType.Textbox:
                {
                  ddlFieldName.DataTextField = "surfaceFieldValueChar";
                  repDataView.Sort = "surfaceFieldValueChar";
                  break;
                }
              //Date
              case pNums.FieldType.Date:
                {
                  ddlFieldName.DataTextField = "surfaceFieldValueDate";
                  ddlFieldName.DataTextFormatString = "{0:dd/MM/yyyy}";
                  repDataView.Sort = "surfaceFieldValueDate DESC";
                  break;
                }
            }

            ddlFieldName.DataSource = repDataView;
          }

          ddlFieldName.DataBind();

          // Each column gets a different default item, capped by the item count: column 1 keeps
          // index 0, column 2 takes 1, column 3 takes 2, and columns 4 and up take 3. With only
          // two items, column 3 falls back to index 1. The change handler is called by hand in
          // every case so each column shows its selected item.
          if (i > 3 && ddlFieldName.Items.Count > 3)
          {
            ddlFieldName.SelectedIndex = 3;
            this.ddlCompare_SelectedIndexChanged(ddlFieldName, EventArgs.Empty);
          }
          else if (i > 2 && ddlFieldName.Items.Count > 2)
          {
            ddlFieldName.SelectedIndex = 2;
            this.ddlCompare_SelectedIndexChanged(ddlFieldName, EventArgs.Empty);
          }
          else if (i > 1 && ddlFieldName.Items.Count > 1)
          {
            ddlFieldName.SelectedIndex = 1;
            this.ddlCompare_SelectedIndexChanged(ddlFieldName, EventArgs.Empty);
          }
          else
            this.ddlCompare_SelectedIndexChanged(ddlFieldName, EventArgs.Empty);
        }
      }
    }
    catch (Exception exc)
    {
      exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, this.Session["user"], true);
      this.Response.Redirect("/error", false);
    }
  }

  /// <summary>
  /// this shows the last completed wizzard tab
  /// </summary>
  private void SetLastTabUsed(ArrayList fieldTabs)
  {
    int lastTabCompleted = 0;
    try
    {
      int wizzardIndex = 0;
      int lastTabNo = 0;
      int realTabNo = 0;

      //get only the panels the user has privileges for
      foreach (oSurfaceField fieldTab in fieldTabs)
      {
        // realTabNo is the count of visible tabs and is used as the total in "(Step n of m)".
        // lastTabNo below is the one-based position of the last visible tab in the full list, and
        // decides between Finish and Next.
        if (!fieldTab.isHiddenFromWizzard)
          if ((User.userType >= fieldTab.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= fieldTab.accessLevel && User.userType == (int)pNums.UserType.Mimic))
            realTabNo++;
      }

      //Get the wizards last tab index
      for (int i = 0; i < fieldTabs.Count; i++)
      {
        var fieldTab = (oSurfaceField)fieldTabs[i];
          if (!fieldTab.isHiddenFromWizzard)
            if ((User.userType >= fieldTab.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= fieldTab.accessLevel && User.userType == (int)pNums.UserType.Mimic))
              lastTabNo = i+1;
      }

      //Get the users last tab
      if (SurfaceAppItem != null)
        lastTabCompleted = SurfaceAppItem.lastTabCompleted;

      //show only the tabs the user has privileges for
      int wizzardCount = 0;
      foreach (oSurfaceField fieldTab in fieldTabs)
      {
        // wizzardCount is the one-based position in the full list; wizzardIndex is the position
        // among visible tabs only. Take tabs A (hidden from the wizard), B, C and D: realTabNo is
        // 3 and lastTabNo is 4. For a new item, B becomes step 1 of 3, hfTabIndex becomes "1" and
        // Next is bound to group "fB", while A, C and D are hidden.
        wizzardCount++;
        if (!fieldTab.isHiddenFromWizzard)
          if ((User.userType >= fieldTab.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= fieldTab.accessLevel && User.userType == (int)pNums.UserType.Mimic))
          {
            wizzardIndex++;
            // With saved progress, the tab whose recId equals lastTabCompleted is shown and the
            // loop stops there, so tabs after it keep whatever attributes they already had.
            // Visible tabs before it are hidden.
            if (lastTabCompleted > 0)
            {
              HtmlGenericControl litem = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("li_f" + fieldTab.surfaceFieldName);
              //last completed tab is not first
              if (wizzardCount == 1 && fieldTab.recId != lastTabCompleted)
              { // hide panels prior to last completed step
                litem.Attributes.Add("style", "display: none");
                continue;
              }
              else
              {
                if (fieldTab.recId == lastTabCompleted)
                {
                  // Returning to saved progress shows Previous and hides the wizard's Cancel.
                  btnPrevious.Visible = true;
                  btnCancelWizzard.Visible = false;
                  litem.Attributes.Remove("style");
                  ActiveTabPanel = litem.ClientID;
                  HiddenField hfTabIndex = this.Page.Master.FindControl("hfTabIndex") as HiddenField;
                  // hfTabIndex gets the zero-based position in the full list on the first load,
                  // and is blanked on postbacks.
                  if (!this.Page.IsPostBack)
                    hfTabIndex.Value = (wizzardCount - 1).ToString();
                  else
                    hfTabIndex.Value = "";

                  if (this.pnlSurfaceForm.FindControl("lbl_f" + fieldTab.surfaceFieldName) != null)
                  {
                    var lblItem = (Label)this.pnlSurfaceForm.FindControl("lbl_f" + fieldTab.surfaceFieldName);
                    // The step suffix is added only once, so repeated calls don't stack it.
                    if (!lblItem.Text.Contains("(Step "))
                      lblItem.Text = lblItem.Text + " (Step " + wizzardIndex.ToString() + " of " + realTabNo.ToString() + ")";
                  }
                  //last index
                  if (wizzardCount == lastTabNo)
                  {
                    // The validation group is the item ID without "li_", so "li_fSummary" gives
                    // "fSummary" and only that tab's validators run on Finish.
                    btnFinish.Visible = true;
                    //set the finish button to validate the relevant wizzard tab
                    btnFinish.ValidationGroup = litem.ID.Replace("li_", "");
                    //hide the next Button
                    btnNext.Visible = false;
                  }
                  else
                  {
                    btnFinish.Visible = false;
                    btnNext.Visible = true;
                    //set the next button to validate the relevant wizzard tab
                    btnNext.ValidationGroup = litem.ID.Replace("li_", "");
                  }
                  break;
                }
                else
                {
                  // Visible tabs before the saved one are reset to the plain tb-item class and
                  // hidden.
                  litem.Attributes.Remove("style");
                  litem.Attributes.Remove("class");
                  litem.Attributes.Add("class", "tb-item");
                  litem.Attributes.Add("style", "display: none");
                }
              }
            }
            else
            {
              HtmlGenericControl litem = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("li_f" + fieldTab.surfaceFieldName);
              // A visible tab without a list item is skipped, but it has already advanced
              // wizzardIndex. If it was the first visible tab, no tab is shown as step 1.
              if (litem == null)
              {
                continue;
              }

              //first tab
              if (wizzardIndex == 1)
              {
                litem.Attributes.Remove("style");
                ActiveTabPanel = litem.ClientID;
                HiddenField hfTabIndex = this.Page.Master.FindControl("hfTabIndex") as HiddenField;
                if (!this.Page.IsPostBack)
                  hfTabIndex.Value = (wizzardCount - 1).ToString();
                else
                  hfTabIndex.Value = "";
                if (this.pnlSurfaceForm.FindControl("lbl_f" + fieldTab.surfaceFieldName) != null)
                {
                  var lblItem = (Label)this.pnlSurfaceForm.FindControl("lbl_f" + fieldTab.surfaceFieldName);
                  if (!lblItem.Text.Contains("(Step "))
                    lblItem.Text = lblItem.Text + " (Step " + wizzardIndex.ToString() + " of " + realTabNo.ToString() + ")";
                }
                //last index
                if (wizzardCount == lastTabNo)
                {
                  btnFinish.Visible = true;
                  //set the finish button to validate the relevant wizzard tab
                  btnFinish.ValidationGroup = litem.ID.Replace("li_", "");
                  //hide the next Button
                  btnNext.Visible = false;
                }
                else
                {
                  btnFinish.Visible = false;
                  btnNext.Visible = true;
                  //set the next button to validate the relevant wizzard tab
                  btnNext.ValidationGroup = litem.ID.Replace("li_", "");
                }
              }
              else
              {
                litem.Attributes.Remove("style");
                litem.Attributes.Remove("class");
                litem.Attributes.Add("class", "tb-item");
                litem.Attributes.Add("style", "display: none");
              }
            }
          }
          //user cant see these tabs
          else
          {
            // Tabs the user can't see are hidden whether or not there is saved progress.
            HtmlGenericControl litem = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("li_f" + fieldTab.surfaceFieldName);
            if (litem != null)
              litem.Attributes.Add("style", "display: none");
          }
      }
    }
    catch (Exception exc)
    {
      exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, this.Session["user"], true);
      this.Response.Redirect("/error", false);
    }
  }

  private void SetActiveTab(ArrayList fieldTabs)
  {
    try
    {
      foreach (oSurfaceField fieldTab in fieldTabs)
      {
        HtmlGenericControl litem = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("li_f" + fieldTab.surfaceFieldName);
        if (litem != null)
        {
          string ctrlId = litem.ClientID;
        }
      }
    }
    catch (Exception exc)
    {
      exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, this.Session["user"], true);
      this.Response.Redirect("/error", false);
    }
  }
}
