/*
 * Drives the tab headers of a surface form in two ways: as wizard steps and as plain tabs. It also
 * shows, hides and clears dependent fields when a checkbox or radio list that acts as a toggle
 * source changes. The tab methods walk the same ArrayList of oSurfaceField records and find each
 * header as li_ plus f or v plus the field name inside pnlSurfaceForm. They judge each header by
 * the field's hidden flags and by an access check that compares userType, or mimicUserType in
 * Mimic mode, against accessLevel. ActiveTabPanel holds the ClientID of the current wizard header;
 * SetNextTab and SetPreviousTab move it one visible step, and MaintainActiveTab re-applies it. The
 * toggle methods look up the source field and the fields tied to it by a Visible action, then
 * refresh upSurface.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Linq;
using framework_business;
using framework_library;
using Telerik.Web.UI;

public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : ISurfaceBase
{
    #region " Methods "

#region Tabs

    /// <summary>
    /// Re-applies the stored ActiveTabPanel to the headers, or picks the first eligible tab when
    /// none is stored, and hides headers the user may not see. isView selects the v header prefix
    /// and lets isHiddenFromView stand in for isHiddenFromForm.
    /// </summary>
    private void MaintainActiveTab(ArrayList fieldTabs, bool isView = false)
    {
        // i counts every field in fieldTabs, including those with no header, so i - 1 is the
        // zero-based position in the list that the client-side scripts receive.
        var i = 0;
        // activeFound makes sure only the first eligible field becomes the default tab when
        // nothing is stored.
        var activeFound = false;
        var v = isView ? "v" : "f";

        // Without a user in session this falls back to a fresh oUser, so the access checks below
        // run against that object's type values.
        var sessionUser = new oUser();
        if (utils.verifySession("user")) sessionUser = (oUser)Session["user"];

        foreach (oSurfaceField field in fieldTabs)
        {
            i++;

            // Fields with no matching header are skipped entirely, though i has already advanced
            // for them.
            var header = (HtmlGenericControl) pnlSurfaceForm.FindControl("li_" + v + field.surfaceFieldName);
            if (header != null)
            {
                // Access rule shared by all the tab methods: a normal user needs userType at or
                // above accessLevel, while a user in Mimic mode is judged on mimicUserType
                // instead. Failing it hides the header in the final else.
                if (
                    (sessionUser.userType >= field.accessLevel && sessionUser.userType != (int)pNums.UserType.Mimic) ||
                    (sessionUser.mimicUserType >= field.accessLevel && sessionUser.userType == (int)pNums.UserType.Mimic))
                {
                    // Only wizard steps take this branch. A field hidden from the wizard, or any
                    // field when the surface is not a wizard, falls to the tab-mode branch below.
                    if (SurfaceApp.isWizzard && field.isHiddenFromWizzard == false)
                    {
                        // In form mode the field must not be hidden from the form; in view mode it
                        // also passes when it is not hidden from view.
                        if ((!field.isHiddenFromForm || (isView && field.isHiddenFromView == false)))
                        {
                            #region Code To Display The First Tab
                            // With nothing stored, the first field to reach this point becomes the
                            // active step. For example, if the first two fields lack headers, the
                            // third gives setCurrentTab(2, ...).
                            if (ActiveTabPanel == null || ActiveTabPanel == string.Empty)
                            {
                                if (activeFound == false)
                                {
                                    activeFound = true;

                                    header.Attributes.Remove("style");
                                    
                                    string script = "setCurrentTab(" + (i - 1) + ",'fsurfaceTabs" + SurfaceApp.name +
                                                    "')";
                                    // The script is only registered on postbacks; on first load
                                    // the header shows through the removed style alone.
                                    if (this.Page.IsPostBack)
                                    {
                                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickDefaultTrigger",
                                                                            script, true);
                                    }


                                    // The first step has nothing before it, so Previous is hidden
                                    // and Cancel takes its place.
                                    btnPrevious.Visible = false;
                                    btnCancelWizzard.Visible = true;
                                    // continue skips the ActiveTabPanel match below for this
                                    // field, since the active tab has just been chosen.
                                    continue;
                                }
                            }
                            #endregion

                            // A stored ActiveTabPanel is a header ClientID, so the match is on
                            // ClientID, not on the field name.
                            if (header.ClientID == ActiveTabPanel)
                            {
                                // Setting the class to tb-item and dropping the inline style makes
                                // the stored step the visible one.
                                header.Attributes.Remove("style");
                                header.Attributes.Remove("class");
                                header.Attributes.Add("class", "tb-item");

                                string script = "setCurrentTab(" + (i - 1) + ",'fsurfaceTabs" + SurfaceApp.name + "');";
                                if (this.Page.IsPostBack)
                                {
                                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "setCurrentTab1", script,
                                                                        true);
                                }
                            }
                        }


                    }
                    else
                    {
                        // Tab mode applies when the surface is not a wizard or the item has
                        // finished its wizard. While a wizard is still in progress, fields hidden
                        // from it drop to the else branch and are hidden.
                        if (SurfaceApp.isWizzard == false || (SurfaceAppItem != null && SurfaceAppItem.isWizardCompleted))
                        {
                            if (ActiveTabPanel == null || ActiveTabPanel == string.Empty)
                            {
                                //Not Previously  Stored

                                #region Code To Display The First Tab

                                if (field.isHiddenFromForm == false || (isView && field.isHiddenFromView == false))
                                {
                                    // The default-tab choice mirrors the wizard branch, but here
                                    // the form and view flags are tested inside the no-stored-tab
                                    // case only.
                                    if (activeFound == false)
                                    {
                                        activeFound = true;

                                        if (header != null)
                                        {
                                            header.Attributes.Remove("style");
                                        }

                                        // Tab mode switches tabs with the Bootstrap tab plugin.
                                        // The script selects the li at index i - 1 inside
                                        // fsurfaceTabs or vsurfaceTabs and shows its anchor's tab.
                                        string script = "$('#" + v + "surfaceTabs li:eq(" + (i - 1) +
                                                        ") a').tab('show');";
                                        if (this.Page.IsPostBack)
                                        {
                                            ScriptManager.RegisterStartupScript(Page, Page.GetType(),
                                                                                "clickDefaultTrigger", script, true);
                                        }


                                        // hfTabIndex on the master page carries the tab index only
                                        // on first load; on a postback it is cleared and the
                                        // registered script selects the tab instead.
                                        var hfTabIndex = Page.Master.FindControl("hfTabIndex") as HiddenField;
                                        if (!this.Page.IsPostBack)
                                        {
                                            hfTabIndex.Value = (i - 1).ToString();
                                        }
                                        else
                                        {
                                            hfTabIndex.Value = "";
                                        }
                                        // As in the wizard branch, continue stops the same field
                                        // from also running the ActiveTabPanel match.
                                        continue;
                                    }
                                }

                                #endregion
                            }


                            // When a header ClientID is stored, the matching header is shown by
                            // its index in the same way and with the same hfTabIndex rule.
                            if (header != null && header.ClientID == ActiveTabPanel)
                            {
                                string script = "$('#" + v + "surfaceTabs li:eq(" + (i - 1) + ") a').tab('show');";
                                if (this.Page.IsPostBack)
                                {
                                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickActiveTab", script,
                                                                        true);
                                }

                                var hfTabIndex = Page.Master.FindControl("hfTabIndex") as HiddenField;
                                if (!this.Page.IsPostBack)
                                    hfTabIndex.Value = (i - 1).ToString();
                                else
                                    hfTabIndex.Value = "";
                            }
                        }
                        else
                        {
                            // Hidden headers keep the tb-item class and get an inline display:
                            // none. SetNextTab and SetPreviousTab reveal a header by removing that
                            // style again.
                            header.Attributes.Remove("style");
                            header.Attributes.Remove("class");
                            header.Attributes.Add("class", "tb-item");
                            header.Attributes.Add("style", "display: none");
                        }
                    }
                }
                else
                {
                    // Headers that fail the access rule are hidden the same way, whatever the
                    // wizard state.
                    header.Attributes.Remove("style");
                    header.Attributes.Remove("class");
                    header.Attributes.Add("class", "tb-item");
                    header.Attributes.Add("style", "display: none");
                }
            }
        }
    }


    /// <summary>
    /// Moves the wizard one visible step forward from ActiveTabPanel. The walk hides the active
    /// header and makes the next qualifying header the new step, then sets the buttons and step
    /// label and records the step on SurfaceAppItem. If ActiveTabPanel matches no qualifying
    /// header, nothing changes.
    /// </summary>
    private void SetNextTab(ArrayList fieldTabs)
    {
        try
        {
            //Determine int of lastVisibleStep
            var lastVisibleStep = 0;
            // lastStep is a one-based position in fieldTabs. It is advanced for every field before
            // any check, so it lines up with lastVisibleStep.
            var lastStep = 0;

            // activeFound turns true on the current header; the next qualifying header after it
            // becomes active and ends the walk.
            var activeFound = false;
            for (var i = 0; i < fieldTabs.Count; i++)
            {
                var surfaceField = (oSurfaceField) fieldTabs[i];
                // A visible step needs both a wizard flag off and a passing access check; the same
                // check gates lastVisibleStep, stepCount and the walk below, so all three agree on
                // which tabs count.
                if (surfaceField.isHiddenFromWizzard == false)
                {
                    if ((User.userType >= surfaceField.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= surfaceField.accessLevel && User.userType == (int)pNums.UserType.Mimic))                    
                    {
                        // lastVisibleStep is the one-based position of the last visible step in
                        // fieldTabs, not a count. With tabs A, B, C, D where only A and C are
                        // visible, it ends at 3; lastStep is compared against it to decide when
                        // Finish replaces Next.
                        lastVisibleStep = i + 1;
                    }
                }
            }
            // stepNumber counts only visible steps whose header exists, so it can fall behind
            // stepCount when a header is missing.
            var stepNumber = 0;
            var stepCount = 0;
            foreach (oSurfaceField surfaceField in fieldTabs)
            {
                if (!surfaceField.isHiddenFromWizzard)
                {
                    if ((User.userType >= surfaceField.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= surfaceField.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                    {
                        // stepCount counts the visible steps, regardless of whether their header
                        // exists. It is the "of N" figure in the step label.
                        stepCount++;
                    }
                }                
            }

            // Third pass: it first finds and hides the current active header, then activates the
            // first qualifying header after it.
            foreach (oSurfaceField surfaceField in fieldTabs)
            {
                lastStep++;
                // Wizard headers are always looked up with the f prefix, so this walk serves the
                // form only.
                var header = (HtmlGenericControl) pnlSurfaceForm.FindControl("li_f" + surfaceField.surfaceFieldName);

                if (!surfaceField.isHiddenFromWizzard)
                {
                    if ((User.userType >= surfaceField.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= surfaceField.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                    {
                        if (header != null)
                        {
                            // stepNumber is raised before the activeFound test, so when the loop
                            // breaks it holds the new step's number among the headers met.
                            stepNumber++;
                            if (activeFound)
                            {
                                btnPrevious.Visible = true;
                                btnCancelWizzard.Visible = false;

                                header.Attributes.Remove("style");

                                // Storing the new ClientID here is what the next call, and
                                // MaintainActiveTab, read as the current step.
                                ActiveTabPanel = header.ClientID;

                                // lastStep - 1 turns the one-based position into the zero-based
                                // index that setCurrentTab receives. With the new step at position
                                // 2, the script is setCurrentTab(1, ...).
                                var script = "setCurrentTab(" + (lastStep - 1) + ",'fsurfaceTabs" + SurfaceApp.name +
                                             "')";
                                if (this.Page.IsPostBack)
                                {
                                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickNextTabTrigger",
                                                                        script, true);
                                }

                                // Using the existing example of four tabs where only A and C are
                                // visible: moving from A to C makes lastStep 3, equal to
                                // lastVisibleStep, so Finish replaces Next.
                                if (lastStep == lastVisibleStep)
                                {
                                    btnFinish.Visible = true;
                                    // When isDisableRequired is set and the item already has a
                                    // record id, the button gets the group name none. Otherwise it
                                    // gets the step's own group, the header ID without li_; for
                                    // example, li_Details gives Details.
                                    if (SurfaceApp.isDisableRequired && SurfaceAppItem.recId > 0)
                                    {
                                        btnFinish.ValidationGroup = "none";
                                    }
                                    else
                                    {
                                        btnFinish.ValidationGroup = header.ID.Replace("li_", "");
                                    }
                                    btnNext.Visible = false;
                                }
                                else
                                {
                                    btnFinish.Visible = false;
                                    btnNext.Visible = true;
                                    if (SurfaceApp.isDisableRequired && SurfaceAppItem.recId > 0)
                                    {
                                        btnNext.ValidationGroup = "none";
                                    }
                                    else
                                    {
                                        btnNext.ValidationGroup = header.ID.Replace("li_", "");
                                    }

                                }

                                // The step label is found as lbl_f plus the field name; a missing
                                // label only skips the suffix.
                                var label = (Label)pnlSurfaceForm.FindControl("lbl_f" + surfaceField.surfaceFieldName);
                                if (label != null)
                                {
                                    // The "(Step " test keeps the suffix from being added twice if
                                    // the label already carries one.
                                    if (!label.Text.Contains("(Step "))
                                    {
                                        label.Text = label.Text + " (Step " + stepNumber + " of " + stepCount + ")";
                                    }
                                }

                                // The new step's field recId becomes lastTabCompleted, and the
                                // item is passed to xData.UpdateTyped keyed by its own recId with
                                // the pal_ prefix.
                                SurfaceAppItem.lastTabCompleted = surfaceField.recId;
                                xData.UpdateTyped("recId", SurfaceAppItem.recId.ToString(),
                                                  typeof (oSurfaceItem), SurfaceAppItem,
                                                  "pal_");

                                // break stops the walk, so one call moves exactly one step.
                                break;
                            }

                            // This is the current step: it is hidden and flagged, and the next
                            // qualifying header met after it becomes active.
                            if (ActiveTabPanel == header.ClientID)
                            {
                                header.Attributes.Remove("style");
                                header.Attributes.Remove("class");
                                header.Attributes.Add("class", "tb-item");
                                header.Attributes.Add("style", "display: none");

                                activeFound = true;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Errors go to exception.HandleException, followed by a redirect to /error. Passing
            // false to Response.Redirect does not end the response, so the rest of the page
            // lifecycle still runs.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, this.Session["user"]);
            Response.Redirect("/error",false);
        }
    }

    /// <summary>
    /// Mirror of SetNextTab that moves back one visible step. It walks fieldTabs from the end,
    /// hides the active header and activates the nearest qualifying header before it.
    /// </summary>
    private void SetPreviousTab(ArrayList fieldTabs)
    {
        try
        {
            // firstStep ends as the zero-based index of the first visible step. The backwards loop
            // overwrites it at every visible field and finishes on the lowest one; with none
            // visible it stays at Count.
            var firstStep = fieldTabs.Count;
            for (var i = fieldTabs.Count - 1; i >= 0; i--)
            {
                var surfaceField = (oSurfaceField) fieldTabs[i];
                if (surfaceField.isHiddenFromWizzard == false)
                {
                    if ((User.userType >= surfaceField.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= surfaceField.accessLevel && User.userType == (int)pNums.UserType.Mimic))                    
                    {
                        firstStep = i;
                    }
                }
            }
            var stepCount = 0;
            var stepNumber = 0;
            foreach (oSurfaceField surfaceField in fieldTabs)
            {
                if (!surfaceField.isHiddenFromWizzard)
                {
                    if ((User.userType >= surfaceField.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= surfaceField.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                    {
                        stepCount++;
                    }
                }
            }
            // stepNumber starts at one past the total and drops once for each visible header met
            // from the end. The tab it stops on therefore gets its one-based step number: with 3
            // visible steps, the last is 3 and the first is 1.
            stepNumber = stepCount + 1;

            // lastStep starts at Count and drops before each use, so inside the loop it is the
            // field's zero-based index in the original order. That is why the script passes it
            // without adjustment.
            var lastStep = fieldTabs.Count;
            var activeFound = false;
            // ArrayList.Reverse works in place, so the list the caller holds stays reversed after
            // this method returns.
            fieldTabs.Reverse();
            foreach (oSurfaceField surfaceField in fieldTabs)
            {
                lastStep--;
                if (surfaceField.isHiddenFromWizzard == false)
                {
                    if ((User.userType >= surfaceField.accessLevel && User.userType != (int)pNums.UserType.Mimic) || (User.mimicUserType >= surfaceField.accessLevel && User.userType == (int)pNums.UserType.Mimic))
                    {
                        // Unlike SetNextTab, the header is looked up only after the field passes
                        // the hidden and access checks.
                        var header = (HtmlGenericControl) pnlSurfaceForm.FindControl("li_f" + surfaceField.surfaceFieldName);
                        if (header != null)
                        {
                            stepNumber--;
                            if (activeFound)
                            {
                                // The nearest earlier qualifying header becomes visible and is
                                // stored as the new step.
                                header.Attributes.Remove("style");

                                var script = "setCurrentTab(" + lastStep + ",'fsurfaceTabs" + SurfaceApp.name + "')";
                                if (this.Page.IsPostBack)
                                {
                                    ScriptManager.RegisterStartupScript(Page, Page.GetType(),
                                                                        "clickPreviousTabTrigger", script, true);
                                }

                                // Going back always leaves a step after the new one, so Next shows
                                // and Finish hides.
                                btnFinish.Visible = false;
                                btnNext.Visible = true;

                                ActiveTabPanel = header.ClientID;
                                // Cancel replaces Previous only when the new step is the first
                                // visible one. For example, with firstStep 0, moving back to index
                                // 0 shows Cancel.
                                if (lastStep == firstStep)
                                {
                                    btnCancelWizzard.Visible = true;
                                    btnPrevious.Visible = false;
                                }
                                else
                                {
                                    btnCancelWizzard.Visible = false;
                                    btnPrevious.Visible = true;
                                }

                                // Unlike SetNextTab, the Next group here is always the step's own,
                                // with no isDisableRequired exception.
                                btnNext.ValidationGroup = header.ID.Replace("li_", "");

                                // The step label gets the same one-time "(Step n of N)" suffix as
                                // in SetNextTab.
                                var label = (Label) pnlSurfaceForm.FindControl("lbl_f" + surfaceField.surfaceFieldName);
                                if (label != null)
                                {
                                    if (!label.Text.Contains("(Step "))
                                    {
                                        label.Text = label.Text + " (Step " + stepNumber + " of " + stepCount + ")";
                                    }
                                }


                                // Only one step moves per call. Unlike SetNextTab, no item update
                                // is made on the way back.
                                break;
                            }

                            // This is the current step seen from the end: it is hidden, and the
                            // next qualifying header in the reversed walk becomes active.
                            if (ActiveTabPanel == header.ClientID)
                            {
                                header.Attributes.Remove("style");
                                header.Attributes.Remove("class");
                                header.Attributes.Add("class", "tb-item");
                                header.Attributes.Add("style", "display: none");

                                activeFound = true;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, this.Session["user"]);
            Response.Redirect("/error",false);
        }
    }

    /// <summary>
    /// Shows or hides each header from its hidden flags and the access rule, without choosing an
    /// active tab. A header is shown by removing its inline style, so any display: none set earlier
    /// is lifted.
    /// </summary>
    private void SetTabsVisible(ArrayList fieldTabs, bool isView = false)
    {
        try
        {
            var sessionUser = new oUser();
            if (utils.verifySession("user")) sessionUser = (oUser) Session["user"];
            // The setup's code selects the rule set. The codes SHOU-1 and GLOB-1 treat fields
            // hidden from the wizard differently from every other code.
            oSetup setup = handler.ReturnSetup();
            var v = isView ? "v" : "f";

            foreach (oSurfaceField field in fieldTabs)
            {
                // The f or v prefix picks form or view headers, as in MaintainActiveTab.
                var header = (HtmlGenericControl) pnlSurfaceForm.FindControl("li_" + v + field.surfaceFieldName);
                if (header != null)
                {
                    if (setup.code == "SHOU-1" || setup.code == "GLOB-1")
                    {
                        // Under those codes, a field hidden from the wizard is shown to any user
                        // whose type, or mimic type in Mimic mode, is at least 2, whatever the
                        // field's own accessLevel. Everyone else has it hidden.
                        if (field.isHiddenFromWizzard)
                        {
                            if ((sessionUser.userType >= 2 && sessionUser.userType != (int)pNums.UserType.Mimic) ||
                                (sessionUser.mimicUserType >= 2 && sessionUser.userType == (int)pNums.UserType.Mimic))
                            {
                                header.Attributes.Remove("style");
                            }
                            else
                            {
                                if (!header.Attributes.ToString().Contains("style"))
                                    header.Attributes.Add("style", "display: none");
                            }
                        }
                        else
                        {
                            // Other fields under those codes must pass the form or view flag and
                            // then the field's own accessLevel.
                            if ((field.isHiddenFromForm == false ||
                                 (isView && field.isHiddenFromView == false)))
                            {
                                if ((sessionUser.userType >= field.accessLevel && sessionUser.userType != (int)pNums.UserType.Mimic) ||
                                    (sessionUser.mimicUserType >= field.accessLevel &&
                                     sessionUser.userType == (int)pNums.UserType.Mimic))
                                {
                                    header.Attributes.Remove("style");
                                }
                                else
                                {
                                    if (!header.Attributes.ToString().Contains("style"))
                                        header.Attributes.Add("style", "display: none");
                                }
                            }
                            else
                            {
                                if (!header.Attributes.ToString().Contains("style"))
                                    header.Attributes.Add("style", "display: none");
                            }
                        }
                    }
                    else
                    {
                        // With any other setup code, every field follows this rule, whether or not
                        // it is hidden from the wizard.
                        if ((field.isHiddenFromForm == false ||
                             (isView && field.isHiddenFromView == false)))
                        {
                            if ((sessionUser.userType >= field.accessLevel && sessionUser.userType != (int)pNums.UserType.Mimic) ||
                                (sessionUser.mimicUserType >= field.accessLevel && sessionUser.userType == (int)pNums.UserType.Mimic))
                            {
                                header.Attributes.Remove("style");
                            }
                            else
                            {
                                if (!header.Attributes.ToString().Contains("style"))
                                    header.Attributes.Add("style", "display: none");
                            }
                        }
                        else
                        {
                            if (!header.Attributes.ToString().Contains("style"))
                                header.Attributes.Add("style", "display: none");
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, this.Session["user"]);
            Response.Redirect("/error",false);
        }
    }

#endregion

    /// <summary>
    /// Sets up plain tab headers with left and right arrows, outside the wizard. Each allowed tab
    /// gets a zero-based counter and arrows that depend on its place among the allowed tabs.
    /// </summary>
    private void SetTabsVisibleNoWizard(ArrayList fieldTabs, bool isPageLoad)
    {
        try
        {
            // Headers are always looked up with the f prefix, so this covers form mode only.
            var v = "f";
            var sessionUser = new oUser();
            if (utils.verifySession("user")) sessionUser = (oUser) Session["user"];

            // tabCount starts at -1, so it ends as the zero-based index of the last allowed tab.
            // This lets it be compared directly with allowedIndex.
            var tabCount = -1;
            // tabCount counts the fields that pass the access rule, whether or not their controls
            // exist.
            foreach (oSurfaceField field in fieldTabs)
            {
                if ((sessionUser.userType >= field.accessLevel && sessionUser.userType != (int)pNums.UserType.Mimic) ||
                    (sessionUser.mimicUserType >= field.accessLevel && sessionUser.userType == (int)pNums.UserType.Mimic)) tabCount++;
            }

            var allowedIndex = -1;
            foreach (oSurfaceField field in fieldTabs)
            {
                var header = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_" + v + field.surfaceFieldName);
                // A tab takes part only if its header, counter and both arrow anchors all exist.
                // Otherwise it is skipped and allowedIndex is not advanced.
                var headerCount = (HtmlGenericControl)pnlSurfaceForm.FindControl(v + field.surfaceFieldName + "Hidden" + field.recId);
                var btnLeft = (HtmlAnchor)pnlSurfaceForm.FindControl("btn" + field.surfaceFieldName + "Left");
                var btnRight = (HtmlAnchor)pnlSurfaceForm.FindControl("btn" + field.surfaceFieldName + "Right");

                if ((header != null) && (headerCount != null) && (btnLeft != null) && (btnRight != null))
                {
                    if ((sessionUser.userType >= field.accessLevel && sessionUser.userType != (int)pNums.UserType.Mimic) || (sessionUser.mimicUserType >= field.accessLevel && sessionUser.userType == (int)pNums.UserType.Mimic)) header.Visible = true;
                    else
                    {
                        // A tab the user may not see is hidden and skipped before allowedIndex
                        // advances, so the counters of later tabs stay consecutive.
                        header.Visible = false;
                        continue;
                    }
                    
                    allowedIndex++;
                    // The counter text is the tab's zero-based index among allowed tabs that have
                    // controls, so the first one reads 0.
                    headerCount.InnerText = allowedIndex.ToString();

                    // With a single allowed tab, allowedIndex and tabCount are both 0, and the first branch
                    // wins, so only the right arrow shows.
                    if (allowedIndex == 0) //IF First In List
                    {
                        // Example: three allowed tabs, all with controls, give tabCount 2. Index 0
                        // gets right only, 1 gets both arrows, and 2 gets left only.
                        btnLeft.Visible = false;
                        btnRight.Visible = true;
                    }
                    else if (allowedIndex == tabCount) //If Last In List 
                    {
                        // The left-only case needs allowedIndex to reach tabCount. That happens
                        // when every allowed field has all four controls, since tabCount counts
                        // allowed fields without checking them.
                        btnLeft.Visible = true;
                        btnRight.Visible = false;
                    }
                    else
                    {
                        // Middle tabs get both arrows.
                        btnLeft.Visible = true;
                        btnRight.Visible = true;
                    }

                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Applies Visible actions driven by a checkbox. Dependent fields whose actionValue equals the
    /// checkbox text are shown when it is checked, and hidden and cleared when it is unchecked.
    /// </summary>
    private void SetToggleViewActionVisibilityCheckboxList(CheckBox chkBox)
    {
        // The source field name comes from the checkbox's parent ID, or from the grandparent when
        // the parent has none.
        var controlId = string.Empty;
        if (chkBox.Parent.ID != null) controlId = chkBox.Parent.ID;
        else controlId = chkBox.Parent.Parent.ID;

        // Only the first oSurfaceField with that name is used. When there is none, nothing
        // happens, not even the panel refresh.
        var list = xData.GetTypedByCriteriaSpecific("recId",
            typeof (oSurfaceField), "surfaceFieldName",
            controlId, "", "pal_"
            );
        if ((list != null) && (list.Count > 0))
        {
            // sourceField.recId is the actionSource value that dependent fields are matched on
            // below.
            var sourceField = (oSurfaceField) list[0];

            {
                var actionId = "";
                // If several actions match, the last one's recId wins. With none, actionId stays
                // empty and goes into the criteria as an empty value.
                foreach (
                    oSurfaceAction action in
                        xData.GetTypedByCriteriaSpecific("recId",
                                                         typeof (oSurfaceAction),
                                                         "actionType,action",
                                                         "3,Visible", "", "pal_"
                            ))
                {
                    actionId = action.recId.ToString();
                }

                // The criteria names and values are comma-joined and pair up by position:
                // surfaceId with the surface recId, actionType with 3, action with actionId, and
                // actionSource with the source recId. For example, surface 12, action 5 and source
                // 40 give 12,3,5,40.
                foreach (
                    oSurfaceField field in
                        xData.GetTypedByCriteriaSpecific("recId",
                                                         typeof (oSurfaceField),
                                                         "surfaceId,actionType,action,actionSource",
                                                         SurfaceApp.recId + ",3" +
                                                         "," + actionId + "," + sourceField.recId, "", "pal_"
                            ))
                {
                    // Dependent fields whose actionValue differs from this checkbox's Text are
                    // left untouched, so one source can drive panels for several options.
                    if (chkBox.Text == field.actionValue)
                    {
                        // Each dependent field sits in a wrapper whose ID is divToggleView plus
                        // its name. A missing wrapper only skips the show/hide; the reset below
                        // still runs.
                        var ctrlChk = pnlSurfaceForm.FindControl("divToggleView" + field.surfaceFieldName);
                        if (ctrlChk != null) ctrlChk.Visible = chkBox.Checked;

                        // Unchecking also clears the dependent field's value according to its
                        // field type; checking leaves values as they are.
                        if (chkBox.Checked == false)
                        {
                            #region " Reset Children "

                            // surfaceFieldTypeId is converted to pNums.FieldType. An id that
                            // matches no case leaves the field's value as it is.
                            switch ((pNums.FieldType) Enum.ToObject(typeof (pNums.FieldType), field.surfaceFieldTypeId))
                            {
                                case pNums.FieldType.generic:
                                    ((TextBox) pnlSurfaceForm.FindControl(field.surfaceFieldName)).Text = "";
                                    break;
                                case pNums.FieldType.number:
                                    ((TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName)).Text = "";
                                    break;
                                case pNums.FieldType.email:
                                    ((TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName)).Text = "";
                                    break;
                                case pNums.FieldType.dropdown:
                                    ((DropDownList) pnlSurfaceForm.FindControl(field.surfaceFieldName)).
                                        ClearSelection();
                                    break;
                                case pNums.FieldType.checkbox:
                                    ((CheckBox) pnlSurfaceForm.FindControl(field.surfaceFieldName)).Checked = false;
                                    break;
                                case pNums.FieldType.radiobutton:
                                    ((RadioButtonList) pnlSurfaceForm.FindControl(field.surfaceFieldName)).
                                        ClearSelection();
                                    break;
                                case pNums.FieldType.datetime:
                                    ((TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName)).Text = "";
                                    break;
                                case pNums.FieldType.signature:
                                    ((TextBox) pnlSurfaceForm.FindControl(field.surfaceFieldName)).
                                        Text = "";
                                    break;
                                case pNums.FieldType.listbox:
                                    ((ListBox) pnlSurfaceForm.FindControl(field.surfaceFieldName)).
                                        ClearSelection();
                                    break;
                                case pNums.FieldType.multiTextbox:
                                    // Multi textboxes carry a numeric suffix starting at 1. The
                                    // loop clears name1, name2 and so on, and stops at the first
                                    // missing box or after 50. With three boxes it clears three
                                    // and exits at i = 4.
                                    var visible = false;
                                    var i = 0;
                                    do
                                    {
                                        visible = false;
                                        i++;
                                        var mText = (TextBox)(pnlSurfaceForm.FindControl(field.surfaceFieldName + i));
                                        if (mText != null)
                                        {
                                            mText.Text = "";
                                            visible = true;
                                        }
                                        if (!visible) break;
                                    } while (i < 50);
                                    break;
                                case pNums.FieldType.multiSelectCheckbox:
                                    // alternateView fields are a CheckBoxList, cleared by setting
                                    // SelectedIndex to -1; the others are a Panel of single
                                    // CheckBoxes.
                                    if (field.alternateView)
                                    {
                                        var lstBox = (CheckBoxList) pnlSurfaceForm.FindControl(field.surfaceFieldName);

                                        // This continue applies to the enclosing foreach, so a
                                        // missing control moves straight on to the next dependent
                                        // field.
                                        if (lstBox == null) continue;
                                        lstBox.SelectedIndex = -1;
                                    }
                                    else
                                    {
                                        var pnl = (Panel) pnlSurfaceForm.FindControl(field.surfaceFieldName);

                                        if (pnl == null) continue;
                                        foreach (Control c in pnl.Controls)
                                        {
                                            // Only children whose exact type is CheckBox are
                                            // reset; subclasses and other controls are skipped.
                                            if (c.GetType() == typeof (CheckBox))
                                            {
                                                var chk = (CheckBox) c;
                                                chk.Checked = false;
                                                // A checkbox may have a companion TextBox named with
                                                // its ID plus Text, searched for in the checkbox's
                                                // parent. It is emptied and disabled together with
                                                // the checkbox.
                                                var txt = (TextBox) c.Parent.FindControl(chk.ID + "Text");
                                                if (txt != null)
                                                {
                                                    txt.Text = "";
                                                    txt.Enabled = false;
                                                }
                                            }
                                        }
                                    }
                                    break;
                            }

                            #endregion
                        }
                    }
                }
            }
            // upSurface is updated once, after all dependent fields are handled, so every change
            // goes out in one partial refresh.
            upSurface.Update();
        }
    }

    /// <summary>
    /// Radio list counterpart, with the source field found by the list's own ID. Each dependent
    /// field's panel shows only while the selected item matches its actionValue; any other
    /// dependent field is hidden and cleared.
    /// </summary>
    private void SetToggleViewActionVisibilityRadioButtonList(RadioButtonList rbl)
    {
        var list = xData.GetTypedByCriteriaSpecific("recId",
            typeof (oSurfaceField), "surfaceFieldName",
            rbl.ID, "", "pal_"
            );
        if ((list != null) && (list.Count > 0))
        {
            // As in the checkbox version, only the first match is used, and its recId is the
            // actionSource for the dependents.
            var sourceField = (oSurfaceField) list[0];

            {
                var actionId = "";
                foreach (
                    oSurfaceAction action in
                        xData.GetTypedByCriteriaSpecific("recId",
                                                         typeof (oSurfaceAction),
                                                         "actionType,action",
                                                         "3,Visible", "", "pal_"
                            ))
                {
                    // The last matching action's recId wins, and it stays empty when none match.
                    actionId = action.recId.ToString();
                }

                foreach (
                    oSurfaceField field in
                        xData.GetTypedByCriteriaSpecific("recId",
                                                         typeof (oSurfaceField),
                                                         "surfaceId,actionType,action,actionSource",
                                                         SurfaceApp.recId + ",3" +
                                                         "," + actionId + "," + sourceField.recId, "", "pal_"
                            ))
                {
                    // Unlike the checkbox version, a dependent field with no divToggleView wrapper
                    // is neither shown, hidden nor reset.
                    var pnl = pnlSurfaceForm.FindControl("divToggleView" + field.surfaceFieldName);
                    if (pnl != null)
                    {
                        // The item text is compared after removing "&nbsp;" and then "&nbsp", so
                        // "Yes&nbsp;" and "Yes&nbsp" both match Yes. Removing "&nbsp" first would
                        // leave a stray semicolon behind.
                        if ((rbl.SelectedItem != null) &&
                            (rbl.SelectedItem.Text.Replace("&nbsp;", "").Replace("&nbsp", "") ==
                             field.actionValue)) pnl.Visible = true;
                        else
                        {
                            // No selection, or a different one, hides the panel and clears the
                            // field by its type.
                            pnl.Visible = false;

                            #region " Reset Children "

                            switch ((pNums.FieldType) Enum.ToObject(typeof (pNums.FieldType), field.surfaceFieldTypeId))
                            {
                                case pNums.FieldType.generic:
                                    ((TextBox) pnlSurfaceForm.FindControl(field.surfaceFieldName)).Text = "";
                                    break;
                                case pNums.FieldType.number:
                                    ((TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName)).Text = "";
                                    break;
                                case pNums.FieldType.email:
                                    ((TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName)).Text = "";
                                    break;
                                case pNums.FieldType.dropdown:
                                    ((DropDownList) pnlSurfaceForm.FindControl(field.surfaceFieldName)).
                                        ClearSelection();
                                    break;
                                case pNums.FieldType.checkbox:
                                    ((CheckBox) pnlSurfaceForm.FindControl(field.surfaceFieldName)).Checked = false;
                                    break;
                                case pNums.FieldType.radiobutton:
                                    ((RadioButtonList) pnlSurfaceForm.FindControl(field.surfaceFieldName)).
                                        ClearSelection();
                                    break;
                                case pNums.FieldType.datetime:
                                    ((TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName)).Text = "";
                                    break;
                                case pNums.FieldType.signature:
                                    ((TextBox) pnlSurfaceForm.FindControl(field.surfaceFieldName)).
                                        Text = "";
                                    break;
                                case pNums.FieldType.listbox:
                                    ((ListBox) pnlSurfaceForm.FindControl(field.surfaceFieldName)).
                                        ClearSelection();
                                    break;
                                case pNums.FieldType.multiTextbox:

                                    // The same suffix loop as the checkbox version: name1 upward
                                    // until a box is missing or 50 are done.
                                    var visible = false;
                                    var i = 0;
                                    do
                                    {
                                        visible = false;
                                        i++;
                                        var mText = (TextBox)(pnlSurfaceForm.FindControl(field.surfaceFieldName + i));
                                        if (mText != null)
                                        {
                                            mText.Text = "";
                                            visible = true;
                                        }
                                        if (!visible) break;
                                    } while (i < 50);
                                    break;
                                case pNums.FieldType.multiSelectCheckbox:
                                    if (field.alternateView)
                                    {
                                        var lstBox = (CheckBoxList) pnlSurfaceForm.FindControl(field.surfaceFieldName);

                                        // continue moves on to the next dependent field when the
                                        // CheckBoxList is missing.
                                        if (lstBox == null) continue;
                                        lstBox.SelectedIndex = -1;
                                    }
                                    else
                                    {
                                        var panel = (Panel) pnlSurfaceForm.FindControl(field.surfaceFieldName);

                                        if (panel == null) continue;
                                        foreach (Control c in panel.Controls)
                                        {
                                            if (c.GetType() == typeof (CheckBox))
                                            {
                                                var chk = (CheckBox) c;
                                                chk.Checked = false;
                                                // The companion TextBox, named with the checkbox ID
                                                // plus Text, is emptied and disabled with its
                                                // checkbox.
                                                var txt = (TextBox) c.Parent.FindControl(chk.ID + "Text");
                                                if (txt != null)
                                                {
                                                    txt.Text = "";
                                                    txt.Enabled = false;
                                                }
                                            }
                                        }
                                    }
                                    break;
                            }

                            #endregion
                        }
                    }
                }
            }
            // One partial refresh covers every dependent field; it is skipped when the source
            // field is not found.
            upSurface.Update();
        }
    }


    #endregion
}
