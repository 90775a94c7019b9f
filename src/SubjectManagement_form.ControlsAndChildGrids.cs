using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
using System.Collections;
using System.Data;

using framework_library;
using framework_business;
using static framework_business.pNums;
using System.Collections.Generic;
using System.Linq;

public partial class controls_surface_custom_SubjectManagement_form : framework_business.ISurfaceBase
{
    #region Controls
    protected System.Web.UI.WebControls.Label lblPanelHeading;
    protected System.Web.UI.WebControls.Label lblSurfaceName;
    protected LinkButton btnNew;
    protected LinkButton lnkGridView;
    protected LinkButton lnkRefresh;
    protected LinkButton lnkSave;
    protected LinkButton lnkBack;
    protected UpdatePanel upHeading;
    protected CheckBox chkToggleLayout;
    protected Button btnNewField;
    protected System.Web.UI.WebControls.Label lblPipe1;
    protected Button btnGrid;
    protected System.Web.UI.WebControls.Label lblPipe2;
    protected Button btnLookCat;
    protected System.Web.UI.WebControls.Panel pnlSurfaceCompare;
    protected ValidationSummary valSumSurface;
    protected System.Web.UI.WebControls.Label lblResult;
    protected System.Web.UI.WebControls.Panel pnlResult;
    protected LinkButton lnkInDelSubjects_SubjectDetails;
    protected LinkButton lnkInEdSubjects_SubjectDetails;
    protected LinkButton lnkInAdSubjects_SubjectDetails;
    protected HtmlAnchor lnkInMoveSubjects_SubjectDetails;
    protected DropDownList Subjects_SubjectDetails_Level;
    protected LinkButton lnkInDelSubjects_SubjectDetails_Level;
    protected LinkButton lnkInEdSubjects_SubjectDetails_Level;
    protected System.Web.UI.WebControls.Panel pnlInlineSubjects_SubjectDetails_Level;
    protected HtmlGenericControl srtSubjects_SubjectDetails_Level;
    protected TextBox Subjects_SubjectDetails_SubjectName;
    protected LinkButton lnkInDelSubjects_SubjectDetails_SubjectName;
    protected LinkButton lnkInEdSubjects_SubjectDetails_SubjectName;
    protected System.Web.UI.WebControls.Panel pnlInlineSubjects_SubjectDetails_SubjectName;
    protected HtmlGenericControl srtSubjects_SubjectDetails_SubjectName;
    protected TextBox Subjects_SubjectDetails_SubjectCode;
    protected LinkButton lnkInDelSubjects_SubjectDetails_SubjectCode;
    protected LinkButton lnkInEdSubjects_SubjectDetails_SubjectCode;
    protected System.Web.UI.WebControls.Panel pnlInlineSubjects_SubjectDetails_SubjectCode;
    protected HtmlGenericControl srtSubjects_SubjectDetails_SubjectCode;
    protected HtmlGenericControl divfSubjects_SubjectDetails;
    protected UpdatePanel upSubjects_SubjectDetails;
    protected DropDownList ddUserLink;
    protected System.Web.UI.WebControls.Panel pnlUserLink;
    protected Button btnPrevious;
    protected Button btnCancelWizzard;
    protected Button btnNext;
    protected Button btnFinish;
    protected System.Web.UI.WebControls.Panel pnlWizzardButtons;
    protected Button btnSave;
    protected HtmlButton btnSaveDropdown;
    protected LinkButton btnSaveAndNew;
    protected LinkButton btnSaveBack;
    protected LinkButton btnSaveDraft;
    protected Button btnCancel;
    protected System.Web.UI.WebControls.Panel pnlFormButtons;
    protected Button btnSaveSingle;
    protected System.Web.UI.WebControls.Panel pnlFormButtonsSingleItem;
    protected UpdatePanel upButtons;
    protected System.Web.UI.WebControls.Panel pnlSurfaceForm;
    protected UpdatePanel upSurface;
    protected controls_module_userLink userLink;
    protected Telerik.Web.UI.RadAsyncUpload radUpload;
    protected Telerik.Web.UI.RadProgressManager radProgress;
    protected System.Web.UI.WebControls.Panel pnlFiles;
    protected HiddenField hfFieldNameFile;
    protected Button btnCloseFileModal;
    protected UpdatePanel upAddFile;
    protected controls_admin_attachments files;
    protected controls_module_surfacenotes notes;
    protected Telerik.Web.UI.RadEditor radNewNote;
    protected Telerik.Web.UI.RadAsyncUpload radUploadNotes;
    protected Telerik.Web.UI.RadProgressManager radProgressNotes;
    protected System.Web.UI.WebControls.Label lblNoteTypeCustom;
    protected DropDownList ddNoteCustom;
    protected HtmlGenericControl divNoteCustom;
    protected System.Web.UI.WebControls.Panel pnlNotes;
    protected HiddenField hfFieldNameNote;
    protected Button btnCancelNote;
    protected Button btnSaveNote;
    protected UpdatePanel upAddNote;
    protected controls_admin_imageUpload imageUpload;
    protected ValidationSummary sumBulkUpdate;
    protected System.Web.UI.WebControls.Label lblBulkUpdateResult;
    protected System.Web.UI.WebControls.Panel pnlBulkUpdateResult;
    protected System.Web.UI.WebControls.Panel pnlBulkUpdate;
    protected UpdatePanel upBulkUpdate;
    protected Button btnSaveBulkUpdate;
    protected System.Web.UI.WebControls.Label lblModCleanTitle;
    protected Literal litModCleanBody;
    protected controls_admin_surfaceField surfaceField;
    protected Button btnSaveField;
    protected Button btnCloseField;
    protected UpdatePanel upSurfaceField;
    protected controls_admin_surfaceLookups surfaceLookups1;
    protected Button btnClosePicklist;
    protected UpdatePanel upLookups;
    protected controls_admin_surfaceLookupCategories surfaceLookupCategories1;
    protected Button btnCloseCategory;
    protected UpdatePanel upLookupCategories;
    protected controls_admin_surfaceGrids surfaceGrids1;
    protected UpdatePanel upGridOptions;
    #endregion

