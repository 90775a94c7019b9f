/*
 * Switches a repeater-based grid between read-only display and in-place editing by showing or
 * hiding server controls, mostly by adding or removing the "noShow" CSS class. ToggleGridEdit
 * handles the whole grid: it relabels the header action cells, flips each row's action links,
 * then, for every qualifying field of the surface, hides the row's display label and reveals the
 * editor control that matches the field type. The editors are found by ids built from the field
 * name. ToggleRowEdit handles a single row: it checks that the row's edit link belongs to the
 * given item and then hands the work to SetRowMode. Both methods log any exception and redirect to
 * the error page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;

using framework_business;
using framework_library;

public partial class controls_surface_custom_SubjectManagement_grid : ISurfaceBase
{
    /// <summary>
    /// Applies edit or view mode to every row of rptEdit at once; itemID is not read here. Calling
    /// it again with the opposite flag undoes the change, because each branch below has a mirror in
    /// the other mode.
    /// </summary>
    private void ToggleGridEdit(bool editMode, Repeater rptEdit, int itemID, int surfaceId)
    {
        try
        {
            // The surface's field definitions are fetched once, before the row loop, and reused
            // for every row; they decide which per-field controls each row is searched for.
            var fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence", "pal_", false);

            // The header cells are looked up under the first child of the repeater's first
            // control. A missing cell is tolerated by the null checks below, but a repeater with
            // no child controls throws here and ends in the catch block.
            var thEdit = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            var thRemove = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thRemove");

            // The header action cells change their captions ("Edit"/"Delete" become
            // "Save"/"Cancel") so they match the links shown in each row.
            if (editMode)
            {
                if (thEdit != null)
                    thEdit.InnerText = "Save";
                if (thRemove != null)
                    thRemove.InnerText = "Cancel";
            }
            else
            {
                if (thEdit != null)
                    thEdit.InnerText = "Edit";
                if (thRemove != null)
                    thRemove.InnerText = "Delete";
            }

            // Every row's link buttons and field controls are toggled the same way; a control
            // missing from a row's template is skipped through the null checks.
            foreach (RepeaterItem item in rptEdit.Items)
            {
                LinkButton lnkEdit = null;
                LinkButton lnkSave = null;
                LinkButton lnkRemove = null;
                LinkButton lnkCancel = null;
                LinkButton lnkView = null;

                lnkEdit = (LinkButton)item.FindControl("lnkEdit");
                lnkSave = (LinkButton)item.FindControl("lnkSaveRow");
                lnkRemove = (LinkButton)item.FindControl("lnkRemove");
                lnkCancel = (LinkButton)item.FindControl("lnkCancel");
                lnkView = (LinkButton)item.FindControl("lnkView");

                // In edit mode, Save and Cancel replace Edit, Remove and View. View mode reverses
                // all five links.
                if (editMode)
                {
                    if (lnkEdit != null)
                        lnkEdit.AddCssClass("noShow");
                    if (lnkSave != null)
                        lnkSave.RemoveCssClass("noShow");
                    if (lnkRemove != null)
                        lnkRemove.AddCssClass("noShow");
                    if (lnkCancel != null)
                        lnkCancel.RemoveCssClass("noShow");
                    if (lnkView != null)
                        lnkView.AddCssClass("noShow");
                }
                else
                {
                    if (lnkEdit != null)
                        lnkEdit.RemoveCssClass("noShow");
                    if (lnkSave != null)
                        lnkSave.AddCssClass("noShow");
                    if (lnkRemove != null)
                        lnkRemove.RemoveCssClass("noShow");
                    if (lnkCancel != null)
                        lnkCancel.AddCssClass("noShow");
                    if (lnkView != null)
                        lnkView.RemoveCssClass("noShow");
                }

                foreach (oSurfaceField field in fields)
                {
                    // Operator precedence makes this (isGrid && isActive && type id not excluded)
                    // || name is "ParentSurfaceItemId", so the field with that name is processed
                    // even when it is inactive, not in the grid, or of an excluded type.
                    if (field.isGrid && field.isActive && (field.surfaceFieldTypeId != 1 && field.surfaceFieldTypeId != 2 && field.surfaceFieldTypeId != 16 &&
                            field.surfaceFieldTypeId != 12 && field.surfaceFieldTypeId != 10 && field.surfaceFieldTypeId != 24 &&
                            field.surfaceFieldTypeId != 18 && field.surfaceFieldTypeId != 28 && field.surfaceFieldTypeId != 22 &&
                            field.surfaceFieldTypeId != 14 && field.surfaceFieldTypeId != 11 && field.surfaceFieldTypeId != 29 &&
                            field.surfaceFieldTypeId != 23 && field.surfaceFieldTypeId != 21 && field.surfaceFieldTypeId != 19 &&
                            field.surfaceFieldTypeId != 13 && field.surfaceFieldTypeId != 27) || field.surfaceFieldName == "ParentSurfaceItemId")
                    {
                        // Control ids follow the field name: a field named "Price" is looked for
                        // as label "lblPrice", cell "tdPrice", editor "Price" and, for a single
                        // lookup, wrapper "divPrice".
                        var lblField = (Label)item.FindControl("lbl" + field.surfaceFieldName);
                        // Enum.ToObject does not check the value, so an id with no named member
                        // still converts and simply matches no case in the switch below; only the
                        // label and cell steps then apply.
                        pNums.FieldType type = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId);
                        if (lblField != null)
                        {
                            // A currency label inside an HtmlGenericControl wrapper is hidden by
                            // replacing the wrapper's whole class attribute, which drops any other
                            // classes on it. The NumberDecimal case below sets the opposite
                            // classes on its own wrapper.
                            if (field.isCurrency && lblField.Parent.GetType() == typeof(HtmlGenericControl))
                            {
                                var parentControl = (HtmlGenericControl)lblField.Parent;
                                if (editMode)
                                {
                                    parentControl.Attributes.Remove("class");
                                    parentControl.Attributes.Add("class", "input-group noShow");
                                }
                                else
                                {
                                    parentControl.Attributes.Remove("class");
                                    parentControl.Attributes.Add("class", "input-group");
                                }
                            }
                            else
                            {
                                if (editMode)
                                    lblField.AddCssClass("noShow");
                                else
                                    lblField.RemoveCssClass("noShow");
                            }
                        }

                        // In edit mode the cell's class attribute becomes "noPad". In view mode
                        // the attribute is removed entirely, which drops any other class the cell
                        // had.
                        var tableCell = (HtmlTableCell)item.FindControl("td" + field.surfaceFieldName);
                        if (tableCell != null)
                        {
                            if (editMode)
                                tableCell.Attributes.Add("class", "noPad");
                            else
                                tableCell.Attributes.Remove("class");
                        }

                        // Each case reveals the editor for its field type in edit mode and hides
                        // it in view mode. Types with no case keep only the label and cell changes
                        // made above.
                        switch (type)
                        {
                            // These types have no in-place editor to toggle, so in edit mode their
                            // label stays hidden and nothing replaces it.
                            case pNums.FieldType.Attachment:
                            case pNums.FieldType.Contact:
                            case pNums.FieldType.CreatedBy:
                            case pNums.FieldType.CreatedDate:
                            case pNums.FieldType.EditedBy:
                            case pNums.FieldType.EditedDate:
                            case pNums.FieldType.HtmlBlock:
                            case pNums.FieldType.ImageUpload:
                            case pNums.FieldType.Number:
                            case pNums.FieldType.Sequence:
                            case pNums.FieldType.Tags:
                                break;

                            // Email, FullTextEditor and SEOName use the same rule: a TextBox with
                            // the field's name is shown in edit mode and hidden otherwise.
                            case pNums.FieldType.Email:
                                {
                                    var txt = (TextBox)item.FindControl(field.surfaceFieldName);
                                    if (txt != null)
                                    {
                                        if (editMode)
                                            txt.RemoveCssClass("noShow");
                                        else
                                            txt.AddCssClass("noShow");
                                    }
                                    break;
                                }

                            case pNums.FieldType.FullTextEditor:
                                {
                                    var txt = (TextBox)item.FindControl(field.surfaceFieldName);
                                    if (txt != null)
                                    {
                                        if (editMode)
                                            txt.RemoveCssClass("noShow");
                                        else
                                            txt.AddCssClass("noShow");
                                    }
                                }
                                break;

                            // A NumberDecimal editor is shown or hidden through its currency
                            // wrapper when it has one, and through its own CSS class otherwise.
                            case pNums.FieldType.NumberDecimal:
                                {
                                    var txt = (TextBox)item.FindControl(field.surfaceFieldName);
                                    if (txt != null)
                                    {
                                        // A currency editor's wrapper gets "input-group" in edit
                                        // mode and "input-group noShow" in view mode, the reverse
                                        // of the label wrapper above.
                                        if (field.isCurrency && txt.Parent.GetType() == typeof(HtmlGenericControl))
                                        {
                                            var parentControl = (HtmlGenericControl)txt.Parent;
                                            if (parentControl != null)
                                            {
                                                if (editMode)
                                                {
                                                    parentControl.Attributes.Remove("class");
                                                    parentControl.Attributes.Add("class", "input-group");
                                                }
                                                else
                                                {
                                                    parentControl.Attributes.Remove("class");
                                                    parentControl.Attributes.Add("class", "input-group noShow");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (editMode)
                                                txt.RemoveCssClass("noShow");
                                            else
                                                txt.AddCssClass("noShow");
                                        }
                                    }
                                    break;
                                }

                            // Both the wrapper div and the dropdown must exist; if either is
                            // missing, the field is left as it is in both modes. The wrapper is
                            // hidden by setting its class and shown by removing the class
                            // attribute.
                            case pNums.FieldType.SingleLoopUp:
                                {
                                    var div = (HtmlGenericControl)item.FindControl("div" + field.surfaceFieldName);
                                    var ddl = (DropDownList)item.FindControl(field.surfaceFieldName);
                                    if (div != null && ddl != null)
                                    {
                                        if (editMode)
                                        {
                                            // The row's label text picks the dropdown item by
                                            // display text. When there is no label or no item
                                            // matches, the current selection stays as it is.
                                            // The selection is cleared first because a
                                            // DropDownList with two selected items throws when it
                                            // renders.
                                            if (lblField != null && ddl.Items.FindByText(lblField.Text) != null)
                                            {
                                                ddl.ClearSelection();
                                                ddl.Items.FindByText(lblField.Text).Selected = true;
                                            }
                                            div.Attributes.Remove("class");
                                        }
                                        else
                                        {
                                            div.Attributes.Add("class", "noShow");
                                        }
                                    }
                                }
                                break;

                            // Multi-value lookups use server-side Visible rather than a CSS class,
                            // so in view mode the list box is not rendered at all.
                            case pNums.FieldType.MultiLoopUp:
                                {
                                    var list = (ListBox)item.FindControl(field.surfaceFieldName);
                                    if (list != null)
                                    {
                                        if (editMode)
                                        {
                                            // Without a label there are no tags to match, so the
                                            // list keeps whatever selection it already had.
                                            string tags = lblField != null ? lblField.Text : null;

                                            // The old selection is cleared only when label text
                                            // exists, so the selection that follows mirrors
                                            // exactly the values shown in the row.
                                            if (tags != null) list.ClearSelection();

                                            // The label holds values separated by ';', and both
                                            // sides are trimmed before comparing. For example,
                                            // "Red; Blue" selects the items whose text is "Red"
                                            // and "Blue", and a value with no matching item is
                                            // ignored.
                                            foreach (string tag in (tags == null ? new string[0] : tags.Split(';')))
                                            {
                                                foreach (ListItem listItem in list.Items)
                                                {
                                                    if (listItem.Text.Trim() == tag.Trim())
                                                        listItem.Selected = true;
                                                }
                                            }

                                            list.Visible = true;
                                        }
                                        else
                                        {
                                            list.Visible = false;
                                        }
                                    }
                                }
                                break;

                            // The phone editor's parent element carries the visibility. Its class
                            // attribute is replaced with "input-group date" in edit mode and with
                            // "input-group date noShow" in view mode.
                            case pNums.FieldType.PhoneNumber:
                                {
                                    var txt = (TextBox)item.FindControl(field.surfaceFieldName);
                                    if (txt != null)
                                    {
                                        // The direct cast throws if the text box's parent is not
                                        // an HtmlGenericControl; that exception ends in the catch
                                        // block and stops the whole toggle.
                                        var divPhoneNumber = (HtmlGenericControl)txt.Parent;
                                        if (divPhoneNumber != null)
                                        {
                                            if (editMode)
                                            {
                                                divPhoneNumber.Attributes.Remove("class");
                                                divPhoneNumber.Attributes.Add("class", "input-group date");
                                            }
                                            else
                                            {
                                                divPhoneNumber.Attributes.Remove("class");
                                                divPhoneNumber.Attributes.Add("class", "input-group date noShow");
                                            }
                                        }
                                    }
                                }
                                break;

                            case pNums.FieldType.Option:
                                // The control's runtime type name decides which checkbox kind
                                // applies. A subclass of either type matches neither branch, so
                                // nothing is toggled. If no control has this id, the field is
                                // skipped.
                                if (item.FindControl(field.surfaceFieldName) == null)
                                    break;
                                if (item.FindControl(field.surfaceFieldName).GetType().Name == "CheckBox")
                                {
                                    var cbox = (CheckBox)item.FindControl(field.surfaceFieldName);
                                    var cboxLabel = (CheckBox)item.FindControl("lblchk" + field.surfaceFieldName);
                                    if (cbox != null && cboxLabel != null)
                                    {
                                        if (editMode)
                                        {
                                            cboxLabel.AddCssClass("noShow");
                                            cbox.RemoveCssClass("noShow");
                                        }
                                        else
                                        {
                                            cboxLabel.RemoveCssClass("noShow");
                                            cbox.AddCssClass("noShow");
                                        }
                                    }
                                }
                                else if (item.FindControl(field.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                {
                                    var cbox = (HtmlInputCheckBox)item.FindControl(field.surfaceFieldName);
                                    var cboxLabel = (HtmlInputCheckBox)item.FindControl("lblchk" + field.surfaceFieldName);

                                    if (cbox != null && cboxLabel != null)
                                    {
                                        if (editMode)
                                        {
                                            cboxLabel.Attributes.Add("class", "noShow"); ;
                                            cbox.Attributes.Remove("class");
                                        }
                                        else
                                        {
                                            cbox.Attributes.Add("class", "noShow");
                                            cboxLabel.Attributes.Remove("class");
                                        }
                                    }
                                }
                                break;

                            case pNums.FieldType.SEOName:
                                {
                                    var txt = (TextBox)item.FindControl(field.surfaceFieldName);
                                    if (txt != null)
                                    {
                                        if (editMode)
                                            txt.RemoveCssClass("noShow");
                                        else
                                            txt.AddCssClass("noShow");
                                    }
                                }
                                break;

                            // Removing "noShow" here cancels the hiding done to the label earlier,
                            // so Text and URL labels stay visible in both modes and gain no
                            // separate editor.
                            case pNums.FieldType.Text:
                            case pNums.FieldType.URL:
                                if (lblField != null)
                                    lblField.RemoveCssClass("noShow");
                                break;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The exception is logged together with the current method's name and the session
            // user, and the remaining rows are not toggled.
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false to Redirect does not end the response at once; the method just returns
            // and the page lifecycle goes on, with the redirect applied when the response is sent.
            Response.Redirect("/error", false);

        }
    }

    /// <summary>
    /// Switches a single repeater row between view and edit mode, but only when that row belongs to
    /// itemId; SetRowMode does the actual toggling.
    /// </summary>
    private void ToggleRowEdit(int itemId, oSurfaceItem item, bool editMode, RepeaterItem rptItem)
    {
        try
        {
            var rData = new ArrayList();
            // The row is identified by its edit link's CommandArgument, read as an integer. A
            // missing lnkEdit or a non-numeric argument throws and ends in the catch block. The
            // list passed by ref is created fresh for each call and is not used after SetRowMode
            // returns.
            if (int.Parse(((LinkButton)rptItem.FindControl("lnkEdit")).CommandArgument) == itemId)
                this.SetRowMode(rptItem, item, editMode, ref rData);
            
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex, Session["user"], true);
            // As in ToggleGridEdit, the redirect does not end the response, so control returns to
            // the caller after the error is logged.
            Response.Redirect("/error", false);
        }
    }
}
