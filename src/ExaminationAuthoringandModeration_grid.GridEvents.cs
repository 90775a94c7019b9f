/*
 * Handles the postback events of a repeater-based grid of surface items. These cover the row
 * actions (edit, view, clone, remove, user linking and inline save), a bulk update across checked
 * rows, and the per-row rendering rules for header, footer and data rows. Row handlers read the
 * item id from the clicked LinkButton's CommandArgument and load the item through xData by recId.
 * Edit and view store the selected item and its parent/child context in
 * Session["SurfaceControlParcel"], then redirect to the same page with a mode query value. The
 * bulk update, remove and save-row handlers finish by rebinding the grid with the page number from
 * txbPageNumber and the page size from ddSurfaceEntries, then rebinding the column filters. Every
 * handler except the ItemCreated and PreRender handlers sends exceptions to
 * exception.HandleException and redirects to /error.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using framework_library;
using framework_business;
using Microsoft.CSharp;
using System.Collections.Generic;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_grid : ISurfaceBase
{
    #region "Events"

    /// <summary>
    /// Saves the bulk update.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    protected void btnSaveBulkUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            // An empty pnlBulkUpdate means no bulk-update inputs were built, so the handler
            // reports that and reopens the modal without reading any grid rows.
            if (this.pnlBulkUpdate.Controls.Count <= 0)
            {
                // The grid panel is made the visible one before the message is set, so the user
                // lands back on the grid with the result modal over it.
                this.TogglePanels("pnlSurfaceGrid");
                this.pnlBulkUpdateResult.Visible = true;
                this.lblBulkUpdateResult.Text = "No fields to update.";
                // The script removes any leftover modal backdrop and the modal-open body class
                // before showing modBulkUpdate, so a second backdrop is not stacked after the
                // partial postback.
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showBulkUpdateModal",
                    "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');$('#modBulkUpdate').modal('show');", true);

                return;
            }
            // success holds the result of the most recent PerformBulkUpdate call, and itemChecked
            // records whether any row was checked at all.
            bool success = false;
            bool itemChecked = false;
            // Loaded lazily from the first checked item's surface and then reused for every later
            // checked row.
            ArrayList surfaceItemDataToUpdate = null;
            // Only Repeater controls placed directly in pnlSurfaceGrid are scanned; controls
            // nested deeper are not searched.
            foreach (Control surfaceGridControl in this.pnlSurfaceGrid.Controls)
            {
                if (surfaceGridControl.GetType() == typeof(Repeater))
                {
                    foreach (RepeaterItem surfaceGridItem in ((Repeater)surfaceGridControl).Items)
                    {
                        var chkBulkUpdate = (CheckBox)surfaceGridItem.FindControl("chkBulkUpdate");

                        // Rows without a chkBulkUpdate box, or with it unchecked, are not updated.
                        if (chkBulkUpdate != null && chkBulkUpdate.Checked)
                        {
                            itemChecked = true;
                            // execute only when an item has been selected
                            LinkButton lb = (LinkButton)surfaceGridItem.FindControl("lnkEdit");
                            if (lb != null)
                            {
                                // The row's item id comes from the edit link's CommandArgument; a
                                // non-numeric value makes int.Parse throw, and the catch block
                                // sends the user to the error page.
                                int surfaceItemId = int.Parse(@lb.CommandArgument);
                                if (surfaceItemId > 0)
                                {
                                    // The fields to apply are looked up by this item's surfaceId,
                                    // restricted to active fields with bulk update enabled, and
                                    // ordered by sequence.
                                    ArrayList lsItems = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString(), "", "pal_", false);

                                    foreach (oSurfaceItem surfaceItem in lsItems)
                                    {
                                        // get fields marked as bulkupdate
                                        // execute only once to free up resources
                                        // fields are stored in the class and accessed from there once for all
                                        if (surfaceItemDataToUpdate == null)
                                            surfaceItemDataToUpdate = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,enableBulkUpdate", surfaceItem.surfaceId + ",1,1", "sequence", "pal_", false);

                                        // apply the changes to the rest of surfaceItems defined
                                        success = this.PerformBulkUpdate(surfaceItem, surfaceItemDataToUpdate);
                                        // The break limits each row to one PerformBulkUpdate call,
                                        // even if the lookup returns more than one item.
                                        break;
                                    }
                                }
                            }
                        }

                        // Stops scanning this repeater's rows at the first checked row that leaves
                        // success false. For example, if row 1 is checked and updates, row 2 is
                        // unchecked and row 3 is checked but fails, rows after 3 are not touched
                        // and the failure message is shown. A checked row without lnkEdit, or with
                        // an id of 0, leaves success at its previous value.
                        if (itemChecked && !success)
                        {
                            break;
                        }
                    }
                }
            }

            // The result panel is shown in every outcome; the message depends on whether any row
            // was checked and on the final success value.
            this.pnlBulkUpdateResult.Visible = true;
            if (!itemChecked)
                this.lblBulkUpdateResult.Text = "No items have been selected.";
            else
                if (success)
                {
                    // ClearBulkUpdate receives the same field list that was applied, and is called
                    // only on the success path.
                    this.ClearBulkUpdate(surfaceItemDataToUpdate);
                    this.lblBulkUpdateResult.Text = "All selected items have been updated successfully.";
                }

                else
                    this.lblBulkUpdateResult.Text = "Bulk update failed.";

            // The result sits in the upBulkUpdate update panel, so that panel is refreshed
            // explicitly for this partial postback.
            this.upBulkUpdate.Update();

            // maintain grid search filter, page number and pages displayed after bulk update
            int pageNumber = 0;
            // If the hidden page number is empty or not numeric, TryParse leaves pageNumber at 0.
            int.TryParse(this.txbPageNumber.Value, out pageNumber);
            // The page size must parse; a non-numeric selection throws and reaches the catch
            // block.
            int pagesize = int.Parse(this.ddSurfaceEntries.SelectedValue);
            // Rebinding recreates the repeater rows, so the updated values are shown on the same
            // page the user was on.
            this.BindSurfaceGrid(pageNumber, pagesize);
            this.BindSurfaceGridColumnFilters(true);
            this.TogglePanels("pnlSurfaceGrid");

            // The modal is reopened after the rebind so the result message is visible. It uses the
            // same script key as the empty-panel branch, which returns before reaching here.
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showBulkUpdateModal",
                "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');$('#modBulkUpdate').modal('show');", true);
        }
        catch (Exception ex)
        {
            // Errors are logged with the method name and session user, then the user is sent to
            // /error. Passing false to Redirect lets the request finish instead of aborting the
            // thread.
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        finally
        { }
    }


    /// <summary>
    /// Handles the Click event of the lnkEdit control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    protected void lnkEdit_Click(object sender, EventArgs e)
    {
        try
        {
            // Only LinkButton senders are handled; any other sender leaves the page unchanged.
            if (sender.GetType() == typeof(LinkButton))
            {
                // The link is expected two levels below its RepeaterItem, so Parent.Parent is
                // cast; a different nesting makes the cast throw into the catch block.
                var rptrItem = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);
                // Ids of 0 or less are ignored.
                if (surfaceItemId > 0)
                {
                    // EditSurface receives the repeater row as well as the id.
                    EditSurface(surfaceItemId, rptrItem);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        finally
        { }
    }

    /// <summary>
    /// Handles the Click event of the lnkUserLink control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    protected void lnkUserLink_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                var rptrItem = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);
                // The modal element id is modUserLinks followed by the surface app name, so the
                // markup must render a matching id for the script to open it.
                if (surfaceItemId > 0)
                {
                    // Setting this Session var is the trigger for the control below
                    Session["userLinkItemId"] = surfaceItemId;
                    // Tell the userlink control to load... if the SessionVar is not set the Panel will not be visible for the confirmation
                    ((IControlBase)this.FindControl("userLink")).ReloadControl();
                    // Launch our modal
                    ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "myModalUserLink", "$('#modUserLinks" + this.SurfaceApp.name + "').modal();", true);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        finally
        { }
    }


    /// <summary>
    /// Handles the Click event of the lnkUserLinkChild control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    protected void lnkUserLinkChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // Unlike lnkUserLink, this link sits directly inside its RepeaterItem, so a single
                // Parent is cast.
                var rptrItem = (RepeaterItem)((LinkButton)sender).Parent;
                int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);
                // Apart from the parent lookup, the flow matches lnkUserLink_Click and shares its
                // session key and modal script key.
                if (surfaceItemId > 0)
                {
                    // Setting this Session var is the trigger for the control below
                    Session["userLinkItemId"] = surfaceItemId;
                    // Tell the userlink control to load... if the SessionVar is not set the Panel will not be visible for the confirmation
                    ((IControlBase)this.FindControl("userLink")).ReloadControl();
                    // Launch our modal
                    ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "myModalUserLink", "$('#modUserLinks" + this.SurfaceApp.name + "').modal();", true);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        finally
        { }
    }

    /// <summary>
    /// Handles the Click event of the btnViewEdit control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    protected void btnViewEdit_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                var lb = (LinkButton)sender;
                int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (surfaceItemId > 0)
                {
                    // attempt to edit the surface entry
                    ArrayList lsSurfaceItems = xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString(), "", "pal_", false);
                    // For each returned item, the base class's current item and id are set, and
                    // the active tab is cleared rather than carried over from a previous item.
                    foreach (oSurfaceItem surfaceItem in lsSurfaceItems)
                    {
                        base.SurfaceAppItem = surfaceItem;
                        base.SurfaceAppItemId = surfaceItem.recId;

                        base.ActiveTabPanel = string.Empty;

                        // The parcel bundles the selected item with the parent and child surface
                        // context and the clone flag, and is stored in Session so it is available
                        // after the redirect below.
                        oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();
                        surfaceControlParcel.SurfaceApp = this.SurfaceApp;
                        surfaceControlParcel.SurfaceAppItem = surfaceItem;
                        surfaceControlParcel.ParentSurfaceId = this.ParentSurfaceId;
                        surfaceControlParcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
                        surfaceControlParcel.ChildParentSurfaceId = this.ChildParentSurfaceId;
                        surfaceControlParcel.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                        surfaceControlParcel.IsChildSurface = this.IsChildSurface;
                        surfaceControlParcel.IsSubChildSurface = this.IsSubChildSurface;
                        surfaceControlParcel.IsClone = this.IsClone;
                        Session["SurfaceControlParcel"] = surfaceControlParcel;

                        // Everything from the first '?' onward is dropped, so any existing query
                        // string is replaced by mode=form alone. Because Redirect is called with
                        // false, the rest of the loop and the upSurface.Update call after it still
                        // run.
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                    }
                }
            }
            // trigger the full update panel
            this.upSurface.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        finally
        { }
    }


    /// <summary>
    /// Handles the Click event of the lnkView control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    protected void lnkView_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (surfaceItemId > 0)
                {
                    // attempt to view the surface entry
                    ArrayList lsSurfaceItems = xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString(), "", "pal_", false);
                    foreach (oSurfaceItem surfaceItem in lsSurfaceItems)
                    {
                        base.SurfaceAppItem = surfaceItem;
                        base.SurfaceAppItemId = surfaceItem.recId;

                        base.ActiveTabPanel = string.Empty;

                        // redirect the mode to view, so that control edit functionality is disabled
                        base.SurfaceApp.isWizzard = false;
                        // isWizzard is switched off on the shared SurfaceApp object just before it
                        // is placed in the parcel, so the parcel carries the non-wizard setting.
                        oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();
                        surfaceControlParcel.SurfaceApp = this.SurfaceApp;
                        surfaceControlParcel.SurfaceAppItem = surfaceItem;
                        surfaceControlParcel.ParentSurfaceId = this.ParentSurfaceId;
                        surfaceControlParcel.ParentSurfaceItemId = this.ParentSurfaceItemId;
                        surfaceControlParcel.ChildParentSurfaceId = this.ChildParentSurfaceId;
                        surfaceControlParcel.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                        surfaceControlParcel.IsChildSurface = this.IsChildSurface;
                        surfaceControlParcel.IsSubChildSurface = this.IsSubChildSurface;
                        surfaceControlParcel.IsClone = this.IsClone;
                        Session["SurfaceControlParcel"] = surfaceControlParcel;

                        // mode=view replaces the query string. With Redirect(..., false),
                        // execution continues, so the enquiry control below is still loaded in the
                        // same request.
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
                    }
                    // loading enquiry embedded page
                    dynamic enquiryUC = this.FindControl("enquiryUC");
                    if (enquiryUC != null)
                    {
                        // Falls back to a new oUser when no user is stored in session.
                        oUser user = new oUser();
                        if (utils.verifySession("user"))
                            user = (oUser)Session["user"];
                        string noteSurfaceFieldName = "";
                        // Looks for an active UserNote field on this surface; the criteria string
                        // joins the surface id, the field type number and 1 in the same order as
                        // the column list.
                        foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", (this.SurfaceApp.recId) + "," + (int)TypeSurfaceFieldType.UserNote + ",1", "", "pal_", false))
                        {
                            // Only the first match is used; with no match, an empty name is
                            // stored.
                            noteSurfaceFieldName = sf.surfaceFieldName;
                            break;
                        }
                        Session["noteSurfaceFieldName"] = noteSurfaceFieldName;
                        // The account entry is built for this item and surface with the resolved
                        // user, and loadType marks the control as embedded before it reloads.
                        Session["account"] = xDebtors.SetAccountItem(surfaceItemId, this.SurfaceApp.recId, user);
                        Session["loadType"] = "Embedded";


                        enquiryUC.ReloadControl();

                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        finally
        { }
    }

    /// <summary>
    /// Handles the Click event of the lnkRemove control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    protected void lnkRemove_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // A non-numeric CommandArgument throws and is handled by the catch block.
                int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);

                // find entries where the parentItemId is equal to the surfaceItemId
                ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", "ParentSurfaceItemId", "", "pal_", false);
                // Every field named ParentSurfaceItemId is fetched regardless of surface, so
                // children on any surface that point at this item are found.
                foreach (oSurfaceField surfaceField in surfaceFields)
                {
                    // find data from child surfaces pointing to the parent surfaceItemId that is about to be deleted
                    ArrayList surfaceFieldDatas = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueNum", surfaceField.recId + "," + surfaceItemId.ToString(), "", "pal_", false);
                    // Matches are field data rows whose numeric value equals the id being removed;
                    // each one names, through surfaceItemId, the child item that holds it.
                    foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDatas)
                    {
                        ArrayList surfaceItems = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceFieldData.surfaceItemId.ToString(), "", "pal_", false);
                        foreach (oSurfaceItem surfaceItem in surfaceItems)
                        {
                            // mark child surfaceItem as deleted
                            surfaceItem.isDeleted = true;
                            // Deletion is soft: the child keeps its row with isDeleted set, and it
                            // is removed from the query table only if that update succeeds. Only
                            // items that point directly at this id are visited; items pointing at
                            // those children are not followed.
                            if (xData.UpdateTyped("recId", surfaceItem.recId.ToString(), typeof(oSurfaceItem), surfaceItem, "pal_", false))
                                xData.DeleteSurfaceItemFromQueryTable(surfaceItem.surfaceId, surfaceItem.recId, false);
                        }
                    }
                }


                // delete the parent surfaceItem after all associated children have been deleted
                ArrayList responseSurfaceItems = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString(), "", "pal_", false);
                foreach (oSurfaceItem surfaceItem in responseSurfaceItems)
                {
                    // mark the surfaceItem as deleted
                    surfaceItem.isDeleted = true;

                    // attempt to update the table
                    if (xData.UpdateTyped("recId", surfaceItem.recId.ToString(), typeof(oSurfaceItem), surfaceItem, "pal_", false))
                    {
                        // remove the item from the publishing table
                        xData.DeleteSurfaceItemFromQueryTable(surfaceItem.surfaceId, surfaceItem.recId, false);
                        // Unlike the children, the parent is also removed from the published
                        // items.
                        xData.DeletePublishedSurfaceItem(surfaceItem.surfaceId, surfaceItem.recId);

                        // redraw grid after the item has been deleted
                        int pageNumber = 0;
                        // The grid is rebound only when the parent update succeeds, keeping the
                        // current page and page size; a failed update leaves the grid as it was.
                        int.TryParse(this.txbPageNumber.Value, out pageNumber);
                        int pagesize = int.Parse(this.ddSurfaceEntries.SelectedValue);
                        this.BindSurfaceGrid(pageNumber, pagesize);

                        this.BindSurfaceGridColumnFilters(true);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        finally
        { }
    }


    /// <summary>
    /// Handles the Click event of the lnkClone control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    protected void lnkClone_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                var rptrItem = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);
                // Ids of 0 or less are ignored, as in the other row handlers.
                if (surfaceItemId > 0)
                {
                    CloneSurface(surfaceItemId);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        finally
        { }
    }

    /// <summary>
    /// Chks the bulk update all_ on checked changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    protected void chkBulkUpdateAll_OnCheckedChanged(object sender, EventArgs e)
    {
        try
        {
            // The sender is cast directly, so this handler must be wired only to a CheckBox.
            var chkBulkUpdateAll = (CheckBox)sender;
            if (chkBulkUpdateAll != null)
            {
                // Copies the header box state onto every row's chkBulkUpdate in the repeaters
                // currently inside pnlSurfaceGrid, so only the rows bound on the displayed page
                // change.
                foreach (Control surfaceGridControl in this.pnlSurfaceGrid.Controls)
                {
                    if (surfaceGridControl.GetType() == typeof(Repeater))
                    {
                        foreach (RepeaterItem surfaceGridItem in ((Repeater)surfaceGridControl).Items)
                        {
                            var chkBulkUpdate = (CheckBox)surfaceGridItem.FindControl("chkBulkUpdate");

                            if (chkBulkUpdate != null)
                                chkBulkUpdate.Checked = chkBulkUpdateAll.Checked;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        finally { }
    }

    /// <summary>
    /// Rpts the surface grid_ item created.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="RepeaterItemEventArgs"/> instance containing the event data.</param>
    protected void rptSurfaceGrid_ItemCreated(object sender, RepeaterItemEventArgs e)
    {
        // ItemCreated fires for each repeater item, including rows rebuilt on postback, so the
        // handlers below are attached again on every request.
        ScriptManager scriptManager = ScriptManager.GetCurrent(this.Page);

        // When a row contains this report button, its click is routed to surfaceButton_Click. The
        // button is also registered as a postback control, so clicking it makes a full page
        // postback rather than a partial UpdatePanel postback.
        LinkButton lbtnPRINORACandidateReport = e.Item.FindControl("ApplicantInformation_ApplicantInformation_PRINORACandidateReport") as LinkButton;
        if (lbtnPRINORACandidateReport != null)
        {
            lbtnPRINORACandidateReport.Click += new EventHandler(surfaceButton_Click);
            scriptManager.RegisterPostBackControl(lbtnPRINORACandidateReport);
        }

        // Same treatment for the report button under its ProfileHeader id; a row may contain
        // either, both or neither.
        lbtnPRINORACandidateReport = e.Item.FindControl("ProfileHeader_PRINORACandidateReport") as LinkButton;
        if (lbtnPRINORACandidateReport != null)
        {
            lbtnPRINORACandidateReport.Click += new EventHandler(surfaceButton_Click);
            scriptManager.RegisterPostBackControl(lbtnPRINORACandidateReport);
        }

    }

    /// <summary>
    /// Handles the ItemDataBound event of the rptSurfaceGrid control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Web.UI.WebControls.RepeaterItemEventArgs"/> instance containing the event data.</param>
    protected void rptSurfaceGrid_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        try
        {
            // The current user is read once per item and drives every visibility rule below.
            var user = handler.ReturnUser();

            // Header cells use ids prefixed th; the footer block repeats the same rules for tf ids
            // so that header and footer columns match.
            if (e.Item.ItemType == ListItemType.Header)
            // logic required for showing hiding columns
            {
                // The user-link column shows only when the surface links users and the user is an
                // Administrator.
                if (e.Item.FindControl("thUserLink") != null)
                {
                    ((HtmlTableCell)e.Item.FindControl("thUserLink")).Visible = this.SurfaceApp.linkUser && user.userType == TypeUserType.Administrator;
                }

                // add logic for user access here - user access sf
                List<oSurfaceField> surfaceFields = utils.ConvertDataTableToList(new DataView(this.MainFieldTable, "surfaceFieldTypeId=" + (int)TypeSurfaceFieldType.UserAccess, "", DataViewRowState.CurrentRows).ToTable(), typeof(oSurfaceField)).Cast<oSurfaceField>().ToList();

                // Fields of type UserAccess are taken from MainFieldTable. Each one's column is
                // shown when the user's type is at or above the field's accessLevel and the user
                // is not Anonymous, or, for an Anonymous user, when mimicUserType is at or above
                // it.
                foreach (oSurfaceField surfaceField in surfaceFields)
                {
                    if (e.Item.FindControl("th" + surfaceField.surfaceFieldName) != null)
                        ((HtmlTableCell)e.Item.FindControl("th" + surfaceField.surfaceFieldName)).Visible = (user.userType >= surfaceField.accessLevel && user.userType != TypeUserType.Anonymous) || (user.mimicUserType >= surfaceField.accessLevel && user.userType == TypeUserType.Anonymous);
                }

                // The status column follows the grid's showWizardStatus option alone, with no user
                // check.
                if (e.Item.FindControl("thStatus") != null)
                    ((HtmlTableCell)e.Item.FindControl("thStatus")).Visible = this.MainGridOptions.showWizardStatus;

                // Each action column needs its allow flag plus the same access test against its
                // own threshold. For example, with allowEdit true and an Anonymous user whose
                // mimicUserType is below editAccessType, thEdit is hidden.
                if (e.Item.FindControl("thEdit") != null)
                    ((HtmlTableCell)e.Item.FindControl("thEdit")).Visible = this.MainGridOptions.allowEdit && ((user.userType >= this.MainGridOptions.editAccessType && user.userType != TypeUserType.Anonymous) || (user.mimicUserType >= this.MainGridOptions.editAccessType && user.userType == TypeUserType.Anonymous));

                if (e.Item.FindControl("thView") != null)
                    ((HtmlTableCell)e.Item.FindControl("thView")).Visible = this.MainGridOptions.allowView && ((user.userType >= this.MainGridOptions.viewAccessType && user.userType != TypeUserType.Anonymous) || (user.mimicUserType >= this.MainGridOptions.viewAccessType && user.userType == TypeUserType.Anonymous));

                if (e.Item.FindControl("thRemove") != null)
                    ((HtmlTableCell)e.Item.FindControl("thRemove")).Visible = this.MainGridOptions.allowRemove && ((user.userType >= this.MainGridOptions.removeAccessType && user.userType != TypeUserType.Anonymous) || (user.mimicUserType >= this.MainGridOptions.removeAccessType && user.userType == TypeUserType.Anonymous));

                if (e.Item.FindControl("thClone") != null)
                    ((HtmlTableCell)e.Item.FindControl("thClone")).Visible = this.MainGridOptions.allowClone && ((user.userType >= this.MainGridOptions.cloneAccessType && user.userType != TypeUserType.Anonymous) || (user.mimicUserType >= this.MainGridOptions.cloneAccessType && user.userType == TypeUserType.Anonymous));
            }

            // Mirrors the header rules for the footer cells.
            if (e.Item.ItemType == ListItemType.Footer)
            // logic required for showing hiding columns
            {
                if (e.Item.FindControl("tfUserLink") != null)
                {
                    ((HtmlTableCell)e.Item.FindControl("tfUserLink")).Visible = this.SurfaceApp.linkUser && user.userType == TypeUserType.Administrator;
                }

                // add logic for user access here - user access sf
                List<oSurfaceField> surfaceFields = utils.ConvertDataTableToList(new DataView(this.MainFieldTable, "surfaceFieldTypeId=" + (int)TypeSurfaceFieldType.UserAccess, "", DataViewRowState.CurrentRows).ToTable(), typeof(oSurfaceField)).Cast<oSurfaceField>().ToList();

                foreach (oSurfaceField surfaceField in surfaceFields)
                {
                    if (e.Item.FindControl("tf" + surfaceField.surfaceFieldName) != null)
                        ((HtmlTableCell)e.Item.FindControl("tf" + surfaceField.surfaceFieldName)).Visible = (user.userType >= surfaceField.accessLevel && user.userType != TypeUserType.Anonymous) || (user.mimicUserType >= surfaceField.accessLevel && user.userType == TypeUserType.Anonymous);
                }

                if (e.Item.FindControl("tfStatus") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfStatus")).Visible = this.MainGridOptions.showWizardStatus;

                if (e.Item.FindControl("tfEdit") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfEdit")).Visible = this.MainGridOptions.allowEdit && ((user.userType >= this.MainGridOptions.editAccessType && user.userType != TypeUserType.Anonymous) || (user.mimicUserType >= this.MainGridOptions.editAccessType && user.userType == TypeUserType.Anonymous));

                if (e.Item.FindControl("tfView") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfView")).Visible = this.MainGridOptions.allowView && ((user.userType >= this.MainGridOptions.viewAccessType && user.userType != TypeUserType.Anonymous) || (user.mimicUserType >= this.MainGridOptions.viewAccessType && user.userType == TypeUserType.Anonymous));

                if (e.Item.FindControl("tfRemove") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfRemove")).Visible = this.MainGridOptions.allowRemove && ((user.userType >= this.MainGridOptions.removeAccessType && user.userType != TypeUserType.Anonymous) || (user.mimicUserType >= this.MainGridOptions.removeAccessType && user.userType == TypeUserType.Anonymous));

                if (e.Item.FindControl("tfClone") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfClone")).Visible = this.MainGridOptions.allowClone && ((user.userType >= this.MainGridOptions.cloneAccessType && user.userType != TypeUserType.Anonymous) || (user.mimicUserType >= this.MainGridOptions.cloneAccessType && user.userType == TypeUserType.Anonymous));
            }

            // Applies to data rows only. This block also encloses the Dictated and Sent button
            // styling below, so those run for Item and AlternatingItem rows and not for the header
            // or footer.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            // hide or unhide user access field link when necessary - make sure the check endures user privilages
            {
                // Handled only when the surface links users and the row has the link; tdUserLink
                // is then cast without a check, so the row template needs it whenever lnkUserLink
                // exists.
                if (this.SurfaceApp.linkUser && e.Item.FindControl("lnkUserLink") != null)
                {
                    ((HtmlTableCell)e.Item.FindControl("tdUserLink")).Visible = user.userType == TypeUserType.Administrator;

                    var lb = (LinkButton)e.Item.FindControl("lnkUserLink");
                    // The row's item is reloaded by id so its userLink value can be resolved to a
                    // shared user record.
                    int surfaceItemId = Convert.ToInt32(lb.CommandArgument.ToString());
                    foreach (oSurfaceItem surfaceAppItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString(), "", "pal_", false))
                    {
                        bool foundUser = false;
                        // The title is cleared first, so the tooltip reflects only this lookup:
                        // the matched user's email (the last one if several match) or 'no link
                        // found'.
                        lb.Attributes.Remove("title");
                        foreach (ovUserShared user2 in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", surfaceAppItem.userLink.ToString(), "", "pal_", false))
                        {
                            foundUser = true;
                            lb.Attributes.Add("title", user2.email);
                        }
                        // With no linked user, the link's CSS classes are replaced to mark the
                        // missing link.
                        if (!foundUser)
                        {
                            lb.Attributes.Add("title", "no link found");
                            lb.CssClass = "fa fa-users palette-remove";
                        }
                    }
                }

            // The Dictated button shows its state by colour only: its text is blanked, and it is
            // styled success when the query row's PatientProfileHeader_Dictated value is '1' and
            // danger otherwise.
            if (e.Item.FindControl("PatientInformation_PatientDetails_Dictated") is LinkButton)
            {
                LinkButton linkBtn = e.Item.FindControl("PatientInformation_PatientDetails_Dictated") as LinkButton;
                // Rows[0] requires a query row for this item; an empty result throws into the
                // catch block and redirects to /error.
                DataRow dr = xData.GetSurfaceQueryItemData(this.SurfaceApp.recId, Convert.ToInt32(linkBtn.CommandArgument.ToString()), false).Rows[0];
                linkBtn.Text = " ";
                linkBtn.AddCssClass("padding12");
                // btn-danger is removed before one of the two state classes is added, so a row
                // marked '1' is not left with both.
                linkBtn.RemoveCssClass("btn-danger");
                if (dr["PatientProfileHeader_Dictated"].ToString() == "1")
                    linkBtn.AddCssClass("btn-success");
                else
                    linkBtn.AddCssClass("btn-danger");
            }

            // Same pattern for the Sent button, reading PatientProfileHeader_Sent.
            if (e.Item.FindControl("PatientInformation_PatientDetails_Sent") is LinkButton)
            {
                LinkButton linkBtn = e.Item.FindControl("PatientInformation_PatientDetails_Sent") as LinkButton;
                DataRow dr = xData.GetSurfaceQueryItemData(this.SurfaceApp.recId, Convert.ToInt32(linkBtn.CommandArgument.ToString()), false).Rows[0];
                linkBtn.Text = " ";
                linkBtn.AddCssClass("padding12");
                linkBtn.RemoveCssClass("btn-danger");
                if (dr["PatientProfileHeader_Sent"].ToString() == "1")
                    linkBtn.AddCssClass("btn-success");
                else
                    linkBtn.AddCssClass("btn-danger");
            }
            }


        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        finally { }
    }

    /// <summary>
    /// Rpts the surface grid_ pre render.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    protected void rptSurfaceGrid_PreRender(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Handles the Click event of the lnkSaveRow control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    protected void lnkSaveRow_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // Parent.Parent leads from the save link to its RepeaterItem, whose own Parent is
                // the repeater used below.
                var rptrItem = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                oSurfaceItem surfaceItem = new oSurfaceItem();
                ArrayList surfaceDataSet = new ArrayList();

                // Nothing is saved or rebound when no surface app is loaded.
                if (this.SurfaceApp != null)
                {
                    // in the event that the data items are edited in the grid
                    if (this.SurfaceAppGridEditTypeId == (int)TypeSurfaceGridEditType.EditableGrid)
                    {
                        // only save the row the user is working on
                        this.SaveSurfaceGrid((Repeater)rptrItem.Parent, this.SurfaceApp.recId, 0);
                    }
                    else
                    {
                        // single row edit
                        if (this.SurfaceApp != null && this.SurfaceAppItem != null)
                        {
                            // The single-row path works on the item held in SurfaceAppItem rather
                            // than one looked up from the clicked row. SaveSurfaceRow receives
                            // that item and the empty data list by ref, together with the row.
                            surfaceItem = this.SurfaceAppItem as oSurfaceItem;
                            this.SaveSurfaceRow(ref surfaceItem, ref surfaceDataSet, rptrItem);

                            // The field data and the query table are written only after the item
                            // itself updates, and the query table entry is refreshed after the
                            // field data is saved.
                            if (xData.UpdateTyped("recId", surfaceItem.recId.ToString(), typeof(oSurfaceItem), surfaceItem, "pal_", false))
                            {
                                // save surfaceFieldData records
                                xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), surfaceDataSet, "pal_", false);

                                // add item to queryItem table that can be searched
                                xData.SaveSurfaceItemToQueryTable(surfaceItem.surfaceId, surfaceItem.recId, true, false);

                                // The current item state is refreshed from the saved item, and the
                                // row is switched out of edit mode by passing false.
                                this.SurfaceAppItem = surfaceItem;
                                this.SurfaceAppItemId = surfaceItem.recId;
                                this.ToggleRowEdit(surfaceItem.recId, surfaceItem, false, rptrItem);
                            }
                        }
                    }

                    // persist the tab the user had selected and keep it so after the grid as been rebound
                    if (rptrItem.Parent != null && rptrItem.Parent.GetType() == typeof(Repeater))
                        this.KeepSelectedGridTab((Repeater)rptrItem.Parent);

                    // rebind the grid, maintaining page number and pages displayed
                    int pageNumber = 0;
                    // KeepSelectedGridTab runs above while the old repeater still exists, because
                    // BindSurfaceGrid below rebuilds its items.
                    int.TryParse(this.txbPageNumber.Value, out pageNumber);
                    int pagesize = int.Parse(this.ddSurfaceEntries.SelectedValue);
                    this.BindSurfaceGrid(pageNumber, pagesize);
                    this.BindSurfaceGridColumnFilters(true);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        finally
        { }
    }
    #endregion
}
