/*
 * Reloads surface field controls with stored or fresh field data, opens a surface item for
 * editing, and switches heading buttons and panels. The three SetSurfaceControlState overloads
 * share one path: look up the module row named by the controlled value, build the element id from
 * objectName + fieldName + "View", get one field data record, then either register the BodyMap
 * startup script or call ReloadControl on the found control. EditSurface records the item in
 * SurfaceAppItem and SurfaceAppItemId. For form navigation it puts an oSurfaceControlParcel in
 * Session before redirecting with mode=form. TogglePanels uses ToggleHeadingButtonVisibility to
 * add or remove the noShowSurfaceAdd class, then refreshes upHeading.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using System.Linq;
using framework_library;
using framework_business;
using System.Collections.Generic;
using System.Reflection;

public partial class controls_surface_custom_ExaminationDocumentPack_view : ISurfaceBase
{
#region surface field management

  /// <summary>
  /// Overload for a typed field whose values are looked up in the given table of stored field data.
  /// </summary>
  private void SetSurfaceControlState(oSurfaceItem _surfaceItem, DataTable surfaceFieldDataTable, oSurfaceField field, oSurfaceField relatedField = null)
  {
    int _fieldRecId = field.recId;
    string fieldName = field.surfaceFieldName;
    string controlledValue = field.controlledValue;
    bool alternateView = field.alternateView;

    // A related field replaces the controlled value and record id, so the module and data row come
    // from it, while the element id still uses this field's name.
    if (relatedField != null)
    {
      controlledValue = relatedField.controlledValue;
      _fieldRecId = relatedField.recId;
    }

    string module = string.Empty;
    string control = string.Empty;
    string elementId = string.Empty;

    // If several modules match, the last one wins; with none, module stays empty and the BodyMap
    // branch is skipped.
    List<oModule> modules = xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledValue, "", "pal_", false).ConvertAll(x => (oModule)x);
    foreach (oModule _module in modules)
    {
      module = _module.module;
      control = _module.control;
      elementId = _module.objectName + fieldName + "View";
    }

    // Clone copies the columns but no rows, so NewRow yields a blank row that is used when no
    // stored row matches this field id.
    DataTable newSurfaceFieldDataTable = surfaceFieldDataTable.Clone();
    DataRow surfaceFieldRow = newSurfaceFieldDataTable.NewRow();
    if (surfaceFieldDataTable != null && surfaceFieldDataTable.Rows.Count > 0)
    {
      newSurfaceFieldDataTable.Clear();
      // This CopyToDataTable overload adds nothing on an empty match, leaving the blank row in
      // place; with several matches the loop below keeps the last.
      surfaceFieldDataTable.AsEnumerable().Where(row => row.Field<int>("surfaceFieldID") == _fieldRecId).CopyToDataTable(newSurfaceFieldDataTable, LoadOption.OverwriteChanges);
      foreach (DataRow row in newSurfaceFieldDataTable.Rows)
        surfaceFieldRow = row;
    }

    // A row with id 0, or any row when cloning, is stamped with this field and item so the control
    // saves against the current item.
    if ((surfaceFieldRow["surfaceFieldID"] != DBNull.Value && (int)surfaceFieldRow["surfaceFieldID"] == 0) || IsClone)
    {
      surfaceFieldRow["surfaceFieldID"] = _fieldRecId;
      surfaceFieldRow["surfaceItemId"] = _surfaceItem.recId;
      surfaceFieldRow["surfaceId"] = _surfaceItem.surfaceId;
    }

    if (module == "BodyMap")
    {
      string points = surfaceFieldRow["surfaceFieldValueChar"].ToString();
      // The points are JavaScript-encoded to sit inside a quoted literal; the fixed key means a
      // second registration of the same key in one request is ignored.
      ScriptManager.RegisterStartupScript(Page, Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(points) + "','1');", true);
      return;
    }

    object foundControl = FindControl(elementId);
    if (foundControl != null)
    {
      // Clearing leaves the chosen row as the only row, so index 0 after conversion is that row.
      newSurfaceFieldDataTable.Clear();
      newSurfaceFieldDataTable.Rows.Add(surfaceFieldRow);
      ((dynamic)foundControl).ReloadControl((oSurfaceFieldData)utils.ConvertDataTableToList(newSurfaceFieldDataTable, typeof(oSurfaceFieldData))[0], alternateView);
    }
  }

  /// <summary>
  /// Same path as the typed overload, reading field values from a row; recId and alternateView must
  /// be non-null of the right types for the casts.
  /// </summary>
  private void SetSurfaceControlState(oSurfaceItem _surfaceItem, DataTable surfaceFieldDataTable, DataRow fieldRow, oSurfaceField relatedField = null)
  {
    int _fieldRecId = (int)fieldRow["recId"];
    string fieldName = fieldRow["surfaceFieldName"].ToString();
    string controlledValue = fieldRow["controlledValue"].ToString();
    bool alternateView = (bool)fieldRow["alternateView"];

    if (relatedField != null)
    {
      controlledValue = relatedField.controlledValue;
      _fieldRecId = relatedField.recId;
    }

    string module = string.Empty;
    string control = string.Empty;
    string elementId = string.Empty;

    List<oModule> modules = xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledValue, "", "pal_", false).ConvertAll(x => (oModule)x);
    foreach (oModule _module in modules)
    {
      module = _module.module;
      control = _module.control;
      elementId = _module.objectName + fieldName + "View";
    }

    DataTable newSurfaceFieldDataTable = surfaceFieldDataTable.Clone();
    DataRow surfaceFieldRow = newSurfaceFieldDataTable.NewRow();
    if (surfaceFieldDataTable != null && surfaceFieldDataTable.Rows.Count > 0)
    {
      newSurfaceFieldDataTable.Clear();
      surfaceFieldDataTable.AsEnumerable().Where(row => row.Field<int>("surfaceFieldID") == _fieldRecId).CopyToDataTable(newSurfaceFieldDataTable, LoadOption.OverwriteChanges);
      foreach (DataRow row in newSurfaceFieldDataTable.Rows)
        surfaceFieldRow = row;
    }

    if ((surfaceFieldRow["surfaceFieldID"] != DBNull.Value && (int)surfaceFieldRow["surfaceFieldID"] == 0) || IsClone)
    {
      surfaceFieldRow["surfaceFieldID"] = _fieldRecId;
      surfaceFieldRow["surfaceItemId"] = _surfaceItem.recId;
      surfaceFieldRow["surfaceId"] = _surfaceItem.surfaceId;
    }

    if (module == "BodyMap")
    {
      string points = surfaceFieldRow["surfaceFieldValueChar"].ToString();
      ScriptManager.RegisterStartupScript(Page, Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(points) + "','1');", true);
      return;
    }

    object foundControl = FindControl(elementId);
    if (foundControl != null)
    {
      newSurfaceFieldDataTable.Clear();
      newSurfaceFieldDataTable.Rows.Add(surfaceFieldRow);
      ((dynamic)foundControl).ReloadControl((oSurfaceFieldData)utils.ConvertDataTableToList(newSurfaceFieldDataTable, typeof(oSurfaceFieldData))[0], alternateView);
    }
  }

  /// <summary>
  /// Builds a new data object carrying only the field, item and surface ids instead of reading a
  /// table.
  /// </summary>
  private void SetSurfaceControlState(oSurfaceItem _surfaceItem, DataRow fieldRow, oSurfaceField relatedField = null)
  {
    string fieldName = fieldRow["surfaceFieldName"].ToString();
    string controlledValue = fieldRow["controlledValue"].ToString();
    bool isControlled = false;
    // TryParse leaves false when the column text is not a boolean, such as DBNull; recId below
    // must parse or int.Parse throws.
    bool.TryParse(fieldRow["isControlled"].ToString(), out isControlled);
    bool alternateView = false;
    bool.TryParse(fieldRow["alternateView"].ToString(), out alternateView);
    int _fieldRecId = int.Parse(fieldRow["recId"].ToString());

    if (relatedField != null)
    {
      controlledValue = relatedField.controlledValue;
      _fieldRecId = relatedField.recId;
    }

    string module = string.Empty;
    string control = string.Empty;
    string elementId = string.Empty;

    List<oModule> modules = xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", controlledValue, "", "pal_", false).ConvertAll(x => (oModule)x);
    foreach (oModule _module in modules)
    {
      module = _module.module;
      control = _module.control;
      elementId = _module.objectName + fieldName + "View";
    }

    oSurfaceFieldData fieldData = new oSurfaceFieldData();
    fieldData.surfaceFieldID = _fieldRecId;
    fieldData.surfaceItemId = _surfaceItem.recId;
    fieldData.surfaceId = _surfaceItem.surfaceId;

    // The new data object sets no value text, so the body map reads the stored value of this
    // field for the item when one exists.
    if (module == "BodyMap")
    {
      string points = fieldData.surfaceFieldValueChar;
      // Criteria names and values are joined by commas in the same order, e.g. surface 5, field
      // 12, item 40 gives "5,12,40"; the last stored match wins.
      foreach (oSurfaceFieldData storedData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", fieldData.surfaceId + "," + fieldData.surfaceFieldID + "," + fieldData.surfaceItemId, "", "pal_", false))
        points = storedData.surfaceFieldValueChar;
      ScriptManager.RegisterStartupScript(Page, Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(points) + "','1');", true);
      return;
    }

    // Notes controls get Confidential from isControlled before the reload, so the reload sees it.
    if (module == "Surface Notes")
    {
      object _foundControl = FindControl(elementId);
      if (_foundControl != null)
      {
        ((dynamic)_foundControl).Confidential = isControlled;
        ((dynamic)_foundControl).ReloadControl(fieldData, alternateView);
      }
      return;
    }

    object foundControl = FindControl(elementId);
    if (foundControl != null)
    {
      ((dynamic)foundControl).ReloadControl(fieldData, alternateView);
    }
  }

#endregion

#region record management

  /// <summary>
  /// Opens the item with this id for editing: redirect to the form, toggle the row, or switch the
  /// grid into edit mode.
  /// </summary>
  private void EditSurface(int itemId, RepeaterItem rptItem)
  {
    try
    {
      // The loop returns after its first item, so at most one item is handled; if none match,
      // nothing happens.
      List<framework_business.oSurfaceItem> _surfaceItems = xData.GetTypedByCriteriaSpecific("rcId", typeof(framework_business.oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false).ConvertAll(x => (framework_business.oSurfaceItem)x);
      foreach (oSurfaceItem _surfaceItem in _surfaceItems)
      {
        SurfaceAppItem = _surfaceItem;
        SurfaceAppItemId = _surfaceItem.recId;
        ActiveTabPanel = String.Empty;
        // An id that matches no named member falls to the default case, which navigates to the
        // form.
        framework_business.pNums.SurfaceGridEditType _surfaceGridEditType = (framework_business.pNums.SurfaceGridEditType)Enum.ToObject(typeof(framework_business.pNums.SurfaceGridEditType), SurfaceAppGridEditTypeId);

        oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();

        // A published app goes to the form whatever the grid edit type.
        if (SurfaceApp.isPublished)
        {
          surfaceControlParcel.SurfaceApp = SurfaceApp;
          surfaceControlParcel.SurfaceAppItem = _surfaceItem;
          surfaceControlParcel.ParentSurfaceId = ParentSurfaceId;
          surfaceControlParcel.ParentSurfaceItemId = ParentSurfaceItemId;
          surfaceControlParcel.IsChildSurface = IsChildSurface;
          surfaceControlParcel.IsClone = IsClone;
          Session["SurfaceControlParcel"] = surfaceControlParcel;
          // Redirect with false does not end the response, so the explicit return stops further
          // work; Split drops any existing query string.
          Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
          return;
        }

        switch (_surfaceGridEditType)
        {
          case framework_business.pNums.SurfaceGridEditType.NAVIGATE:
            surfaceControlParcel.SurfaceApp = SurfaceApp;
            surfaceControlParcel.SurfaceAppItem = _surfaceItem;
            surfaceControlParcel.ParentSurfaceId = ParentSurfaceId;
            surfaceControlParcel.ParentSurfaceItemId = ParentSurfaceItemId;
            surfaceControlParcel.IsChildSurface = IsChildSurface;
            surfaceControlParcel.IsClone = IsClone;
            Session["SurfaceControlParcel"] = surfaceControlParcel;
            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
            break;
          case framework_business.pNums.SurfaceGridEditType.TOGGLE_ONLY:
            // Row and grid editing need the repeater item; with null the method does nothing.
            if (rptItem == null)
              return;
            ToggleRowEdit(itemId, _surfaceItem, true, rptItem);
            if (rptItem.Parent.GetType() == typeof(Repeater))
            {
              KeepSelectedGridTab((Repeater)rptItem.Parent);
            }
            break;
          case framework_business.pNums.SurfaceGridEditType.GRID_ONLY:
            if (rptItem == null)
              return;
            ToggleGridEdit(true, (Repeater)rptItem.Parent, itemId, _surfaceItem.surfaceId);
            break;
          default:
            surfaceControlParcel.SurfaceApp = SurfaceApp;
            surfaceControlParcel.SurfaceAppItem = _surfaceItem;
            surfaceControlParcel.ParentSurfaceId = ParentSurfaceId;
            surfaceControlParcel.ParentSurfaceItemId = ParentSurfaceItemId;
            surfaceControlParcel.IsChildSurface = IsChildSurface;
            surfaceControlParcel.IsClone = IsClone;
            Session["SurfaceControlParcel"] = surfaceControlParcel;
            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
            break;
        }
        return;
      }
    }
    catch (Exception ex)
    {
      // Failures are logged with the current user and sent to the error page without ending the
      // response.
      exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
      Response.Redirect("/error", false);
    }
  }

#endregion

#region UI helpers

  private void ToggleHeadingButtonVisibility(bool show, LinkButton btn)
  {
    try
    {
      // The button is hidden by carrying this CSS class.
      string visClass = "noShowSurfaceAdd";
      // Splitting and Except drop empty tokens and any copy of the class, so "btn
      // noShowSurfaceAdd" becomes "btn" when shown and "btn" becomes "btn noShowSurfaceAdd" when
      // hidden; Except also removes duplicate class names.
      if (show)
        btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new string[] { "", visClass }).ToArray());
      else
        btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new string[] { "", visClass }).Concat(new string[] { visClass }).ToArray());
    }
    catch { }
  }

  /// <summary>
  /// Shows one of the two panels and matches the New and Edit buttons to it; other names change
  /// only the heading refresh.
  /// </summary>
  private void TogglePanels(string panelName)
  {
    switch (panelName)
    {
      case "pnlSurfaceView":
        ToggleHeadingButtonVisibility(false, btnNew);
        // Edit shows only for edit type ids 0 or 1 on a non-modal app.
        if ((SurfaceAppGridEditTypeId == 0 || SurfaceAppGridEditTypeId == 1) && SurfaceApp.isModal == false)
          ToggleHeadingButtonVisibility(true, btnEdit);
        else
          ToggleHeadingButtonVisibility(false, btnEdit);
        pnlSurfaceView.Visible = true;
        pnlSurfaceCompare.Visible = false;
        break;
      case "pnlSurfaceCompare":
        ToggleHeadingButtonVisibility(true, btnNew);
        ToggleHeadingButtonVisibility(false, btnEdit);
        pnlSurfaceView.Visible = false;
        pnlSurfaceCompare.Visible = true;
        lnkRefresh.Visible = false;
        lnkBack.Visible = false;
        break;
    }
    // Refreshes the heading update panel so button changes reach the page in a partial postback.
    upHeading.Update();
  }

#endregion
}
