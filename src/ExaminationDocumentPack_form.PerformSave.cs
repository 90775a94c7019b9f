/*
 * Saves a surface form item, either updating the current item or creating a new one, along with
 * its field data, child grids, audit notes and related records. PerformSave is the entry point. It
 * picks update or create from SurfaceAppItem and IsClone, stores the item and its field rows,
 * links records waiting in session lists to the item id, and clears those lists. After a non-draft
 * save it refreshes the query table and saves child grids, either through SaveChildSurfaceData for
 * every grid or SaveChildSurfaceDataSpecificTab for the active tab only. PerformBulkUpdate applies
 * bulk field values to an existing item. Every method catches its own exceptions, logs them and
 * redirects to /error without ending the response.
 */
using Telerik.Web.UI;
using System;
using System.Web;
using System.Reflection;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Text.RegularExpressions;
using engine = framework_business.xData;
using PackEnums = framework_business.pNums;
using xUtils = framework_library.utils;
using exception = framework_library.exception;
using framework_business;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Linq;

public partial class controls_surface_custom_ExaminationDocumentPack_form : ISurfaceBase
{
    #region Surface

    /// <summary>
    /// Switches a repeater row back out of edit mode through SetRowMode, and only when the row's
    /// edit button CommandArgument parses to the same recId as the item being saved. For example,
    /// an argument of "57" matches only item 57. A CommandArgument that is not a number throws and
    /// goes to the catch.
    /// </summary>
    private void SaveSurfaceRow(ref oSurfaceItem _surfaceItem, ref ArrayList surfaceData, RepeaterItem rptItem)
    {
        try
        {
            //check if editing and rowindex = item
            ArrayList fieldList = engine.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId.ToString() + ",1", "sequence", "pal_", false);
            LinkButton lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");
            LinkButton btnSaveRow = (LinkButton)rptItem.FindControl("lnkSaveRow");

            // The comparison decides whether this row is the one being edited; rows for other
            // items are left in their current mode.
            if (int.Parse(lnkEdit.CommandArgument) == _surfaceItem.recId)
            SetRowMode(rptItem, _surfaceItem, false, ref surfaceData);


        }
        catch (Exception ex)
        {
            // The redirect passes false for endResponse, so the thread is not aborted: the method
            // returns normally and the caller goes on with the rest of the page cycle.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            this.Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Goes through every active relational field on the current surface. For each one it resolves
    /// the child surface named by relationalSurface and reads that surface's grid options.
    /// Read-only grids only get their rows rebuilt in the query table, while popup grids have their
    /// rows saved under parentSurfaceItemId. With childSurfaceId 0 every child grid is handled;
    /// with a non-zero value only that child surface is.
    /// </summary>
    private bool SaveChildSurfaceData(int parentSurfaceItemId, bool isClosing, int childSurfaceId = 0)
    {
        bool _success = true;
        try
        {
            //save any grids on the surface
            if (this.SurfaceApp != null)
            {
                foreach (oSurfaceField _surfaceField in engine.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                    "surfaceId,isActive,surfaceFieldTypeId", this.SurfaceApp.recId.ToString() + ",1," + (int)PackEnums.FieldType.Relational, "", "pal_", false))
                {
                    // Grid panels are found by the id pattern "pnlSurfaceGrid_" + surface recId +
                    // "_" + field name; for example, surface 12 and field "Items" give
                    // "pnlSurfaceGrid_12_Items". A field with no rendered panel is skipped.
                    Panel pnlSurfaceGrid = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + this.SurfaceApp.recId + "_" + _surfaceField.surfaceFieldName);
                    if (pnlSurfaceGrid != null)
                    {
                        //this is a child sufrace form grid panel

                        //find the form grid
                        oSurface _childSurface = new oSurface();
                        // Only the first surface whose name matches relationalSurface is used. If
                        // none matches, _childSurface stays a new oSurface and is then treated as
                        // not found by the recId test below.
                        foreach (oSurface _f in engine.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", _surfaceField.relationalSurface, "", "pal_", false))
                        {
                            _childSurface = _f;
                            break;
                        }

                        // If no id is passed (0), any child surface that was found is processed.
                        // If an id is passed, only a child whose recId equals it is processed, so
                        // a call for child 30 skips every field linked to another surface.
                        if ((_childSurface.recId > 0 && childSurfaceId == 0) || (_childSurface.recId == childSurfaceId))
                        {
                            // When the child surface has no grid options row, the defaults of a
                            // new oSurfaceGridOptions are used, which decide the tabbed and
                            // edit-type checks below.
                            oSurfaceGridOptions _options = new oSurfaceGridOptions();

                            foreach (oSurfaceGridOptions _g in engine.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", _childSurface.recId.ToString(), "", "pal_", false))
                            {
                                _options = _g;
                                break;
                            }

                            // Read-only child grids are not saved from their controls. The only
                            // work is to rebuild the query table entry for each listed child item.
                            if (_surfaceField.isReadOnly)
                            {
                                //display as drop down and save selected value
                                ArrayList _childGrpFields = engine.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId",
                                     _childSurface.recId.ToString() + ",1,0," + (int)PackEnums.FieldType.Group, "sequence");

                                // A tabbed child surface with more than one top-level group
                                // renders one repeater per group, keyed by the group's recId.
                                // Otherwise there is a single repeater keyed with 0.
                                if (_childGrpFields.Count > 1 && _options.isTabbed)
                                {
                                    foreach (oSurfaceField _childGrp in _childGrpFields)
                                    {
                                        int _surfaceFieldId = _childGrp.recId;
                                        // The repeater id is "rpt" + child surface name + "Child"
                                        // + group id + field name; for example, child "Exam",
                                        // group 14 and field "Items" give "rptExamChild14Items".
                                        Repeater rptChildGrid = (Repeater)pnlSurfaceGrid.FindControl("rpt" + _childSurface.name + "Child" + _surfaceFieldId + _surfaceField.surfaceFieldName);
                                        // The repeater must exist and its first child control must
                                        // itself have controls, so a grid that was never bound or
                                        // rendered is passed over instead of being iterated.
                                        if (rptChildGrid != null && rptChildGrid.Controls.Count > 0 && rptChildGrid.Controls[0].Controls.Count > 0)
                                        {
                                            foreach (RepeaterItem rptItem in rptChildGrid.Items)
                                            {
                                                LinkButton lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");

                                                if (lnkEdit != null)
                                                {
                                                    // The edit button's CommandArgument holds the child
                                                    // item's recId; a non-numeric value throws and ends
                                                    // the whole method through the catch.
                                                    int _childSurfaceItemId = int.Parse(lnkEdit.CommandArgument);
                                                    //save query table
                                                    engine.SaveSurfaceItemToQueryTable(_childSurface.recId, _childSurfaceItemId, false);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Non-tabbed or single-group grids are rendered with group id
                                    // 0 in their repeater id, so the lookup must use the same 0.
                                    int _surfaceFieldId = 0;

                                    Repeater rptChildGrid = (Repeater)pnlSurfaceGrid.FindControl("rpt" + _childSurface.name + "Child" + _surfaceFieldId + _surfaceField.surfaceFieldName);
                                    if (rptChildGrid != null && rptChildGrid.Controls.Count > 0 && rptChildGrid.Controls[0].Controls.Count > 0)
                                    {
                                        foreach (RepeaterItem rptItem in rptChildGrid.Items)
                                        {
                                            LinkButton lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");

                                            if (lnkEdit != null)
                                            {
                                                int _childSurfaceItemId = int.Parse(lnkEdit.CommandArgument);
                                                //save query table
                                                engine.SaveSurfaceItemToQueryTable(_childSurface.recId, _childSurfaceItemId, false);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (_options.surfaceGridEditTypeId == (int)PackEnums.SurfaceGridType.popup)
                            {
                                //form grid incomplete controls, but has items
                                ArrayList _childGrpFields = engine.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId",
                                     _childSurface.recId.ToString() + ",1,0," + (int)PackEnums.FieldType.Group, "sequence");

                                // Same group split as the read-only branch, but each repeater
                                // found is handed to SaveSurfaceGrid with the parent item id so
                                // its rows are stored against the parent.
                                if (_childGrpFields.Count > 1 && _options.isTabbed)
                                {
                                    foreach (oSurfaceField _childGrp in _childGrpFields)
                                    {
                                        int _surfaceFieldId = _childGrp.recId;
                                        Repeater rptChildGrid = (Repeater)pnlSurfaceGrid.FindControl("rpt" + _childSurface.name + "Child" + _surfaceFieldId + _surfaceField.surfaceFieldName);
                                        if (rptChildGrid != null && rptChildGrid.Controls.Count > 0 && rptChildGrid.Controls[0].Controls.Count > 0)
                                            SaveSurfaceGrid(rptChildGrid, _childSurface.recId, true, parentSurfaceItemId);
                                    }
                                }
                                else
                                {
                                    // The single-repeater case again uses group id 0 to build the
                                    // control id.
                                    int _surfaceFieldId = 0;

                                    Repeater rptChildGrid = (Repeater)pnlSurfaceGrid.FindControl("rpt" + _childSurface.name + "Child" + _surfaceFieldId + _surfaceField.surfaceFieldName);
                                    if (rptChildGrid != null && rptChildGrid.Controls.Count > 0 && rptChildGrid.Controls[0].Controls.Count > 0)
                                        SaveSurfaceGrid(rptChildGrid, _childSurface.recId, true, parentSurfaceItemId);
                                }
                            }

                            // Rebinding reloads the grid with what was just saved; when the form
                            // is closing the grid will not be shown again, so this step is
                            // skipped.
                            if (!isClosing)
                                BindChildGrid(_childSurface);
                        }
                    }
                }
            }

        }
        catch (Exception ex)
        {
            // Any failure is logged against the current user and sends the browser to /error; the
            // method still returns its flag.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            this.Response.Redirect("/error", false);
        }

        return _success;
    }

    /// <summary>
    /// Does the same child-grid work as SaveChildSurfaceData, but only for relational fields under
    /// one tab. It finds fields of type 1 named tabName, then their child fields of type 2,
    /// narrowed to grpName when one is given. It then takes the active relational fields whose
    /// parent is one of those children.
    /// </summary>
    private bool SaveChildSurfaceDataSpecificTab(int parentSurfaceItemId, bool isClosing, string tabName, string grpName = "")
    {
        bool _success = true;
        try
        {
            //save any grids on the surface
            if (this.SurfaceApp != null)
            {
                // Criteria names and values are paired by position in two comma-separated lists,
                // so the surface id, type 1 and tabName fill surfaceId, surfaceFieldTypeId and
                // surfaceFieldName in that order.
                foreach (oSurfaceField _f in engine.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                     "surfaceId,surfaceFieldTypeId,surfaceFieldName", this.SurfaceApp.recId.ToString() + ",1," + tabName))
                {
                    ArrayList array = new ArrayList();
                    // An empty grpName means every type 2 field under the tab is used; otherwise
                    // only the one whose name equals grpName.
                    if (grpName != string.Empty)
                        array = engine.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,parentId,surfaceFieldName",
                         this.SurfaceApp.recId.ToString() + ",2," + _f.recId + "," + grpName);
                    else
                        array = engine.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,parentId",
                            this.SurfaceApp.recId.ToString() + ",2," + _f.recId);

                    foreach (oSurfaceField _surfaceField in array)
                    {
                        foreach (oSurfaceField _child in engine.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                            "surfaceId,isActive,surfaceFieldTypeId,parentId", this.SurfaceApp.recId.ToString() + ",1," + (int)PackEnums.FieldType.Relational + "," + _surfaceField.recId))
                        {
                            // Panel ids follow the same "pnlSurfaceGrid_" + surface recId + "_" +
                            // field name pattern used by SaveChildSurfaceData, here built from the
                            // relational field found under the group.
                            Panel pnlSurfaceGrid = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + this.SurfaceApp.recId + "_" + _child.surfaceFieldName);
                            if (pnlSurfaceGrid != null)
                            {
                                //this is a child sufrace form grid panel

                                //find the form grid
                                oSurface _childSurface = new oSurface();
                                foreach (oSurface _foundSurface in engine.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", _child.relationalSurface, "", "pal_", false))
                                {
                                    _childSurface = _foundSurface;
                                    break;
                                }

                                // Unlike SaveChildSurfaceData, there is no childSurfaceId filter:
                                // every child surface that was found by name is processed.
                                if (_childSurface.recId > 0)
                                {
                                    oSurfaceGridOptions _options = new oSurfaceGridOptions();

                                    foreach (oSurfaceGridOptions _g in engine.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", _childSurface.recId.ToString(), "", "pal_", false))
                                    {
                                        _options = _g;
                                        break;
                                    }

                                    // Read-only grids only refresh the query table for each listed
                                    // row and never write the grid values.
                                    if (_child.isReadOnly)
                                    {
                                        //display as drop down and save selected value
                                        ArrayList _childGrpFields = engine.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId",
                                            _childSurface.recId.ToString() + ",1,0," + (int)PackEnums.FieldType.Group, "sequence");

                                        // One repeater per top-level group when the child surface
                                        // is tabbed and has more than one group; otherwise a
                                        // single repeater keyed with 0.
                                        if (_childGrpFields.Count > 1 && _options.isTabbed)
                                        {
                                            foreach (oSurfaceField _childGrp in _childGrpFields)
                                            {
                                                int _surfaceFieldId = _childGrp.recId;
                                                // The repeater id is built from the child surface
                                                // name, "Child", the group id and the relational
                                                // field name, matching the ids used when the grid
                                                // was rendered.
                                                Repeater rptChildGrid = (Repeater)pnlSurfaceGrid.FindControl("rpt" + _childSurface.name + "Child" + _surfaceFieldId + _child.surfaceFieldName);
                                                if (rptChildGrid != null && rptChildGrid.Controls.Count > 0 && rptChildGrid.Controls[0].Controls.Count > 0)
                                                {
                                                    foreach (RepeaterItem rptItem in rptChildGrid.Items)
                                                    {
                                                        LinkButton lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");

                                                        if (lnkEdit != null)
                                                        {
                                                            // The row's recId comes from its edit button's
                                                            // CommandArgument; a missing button skips the row,
                                                            // and a non-numeric value throws into the catch.
                                                            int _childSurfaceItemId = int.Parse(lnkEdit.CommandArgument);
                                                            //save query table
                                                            engine.SaveSurfaceItemToQueryTable(_childSurface.recId, _childSurfaceItemId, false);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The single-repeater layout is rendered with group id
                                            // 0, so the lookup uses 0 too.
                                            int _surfaceFieldId = 0;

                                            Repeater rptChildGrid = (Repeater)pnlSurfaceGrid.FindControl("rpt" + _childSurface.name + "Child" + _surfaceFieldId + _child.surfaceFieldName);
                                            if (rptChildGrid != null && rptChildGrid.Controls.Count > 0 && rptChildGrid.Controls[0].Controls.Count > 0)
                                            {
                                                foreach (RepeaterItem rptItem in rptChildGrid.Items)
                                                {
                                                    LinkButton lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");

                                                    if (lnkEdit != null)
                                                    {
                                                        int _childSurfaceItemId = int.Parse(lnkEdit.CommandArgument);
                                                        //save query table
                                                        engine.SaveSurfaceItemToQueryTable(_childSurface.recId, _childSurfaceItemId, false);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (_options.surfaceGridEditTypeId == (int)PackEnums.SurfaceGridType.popup)
                                    {
                                        //form grid incomplete controls, but has items
                                        ArrayList _childGrpFields = engine.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId",
                                             _childSurface.recId.ToString() + ",1,0," + (int)PackEnums.FieldType.Group, "sequence");

                                        // Same group split as above; each repeater found is saved
                                        // through SaveSurfaceGrid with the parent item id.
                                        if (_childGrpFields.Count > 1 && _options.isTabbed)
                                        {
                                            foreach (oSurfaceField _childGrp in _childGrpFields)
                                            {
                                                int _surfaceFieldId = _childGrp.recId;
                                                Repeater rptChildGrid = (Repeater)pnlSurfaceGrid.FindControl("rpt" + _childSurface.name + "Child" + _surfaceFieldId + _child.surfaceFieldName);
                                                if (rptChildGrid != null && rptChildGrid.Controls.Count > 0 && rptChildGrid.Controls[0].Controls.Count > 0)
                                                    SaveSurfaceGrid(rptChildGrid, _childSurface.recId, true, parentSurfaceItemId);
                                            }
                                        }
                                        else
                                        {
                                            int _surfaceFieldId = 0;

                                            Repeater rptChildGrid = (Repeater)pnlSurfaceGrid.FindControl("rpt" + _childSurface.name + "Child" + _surfaceFieldId + _child.surfaceFieldName);
                                            if (rptChildGrid != null && rptChildGrid.Controls.Count > 0 && rptChildGrid.Controls[0].Controls.Count > 0)
                                                SaveSurfaceGrid(rptChildGrid, _childSurface.recId, true, parentSurfaceItemId);
                                        }
                                    }

                                    // The grid is rebound to show the saved rows unless the form
                                    // is closing.
                                    if (!isClosing) BindChildGrid(_childSurface);
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Failures are logged and redirect to /error with endResponse false, so the return
            // still happens.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            this.Response.Redirect("/error", false);
        }

        return _success;
    }

    /// <summary>
    /// Saves the form and returns true once the item row itself has been stored, even if later
    /// steps throw. draft stores the item as inactive and skips the query table and child grid
    /// steps. isClosing skips rebinding child grids. OnlyCurrentTab with grpName limits child grid
    /// saving to the active tab and, optionally, one group.
    /// </summary>
    private bool PerformSave(bool finish = false, bool draft = false, bool isClosing = false, bool OnlyCurrentTab = false, string grpName = "")
    {
        bool itemSaved = false;
        bool _bubbleParent = false;
        oSurfaceItem _item = new oSurfaceItem();
        oUser _user = new oUser();
        ArrayList _surfaceData = new ArrayList();

        try
        {
            // Without a "user" session entry an empty oUser is used, so its recId is what gets
            // written to createdBy, updatedBy and the notes.
            if (xUtils.verifySession("user"))
                _user = (oUser)Session["user"];

            if (this.SurfaceApp != null)
            {
                // The item is updated when SurfaceAppItem exists with a positive recId and the
                // form is not a clone; a clone or a new item goes down the create branch and gets
                // a new row.
                oSurface _surface = this.SurfaceApp;

                //check state
                if (this.SurfaceAppItem != null && this.SurfaceAppItem.recId > 0 && !this.IsClone)
                {
                    //update
                    _item = this.SurfaceAppItem;

                    _item.dateUpdated = DateTime.Now;
                    _item.updatedBy = _user.recId;
                    // A draft is kept inactive; any other save marks the item active.
                    _item.isActive = draft ? false : true;
                    _item.isDeleted = false;

                    bool success = false;

                    // Published surfaces save through SaveSurfaceFormCustom, which does not
                    // receive _surfaceData. The list stays empty and the field data update below
                    // is skipped.
                    if (this.SurfaceApp.isPublished)
                        success = SaveSurfaceFormCustom(ref _item, ref _bubbleParent);
                    else
                        success = SaveSurfaceForm(ref _item, ref _surfaceData, ref _bubbleParent);

                    // The item row is only updated when the form values were accepted; on failure
                    // itemSaved stays false and no note is written.
                    if (success)
                    {
                        //update
                        if (engine.UpdateTyped("recId", _item.recId.ToString(), typeof(oSurfaceItem), _item, "pal_", false))
                        {
                            //save surface data
                            if (_surfaceData.Count > 0)
                                engine.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), _surfaceData, "pal_", false);
                            //end save surface data

                            this.SurfaceAppItem = _item;
                            // The stored id is used below as the note's entityId.
                            this.SurfaceAppItemId = _item.recId;
                            //show result
                            itemSaved = true;
                            // itemSaved is set just above this line; the label text is what the
                            // page shows for a successful update.
                            lblResult.Text = "your item was updated successfully.";

                            // On finish, the "newItem" marker left by a create suppresses one edit
                            // note and is then removed. So the first finish after creating an item
                            // logs only the creation, and later finishes log an edit note.
                            if (finish)
                            {
                                if (!xUtils.verifySession("newItem")
                                    || Session["newItem"].ToString() != "saved")
                                {
                                    // The note records the name of the first active field of type
                                    // Logo on the surface; when there is none, fieldName stays
                                    // empty.
                                    string fieldName = "";
                                    foreach (oSurfaceField surfaceField in engine.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", this.SurfaceApp.recId.ToString() + "," + (int)PackEnums.FieldType.Logo + ",1", "", "pal_", false))
                                    {
                                        fieldName = surfaceField.surfaceFieldName;
                                        break;
                                    }
                                    //save note
                                    oNote _note = new oNote();
                                    _note.moduleId = (int)PackEnums.Module.surface;
                                    _note.typeId = (int)PackEnums.NoteType.updated;
                                    _note.entityId = this.SurfaceAppItemId;
                                    _note.title = "Surface Item Details Edited";
                                    _note.caption = "The surface item details were edited.";
                                    _note.dateSaved = DateTime.Now;
                                    _note.userIdSaved = _user.recId;
                                    _note.isActive = true;
                                    _note.fieldName = fieldName;
                                    // SaveTyped returns the new note id, which is kept on the note
                                    // object.
                                    _note.recId = engine.SaveTyped("recId", typeof(oNote), _note, "pal_", false);


                                  }
                                else
                                    xUtils.disposeSession("newItem");
                            }
                        }
                    }
                }
                else
                {
                    //save
                    _item.surfaceId = _surface.recId;
                    // A new item follows the same draft rule: inactive for drafts, active
                    // otherwise.
                    _item.isActive = draft ? false : true;
                    _item.isDeleted = false;
                    _item.dateCreated = DateTime.Now;
                    _item.createdBy = _user.recId;

                    bool success = false;

                    // A published surface needs an item id before its values can be stored, so the
                    // item row is inserted and the controls refreshed first. Only then does
                    // SaveSurfaceFormCustom run. The row therefore exists whatever that call
                    // returns.
                    if (this.SurfaceApp.isPublished)//no save, needs id to be saved to update values
                    {
                        _item.recId = engine.SaveTyped("recId", typeof(oSurfaceItem), _item, "pal_", false);
                        RefreshControls(_item);
                        success = SaveSurfaceFormCustom(ref _item, ref _bubbleParent);
                    }
                    else
                        success = SaveSurfaceForm(ref _item, ref _surfaceData, ref _bubbleParent);

                    // For unpublished surfaces the item row is only inserted after SaveSurfaceForm
                    // succeeds, and RefreshControls runs after that insert.
                    if (success)
                    {
                        if (!this.SurfaceApp.isPublished)
                            _item.recId = engine.SaveTyped("recId", typeof(oSurfaceItem), _item, "pal_", false);

                        // A positive recId means the insert returned an id; without it nothing is
                        // linked, no note is written and itemSaved stays false.
                        if (_item.recId > 0)
                        {
                            if (!this.SurfaceApp.isPublished)
                                RefreshControls(_item);

                            //save surface data
                            if (_surfaceData.Count > 0)
                            {
                                // Field data rows were built before the item had an id, so each
                                // gets the new recId before the collection is inserted.
                                foreach (oSurfaceFieldData _data in _surfaceData)
                                    _data.surfaceItemId = _item.recId;

                                engine.SaveTypedCollection("recId", typeof(oSurfaceFieldData), _surfaceData, "pal_", false);
                            }
                            //end save surface data

                            itemSaved = true;
                            this.SurfaceAppItem = _item;
                            this.SurfaceAppItemId = _item.recId;
                            //show result
                            lblResult.Text = "your item was created successfully.";
                            

                            // Images uploaded before the item existed are moved into a folder
                            // named after the new item id. The value of their field data is then
                            // updated to point at the new location.
                            if (xUtils.verifySession("SurfaceItemImagesNotLinked"))
                            {
                                string _imgPath = string.Empty;
                                string _fileMove = string.Empty;
                                string _imgName = string.Empty;
                                string _fieldId = string.Empty;
                                // Entries are separated by ';' and each must hold path, file name
                                // and field id separated by '|'; an entry with fewer parts throws
                                // into the catch.
                                foreach (string _imageEntry in Session["SurfaceItemImagesNotLinked"].ToString().Split(';'))
                                {
                                    _imgPath = _imageEntry.Split('|')[0];
                                    _imgName = _imageEntry.Split('|')[1];
                                    _fieldId = _imageEntry.Split('|')[2];

                                    _fileMove = _imgPath.Substring(0, _imgPath.LastIndexOf("\\") - 1) + _item.recId + "\\";
                                    xUtils.validateFolder(_fileMove);
                                    
                                    // The file must exist at its old path; File.Move throws if it
                                    // is missing or the target name already exists.
                                    File.Move(_imgPath + _imgName, _fileMove + _imgName);

                                    //set new values
                                    foreach (oSurfaceFieldData _image in engine.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", _item.recId + "," + _fieldId))
                                    {
                                        // The stored value is the item id, a slash and the file
                                        // name; for example, item 57 and "scan.png" give
                                        // "57/scan.png".
                                        _image.surfaceFieldValueChar = _item.recId + "/" + _imgName;
                                        engine.UpdateTyped("recId", _image.recId.ToString(), typeof(oSurfaceFieldData), _image, "pal_", false);
                                    }
                                }    

                                // The session list is removed only after every image has been
                                // moved, so a failure part way leaves it in place.
                                xUtils.disposeSession("SurfaceItemImagesNotLinked");
                            }

                            // Diagnosis and booking records created before the item existed are
                            // attached to the new item id here, only on the create path.
                            if (xUtils.verifySession("PatientDiagnosisItemsNotLinked"))
                            {
                                //link diagnosis items to newly created surfaceItem
                                foreach (oMedicalPatientDiagnosis _diagnosis in (ArrayList)Session["PatientDiagnosisItemsNotLinked"])
                                {
                                    _diagnosis.surfaceItemId = _item.recId;
                                    engine.UpdateTyped("recId", _diagnosis.recId.ToString(), typeof(oMedicalPatientDiagnosis), _diagnosis, "pal_", false);
                                }
                            }

                            if (xUtils.verifySession("PatientBookingItemsNotLinked"))
                            {
                                //link booking items to newly created surfaceItem
                                foreach (oMedicalPatientProcedureBooking _booking in (ArrayList)Session["PatientBookingItemsNotLinked"])
                                {
                                    _booking.surfaceItemId = _item.recId;
                                    engine.UpdateTyped("recId", _booking.recId.ToString(), typeof(oMedicalPatientProcedureBooking), _booking, "pal_", false);
                                }
                            }

                            // As on update, the note takes the name of the first active Logo
                            // field, or an empty string.
                            string fieldName = "";
                            foreach (oSurfaceField surfaceField in engine.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", this.SurfaceApp.recId.ToString() + "," + (int)PackEnums.FieldType.Logo + ",1", "", "pal_", false))
                            {
                                fieldName = surfaceField.surfaceFieldName;
                                break;
                            }
                            //save note
                            oNote _note = new oNote();
                            _note.moduleId = (int)PackEnums.Module.surface;
                            _note.typeId = (int)PackEnums.NoteType.saved;
                            _note.entityId = this.SurfaceAppItemId;
                            _note.title = "Surface Item Created";
                            _note.caption = "A new surface item was created.";
                            _note.dateSaved = DateTime.Now;
                            _note.userIdSaved = _user.recId;
                            _note.isActive = true;
                            _note.fieldName = fieldName;
                            _note.recId = engine.SaveTyped("recId", typeof(oNote), _note, "pal_", false);

                            //set sessions
                            Session["newItem"] = "saved";

                            // When the form save asked for it and this form sits under a parent
                            // item, a "SaveParentSurfaceItem" command carrying the parent id is
                            // bubbled up so the containing control can save the parent.
                            if (_bubbleParent && base.ParentSurfaceItemId > 0)
                            {
                                CommandEventArgs pArgs = new CommandEventArgs("SaveParentSurfaceItem", base.ParentSurfaceItemId);
                                this.RaiseBubbleEvent(null, pArgs);
                            }
                        }
                    }

                    // Both pending lists are removed on every create attempt, including failed
                    // ones, so they are never linked to a later item.
                    xUtils.disposeSession("PatientDiagnosisItemsNotLinked");
                    xUtils.disposeSession("PatientBookingItemsNotLinked");
                }

                //link image items to newly created surfaceItem
                if (_item.recId > 0 && xUtils.verifySession("ImageMapItemsNotLinked"))
                {
                    // This runs on both paths, with the existing id on update or the new id on
                    // create; each image map is attached and set active.
                    foreach (oImageMap _image in (ArrayList)Session["ImageMapItemsNotLinked"])
                    {
                        _image.surfaceItemId = _item.recId;
                        _image.isActive = true;
                        engine.UpdateTyped("recId", _image.recId.ToString(), typeof(oImageMap), _image, "pal_", false);
                    }
                }
                // The pending image map list is removed even when no item id exists, so unsaved
                // entries are dropped.
                xUtils.disposeSession("ImageMapItemsNotLinked");

                // Complaint records are linked the same way, with the same rule of always clearing
                // the list afterwards.
                if (_item.recId > 0 && xUtils.verifySession("PatientComplaintItemsNotLinked"))
                {
                    foreach (oMedicalPatientComplaints _complaint in (ArrayList)Session["PatientComplaintItemsNotLinked"])
                    {
                        _complaint.surfaceItemId = _item.recId;
                        engine.UpdateTyped("recId", _complaint.recId.ToString(), typeof(oMedicalPatientComplaints), _complaint, "pal_", false);
                    }
                }
                xUtils.disposeSession("PatientComplaintItemsNotLinked");

                //surface save custom action
                if (itemSaved && this.SurfaceApp.surfaceActionId > 0)
                {
                    foreach (oSurfaceAction _action in engine.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", this.SurfaceApp.surfaceActionId.ToString(), "", "pal_", false))
                    {
                        if (_action.action == "Surface Save")
                        {
                            // Three app settings are passed to the action; a non-empty return
                            // value is put in session under "SaveSurfaceActionRedirect".
                            var feedback = framework_business.xSurfaceCustomAction.SurfaceSave(this.SurfaceApp, this.SurfaceAppItem, _user.recId, ConfigurationManager.AppSettings["WebAddy"], ConfigurationManager.AppSettings["admin"], ConfigurationManager.AppSettings["from"]);
                            if (feedback != string.Empty)
                                Session["SaveSurfaceActionRedirect"] = feedback;
                        }
                    }
                }

                //set surface code to used
                if (xUtils.verifySession("surfaceCodeUsed"))
                {
                    // Every active code record of the current user is updated, whether or not this
                    // save succeeded.
                    foreach (oSurfaceItemCode _code in engine.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItemCode), "userId,status", _user.recId.ToString() + ",Active", "", "pal_", false))
                    {
                        int _lastCode = _code.lastUsed;
                        // The session value loses its first character before parsing; for example,
                        // "A42" gives 42. TryParse overwrites _lastCode, with 0 when the rest is
                        // not a number.
                        int.TryParse(Session["surfaceCodeUsed"].ToString().Substring(1), out _lastCode);
                        _code.lastUsed = _lastCode;
                        engine.UpdateTyped("recId", _code.recId.ToString(), typeof(oSurfaceItemCode), _code, "pal_", false);
                    }
                }

                // The patient type is set on every call that reaches this point, whether or not
                // the item was saved.
                SetPatientType("PatientType_PatientType_PatientType");

                // Everything below runs only for a successful non-draft save.
                if (itemSaved && !draft)
                {

                    //save query table
                    if (!this.SurfaceApp.isPublished)
                        engine.SaveSurfaceItemToQueryTable(_item.surfaceId, _item.recId, false);//no draft

                    // The tab name is the text after the last "_f" in the active tab panel id; for
                    // example, "tabMain_fHistory" gives "History". An id with no "_f", or with
                    // "_f" only at the start, is used as it is.
                    string _tabName = this.ActiveTabPanel;
                    if (_tabName.Length > 0 && _tabName.LastIndexOf("_f") > 0)
                        _tabName = _tabName.Substring(_tabName.LastIndexOf("_f") + 2);

                    //save any child surfaces
                    if (OnlyCurrentTab) //save to only the specified tab
                        SaveChildSurfaceDataSpecificTab(_item.recId, isClosing, _tabName, grpName);
                    else
                        SaveChildSurfaceData(_item.recId, isClosing); //save to all tabs

                    //update surface action
                    UpdateSurfaceActionFields(_item);

                    //save query table
                    if (!this.SurfaceApp.isPublished)
                        engine.SaveSurfaceItemToQueryTable(_item.surfaceId, _item.recId, true);//use draft
                }
            }
        }
        catch (Exception ex)
        {
            // The save flag is returned as it stood when the exception occurred, so it can be true
            // if the failure came after the item was stored.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            this.Response.Redirect("/error", false);
        }


        return itemSaved;
    }
      
    /// <summary>
    /// Writes bulk field values to an existing item. SaveBulkUpdate fills the field data list; then
    /// the item and every row in the list are updated, the query table is rebuilt and an edit note
    /// is written. The item is always set active and not deleted, so a draft item becomes active.
    /// </summary>
    private bool PerformBulkUpdate(oSurfaceItem item, ArrayList bulkFields)
    {
        bool itemSaved = false;
        try
        {
            // The user comes from handler.ReturnUser rather than from session, unlike PerformSave.
            oUser _user = handler.ReturnUser();

            item.dateUpdated = DateTime.Now;
            item.updatedBy = _user.recId;
            item.isActive = true;
            item.isDeleted = false;
            ArrayList _surfaceData = new ArrayList();
            // Nothing is written when SaveBulkUpdate returns false, and the method returns false.
            if (SaveBulkUpdate(item, bulkFields, ref _surfaceData))
            {
                //update
                if (engine.UpdateTyped("recId", item.recId.ToString(), typeof(oSurfaceItem), item, "pal_", false))
                {
                    // The field data update is not guarded by a count check here, unlike in
                    // PerformSave.
                    engine.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), _surfaceData, "pal_", false);
                    //save query table
                    engine.SaveSurfaceItemToQueryTable(item.surfaceId, item.recId, false);//no draft
                    itemSaved = true;

                    // The note's field name is taken from this.SurfaceApp, so SurfaceApp must be
                    // set before a bulk update; a null SurfaceApp throws into the catch.
                    string fieldName = "";
                    foreach (oSurfaceField surfaceField in engine.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", this.SurfaceApp.recId.ToString() + "," + (int)PackEnums.FieldType.Logo + ",1", "", "pal_", false))
                    {
                        fieldName = surfaceField.surfaceFieldName;
                        break;
                    }
                    //save note
                    oNote _note = new oNote();
                    _note.moduleId = (int)PackEnums.Module.surface;
                    _note.typeId = (int)PackEnums.NoteType.updated;
                    // The note points at the item passed in, not at SurfaceAppItemId.
                    _note.entityId = item.recId;
                    _note.title = "Surface Item Details Edited";
                    _note.caption = "The surface item details were edited.";
                    _note.dateSaved = DateTime.Now;
                    _note.userIdSaved = _user.recId;
                    _note.isActive = true;
                    _note.fieldName = fieldName;
                    _note.recId = engine.SaveTyped("recId", typeof(oNote), _note, "pal_", false);
                    //end save note
                }
            }
        }
        catch (Exception ex)
        {
            // Failures are logged and redirect to /error with endResponse false; the returned flag
            // shows whether the item row had been updated.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            this.Response.Redirect("/error", false);
        }

        return itemSaved;
    }

    #endregion Surface
}
