/*
 * Two overloads build a surface field's data record and push it into the page control that shows
 * that field. Each one looks up the field's module by its controlledValue to get a module name and
 * control ID. It then fills an oSurfaceFieldData, either from a typed list or from DataTable rows.
 * Last, it acts on the module: "BodyMap" registers a client startup script, "Surface Notes" sets
 * Confidential before reloading its control, and any other module just reloads its control. Both
 * overloads read the shared IsClone flag, the xData lookup and the page's control tree.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using framework_business;

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : ISurfaceBase {

    /// <summary>
    /// Takes its field settings from a typed oSurfaceField and its stored values from an ArrayList
    /// whose items must all be oSurfaceFieldData, since Cast throws on any other item type.
    /// </summary>
    private void SetSurfaceControlState(oSurfaceItem _surfaceItem, ArrayList surfaceFieldData, oSurfaceField field, oSurfaceField relatedField = null) {
        string surfaceFieldName = field.surfaceFieldName;
        string controlledValue = field.controlledValue;
        bool alternateView = field.alternateView;

        int fieldRecId = field.recId;
        bool isControlled = field.isControlled;

        // A related field replaces only the lookup value and the record ID used for matching. The
        // name, alternateView and isControlled still come from field. For example, with field
        // recId 10 and relatedField recId 20, rows named after field are matched on surfaceFieldID
        // 20.
        if (relatedField != null) {
            controlledValue = relatedField.controlledValue;
            fieldRecId = relatedField.recId;
        }

        string moduleName = string.Empty;
        string objectName = string.Empty;

        // If the lookup returns several modules, the last one wins. If it returns none, moduleName
        // and objectName stay empty, so the switch falls to default and FindControl is given an
        // empty name.
        foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledValue, "", "pal_", false)) {
            moduleName = module.module;
            objectName = module.objectName + surfaceFieldName;
        }
        oSurfaceFieldData fieldData = new oSurfaceFieldData();
        // When IsClone is set, the stored rows are not read at all, so the control gets a record
        // holding only the IDs set below.
        if (surfaceFieldData != null && surfaceFieldData.Count > 0 && !IsClone) {
            // Rows are filtered on this field's name and then matched by surfaceFieldID. When
            // several rows match, the last one is kept.
            foreach (oSurfaceFieldData _surfaceFieldData in new ArrayList(surfaceFieldData.Cast<oSurfaceFieldData>().Where(p => p.surfaceFieldName == surfaceFieldName).ToList())) {
                if (fieldRecId == _surfaceFieldData.surfaceFieldID) {
                    fieldData = _surfaceFieldData;
                }
            }
        }
        // A surfaceFieldID of 0 means no row matched. The record is then stamped with the field's
        // ID and the item's IDs, and every value member keeps its default.
        if (fieldData.surfaceFieldID == 0 || IsClone) {
            fieldData.surfaceFieldID = fieldRecId;
            fieldData.surfaceItemId = _surfaceItem.recId;
            fieldData.surfaceId = _surfaceItem.surfaceId;
        }

        switch (moduleName) {
            case "BodyMap":
                string charValue = fieldData.surfaceFieldValueChar;
                // The value is JavaScript-string-encoded so quotes or line breaks in it cannot end
                // the script literal. Every BodyMap field in a request uses the same type and key.
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(charValue) + "','1');", true);
                break;
            case "Surface Notes":
                // The control is used through dynamic, so it must expose Confidential and
                // ReloadControl(oSurfaceFieldData, bool). Otherwise a runtime binder exception is
                // thrown.
                if (FindControl(objectName) != null) {
                    dynamic oControl = FindControl(objectName);
                    // Here isControlled marks the notes control as confidential.
                    oControl.Confidential = isControlled;
                    oControl.ReloadControl(fieldData, alternateView);
                    break;
                }
                break;
            default:
                if (FindControl(objectName) != null) {
                    dynamic oControl = FindControl(objectName);
                    oControl.ReloadControl(fieldData, alternateView);
                    break;
                }
                break;
        }
    }
    /// <summary>
    /// Works like the list overload but reads untyped DataRows. int.Parse on the recId column
    /// throws if that value is DBNull or not an integer.
    /// </summary>
    private void
        SetSurfaceControlState(oSurfaceItem _surfaceItem, EnumerableRowCollection<DataRow> fieldDataTableEnum, DataRow fieldRow, oSurfaceField relatedField = null) {
        string surfaceFieldName = fieldRow["surfaceFieldName"].ToString();
        string controlledValue = fieldRow["controlledValue"].ToString();
        bool isControlled = false;
        // A failed parse leaves the flag false. For example, "1" gives false, because
        // bool.TryParse accepts only "True" or "False" in any case.
        bool.TryParse(fieldRow["isControlled"].ToString(), out isControlled);
        bool alternateView = false;
        bool.TryParse(fieldRow["alternateView"].ToString(), out alternateView);
        int fieldRecId = int.Parse(fieldRow["recId"].ToString());

        if (relatedField != null) {
            controlledValue = relatedField.controlledValue;
            fieldRecId = relatedField.recId;
        }

        string moduleName = string.Empty;
        string objectName = string.Empty;

        foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledValue, "", "pal_", false)) {
            moduleName = module.module;
            objectName = module.objectName + surfaceFieldName;
        }
        oSurfaceFieldData fieldData = new oSurfaceFieldData();
        // Field<string> returns null for DBNull, so rows with no name match only when
        // surfaceFieldName is also null.
        EnumerableRowCollection<DataRow> surfaceFieldDataRows =
            fieldDataTableEnum.Where(p => p.Field<string>("surfaceFieldName") == surfaceFieldName);
        // Rows are matched by surfaceFieldID; when several rows match, the last one is kept.
        // A DBNull or empty value in a date, number or bool column leaves that value unset.
        if (surfaceFieldDataRows.Count() > 0) {
            foreach (DataRow _fieldDataRow in surfaceFieldDataRows.ToList()) {
                // Each filtered row's surfaceFieldID is parsed with int.Parse before the
                // comparison, so a DBNull in any row with this name throws, even in rows for other
                // IDs.
                if (int.Parse(_fieldDataRow["surfaceFieldID"].ToString()) != fieldRecId) continue;
                fieldData.surfaceFieldID = int.Parse(_fieldDataRow["surfaceFieldID"].ToString());
                fieldData.surfaceItemId = int.Parse(_fieldDataRow["surfaceItemId"].ToString());
                fieldData.surfaceId = int.Parse(_fieldDataRow["surfaceId"].ToString());
                if (DateTime.TryParse(_fieldDataRow["surfaceFieldValueDate"].ToString(), out DateTime parsedDate))
                    fieldData.surfaceFieldValueDate = parsedDate;
                if (decimal.TryParse(_fieldDataRow["surfaceFieldValueDecimal"].ToString(), out decimal parsedDecimal))
                    fieldData.surfaceFieldValueDecimal = parsedDecimal;
                // ToString turns a DBNull here into an empty string, not null, so the BodyMap
                // script then gets ''.
                fieldData.surfaceFieldValueChar = _fieldDataRow["surfaceFieldValueChar"].ToString();
                if (int.TryParse(_fieldDataRow["surfaceFieldValueNum"].ToString(), out int parsedNum))
                    fieldData.surfaceFieldValueNum = parsedNum;
                if (bool.TryParse(_fieldDataRow["surfaceFieldValueBool"].ToString(), out bool parsedBool))
                    fieldData.surfaceFieldValueBool = parsedBool;
                if (DateTime.TryParse(_fieldDataRow["surfaceFieldValueTime"].ToString(), out DateTime parsedTime))
                    fieldData.surfaceFieldValueTime = parsedTime;
                if (int.TryParse(_fieldDataRow["surfaceFieldLookupID"].ToString(), out int parsedLookupId))
                    fieldData.surfaceFieldLookupID = parsedLookupId;
            }
        }
        // Unlike the list overload, IsClone does not stop stored values from being copied above. A
        // clone keeps the matched row's values and only has its three IDs replaced.
        if (fieldData.surfaceFieldID == 0 || IsClone) {
            fieldData.surfaceFieldID = fieldRecId;
            fieldData.surfaceItemId = _surfaceItem.recId;
            fieldData.surfaceId = _surfaceItem.surfaceId;
        }
        switch (moduleName) {
            case "BodyMap":
                string charValue = fieldData.surfaceFieldValueChar;
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "SetupBodyParts",
                    "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(charValue) + "','1');", true);
                break;
            case "Surface Notes":
                if (FindControl(objectName) != null) {
                    dynamic oControl = FindControl(objectName);
                    oControl.Confidential = isControlled;
                    oControl.ReloadControl(fieldData, alternateView);
                    break;
                }
                break;
            default:
                // With no matching module, objectName is empty, so FindControl finds nothing here
                // and no control is reloaded.
                if (FindControl(objectName) != null) {
                    dynamic oControl = FindControl(objectName);
                    oControl.ReloadControl(fieldData, alternateView);
                    break;
                }
                break;
        }
    }
}
