/*
 * Switches the rows of a repeater-based grid between a read-only display state and an inline edit
 * state, mostly by adding or removing the "noShow" CSS class on paired display and editor
 * controls. ToggleGridEdit fetches the surface's field definitions once and relabels the two
 * action header cells. For every row it then swaps the action links and, for each grid field,
 * hides or shows the label and the editor control chosen by the field type. Control IDs are
 * derived from the field name: "lbl" + name for the label, "td" + name for the cell, and the bare
 * name for the editor. ToggleRowEdit acts only on the row whose edit link carries the given item
 * id and passes that row to SetRowMode. Both methods log any exception with the session user and
 * redirect to "/error".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.Web.UI;
using framework_business;
using System.Reflection;
using System.IO;
using framework_library;

public partial class controls_surface_custom_ExaminationDocumentPack_view : ISurfaceBase
{
    /// <summary>
    /// Applies one state to every row of rptEdit at once; surfaceId selects which field definitions
    /// drive the per-row control lookups.
    /// </summary>
    private void ToggleGridEdit(bool editMode, Repeater rptEdit, int itemID, int surfaceId)
    {
        try
        {
            // The field list is fetched once, before the row loop, and reused for every row, so
            // each row is handled against the same ordered set of fields.
            ArrayList alFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence", "pal_", false);

            // The header cells are looked up under the repeater's first child control. If the
            // repeater has no child controls, this indexing throws and the catch block handles it.
            HtmlTableCell th = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell thr = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thRemove");
            // The two action columns change meaning with the state: Save/Cancel while editing,
            // Edit/Delete while displaying.
            if (editMode)
            {
                if (th != null) th.InnerText = "Save";
                if (thr != null) thr.InnerText = "Cancel";
            }
            else
            {
                if (th != null) th.InnerText = "Edit";
                if (thr != null) thr.InnerText = "Delete";
            }

            foreach (RepeaterItem item in rptEdit.Items)
            {
                LinkButton lbe = null;
                LinkButton lbs = null;
                LinkButton lbr = null;
                LinkButton lbc = null;
                LinkButton lbv = null;
                lbe = (LinkButton)item.FindControl("lnkEdit");
                lbs = (LinkButton)item.FindControl("lnkSaveRow");
                lbr = (LinkButton)item.FindControl("lnkRemove");
                lbc = (LinkButton)item.FindControl("lnkCancel");
                lbv = (LinkButton)item.FindControl("lnkView");
                // In edit mode only the save and cancel links stay visible, and edit, remove and
                // view are hidden; display mode reverses this. Each missing link is skipped on its
                // own, so a row template without some of them still works.
                if (editMode)
                {
                    if (lbe != null) lbe.AddCssClass("noShow");
                    if (lbs != null) lbs.RemoveCssClass("noShow");
                    if (lbr != null) lbr.AddCssClass("noShow");
                    if (lbc != null) lbc.RemoveCssClass("noShow");
                    if (lbv != null) lbv.AddCssClass("noShow");
                }
                else
                {
                    if (lbe != null) lbe.RemoveCssClass("noShow");
                    if (lbs != null) lbs.AddCssClass("noShow");
                    if (lbr != null) lbr.RemoveCssClass("noShow");
                    if (lbc != null) lbc.AddCssClass("noShow");
                    if (lbv != null) lbv.RemoveCssClass("noShow");
                }

                // A field is skipped when it is not a grid field, is inactive, or has one of the
                // listed type ids. The one exception is a field named ParentSurfaceItemId, which
                // is always processed. For example, a ParentSurfaceItemId field with isGrid false
                // makes the whole condition false, so it reaches the lookups below.
                foreach (oSurfaceField field in alFields)
                {
                    //also note that there are fields that are not included in the grid display (checkbox lists) that should not be displayed
                    //or some sort of null exception will be returned - 

                    //many skipped delimiters because they are only trafficking data between the form and the database and need not be displayed
                    if ((!field.isGrid || field.isActive == false || field.surfaceFieldTypeId == 1 || field.surfaceFieldTypeId == 2
                        || field.surfaceFieldTypeId == 16 || field.surfaceFieldTypeId == 12 || field.surfaceFieldTypeId == 10
                        || field.surfaceFieldTypeId == 24 || field.surfaceFieldTypeId == 18 || field.surfaceFieldTypeId == 28
                        || field.surfaceFieldTypeId == 22 || field.surfaceFieldTypeId == 14 || field.surfaceFieldTypeId == 11
                        || field.surfaceFieldTypeId == 29 || field.surfaceFieldTypeId == 23 || field.surfaceFieldTypeId == 21
                        || field.surfaceFieldTypeId == 19 || field.surfaceFieldTypeId == 13 || field.surfaceFieldTypeId == 27)
                        && field.surfaceFieldName != "ParentSurfaceItemId"
                        )
                    {
                        continue;
                    }

                    // lbl may be null. It is also read later by the Select, MultiSelect and Locked
                    // cases, so it must be resolved before the switch.
                    Label lbl = (Label)item.FindControl("lbl" + field.surfaceFieldName);
                    // Enum.ToObject does not validate the number, so an id with no named FieldType
                    // member still converts and ends up in the default branch, which changes
                    // nothing.
                    pNums.FieldType newFieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId);

                    // A currency label inside an HtmlGenericControl is hidden by replacing the
                    // wrapper's whole class attribute, which hides the wrapper and everything in
                    // it. The type test is exact, so a subclass of HtmlGenericControl falls to the
                    // plain label toggle.
                    if (lbl != null && field.isCurrency && lbl.Parent.GetType() == typeof(HtmlGenericControl))
                    {
                        HtmlGenericControl hgc = (HtmlGenericControl)lbl.Parent;
                        if (editMode == true)
                        {
                            hgc.Attributes.Remove("class");
                            hgc.Attributes.Add("class", "input-group noShow");
                        }
                        else
                        {
                            hgc.Attributes.Remove("class");
                            hgc.Attributes.Add("class", "input-group");
                        }
                    }
                    else
                    {
                        if (lbl != null && editMode) lbl.AddCssClass("noShow");
                        else if (lbl != null) lbl.RemoveCssClass("noShow");
                    }

                    // The cell's class attribute is set to exactly "noPad" in edit mode and
                    // removed in display mode, so no other class on the cell survives either
                    // state.
                    HtmlTableCell tdc = (HtmlTableCell)item.FindControl("td" + field.surfaceFieldName);
                    if (tdc != null)
                        if (editMode)
                            tdc.Attributes.Add("class", "noPad");
                        else
                            tdc.Attributes.Remove("class");

                    // The field type decides which editor control is toggled. The types listed
                    // first have no editor here, so for them only the label and cell changes above
                    // apply.
                    switch (newFieldType)
                    {
                        case pNums.FieldType.CalcCurrency:
                        case pNums.FieldType.CalcDate:
                        case pNums.FieldType.CalcNumeric:
                        case pNums.FieldType.CalcPercent:
                        case pNums.FieldType.CalcTime:
                        case pNums.FieldType.Delimiter:
                        case pNums.FieldType.Notes:
                        case pNums.FieldType.Numeric:
                        case pNums.FieldType.Summary:
                        case pNums.FieldType.SummaryGrid:
                            {
                                break;
                            }
                        case pNums.FieldType.CalculatedCurrency:
                        case pNums.FieldType.CalculatedPercentage:
                        case pNums.FieldType.Currency:
                        case pNums.FieldType.Percentage:
                        case pNums.FieldType.Text:
                            {
                                // The editor is a TextBox whose ID is the bare field name; it is
                                // shown in edit mode and hidden otherwise.
                                TextBox txt = (TextBox)item.FindControl(field.surfaceFieldName);
                                if (txt != null)
                                {
                                    //this is here because in control field surfaces, there are no labels (or tatilesvisible) so it breaks
                                    //on the lbl == null check (above)
                                    if (editMode)
                                        txt.RemoveCssClass("noShow");
                                    else
                                        txt.AddCssClass("noShow");
                                }
                                break;
                            }
                        // A continue inside this switch leaves both the switch and the current
                        // field, then moves on to the next field of the same row, not to the next
                        // row.
                        case pNums.FieldType.AutoNumber:
                        case pNums.FieldType.AutoNumeric:
                            {
                                TextBox txt = (TextBox)item.FindControl(field.surfaceFieldName);
                                if (txt == null)
                                    continue;
                                // For currency auto-number fields the wrapper's whole class is
                                // rewritten: "input-group" in edit mode and "input-group noShow"
                                // in display mode.
                                if (field.isCurrency && txt.Parent.GetType() == typeof(HtmlGenericControl))
                                {
                                    HtmlGenericControl hgc = (HtmlGenericControl)txt.Parent;
                                    if (hgc == null)
                                        continue;
                                    if (editMode == true)
                                    {

                                        hgc.Attributes.Remove("class");
                                        hgc.Attributes.Add("class", "input-group");
                                    }
                                    else
                                    {
                                        hgc.Attributes.Remove("class");
                                        hgc.Attributes.Add("class", "input-group noShow");
                                    }
                                }
                                else
                                {
                                    if (editMode)
                                        txt.RemoveCssClass("noShow");
                                    else
                                        txt.AddCssClass("noShow");
                                }
                                break;
                            }
                        case pNums.FieldType.Select:
                            {
                                // The label text left from display mode is used to preselect the
                                // dropdown.
                                DropDownList txt = (DropDownList)item.FindControl(field.surfaceFieldName);
                                if (txt != null)
                                {
                                    if (editMode)
                                    {
                                        // Edit mode selects the option whose text matches the
                                        // label text; with no label or no match the current
                                        // selection is kept.
                                        ListItem selItem = lbl != null ? txt.Items.FindByText(lbl.Text) : null;
                                        if (selItem != null) { txt.ClearSelection(); selItem.Selected = true; }
                                        txt.RemoveCssClass("noShow");
                                    }
                                    else
                                        txt.AddCssClass("noShow");
                                }
                                break;
                            }
                        case pNums.FieldType.Checkbox:
                            {
                                CheckBox chk = null;
                                CheckBox lblChk = null;
                                // The same field name may be bound to a server CheckBox or an
                                // HtmlInputCheckBox, so the concrete type is checked by name
                                // before casting. A field with no matching control is skipped.
                                if (item.FindControl(field.surfaceFieldName) == null)
                                    continue;
                                // The type test compares the exact type name, so a control of any
                                // other type, including a subclass of CheckBox, falls through both
                                // branches unchanged.
                                if (item.FindControl(field.surfaceFieldName).GetType().Name == "CheckBox")
                                {
                                    chk = (CheckBox)item.FindControl(field.surfaceFieldName);
                                    // The "lblchk" + name checkbox is the display copy. Both it
                                    // and the editor must exist, or the field is skipped for this
                                    // row.
                                    lblChk = (CheckBox)item.FindControl("lblchk" + field.surfaceFieldName);
                                    if (chk == null || lblChk == null)
                                        continue;
                                    if (editMode)
                                    {
                                        lblChk.AddCssClass("noShow");
                                        chk.RemoveCssClass("noShow");
                                    }
                                    else
                                    {
                                        lblChk.RemoveCssClass("noShow");
                                        chk.AddCssClass("noShow");
                                    }
                                }
                                else if (item.FindControl(field.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                {
                                    System.Web.UI.HtmlControls.HtmlInputCheckBox chk2 = (System.Web.UI.HtmlControls.HtmlInputCheckBox)item.FindControl(field.surfaceFieldName);
                                    System.Web.UI.HtmlControls.HtmlInputCheckBox lblChk2 = (System.Web.UI.HtmlControls.HtmlInputCheckBox)item.FindControl("lblchk" + field.surfaceFieldName);
                                    if (chk2 == null || lblChk2 == null)
                                        continue;
                                    if (editMode)
                                    {
                                        // For HtmlInputCheckBox the class attribute is set to
                                        // exactly "noShow" or removed entirely, rather than
                                        // adjusted through AddCssClass/RemoveCssClass.
                                        lblChk2.Attributes.Add("class", "noShow");
                                        chk2.Attributes.Remove("class");
                                    }
                                    else
                                    {
                                        chk2.Attributes.Add("class", "noShow");
                                        lblChk2.Attributes.Remove("class");
                                    }
                                }
                                break;
                            }
                        case pNums.FieldType.File:
                            {
                                break;
                            }
                        case pNums.FieldType.MultiSelect:
                            {
                                // Unlike the other editors, the list box is toggled through
                                // Visible, so in display mode it is not rendered at all.
                                ListBox chk = (ListBox)item.FindControl(field.surfaceFieldName);
                                if (chk == null)
                                    continue;
                                if (editMode)
                                {
                                    // The label holds the chosen options separated by semicolons.
                                    // For example, "Red; Blue" splits into "Red" and " Blue", both
                                    // are trimmed, and items whose trimmed text is "Red" or "Blue"
                                    // get selected. The old selection is cleared only when a label
                                    // exists, and with no label the current selection is kept.
                                    string opt = lbl != null ? lbl.Text : null;
                                    if (opt != null) chk.ClearSelection();
                                    foreach (string o in (opt == null ? new string[0] : opt.Split(';')))
                                    {
                                        foreach (ListItem li in chk.Items)
                                            if (li.Text.Trim() == o.Trim())
                                                li.Selected = true;
                                    }

                                    chk.Visible = true;

                                }
                                else
                                {
                                    chk.Visible = false;
                                }
                                break;
                            }
                        case pNums.FieldType.Date:
                            {
                                TextBox txt = (TextBox)item.FindControl(field.surfaceFieldName);
                                if (txt == null)
                                    continue;
                                // The text box's parent is cast without a type check. A parent
                                // that is not an HtmlGenericControl throws, and the catch block
                                // handles it.
                                HtmlGenericControl hgc = (HtmlGenericControl)txt.Parent;
                                if (hgc == null)
                                    continue;

                                // The wrapper's class is rewritten whole, keeping "input-group
                                // date" and adding "noShow" only in display mode.
                                if (editMode)
                                {
                                    hgc.Attributes.Remove("class");
                                    hgc.Attributes.Add("class", "input-group date");
                                }
                                else
                                {
                                    hgc.Attributes.Remove("class");
                                    hgc.Attributes.Add("class", "input-group date noShow");
                                }
                                break;
                            }
                        case pNums.FieldType.Memo:
                            {
                                // A read-only memo keeps its display state; only the label toggle
                                // above has run for it.
                                if (field.isReadOnly == true)
                                    continue;
                                System.Web.UI.HtmlControls.HtmlTextArea txt = (System.Web.UI.HtmlControls.HtmlTextArea)item.FindControl(field.surfaceFieldName);
                                if (txt == null)
                                    continue;
                                if (editMode)
                                {
                                    // Edit mode removes the "noShow" text from the existing class
                                    // and keeps the rest. For example, "form-control noShow"
                                    // becomes "form-control". Display mode instead sets the class
                                    // to exactly "noShow".
                                    txt.Attributes["class"] = (txt.Attributes["class"] ?? "").Replace("noShow", "").Trim();
                                }
                                else
                                {
                                    txt.Attributes.Add("class", "noShow");
                                }
                                break;
                            }
                        case pNums.FieldType.Locked:
                            {
                                // A locked field's label is shown in both modes, which reverses
                                // the edit-mode hide applied to the label earlier.
                                if (lbl != null)
                                    lbl.RemoveCssClass("noShow");
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            // The failure is logged with the method name and the session user. Redirect with false
            // does not end the response, so page processing continues after this call.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name.ToString(), ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Only the row whose edit link's CommandArgument equals itemId is passed on. alFields starts
    /// empty and is handed to SetRowMode by reference.
    /// </summary>
    private void ToggleRowEdit(int itemId, oSurfaceItem item, bool editMode, RepeaterItem rptItem)
    {
        try
        {
            ArrayList alFields = new ArrayList();
            LinkButton lbe = (LinkButton)rptItem.FindControl("lnkEdit");
            // For example, CommandArgument "42" with itemId 42 calls SetRowMode. A missing edit
            // link or a non-numeric argument throws here, and the catch block handles it.
            if (int.Parse(lbe.CommandArgument) == itemId)
                SetRowMode(rptItem, item, editMode, ref alFields);
        }
        catch (Exception ex)
        {
            // Failures are handled the same way as in ToggleGridEdit: logged with the session
            // user, then a redirect to "/error" without ending the response.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name.ToString(), ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
