/*
 * Handles the button and postback events of the surface form control, and moves the user between
 * forms and pages by saving state in Session and redirecting. The action button copies values into
 * destination fields. It reads them from the parent item's stored data for a child surface, or
 * from sibling controls on the same form. The wizard buttons save, step through tabs, or leave the
 * form. Leaving builds an oSurfaceControlParcel under Session["SurfaceControlParcel"] that tells
 * the next request which surface, item and parent context to load. Every Response.Redirect here
 * passes false, so the request keeps running after the call and later statements still execute.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Web.UI.WebControls.WebParts;
using System.Reflection;
using framework_library;
using framework_business;

public partial class controls_surface_custom_ExaminationDocumentPack_form : ISurfaceBase
{
    #region "EVENTS"
    /// <summary>
    /// Drops the first three characters of the button ID to get a field name, then finds every
    /// surface field with that name. Fields whose action record is "Copy" get a value for their
    /// control. For example, a button with ID "btnAddress" selects fields named "Address". This
    /// handler has no try/catch, so any lookup or cast failure here reaches the page.
    /// </summary>
    protected void surfaceActionButton_Click(object sender, EventArgs e)
    {
        // An ID shorter than three characters makes Substring throw.
        String controlName = ((Button)sender).ID.Substring(3);

        // Several fields can share one surfaceFieldName, and each of them is processed in turn.
        ArrayList destFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", controlName, "", "pal_", false);
        foreach (oSurfaceField destField in destFields)
        {
            // Only the first action record with the field's action id is checked. An empty result
            // makes the [0] index throw.
            if (((oSurfaceAction)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", destField.action.ToString(), "", "pal_", false)[0]).action == "Copy")
            {
                String destControlName = destField.surfaceFieldName;
                // Enum.ToObject does not check the number, so a type id with no enum member still
                // converts, matches no case below, and copies nothing.
                pNums.FieldType destType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), destField.surfaceFieldTypeId);

                //SET DESTINATION SURFACE ITEM DATA
                oSurfaceField srcField = (oSurfaceField)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", destField.actionSource.ToString(), "", "pal_", false)[0];
                // A cross-surface source is read from the database only on a child surface. Every
                // other case, including a different surface when this is not a child, takes the
                // else branch. That branch copies from a control on this form named after the
                // source field, which is skipped if no such control exists.
                if (srcField.surfaceId != destField.surfaceId && IsChildSurface == true)
                {
                    // The criteria string pairs the parent item id with the source field id. For
                    // example, parent item 42 and field 7 give "42,7", matched against
                    // surfaceItemId,surfaceFieldId.
                    ArrayList src_dataList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldId", base.ParentSurfaceItemId.ToString() + "," + srcField.recId.ToString() + "", "", "pal_", false);
                    // When the parent item has no stored value for the source field, this
                    // destination is skipped and the loop goes on to the next field.
                    if (src_dataList == null || src_dataList.Count == 0)
                        continue;
                    oSurfaceFieldData src_data = (oSurfaceFieldData)src_dataList[0];

                    // Each case reads the typed value column that matches the destination type and
                    // writes it into the control. The control is cast to TextBox, so a control of
                    // any other kind throws InvalidCastException.
                    switch (destType)
                    {
                        case pNums.FieldType.Text:
                            if (pnlSurfaceForm.FindControl(destControlName) != null && pnlSurfaceForm.FindControl(destControlName) != null)
                                ((TextBox)pnlSurfaceForm.FindControl(destControlName)).Text = src_data.surfaceFieldValueChar;
                            break;

                        case pNums.FieldType.Integer:
                            if (pnlSurfaceForm.FindControl(destControlName) != null && pnlSurfaceForm.FindControl(destControlName) != null)
                                ((TextBox)pnlSurfaceForm.FindControl(destControlName)).Text = src_data.surfaceFieldValueNum.ToString();
                            
                            break;
                        case pNums.FieldType.Decimal:
                            if (pnlSurfaceForm.FindControl(destControlName) != null && pnlSurfaceForm.FindControl(destControlName) != null)
                                ((TextBox)pnlSurfaceForm.FindControl(destControlName)).Text = utils.returnFormattedDecimal(Convert.ToString(src_data.surfaceFieldValueDecimal));
                            break;
                        case pNums.FieldType.Year:
                            if (pnlSurfaceForm.FindControl(destControlName) != null && pnlSurfaceForm.FindControl(destControlName) != null)
                                ((TextBox)pnlSurfaceForm.FindControl(destControlName)).Text = src_data.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                            break;
                        case pNums.FieldType.Boolean:
                            if (pnlSurfaceForm.FindControl(destControlName) != null && pnlSurfaceForm.FindControl(destControlName) != null)
                                ((TextBox)pnlSurfaceForm.FindControl(destControlName)).Text = src_data.surfaceFieldValueChar;
                            break;

                        // The stored text holds the rating's parts joined by "~|~". Part n,
                        // counted from 1 by iCtrl, goes to the control named destControlName
                        // followed by n.
                        case pNums.FieldType.Rating:
                            //get values out of string list and fill controls
                            int iCtrl = 0;
                            // StringSplitOptions.None keeps empty parts, so an empty part still
                            // takes its position and later parts stay matched to the right control
                            // number.
                            string[] aRating = src_data.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None);
                            foreach (String rating in aRating)
                            {
                                iCtrl += 1;

                                //logic to find DropDownLIst for EducationLevel
                                if (iCtrl == 2 && handler.ReturnSetup(false).code == "STUD-1")
                                {
                                    DropDownList ddl = (DropDownList)pnlSurfaceForm.FindControl(destControlName + iCtrl.ToString() + "dd");
                                    if (ddl != null)
                                    {
                                        // The value after the three-character tag is selected only
                                        // when the list holds it, so an unknown value leaves the
                                        // current selection as is. A part shorter than three
                                        // characters is skipped.
                                        if (rating.Length >= 3 && ddl.Items.FindByValue(rating.Substring(3)) != null)
                                            ddl.SelectedValue = rating.Substring(3);
                                    }
                                }
                                else
                                {
                                    // A part is written only when its second character equals the
                                    // position number. For example, at iCtrl 3 the part "x3yABC"
                                    // gives "ABC". From the tenth part on, iCtrl.ToString() has
                                    // two characters and can never equal the one-character
                                    // substring, so those parts are never written.
                                    TextBox txt = (TextBox)pnlSurfaceForm.FindControl(destControlName + iCtrl);
                                    if (txt != null)
                                        if (rating.Length >= 3 && rating.Substring(1, 1) == iCtrl.ToString())
                                            txt.Text = rating.Substring(3);
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // On the same form, the source field's name is also the ID of the sibling
                    // control to copy from.
                    String copyField = ((oSurfaceField)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", destField.actionSource.ToString(), "", "pal_", false)[0]).surfaceFieldName;

                    switch (destType)
                    {
                        case pNums.FieldType.Text:
                        case pNums.FieldType.Integer:
                        case pNums.FieldType.Decimal:
                        case pNums.FieldType.Year:
                        case pNums.FieldType.Boolean:
                            // The text is copied as typed, with no reformatting between types.
                            // Both controls must be found, or nothing is copied.
                            if (pnlSurfaceForm.FindControl(destControlName) != null && pnlSurfaceForm.FindControl(copyField) != null)
                                ((TextBox)pnlSurfaceForm.FindControl(destControlName)).Text = ((TextBox)pnlSurfaceForm.FindControl(copyField)).Text;
                            break;

                        // Rating sub-controls 1 to 6 are copied pair by pair by their numeric
                        // suffix. A pair with either side missing is skipped on its own without
                        // stopping the rest.
                        case pNums.FieldType.Rating:
                            //ItemType 1
                            TextBox src_txt1 = (TextBox)pnlSurfaceForm.FindControl(copyField + "1");
                            TextBox txt1 = (TextBox)pnlSurfaceForm.FindControl(destControlName + "1");
                            if (txt1 != null && src_txt1 != null)
                                txt1.Text = src_txt1.Text;

                            //ddlControl for education level or a text box
                            if (handler.ReturnSetup(false).code == "STUD-1")
                            {
                                // The drop-downs are copied by SelectedIndex, so the same value is
                                // selected only when both lists hold their items in the same
                                // order.
                                DropDownList src_ddl2 = (DropDownList)pnlSurfaceForm.FindControl(copyField + "2dd");
                                DropDownList ddl2 = (DropDownList)pnlSurfaceForm.FindControl(destControlName + "2dd");
                                if (ddl2 != null && src_ddl2 != null)
                                    ddl2.SelectedIndex = src_ddl2.SelectedIndex;
                            }
                            else
                            {  
                                TextBox src_txt2 = (TextBox)pnlSurfaceForm.FindControl(copyField + "2");
                                TextBox txt2 = (TextBox)pnlSurfaceForm.FindControl(destControlName + "2");
                                if (txt2 != null && src_txt2 != null)
                                    txt2.Text = src_txt2.Text;
                            }

                            //ItemType 3
                            TextBox src_txt3 = (TextBox)pnlSurfaceForm.FindControl(copyField + "3");
                            TextBox txt3 = (TextBox)pnlSurfaceForm.FindControl(destControlName + "3");
                            if (txt3 != null && src_txt3 != null)
                                txt3.Text = src_txt3.Text;

                            //ItemType 4
                            TextBox src_txt4 = (TextBox)pnlSurfaceForm.FindControl(copyField + "4");
                            TextBox txt4 = (TextBox)pnlSurfaceForm.FindControl(destControlName + "4");
                            if (txt4 != null && src_txt4 != null)
                                txt4.Text = src_txt4.Text;

                            //ItemType 5
                            TextBox src_txt5 = (TextBox)pnlSurfaceForm.FindControl(copyField + "5");
                            TextBox txt5 = (TextBox)pnlSurfaceForm.FindControl(destControlName + "5");
                            if (txt5 != null && src_txt5 != null)
                                txt5.Text = src_txt5.Text;

                            //ItemType 6
                            TextBox src_txt6 = (TextBox)pnlSurfaceForm.FindControl(copyField + "6");
                            TextBox txt6 = (TextBox)pnlSurfaceForm.FindControl(destControlName + "6");
                            if (txt6 != null && src_txt6 != null)
                                txt6.Text = src_txt6.Text;
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Saves with PerformSave(true, false, true). Only on success does it mark the wizard complete
    /// and store the item, then route the user by user type and setup code. A failed save does
    /// nothing more in this handler.
    /// </summary>
    protected void btnFinish_Click(object sender, System.EventArgs e)
    {
        try
        {
            if (PerformSave(true, false, true))
            {
                //Make sure Wizard variables are reset
                SurfaceAppItem.isWizardCompleted = true;
                // The item is written to the database before the session state is cleared below,
                // because SurfaceAppItem is set to null in the first branch.
                SurfaceAppItem.lastTabCompleted = 0;

                xData.UpdateTyped("recId", SurfaceAppItem.recId.ToString(), typeof(oSurfaceItem), SurfaceAppItem);

                // Without a session user, no navigation happens, and only the modal close script
                // further down can run.
                if (utils.verifySession("user"))
                {
                    oUser loggedInUser = (oUser)Session["user"];
                    oSetup setup = handler.ReturnSetup(false);

                    //GO BACK TO MAIN SCREEN
                    if ((loggedInUser.userType >= 2 || handler.ReturnSetup(false).code == "GLOB-1") && loggedInUser.userType != (int)enumUserSecurityLevel.CANDIDATE)
                    {
                        //RESET SESSION
                        SurfaceAppItem = null;
                        // Clearing the form's item, item id, grid edit type and active tab makes
                        // the next form start with no leftover wizard state.
                        SurfaceAppItemId = 0;
                        SurfaceAppGridEditTypeId = 0;
                        ActiveTabPanel = string.Empty;

                        //NEW CHILD ITEM WAS CREATED
                        if (IsChildSurface)
                        {
                            //Get App form level and pass on to child form
                            foreach (oSurfaceItem sItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", base.ParentSurfaceItemId.ToString(), "", "pal_", false))
                            {
                                foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", sItem.surfaceId.ToString(), "", "pal_", false))
                                {
                                    oSurfaceControlParcel SurfaceControlParcel = new oSurfaceControlParcel();
                                    SurfaceControlParcel.SurfaceApp = surface;
                                    SurfaceControlParcel.SurfaceAppItem = sItem;
                                    //set child surface navigation
                                    if (IsSubChildSurface)
                                    {
                                        SurfaceControlParcel.ParentSurfaceId = ChildParentSurfaceId;
                                        SurfaceControlParcel.ParentSurfaceItemId = ChildParentSurfaceItemId;
                                        SurfaceControlParcel.ChildParentSurfaceId = 0;
                                        SurfaceControlParcel.ChildParentSurfaceItemId = 0;
                                        SurfaceControlParcel.IsChildSurface = true;
                                        SurfaceControlParcel.IsSubChildSurface = false;
                                        SurfaceControlParcel.IsClone = false;
                                    }
                                    else
                                    {
                                        SurfaceControlParcel.ParentSurfaceId = 0;
                                        SurfaceControlParcel.ParentSurfaceItemId = 0;
                                        SurfaceControlParcel.ChildParentSurfaceId = 0;
                                        SurfaceControlParcel.ChildParentSurfaceItemId = 0;
                                        SurfaceControlParcel.IsChildSurface = false;
                                        SurfaceControlParcel.IsSubChildSurface = false;
                                        SurfaceControlParcel.IsClone = false;
                                    }

                                    Session["SurfaceControlParcel"] = SurfaceControlParcel;
                                    Session["childAppName"] = surface.name;

                                    // The query string is dropped by splitting the URL at '?', and
                                    // "?mode=form" is added. Because endResponse is false, the
                                    // breaks are needed to stop the loops, and the modal check
                                    // after this block still runs.
                                    Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0] + "?mode=form", false);
                                    break;
                                }
                                break;
                            }
                        }
                        else
                        {
                            // Outside a child surface, the same surface is reopened with a new,
                            // empty oSurfaceItem. The redirect goes to the URL without its query
                            // string.
                            oSurfaceControlParcel SurfaceControlParcel = new oSurfaceControlParcel();
                            SurfaceControlParcel.SurfaceApp = SurfaceApp;
                            SurfaceControlParcel.SurfaceAppItem = new oSurfaceItem();
                            SurfaceControlParcel.ParentSurfaceId = ParentSurfaceId;
                            SurfaceControlParcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                            SurfaceControlParcel.ChildParentSurfaceId = 0;
                            SurfaceControlParcel.ChildParentSurfaceItemId = 0;
                            SurfaceControlParcel.IsChildSurface = IsChildSurface;
                            SurfaceControlParcel.IsSubChildSurface = false;
                            SurfaceControlParcel.IsClone = IsClone;

                            Session["SurfaceControlParcel"] = SurfaceControlParcel;

                            Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0], false);
                        }
                    }
                    else if (loggedInUser.userType == 1 && setup.code != "SHOU-1")
                    {
                        //NEW CHILD ITEM WAS CREATED
                        if (IsChildSurface)
                        {
                            //Get App form level and pass on to child form
                            foreach (oSurfaceItem sItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", base.ParentSurfaceItemId.ToString(), "", "pal_", false))
                            {
                                foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", sItem.surfaceId.ToString(), "", "pal_", false))
                                {
                                    oSurfaceControlParcel SurfaceControlParcel = new oSurfaceControlParcel();
                                    SurfaceControlParcel.SurfaceApp = surface;
                                    SurfaceControlParcel.SurfaceAppItem = sItem;
                                    //set child surface navigation
                                    if (IsSubChildSurface)
                                    {
                                        SurfaceControlParcel.ParentSurfaceId = ChildParentSurfaceId;
                                        SurfaceControlParcel.ParentSurfaceItemId = ChildParentSurfaceItemId;
                                        SurfaceControlParcel.ChildParentSurfaceId = 0;
                                        SurfaceControlParcel.ChildParentSurfaceItemId = 0;
                                        SurfaceControlParcel.IsChildSurface = true;
                                        SurfaceControlParcel.IsSubChildSurface = false;
                                        SurfaceControlParcel.IsClone = false;
                                    }
                                    else
                                    {
                                        SurfaceControlParcel.ParentSurfaceId = 0;
                                        SurfaceControlParcel.ParentSurfaceItemId = 0;
                                        SurfaceControlParcel.ChildParentSurfaceId = 0;
                                        SurfaceControlParcel.ChildParentSurfaceItemId = 0;
                                        SurfaceControlParcel.IsChildSurface = false;
                                        SurfaceControlParcel.IsSubChildSurface = false;
                                        SurfaceControlParcel.IsClone = false;
                                    }

                                    Session["SurfaceControlParcel"] = SurfaceControlParcel;
                                    Session["childAppName"] = surface.name;

                                    Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0] + "?mode=form", false);
                                    break;
                                }
                                break;
                            }
                        }
                        else
                        {
                            oSurfaceControlParcel SurfaceControlParcel = new oSurfaceControlParcel();
                            SurfaceControlParcel.SurfaceApp = SurfaceApp;
                            SurfaceControlParcel.SurfaceAppItem = new oSurfaceItem();
                            SurfaceControlParcel.ParentSurfaceId = ParentSurfaceId;
                            SurfaceControlParcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                            SurfaceControlParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                            SurfaceControlParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                            SurfaceControlParcel.IsChildSurface = IsChildSurface;
                            SurfaceControlParcel.IsSubChildSurface = IsSubChildSurface;
                            SurfaceControlParcel.IsClone = IsClone;

                            Session["SurfaceControlParcel"] = SurfaceControlParcel;

                            Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0], false);
                        }
                    }
                    else
                    {
                        //LOGOUT THE USER
                        utils.disposeSession("user");
                        System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myRegModal", "$('#modCompleteReg').modal();", true);
                    }
                }

                // A modal surface gets a script to close all modals whatever branch ran above,
                // including after a redirect call.
                if (SurfaceApp.isModal)
                    System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true);
            }
        }
        catch (Exception ex)
        {
            // Every exception is logged through exception.HandleException under the "surface:" tag
            // with the method name, and the user is sent to /error.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Sets the patient type from a fixed control name, then saves without finishing. On success it
    /// moves to the next tab and applies custom visibility. On failure it keeps the current tab
    /// active.
    /// </summary>
    protected void btnNext_Click(object sender, System.EventArgs e)
    {
        try
        {
            SetPatientType("PatientType_PatientType_PatientType");
            // The criteria select active, non-read-only, top-level fields (parentId 0) with type
            // id 1 in sequence order. The list is loaded before saving so both outcomes use the
            // same list.
            ArrayList surfaceFieldCollection = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,isReadonly,parentId,surfaceFieldTypeId", SurfaceApp.recId.ToString() + ",1,0,0,1", "sequence", "pal_", false);
            //save data
            if (PerformSave(false, false, false))
            {

                SetNextTab(surfaceFieldCollection);
                SetCustomVisible();
                if (SurfaceApp.isModal)
                    System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
            }
            else
                MaintainActiveTab(surfaceFieldCollection, false);

            // The update panel is refreshed whether or not the save succeeded, so the tab state
            // above reaches the browser.
            upSurface.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnPrevious_Click(object sender, System.EventArgs e)
    {
        try
        {
            // Unlike Next, this query does not filter on isReadonly and nothing is saved, so
            // stepping back can land on tabs that hold read-only fields.
            ArrayList surfaceFieldCollection = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId.ToString() + ",1,0,1", "sequence", "pal_", false);
            SetPreviousTab(surfaceFieldCollection);
            upSurface.Update();

            if (SurfaceApp.isModal)
                System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Leaves the wizard without saving, for any user. It resets the same session variables as
    /// Finish, then follows the same parent or same-surface navigation. The non-child parcel keeps
    /// the ChildParent ids and sub-child flag.
    /// </summary>
    protected void btnCancelWizzard_Click(object sender, System.EventArgs e)
    {
        try
        {
            //RESET ALL SESSIONS VARIABLES
            SurfaceAppItem = null;
            SurfaceAppItemId = 0;
            SurfaceAppGridEditTypeId = 0;
            ActiveTabPanel = string.Empty;

            //NEW CHILD ITEM WAS CREATED
            if (IsChildSurface)
            {
                //Get App form level and pass on to child form
                foreach (oSurfaceItem sItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", base.ParentSurfaceItemId.ToString(), "", "pal_", false))
                {
                    foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", sItem.surfaceId.ToString(), "", "pal_", false))
                    {
                        oSurfaceControlParcel SurfaceControlParcel = new oSurfaceControlParcel();
                        SurfaceControlParcel.SurfaceApp = surface;
                        SurfaceControlParcel.SurfaceAppItem = sItem;
                        //set child surface navigation
                        if (IsSubChildSurface)
                        {
                            SurfaceControlParcel.ParentSurfaceId = ChildParentSurfaceId;
                            SurfaceControlParcel.ParentSurfaceItemId = ChildParentSurfaceItemId;
                            SurfaceControlParcel.ChildParentSurfaceId = 0;
                            SurfaceControlParcel.ChildParentSurfaceItemId = 0;
                            SurfaceControlParcel.IsChildSurface = true;
                            SurfaceControlParcel.IsSubChildSurface = false;
                            SurfaceControlParcel.IsClone = false;
                        }
                        else
                        {
                            SurfaceControlParcel.ParentSurfaceId = 0;
                            SurfaceControlParcel.ParentSurfaceItemId = 0;
                            SurfaceControlParcel.ChildParentSurfaceId = 0;
                            SurfaceControlParcel.ChildParentSurfaceItemId = 0;
                            SurfaceControlParcel.IsChildSurface = false;
                            SurfaceControlParcel.IsSubChildSurface = false;
                            SurfaceControlParcel.IsClone = false;
                        }

                        Session["SurfaceControlParcel"] = SurfaceControlParcel;
                        Session["childAppName"] = surface.name;

                        Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0] + "?mode=form", false);
                        break;
                    }
                    break;
                }
            }
            else
            {
                oSurfaceControlParcel SurfaceControlParcel = new oSurfaceControlParcel();
                SurfaceControlParcel.SurfaceApp = SurfaceApp;
                SurfaceControlParcel.SurfaceAppItem = new oSurfaceItem();
                SurfaceControlParcel.ParentSurfaceId = ParentSurfaceId;
                SurfaceControlParcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                SurfaceControlParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                SurfaceControlParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                SurfaceControlParcel.IsChildSurface = IsChildSurface;
                SurfaceControlParcel.IsSubChildSurface = IsSubChildSurface;
                SurfaceControlParcel.IsClone = IsClone;

                Session["SurfaceControlParcel"] = SurfaceControlParcel;

                Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0], false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Only registers a startup script. The dialog's client id is the fixed prefix followed by
    /// SurfaceApp.name.
    /// </summary>
    protected void btnMediswitch_Click(object sender, EventArgs e)
    {
        //This method calls our Mediswitch modal dialogue.
        System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modMediSwitchMSV", "$('#modMediSwitchMSV" + SurfaceApp.name + "').modal();", true);
    }

    /// <summary>
    /// The link's CommandArgument is parsed as the surface item id, and int.Parse throws on
    /// non-numeric text. With no session user, a new empty oUser is passed on.
    /// </summary>
    protected void btnDebtors_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);

            oUser user = new oUser();

            if (utils.verifySession("user"))
                user = (oUser)Session["user"];

            int noteFieldSurfaceFieldId = 0;
            // Takes the recId of the first active Readonly field on this surface, or 0 when there
            // is none. The value is stored under the Session key noteSurfaceFieldName.
            foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.Readonly + ",1",
                                                                              "", "pal_", false))
            {
                noteFieldSurfaceFieldId = surfaceField.recId;
                break;
            }

            Session["noteSurfaceFieldName"] = noteFieldSurfaceFieldId;
            // The account built by xDebtors.SetAccountItem and the "Redirected" load type are read
            // by the page at /pages/enquiry after the redirect.
            Session["account"] = xDebtors.SetAccountItem(surfaceItemId, SurfaceApp.recId, user);
            Session["loadType"] = "Redirected";
            Response.Redirect("/pages/enquiry", false);
        }
    }

    /// <summary>
    /// The link's own ID is used as a surface field name. The canvas linked through that field's
    /// contentId gives the page to open.
    /// </summary>
    protected void btnComposite_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);

            String controlName = ((LinkButton)sender).ID;
            string canvasName = string.Empty;

            // The loops overwrite canvasName, so the last matching field and canvas pair wins.
            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", controlName, "", "pal_", false))
                foreach (oCanvas srcCanvas in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "recId", field.contentId.ToString(), "", "pal_", false))
                    canvasName = srcCanvas.name;

            // The item id is stored even when no canvas is found and no redirect happens.
            Session["surfaceItemId"] = surfaceItemId;

            if (canvasName != string.Empty)
                Response.Redirect("/pages/" + canvasName, false);
        }
    }

    /// <summary>
    /// Returns to the same surface with an empty item and keeps every parent and child navigation
    /// value, so the form reopens in the same context.
    /// </summary>
    protected void btnClose_Click(object sender, System.EventArgs e)
    {
        try
        {
            oSurfaceControlParcel SurfaceControlParcel = new oSurfaceControlParcel();
            SurfaceControlParcel.SurfaceApp = SurfaceApp;
            SurfaceControlParcel.SurfaceAppItem = new oSurfaceItem();
            SurfaceControlParcel.ParentSurfaceId = ParentSurfaceId;
            SurfaceControlParcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
            SurfaceControlParcel.ChildParentSurfaceId = ChildParentSurfaceId;
            SurfaceControlParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
            SurfaceControlParcel.IsChildSurface = IsChildSurface;
            SurfaceControlParcel.IsSubChildSurface = IsSubChildSurface;
            SurfaceControlParcel.IsClone = IsClone;

            Session["SurfaceControlParcel"] = SurfaceControlParcel;
            Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0], false);
        }
        catch (Exception ex)
        {
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Handles the "SaveParentSurfaceItem" command bubbled up from child controls. Returning true
    /// stops further bubbling, so every CommandEventArgs with another name is consumed as well.
    /// Args of any other type fail the cast, are caught, and return false, so they keep bubbling.
    /// </summary>
    protected override bool OnBubbleEvent(object source, EventArgs args)
    {
        try
        {
            CommandEventArgs commandArgs = (CommandEventArgs)args;
            if (commandArgs.CommandName == "SaveParentSurfaceItem")
            {
                // A non-numeric argument throws, is caught below, and returns false.
                Int32 surfaceItemId = Int32.Parse(commandArgs.CommandArgument.ToString());
                ArrayList surfaceItemCollection = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString(), "", "pal_", false);
                if (surfaceItemCollection != null && surfaceItemCollection.Count > 0)
                {
                    // SaveBubbleData runs before the item becomes the form's current item in
                    // SurfaceAppItem and SurfaceAppItemId.
                    oSurfaceItem surfaceItem = (oSurfaceItem)surfaceItemCollection[0];
                    //Save Bubble Data
                    SaveBubbleData(surfaceItem);

                    SurfaceAppItem = surfaceItem;
                    SurfaceAppItemId = surfaceItem.recId;

                    string fieldName = "";
                    // The note's fieldName comes from the first active Readonly field on this
                    // surface, and stays empty when there is none.
                    foreach (oSurfaceField aFieldName in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.Readonly + ",1", "", "pal_", false))
                    {
                        fieldName = aFieldName.surfaceFieldName;
                        break;
                    }

                    oNote note = new oNote();
                    note.moduleId = 10;
                    note.typeId = (int)pNums.ModuleType.Surface;
                    note.entityId = SurfaceAppItemId;
                    note.title = "Surface Item Created";
                    note.caption = "A new surface item was created.";
                    note.dateSaved = DateTime.Now;
                    // The note is credited to the item's creator, not to the session user.
                    note.userIdSaved = surfaceItem.createdBy;
                    note.isActive = true;
                    note.fieldName = fieldName;
                    // SaveTyped returns the new record id, which is put back on the note.
                    // Session["newItem"] then flags that an item was saved.
                    note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_", false);
                    Session["newItem"] = "saved";
                }
                else
                    return false;
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    protected void btnSales_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {

            // An empty CommandArgument does nothing. Any other value is parsed as a user id, and
            // non-numeric text throws.
            if (((LinkButton)sender).CommandArgument != "")
            {
                int userId = int.Parse(((LinkButton)sender).CommandArgument);

                Session["sales"] = xSales.SetSalesContact(userId);

                Response.Redirect("/pages/sales", false);
            }
        }
    }

    protected void chkToggleLayout_CheckedChanged(Object sender, EventArgs e)
    {
        // The checkbox state switches the inline buttons on or off, and the update panel refresh
        // shows the change during a partial postback.
        CheckBox ChkBoxRules = (CheckBox)sender;
        if (ChkBoxRules != null)
            EnableInlineButtons(ChkBoxRules.Checked);

        //Refresh update panel
        this.upSurface.Update();
    }

    protected void lnkGridView_Click(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Unlike Close, the current item is kept. The ChildParent ids and sub-child flag are not set
    /// on the parcel. The redirect adds "?mode=view".
    /// </summary>
    protected void lnkCompareView_Click(object sender, System.EventArgs e)
    {
        oSurfaceControlParcel SurfaceControlParcel = new oSurfaceControlParcel();
        SurfaceControlParcel.SurfaceApp = SurfaceApp;
        SurfaceControlParcel.SurfaceAppItem = SurfaceAppItem;
        SurfaceControlParcel.ParentSurfaceId = ParentSurfaceId;
        SurfaceControlParcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
        SurfaceControlParcel.IsChildSurface = IsChildSurface;
        SurfaceControlParcel.IsClone = IsClone;

        Session["SurfaceControlParcel"] = SurfaceControlParcel;

        Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0] + "?mode=view", false);
    }

    /// <summary>
    /// Adds an onclick to the checkbox's parent Panel that posts back with the checkbox's UniqueID
    /// through a zero-delay setTimeout, so a click anywhere in the panel fires the checkbox's
    /// postback. The parent must be a Panel, or the cast throws.
    /// </summary>
    protected void CheckBox_FixAutoPostBack_OnPreRender(object sender, System.EventArgs e)
    {
        CheckBox chk = (CheckBox)sender;

        ((Panel)chk.Parent).Attributes.Add("onclick", "javascript:setTimeout('__doPostBack(\\'" + chk.UniqueID + "\\',\\'\\')', 0)");
    }

    /// <summary>
    /// A published surface is filled through PopulateSurfaceFormCustom with false, and any other
    /// through PopulateSurfaceForm. The form panel is then shown through TogglePanels.
    /// </summary>
    protected void lnkRefresh_Click(object sender, EventArgs e)
    {
        if (SurfaceApp.isPublished)
            PopulateSurfaceFormCustom(SurfaceAppItem, false);
        else
            PopulateSurfaceForm(SurfaceAppItem);

        TogglePanels("pnlSurfaceForm");
    }
    #endregion "EVENTS"
}
