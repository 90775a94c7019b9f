/*
 * Builds the read-only view of one examination authoring and moderation record inside a surface
 * control, and handles that view's buttons and links. On first load, Page_Load restores the
 * surface context from a one-use session parcel. It then shows the item with
 * PopulateSurfaceViewCustom (published surfaces) or PopulateSurfaceView, or stores a fresh parcel
 * and redirects when no item is present. PopulateSurfaceViewCustom sets group visibility, resolves
 * stored ids to label text, binds child grids, attachments and notes, and saves accordion ids to
 * ViewState. Click handlers carry item ids in CommandArgument; every method except the empty
 * Page_Init logs any exception and redirects to /error.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using framework_library;
using framework_business;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_view : ISurfaceBase
{
    /// <summary>
    /// Fills the view panel for _surfaceItem, reading MainFieldTable for the field definitions.
    /// When isChild is true, the item's surfaceId becomes part of the container ids, so a repeated
    /// child view finds its own divv controls rather than the parent's.
    /// </summary>
    private void PopulateSurfaceViewCustom(oSurfaceItem _surfaceItem, bool isChild = false)   
	{
        try
        {
            string repeatItem = "";
            // repeatItem goes between "divv" and the field name: for surfaceId 12 and field
            // "Notes" the lookup id is "divv12Notes", and for a non-child item it stays
            // "divvNotes".
            if (isChild) repeatItem = _surfaceItem.surfaceId.ToString();
            DataTable baseDT = MainFieldTable;
            // dt and baseDT cover the same table; dt is filtered again for each field type handled
            // below.
            EnumerableRowCollection<DataRow> dt = baseDT.AsEnumerable();
            //button permissions
            btnEdit.CommandArgument = _surfaceItem.recId.ToString();
            //remove edit option for candidates for security's sake
            oUser user = handler.ReturnUser();
            oSetup setup = handler.ReturnSetup(false);
            // && binds tighter than ||, so the two halves are tested separately. The first half
            // allows a non-mimic user whose userType reaches editAccessType. The second allows a
            // mimic session whose mimicUserType reaches it. Example: with editAccessType 3, a
            // mimic user with mimicUserType 4 passes only through the second half.
            btnEdit.Visible = user.userType >= MainGridOptions.editAccessType && user.userType != (int)pNums.UserType.Mimic || (user.mimicUserType >= MainGridOptions.editAccessType && user.userType == (int)pNums.UserType.Mimic) ;

            string accordList = "";
            // Only GroupHeading and Group rows are checked here. Each matching divv container is
            // shown when the user's userType is at least the row's accessLevel. Rows marked
            // isHidden, or whose container is not found, keep their current visibility.
            foreach (DataRow rw in baseDT.AsEnumerable().Where(groupHeads => groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.GroupHeading) ||groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Group)).ToList()) {
                string fieldName = rw["surfaceFieldName"].ToString();
                Int32 intControlType = int.Parse(rw["surfaceFieldTypeId"].ToString());
                Int32 userLevel = 0;
                // A blank or non-numeric accessLevel leaves userLevel at 0, so that group shows
                // for any userType of 0 or more.
                Int32.TryParse(rw["accessLevel"].ToString(), out userLevel);
                Control ctrl = pnlSurfaceView.FindControl("divv" + repeatItem + fieldName);
                bool isHidden = false;
                Boolean.TryParse(rw["isHidden"].ToString(), out isHidden);
                if (ctrl != null && !isHidden)
                   ctrl.Visible = (user.userType >= userLevel);
            }

            //Examination Authoring and moderation label binding
            oExaminationAuthoringandModeration entity = new oExaminationAuthoringandModeration();
            // Only the first record whose itemId equals the item's recId is kept. With no match,
            // entity stays the newly constructed instance, and the label checks below test its
            // unset values.
            foreach (oExaminationAuthoringandModeration record in xData.GetTypedByCriteriaSpecific("recId", typeof(oExaminationAuthoringandModeration), "itemId", _surfaceItem.recId.ToString(), "", "publ_", false))
            {
                entity = record;
                break;
            }
            Entity = entity;

            // A year of 1901 or earlier counts as unset and leaves the label blank; only the year
            // part is displayed.
            if (entity.SubjectOverview_SubjectInformation_Year.Year > 1901)
                lblvSubjectOverview_SubjectInformation_Year.Text = entity.SubjectOverview_SubjectInformation_Year.Year.ToString();
            // Person fields hold a pal_User recId. The query joins name and surname with a space,
            // and only the first returned row fills the label.
            if (entity.SubjectOverview_SubjectResources_Examiner.ToString() != string.Empty)
            {
                foreach (DataRow dr in xData.GetCustomTypedTable("Select name + ' ' + surname AS Display FROM pal_User WHERE recId = " + entity.SubjectOverview_SubjectResources_Examiner.ToString(), true).Rows)
                {
                    lblvSubjectOverview_SubjectResources_Examiner.Text = dr[0].ToString();
                    break;
                }
            }
            // Subject name holds a publ_SubjectManagement itemID. The resolved name is
            // HTML-encoded before display, and the same lookup runs again further down for a
            // second label.
            if (entity.SubjectOverview_SubjectInformation_SubjectName.ToString() != string.Empty)
            {
                foreach (DataRow dr in xData.GetCustomTypedTable("Select Subjects_SubjectDetails_SubjectName AS Display FROM publ_SubjectManagement WHERE itemID = " + entity.SubjectOverview_SubjectInformation_SubjectName.ToString(), false).Rows)
                {
                    lblvNone_SubjectSummary_SubjectNameValue.Text = Server.HtmlEncode(dr[0].ToString());
                    break;
                    
                }             
            }
            // Level, type, paper and status hold pal_ lookup recIds. The display text of the first
            // matching oSurfaceLookup fills the label; an id with no match leaves the label
            // unchanged.
            if (entity.SubjectOverview_SubjectInformation_Level.ToString() != String.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", entity.SubjectOverview_SubjectInformation_Level.ToString(), "", "pal_", false))
                {
                    lblvNone_SubjectSummary_LevelValue.Text = lookup.display;
                    break;
                }
            }
            // Same user-name lookup as for the examiner, here applied to the internal moderator's
            // recId.
            if (entity.SubjectOverview_SubjectResources_InternalModerator.ToString() != string.Empty)
            {
                foreach (DataRow dr in xData.GetCustomTypedTable("Select name + ' ' + surname AS Display FROM pal_User WHERE recId = " + entity.SubjectOverview_SubjectResources_InternalModerator.ToString(), true).Rows)
                {
                    lblvSubjectOverview_SubjectResources_InternalModerator.Text = dr[0].ToString();
                    break;
                }
            }
            // Type is resolved through the same lookup table as level.
            if (entity.SubjectOverview_SubjectInformation_Type.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", entity.SubjectOverview_SubjectInformation_Type.ToString(), "", "pal_", false))
                {
                    lblvSubjectOverview_SubjectInformation_Type.Text = lookup.display;
                    break;
                }
            }
            // Level is resolved a second time, this time for the SubjectInformation label; the
            // earlier pass filled the summary label.
            if (entity.SubjectOverview_SubjectInformation_Level.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", entity.SubjectOverview_SubjectInformation_Level.ToString(), "", "pal_", false))
                {
                    lblvSubjectOverview_SubjectInformation_Level.Text = lookup.display;
                    break;
                }
            }
            // Reviewer uses the same pal_User name query as the other person fields.
            if (entity.SubjectOverview_SubjectResources_Reviewer.ToString() != string.Empty)
            {
                foreach (DataRow dr in xData.GetCustomTypedTable("Select name + ' ' + surname AS Display FROM pal_User WHERE recId = " + entity.SubjectOverview_SubjectResources_Reviewer.ToString(), true).Rows)
                {
                    lblvSubjectOverview_SubjectResources_Reviewer.Text = dr[0].ToString();
                    break;
                }
            }
            // The document password is displayed as HTML-encoded text, here in the summary label
            // and again in the SubjectInformation label further down.
            if (entity.SubjectOverview_SubjectInformation_DocumentPassword.ToString() != string.Empty)
                lblvNone_SubjectSummary_DocumentPasswordValue.Text = Server.HtmlEncode(entity.SubjectOverview_SubjectInformation_DocumentPassword.ToString());
            if (entity.SubjectOverview_SubjectInformation_Status.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", entity.SubjectOverview_SubjectInformation_Status.ToString(), "", "pal_", false))
                {
                    lblvNone_SubjectSummary_StatusValue.Text = lookup.display;
                    break;
                }
            }
            // External moderator resolves through the same pal_User name query.
            if (entity.SubjectOverview_SubjectResources_ExternalModerator.ToString() != string.Empty)
            {
                foreach (DataRow dr in xData.GetCustomTypedTable("Select name + ' ' + surname AS Display FROM pal_User WHERE recId = " + entity.SubjectOverview_SubjectResources_ExternalModerator.ToString(), true).Rows)
                {
                    lblvSubjectOverview_SubjectResources_ExternalModerator.Text = dr[0].ToString();
                    break;
                }
            }
            // Paper is another lookup recId; its display text fills the label.
            if (entity.SubjectOverview_SubjectInformation_Paper.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", entity.SubjectOverview_SubjectInformation_Paper.ToString(), "", "pal_", false))
                {
                    lblvSubjectOverview_SubjectInformation_Paper.Text = lookup.display;
                    break;
                }
            }
            if (entity.SubjectOverview_SubjectInformation_SubjectName.ToString() != string.Empty)
            {
                foreach (DataRow dr in xData.GetCustomTypedTable("Select Subjects_SubjectDetails_SubjectName AS Display FROM publ_SubjectManagement WHERE itemID = " + entity.SubjectOverview_SubjectInformation_SubjectName.ToString(), false).Rows)
                {
                    lblvSubjectOverview_SubjectInformation_SubjectName.Text = Server.HtmlEncode(dr[0].ToString());
                    break;

                }
            }
            // Assessment specialist is the last person field resolved to "name surname".
            if (entity.SubjectOverview_SubjectResources_AssessmentSpecialist.ToString() != string.Empty)
            {
                foreach (DataRow dr in xData.GetCustomTypedTable("Select name + ' ' + surname AS Display FROM pal_User WHERE recId = " + entity.SubjectOverview_SubjectResources_AssessmentSpecialist.ToString(), true).Rows)
                {
                    lblvSubjectOverview_SubjectResources_AssessmentSpecialist.Text = dr[0].ToString();
                    break;
                }
            }
            // SubjectCode is compared directly as a string rather than through ToString, and is
            // HTML-encoded before display.
            if (entity.SubjectOverview_SubjectInformation_SubjectCode != string.Empty)
                lblvSubjectOverview_SubjectInformation_SubjectCode.Text = Server.HtmlEncode(entity.SubjectOverview_SubjectInformation_SubjectCode);
            if (entity.SubjectOverview_SubjectInformation_DocumentPassword != string.Empty)
                lblvSubjectOverview_SubjectInformation_DocumentPassword.Text = Server.HtmlEncode(entity.SubjectOverview_SubjectInformation_DocumentPassword);
            // Status is resolved again here for the SubjectInformation label, after the summary
            // label above.
            if (entity.SubjectOverview_SubjectInformation_Status.ToString() != string.Empty)
            {
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", entity.SubjectOverview_SubjectInformation_Status.ToString(), "", "pal_", false))
                {
                    lblvSubjectOverview_SubjectInformation_Status.Text = lookup.display;
                    break;
                }
            }

            // Uses the same 1901 cutoff for an unset date; utils.formatDateToString produces the
            // displayed text.
            if (entity.SubjectOverview_SubjectInformation_TimeSinceStatusChange.Year > 1901)
                lblvSubjectOverview_SubjectInformation_TimeSinceStatusChange.Text = utils.formatDateToString(entity.SubjectOverview_SubjectInformation_TimeSinceStatusChange);

            // A RelatedFields row lists related field recIds in relationalFields. Each referenced
            // field of Control type is passed, together with this row, to SetSurfaceControlState.
            foreach (DataRow rw in dt.Where(relFlds => relFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.RelatedFields)).ToList())
            {
                string relFieldsList = rw["relationalFields"].ToString();
                foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", relFieldsList, "", "pal_", false))
                    if (sf.surfaceFieldTypeId == (int)pNums.FieldType.Control)
                        SetSurfaceControlState(_surfaceItem, rw, sf);
            }

            //do 'spare' controls - controls ending in button surface field control 
            foreach (DataRow rw in dt.Where(ctrlFlds => ctrlFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Control)).ToList())
                SetSurfaceControlState(_surfaceItem, rw, null);

            // Each Grid row describes a child surface shown in a repeater. Its flags are read from
            // the row as strings, and any blank or invalid flag parses to false.
            foreach (DataRow rw in dt.Where(grids => grids.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Grid)).ToList())
            {
                //isControlled, children spawned based on a the parent's parent id
                bool isControlled = false;
                //a child's children are disabled/read only
                bool isReadOnly = false;
                Boolean.TryParse(rw["isControlled"].ToString(), out isControlled);
                Boolean.TryParse(rw["isReadOnly"].ToString(), out isReadOnly);
                // int.Parse throws on an empty or non-numeric surfaceId, which sends control to
                // the catch block.
                int surfaceIDs = int.Parse(rw["surfaceId"].ToString());
                string fieldName = rw["surfaceFieldName"].ToString();
                string pickRelSurface = rw["relationalSurface"].ToString();
                string pickRelValues = rw["relationalValues"].ToString();
                //new table to house grid data
                Boolean defaultToCurrent = false;
                Boolean.TryParse(rw["defaultToCurrent"].ToString(), out defaultToCurrent);
                Boolean isComparable = false;
                Boolean.TryParse(rw["isComparable"].ToString(), out isComparable);

                // Grid containers are looked up without repeatItem, so they use the non-child id
                // "divv" + fieldName.
                HtmlGenericControl thisControl = (HtmlGenericControl)pnlSurfaceView.FindControl("divv" + fieldName);
                Panel thisGridFiller = null;
                // The grid panel and compare panel are optional; each stays null when its id is
                // absent, and the steps below check for null before use.
                if (pnlSurfaceView.FindControl("pnlSurfaceGrid_v0_" + fieldName) != null)
                    thisGridFiller = (Panel)pnlSurfaceView.FindControl("pnlSurfaceGrid_v0_" + fieldName);

                Panel thisGridCompare = null;
                if (pnlSurfaceView.FindControl("pnlSurfaceCompare_v0_" + fieldName) != null)
                    thisGridCompare = (Panel)pnlSurfaceView.FindControl("pnlSurfaceCompare_v0_" + fieldName);

                Panel thisFilledWithForm = null;

                if (pnlSurfaceView.FindControl("pnlSurfaceForm_v0_" + fieldName) != null)
                    thisFilledWithForm = (Panel)pnlSurfaceView.FindControl("pnlSurfaceView_v0_" + fieldName);

                if (thisControl != null)
                {     
                    DataTable dtNew = new DataTable();
                    int relSurface = 0;
                    var surface = new oSurface();
                    bool relPublished = false;

                    // The related surface is matched by its name from relationalSurface, and only
                    // the first match is used. relSurface stays 0 when nothing matches, which
                    // skips all grid binding for this row.
                    foreach (oSurface relatedSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", pickRelSurface, "", "pal_", false))
                    {
                        relSurface = relatedSurface.recId;
                        surface = relatedSurface;
                        relPublished = relatedSurface.isPublished;
                        break;
                    }
                    if (relSurface > 0)
                    {
                        int rowLimit = 0;
                        // relationalValues is read as a row limit; non-numeric text gives 0.
                        Int32.TryParse(pickRelValues, out rowLimit);

                        if (isControlled)
                        {
                            // Controlled grids take the summarized query of children belonging to
                            // the current app item.
                            dtNew = xData.GetChildSurfaceQueryDataSummarized(relSurface, base.SurfaceAppItemId, rowLimit, false);
                        }
                        else
                        {
                            // Uncontrolled grids read published data, filtered with the user's
                            // recId, when the related surface is published, and raw query data
                            // otherwise.
                            if (relPublished)
                                dtNew = xData.GetChildPublishedSurfaceData(relSurface, base.SurfaceAppItemId, user.recId, rowLimit, "", false);
                            else
                                dtNew = xData.GetChildSurfaceQueryData(relSurface, base.SurfaceAppItemId, rowLimit, false);

                            // This block is entered in two cases when defaultToCurrent is set: no
                            // child rows came back, or the app item id is 0 while rows did come
                            // back. The reload inside runs only when the count is zero; it uses
                            // item id 0 and row limit 0.
                            if (dtNew.Rows.Count == 0 && defaultToCurrent || (base.SurfaceAppItemId == 0 && defaultToCurrent && dtNew.Rows.Count > 0))
                            {
                                DataTable dtDropdown = new DataTable();
                                int intDDUserLink = (utils.verifySession("user") ? ((oUser)Session["user"]).recId : 0);
                                var sfFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", relSurface.ToString(), "", "pal_", false);
                                if (dtNew.Rows.Count == 0)
                                {
                                    if (relPublished)
                                        dtNew = xData.GetChildPublishedSurfaceData(relSurface, 0, user.recId, 0, "", false);
                                    else
                                        dtNew = xData.GetChildSurfaceQueryData(relSurface, 0, 0, false);
                                }
                            }

                        }
                        if (thisGridFiller != null)
                        {
                            Repeater rptView = null;

                            // Every Repeater directly inside the grid panel is bound to dtNew.
                            // SetAggregates runs on the table before each bind, and the
                            // childButtons session entry is cleared after each bind. rptView ends
                            // up as the last repeater found.
                            foreach (Control cc in thisGridFiller.Controls)
                            {
                                if (cc.GetType() == typeof(Repeater))
                                {
                                    rptView = (Repeater)cc;
                                    SetAggregates(dtNew, relSurface);
                                    rptView.DataSource = dtNew;
                                    rptView.DataBind();
                                    utils.disposeSession("childButtons");

                                }
                            }
                            // For a comparable grid that has a compare panel, the compare
                            // dropdowns are bound from the related surface. The compare panel is
                            // then shown in place of the grid.
                            if (isComparable && thisGridCompare != null)
                            {
                                //remove grid and show compare
                                BindCompareDropdowns(surface, fieldName);
                                thisGridCompare.Visible = true;
                                thisGridFiller.Visible = false;
                            }
                            else if (rptView != null && rptView.Items.Count > 0 && dtNew.Rows.Count > 0 && dtNew.Columns["itemId"] != null && !isReadOnly && !isControlled)
                            {
                                // This step runs only when the bound repeater has items, the data
                                // has rows and an itemId column, and the grid is neither read-only
                                // nor controlled.
                                foreach (oSurfaceGridOptions gridOptions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surface.recId.ToString(), "", "pal_", false))
                                {
                                    // Only the first grid-options row of the related surface is
                                    // examined. If it does not allow edit with the OnLoad edit
                                    // type, the loop stops with nothing opened.
                                    if (!gridOptions.allowEdit || gridOptions.surfaceGridEditTypeId != (int)SurfaceGridEditEnum.OnLoad)
                                        break;
                                    // The first data row's itemId is opened for editing in the
                                    // first repeater item, so an OnLoad grid starts with its top
                                    // row in edit mode.
                                    int intDefault = int.Parse(dtNew.Rows[0]["itemId"].ToString());
                                    RepeaterItem eItem = rptView.Items[0];
                                    EditChild(intDefault, eItem, false);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            //Populate attachments and notes for surface parent
            BindSurfaceAttachments(_surfaceItem.recId, false);
            // Attachments and notes bind for the parent item's recId after all grids have been
            // bound.
            BindSurfaceNotes(_surfaceItem.recId, false);

            string ExpandSurfaceGroupAccordianIds = "";
            // Group rows marked isControlled whose recId appears in accordList, wrapped in pipes
            // like "|7|", contribute "tog" + group name. For groups "A" and "B" the result is
            // "togA,togB".
            foreach (DataRow rw in dt.Where(groups => groups.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Group)).ToList())
            {
                bool isControlled = false;
                Boolean.TryParse(rw["isControlled"].ToString(), out isControlled);
                int surfaceFieldValuesItemId = int.Parse(rw["recId"].ToString());
                string groupName = rw["surfaceFieldName"].ToString();
                if (isControlled && accordList.Contains("|" + surfaceFieldValuesItemId + "|"))
                {
                    if(ExpandSurfaceGroupAccordianIds == string.Empty) ExpandSurfaceGroupAccordianIds = "tog" + groupName;
                    else ExpandSurfaceGroupAccordianIds = ExpandSurfaceGroupAccordianIds + "," + "tog" + groupName;
                }
            }
            
            // The comma-separated id list is stored in ViewState, so it persists across postbacks
            // of this control.
            this.ViewState["ExpandSurfaceGroupAccordianIds"] = ExpandSurfaceGroupAccordianIds;

            // SetCustomVisible runs after all the binding above. upSurface.Update then re-renders
            // the update panel during a partial postback.
            SetCustomVisible();
            upSurface.Update();
        }
        catch (Exception ex)
        {
            // The failure is logged with the method name and the session user. Redirect with false
            // does not end the response, so the request finishes normally before moving to /error.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
	}

    protected void Page_Init(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Restores the surface context and chooses, on first load, between showing an existing item
    /// and redirecting to create one.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // On first load, the parcel left in session by the previous request supplies the whole
            // surface context. It is removed right away, so it is consumed by this one request.
            if (!Page.IsPostBack)
            {
                if (utils.verifySession("SurfaceControlParcel"))
                {
                    oSurfaceControlParcel parcels = (oSurfaceControlParcel)Session["SurfaceControlParcel"];
                    this.SurfaceApp = parcels.SurfaceApp;
                    this.SurfaceAppItem = parcels.SurfaceAppItem;
                    this.SurfaceAppItemId = parcels.SurfaceAppItem.recId;
                    this.ParentSurfaceItemId = parcels.ParentSurfaceItemId;
                    this.ParentSurfaceId = parcels.ParentSurfaceId;
                    this.ChildParentSurfaceId = parcels.ChildParentSurfaceId;
                    this.ChildParentSurfaceItemId = parcels.ChildParentSurfaceItemId;
                    this.IsChildSurface = parcels.IsChildSurface;
                    this.IsSubChildSurface = parcels.IsSubChildSurface;
                    this.IsClone = parcels.IsClone;
                    this.IsFromView = parcels.IsView;
                    utils.disposeSession("SurfaceControlParcel");
                }
                else
                {
                    //invalid session. redirect all
                    Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0] , false);
                    // Without a parcel, the page redirects to its own URL without the query
                    // string. The return keeps the code below from running, because Redirect with
                    // false does not stop execution.
                    return;
                }
            }

                // The form content type is prepared on every request that has a SurfaceApp,
                // postbacks included.
                if (SurfaceApp != null)
                    PopulateSurfaceFormContentType(SurfaceApp.recId);

                if (!Page.IsPostBack)
                {
                    btnNew.Enabled = true;

                    // An existing item is shown read-only: published surfaces use the custom view
                    // in this file, and others use the generic PopulateSurfaceView.
                    if (SurfaceAppItem != null)
                    {
                        //Populate existing item data
                        if (SurfaceApp.isPublished)
                            PopulateSurfaceViewCustom(SurfaceAppItem);
                        else
                            PopulateSurfaceView(SurfaceAppItem);

                        TogglePanels("pnlSurfaceView");
                    }
                    else
                    {
                        // With no item, a parcel holding an empty oSurfaceItem is stored and the
                        // page redirects to itself, so the next first load enters the branch above
                        // with that item.
                        oSurfaceControlParcel parcels = new oSurfaceControlParcel();
                        parcels.SurfaceApp = this.SurfaceApp;
                        parcels.SurfaceAppItem = new oSurfaceItem();
                        parcels.ParentSurfaceId = this.ParentSurfaceId;
                        parcels.ParentSurfaceItemId = this.ParentSurfaceItemId;
                        parcels.ChildParentSurfaceId = this.ChildParentSurfaceId;
                        parcels.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                        parcels.IsChildSurface = this.IsChildSurface;
                        parcels.IsSubChildSurface = this.IsSubChildSurface;
                        parcels.IsClone = this.IsClone;
                        Session["SurfaceControlParcel"] = parcels;
                        Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0], false);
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
    /// Starts a new item only when a SurfaceApp is loaded; otherwise the click does nothing.
    /// </summary>
    protected void btnNew_Click(object sender, EventArgs e)
    {
        try
        {
            if (SurfaceApp != null)
            NewItem(); 
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkEdit_Click(object sender, EventArgs e)
    {
        try
        {
            // The sender's exact type is compared, so only a LinkButton itself, not a subclass, is
            // handled.
            if (sender.GetType() == typeof(LinkButton))
            {
                // The link sits two levels below its RepeaterItem. CommandArgument holds the item
                // id: zero or a negative id does nothing, and non-numeric text throws into the
                // catch.
                RepeaterItem rItem = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (surfaceItemId > 0)
                    EditSurface(surfaceItemId, rItem);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkEditCompare_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // The compare link and its dropdown share an id apart from the prefix, so
                // "lnkEditGrades" maps to "ddlCompareGrades". The dropdown's selected value is the
                // item to edit, and no repeater item is passed.
                string ddlID = ((LinkButton)sender).ID.Replace("lnkEdit", "ddlCompare");
                if (pnlSurfaceView.FindControl(ddlID) != null)
                {
                    int surfaceItemId = System.Convert.ToInt32(((DropDownList)pnlSurfaceView.FindControl(ddlID)).SelectedValue);
                    EditSurface(surfaceItemId, null);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkUserLink_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // Same parent walk as lnkEdit_Click, two levels up to the RepeaterItem.
                RepeaterItem rItem = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (surfaceItemId > 0)
                {
                    // The id is placed in session under userLinkItemId and the userLink control
                    // reloads from it. A startup script then opens the modal whose id ends with
                    // the surface app's name.
                    Session["userLinkItemId"] = surfaceItemId;
                    ((IControlBase)FindControl("userLink")).ReloadControl();
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myModalUserLink", "$('#modUserLinks" + SurfaceApp.name + "').modal();", true);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkUserLinkChild_Click(object sender, EventArgs e)
    {
        try
        {
            
            if (sender.GetType() == typeof(LinkButton))
            {
                // Here the link's direct parent is taken as the RepeaterItem, one level closer
                // than in lnkUserLink_Click.
                RepeaterItem rItem = (RepeaterItem)((LinkButton)sender).Parent;
                int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (surfaceItemId > 0)
                {
                    // Same session hand-off and modal script as the non-child user-link handler.
                    Session["userLinkItemId"] = surfaceItemId;
                    ((IControlBase)FindControl("userLink")).ReloadControl();
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myModalUserLink", "$('#modUserLinks" + SurfaceApp.name + "').modal();", true);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnViewEdit_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton l = (LinkButton)sender;
                // The id is read from CommandArgument, and the branch runs only for a positive id
                // while a SurfaceApp is loaded.
                int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (surfaceItemId > 0 && SurfaceApp != null)
                {

                    // Each matching item builds a parcel that copies the current context with the
                    // selected item, then redirects to the same page with ?mode=form. The next
                    // request reads the parcel in Page_Load.
                    foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString(), "", "pal_", false))
                    {
                        oSurfaceControlParcel parcels = new oSurfaceControlParcel();

                        // Child surfaces also record their app name in session under childAppName.
                        if (IsChildSurface)
                            Session["childAppName"] = SurfaceApp.name;

                        parcels.SurfaceApp = this.SurfaceApp;
                        parcels.SurfaceAppItem = item;
                        parcels.ParentSurfaceId = this.ParentSurfaceId;
                        parcels.ParentSurfaceItemId = this.ParentSurfaceItemId;
                        parcels.ChildParentSurfaceId = this.ChildParentSurfaceId;
                        parcels.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                        parcels.IsChildSurface = this.IsChildSurface;
                        parcels.IsSubChildSurface = this.IsSubChildSurface;
                        parcels.IsClone = this.IsClone;
                        Session["SurfaceControlParcel"] = parcels;
                        Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0] + "?mode=form", false);
                    }
                }
            }
            // upSurface.Update runs even when the click matched no item or no redirect was issued.
            upSurface.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        
    }

    protected void lnkRemove_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // Removal is a soft delete: items are flagged isDeleted and saved with UpdateTyped
                // rather than removed from storage.
                int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);
                //find the surface the parentId is set on
                foreach (oSurfaceField sField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", "ParentSurfaceItemId", "", "pal_", false))
                {
                    // For each field named ParentSurfaceItemId, any field data whose numeric value
                    // equals the removed id marks a child item. Criteria names and values are
                    // paired by position in the two comma lists.
                    foreach (oSurfaceFieldData dField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueNum", sField.recId + "," + surfaceItemId.ToString(), "", "pal_", false))
                    {
                        foreach (oSurfaceItem uItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", dField.surfaceItemId.ToString(), "", "pal_", false))
                        {
                            // Each child found this way is flagged before the parent item itself.
                            uItem.isDeleted = true;
                            xData.UpdateTyped("recId", uItem.recId.ToString(), typeof(oSurfaceItem), uItem, "pal_", false);
                        }
                    }
                }
                // The item named in CommandArgument is flagged last, after its children.
                foreach (oSurfaceItem uItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString(), "", "pal_", false))
                {
                    uItem.isDeleted = true;
                    xData.UpdateTyped("recId", uItem.recId.ToString(), typeof(oSurfaceItem), uItem, "pal_", false);
                }
               }       
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