    // constants for custom file upload
    const string surfacePath = "~/controls/surface/";
    const string controlPath = "~/controls/";
    readonly string tempPath = "~/upload/temp/";

    #region Handle User and Profile Requests - DO NOT EDIT
    protected DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
    protected ASP.global_asax ApplicationInstance { get { return (ASP.global_asax)Context.ApplicationInstance; } }
    #endregion

    #region Reload and Save -- OK to edit, but not recommended
    public override void ReloadControl(oSurfaceItem item, bool isView, bool isNew, bool isPersisting = false)
    {
        oUser signedInUser = handler.ReturnUser();
        if (!isPersisting && (item.recId > 0 | isNew ))
        {
            // Toggle Layout Control Visibility
            if (signedInUser.userType > (int)pNums.UserType.Proxy && signedInUser.userType != (int)pNums.UserType.Applicant || (signedInUser.mimicUserType > (int)pNums.UserType.Proxy && signedInUser.userType == (int)pNums.UserType.Applicant))
            {
                this.chkToggleLayout.Visible = true;
            }
            else
            {
                this.chkToggleLayout.Visible = false;
                this.EnableInlineButtons(false);
            }
            // populate the surface items
            if (SurfaceApp.isPublished)
            {
                this.PopulateSurfaceFormCustom(item, isNew);
            }
            else
            {
                this.PopulateSurfaceForm(item, isNew);
            }

            // CUSTOM: Calculate Age when Date of Birth changes.

            CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
            

            //new add birth date and age for applicant info
            CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");

            // CUSTOM: Set Patient Type
            SetPatientType("PatientType_PatientType_PatientType");

            this.TogglePanels("pnlSurfaceForm");
        }
    }

    public override void SaveControl(bool finish, bool draft, bool closing)
    {
        PerformSave(finish, draft, closing);
    }
    #endregion

