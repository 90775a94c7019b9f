/*
 * Handles the buttons, commands and toggles of a surface form built from stored field definitions.
 * Action buttons copy values into fields, either from controls on the same form or from data saved
 * on the parent item. The wizard buttons save and move between tab panels, finish the item or
 * cancel it. Most navigation stores an oSurfaceControlParcel in Session["SurfaceControlParcel"]
 * and then redirects to the current URL with its query string removed, sometimes adding mode=form
 * or mode=view, so the next request can rebuild its context from that parcel. Child controls can
 * bubble a "SaveParentSurfaceItem" command, which saves the parent item and records a note against
 * it.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using Telerik.Web.UI;
using framework_library;
using framework_business;
using System.Reflection;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : ISurfaceBase
{
    /// <summary>
    /// The button ID without its first three characters is used as a surface field name, so a
    /// button "btnAddress" acts on fields named "Address". The lookup filters only by that name, so
    /// every active or inactive field with the name on any surface is visited. Each visited field
    /// whose linked action record reads "Copy" is filled from the field named by its actionSource.
    /// </summary>
    protected void surfaceActionButton_Click(object sender, EventArgs e)
    {
        // Substring(3) throws if the button ID has fewer than three characters.
        string action = ((Button)(sender)).ID.Substring(3);
        foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", action, "", "pal_", false))
        {
            // Only the first action record returned for the field's action id is read, and any
            // action text other than "Copy" leaves the field untouched.
            if (((oSurfaceAction)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", field.action.ToString(), "", "pal_", false)[0]).action == "Copy")
            {
                string control = field.surfaceFieldName;
                // The stored integer surfaceFieldTypeId is turned into the pNums.FieldType enum so
                // the switches below can choose how the value is read and written.
                pNums.FieldType controlFieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId);
                // originField is the source field definition. Its surfaceId decides whether the
                // value comes from saved data or from a control on this form.
                oSurfaceField originField = (oSurfaceField)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", field.actionSource.ToString(), "", "pal_", false)[0];
                // When the source field belongs to another surface and this form is a child
                // surface, the value is read from the data saved for the parent item. Otherwise
                // both fields are expected on this form and the live control text is copied.
                if (originField.surfaceId != field.surfaceId && IsChildSurface)
                {
                    // Takes the first stored value for the parent item and source field; if no
                    // value has been saved yet, the field is skipped.
                    ArrayList fdList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldId", base.ParentSurfaceItemId + "," + originField.recId, "", "pal_", false);
                    if (fdList == null || fdList.Count == 0)
                        continue;
                    oSurfaceFieldData fd = (oSurfaceFieldData)fdList[0];
                    // Each field type reads a different typed column of the saved data record:
                    // text, whole number, decimal or date.
                    switch (controlFieldType)
                    {
                        // Button fields hold no value, so nothing is copied.
                        case pNums.FieldType.ButtonField:
                            break;
                        case pNums.FieldType.TextField:
                            if (pnlSurfaceForm.FindControl(control) != null && pnlSurfaceForm.FindControl(control) != null)
                            {
                                ((TextBox)(pnlSurfaceForm.FindControl(control))).Text = fd.surfaceFieldValueChar;
                            }
                            break;
                        case pNums.FieldType.NumericField:
                            if (pnlSurfaceForm.FindControl(control) != null && pnlSurfaceForm.FindControl(control) != null)
                            {
                                ((TextBox)(pnlSurfaceForm.FindControl(control))).Text = Convert.ToString(fd.surfaceFieldValueNum);
                            }
                            break;
                        case pNums.FieldType.DecimalField:
                            if (pnlSurfaceForm.FindControl(control) != null && pnlSurfaceForm.FindControl(control) != null)
                            {
                                ((TextBox)(pnlSurfaceForm.FindControl(control))).Text = utils.returnFormattedDecimal(Convert.ToString(fd.surfaceFieldValueDecimal), false);
                            }
                            break;
                        case pNums.FieldType.DateField:
                            if (pnlSurfaceForm.FindControl(control) != null && pnlSurfaceForm.FindControl(control) != null)
                            {
                                ((TextBox)(pnlSurfaceForm.FindControl(control))).Text = fd.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                            }
                            break;
                        // Date-of-birth values are stored in the text column and copied as they
                        // are, unlike DateField.
                        case pNums.FieldType.DateOfBirthField:
                            if (pnlSurfaceForm.FindControl(control) != null && pnlSurfaceForm.FindControl(control) != null)
                            {
                                ((TextBox)(pnlSurfaceForm.FindControl(control))).Text = fd.surfaceFieldValueChar;
                            }
                            break;
                        // An ID number is saved as several parts joined by "~|~". On the form,
                        // part N maps to a control named after the field plus N: the text box
                        // control + N, or for part 2 under setup code "STUD-1" the dropdown
                        // control + "2dd".
                        case pNums.FieldType.IDNumberField:
                            // j is the 1-based position of the part being written and always
                            // equals i + 1.
                            int j = 0;
                            string[] strIDNumber = fd.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None);
                            for (int i = 0; i < strIDNumber.Length; i++)
                            {
                                string txtIDNumber = strIDNumber[i];
                                j = j + 1;
                                // Under setup code "STUD-1" the second part goes to a country
                                // dropdown instead of a text box. It is selected only if the
                                // dropdown lists that value, so an unknown value leaves the
                                // current selection in place. This branch does not check the
                                // position digit inside the part.
                                if (j == 2 && handler.ReturnSetup(false).code == "STUD-1")
                                {
                                    DropDownList ddlIDCountry = (DropDownList)(pnlSurfaceForm.FindControl(control + j + "dd"));
                                    if (ddlIDCountry != null && txtIDNumber.Length >= 3 && ddlIDCountry.Items.FindByValue((txtIDNumber.Substring(3))) != null)
                                        ddlIDCountry.SelectedValue = txtIDNumber.Substring(3);
                                }
                                else
                                {
                                    TextBox ctl = (TextBox)(pnlSurfaceForm.FindControl(control + j));
                                    // A part is written only into the box whose number matches the
                                    // position encoded in the part, so parts stored out of order
                                    // or missing are skipped rather than shifted into the wrong
                                    // box. A part shorter than three characters is skipped.
                                    if (ctl != null && txtIDNumber.Length >= 3 && txtIDNumber.Substring(1, 1) == j.ToString())
                                        ctl.Text = txtIDNumber.Substring(3);
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // Same-surface path. The source field's name is also the ID of its control on
                    // this form, so values are copied control to control without reading the
                    // database.
                    string controlSource = ((oSurfaceField)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", field.actionSource.ToString(), "", "pal_", false)[0]).surfaceFieldName;
                    switch (controlFieldType)
                    {
                        case pNums.FieldType.ButtonField:
                            break;
                        case pNums.FieldType.TextField:
                        case pNums.FieldType.NumericField:
                        case pNums.FieldType.DecimalField:
                        case pNums.FieldType.DateField:
                        case pNums.FieldType.DateOfBirthField:
                            // All text-like types are plain text boxes on both sides, so their
                            // Text is copied as is with no reformatting. If either control is not
                            // found, nothing happens.
                            if (pnlSurfaceForm.FindControl(control) != null && pnlSurfaceForm.FindControl(controlSource) != null)
                            {
                                ((TextBox)(pnlSurfaceForm.FindControl(control))).Text = ((TextBox)(pnlSurfaceForm.FindControl(controlSource))).Text;
                            }
                            break;
                        // ID numbers are copied box by box for the suffixes 1 to 6. Any suffix
                        // missing on either side is skipped on its own without stopping the rest.
                        case pNums.FieldType.IDNumberField:
                            TextBox txtSource1 = (TextBox)(pnlSurfaceForm.FindControl(controlSource + "1"));
                            TextBox txt1 = (TextBox)(pnlSurfaceForm.FindControl(control + "1"));
                            if (txt1 != null && txtSource1 != null)
                                txt1.Text = txtSource1.Text;
                            // Under "STUD-1" the country dropdown is copied by SelectedIndex, not
                            // by value. This only picks the same country if both dropdowns list
                            // their items in the same order.
                            if (handler.ReturnSetup(false).code == "STUD-1")
                            {
                                DropDownList ddlIDCountrySource = (DropDownList)(pnlSurfaceForm.FindControl(controlSource + "2dd"));
                                DropDownList ddlIDCountryDest = (DropDownList)(pnlSurfaceForm.FindControl(control + "2dd"));
                                if (ddlIDCountryDest != null && ddlIDCountrySource != null)
                                    ddlIDCountryDest.SelectedIndex = ddlIDCountrySource.SelectedIndex;
                            }
                            else
                            {
                                TextBox txtSource2 = (TextBox)(pnlSurfaceForm.FindControl(controlSource + "2"));
                                TextBox txt2 = (TextBox)(pnlSurfaceForm.FindControl(control + "2"));
                                if (txt2 != null && txtSource2 != null)
                                    txt2.Text = txtSource2.Text;
                            }
                            TextBox txtSource3 = (TextBox)(pnlSurfaceForm.FindControl(controlSource + "3"));
                            TextBox txt3 = (TextBox)(pnlSurfaceForm.FindControl(control + "3"));
                            if (txt3 != null && txtSource3 != null)
                                txt3.Text = txtSource3.Text;
                            TextBox txtSource4 = (TextBox)(pnlSurfaceForm.FindControl(controlSource + "4"));
                            TextBox txt4 = (TextBox)(pnlSurfaceForm.FindControl(control + "4"));
                            if (txt4 != null && txtSource4 != null)
                                txt4.Text = txtSource4.Text;
                            TextBox txtSource5 = (TextBox)(pnlSurfaceForm.FindControl(controlSource + "5"));
                            TextBox txt5 = (TextBox)(pnlSurfaceForm.FindControl(control + "5"));
                            if (txt5 != null && txtSource5 != null)
                                txt5.Text = txtSource5.Text;
                            TextBox txtSource6 = (TextBox)(pnlSurfaceForm.FindControl(controlSource + "6"));
                            TextBox txt6 = (TextBox)(pnlSurfaceForm.FindControl(control + "6"));
                            if (txt6 != null && txtSource6 != null)
                                txt6.Text = txtSource6.Text;
                            break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Saves the form and, only if the save succeeds, marks the item as completed
    /// (isWizardCompleted true, lastTabCompleted reset to 0) and writes it back. Where the user is
    /// sent next depends on the session user's type and the setup code. With no user in session,
    /// the item is still marked complete but no redirect happens.
    /// </summary>
    protected void btnFinish_Click(object sender, EventArgs e)
    {
        try
        {
            // If PerformSave returns false, nothing else runs, not even the modal close script at
            // the end.
            if (this.PerformSave(true, false, true, false, ""))
            {
                base.SurfaceAppItem.isWizardCompleted = true;
                base.SurfaceAppItem.lastTabCompleted = 0;
                xData.UpdateTyped("recId", base.SurfaceAppItem.recId.ToString(), typeof(oSurfaceItem), base.SurfaceAppItem, "pal_", false);
                if (utils.verifySession("user"))
                {
                    oUser currentUser = (oUser)Session["user"];
                    oSetup setup = handler.ReturnSetup(false);
                    // Users of type 2 or higher, or any user when the setup code is "GLOB-1", go
                    // back to the parent or to the list, except type 5, which falls through to the
                    // last branch. For example, type 5 under "GLOB-1" passes the first test but
                    // fails the second, so it does not enter here.
                    if ((currentUser.userType >= 2 || handler.ReturnSetup(false).code == "GLOB-1") && currentUser.userType != 5)
                        {
                            // The current item, its id, the grid edit type and the active tab are
                            // cleared before leaving, so the form does not reopen on the item just
                            // finished.
                            SurfaceAppItem = null;
                            SurfaceAppItemId = 0;
                            SurfaceAppGridEditTypeId = 0;
                            ActiveTabPanel = string.Empty;
                            if (IsChildSurface)
                            {
                                // For a child surface the parent item and then its surface are
                                // loaded, and the parcel points at that parent item with mode=form
                                // so the parent's form is shown. The two breaks mean at most one
                                // parcel and one redirect. If the parent item or its surface is
                                // not found, no redirect happens.
                                foreach (oSurfaceItem surfaceAppItemFromDB in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", base.ParentSurfaceItemId.ToString(), "", "pal_", false))
                                {
                                    foreach (oSurface surfaceAppFromDB in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceAppItemFromDB.surfaceId.ToString(), "", "pal_", false))
                                    {
                                        oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();
                                        surfaceControlParcel.SurfaceApp = surfaceAppFromDB;
                                        surfaceControlParcel.SurfaceAppItem = surfaceAppItemFromDB;
                                        // For a sub-child, the parent becomes the grandparent
                                        // stored in ChildParentSurfaceId and
                                        // ChildParentSurfaceItemId, and it is marked as a child
                                        // one level up. Otherwise the parent is treated as a
                                        // top-level surface with all parent ids at 0.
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
                                        Session["childAppName"] = surfaceAppFromDB.name;
                                        // Redirect with endResponse false does not stop the
                                        // request, so the code after it still runs. This is why
                                        // the loops are left with break.
                                        Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0] + "?mode=form", false);
                                        break;
                                    }
                                    break;
                                }
                            }
                            else
                            {
                                // For a top-level surface a fresh empty oSurfaceItem is placed in
                                // the parcel, and the redirect drops the query string. ChildParent
                                // ids and IsSubChildSurface are reset here, unlike in the type-1
                                // branch and in cancel.
                                oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();
                                surfaceControlParcel.SurfaceApp = base.SurfaceApp;
                                surfaceControlParcel.SurfaceAppItem = new oSurfaceItem();
                                surfaceControlParcel.ParentSurfaceId = ParentSurfaceId;
                                surfaceControlParcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                                surfaceControlParcel.ChildParentSurfaceId = 0;
                                surfaceControlParcel.ChildParentSurfaceItemId = 0;
                                surfaceControlParcel.IsChildSurface = IsChildSurface;
                                surfaceControlParcel.IsSubChildSurface = false;
                                surfaceControlParcel.IsClone = IsClone;
                                Session["SurfaceControlParcel"] = surfaceControlParcel;
                                Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0], false);
                            }
                        }
                        else if (currentUser.userType == 1 && setup.code != "SHOU-1")
                        {
                            if (IsChildSurface)
                            {
                                foreach (oSurfaceItem surfaceAppItemFromDB in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", base.ParentSurfaceItemId.ToString(), "", "pal_", false))
                                {
                                    foreach (oSurface surfaceAppFromDB in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceAppItemFromDB.surfaceId.ToString(), "", "pal_", false))
                                    {
                                        oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();
                                        surfaceControlParcel.SurfaceApp = surfaceAppFromDB;
                                        surfaceControlParcel.SurfaceAppItem = surfaceAppItemFromDB;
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
                                        Session["childAppName"] = surfaceAppFromDB.name;
                                        Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0] + "?mode=form", false);
                                        break;
                                    }
                                    break;
                                }
                            }
                            else
                            {
                                oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();
                                surfaceControlParcel.SurfaceApp = base.SurfaceApp;
                                surfaceControlParcel.SurfaceAppItem = new oSurfaceItem();
                                surfaceControlParcel.ParentSurfaceId = ParentSurfaceId;
                                surfaceControlParcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                                surfaceControlParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                                surfaceControlParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                                surfaceControlParcel.IsChildSurface = IsChildSurface;
                                surfaceControlParcel.IsSubChildSurface = IsSubChildSurface;
                                surfaceControlParcel.IsClone = IsClone;
                                Session["SurfaceControlParcel"] = surfaceControlParcel;
                                Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0], false);
                            }
                        }
                        else
                        {
                            // Any other user, including type 5 and type 1 under "SHOU-1", is
                            // removed from the session and shown the modal with id modCompleteReg
                            // instead of being redirected.
                            utils.disposeSession("user");
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myRegModal", "$('#modCompleteReg').modal();", true);
                        }
                }
                // This runs after any redirect too, because those redirects do not end the
                // response.
                if (SurfaceApp.isModal)
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true);
            }
        }
        catch (Exception ex)
        {
            // Any failure is passed to exception.HandleException under the "surface:" prefix with
            // this method's name, and the user is sent to /error.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Saves the current tab and moves forward only if the save succeeds. If it fails, the same tab
    /// stays active so validation messages remain visible.
    /// </summary>
    protected void btnNext_Click(object sender, EventArgs e)
    {
        try
        {
            // The patient type is set from the named field before the save, so PerformSave sees
            // the updated value.
            SetPatientType("PatientType_PatientType_PatientType");
            // The criteria values are matched in order to the five listed columns. With
            // SurfaceApp.recId 12 the string is "12,1,0,0,<Tab value>": active, not read-only,
            // top-level (parentId 0) tab fields, sorted by sequence.
            ArrayList SurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,isReadonly,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0,0," + (int)pNums.FieldType.Tab, "sequence", "pal_", false);
            // After a partial postback the modal form closes on the client, so it is opened again
            // when the surface is modal. SetCustomVisible runs after SetNextTab so visibility
            // matches the new tab.
            if (PerformSave(false, false, false, false, "")) { SetNextTab(SurfaceFields); SetCustomVisible(); if (SurfaceApp.isModal) ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true); }
            else MaintainActiveTab(SurfaceFields, false);
            // The update panel is refreshed whether the save succeeded or not.
            upSurface.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    protected void btnPrevious_Click(object sender, EventArgs e)
    {
        try
        {
            // Moving back does not save. Unlike btnNext the query has no isReadonly filter, so
            // read-only tabs are in the list that SetPreviousTab steps through.
            ArrayList SurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + (int)pNums.FieldType.Tab, "sequence", "pal_", false);
            SetPreviousTab(SurfaceFields);
            upSurface.Update();
            if (SurfaceApp.isModal)
                ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Leaves the item without saving. It clears the current item state and returns to the parent
    /// item's form for a child surface, or to the current page without its query string otherwise,
    /// in the same way as btnFinish.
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
                foreach (oSurfaceItem surfaceAppItemFromDB in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", base.ParentSurfaceItemId.ToString(), "", "pal_", false))
                {
                    foreach (oSurface surfaceAppFromDB in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceAppItemFromDB.surfaceId.ToString(), "", "pal_", false))
                    {
                        oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();
                        surfaceControlParcel.SurfaceApp = surfaceAppFromDB;
                        surfaceControlParcel.SurfaceAppItem = surfaceAppItemFromDB;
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
                        Session["childAppName"] = surfaceAppFromDB.name;
                        Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0] + "?mode=form", false);
                        break;
                    }
                    break;
                }
            }
            else
            {
                oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();
                surfaceControlParcel.SurfaceApp = base.SurfaceApp;
                surfaceControlParcel.SurfaceAppItem = new oSurfaceItem();
                surfaceControlParcel.ParentSurfaceId = ParentSurfaceId;
                surfaceControlParcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                // Unlike btnFinish's first branch, the non-child parcel here carries the
                // ChildParent ids and the sub-child flag forward unchanged.
                surfaceControlParcel.ChildParentSurfaceId = ChildParentSurfaceId;
                surfaceControlParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
                surfaceControlParcel.IsChildSurface = IsChildSurface;
                surfaceControlParcel.IsSubChildSurface = IsSubChildSurface;
                surfaceControlParcel.IsClone = IsClone;
                Session["SurfaceControlParcel"] = surfaceControlParcel;
                Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0], false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #region "inline buttons behaviour"
    /// <summary>
    /// Opens the client modal whose id is "modMediSwitchMSV" followed by the surface name. Nothing
    /// is done on the server.
    /// </summary>
    protected void btnMediswitch_Click(object sender, EventArgs e)
    {
        ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "modMediSwitchMSV", "$('#modMediSwitchMSV" + SurfaceApp.name + "').modal();", true);
    }
    /// <summary>
    /// Opens the enquiry page for the grid row whose item id is the link's CommandArgument. The
    /// account, note field and load type are placed in session first for that page to read.
    /// </summary>
    protected void btnDebtors_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            int actionDataitemId = int.Parse(((LinkButton)(sender)).CommandArgument);
            oUser currentUser = new oUser();
            // Without a user in session an empty oUser is passed to SetAccountItem.
            if (utils.verifySession("user"))
                currentUser = (oUser)Session["user"];
            int noteSurfaceFieldId = 0;
            // Only the first active Note field of this surface is used. The session key holds its
            // record id, not a name, and stays 0 if the surface has no Note field.
            foreach (oSurfaceField noteField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.Note + ",1", "", "pal_", false))
            {
                noteSurfaceFieldId = noteField.recId;
                break;
            }
            Session["noteSurfaceFieldName"] = noteSurfaceFieldId;
            Session["account"] = xDebtors.SetAccountItem(actionDataitemId, SurfaceApp.recId, currentUser);
            Session["loadType"] = "Redirected";
            Response.Redirect("/pages/enquiry", false);
        }
    }
    /// <summary>
    /// Redirects to the page named by the canvas linked to the field whose name equals the link's
    /// ID. If several canvases match, the last one wins. The item id is stored in
    /// Session["surfaceItemId"] even when no canvas is found and no redirect happens.
    /// </summary>
    protected void btnComposite_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            int actionDataitemId = int.Parse(((LinkButton)(sender)).CommandArgument);
            string targetPageName = string.Empty;
            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", ((LinkButton)(sender)).ID, "", "pal_", false))
            {
                foreach (oCanvas canvas in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "recId", field.contentId.ToString(), "", "pal_", false))
                    targetPageName = canvas.name;
            }
            Session["surfaceItemId"] = actionDataitemId;
            if (targetPageName != string.Empty)
                Response.Redirect("/pages/" + targetPageName, false);
        }
    }
    /// <summary>
    /// Returns to the current page without its query string, carrying the surface and all parent,
    /// child and clone context, with an empty item. Nothing is saved.
    /// </summary>
    protected void btnClose_Click(object sender, EventArgs e)
    {
        try
        {
            oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();
            surfaceControlParcel.SurfaceApp = base.SurfaceApp;
            surfaceControlParcel.SurfaceAppItem = new oSurfaceItem();
            surfaceControlParcel.ParentSurfaceId = ParentSurfaceId;
            surfaceControlParcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
            surfaceControlParcel.ChildParentSurfaceId = ChildParentSurfaceId;
            surfaceControlParcel.ChildParentSurfaceItemId = ChildParentSurfaceItemId;
            surfaceControlParcel.IsChildSurface = IsChildSurface;
            surfaceControlParcel.IsSubChildSurface = IsSubChildSurface;
            surfaceControlParcel.IsClone = IsClone;
            Session["SurfaceControlParcel"] = surfaceControlParcel;
            Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0], false);
        }
        catch (Exception ex)
        {
            // Errors are reported under the "Master:" prefix, unlike the other handlers in this
            // class.
            exception.HandleException("Master:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Receives events bubbled up from child controls. Returning true stops further bubbling. Every
    /// command other than "SaveParentSurfaceItem" is marked handled without action. Any exception
    /// returns false, including the cast failing when args is not a CommandEventArgs.
    /// </summary>
    protected override bool OnBubbleEvent(object source, EventArgs args)
    {
        try
        {
            CommandEventArgs cmeArg = (CommandEventArgs)(args);
            if (cmeArg.CommandName == "SaveParentSurfaceItem")
            {
                // The command argument must parse as an integer item id, otherwise the exception
                // path returns false.
                int parentSurfaceItemId = int.Parse(cmeArg.CommandArgument.ToString());

                ArrayList sItems = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", parentSurfaceItemId.ToString(), "", "pal_", false);
                // If no item has that id, false lets the event keep bubbling.
                if (sItems != null && sItems.Count > 0)
                {
                    oSurfaceItem srfItem = (oSurfaceItem)sItems[0];
                    // The bubbled data is saved onto the loaded item first. The item then becomes
                    // the current one, and the note below uses its id.
                    SaveBubbleData(srfItem);
                    SurfaceAppItem = srfItem;
                    SurfaceAppItemId = srfItem.recId;
                    string noteSurfaceFieldName = "";

                    // The note is tied to the first active Note field of this surface by name. If
                    // there is none, the name stays empty.
                    foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", base.SurfaceApp.recId + "," + (int)pNums.FieldType.Note + ",1", "", "pal_", false))
                    {
                        noteSurfaceFieldName = sf.surfaceFieldName;
                        break;
                    }

                    oNote note = new oNote();
                    note.moduleId = (int)pNums.Module.Surfaces;
                    note.typeId = (int)NoteModule.NoteType.Group_Note;
                    // This reads SurfaceAppItemId, which was assigned just above, so those
                    // assignments must stay before this line.
                    note.entityId = base.SurfaceAppItemId;
                    note.title = "Surface Item Created";
                    note.caption = "A new surface item was created.";
                    note.dateSaved = DateTime.Now;
                    note.userIdSaved = srfItem.createdBy;
                    note.isActive = true;
                    note.fieldName = noteSurfaceFieldName;
                    // SaveTyped returns the new note's record id, which is stored back on the
                    // note.
                    note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_", false);
                    // Session["newItem"] is set to "saved" after the note is saved.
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
    /// <summary>
    /// Opens the sales page for the row id in the link's CommandArgument. An empty argument does
    /// nothing, and a non-numeric one throws, since nothing here catches it.
    /// </summary>
    protected void btnSales_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            if (((LinkButton)(sender)).CommandArgument != "")
            {
                int actionDataitemId = int.Parse(((LinkButton)(sender)).CommandArgument);
                Session["sales"] = xSales.SetSalesContact(actionDataitemId);
                Response.Redirect("/pages/sales", false);
            }
        }
    }
    #endregion
    /// <summary>
    /// Shows or hides the inline row buttons to match the checkbox, then refreshes the update
    /// panel.
    /// </summary>
    protected void chkToggleLayout_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox chk = (CheckBox)sender;
        if (chk != null)
            EnableInlineButtons(chk.Checked);

        upSurface.Update();
    }
    protected void lnkGridView_Click(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Switches to view mode for the current item. The parcel keeps the item and its parent and
    /// clone context. ChildParentSurfaceId, ChildParentSurfaceItemId and IsSubChildSurface are not
    /// set here, so they keep the parcel's own defaults.
    /// </summary>
    protected void lnkCompareView_Click(object sender, EventArgs e)
    {
        oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();
        surfaceControlParcel.SurfaceApp = base.SurfaceApp;
        surfaceControlParcel.SurfaceAppItem = base.SurfaceAppItem;
        surfaceControlParcel.ParentSurfaceId = base.ParentSurfaceId;
        surfaceControlParcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
        surfaceControlParcel.IsChildSurface = base.IsChildSurface;
        surfaceControlParcel.IsClone = base.IsClone;
        Session["SurfaceControlParcel"] = surfaceControlParcel;
        Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0] + "?mode=view", false);
    }
    /// <summary>
    /// Makes a click anywhere on the checkbox's parent Panel post the checkbox back through
    /// __doPostBack with an empty argument. setTimeout with 0 delays the postback until the current
    /// click has been handled. The parent must be a Panel or the cast throws.
    /// </summary>
    protected void CheckBox_FixAutoPostBack_OnPreRender(object sender, EventArgs e)
    {
        CheckBox oCheckbox = (CheckBox)sender;
        ((Panel)(oCheckbox.Parent)).Attributes.Add("onclick", "javascript:setTimeout('__doPostBack(\\'" + oCheckbox.UniqueID + "\\',\\'" + "" + "\\')', 0)");
    }
    /// <summary>
    /// Reloads the form from the current item, using the custom populate path for published
    /// surfaces and the generic one otherwise. It then makes the form panel the one shown.
    /// </summary>
    protected void lnkRefresh_Click(object sender, EventArgs e)
    {
        if (SurfaceApp.isPublished)
            PopulateSurfaceFormCustom(base.SurfaceAppItem, false);
        else
            PopulateSurfaceForm(base.SurfaceAppItem, false);

        TogglePanels("pnlSurfaceForm");
    }
}
