/*
 * Loads one surface field's stored value into the page control that shows it, with one overload
 * for typed field data and one for data rows. Each takes the field's controlling module id, or the
 * related field's id and record id when one is passed. It looks up that module to get the module
 * name and the control name. It then picks the stored value row for the field record id, or keys a
 * new one to the item and surface. Last, it switches on the module name to run a body-map startup
 * script or call ReloadControl on the found control.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.Web.UI;

public partial class controls_surface_custom_SubjectManagement_form : framework_business.ISurfaceBase
{
    #region override methods

    /// <summary>
    /// Fills a control from typed oSurfaceFieldData rows; a non-null relatedField replaces the
    /// field's controlledValue and recId, so a field can show another field's stored value under
    /// its own control name.
    /// </summary>
    void SetSurfaceControlState(oSurfaceItem _surfaceItem, ArrayList surfaceFieldData, oSurfaceField field, oSurfaceField relatedField = null)
    {
        //set basic attributes
        var surfaceFieldName = field.surfaceFieldName;
        var controlledValue = field.controlledValue;
        var alternateView = field.alternateView;
        var fieldRecId = field.recId;

        var isControlled = field.isControlled;

        if (relatedField != null)
        {
            controlledValue = relatedField.controlledValue;
            fieldRecId = relatedField.recId;
        }

        string module = string.Empty;
        string control = string.Empty; // refactored to controlName and field objectName concatenated
        string controlName = string.Empty;

        //get the controlled Module 
        foreach (oModule _module in framework_business.xData.GetTypedByCriteriaSpecific("recId",
        typeof(oModule), "recId", controlledValue, "", "pal_", false))
        {
            module = _module.module;
            control = _module.control;
            // For example, objectName "txt" and field name "Weight" give the control ID
            // "txtWeight".
            controlName = _module.objectName + surfaceFieldName;
        }

        //get correct Surface Item Field
        var _surfaceItemFieldData = new oSurfaceFieldData();

        if (surfaceFieldData != null && surfaceFieldData.Count > 0 && !this.IsClone)
        {    //existing data, populate all
            // Picks the row whose surfaceFieldID equals the record id; if several match, the last
            // one is used.
            foreach (oSurfaceFieldData _sifd in new ArrayList(surfaceFieldData.Cast<oSurfaceFieldData>()
                .Where((x) => x.surfaceFieldID == fieldRecId)
                .ToList()))
            {
                if (fieldRecId == _sifd.surfaceFieldID)
                    _surfaceItemFieldData = _sifd;
            }
        }
        // A field with no stored row, or any field while cloning, is keyed to this item and
        // surface so a save writes a new row. On clone, the copied values are dropped by the
        // IsClone check above, and only the keys are set here.
        if (_surfaceItemFieldData.surfaceFieldID == 0 || this.IsClone)
        {
            _surfaceItemFieldData.surfaceFieldID = fieldRecId;
            _surfaceItemFieldData.surfaceItemId = _surfaceItem.recId;
            _surfaceItemFieldData.surfaceId = _surfaceItem.surfaceId;
        }

        #region Custom Implementaions
        // Module names are compared exactly, so a module with any other name takes the default
        // branch.
        switch (module)
        {
            case "BodyMap":
                var surfaceData = _surfaceItemFieldData.surfaceFieldValueChar;
                // JavaScriptStringEncode escapes quotes and backslashes so the stored text stays
                // inside the single-quoted argument; the fixed key means ScriptManager emits this
                // script once per page type.
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(surfaceData) + "','1');", true);
                return;
            case "Surface Notes":
                // Through dynamic, Confidential and ReloadControl are bound at run time, so a
                // found control without them throws instead of failing to compile.
                dynamic surfaceNotesControl = this.FindControl(controlName);
                if (surfaceNotesControl != null)
                {
                    surfaceNotesControl.Confidential = isControlled;
                    surfaceNotesControl.ReloadControl(_surfaceItemFieldData, alternateView);
                    return;
                }
                // A missing notes control falls through here and nothing is loaded.
                break;
            default:
                //load controlled value to correct control
                dynamic controlOther = this.FindControl(controlName);
                if (controlOther != null)
                {
                    controlOther.ReloadControl(_surfaceItemFieldData, alternateView);
                }
                break;
        }
        #endregion
    }

    /// <summary>
    /// controlled values are set on page based on business rules 
    /// </summary>
    /// <param name="fieldRow"></param>
    void SetSurfaceControlState(oSurfaceItem _surfaceItem, EnumerableRowCollection<DataRow> fieldDataTableEnum, DataRow fieldRow, oSurfaceField relatedField = null)
    {
        //set basic attributes
        var surfaceFieldName = fieldRow["surfaceFieldName"].ToString();
        // Here isControlled and alternateView default to false when their text isn't a valid
        // boolean, but recId must parse or int.Parse throws.
        var controlledValue = fieldRow["controlledValue"].ToString();
        var isControlled = false;
        bool.TryParse(fieldRow["isControlled"].ToString(), out isControlled);
        var alternateView = false;
        bool.TryParse(fieldRow["alternateView"].ToString(), out alternateView);
        var fieldRecId = int.Parse(fieldRow["recId"].ToString());

        if (relatedField != null)
        {
            controlledValue = relatedField.controlledValue;
            fieldRecId = relatedField.recId;
        }

        string module = string.Empty;
        string control = string.Empty; // refactored to controlName and field objectName concatenated
        string controlName = string.Empty;

        //get the controlled Module 
        foreach (oModule _module in framework_business.xData.GetTypedByCriteriaSpecific("recId",
        typeof(oModule), "recId", controlledValue, "", "pal_", false))
        {
            module = _module.module;
            control = _module.control;
            controlName = _module.objectName + surfaceFieldName;
        }

        //get correct Surface Item Field
        var _surfaceItemFieldData = new oSurfaceFieldData();
        // Matches by string form, so a record id of 12 matches a cell whose text is "12".
        var enumerableFields = fieldDataTableEnum.Where((x) => x["surfaceFieldID"].ToString() == fieldRecId.ToString());
        // Count() and ToList() each run the Where filter over the rows again.
        if (enumerableFields.Count() > 0)
        {    //existing data, populate all
            // Unlike the typed overload, rows are copied even while cloning; if several rows
            // match, the last one's values stay. Every column must parse, since a DBNull cell
            // becomes an empty string and makes its Parse throw.
            foreach (DataRow _drsurfaceItemFieldData in enumerableFields.ToList())
            {
                _surfaceItemFieldData.surfaceFieldID = int.Parse(_drsurfaceItemFieldData["surfaceFieldID"].ToString());
                _surfaceItemFieldData.surfaceItemId = int.Parse(_drsurfaceItemFieldData["surfaceItemId"].ToString());
                _surfaceItemFieldData.surfaceId = int.Parse(_drsurfaceItemFieldData["surfaceId"].ToString());
                _surfaceItemFieldData.surfaceFieldValueDate = DateTime.Parse(_drsurfaceItemFieldData["surfaceFieldValueDate"].ToString());
                _surfaceItemFieldData.surfaceFieldValueDecimal = decimal.Parse(_drsurfaceItemFieldData["surfaceFieldValueDecimal"].ToString());
                _surfaceItemFieldData.surfaceFieldValueChar = _drsurfaceItemFieldData["surfaceFieldValueChar"].ToString();
                _surfaceItemFieldData.surfaceFieldValueNum = int.Parse(_drsurfaceItemFieldData["surfaceFieldValueNum"].ToString());
                _surfaceItemFieldData.surfaceFieldValueBool = bool.Parse(_drsurfaceItemFieldData["surfaceFieldValueBool"].ToString());
                _surfaceItemFieldData.surfaceFieldValueTime = DateTime.Parse(_drsurfaceItemFieldData["surfaceFieldValueTime"].ToString());
                _surfaceItemFieldData.surfaceFieldLookupID = int.Parse(_drsurfaceItemFieldData["surfaceFieldLookupID"].ToString());
            }
        }
        // A copied row keeps its parsed surfaceFieldID, so this only rekeys when cloning or when
        // no row matched.
        if (_surfaceItemFieldData.surfaceFieldID == 0 || this.IsClone)
        {
            _surfaceItemFieldData.surfaceFieldID = fieldRecId;
            _surfaceItemFieldData.surfaceItemId = _surfaceItem.recId;
            _surfaceItemFieldData.surfaceId = _surfaceItem.surfaceId;
        }

        #region Custom Implementaions
        switch (module)
        {
            case "BodyMap":
                var surfaceData = _surfaceItemFieldData.surfaceFieldValueChar;
                // Same body-map path as the typed overload, fed from the surfaceFieldValueChar
                // cell.
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(surfaceData) + "','1');", true);
                return;
            case "Surface Notes":
                dynamic surfaceNotesControl = this.FindControl(controlName);
                if (surfaceNotesControl != null)
                {
                    surfaceNotesControl.Confidential = isControlled;
                    surfaceNotesControl.ReloadControl(_surfaceItemFieldData, alternateView);
                    return;
                }
                break;
            default:
                //load controlled value to correct control
                dynamic controlOther = this.FindControl(controlName);
                if (controlOther != null)
                {
                    // ReloadControl gets the filled or newly keyed data, so a field with no stored
                    // row still gets the keys it needs to save a new row.
                    controlOther.ReloadControl(_surfaceItemFieldData, alternateView);
                }
                break;
        }
        #endregion
    }
    #endregion override methods
}
