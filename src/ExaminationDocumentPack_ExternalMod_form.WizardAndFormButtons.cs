/*
 * Handles the button, link and checkbox events of a surface form. These cover copying one field's
 * value into another, the wizard's finish, next, previous and cancel steps, jumps to other pages,
 * and save commands bubbled up from child controls. Most navigation builds an
 * oSurfaceControlParcel from the current surface state and stores it in
 * Session["SurfaceControlParcel"]. It then redirects to the current URL without its query string,
 * adding ?mode=form or ?mode=view where needed. The wizard step handlers act only after
 * PerformSave returns true, and send any exception to exception.HandleException before redirecting
 * to /error.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : framework_business.ISurfaceBase
{
    /// <summary>
    /// Fills fields whose configured action is Copy. Every field record named after the clicked
    /// button is checked, and its source field is found through actionSource. If the source lives
    /// on another surface and this form is a child surface, the value comes from the parent item's
    /// stored data. Otherwise it is read from the source control on this same form.
    /// </summary>
    protected void surfaceActionButton_Click(object sender, EventArgs e)
    {
        // The button ID minus its first three characters is the field name. For example, an ID of
        // "btnAddress" gives "Address".
        string fieldName = ((Button)sender).ID.Substring(3);

        foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", fieldName, "", "pal_", false))
        {
            // Only the first action record returned for sf.action is checked, and only the action
            // "Copy" leads to any copying.
            if (((oSurfaceAction)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", sf.action.ToString(), "", "pal_", false)[0]).action == "Copy")
            {
                string sfControl = sf.surfaceFieldName;
                // The stored numeric type id becomes a pNums.FieldType that drives both switches
                // below. An id matching no case falls to default, and nothing is copied.
                pNums.FieldType fieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), sf.surfaceFieldTypeId);
                // The source field record. Its surfaceId decides which of the two copy paths below
                // is taken.
                oSurfaceField actionSF = (oSurfaceField)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", sf.actionSource.ToString(), "", "pal_", false)[0];

                // Cross-surface copy. On a child form whose source field belongs to another
                // surface, the parent item's saved values are the source.
                if (actionSF.surfaceId != sf.surfaceId && IsChildSurface)
                {
                    // The lookup key is a comma-joined pair matching the two criteria names in
                    // order, for example item 42 and field 7 give "42,7". The field is skipped
                    // if the parent item has no stored value for the source field.
                    ArrayList actionDataList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldId", ParentSurfaceItemId.ToString() + "," + actionSF.recId.ToString(), "", "pal_", false);
                    if (actionDataList == null || actionDataList.Count == 0)
                        continue;
                    // Only the first stored record is used. The typed column read from it (char,
                    // num, decimal or date) depends on the target field's type.
                    oSurfaceFieldData actionData = (oSurfaceFieldData)actionDataList[0];
                    switch (fieldType)
                    {
                        // YesNo fields are never copied, in this branch or the same-surface one.
                        case pNums.FieldType.YesNo:
                            break;
                        case pNums.FieldType.Text:
                            if (pnlSurfaceForm.FindControl(sfControl) != null && pnlSurfaceForm.FindControl(sfControl) != null)
                                ((TextBox)pnlSurfaceForm.FindControl(sfControl)).Text = actionData.surfaceFieldValueChar;
                            break;
                        case pNums.FieldType.Number:
                            if (pnlSurfaceForm.FindControl(sfControl) != null && pnlSurfaceForm.FindControl(sfControl) != null)
                                ((TextBox)pnlSurfaceForm.FindControl(sfControl)).Text = actionData.surfaceFieldValueNum.ToString();
                            break;
                        // The decimal is turned into a string and then formatted by
                        // utils.returnFormattedDecimal, with false passed as its second argument.
                        case pNums.FieldType.Decimal:
                            if (pnlSurfaceForm.FindControl(sfControl) != null && pnlSurfaceForm.FindControl(sfControl) != null)
                                ((TextBox)pnlSurfaceForm.FindControl(sfControl)).Text = utils.returnFormattedDecimal(Convert.ToString(actionData.surfaceFieldValueDecimal), false);
                            break;
                        // Written as a two-digit day, two-digit month and four-digit year,
                        // separated by slashes.
                        case pNums.FieldType.Date:
                            if (pnlSurfaceForm.FindControl(sfControl) != null && pnlSurfaceForm.FindControl(sfControl) != null)
                                ((TextBox)pnlSurfaceForm.FindControl(sfControl)).Text = actionData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                            break;
                        // SalValue reads the character column, the same as Text.
                        case pNums.FieldType.SalValue:
                            if (pnlSurfaceForm.FindControl(sfControl) != null && pnlSurfaceForm.FindControl(sfControl) != null)
                                ((TextBox)pnlSurfaceForm.FindControl(sfControl)).Text = actionData.surfaceFieldValueChar;
                            break;
                        case pNums.FieldType.DateTime:
                            // idx counts parts from 1 and becomes the suffix of the child
                            // control's name.
                            int idx = 0;
                            // A date-time value is stored as parts joined by "~|~". Each part is
                            // matched to a child control named with the field name plus the part's
                            // 1-based position. Empty parts are kept, so positions stay aligned.
                            string[] paramsDateTime = actionData.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None);
                            foreach (string param in paramsDateTime)
                            {
                                idx += 1;
                                // Under setup code "STUD-1", the second part goes to a drop-down
                                // with suffix "2dd" rather than to a text box. Every other
                                // position still uses a text box.
                                if (idx == 2 && handler.ReturnSetup(false).code == "STUD-1")
                                {
                                    DropDownList ddlTime = (DropDownList)pnlSurfaceForm.FindControl(sfControl + idx + "dd");
                                    if (ddlTime != null)
                                    {
                                        // The value is selected only when the list already holds
                                        // it. Setting SelectedValue to a missing value would
                                        // throw. A part shorter than three characters is skipped.
                                        if (param.Length >= 3 && ddlTime.Items.FindByValue(param.Substring(3)) != null)
                                            ddlTime.SelectedValue = param.Substring(3);
                                    }
                                }
                                else
                                {
                                    // For example, the third part of field "Visit" goes to the
                                    // control "Visit3".
                                    TextBox dateTimeChildTB = (TextBox)pnlSurfaceForm.FindControl(sfControl + idx);
                                    if (dateTimeChildTB != null)
                                    {
                                        // A part fills a text box only when its embedded position
                                        // matches the loop counter. Parts that are out of order or
                                        // badly numbered are left out, as are parts shorter than
                                        // three characters.
                                        if (param.Length >= 3 && param.Substring(1, 1) == idx.ToString())
                                        {
                                            // For example, a part "a2bXYZ" at position 2 has "2"
                                            // at index 1, so the text box gets "XYZ". Only one
                                            // character is compared, so positions from 10 on can
                                            // never match.
                                            dateTimeChildTB.Text = param.Substring(3);
                                        }
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Same-surface copy. This finds the same record as actionSF, and its name is
                    // used to read the value straight from the rendered form.
                    string actionControl = ((oSurfaceField)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", sf.actionSource.ToString(), "", "pal_", false)[0]).surfaceFieldName;

                    switch (fieldType)
                    {
                        case pNums.FieldType.YesNo:
                            break;
                        case pNums.FieldType.Text:
                        case pNums.FieldType.Number:
                        case pNums.FieldType.Decimal:
                        case pNums.FieldType.Date:
                        case pNums.FieldType.SalValue:
                            // These types copy the source text box's text as it stands, with no
                            // parsing or reformatting. The copy happens only when both controls
                            // are found.
                            if (pnlSurfaceForm.FindControl(sfControl) != null && pnlSurfaceForm.FindControl(actionControl) != null)
                                ((TextBox)pnlSurfaceForm.FindControl(sfControl)).Text = ((TextBox)pnlSurfaceForm.FindControl(actionControl)).Text;
                            break;
                        // A date-time field is made of child controls with suffixes 1 to 6. Each
                        // pair is copied only when both the source child and the target child
                        // exist, so a missing child skips just that one part.
                        case pNums.FieldType.DateTime:
                            TextBox child1TB = (TextBox)pnlSurfaceForm.FindControl(actionControl + 1);
                            TextBox secondTextBox1 = (TextBox)pnlSurfaceForm.FindControl(sfControl + 1);
                            if (secondTextBox1 != null && child1TB != null)
                                secondTextBox1.Text = child1TB.Text;
                            DropDownList ddlTimeFrom;
                            DropDownList ddlTimeTo;
                            TextBox child2TB;
                            TextBox secondTextBox2;
                            // Under STUD-1 the second child is a drop-down, and it is copied by
                            // index rather than by value. Both lists must hold the same items in
                            // the same order for the chosen entry to match.
                            if (handler.ReturnSetup(false).code == "STUD-1")
                            {
                                ddlTimeFrom = (DropDownList)pnlSurfaceForm.FindControl(actionControl + "2dd");
                                ddlTimeTo = (DropDownList)pnlSurfaceForm.FindControl(sfControl + "2dd");
                                if (ddlTimeTo != null && ddlTimeFrom != null)
                                    ddlTimeTo.SelectedIndex = ddlTimeFrom.SelectedIndex;
                            }
                            else
                            {
                                // Outside STUD-1, the second child is a text box like the others.
                                child2TB = (TextBox)pnlSurfaceForm.FindControl(actionControl + 2);
                                secondTextBox2 = (TextBox)pnlSurfaceForm.FindControl(sfControl + 2);
                                if (secondTextBox2 != null && child2TB != null)
                                    secondTextBox2.Text = child2TB.Text;
                            }
                            TextBox child3TB = (TextBox)pnlSurfaceForm.FindControl(actionControl + 3);
                            TextBox secondTextBox3 = (TextBox)pnlSurfaceForm.FindControl(sfControl + 3);
                            if (secondTextBox3 != null && child3TB != null)
                                secondTextBox3.Text = child3TB.Text;
                            TextBox child4TB = (TextBox)pnlSurfaceForm.FindControl(actionControl + 4);
                            TextBox secondTextBox4 = (TextBox)pnlSurfaceForm.FindControl(sfControl + 4);
                            if (secondTextBox4 != null && child4TB != null)
                                secondTextBox4.Text = child4TB.Text;
                            TextBox child5TB = (TextBox)pnlSurfaceForm.FindControl(actionControl + 5);
                            TextBox secondTextBox5 = (TextBox)pnlSurfaceForm.FindControl(sfControl + 5);
                            if (secondTextBox5 != null && child5TB != null)
                                secondTextBox5.Text = child5TB.Text;
                            TextBox child6TB = (TextBox)pnlSurfaceForm.FindControl(actionControl + 6);
                            TextBox secondTextBox6 = (TextBox)pnlSurfaceForm.FindControl(sfControl + 6);
                            if (secondTextBox6 != null && child6TB != null)
                                secondTextBox6.Text = child6TB.Text;
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Completes the wizard. It saves through PerformSave(true, false, true), marks the item as
    /// wizard-complete with lastTabCompleted reset to 0, and writes the item back. It then picks
    /// where to go from the user's type and the setup code. When the save returns false, nothing
    /// else happens in this handler.
    /// </summary>
    protected void btnFinish_Click(object sender, EventArgs e)
    {
        try
        {
            if (PerformSave(true, false, true))
            {
                SurfaceAppItem.isWizardCompleted = true;
                SurfaceAppItem.lastTabCompleted = 0;
                // The completion flags are saved before any navigation is decided.
                xData.UpdateTyped("recId", SurfaceAppItem.recId.ToString(), typeof(oSurfaceItem), SurfaceAppItem, "pal_", false);

                // With no user in session, no redirect or modal is issued, and only the
                // modal-closing script below may run.
                if (utils.verifySession("user"))
                {
                    oUser user = (oUser)Session["user"];
                    oSetup setup = handler.ReturnSetup(false);
                    // This branch takes a userType of 2 or more, or any userType under setup code
                    // GLOB-1, and excludes pNums.UserType.Mimic in both cases.
                    if ((user.userType >= 2 || handler.ReturnSetup(false).code == "GLOB-1") && user.userType != (int)pNums.UserType.Mimic)
                    {
                        // Clears the current item, edit type and active tab before navigating,
                        // unlike the userType 1 branch.
                        SurfaceAppItem = null;
                        SurfaceAppItemId = 0;
                        SurfaceAppGridEditTypeId = 0;
                        ActiveTabPanel = string.Empty;

                        // A child form returns to its parent. The parent item and its surface are
                        // looked up, and the breaks mean only the first match of each is used.
                        if (IsChildSurface)
                        {
                            foreach (oSurfaceItem siChild in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", ParentSurfaceItemId.ToString(), "", "pal_", false))
                            {
                                foreach (oSurface saChild in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", siChild.surfaceId.ToString(), "", "pal_", false))
                                {
                                    oSurfaceControlParcel scParcel = new oSurfaceControlParcel();
                                    scParcel.SurfaceApp = saChild;
                                    scParcel.SurfaceAppItem = siChild;

                                    // For a sub-child, the grandparent ids become the parent ids,
                                    // so the parent reopens as a child one level up. Otherwise the
                                    // parent reopens as a top-level form with every parent id
                                    // zeroed.
                                    if (IsSubChildSurface)
                                    {
                                        scParcel.ParentSurfaceId = ChildParentSurfaceId;
                                        scParcel.ParentSurfaceItemId = ChildParentSurfaceItemId;
                                        scParcel.ChildParentSurfaceId = 0;
                                        scParcel.ChildParentSurfaceItemId = 0;
                                        scParcel.IsChildSurface = true;
                                        scParcel.IsSubChildSurface = false;
                                        scParcel.IsClone = false;
                                    }
                                    else
                                    {
                                        scParcel.ParentSurfaceId = 0;
                                        scParcel.ParentSurfaceItemId = 0;
                                        scParcel.ChildParentSurfaceId = 0;
                                        scParcel.ChildParentSurfaceItemId = 0;
                                        scParcel.IsChildSurface = false;
                                        scParcel.IsSubChildSurface = false;
                                        scParcel.IsClone = false;
                                    }

                                    Session["SurfaceControlParcel"] = scParcel;

                                    // Records the name of the surface being opened.
                                    Session["childAppName"] = saChild.name;

                                    // Passing false lets the response carry on instead of aborting
                                    // the thread. The catch block is not hit by a thread abort,
                                    // but the code after this call still runs.
                                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                                    break;
                                }
                                break;
                            }
                        }
                        else
                        {
                            // A top-level form reloads itself with a new empty item. It keeps its
                            // parent ids and its child and clone flags, but resets the
                            // child-parent ids and the sub-child flag.
                            oSurfaceControlParcel scParcel = new oSurfaceControlParcel();
                            scParcel.SurfaceApp = SurfaceApp;
                            scParcel.SurfaceAppItem = new oSurfaceItem();
                            scParcel.ParentSurfaceId = ParentSurfaceId;
                            scParcel.ParentSurfaceItemId = ParentSurfaceItemId;
                            scParcel.ChildParentSurfaceId = 0;
                            scParcel.ChildParentSurfaceItemId = 0;
                            scParcel.IsChildSurface = IsChildSurface;
                            scParcel.IsSubChildSurface = false;
                            scParcel.IsClone = IsClone;

                            Session["SurfaceControlParcel"] = scParcel;

                            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                        }
                    }
                    else if (user.userType == 1 && setup.code != "SHOU-1")
                    {
                        // userType 1 outside setup code SHOU-1 navigates the same way, with two
                        // differences. The current item state is not cleared first, and the
                        // top-level parcel keeps the child-parent ids and the sub-child flag.
                        if (IsChildSurface)
                        {
                            foreach (oSurfaceItem siChild in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", ParentSurfaceItemId.ToString(), "", "pal_", false))
                            {
                                foreach (oSurface saChild in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", siChild.surfaceId.ToString(), "", "pal_", false))
                                {
                                    oSurfaceControlParcel scParcel = new oSurfaceControlParcel();
                                    scParcel.SurfaceApp = saChild;
                                    scParcel.SurfaceAppItem = siChild;

                                    if (IsSubChildSurface)
                                    {
                                        scParcel.ParentSurfaceId = ChildParentSurfaceId;
                                        scParcel.ParentSurfaceItemId = ChildParentSurfaceItemId;
                                        scParcel.ChildParentSurfaceId = 0;
                                        scParcel.ChildParentSurfaceItemId = 0;
                                        scParcel.IsChildSurface = true;
                                        scParcel.IsSubChildSurface = false;
                                        scParcel.IsClone = false;
                                    }
                                    else
                                    {
                                        scParcel.ParentSurfaceId = 0;
                                        scParcel.ParentSurfaceItemId = 0;
                                        scParcel.ChildParentSurfaceId = 0;
                                        scParcel.ChildParentSurfaceItemId = 0;
                                        scParcel.IsChildSurface = false;
                                        scParcel.IsSubChildSurface = false;
                                        scParcel.IsClone = false;
                                    }

                                    Session["SurfaceControlParcel"] = scParcel;

                                    Session["childAppName"] = saChild.name;

                                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                                    break;
                                }
                                break;
                            }
                        }
                        else
                        {
                            oSurfaceControlParcel scParcel = new oSurfaceControlParcel();
                            scParcel.SurfaceApp = SurfaceApp;
                            scParcel.SurfaceAppItem = new oSurfaceItem();
                            scParcel.ParentSurfaceId = ParentSurfaceId;
                            scParcel.ParentSurfaceItemId = ParentSurfaceItemId;
                            scParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                            scParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                            scParcel.IsChildSurface = IsChildSurface;
                            scParcel.IsSubChildSurface = IsSubChildSurface;
                            scParcel.IsClone = IsClone;

                            Session["SurfaceControlParcel"] = scParcel;

                            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                        }
                    }
                    else
                    {
                        // A user who matches neither rule above, such as userType 1 under SHOU-1,
                        // is removed from the session and shown the modCompleteReg modal instead
                        // of being redirected.
                        utils.disposeSession("user");
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myRegModal", "$('#modCompleteReg').modal();", true);
                    }
                }

                // This runs even after a redirect was requested, because these redirects do not
                // end the response.
                if (SurfaceApp.isModal)
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true);
            }
        }
        catch (Exception ex)
        {
            // The "surface:" prefix and the method name tag the logged error before the user is
            // sent to the error page.
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Moves the wizard forward after a save that does not complete it. On success the next tab is
    /// chosen from the ordered tab fields and custom visibility is applied again. On failure
    /// MaintainActiveTab keeps the current tab.
    /// </summary>
    protected void btnNext_Click(object sender, EventArgs e)
    {
        try
        {
            // Runs before the tab list is read and the form is saved, with a fixed field name.
            SetPatientType("PatientType_PatientType_PatientType");
            // The tab fields are active, editable, top-level fields of type Tab on this surface,
            // ordered by sequence. The values line up with the five criteria names, so surface 12
            // gives "12,1,0,0," followed by the Tab type id.
            ArrayList tabFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                    "surfaceId,isActive,isReadonly,parentId,surfaceFieldTypeId", SurfaceApp.recId
                        + ",1,0,0," + (int)pNums.FieldType.Tab, "sequence", "pal_", false);
            if (PerformSave(false, false, false))
            {
                SetNextTab(tabFields);
                SetCustomVisible();

                // Registers the script that shows the modal whose id ends with the surface name,
                // so a modal form is shown again after the partial postback.
                if (SurfaceApp.isModal)
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
            }
            else
            {
                MaintainActiveTab(tabFields, false);
            }
            // The update panel is refreshed on both outcomes, so either the new tab or the kept
            // tab is sent back.
            upSurface.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Moves back one tab without saving. Its tab query leaves out the isReadonly criterion used by
    /// btnNext, so read-only tabs are included here.
    /// </summary>
    protected void btnPrevious_Click(object sender, EventArgs e)
    {
        try
        {
            ArrayList tabFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId",
                    SurfaceApp.recId + ",1,0," + (int)pNums.FieldType.Tab, "sequence", "pal_", false);

            SetPreviousTab(tabFields);
            upSurface.Update();
            if (SurfaceApp.isModal)
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Leaves the wizard without saving. It clears the item state and then navigates like the
    /// finish handler's first branch, except that the top-level parcel also keeps the child-parent
    /// ids and the sub-child flag.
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
                // As in finish, only the first parent item and its first surface are used, through
                // the two breaks.
                foreach (oSurfaceItem siChild in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", ParentSurfaceItemId.ToString(), "", "pal_", false))
                {
                    foreach (oSurface saChild in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", siChild.surfaceId.ToString(), "", "pal_", false))
                    {
                        oSurfaceControlParcel scParcel = new oSurfaceControlParcel();
                        scParcel.SurfaceApp = saChild;
                        scParcel.SurfaceAppItem = siChild;

                        if (IsSubChildSurface)
                        {
                            scParcel.ParentSurfaceId = ChildParentSurfaceId;
                            scParcel.ParentSurfaceItemId = ChildParentSurfaceItemId;
                            scParcel.ChildParentSurfaceId = 0;
                            scParcel.ChildParentSurfaceItemId = 0;
                            scParcel.IsChildSurface = true;
                            scParcel.IsSubChildSurface = false;
                            scParcel.IsClone = false;
                        }
                        else
                        {
                            scParcel.ParentSurfaceId = 0;
                            scParcel.ParentSurfaceItemId = 0;
                            scParcel.ChildParentSurfaceId = 0;
                            scParcel.ChildParentSurfaceItemId = 0;
                            scParcel.IsChildSurface = false;
                            scParcel.IsSubChildSurface = false;
                            scParcel.IsClone = false;
                        }

                        Session["SurfaceControlParcel"] = scParcel;

                        Session["childAppName"] = saChild.name;

                        // The redirect does not end the response, so the breaks that follow still
                        // run.
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                        break;
                    }
                    break;
                }
            }
            else
            {
                oSurfaceControlParcel scParcel = new oSurfaceControlParcel();
                scParcel.SurfaceApp = SurfaceApp;
                scParcel.SurfaceAppItem = new oSurfaceItem();
                scParcel.ParentSurfaceId = ParentSurfaceId;
                scParcel.ParentSurfaceItemId = ParentSurfaceItemId;
                scParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                scParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                scParcel.IsChildSurface = IsChildSurface;
                scParcel.IsSubChildSurface = IsSubChildSurface;
                scParcel.IsClone = IsClone;

                Session["SurfaceControlParcel"] = scParcel;

                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Only registers a script that shows the modal whose id is "modMediSwitchMSV" plus the surface
    /// name. Nothing is saved.
    /// </summary>
    protected void btnMediswitch_Click(object sender, EventArgs e)
    {
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modMediSwitchMSV", "$('#modMediSwitchMSV" + SurfaceApp.name + "').modal();", true);
    }

    /// <summary>
    /// Opens the enquiry page for the account whose id is in the clicked link's CommandArgument.
    /// int.Parse throws on an empty or non-numeric argument, and this handler has no catch.
    /// </summary>
    protected void btnDebtors_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            int accountid = int.Parse(((LinkButton)sender).CommandArgument);

            // A new oUser is passed to SetAccountItem when no user is in session.
            oUser user = new oUser();
            if (utils.verifySession("user"))
                user = (oUser)Session["user"];

            int surfaceFieldNotes = 0;

            // Records the first active ChildAppNotesList field on this surface, or 0 when there is
            // none. Its record id, not its name, goes into the session.
            foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + ((int)pNums.FieldType.ChildAppNotesList) + ",1", "", "pal_", false))
            {
                surfaceFieldNotes = sf.recId;
                break;
            }

            Session["noteSurfaceFieldName"] = surfaceFieldNotes;

            // The account built by xDebtors.SetAccountItem and the "Redirected" load type are left
            // in session for the enquiry page.
            Session["account"] = xDebtors.SetAccountItem(accountid, SurfaceApp.recId, user);
            Session["loadType"] = "Redirected";
            Response.Redirect("/pages/enquiry", false);
        }
    }

    /// <summary>
    /// Sends the user to a page named after the canvas linked to the field whose name equals the
    /// clicked link's ID. If several canvases match, the last one wins. With none, the item id is
    /// still stored but no redirect happens.
    /// </summary>
    protected void btnComposite_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);

            string controlName = string.Empty;

            foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", ((LinkButton)sender).ID, "", "pal_", false))
                foreach (oCanvas c in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "recId", sf.contentId.ToString(), "", "pal_", false))
                    controlName = c.name;

            // The clicked item's id is stored before the redirect decision, whether or not a page
            // is found.
            Session["surfaceItemId"] = surfaceItemId;

            if (controlName != string.Empty)
                Response.Redirect("/pages/" + controlName, false);
        }
    }

    /// <summary>
    /// Reloads this surface with a new empty item and keeps every parent, child and clone setting.
    /// </summary>
    protected void btnClose_Click(object sender, EventArgs e)
    {
        try
        {
            oSurfaceControlParcel scParcel = new oSurfaceControlParcel();
            scParcel.SurfaceApp = SurfaceApp;
            scParcel.SurfaceAppItem = new oSurfaceItem();
            scParcel.ParentSurfaceId = ParentSurfaceId;
            scParcel.ParentSurfaceItemId = ParentSurfaceItemId;
            scParcel.ChildParentSurfaceId = ChildParentSurfaceId;
            scParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
            scParcel.IsChildSurface = IsChildSurface;
            scParcel.IsSubChildSurface = IsSubChildSurface;
            scParcel.IsClone = IsClone;
            Session["SurfaceControlParcel"] = scParcel;

            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
        }
        catch (Exception ex)
        {
            // Uses the "Master:" prefix, unlike the other handlers' "surface:".
            exception.HandleException("Master:", MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Catches commands bubbled up from child controls. Only SaveParentSurfaceItem is acted on: the
    /// parent item is loaded, saved through SaveBubbleData, made the current item, and a creation
    /// note is written. Returning true marks the event as handled so it stops bubbling. Any other
    /// command also returns true.
    /// </summary>
    protected override bool OnBubbleEvent(object source, EventArgs args)
    {
        try
        {
            // Event args that are not CommandEventArgs make this cast throw. The catch turns that
            // into false, so such events keep bubbling.
            CommandEventArgs ceArgs = (CommandEventArgs)args;
            if (ceArgs.CommandName == "SaveParentSurfaceItem")
            {
                // The command argument holds the parent item's record id as text.
                int parentSurfaceItemId = int.Parse(ceArgs.CommandArgument.ToString());

                ArrayList parentItems = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", parentSurfaceItemId.ToString(), "", "pal_", false);
                if (parentItems != null && parentItems.Count > 0)
                {
                    oSurfaceItem appItem = (oSurfaceItem)parentItems[0];
                    // The item is saved before it becomes the current item, so the note below uses
                    // the id of a stored item.
                    SaveBubbleData(appItem);
                    SurfaceAppItem = appItem;
                    SurfaceAppItemId = appItem.recId;

                    string saveFlagFieldName = "";

                    // The same first-active notes-list lookup as btnDebtors, but the field name is
                    // kept for the note. It stays empty when no such field exists.
                    foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                            "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.ChildAppNotesList + ",1", "", "pal_", false))
                    {
                        saveFlagFieldName = sf.surfaceFieldName;
                        break;
                    }

                    // The note is filed under the Surface module with type ManicPanic, points at
                    // the current item, and is credited to the item's creator rather than the
                    // session user.
                    oNote createNote = new oNote();
                    createNote.moduleId = (int)pNums.Module.Surface;
                    createNote.typeId = (int)pNums.SurfaceType.ManicPanic;
                    createNote.entityId = SurfaceAppItemId;
                    createNote.title = "Surface Item Created";
                    createNote.caption = "A new surface item was created.";
                    createNote.dateSaved = DateTime.Now;
                    createNote.userIdSaved = appItem.createdBy;
                    createNote.isActive = true;
                    createNote.fieldName = saveFlagFieldName;
                    // The record id returned by SaveTyped is written back onto the note.
                    createNote.recId = xData.SaveTyped("recId", typeof(oNote), createNote, "pal_", false);

                    // Leaves a "saved" flag in session.
                    Session["newItem"] = "saved";

                }
                else
                {
                    // An unknown parent id returns false, so the command keeps bubbling.
                    return false;
                }
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// An empty CommandArgument skips everything. A non-numeric one makes int.Parse throw, since
    /// there is no catch here.
    /// </summary>
    protected void btnSales_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null
            && ((LinkButton)sender).CommandArgument != "")
        {
            int accountid = int.Parse(((LinkButton)sender).CommandArgument);

            // The contact from xSales.SetSalesContact is left in session for the sales page.
            Session["sales"] = xSales.SetSalesContact(accountid);
            Response.Redirect("/pages/sales", false);
        }
    }

    /// <summary>
    /// Turns the inline buttons on or off to match the checkbox, then refreshes the update panel in
    /// every case.
    /// </summary>
    protected void chkToggleLayout_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox chkToggle = (CheckBox)sender;
        if (chkToggle != null)
        {
            EnableInlineButtons(chkToggle.Checked);
        }

        upSurface.Update();
    }
    protected void lnkGridView_Click(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Opens view mode on the same item, since the current item is kept. The child-parent ids and
    /// the sub-child flag are not set, so they keep the parcel's defaults.
    /// </summary>
    protected void lnkCompareView_Click(object sender, EventArgs e)
    {
        oSurfaceControlParcel scParcel = new oSurfaceControlParcel();
        scParcel.SurfaceApp = SurfaceApp;
        scParcel.SurfaceAppItem = SurfaceAppItem;
        scParcel.ParentSurfaceId = ParentSurfaceId;
        scParcel.ParentSurfaceItemId = ParentSurfaceItemId;
        scParcel.IsChildSurface = IsChildSurface;
        scParcel.IsClone = IsClone;
        Session["SurfaceControlParcel"] = scParcel;

        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
    }

    /// <summary>
    /// Makes a click anywhere on the checkbox's parent panel post back with the checkbox's UniqueID
    /// as the event target. The zero-delay setTimeout runs the postback after the click handling
    /// finishes. The parent must be a Panel, or the cast throws.
    /// </summary>
    protected void CheckBox_FixAutoPostBack_OnPreRender(object sender, EventArgs e)
    {
        CheckBox chk = (CheckBox)sender;
        ((Panel)chk.Parent).Attributes.Add("onclick", @"javascript:setTimeout('__doPostBack(\'" + chk.UniqueID + @"\',\'\')', 0)");
    }

    /// <summary>
    /// Reloads the form from the current item, using the custom populate method for published
    /// surfaces and the standard one otherwise. Then TogglePanels is called with the form panel's
    /// ID.
    /// </summary>
    protected void lnkRefresh_Click(object sender, EventArgs e)
    {
        if (SurfaceApp.isPublished)
            PopulateSurfaceFormCustom(SurfaceAppItem, false);
        else
            PopulateSurfaceForm(SurfaceAppItem, false);

        TogglePanels(pnlSurfaceForm.ID);
    }
}
