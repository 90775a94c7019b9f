/*
 * Loads the saved value for one surface field and pushes it into the matching child control on
 * this form. The two overloads do the same job from different sources: one picks an
 * oSurfaceFieldData out of an ArrayList, the other builds one from DataRows. Each looks up the
 * field's controlled module through xData to get a list name and a control id, then stamps a fresh
 * association when no saved data matched or the form is a clone. It then dispatches on the list
 * name: BodyMap registers a startup script, Surface Notes sets confidentiality before reloading,
 * and any other list only reloads.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Collections;
using framework_business;
using System.Data;
using Telerik.Web.UI;
using System.Linq;

public partial class controls_surface_custom_ExaminationDocumentPack_form : ISurfaceBase
{

    #region Methods

    private void SetSurfaceControlState(oSurfaceItem _surfaceItem, ArrayList surfaceFieldData, oSurfaceField field, oSurfaceField relatedField = null)
    {
        // Get the field column name.
        string controlledColName = field.surfaceFieldName;
        string valueRecId = field.controlledValue;
        bool alternateView = field.alternateView;
        int fieldRecId = field.recId;
        bool isControlled = field.isControlled;
        string listname = string.Empty;
        string surfaceFieldName = string.Empty;

        // A related field replaces only the lookup value and the record id; the column name,
        // alternateView and isControlled still come from the field itself.
        if (relatedField != null)
        {
            valueRecId = relatedField.controlledValue;
            fieldRecId = relatedField.recId;
        }

        // If several modules match, the last one wins; if none match, listname and
        // surfaceFieldName stay empty and the default branch runs with an empty control id.
        foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", valueRecId, "", "pal_", false))
        {
            listname = module.module;
            surfaceFieldName = module.objectName + controlledColName;
        }

        oSurfaceFieldData fieldData = new oSurfaceFieldData();
        // When cloning, saved data is ignored, so the clone starts from an empty value that is
        // then tied to the new item.
        if (surfaceFieldData != null && surfaceFieldData.Count > 0 && !IsClone)
        {
            // With several matches for the same field id, the last one in the list is kept.
            foreach (oSurfaceFieldData _fieldData in new ArrayList(surfaceFieldData.Cast<oSurfaceFieldData>().Where(any => any.surfaceFieldID == fieldRecId).ToList()))
            {
                if (fieldRecId == _fieldData.surfaceFieldID)
                    fieldData = _fieldData;
            }
        }

        // save the field data association info.
        if (fieldData.surfaceFieldID == 0 || IsClone)
        {
            // A surfaceFieldID of 0 means no saved data was found, so the object is tied to this
            // field, item and surface before the control gets it.
            fieldData.surfaceFieldID = fieldRecId;
            fieldData.surfaceItemId = _surfaceItem.recId;
            fieldData.surfaceId = _surfaceItem.surfaceId;
        }

        switch (listname)
        {
            case "BodyMap":
                // The stored text is passed through JavaScriptStringEncode so quotes in it cannot
                // break the single-quoted script literal; the fixed key means one registration per
                // page type and key.
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(fieldData.surfaceFieldValueChar) + "','1');", true);
                break;
            case "Surface Notes":
                // The control id is the module's objectName plus the column name; dynamic binding
                // resolves Confidential and ReloadControl at runtime, so a control without them
                // throws rather than failing to compile.
                dynamic confidential = (dynamic)this.FindControl(surfaceFieldName);
                if (confidential != null)
                {
                    // Confidentiality comes from the field row's isControlled flag, not from the
                    // saved value.
                    confidential.Confidential = isControlled;
                    confidential.ReloadControl(fieldData, alternateView);
                }
                break;
            default:
                dynamic ddl = (dynamic)this.FindControl(surfaceFieldName);
                if (ddl != null)
                    ddl.ReloadControl(fieldData, alternateView);
                break;
        }
    }

    private void SetSurfaceControlState(oSurfaceItem _surfaceItem, EnumerableRowCollection<DataRow> fieldDataTableEnum, DataRow fieldRow, oSurfaceField relatedField = null)
    {
        // Get the field column name.
        string controlledColName = fieldRow["surfaceFieldName"].ToString();
        string valueRecId = fieldRow["controlledValue"].ToString();
        bool isControlled = false;
        // TryParse leaves the flag false when the column text is not a valid boolean.
        bool.TryParse(fieldRow["isControlled"].ToString(), out isControlled);
        bool alternateView = false;
        bool.TryParse(fieldRow["alternateView"].ToString(), out alternateView);
        // Unlike the flags, recId is parsed strictly and throws on text that is not an integer.
        int fieldRecId = int.Parse(fieldRow["recId"].ToString());
        string listname = string.Empty;
        string surfaceFieldName = string.Empty;

        if (relatedField != null)
        {
            valueRecId = relatedField.controlledValue;
            fieldRecId = relatedField.recId;
        }

        foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", valueRecId, "", "pal_", false))
        {
            listname = module.module;
            surfaceFieldName = module.objectName + controlledColName;
        }

        oSurfaceFieldData fieldData = new oSurfaceFieldData();
        // Unlike the list overload, saved rows are loaded even when cloning. For example, a clone
        // with a saved row for field 7 keeps that row's values, and the block below then replaces
        // its ids with the new item's.
        EnumerableRowCollection<DataRow> surfaceDataRows = fieldDataTableEnum.Where(_dataRow => _dataRow.Field<int>("surfaceFieldID") == fieldRecId);
        if (surfaceDataRows.Count() > 0)
        {
            foreach (DataRow _dataRow in surfaceDataRows.ToList())
            {
                // Null value columns are skipped and keep their defaults; the id columns are parsed
                // strictly. With several matches, the last row wins.
                fieldData.surfaceFieldID = int.Parse(_dataRow["surfaceFieldID"].ToString());
                fieldData.surfaceItemId = int.Parse(_dataRow["surfaceItemId"].ToString());
                fieldData.surfaceId = int.Parse(_dataRow["surfaceId"].ToString());
                if (!_dataRow.IsNull("surfaceFieldValueDate"))
                    fieldData.surfaceFieldValueDate = DateTime.Parse(_dataRow["surfaceFieldValueDate"].ToString());
                if (!_dataRow.IsNull("surfaceFieldValueDecimal"))
                    fieldData.surfaceFieldValueDecimal = decimal.Parse(_dataRow["surfaceFieldValueDecimal"].ToString());
                // A null char column converts to an empty string, not null.
                fieldData.surfaceFieldValueChar = _dataRow["surfaceFieldValueChar"].ToString();
                if (!_dataRow.IsNull("surfaceFieldValueNum"))
                    fieldData.surfaceFieldValueNum = int.Parse(_dataRow["surfaceFieldValueNum"].ToString());
                if (!_dataRow.IsNull("surfaceFieldValueBool"))
                    fieldData.surfaceFieldValueBool = bool.Parse(_dataRow["surfaceFieldValueBool"].ToString());
                if (!_dataRow.IsNull("surfaceFieldValueTime"))
                    fieldData.surfaceFieldValueTime = DateTime.Parse(_dataRow["surfaceFieldValueTime"].ToString());
                if (!_dataRow.IsNull("surfaceFieldLookupID"))
                    fieldData.surfaceFieldLookupID = int.Parse(_dataRow["surfaceFieldLookupID"].ToString());
            }
        }

        // save the field data association info.
        if (fieldData.surfaceFieldID == 0 || IsClone)
        {
            fieldData.surfaceFieldID = fieldRecId;
            fieldData.surfaceItemId = _surfaceItem.recId;
            fieldData.surfaceId = _surfaceItem.surfaceId;
        }

        switch (listname)
        {
            case "BodyMap":
                // This is the same BodyMap handling as the list overload, reading the char value
                // built from the rows.
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(fieldData.surfaceFieldValueChar) + "','1');", true);
                break;
            case "Surface Notes":
                // The control is found by the same objectName plus column name rule, with
                // isControlled parsed from the row.
                dynamic confidential = (dynamic)this.FindControl(surfaceFieldName);
                if (confidential != null)
                {
                    confidential.Confidential = isControlled;
                    confidential.ReloadControl(fieldData, alternateView);
                }
                break;
            default:
                dynamic ddl = (dynamic)this.FindControl(surfaceFieldName);
                if (ddl != null)
                    ddl.ReloadControl(fieldData, alternateView);
                break;
        }
    }

    #endregion

}
