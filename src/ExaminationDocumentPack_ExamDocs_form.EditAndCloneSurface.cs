/*
 * Edits, clones and refreshes records of a surface form inside a web user control, reading and
 * writing typed records through xData with the "pal_" prefix. EditSurface and CloneSurface load
 * one oSurfaceItem by id and fill the form with PopulateSurfaceFormCustom or PopulateSurfaceForm,
 * depending on whether the surface is published. They then recalculate ages, set the patient type,
 * show pnlSurfaceForm and, for modal surfaces, register a script that opens the dialog.
 * SetSurfaceControlState reloads one child control from stored field data, and
 * UpdateSurfaceActionFields recomputes aggregation fields and saves them. All methods except
 * SetSurfaceControlState log errors and redirect to /error without ending the request.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Web;
using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : ISurfaceBase
{
    #region 'methods

    /// <summary>
    /// Support for custom control screens handling additional field state management as an override of SetSurfaceControlState
    /// </summary>
    /// <param name="_surfaceItem"></param>
    /// <param name="fieldRow"></param>
    /// <param name="relatedField"></param>
    private void SetSurfaceControlState(oSurfaceItem _surfaceItem, DataRow fieldRow, oSurfaceField relatedField = null)
    {
        // Values come from the field row; TryParse leaves the two flags false when the text is not
        // a boolean, but recId must parse as an integer or int.Parse throws, and this method has
        // no handler of its own.
        var surfaceFieldName = fieldRow["surfaceFieldName"].ToString();
        var controlledValue = fieldRow["controlledValue"].ToString();
        var isControlled = false; bool.TryParse(fieldRow["isControlled"].ToString(), out isControlled);
        var alternateView = false; bool.TryParse(fieldRow["alternateView"].ToString(), out alternateView);
        var fieldID = int.Parse(fieldRow["recId"].ToString());

        // A related field supplies both the module id and the field id, so its values replace the
        // row's values.
        if (relatedField != null)
        {
            controlledValue = relatedField.controlledValue;
            fieldID = relatedField.recId;
        }

        //find the control
        var modObject = "";
        var modKey = "";
        var modFullObject = "";
        // If several modules match, the last one wins; if none match, the three names keep their
        // empty start values and the default case runs. The control id joins objectName and the
        // field name, so "Notes_" and "Comments" would give "Notes_Comments".
        foreach (oModule mod in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledValue, "", "pal_", false))
        {
            modObject = mod.module;
            modKey = mod.control;
            modFullObject = mod.objectName + surfaceFieldName;
        }

        // Only the key columns are set here; the record serves both as the lookup key and as the
        // data passed to ReloadControl.
        oSurfaceFieldData fieldData = new oSurfaceFieldData();
        fieldData.surfaceFieldID = fieldID;
        fieldData.surfaceItemId = _surfaceItem.recId;
        fieldData.surfaceId = _surfaceItem.surfaceId;

        // find if control and set state based on its type
        switch (modObject)
        {
            case "BodyMap":
                var bodyParts = fieldData.surfaceFieldValueChar;
                // This query matches stored data on surface, field and item, and the last record's
                // text replaces the start value. The text is JavaScript-string-encoded before it
                // goes into the SetupBodyParts startup script.
                foreach (oSurfaceFieldData storedData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", fieldData.surfaceId + "," + fieldData.surfaceFieldID + "," + fieldData.surfaceItemId, "", "pal_", false))
                {
                    bodyParts = storedData.surfaceFieldValueChar;
                }
                //call js to reset parts
                ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(bodyParts) + "','1');", true);
                break;

            case "Surface Notes":
                // Because the control is dynamic, Confidential and ReloadControl are bound at run
                // time. A found control lacking them throws a runtime binder exception, since no
                // type check is made.
                dynamic noteControl = this.FindControl(modFullObject);
                if (noteControl != null)
                {
                    //update control
                    noteControl.Confidential = isControlled;
                    //reload control
                    noteControl.ReloadControl(fieldData, alternateView);
                }
                break;

            default:
                // Any other module type only gets a reload with the alternate-view flag; its
                // confidential state is left untouched.
                dynamic control = this.FindControl(modFullObject);
                if (control != null)
                {
                    //reload control
                    control.ReloadControl(fieldData, alternateView);
                }
                break;
        }
    }

    /// <summary>
    /// Support for Binding Users to Link To For assissted application
    /// </summary>
    private void BindUsersToLink()
    {
        // The query selects active users with userType 1 and the current setup's customer code,
        // sorted by name. Each user's email is shown and recId is the value.
        try
        {
            //Bind Users to Link
            DataTable dt =
                xData.GetTypedByCriteriaSpecificTable("recId",
                    typeof (oUser),
                    "isActive,userType,customerCode",
                    "1,1,"+handler.ReturnSetup(false).code+"",
                    "name",
                    "pal_",
                    true);
            ddUserLink.DataSource = dt;
            ddUserLink.DataTextField = "email";
            ddUserLink.DataValueField = "recId";
            ddUserLink.DataBind();
            // The "none" item goes in after DataBind, because binding replaces the list's items.
            ddUserLink.Items.Insert(0, new ListItem("none", "0"));
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:",
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                ex,
                Session["user"],
                true);
            // Passing false to Redirect does not end the response, so the rest of the page
            // lifecycle still runs after the error is logged.
            Response.Redirect("/error", false);
        }
    }
    

    /// <summary>
    /// Support Edit of a Surface Item
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="rptItem"></param>
    private void EditSurface(int itemId, RepeaterItem rptItem)
    {
        try
        {
            // The loop handles only the first matching item because of the break at its end; an id
            // with no match does nothing.
            foreach (oSurfaceItem surfaceAppItem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                this.SurfaceAppItem = surfaceAppItem;
                this.SurfaceAppItemId = surfaceAppItem.recId;
                this.ActiveTabPanel = string.Empty;

                // Enum.ToObject does not check the stored integer, so a value outside the named
                // edit types falls to the default case.
                switch ((pNums.SurfaceGridEditType)System.Enum.ToObject(typeof(pNums.SurfaceGridEditType), this.SurfaceAppGridEditTypeId))
                {
                    case pNums.SurfaceGridEditType.Full:
                        // Full edit stores the item in Session before the form is populated. The
                        // default case does not.
                        Session["surfaceAppItem"] = this.SurfaceAppItem;
                        //add support for published form
                        if(this.SurfaceApp.isPublished)
                            PopulateSurfaceFormCustom(surfaceAppItem);
                        else
                            PopulateSurfaceForm(surfaceAppItem);
                        SetPatientType("PatientType_PatientType_PatientType");
                        //change controls to custom control names used in custom method for calculating age
                        CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");
                        TogglePanels("pnlSurfaceForm");
                        // The modal selector is built from the surface name, so a surface named
                        // "Exam" opens "#modSurfaceFormExam".
                        if (this.SurfaceApp.isModal)
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + this.SurfaceApp.name + "').modal();", true);
                        break;
                    case pNums.SurfaceGridEditType.Row:
                        // Row edit needs the repeater item, and it restores the selected grid tab
                        // only when the item's parent really is a Repeater.
                        if (rptItem != null)
                        {
                            ToggleRowEdit(itemId, surfaceAppItem, true, rptItem);
                            if (rptItem.Parent.GetType() == typeof(Repeater))
                            {
                                KeepSelectedGridTab((Repeater)rptItem.Parent);
                            }
                        }
                        break;
                    case pNums.SurfaceGridEditType.Grid:
                        if (rptItem != null)
                        {
                            // The parent is cast straight to Repeater here. A parent of another
                            // type throws, and the catch block logs it and redirects.
                            ToggleGridEdit(true, (Repeater)rptItem.Parent, itemId, surfaceAppItem.surfaceId);
                        }
                        break;
                    default:
                        if (this.SurfaceApp.isPublished)
                            PopulateSurfaceFormCustom(surfaceAppItem);
                        else
                            PopulateSurfaceForm(surfaceAppItem);

                        //change controls to custom control names used in custom method for calculating age
                        CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");
                        SetPatientType("PatientType_PatientType_PatientType");
                        TogglePanels("pnlSurfaceForm");

                        if(this.SurfaceApp.isModal)
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + this.SurfaceApp.name + "').modal();", true);
                        break;
                }
                break;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:",
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                ex,
                Session["user"],
                true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Support for Clone Item
    /// </summary>
    /// <param name="itemId"></param>
    private void CloneSurface(int itemId)
    {
        try
        {
            foreach (oSurfaceItem surfaceAppItem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                // The clone flag is set before the form is filled. The item is loaded like an edit
                // but is not stored as SurfaceAppItem.
                this.IsClone = true;
                var _editType = (pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), this.SurfaceAppGridEditTypeId);

                if (this.SurfaceApp.isPublished)
                    PopulateSurfaceFormCustom(surfaceAppItem);
                else
                    PopulateSurfaceForm(surfaceAppItem);

                //change controls to custom control names used in custom method for calculating age
                CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");

                SetPatientType("PatientType_PatientType_PatientType");
                TogglePanels("pnlSurfaceForm");

                if (this.SurfaceApp.isModal)
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + this.SurfaceApp.name + "').modal();", true);
                break;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:",
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                ex,
                Session["user"],
                true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Support for Aggregations
    /// </summary>
    /// <param name="_surfaceItem"></param>
    private void UpdateSurfaceActionFields(oSurfaceItem _surfaceItem)
    {
        try
        {
            // Action fields are the surface's active grid fields whose actionType is 6.
            var surfaceActionFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,isGrid,actionType", _surfaceItem.surfaceId + ",1,1,6", "", "pal_", false);
            foreach (oSurfaceField actionField in surfaceActionFields)
            {
                var surfaceFieldsData = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", _surfaceItem.surfaceId + "," + actionField.recId + "," + _surfaceItem.recId, "", "pal_", false);
                // Each stored value for the field on this item is written back after the type
                // switch, even when the field type matches neither case and nothing changed.
                foreach (oSurfaceFieldData fieldData in surfaceFieldsData)
                {
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), actionField.surfaceFieldTypeId))
                    {
                        case pNums.FieldType.TextBoxNumber:
                            decimal resultDec;
                            var resultInt = 0;
                            // actionValue must parse as an integer; that number, actionSource and
                            // the item id drive the aggregation sum. Otherwise the value is saved
                            // unchanged.
                            if (int.TryParse(actionField.actionValue, out resultInt))
                            {
                                resultDec = xData.GetSurfaceAggregationSum(resultInt, actionField.actionSource, _surfaceItem.recId);
                                // The sum is truncated toward zero, so 12.9 becomes 12 and -3.7
                                // becomes -3. A result outside the int range fails TryParse and is
                                // stored as 0.
                                if (!int.TryParse(Math.Truncate(resultDec).ToString(), out resultInt)) { resultInt = 0; }
                                fieldData.surfaceFieldValueNum = resultInt;
                                // The found control is cast straight to TextBox, so a field with
                                // that name must be a TextBox. A missing control only skips the
                                // display update.
                                var _control = (TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                if (_control != null)
                                    _control.Text = resultInt.ToString();

                            }
                            break;
                        case pNums.FieldType.TextBoxDecimal:
                        case pNums.FieldType.TextBoxCurrency:
                            var resultIntDec = 0;
                            if (int.TryParse(actionField.actionValue, out resultIntDec))
                            {
                                // Decimal and currency fields store the sum as returned; only the
                                // text shown in the box goes through returnFormattedDecimal.
                                fieldData.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(resultIntDec, actionField.actionSource, _surfaceItem.recId);
                                TextBox _control = (TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                if (_control != null)
                                    _control.Text = utils.returnFormattedDecimal(fieldData.surfaceFieldValueDecimal.ToString(), false);
                            }
                            break;
                    }

                    //update the field value in the db
                    xData.UpdateTyped("recId", fieldData.recId.ToString(), typeof(oSurfaceFieldData), fieldData, "pal_", false);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:",
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                ex,
                Session["user"],
                true);
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
