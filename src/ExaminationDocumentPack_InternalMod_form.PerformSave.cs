/*
 * Saves a surface item (a record built from configurable fields) from this form and links the data
 * around it. PerformSave is the entry point: it updates the current item or creates a new one
 * through SaveSurfaceFormCustom or SaveSurfaceForm, writes audit notes, and ties records captured
 * before the item had an id to it through session lists. It then runs any configured save action
 * and, unless saving a draft, saves child grids with SaveChildSurfaceData or
 * SaveChildSurfaceDataSpecificTab. Those two methods find each child grid's panel and repeaters by
 * composed control IDs and either refresh query-table rows or call SaveSurfaceGrid.
 * PerformBulkUpdate applies a field subset to one existing item. Every method catches its own
 * exceptions, logs them and queues a redirect to /error.
 */
using System;
using System.IO;
using System.Web.UI.WebControls;
using System.Configuration;
using framework_business;
using framework_library;
using System.Collections;
using System.Reflection;
using System.Text.RegularExpressions;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : framework_business.ISurfaceBase
{
    /// <summary>
    /// Takes a row out of edit mode after it is saved, but only when the row's edit link points at
    /// the item being saved. The surfaceData list is passed through by reference so that SetRowMode
    /// can add to it.
    /// </summary>
    private void SaveSurfaceRow(ref oSurfaceItem _surfaceItem, ref ArrayList surfaceData, RepeaterItem rptItem)
    {
        try
        {
            ArrayList listFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence", "pal_");

            LinkButton lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");
            LinkButton lnkSaveRow = (LinkButton)rptItem.FindControl("lnkSaveRow");

            // The edit link's CommandArgument carries the row's item recId. A non-numeric argument
            // makes int.Parse throw, and the catch below handles it. When the ids differ, the row
            // is left as it is.
            if ((int.Parse(lnkEdit.CommandArgument)) == _surfaceItem.recId)
                SetRowMode(rptItem, _surfaceItem, false, ref surfaceData);
        }
        catch (Exception ex)
        {
            // Redirect with endResponse false does not stop the thread, so control leaves the
            // method normally after the redirect is queued.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, this.Session["user"], true);
            this.Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Saves every child grid placed on this surface as a custom-control field, or only the one
    /// whose child surface recId equals childSurfaceId when that argument is non-zero. Read-only
    /// grids only refresh the query table for each listed item. Editable grids go through
    /// SaveSurfaceGrid with parentSurfaceItemId. Unless isClosing is set, each processed grid is
    /// rebound afterwards.
    /// </summary>
    private bool SaveChildSurfaceData(int parentSurfaceItemId, bool isClosing, int childSurfaceId = 0)
    {
        Boolean returnBool = true;

        try
        {
            if (SurfaceApp != null)
            {
                #region save child readonly and child grids and child grids options
                // Criteria are passed as a comma-joined list of column names plus a comma-joined
                // list of values matched by position. Calling GetHashCode on the enum member gives
                // its underlying integer, so the filter reads surfaceId = app id, isActive = 1,
                // surfaceFieldTypeId = CustomControl.
                foreach (oSurfaceField foundField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + ",1," + framework_business.pNums.FieldType.CustomControl.GetHashCode(), "", "pal_"))
                {
                    // Grid panels follow the ID pattern pnlSurfaceGrid_{appRecId}_{fieldName}.
                    // Fields with no rendered panel are skipped.
                    Panel pnl = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + SurfaceApp.recId + "_" + foundField.surfaceFieldName);

                    if (pnl != null)
                    {
                        oSurface _surface = new oSurface();
                        // The field's relationalSurface holds the child surface's name. Only the
                        // first match is used. With no match, _surface stays a fresh oSurface.
                        foreach (oSurface s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", foundField.relationalSurface, "", "pal_"))
                        {
                            _surface = s;
                            break;
                        }

                        // && binds tighter than ||, so this reads as (surface found and no filter
                        // given) or (surface recId equals the filter).
                        if (_surface.recId > 0 && childSurfaceId == 0 || _surface.recId == childSurfaceId)
                        {
                            oSurfaceGridOptions _surfaceGridOption = new oSurfaceGridOptions();
                            // Only the first grid-options row of the child surface is used.
                            // Without one, a default oSurfaceGridOptions decides the branches
                            // below.
                            foreach (oSurfaceGridOptions option in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", _surface.recId.ToString(), "", "pal_"))
                            {
                                _surfaceGridOption = option;
                                break;
                            }

                            // Read-only grids have no edits to save. Only the query-table rows of
                            // their listed items are refreshed.
                            if (foundField.isReadOnly)
                            {
                                //save readonly grids
                                ArrayList _surfaceItems = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", _surface.recId + ",1,0," + framework_business.pNums.FieldType.Tab.GetHashCode(), "sequence", "pal_");
                                // The query returns the child surface's active top-level tabs
                                // (parentId 0) ordered by sequence. A tabbed grid with more than
                                // one tab renders one repeater per tab; otherwise a single
                                // repeater uses tab id 0.
                                if (_surfaceItems.Count > 1 && _surfaceGridOption.isTabbed)
                                {
                                    foreach (oSurfaceField sf in _surfaceItems)
                                    {
                                        int sfId = sf.recId;
                                        // Repeater IDs are built as
                                        // rpt{surfaceName}Child{tabRecId}{fieldName}. For example,
                                        // surface "Visit", tab 7 and field "Notes" give
                                        // "rptVisitChild7Notes".
                                        Repeater rpt = (Repeater)pnl.FindControl("rpt" + _surface.name + "Child" + sfId + foundField.surfaceFieldName);

                                        if (rpt != null)
                                        {
                                            // Controls[0] is indexed only after the count check.
                                            // Its own child count tells whether the repeater
                                            // rendered any content, and only such repeaters are
                                            // processed.
                                            if (rpt.Controls.Count > 0)
                                            {
                                                if (rpt.Controls[0].Controls.Count > 0)
                                                {
                                                    foreach (RepeaterItem item in rpt.Items)
                                                    {
                                                        LinkButton lnkEdit = (LinkButton)item.FindControl("lnkEdit");
                                                        if (lnkEdit != null)
                                                        {
                                                            // Each row's lnkEdit CommandArgument is the child
                                                            // item's recId. That item's query-table row is
                                                            // refreshed under the child surface's id.
                                                            int lnkEditSurfaceItemId = int.Parse(lnkEdit.CommandArgument);
                                                            xData.SaveSurfaceItemToQueryTable(_surface.recId, lnkEditSurfaceItemId);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // In the untabbed layout the single repeater's ID carries 0
                                    // where a tab id would go.
                                    int sfId = 0;
                                    Repeater rpt = (Repeater)pnl.FindControl("rpt" + _surface.name + "Child" + sfId + foundField.surfaceFieldName);

                                    if (rpt != null)
                                    {
                                        if (rpt.Controls.Count > 0)
                                        {
                                            if (rpt.Controls[0].Controls.Count > 0)
                                            {
                                                foreach (RepeaterItem item in rpt.Items)
                                                {
                                                    LinkButton lnkEdit = (LinkButton)item.FindControl("lnkEdit");
                                                    if (lnkEdit != null)
                                                    {
                                                        int lnkEditSurfaceItemId = int.Parse(lnkEdit.CommandArgument);
                                                        xData.SaveSurfaceItemToQueryTable(_surface.recId, lnkEditSurfaceItemId);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //save tabbed grids
                                if (_surfaceGridOption.surfaceGridEditTypeId == framework_business.pNums.GridEditType.SurfaceGrid.GetHashCode())
                                {
                                    // Editable grids are saved only when their edit type is
                                    // SurfaceGrid. Grids with any other edit type fall through
                                    // without being saved here, though they are still rebound
                                    // below.
                                    ArrayList _surfaceItems = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", _surface.recId + ",1,0," + framework_business.pNums.FieldType.Tab.GetHashCode(), "sequence", "pal_");
                                    if (_surfaceItems.Count > 1 && _surfaceGridOption.isTabbed)
                                    {
                                        foreach (oSurfaceField sf in _surfaceItems)
                                        {
                                            int sfId = sf.recId;
                                            Repeater rpt = (Repeater)pnl.FindControl("rpt" + _surface.name + "Child" + sfId + foundField.surfaceFieldName);

                                            if (rpt != null)
                                            {
                                                // As in the read-only branch, the same existence and
                                                // content checks come before SaveSurfaceGrid
                                                // receives the repeater and the parent item id that
                                                // links new child rows.
                                                if (rpt.Controls.Count > 0)
                                                {
                                                    if (rpt.Controls[0].Controls.Count > 0)
                                                        SaveSurfaceGrid(rpt, _surface.recId, parentSurfaceItemId: parentSurfaceItemId);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        int sfId = 0;
                                        Repeater rpt = (Repeater)pnl.FindControl("rpt" + _surface.name + "Child" + sfId + foundField.surfaceFieldName);

                                        if (rpt != null)
                                        {
                                            if (rpt.Controls.Count > 0)
                                            {
                                                if (rpt.Controls[0].Controls.Count > 0)
                                                    SaveSurfaceGrid(rpt, _surface.recId, parentSurfaceItemId: parentSurfaceItemId);
                                            }
                                        }
                                    }
                                }
                            }

                            // While closing, the grid is not rebound. This skips reloading a view
                            // that is about to go away.
                            if (!isClosing)
                                this.BindChildGrid(_surface);
                        }
                    }
                }
                #endregion
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, this.Session["user"], true);
            this.Response.Redirect("/error", false);
        }

        // The result is true on every path, including after an exception has been handled.
        return returnBool;
    }
    /// <summary>
    /// Does the same child-grid save as SaveChildSurfaceData, but only for grids inside groups of
    /// one tab. The tab is matched by field name, and grpName, if given, narrows it to one group.
    /// </summary>
    private bool SaveChildSurfaceDataSpecificTab(int parentSurfaceItemId, bool isClosing, string tabName, string grpName = "")
    {
        Boolean returnBool = true;

        try
        {
            if (SurfaceApp != null)
            {
                #region references to other surfaces
                // The value list sets surfaceFieldTypeId to the literal 1 and matches tabName
                // against surfaceFieldName. No isActive filter is applied at this level.
                foreach (oSurfaceField foundField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,surfaceFieldName", SurfaceApp.recId + ",1," + tabName, "", "pal_"))
                {
                    ArrayList fields = new ArrayList();
                    // With grpName, only the group field of that name under this tab is taken.
                    // Without it, every group whose parentId is the tab's recId is taken.
                    if (grpName != string.Empty)
                        fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,parentId,surfaceFieldName",
                            SurfaceApp.recId + ","
                            + framework_business.pNums.FieldType.Group.GetHashCode() + ","
                            + foundField.recId + ","
                            + grpName, "", "pal_");
                    else
                        fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,parentId",
                            SurfaceApp.recId + ","
                            + framework_business.pNums.FieldType.Group.GetHashCode() + ","
                            + foundField.recId, "", "pal_");
                    foreach (oSurfaceField foundGroupField in fields)
                    {
                        // Within each group, the active custom-control fields whose parentId is
                        // the group are the child grids. They are looked up on the same panel-ID
                        // pattern as in SaveChildSurfaceData.
                        foreach (oSurfaceField foundChildSurfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId,parentId", SurfaceApp.recId + ",1," + framework_business.pNums.FieldType.CustomControl.GetHashCode() + "," + foundGroupField.recId, "", "pal_"))
                        {
                            Panel pnl = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + SurfaceApp.recId + "_" + foundChildSurfaceField.surfaceFieldName);

                            if (pnl != null)
                            {
                                oSurface _surface = new oSurface();
                                foreach (oSurface s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", foundChildSurfaceField.relationalSurface, "", "pal_"))
                                {
                                    _surface = s;
                                    break;
                                }

                                // There is no child-surface filter here, so any grid whose
                                // relational surface exists by name is saved.
                                if (_surface.recId > 0)
                                {
                                    oSurfaceGridOptions _surfaceGridOption = new oSurfaceGridOptions();
                                    foreach (oSurfaceGridOptions option in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", _surface.recId.ToString(), "", "pal_"))
                                    {
                                        _surfaceGridOption = option;
                                        break;
                                    }

                                    // The read-only and editable handling below matches
                                    // SaveChildSurfaceData field for field, with
                                    // foundChildSurfaceField supplying the name that the repeater
                                    // IDs end in.
                                    if (foundChildSurfaceField.isReadOnly)
                                    {
                                        //save readonly grids
                                        ArrayList _surfaceItems = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", _surface.recId + ",1,0," + framework_business.pNums.FieldType.Tab.GetHashCode(), "sequence", "pal_");
                                        if (_surfaceItems.Count > 1 && _surfaceGridOption.isTabbed)
                                        {
                                            foreach (oSurfaceField sf in _surfaceItems)
                                            {
                                                int sfId = sf.recId;
                                                Repeater rpt = (Repeater)pnl.FindControl("rpt" + _surface.name + "Child" + sfId + foundChildSurfaceField.surfaceFieldName);

                                                if (rpt != null)
                                                {
                                                    if (rpt.Controls.Count > 0)
                                                    {
                                                        if (rpt.Controls[0].Controls.Count > 0)
                                                        {
                                                            foreach (RepeaterItem item in rpt.Items)
                                                            {
                                                                LinkButton lnkEdit = (LinkButton)item.FindControl("lnkEdit");
                                                                if (lnkEdit != null)
                                                                {
                                                                    int lnkEditSurfaceItemId = int.Parse(lnkEdit.CommandArgument);
                                                                    xData.SaveSurfaceItemToQueryTable(_surface.recId, lnkEditSurfaceItemId);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            int sfId = 0;
                                            Repeater rpt = (Repeater)pnl.FindControl("rpt" + _surface.name + "Child" + sfId + foundChildSurfaceField.surfaceFieldName);

                                            if (rpt != null)
                                            {
                                                if (rpt.Controls.Count > 0)
                                                {
                                                    if (rpt.Controls[0].Controls.Count > 0)
                                                    {
                                                        foreach (RepeaterItem item in rpt.Items)
                                                        {
                                                            LinkButton lnkEdit = (LinkButton)item.FindControl("lnkEdit");
                                                            if (lnkEdit != null)
                                                            {
                                                                int lnkEditSurfaceItemId = int.Parse(lnkEdit.CommandArgument);
                                                                xData.SaveSurfaceItemToQueryTable(_surface.recId, lnkEditSurfaceItemId);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //save tabbed grids
                                        if (_surfaceGridOption.surfaceGridEditTypeId == framework_business.pNums.GridEditType.SurfaceGrid.GetHashCode())
                                        {
                                            ArrayList _surfaceItems = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", _surface.recId + ",1,0," + framework_business.pNums.FieldType.Tab.GetHashCode(), "sequence", "pal_");
                                            if (_surfaceItems.Count > 1 && _surfaceGridOption.isTabbed)
                                            {
                                                foreach (oSurfaceField sf in _surfaceItems)
                                                {
                                                    int sfId = sf.recId;
                                                    Repeater rpt = (Repeater)pnl.FindControl("rpt" + _surface.name + "Child" + sfId + foundChildSurfaceField.surfaceFieldName);

                                                    if (rpt != null)
                                                    {
                                                        if (rpt.Controls.Count > 0)
                                                        {
                                                            if (rpt.Controls[0].Controls.Count > 0)
                                                                SaveSurfaceGrid(rpt, _surface.recId, parentSurfaceItemId: parentSurfaceItemId);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                int sfId = 0;
                                                Repeater rpt = (Repeater)pnl.FindControl("rpt" + _surface.name + "Child" + sfId + foundChildSurfaceField.surfaceFieldName);

                                                if (rpt != null)
                                                {
                                                    if (rpt.Controls.Count > 0)
                                                    {
                                                        if (rpt.Controls[0].Controls.Count > 0)
                                                            SaveSurfaceGrid(rpt, _surface.recId, parentSurfaceItemId: parentSurfaceItemId);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Rebinding is skipped while closing, as in
                                    // SaveChildSurfaceData.
                                    if (!isClosing)
                                        this.BindChildGrid(_surface);
                                }
                            }
                        }
                    }
                }
                #endregion
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, this.Session["user"], true);
            this.Response.Redirect("/error", false);
        }

        // Always true, as in SaveChildSurfaceData.
        return returnBool;
    }
    /// <summary>
    /// Saves the form's item and returns whether the main item row was written. A draft is stored
    /// with isActive false and skips child saving. finish adds an edit note on updates. isClosing
    /// stops child grids from rebinding. OnlyCurrentTab with grpName limits child saving to the
    /// active tab.
    /// </summary>
    private bool PerformSave(bool finish = false, bool draft = false, bool isClosing = false, bool OnlyCurrentTab = false, string grpName = "")
    {
        // returnBool is filled by the form-save methods through ref and only decides whether a
        // parent item is notified. The method's result is blnSaved.
        bool returnBool = false;
        bool blnSaved = false;
        oSurfaceItem _surfaceItem = new oSurfaceItem();
        oUser _user = new oUser();
        ArrayList surfaceData = new ArrayList();

        try
        {
            // Without a "user" session entry, _user stays a new oUser, and its recId is written as
            // creator or updater.
            if (utils.verifySession("user"))
                _user = (oUser)this.Session["user"];

            if (SurfaceApp != null)
            {
                oSurface _surface = this.SurfaceApp;

                // An existing item with a positive recId is updated in place. A clone, or any page
                // without a loaded item, takes the create branch and gets a new recId.
                if (this.SurfaceAppItem != null && this.SurfaceAppItem.recId > 0 && !IsClone)
                {
                    _surfaceItem = this.SurfaceAppItem;
                    _surfaceItem.dateUpdated = DateTime.Now;
                    _surfaceItem.updatedBy = _user.recId;
                    // Drafts are saved inactive; a finished save makes the item active.
                    _surfaceItem.isActive = !draft;
                    _surfaceItem.isDeleted = false;

                    bool saved = false;

                    // Published surfaces save through SaveSurfaceFormCustom, which does not fill
                    // surfaceData. Unpublished ones collect field values into surfaceData for the
                    // generic field-data table.
                    if (SurfaceApp.isPublished)
                        saved = this.SaveSurfaceFormCustom(ref _surfaceItem, ref returnBool);
                    else
                        saved = this.SaveSurfaceForm(ref _surfaceItem, ref surfaceData, ref returnBool);

                    if (saved)
                    {
                        // The field data is written only after the item row updates successfully.
                        // An empty list skips the collection update.
                        if (xData.UpdateTyped("recId", _surfaceItem.recId.ToString(), typeof(oSurfaceItem), _surfaceItem, "pal_"))
                        {
                            if (surfaceData.Count > 0)
                                xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), surfaceData, "pal_");

                            this.SurfaceAppItem = _surfaceItem;
                            this.SurfaceAppItemId = _surfaceItem.recId;

                            blnSaved = true;
                            this.lblResult.Text = "your item was updated successfully.";

                            //save note to track edit
                            if (finish)
                            {
                                // The create branch sets "newItem" to "saved". So the first
                                // finished save after creating an item clears that flag instead of
                                // writing an edit note, and later finished saves write one.
                                if (!utils.verifySession("newItem") || (Session["newItem"].ToString() != "saved"))
                                {
                                    String fieldName = "";
                                    // The note's fieldName comes from the first active
                                    // EmployeeLookup field on the surface, or stays empty if there
                                    // is none.
                                    foreach (oSurfaceField _notingField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + framework_business.pNums.FieldType.EmployeeLookup.GetHashCode() + ",1", "", "pal_"))
                                    {
                                        fieldName = _notingField.surfaceFieldName;
                                        break;
                                    }

                                    oNote _note = new oNote();
                                    _note.moduleId = framework_business.pNums.Module.Surfaces.GetHashCode();
                                    _note.typeId = framework_business.pNums.NoteType.SurfaceItemEdited.GetHashCode();
                                    _note.entityId = this.SurfaceAppItemId;
                                    _note.title = "Surface Item Details Edited";
                                    _note.caption = "The surface item details were edited.";
                                    _note.dateSaved = DateTime.Now;
                                    _note.userIdSaved = _user.recId;
                                    _note.isActive = true;
                                    _note.fieldName = fieldName;
                                    _note.recId = xData.SaveTyped("recId", typeof(oNote), _note);
                                }
                                else
                                    utils.disposeSession("newItem");
                            }
                        }
                    }
                }
                else
                {
                    // A new item is built from scratch. In a clone, values come from the form, not
                    // from SurfaceAppItem.
                    _surfaceItem.surfaceId = _surface.recId;
                    _surfaceItem.isActive = !draft;
                    _surfaceItem.isDeleted = false;
                    _surfaceItem.dateCreated = DateTime.Now;
                    _surfaceItem.createdBy = _user.recId;

                    bool saved = false;

                    // For a published surface, the item row is inserted first, so that
                    // SaveSurfaceFormCustom and RefreshControls already have a recId. If the
                    // custom save then fails, that row remains.
                    if (SurfaceApp.isPublished)
                    {
                        _surfaceItem.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), _surfaceItem);
                        this.RefreshControls(_surfaceItem);

                        saved = this.SaveSurfaceFormCustom(ref _surfaceItem, ref returnBool);
                    }
                    else
                        saved = this.SaveSurfaceForm(ref _surfaceItem, ref surfaceData, ref returnBool);

                    if (saved)
                    {
                        // For unpublished surfaces, the insert waits until the form saved, so a
                        // failed form save creates no row.
                        if (!SurfaceApp.isPublished)
                            _surfaceItem.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), _surfaceItem);

                        // A recId of 0 means the insert gave no id. All linking below is then
                        // skipped, and blnSaved stays false.
                        if (_surfaceItem.recId > 0)
                        {
                            if (!SurfaceApp.isPublished)
                                this.RefreshControls(_surfaceItem);

                            if (surfaceData.Count > 0)
                            {
                                // Field data was collected before the item had an id, so each row
                                // gets the new recId before the collection is inserted.
                                foreach (oSurfaceFieldData data in surfaceData)
                                    data.surfaceItemId = _surfaceItem.recId;

                                xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), surfaceData, "pal_");
                            }

                            blnSaved = true;

                            this.SurfaceAppItem = _surfaceItem;
                            this.SurfaceAppItemId = _surfaceItem.recId;
                            this.lblResult.Text = "your item was created successfully.";

                            #region update images saved before surfaceitem saved
                            if (utils.verifySession("SurfaceItemImagesNotLinked"))
                            {
                                string fileFolder = string.Empty;
                                string fileName = string.Empty;
                                string fileFieldId = string.Empty;

                                string targetFolder = string.Empty;

                                // Files uploaded before the item existed are stored in session as
                                // ';'-separated entries "folder|fileName|fieldId". Each entry must
                                // have all three parts, or the indexing throws and the catch at
                                // the end handles it.
                                string[] entries = this.Session["SurfaceItemImagesNotLinked"].ToString().Split(';');
                                foreach (string entry in entries)
                                {
                                    fileFolder = entry.Split('|')[0];
                                    fileName = entry.Split('|')[1];
                                    fileFieldId = entry.Split('|')[2];

                                    targetFolder = fileFolder.Substring(0, fileFolder.LastIndexOf("\\") - 1) + _surfaceItem.recId.ToString() + "\\";
                                    utils.validateFolder(targetFolder);

                                    // The move needs the new folder to exist, which is why
                                    // validateFolder is called first.
                                    File.Move(fileFolder + fileName, targetFolder + fileName);

                                    foreach (oSurfaceFieldData sfData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", _surfaceItem.recId + "," + fileFieldId, "", "pal_"))
                                    {
                                        // The stored value becomes "recId/fileName", for example
                                        // "42/photo.jpg", for the field-data rows of this item and
                                        // field.
                                        sfData.surfaceFieldValueChar = _surfaceItem.recId.ToString() + "/" + fileName;
                                        xData.UpdateTyped("recId", sfData.recId.ToString(), typeof(oSurfaceFieldData), sfData, "pal_");
                                    }
                                }

                                utils.disposeSession("SurfaceItemImagesNotLinked");
                            }
                            #endregion

                            #region update diagnosis item if it was captured before surfaceitem saved
                            if (utils.verifySession("PatientDiagnosisItemsNotLinked"))
                            {
                                // Diagnoses captured before the item existed are kept as an
                                // ArrayList in session and are given the new item id one by one.
                                foreach (oMedicalPatientDiagnosis diag in (ArrayList)Session["PatientDiagnosisItemsNotLinked"])
                                {
                                    diag.surfaceItemId = _surfaceItem.recId;
                                    xData.UpdateTyped("recId", diag.recId.ToString(), typeof(oMedicalPatientDiagnosis), diag, "pal_");
                                }
                            }
                            #endregion

                            #region update booking item if it was captured before surfaceitem saved
                            if (utils.verifySession("PatientBookingItemsNotLinked"))
                            {
                                foreach (oMedicalPatientProcedureBooking book in (ArrayList)Session["PatientBookingItemsNotLinked"])
                                {
                                    book.surfaceItemId = _surfaceItem.recId;
                                    xData.UpdateTyped("recId", book.recId.ToString(), typeof(oMedicalPatientProcedureBooking), book, "pal_");
                                }
                            }
                            #endregion

                            //save note about surfaceitem creation
                            String fieldName = "";
                            // The creation note takes its fieldName the same way as the edit note:
                            // the first active EmployeeLookup field, or empty.
                            foreach (oSurfaceField _notingField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + framework_business.pNums.FieldType.EmployeeLookup.GetHashCode() + ",1", "", "pal_"))
                            {
                                fieldName = _notingField.surfaceFieldName;
                                break;
                            }

                            oNote newNote = new oNote();
                            newNote.moduleId = framework_business.pNums.Module.Surfaces.GetHashCode();
                            newNote.typeId = framework_business.pNums.NoteType.SurfaceItemSaved.GetHashCode();
                            newNote.entityId = this.SurfaceAppItemId;
                            newNote.title = "Surface Item Created";
                            newNote.caption = "A new surface item was created.";
                            newNote.dateSaved = DateTime.Now;
                            newNote.userIdSaved = _user.recId;
                            newNote.isActive = true;
                            newNote.fieldName = fieldName;
                            newNote.recId = xData.SaveTyped("recId", typeof(oNote), newNote);

                            // Marks the item as just created. The next finished save reads this to
                            // skip one edit note.
                            Session["newItem"] = "saved";

                            //post to parent if there was one
                            if (returnBool && base.ParentSurfaceItemId > 0)
                            {
                                // The command event bubbles up the control tree with the parent
                                // item id, so a containing control can save its parent item. It is
                                // raised only when the form save reported success through
                                // returnBool.
                                CommandEventArgs e = new CommandEventArgs("SaveParentSurfaceItem", base.ParentSurfaceItemId);
                                RaiseBubbleEvent(null, e);
                            }
                        }
                    }
                    // These two lists are cleared whenever the create branch runs, even when the
                    // save failed and nothing was linked.
                    utils.disposeSession("PatientDiagnosisItemsNotLinked");
                    utils.disposeSession("PatientBookingItemsNotLinked");
                }
                #region update imagemap to true if was captured before save
                // Image-map items captured before saving are linked and activated only once the
                // item has a recId, in either branch. The session list is cleared after this block
                // either way.
                if (_surfaceItem.recId > 0 && utils.verifySession("ImageMapItemsNotLinked"))
                {
                    foreach (oImageMap imageMap in (ArrayList)Session["ImageMapItemsNotLinked"])
                    {
                        imageMap.surfaceItemId = _surfaceItem.recId;
                        imageMap.isActive = true;
                        xData.UpdateTyped("recId", imageMap.recId.ToString(), typeof(oImageMap), imageMap, "pal_");
                    }
                }
                #endregion
                utils.disposeSession("ImageMapItemsNotLinked");
                #region update complaint if it was captured before save
                // Complaints follow the same rule as image maps: they are linked only with a
                // recId, and the session list is cleared regardless.
                if (_surfaceItem.recId > 0 && utils.verifySession("PatientComplaintItemsNotLinked"))
                {
                    foreach (oMedicalPatientComplaints _comp in (ArrayList)Session["PatientComplaintItemsNotLinked"])
                    {
                        _comp.surfaceItemId = _surfaceItem.recId;
                        xData.UpdateTyped("recId", _comp.recId.ToString(), typeof(oMedicalPatientComplaints), _comp, "pal_");
                    }
                }
                #endregion
                utils.disposeSession("PatientComplaintItemsNotLinked");
                #region related surface action run on save
                // Each oSurfaceAction row with the surface's configured action id is checked. Only
                // one whose action text is exactly "Surface Save" runs. Any non-empty response is
                // stored in session as SaveSurfaceActionRedirect.
                if (blnSaved && SurfaceApp.surfaceActionId > 0)
                {
                    foreach (oSurfaceAction action in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", SurfaceApp.surfaceActionId.ToString(), "", "pal_"))
                        if (action.action == "Surface Save")
                        {
                            // SurfaceAppItem was set above to the saved item, so the action
                            // receives the new or updated record. The web address and mail
                            // settings come from appSettings.
                            string saveSurfaceActionResponse = xSurfaceCustomAction.SurfaceSave(SurfaceApp, SurfaceAppItem, _user.recId, ConfigurationManager.AppSettings["WebAddy"], ConfigurationManager.AppSettings["admin"], ConfigurationManager.AppSettings["from"], 0);
                            if (saveSurfaceActionResponse != string.Empty)
                                Session["SaveSurfaceActionRedirect"] = saveSurfaceActionResponse;
                        }
                }
                #endregion
                #region update itemcode if code used
                if (utils.verifySession("surfaceCodeUsed"))
                {
                    // Every Active code row of the current user gets the same lastUsed value. This
                    // block runs whether or not the save succeeded, and it leaves the session
                    // value in place.
                    foreach (oSurfaceItemCode theCode in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItemCode), "userId,status", _user.recId + ",Active", "", "pal_"))
                    {
                        int lastUsed = theCode.lastUsed;
                        // The first character of the session value is dropped and the rest is
                        // parsed, so "A17" gives 17. If parsing fails, TryParse sets lastUsed to 0,
                        // which overwrites the earlier default.
                        int.TryParse(Session["surfaceCodeUsed"].ToString().Substring(1), out lastUsed);
                        theCode.lastUsed = lastUsed;
                        xData.UpdateTyped("recId", theCode.recId.ToString(), typeof(oSurfaceItemCode), theCode, "pal_");
                    }
                }
                #endregion

                // This runs on every pass through this block, after a failed save as well.
                SetPatientType("PatientType_PatientType_PatientType");

                #region save childs
                // Children are saved only after a successful, non-draft save, because they need
                // the parent's recId.
                if (blnSaved && !draft)
                {
                    // For unpublished surfaces, the parent's query-table row is refreshed before
                    // children are saved and refreshed again afterwards with the extra true
                    // argument.
                    if (!SurfaceApp.isPublished)
                        xData.SaveSurfaceItemToQueryTable(_surfaceItem.surfaceId, _surfaceItem.recId);

                    string foundActiveTab = this.ActiveTabPanel;
                    // The tab's field name is the text after the last "_f" in the active panel id.
                    // For example, "tabPanel_fVitals" gives "Vitals". If "_f" is not found, or is
                    // found only at index 0, the value is used as it is.
                    if (foundActiveTab.Length > 0 && foundActiveTab.LastIndexOf("_f") > 0)
                        foundActiveTab = foundActiveTab.Substring(foundActiveTab.LastIndexOf("_f") + 2);

                    // With OnlyCurrentTab, only grids on the active tab, and in grpName if given,
                    // are saved. Otherwise every child grid on the surface is saved.
                    if (OnlyCurrentTab)
                        SaveChildSurfaceDataSpecificTab(_surfaceItem.recId, isClosing, foundActiveTab, grpName);
                    else
                        SaveChildSurfaceData(_surfaceItem.recId, isClosing);

                    // UpdateSurfaceActionFields runs after the children are saved, and before the
                    // second query-table refresh for unpublished surfaces.
                    UpdateSurfaceActionFields(_surfaceItem);

                    if (!SurfaceApp.isPublished)
                        xData.SaveSurfaceItemToQueryTable(_surfaceItem.surfaceId, _surfaceItem.recId, true);
                }
                #endregion
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, this.Session["user"], true);
            this.Response.Redirect("/error", false);
        }
        // False when the item row was not written. It is also false after an exception that
        // happened before blnSaved was set.
        return blnSaved;
    }
    /// <summary>
    /// Writes a bulk edit to one existing item. SaveBulkUpdate fills surfaceData from bulkFields,
    /// and then the item, its field data, its query-table row and an edit note are saved, in that
    /// order. The item is always set active and not deleted.
    /// </summary>
    private bool PerformBulkUpdate(oSurfaceItem item, ArrayList bulkFields)
    {
        bool returnBool = false;

        try
        {
            // The updater comes from handler.ReturnUser here rather than from session, unlike
            // PerformSave.
            oUser _user = handler.ReturnUser();
            item.dateUpdated = DateTime.Now;
            item.updatedBy = _user.recId;
            item.isActive = true;
            item.isDeleted = false;

            ArrayList surfaceData = new ArrayList();
            if (this.SaveBulkUpdate(item, bulkFields, ref surfaceData))
            {
                // Field data, the query table and the note are written only after the item row
                // updates. A false from SaveBulkUpdate leaves everything unchanged.
                if (xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSurfaceItem), item, "pal_"))
                {
                    xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), surfaceData, "pal_");

                    xData.SaveSurfaceItemToQueryTable(item.surfaceId, item.recId);

                    // The result turns true before the note is written, so an exception while
                    // writing the note still leaves true as the return value after the redirect is
                    // queued.
                    returnBool = true;
                    //save note to track edit
                    String foundFieldName = "";
                    // The note's fieldName comes from the first active EmployeeLookup field of
                    // SurfaceApp, as in PerformSave.
                    foreach (oSurfaceField _notingField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + framework_business.pNums.FieldType.EmployeeLookup.GetHashCode() + ",1", "", "pal_"))
                    {
                        foundFieldName = _notingField.surfaceFieldName;
                        break;
                    }

                    oNote _note = new oNote();
                    _note.moduleId = framework_business.pNums.Module.Surfaces.GetHashCode();
                    _note.typeId = framework_business.pNums.NoteType.SurfaceItemEdited.GetHashCode();
                    _note.entityId = item.recId;
                    _note.title = "Surface Item Details Edited";
                    _note.caption = "The surface item details were edited.";
                    _note.dateSaved = DateTime.Now;
                    _note.userIdSaved = _user.recId;
                    _note.isActive = true;
                    _note.fieldName = foundFieldName;
                    _note.recId = xData.SaveTyped("recId", typeof(oNote), _note);
                }
            }
        }
        catch (Exception ex)
        {
            // As elsewhere, the exception is logged and a non-ending redirect to /error is queued.
            // The method then returns its current result.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, this.Session["user"], true);
            this.Response.Redirect("/error", false);
        }

        return returnBool;
    }
}
