/*
 * Restores saved field values into the child controls of this surface form, in two overloads: one
 * reads typed oSurfaceFieldData records and the other reads DataRow data. Each looks up the module
 * for the field's controlled value and builds the control name from the module's objectName plus
 * the field name. It then picks the saved record whose surfaceFieldID matches the field's recId,
 * or starts a new record keyed to the current item. Finally it dispatches on the module: BodyMap
 * gets a client script, and every other module gets a found control's ReloadControl.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using framework_business;

public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : ISurfaceBase
{
    #region ControlStates
        /// <summary>
        /// A non-null relatedField replaces only controlledValue and recId. The module lookup and
        /// the saved-value match then follow the related field, while the control name,
        /// alternateView and isControlled still come from field.
        /// </summary>
        private void SetSurfaceControlState(oSurfaceItem _surfaceItem, ArrayList surfaceFieldData, oSurfaceField field, oSurfaceField relatedField = null)
        {
            string fieldName = field.surfaceFieldName;
            string controlledValue = field.controlledValue;
            bool alternateView = field.alternateView;
            int fieldRecId = field.recId;
            bool isControlled = field.isControlled;
            if (relatedField != null)
            {
                controlledValue = relatedField.controlledValue;
                fieldRecId = relatedField.recId;
            }
            string controlledModule = string.Empty, controlledControl = string.Empty, controlName = string.Empty;
            // If the lookup returns several modules, the last one wins. If it returns none,
            // controlledModule and controlName stay empty, so the switch takes the default branch.
            foreach (oModule module in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledValue, "", "pal_", false))
            { controlledModule = module.module; controlledControl = module.control; controlName = module.objectName + fieldName; } //should only return one set
            oSurfaceFieldData fieldData = new oSurfaceFieldData();
            // When cloning, saved values are not read, so the control reloads from a fresh record.
            if (surfaceFieldData != null && surfaceFieldData.Count > 0 && !IsClone)
            {
                // If several records share the id, each one is assigned in turn and the last one
                // is kept.
                foreach (oSurfaceFieldData data in new ArrayList(surfaceFieldData.Cast<oSurfaceFieldData>().Where(r => r.surfaceFieldID == fieldRecId).ToList())) // will only return one set
                    if (fieldRecId == data.surfaceFieldID) { fieldData = data; }
            }
            // A surfaceFieldID of 0 means no saved record matched. Cloning also rekeys the record
            // to _surfaceItem; for example, cloning into item 40 sets surfaceItemId to 40.
            if (fieldData.surfaceFieldID == 0 || IsClone)
            {
                fieldData.surfaceFieldID = fieldRecId;
                fieldData.surfaceItemId = _surfaceItem.recId;
                fieldData.surfaceId = _surfaceItem.surfaceId;
            }

            // Members are bound at runtime, so a found control without ReloadControl or
            // Confidential throws a RuntimeBinderException.
            dynamic control;//get control based on type
            switch (controlledModule)
            {
                case "BodyMap": //pass area of body points
                    string selectedAreaPoints = fieldData.surfaceFieldValueChar;
                    // The value is escaped so that quotes stay inside the JavaScript string
                    // literal. Because the script is registered under one fixed key and type, a
                    // second BodyMap field on the same page does not add another script.
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(selectedAreaPoints) + "','1');", true);
                    break;
                case "Surface Notes":
                    control = FindControl(controlName);
                    if (control != null)
                    {
                        // Confidential is set before the reload so the reload already sees the new
                        // setting.
                        control.Confidential = isControlled;
                        control.ReloadControl(fieldData, alternateView);
                    }
                    break;
                default:
                    control = FindControl(controlName);
                    if (control != null) { control.ReloadControl(fieldData, alternateView); }
                    break;
            }
        }

    /// <summary>
    /// Same restore, but from DataRow data. isControlled and alternateView fall back to false when
    /// the text does not parse, whereas recId and the id columns use Parse and throw on empty or
    /// malformed text; empty saved value columns are skipped and keep their defaults.
    /// </summary>
    private void SetSurfaceControlState(oSurfaceItem _surfaceItem, EnumerableRowCollection<DataRow> fieldDataTableEnum, DataRow fieldRow, oSurfaceField relatedField = null)
    {
        string fieldName = fieldRow["surfaceFieldName"].ToString();
        string controlledValue = fieldRow["controlledValue"].ToString();
        bool isControlled = false;
        bool.TryParse(fieldRow["isControlled"].ToString(), out isControlled);
        bool alternateView = false;
        bool.TryParse(fieldRow["alternateView"].ToString(), out alternateView);
        // Unlike the two flags, an unparseable recId throws here, even when relatedField would
        // replace it.
        int fieldRecId = int.Parse(fieldRow["recId"].ToString());
        if (relatedField != null)
        {
            controlledValue = relatedField.controlledValue;
            fieldRecId = relatedField.recId;
        }
        string controlledModule = string.Empty, controlledControl = string.Empty, controlName = string.Empty;
        foreach (oModule module in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledValue, "", "pal_", false))
        { controlledModule = module.module; controlledControl = module.control; controlName = module.objectName + fieldName; } //should only return one set
        oSurfaceFieldData fieldData = new oSurfaceFieldData();
        // The query is lazy, so Count() and ToList() each run it, and each run parses every row's
        // surfaceFieldId.
        var fieldDataRow = fieldDataTableEnum.Where(r => Int32.Parse(r["surfaceFieldId"].ToString()) == fieldRecId);
        if (fieldDataRow.Count() > 0)
        {
            foreach (DataRow fRow in fieldDataRow.ToList())
            {
                // Each matching row overwrites the record, so only the last matching row's values
                // remain.
                fieldData.surfaceFieldID = Int32.Parse(fRow["surfaceFieldID"].ToString());
                fieldData.surfaceItemId = Int32.Parse(fRow["surfaceItemId"].ToString());
                fieldData.surfaceId = Int32.Parse(fRow["surfaceId"].ToString());
                if (!string.IsNullOrEmpty(fRow["surfaceFieldValueDate"].ToString())) fieldData.surfaceFieldValueDate = DateTime.Parse(fRow["surfaceFieldValueDate"].ToString());
                if (!string.IsNullOrEmpty(fRow["surfaceFieldValueDecimal"].ToString())) fieldData.surfaceFieldValueDecimal = decimal.Parse(fRow["surfaceFieldValueDecimal"].ToString());
                // The char value is copied without an empty check, so a DBNull cell becomes an
                // empty string.
                fieldData.surfaceFieldValueChar = fRow["surfaceFieldValueChar"].ToString();
                if (!string.IsNullOrEmpty(fRow["surfaceFieldValueNum"].ToString())) fieldData.surfaceFieldValueNum = Int32.Parse(fRow["surfaceFieldValueNum"].ToString());
                if (!string.IsNullOrEmpty(fRow["surfaceFieldValueBool"].ToString())) fieldData.surfaceFieldValueBool = Boolean.Parse(fRow["surfaceFieldValueBool"].ToString());
                if (!string.IsNullOrEmpty(fRow["surfaceFieldValueTime"].ToString())) fieldData.surfaceFieldValueTime = DateTime.Parse(fRow["surfaceFieldValueTime"].ToString());
                if (!string.IsNullOrEmpty(fRow["surfaceFieldLookupID"].ToString())) fieldData.surfaceFieldLookupID = Int32.Parse(fRow["surfaceFieldLookupID"].ToString());
            }
        }
        // Unlike the list overload, cloning does not skip loading here: the saved values are kept
        // and only the three keys move to the current item.
        if (fieldData.surfaceFieldID == 0 || IsClone)
        {
            fieldData.surfaceFieldID = fieldRecId;
            fieldData.surfaceItemId = _surfaceItem.recId;
            fieldData.surfaceId = _surfaceItem.surfaceId;
        }

        dynamic control;//get control based on type
        switch (controlledModule)
        {
            case "BodyMap": //pass area of body points
                string selectedAreaPoints = fieldData.surfaceFieldValueChar;
                // An empty or DBNull-derived char value passes an empty string to SetupBodyParts.
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(selectedAreaPoints) + "','1');", true);
                break;
            case "Surface Notes":
                control = FindControl(controlName);
                if (control != null)
                {
                    control.Confidential = isControlled;
                    control.ReloadControl(fieldData, alternateView);
                }
                break;
            default:
                control = FindControl(controlName);
                if (control != null) { control.ReloadControl(fieldData, alternateView); }
                break;
        }
    }
    #endregion
}
