/*
 * Adjusts a dynamically built surface control in four ways. It shows or hides patient-detail
 * fields by the patient type held in session, and it binds the per-column compare drop-downs from
 * stored surface data. It loads a child surface control into the parent's child-app placeholder,
 * either to show it again or to open it for popup editing. It also accumulates grid column totals
 * and averages, which the getTotalFor and getAverageFor helpers read. A child surface's .ascx file
 * is generated by BuildControl when it does not yet exist, and is then loaded, given its parent
 * ids and refreshed through its update panel. Most methods log failures with HandleException and
 * redirect to /error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Reflection;
using Telerik.Web.UI;
using System.IO;
using System.Drawing.Configuration;
using framework_business;



public partial class controls_surface_custom_ExaminationAuthoringandModeration_view : framework_business.ISurfaceBase
{
    /// <summary>
    /// Shows or hides patient fields by patient type. Nothing changes when the "PatientType"
    /// session value is absent.
    /// </summary>
    private void SetCustomVisible()
    {
        try
        {
            if (framework_library.utils.verifySession("PatientType"))
            {
                // Both flags come from the same session value, so at most one is true. Any other
                // patient type leaves both false and hides every control listed below. A
                // non-numeric session value throws, and the catch block handles it.
                bool isAdult = Convert.ToInt32(Session["PatientType"].ToString()) == (int)framework_business.pNums.PatientType.ADULT_PATIENT;
                bool isBaby = Convert.ToInt32(Session["PatientType"].ToString()) == (int)framework_business.pNums.PatientType.BABY_PATIENT;

                // Each lookup is null-checked, so a surface that lacks one of these field ids is
                // skipped silently instead of failing.
                Control ctrl;
                //Regular Patient
                ctrl = FindControl("srtPatientInformation_PatientDetails_IDPassportNumber"); if (ctrl != null) ctrl.Visible = isAdult;
                ctrl = FindControl("srtPatientInformation_PatientDetails_TelephoneH"); if (ctrl != null) ctrl.Visible = isAdult;
                ctrl = FindControl("srtPatientInformation_PatientDetails_TelephoneW"); if (ctrl != null) ctrl.Visible = isAdult;
                ctrl = FindControl("srtPatientInformation_PatientDetails_EmailAddress"); if (ctrl != null) ctrl.Visible = isAdult;
                ctrl = FindControl("srtPatientInformation_PatientDetails_NumberofChildren"); if (ctrl != null) ctrl.Visible = isAdult;
                ctrl = FindControl("srtPatientInformation_PatientDetails_AgesofChildren"); if (ctrl != null) ctrl.Visible = isAdult;
                ctrl = FindControl("srtPatientInformation_PatientDetails_EmployerName"); if (ctrl != null) ctrl.Visible = isAdult;
                ctrl = FindControl("srtPatientInformation_PatientDetails_Occupation"); if (ctrl != null) ctrl.Visible = isAdult;
                //Adult VS Baby
                ctrl = FindControl("srtPatientInformation_PatientDetails_Age"); if (ctrl != null) ctrl.Visible = isBaby;
                ctrl = FindControl("srtPatientInformation_PatientDetails_BirthHeightcm"); if (ctrl != null) ctrl.Visible = isBaby;
                ctrl = FindControl("srtPatientInformation_PatientDetails_BirthWeightkg"); if (ctrl != null) ctrl.Visible = isBaby;
                ctrl = FindControl("srtPatientInformation_PatientDetails_CurrentHeightcm"); if (ctrl != null) ctrl.Visible = isBaby;
                ctrl = FindControl("srtPatientInformation_PatientDetails_CurrentWeightkg"); if (ctrl != null) ctrl.Visible = isBaby;
                ctrl = FindControl("srtPatientInformation_PatientDetails_Placeholder"); if (ctrl != null) ctrl.Visible = isBaby;
                //Family detail section
                ctrl = FindControl("divfPatientInformation_MotherDetails"); if (ctrl != null) ctrl.Visible = isBaby;
                ctrl = FindControl("divfPatientInformation_FatherDetails"); if (ctrl != null) ctrl.Visible = isBaby;
                ctrl = FindControl("divfPatientInformation_SpouseDetailsifapplicable"); if (ctrl != null) ctrl.Visible = isAdult;
                //Person responsible for account payment
                ctrl = FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromPatient"); if (ctrl != null) ctrl.Visible = isAdult;
                ctrl = FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromSpouse"); if (ctrl != null) ctrl.Visible = isAdult;
                ctrl = FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromMother"); if (ctrl != null) ctrl.Visible = isBaby;
                ctrl = FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromFather"); if (ctrl != null) ctrl.Visible = isBaby;
                //Emergence contact
                ctrl = FindControl("srtPatientInformation_EmergencyContact_CopyFromSpouse"); if (ctrl != null) ctrl.Visible = isAdult;
                ctrl = FindControl("srtPatientInformation_EmergencyContact_CopyFromMother"); if (ctrl != null) ctrl.Visible = isBaby;
                ctrl = FindControl("srtPatientInformation_EmergencyContact_CopyFromFather"); if (ctrl != null) ctrl.Visible = isBaby;

                // The update panels are refreshed so a partial postback re-renders the changed
                // visibility. Each cast assumes the found control is an UpdatePanel; any other
                // control type throws into the catch.
                if (FindControl("upPatientInformation_PatientDetails") != null) ((UpdatePanel)FindControl("upPatientInformation_PatientDetails")).Update();
                if (FindControl("upPatientInformation_SpouseDetailsifapplicable") != null) ((UpdatePanel)FindControl("upPatientInformation_SpouseDetailsifapplicable")).Update();
                if (FindControl("upPatientInformation_FatherDetails") != null) ((UpdatePanel)FindControl("upPatientInformation_FatherDetails")).Update();
                if (FindControl("upPatientInformation_MotherDetails") != null) ((UpdatePanel)FindControl("upPatientInformation_MotherDetails")).Update();
                if (FindControl("upPatientInformation_PersonResponsibleforAccountPayment") != null) ((UpdatePanel)FindControl("upPatientInformation_PersonResponsibleforAccountPayment")).Update();
                if (FindControl("upPatientInformation_EmergencyContact") != null) ((UpdatePanel)FindControl("upPatientInformation_EmergencyContact")).Update();
            }
        }
        catch (Exception ex)
        {
            // The redirect passes false for endResponse, so the current request keeps running
            // after the redirect is queued.
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// For each column 1..surface.columnCount, finds that column's compare drop-down in
    /// pnlSurfaceCompare and binds it. For example, column 2 of surface 15 under parent "7" is
    /// "ddlCompare_2__15__7"; with no parent it is "ddlCompare_2__15".
    /// </summary>
    private void BindCompareDropdowns(oSurface surface, string parentSurface = "")
    {
        try
        {
            oSurfaceField filterField = null;

            // Only the first field by sequence that is flagged both as a filter and as comparable
            // is used; the loop breaks after one match.
            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                    "surfaceId,isFilter,isComparable", surface.recId + ",1,1", "sequence", "pal_", false))
            {
                filterField = field;
                break;
            }

            // When the surface has no such field, no drop-down is bound or selected.
            if (filterField != null)
            {
                for (int i = 1; i <= surface.columnCount; i++)
                {
                    DropDownList compareddl = null;
                    if (parentSurface != "")
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId.ToString() + "__" + parentSurface) != null)
                        {
                            compareddl = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId.ToString() + "__" + parentSurface);
                        }
                    }
                    else
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId.ToString()) != null)
                        {
                            compareddl = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId.ToString());
                        }
                    }

                    // Inside a child surface, the rows come from sp_GetChildSurfaceData keyed by
                    // this control's own SurfaceApp and ParentSurfaceItemId, not by the surface
                    // argument. Rows are valued by itemID and shown by the filter field's column.
                    if (IsChildSurface)
                    {
                        DataTable dt = new DataTable();
                        List<framework_library.oDynamicParam> paramList = new List<framework_library.oDynamicParam>();
                        framework_library.oDynamicParam param = new framework_library.oDynamicParam();
                        param.paramDisplayName = "SurfaceID";
                        param.paramObject = this.SurfaceApp.recId;
                        paramList.Add(param);

                        framework_library.oDynamicParam param2 = new framework_library.oDynamicParam();
                        param2.paramDisplayName = "ParentSurfaceItemId";
                        param2.paramObject = this.ParentSurfaceItemId;
                        paramList.Add(param2);

                        dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", paramList, "pal_", false);
                        compareddl.DataSource = dt;
                        compareddl.DataValueField = "itemID";
                        compareddl.DataTextField = filterField.surfaceFieldName;
                        if (filterField.surfaceFieldTypeId == (int)framework_business.pNums.FieldType.DATE)
                        {
                            // For a date filter field, an expression column converts the filter
                            // column to DateTime, so the dd/MM/yyyy format string applies to a
                            // real date.
                            dt.Columns.Add("dateField", typeof(DateTime), filterField.surfaceFieldName);
                            compareddl.DataTextField = "dateField";
                            compareddl.DataTextFormatString = "{0:dd/MM/yyyy}";
                        }
                    }
                    else if (parentSurface != "")
                    {
                        // With a parent surface, the rows are the child rows of the current item
                        // for the given surface. When SurfaceAppItem is null, no data source is
                        // set, but DataBind and the selection below still run.
                        if (this.SurfaceAppItem != null)
                        {
                            DataTable dt = new DataTable();
                            List<framework_library.oDynamicParam> paramList = new List<framework_library.oDynamicParam>();
                            framework_library.oDynamicParam param = new framework_library.oDynamicParam();
                            param.paramDisplayName = "SurfaceID";
                            param.paramObject = surface.recId;
                            paramList.Add(param);

                            framework_library.oDynamicParam param2 = new framework_library.oDynamicParam();
                            param2.paramDisplayName = "ParentSurfaceItemId";
                            param2.paramObject = this.SurfaceAppItem.recId;
                            paramList.Add(param2);

                            dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", paramList, "pal_", false);
                            compareddl.DataSource = dt;
                            compareddl.DataValueField = "itemID";
                            compareddl.DataTextField = filterField.surfaceFieldName;
                            if (filterField.surfaceFieldTypeId == (int)framework_business.pNums.FieldType.DATE)
                            {
                                dt.Columns.Add("dateField", typeof(DateTime), filterField.surfaceFieldName);
                                compareddl.DataTextField = "dateField";
                                compareddl.DataTextFormatString = "{0:dd/MM/yyyy}";
                            }
                        }
                    }
                    else
                    {
                        // At the top level, the drop-down lists every stored value of the filter
                        // field for this surface, valued by surfaceItemId. The text column depends
                        // on the field type; other types leave DataTextField unset.
                        ArrayList surfaceitems = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID", surface.recId.ToString() + "," + filterField.recId.ToString(), "", "pal_", false);
                        compareddl.DataSource = surfaceitems;
                        compareddl.DataValueField = "surfaceItemId";

                        switch ((framework_business.pNums.FieldType)Enum.ToObject(typeof(framework_business.pNums.FieldType), filterField.surfaceFieldTypeId))
                        {
                            case framework_business.pNums.FieldType.TEXT:
                                compareddl.DataTextField = "surfaceFieldValueChar";
                                break;
                            case framework_business.pNums.FieldType.DATE:
                                compareddl.DataTextField = "surfaceFieldValueDate";
                                compareddl.DataTextFormatString = "{0:dd/MM/yyyy}";
                                break;
                            default://including ddlstring, ddlnumeric
                                break;
                        }
                    }
                    // The default selection gives column i item i-1, capped at index 3 and limited
                    // by the item count. For example, column 4 with 5 items selects index 3, and
                    // column 3 with only 2 items selects index 1. Column 1 keeps the first item.
                    // The change handler is called directly so each column loads its comparison
                    // without any user action.
                    compareddl.DataBind();

                    if (i > 3 && compareddl.Items.Count > 3)
                    {
                        compareddl.SelectedIndex = 3;
                        ddlCompare_SelectedIndexChanged(compareddl, EventArgs.Empty);
                    }
                    else if (i > 2 && compareddl.Items.Count > 2)
                    {
                        compareddl.SelectedIndex = 2;
                        ddlCompare_SelectedIndexChanged(compareddl, EventArgs.Empty);
                    }
                    else if (i > 1 && compareddl.Items.Count > 1)
                    {
                        compareddl.SelectedIndex = 1;
                        ddlCompare_SelectedIndexChanged(compareddl, EventArgs.Empty);
                    }
                    else
                        ddlCompare_SelectedIndexChanged(compareddl, EventArgs.Empty);
                }
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Recreates the child surface control for ChildAppItem, using the stored ChildIsView,
    /// ChildIsNew and ChildIsClone flags. It places the control in the parent's child-app
    /// placeholder, reloads it and rebinds the child grid. Nothing happens when ChildAppItem is
    /// null.
    /// </summary>
    private void PersistChildApp()
    {
        try
        {
            if (this.ChildAppItem != null)
            {
                foreach (oSurface surfaceChild in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", this.ChildAppItem.surfaceId.ToString(), "", "pal_", false))
                {
                    // LoadControl needs the .ascx file on disk, so a missing control is generated
                    // first from the surface definition.
                    if (!File.Exists(Server.MapPath(surfacePath + surfaceChild.name + ".ascx")))
                    {
                        BuildControl(surfaceChild);
                    }

                    ISurfaceBase child = (ISurfaceBase)LoadControl(surfacePath + surfaceChild.name + ".ascx");

                    // The ID joins the surface name and the item recId, for example "Visit" and 42
                    // give "Visit42". The same item gets the same ID each time, which ASP.NET
                    // needs to match view state and postback events to a dynamic control.
                    child.ID = surfaceChild.name + this.ChildAppItem.recId;
                    child.SurfaceApp = surfaceChild;
                    child.ParentSurfaceItemId = this.SurfaceAppItemId;
                    child.ParentSurfaceId = this.SurfaceApp.recId;
                    child.SurfaceAppItem = this.ChildAppItem;
                    child.SurfaceAppItemId = this.ChildAppItem.recId;
                    child.IsClone = this.ChildIsClone;
                    child.IsChildSurface = true;
                    // The child's own field modal is hidden, so only the parent's modal is shown.
                    Panel surfaceFieldModal = (Panel)child.FindControl("pnlSurfaceFieldModal");
                    if (surfaceFieldModal != null)
                        surfaceFieldModal.Visible = false;

                    string tabMenu = string.Empty;
                    // When this control is itself a child, the "Sub" placeholder, title and update
                    // panel are used, so a second-level child does not replace the first-level
                    // one.
                    if (this.IsChildSurface)
                    {
                        tabMenu = "Sub";
                        child.IsSubChildSurface = true;
                    }

                    PlaceHolder childAppPlaceholder = (PlaceHolder)this.Parent.FindControl("plcChildApp" + tabMenu);
                    Label childAppTitle = (Label)this.Parent.FindControl("lblChildAppTitle" + tabMenu);
                    UpdatePanel childAppUp = (UpdatePanel)this.Parent.FindControl("upChildApp" + tabMenu);
                    if (childAppPlaceholder != null)
                    {
                        // The placeholder is cleared before the add, so it holds only this one
                        // child.
                        childAppPlaceholder.Controls.Clear();
                        childAppPlaceholder.Controls.Add(child);
                        childAppTitle.Text = surfaceChild.surface;

                        // ReloadControl runs after the child is added to the placeholder, so the
                        // child is already part of the control tree when it reloads.
                        child.ReloadControl(this.ChildAppItem, this.ChildIsView, this.ChildIsNew, true);

                        childAppUp.Update();

                        // Rebinds the grid of child rows for the child's surface so it matches the
                        // reloaded item.
                        BindChildGrid(ChildAppItem.surfaceId);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens an existing child item for editing in a modal, but only for surfaces whose grid
    /// options use the POPUP edit type; other edit types do nothing. Nothing happens when itemId is
    /// zero or negative. Unlike the other methods, this one has no try/catch, so failures reach the
    /// caller.
    /// </summary>
    private void PersistChildEdit(int itemId)
    {
        if (itemId > 0)
        {
            foreach (oSurfaceItem childitem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                foreach (oSurfaceGridOptions surfaceOption in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childitem.surfaceId.ToString(), "", "pal_", false))
                {
                    switch ((framework_business.pNums.SurfaceGridEditType)Enum.ToObject(typeof(framework_business.pNums.SurfaceGridEditType), surfaceOption.surfaceGridEditTypeId))
                    {
                        case framework_business.pNums.SurfaceGridEditType.POPUP:
                            foreach (oSurface childSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", childitem.surfaceId.ToString(), "", "pal_", false))
                            {
                                if (!File.Exists(Server.MapPath(surfacePath + childSurface.name + ".ascx")))
                                {
                                    BuildControl(childSurface);
                                }

                                ISurfaceBase child = (ISurfaceBase)LoadControl(surfacePath + childSurface.name + ".ascx");

                                child.ID = childSurface.name + childitem.recId;
                                child.SurfaceApp = childSurface;
                                child.ParentSurfaceItemId = this.SurfaceAppItemId;
                                child.ParentSurfaceId = this.SurfaceApp.recId;
                                child.SurfaceAppItem = childitem;
                                child.SurfaceAppItemId = childitem.recId;
                                child.IsChildSurface = true;
                                Panel surfaceFieldModal = (Panel)child.FindControl("pnlSurfaceFieldModal");
                                if (surfaceFieldModal != null)
                                    surfaceFieldModal.Visible = false;

                                string tabMenu = string.Empty;
                                if (this.IsChildSurface)
                                {
                                    tabMenu = "Sub";
                                    child.IsSubChildSurface = true;
                                }

                                PlaceHolder childAppPlaceholder = (PlaceHolder)this.Parent.FindControl("plcChildApp" + tabMenu);
                                Label childAppTitle = (Label)this.Parent.FindControl("lblChildAppTitle" + tabMenu);
                                UpdatePanel childAppUp = (UpdatePanel)this.Parent.FindControl("upChildApp" + tabMenu);
                                if (childAppPlaceholder != null)
                                {
                                    childAppPlaceholder.Controls.Clear();
                                    childAppPlaceholder.Controls.Add(child);
                                    childAppTitle.Text = childSurface.surface;
                                    // Stores the item and sets the view and new flags to false, so
                                    // that later calls to PersistChildApp rebuild this same child
                                    // in edit mode.
                                    this.ChildAppItem = childitem;
                                    this.ChildIsView = false;
                                    this.ChildIsNew = false;

                                    child.ReloadControl(this.ChildAppItem, this.ChildIsView, this.ChildIsNew, false);

                                    childAppUp.Update();
                                }
                                // Registers script that opens the modChildApp or modChildAppSub
                                // modal. It is registered even when no placeholder was found.
                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myChildAppEdit", "$('#modChildApp" + tabMenu + "').modal();", true);
                            }
                            break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns the running total for a grid column formatted with formatString. A field with no
    /// entry yields zero, formatted the same way.
    /// </summary>
    protected string getTotalFor(string field, string formatString)
    {
        decimal total;
        total = 0;
        SurfaceGridTotals.TryGetValue(field, out total);
        return total.ToString(formatString);
    }
    /// <summary>
    /// Same as getTotalFor, but reads the averages that sumDataTable computed.
    /// </summary>
    protected string getAverageFor(string field, string formatString)
    {
        decimal average;
        average = 0;
        SurfaceGridAverages.TryGetValue(field, out average);
        return average.ToString(formatString);
    }


    /// <summary>
    /// Adds each row's value into SurfaceGridTotals for every key that is also a column in the
    /// table, skipping DBNull cells. Totals accumulate onto their existing values; they are not
    /// reset here. The keys are copied to a list first, because setting dictionary values while
    /// enumerating its Keys throws InvalidOperationException.
    /// </summary>
    private void sumDataTable(DataTable dt)
    {
        try
        {
            // An empty table leaves totals and averages unchanged, which also keeps the division
            // below from dividing by zero.
            if (dt.Rows.Count > 0)
            {
                var columnNames = new List<string>(SurfaceGridTotals.Keys);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    foreach (string key in columnNames)
                        if (dt.Columns.Contains(key) && dt.Rows[i][key] != DBNull.Value)
                            SurfaceGridTotals[key] += Convert.ToDecimal(dt.Rows[i][key]);
                }

                // Each average is the accumulated total divided by the row count, with null rows
                // included in the count. For example, a total of 30 over 4 rows, one of them null,
                // gives 7.5. Every average key must also be a totals key, or the lookup throws.
                var averageNames = new List<string>(SurfaceGridAverages.Keys);
                foreach (string key in averageNames)
                    SurfaceGridAverages[key] = SurfaceGridTotals[key] / dt.Rows.Count;
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
