/*
 * Partial of a surface form control that reloads a field's child control from the module tied to
 * the field, fills the user-link dropdown, and opens a stored surface item for editing or cloning.
 * Edit and clone read the item by id and populate the form. Editing also routes by the grid edit
 * type, recording the item in SurfaceAppItem and SurfaceAppItemId; cloning sets IsClone.
 * UpdateSurfaceActionFields recomputes aggregated action field values and writes them back. Each
 * public-facing method catches exceptions, passes them to exception.HandleException and redirects
 * to /error without ending the response.
 */
using framework_business;
using framework_library;
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : ISurfaceBase
{
    #region [ Custom Events ]
    /* Set events for the fields on the surface form here */
    private void SetSurfaceControlState(oSurfaceItem _surfaceItem, DataRow fieldRow, oSurfaceField relatedField = null)
    {
        // The name, controlled value and flags come from the row; bool.TryParse leaves a flag
        // false when the text is not "true"/"false", while int.Parse throws on a non-numeric
        // recId, and nothing here catches it.
        var fieldName = fieldRow["surfaceFieldName"].ToString();
        var controlledValue = fieldRow["controlledValue"].ToString();
        bool isControlled;
        bool.TryParse(fieldRow["isControlled"].ToString(), out isControlled);
        bool alternateView;
        bool.TryParse(fieldRow["alternateView"].ToString(), out alternateView);
        int fieldRecId = int.Parse(fieldRow["recId"].ToString());
        // A related field replaces only the controlled value and record id; the name and both
        // flags still come from the row.
        if (relatedField != null)
        {
            controlledValue = relatedField.controlledValue;
            fieldRecId = relatedField.recId;
        }

        string controlledModule = string.Empty;
        string controlledControl = string.Empty;
        string controlName = string.Empty;
        // The controlled value is used as a module recId; if several modules match, the last one
        // wins, and if none match, all three strings stay empty and the switch falls to its
        // default branch.
        foreach (oModule _module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledValue, "", "pal_", false))
        {
            controlledModule = _module.module;
            controlledControl = _module.control;
            // The control ID is the module's object name followed by the field name, e.g. "Notes"
            // + "Main" gives "NotesMain".
            controlName = _module.objectName + fieldName;
        }

        /* Build the data object to send to controls if necessary */
        oSurfaceFieldData surfaceFieldData = new oSurfaceFieldData();
        // Only the three ids are filled here; the value members of this object are left at
        // whatever the new instance holds.
        surfaceFieldData.surfaceFieldID = fieldRecId;
        surfaceFieldData.surfaceItemId = _surfaceItem.recId;
        surfaceFieldData.surfaceId = _surfaceItem.surfaceId;
        switch (controlledModule)
        {
            case ("BodyMap"): //pass area of body points
                // Starts from the empty object's char value and is overwritten by each stored data
                // row for this surface, field and item, so the last row found is sent.
                string sBodyPartValue = surfaceFieldData.surfaceFieldValueChar;
                foreach (oSurfaceFieldData sfd in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData),
                    "surfaceId,surfaceFieldID,surfaceItemId", _surfaceItem.surfaceId + "," + fieldRecId + "," + _surfaceItem.recId,
                    "", "pal_", false))
                    sBodyPartValue = sfd.surfaceFieldValueChar;
                // JavaScriptStringEncode escapes quotes and backslashes so the value can sit
                // inside the single-quoted JavaScript literal.
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + System.Web.HttpUtility.JavaScriptStringEncode(sBodyPartValue) + "','1');", true);
                break;
            case ("Surface Notes"):
                // Because the control is dynamic, Confidential and ReloadControl are bound at run
                // time; a found control without them throws RuntimeBinderException, which this
                // method does not catch.
                dynamic notesControl = FindControl(controlName);
                if (notesControl != null)
                {
                    // Confidential is assigned from isControlled before ReloadControl is called.
                    notesControl.Confidential = isControlled; notesControl.ReloadControl(surfaceFieldData, alternateView);
                }
                break;
            default:
                dynamic control = FindControl(controlName);
                if (control != null)
                    control.ReloadControl(surfaceFieldData, alternateView);
                break;
        }
    }
    #endregion [ Custom Events ]

    #region [ Load and Bind Methods ]
    /* Bind dropdown controls here */
    private void BindUsersToLink()
    {
        try
        {
            // Active users with userType 1 and the current setup's customer code, ordered by name;
            // the email is shown and the recId is the value.
            DataTable dtUsers = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oUser), "isActive,userType,customerCode", "1,1," + handler.ReturnSetup(false).code.ToString(), "name", "pal_", true);
            ddUserLink.DataSource = dtUsers;
            ddUserLink.DataTextField = "email";
            ddUserLink.DataValueField = "recId";
            ddUserLink.DataBind();
            // Inserted after DataBind, since binding rebuilds the item list; the "none"/"0" entry
            // ends up first.
            ddUserLink.Items.Insert(0, new ListItem("none", "0"));
        }
        catch (Exception ex)
        {
            // Passing false to Redirect avoids aborting the thread, so the rest of the page
            // lifecycle still runs.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion [ Load and Bind Methods ]

    #region [ Surface Event Methods ]
    private void EditSurface(int itemId, RepeaterItem rptItem)
    {
        try
        {
            // The break at the end of the loop means only the first matching item is handled; if
            // none matches, nothing changes.
            foreach (oSurfaceItem _surfaceItem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                SurfaceAppItem = _surfaceItem;
                SurfaceAppItemId = _surfaceItem.recId;
                ActiveTabPanel = string.Empty;
                // Enum.ToObject accepts any integer, so an id with no named member lands in the
                // default branch.
                switch ((pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), SurfaceAppGridEditTypeId))
                {
                    case pNums.SurfaceGridEditType.edittable:
                        // Only the edittable branch stores the item in session.
                        Session["surfaceAppItem"] = SurfaceAppItem;
                        // Published surfaces use the custom population path, unpublished ones the
                        // generic one.
                        if (SurfaceApp.isPublished)
                            PopulateSurfaceFormCustom(_surfaceItem);
                        else
                            PopulateSurfaceForm(_surfaceItem);
                        SetPatientType("PatientType_PatientType_PatientType");
                        CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");
                        TogglePanels("pnlSurfaceForm");
                        // The modal selector is built from the surface name, e.g. name "Exam"
                        // gives "#modSurfaceFormExam".
                        if (SurfaceApp.isModal)
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
                        break;
                    case pNums.SurfaceGridEditType.rowEdit:
                        // Row and grid editing need the repeater item; with null, only the item,
                        // its id and the cleared tab have been set.
                        if (rptItem == null)
                            break;
                        ToggleRowEdit(itemId, _surfaceItem, true, rptItem);
                        // An exact type comparison, so a parent derived from Repeater is not
                        // matched.
                        if (rptItem.Parent.GetType() == typeof(Repeater))
                            KeepSelectedGridTab((Repeater)rptItem.Parent);
                        break;
                    case pNums.SurfaceGridEditType.gridEdit:
                        if (rptItem == null)
                            break;
                        // The parent is cast to Repeater without a check; any other parent type
                        // throws InvalidCastException, which is caught below.
                        ToggleGridEdit(true, (Repeater)rptItem.Parent, itemId, _surfaceItem.surfaceId);
                        break;
                    default:
                        if (SurfaceApp.isPublished)
                            PopulateSurfaceFormCustom(_surfaceItem);
                        else
                            PopulateSurfaceForm(_surfaceItem);
                        CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");
                        SetPatientType("PatientType_PatientType_PatientType");
                        TogglePanels("pnlSurfaceForm");
                        if (SurfaceApp.isModal)
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
                        break;
                }
                break;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    private void CloneSurface(int itemId)
    {
        try
        {
            foreach (oSurfaceItem _surfaceItem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                // The flag is set before the form is populated and is not reset in this method;
                // unlike EditSurface, the current item and its id are left untouched.
                IsClone = true;
                // The switch has only a default branch, so every edit type populates the full
                // form.
                switch ((pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), SurfaceAppGridEditTypeId))
                {
                    default:
                        if (SurfaceApp.isPublished)
                            PopulateSurfaceFormCustom(_surfaceItem);
                        else
                            PopulateSurfaceForm(_surfaceItem);
                        CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");
                        SetPatientType("PatientType_PatientType_PatientType");
                        TogglePanels("pnlSurfaceForm");
                        if (SurfaceApp.isModal)
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
                        break;
                }
                break;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    private void UpdateSurfaceActionFields(oSurfaceItem _surfaceItem)
    {
        try
        {
            /* Get any action Fields and update them */
            foreach (oSurfaceField fld in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                "surfaceId,isActive,isGrid,actionType", _surfaceItem.surfaceId + ",1,1," + pNums.ActionType.function.GetHashCode(),
                "", "pal_", false))
            {
                foreach (oSurfaceFieldData sfd in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData),
                    "surfaceId,surfaceFieldID,surfaceItemId", _surfaceItem.surfaceId + "," + fld.recId + "," + _surfaceItem.recId,
                    "", "pal_", false))
                {

                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), fld.surfaceFieldTypeId))
                    {
                        case pNums.FieldType.numeric:
                            int taskId = 0;
                            // A non-numeric action value leaves the stored row unchanged, though
                            // it is still written back below.
                            if (int.TryParse(fld.actionValue, out taskId))
                            {
                                decimal gridAggregationValue = xData.GetSurfaceAggregationSum(taskId,
                                    fld.actionSource, _surfaceItem.recId);
                                int gridAggregationValueInt = 0;
                                // Math.Truncate drops the fraction toward zero, so 12.9 becomes 12
                                // and -3.7 becomes -3; a sum outside the int range fails TryParse
                                // and stores 0.
                                if (!int.TryParse(Math.Truncate(gridAggregationValue).ToString(), out gridAggregationValueInt))
                                    gridAggregationValueInt = 0;
                                sfd.surfaceFieldValueNum = gridAggregationValueInt;
                                // Direct cast: a control with this ID that is not a TextBox throws
                                // InvalidCastException, caught below.
                                TextBox tb = (TextBox)pnlSurfaceForm.FindControl(fld.surfaceFieldName);
                                if (tb != null)
                                    tb.Text = gridAggregationValueInt.ToString(); //also set the control value if we are re-entering the data
                            }
                            break;
                        case (pNums.FieldType.decimalvalue):
                        case (pNums.FieldType.currency):
                            int taskDecimalId = 0;
                            if (int.TryParse(fld.actionValue, out taskDecimalId))
                            {
                                // Decimal and currency fields keep the full sum without
                                // truncation.
                                sfd.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(taskDecimalId,
                                    fld.actionSource, _surfaceItem.recId);
                                TextBox tb = (TextBox)pnlSurfaceForm.FindControl(fld.surfaceFieldName);
                                if (tb != null)
                                    tb.Text = utils.returnFormattedDecimal(sfd.surfaceFieldValueDecimal.ToString()); //also set the control value if we are re-entering the data
                            }
                            break;
                        default: //default update is char
                            break;
                    }
                    // Every data row found is written back, whichever branch ran, including the
                    // default branch that changes nothing.
                    xData.UpdateTyped("recId", sfd.recId.ToString(), typeof(oSurfaceFieldData), sfd, "pal_", false);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion [ Surface Event Methods ]
}
