/*
 * Fills the subject view control from one surface item, shows or hides patient fields by the
 * patient type held in session, fills the compare dropdowns, and loads child surface controls into
 * containers on the parent. PopulateSurfaceViewCustom drives the view: it sets group and
 * edit-button visibility, binds the subject labels and dropdown states, binds each child grid,
 * then calls SetCustomVisible last and refreshes upSurface. A child grid may hand off to
 * BindCompareDropdowns, or to EditChild and through it PersistChildEdit. PersistChildEdit stores
 * the chosen item in ChildAppItem, ChildIsView and ChildIsNew, which PersistChildApp reads to load
 * the same child control again. Grid totals and averages are ViewState-backed dictionaries that
 * sumDataTable fills and getTotalFor and getAverageFor read. Most methods log an exception and
 * redirect to /error with false, so the request is not ended there.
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
using System.Collections.Generic;
using framework_library;
using framework_business;
using System.Reflection;

public partial class controls_surface_custom_SubjectManagement_view : ISurfaceBase
{
    /// <summary>
    /// Shows adult-only fields when the session patient type is Adult and child-only fields when it
    /// is Child. Any other value hides both sets, and a missing session value leaves every control
    /// as it was.
    /// </summary>
    private void SetCustomVisible()
    {
        try
        {
            // Convert.ToInt32 throws on a non-numeric session value, and the catch below then logs
            // it and redirects.
            if (utils.verifySession("PatientType"))
            {
                // The two flags are exclusive, so each control below gets exactly one of them, and
                // a lookup that finds nothing is skipped without error.
                bool isAdult = Convert.ToInt32(Session["PatientType"].ToString()) == (int)pNums.PatientTypes.Adult;
                bool isChild = Convert.ToInt32(Session["PatientType"].ToString()) == (int)pNums.PatientTypes.Child;

                // SECTION A: Patient Details
                Control c = FindControl("srtPatientInformation_PatientDetails_IDPassportNumber");
                if (c != null) c.Visible = isAdult;

                c = FindControl("srtPatientInformation_PatientDetails_TelephoneH");
                if (c != null) c.Visible = isAdult;

                c = FindControl("srtPatientInformation_PatientDetails_TelephoneW");
                if (c != null) c.Visible = isAdult;

                c = FindControl("srtPatientInformation_PatientDetails_EmailAddress");
                if (c != null) c.Visible = isAdult;

                c = FindControl("srtPatientInformation_PatientDetails_NumberofChildren");
                if (c != null) c.Visible = isAdult;

                c = FindControl("srtPatientInformation_PatientDetails_AgesofChildren");
                if (c != null) c.Visible = isAdult;

                c = FindControl("srtPatientInformation_PatientDetails_EmployerName");
                if (c != null) c.Visible = isAdult;

                c = FindControl("srtPatientInformation_PatientDetails_Occupation");
                if (c != null) c.Visible = isAdult;

                // Age and the birth and current size fields are the child counterparts of the
                // adult contact and work fields above.
                c = FindControl("srtPatientInformation_PatientDetails_Age");
                if (c != null) c.Visible = isChild;

                c = FindControl("srtPatientInformation_PatientDetails_BirthHeightcm");
                if (c != null) c.Visible = isChild;

                c = FindControl("srtPatientInformation_PatientDetails_BirthWeightkg");
                if (c != null) c.Visible = isChild;

                c = FindControl("srtPatientInformation_PatientDetails_CurrentHeightcm");
                if (c != null) c.Visible = isChild;

                c = FindControl("srtPatientInformation_PatientDetails_CurrentWeightkg");
                if (c != null) c.Visible = isChild;

                c = FindControl("srtPatientInformation_PatientDetails_Placeholder");
                if (c != null) c.Visible = isChild;

                // SECTION B: Family History
                c = FindControl("divfPatientInformation_MotherDetails");
                // Mother and father blocks go with a child and the spouse block with an adult,
                // matching the copy-from buttons in sections C and D.
                if (c != null) c.Visible = isChild;

                c = FindControl("divfPatientInformation_FatherDetails");
                if (c != null) c.Visible = isChild;

                c = FindControl("divfPatientInformation_SpouseDetailsifapplicable");
                if (c != null) c.Visible = isAdult;

                // SECTION C: Person responsible for account payment
                c = FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromPatient");
                if (c != null) c.Visible = isAdult;

                c = FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromSpouse");
                if (c != null) c.Visible = isAdult;

                c = FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromMother");
                if (c != null) c.Visible = isChild;

                c = FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromFather");
                if (c != null) c.Visible = isChild;

                // SECTION D: Emergency Contact
                c = FindControl("srtPatientInformation_EmergencyContact_CopyFromSpouse");
                if (c != null) c.Visible = isAdult;

                c = FindControl("srtPatientInformation_EmergencyContact_CopyFromMother");
                if (c != null) c.Visible = isChild;

                c = FindControl("srtPatientInformation_EmergencyContact_CopyFromFather");
                if (c != null) c.Visible = isChild;

                // Update patients panel
                if (FindControl("upPatientInformation_PatientDetails") != null) ((UpdatePanel)FindControl("upPatientInformation_PatientDetails")).Update();
                // Each panel is refreshed only if found, and the found control is cast to
                // UpdatePanel, so a control with that ID of another type throws into the catch.
                if (FindControl("upPatientInformation_SpouseDetailsifapplicable") != null) ((UpdatePanel)FindControl("upPatientInformation_SpouseDetailsifapplicable")).Update();
                if (FindControl("upPatientInformation_FatherDetails") != null) ((UpdatePanel)FindControl("upPatientInformation_FatherDetails")).Update();
                if (FindControl("upPatientInformation_MotherDetails") != null) ((UpdatePanel)FindControl("upPatientInformation_MotherDetails")).Update();
                if (FindControl("upPatientInformation_PersonResponsibleforAccountPayment") != null) ((UpdatePanel)FindControl("upPatientInformation_PersonResponsibleforAccountPayment")).Update();
                if (FindControl("upPatientInformation_EmergencyContact") != null) ((UpdatePanel)FindControl("upPatientInformation_EmergencyContact")).Update();
            }
        }
        catch (Exception ex)
        {
            // Redirect with false does not end the response, so the page lifecycle goes on after
            // this handler returns.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// For each compare column 1 to surface.columnCount, binds the dropdown named
    /// ddlCompare_{i}__{surfaceRecId}, with __{parentSurface} appended when parentSurface is given,
    /// to the items of the surface. It then picks a default item and runs the change handler so the
    /// column shows data.
    /// </summary>
    private void BindCompareDropdowns(oSurface surface, string parentSurface = "")
    {
        try
        {
            //Get the name field for the surface.
            oSurfaceField labelField = null;
            // Only the first field in sequence order that is both filter and comparable is used;
            // it becomes the dropdown's display text.
            foreach (oSurfaceField item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter,isComparable", surface.recId + ",1,1", "sequence"))
            {
                labelField = item;
                break;
            }

            // With no such field nothing is bound, and the dropdowns keep what they held.
            if (labelField != null)
            {
                for (int i = 1; i <= surface.columnCount; i++)
                {
                    DropDownList ddlCompare = null;
                    // Every dropdown from 1 to columnCount must exist in pnlSurfaceCompare; a
                    // missing one leaves ddlCompare null and the first use below throws into the
                    // catch.
                    if (parentSurface != "")
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + i + "__" + surface.recId + "__" + parentSurface)!=null)
                            ddlCompare = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i + "__" + surface.recId + "__" + parentSurface);
                    }
                    else
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + i + "__" + surface.recId) !=null)
                            ddlCompare = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i + "__" + surface.recId);
                    }
                    // Inside a child surface the rows come from sp_GetChildSurfaceData, keyed by
                    // this control's own SurfaceApp and ParentSurfaceItemId, not by the surface
                    // argument.
                    if (IsChildSurface)
                    {
                        DataTable dt = new DataTable();
                        List<oDynamicParam> parameters = new List<oDynamicParam>();
                        oDynamicParam prm = new oDynamicParam();
                        prm.paramDisplayName = "SurfaceID";
                        prm.paramObject = this.SurfaceApp.recId;
                        parameters.Add(prm);

                        oDynamicParam prm2 = new oDynamicParam();
                        prm2.paramDisplayName = "ParentSurfaceItemId";
                        prm2.paramObject = this.ParentSurfaceItemId;
                        parameters.Add(prm2);

                        dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", parameters);

                        // Values are the itemID column and the text is the column named after the
                        // label field.
                        ddlCompare.DataSource = dt;
                        ddlCompare.DataValueField = "itemID";
                        ddlCompare.DataTextField = labelField.surfaceFieldName;
                        if (labelField.surfaceFieldTypeId == (int)pNums.FieldType.date)
                        {
                            // A DateTime expression column copies the label column so the
                            // dd/MM/yyyy format string can apply; the format has no effect on a
                            // string column.
                            dt.Columns.Add("dateField", typeof(DateTime), labelField.surfaceFieldName);
                            ddlCompare.DataTextField = "dateField";
                            ddlCompare.DataTextFormatString = "{0:dd/MM/yyyy}";
                        }
                    }
                    else
                    {
                        // From a parent view the rows are the children of the current
                        // SurfaceAppItem. With no current item no source is set, and DataBind
                        // below binds nothing new.
                        if (parentSurface != "")
                        {
                            if (SurfaceAppItem != null)
                            {
                                DataTable dt = new DataTable();
                                List<oDynamicParam> parameters = new List<oDynamicParam>();
                                oDynamicParam prm = new oDynamicParam();
                                prm.paramDisplayName = "SurfaceID";
                                prm.paramObject = surface.recId;
                                parameters.Add(prm);

                                oDynamicParam prm2 = new oDynamicParam();
                                prm2.paramDisplayName = "ParentSurfaceItemId";
                                prm2.paramObject = SurfaceAppItem.recId;
                                parameters.Add(prm2);
                                dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", parameters);

                                ddlCompare.DataSource = dt;
                                ddlCompare.DataValueField = "itemID";
                                ddlCompare.DataTextField = labelField.surfaceFieldName;
                                if (labelField.surfaceFieldTypeId == (int)pNums.FieldType.date)
                                {
                                    dt.Columns.Add("dateField", typeof(DateTime), labelField.surfaceFieldName);
                                    ddlCompare.DataTextField = "dateField";
                                    ddlCompare.DataTextFormatString = "{0:dd/MM/yyyy}";
                                }
                            }
                        }
                        else
                        {
                            // For a top-level surface the rows are the stored values of the label
                            // field itself, one per item, with surfaceItemId as the value.
                            ArrayList nItems = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID", surface.recId.ToString() + "," + labelField.recId.ToString());
                            ddlCompare.DataSource = nItems;
                            ddlCompare.DataValueField = "surfaceItemId";
                            // Only short text and date fields choose a text column; any other type
                            // leaves DataTextField as it was.
                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), labelField.surfaceFieldTypeId))
                            {
                                case pNums.FieldType.shortText:
                                        ddlCompare.DataTextField = "surfaceFieldValueChar";
                                    break;
                                case pNums.FieldType.date:
                                    ddlCompare.DataTextField = "surfaceFieldValueDate";
                                    ddlCompare.DataTextFormatString = "{0:dd/MM/yyyy}";
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    // The chain below selects index min(i, 4, item count) - 1. With columnCount 5
                    // and six items the columns get indices 0, 1, 2, 3, 3, and with two items
                    // column 3 gets index 1. The handler runs in every branch, including index 0.
                    ddlCompare.DataBind();  
                    // Columns past the fourth all repeat the fourth item when enough items exist.
                    if (i > 3 && ddlCompare.Items.Count > 3)
                    {
                        ddlCompare.SelectedIndex = 3;
                        ddlCompare_SelectedIndexChanged(ddlCompare, EventArgs.Empty);
                    }
                    else if (i > 2 && ddlCompare.Items.Count > 2)
                    {
                        ddlCompare.SelectedIndex = 2;
                        ddlCompare_SelectedIndexChanged(ddlCompare, EventArgs.Empty);
                    }
                    else if (i > 1 && ddlCompare.Items.Count > 1)
                    {
                        ddlCompare.SelectedIndex = 1;
                        ddlCompare_SelectedIndexChanged(ddlCompare, EventArgs.Empty);
                    }
                    else
                        ddlCompare_SelectedIndexChanged(ddlCompare, EventArgs.Empty);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

/// <summary>
/// Loads the control of ChildAppItem's surface into the parent's child container, using the item
/// and the ChildIsView and ChildIsNew flags kept from an earlier call such as PersistChildEdit.
/// Nothing happens when ChildAppItem is null.
/// </summary>
private void PersistChildApp()
{
    try
    {
        if (ChildAppItem != null)
        {
            // The criteria is the surface record id, so at most the one surface of the child item
            // is loaded.
            foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", ChildAppItem.surfaceId.ToString()))
            {
                // The .ascx is generated by BuildControl only when the file is missing under
                // surfacePath; LoadControl below needs the file to exist.
                if (!System.IO.File.Exists(Server.MapPath(surfacePath + surface.name + ".ascx")))
                {
                    BuildControl(surface);
                }
                // The loaded control must implement ISurfaceBase, or the cast throws into the
                // catch.
                ISurfaceBase childControl = (ISurfaceBase)LoadControl(surfacePath + surface.name + ".ascx");
                // The ID depends only on the surface name and item id, so loading the same item
                // again gives the same ID.
                childControl.ID = surface.name + ChildAppItem.recId;
                childControl.SurfaceApp = surface;
                childControl.ParentSurfaceItemId = SurfaceAppItemId;
                childControl.ParentSurfaceId = SurfaceApp.recId;
                childControl.SurfaceAppItem = ChildAppItem;
                childControl.SurfaceAppItemId = ChildAppItem.recId;
                childControl.IsClone = ChildIsClone;
                childControl.IsChildSurface = true;
                // The field modal inside the child is hidden, so only the parent's child modal
                // holds the form.
                Panel modal = (Panel)childControl.FindControl("pnlSurfaceFieldModal");
                if (modal != null)
                {
                    modal.Visible = false;
                }
                // When this control is itself a child, its own child goes into the Sub containers,
                // e.g. plcChildAppSub instead of plcChildApp, and is flagged as a sub-child.
                string IDsuffix = string.Empty;
                if (IsChildSurface)
                {
                    IDsuffix = "Sub";
                    childControl.IsSubChildSurface = true;
                }
                // The containers are looked up on the parent control, not inside this one. When
                // the placeholder exists, the label and update panel must exist too, or the lines
                // below throw into the catch.
                PlaceHolder plcHolder = this.Parent.FindControl("plcChildApp" + IDsuffix) as PlaceHolder;
                Label plcChildLabel = this.Parent.FindControl("lblChildAppTitle" + IDsuffix) as Label;
                UpdatePanel plcUpdatePanel = this.Parent.FindControl("upChildApp" + IDsuffix) as UpdatePanel;

                if (plcHolder != null)
                {
                    // Clearing first keeps one child control in the placeholder at a time.
                    plcHolder.Controls.Clear();
                    plcHolder.Controls.Add(childControl);
                    plcChildLabel.Text = surface.surface;
                    // ReloadControl runs after the control is in the placeholder; afterwards the
                    // panel is refreshed and the child grid of the surface is bound again.
                    childControl.ReloadControl(ChildAppItem, ChildIsView, ChildIsNew, true);
                    plcUpdatePanel.Update();
                    BindChildGrid(ChildAppItem.surfaceId);
                }
            }
        }
    }
    catch (Exception ex)
    {
        exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
        Response.Redirect("/error", false);
    }
}

/// <summary>
/// Opens child item itemId for form editing in the child modal when its surface's grid edit type is
/// NameModal; other edit types do nothing here. It has no catch of its own, so errors go to the
/// caller, such as EditChild.
/// </summary>
private void PersistChildEdit(int itemId)
    {
        // Zero or a negative id means no saved item, and nothing is done.
        if (itemId > 0)
        {
            foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString()))
            {
                foreach (oSurfaceGridOptions gridItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceItem.surfaceId.ToString()))
                {
                    // Every grid options row of the surface is checked, and each NameModal row
                    // loads the form again.
                    switch ((pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), gridItem.surfaceGridEditTypeId))
                    {
                        case pNums.SurfaceGridEditType.NameModal:
                            foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceItem.surfaceId.ToString()))
                            {
                                if (!System.IO.File.Exists(Server.MapPath(surfacePath + surface.name + ".ascx")))
                                {
                                    BuildControl(surface);
                                }
                                ISurfaceBase childControl = (ISurfaceBase)LoadControl(surfacePath + surface.name + ".ascx");
                                childControl.ID = surface.name + surfaceItem.recId;
                                childControl.SurfaceApp = surface;
                                childControl.ParentSurfaceItemId = SurfaceAppItemId;
                                childControl.ParentSurfaceId = SurfaceApp.recId;
                                childControl.SurfaceAppItem = surfaceItem;
                                childControl.SurfaceAppItemId = surfaceItem.recId;
                                childControl.IsChildSurface = true;
                                Panel modal = (Panel)childControl.FindControl("pnlSurfaceFieldModal");
                                if (modal != null)
                                {
                                    modal.Visible = false;
                                }
                                string IDsuffix = string.Empty;
                                if (IsChildSurface)
                                {
                                    IDsuffix = "Sub";
                                    childControl.IsSubChildSurface = true;
                                }
                                PlaceHolder plcHolder = this.Parent.FindControl("plcChildApp" + IDsuffix) as PlaceHolder;
                                Label plcChildLabel = this.Parent.FindControl("lblChildAppTitle" + IDsuffix) as Label;
                                UpdatePanel plcUpdatePanel = this.Parent.FindControl("upChildApp" + IDsuffix) as UpdatePanel;

                                if (plcHolder != null)
                                {
                                    plcHolder.Controls.Clear();
                                    plcHolder.Controls.Add(childControl);
                                    plcChildLabel.Text = surface.surface;
                                    // The item and the edit-mode flags are stored so
                                    // PersistChildApp can rebuild the same child control later
                                    // without the item id.
                                    ChildAppItem = surfaceItem;
                                    ChildIsView = false;
                                    ChildIsNew = false;
                                    childControl.ReloadControl(ChildAppItem, ChildIsView, ChildIsNew);
                                    plcUpdatePanel.Update();
                                }

                                // The script opens the modal with the same Sub suffix as the
                                // containers. It is registered even when no placeholder was found,
                                // and the fixed key lets the page register it only once per
                                // request.
                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myChildAppEdit", "$('#modChildApp" + IDsuffix + "').modal();", true);
                            }
                            break;

                        default:
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Formats the stored total of field, or zero when the field has no entry, because TryGetValue
    /// sets total to the default value on a miss.
    /// </summary>
    protected string getTotalFor(string field, string formatString)
    {
        decimal total = 0;
        SurfaceGridTotals.TryGetValue(field, out total);
        return total.ToString(formatString);
    }

    /// <summary>
    /// Formats the stored average of field, with zero for a field that has none, as in getTotalFor.
    /// </summary>
    protected string getAverageFor(string field, string formatString)
    {
        decimal avg = 0;
        SurfaceGridAverages.TryGetValue(field, out avg);
        return avg.ToString(formatString);
    }

    /// <summary>
    /// Adds every row's value of each total field present as a column into SurfaceGridTotals. It
    /// then sets each average key to its total divided by the row count, e.g. rows 10, 20 and 30
    /// give total 60 and average 20.
    /// </summary>
    private void sumDataTable(DataTable dt)
    {
        try
        {
            // An empty table changes nothing, which also avoids dividing by a zero row count.
            if (dt.Rows.Count > 0)
            {
                List<string> totalFields = new List<string>(SurfaceGridTotals.Keys);
                List<string> countFields = new List<string>(SurfaceGridAverages.Keys);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Totals are added to whatever the dictionary already holds, and a total field
                    // that is not a column is skipped. A DBNull cell makes Convert.ToDecimal throw
                    // into the catch.
                    foreach (string totalField in totalFields)
                    {
                        if (dt.Columns.Contains(totalField))
                            SurfaceGridTotals[totalField] += Convert.ToDecimal(dt.Rows[i][totalField]);
                    }
                }
                foreach (string countField in countFields)
                {
                    // Every average key must also be a total key, or the lookup throws into the
                    // catch. The divisor is all rows, including rows whose cell was not summed.
                    SurfaceGridAverages[countField] = SurfaceGridTotals[countField] / dt.Rows.Count;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills the view from _surfaceItem in this order: visibility by access level, the subject
    /// labels, dropdown states, child grids, attachments and notes, and the accordion ids. It then
    /// applies the patient-type visibility and refreshes upSurface.
    /// </summary>
    private void PopulateSurfaceViewCustom(oSurfaceItem _surfaceItem, bool isChild = false)
    {
        try
        {
            // The prefix, the item's surface id as text, is used only in the group container
            // lookup below, e.g. surface 12 and field Name give divv12Name.
            string prefix = "";
            if (isChild)
                prefix = _surfaceItem.surfaceId.ToString();

            DataTable dt = this.MainFieldTable;
            EnumerableRowCollection<DataRow> fieldTable = dt.AsEnumerable();

            // The edit button carries the item id as its command argument.
            btnEdit.CommandArgument = _surfaceItem.recId.ToString();

            oUser user = handler.ReturnUser();
            handler.ReturnSetup(false);
            
            // A non-management user needs userType at least editAccessType. A management user is
            // judged by mimicUserType instead, e.g. with editAccessType 2 a management user with
            // mimicUserType 3 sees the button.
            btnEdit.Visible = ((user.userType >= MainGridOptions.editAccessType && user.userType != (int)pNums.UserTypes.Management) || ((user.mimicUserType >= MainGridOptions.editAccessType && user.userType == (int)pNums.UserTypes.Management)));
            
            string expandButtonsString = "";          
                       
            // Tab dividers and groupings are shown only to users whose type reaches the row's
            // access level.
            foreach (DataRow groupHeads in dt.AsEnumerable().Where(groupHeads => groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.tabDivider) || groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.grouping)).ToList())
            {
                string surfaceFieldName = groupHeads["surfaceFieldName"].ToString();
                int surfaceType = int.Parse(groupHeads["surfaceFieldTypeId"].ToString());

                int accessLevel = 0;
                // An unparsable access level stays 0, so the group is shown to any user type of
                // zero or more.
                int.TryParse(groupHeads["accessLevel"].ToString(), out accessLevel);

                Control divV = pnlSurfaceView.FindControl("divv" + prefix + surfaceFieldName);
                bool isHidden = false;
                bool.TryParse(groupHeads["isHidden"].ToString(), out isHidden);
                // A group flagged hidden, or one with no container, keeps its current visibility.
                if (divV != null && isHidden == false)
                    divV.Visible = user.userType >= accessLevel;
            }

            #region bind page fields
            //Get the entity for the item.

            oSubjectManagement item = new oSubjectManagement();
            // The first published subject entity of the item is used; with none, an empty entity
            // is kept and becomes Entity.
            foreach (oSubjectManagement subject in xData.GetTypedByCriteriaSpecific("recId", typeof(oSubjectManagement), "itemId", _surfaceItem.recId.ToString(), "", "publ_"))
            {
                item = subject;
                break;
            }
            Entity = item;
            // The level is stored as a lookup record id, so its display text is fetched and only
            // the first match is used.
            if (item.Subjects_SubjectDetails_Level.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup level in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", item.Subjects_SubjectDetails_Level.ToString()))
                {
                    lblvSubjects_SubjectDetails_Level.Text = level.display;
                    break;
                }
            }
            // Label renders Text as HTML, so the name and code are encoded first.
            if (item.Subjects_SubjectDetails_SubjectName != string.Empty) lblvSubjects_SubjectDetails_SubjectName.Text = Server.HtmlEncode(item.Subjects_SubjectDetails_SubjectName);
            if (item.Subjects_SubjectDetails_SubjectCode != string.Empty) lblvSubjects_SubjectDetails_SubjectCode.Text = Server.HtmlEncode(item.Subjects_SubjectDetails_SubjectCode);
            #endregion

            #region relationalDropdownsHandling
            //First set readonly for dependent rel dropdowns.
            foreach (DataRow relFlds in fieldTable.Where(relFlds => relFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.relationalDropdown)).ToList())
            {
                // relationalFields is passed as the recId criteria. Each control dropdown it names
                // has its state set with this relational field row, before the pass over all
                // control dropdowns below.
                string relFieldStr = relFlds["relationalFields"].ToString();
                foreach (oSurfaceField relField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", relFieldStr))
                {
                    if (relField.surfaceFieldTypeId == (int)pNums.FieldType.controlDropdown)
                    {
                        SetSurfaceControlState(_surfaceItem, relFlds, relField);
                    }
                }
            }
            //First set the readonly for all control dropdowns.
            foreach (DataRow ctrlFlds in fieldTable.Where(ctrlFlds => ctrlFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.controlDropdown)).ToList())
            {
                // Each control dropdown's own state is then set with no relational field.
                SetSurfaceControlState(_surfaceItem, ctrlFlds, null);
            }
            #endregion

            #region bindGridChild
            // Each grid field lists the rows of a child surface named by relationalSurface, capped
            // by the number in relationalValues.
            foreach (DataRow grids in fieldTable.Where(grids => grids.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.grid)).ToList())
            {
                bool isControlled = false;
                bool isReadonly = false;
                bool.TryParse(grids["isControlled"].ToString(), out isControlled);
                bool.TryParse(grids["isReadOnly"].ToString(), out isReadonly);

                // int.Parse throws on a row with a missing or non-numeric surfaceId, ending the
                // whole method in the catch.
                int surfaceId = int.Parse(grids["surfaceId"].ToString());
                string surfaceFieldName = grids["surfaceFieldName"].ToString();
                string relationalSurface = grids["relationalSurface"].ToString();
                string relationalValues = grids["relationalValues"].ToString();
                bool defaultToCurrent = false;
                bool.TryParse(grids["defaultToCurrent"].ToString(), out defaultToCurrent);
                bool isComparable = false;
                bool.TryParse(grids["isComparable"].ToString(), out isComparable);

                // All panel lookups use the plain field name, without the child prefix used for
                // the group containers.
                HtmlGenericControl divV = (HtmlGenericControl)pnlSurfaceView.FindControl("divv" + surfaceFieldName);

                Panel pnlSurfaceGrid = null;
                if (pnlSurfaceView.FindControl("pnlSurfaceGrid_v0_" + surfaceFieldName) != null)
                    pnlSurfaceGrid = (Panel)pnlSurfaceView.FindControl("pnlSurfaceGrid_v0_" + surfaceFieldName);

                Panel pnlSurfaceCompare = null;
                if (pnlSurfaceView.FindControl("pnlSurfaceCompare_v0_" + surfaceFieldName) != null)
                    pnlSurfaceCompare = (Panel)pnlSurfaceView.FindControl("pnlSurfaceCompare_v0_" + surfaceFieldName);

                Panel pnlSurfaceForm = null;
                if (pnlSurfaceView.FindControl("pnlSurfaceForm_v0_" + surfaceFieldName) != null)
                    pnlSurfaceForm = (Panel)pnlSurfaceView.FindControl("pnlSurfaceView_v0_" + surfaceFieldName);

                if(divV != null)
                {
                    DataTable gridData = new DataTable();

                    int childSurfaceId = 0;

                    oSurface childSurface = new oSurface();
                    bool isChildSurfacePublished = false;
                    // The first surface with that name supplies the id, the object and the
                    // published flag. With none, childSurfaceId stays 0 and the grid is left
                    // unbound.
                    foreach (oSurface s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", relationalSurface))
                    {
                        childSurfaceId = s.recId;
                        childSurface = s;
                        isChildSurfacePublished = s.isPublished;
                        break;
                    }
                    if (childSurfaceId > 0)
                    {
                        int rowLimit = 0;
                        // A non-numeric relationalValues gives a row limit of 0.
                        int.TryParse(relationalValues, out rowLimit);

                        // A controlled grid reads the summarized query. Otherwise a published
                        // child surface reads its published data for the current user, and an
                        // unpublished one reads its query data.
                        if (isControlled)
                            gridData = xData.GetChildSurfaceQueryDataSummarized(childSurfaceId, this.SurfaceAppItemId, rowLimit, false);
                        else
                        {
                            if (isChildSurfacePublished)
                                gridData = xData.GetChildPublishedSurfaceData(childSurfaceId, this.SurfaceAppItemId, user.recId, rowLimit, "", false);
                            else
                                gridData = xData.GetChildSurfaceQueryData(childSurfaceId, this.SurfaceAppItemId, rowLimit, false);

                            //If no child records are found, but data should be auto-generated. Create blank child record for display.
                            if ((gridData.Rows.Count == 0 && defaultToCurrent) || (this.SurfaceAppItemId==0 && defaultToCurrent && gridData.Rows.Count>0))
                            {
                                // Only an empty result with defaultToCurrent changes gridData: it
                                // is read again with parent item id 0 and row limit 0.
                                if (gridData.Rows.Count == 0)
                                {
                                    if (isChildSurfacePublished)
                                        gridData = xData.GetChildPublishedSurfaceData(childSurfaceId, 0, user.recId, 0);
                                    else
                                        gridData = xData.GetChildSurfaceQueryData(childSurfaceId, 0, 0);
                                }
                            }
                        }

                        if(pnlSurfaceGrid!=null)
                        {
                            Repeater gridRepeater = null;
                            // Only direct children whose type is exactly Repeater are bound; a
                            // subclass is not matched. If there are several, the last becomes
                            // gridRepeater.
                            foreach (Control c in pnlSurfaceGrid.Controls)
                            {
                                if (c.GetType() == typeof(Repeater))
                                {
                                    gridRepeater = (Repeater)c;
                                    // Aggregates are set before DataBind so the repeater templates
                                    // can read them while binding.
                                    SetAggregates(gridData, childSurfaceId);
                                    gridRepeater.DataSource = gridData;
                                    gridRepeater.DataBind();
                                    // The childButtons session entry is removed after each bind.
                                    utils.disposeSession("childButtons");
                                }
                            }
                            // A comparable grid is shown as compare dropdowns instead. The local
                            // pnlSurfaceCompare only gates this, and BindCompareDropdowns searches
                            // the control's own pnlSurfaceCompare member for dropdowns suffixed
                            // with surfaceFieldName.
                            if (isComparable && pnlSurfaceCompare != null)
                            {
                                BindCompareDropdowns(childSurface, surfaceFieldName);
                                pnlSurfaceCompare.Visible = true;
                                pnlSurfaceGrid.Visible = false;
                            }
                            else if (gridRepeater != null && gridRepeater.Items.Count > 0 && gridData.Rows.Count > 0 && gridData.Columns["itemId"] != null && isReadonly == false && isControlled == false)
                            {
                                // Only the first grid options row of the child surface is checked,
                                // because of the break below.
                                foreach (oSurfaceGridOptions grdOpts in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childSurface.recId.ToString()))
                                {
                                    // With DataBind editing allowed, the first child row is opened
                                    // for editing straight away, using its itemId and the first
                                    // repeater item.
                                    if (grdOpts.allowEdit && grdOpts.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditType.DataBind)
                                    {
                                        int itemID = int.Parse(gridData.Rows[0]["itemId"].ToString());
                                        RepeaterItem ri = gridRepeater.Items[0];
                                        EditChild(itemID, ri, false);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region bindAttachments
            // Attachments and notes are keyed by the item record id, and both controls are hidden
            // for id 0.
            BindSurfaceAttachments(_surfaceItem.recId);
            #endregion

            #region bindNotes
            BindSurfaceNotes(_surfaceItem.recId);
            #endregion

            #region masterAccordion
            // The ids are comma-joined with a tog prefix, e.g. groups A and B give togA,togB.
            string expandAccordianIds = "";

            foreach (DataRow groups in fieldTable.Where(groups => groups.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.grouping)).ToList())
            {
                bool isControlled = false;
                bool.TryParse(groups["isControlled"].ToString(), out isControlled);
                int surfaceFieldId = int.Parse(groups["recId"].ToString());
                string surfaceFieldName = groups["surfaceFieldName"].ToString();
                // A grouping qualifies only when it is controlled and its record id appears
                // between pipes in expandButtonsString, e.g. |7|.
                if (isControlled && expandButtonsString.Contains("|" + surfaceFieldId + "|"))
                    if (expandAccordianIds == string.Empty)
                        expandAccordianIds = "tog" + surfaceFieldName;
                    else
                        expandAccordianIds = expandAccordianIds + ",tog" + surfaceFieldName;
            }
            // The list is kept in ViewState under ExpandSurfaceGroupAccordianIds, and an empty
            // string is stored when no group qualifies.
            this.ViewState["ExpandSurfaceGroupAccordianIds"] = expandAccordianIds;
            #endregion
            // The patient-type visibility runs last, so it overrides any earlier visibility set on
            // the same controls.
            SetCustomVisible();
            upSurface.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void Page_Init(object sender, EventArgs e)
    {
    }
}
