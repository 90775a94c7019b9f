/*
 * Decides which tabs of the surface form are shown, which one is active and which wizard buttons
 * appear, and also hides and clears fields that depend on a toggle control. Each tab is a list
 * item named "li_", then an "f" (form) or "v" (view) prefix, then the field name, found inside
 * pnlSurfaceForm. A tab is hidden either with an inline "display: none" style or by setting
 * Visible to false. Every routine repeats one access test: a non-Mimic user's userType, or a Mimic
 * user's mimicUserType, must be at least the field's accessLevel. ActiveTabPanel holds the
 * ClientID of the current tab; SetNextTab and SetPreviousTab hide that tab, show its neighbour and
 * store the neighbour's ClientID, and MaintainActiveTab reads it back to reselect the same tab
 * with a startup script after a postback. The two toggle routines read visibility rules through
 * xData and end by calling upSurface.Update().
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using framework_library;
using framework_business;
using System.Reflection;
using Telerik.Web.UI;
using FieldType = framework_business.pNums.FieldType;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : ISurfaceBase
{
    #region public routines
    /// <summary>
    /// Walks every field tab once and decides, for each list item found, whether it is shown,
    /// restyled as the active tab or hidden, registering client script that selects the active tab
    /// on postbacks. When ActiveTabPanel is empty, the first tab that passes the access and
    /// form/view checks becomes active, and tabMade stops a second one being chosen. Otherwise only
    /// the tab whose ClientID equals ActiveTabPanel is reselected. The user is an empty oUser when
    /// the session holds none.
    /// </summary>
    private void MaintainActiveTab(ArrayList fieldTabs, bool isView = false)
    {
        // tabCount counts every entry in fieldTabs, including those whose list item is missing, so
        // tabCount - 1 is the entry's zero-based position in the list and is the index handed to
        // the client script.
        var tabCount = 0;
        var tabMade = false;
        // The same prefix builds the control ID below, e.g. field "Details" in view mode is looked
        // up as "li_vDetails".
        var tabPrefix = isView ? "v" : "f";
        oUser cUser = new oUser();

        if (utils.verifySession("user"))
            cUser = (oUser)(Session["user"]);

        foreach (oSurfaceField surfaceField in fieldTabs)
        {
            tabCount++;

            // Entries without a matching list item are skipped but still counted in tabCount.
            HtmlGenericControl field = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_" + tabPrefix + surfaceField.surfaceFieldName);
            if (field != null)
            {
                // && binds tighter than ||, so this reads as (non-Mimic user with userType >=
                // accessLevel) or (Mimic user with mimicUserType >= accessLevel); a user failing
                // it reaches the final else, which hides the tab.
                if ((cUser.userType >= surfaceField.accessLevel) && (cUser.userType != (int)pNums.UserType.Mimic) || ((cUser.mimicUserType >= surfaceField.accessLevel) && (cUser.userType == (int)pNums.UserType.Mimic)))
                {
                    // A wizard tab in wizard mode; a tab hidden from the wizard falls through to
                    // the next branch and is shown only once SurfaceAppItem reports the wizard
                    // completed.
                    if (SurfaceApp.isWizzard && !surfaceField.isHiddenFromWizzard)
                    {
                        #region not hidden from form

                        // In view mode a tab hidden from the form still qualifies if it is not
                        // hidden from view; tabs failing this are left untouched by this branch.
                        if (!surfaceField.isHiddenFromForm || (isView && !surfaceField.isHiddenFromView))
                        {
                            // With no stored active tab, the first qualifying tab opens the
                            // wizard: it is shown, Previous is hidden because there is no earlier
                            // step, and Cancel is offered instead.
                            if ((ActiveTabPanel == null || ActiveTabPanel == string.Empty) && !tabMade)
                            {
                                tabMade = true;

                                #region no tabs made

                                field.Attributes.Remove("style");

                                // E.g. if the third list entry is the first to qualify on a
                                // surface named "X", this yields setCurrentTab(2,'fsurfaceTabsX');
                                // the target uses the "fsurfaceTabs" prefix even in view mode.
                                string setClickDefaultNext = "setCurrentTab(" + (tabCount - 1) + ",'" + "fsurfaceTabs" + SurfaceApp.name + "')";
                                // The script is registered only on postbacks; on the first request
                                // this branch emits nothing.
                                if (Page.IsPostBack)
                                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickDefaultTrigger", setClickDefaultNext, true);
                                btnPrevious.Visible = false;
                                btnCancelWizzard.Visible = true;

                                #endregion no tabs made
                            }
                            else
                            {
                                #region tabs made

                                if (field.ClientID == ActiveTabPanel)
                                {
                                    // Removes any display: none left by SetNextTab or
                                    // SetPreviousTab and resets the class to the plain "tb-item".
                                    field.Attributes.Remove("style");
                                    field.Attributes.Remove("class");
                                    field.Attributes.Add("class", "tb-item");

                                    string setCurrentTab = "setCurrentTab(" + (tabCount - 1) + ",'" + "fsurfaceTabs" + SurfaceApp.name + "');";

                                    if (Page.IsPostBack)
                                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "setCurrentTab1", setCurrentTab, true);
                                }

                                #endregion tabs made
                            }
                        }

                        #endregion not hidden from form
                    }
                    else if (!SurfaceApp.isWizzard || (SurfaceAppItem != null && SurfaceAppItem.isWizardCompleted))
                    {
                        #region not wizzard or wizzard completed

                        // Outside the wizard, or after it is completed, the same
                        // first-qualifying-tab rule applies, but the form/view test is folded into
                        // this condition, so a non-qualifying tab goes to the else branch and can
                        // still be reselected if it is the stored active tab.
                        if ((ActiveTabPanel == null || ActiveTabPanel == string.Empty) && (!surfaceField.isHiddenFromForm || (isView && !surfaceField.isHiddenFromView)) && !tabMade)
                        {
                            tabMade = true;

                            #region no tabs made

                            field.Attributes.Remove("style");

                            //first is active
                            string setClickDefault = "$('#" + tabPrefix + "surfaceTabs li:eq(" + (tabCount - 1) + ") a').tab('show');";
                            // The jQuery selector picks list item number tabCount - 1 under
                            // "#fsurfaceTabs" or "#vsurfaceTabs" and calls tab('show') on its
                            // link.
                            if (Page.IsPostBack)
                                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickDefaultTrigger", setClickDefault, true);

                            // hfTabIndex is looked up on the master page; on the first request it
                            // receives the chosen tab's zero-based index, while on postbacks it is
                            // emptied and the startup script selects the tab instead.
                            HiddenField hfTabIndex = ((HiddenField)this.Page.Master.FindControl("hfTabIndex"));
                            if (!Page.IsPostBack) //page load                                    
                                hfTabIndex.Value = (tabCount - 1).ToString();
                            else
                                hfTabIndex.Value = string.Empty;

                            #endregion no tabs made
                        }
                        else
                        {
                            #region tabs made

                            // Only the stored active tab is reselected here; its style and class
                            // are left as they are.
                            if (field.ClientID == ActiveTabPanel)
                            {
                                string setClickActiveTab = "$('#" + tabPrefix + "surfaceTabs li:eq(" + (tabCount - 1) + ") a').tab('show');";
                                if (Page.IsPostBack)
                                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickActiveTab", setClickActiveTab, true);

                                // Same hfTabIndex rule as above, applied to the stored active tab.
                                HiddenField hfTabIndex = ((HiddenField)this.Page.Master.FindControl("hfTabIndex"));
                                if (!Page.IsPostBack) //page load                                    
                                    hfTabIndex.Value = (tabCount - 1).ToString();
                                else
                                    hfTabIndex.Value = string.Empty;
                            }

                            #endregion tabs made
                        }

                        #endregion not wizzard or wizzard completed
                    }
                    else
                    {
                        #region else code, wizzard but not completed
                        //hide tab
                        field.Attributes.Remove("style");
                        // Wizard not yet completed: tabs excluded from the wizard are hidden and
                        // reset to the plain "tb-item" class.
                        field.Attributes.Remove("class");
                        field.Attributes.Add("class", "tb-item");
                        field.Attributes.Add("style", "display: none");

                        #endregion else code, wizzard but not completed
                    }
                }
                else
                {
                    // Users below the field's access level get the tab hidden in every mode.
                    field.Attributes.Remove("style");
                    field.Attributes.Remove("class");
                    field.Attributes.Add("class", "tb-item");
                    field.Attributes.Add("style", "display: none");
                }
            }
        }
    }

    /// <summary>
    /// Advances the wizard one step: finds the tab whose ClientID equals ActiveTabPanel, hides it,
    /// and makes the next accessible wizard tab active, then updates the buttons, the step label
    /// and the saved progress. If no tab matches ActiveTabPanel, nothing is changed.
    /// </summary>
    private void SetNextTab(ArrayList fieldTabs)
    {
        try
        {
            #region wizzard

            // totalInList ends as the one-based position of the last accessible wizard tab in
            // fieldTabs, e.g. 4 for [A hidden from wizard, B, C, D]; it is compared with tabCount
            // to detect the final step.
            var totalInList = 0;
            for (int i = 0; i < fieldTabs.Count; i++)
            {
                oSurfaceField surfaceField = (oSurfaceField)fieldTabs[i];
                if (!surfaceField.isHiddenFromWizzard)
                    if ((User.userType >= surfaceField.accessLevel) && (User.userType != (int)pNums.UserType.Mimic) || ((User.mimicUserType >= surfaceField.accessLevel) && (User.userType == (int)pNums.UserType.Mimic)))
                        totalInList = i + 1;

            }
            int tabCount = 0;
            // tabTotal counts the accessible wizard tabs (3 in that example) and is the "of"
            // number in the step label.
            int tabTotal = 0;
            // tabIndex counts only accessible wizard tabs whose list item exists, giving the step
            // number shown to the user.
            int tabIndex = 0;
            // updated is set once the active tab has been passed and hidden; the next qualifying
            // tab then becomes active and the loop stops.
            bool updated = false;

            foreach (oSurfaceField surfaceField in fieldTabs)
                if (!surfaceField.isHiddenFromWizzard)
                    if ((User.userType >= surfaceField.accessLevel) && (User.userType != (int)pNums.UserType.Mimic) || ((User.mimicUserType >= surfaceField.accessLevel) && (User.userType == (int)pNums.UserType.Mimic)))
                        tabTotal++;

            foreach (oSurfaceField surfaceField in fieldTabs)
            {
                // tabCount is the one-based position of every entry, qualifying or not, so it
                // lines up with totalInList and with the client-side index tabCount - 1.
                tabCount++;

                HtmlGenericControl field = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + surfaceField.surfaceFieldName);
                if (!surfaceField.isHiddenFromWizzard)
                    if ((User.userType >= surfaceField.accessLevel) && (User.userType != (int)pNums.UserType.Mimic) || ((User.mimicUserType >= surfaceField.accessLevel) && (User.userType == (int)pNums.UserType.Mimic)))
                        if (field != null)
                        {
                            tabIndex++;

                            // Tracing the example with B active: B is hidden and sets updated,
                            // then C (tabCount 3, tabIndex 2) becomes active; 3 is not 4, so Next
                            // stays and the label reads "(Step 2 of 3)".
                            if (updated)
                            {
                                // Any step reached here has an earlier step, so Previous replaces
                                // Cancel.
                                btnPrevious.Visible = true;
                                btnCancelWizzard.Visible = false;
                                field.Attributes.Remove("style");
                                ActiveTabPanel = field.ClientID;

                                string setCurrentTab = "setCurrentTab(" + (tabCount - 1).ToString() + ",'" + "fsurfaceTabs" + SurfaceApp.name + "')";
                                if (Page.IsPostBack)
                                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickNextTabTrigger", setCurrentTab, true);

                                // On the final step Finish replaces Next.
                                if (tabCount == totalInList)
                                {
                                    btnFinish.Visible = true;
                                    // For a saved item (recId > 0) when
                                    // SurfaceApp.isDisableRequired is set, the group "none" is
                                    // used; otherwise the group is the list item ID without "li_",
                                    // e.g. "li_fDetails" gives "fDetails".
                                    if (SurfaceApp.isDisableRequired && SurfaceAppItem.recId > 0)
                                        btnFinish.ValidationGroup = "none";
                                    else
                                        btnFinish.ValidationGroup = field.ID.Replace("li_", "");
                                    btnNext.Visible = false;
                                }
                                else
                                {
                                    btnFinish.Visible = false;
                                    btnNext.Visible = true;
                                    if (SurfaceApp.isDisableRequired && SurfaceAppItem.recId > 0)
                                        btnNext.ValidationGroup = "none";
                                    else
                                        btnNext.ValidationGroup = field.ID.Replace("li_", "");
                                }

                                if (pnlSurfaceForm.FindControl("lbl_f" + surfaceField.surfaceFieldName) != null)
                                {
                                    Label lblMain = (Label)pnlSurfaceForm.FindControl("lbl_f" + surfaceField.surfaceFieldName);
                                    // The suffix is appended only once; a label that already
                                    // contains "(Step " keeps its earlier text.
                                    if (!lblMain.Text.Contains("(Step "))
                                        lblMain.Text += " (Step " + tabIndex.ToString() + " of " + tabTotal.ToString() + ")";
                                }
                                // Stores the new tab's recId as lastTabCompleted and writes the
                                // item back through xData keyed on recId, so progress is saved on
                                // each forward step.
                                SurfaceAppItem.lastTabCompleted = surfaceField.recId;
                                xData.UpdateTyped("recId", SurfaceAppItem.recId.ToString(), typeof(oSurfaceItem), SurfaceAppItem, "pal_", false);
                                break;
                            }
                            else
                            {
                                //hide tab
                                if (ActiveTabPanel == field.ClientID)
                                {
                                    field.Attributes.Remove("style");
                                    field.Attributes.Remove("class");
                                    field.Attributes.Add("class", "tb-item");
                                    field.Attributes.Add("style", "display: none");
                                    // Setting updated makes the next qualifying tab in the list
                                    // the new active one.
                                    updated = true;
                                }
                            }
                        }
            }
            #endregion
        }
        catch (Exception ex)
        {
            // A failure is logged with the session user and the response is redirected to /error
            // with endResponse false, so the current request is not ended at this point.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Mirrors SetNextTab backwards: it walks the list in reverse, hides the tab matching
    /// ActiveTabPanel and makes the previous accessible wizard tab active, hiding Finish and
    /// showing Next.
    /// </summary>
    private void SetPreviousTab(ArrayList fieldTabs)
    {
        try
        {
            #region wizzard

            // tabTotal starts at Count and, because this loop runs from the end, finishes as the
            // zero-based index of the first accessible wizard tab, e.g. 1 for [A hidden from
            // wizard, B, C, D]; it marks the first step, where Cancel replaces Previous.
            var tabTotal = fieldTabs.Count;
            // tabCorrectTotal counts the accessible wizard tabs (3 in the example) for the "of"
            // part of the step label.
            var tabCorrectTotal = 0;
            for (int i = fieldTabs.Count - 1; i >= 0; i--)
            {
                oSurfaceField surfaceField = (oSurfaceField)fieldTabs[i];
                if (!surfaceField.isHiddenFromWizzard)
                    if ((User.userType >= surfaceField.accessLevel) && (User.userType != (int)pNums.UserType.Mimic) || ((User.mimicUserType >= surfaceField.accessLevel) && (User.userType == (int)pNums.UserType.Mimic)))
                        tabTotal = i;

            }
            foreach (oSurfaceField surfaceField in fieldTabs)
                if (!surfaceField.isHiddenFromWizzard)
                    if ((User.userType >= surfaceField.accessLevel) && (User.userType != (int)pNums.UserType.Mimic) || ((User.mimicUserType >= surfaceField.accessLevel) && (User.userType == (int)pNums.UserType.Mimic)))
                        tabCorrectTotal++;

            // Starts one above the total and drops by one for each qualifying tab met walking
            // backwards, so it becomes that tab's step number, e.g. 3 for D and 2 for C.
            var tabCorrectIndex = tabCorrectTotal + 1;
            // Decremented before use, tabCount gives each entry's zero-based position in the
            // original order during the reversed walk.
            int tabCount = fieldTabs.Count;
            bool tabMade = false;
            // ArrayList.Reverse works in place, so the list passed in is left reversed after this
            // method returns.
            fieldTabs.Reverse();
            foreach (oSurfaceField surfaceField in fieldTabs)
            {
                tabCount--;

                if (!surfaceField.isHiddenFromWizzard)
                    if ((User.userType >= surfaceField.accessLevel) && (User.userType != (int)pNums.UserType.Mimic) || ((User.mimicUserType >= surfaceField.accessLevel) && (User.userType == (int)pNums.UserType.Mimic)))
                    {
                        HtmlGenericControl field = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + surfaceField.surfaceFieldName);
                        if (field != null)
                        {
                            tabCorrectIndex--;

                            // In the example with C active: D is passed, C is hidden and sets
                            // tabMade, then B (tabCount 1) becomes active; 1 equals tabTotal, so
                            // Cancel is shown, Previous is hidden and the label reads "(Step 1 of
                            // 3)".
                            if (tabMade)
                            {
                                #region !first tab
                                field.Attributes.Remove("style");
                                // SetNextTab passes tabCount - 1, but here tabCount is already
                                // zero-based, so it is passed as it is.
                                string setCurrentTab = "setCurrentTab(" + (tabCount).ToString() + ",'" + "fsurfaceTabs" + SurfaceApp.name + "')";
                                if (Page.IsPostBack)
                                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickPreviousTabTrigger", setCurrentTab, true);
                                btnFinish.Visible = false;
                                btnNext.Visible = true;

                                ActiveTabPanel = field.ClientID;


                                if (tabCount == tabTotal)
                                {
                                    btnCancelWizzard.Visible = true;
                                    btnPrevious.Visible = false;
                                }
                                else
                                {
                                    btnCancelWizzard.Visible = false;
                                    btnPrevious.Visible = true;
                                }
                                // The Next validation group is taken from the list item ID here,
                                // with no isDisableRequired check as in SetNextTab.
                                btnNext.ValidationGroup = field.ID.Replace("li_", "");
                                #endregion


                                if (pnlSurfaceForm.FindControl("lbl_f" + surfaceField.surfaceFieldName) != null)
                                {
                                    Label lblMain = (Label)pnlSurfaceForm.FindControl("lbl_f" + surfaceField.surfaceFieldName);
                                    if (!lblMain.Text.Contains("(Step "))
                                    {
                                        lblMain.Text += " (Step " + tabCorrectIndex.ToString() + " of " + tabCorrectTotal.ToString() + ")";
                                    }
                                }
                                break;
                            }
                            else
                            {
                                //hide tab
                                if (ActiveTabPanel == field.ClientID)
                                {
                                    field.Attributes.Remove("style");
                                    field.Attributes.Remove("class");
                                    field.Attributes.Add("class", "tb-item");
                                    field.Attributes.Add("style", "display: none");
                                    // tabMade here means the active tab has been passed, so the
                                    // next qualifying tab in reverse order becomes active.
                                    tabMade = true;
                                }
                            }
                        }
                    }
            }
            #endregion
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Shows or hides every tab by inline style only, without choosing an active tab. For the setup
    /// codes "SHOU-1" and "GLOB-1", tabs excluded from the wizard follow a fixed user-type level of
    /// 2 instead of the field's accessLevel and ignore the form/view flags. All other tabs, and
    /// every tab under other setups, must pass both the form/view check and the access check.
    /// </summary>
    private void SetTabsVisible(ArrayList fieldTabs, bool isView = false)
    {
        try
        {
            oUser user = new oUser();

            if (utils.verifySession("user"))
                user = (oUser)(Session["user"]);
            // The current setup is read once per call, and its code selects which visibility rule
            // applies below.
            oSetup currentSetup = handler.ReturnSetup(false);
            var tabPrefix = isView ? "v" : "f";

            foreach (oSurfaceField surfaceField in fieldTabs)
            {
                HtmlGenericControl field = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_" + tabPrefix + surfaceField.surfaceFieldName);
                if (field != null)
                {
                    if ((currentSetup.code == "SHOU-1") || (currentSetup.code == "GLOB-1"))
                    {
                        if (surfaceField.isHiddenFromWizzard)
                        {
                            // Same Mimic rule as elsewhere, but against a literal level of 2
                            // rather than surfaceField.accessLevel.
                            if (((user.userType >= 2) && (user.userType != (int)pNums.UserType.Mimic)) || ((user.mimicUserType >= 2) && (user.userType == (int)pNums.UserType.Mimic)))
                                field.Attributes.Remove("style");
                            else
                            {//can see wizzard tabs locked
                                // The hidden style is added only when the attribute collection's
                                // string form does not contain "style".
                                if (!field.Attributes.ToString().Contains("style"))
                                    field.Attributes.Add("style", "display: none");
                            }
                        }
                        else
                        {
                            if ((!surfaceField.isHiddenFromForm || (isView && !surfaceField.isHiddenFromView))
                                && (((user.userType >= surfaceField.accessLevel) && (user.userType != (int)pNums.UserType.Mimic)) || ((user.mimicUserType >= surfaceField.accessLevel) && (user.userType == (int)pNums.UserType.Mimic))))
                            {
                                field.Attributes.Remove("style");
                            }
                            else
                            {
                                if (!field.Attributes.ToString().Contains("style"))
                                    field.Attributes.Add("style", "display: none");
                            }
                        }
                    }
                    else
                    {
                        if ((!surfaceField.isHiddenFromForm || (isView && !surfaceField.isHiddenFromView))
                            && (((user.userType >= surfaceField.accessLevel) && (user.userType != (int)pNums.UserType.Mimic)) || ((user.mimicUserType >= surfaceField.accessLevel) && (user.userType == (int)pNums.UserType.Mimic))))
                            field.Attributes.Remove("style");
                        else
                        {
                            if (!field.Attributes.ToString().Contains("style"))
                                field.Attributes.Add("style", "display: none");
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
    /// Numbers and links the non-wizard tabs. Each accessible tab that has all four of its controls
    /// is made visible, gets its zero-based position written into its hidden label, and has its
    /// left and right buttons set so the first tab has no left button and the last has no right
    /// button. Tabs failing the access check get Visible set to false and take no number.
    /// </summary>
    private void SetTabsVisibleNoWizard(ArrayList fieldTabs, bool isPageLoad = false)
    {
        try
        {
            string tabPrefix = "f";

            oUser user = new oUser();

            if (utils.verifySession("user"))
                user = (oUser)(Session["user"]);

            // Starting at -1, countVisible ends as the zero-based index of the last accessible
            // tab, e.g. 2 when three fields pass; currentTabIndex is compared with it to spot the
            // last tab.
            int countVisible = -1;
            foreach (oSurfaceField surfaceField in fieldTabs)
            {
                if ((user.userType >= surfaceField.accessLevel) && (user.userType != (int)pNums.UserType.Mimic) || ((user.mimicUserType >= surfaceField.accessLevel) && (user.userType == (int)pNums.UserType.Mimic)))
                {
                    countVisible++;
                }
            }

            int currentTabIndex = -1;
            foreach (oSurfaceField surfaceField in fieldTabs)
            {
                HtmlGenericControl field = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_" + tabPrefix + surfaceField.surfaceFieldName);
                // The label ID is the prefix, the field name, "Hidden" and the field recId, e.g.
                // "fDetailsHidden12"; the arrows are "btnDetailsLeft" and "btnDetailsRight".
                HtmlGenericControl currentTabLabel = (HtmlGenericControl)pnlSurfaceForm.FindControl(tabPrefix + surfaceField.surfaceFieldName + "Hidden" + surfaceField.recId);
                HtmlAnchor previousTabButton = (HtmlAnchor)pnlSurfaceForm.FindControl("btn" + surfaceField.surfaceFieldName + "Left");
                HtmlAnchor nextTabButton = (HtmlAnchor)pnlSurfaceForm.FindControl("btn" + surfaceField.surfaceFieldName + "Right");

                // A field missing any of the four controls is skipped and takes no index, so
                // currentTabIndex reaches countVisible, which counts every accessible field, only
                // when all accessible fields have their controls.
                if (field != null && currentTabLabel != null && previousTabButton != null && nextTabButton != null)
                {
                    if ((user.userType >= surfaceField.accessLevel) && (user.userType != (int)pNums.UserType.Mimic) || ((user.mimicUserType >= surfaceField.accessLevel) && (user.userType == (int)pNums.UserType.Mimic)))
                        field.Visible = true;
                    else
                    {
                        // Visible = false keeps the list item out of the rendered page entirely,
                        // unlike the display: none style used elsewhere, and continue keeps it out
                        // of the numbering.
                        field.Visible = false;
                        continue;
                    }

                    if (field.Attributes["class"].Contains("active"))
                    {

                    }
                    currentTabIndex = currentTabIndex + 1;
                    currentTabLabel.InnerText = currentTabIndex.ToString();

                    // With a single accessible tab, its index 0 takes this first branch, so its
                    // right button stays visible.
                    if (currentTabIndex == 0)
                    {
                        previousTabButton.Visible = false;
                        nextTabButton.Visible = true;
                    }
                    else if (currentTabIndex == countVisible)
                    {
                        previousTabButton.Visible = true;
                        nextTabButton.Visible = false;
                    }
                    else
                    {
                        previousTabButton.Visible = true;
                        nextTabButton.Visible = true;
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

    #endregion public routines
    #region event handlers

    #region Toggle view checkBox List
    /// <summary>
    /// Sets the surface applicaiton toggle view actions visibility according to the selected checkboxlist value
    /// </summary>
    private void SetToggleViewActionVisibilityCheckboxList(CheckBox chkBox)
    {
        //check whether actions are available for the parent field
        string parentSurfaceFieldname = string.Empty;

        // When the direct parent has no ID, the grandparent's ID is taken as the parent field
        // name.
        if (chkBox.Parent.ID != null)
            parentSurfaceFieldname = chkBox.Parent.ID;
        else
            parentSurfaceFieldname = chkBox.Parent.Parent.ID; //in cases where the control is a checkbox in a checkboxlist

        // The field is looked up by name and the first match is used; if none is found the method
        // does nothing, not even the panel update.
        ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", parentSurfaceFieldname, "", "pal_", false);
        if (surfaceFields != null && surfaceFields.Count > 0)
        {
            oSurfaceField surfaceField = (oSurfaceField)surfaceFields[0];

            //get visibility action id
            string visibilityActionId = "";
            // If several actions of type 3 named "Visible" are returned, the last one wins; if
            // none are, the id stays empty in the criteria below.
            foreach (oSurfaceAction surfaceAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", "3,Visible", "", "pal_", false))
                visibilityActionId = (surfaceAction.recId).ToString();

            //get hidden controls
            foreach (oSurfaceField toggleSurfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,actionType,action,actionSource", SurfaceApp.recId + "," + "3" + "," + visibilityActionId + "," + surfaceField.recId, "", "pal_", false))
            {
                // The query above passes criteria names and values as parallel comma-separated
                // lists, selecting this surface's fields whose visibility action has the parent
                // field as its source. Only a dependent field whose actionValue equals this
                // checkbox's text reacts; the others are left unchanged.
                if (chkBox.Text == toggleSurfaceField.actionValue)//set option value
                {
                    // Each dependent field sits in a wrapper named "divToggleView" plus its field
                    // name; the wrapper's visibility follows the checkbox, and a missing wrapper
                    // only skips that step.
                    Control toggleDiv = pnlSurfaceForm.FindControl("divToggleView" + toggleSurfaceField.surfaceFieldName);

                    if (toggleDiv != null)
                        toggleDiv.Visible = chkBox.Checked;

                    // Unchecking also empties the dependent field, choosing how by its field type.
                    if (!chkBox.Checked)
                    {
                        // The stored type id is converted to FieldType, and each case casts the
                        // found control to the control type it expects for that field type.
                        FieldType controlFieldType = (FieldType)Enum.ToObject(typeof(FieldType), toggleSurfaceField.surfaceFieldTypeId);

                        switch (controlFieldType)
                        {
                            case FieldType.String:
                            case FieldType.Integer:
                            case FieldType.Decimal:
                            case FieldType.Memo:
                            case FieldType.MemoHTML:
                            case FieldType.Date:
                            case FieldType.GenericRef:
                                ((TextBox)pnlSurfaceForm.FindControl(toggleSurfaceField.surfaceFieldName)).Text = "";
                                break;
                            case FieldType.IntegerRef:
                                ((DropDownList)pnlSurfaceForm.FindControl(toggleSurfaceField.surfaceFieldName)).ClearSelection();
                                break;
                            case FieldType.Boolean:
                                ((CheckBox)pnlSurfaceForm.FindControl(toggleSurfaceField.surfaceFieldName)).Checked = false;
                                break;
                            case FieldType.RadioButtonListRef:
                                ((RadioButtonList)pnlSurfaceForm.FindControl(toggleSurfaceField.surfaceFieldName)).ClearSelection();
                                break;
                            case FieldType.ListBox:
                                ((ListBox)pnlSurfaceForm.FindControl(toggleSurfaceField.surfaceFieldName)).ClearSelection();
                                break;
                            case FieldType.Common:

                                // Common fields are cleared as numbered text boxes, name1, name2
                                // and so on, stopping at the first missing number or after box 50.
                                bool found = false;
                                int boxNumber = 0;
                                do
                                {
                                    found = false;
                                    boxNumber++;
                                    TextBox textBoxOther = (TextBox)pnlSurfaceForm.FindControl(toggleSurfaceField.surfaceFieldName + boxNumber.ToString());
                                    if (textBoxOther != null)
                                    {
                                        textBoxOther.Text = "";
                                        found = true;
                                    }
                                }
                                while (found && boxNumber < 50);

                                break;
                            case FieldType.CheckBoxListRef:
                            case FieldType.CheckBoxList:
                                // With alternateView the field is a single CheckBoxList, cleared
                                // by SelectedIndex = -1; otherwise it is a Panel holding separate
                                // CheckBox controls.
                                if (toggleSurfaceField.alternateView)
                                {
                                    CheckBoxList checkBoxList = (CheckBoxList)pnlSurfaceForm.FindControl(toggleSurfaceField.surfaceFieldName);
                                    // continue here leaves the switch and moves on to the next
                                    // dependent field.
                                    if (checkBoxList == null)
                                        continue;

                                    checkBoxList.SelectedIndex = -1;

                                }
                                else
                                {
                                    Panel pnlCheckBoxList = (Panel)pnlSurfaceForm.FindControl(toggleSurfaceField.surfaceFieldName);
                                    if (pnlCheckBoxList == null)
                                        continue;

                                    foreach (Control control in pnlCheckBoxList.Controls)
                                    {
                                        // The exact-type test skips every other control type,
                                        // including classes derived from CheckBox.
                                        if (control.GetType() == typeof(CheckBox))
                                        {
                                            CheckBox checkbox = (CheckBox)control;
                                            checkbox.Checked = false;

                                            // A companion text box with the checkbox ID plus
                                            // "Text", if present, is emptied and disabled along
                                            // with its checkbox.
                                            TextBox textBoxOther = (TextBox)control.Parent.FindControl(checkbox.ID + "Text");
                                            if (textBoxOther != null)
                                            {
                                                textBoxOther.Text = "";
                                                textBoxOther.Enabled = false;
                                            }
                                        }
                                    }
                                }
                                break;

                        }
                    }
                }
            }
            // Calls Update on upSurface so the changed visibility and cleared values are sent back
            // with the partial postback.
            upSurface.Update();
        }
    }

    #endregion Toggle view checkBox List

    #region Toggle view Radiobutton List
    /// <summary>
    /// Applies the same visibility rules as the checkbox version, keyed on the RadioButtonList's
    /// own ID. Every dependent field with a wrapper is shown only when the selected option matches
    /// its actionValue; otherwise it is hidden and cleared, including when nothing is selected.
    /// </summary>
    private void SetToggleViewActionVisibilityRadioButtonList(RadioButtonList rbl)
    {

        //check whether actions are available for the parent field
        ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", rbl.ID, "", "pal_", false);
        if (surfaceFields != null && surfaceFields.Count > 0)
        {
            oSurfaceField surfaceField = (oSurfaceField)surfaceFields[0];

            //get visibility action id
            string visibilityActionId = "";
            foreach (oSurfaceAction surfaceAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", "3,Visible", "", "pal_", false))
                visibilityActionId = (surfaceAction.recId).ToString();

            //get hidden controls
            foreach (oSurfaceField toggleSurfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,actionType,action,actionSource", SurfaceApp.recId + "," + "3" + "," + visibilityActionId + "," + surfaceField.recId, "", "pal_", false))
            {
                Control toggleDiv = pnlSurfaceForm.FindControl("divToggleView" + toggleSurfaceField.surfaceFieldName);
                // Dependent fields without a "divToggleView" wrapper are neither hidden nor
                // cleared.
                if (toggleDiv != null)
                {
                    // The option text is compared with "&nbsp;" and "&nbsp" stripped, e.g.
                    // "Yes&nbsp;" matches an actionValue of "Yes".
                    if (rbl.SelectedItem != null && rbl.SelectedItem.Text.Replace("&nbsp;", "").Replace("&nbsp", "") == toggleSurfaceField.actionValue) //set option value
                        toggleDiv.Visible = true;
                    else
                    {
                        toggleDiv.Visible = false;
                        // Clearing repeats the checkbox version case for case.
                        FieldType controlFieldType = (FieldType)Enum.ToObject(typeof(FieldType), toggleSurfaceField.surfaceFieldTypeId);

                        switch (controlFieldType)
                        {
                            case FieldType.String:
                            case FieldType.Integer:
                            case FieldType.Decimal:
                            case FieldType.Memo:
                            case FieldType.MemoHTML:
                            case FieldType.Date:
                            case FieldType.GenericRef:
                                ((TextBox)pnlSurfaceForm.FindControl(toggleSurfaceField.surfaceFieldName)).Text = "";
                                break;
                            case FieldType.IntegerRef:
                                ((DropDownList)pnlSurfaceForm.FindControl(toggleSurfaceField.surfaceFieldName)).ClearSelection();
                                break;
                            case FieldType.Boolean:
                                ((CheckBox)pnlSurfaceForm.FindControl(toggleSurfaceField.surfaceFieldName)).Checked = false;
                                break;
                            case FieldType.RadioButtonListRef:
                                ((RadioButtonList)pnlSurfaceForm.FindControl(toggleSurfaceField.surfaceFieldName)).ClearSelection();
                                break;
                            case FieldType.ListBox:
                                ((ListBox)pnlSurfaceForm.FindControl(toggleSurfaceField.surfaceFieldName)).ClearSelection();
                                break;
                            case FieldType.Common:

                                bool found = false;
                                int boxNumber = 0;
                                do
                                {
                                    found = false;
                                    boxNumber++;
                                    TextBox textBoxOther = (TextBox)pnlSurfaceForm.FindControl(toggleSurfaceField.surfaceFieldName + boxNumber.ToString());
                                    if (textBoxOther != null)
                                    {
                                        textBoxOther.Text = "";
                                        found = true;
                                    }
                                }
                                while (found && boxNumber < 50);

                                break;
                            case FieldType.CheckBoxListRef:
                            case FieldType.CheckBoxList:
                                if (toggleSurfaceField.alternateView)
                                {
                                    CheckBoxList checkBoxList = (CheckBoxList)pnlSurfaceForm.FindControl(toggleSurfaceField.surfaceFieldName);
                                    // continue leaves the switch and moves on to the next
                                    // dependent field.
                                    if (checkBoxList == null)
                                        continue;

                                    checkBoxList.SelectedIndex = -1;

                                }
                                else
                                {
                                    Panel pnlCheckBoxList = (Panel)pnlSurfaceForm.FindControl(toggleSurfaceField.surfaceFieldName);
                                    if (pnlCheckBoxList == null)
                                        continue;

                                    foreach (Control control in pnlCheckBoxList.Controls)
                                    {
                                        if (control.GetType() == typeof(CheckBox))
                                        {
                                            CheckBox checkbox = (CheckBox)control;
                                            checkbox.Checked = false;

                                            TextBox textBoxOther = (TextBox)control.Parent.FindControl(checkbox.ID + "Text");
                                            if (textBoxOther != null)
                                            {
                                                textBoxOther.Text = "";
                                                textBoxOther.Enabled = false;
                                            }
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            // Calls Update on upSurface as above; this is skipped when the list's ID matches no
            // field.
            upSurface.Update();
        }
    }
    #endregion

    #endregion event handlers
}
