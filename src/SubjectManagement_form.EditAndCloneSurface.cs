/*
 * Loads, edits, clones and recalculates surface items for a subject-management form. EditSurface
 * and CloneSurface look up an oSurfaceItem by id and fill the form, using the custom filler when
 * the app is published. They then derive ages and patient type, show pnlSurfaceForm and open it as
 * a modal when SurfaceApp.isModal is set. EditSurface can instead put a repeater row or grid into
 * edit mode, depending on SurfaceAppGridEditTypeId. SetSurfaceControlState pushes stored field
 * data into one child control, and UpdateSurfaceActionFields recomputes and saves aggregation
 * fields from child surfaces.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Reflection;
using System.Data;
using System.Drawing.Drawing2D;
using framework_business;
using framework_library;

public partial class controls_surface_custom_SubjectManagement_form : ISurfaceBase
{
    /// <summary>
    /// Restores one field's stored value into its on-page control. The field's configuration is
    /// read from fieldRow. When relatedField is given, it replaces the module reference
    /// (controlledValue) and the field id used for the data lookup.
    /// </summary>
    private void SetSurfaceControlState(oSurfaceItem _surfaceItem, DataRow fieldRow, oSurfaceField relatedField = null)
    {
        string surfaceFieldName = fieldRow["surfaceFieldName"].ToString();
        string controlledValue = fieldRow["controlledValue"].ToString();
        bool isControlled = false;
        // bool.TryParse accepts only "true" or "false" text in any case, so a value such as "1"
        // leaves isControlled false.
        bool.TryParse(fieldRow["isControlled"].ToString(), out isControlled);

        bool alternateView = false;
        bool.TryParse(fieldRow["alternateView"].ToString(), out alternateView);

        // int.Parse throws on an empty or non-numeric recId, even when relatedField later replaces
        // the id.
        int surfaceFieldId = int.Parse(fieldRow["recId"].ToString());

        if (relatedField != null)
        {
            controlledValue = relatedField.controlledValue;

            surfaceFieldId = relatedField.recId;
        }

        string controlModule = string.Empty;
        string controlName = string.Empty;
        string controlIdName = string.Empty;

        // If several modules match, the last one wins. If none match, all three names stay empty
        // and the default branch runs with an empty control id. Example: objectName "notes" with
        // field "Summary" gives the control id "notesSummary".
        foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledValue, "", "pal_", false))
        {
            controlModule = module.module;
            controlName = module.control;
            controlIdName = module.objectName + surfaceFieldName;
        }

        // A fresh record, carrying only the three ids, is used when nothing is stored yet, so the
        // control reloads with empty values rather than null.
        oSurfaceFieldData surfaceFieldData = new oSurfaceFieldData();

        surfaceFieldData.surfaceFieldID = surfaceFieldId;
        surfaceFieldData.surfaceItemId = _surfaceItem.recId;
        surfaceFieldData.surfaceId = _surfaceItem.surfaceId;

        // The three criteria names pair by position with the three comma-joined values; the last
        // stored match replaces the fresh record.
        foreach (oSurfaceFieldData storedFieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", _surfaceItem.surfaceId + "," + surfaceFieldId + "," + _surfaceItem.recId, "", "pal_", false))
        {
            surfaceFieldData = storedFieldData;
        }

        switch (controlModule)
        {
            case "BodyMap":
                string bodyMapString = surfaceFieldData.surfaceFieldValueChar;

                // JavaScriptStringEncode escapes quotes and backslashes so the stored text cannot
                // end the single-quoted literal. Startup scripts with the same type and key are
                // registered only once per request, so only the first body-map field's call is
                // emitted.
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(bodyMapString) + "','1');", true);
                break;
            case "Surface Notes":
                // dynamic defers member binding to runtime; a control without Confidential or
                // ReloadControl throws a RuntimeBinderException.
                dynamic control = this.FindControl(controlIdName);

                if (control != null)
                {
                    control.Confidential = isControlled;

                    control.ReloadControl(surfaceFieldData, alternateView);
                }
                break;
            default:
                dynamic controlOther = this.FindControl(controlIdName);

                if (controlOther != null)
                {
                    controlOther.ReloadControl(surfaceFieldData, alternateView);
                }
                break;
        }
    }

    /// <summary>
    /// Fills ddUserLink with active users of type 1 for the current setup's customer code, sorted
    /// by name, showing email and posting recId.
    /// </summary>
    private void BindUsersToLink()
    {
        try
        {
            DataTable users = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oUser), "isActive,userType,customerCode", "1," + 1.ToString() + "," + handler.ReturnSetup(false).code.ToString() ?? "", "name", "pal_", true);

            ddUserLink.DataSource = users;
            ddUserLink.DataTextField = "email";
            ddUserLink.DataValueField = "recId";
            ddUserLink.DataBind();

            // The "none" entry is inserted after DataBind so that binding does not wipe it; its
            // value "0" means no linked user.
            ddUserLink.Items.Insert(0, new ListItem("none", "0"));
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false to Redirect does not end the response, so the rest of the page
            // lifecycle still runs after the redirect is queued.
            Response.Redirect("/error", false);
        }
    }

    private void EditSurface(int itemId, RepeaterItem rptItem)
    {
        try
        {
            // The lookup matches on recId, so normally at most one item is returned; when no item
            // matches, nothing on the page changes.
            foreach (oSurfaceItem _surfaceItem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))                
            {
                SurfaceAppItem = _surfaceItem;
                SurfaceAppItemId = _surfaceItem.recId;

                // Clearing the active tab makes the form open on its default tab rather than one
                // kept from an earlier edit.
                ActiveTabPanel = string.Empty;

                // Enum.ToObject does no range check, so an id outside the enum falls to the
                // default branch.
                switch ((pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), SurfaceAppGridEditTypeId))
                {
                    case pNums.SurfaceGridEditType.editFormPanel:
                        // The item goes into Session before the form is filled, so it is available
                        // on later requests such as the save postback.
                        Session["surfaceAppItem"] = SurfaceAppItem;
                        // The editFormPanel branch runs SetPatientType before the age
                        // calculations, while the default branch runs them after.
                        if (SurfaceApp.isPublished) PopulateSurfaceFormCustom(_surfaceItem); else PopulateSurfaceForm(_surfaceItem);
                        SetPatientType("PatientType_PatientType_PatientType");

                        CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");

                        TogglePanels("pnlSurfaceForm");
                        if (SurfaceApp.isModal)
                        {
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
                        }
                        break;
                    case pNums.SurfaceGridEditType.editLine:
                        // Row and grid editing need the clicked repeater item; a null rptItem
                        // leaves the page unchanged in both modes.
                        if (rptItem != null)
                        {
                            ToggleRowEdit(itemId, _surfaceItem, true, rptItem);

                            // This is an exact type comparison, so a parent that derives from
                            // Repeater skips the tab restore.
                            if (rptItem.Parent.GetType() == typeof(Repeater))
                            {
                                KeepSelectedGridTab((Repeater)rptItem.Parent);        
                            }
                        }   
                        break;
                    case pNums.SurfaceGridEditType.editGrid:
                        if (rptItem != null)
                        {
                            // This is a direct cast, so a non-Repeater parent throws
                            // InvalidCastException, which the catch turns into the error redirect.
                            ToggleGridEdit(true, (Repeater)rptItem.Parent, itemId, _surfaceItem.surfaceId);
                        }   
                        break;
                    default:
                        if (SurfaceApp.isPublished) PopulateSurfaceFormCustom(_surfaceItem); else PopulateSurfaceForm(_surfaceItem);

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
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
   
    private void CloneSurface(int itemId)
    {
        try
        {
            foreach (oSurfaceItem _surfaceItem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                // IsClone is set before the form is filled. The switch has only a default branch,
                // so every grid edit type opens the full form panel.
                IsClone = true;
                switch ((pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), SurfaceAppGridEditTypeId))
                {
                    default:
                        if (SurfaceApp.isPublished) PopulateSurfaceFormCustom(_surfaceItem); else PopulateSurfaceForm(_surfaceItem);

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
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Recomputes each active grid field of this surface whose action type is aggregation. The
    /// result is written both to the stored value and to the matching textbox.
    /// </summary>
    private void UpdateSurfaceActionFields(oSurfaceItem _surfaceItem)
    {
        try
        {
            foreach (oSurfaceField surfaceFieldAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,isGrid,actionType", _surfaceItem.surfaceId + ",1,1," + (int)pNums.ActionType.aggregation, "", "pal_", false))                
            {
                // Only existing data rows for this field and item are updated; when none exists,
                // nothing is created.
                foreach (oSurfaceFieldData surfaceFieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", _surfaceItem.surfaceId + ","+ surfaceFieldAction.recId + "," + _surfaceItem.recId, "", "pal_", false))            
                {
                    // Field types other than number and currency leave the value untouched, but
                    // the row is still saved below.
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceFieldAction.surfaceFieldTypeId))
                    {
                        case pNums.FieldType.number:
                            int numberSourceSurfaceId = 0;

                            // actionValue holds the id of the child surface whose actionSource
                            // field is summed. A non-numeric value skips the sum and leaves the
                            // stored value unchanged.
                            if (int.TryParse(surfaceFieldAction.actionValue, out numberSourceSurfaceId))
                            {
                                decimal itemsSum = xData.GetSurfaceAggregationSum(numberSourceSurfaceId, surfaceFieldAction.actionSource, _surfaceItem.recId, false);

                                int itemsSumInt = 0;

                                // Truncate rounds toward zero: 12.9 becomes 12 and -3.7 becomes
                                // -3. A sum outside the int range fails TryParse and is stored as
                                // 0.
                                if (!int.TryParse(Math.Truncate(itemsSum).ToString(), out itemsSumInt)) itemsSumInt = 0;

                                surfaceFieldData.surfaceFieldValueNum = itemsSumInt;

                                // FindControl searches only within pnlSurfaceForm's naming
                                // container. A control with that id that is not a TextBox throws
                                // InvalidCastException.
                                TextBox txtSummary = (TextBox)pnlSurfaceForm.FindControl(surfaceFieldAction.surfaceFieldName);

                                if (txtSummary != null)
                                {
                                    txtSummary.Text = itemsSumInt.ToString();
                                }
                            }
                            break;
                        case pNums.FieldType.currency:
                        case pNums.FieldType.currencyConvert:
                            int currencySourceSurfaceId = 0;
                            if (int.TryParse(surfaceFieldAction.actionValue, out currencySourceSurfaceId))
                            {
                                // Currency fields keep the full decimal sum without truncation.
                                surfaceFieldData.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(currencySourceSurfaceId, surfaceFieldAction.actionSource, _surfaceItem.recId, false);

                                TextBox txtSummary = (TextBox)pnlSurfaceForm.FindControl(surfaceFieldAction.surfaceFieldName);

                                if (txtSummary != null)
                                {
                                    txtSummary.Text =  utils.returnFormattedDecimal(surfaceFieldData.surfaceFieldValueDecimal.ToString(), false);
                                }
                            }
                            break;
                    }

                    // The update runs for every data row visited, including ones whose actionValue
                    // was non-numeric, rewriting their unchanged values.
                    xData.UpdateTyped("recId", surfaceFieldData.recId.ToString(), typeof(oSurfaceFieldData), surfaceFieldData, "pal_", false);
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
