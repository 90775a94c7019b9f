/*
 * Handles the button, link and checkbox events of the surface form, a multi-tab wizard that edits
 * one surface item and can be nested as a child or sub-child of another item's form. Most handlers
 * work on the shared page state (SurfaceApp, SurfaceAppItem, the parent and child-parent ids and
 * flags) and on records loaded through xData with the "pal_" prefix. Leaving the form is done by
 * packing that state into an oSurfaceControlParcel, storing it in Session["SurfaceControlParcel"]
 * and redirecting to the same page without its query string, sometimes with a mode added. Next and
 * Finish go through PerformSave before moving on, while Previous, Cancel and Close move on without
 * saving.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Reflection;
using System.Data.SqlClient;
using framework_business;
using framework_library;

public partial class controls_surface_custom_SubjectManagement_form : ISurfaceBase
{
    /// <summary>
    /// Records which item and field an image belongs to, then opens the image upload modal. The ids
    /// are copied from the link's data-id and data-fieldId attributes into Session. If the sender
    /// is not a LinkButton, the earlier Session values stay as they were and the modal still opens.
    /// </summary>
    protected void surfaceImageEdit_Click(object sender, EventArgs e)
    {
        if (sender is LinkButton)
        {
            LinkButton lnkImagePanel = (LinkButton)sender;
            Session["surfaceImageItemId"] = lnkImagePanel.Attributes["data-id"];
            Session["surfaceImageFieldId"] = lnkImagePanel.Attributes["data-fieldId"];
        }
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modImageUpload", "$('#modImageUpload').modal();", true);
    }

    /// <summary>
    /// Runs the Copy action configured on a field. The button's ID without its first three
    /// characters names the target field, and the field's actionSource record is the source field.
    /// When the source field belongs to another surface and this form is a child, the value is read
    /// from the parent item's saved data. Otherwise it is copied between two controls on this form.
    /// </summary>
    protected void surfaceActionButton_Click(object sender, EventArgs e)
    {
        // For example, an ID of "btnPhone" gives "Phone", which must equal a surfaceFieldName for
        // the loop to find anything.
        string strCleanId = ((Button)sender).ID.Substring(3);
        foreach (oSurfaceField oField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", strCleanId, "", "pal_", false))
        {
            // Looks up the field's action record by its id and acts only when its action text is
            // exactly "Copy", so fields with any other action are left untouched.
            if (((oSurfaceAction)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", oField.action.ToString(), "", "pal_", false)[0]).action == "Copy")
            {
                string strFieldName = oField.surfaceFieldName;
                // The numeric surfaceFieldTypeId is mapped straight onto pNums.FieldType. A value
                // with no matching case in the switches below copies nothing.
                pNums.FieldType ftType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), oField.surfaceFieldTypeId);
                oSurfaceField oParentField = (oSurfaceField)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", oField.actionSource.ToString(), "", "pal_", false)[0];

                // Branch choice: a source on another surface, in a child form, is read from stored
                // oSurfaceFieldData for ParentSurfaceItemId. A source on the same surface, or any
                // source when this is not a child form, is read from the live controls in
                // pnlSurfaceForm.
                if (oParentField.surfaceId != oField.surfaceId && IsChildSurface)
                {
                    // This reads the parent item's stored value for the source field. If the
                    // parent item has no saved value for that field, the copy is skipped.
                    ArrayList oPDataList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldId", ParentSurfaceItemId.ToString() + "," + oParentField.recId.ToString(), "", "pal_", false);
                    if (oPDataList.Count == 0) continue;
                    oSurfaceFieldData oPData = (oSurfaceFieldData)oPDataList[0];

                    switch (ftType)
                    {
                        case pNums.FieldType.Skip:
                            //do Nothing
                            break;
                        case pNums.FieldType.SingleTxt:
                            // Each text case writes only when the target control exists and is a
                            // TextBox, so a missing or differently typed control is skipped
                            // without error.
                            if (pnlSurfaceForm.FindControl(strFieldName) as TextBox != null && pnlSurfaceForm.FindControl(strFieldName) != null)
                                ((TextBox)pnlSurfaceForm.FindControl(strFieldName)).Text = oPData.surfaceFieldValueChar;
                            break;
                        case pNums.FieldType.Numeric:
                            if (pnlSurfaceForm.FindControl(strFieldName) as TextBox != null && pnlSurfaceForm.FindControl(strFieldName) != null)
                                ((TextBox)pnlSurfaceForm.FindControl(strFieldName)).Text = oPData.surfaceFieldValueNum.ToString();
                            break;
                        case pNums.FieldType.Decimal:
                            if (pnlSurfaceForm.FindControl(strFieldName) as TextBox != null && pnlSurfaceForm.FindControl(strFieldName) != null)
                                ((TextBox)pnlSurfaceForm.FindControl(strFieldName)).Text = utils.returnFormattedDecimal(Convert.ToString(oPData.surfaceFieldValueDecimal), false);
                            break;
                        case pNums.FieldType.Date:
                            if (pnlSurfaceForm.FindControl(strFieldName) as TextBox != null && pnlSurfaceForm.FindControl(strFieldName) != null)
                                ((TextBox)pnlSurfaceForm.FindControl(strFieldName)).Text = oPData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                            break;
                        case pNums.FieldType.DataBound:
                            if (pnlSurfaceForm.FindControl(strFieldName) as TextBox != null && pnlSurfaceForm.FindControl(strFieldName) != null)
                                ((TextBox)pnlSurfaceForm.FindControl(strFieldName)).Text = oPData.surfaceFieldValueChar;
                            break;
                        // A contact detail is stored as one string with its parts joined by "~|~".
                        // Part n goes to the control named after the field plus n, so the second
                        // part of "Phone" goes to "Phone2". In each part the second character is
                        // the position digit and the value starts at the fourth character, so
                        // "a2bXYZ" yields "XYZ" for position 2.
                        case pNums.FieldType.ContactDetail:
                            int sequence = 0;
                            string[] contactParts = oPData.surfaceFieldValueChar.Split(new String[] { "~|~" }, StringSplitOptions.None);

                            for (int i = 0; i < contactParts.Length; i++)
                            {
                                string value = contactParts[i];
                                sequence += 1;
                                // Under setup code "STUD-1", the second part targets a dropdown
                                // named after the field plus "2dd". Its value is selected only if
                                // the list contains it, and the position digit is not checked on
                                // this path.
                                if (sequence == 2 && handler.ReturnSetup(false).code == "STUD-1") //SA schools uses a dropdown for telephone types
                                {
                                    DropDownList ddlDropdown = (DropDownList)pnlSurfaceForm.FindControl(strFieldName + sequence.ToString() + "dd");
                                    if ((ddlDropdown != null) && (value.Length >= 3) && (ddlDropdown.Items.FindByValue(value.Substring(3)) != null)) ddlDropdown.SelectedValue = value.Substring(3);
                                }
                                else
                                {
                                    // Only positions 1 to 9 can match, because the check compares
                                    // a single character with sequence.ToString().
                                    TextBox txtDetail = (TextBox)pnlSurfaceForm.FindControl(strFieldName + sequence.ToString());
                                    // A part is written only when its own digit matches its
                                    // position. This keeps values out of the wrong box if parts
                                    // are missing or out of order. A part shorter than three
                                    // characters is skipped.
                                    if (txtDetail != null && value.Length >= 3 && value.Substring(1, 1) == sequence.ToString()) txtDetail.Text = value.Substring(3);
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // The source field is fetched again by its actionSource id, and its
                    // surfaceFieldName is used as the ID of the source control on this form.
                    string strParentField = ((oSurfaceField)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", oField.actionSource.ToString(), "", "pal_", false)[0]).surfaceFieldName;
                    switch (ftType)
                    {
                        case pNums.FieldType.Skip:
                            //do Nothing
                            break;
                        case pNums.FieldType.SingleTxt:
                        case pNums.FieldType.Numeric:
                        case pNums.FieldType.Decimal:
                        case pNums.FieldType.Date:
                        case pNums.FieldType.DataBound:
                            // All single-value types copy the source TextBox text unchanged, so no
                            // number or date formatting is applied again here.
                            if (pnlSurfaceForm.FindControl(strFieldName) as TextBox != null && pnlSurfaceForm.FindControl(strFieldName) != null && pnlSurfaceForm.FindControl(strParentField) as TextBox != null)
                                ((TextBox)pnlSurfaceForm.FindControl(strFieldName)).Text = ((TextBox)pnlSurfaceForm.FindControl(strParentField)).Text;
                            break;
                        case pNums.FieldType.ContactDetail:
                            // A contact detail is spread over six numbered controls. Each pair is
                            // copied only when both source and target exist, so a form with fewer
                            // parts skips the missing ones.
                            TextBox oSource1 = (TextBox)pnlSurfaceForm.FindControl(strParentField + "1");
                            TextBox oTarget1 = (TextBox)pnlSurfaceForm.FindControl(strFieldName + "1");
                            if (oTarget1 != null && oSource1 != null) oTarget1.Text = oSource1.Text;

                            if (handler.ReturnSetup(false).code == "STUD-1")
                            {
                                //SA SO's use dropdown for telephone number type
                                DropDownList ddlSource = (DropDownList)pnlSurfaceForm.FindControl(strParentField + "2dd");
                                DropDownList ddlTarget = (DropDownList)pnlSurfaceForm.FindControl(strFieldName + "2dd");
                                // Copies by SelectedIndex rather than by value, so both lists need
                                // the same items in the same order for the copied choice to mean
                                // the same thing.
                                if (ddlTarget != null && ddlSource != null) ddlTarget.SelectedIndex = ddlSource.SelectedIndex;
                            }
                            else
                            {
                                TextBox txtSource = (TextBox)pnlSurfaceForm.FindControl(strParentField + "2");
                                TextBox txtTarget = (TextBox)pnlSurfaceForm.FindControl(strFieldName + "2");
                                if (txtTarget != null && txtSource != null) txtTarget.Text = txtSource.Text;
                            }

                            TextBox oSource3 = (TextBox)pnlSurfaceForm.FindControl(strParentField + "3");
                            TextBox oTarget3 = (TextBox)pnlSurfaceForm.FindControl(strFieldName + "3");
                            if (oTarget3 != null && oSource3 != null) oTarget3.Text = oSource3.Text;

                            TextBox oSource4 = (TextBox)pnlSurfaceForm.FindControl(strParentField + "4");
                            TextBox oTarget4 = (TextBox)pnlSurfaceForm.FindControl(strFieldName + "4");
                            if (oTarget4 != null && oSource4 != null) oTarget4.Text = oSource4.Text;

                            TextBox oSource5 = (TextBox)pnlSurfaceForm.FindControl(strParentField + "5");
                            TextBox oTarget5 = (TextBox)pnlSurfaceForm.FindControl(strFieldName + "5");
                            if (oTarget5 != null && oSource5 != null) oTarget5.Text = oSource5.Text;

                            TextBox oSource6 = (TextBox)pnlSurfaceForm.FindControl(strParentField + "6");
                            TextBox oTarget6 = (TextBox)pnlSurfaceForm.FindControl(strFieldName + "6");
                            if (oTarget6 != null && oSource6 != null) oTarget6.Text = oSource6.Text;
                            break;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Saves the form as a completed wizard, then sends the user onward based on user type and
    /// setup code. If PerformSave returns false, nothing else in this handler runs.
    /// </summary>
    protected void btnFinish_Click(object sender, EventArgs e)
    {
        try
        {
            if (PerformSave(true, false, true))
            {
                SurfaceAppItem.isWizardCompleted = true;
                SurfaceAppItem.lastTabCompleted = 0;
                // The completion flags are written only after a successful save, with
                // lastTabCompleted reset to 0, and are persisted before any redirect is queued.
                xData.UpdateTyped("recId", SurfaceAppItem.recId.ToString(), typeof(oSurfaceItem), SurfaceAppItem, "pal_", false);

                // Routing: user type 2 or higher, or any user under setup "GLOB-1", except type 5,
                // clears the edit state and goes to the parent item's form or a blank form. Type 1
                // outside setup "SHOU-1" goes the same way without clearing that state. Anyone
                // else is removed from Session and shown the completion modal. With no user in
                // Session, no redirect happens.
                if (utils.verifySession("user"))
                {
                    oUser oUser = (oUser)Session["user"];
                    oSetup oSetup = handler.ReturnSetup(false);
                    if ((oUser.userType >= 2 || handler.ReturnSetup(false).code == "GLOB-1") && oUser.userType != 5)
                    {
                        SurfaceAppItem = null;
                        SurfaceAppItemId = 0;
                        SurfaceAppGridEditTypeId = 0;
                        ActiveTabPanel = string.Empty;

                        if (IsChildSurface)
                        {
                            // Goes up one level: only the first parent item and its first surface
                            // are used, since both loops break. The parcel opens that parent in
                            // form mode. A sub-child's parent becomes a child of the ChildParent
                            // ids, and a plain child's parent becomes a top-level form. If the
                            // parent item or surface is not found, no redirect is made.
                            foreach (oSurfaceItem oParentItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", ParentSurfaceItemId.ToString(), "", "pal_", false))
                            {
                                foreach (oSurface oParent in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", oParentItem.surfaceId.ToString(), "", "pal_", false))
                                {
                                    oSurfaceControlParcel oSCP = new oSurfaceControlParcel();
                                    oSCP.SurfaceApp = oParent;
                                    oSCP.SurfaceAppItem = oParentItem;
                                    if (IsSubChildSurface)
                                    {
                                        oSCP.ParentSurfaceId = ChildParentSurfaceId;
                                        oSCP.ParentSurfaceItemId = ChildParentSurfaceItemId;
                                        oSCP.ChildParentSurfaceId = 0;
                                        oSCP.ChildParentSurfaceItemId = 0;
                                        oSCP.IsChildSurface = true;
                                        oSCP.IsSubChildSurface = false;
                                        oSCP.IsClone = false;
                                    }
                                    else
                                    {
                                        oSCP.ParentSurfaceId = 0;
                                        oSCP.ParentSurfaceItemId = 0;
                                        oSCP.ChildParentSurfaceId = 0;
                                        oSCP.ChildParentSurfaceItemId = 0;
                                        oSCP.IsChildSurface = false;
                                        oSCP.IsSubChildSurface = false;
                                        oSCP.IsClone = false;
                                    }
                                    Session["SurfaceControlParcel"] = oSCP;
                                    Session["childAppName"] = oParent.name;
                                    // Redirect with false does not end the request, so the breaks,
                                    // the rest of the handler and the modal-closing script still
                                    // run.
                                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                                    break;
                                }
                                break;
                            }
                        }
                        else
                        {
                            // A form that is not a child restarts on a blank oSurfaceItem with the
                            // same surface and parent ids. The child-parent ids are zeroed and the
                            // sub-child flag is cleared.
                            oSurfaceControlParcel oSCP = new oSurfaceControlParcel();
                            oSCP.SurfaceApp = SurfaceApp;
                            oSCP.SurfaceAppItem = new oSurfaceItem(); ;
                            oSCP.ParentSurfaceId = ParentSurfaceId;
                            oSCP.ParentSurfaceItemId = ParentSurfaceItemId;
                            oSCP.ChildParentSurfaceId = 0;
                            oSCP.ChildParentSurfaceItemId = 0;
                            oSCP.IsChildSurface = IsChildSurface;
                            oSCP.IsSubChildSurface = false;
                            oSCP.IsClone = IsClone;
                            Session["SurfaceControlParcel"] = oSCP;
                            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                        }
                    }
                    else if (oUser.userType == 1 && oSetup.code != "SHOU-1")
                    {
                        if (IsChildSurface)
                        {
                            // Same parent navigation as the branch above, but the current item,
                            // grid edit type and active tab are not cleared first.
                            foreach (oSurfaceItem oParentItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", ParentSurfaceItemId.ToString(), "", "pal_", false))
                            {
                                foreach (oSurface oParent in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", oParentItem.surfaceId.ToString(), "", "pal_", false))
                                {
                                    oSurfaceControlParcel oSCP = new oSurfaceControlParcel();
                                    oSCP.SurfaceApp = oParent;
                                    oSCP.SurfaceAppItem = oParentItem;
                                    if (IsSubChildSurface)
                                    {
                                        oSCP.ParentSurfaceId = ChildParentSurfaceId;
                                        oSCP.ParentSurfaceItemId = ChildParentSurfaceItemId;
                                        oSCP.ChildParentSurfaceId = 0;
                                        oSCP.ChildParentSurfaceItemId = 0;
                                        oSCP.IsChildSurface = true;
                                        oSCP.IsSubChildSurface = false;
                                        oSCP.IsClone = false;
                                    }
                                    else
                                    {
                                        oSCP.ParentSurfaceId = 0;
                                        oSCP.ParentSurfaceItemId = 0;
                                        oSCP.ChildParentSurfaceId = 0;
                                        oSCP.ChildParentSurfaceItemId = 0;
                                        oSCP.IsChildSurface = false;
                                        oSCP.IsSubChildSurface = false;
                                        oSCP.IsClone = false;
                                    }
                                    Session["SurfaceControlParcel"] = oSCP;
                                    Session["childAppName"] = oParent.name;
                                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                                    break;
                                }
                                break;
                            }
                        }
                        else
                        {
                            // Unlike the branch above, this keeps the child-parent ids and the
                            // sub-child flag for the blank form.
                            oSurfaceControlParcel oSCP = new oSurfaceControlParcel();
                            oSCP.SurfaceApp = SurfaceApp;
                            oSCP.SurfaceAppItem = new oSurfaceItem();
                            oSCP.ParentSurfaceId = ParentSurfaceId;
                            oSCP.ParentSurfaceItemId = ParentSurfaceItemId;
                            oSCP.ChildParentSurfaceId = ChildParentSurfaceId;
                            oSCP.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                            oSCP.IsChildSurface = IsChildSurface;
                            oSCP.IsSubChildSurface = IsSubChildSurface;
                            oSCP.IsClone = IsClone;
                            Session["SurfaceControlParcel"] = oSCP;
                            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                        }
                    }
                    else
                    {
                        // Removes the user from Session and opens the completion modal instead of
                        // redirecting.
                        utils.disposeSession("user");
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myRegModal", "$('#modCompleteReg').modal();", true);
                    }
                }

                // Runs after every successful save, even when a redirect has been queued, and
                // closes open modals when the surface is shown as a modal.
                if (SurfaceApp.isModal) ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true);
            }
        }
        catch (Exception ex)
        {
            // Any exception is logged through exception.HandleException with the current Session
            // user, and the browser is sent to /error.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }


    /// <summary>
    /// Saves the current tab without completing the wizard. On success it moves to the next tab and
    /// reapplies custom visibility. On failure it keeps the active tab.
    /// </summary>
    protected void btnNext_Click(object sender, EventArgs e)
    {
        try
        {
            //set the type so that the custom functions behave accordingly
            //if this fails, it will not affect base record
            SetPatientType("PatientType_PatientType_PatientType");

            // Criteria values are comma-joined in the same order as the column list. For surface
            // 12 this gives "12,1,0,0," plus the Tab type number: active, not read-only, no
            // parent, type Tab, sorted by sequence.
            ArrayList oFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,isReadonly,parentId,surfaceFieldTypeId", SurfaceApp.recId.ToString() + ",1,0,0," + ((int)pNums.FieldType.Tab).ToString(), "sequence", "pal_", false);
            if (PerformSave(false, false, false))
            {
                SetNextTab(oFields);
                SetCustomVisible();
                if (SurfaceApp.isModal) ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
            }
            else
            {
                MaintainActiveTab(oFields, false);
            }
            // The update panel is refreshed in both outcomes, so the new or kept tab is rendered
            // in the partial postback.
            upSurface.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }


    /// <summary>
    /// Moves back one tab without saving. Unlike btnNext, the tab query has no isReadonly filter,
    /// so read-only tabs are part of the list SetPreviousTab works from.
    /// </summary>
    protected void btnPrevious_Click(object sender, EventArgs e)
    {
        try
        {
            ArrayList oFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId.ToString() + ",1,0," + ((int)pNums.FieldType.Tab).ToString(), "sequence", "pal_", false);
            SetPreviousTab(oFields);

            upSurface.Update();
            if (SurfaceApp.isModal) ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }


    /// <summary>
    /// Leaves the wizard without saving. The edit state is cleared, then the user goes to the
    /// parent item's form as in btnFinish_Click, or, for a form that is not a child, back to the
    /// same surface with a blank item and all parent and child-parent context kept.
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
                foreach (oSurfaceItem oParentItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", ParentSurfaceItemId.ToString(), "", "pal_", false))
                {
                    foreach (oSurface oParent in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", oParentItem.surfaceId.ToString(), "", "pal_", false))
                    {
                        oSurfaceControlParcel oSCP = new oSurfaceControlParcel();
                        oSCP.SurfaceApp = oParent;
                        oSCP.SurfaceAppItem = oParentItem;
                        if (IsSubChildSurface)
                        {
                            oSCP.ParentSurfaceId = ChildParentSurfaceId;
                            oSCP.ParentSurfaceItemId = ChildParentSurfaceItemId;
                            oSCP.ChildParentSurfaceId = 0;
                            oSCP.ChildParentSurfaceItemId = 0;
                            oSCP.IsChildSurface = true;
                            oSCP.IsSubChildSurface = false;
                            oSCP.IsClone = false;
                        }
                        else
                        {
                            oSCP.ParentSurfaceId = 0;
                            oSCP.ParentSurfaceItemId = 0;
                            oSCP.ChildParentSurfaceId = 0;
                            oSCP.ChildParentSurfaceItemId = 0;
                            oSCP.IsChildSurface = false;
                            oSCP.IsSubChildSurface = false;
                            oSCP.IsClone = false;
                        }
                        Session["SurfaceControlParcel"] = oSCP;
                        Session["childAppName"] = oParent.name;
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                        break;
                    }
                    break;
                }
            }
            else
            {
                oSurfaceControlParcel oSCP = new oSurfaceControlParcel();
                oSCP.SurfaceApp = SurfaceApp;
                oSCP.SurfaceAppItem = new oSurfaceItem(); ;
                oSCP.ParentSurfaceId = ParentSurfaceId;
                oSCP.ParentSurfaceItemId = ParentSurfaceItemId;
                oSCP.ChildParentSurfaceId = ChildParentSurfaceId;
                oSCP.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                oSCP.IsChildSurface = IsChildSurface;
                oSCP.IsSubChildSurface = IsSubChildSurface;
                oSCP.IsClone = IsClone;
                Session["SurfaceControlParcel"] = oSCP;
                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }


    /// <summary>
    /// Only opens the MediSwitch modal, whose element id has the surface name appended.
    /// </summary>
    protected void btnMediswitch_Click(object sender, EventArgs e)
    {
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modMediSwitchMSV", "$('#modMediSwitchMSV" + SurfaceApp.name + "').modal();", true);
    }


    /// <summary>
    /// Opens the enquiry page for the debtor id in the link's CommandArgument, which must parse as
    /// an integer. The recId of the surface's first active Notes field is passed in Session, or 0
    /// if there is none. Without a logged-in user, an empty oUser is passed to
    /// xDebtors.SetAccountItem.
    /// </summary>
    protected void btnDebtors_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            int id = int.Parse(((LinkButton)sender).CommandArgument);
            oUser user = new oUser();
            if (utils.verifySession("user")) user = (oUser)Session["user"];
            int intFieldId = 0;

            foreach (oSurfaceField oField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.Notes + ",1", "", "pal_", false))
            {
                intFieldId = oField.recId;
                break;
            }

            Session["noteSurfaceFieldName"] = intFieldId;
            Session["account"] = xDebtors.SetAccountItem(id, SurfaceApp.recId, user);
            Session["loadType"] = "Redirected";
            Response.Redirect("/pages/enquiry", false);
        }
    }


    /// <summary>
    /// Opens the page linked to a composite field. The field whose surfaceFieldName equals the
    /// clicked link's ID gives a contentId, and the matching oCanvas supplies the page name. If
    /// several match, the last one wins. If none match, Session["surfaceItemId"] is still set but
    /// no redirect happens.
    /// </summary>
    protected void btnComposite_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);
            string pageName = string.Empty;
            foreach (oSurfaceField oField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", ((LinkButton)sender).ID, "", "pal_", false))
            {
                foreach (oCanvas oPage in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "recId", oField.contentId.ToString(), "", "pal_", false))
                {
                    pageName = oPage.name;
                }
            }

            Session["surfaceItemId"] = surfaceItemId;
            if (pageName != string.Empty) Response.Redirect("/pages/" + pageName, false);
        }
    }


    /// <summary>
    /// Leaves the current item by reloading the same surface with a blank item and the full parent
    /// and child-parent context. Dropping the query string also clears any mode parameter.
    /// </summary>
    protected void btnClose_Click(object sender, EventArgs e)
    {
        try
        {
            oSurfaceControlParcel oSCP = new oSurfaceControlParcel();
            oSCP.SurfaceApp = SurfaceApp;
            oSCP.SurfaceAppItem = new oSurfaceItem();
            oSCP.ParentSurfaceId = ParentSurfaceId;
            oSCP.ParentSurfaceItemId = ParentSurfaceItemId;
            oSCP.ChildParentSurfaceId = ChildParentSurfaceId;
            oSCP.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
            oSCP.IsChildSurface = IsChildSurface;
            oSCP.IsSubChildSurface = IsSubChildSurface;
            oSCP.IsClone = IsClone;
            Session["SurfaceControlParcel"] = oSCP;
            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
        }
        catch (Exception ex)
        {
            exception.HandleException("Master:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Override the bubble before the master page
    /// </summary>
    protected override bool OnBubbleEvent(object source, EventArgs args)
    {

        // Handles the "SaveParentSurfaceItem" command bubbled up from child controls, whose
        // argument is the item's recId. Returning true stops further bubbling, and this happens
        // for every command name, not only this one. False is returned when the item is not found
        // or anything throws, including args that are not CommandEventArgs.
        try
        {
            //Get the command name from the arguments
            CommandEventArgs e = (CommandEventArgs)args;

            //Add a registration note
            if (e.CommandName == "SaveParentSurfaceItem")
            {
                int intSurfaceItemId = int.Parse(e.CommandArgument.ToString());
                ArrayList oItems = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", intSurfaceItemId.ToString(), "", "pal_", false);
                if (oItems != null && oItems.Count > 0)
                {
                    oSurfaceItem oItem = (oSurfaceItem)oItems[0];
                    // SurfaceAppItemId is set before the note is built, because the note's
                    // entityId reads it.
                    SaveBubbleData(oItem);

                    SurfaceAppItem = oItem;
                    SurfaceAppItemId = oItem.recId;

                    //Get the registration notes field
                    string strSurfaceField = "";
                    foreach (oSurfaceField oField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.Notes + ",1", "", "pal_", false))
                    {
                        strSurfaceField = oField.surfaceFieldName;
                        break;
                    }

                    //Add the note
                    oNote oBubbbleNote = new oNote();

                    //Defaults
                    oBubbbleNote.moduleId = 10;
                    oBubbbleNote.typeId = 4;
                    oBubbbleNote.entityId = SurfaceAppItemId;
                    oBubbbleNote.title = "Surface Item Created";
                    oBubbbleNote.caption = "A new surface item was created.";
                    oBubbbleNote.dateSaved = DateTime.Now;
                    // The note records the item's creator as its saver and is tied to the Notes
                    // field found above. fieldName stays empty when the surface has no active
                    // Notes field.
                    oBubbbleNote.userIdSaved = oItem.createdBy;
                    oBubbbleNote.isActive = true;
                    oBubbbleNote.fieldName = strSurfaceField;

                    //Save the new item
                    oBubbbleNote.recId = xData.SaveTyped("recId", typeof(oNote), oBubbbleNote, "pal_", false);

                    //Change the status
                    Session["newItem"] = "saved";
                }
                else
                {
                    return false;
                }
            }

            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Opens the sales page for the contact id in the link's CommandArgument. An empty argument
    /// does nothing, and any other value must parse as an integer.
    /// </summary>
    protected void btnSales_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null && ((LinkButton)sender).CommandArgument != "")
        {
            int id = int.Parse(((LinkButton)sender).CommandArgument);
            Session["sales"] = xSales.SetSalesContact(id);
            Response.Redirect("/pages/sales", false);
        }
    }

    /// <summary>
    /// Turns inline buttons on or off to match the checkbox, then refreshes the update panel so the
    /// change shows in the partial postback.
    /// </summary>
    protected void chkToggleLayout_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox chkToggle = (CheckBox)sender;
        if (chkToggle != null) EnableInlineButtons(chkToggle.Checked);
        upSurface.Update();
    }

    protected void lnkGridView_Click(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Reopens the current item in view mode. The parcel keeps the current item rather than a blank
    /// one, and the child-parent ids and sub-child flag are not set here.
    /// </summary>
    protected void lnkCompareView_Click(object sender, EventArgs e)
    {
        oSurfaceControlParcel oSCP = new oSurfaceControlParcel();
        oSCP.SurfaceApp = SurfaceApp;
        oSCP.SurfaceAppItem = SurfaceAppItem;
        oSCP.ParentSurfaceId = ParentSurfaceId;
        oSCP.ParentSurfaceItemId = ParentSurfaceItemId;
        oSCP.IsChildSurface = IsChildSurface;
        oSCP.IsClone = IsClone;
        Session["SurfaceControlParcel"] = oSCP;
        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
    }

    /// <summary>
    /// Makes a click anywhere on the checkbox's parent Panel post back as the checkbox, through an
    /// onclick that calls __doPostBack with the checkbox's UniqueID. The setTimeout of 0 delays the
    /// postback until the current click handling has finished. The parent must be a Panel, or the
    /// cast throws.
    /// </summary>
    protected void CheckBox_FixAutoPostBack_OnPreRender(object sender, System.EventArgs e)
    {
        CheckBox chkCustom = (CheckBox)sender;
        ((Panel)chkCustom.Parent).Attributes.Add("onclick", "javascript:setTimeout('__doPostBack(\\'" + chkCustom.UniqueID + "\\',\\'\\')', 0)");
    }

    /// <summary>
    /// Reloads the form from SurfaceAppItem without saving. Published surfaces use the custom
    /// population path and others use the standard one, then pnlSurfaceForm is shown.
    /// </summary>
    protected void lnkRefresh_Click(object sender, EventArgs e)
    {
        if (SurfaceApp.isPublished) PopulateSurfaceFormCustom(SurfaceAppItem,false);
        else PopulateSurfaceForm(SurfaceAppItem, false);
        TogglePanels("pnlSurfaceForm");
    }
}
