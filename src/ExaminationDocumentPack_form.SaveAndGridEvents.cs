/*
 * Handles the postback events of a surface form control: grid row links for view, remove, in-row
 * save and cancel, the form's save and cancel buttons, a compare dropdown, header and footer
 * visibility by user level, and auto-postback text boxes that fill a computed target field. Moving
 * between surfaces works by building an oSurfaceControlParcel with the surface, the item and the
 * parent/child ids, storing it in Session["SurfaceControlParcel"] and redirecting to the current
 * URL with its query string stripped, sometimes with mode=view or mode=form added. Records are
 * read and written through xData, and removal is a soft delete that sets isDeleted and updates the
 * row. Every redirect passes false, so the response is not ended and the rest of the handler still
 * runs. Most handlers catch any exception, log it with HandleException and send the user to
 * /error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;

using Telerik.Web.UI;

using framework_business;
using framework_library;
using System.Reflection;
using static framework_business.pNums;

public partial class controls_surface_custom_ExaminationDocumentPack_form : ISurfaceBase
{
    #region Protected Method - lnkView_Click

    /// <summary>
    /// Opens the clicked grid row in view mode. The link's CommandArgument holds the row's record
    /// id. int.Parse throws on text that is not a number, and that ends in the catch and the /error
    /// redirect. Ids of zero or below do nothing.
    /// </summary>
    protected void lnkView_Click(Object sender, EventArgs e)
    {
        try
        {
            // The check is exact type equality, so a sender whose type derives from LinkButton is
            // ignored without any effect.
            if (sender.GetType().Equals(typeof(LinkButton)))
            {
                int itemRecordId = int.Parse(((LinkButton)sender).CommandArgument);
                if (itemRecordId > 0)
                {
                    foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemRecordId.ToString(), "", "pal_"))
                    {
                        SurfaceAppItem = item;
                        SurfaceAppItemId = item.recId;
                        // SurfaceApp.isWizzard is set before SurfaceApp is placed in the parcel
                        // below, so the parcel carries the surface with the flag already false.
                        ActiveTabPanel = string.Empty;
                        SurfaceApp.isWizzard = false;
                        // The parcel copies the current parent/child ids and flags unchanged and
                        // only swaps in the selected item, so the view opens at the same nesting
                        // level as the grid.
                        var newSurfaceControlParcel = new oSurfaceControlParcel
                        {
                            SurfaceApp = SurfaceApp,
                            SurfaceAppItem = item,
                            ParentSurfaceId = ParentSurfaceId,
                            ParentSurfaceItemId = base.ParentSurfaceItemId,
                            ChildParentSurfaceId = ChildParentSurfaceId,
                            ChildParentSurfaceItemId = ChildParentSurfaceItemId,
                            IsChildSurface = IsChildSurface,
                            IsSubChildSurface = IsSubChildSurface,
                            IsClone = IsClone
                        };
                        // The parcel, not the control's fields, is what carries this state across
                        // the redirect to the next request.
                        Session["SurfaceControlParcel"] = newSurfaceControlParcel;
                        // The query string is dropped before mode=view is added. For example, a
                        // URL ending in page?mode=form&id=3 becomes one ending in page?mode=view.
                        // Passing false means no ThreadAbortException is raised.
                        Response.Redirect(Request.Url.AbsoluteUri.Split(new[] { '?' })[0] + "?mode=view", false);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The log call gets this method's name and the session user, and the user is then sent
            // to /error without ending the response.
            framework_library.exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion

    #region Protected Method - lnkRemove_Click

    /// <summary>
    /// Soft-deletes a grid row together with the items that point at it as their parent. Child
    /// items are found first, through field data rows whose numeric value equals the removed row's
    /// id. The row itself is deleted after them.
    /// </summary>
    protected void lnkRemove_Click(Object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType().Equals(typeof(LinkButton)))
            {
                // There is no check for a positive id here, unlike lnkView_Click. An id that
                // matches nothing simply deletes nothing.
                int itemRecordId = int.Parse(((LinkButton)sender).CommandArgument);

                // remove any attached system-controlled surface items
                foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", "ParentSurfaceItemId", "", "pal_"))
                {
                    // Two columns are matched by passing comma-separated names with matching
                    // comma-separated values. For field 12 and item 45 the values string is
                    // "12,45". A child item stores its parent's recId in surfaceFieldValueNum
                    // under a field named ParentSurfaceItemId.
                    foreach (oSurfaceFieldData fieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueNum", field.recId + "," + itemRecordId, "", "pal_"))
                    {
                        foreach (oSurfaceItem surfaceItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", fieldData.surfaceItemId.ToString(), "", "pal_"))
                        {
                            // The item is removed from the query table only when UpdateTyped
                            // returns true. If the update fails, the query table still matches the
                            // stored, undeleted item.
                            surfaceItem.isDeleted = true;
                            if (xData.UpdateTyped("recId", surfaceItem.recId.ToString(), typeof(oSurfaceItem), surfaceItem, "pal_"))
                                xData.DeleteSurfaceItemFromQueryTable(surfaceItem.surfaceId, surfaceItem.recId);
                        }
                    }
                }

                // remove the surface item
                foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemRecordId.ToString(), "", "pal_"))
                {
                    // The selected item gets the same soft delete. It is also removed from the
                    // published items, which the child items above are not.
                    item.isDeleted = true;
                    if (xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSurfaceItem), item, "pal_"))
                    {
                        xData.DeleteSurfaceItemFromQueryTable(item.surfaceId, item.recId);
                        xData.DeletePublishedSurfaceItem(item.surfaceId, item.recId);

                        // The success message appears only after a successful update. If nothing
                        // matched or the update failed, the result panel is left as it was.
                        pnlResult.Visible = true;
                        lblResult.Text = "the selected item was deleted successfully.";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion

    #region Protected Method - btnCancel_Click

    /// <summary>
    /// Abandons the current edit. For a child surface it returns to the parent item's form.
    /// Otherwise it reloads the same surface with an empty item.
    /// </summary>
    protected void btnCancel_Click(Object sender, EventArgs e)
    {
        try
        {
            // reset surface
            SurfaceAppItem = null;
            // These resets apply to this control's state. The next request gets its state from the
            // parcel stored below.
            SurfaceAppItemId = 0;
            SurfaceAppGridEditTypeId = 0;

            // The else below belongs to this if, not to the foreach, because the braces enclose
            // only the foreach body.
            if (IsChildSurface)
                foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", base.ParentSurfaceItemId.ToString(), "", "pal_"))
                {
                    // The parent item's surface definition is loaded so the parcel can point at
                    // the parent surface instead of the current one.
                    foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", item.surfaceId.ToString(), "", "pal_"))
                    {
                        var newSurfaceControlParcel = new oSurfaceControlParcel
                        {
                            SurfaceApp = surface,
                            SurfaceAppItem = item
                        };
                        // This moves up one level. A sub-child's child-parent ids become the
                        // parent ids, and the result is still a child surface. A plain child's
                        // parent is shown as a top-level surface, with every hierarchy id set to
                        // zero.
                        if (IsSubChildSurface) // w4 -> w8 : parent that became a child in previous nav step
                        {
                            newSurfaceControlParcel.ParentSurfaceId = ChildParentSurfaceId;
                            newSurfaceControlParcel.ParentSurfaceItemId = ChildParentSurfaceItemId;
                            newSurfaceControlParcel.ChildParentSurfaceId = 0;
                            newSurfaceControlParcel.ChildParentSurfaceItemId = 0;
                            newSurfaceControlParcel.IsChildSurface = true;
                            newSurfaceControlParcel.IsSubChildSurface = false;
                            newSurfaceControlParcel.IsClone = false;
                        }
                        else
                        {
                            newSurfaceControlParcel.ParentSurfaceId = 0;
                            newSurfaceControlParcel.ParentSurfaceItemId = 0;
                            newSurfaceControlParcel.ChildParentSurfaceId = 0;
                            newSurfaceControlParcel.ChildParentSurfaceItemId = 0;
                            newSurfaceControlParcel.IsChildSurface = false;
                            newSurfaceControlParcel.IsSubChildSurface = false;
                            newSurfaceControlParcel.IsClone = false;
                        }

                        // childAppName is set to the parent surface's name alongside the parcel,
                        // and the page reopens with mode=form.
                        Session["SurfaceControlParcel"] = newSurfaceControlParcel;
                        Session["childAppName"] = surface.name;
                        Response.Redirect(Request.Url.AbsoluteUri.Split(new[] { '?' })[0] + "?mode=form", false);
                        // Both breaks stop after the first surface and the first item, so only one
                        // redirect is issued even if a lookup returns several rows.
                        break;
                    }
                    // If the parent item is not found, no parcel is stored and no redirect
                    // happens.
                    break;
                }
            else
            {
                // Here the hierarchy is kept as it is, but a new empty oSurfaceItem is passed, so
                // the next request shows an empty form. The redirect URL has no query string at
                // all.
                var newSurfaceControlParcel = new oSurfaceControlParcel
                {
                    SurfaceApp = SurfaceApp,
                    SurfaceAppItem = new oSurfaceItem(),
                    ParentSurfaceId = ParentSurfaceId,
                    ParentSurfaceItemId = base.ParentSurfaceItemId,
                    ChildParentSurfaceId = ChildParentSurfaceId,
                    ChildParentSurfaceItemId = ChildParentSurfaceItemId,
                    IsChildSurface = IsChildSurface,
                    IsSubChildSurface = IsSubChildSurface,
                    IsClone = IsClone
                };

                Session["SurfaceControlParcel"] = newSurfaceControlParcel;
                Response.Redirect(Request.Url.AbsoluteUri.Split(new[] { '?' })[0], false);
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion

    
    #region ddlCompare_SelectedIndexChanged

    /// <summary>
    /// Loads the item chosen in a compare dropdown into one comparison group. The group index and
    /// an optional target control id are both taken from the dropdown's ID.
    /// </summary>
    protected void ddlCompare_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            DropDownList ddlCurrent = (DropDownList)sender;
            
            // The group index is the single character after the first underscore, so only 0 to 9
            // work. For "ddlCompare_2__txtName" the first '_' is at index 10 and the character at
            // index 11 is '2'. A character that is not a digit throws, and the user is sent to
            // /error.
            int groupIndex = Convert.ToInt32(ddlCurrent.ID.Substring(ddlCurrent.ID.IndexOf('_') + 1, 1));
            string selectedValue = ddlCurrent.SelectedValue;
            string controlId = "";

            // Each "__" removed shortens the ID by 2, so a difference above 2 means at least two
            // occurrences. "ddlCompare_2__txtName" has one and leaves controlId empty.
            // "ddlCompare_2__x__txtName" has two, and the text after the last one, "txtName",
            // becomes controlId.
            if (ddlCurrent.ID.Length - ddlCurrent.ID.Replace("__", "").Length > 2)
                controlId = ddlCurrent.ID.Substring(ddlCurrent.ID.LastIndexOf("__") + 2);

            // The selected value is used as a recId. Only the first match is shown. If nothing
            // matches, the comparison view is left unchanged.
            foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", selectedValue, "", "pal_"))
            {
                PopulateSurfaceCompareView(item, groupIndex, controlId);
                break;
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion

    #region Protected Method - btnSave_Click

    /// <summary>
    /// Saves the form, then acts on the ID of the button that was clicked. btnSaveBack and
    /// btnSaveDraft leave the form, btnSaveAndNew starts a new item, and btnSaveNext moves to the
    /// next tab. Any other ID follows a stored redirect or reopens a modal.
    /// </summary>
    protected void btnSave_Click(Object sender, EventArgs e)
    {
        try
        {
            // The saveClicked flag stays true only for the duration of this handler. The finally
            // block always sets it back to false.
            ViewState["saveClicked"] = true;
            Control ctrl = (Control)sender;

            // data cannot be empty
            if (ctrl == null) return;

            // The second and third arguments tell PerformSave which button was clicked. Everything
            // in this block runs only when it returns true. On false, the handler only clears the
            // SaveSurfaceActionRedirect session key.
            if (PerformSave(false, ctrl.ID.Equals("btnSaveDraft"), ctrl.ID.Equals("btnSaveBack")))
            {
                pnlResult.Visible = true;

                // forward
                if (ctrl.ID == "btnSaveBack" || ctrl.ID == "btnSaveDraft")
                {
                    // reset surface
                    int savedItemId = SurfaceAppItemId;
                    SurfaceAppItem = null;
                    SurfaceAppItemId = 0;
                    SurfaceAppGridEditTypeId = 0;

                    // The navigation back to the parent matches btnCancel_Click. For a sub-child
                    // it moves up one level; otherwise the parent is shown as a top-level surface.
                    if (IsChildSurface) // w4 -> w8 : parent that became a child in previous nav step
                        foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", base.ParentSurfaceItemId.ToString(), "", "pal_"))
                        {
                            foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", item.surfaceId.ToString(), "", "pal_"))
                            {
                                var newSurfaceControlParcel = new oSurfaceControlParcel
                                {
                                    SurfaceApp = surface,
                                    SurfaceAppItem = item
                                };

                                if (IsSubChildSurface) // w4 -> w8 : parent that became a child in previous nav step
                                {
                                    newSurfaceControlParcel.ParentSurfaceId = ChildParentSurfaceId;
                                    newSurfaceControlParcel.ParentSurfaceItemId = ChildParentSurfaceItemId;
                                    newSurfaceControlParcel.ChildParentSurfaceId = 0;
                                    newSurfaceControlParcel.ChildParentSurfaceItemId = 0;
                                    newSurfaceControlParcel.IsChildSurface = true;
                                    newSurfaceControlParcel.IsSubChildSurface = false;
                                    newSurfaceControlParcel.IsClone = false;
                                }
                                else
                                {
                                    newSurfaceControlParcel.ParentSurfaceId = 0;
                                    newSurfaceControlParcel.ParentSurfaceItemId = 0;
                                    newSurfaceControlParcel.ChildParentSurfaceId = 0;
                                    newSurfaceControlParcel.ChildParentSurfaceItemId = 0;
                                    newSurfaceControlParcel.IsChildSurface = false;
                                    newSurfaceControlParcel.IsSubChildSurface = false;
                                    newSurfaceControlParcel.IsClone = false;
                                }

                                Session["SurfaceControlParcel"] = newSurfaceControlParcel;
                                Session["childAppName"] = surface.name;
                                Response.Redirect(Request.Url.AbsoluteUri.Split(new[] { '?' })[0] + "?mode=form", false);
                                // The breaks limit this to one parcel and one redirect, even when
                                // the lookups return several rows.
                                break;
                            }
                            break;
                        }
                    else
                        if (framework_library.utils.verifySession("SaveSurfaceActionRedirect"))
                        {
                            Session["SaveSurfaceActionItemId"] = savedItemId;
                            Response.Redirect(Session["SaveSurfaceActionRedirect"].ToString(), false);
                        }
                        else
                        {
                            // With no stored redirect, the same surface reloads with an empty item
                            // and the current hierarchy.
                            var newSurfaceControlParcel = new oSurfaceControlParcel
                            {
                                SurfaceApp = SurfaceApp,
                                SurfaceAppItem = new oSurfaceItem(),
                                ParentSurfaceId = ParentSurfaceId,
                                ParentSurfaceItemId = base.ParentSurfaceItemId,
                                ChildParentSurfaceId = ChildParentSurfaceId,
                                ChildParentSurfaceItemId = ChildParentSurfaceItemId,
                                IsChildSurface = IsChildSurface,
                                IsSubChildSurface = IsSubChildSurface,
                                IsClone = IsClone
                            };

                            Session["SurfaceControlParcel"] = newSurfaceControlParcel;
                            Response.Redirect(Request.Url.AbsoluteUri.Split(new[] { '?' })[0], false);
                        }
                }
                //open up a new child form
                else if (ctrl.ID == "btnSaveAndNew")
                {
                    // Builds a call that selects tab 0 of the tab strip named "fsurfaceTabs" plus
                    // the surface name. For a surface named Exam this gives
                    // setCurrentTab(0,'fsurfaceTabsExam'). The call is only registered on
                    // postbacks.
                    string script = "setCurrentTab(" + 0 + ",'fsurfaceTabs" + SurfaceApp.name + "')";

                    if (this.Page.IsPostBack)
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "clickResetTrigger", script, true);

                    // refresh form
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "forceRefresh", "forcePostBack('" + pnlSurfaceForm.ClientID + "');", true);

                    if (framework_library.utils.verifySession("SaveSurfaceActionRedirect"))
                    {
                        // SurfaceAppItemId has not been reset in this branch, so it still holds
                        // the id of the item just saved.
                        Session["SaveSurfaceActionItemId"] = SurfaceAppItemId;
                        Response.Redirect(Session["SaveSurfaceActionRedirect"].ToString(), false);
                    }
                    else
                    {
                        // saveClicked is set to false before the controls are reset and a new item
                        // is started, so any read of it inside those calls sees false.
                        ViewState["saveClicked"] = false;
                        ResetControls();
                        Entity = null;
                        NewItem();
                    }

                }
                // show next tab / tab forward only
                else if (ctrl.ID == "btnSaveNext")
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "setNextTab", "ActivateNextTab();", true);


                else if (framework_library.utils.verifySession("SaveSurfaceActionRedirect"))
                {
                    Session["SaveSurfaceActionItemId"] = SurfaceAppItemId;
                    Response.Redirect(Session["SaveSurfaceActionRedirect"].ToString(), false);
                }
                else if (SurfaceApp.isModal)
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
                }

                // This runs for every button after a successful save, even after a redirect was
                // issued, because the redirect did not end the response. ReloadContacts is bubbled
                // up with a null source.
                if (framework_business.handler.GetRoutedData("canvas-title") == "sales")
                {
                    CommandEventArgs eArgs = new CommandEventArgs("ReloadContacts", "");
                    this.RaiseBubbleEvent(null, eArgs);
                }
                
            }

            

            
            // The key is cleared whether the save succeeded or not. It is skipped only when an
            // exception jumps to the catch.
            framework_library.utils.disposeSession("SaveSurfaceActionRedirect");
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        finally
        {
            // saveClicked is cleared even when an exception was caught.
            ViewState["saveClicked"] = false;
        }
    }
    #endregion

    #region Protected Method - rptSurfaceGrid_ItemDataBound
    
    /// <summary>
    /// Sets header and footer cell visibility for each column, and sets a tooltip on the user-link
    /// button in each data row. Every level check uses one rule. A user who is not a candidate
    /// needs userType at or above the required level, while a candidate is judged by mimicUserType
    /// instead. For example, with a required level of 3, a candidate whose mimicUserType is 3 sees
    /// the column, but a non-candidate whose userType is 2 does not.
    /// </summary>
    protected void rptSurfaceGrid_ItemDataBound(Object sender, RepeaterItemEventArgs e)
    {
        try
        {
            // The active user is read once per bound item and shared by all of the checks below.
            oUser activeUser = framework_business.handler.ReturnUser();

            // get header controls
            if (e.Item.ItemType == ListItemType.Header)
            {
                // A cell is changed only when the template contains it. FindControl returns null
                // for cells that are absent, and those are skipped.
                if (e.Item.FindControl("thUserLink") != null)
                    ((HtmlTableCell)e.Item.FindControl("thUserLink")).Visible = SurfaceApp.linkUser && activeUser.userType == 4;

                // data fields
                foreach (oSurfaceField field in utils.ConvertDataTableToList(new DataView(MainFieldTable, "surfaceFieldTypeId=" + (int)SurfaceFieldType.Data, "", DataViewRowState.CurrentRows).ToTable(), typeof(oSurfaceField)))
                    if (e.Item.FindControl("th" + field.surfaceFieldName) != null)
                        ((HtmlTableCell)e.Item.FindControl("th" + field.surfaceFieldName)).Visible = (activeUser.userType >= field.accessLevel && activeUser.userType != (int)enumUserSecurityLevel.CANDIDATE) || (activeUser.mimicUserType >= field.accessLevel && activeUser.userType == (int)enumUserSecurityLevel.CANDIDATE);

                // tools
                if (e.Item.FindControl("thStatus") != null)
                    ((HtmlTableCell)e.Item.FindControl("thStatus")).Visible = MainGridOptions.showWizardStatus;
                // Each tool column needs its grid option switched on and must also pass the level
                // rule against its own access type from MainGridOptions.
                if (e.Item.FindControl("thEdit") != null)
                    ((HtmlTableCell)e.Item.FindControl("thEdit")).Visible = MainGridOptions.allowEdit && ((activeUser.userType >= MainGridOptions.editAccessType && activeUser.userType != (int)enumUserSecurityLevel.CANDIDATE) || (activeUser.mimicUserType >= MainGridOptions.editAccessType && activeUser.userType == (int)enumUserSecurityLevel.CANDIDATE));
                if (e.Item.FindControl("thView") != null)
                    ((HtmlTableCell)e.Item.FindControl("thView")).Visible = MainGridOptions.allowView && ((activeUser.userType >= MainGridOptions.viewAccessType && activeUser.userType != (int)enumUserSecurityLevel.CANDIDATE) || (activeUser.mimicUserType >= MainGridOptions.viewAccessType && activeUser.userType == (int)enumUserSecurityLevel.CANDIDATE));
                if (e.Item.FindControl("thRemove") != null)
                    ((HtmlTableCell)e.Item.FindControl("thRemove")).Visible = MainGridOptions.allowRemove && ((activeUser.userType >= MainGridOptions.removeAccessType && activeUser.userType != (int)enumUserSecurityLevel.CANDIDATE) || (activeUser.mimicUserType >= MainGridOptions.removeAccessType && activeUser.userType == (int)enumUserSecurityLevel.CANDIDATE));
                if (e.Item.FindControl("thClone") != null)
                    ((HtmlTableCell)e.Item.FindControl("thClone")).Visible = MainGridOptions.allowClone && ((activeUser.userType >= MainGridOptions.cloneAccessType && activeUser.userType != (int)enumUserSecurityLevel.CANDIDATE) || (activeUser.mimicUserType >= MainGridOptions.cloneAccessType && activeUser.userType == (int)enumUserSecurityLevel.CANDIDATE));
                
            }

            // get footer controls
            if (e.Item.ItemType == ListItemType.Footer)
            {
                // The footer uses the same rules as the header, with a "tf" prefix instead of
                // "th", so both hide the same columns.
                if (e.Item.FindControl("tfUserLink") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfUserLink")).Visible = SurfaceApp.linkUser && activeUser.userType == 4;

                // data fields
                foreach (oSurfaceField field in utils.ConvertDataTableToList(new DataView(MainFieldTable, "surfaceFieldTypeId=" + (int)SurfaceFieldType.Data, "", DataViewRowState.CurrentRows).ToTable(), typeof(oSurfaceField)))
                    if (e.Item.FindControl("tf" + field.surfaceFieldName) != null)
                        ((HtmlTableCell)e.Item.FindControl("tf" + field.surfaceFieldName)).Visible = (activeUser.userType >= field.accessLevel && activeUser.userType != (int)enumUserSecurityLevel.CANDIDATE) || (activeUser.mimicUserType >= field.accessLevel && activeUser.userType == (int)enumUserSecurityLevel.CANDIDATE);

                // tools
                if (e.Item.FindControl("tfStatus") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfStatus")).Visible = MainGridOptions.showWizardStatus;
                if (e.Item.FindControl("tfEdit") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfEdit")).Visible = MainGridOptions.allowEdit && ((activeUser.userType >= MainGridOptions.editAccessType && activeUser.userType != (int)enumUserSecurityLevel.CANDIDATE) || (activeUser.mimicUserType >= MainGridOptions.editAccessType && activeUser.userType == (int)enumUserSecurityLevel.CANDIDATE));
                if (e.Item.FindControl("tfView") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfView")).Visible = MainGridOptions.allowView && ((activeUser.userType >= MainGridOptions.viewAccessType && activeUser.userType != (int)enumUserSecurityLevel.CANDIDATE) || (activeUser.mimicUserType >= MainGridOptions.viewAccessType && activeUser.userType == (int)enumUserSecurityLevel.CANDIDATE));
                if (e.Item.FindControl("tfRemove") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfRemove")).Visible = MainGridOptions.allowRemove && ((activeUser.userType >= MainGridOptions.removeAccessType && activeUser.userType != (int)enumUserSecurityLevel.CANDIDATE) || (activeUser.mimicUserType >= MainGridOptions.removeAccessType && activeUser.userType == (int)enumUserSecurityLevel.CANDIDATE));
                if (e.Item.FindControl("tfClone") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfClone")).Visible = MainGridOptions.allowClone && ((activeUser.userType >= MainGridOptions.cloneAccessType && activeUser.userType != (int)enumUserSecurityLevel.CANDIDATE) || (activeUser.mimicUserType >= MainGridOptions.cloneAccessType && activeUser.userType == (int)enumUserSecurityLevel.CANDIDATE));

            }

            // data & alt data controls
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                // link tooltip
                if (SurfaceApp.linkUser && e.Item.FindControl("lnkUserLink") != null)
                {
                    ((HtmlTableCell)e.Item.FindControl("tdUserLink")).Visible = (activeUser.userType == 4);
                    // When lnkUserLink is present, tdUserLink is expected to exist as well,
                    // because it is cast without a null check. The link's CommandArgument holds
                    // the row's item id.
                    LinkButton lnkUserLink = ((LinkButton)e.Item.FindControl("lnkUserLink"));
                    int surfaceItemId = Convert.ToInt32(lnkUserLink.CommandArgument.ToString());

                    // The item's userLink is looked up as the recId of a shared user. The tooltip
                    // becomes that user's email, and any earlier title is removed first.
                    foreach (oSurfaceItem surfaceItem in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString(), "", "pal_"))
                    {
                        bool itemFound = false;
                        lnkUserLink.Attributes.Remove("title");

                        foreach (ovUserShared linkedUser in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", surfaceItem.userLink.ToString(), "", "pal_"))
                        {
                            itemFound = true;
                            lnkUserLink.Attributes.Add("title", linkedUser.email);
                        }

                        // When no linked user exists, the title reads "no link found" and the
                        // link's CSS class is replaced.
                        if (!itemFound)
                        {
                            lnkUserLink.Attributes.Add("title", "no link found");
                            lnkUserLink.CssClass = "fa fa-users palette-remove";
                        }
                    }
                }
            }

        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion

    #region Protected Method - rptSurfaceGrid_ItemCreated
    
    /// <summary>
    /// ItemCreated runs each time a row is created, including when rows are rebuilt on a postback.
    /// That is why the Click handler is attached here, so the postback can reach
    /// surfaceButton_Click. Registering the button as a postback control makes it cause a full
    /// postback instead of a partial one.
    /// </summary>
    protected void rptSurfaceGrid_ItemCreated(object sender, RepeaterItemEventArgs e)
    {
        ScriptManager sManager = System.Web.UI.ScriptManager.GetCurrent(this.Page);

        LinkButton btnDownloadSbfc = e.Item.FindControl("ApplicantInformation_ApplicantInformation_SBFCandidateReport") as LinkButton;

        if (btnDownloadSbfc != null)
        {
            btnDownloadSbfc.Click += new EventHandler(surfaceButton_Click);
            sManager.RegisterPostBackControl(btnDownloadSbfc);
        }
    } 
    #endregion

    #region Protected Method - rptSurfaceGrid_PreRender

    /// <summary>
    /// Has an empty body, so the grid does nothing at pre-render.
    /// </summary>
    protected void rptSurfaceGrid_PreRender(object sender, EventArgs e)
    {

    }
    #endregion

    #region Protected Method - lnkSaveRow_Click

    /// <summary>
    /// Saves the row being edited in place. The row is reached as the link's grandparent, so the
    /// template must keep the link exactly two levels below the RepeaterItem, or the cast throws.
    /// </summary>
    protected void lnkSaveRow_Click(Object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType().Equals(typeof(LinkButton)))
            {
                LinkButton lnkSaveRow = (LinkButton)sender;
                RepeaterItem rItem = (RepeaterItem)lnkSaveRow.Parent.Parent;

                oSurfaceItem gridItem = new oSurfaceItem();
                ArrayList gridData = new ArrayList();

                if (SurfaceApp != null)
                {
                    // In Edit grid mode, the whole repeater is saved through SaveSurfaceGrid.
                    // Otherwise, only the current SurfaceAppItem is saved from this row's
                    // controls.
                    if (SurfaceAppGridEditTypeId == (int)SurfaceGridEditType.Edit)
                    {
                        SaveSurfaceGrid((Repeater)rItem.Parent, SurfaceApp.recId, false, 0);
                    }
                    else if (SurfaceApp != null && SurfaceAppItem != null)
                    {
                        gridItem = SurfaceAppItem;
                        // SaveSurfaceRow fills the item and the list of field data from the row's
                        // controls. Both are passed by ref, so it may replace either object.
                        SaveSurfaceRow(ref gridItem, ref gridData, rItem);

                        // The field data is written and the query table refreshed only when the
                        // item update succeeds. The row then leaves edit mode and the control
                        // points at the saved item.
                        if (xData.UpdateTyped("recId", gridItem.recId.ToString(), typeof(oSurfaceItem), gridItem, "pal_"))
                        {
                            xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), gridData, "pal_");
                            xData.SaveSurfaceItemToQueryTable(gridItem.surfaceId, gridItem.recId);

                            SurfaceAppItem = gridItem;
                            SurfaceAppItemId = gridItem.recId;
                            ToggleRowEdit(gridItem.recId, gridItem, false, rItem);
                        }
                    }

                    // manual save, keep current selected tab
                    if (rItem.Parent != null)
                        if (rItem.Parent.GetType().Equals(typeof(Repeater)))
                            KeepSelectedGridTab((Repeater)rItem.Parent);
                }
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion

    #region Protected Method - lnkCancel_Click

    /// <summary>
    /// Discards the edits in a row by switching it back out of edit mode. Nothing is written. The
    /// row is again found as the link's grandparent.
    /// </summary>
    protected void lnkCancel_Click(Object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType().Equals(typeof(LinkButton)))
            {
                LinkButton lnkCancel = (LinkButton)sender;
                RepeaterItem rItem = (RepeaterItem)lnkCancel.Parent.Parent;

                oSurfaceItem gridItem = new oSurfaceItem();

                if (SurfaceApp != null)
                {
                    if (SurfaceApp != null && SurfaceAppItem != null)
                    {
                        gridItem = SurfaceAppItem;

                        // When SurfaceAppItem is null, the row is left as it is, but the selected
                        // tab is still kept below.
                        ToggleRowEdit(gridItem.recId, gridItem, false, rItem);

                    }
                }

                // keep current selected tab
                if (rItem.Parent.GetType().Equals(typeof(Repeater)))
                    KeepSelectedGridTab((Repeater)rItem.Parent);

            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion

    #region AutoPostBack Events
    /// <summary>
    /// Fills computed fields as the user types. The text box's ID is a surface field name. Every
    /// field whose actionSource equals that field's recId is a target, and each target's action
    /// sets the text of the control with the target's name. This handler has no try/catch, so an
    /// exception propagates to the page.
    /// </summary>
    protected void surfaceTextBox_TextChanged(object sender, EventArgs e)
    {
        TextBox txtSender = ((TextBox)sender);
        foreach (oSurfaceField instance in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", txtSender.ID, "", "pal_"))
        {
            foreach (oSurfaceField surfaceField in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "actionSource", instance.recId.ToString(), "", "pal_"))
            {
                string tgtControlId = surfaceField.surfaceFieldName;
                string result = string.Empty;
                // If the action row is not found, or the action is not one of the three cases,
                // result stays empty and the target is cleared.
                foreach (object surfaceAction in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", surfaceField.action.ToString(), "", "pal_"))
                    switch (((oSurfaceAction)surfaceAction).action)
                    {
                        case "VAT":
                            oSetup Setup = framework_business.handler.ReturnSetup();
                            // If the setup is not VAT registered, the result stays empty and the
                            // target field is cleared. Text that is not a number also leaves the
                            // result empty.
                            if (Setup.vatRegistered)
                            {
                                decimal vatableSum;
                                if (decimal.TryParse(txtSender.Text, out vatableSum))
                                    result = framework_library.utils.CalculateVAT(Setup.vatRate, vatableSum).ToString("N2");
                            }
                            break;

                        case "Age":
                            // A Date-type source is parsed as a date, and text that does not parse
                            // leaves the result empty. Any other field type passes the raw text to
                            // CalculateAge with a null date.
                            if (instance.surfaceFieldTypeId == (int)SurfaceFieldType.Date)
                            {
                                DateTime birthDate;
                                if (DateTime.TryParse(txtSender.Text, out birthDate))
                                    result = utils.CalculateAge(birthDate).ToString();
                            }
                            else
                            {
                                result = utils.CalculateAge(null, txtSender.Text).ToString();
                            }
                            break;

                        case "Gender":
                            // The raw text is passed unchanged to formatGenderFromID.
                            result = utils.formatGenderFromID(txtSender.Text).ToString();
                            break;


                    }

                ((TextBox)this.FindControl(tgtControlId)).Text = result;

            }
        }
    }
    #endregion
}
