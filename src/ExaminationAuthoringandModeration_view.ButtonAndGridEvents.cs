/*
 * Handles the postbacks of a surface view: buttons that leave or reopen the current record, inline
 * grid row save and cancel, compare-view dropdowns and panel switches, creating child records, and
 * header/footer column visibility in child grids. Navigation works by building an
 * oSurfaceControlParcel that names the surface, item and parent chain to show next. The parcel is
 * stored in Session["SurfaceControlParcel"], and the page then redirects to its own URL with the
 * query string removed, sometimes adding a mode, so the next request reads the parcel. Nesting is
 * tracked in two slots, ParentSurfaceId/ItemId and ChildParentSurfaceId/ItemId. Going back a level
 * moves the ChildParent values into the Parent slots, and opening a child moves them the other
 * way. Most handlers send exceptions to exception.HandleException and then redirect to /error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using System.Collections;
using System.Reflection;
using framework_business;
using framework_library;
using System.IO;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_view : ISurfaceBase
{
    /// <summary>
    /// Clears the current item and edit mode, then redirects. A child surface goes back to its
    /// parent record. Any other surface reopens on an empty item with the same parent links. Every
    /// redirect here passes false as the second argument, so the response is not ended and the rest
    /// of the handler still runs.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        try
        {
            // These are reset before any lookup, so they stay cleared even when the parent lookup
            // below finds nothing and no redirect happens.
            SurfaceAppItem = null;
            SurfaceAppItemId = 0;
            SurfaceAppGridEditTypeId = 0;

            if (IsChildSurface)
            {
                string whereParent = string.Empty;
                // Loads the parent item by ParentSurfaceItemId, then that item's surface. The
                // breaks below mean only the first match of each is used. If either lookup is
                // empty, no parcel is stored and the user stays on the page with the item cleared.
                foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", ParentSurfaceItemId.ToString(), "", "pal_", false))
                {
                    foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceItem.surfaceId.ToString(), "", "pal_", false))
                    {
                        oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();

                        surfaceControlParcel.SurfaceApp = surface;
                        surfaceControlParcel.SurfaceAppItem = surfaceItem;

                        // A sub-child's parent is itself a child, so that parent's own parent,
                        // held in the ChildParent slots, moves up one slot. For example,
                        // ChildParentSurfaceId 5 and ChildParentSurfaceItemId 90 become
                        // ParentSurfaceId 5 and ParentSurfaceItemId 90, with IsChildSurface true
                        // and the grandparent slots zeroed.
                        if (IsSubChildSurface)
                        {
                            surfaceControlParcel.ParentSurfaceId = ChildParentSurfaceId;
                            surfaceControlParcel.ParentSurfaceItemId = ChildParentSurfaceItemId;
                            surfaceControlParcel.ChildParentSurfaceId = 0;
                            surfaceControlParcel.ChildParentSurfaceItemId = 0;
                            surfaceControlParcel.IsChildSurface = true;
                            surfaceControlParcel.IsSubChildSurface = false;
                            surfaceControlParcel.IsClone = false;
                            surfaceControlParcel.IsView = IsFromView;
                        }
                        else
                        {
                            // The parent being returned to is top level, so every parent link is
                            // zeroed and it opens as an ordinary surface.
                            surfaceControlParcel.ParentSurfaceId = 0;
                            surfaceControlParcel.ParentSurfaceItemId = 0;
                            surfaceControlParcel.ChildParentSurfaceId = 0;
                            surfaceControlParcel.ChildParentSurfaceItemId = 0;
                            surfaceControlParcel.IsChildSurface = false;
                            surfaceControlParcel.IsSubChildSurface = false;
                            surfaceControlParcel.IsClone = false;
                            surfaceControlParcel.IsView = IsFromView;
                        }

                        Session["SurfaceControlParcel"] = surfaceControlParcel;
                        // Records the name of the surface being opened, next to the parcel.
                        Session["childAppName"] = surface.name;
                        // Split('?')[0] keeps the URL up to the first '?'. The mode is chosen from
                        // IsFromView, so the parent opens in the same view or form mode the user
                        // left from.
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=" + (IsFromView ? "view" : "form"), false);
                        break;
                    }
                    break;
                }
            }
            else
            {
                // Not a child: the same surface reopens on a new, empty oSurfaceItem, keeping the
                // current parent links and clone flag. No mode is added to the URL.
                oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();

                surfaceControlParcel.SurfaceApp = SurfaceApp;
                surfaceControlParcel.SurfaceAppItem = new oSurfaceItem();
                surfaceControlParcel.ParentSurfaceId = ParentSurfaceId;
                surfaceControlParcel.ParentSurfaceItemId = ParentSurfaceItemId;
                surfaceControlParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                surfaceControlParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                surfaceControlParcel.IsChildSurface = IsChildSurface;
                surfaceControlParcel.IsSubChildSurface = IsSubChildSurface;
                surfaceControlParcel.IsClone = IsClone;

                Session["SurfaceControlParcel"] = surfaceControlParcel;
                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
            }
        }
        catch (Exception ex)
        {
            // Logs the failure with the session user, then sends the browser to the error page.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Saves an inline-edited grid row. In GridOnly mode the whole repeater is saved through
    /// SaveSurfaceGrid with item id 0. Otherwise SaveSurfaceRow fills the current item and its
    /// field data from the row, both are written, and the row goes back to read mode.
    /// </summary>
    protected void lnkSaveRow_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // The link sits in a container that is the direct child of the RepeaterItem, hence
                // Parent.Parent. Any other nesting makes this cast throw, and the error page
                // follows.
                RepeaterItem oRow = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                oSurfaceItem surfaceItem = new oSurfaceItem();
                ArrayList surfaceFieldData = new ArrayList();

                if (SurfaceApp != null)
                {
                    if (SurfaceAppGridEditTypeId == (int)xEnums.oGridEditType.GridOnly)
                    {
                        // oRow.Parent is the Repeater that holds every row, so all rows are saved
                        // together.
                        SaveSurfaceGrid((Repeater)oRow.Parent, SurfaceApp.recId, 0);
                    }
                    else
                    {
                        if (SurfaceApp != null && SurfaceAppItem != null)
                        {
                            surfaceItem = SurfaceAppItem;
                            SaveSurfaceRow(ref surfaceItem, ref surfaceFieldData, oRow);

                            // Field data is written only after the item update succeeds. If
                            // UpdateTyped returns false, the stored state is left alone and the
                            // row stays in edit mode.
                            if (xData.UpdateTyped("recId", surfaceItem.recId.ToString(), typeof(oSurfaceItem), surfaceItem, "pal_", false))
                            {
                                xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), surfaceFieldData, "pal_", false);
                                SurfaceAppItem = surfaceItem;
                                SurfaceAppItemId = surfaceItem.recId;
                                ToggleRowEdit(surfaceItem.recId, surfaceItem, false, oRow);
                            }
                        }
                    }

                    // Runs after either save path so the tab holding this grid is still the
                    // selected one after the postback.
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
    /// Throws away inline edits by redrawing the current item in read mode; nothing is written. In
    /// GridOnly mode the handler does nothing.
    /// </summary>
    protected void lnkCancel_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton) && SurfaceAppGridEditTypeId != (int)xEnums.oGridEditType.GridOnly)
            {
                // Like the save link, the cancel link sits one container below the repeater item.
                RepeaterItem oRow = (RepeaterItem)((LinkButton)sender).Parent.Parent;
                oSurfaceItem surfaceItem = new oSurfaceItem();
                ArrayList surfaceFieldData = new ArrayList();

                if (SurfaceApp != null)
                {
                    if (SurfaceApp != null && SurfaceAppItem != null)
                    {             
                        surfaceItem = SurfaceAppItem;
                        ToggleRowEdit(surfaceItem.recId, surfaceItem, false, oRow);
                    }
                }

                // Keeps the grid's tab selected, as the save handler does.
                if (oRow.Parent.GetType() == typeof(Repeater))
                    KeepSelectedGridTab((Repeater)oRow.Parent);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Refreshes one column of the compare view with the item picked in a dropdown. The column is
    /// the single character right after the first underscore of the dropdown's ID, so only one
    /// digit is read. A non-digit there throws, and the error page follows.
    /// </summary>
    protected void ddlCompare_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            DropDownList ddl = (DropDownList)sender;

            int position = Convert.ToInt32(ddl.ID.Substring(ddl.ID.IndexOf('_') + 1, 1));
            string selectedValue = ddl.SelectedValue;
            string childSurfaceId = "";
            // Each "__" removed shortens the ID by 2, so a difference above 2 means at least two
            // "__" separators. In that case the child surface id is the text after the last one.
            // With an ID shaped like "ddlCompare_1__x__17", the position is 1 and the child id is
            // "17".
            if (ddl.ID.Length - ddl.ID.Replace("__", "").Length > 2)
                childSurfaceId = ddl.ID.Substring(ddl.ID.LastIndexOf("__") + 2);

            // Only the first matching item is shown. If the selected value matches no item, the
            // column is left as it is.
            foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", selectedValue, "", "pal_", false))
            {
                PopulateSurfaceCompareView(surfaceItem, position, childSurfaceId);
                break;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Works like btnCancel_Click but also clears ActiveTabPanel, so the next page opens without a
    /// remembered tab. The redirect never adds a mode, and IsView is not set on the parcel.
    /// </summary>
    protected void btnCancelWizzard_Click(object sender, EventArgs e)
    {
        try
        {
            SurfaceAppItem = null;
            SurfaceAppItemId = 0;
            SurfaceAppGridEditTypeId = 0;
            ActiveTabPanel = string.Empty;

            if (IsChildSurface)
            {
                string whereParent = string.Empty;
                foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", ParentSurfaceItemId.ToString(), "", "pal_", false))
                {
                    foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceItem.surfaceId.ToString(), "", "pal_", false))
                    {
                        oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();

                        surfaceControlParcel.SurfaceApp = surface;
                        surfaceControlParcel.SurfaceAppItem = surfaceItem;

                        if (IsSubChildSurface)
                        {
                            surfaceControlParcel.ParentSurfaceId = ChildParentSurfaceId;
                            surfaceControlParcel.ParentSurfaceItemId = ChildParentSurfaceItemId;
                            surfaceControlParcel.ChildParentSurfaceId = 0;
                            surfaceControlParcel.ChildParentSurfaceItemId = 0;
                            surfaceControlParcel.IsChildSurface = true;
                            surfaceControlParcel.IsSubChildSurface = false;
                            surfaceControlParcel.IsClone = false;
                        }
                        else
                        {
                            surfaceControlParcel.ParentSurfaceId = 0;
                            surfaceControlParcel.ParentSurfaceItemId = 0;
                            surfaceControlParcel.ChildParentSurfaceId = 0;
                            surfaceControlParcel.ChildParentSurfaceItemId = 0;
                            surfaceControlParcel.IsChildSurface = false;
                            surfaceControlParcel.IsSubChildSurface = false;
                            surfaceControlParcel.IsClone = false;
                        }

                        Session["SurfaceControlParcel"] = surfaceControlParcel;
                        Session["childAppName"] = surface.name;
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                        break;
                    }
                    break;
                }
            }
            else
            {
                oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();

                surfaceControlParcel.SurfaceApp = SurfaceApp;
                surfaceControlParcel.SurfaceAppItem = new oSurfaceItem();
                surfaceControlParcel.ParentSurfaceId = ParentSurfaceId;
                surfaceControlParcel.ParentSurfaceItemId = ParentSurfaceItemId;
                surfaceControlParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                surfaceControlParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                surfaceControlParcel.IsChildSurface = IsChildSurface;
                surfaceControlParcel.IsSubChildSurface = IsSubChildSurface;
                surfaceControlParcel.IsClone = IsClone;

                Session["SurfaceControlParcel"] = surfaceControlParcel;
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
        // Opens the modal whose element id is "modMediSwitchMSV" followed by the surface name,
        // using jQuery's modal() from a startup script. SurfaceApp must be set, because this
        // handler has no null check or catch.
        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "modMediSwitchMSV", "$('#modMediSwitchMSV" + SurfaceApp.name + "').modal();", true);
    }

    /// <summary>
    /// Opens the enquiry page for the account whose id is the link's CommandArgument. int.Parse
    /// throws on an empty or non-numeric argument, and this handler has no catch.
    /// </summary>
    protected void btnDebtors_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            int selectedValue = int.Parse(((LinkButton)sender).CommandArgument);
            oUser user = new oUser();

            // Falls back to a blank oUser when the session has no user.
            if (utils.verifySession("user"))
                user = (oUser)Session["user"];

            string fieldName = "";
            // Takes the first active field of the DebtorsNoteGrid type on this surface. If there
            // is none, an empty name is stored in the session.
            foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)xEnums.oSurfaceFieldType.DebtorsNoteGrid + "," + "1", "", "pal_", false))
            {
                fieldName = surfaceField.surfaceFieldName;
                break;
            }

            Session["noteSurfaceFieldName"] = fieldName;
            Session["account"] = xDebtors.SetAccountItem(selectedValue, SurfaceApp.recId, user);
            Session["loadType"] = "Redirected";
            Response.Redirect("/pages/enquiry", false);
        }
    }

    /// <summary>
    /// Opens the canvas page tied to the clicked link. The link's ID is treated as a surface field
    /// name, and that field's contentId points to the canvas. The inner loop has no break, so when
    /// several canvases match, the last one read wins.
    /// </summary>
    protected void btnComposite_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            int selectedValue = int.Parse(((LinkButton)sender).CommandArgument);
            string canvasName = string.Empty;

            foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", ((LinkButton)sender).ID, "", "pal_", false))
            {
                foreach (oCanvas canvas in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "recId", surfaceField.contentId.ToString(), "", "pal_", false))
                    canvasName = canvas.name;
            }

            // The item id is stored even when no canvas is found, but the redirect happens only
            // when a canvas name was found.
            Session["surfaceItemId"] = selectedValue;

            if (canvasName != string.Empty)
                Response.Redirect("/pages/" + canvasName, false);
        }
    }

    /// <summary>
    /// Reopens the same surface on an empty item with every current parent link and flag. Unlike
    /// the cancel handlers, it does not clear SurfaceAppItem or the edit mode first.
    /// </summary>
    protected void btnClose_Click(object sender, EventArgs e)
    {
        try
        {
            oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();

            surfaceControlParcel.SurfaceApp = SurfaceApp;
            surfaceControlParcel.SurfaceAppItem = new oSurfaceItem();
            surfaceControlParcel.ParentSurfaceId = ParentSurfaceId;
            surfaceControlParcel.ParentSurfaceItemId = ParentSurfaceItemId;
            surfaceControlParcel.ChildParentSurfaceId = ChildParentSurfaceId;
            surfaceControlParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
            surfaceControlParcel.IsChildSurface = IsChildSurface;
            surfaceControlParcel.IsSubChildSurface = IsSubChildSurface;
            surfaceControlParcel.IsClone = IsClone;
            Session["SurfaceControlParcel"] = surfaceControlParcel;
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
        if (SurfaceApp != null)
        {

            // An empty CommandArgument is skipped here, so only non-empty values reach int.Parse.
            if (((LinkButton)sender).CommandArgument != "")
            {

                int selectedValue = int.Parse(((LinkButton)sender).CommandArgument);
                Session["sales"] = xSales.SetSalesContact(selectedValue);
                Response.Redirect("/pages/sales", false);

            }
        }
    }

    /// <summary>
    /// Returns to the grid of the current surface on an empty item. Only the Parent slots,
    /// IsChildSurface and IsClone are copied. The ChildParent slots and IsSubChildSurface stay as a
    /// new parcel has them.
    /// </summary>
    protected void lnkGridView_Click(object sender, EventArgs e)
    {
        oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();

        surfaceControlParcel.SurfaceApp = SurfaceApp;
        surfaceControlParcel.SurfaceAppItem = new oSurfaceItem();
        surfaceControlParcel.ParentSurfaceId = ParentSurfaceId;
        surfaceControlParcel.ParentSurfaceItemId = ParentSurfaceItemId;
        surfaceControlParcel.IsChildSurface = IsChildSurface;
        surfaceControlParcel.IsClone = IsClone;

        Session["SurfaceControlParcel"] = surfaceControlParcel;
        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
    }

    protected void lnkCompareView_Click(object sender, EventArgs e)
    {
        // Switches to the compare panel and swaps which of the two view links is visible.
        TogglePanels("pnlSurfaceCompare");
        lnkCompareView.Visible = false;
        lnkGridView.Visible = true;

        // The empty child id matches what ddlCompare_SelectedIndexChanged uses when a dropdown ID
        // has no child suffix.
        if (SurfaceApp != null) 
            BindCompareDropdowns(SurfaceApp, "");
    }

    protected void lnkCloneCompare_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // Each clone link is paired with a dropdown whose ID differs only in the prefix,
                // so swapping "lnkClone" for "ddlCompare" finds it. A non-numeric selection makes
                // Convert.ToInt32 throw, and the error page follows.
                string ddlControlId = ((LinkButton)sender).ID.Replace("lnkClone", "ddlCompare");

                if (pnlSurfaceView.FindControl(ddlControlId) != null)
                {
                    int selectedValue = Convert.ToInt32(((DropDownList)pnlSurfaceView.FindControl(ddlControlId)).SelectedValue);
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
    /// Makes a click anywhere on the checkbox's parent Panel post back as if the checkbox raised
    /// it, by calling __doPostBack with the checkbox's UniqueID. setTimeout with 0 runs the call
    /// after the current click handling ends. The parent must be a Panel, or the cast throws.
    /// </summary>
    protected void CheckBox_FixAutoPostBack_OnPreRender(object sender, EventArgs e)
    {
        CheckBox myCompletedCheckBox = (CheckBox)sender;
        ((Panel)myCompletedCheckBox.Parent).Attributes.Add("onclick", "javascript:setTimeout('__doPostBack(\\'" + myCompletedCheckBox.UniqueID + "\\',\\'\\')', 0)");
    }

    protected void lnkRefresh_Click(object sender, EventArgs e)
    {
        // Published surfaces are redrawn through the custom view builder and the others through
        // the generic one. Both get the current item and false.
        if (SurfaceApp.isPublished)
            PopulateSurfaceViewCustom(SurfaceAppItem, false);
        else
            PopulateSurfaceView(SurfaceAppItem, false);

        TogglePanels("pnlSurfaceView");
    }

    /// <summary>
    /// Toggles a patient's visit status through the button's text and CSS class. Only a Button with
    /// the ID "PatientProfile_PatientStatus" is handled; anything else returns or does nothing.
    /// </summary>
    protected void surfaceButton_Click(object sender, EventArgs e)
    {
        Button btn = sender as Button;
        if (btn == null)
            return;

        string surfaceFieldName = btn.ID;

        if (surfaceFieldName == "PatientProfile_PatientStatus")
        {
            if (btn.Text == "Status: Pending")
            {
                // Going from Pending to In Progress starts a visit log for the current item. Only
                // the sign-in time and the item id are set.
                oMedicalPatientVisitLog visitLog = new oMedicalPatientVisitLog();
                visitLog.signInDate = DateTime.Now;
                visitLog.surfaceItemId = SurfaceAppItemId;
                xData.SaveTyped("recId", typeof(oMedicalPatientVisitLog), visitLog, "pal_", false);

                btn.AddCssClass("btn-success");
                btn.RemoveCssClass("btn-warning");
                btn.RemoveCssClass("btn-danger"); 
                btn.Text = "Status: In Progress";
            }
            else
            {
                // Any text other than "Status: Pending" ends the latest visit, meaning the newest
                // signInDate because of the DESC order. If no log exists, nothing is written, but
                // the button still goes back to Pending.
                foreach (oMedicalPatientVisitLog visitLog in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", SurfaceAppItemId.ToString(), "signInDate DESC", "pal_", false))
                {
                    visitLog.signOutDate = DateTime.Now;
                    xData.UpdateTyped("recId", visitLog.recId.ToString(), typeof(oMedicalPatientVisitLog), visitLog, "pal_", false);
                    break;
                }

                btn.AddCssClass("btn-warning");
                btn.RemoveCssClass("btn-success");
                btn.RemoveCssClass("btn-danger");
                btn.Text = "Status: Pending";
            }
        }
    }

    /// <summary>
    /// Sets the visibility of the action columns in a child grid's header and footer; item rows are
    /// left alone. The hidden field holding the child surface id is read from the repeater's first
    /// item. The first grid-options row for that surface is used, and an empty result makes [0]
    /// throw, so the error page follows.
    /// </summary>
    protected void rptSurfaceChildGrid_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {     
        try
        {
            HiddenField hfChildSurfaceId = (HiddenField)((Repeater)sender).Controls[0].Controls[0].FindControl("hfChildSurfaceId");
            oUser user = handler.ReturnUser();

            if (e.Item.ItemType == ListItemType.Header)
            {                
                oSurfaceGridOptions gridOptions = (oSurfaceGridOptions)xData.GetTypedByCriteriaSpecific("redId", typeof(oSurfaceGridOptions), "surfaceId", hfChildSurfaceId.Value.ToString(), "", "pal_", false)[0];

                if (e.Item.FindControl("thStatus") != null)
                    ((HtmlTableCell)e.Item.FindControl("thStatus")).Visible = gridOptions.showWizardStatus;

                // A column shows when the option allows it and the user's level meets its access
                // type. Users of the User type are judged by mimicUserType, and all others by
                // userType. With editAccessType 3, a User-type account with mimicUserType 4 sees
                // Edit, while a non-User account with userType 2 does not.
                if (e.Item.FindControl("thEdit") != null)
                    ((HtmlTableCell)e.Item.FindControl("thEdit")).Visible = gridOptions.allowEdit && ((user.userType >= gridOptions.editAccessType && user.userType != (int)xEnums.oUserType.User) || (user.mimicUserType >= gridOptions.editAccessType && user.userType == (int)xEnums.oUserType.User));

                if (e.Item.FindControl("thView") != null)
                    ((HtmlTableCell)e.Item.FindControl("thView")).Visible = gridOptions.allowView && ((user.userType >= gridOptions.viewAccessType && user.userType != (int)xEnums.oUserType.User) || (user.mimicUserType >= gridOptions.viewAccessType && user.userType == (int)xEnums.oUserType.User));

                if (e.Item.FindControl("thRemove") != null)
                    ((HtmlTableCell)e.Item.FindControl("thRemove")).Visible = gridOptions.allowRemove && ((user.userType >= gridOptions.removeAccessType && user.userType != (int)xEnums.oUserType.User) || (user.mimicUserType >= gridOptions.removeAccessType && user.userType == (int)xEnums.oUserType.User));

                if (e.Item.FindControl("thClone") != null)
                    ((HtmlTableCell)e.Item.FindControl("thClone")).Visible = gridOptions.allowClone && ((user.userType >= gridOptions.cloneAccessType && user.userType != (int)xEnums.oUserType.User) || (user.mimicUserType >= gridOptions.cloneAccessType && user.userType == (int)xEnums.oUserType.User));
            }

            if (e.Item.ItemType == ListItemType.Footer)
            {
                // The footer cells follow the same rules as the header, so both rows hide the same
                // columns.
                oSurfaceGridOptions gridOptions = (oSurfaceGridOptions)xData.GetTypedByCriteriaSpecific("redId", typeof(oSurfaceGridOptions), "surfaceId", hfChildSurfaceId.Value.ToString(), "", "pal_", false)[0];

                if (e.Item.FindControl("tfStatus") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfStatus")).Visible = gridOptions.showWizardStatus;

                if (e.Item.FindControl("tfEdit") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfEdit")).Visible = gridOptions.allowEdit && ((user.userType >= gridOptions.editAccessType && user.userType != (int)xEnums.oUserType.User) || (user.mimicUserType >= gridOptions.editAccessType && user.userType == (int)xEnums.oUserType.User));

                if (e.Item.FindControl("tfView") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfView")).Visible = gridOptions.allowView && ((user.userType >= gridOptions.viewAccessType && user.userType != (int)xEnums.oUserType.User) || (user.mimicUserType >= gridOptions.viewAccessType && user.userType == (int)xEnums.oUserType.User));

                if (e.Item.FindControl("tfRemove") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfRemove")).Visible = gridOptions.allowRemove && ((user.userType >= gridOptions.removeAccessType && user.userType != (int)xEnums.oUserType.User) || (user.mimicUserType >= gridOptions.removeAccessType && user.userType == (int)xEnums.oUserType.User));

                if (e.Item.FindControl("tfClone") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfClone")).Visible = gridOptions.allowClone && ((user.userType >= gridOptions.cloneAccessType && user.userType != (int)xEnums.oUserType.User) || (user.mimicUserType >= gridOptions.cloneAccessType && user.userType == (int)xEnums.oUserType.User));
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void rptSurfaceChildGrid_PreRender(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// ItemCreated runs whenever a row is built, including rows rebuilt on postback. That is why
    /// the Click handler is attached here on each request. The link is registered for asynchronous
    /// postback, so its click does a partial-page update through the page's ScriptManager.
    /// </summary>
    protected void rptSurfaceGrid_ItemCreated(object sender, RepeaterItemEventArgs e)
    {
        var scriptMan = ScriptManager.GetCurrent(Page);

        Control c = e.Item.FindControl("ApplicantInfo_ApplicantInformation_SBFCanididateReport");
        LinkButton btn = c as LinkButton;
        if (btn != null)
        {
            btn.Click += new EventHandler(surfaceButton_Click);
            scriptMan.RegisterAsyncPostBackControl(btn);
        }        
    }

    /// <summary>
    /// Shows a child's grid panel and hides its compare panel. The panel IDs are built by swapping
    /// the button's prefix and keeping its suffix, so "btnGridViewChild_v12" gives
    /// "pnlSurfaceGrid_v12" and "pnlSurfaceCompare_v12". A panel that is not found is skipped.
    /// </summary>
    protected void btnGridViewChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton btn = (LinkButton)sender;

                string panelSurfaceGrid = btn.ID.Replace("btnGridViewChild_v", "pnlSurfaceGrid_v");
                string panelSurfaceCompare = btn.ID.Replace("btnGridViewChild_v", "pnlSurfaceCompare_v");

                if (pnlSurfaceView.FindControl(panelSurfaceGrid) != null)                    
                    ((Panel)pnlSurfaceView.FindControl(panelSurfaceGrid)).Visible = true;

                if (pnlSurfaceView.FindControl(panelSurfaceCompare) != null)
                    ((Panel)pnlSurfaceView.FindControl(panelSurfaceCompare)).Visible = false;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Does the reverse of btnGridViewChild_Click: the compare panel is shown and the grid panel
    /// hidden, with the IDs built the same way.
    /// </summary>
    protected void btnCompareViewChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton btn = (LinkButton)sender;

                string panelSurfaceGrid = btn.ID.Replace("btnCompareViewChild_v", "pnlSurfaceGrid_v");
                string panelSurfaceCompare = btn.ID.Replace("btnCompareViewChild_v", "pnlSurfaceCompare_v");

                if (pnlSurfaceView.FindControl(panelSurfaceGrid) != null)
                    ((Panel)pnlSurfaceView.FindControl(panelSurfaceGrid)).Visible = false;

                if (pnlSurfaceView.FindControl(panelSurfaceCompare) != null)
                    ((Panel)pnlSurfaceView.FindControl(panelSurfaceCompare)).Visible = true;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens an empty form for a new child record of the current item. The child surface id is read
    /// from the button's ID.
    /// </summary>
    protected void btnNewChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int surfaceId = 0;
                LinkButton btn = (LinkButton)sender;
                string value;

                // The longer prefixes are checked first because they also contain "btnNewChild_".
                // After the prefix is removed, the text is cut at the first underscore, so
                // "btnNewChild_Form27_3" gives "27_3" and then 27.
                if (btn.ID.Contains("btnNewChild_Compare"))
                {
                    value = btn.ID.Replace("btnNewChild_Compare", "");
                }
                else if (btn.ID.Contains("btnNewChild_Form"))
                {
                    value = btn.ID.Replace("btnNewChild_Form", "");
                }
                else
                {
                    value = btn.ID.Replace("btnNewChild_", "");
                }
                // If no underscore is left, IndexOf returns -1 and Remove throws, so the error
                // page follows. A failed TryParse leaves surfaceId at 0, and nothing happens.
                value = value.Remove(value.IndexOf("_"));
                int.TryParse(value, out surfaceId);

                // A child needs a saved parent, so the current item must have an id.
                if (SurfaceAppItemId > 0 && surfaceId > 0)
                {
                    foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_", false))
                    {
                        oSurfaceItem surfaceItem = new oSurfaceItem();
                        surfaceItem.surfaceId = surfaceId;

                        // Generates the child surface's form control when its .ascx file does not
                        // exist yet under surfacePath.
                        if (!File.Exists(Server.MapPath(surfacePath + surface.name + "_form.ascx")))
                            BuildControl(surface);

                        oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();

                        surfaceControlParcel.SurfaceApp = surface;
                        surfaceControlParcel.SurfaceAppItem = surfaceItem;

                        // The current surface and item become the parent. If the current surface
                        // is itself a child, its parent moves down into the ChildParent slots and
                        // the new parcel is marked as a sub-child. This is the reverse of the
                        // shift the cancel handlers make.
                        if (IsChildSurface)
                        {
                            surfaceControlParcel.ParentSurfaceId = SurfaceApp.recId;
                            surfaceControlParcel.ParentSurfaceItemId = SurfaceAppItemId;
                            surfaceControlParcel.ChildParentSurfaceId = ParentSurfaceId;
                            surfaceControlParcel.ChildParentSurfaceItemId = ParentSurfaceItemId;
                            surfaceControlParcel.IsChildSurface = true;
                            surfaceControlParcel.IsSubChildSurface = true;
                            surfaceControlParcel.IsClone = false;
                        }
                        else
                        {
                            surfaceControlParcel.ParentSurfaceId = SurfaceApp.recId;
                            surfaceControlParcel.ParentSurfaceItemId = SurfaceAppItemId;
                            surfaceControlParcel.ChildParentSurfaceId = 0;
                            surfaceControlParcel.ChildParentSurfaceItemId = 0;
                            surfaceControlParcel.IsChildSurface = true;
                            surfaceControlParcel.IsSubChildSurface = false;
                            surfaceControlParcel.IsClone = false;
                        }

                        Session["SurfaceControlParcel"] = surfaceControlParcel;
                        Session["childAppName"] = surface.name;
                        // The new child always opens in form mode.
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Logs the failure with the session user, then sends the browser to the error page.
            Response.Redirect("/error", false);
        }
    }
}