    #region setAggregates
    private void SetAggregates(DataTable surfaceData, int surfaceId)
    {
        try
        {
            Dictionary<string, decimal> aggregatedFields = this.SurfaceGridTotals;
            Dictionary<string, decimal> averagedFields = this.SurfaceGridAverages;
            foreach (oSurfaceGridOptions gridOption in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceId.ToString(), "", "pal_"))
            {
                if (gridOption.showAggregate)
                {
                    foreach (oSurfaceGridAggregate gridAggregate in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridAggregate), "surfaceId", surfaceId.ToString(), "", "pal_"))
                    {
                        foreach (oSurfaceField gridField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", gridAggregate.surfaceFieldId.ToString(), "", "pal_"))
                        {
                            if (aggregatedFields.ContainsKey(gridField.surfaceFieldName))
                            {
                                aggregatedFields.Remove(gridField.surfaceFieldName);
                            }
                            aggregatedFields.Add(gridField.surfaceFieldName, decimal.Zero);
                            if (averagedFields.ContainsKey(gridField.surfaceFieldName))
                            {
                                averagedFields.Remove(gridField.surfaceFieldName);
                            }
                            averagedFields.Add(gridField.surfaceFieldName, decimal.Zero);
                        }
                    }
                }
            }
            this.SurfaceGridTotals = aggregatedFields;
            this.SurfaceGridAverages = averagedFields;
            sumDataTable(surfaceData);
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion

