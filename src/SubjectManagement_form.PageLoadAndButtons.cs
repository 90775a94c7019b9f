/*
 * Drives a configurable data-entry form: first-load setup, the choice of which button layout to
 * show, and the handlers for new, view, edit, clone, remove, cancel, bulk update and compare. On a
 * first (non-postback) load, Page_Load reads an oSurfaceControlParcel from session, copies the
 * surface, the item and the parent/child chain into the control's properties, and then disposes
 * the parcel. On every load it picks one of three button panels from the wizard flag, wizard
 * completion, user type and setup code, and wires the candidate-report buttons as full-postback
 * triggers. Handlers that navigate (lnkView_Click, btnCancel_Click and Page_Load's own fallback)
 * store a new parcel in session and redirect, so the next request's first-load branch consumes it.
 * Each handler logs any exception with its method name and sends the user to the error page.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Net.Mail;     
using System.Net.Mime;
using Telerik.Web.UI;
using framework_business;
using framework_library;

//Class
public partial class controls_surface_custom_SubjectManagement_form : ISurfaceBase
{
    #region Page_Load
    /// <summary>
    /// Runs on every request. If the surface is known, it configures the buttons and, on first load
    /// only, populates the form. If SurfaceApp is null, the final else rebuilds a parcel from the
    /// remaining properties and redirects to the bare URL so a fresh first load can pick it up.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Stays false unless a wizard surface has an item flagged completed. The postback branch
        // reads it to decide whether to restore the wizard's active tab.
        bool hasWizzardCompleted = false;
        try
        {
            if (!Page.IsPostBack)
            {
                // Clears any redirect target left by an earlier save, so it cannot act on this
                // freshly loaded form.
                utils.disposeSession("SaveSurfaceActionRedirect");

                //check for a session with the control chain
                if (utils.verifySession("SurfaceControlParcel"))
                {
                    // The parcel is placed in session by a navigating handler (view, cancel, or
                    // this method's fallback) just before its redirect.
                    oSurfaceControlParcel parcel;
                    parcel = (oSurfaceControlParcel)Session["SurfaceControlParcel"];

                    this.SurfaceApp = parcel.SurfaceApp;
                    this.SurfaceAppItem = parcel.SurfaceAppItem;
                    // Reads recId straight off the parcel's item. A parcel without an item throws
                    // here, and the catch block below logs it and redirects to the error page.
                    this.SurfaceAppItemId = parcel.SurfaceAppItem.recId;

                    // The parent and child-parent ids describe where this form sits in a nested
                    // chain. btnCancel_Click uses them to work out which form to return to.
                    this.ParentSurfaceItemId = parcel.ParentSurfaceItemId;
                    this.ParentSurfaceId = parcel.ParentSurfaceId;
                    this.ChildParentSurfaceId = parcel.ChildParentSurfaceId;
                    this.ChildParentSurfaceItemId = parcel.ChildParentSurfaceItemId;
                    this.IsChildSurface = parcel.IsChildSurface;
                    this.IsSubChildSurface = parcel.IsSubChildSurface;

                    this.IsClone = parcel.IsClone;

                    // The parcel is used once. A later non-postback load finds no parcel and takes
                    // the redirect branch unless a handler has stored a new one.
                    utils.disposeSession("SurfaceControlParcel");
                }
                else
                {
                    //send back without the querystring
                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                    // Response.Redirect is called with endResponse false, so the request keeps
                    // running. This return is what stops the rest of Page_Load from executing.
                    return;
                }
            }

            //pupulate the radio button list
            if (SurfaceApp != null) PopulateSurfaceFormContentType(SurfaceApp.recId);

            // Fetched once and reused to register postback triggers, both just below and in the
            // postback branch further down.
            ScriptManager scriptManager = ScriptManager.GetCurrent(this.Page);

            //update panel triggers need to be dynamiclly assigned
            Button btnCandidateReport = pnlSurfaceForm.FindControl("ApplicantInformation_ApplicantInformation_SBFCandidateReport") as Button;

            // Handlers attached to controls found at run time are not kept across postbacks, so
            // the click is re-wired on every load. RegisterPostBackControl makes this button do a
            // full postback instead of a partial update-panel refresh.
            if (btnCandidateReport != null)
            {
                btnCandidateReport.Click += new EventHandler(this.surfaceButton_Click);
                scriptManager.RegisterPostBackControl(btnCandidateReport);
            }

            //determine whether the wizzard form needs to navigate to the proper tab
            oUser _oUser = handler.ReturnUser();

            // A null SurfaceApp skips all layout work and falls through to the parcel-rebuild
            // redirect at the end of the try block.
            if (SurfaceApp != null)
            {
                //1. Scenario Wizzard
                if (SurfaceApp.isWizzard)
                {
                    // setup.code is compared against fixed codes below. Together with the user's
                    // type, it picks which button panel is shown.
                    oSetup setup = handler.ReturnSetup(false);

                    ArrayList arGetSurfaceField = new ArrayList();
                   
                    // A null item leaves the wizard marked as not completed, so a new record goes
                    // through the uncompleted path.
                    if(SurfaceAppItem != null) hasWizzardCompleted = SurfaceAppItem.isWizardCompleted;

                    if (!hasWizzardCompleted)
                    {
                        //Admin or global setup can skip wizzard
                        if (_oUser.userType == 1 || setup.code == "GLOB-1")
                        {
                            // The values are comma-joined and matched by position to the five
                            // column names: surfaceId, isActive=1, parentId=0,
                            // surfaceFieldTypeId=Tab, isHiddenFromWizzard=0. For surface 12 this
                            // gives "12,1,0,<Tab value>,0", which selects the active top-level
                            // tabs that are not hidden from the wizard.
                            String queryString = SurfaceApp.recId + ",1,0," + ((int)enums.surfaceFieldType.Tab) + ",0"; //active, parent , tab group
                            arGetSurfaceField = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId,isHiddenFromWizzard", queryString, "sequence", defaults.cacheKey, false);

                            // More than one such tab shows the step-by-step wizard buttons and
                            // hides the save links. One tab or none falls back to a plain save
                            // layout.
                            if (arGetSurfaceField.Count > 1)
                            {
                                this.pnlWizzardButtons.Visible = true;
                                this.pnlFormButtons.Visible = false;
                                this.pnlFormButtonsSingleItem.Visible = false;
                                this.lnkSave.Visible = false;
                                this.lnkRefresh.Visible = false;
                                this.lnkBack.Visible = false;
                            }
                            else
                            {  //Medical Student with Full Access User - need no wizzard - single 1 tab
                                // The same setup code plus user type below 2 picks the single-save
                                // panel. This rule is repeated in the two branches below.
                                if (setup.code == "SHOU-1" && _oUser.userType < 2)
                                {
                                    this.pnlFormButtons.Visible = false;
                                    this.pnlFormButtonsSingleItem.Visible = true;
                                    this.pnlWizzardButtons.Visible = false;
                                    this.lnkSave.Visible = false;
                                    this.lnkRefresh.Visible = false;
                                    this.lnkBack.Visible = false;
                                    // Clearing the validation group leaves validation to the
                                    // client script. When ValidateSurfaceWizardTabs returns false,
                                    // the postback is cancelled.
                                    this.btnSaveSingle.ValidationGroup = "";
                                    this.btnSaveSingle.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                                }
                                else
                                {
                                    // The standard layout shows the three save buttons and the
                                    // save, refresh and back links. All three save buttons are
                                    // routed through the same tab-validation script.
                                    this.pnlFormButtons.Visible = true;
                                    this.pnlFormButtonsSingleItem.Visible = false;
                                    this.pnlWizzardButtons.Visible = false;
                                    this.lnkSave.Visible = true;
                                    this.lnkRefresh.Visible = true;
                                    this.lnkBack.Visible = true;
                                    this.btnSave.ValidationGroup = "";
                                    this.btnSaveAndNew.ValidationGroup = "";
                                    this.btnSaveBack.ValidationGroup = "";
                                    this.btnSave.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                                    this.btnSaveAndNew.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                                    this.btnSaveBack.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                                }
                            }
                        }
                        else
                        { //non Admin user - stay on the same tab if it has been set - make sure to validate the form as well
                            // This query omits the isHiddenFromWizzard column, so tabs hidden from
                            // the wizard are included. They are passed to SetTabsVisible with
                            // false, as in the completed-wizard branch.
                            arGetSurfaceField = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + ((int)enums.surfaceFieldType.Tab), "sequence", defaults.cacheKey, false);
                            SetTabsVisible(arGetSurfaceField, false);

                            // Same single-save versus standard layout choice as the admin branch,
                            // driven by setup code and user type.
                            if (setup.code == "SHOU-1" && _oUser.userType < 2)
                            {
                                this.pnlFormButtons.Visible = false;
                                this.pnlFormButtonsSingleItem.Visible = true;
                                this.pnlWizzardButtons.Visible = false;
                                this.lnkSave.Visible = false;
                                this.lnkRefresh.Visible = false;
                                this.lnkBack.Visible = false;
                                this.btnSaveSingle.ValidationGroup = "";

                                this.btnSaveSingle.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                            }
                            else
                            {
                                this.pnlFormButtons.Visible = true;
                                this.pnlFormButtonsSingleItem.Visible = false;
                                this.pnlWizzardButtons.Visible = false;
                                this.lnkSave.Visible = true;
                                this.lnkRefresh.Visible = true;
                                this.lnkBack.Visible = true;

                                this.btnSave.ValidationGroup = "";
                                this.btnSaveAndNew.ValidationGroup = "";
                                this.btnSaveBack.ValidationGroup = "";
                                this.btnSave.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                                this.btnSaveAndNew.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                                this.btnSaveBack.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";

                            }
                        }
                    }
                    else
                    { //Redirect to first tab
                        // A completed wizard loads every active top-level tab, as the non-admin
                        // branch does, and picks its button layout with the same setup and
                        // user-type rule.
                        arGetSurfaceField = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + ((int)enums.surfaceFieldType.Tab), "sequence", defaults.cacheKey, false);
                        SetTabsVisible(arGetSurfaceField, false);

                        if (setup.code == "SHOU-1" && _oUser.userType < 2)
                        {
                            this.pnlFormButtons.Visible = false;
                            this.pnlFormButtonsSingleItem.Visible = true;
                            this.pnlWizzardButtons.Visible = false;
                            this.lnkSave.Visible = false;
                            this.lnkRefresh.Visible = false;
                            this.lnkBack.Visible = false;
                            this.btnSaveSingle.ValidationGroup = "";

                            this.btnSaveSingle.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                        }
                        else
                        {
                            this.pnlFormButtons.Visible = true;
                            this.pnlFormButtonsSingleItem.Visible = false;
                            this.pnlWizzardButtons.Visible = false;
                            this.lnkSave.Visible = true;
                            this.lnkRefresh.Visible = true;
                            this.lnkBack.Visible = true;
                            this.btnSave.ValidationGroup = "";
                            this.btnSaveAndNew.ValidationGroup = "";
                            this.btnSaveBack.ValidationGroup = "";

                            this.btnSave.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                            this.btnSaveAndNew.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                            this.btnSaveBack.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                        }
                    }
                }
                else {
                    // A non-wizard surface always gets the standard buttons. Its tabs go through
                    // SetTabsVisibleNoWizard with true instead of SetTabsVisible.
                    this.pnlFormButtons.Visible = true;
                    this.pnlFormButtonsSingleItem.Visible = false;
                    this.pnlWizzardButtons.Visible = false;
                    this.lnkSave.Visible = true;
                    this.lnkRefresh.Visible = true;
                    this.lnkBack.Visible = true;

                    ArrayList arGetSurfaceField = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + ((int)enums.surfaceFieldType.Tab), "sequence", defaults.cacheKey, false);
                    SetTabsVisibleNoWizard(arGetSurfaceField, true);
                }

                // The form is filled only on first load. Postbacks rely on the values the controls
                // already hold.
                if (!Page.IsPostBack)
                {
                    pnlSurfaceForm.Enabled = true;
                    btnNew.Enabled = true;

                    if (SurfaceAppItem != null)
                    {
                        // A published surface takes the custom population path and hides Save
                        // Draft. The second argument is true when the item is new (recId 0).
                        if (SurfaceApp.isPublished)
                        {
                            btnSaveDraft.Visible = false;
                            PopulateSurfaceFormCustom(SurfaceAppItem, SurfaceAppItem.recId == 0);
                        }
                        else
                        {
                            PopulateSurfaceForm(SurfaceAppItem, SurfaceAppItem.recId == 0);
                        }
                    }

                    oSurface surfaceApp = SurfaceApp;
                    ScriptManager sScriptManager = ScriptManager.GetCurrent(this.Page);
                    // This lookup uses different control ids from the one near the top of the
                    // method. Whichever candidate-report button exists gets wired.
                    UpdatePanel applicantUpdatePanel = (UpdatePanel)this.FindControl("upApplicantInfo_ApplicantInformation");

                    //add candidate report triggers
                    if (surfaceApp != null)
                    {
                        if (applicantUpdatePanel != null)
                        {
                            Button allApplicantInformationButton = applicantUpdatePanel.FindControl("ApplicantInfo_ApplicantInformation_SBFCanididateReport") as Button;

                            if (allApplicantInformationButton != null)
                            {
                                allApplicantInformationButton.Click += new EventHandler(this.surfaceButton_Click);
                                sScriptManager.RegisterPostBackControl(allApplicantInformationButton);
                            }
                        }
                    }

                    // The layout toggle is shown to user types above Proxy other than Mimic, and
                    // to a Mimic user whose mimicUserType is above Proxy. For example, a Mimic
                    // user whose mimicUserType equals Proxy fails both tests and falls to the else
                    // branch.
                    if ((_oUser.userType > (int)pNums.UserType.Proxy && _oUser.userType != (int)pNums.UserType.Mimic) || (_oUser.mimicUserType > (int)pNums.UserType.Proxy && _oUser.userType == (int)pNums.UserType.Mimic))
                    {
                        CheckBox chkToggle = (CheckBox)pnlSurfaceForm.FindControl("chkToggleLayout");
                        if (chkToggle != null) chkToggle.Visible = true;

                        // The "Inline" session flag turns inline edit buttons on and checks the
                        // toggle for this load only. The flag is then disposed, so the next first
                        // load reverts to off unless it is set again.
                        if (utils.verifySession("Inline"))
                        {
                            oSurfaceItem surfaceItem = new oSurfaceItem();
                            surfaceItem.surfaceId = surfaceApp.recId;

                            foreach (oSurfaceItem inlineItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", Session["Inline"].ToString(), "", defaults.cacheKey, false))
                            {
                                break;
                            }

                            EnableInlineButtons(true);
                            chkToggle.Checked = true;
                            utils.disposeSession("Inline");
                        }
                        else
                        {

                            EnableInlineButtons(false);
                            chkToggle.Checked = false;
                        }
                    }
                    else
                    {
                        // Users below the threshold never see the toggle and always get inline
                        // buttons disabled.
                        this.chkToggleLayout.Visible = false;
                        this.EnableInlineButtons(false);
                    }

                }
                else
                {
                    // On postback the report button's click handler must be re-attached, for the
                    // same reason as the trigger wired near the top.
                    UpdatePanel applicantUpdatePanel = (UpdatePanel)this.FindControl("upApplicantInfo_ApplicantInformation");
                    Button allApplicantInformationButton = applicantUpdatePanel != null ? applicantUpdatePanel.FindControl("ApplicantInfo_ApplicantInformation_SBFCanididateReport") as Button : null;
                    if (allApplicantInformationButton != null)
                    {
                        allApplicantInformationButton.Click += new EventHandler(this.surfaceButton_Click);
                        scriptManager.RegisterPostBackControl(allApplicantInformationButton);
                    }

                    // The active tab is restored only for an unfinished wizard that has a recorded
                    // tab name. btnViewEdit_Click clears ActiveTabPanel, so a freshly opened item
                    // is not restored.
                    if (!hasWizzardCompleted && SurfaceApp.isWizzard && ActiveTabPanel != null && ActiveTabPanel != string.Empty)
                    {
                        ArrayList arGetSurfaceField = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + ((int)enums.surfaceFieldType.Tab), "sequence", defaults.cacheKey, false);
                        MaintainActiveTab(arGetSurfaceField, false);
                    }
                }

                // Zero or negative means not yet loaded, so the value is copied from
                // MainGridOptions. btnCancel_Click resets it to 0 so the next load re-reads it.
                if (this.SurfaceAppGridEditTypeId <= 0)
                {
                    int gridEditTypeId = (int)enums.SurfaceAppGridEditType.None;
                    gridEditTypeId = this.MainGridOptions.surfaceGridEditTypeId;
                    this.SurfaceAppGridEditTypeId = gridEditTypeId;
                }

                // Forces the surface update panel to re-render, so button visibility changes made
                // during a partial postback reach the browser.
                this.upSurface.Update();
            }
            else
            {
                //Session should be reset after 20 minutes
                oSurfaceControlParcel parcel = new oSurfaceControlParcel();
                // Reached when SurfaceApp is null. Whatever chain properties remain are packed
                // with an empty item, so the redirect lands on a first load that reads this
                // parcel.
                parcel.SurfaceApp = this.SurfaceApp;
                parcel.SurfaceAppItem = new oSurfaceItem();

                parcel.ParentSurfaceId = this.ParentSurfaceId;
                parcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
                parcel.ChildParentSurfaceId = this.ChildParentSurfaceId;
                parcel.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                parcel.IsChildSurface = this.IsChildSurface;
                parcel.IsSubChildSurface = this.IsSubChildSurface;
                parcel.IsClone = this.IsClone;

                Session["SurfaceControlParcel"] = parcel;

                //send back without the querystring
                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                return;
            }
        }
        catch (Exception ex)
        {
            // Logs the exception with this method's name and the session user, then redirects.
            // This logging and redirect pattern repeats in every handler below.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect(defaults.accessPath + defaults.accessFolder + "error", false);
            return;
        }
    }
    #endregion

    #region New Button
    /// <summary>
    /// Creating an item needs a known surface. NewItem does the work, and the click is ignored when
    /// SurfaceApp is null.
    /// </summary>
    protected void btnNew_Click(object sender, EventArgs e)
    {
        try
        {
            if (SurfaceApp != null)
            {
                NewItem();
            }

           
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect(defaults.accessPath + defaults.accessFolder + "error", false);
            return;
        }
    }

    /// <summary>
    /// Shows the grid panel and clears any earlier bulk-update result before the modal opens. The
    /// startup script opens the modal on the client after the response renders.
    /// </summary>
    protected void btnBulkUpdate_Click(object sender, EventArgs e)
    {
        this.TogglePanels("pnlSurfaceGrid");

        lblBulkUpdateResult.Text = "";
        pnlBulkUpdateResult.Visible = false;

        this.upBulkUpdate.Update();

        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showBulkUpdateModal", "$('#modBulkUpdate').modal('show');", true);
    }

    /// <summary>
    /// The result message depends on whether pnlBulkUpdate holds any field controls. If it holds
    /// none, the grid is shown with a "No fields to update" message. Either way, the modal is
    /// reopened afterwards.
    /// </summary>
    protected void btnSaveBulkUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            if (pnlBulkUpdate.Controls.Count > 0)
            {
                bool result = false;
                int selectedIndex = 0;
                ArrayList arrItemValues = null;

                // The result panel is made visible before the message is chosen, so every outcome
                // below is displayed.
                pnlBulkUpdateResult.Visible = true;

                if (selectedIndex == 0)
                    lblBulkUpdateResult.Text = "No items have been selected.";
                else
                {
                    if (result == true)
                    {
                        this.ClearBulkUpdate(arrItemValues);
                        lblBulkUpdateResult.Text = "All selected items have been updated successfully.";
                    }
                    else
                        lblBulkUpdateResult.Text = "Bulk update failed.";
                }

                // Refreshes only the bulk-update panel, so the message appears without
                // re-rendering the whole surface.
                this.upBulkUpdate.Update();
            }
            else
            {
                this.TogglePanels("pnlSurfaceGrid");
                pnlBulkUpdateResult.Visible = true;
                lblBulkUpdateResult.Text = "No fields to update.";
            }

            // Removes any leftover backdrop and modal-open class before showing the modal again.
            // Otherwise a partial postback could leave a second backdrop stacked under the modal.
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showBulkUpdateModal", "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');$('#modBulkUpdate').modal('show');", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect(defaults.accessPath + defaults.accessFolder + "error", false);
            return;
        }
    }
    #endregion

    #region Grid Edit Remove Buttons

    #region lnkEdit
    /// <summary>
    /// The link's CommandArgument carries the item id, and Parent.Parent expects the link to sit
    /// one container deep inside a RepeaterItem. A non-numeric argument or a different nesting
    /// throws, which goes to the error page. Ids of zero or below are ignored.
    /// </summary>
    protected void lnkEdit_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem repItem = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (surfaceItemId > 0)
                {
                    EditSurface(surfaceItemId, repItem);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect(defaults.accessPath + defaults.accessFolder + "error", false);
            return;
        }
    }
    #endregion

    #region lnkClone
    /// <summary>
    /// Same id parsing as lnkEdit_Click. A positive id is handed to CloneSurface.
    /// </summary>
    protected void lnkClone_Click(object sender, EventArgs e)
    {

        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem repItem = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (surfaceItemId > 0)
                {
                    CloneSurface(surfaceItemId);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect(defaults.accessPath + defaults.accessFolder + "error", false);
            return;
        }
    }
    #endregion

    #region lnkUserLink
    /// <summary>
    /// The id must be stored in session before ReloadControl, because the userLink control reads it
    /// from there. The modal's element id includes the surface name, so each surface's modal is
    /// targeted separately.
    /// </summary>
    protected void lnkUserLink_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem repItem = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (surfaceItemId > 0)
                {
                    Session["userLinkItemId"] = surfaceItemId;

                    IControlBase ctrl = (IControlBase)this.FindControl("userLink");
                    ctrl.ReloadControl();

                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myModalUserLink", "$('#modUserLinks" + SurfaceApp.name + "').modal();", true);

                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect(defaults.accessPath + defaults.accessFolder + "error", false);
            return;
        }
    }
    #endregion

    /// <summary>
    /// Same as lnkUserLink_Click, except the link sits directly inside its RepeaterItem, so only
    /// one Parent is walked.
    /// </summary>
    protected void lnkUserLinkChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem repItem = (RepeaterItem)((LinkButton)sender).Parent;
                int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (surfaceItemId > 0)
                {
                    Session["userLinkItemId"] = surfaceItemId;

                    IControlBase ctrl = (IControlBase)this.FindControl("userLink");
                    ctrl.ReloadControl();

                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myModalUserLink", "$('#modUserLinks" + SurfaceApp.name + "').modal();", true);

                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect(defaults.accessPath + defaults.accessFolder + "error", false);
            return;
        }
    }

    #region btnViewEdit
    /// <summary>
    /// Loads the item into the form in place, without a redirect. Clearing ActiveTabPanel stops the
    /// postback branch of Page_Load from restoring an earlier wizard tab.
    /// </summary>
    protected void btnViewEdit_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton lnkEdit = (LinkButton)sender;
                int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (surfaceItemId > 0)
                {
                    // The lookup yields at most the item matching the id. With no match, nothing
                    // changes except the panel refresh below.
                    foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString(), "", defaults.cacheKey, false))
                    {
                        SurfaceAppItem = surfaceItem;
                        SurfaceAppItemId = surfaceItem.recId;
                        ActiveTabPanel = String.Empty;

                        if (SurfaceApp.isPublished)
                        {
                            PopulateSurfaceFormCustom(surfaceItem, false);
                        }
                        else
                        {
                            PopulateSurfaceForm(surfaceItem, false);
                        }

                        // Each call pairs a date-of-birth field with an age field by control id.
                        // Which pair applies depends on which fields this surface contains.
                        CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");

                        SetPatientType("PatientType_PatientType_PatientType");

                        // A wizard reopened on an existing item starts with Next shown and Finish
                        // hidden.
                        if (SurfaceApp.isWizzard)
                        {
                            btnFinish.Visible = false;
                            btnNext.Visible = true;
                        }

                        TogglePanels("pnlSurfaceForm");

                        // A modal surface opens its form in a dialog whose element id includes the
                        // surface name.
                        if (SurfaceApp.isModal)
                        {
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
                        }
                    }
                }
            }
            this.upSurface.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect(defaults.accessPath + defaults.accessFolder + "error", false);
            return;
        }
    }
    #endregion

    #region lnkView
    /// <summary>
    /// Unlike btnViewEdit_Click, this hands the item to the next request through a parcel and
    /// redirects with mode=view.
    /// </summary>
    protected void lnkView_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (surfaceItemId > 0)
                {
                    foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString(), "", defaults.cacheKey, false))
                    {
                        SurfaceAppItem = surfaceItem;
                        SurfaceAppItemId = surfaceItem.recId;
                        ActiveTabPanel = String.Empty;

                        // The wizard flag is turned off on the surface object that goes into the
                        // parcel, so the next Page_Load takes the non-wizard button layout.
                        SurfaceApp.isWizzard = false;

                        oSurfaceControlParcel parcel = new oSurfaceControlParcel();
                        parcel.SurfaceApp = this.SurfaceApp;
                        parcel.SurfaceAppItem = surfaceItem;

                        parcel.ParentSurfaceId = this.ParentSurfaceId;
                        parcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
                        parcel.ChildParentSurfaceId = this.ChildParentSurfaceId;
                        parcel.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                        parcel.IsChildSurface = this.IsChildSurface;
                        parcel.IsSubChildSurface = this.IsSubChildSurface;

                        parcel.IsClone = this.IsClone;

                        Session["SurfaceControlParcel"] = parcel;

                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect(defaults.accessPath + defaults.accessFolder + "error", false);
            return;
        }
    }
    #endregion
    
    #region lnkRemove
    /// <summary>
    /// Removal is a soft delete: isDeleted is set and the row is removed from the query table.
    /// Related child items are deleted first, then the item itself.
    /// </summary>
    protected void lnkRemove_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);

                //remove related items
                foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", "ParentSurfaceItemId", "", defaults.cacheKey, false))
                {
                    // Child items are found through field data whose field is named
                    // ParentSurfaceItemId and whose numeric value equals the removed id. For
                    // example, removing item 40 also deletes item 55 if item 55 stores 40 in that
                    // field.
                    foreach (oSurfaceFieldData surfaceFieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueNum", surfaceField.recId + "," + surfaceItemId.ToString(), "", defaults.cacheKey, false))
                    {
                        foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceFieldData.surfaceItemId.ToString(), "", defaults.cacheKey, false))
                        {
                            surfaceItem.isDeleted = true;
                            // Only an item whose update succeeded is removed from the query table.
                            // A failed update leaves it untouched.
                            if (xData.UpdateTyped("recId", surfaceItem.recId.ToString(), typeof(oSurfaceItem), surfaceItem, defaults.cacheKey, false))
                            {
                                xData.DeleteSurfaceItemFromQueryTable(surfaceItem.surfaceId, surfaceItem.recId, false);
                            }
                        }
                    }
                }

                foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString(), "", defaults.cacheKey, false))
                {
                    surfaceItem.isDeleted = true;
                    // The success message appears only when the main item's update succeeds. The
                    // published copy is removed only in that case too.
                    if (xData.UpdateTyped("recId", surfaceItem.recId.ToString(), typeof(oSurfaceItem), surfaceItem, defaults.cacheKey, false))
                    {
                        xData.DeleteSurfaceItemFromQueryTable(surfaceItem.surfaceId, surfaceItem.recId, false);
                        xData.DeletePublishedSurfaceItem(surfaceItem.surfaceId, surfaceItem.recId);
                        pnlResult.Visible = true;
                        lblResult.Text = "the selected item was deleted successfully.";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect(defaults.accessPath + defaults.accessFolder + "error", false);
            return;
        }
    }
    #endregion

    #endregion

    #region Grid Form Buttons

    #region btnCancel
    /// <summary>
    /// Clears the current item and the grid edit type, so the next load starts clean and Page_Load
    /// reloads the edit type.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        try
        {
            this.SurfaceAppItem = null;
            this.SurfaceAppItemId = 0;
            this.SurfaceAppGridEditTypeId = 0;

            // A child form returns to its parent item's form. The parent item is looked up by
            // ParentSurfaceItemId, and its surface by the item's surfaceId.
            if (base.IsChildSurface)
            {
                string childSurfaceName = string.Empty;
                foreach (oSurfaceItem surfaceItemChild in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", this.ParentSurfaceItemId.ToString(), "", defaults.cacheKey, false))
                {
                    foreach (oSurface surApp in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceItemChild.surfaceId.ToString(), "", defaults.cacheKey, false))
                    {
                        oSurfaceControlParcel parcel = new oSurfaceControlParcel();
                        parcel.SurfaceApp = surApp;
                        parcel.SurfaceAppItem = surfaceItemChild;

                        // Going back from a sub-child shifts the chain up one level: the
                        // child-parent ids become the parent ids and the form stays a child. Going
                        // back from a plain child produces a top-level parcel.
                        if (base.IsSubChildSurface)
                        {
                            parcel.ParentSurfaceId = this.ChildParentSurfaceId;
                            parcel.ParentSurfaceItemId = this.ChildParentSurfaceItemId;
                            parcel.ChildParentSurfaceId = 0;
                            parcel.ChildParentSurfaceItemId = 0;
                            parcel.IsChildSurface = true;
                            parcel.IsSubChildSurface = false;
                            parcel.IsClone = false;
                        }
                        else
                        {
                            parcel.ParentSurfaceId = 0;
                            parcel.ParentSurfaceItemId = 0;
                            parcel.ChildParentSurfaceId = 0;
                            parcel.ChildParentSurfaceItemId = 0;
                            parcel.IsChildSurface = false;
                            parcel.IsSubChildSurface = false;
                            parcel.IsClone = false;
                        }


                        Session["SurfaceControlParcel"] = parcel;
                        Session["childAppName"] = surApp.name;

                        // The redirect asks for mode=form, and the first-load branch of Page_Load
                        // reads the parcel stored just above.
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                        break;
                    }
                    // Breaking both loops means only the first matching parent item and surface
                    // are used.
                    break;
                }
            }
            else
            {
                // Same parcel-and-redirect pattern as Page_Load's fallback: an empty item and the
                // current chain, sent to the URL without its query string.
                oSurfaceControlParcel parcel = new oSurfaceControlParcel();
                parcel.SurfaceApp = this.SurfaceApp;
                parcel.SurfaceAppItem = new oSurfaceItem();

                parcel.ParentSurfaceId = this.ParentSurfaceId;
                parcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
                parcel.ChildParentSurfaceId = this.ChildParentSurfaceId;
                parcel.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                parcel.IsChildSurface = this.IsChildSurface;
                parcel.IsSubChildSurface = this.IsSubChildSurface;
                parcel.IsClone = this.IsClone;

                Session["SurfaceControlParcel"] = parcel;

                //send back without the querystring
                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect(defaults.accessPath + defaults.accessFolder + "error", false);
            return;
        }
    }
    #endregion

    #endregion

    #region ddlCompare_SelectedIndexChanged
    /// <summary>
    /// The dropdown's own ID encodes which compare slot it fills and, optionally, which grid it
    /// belongs to.
    /// </summary>
    protected void ddlCompare_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            DropDownList ddl = (DropDownList)sender;

            //get the number at the end of the control id
            int compareNumber = System.Convert.ToInt32(ddl.ID.Substring(ddl.ID.IndexOf('_') + 1, 1));
            string surfaceItemId = ddl.SelectedValue;

            //get the gridid
            string gridId = "";
            // Each "__" removed shortens the ID by 2, so a difference above 2 means at least two
            // occurrences. In "ddlCompare_1__a__9" the difference is 4, so the grid id is "9". An
            // ID with a single "__" leaves the grid id empty.
            if ((ddl.ID.Length - ddl.ID.Replace("__", "").Length) > 2)
            {
                gridId = ddl.ID.Substring(ddl.ID.LastIndexOf("__") + 2);
            }

            // Only the first item matching the selected value is shown in the compare view. With
            // no match, nothing happens.
            foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceItemId, "", defaults.cacheKey, false))
            {
                PopulateSurfaceCompareView(surfaceItem, compareNumber, gridId);
                break;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect(defaults.accessPath + defaults.accessFolder + "error", false);
            return;
        }
    }
    #endregion

}
