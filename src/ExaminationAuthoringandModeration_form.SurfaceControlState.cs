/*
 * Loads one stored surface field value into the control that renders it, taking the values either
 * as typed oSurfaceFieldData objects or as DataRow results; both overloads follow the same steps.
 * Each finds the module from the field's controlledValue and builds the control ID from the
 * module's objectName plus the field name. It then picks the stored value whose surfaceFieldID
 * matches, and fills in the IDs when nothing matched or the form is a clone. A BodyMap module gets
 * a startup script, a Surface Notes control also gets its Confidential flag, and any other control
 * found is reloaded late-bound through dynamic.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : ISurfaceBase
{
	/// <summary>
	/// When relatedField is given, its controlledValue and recId replace the field's for the module
	/// lookup and value matching, but the field name, isControlled and alternateView still come
	/// from field.
	/// </summary>
	private void SetSurfaceControlState(oSurfaceItem _surfaceItem, ArrayList surfaceFieldData, oSurfaceField field, oSurfaceField relatedField = null)
	{
		int fieldRecId = field.recId;
		string fieldName = field.surfaceFieldName;
		bool isControlled = field.isControlled;
		string controlledValue = field.controlledValue;
		bool alternateView = field.alternateView;
		if (relatedField != null)
		{
			controlledValue = relatedField.controlledValue;
			fieldRecId = relatedField.recId;
		}
		string moduleName = string.Empty;
		string controlId = string.Empty;
		// If several modules match, the last one sets both moduleName and controlId; if none
		// match, both stay empty and the BodyMap and Surface Notes branches are skipped.
		foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledValue, "", "pal_", false))
		{
			moduleName = module.module;
			controlId = module.objectName + fieldName;
		}

		oSurfaceFieldData fieldData = new oSurfaceFieldData();
		// For a clone the stored values are ignored, so the control is reloaded with a fresh value
		// object carrying only the IDs set below.
		if (surfaceFieldData != null && surfaceFieldData.Count > 0 && !this.IsClone)
		{
			// The Where filter already keeps only matching IDs, so the loop just leaves the last
			// match; Cast throws if any list item is not an oSurfaceFieldData.
			foreach (oSurfaceFieldData match in new ArrayList(surfaceFieldData.Cast<oSurfaceFieldData>().Where(item => item.surfaceFieldID == fieldRecId).ToList()))
			{
				if (fieldRecId == match.surfaceFieldID)
				{
					fieldData = match;
				}
			}
		}

		// A surfaceFieldID of 0 means nothing matched, so the empty value object is tied to this
		// field, item and surface.
		if (fieldData.surfaceFieldID == 0 || this.IsClone)
		{
			fieldData.surfaceFieldID = fieldRecId;
			fieldData.surfaceItemId = _surfaceItem.recId;
			fieldData.surfaceId = _surfaceItem.surfaceId;
		}

		if (moduleName == "BodyMap")
		{
			// The value is JavaScript-encoded because it sits inside a single-quoted script
			// argument; with a fixed key, the page registers only one such script per type.
			ScriptManager.RegisterStartupScript(base.Page, base.Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(fieldData.surfaceFieldValueChar) + "','1');", true);
			return;
		}

		if (moduleName == "Surface Notes")
		{
			// dynamic binds members at runtime, so a control without Confidential or ReloadControl
			// throws RuntimeBinderException here.
			dynamic notesControl = this.FindControl(controlId);
			if (notesControl != null)
			{
				notesControl.Confidential = isControlled;
				notesControl.ReloadControl(fieldData, alternateView);
			}

			return;
		}

		dynamic control = this.FindControl(controlId);
		if (control != null)
		{
			control.ReloadControl(fieldData, alternateView);
		}
	}

	/// <summary>
	/// Reads the same settings from columns; a missing or non-boolean isControlled or alternateView
	/// becomes false, while a non-integer recId throws.
	/// </summary>
	private void SetSurfaceControlState(oSurfaceItem _surfaceItem, EnumerableRowCollection<DataRow> fieldDataTableEnum, DataRow fieldRow, oSurfaceField relatedField = null)
	{
		string fieldName = fieldRow["surfaceFieldName"].ToString();
		bool isControlled = false;
		bool.TryParse(fieldRow["isControlled"].ToString(), out isControlled);
		string controlledValue = fieldRow["controlledValue"].ToString();
		bool alternateView = false;
		bool.TryParse(fieldRow["alternateView"].ToString(), out alternateView);
		int fieldRecId = int.Parse(fieldRow["recId"].ToString());
		if (relatedField != null)
		{
			controlledValue = relatedField.controlledValue;
			fieldRecId = relatedField.recId;
		}

		string moduleName = string.Empty;
		string controlId = string.Empty;
		foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledValue, "", "pal_", false))
		{
			moduleName = module.module;
			controlId = module.objectName + fieldName;
		}

		oSurfaceFieldData fieldData = new oSurfaceFieldData();
		// Each matching row overwrites all values, so the last match wins. A DBNull typed value
		// column is skipped and keeps its default; any other bad value makes the Parse calls throw.
		foreach (DataRow dataRow in fieldDataTableEnum.Where(row => int.Parse(row["surfaceFieldID"].ToString()) == fieldRecId).ToList())
		{
			fieldData.surfaceFieldID = int.Parse(dataRow["surfaceFieldID"].ToString());
			fieldData.surfaceItemId = int.Parse(dataRow["surfaceItemId"].ToString());
			fieldData.surfaceId = int.Parse(dataRow["surfaceId"].ToString());
			if (!Convert.IsDBNull(dataRow["surfaceFieldValueDate"]))
				fieldData.surfaceFieldValueDate = DateTime.Parse(dataRow["surfaceFieldValueDate"].ToString());
			if (!Convert.IsDBNull(dataRow["surfaceFieldValueDecimal"]))
				fieldData.surfaceFieldValueDecimal = decimal.Parse(dataRow["surfaceFieldValueDecimal"].ToString());
			// This column has no DBNull check; DBNull converts to an empty string.
			fieldData.surfaceFieldValueChar = dataRow["surfaceFieldValueChar"].ToString();
			if (!Convert.IsDBNull(dataRow["surfaceFieldValueNum"]))
				fieldData.surfaceFieldValueNum = int.Parse(dataRow["surfaceFieldValueNum"].ToString());
			if (!Convert.IsDBNull(dataRow["surfaceFieldValueBool"]))
				fieldData.surfaceFieldValueBool = bool.Parse(dataRow["surfaceFieldValueBool"].ToString());
			if (!Convert.IsDBNull(dataRow["surfaceFieldValueTime"]))
				fieldData.surfaceFieldValueTime = DateTime.Parse(dataRow["surfaceFieldValueTime"].ToString());
			if (!Convert.IsDBNull(dataRow["surfaceFieldLookupID"]))
				fieldData.surfaceFieldLookupID = int.Parse(dataRow["surfaceFieldLookupID"].ToString());
		}

		// Unlike the typed overload, a clone here keeps the stored values read above and only its
		// three IDs are replaced.
		if (fieldData.surfaceFieldID == 0 || this.IsClone)
		{
			fieldData.surfaceFieldID = fieldRecId;
			fieldData.surfaceItemId = _surfaceItem.recId;
			fieldData.surfaceId = _surfaceItem.surfaceId;
		}

		if (moduleName == "BodyMap")
		{
			ScriptManager.RegisterStartupScript(base.Page, base.Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(fieldData.surfaceFieldValueChar) + "','1');", true);
			return;
		}

		if (moduleName == "Surface Notes")
		{
			dynamic notesControl = this.FindControl(controlId);
			if (notesControl != null)
			{
				notesControl.Confidential = isControlled;
				notesControl.ReloadControl(fieldData, alternateView);
			}

			return;
		}

		// Modules other than the two above reload the control without setting Confidential.
		dynamic control = this.FindControl(controlId);
		if (control != null)
		{
			control.ReloadControl(fieldData, alternateView);
		}
	}
}
