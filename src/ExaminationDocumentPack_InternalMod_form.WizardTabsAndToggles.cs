/*
 * Shows or hides toggle-view sections when a checkbox or radio button list changes, and drives the
 * tab strip of a surface form, both as a step-by-step wizard and as ordinary tabs. The toggle
 * methods look up the field tied to the changed control, find the ToggleView "Visible" action,
 * show the "divToggleView" section of each field that action targets, clear the inputs of sections
 * they hide, and then refresh upSurface. The tab methods share ActiveTabPanel, which holds the
 * ClientID of the active tab's li element. MaintainActiveTab restores that tab on each load,
 * SetNextTab and SetPreviousTab move it one eligible tab along, and each of them updates the
 * wizard buttons and the step caption. Across the tab methods, a tab is eligible when the user
 * passes the same access-level test against its accessLevel. SetTabsVisible and
 * SetTabsVisibleNoWizard set each tab's visibility and, for non-wizard tabs, the left and right
 * arrows.
 */
using System;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections;
using System.Data.SqlClient;
using System.Web;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using Telerik.Web.UI;
using framework_library;
using framework_business;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : framework_business.ISurfaceBase
{
    #region ACTIONS

    #region Actions_DisplayDivAction

    /// <summary>
    /// Handles a change of a checkbox whose parent or grandparent carries the surface field name.
    /// Only fields whose actionValue equals the checkbox text are affected, so each checkbox
    /// controls just the sections tied to its own label. Checking a box shows those sections, and
    /// unchecking it hides them and clears their inputs.
    /// </summary>
    private void SetToggleViewActionVisibilityCheckboxList(CheckBox chkBox)
    {
        // The checkbox can sit in a container without an ID, so the grandparent's ID is used as
        // the field name in that case, as it stands.
        string tab = string.Empty;
        if (chkBox.Parent.ID != null)
            tab = chkBox.Parent.ID;
        else
            tab = chkBox.Parent.Parent.ID;

        ArrayList arrSurfaceFields = framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(framework_business.oSurfaceField), "surfaceFieldName", tab, "", "pal_", false);
        // When no surface field has this name, nothing is shown, hidden or cleared, and upSurface
        // is not refreshed.
        if (arrSurfaceFields != null && arrSurfaceFields.Count > 0)
        {
            oSurfaceField surfaceActionField = (oSurfaceField)arrSurfaceFields[0];

            string displayDivActionId = "";
            // The loop keeps the recId of the last action returned. If there is no such action,
            // the id stays empty and the query below is built with an empty action value.
            foreach (oSurfaceAction surfaceAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", (int)pNums.ActionType.ToggleView + ",Visible", "", "pal_", false))
                displayDivActionId = surfaceAction.recId.ToString();

            // The four names in the criteria string line up by position with the four comma-joined
            // values: this surface, the ToggleView action type, the action id found above, and the
            // controlling field's recId.
            ArrayList toggledFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,actionType,action,actionSource", SurfaceApp.recId + "," + (int)pNums.ActionType.ToggleView + "," + displayDivActionId + "," + surfaceActionField.recId, "", "pal_", false);
            foreach (oSurfaceField surfaceField in toggledFields)
            {
                // The comparison is exact and case-sensitive, so "Yes" does not match "yes".
                if (chkBox.Text == surfaceField.actionValue)
                {
                    Control source = pnlSurfaceForm.FindControl("divToggleView" + surfaceField.surfaceFieldName);
                    // A missing section is skipped, but clearing below still runs for an unchecked
                    // box.
                    if (source != null)
                        source.Visible = chkBox.Checked;

                    // Clearing on uncheck means a hidden section does not keep the values that
                    // were entered while it was shown.
                    if (!chkBox.Checked)
                    {
                        // surfaceFieldTypeId is mapped onto pNums.FieldType, and types not listed
                        // fall to default and keep their values. Each listed case expects a
                        // control with exactly the field name and the matching control type.
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId))
                        {
                            // The text-like types (SmallText, BigText, Number, Date, Decimal) are
                            // all cleared by emptying a TextBox.
                            case pNums.FieldType.SmallText:
                                ((TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.BigText:
                                ((TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.Number:
                                ((TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.Date:
                                ((TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.Decimal:
                                ((TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.DropDownList:
                                ((DropDownList)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.ListSelectCheckBox:
                                ((CheckBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).Checked = false;
                                break;
                            case pNums.FieldType.ListSelectRadioButton:
                                ((RadioButtonList)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.ListSelectMultiSelectBox:
                                ((ListBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).ClearSelection();
                                break;
                            // A slider stores its values in TextBoxes named fieldName1, fieldName2
                            // and so on. They are cleared in order until a number is missing or 50
                            // have been checked. For example, with Score1 to Score3 present, i
                            // reaches 4, Score4 is not found, and the loop stops.
                            case pNums.FieldType.Slider:
                                bool slicerIsFound = false;
                                int i = 0;
                                do
                                {
                                    slicerIsFound = false;
                                    i++;
                                    var slicerLabel = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + i.ToString());
                                    if (slicerLabel != null)
                                    {
                                        slicerLabel.Text = "";
                                        slicerIsFound = true;
                                    }
                                }
                                while (slicerIsFound && i < 50);
                                break;
                            // Alerts render in two layouts. In the alternate view a CheckBoxList
                            // is cleared by setting SelectedIndex to -1. Otherwise a Panel of
                            // single checkboxes is used, each with a companion TextBox named
                            // checkboxId + "Text".
                            case pNums.FieldType.Alerts:
                                if (surfaceField.alternateView)
                                {
                                    var chkList = (CheckBoxList)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);

                                    if (chkList != null)
                                        chkList.SelectedIndex = -1;
                                }
                                else
                                {
                                    var container = (Panel)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                    if (container != null)
                                        foreach (Control child in container.Controls)
                                            if (child.GetType() == typeof(CheckBox))
                                            {
                                                var cb = (CheckBox)child;
                                                cb.Checked = false;

                                                // The companion text box is looked up from the
                                                // checkbox's parent. It is emptied and disabled, so
                                                // it stays unusable until its checkbox is ticked
                                                // again.
                                                var txtBox = (TextBox)child.Parent.FindControl(cb.ID + "Text");
                                                if (txtBox != null)
                                                {
                                                    txtBox.Text = "";
                                                    txtBox.Enabled = false;
                                                }
                                            }
                                }

                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            // Refreshed once after all targeted fields are processed, so that the visibility and
            // value changes reach the page on a partial postback.
            upSurface.Update();
        }
    }

    /// <summary>
    /// The radio button list version of the toggle handler. The field is looked up by the list's
    /// own ID, and every targeted section is set on each change: it is shown when its actionValue
    /// matches the selected item and hidden and cleared otherwise. Picking one option therefore
    /// hides the sections of the other options.
    /// </summary>
    private void SetToggleViewActionVisibilityRadioButtonList(RadioButtonList rbl)
    {
        ArrayList arrSurfaceFields = framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", rbl.ID, "", "pal_", false);
        if (arrSurfaceFields != null && arrSurfaceFields.Count > 0)
        {
            oSurfaceField surfaceActionField = (oSurfaceField)arrSurfaceFields[0];

            string displayDivActionId = "";
            foreach (oSurfaceAction surfaceAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", (int)pNums.ActionType.ToggleView + ",Visible", "", "pal_", false))
                displayDivActionId = surfaceAction.recId.ToString();

            // Same criteria as in the checkbox handler: this surface, ToggleView, the "Visible"
            // action id and the controlling field's recId.
            ArrayList toggledFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,actionType,action,actionSource", SurfaceApp.recId + "," + (int)pNums.ActionType.ToggleView + "," + displayDivActionId + "," + surfaceActionField.recId, "", "pal_", false);
            foreach (oSurfaceField surfaceField in toggledFields)
            {
                Control c = pnlSurfaceForm.FindControl("divToggleView" + surfaceField.surfaceFieldName);
                // Unlike the checkbox handler, a field without a "divToggleView" section is
                // skipped entirely, including the clearing.
                if (c != null)
                {
                    // Item text may carry non-breaking space entities, so both the full entity and
                    // the form without the semicolon are removed before comparing. For example,
                    // "Yes&nbsp;" becomes "Yes". With nothing selected, every targeted section is
                    // hidden and cleared.
                    if (rbl.SelectedItem != null && rbl.SelectedItem.Text.Replace("&nbsp;", "").Replace("&nbsp", "") == surfaceField.actionValue)
                    {
                        c.Visible = true;
                    }
                    else
                    {
                        c.Visible = false;

                        // Same clearing rules per field type as in the checkbox handler. Unlisted
                        // types keep their values.
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId))
                        {
                            case pNums.FieldType.SmallText:
                                ((TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.BigText:
                                ((TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.Number:
                                ((TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.Date:
                                ((TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.Decimal:
                                ((TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.DropDownList:
                                ((DropDownList)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.ListSelectCheckBox:
                                ((CheckBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).Checked = false;
                                break;
                            case pNums.FieldType.ListSelectRadioButton:
                                ((RadioButtonList)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.ListSelectMultiSelectBox:
                                ((ListBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName)).ClearSelection();
                                break;
                            // The numbered slider boxes are cleared from 1 upward until one is
                            // missing, checking at most 50.
                            case pNums.FieldType.Slider:
                                bool slicerIsFound = false;
                                int i = 0;
                                do
                                {
                                    slicerIsFound = false;
                                    i++;
                                    var slicerLabel = (TextBox)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName + i.ToString());
                                    if (slicerLabel != null)
                                    {
                                        slicerLabel.Text = "";
                                        slicerIsFound = true;
                                    }
                                }
                                while (slicerIsFound && i < 50);
                                break;
                            // Alerts are cleared either as a CheckBoxList or as a Panel of
                            // checkboxes, each with a companion "Text" box that is emptied and
                            // disabled.
                            case pNums.FieldType.Alerts:
                                if (surfaceField.alternateView)
                                {
                                    var chkList = (CheckBoxList)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                    if (chkList != null)
                                        chkList.SelectedIndex = -1;
                                }
                                else
                                {
                                    var container = (Panel)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                                    if (container != null)
                                        foreach (Control child in container.Controls)
                                            if (child.GetType() == typeof(CheckBox))
                                            {
                                                var cb = (CheckBox)child;
                                                cb.Checked = false;

                                                var txtBox = (TextBox)child.Parent.FindControl(cb.ID + "Text");
                                                if (txtBox != null)
                                                {
                                                    txtBox.Text = "";
                                                    txtBox.Enabled = false;
                                                }
                                            }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            // One partial-page refresh after all targeted sections are updated.
            upSurface.Update();
        }
    }
    #endregion

    #region Actions_Customized

    #region Actions_TabPanelAction
    /// <summary>
    /// Restores which tab li is active after a load. ctr is the 1-based position in fieldTabs and
    /// counts every tab, including skipped ones, so ctr - 1 is the index sent to the client script.
    /// The isView flag switches control IDs from the "f" (form) prefix to the "v" (view) prefix.
    /// Wizard tabs, ordinary tabs, and tabs left out of an unfinished wizard each take their own
    /// branch.
    /// </summary>
    private void MaintainActiveTab(ArrayList fieldTabs, bool isView = false)
    {
        int ctr = 0;
        bool tabSet = false;
        string formMode = isView ? "v" : "f";

        // When there is no session user, a new oUser is used for the access checks.
        oUser user = new oUser();

        if (framework_library.utils.verifySession("user"))
            user = (oUser)Session["user"];

        foreach (oSurfaceField surfaceTab in fieldTabs)
        {
            ctr++;
            HtmlGenericControl hgcLi = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_" + formMode + surfaceTab.surfaceFieldName);
            if (hgcLi != null)
            {
                // Because && binds tighter than ||, non-client users are checked by userType and
                // clients by mimicUserType. For example, with accessLevel 3, a client whose
                // mimicUserType is 4 passes.
                if (user.userType >= surfaceTab.accessLevel && user.userType != (int)pNums.UserType.Client || user.mimicUserType >= surfaceTab.accessLevel && user.userType == (int)pNums.UserType.Client)
                {
                    // Wizard mode
                    if (SurfaceApp.isWizzard && !surfaceTab.isHiddenFromWizzard)
                    {
                        // A tab hidden from the form still counts in view mode if it is not hidden
                        // from the view.
                        if (!surfaceTab.isHiddenFromForm || (isView && !surfaceTab.isHiddenFromView))
                        {
                            // With no active tab recorded, the first eligible tab is activated,
                            // and tabSet stops any later tab from taking over. For example, if the
                            // third listed tab is the first eligible one, setCurrentTab(2, ...) is
                            // registered.
                            if (ActiveTabPanel == null || ActiveTabPanel == string.Empty) // No Tabs are Active
                            {
                                if (!tabSet)
                                {
                                    tabSet = true;

                                    // if no tabs are Active then activate the first Tab
                                    hgcLi.Attributes.Remove("style");

                                    string jsActivateTabs = "setCurrentTab(" + (ctr - 1) + ",'fsurfaceTabs" + SurfaceApp.name + "')";

                                    // The script is registered only on postbacks. The key is
                                    // shared with the ordinary-tab branch, and
                                    // RegisterStartupScript ignores a second script under the same
                                    // type and key.
                                    if (Page.IsPostBack)
                                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickDefaultTrigger", jsActivateTabs, true);

                                    //show Cancel then hide Previous
                                    btnPrevious.Visible = false;
                                    // The first wizard step has nothing before it, so Cancel takes
                                    // the place of Previous.
                                    btnCancelWizzard.Visible = true;

                                    //default tab is active
                                    //do not activate other tabs below
                                }
                            }
                            else
                                if (hgcLi.ClientID == ActiveTabPanel)
                            {
                                // Only the li whose ClientID matches ActiveTabPanel gets its
                                // inline style cleared and its class reset to "tb-item".
                                hgcLi.Attributes.Remove("style");

                                hgcLi.Attributes.Remove("class");
                                hgcLi.Attributes.Add("class", "tb-item");

                                // make current tab Active
                                string jsActivateTab = "setCurrentTab(" + (ctr - 1) + ",'fsurfaceTabs" + SurfaceApp.name + "');";

                                if (Page.IsPostBack)
                                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "setCurrentTab1", jsActivateTab, true);
                            }
                        }
                        else
                            continue; // got to next tab
                    }
                        // Rest of Surface mode
                    else
                        if (!SurfaceApp.isWizzard || (SurfaceAppItem != null && SurfaceAppItem.isWizardCompleted))
                    {
                        // Reached for surfaces that are not wizards, and for wizard surfaces whose
                        // item has finished the wizard. A wizard in progress sends tabs hidden
                        // from the wizard to the final else, which hides them.
                        if (ActiveTabPanel == null || ActiveTabPanel == string.Empty) // No Tabs are Active
                        {
                            if (!surfaceTab.isHiddenFromForm || (isView && !surfaceTab.isHiddenFromView))
                            {
                                if (!tabSet)
                                {
                                    tabSet = true;

                                    // if no tabs are Active then activate the first Tab
                                    hgcLi.Attributes.Remove("style");

                                    // Selects the li at zero-based index ctr - 1 inside
                                    // #fsurfaceTabs or #vsurfaceTabs and shows its tab link with
                                    // jQuery.
                                    string jsActivateTabs = "$('#" + formMode + "surfaceTabs li:eq(" + (ctr - 1) + ") a').tab('show');";
                                    if (Page.IsPostBack)
                                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickDefaultTrigger", jsActivateTabs, true);

                                    // The master page must contain hfTabIndex. On the first load
                                    // it receives the tab index, and on postbacks it is emptied
                                    // while the script does the selection.
                                    HiddenField hdnTabActive = Page.Master.FindControl("hfTabIndex") as HiddenField;
                                    if (!Page.IsPostBack)
                                        hdnTabActive.Value = (ctr - 1).ToString();
                                    else
                                        hdnTabActive.Value = "";
                                }
                            }
                        }
                        else
                        {
                            // With an active tab recorded, only its li is acted on here, and its
                            // style and class are not changed.
                            if (hgcLi.ClientID == ActiveTabPanel)
                            {
                                // Same index rule as above: ctr - 1 is the zero-based position in
                                // fieldTabs.
                                string jsActivateTabsAllTabs = "$('#" + formMode + "surfaceTabs li:eq(" + (ctr - 1) + ") a').tab('show');";

                                if (Page.IsPostBack)
                                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickActiveTab", jsActivateTabsAllTabs, true);

                                HiddenField hdnTabActive = Page.Master.FindControl("hfTabIndex") as HiddenField;
                                if (!Page.IsPostBack)
                                    hdnTabActive.Value = (ctr - 1).ToString();
                                else
                                    hdnTabActive.Value = "";
                            }
                        }
                    }
                    else
                    {
                        // Hide All other Tabs not part of Wizard
                        hgcLi.Attributes.Remove("style");

                        // The style is removed before "display: none" is added, so that becomes
                        // the only inline style.
                        hgcLi.Attributes.Remove("class");
                        hgcLi.Attributes.Add("class", "tb-item");

                        hgcLi.Attributes.Add("style", "display: none");
                    }
                }
                else
                {
                    // Tabs the user lacks access to are hidden the same way, whatever the mode.
                    hgcLi.Attributes.Remove("style");

                    hgcLi.Attributes.Remove("class");
                    hgcLi.Attributes.Add("class", "tb-item");

                    hgcLi.Attributes.Add("style", "display: none");
                }
            }
        }
    }

    /// <summary>
    /// Advances the wizard by one eligible tab. The active li, found by ActiveTabPanel, is hidden,
    /// and the next eligible li that exists becomes active. After that the buttons, the validation
    /// group, the step caption and the item's lastTabCompleted are updated. When no eligible tab
    /// follows the active one, the loop ends after hiding it and ActiveTabPanel is unchanged.
    /// </summary>
    private void SetNextTab(ArrayList fieldTabs)
    {
        try
        {
            // Stored 1-based (i + 1) so that it can be compared with the 1-based ctr below. For
            // example, with four tabs where only the fourth is hidden from the wizard,
            // lastTabIndex is 3.
            int lastTabIndex = 0;

            for (int i = 0; i < fieldTabs.Count; i++)
            {
                oSurfaceField surfaceTab = (oSurfaceField)fieldTabs[i];
                // Uses the User member, not the session user read by the other tab methods.
                if (!surfaceTab.isHiddenFromWizzard)
                    if (User.userType >= surfaceTab.accessLevel && User.userType != (int)pNums.UserType.Client || User.mimicUserType >= surfaceTab.accessLevel && User.userType == (int)pNums.UserType.Client)
                        lastTabIndex = (i + 1); // index of last non hidden tab
            }

            //2nd pass: full text - count non hidden tabs
            int stepCurrent = 0;
            // stepTotal counts eligible tabs whether or not their li exists, while stepCurrent
            // below only counts tabs whose li is found.
            int stepTotal = 0;

            foreach (oSurfaceField surfaceTab in fieldTabs)
                if (!surfaceTab.isHiddenFromWizzard)
                    if (User.userType >= surfaceTab.accessLevel && User.userType != (int)pNums.UserType.Client || User.mimicUserType >= surfaceTab.accessLevel && User.userType == (int)pNums.UserType.Client)
                        stepTotal++; //count non hidden tabs

            int ctr = 0;
            bool activeTabFound = false;
            foreach (oSurfaceField surfaceTab in fieldTabs)
            {
                ctr++;
                HtmlGenericControl hgcLi = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_" + "f" + surfaceTab.surfaceFieldName);
                if (!surfaceTab.isHiddenFromWizzard)
                    if (User.userType >= surfaceTab.accessLevel && User.userType != (int)pNums.UserType.Client || User.mimicUserType >= surfaceTab.accessLevel && User.userType == (int)pNums.UserType.Client)
                        if (hgcLi != null)
                        {
                            // Incremented before the active check, so the newly activated tab gets
                            // its 1-based step. For example, with eligible tabs A, B and C and A
                            // active, B is labelled "(Step 2 of 3)".
                            stepCurrent++;

                            if (activeTabFound)
                            {
                                btnPrevious.Visible = true;
                                btnCancelWizzard.Visible = false;

                                hgcLi.Attributes.Remove("style");

                                // Recording the new li makes the next Next or Previous call start
                                // from this tab.
                                ActiveTabPanel = hgcLi.ClientID;

                                string jsActivateTabs = "setCurrentTab(" + (ctr - 1) + ",'fsurfaceTabs" + SurfaceApp.name + "')";

                                if (Page.IsPostBack)
                                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickNextTabTrigger", jsActivateTabs, true);

                                // On the last eligible tab, Finish replaces Next.
                                if (ctr == lastTabIndex)
                                {
                                    btnFinish.Visible = true;

                                    // For an existing item on a surface with isDisableRequired
                                    // set, the button validates the group "none". Otherwise it
                                    // validates the tab's group, which is the li ID without "li_".
                                    // For example, "li_fDetails" becomes "fDetails".
                                    if (SurfaceApp.isDisableRequired && SurfaceAppItem.recId > 0)
                                        btnFinish.ValidationGroup = "none";
                                    else
                                        btnFinish.ValidationGroup = hgcLi.ID.Replace("li_", "");

                                    btnNext.Visible = false;
                                }
                                else
                                {
                                    // Any tab before the last keeps Next and hides Finish.
                                    btnFinish.Visible = false;
                                    btnNext.Visible = true;

                                    if (SurfaceApp.isDisableRequired && SurfaceAppItem.recId > 0)
                                        btnNext.ValidationGroup = "none";
                                    else
                                        btnNext.ValidationGroup = hgcLi.ID.Replace("li_", "");
                                }
                                if (pnlSurfaceForm.FindControl("lbl_" + "f" + surfaceTab.surfaceFieldName) != null)
                                {
                                    Label lbl = (Label)pnlSurfaceForm.FindControl("lbl_" + "f" + surfaceTab.surfaceFieldName);

                                    // The step suffix is appended only once, so a caption that
                                    // already has "(Step " stays as it was.
                                    if (!lbl.Text.Contains("(Step "))
                                        lbl.Text = lbl.Text + " (Step " + stepCurrent + " of " + stepTotal + ")";
                                }

                                // track last Tab opened
                                SurfaceAppItem.lastTabCompleted = surfaceTab.recId;
                                // SurfaceAppItem must be set here. Each move forward saves the
                                // newly opened tab's recId, keyed by the item's recId.
                                xData.UpdateTyped("recId", SurfaceAppItem.recId.ToString(), typeof(oSurfaceItem), SurfaceAppItem, "pal_", false);

                                // Only the first eligible tab after the active one is activated.
                                break;
                            }
                            else
                                if (ActiveTabPanel == hgcLi.ClientID)
                            {
                                //hide current tab
                                //set active tab to next tab

                                hgcLi.Attributes.Remove("style");

                                hgcLi.Attributes.Remove("class");
                                hgcLi.Attributes.Add("class", "tb-item");

                                // Marking the tab as found lets the next eligible tab in the loop
                                // become active.
                                hgcLi.Attributes.Add("style", "display: none");

                                activeTabFound = true;
                            }
                        }
            }
        }
        catch (Exception ex)
        {
            // Errors are logged with the session user and the browser is sent to /error. Passing
            // false lets the request finish instead of ending it at the redirect.
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Mirror of SetNextTab that walks the tabs from last to first. It hides the active tab and
    /// activates the nearest eligible tab before it. Previous and Cancel are swapped when that tab
    /// is the first eligible one.
    /// </summary>
    private void SetPreviousTab(ArrayList fieldTabs)
    {
        try
        {
            // Walking backward keeps overwriting firstTabIndex, so it ends as the lowest eligible
            // index. It stays at Count, which ctr never equals, when no tab is eligible.
            int firstTabIndex = fieldTabs.Count; //default to zero tabs
            for (int i = fieldTabs.Count - 1; i >= 0; i--) // count backward
            {
                oSurfaceField surfaceTab = (oSurfaceField)fieldTabs[i];
                if (!surfaceTab.isHiddenFromWizzard)
                    if (User.userType >= surfaceTab.accessLevel && User.userType != (int)pNums.UserType.Client || User.mimicUserType >= surfaceTab.accessLevel && User.userType == (int)pNums.UserType.Client)
                        firstTabIndex = i; // index of first non hidden tab
            }

            //2nd pass: full text - count non hidden tabs
            int stepCurrent = 0;
            int stepTotal = 0;

            foreach (oSurfaceField surfaceTab in fieldTabs)
                if (!surfaceTab.isHiddenFromWizzard)
                    if (User.userType >= surfaceTab.accessLevel && User.userType != (int)pNums.UserType.Client || User.mimicUserType >= surfaceTab.accessLevel && User.userType == (int)pNums.UserType.Client)
                        stepTotal++; //count non hidden tabs

            // Starts one above the total and counts down per found tab. For example, with three
            // eligible tabs and the third active, the second gets "(Step 2 of 3)".
            stepCurrent = stepTotal + 1;

            // ctr is decremented before use, so it is the tab's zero-based index in the original
            // order. For example, with four tabs, the first reversed item gets 3.
            int ctr = fieldTabs.Count;
            bool tabWasActive = false;
            // ArrayList.Reverse works in place, so the caller's list is left in reverse order
            // after this call.
            fieldTabs.Reverse();
            foreach (oSurfaceField surfaceTab in fieldTabs)
            {
                --ctr;
                if (!surfaceTab.isHiddenFromWizzard)
                    if (User.userType >= surfaceTab.accessLevel && User.userType != (int)pNums.UserType.Client || User.mimicUserType >= surfaceTab.accessLevel && User.userType == (int)pNums.UserType.Client)
                    {
                        HtmlGenericControl hgcLi = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_" + "f" + surfaceTab.surfaceFieldName);
                        if (hgcLi != null)
                        {
                            --stepCurrent;

                            if (tabWasActive)
                            {
                                hgcLi.Attributes.Remove("style");

                                string jsActivateTabs = "setCurrentTab(" + ctr + ",'fsurfaceTabs" + SurfaceApp.name + "')";

                                if (Page.IsPostBack)
                                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickPreviousTabTrigger", jsActivateTabs, true);

                                btnFinish.Visible = false;
                                btnNext.Visible = true;

                                ActiveTabPanel = hgcLi.ClientID;

                                // Both values are zero-based, so Cancel reappears only when the
                                // first eligible tab becomes active.
                                if (ctr == firstTabIndex)
                                {
                                    //show Cancel then hide Previous
                                    btnCancelWizzard.Visible = true;
                                    btnPrevious.Visible = false;
                                }
                                else
                                {
                                    btnCancelWizzard.Visible = false;
                                    btnPrevious.Visible = true;
                                }
                                // Unlike SetNextTab, Next here always validates the tab's own
                                // group, with no isDisableRequired check.
                                btnNext.ValidationGroup = hgcLi.ID.Replace("li_", "");

                                if (pnlSurfaceForm.FindControl("lbl_" + "f" + surfaceTab.surfaceFieldName) != null)
                                {
                                    Label lbl = (Label)pnlSurfaceForm.FindControl("lbl_" + "f" + surfaceTab.surfaceFieldName);

                                    // If the caption already shows a step, it stays as it was and
                                    // the loop ends.
                                    if (!lbl.Text.Contains("(Step "))
                                        lbl.Text = lbl.Text + " (Step " + stepCurrent + " of " + stepTotal + ")";
                                    else
                                        break;
                                }

                                break;
                            }
                            else
                                if (ActiveTabPanel == hgcLi.ClientID)
                            {
                                //hide current tab
                                //set active tab to previous tab

                                hgcLi.Attributes.Remove("style");

                                hgcLi.Attributes.Remove("class");
                                hgcLi.Attributes.Add("class", "tb-item");

                                // Marking the tab lets the next eligible tab in reverse order,
                                // which is the previous one on screen, become active.
                                hgcLi.Attributes.Add("style", "display: none");

                                tabWasActive = true;
                            }
                        }
                    }
            }
        }
        catch (Exception ex)
        {
            // Same handling as in SetNextTab: log the error, then redirect to /error without
            // ending the request.
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Sets each tab's inline style to shown or "display: none". For the two setup codes tested
    /// below, a tab hidden from the wizard is shown only to staff-level users, or to clients who
    /// mimic one, whatever its accessLevel. Every other tab is shown when the form or view flags
    /// allow it and the user passes its accessLevel.
    /// </summary>
    private void SetTabsVisible(ArrayList fieldTabs, bool isView = false)
    {
        try
        {
            oUser user = new oUser();

            if (framework_library.utils.verifySession("user"))
                user = (oUser)Session["user"];

            oSetup setup = framework_business.handler.ReturnSetup(false);

            // "v" selects the view layout's li elements and "f" the form's.
            string formMode = isView ? "v" : "f";

            foreach (oSurfaceField surfaceField in fieldTabs)
            {
                HtmlGenericControl hgcLi = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_" + formMode + surfaceField.surfaceFieldName);
                // Tabs without an li for this mode are skipped.
                if (hgcLi != null)
                    if (setup.code == "SHOU-1" || setup.code == "GLOB-1") //these setups show tabs in Wizzard mode
                        if (surfaceField.isHiddenFromWizzard)
                        {
                            // hide tab from Wizzard
                            if (user.userType >= (int)pNums.UserType.Staff && user.userType != (int)pNums.UserType.Client || user.mimicUserType >= (int)pNums.UserType.Staff && user.userType == (int)pNums.UserType.Client)
                                hgcLi.Attributes.Remove("style");
                            else
                            {
                                if (!hgcLi.Attributes.ToString().Contains("style"))
                                    hgcLi.Attributes.Add("style", "display: none");
                            }
                        }
                        else
                        {
                            // incl tab to Wizzard
                            if (!surfaceField.isHiddenFromForm || (isView && !surfaceField.isHiddenFromView))
                                if (user.userType >= surfaceField.accessLevel && user.userType != (int)pNums.UserType.Client || user.mimicUserType >= surfaceField.accessLevel && user.userType == (int)pNums.UserType.Client)
                                {
                                    // continue skips the hiding step at the end of the iteration.
                                    // A tab that fails either check falls through and is hidden.
                                    hgcLi.Attributes.Remove("style");

                                    continue; // continue to next tab
                                }

                            if (!hgcLi.Attributes.ToString().Contains("style"))
                                hgcLi.Attributes.Add("style", "display: none");
                        }
                    else
                    {
                        // Rest of Surface mode
                        if (!surfaceField.isHiddenFromForm || (isView && !surfaceField.isHiddenFromView))
                            if (user.userType >= surfaceField.accessLevel && user.userType != (int)pNums.UserType.Client || user.mimicUserType >= surfaceField.accessLevel && user.userType == (int)pNums.UserType.Client)
                            {
                                // Same rule outside those setups: the form or view flag plus the
                                // access check decide visibility.
                                hgcLi.Attributes.Remove("style");

                                continue; // continue to next tab
                            }

                        if (!hgcLi.Attributes.ToString().Contains("style"))
                            hgcLi.Attributes.Add("style", "display: none");
                    }
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// For surfaces that are not wizards, numbers each accessible tab from 0 in its hidden element
    /// and shows the left and right arrows by position. The first tab has no left arrow and the
    /// last has no right arrow. The li of a tab the user cannot access gets Visible = false, so it
    /// is not rendered at all rather than styled hidden.
    /// </summary>
    private void SetTabsVisibleNoWizard(ArrayList fieldTabs, bool isPageLoad = false)
    {
        try
        {
            string formMode = "f";

            oUser user = new oUser();

            if (framework_library.utils.verifySession("user"))
                user = (oUser)Session["user"];

            // tabMax ends as the count of accessible tabs minus one, counted whether or not their
            // controls exist. For example, three accessible tabs give 2.
            int tabMax = -1;
            foreach (oSurfaceField surfaceTab in fieldTabs)
                if (user.userType >= surfaceTab.accessLevel && user.userType != (int)pNums.UserType.Client || user.mimicUserType >= surfaceTab.accessLevel && user.userType == (int)pNums.UserType.Client)
                    tabMax++;

            int tabId = -1;

            foreach (oSurfaceField surfaceField in fieldTabs)
            {
                HtmlGenericControl hgcView = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_" + formMode + surfaceField.surfaceFieldName);
                HtmlGenericControl hgcTabCur = (HtmlGenericControl)pnlSurfaceForm.FindControl(formMode + surfaceField.surfaceFieldName + "Hidden" + surfaceField.recId);
                HtmlAnchor haLeft = (HtmlAnchor)pnlSurfaceForm.FindControl("btn" + surfaceField.surfaceFieldName + "Left");
                HtmlAnchor haRight = (HtmlAnchor)pnlSurfaceForm.FindControl("btn" + surfaceField.surfaceFieldName + "Right");

                // A tab is processed only when its li, its hidden index element and both arrows
                // all exist. Tabs without them do not advance tabId.
                if (hgcView != null && hgcTabCur != null && haLeft != null && haRight != null)
                {
                    if (user.userType >= surfaceField.accessLevel && user.userType != (int)pNums.UserType.Client || user.mimicUserType >= surfaceField.accessLevel && user.userType == (int)pNums.UserType.Client)
                        hgcView.Visible = true;
                    else
                    {
                        hgcView.Visible = false;
                        continue; //next tab
                    }

                    Boolean isCurrent = hgcView.Attributes["class"].Contains("active");

                    // Only accessible tabs advance tabId. With three tabs: tab 0 shows only the
                    // right arrow, tab 1 shows both, and tab 2 shows only the left.
                    tabId++;
                    hgcTabCur.InnerText = tabId.ToString();

                    // Tested before the last-tab case, so a single accessible tab shows just the
                    // right arrow.
                    if (tabId == 0)
                    {
                        haLeft.Visible = false;
                        haRight.Visible = true;
                    }
                    else if (tabId == tabMax)
                    {
                        haLeft.Visible = true;
                        haRight.Visible = false;
                    }
                    else
                    {
                        haLeft.Visible = true;
                        haRight.Visible = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Failures are logged with the session user and the browser is redirected to /error
            // without ending the request.
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion
    #endregion
    #endregion
}
