/*
 * Loads a surface item by id and gets the page ready to edit it as a form, a row or a grid, or to
 * clone it into a new form. It also reloads each field's custom control, fills the linked-user
 * dropdown and recomputes aggregate fields. EditSurface and CloneSurface share one form path: pick
 * the populate method by whether the surface app is published, recompute the two age fields, set
 * the patient type, show pnlSurfaceForm and open the modal when the app is modal. State passes
 * through base-class properties such as SurfaceAppItem, SurfaceAppItemId, ActiveTabPanel and
 * IsClone, plus the session. Every method except SetSurfaceControlState logs exceptions through
 * the shared handler and redirects to /error.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.SessionState;
using System.Drawing.Printing;
using System.Net.Mail;

public partial class controls_surface_custom_ExaminationDocumentPack_form : framework_business.ISurfaceBase
{
    #region methods

    /// <summary>
    /// Reads a field definition row, finds the module whose recId equals the field's
    /// controlledValue, and reloads the matching custom control with the field's key data. When
    /// relatedField is given, its controlledValue and recId replace the row's values, so both the
    /// module lookup and the data keys use the related field.
    /// </summary>
    private void SetSurfaceControlState(oSurfaceItem _surfaceItem, DataRow fieldRow, oSurfaceField relatedField = null)
    {
        //determine what the fields control type is and remember the recId for the custom field made
        string fieldName = (fieldRow["surfaceFieldName"]).ToString();
        string controlledValue = (fieldRow["controlledValue"]).ToString();
        bool isControlled = false;
        // bool.TryParse accepts only "True"/"False" text, ignoring case, so an empty value or "1"
        // leaves the flag false.
        bool.TryParse(fieldRow["isControlled"].ToString(), out isControlled);
        bool alternateView = false;
        bool.TryParse(fieldRow["alternateView"].ToString(), out alternateView);
        // int.Parse throws on a non-numeric recId, and this method has no catch, so the exception
        // reaches the caller's handler.
        int fieldId = int.Parse(fieldRow["recId"].ToString());

        if (relatedField != null)
        {
            controlledValue = relatedField.controlledValue;
            fieldId = relatedField.recId;
        }


        string whichModule = string.Empty;
        string whichControl = string.Empty;
        string controlName = string.Empty;
        // If several modules match, the last one wins. If none match, all three stay empty, the
        // switch takes the default branch and FindControl gets only the field name, because
        // controlName is never set.
        foreach (oModule item in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledValue, string.Empty, "pal_", false))
        {
            whichModule = item.module;
            whichControl = item.control;
            controlName = item.objectName + fieldName;
        }

        // Only the key fields are set here; the reloaded control uses surfaceFieldID,
        // surfaceItemId and surfaceId to find its stored value.
        oSurfaceFieldData myFieldData = new oSurfaceFieldData();
        myFieldData.surfaceFieldID = fieldId;
        myFieldData.surfaceItemId = _surfaceItem.recId;
        myFieldData.surfaceId = _surfaceItem.surfaceId;

        switch (whichModule)
        {
            case "BodyMap":
                // Starts from the new object's value. It is replaced by the first stored record
                // for this surface, field and item, and the break stops after that first record.
                var myScript = myFieldData.surfaceFieldValueChar;
                foreach (oSurfaceFieldData loadedFieldData in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", _surfaceItem.surfaceId + "," + fieldId + "," + _surfaceItem.recId, String.Empty, "pal_", false))
                {
                    myScript = loadedFieldData.surfaceFieldValueChar;
                    break;
                }
                // JavaScriptStringEncode escapes quotes and line breaks, so the stored text can
                // sit inside the single-quoted script argument.
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(myScript) + "','1');", true);
                break;
            case "Surface Notes":
                // dynamic lets different control types be called through one path; Confidential
                // and ReloadControl are bound at run time, so a control without them throws a
                // RuntimeBinderException.
                dynamic surfaceNoteCtrl = this.FindControl(controlName);
                if (surfaceNoteCtrl != null)
                {
                    // For notes, the field's isControlled flag is passed on as the confidential
                    // setting.
                    surfaceNoteCtrl.Confidential = isControlled;
                    surfaceNoteCtrl.ReloadControl(myFieldData, alternateView);
                }
                break;
            default:

                dynamic itemToReload = this.FindControl(controlName);
                if (itemToReload != null)
                {
                    itemToReload.ReloadControl(myFieldData, alternateView);
                }
                break;
        }
    }

    private void BindUsersToLink()
    {
        try
        {
            string customerCode = framework_business.handler.ReturnSetup().code;
            // The criteria values are joined with commas in the same order as the column list:
            // active = 1, userType = Scheme, customerCode = the setup code.
            DataTable usersTable = framework_business.xData.GetTypedByCriteriaSpecificTable("recId", typeof(oUser), "isActive,userType,customerCode", "1," + ((int)framework_business.pNums.UserType.Scheme).ToString() + "," + (customerCode.ToString() ?? ""), "name", "pal_", true);
            ddUserLink.DataSource = usersTable;
            ddUserLink.DataTextField = "email";
            ddUserLink.DataValueField = "recId";
            ddUserLink.DataBind();
            // Inserted after DataBind, because binding replaces the items; the "none" entry with
            // value 0 ends up first.
            ddUserLink.Items.Insert(0, new ListItem("none", "0"));
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false to Redirect skips ending the response, so no ThreadAbortException is
            // raised and the rest of the page lifecycle still runs.
            this.Response.Redirect("/error", false);
        }
    }

    private void EditSurface(int itemId, RepeaterItem rptItem)
    {
        try
        {
            var data = framework_business.xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString(), string.Empty, "pal_", false);

            // Only the first item is handled, because of the break at the end of the loop body.
            foreach (oSurfaceItem _surfaceItem in data)
            {
                base.SurfaceAppItem = _surfaceItem;
                base.SurfaceAppItemId = _surfaceItem.recId;
                base.ActiveTabPanel = string.Empty;

                // Enum.ToObject accepts undefined numbers too, and such values fall to the default
                // branch.
                framework_business.pNums.SurfaceGridEditType gridEditType = (framework_business.pNums.SurfaceGridEditType)Enum.ToObject(typeof(framework_business.pNums.SurfaceGridEditType), SurfaceAppGridEditTypeId);

                ///check if edit is form=1 or grid=3 edit
                switch (gridEditType)
                {
                    case framework_business.pNums.SurfaceGridEditType.Form:
                        // Only the Form branch stores the item in the session; the default branch
                        // does the same form work without it.
                        base.Session["surfaceAppItem"] = base.SurfaceAppItem;


                        if (base.SurfaceApp.isPublished)
                            PopulateSurfaceFormCustom(_surfaceItem);
                        else
                            PopulateSurfaceForm(_surfaceItem);


                        // The target control ids are fixed strings. These calls run after
                        // populating, so they work on the values just loaded.
                        SetPatientType("PatientType_PatientType_PatientType");
                        CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");
                        TogglePanels("pnlSurfaceForm");
                        if (base.SurfaceApp.isModal)
                        {
                            // Opens the modal whose element id is "modSurfaceForm" followed by the
                            // app name, so the app name must match the markup id.
                            ScriptManager.RegisterStartupScript(
                                    this.Page,
                                    Page.GetType(),
                                    "showSurfaceFormModal",
                                    "$('#modSurfaceForm" + base.SurfaceApp.name + "').modal();",
                                    true);
                        }

                        break;

                    case framework_business.pNums.SurfaceGridEditType.Row:


                        // Row and grid editing need the repeater item; with a null rptItem these
                        // branches do nothing.
                        if (rptItem != null)
                        {
                            ToggleRowEdit(itemId, _surfaceItem, true, rptItem);

                            // Exact type comparison: a class derived from Repeater would not
                            // match, and the selected tab would not be kept.
                            if (rptItem.Parent.GetType() == typeof(Repeater))
                            {
                                KeepSelectedGridTab((Repeater)rptItem.Parent);
                            }
                        }

                        break;

                    case framework_business.pNums.SurfaceGridEditType.Grid:

                        if (rptItem != null)
                        {
                            // Unchecked cast: a parent that is not a Repeater throws
                            // InvalidCastException, which is logged and redirected by the catch
                            // below.
                            ToggleGridEdit(true, (Repeater)rptItem.Parent, itemId, _surfaceItem.surfaceId);
                        }

                        break;

                    // Same steps as Form, except the session is not set and SetPatientType runs
                    // after the age calculations.
                    default:
                        if (base.SurfaceApp.isPublished)
                            PopulateSurfaceFormCustom(_surfaceItem);
                        else
                            PopulateSurfaceForm(_surfaceItem);

                        CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");

                        SetPatientType("PatientType_PatientType_PatientType");
                        TogglePanels("pnlSurfaceForm");

                        if (base.SurfaceApp.isModal)
                        {
                            ScriptManager.RegisterStartupScript(
                                    this.Page,
                                    Page.GetType(),
                                    "showSurfaceFormModal",
                                    "$('#modSurfaceForm" + base.SurfaceApp.name + "').modal();",
                                    true);
                        }


                        break;
                }

                break;
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            this.Response.Redirect("/error", false);
        }
    }

    private void CloneSurface(int itemId)
    {
        try
        {
            //get surfaceId for currently selected item
            var data = framework_business.xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString(), string.Empty, "pal_", false);

            foreach (oSurfaceItem _surfaceItem in data)
            {
                // IsClone is set before the form is populated and is not reset in this method.
                base.IsClone = true;

                framework_business.pNums.SurfaceGridEditType gridEditType = (framework_business.pNums.SurfaceGridEditType)Enum.ToObject(typeof(framework_business.pNums.SurfaceGridEditType), SurfaceAppGridEditTypeId);

                if (base.SurfaceApp.isPublished)
                    PopulateSurfaceFormCustom(_surfaceItem);
                else
                    PopulateSurfaceForm(_surfaceItem);

                CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");

                SetPatientType("PatientType_PatientType_PatientType");
                TogglePanels("pnlSurfaceForm");
                if (base.SurfaceApp.isModal)
                {
                    ScriptManager.RegisterStartupScript(
                            this.Page,
                            Page.GetType(),
                            "showSurfaceFormModal",
                            "$('#modSurfaceForm" + base.SurfaceApp.name + "').modal();",
                            true);
                }

                break;
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            this.Response.Redirect("/error", false);
        }
    }

    private void UpdateSurfaceActionFields(oSurfaceItem _surfaceItem)
    {
        try
        {

            // Selects the surface's active grid fields whose actionType is Aggregate; the criteria
            // values "surfaceId,1,1,Aggregate" follow the column order.
            foreach (oSurfaceField field in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,isGrid,actionType", _surfaceItem.surfaceId + ",1,1," + (int)framework_business.pNums.ActionType.Aggregate, String.Empty, "pal_", false))
            {
                // The stored data records of that field for this item; each one is recomputed and
                // saved.
                foreach (oSurfaceFieldData myFieldData in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", _surfaceItem.surfaceId + "," + field.recId + "," + _surfaceItem.recId, String.Empty, "pal_", false))
                {
                    switch ((framework_business.pNums.FieldType)System.Enum.ToObject(typeof(framework_business.pNums.FieldType), field.surfaceFieldTypeId))
                    {
                        case framework_business.pNums.FieldType.TextBox:

                            int sourceId = 0;
                            // actionValue must parse as an int source id; otherwise the record
                            // keeps its old value.
                            if (int.TryParse(field.actionValue, out sourceId))
                            {
                                decimal aggregatedValue = framework_business.xData.GetSurfaceAggregationSum(sourceId, field.actionSource, _surfaceItem.recId);
                                TextBox txtBox = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                                int nowInt32 = 0;
                                // Truncation drops the fraction toward zero: 12.9 gives 12 and
                                // -3.7 gives -3. A sum outside the int range fails TryParse and is
                                // stored as 0.
                                if (!int.TryParse(System.Math.Truncate(aggregatedValue).ToString(), out nowInt32))
                                    nowInt32 = 0;
                                myFieldData.surfaceFieldValueNum = nowInt32;
                                // The box may not be in pnlSurfaceForm; the value is still saved.
                                if (txtBox != null)
                                    txtBox.Text = nowInt32.ToString();
                                
                            }
                            break;

                        case framework_business.pNums.FieldType.TextBoxDecimal:
                        case framework_business.pNums.FieldType.Currency:

                            int surfaceIdAsInt = 0;
                            if (int.TryParse(field.actionValue, out surfaceIdAsInt))
                            {
                                // The unrounded decimal sum is stored; only the text shown is
                                // formatted.
                                myFieldData.surfaceFieldValueDecimal = framework_business.xData.GetSurfaceAggregationSum(surfaceIdAsInt, field.actionSource, _surfaceItem.recId);
                                TextBox txtBox = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                                if (txtBox != null)
                                    txtBox.Text = framework_library.utils.returnFormattedDecimal(myFieldData.surfaceFieldValueDecimal.ToString());
                            }
                            break;
                    }

                    // Runs for every data record, including field types not handled above and
                    // records whose actionValue did not parse. Those records are written back
                    // unchanged.
                    framework_business.xData.UpdateTyped("recId", myFieldData.recId.ToString(), typeof(oSurfaceFieldData), myFieldData, "pal_", false);
                }
            }
        }
        catch (Exception ex)
        {

            framework_library.exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            this.Response.Redirect("/error", false);
        }
    }

    #endregion
}
