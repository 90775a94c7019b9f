/*
 * Loads a surface record into the form and fills its child grids, active tab and content labels.
 * ReloadControl sets the layout toggle by user type, populates the form, derives the age and
 * patient-type fields, then shows the form panel. BindChildGrid finds the child-surface fields in
 * MainFieldTable and locates their controls by naming convention. It then loads rows from one of
 * several sources, resets the aggregates and binds the grid repeater, may open the first row for
 * inline edit, and refreshes an UpdatePanel. Each private method logs any exception and redirects
 * to /error.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using framework_library;
using framework_business;
using System.Collections.Generic;
using System.Reflection;
using Telerik.Web.UI;
using System.Linq;

public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form :framework_business.ISurfaceBase
{
    /// <summary>
    /// Does nothing when persisting. Otherwise it needs an existing record (recId &gt; 0) or a new
    /// one, so recId 0 with isNew false leaves the form untouched.
    /// </summary>
    public override void ReloadControl(oSurfaceItem item, bool isView, bool isNew, bool isPersisting = false)
    {
        oUser user = handler.ReturnUser();

        if (!isPersisting && (item.recId > 0 || isNew))
        {
            // && binds tighter than ||, so a non-mimic user needs userType above 3, and a mimic
            // user is judged by mimicUserType instead. For example, userType 5 (non-mimic) shows
            // the toggle, while userType 2 hides it and disables inline buttons.
            if (user.userType > 3 && user.userType != (int)pNums.UserType.Mimic || (user.mimicUserType > 3 && user.userType == (int)pNums.UserType.Mimic))
            {
                chkToggleLayout.Visible = true;
            }
            else
            {
                chkToggleLayout.Visible = false;
                this.EnableInlineButtons(false);
            }

            // Published surfaces go through the custom populate path; unpublished ones use the
            // standard one.
            if (SurfaceApp.isPublished)
                this.PopulateSurfaceFormCustom(item, isNew);
            else
                this.PopulateSurfaceForm(item, isNew);

            // Each call pairs a date-of-birth field name with the age field it fills. The patient
            // details and applicant details are handled separately.
            this.CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
            this.CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");
            this.SetPatientType("PatientType_PatientType_PatientType");

            // Switches the visible panel to the form panel by name after all fields are filled.
            this.TogglePanels("pnlSurfaceForm");
        }
    }

    public override void SaveControl(bool finish, bool draft, bool closing)
    {
        // Every save goes through PerformSave with the last two arguments fixed to false and an
        // empty string.
        this.PerformSave(finish, draft,closing, false, "");
    }

    /// <summary>
    /// For each grid option of the surface with showAggregate set, it walks every aggregate row of
    /// the surface and resets the total and average of its field to 0. It then stores both
    /// dictionaries and sums the supplied table.
    /// </summary>
    private void SetAggregates(DataTable surfaceData,int surfaceId)
    {
        try
        {
            // Works on local references and assigns them back after the loops, so the properties
            // hold the reset keys before sumDataTable runs.
            Dictionary<string, decimal> totals = this.SurfaceGridTotals;
            Dictionary<string, decimal> averages = this.SurfaceGridAverages;

            foreach (oSurfaceGridOptions opt in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceId.ToString(), "", "pal_"))
            {
                if (opt.showAggregate)
                    foreach (oSurfaceGridAggregate agg in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridAggregate), "surfaceId", surfaceId.ToString(), "", "pal_"))
                    {
                        foreach (oSurfaceField fld in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", agg.surfaceFieldId.ToString(), "", "pal_"))
                        {
                            // Dictionary.Add throws on an existing key, so the key is removed
                            // first. If several grid options repeat the aggregate loop, the field
                            // is simply zeroed again.
                            if (totals.ContainsKey(fld.surfaceFieldName))
                                totals.Remove(fld.surfaceFieldName);

                            totals.Add(fld.surfaceFieldName, 0);

                            if (averages.ContainsKey(fld.surfaceFieldName))
                                averages.Remove(fld.surfaceFieldName);

                            averages.Add(fld.surfaceFieldName, 0);
                        }
                    }
            }

            this.SurfaceGridTotals = totals;
            this.SurfaceGridAverages = averages;
            this.sumDataTable(surfaceData);
        }
        catch (Exception ex)
        {
            // Passing false to Redirect lets the current request finish instead of aborting the
            // thread.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, base.Session["user"], true);
            Response.Redirect("/error", false);

        }

    }

    /// <summary>
    /// For every field row that points at this child surface, it finds the row's parent field and
    /// the matching controls. It then loads the child data and binds it, and refreshes the parent's
    /// UpdatePanel.
    /// </summary>
    private void BindChildGrid(oSurface childSurface)
    {
        try
        {
            // The body runs once per entry in MainSurface and reads the same MainFieldTable each
            // time.
            foreach (oSurface s in this.MainSurface)
            {
                var lst = MainFieldTable.AsEnumerable().Where(r => r.Field<string>("relationalSurface") == childSurface.name).ToList<DataRow>();

                foreach (DataRow r in lst)
                {
                    bool isControlled = false, isReadOnly = false;
                    // TryParse leaves the flag false for empty or non-boolean values. The
                    // int.Parse calls below throw on non-numeric ids, which the outer catch
                    // handles.
                    bool.TryParse(r["isControlled"].ToString(), out isControlled);
                    bool.TryParse(r["isReadOnly"].ToString(), out isReadOnly);

                    int surfaceId = int.Parse(r["surfaceId"].ToString());
                    int parentId = int.Parse(r["parentId"].ToString());
                    string surfaceFieldName = r["surfaceFieldName"].ToString();

                    string readSurfaceName = r["relationalSurface"].ToString();
                    string relationalValues = r["relationalValues"].ToString();
                    bool defaultToCurrent = false;
                    bool.TryParse(r["defaultToCurrent"].ToString(), out defaultToCurrent);
                    bool isComparable = false;
                    bool.TryParse(r["isComparable"].ToString(), out isComparable);


                    // Every path through this loop ends in break, so at most the first parent row
                    // with recId equal to parentId is processed.
                    foreach (DataRow parentRow in MainFieldTable.AsEnumerable().Where(f => f.Field<int>("recId") == parentId).ToList<DataRow>())
                    {
                        HtmlGenericControl div = null;
                        Panel gridPanel = null;
                        Panel comparePanel = null;
                        Panel formPanel = null;
                        UpdatePanel up = null;
                        string surfaceFieldNameMain = parentRow["surfaceFieldName"].ToString();

                        // IDs combine a prefix, SurfaceApp.recId and the child field name, e.g.
                        // app 12 and field "Meds" give "pnlSurfaceGrid_12_Meds". The UpdatePanel
                        // instead uses the parent field name.
                        if (this.pnlSurfaceForm.FindControl("div" + surfaceFieldName) != null)
                            div = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("div" + surfaceFieldName);

                        if (this.pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + base.SurfaceApp.recId.ToString() + "_" + surfaceFieldName) != null)
                            gridPanel = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + base.SurfaceApp.recId.ToString() + "_" + surfaceFieldName);

                        if (this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + base.SurfaceApp.recId.ToString() + "_" + surfaceFieldName) != null)
                            comparePanel = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + base.SurfaceApp.recId.ToString() + "_" + surfaceFieldName);

                        if (this.pnlSurfaceForm.FindControl("pnlSurfaceForm_" + base.SurfaceApp.recId.ToString() + "_" + surfaceFieldName) != null)
                            formPanel = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceForm_" + base.SurfaceApp.recId.ToString() + "_" + surfaceFieldName);

                        if (this.pnlSurfaceForm.FindControl("up" + surfaceFieldNameMain) != null)
                            up = (UpdatePanel)this.pnlSurfaceForm.FindControl("up" + surfaceFieldNameMain);


                        // Without the wrapper div, or with a child surface id of 0 or less, this
                        // child field row is skipped; the outer loops continue.
                        if (div == null)
                            break;

                        int childSurfaceId = childSurface.recId;

                        if (childSurfaceId <= 0) break;

                        int valueId = 0;
                        // A non-numeric relationalValues leaves valueId at 0.
                        int.TryParse(relationalValues, out valueId);


                        DataTable data = new DataTable();


                        // Data source priority runs as follows. First the two setup-specific
                        // stored procedures, then the summarized query for controlled fields, then
                        // the criterion data for EMComplianceFeedback surfaces. Otherwise it uses
                        // the published or unpublished child query.
                        if (handler.ReturnSetup().code == "STUD-1" && base.SurfaceApp.name == "Profiles" && childSurface.name.EndsWith("DeviceManagement") )

                        {
                            List<oDynamicParam> dyns = new List<oDynamicParam>();

                            oDynamicParam dyn = new oDynamicParam();
                            dyn.paramDisplayName = "itemId";
                            dyn.paramObject = base.SurfaceAppItemId;
                            dyns.Add(dyn);


                            data = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetDeviceManagerChildData", dyns);

                            // Device-management rows come from the procedure, so the grid panel is
                            // disabled.
                            if (gridPanel != null) gridPanel.Enabled = false;
                        }

                        else if (handler.ReturnSetup().code == "STUD-1" && base.SurfaceApp.name == "ScholarInformation" && childSurface.name.Contains("Mentorship"))

                        {

                            List<oDynamicParam> dyns = new List<oDynamicParam>();

                            oDynamicParam dyn = new oDynamicParam();
                            dyn.paramDisplayName = "ProfilesItemId";
                            dyn.paramObject = base.SurfaceAppItemId;
                            dyns.Add(dyn);

                            oDynamicParam dyn1 = new oDynamicParam();
                            dyn1.paramDisplayName = "option";
                            // The check is case-insensitive on the field name: a name containing
                            // "mentee" sends option "2", anything else "1".
                            dyn1.paramObject = surfaceFieldName.ToUpper().Contains("MENTEE") ? "2" : "1";
                            dyns.Add(dyn1);

                            data = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetMentorshipChildSurfaceData", dyns);
                        }
                        else if (isControlled)
                            data = xData.GetChildSurfaceQueryDataSummarized(childSurfaceId, this.SurfaceAppItemId, valueId);
                        else if (childSurface.name.StartsWith("EMComplianceFeedback"))
                            data = examHandler.GetCriterionData(childSurface.recId, this.SurfaceAppItemId);
                        else
                        {
                            if (childSurface.isPublished)
                                data = xData.GetChildPublishedSurfaceData(childSurfaceId, this.SurfaceAppItemId, handler.ReturnUser().recId, valueId);
                            else
                                data = xData.GetChildSurfaceQueryData(childSurfaceId, this.SurfaceAppItemId, valueId);

                            // When the item has no child rows and the field defaults to current,
                            // it queries again with item 0 and value 0.
                            if (data.Rows.Count == 0 && defaultToCurrent)
                            {
                                int userId = 0;
                                if (utils.verifySession("user")) userId = ((oUser)Session["user"]).recId;

                                data = xData.GetChildSurfaceQueryData(childSurfaceId, 0, 0);
                            }
                        }


                        if (gridPanel != null)
                        {
                            Repeater gridRepeater = null;

                            // Only direct children of the grid panel are checked. Each Repeater
                            // found gets the aggregates reset, the data bound, and the
                            // "childButtons" session entry cleared.
                            foreach (Control ctrl in gridPanel.Controls)
                                if (ctrl.GetType() == typeof(Repeater))
                                {
                                    gridRepeater = (Repeater)ctrl;

                                    this.SetAggregates(data, childSurface.recId);
                                    gridRepeater.DataSource = data;
                                    gridRepeater.DataBind();

                                    utils.disposeSession("childButtons");
                                }

                            // intialize inline button

                            if (gridRepeater != null && gridRepeater.Items.Count > 0 && data.Rows.Count > 0 && data.Columns["itemId"] != null && !isReadOnly && !isControlled)
                            {
                                // Only the first grid option of the child surface is examined
                                // because of the break. When it allows inline edit, the first data
                                // row's itemId opens the first repeater item in edit mode.
                                foreach (oSurfaceGridOptions opt in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childSurface.recId.ToString(), "", "pal_"))
                                {
                                    if (opt.allowEdit && opt.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditType.Inline)
                                    {
                                        int itemId = int.Parse(data.Rows[0]["itemId"].ToString());
                                        RepeaterItem item = gridRepeater.Items[0];
                                        EditChild(itemId, item, false);
                                    }
                                    break;

                                }
                            }
                        }

                        // relationalValues "1" marks a form-style child: its form panel is shown.
                        // If rows exist, the panel to refresh becomes the last "upv" UpdatePanel
                        // found for the child's list fields.
                        if (relationalValues == "1" && formPanel != null)
                        {
                            formPanel.Visible = true;
                            if (data.Rows.Count > 0)
                            {
                                int itemId = data.Rows[0].Field<int>("itemID");
                                oSurfaceItem item = new oSurfaceItem();
                                foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_"))
                                    item = surfaceItem;

                                // Field names and values are passed as parallel comma lists, e.g.
                                // surface 45 gives "45," followed by the List type id.
                                foreach (oSurfaceField fld in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", childSurface.recId.ToString() + "," + (int)framework_business.pNums.FieldType.List, "", "pal_"))
                                {
                                    if (this.pnlSurfaceForm.FindControl("upv" + childSurface.recId.ToString() + fld.surfaceFieldName) != null)
                                        up = (UpdatePanel)this.pnlSurfaceForm.FindControl("upv" + childSurface.recId.ToString() + fld.surfaceFieldName);
                                }


                            }
                        }

                        // With no UpdatePanel found, nothing is refreshed; either way the
                        // parent-row loop ends here.
                        if (up == null)
                            break;

                        up.Update();
                        break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, base.Session["user"], true);
            Response.Redirect("/error", false);
        }
    }


    /// <summary>
    /// Starts from the child field of the current app that references the named surface. It steps
    /// up to the field's group and then to the group's tab, and stores that tab's list item
    /// ClientID as the active tab.
    /// </summary>
    private void SetActiveTabForChild(int surfaceId)
    {
        try
        {
            foreach (oSurface s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_"))
            {
                // Only active child-surface fields of the current app are searched, in sequence
                // order. The first one naming the surface wins because of the breaks below.
                foreach (oSurfaceField r in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", base.SurfaceApp.recId.ToString() + ",1," + ((int)pNums.FieldType.ChildSurface).ToString(), "sequence", "pal_"))
                {
                    if (r.relationalSurface == s.name)
                    {
                        foreach (oSurfaceField groupField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", r.parentId.ToString(), "", "pal_"))
                        {
                            foreach (oSurfaceField tabField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", groupField.parentId.ToString(), "", "pal_"))
                            {
                                HtmlGenericControl li;

                                // Tab items are prefixed "li_f" while the form panel is visible
                                // and "li_v" otherwise. A missing item leaves ActiveTabPanel
                                // unchanged.
                                if (this.pnlSurfaceForm.Visible == true)
                                    li = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("li_f" + tabField.surfaceFieldName);
                                else
                                    li = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("li_v" + tabField.surfaceFieldName);

                                if (li == null)
                                    break;

                                base.ActiveTabPanel = li.ClientID;
                                break;
                            }
                            break;
                        }
                        break;
                    }

                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, base.Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills each active content-container field's label on the form with the HTML of its linked
    /// content record.
    /// </summary>
    private void PopulateSurfaceFormContentType(int _surfaceId)
    {
        try
        {
            foreach (oSurfaceField r in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", _surfaceId + ",1," + ((int)framework_business.pNums.FieldType.ContentContainer), "sequence", "pal_"))

                if (r.surfaceFieldTypeId != ((int)pNums.FieldType.RadioButton) || r.surfaceFieldTypeId != ((int)pNums.FieldType.DragDropScale))
                {
                    // The query already filters on the ContentContainer type, so the switch only
                    // acts on that case.
                    pNums.FieldType fieldTypeEnums = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), r.surfaceFieldTypeId);

                    switch (fieldTypeEnums)
                    {
                        case pNums.FieldType.ContentContainer:
                            Label lbl_txt = (Label)pnlSurfaceForm.FindControl(r.surfaceFieldName);
                            if (lbl_txt != null)
                            {
                                // If several content rows match the contentId, the last one's HTML
                                // is left in the label; none leaves the label as it was.
                                foreach (oContent cnt in xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "recId", r.contentId.ToString(), "", "pal_"))
                                    lbl_txt.Text = cnt.contentHTML;
                            }
                            break;
                    }
                }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, base.Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
