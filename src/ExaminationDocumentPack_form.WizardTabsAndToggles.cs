/*
 * Drives a surface form's tab strip: which tab list items are shown, which tab is selected, and
 * how the wizard's Previous, Next, Finish and Cancel buttons look as the user steps through. It
 * also drives fields that appear or hide when a checkbox or radio choice changes. Tab list items
 * are found by "li_" plus a prefix, "f" for the form or "v" for the view, plus the field name.
 * Access is decided the same way throughout: a candidate is judged on mimicUserType and anyone
 * else on userType, each compared with the field's accessLevel. The wizard methods share state
 * through base.ActiveTabPanel: SetNextTab and SetPreviousTab hide the active item and move
 * ActiveTabPanel to the neighbouring reachable tab, and MaintainActiveTab reads it to reselect
 * that tab. The toggle methods find dependent fields through xData and reset hidden ones with
 * ClearToggledField.
 */
using framework_business;
using framework_library;
using System;
using System.Collections;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class controls_surface_custom_ExaminationDocumentPack_form : ISurfaceBase
{
    /// <summary>
    /// Walks every tab in list order. When no active tab is recorded, the first qualifying tab
    /// becomes the default. Otherwise the tab whose client id equals ActiveTabPanel is reselected.
    /// Tabs the user may not reach, or that the wizard rules exclude, are hidden. Wizard apps
    /// select tabs through setCurrentTab, and other apps through a jQuery tab('show') call.
    /// </summary>
    private void MaintainActiveTab(ArrayList fieldTabs, bool isView = false)
    {
        int tabPosition = 0;
        bool defaultTabChosen = false;
        // The prefix picks view-mode or form-mode list items. It is also part of the non-wizard
        // tab strip selector.
        string prefix = isView ? "v" : "f";
        // Without a session user, the access checks below run against a freshly built oUser and
        // its default levels.
        oUser user = new oUser();
        if (utils.verifySession("user"))
        {
            user = (oUser)base.Session["user"];
        }
        foreach (oSurfaceField field in fieldTabs)
        {
            // tabPosition is the 1-based position among all tabs in the list, including hidden ones, so
            // tabPosition - 1 is the tab index passed to the client script.
            tabPosition++;
            // A tab with no matching list item gets no visibility change, but it has already been
            // counted in tabPosition.
            HtmlGenericControl control = (HtmlGenericControl) this.pnlSurfaceForm.FindControl("li_" + prefix + field.surfaceFieldName);
            if (control != null)
            {
                // For example, a non-candidate with userType 3 passes for a field with accessLevel
                // 2. A candidate with the same values passes only if mimicUserType is also at
                // least 2.
                if (((user.userType >= field.accessLevel) && (user.userType != (int)enumUserSecurityLevel.CANDIDATE)) || ((user.mimicUserType >= field.accessLevel) && (user.userType == (int)enumUserSecurityLevel.CANDIDATE)))
                {
                    // Only tabs not hidden from the wizard take this branch in a wizard app. A
                    // wizard tab hidden from the wizard falls to the next branch, which shows it
                    // only once the item's wizard is completed.
                    if (base.SurfaceApp.isWizzard && !field.isHiddenFromWizzard)
                    {
                        // In view mode, a tab hidden from the form still qualifies if it is not
                        // hidden from the view.
                        if (!field.isHiddenFromForm || (isView && !field.isHiddenFromView))
                        {
                            // defaultTabChosen stops any later qualifying tab from also being
                            // treated as the default.
                            if (string.IsNullOrEmpty(base.ActiveTabPanel) && !defaultTabChosen)
                            {
                                defaultTabChosen = true;
                                control.Attributes.Remove("style");
                                // With tabPosition = 3, this passes tab index 2 and the tab strip id
                                // "fsurfaceTabs" followed by the app name.
                                string script = "setCurrentTab(" + (tabPosition - 1) + ",'fsurfaceTabs" + base.SurfaceApp.name + "')";
                                // The selection script is registered only on postbacks.
                                if (this.Page.IsPostBack)
                                {
                                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "clickDefaultTrigger", script, true);
                                }
                                // The default wizard tab is the first step, so Cancel is offered
                                // in place of Previous.
                                this.btnPrevious.Visible = false;
                                this.btnCancelWizzard.Visible = true;
                            }
                            else if (control.ClientID == base.ActiveTabPanel)
                            {
                                // Dropping the inline style unhides the item, and the class is
                                // reset to the plain tab item class.
                                control.Attributes.Remove("style");
                                control.Attributes.Remove("class");
                                control.Attributes.Add("class", "tb-item");
                                string script = "setCurrentTab(" + (tabPosition - 1) + ",'fsurfaceTabs" + base.SurfaceApp.name + "');";
                                if (this.Page.IsPostBack)
                                {
                                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "setCurrentTab1", script, true);
                                }
                            }
                        }
                    }
                    else if (!base.SurfaceApp.isWizzard || ((base.SurfaceAppItem != null) && base.SurfaceAppItem.isWizardCompleted))
                    {
                        if ((string.IsNullOrEmpty(base.ActiveTabPanel) && (!field.isHiddenFromForm || (isView && !field.isHiddenFromView))) && !defaultTabChosen)
                        {
                            defaultTabChosen = true;
                            control.Attributes.Remove("style");
                            // With prefix "f" and tabPosition 1, the script is "$('#fsurfaceTabs
                            // li:eq(0) a').tab('show');".
                            string script = "$('#" + prefix + "surfaceTabs li:eq(" + (tabPosition - 1) + ") a').tab('show');";
                            if (this.Page.IsPostBack)
                            {
                                // This key is also used for the wizard default. A script whose key
                                // is already registered for the page type is not added again, so
                                // at most one default script runs.
                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "clickDefaultTrigger", script, true);
                            }
                            // On first load, the zero-based tab index is stored in the master
                            // page's hfTabIndex. On postbacks the field is cleared and the
                            // registered script selects the tab instead.
                            HiddenField tabIndexField = this.Page.Master.FindControl("hfTabIndex") as HiddenField;
                            if (!this.Page.IsPostBack)
                            {
                                tabIndexField.Value = (tabPosition - 1).ToString();
                            }
                            else
                            {
                                tabIndexField.Value = "";
                            }
                        }
                        else if (control.ClientID == base.ActiveTabPanel)
                        {
                            // This restores the tab recorded in ActiveTabPanel. It uses its own
                            // script key, so it does not clash with the default-tab script.
                            string script = "$('#" + prefix + "surfaceTabs li:eq(" + (tabPosition - 1) + ") a').tab('show');";
                            if (this.Page.IsPostBack)
                            {
                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "clickActiveTab", script, true);
                            }
                            HiddenField tabIndexField = this.Page.Master.FindControl("hfTabIndex") as HiddenField;
                            if (!this.Page.IsPostBack)
                            {
                                tabIndexField.Value = (tabPosition - 1).ToString();
                            }
                            else
                            {
                                tabIndexField.Value = "";
                            }
                        }
                    }
                    else
                    {
                        // This case covers a tab hidden from the wizard while the item's wizard is
                        // not completed. The tab is hidden with an inline display rule and the
                        // base class.
                        control.Attributes.Remove("style");
                        control.Attributes.Remove("class");
                        control.Attributes.Add("class", "tb-item");
                        control.Attributes.Add("style", "display: none");
                    }
                }
                else
                {
                    // The user lacks access, so the tab is hidden the same way.
                    control.Attributes.Remove("style");
                    control.Attributes.Remove("class");
                    control.Attributes.Add("class", "tb-item");
                    control.Attributes.Add("style", "display: none");
                }
            }
        }
    }

    /// <summary>
    /// Advances the wizard one step. Tabs are walked in order until the one whose client id equals
    /// ActiveTabPanel; that tab is hidden. The next reachable tab that has a list item is shown and
    /// becomes ActiveTabPanel. The method then sets Next or Finish, adds the step label and saves
    /// the new tab's field recId as the item's lastTabCompleted. If no tab matches ActiveTabPanel,
    /// nothing changes.
    /// </summary>
    private void SetNextTab(ArrayList fieldTabs)
    {
        try
        {
            int lastReachablePosition = 0;
            int tabPosition = 0;
            bool passedActive = false;
            // After this loop, lastReachablePosition is the 1-based position of the last wizard tab the user can
            // reach. It stays 0 if there is none, and then Finish is never offered.
            for (int i = 0; i < fieldTabs.Count; i++)
            {
                oSurfaceField field = (oSurfaceField) fieldTabs[i];
                // A tab is reachable when it is not hidden from the wizard and the user passes the
                // access rule. Whether its list item exists is not checked here.
                if (!field.isHiddenFromWizzard && (((this.User.userType >= field.accessLevel) && (this.User.userType != (int)enumUserSecurityLevel.CANDIDATE)) || ((this.User.mimicUserType >= field.accessLevel) && (this.User.userType == (int)enumUserSecurityLevel.CANDIDATE))))
                {
                    lastReachablePosition = i + 1;
                }
            }
            int stepNumber = 0;
            int stepCount = 0;
            // stepCount is the total number of reachable wizard tabs and is used as the "of" figure in
            // the step label.
            foreach (oSurfaceField field in fieldTabs)
            {
                if (!field.isHiddenFromWizzard && (((this.User.userType >= field.accessLevel) && (this.User.userType != (int)enumUserSecurityLevel.CANDIDATE)) || ((this.User.mimicUserType >= field.accessLevel) && (this.User.userType == (int)enumUserSecurityLevel.CANDIDATE))))
                {
                    stepCount++;
                }
            }
            foreach (oSurfaceField field in fieldTabs)
            {
                tabPosition++;
                HtmlGenericControl control = (HtmlGenericControl) this.pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);
                // Tabs that are hidden from the wizard, beyond the user's level or missing a list
                // item are skipped entirely. They count toward tabPosition but not toward stepNumber.
                if (!(field.isHiddenFromWizzard || ((((this.User.userType < field.accessLevel) || (this.User.userType == (int)enumUserSecurityLevel.CANDIDATE)) && ((this.User.mimicUserType < field.accessLevel) || (this.User.userType != (int)enumUserSecurityLevel.CANDIDATE))) || (control == null))))
                {
                    stepNumber++;
                    // passedActive is set on the iteration that hid the active tab, so the first
                    // qualifying tab after it becomes the new step.
                    if (passedActive)
                    {
                        this.btnPrevious.Visible = true;
                        this.btnCancelWizzard.Visible = false;
                        control.Attributes.Remove("style");
                        // Updating ActiveTabPanel lets a later MaintainActiveTab call reselect
                        // this tab.
                        base.ActiveTabPanel = control.ClientID;
                        string script = "setCurrentTab(" + (tabPosition - 1) + ",'fsurfaceTabs" + base.SurfaceApp.name + "')";
                        if (this.Page.IsPostBack)
                        {
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "clickNextTabTrigger", script, true);
                        }
                        // Both values are 1-based positions in the full list, so they compare
                        // directly. With five tabs where only the fifth is hidden from the wizard,
                        // lastReachablePosition is 4, so arriving on the fourth shows Finish and
                        // hides Next.
                        if (tabPosition == lastReachablePosition)
                        {
                            this.btnFinish.Visible = true;
                            // For an isDisableRequired app whose item has a recId above 0, the
                            // button uses the "none" validation group. Otherwise the group is the
                            // list item id without "li_", so "li_fAddress" gives "fAddress".
                            if (base.SurfaceApp.isDisableRequired && (base.SurfaceAppItem.recId > 0))
                            {
                                this.btnFinish.ValidationGroup = "none";
                            }
                            else
                            {
                                this.btnFinish.ValidationGroup = control.ID.Replace("li_", "");
                            }
                            this.btnNext.Visible = false;
                        }
                        else
                        {
                            this.btnFinish.Visible = false;
                            this.btnNext.Visible = true;
                            if (base.SurfaceApp.isDisableRequired && (base.SurfaceAppItem.recId > 0))
                            {
                                this.btnNext.ValidationGroup = "none";
                            }
                            else
                            {
                                this.btnNext.ValidationGroup = control.ID.Replace("li_", "");
                            }
                        }
                        if (this.pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName) != null)
                        {
                            Label label = (Label) this.pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName);
                            // The "(Step " check keeps the suffix from being added twice, so a
                            // label "Contact" becomes "Contact (Step 2 of 4)" only once.
                            if (!label.Text.Contains("(Step "))
                            {
                                label.Text = label.Text + " (Step " + stepNumber + " of " + stepCount + ")";
                            }
                        }
                        // The item is persisted by recId with the new tab's field recId as
                        // lastTabCompleted.
                        base.SurfaceAppItem.lastTabCompleted = field.recId;
                        xData.UpdateTyped("recId", base.SurfaceAppItem.recId.ToString(), typeof(oSurfaceItem), base.SurfaceAppItem, "pal_", false);
                        // Stopping here moves the wizard exactly one step.
                        break;
                    }
                    else if (base.ActiveTabPanel == control.ClientID)
                    {
                        control.Attributes.Remove("style");
                        control.Attributes.Remove("class");
                        control.Attributes.Add("class", "tb-item");
                        control.Attributes.Add("style", "display: none");
                        passedActive = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception is passed to the shared handler and the response is redirected to
            // /error. With endResponse false, the current request is not ended at this point.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, base.Session["user"], true);
            base.Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Moves the wizard back one step, mirroring SetNextTab but walking the tabs from the end. It
    /// hides the active tab, shows the previous reachable tab with a list item, and makes that tab
    /// ActiveTabPanel. Next is shown and Finish is hidden. Unlike SetNextTab, it does not change
    /// lastTabCompleted or save the item.
    /// </summary>
    private void SetPreviousTab(ArrayList fieldTabs)
    {
        try
        {
            int firstReachableIndex = fieldTabs.Count;
            // Scanning backwards leaves firstReachableIndex at the lowest index of a reachable tab. It stays
            // fieldTabs.Count if none is reachable.
            for (int i = fieldTabs.Count - 1; i >= 0; i--)
            {
                oSurfaceField field = (oSurfaceField) fieldTabs[i];
                if (!field.isHiddenFromWizzard && (((this.User.userType >= field.accessLevel) && (this.User.userType != (int)enumUserSecurityLevel.CANDIDATE)) || ((this.User.mimicUserType >= field.accessLevel) && (this.User.userType == (int)enumUserSecurityLevel.CANDIDATE))))
                {
                    firstReachableIndex = i;
                }
            }
            int stepNumber = 0;
            int stepCount = 0;
            foreach (oSurfaceField field in fieldTabs)
            {
                if (!field.isHiddenFromWizzard && (((this.User.userType >= field.accessLevel) && (this.User.userType != (int)enumUserSecurityLevel.CANDIDATE)) || ((this.User.mimicUserType >= field.accessLevel) && (this.User.userType == (int)enumUserSecurityLevel.CANDIDATE))))
                {
                    stepCount++;
                }
            }
            // stepNumber starts one above the total and drops by one for each reachable tab met in
            // reverse order, giving that tab's step number. For example, with 4 tabs the last one
            // gets 4.
            stepNumber = stepCount + 1;
            int tabIndex = fieldTabs.Count;
            bool passedActive = false;
            // ArrayList.Reverse works in place, so the caller's list is left in reverse order
            // after this method returns.
            fieldTabs.Reverse();
            foreach (oSurfaceField field in fieldTabs)
            {
                // tabIndex counts down from the end, so it stays the tab's index in the original
                // order.
                tabIndex--;
                // Unreachable tabs are skipped before their list item is looked up, and they do
                // not change stepNumber.
                if (field.isHiddenFromWizzard || ((this.User.userType < field.accessLevel) || (this.User.userType == (int)enumUserSecurityLevel.CANDIDATE)) && ((this.User.mimicUserType < field.accessLevel) || (this.User.userType != (int)enumUserSecurityLevel.CANDIDATE)))
                {
                    continue;
                }
                HtmlGenericControl control = (HtmlGenericControl) this.pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);
                if (control != null)
                {
                    // stepNumber drops only for reachable tabs that have a list item.
                    stepNumber--;
                    if (passedActive)
                    {
                        control.Attributes.Remove("style");
                        // tabIndex is already zero-based in the original order, so it is passed
                        // without adjustment.
                        string script = "setCurrentTab(" + tabIndex + ",'fsurfaceTabs" + base.SurfaceApp.name + "')";
                        if (this.Page.IsPostBack)
                        {
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "clickPreviousTabTrigger", script, true);
                        }
                        this.btnFinish.Visible = false;
                        this.btnNext.Visible = true;
                        base.ActiveTabPanel = control.ClientID;
                        // Arriving on the first reachable tab swaps Previous for Cancel. For
                        // example, if index 0 is hidden from the wizard, firstReachableIndex is 1
                        // and stepping back to index 1 shows Cancel.
                        if (tabIndex == firstReachableIndex)
                        {
                            this.btnCancelWizzard.Visible = true;
                            this.btnPrevious.Visible = false;
                        }
                        else
                        {
                            this.btnCancelWizzard.Visible = false;
                            this.btnPrevious.Visible = true;
                        }
                        // The Next validation group comes from the new tab's list item id without
                        // "li_".
                        this.btnNext.ValidationGroup = control.ID.Replace("li_", "");
                        // Each of the following paths ends the loop. The label gets its step
                        // suffix only if it exists and does not carry one already.
                        if (this.pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName) == null)
                        {
                            break;
                        }
                        Label label = (Label) this.pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName);
                        if (label.Text.Contains("(Step "))
                        {
                            break;
                        }
                        label.Text = label.Text + " (Step " + stepNumber + " of " + stepCount + ")";
                        break;
                    }
                    if (base.ActiveTabPanel == control.ClientID)
                    {
                        control.Attributes.Remove("style");
                        control.Attributes.Remove("class");
                        control.Attributes.Add("class", "tb-item");
                        control.Attributes.Add("style", "display: none");
                        passedActive = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, base.Session["user"], true);
            base.Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Shows or hides each tab's list item with an inline display rule, based on the access rule
    /// and the form and view hidden flags. For the two setup codes checked below, tabs hidden from
    /// the wizard use a fixed level of 2 in place of the field's accessLevel. All other tabs use
    /// the normal rule.
    /// </summary>
    private void SetTabsVisible(ArrayList fieldTabs, bool isView = false)
    {
        try
        {
            oUser user = new oUser();
            if (utils.verifySession("user"))
            {
                user = (oUser)base.Session["user"];
            }
            // The setup record's code chooses which visibility rule applies.
            oSetup setup = handler.ReturnSetup(false);
            string prefix = isView ? "v" : "f";
            int visibleTabCount = 0;
            int wizardTabCount = 0;
            foreach (oSurfaceField field in fieldTabs)
            {
                if (!field.isHiddenFromWizzard)
                {
                    wizardTabCount++;
                }
            }
            foreach (oSurfaceField field in fieldTabs)
            {
                HtmlGenericControl control = (HtmlGenericControl) this.pnlSurfaceForm.FindControl("li_" + prefix + field.surfaceFieldName);
                if (control != null)
                {
                    if ((setup.code == "SHOU-1") || (setup.code == "GLOB-1"))
                    {
                        if (field.isHiddenFromWizzard)
                        {
                            // The candidate and non-candidate split matches the usual access rule,
                            // but the fixed level 2 replaces field.accessLevel.
                            if (((user.userType >= 2) && (user.userType != (int)enumUserSecurityLevel.CANDIDATE)) || ((user.mimicUserType >= 2) && (user.userType == (int)enumUserSecurityLevel.CANDIDATE)))
                            {
                                // Removing the inline style shows the item.
                                control.Attributes.Remove("style");
                            }
                            else if (!control.Attributes.ToString().Contains("style"))
                            {
                                control.Attributes.Add("style", "display: none");
                            }
                        }
                        else
                        {
                            if ((!field.isHiddenFromForm || (isView && !field.isHiddenFromView)) && (((user.userType >= field.accessLevel) && (user.userType != (int)enumUserSecurityLevel.CANDIDATE)) || ((user.mimicUserType >= field.accessLevel) && (user.userType == (int)enumUserSecurityLevel.CANDIDATE))))
                            {
                                control.Attributes.Remove("style");
                                visibleTabCount++;
                            }
                            else if (!control.Attributes.ToString().Contains("style"))
                            {
                                control.Attributes.Add("style", "display: none");
                            }
                        }
                    }
                    else
                    {
                        if ((!field.isHiddenFromForm || (isView && !field.isHiddenFromView)) && (((user.userType >= field.accessLevel) && (user.userType != (int)enumUserSecurityLevel.CANDIDATE)) || ((user.mimicUserType >= field.accessLevel) && (user.userType == (int)enumUserSecurityLevel.CANDIDATE))))
                        {
                            control.Attributes.Remove("style");
                        }
                        else if (!control.Attributes.ToString().Contains("style"))
                        {
                            control.Attributes.Add("style", "display: none");
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, base.Session["user"], true);
            base.Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Sets up tab navigation for apps without the wizard, where each tab has a number holder and
    /// left and right arrow links. The reachable tabs are counted first. Then each tab with all
    /// four controls gets its visibility, a zero-based number and arrows set by its place among
    /// reachable tabs.
    /// </summary>
    private void SetTabsVisibleNoWizard(ArrayList fieldTabs, bool isPageLoad)
    {
        try
        {
            // Only form-mode controls are handled here.
            string prefix = "f";
            string firstTabSelector = "";
            oUser user = new oUser();
            if (utils.verifySession("user"))
            {
                user = (oUser)base.Session["user"];
            }
            // lastTabIndex starts at -1 and ends as the zero-based index of the last tab the user can
            // reach.
            int lastTabIndex = -1;
            foreach (oSurfaceField field in fieldTabs)
            {
                // This count uses the access rule alone, over every tab, including tabs whose
                // controls are missing later.
                if (((user.userType >= field.accessLevel) && (user.userType != (int)enumUserSecurityLevel.CANDIDATE)) || ((user.mimicUserType >= field.accessLevel) && (user.userType == (int)enumUserSecurityLevel.CANDIDATE)))
                {
                    lastTabIndex++;
                }
            }
            int tabNumber = -1;
            int tabIndex = -1;
            foreach (oSurfaceField field in fieldTabs)
            {
                tabIndex++;
                HtmlGenericControl control = (HtmlGenericControl) this.pnlSurfaceForm.FindControl("li_" + prefix + field.surfaceFieldName);
                // The number holder id joins prefix, field name, "Hidden" and recId, for example
                // "fAddressHidden12".
                HtmlGenericControl numberHolder = (HtmlGenericControl) this.pnlSurfaceForm.FindControl(prefix + field.surfaceFieldName + "Hidden" + field.recId);
                HtmlAnchor leftArrow = (HtmlAnchor) this.pnlSurfaceForm.FindControl("btn" + field.surfaceFieldName + "Left");
                HtmlAnchor rightArrow = (HtmlAnchor) this.pnlSurfaceForm.FindControl("btn" + field.surfaceFieldName + "Right");
                // A tab missing any of its four controls is skipped and takes no number.
                if (((control != null) && (numberHolder != null)) && ((leftArrow != null) && (rightArrow != null)))
                {
                    if (((user.userType >= field.accessLevel) && (user.userType != (int)enumUserSecurityLevel.CANDIDATE)) || ((user.mimicUserType >= field.accessLevel) && (user.userType == (int)enumUserSecurityLevel.CANDIDATE)))
                    {
                        control.Visible = true;
                    }
                    else
                    {
                        // Setting Visible to false keeps the control out of the rendered page,
                        // unlike the inline display rule used by the wizard methods.
                        control.Visible = false;
                        continue;
                    }
                    if ((firstTabSelector == "") && !isPageLoad)
                    {
                        // Outside page load, this holds the class selector of the first reachable
                        // tab, such as ".fAddressHidden12".
                        firstTabSelector = "." + prefix + field.surfaceFieldName + "Hidden" + field.recId;
                    }
                    control.Attributes["class"].Contains("active");
                    tabNumber++;
                    // With three reachable tabs, the numbers are 0, 1 and 2. lastTabIndex is 2, so
                    // the third tab hides its right arrow.
                    numberHolder.InnerText = tabNumber.ToString();
                    // The first tab hides its left arrow and the last hides its right arrow. With
                    // one reachable tab lastTabIndex is 0, so this first branch applies and the right arrow
                    // stays visible.
                    if (tabNumber == 0)
                    {
                        leftArrow.Visible = false;
                        rightArrow.Visible = true;
                    }
                    else if (tabNumber == lastTabIndex)
                    {
                        leftArrow.Visible = true;
                        rightArrow.Visible = false;
                    }
                    else
                    {
                        leftArrow.Visible = true;
                        rightArrow.Visible = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, base.Session["user"], true);
            base.Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Handles a checkbox that belongs to a checkbox group. The source field is the parent's id, or
    /// the grandparent's when the parent has none. Each dependent field whose actionValue equals
    /// the checkbox text has its wrapper shown or hidden to match the check state. Unchecking also
    /// clears the dependent field's value. The update panel is refreshed at the end.
    /// </summary>
    private void SetToggleViewActionVisibilityCheckboxList(CheckBox chkBox)
    {
        string id = string.Empty;
        if (chkBox.Parent.ID != null)
        {
            id = chkBox.Parent.ID;
        }
        else
        {
            id = chkBox.Parent.Parent.ID;
        }
        // Only the first field returned for this name is used as the source.
        ArrayList list = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", id, "", "pal_", false);
        if ((list != null) && (list.Count > 0))
        {
            oSurfaceField sourceField = (oSurfaceField)list[0];
            string visibleActionId = "";
            // After this loop, visibleActionId holds the recId of the last "Visible" action returned. It
            // stays empty when no such action exists.
            foreach (oSurfaceAction action in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", "3,Visible", "", "pal_", false))
            {
                visibleActionId = action.recId.ToString();
            }
            // Criteria names and values are joined with commas, so surface 7, action 15 and source
            // field 40 give "7,3,15,40". When no action was found, the action value is empty.
            foreach (oSurfaceField dependentField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,actionType,action,actionSource", base.SurfaceApp.recId + "," + 3 + "," + visibleActionId + "," + sourceField.recId, "", "pal_", false))
            {
                // Only dependents tied to this checkbox's text are affected.
                if (chkBox.Text != dependentField.actionValue)
                {
                    continue;
                }
                Control control = this.pnlSurfaceForm.FindControl("divToggleView" + dependentField.surfaceFieldName);
                if (control != null)
                {
                    control.Visible = chkBox.Checked;
                }
                // Checking keeps existing values, and unchecking clears them.
                if (chkBox.Checked)
                {
                    continue;
                }
                this.ClearToggledField(dependentField);
            }
            // Calling Update refreshes the update panel's content in the partial-page response.
            this.upSurface.Update();
        }
    }

    /// <summary>
    /// Handles a radio button list that toggles its dependent fields. A dependent field is shown
    /// when the selected item's text matches its actionValue. Otherwise it is hidden and cleared,
    /// and that includes the case where nothing is selected. Dependents without a wrapper are
    /// neither shown nor cleared.
    /// </summary>
    private void SetToggleViewActionVisibilityRadioButtonList(RadioButtonList rbl)
    {
        ArrayList list = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", rbl.ID, "", "pal_", false);
        if ((list != null) && (list.Count > 0))
        {
            oSurfaceField sourceField = (oSurfaceField)list[0];
            string visibleActionId = "";
            foreach (oSurfaceAction action in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", "3,Visible", "", "pal_", false))
            {
                visibleActionId = action.recId.ToString();
            }
            foreach (oSurfaceField dependentField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,actionType,action,actionSource", base.SurfaceApp.recId + "," + 3 + "," + visibleActionId + "," + sourceField.recId, "", "pal_", false))
            {
                Control control = this.pnlSurfaceForm.FindControl("divToggleView" + dependentField.surfaceFieldName);
                if (control != null)
                {
                    // "&nbsp;" and "&nbsp" are removed before comparing, so "Yes&nbsp;" matches an
                    // actionValue of "Yes".
                    if ((rbl.SelectedItem != null) && (rbl.SelectedItem.Text.Replace("&nbsp;", "").Replace("&nbsp", "") == dependentField.actionValue))
                    {
                        control.Visible = true;
                        continue;
                    }
                    control.Visible = false;
                    this.ClearToggledField(dependentField);
                }
            }
            this.upSurface.Update();
        }
    }

    /// <summary>
    /// Resets a field's control to empty according to its field type id, mapped onto
    /// pNums.FieldType. Types without a case are left unchanged. Except for the two CheckBoxList
    /// forms, each case expects a control named after the field to exist.
    /// </summary>
    private void ClearToggledField(oSurfaceField field)
    {
        switch ((pNums.FieldType) Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
        {
            case pNums.FieldType.TextBox:
            case pNums.FieldType.TextArea:
            case pNums.FieldType.Email:
            case pNums.FieldType.Url:
            case pNums.FieldType.RichTextArea:
                ((TextBox)this.pnlSurfaceForm.FindControl(field.surfaceFieldName)).Text = "";
                break;

            case pNums.FieldType.DropDownList:
                ((DropDownList)this.pnlSurfaceForm.FindControl(field.surfaceFieldName)).ClearSelection();
                break;

            case pNums.FieldType.CheckBox:
                ((CheckBox)this.pnlSurfaceForm.FindControl(field.surfaceFieldName)).Checked = false;
                break;

            case pNums.FieldType.RadioButtonList:
                ((RadioButtonList)this.pnlSurfaceForm.FindControl(field.surfaceFieldName)).ClearSelection();
                break;

            case pNums.FieldType.ListBox:
                ((ListBox)this.pnlSurfaceForm.FindControl(field.surfaceFieldName)).ClearSelection();
                break;

            case pNums.FieldType.CheckBoxList:
                // Without alternateView, the field is a Panel of separate CheckBoxes, each
                // possibly paired with a TextBox whose id is the checkbox id plus "Text". Each
                // CheckBox is unchecked, and its paired TextBox is emptied and disabled. With
                // alternateView, it is a real CheckBoxList, and a SelectedIndex of -1 clears every
                // item.
                if (!field.alternateView)
                {
                    System.Web.UI.WebControls.Panel panel = (System.Web.UI.WebControls.Panel)this.pnlSurfaceForm.FindControl(field.surfaceFieldName);
                    if (panel != null)
                    {
                        foreach (Control child in panel.Controls)
                        {
                            // The exact type check skips controls derived from CheckBox, such as
                            // RadioButton.
                            if (child.GetType() == typeof(CheckBox))
                            {
                                CheckBox current = (CheckBox)child;
                                current.Checked = false;
                                TextBox box = (TextBox)child.Parent.FindControl(current.ID + "Text");
                                if (box != null)
                                {
                                    box.Text = "";
                                    box.Enabled = false;
                                }
                            }
                        }
                    }
                    break;
                }
                CheckBoxList checkBoxList = (CheckBoxList)this.pnlSurfaceForm.FindControl(field.surfaceFieldName);
                if (checkBoxList != null)
                {
                    checkBoxList.SelectedIndex = -1;
                }
                break;

            // Boxes are named by the field name plus 1, 2 and so on. Clearing stops at the first
            // missing number or after box 50. For example, with boxes 1 to 3 present, it clears
            // all three and stops on 4.
            case pNums.FieldType.MultipleTextBoxes:
            {
                int boxNumber = 0;
                bool found;
                do
                {
                    found = false;
                    boxNumber++;
                    TextBox box = (TextBox)this.pnlSurfaceForm.FindControl(field.surfaceFieldName + boxNumber);
                    if (box != null)
                    {
                        box.Text = "";
                        found = true;
                    }
                }
                while (found && (boxNumber < 50));
                break;
            }
        }
    }
}
