/*
 * Switches the rows of a repeater grid between a read-only view and inline editing by toggling a
 * "noShow" class, class attributes or visibility on pairs of display and input controls.
 * ToggleGridEdit loads the surface's field definitions once and relabels the header cells. It then
 * goes through each repeater item, swapping its action links and, for every field that passes the
 * type filter, toggling the display label against the matching input. Controls are found by naming
 * convention: "lbl", "td", "div" or "lblchk" plus the field name for display parts, and the bare
 * field name for the input. ToggleRowEdit changes only the row whose edit link's CommandArgument
 * equals the given id. Both methods log any exception and redirect to the error page.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using framework_library;
using framework_business;
using System.Xml.Linq;

#pragma warning disable 660,661
public partial class controls_surface_custom_ExaminationDocumentPack_grid : ISurfaceBase
{
#region private methods toggles

    /// <summary>
    /// Applies one mode to every row of rptEdit at once. With editMode true, inputs and the
    /// Save/Cancel links are revealed; with false, the read-only labels and the Edit/Delete/View
    /// links come back.
    /// </summary>
    private void ToggleGridEdit(bool editMode, Repeater rptEdit, int itemID, int surfaceId)
    {
        try
        {
            // Fetched once, before the row loop, so every row is toggled against the same field
            // list for surfaceId.
            ArrayList surField = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence", "pal_", false);

            //toggle headers
            HtmlTableCell th = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            // Header cells are looked up in the first child of the repeater's first control, so
            // the header must render as that control. A missing cell is skipped, but an empty
            // Controls collection throws and ends in the catch block.
            HtmlTableCell thr = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thRemove");

            // Only the header captions change here; the links in each row are swapped further
            // down.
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

            // Each item is handled the same way, so all rows end up in the same mode.
            foreach (RepeaterItem rptedt in rptEdit.Items)
            {
                #region buttons
                LinkButton lnk = null;
                LinkButton save = null;
                LinkButton rmv = null;
                LinkButton cnc = null;
                LinkButton view = null;

                lnk = (LinkButton)rptedt.FindControl("lnkEdit");
                save = (LinkButton)rptedt.FindControl("lnkSaveRow");
                rmv = (LinkButton)rptedt.FindControl("lnkRemove");
                cnc = (LinkButton)rptedt.FindControl("lnkCancel");
                view = (LinkButton)rptedt.FindControl("lnkView");


                // Edit mode hides Edit, Remove and View and reveals Save and Cancel; the else
                // branch is the exact mirror, so any link a row lacks is simply left alone.
                if (editMode)
                {
                    if (lnk != null) lnk.AddCssClass("noShow");
                    if (save != null) save.RemoveCssClass("noShow");
                    if (rmv != null) rmv.AddCssClass("noShow");
                    if (cnc != null) cnc.RemoveCssClass("noShow");
                    if (view != null) view.AddCssClass("noShow");
                }
                else
                {
                    if (lnk != null) lnk.RemoveCssClass("noShow");
                    if (save != null) save.AddCssClass("noShow");
                    if (rmv != null) rmv.RemoveCssClass("noShow");
                    if (cnc != null) cnc.AddCssClass("noShow");
                    if (view != null) view.RemoveCssClass("noShow");
                }
                #endregion

                #region fields - rm exclude
                foreach (oSurfaceField srfield in surField)
                {
          
                  // A field is toggled when it is a grid, active field whose type is not in the
                  // excluded list. A field named ParentSurfaceItemId is toggled whatever its flags
                  // and type. So the switch's Label, Paragraph and Numeric cases are reached only
                  // through that name.
                  if ((srfield.isGrid && srfield.isActive && 
                       srfield.surfaceFieldTypeId != (int)pNums.FieldType.Label && 
                       srfield.surfaceFieldTypeId != (int)pNums.FieldType.Paragraph &&
                       srfield.surfaceFieldTypeId != (int)pNums.FieldType.FileUploader &&
                       srfield.surfaceFieldTypeId != (int)pNums.FieldType.Image &&
                       srfield.surfaceFieldTypeId != (int)pNums.FieldType.WildCard &&
                       srfield.surfaceFieldTypeId != (int)pNums.FieldType.FileList &&
                       srfield.surfaceFieldTypeId != (int)pNums.FieldType.Skeleton &&
                       srfield.surfaceFieldTypeId != (int)pNums.FieldType.ContentUploader &&
                       srfield.surfaceFieldTypeId != (int)pNums.FieldType.PalSelector &&
                       srfield.surfaceFieldTypeId != (int)pNums.FieldType.surfaceItemsGrid &&
                       srfield.surfaceFieldTypeId != (int)pNums.FieldType.Multilabel &&
                       srfield.surfaceFieldTypeId != (int)pNums.FieldType.Multilabelcheckbox &&
                       srfield.surfaceFieldTypeId != (int)pNums.FieldType.IndexedSearch &&
                       srfield.surfaceFieldTypeId != (int)pNums.FieldType.QuickSearch &&
                       srfield.surfaceFieldTypeId != (int)pNums.FieldType.CatalogHideDrop &&
                       srfield.surfaceFieldTypeId != (int)pNums.FieldType.Numeric &&
                       srfield.surfaceFieldTypeId != (int)pNums.FieldType.TelerikMultilabelCheckbox
                     )
                     || srfield.surfaceFieldName == "ParentSurfaceItemId")
                  {
                    Label lbl = (Label)rptedt.FindControl("lbl" + srfield.surfaceFieldName);
                    // Enum.ToObject accepts any integer, so a type id with no defined member
                    // matches no case below and only the label and cell toggles apply.
                    pNums.FieldType fieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), srfield.surfaceFieldTypeId);
                    HtmlGenericControl spn;
                    #region Surface field toggle generieke function
                    if (lbl != null)
                    {
                      // The parent must be exactly HtmlGenericControl, not a subclass. Its whole
                      // class attribute is replaced, so any other class on the wrapper is dropped.
                      // The wrapper is hidden in edit mode and shown in view mode.
                      if (srfield.isCurrency && lbl.Parent.GetType() == typeof(System.Web.UI.HtmlControls.HtmlGenericControl))
                      {
                        spn = (HtmlGenericControl)lbl.Parent;
                        if (editMode)
                        {
                          spn.Attributes.Remove("class");
                          spn.Attributes.Add("class", "input-group noShow");
                        }
                        else
                        {
                          spn.Attributes.Remove("class");
                          spn.Attributes.Add("class", "input-group");
                        }
                      }
                      else
                      {
                        // A non-currency label is hidden in edit mode so that only the input
                        // shows.
                        if (editMode)
                          lbl.AddCssClass("noShow");
                        else
                          lbl.RemoveCssClass("noShow");

                      }
                    }

                    // In edit mode the cell gets the class noPad; leaving edit mode removes the
                    // class attribute entirely, not just noPad.
                    HtmlTableCell tdx = (HtmlTableCell)rptedt.FindControl("td" + srfield.surfaceFieldName);
                    if (tdx != null)
                    {
                      if (editMode)
                        tdx.Attributes.Add("class", "noPad");
                      else
                        tdx.Attributes.Remove("class");
                    }

                    // Within this switch, continue jumps to the next field and skips the rest of
                    // this field. Because the switch is the last statement of the loop body, break
                    // ends up in the same place.
                    switch (fieldType)
                    {
                      case pNums.FieldType.Label:
                        break;
                      case pNums.FieldType.Paragraph:
                        break;
                      // The input is the opposite of its label: shown in edit mode, hidden
                      // otherwise.
                      case pNums.FieldType.Textbox:
                        TextBox textBox = (TextBox)rptedt.FindControl(srfield.surfaceFieldName);
                        if (textBox == null) { continue; }
                        if (editMode)
                        {
                          textBox.RemoveCssClass("noShow");
                        }
                        else
                        {
                          textBox.AddCssClass("noShow");
                        }

                        break;
                      case pNums.FieldType.Textarea:
                        TextBox textArea = (TextBox)rptedt.FindControl(srfield.surfaceFieldName);
                        if (textArea == null) { continue; }
                        if (editMode)
                        {
                          textArea.RemoveCssClass("noShow");
                        }
                        else
                        {
                          textArea.AddCssClass("noShow");
                        }

                        break;
                      case pNums.FieldType.TextboxEN:
                        TextBox textBoxEn = (TextBox)rptedt.FindControl(srfield.surfaceFieldName);
                        if (textBoxEn == null) { continue; }
                        // For a currency textbox, the wrapper gets the reverse of the label
                        // wrapper's classes above: "input-group" while editing, "input-group
                        // noShow" otherwise.
                        if (srfield.isCurrency && textBoxEn.Parent.GetType() == typeof(System.Web.UI.HtmlControls.HtmlGenericControl))
                        {
                            HtmlGenericControl span = (HtmlGenericControl)textBoxEn.Parent;
                            if (span == null) { continue; }

                            if (editMode)
                            {
                              span.Attributes.Remove("class");
                              span.Attributes.Add("class", "input-group");
                            }
                            else
                            {
                              span.Attributes.Remove("class");
                              span.Attributes.Add("class", "input-group noShow");
                            }
                        }
                        else
                        {
                          if (editMode)
                          {
                              textBoxEn.RemoveCssClass("noShow");
                          }
                          else
                          {
                              textBoxEn.AddCssClass("noShow");
                          }
                        }

                        break;
                      case pNums.FieldType.Dropdown:

                        // The dropdown is shown and hidden through its "div" wrapper, not by
                        // itself. The field is skipped unless both the wrapper and the list exist.
                        HtmlGenericControl divDdown = (HtmlGenericControl)rptedt.FindControl("div" + srfield.surfaceFieldName);
                        DropDownList ddown = (DropDownList)rptedt.FindControl(srfield.surfaceFieldName);

                        if (divDdown == null || ddown == null)
                        { continue; }

                        if (editMode)
                        {
                          // The display text selects the dropdown item by its text, not its value.
                          // If no item text matches, or there is no "lbl" label, the current
                          // selection is left unchanged.
                          if (lbl != null && ddown.Items.FindByText(lbl.Text) != null)
                          {
                            ddown.ClearSelection();
                            ddown.Items.FindByText(lbl.Text).Selected = true;
                          }

                          // Removing the class attribute drops every class on the wrapper, not
                          // only noShow.
                          divDdown.Attributes.Remove("class");
                        }
                        else
                          divDdown.Attributes.Add("class", "noShow");

                        break;
                     // No toggling is done for this type, so an AutoComplete field only has its
                     // label and cell changed.
                     case pNums.FieldType.AutoComplete:
                        //currently not handled in rptEdit
                        break;
                      case pNums.FieldType.Listbox:
                        ListBox listBoxa = (ListBox)rptedt.FindControl(srfield.surfaceFieldName);
                        if (listBoxa == null) { continue; }
                        if (editMode)
                        {
                            // The label text holds the selected items joined by ';'. For example,
                            // "Red; Blue" splits into "Red" and " Blue", and after trimming both
                            // match items "Red" and "Blue", which become selected. With no label,
                            // no selection change is made at all.
                            string[] strings = lbl != null ? lbl.Text.Split(';') : new string[0];
                            if (lbl != null) listBoxa.ClearSelection();
                            foreach (string varString in strings)
                                foreach (ListItem list in listBoxa.Items)
                                    if (list.Text.Trim() == varString.Trim()) list.Selected = true;
                            // Visible false keeps the list box out of the rendered page entirely,
                            // unlike the class toggles used for the other field types.
                            listBoxa.Visible = true;
                        }
                        else
                        {
                            listBoxa.Visible = false;
                        }

                        break;
                      case pNums.FieldType.Date:
                        TextBox txtDate = (TextBox)rptedt.FindControl(srfield.surfaceFieldName);
                        if (txtDate == null) { continue; }

                        // The date textbox's parent must be an HtmlGenericControl; any other
                        // parent type makes this cast throw, which the outer catch handles.
                        HtmlGenericControl spanDate = (HtmlGenericControl)txtDate.Parent;

                        if (spanDate == null) { continue; }

                        // The wrapper's whole class is rewritten: "input-group date" while
                        // editing, with noShow added otherwise.
                        if (editMode)
                        {
                          spanDate.Attributes.Remove("class");
                          spanDate.Attributes.Add("class", "input-group date");
                        }
                        else
                        {
                          spanDate.Attributes.Remove("class");
                          spanDate.Attributes.Add("class", "input-group date noShow");
                        }

                        break;
                      case pNums.FieldType.Checkbox:

                        // A checkbox field can be either a server CheckBox or an
                        // HtmlInputCheckBox, and each is toggled in its own way. A missing control
                        // is skipped. The display copy is a second, read-only checkbox named
                        // "lblchk" + name.
                        if (rptedt.FindControl(srfield.surfaceFieldName) == null) { continue; }
                        // The check compares the exact runtime type name. A control of a type
                        // derived from CheckBox matches neither branch and is left unchanged.
                        if (rptedt.FindControl(srfield.surfaceFieldName).GetType().Name == "CheckBox")
                        {
                          CheckBox chkEdit = (CheckBox)rptedt.FindControl(srfield.surfaceFieldName);
                          CheckBox chkShow = (CheckBox)rptedt.FindControl("lblchk" + srfield.surfaceFieldName);

                          if (chkEdit == null || chkShow == null) { continue; }

                          if (editMode)
                          {
                            chkShow.AddCssClass("noShow");
                            chkEdit.RemoveCssClass("noShow");
                          }
                          else
                          {
                            chkShow.RemoveCssClass("noShow");
                            chkEdit.AddCssClass("noShow");
                          }
                        }//HtmlInputCheckBox
                        else if (rptedt.FindControl(srfield.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                        {
                          HtmlInputCheckBox chkEdit = (HtmlInputCheckBox)rptedt.FindControl(srfield.surfaceFieldName);
                          HtmlInputCheckBox chkShow = (HtmlInputCheckBox)rptedt.FindControl("lblchk" + srfield.surfaceFieldName);

                          if (chkEdit == null || chkShow == null) { continue; }

                          if (editMode)
                          {
                            // For the HTML checkbox, the class attribute is set or removed as a
                            // whole, not just the noShow token.
                            chkShow.Attributes.Add("class", "noShow");
                            chkEdit.Attributes.Remove("class");
                          }
                          else
                          {
                            chkEdit.Attributes.Add("class", "noShow");
                            chkShow.Attributes.Remove("class");
                          }
                        }
                        break;
                      case pNums.FieldType.CalculatedField:
                        // A calculated field's textbox follows the same show-in-edit rule as a
                        // plain textbox.
                        TextBox cTextBox = (TextBox)rptedt.FindControl(srfield.surfaceFieldName);
                        if (cTextBox == null) { continue; }
                        if (editMode)
                        {
                          cTextBox.RemoveCssClass("noShow");
                        }
                        else
                        {
                          cTextBox.AddCssClass("noShow");
                        }

                        break;
                      // Only reachable for a field named ParentSurfaceItemId. Its label is shown
                      // in both modes, after the generic step above hid it in edit mode.
                      case pNums.FieldType.Numeric:
                        if (lbl != null)
                            lbl.RemoveCssClass("noShow");
                        break;
                    }
                    #endregion
                  }
                }
                #endregion
            }
        }
        catch (Exception ex)
        {
            // Logs the error with the method name and the session user. Redirect with false does
            // not end the response, so the rest of the page's processing still runs.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Changes one row only, and only when rptItem is the row for itemId; the actual mode change is
    /// done by SetRowMode.
    /// </summary>
    private void ToggleRowEdit(int itemId, oSurfaceItem item, bool editMode, RepeaterItem rptItem)
    {
        try
        {
            ArrayList field = new ArrayList();
            // The row's id comes from its Edit link's CommandArgument. A missing link or a
            // non-numeric argument throws and is handled by the catch block. A fresh empty list is
            // passed by reference to SetRowMode each time.
            if (int.Parse(((LinkButton)rptItem.FindControl("lnkEdit")).CommandArgument) == itemId)
                SetRowMode(rptItem, item, editMode, ref field);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion

}

#pragma warning restore 660,661
