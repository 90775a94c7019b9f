/*
 * Handles the postback events of a surface view control. Most handlers that change what is shown
 * pack the current surface state into an oSurfaceControlParcel, store it in
 * Session["SurfaceControlParcel"] and redirect to the same URL without its query string (sometimes
 * with ?mode=form or ?mode=view), so the next request rebuilds the control from that parcel. Row
 * handlers recover the repeater row from the clicked LinkButton's parents and the record id from
 * its CommandArgument, then call EditSurface, SaveSurfaceRow or ToggleRowEdit. Data goes through
 * xData typed calls with the "pal_" prefix, and the handlers wrapped in try/catch log through
 * exception.HandleException and redirect to /error.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Routing;
using Telerik.Web.UI;
using System.Reflection;
using System.Xml.Serialization;
using System.Linq.Expressions;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationDocumentPack_view : ISurfaceBase {

    /********************* BUTTON EVENTS *********************/
    #region Button Events

    protected void btnNew_Click(object sender, EventArgs e) {
        // NewItem is only called once a surface is loaded; with no SurfaceApp the click does
        // nothing.
        try {
            if (this.SurfaceApp != null) NewItem();
        }
        catch (Exception ex) {
            // The redirect passes false, so the response is not ended here and the rest of the
            // request still runs; every catch block below uses this same pattern.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkEdit_Click(object sender, EventArgs e) {
        try {
            // This compares the exact runtime type, so a subclass of LinkButton would fall through
            // and do nothing.
            if (sender.GetType() == typeof(LinkButton)) {
                // Parent.Parent assumes the link sits in one container inside the RepeaterItem; a
                // different markup nesting makes this cast throw, and the catch sends the user to
                // /error.
                RepeaterItem rptRow = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                // int.Parse throws on an empty or non-numeric CommandArgument, which also ends at
                // /error; ids of zero or less are ignored below.
                int recId = int.Parse(((LinkButton)sender).CommandArgument);

                if (recId > 0) {
                    EditSurface(recId, rptRow);
                }
            }
        }
        catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkEditCompare_Click(object sender, EventArgs e) {
        try {
            if (sender.GetType() == typeof(LinkButton)) {
                // The target dropdown is found by renaming the link's ID, e.g. "lnkEdit_2" becomes
                // "ddlCompare_2", so the two controls must share the same suffix.
                string ddlObjIdParsed = ((LinkButton)sender).ID.Replace("lnkEdit", "ddlCompare");

                if (pnlSurfaceView.FindControl(ddlObjIdParsed) != null) {
                    // Convert.ToInt32 throws on an empty SelectedValue, so a dropdown with nothing
                    // selected ends at /error.
                    int recId = Convert.ToInt32(((DropDownList)pnlSurfaceView.FindControl(ddlObjIdParsed)).SelectedValue);

                    // No repeater row exists in compare view, so EditSurface gets null for the
                    // row.
                    EditSurface(recId, null);
                }
            }
        }
        catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkUserLink_Click(object sender, EventArgs e) {
        try {
            if (sender.GetType() == typeof(LinkButton)) {
                RepeaterItem rptRow = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                int recId = int.Parse(((LinkButton)sender).CommandArgument);

                if (recId > 0) {
                    // The id must be in session before ReloadControl, because the userLink control
                    // is reloaded to show links for this item.
                    Session["userLinkItemId"] = recId;
                    ((IControlBase)this.FindControl("userLink")).ReloadControl();

                    // Opens the modal whose element id is "modUserLinks" plus the surface name;
                    // the script key keeps it to one registration per request.
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myModalUserLink", "$('#modUserLinks" + this.SurfaceApp.name + "').modal();", true);
                }
            }
        }
        catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkUserLinkChild_Click(object sender, EventArgs e) {
        try {
            if (sender.GetType() == typeof(LinkButton)) {
                // Child rows nest the link one level shallower than the main grid, so only a
                // single Parent is taken here.
                RepeaterItem rptRow = (RepeaterItem)((LinkButton)sender).Parent;
                int recId = int.Parse(((LinkButton)sender).CommandArgument);

                if (recId > 0) {
                    Session["userLinkItemId"] = recId;
                    ((IControlBase)this.FindControl("userLink")).ReloadControl();

                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myModalUserLink", "$('#modUserLinks" + this.SurfaceApp.name + "').modal();", true);
                }
            }
        }
        catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnViewEdit_Click(object sender, EventArgs e) {
        try {
            if (sender.GetType() == typeof(LinkButton)) {
                LinkButton btnView = (LinkButton)sender;

                int recId = int.Parse(((LinkButton)sender).CommandArgument);
                if (recId > 0 && this.SurfaceApp != null) {
                    // Looks up the clicked item; each match fills a parcel with the current parent
                    // and child ids and sends the browser to the form view of that item.
                    foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", recId.ToString(), "", "pal_", false)) {
                        oSurfaceControlParcel sh = new oSurfaceControlParcel();
                        // childAppName is only written for child surfaces, so the form knows which
                        // child surface to open.
                        if (this.IsChildSurface) Session["childAppName"] = this.SurfaceApp.name;
                        sh.SurfaceApp = this.SurfaceApp;
                        sh.SurfaceAppItem = surfaceItem;
                        sh.ParentSurfaceId = this.ParentSurfaceId;
                        sh.ParentSurfaceItemId = this.ParentSurfaceItemId;
                        sh.ChildParentSurfaceId = this.ChildParentSurfaceId;
                        sh.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                        sh.IsChildSurface = this.IsChildSurface;
                        sh.IsSubChildSurface = this.IsSubChildSurface;
                        sh.IsClone = this.IsClone;
                        Session["SurfaceControlParcel"] = sh;
                        // Splitting on '?' removes any existing query string before appending
                        // mode=form.
                        Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0] + "?mode=form", false);
                    }
                }
            }

            // This still runs after a redirect has been queued, because the redirect above does
            // not end the request.
            upSurface.Update();
        }
        catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkRemove_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int recId = int.Parse(((LinkButton)sender).CommandArgument);

                // Finds the fields named "ParentSurfaceItemId", the field that links a child item
                // to its parent.
                foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", "ParentSurfaceItemId", "", "pal_", false))
                {
                    // The column list and value list are paired by position after splitting on
                    // commas: surfaceFieldID = sf.recId and surfaceFieldValueNum = recId, which
                    // gives the field data of items whose parent is the removed item.
                    foreach (oSurfaceFieldData sfd in xData.GetTypedByCriteriaSpecific("recId",
                        typeof(oSurfaceFieldData),
                        "surfaceFieldID,surfaceFieldValueNum",
                        sf.recId + "," + recId.ToString(),
                        "",
                        "pal_",
                        false))
                    {
                        foreach (oSurfaceItem su in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", sfd.surfaceItemId.ToString(), "", "pal_", false))
                        {
                            // Items are soft-deleted by setting isDeleted and updating the row,
                            // not removed; only the direct children found through this one field
                            // are marked.
                            su.isDeleted = true;
                            xData.UpdateTyped("recId", su.recId.ToString(), typeof(oSurfaceItem), su, "pal_", false);
                        }
                    }
                }

                // After its children, the removed item itself is marked deleted the same way.
                foreach (oSurfaceItem si in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", recId.ToString(), "", "pal_", false))
                {
                    si.isDeleted = true;
                    xData.UpdateTyped("recId", si.recId.ToString(), typeof(oSurfaceItem), si, "pal_", false);
                }
            }
        }
        catch(Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        try
        {
            // Clearing the item, its id and the grid edit type first means the page no longer
            // points at the record being left.
            this.SurfaceAppItem = null;
            this.SurfaceAppItemId = 0;
            this.SurfaceAppGridEditTypeId = 0;

            // A child surface cancels back to its parent item, so the parent item and then its
            // surface are loaded.
            if (this.IsChildSurface)
            {
                foreach (oSurfaceItem si in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", this.ParentSurfaceItemId.ToString(), "", "pal_", false))
                {
                    foreach (oSurface s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", si.surfaceId.ToString(), "", "pal_", false))
                    {
                        oSurfaceControlParcel sh = new oSurfaceControlParcel();
                        sh.SurfaceApp = s;
                        sh.SurfaceAppItem = si;
                        // A sub-child moves up one level: its ChildParent ids become the parent
                        // ids and it stays a child surface; a plain child returns to a top-level
                        // surface with all parent ids zeroed.
                        if (this.IsSubChildSurface)
                        {
                            sh.ParentSurfaceId = this.ChildParentSurfaceId;
                            sh.ParentSurfaceItemId = this.ChildParentSurfaceItemId;
                            sh.ChildParentSurfaceId = 0;
                            sh.ChildParentSurfaceItemId = 0;
                            sh.IsChildSurface = true;
                            sh.IsSubChildSurface = false;
                            sh.IsClone = false;
                            sh.IsView = this.IsFromView;
                        }
                        else
                        {
                            sh.ParentSurfaceId = 0;
                            sh.ParentSurfaceItemId = 0;
                            sh.ChildParentSurfaceId = 0;
                            sh.ChildParentSurfaceItemId = 0;
                            sh.IsChildSurface = false;
                            sh.IsSubChildSurface = false;
                            sh.IsClone = false;
                            sh.IsView = this.IsFromView;
                        }
                        Session["SurfaceControlParcel"] = sh;
                        Session["childAppName"] = s.name;
                        // The mode follows IsFromView, so cancelling returns to the view or the
                        // form that the user came from.
                        Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0] + "?mode=" + (this.IsFromView ? "view" : "form"), false);
                        // Both breaks keep only the first matching surface and parent item, so at
                        // most one redirect is queued.
                        break;
                    }

                    break;
                }
            }
            else
            {
                // A top-level surface is reopened with a new empty item, which returns it to its
                // list without a selected record.
                oSurfaceControlParcel sh = new oSurfaceControlParcel();
                sh.SurfaceApp = this.SurfaceApp;
                sh.SurfaceAppItem = new oSurfaceItem();
                sh.ParentSurfaceId = this.ParentSurfaceId;
                sh.ParentSurfaceItemId = this.ParentSurfaceItemId;
                sh.ChildParentSurfaceId = this.ChildParentSurfaceId;
                sh.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                sh.IsChildSurface = this.IsChildSurface;
                sh.IsSubChildSurface = this.IsSubChildSurface;
                sh.IsClone = this.IsClone;
                Session["SurfaceControlParcel"] = sh;
                Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0], false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkSaveRow_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem rptRow = (RepeaterItem)((LinkButton)sender).Parent.Parent;

                oSurfaceItem surfaceItem = new oSurfaceItem();
                ArrayList valueArray = new ArrayList();

                if (this.SurfaceApp != null)
                {
                    // Edit type 3 saves the whole grid at once from the repeater holding this row;
                    // any other type saves the single row.
                    if (this.SurfaceAppGridEditTypeId == 3)
                        SaveSurfaceGrid((Repeater)rptRow.Parent, this.SurfaceApp.recId, 0);
                    else
                    {
                        oSurface s = this.SurfaceApp;
                        if (this.SurfaceAppItem != null)
                        {
                            surfaceItem = this.SurfaceAppItem;
                            // save surface item detail
                            SaveSurfaceRow(ref surfaceItem, ref valueArray, rptRow);

                            // Field values are written only when the item update reports success,
                            // and only then does the row leave edit mode.
                            if (xData.UpdateTyped("recId", surfaceItem.recId.ToString(), typeof(oSurfaceItem), surfaceItem, "pal_", false))
                            {
                                xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), valueArray, "pal_", false);

                                this.SurfaceAppItem = surfaceItem;
                                this.SurfaceAppItemId = surfaceItem.recId;

                                ToggleRowEdit(surfaceItem.recId, surfaceItem, false, rptRow);
                            }
                        }
                    }

                    // Keeps the active grid tab selected after the row is rebuilt.
                    if (rptRow.Parent != null && rptRow.Parent.GetType() == typeof(Repeater))
                        KeepSelectedGridTab((Repeater)rptRow.Parent);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkCancel_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // In edit type 3 the whole grid is in edit mode, so a per-row cancel does nothing.
                if (this.SurfaceAppGridEditTypeId != 3)
                {
                    RepeaterItem rptRow = (RepeaterItem)((LinkButton)sender).Parent.Parent;

                    oSurfaceItem surfaceItem = new oSurfaceItem();
                    ArrayList valueArray = new ArrayList();

                    if (this.SurfaceApp != null)
                    {
                        oSurface s = this.SurfaceApp;
                        if (this.SurfaceAppItem != null)
                        {
                            surfaceItem = this.SurfaceAppItem;

                            // Leaves edit mode without saving, which shows the stored values
                            // again.
                            ToggleRowEdit(surfaceItem.recId, surfaceItem, false, rptRow);
                        }
                    }
                    if (rptRow.Parent.GetType() == typeof(Repeater))
                        KeepSelectedGridTab((Repeater)rptRow.Parent);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void ddlCompare_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            DropDownList ddlCompare = (DropDownList)sender;
            // The compare slot index is the single character after the first '_' in the dropdown
            // ID, e.g. "ddlCompare_2" gives 2, so only one-digit indexes are read.
            int indxCompare = Convert.ToInt32(ddlCompare.ID.Substring(ddlCompare.ID.IndexOf('_') + 1, 1));
            string compareSurfaceId = ddlCompare.SelectedValue;
            string fieldName = "";

            // Removing every "__" shortens the ID by 2 per occurrence, so a difference above 2
            // means at least two occurrences; e.g. "ddlCompare_1__a__Dob" loses 4 characters and
            // gives fieldName "Dob", while a single "__" leaves fieldName empty.
            if ((ddlCompare.ID.Length - ddlCompare.ID.Replace("__", "").Length) > 2)
                fieldName = ddlCompare.ID.Substring(ddlCompare.ID.LastIndexOf("__") + 2);

            // Only the first item with the chosen id is shown in that compare slot.
            foreach (oSurfaceItem si in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", compareSurfaceId, "", "pal_", false))
            {
                PopulateSurfaceCompareView(si, indxCompare, fieldName);
                break;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnCancelWizzard_Click(object sender, EventArgs e)
    {
        try
        {
            this.SurfaceAppItem = null;
            this.SurfaceAppItemId = 0;
            this.SurfaceAppGridEditTypeId = 0;
            // Unlike btnCancel_Click, this also clears the active tab panel so the wizard starts
            // from its first tab.
            this.ActiveTabPanel = string.Empty;

            if (this.IsChildSurface)
            {
                foreach (oSurfaceItem si in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", this.ParentSurfaceItemId.ToString(), "", "pal_", false))
                {
                    foreach (oSurface s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", si.surfaceId.ToString(), "", "pal_", false))
                    {
                        oSurfaceControlParcel sh = new oSurfaceControlParcel();
                        sh.SurfaceApp = s;
                        sh.SurfaceAppItem = si;
                        // The parent or grandparent chain is rebuilt as in btnCancel_Click, but
                        // IsView is not set and the redirect carries no mode.
                        if (this.IsSubChildSurface)
                        {
                            sh.ParentSurfaceId = this.ChildParentSurfaceId;
                            sh.ParentSurfaceItemId = this.ChildParentSurfaceItemId;
                            sh.ChildParentSurfaceId = 0;
                            sh.ChildParentSurfaceItemId = 0;
                            sh.IsChildSurface = true;
                            sh.IsSubChildSurface = false;
                            sh.IsClone = false;
                        }
                        else
                        {
                            sh.ParentSurfaceId = 0;
                            sh.ParentSurfaceItemId = 0;
                            sh.ChildParentSurfaceId = 0;
                            sh.ChildParentSurfaceItemId = 0;
                            sh.IsChildSurface = false;
                            sh.IsSubChildSurface = false;
                            sh.IsClone = false;
                        }
                        Session["SurfaceControlParcel"] = sh;
                        Session["childAppName"] = s.name;
                        Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0], false);
                        break;
                    }

                    break;
                }
            }
            else
            {
                oSurfaceControlParcel sh = new oSurfaceControlParcel();
                sh.SurfaceApp = this.SurfaceApp;
                sh.SurfaceAppItem = new oSurfaceItem();
                sh.ParentSurfaceId = this.ParentSurfaceId;
                sh.ParentSurfaceItemId = this.ParentSurfaceItemId;
                sh.ChildParentSurfaceId = this.ChildParentSurfaceId;
                sh.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                sh.IsChildSurface = this.IsChildSurface;
                sh.IsSubChildSurface = this.IsSubChildSurface;
                sh.IsClone = this.IsClone;
                Session["SurfaceControlParcel"] = sh;
                Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0], false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnMediswitch_Click(object sender, EventArgs e)
    {
        // Opens the modal whose element id is "modMediSwitchMSV" plus the surface name.
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modMediSwitchMSV", "$('#modMediSwitchMSV" + this.SurfaceApp.name + "').modal();", true);
    }

    protected void btnDebtors_Click(object sender, EventArgs e)
    {
        if (this.SurfaceApp != null)
        {
            int recId = int.Parse(((LinkButton)sender).CommandArgument);

            oUser userItem = new oUser();
            // The session user is used when present; otherwise a blank oUser is passed on.
            if (framework_library.utils.verifySession("user"))
                userItem = (oUser)Session["user"];

            string fieldName = "";

            // Takes the name of the first active field of type 21 on this surface; fieldName stays
            // empty when there is none.
            foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", this.SurfaceApp.recId + ",21,1", "", "pal_", false))
            {
                fieldName = sf.surfaceFieldName;
                break;
            }

            Session["noteSurfaceFieldName"] = fieldName;
            // The account is built from the clicked record and this surface and handed to the
            // enquiry page through session, with loadType marking the visit as a redirect.
            Session["account"] = framework_business.xDebtors.SetAccountItem(recId, this.SurfaceApp.recId, userItem);
            Session["loadType"] = "Redirected";
            Response.Redirect("/pages/enquiry", false);
        }
    }

    protected void btnComposite_Click(object sender, EventArgs e)
    {
        if (this.SurfaceApp != null)
        {
            int recId = int.Parse(((LinkButton)sender).CommandArgument);
            string redirect = string.Empty;

            // Fields are matched by the button's own ID, and each field's contentId names a
            // canvas; when several match, the last canvas name found wins.
            foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", ((LinkButton)sender).ID, "", "pal_", false))
            {
                foreach (oCanvas c in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "recId", sf.contentId.ToString(), "", "pal_", false))
                    redirect = c.name;
            }

            // The item id is stored even when no canvas is found, but the redirect only happens
            // when a canvas name was found.
            Session["surfaceItemId"] = recId;
            if (redirect != string.Empty)
                Response.Redirect("/pages/" + redirect, false);
        }
    }

    protected void btnClose_Click(object sender, EventArgs e)
    {
        try
        {
            // Closing reopens the same surface with an empty item and the current parent chain;
            // errors here are logged with a "Master:" prefix.
            oSurfaceControlParcel sh = new oSurfaceControlParcel();
            sh.SurfaceApp = this.SurfaceApp;
            sh.SurfaceAppItem = new oSurfaceItem();
            sh.ParentSurfaceId = this.ParentSurfaceId;
            sh.ParentSurfaceItemId = this.ParentSurfaceItemId;
            sh.ChildParentSurfaceId = this.ChildParentSurfaceId;
            sh.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
            sh.IsChildSurface = this.IsChildSurface;
            sh.IsSubChildSurface = this.IsSubChildSurface;
            sh.IsClone = this.IsClone;
            Session["SurfaceControlParcel"] = sh;
            Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0], false);
        }
        catch (Exception ex)
        {
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnSales_Click(object sender, EventArgs e)
    {
        if (this.SurfaceApp != null)
        {
            // An empty CommandArgument is skipped so int.Parse is not called on it.
            if (((LinkButton)sender).CommandArgument != "")
            {
                int recId = int.Parse(((LinkButton)sender).CommandArgument);
                Session["sales"] = framework_business.xSales.SetSalesContact(recId);
                Response.Redirect("/pages/sales", false);
            }
        }
    }

    protected void lnkGridView_Click(object sender, EventArgs e)
    {
        // Unlike the close and cancel handlers, this parcel does not set the ChildParent ids or
        // IsSubChildSurface.
        oSurfaceControlParcel sh = new oSurfaceControlParcel();
        sh.SurfaceApp = this.SurfaceApp;
        sh.SurfaceAppItem = new oSurfaceItem();
        sh.ParentSurfaceId = this.ParentSurfaceId;
        sh.ParentSurfaceItemId = this.ParentSurfaceItemId;
        sh.IsChildSurface = this.IsChildSurface;
        sh.IsClone = this.IsClone;
        Session["SurfaceControlParcel"] = sh;
        Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0], false);
    }

    protected void lnkCompareView_Click(object sender, EventArgs e)
    {
        // Switches to the compare panel and swaps which of the two view links is visible.
        TogglePanels("pnlSurfaceCompare");

        lnkCompareView.Visible = false;
        lnkGridView.Visible = true;

        if (this.SurfaceApp != null)
            BindCompareDropdowns(this.SurfaceApp, "");
    }

    protected void lnkCloneCompare_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // The dropdown is found by renaming the link's ID, e.g. "lnkClone_1" becomes
                // "ddlCompare_1".
                string ddlObjIdParsed = ((LinkButton)sender).ID.Replace("lnkClone", "ddlCompare");

                if (pnlSurfaceView.FindControl(ddlObjIdParsed) != null)
                {
                    int recId = Convert.ToInt32(((DropDownList)pnlSurfaceView.FindControl(ddlObjIdParsed)).SelectedValue);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void CheckBox_FixAutoPostBack_OnPreRender(object sender, EventArgs e)
    {
        // The cast requires the checkbox to sit directly in a Panel, whose onclick then posts back
        // as the checkbox itself.
        CheckBox checkBox = (CheckBox)sender;
        ((Panel)checkBox.Parent).Attributes.Add("onclick", "javascript:setTimeout('__doPostBack(\\'" + checkBox.UniqueID + "\\',\\'\\')', 0)");
    }


    #endregion

    /// <summary>
    /// Reloads the current item into the view panel.
    /// </summary>
    protected void lnkRefresh_Click(object sender, EventArgs e)
    {
        // Published surfaces are drawn by the custom populate routine; the others use the generic
        // one.
        if (this.SurfaceApp.isPublished)
            PopulateSurfaceViewCustom(this.SurfaceAppItem, false);
        else
            PopulateSurfaceView(this.SurfaceAppItem, false);

        TogglePanels("pnlSurfaceView");
    }

    protected void surfaceButton_Click(object sender, EventArgs e)
    {
        Button button = (Button)sender;
        string id = button.ID;

        // Only the patient status button is handled; any other surface button does nothing.
        if(id == "PatientProfile_PatientStatus")
        {
            // The button's text is the state: "Status: Pending" starts a visit, and any other text
            // ends one.
            if(button.Text == "Status: Pending")
            {
                // A new visit log records the sign-in time against the current item.
                oMedicalPatientVisitLog visitLog = new oMedicalPatientVisitLog();
                visitLog.signInDate = DateTime.Now;
                visitLog.surfaceItemId = this.SurfaceAppItemId;
                xData.SaveTyped("recId", typeof(oMedicalPatientVisitLog), visitLog, "pal_", false);

                button.AddCssClass("btn-success");
                button.RemoveCssClass("btn-warning");
                button.RemoveCssClass("btn-danger");
                button.Text = "Status: In Progress";
            }
            else
            {
                // Logs are sorted newest sign-in first, so the break sets a sign-out time only on
                // the latest visit; with no log, only the button changes.
                foreach(oMedicalPatientVisitLog visitLog in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog),
                    "surfaceItemId", this.SurfaceAppItemId.ToString(), "signInDate DESC", "pal_", false))
                {
                    visitLog.signOutDate = DateTime.Now;
                    xData.UpdateTyped("recId", visitLog.recId.ToString(), typeof(oMedicalPatientVisitLog), visitLog, "pal_", false);
                    break;
                }

                // The styles and text go back to pending, so the next click starts a new visit.
                button.AddCssClass("btn-warning");
                button.RemoveCssClass("btn-success");
                button.RemoveCssClass("btn-danger");
                button.Text = "Status: Pending";
            }
        }
    }
}
