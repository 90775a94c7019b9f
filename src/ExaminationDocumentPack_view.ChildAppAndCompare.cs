/*
 * Part of a surface user control that adjusts the page for the current patient type, fills the
 * per-column compare dropdowns, loads a child surface control into its parent's child placeholder
 * for viewing or modal editing, and works out grid totals and averages. BindCompareDropdowns hands
 * each bound dropdown to ddlCompare_SelectedIndexChanged. PersistChildEdit records the chosen item
 * and edit mode in ChildAppItem, ChildIsView and ChildIsNew, which PersistChildApp reads back.
 * sumDataTable writes the SurfaceGridTotals and SurfaceGridAverages dictionaries, which
 * getTotalFor and getAverageFor then read, so the sum has to run before the grid renders those
 * values.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Data;
using System.Linq;
using framework_library;
using framework_business;

using Telerik.Web;
using Telerik.Web.UI;

public partial class controls_surface_custom_ExaminationDocumentPack_view : ISurfaceBase
{
    #region private functions


    /// <summary>
    /// Shows the commercial-only fields when the session patient type equals PatientType.Com and
    /// the paediatric-only fields when it equals PatientType.Peds; for any other number both flags
    /// are false and every listed control is hidden.
    /// </summary>
    private void SetCustomVisible()
    {
        // A non-numeric PatientType makes Convert.ToInt32 throw, and a control under an
        // update-panel name that is not an UpdatePanel makes the cast throw; both land in the
        // catch below.
        try
        {
            //only if the patient type is in the session will the visiblity be handled
            if (utils.verifySession("PatientType"))
            {
                //determine the type of patient
                bool com = Convert.ToInt32(Session["PatientType"].ToString()) == (int)pNums.PatientType.Com;
                bool peds = Convert.ToInt32(Session["PatientType"].ToString()) == (int)pNums.PatientType.Peds;

                // Each control is looked up by its generated id and skipped when absent, so a
                // surface that lacks some of these fields still works.
                Control ctrl = FindControl("srtPatientInformation_PatientDetails_IDPassportNumber");
                if (ctrl != null)
                    ctrl.Visible = com;
                ctrl = FindControl("srtPatientInformation_PatientDetails_TelephoneH");
                if (ctrl != null)
                    ctrl.Visible = com;
                ctrl = FindControl("srtPatientInformation_PatientDetails_TelephoneW");
                if (ctrl != null)
                    ctrl.Visible = com;
                ctrl = FindControl("srtPatientInformation_PatientDetails_EmailAddress");
                if (ctrl != null)
                    ctrl.Visible = com;
                ctrl = FindControl("srtPatientInformation_PatientDetails_NumberofChildren");
                if (ctrl != null)
                    ctrl.Visible = com;
                ctrl = FindControl("srtPatientInformation_PatientDetails_AgesofChildren");
                if (ctrl != null)
                    ctrl.Visible = com;
                ctrl = FindControl("srtPatientInformation_PatientDetails_EmployerName");
                if (ctrl != null)
                    ctrl.Visible = com;
                ctrl = FindControl("srtPatientInformation_PatientDetails_Occupation");
                if (ctrl != null)
                    ctrl.Visible = com;

                ctrl = FindControl("srtPatientInformation_PatientDetails_Age");
                if (ctrl != null)
                    ctrl.Visible = peds;
                ctrl = FindControl("srtPatientInformation_PatientDetails_BirthHeightcm");
                if (ctrl != null)
                    ctrl.Visible = peds;
                ctrl = FindControl("srtPatientInformation_PatientDetails_BirthWeightkg");
                if (ctrl != null)
                    ctrl.Visible = peds;
                ctrl = FindControl("srtPatientInformation_PatientDetails_CurrentHeightcm");
                if (ctrl != null)
                    ctrl.Visible = peds;
                ctrl = FindControl("srtPatientInformation_PatientDetails_CurrentWeightkg");
                if (ctrl != null)
                    ctrl.Visible = peds;
                ctrl = FindControl("srtPatientInformation_PatientDetails_Placeholder");
                if (ctrl != null)
                    ctrl.Visible = peds;

                // Whole detail sections are toggled too: mother and father details go with the
                // paediatric flag, spouse details with the commercial flag.
                ctrl = FindControl("divfPatientInformation_MotherDetails");
                if (ctrl != null)
                    ctrl.Visible = peds;
                ctrl = FindControl("divfPatientInformation_FatherDetails");
                if (ctrl != null)
                    ctrl.Visible = peds;
                ctrl = FindControl("divfPatientInformation_SpouseDetailsifapplicable");
                if (ctrl != null)
                    ctrl.Visible = com;

                // The copy-from shortcuts follow the sections they copy from, so a copy button is
                // never shown for a hidden section.
                ctrl = FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromPatient");
                if (ctrl != null)
                    ctrl.Visible = com;
                ctrl = FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromSpouse");
                if (ctrl != null)
                    ctrl.Visible = com;
                ctrl = FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromMother");
                if (ctrl != null)
                    ctrl.Visible = peds;
                ctrl = FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromFather");
                if (ctrl != null)
                    ctrl.Visible = peds;

                ctrl = FindControl("srtPatientInformation_EmergencyContact_CopyFromSpouse");
                if (ctrl != null)
                    ctrl.Visible = com;
                ctrl = FindControl("srtPatientInformation_EmergencyContact_CopyFromMother");
                if (ctrl != null)
                    ctrl.Visible = peds;
                ctrl = FindControl("srtPatientInformation_EmergencyContact_CopyFromFather");
                if (ctrl != null)
                    ctrl.Visible = peds;

                //refresh the hidden controls
                if (FindControl("upPatientInformation_PatientDetails") != null)
                    ((UpdatePanel)FindControl("upPatientInformation_PatientDetails")).Update();
                // Visibility set on the server reaches the browser during a partial postback only
                // when the enclosing UpdatePanel is refreshed, so each panel that holds a toggled
                // control is updated.
                if (FindControl("upPatientInformation_SpouseDetailsifapplicable") != null)
                    ((UpdatePanel)FindControl("upPatientInformation_SpouseDetailsifapplicable")).Update();
                if (FindControl("upPatientInformation_FatherDetails") != null)
                    ((UpdatePanel)FindControl("upPatientInformation_FatherDetails")).Update();
                if (FindControl("upPatientInformation_MotherDetails") != null)
                    ((UpdatePanel)FindControl("upPatientInformation_MotherDetails")).Update();
                if (FindControl("upPatientInformation_PersonResponsibleforAccountPayment") != null)
                    ((UpdatePanel)FindControl("upPatientInformation_PersonResponsibleforAccountPayment")).Update();
                if (FindControl("upPatientInformation_EmergencyContact") != null)
                    ((UpdatePanel)FindControl("upPatientInformation_EmergencyContact")).Update();
            }
        }
        catch (Exception ex)
        {
            // Logs the failure against the method name and current user, then redirects with
            // endResponse false, so the rest of the page lifecycle still runs after the redirect
            // is queued.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills one compare dropdown per surface column from the first comparable filter field, picks
    /// a default entry per column, and raises the compare handler for each dropdown. parentSurface,
    /// when set, is both part of the dropdown id and the switch to the nested-surface data source.
    /// </summary>
    private void BindCompareDropdowns(oSurface surface, string parentSurface = "")
    {
        try
        {
            oSurfaceField filterField = null;
            // Only fields with both isFilter and isComparable set to 1 qualify, ordered by
            // sequence; the loop keeps the first one and stops.
            ArrayList filters = (ArrayList)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter,isComparable", surface.recId + ",1,1", "sequence", "pal_", false);
            foreach (oSurfaceField field in filters)
            {
                filterField = field;
                break;
            }

            // With no qualifying field, no dropdown is touched and the compare handler is not
            // called.
            if (filterField != null)
            {
                for (int i = 1; i <= surface.columnCount; i++)
                {
                    DropDownList ddl = null;
                    if (parentSurface != "")
                    {
                        // Dropdown ids are built from the column number, the surface recId and the
                        // optional parent name, e.g. column 2, recId 15 and parent "abc" give
                        // "ddlCompare_2__15__abc".
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId.ToString() + "__" + parentSurface) != null)
                            ddl = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId.ToString() + "__" + parentSurface);
                    }
                    else
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId.ToString()) != null)
                            ddl = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId.ToString());
                    }

                    // ddl is used below without a null check, so a dropdown matching each column
                    // id is expected to exist in pnlSurfaceCompare.
                    if (IsChildSurface)
                    {
                        //this is where the siblings of this child is found

                        //get the collection to list
                        DataTable dt = new DataTable();
                        // A child surface lists its siblings: records of the current surface under
                        // the same parent item, returned by sp_GetChildSurfaceData.
                        List<oDynamicParam> dynamicParams = new List<oDynamicParam>();
                        oDynamicParam dynamicParam = new oDynamicParam();
                        dynamicParam.paramDisplayName = "SurfaceID";
                        dynamicParam.paramObject = SurfaceApp.recId;
                        dynamicParams.Add(dynamicParam);
                        dynamicParam = new oDynamicParam();
                        dynamicParam.paramDisplayName = "ParentSurfaceItemId";
                        dynamicParam.paramObject = ParentSurfaceItemId;
                        dynamicParams.Add(dynamicParam);
                        // The proc result is bound with itemID as the value and the filter field's
                        // own column name as the text.
                        dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", dynamicParams, "pal_", false);
                        ddl.DataSource = dt;
                        ddl.DataValueField = "itemID";
                        ddl.DataTextField = filterField.surfaceFieldName;
                        if (filterField.surfaceFieldTypeId == (int)pNums.FieldType.Date)
                        {
                            // An expression column whose expression is just the source column name
                            // gives a DateTime-typed copy, so the dd/MM/yyyy format string applies
                            // to the text.
                            dt.Columns.Add("dateField", typeof(System.DateTime), filterField.surfaceFieldName);
                            ddl.DataTextField = "dateField";
                            ddl.DataTextFormatString = "{0:dd/MM/yyyy}";
                        }
                    }
                    else if (parentSurface != "")
                    {
                        // A nested surface lists the records under the current item; when
                        // SurfaceAppItem is null no source is assigned and DataBind adds nothing
                        // new.
                        if (SurfaceAppItem != null)
                        {
                            DataTable dt = new DataTable();
                            List<oDynamicParam> dynamicParams = new List<oDynamicParam>();
                            oDynamicParam dynamicParam = new oDynamicParam();
                            dynamicParam.paramDisplayName = "SurfaceID";
                            dynamicParam.paramObject = surface.recId;
                            dynamicParams.Add(dynamicParam);
                            dynamicParam = new oDynamicParam();
                            dynamicParam.paramDisplayName = "ParentSurfaceItemId";
                            dynamicParam.paramObject = SurfaceAppItem.recId;
                            dynamicParams.Add(dynamicParam);
                            dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", dynamicParams, "pal_", false);
                            ddl.DataSource = dt;
                            ddl.DataValueField = "itemID";
                            ddl.DataTextField = filterField.surfaceFieldName;
                            if (filterField.surfaceFieldTypeId == (int)pNums.FieldType.Date)
                            {
                                dt.Columns.Add("dateField", typeof(System.DateTime), filterField.surfaceFieldName);
                                ddl.DataTextField = "dateField";
                                ddl.DataTextFormatString = "{0:dd/MM/yyyy}";
                            }
                        }
                    }
                    else
                    {
                        // A top-level surface lists the stored values of the filter field for
                        // every item of the surface, keyed by surfaceItemId.
                        ArrayList comapareData = (ArrayList)xData.GetTypedByCriteriaSpecific("recId",
                                                        typeof(oSurfaceFieldData),
                                                        "surfaceId,surfaceFieldID",
                                                        surface.recId.ToString() + "," + filterField.recId.ToString(),
                                                        "", "pal_", false);

                        ddl.DataSource = comapareData;
                        ddl.DataValueField = "surfaceItemId";
                        // Only Char and Date filter fields get a text column; for any other field
                        // type DataTextField is left as it was.
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), filterField.surfaceFieldTypeId))
                        {
                            case pNums.FieldType.Char:
                                {
                                    ddl.DataTextField = "surfaceFieldValueChar";
                                }
                                break;
                            case pNums.FieldType.Date:
                                {
                                    ddl.DataTextField = "surfaceFieldValueDate";
                                    ddl.DataTextFormatString = "{0:dd/MM/yyyy}";
                                }
                                break;

                        }
                    }
                    // Binding runs for every branch, including the null-item case, before any
                    // selection is made.
                    ddl.DataBind();

                    //auto selecting an item by the column position, when the dropdown holds enough items
                    if (i > 3 && ddl.Items.Count > 3)
                    {
                        // Column i preselects entry i-1, capped at entry 3, when the list is long
                        // enough; otherwise it steps down to the largest index that fits. E.g.
                        // column 4 with only 3 entries fails the first test, passes the second and
                        // selects index 2; column 1 keeps its default entry.
                        ddl.SelectedIndex = 3;
                        // Setting SelectedIndex from code does not raise SelectedIndexChanged, so
                        // the handler is called directly to apply the selection.
                        this.ddlCompare_SelectedIndexChanged(ddl, EventArgs.Empty);
                    }
                    else if (i > 2 && ddl.Items.Count > 2)
                    { 
                        ddl.SelectedIndex = 2;
                        this.ddlCompare_SelectedIndexChanged(ddl, EventArgs.Empty);
                    }
                    else if (i > 1 && ddl.Items.Count > 1)
                    {
                        ddl.SelectedIndex = 1;
                        this.ddlCompare_SelectedIndexChanged(ddl, EventArgs.Empty);
                    }
                    else
                        this.ddlCompare_SelectedIndexChanged(ddl, EventArgs.Empty);
                }
            }

        }
        catch (Exception ex)
        {
            // Same logging and non-ending redirect as in SetCustomVisible.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }


    /// <summary>
    /// Rebuilds the child surface control for ChildAppItem inside the parent's child placeholder,
    /// using the stored ChildIsView, ChildIsNew and ChildIsClone flags, then refreshes the panel
    /// and the child grid. With ChildAppItem null nothing happens.
    /// </summary>
    private void PersistChildApp()
    {
        try
        {
            if (ChildAppItem != null)
            {
                // Looks up the item's surface by recId; any match is loaded, and an empty result
                // does nothing.
                ArrayList surface = (ArrayList)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", ChildAppItem.surfaceId.ToString(), "", "pal_", false);

                foreach (oSurface o in surface)
                {
                    // BuildControl is called when the surface's .ascx file is not on disk, so
                    // LoadControl has a file to load.
                    if (!File.Exists(Server.MapPath(surfacePath + o.name + ".ascx")))
                        this.BuildControl(o);

                    ISurfaceBase sr = (ISurfaceBase)LoadControl(surfacePath + o.name + ".ascx");
                    // The id joins the surface name and the item recId, e.g. name "abc" and item
                    // 42 give "abc42", so each item gets its own control id.
                    sr.ID = o.name + ChildAppItem.recId.ToString();

                    // The child is linked to this control: its parent item and parent surface are
                    // the current item and surface.
                    sr.SurfaceApp = o; sr.ParentSurfaceItemId = SurfaceAppItemId;
                    sr.ParentSurfaceId = SurfaceApp.recId;
                    sr.SurfaceAppItem = ChildAppItem; sr.SurfaceAppItemId = ChildAppItem.recId;
                    sr.IsClone = ChildIsClone;
                    sr.IsChildSurface = true;
                    // The child's own field modal is hidden, since the child is itself shown
                    // inside a modal.
                    Panel pnlSurfaceFieldModal = (Panel)sr.FindControl("pnlSurfaceFieldModal");
                    if (pnlSurfaceFieldModal != null)
                        pnlSurfaceFieldModal.Visible = false;

                    string sub = string.Empty;
                    // When this control is already a child, the grandchild goes into the "Sub" set
                    // of placeholder, label and panel and is flagged as a sub-child, so nesting
                    // one level deeper does not overwrite this control.
                    if (IsChildSurface)
                    {
                        sub = "Sub";
                        sr.IsSubChildSurface = true;
                    }

                    // The placeholder, title and panel are searched in Parent, the container that
                    // holds this control.
                    PlaceHolder plcChildApp = Parent.FindControl("plcChildApp" + sub) as PlaceHolder;
                    Label lblChildAppTitle = Parent.FindControl("lblChildAppTitle" + sub) as Label;
                    UpdatePanel upChildApp = Parent.FindControl("upChildApp" + sub) as UpdatePanel;

                    // lblChildAppTitle and upChildApp are expected to exist whenever the
                    // placeholder does, as they are used without null checks.
                    if (plcChildApp != null)
                    {
                        // Clearing first leaves exactly one child control in the placeholder.
                        plcChildApp.Controls.Clear();
                        plcChildApp.Controls.Add(sr);
                        lblChildAppTitle.Text = o.surface;
                        sr.ReloadControl(ChildAppItem, ChildIsView, ChildIsNew, true);
                        upChildApp.Update();
                        // Refreshes the grid that lists the child surface's items.
                        BindChildGrid(ChildAppItem.surfaceId);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens an existing child item in the modal editor when its surface's grid edit type is Modal;
    /// other edit types and itemId of 0 or less do nothing. Unlike the other methods it has no
    /// catch, so data or cast failures propagate to the caller.
    /// </summary>
    private void PersistChildEdit(int itemId)
    {
        if (itemId > 0)
        {
            ArrayList items = (ArrayList)xData.GetTypedByCriteriaSpecific("recId",
                                                typeof(oSurfaceItem),
                                                "recId",
                                                itemId.ToString(),
                                                "", "pal_", false);

            foreach (oSurfaceItem item in items)
            {
                // Every grid-option record of the item's surface is checked, so several Modal
                // records run the load once per record.
                ArrayList editTypes = (ArrayList)xData.GetTypedByCriteriaSpecific("recId",
                                                typeof(oSurfaceGridOptions), "surfaceId",
                                                item.surfaceId.ToString(),
                                                "", "pal_", false);

                foreach (oSurfaceGridOptions gridOptions in editTypes)
                {
                    switch ((pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), gridOptions.surfaceGridEditTypeId))
                    {
                        case pNums.SurfaceGridEditType.Modal:
                            ArrayList surface = (ArrayList)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", item.surfaceId.ToString(), "", "pal_", false);

                            foreach (oSurface o in surface)
                            {
                                if (!File.Exists(Server.MapPath(surfacePath + o.name + ".ascx")))
                                    this.BuildControl(o);

                                ISurfaceBase sr = (ISurfaceBase)LoadControl(surfacePath + o.name + ".ascx");
                                // Same id scheme as PersistChildApp, e.g. "abc42".
                                sr.ID = o.name + item.recId;

                                sr.SurfaceApp = o; sr.ParentSurfaceItemId = SurfaceAppItemId;
                                sr.ParentSurfaceId = SurfaceApp.recId;
                                sr.SurfaceAppItem = item; sr.SurfaceAppItemId = item.recId;
                                sr.IsChildSurface = true;
                                Panel pnlSurfaceFieldModal = (Panel)sr.FindControl("pnlSurfaceFieldModal");
                                if (pnlSurfaceFieldModal != null)
                                    pnlSurfaceFieldModal.Visible = false;

                                string sub = string.Empty;
                                if (IsChildSurface)
                                {
                                    sub = "Sub";
                                    sr.IsSubChildSurface = true;
                                }

                                PlaceHolder plcChildApp = Parent.FindControl("plcChildApp" + sub) as PlaceHolder;
                                Label lblChildAppTitle = Parent.FindControl("lblChildAppTitle" + sub) as Label;
                                UpdatePanel upChildApp = Parent.FindControl("upChildApp" + sub) as UpdatePanel;

                                if (plcChildApp != null)
                                {
                                    plcChildApp.Controls.Clear();
                                    plcChildApp.Controls.Add(sr);
                                    lblChildAppTitle.Text = o.surface;
                                    // Storing the item and setting both flags to false puts the
                                    // child in edit mode; PersistChildApp rebuilds the child from
                                    // these same values.
                                    ChildAppItem = item;
                                    ChildIsView = false;
                                    ChildIsNew = false;
                                    // The last argument is false here, whereas PersistChildApp
                                    // passes true.
                                    sr.ReloadControl(ChildAppItem, ChildIsView, ChildIsNew, false);
                                    upChildApp.Update();
                                }
                                // Opens the Bootstrap modal "#modChildApp" or "#modChildAppSub"
                                // after the response loads; the script is registered even when no
                                // placeholder was found, and the fixed key keeps only one
                                // registration per page type.
                                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myChildAppEdit", "$('#modChildApp" + sub + "').modal();", true);
                            }
                            break;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Returns the formatted running total for a grid column. TryGetValue sets sumFor to 0 for an
    /// unknown field, so it shows as zero, e.g. "0.00" with format "N2".
    /// </summary>
    protected string getTotalFor(string field, string formatString)
    {
        decimal sumFor = 0;
        SurfaceGridTotals.TryGetValue(field, out sumFor);

        return sumFor.ToString(formatString);
    }


    /// <summary>
    /// Returns the formatted average for a column, again 0 for an unknown field.
    /// </summary>
    protected string getAverageFor(string field, string formatString)
    {
        decimal averageFor = 0;

        SurfaceGridAverages.TryGetValue(field, out averageFor);
        return averageFor.ToString(formatString);
    }

    /// <summary>
    /// Adds each row's value of every total field to SurfaceGridTotals, then sets each average to
    /// its field's total divided by the row count. Totals are added onto whatever the dictionary
    /// already holds, not reset here.
    /// </summary>
    private void sumDataTable(DataTable dt)
    {
        try
        {
            // An empty table changes neither totals nor averages, which also avoids dividing by
            // zero.
            if (dt.Rows.Count > 0)
            {
                // Keys are copied to a list first because changing dictionary values while
                // enumerating its Keys collection throws.
                List<string> sumFields = new List<string>(SurfaceGridTotals.Keys);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Fields missing from the table and null cells are skipped; a non-numeric
                    // value makes Convert.ToDecimal throw, which the catch handles.
                    foreach (string field in sumFields)
                        if (dt.Columns.Contains(field) && dt.Rows[i][field] != DBNull.Value)
                            SurfaceGridTotals[field] += Convert.ToDecimal(dt.Rows[i][field]);

                }

                // Each average field is read from SurfaceGridTotals, so it must also be a totals
                // key, or the lookup throws.
                List<string> averages = new List<string>(SurfaceGridAverages.Keys);
                // The divisor counts null rows too, e.g. values 10, null and 20 give total 30 and
                // average 30 / 3 = 10.
                foreach (string field in averages)
                    SurfaceGridAverages[field] = SurfaceGridTotals[field] / dt.Rows.Count;

            }
        }
        catch (Exception ex)
        {
            // Same logging and non-ending redirect as the other handlers.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }


    #endregion
}
