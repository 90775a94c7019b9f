/*
 * Drives the surface form control's page lifecycle and its grid and form buttons. State moves
 * between requests through an oSurfaceControlParcel held in Session["SurfaceControlParcel"].
 * Handlers such as cancel, view and the no-surface path of Page_Load fill a parcel and redirect to
 * the page URL. The next first-time load reads that parcel into the control's properties and
 * removes it from the session. Page_Load then picks which button panels show, based on the wizard
 * flag, wizard completion, user type and setup code, and fills the form on that first load. Row
 * handlers take a record id from the LinkButton's CommandArgument and load, clone, edit, view or
 * soft-delete items through xData; each handler logs any exception and redirects to /error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.DynamicData;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text.RegularExpressions;
using framework_library;
using framework_business;
using System.Reflection;


public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : ISurfaceBase
{
    /// <summary>
    /// Runs on every request. On a first load it restores state from the session parcel. It then
    /// sets up buttons and tabs, fills the form on a first load only, and re-attaches the report
    /// button's click handler on every request, because handler subscriptions do not carry over to
    /// the next request.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Holds SurfaceAppItem.isWizardCompleted once a wizard surface is seen. Later it decides
        // whether a postback should keep the active wizard tab through MaintainActiveTab.
        bool isNextTab = false;
        try
        {
            // The parcel is read only on a first load. Postbacks rely on the properties already
            // set on the control and never look at the session parcel.
            if (!Page.IsPostBack)
            {
                //Remove session
                framework_library.utils.disposeSession("SaveSurfaceActionRedirect");

                // A parcel is expected on every first load. Handlers in this class store one just
                // before they redirect back here.
                if (utils.verifySession("SurfaceControlParcel"))
                {
                    // parcel.SurfaceAppItem must be non-null, since its recId is read a few lines
                    // below.
                    oSurfaceControlParcel parcel = (oSurfaceControlParcel)Session["SurfaceControlParcel"];
                    this.SurfaceApp = parcel.SurfaceApp;
                    this.SurfaceAppItem = parcel.SurfaceAppItem;
                    this.SurfaceAppItemId = parcel.SurfaceAppItem.recId;
                    base.ParentSurfaceItemId = parcel.ParentSurfaceItemId;
                    this.ParentSurfaceId = parcel.ParentSurfaceId;
                    this.ChildParentSurfaceId = parcel.ChildParentSurfaceId;
                    this.ChildParentSurfaceItemId = parcel.ChildParentSurfaceItemId;
                    this.IsChildSurface = parcel.IsChildSurface;
                    this.IsSubChildSurface = parcel.IsSubChildSurface;
                    this.IsClone = parcel.IsClone;

                    // Removed once consumed, so the parcel is applied to one load only. A later
                    // first load without a new parcel takes the redirect branch below.
                    utils.disposeSession("SurfaceControlParcel");
                }
                else
                {
                    // Split('?')[0] keeps only the part before the query string, so
                    // ".../form?mode=view" becomes ".../form". With endResponse false the response
                    // is not ended here, so the return is what stops the rest of Page_Load.
                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                    return;
                }
            }

            //Re-populate Group
            if (utils.verifySession("returnGroup"))
            {
                // A group id left in the session is copied into the master page's hidden field
                // once and then removed, so it is restored a single time.
                var groupId = Session["returnGroup"].ToString();
                // The "as" cast gives null when the control is missing or is not a HiddenField,
                // and the next line checks for that.
                var hfGroup = this.Page.Master.FindControl("hfGroupID") as HiddenField;
                if (hfGroup != null) hfGroup.Value = groupId;
                utils.disposeSession("returnGroup");
            }

            //Re-populate Control
            if (utils.verifySession("returnControl"))
            {
                var controlId = Session["returnControl"].ToString();
                // This direct cast throws if a control with this ID exists but is not a
                // HiddenField. The null check covers only the case where the control is not found.
                var hfControl = (HiddenField)this.Page.Master.FindControl("hfControlID");
                if (hfControl != null) hfControl.Value = controlId;
                utils.disposeSession("returnControl");
            }

            // Runs on postbacks as well as first loads, and before the form's buttons are looked
            // up below.
            if (SurfaceApp != null) PopulateSurfaceFormContentType(SurfaceApp.recId);

            // The page's ScriptManager is used to register buttons as full-postback controls. A
            // click on them then posts the whole page instead of doing a partial UpdatePanel
            // refresh.
            ScriptManager scriptManager = ScriptManager.GetCurrent(Page);

            //Buttons in the Surface Form
            Button btnCandidateReport = pnlSurfaceForm.FindControl("ApplicantInformation_ApplicantInformation_SBFCandidateReport") as Button;
            // The lookup returns null when the form has no field with this ID, and then nothing is
            // wired.
            if (btnCandidateReport != null)
            {
                btnCandidateReport.Click += surfaceButton_Click;
                scriptManager.RegisterPostBackControl(btnCandidateReport);
            }

            // The current user is used for the userType and mimicUserType checks that choose
            // buttons and the layout toggle.
            var user = handler.ReturnUser();

            if (SurfaceApp != null)
            {
                // Wizard surfaces choose between step navigation and plain save buttons.
                // Non-wizard surfaces always get the plain form buttons.
                if (SurfaceApp.isWizzard)
                {
                    var setup = handler.ReturnSetup();
                    var surfaceFieldFormStepCount = new ArrayList();
                    // A null SurfaceAppItem leaves isNextTab false, so it is treated like an item
                    // whose wizard is not completed.
                    if (SurfaceAppItem != null) isNextTab = SurfaceAppItem.isWizardCompleted;
                    if (!isNextTab)
                    {
                        // Only user type 1 or setup code "GLOB-1" take this path. The query pairs
                        // each listed column with the value at the same position in the comma
                        // string: surfaceId, isActive=1, parentId=0, the FormStep type and
                        // isHiddenFromWizzard=0. The rows come back sorted by sequence. For a
                        // surface with recId 12 the value string starts "12,1,0,".
                        if (user.userType == 1 || setup.code == "GLOB-1")
                        {
                            //get all tabs and show them, everything is visible since its new

                            surfaceFieldFormStepCount = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId,isHiddenFromWizzard", SurfaceApp.recId + ",1,0," + (int)App_Library.surfaceFieldType.FormStep + ",0", "sequence", "pal_", false);
                            // With two or more visible form steps the wizard buttons take over,
                            // and the save, refresh and back links are hidden. With zero or one
                            // step the plain save buttons below are used instead.
                            if (surfaceFieldFormStepCount.Count > 1)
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
                                // Setup code "SHOU-1" with a user type below 2 gets the
                                // single-save panel. Every other user gets the three-button form
                                // panel.
                                if (setup.code == "SHOU-1" && user.userType < 2)
                                {
                                    pnlFormButtons.Visible = false;
                                    pnlFormButtonsSingleItem.Visible = true;
                                    pnlWizzardButtons.Visible = false;
                                    lnkSave.Visible = false;
                                    lnkRefresh.Visible = false;
                                    lnkBack.Visible = false;
                                    // The validation group is cleared and the click runs the
                                    // client-side ValidateSurfaceWizardTabs first. Because
                                    // OnClientClick starts with "return", a false result stops the
                                    // postback.
                                    btnSaveSingle.ValidationGroup = "";
                                    btnSaveSingle.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                                }
                                else
                                {
                                    // Save, Save and New, and Save and Back all get the same
                                    // cleared validation group and client-side tab check as the
                                    // single save button.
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
                            // Other users get every active top-level form step, without the
                            // isHiddenFromWizzard filter, passed to SetTabsVisible with false.
                            surfaceFieldFormStepCount = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + (int)App_Library.surfaceFieldType.FormStep, "sequence", "pal_", false);
                            SetTabsVisible(surfaceFieldFormStepCount, false);
                            // The button panel choice repeats the setup-code and user-type rule
                            // used in the branch above.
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
                        //Multiple tabs, show what needs to be shown

                        surfaceFieldFormStepCount = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + (int)App_Library.surfaceFieldType.FormStep, "sequence", "pal_", false);
                        // A completed wizard gets every active top-level form step sent to
                        // SetTabsVisible with false. The buttons then follow the same "SHOU-1" and
                        // user-type rule as the uncompleted path.
                        SetTabsVisible(surfaceFieldFormStepCount, false);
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
                        else {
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
                    // Non-wizard surfaces always show the standard form buttons and links. The
                    // form steps go to SetTabsVisibleNoWizard with true.
                    pnlFormButtons.Visible = true;
                    pnlFormButtonsSingleItem.Visible = false;
                    pnlWizzardButtons.Visible = false;
                    lnkSave.Visible = true;
                    lnkRefresh.Visible = true;
                    lnkBack.Visible = true;
                    var surfaceFieldFormStepCount = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + (int)App_Library.surfaceFieldType.FormStep, "sequence", "pal_", false);
                    SetTabsVisibleNoWizard(surfaceFieldFormStepCount, true);
                }

                // The form is filled only on a first load. Doing it on postbacks would overwrite
                // what the user has entered.
                if (!Page.IsPostBack)
                {
                    pnlSurfaceForm.Enabled = true;
                    btnNew.Enabled = true;

                    // An item whose recId is 0 is passed as new, so PopulateSurfaceForm or
                    // PopulateSurfaceFormCustom gets true as its second argument.
                    if (SurfaceAppItem != null)
                    {
                        // Published surfaces hide Save Draft and fill through
                        // PopulateSurfaceFormCustom. Unpublished ones use PopulateSurfaceForm.
                        if(SurfaceApp.isPublished)
                        {
                            btnSaveDraft.Visible = false;
                            PopulateSurfaceFormCustom(SurfaceAppItem, (SurfaceAppItem.recId == 0));
                        }
                        else
                            PopulateSurfaceForm(SurfaceAppItem, (SurfaceAppItem.recId == 0));
                    }


                    var surfaceApp = SurfaceApp;

                    ScriptManager scriptManager2 = ScriptManager.GetCurrent(Page);
                    //Controls in Dynamic pages
                    var panelapp = (UpdatePanel)this.FindControl("upApplicantInfo_ApplicantInformation");
                    // This button sits inside the applicant-information update panel and has a
                    // different ID from the one wired above, so it is looked up and wired
                    // separately.
                    if (panelapp != null)
                    {
                        var button = panelapp.FindControl("ApplicantInfo_ApplicantInformation_SBFCanididateReport") as Button;
                        if (button != null)
                        {
                            button.Click += surfaceButton_Click;
                            scriptManager2.RegisterPostBackControl(button);
                        }
                    }

                    // && binds tighter than ||, so this reads as (userType > 3 and not Client) or
                    // (mimicUserType > 3 and Client). For example, a Client user with
                    // mimicUserType 4 passes, while a Client user with mimicUserType 2 does not.
                    if (user.userType > 3 && user.userType != (int)pNums.UserType.Client || user.mimicUserType > 3 && user.userType == (int)pNums.UserType.Client)
                    {
                        var layoutToggle = (CheckBox)pnlSurfaceForm.FindControl("chkToggleLayout");
                        if (layoutToggle != null) layoutToggle.Visible = true;

                        // The "Inline" session flag is read once and removed. When present it
                        // ticks the layout toggle and enables the inline buttons; when absent both
                        // are switched off.
                        if (utils.verifySession("Inline"))
                        {
                            EnableInlineButtons(true);
                            layoutToggle.Checked = true;
                            utils.disposeSession("Inline");
                        }
                        else
                        {
                            EnableInlineButtons(false);
                            layoutToggle.Checked = false;
                        }
                    }
                    else
                    {
                        // Users who fail the type check never see the layout toggle, and the
                        // inline buttons stay off.
                        chkToggleLayout.Visible = false;
                        EnableInlineButtons(false);
                    }
                }
                //enable the next tab button if the tab doesn't get repopulated (meaning a wizzard tab is visited)
                else if (!isNextTab && SurfaceApp.isWizzard && ActiveTabPanel != null && ActiveTabPanel != string.Empty)
                {
                    // This runs on postbacks of an uncompleted wizard that has an active tab.
                    // Active top-level form steps are handed to MaintainActiveTab so that tab
                    // stays selected.
                    var surfaceFieldFormStepCount = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + (int)App_Library.surfaceFieldType.FormStep, "sequence", "pal_", false);
                    MaintainActiveTab(surfaceFieldFormStepCount, false);
                }

                if (Page.IsPostBack)
                {
                    // On postbacks the panel button's click handler must be attached again. A
                    // handler added on an earlier request does not survive to this one.
                    var panelapp = (UpdatePanel)this.FindControl("upApplicantInfo_ApplicantInformation");
                    var button = panelapp != null ? panelapp.FindControl("ApplicantInfo_ApplicantInformation_SBFCanididateReport") as Button : null;
                    if (button != null)
                    {
                        button.Click += surfaceButton_Click;
                        scriptManager.RegisterPostBackControl(button);
                    }
                }

                // A value of 0 or less means no grid edit type is set. It is then taken from
                // MainGridOptions.surfaceGridEditTypeId. btnCancel_Click resets the value to 0, so
                // the next load reads it again.
                if (SurfaceAppGridEditTypeId <= 0)
                {
                    int editType = 1;
                    editType = MainGridOptions.surfaceGridEditTypeId;
                    SurfaceAppGridEditTypeId = editType;
                }

                // Forces the surface update panel to re-render, so the changes made above reach
                // the browser on partial postbacks too.
                upSurface.Update();
            }
            else
            {
                // With no surface loaded, a parcel is built from the current properties with a
                // blank item. It is stored and the browser is sent to the bare page URL, so the
                // next first load goes through the parcel path above.
                oSurfaceControlParcel parcel = new oSurfaceControlParcel();
                parcel.SurfaceApp = this.SurfaceApp;
                parcel.SurfaceAppItem = new oSurfaceItem();
                parcel.ParentSurfaceId = this.ParentSurfaceId;
                parcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                parcel.ChildParentSurfaceId = this.ChildParentSurfaceId;
                parcel.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                parcel.IsChildSurface = this.IsChildSurface;
                parcel.IsSubChildSurface = this.IsSubChildSurface;
                parcel.IsClone = this.IsClone;

                Session["SurfaceControlParcel"] = parcel;

                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
            }
        }
        catch (Exception exc)
        {
            // Every handler here logs the exception under the "surface:" prefix with the current
            // method's name and the session user. It then redirects to /error without ending the
            // response.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Only acts when a surface is loaded. NewItem does the actual reset.
    /// </summary>
    protected void btnNew_Click(object sender, EventArgs e)
    {
        try
        {
            if (SurfaceApp != null) NewItem();
        }
        catch (Exception exc)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Shows the grid panel and clears any earlier result. The bulk update modal is opened by a
    /// startup script that runs in the browser after the response.
    /// </summary>
    protected void btnBulkUpdate_Click(object sender, EventArgs e)
    {
        TogglePanels("pnlSurfaceGrid");
        lblBulkUpdateResult.Text = "";
        pnlBulkUpdateResult.Visible = false;
        upBulkUpdate.Update();
        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showBulkUpdateModal", "$('#modBulkUpdate').modal('show');", true);
    }

    /// <summary>
    /// Bulk fields exist only when pnlBulkUpdate has child controls. Without them the "No fields to
    /// update." message is shown instead.
    /// </summary>
    protected void btnSaveBulkUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            if (pnlBulkUpdate.Controls.Count > 0)
            {
                bool successFlag = false;
                int selectedItems = 0;
                ArrayList itemIds = null;
                pnlBulkUpdateResult.Visible = true;
                // The message is chosen in this order: no items selected, then success (which also
                // calls ClearBulkUpdate with itemIds), then failure.
                if (selectedItems == 0)
                    lblBulkUpdateResult.Text = "No items have been selected.";
                else if (successFlag)
                {
                    ClearBulkUpdate(itemIds);
                    lblBulkUpdateResult.Text = "All selected items have been updated successfully.";
                }
                else
                    lblBulkUpdateResult.Text = "Bulk update failed.";
                upBulkUpdate.Update();
                // The script removes the leftover modal backdrop and modal-open class before
                // reopening the modal. This stops a second backdrop from being stacked after the
                // partial refresh.
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showBulkUpdateModal", "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');$('#modBulkUpdate').modal('show');", true);
                return;
            }
            TogglePanels("pnlSurfaceGrid");
            pnlBulkUpdateResult.Visible = true;
            lblBulkUpdateResult.Text = "No fields to update.";
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showBulkUpdateModal", "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');$('#modBulkUpdate').modal('show');", true);
        }
        catch (Exception exc)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// The row's LinkButton is expected two levels below its RepeaterItem, and its CommandArgument
    /// holds the record id. A non-numeric argument makes Int32.Parse throw, which ends on the error
    /// page. Ids of 0 or less are ignored.
    /// </summary>
    protected void lnkEdit_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                var rptItem = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int key = Int32.Parse(((LinkButton)sender).CommandArgument);
                if (key > 0) EditSurface(key, rptItem);
            }
        }
        catch (Exception exc)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Finds the row the same way as lnkEdit_Click, but only the parsed id is passed on to
    /// CloneSurface.
    /// </summary>
    protected void lnkClone_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                var rptItem = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int key = Int32.Parse(((LinkButton)sender).CommandArgument);
                if (key > 0) CloneSurface(key);
            }
        }
        catch (Exception exc)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"]);
            Response.Redirect("/error", false);
        }
    }


    /// <summary>
    /// Stores the id in Session["userLinkItemId"] for the userLink control and reloads that
    /// control. It then opens the modal whose id is "modUserLinks" followed by the surface name,
    /// for example "#modUserLinksExam" for a surface named "Exam".
    /// </summary>
    protected void lnkUserLink_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem rpt = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int key = Int32.Parse(((LinkButton)sender).CommandArgument);
                if (key > 0)
                {
                    Session["userLinkItemId"] = key;
                    ((IControlBase)this.FindControl("userLink")).ReloadControl();
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myModalUserLink", "$('#modUserLinks" + SurfaceApp.name + "').modal();", true);
                }
            }

        }
        catch (Exception exc)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Same as lnkUserLink_Click, except this LinkButton sits directly in its RepeaterItem, so a
    /// single Parent is taken.
    /// </summary>
    protected void lnkUserLinkChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem rpt = (RepeaterItem)((LinkButton)sender).Parent;
                int key = Int32.Parse(((LinkButton)sender).CommandArgument);
                if (key > 0)
                {
                    Session["userLinkItemId"] = key;
                    ((IControlBase)this.FindControl("userLink")).ReloadControl();
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myModalUserLink", "$('#modUserLinks" + SurfaceApp.name + "').modal();", true);
                }
            }
        }
        catch (Exception exc)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Loads the record with the given id into the form. The form is filled, ages are recalculated
    /// for the two date-of-birth and age field pairs, and the patient type is set. The form panel
    /// is then shown, as a modal when the surface is modal.
    /// </summary>
    protected void btnViewEdit_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                var lb = (LinkButton)sender;
                int key = Int32.Parse(((LinkButton)sender).CommandArgument);
                if (key > 0)
                {
                    List<oSurfaceItem> lstItem = xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", key.ToString(), "", "pal_", false).Cast<oSurfaceItem>().ToList();
                    foreach (oSurfaceItem surfaceItem in lstItem)
                    {
                        SurfaceAppItem = surfaceItem;
                        SurfaceAppItemId = surfaceItem.recId;
                        ActiveTabPanel = string.Empty;
                        if (SurfaceApp.isPublished)
                        {
                            PopulateSurfaceFormCustom(surfaceItem);
                        }
                        else
                            PopulateSurfaceForm(surfaceItem);

                        CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");
                        SetPatientType("PatientType_PatientType_PatientType");

                        // Opening an existing record in a wizard starts with Next shown and Finish
                        // hidden.
                        if (SurfaceApp.isWizzard)
                        {
                            btnFinish.Visible = false;
                            btnNext.Visible = true;
                        }

                        TogglePanels("pnlSurfaceForm");
                        if (SurfaceApp.isModal) ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
                    }
                }
            }
            // Runs even when the sender is not a LinkButton or the id is 0, so the panel is
            // refreshed either way.
            upSurface.Update();
        }
        catch (Exception exc)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the record in view mode through a redirect rather than filling the form in this
    /// request. The parcel carries the item, and Page_Load reads it on the "?mode=view" load.
    /// </summary>
    protected void lnkView_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int key = Int32.Parse(((LinkButton)sender).CommandArgument);
                if (key > 0)
                {
                    List<oSurfaceItem> lstItem = xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", key.ToString(), "", "pal_", false).Cast<oSurfaceItem>().ToList();
                    foreach (oSurfaceItem surfaceItem in lstItem)
                    {
                        SurfaceAppItem = surfaceItem;
                        SurfaceAppItemId = surfaceItem.recId;
                        ActiveTabPanel = string.Empty;
                        //disable wizzard
                        SurfaceApp.isWizzard = false;
                        //populate the view
                        var parcel = new oSurfaceControlParcel();
                        parcel.SurfaceApp = SurfaceApp;
                        parcel.SurfaceAppItem = surfaceItem;
                        parcel.ParentSurfaceId = ParentSurfaceId;
                        parcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                        parcel.ChildParentSurfaceId = ChildParentSurfaceId;
                        parcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                        parcel.IsChildSurface = IsChildSurface;
                        parcel.IsSubChildSurface = IsSubChildSurface;
                        parcel.IsClone = IsClone;
                        Session["SurfaceControlParcel"] = parcel;
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
                    }
                }
            }
        }
        catch (Exception exc)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Deletion is soft: each item's isDeleted is set and saved through UpdateTyped. The item is
    /// removed from the query table only when that save succeeds.
    /// </summary>
    protected void lnkRemove_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int key = Int32.Parse(((LinkButton)sender).CommandArgument);
                List<oSurfaceField> lstField = xData
                    .GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName",
                        "ParentSurfaceItemId", "", "pal_", false).Cast<oSurfaceField>().ToList();

                // For each field the query returns, field data whose surfaceFieldID is that field
                // and whose surfaceFieldValueNum equals the removed id point to linked items, and
                // those items are soft-deleted first.
                foreach (oSurfaceField surfaceField in lstField)
                {
                    List<oSurfaceFieldData> lstFieldData = xData
                        .GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueNum",
                            surfaceField.recId + "," + key, "", "pal_", false).Cast<oSurfaceFieldData>().ToList();

                    foreach (oSurfaceFieldData surfaceFieldData in lstFieldData)
                    {
                        List<oSurfaceItem> lstItem = xData
                            .GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId",
                                surfaceFieldData.surfaceItemId.ToString(), "", "pal_", false).
                            Cast<oSurfaceItem>().ToList();
                        foreach (oSurfaceItem surfaceItem in lstItem)
                        {
                            surfaceItem.isDeleted = true;
                            if (xData.UpdateTyped("recId", surfaceItem.recId.ToString(), typeof(oSurfaceItem), surfaceItem, "pal_", false))
                                xData.DeleteSurfaceItemFromQueryTable(surfaceItem.surfaceId, surfaceItem.recId, false);
                        }
                    }
                }

                // The selected record itself is deleted last. Its published copy is removed too,
                // and the success message shows only when its save succeeded.
                List<oSurfaceItem> lstRecItem = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem),
                        "recId", key.ToString(), "", "pal_", false).Cast<oSurfaceItem>().ToList();
                foreach (oSurfaceItem surfaceItem in lstRecItem)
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
        catch (Exception exc)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Clears the current item and the grid edit type, then redirects. A child surface returns to
    /// its parent record's surface; any other surface reloads itself with a blank item.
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
                // The parent item is found by ParentSurfaceItemId and its surface by surfaceId.
                // Both loops break after the first match, so at most one parcel is stored and one
                // redirect made.
                foreach (oSurfaceItem surfaceItem in xData
                    .GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem),
                        "recId", base.ParentSurfaceItemId.ToString(), "", "pal_", false))
                {
                    foreach (oSurface child in xData
                        .GetTypedByCriteriaSpecific("recId", typeof(oSurface)
                            , "recId", surfaceItem.surfaceId.ToString(), "", "pal_", false))
                    {
                        var parcel = new oSurfaceControlParcel();
                        parcel.SurfaceApp = child;
                        parcel.SurfaceAppItem = surfaceItem;

                        // A sub-child moves up one level. Its ChildParentSurfaceId and
                        // ChildParentSurfaceItemId become the parent ids and it stays a child. A
                        // plain child returns to a top-level surface with every parent id set to
                        // 0.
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
                        // The parent surface's name is kept in Session["childAppName"]. The
                        // redirect adds "?mode=form".
                        Session["childAppName"] = child.name;
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                        break;
                    }
                    break;
                }
            }
            else
            {
                var parcel = new oSurfaceControlParcel();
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
                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
            }
        }
        catch (Exception exc)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// The dropdown ID encodes the compare slot and an optional path. For "ddlCompare_2__A__B" the
    /// single character after the first '_' is "2", so ddlNumber is 2. A non-digit there makes
    /// Convert.ToInt32 throw.
    /// </summary>
    protected void ddlCompare_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            var ddlSender = (DropDownList)sender;
            var ddlNumber = Convert.ToInt32(ddlSender.ID.Substring(ddlSender.ID.IndexOf('_') + 1, 1));
            var compareId = ddlSender.SelectedValue;
            var path = "";

            // Each "__" removed shortens the ID by 2, so a difference above 2 means at least two
            // "__". For "ddlCompare_2__A__B" the difference is 4 and path is "B", taken after the
            // last "__". With one "__" path stays empty.
            if (ddlSender.ID.Length - ddlSender.ID.Replace("__", "").Length > 2)
                path = ddlSender.ID.Substring(ddlSender.ID.LastIndexOf("__") + 2);

            // Only the first record returned for the selected id is shown in the compare view,
            // because of the break.
            List<oSurfaceItem> lstItem = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", compareId, "", "pal_", false).Cast<oSurfaceItem>().ToList();
            foreach(oSurfaceItem surfaceItem in lstItem)
            {
                PopulateSurfaceCompareView(surfaceItem, ddlNumber, path);
                break;
            }
        }
        catch (Exception exc)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
};
