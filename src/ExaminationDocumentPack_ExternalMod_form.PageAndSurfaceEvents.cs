/*
 * Runs a form-style surface control in ASP.NET Web Forms. It restores its context from a session
 * parcel, lays out button panels and tabs, and handles grid and form events. On the first request,
 * Page_Load expects an oSurfaceControlParcel under the "SurfaceControlParcel" session key, copies
 * it into the control's properties and removes it, so each parcel is read once. View, cancel and
 * context-less loads build a new parcel, store it in session and redirect to the same page without
 * its query string, so the next Page_Load rebuilds state from it. Handlers with a try block log
 * failures through exception.HandleException and send the user to /error.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using System.Collections;
using framework_library;
using framework_business;

public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : ISurfaceBase
{
    /// <summary>
    /// The method will set the permission level for editing by enabling or disabling the edit buttons
    /// </summary>
    /// <param name="enable">Boolean, True enables the edit buttons; False, will disable the edit buttons</param>
    private void SetState(bool enable)
    {
        // Every edit control listed here follows the one flag, so the form is either fully
        // editable or fully read-only; an edit button added to the markup but left out of this
        // list stays visible in read-only mode.
        saveGroup.Visible = enable;
        btnNewChild_3088_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback.Visible = enable;
        btnNewChild_3089_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback.Visible = enable;
        btnNewChild_3090_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable.Visible = enable;
        btnNewChild_3091_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback.Visible = enable;
        btnNewChild_3092_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback.Visible = enable;
        btnNewChild_3093_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback.Visible = enable;
        btnNewChild_3094_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback.Visible = enable;
        btnNewChild_3095_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback.Visible = enable;
        btnNewChild_3096_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback.Visible = enable;
        btnNewChild_3097_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback.Visible = enable;
        btnNewChild_3098_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback.Visible = enable;
        btnNewChild_3099_ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback.Visible = enable;
        btnNewChild_3100_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable.Visible = enable;
        ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave.Visible = enable;
        ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave.Visible = enable;
        ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave.Visible = enable;
        ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave.Visible = enable;
        ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave.Visible = enable;
        ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave.Visible = enable;
        ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave.Visible = enable;
        ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave.Visible = enable;
        ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave.Visible = enable;
        ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave.Visible = enable;
        ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave.Visible = enable;
        ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration.Visible = enable;
    }

    /// <summary>
    /// Left empty; all setup runs in Page_Load.
    /// </summary>
    protected void Page_Init(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Runs on every request. On the first request it takes its context from the session parcel; on
    /// every request it applies one-shot return targets and picks which button panels and tabs to
    /// show from the wizard flag, user type and setup code. On the first request it also fills the
    /// form, while on postbacks it re-wires the print handlers and restores the active wizard tab.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Set only in the wizard branch from the loaded item, so it stays false for non-wizard
        // surfaces or when SurfaceAppItem is null.
        Boolean isWizComplete = false;

        try
        {
            if (!IsPostBack)
            {
                // Drops any redirect target left by an earlier save so it does not carry into this
                // fresh view.
                utils.disposeSession("SaveSurfaceActionRedirect");
                // The parcel is how context reaches this control on a fresh request; it is
                // disposed right after copying, so it is consumed once.
                if (utils.verifySession("SurfaceControlParcel"))
                {
                    // The cast throws if the session holds another type, and the exception ends up
                    // in the catch below.
                    oSurfaceControlParcel oParcel = (oSurfaceControlParcel)Session["SurfaceControlParcel"];
                    SurfaceApp = oParcel.SurfaceApp;
                    SurfaceAppItem = oParcel.SurfaceAppItem;
                    // Read through the parcel's item, so a parcel without an item raises a
                    // NullReferenceException that the catch turns into the /error redirect.
                    SurfaceAppItemId = oParcel.SurfaceAppItem.recId;
                    ParentSurfaceItemId = oParcel.ParentSurfaceItemId;
                    ParentSurfaceId = oParcel.ParentSurfaceId;
                    ChildParentSurfaceId = oParcel.ChildParentSurfaceId;
                    ChildParentSurfaceItemId = oParcel.ChildParentSurfaceItemId;
                    IsChildSurface = oParcel.IsChildSurface;
                    IsSubChildSurface = oParcel.IsSubChildSurface;
                    IsClone = oParcel.IsClone;
                    utils.disposeSession("SurfaceControlParcel");
                }
                else
                {
                    // Passing false to Redirect does not end the response, hence the explicit
                    // return. Split('?')[0] keeps only the part before the query string, so a URL
                    // ending in "?mode=view" reloads as the bare page.
                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0],false);
                    return;
                }
            }

            // A returnGroup value is copied into the master page's hfGroupID hidden field and then
            // removed, so it affects one response only; a missing field is skipped.
            if (utils.verifySession("returnGroup"))
            {
                string sRet = Session["returnGroup"].ToString();
                HiddenField hfRet = this.Page.Master.FindControl("hfGroupID") as HiddenField;
                if (hfRet != null) hfRet.Value = sRet;
                utils.disposeSession("returnGroup");
            }

            // Same one-shot hand-off into hfControlID, but with a direct cast: a control with that
            // id that is not a HiddenField throws and lands in the catch.
            if (utils.verifySession("returnControl"))
            {
                String sRet = Session["returnControl"].ToString();
                HiddenField hdnReturnSource = (HiddenField)Page.Master.FindControl("hfControlID");
                if (hdnReturnSource != null) hdnReturnSource.Value = sRet;



                utils.disposeSession("returnControl");

            }

            // Runs on postbacks as well as the first load whenever a surface is known.
            if (SurfaceApp != null)
                PopulateSurfaceFormContentType(SurfaceApp.recId);

            // Click handlers added in code are not kept between requests, so the print button is
            // wired on each load. RegisterPostBackControl makes its click send a full postback
            // instead of a partial UpdatePanel update.
            ScriptManager sManager = ScriptManager.GetCurrent(Page);
            Button btnPrint = pnlSurfaceForm.FindControl("ApplicantInformation_ApplicantInformation_SBFCandidateReport") as Button;
            if (btnPrint != null)
            {
                btnPrint.Click += new EventHandler(surfaceButton_Click);
                sManager.RegisterPostBackControl(btnPrint);
            }

            // Fetched once and used both for the wizard button layout and for the layout-toggle
            // rule further down.
            oUser user = handler.ReturnUser();

            if (SurfaceApp != null)
            {
                // Wizard surfaces pick one of three layouts: wizard step buttons, the single-save
                // panel, or the normal form buttons with Save, Save and New and Save and Back.
                if (SurfaceApp.isWizzard)
                {
                    oSetup setup = handler.ReturnSetup(false);

                    ArrayList alFields = new ArrayList();

                    if (SurfaceAppItem != null)
                        isWizComplete = SurfaceAppItem.isWizardCompleted;

                    if (!isWizComplete)
                    {
                        // Only user type 1 or setup code "GLOB-1" get the step-by-step wizard for
                        // an unfinished item; other users see the tabs as one form.
                        if (user.userType == 1 || setup.code == "GLOB-1")
                        {
                            // The comma-separated names and values line up one to one: for surface
                            // recId 42 the values read "42,1,0,<tab type>,0", so only active,
                            // top-level (parentId 0) tab fields of surface 42 that are not hidden
                            // from the wizard come back, ordered by sequence.
                            alFields = xData.GetTypedByCriteriaSpecific(
                                    "recId",
                                    typeof(oSurfaceField),
                                    "surfaceId,isActive,parentId,surfaceFieldTypeId,isHiddenFromWizzard",
                                    SurfaceApp.recId + ",1,0," + (int)pNums.FieldType.Tab + ",0",
                                    "sequence",
                                    "pal_",
                                    false);

                            // More than one tab means there are steps to move through, so only the
                            // wizard step buttons show and the save and navigation links are
                            // hidden; with zero or one tab the layout falls back to save buttons.
                            if (alFields.Count > 1)
                            {
                                pnlWizzardButtons.Visible = true;
                                pnlFormButtons.Visible = false;
                                pnlFormButtonsSingleItem.Visible = false;
                                lnkSave.Visible = false;
                                lnkRefresh.Visible = false;
                                lnkBack.Visible = false;
                            }
                            else
                            {
                                // Setup "SHOU-1" with a user type below 2 gets the single-save
                                // panel; everyone else gets the three normal save buttons.
                                if (setup.code == "SHOU-1" && user.userType < 2)
                                {
                                    pnlFormButtons.Visible = false;
                                    pnlFormButtonsSingleItem.Visible = true;
                                    pnlWizzardButtons.Visible = false;
                                    lnkSave.Visible = false;
                                    lnkRefresh.Visible = false;
                                    lnkBack.Visible = false;
                                    // Clearing the validation group and routing the click through
                                    // ValidateSurfaceWizardTabs lets client script check the
                                    // fields on all tabs before posting back; a false return from
                                    // that script cancels the save.
                                    btnSaveSingle.ValidationGroup = "";
                                    btnSaveSingle.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                                }
                                else
                                {
                                    pnlFormButtons.Visible = true;
                                    pnlFormButtonsSingleItem.Visible = false;
                                    pnlWizzardButtons.Visible = false;
                                    lnkSave.Visible = true;
                                    lnkRefresh.Visible = true;
                                    lnkBack.Visible = true;
                                    btnSave.ValidationGroup = "";
                                    btnSaveAndNew.ValidationGroup = "";
                                    btnSaveBack.ValidationGroup = "";
                                    btnSave.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                                    btnSaveAndNew.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                                    btnSaveBack.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                                }
                            }
                        }
                        else
                        {
                            // Without the isHiddenFromWizzard criterion, every active top-level
                            // tab of the surface is fetched, including tabs hidden from the
                            // wizard.
                            alFields = xData.GetTypedByCriteriaSpecific(
                                    "recId",
                                    typeof(oSurfaceField),
                                    "surfaceId,isActive,parentId,surfaceFieldTypeId",
                                    SurfaceApp.recId + ",1,0," + (int)pNums.FieldType.Tab,
                                    "sequence",
                                    "pal_",
                                    false);

                            SetTabsVisible(alFields, false);

                            if (setup.code == "SHOU-1" && user.userType < 2)
                            {
                                pnlFormButtons.Visible = false;
                                pnlFormButtonsSingleItem.Visible = true;
                                pnlWizzardButtons.Visible = false;
                                lnkSave.Visible = false;
                                lnkRefresh.Visible = false;
                                lnkBack.Visible = false;
                                btnSaveSingle.ValidationGroup = "";
                                btnSaveSingle.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                            }
                            else
                            {
                                pnlFormButtons.Visible = true;
                                pnlFormButtonsSingleItem.Visible = false;
                                pnlWizzardButtons.Visible = false;
                                lnkSave.Visible = true;
                                lnkRefresh.Visible = true;
                                lnkBack.Visible = true;
                                btnSave.ValidationGroup = "";
                                btnSaveAndNew.ValidationGroup = "";
                                btnSaveBack.ValidationGroup = "";
                                btnSave.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                                btnSaveAndNew.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                                btnSaveBack.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                            }
                        }

                    }
                    else
                    {
                        // A completed wizard is laid out exactly like the non-wizard path for
                        // other users above, so a finished item is edited as one form with save
                        // buttons.
                        alFields = xData.GetTypedByCriteriaSpecific(
                                "recId",
                                typeof(oSurfaceField),
                                "surfaceId,isActive,parentId,surfaceFieldTypeId",
                                SurfaceApp.recId + ",1,0," + (int)pNums.FieldType.Tab,
                                "sequence",
                                "pal_",
                                false);

                        SetTabsVisible(alFields, false);

                        if (setup.code == "SHOU-1" && user.userType < 2)
                        {
                            pnlFormButtons.Visible = false;
                            pnlFormButtonsSingleItem.Visible = true;
                            pnlWizzardButtons.Visible = false;
                            lnkSave.Visible = false;
                            lnkRefresh.Visible = false;
                            lnkBack.Visible = false;
                            btnSaveSingle.ValidationGroup = "";
                            btnSaveSingle.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                        }
                        else
                        {
                            pnlFormButtons.Visible = true;
                            pnlFormButtonsSingleItem.Visible = false;
                            pnlWizzardButtons.Visible = false;
                            lnkSave.Visible = true;
                            lnkRefresh.Visible = true;
                            lnkBack.Visible = true;
                            btnSave.ValidationGroup = "";
                            btnSaveAndNew.ValidationGroup = "";
                            btnSaveBack.ValidationGroup = "";
                            btnSave.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                            btnSaveAndNew.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                            btnSaveBack.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                        }
                    }

                }
                else
                {
                    // Non-wizard surfaces show the normal form buttons and all three links, then
                    // lay out their tabs through SetTabsVisibleNoWizard.
                    pnlFormButtons.Visible = true;
                    pnlFormButtonsSingleItem.Visible = false;
                    pnlWizzardButtons.Visible = false;
                    lnkSave.Visible = true;
                    lnkRefresh.Visible = true;
                    lnkBack.Visible = true;

                    ArrayList alFields = xData.GetTypedByCriteriaSpecific(
                                "recId",
                                typeof(oSurfaceField),
                                "surfaceId,isActive,parentId,surfaceFieldTypeId",
                                SurfaceApp.recId + ",1,0," + (int)pNums.FieldType.Tab,
                                "sequence",
                                "pal_",
                                false);

                    SetTabsVisibleNoWizard(alFields, true);
                }

                if (!IsPostBack)
                {
                    // The form and the New button are enabled on each first load before the item
                    // is filled.
                    pnlSurfaceForm.Enabled = true;
                    btnNew.Enabled = true;
                    if (SurfaceAppItem != null)
                    {
                        if (SurfaceApp.isPublished)
                        {
                            btnSaveDraft.Visible = false;
                            // The second argument is true only when the item has no record id yet
                            // (recId 0), which marks an unsaved item. Published surfaces are
                            // filled by the custom routine and lose the Save Draft button.
                            PopulateSurfaceFormCustom(SurfaceAppItem, SurfaceAppItem.recId == 0);
                        }
                        else
                        {
                            PopulateSurfaceForm(SurfaceAppItem, SurfaceAppItem.recId == 0);
                        }

                    }
                    oSurface surfaceApp = SurfaceApp;

                    ScriptManager sMan1 = ScriptManager.GetCurrent(Page);
                    // The applicant-info print button sits inside its own UpdatePanel and is found
                    // by id; if either lookup misses, nothing is wired.
                    UpdatePanel up = (UpdatePanel)FindControl("upApplicantInfo_ApplicantInformation");
                    if (up != null)
                    {
                        Button btnPrintApplicantInfo = up.FindControl("ApplicantInfo_ApplicantInformation_SBFCanididateReport") as Button;
                        if (btnPrintApplicantInfo != null)
                        {
                            btnPrintApplicantInfo.Click += new EventHandler(surfaceButton_Click);
                            sMan1.RegisterPostBackControl(btnPrintApplicantInfo);
                        }
                    }

                    // The layout toggle is offered to non-mimic users with a type above 3, or to
                    // mimic sessions whose mimicked type is above 3. For example, a non-mimic user
                    // of type 4 qualifies, while a mimic session with mimicUserType 2 does not.
                    if ((user.userType > 3 && user.userType != (int)pNums.UserType.Mimic) || (user.mimicUserType > 3 && user.userType == (int)pNums.UserType.Mimic))
                    {
                        CheckBox chk = (CheckBox)pnlSurfaceForm.FindControl("chkToggleLayout");
                        if (chk != null)
                            chk.Visible = true;

                        // An "Inline" session flag switches inline buttons on and pre-checks the
                        // toggle, then is removed so it only affects this load; without the flag
                        // inline buttons start off.
                        if (utils.verifySession("Inline"))
                        {
                            oSurfaceItem oSurfaceItem = new oSurfaceItem();
                            oSurfaceItem.surfaceId = surfaceApp.recId;

                            ArrayList alItems = xData.GetTypedByCriteriaSpecific(
                                                "recId",
                                                typeof(oSurfaceItem),
                                                "recId",
                                                Session["Inline"].ToString(),
                                                "",
                                                "pal_",
                                                false);
                                    
                            foreach (oSurfaceItem oItem in alItems)
                            {
                                break;
                            }

                            EnableInlineButtons(true);
                            chk.Checked = true;
                            utils.disposeSession("Inline");
                        }
                        else
                        {
                            EnableInlineButtons(false);
                            chk.Checked = false;
                        }
                    }
                    else
                    {
                        // Users outside that rule never see the toggle, and inline buttons stay
                        // off.
                        chkToggleLayout.Visible = false;
                        EnableInlineButtons(false);
                    }
                }
                else
                {
                    // On postbacks the applicant-info print handler must be attached again,
                    // because Click handlers added in code are lost between requests.
                    UpdatePanel up = (UpdatePanel)FindControl("upApplicantInfo_ApplicantInformation");
                    Button btnPrintApplicantInfo = up != null ? up.FindControl("ApplicantInfo_ApplicantInformation_SBFCanididateReport") as Button : null;
                    if (btnPrintApplicantInfo != null)
                    {
                        btnPrintApplicantInfo.Click += new EventHandler(surfaceButton_Click);
                        sManager.RegisterPostBackControl(btnPrintApplicantInfo);
                    }

                    // For an unfinished wizard with a remembered tab, the tab fields are fetched
                    // again so MaintainActiveTab can keep the user on that tab after the postback;
                    // a null or empty ActiveTabPanel skips this.
                    if (!isWizComplete)
                        if (SurfaceApp.isWizzard)
                        {
                            if (ActiveTabPanel != null)
                            {
                                if (ActiveTabPanel != string.Empty)
                                {
                                    ArrayList alFields = xData.GetTypedByCriteriaSpecific(
                                        "recId",
                                        typeof(oSurfaceField),
                                        "surfaceId,isActive,parentId,surfaceFieldTypeId",
                                        SurfaceApp.recId + ",1,0," + (int)pNums.FieldType.Tab,
                                        "sequence",
                                        "pal_",
                                        false);

                                    MaintainActiveTab(alFields, false);
                                }

                            }
                        }

                }

                // A grid edit type of zero or below falls back to the main grid option's value.
                if (SurfaceAppGridEditTypeId <= 0)
                {
                    SurfaceAppGridEditTypeId = MainGridOptions.surfaceGridEditTypeId;
                }
                // Refreshes the surface UpdatePanel so the layout changes reach the browser on
                // partial postbacks.
                upSurface.Update();
            }
            else
            {
                // With no surface known, a parcel holding the current ids and an empty item is
                // stored, and the page reloads without its query string so the next load takes the
                // parcel branch.
                oSurfaceControlParcel oParcel = new oSurfaceControlParcel();
                oParcel.SurfaceApp = SurfaceApp;
                oParcel.SurfaceAppItem = new oSurfaceItem();
                oParcel.ParentSurfaceId = ParentSurfaceId;
                oParcel.ParentSurfaceItemId = ParentSurfaceItemId;
                oParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                oParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                oParcel.IsChildSurface = IsChildSurface;
                oParcel.IsSubChildSurface = IsSubChildSurface;
                oParcel.IsClone = IsClone;
                Session["SurfaceControlParcel"] = oParcel;
                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
            }
        }
        catch (Exception err)
        {
            // Logs with the method name, then redirects to /error; passing false skips
            // Response.End, which would otherwise raise a ThreadAbortException inside this catch.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Starts a new item through NewItem; does nothing when no surface is loaded.
    /// </summary>
    protected void btnNew_Click(object sender, EventArgs e)
    {
        try
        {
            if (SurfaceApp != null)
                NewItem();
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the bulk update modal over the grid. It clears any earlier result, refreshes the
    /// modal's UpdatePanel and registers a startup script that shows the Bootstrap modal once the
    /// partial postback completes.
    /// </summary>
    protected void btnBulkUpdate_Click(object sender, EventArgs e)
    {
        TogglePanels("pnlSurfaceGrid");
        lblBulkUpdateResult.Text = "";
        pnlBulkUpdateResult.Visible = false;

        upBulkUpdate.Update();
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showBulkUpdateModal", "$('#modBulkUpdate').modal('show');", true);
    }

    protected void btnSaveBulkUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            // An empty bulk-update panel means no field editors exist, so the user gets a message
            // and the modal reopens. The script first removes leftover backdrops and the
            // modal-open body class, so reopening after the async postback does not stack a second
            // backdrop.
            if (pnlBulkUpdate.Controls.Count <= 0)
            {
                TogglePanels("pnlSurfaceGrid");
                pnlBulkUpdateResult.Visible = true;
                lblBulkUpdateResult.Text = "No fields to update.";
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showBulkUpdateModal", "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');$('#modBulkUpdate').modal('show');", true);
                return;
            }

            Boolean isUpdated = false;
            int itemCount = 0;
            ArrayList alGridColumns = null;
            pnlBulkUpdateResult.Visible = true;

            // The message is picked in order: no selected items, then success, which also clears
            // the editors through ClearBulkUpdate, otherwise failure.
            if (itemCount == 0)
                lblBulkUpdateResult.Text = "No items have been selected.";
            else if (isUpdated)
            {
                ClearBulkUpdate(alGridColumns);

                lblBulkUpdateResult.Text = "All selected items have been updated successfully.";
            }
            else
                lblBulkUpdateResult.Text = "Bulk update failed.";

            upBulkUpdate.Update();
            // Same cleanup-and-reopen script as the empty case, so the result label is seen inside
            // the modal.
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showBulkUpdateModal", "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');$('#modBulkUpdate').modal('show');", true);
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkEdit_Click(object sender, EventArgs e)
    {
        try
        {
            // GetType() is compared exactly, so only a plain LinkButton passes; a subclass of
            // LinkButton would be ignored.
            if (sender.GetType() == typeof(LinkButton))
            {
                // The repeater item is two parents up, so the button must stay nested one control
                // deep inside the item template or this cast throws.
                RepeaterItem container = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                // CommandArgument must be a whole number: int.Parse throws otherwise, and the
                // catch sends the user to /error. Ids of 0 or below are ignored.
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (itemId > 0)
                    EditSurface(itemId, container);

            }
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkClone_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem container = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);
                // Same id parsing and type check as edit; only positive ids are cloned.
                if (itemId > 0)
                    CloneSurface(itemId);
            }
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkUserLink_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem container = (RepeaterItem)((LinkButton)sender).Parent.Parent;

                int itemId = int.Parse(((LinkButton)sender).CommandArgument);

                if (itemId > 0)
                {
                    // The selected id reaches the user-link control through session, and
                    // ReloadControl makes it pick that id up before the modal opens. The modal id
                    // is "modUserLinks" followed by the surface name, so a surface named Sample
                    // opens "#modUserLinksSample".
                    Session["userLinkItemId"] = itemId;
                    ((IControlBase)FindControl("userLink")).ReloadControl();
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myModalUserLink", "$('#modUserLinks" + SurfaceApp.name + "').modal();", true);
                }
                
            }
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkUserLinkChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // In the child grid the button sits directly in the repeater item, so one Parent
                // step is used here instead of the two in lnkUserLink_Click.
                RepeaterItem container = (RepeaterItem)((LinkButton)sender).Parent;

                int itemId = int.Parse(((LinkButton)sender).CommandArgument);

                if (itemId > 0)
                {
                    Session["userLinkItemId"] = itemId;
                    ((IControlBase)FindControl("userLink")).ReloadControl();
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myModalUserLink", "$('#modUserLinks" + SurfaceApp.name + "').modal();", true);
                }

            }
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnViewEdit_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton lnkButton = (LinkButton)sender;

                int itemId = int.Parse(((LinkButton)sender).CommandArgument);

                if (itemId > 0)
                {
                    // Looks up the item by record id; an id with no match returns no rows and
                    // leaves the form as it was, apart from the panel refresh at the end.
                    ArrayList alSurfaceItems = xData.GetTypedByCriteriaSpecific(
                                            "rcId",
                                            typeof(oSurfaceItem),
                                            "recId",
                                            itemId.ToString(),
                                            "",
                                            "pal_",
                                            false);

                    foreach (oSurfaceItem surfaceItem in alSurfaceItems)
                    {
                        SurfaceAppItem = surfaceItem;
                        SurfaceAppItemId = surfaceItem.recId;
                        // Cleared so the form opens on its first tab rather than the tab last used
                        // for another item.
                        ActiveTabPanel = string.Empty;

                        // Published surfaces go through the custom population routine; false marks
                        // the item as an existing one.
                        if (SurfaceApp.isPublished)
                        {
                            PopulateSurfaceFormCustom(surfaceItem, false);
                        }
                        else
                        {
                            PopulateSurfaceForm(surfaceItem, false);
                        }

                        // Run after the form is filled; each call is given the control ids of a
                        // date-of-birth source and an age target, or of the patient-type field.
                        CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");
                        SetPatientType("PatientType_PatientType_PatientType");

                        // A wizard edit starts at the first step, so Next shows and Finish stays
                        // hidden.
                        if (SurfaceApp.isWizzard)
                        {
                            btnFinish.Visible = false;
                            btnNext.Visible = true;
                        }
                        TogglePanels("pnlSurfaceForm");

                        // Modal surfaces show the form in a Bootstrap modal whose id is
                        // "modSurfaceForm" followed by the surface name.
                        if (SurfaceApp.isModal)
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
                    }
                }

            }
            // Runs even when the sender check or the id check fails, so the panel always refreshes
            // on this click unless an exception occurs first.
            upSurface.Update();
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkView_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);

                if (itemId > 0)
                {
                    ArrayList alSurfaceItems = xData.GetTypedByCriteriaSpecific(
                                                "rcId",
                                                typeof(oSurfaceItem),
                                                "recId",
                                                itemId.ToString(),
                                                "",
                                                "pal_",
                                                false);

                    foreach (oSurfaceItem surfaceItem in alSurfaceItems)
                    {
                        SurfaceAppItem = surfaceItem;
                        SurfaceAppItemId = surfaceItem.recId;
                        ActiveTabPanel = string.Empty;
                        // Clearing the wizard flag before SurfaceApp goes into the parcel makes
                        // the view page lay the item out as a plain form rather than step by step.
                        SurfaceApp.isWizzard = false;

                        oSurfaceControlParcel oParcel = new oSurfaceControlParcel();
                        oParcel.SurfaceApp = SurfaceApp;
                        oParcel.SurfaceAppItem = surfaceItem;
                        oParcel.ParentSurfaceId = ParentSurfaceId;
                        oParcel.ParentSurfaceItemId = ParentSurfaceItemId;
                        oParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                        oParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                        oParcel.IsChildSurface = IsChildSurface;
                        oParcel.IsSubChildSurface = IsSubChildSurface;
                        oParcel.IsClone = IsClone;
                        Session["SurfaceControlParcel"] = oParcel;
                        // The parcel carries the item itself, and ?mode=view is added to the bare
                        // URL so the next Page_Load opens it in view mode.
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
                    }
                }

            }
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkRemove_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton lnkButton = (LinkButton)sender;

                int itemId = int.Parse(lnkButton.CommandArgument);

                //handle parent child removal
                ArrayList alSurfaceFields = xData.GetTypedByCriteriaSpecific(
                                            "recId",
                                            typeof(oSurfaceField),
                                            "surfaceFieldName",
                                            "ParentSurfaceItemId",
                                            "",
                                            "pal_",
                                            false);

                // Child items are found through field data: for every field named
                // ParentSurfaceItemId, data rows whose numeric value equals the removed id belong
                // to child items. For example, removing item 57 also flags each item whose
                // ParentSurfaceItemId field holds 57.
                foreach (oSurfaceField field in alSurfaceFields)
                {
                    ArrayList alSurfaceFieldData = xData.GetTypedByCriteriaSpecific(
                                        "recId",
                                        typeof(oSurfaceFieldData),
                                        "surfaceFieldID,surfaceFieldValueNum",
                                        field.recId + "," + itemId.ToString(),
                                        "",
                                        "pal_",
                                        false);

                    foreach (oSurfaceFieldData oData in alSurfaceFieldData)
                    {
                        ArrayList alSurfaceItems = xData.GetTypedByCriteriaSpecific(
                                                    "recId",
                                                    typeof(oSurfaceItem),
                                                    "recId",
                                                    oData.surfaceItemId.ToString(),
                                                    "",
                                                    "pal_",
                                                    false);

                        foreach (oSurfaceItem surfaceItem in alSurfaceItems)
                        {
                            surfaceItem.isDeleted = true;
                            // Removal is a soft delete: isDeleted is saved through UpdateTyped,
                            // and the item leaves the query table only when that save succeeds.
                            if (xData.UpdateTyped("recId", surfaceItem.recId.ToString(), typeof(oSurfaceItem), surfaceItem, "pal_", false))
                            {
                                xData.DeleteSurfaceItemFromQueryTable(surfaceItem.surfaceId, surfaceItem.recId, false);
                            }
                        }
                    }
                }


                // The selected item is handled after its children; besides the soft delete and
                // query-table removal, its published copy is deleted, and the success message
                // shows only when its own update succeeds.
                ArrayList alSurfaceItem = xData.GetTypedByCriteriaSpecific(
                                        "recId",
                                        typeof(oSurfaceItem),
                                        "recId",
                                        itemId.ToString(),
                                        "",
                                        "pal_",
                                        false);

                foreach (oSurfaceItem surfaceItem in alSurfaceItem)
                {
                    surfaceItem.isDeleted = true;
                    if (xData.UpdateTyped("recId", surfaceItem.recId.ToString(), typeof(oSurfaceItem), surfaceItem, "pal_", false))
                    {
                        xData.DeleteSurfaceItemFromQueryTable(surfaceItem.surfaceId, surfaceItem.recId, false);
                        xData.DeletePublishedSurfaceItem(surfaceItem.surfaceId, surfaceItem.recId);
                        pnlResult.Visible = true;
                        lblResult.Text = "the selected item was deleted successfully.";
                    }
                    
                }
            }
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Discards the current item and grid edit type, then returns one level up: from a child
    /// surface to its parent item, otherwise to a blank form of the same surface.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        try
        {
            SurfaceAppItem = null;
            SurfaceAppItemId = 0;
            SurfaceAppGridEditTypeId = 0;

            // For a child surface, the parent item is loaded by ParentSurfaceItemId and its
            // surface by the item's surfaceId, then reopened in form mode.
            if (IsChildSurface)
            {
                        foreach (oSurfaceItem parentAppItem in xData.GetTypedByCriteriaSpecific("recId",
                                                            typeof(oSurfaceItem),
                                                            "recId",
                                                            ParentSurfaceItemId.ToString(),
                                                            "",
                                                            "pal_", false))
                        {
                            foreach (oSurface parentApp in xData.GetTypedByCriteriaSpecific("recId",
                                                            typeof(oSurface),
                                                            "recId",
                                                            parentAppItem.surfaceId.ToString(),
                                                            "",
                                                            "pal_", false))
                            {

                                oSurfaceControlParcel oParcel = new oSurfaceControlParcel();
                                oParcel.SurfaceApp = parentApp;
                                oParcel.SurfaceAppItem = parentAppItem;
                                // A sub-child goes back to being a child of the ChildParent
                                // surface and item; a plain child goes back to a top-level surface
                                // with every parent id set to 0 and all flags cleared.
                                if (IsSubChildSurface)
                                {
                                    oParcel.ParentSurfaceId = ChildParentSurfaceId;
                                    oParcel.ParentSurfaceItemId = ChildParentSurfaceItemId;
                                    oParcel.ChildParentSurfaceId = 0;
                                    oParcel.ChildParentSurfaceItemId = 0;
                                    oParcel.IsChildSurface = true;
                                    oParcel.IsSubChildSurface = false;
                                    oParcel.IsClone = false;
                                }
                                else
                                {
                                    oParcel.ParentSurfaceId = 0;
                                    oParcel.ParentSurfaceItemId = 0;
                                    oParcel.ChildParentSurfaceId = 0;
                                    oParcel.ChildParentSurfaceItemId = 0;
                                    oParcel.IsChildSurface = false;
                                    oParcel.IsSubChildSurface = false;
                                    oParcel.IsClone = false;
                                }

                                Session["SurfaceControlParcel"] = oParcel;
                                Session["childAppName"] = parentApp.name;
                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form",false);
                                // Redirect with false keeps running code, so these breaks stop
                                // after the first matching surface and the first matching parent
                                // item.
                                break;
                            }
                            break;
                        }
            }
            else
            {
                // Outside a child context the same surface reloads with a blank item, keeping the
                // current parent ids and flags.
                oSurfaceControlParcel oParcel = new oSurfaceControlParcel();
                oParcel.SurfaceApp = SurfaceApp;
                oParcel.SurfaceAppItem = new oSurfaceItem();
                oParcel.ParentSurfaceId = ParentSurfaceId;
                oParcel.ParentSurfaceItemId = ParentSurfaceItemId;
                oParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                oParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                oParcel.IsChildSurface = IsChildSurface;
                oParcel.IsSubChildSurface = IsSubChildSurface;
                oParcel.IsClone = IsClone;
                Session["SurfaceControlParcel"] = oParcel;
                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0],false);
            }
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
