using Microsoft.CSharp.RuntimeBinder;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : global::framework_business.ISurfaceBase
{
	/// <summary>
	/// Loads one surface field's saved value into its page control. When relatedField is given, its
	/// module and record id replace the field's own, but the control name still uses this field's
	/// surfaceFieldName.
	/// </summary>
	private void SetSurfaceControlState(global::framework_business.oSurfaceItem _surfaceItem, global::System.Collections.ArrayList surfaceFieldData, global::framework_business.oSurfaceField field, global::framework_business.oSurfaceField relatedField = null)
	{
		int fieldRecId = field.recId;
		string text = field.surfaceFieldName;
		bool flag = field.isControlled;
		string text3 = field.controlledValue;
		bool flag2 = field.alternateView;
		if (relatedField != null)
		{
			text3 = relatedField.controlledValue;
			fieldRecId = relatedField.recId;
		}
		string text4 = string.Empty;
		string text6 = string.Empty;
		// If several modules match, the last one wins. If none match, module and control name stay
		// empty and only the final FindControl with an empty id is tried.
		foreach (object typedByCriteriaSpecific in global::framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(global::framework_business.oModule), "recId", text3, "", "pal_", false))
		{
			text4 = ((global::framework_business.oModule)typedByCriteriaSpecific).module;
			text6 = ((global::framework_business.oModule)typedByCriteriaSpecific).objectName + text;
		}

		global::framework_business.oSurfaceFieldData oSurfaceFieldData = new global::framework_business.oSurfaceFieldData();
		if (surfaceFieldData != null && surfaceFieldData.Count > 0 && !this.IsClone)
		{
			// Copying the matches into a new list lets surfaceFieldData change while this loop
			// runs. When several rows match, the last one is used.
			foreach (global::framework_business.oSurfaceFieldData oSurfaceFieldData2 in new global::System.Collections.ArrayList(global::System.Linq.Enumerable.ToList<global::framework_business.oSurfaceFieldData>(global::System.Linq.Enumerable.Where<global::framework_business.oSurfaceFieldData>(global::System.Linq.Enumerable.Cast<global::framework_business.oSurfaceFieldData>(surfaceFieldData), (global::framework_business.oSurfaceFieldData item) => item.surfaceFieldID == fieldRecId))))
			{
				if (fieldRecId == oSurfaceFieldData2.surfaceFieldID)
				{
					oSurfaceFieldData = oSurfaceFieldData2;
				}
			}
		}

		// A fresh object has surfaceFieldID 0, which means no saved row was found. A clone always
		// gets new keys from this item, even if saved data was found.
		if (oSurfaceFieldData.surfaceFieldID == 0 || this.IsClone)
		{
			oSurfaceFieldData.surfaceFieldID = fieldRecId;
			oSurfaceFieldData.surfaceItemId = _surfaceItem.recId;
			oSurfaceFieldData.surfaceId = _surfaceItem.surfaceId;
		}

		string a = text4;
		if (a == "BodyMap")
		{
			string surfaceFieldValueChar = oSurfaceFieldData.surfaceFieldValueChar;
			// The fixed script key means only one SetupBodyParts call is registered per page
			// request, so a second body map field on the same page adds no second call. The stored
			// text is JavaScript-encoded because it is placed inside a quoted string literal.
			global::System.Web.UI.ScriptManager.RegisterStartupScript(base.Page, base.Page.GetType(), "SetupBodyParts", string.Concat(new string[]
			{
				"SetupBodyParts('",
				global::System.Web.HttpUtility.JavaScriptStringEncode(surfaceFieldValueChar),
				"','1');"
			}), true);
			return;
		}

		if (a == "Surface Notes")
		{
			// The control is dynamic, so a missing Confidential or ReloadControl member fails at
			// run time with a RuntimeBinderException, not at compile time.
			dynamic obj2 = this.FindControl(text6);
			if (obj2 != null)
			{
				// Confidential must be set before ReloadControl so the reload can use it.
				obj2.Confidential = flag;
				obj2.ReloadControl(oSurfaceFieldData, flag2);
			}

			return;
		}

		dynamic obj3 = this.FindControl(text6);
		if (obj3 != null)
		{
			obj3.ReloadControl(oSurfaceFieldData, flag2);
		}
	}

	private void SetSurfaceControlState(global::framework_business.oSurfaceItem _surfaceItem, global::System.Data.EnumerableRowCollection<global::System.Data.DataRow> fieldDataTableEnum, global::System.Data.DataRow fieldRow, global::framework_business.oSurfaceField relatedField = null)
	{
		string text = fieldRow["surfaceFieldName"].ToString();
		bool flag = false;
		// An unparseable or null value leaves the flag false.
		bool.TryParse(fieldRow["isControlled"].ToString(), out flag);
		string text3 = fieldRow["controlledValue"].ToString();
		bool flag2 = false;
		bool.TryParse(fieldRow["alternateView"].ToString(), out flag2);
		int fieldRecId = int.Parse(fieldRow["recId"].ToString());
		if (relatedField != null)
		{
			text3 = relatedField.controlledValue;
			fieldRecId = relatedField.recId;
		}

		string text4 = string.Empty;
		string text6 = string.Empty;
		foreach (object typedByCriteriaSpecific in global::framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(global::framework_business.oModule), "recId", text3, "", "pal_", false))
		{
			text4 = ((global::framework_business.oModule)typedByCriteriaSpecific).module;
			text6 = ((global::framework_business.oModule)typedByCriteriaSpecific).objectName + text;
		}

		global::framework_business.oSurfaceFieldData oSurfaceFieldData = new global::framework_business.oSurfaceFieldData();
		// Each matching row overwrites all values, so the last match wins. A DBNull typed value
		// column is skipped and keeps its default; any other bad value makes the Parse calls throw.
		foreach (global::System.Data.DataRow dataRow in global::System.Linq.Enumerable.ToList<global::System.Data.DataRow>(global::System.Data.EnumerableRowCollectionExtensions.Where<global::System.Data.DataRow>(fieldDataTableEnum, (global::System.Data.DataRow row) => int.Parse(row["surfaceFieldID"].ToString()) == fieldRecId)))
		{
			oSurfaceFieldData.surfaceFieldID = int.Parse(dataRow["surfaceFieldID"].ToString());
			oSurfaceFieldData.surfaceItemId = int.Parse(dataRow["surfaceItemId"].ToString());
			oSurfaceFieldData.surfaceId = int.Parse(dataRow["surfaceId"].ToString());
			if (!global::System.Convert.IsDBNull(dataRow["surfaceFieldValueDate"]))
				oSurfaceFieldData.surfaceFieldValueDate = global::System.DateTime.Parse(dataRow["surfaceFieldValueDate"].ToString());
			if (!global::System.Convert.IsDBNull(dataRow["surfaceFieldValueDecimal"]))
				oSurfaceFieldData.surfaceFieldValueDecimal = decimal.Parse(dataRow["surfaceFieldValueDecimal"].ToString());
			oSurfaceFieldData.surfaceFieldValueChar = dataRow["surfaceFieldValueChar"].ToString();
			if (!global::System.Convert.IsDBNull(dataRow["surfaceFieldValueNum"]))
				oSurfaceFieldData.surfaceFieldValueNum = int.Parse(dataRow["surfaceFieldValueNum"].ToString());
			if (!global::System.Convert.IsDBNull(dataRow["surfaceFieldValueBool"]))
				oSurfaceFieldData.surfaceFieldValueBool = bool.Parse(dataRow["surfaceFieldValueBool"].ToString());
			if (!global::System.Convert.IsDBNull(dataRow["surfaceFieldValueTime"]))
				oSurfaceFieldData.surfaceFieldValueTime = global::System.DateTime.Parse(dataRow["surfaceFieldValueTime"].ToString());
			if (!global::System.Convert.IsDBNull(dataRow["surfaceFieldLookupID"]))
				oSurfaceFieldData.surfaceFieldLookupID = int.Parse(dataRow["surfaceFieldLookupID"].ToString());
		}

		// Same rule as the list overload: no matching row, or a clone, gets new keys from this
		// item.
		if (oSurfaceFieldData.surfaceFieldID == 0 || this.IsClone)
		{
			oSurfaceFieldData.surfaceFieldID = fieldRecId;
			oSurfaceFieldData.surfaceItemId = _surfaceItem.recId;
			oSurfaceFieldData.surfaceId = _surfaceItem.surfaceId;
		}

		string a = text4;
		if (a == "BodyMap")
		{
			string surfaceFieldValueChar = oSurfaceFieldData.surfaceFieldValueChar;
			global::System.Web.UI.ScriptManager.RegisterStartupScript(base.Page, base.Page.GetType(), "SetupBodyParts", string.Concat(new string[]
			{
				"SetupBodyParts('",
				global::System.Web.HttpUtility.JavaScriptStringEncode(surfaceFieldValueChar),
				"','1');"
			}), true);
			return;
		}

		if (a == "Surface Notes")
		{
			dynamic obj = this.FindControl(text6);
			if (obj != null)
			{
				obj.Confidential = flag;
				obj.ReloadControl(oSurfaceFieldData, flag2);
			}

			return;
		}

		dynamic obj2 = this.FindControl(text6);
		if (obj2 != null)
		{
			obj2.ReloadControl(oSurfaceFieldData, flag2);
		}
	}
}
