/*
 * Loads a stored surface item into this form control for editing or cloning, reloads nested field
 * controls and recomputes aggregated field values. EditSurface and CloneSurface look up the item
 * by id and branch on SurfaceAppGridEditTypeId: the form path fills the form (custom filler when
 * SurfaceApp is published, standard otherwise), derives ages and patient type, shows
 * pnlSurfaceForm and can open it as a modal, while editing also supports inline row and grid
 * editing. SetSurfaceControlState picks a nested control through a module record and reloads it
 * with the field's keys. UpdateSurfaceActionFields writes aggregation sums back to stored field
 * rows and their text boxes. Failures in most methods are logged and redirect to /error.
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


using framework_business;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Reflection;
using System.Data;
using framework_library;
using Telerik.Web.UI;


public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : ISurfaceBase 
{

    #region Methods

    /// <summary>
    /// Reads a field's settings from fieldRow and reloads the nested control bound to it;
    /// relatedField, when passed, overrides both the controlling value and the field id taken from
    /// the row.
    /// </summary>
    private void SetSurfaceControlState(oSurfaceItem _surfaceItem, DataRow fieldRow, oSurfaceField relatedField = null)
    {
        string fieldName = fieldRow["surfaceFieldName"].ToString();
        string controlledByFieldValue = fieldRow["controlledValue"].ToString();
        bool isControlled = false;
        // bool.TryParse accepts only "True" or "False" in any case, so a stored "1" or an empty
        // cell leaves isControlled false.
        bool.TryParse(fieldRow["isControlled"].ToString(), out isControlled);
        bool displayAlternateView = false;
        bool.TryParse(fieldRow["alternateView"].ToString(), out displayAlternateView);
        // int.Parse throws on a non-numeric recId; this method has no catch, so the exception
        // reaches the caller's handler.
        int fieldId = int.Parse(fieldRow["recId"].ToString());

        // check to see if there's a new value
        if (relatedField != null)
        {
            controlledByFieldValue = relatedField.controlledValue;
            fieldId = relatedField.recId;
        }

        string controlModule = string.Empty;
        string viewName = string.Empty;
        string controlId = string.Empty;


        // now get our control specifics
        foreach (oModule tmpModule in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledByFieldValue, "", "pal_", false))     
        {
            controlModule = tmpModule.module;
            viewName = tmpModule.control;
            // The control id joins the module's objectName and the field name, so objectName
            // "notes" with field "Remarks" gives "notesRemarks".
            controlId = tmpModule.objectName + fieldName;
        }


        // first get an instance of our field data object

        oSurfaceFieldData newField = new oSurfaceFieldData();
        // newField only carries the field, item and surface keys; no stored value is loaded into
        // it here, apart from the BodyMap lookup below.
        newField.surfaceFieldID = fieldId;
        newField.surfaceItemId = _surfaceItem.recId;
        newField.surfaceId = _surfaceItem.surfaceId;


        switch (controlModule)
        {
            case "BodyMap":

                string bodyMapData = newField.surfaceFieldValueChar;
                // Criteria names and values are passed as parallel comma-separated lists matched
                // by position; if several stored rows match, the last row's value is used.
                foreach (oSurfaceFieldData storedField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", _surfaceItem.surfaceId + "," + fieldId + "," + _surfaceItem.recId, "", "pal_", false))
                    bodyMapData = storedField.surfaceFieldValueChar;
                
               // bodyMapData holds the stored value of this field for the item when one exists;
               // otherwise the script receives whatever surfaceFieldValueChar holds by default.
               ScriptManager.RegisterStartupScript(Page, Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(bodyMapData) + "','1');", true);
                break;

            case "Surface Notes":

                // The control is dynamic, so Confidential and ReloadControl are bound at run time
                // and throw if the found control lacks them.
                dynamic surfaceNotesCtl = this.FindControl(controlId);

                if (surfaceNotesCtl != null)
                {
                    // For notes, the field's isControlled flag is reused as the control's
                    // Confidential setting before reloading.
                    surfaceNotesCtl.Confidential = isControlled;
                    surfaceNotesCtl.ReloadControl(newField, displayAlternateView);
                }

                break;

            default:

                dynamic ctl = this.FindControl(controlId);

                if (ctl != null)
                    ctl.ReloadControl(newField, displayAlternateView);

                break;
        }            
        

    }

    /// <summary>
    /// Fills ddUserLink with active organisation users for the current setup's customer code,
    /// ordered by name, showing each email with recId as the value.
    /// </summary>
    private void BindUsersToLink()
    {
        try
        {
            string createbyCriteria = "isActive,userType,customerCode";
            string createbyValue = "1," + ((int)pNums.UserType.OrgUser).ToString() + "," + handler.ReturnSetup().code.ToString() ?? "";

            DataTable users = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oUser), createbyCriteria, createbyValue, "name", "pal_", true);

            ddUserLink.DataSource = users;
            ddUserLink.DataTextField = "email";
            ddUserLink.DataValueField = "recId";
            ddUserLink.DataBind();

            // The "none" entry with value "0" is inserted after DataBind so binding does not clear
            // it and it stays first.
            ddUserLink.Items.Insert(0, new System.Web.UI.WebControls.ListItem("none", "0"));
          

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false leaves the current request running instead of ending it at the
            // redirect.
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Every branch of the switch returns, so only the first item matching itemId is handled; with
    /// no match nothing changes.
    /// </summary>
    private void EditSurface(int itemId, RepeaterItem rptItem)
    {
        try
        {
            foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                SurfaceAppItem = item;
                SurfaceAppItemId = item.recId;
                // Clearing ActiveTabPanel lets the form open without a previously selected tab.
                ActiveTabPanel = string.Empty;


                // Enum.ToObject accepts any integer, so an id that names no defined edit type
                // reaches the default branch.
                switch ((pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), SurfaceAppGridEditTypeId))
                {
                    case pNums.SurfaceGridEditType.FormSingle:


                        // Only this branch keeps the item in session; the default branch fills the
                        // same form without doing so.
                        Session["surfaceAppItem"] = SurfaceAppItem;

                        if (SurfaceApp.isPublished)
                            PopulateSurfaceFormCustom(item, false);
                        else
                            PopulateSurfaceForm(item, false);

                        // this function calculates the age of a person from their date of birth
                        SetPatientType("PatientType_PatientType_PatientType");
                        CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");


                        TogglePanels("pnlSurfaceForm");
                        
                        if (SurfaceApp.isModal)
                        {
                            // The modal is opened by client script run at page start, with the
                            // element id built from "#modSurfaceForm" and the surface name.
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
                        }
                            
                        return;
                    case pNums.SurfaceGridEditType.Row:
                        // Without a repeater item, row editing has nothing to toggle and the
                        // method just returns.
                        if (rptItem != null)
                        {
                            ToggleRowEdit(itemId, item, true, rptItem);

                            // The exact type check means a parent derived from Repeater does not
                            // keep its selected tab.
                            if (rptItem.Parent.GetType() == typeof(Repeater))
                                KeepSelectedGridTab((Repeater)rptItem.Parent);
                        }

                        return;
                    case pNums.SurfaceGridEditType.Grid:
                        // The parent is cast to Repeater directly; any other parent throws, which
                        // the catch below turns into the error redirect.
                        if (rptItem != null)
                            ToggleGridEdit(true, (Repeater)rptItem.Parent, itemId, item.surfaceId);

                        return;

                    default:

                        if (SurfaceApp.isPublished)
                            PopulateSurfaceFormCustom(item, false);
                        else
                            PopulateSurfaceForm(item, false);

                        // this function calculates the age of a person from their date of birth
                        CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");

                        SetPatientType("PatientType_PatientType_PatientType");
                        TogglePanels("pnlSurfaceForm");

                        if (SurfaceApp.isModal)
                        {
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
                        }


                        return;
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
    /// Fills the form from an existing item the way editing does, but marks the state as a clone
    /// and leaves SurfaceAppItem and the session untouched.
    /// </summary>
    private void CloneSurface(int itemId)
    {
        try
        {
            // mark as a clone for block that puts the new item together
            foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                // IsClone is set before the form is filled so the later save step treats the
                // result as a new item.
                IsClone = true;

                switch ((pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), SurfaceAppGridEditTypeId))
                {
                    case pNums.SurfaceGridEditType.FormSingle:

                        if (SurfaceApp.isPublished)
                            PopulateSurfaceFormCustom(item, false);
                        else
                            PopulateSurfaceForm(item, false);

                        // this function calculates the age of a person from their date of birth
                        CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");

                        SetPatientType("PatientType_PatientType_PatientType");
                        TogglePanels("pnlSurfaceForm");

                        if (SurfaceApp.isModal)
                        {
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
                        }
                               

                        return;
         
                    // Row and Grid edit types fall here as well, so a clone always opens the full
                    // form rather than inline editing.
                    default:

                        if (SurfaceApp.isPublished)
                            PopulateSurfaceFormCustom(item, false);
                        else
                            PopulateSurfaceForm(item, false);

                        CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");

                        SetPatientType("PatientType_PatientType_PatientType");
                        TogglePanels("pnlSurfaceForm");

                        if (SurfaceApp.isModal)
                        {
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
                        }
                        return;
                }


            }

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    // this function will run through all the fields that aggregate data
    private void UpdateSurfaceActionFields(oSurfaceItem _surfaceItem)
    {
        // Recomputes each active grid field whose action type is data aggregation, using the
        // field's actionValue as the source id and actionSource with the item id for the sum.
        try
        {


            foreach (oSurfaceField aggregateField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,isGrid,actionType", _surfaceItem.surfaceId + ",1,1," + (int)pNums.ActionType.DataAggregation, "", "pal_", false))
            {
                // Only rows already stored for this item and field are updated; when none exist,
                // nothing is computed or created for that field.
                foreach (oSurfaceFieldData fieldRow in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", _surfaceItem.surfaceId + "," + aggregateField.recId + "," + _surfaceItem.recId, "", "pal_", false))
                {
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), aggregateField.surfaceFieldTypeId))
                    {
                        case pNums.FieldType.Unit:
                            int tmpSourceId = 0;
                            // A non-numeric actionValue skips the calculation, leaving the row's
                            // value as it was.
                            if (int.TryParse(aggregateField.actionValue, out tmpSourceId))
                            {
                                decimal currentValue = xData.GetSurfaceAggregationSum(tmpSourceId, aggregateField.actionSource, _surfaceItem.recId);
                                int tmpIntValue = 0;
                                // The sum is truncated toward zero, so 12.9 becomes 12 and -3.7
                                // becomes -3; a value outside the int range fails to parse and is
                                // stored as 0.
                                if (!int.TryParse(Math.Truncate(currentValue).ToString(), out tmpIntValue))
                                    tmpIntValue = 0;

                                fieldRow.surfaceFieldValueNum = tmpIntValue;
                                // The found control is cast to TextBox, so a control of another
                                // type throws and is handled by the catch below.
                                TextBox fieldControl = (TextBox)pnlSurfaceForm.FindControl(aggregateField.surfaceFieldName);
                                if (fieldControl != null)
                                    fieldControl.Text = tmpIntValue.ToString();
                            }
                            break;
                        // TextArea fields share the money path and store the full decimal sum,
                        // shown through the decimal formatter.
                        case pNums.FieldType.TextArea:
                        case pNums.FieldType.Money:
                            int tmpValueId = 0;
                            if (int.TryParse(aggregateField.actionValue, out tmpValueId))
                            {
                                fieldRow.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(tmpValueId, aggregateField.actionSource, _surfaceItem.recId);
                                TextBox fieldMoneyControl = (TextBox)pnlSurfaceForm.FindControl(aggregateField.surfaceFieldName);
                                if (fieldMoneyControl != null)
                                    fieldMoneyControl.Text = utils.returnFormattedDecimal(fieldRow.surfaceFieldValueDecimal.ToString());

                            }
                            break;
                    }

                    // Every matched row is written back, including rows whose field type matched
                    // no case or whose actionValue did not parse.
                    xData.UpdateTyped("recId", fieldRow.recId.ToString(), typeof(oSurfaceFieldData), fieldRow, "pal_", false);

                }
            }



        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }


    #endregion Methods
}
