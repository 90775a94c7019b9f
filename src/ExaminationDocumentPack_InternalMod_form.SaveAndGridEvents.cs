/*
 * Handles the save buttons of a surface form and the events of its grid repeater. btnSave_Click
 * hands the actual save to PerformSave and then picks a follow-up from the sender's ID: redirect
 * elsewhere, start a new item, move to the next tab, or reopen the modal. Redirects pass the
 * target surface and item to the next request through an oSurfaceControlParcel in Session, and a
 * one-shot "SaveSurfaceActionRedirect" session key can override where the user lands. The grid
 * handlers show or hide optional columns by user type and grid options, and save or cancel inline
 * row edits against the current SurfaceAppItem. A text box change recomputes dependent fields from
 * action codes held in the field setup.
 */
using framework_business;
using framework_library;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : framework_business.ISurfaceBase
{
    /// <summary>
    /// One handler serves several save buttons, told apart only by the sender's ID. The follow-up
    /// branches run only when PerformSave returns true. On the normal path the redirect key is
    /// cleared afterwards, and any exception is logged before the user is sent to /error.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            // Raised for the whole handler; whatever happens, the finally block sets it back to
            // false.
            ViewState["saveClicked"] = true;
            var btn = (Control)sender;
            if (btn == null)
                return;
            // "btnSaveDraft" sets the second argument and "btnSaveBack" the third, while the first
            // and fourth are always false. Any other button ID saves with both flags false.
            if (PerformSave(false, btn.ID == "btnSaveDraft",
                btn.ID == "btnSaveBack", false))
            {
                pnlResult.Visible = true;

                // Draft and back both leave the current item, so its ID is captured before the
                // state is cleared and can be handed to a redirect target.
                if (btn.ID == "btnSaveBack" || btn.ID == "btnSaveDraft")
                {
                    // for some reason when saving back, not all the session variables are kept. Reason it sets 'SurfaceAppItem' back to the main form item.
                    // so we will reset it here to keep the app working
                    int savedItemId = SurfaceAppItemId;
                    // Clearing the item, its ID and the grid edit type means the next load starts
                    // with no item selected.
                    SurfaceAppItem = null;
                    SurfaceAppItemId = 0;
                    SurfaceAppGridEditTypeId = 0;

                    // For a child surface, the user returns to the parent's form. The code looks
                    // up the parent item by ParentSurfaceItemId, then that item's surface, and
                    // redirects. Both loops break after the first match, so only one redirect is
                    // issued; if no parent item or surface is found, no redirect happens.
                    if (IsChildSurface)
                    {
                        foreach (oSurfaceItem thisParentItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId",
                            base.ParentSurfaceItemId.ToString(), "", "pal_"))
                        {
                            foreach (oSurface childApp in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId",
                                thisParentItem.surfaceId.ToString(), "", "pal_"))
                            {
                                var itemParcel = new oSurfaceControlParcel();
                                itemParcel.SurfaceApp = childApp;
                                itemParcel.SurfaceAppItem = thisParentItem;

                                // A sub-child steps up one level: its ChildParent values become
                                // the parcel's parent and the parcel is marked as a child.
                                // Otherwise the parent is top-level and every parent ID is zero.
                                if (IsSubChildSurface)
                                {
                                    itemParcel.ParentSurfaceId = ChildParentSurfaceId;
                                    itemParcel.ParentSurfaceItemId = ChildParentSurfaceItemId;
                                    itemParcel.ChildParentSurfaceId = 0;
                                    itemParcel.ChildParentSurfaceItemId = 0;
                                    itemParcel.IsChildSurface = true;
                                    itemParcel.IsSubChildSurface = false;
                                    itemParcel.IsClone = false;
                                }
                                else
                                {
                                    itemParcel.ParentSurfaceId = 0;
                                    itemParcel.ParentSurfaceItemId = 0;
                                    itemParcel.ChildParentSurfaceId = 0;
                                    itemParcel.ChildParentSurfaceItemId = 0;
                                    itemParcel.IsChildSurface = false;
                                    itemParcel.IsSubChildSurface = false;
                                    itemParcel.IsClone = false;
                                }

                                // The next request reads this parcel to learn which surface and
                                // item to show; childAppName carries the surface's name alongside
                                // it.
                                Session["SurfaceControlParcel"] = itemParcel;
                                Session["childAppName"] = childApp.name;

                                // The query string is replaced with mode=form so the parent item
                                // opens as a form. Passing false does not end the response, so the
                                // rest of the handler, including the finally block, still runs.
                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                                break;
                            }
                            break;
                        }
                    }
                    else
                    {
                        // When a caller has registered a redirect target, the ID of the item just
                        // saved is stored for that page and the user is sent there.
                        if (utils.verifySession("SaveSurfaceActionRedirect"))
                        {
                            Session["SaveSurfaceActionItemId"] = savedItemId;
                            Response.Redirect(Session["SaveSurfaceActionRedirect"].ToString(), false);
                        }
                        else
                        {
                            // reload page to redo grid
                            var itemParcel = new oSurfaceControlParcel();
                            // Uses the same parent and child context as the current page but a
                            // blank oSurfaceItem, so the reloaded page rebuilds the grid with no
                            // item open; the whole query string is dropped.
                            itemParcel.SurfaceApp = SurfaceApp;
                            itemParcel.SurfaceAppItem = new oSurfaceItem();
                            itemParcel.ParentSurfaceId = ParentSurfaceId;
                            itemParcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                            itemParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                            itemParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                            itemParcel.IsChildSurface = IsChildSurface;
                            itemParcel.IsSubChildSurface = IsSubChildSurface;
                            itemParcel.IsClone = IsClone;

                            Session["SurfaceControlParcel"] = itemParcel;

                            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                        }
                    }
                }
                else if (btn.ID == "btnSaveAndNew")
                {
                    // Builds the client call for the first tab. For a surface named "Exam" it
                    // gives setCurrentTab(0,'fsurfaceTabsExam'). It is registered only on
                    // postback.
                    var jsActivateFirstTab = "setCurrentTab(" + 0 + ",'fsurfaceTabs" + SurfaceApp.name + "')";
                    if (Page.IsPostBack)
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickResetTrigger", jsActivateFirstTab, true);

                    // Asks the client to post back the form panel so it redraws after the reset
                    // below.
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "forceRefresh", "forcePostBack('" + pnlSurfaceForm.ClientID + "');", true);

                    // With a registered redirect, the current item ID is passed on. Without one,
                    // the flag is cleared early, controls and Entity are reset, and NewItem starts
                    // a fresh item on the same page.
                    if (utils.verifySession("SaveSurfaceActionRedirect"))
                    {
                        Session["SaveSurfaceActionItemId"] = SurfaceAppItemId;
                        Response.Redirect(Session["SaveSurfaceActionRedirect"].ToString(), false);
                    }
                    else
                    {
                        ViewState["saveClicked"] = false;
                        ResetControls();
                        Entity = null;
                        NewItem();
                    }
                }
                else if (btn.ID == "btnSaveNext")
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "setNextTab", "ActivateNextTab();", true);
                else
                {
                    // Plain save and any other ID: follow a registered redirect if one exists;
                    // otherwise, on a modal surface, reopen the modal so the form stays visible
                    // after the postback.
                    if (utils.verifySession("SaveSurfaceActionRedirect"))
                    {
                        Session["SaveSurfaceActionItemId"] = SurfaceAppItemId;
                        Response.Redirect(Session["SaveSurfaceActionRedirect"].ToString(), false);
                    }
                    else if (SurfaceApp.isModal)
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal",
                            "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
                }

                // On a "sales" canvas, after any successful branch, a ReloadContacts command is
                // bubbled up the control tree for a containing control to handle.
                if (handler.GetRoutedData("canvas-title") == "sales")
                {
                    RaiseBubbleEvent(null, new CommandEventArgs("ReloadContacts", ""));
                }
            }

            // Runs whether or not the save succeeded, so a registered target applies only to this
            // save; the exception path skips this line.
            utils.disposeSession("SaveSurfaceActionRedirect");
        }
        catch (Exception exc)
        {
            // Logs with this method's name and the session user, then sends the user to the shared
            // error page.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            Response.Redirect("/error", false);
        }
        finally
        {
            // resave to avoid attempting to save twice - sometimes is running twice without us knowing
            ViewState["saveClicked"] = false;
        }
    }

    /// <summary>
    /// Runs for each repeater item. Header and footer rows get their optional cells shown or hidden
    /// under identical rules so the columns line up. Data rows get a tooltip and style on the
    /// user-link icon.
    /// </summary>
    protected void rptSurfaceGrid_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        try
        {
            // Fetched once per item and used by every visibility rule below.
            oUser currentUser = handler.ReturnUser();

            // Each header cell is looked up by ID and changed only if the template contains it.
            if (e.Item.ItemType == ListItemType.Header)
            {
                // resetting headers
                if (e.Item.FindControl("thUserLink") != null)
                    ((HtmlTableCell)e.Item.FindControl("thUserLink")).Visible = SurfaceApp.linkUser && currentUser.userType == (int)oUser.MivelinUserType.sheriff;

                // Picks the accessRow field definitions from MainFieldTable. Each one names a
                // column shown only to users whose level reaches that field's accessLevel.
                var accessRowSelectionHeader = new DataView(MainFieldTable, "surfaceFieldTypeId=" 
                    + ((int)oSurfaceField.FieldType.accessRow).ToString(), "", DataViewRowState.CurrentRows).ToTable();
                foreach (oSurfaceField oField in utils.ConvertDataTableToList(accessRowSelectionHeader, typeof(oSurfaceField)))
                {
                    // Because && binds tighter than ||, the cell is visible when (userType >=
                    // accessLevel and the user is not palAdmin) or (the user is palAdmin and
                    // mimicUserType >= accessLevel). Example with accessLevel 3: a non-admin of
                    // type 4 sees the column, while a palAdmin mimicking type 2 does not.
                    if (e.Item.FindControl("th" + oField.surfaceFieldName) != null)
                        ((HtmlTableCell)e.Item.FindControl("th" + oField.surfaceFieldName)).Visible = 
                            currentUser.userType >= oField.accessLevel && currentUser.userType != (int)oUser.MivelinUserType.palAdmin || currentUser.mimicUserType >= oField.accessLevel && currentUser.userType == (int)oUser.MivelinUserType.palAdmin;
                }

                // The status column depends only on the grid option, not on the user.
                if (e.Item.FindControl("thStatus") != null)
                    ((HtmlTableCell)e.Item.FindControl("thStatus")).Visible = MainGridOptions.showWizardStatus;

                // The edit, view, remove and clone cells each need their grid option enabled and
                // the same level rule, tested against that action's own access type.
                if (e.Item.FindControl("thEdit") != null)
                    ((HtmlTableCell)e.Item.FindControl("thEdit")).Visible = MainGridOptions.allowEdit && 
                        ((currentUser.userType >= MainGridOptions.editAccessType && currentUser.userType != (int)oUser.MivelinUserType.palAdmin) ||
                         (currentUser.mimicUserType >= MainGridOptions.editAccessType && currentUser.userType == (int)oUser.MivelinUserType.palAdmin));

                if (e.Item.FindControl("thView") != null)
                    ((HtmlTableCell)e.Item.FindControl("thView")).Visible = MainGridOptions.allowView && 
                        ((currentUser.userType >= MainGridOptions.viewAccessType && currentUser.userType != (int)oUser.MivelinUserType.palAdmin) ||
                         (currentUser.mimicUserType >= MainGridOptions.viewAccessType && currentUser.userType == (int)oUser.MivelinUserType.palAdmin));

                if (e.Item.FindControl("thRemove") != null)
                    ((HtmlTableCell)e.Item.FindControl("thRemove")).Visible = MainGridOptions.allowRemove && 
                        ((currentUser.userType >= MainGridOptions.removeAccessType && currentUser.userType != (int)oUser.MivelinUserType.palAdmin) ||
                         (currentUser.mimicUserType >= MainGridOptions.removeAccessType && currentUser.userType == (int)oUser.MivelinUserType.palAdmin));

                if (e.Item.FindControl("thClone") != null)
                    ((HtmlTableCell)e.Item.FindControl("thClone")).Visible = MainGridOptions.allowClone && 
                        ((currentUser.userType >= MainGridOptions.cloneAccessType && currentUser.userType != (int)oUser.MivelinUserType.palAdmin) ||
                         (currentUser.mimicUserType >= MainGridOptions.cloneAccessType && currentUser.userType == (int)oUser.MivelinUserType.palAdmin));
            }

            // Footer cells follow exactly the header rules, so a hidden header column is also
            // hidden in the footer.
            if (e.Item.ItemType == ListItemType.Footer)
            {
                // resetting footers
                if (e.Item.FindControl("tfUserLink") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfUserLink")).Visible = SurfaceApp.linkUser && currentUser.userType == (int)oUser.MivelinUserType.sheriff;

                // Same selection as in the header branch; the variable name is reused.
                var accessRowSelectionHeader = new DataView(MainFieldTable, "surfaceFieldTypeId=" 
                    + ((int)oSurfaceField.FieldType.accessRow).ToString(), "", DataViewRowState.CurrentRows).ToTable();
                foreach (oSurfaceField oField in utils.ConvertDataTableToList(accessRowSelectionHeader, typeof(oSurfaceField)))
                {
                    if (e.Item.FindControl("tf" + oField.surfaceFieldName) != null)
                        ((HtmlTableCell)e.Item.FindControl("tf" + oField.surfaceFieldName)).Visible = 
                            currentUser.userType >= oField.accessLevel && currentUser.userType != (int)oUser.MivelinUserType.palAdmin || currentUser.mimicUserType >= oField.accessLevel && currentUser.userType == (int)oUser.MivelinUserType.palAdmin;
                }

                if (e.Item.FindControl("tfStatus") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfStatus")).Visible = MainGridOptions.showWizardStatus;

                if (e.Item.FindControl("tfEdit") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfEdit")).Visible = MainGridOptions.allowEdit &&
                        ((currentUser.userType >= MainGridOptions.editAccessType && currentUser.userType != (int)oUser.MivelinUserType.palAdmin) ||
                         (currentUser.mimicUserType >= MainGridOptions.editAccessType && currentUser.userType == (int)oUser.MivelinUserType.palAdmin));

                if (e.Item.FindControl("tfView") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfView")).Visible = MainGridOptions.allowView && 
                        ((currentUser.userType >= MainGridOptions.viewAccessType && currentUser.userType != (int)oUser.MivelinUserType.palAdmin) ||
                         (currentUser.mimicUserType >= MainGridOptions.viewAccessType && currentUser.userType == (int)oUser.MivelinUserType.palAdmin));

                if (e.Item.FindControl("tfRemove") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfRemove")).Visible = MainGridOptions.allowRemove && 
                        ((currentUser.userType >= MainGridOptions.removeAccessType && currentUser.userType != (int)oUser.MivelinUserType.palAdmin) ||
                         (currentUser.mimicUserType >= MainGridOptions.removeAccessType && currentUser.userType == (int)oUser.MivelinUserType.palAdmin));

                if (e.Item.FindControl("tfClone") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfClone")).Visible = MainGridOptions.allowClone &&
                        ((currentUser.userType >= MainGridOptions.cloneAccessType && currentUser.userType != (int)oUser.MivelinUserType.palAdmin) ||
                         (currentUser.mimicUserType >= MainGridOptions.cloneAccessType && currentUser.userType == (int)oUser.MivelinUserType.palAdmin));
            }

            // Data rows only: items and alternating items.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                // Only applies when the surface links users and the row template contains the link
                // button.
                if (SurfaceApp.linkUser && e.Item.FindControl("lnkUserLink") != null)
                {
                    // if sheriff, a speciality user - and is configured for user links to other agents - then we should now show the link option
                    ((HtmlTableCell)e.Item.FindControl("tdUserLink")).Visible = currentUser.userType == (int)oUser.MivelinUserType.sheriff;

                    // The link button doubles as the icon whose tooltip and style are set below.
                    var userImage = (LinkButton)e.Item.FindControl("lnkUserLink");
                    // CommandArgument holds the row item's recId; a non-numeric value throws and
                    // is handled by the catch below.
                    var itemId = Convert.ToInt32(userImage.CommandArgument);

                    // this should always happen once only - as it wouldn't be here otherwise
                    foreach (oSurfaceItem oItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_"))
                    {
                        // Stays false unless a linked user record is found for the item's
                        // userLink.
                        var hasLinkedUser = false;
                        // Removes any earlier tooltip so the one set below is the only one.
                        userImage.Attributes.Remove("title");

                        foreach (ovUserShared oUserLink in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId",
                            oItem.userLink.ToString(), "", "pal_"))
                        {
                            hasLinkedUser = true;
                            userImage.Attributes.Add("title", oUserLink.email);
                        }

                        // No matching user record: the icon gets a "no link found" tooltip and the
                        // palette-remove style.
                        if (!hasLinkedUser)
                        {
                            userImage.Attributes.Add("title", "no link found");
                            userImage.CssClass = "fa fa-users palette-remove";
                        }
                    }
                }
            }
        }
        catch (Exception exc)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// ItemCreated also fires when the repeater is rebuilt from view state on postback, unlike
    /// ItemDataBound. Wiring the click handler here therefore keeps it attached on the request that
    /// raises the click.
    /// </summary>
    protected void rptSurfaceGrid_ItemCreated(Object sender, RepeaterItemEventArgs e)
    {
        // Used to register the button below as a postback control.
        ScriptManager scriptMgr = ScriptManager.GetCurrent(Page);
        // This code is necessary because all the ASPX pages on this site use a master page.
        // Possibly for other reasons too, doing this in ItemCreated ensures the triggers and button clicks are registered properly
        var getLinkButton = e.Item.FindControl("ApplicantInformation_ApplicantInformation_SBFCandidateReport") as
                            LinkButton;
        // Only rows whose template contains this specific link button are wired.
        // RegisterPostBackControl makes that button do a full postback, even inside an
        // UpdatePanel.
        if (getLinkButton != null)
        {
            // This line registers the click event with the data-producing button on the page
            getLinkButton.Click += new EventHandler(surfaceButton_Click);
            // This line registers the data-producing button as a post-back trigger for the wizard button
            scriptMgr.RegisterPostBackControl(getLinkButton);
        }
    }

    protected void rptSurfaceGrid_PreRender(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Saves an inline-edited row. In allRows mode the whole repeater is saved at once. Otherwise
    /// only the current SurfaceAppItem is saved and the row is switched back to read-only. In both
    /// cases the selected grid tab is kept afterwards.
    /// </summary>
    protected void lnkSaveRow_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // Assumes the button sits one container below its RepeaterItem; any other layout
                // makes the cast throw, which the catch handles.
                var item = (RepeaterItem)((LinkButton)(sender)).Parent.Parent;
                var oItem = new oSurfaceItem();
                var alFields = new ArrayList();

                if (SurfaceApp != null)
                {
                    // allRows mode saves every row of the parent repeater for this surface,
                    // passing false as the last argument.
                    if (SurfaceAppGridEditTypeId == (int)oSurfaceApp.GridEditType.allRows)
                        SaveSurfaceGrid((Repeater)(item.Parent), SurfaceApp.recId, false);
                    else if(SurfaceAppItem != null)
                    {
                        // SaveSurfaceRow fills the item and the field-data list, both passed by
                        // ref, from the row's controls.
                        oItem = SurfaceAppItem;

                        SaveSurfaceRow(ref oItem, ref alFields, item);

                        // update the values (filters, within the S_SurfaceItem push down to S_SurfaceItemValue in SQL triggers from the grid itself) 
                        // and the fields in S_SurfaceItemData
                        if (xData.UpdateTyped("recId", oItem.recId.ToString(), typeof(oSurfaceItem), oItem))
                        {
                            // Field data is written only after the item update succeeds. The query
                            // table is then refreshed for that surface and item.
                            xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), alFields);

                            xData.SaveSurfaceItemToQueryTable(oItem.surfaceId, oItem.recId);

                            // Stored so that later events on this page work with the item just
                            // saved.
                            SurfaceAppItem = oItem;
                            SurfaceAppItemId = oItem.recId;

                            // should revert back to non-edit
                            ToggleRowEdit(oItem.recId, oItem, false, item);
                        }
                    }

                    // takes extra clicks if we just reload the grid
                    if (item.Parent != null && item.Parent.GetType() == typeof(Repeater))
                        KeepSelectedGridTab((Repeater)item.Parent);
                }
            }
        }
        catch (Exception exc)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Discards an inline edit without saving. If a current item exists, its row returns to
    /// read-only; the selected grid tab is then kept.
    /// </summary>
    protected void lnkCancel_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // Like the save button, the cancel button sits one container below the RepeaterItem.
                // item.Parent is not null-checked here.
                var item = (RepeaterItem)((LinkButton)(sender)).Parent.Parent;
                // Replaced by SurfaceAppItem when one exists; otherwise it is unused.
                var oItem = new oSurfaceItem();

                if (SurfaceApp != null)
                {
                    if (SurfaceAppItem != null)
                    {
                        oItem = SurfaceAppItem;

                        // should revert back to non-edit
                        ToggleRowEdit(oItem.recId, oItem, false, item);
                    }
                }

                if (item.Parent.GetType() == typeof(Repeater))
                    KeepSelectedGridTab((Repeater)item.Parent);
            }
        }
        catch (Exception exc)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Recomputes fields that depend on the changed text box. The source field is found by matching
    /// its name to the text box ID. Fields whose actionSource holds that field's recId are then
    /// found, and each is filled according to its action code.
    /// </summary>
    protected void surfaceTextBox_TextChanged(object sender, EventArgs e)
    {
        var txt = (TextBox)sender;
        // checking setup options
        foreach (oSurfaceField oField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", txt.ID))
        {
            // called fields - refreshable
            foreach (oSurfaceField refField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "actionSource", oField.recId.ToString()))
            {
                // The dependent field's name is also the ID of the text box that receives the
                // computed value.
                var fieldName = refField.surfaceFieldName;
                var actionId = refField.action.ToString();
                // Reset for each dependent field, so an unknown action code or an unparsable input
                // clears the target text box.
                var actionValue = string.Empty;

                // type of refresh
                foreach (oSurfaceAction oAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", actionId))
                {
                    var actionCode = oAction.action;
                    // Only "VAT", "Age" and "Gender" produce a value; any other code leaves it
                    // empty.
                    switch (actionCode)
                    {
                        case "VAT":
                            // If the setup is not VAT-registered, continue moves on to the next
                            // action record and leaves actionValue unchanged.
                            var oSetups = handler.ReturnSetup(false);

                            if (!oSetups.vatRegistered)
                                continue;

                            // Empty or non-numeric text leaves actionValue as it was.
                            decimal textValue;
                            // N2 formats with two decimals and group separators; in an English
                            // culture, 1234.5 would show as "1,234.50".
                            if (decimal.TryParse(txt.Text, out textValue))
                                actionValue = utils.CalculateVAT(oSetups.vatRate, textValue).ToString("N2");
                            break;
                        case "Age":
                            // For date fields, the text is parsed and passed as a DateTime in the
                            // first argument. For other field types, the raw text goes in the
                            // second argument instead.
                            if (oField.surfaceFieldTypeId == (int)oSurfaceField.FieldType.date)
                            {
                                DateTime dob;
                                if (DateTime.TryParse(txt.Text, out dob))
                                    actionValue = utils.CalculateAge(dob, null).ToString();
                            }
                            else
                            {
                                actionValue = utils.CalculateAge(null, txt.Text).ToString();
                            }
                            break;
                        case "Gender":
                            // Passes the raw text box content to the gender formatter unchanged.
                            actionValue = utils.formatGenderFromID(txt.Text).ToString();
                            break;
                        default:
                            break;
                    }
                }

                ((TextBox)FindControl(fieldName)).Text = actionValue;
            }
        }
    }
}
