/*
 * Switches a repeater grid between display and inline-edit mode on the server by toggling a
 * "noShow" CSS class, class attributes and visibility on header cells, row buttons, and per-field
 * labels and editors. ToggleGridEdit loads the surface's field definitions once, relabels the
 * header, then walks every repeater row and every qualifying field. For each field it finds the
 * controls by the field name, bare or with an lbl, td, div or lblchk prefix, and picks the editor
 * by field type. ToggleRowEdit instead targets the one row whose edit button's command argument
 * equals the item id and hands it to SetRowMode. Both methods catch any exception, report it with
 * the session user and redirect to the error page.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using framework_business;
using framework_library;

#region examinationAuthoringandModeration_grid
public partial class controls_surface_custom_ExaminationAuthoringandModeration_grid : ISurfaceBase {
    #region custom functions associated with surface
    /// <summary>
    /// Applies one mode to the header and to every data row of rptEdit, not only to the row
    /// matching itemID; calling it with false reverses each change made with true.
    /// </summary>
    private void ToggleGridEdit(Boolean editMode, System.Web.UI.WebControls.Repeater rptEdit, int itemID, int surfaceId) {
        try {
            // Field definitions are loaded once and reused for every row; the filter and switch
            // below read isGrid, isActive, surfaceFieldTypeId, surfaceFieldName and isCurrency
            // from each.
            ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId",
                surfaceId.ToString(), "sequence", "pal_", false/*isHst*/);
            
            System.Web.UI.HtmlControls.HtmlTableCell th2Edit = null;
            System.Web.UI.HtmlControls.HtmlTableCell th2Remove = null;
            // The header cells are looked up under the first child of the repeater's first
            // control; a repeater with no controls throws here, and the catch block then
            // redirects.
            th2Edit = (System.Web.UI.HtmlControls.HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            th2Remove = (System.Web.UI.HtmlControls.HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thRemove");

            // In edit mode the Edit and Delete header columns are relabelled Save and Cancel,
            // matching the row buttons shown below; any header cell missing from the template is
            // skipped.
            if (editMode) {
                if (th2Edit != null)
                    th2Edit.InnerText = "Save";
                if (th2Remove != null)
                    th2Remove.InnerText = "Cancel";
            } else {
                if (th2Edit != null)
                    th2Edit.InnerText = "Edit";
                if (th2Remove != null)
                    th2Remove.InnerText = "Delete";
            }

            // Items holds only the data rows, so header and footer templates are not visited by
            // this loop.
            foreach (RepeaterItem r in rptEdit.Items) {
                LinkButton btnEdit = null;
                LinkButton btnSaveRow = null;
                LinkButton btnRemove = null;
                LinkButton btnCancel = null;
                LinkButton btnView = null;

                btnEdit = (LinkButton)r.FindControl("lnkEdit");
                btnSaveRow = (LinkButton)r.FindControl("lnkSaveRow");
                btnRemove = (LinkButton)r.FindControl("lnkRemove");
                btnCancel = (LinkButton)r.FindControl("lnkCancel");
                btnView = (LinkButton)r.FindControl("lnkView");

                // Edit mode shows Save and Cancel and hides Edit, Remove and View; the else branch
                // is the exact inverse, and any button absent from the row template is skipped.
                if (editMode) {
                    if (btnEdit != null)
                        btnEdit.AddCssClass("noShow");
                    if (btnSaveRow != null)
                        btnSaveRow.RemoveCssClass("noShow");
                    if (btnRemove != null)
                        btnRemove.AddCssClass("noShow");
                    if (btnCancel != null)
                        btnCancel.RemoveCssClass("noShow");
                    if (btnView != null)
                        btnView.AddCssClass("noShow");
                } else {
                    if (btnEdit != null)
                        btnEdit.RemoveCssClass("noShow");
                    if (btnSaveRow != null)
                        btnSaveRow.AddCssClass("noShow");
                    if (btnRemove != null)
                        btnRemove.RemoveCssClass("noShow");
                    if (btnCancel != null)
                        btnCancel.AddCssClass("noShow");
                    if (btnView != null)
                        btnView.RemoveCssClass("noShow");
                }

                foreach (oSurfaceField f in fields) {
                    // A field is handled if it is an active grid field whose type is not in the
                    // excluded list, or if it is named ParentSurfaceItemId, which bypasses every
                    // other test. For example, an active grid Int field passes, while a Text field
                    // passes only under that name.
                    if ((f.isGrid && f.isActive &&
                        f.surfaceFieldTypeId != (int)pNums.FieldType.Char &&
                        f.surfaceFieldTypeId != (int)pNums.FieldType.Lang &&
                        f.surfaceFieldTypeId != (int)pNums.FieldType.ImageSingle &&
                        f.surfaceFieldTypeId != (int)pNums.FieldType.FileSingle &&
                        f.surfaceFieldTypeId != (int)pNums.FieldType.Link &&
                        f.surfaceFieldTypeId != (int)pNums.FieldType.ImageMultiple &&
                        f.surfaceFieldTypeId != (int)pNums.FieldType.FileMultiple &&
                        f.surfaceFieldTypeId != (int)pNums.FieldType.Html &&
                        f.surfaceFieldTypeId != (int)pNums.FieldType.TopTen &&
                        f.surfaceFieldTypeId != (int)pNums.FieldType.PortalSingle &&
                        f.surfaceFieldTypeId != (int)pNums.FieldType.KeyWord &&
                        f.surfaceFieldTypeId != (int)pNums.FieldType.SqlStatement &&
                        f.surfaceFieldTypeId != (int)pNums.FieldType.PortalMultiple &&
                        f.surfaceFieldTypeId != (int)pNums.FieldType.Comment &&
                        f.surfaceFieldTypeId != (int)pNums.FieldType.DateTime &&
                        f.surfaceFieldTypeId != (int)pNums.FieldType.Text &&
                        f.surfaceFieldTypeId != (int)pNums.FieldType.Pin) ||
                        f.surfaceFieldName == "ParentSurfaceItemId") {
                        //get editing field lable
                        Label lbl2Edit = (Label)r.FindControl("lbl" + f.surfaceFieldName);

                        // The read-only label is hidden in edit mode so the editor can take its
                        // place; the Text case below reverses this.
                        if (lbl2Edit != null) {
                            // For a currency label inside an HtmlGenericControl wrapper, the
                            // wrapper's whole class attribute is replaced rather than the label's,
                            // so any other classes on that wrapper are lost.
                            if (f.isCurrency && lbl2Edit.Parent.GetType() == typeof(HtmlGenericControl)) {
                                HtmlGenericControl lblGroup = (HtmlGenericControl)lbl2Edit.Parent;

                                if (editMode) {
                                    lblGroup.Attributes.Remove("class");
                                    lblGroup.Attributes.Add("class", "input-group noShow");
                                } else {
                                    lblGroup.Attributes.Remove("class");
                                    lblGroup.Attributes.Add("class", "input-group");
                                }
                            } else if (editMode)
                                lbl2Edit.AddCssClass("noShow");
                            else
                                lbl2Edit.RemoveCssClass("noShow");
                        }

                        System.Web.UI.HtmlControls.HtmlTableCell td2Edit = (System.Web.UI.HtmlControls.HtmlTableCell)r.FindControl("td" + f.surfaceFieldName);

                        // Edit mode sets the cell class to noPad; leaving edit mode removes the
                        // entire class attribute, not just noPad.
                        if (td2Edit != null) {
                            if (editMode)
                                td2Edit.Attributes.Add("class", "noPad");
                            else
                                td2Edit.Attributes.Remove("class");
                        }

                        //get editing field control
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), f.surfaceFieldTypeId)) {
                            // Pass and Bit fields get no editor, and continue skips the label
                            // reset after the switch, so in edit mode their label stays hidden.
                            case pNums.FieldType.Pass:
                                //do nothing
                                continue;

                            case pNums.FieldType.Bit:
                                //do nothing
                                continue;

                            // Email, Int and File editors are plain TextBoxes named exactly as the
                            // field, shown in edit mode and hidden otherwise.
                            case pNums.FieldType.Email:
                                TextBox txtEmail = (TextBox)r.FindControl(f.surfaceFieldName);

                                if (txtEmail != null) {
                                    if (editMode)
                                        txtEmail.RemoveCssClass("noShow");
                                    else
                                        txtEmail.AddCssClass("noShow");
                                }
                                continue;

                            case pNums.FieldType.Int:
                                TextBox txtInt = (TextBox)r.FindControl(f.surfaceFieldName);

                                if (txtInt != null) {
                                    if (editMode)
                                        txtInt.RemoveCssClass("noShow");
                                    else
                                        txtInt.AddCssClass("noShow");
                                }
                                continue;

                            case pNums.FieldType.Decimal:
                                TextBox txtDecimal = (TextBox)r.FindControl(f.surfaceFieldName);
                                if (txtDecimal == null)
                                    continue;

                                // A currency decimal editor is toggled through its wrapper group,
                                // in the opposite sense to the currency label's group above:
                                // visible in edit mode, noShow otherwise.
                                if (f.isCurrency && txtDecimal.Parent.GetType() == typeof(HtmlGenericControl)) {
                                    HtmlGenericControl decimalGroup = (HtmlGenericControl)txtDecimal.Parent;
                                    if (decimalGroup == null)
                                        continue;

                                    if (editMode) {
                                        decimalGroup.Attributes.Remove("class");
                                        decimalGroup.Attributes.Add("class", "input-group");
                                    } else {
                                        decimalGroup.Attributes.Remove("class");
                                        decimalGroup.Attributes.Add("class", "input-group noShow");
                                    }
                                } else {
                                    if (editMode)
                                        txtDecimal.RemoveCssClass("noShow");
                                    else
                                        txtDecimal.AddCssClass("noShow");
                                }
                                continue;

                            case pNums.FieldType.DD:
                                // The dropdown's visibility is carried by its div wrapper, so both
                                // the wrapper and the list must exist before anything changes.
                                HtmlGenericControl itemEditDD = (HtmlGenericControl)r.FindControl("div" + f.surfaceFieldName);
                                DropDownList ddlEdit = (DropDownList)r.FindControl(f.surfaceFieldName);

                                if (itemEditDD != null && ddlEdit != null) {
                                    if (editMode) {
                                        // The stored value is matched by the label's display text,
                                        // not by item value. If no item has that text, or there is
                                        // no label, the current selection is kept.
                                        if (lbl2Edit != null && ddlEdit.Items.FindByText(lbl2Edit.Text) != null) {
                                            // Clearing first keeps only one item selected, since a
                                            // DropDownList with more than one selected item throws
                                            // when rendered.
                                            ddlEdit.ClearSelection();
                                            ddlEdit.Items.FindByText(lbl2Edit.Text).Selected = true;
                                        }
                                        // Removing the whole class attribute shows the wrapper;
                                        // leaving edit mode sets it to noShow.
                                        itemEditDD.Attributes.Remove("class");
                                    } else {
                                        itemEditDD.Attributes.Add("class", "noShow");
                                    }
                                }
                                continue;

                            case pNums.FieldType.ListBox:
                                ListBox lstEdit = (ListBox)r.FindControl(f.surfaceFieldName);

                                if (lstEdit != null) {
                                    if (editMode) {
                                        // A field with an editor but no matching label keeps its
                                        // current selection.
                                        string selText = lbl2Edit != null ? lbl2Edit.Text : null;
                                        if (selText != null) lstEdit.ClearSelection();

                                        // The label text is read as a semicolon-separated list and
                                        // each part is compared trimmed; for example "Red; Blue"
                                        // selects the items "Red" and "Blue". An empty label
                                        // clears the selection and then matches only items whose
                                        // trimmed text is empty.
                                        foreach (string part in (selText == null ? new string[0] : selText.Split(';'))) {
                                            foreach (ListItem li in lstEdit.Items) {
                                                if (li.Text.Trim() == part.Trim())
                                                    li.Selected = true;
                                            }
                                        }
                                        // The list box is hidden through Visible rather than CSS,
                                        // so outside edit mode it is not rendered to the page at
                                        // all.
                                        lstEdit.Visible = true;
                                    } else {
                                        lstEdit.Visible = false;
                                    }
                                }
                                continue;

                            case pNums.FieldType.Date:
                                TextBox txtDate = (TextBox)r.FindControl(f.surfaceFieldName);
                                if (txtDate == null)
                                    continue;
                                // The date TextBox's parent is cast to HtmlGenericControl; any
                                // other parent type throws, and the catch block then redirects.
                                HtmlGenericControl div = (HtmlGenericControl)txtDate.Parent;

                                // The wrapper keeps its input-group date classes in both modes and
                                // only gains noShow outside edit mode.
                                if (div != null) {
                                    if (editMode) {
                                        div.Attributes.Remove("class");
                                        div.Attributes.Add("class", "input-group date");
                                    } else {
                                        div.Attributes.Remove("class");
                                        div.Attributes.Add("class", "input-group date noShow");
                                    }
                                }
                                continue;

                            // Binary fields can be rendered as either a server CheckBox or an
                            // HtmlInputCheckBox, so the control type is checked by name. If no
                            // control is found, the field is skipped.
                            case pNums.FieldType.Binary:
                                //gets the control type and assigns to current
                                if (r.FindControl(f.surfaceFieldName) == null)
                                    continue;
                                // The match is on the exact runtime type name, so a subclass of
                                // either checkbox type matches neither branch and is left
                                // unchanged.
                                if (r.FindControl(f.surfaceFieldName).GetType().Name == "CheckBox") {
                                    CheckBox chk = (CheckBox)r.FindControl(f.surfaceFieldName);
                                    // The lblchk checkbox is the display copy shown outside edit
                                    // mode; both it and the editor must exist for either to be
                                    // toggled.
                                    CheckBox lblchk = (CheckBox)r.FindControl("lblchk" + f.surfaceFieldName);

                                    if (chk != null && lblchk != null) {
                                        if (editMode) {
                                            lblchk.AddCssClass("noShow");
                                            chk.RemoveCssClass("noShow");
                                        } else {
                                            lblchk.RemoveCssClass("noShow");
                                            chk.AddCssClass("noShow");
                                        }
                                    }
                                } else if (r.FindControl(f.surfaceFieldName).GetType().Name == "HtmlInputCheckBox") {
                                    // HtmlInputCheckBox is toggled through its raw class
                                    // attribute, which is set to noShow or removed entirely.
                                    HtmlInputCheckBox chk = (HtmlInputCheckBox)r.FindControl(f.surfaceFieldName);
                                    HtmlInputCheckBox lblchk = (HtmlInputCheckBox)r.FindControl("lblchk" + f.surfaceFieldName);

                                    if (chk != null && lblchk != null) {
                                        if (editMode) {
                                            lblchk.Attributes.Add("class", "noShow");
                                            chk.Attributes.Remove("class");
                                        } else {
                                            chk.Attributes.Add("class", "noShow");
                                            lblchk.Attributes.Remove("class");
                                        }
                                    }
                                }
                                continue;

                            case pNums.FieldType.File:
                                TextBox txtFile = (TextBox)r.FindControl(f.surfaceFieldName);
                                if (txtFile == null)
                                    continue;
                                if (editMode)
                                    txtFile.RemoveCssClass("noShow");
                                else
                                    txtFile.AddCssClass("noShow");
                                continue;

                            case pNums.FieldType.Text:
                                // Text is the only case that falls out of the switch; since the
                                // filter excludes Text, it is reached only by a Text field named
                                // ParentSurfaceItemId.
                                break;

                            default:
                                continue;
                        }
                        // Makes the label visible again even in edit mode, undoing the hide
                        // applied above, so that field is shown read-only in every mode.
                        if (lbl2Edit != null)
                            lbl2Edit.RemoveCssClass("noShow");
                    }
                }
            }
        } catch (Exception x) {
            // One exception anywhere aborts the rest of the header, rows and fields; the error is
            // reported along with the session user.
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, x, Session["user"], true);
            // Passing false to Redirect leaves the current response running instead of ending it.
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Affects only the row whose lnkEdit command argument parses to itemId; every other row is
    /// left as it is.
    /// </summary>
    private void ToggleRowEdit(int itemId, oSurfaceItem item, bool editMode, System.Web.UI.WebControls.RepeaterItem rptItem) {
        try {
            // A new empty list is passed by reference on each call, so nothing collected in it
            // carries over between rows or calls.
            ArrayList parents = new ArrayList();
            LinkButton lnkRpt = (LinkButton)rptItem.FindControl("lnkEdit");

            // A row without lnkEdit, or one whose command argument is not an integer, throws here
            // and is handled by the catch block instead of being skipped.
            if (int.Parse(lnkRpt.CommandArgument) == itemId)
                SetRowMode(rptItem, item, editMode, ref parents);
        } catch (Exception x) {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, x, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
#endregion
