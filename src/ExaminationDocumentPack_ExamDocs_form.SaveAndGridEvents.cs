/*
 * Handles the save buttons of a surface form and the events of its repeater listing grid.
 * btnSave_Click calls PerformSave and, on success, picks a follow-up from the clicked button's ID:
 * return to a parent form or to the grid through a parcel stored in Session, start a new item,
 * move to the next tab, or re-show the modal. The grid handlers hide header and footer cells by
 * the user's level and the grid options, save or cancel inline row edits through xData, and fill
 * dependent fields from field actions. They share ViewState["saveClicked"], the Session keys
 * "SurfaceControlParcel" and "SaveSurfaceActionRedirect", and the SurfaceAppItem and
 * SurfaceAppItemId properties.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Collections;
using System.Data;
using System.Xml.Linq;
using System.Xml.Xsl;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Xml.Serialization;
using System.Net.Mail;

using framework_business;
using framework_library;
using Telerik.Web.UI;
using static framework_business.pNums;
using static framework_library._enum;

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : ISurfaceBase
{
    /// <summary>
    /// One handler serves every save button, and the branch taken depends on the sender's ID.
    /// PerformSave's second and third arguments are true only when btnSaveDraft or btnSaveBack was
    /// clicked.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            // The flag stays true only while this handler runs. The finally block sets it back to
            // false on every exit, including the early return and the error path.
            ViewState["saveClicked"] = true;

            // A sender that is not a Control throws here and goes to the catch block. A null
            // sender returns without saving.
            Control ctrl = (Control)sender;
            if (ctrl == null)
                return;

            bool saveSuccess = PerformSave(false, ctrl.ID == "btnSaveDraft"
                , ctrl.ID == "btnSaveBack", false, "");
            // When the save fails, nothing below runs except disposing the
            // "SaveSurfaceActionRedirect" session key.
            if (saveSuccess)
            {
                pnlResult.Visible = true;
                if (ctrl.ID == "btnSaveBack" || ctrl.ID == "btnSaveDraft")
                {
                    // The id is captured before the item and its id are cleared on the next lines,
                    // because the caller-redirect branch still has to report which item was saved.
                    int savedItemId = SurfaceAppItemId;
                    //Clear form controls
                    SurfaceAppItem = null;
                    SurfaceAppItemId = 0;
                    SurfaceAppGridEditTypeId = 0;
                    // For a child surface, this looks up the parent item by ParentSurfaceItemId
                    // and then that item's surface. It builds a parcel that reopens the parent in
                    // form mode.
                    if (IsChildSurface)
                    {
                        // The two breaks below stop both loops after the first match, so only the
                        // first parent item and the first parent surface are used.
                        foreach (oSurfaceItem parentItem in (xData.GetTypedByCriteriaSpecific("recId"
                                    , typeof(oSurfaceItem), "recId", base.ParentSurfaceItemId.ToString(), ""
                                    , "pal_", false)))
                        {
                            foreach (oSurface parentSurface in (xData.GetTypedByCriteriaSpecific("recId"
                                        , typeof(oSurface), "recId", parentItem.surfaceId.ToString(), "", "pal_", false)))
                            {
                                oSurfaceControlParcel parcel = new oSurfaceControlParcel();
                                parcel.SurfaceApp = parentSurface;
                                parcel.SurfaceAppItem = parentItem;
                                // A sub-child returns to a parent that is itself a child one level
                                // up, so the saved ChildParentSurface ids become that parent's
                                // parent ids. Otherwise the parent opens as a top-level surface
                                // with every parent id set to zero.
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
                                // The next request reads the parcel from Session to decide which
                                // surface and item to show. "childAppName" carries the parent
                                // surface's name.
                                Session["SurfaceControlParcel"] = parcel;
                                Session["childAppName"] = parentSurface.name;

                                //Redirect to form
                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                                // Response.Redirect with false does not end the response, so these
                                // breaks stop the loops right after the redirect is queued. The
                                // redirect target is the page URL without its query string, plus
                                // "?mode=form".
                                break;
                            }
                            break;
                        }
                    }
                    else
                    {
                        // If a caller stored a return URL, control goes back there, with the saved
                        // item id left in Session. Otherwise the parcel keeps the current parent
                        // and child context with an empty item, and the redirect goes to the bare
                        // page URL, which shows the grid.
                        if (utils.verifySession("SaveSurfaceActionRedirect"))
                        {
                            Session["SaveSurfaceActionItemId"] = savedItemId;
                            Response.Redirect(Session["SaveSurfaceActionRedirect"].ToString(), false);
                        }
                        else
                        {
                            oSurfaceControlParcel parcel = new oSurfaceControlParcel();
                            parcel.SurfaceApp = SurfaceApp;
                            parcel.SurfaceAppItem = new oSurfaceItem();
                            parcel.ParentSurfaceId = ParentSurfaceId;
                            parcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                            parcel.ChildParentSurfaceId = ChildParentSurfaceId;
                            parcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                            parcel.IsChildSurface = IsChildSurface;
                            parcel.IsSubChildSurface = IsSubChildSurface;
                            parcel.IsClone = IsClone;
                            Session["SurfaceControlParcel"] = parcel;

                            //Redirect to grid
                            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                        }
                    }
                }
                else if (ctrl.ID == "btnSaveAndNew")
                {
                    // Selects the first tab again. For a surface named "Exam", the script is
                    // setCurrentTab(0,'fsurfaceTabsExam').
                    string resetScript = "setCurrentTab(" + 0
                        + ",'fsurfaceTabs" + SurfaceApp.name + "')";

                    // The tab-reset script is registered only on postback. The forcePostBack
                    // script for the form panel is registered every time.
                    if (this.Page.IsPostBack)
                        ScriptManager.RegisterStartupScript(this.Page
                            , this.Page.GetType(), "clickResetTrigger", resetScript, true);
                        
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType()
                        , "forceRefresh", "forcePostBack('" + pnlSurfaceForm.ClientID + "');", true);
                    // SurfaceAppItemId was not cleared in this branch, so it still holds the id of
                    // the item just saved.
                    if (utils.verifySession("SaveSurfaceActionRedirect"))
                    {
                        Session["SaveSurfaceActionItemId"] = SurfaceAppItemId;
                        Response.Redirect(Session["SaveSurfaceActionRedirect"].ToString(), false);
                    }
                    else
                    {
                        // Clears the controls, drops the loaded entity and starts a new item on
                        // the same page instead of redirecting.
                        ViewState["saveClicked"] = false;
                        ResetControls();
                        Entity = null;
                        NewItem();
                    }
                }
                else if (ctrl.ID == "btnSaveNext")
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType()
                        , "setNextTab", "ActivateNextTab();", true);
                else
                {
                    // Plain save follows the same caller-redirect rule. Without a caller, a modal
                    // surface has its modal reopened from script after the postback.
                    if (utils.verifySession("SaveSurfaceActionRedirect"))
                    {
                        Session["SaveSurfaceActionItemId"] = SurfaceAppItemId;
                        Response.Redirect(Session["SaveSurfaceActionRedirect"].ToString(), false);
                    }
                    else
                    {
                        if (SurfaceApp.isModal)
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType()
                                , "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
                    }
                }

                // Only when the routed "canvas-title" is "sales", a ReloadContacts command is
                // bubbled up the control tree for a parent control to handle.
                if (handler.GetRoutedData("canvas-title") == "sales")
                {
                    CommandEventArgs commandEventArgs = new CommandEventArgs(
                        "ReloadContacts"
                        , "");
                    RaiseBubbleEvent(null, commandEventArgs);
                }
            }
            // Runs after every save attempt that does not throw, whether or not it succeeded, so a
            // stored return URL applies to one save only.
            utils.disposeSession("SaveSurfaceActionRedirect");
        }
        catch (Exception ex)
        {
            // Errors are logged and the user is sent to /error. The finally block still resets the
            // flag.
            exception.HandleException("surface:"
                , MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        finally
        { ViewState["saveClicked"] = false; }
    }

    /// <summary>
    /// Header and footer rows apply the same visibility rules to their th* and tf* cells. Data rows
    /// only get a tooltip and a style on the user-link button.
    /// </summary>
    protected void rptSurfaceGrid_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        try
        {
            oUser usr = handler.ReturnUser();
            // Every access check compares userType for normal users and mimicUserType for mimic
            // users. For example, with a level of 3, a normal user of type 2 fails, while a mimic
            // user whose mimicUserType is 3 passes.
            if (e.Item.ItemType == ListItemType.Header)
            {
                if (e.Item.FindControl("thUserLink") != null)
                    ((HtmlTableCell)e.Item.FindControl("thUserLink")).Visible
                        = (SurfaceApp.linkUser && usr.userType == 4);

                // The DataView row filter keeps only the listing-grid field definitions, which are
                // converted to oSurfaceField objects. Each field's header cell is looked up as
                // "th" followed by the field name, and missing cells are skipped.
                foreach (oSurfaceField fld in utils.ConvertDataTableToList(new DataView(MainFieldTable, "surfaceFieldTypeId="
                    + ((int)surfaceFieldType.ListingGrid), "", DataViewRowState.CurrentRows).ToTable(), typeof(oSurfaceField)))
                {
                    if (e.Item.FindControl("th" + fld.surfaceFieldName) != null)
                        ((HtmlTableCell)e.Item.FindControl("th" + fld.surfaceFieldName)).Visible
                            = (usr.userType >= fld.accessLevel && usr.userType != (int)userType.MimicUser)
                            || (usr.mimicUserType >= fld.accessLevel && usr.userType == (int)userType.MimicUser);
                }

                // The status column depends only on the grid option, not on the user.
                if (e.Item.FindControl("thStatus") != null)
                    ((HtmlTableCell)e.Item.FindControl("thStatus")).Visible
                        = MainGridOptions.showWizardStatus;
                // The edit, view, remove and clone columns each need their grid option turned on
                // and the user to meet that action's access type.
                if (e.Item.FindControl("thEdit") != null)
                    ((HtmlTableCell)e.Item.FindControl("thEdit")).Visible
                        = MainGridOptions.allowEdit
                        && ((usr.userType >= MainGridOptions.editAccessType && usr.userType != (int)userType.MimicUser)
                        || (usr.mimicUserType >= MainGridOptions.editAccessType && usr.userType == (int)userType.MimicUser));
                if (e.Item.FindControl("thView") != null)
                    ((HtmlTableCell)e.Item.FindControl("thView")).Visible
                        = MainGridOptions.allowView
                        && ((usr.userType >= MainGridOptions.viewAccessType && usr.userType != (int)userType.MimicUser)
                        || (usr.mimicUserType >= MainGridOptions.viewAccessType && usr.userType == (int)userType.MimicUser));
                if (e.Item.FindControl("thRemove") != null)
                    ((HtmlTableCell)e.Item.FindControl("thRemove")).Visible
                        = MainGridOptions.allowRemove
                        && ((usr.userType >= MainGridOptions.removeAccessType && usr.userType != (int)userType.MimicUser)
                        || (usr.mimicUserType >= MainGridOptions.removeAccessType && usr.userType == (int)userType.MimicUser));
                if (e.Item.FindControl("thClone") != null)
                    ((HtmlTableCell)e.Item.FindControl("thClone")).Visible
                        = MainGridOptions.allowClone
                        && ((usr.userType >= MainGridOptions.cloneAccessType && usr.userType != (int)userType.MimicUser)
                        || (usr.mimicUserType >= MainGridOptions.cloneAccessType && usr.userType == (int)userType.MimicUser));
            }
            // The footer mirrors the header rules, using "tf" cell IDs.
            if (e.Item.ItemType == ListItemType.Footer)
            {
                if (e.Item.FindControl("tfUserLink") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfUserLink")).Visible
                        = (SurfaceApp.linkUser && usr.userType == 4);

                foreach (oSurfaceField fld in utils.ConvertDataTableToList(new DataView(MainFieldTable, "surfaceFieldTypeId="
                    + ((int)surfaceFieldType.ListingGrid), "", DataViewRowState.CurrentRows).ToTable(), typeof(oSurfaceField)))
                {
                    if (e.Item.FindControl("tf" + fld.surfaceFieldName) != null)
                        ((HtmlTableCell)e.Item.FindControl("tf" + fld.surfaceFieldName)).Visible
                            = (usr.userType >= fld.accessLevel && usr.userType != (int)userType.MimicUser)
                            || (usr.mimicUserType >= fld.accessLevel && usr.userType == (int)userType.MimicUser);
                }

                if (e.Item.FindControl("tfStatus") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfStatus")).Visible
                        = MainGridOptions.showWizardStatus;
                if (e.Item.FindControl("tfEdit") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfEdit")).Visible
                        = MainGridOptions.allowEdit
                        && ((usr.userType >= MainGridOptions.editAccessType && usr.userType != (int)userType.MimicUser)
                        || (usr.mimicUserType >= MainGridOptions.editAccessType && usr.userType == (int)userType.MimicUser));
                if (e.Item.FindControl("tfView") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfView")).Visible
                        = MainGridOptions.allowView
                        && ((usr.userType >= MainGridOptions.viewAccessType && usr.userType != (int)userType.MimicUser)
                        || (usr.mimicUserType >= MainGridOptions.viewAccessType && usr.userType == (int)userType.MimicUser));
                if (e.Item.FindControl("tfRemove") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfRemove")).Visible
                        = MainGridOptions.allowRemove
                        && ((usr.userType >= MainGridOptions.removeAccessType && usr.userType != (int)userType.MimicUser)
                        || (usr.mimicUserType >= MainGridOptions.removeAccessType && usr.userType == (int)userType.MimicUser));
                if (e.Item.FindControl("tfClone") != null)
                    ((HtmlTableCell)e.Item.FindControl("tfClone")).Visible
                        = MainGridOptions.allowClone
                        && ((usr.userType >= MainGridOptions.cloneAccessType && usr.userType != (int)userType.MimicUser)
                        || (usr.mimicUserType >= MainGridOptions.cloneAccessType && usr.userType == (int)userType.MimicUser));
            }
            if (e.Item.ItemType == ListItemType.Item
                || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                // User-link decoration applies only to surfaces with linkUser set.
                if (SurfaceApp.linkUser)
                {
                    // The button's CommandArgument holds the row's record id. Text that is not an
                    // integer makes Convert.ToInt32 throw, which leads to the error page.
                    if (e.Item.FindControl("lnkUserLink") != null)
                    {
                        ((HtmlTableCell)e.Item.FindControl("tdUserLink")).Visible
                            = (usr.userType == 4);

                        LinkButton lnkUserLink = (LinkButton)e.Item.FindControl("lnkUserLink");
                        int recId = Convert.ToInt32(lnkUserLink.CommandArgument);
                        foreach (oSurfaceItem itm in xData.GetTypedByCriteriaSpecific("recId"
                                    , typeof(oSurfaceItem), "recId", recId.ToString(), "", "pal_", false))
                        {
                            // The title is removed first and then set to the linked user's email.
                            // When no linked user record is found, the title becomes "no link
                            // found" and the button gets the palette-remove style.
                            bool active = false;
                            lnkUserLink.Attributes.Remove("title");
                            foreach (ovUserShared linkedUser in xData.GetTypedByCriteriaSpecific("recId"
                                    , typeof(ovUserShared), "recId", itm.userLink.ToString(), "", "pal_", false))
                            {
                                active = true;
                                lnkUserLink.Attributes.Add("title", linkedUser.email);
                            }
                            if (!active)
                            {
                                lnkUserLink.Attributes.Add("title", "no link found");
                                lnkUserLink.CssClass = "fa fa-users palette-remove";
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:"
                , MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// ItemCreated runs each time rows are created, including on postbacks, so the button's Click
    /// handler is wired up again each time. Registering the button with the ScriptManager makes it
    /// cause a full postback instead of a partial one.
    /// </summary>
    protected void rptSurfaceGrid_ItemCreated(object sender, RepeaterItemEventArgs e)
    {
        ScriptManager sm = ScriptManager.GetCurrent(Page);
        LinkButton surfaceButtonSurfaceBuilderForm = e.Item.FindControl("ApplicantInformation_ApplicantInformation_SBFCandidateReport") as LinkButton;
        if(surfaceButtonSurfaceBuilderForm != null)
        {
            surfaceButtonSurfaceBuilderForm.Click += new EventHandler(this.surfaceButton_Click);

            sm.RegisterPostBackControl(surfaceButtonSurfaceBuilderForm);
        }
    }
    protected void rptSurfaceGrid_PreRender(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// The RepeaterItem is taken as the clicked button's grandparent, so it relies on that nesting
    /// in the markup. The FullGridInlineUpd2 edit type saves the whole repeater; any other type
    /// saves only the current row.
    /// </summary>
    protected void lnkSaveRow_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem item = (RepeaterItem)((LinkButton)sender).Parent.Parent;

                oSurfaceItem surfaceAppItem = new oSurfaceItem();
                ArrayList alNewValues = new ArrayList();

                if (SurfaceApp != null)
                {
                    if (SurfaceAppGridEditTypeId == (int)surfaceGridEditType.FullGridInlineUpd2)
                    {
                        SaveSurfaceGrid((Repeater)item.Parent, SurfaceApp.recId, false, 0);
                    }
                    else
                    {
                        if (SurfaceAppItem != null)
                        {
                            surfaceAppItem = SurfaceAppItem;
                            // SaveSurfaceRow fills the item and the new field values by reference
                            // from the row's controls. The field values and the query table are
                            // written only if the item update returns true.
                            SaveSurfaceRow(ref surfaceAppItem, ref alNewValues, item);

                            if (xData.UpdateTyped("recId", surfaceAppItem.recId.ToString(),
                                    typeof(oSurfaceItem), surfaceAppItem, "pal_", false))
                            {
                                xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData)
                                    , alNewValues, "pal_", false);
                                //Dashboard Reporting (update) on Grid Inline Edit
                                xData.SaveSurfaceItemToQueryTable(surfaceAppItem.surfaceId, surfaceAppItem.recId, false, false);

                                //Inline Grid Edit
                                SurfaceAppItem = surfaceAppItem;
                                SurfaceAppItemId = surfaceAppItem.recId;

                                // After a successful save, the row leaves edit mode and is shown
                                // with the saved item.
                                ToggleRowEdit(surfaceAppItem.recId, surfaceAppItem, false, item);
                            }
                        }
                    }
                    // Keeps the same grid tab selected after the postback.
                    if (item.Parent != null && item.Parent.GetType()
                                == typeof(Repeater))
                        KeepSelectedGridTab((Repeater)item.Parent);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:"
                , MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Cancel writes nothing. It only switches the row out of edit mode using the item held in
    /// SurfaceAppItem, or does nothing when no item is held.
    /// </summary>
    protected void lnkCancel_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                RepeaterItem item = (RepeaterItem)((LinkButton)sender).Parent.Parent;

                oSurfaceItem surfaceAppItem = new oSurfaceItem();
                ArrayList alNewValues = new ArrayList();

                if (SurfaceApp != null)
                {
                    if (SurfaceAppItem != null)
                    {
                        surfaceAppItem = SurfaceAppItem;

                        ToggleRowEdit(surfaceAppItem.recId, surfaceAppItem, false, item);
                    }
                }
                if (item.Parent.GetType() == typeof(Repeater))
                    KeepSelectedGridTab((Repeater)item.Parent);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:"
                , MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Finds field definitions named like the changed textbox, then every field whose actionSource
    /// is that field. It runs each target field's action and writes the result into the control
    /// whose ID is the target field's name. This handler has no try/catch, so its exceptions are
    /// not routed to the error page.
    /// </summary>
    protected void surfaceTextBox_TextChanged(object sender, EventArgs e)
    {
        TextBox txtBox = (TextBox)sender;
        foreach (oSurfaceField field in (xData.GetTypedByCriteriaSpecific("recId"
                    , typeof(oSurfaceField), "surfaceFieldName", txtBox.ID, "", "pal_", false)))
        {
            foreach (oSurfaceField actField in (xData.GetTypedByCriteriaSpecific("recId"
                        , typeof(oSurfaceField), "actionSource", field.recId.ToString(), "", "pal_", false)))
            {
                string fieldName = actField.surfaceFieldName;
                string action = actField.action.ToString();
                // The result starts empty, so an action that does not apply, fails to parse, or is
                // not one of the three known actions clears the target textbox. If several actions
                // match, the last one's result is used.
                string actionResult = string.Empty;
                foreach (oSurfaceAction act in (xData.GetTypedByCriteriaSpecific("recId"
                            , typeof(oSurfaceAction), "recId", action, "", "pal_", false)))
                {
                    switch (act.action)
                    {
                        case "VAT":
                            // VAT is calculated only when the setup is VAT registered; otherwise
                            // the target is cleared.
                            oSetup setup = handler.ReturnSetup(false);
                            if (setup.vatRegistered)
                            {
                                // Text that does not parse as a decimal leaves the result empty.
                                // The result is formatted as N2, so a result of 1234.5 shows as
                                // "1,234.50" under an English culture.
                                decimal amount;
                                if (decimal.TryParse(txtBox.Text, out amount))
                                    actionResult = utils.CalculateVAT(setup.vatRate, amount, false).ToString("N2");
                            }
                            break;
                        case "Age":
                            // A date-picker source is parsed as a date of birth. Any other
                            // source's text is passed to CalculateAge as an ID number.
                            if (field.surfaceFieldTypeId == (int)surfaceFieldType.DatePicker)
                            {
                                DateTime dob;
                                if (DateTime.TryParse(txtBox.Text, out dob))
                                    actionResult = utils.CalculateAge(dob).ToString();
                            }
                            else
                                actionResult = utils.CalculateAge(idNumber: txtBox.Text).ToString();
                            break;
                        case "Gender":
                            // The gender is taken from the text through formatGenderFromID, and
                            // its result is written as a string.
                            actionResult = utils.formatGenderFromID(txtBox.Text).ToString();
                            break;
                    }
                }
                ((TextBox)FindControl(fieldName)).Text = actionResult;
            }
        }
    }

}
