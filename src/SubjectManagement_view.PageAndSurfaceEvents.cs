/*
 * Event handlers for a surface view control that keep its state in session by handing an
 * oSurfaceControlParcel from one request to the next. On the first request Page_Load copies the
 * parcel from Session["SurfaceControlParcel"] into the control's properties, removes it from
 * session, and shows the item view. Most navigation handlers build a new parcel, store it under
 * the same key and redirect to the page URL with its query string removed, so the next first
 * request rebuilds the control from that parcel. Other handlers edit or save repeater rows, mark
 * items deleted, switch panels, open modals through startup scripts, or set session values before
 * redirecting to other pages.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

public partial class controls_surface_custom_SubjectManagement_view : ISurfaceBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // The parcel is read only on a first request; postbacks rely on the properties already
            // set.
            if (!Page.IsPostBack)
            {
                if (utils.verifySession("SurfaceControlParcel"))
                {
                    var parcel = (oSurfaceControlParcel)Session["SurfaceControlParcel"];
                    SurfaceApp = parcel.SurfaceApp;
                    SurfaceAppItem = parcel.SurfaceAppItem;
                    SurfaceAppItemId = parcel.SurfaceAppItem.recId;

                    ParentSurfaceItemId = parcel.ParentSurfaceItemId;
                    ParentSurfaceId = parcel.ParentSurfaceId;

                    ChildParentSurfaceId = parcel.ChildParentSurfaceId;
                    ChildParentSurfaceItemId = parcel.ChildParentSurfaceItemId;

                    IsChildSurface = parcel.IsChildSurface;
                    IsSubChildSurface = parcel.IsSubChildSurface;

                    IsClone = parcel.IsClone;
                    IsFromView = parcel.IsView;

                    // The parcel is removed once copied, so a later first request without a new
                    // parcel falls through to the redirect below.
                    utils.disposeSession("SurfaceControlParcel");
                }
                else
                {
                    // With no parcel the page redirects to itself without its query string, e.g.
                    // "page?mode=form" becomes "page". The redirect passes false, so the response
                    // is not ended and the return is needed to skip the rest of the method.
                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                    return;
                }
            }

            // Runs on every request, postbacks included, before the first-request branch below.
            if (SurfaceApp != null)
                PopulateSurfaceFormContentType(SurfaceApp.recId);
            

            if (!Page.IsPostBack)
            {
                btnNew.Enabled = true;
                if (SurfaceAppItem != null)
                {
                    // Published surfaces use the custom view builder and unpublished ones use the
                    // generic one; lnkRefresh_Click makes the same choice.
                    if(SurfaceApp.isPublished)
                        PopulateSurfaceViewCustom(SurfaceAppItem, false);
                    else
                        PopulateSurfaceView(SurfaceAppItem, false);
                    TogglePanels("pnlSurfaceView");
                }
                else
                {
                    // With no item yet, a parcel holding an empty oSurfaceItem is stored and the
                    // page reloads. On that next load SurfaceAppItem is not null, so the view
                    // branch above runs.
                    var parcel = new oSurfaceControlParcel();

                    parcel.SurfaceApp = SurfaceApp;
                    parcel.SurfaceAppItem = new oSurfaceItem();

                    parcel.ParentSurfaceId = ParentSurfaceId;
                    parcel.ParentSurfaceItemId = ParentSurfaceItemId;

                    parcel.ChildParentSurfaceId = ChildParentSurfaceId;
                    parcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;

                    parcel.IsChildSurface = IsChildSurface;
                    parcel.IsSubChildSurface = IsSubChildSurface;

                    parcel.IsClone = IsClone;

                    Session["SurfaceControlParcel"] = parcel;
                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception is passed to the shared handler with the method name, and the user is
            // sent to "/error"; every guarded handler in this class ends the same way.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnNew_Click(object sender, EventArgs e)
    {
        try
        {
            if (SurfaceApp != null)
                NewItem();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkEdit_Click(object sender, EventArgs e)
    {
        try
        {
            // Only LinkButton senders are handled; any other sender leaves the method with no
            // effect.
            if (sender.GetType() == typeof(LinkButton))
            {
                // The link sits one container below its repeater item, so the item is two Parent
                // steps up.
                var rowItm = (RepeaterItem)((LinkButton)sender).Parent.Parent;

                // A non-numeric CommandArgument makes int.Parse throw, which ends in the error
                // redirect; zero or negative ids are ignored.
                var itmId = int.Parse(((LinkButton)sender).CommandArgument);
                if (itmId > 0)
                {
                    EditSurface(itmId, rowItm);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkEditCompare_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // The dropdown that pairs with the link is found by swapping the ID prefix, e.g.
                // "lnkEdit_2" gives "ddlCompare_2". Null is passed as the row because the edit
                // comes from the compare panel, not from a repeater.
                var ddlCtr = ((LinkButton)sender).ID.Replace("lnkEdit", "ddlCompare");

                if (pnlSurfaceView.FindControl(ddlCtr) != null)
                {
                    var itmId = Convert.ToInt32(((DropDownList)pnlSurfaceView.FindControl(ddlCtr)).SelectedValue);
                    EditSurface(itmId, null);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkUserLink_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                var rowItm = (RepeaterItem)((LinkButton)sender).Parent.Parent;

                var itmId = int.Parse(((LinkButton)sender).CommandArgument);
                if (itmId > 0)
                {
                    // The item id is stored in session before the userLink control is reloaded.
                    Session["userLinkItemId"] = itmId;
                    ((IControlBase)FindControl("userLink")).ReloadControl();

                    // The modal's element id is "modUserLinks" followed by the surface name, e.g.
                    // a surface named "Clients" opens "#modUserLinks" + "Clients".
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myModalUserLink",
                        "$('#modUserLinks" + SurfaceApp.name + "').modal();", true);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkUserLinkChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // Unlike lnkUserLink_Click, this link sits directly inside its repeater item, so
                // the item is one Parent step up.
                var rowItm = (RepeaterItem)((LinkButton)sender).Parent;

                var itmId = int.Parse(((LinkButton)sender).CommandArgument);
                if (itmId > 0)
                {
                    Session["userLinkItemId"] = itmId;
                    ((IControlBase)FindControl("userLink")).ReloadControl();

                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myModalUserLink",
                        "$('#modUserLinks" + SurfaceApp.name + "').modal();", true);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnViewEdit_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                var lnk = (LinkButton)sender;

                var itmId = int.Parse(((LinkButton)sender).CommandArgument);
                if (itmId > 0)
                {
                    if (SurfaceApp != null)
                    {
                        // Each surface item whose recId matches gets a parcel that copies the
                        // current parent and child context, and the page redirects with
                        // "?mode=form".
                        foreach (oSurfaceItem surfaceItem in
                            xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itmId.ToString()))
                        {
                            var parcel = new oSurfaceControlParcel();

                            // For a child surface the surface name is also kept in
                            // Session["childAppName"].
                            if (IsChildSurface)
                                Session["childAppName"] = SurfaceApp.name;

                            parcel.SurfaceApp = SurfaceApp;
                            parcel.SurfaceAppItem = surfaceItem;

                            parcel.ParentSurfaceId = ParentSurfaceId;
                            parcel.ParentSurfaceItemId = ParentSurfaceItemId;

                            parcel.ChildParentSurfaceId = ChildParentSurfaceId;
                            parcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;

                            parcel.IsChildSurface = IsChildSurface;
                            parcel.IsSubChildSurface = IsSubChildSurface;

                            parcel.IsClone = IsClone;

                            Session["SurfaceControlParcel"] = parcel;
                            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                        }
                    }
                }
            }

            // The update panel is refreshed on every call that does not throw, whether or not a
            // redirect was started.
            upSurface.Update();
        }
        catch (Exception ex)
        {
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
                // Deletion is a soft delete: items get isDeleted set to true and are saved, and no
                // rows are removed.
                var itmId = int.Parse(((LinkButton)sender).CommandArgument);

                // Fields named "ParentSurfaceItemId" hold a numeric link to a parent item. Field
                // data whose value equals itmId identifies the items directly under this one, and
                // those are marked deleted first. Items further down the tree are not reached by
                // this loop.
                foreach (oSurfaceField surfaceField in
                    xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName",
                        "ParentSurfaceItemId"))
                {
                    foreach (oSurfaceFieldData surfaceFieldData in
                        xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData),
                            "surfaceFieldID,surfaceFieldValueNum", surfaceField.recId + "," + itmId))
                    {
                        foreach (oSurfaceItem surfaceItem in
                            xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId",
                                surfaceFieldData.surfaceItemId.ToString()))
                        {
                            surfaceItem.isDeleted = true;
                            xData.UpdateTyped("recId", surfaceItem.recId.ToString(), typeof(oSurfaceItem), surfaceItem);
                        }
                    }
                }

                // The selected item itself is marked deleted after its direct children.
                foreach (oSurfaceItem surfaceItem in
                    xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itmId.ToString()))
                {
                    surfaceItem.isDeleted = true;
                    xData.UpdateTyped("recId", surfaceItem.recId.ToString(), typeof(oSurfaceItem), surfaceItem);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        try
        {
            // The edit state is cleared before the parcel is built, so the redirect opens no item
            // in edit mode.
            SurfaceAppItem = null;
            SurfaceAppItemId = 0;
            SurfaceAppGridEditTypeId = 0;

            // A child surface returns to its parent. The parent item is loaded by
            // ParentSurfaceItemId, then its surface by the item's surfaceId, and only the first
            // match of each is used because of the two breaks.
            if (IsChildSurface)
            {
                foreach (oSurfaceItem surfaceItem in
                    xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", ParentSurfaceItemId.ToString()))
                {
                    foreach (oSurface surface in
                        xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceItem.surfaceId.ToString()))
                    {
                        var parcel = new oSurfaceControlParcel();

                        parcel.SurfaceApp = surface;
                        parcel.SurfaceAppItem = surfaceItem;

                        // A sub-child moves up one level: the stored child-parent ids become the
                        // parent ids, and the target is shown as a plain child surface. From a
                        // first-level child, every id is reset to zero so the parent opens as a
                        // top-level surface.
                        if (IsSubChildSurface)
                        {
                            parcel.ParentSurfaceId = ChildParentSurfaceId;
                            parcel.ParentSurfaceItemId = ChildParentSurfaceItemId;
                            parcel.ChildParentSurfaceId = 0;
                            parcel.ChildParentSurfaceItemId = 0;

                            parcel.IsChildSurface = true;
                            parcel.IsSubChildSurface = false;

                            parcel.IsClone = false;

                            parcel.IsView = IsFromView;
                        }
                        else
                        {
                            parcel.ParentSurfaceId = 0;
                            parcel.ParentSurfaceItemId = 0;
                            parcel.ChildParentSurfaceId = 0;
                            parcel.ChildParentSurfaceItemId = 0;

                            parcel.IsChildSurface = false;
                            parcel.IsSubChildSurface = false;

                            parcel.IsClone = false;

                            parcel.IsView = IsFromView;
                        }

                        Session["SurfaceControlParcel"] = parcel;

                        Session["childAppName"] = surface.name;
                        // The mode in the URL follows IsFromView, giving "?mode=view" when the
                        // child was opened from a view and "?mode=form" otherwise.
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=" + ((IsFromView) ? "view" : "form"), false);
                        break;
                    }
                    break;
                }
            }
            else
            {
                // A top-level surface reloads itself with an empty item and its current context,
                // the same way as btnClose_Click.
                var parcel = new oSurfaceControlParcel();

                parcel.SurfaceApp = SurfaceApp;
                parcel.SurfaceAppItem = new oSurfaceItem();

                parcel.ParentSurfaceId = ParentSurfaceId;
                parcel.ParentSurfaceItemId = ParentSurfaceItemId;

                parcel.ChildParentSurfaceId = ChildParentSurfaceId;
                parcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;

                parcel.IsChildSurface = IsChildSurface;
                parcel.IsSubChildSurface = IsSubChildSurface;

                parcel.IsClone = IsClone;

                Session["SurfaceControlParcel"] = parcel;
                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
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
                var rowItm = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                var surfaceItem = new oSurfaceItem();
                var surfaceFieldData = new ArrayList();

                if (SurfaceApp != null)
                {
                    // InlineGrid mode saves the whole repeater that holds the row; any other mode
                    // saves only this row.
                    if (SurfaceAppGridEditTypeId == (int)pNums.SurfaceGridEditType.InlineGrid)
                        SaveSurfaceGrid((Repeater)rowItm.Parent, SurfaceApp.recId);
                    else
                    {
                        if (SurfaceApp != null)
                        {
                            if (SurfaceAppItem != null)
                            {
                                surfaceItem = SurfaceAppItem;
                                // SaveSurfaceRow fills both the item and the list of field data
                                // through ref. The field data is written only if the item update
                                // returns true.
                                SaveSurfaceRow(ref surfaceItem, ref surfaceFieldData, rowItm);

                                if (xData.UpdateTyped("recId", surfaceItem.recId.ToString(), typeof(oSurfaceItem), surfaceItem))
                                {
                                    xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), surfaceFieldData);

                                    // After a successful save the stored item and its id are
                                    // refreshed, and the row leaves edit mode.
                                    SurfaceAppItem = surfaceItem;
                                    SurfaceAppItemId = surfaceItem.recId;
                                    ToggleRowEdit(surfaceItem.recId, surfaceItem, false, rowItm);
                                }
                            }
                        }
                    }

                    // The row's repeater is passed on so the selected grid tab stays selected
                    // after the postback.
                    if (rowItm.Parent != null && rowItm.Parent.GetType() == typeof(Repeater))
                        KeepSelectedGridTab((Repeater)rowItm.Parent);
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
                // In InlineGrid mode there is no single-row edit to undo, so the click does
                // nothing.
                if (SurfaceAppGridEditTypeId != (int)pNums.SurfaceGridEditType.InlineGrid)
                {
                    // Like the save link, the cancel link sits one container below the repeater item.
                    var rowItm = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                    var surfaceItem = new oSurfaceItem();

                    if (SurfaceApp != null)
                    {
                        if (SurfaceAppItem != null)
                        {
                            surfaceItem = SurfaceAppItem;
                            ToggleRowEdit(surfaceItem.recId, surfaceItem, false, rowItm);
                        }
                    }

                    // Unlike lnkSaveRow_Click, the parent is not checked for null before its type
                    // is read.
                    if (rowItm.Parent.GetType() == typeof(Repeater))
                        KeepSelectedGridTab((Repeater)rowItm.Parent);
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
            var ddlSel = (DropDownList)sender;
            // The column number is the single character after the first '_', e.g.
            // "ddlCompare_2__x__pnlA" gives 2, so the ID must carry a one-digit column number
            // there. A non-digit makes Convert throw.
            var colNum = Convert.ToInt32(ddlSel.ID.Substring(ddlSel.ID.IndexOf('_') + 1, 1));
            var selVal = ddlSel.SelectedValue;
            var parentSurfaceField = "";

            // Each "__" removed shortens the ID by 2, so a difference above 2 means at least two
            // "__" separators. With one "__", parentSurfaceField stays empty. For "ddlCompare_2__x__pnlA",
            // parentSurfaceField becomes "pnlA".
            if (ddlSel.ID.Length - ddlSel.ID.Replace("__", "").Length > 2)
                parentSurfaceField = ddlSel.ID.Substring(ddlSel.ID.LastIndexOf("__") + 2);

            foreach (oSurfaceItem surfaceItem in
                xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", selVal))
            {
                PopulateSurfaceCompareView(surfaceItem, colNum, parentSurfaceField);
                break; //selected surface item should be unique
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
            // Works like btnCancel_Click but also clears ActiveTabPanel, redirects without a mode
            // in the URL, and does not set IsView on the parcel.
            SurfaceAppItem = null;
            SurfaceAppItemId = 0;
            SurfaceAppGridEditTypeId = 0;
            ActiveTabPanel = string.Empty;

            if (IsChildSurface)
            {
                foreach (oSurfaceItem surfaceItem in
                    xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", ParentSurfaceItemId.ToString()))
                {
                    foreach (oSurface surface in
                        xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceItem.surfaceId.ToString()))
                    {
                        var parcel = new oSurfaceControlParcel();

                        parcel.SurfaceApp = surface;
                        parcel.SurfaceAppItem = surfaceItem;

                        if (IsSubChildSurface)
                        {
                            parcel.ParentSurfaceId = ChildParentSurfaceId;
                            parcel.ParentSurfaceItemId = ChildParentSurfaceItemId;
                            parcel.ChildParentSurfaceId = 0;
                            parcel.ChildParentSurfaceItemId = 0;

                            parcel.IsChildSurface = true;
                            parcel.IsSubChildSurface = false;

                            parcel.IsClone = false;
                        }
                        else
                        {
                            parcel.ParentSurfaceId = 0;
                            parcel.ParentSurfaceItemId = 0;
                            parcel.ChildParentSurfaceId = 0;
                            parcel.ChildParentSurfaceItemId = 0;

                            parcel.IsChildSurface = false;
                            parcel.IsSubChildSurface = false;

                            parcel.IsClone = false;
                        }

                        Session["SurfaceControlParcel"] = parcel;
                        Session["childAppName"] = surface.name;
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                        break;
                    }
                    break;
                }
            }
            else
            {
                var parcel = new oSurfaceControlParcel();

                parcel.SurfaceApp = SurfaceApp;
                parcel.SurfaceAppItem = new oSurfaceItem();

                parcel.ParentSurfaceId = ParentSurfaceId;
                parcel.ParentSurfaceItemId = ParentSurfaceItemId;

                parcel.ChildParentSurfaceId = ChildParentSurfaceId;
                parcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;

                parcel.IsChildSurface = IsChildSurface;
                parcel.IsSubChildSurface = IsSubChildSurface;

                parcel.IsClone = IsClone;

                Session["SurfaceControlParcel"] = parcel;
                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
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
        // Opens the modal whose element id is "modMediSwitchMSV" followed by the surface name.
        // SurfaceApp is not checked for null here.
        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "modMediSwitchMSV",
                        "$('#modMediSwitchMSV" + SurfaceApp.name + "').modal();", true);
    }

    protected void btnDebtors_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            var userObj = new oUser();
            var patId = int.Parse(((LinkButton)sender).CommandArgument);

            // If there is no user in session, a new empty oUser is passed to SetAccountItem.
            if (utils.verifySession("user"))
                userObj = (oUser)Session["user"];

            var fldBal = "";

            // Takes the name of the first active field of type SubjectBalance on this surface. If
            // there is none, an empty string is stored as the note field name.
            foreach (oSurfaceField surfaceField in
                xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)_surfaceFieldType.SubjectBalance + ",1"))
            {
                fldBal = surfaceField.surfaceFieldName;
                break;
            }

            Session["noteSurfaceFieldName"] = fldBal;
            // The account, the note field name and a "Redirected" load type are placed in session
            // before redirecting to the enquiry page.
            Session["account"] = xDebtors.SetAccountItem(patId, SurfaceApp.recId, userObj);
            Session["loadType"] = "Redirected";
            Response.Redirect("/pages/enquiry", false);
        }
    }

    protected void btnComposite_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            var itmId = int.Parse(((LinkButton)sender).CommandArgument);


            var canName = string.Empty;

            // The button's ID is also a surface field name; that field's contentId points to a
            // canvas. If several canvases match, the last one's name is kept.
            foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", ((LinkButton)sender).ID))
            {
                foreach (oCanvas canvas in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "recId", surfaceField.contentId.ToString()))
                    canName = canvas.name;
            }

            // The item id is stored even when no canvas is found. The redirect to "/pages/" plus
            // the canvas name happens only when a name was found.
            Session["surfaceItemId"] = itmId;

            if (canName != string.Empty)
                Response.Redirect("/pages/" + canName, false);
        }
    }

    protected void btnClose_Click(object sender, EventArgs e)
    {
        try
        {
            var parcel = new oSurfaceControlParcel();

            parcel.SurfaceApp = SurfaceApp;
            parcel.SurfaceAppItem = new oSurfaceItem();

            parcel.ParentSurfaceId = ParentSurfaceId;
            parcel.ParentSurfaceItemId = ParentSurfaceItemId;

            parcel.ChildParentSurfaceId = ChildParentSurfaceId;
            parcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;

            parcel.IsChildSurface = IsChildSurface;
            parcel.IsSubChildSurface = IsSubChildSurface;

            parcel.IsClone = IsClone;

            Session["SurfaceControlParcel"] = parcel;
            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
        }
        catch (Exception ex)
        {
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnSales_Click(object sender, EventArgs e)
    {
        // An empty CommandArgument is skipped here, so int.Parse only sees a non-empty value,
        // though a non-numeric one would still throw.
        if (SurfaceApp != null && ((LinkButton)sender).CommandArgument != "")
        {
            var ctcId = int.Parse(((LinkButton)sender).CommandArgument);
            Session["sales"] = xSales.SetSalesContact(ctcId);
            Response.Redirect("/pages/sales", false);
        }
    }

    protected void lnkGridView_Click(object sender, EventArgs e)
    {
        // Reloads the current surface with an empty item. Only the parent ids and the child and
        // clone flags are copied into this parcel.
        var parcel = new oSurfaceControlParcel();

        parcel.SurfaceApp = SurfaceApp;
        parcel.SurfaceAppItem = new oSurfaceItem();

        parcel.ParentSurfaceId = ParentSurfaceId;
        parcel.ParentSurfaceItemId = ParentSurfaceItemId;

        parcel.IsChildSurface = IsChildSurface;
        parcel.IsClone = IsClone;

        Session["SurfaceControlParcel"] = parcel;
        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
    }

    protected void lnkCompareView_Click(object sender, EventArgs e)
    {
        // Shows the compare panel and swaps which of the two view links is visible, then fills the
        // compare dropdowns for the current surface.
        TogglePanels("pnlSurfaceCompare");
        lnkCompareView.Visible = false;
        lnkGridView.Visible = true;

        if (SurfaceApp != null)
            BindCompareDropdowns(SurfaceApp, "");
    }

    protected void lnkCloneCompare_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // Finds the dropdown paired with the clone link by swapping the ID prefix, e.g.
                // "lnkClone_1" gives "ddlCompare_1".
                var ddlCtr = ((LinkButton)sender).ID.Replace("lnkClone", "ddlCompare");

                if (pnlSurfaceView.FindControl(ddlCtr) != null)
                {
                    var itmId = Convert.ToInt32(((DropDownList)pnlSurfaceView.FindControl(ddlCtr)).SelectedValue);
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
        // A click anywhere on the checkbox's parent Panel posts back as the checkbox, using its
        // UniqueID. setTimeout with 0 delays the postback until the current click has been
        // handled. The parent must be a Panel, or the cast throws.
        var chkCtr = (CheckBox)sender;
        ((Panel)chkCtr.Parent).Attributes.Add("onclick", "javascript:setTimeout('__doPostBack(\\'" + chkCtr.UniqueID + "\\',\\'\\')', 0)");
    }

    protected void lnkRefresh_Click(object sender, EventArgs e)
    {
        // Rebuilds the item view the same way as the first-request branch of Page_Load; SurfaceApp
        // and SurfaceAppItem are not checked for null here.
        if (SurfaceApp.isPublished)
            PopulateSurfaceViewCustom(SurfaceAppItem, false);
        else
            PopulateSurfaceView(SurfaceAppItem, false);
        TogglePanels("pnlSurfaceView");
    }


    protected void surfaceButton_Click(object sender, EventArgs e)
    {
        var btn = (Button)sender;
        var id = btn.ID;

        // Only the patient status button is handled; clicks from any other surface button do
        // nothing.
        if (id == "PatientProfile_PatientStatus")
        {
            // The button's text holds the state. "Status: Pending" starts a visit: a log is saved
            // with the sign-in time and the button turns green. Any other text ends the visit and
            // sets the button back to pending.
            if (btn.Text == "Status: Pending")
            {
                var log = new oMedicalPatientVisitLog();
                log.signInDate = DateTime.Now;
                log.surfaceItemId = SurfaceAppItemId;

                xData.SaveTyped("recId", typeof(oMedicalPatientVisitLog), log);

                btn.AddCssClass("btn-success");
                btn.RemoveCssClass("btn-warning");
                btn.RemoveCssClass("btn-danger");
                btn.Text = "Status: In Progress";
            }
            else
            {
                // Logs are read newest sign-in first, and only the first is given a sign-out time,
                // so only the most recent visit is closed. If no log exists, only the button
                // changes.
                foreach (oMedicalPatientVisitLog log in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", SurfaceAppItemId.ToString(), "signInDate DESC"))
                {
                    log.signOutDate = DateTime.Now;
                    xData.UpdateTyped("recId", log.recId.ToString(), typeof(oMedicalPatientVisitLog), log);
                    break;
                }

                btn.AddCssClass("btn-warning");
                btn.RemoveCssClass("btn-success");
                btn.RemoveCssClass("btn-danger");
                btn.Text = "Status: Pending";
            }
        }
    }
}
