/*
 * Saves a surface item and everything that hangs off it when the form is submitted, and also
 * serves bulk edits and single grid rows. PerformSave either updates the loaded item or creates a
 * new one, writes its field data, and adds a note. It then links records that were kept in session
 * before the item had an id, and runs any configured save action. For non-draft saves it also
 * writes the item to the query table and saves or reindexes the child grids through the two
 * child-save methods. The session keys used here are shared with other parts of the control and
 * are cleared once they have been consumed.
 */
using System;
using System.IO;
using System.Reflection;
using System.Drawing.Imaging;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Mail;
using framework_library;
using framework_business;
using System.Net.Mail;


public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : ISurfaceBase
{
    /// <summary>
    /// Ends edit mode for one repeater row once that row has been saved. The rest of the class must
    /// already have filled the row's controls.
    /// </summary>
    private void SaveSurfaceRow(ref oSurfaceItem _surfaceItem, ref ArrayList surfaceData, RepeaterItem rptItem)
    {
        try
        {
            ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence", "pal_");
            LinkButton editLink = (LinkButton)rptItem.FindControl("lnkEdit");
            LinkButton link = (LinkButton)rptItem.FindControl("lnkSaveRow");
            // The row's edit link carries the item's record id as its CommandArgument, so
            // SetRowMode(false) only runs when the row belongs to this item. A non-numeric
            // argument makes int.Parse throw, and the catch below handles it.
            if (int.Parse(editLink.CommandArgument) == _surfaceItem.recId)
                SetRowMode(rptItem, _surfaceItem, false, ref surfaceData);
        }
        catch (Exception e)
        {
            // The error is logged together with the session user. Redirect is called with false,
            // so the response is not ended and execution continues past the catch.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e, Session["user"], true);
            Response.Redirect("/error",false);
        }
    }

    /// <summary>
    /// Saves the child grids on the form after the parent item is stored, then rebinds them. With
    /// childSurfaceId 0 every grid field's child surface is handled; a nonzero id limits the work
    /// to that one child surface.
    /// </summary>
    private bool SaveChildSurfaceData(int parentSurfaceItemId, bool isClosing, int childSurfaceId = 0)
    {
        bool success = true;
        try
        {
            if (SurfaceApp != null)
            {
                // Gets the active grid-type fields of the current surface. The criteria values are
                // joined with commas in the same order as the column list, and GetHashCode on the
                // enum yields its numeric value. For a surface with recId 12, the value string is
                // "12,1," followed by the grid type's number.
                foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + ",1," + pNums.FieldType.Grid.GetHashCode(), "", "pal_"))
                {
                    // Each grid is rendered inside a panel whose id is built from the surface id
                    // and the field name. A grid that is not on the page is skipped.
                    Panel grid = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + SurfaceApp.recId + "_" + field.surfaceFieldName);
                    if (grid != null)
                    {
                        oSurface childSurface = new oSurface();
                        // The field's relationalSurface holds the child surface's name, and only
                        // the first surface with that name is used. When none matches,
                        // childSurface stays a new object, presumably with recId 0, and the grid
                        // is skipped.
                        foreach (oSurface s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", field.relationalSurface, "", "pal_"))
                        {
                            childSurface = s;
                            break;
                        }
                        // With childSurfaceId 0, any found child (recId > 0) is processed. With
                        // childSurfaceId 7, only a child whose recId is 7 passes.
                        if ((childSurface.recId > 0 && childSurfaceId == 0) || childSurface.recId == childSurfaceId)
                        {
                            oSurfaceGridOptions gridOptions = new oSurfaceGridOptions();
                            // The first options row for the child surface is used. Without one, a
                            // default options object is used, so isTabbed and the edit type keep
                            // their default values.
                            foreach (oSurfaceGridOptions opts in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childSurface.recId.ToString(), "", "pal_"))
                            {
                                gridOptions = opts;
                                break;
                            }
                            // Read-only grids have nothing to save from the page; their rows are
                            // only pushed to the query table again.
                            if (field.isReadOnly)
                            {
                                // Gets the child surface's active top-level (parentId 0) tab
                                // fields in sequence order. These decide how many repeaters the
                                // grid was split into.
                                ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", childSurface.recId + ",1,0," + pNums.FieldType.Tab.GetHashCode(), "sequence", "pal_");
                                // A grid is split by tab only when the options say tabbed and the
                                // child has more than one tab. Otherwise one repeater with tab id
                                // 0 holds every row.
                                if (fields.Count > 1 && gridOptions.isTabbed)
                                {
                                    foreach (oSurfaceField f in fields)
                                    {
                                        int tabId = f.recId;
                                        // Repeater ids are "rpt" + child name + "Child" + tab id +
                                        // field name. For example, child "Allergy", tab 0 and
                                        // field "Grid1" give "rptAllergyChild0Grid1".
                                        Repeater rpt = (Repeater)grid.FindControl("rpt" + childSurface.name + "Child" + tabId + field.surfaceFieldName);
                                        // The repeater must exist and have a first child control
                                        // that itself has children, so an empty or unbound
                                        // repeater is skipped.
                                        if (rpt != null && rpt.Controls.Count > 0 && rpt.Controls[0].Controls.Count > 0)
                                        {
                                            foreach (RepeaterItem item in rpt.Items)
                                            {
                                                LinkButton link = (LinkButton)item.FindControl("lnkEdit");
                                                if (link != null)
                                                {
                                                    // The edit link's argument is the child item's
                                                    // record id. int.Parse throws if it is not numeric.
                                                    int id = int.Parse(link.CommandArgument);
                                                    xData.SaveSurfaceItemToQueryTable(childSurface.recId, id,false ,false);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The untabbed case uses tab id 0, which matches the repeater
                                    // id used when the grid has zero or one tab or is not tabbed.
                                    int tabId = 0;
                                    Repeater rpt = (Repeater)grid.FindControl("rpt" + childSurface.name + "Child" + tabId + field.surfaceFieldName);
                                    if (rpt != null && rpt.Controls.Count > 0 && rpt.Controls[0].Controls.Count > 0)
                                        foreach (RepeaterItem item in rpt.Items)
                                        {
                                            LinkButton link = (LinkButton)item.FindControl("lnkEdit");
                                            if (link != null)
                                            {
                                                int id = int.Parse(link.CommandArgument);
                                                xData.SaveSurfaceItemToQueryTable(childSurface.recId, id,false ,false);
                                            }
                                        }
                                }
                            }
                            else if (gridOptions.surfaceGridEditTypeId == pNums.SurfaceGridEditType.EditDetailsInPlace.GetHashCode())
                            {
                                ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", childSurface.recId + ",1,0," + pNums.FieldType.Tab.GetHashCode(), "sequence", "pal_");
                                if (fields.Count > 1 && gridOptions.isTabbed)
                                {
                                    foreach (oSurfaceField f in fields)
                                    {
                                        int tabId = f.recId;
                                        Repeater rpt = (Repeater)grid.FindControl("rpt" + childSurface.name + "Child" + tabId + field.surfaceFieldName);
                                        // SaveSurfaceGrid receives the parent item id so that
                                        // saved child rows can be tied to the item just saved.
                                        if (rpt != null && rpt.Controls.Count > 0 && rpt.Controls[0].Controls.Count > 0)
                                            SaveSurfaceGrid(rpt, childSurface.recId, true, parentSurfaceItemId);
                                    }
                                }
                                else
                                {
                                    int tabId = 0;
                                    Repeater rpt = (Repeater)grid.FindControl("rpt" + childSurface.name + "Child" + tabId + field.surfaceFieldName);
                                    if (rpt != null && rpt.Controls.Count > 0 && rpt.Controls[0].Controls.Count > 0)
                                        SaveSurfaceGrid(rpt, childSurface.recId, true, parentSurfaceItemId);
                                }
                            }

                            // Rebinding is skipped when the form is closing, because the grid will
                            // not be shown again.
                            if (!isClosing)
                                BindChildGrid(childSurface);
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e, Session["user"], true);
            Response.Redirect("/error",false);
        }
        return success;
    }

    /// <summary>
    /// Works like SaveChildSurfaceData, but only for grids inside the named tab, and optionally
    /// only inside one named group of that tab. The path runs tab field by name, then groups whose
    /// parent is that tab, then active grid fields whose parent is a group. Grids placed directly
    /// under a tab, outside any group, are not found by this path.
    /// </summary>
    private bool SaveChildSurfaceDataSpecificTab(int parentSurfaceItemId, bool isClosing, string tabName, string grpName = "")
    {
        bool success = true;
        try
        {
            if (SurfaceApp != null)
            {
                // first get all group/tab 
                foreach (oSurfaceField tabField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,surfaceFieldName", SurfaceApp.recId + "," + pNums.FieldType.Tab.GetHashCode() + "," + tabName, "", "pal_"))
                {
                    // Now check if we are looking for a specific group inside the tab
                    ArrayList groupFields = new ArrayList();
                    // With a group name, only groups under this tab with that exact name are
                    // searched. An empty name searches every group under the tab.
                    if (grpName != string.Empty) // A group name was passed.
                        groupFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,parentId,surfaceFieldName", SurfaceApp.recId + "," + pNums.FieldType.Group.GetHashCode() + "," + tabField.recId + "," + grpName, "", "pal_");
                    else // No specific group name was passed.
                        groupFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,parentId", SurfaceApp.recId + "," + pNums.FieldType.Group.GetHashCode() + "," + tabField.recId, "", "pal_");
                    // Loop through the groups searching for grids inside the groups 
                    foreach (oSurfaceField grpField in groupFields)
                    {
                        // Only active grid fields whose parentId is this group are taken, so each
                        // grid is handled by the group that holds it.
                        foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId,parentId", SurfaceApp.recId + ",1," + pNums.FieldType.Grid.GetHashCode() + "," + grpField.recId, "", "pal_"))
                        {
                            Panel grid = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + SurfaceApp.recId + "_" + field.surfaceFieldName);
                            if (grid != null)
                            {
                                // Now that we have found a group with a grid go and save that grid
                                oSurface childSurface = new oSurface();
                                foreach (oSurface s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", field.relationalSurface, "", "pal_"))
                                {
                                    childSurface = s;
                                    break;
                                }
                                // Unlike SaveChildSurfaceData, there is no child id filter here;
                                // every grid found in the tab or group is handled.
                                if (childSurface.recId > 0)
                                {
                                    oSurfaceGridOptions gridOptions = new oSurfaceGridOptions();
                                    foreach (oSurfaceGridOptions opts in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childSurface.recId.ToString(), "", "pal_"))
                                    {
                                        gridOptions = opts;
                                        break;
                                    }
                                    // If the grid is readonly then we can just loop through all the records and save them into the query table
                                    // Otherwise we need to perform a save operation on the grid
                                    if (field.isReadOnly)
                                    {
                                        ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", childSurface.recId + ",1,0," + pNums.FieldType.Tab.GetHashCode(), "sequence", "pal_");
                                        // The same tab-split rule applies: more than one top-level
                                        // tab together with isTabbed means one repeater per tab
                                        // id, otherwise a single repeater with id 0.
                                        if (fields.Count > 1 && gridOptions.isTabbed)
                                        {
                                            foreach (oSurfaceField f in fields)
                                            {
                                                int tabId = f.recId;
                                                Repeater rpt = (Repeater)grid.FindControl("rpt" + childSurface.name + "Child" + tabId + field.surfaceFieldName);
                                                if (rpt != null && rpt.Controls.Count > 0 && rpt.Controls[0].Controls.Count > 0)
                                                {
                                                    foreach (RepeaterItem item in rpt.Items)
                                                    {
                                                        LinkButton link = (LinkButton)item.FindControl("lnkEdit");
                                                        if (link != null)
                                                        {
                                                            int id = int.Parse(link.CommandArgument);
                                                            xData.SaveSurfaceItemToQueryTable(childSurface.recId, id,false, false);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            int tabId = 0;
                                            Repeater rpt = (Repeater)grid.FindControl("rpt" + childSurface.name + "Child" + tabId + field.surfaceFieldName);
                                            if (rpt != null && rpt.Controls.Count > 0 && rpt.Controls[0].Controls.Count > 0)
                                                foreach (RepeaterItem item in rpt.Items)
                                                {
                                                    LinkButton link = (LinkButton)item.FindControl("lnkEdit");
                                                    if (link != null)
                                                    {
                                                        int id = int.Parse(link.CommandArgument);
                                                        xData.SaveSurfaceItemToQueryTable(childSurface.recId, id,false, false);
                                                    }
                                                }
                                        }
                                    }
                                    else if (gridOptions.surfaceGridEditTypeId == pNums.SurfaceGridEditType.EditDetailsInPlace.GetHashCode())
                                    {
                                        ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", childSurface.recId + ",1,0," + pNums.FieldType.Tab.GetHashCode(), "sequence", "pal_");
                                        if (fields.Count > 1 && gridOptions.isTabbed)
                                        {
                                            foreach (oSurfaceField f in fields)
                                            {
                                                int tabId = f.recId;
                                                Repeater rpt = (Repeater)grid.FindControl("rpt" + childSurface.name + "Child" + tabId + field.surfaceFieldName);
                                                if (rpt != null && rpt.Controls.Count > 0 && rpt.Controls[0].Controls.Count > 0)
                                                    SaveSurfaceGrid(rpt, childSurface.recId, true, parentSurfaceItemId);
                                            }
                                        }
                                        else
                                        {
                                            int tabId = 0;
                                            Repeater rpt = (Repeater)grid.FindControl("rpt" + childSurface.name + "Child" + tabId + field.surfaceFieldName);
                                            if (rpt != null && rpt.Controls.Count > 0 && rpt.Controls[0].Controls.Count > 0)
                                                SaveSurfaceGrid(rpt, childSurface.recId, true, parentSurfaceItemId);
                                        }
                                    }

                                    // When closing, the tab's grids are saved without rebinding.
                                    if (!isClosing)
                                        BindChildGrid(childSurface);
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e, Session["user"], true);
            Response.Redirect("/error",false);
        }
        return success;
    }

    /// <summary>
    /// Returns true only when the item record itself was stored. Child grids, linked records and
    /// actions run afterwards, and a failure in them is handled by the catch without changing the
    /// result already reached. A draft stores the item as inactive and skips the query-table and
    /// child-grid step at the end.
    /// </summary>
    private bool PerformSave(bool finish, bool draft, bool isClosing, bool OnlyCurrentTab = false, string grpName = "")
    {
        bool success = false;
        bool surfaceSaved = false;
        oSurfaceItem thisItem = new oSurfaceItem();
        oUser user = new oUser();
        ArrayList surfaceData = new ArrayList();

        try
        {
            // Without a session user, a default oUser is kept and its recId is written as creator,
            // updater and note author.
            if (utils.verifySession("user"))
                user = (oUser)Session["user"];

            if (SurfaceApp != null)
            {
                oSurface surface = SurfaceApp;
                // A loaded item with a record id is updated in place. A missing item, or a clone,
                // takes the create branch instead, which gives it a new record.
                if (SurfaceAppItem != null && SurfaceAppItem.recId > 0 && !IsClone)
                {
                    thisItem = SurfaceAppItem;
                    thisItem.dateUpdated = System.DateTime.Now;
                    thisItem.updatedBy = user.recId;
                    // Drafts are saved as inactive items. A later non-draft save sets isActive
                    // back to true.
                    thisItem.isActive = !draft;
                    thisItem.isDeleted = false;

                    bool saved = false;

                    // Published surfaces save through SaveSurfaceFormCustom, which does not return
                    // field rows. Other surfaces fill surfaceData, and those rows are written
                    // below.
                    if (SurfaceApp.isPublished)
                        saved = SaveSurfaceFormCustom(ref thisItem, ref success);
                    else
                        saved = SaveSurfaceForm(ref thisItem, ref surfaceData, ref success);

                    if (saved)
                    {
                        // The field rows are only written after the item row update succeeds. If
                        // UpdateTyped fails, nothing else in this branch runs and surfaceSaved
                        // stays false.
                        if (xData.UpdateTyped("recId", thisItem.recId.ToString(), typeof(oSurfaceItem), thisItem, "pal_"))
                        {
                            if (surfaceData.Count > 0)
                                xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), surfaceData, "pal_");

                            
                            SurfaceAppItem = thisItem;
                            SurfaceAppItemId = thisItem.recId;
                            surfaceSaved = true;
                            lblResult.Text = "your item was updated successfully.";

                            // save note and finish up

                            if (finish)
                            {
                                // The edited note is written unless the newItem flag holds
                                // "saved". If it does, the flag is cleared instead of writing a
                                // note.
                                if (!utils.verifySession("newItem") || Session["newItem"].ToString() != "saved")
                                {
                                    string displayField = string.Empty;
                                    // The note records the name of the surface's first active
                                    // display field, or an empty string if the surface has none.
                                    foreach (oSurfaceField f in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + pNums.FieldType.DisplayField.GetHashCode() + ",1", "", "pal_"))
                                    {
                                        displayField = f.surfaceFieldName;
                                        break;
                                    }

                                    oNote note = new oNote();
                                    note.moduleId = (int)pNums.Module.Medsurfaces;
                                    note.typeId = (int)pNums.NoteType.SurfaceItemEdit;
                                    // SurfaceAppItemId was set to this item's id a few lines
                                    // above, so the note points at the item just updated.
                                    note.entityId = SurfaceAppItemId;
                                    note.title = "Surface Item Details Edited";
                                    note.caption = "The surface item details were edited.";
                                    note.dateSaved = System.DateTime.Now;
                                    note.userIdSaved = user.recId;
                                    note.isActive = true;
                                    note.fieldName = displayField;
                                    note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_");
                                }
                                else
                                    utils.disposeSession("newItem");
                            }                                                                                                       
                        }
                    }
                }
                else
                {
                    // The create path fills the owner surface, the active flag and the creation
                    // stamps on a fresh item.
                    thisItem.surfaceId = surface.recId;
                    thisItem.isActive = !draft;
                    thisItem.isDeleted = false;
                    thisItem.dateCreated = System.DateTime.Now;
                    thisItem.createdBy = user.recId;

                    bool saved = false;
                    if (SurfaceApp.isPublished)
                    {
                        // Published surfaces need the item's record id before the custom form
                        // save, so the item row is inserted first and the controls are refreshed
                        // with it. If the custom save then fails, that row remains.
                        thisItem.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), thisItem, "pal_");
                        RefreshControls(thisItem);
                        saved = SaveSurfaceFormCustom(ref thisItem, ref success);
                    }
                    else
                    {
                        // Unpublished surfaces collect the field rows first. The item row is
                        // inserted only when this succeeds.
                        saved = SaveSurfaceForm(ref thisItem, ref surfaceData, ref success);
                    }
                    if (saved)
                    {
                        // SaveTyped returns the new record id. A result of 0 or less stops the
                        // rest of the create path.
                        if (!SurfaceApp.isPublished)
                            thisItem.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), thisItem, "pal_");

                        if (thisItem.recId > 0)
                        {
                            if (!SurfaceApp.isPublished)
                                RefreshControls(thisItem);

                            // New field rows get the item's new id as their foreign key before
                            // they are inserted as a batch.
                            if (surfaceData.Count > 0)
                            {
                                foreach (oSurfaceFieldData item in surfaceData)
                                    item.surfaceItemId = thisItem.recId;

                                xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), surfaceData, "pal_");
                            }

                            surfaceSaved = true;
                            SurfaceAppItem = thisItem;
                            SurfaceAppItemId = thisItem.recId;
                            lblResult.Text = "your item was created successfully.";

                            // move images uploaded before the item existed into the item's own folder
                            if (utils.verifySession("SurfaceItemImagesNotLinked"))
                            {
                                string tempPath = string.Empty;
                                string itemPath = string.Empty;
                                string fileName = string.Empty;
                                string fieldId = string.Empty;
                                // The session value is a list of entries separated by ';', each of
                                // the form tempPath|fileName|fieldId. An entry with fewer than
                                // three parts makes the indexing throw, and the catch below
                                // handles it.
                                foreach (string image in Session["SurfaceItemImagesNotLinked"].ToString().Split(';'))
                                {
                                    tempPath = image.Split('|')[0];
                                    fileName = image.Split('|')[1];
                                    fieldId = image.Split('|')[2];
                                    // The item folder is tempPath cut before its last backslash
                                    // and the one character before it, followed by the record id
                                    // and a trailing backslash. validateFolder is called on it
                                    // before the file is moved there.
                                    itemPath = tempPath.Substring(0, tempPath.LastIndexOf("\\") - 1) + thisItem.recId.ToString() + "\\";
                                    utils.validateFolder(itemPath);
                                    // File.Move throws if the target file already exists or the
                                    // source is missing. The exception skips the remaining images
                                    // and the session clean-up.
                                    File.Move(tempPath + fileName, itemPath + fileName);
                                    foreach (oSurfaceFieldData fieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", thisItem.recId.ToString() + "," + fieldId, "", "pal_"))
                                    {
                                        // The image field's stored value becomes a relative path,
                                        // "recId/fileName", for example "57/scan.png" for item 57.
                                        fieldData.surfaceFieldValueChar = thisItem.recId.ToString() + "/" + fileName;
                                        xData.UpdateTyped("recId", fieldData.recId.ToString(), typeof(oSurfaceFieldData), fieldData, "pal_");
                                    }
                                }
                                utils.disposeSession("SurfaceItemImagesNotLinked");
                            }

                            // Diagnosis and booking records created before the item existed are
                            // attached to the new item here.
                            if (utils.verifySession("PatientDiagnosisItemsNotLinked"))
                            {
                                foreach (oMedicalPatientDiagnosis item in (ArrayList)Session["PatientDiagnosisItemsNotLinked"])
                                {
                                    item.surfaceItemId = thisItem.recId;
                                    xData.UpdateTyped("recId", item.recId.ToString(), typeof(oMedicalPatientDiagnosis), item, "pal_");
                                }
                            }

                            if (utils.verifySession("PatientBookingItemsNotLinked"))
                            {
                                foreach (oMedicalPatientProcedureBooking item in (ArrayList)Session["PatientBookingItemsNotLinked"])
                                {
                                    item.surfaceItemId = thisItem.recId;
                                    xData.UpdateTyped("recId", item.recId.ToString(), typeof(oMedicalPatientProcedureBooking), item, "pal_");
                                }
                            }

                            string displayField = string.Empty;
                            foreach (oSurfaceField f in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + pNums.FieldType.DisplayField.GetHashCode() + ",1", "", "pal_"))
                            {
                                displayField = f.surfaceFieldName;
                                break;
                            }

                            oNote note = new oNote();
                            note.moduleId = (int)pNums.Module.Medsurfaces;
                            note.typeId = (int)pNums.NoteType.SurfaceItemCreated;
                            note.entityId = SurfaceAppItemId;
                            note.title = "Surface Item Created";
                            note.caption = "A new surface item was created.";
                            note.dateSaved = System.DateTime.Now;
                            note.userIdSaved = user.recId;
                            note.isActive = true;
                            note.fieldName = displayField;
                            note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_");
                            // This flag makes the next finishing save of the same item skip the
                            // "edited" note, so a new item does not get a "created" note and an
                            // "edited" note at once. That save clears it.
                            Session["newItem"] = "saved";

                            // A form nested in a parent item bubbles a "SaveParentSurfaceItem"
                            // command with the parent's id, so a containing control can save the
                            // parent as well. This happens only if the form save reported success.
                            if (success && base.ParentSurfaceItemId > 0)
                            {
                                CommandEventArgs args = new CommandEventArgs("SaveParentSurfaceItem", base.ParentSurfaceItemId);
                                base.RaiseBubbleEvent(null, args);
                            }
                        }
                    }

                    // These two lists are cleared once the create branch finishes, even if the
                    // save failed, so unsaved links are dropped rather than carried over to a
                    // later item.
                    utils.disposeSession("PatientDiagnosisItemsNotLinked");
                    utils.disposeSession("PatientBookingItemsNotLinked");
                }
                // Image maps and complaints are linked for both new and edited items, once the item
                // has a record id.
                if (thisItem.recId > 0 && utils.verifySession("ImageMapItemsNotLinked"))
                {
                    // Image maps are also marked active when they are linked, so they take effect
                    // only once the item exists.
                    foreach (oImageMap item in (ArrayList)Session["ImageMapItemsNotLinked"])
                    {
                        item.surfaceItemId = thisItem.recId;
                        item.isActive = true;
                        xData.UpdateTyped("recId", item.recId.ToString(), typeof(oImageMap), item, "pal_");
                    }
                }

                // The image map list is cleared whether or not it was linked, for example when the
                // save produced no record id.
                utils.disposeSession("ImageMapItemsNotLinked");

                if (thisItem.recId > 0 && utils.verifySession("PatientComplaintItemsNotLinked"))
                {
                    foreach (oMedicalPatientComplaints item in (ArrayList)Session["PatientComplaintItemsNotLinked"])
                    {
                        item.surfaceItemId = thisItem.recId;
                        xData.UpdateTyped("recId", item.recId.ToString(), typeof(oMedicalPatientComplaints), item, "pal_");
                    }
                }
                utils.disposeSession("PatientComplaintItemsNotLinked");

                // Check if the surface has a surface action to perform after it's submitted 
                if (surfaceSaved)
                {
                    // The save action runs only after a successful item save, and only when the
                    // surface names an action.
                    if (SurfaceApp.surfaceActionId > 0)
                    {
                        foreach (oSurfaceAction action in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", SurfaceApp.surfaceActionId.ToString(), "", "pal_"))
                        {
                            if (action.action == "Surface Save")
                            {
                                // The custom action receives the app settings for the web address,
                                // admin and sender. A non-empty result is kept in session as the
                                // page to redirect to after the save.
                                string redirect = xSurfaceCustomAction.SurfaceSave(SurfaceApp, SurfaceAppItem, user.recId, ConfigurationManager.AppSettings["WebAddy"], ConfigurationManager.AppSettings["admin"], ConfigurationManager.AppSettings["from"]);
                                if (redirect != string.Empty)
                                    Session["SaveSurfaceActionRedirect"] = redirect;
                            }
                        }
                    }
                }

                /* CUSTOM CODE
                * the follow remove codes that were marked as used by this user in grabbing a new code
                */
                if (utils.verifySession("surfaceCodeUsed"))
                {
                    // Runs for the user's active code rows whenever the surfaceCodeUsed session
                    // key exists. The key is not cleared here.
                    foreach (oSurfaceItemCode item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItemCode), "userId,status", user.recId + ",Active", "", "pal_"))
                    {
                        int lastUsed = item.lastUsed;
                        // The number is read from the session value after its first character. If
                        // the rest does not parse, TryParse sets lastUsed to 0, not to the stored
                        // value, and 0 is written back.
                        int.TryParse(Session["surfaceCodeUsed"].ToString().Substring(1), out lastUsed);
                        item.lastUsed = lastUsed;
                        xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSurfaceItemCode), item, "pal_");
                    }
                }

                /* CUSTOM CODE
                * the follow deals with creating the new patient types 
                */
                SetPatientType("PatientType_PatientType_PatientType");

                // This step runs for non-draft saves only; drafts skip the query table, child
                // grids and action field updates.
                if (surfaceSaved && !draft)
                {
                    // For unpublished surfaces, the item is written to the query table before and
                    // after the child grids and action fields are saved. The two calls differ only
                    // in their third argument.
                    if (!SurfaceApp.isPublished)
                        xData.SaveSurfaceItemToQueryTable(thisItem.surfaceId, thisItem.recId,false , false);
                    
                    // ActiveTabPanel holds the client id of the open tab, and the text after its
                    // last "_f" is the tab field name. For example, "tab_fNotes" gives "Notes". A
                    // match at index 0 leaves the value as it is.
                    string _tabPanel = ActiveTabPanel;
                    if (_tabPanel.Length > 0)
                        if ((_tabPanel.LastIndexOf("_f") > 0))
                            _tabPanel = _tabPanel.Substring(_tabPanel.LastIndexOf("_f") + 2);

                    // With OnlyCurrentTab set, only grids in the open tab (and the optional group)
                    // are saved; otherwise all child grids are.
                    if (OnlyCurrentTab)
                        SaveChildSurfaceDataSpecificTab(thisItem.recId, isClosing, _tabPanel, grpName);
                    else
                        SaveChildSurfaceData(thisItem.recId, isClosing, 0);

                    UpdateSurfaceActionFields(thisItem);

                    if (!SurfaceApp.isPublished)
                        xData.SaveSurfaceItemToQueryTable(thisItem.surfaceId, thisItem.recId,true,false);
                }
            }     
        }
        catch (Exception e)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e, Session["user"], true);
            Response.Redirect("/error",false);
        }

        return surfaceSaved;
    }

    /// <summary>
    /// Saves one item during a bulk edit, so it skips the session links, child grids and actions
    /// used by PerformSave. The item is always saved as active and not deleted. Returns true once
    /// the item row is updated, and writes an edited note.
    /// </summary>
    private bool PerformBulkUpdate(oSurfaceItem item, ArrayList bulkFields)
    {
        bool success = false;

        try
        {
            // The updater comes from the handler, not from the session as in PerformSave.
            oUser user = handler.ReturnUser();
            item.dateUpdated = System.DateTime.Now;
            item.updatedBy = user.recId;
            item.isActive = true;
            item.isDeleted = false;

            ArrayList surfaceData = new ArrayList();
            // SaveBulkUpdate fills surfaceData from the bulk fields. The item row is only updated
            // if that succeeds, and the field rows only after the item update succeeds.
            if (SaveBulkUpdate(item, bulkFields, ref surfaceData))
                if (xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSurfaceItem), item, "pal_"))
                {
                    // The field rows are written and the item is pushed to the query table. The
                    // result of the collection update is not checked before success is set.
                    xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), surfaceData, "pal_");
                    xData.SaveSurfaceItemToQueryTable(item.surfaceId, item.recId, false, false);
                    success = true;

                    string displayField = string.Empty;
                    foreach (oSurfaceField f in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + pNums.FieldType.DisplayField.GetHashCode() + ",1", "", "pal_"))
                    {
                        displayField = f.surfaceFieldName;
                        break;
                    }

                    oNote note = new oNote();
                    note.moduleId = (int)pNums.Module.Medsurfaces;
                    note.typeId = (int)pNums.NoteType.SurfaceItemEdit;
                    note.entityId = item.recId;
                    note.title = "Surface Item Details Edited";
                    note.caption = "The surface item details were edited.";
                    note.dateSaved = System.DateTime.Now;
                    note.userIdSaved = user.recId;
                    note.isActive = true;
                    note.fieldName = displayField;
                    note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_");
                }

        }
        catch (Exception e)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e, Session["user"], true);
            Response.Redirect("/error",false);
        }

        return success;
    }
}
