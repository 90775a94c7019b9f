/*
 * Loads a stored surface item into the form for editing or cloning, reloads child controls from
 * stored field values, and recalculates aggregate fields. Edit and clone both look up one item by
 * id, fill the form through the published or unpublished populate path, fill two age fields, set
 * the patient type, show the form panel and open a modal when the surface is modal. Editing also
 * keeps the item in page state and branches on the grid edit type to inline row editing or a
 * popup. SetSurfaceControlState maps a field's controlled value to a module and reloads the
 * matching control. UpdateSurfaceActionFields sums source fields into grid fields, shows the
 * totals in text boxes and saves them.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using framework_business;
using framework_library;
using Telerik.Web.UI;
using System.Reflection;
using System.Net.Mail;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : framework_business.ISurfaceBase
{
    #region properties
    #endregion
    #region methods
    #region control
    /// <summary>
    /// Reads the field's metadata from the row, resolves the module that renders it, loads the
    /// stored value for this item and field, then reloads that control in a way that depends on the
    /// module type.
    /// </summary>
    private void SetSurfaceControlState(framework_business.oSurfaceItem _surfaceItem, DataRow fieldRow, framework_business.oSurfaceField relatedField = null)
    {
        string field = fieldRow["surfaceFieldName"].ToString();
        string controlledValue = fieldRow["controlledValue"].ToString();
        bool isControlled = false;
        // TryParse leaves the flag false when the text is not a boolean, such as an empty cell.
        bool.TryParse(fieldRow["isControlled"].ToString(), out isControlled);
        bool altView = false;
        bool.TryParse(fieldRow["alternateView"].ToString(), out altView);
        // int.Parse throws on a non-numeric recId, and nothing here catches it, so the exception
        // reaches the caller.
        int fieldRowID = int.Parse(fieldRow["recId"].ToString());

        // A related field replaces the module lookup value and the field id, but ctrlName below is
        // still built from this row's field name.
        if (relatedField != null)
        {
            controlledValue = relatedField.controlledValue;
            fieldRowID = relatedField.recId;
        }
        string controlModule = "";
        string control = "";
        string ctrlName = "";
        // If several modules match, the last one wins; if none match, all three strings stay empty
        // and the default branch runs with an empty control name.
        foreach (framework_business.oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(framework_business.oModule), "recId", controlledValue, "", "pal_", false))
        {
            controlModule = module.module;
            control = module.control;
            // The name is a plain join with no separator, so objectName "notes_" and field
            // "Summary" give "notes_Summary".
            ctrlName = module.objectName + field;
        }

        // This field data object is built fresh with only its ids set. When a stored row exists
        // for these ids, that row is used instead before being passed to the controls below.
        oSurfaceFieldData fieldData = new oSurfaceFieldData();
        fieldData.surfaceFieldID = fieldRowID;
        fieldData.surfaceItemId = _surfaceItem.recId;
        fieldData.surfaceId = _surfaceItem.surfaceId;
        // The three ids are joined by commas in the same order as the column list, and only the
        // first stored row is taken.
        foreach (oSurfaceFieldData storedData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", fieldData.surfaceId + "," + fieldData.surfaceFieldID + "," + fieldData.surfaceItemId, "", "pal_", false))
        {
            fieldData = storedData;
            break;
        }
        //check module and apply relevant control state

        string attr = "";
        // The controls are reached through dynamic, so a found control that has no matching
        // ReloadControl or Confidential member throws at run time, not at compile time.
        switch (controlModule)
        {

            case "BodyMap":
                attr = fieldData.surfaceFieldValueChar;
                // JavaScriptStringEncode escapes quotes so the value stays inside the
                // single-quoted script argument. Because the key is fixed, ScriptManager keeps
                // only the first registration in a request when several BodyMap fields exist.
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(attr) + "','1');", true);
                break;
            case "Surface Notes":
                dynamic secureObj = this.FindControl(ctrlName);
                // Confidential is set before ReloadControl so the reload already carries the
                // isControlled flag.
                if (secureObj != null) { secureObj.Confidential = isControlled; secureObj.ReloadControl(fieldData, altView); }
                break;
            default:
                dynamic obj = this.FindControl(ctrlName);
                if (obj != null) { obj.ReloadControl(fieldData, altView); }
                break;
        }
    }

    /// <summary>
    /// Fills the user link dropdown with active web users of the current customer code, sorted by
    /// name, showing email with recId as the value.
    /// </summary>
    private void BindUsersToLink()
    {
        try
        {
            // The criteria values are "1", the web user type number and the setup code, joined in
            // the same order as the column list.
            DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(framework_business.oUser), "isActive,userType,customerCode", "1," + ((int)framework_business.pNums.UserType.Web).ToString() + "," + framework_business.handler.ReturnSetup(false).code.ToString(), "name", "pal_", true);
            ddUserLink.DataSource = dt;
            ddUserLink.DataTextField = "email";
            ddUserLink.DataValueField = "recId";
            ddUserLink.DataBind();
            // The "none" entry with value 0 is inserted after DataBind, because binding would
            // otherwise replace it.
            ddUserLink.Items.Insert(0, new ListItem("none", "0"));
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false means the redirect does not end the response, so the rest of the page
            // lifecycle still runs.
            Response.Redirect("/error", false);
        }
    }
    #endregion
    #region form
    /// <summary>
    /// Only the first item matching itemId is handled, because of the break at the end of the loop.
    /// When nothing matches, the form state stays unchanged.
    /// </summary>
    private void EditSurface(int itemId, RepeaterItem rptItem)
    {
        try
        {
            foreach (framework_business.oSurfaceItem item in xData.GetTypedByCriteriaSpecific("rcId", typeof(framework_business.oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                this.SurfaceAppItem = item;
                this.SurfaceAppItemId = item.recId;
                this.ActiveTabPanel = String.Empty;
                // Enum.ToObject also accepts numbers that are not defined in the enum, and those
                // values fall through to the default branch.
                framework_business.pNums.SurfaceGridEditType editType = (framework_business.pNums.SurfaceGridEditType)System.Enum.ToObject(typeof(framework_business.pNums.SurfaceGridEditType), this.SurfaceAppGridEditTypeId);
                switch (editType)
                {
                    case framework_business.pNums.SurfaceGridEditType.ShowOnFormCustom:
                        // Only this branch copies the item into session state.
                        Session["surfaceAppItem"] = this.SurfaceAppItem;
                        if (SurfaceApp.isPublished) { PopulateSurfaceFormCustom(item, false); } else { PopulateSurfaceForm(item, false); }
                        SetPatientType("PatientType_PatientType_PatientType");
                        CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");
                        TogglePanels("pnlSurfaceForm");
                        if (SurfaceApp.isModal)
                        {
                            // The modal selector is built from the surface name, so a surface
                            // named "Intake" opens "#modSurfaceFormIntake".
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
                        }
                        break;
                    case framework_business.pNums.SurfaceGridEditType.GridRowEdit:
                        if (rptItem != null)
                        {
                            ToggleRowEdit(itemId, item, true, rptItem);
                            // The exact type check means a parent that derives from Repeater does
                            // not keep its selected tab.
                            if (rptItem.Parent.GetType() == typeof(Repeater))
                                KeepSelectedGridTab((Repeater)rptItem.Parent);
                        }
                        break;
                    case framework_business.pNums.SurfaceGridEditType.GridRowPopup:
                        // With no repeater item, the popup path does nothing.
                        if (rptItem != null)
                            ToggleGridEdit(true, (Repeater)rptItem.Parent, itemId, item.surfaceId);
                        break;
                    default:
                        if (SurfaceApp.isPublished) { PopulateSurfaceFormCustom(item, false); } else { PopulateSurfaceForm(item, false); }
                        CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");
                        SetPatientType("PatientType_PatientType_PatientType");
                        TogglePanels("pnlSurfaceForm");
                        if (SurfaceApp.isModal)
                        {
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
                        }
                        break;
                }
                break;
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills the form from an existing item for cloning. Unlike EditSurface, it does not store the
    /// item in SurfaceAppItem or session, and it always uses the form path whatever the grid edit
    /// type.
    /// </summary>
    private void CloneSurface(int itemId)
    {
        try
        {
            foreach (framework_business.oSurfaceItem item in xData.GetTypedByCriteriaSpecific("rcId", typeof(framework_business.oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                // IsClone is set to true before the form is filled and is not reset here.
                this.IsClone = true;
                framework_business.pNums.SurfaceGridEditType editType = (framework_business.pNums.SurfaceGridEditType)System.Enum.ToObject(typeof(framework_business.pNums.SurfaceGridEditType), this.SurfaceAppGridEditTypeId);
                if (SurfaceApp.isPublished) { PopulateSurfaceFormCustom(item, false); } else { PopulateSurfaceForm(item, false); }
                CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");
                SetPatientType("PatientType_PatientType_PatientType");
                TogglePanels("pnlSurfaceForm");
                if (SurfaceApp.isModal)
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
                }
                break;
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Recalculates total fields for one item. Each active grid field with the user-session-assign
    /// action takes a sum of its source field, the total is written to the field's text box in
    /// pnlSurfaceForm, and the stored row is saved.
    /// </summary>
    private void UpdateSurfaceActionFields(oSurfaceItem _surfaceItem)
    {
        try
        {
            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(framework_business.oSurfaceField), "surfaceId,isActive,isGrid,actionType", _surfaceItem.surfaceId + ",1,1,"+(int)pNums.ActionType.UserSessionAssign, "", "pal_",false))
            {
                // Only existing stored rows are updated. A field with no stored row for this item
                // is skipped.
                foreach (oSurfaceFieldData fieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", _surfaceItem.surfaceId + "," + field.recId+ "," + _surfaceItem.recId, "", "pal_", false))
                {
                    switch ((pNums.FieldType)System.Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                    {
                        case framework_business.pNums.FieldType.PercentageField:
                            {
                                //calculate amount value
                                int sourceFieldID = 0;
                                // actionValue must hold the numeric id of the source field.
                                // Otherwise no sum is taken, but the row is still saved below.
                                if (int.TryParse(field.actionValue,out sourceFieldID))
                                {
                                    decimal aggregateSum = xData.GetSurfaceAggregationSum(sourceFieldID, field.actionSource, _surfaceItem.recId, false);
                                    int truncatedSum = 0;
                                    // Truncation goes toward zero, so 12.9 becomes 12 and -3.7
                                    // becomes -3. A sum outside the int range fails to parse and
                                    // is stored as 0.
                                    if (!int.TryParse(Math.Truncate(aggregateSum).ToString(), out truncatedSum)) truncatedSum = 0;
                                    fieldData.surfaceFieldValueNum = truncatedSum;
                                    //post it to the form
                                    TextBox amountTB = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                                    if (amountTB != null) 
                                    { 
                                        amountTB.Text = truncatedSum.ToString();
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.ExtPriceField:
                        case pNums.FieldType.CurrencyField:
                            //calculate amount value
                            int sourceFieldIDB = 0;
                            if (int.TryParse(field.actionValue, out sourceFieldIDB))
                            {
                                // The full decimal is stored, and only the text box shows the
                                // formatted value.
                                fieldData.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(sourceFieldIDB, field.actionSource, _surfaceItem.recId, false);

                                TextBox amountTB = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                                if (amountTB != null) 
                                { 
                                    amountTB.Text = framework_library.utils.returnFormattedDecimal(fieldData.surfaceFieldValueDecimal.ToString(), false);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    // Every matched row is written back, including rows of other field types whose
                    // values did not change.
                    xData.UpdateTyped("recId", fieldData.recId.ToString(), typeof(oSurfaceFieldData), fieldData, "pal_", false);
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
    #endregion
}
