/*
 * Loads stored values into a surface's field controls and handles the edit action and panel
 * switching for a surface item. Each SetSurfaceControlState overload looks up the module whose
 * recId equals the field's controlledValue. It then either passes stored body-part text to the
 * client-side SetupBodyParts script or finds the control named module objectName + field name +
 * "View" and calls ReloadControl on it. EditSurface stores the chosen item on the instance, then
 * either puts a parcel in session and redirects to form mode, or starts inline row or grid
 * editing. TogglePanels switches between the view and compare panels, shows or hides heading
 * buttons through a CSS class, and refreshes the heading update panel.
 */
using System;
using System.Linq;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using Telerik.Web.UI;
using System.Data.SqlClient;
using System.Security.Principal;
using System.Web.UI.HtmlControls;
using framework_library;
using framework_business;

public partial class controls_surface_custom_SubjectManagement_view : ISurfaceBase
{
    /// <summary>
    /// When relatedField is given, its controlledValue and recId replace the field's, so the module
    /// lookup and the stored-row match use the related field, while the control name and
    /// alternateView still come from field.
    /// </summary>
    private void SetSurfaceControlState(oSurfaceItem _surfaceItem, DataTable surfaceFieldDataTable, oSurfaceField field, oSurfaceField relatedField = null)
    {
        int fieldRecId = field.recId;
        string controlName = field.surfaceFieldName;
        string controlledValue = field.controlledValue;
        bool alternateView = field.alternateView;
        // Clone copies only the schema, so surfaceTable starts with no rows and can receive the
        // filtered copy below.
        DataTable surfaceTable = surfaceFieldDataTable.Clone();

        if(relatedField != null)
        {
            controlledValue = relatedField.controlledValue;
            fieldRecId = relatedField.recId;
        }

        string moduleName = string.Empty, controlUserControl = string.Empty, objectName = string.Empty;

        // If several modules match, the last one wins. For example, module objectName "pnl" and
        // field name "Weight" give objectName "pnlWeightView".
        foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledValue, "", "pal_", false))
        {
            moduleName = module.module;
            controlUserControl = module.control;
            objectName = module.objectName + controlName + "View"; 
        }

        // This empty row is kept when no stored row matches fieldRecId. Its surfaceFieldID is then
        // normally DBNull, so the id stamping below runs for it only when IsClone is set.
        DataRow dataRow = surfaceTable.NewRow();
        if (surfaceFieldDataTable != null && surfaceFieldDataTable.Rows.Count > 0)
        {
            surfaceTable.Clear();
            // Copies only the stored rows for this field. The loop below keeps the last copied row
            // when more than one matches.
            surfaceFieldDataTable.AsEnumerable().Where(x => x.Field<int>("surfaceFieldID") == fieldRecId).CopyToDataTable(surfaceTable, LoadOption.OverwriteChanges);
            foreach (DataRow row in surfaceTable.Rows)
            {
                dataRow = row;
            }       
        }

        // A surfaceFieldID of 0, or a cloned surface, gets the current field, item and surface
        // ids, so the reloaded data points at this item rather than the stored source.
        if ((dataRow["surfaceFieldID"] != DBNull.Value && ((int)dataRow["surfaceFieldID"]) == 0) || this.IsClone)
        {
            dataRow["surfaceFieldID"] = fieldRecId;
            dataRow["surfaceItemId"] = _surfaceItem.recId;
            dataRow["surfaceId"] = _surfaceItem.surfaceId;
        }

        if (moduleName == "BodyMap")
        {
            string bodyParts = dataRow["surfaceFieldValueChar"].ToString();
            // JavaScriptStringEncode escapes quotes and backslashes so the stored text fits inside
            // the single-quoted script argument. Because the key is fixed, only one SetupBodyParts
            // startup script is registered per page request.
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(bodyParts) + "','1');", true);
        }
        else
        {
            // The control is dynamic, so ReloadControl is bound at run time. A found control
            // without a matching ReloadControl method throws there.
            dynamic surfaceControl = this.FindControl(objectName);
            if (surfaceControl != null)
            {
                // Leaves exactly one row in surfaceTable, so element [0] of the converted list is
                // the chosen row.
                surfaceTable.Clear();
                surfaceTable.Rows.Add(dataRow);
                surfaceControl.ReloadControl((oSurfaceFieldData)utils.ConvertDataTableToList(surfaceTable, typeof(oSurfaceFieldData))[0], alternateView);
            }
        }
    }

    /// <summary>
    /// Same steps as the oSurfaceField overload, with values read from a DataRow. The direct casts
    /// need non-null bool and int values in alternateView and recId.
    /// </summary>
    private void SetSurfaceControlState(oSurfaceItem _surfaceItem, DataTable surfaceFieldDataTable, DataRow fieldRow, oSurfaceField relatedField = null)
    {
        string controlName = fieldRow["surfaceFieldName"].ToString();
        string controlledValue = fieldRow["controlledValue"].ToString();
        bool alternateView = (bool)fieldRow["alternateView"];
        int fieldRecId = (int)fieldRow["recId"];
        DataTable surfaceTable = surfaceFieldDataTable.Clone();

        if (relatedField != null)
        {
            controlledValue = relatedField.controlledValue;
            fieldRecId = relatedField.recId;
        }

        string moduleName = string.Empty, controlUserControl = string.Empty, objectName = string.Empty;

        foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledValue, "", "pal_", false))
        {
            moduleName = module.module;
            controlUserControl = module.control;
            objectName = module.objectName + controlName + "View";
        }

        DataRow dataRow = surfaceTable.NewRow();
        if (surfaceFieldDataTable != null && surfaceFieldDataTable.Rows.Count > 0)
        {
            surfaceTable.Clear();
            surfaceFieldDataTable.AsEnumerable().Where(x => x.Field<int>("surfaceFieldID") == fieldRecId).CopyToDataTable(surfaceTable, LoadOption.OverwriteChanges);
            foreach (DataRow row in surfaceTable.Rows)
            {
                dataRow = row;
            }
        }

        if ((dataRow["surfaceFieldID"] != DBNull.Value && ((int)dataRow["surfaceFieldID"]) == 0) || this.IsClone)
        {
            dataRow["surfaceFieldID"] = fieldRecId;
            dataRow["surfaceItemId"] = _surfaceItem.recId;
            dataRow["surfaceId"] = _surfaceItem.surfaceId;
        }

        if (moduleName == "BodyMap")
        {
            string bodyParts = dataRow["surfaceFieldValueChar"].ToString();
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(bodyParts) + "','1');", true);
        }
        else
        {
            dynamic surfaceControl = this.FindControl(objectName);
            if (surfaceControl != null)
            {
                surfaceTable.Clear();
                surfaceTable.Rows.Add(dataRow);
                surfaceControl.ReloadControl((oSurfaceFieldData)utils.ConvertDataTableToList(surfaceTable, typeof(oSurfaceFieldData))[0], alternateView);
            }
        }
    }

    /// <summary>
    /// Unlike the other overloads, this one uses no preloaded table. It builds a new
    /// oSurfaceFieldData holding only the three ids, and the target control loads its own value
    /// from them.
    /// </summary>
    private void SetSurfaceControlState(oSurfaceItem _surfaceItem, DataRow fieldRow, oSurfaceField relatedField = null)
    {
        string controlName = fieldRow["surfaceFieldName"].ToString();
        string controlledValue = fieldRow["controlledValue"].ToString();

        bool isControlled = false;
        // TryParse leaves false for DBNull, empty or non-boolean text, so a missing flag means not
        // controlled.
        bool.TryParse(fieldRow["isControlled"].ToString(), out isControlled);

        bool alternateView = false;
        bool.TryParse(fieldRow["alternateView"].ToString(), out alternateView);

        // Int32.Parse throws on a non-numeric or null recId. No TryParse fallback is used here.
        int fieldRecId = Int32.Parse(fieldRow["recId"].ToString());

        if (relatedField != null)
        {
            controlledValue = relatedField.controlledValue;
            fieldRecId = relatedField.recId;
        }

        string moduleName = string.Empty, controlUserControl = string.Empty, objectName = string.Empty;

        foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledValue, "", "pal_", false))
        {
            moduleName = module.module;
            controlUserControl = module.control;
            objectName = module.objectName + controlName + "View";
        }

        oSurfaceFieldData fieldData = new oSurfaceFieldData();

        fieldData.surfaceFieldID = fieldRecId;
        fieldData.surfaceItemId = _surfaceItem.recId;
        fieldData.surfaceId = _surfaceItem.surfaceId;

        switch (moduleName)
        {
            case "BodyMap":
                // fieldData is freshly created, so the stored value of this field for the item is
                // read when one exists.
                string bodyParts = fieldData.surfaceFieldValueChar;
                // Matches on surfaceId, surfaceFieldID and surfaceItemId together, passed as one
                // comma-separated value list. The last match wins, and with no match bodyParts
                // keeps the new object's default.
                foreach (oSurfaceFieldData storedData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", fieldData.surfaceId + "," + fieldData.surfaceFieldID + "," + fieldData.surfaceItemId, "", "pal_", false))
                    bodyParts = storedData.surfaceFieldValueChar;
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(bodyParts) + "','1');", true);
                break;
            // Confidential is set from isControlled before ReloadControl, so the reload already
            // sees it.
            case "Surface Notes":
                dynamic surfaceControlSN = this.FindControl(objectName);
                if (surfaceControlSN != null)
                {
                    surfaceControlSN.Confidential = isControlled;
                    surfaceControlSN.ReloadControl(fieldData, alternateView);
                }
                break;
            default:

                dynamic surfaceControl = this.FindControl(objectName);
                if (surfaceControl != null)
                {
                    surfaceControl.ReloadControl(fieldData, alternateView);
                }
                break;
        }

    }

    /// <summary>
    /// Runs its body at most once: every path ends with the break at the end of the loop. If no
    /// item matches itemId, nothing changes.
    /// </summary>
    private void EditSurface(int itemId, RepeaterItem rptItem)
    {
        try
        {
            foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                this.SurfaceAppItem = surfaceItem;
                this.SurfaceAppItemId = surfaceItem.recId;
                this.ActiveTabPanel = string.Empty;

                // Converts the stored edit-type number to the enum. A number with no named member
                // falls through to the default branch, which opens the form.
                pNums.SurfaceGridEditType editType = (pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), this.SurfaceAppGridEditTypeId);

                oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();

                // A published surface always opens the full form, whatever the grid edit type.
                if (this.SurfaceApp.isPublished)
                {
                    surfaceControlParcel.SurfaceApp = this.SurfaceApp;
                    surfaceControlParcel.SurfaceAppItem = surfaceItem;
                    surfaceControlParcel.ParentSurfaceId = this.ParentSurfaceId;
                    surfaceControlParcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
                    surfaceControlParcel.IsChildSurface = this.IsChildSurface;
                    surfaceControlParcel.IsClone = this.IsClone;
                    this.Session["SurfaceControlParcel"] = surfaceControlParcel;
                    // Split('?')[0] drops any query string, so "…/page?id=5" becomes
                    // "…/page?mode=form". Passing false does not end the response, so the break
                    // right after still runs.
                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                    break;
                }

                switch (editType)
                {
                    case pNums.SurfaceGridEditType.OpenForm:
                        surfaceControlParcel.SurfaceApp = this.SurfaceApp;
                        surfaceControlParcel.SurfaceAppItem = surfaceItem;
                        surfaceControlParcel.ParentSurfaceId = this.ParentSurfaceId;
                        surfaceControlParcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
                        surfaceControlParcel.IsChildSurface = this.IsChildSurface;
                        surfaceControlParcel.IsClone = this.IsClone;
                        this.Session["SurfaceControlParcel"] = surfaceControlParcel;
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                        break;
                    // Inline row editing needs the repeater item. When it is null this case does
                    // nothing.
                    case pNums.SurfaceGridEditType.InlineRows:
                        // check rptItem not null
                        if (rptItem != null)
                        {
                            ToggleRowEdit(itemId, surfaceItem, true, rptItem);
                            if (rptItem.Parent.GetType() == typeof(Repeater))
                            {
                                // Keeps the selected grid tab only when the item's direct parent
                                // is a Repeater.
                                KeepSelectedGridTab((Repeater)rptItem.Parent);
                            }
                        }
                        break;
                    case pNums.SurfaceGridEditType.InlineGrid:
                        if (rptItem != null)
                        {
                            // Casts the parent to Repeater without the type check used for
                            // InlineRows.
                            ToggleGridEdit(true, (Repeater)rptItem.Parent, itemId, surfaceItem.surfaceId);
                        }
                        break;
                    default:
                        surfaceControlParcel.SurfaceApp = this.SurfaceApp;
                        surfaceControlParcel.SurfaceAppItem = surfaceItem;
                        surfaceControlParcel.ParentSurfaceId = this.ParentSurfaceId;
                        surfaceControlParcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
                        surfaceControlParcel.IsChildSurface = this.IsChildSurface;
                        surfaceControlParcel.IsClone = this.IsClone;
                        this.Session["SurfaceControlParcel"] = surfaceControlParcel;
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                        break;
                }
                break;
            }

        }
        catch (Exception ex)
        {
            // Any failure is logged with the session user and the page redirects to /error without
            // ending the response.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Splitting on spaces and applying Except removes the hide class, empty tokens from doubled
    /// spaces, and duplicate classes. For example, "btn  btn noShowSurfaceAdd" becomes "btn" when
    /// shown, and "btn" becomes "btn noShowSurfaceAdd" when hidden. Any exception, such as a null
    /// button, is swallowed and leaves the class unchanged.
    /// </summary>
    private void ToggleHeadingButtonVisibility(bool show, LinkButton btn)
    {
        try
        {
            string cssHide = "noShowSurfaceAdd";

            if (show)
                btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new string[] { "", cssHide }).ToArray());
            else // hide
                btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new string[] { "", cssHide }).Concat(new string[] { cssHide }).ToArray());
        }
        catch { }
    }

    private void TogglePanels(string panelName)
    {
        switch (panelName)
        {
            case "pnlSurfaceView":
                ToggleHeadingButtonVisibility(false, this.btnNew);

                // Edit is offered only for edit type ids 0 or 1 and only when the app is not
                // modal.
                if ((this.SurfaceAppGridEditTypeId == 0 || this.SurfaceAppGridEditTypeId == 1) && !this.SurfaceApp.isModal)
                    ToggleHeadingButtonVisibility(true, this.btnEdit);
                else
                    ToggleHeadingButtonVisibility(false, this.btnEdit);

                this.pnlSurfaceView.Visible = true;
                this.pnlSurfaceCompare.Visible = false;

                break;
            case "pnlSurfaceCompare":
                ToggleHeadingButtonVisibility(true, this.btnNew);
                ToggleHeadingButtonVisibility(false, this.btnEdit);

                this.pnlSurfaceView.Visible = false;
                this.pnlSurfaceCompare.Visible = true;

                // Only the compare view hides refresh and back. The view branch leaves them as
                // they were.
                this.lnkRefresh.Visible = false;
                this.lnkBack.Visible = false;
                break;
            default:
                break;
        }

        // Runs for every panel name, including unknown ones, so the heading update panel is
        // refreshed even when nothing changed.
        this.upHeading.Update();
    }
}
