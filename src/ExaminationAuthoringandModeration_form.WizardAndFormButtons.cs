/*
 * Handles the postbacks raised by a surface form's buttons and links: image editing, field "Copy"
 * actions, the wizard's finish, next, previous and cancel steps, links to other pages, and
 * commands bubbled up from child controls. Many handlers end the same way. They build an
 * oSurfaceControlParcel from the control's current parent, child and clone state, store it in
 * Session["SurfaceControlParcel"], and redirect to the page URL without its query string,
 * sometimes adding "?mode=form" or "?mode=view", so the next request rebuilds the form from that
 * parcel. Records are read through xData.GetTypedByCriteriaSpecific, which takes comma-joined
 * criteria names and comma-joined values in the same order. The next and finish steps move on only
 * when PerformSave returns true.
 */
using System; using System.Web.UI; using System.Web.UI.HtmlControls; using System.Collections; using System.Linq; using System.Collections.Generic; using Telerik.Web.UI; using System.Drawing; using System.Web.UI.WebControls; using System.Web.UI.WebControls.WebParts; using System.Data; using framework_business; using framework_library; using System.Data.SqlClient; using System.Text; using System.Configuration; using System.IO; using System.Web; using System.Net.Mail; using System.Net; using System.Reflection; using System.Threading;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : ISurfaceBase
{
    #region events
    /// <summary>
    /// Stores the clicked link's data-id and data-fieldId attributes in session so they are still
    /// there on later requests, then opens the image upload modal. If the sender is not a
    /// LinkButton, the modal still opens, and the session keeps whatever ids were set before.
    /// </summary>
    protected void surfaceImageEdit_Click(Object sender, EventArgs e)
    {
        if (sender is LinkButton)
        {
            LinkButton objBtn = (LinkButton)sender;
            Session["surfaceImageItemId"] = objBtn.Attributes["data-id"];
            Session["surfaceImageFieldId"] = objBtn.Attributes["data-fieldId"];
        }

        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modImageUpload", "$('#modImageUpload').modal();", true);
    }

    /// <summary>
    /// Runs the field's "Copy" actions. It finds every field named after the button, and for each
    /// one whose action record is "Copy" it fills that field's control from its actionSource field.
    /// A source field on another surface, when this is a child surface, is read from the parent
    /// item's saved data. In every other case it is read from the live control of that name on this
    /// form.
    /// </summary>
    protected void surfaceActionButton_Click(Object sender, EventArgs e)
    {
        // The button ID minus its first three characters is the field name, so an ID of "btnPhone"
        // looks up "Phone". An ID shorter than three characters makes Substring throw.
        String _sfieldName = ((Button)sender).ID.Substring(3);

        ArrayList sFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", _sfieldName);
        foreach (oSurfaceField f in sFields)
        {
            // The action record is taken at index 0, so an action id with no matching record
            // throws here, and this handler has no catch of its own.
            if (((oSurfaceAction)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", f.action.ToString())[0]).action == "Copy")
            {
                String targetFieldName = f.surfaceFieldName;
                // Enum.ToObject accepts any integer, so a type id that has no FieldType member
                // still converts. It then matches no case below and nothing is written.
                pNums.FieldType fieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), f.surfaceFieldTypeId);

                //same app or child
                oSurfaceField sFieldCopy = (oSurfaceField)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", f.actionSource.ToString())[0];

                // Both conditions must hold to read stored data. A source on another surface when
                // this is not a child surface falls to the else branch, which looks for a control
                // with the source's name on this form.
                if (sFieldCopy.surfaceId != f.surfaceId && IsChildSurface == true)
                {
                    // The criteria values are paired by position with
                    // "surfaceItemId,surfaceFieldId", so the parent item id must come first. If no
                    // saved value exists, the field is skipped.
                    ArrayList fieldDataList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldId", ParentSurfaceItemId.ToString() + "," + sFieldCopy.recId.ToString());
                    if (fieldDataList == null || fieldDataList.Count == 0)
                        continue;
                    // Only the first saved record for the parent item and field is used.
                    oSurfaceFieldData fieldData = (oSurfaceFieldData)fieldDataList[0];
                    switch (fieldType)
                    {
                        // Checkbox fields are never copied on either path; the case only keeps
                        // them out of the other branches.
                        case pNums.FieldType.Checkbox: break;
                        case pNums.FieldType.Textbox:
                            if (pnlSurfaceForm.FindControl(targetFieldName) != null)
                            {
                                // The control found by name is cast to TextBox, so a control of
                                // another type with that name throws InvalidCastException.
                                if (pnlSurfaceForm.FindControl(targetFieldName) != null) { ((TextBox)pnlSurfaceForm.FindControl(targetFieldName)).Text = fieldData.surfaceFieldValueChar; }
                            }
                            break;
                        case pNums.FieldType.textboxNumeric:
                            if (pnlSurfaceForm.FindControl(targetFieldName) != null)
                            {
                                if (pnlSurfaceForm.FindControl(targetFieldName) != null) { ((TextBox)pnlSurfaceForm.FindControl(targetFieldName)).Text = fieldData.surfaceFieldValueNum.ToString(); }
                            }
                            break;
                        case pNums.FieldType.textboxDecimal:
                            if (pnlSurfaceForm.FindControl(targetFieldName) != null)
                            {
                                // Convert.ToString uses the current culture before
                                // utils.returnFormattedDecimal reformats the value for display.
                                if (pnlSurfaceForm.FindControl(targetFieldName) != null) { ((TextBox)pnlSurfaceForm.FindControl(targetFieldName)).Text = utils.returnFormattedDecimal(Convert.ToString(fieldData.surfaceFieldValueDecimal)); }
                            }
                            break;
                        case pNums.FieldType.textboxDate:
                            if (pnlSurfaceForm.FindControl(targetFieldName) != null)
                            {
                                // Day and month are zero-padded and the year has four digits. In
                                // .NET format strings "/" is replaced by the current culture's
                                // date separator.
                                if (pnlSurfaceForm.FindControl(targetFieldName) != null) { ((TextBox)pnlSurfaceForm.FindControl(targetFieldName)).Text = fieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy"); }
                            }
                            break;
                        case pNums.FieldType.controlCode:
                            if (pnlSurfaceForm.FindControl(targetFieldName) != null)
                            {
                                if (pnlSurfaceForm.FindControl(targetFieldName) != null) { ((TextBox)pnlSurfaceForm.FindControl(targetFieldName)).Text = fieldData.surfaceFieldValueChar; }
                            }
                            break;

                        case pNums.FieldType.CompositeTelephoneMultiple:
                            // i numbers the segments from 1, matching the control name suffixes:
                            // segment 1 goes to targetFieldName + "1", and so on.
                            int i = 0;
                            // The composite telephone value is stored as segments joined by "~|~".
                            // Each segment is read as a marker whose second character is the
                            // segment's 1-based position, followed by the value from index 3 on. A
                            // segment shorter than three characters is skipped.
                            string[] segments = fieldData.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None);
                            foreach (var segment in segments)
                            {
                                i++;
                                // Only the second segment can map to a drop-down, and only under
                                // setup code "STUD-1". That drop-down's ID has the suffix "dd",
                                // for example "Phone2dd".
                                if (i == 2)
                                {
                                    if (handler.ReturnSetup(false).code == "STUD-1")
                                    {
                                        DropDownList partList = ((DropDownList)pnlSurfaceForm.FindControl(targetFieldName + i + "dd"));
                                        // The drop-down path does not check the segment's position
                                        // marker. It selects the value only if the list already
                                        // holds it, so an unknown value leaves the selection
                                        // unchanged.
                                        if (partList != null && segment.Length >= 3 && partList.Items.FindByValue(segment.Substring(3)) != null)
                                            partList.SelectedValue = segment.Substring(3);
                                    }
                                    else
                                    {
                                        TextBox tb = ((TextBox)pnlSurfaceForm.FindControl(targetFieldName + i));
                                        if (tb != null)
                                        {
                                            // For example, segment "x3_555" at i = 3 passes,
                                            // because Substring(1,1) is "3", and writes "555".
                                            // From the tenth segment on, i.ToString() has two
                                            // characters and never equals the one-character
                                            // marker, so those segments are never written.
                                            if (segment.Length >= 3 && segment.Substring(1, 1) == i.ToString())
                                                tb.Text = segment.Substring(3);
                                        }
                                    }
                                }
                                else
                                {
                                    TextBox tb = ((TextBox)pnlSurfaceForm.FindControl(targetFieldName + i));
                                    if (tb != null)
                                    {
                                        if (segment.Length >= 3 && segment.Substring(1, 1) == i.ToString())
                                            tb.Text = segment.Substring(3);
                                    }
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // Only the source field's name is needed here, to find its control among the
                    // controls of this same form.
                    String copyFieldName = ((oSurfaceField)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", f.actionSource.ToString())[0]).surfaceFieldName;

                    switch (fieldType)
                    {
                        case pNums.FieldType.Checkbox: break;
                        case pNums.FieldType.Textbox:
                        case pNums.FieldType.textboxNumeric:
                        case pNums.FieldType.textboxDecimal:
                        case pNums.FieldType.textboxDate:
                        case pNums.FieldType.controlCode:

                            // The target must exist before anything is written. A missing source
                            // leaves the target's text unchanged.
                            if (pnlSurfaceForm.FindControl(targetFieldName) != null)
                            {
                                // This assumes the source control is a TextBox. A missing copy
                                // control is skipped.
                                if (pnlSurfaceForm.FindControl(copyFieldName) != null) { ((TextBox)pnlSurfaceForm.FindControl(targetFieldName)).Text = ((TextBox)pnlSurfaceForm.FindControl(copyFieldName)).Text; }
                            }
                            break;
                        // The composite value is copied part by part, using suffixes 1 to 6. Each
                        // pair is copied only when both the source and target controls exist.
                        case pNums.FieldType.CompositeTelephoneMultiple:
                            TextBox sourcePart1 = ((TextBox)pnlSurfaceForm.FindControl(copyFieldName + "1"));
                            TextBox targetPart1 = ((TextBox)pnlSurfaceForm.FindControl(targetFieldName + "1"));
                            if (targetPart1 != null && sourcePart1 != null)
                                targetPart1.Text = sourcePart1.Text;

                            // Part 2 follows the same setup-code rule as the stored-data path: a
                            // drop-down under "STUD-1", a text box otherwise.
                            if (handler.ReturnSetup(false).code == "STUD-1")
                            {
                                DropDownList sourcePart2List = (DropDownList)pnlSurfaceForm.FindControl(copyFieldName + "2dd");
                                DropDownList targetPart2List = (DropDownList)pnlSurfaceForm.FindControl(targetFieldName + "2dd");
                                if (targetPart2List != null && sourcePart2List != null)
                                    targetPart2List.SelectedIndex = sourcePart2List.SelectedIndex;
                            }
                            else
                            {
                                TextBox sourcePart2 = ((TextBox)pnlSurfaceForm.FindControl(copyFieldName + "2"));
                                TextBox targetPart2 = ((TextBox)pnlSurfaceForm.FindControl(targetFieldName + "2"));
                                if (targetPart2 != null && sourcePart2 != null)
                                    targetPart2.Text = sourcePart2.Text;
                            }

                            TextBox sourcePart3 = ((TextBox)pnlSurfaceForm.FindControl(copyFieldName + "3"));
                            TextBox targetPart3 = ((TextBox)pnlSurfaceForm.FindControl(targetFieldName + "3"));
                            if (targetPart3 != null && sourcePart3 != null)
                                targetPart3.Text = sourcePart3.Text;

                            TextBox sourcePart4 = ((TextBox)pnlSurfaceForm.FindControl(copyFieldName + "4"));
                            TextBox targetPart4 = ((TextBox)pnlSurfaceForm.FindControl(targetFieldName + "4"));
                            if (targetPart4 != null && sourcePart4 != null)
                                targetPart4.Text = sourcePart4.Text;

                            TextBox sourcePart5 = ((TextBox)pnlSurfaceForm.FindControl(copyFieldName + "5"));
                            TextBox targetPart5 = ((TextBox)pnlSurfaceForm.FindControl(targetFieldName + "5"));
                            if (targetPart5 != null && sourcePart5 != null)
                                targetPart5.Text = sourcePart5.Text;

                            TextBox sourcePart6 = ((TextBox)pnlSurfaceForm.FindControl(copyFieldName + "6"));
                            TextBox targetPart6 = ((TextBox)pnlSurfaceForm.FindControl(targetFieldName + "6"));
                            if (targetPart6 != null && sourcePart6 != null)
                                targetPart6.Text = sourcePart6.Text;
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finishes the wizard. If PerformSave succeeds, the item is marked as completed and written
    /// back. Then, when a user is in session, the user type and setup code decide between returning
    /// to a fresh form, returning to the parent surface, or ending the session with the
    /// registration modal.
    /// </summary>
    protected void btnFinish_Click(object sender, EventArgs e)
    {
        try
        {
            if (PerformSave(true, false, true))
            {
                //Update surface item set tab id to complete
                SurfaceAppItem.isWizardCompleted = true;
                SurfaceAppItem.lastTabCompleted = 0;
                xData.UpdateTyped("recId", this.SurfaceAppItem.recId.ToString(), typeof(oSurfaceItem), SurfaceAppItem);

                //update patient list if user is a doctor -- altered for new workflow 
                if (utils.verifySession("user"))
                {
                    oUser objUser = (oUser)Session["user"];
                    oSetup _setupItem = handler.ReturnSetup(false);

                    // The first branch is for user types 2 and above, or any type under setup
                    // "GLOB-1", always excluding the Mimic type. The second is for type 1 when the
                    // setup code is not "SHOU-1". Every other case ends the user session.
                    if ((objUser.userType >= 2 || handler.ReturnSetup(false).code == "GLOB-1") && objUser.userType != (int)pNums.UserType.Mimic)
                    {
                        // Only this branch clears the item, the grid edit type and the active tab
                        // before redirecting, so the form starts with no item loaded.
                        SurfaceAppItem = null;
                        SurfaceAppItemId = 0;
                        SurfaceAppGridEditTypeId = 0;
                        ActiveTabPanel = String.Empty;
                        //reset the session for child items
                        if (this.IsChildSurface)
                        {
                            // For a child surface, the parent item and its surface are loaded and
                            // become the parcel's app and item. A sub-child passes its grandparent
                            // ids on as the new parent ids and stays a child. A plain child comes
                            // back as a top-level surface.
                            foreach (oSurfaceItem sitem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", this.ParentSurfaceItemId.ToString()))
                                foreach (oSurface sapp in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", sitem.surfaceId.ToString()))
                                {
                                    oSurfaceControlParcel sControl = new oSurfaceControlParcel();
                                    sControl.SurfaceApp = sapp;
                                    sControl.SurfaceAppItem = sitem;
                                    if (this.IsSubChildSurface)
                                    {
                                        sControl.ParentSurfaceId = this.ChildParentSurfaceId;
                                        sControl.ParentSurfaceItemId = this.ChildParentSurfaceItemId;
                                        sControl.ChildParentSurfaceId = 0;
                                        sControl.ChildParentSurfaceItemId = 0;
                                        sControl.IsChildSurface = true;
                                        sControl.IsSubChildSurface = false;
                                        sControl.IsClone = false;
                                    }
                                    else
                                    {
                                        sControl.ParentSurfaceId = 0;
                                        sControl.ParentSurfaceItemId = 0;
                                        sControl.ChildParentSurfaceId = 0;
                                        sControl.ChildParentSurfaceItemId = 0;
                                        sControl.IsChildSurface = false;
                                        sControl.IsSubChildSurface = false;
                                        sControl.IsClone = false;
                                    }
                                    this.Session["SurfaceControlParcel"] = sControl;

                                    this.Session["childAppName"] = sapp.name;
                                    // Passing false does not end the request, so the code after
                                    // this call still runs, including the modal check near the end
                                    // of the method. The break leaves only the inner loop.
                                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                                    break;
                                }
                        }
                        else
                        {
                            oSurfaceControlParcel sControl = new oSurfaceControlParcel();
                            sControl.SurfaceApp = SurfaceApp;
                            sControl.SurfaceAppItem = new oSurfaceItem();
                            sControl.ParentSurfaceId = this.ParentSurfaceId;
                            sControl.ParentSurfaceItemId = this.ParentSurfaceItemId;
                            sControl.ChildParentSurfaceId = 0;
                            sControl.ChildParentSurfaceItemId = 0;
                            sControl.IsChildSurface = this.IsChildSurface;
                            sControl.IsSubChildSurface = false;
                            sControl.IsClone = this.IsClone;
                            this.Session["SurfaceControlParcel"] = sControl;

                            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                        }
                    }
                    else if (objUser.userType == 1 && _setupItem.code != "SHOU-1")
                    {
                        //reset the session for child items
                        if (this.IsChildSurface)
                        {
                            foreach (oSurfaceItem sitem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", this.ParentSurfaceItemId.ToString()))
                                foreach (oSurface sapp in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", sitem.surfaceId.ToString()))
                                {
                                    oSurfaceControlParcel sControl = new oSurfaceControlParcel();
                                    sControl.SurfaceApp = sapp;
                                    sControl.SurfaceAppItem = sitem;
                                    if (this.IsSubChildSurface)
                                    {
                                        sControl.ParentSurfaceId = this.ChildParentSurfaceId;
                                        sControl.ParentSurfaceItemId = this.ChildParentSurfaceItemId;
                                        sControl.ChildParentSurfaceId = 0;
                                        sControl.ChildParentSurfaceItemId = 0;
                                        sControl.IsChildSurface = true;
                                        sControl.IsSubChildSurface = false;
                                        sControl.IsClone = false;
                                    }
                                    else
                                    {
                                        sControl.ParentSurfaceId = 0;
                                        sControl.ParentSurfaceItemId = 0;
                                        sControl.ChildParentSurfaceId = 0;
                                        sControl.ChildParentSurfaceItemId = 0;
                                        sControl.IsChildSurface = false;
                                        sControl.IsSubChildSurface = false;
                                        sControl.IsClone = false;
                                    }
                                    this.Session["SurfaceControlParcel"] = sControl;

                                    this.Session["childAppName"] = sapp.name;
                                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                                    break;
                                }
                        }
                        else
                        {
                            // Unlike the first branch, this one does not clear SurfaceAppItem or
                            // the active tab before redirecting.
                            oSurfaceControlParcel sControl = new oSurfaceControlParcel();
                            sControl.SurfaceApp = SurfaceApp;
                            sControl.SurfaceAppItem = new oSurfaceItem();
                            sControl.ParentSurfaceId = this.ParentSurfaceId;
                            sControl.ParentSurfaceItemId = this.ParentSurfaceItemId;
                            sControl.ChildParentSurfaceId = this.ChildParentSurfaceId;
                            sControl.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                            sControl.IsChildSurface = this.IsChildSurface;
                            sControl.IsSubChildSurface = this.IsSubChildSurface;
                            sControl.IsClone = this.IsClone;
                            this.Session["SurfaceControlParcel"] = sControl;

                            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                        }
                    }
                    else
                    {
                        //surface is completed if the next step is creating a user account
                        utils.disposeSession("user");
                        // The user session is removed before the modal script is queued, so later
                        // requests no longer find "user".
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myRegModal", "$('#modCompleteReg').modal();", true);
                    }
                }

                //close the modal if surface is a modal  
                if (this.SurfaceApp.isModal == true)
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true);

            }
        }
        catch (Exception ex)
        {
            // Any error is logged with the current user and the request is sent to "/error"
            // without ending it.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, (oUser)Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Saves the current tab and moves to the next one. SetPatientType runs before the save. The
    /// tab list is read before the save so that both outcomes can use it: on success the next tab
    /// and custom visibility are set, and on failure MaintainActiveTab keeps the current tab
    /// active. upSurface.Update refreshes the panel in both cases.
    /// </summary>
    protected void btnNext_Click(object sender, EventArgs e)
    {
        try
        {
            SetPatientType("PatientType_PatientType_PatientType");

            //set for tab change
            ArrayList sFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,isReadonly,parentId,surfaceFieldTypeId", this.SurfaceApp.recId + ",1,0,0," + (int)pNums.FieldType.Tab, "sequence");

            if (PerformSave(false, false, false))
            {
                //if all of the above are fine then proceed with tab change
                SetNextTab(sFields);
                SetCustomVisible();
                if (this.SurfaceApp.isModal == true)
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + this.SurfaceApp.name + "').modal();", true);

            }
            else
            {
                //tab change error so make the active tab active
                MaintainActiveTab(sFields, false);
            }
            upSurface.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, (oUser)Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnPrevious_Click(object sender, EventArgs e)
    {
        try
        {
            // Moves back one tab without saving. This list leaves out the isReadonly filter, so
            // read-only tabs are included here but not in btnNext's list.
            ArrayList sFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", this.SurfaceApp.recId + ",1,0," + (int)pNums.FieldType.Tab, "sequence");
            SetPreviousTab(sFields);
            upSurface.Update();
            if (this.SurfaceApp.isModal == true)
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + this.SurfaceApp.name + "').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, (oUser)Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Leaves the wizard without saving. It clears the item state and redirects the same way as the
    /// finish path: a child returns to its parent item, and any other surface reloads with an empty
    /// item while keeping all its parent, child and clone settings.
    /// </summary>
    protected void btnCancelWizzard_Click(object sender, EventArgs e)
    {
        try
        {
            SurfaceAppItem = null;
            SurfaceAppItemId = 0;
            SurfaceAppGridEditTypeId = 0;
            ActiveTabPanel = String.Empty;
            //reset the session for child items
            if (this.IsChildSurface)
            {
                foreach (oSurfaceItem sitem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", this.ParentSurfaceItemId.ToString()))
                    foreach (oSurface sapp in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", sitem.surfaceId.ToString()))
                    {
                        oSurfaceControlParcel sControl = new oSurfaceControlParcel();
                        sControl.SurfaceApp = sapp;
                        sControl.SurfaceAppItem = sitem;
                        if (this.IsSubChildSurface)
                        {
                            sControl.ParentSurfaceId = this.ChildParentSurfaceId;
                            sControl.ParentSurfaceItemId = this.ChildParentSurfaceItemId;
                            sControl.ChildParentSurfaceId = 0;
                            sControl.ChildParentSurfaceItemId = 0;
                            sControl.IsChildSurface = true;
                            sControl.IsSubChildSurface = false;
                            sControl.IsClone = false;
                        }
                        else
                        {
                            sControl.ParentSurfaceId = 0;
                            sControl.ParentSurfaceItemId = 0;
                            sControl.ChildParentSurfaceId = 0;
                            sControl.ChildParentSurfaceItemId = 0;
                            sControl.IsChildSurface = false;
                            sControl.IsSubChildSurface = false;
                            sControl.IsClone = false;
                        }
                        this.Session["SurfaceControlParcel"] = sControl;

                        this.Session["childAppName"] = sapp.name;
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                        break;
                    }
            }
            else
            {
                oSurfaceControlParcel sControl = new oSurfaceControlParcel();
                sControl.SurfaceApp = SurfaceApp;
                sControl.SurfaceAppItem = new oSurfaceItem();
                sControl.ParentSurfaceId = this.ParentSurfaceId;
                sControl.ParentSurfaceItemId = this.ParentSurfaceItemId;
                sControl.ChildParentSurfaceId = this.ChildParentSurfaceId;
                sControl.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
                sControl.IsChildSurface = this.IsChildSurface;
                sControl.IsSubChildSurface = this.IsSubChildSurface;
                sControl.IsClone = this.IsClone;
                this.Session["SurfaceControlParcel"] = sControl;

                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, (oUser)Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the modal whose id is "modMediSwitchMSV" followed by the surface name.
    /// </summary>
    protected void btnMediswitch_Click(object sender, EventArgs e)
    {
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modMediSwitchMSV", "$('#modMediSwitchMSV" + this.SurfaceApp.name + "').modal();", true);
    }

    /// <summary>
    /// Opens the enquiry page for a patient. The link's CommandArgument must be a number, since
    /// Int32.Parse throws on an empty or non-numeric value. The recId of the surface's first active
    /// Notes field is stored, or 0 if there is none. When no user is in session, an empty oUser is
    /// passed to SetAccountItem.
    /// </summary>
    protected void btnDebtors_Click(object sender, EventArgs e)
    {
        if (this.SurfaceApp != null)
        {
            int patientId = Int32.Parse(((LinkButton)sender).CommandArgument);
            oUser objUser = new oUser();
            if (utils.verifySession("user")) { objUser = (oUser)Session["user"]; }
            int fieldId = 0;
            foreach (oSurfaceField f in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", this.SurfaceApp.recId + "," + (int)pNums.FieldType.Notes + ",1"))
            {
                fieldId = f.recId;
                break;
            }
            Session["noteSurfaceFieldName"] = fieldId;
            Session["account"] = xDebtors.SetAccountItem(patientId, this.SurfaceApp.recId, objUser);
            Session["loadType"] = "Redirected";
            Response.Redirect("/pages/enquiry", false);
        }
    }


    /// <summary>
    /// Uses the link's own ID as a field name and follows that field's content id to a canvas,
    /// whose name becomes the page path. If several canvases match, the last one wins. The item id
    /// is stored in session even when no canvas is found and no redirect happens.
    /// </summary>
    protected void btnComposite_Click(object sender, EventArgs e)
    {

        if (this.SurfaceApp != null)
        {
            int itemId = Int32.Parse(((LinkButton)sender).CommandArgument);
            string contentUrl = String.Empty;

            foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", ((LinkButton)sender).ID))
                foreach (oCanvas c in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "recId", sf.contentId.ToString()))
                    contentUrl = c.name;

            Session["surfaceItemId"] = itemId;

            if (contentUrl != String.Empty)
                Response.Redirect("/pages/" + contentUrl, false);
        }
    }

    /// <summary>
    /// Returns to the surface with an empty item, keeping every parent, child and clone setting.
    /// Errors are logged under the "Master:" tag rather than "surface:".
    /// </summary>
    protected void btnClose_Click(object sender, EventArgs e)
    {
        try
        {
            oSurfaceControlParcel sControl = new oSurfaceControlParcel();
            sControl.SurfaceApp = SurfaceApp;
            sControl.SurfaceAppItem = new oSurfaceItem();
            sControl.ParentSurfaceId = this.ParentSurfaceId;
            sControl.ParentSurfaceItemId = this.ParentSurfaceItemId;
            sControl.ChildParentSurfaceId = this.ChildParentSurfaceId;
            sControl.ChildParentSurfaceItemId = this.ChildParentSurfaceItemId;
            sControl.IsChildSurface = this.IsChildSurface;
            sControl.IsSubChildSurface = this.IsSubChildSurface;
            sControl.IsClone = this.IsClone;

            this.Session["SurfaceControlParcel"] = sControl;

            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);

        }
        catch (Exception ex)
        {
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, ex, (oUser)Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Handles commands bubbled up from child controls. In ASP.NET, returning true stops the
    /// bubbling. That happens for any CommandEventArgs, whatever its name. Only
    /// "SaveParentSurfaceItem" does any work. Other kinds of arguments, a missing item and any
    /// exception return false, so the event keeps bubbling and the error is not reported.
    /// </summary>
    protected override bool OnBubbleEvent(object source, EventArgs args)
    {
        try
        {
            CommandEventArgs ce = args as CommandEventArgs;
            if (ce == null)
                return false;

            if (ce.CommandName == "SaveParentSurfaceItem")
            {
                int itemId = Int32.Parse(ce.CommandArgument.ToString());
                ArrayList parentItems = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString());
                if (parentItems == null || parentItems.Count <= 0)
                    return false;

                oSurfaceItem parentItem = (oSurfaceItem)parentItems[0];
                SaveBubbleData(parentItem);
                SurfaceAppItem = parentItem;
                SurfaceAppItemId = parentItem.recId;

                String fieldName = "";
                // The note is filed under the first active Notes field of this surface, or under
                // an empty name if there is none.
                foreach (oSurfaceField f in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", this.SurfaceApp.recId + "," + (int)pNums.FieldType.Notes + ",1"))
                {
                    fieldName = f.surfaceFieldName;
                    break;
                }
                oNote note = new oNote();
                note.moduleId = (int)pNums.Module.Administrator;
                note.typeId = (int)pNums.NoteType.Administrator;
                note.entityId = this.SurfaceAppItemId;
                note.title = "Surface Item Created";
                note.caption = "A new surface item was created.";
                // DateTime.Now records server local time, and the item's creator is recorded as
                // the user who saved the note.
                note.dateSaved = DateTime.Now;
                note.userIdSaved = parentItem.createdBy;
                note.isActive = true;
                note.fieldName = fieldName;
                // SaveTyped's return value is kept as the note's recId.
                note.recId = xData.SaveTyped("recId", typeof(oNote), note);

                //set a session signalling the new item was saved
                this.Session["newItem"] = "saved";
            }

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Opens the sales page for a customer. An empty CommandArgument skips the handler; a
    /// non-numeric one makes Int32.Parse throw.
    /// </summary>
    protected void btnSales_Click(object sender, EventArgs e)
    {
        if (this.SurfaceApp != null && ((LinkButton)sender).CommandArgument != "")
        {
            int customerId = Int32.Parse(((LinkButton)sender).CommandArgument);
            Session["sales"] = xSales.SetSalesContact(customerId);
            Response.Redirect("/pages/sales", false);
        }
    }

    protected void chkToggleLayout_CheckedChanged(object sender, EventArgs e)
    {
        // A null sender casts to null, and the null check then skips the toggle. The panel is
        // refreshed either way.
        CheckBox chkLayoutToggle = (CheckBox)sender;
        if (chkLayoutToggle != null)
        {
            this.EnableInlineButtons(chkLayoutToggle.Checked);
        }
        this.upSurface.Update();
    }

    protected void lnkGridView_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Opens the compare view for the item being edited. It keeps the current item, not a new one.
    /// The child-parent ids and the sub-child flag are not set on this parcel.
    /// </summary>
    protected void lnkCompareView_Click(object sender, EventArgs e)
    {
        //store in session and redirect with query string
        oSurfaceControlParcel sControl = new oSurfaceControlParcel();
        sControl.SurfaceApp = SurfaceApp;
        sControl.SurfaceAppItem = this.SurfaceAppItem;
        sControl.ParentSurfaceId = this.ParentSurfaceId;
        sControl.ParentSurfaceItemId = this.ParentSurfaceItemId;
        sControl.IsChildSurface = this.IsChildSurface;
        sControl.IsClone = this.IsClone;

        this.Session["SurfaceControlParcel"] = sControl;

        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
    }

    //auto post
    protected void CheckBox_FixAutoPostBack_OnPreRender(object sender, EventArgs e)
    {
        // Makes a click anywhere on the checkbox's parent Panel post back as the checkbox. The
        // parent must be a Panel or the cast throws. For UniqueID "ctl00$chk" the handler is
        // javascript:setTimeout('__doPostBack(\'ctl00$chk\',\'\')', 0). The zero delay lets the
        // current click finish before the postback starts.
        var checkBox = (CheckBox)sender;
        ((Panel)checkBox.Parent).Attributes.Add("onclick", "javascript:setTimeout('__doPostBack(\\'" + checkBox.UniqueID + "\\',\\'\\')', 0)");
    }


    protected void lnkRefresh_Click(object sender, EventArgs e)
    {
        // Published surfaces are rebuilt with the custom populate method and all others with the
        // standard one. Both reload the current item before the form panel is shown.
        if (this.SurfaceApp.isPublished)
            this.PopulateSurfaceFormCustom(this.SurfaceAppItem, false);
        else
            this.PopulateSurfaceForm(this.SurfaceAppItem, false);
            
        TogglePanels("pnlSurfaceForm");
    }

    #endregion
}
