/*
 * Shows or hides each tab's li element (id "li_" plus a "f" or "v" prefix plus the field name) by
 * user access and field flags, steps a wizard forward and back with the Next, Previous, Finish and
 * Cancel buttons, and clears fields hidden by a checkbox or radio ToggleView action.
 * ActiveTabPanel is the shared state: it holds the current tab's ClientID, SetNextTab and
 * SetPreviousTab read it and write the new tab into it, and MaintainActiveTab reselects it. Tab
 * changes reach the browser only on postbacks, as startup scripts calling setCurrentTab for
 * wizards or jQuery tab('show') otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Reflection;

using framework_library;
using framework_business;
using static framework_business.pNums;
using Telerik.Web.UI;


public partial class controls_surface_custom_SubjectManagement_form : ISurfaceBase
{
    //tabs functions
    private void MaintainActiveTab(ArrayList fieldTabs, bool isView = false)
    {
        // Reapplies tab state after a render: in wizard mode it reveals the first eligible tab or
        // the one named by ActiveTabPanel, in normal or completed-wizard mode it selects that tab
        // through jQuery, and it hides every tab the user may not see. i is the 1-based position
        // in fieldTabs, counting fields with no li or no access, so i - 1 is the list index sent
        // to the client script.
        int i = 0;
        bool isFirstTab = false;
        // The "v" prefix selects the read-only view tabs and "f" the edit form tabs; both come
        // from the same field list.
        string fPrefix = isView ? "v" : "f";

        // With no "user" in session the default oUser is used, and its userType and mimicUserType
        // decide access below.
        oUser oUser = new oUser();
        if (utils.verifySession("user"))
            oUser = (oUser)Session["user"];

        foreach (oSurfaceField field in fieldTabs)
        {
            i++;
            HtmlGenericControl li_tab = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_" + fPrefix + field.surfaceFieldName);
            
            // The three unbraced ifs nest: no li means nothing happens; a failed access check
            // falls to the last else and hides the tab; the wizard test picks between the two main
            // branches.
            if(li_tab != null)
            if ((oUser.userType >= field.accessLevel && oUser.userType != (int)pNums.UserType.Mimic) || (oUser.mimicUserType >= field.accessLevel && oUser.userType == (int)pNums.UserType.Mimic))
            if (SurfaceApp.isWizzard && !field.isHiddenFromWizzard)
            {
                // A tab counts when it is not hidden from the form, or, in view mode, when it is
                // not hidden from the view.
                if (field.isHiddenFromForm == false || (isView && !field.isHiddenFromView))
                {
                  // With no active tab yet, only the first eligible tab is revealed, and the
                  // buttons are set for step one: no Previous, Cancel shown.
                  if (ActiveTabPanel == null || ActiveTabPanel == string.Empty)
                    {
                        if (isFirstTab == false)
                        {
                            isFirstTab = true;
                            li_tab.Attributes.Remove("style");
                            // A startup script registered again under the same type and key is not
                            // added twice, so the first tab's call is the one that runs.
                            string script = "setCurrentTab(" + (i - 1) + ",'fsurfaceTabs" + SurfaceApp.name + "')";
                            if (Page.IsPostBack) ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickDefaultTrigger", script, true);
                            btnPrevious.Visible = false;
                            btnCancelWizzard.Visible = true;
                        }
                    }
                    else
                    {
                        // A matching ClientID means this tab was active before the postback; its
                        // class is reset to "tb-item" and its style dropped so it renders visible.
                        if (li_tab.ClientID == ActiveTabPanel)
                        {
                            li_tab.Attributes.Remove("style");
                            li_tab.Attributes.Remove("class");
                            li_tab.Attributes.Add("class", "tb-item");


                            string script = "setCurrentTab(" + (i - 1) + ",'fsurfaceTabs" + SurfaceApp.name + "');";
                            if (Page.IsPostBack) ScriptManager.RegisterStartupScript(Page, Page.GetType(), "setCurrentTab1", script, true);
                        }
                    }


                }
            }
            else
            {
                // Non-wizard surfaces, and wizard items already completed, show their tabs as
                // ordinary tabs; an incomplete wizard hides the tabs marked hidden from the
                // wizard.
                if (SurfaceApp.isWizzard == false || (SurfaceAppItem != null && SurfaceAppItem.isWizardCompleted))
                {
                if (ActiveTabPanel == null || ActiveTabPanel == string.Empty)
                    {
                        if (field.isHiddenFromForm == false || (isView && !field.isHiddenFromView))
                        {
                            if (isFirstTab == false)
                            {
                                isFirstTab = true;
                                li_tab.Attributes.Remove("style");
                                // The jQuery selector picks the li at index i - 1 in the tab list,
                                // e.g. the third field gives li:eq(2).
                                string script = "$('#" + fPrefix + "surfaceTabs li:eq(" + (i - 1) + ") a').tab('show');";
                                if (Page.IsPostBack) ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickDefaultTrigger", script, true);

                                // On the first load the chosen tab index is stored in the master
                                // page's hidden field; on a postback it is emptied, since the
                                // startup script then selects the tab.
                                HiddenField hfTabIndex = this.Page.Master.FindControl("hfTabIndex") as HiddenField;
                                if (!this.Page.IsPostBack)
                                {
                                    hfTabIndex.Value = ((i - 1)).ToString();
                                }
                                else
                                {
                                    hfTabIndex.Value = "";
                                }
                            }
                        }
                    }
                    else
                    {
                        if (li_tab.ClientID == ActiveTabPanel)
                        {
                            string script = "$('#" + fPrefix + "surfaceTabs li:eq(" + (i - 1) + ") a').tab('show');";
                            if (Page.IsPostBack) ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickActiveTab", script, true);

                            HiddenField hfTabIndex = this.Page.Master.FindControl("hfTabIndex") as HiddenField;
                            if (!this.Page.IsPostBack)
                                hfTabIndex.Value = ((i - 1)).ToString();
                            else
                                hfTabIndex.Value = "";
                        }
                    }
                }
                else
                {
                    // Reached when the wizard is still in progress and this field is hidden from
                    // the wizard.
                    li_tab.Attributes.Remove("style");
                    li_tab.Attributes.Remove("class");
                    li_tab.Attributes.Add("class", "tb-item");
                    li_tab.Attributes.Add("style", "display: none");
                }
            }
            else
            {
                // Reached when the user's level (or mimic level for Mimic users) is below the
                // field's accessLevel.
                li_tab.Attributes.Remove("style");
                li_tab.Attributes.Remove("class");
                li_tab.Attributes.Add("class", "tb-item");
                li_tab.Attributes.Add("style", "display: none");
            }
        }
    }

    /// <summary>
    /// Moves the wizard one step forward: it finds the tab whose ClientID equals ActiveTabPanel,
    /// hides it, and makes the next eligible tab active, setting buttons, validation group, step
    /// label and the saved progress. A tab is eligible when it is not hidden from the wizard and
    /// passes the access check.
    /// </summary>
    private void SetNextTab(ArrayList fieldTabs)
    {
        try
        {
            // finalTabIndex ends as the 1-based position of the last eligible tab, e.g. eligible
            // fields at indexes 0, 2 and 3 of five give 4, so it can be compared with i below.
            int finalTabIndex = 0;
            int i = 0;
            bool nextTab = false;
            for (int tabIndex = 0; tabIndex < fieldTabs.Count; tabIndex++)
            {
                oSurfaceField field = (oSurfaceField)fieldTabs[tabIndex];
                if(field.isHiddenFromWizzard==false)
                if ((User.userType >= field.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= field.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                    finalTabIndex = tabIndex + 1;
            }
            // numberSteps counts eligible tabs for the "(Step n of m)" label; unlike step, it does
            // not require the li to exist.
            int step = 0;
            int numberSteps = 0;
            foreach (oSurfaceField field in fieldTabs)
                if (field.isHiddenFromWizzard == false)
                    if ((User.userType >= field.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= field.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                        numberSteps++;
            // i counts every field so setCurrentTab gets the list index; step counts only eligible
            // tabs whose li exists.
            foreach (oSurfaceField field in fieldTabs)
            {
                ++i;

                HtmlGenericControl li_tab = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);
                if (field.isHiddenFromWizzard==false)
                if ((User.userType >= field.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= field.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                if (li_tab != null)
                {
                    ++step;
                    // This test comes before the ActiveTabPanel test, so the tab after the active
                    // one is handled on the next pass and the loop stops there; if the active tab
                    // is the last eligible one, the loop ends without selecting another.
                    if (nextTab)
                    {
                        btnPrevious.Visible = true;
                        btnCancelWizzard.Visible = false;
                        li_tab.Attributes.Remove("style");
                        // Recording the new tab here lets the next SetNextTab, SetPreviousTab or
                        // MaintainActiveTab call start from it.
                        ActiveTabPanel = li_tab.ClientID;
                        string script = "setCurrentTab(" + (i - 1) + ",'fsurfaceTabs" + SurfaceApp.name + "')";
                        if (Page.IsPostBack) ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickNextTabTrigger", script, true);

                        // When the new tab is the last eligible one, Finish replaces Next.
                        if (i == finalTabIndex)
                        {
                            btnFinish.Visible = true;
                            // For surfaces with isDisableRequired and a record already saved
                            // (recId above 0), the button uses the group "none"; otherwise the
                            // group is the li id without "li_", e.g. "li_fAddress" gives
                            // "fAddress".
                            if (SurfaceApp.isDisableRequired == true && SurfaceAppItem.recId > 0)
                                btnFinish.ValidationGroup = "none";
                            else
                                btnFinish.ValidationGroup = li_tab.ID.Replace("li_", "");
                            btnNext.Visible = false;
                        }
                        else
                        {
                            btnFinish.Visible = false;
                            btnNext.Visible = true;
                            if (SurfaceApp.isDisableRequired == true && SurfaceAppItem.recId > 0)
                                btnNext.ValidationGroup = "none";
                            else
                                btnNext.ValidationGroup = li_tab.ID.Replace("li_", "");
                        }
                        // The "(Step " check keeps the suffix from being appended again on later
                        // visits, e.g. "Contact (Step 2 of 4)" is left as is.
                        if (pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName) != null)
                        {
                            Label lbl = (Label)pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName);
                            if (lbl.Text.Contains("(Step ") == false)
                                lbl.Text = lbl.Text + " (Step " + step.ToString() + " of " + numberSteps.ToString() + ")";
                        }

                        // Progress is stored as the recId of the tab just opened and saved at once
                        // through UpdateTyped, keyed on the item's recId.
                        SurfaceAppItem.lastTabCompleted = field.recId;
                        xData.UpdateTyped("recId", SurfaceAppItem.recId.ToString(), typeof(oSurfaceItem), SurfaceAppItem, "pal_", false);
                        break;
                    }

                    // Hiding the current tab and setting nextTab lets the next eligible field in
                    // the loop become active.
                    if (ActiveTabPanel == li_tab.ClientID)
                    {
                        li_tab.Attributes.Remove("style");
                        li_tab.Attributes.Remove("class");
                        li_tab.Attributes.Add("class", "tb-item");
                        li_tab.Attributes.Add("style", "display: none");
                        nextTab = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are logged with the method name and the session user, then the user is sent
            // to /error; Redirect with false does not end the response, so return leaves the
            // method.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
            return;
        }
    }

    /// <summary>
    /// Moves the wizard one step back: it walks the tabs in reverse, finds the active one, hides
    /// it, and makes the preceding eligible tab active with its step label, buttons and validation
    /// group. No progress is saved here.
    /// </summary>
    private void SetPreviousTab(ArrayList fieldTabs)
    {
        try
        {
            // Scanning from the end, the last assignment wins, so finalTabIndex ends as the
            // 0-based index of the first eligible tab, e.g. eligible indexes 1 and 3 give 1.
            int finalTabIndex = fieldTabs.Count;
            for (int tabIndex = fieldTabs.Count - 1; tabIndex >= 0; tabIndex--)
            {
                oSurfaceField field = (oSurfaceField)fieldTabs[tabIndex];
                if (field.isHiddenFromWizzard == false)
                if ((User.userType >= field.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= field.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                    finalTabIndex = tabIndex;
            }

            int step = 0;
            int numberSteps = 0;
            foreach (oSurfaceField field in fieldTabs)
                if (field.isHiddenFromWizzard == false)
                    if ((User.userType >= field.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= field.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                        numberSteps++;
            // step starts one past the count and drops by one per eligible tab met going backward,
            // so it holds that tab's 1-based step, e.g. with 4 steps the last tab gets 4.
            step = numberSteps + 1;

            // i starts at Count and is decremented before use, so it is each field's 0-based index
            // in the original order.
            int i = fieldTabs.Count;
            bool preTab = false;
            // ArrayList.Reverse works in place, so the caller's fieldTabs list is left in reversed
            // order after this method.
            fieldTabs.Reverse();
            foreach (oSurfaceField field in fieldTabs)
            {
                --i;

                if (field.isHiddenFromWizzard==false)
                if ((User.userType >= field.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= field.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                {
                    HtmlGenericControl li_tab = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + field.surfaceFieldName);
                    if (li_tab != null)
                    {
                        --step;
                        // preTab is set once the active tab has been passed, so this block runs
                        // for the eligible tab just before it in forward order.
                        if (preTab)
                        {
                            if (pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName) != null)
                            {
                                Label lbl = (Label)pnlSurfaceForm.FindControl("lbl_f" + field.surfaceFieldName);
                                    if (lbl.Text.Contains("(Step ") == false)
                                    lbl.Text = lbl.Text + " (Step " + step.ToString() + " of " + numberSteps.ToString() + ")";
                            }
                            li_tab.Attributes.Remove("style");

                            // Unlike SetNextTab, the index passed here is i itself, because i is
                            // already 0-based.
                            string script = "setCurrentTab(" + i + ",'fsurfaceTabs" + SurfaceApp.name + "')";
                            if (Page.IsPostBack) ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickPreviousTabTrigger", script, true);

                            btnFinish.Visible = false;
                            btnNext.Visible = true;
                            ActiveTabPanel = li_tab.ClientID;

                            // Going back to the first eligible tab restores the step-one buttons:
                            // Cancel shown and Previous hidden.
                            if (i == finalTabIndex)
                            {
                                btnCancelWizzard.Visible = true;
                                btnPrevious.Visible = false;
                            }
                            else
                            {
                                btnCancelWizzard.Visible = false;
                                btnPrevious.Visible = true;
                            }
                            // The Next button always takes the new tab's own group here, with no
                            // isDisableRequired check.
                            btnNext.ValidationGroup = li_tab.ID.Replace("li_", "");

                            break;
                        }
                        if (ActiveTabPanel == li_tab.ClientID)
                        {
                            li_tab.Attributes.Remove("style");
                            li_tab.Attributes.Remove("class");
                            li_tab.Attributes.Add("class", "tb-item");
                            li_tab.Attributes.Add("style", "display: none");
                            preTab = true;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
            return;
        }
    }

    /// <summary>
    /// Sets initial tab visibility from the access check and the form, view and wizard flags,
    /// removing the style from tabs to show and adding "display: none" to tabs to hide.
    /// </summary>
    private void SetTabsVisible(ArrayList fieldTabs, bool isView = false)
    {
        try
        {
            oUser oUser = new oUser();
            if (utils.verifySession("user"))
                oUser = (oUser)Session["user"];
            // The setup code chosen here decides whether the wizard-hidden rule below applies.
            oSetup setupItem = handler.ReturnSetup(false);
            string prefix = isView ? "v" : "f";
            int iTab = 0;
            int numberSteps = 0;
            foreach (oSurfaceField field in fieldTabs)
                if (field.isHiddenFromWizzard == false)
                    numberSteps++;
            foreach (oSurfaceField field in fieldTabs)
            {
                HtmlGenericControl li_tab = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_" + prefix + field.surfaceFieldName);
                if (li_tab != null)
                {
                    // Only for these two setup codes are tabs hidden from the wizard handled
                    // separately from the accessLevel check.
                    if (setupItem.code == "SHOU-1" || setupItem.code == "GLOB-1")
                    {
                        if (field.isHiddenFromWizzard == true)
                        {
                            // A wizard-hidden tab is shown to users whose type, or mimic type for
                            // Mimic users, is 2 or more, whatever the field's accessLevel.
                            if ((oUser.userType >= 2 && oUser.userType != (int)pNums.UserType.Mimic) || (oUser.mimicUserType >= 2 && oUser.userType == (int)pNums.UserType.Mimic))
                                li_tab.Attributes.Remove("style");
                            else
                                if (li_tab.Attributes.ToString().Contains("style") == false)
                                li_tab.Attributes.Add("style", "display: none");
                        }
                        else
                        {
                            // Other tabs are shown only when they pass the hidden-from-form or
                            // view test and the accessLevel check together.
                            if ((field.isHiddenFromForm == false || (isView && !field.isHiddenFromView)) && (((oUser.userType >= field.accessLevel) && oUser.userType != (int)pNums.UserType.Mimic) || ((oUser.mimicUserType >= field.accessLevel) && oUser.userType == (int)pNums.UserType.Mimic)))
                            {
                                li_tab.Attributes.Remove("style");
                                ++iTab;
                            }
                            else
                            {
                                if (li_tab.Attributes.ToString().Contains("style") == false)
                                    li_tab.Attributes.Add("style", "display: none");
                            }
                        }
                    }
                    else
                    {
                        if ((field.isHiddenFromForm == false || (isView && !field.isHiddenFromView)) && ((oUser.userType >= field.accessLevel && oUser.userType != (int)pNums.UserType.Mimic) || (oUser.mimicUserType >= field.accessLevel && oUser.userType == (int)pNums.UserType.Mimic)))
                        { li_tab.Attributes.Remove("style"); }
                        else
                        {
                            if (li_tab.Attributes.ToString().Contains("style") == false)
                                li_tab.Attributes.Add("style", "display: none");
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
            return;
        }
    }

    /// <summary>
    /// Lays out a non-wizard tab strip: tabs the user cannot access are removed from rendering, and
    /// each accessible tab gets its 0-based position written into its hidden span and its left and
    /// right move links shown or hidden by position.
    /// </summary>
    private void SetTabsVisibleNoWizard(ArrayList fieldTabs, bool isPageLoad = false)
    {
        try
        {
            string prefix = "f";
            string scriptPostBack = "";
            oUser oUser = new oUser();
            if (utils.verifySession("user"))
                oUser = (oUser)Session["user"];
            // Starting at -1 makes numberSteps the 0-based index of the last accessible tab, e.g.
            // 3 accessible fields give 2.
            int numberSteps = -1;
            foreach (oSurfaceField field in fieldTabs)
                if ((oUser.userType >= field.accessLevel && oUser.userType != (int)pNums.UserType.Mimic) || (oUser.mimicUserType >= field.accessLevel && oUser.userType == (int)pNums.UserType.Mimic))
                    numberSteps++;
            int step = -1;
            int i = -1;
            foreach (oSurfaceField field in fieldTabs)
            {
                i += 1;
                HtmlGenericControl li_tab = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_" + prefix + field.surfaceFieldName);
                HtmlGenericControl span_hidden = (HtmlGenericControl)pnlSurfaceForm.FindControl(prefix + field.surfaceFieldName + "Hidden" + field.recId);
                HtmlAnchor lb_left = (HtmlAnchor)pnlSurfaceForm.FindControl("btn" + field.surfaceFieldName + "Left");
                HtmlAnchor lb_right = (HtmlAnchor)pnlSurfaceForm.FindControl("btn" + field.surfaceFieldName + "Right");
                // A field is skipped entirely, even for the access check, unless its li, hidden
                // span and both move links are all found.
                if (li_tab != null && span_hidden != null && lb_left != null && lb_right != null)
                {
                    // Setting Visible to false on a server control keeps it out of the rendered
                    // page, and continue keeps it from taking a position.
                    if ((oUser.userType >= field.accessLevel && oUser.userType != (int)pNums.UserType.Mimic) || (oUser.mimicUserType >= field.accessLevel && oUser.userType == (int)pNums.UserType.Mimic))
                        li_tab.Visible = true;
                    else
                    {
                        li_tab.Visible = false;
                        continue;
                    }

                    if (scriptPostBack == "" && isPageLoad == false)
                        scriptPostBack = "." + prefix + field.surfaceFieldName + "Hidden" + field.recId;

                    // The li must carry a class attribute here; otherwise the lookup returns null
                    // and the call throws into the catch block below.
                    bool isActive = li_tab.Attributes["class"].Contains("active");
                    ++step;
                    // The span stores the tab's position among accessible tabs, e.g. the second
                    // accessible tab gets "1".
                    span_hidden.InnerText = step.ToString();
                    // With 3 accessible tabs, step 0 hides the left link, step 2 hides the right
                    // one, and step 1 shows both; with one tab, step 0 is also the last, yet this
                    // branch keeps its right link.
                    if (step == 0)
                    {
                        lb_left.Visible = false;
                        lb_right.Visible = true;
                    }
                    else if (step == numberSteps)
                    {
                        lb_left.Visible = true;
                        lb_right.Visible = false;
                    }
                    else
                    {
                        lb_left.Visible = true;
                        lb_right.Visible = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
            return;
        }
    }

    //this sets the visibility of controls based on action items
    private void SetToggleViewActionVisibilityCheckboxList(CheckBox chkBox)
    {
        // Responds to a checkbox change for a field with ToggleView actions: each dependent field
        // whose actionValue equals the checkbox text is shown when it is checked and hidden and
        // emptied when it is not. The field name comes from the checkbox's parent ID, or the
        // grandparent's when the parent has none.
        string fldName = string.Empty;
        if (chkBox.Parent.ID != null)
            fldName = chkBox.Parent.ID;
        else
            fldName = chkBox.Parent.Parent.ID;

        // Only the first field found by this name is used.
        ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", fldName);

        if (fields != null && fields.Count > 0)
        {
            oSurfaceField fld = (oSurfaceField)fields[0];
            // The loop keeps the recId of the last ToggleView action named "Visible"; with none,
            // filterAction stays empty and goes into the criteria as is.
            string filterAction = "";
            foreach (oSurfaceAction acts in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", ((int)pNums.actionType.ToggleView).ToString() + ",Visible"))
            {
                filterAction = acts.recId.ToString();
            }
            // Criteria names and values are comma-joined in matching order: this surface,
            // ToggleView, the "Visible" action, and this field as the action source.
            ArrayList actionFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,actionType,action,actionSource", SurfaceApp.recId.ToString() + "," + ((int)pNums.actionType.ToggleView).ToString() + "," + filterAction + "," + fld.recId.ToString());

            foreach (oSurfaceField actionField in actionFields)
            {
                // Only dependents tied to this checkbox's text are touched, so other options in
                // the same list keep their state.
                if (chkBox.Text == actionField.actionValue)
                {
                    Control cntrl = pnlSurfaceForm.FindControl("divToggleView" + actionField.surfaceFieldName);
                    if (cntrl != null)
                        cntrl.Visible = chkBox.Checked;
                    // Hidden dependents are emptied by field type so a value in a hidden control
                    // does not remain.
                    if (chkBox.Checked == false)
                    {
                        switch ((FieldType)Enum.ToObject(typeof(FieldType), actionField.surfaceFieldTypeId))
                        {
                            #region not visible so empty it
                            case FieldType.Number:
                                ((TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName)).Text = "";
                                break;
                            case FieldType.Decimal:
                                ((TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName)).Text = "";
                                break;
                            case FieldType.Integer:
                                ((TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName)).Text = "";
                                break;
                            case FieldType.ManyToOne:
                                ((DropDownList)pnlSurfaceForm.FindControl(actionField.surfaceFieldName)).ClearSelection();
                                break;
                            case FieldType.Percentage:
                                ((TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName)).Text = "";
                                break;
                            case FieldType.Text:
                                ((TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName)).Text = "";
                                break;
                            case FieldType.Checkbox:
                                ((CheckBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName)).Checked = false;
                                break;
                            case FieldType.RadioButton:
                                ((RadioButtonList)pnlSurfaceForm.FindControl(actionField.surfaceFieldName)).ClearSelection();
                                break;
                            case FieldType.ManyToMany:
                                ((ListBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName)).ClearSelection();
                                break;
                            case FieldType.FreeList:
                                // Free lists are text boxes named with a numeric suffix from 1;
                                // clearing stops at the first missing one or at 50, e.g. boxes 1
                                // to 3 are cleared and 4 ends the loop.
                                bool isFound = false;
                                int j = 0;
                                do
                                {
                                    isFound = false;
                                    ++j;
                                    TextBox txtBox = (TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName + j);
                                    if (txtBox != null)
                                    {
                                        txtBox.Text = "";
                                        isFound = true;
                                    }
                                } while (isFound && j < 50);
                                break;
                            case FieldType.CheckboxList:
                                // The alternate view is a single CheckBoxList, where SelectedIndex
                                // -1 clears every item; otherwise the panel holds separate
                                // CheckBox controls.
                                if (actionField.alternateView)
                                {
                                    CheckBoxList chkLst = (CheckBoxList)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                    if (chkLst != null)
                                        chkLst.SelectedIndex = -1;
                                }
                                else
                                {
                                    Panel pnlCheckBoxList = (Panel)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                    if (pnlCheckBoxList != null)
                                    {
                                        foreach (Control cntrlChkBox in pnlCheckBoxList.Controls)
                                        {
                                            // The exact type test skips controls derived from
                                            // CheckBox, such as RadioButton.
                                            if (cntrlChkBox.GetType() == typeof(CheckBox))
                                            {
                                                CheckBox chkBoxScan = (CheckBox)cntrlChkBox;
                                                chkBoxScan.Checked = false;
                                                // Each checkbox may have a text box with its ID plus
                                                // "Text"; it is emptied and disabled with the
                                                // unchecked box.
                                                TextBox txtBx = (TextBox)cntrlChkBox.Parent.FindControl(chkBoxScan.ID + "Text");
                                                if (txtBx != null)
                                                {
                                                    txtBx.Text = "";
                                                    txtBx.Enabled = false;
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                                #endregion
                        }
                    }
                }
            }
            // The update panel is refreshed only when the source field was found; otherwise the
            // page is left as it was.
            upSurface.Update();
        }
    }

    //this sets the visibility of controls based on action items
    private void SetToggleViewActionVisibilityRadioButtonList(RadioButtonList rbl)
    {
        // Applies ToggleView actions for a radio button list: the one dependent whose actionValue
        // equals the selected text is shown, and every other dependent is hidden and emptied, also
        // when nothing is selected. The list's own ID is the field name.
        ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", rbl.ID);

        if (fields != null && fields.Count > 0)
        {
            oSurfaceField fld = (oSurfaceField)fields[0];
            string filterAction = "";
            foreach (oSurfaceAction acts in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", ((int)pNums.actionType.ToggleView).ToString() + ",Visible"))
            {
                filterAction = acts.recId.ToString();
            }

            ArrayList actionFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,actionType,action,actionSource", SurfaceApp.recId.ToString() + "," + ((int)pNums.actionType.ToggleView).ToString() + "," + filterAction + "," + fld.recId.ToString());
            foreach (oSurfaceField actionField in actionFields)
            {
                Control cntrl = pnlSurfaceForm.FindControl("divToggleView" + actionField.surfaceFieldName);
                if (cntrl != null)
                    if (rbl.SelectedItem != null && rbl.SelectedItem.Text.Replace("&nbsp;", "").Replace("&nbsp", "") == actionField.actionValue)
                    {
                        cntrl.Visible = true;
                    }
                    else
                    {
                        // Hiding and emptying happen together here, as in the checkbox version, so
                        // an unselected option's dependent fields are cleared.
                        cntrl.Visible = false;

                        switch ((FieldType)Enum.ToObject(typeof(FieldType), actionField.surfaceFieldTypeId))
                        {
                            #region not visible so empty it
                            case FieldType.Number:
                                ((TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName)).Text = "";
                                break;
                            case FieldType.Decimal:
                                ((TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName)).Text = "";
                                break;
                            case FieldType.Integer:
                                ((TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName)).Text = "";
                                break;
                            case FieldType.ManyToOne:
                                ((DropDownList)pnlSurfaceForm.FindControl(actionField.surfaceFieldName)).ClearSelection();
                                break;
                            case FieldType.Percentage:
                                ((TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName)).Text = "";
                                break;
                            case FieldType.Text:
                                ((TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName)).Text = "";
                                break;
                            case FieldType.Checkbox:
                                ((CheckBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName)).Checked = false;
                                break;
                            case FieldType.RadioButton:
                                ((RadioButtonList)pnlSurfaceForm.FindControl(actionField.surfaceFieldName)).ClearSelection();
                                break;
                            case FieldType.ManyToMany:
                                ((ListBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName)).ClearSelection();
                                break;
                            case FieldType.FreeList:
                                bool isFound = false;
                                int j = 0;
                                do
                                {
                                    isFound = false;
                                    ++j;
                                    TextBox txtBox = (TextBox)pnlSurfaceForm.FindControl(actionField.surfaceFieldName + j);
                                    if (txtBox != null)
                                    {
                                        txtBox.Text = "";
                                        isFound = true;
                                    }
                                } while (isFound && j < 50);
                                break;
                            case FieldType.CheckboxList:
                                if (actionField.alternateView)
                                {
                                    CheckBoxList chkLst = (CheckBoxList)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                    if (chkLst != null)
                                        chkLst.SelectedIndex = -1;
                                }
                                else
                                {
                                    Panel pnlCheckBoxList = (Panel)pnlSurfaceForm.FindControl(actionField.surfaceFieldName);
                                    if (pnlCheckBoxList != null)
                                    {
                                        foreach (Control cntrlChkBox in pnlCheckBoxList.Controls)
                                        {
                                            if (cntrlChkBox.GetType() == typeof(CheckBox))
                                            {
                                                CheckBox chkBoxScan = (CheckBox)cntrlChkBox;
                                                chkBoxScan.Checked = false;
                                                TextBox txtBx = (TextBox)cntrlChkBox.Parent.FindControl(chkBoxScan.ID + "Text");
                                                if (txtBx != null)
                                                {
                                                    txtBx.Text = "";
                                                    txtBx.Enabled = false;
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                                #endregion
                        }
                    }
            }
            // As in the checkbox version, the refresh runs only when the radio list's field record
            // was found.
            upSurface.Update();
        }
    }

}
