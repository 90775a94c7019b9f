/*
 * Saves a surface item from the form. PerformSave either updates the current item or creates a new
 * one, writes the item and its field data, then links records that were held in session while the
 * item had no id. After a successful non-draft save it saves the child grids through
 * SaveChildSurfaceData or, for a single wizard tab, through SaveChildSurfaceDataSpecificTab. Those
 * two methods find each child-surface field's panel and repeater by built-up control names. They
 * then push read-only rows to the query table or pass inline-editable grids to SaveSurfaceGrid.
 * PerformBulkUpdate applies a bulk edit to one item, SaveSurfaceRow handles one repeater row, and
 * every method catches its own exceptions, logs them and redirects to the error page.
 */
using System;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Reflection;
using System.IO;
using System.Web.SessionState;
using System.Web.Configuration;
using System.Web.Mail;
using System.Net.Mail;
using System.Net.Mime;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using framework_business;
using framework_library;

public partial class controls_surface_custom_SubjectManagement_form : ISurfaceBase
{
    /// <summary>
    /// Compares the row's edit link with this item and, when they match, calls SetRowMode with
    /// false for that row. surfaceData is passed by reference so SetRowMode works on the caller's
    /// list.
    /// </summary>
    private void SaveSurfaceRow(ref oSurfaceItem _surfaceItem, ref ArrayList surfaceData, RepeaterItem rptItem)
    {
        try
        {
            //\\//get fields
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence", "pal_", false);
            //\\//get ui components
            LinkButton lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");
            LinkButton lnkSaveRow = (LinkButton)rptItem.FindControl("lnkSaveRow");
            //\\//save?
            if (int.Parse(lnkEdit.CommandArgument) == _surfaceItem.recId) SetRowMode(rptItem, _surfaceItem, false, ref surfaceData);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false to Redirect does not end the response with a ThreadAbortException, so
            // control leaves the catch and the method returns normally.
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Saves the child grids attached to SurfaceApp's active child-surface fields once the parent
    /// item has the id parentSurfaceItemId. With childSurfaceId 0, every child surface that
    /// resolves to a positive recId is handled; otherwise only the one whose recId equals
    /// childSurfaceId. Read-only grids only push rows to the query table, and inline grids go
    /// through SaveSurfaceGrid. Other edit types save nothing here.
    /// </summary>
    private bool SaveChildSurfaceData(int parentSurfaceItemId, bool isClosing, int childSurfaceId = 0)
    {
        // No path in this method sets the result to false, so callers get true even after the
        // catch has run.
        bool retVal = true;
        try
        {
            // Without a current surface there are no child fields to look up, and the method
            // returns true with nothing saved.
            if (SurfaceApp != null)
            {
                //\\//get child grids
                foreach (oSurfaceField fld in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + ",1," + (int)pNums.FieldType.Childsurface, "", "pal_", false))
                {
                    // The panel id joins the surface recId and the field name, so surface 7 with
                    // field "visits" gives "pnlSurfaceGrid_7_visits". A field whose panel is not
                    // on this form is skipped.
                    Panel pnlSurfaceGrid = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + SurfaceApp.recId + "_" + fld.surfaceFieldName);
                    if (pnlSurfaceGrid != null)
                    {
                        //\\//get surface
                        oSurface srf = new oSurface();
                        // Only the first surface whose name equals the field's relationalSurface
                        // is used. If none matches, srf stays the freshly constructed object, and
                        // the recId test below decides whether anything runs.
                        foreach (oSurface childSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", fld.relationalSurface, "", "pal_", false)) { srf = childSurface; break; }

                        // With childSurfaceId 0 and srf.recId 12 the test passes. With
                        // childSurfaceId 12 it passes only for the surface whose recId is 12, so a
                        // caller can limit the save to one child grid.
                        if ((srf.recId > 0 && childSurfaceId == 0) || srf.recId == childSurfaceId)
                        {
                            //\\//get options
                            oSurfaceGridOptions opts = new oSurfaceGridOptions();
                            // The grid options are the first row stored for the child surface. If
                            // there is none, the defaults of a new oSurfaceGridOptions drive the
                            // isTabbed and edit-type checks below.
                            foreach (oSurfaceGridOptions option in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", srf.recId.ToString(), "", "pal_", false)) { opts = option; break; }

                            //\\//get child surface fields
                            if (fld.isReadOnly)
                            {
                                // These are the child surface's top-level tabs: active tab fields
                                // with parentId 0, ordered by sequence.
                                ArrayList childTabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", srf.recId + ",1,0," + (int)pNums.FieldType.Tab, "sequence", "pal_", false);

                                // A grid counts as tabbed only when the child surface has more
                                // than one top-level tab and its options set isTabbed. A single
                                // tab, or isTabbed false, falls through to the untabbed repeater.
                                if (childTabs.Count > 1 && opts.isTabbed)
                                {
                                    foreach (oSurfaceField sf in childTabs)
                                    {
                                        // Each tab has its own repeater, named from the surface
                                        // name, the tab recId and the field name. For example,
                                        // surface "Visit", tab 15 and field "visits" give
                                        // "rptVisitChild15visits".
                                        Repeater rptTab = (Repeater)pnlSurfaceGrid.FindControl("rpt" + srf.name + "Child" + sf.recId + fld.surfaceFieldName);
                                        if (rptTab != null && rptTab.Controls.Count > 0)
                                        {
                                            // The repeater's first child control must itself
                                            // contain controls before its rows are read, so an
                                            // empty repeater skips the loop.
                                            if (rptTab.Controls[0].Controls.Count > 0)
                                            {
                                                foreach (RepeaterItem ri in rptTab.Items)
                                                {
                                                    LinkButton lnkEdit2 = (LinkButton)ri.FindControl("lnkEdit");
                                                    if (lnkEdit2 != null)
                                                    {
                                                        // The edit link's CommandArgument carries the row's
                                                        // record id and must parse as an integer, or the
                                                        // catch below takes over.
                                                        int recId = int.Parse(lnkEdit2.CommandArgument);

                                                        // Read-only child rows are not rewritten; each row's
                                                        // record is only pushed to the query table, with
                                                        // false as the last argument.
                                                        xData.SaveSurfaceItemToQueryTable(srf.recId, recId, false);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The untabbed repeater uses 0 where the tab recId would go,
                                    // so the earlier example becomes "rptVisitChild0visits".
                                    Repeater rpt = (Repeater)pnlSurfaceGrid.FindControl("rpt" + srf.name + "Child" + 0 + fld.surfaceFieldName);
                                    if (rpt != null && rpt.Controls.Count > 0)
                                    {
                                        if (rpt.Controls[0].Controls.Count > 0)
                                        {
                                            foreach (RepeaterItem ri in rpt.Items)
                                            {
                                                LinkButton lnkEdit2 = (LinkButton)ri.FindControl("lnkEdit");
                                                if (lnkEdit2 != null)
                                                {
                                                    int recId = int.Parse(lnkEdit2.CommandArgument);

                                                    xData.SaveSurfaceItemToQueryTable(srf.recId, recId, false);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //\\//editable
                                if (opts.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditType.Inline)
                                {
                                    //\\//get child surface fields
                                    ArrayList childTabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", srf.recId + ",1,0," + (int)pNums.FieldType.Tab, "sequence", "pal_", false);
                                    // This uses the same tab test as the read-only branch. Each
                                    // tab's repeater is passed separately to SaveSurfaceGrid,
                                    // together with the parent item id.
                                    if (childTabs.Count > 1 && opts.isTabbed)
                                    {
                                        //\\//loop through tabs
                                        foreach (oSurfaceField sf in childTabs)
                                        {
                                            //\\//default save to array
                                            Repeater rptTab = (Repeater)pnlSurfaceGrid.FindControl("rpt" + srf.name + "Child" + sf.recId + fld.surfaceFieldName);
                                            if (rptTab != null && rptTab.Controls.Count > 0)
                                            {
                                                if (rptTab.Controls[0].Controls.Count > 0) SaveSurfaceGrid(rptTab, srf.recId, true, parentSurfaceItemId);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //\\//default save to array
                                        Repeater rpt = (Repeater)pnlSurfaceGrid.FindControl("rpt" + srf.name + "Child" + 0 + fld.surfaceFieldName);
                                        if (rpt != null && rpt.Controls.Count > 0)
                                        {
                                            if (rpt.Controls[0].Controls.Count > 0) SaveSurfaceGrid(rpt, srf.recId, true, parentSurfaceItemId);
                                        }
                                    }
                                }
                            }

                            // Rebinding is skipped when the form is closing. Otherwise each
                            // handled child grid is bound again right after its save.
                            if (!isClosing) BindChildGrid(srf);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        return retVal;
    }

    /// <summary>
    /// Performs the same child save as SaveChildSurfaceData, but only for child-surface fields
    /// placed under templates of the tab whose field name is tabName. It walks from the tab to its
    /// templates by parentId, then to the active child-surface fields under each template. There is
    /// no childSurfaceId filter, so every resolved child surface in that tab is handled.
    /// </summary>
    private bool SaveChildSurfaceDataSpecificTab(int parentSurfaceItemId, bool isClosing, string tabName)
    {
        // As in SaveChildSurfaceData, nothing in this method sets the result to false.
        bool retVal = true;
        try
        {
            if (SurfaceApp != null)
            {
                //\\//get child grids in tabs
                foreach (oSurfaceField tab in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,surfaceFieldName", SurfaceApp.recId + "," + (int)pNums.FieldType.Tab + "," + tabName, "", "pal_", false))
                {
                    // The tab and template lookups do not filter on isActive; only the
                    // child-surface field lookup below does.
                    foreach (oSurfaceField template in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,parentId", SurfaceApp.recId + "," + (int)pNums.FieldType.Template + "," + tab.recId, "", "pal_", false))
                    {
                        foreach (oSurfaceField fld in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId,parentId", SurfaceApp.recId + ",1," + (int)pNums.FieldType.Childsurface + "," + template.recId, "", "pal_", false))
                        {
                            Panel pnlSurfaceGrid = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + SurfaceApp.recId + "_" + fld.surfaceFieldName);
                            if (pnlSurfaceGrid != null)
                            {
                                //\\//get surface
                                oSurface srf = new oSurface();
                                foreach (oSurface childSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", fld.relationalSurface, "", "pal_", false)) { srf = childSurface; break; }

                                // Any child surface with a positive recId qualifies here, since no
                                // single child surface can be requested.
                                if (srf.recId > 0)
                                {
                                    //\\//get options
                                    oSurfaceGridOptions opts = new oSurfaceGridOptions();
                                    foreach (oSurfaceGridOptions option in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", srf.recId.ToString(), "", "pal_", false)) { opts = option; break; }

                                    //\\//get child surface fields
                                    if (fld.isReadOnly)
                                    {
                                        ArrayList childTabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", srf.recId + ",1,0," + (int)pNums.FieldType.Tab, "sequence", "pal_", false);

                                        // Repeater names follow the same pattern as in
                                        // SaveChildSurfaceData, with the child tab recId or 0
                                        // between the surface name and the field name.
                                        if (childTabs.Count > 1 && opts.isTabbed)
                                        {
                                            foreach (oSurfaceField sf in childTabs)
                                            {
                                                Repeater rptTab = (Repeater)pnlSurfaceGrid.FindControl("rpt" + srf.name + "Child" + sf.recId + fld.surfaceFieldName);
                                                if (rptTab != null && rptTab.Controls.Count > 0)
                                                {
                                                    if (rptTab.Controls[0].Controls.Count > 0)
                                                    {
                                                        foreach (RepeaterItem ri in rptTab.Items)
                                                        {
                                                            LinkButton lnkEdit2 = (LinkButton)ri.FindControl("lnkEdit");
                                                            if (lnkEdit2 != null)
                                                            {
                                                                int recId = int.Parse(lnkEdit2.CommandArgument);

                                                                xData.SaveSurfaceItemToQueryTable(srf.recId, recId, false);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            Repeater rpt = (Repeater)pnlSurfaceGrid.FindControl("rpt" + srf.name + "Child" + 0 + fld.surfaceFieldName);
                                            if (rpt != null && rpt.Controls.Count > 0)
                                            {
                                                if (rpt.Controls[0].Controls.Count > 0)
                                                {
                                                    foreach (RepeaterItem ri in rpt.Items)
                                                    {
                                                        LinkButton lnkEdit2 = (LinkButton)ri.FindControl("lnkEdit");
                                                        if (lnkEdit2 != null)
                                                        {
                                                            int recId = int.Parse(lnkEdit2.CommandArgument);

                                                            xData.SaveSurfaceItemToQueryTable(srf.recId, recId, false);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //\\//editable
                                        if (opts.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditType.Inline)
                                        {
                                            //\\//get child surface fields
                                            ArrayList childTabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", srf.recId + ",1,0," + (int)pNums.FieldType.Tab, "sequence", "pal_", false);
                                            if (childTabs.Count > 1 && opts.isTabbed)
                                            {
                                                //\\//loop through tabs
                                                foreach (oSurfaceField sf in childTabs)
                                                {
                                                    //\\//default save to array
                                                    Repeater rptTab = (Repeater)pnlSurfaceGrid.FindControl("rpt" + srf.name + "Child" + sf.recId + fld.surfaceFieldName);
                                                    if (rptTab != null && rptTab.Controls.Count > 0)
                                                    {
                                                        if (rptTab.Controls[0].Controls.Count > 0) SaveSurfaceGrid(rptTab, srf.recId, true, parentSurfaceItemId);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                //\\//default save to array
                                                Repeater rpt = (Repeater)pnlSurfaceGrid.FindControl("rpt" + srf.name + "Child" + 0 + fld.surfaceFieldName);
                                                if (rpt != null && rpt.Controls.Count > 0)
                                                {
                                                    if (rpt.Controls[0].Controls.Count > 0) SaveSurfaceGrid(rpt, srf.recId, true, parentSurfaceItemId);
                                                }
                                            }
                                        }
                                    }

                                    if (!isClosing) BindChildGrid(srf);
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        return retVal;
    }

    /// <summary>
    /// Saves the form either as an update of SurfaceAppItem or as a new item. It returns true only
    /// when the item row itself was written. draft stores the item as inactive and skips the query
    /// table, child grid and action-field steps. finish only affects the edit note on updates, and
    /// isClosing is passed on to the child grid save to stop rebinding.
    /// </summary>
    private bool PerformSave(bool finish, bool draft, bool isClosing)
    {
        bool retVal = false;
        // The form save methods set this through ref. On creation it decides whether the parent
        // item save event is raised.
        bool parentSaved = false;

        oSurfaceItem item = new oSurfaceItem();
        // With no user in session, user stays a new oUser, and that object's recId is written to
        // the audit fields and notes.
        oUser user = new oUser();

        ArrayList surfaceData = new ArrayList();

        try
        {
            if (utils.verifySession("user")) user = (oUser)Session["user"];
            // Without a current surface nothing is saved and false is returned.
            if (SurfaceApp != null)
            {
                oSurface srf = SurfaceApp;

                // An existing item with a record id is updated in place unless the form is a
                // clone, in which case a new item is created from the same form.
                if (SurfaceAppItem != null && SurfaceAppItem.recId > 0 && !IsClone)
                {
                    item = SurfaceAppItem;
                    item.dateUpdated = DateTime.Now;
                    item.updatedBy = user.recId;
                    // A draft is stored as inactive; any other save marks the item active. Both
                    // cases clear isDeleted.
                    item.isActive = !draft;
                    item.isDeleted = false;

                    bool success = false;

                    // Published surfaces save through the custom path, which does not collect
                    // field data into surfaceData.
                    if (SurfaceApp.isPublished) success = SaveSurfaceFormCustom(ref item, ref parentSaved);
                    else success = SaveSurfaceForm(ref item, ref surfaceData, ref parentSaved);

                    if (success)
                    {
                        // Field data is written only after the item row update succeeds. If that
                        // update fails, retVal stays false and nothing else in this branch runs.
                        if (xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSurfaceItem), item, "pal_", false))
                        {
                            if (surfaceData.Count > 0) xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), surfaceData, "pal_", false);

                            // Page state now follows the saved item, so later saves on this form
                            // take the update path unless the form is a clone.
                            SurfaceAppItem = item;
                            SurfaceAppItemId = item.recId;

                            retVal = true;

                            lblResult.Text = "your item was updated successfully.";

                            if (finish)
                            {
                                // Session "newItem" is set to "saved" when an item is created. The
                                // first finishing save after that clears the flag instead of
                                // logging an edit note, so creating and then finishing does not
                                // also record an edit. Later finishing saves do log the note.
                                if (!utils.verifySession("newItem") || Session["newItem"].ToString() != "saved")
                                {
                                    string fieldName = "";
                                    // The note carries the name of the surface's first active
                                    // file-handler field, or an empty string when there is none.
                                    foreach (oSurfaceField fld in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.Filehandler + ",1", "", "pal_", false)) { fieldName = fld.surfaceFieldName; break; }
                                    //\\//save note
                                    oNote note = new oNote();
                                    note.moduleId = (int)pNums.Module.Entity;
                                    note.typeId = (int)pNums.NoteType.SurfaceEdited;
                                    note.entityId = SurfaceAppItemId;
                                    note.title = "Surface Item Details Edited";
                                    note.caption = "The surface item details were edited.";
                                    note.dateSaved = DateTime.Now;
                                    note.userIdSaved = user.recId;
                                    note.isActive = true;
                                    note.fieldName = fieldName;
                                    note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_", false);
                                }
                                else
                                    utils.disposeSession("newItem");
                            }
                        }
                    }
                }
                else
                {
                    //\\//save new surface item
                    item.surfaceId = srf.recId;
                    item.isActive = !draft;
                    item.isDeleted = false;
                    item.dateCreated = DateTime.Now;
                    item.createdBy = user.recId;

                    bool success = false;

                    // Published surfaces need the item row first: it is saved to get a recId, and
                    // the controls are refreshed with that id before SaveSurfaceFormCustom runs.
                    // Unpublished surfaces gather field data first and save the item row only if
                    // that succeeds.
                    if (SurfaceApp.isPublished)
                    {
                        item.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), item, "pal_", false);
                        RefreshControls(item);

                        success = SaveSurfaceFormCustom(ref item, ref parentSaved);
                    }
                    else
                        success = SaveSurfaceForm(ref item, ref surfaceData, ref parentSaved);

                    if (success)
                    {
                        if (!SurfaceApp.isPublished) item.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), item, "pal_", false);
                        // A recId of 0 or less from the insert counts as a failure and leaves
                        // retVal false.
                        if (item.recId > 0)
                        {
                            if (!SurfaceApp.isPublished)
                                RefreshControls(item);

                            // The field data rows were gathered before the item had an id, so each
                            // one gets the new recId before the collection is inserted.
                            if (surfaceData.Count > 0)
                            {
                                foreach (oSurfaceFieldData fieldData in surfaceData)
                                {
                                    fieldData.surfaceItemId = item.recId;
                                }
                                xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), surfaceData, "pal_", false);
                            }

                            retVal = true;

                            SurfaceAppItem = item;
                            SurfaceAppItemId = item.recId;

                            lblResult.Text = "your item was created successfully.";

                            // Files uploaded before the item existed are listed here as
                            // ';'-separated entries of the form "path|fileName|fieldId". Each file
                            // moves into a folder named after the new recId, and its field data is
                            // repointed. An entry with fewer than three parts throws and ends in
                            // the catch.
                            if (utils.verifySession("SurfaceItemImagesNotLinked"))
                            {
                                string filePathOld = string.Empty;
                                string filePathNew = string.Empty;
                                string fieldId = string.Empty;
                                string fileName = string.Empty;

                                foreach (string imageEntry in Session["SurfaceItemImagesNotLinked"].ToString().Split(';'))
                                {
                                    filePathOld = imageEntry.Split('|')[0];
                                    fileName = imageEntry.Split('|')[1];
                                    fieldId = imageEntry.Split('|')[2];

                                    // For an old path "up\0\", the last backslash is at index 4,
                                    // so Substring(0, 3) keeps "up\" and recId 42 gives "up\42\".
                                    // The character just before the last backslash is dropped
                                    // along with it.
                                    filePathNew = filePathOld.Substring(0, filePathOld.LastIndexOf(@"\") - 1) + item.recId.ToString() + @"\";
                                    utils.validateFolder(filePathNew);

                                    //\\//move file
                                    File.Move(filePathOld + fileName, filePathNew + fileName);

                                    //\\//update references
                                    foreach (oSurfaceFieldData sfd in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", item.recId + "," + fieldId, "", "pal_", false))
                                    {
                                        // The stored value becomes "recId/fileName", for example
                                        // "42/scan.png", on every field data row of this item and
                                        // field.
                                        sfd.surfaceFieldValueChar = item.recId.ToString() + "/" + fileName;
                                        xData.UpdateTyped("recId", sfd.recId.ToString(), typeof(oSurfaceFieldData), sfd, "pal_", false);
                                    }
                                }

                                // This is cleared only after every entry is processed, so a
                                // failure partway leaves the value in session.
                                utils.disposeSession("SurfaceItemImagesNotLinked");
                            }

                            if (utils.verifySession("PatientDiagnosisItemsNotLinked"))
                            {
                                // Diagnosis and booking records created before the item existed
                                // are held in session ArrayLists and now receive its recId.
                                foreach (oMedicalPatientDiagnosis pd in (ArrayList)Session["PatientDiagnosisItemsNotLinked"])
                                {
                                    pd.surfaceItemId = item.recId;
                                    xData.UpdateTyped("recId", pd.recId.ToString(), typeof(oMedicalPatientDiagnosis), pd, "pal_", false);
                                }
                            }

                            if (utils.verifySession("PatientBookingItemsNotLinked"))
                            {
                                foreach (oMedicalPatientProcedureBooking pd in (ArrayList)Session["PatientBookingItemsNotLinked"])
                                {
                                    pd.surfaceItemId = item.recId;
                                    xData.UpdateTyped("recId", pd.recId.ToString(), typeof(oMedicalPatientProcedureBooking), pd, "pal_", false);
                                }
                            }

                            string fieldName = "";
                            foreach (oSurfaceField fld in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.Filehandler + ",1", "", "pal_", false)) { fieldName = fld.surfaceFieldName; break; }
                            //\\//save note
                            oNote note = new oNote();
                            note.moduleId = (int)pNums.Module.Entity;
                            note.typeId = (int)pNums.NoteType.SurfaceCreated;
                            note.entityId = SurfaceAppItemId;
                            note.title = "Surface Item Created";
                            note.caption = "A new surface item was created.";
                            note.dateSaved = DateTime.Now;
                            note.userIdSaved = user.recId;
                            note.isActive = true;
                            note.fieldName = fieldName;
                            note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_", false);

                            Session["newItem"] = "saved";

                            // The parent item is saved by bubbling a "SaveParentSurfaceItem"
                            // command carrying ParentSurfaceItemId up the control tree. This
                            // happens only when the form save reported parentSaved and a parent id
                            // is set.
                            if (parentSaved && ParentSurfaceItemId > 0)
                            {
                                CommandEventArgs e1 = new CommandEventArgs("SaveParentSurfaceItem", ParentSurfaceItemId);
                                RaiseBubbleEvent(null, e1);
                            }
                        }
                    }
                    // These two lists are cleared whenever the create branch runs, whether or not
                    // the save succeeded. The update branch leaves them in session.
                    utils.disposeSession("PatientDiagnosisItemsNotLinked");
                    utils.disposeSession("PatientBookingItemsNotLinked");
                }

                // Image-map and complaint links run for both create and update, once the item has a
                // record id.
                if (item.recId > 0 && utils.verifySession("ImageMapItemsNotLinked"))
                {
                    // Image maps held in session are linked to the item and also switched to
                    // active. This runs for both create and update.
                    foreach (oImageMap im in (ArrayList)Session["ImageMapItemsNotLinked"])
                    {
                        im.surfaceItemId = item.recId;
                        im.isActive = true;
                        xData.UpdateTyped("recId", im.recId.ToString(), typeof(oImageMap), im, "pal_", false);
                    }
                }
                // The list is cleared even when the item has no recId, so entries from a failed
                // create are not kept for a later save.
                utils.disposeSession("ImageMapItemsNotLinked");


                if (item.recId > 0 && utils.verifySession("PatientComplaintItemsNotLinked"))
                {
                    foreach (oMedicalPatientComplaints pc in (ArrayList)Session["PatientComplaintItemsNotLinked"])
                    {
                        pc.surfaceItemId = item.recId;
                        xData.UpdateTyped("recId", pc.recId.ToString(), typeof(oMedicalPatientComplaints), pc, "pal_", false);
                    }
                }
                utils.disposeSession("PatientComplaintItemsNotLinked");

                // Custom actions run only after a successful save, and only for an action named
                // exactly "Surface Save". A non-empty redirect from it is kept in session under
                // SaveSurfaceActionRedirect.
                if (retVal && SurfaceApp.surfaceActionId > 0)
                {
                    foreach (oSurfaceAction sa in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", SurfaceApp.surfaceActionId.ToString(), "", "pal_", false))
                    {
                        if (sa.action == "Surface Save")
                        {
                            string redirect = xSurfaceCustomAction.SurfaceSave(
                                SurfaceApp, SurfaceAppItem, user.recId,
                                ConfigurationManager.AppSettings["WebAddy"],
                                ConfigurationManager.AppSettings["admin"],
                                ConfigurationManager.AppSettings["from"],
                                0
                            );
                            if (redirect != string.Empty) Session["SaveSurfaceActionRedirect"] = redirect;
                        }
                    }
                }

                if (utils.verifySession("surfaceCodeUsed"))
                {
                    // Every active code of the current user gets the same lastUsed value. A
                    // session value of "A123" drops its first character and stores 123. If the
                    // rest does not parse, TryParse sets tempVal to 0, so the preset from lastUsed
                    // is not kept. This runs even when the save failed, and the session value is
                    // not cleared here.
                    foreach (oSurfaceItemCode itemCode in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItemCode), "userId,status", user.recId + ",Active", "", "pal_", false))
                    {
                        int tempVal = itemCode.lastUsed;
                        int.TryParse(Session["surfaceCodeUsed"].ToString().Substring(1), out tempVal);
                        itemCode.lastUsed = tempVal;

                        xData.UpdateTyped("recId", itemCode.recId.ToString(), typeof(oSurfaceItemCode), itemCode, "pal_", false);
                    }
                }

                // This runs after every save attempt with a current surface, whether or not the
                // save succeeded.
                SetPatientType("PatientType_PatientType_PatientType");

                if (retVal && !draft)
                {
                    // For unpublished surfaces the item is written to the query table twice. It is
                    // written with false before the child grids and UpdateSurfaceActionFields run,
                    // and with true after them. Published surfaces skip both writes.
                    if (!SurfaceApp.isPublished) xData.SaveSurfaceItemToQueryTable(item.surfaceId, item.recId, false);

                    string activeTab = ActiveTabPanel;

                    // The active tab name is the text after the last "_f", so "tabs_fHistory"
                    // gives "History". An id without "_f", or with it only at position 0, gives an
                    // empty name.
                    if (activeTab.Length > 0 && activeTab.LastIndexOf("_f") > 0)
                        activeTab = activeTab.Substring(activeTab.LastIndexOf("_f") + 2);
                    else
                        activeTab = string.Empty;

                    // A single tab is saved only when the setup code matches the literal here and
                    // the surface is a wizard showing its wizard buttons with the form buttons
                    // hidden. A tab name must also have been found. Otherwise all child grids are
                    // saved.
                    if (handler.ReturnSetup(false).code == "STUD-1" && SurfaceApp.isWizzard && pnlWizzardButtons.Visible && !pnlFormButtons.Visible && activeTab != string.Empty)
                        SaveChildSurfaceDataSpecificTab(item.recId, isClosing, activeTab);
                    else
                        SaveChildSurfaceData(item.recId, isClosing);

                    UpdateSurfaceActionFields(item);

                    if (!SurfaceApp.isPublished) xData.SaveSurfaceItemToQueryTable(item.surfaceId, item.recId, true);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // A failure after the item row was written still returns retVal as it was already set,
            // so callers can see true even when a later step threw.
            Response.Redirect("/error", false);
        }
        return retVal;
    }

    /// <summary>
    /// Applies a bulk edit to an existing item. It stamps the item as updated, active and not
    /// deleted, and lets SaveBulkUpdate collect field data for bulkFields. It then updates the
    /// item, its field data and the query table, and logs an edit note. It returns true once those
    /// three writes have run without throwing.
    /// </summary>
    private bool PerformBulkUpdate(oSurfaceItem item, ArrayList bulkFields)
    {
        bool retVal = false;

        try
        {
            // The user comes from handler rather than from the session as in PerformSave.
            oUser user = handler.ReturnUser();

            item.dateUpdated = DateTime.Now;
            item.updatedBy = user.recId;
            item.isActive = true;
            item.isDeleted = false;

            ArrayList surfaceData = new ArrayList();

            if (SaveBulkUpdate(item, bulkFields, ref surfaceData))
            {
                if (xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSurfaceItem), item, "pal_", false))
                {
                    // Unlike PerformSave, the field data update runs here even when the collection
                    // is empty.
                    xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), surfaceData, "pal_", false);

                    xData.SaveSurfaceItemToQueryTable(item.surfaceId, item.recId, false);

                    retVal = true;

                    string fieldName = "";
                    // The file-handler field is looked up on SurfaceApp, not on item.surfaceId.
                    foreach (oSurfaceField fld in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.Filehandler + ",1", "", "pal_", false)) { fieldName = fld.surfaceFieldName; break; }
                    //\\//save note
                    oNote note = new oNote();
                    note.moduleId = (int)pNums.Module.Entity;
                    note.typeId = (int)pNums.NoteType.SurfaceEdited;
                    // The note points at item.recId directly, since a bulk update does not change
                    // SurfaceAppItemId.
                    note.entityId = item.recId;
                    note.title = "Surface Item Details Edited";
                    note.caption = "The surface item details were edited.";
                    note.dateSaved = DateTime.Now;
                    note.userIdSaved = user.recId;
                    note.isActive = true;
                    note.fieldName = fieldName;
                    note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_", false);

                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        return retVal;
    }
}
