/*
 * Saves an authoring and moderation form's surface item and the child grids on it. PerformSave
 * updates the loaded item when SurfaceAppItem has a positive recId and IsClone is false, and
 * creates a new item otherwise. Published surfaces go through SaveSurfaceFormCustom; other
 * surfaces go through SaveSurfaceForm, which collects field values into surfaceData. PerformSave
 * then links records held under session keys to the item's recId, writes a note, runs any
 * configured save action and, for non-draft saves, refreshes query tables and saves child grids
 * with SaveChildSurfaceData or SaveChildSurfaceDataSpecificTab. Those two methods find each child
 * repeater by building its control id from surface, tab and field values. PerformBulkUpdate writes
 * a list of bulk field values to an existing item.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Configuration;
using framework_library;
using framework_business;
using System.Reflection;
using System.Web.Script.Serialization;
using Telerik.Web.UI;
using System.IO;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : framework_business.ISurfaceBase
{
    #region events

    #region events - grid rows

    /// <summary>
    /// save current row and then set edit mode to false
    /// </summary>
    /// <param name="_surfaceItem"></param>
    /// <param name="surfaceData"></param>
    /// <param name="rptItem"></param>
    private void SaveSurfaceRow(ref oSurfaceItem _surfaceItem, ref ArrayList surfaceData, RepeaterItem rptItem)
    {
        // Any exception, including a failed parse of a row's CommandArgument, is passed to the
        // exception handler and sends the browser to the error page.
        try
        {
            //get surface fields
            xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence", "pal_", false);

            LinkButton lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");
            LinkButton lnkSaveRow = (LinkButton)rptItem.FindControl("lnkSaveRow");

            // Only the row whose edit button carries this item's recId goes back to view mode.
            // CommandArgument must hold an integer, or Int32.Parse throws and the catch block
            // handles it.
            if (Int32.Parse(lnkEdit.CommandArgument) == _surfaceItem.recId)
                SetRowMode(rptItem, _surfaceItem, false, ref surfaceData);

        }
        catch (Exception ex)
        {
            // The handler gets the current method's name through reflection and the session user.
            // Passing false to Redirect does not end the response, so the method still returns
            // normally.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion events - grid rows

    #region events - grid rows - child surface

    /// <summary>
    /// save child surface grids
    /// </summary>
    /// <param name="parentSurfaceItemId"></param>
    /// <param name="isClosing"></param>
    /// <param name="childSurfaceId"></param>
    /// <returns></returns>
    private Boolean SaveChildSurfaceData(Int32 parentSurfaceItemId, Boolean isClosing, Int32 childSurfaceId = 0)
    {
        // result is never reassigned, so the method returns true on every path, including after an
        // exception has been handled.
        Boolean result = true;

        try
        {
            // Without a loaded surface, no child grid is saved.
            if (SurfaceApp != null)
            {
                //get surface fields
                foreach (oSurfaceField oField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + ",1," + ((int)pNums.FieldType.Surface_Child).ToString(), "", "pal_", false))
                {
                    //panel
                    Panel pnlChild = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + SurfaceApp.recId + "_" + oField.surfaceFieldName);

                    // Each active child-surface field is rendered inside a panel whose id is
                    // pnlSurfaceGrid_ plus the surface recId and the field name. For example,
                    // surface 12 with field Results uses pnlSurfaceGrid_12_Results. Fields whose
                    // panel is not on the page are skipped.
                    if (pnlChild != null)
                    {
                        //get child surface
                        oSurface oChildSurface = new oSurface();
                        // The child surface is looked up by the field's relationalSurface name and
                        // only the first match is kept. If nothing matches, the newly constructed
                        // oSurface stays in place.
                        foreach (oSurface oSurf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", oField.relationalSurface, "", "pal_", false))
                        {
                            oChildSurface = oSurf;
                            break;
                        }

                        // With childSurfaceId left at its default of 0, every child surface found
                        // with a positive recId is processed. A nonzero value limits the save to
                        // that one surface, so childSurfaceId 7 skips every child grid except the
                        // one for surface 7.
                        if ((oChildSurface.recId > 0 && (childSurfaceId == 0)) || (oChildSurface.recId == childSurfaceId))
                        {
                            //get surface grid options
                            oSurfaceGridOptions oGridOptions = new oSurfaceGridOptions();
                            // Only the first grid options record of the child surface is used.
                            // Without one, a newly constructed options object decides isTabbed and
                            // the edit type.
                            foreach (oSurfaceGridOptions oOps in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", oChildSurface.recId.ToString(), "", "pal_", false))
                            {
                                oGridOptions = oOps;
                                break;
                            }

                            //surface type
                            if (oField.isReadOnly)
                            {
                                // The child surface's active top-level text-box fields (parentId
                                // 0), in sequence order, serve as its tabs. More than one such
                                // field, together with isTabbed, selects the tabbed layout.
                                ArrayList tabFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", oChildSurface.recId + ",1,0," + ((int)pNums.FieldType.textBox).ToString(), "sequence", "pal_", false);
                                //surface has tab
                                if (tabFields.Count > 1 && oGridOptions.isTabbed)
                                {
                                    // A tabbed grid renders one repeater per tab, with the tab
                                    // field's recId in the control id. For example, child surface
                                    // Exams, tab 45 and field Results give rptExamsChild45Results.
                                    foreach (oSurfaceField oChld in tabFields)
                                    {
                                        Int32 chldId = oChld.recId;
                                        Repeater rptChld = (Repeater)pnlChild.FindControl("rpt" + oChildSurface.name + "Child" + chldId + oField.surfaceFieldName);
                                        // Rows are read only when the repeater exists and its
                                        // first control has children of its own. This skips grids
                                        // that rendered no content.
                                        if (rptChld != null && rptChld.Controls.Count > 0 && rptChld.Controls[0].Controls.Count > 0)
                                        {
                                            //loop through items
                                            foreach (RepeaterItem rItem in rptChld.Items)
                                            {
                                                // Rows without an lnkEdit button are skipped.
                                                LinkButton lnkEdit = (LinkButton)rItem.FindControl("lnkEdit");
                                                if (lnkEdit != null)
                                                {
                                                    // The edit button's CommandArgument holds the row's
                                                    // item recId. Only the query table is rebuilt for
                                                    // that item; no field values are saved from a
                                                    // read-only grid.
                                                    Int32 id = Int32.Parse(lnkEdit.CommandArgument);
                                                    //save
                                                    xData.SaveSurfaceItemToQueryTable(oChildSurface.recId, id, false, false);
                                                }
                                            }
                                        }
                                    }
                                }
                                else //readonly grid without any tabs
                                {
                                    // An untabbed grid uses 0 in place of the tab id, so the same
                                    // example becomes rptExamsChild0Results.
                                    Int32 chldId = 0;
                                    Repeater rptChld = (Repeater)pnlChild.FindControl("rpt" + oChildSurface.name + "Child" + chldId + oField.surfaceFieldName);
                                    if (rptChld != null && rptChld.Controls.Count > 0 && rptChld.Controls[0].Controls.Count > 0)
                                    {
                                        //loop through items
                                        foreach (RepeaterItem rItem in rptChld.Items)
                                        {
                                            // The untabbed read-only grid goes through the same
                                            // row loop as the tabbed one above.
                                            LinkButton lnkEdit = (LinkButton)rItem.FindControl("lnkEdit");
                                            if (lnkEdit != null)
                                            {
                                                // A non-numeric argument throws here and ends the
                                                // whole child save in the catch block.
                                                Int32 id = Int32.Parse(lnkEdit.CommandArgument);
                                                //save
                                                xData.SaveSurfaceItemToQueryTable(oChildSurface.recId, id, false, false);
                                            }
                                        }
                                    }
                                }
                            }
                            else // bulk entry grid save all rows
                            {
                                // Editable child grids are saved here only when their grid options
                                // select the bulk edit type. Grids of any other edit type are not
                                // written by this method.
                                if (oGridOptions.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditType.bulk)
                                {
                                    // The tab lookup repeats the read-only branch's query, so both
                                    // layouts detect tabs in the same way.
                                    ArrayList tabFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", oChildSurface.recId + ",1,0," + ((int)pNums.FieldType.textBox).ToString(), "sequence", "pal_", false);
                                    //surface has tab
                                    if (tabFields.Count > 1 && oGridOptions.isTabbed)
                                    {
                                        foreach (oSurfaceField oChld in tabFields)
                                        {
                                            Int32 chldId = oChld.recId;
                                            Repeater rptChld = (Repeater)pnlChild.FindControl("rpt" + oChildSurface.name + "Child" + chldId + oField.surfaceFieldName);
                                            // SaveSurfaceGrid receives the repeater, the child
                                            // surface recId, true and the parent item's recId for
                                            // every tab repeater that rendered content.
                                            if (rptChld != null && rptChld.Controls.Count > 0 && rptChld.Controls[0].Controls.Count > 0)
                                                SaveSurfaceGrid(rptChld, oChildSurface.recId, true, parentSurfaceItemId);
                                        }
                                    }
                                    else //bulk grid without tabs
                                    {
                                        Int32 chldId = 0;
                                        // The untabbed bulk grid is saved through one repeater
                                        // with tab id 0.
                                        Repeater rptChld = (Repeater)pnlChild.FindControl("rpt" + oChildSurface.name + "Child" + chldId + oField.surfaceFieldName);
                                        if (rptChld != null && rptChld.Controls.Count > 0 && rptChld.Controls[0].Controls.Count > 0)
                                            SaveSurfaceGrid(rptChld, oChildSurface.recId, true, parentSurfaceItemId);
                                    }
                                }
                            }

                            //bind child grid
                            if (!isClosing)
                                BindChildGrid(oChildSurface);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // After handling, the method still returns true, as result is not changed here.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

        return result;
    }

    /// <summary>
    /// save child surface grids by surfacename
    /// </summary>
    /// <param name="parentSurfaceItemId"></param>
    /// <param name="isClosing"></param>
    /// <param name="tabName"></param>
    /// <returns></returns>
    private Boolean SaveChildSurfaceDataSpecificTab(Int32 parentSurfaceItemId, Boolean isClosing, string tabName)
    {
        // As in SaveChildSurfaceData, result stays true on every path.
        Boolean result = true;

        try
        {
            // With no loaded surface, no tab is searched.
            if (SurfaceApp != null)
            {
                //get surface fields
                foreach (oSurfaceField oField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,surfaceFieldName", SurfaceApp.recId + "," + ((int)pNums.FieldType.textBox).ToString() + "," + tabName, "", "pal_", false))
                {
                    // The search walks three levels: the text-box tab field named tabName, the
                    // fieldset fields whose parentId is that tab, and the active child-surface
                    // fields inside each fieldset. Only child grids placed under the named tab are
                    // saved. The first two levels do not filter on isActive.
                    foreach (oSurfaceField oFieldChild in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,parentId", SurfaceApp.recId + "," + ((int)pNums.FieldType.fieldSet).ToString() + "," + oField.recId, "", "pal_", false))
                    {
                        foreach (oSurfaceField oChildField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId,parentId", SurfaceApp.recId + ",1," + ((int)pNums.FieldType.Surface_Child).ToString() + "," + oFieldChild.recId, "", "pal_", false))
                        {
                            //panel
                            Panel pnlChild = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + SurfaceApp.recId + "_" + oChildField.surfaceFieldName);

                            // The panel id here is built from the nested child field's name, in
                            // the same pnlSurfaceGrid_ form as in SaveChildSurfaceData.
                            if (pnlChild != null)
                            {
                                //get child surface
                                oSurface oChildSurface = new oSurface();
                                // As before, the first surface whose name matches
                                // relationalSurface is taken.
                                foreach (oSurface oSurf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", oChildField.relationalSurface, "", "pal_", false))
                                {
                                    oChildSurface = oSurf;
                                    break;
                                }

                                // This method has no childSurfaceId filter, so any matched child
                                // surface with a positive recId is saved.
                                if (oChildSurface.recId > 0)
                                {
                                    //get surface grid options
                                    oSurfaceGridOptions oGridOptions = new oSurfaceGridOptions();
                                    foreach (oSurfaceGridOptions oOps in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", oChildSurface.recId.ToString(), "", "pal_", false))
                                    {
                                        oGridOptions = oOps;
                                        break;
                                    }

                                    // The read-only flag comes from the nested child field, not
                                    // from the tab or the fieldset.
                                    if (oChildField.isReadOnly)
                                    {
                                        ArrayList tabFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", oChildSurface.recId + ",1,0," + ((int)pNums.FieldType.textBox).ToString(), "sequence", "pal_", false);

                                        // The child surface's own top-level text-box fields decide
                                        // whether its grid is tabbed, as in SaveChildSurfaceData.
                                        if (tabFields.Count > 1 && oGridOptions.isTabbed)
                                        {
                                            foreach (oSurfaceField oChld in tabFields)
                                            {
                                                Int32 chldId = oChld.recId;
                                                // The repeater id uses the nested field's name, for
                                                // example rptExamsChild45Results.
                                                Repeater rptChld = (Repeater)pnlChild.FindControl("rpt" + oChildSurface.name + "Child" + chldId + oChildField.surfaceFieldName);
                                                if (rptChld != null && rptChld.Controls.Count > 0 && rptChld.Controls[0].Controls.Count > 0)
                                                {
                                                    //loop through items
                                                    foreach (RepeaterItem rItem in rptChld.Items)
                                                    {
                                                        LinkButton lnkEdit = (LinkButton)rItem.FindControl("lnkEdit");
                                                        if (lnkEdit != null)
                                                        {
                                                            // Each row's recId is written to the child surface's
                                                            // query table; field values are not saved.
                                                            Int32 id = Int32.Parse(lnkEdit.CommandArgument);
                                                            //save
                                                            xData.SaveSurfaceItemToQueryTable(oChildSurface.recId, id, false, false);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else //readonly grid without any tabs
                                        {
                                            // An untabbed read-only grid uses tab id 0 in its
                                            // repeater id.
                                            Int32 chldId = 0;
                                            Repeater rptChld = (Repeater)pnlChild.FindControl("rpt" + oChildSurface.name + "Child" + chldId + oChildField.surfaceFieldName);
                                            if (rptChld != null && rptChld.Controls.Count > 0 && rptChld.Controls[0].Controls.Count > 0)
                                            {
                                                //loop through items
                                                foreach (RepeaterItem rItem in rptChld.Items)
                                                {
                                                    LinkButton lnkEdit = (LinkButton)rItem.FindControl("lnkEdit");
                                                    if (lnkEdit != null)
                                                    {
                                                        Int32 id = Int32.Parse(lnkEdit.CommandArgument);
                                                        //save
                                                        xData.SaveSurfaceItemToQueryTable(oChildSurface.recId, id, false, false);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else // bulk entry grid save all rows
                                    {
                                        // Only bulk-edit grids are saved from editable child
                                        // fields.
                                        if (oGridOptions.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditType.bulk)
                                        {
                                            ArrayList tabFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", oChildSurface.recId + ",1,0," + ((int)pNums.FieldType.textBox).ToString(), "sequence", "pal_", false);
                                            //surface has tab
                                            if (tabFields.Count > 1 && oGridOptions.isTabbed)
                                            {
                                                foreach (oSurfaceField oChld in tabFields)
                                                {
                                                    Int32 chldId = oChld.recId;
                                                    Repeater rptChld = (Repeater)pnlChild.FindControl("rpt" + oChildSurface.name + "Child" + chldId + oChildField.surfaceFieldName);
                                                    // Each tab repeater that rendered content is saved
                                                    // against the parent item.
                                                    if (rptChld != null && rptChld.Controls.Count > 0 && rptChld.Controls[0].Controls.Count > 0)
                                                        SaveSurfaceGrid(rptChld, oChildSurface.recId, true, parentSurfaceItemId);
                                                }
                                            }
                                            else //bulk grid without tabs
                                            {
                                                Int32 chldId = 0;
                                                Repeater rptChld = (Repeater)pnlChild.FindControl("rpt" + oChildSurface.name + "Child" + chldId + oChildField.surfaceFieldName);
                                                // An untabbed bulk grid is saved through its single
                                                // tab-0 repeater.
                                                if (rptChld != null && rptChld.Controls.Count > 0 && rptChld.Controls[0].Controls.Count > 0)
                                                    SaveSurfaceGrid(rptChld, oChildSurface.recId, true, parentSurfaceItemId);
                                            }
                                        }
                                    }

                                    //bind child grid
                                    if (!isClosing)
                                        BindChildGrid(oChildSurface);
                                }
                            }
                        }

                    }
                }
            }
            
        }
        catch (Exception ex)
        {
            // Errors are handled as in the other save methods, and the method still returns true.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

        return result;
    }

    #endregion events - grid rows - child surface

    #endregion events

    #region custom save methodology

    /// <summary>
    /// try save form
    /// </summary>
    /// <param name="finish"></param>
    /// <param name="draft"></param>
    /// <param name="isClosing"></param>
    private bool PerformSave(Boolean finish, Boolean draft, Boolean isClosing)
    {
        // OK becomes true only after the item record has been written, so the child-grid stage
        // further down is skipped for any failed save.
        Boolean OK = false;
        // The form save methods set this flag through ref. Together with ParentSurfaceItemId, it
        // decides whether the parent is told to save.
        Boolean surfaceHasChildSurfaces = false;
        Boolean saveSurface = false;
        oSurfaceItem surfaceItem = new oSurfaceItem();
        oUser oAdmin = new oUser();
        ArrayList surfaceData = new ArrayList(); //save surface values in attribute fields for bulk entry

        try
        {
            // With no user in session, oAdmin stays a new oUser, and its recId is stored as
            // createdBy or updatedBy.
            if (utils.verifySession("user"))
                oAdmin = (oUser)Session["user"];

            if (SurfaceApp != null)
            {
                // The local oSurface is used only to set the new item's surfaceId; other checks
                // read SurfaceApp directly.
                oSurface oSurface = SurfaceApp;

                //existing item
                if (SurfaceAppItem != null && SurfaceAppItem.recId > 0 && !IsClone)
                {
                    // The loaded item is edited in place. When IsClone is set, the else branch
                    // builds a new item from the form instead.
                    surfaceItem = SurfaceAppItem;
                    surfaceItem.dateUpdated = DateTime.Now;
                    surfaceItem.updatedBy = oAdmin.recId;
                    // Drafts are stored inactive, and a final save makes the item active. Every
                    // save clears isDeleted.
                    surfaceItem.isActive = (draft) ? false : true;
                    surfaceItem.isDeleted = false;

                    //update surface
                    saveSurface = false;
                    //only saved to cms published surface
                    if (SurfaceApp.isPublished)
                        saveSurface = SaveSurfaceFormCustom(ref surfaceItem, ref surfaceHasChildSurfaces);
                    else //saved to field data tables
                        saveSurface = SaveSurfaceForm(ref surfaceItem, ref surfaceData, ref surfaceHasChildSurfaces);


                    // If the form save reports failure, nothing is written and OK stays false.
                    if (saveSurface)
                    {
                        //save log
                        if (xData.UpdateTyped("recId", surfaceItem.recId.ToString(), typeof(oSurfaceItem), surfaceItem, "pal_", false))
                        {
                            //surface data
                            if (surfaceData.Count > 0)
                                xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), surfaceData, "pal_", false);

                            //update session state
                            SurfaceAppItem = surfaceItem;
                            // The page's item and item id are replaced only after the update has
                            // succeeded.
                            SurfaceAppItemId = surfaceItem.recId;

                            // The update path returns true once the item record and any field data
                            // have been written.
                            OK = true;

                            //notify saved
                            lblResult.Text = "your item was updated successfully.";

                            //log saved item action
                            if (finish)
                                if (!utils.verifySession("newItem") || Session["newItem"].ToString() != "saved")
                                {
                                    //get name field
                                    String nameField = "";
                                    // A note is written only when finish is true and the session
                                    // does not hold newItem with the value saved. Otherwise that
                                    // marker is disposed, so the first finishing save after a
                                    // create writes no edit note. Only the first active name-type
                                    // field is used, and fieldName stays empty if there is none.
                                    foreach (oSurfaceField oField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + ((int)pNums.FieldType.name) + ",1", "", "pal_", false))
                                    {
                                        nameField = oField.surfaceFieldName;
                                        break;
                                    }

                                    //save note
                                    oNote oNote = new oNote();
                                    oNote.moduleId = (int)pNums.Module.Surface;
                                    // Edit notes use the System note type, and creation notes
                                    // further down use Actions.
                                    oNote.typeId = (int)pNums.NoteType.System;
                                    oNote.entityId = SurfaceAppItemId;
                                    oNote.title = "Surface Item Details Edited";
                                    oNote.caption = "The surface item details were edited.";
                                    oNote.dateSaved = DateTime.Now;
                                    oNote.userIdSaved = oAdmin.recId;
                                    oNote.isActive = true;
                                    oNote.fieldName = nameField;

                                    // The id returned by SaveTyped is kept on the note object.
                                    oNote.recId = xData.SaveTyped("recId", typeof(oNote), oNote, "pal_", false);
                                }
                                else //disposesession
                                    utils.disposeSession("newItem");
                        }
                    }
                }
                else //new item
                {
                    //make new surface item
                    surfaceItem.surfaceId = oSurface.recId;
                    // A new item starts active unless it is saved as a draft.
                    surfaceItem.isActive = (draft) ? false : true;
                    surfaceItem.isDeleted = false;
                    surfaceItem.dateCreated = DateTime.Now;
                    // createdBy falls back to the empty user's recId when no user is in session.
                    surfaceItem.createdBy = oAdmin.recId;

                    //save surface
                    Boolean saveDone = false;
                    //only saved to cms published surface
                    if (SurfaceApp.isPublished)
                    {
                        //get new record
                        surfaceItem.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), surfaceItem, "pal_", false);
                        //refresh controls
                        RefreshControls(surfaceItem);
                        //save methodology
                        saveDone = SaveSurfaceFormCustom(ref surfaceItem, ref surfaceHasChildSurfaces);
                    }
                    else //saved to field data tables
                        saveDone = SaveSurfaceForm(ref surfaceItem, ref surfaceData, ref surfaceHasChildSurfaces);

                    // For published surfaces, the item row is inserted before the custom form save
                    // so that the controls can be refreshed with the new recId first. For other
                    // surfaces, the row is inserted only after SaveSurfaceForm succeeds, so a
                    // failed form save leaves no item row.
                    if (saveDone)
                    {
                        if (!SurfaceApp.isPublished)
                            //get new record
                            surfaceItem.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), surfaceItem, "pal_", false);

                        // SaveTyped's return value is taken as the new id. A value that is not
                        // above 0 skips linking, notes and the OK flag.
                        if (surfaceItem.recId > 0)
                        {
                            if (!SurfaceApp.isPublished)
                                //refresh controls
                                RefreshControls(surfaceItem);

                            //save surface data
                            if (surfaceData.Count > 0)
                            {
                                // Field data gathered before the item existed receive the new
                                // recId before the whole collection is inserted.
                                foreach (oSurfaceFieldData oData in surfaceData)
                                    oData.surfaceItemId = surfaceItem.recId;

                                xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), surfaceData, "pal_", false);
                            }

                            OK = true;
                            // OK and the page state are set before the linking steps below, so a
                            // later exception still leaves OK true inside the method. The catch
                            // block does not return it.
                            SurfaceAppItem = surfaceItem;
                            SurfaceAppItemId = surfaceItem.recId;

                            //notify saved
                            lblResult.Text = "your item was created successfully.";

                            //image sets
                            if (utils.verifySession("SurfaceItemImagesNotLinked"))
                            {
                                // SurfaceItemImagesNotLinked holds entries separated by ';', each
                                // made of a folder path, a file name and a field value separated
                                // by '|'. An entry with fewer than three parts throws when
                                // indexed.
                                String strOldPath = String.Empty;
                                String strNameFile = String.Empty;
                                String strNameField = String.Empty;
                                // Each listed file is moved into a folder named after the new
                                // recId, and the matching field data row is pointed at it.
                                foreach (String imageSet in Session["SurfaceItemImagesNotLinked"].ToString().Split(';'))
                                {
                                    //variables
                                    strOldPath = imageSet.Split('|')[0];
                                    strNameFile = imageSet.Split('|')[1];
                                    strNameField = imageSet.Split('|')[2];

                                    //1 new file dir
                                    String strNewPath = strOldPath.Substring(0, strOldPath.LastIndexOf(@"\") - 1) + surfaceItem.recId.ToString() + @"\";
                                    //validate folder
                                    utils.validateFolder(strNewPath);

                                    //move file
                                    File.Move(strOldPath + @"" + strNameFile, strNewPath + @"" + strNameFile);
                                    //2 updatefield
                                    foreach (oSurfaceFieldData oData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", surfaceItem.recId + "," + strNameField, "", "pal_", false))
                                    {
                                        // The stored value becomes the recId, a slash and the file
                                        // name, so item 58 with file scan.png stores 58/scan.png.
                                        oData.surfaceFieldValueChar = surfaceItem.recId.ToString() + "/" + strNameFile;
                                        xData.UpdateTyped("recId", oData.recId.ToString(), typeof(oSurfaceFieldData), oData, "pal_", false);
                                    }
                                }

                                // The image list is cleared only after every entry has been moved;
                                // an exception part-way leaves it in session.
                                utils.disposeSession("SurfaceItemImagesNotLinked");
                            }

                            //patient diagnosis
                            if (utils.verifySession("PatientDiagnosisItemsNotLinked"))
                            {
                                //update
                                foreach (oMedicalPatientDiagnosis oPatDiag in (ArrayList)Session["PatientDiagnosisItemsNotLinked"])
                                {
                                    // Diagnosis records saved before the item existed are attached
                                    // to its new recId.
                                    oPatDiag.surfaceItemId = surfaceItem.recId;
                                    xData.UpdateTyped("recId", oPatDiag.recId.ToString(), typeof(oMedicalPatientDiagnosis), oPatDiag, "pal_", false);
                                }
                            }

                            //patient booking
                            if (utils.verifySession("PatientBookingItemsNotLinked"))
                            {
                                //update
                                foreach (oMedicalPatientProcedureBooking oPatBookItem in (ArrayList)Session["PatientBookingItemsNotLinked"])
                                {
                                    // Booking records saved before the item existed are attached
                                    // in the same way.
                                    oPatBookItem.surfaceItemId = surfaceItem.recId;
                                    xData.UpdateTyped("recId", oPatBookItem.recId.ToString(), typeof(oMedicalPatientProcedureBooking), oPatBookItem, "pal_", false);
                                }
                            }

                            //get name field
                            String nameField = "";
                            // The creation note uses the first active name-type field, or an empty
                            // name when there is none.
                            foreach (oSurfaceField oField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + ((int)pNums.FieldType.name) + ",1", "", "pal_", false))
                            {
                                nameField = oField.surfaceFieldName;
                                break;
                            }

                            //save note
                            oNote oLog = new oNote();
                            oLog.moduleId = (int)pNums.Module.Surface;
                            // Creation is logged as an Actions note.
                            oLog.typeId = (int)pNums.NoteType.Actions;
                            oLog.entityId = SurfaceAppItemId;
                            oLog.title = "Surface Item Created";
                            oLog.caption = "A new surface item was created.";
                            oLog.dateSaved = DateTime.Now;
                            oLog.userIdSaved = oAdmin.recId;
                            oLog.isActive = true;
                            oLog.fieldName = nameField;

                            // The id returned by SaveTyped is kept on the note object.
                            oLog.recId = xData.SaveTyped("recId", typeof(oNote), oLog, "pal_", false);

                            //disposesession
                            Session["newItem"] = "saved";

                            //save in parent surface to child (works only for tabs that have children tabs as fieldsets)
                            if (surfaceHasChildSurfaces && ParentSurfaceItemId > 0)
                            {
                                //cheat - get commandargs object, pass it to bubble up receiver through the raisebubbleevent method
                                CommandEventArgs commandArgs = new CommandEventArgs("SaveParentSurfaceItem", ParentSurfaceItemId);
                                // A SaveParentSurfaceItem command carrying ParentSurfaceItemId is
                                // bubbled up the control tree with a null source for a parent
                                // control to handle. It is raised only when the form held child
                                // surfaces and a parent item id is set.
                                RaiseBubbleEvent(null, commandArgs);
                            }
                        }
                    }

                    //patient diagnosis
                    utils.disposeSession("PatientDiagnosisItemsNotLinked");
                    // Both keys are cleared whether or not the new item was saved, so their
                    // unlinked diagnoses and bookings are not applied by a later save.
                    utils.disposeSession("PatientBookingItemsNotLinked");
                }

                //ajust items linked previously
                if (surfaceItem.recId > 0 && utils.verifySession("ImageMapItemsNotLinked"))
                {
                    //update
                    foreach (oImageMap oIMap in (ArrayList)Session["ImageMapItemsNotLinked"])
                    {
                        // Image map entries are linked and activated for both new and existing
                        // items, but only once recId is positive.
                        oIMap.surfaceItemId = surfaceItem.recId;
                        oIMap.isActive = true;
                        xData.UpdateTyped("recId", oIMap.recId.ToString(), typeof(oImageMap), oIMap, "pal_", false);
                    }
                }

                // The image map key is cleared even when no item was saved, which drops its
                // pending entries.
                utils.disposeSession("ImageMapItemsNotLinked");

                //patient complaint
                if (surfaceItem.recId > 0 && utils.verifySession("PatientComplaintItemsNotLinked"))
                {
                    //update
                    foreach (oMedicalPatientComplaints oPatComp in (ArrayList)Session["PatientComplaintItemsNotLinked"])
                    {
                        // Complaint records follow the same rule as image maps: they are linked
                        // only once the item has a positive recId.
                        oPatComp.surfaceItemId = surfaceItem.recId;
                        xData.UpdateTyped("recId", oPatComp.recId.ToString(), typeof(oMedicalPatientComplaints), oPatComp, "pal_", false);
                    }
                }

                // The complaint key is cleared unconditionally, like the image map key.
                utils.disposeSession("PatientComplaintItemsNotLinked");

                //surface action
                if (OK)
                    if (SurfaceApp.surfaceActionId > 0)
                        foreach (oSurfaceAction oAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", SurfaceApp.surfaceActionId.ToString(), "", "pal_", false))
                            if (oAction.action == "Surface Save")
                            {
                                // For the surface's configured action with the text Surface Save,
                                // SurfaceSave is called with the WebAddy, admin and from app
                                // settings. A non-empty return value is stored in session under
                                // SaveSurfaceActionRedirect.
                                String strRedirect = xSurfaceCustomAction.SurfaceSave(SurfaceApp, SurfaceAppItem, oAdmin.recId, ConfigurationManager.AppSettings["WebAddy"], ConfigurationManager.AppSettings["admin"], ConfigurationManager.AppSettings["from"], 0);
                                if (strRedirect != string.Empty)
                                    Session["SaveSurfaceActionRedirect"] = strRedirect;
                            }

                //surface code used
                if (utils.verifySession("surfaceCodeUsed"))
                {
                    // This block runs whenever surfaceCodeUsed is in session, even if the save
                    // failed.
                    int lastUsed = 0;
                    foreach (oSurfaceItemCode code in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItemCode), "userId,status", oAdmin.recId + ",Active", "", "pal_", false))
                    {
                        // lastUsed takes the code's stored value first, but the TryParse call that
                        // follows always overwrites it.
                        lastUsed = code.lastUsed;
                        // The stored code string is read from its second character onward, so its
                        // first character is a prefix that is skipped. If the rest is not a
                        // number, TryParse leaves lastUsed at 0, not at the code's previous
                        // value, so the code's lastUsed is reset to 0.
                        Int32.TryParse(Session["surfaceCodeUsed"].ToString().Substring(1), out lastUsed);
                        code.lastUsed = lastUsed;
                        // Every active code of the user receives the same lastUsed value.
                        xData.UpdateTyped("recId", code.recId.ToString(), typeof(oSurfaceItemCode), code, "pal_", false);
                    }
                }

                //set type of patient session if exist
                SetPatientType("PatientType_PatientType_PatientType");

                //save child surface data
                if (OK && !draft)
                {
                    //quey tables
                    if (!SurfaceApp.isPublished)
                        xData.SaveSurfaceItemToQueryTable(surfaceItem.surfaceId, surfaceItem.recId, false, false);

                    //child surface
                    String currentTabPanel = ActiveTabPanel;
                    // This stage runs only after a successful non-draft save. ActiveTabPanel is
                    // cut to the text after its last "_f", so tab_f23 becomes 23, and a value
                    // without "_f" past position 0 becomes empty. Only the named tab is saved when
                    // the setup code matches STUD-1, the surface is a wizard, the wizard buttons
                    // are visible, the form buttons are hidden and a tab id was found; otherwise
                    // all child grids are saved. Unpublished surfaces write the query table before
                    // the child save and again afterwards, the second time with the third argument
                    // true.
                    if (currentTabPanel.Length > 0 && currentTabPanel.LastIndexOf("_f") > 0)
                        currentTabPanel = currentTabPanel.Substring(currentTabPanel.LastIndexOf("_f") + 2);
                    else
                        currentTabPanel = String.Empty;

                    //save special child surface grids
                    if (handler.ReturnSetup(false).code == "STUD-1"
                        && SurfaceApp.isWizzard && pnlWizzardButtons.Visible && !pnlFormButtons.Visible && currentTabPanel != String.Empty)
                        SaveChildSurfaceDataSpecificTab(surfaceItem.recId, isClosing, currentTabPanel);
                    else //normal grid save
                        SaveChildSurfaceData(surfaceItem.recId, isClosing);

                    //update surface flags
                    UpdateSurfaceActionFields(surfaceItem);

                    //query tables
                    if (!SurfaceApp.isPublished)
                        xData.SaveSurfaceItemToQueryTable(surfaceItem.surfaceId, surfaceItem.recId, true, false);
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are handled and redirected, and OK keeps whatever value it had reached before
            // the exception.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

        // Callers get true only when the item record was written.
        return OK;
    }


    /// <summary>
    /// perform bulk save fom newly generated surface options list
    /// </summary>
    /// <param name="item"></param>
    /// <param name="bulkFields"></param>
    private Boolean PerformBulkUpdate(oSurfaceItem item, ArrayList bulkFields)
    {
        // OK is set only after the item row has been updated.
        Boolean OK = false;

        try
        {
            // The acting user comes from the handler, not from the session check used in
            // PerformSave.
            oUser user = handler.ReturnUser();
            item.dateUpdated = DateTime.Now;
            item.updatedBy = user.recId;
            // A bulk update always makes the item active and not deleted, with no draft option.
            item.isActive = true;
            item.isDeleted = false;
            ArrayList surfaceData = new ArrayList();

            // SaveBulkUpdate fills surfaceData from bulkFields. The item, the field data and the
            // query table are written only when it returns true.
            if (SaveBulkUpdate(item, bulkFields, ref surfaceData))
            {
                //save
                if (xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSurfaceItem), item, "pal_", false))
                {
                    //surface data
                    xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), surfaceData, "pal_", false);

                    //build queries
                    xData.SaveSurfaceItemToQueryTable(item.surfaceId, item.recId, false, false);

                    //OK
                    OK = true;

                    //get name field
                    String nameField = "";
                    // Only the first active name-type field of SaveAppp's surface names the note;
                    // with none, fieldName stays empty.
                    foreach (oSurfaceField oField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + ((int)pNums.FieldType.name) + ",1", "", "pal_", false))
                    {
                        nameField = oField.surfaceFieldName;
                        break;
                    }

                    //save note
                    oNote oNote = new oNote();
                    oNote.moduleId = (int)pNums.Module.Surface;
                    // Bulk updates are logged as System edit notes, like edits made in
                    // PerformSave.
                    oNote.typeId = (int)pNums.NoteType.System;
                    oNote.entityId = item.recId;
                    oNote.title = "Surface Item Details Edited";
                    oNote.caption = "The surface item details were edited.";
                    oNote.dateSaved = DateTime.Now;
                    oNote.userIdSaved = user.recId;
                    oNote.isActive = true;
                    oNote.fieldName = nameField;

                    // The id returned by SaveTyped is kept on the note object.
                    oNote.recId = xData.SaveTyped("recId", typeof(oNote), oNote, "pal_", false);
                } 
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

        // This returns false when SaveBulkUpdate or the item update fails, and otherwise true,
        // even when the note write afterwards throws.
        return OK;
    }

    #endregion custom save methodology
}
