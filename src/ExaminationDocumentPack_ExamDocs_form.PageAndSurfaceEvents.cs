/*
 * Drives a surface form control: on first load it restores the surface, item and parent/child
 * context from an oSurfaceControlParcel kept in Session, then builds the field controls and picks
 * which button panels to show. The panels depend on the wizard flag, whether the item's wizard is
 * completed, the user type and the setup code. The grid and form handlers below either refill the
 * form in place or store a fresh parcel in Session and redirect to this page's bare URL, where
 * Page_Load reads it back. Records are fetched with xData.GetTypedByCriteriaSpecific, which pairs
 * comma-separated field names with values by position. Every handler logs exceptions through
 * exception.HandleException and redirects to /error.
 */
using System;
using System.Data.SqlClient;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Linq;
using System.Reflection;

using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : ISurfaceBase
{
    #region Page Events

    /// <summary>
    /// Runs on every request. A first request takes its context from the Session parcel. Every
    /// request with a surface rebuilds the content type, wires the report buttons and picks the
    /// button layout. A first request also fills the form and sets up inline editing, while a
    /// postback restores the active wizard tab. When SurfaceApp is null, a parcel is stored and the
    /// page redirects to itself.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Becomes true only for a wizard app whose current item is flagged completed. The postback
        // branch reads it again to decide whether to restore the active tab.
        bool isWizzardCompleted = false;

        try
        {
            // The parcel is read only on the first request; postbacks use whatever SurfaceApp and
            // the related properties hold at that point.
            if (!Page.IsPostBack)
            {
                // Drops any redirect target left in Session by an earlier save, so it cannot carry
                // into this form.
                utils.disposeSession("SaveSurfaceActionRedirect");

                // The handlers below and the fallback at the end of this method store this parcel
                // just before they redirect back here.
                if (utils.verifySession("SurfaceControlParcel"))
                {
                    oSurfaceControlParcel parcel = (oSurfaceControlParcel)Session["SurfaceControlParcel"];
                    SurfaceApp = parcel.SurfaceApp;
                    SurfaceAppItem = parcel.SurfaceAppItem;
                    SurfaceAppItemId = parcel.SurfaceAppItem.recId;
                    base.ParentSurfaceItemId = parcel.ParentSurfaceItemId;
                    ParentSurfaceId = parcel.ParentSurfaceId;
                    ChildParentSurfaceId = parcel.ChildParentSurfaceId;
                    ChildParentSurfaceItemId = parcel.ChildParentSurfaceItemId;
                    IsChildSurface = parcel.IsChildSurface;
                    IsSubChildSurface = parcel.IsSubChildSurface;
                    IsClone = parcel.IsClone;

                    // The parcel is disposed right after it is read, so a later GET without a
                    // fresh parcel goes to the redirect branch instead.
                    utils.disposeSession("SurfaceControlParcel");
                }
                else
                {
                    // Redirects to the URL without its query string. Passing false leaves the
                    // response running, so the return is what stops the rest of the method.
                    Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0], false);
                    return;
                }
            }

            // The field controls are built before the FindControl lookups below, so that those
            // lookups can find the dynamic buttons.
            if (SurfaceApp != null)
                PopulateSurfaceFormContentType(SurfaceApp.recId);

            // add the post back button for the candidate report
            ScriptManager scriptManager = ScriptManager.GetCurrent(Page);
            // Dynamic buttons lose their event wiring between requests, so the Click handler and
            // the postback registration are added again on every load.
            Button btnReport = pnlSurfaceForm.FindControl("ApplicantInformation_ApplicantInformation_SBFCandidateReport") as Button;

            if (btnReport != null)
            {
                btnReport.Click += new EventHandler(surfaceButton_Click);
                // Registering the button as a postback control makes its click do a full postback
                // instead of a partial UpdatePanel update.
                scriptManager.RegisterPostBackControl(btnReport);
            }

            // The user's userType, and mimicUserType for mimic users, feeds the layout and
            // inline-editing choices below.
            oUser cUser = handler.ReturnUser();

            // whizzard layout
            if (SurfaceApp != null)
            {
                // There are three layouts: a stepping wizard, a wizard shown with all its tabs,
                // and a plain form. The code picks one from isWizzard, item completion, userType
                // and the setup code.
                if (SurfaceApp.isWizzard)
                {
                    oSetup setup = handler.ReturnSetup(false);
                    ArrayList arrField = new ArrayList();

                    if (SurfaceAppItem != null)
                        isWizzardCompleted = SurfaceAppItem.isWizardCompleted;

                    // Example: a wizard app, an item that is not completed and userType 1 takes
                    // this branch. Once the item is completed, the else branch applies for every
                    // user.
                    if (!isWizzardCompleted && (cUser.userType == 1 || setup.code == "GLOB-1"))
                    {
                        // The two lists pair up by position: surfaceId = app id, isActive = 1,
                        // parentId = 0, surfaceFieldTypeId = TableName, isHiddenFromWizzard = 0.
                        // The results are sorted by sequence.
                        arrField = xData.GetTypedByCriteriaSpecific("recId",
                            typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId,isHiddenFromWizzard",
                            SurfaceApp.recId + ",1,0," + (int)oSurfaceFieldType.Field.Type.TableName + ",0", "sequence", "pal_", false);

                        // With two or more such fields, the Next/Finish panel replaces all the
                        // save panels and links. With one field or none, the ordinary save buttons
                        // are used.
                        if (arrField.Count > 1)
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
                            // Under the SHOU-1 setup, users with userType 0 or 1 get the single
                            // Save panel. Everyone else gets Save, Save and New, and Save and
                            // Back.
                            if (setup.code == "SHOU-1" && cUser.userType < 2)
                            {
                                pnlFormButtons.Visible = false;
                                pnlFormButtonsSingleItem.Visible = true;
                                pnlWizzardButtons.Visible = false;

                                lnkSave.Visible = false;
                                lnkRefresh.Visible = false;
                                lnkBack.Visible = false;

                                // Clearing the validation group hands checking to the
                                // ValidateSurfaceWizardTabs script. A false return from it cancels
                                // the postback.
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
                        // This is the same query without the isHiddenFromWizzard filter, so fields
                        // hidden from the wizard are included once it is not stepping.
                        arrField = xData.GetTypedByCriteriaSpecific("recId",
                            typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId",
                            SurfaceApp.recId + ",1,0," + (int)oSurfaceFieldType.Field.Type.TableName, "sequence", "pal_", false);

                        SetTabsVisible(arrField, false);

                        // The same split as in the stepping branch: SHOU-1 with userType below 2
                        // gets the single Save panel, otherwise the full set.
                        if (setup.code == "SHOU-1" && cUser.userType < 2)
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
                    // A non-wizard app always shows the full save panel and the Save, Refresh and
                    // Back links, whatever the user type.
                    pnlFormButtons.Visible = true;
                    pnlFormButtonsSingleItem.Visible = false;
                    pnlWizzardButtons.Visible = false;

                    lnkSave.Visible = true;
                    lnkRefresh.Visible = true;
                    lnkBack.Visible = true;

                    ArrayList arrField = xData.GetTypedByCriteriaSpecific("recId",
                        typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId",
                        SurfaceApp.recId + ",1,0," + (int)oSurfaceFieldType.Field.Type.TableName, "sequence", "pal_", false);

                    SetTabsVisibleNoWizard(arrField, true);
                }

                // This work runs on the first request only: enable the form, fill it from the
                // restored item and set up inline editing.
                if (!Page.IsPostBack)
                {
                    pnlSurfaceForm.Enabled = true;
                    btnNew.Enabled = true;

                    // The else belongs to the isPublished test, so a null item leaves the form
                    // unfilled. A recId of 0 marks a new item and is passed as the second
                    // argument.
                    if (SurfaceAppItem != null)
                        if (SurfaceApp.isPublished)
                        {
                            btnSaveDraft.Visible = false;
                            PopulateSurfaceFormCustom(SurfaceAppItem, (SurfaceAppItem.recId == 0));
                        }
                        else
                            PopulateSurfaceForm(SurfaceAppItem, (SurfaceAppItem.recId == 0));

                    oSurface surface = SurfaceApp;
                        
                    scriptManager = ScriptManager.GetCurrent(Page);
                    // A second report button, with its own ID, sits inside this named UpdatePanel.
                    // The postback branch below wires it the same way.
                    UpdatePanel upConnectMain = (UpdatePanel)this.FindControl("upApplicantInfo_ApplicantInformation");

                    if (upConnectMain != null)
                    {
                        Button btnConnect = upConnectMain.FindControl("ApplicantInfo_ApplicantInformation_SBFCanididateReport") as Button;

                        if (btnConnect != null)
                        {
                            btnConnect.Click += new EventHandler(surfaceButton_Click);
                            scriptManager.RegisterPostBackControl(btnConnect);
                        }
                    }

                    // The inline layout toggle is shown for non-mimic users with userType above 3,
                    // or for mimic users whose mimicUserType is above 3. Example: userType 5 shows
                    // it, and a mimic user with mimicUserType 2 does not.
                    if ((cUser.userType > 3 && cUser.userType != (int)pNums.UserType.Mimic) || (cUser.mimicUserType > 3 && cUser.userType == (int)pNums.UserType.Mimic))
                    {
                        CheckBox chkInLine = (CheckBox)pnlSurfaceForm.FindControl("chkToggleLayout");

                        if (chkInLine != null)
                            chkInLine.Visible = true;

                        // An "Inline" session value turns the inline buttons on for this load and
                        // is then disposed, so the next first request starts with them off.
                        if (utils.verifySession("Inline"))
                        {
                            oSurfaceItem si = new oSurfaceItem();
                            si.surfaceId = surface.recId;
                            oSurfaceItem itm = new oSurfaceItem();

                            foreach (object obj in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", Session["Inline"].ToString(), "", "pal_", false))
                            {
                                itm = (oSurfaceItem)obj;
                                break;
                            }

                            EnableInlineButtons(true);

                            chkInLine.Checked = true;

                            utils.disposeSession("Inline");
                        }
                        else
                        {
                            EnableInlineButtons(false);
                            chkInLine.Checked = false;
                        }
                    }
                    else
                    {
                        // This branch uses the chkToggleLayout field directly, where the branch
                        // above looks the control up with FindControl.
                        chkToggleLayout.Visible = false;
                        EnableInlineButtons(false);
                    }
                }
                else
                {
                    // Handlers do not persist across requests, so on a postback the report button
                    // is wired again before its click event is raised.
                    UpdatePanel upConnectMain = (UpdatePanel)this.FindControl("upApplicantInfo_ApplicantInformation");
                    Button btnConnect = upConnectMain != null ? upConnectMain.FindControl("ApplicantInfo_ApplicantInformation_SBFCanididateReport") as Button : null;
                    if (btnConnect != null)
                    {
                        btnConnect.Click += new EventHandler(surfaceButton_Click);
                        scriptManager.RegisterPostBackControl(btnConnect);
                    }

                    // A wizard that is not completed gets its tab restored only when
                    // ActiveTabPanel holds a name. btnViewEdit_Click and lnkView_Click clear that
                    // name, which stops the restore.
                    if (!isWizzardCompleted)
                        if (SurfaceApp.isWizzard)
                            if (ActiveTabPanel != null && ActiveTabPanel != String.Empty)
                            {
                                ArrayList arrField = xData.GetTypedByCriteriaSpecific("recId",
                                    typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId",
                                    SurfaceApp.recId + ",1,0," + (int)oSurfaceFieldType.Field.Type.TableName, "sequence", "pal_", false);

                                MaintainActiveTab(arrField, false);
                            }
                }

                // The grid edit type is taken from MainGridOptions only while no positive value is
                // stored. btnCancel_Click resets it to 0, so the next load reads it again.
                if (SurfaceAppGridEditTypeId <= 0)
                {
                    int appGridEditTypeId = (int)oSurfaceGridEditType.Edit.Modal;

                    appGridEditTypeId = MainGridOptions.surfaceGridEditTypeId;
                    SurfaceAppGridEditTypeId = appGridEditTypeId;
                }

                // Refreshes upSurface so that the visibility changes made above reach the browser
                // on partial postbacks too.
                upSurface.Update();
            }
            else
            {
                // There is no surface context: the current property values and a blank
                // oSurfaceItem go into a parcel, and the redirect lands in the first-request
                // branch.
                oSurfaceControlParcel parcel = new oSurfaceControlParcel();

                parcel.SurfaceApp = SurfaceApp;
                parcel.SurfaceAppItem = new oSurfaceItem();
                parcel.ParentSurfaceId = ParentSurfaceId;
                parcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                parcel.ChildParentSurfaceId = ChildParentSurfaceId;
                parcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                parcel.IsChildSurface = IsChildSurface;
                parcel.IsSubChildSurface = IsSubChildSurface;
                parcel.IsClone = IsClone;

                Session["SurfaceControlParcel"] = parcel;

                Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0], false);
            }
        }
        catch (Exception ex)
        {
            // Logs the exception with the method name and the session user, then redirects to
            // /error without ending the response.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion

    #region Surface Events

    /// <summary>
    /// Starts a new item only when a surface is loaded; otherwise the click does nothing.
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
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the bulk update modal. The grid panel stays visible, the previous result is cleared,
    /// upBulkUpdate is refreshed so its dynamic controls load, and a startup script shows
    /// #modBulkUpdate after the update.
    /// </summary>
    protected void btnBulkUpdate_Click(object sender, EventArgs e)
    {
        TogglePanels("pnlSurfaceGrid");

        lblBulkUpdateResult.Text = "";
        pnlBulkUpdateResult.Visible = false;

        // need a final updatepanel.update to load the dynamic controls
        upBulkUpdate.Update();

        // Optional: force modal to show again
        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showBulkUpdateModal", "$('#modBulkUpdate').modal('show');", true);
    }

    /// <summary>
    /// An empty pnlBulkUpdate is reported at once and the modal is shown again. Otherwise a result
    /// message is chosen and upBulkUpdate is refreshed.
    /// </summary>
    protected void btnSaveBulkUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            // Check if there are any controls to update
            if (pnlBulkUpdate.Controls.Count <= 0)
            {
                // Make sure the main panel remains visible
                TogglePanels("pnlSurfaceGrid");

                pnlBulkUpdateResult.Visible = true;
                lblBulkUpdateResult.Text = "No fields to update.";

                // Optional: force modal to show again
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showBulkUpdateModal", "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');$('#modBulkUpdate').modal('show');", true);

                return;
            }


            // The message is chosen in order: a zero fieldCount first, then process, and otherwise
            // the failure text.
            bool process = false;
            int fieldCount = 0;
            ArrayList arr = null;

            pnlBulkUpdateResult.Visible = true;

            if (fieldCount == 0)
                lblBulkUpdateResult.Text = "No items have been selected.";
            else if (process)
            {
                //update the selected rows with their bulk values
                ClearBulkUpdate(arr);

                lblBulkUpdateResult.Text = "All selected items have been updated successfully.";
            }
            else
                lblBulkUpdateResult.Text = "Bulk update failed.";

            upBulkUpdate.Update();

            // Optional: force modal to show again
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showBulkUpdateModal", "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');$('#modBulkUpdate').modal('show');", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// CommandArgument holds the item's recId. Parent.Parent is cast to RepeaterItem, so the link
    /// must sit one container below the item. A non-numeric argument makes int.Parse throw, which
    /// ends in the /error redirect, and ids of 0 or less are ignored.
    /// </summary>
    protected void lnkEdit_Click(object sender, EventArgs e)
    {
        try
        {
            // This compares the exact type, so an instance of a LinkButton subclass is ignored.
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem item = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int appItemId = int.Parse(((LinkButton)sender).CommandArgument);

                if (appItemId > 0)
                    EditSurface(appItemId, item);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Reads the id the same way as lnkEdit_Click and passes it to CloneSurface.
    /// </summary>
    protected void lnkClone_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem item = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int appItemId = int.Parse(((LinkButton)sender).CommandArgument);

                if (appItemId > 0)
                    CloneSurface(appItemId);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Stores the id in Session["userLinkItemId"] before calling ReloadControl on the userLink
    /// child, so the reload runs with it set. It then opens the modal whose id ends in the app
    /// name, e.g. app "Exams" gives #modUserLinksExams.
    /// </summary>
    protected void lnkUserLink_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem item = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int appItemId = int.Parse(((LinkButton)sender).CommandArgument);

                if (appItemId > 0)
                {
                    Session["userLinkItemId"] = appItemId;

                    IControlBase userLink = (IControlBase)this.FindControl("userLink");
                    userLink.ReloadControl();

                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myModalUserLink", "$('#modUserLinks" + SurfaceApp.name + "').modal();", true);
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
    /// This child-grid variant casts the link's direct Parent to RepeaterItem, so the link must sit
    /// directly in the repeater item.
    /// </summary>
    protected void lnkUserLinkChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem item = (RepeaterItem)((LinkButton)sender).Parent;
                int appItemId = int.Parse(((LinkButton)sender).CommandArgument);

                if (appItemId > 0)
                {
                    Session["userLinkItemId"] = appItemId;

                    IControlBase userLink = (IControlBase)this.FindControl("userLink");
                    userLink.ReloadControl();

                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myModalUserLink", "$('#modUserLinks" + SurfaceApp.name + "').modal();", true);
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
    /// Edits in place, without a redirect. The item is loaded, the form is filled, derived fields
    /// are set, the panels are switched, and modal apps get their modal opened.
    /// </summary>
    protected void btnViewEdit_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton btn = (LinkButton)sender;
                int appItemId = int.Parse(((LinkButton)sender).CommandArgument);

                if (appItemId > 0)
                {
                    // Each returned record goes through the whole body in turn, so the properties
                    // end up holding the last one.
                    foreach (oSurfaceItem itm in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", appItemId.ToString(), "", "pal_", false))
                    {
                        SurfaceAppItem = itm;
                        SurfaceAppItemId = itm.recId;
                        // Clearing the tab name stops Page_Load from restoring a tab on the next
                        // postback.
                        ActiveTabPanel = string.Empty;

                        if (SurfaceApp.isPublished)
                            PopulateSurfaceFormCustom(itm, false); // no wizzard for editing
                        else
                            PopulateSurfaceForm(itm, false);

                        // These run after the form is filled, so the date-of-birth and
                        // patient-type controls already hold this item's values.
                        CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");
                        SetPatientType("PatientType_PatientType_PatientType");

                        // In wizard apps editing starts in step mode, with Finish hidden and Next
                        // shown.
                        if (SurfaceApp.isWizzard)
                        {
                            btnFinish.Visible = false;
                            btnNext.Visible = true;
                        }

                        TogglePanels("pnlSurfaceForm");

                        // Modal apps show the form in the element #modSurfaceForm followed by the
                        // app name.
                        if (SurfaceApp.isModal)
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
                    }
                }
            }

            // Runs even when the sender is not a LinkButton, so the panel refreshes either way.
            upSurface.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the item read-only through a redirect with ?mode=view. The parcel carries the item and
    /// this context to the next first request.
    /// </summary>
    protected void lnkView_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int appItemId = int.Parse(((LinkButton)sender).CommandArgument);

                if (appItemId > 0)
                {
                    foreach (oSurfaceItem itm in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", appItemId.ToString(), "", "pal_", false))
                    {
                        SurfaceAppItem = itm;
                        SurfaceAppItemId = itm.recId;
                        ActiveTabPanel = string.Empty;
                        // This sets isWizzard false on the same SurfaceApp object the parcel
                        // stores, so the redirected load takes the non-wizard layout.
                        SurfaceApp.isWizzard = false;

                        oSurfaceControlParcel parcel = new oSurfaceControlParcel();

                        parcel.SurfaceApp = SurfaceApp;
                        parcel.SurfaceAppItem = itm;
                        parcel.ParentSurfaceId = ParentSurfaceId;
                        parcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                        parcel.ChildParentSurfaceId = ChildParentSurfaceId;
                        parcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                        parcel.IsChildSurface = IsChildSurface;
                        parcel.IsSubChildSurface = IsSubChildSurface;
                        parcel.IsClone = IsClone;

                        Session["SurfaceControlParcel"] = parcel;

                        Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0] + "?mode=view", false);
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
    /// Soft-deletes records: isDeleted is set and saved, and only a successful save removes the row
    /// from the grid query table. Child items go first. Example: removing recId 42 marks each item
    /// with a ParentSurfaceItemId field value of 42, then item 42 itself.
    /// </summary>
    protected void lnkRemove_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int recId = int.Parse(((LinkButton)sender).CommandArgument);

                // child surface?? remove this item from the parent
                foreach (oSurfaceField fld in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", "ParentSurfaceItemId", "", "pal_", false))
                    foreach (oSurfaceFieldData data in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueNum", fld.recId + "," + recId.ToString(), "", "pal_", false))
                        foreach (oSurfaceItem itm in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", data.surfaceItemId.ToString(), "", "pal_", false))
                        {
                            itm.isDeleted = true;

                            if (xData.UpdateTyped("recId", itm.recId.ToString(), typeof(oSurfaceItem), itm, "pal_", false))
                                xData.DeleteSurfaceItemFromQueryTable(itm.surfaceId, itm.recId, false);
                        }

                foreach (oSurfaceItem itm in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", recId.ToString(), "", "pal_", false))
                {
                    itm.isDeleted = true;

                    if (xData.UpdateTyped("recId", itm.recId.ToString(), typeof(oSurfaceItem), itm, "pal_", false))
                    {
                        //delete from grid query table
                        xData.DeleteSurfaceItemFromQueryTable(itm.surfaceId, itm.recId, false);

                        // Only the selected item is also removed from the published items and
                        // reported in lblResult. Child items are removed from the query table
                        // only.
                        xData.DeletePublishedSurfaceItem(itm.surfaceId, itm.recId); // delete from published items

                        pnlResult.Visible = true;
                        lblResult.Text = "the selected item was deleted successfully.";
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
    /// Clears the item state and leaves the form. A child surface returns to its parent's form with
    /// ?mode=form. Any other surface returns to the bare URL with a blank-item parcel.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        try
        {
            SurfaceAppItem = null;
            SurfaceAppItemId = 0;
            SurfaceAppGridEditTypeId = 0;

            if (IsChildSurface)
            {
                //we need to go back up one more level
                foreach (oSurfaceItem itm in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", base.ParentSurfaceItemId.ToString(), "", "pal_", false))
                {
                    foreach (oSurface parentSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", itm.surfaceId.ToString(), "", "pal_", false))
                    {
                        oSurfaceControlParcel parcel = new oSurfaceControlParcel();

                        parcel.SurfaceApp = parentSurface;
                        parcel.SurfaceAppItem = itm;

                        // Example: a sub-child moves up one level, its ChildParent ids become the
                        // parent ids and IsChildSurface stays true. A plain child goes back to the
                        // top level with every id zero.
                        if (IsSubChildSurface)
                        {
                            parcel.ParentSurfaceId = ChildParentSurfaceId;
                            parcel.ParentSurfaceItemId = ChildParentSurfaceItemId;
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

                        Session["childAppName"] = parentSurface.name;
                        Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0] + "?mode=form", false); // return to the original url to open the modal again
                        break;
                    }

                    break;
                }
            }
            else
            {
                oSurfaceControlParcel parcel = new oSurfaceControlParcel();

                parcel.SurfaceApp = SurfaceApp;
                parcel.SurfaceAppItem = new oSurfaceItem();
                parcel.ParentSurfaceId = ParentSurfaceId;
                parcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                parcel.ChildParentSurfaceId = ChildParentSurfaceId;
                parcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                parcel.IsChildSurface = IsChildSurface;
                parcel.IsSubChildSurface = IsSubChildSurface;
                parcel.IsClone = IsClone;

                Session["SurfaceControlParcel"] = parcel;

                Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0], false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills one column of the compare view with the chosen item. The column is the single
    /// character after the first '_' in the ID, so columns run 0 to 9. An ID with two or more "__"
    /// supplies a group id taken after the last one: "ddlCompare_1__x__5" gives column 1 and group
    /// "5", while "ddlCompare_2__7" gives no group.
    /// </summary>
    protected void ddlCompare_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            DropDownList ddlComp = (DropDownList)sender;
            int colNum = System.Convert.ToInt32(ddlComp.ID.Substring(ddlComp.ID.IndexOf('_') + 1, 1));
            String surfaceItemId = ddlComp.SelectedValue;
            String groupID = "";
            if (ddlComp.ID.Length - ddlComp.ID.Replace("__", "").Length > 2)
                groupID = ddlComp.ID.Substring(ddlComp.ID.LastIndexOf("__") + 2);

            // Only the first matching item is shown, because the loop breaks after it.
            foreach (oSurfaceItem itm in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceItemId, "", "pal_", false))
            {
                PopulateSurfaceCompareView(itm, colNum, groupID);
                break;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion
}
