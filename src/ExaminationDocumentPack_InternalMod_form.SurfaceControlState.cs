/*
 * Two overloads restore one surface field's control from stored values. One takes the field
 * definition and values as typed objects in an ArrayList, and the other takes them as DataRows.
 * Each finds the field's module record through xData using controlledValue, then picks the stored
 * value whose surfaceFieldID matches. If none matches, or the page is a clone, it sets the keys
 * for a new record. It then branches on the module name: BodyMap registers a startup script,
 * Surface Notes sets Confidential and reloads, and any other module just reloads the control found
 * under objectName plus the field name.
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
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data.OleDb;
using Telerik.Web.UI;
using System.Security.Cryptography;
using System.Web.Security;
using framework_library;
using Microsoft.CSharp.RuntimeBinder;


public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : ISurfaceBase
{
    /// <summary>
    /// surfaceFieldData holds oSurfaceFieldData entries for the whole item, and only those matching
    /// the field's recId are used.
    /// </summary>
    private void SetSurfaceControlState(oSurfaceItem _surfaceItem, ArrayList surfaceFieldData, oSurfaceField field, oSurfaceField relatedField = null)
    {
        int fieldRecId;
        string fieldCtlName = field.surfaceFieldName;
        string controlledValue = field.controlledValue;
        bool alternatingView = field.alternateView;
        fieldRecId = field.recId;
        bool isControlled = field.isControlled;

        // A related field replaces only controlledValue and recId, so module lookup and value
        // matching follow it, while the control name, alternateView and isControlled still come
        // from field.
        if (relatedField != null)
        {
            controlledValue = relatedField.controlledValue;
            fieldRecId = relatedField.recId;
        }

        string module = string.Empty;
        string control = string.Empty;
        string name = string.Empty;

        // this gets the control name and module as they are referenced in the module table
        foreach (oModule mod in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledValue, "", "pal_", false))
        {
            // If several modules come back, the last one wins; if none do, module and name stay
            // empty and the default branch runs with an empty name.
            module = mod.module;
            control = mod.control;
            name = mod.objectName + fieldCtlName;
        }

        oSurfaceFieldData _data = new oSurfaceFieldData();

        // On a clone the stored values are ignored, so _data stays a fresh record with default
        // values.
        if (surfaceFieldData != null && surfaceFieldData.Count > 0 && !IsClone)
        {
            var surfaceFields = surfaceFieldData.Cast<oSurfaceFieldData>().Where(x => x.surfaceFieldID == fieldRecId);

            // The if repeats the Where filter; with several matches the last one becomes _data.
            foreach (oSurfaceFieldData thisData in new ArrayList(surfaceFields.ToList()))
                if (fieldRecId == thisData.surfaceFieldID)
                    _data = thisData;
        }


        // A surfaceFieldID of 0 means no stored entry matched, so keys come from the field (or
        // related field) and the surface item, giving the control a record it can save as new.
        if (_data.surfaceFieldID == 0 || IsClone)
        {
            _data.surfaceFieldID = fieldRecId;
            _data.surfaceItemId = _surfaceItem.recId;
            _data.surfaceId = _surfaceItem.surfaceId;
        }

        switch (module)
        {
            case "BodyMap":

                // The char value is JavaScript-encoded because it is placed inside a single-quoted
                // argument; the fixed key means ScriptManager registers this script once per
                // request even if several BodyMap fields exist.
                string background = HttpUtility.JavaScriptStringEncode(_data.surfaceFieldValueChar);
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + background + "','1');", true);

                break;
            case "Surface Notes":
                // Confidential and ReloadControl are bound at run time, so a control without them
                // throws a RuntimeBinderException.
                dynamic fileSurface = FindControl(name);
                if (fileSurface != null)
                {
                    fileSurface.Confidential = isControlled;
                    fileSurface.ReloadControl(_data, alternatingView);
                }
                break;

            default:

                dynamic file = FindControl(name);
                if (file != null)
                {
                    file.ReloadControl(_data, alternatingView);
                }

                break;
        }
    }

    /// <summary>
    /// Reads the same settings from a DataRow; recId must parse as an int or int.Parse throws,
    /// while isControlled and alternateView stay false when they don't parse as bools.
    /// </summary>
    private void SetSurfaceControlState(oSurfaceItem _surfaceItem, EnumerableRowCollection<DataRow> fieldDataTableEnum, DataRow fieldRow, oSurfaceField relatedField = null)
    {
        int fieldRecId;
        string fieldCtlName = fieldRow["surfaceFieldName"].ToString();
        string controlledValue = fieldRow["controlledValue"].ToString();
        bool alternatingView = false;
        bool isControlled = false;
        bool.TryParse(fieldRow["isControlled"].ToString(), out isControlled);
        bool.TryParse(fieldRow["alternateView"].ToString(), out alternatingView);
        fieldRecId = int.Parse(fieldRow["recId"].ToString());

        if (relatedField != null)
        {
            controlledValue = relatedField.controlledValue;
            fieldRecId = relatedField.recId;
        }

        string module = string.Empty;
        string control = string.Empty;
        string name = string.Empty;

        // this gets the control name and module as they are referenced in the module table
        foreach (oModule mod in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledValue, "", "pal_", false))
        {
            module = mod.module;
            control = mod.control;
            name = mod.objectName + fieldCtlName;

        }

        oSurfaceFieldData _data = new oSurfaceFieldData();

        // Field<int> requires surfaceFieldID to be a non-null int column; a DBNull value throws
        // here.
        var surfaceFields = fieldDataTableEnum.Where(x => x.Field<int>("surfaceFieldID") == fieldRecId);
        if (surfaceFields.Count() > 0)
        {
            foreach (DataRow thisRw in surfaceFields.ToList())
            {
                // Key columns are parsed strictly; typed value columns that are DBNull or empty are
                // skipped. The last matching row overwrites the earlier ones.
                _data.surfaceFieldID = int.Parse(thisRw["surfaceFieldID"].ToString());
                _data.surfaceItemId = int.Parse(thisRw["surfaceItemId"].ToString());
                _data.surfaceId = int.Parse(thisRw["surfaceId"].ToString());
                DateTime valueDate; if (DateTime.TryParse(thisRw["surfaceFieldValueDate"].ToString(), out valueDate)) _data.surfaceFieldValueDate = valueDate;
                decimal valueDecimal; if (decimal.TryParse(thisRw["surfaceFieldValueDecimal"].ToString(), out valueDecimal)) _data.surfaceFieldValueDecimal = valueDecimal;
                _data.surfaceFieldValueChar = thisRw["surfaceFieldValueChar"].ToString();
                int valueNum; if (int.TryParse(thisRw["surfaceFieldValueNum"].ToString(), out valueNum)) _data.surfaceFieldValueNum = valueNum;
                bool valueBool; if (bool.TryParse(thisRw["surfaceFieldValueBool"].ToString(), out valueBool)) _data.surfaceFieldValueBool = valueBool;
                DateTime valueTime; if (DateTime.TryParse(thisRw["surfaceFieldValueTime"].ToString(), out valueTime)) _data.surfaceFieldValueTime = valueTime;
                int lookupId; if (int.TryParse(thisRw["surfaceFieldLookupID"].ToString(), out lookupId)) _data.surfaceFieldLookupID = lookupId;
            }
        }

        // Unlike the first overload, a clone still keeps the matched row's values here; only the
        // three keys are reset to the current item, so the clone shows the source values under its
        // own ids.
        if (_data.surfaceFieldID == 0 || IsClone)
        {
            _data.surfaceFieldID = fieldRecId;
            _data.surfaceItemId = _surfaceItem.recId;
            _data.surfaceId = _surfaceItem.surfaceId;
        }

        switch (module)
        {
            case "BodyMap":

                string background = HttpUtility.JavaScriptStringEncode(_data.surfaceFieldValueChar);
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + background + "','1');", true);

                break;
            case "Surface Notes":

                // Same handling as the typed overload: the isControlled flag becomes the notes
                // control's Confidential setting before it reloads.
                dynamic fileSurface = FindControl(name);
                if (fileSurface != null)
                {
                    fileSurface.Confidential = isControlled;
                    fileSurface.ReloadControl(_data, alternatingView);
                }
                break;
            default:

                // Any other module, including an empty one from a failed lookup, only gets
                // ReloadControl when FindControl returns a control.
                dynamic file = FindControl(name);
                if (file != null)
                {
                    file.ReloadControl(_data, alternatingView);
                }
                break;

        }
    }
}
