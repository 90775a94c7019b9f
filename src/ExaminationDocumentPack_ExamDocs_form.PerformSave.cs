/*
 * Saves an examination document pack item and the child grids embedded in its form. PerformSave
 * either updates the loaded SurfaceAppItem or creates a new item, writes its field data and an
 * audit note, links records held in session under the "...NotLinked" keys to the item's record id,
 * and runs a configured "Surface Save" action. For non-draft saves it then refreshes the query
 * table and saves the child grids through SaveChildSurfaceData or SaveChildSurfaceDataSpecificTab.
 * Those methods find each grid's repeater by a composed control id and either re-save its rows to
 * the query table or pass the repeater to SaveSurfaceGrid. PerformBulkUpdate updates one existing
 * item from a list of bulk fields. Each method catches its own exceptions, logs them and redirects
 * to /error without ending the response.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : framework_business.ISurfaceBase {
    /// <summary>
    /// Switches one repeater row out of edit mode when that row's edit button belongs to the given
    /// item; the link button's CommandArgument holds the row's item recId.
    /// </summary>
    private void SaveSurfaceRow(ref oSurfaceItem _surfaceItem, ref ArrayList surfaceData, RepeaterItem rptItem) {
        try {
            ArrayList arrayList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence", "pal_");
            LinkButton lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");
            _ = (LinkButton)rptItem.FindControl("lnkSaveRow");
            // int.Parse throws on a non-numeric CommandArgument, and a missing lnkEdit gives a
            // NullReferenceException; both are handled by the catch below.
            if (int.Parse(lnkEdit.CommandArgument) == _surfaceItem.recId) {
                // Passing false to SetRowMode is the one step here that changes the row; a row
                // whose id does not match is left as it is.
                SetRowMode(rptItem, _surfaceItem, false, ref surfaceData);
            }
        } catch(Exception ex) {
            // Redirect with false does not end the response with an abort, so the method returns
            // normally after the error is logged.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, base.Session["user"]);
            base.Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Walks every active grid field of the current surface and saves the child rows shown in its
    /// repeater under parentSurfaceItemId. Pass childSurfaceId to limit the work to one related
    /// surface; with 0, every grid whose related surface is found is processed.
    /// </summary>
    private bool SaveChildSurfaceData(int parentSurfaceItemId, bool isClosing, int childSurfaceId = 0) {
        bool result = true;

        try {
            if (SurfaceApp != null) {
                // Only active fields of the Grid field type are considered, so other field types
                // on the form are never touched here.
                foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + ",1," + (int)pNums.FieldType.Grid)) {
                    // Grid panels are named from the surface id and field name, e.g. surface 12
                    // and field "Meds" give "pnlSurfaceGrid_12_Meds"; a grid that was not rendered
                    // has no panel and is skipped.
                    Panel pnl = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + SurfaceApp.recId + "_" + surfaceField.surfaceFieldName);
                    if (pnl != null) {
                        oSurface surface = new oSurface();
                        // The grid's related surface is looked up by name, and only the first
                        // match is used.
                        foreach (oSurface foundSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", surfaceField.relationalSurface, "", "pal_")) {
                            surface = foundSurface;
                            break;
                        }
                        // && binds tighter than ||: with childSurfaceId 0 any found surface with
                        // recId > 0 passes, and with childSurfaceId 7 only the surface whose recId
                        // is 7 passes.
                        if (surface.recId > 0 && childSurfaceId == 0 || surface.recId == childSurfaceId) {
                            oSurfaceGridOptions grid = new oSurfaceGridOptions();
                            // The first grid options record for the related surface decides
                            // tabbing and edit type; if none exists, a default oSurfaceGridOptions
                            // is used.
                            foreach (oSurfaceGridOptions foundGridOptions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surface.recId.ToString(), "", "pal_")) {
                                grid = foundGridOptions;
                                break;
                            }
                            // Read-only grids are not written back; each row's item is only
                            // re-saved to the query table so that it reflects the current data.
                            if (surfaceField.isReadOnly) {
                                // Top-level tab fields of the child surface decide how many
                                // repeaters the grid has, one per tab when tabbed.
                                ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", surface.recId + ",1,0," + (int)pNums.FieldType.Tab, "sequence", "pal_");
                                // A tabbed grid needs more than one top-level tab to get per-tab
                                // repeaters; with one tab or no tabbing a single repeater keyed by
                                // 0 is used.
                                if (surfaceFields.Count > 1 && grid.isTabbed) {
                                    foreach (oSurfaceField item in surfaceFields) {
                                        int surfaceFieldChildChildId = item.recId;
                                        // Repeater ids join "rpt", the child surface name,
                                        // "Child", the tab id and the grid field name, e.g.
                                        // surface "Drug", tab 15, field "Meds" give
                                        // "rptDrugChild15Meds".
                                        Repeater rptChild = (Repeater)pnl.FindControl("rpt" + surface.name + "Child" + surfaceFieldChildChildId + surfaceField.surfaceFieldName);
                                        // Controls.Count is checked first so that Controls[0] is
                                        // only read when it exists; an unbound or empty repeater
                                        // is skipped.
                                        if (rptChild != null && rptChild.Controls.Count > 0 && rptChild.Controls[0].Controls.Count > 0) {
                                            foreach (RepeaterItem repeaterItem in rptChild.Items) {
                                                LinkButton lnkEdit = (LinkButton)repeaterItem.FindControl("lnkEdit");
                                                if (lnkEdit != null) {
                                                    // Each row's edit button carries the child item's
                                                    // recId, which identifies the row to re-save.
                                                    int childSurfaceItemId = int.Parse(lnkEdit.CommandArgument);
                                                    xData.SaveSurfaceItemToQueryTable(surface.recId, childSurfaceItemId);
                                                }
                                            }
                                        }
                                    }
                                } else {
                                    int surfaceFieldChildChildId = 0;
                                    // With untabbed grids the tab part of the id is 0, e.g.
                                    // "rptDrugChild0Meds".
                                    Repeater rptChild = (Repeater)pnl.FindControl("rpt" + surface.name + "Child" + surfaceFieldChildChildId + surfaceField.surfaceFieldName);
                                    if (rptChild != null && rptChild.Controls.Count > 0 && rptChild.Controls[0].Controls.Count > 0) {
                                        foreach (RepeaterItem repeaterItem in rptChild.Items) {
                                            LinkButton lnkEdit = (LinkButton)repeaterItem.FindControl("lnkEdit");
                                            if (lnkEdit != null) {
                                                int childSurfaceItemId = int.Parse(lnkEdit.CommandArgument);
                                                xData.SaveSurfaceItemToQueryTable(surface.recId, childSurfaceItemId);
                                            }
                                        }
                                    }
                                }
                            } else if (grid.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditType.Grid) {
                                ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", surface.recId + ",1,0," + (int)pNums.FieldType.Tab, "sequence", "pal_");
                                if (surfaceFields.Count > 1 && grid.isTabbed) {
                                    foreach (oSurfaceField item in surfaceFields) {
                                        int surfaceFieldChildChildId = item.recId;
                                        Repeater rptChild = (Repeater)pnl.FindControl("rpt" + surface.name + "Child" + surfaceFieldChildChildId + surfaceField.surfaceFieldName);
                                        if (rptChild != null && rptChild.Controls.Count > 0 && rptChild.Controls[0].Controls.Count > 0)
                                            SaveSurfaceGrid(rptChild, surface.recId, true, parentSurfaceItemId);
                                    }
                                } else {
                                    int surfaceFieldChildChildId = 0;
                                    Repeater rptChild = (Repeater)pnl.FindControl("rpt" + surface.name + "Child" + surfaceFieldChildChildId + surfaceField.surfaceFieldName);
                                    if (rptChild != null && rptChild.Controls.Count > 0 && rptChild.Controls[0].Controls.Count > 0)
                                        SaveSurfaceGrid(rptChild, surface.recId, true, parentSurfaceItemId);
                                }
                            }
                            // Rebinding refreshes the grid after the save; it is skipped when the
                            // form is closing, since the grid will not be shown again.
                            if (!isClosing) {
                                BindChildGrid(surface);
                            }
                        }
                    }
                }
            }
        } catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, base.Session["user"]);
            base.Response.Redirect("/error", false);
        }

        return result;
    }

    /// <summary>
    /// Same save as SaveChildSurfaceData but limited to the grids placed under one named tab, and
    /// optionally one named group in it. Grids reach this method through tab, then group, then grid
    /// field, using each level's recId as the next level's parentId.
    /// </summary>
    private bool SaveChildSurfaceDataSpecificTab(int parentSurfaceItemId, bool isClosing, string tabName, string grpName = "") {
        bool result = true;

        try {
            if (SurfaceApp != null) {
                // The tab is matched by name together with a field type id of 1, with no isActive
                // filter.
                foreach (oSurfaceField surfaceFieldTab in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,surfaceFieldName", SurfaceApp.recId + ",1,"+tabName)) {
                    ArrayList surfaceFieldGroups = new ArrayList();

                    // With a group name only that group under the tab is used; with an empty name
                    // every group whose parentId is the tab is used.
                    if (grpName != string.Empty)
                        surfaceFieldGroups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,parentId,surfaceFieldName", SurfaceApp.recId+",2,"+surfaceFieldTab.recId + "," + grpName);
                    else
                        surfaceFieldGroups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,parentId", SurfaceApp.recId + ",2," + surfaceFieldTab.recId);

                    foreach (oSurfaceField surfaceFieldGroup in surfaceFieldGroups) {
                        // Only active grid fields whose parent is the current group are saved.
                        foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId,parentId", SurfaceApp.recId + ",1," + (int)pNums.FieldType.Grid + "," + surfaceFieldGroup.recId)) {
                            Panel pnl = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + SurfaceApp.recId + "_" + surfaceField.surfaceFieldName);
                            if (pnl != null) {
                                oSurface surface = new oSurface();
                                foreach (oSurface foundSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", surfaceField.relationalSurface, "", "pal_")) {
                                    surface = foundSurface;
                                    break;
                                }
                                // Unlike SaveChildSurfaceData there is no childSurfaceId filter;
                                // every grid with a found related surface is processed.
                                if (surface.recId > 0) {
                                    oSurfaceGridOptions grid = new oSurfaceGridOptions();
                                    foreach (oSurfaceGridOptions foundGridOptions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surface.recId.ToString(), "", "pal_")) {
                                        grid = foundGridOptions;
                                        break;
                                    }
                                    // Read-only grids only have their rows re-saved to the query
                                    // table, as in SaveChildSurfaceData.
                                    if (surfaceField.isReadOnly) {
                                        ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", surface.recId + ",1,0," + (int)pNums.FieldType.Tab, "sequence", "pal_");
                                        if (surfaceFields.Count > 1 && grid.isTabbed) {
                                            foreach (oSurfaceField item in surfaceFields) {
                                                int surfaceFieldChildChildId = item.recId;
                                                Repeater rptChild = (Repeater)pnl.FindControl("rpt" + surface.name + "Child" + surfaceFieldChildChildId + surfaceField.surfaceFieldName);
                                                if (rptChild != null && rptChild.Controls.Count > 0 && rptChild.Controls[0].Controls.Count > 0) {
                                                    foreach (RepeaterItem repeaterItem in rptChild.Items) {
                                                        LinkButton lnkEdit = (LinkButton)repeaterItem.FindControl("lnkEdit");
                                                        if (lnkEdit != null) {
                                                            int childSurfaceItemId = int.Parse(lnkEdit.CommandArgument);
                                                            xData.SaveSurfaceItemToQueryTable(surface.recId, childSurfaceItemId);
                                                        }
                                                    }
                                                }
                                            }
                                        } else {
                                            int surfaceFieldChildChildId = 0;
                                            Repeater rptChild = (Repeater)pnl.FindControl("rpt" + surface.name + "Child" + surfaceFieldChildChildId + surfaceField.surfaceFieldName);
                                            if (rptChild != null && rptChild.Controls.Count > 0 && rptChild.Controls[0].Controls.Count > 0) {
                                                foreach (RepeaterItem repeaterItem in rptChild.Items) {
                                                    LinkButton lnkEdit = (LinkButton)repeaterItem.FindControl("lnkEdit");
                                                    if (lnkEdit != null) {
                                                        int childSurfaceItemId = int.Parse(lnkEdit.CommandArgument);
                                                        xData.SaveSurfaceItemToQueryTable(surface.recId, childSurfaceItemId);
                                                    }
                                                }
                                            }
                                        }
                                    } else if (grid.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditType.Grid) {
                                        ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", surface.recId + ",1,0," + (int)pNums.FieldType.Tab, "sequence", "pal_");
                                        if (surfaceFields.Count > 1 && grid.isTabbed) {
                                            foreach (oSurfaceField item in surfaceFields) {
                                                int surfaceFieldChildChildId = item.recId;
                                                Repeater rptChild = (Repeater)pnl.FindControl("rpt" + surface.name + "Child" + surfaceFieldChildChildId + surfaceField.surfaceFieldName);
                                                if (rptChild != null && rptChild.Controls.Count > 0 && rptChild.Controls[0].Controls.Count > 0)
                                                    SaveSurfaceGrid(rptChild, surface.recId, true, parentSurfaceItemId);
                                            }
                                        } else {
                                            int surfaceFieldChildChildId = 0;
                                            Repeater rptChild = (Repeater)pnl.FindControl("rpt" + surface.name + "Child" + surfaceFieldChildChildId + surfaceField.surfaceFieldName);
                                            if (rptChild != null && rptChild.Controls.Count > 0 && rptChild.Controls[0].Controls.Count > 0)
                                                SaveSurfaceGrid(rptChild, surface.recId, true, parentSurfaceItemId);
                                        }
                                    }
                                    // Skipping the rebind when closing avoids refreshing a grid
                                    // that will not be shown again.
                                    if (!isClosing) {
                                        BindChildGrid(surface);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        } catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, base.Session["user"]);
            base.Response.Redirect("/error", false);
        }

        return result;
    }

    /// <summary>
    /// Saves the form and returns whether the surface item record was written. finish controls the
    /// "edited" note on updates, draft stores the item inactive and skips the query table and child
    /// grid save, isClosing stops child grids from rebinding, and OnlyCurrentTab with grpName
    /// limits the child save to the active tab.
    /// </summary>
    private bool PerformSave(bool finish, bool draft, bool isClosing, bool OnlyCurrentTab = false, string grpName = "") {
        // Set by the form save when the form holds a child grid; on a create it decides whether
        // the parent item is told to save too.
        bool childGrid = false;
        bool surfaceSaved = false;
        oSurfaceItem item = new oSurfaceItem();
        oUser user = new oUser();
        ArrayList updatedFields = new ArrayList();

        try {
            // Without a user in session a blank oUser is used, so createdBy and updatedBy take its
            // default recId.
            if (utils.verifySession("user")) user = (oUser)base.Session["user"];
            if (SurfaceApp != null) {
                oSurface surface = SurfaceApp;
                // An existing item is updated only when it has a record id and the form is not
                // cloning it; a clone takes the create branch below and gets a new record.
                if (SurfaceAppItem != null && SurfaceAppItem.recId > 0 && !IsClone) {
                    item = SurfaceAppItem;

                    item.dateUpdated = DateTime.Now;
                    item.updatedBy = user.recId;
                    // Drafts are saved inactive, e.g. draft true gives isActive false.
                    item.isActive = !draft;
                    item.isDeleted = false;

                    bool res = false;
                    // Published surfaces save through the custom form saver; unpublished ones
                    // collect changed field data in updatedFields for a bulk update after the item
                    // row is written.
                    if (SurfaceApp.isPublished) res = SaveSurfaceFormCustom(ref item, ref childGrid);
                    else res = SaveSurfaceForm(ref item, ref updatedFields, ref childGrid);
                    if (res) {
                        // Field data is only updated after the item row update succeeds, so a
                        // failed item update leaves the fields unchanged.
                        if (xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSurfaceItem), item, "pal_")) {
                            if (updatedFields.Count > 0) xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), updatedFields, "pal_");
                            SurfaceAppItem = item;
                            SurfaceAppItemId = item.recId;
                            surfaceSaved = true;

                            lblResult.Text = "your item was updated successfully.";

                            if (finish) {
                                // The "newItem" marker set after a create suppresses the "edited"
                                // note on the first finishing save after a create, and is cleared
                                // instead.
                                if (!utils.verifySession("newItem") || base.Session["newItem"].ToString() != "saved") {
                                    string caption = "";
                                    // The note's field name is the name of the first active Notes
                                    // field on the surface, or empty when there is none.
                                    foreach (oSurfaceField notesField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.Notes + ",1", "", "pal_")) {
                                        caption = notesField.surfaceFieldName;
                                        break;
                                    }

                                    oNote note = new oNote();
                                    note.moduleId = 10;
                                    note.typeId = 5;
                                    note.entityId = SurfaceAppItemId;
                                    note.title = "Surface Item Details Edited";
                                    note.caption = "The surface item details were edited.";
                                    note.dateSaved = DateTime.Now;
                                    note.userIdSaved = user.recId;
                                    note.isActive = true;
                                    note.fieldName = caption;
                                    note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_");
                                } else {
                                    utils.disposeSession("newItem");
                                }
                            }
                        }
                    }
                } else {
                    // Create path: new items belong to the current surface and record their
                    // creator.
                    item.surfaceId = surface.recId;
                    item.isActive = !draft;
                    item.isDeleted = false;
                    item.dateCreated = DateTime.Now;
                    item.createdBy = user.recId;

                    bool res = false;
                    // Published surfaces need the item row and its recId before the custom form
                    // save, so the item is saved first and the controls are refreshed with it.
                    if (SurfaceApp.isPublished) {
                        item.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), item, "pal_");
                        RefreshControls(item);
                        res = SaveSurfaceFormCustom(ref item, ref childGrid);
                    } else res = SaveSurfaceForm(ref item, ref updatedFields, ref childGrid);
                    if (res) {
                        // Unpublished surfaces save the item row only after the form save
                        // succeeds, so a failed form save writes no item.
                        if (!SurfaceApp.isPublished) item.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), item, "pal_");
                        if (item.recId > 0) {
                            // Only the unpublished path still needs its controls refreshed here;
                            // the published path already did it before its form save.
                            if (!SurfaceApp.isPublished) RefreshControls(item);

                            if (updatedFields.Count > 0) {
                                // New field data is created without an item id, so each row is
                                // stamped with the new recId before it is saved.
                                foreach (oSurfaceFieldData fd in updatedFields) {
                                    fd.surfaceItemId = item.recId;
                                }
                                xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), updatedFields, "pal_");
                            }

                            surfaceSaved = true;

                            SurfaceAppItem = item;
                            SurfaceAppItemId = item.recId;

                            lblResult.Text = "your item was created successfully.";

                            // Images uploaded before the item existed are listed in session as
                            // ";"-separated entries of the form "sourcePath|fileName|fieldId" and
                            // are moved into a folder named after the new item.
                            if (utils.verifySession("SurfaceItemImagesNotLinked")) {
                                string sourceFilePath = string.Empty;
                                string destinationPath = string.Empty;
                                string filename = string.Empty;
                                string surfaceFieldId = string.Empty;
                                foreach (string ImageURL in base.Session["SurfaceItemImagesNotLinked"].ToString().Split(';')) {
                                    sourceFilePath = ImageURL.Split('|')[0];
                                    filename = ImageURL.Split('|')[1];
                                    surfaceFieldId = ImageURL.Split('|')[2];
                                    // The last folder of the source path is replaced by the item
                                    // id: for "D:\img\0\", LastIndexOf gives 8, Substring(0, 7)
                                    // gives "D:\img\" and item 42 gives "D:\img\42\".
                                    destinationPath = sourceFilePath.Substring(0, sourceFilePath.LastIndexOf(@"\") - 1) + item.recId + @"\";

                                    //Move As new URL
                                    utils.validateFolder(destinationPath);
                                    System.IO.File.Move(sourceFilePath + filename, destinationPath + filename);

                                    // The field value for the moved image is rewritten as
                                    // "recId/fileName", e.g. "42/scan.png".
                                    foreach (oSurfaceFieldData sFieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", item.recId + "," + surfaceFieldId, "", "pal_")) {
                                        sFieldData.surfaceFieldValueChar = item.recId + "/" + filename;
                                        xData.UpdateTyped("recId", sFieldData.recId.ToString(), typeof(oSurfaceFieldData), sFieldData, "pal_");
                                    }
                                }

                                utils.disposeSession("SurfaceItemImagesNotLinked");
                            } if (utils.verifySession("PatientDiagnosisItemsNotLinked")) {
                                foreach (oMedicalPatientDiagnosis diagnosis in (ArrayList)base.Session["PatientDiagnosisItemsNotLinked"]) {
                                    diagnosis.surfaceItemId = item.recId;
                                    xData.UpdateTyped("recId", diagnosis.recId.ToString(), typeof(oMedicalPatientDiagnosis), diagnosis, "pal_");
                                }
                            } if (utils.verifySession("PatientBookingItemsNotLinked")) {
                                foreach (oMedicalPatientProcedureBooking booking in (ArrayList)base.Session["PatientBookingItemsNotLinked"]) {
                                    booking.surfaceItemId = item.recId;
                                    xData.UpdateTyped("recId", booking.recId.ToString(), typeof(oMedicalPatientProcedureBooking), booking, "pal_");
                                }
                            }

                            string caption = "";
                            foreach (oSurfaceField notesField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.Notes + ",1", "", "pal_")) {
                                caption = notesField.surfaceFieldName;
                                break;
                            }

                            oNote note = new oNote();
                            note.moduleId = 10;
                            // Creates log a note with typeId 4 and edits with typeId 5, both under
                            // moduleId 10.
                            note.typeId = 4;
                            note.entityId = SurfaceAppItemId;
                            note.title = "Surface Item Created";
                            note.caption = "A new surface item was created.";
                            note.dateSaved = DateTime.Now;
                            note.userIdSaved = user.recId;
                            note.isActive = true;
                            note.fieldName = caption;
                            note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_");

                            // Marks the create so that the next finishing save does not log an
                            // "edited" note.
                            base.Session["newItem"] = "saved";

                            // When the saved form holds a child grid and this control sits under a
                            // parent item, the save bubbles up as a "SaveParentSurfaceItem"
                            // command carrying the parent id.
                            if (childGrid && base.ParentSurfaceItemId > 0) {
                                CommandEventArgs e = new CommandEventArgs("SaveParentSurfaceItem", base.ParentSurfaceItemId);
                                base.RaiseBubbleEvent(null, e);
                            }
                        }
                    }
                    // Cleared on every create attempt, so stale entries do not carry into a later
                    // save.
                    utils.disposeSession("PatientDiagnosisItemsNotLinked");
                    utils.disposeSession("PatientBookingItemsNotLinked");
                }

                // This block runs for both edits and creates, once the item has a record id, so a
                // failed create links nothing to item 0.
                if (item.recId > 0 && utils.verifySession("ImageMapItemsNotLinked")) {
                    foreach (oImageMap imageMap in (ArrayList)base.Session["ImageMapItemsNotLinked"]) {
                        imageMap.surfaceItemId = item.recId;
                        imageMap.isActive = true;
                        xData.UpdateTyped("recId", imageMap.recId.ToString(), typeof(oImageMap), imageMap, "pal_");
                    }
                } utils.disposeSession("ImageMapItemsNotLinked");

                // Complaints follow the same rule as image maps: linked only once the item has a
                // record id, and cleared in every case.
                if (item.recId > 0 && utils.verifySession("PatientComplaintItemsNotLinked")) {
                    foreach (oMedicalPatientComplaints complaint in (ArrayList)base.Session["PatientComplaintItemsNotLinked"]) {
                        complaint.surfaceItemId = item.recId;
                        xData.UpdateTyped("recId", complaint.recId.ToString(), typeof(oMedicalPatientComplaints), complaint, "pal_");
                    }
                }
                utils.disposeSession("PatientComplaintItemsNotLinked");

                // A configured "Surface Save" action runs only after a successful save; a
                // non-empty redirect path it returns is stored in session for later use.
                if (surfaceSaved && SurfaceApp.surfaceActionId > 0) {
                    foreach (oSurfaceAction customAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", SurfaceApp.surfaceActionId.ToString(), "", "pal_")) {
                        if (customAction.action == "Surface Save") {
                            string redirectPath = xSurfaceCustomAction.SurfaceSave(SurfaceApp, SurfaceAppItem, user.recId, System.Configuration.ConfigurationManager.AppSettings["WebAddy"], System.Configuration.ConfigurationManager.AppSettings["admin"], System.Configuration.ConfigurationManager.AppSettings["from"]);
                            if (redirectPath != string.Empty) base.Session["SaveSurfaceActionRedirect"] = redirectPath;
                        }
                    }
                }

                // Each active item code of the user gets its lastUsed value from the session code
                // after its first character, e.g. "A123" gives 123.
                if (utils.verifySession("surfaceCodeUsed")) {
                    foreach (oSurfaceItemCode itemCode in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItemCode), "userId,status", user.recId.ToString() + ",Active", "", "pal_")) {
                        int lastUsed = itemCode.lastUsed;
                        int.TryParse(base.Session["surfaceCodeUsed"].ToString().Substring(1), out lastUsed);
                        itemCode.lastUsed = lastUsed;
                        xData.UpdateTyped("recId", itemCode.recId.ToString(), typeof(oSurfaceItemCode), itemCode, "pal_");
                    }
                }

                // Runs on every save attempt, including drafts and failed saves.
                SetPatientType("PatientType_PatientType_PatientType");

                // Non-draft saves push the item to the query table, save child grids, update
                // action fields, then push the item to the query table again with the extra flag,
                // so the second write sees the child changes.
                if (surfaceSaved && !draft) {
                    if (!SurfaceApp.isPublished) xData.SaveSurfaceItemToQueryTable(item.surfaceId, item.recId);
                    
                    string tbName = ActiveTabPanel;
                    // The tab name is the part after the last "_f", e.g. "tabPanel_fExam" gives
                    // "Exam"; a name with "_f" only at position 0, or none at all, is used
                    // unchanged.
                    if (tbName.Length > 0 && tbName.LastIndexOf("_f") > 0) tbName = tbName.Substring(tbName.LastIndexOf("_f")+2);

                    // Child grids are saved under the item's recId, which on a create is the
                    // record id just assigned.
                    if (OnlyCurrentTab) SaveChildSurfaceDataSpecificTab(item.recId, isClosing, tbName, grpName);
                    else SaveChildSurfaceData(item.recId, isClosing);

                    UpdateSurfaceActionFields(item);

                    if (!SurfaceApp.isPublished) xData.SaveSurfaceItemToQueryTable(item.surfaceId, item.recId, true);
                }
            }
        } catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, base.Session["user"]);
            base.Response.Redirect("/error", false);
        }

        // Returns false when the item row was not written or an exception was handled.
        return surfaceSaved;
    }

    /// <summary>
    /// Updates one existing item from a list of bulk fields and returns true once the item row is
    /// updated. The item is always stored as active and not deleted, so a bulk update also
    /// publishes a draft.
    /// </summary>
    private bool PerformBulkUpdate(oSurfaceItem item, ArrayList bulkFields) {
        bool success = false;

        try {
            // The user comes from the handler rather than the session, unlike PerformSave.
            oUser user = handler.ReturnUser();

            item.dateUpdated = DateTime.Now;
            item.updatedBy = user.recId;
            item.isActive = true;
            item.isDeleted = false;

            ArrayList SurfaceFieldData = new ArrayList();
            // SaveBulkUpdate fills SurfaceFieldData with the field rows to update; a false result
            // skips every write.
            if (SaveBulkUpdate(item, bulkFields, ref SurfaceFieldData)) {
                if (xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSurfaceItem), item, "pal_")) {
                    // The field rows are updated only after the item row update succeeds.
                    xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), SurfaceFieldData, "pal_");

                    // Bulk updates always refresh the query table, whether or not the surface is
                    // published.
                    xData.SaveSurfaceItemToQueryTable(item.surfaceId, item.recId);

                    success = true;

                    string caption = "";
                    foreach (oSurfaceField notesField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.Notes + ",1", "", "pal_")) {
                        caption = notesField.surfaceFieldName;
                        break;
                    }

                    // Logs the same "edited" note as PerformSave, but keyed to the passed item's
                    // recId rather than SurfaceAppItemId.
                    oNote note = new oNote();
                    note.moduleId = 10;
                    note.typeId = 5;
                    note.entityId = item.recId;
                    note.title = "Surface Item Details Edited";
                    note.caption = "The surface item details were edited.";
                    note.dateSaved = DateTime.Now;
                    note.userIdSaved = user.recId;
                    note.isActive = true;
                    note.fieldName = caption;
                    note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_");
                }
            }
        } catch (Exception ex) {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, base.Session["user"]);
            base.Response.Redirect("/error", false);
        }

        return success;
    }
}
