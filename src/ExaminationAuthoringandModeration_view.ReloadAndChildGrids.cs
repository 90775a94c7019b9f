/*
 * Reloads a custom-view surface and fills its child grids, single-item child forms and tab state
 * from surface metadata read through xData. ReloadControl fills the main view panel when an
 * existing item is loaded. BindChildGrid takes a child surface id and finds the current app's
 * active grid fields linked to that surface. It fetches their rows through stored procedures,
 * binds them into repeaters after SetAggregates has reset the totals, and refreshes the owning
 * UpdatePanel. SetActiveTabForChild climbs from the same kind of grid field two parent levels to
 * the tab item and records its client id. Controls are found by IDs built from metadata field
 * names, so markup IDs and metadata names must match.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Telerik.Web.UI;
using framework_library;
using framework_business;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_view : ISurfaceBase
{
    protected Label lblPanelHeading, lblSurfaceName;

    protected LinkButton btnNew, btnEdit, lnkCompareView, lnkGridView, lnkRefresh, lnkBack;
    protected UpdatePanel upHeading;

    protected Panel pnlSurfaceCompare;
    // surface -- vNone_SubjectSummary tabs
    protected Label lblvNone_SubjectSummary_SubjectNameLabel;
    protected Label lblvNone_SubjectSummary_SubjectNameValue;
    protected Label lblvNone_SubjectSummary_LevelLabel;
    protected Label lblvNone_SubjectSummary_LevelValue;
    protected Label lblvNone_SubjectSummary_DocumentPasswordLabel;
    protected Label lblvNone_SubjectSummary_DocumentPasswordValue;
    protected Label lblvNone_SubjectSummary_StatusLabel;
    protected Label lblvNone_SubjectSummary_StatusValue;
    protected HtmlGenericControl divvNone_SubjectSummary;
    protected UpdatePanel upvNone_SubjectSummary;

    // child surface -- vSubjectOverview tabs
    protected Label lbl_vSubjectOverview;
    protected HtmlGenericControl li_vSubjectOverview;
    protected Label lbl_vDocumentsandModeration;
    protected HtmlGenericControl li_vDocumentsandModeration;
    protected Label lbl_vInternalCollaborationLog;
    protected HtmlGenericControl li_vInternalCollaborationLog;
    protected Label lbl_vExternalCollaborationLog;
    protected HtmlGenericControl li_vExternalCollaborationLog;
    protected HtmlGenericControl vSubjectOverviewHidden72;
    protected Label lblvSubjectOverview_SubjectInformation_YearDisplay;
    protected Label lblvSubjectOverview_SubjectInformation_Year;
    protected Label lblvSubjectOverview_SubjectInformation_TypeDisplay;
    protected Label lblvSubjectOverview_SubjectInformation_Type;
    protected Label lblvSubjectOverview_SubjectInformation_LevelDisplay;
    protected Label lblvSubjectOverview_SubjectInformation_Level;
    protected Label lblvSubjectOverview_SubjectInformation_PaperDisplay;
    protected Label lblvSubjectOverview_SubjectInformation_Paper;
    protected Label lblvSubjectOverview_SubjectInformation_SubjectNameDisplay;
    protected Label lblvSubjectOverview_SubjectInformation_SubjectName;
    protected Label lblvSubjectOverview_SubjectInformation_SubjectCodeDisplay;
    protected Label lblvSubjectOverview_SubjectInformation_SubjectCode;
    protected Label lblvSubjectOverview_SubjectInformation_StatusDisplay;
    protected Label lblvSubjectOverview_SubjectInformation_Status;
    protected Label lblvSubjectOverview_SubjectInformation_DocumentPasswordDisplay;
    protected Label lblvSubjectOverview_SubjectInformation_DocumentPassword;
    protected Label lblvSubjectOverview_SubjectInformation_TimeSinceStatusChangeDisplay;
    protected Label lblvSubjectOverview_SubjectInformation_TimeSinceStatusChange;
    protected Label lblvSubjectOverview_SubjectInformation_PasswordPlaceholderDisplay;
    protected PlaceHolder vSubjectOverview_SubjectInformation_PasswordPlaceholder;
    protected Button btnvSubjectOverview_SubjectInformation_CopyToClipboard;
    protected HtmlGenericControl divvSubjectOverview_SubjectInformation;
    protected UpdatePanel upvSubjectOverview_SubjectInformation;
    protected Label lblvSubjectOverview_SubjectResources_ExaminerDisplay;
    protected Label lblvSubjectOverview_SubjectResources_Examiner;
    protected Label lblvSubjectOverview_SubjectResources_InternalModeratorDisplay;
    protected Label lblvSubjectOverview_SubjectResources_InternalModerator;
    protected Label lblvSubjectOverview_SubjectResources_ReviewerDisplay;
    protected Label lblvSubjectOverview_SubjectResources_Reviewer;
    protected Label lblvSubjectOverview_SubjectResources_ExternalModeratorDisplay;
    protected Label lblvSubjectOverview_SubjectResources_ExternalModerator;
    protected Label lblvSubjectOverview_SubjectResources_AssessmentSpecialistDisplay;
    protected Label lblvSubjectOverview_SubjectResources_AssessmentSpecialist;
    protected HtmlGenericControl divvSubjectOverview_SubjectResources;
    protected UpdatePanel upvSubjectOverview_SubjectResources;
    protected HtmlGenericControl vDocumentsandModerationHidden88;
    /// <summary>
    /// Its ID follows the "rpt…" pattern, but BindChildGrid finds repeaters by type inside the grid
    /// panel whose ID has the shape pnlSurfaceGrid_v{app id}_{field name}.
    /// </summary>
    protected Repeater rptvExaminationDocumentPackChild0ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks;
    protected Panel pnlSurfaceGrid_v0_ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks;
    protected UpdatePanel upSurfaceGrid_v0_ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks;
    protected HtmlGenericControl divvExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks;
    protected HtmlGenericControl divvDocumentsandModeration_ExaminationDocumentPacks;
    protected UpdatePanel upvDocumentsandModeration_ExaminationDocumentPacks;
    protected HtmlGenericControl vInternalCollaborationLogHidden89;
    protected controls_module_surfacenotes InternalCollaborationLog_CollaborationLogExaminerandInternalModerator_InternalLogDetailsView;
    protected HtmlGenericControl divvInternalCollaborationLog_CollaborationLogExaminerandInternalModerator;
    protected UpdatePanel upvInternalCollaborationLog_CollaborationLogExaminerandInternalModerator;
    protected HtmlGenericControl vExternalCollaborationLogHidden90;
    protected controls_module_surfacenotes ExternalCollaborationLog_CollaborationLogAllStakeholders_ExternalLogDetailsView;
    protected HtmlGenericControl divvExternalCollaborationLog_CollaborationLogAllStakeholders;
    protected UpdatePanel upvExternalCollaborationLog_CollaborationLogAllStakeholders;
    protected Button btnCancelView;
    protected Panel pnlSurfaceView;
    protected UpdatePanel upSurface;

    // surface notes
    protected controls_module_userLink userLink;

    // surface files
    protected RadAsyncUpload radUpload;
    protected RadProgressManager radProgress;
    protected Panel pnlFiles;
    protected HiddenField hfFieldNameFile;
    protected Button btnCloseFileModal;
    protected UpdatePanel upAddFile;
    protected controls_admin_attachments files;

    // surface notes
    protected controls_module_surfacenotes notes;
    protected RadEditor radNewNote;
    protected RadAsyncUpload radUploadNotes;
    protected RadProgressManager radProgressNotes;
    protected Label lblNoteTypeCustom;
    protected DropDownList ddNoteCustom;
    protected HtmlGenericControl divNoteCustom;
    
    protected Panel pnlNotes;
    protected HiddenField hfFieldNameNote;
    protected Button btnCancelNote, btnSaveNote;
    protected UpdatePanel upAddNote;

    // surface image
    protected controls_admin_imageUpload imageUpload;

    // surface bulk
    protected ValidationSummary sumBulkUpdate;
    protected Label lblBulkUpdateResult;
    protected Panel pnlBulkUpdateResult, pnlBulkUpdate;
    protected UpdatePanel upBulkUpdate;
    protected Button btnSaveBulkUpdate;

    protected Label lblModCleanTitle;
    protected Literal litModCleanBody;

    // surface user
    private const string surfacePath = "~/controls/surface/";
    private const string controlPath = "~/controls/";
    private const string tempPath = "~/upload/temp/";
    private bool mailSent = false;

    /// <summary>
    /// Hides the inherited Profile with a typed cast of Context.Profile, so reading it throws
    /// InvalidCastException if the configured profile is not a DefaultProfile.
    /// </summary>
    protected new DefaultProfile Profile
    {
        get
        {
            return (DefaultProfile)Context.Profile;
        }
    }

    /// <summary>
    /// Hides the inherited ApplicationInstance with a cast to the site's global_asax type, giving
    /// typed access to the application object.
    /// </summary>
    protected new ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)Context.ApplicationInstance;
        }
    }

    // surface interfaces

    #region surface interfaces
    
    public override void ReloadControl(oSurfaceItem item, bool isView, bool isNew, bool isPersisting = false)
    {
        handler.ReturnUser();

        // Only existing items (recId above zero) are rendered, and only when the call is not a
        // persisting reload; new items and persisting reloads leave the panels unchanged.
        if (isPersisting == false && item.recId > 0)
        {
            // Published apps go through the custom population path, unpublished ones through the
            // generic PopulateSurfaceView.
            if (SurfaceApp.isPublished)
                PopulateSurfaceViewCustom(item);
            else
                PopulateSurfaceView(item);

            // The switch to the view panel comes after population, so the panel is shown with its
            // values already set.
            TogglePanels("pnlSurfaceView");
        }
    }

    public override void SaveControl(bool finish, bool draft, bool closing)
    {
    }

    /// <summary>
    /// Resets the running totals and averages for every aggregate field configured on the surface,
    /// stores the dictionaries back, then hands the rows to sumDataTable. Any failure is logged and
    /// the response is redirected to the error page.
    /// </summary>
    private void SetAggregates(DataTable surfaceData, int surfaceId)
    {
        try
        {
            Dictionary<string, decimal> totals = SurfaceGridTotals;
            Dictionary<string, decimal> averages = SurfaceGridAverages;

            // Entries are zeroed only when at least one grid-options row for this surface has
            // showAggregate set; otherwise the dictionaries are stored back unchanged.
            if (xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceId.ToString() , "", "pal_").Cast<oSurfaceGridOptions>().Any(oItem => oItem.showAggregate))
            {
                // find each aggregate type
                foreach (oSurfaceGridAggregate aggregate in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridAggregate), "surfaceId", surfaceId.ToString(), "", "pal_"))
                {
                    // find each total field
                    foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", aggregate.surfaceFieldId.ToString(), "", "pal_"))
                    {
                        // add the total field to the totals dictionary
                        if (totals.ContainsKey(field.surfaceFieldName))
                            totals.Remove(field.surfaceFieldName);
                        // Removing first turns Add into a reset. A field that already holds a
                        // total of, say, 42.5 from an earlier bind goes back to 0 instead of Add
                        // throwing ArgumentException on the duplicate key.
                        totals.Add(field.surfaceFieldName, 0.0M);
                        // add the average total field to the averages dictionary
                        if (averages.ContainsKey(field.surfaceFieldName))
                            averages.Remove(field.surfaceFieldName);
                        averages.Add(field.surfaceFieldName, 0.0M);
                    }
                }
            }

            // set totals dictionary
            SurfaceGridTotals = totals;
            // set averages dictionary
            SurfaceGridAverages = averages;

            // sumDataTable only receives the rows after the zeroed dictionaries have been assigned
            // back to the properties.
            sumDataTable(surfaceData);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false does not end the response, so the redirect is queued and the rest of
            // the request still runs.
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Binds one child surface into the current view. For each matching grid field it fetches child
    /// rows, fills repeaters or a compare panel, may open the first row for editing or fill a
    /// single-item form, and then refreshes an UpdatePanel. Failures are logged and the response is
    /// redirected to the error page.
    /// </summary>
    private void BindChildGrid(int surfaceId)
    {
        try
        {
            foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_"))
            {
                // The fields come from the current app (SurfaceApp.recId), not from surfaceId,
                // filtered to active Grid fields in sequence order; surfaceId only decides which
                // of them match, by name, below.
                foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + ",1," + (int)pNums.FieldType.Grid, "sequence", "pal_"))
                {
                    UpdatePanel up = null;

                    foreach (oSurfaceField parentRow in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", field.parentId.ToString(), "", "pal_"))
                    {
                        // A field linked to a different surface is skipped here; the parent lookup
                        // by recId yields at most the one parent row, so this amounts to skipping
                        // the field.
                        if (field.relationalSurface != surface.name)
                            continue;

                        HtmlGenericControl div = null;
                        Panel pnlSurfaceGrid = null;
                        Panel pnlCompare = null;
                        Panel pnlForm = null;
                        // populate input field div
                        if (pnlSurfaceView.FindControl("divv" + field.surfaceFieldName) != null)
                            div = (HtmlGenericControl)pnlSurfaceView.FindControl("divv" + field.surfaceFieldName);

                        // Panel IDs embed the app id and field name. For example, app 12 and field
                        // "Docs" give "pnlSurfaceGrid_v12_Docs", and the same pattern is used for
                        // the compare and form panels.
                        if (pnlSurfaceView.FindControl("pnlSurfaceGrid_v" + SurfaceApp.recId.ToString() + "_" + field.surfaceFieldName) != null)
                            pnlSurfaceGrid = (Panel)pnlSurfaceView.FindControl("pnlSurfaceGrid_v" + SurfaceApp.recId.ToString() + "_" + field.surfaceFieldName);

                        if (pnlSurfaceView.FindControl("pnlSurfaceCompare_v" + SurfaceApp.recId.ToString() + "_" + field.surfaceFieldName) != null)
                            pnlCompare = (Panel)pnlSurfaceView.FindControl("pnlSurfaceCompare_v" + SurfaceApp.recId.ToString() + "_" + field.surfaceFieldName);
                        
                        if (pnlSurfaceView.FindControl("pnlSurfaceForm_v" + SurfaceApp.recId.ToString() + "_" + field.surfaceFieldName) != null)
                            pnlForm = (Panel)pnlSurfaceView.FindControl("pnlSurfaceForm_v" + SurfaceApp.recId.ToString() + "_" + field.surfaceFieldName);


                        // parent panel
                        if (pnlSurfaceView.FindControl("upv" + parentRow.surfaceFieldName) != null)
                            up = (UpdatePanel)pnlSurfaceView.FindControl("upv" + parentRow.surfaceFieldName);

                        // Without the field's container div there is nowhere to render the child,
                        // so the parent loop ends and nothing is bound or refreshed for this
                        // field.
                        if (div == null)
                            break;

                        var childData = new DataTable();
						
                        int nextSurfaceAppId = 0;
                        oSurface relatedSurface = new oSurface();
                        // The first surface whose name equals relationalSurface supplies both the
                        // id passed to the procedures and the surface used for compare dropdowns
                        // and grid options.
                        foreach (oSurface s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", field.relationalSurface, "", "pal_"))
                        {
                            nextSurfaceAppId = s.recId;
                            relatedSurface = s;
                            break;
                        }

                        // With no related surface found there is nothing to query, so the field is
                        // left unbound and its panel is not refreshed.
                        if (nextSurfaceAppId <= 0)
                            break;

                        int rowLimit = 0;
                        // relationalValues doubles as the row limit. Empty or non-numeric text
                        // leaves rowLimit at 0, and the value "1" also selects the single-form
                        // branch below.
                        int.TryParse(field.relationalValues, out rowLimit);

                        // Controlled fields read from the summarized procedure; both procedures
                        // receive the related surface id, the current parent item id and the row
                        // limit.
                        if (field.isControlled)
                        {
                            List<oDynamicParam> paramList = new List<oDynamicParam>();
                            paramList.Add(new oDynamicParam() { paramDisplayName = "SurfaceID", paramObject = nextSurfaceAppId });
                            paramList.Add(new oDynamicParam() { paramDisplayName = "ParentSurfaceItemId", paramObject = SurfaceAppItemId });
                            paramList.Add(new oDynamicParam() { paramDisplayName = "RowLimit", paramObject = rowLimit });

                            childData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceDataSummarized", paramList, "pal_");
                        }
                        else
                        {
                            List<oDynamicParam> paramList = new List<oDynamicParam>();
                            paramList.Add(new oDynamicParam() { paramDisplayName = "SurfaceID", paramObject = nextSurfaceAppId });
                            paramList.Add(new oDynamicParam() { paramDisplayName = "ParentSurfaceItemId", paramObject = SurfaceAppItemId });
                            paramList.Add(new oDynamicParam() { paramDisplayName = "RowLimit", paramObject = rowLimit });

                            childData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", paramList, "pal_");

                            // --> if no data & default current is true
                            //     loop back through the surface with the invalid default of 0 as the parent item id
                            if (childData.Rows.Count == 0 && field.defaultToCurrent)
                            {
                                int userId = 0;

                                if (utils.verifySession("user"))
                                    userId = ((oUser)Session["user"]).recId;

                                // The fallback query passes surface.recId with a parent item id of
                                // 0 and no RowLimit parameter.
                                List<oDynamicParam> paramList2 = new List<oDynamicParam>();
                                paramList2.Add(new oDynamicParam() { paramDisplayName = "SurfaceID", paramObject = surface.recId });
                                paramList2.Add(new oDynamicParam() { paramDisplayName = "ParentSurfaceItemId", paramObject = 0 });

                                childData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", paramList2, "pal_");
                            }
                        }


                        //populate grid
                        if (pnlSurfaceGrid != null)
                        {
                            Repeater grid = null;
                            // Every Repeater placed directly in the grid panel gets the same data,
                            // and grid ends up referring to the last one found. SetAggregates runs
                            // again before each bind.
                            foreach (Control c in pnlSurfaceGrid.Controls)
                                if (c.GetType() == typeof(Repeater))
                                {
                                    grid = (Repeater)c;

                                    // add totals and averages
                                    SetAggregates(childData, surface.recId);

                                    grid.DataSource = childData;
                                    grid.DataBind();
                                }

                            //populate compare dropdown
                            if (field.isComparable && pnlCompare != null)
                            {
                                BindCompareDropdowns(relatedSurface, field.surfaceFieldName);
                                pnlCompare.Visible = true;
                                pnlSurfaceGrid.Visible = false;
                            }
                            else
                            {
                                // Opening a row on load needs a bound repeater, at least one data
                                // row, an itemId column, and a field that is neither read-only nor
                                // controlled.
                                if (grid != null && grid.Items.Count > 0 && childData.Rows.Count > 0 && childData.Columns["itemId"] != null && !field.isReadOnly && !field.isControlled)
                                {
                                    foreach (oSurfaceGridOptions gridOptions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", relatedSurface.recId.ToString(), "", "pal_"))
                                    {
                                        // Only the first grid-options row is examined: both
                                        // branches leave the loop, and edit-on-load happens only
                                        // if that row allows editing with the OnLoad edit type.
                                        if (!gridOptions.allowEdit || gridOptions.surfaceGridEditTypeId != (int)SurfaceGridEditEnum.OnLoad)
                                            break;

                                        // The first data row and the first repeater item are
                                        // paired, which assumes the repeater renders the rows in
                                        // table order.
                                        int itemIdSingle = int.Parse(childData.Rows[0]["itemId"].ToString());
                                        RepeaterItem riSingle = grid.Items[0];

                                        EditChild(itemIdSingle, riSingle);

                                        break;
                                    }
                                }
                            }
                        }

                        // populate single surface form
                        if (field.relationalValues == "1" && pnlForm != null)
                        {
                            pnlForm.Visible = true;

                            if (childData.Rows.Count > 0)
                            {
                                //maintain itemId
                                int itemId = childData.Rows[0].Field<int>("itemID");

                                oSurfaceItem childItem = new oSurfaceItem();
                                // If no item matches, the blank oSurfaceItem created above is
                                // passed on, so the form is populated from an empty item.
                                foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_"))
                                    childItem = item;

                                //populate dynamic controls
                                PopulateSurfaceView(childItem, true);
                                
                                //force update of child updatePanel (so data appears without save)
                                foreach (oSurfaceField child in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", surface.recId.ToString() + "," + (int)pNums.FieldType.Group, "", "pal_"))
                                    if (pnlSurfaceView.FindControl("upv" + surfaceId.ToString() + child.surfaceFieldName) != null)
                                        up = (UpdatePanel)pnlSurfaceView.FindControl("upv" + surfaceId.ToString() + child.surfaceFieldName);
                            }
                        }

                        // Without an UpdatePanel nothing is refreshed; the data is still bound and
                        // appears on the next full render.
                        if (up == null) break;

                        // Explicit Update is needed because the panel's content changed during
                        // this request, possibly from a postback triggered elsewhere.
                        up.Update();
                        // Only the first parent row is processed for each field.
                        break;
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
    /// Marks as active the tab that contains the grid linked to the given child surface. It takes
    /// the first matching grid field in sequence, goes to its parent row, then to that row's parent
    /// (the tab heading), and stores the client id of its "li_v" list item in ActiveTabPanel.
    /// </summary>
    private void SetActiveTabForChild(int surfaceId)
    {
        try
        {
            foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_"))
            {
                foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + ",1," + (int)pNums.FieldType.Grid, "sequence", "pal_"))
                {
                    // Fields of the current app linked to another surface are passed over until
                    // the first one whose relationalSurface matches this surface.
                    if (field.relationalSurface != surface.name)
                        continue;

                    foreach (oSurfaceField parentRow in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", field.parentId.ToString(), "", "pal_"))
                    {
                        //set active tabs
                        foreach (oSurfaceField tabHeading in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", parentRow.parentId.ToString(), "", "pal_"))
                        {
                            // A missing control yields null and leaves ActiveTabPanel unchanged; a
                            // control of another type with that ID makes the cast throw, which the
                            // catch handles.
                            HtmlGenericControl li = (HtmlGenericControl)pnlSurfaceView.FindControl("li_v" + tabHeading.surfaceFieldName);
                            if (li == null)
                                break;

                            // The client id, not the server id, is stored because it is the ID the
                            // rendered tab element carries in the page.
                            ActiveTabPanel = li.ClientID;

                            break;
                        }
                        break;
                    }
                    // Only the first matching grid field is used, even when several grid fields of
                    // the app point to the same surface.
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion
}
