/*
 * Restores the view controls for a surface item's fields and routes an edit request for an item.
 * The three SetSurfaceControlState overloads find a field's module through its controlled value,
 * build one surface field data record, and then either pass body-map data to client script or call
 * ReloadControl on the control whose id is objectName + fieldName + "View". EditSurface loads the
 * item into page state and then, by publication state and edit type, toggles inline row or grid
 * editing or hands a parcel through Session and redirects to form mode.
 * ToggleHeadingButtonVisibility shows or hides a button by adding or removing a CSS class.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_view : framework_business.ISurfaceBase
{
    /// <summary>
    /// Rebuilds one field's view from the item's stored field data. A given relatedField supplies
    /// the module (controlledValue) and the data key (recId), while the view id and alternateView
    /// still come from field.
    /// </summary>
    private void SetSurfaceControlState(oSurfaceItem _surfaceItem, DataTable surfaceFieldDataTable, oSurfaceField field, oSurfaceField relatedField = null)
    {
        string fieldName = field.surfaceFieldName;
        string controlledValue = field.controlledValue;
        bool alternateView = field.alternateView;
        int fieldRecId = field.recId;
        // Clone copies only the schema, so fieldData starts empty with the source table's columns.
        DataTable fieldData = surfaceFieldDataTable.Clone();

        if (relatedField != null)
        {
            controlledValue = relatedField.controlledValue;
            fieldRecId = relatedField.recId;
        }

        string moduleName = string.Empty;
        string viewControlId = string.Empty;

        // Only the last returned module counts; with no match, moduleName and viewControlId stay
        // empty.
        foreach (oModule module in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledValue, "", "pal_", false))
        {
            moduleName = module.module;
            viewControlId = module.objectName + fieldName + "View";
        }

        // This detached blank row is the fallback when no stored row matches fieldRecId.
        DataRow fieldDataRow = fieldData.NewRow();

        if (surfaceFieldDataTable != null && surfaceFieldDataTable.Rows.Count > 0)
        {
            fieldData.Clear();
            // Keeps rows whose surfaceFieldID equals fieldRecId; the loop below leaves the last
            // one in fieldDataRow, so matches holding 'a' then 'b' yield 'b'.
            surfaceFieldDataTable.AsEnumerable().Where(row => (int)row["surfaceFieldID"] == fieldRecId).CopyToDataTable(fieldData, LoadOption.OverwriteChanges);

            foreach (DataRow row in fieldData.Rows)
            {
                fieldDataRow = row;
            }
        }

        // && binds tighter than ||, so a clone always gets its keys restamped, while a non-clone
        // only does when the stored ID is 0; restamping points the row at this item and surface.
        if (fieldDataRow["surfaceFieldID"] != DBNull.Value && (int)fieldDataRow["surfaceFieldID"] == 0 || IsClone)
        {
            fieldDataRow["surfaceFieldID"] = fieldRecId;
            fieldDataRow["surfaceItemId"] = _surfaceItem.recId;
            fieldDataRow["surfaceId"] = _surfaceItem.surfaceId;
        }

        if (moduleName == "BodyMap")
        {
            string bodyParts = fieldDataRow["surfaceFieldValueChar"].ToString();
            // The value is JavaScript-encoded because it sits inside a single-quoted literal; the
            // fixed script key allows one SetupBodyParts registration per page type, and the
            // return skips the view-control path.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(bodyParts) + "','1');", true);
            return;
        }

        // dynamic defers the ReloadControl lookup to run time, so a found control without a
        // matching ReloadControl throws a binder exception.
        dynamic viewControl = FindControl(viewControlId);

        if (viewControl != null)
        {
            // Emptying the table first leaves the chosen row as its only row, so element 0 of the
            // converted list is that row.
            fieldData.Clear();
            fieldData.Rows.Add(fieldDataRow);
            viewControl.ReloadControl((oSurfaceFieldData)framework_library.utils.ConvertDataTableToList(fieldData, typeof(oSurfaceFieldData))[0], alternateView);
        }
    }

    /// <summary>
    /// Same steps as the oSurfaceField overload, but the settings come from a DataRow; the direct
    /// casts throw if alternateView or recId is DBNull or of another type.
    /// </summary>
    private void SetSurfaceControlState(oSurfaceItem _surfaceItem, DataTable surfaceFieldDataTable, DataRow fieldRow, oSurfaceField relatedField = null)
    {
        string fieldName = fieldRow["surfaceFieldName"].ToString();
        string controlledValue = fieldRow["controlledValue"].ToString();
        bool alternateView = (bool)fieldRow["alternateView"];
        int fieldRecId = (int)fieldRow["recId"];
        DataTable fieldData = surfaceFieldDataTable.Clone();

        if (relatedField != null)
        {
            controlledValue = relatedField.controlledValue;
            fieldRecId = relatedField.recId;
        }

        string moduleName = string.Empty;
        string viewControlId = string.Empty;

        foreach (oModule module in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledValue, "", "pal_", false))
        {
            moduleName = module.module;
            viewControlId = module.objectName + fieldName + "View";
        }

        DataRow fieldDataRow = fieldData.NewRow();

        if (surfaceFieldDataTable != null && surfaceFieldDataTable.Rows.Count > 0)
        {
            fieldData.Clear();
            surfaceFieldDataTable.AsEnumerable().Where(row => (int)row["surfaceFieldID"] == fieldRecId).CopyToDataTable(fieldData, LoadOption.OverwriteChanges);

            foreach (DataRow row in fieldData.Rows)
            {
                fieldDataRow = row;
            }
        }

        if (fieldDataRow["surfaceFieldID"] != DBNull.Value && (int)fieldDataRow["surfaceFieldID"] == 0 || IsClone)
        {
            fieldDataRow["surfaceFieldID"] = fieldRecId;
            fieldDataRow["surfaceItemId"] = _surfaceItem.recId;
            fieldDataRow["surfaceId"] = _surfaceItem.surfaceId;
        }

        if (moduleName == "BodyMap")
        {
            string bodyParts = fieldDataRow["surfaceFieldValueChar"].ToString();
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(bodyParts) + "','1');", true);
            return;
        }

        dynamic viewControl = FindControl(viewControlId);

        if (viewControl != null)
        {
            fieldData.Clear();
            fieldData.Rows.Add(fieldDataRow);
            viewControl.ReloadControl((oSurfaceFieldData)framework_library.utils.ConvertDataTableToList(fieldData, typeof(oSurfaceFieldData))[0], alternateView);
        }
    }

    /// <summary>
    /// Variant with no field data table: TryParse leaves isControlled and alternateView false on
    /// unreadable text, int.Parse still throws on a non-numeric recId, and the control reloads from
    /// a keys-only record.
    /// </summary>
    private void SetSurfaceControlState(oSurfaceItem _surfaceItem, DataRow fieldRow, oSurfaceField relatedField = null)
    {
        string fieldName = fieldRow["surfaceFieldName"].ToString();
        string controlledValue = fieldRow["controlledValue"].ToString();
        bool isControlled = false;
        bool.TryParse(fieldRow["isControlled"].ToString(), out isControlled);
        bool alternateView = false;
        bool.TryParse(fieldRow["alternateView"].ToString(), out alternateView);
        int fieldRecId = int.Parse(fieldRow["recId"].ToString());

        if (relatedField != null)
        {
            controlledValue = relatedField.controlledValue;
            fieldRecId = relatedField.recId;
        }

        string moduleName = string.Empty;
        string viewControlId = string.Empty;

        foreach (oModule module in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledValue, "", "pal_", false))
        {
            moduleName = module.module;
            viewControlId = module.objectName + fieldName + "View";
        }

        // This overload has no stored data, so only the keys are filled. The body map reads its
        // stored value for the item below.
        oSurfaceFieldData fieldData = new oSurfaceFieldData();
        fieldData.surfaceFieldID = fieldRecId;
        fieldData.surfaceItemId = _surfaceItem.recId;
        fieldData.surfaceId = _surfaceItem.surfaceId;

        switch (moduleName)
        {
            case "BodyMap":
                string bodyParts = fieldData.surfaceFieldValueChar;
                // Criteria names and values pair by position in the comma lists; with several
                // matches the last value wins, and with none bodyParts keeps the new record's
                // value.
                foreach (oSurfaceFieldData storedData in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", fieldData.surfaceId + "," + fieldData.surfaceFieldID + "," + fieldData.surfaceItemId, "", "pal_", false))
                    bodyParts = storedData.surfaceFieldValueChar;
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(bodyParts) + "','1');", true);
                return;

            case "Surface Notes":
                dynamic notesControl = FindControl(viewControlId);

                if (notesControl != null)
                {
                    // Confidential comes from isControlled, which only this branch uses, and is
                    // set before the reload.
                    notesControl.Confidential = isControlled;
                    notesControl.ReloadControl(fieldData, alternateView);
                }
                break;

            default:
                dynamic viewControl = FindControl(viewControlId);

                if (viewControl != null)
                {
                    viewControl.ReloadControl(fieldData, alternateView);
                }
                break;
        }
    }

    /// <summary>
    /// Opens item itemId for editing; the break at the end of the loop means at most the first
    /// returned item is handled.
    /// </summary>
    private void EditSurface(int itemId, RepeaterItem rptItem)
    {
        try
        {
            foreach (oSurfaceItem surfaceItem in framework_business.xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                SurfaceAppItem = surfaceItem;
                SurfaceAppItemId = surfaceItem.recId;
                ActiveTabPanel = string.Empty;

                // Enum.ToObject does not check the value, so an id outside the enum reaches the
                // final else like any other non-row, non-grid type.
                framework_business.pNums.SurfaceGridEditType editType = (framework_business.pNums.SurfaceGridEditType)Enum.ToObject(typeof(framework_business.pNums.SurfaceGridEditType), SurfaceAppGridEditTypeId);

                // Unpublished surfaces edit inline, Row mode toggling the repeater row and Grid
                // mode the whole grid, and a null rptItem does nothing in either; published
                // surfaces or other edit types go to the form.
                if (!SurfaceApp.isPublished && editType == framework_business.pNums.SurfaceGridEditType.Row)
                {
                    if (rptItem != null)
                    {
                        ToggleRowEdit(itemId, surfaceItem, true, rptItem);

                        // Exact type comparison, so a parent that is a Repeater subclass skips
                        // KeepSelectedGridTab.
                        if (rptItem.Parent.GetType() == typeof(Repeater))
                        {
                            KeepSelectedGridTab((Repeater)rptItem.Parent);
                        }
                    }
                }
                else if (!SurfaceApp.isPublished && editType == framework_business.pNums.SurfaceGridEditType.Grid)
                {
                    if (rptItem != null)
                    {
                        ToggleGridEdit(true, (Repeater)rptItem.Parent, itemId, surfaceItem.surfaceId);
                    }
                }
                else
                {
                    oSurfaceControlParcel parcel = new oSurfaceControlParcel();
                    parcel.SurfaceApp = SurfaceApp;
                    parcel.SurfaceAppItem = surfaceItem;
                    parcel.ParentSurfaceId = ParentSurfaceId;
                    parcel.ParentSurfaceItemId = ParentSurfaceItemId;
                    parcel.IsChildSurface = IsChildSurface;
                    parcel.IsClone = IsClone;
                    // The item and parent context go through Session because the redirect URL
                    // carries only mode=form.
                    Session["SurfaceControlParcel"] = parcel;
                    // Split('?')[0] drops any existing query, so .../page.aspx?id=5 becomes
                    // .../page.aspx?mode=form; passing false does not end the response, so
                    // execution continues to the break.
                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                }

                break;
            }
        }
        catch (Exception ex)
        {
            // On any failure the exception goes to HandleException with this method's name, and
            // the user is sent to /error, again without ending the response.
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    private void ToggleHeadingButtonVisibility(bool show, LinkButton btn)
    {
        try
        {
            string hiddenClass = "noShowSurfaceAdd";
            // Except removes empty entries and the hidden class and also drops duplicates, so 'btn
            // btn noShowSurfaceAdd' reduces to 'btn' before the class is re-added or left off.
            var otherClasses = btn.CssClass.Split(' ').Except(new string[] { "", hiddenClass });

            if (show)
            {
                btn.CssClass = string.Join(" ", otherClasses.ToArray());
            }
            else
            {
                // Hiding appends the class once at the end, so 'btn big' becomes 'btn big
                // noShowSurfaceAdd'.
                btn.CssClass = string.Join(" ", otherClasses.Concat(new string[] { hiddenClass }).ToArray());
            }
        }
        catch
        {
        }
    }
}
