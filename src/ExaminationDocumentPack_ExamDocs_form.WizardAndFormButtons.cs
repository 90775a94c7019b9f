/*
 * Handles the button, checkbox and repeater events of the exam-document surface form: wizard steps
 * (finish, next, previous, cancel), links that jump to debtor, sales, canvas or compare pages, and
 * per-user column visibility in child grids. Most navigation handlers share one pattern: fill an
 * oSurfaceControlParcel with the surface, item and parent-hierarchy ids, put it in
 * Session["SurfaceControlParcel"], then redirect to the current URL with its query string cut off,
 * optionally adding a mode. Every redirect passes false, so the request is not ended and code
 * after the redirect still runs. Failures in most handlers go to HandleException and then to
 * "/error".
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : framework_business.ISurfaceBase
{
    #region Wizzard

    /// <summary>
    /// Saves the form as the last wizard step, marks the item's wizard finished, then picks where
    /// to send the user from their user type and the setup code. It stays on the page if
    /// PerformSave returns false.
    /// </summary>
    protected void btnFinish_Click(object sender, EventArgs e)
    {
        try
        {
            if (PerformSave(true, false, true, false, ""))
            {

                // The completion flag and a reset last tab are written straight back to the item's
                // row by recId, after PerformSave has already succeeded.
                base.SurfaceAppItem.isWizardCompleted = true;
                base.SurfaceAppItem.lastTabCompleted = 0;
                framework_business.xData.UpdateTyped("recId", base.SurfaceAppItem.recId.ToString(), typeof(oSurfaceItem), base.SurfaceAppItem, "pal_", false);

                // Without a "user" session none of the routing below happens; only the
                // modal-closing script at the end is registered.
                if (framework_library.utils.verifySession("user"))
                {

                    oSurface objSurfaceApp;
                    oSurfaceItem objSurfaceAppItem;
                    oSetup setup;

                    oUser user = (oUser)Session["user"];
                    setup = framework_business.handler.ReturnSetup(false);

                    // Staff route: user type 2 or higher, or any user while the setup code is
                    // "GLOB-1", but never a mimic user. Example: userType 1 under "GLOB-1" takes
                    // this branch; a mimic user never does, even with a high type.
                    if ((user.userType >= 2 || framework_business.handler.ReturnSetup(false).code == "GLOB-1") && user.userType != (int)framework_business.pNums.UserType.Mimic)
                    {
                        // The current item, edit type and active tab are cleared before the
                        // redirect, so the page no longer holds the finished item. The userType 1
                        // branch below does not clear them.
                        base.SurfaceAppItem = null;
                        base.SurfaceAppItemId = 0;
                        base.SurfaceAppGridEditTypeId = 0;
                        base.ActiveTabPanel = string.Empty;

                        // A child surface returns to its parent: the parent item is loaded by
                        // ParentSurfaceItemId, then the parent's surface by that item's surfaceId.
                        if (base.IsChildSurface)
                        {
                            foreach (object objSurfaceItem in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", base.ParentSurfaceItemId.ToString(), "", "pal_", false))
                            {
                                objSurfaceAppItem = (oSurfaceItem)objSurfaceItem;

                                foreach (object objSurface in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", objSurfaceAppItem.surfaceId.ToString(), "", "pal_", false))
                                {
                                    objSurfaceApp = (oSurface)objSurface;

                                    oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();
                                    surfaceControlParcel.SurfaceApp = objSurfaceApp;
                                    surfaceControlParcel.SurfaceAppItem = objSurfaceAppItem;

                                    // When this form is a sub-child, its parent is itself a child,
                                    // so the grandparent ids (ChildParentSurfaceId/ItemId) move up
                                    // into the parent slots and the parent opens as a plain child.
                                    // Otherwise the parent opens as a top-level surface with every
                                    // hierarchy id zeroed.
                                    if (base.IsSubChildSurface)
                                    {
                                        surfaceControlParcel.ParentSurfaceId = base.ChildParentSurfaceId;
                                        surfaceControlParcel.ParentSurfaceItemId = base.ChildParentSurfaceItemId;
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
                                    Session["childAppName"] = objSurfaceApp.name;


                                    // wrap the base redirect for hierarchy for the extention
                                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                                    // Because Redirect(..., false) does not stop execution, these
                                    // two breaks make sure only the first matching surface and the
                                    // first parent item are used. Without them a second match
                                    // would overwrite the Session values and redirect again.
                                    break;
                                }
                                break;
                            }
                        }
                        else
                        {
                            // A top-level surface reopens itself with an empty oSurfaceItem so a
                            // new record can be started. In this branch the child-parent ids are
                            // zeroed and IsSubChildSurface is forced false.
                            oSurfaceControlParcel newSurfaceControlParcel = new oSurfaceControlParcel();
                            newSurfaceControlParcel.SurfaceApp = base.SurfaceApp;
                            newSurfaceControlParcel.SurfaceAppItem = new oSurfaceItem();
                            newSurfaceControlParcel.ParentSurfaceId = base.ParentSurfaceId;
                            newSurfaceControlParcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                            newSurfaceControlParcel.ChildParentSurfaceId = 0;
                            newSurfaceControlParcel.ChildParentSurfaceItemId = 0;
                            newSurfaceControlParcel.IsChildSurface = base.IsChildSurface;
                            newSurfaceControlParcel.IsSubChildSurface = false;
                            newSurfaceControlParcel.IsClone = base.IsClone;

                            Session["SurfaceControlParcel"] = newSurfaceControlParcel;

                            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                        }
                    }
                    else if (user.userType == 1 && setup.code != "SHOU-1")
                    {

                        if (base.IsChildSurface)
                        {
                            foreach (object objSurfaceItem in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", base.ParentSurfaceItemId.ToString(), "", "pal_", false))
                            {
                                objSurfaceAppItem = (oSurfaceItem)objSurfaceItem;

                                foreach (object objSurface in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", objSurfaceAppItem.surfaceId.ToString(), "", "pal_", false))
                                {
                                    objSurfaceApp = (oSurface)objSurface;

                                    oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();
                                    surfaceControlParcel.SurfaceApp = objSurfaceApp;
                                    surfaceControlParcel.SurfaceAppItem = objSurfaceAppItem;

                                    if (base.IsSubChildSurface)
                                    {
                                        surfaceControlParcel.ParentSurfaceId = base.ChildParentSurfaceId;
                                        surfaceControlParcel.ParentSurfaceItemId = base.ChildParentSurfaceItemId;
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
                                    Session["childAppName"] = objSurfaceApp.name;

                                    // wrap the base redirect for hierarchy for the extention
                                    Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                                    break;
                                }
                                break;
                            }
                        }
                        else
                        {
                            // Unlike the staff route, this parcel copies the child-parent ids and
                            // the sub-child flag from the current state instead of zeroing them.
                            oSurfaceControlParcel newSurfaceControlParcel = new oSurfaceControlParcel();
                            newSurfaceControlParcel.SurfaceApp = base.SurfaceApp;
                            newSurfaceControlParcel.SurfaceAppItem = new oSurfaceItem();
                            newSurfaceControlParcel.ParentSurfaceId = base.ParentSurfaceId;
                            newSurfaceControlParcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                            newSurfaceControlParcel.ChildParentSurfaceId = base.ChildParentSurfaceId;
                            newSurfaceControlParcel.ChildParentSurfaceItemId = base.ChildParentSurfaceItemId;
                            newSurfaceControlParcel.IsChildSurface = base.IsChildSurface;
                            newSurfaceControlParcel.IsSubChildSurface = base.IsSubChildSurface;
                            newSurfaceControlParcel.IsClone = base.IsClone;

                            Session["SurfaceControlParcel"] = newSurfaceControlParcel;

                            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                        }
                    }
                    else
                    {
                        // Any other user, including a mimic, a type-1 user under "SHOU-1", or a
                        // type 0 or below, has the "user" session removed and gets a client script
                        // that opens the #modCompleteReg dialog.
                        framework_library.utils.disposeSession("user");
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myRegModal", "$('#modCompleteReg').modal();", true);
                    }
                }

                // Runs whatever routing happened above, since the redirects do not end the
                // request. For a modal surface it also queues the script that closes every open
                // modal.
                if (base.SurfaceApp.isModal) ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true);

            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Saves the current wizard tab and moves forward only if the save succeeds. On failure it
    /// keeps the current tab, and in both cases it refreshes the surface update panel.
    /// </summary>
    protected void btnNext_Click(object sender, EventArgs e)
    {
        try
        {
            // Called before the save, with a fixed field name, so whatever it sets is in place
            // when PerformSave runs.
            SetPatientType("PatientType_PatientType_PatientType");


            // Criteria columns and values pair up by position: surfaceId, isActive=1,
            // isReadonly=0, parentId=0 and surfaceFieldTypeId=Delinquent, ordered by sequence. For
            // surface 42 the value string starts "42,1,0,0," and ends with the enum's number.
            // Read-only tab fields are left out when moving forward.
            ArrayList fieldTabs = framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,isReadonly,parentId,surfaceFieldTypeId", base.SurfaceApp.recId + ",1,0,0," + (int)framework_business.surfaceFieldType.TypeName.Delinquent, "sequence", "pal_", false);
            if (PerformSave(false, false, false, false, ""))
            {
                SetNextTab(fieldTabs);
                SetCustomVisible();

                // Rebuilds the modal selector from the surface name, for example
                // "#modSurfaceFormExams", so a modal form is shown again after the partial update.
                if (base.SurfaceApp.isModal) ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + base.SurfaceApp.name + "').modal();", true);
            }
            else
                MaintainActiveTab(fieldTabs, false);

            upSurface.Update();
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

    }


    /// <summary>
    /// Steps back one wizard tab without saving, so edits on the current tab are not stored by this
    /// handler.
    /// </summary>
    protected void btnPrevious_Click(object sender, EventArgs e)
    {
        try
        {
            // Same tab query as btnNext_Click but without the isReadonly=0 filter, so read-only
            // tabs can be reached when going back.
            ArrayList fieldTabs = framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", base.SurfaceApp.recId + ",1,0," + (int)framework_business.surfaceFieldType.TypeName.Delinquent, "sequence", "pal_", false);



            SetPreviousTab(fieldTabs);


            upSurface.Update();

            if (base.SurfaceApp.isModal) ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + base.SurfaceApp.name + "').modal();", true);
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Leaves the wizard without saving. It clears the current item and tab state, then routes to
    /// the parent surface or to a fresh item, just as the finish handler does, but with no
    /// user-type checks.
    /// </summary>
    protected void btnCancelWizzard_Click(object sender, EventArgs e)
    {
        try
        {

            base.SurfaceAppItem = null;
            base.SurfaceAppItemId = 0;
            base.SurfaceAppGridEditTypeId = 0;
                                     

            base.ActiveTabPanel = string.Empty;

            oSurface objSurfaceApp;
            oSurfaceItem objSurfaceAppItem;

            if (base.IsChildSurface)
            {
                // The parent item and its surface are looked up the same way as on finish. The
                // breaks below stop after the first match, because the redirect does not end the
                // request.
                foreach (object objSurfaceItem in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", base.ParentSurfaceItemId.ToString(), "", "pal_", false))
                {
                    objSurfaceAppItem = (oSurfaceItem)objSurfaceItem;

                    foreach (object objSurface in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", objSurfaceAppItem.surfaceId.ToString(), "", "pal_", false))
                    {
                        objSurfaceApp = (oSurface)objSurface;

                        oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();
                        surfaceControlParcel.SurfaceApp = objSurfaceApp;
                        surfaceControlParcel.SurfaceAppItem = objSurfaceAppItem;

                        if (base.IsSubChildSurface)
                        {
                            surfaceControlParcel.ParentSurfaceId = base.ChildParentSurfaceId;
                            surfaceControlParcel.ParentSurfaceItemId = base.ChildParentSurfaceItemId;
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
                        Session["childAppName"] = objSurfaceApp.name;


                        // wrap the base redirect for hierarchy for the extention
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
                        break;
                    }
                    break;
                }
            }
            else
            {

                // The fresh-item parcel carries over every hierarchy id and flag of the current
                // surface, so a child or sub-child form keeps its place under its parent.
                oSurfaceControlParcel newSurfaceControlParcel = new oSurfaceControlParcel();
                newSurfaceControlParcel.SurfaceApp = base.SurfaceApp;
                newSurfaceControlParcel.SurfaceAppItem = new oSurfaceItem();
                newSurfaceControlParcel.ParentSurfaceId = base.ParentSurfaceId;
                newSurfaceControlParcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
                newSurfaceControlParcel.ChildParentSurfaceId = base.ChildParentSurfaceId;
                newSurfaceControlParcel.ChildParentSurfaceItemId = base.ChildParentSurfaceItemId;
                newSurfaceControlParcel.IsChildSurface = base.IsChildSurface;
                newSurfaceControlParcel.IsSubChildSurface = base.IsSubChildSurface;
                newSurfaceControlParcel.IsClone = base.IsClone;

                Session["SurfaceControlParcel"] = newSurfaceControlParcel;

                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);

            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion Wizzard

    #region Surface form area
    protected void btnMediswitch_Click(object sender, EventArgs e)
    {
        // Only registers a client script. It opens the modal whose id is "modMediSwitchMSV"
        // followed by the surface name, with no server-side work.
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modMediSwitchMSV", "$('#modMediSwitchMSV" + base.SurfaceApp.name + "').modal();", true);
    }

    /// <summary>
    /// Opens the enquiry page for a debtor. The button's CommandArgument must hold an integer
    /// debtor id; int.Parse throws otherwise, and this handler has no catch.
    /// </summary>
    protected void btnDebtors_Click(object sender, EventArgs e)
    {
        if (base.SurfaceApp != null)
        {
            int debtorId = int.Parse(((LinkButton)sender).CommandArgument);

            // Without a "user" session an empty oUser is passed to SetAccountItem instead of null.
            oUser user = new oUser();
            if (framework_library.utils.verifySession("user")) user = (oUser)Session["user"];

            int noteSurfaceFieldId = 0;
            // Takes the recId of the first active Notes-type field on this surface. If there is
            // none, 0 is stored.
            foreach (oSurfaceField surfaceField in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", base.SurfaceApp.recId + "," + (int)framework_business.pNums.FieldType.Notes + ",1", "", "pal_", false))
            {
                noteSurfaceFieldId = surfaceField.recId;
                break;
            }

            // The session key says "Name", but it holds the Notes field's recId.
            Session["noteSurfaceFieldName"] = noteSurfaceFieldId;
            Session["account"] = framework_business.xDebtors.SetAccountItem(debtorId, base.SurfaceApp.recId, user);
            Session["loadType"] = "Redirected";

            Response.Redirect("/pages/enquiry", false);
        }
    }

    /// <summary>
    /// Jumps to the canvas page linked to the clicked field. The field is found by matching
    /// surfaceFieldName to the button's control ID, and its contentId gives the canvas.
    /// </summary>
    protected void btnComposite_Click(object sender, EventArgs e)
    {
        if (base.SurfaceApp != null)
        {
            int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);
            string canvasName = string.Empty;

            // If several fields or canvases match, the last canvas name read is the one kept.
            foreach (oSurfaceField surfaceField in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", ((LinkButton)sender).ID, "", "pal_", false))
            {
                foreach (object objCanvas in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "recId", surfaceField.contentId.ToString(), "", "pal_", false))
                    canvasName = ((oCanvas)objCanvas).name;
            }

            // Stored even when no canvas is found, in which case no redirect follows.
            Session["surfaceItemId"] = surfaceItemId;

            if (canvasName != string.Empty) Response.Redirect("/pages/" + canvasName, false);
        }
    }

    /// <summary>
    /// Closes the current item by reopening the same surface with an empty item while keeping the
    /// full parent hierarchy. Errors are logged under the "Master:" prefix, not "surface:".
    /// </summary>
    protected void btnClose_Click(object sender, EventArgs e)
    {
        try
        {
            oSurfaceControlParcel newSurfaceControlParcel = new oSurfaceControlParcel();
            newSurfaceControlParcel.SurfaceApp = base.SurfaceApp;
            newSurfaceControlParcel.SurfaceAppItem = new oSurfaceItem();
            newSurfaceControlParcel.ParentSurfaceId = base.ParentSurfaceId;
            newSurfaceControlParcel.ParentSurfaceItemId = base.ParentSurfaceItemId;
            newSurfaceControlParcel.ChildParentSurfaceId = base.ChildParentSurfaceId;
            newSurfaceControlParcel.ChildParentSurfaceItemId = base.ChildParentSurfaceItemId;
            newSurfaceControlParcel.IsChildSurface = base.IsChildSurface;
            newSurfaceControlParcel.IsSubChildSurface = base.IsSubChildSurface;
            newSurfaceControlParcel.IsClone = base.IsClone;

            Session["SurfaceControlParcel"] = newSurfaceControlParcel;

            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("Master:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Catches commands bubbled up from child controls. For "SaveParentSurfaceItem" it loads the
    /// item named by the argument, saves bubbled data into it, makes it the current item and
    /// records a creation note. Returning true stops the event from bubbling further, and that
    /// happens for every command name, including ones this method ignores.
    /// </summary>
    protected override bool OnBubbleEvent(object source, EventArgs args)
    {
        try
        {
            // Args that are not CommandEventArgs throw here, and the catch turns that into false,
            // so the event keeps bubbling.
            CommandEventArgs commandArgs = (CommandEventArgs)args;

            if (commandArgs.CommandName == "SaveParentSurfaceItem")
            {
                int surfaceItemId = int.Parse(commandArgs.CommandArgument.ToString());

                ArrayList surfaceItems = framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString(), "", "pal_", false);
                // An id with no matching row returns false before anything is saved.
                if (surfaceItems == null || surfaceItems.Count <= 0) return false;

                oSurfaceItem surfaceItem = (oSurfaceItem)surfaceItems[0];

                SaveBubbleData(surfaceItem);

                // Setting the item and its id before building the note matters, because
                // note.entityId below reads SurfaceAppItemId.
                base.SurfaceAppItem = surfaceItem;
                base.SurfaceAppItemId = surfaceItem.recId;

                string noteFieldName = "";
                // The note is tagged with the name of the first active Notes field on this
                // surface. It stays empty if there is none.
                foreach (object objSurfaceField in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", base.SurfaceApp.recId + "," + (int)framework_business.pNums.FieldType.Notes + ",1", "", "pal_", false))
                {
                    noteFieldName = ((oSurfaceField)objSurfaceField).surfaceFieldName;
                    break;
                }

                oNote note = new oNote();
                note.moduleId = 10;
                note.typeId = 4;
                note.entityId = base.SurfaceAppItemId;
                note.title = "Surface Item Created";
                note.caption = "A new surface item was created.";
                note.dateSaved = DateTime.Now;
                // The note is attributed to the item's creator, not to the session user.
                note.userIdSaved = surfaceItem.createdBy;
                note.isActive = true;
                note.fieldName = noteFieldName;
                // SaveTyped's return value is written back as the note's recId.
                note.recId = framework_business.xData.SaveTyped("recId", typeof(oNote), note, "pal_", false);

                Session["newItem"] = "saved";
            }

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Opens the sales page for a contact. An empty CommandArgument is skipped, but any other
    /// non-numeric value makes int.Parse throw.
    /// </summary>
    protected void btnSales_Click(object sender, EventArgs e)
    {
        if (base.SurfaceApp != null && ((LinkButton)sender).CommandArgument != "")
        {
            int salesContactId = int.Parse(((LinkButton)sender).CommandArgument);

            Session["sales"] = framework_business.xSales.SetSalesContact(salesContactId);

            Response.Redirect("/pages/sales", false);
        }
    }

    /// <summary>
    /// Switches inline buttons on or off from the checkbox state, then refreshes the update panel
    /// so the change is drawn.
    /// </summary>
    protected void chkToggleLayout_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox chkToggleLayout = (CheckBox)sender;

        if (chkToggleLayout != null) EnableInlineButtons(chkToggleLayout.Checked);

        upSurface.Update();
    }

    protected void lnkGridView_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Opens the compare view of the current item. Unlike the other parcels, this one keeps the
    /// current item and does not set the child-parent ids or the sub-child flag.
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

        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=view", false);
    }

    protected void CheckBox_FixAutoPostBack_OnPreRender(object sender, EventArgs e)
    {
        // Makes a click anywhere on the checkbox's parent area post back as that checkbox. The
        // escaped quotes produce __doPostBack('<UniqueID>','') inside a setTimeout of 0. The
        // parent must be a Panel, or the cast throws.
        CheckBox checkBox = (CheckBox)sender;

        ((Panel)checkBox.Parent).Attributes.Add("onclick", "javascript:setTimeout('__doPostBack(\\'" + checkBox.UniqueID + "\\',\\'\\')', 0)");
    }

    protected void lnkRefresh_Click(object sender, EventArgs e)
    {
        // Published surfaces are reloaded through the custom populate path and others through the
        // generic one. Either way the form panel is then shown.
        if (base.SurfaceApp.isPublished)
            PopulateSurfaceFormCustom(base.SurfaceAppItem, false);
        else
            PopulateSurfaceForm(base.SurfaceAppItem, false);

        TogglePanels("pnlSurfaceForm");
    }

    /// <summary>
    /// Sets which action columns (status, edit, view, remove, clone) appear in a child grid's
    /// header and footer, using that child surface's grid options and the user's level. Other item
    /// types are left untouched.
    /// </summary>
    protected void rptSurfaceChildGrid_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        try
        {
            // The hidden child-surface id is read from the repeater's first control's first
            // control, which is its header. This runs for every bound item, not only headers.
            HiddenField hfChildSurfaceId = (HiddenField)((Repeater)sender).Controls[0].Controls[0].FindControl("hfChildSurfaceId");
            oUser user = framework_business.handler.ReturnUser();

            if (e.Item.ItemType == ListItemType.Header || e.Item.ItemType == ListItemType.Footer)
            {
                // Cell ids are this prefix plus the column, for example "thEdit" in the header and
                // "tfEdit" in the footer.
                string cellPrefix = e.Item.ItemType == ListItemType.Header ? "th" : "tf";

                DataTable childButtons = new DataTable();
                // The options table is cached in session under a single key, not per child
                // surface. The cached table is reused only while it was read for this same child
                // surface id.
                if (framework_library.utils.verifySession("childButtons") && hfChildSurfaceId.Value.Equals(((DataTable)Session["childButtons"]).ExtendedProperties["surfaceId"]))
                    childButtons = (DataTable)Session["childButtons"];
                else
                {
                    childButtons = framework_business.xData.GetTypedByCriteriaSpecificTable("redId", typeof(oSurfaceGridOptions), "surfaceId", hfChildSurfaceId.Value, "", "pal_", false);
                    childButtons.ExtendedProperties["surfaceId"] = hfChildSurfaceId.Value;
                    Session["childButtons"] = childButtons;
                }

                if (childButtons.Rows.Count > 0)
                {
                    // Only the first options row is used.
                    DataRow options = childButtons.Rows[0];

                    int editAccessType = 0;
                    // A missing or unparsable access type stays 0, which any user type of 0 or
                    // more meets. An unparsable flag stays false, which hides its column.
                    int.TryParse(options["editAccessType"].ToString(), out editAccessType);
                    int viewAccessType = 0;
                    int.TryParse(options["viewAccessType"].ToString(), out viewAccessType);
                    int removeAccessType = 0;
                    int.TryParse(options["removeAccessType"].ToString(), out removeAccessType);
                    int cloneAccessType = 0;
                    int.TryParse(options["cloneAccessType"].ToString(), out cloneAccessType);

                    bool showWizardStatus = false;
                    bool.TryParse(options["showWizardStatus"].ToString(), out showWizardStatus);
                    bool allowEdit = false;
                    bool.TryParse(options["allowEdit"].ToString(), out allowEdit);
                    bool allowView = false;
                    bool.TryParse(options["allowView"].ToString(), out allowView);
                    bool allowRemove = false;
                    bool.TryParse(options["allowRemove"].ToString(), out allowRemove);
                    bool allowClone = false;
                    bool.TryParse(options["allowClone"].ToString(), out allowClone);

                    // Mimic users are checked against mimicUserType instead of userType.
                    bool isMimic = user.userType == (int)framework_business.pNums.UserType.Mimic;

                    HtmlTableCell statusCell = (HtmlTableCell)e.Item.FindControl(cellPrefix + "Status");
                    if (statusCell != null) statusCell.Visible = showWizardStatus;

                    HtmlTableCell editCell = (HtmlTableCell)e.Item.FindControl(cellPrefix + "Edit");
                    // A column shows only when it is allowed and the user's level reaches its
                    // access type. Example: allowEdit true with editAccessType 2 shows Edit for a
                    // userType 3 user, but hides it for a mimic whose mimicUserType is 1. A
                    // missing cell is skipped.
                    if (editCell != null) editCell.Visible = allowEdit && ((!isMimic && user.userType >= editAccessType) || (isMimic && user.mimicUserType >= editAccessType));

                    HtmlTableCell viewCell = (HtmlTableCell)e.Item.FindControl(cellPrefix + "View");
                    if (viewCell != null) viewCell.Visible = allowView && ((!isMimic && user.userType >= viewAccessType) || (isMimic && user.mimicUserType >= viewAccessType));

                    HtmlTableCell removeCell = (HtmlTableCell)e.Item.FindControl(cellPrefix + "Remove");
                    if (removeCell != null) removeCell.Visible = allowRemove && ((!isMimic && user.userType >= removeAccessType) || (isMimic && user.mimicUserType >= removeAccessType));

                    HtmlTableCell cloneCell = (HtmlTableCell)e.Item.FindControl(cellPrefix + "Clone");
                    if (cloneCell != null) cloneCell.Visible = allowClone && ((!isMimic && user.userType >= cloneAccessType) || (isMimic && user.mimicUserType >= cloneAccessType));
                }
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void rptSurfaceChildGrid_PreRender(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Shows the grid panel and hides the compare panel for one child grid. The panel ids come from
    /// the button's ID, so "btnGridViewChild_5" maps to "pnlSurfaceGrid_5" and
    /// "pnlSurfaceCompare_5".
    /// </summary>
    protected void btnGridViewChild_Click(object sender, EventArgs e)
    {
        try
        {
            // An exact type check, so a sender of any other type, including a LinkButton subclass,
            // does nothing.
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton btnGridViewChild = (LinkButton)sender;

                string gridPanelId = btnGridViewChild.ID.Replace("btnGridViewChild_", "pnlSurfaceGrid_");
                string comparePanelId = btnGridViewChild.ID.Replace("btnGridViewChild_", "pnlSurfaceCompare_");

                // Each panel is toggled only if it exists inside pnlSurfaceForm, so a missing
                // panel is skipped instead of throwing.
                if (pnlSurfaceForm.FindControl(gridPanelId) != null) ((Panel)pnlSurfaceForm.FindControl(gridPanelId)).Visible = true;
                if (pnlSurfaceForm.FindControl(comparePanelId) != null) ((Panel)pnlSurfaceForm.FindControl(comparePanelId)).Visible = false;
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// The reverse of btnGridViewChild_Click: it hides the grid panel and shows the compare panel,
    /// with ids made by the same suffix swap, for example "btnCompareViewChild_5" to
    /// "pnlSurfaceCompare_5".
    /// </summary>
    protected void btnCompareViewChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton btnCompareViewChild = (LinkButton)sender;

                string gridPanelId = btnCompareViewChild.ID.Replace("btnCompareViewChild_", "pnlSurfaceGrid_");
                string comparePanelId = btnCompareViewChild.ID.Replace("btnCompareViewChild_", "pnlSurfaceCompare_");

                if (pnlSurfaceForm.FindControl(gridPanelId) != null) ((Panel)pnlSurfaceForm.FindControl(gridPanelId)).Visible = false;
                if (pnlSurfaceForm.FindControl(comparePanelId) != null) ((Panel)pnlSurfaceForm.FindControl(comparePanelId)).Visible = true;
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion Surface form area

    #region Insert Methods for additional Support Documents
    /// <summary>
    /// Adds a further support document by opening the exam-document modal. Any exception from that
    /// call is logged and sent to the error page.
    /// </summary>
    protected void btnNewChild_Click(object sender, EventArgs e)
    {
        try
        {
            OpenExamDocumentModal();
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion Insert Methods for additional Support Documents
}