    private bool mailSent = false;
    #region child surface and inline
    /// <summary>
    /// Reloads and binds child control surface.
    /// </summary>
    private void BindChildGrid(oSurface childSurface)
    {
        try
        {
            foreach (oSurface surf in MainSurface)
            {
                // get child surface fields and identify those that display a grid / relational surface
                IEnumerable<DataRow> res = from fields in MainFieldTable.AsEnumerable() where fields.Field<int>("surfaceFieldTypeId") == (int)pNums.FieldType.SurfaceGrid && fields.Field<string>("relationalSurface") == childSurface.name select fields;
                foreach (DataRow resRow in res.ToList())
                {
                    bool isControlled = false;
                    bool isReadonly = false;
                    bool.TryParse(resRow["isControlled"].ToString(), out isControlled);
                    bool.TryParse(resRow["isReadOnly"].ToString(), out isReadonly);
                    int oSurfaceId = Int32.Parse(resRow["surfaceId"].ToString());
                    int oFieldParentId = Int32.Parse(resRow["parentId"].ToString());
                    string oFieldName = resRow["surfaceFieldName"].ToString();
                    string oFieldRelationalSurface = resRow["relationalSurface"].ToString();
                    string oFieldRelationalValues = resRow["relationalValues"].ToString();
                    bool defaultToCurrent = false;
                    bool.TryParse(resRow["defaultToCurrent"].ToString(), out defaultToCurrent);
                    // make surfaces comparable
                    bool isComparable = false;
                    bool.TryParse(resRow["isComparable"].ToString(), out isComparable);
                    // get the parent field and identify the div/panel for data load
                        foreach (DataRow childField in MainFieldTable.AsEnumerable().Where(field => int.Parse(field["recId"].ToString()) == oFieldParentId).ToList())
                        {
                            HtmlGenericControl div = null;
                            System.Web.UI.WebControls.Panel pnlGridView = null;
                            System.Web.UI.WebControls.Panel pnlCompareView = null;
                            System.Web.UI.WebControls.Panel pnlFormView = null;
                            UpdatePanel upPanel = null;
                            string chFieldName = childField["surfaceFieldName"].ToString();
                            // assign controls
                            if (pnlSurfaceForm.FindControl("div" + oFieldName) != null) { div = (HtmlGenericControl)pnlSurfaceForm.FindControl("div" + oFieldName); }
                            if (pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + SurfaceApp.recId.ToString() + "_" + oFieldName) != null) { pnlGridView = (System.Web.UI.WebControls.Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + SurfaceApp.recId.ToString() + "_" + oFieldName); }
                            // reserved for when comparable surfaces are merged.
                            if (pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + SurfaceApp.recId.ToString() + "_" + oFieldName) != null) { pnlCompareView = (System.Web.UI.WebControls.Panel)pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + SurfaceApp.recId.ToString() + "_" + oFieldName); }
                            if (pnlSurfaceForm.FindControl("pnlSurfaceForm_" + SurfaceApp.recId.ToString() + "_" + oFieldName) != null) { pnlFormView = (System.Web.UI.WebControls.Panel)pnlSurfaceForm.FindControl("pnlSurfaceForm_" + SurfaceApp.recId.ToString() + "_" + oFieldName); }
                            if ( pnlSurfaceForm.FindControl("up" + chFieldName) != null) { upPanel = (UpdatePanel)pnlSurfaceForm.FindControl("up" + chFieldName); }

                            if (div != null) // do this on the HtmlGenericControl which contains the panels with the grid.
                            {
                                DataTable loadData = new DataTable();
                                int oChildId = childSurface.recId;
                                if (oChildId <= 0) { break; }
                                int rowLimit = 0;
                                Int32.TryParse(oFieldRelationalValues, out rowLimit);

                                #region SubjectManagement Custom Summaries
                                if (handler.ReturnSetup(false).code == "STUD-1" && SurfaceApp.name == "Profiles" && childSurface.name.EndsWith("DeviceManagement"))
                                {
                                    List<oDynamicParam> deviceParams = new List<oDynamicParam>();
                                    oDynamicParam itemParam = new oDynamicParam();
                                    itemParam.paramDisplayName = "itemId";
                                    itemParam.paramObject = SurfaceAppItemId;
                                    deviceParams.Add(itemParam);
                                    loadData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetDeviceManagerChildData", deviceParams, "pal_", false);
                                    if (pnlGridView != null) { pnlGridView.Enabled = false; }
                                }
                                else if (handler.ReturnSetup(false).code == "STUD-1" && SurfaceApp.name == "ScholarInformation" && childSurface.name.Contains("Mentorship"))
                                {
                                    List<oDynamicParam> mentorshipParams = new List<oDynamicParam>();
                                    oDynamicParam profileParam = new oDynamicParam();
                                    profileParam.paramDisplayName = "ProfilesItemId";
                                    profileParam.paramObject = SurfaceAppItemId;
                                    mentorshipParams.Add(profileParam);
                                    oDynamicParam optionParam = new oDynamicParam();
                                    optionParam.paramDisplayName = "option";
                                    optionParam.paramObject = oFieldName.ToUpper().Contains("MENTEE") ? "2" : "1";
                                    mentorshipParams.Add(optionParam);
                                    loadData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetMentorshipChildSurfaceData", mentorshipParams, "pal_", false);
                                }
                                else if (isControlled)
                                {
                                    loadData = xData.GetChildSurfaceQueryDataSummarized(oChildId, SurfaceAppItemId, rowLimit, false);
                                }
                                else
                                {
                                    if (childSurface.isPublished)
                                    {
                                        loadData = xData.GetChildPublishedSurfaceData(oChildId, SurfaceAppItemId, handler.ReturnUser().recId, rowLimit, "", false);
                                    }
                                    else
                                    {
                                        loadData = xData.GetChildSurfaceQueryData(oChildId, SurfaceAppItemId, rowLimit, false);
                                    }
                                    // fall back to the default rows when nothing is saved yet
                                    if (loadData.Rows.Count == 0 & defaultToCurrent)
                                    {
                                        loadData = xData.GetChildSurfaceQueryData(oChildId, 0, 0, false);
                                    }
                                }

                                if (pnlGridView != null)
                                {
                                    #region gridviewpanel

                                    Repeater gridView = null;
                                    foreach (Control ctrl in pnlGridView.Controls)
                                    {
                                        if (ctrl.GetType() == typeof(Repeater))
                                        {
                                            gridView = (Repeater)ctrl;

                                            this.SetAggregates(loadData, childSurface.recId);

                                            gridView.DataSource = loadData;
                                            gridView.DataBind();
                                            utils.disposeSession("childButtons");
                                        }
                                    }
                                    // Custom portion for binding to child grid
                                    if (gridView != null && gridView.Items.Count > 0)
                                    {
                                        if (loadData.Rows.Count > 0 && loadData.Columns["itemId"] != null && !isReadonly && !isControlled)
                                        {
                                            foreach (oSurfaceGridOptions grd in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childSurface.recId.ToString(), "", "pal_"))
                                            {
                                                if (!grd.allowEdit || grd.surfaceGridEditTypeId != (int)pNums.GridEditType.InlineForm)
                                                {
                                                    break;
                                                }

                                                int oRecId = int.Parse(loadData.Rows[0]["itemId"].ToString());
                                                RepeaterItem item = gridView.Items[0];
                                                EditChild(oRecId, item, FindDefault: false);
                                                break;
                                            }
                                        }
                                    }
                                    #endregion
                                }

                                if (oFieldRelationalValues == "1" && pnlFormView != null)
                                {
                                    #region formviewpanel
                                    pnlFormView.Visible = true;
                                    if (loadData.Rows.Count > 0)
                                    {
                                        int oItemId = loadData.Rows[0].Field<int>("itemID");
                                        foreach (oSurfaceField childSurfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", childSurface.recId.ToString() + "," + ((int)pNums.FieldType.Group).ToString(), "", "pal_"))
                                        {
                                            if (this.pnlSurfaceForm.FindControl("upv" + childSurface.recId.ToString() + childSurfaceField.surfaceFieldName) != null)
                                            {
                                                upPanel = (UpdatePanel)this.pnlSurfaceForm.FindControl("upv" + childSurface.recId.ToString() + childSurfaceField.surfaceFieldName);
                                            }
                                        }
                                    }
                                    #endregion
                                }
                                #endregion
                                if (upPanel != null)
                                {
                                    upPanel.Update();
                                }
                            }
                            break;
                        }
                }
            }
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Sets the active tab for child.
    /// </summary>
    private void SetActiveTabForChild(int surfaceId)
    {
        try
        {
            foreach (oSurface surf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_"))
            {
                foreach (oSurfaceField f_surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", this.SurfaceApp.recId + ",1," + ((int)pNums.FieldType.SurfaceGrid).ToString(), "sequence", "pal_"))
                {
                    if (f_surface.relationalSurface == surf.name)
                    {
                        foreach (oSurfaceField f_panel in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", f_surface.parentId.ToString(), "", "pal_"))
                        {
                            foreach (oSurfaceField f_tab in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", f_panel.parentId.ToString(), "", "pal_"))
                            {
                                HtmlGenericControl li = null;
                                if (this.pnlSurfaceForm.Visible) { li = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("li_f" + f_tab.surfaceFieldName); } else { li = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("li_v" + f_tab.surfaceFieldName); }
                                if (li != null) { ActiveTabPanel = li.ClientID; }
                                break;
                            }
                            break;
                        }
                        break;
                    }
                }
            }

        }
        catch (Exception err)
        {
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion


    #region datatypes - Label
    private void PopulateSurfaceFormContentType(int _surfaceId)
        {
            try
            {
                foreach (oSurfaceField f in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", _surfaceId + ",1," + ((int)FieldType.Content).ToString(), "sequence", "pal_"))
                {
                    if (f.surfaceFieldTypeId != (int)FieldType.Section || f.surfaceFieldTypeId != (int)FieldType.StaticSection)
                    {
                        FieldType t = (FieldType)Enum.ToObject(typeof(FieldType), f.surfaceFieldTypeId);
                        if (t == pNums.FieldType.Content)
                        {
                            Label contentF = (Label)this.pnlSurfaceForm.FindControl(f.surfaceFieldName);

                            if (contentF != null)
                            {
                                foreach (oContent content in xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "recId", f.contentId.ToString(), "", "pal_"))
                                {
                                    contentF.Text = content.contentHTML;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, err, Session["user"], true);
                Response.Redirect("/error", false);
            }
        }
    #endregion
}
