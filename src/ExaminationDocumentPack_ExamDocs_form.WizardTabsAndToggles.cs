/*
 * Decides which tabs of a surface form are shown and which one is active, in both step-by-step
 * wizard mode and plain tab layout, and shows or hides dependent fields when a checkbox or radio
 * button list changes. Each tab method walks the same ordered list of surface fields and finds
 * each tab's li control by a name built from a prefix and the field name. Each also applies one
 * access rule: the user's type, or the mimic type while mimicking, must reach the field's access
 * level. Wizard navigation hides the tab whose client ID is in ActiveTabPanel, stores the next
 * eligible tab there, and on postbacks queues a client script that selects it. The toggle handlers
 * look up dependent fields through xData by action type 3, set their wrapper divs' visibility,
 * blank their inputs when hidden and refresh the update panel.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using framework_business;
using framework_library;
using System.Security.Cryptography;

/// <summary>
/// Classname: ExaminationDocumentPack.ExamDocs_form (Surface)
/// Area:      ExaminationDocumentPack
/// Table:     ExamDocs (URS)
/// StGen 5/15/2018 9:17:11 AM
/// </summary>

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : ISurfaceBase
{
    #region wizzard

    //form tabs
    private void MaintainActiveTab(ArrayList fieldTabs, bool isView = false)
    {
        // counter is the 1-based position in fieldTabs, and scripts and the hidden field use
        // counter - 1. It advances for every entry, even skipped or hidden ones, so the index
        // matches the entry's place in the whole list.
        int counter = 0;
        bool firstVisible = false;
        // Tab controls are named li_f plus the field name on the edit form and li_v plus the field
        // name on the view, so isView picks which set is touched.
        string prefix = (isView ? "v" : "f");
        // Without a session user the default oUser is kept, and the access checks below run
        // against its values.
        oUser User = new oUser();
        if (utils.verifySession("user"))
        {
            User = (oUser)this.Session["user"];
        }
        foreach (oSurfaceField sf in fieldTabs)
        {
            counter ++;
            // When no control exists under this name the entry is skipped, though counter has
            // already moved.
            HtmlGenericControl liTab = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("li_" + prefix + sf.surfaceFieldName);
            if (liTab != null)
            {
                // A normal user's userType must be at least the field's accessLevel, while a
                // mimicking user is checked by mimicUserType instead. Users failing this get the
                // tab hidden in the last else.
                if ((User.userType >= sf.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= sf.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                {
                    // On a wizard surface only tabs not flagged as hidden from the wizard are
                    // handled here; flagged tabs and all tabs of non-wizard surfaces go to the
                    // next branch.
                    if (this.SurfaceApp.isWizzard && !(sf.isHiddenFromWizzard))
                    {
                        // A tab counts on the edit form unless it is hidden from the form, and on
                        // the view it also counts when it is not hidden from the view.
                        if (!(sf.isHiddenFromForm) || (isView && !(sf.isHiddenFromView)))
                        {
                            // With no stored active tab, the first eligible step becomes current
                            // and starts the wizard, so Previous is hidden and Cancel shown.
                            // firstVisible keeps later tabs from claiming it.
                            if ((ActiveTabPanel == null || ActiveTabPanel == string.Empty) && !(firstVisible))
                            {
                                firstVisible = true;
                                liTab.Attributes.Remove("style");
                                // Example: if the first eligible tab is the third entry, counter
                                // is 3 and the script becomes setCurrentTab(2,'fsurfaceTabs'
                                // followed by the surface name).
                                string js = @"setCurrentTab(" + (counter - 1) + ",'fsurfaceTabs" + this.SurfaceApp.name + "')";
                                // Scripts are queued only on postbacks; on the first request
                                // nothing is registered here.
                                if (this.Page.IsPostBack)
                                {
                                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "clickDefaultTrigger", js, true);
                                }
                                btnPrevious.Visible = false;
                                btnCancelWizzard.Visible = true;
                            }
                            else if (ActiveTabPanel == liTab.ClientID)
                            {
                                // When the stored active tab is this li, its inline style is
                                // cleared and its class reset to tb-item before the script
                                // reselects it on the client.
                                liTab.Attributes.Remove("style");
                                liTab.Attributes.Remove("class");
                                liTab.Attributes.Add("class", "tb-item");
                                string js = "setCurrentTab(" + (counter - 1) + ",'fsurfaceTabs" + this.SurfaceApp.name + "');";
                                if (this.Page.IsPostBack)
                                {
                                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "setCurrentTab1", js, true);
                                }
                            }
                        }
                    }
                    else if (!(this.SurfaceApp.isWizzard) || (this.SurfaceAppItem != null && this.SurfaceAppItem.isWizardCompleted))
                    {
                        // Plain tab mode applies when the surface is not a wizard or, for tabs
                        // hidden from the wizard, once the item's wizard is completed. Otherwise
                        // the tab is hidden in the else further down.
                        if ((ActiveTabPanel == null || ActiveTabPanel == string.Empty))
                        {
                            if (!(sf.isHiddenFromForm) || (isView && !(sf.isHiddenFromView)))
                            {
                                if (!(firstVisible))
                                {
                                    firstVisible = true;
                                    liTab.Attributes.Remove("style");
                                    // The jQuery selector targets the li at index counter - 1
                                    // inside fsurfaceTabs or vsurfaceTabs and calls tab('show') on
                                    // its anchor.
                                    string js = @"$('#" + prefix + "surfaceTabs li:eq(" + (counter - 1) + ") a').tab('show');";
                                    if (this.Page.IsPostBack)
                                    {
                                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "clickDefaultTrigger", js, true);
                                    }

                                    // hfTabIndex on the master page carries the start tab index on
                                    // the first request. It is blanked on postbacks, where the
                                    // startup script does the selecting instead. The master page
                                    // must contain that control.
                                    var myMasterHf = this.Page.Master.FindControl("hfTabIndex") as HiddenField;
                                    if (!this.Page.IsPostBack)
                                    {
                                        // Example: counter 3 on the first request writes 2.
                                        myMasterHf.Value = (counter - 1).ToString();
                                    }
                                    else
                                    {
                                        myMasterHf.Value = "";
                                    }
                                }
                            }
                        }
                        else if (liTab.ClientID == ActiveTabPanel)
                        {
                            // The stored active tab is reselected by the same index rule, so it
                            // stays current across postbacks.
                            string jsActiveTab = "$('#" + prefix + "surfaceTabs li:eq(" + (counter - 1) + ") a').tab('show');"; 
                            if (this.Page.IsPostBack)
                            {
                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "clickActiveTab", jsActiveTab, true);
                            }
                            var myMasterHf = this.Page.Master.FindControl("hfTabIndex") as HiddenField;
                            if (!this.Page.IsPostBack)
                                myMasterHf.Value = (counter - 1).ToString();
                            else
                                myMasterHf.Value = "";
                        }
                    }
                    else
                    {
                        // On a wizard surface whose item is not completed, tabs hidden from the
                        // wizard get the tb-item class and display:none.
                        liTab.Attributes.Remove("style");
                        liTab.Attributes.Remove("class");
                        liTab.Attributes.Add("class", "tb-item");
                        liTab.Attributes.Add("style", "display: none");
                    }
                }
                else
                {
                    // Users below the tab's access level get the tab hidden the same way.
                    liTab.Attributes.Remove("style");
                    liTab.Attributes.Remove("class");
                    liTab.Attributes.Add("class", "tb-item");
                    liTab.Attributes.Add("style", "display: none");
                }
            }
        }
    }

    /// <summary>
    /// Advances the wizard one step by hiding the tab whose client ID is in ActiveTabPanel and
    /// making the next eligible tab current. A tab is eligible when it is not hidden from the
    /// wizard and passes the access rule. Unlike MaintainActiveTab, this method checks the
    /// class-level User instead of reading the session.
    /// </summary>
    private void SetNextTab(ArrayList fieldTabs)
    {
        try
        {
            // finalTab ends as the 1-based position of the last eligible entry; comparing it with
            // counter decides between Next and Finish.
            int finalTab = 0;
            int counter = 0;
            bool activeFound = false;
            for (int i = 0; i < fieldTabs.Count; i++)
            {
                oSurfaceField sf = (oSurfaceField)fieldTabs[i];
                if (!sf.isHiddenFromWizzard)
                {
                    if ((User.userType >= sf.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= sf.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                    {
                        finalTab = i + 1;
                    }
                }
            }
            int visTab = 0;
            // maxTab counts eligible entries whether or not their li control exists, and supplies
            // the "of N" part of the step label.
            int maxTab = 0;
            foreach (oSurfaceField sf in fieldTabs)
            {
                if (!sf.isHiddenFromWizzard)
                {
                    if ((User.userType >= sf.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= sf.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                    {
                        maxTab++;
                    }
                }
            }
            foreach (oSurfaceField sf in fieldTabs)
            {
                // counter is the 1-based position of every entry, while visTab counts only
                // eligible tabs that have a control and so gives the step number.
                counter++;
                HtmlGenericControl liTab = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("li_f" + sf.surfaceFieldName);
                if (!sf.isHiddenFromWizzard)
                {
                    if ((User.userType >= sf.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= sf.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                    {
                        if (liTab != null)
                        {
                            visTab++;
                            // activeFound was set on an earlier pass by the active tab, so this is
                            // the first eligible tab after it. Example: entries A, B, C, D with B
                            // hidden from the wizard and A active give finalTab 4 and maxTab 3. A
                            // is hidden, B is skipped, and C becomes current at counter 3 with
                            // visTab 2, so Next stays and the label reads (Step 2 of 3).
                            if (activeFound)
                            {
                                // Any step after the first shows Previous in place of Cancel.
                                btnPrevious.Visible = true;
                                btnCancelWizzard.Visible = false;
                                liTab.Attributes.Remove("style");
                                // ActiveTabPanel now holds this tab's client ID, which
                                // MaintainActiveTab and the next navigation call match against.
                                this.ActiveTabPanel = liTab.ClientID;
                                string js = @"setCurrentTab(" + (counter - 1) + ",'fsurfaceTabs" + this.SurfaceApp.name + "')";
                                if (this.Page.IsPostBack)
                                {
                                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "clickNextTabTrigger", js, true);
                                }
                                // On the last eligible step Finish replaces Next. Its validation
                                // group is the tab ID without li_, so only that step's validators
                                // run. It is none when SurfaceApp.isDisableRequired is set and the
                                // item already has a recId above zero.
                                if (counter == finalTab)
                                {
                                    btnFinish.Visible = true;
                                    if (SurfaceApp.isDisableRequired && SurfaceAppItem.recId > 0)
                                        btnFinish.ValidationGroup = "none";
                                    else
                                        btnFinish.ValidationGroup = liTab.ID.Replace("li_", "");
                                    btnNext.Visible = false;
                                }
                                else
                                {
                                    btnFinish.Visible = false;
                                    // Next gets the same validation-group rule for the step being
                                    // entered.
                                    btnNext.Visible = true;
                                    if (SurfaceApp.isDisableRequired && SurfaceAppItem.recId > 0)
                                        btnNext.ValidationGroup = "none";
                                    else
                                        btnNext.ValidationGroup = liTab.ID.Replace("li_", "");
                                }
                                //add step number
                                if (this.pnlSurfaceForm.FindControl("lbl_f" + sf.surfaceFieldName) != null)
                                {
                                    Label lblNext = (Label)this.pnlSurfaceForm.FindControl("lbl_f" + sf.surfaceFieldName);
                                    // The Contains check keeps the step suffix from being appended
                                    // again when a step is revisited.
                                    if (!(lblNext.Text.Contains("(Step ")))
                                    {
                                        lblNext.Text = lblNext.Text + " (Step " + visTab.ToString() + " of " + maxTab.ToString() + ")";
                                    }
                                }
                                // The reached tab's field recId is stored as lastTabCompleted and
                                // the item is saved at once with xData.UpdateTyped, keyed by
                                // recId. The break ends the walk so only one tab advances per
                                // call.
                                this.SurfaceAppItem.lastTabCompleted = sf.recId;
                                xData.UpdateTyped("recId", SurfaceAppItem.recId.ToString(), typeof(oSurfaceItem), SurfaceAppItem, "pal_", false);
                                break;
                            }
                            else if (this.ActiveTabPanel == liTab.ClientID)
                            {
                                // The current tab is hidden and flagged. If it is the last
                                // eligible tab, the loop ends after it and ActiveTabPanel keeps
                                // its old value.
                                liTab.Attributes.Remove("style");
                                liTab.Attributes.Remove("class");
                                liTab.Attributes.Add("class", "tb-item");
                                liTab.Attributes.Add("style", "display: none");
                                activeFound = true;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure is logged with the session user, and the response is redirected to
            // /error without ending the request.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Moves the wizard back one step by walking the list from the end, hiding the active tab and
    /// making the nearest eligible tab before it current. Unlike SetNextTab, it neither records
    /// lastTabCompleted nor saves the item.
    /// </summary>
    private void SetPreviousTab(ArrayList fieldTabs)
    {
        try
        {
            // Scanning downwards leaves finalTab at the 0-based position of the first eligible
            // entry, which marks the opening step where Cancel replaces Previous.
            int finalTab = fieldTabs.Count;
            for (int i = fieldTabs.Count - 1; i >= 0; i--)
            {
                oSurfaceField sf = (oSurfaceField)fieldTabs[i];
                if (!sf.isHiddenFromWizzard)
                {
                    if ((User.userType >= sf.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= sf.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                    {
                        finalTab = i;
                    }
                }
            }
            int visTab = 0;
            int maxTab = 0;
            foreach (oSurfaceField sf in fieldTabs)
            {
                if (!sf.isHiddenFromWizzard)
                {
                    if ((User.userType >= sf.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= sf.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                    {
                        maxTab++;
                    }
                }
            }
            // visTab starts one past maxTab and drops for each eligible tab met from the end, so
            // it gives the step number counted from the front.
            visTab = maxTab + 1;
            int counter = fieldTabs.Count;
            bool activeFound = false;
            // ArrayList.Reverse works in place, so the caller's list stays reversed after this
            // method returns. counter starts at Count and is decreased before use, so it still
            // yields each entry's original 0-based position.
            fieldTabs.Reverse();
            foreach (oSurfaceField sf in fieldTabs)
            {
                counter--;
                if (!sf.isHiddenFromWizzard)
                {
                    if ((User.userType >= sf.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= sf.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                    {
                        HtmlGenericControl liTab = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("li_f" + sf.surfaceFieldName);
                        if (liTab != null)
                        {
                            visTab--;
                            // Example: three eligible entries A, B, C with C active give finalTab
                            // 0, maxTab 3 and a starting visTab of 4. C (counter 2, visTab 3) is
                            // hidden. B (counter 1, visTab 2) becomes current, shows Previous
                            // because 1 is not 0, and gets (Step 2 of 3).
                            if (activeFound)
                            {
                                liTab.Attributes.Remove("style");
                                // counter is already 0-based here, so no - 1 is applied, unlike in
                                // SetNextTab.
                                string js = @"setCurrentTab(" + (counter) + ",'fsurfaceTabs" + this.SurfaceApp.name + "')";
                                if (this.Page.IsPostBack)
                                {
                                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "clickPreviousTabTrigger", js, true);
                                }

                                // Going back always leaves a later step, so Next is shown and
                                // Finish hidden.
                                btnFinish.Visible = false;
                                btnNext.Visible = true;

                                this.ActiveTabPanel = liTab.ClientID;
                                if (counter == finalTab)
                                {
                                    btnCancelWizzard.Visible = true;
                                    btnPrevious.Visible = false;
                                }
                                else
                                {
                                    btnCancelWizzard.Visible = false;
                                    btnPrevious.Visible = true;
                                }
                                // Next validates the step being entered. This path has no none
                                // override for saved records, unlike SetNextTab.
                                btnNext.ValidationGroup = liTab.ID.Replace("li_", "");
                                if (this.pnlSurfaceForm.FindControl("lbl_f" + sf.surfaceFieldName) != null)
                                {
                                    Label lblPrevious = (Label)this.pnlSurfaceForm.FindControl("lbl_f" + sf.surfaceFieldName);
                                    // An existing step suffix is kept as it is; both paths then
                                    // break out after one tab.
                                    if (lblPrevious.Text.Contains("(Step "))
                                    {
                                        break;
                                    }
                                    lblPrevious.Text = lblPrevious.Text + " (Step " + (visTab).ToString() + " of " + maxTab.ToString() + ")";
                                }
                                break;
                            }
                            // Because the branch above always breaks, this check is reached only
                            // while the active tab has not yet been found.
                            if (this.ActiveTabPanel == liTab.ClientID)
                            {
                                liTab.Attributes.Remove("style");
                                liTab.Attributes.Remove("class");
                                liTab.Attributes.Add("class", "tb-item");
                                liTab.Attributes.Add("style", "display: none");
                                activeFound = true;
                            }
                        }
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
    /// Shows or hides every tab at once by the form/view and access rules, without choosing an
    /// active tab. For the two setup codes checked below, tabs hidden from the wizard are shown to
    /// users whose type, or mimic type while mimicking, is at least 2, and hidden for others.
    /// </summary>
    private void SetTabsVisible(ArrayList fieldTabs, bool isView = false)
    {
        try
        {
            oUser User = new oUser();
            if (utils.verifySession("user"))
            {
                User = (oUser)this.Session["user"];
            }
            // handler.ReturnSetup(false) supplies the Setup whose code picks the rule set below.
            oSetup Setup = handler.ReturnSetup(false);
            string prefix = (isView ? "v" : "f");
            int activeTabCountAll = 0;
            int maxAllCount = 0;
            foreach (object tmp in fieldTabs)
            {
                if (!((oSurfaceField)tmp).isHiddenFromWizzard)
                    maxAllCount++;
            }
            foreach (oSurfaceField sf in fieldTabs)
            {
                HtmlGenericControl liTab = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("li_" + prefix + sf.surfaceFieldName);
                if (liTab != null)
                {
                    if (Setup.code == "SHOU-1" || Setup.code == "GLOB-1")
                    {
                        if (sf.isHiddenFromWizzard)
                        {
                            if ((User.userType >= 2 && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= 2 && User.userType == (int)pNums.UserType.Mimic))
                            {
                                liTab.Attributes.Remove("style");
                            }
                            else if (!(liTab.Attributes.ToString().Contains("style")))
                                liTab.Attributes.Add("style", "display: none");

                        }
                        else
                        {
                            // For these setup codes, tabs that are part of the wizard follow the
                            // same form/view and access rules that other setups apply to every
                            // tab.
                            if (!(sf.isHiddenFromForm) || (isView && !(sf.isHiddenFromView)))
                            {
                                if ((User.userType >= sf.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= sf.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                                {
                                    // A shown tab just loses its inline style, and continue skips
                                    // the hiding step below.
                                    liTab.Attributes.Remove("style");
                                    activeTabCountAll++;
                                    continue;
                                }
                            }
                            // Tabs failing either test fall through to here and get display:none.
                            if (!(liTab.Attributes.ToString().Contains("style")))
                                liTab.Attributes.Add("style", "display: none");
                        }
                    }
                    else
                    {
                        // Other setups apply the form/view and access rules to every tab and
                        // ignore the wizard flag.
                        if (!(sf.isHiddenFromForm) || (isView && !(sf.isHiddenFromView)))
                        {
                            if ((User.userType >= sf.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= sf.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                            {
                                liTab.Attributes.Remove("style");
                                continue;
                            }
                        }
                        if (!(liTab.Attributes.ToString().Contains("style")))
                            liTab.Attributes.Add("style", "display: none");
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
    #endregion

    #region tab layout

    /// <summary>
    /// Lays out tabs as a row of layover pages on non-wizard surfaces. Each accessible tab is
    /// numbered and gets left and right navigation anchors; the left one is hidden on the first
    /// page and the right one on the last.
    /// </summary>
    private void SetTabsVisibleNoWizard(ArrayList fieldTabs, bool isPageLoad = false)
    {
        try
        {
            string prefix = "f";
            string prefixUI = "";
            oUser User = new oUser();
            if (utils.verifySession("user"))
            {
                User = (oUser)this.Session["user"];
            }
            //count total visible tabs:
            int totalTabs = -1;
            // totalTabs starts at -1 and counts accessible entries, so it ends as the 0-based
            // index of the last one. With three accessible tabs it is 2.
            foreach (oSurfaceField sf in fieldTabs)
            {
                if ((User.userType >= sf.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= sf.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                    totalTabs++;
            }
            int counter = -1;
            int offset = -1; // if a tab is hidden for access reasons, it's not a layover page.
            foreach (oSurfaceField sf in fieldTabs)
            {
                counter++;
                HtmlGenericControl liTab = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("li_" + prefix + sf.surfaceFieldName);
                // liSub's ID joins the prefix, the field name, the word Hidden and the field
                // recId; its text receives the page number.
                HtmlGenericControl liSub = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("" + prefix + sf.surfaceFieldName + "Hidden" + sf.recId);
                HtmlAnchor btnLayoverLeft = (HtmlAnchor)this.pnlSurfaceForm.FindControl("btn" + sf.surfaceFieldName + "Left");
                HtmlAnchor btnLayoverRight = (HtmlAnchor)this.pnlSurfaceForm.FindControl("btn" + sf.surfaceFieldName + "Right");
                // A tab is handled only when all four controls exist; otherwise it is skipped and
                // takes no page number.
                if (liTab != null && liSub != null && btnLayoverLeft != null && btnLayoverRight != null)
                {
                    if ((User.userType >= sf.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= sf.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                        liTab.Visible = true;
                    else
                    {
                        liTab.Visible = false;
                        continue;
                    }
                    // On calls other than page load, prefixUI records the class selector of the
                    // first accessible tab.
                    if (prefixUI == "" && !(isPageLoad))
                        prefixUI = "." + prefix + sf.surfaceFieldName + "Hidden" + sf.recId;
                    // offset numbers the handled tabs from 0. Example with totalTabs 2: page 0
                    // hides Left, page 2 hides Right and page 1 shows both. With a single
                    // accessible tab, totalTabs is 0 and the first branch wins, leaving Right
                    // visible.
                    offset++;
                    liSub.InnerText = offset.ToString();
                    if (offset == 0)
                    {
                        btnLayoverLeft.Visible = false;
                        btnLayoverRight.Visible = true;
                    }
                    else if (offset == totalTabs)
                    {
                        btnLayoverLeft.Visible = true;
                        btnLayoverRight.Visible = false;
                    }
                    else
                    {
                        btnLayoverLeft.Visible = true;
                        btnLayoverRight.Visible = true;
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
    #endregion

    //  on the fly toggle visibility for actionType = 3, CHECKBOX
    private void SetToggleViewActionVisibilityCheckboxList(CheckBox chkBox)
    {
        // Handles a checkbox change for action type 3. The source field is named by the checkbox's
        // parent ID, or by the grandparent's ID when the parent has none.
        string id = string.Empty;
        if (chkBox.Parent.ID != null)
            id = chkBox.Parent.ID;
        else
            id = chkBox.Parent.Parent.ID;
        // The source field is looked up by surfaceFieldName and only the first match is used. When
        // none is found nothing happens, not even the panel update.
        ArrayList result = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", id, "", "pal_", false);
        if (result != null && result.Count > 0)
        {
            oSurfaceField sFieldSrc = (oSurfaceField)result[0];

            //  developed 12/10/2015 -> displays or hides based on ActionType = 3 and value
            string displayActionType = "";
            // When several actions have type 3 and action Visible, the last one read supplies
            // displayActionType.
            foreach (oSurfaceAction sAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", "3,Visible", "", "pal_", false))
                displayActionType = sAction.recId.ToString();
            // Criteria names and values are comma lists matched by position: surfaceId is this
            // surface, actionType is 3, action is the id found above and actionSource is the
            // source field's recId.
            ArrayList al = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,actionType,action,actionSource", SurfaceApp.recId + "," + "3," + displayActionType + "," + sFieldSrc.recId, "", "pal_", false);
            foreach (oSurfaceField sfToggleTo in al)
            {
                // Only dependents whose actionValue equals this checkbox's Text react, so one
                // checkbox in a group toggles only its own targets. Their div is shown while
                // checked and hidden when unchecked.
                if (chkBox.Text == sfToggleTo.actionValue)
                {
                    Control divToggle = pnlSurfaceForm.FindControl("divToggleView" + sfToggleTo.surfaceFieldName);
                    if (divToggle != null)
                        divToggle.Visible = chkBox.Checked;

                    // Unchecking blanks the dependent's input whether or not its div was found, so
                    // a hidden field is not left holding a value.
                    if (chkBox.Checked == false)
                    {
                        //clear Visible or Hidden field
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), sfToggleTo.surfaceFieldTypeId))
                        {
                            // The field type id picks which control class to clear. Each cast
                            // expects a control of that type under the field name.
                            case pNums.FieldType.TEXT:
                                ((TextBox)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.TEXTAREA:
                                ((TextBox)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.CHECKTEXT:  //include in status textbox
                                ((TextBox)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.CHECKTEXTAREACOMBO:
                                ((TextBox)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.CHECKTEXTAREA: //include in status textarea
                                ((TextBox)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.COMBO:  //include in status dropdown
                                ((DropDownList)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.CHECK: //include in status checkbox
                                ((CheckBox)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName)).Checked = false;
                                break;
                            case pNums.FieldType.RADIO:    //include in status radiobutton
                                ((RadioButtonList)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.LINECASCADE:  //dynamic listing of controls
                                //this is a listbox
                                //this is a array field
                                ((ListBox)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.PHYSICALSTOCK:  //dynamic listing of controls
                                //this is a collection of fields
                                //this is a array field
                                bool found = false;
                                // Example: with controls named after the field plus 1, 2 and 3,
                                // passes 1 to 3 blank them and pass 4 finds none and stops. The
                                // walk also stops after number 50.
                                for (int i = 0; true; )
                                {
                                    found = false;
                                    i = i + 1;
                                    TextBox tb = (TextBox)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName + i);
                                    if (tb != null)
                                    {
                                        tb.Text = "";
                                        found = true;
                                    }
                                    if (!(found) || i >= 50) break;
                                }
                                break;
                            case pNums.FieldType.CHECKBOXCOMBO: //in this case sfToggleTo.surfaceFieldName is the Panel containing checkboxes
                                //if alternateView is specified, it is not a panel; it's a checkboxlist
                                if (sfToggleTo.alternateView)
                                {
                                    //this is a checkboxlist
                                    CheckBoxList cbl = (CheckBoxList)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName);
                                    // SelectedIndex -1 clears every item of the list.
                                    if (cbl != null)
                                        cbl.SelectedIndex = -1;
                                }
                                else
                                {
                                    //this is a panel
                                    Panel pnlChk = (Panel)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName);
                                    if (pnlChk != null)
                                    {
                                        foreach (Control checkBox in pnlChk.Controls)
                                        {
                                            // The exact type comparison limits this to plain
                                            // CheckBox children. Each one's companion TextBox,
                                            // named by the checkbox ID plus Text, is blanked and
                                            // disabled.
                                            if (checkBox.GetType() == typeof(CheckBox))
                                            {
                                                CheckBox chkBoxField = (CheckBox)checkBox;
                                                chkBoxField.Checked = false;
                                                TextBox tb = (TextBox)checkBox.Parent.FindControl(chkBoxField.ID + "Text");
                                                if (tb != null)
                                                {
                                                    tb.Text = "";
                                                    tb.Enabled = false;
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                        }
                    }

                }
            }
            // The update panel is refreshed so the new visibility and cleared values reach the
            // page on a partial postback.
            upSurface.Update();
        }
    }
    //  developed 12/10/2015 -> displays or hides based on ActionType = 3 and value
    //  ** radiobuttonlists ONLY!!
    private void SetToggleViewActionVisibilityRadioButtonList(RadioButtonList rbl)
    {
        // Same lookup as the checkbox handler, except that the source field is found by the list's
        // own ID. Each dependent is shown only while the selected item's text matches its
        // actionValue.
        ArrayList result = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", rbl.ID, "", "pal_", false);
        if (result != null && result.Count > 0)
        {
            oSurfaceField sFieldSrc = (oSurfaceField)result[0];
            string displayActionType = "";
            foreach (oSurfaceAction sAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", "3,Visible", "", "pal_", false))
                displayActionType = sAction.recId.ToString();
            ArrayList al = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,actionType,action,actionSource", SurfaceApp.recId + "," + "3," + displayActionType + "," + sFieldSrc.recId, "", "pal_", false);
            foreach (oSurfaceField sfToggleTo in al)
            {
                Control divToggle = pnlSurfaceForm.FindControl("divToggleView" + sfToggleTo.surfaceFieldName);
                // Without braces, the else below pairs with the inner if, so a dependent is hidden
                // and cleared only when its div exists. With no selection every such dependent is
                // hidden. Item text has &nbsp; removed and then bare &nbsp; removing the bare form
                // first would leave a stray semicolon. Example: Yes&nbsp; compares as Yes.
                if (divToggle != null)
                    if (rbl.SelectedItem != null && rbl.SelectedItem.Text.Replace("&nbsp;", "").Replace("&nbsp", "") == sfToggleTo.actionValue)
                        divToggle.Visible = true;
                    else
                    {
                        // A mismatch hides the div and then blanks the dependent's input by field
                        // type, as in the checkbox handler.
                        divToggle.Visible = false;
                        //clear Visible or Hidden field
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), sfToggleTo.surfaceFieldTypeId))
                        {
                            case pNums.FieldType.TEXT:
                                ((TextBox)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.TEXTAREA:
                                ((TextBox)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.CHECKTEXT:  //include in status textbox
                                ((TextBox)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.CHECKTEXTAREACOMBO:
                                ((TextBox)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.CHECKTEXTAREA: //include in status textarea
                                ((TextBox)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.COMBO:  //include in status dropdown
                                ((DropDownList)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.CHECK: //include in status checkbox
                                ((CheckBox)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName)).Checked = false;
                                break;
                            case pNums.FieldType.RADIO:    //include in status radiobutton
                                ((RadioButtonList)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.LINECASCADE:  //dynamic listing of controls
                                //this is a listbox
                                //this is a array field
                                ((ListBox)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.PHYSICALSTOCK:  //dynamic listing of controls
                                //this is a collection of fields
                                //this is a array field
                                bool found = false;
                                // Numbered text boxes are blanked until the first missing number
                                // or number 50.
                                for (int i = 0; true; )
                                {
                                    found = false;
                                    i = i + 1;
                                    TextBox tb = (TextBox)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName + i);
                                    if (tb != null)
                                    {
                                        tb.Text = "";
                                        found = true;
                                    }
                                    if (!(found) || i >= 50) break;
                                }
                                break;
                            case pNums.FieldType.CHECKBOXCOMBO: //in this case sfToggleTo.surfaceFieldName is the Panel containing checkboxes
                                //if alternateView is specified, it is not a panel; it's a checkboxlist
                                if (sfToggleTo.alternateView)
                                {
                                    //this is a checkboxlist
                                    CheckBoxList cbl = (CheckBoxList)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName);
                                    if (cbl != null)
                                        cbl.SelectedIndex = -1;
                                }
                                else
                                {
                                    //this is a panel
                                    Panel pnlChk = (Panel)pnlSurfaceForm.FindControl(sfToggleTo.surfaceFieldName);
                                    if (pnlChk != null)
                                    {
                                        foreach (Control checkBox in pnlChk.Controls)
                                        {
                                            if (checkBox.GetType() == typeof(CheckBox))
                                            {
                                                CheckBox chkBoxField = (CheckBox)checkBox;
                                                chkBoxField.Checked = false;
                                                TextBox tb = (TextBox)checkBox.Parent.FindControl(chkBoxField.ID + "Text");
                                                if (tb != null)
                                                {
                                                    tb.Text = "";
                                                    tb.Enabled = false;
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                        }
                    }
            }
            // Reached only when the source field was found.
            upSurface.Update();
        }
    }
}
