/*
 * Handles the grid's postback events. These cover bulk update of checked rows, per-row edit, view,
 * remove, clone and user-link actions, saving an inline-edited row, and row binding that shows or
 * hides columns by user access. Most handlers read the item id from the clicked LinkButton's
 * CommandArgument and load the oSurfaceItem through xData. They then either change the item in
 * place and rebind the grid with the current page number and page size, or put an
 * oSurfaceControlParcel in session and redirect with a mode query string. State shared across
 * handlers lives in SurfaceApp, SurfaceAppItem, MainGridOptions, MainFieldTable and several
 * session keys, and most handlers send failures to exception.HandleException and then to /error.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Script.Serialization;
using System.Net.Mail;
using framework_business;
using framework_library;
public partial class controls_surface_custom_ExaminationDocumentPack_grid : ISurfaceBase
{
    #region "Events"
    /// <summary>
    /// Applies the values entered in the bulk-update panel to every checked grid row, then reports
    /// one of three results in a modal: nothing selected, all updated, or failed. The loop stops at
    /// the first failure, and the reported result comes from the last update attempted.
    /// </summary>
    protected void btnSaveBulkUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            // The bulk-update panel only has child controls when bulk-update input fields were
            // rendered into it; with none there is nothing to apply, and the else branch reports
            // that.
            if (this.pnlBulkUpdate.Controls.Count > 0)
            {
                bool blnUpdateSuccess = false;
                bool blnItemSelectedFound = false;
                // Stays null until the first checked row resolves to an item; the field list is
                // then loaded once from that item's surfaceId and reused for every later row.
                ArrayList bulkUpdateFields = null;
                // Rows are found by walking the grid panel for Repeater controls, so rows of every
                // repeater placed directly in pnlSurfaceGrid are included.
                foreach (Control item in this.pnlSurfaceGrid.Controls)
                {
                    if (item.GetType() == typeof(Repeater))
                    {
                        foreach (RepeaterItem ri in ((Repeater)(item)).Items)
                        {
                            // Rows without a bulk-update checkbox, such as header or footer items,
                            // give null here and are skipped by the check below.
                            CheckBox chkBulkUpdate = (CheckBox)ri.FindControl("chkBulkUpdate");
                            if (chkBulkUpdate != null && chkBulkUpdate.Checked)
                            {
                                blnItemSelectedFound = true;
                                LinkButton lnkEdit = (LinkButton)ri.FindControl("lnkEdit");
                                if (lnkEdit != null)
                                {
                                    // A non-numeric CommandArgument makes int.Parse throw, which
                                    // ends the whole bulk update in the catch block and redirects
                                    // to the error page.
                                    int itemId = int.Parse(lnkEdit.CommandArgument);
                                    if (itemId > 0)
                                    {
                                        // Only the first matching item is used because of the
                                        // break after the update; an id that matches no item
                                        // leaves the success flag unchanged.
                                        foreach (oSurfaceItem i in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_"))
                                        {
                                            if (bulkUpdateFields == null)
                                            {
                                                // Only active fields with bulk update enabled are
                                                // loaded, ordered by sequence, so PerformBulkUpdate
                                                // applies them in form order.
                                                bulkUpdateFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,enableBulkUpdate", i.surfaceId.ToString() + ",1,1", "sequence", "pal_");
                                            }
                                            // The flag is overwritten by each update, so it
                                            // reflects the most recent row rather than all rows.
                                            blnUpdateSuccess = PerformBulkUpdate(i, bulkUpdateFields);
                                            break;
                                        }
                                    }
                                }
                            }
                            // Once a row has been selected, a false flag here means the last
                            // update failed or the row could not be resolved; breaking stops
                            // further rows in this repeater only, since the outer loop over panel
                            // controls carries on.
                            if (blnItemSelectedFound && !blnUpdateSuccess)
                            {
                                break;
                            }
                        }
                    }
                }
                this.pnlBulkUpdateResult.Visible = true;
                if (!blnItemSelectedFound)
                {
                    this.lblBulkUpdateResult.Text = "No items have been selected.";
                }
                else if (blnUpdateSuccess)
                {
                    // Inputs are cleared only on success, so after a failure the entered values
                    // stay in place for another attempt; bulkUpdateFields is non-null here because
                    // success requires an update to have run.
                    ClearBulkUpdate(bulkUpdateFields);
                    this.lblBulkUpdateResult.Text = "All selected items have been updated successfully.";
                }
                else
                {
                    this.lblBulkUpdateResult.Text = "Bulk update failed.";
                }
                // Refreshes the bulk-update UpdatePanel so the result label reaches the browser on
                // a partial postback.
                this.upBulkUpdate.Update();
                int surfacePageNumber = 0;
                // TryParse leaves the page number at 0 when the hidden field is empty or invalid,
                // while an invalid page-size value makes int.Parse throw.
                int.TryParse(this.txbPageNumber.Value, out surfacePageNumber);
                int surfaceEntries = int.Parse(this.ddSurfaceEntries.SelectedValue);
                // Rebinding shows the updated values in the grid, and the column filters are
                // rebuilt to match the new data.
                this.BindSurfaceGrid(surfacePageNumber, surfaceEntries);
                this.BindSurfaceGridColumnFilters(true);
                this.TogglePanels("pnlSurfaceGrid");
                // Removes any leftover modal backdrop and the body's modal-open class before
                // showing the modal again, so the result dialog opens cleanly after the partial
                // postback replaced the markup.
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showBulkUpdateModal", "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');$('#modBulkUpdate').modal('show');", true);
            }
            else
            {
                this.TogglePanels("pnlSurfaceGrid");
                this.pnlBulkUpdateResult.Visible = true;
                this.lblBulkUpdateResult.Text = "No fields to update.";
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showBulkUpdateModal", "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');$('#modBulkUpdate').modal('show');", true);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged with the method name and current session user; Redirect with false
            // does not end the response immediately.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Puts the clicked row into edit mode. Parent.Parent assumes the button sits one container
    /// deep inside the repeater item, such as inside a table cell; any other nesting fails the cast
    /// and goes to the error page.
    /// </summary>
    protected void lnkEdit_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem ri = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);
                // Ids of zero or below are ignored without any message.
                if (itemId > 0)
                {
                    this.EditSurface(itemId, ri);
                }

            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the user-link modal for the clicked row. The id travels through
    /// Session["userLinkItemId"] to the userLink control, which must be reloaded before the modal
    /// is shown so it displays that item.
    /// </summary>
    protected void lnkUserLink_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem ri = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (itemId > 0)
                {
                    Session["userLinkItemId"] = itemId;
                    // If no control named userLink exists, the cast gives null and ReloadControl
                    // throws, which the catch sends to the error page.
                    IControlBase ucUserLink = (IControlBase)this.FindControl("userLink");
                    ucUserLink.ReloadControl();
                    // The modal element id is suffixed with SurfaceApp.name, so the surface name
                    // must match the id used in the markup.
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myModalUserLink", "$('#modUserLinks" + SurfaceApp.name + "').modal();", true);
                }

            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Same as the user-link handler, but for buttons placed directly in the repeater item, which
    /// is why only one Parent step is taken.
    /// </summary>
    protected void lnkUserLinkChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem ri = (RepeaterItem)((LinkButton)sender).Parent;
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (itemId > 0)
                {
                    Session["userLinkItemId"] = itemId;
                    IControlBase ucUserLink = (IControlBase)this.FindControl("userLink");
                    ucUserLink.ReloadControl();
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myModalUserLink", "$('#modUserLinks" + SurfaceApp.name + "').modal();", true);
                }

            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the clicked item in form mode by packing the current surface context into an
    /// oSurfaceControlParcel in session and redirecting back to the same page with mode=form.
    /// </summary>
    protected void btnViewEdit_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton lb = (LinkButton)sender;
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (itemId > 0)
                {
                    foreach (oSurfaceItem i in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_"))
                    {
                        this.SurfaceAppItem = i;
                        this.SurfaceAppItemId = i.recId;
                        this.ActiveTabPanel = string.Empty;
                        // The parcel carries the parent and child surface ids and flags so the
                        // form page can rebuild the same nesting context after the redirect.
                        oSurfaceControlParcel parcel = new oSurfaceControlParcel();
                        parcel.SurfaceApp = this.SurfaceApp;
                        parcel.SurfaceAppItem = i;
                        parcel.ParentSurfaceId = this.ParentSurfaceId;
                        parcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
                        parcel.ChildParentSurfaceId = this.ChildParentSurfaceId;
                        parcel.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                        parcel.IsChildSurface = this.IsChildSurface;
                        parcel.IsSubChildSurface = this.IsSubChildSurface;
                        parcel.IsClone = this.IsClone;
                        Session["SurfaceControlParcel"] = parcel;
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                    }


                }

            }
            // Runs even when a redirect has been queued, because Redirect with false lets
            // execution continue.
            this.upSurface.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the clicked item in view mode by redirect, like the form handler. It also prepares and
    /// reloads an embedded enquiryUC control when one is present on the page.
    /// </summary>
    protected void lnkView_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (itemId > 0)
                {
                    foreach (oSurfaceItem i in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_"))
                    {
                        this.SurfaceAppItem = i;
                        this.SurfaceAppItemId = i.recId;
                        this.ActiveTabPanel = string.Empty;
                        // Sets the flag on the shared SurfaceApp object itself, and the parcel
                        // built next references that object, so wizard behaviour is off for the
                        // view.
                        this.SurfaceApp.isWizzard = false;
                        oSurfaceControlParcel parcel = new oSurfaceControlParcel();
                        parcel.SurfaceApp = this.SurfaceApp;
                        parcel.SurfaceAppItem = i;
                        parcel.ParentSurfaceId = this.ParentSurfaceId;
                        parcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
                        parcel.ChildParentSurfaceId = this.ChildParentSurfaceId;
                        parcel.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                        parcel.IsChildSurface = this.IsChildSurface;
                        parcel.IsSubChildSurface = this.IsSubChildSurface;
                        parcel.IsClone = this.IsClone;
                        Session["SurfaceControlParcel"] = parcel;
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
                    }
                    // Declared dynamic so ReloadControl is bound at run time without a cast to a
                    // known control type.
                    dynamic view = FindControl("enquiryUC");
                    if (view != null)
                    {
                        // Falls back to an empty oUser when the session holds no user, so
                        // SetAccountItem always receives a non-null user.
                        oUser user = new oUser();
                        if (utils.verifySession("user"))
                        {
                            user = (oUser)(Session["user"]);
                        }
                        string noteSurfaceFieldName = "";
                        // Takes the first active note field of this surface; if there is none, an
                        // empty name is stored in session.
                        foreach (oSurfaceField f in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", this.SurfaceApp.recId + "," + (int)webFormTypeEnum.NoteField + ",1", "", "pal_"))
                        {
                            noteSurfaceFieldName = f.surfaceFieldName;
                            break;
                        }
                        Session["noteSurfaceFieldName"] = noteSurfaceFieldName;
                        // These three session values are set before ReloadControl so the embedded
                        // control can read them while it reloads.
                        Session["account"] = xDebtors.SetAccountItem(itemId, this.SurfaceApp.recId, user);
                        Session["loadType"] = "Embedded";
                        view.ReloadControl();
                    }
                }

            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Soft-deletes the clicked item and its child items by setting isDeleted rather than removing
    /// rows. Each item is taken out of the query table only after its flag update succeeds.
    /// </summary>
    protected void lnkRemove_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);
                // Finds every field named ParentSurfaceItemId in any surface, then the data rows
                // whose numeric value equals this item's id. The items owning those rows are the
                // ones pointing at this item as parent. For example, deleting item 57 also marks
                // deleted every item whose ParentSurfaceItemId value is 57.
                foreach (oSurfaceField f in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", "ParentSurfaceItemId", "", "pal_"))
                {
                    foreach (oSurfaceFieldData d in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueNum", f.recId.ToString() + "," + itemId.ToString(), "", "pal_"))
                    {
                        foreach (oSurfaceItem i in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", d.surfaceItemId.ToString(), "", "pal_"))
                        {
                            i.isDeleted = true;
                            if (xData.UpdateTyped("recId", i.recId.ToString(), typeof(oSurfaceItem), i, "pal_"))
                            {
                                xData.DeleteSurfaceItemFromQueryTable(i.surfaceId, i.recId, false);
                            }
                        }
                    }
                }
                // Unlike the other row handlers, this one has no positive-id check; an id that
                // matches nothing simply leaves the grid unchanged and not rebound.
                foreach (oSurfaceItem i in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_"))
                {
                    i.isDeleted = true;
                    if (xData.UpdateTyped("recId", i.recId.ToString(), typeof(oSurfaceItem), i, "pal_"))
                    {
                        xData.DeleteSurfaceItemFromQueryTable(i.surfaceId, i.recId, false);
                        // The parent item is also removed from the published copy, which the child
                        // items are not.
                        xData.DeletePublishedSurfaceItem(i.surfaceId, i.recId);
                        int surfacePageNumber = 0;
                        int.TryParse(this.txbPageNumber.Value, out surfacePageNumber);
                        int surfaceEntries = int.Parse(this.ddSurfaceEntries.SelectedValue);
                        // The grid is rebound only inside a successful update, so a failed update
                        // leaves the current grid on screen.
                        this.BindSurfaceGrid(surfacePageNumber, surfaceEntries);
                        this.BindSurfaceGridColumnFilters(true);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Clones the clicked item through CloneSurface when its id is positive.
    /// </summary>
    protected void lnkClone_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem ri = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (itemId > 0)
                {
                    this.CloneSurface(itemId);
                }

            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Sets every row's bulk-update checkbox to the header checkbox's state. A sender that is not a
    /// CheckBox throws at the cast, so the null check only covers a null sender.
    /// </summary>
    protected void chkBulkUpdateAll_OnCheckedChanged(object sender, EventArgs e)
    {
        try
        {
            CheckBox chkBulkUpdateAll = (CheckBox)sender;
            if (chkBulkUpdateAll != null)
            {
                foreach (Control item in this.pnlSurfaceGrid.Controls)
                {
                    if (item.GetType() == typeof(Repeater))
                    {
                        foreach (RepeaterItem ri in ((Repeater)(item)).Items)
                        {
                            CheckBox chkBulkUpdate = (CheckBox)ri.FindControl("chkBulkUpdate");
                            if (chkBulkUpdate != null)
                            {
                                chkBulkUpdate.Checked = chkBulkUpdateAll.Checked;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #region "Repeater"
    /// <summary>
    /// Runs whenever repeater items are created, including on postback when they are rebuilt from
    /// view state, so click handlers attached here fire for postbacks. This method has no
    /// try/catch, and a page without a ScriptManager would make the registration calls throw when a
    /// matching button exists.
    /// </summary>
    protected void rptSurfaceGrid_ItemCreated(Object sender, RepeaterItemEventArgs e)
    {
        ScriptManager manager = ScriptManager.GetCurrent(this.Page);
        // Find the desired button type and add the click event handler.
        LinkButton button = e.Item.FindControl("ApplicantInformation_ApplicantInformation_SBFCandidateReport") as LinkButton;
        if (button != null)
        {
            button.Click += surfaceButton_Click;
            // Registering the button as a postback control makes it trigger a full postback
            // instead of an asynchronous UpdatePanel one.
            manager.RegisterPostBackControl(button);
        }
        button = e.Item.FindControl("ProfileHeader_SBFCandidateReport") as LinkButton;
        if (button != null)
        {
            button.Click += surfaceButton_Click;
            manager.RegisterPostBackControl(button);
        }
    }
    /// <summary>
    /// Sets header, footer and row cell visibility from the current user's access. For a
    /// non-candidate user, a column shows when userType is at least the required level. For a
    /// candidate, mimicUserType is compared instead. For example, with editAccessType 3, a
    /// non-candidate of type 2 sees no edit column, while a candidate whose mimicUserType is 3
    /// does.
    /// </summary>
    protected void rptSurfaceGrid_ItemDataBound(Object sender, RepeaterItemEventArgs e)
    {
        try
        {
            oUser user = handler.ReturnUser();
            if (e.Item.ItemType == ListItemType.Header)
            {
                // The user-link column shows only when the surface links users and the user's type
                // is exactly 4.
                if (e.Item.FindControl("thUserLink") != null) ((HtmlTableCell)(e.Item.FindControl("thUserLink"))).Visible = (this.SurfaceApp.linkUser && user.userType == 4);
                // Media fields are picked from MainFieldTable by type, and each one hides or shows
                // the header cell whose id is "th" plus the field name.
                foreach (oSurfaceField f in utils.ConvertDataTableToList(new DataView(MainFieldTable, "surfaceFieldTypeId=" + (int)webFormTypeEnum.MediaField, "", DataViewRowState.CurrentRows).ToTable(), typeof(oSurfaceField)))
                {
                    if (e.Item.FindControl("th" + f.surfaceFieldName) != null) ((HtmlTableCell)(e.Item.FindControl("th" + f.surfaceFieldName))).Visible = ((user.userType >= f.accessLevel && user.userType != (int)enumUserSecurityLevel.CANDIDATE) || (user.mimicUserType >= f.accessLevel && user.userType == (int)enumUserSecurityLevel.CANDIDATE));
                }
                // The status column depends only on the grid option, not on user access.
                if (e.Item.FindControl("thStatus") != null) ((HtmlTableCell)(e.Item.FindControl("thStatus"))).Visible = this.MainGridOptions.showWizardStatus;
                // Edit, view, remove and clone columns each need both their allow option and the
                // matching access level.
                if (e.Item.FindControl("thEdit") != null) ((HtmlTableCell)(e.Item.FindControl("thEdit"))).Visible = (this.MainGridOptions.allowEdit && ((user.userType >= this.MainGridOptions.editAccessType && user.userType != (int)enumUserSecurityLevel.CANDIDATE) || (user.mimicUserType >= this.MainGridOptions.editAccessType && user.userType == (int)enumUserSecurityLevel.CANDIDATE)));
                if (e.Item.FindControl("thView") != null) ((HtmlTableCell)(e.Item.FindControl("thView"))).Visible = (this.MainGridOptions.allowView && ((user.userType >= this.MainGridOptions.viewAccessType && user.userType != (int)enumUserSecurityLevel.CANDIDATE) || (user.mimicUserType >= this.MainGridOptions.viewAccessType && user.userType == (int)enumUserSecurityLevel.CANDIDATE)));
                if (e.Item.FindControl("thRemove") != null) ((HtmlTableCell)(e.Item.FindControl("thRemove"))).Visible = (this.MainGridOptions.allowRemove && ((user.userType >= this.MainGridOptions.removeAccessType && user.userType != (int)enumUserSecurityLevel.CANDIDATE) || (user.mimicUserType >= this.MainGridOptions.removeAccessType && user.userType == (int)enumUserSecurityLevel.CANDIDATE)));
                if (e.Item.FindControl("thClone") != null) ((HtmlTableCell)(e.Item.FindControl("thClone"))).Visible = (this.MainGridOptions.allowClone && ((user.userType >= this.MainGridOptions.cloneAccessType && user.userType != (int)enumUserSecurityLevel.CANDIDATE) || (user.mimicUserType >= this.MainGridOptions.cloneAccessType && user.userType == (int)enumUserSecurityLevel.CANDIDATE)));
            }

            if (e.Item.ItemType == ListItemType.Footer)
            {
                if (e.Item.FindControl("tfUserLink") != null) ((HtmlTableCell)(e.Item.FindControl("tfUserLink"))).Visible = (this.SurfaceApp.linkUser && user.userType == 4);
                // Footer cells use the same rules as the header with a "tf" prefix, so header and
                // footer stay in step column by column.
                foreach (oSurfaceField f in utils.ConvertDataTableToList(new DataView(MainFieldTable, "surfaceFieldTypeId=" + (int)webFormTypeEnum.MediaField, "", DataViewRowState.CurrentRows).ToTable(), typeof(oSurfaceField)))
                {
                    if (e.Item.FindControl("tf" + f.surfaceFieldName) != null) ((HtmlTableCell)(e.Item.FindControl("tf" + f.surfaceFieldName))).Visible = ((user.userType >= f.accessLevel && user.userType != (int)enumUserSecurityLevel.CANDIDATE) || (user.mimicUserType >= f.accessLevel && user.userType == (int)enumUserSecurityLevel.CANDIDATE));
                }
                if (e.Item.FindControl("tfStatus") != null) ((HtmlTableCell)(e.Item.FindControl("tfStatus"))).Visible = this.MainGridOptions.showWizardStatus;
                if (e.Item.FindControl("tfEdit") != null) ((HtmlTableCell)(e.Item.FindControl("tfEdit"))).Visible = (this.MainGridOptions.allowEdit && ((user.userType >= this.MainGridOptions.editAccessType && user.userType != (int)enumUserSecurityLevel.CANDIDATE) || (user.mimicUserType >= this.MainGridOptions.editAccessType && user.userType == (int)enumUserSecurityLevel.CANDIDATE)));
                if (e.Item.FindControl("tfView") != null) ((HtmlTableCell)(e.Item.FindControl("tfView"))).Visible = (this.MainGridOptions.allowView && ((user.userType >= this.MainGridOptions.viewAccessType && user.userType != (int)enumUserSecurityLevel.CANDIDATE) || (user.mimicUserType >= this.MainGridOptions.viewAccessType && user.userType == (int)enumUserSecurityLevel.CANDIDATE)));
                if (e.Item.FindControl("tfRemove") != null) ((HtmlTableCell)(e.Item.FindControl("tfRemove"))).Visible = (this.MainGridOptions.allowRemove && ((user.userType >= this.MainGridOptions.removeAccessType && user.userType != (int)enumUserSecurityLevel.CANDIDATE) || (user.mimicUserType >= this.MainGridOptions.removeAccessType && user.userType == (int)enumUserSecurityLevel.CANDIDATE)));
                if (e.Item.FindControl("tfClone") != null) ((HtmlTableCell)(e.Item.FindControl("tfClone"))).Visible = (this.MainGridOptions.allowClone && ((user.userType >= this.MainGridOptions.cloneAccessType && user.userType != (int)enumUserSecurityLevel.CANDIDATE) || (user.mimicUserType >= this.MainGridOptions.cloneAccessType && user.userType == (int)enumUserSecurityLevel.CANDIDATE)));
            }

            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                // For each data row, the user-link button's tooltip is set to the linked user's
                // email. If no linked user record is found, the tooltip reads "no link found" and
                // the icon class changes. This costs database lookups for every bound row.
                if (this.SurfaceApp.linkUser && e.Item.FindControl("lnkUserLink") != null)
                {
                    ((HtmlTableCell)(e.Item.FindControl("tdUserLink"))).Visible = user.userType == 4;
                    LinkButton lnkUserLink = (LinkButton)(e.Item.FindControl("lnkUserLink"));
                    // Convert.ToInt32 throws on a non-numeric argument, sending the whole bind to
                    // the error page.
                    int itemId = Convert.ToInt32(lnkUserLink.CommandArgument.ToString());

                    foreach (oSurfaceItem si in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_"))
                    {
                        bool blnLinkFound = false;
                        // The title is removed first so a rebind does not keep a stale tooltip
                        // before the new one is added.
                        lnkUserLink.Attributes.Remove("title");
                        foreach (ovUserShared us in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", si.userLink.ToString(), "", "pal_"))
                        {
                            blnLinkFound = true;
                            lnkUserLink.Attributes.Add("title", us.email);
                        }
                        if (!blnLinkFound)
                        {
                            lnkUserLink.Attributes.Add("title", "no link found");
                            lnkUserLink.CssClass = "fa fa-users palette-remove";
                        }
                    }
                }

                // The dictated-status button is coloured green when the item's query-table row has
                // PatientProfileHeader_Dictated equal to "1" and red otherwise. Rows[0] throws if
                // the item has no query-table row.
                LinkButton lnkPatientInformation_PatientDetails_Dictated = (LinkButton)(e.Item.FindControl("PatientInformation_PatientDetails_Dictated") as LinkButton);
                if (lnkPatientInformation_PatientDetails_Dictated != null)
                {
                    DataRow row = xData.GetSurfaceQueryItemData(this.SurfaceApp.recId, Convert.ToInt32(lnkPatientInformation_PatientDetails_Dictated.CommandArgument.ToString()), false).Rows[0];
                    // Text is replaced with a single space so the button shows only its colour.
                    lnkPatientInformation_PatientDetails_Dictated.Text = " ";
                    lnkPatientInformation_PatientDetails_Dictated.AddCssClass("padding12");
                    // btn-danger is removed before the status class is added, so a rebind of a
                    // sent item does not keep the red class.
                    lnkPatientInformation_PatientDetails_Dictated.RemoveCssClass("btn-danger");
                    if (row["PatientProfileHeader_Dictated"].ToString() == "1")
                        lnkPatientInformation_PatientDetails_Dictated.AddCssClass("btn-success");
                    else
                        lnkPatientInformation_PatientDetails_Dictated.AddCssClass("btn-danger");
                }
                // Same colouring as above, driven by the PatientProfileHeader_Sent column.
                LinkButton lnkPatientInformation_PatientDetails_Sent = (LinkButton)(e.Item.FindControl("PatientInformation_PatientDetails_Sent") as LinkButton);
                if (lnkPatientInformation_PatientDetails_Sent != null)
                {
                    DataRow row = xData.GetSurfaceQueryItemData(this.SurfaceApp.recId, Convert.ToInt32(lnkPatientInformation_PatientDetails_Sent.CommandArgument.ToString()), false).Rows[0];
                    lnkPatientInformation_PatientDetails_Sent.Text = " ";
                    lnkPatientInformation_PatientDetails_Sent.AddCssClass("padding12");
                    lnkPatientInformation_PatientDetails_Sent.RemoveCssClass("btn-danger");
                    if (row["PatientProfileHeader_Sent"].ToString() == "1")
                        lnkPatientInformation_PatientDetails_Sent.AddCssClass("btn-success");
                    else
                        lnkPatientInformation_PatientDetails_Sent.AddCssClass("btn-danger");
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void rptSurfaceGrid_PreRender(Object sender, EventArgs e)
    {
    }
    #endregion

    /// <summary>
    /// Saves an inline edit in one of two ways. When the grid edit type is 3, every row of the
    /// parent repeater is saved through SaveSurfaceGrid. Otherwise only the current SurfaceAppItem
    /// is saved from the clicked row's inputs. Either way, the selected grid tab is kept and the
    /// grid is rebound.
    /// </summary>
    protected void lnkSaveRow_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // Parent.Parent assumes the save button sits one container deep in the repeater
                // item; ri.Parent is then the repeater passed to SaveSurfaceGrid.
                RepeaterItem ri = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                oSurfaceItem si = new oSurfaceItem();
                ArrayList Items = new ArrayList();
                if (this.SurfaceApp != null)
                {
                    if (this.SurfaceAppGridEditTypeId == 3)
                        this.SaveSurfaceGrid((Repeater)(ri.Parent), this.SurfaceApp.recId);
                    else
                    {
                        if (this.SurfaceApp != null)
                        {
                            // The row saved is whatever SurfaceAppItem currently holds, typically
                            // the item put into edit mode; if it is null nothing is saved but the
                            // grid is still rebound.
                            if (this.SurfaceAppItem != null)
                            {
                                si = (oSurfaceItem)this.SurfaceAppItem;
                                // SaveSurfaceRow fills both the item and its field-data list by
                                // reference from the row's input controls.
                                SaveSurfaceRow(ref si, ref Items, ri);
                                // Field data and the query table are written only after the item
                                // itself updates, so a failed item update leaves the row data
                                // untouched and the row still in edit mode.
                                if (xData.UpdateTyped("recId", si.recId.ToString(), typeof(oSurfaceItem), si, "pal_"))
                                {
                                    xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), Items, "pal_");
                                    // The query table is refreshed after the field data is saved
                                    // so the grid reads the new values when rebound below.
                                    xData.SaveSurfaceItemToQueryTable(si.surfaceId, si.recId, true, false);
                                    this.SurfaceAppItem = si;
                                    this.SurfaceAppItemId = si.recId;
                                    // Switches the row back out of edit mode once all saves have
                                    // succeeded.
                                    this.ToggleRowEdit(si.recId, si, false, ri);
                                }
                            }
                        }
                    }
                    // Remembers the selected grid tab before rebinding so the user stays on the
                    // same tab.
                    if (ri.Parent != null && ri.Parent.GetType() == typeof(Repeater))
                        KeepSelectedGridTab((Repeater)(ri.Parent));
                    int surfacePageNumber = 0;
                    int.TryParse(this.txbPageNumber.Value, out surfacePageNumber);
                    int surfaceEntries = int.Parse(this.ddSurfaceEntries.SelectedValue);
                    this.BindSurfaceGrid(surfacePageNumber, surfaceEntries);
                    this.BindSurfaceGridColumnFilters(true);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
