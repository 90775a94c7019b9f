/*
 * Handles the postbacks of a surface form and its repeater grid. The save handler calls
 * PerformSave and then uses the clicked button's ID to decide whether to redirect, reset for a new
 * item, move to the next tab or stay. Redirects carry the surface and item state in the
 * "SurfaceControlParcel" session entry, and a custom target can be supplied through
 * "SaveSurfaceActionRedirect". The grid handlers show or hide header, footer and row cells by the
 * user's access level. They also wire the report link as a full postback and save or cancel inline
 * row edits through the SurfaceAppItem and SurfaceAppItemId caches. Text changes run configured
 * field actions (VAT, Age, Gender) that fill another text box.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Web.Configuration;
using System.Security.Cryptography;
using System.Reflection;
using framework_business;
using framework_library;
using Telerik.Web.UI;
using static framework_business.pNums;

public partial class controls_surface_custom_SubjectManagement_form : ISurfaceBase
{

    #region Events

    /// <summary>
    /// Shared click handler for every save button; the sender's ID picks the behaviour.
    /// btnSaveDraft and btnSaveBack both redirect after saving, btnSaveAndNew resets the form, and
    /// btnSaveNext moves to the next tab. Any other ID either follows a custom redirect or stays on
    /// the page. ViewState["saveClicked"] is true only while this handler runs, because the finally
    /// block sets it back to false.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            // Mark controls save as initiating control
            ViewState["saveClicked"] = true;

            // The ID of this control is compared against fixed button IDs throughout, so a new
            // save button needs an ID matching one of the branches below or it falls into the
            // final "stay on page" branch.
            var control = (Control) sender;

            if (control != null)
            {

                // Save page
                var result = PerformSave(false, (control.ID == "btnSaveDraft"), (control.ID == "btnSaveBack"));

                // A failed save skips every navigation branch and the dashboard reload, but the
                // custom redirect session key is still cleared further down.
                if (result)
                {

                    // Display save complete panel
                    pnlResult.Visible = true;

                    if (control.ID == "btnSaveBack" || control.ID == "btnSaveDraft")
                    {

                        // 1. Redirect to default surface

                        // Clear item variables first
                        var savedItemId = SurfaceAppItemId;
                        // The cached item, its id and the grid edit type are reset so the page no
                        // longer points at the saved item. savedItemId keeps the id for the custom
                        // redirect branch.
                        SurfaceAppItem = null;
                        SurfaceAppItemId = 0;
                        SurfaceAppGridEditTypeId = 0;

                        // Sub child surface => return to parent surface - wrt Clone(Update App)/App(re-cycle) Action!!
                        if (IsChildSurface)
                        {
                            // Looks up the parent item by ParentSurfaceItemId, then that item's
                            // surface by its surfaceId. Both loops break after their first pass,
                            // so only the first match of each lookup is used, and nothing is
                            // redirected if either lookup returns nothing.
                            foreach (oSurfaceItem oItem in
                                xData.GetTypedByCriteriaSpecific("recId", typeof (oSurfaceItem), "recId",
                                    ParentSurfaceItemId.ToString(), "", "pal_"))
                            {
                                foreach (oSurface oParentSurface in
                                    xData.GetTypedByCriteriaSpecific("recId", typeof (oSurface), "recId",
                                        oItem.surfaceId.ToString(), "", "pal_"))
                                {
                                    // Return to original parent => need to restore original parent surface / item id's
                                    var oSurfaceParcel = new oSurfaceControlParcel();
                                    oSurfaceParcel.SurfaceApp = oParentSurface;
                                    oSurfaceParcel.SurfaceAppItem = oItem;
                                    // A sub-child moves up one level: the grandparent ids held in
                                    // ChildParentSurfaceId/ChildParentSurfaceItemId become the
                                    // parent ids, and the parcel is marked as an ordinary child.
                                    // Otherwise every parent and child value is cleared and the
                                    // parent is treated as a top-level surface.
                                    if (IsSubChildSurface)
                                    {
                                        // Must be 2nd save to sub-child default surface, restore grand parent values!
                                        oSurfaceParcel.ParentSurfaceId = ChildParentSurfaceId;
                                        oSurfaceParcel.ParentSurfaceItemId = ChildParentSurfaceItemId;
                                        oSurfaceParcel.ChildParentSurfaceId = 0;
                                        oSurfaceParcel.ChildParentSurfaceItemId = 0;
                                        oSurfaceParcel.IsChildSurface = true;
                                        oSurfaceParcel.IsSubChildSurface = false;
                                        oSurfaceParcel.IsClone = false;
                                    }
                                    else
                                    {
                                        oSurfaceParcel.ParentSurfaceId = 0;
                                        oSurfaceParcel.ParentSurfaceItemId = 0;
                                        oSurfaceParcel.ChildParentSurfaceId = 0;
                                        oSurfaceParcel.ChildParentSurfaceItemId = 0;
                                        oSurfaceParcel.IsChildSurface = false;
                                        oSurfaceParcel.IsSubChildSurface = false;
                                        oSurfaceParcel.IsClone = false;
                                    }

                                    // The parcel and the parent's name are put in session because
                                    // the redirect that follows starts a new request, and page
                                    // state does not survive it.
                                    Session["SurfaceControlParcel"] = oSurfaceParcel;

                                    // Session var for parent surface back name
                                    Session["childAppName"] = oParentSurface.name;

                                    // The query string is cut off and "mode=form" is appended, so
                                    // "/page?x=1" becomes "/page?mode=form". Passing false does
                                    // not end the response, so execution continues through the
                                    // breaks, the dashboard check, the session cleanup and the
                                    // finally block.
                                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                                    // Leaves the surface loop after the first parent surface has
                                    // been handled.
                                    break;
                                }
                                // Leaves the item loop after the first parent item, even when it
                                // had no matching surface.
                                break;
                            }
                        }
                        else
                        {
                            // Check for custom site navigation to custom data/re-cycle bin ...
                            if (utils.verifySession("SaveSurfaceActionRedirect"))
                            {

                                // The id is taken from before the caches were cleared above, so
                                // the session receives the saved item's id.
                                Session["SaveSurfaceActionItemId"] = savedItemId;
                                // Redirects to the stored custom target. Its session key is
                                // removed later in this handler, so the target applies to this
                                // save only.
                                Response.Redirect(Session["SaveSurfaceActionRedirect"].ToString(), false);

                            }
                            else
                            {

                                // Without a custom target, the parcel pairs the current surface
                                // with a new empty item and keeps the current parent, child and
                                // clone state unchanged for the next request.
                                var oSurfaceParcel = new oSurfaceControlParcel();
                                oSurfaceParcel.SurfaceApp = SurfaceApp;
                                oSurfaceParcel.SurfaceAppItem = new oSurfaceItem();
                                oSurfaceParcel.ParentSurfaceId = ParentSurfaceId;
                                oSurfaceParcel.ParentSurfaceItemId = ParentSurfaceItemId;
                                oSurfaceParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                                oSurfaceParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                                oSurfaceParcel.IsChildSurface = IsChildSurface;
                                oSurfaceParcel.IsSubChildSurface = IsSubChildSurface;
                                oSurfaceParcel.IsClone = IsClone;

                                Session["SurfaceControlParcel"] = oSurfaceParcel;

                                // Unlike the child branch, no "mode=form" is appended; only the
                                // query string is dropped.
                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                            }
                        }
                    }
                    else if (control.ID == "btnSaveAndNew")
                    {

                        // 2. Refresh page (create new) if not custom redirect ...
                        var script = "setCurrentTab(" + 0 + ",'fsurfaceTabs" + SurfaceApp.name + "')";
                        // The tab reset script is registered only on postbacks. Its key differs
                        // from "forceRefresh", so both scripts are emitted.
                        if (Page.IsPostBack)
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickResetTrigger", script, true);

                        // Asks the client to post back the form panel, using its rendered
                        // ClientID.
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "forceRefresh",
                            "forcePostBack('" + pnlSurfaceForm.ClientID + "');", true);

                        // Check for custom site navigation to custom data/re-cycle bin ...
                        if (utils.verifySession("SaveSurfaceActionRedirect"))
                        {

                            // The item caches were not cleared in this branch, so SurfaceAppItemId
                            // still holds the just-saved item's id.
                            Session["SaveSurfaceActionItemId"] = SurfaceAppItemId;
                            Response.Redirect(Session["SaveSurfaceActionRedirect"].ToString(), false);

                        }
                        else
                        {

                            // Not custom ...
                            ViewState["saveClicked"] = false;
                            // The form is prepared for a new entry on the same page: the controls
                            // are reset, the cached Entity is dropped, and NewItem is called.
                            // saveClicked is already false before these calls run.
                            ResetControls();
                            Entity = null;
                            NewItem();
                        }

                    }
                    else if (control.ID == "btnSaveNext")
                    {

                        // 5. Next tab tabs / close
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "setNextTab",
                            "ActivateNextTab();", true);
                    }
                    else
                    {

                        // Check for custom site navigation to custom data/re-cycle bin ...
                        if (utils.verifySession("SaveSurfaceActionRedirect"))
                        {

                            // Same custom redirect as above, with the current SurfaceAppItemId
                            // passed along.
                            Session["SaveSurfaceActionItemId"] = SurfaceAppItemId;
                            Response.Redirect(Session["SaveSurfaceActionRedirect"].ToString(), false);

                        }
                        else
                        {
                            // For modal surfaces, a script calls .modal() on the element whose id
                            // is "modSurfaceForm" followed by the surface name. Non-modal surfaces
                            // get no script and stay on the page as rendered.
                            if (SurfaceApp.isModal)
                            {
                                // 3. Close modal
                                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal",
                                    "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
                            }
                            // 4. Stay on page
                        }

                    }

                    // Check for Dashboard => Reload contacts
                    if (handler.GetRoutedData("canvas-title") == "sales")
                    {
                        // After any successful save, whichever button was clicked, a "sales"
                        // canvas receives a bubbled "ReloadContacts" command so a containing
                        // control can refresh. This also happens when a non-ending redirect has
                        // already been issued.
                        var args = new CommandEventArgs("ReloadContacts", "");
                        RaiseBubbleEvent(null, args);
                    }
                }

                // Clear saving session
                utils.disposeSession("SaveSurfaceActionRedirect");
            }
        }
        catch (Exception ex)
        {
            // Any exception, including one thrown inside PerformSave, is passed to the handler
            // with the method name and session user, and the user is sent to "/error".
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        finally
        {
            // Runs on success, failure and after redirects alike, so the save flag never stays set
            // into the next request.
            ViewState["saveClicked"] = false;
        }
    }

    /// <summary>
    /// Sets cell visibility in the grid header and footer, and the user link tooltip on data rows.
    /// Most checks follow one rule: a normal user compares userType with the required level, while
    /// a Mimic user compares mimicUserType instead. For example, with a required level of 2, a
    /// non-mimic userType 3 is shown, and a Mimic user whose mimicUserType is 1 is hidden.
    /// </summary>
    protected void rptSurfaceGrid_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        try
        {
            // The current user is read once and reused for every cell on this item.
            var oUser = handler.ReturnUser();

            // Header cells are named "th" plus a suffix; the footer block below mirrors them with
            // "tf", and the two blocks must be kept in step when columns change.
            if (e.Item.ItemType == ListItemType.Header)
            {

                // Display hyperlink header only for admin ...
                if (e.Item.FindControl("thUserLink") != null)
                    ((HtmlTableCell) e.Item.FindControl("thUserLink")).Visible = SurfaceApp.linkUser &&
                                                                                 oUser.userType == (int) UserType.Admin;

                // Header fields
                foreach (var oField in from oSurfaceField dataRow in MainFieldTable.Select("surfaceFieldTypeId=" + (int)oSurfaceField.FieldType.accessRow).AsEnumerable()
                                       select dataRow)
                {
                    // Only rows of MainFieldTable whose surfaceFieldTypeId equals the accessRow
                    // type are checked. The cell ID is "th" plus the field name, and a field
                    // without such a cell is skipped by the null check.
                    if (e.Item.FindControl("th" + oField.surfaceFieldName) != null)
                        ((HtmlTableCell) e.Item.FindControl("th" + oField.surfaceFieldName)).Visible =
                            (oUser.userType >= oField.accessLevel && oUser.userType != (int) UserType.Mimic) ||
                            ((oUser.mimicUserType >= oField.accessLevel) && oUser.userType == (int) UserType.Mimic);

                }

                // Header wizard status already data bound in markup?
                if (e.Item.FindControl("thStatus") != null)
                    ((HtmlTableCell) e.Item.FindControl("thStatus")).Visible = MainGridOptions.showWizardStatus;

                // Header options ...
                if (e.Item.FindControl("thEdit") != null)
                    ((HtmlTableCell) e.Item.FindControl("thEdit")).Visible = MainGridOptions.allowEdit &&
                                                                             ((oUser.userType >= MainGridOptions.editAccessType && oUser.userType != (int) UserType.Mimic) ||
                                                                              ((oUser.mimicUserType >= MainGridOptions.editAccessType) && oUser.userType == (int) UserType.Mimic));

                // The View column needs both allowView and the view access level under the same
                // mimic rule.
                if (e.Item.FindControl("thView") != null)
                    ((HtmlTableCell)e.Item.FindControl("thView")).Visible = MainGridOptions.allowView &&
                                                                             ((oUser.userType >= MainGridOptions.viewAccessType && oUser.userType != (int) UserType.Mimic) ||
                                                                              ((oUser.mimicUserType >= MainGridOptions.viewAccessType) && oUser.userType == (int) UserType.Mimic));

                // The Remove column combines allowRemove with removeAccessType.
                if (e.Item.FindControl("thRemove") != null)
                    ((HtmlTableCell)e.Item.FindControl("thRemove")).Visible = MainGridOptions.allowRemove &&
                                                                              ((oUser.userType >= MainGridOptions.removeAccessType && oUser.userType != (int) UserType.Mimic) ||
                                                                               ((oUser.mimicUserType >= MainGridOptions.removeAccessType) && oUser.userType == (int) UserType.Mimic));

                // The Clone column combines allowClone with cloneAccessType.
                if (e.Item.FindControl("thClone") != null)
                    ((HtmlTableCell)e.Item.FindControl("thClone")).Visible = MainGridOptions.allowClone &&
                                                                              ((oUser.userType >= MainGridOptions.cloneAccessType && oUser.userType != (int) UserType.Mimic) ||
                                                                               ((oUser.mimicUserType >= MainGridOptions.cloneAccessType) && oUser.userType == (int) UserType.Mimic));
            }

            // Footer cells repeat the header logic with the "tf" prefix, so the columns line up.
            if (e.Item.ItemType == ListItemType.Footer)
            {

                // Display hyperlink footer only for admin ...
                if (e.Item.FindControl("tfUserLink") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfUserLink")).Visible = SurfaceApp.linkUser &&
                                                                                 oUser.userType == (int) UserType.Admin;

                // Footer fields
                foreach (var oField in from oSurfaceField dataRow in MainFieldTable.Select("surfaceFieldTypeId=" + (int)oSurfaceField.FieldType.accessRow).AsEnumerable()
                                       select dataRow)
                {
                    // The same field access rule as the header, applied to the footer cell "tf"
                    // plus the field name.
                    if (e.Item.FindControl("tf" + oField.surfaceFieldName) != null)
                        ((HtmlTableCell) e.Item.FindControl("tf" + oField.surfaceFieldName)).Visible =
                            (oUser.userType >= oField.accessLevel && oUser.userType != (int) UserType.Mimic) ||
                            ((oUser.mimicUserType >= oField.accessLevel) && oUser.userType == (int) UserType.Mimic);
                }

                // Footer wizard status already data bound in markup?
                if (e.Item.FindControl("tfStatus") != null)
                    ((HtmlTableCell) e.Item.FindControl("tfStatus")).Visible = MainGridOptions.showWizardStatus;

                // Footer options ...
                if (e.Item.FindControl("tfEdit") != null)
                    ((HtmlTableCell) e.Item.FindControl("tfEdit")).Visible = MainGridOptions.allowEdit &&
                                                                             ((oUser.userType >= MainGridOptions.editAccessType && oUser.userType != (int) UserType.Mimic) ||
                                                                              ((oUser.mimicUserType >= MainGridOptions.editAccessType) && oUser.userType == (int) UserType.Mimic));

                // Same View rule as the header.
                if (e.Item.FindControl("tfView") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfView")).Visible = MainGridOptions.allowView &&
                                                                             ((oUser.userType >= MainGridOptions.viewAccessType && oUser.userType != (int) UserType.Mimic) ||
                                                                              ((oUser.mimicUserType >= MainGridOptions.viewAccessType) && oUser.userType == (int) UserType.Mimic));

                // Same Remove rule as the header.
                if (e.Item.FindControl("tfRemove") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfRemove")).Visible = MainGridOptions.allowRemove &&
                                                                              ((oUser.userType >= MainGridOptions.removeAccessType && oUser.userType != (int) UserType.Mimic) ||
                                                                               ((oUser.mimicUserType >= MainGridOptions.removeAccessType) && oUser.userType == (int) UserType.Mimic));

                // Same Clone rule as the header.
                if (e.Item.FindControl("tfClone") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfClone")).Visible = MainGridOptions.allowClone &&
                                                                              ((oUser.userType >= MainGridOptions.cloneAccessType && oUser.userType != (int) UserType.Mimic) ||
                                                                               ((oUser.mimicUserType >= MainGridOptions.cloneAccessType) && oUser.userType == (int) UserType.Mimic));
            }

            // Data rows only handle the user link, and only when the surface has linkUser set.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {

                // Display hyperlink only for admin ...
                if (SurfaceApp.linkUser)
                {
                    // Rows without the link control are skipped. When the link exists, its cell
                    // "tdUserLink" is expected to exist too, and that cell is shown only to
                    // admins.
                    var oHyperLink = (LinkButton) e.Item.FindControl("lnkUserLink");
                    if (oHyperLink != null)
                    {
                        ((HtmlTableCell) e.Item.FindControl("tdUserLink")).Visible = oUser.userType == (int) UserType.Admin;
                        
                        // The link's CommandArgument holds the row's record id. Text that is not a
                        // number throws, which the catch below turns into an error redirect.
                        var recId = Convert.ToInt32(oHyperLink.CommandArgument.ToString());
                        foreach (oSurfaceItem oItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem),"recId",recId.ToString()))
                        {
                            // Distinguish links that have no connection from the administrator user!
                            var found = false;
                            // Any earlier title is removed before the tooltip is set again for
                            // this item.
                            oHyperLink.Attributes.Remove("title");
                            // The item's userLink id is looked up among shared users, and the
                            // email of each match becomes the tooltip.
                            foreach (ovUserShared oUserLink in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared),"recId",oItem.userLink.ToString()))
                            {
                                found = true;
                                oHyperLink.Attributes.Add("title", oUserLink.email);
                            }
                            // When no shared user matches, the link gets a "no link found" tooltip
                            // and a different CSS class, so unlinked rows look different from
                            // linked ones.
                            if (!found)
                            {
                                oHyperLink.Attributes.Add("title", "no link found");
                                oHyperLink.CssClass = "fa fa-users palette-remove";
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
    /// ItemCreated also runs when items are rebuilt on postback, so the click handler attached here
    /// is in place when the event is raised. Registering the link as a postback control makes it do
    /// a full postback instead of a partial one, which a report download needs.
    /// </summary>
    protected void rptSurfaceGrid_ItemCreated(object sender, RepeaterItemEventArgs e)
    {
        // For download reports and data controls (register PostBack event handler for postback controls)
        var scriptManager = ScriptManager.GetCurrent(Page);

        // Only a control with this exact ID is wired; rows without it are left unchanged.
        var lnkReport = e.Item.FindControl("ApplicantInformation_ApplicantInformation_SBFCandidateReport") as LinkButton;

        if (lnkReport != null)
        {
            lnkReport.Click += new EventHandler(surfaceButton_Click);
            scriptManager.RegisterPostBackControl(lnkReport);
        }

    }
    /// <summary>
    /// Empty pre-render handler.
    /// </summary>
    protected void rptSurfaceGrid_PreRender(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Saves an inline-edited grid row. The row is taken as the link's grandparent, which assumes
    /// the link sits two levels below its RepeaterItem. The exact type check means subclasses of
    /// LinkButton do nothing here.
    /// </summary>
    protected void lnkSaveRow_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {

                // Row
                var oRow = (RepeaterItem)((LinkButton)sender).Parent.Parent;

                // Save item cache for saving against
                var oSurfaceItem = new oSurfaceItem();
                // Collects field value records filled by SaveSurfaceRow and saved as one
                // collection after the item update.
                var oValCollection = new ArrayList();

                // Surface app cache
                if (SurfaceApp != null)
                {

                    // Wizard-type grids save the whole repeater for the surface in one call
                    // instead of saving the single row.
                    if (SurfaceAppGridEditTypeId == (int)GridEditType.Wizard)
                    {

                        // Override for wizard grid type editing
                        SaveSurfaceGrid((Repeater) oRow.Parent, SurfaceApp.recId);

                    }
                    else
                    {

                        // Form edit only!

                        if (SurfaceApp != null)
                        {
                            // With no cached item there is nothing to save against, and the row
                            // stays in edit mode.
                            if (SurfaceAppItem != null)
                            {

                                // Save item
                                oSurfaceItem = SurfaceAppItem;
                                SaveSurfaceRow(ref oSurfaceItem, ref oValCollection, oRow);
                                // Field values, the query table and the caches are updated only
                                // when the item update succeeds. Otherwise the row stays open and
                                // none of them change.
                                if (xData.UpdateTyped("recId", oSurfaceItem.recId.ToString(), typeof(oSurfaceItem), oSurfaceItem))
                                {

                                    // Save values
                                    xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), oValCollection);

                                    // Do query table save
                                    xData.SaveSurfaceItemToQueryTable(oSurfaceItem.surfaceId, oSurfaceItem.recId, false, false);

                                    // Save caches
                                    SurfaceAppItem = oSurfaceItem;
                                    // The caches are refreshed with the saved item before the row
                                    // edit is closed, and the row is then closed using that item.
                                    SurfaceAppItemId = oSurfaceItem.recId;

                                    // Close row
                                    ToggleRowEdit(oSurfaceItem.recId, oSurfaceItem, false, oRow);

                                }
                            }
                        }

                    }

                    // Check for wizard grids
                    if (oRow.Parent != null && oRow.Parent.GetType() == typeof(Repeater))
                        KeepSelectedGridTab((Repeater)oRow.Parent);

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
    /// Leaves inline edit mode without saving by toggling the cached item's row closed. With no
    /// cached item, the row is left as it is.
    /// </summary>
    protected void lnkCancel_Click(object sender, EventArgs e)
    {
        try
        {
            // Same exact LinkButton check and grandparent row lookup as the row save handler.
            if (sender.GetType() == typeof(LinkButton))
            {

                // Row
                var oRepeaterItem = (RepeaterItem)((LinkButton)sender).Parent.Parent;

                // Save item cache for saving against
                var oSurfaceItem = new oSurfaceItem();

                // Surface cache
                if (SurfaceApp != null)
                {

                    if (SurfaceApp != null)
                    {
                        if (SurfaceAppItem != null)
                        {
                            // Only the cached item is used; the row's own data is not reread.
                            oSurfaceItem = SurfaceAppItem;
                            ToggleRowEdit(oSurfaceItem.recId, oSurfaceItem, false, oRepeaterItem);
                        }
                    }
                }

                // Check for wizard grids
                if (oRepeaterItem.Parent.GetType() == typeof(Repeater))
                    KeepSelectedGridTab((Repeater)oRepeaterItem.Parent);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Runs the actions linked to a text box. Field definitions are found by the box's ID, then
    /// fields whose actionSource is that field's recId, and each of those fields' action id selects
    /// an oSurfaceAction. The computed value is written into the text box named after the target
    /// field. This handler has no try/catch, so failures propagate to the page.
    /// </summary>
    protected void surfaceTextBox_TextChanged(object sender, EventArgs e)
    {
        // Run text control action's over data
        var oControl = (TextBox) sender;
        // Several definitions sharing this name each run their actions, and the last write to a
        // target box wins.
        foreach (oSurfaceField oField in xData.GetTypedByCriteriaSpecific("recId", typeof (oSurfaceField), "surfaceFieldName",
            oControl.ID))
            foreach (oSurfaceField oAction in xData.GetTypedByCriteriaSpecific("recId", typeof (oSurfaceField),
                "actionSource", oField.recId.ToString()))
            {
                // The target control is the action field's own name; the action id selects the
                // oSurfaceAction record.
                var controlName = oAction.surfaceFieldName;
                var action = oAction.action;
                var actionRecId = action.ToString();
                // An unknown action name, or input that fails to parse, leaves this empty, so the
                // target box is cleared.
                var actionValue = string.Empty;
                foreach (var dataItem in xData.GetTypedByCriteriaSpecific("recId", typeof (oSurfaceAction), "recId",
                    actionRecId))
                {
                    var oDataItem = (oSurfaceAction) dataItem;
                    switch (oDataItem.action)
                    {
                        // VAT is calculated only when the setup is VAT registered; otherwise the
                        // target is cleared.
                        case "VAT":
                            var oSetup = handler.ReturnSetup();
                            if (oSetup.vatRegistered)
                            {
                                // Text that does not parse as a decimal leaves the value empty. The
                                // result is formatted with two decimals, so for example 100 gives
                                // a value like "15.00" depending on the rate.
                                decimal value;
                                if (decimal.TryParse(oControl.Text, out value))
                                    actionValue =
                                        utils.CalculateVAT(oSetup.vatRate, value, false)
                                            .ToString("N2");
                            }
                            break;
                        case "Age":
                            // A DateTime field is parsed as a date of birth. Any other field type
                            // passes the raw text to CalculateAge as an rsa id.
                            if (oField.surfaceFieldTypeId == (int)FieldType.DateTime)
                            {
                                // Obtain by DOB
                                DateTime dob;
                                // A date that fails to parse leaves the value empty instead of
                                // throwing.
                                if (DateTime.TryParse(oControl.Text, out dob))
                                    actionValue =
                                        utils.CalculateAge(dob)
                                            .ToString();
                            }
                            else
                            {
                                // Obtain by rsa id
                                actionValue =
                                    utils.CalculateAge(null, oControl.Text)
                                        .ToString();
                            }
                            break;
                        case "Gender":
                            // The gender is derived from the raw text by formatGenderFromID, with
                            // no parsing done first.
                            actionValue =
                                utils.formatGenderFromID(oControl.Text)
                                    .ToString();
                            break;
                    }
                }
                // Apply result to action
                var oSetControl = (TextBox) FindControl(controlName);
                // FindControl searches from this control. If no TextBox with this ID is found
                // there, setting the text throws.
                oSetControl.Text = actionValue;
            }
    }

    #endregion
}
