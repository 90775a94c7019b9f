/*
 * Switches a repeater-based grid between read and edit display. `ToggleGridEdit` renames the
 * header cells and swaps each row's action links. For every qualifying surface field in the grid
 * it hides or shows the read-only label and the matching input control, mostly by adding or
 * removing the "noShow" CSS class or by replacing a wrapper's whole class attribute.
 * `ToggleRowEdit` acts on a single repeater row, passing it to `SetRowMode` only when that row's
 * Edit link carries the requested item id. Both methods catch any exception, log it with the
 * session user and redirect to the error page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Reflection;

using Telerik.Web.UI;

using framework_library;

using xData = framework_business.xData;
using pNums = framework_business.pNums;
using oUser = framework_business.oUser;
using xExceptions = framework_library.exception;

using System.Linq.Expressions;



public partial class controls_surface_custom_SubjectManagement_view : framework_business.ISurfaceBase
{
    /// <summary>
    /// Works on every row at once; itemID is not read here. Fields are loaded once and then applied
    /// to each row, so one call costs a field query plus rows × fields control lookups.
    /// </summary>
    private void ToggleGridEdit(bool editMode, Repeater rptEdit, int itemID, int surfaceId)
    {
        try
        {
            // get surface fields for the specified surfaceId
            var surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence", "pal_", false);

            // The header cells are looked up under the repeater's first child control and that
            // child's first child. A repeater with no child controls throws here, which the catch
            // turns into an error redirect; a header lacking either cell is tolerated by the null
            // checks below.
            HtmlTableCell thEdit = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell thRemove = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thRemove");
            //Change the Edit/Save Header text and Remove/Cancel
            if (editMode)
            {
                if (thEdit != null) thEdit.InnerText = "Save";
                if (thRemove != null) thRemove.InnerText = "Cancel";
            }
            else
            {
                if (thEdit != null) thEdit.InnerText = "Edit";
                if (thRemove != null) thRemove.InnerText = "Delete";
            }
            //iterate through repeater items
            foreach (RepeaterItem rptItem in rptEdit.Items)
            {
                // Any of the five row links may be absent and is then skipped. In edit mode only
                // Save and Cancel are visible; in read mode only Edit, Delete and View are.
                LinkButton lbEdit = null, lbSave = null, lbRemove = null, lbCancel = null, lbView = null;
                lbEdit = (LinkButton)rptItem.FindControl("lnkEdit");
                lbSave = (LinkButton)rptItem.FindControl("lnkSaveRow");
                lbRemove = (LinkButton)rptItem.FindControl("lnkRemove");
                lbCancel = (LinkButton)rptItem.FindControl("lnkCancel");
                lbView = (LinkButton)rptItem.FindControl("lnkView");
                //show/hide relevant controls
                if (editMode)
                {
                    if (lbEdit != null) lbEdit.AddCssClass("noShow");
                    if (lbSave != null) lbSave.RemoveCssClass("noShow");
                    if (lbRemove != null) lbRemove.AddCssClass("noShow");
                    if (lbCancel != null) lbCancel.RemoveCssClass("noShow");
                    if (lbView != null) lbView.AddCssClass("noShow");
                }
                else
                {
                    if (lbEdit != null) lbEdit.RemoveCssClass("noShow");
                    if (lbSave != null) lbSave.AddCssClass("noShow");
                    if (lbRemove != null) lbRemove.RemoveCssClass("noShow");
                    if (lbCancel != null) lbCancel.AddCssClass("noShow");
                    if (lbView != null) lbView.RemoveCssClass("noShow");
                }

                //iterate through surface fields
                foreach (oSurfaceField surfaceField in surfaceFields)
                {
                    //Display all fields except not editable fields and add currency fields
                    if (surfaceField.isGrid && surfaceField.isActive
                         && (surfaceField.surfaceFieldTypeId != 1 && surfaceField.surfaceFieldTypeId != 2 && surfaceField.surfaceFieldTypeId != 16 && surfaceField.surfaceFieldTypeId != 12 //text, label, equation action, navigate action
                         && surfaceField.surfaceFieldTypeId != 10 && surfaceField.surfaceFieldTypeId != 24 && surfaceField.surfaceFieldTypeId != 18 && surfaceField.surfaceFieldTypeId != 28 //info window, notes, governance XMedia, timeline
                         && surfaceField.surfaceFieldTypeId != 22 && surfaceField.surfaceFieldTypeId != 14 && surfaceField.surfaceFieldTypeId != 11 && surfaceField.surfaceFieldTypeId != 29 //Sum, Autonumber, collapsing pane, moderation grid
                         && surfaceField.surfaceFieldTypeId != 23 && surfaceField.surfaceFieldTypeId != 21 && surfaceField.surfaceFieldTypeId != 19 && surfaceField.surfaceFieldTypeId != 13 && surfaceField.surfaceFieldTypeId != 27)
                         || surfaceField.surfaceFieldName == "ParentSurfaceItemId")
                    {
                        // Reached for grid, active fields whose type is not in the excluded list.
                        // Because of operator precedence, a field named "ParentSurfaceItemId" is
                        // always reached, whatever its grid, active or type settings. The label is
                        // found by the "lbl" prefix plus the field name.
                        Label lb = (Label)rptItem.FindControl("lbl" + surfaceField.surfaceFieldName); //use the label to find the control wrapper (td)
                        // Any integer converts, including one with no named member; such a value
                        // falls to the switch default, so only the label and wrapper get toggled.
                        pNums.FieldType type = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId);
                        HtmlGenericControl div;

                        //displaying label text if currency field
                        if (lb != null && surfaceField.isCurrency && lb.Parent.GetType() == typeof(HtmlGenericControl))
                        {
                            // Replacing rather than appending keeps exactly one "noShow" after
                            // repeated toggles, e.g. edit gives "input-group noShow" and read
                            // gives "input-group".
                            div = (HtmlGenericControl)lb.Parent;

                            if (editMode) //hide label
                            {
                                div.Attributes.Remove("class");
                                div.Attributes.Add("class", "input-group noShow");
                            }
                            else //show label
                            {
                                div.Attributes.Remove("class");
                                div.Attributes.Add("class", "input-group");
                            }
                        }
                        else //not a currency field. Hide label as per normal
                        {
                            // In edit mode the label is hidden, so only the input shows; the label
                            // may be shown again at the end of this loop body for types that break
                            // out of the switch.
                            if (lb != null && editMode) lb.AddCssClass("noShow"); //hide the label (control name, eg. First Name or whatever)
                            else if (lb != null) lb.RemoveCssClass("noShow"); //show the label (control name, eg. First Name or whatever)
                        }

                        //find and hide/show wrappers for control
                        HtmlTableCell wrapper = (HtmlTableCell)rptItem.FindControl("td" + surfaceField.surfaceFieldName);

                        // The cell named "td" plus the field name gets class "noPad" in edit mode
                        // and loses its class attribute entirely in read mode, dropping any other
                        // class it had.
                        if (wrapper != null)
                        {
                            if (editMode)
                            {
                                wrapper.Attributes.Add("class", "noPad");
                            }
                            else
                            {
                                wrapper.Attributes.Remove("class");
                            }
                        }

                        // `continue` moves straight to the next surface field and skips the final
                        // label step. Only `break` reaches that step.
                        switch (type) //find and hide/show controls
                        {
                            case pNums.FieldType.EquationAction: continue;
                            case pNums.FieldType.InfoWindow: continue;
                            case pNums.FieldType.Moderation: continue;
                            case pNums.FieldType.NavigateAction: continue;
                            case pNums.FieldType.Notes: continue;
                            case pNums.FieldType.ProgressBar:  continue;
                            case pNums.FieldType.Sum:  continue;
                            case pNums.FieldType.Text: continue;
                            case pNums.FieldType.CollapsingPane:  continue;
                            case pNums.FieldType.XMedia:   continue;

                            // Breaking out means the label is shown again at the end even in edit
                            // mode, so this field keeps its read-only value visible while the row
                            // is being edited.
                            case pNums.FieldType.Autonumber: //only need to toggle Label
                                break;
                            // The input is visible only in edit mode, the opposite of its label.
                            case pNums.FieldType.TextBox: //text
                            case pNums.FieldType.Number:
                                TextBox txt = (TextBox)rptItem.FindControl(surfaceField.surfaceFieldName);
                                if (txt == null) continue;
                                if (editMode) txt.RemoveCssClass("noShow");
                                else txt.AddCssClass("noShow");
                                continue;
                            case pNums.FieldType.Currency:
                                TextBox txtCurr = (TextBox)rptItem.FindControl(surfaceField.surfaceFieldName);
                                if (txtCurr == null) continue;

                                // A currency input inside a generic HTML wrapper is toggled
                                // through the wrapper, whose class is the reverse of the label
                                // case: edit gives "input-group" and read gives "input-group
                                // noShow".
                                if (surfaceField.isCurrency && txtCurr.Parent.GetType() == typeof(HtmlGenericControl))
                                {
                                    HtmlGenericControl divCurr = (HtmlGenericControl)txtCurr.Parent;

                                    if (divCurr == null) continue;

                                    if (editMode)
                                    {
                                        divCurr.Attributes.Remove("class");
                                        divCurr.Attributes.Add("class", "input-group");
                                    }
                                    else
                                    {
                                        divCurr.Attributes.Remove("class");
                                        divCurr.Attributes.Add("class", "input-group noShow");
                                    }
                                }
                                else
                                {
                                    // Without such a wrapper, the textbox itself carries the
                                    // "noShow" class.
                                    if (editMode) txtCurr.RemoveCssClass("noShow");
                                    else txtCurr.AddCssClass("noShow");
                                }


                                continue;
                            case pNums.FieldType.DropDownList: //dropdownlist
                                DropDownList cmb = (DropDownList)rptItem.FindControl(surfaceField.surfaceFieldName);
                                if (cmb == null) continue;
                                if (editMode)
                                {
                                    // In edit mode the option whose text matches the label's text
                                    // is selected, and the selection is kept when none matches or
                                    // no matching label exists.
                                    ListItem cmbMatch = lb != null ? cmb.Items.FindByText(lb.Text) : null;
                                    // The selection is cleared first because a single-select list
                                    // with two selected items fails when rendered.
                                    if (cmbMatch != null) { cmb.ClearSelection(); cmbMatch.Selected = true; }
                                    cmb.RemoveCssClass("noShow");
                                }
                                else cmb.AddCssClass("noShow");
                                continue;
                            // The label holds the chosen options joined by ';'. Each part and each
                            // item are trimmed before comparing, so a label of "Red; Blue" selects
                            // the items "Red" and "Blue". Without a label, nothing is split and
                            // the existing selection is kept.
                            case pNums.FieldType.MultiList: //listbox
                                ListBox lbOpt = (ListBox)rptItem.FindControl(surfaceField.surfaceFieldName);
                                if (lbOpt == null) continue;
                                if (editMode)
                                {
                                    string[] chosenOptions = lb != null ? lb.Text.Split(';') : new string[0];
                                    if (lb != null) lbOpt.ClearSelection();
                                    foreach (string option in chosenOptions)
                                    {
                                        foreach(ListItem li in lbOpt.Items)
                                        {
                                            if(li.Text.Trim() == option.Trim())
                                                li.Selected = true;                                            
                                        }
                                        
                                    }
                                    // Unlike the other inputs, this list box is toggled through
                                    // Visible rather than CSS, so in read mode it is not rendered
                                    // at all.
                                    lbOpt.Visible = true;
                                }
                                else lbOpt.Visible = false;
                                continue;
                            // A date input is shown or hidden through its parent, cast directly to
                            // a generic HTML control; the class is replaced with "input-group
                            // date", plus "noShow" in read mode.
                            case pNums.FieldType.Date: //datetime picker
                                TextBox txtDate = (TextBox)rptItem.FindControl(surfaceField.surfaceFieldName);

                                if (txtDate == null) continue;

                                HtmlGenericControl divDt = (HtmlGenericControl)txtDate.Parent;

                                if (divDt == null) continue;

                                if (editMode)
                                {
                                    divDt.Attributes.Remove("class");
                                    divDt.Attributes.Add("class", "input-group date");
                                }
                                else
                                {
                                    divDt.Attributes.Remove("class");
                                    divDt.Attributes.Add("class", "input-group date noShow");
                                }
                                continue;
                            case pNums.FieldType.Checkbox: //checkbox
                                // A missing checkbox control is skipped.
                                if (rptItem.FindControl(surfaceField.surfaceFieldName) == null) continue;
                                // The branch is chosen by the exact runtime type name, so a
                                // control whose type has any other name matches neither branch and
                                // is left unchanged. The read-only twin is named "lblchk" plus the
                                // field name and must be of the same type.
                                if (rptItem.FindControl(surfaceField.surfaceFieldName).GetType().Name == "CheckBox") //ASP control
                                {
                                    CheckBox chk = (CheckBox)rptItem.FindControl(surfaceField.surfaceFieldName);
                                    CheckBox chkLb = (CheckBox)rptItem.FindControl("lblchk" + surfaceField.surfaceFieldName);
                                    if (chk == null || chkLb == null) continue;
                                    if (editMode)
                                    {
                                        // Edit mode shows the input checkbox and hides its twin;
                                        // read mode does the reverse.
                                        chkLb.AddCssClass("noShow");
                                        chk.RemoveCssClass("noShow");
                                    }
                                    else
                                    {
                                        chkLb.RemoveCssClass("noShow");
                                        chk.AddCssClass("noShow");
                                    }
                                }
                                else if (rptItem.FindControl(surfaceField.surfaceFieldName).GetType().Name == "HtmlInputCheckBox") //Html control
                                {
                                    HtmlInputCheckBox chk = (HtmlInputCheckBox)rptItem.FindControl(surfaceField.surfaceFieldName);
                                    HtmlInputCheckBox chkLb = (HtmlInputCheckBox)rptItem.FindControl("lblchk" + surfaceField.surfaceFieldName);
                                    if (chk == null || chkLb == null) continue;

                                    // The HTML variant removes the whole class attribute rather
                                    // than one class, so any other classes on the visible checkbox
                                    // are dropped.
                                    if (editMode)
                                    {
                                        chkLb.Attributes.Add("class", "noShow");
                                        chk.Attributes.Remove("class");
                                    }
                                    else
                                    {
                                        chk.Attributes.Add("class", "noShow");
                                        chkLb.Attributes.Remove("class");
                                    }
                                }

                                continue;
                            case pNums.FieldType.TextArea: //mutli-line text

                                HtmlTextArea txtArea = (HtmlTextArea)rptItem.FindControl(surfaceField.surfaceFieldName);
                                if (txtArea == null) continue;
                                // Edit mode strips every "noShow" substring from the existing
                                // class; read mode sets the class to "noShow".
                                if (editMode) txtArea.Attributes["class"] = txtArea.Attributes["class"].Replace("noShow", "");
                                else txtArea.Attributes.Add("class", "noShow");
                                continue;
                            default: continue;
                        }
                        // Only reached after `break`, which re-shows the label hidden earlier in
                        // edit mode.
                        if (lb != null) lb.RemoveCssClass("noShow"); //show the label (control name, eg. First Name or whatever)
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The failure is logged with this method's name and the session user. The redirect
            // passes false, so the response is not ended and the rest of the page lifecycle still
            // runs.
            xExceptions.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Changes only the given row, and only if it is the row for itemId. An empty list is handed to
    /// `SetRowMode` by reference, so `SetRowMode` may fill or replace it.
    /// </summary>
    private void ToggleRowEdit(int itemId, oSurfaceItem item, bool editMode, RepeaterItem rptItem)
    {
        try
        {
            //create an arrayList for intellisiting and edited fields in this surface.
            ArrayList surfaceFields = new ArrayList();

            // The row is matched by parsing its Edit link's CommandArgument. A row without that
            // link or with a non-numeric argument throws, which lands in the catch and redirects.
            if (int.Parse(((LinkButton)rptItem.FindControl("lnkEdit")).CommandArgument) == itemId)
            {
                //This is the editable grid row.
                SetRowMode(rptItem, item, editMode, ref surfaceFields);
            }
        }
        catch (Exception ex)
        {
            // Failures here are handled the same way as in the grid toggle: logged, then
            // redirected without ending the response.
            xExceptions.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
