/*
 * Switches an authoring surface between its view and compare panels and flips a repeater-based
 * grid, or a single row of it, between read and edit display. TogglePanels picks which panel and
 * heading buttons are visible and then always calls upHeading.Update. ToggleGridEdit loads the
 * surface's field definitions once and walks every repeater row. In each row it swaps the noShow
 * class (or class attribute, or Visible) between read-only labels and edit controls, which it
 * finds by the ids "lbl", "td" and "lblchk" plus the field name, or the bare field name.
 * ToggleRowEdit hands one matching row to SetRowMode. Any exception in the grid methods is logged
 * with the session user and the response is redirected to /error.
 */
using System;
using System.Reflection;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using System.Web.UI;
using System.Collections.Generic;
using System.Collections;
using framework_library;
using framework_business;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_view : framework_business.ISurfaceBase
{
    #region Functions

    private void TogglePanels(string panelName)
    {
        // A panelName matching neither case changes no visibility, but upHeading.Update below
        // still runs.
        switch (panelName){
            case "pnlSurfaceView":
                // New is hidden on the main view and shown only on the compare panel.
                this.ToggleHeadingButtonVisibility(false, this.btnNew);

                // Edit appears only for grid edit type 0 or 1 on a page that is not modal; any
                // other type id, or a modal surface, hides it.
                if ((base.SurfaceAppGridEditTypeId == 0 || base.SurfaceAppGridEditTypeId == 1) && !base.SurfaceApp.isModal)
                {
                    this.ToggleHeadingButtonVisibility(true, this.btnEdit);
                }
                else
                {
                    this.ToggleHeadingButtonVisibility(false, this.btnEdit);
                }
                this.pnlSurfaceView.Visible = true;
                this.pnlSurfaceCompare.Visible = false;
                break;
            // Compare hides refresh and back, while the view case leaves them as they are, so
            // returning to the view does not show them again.
            case "pnlSurfaceCompare":
                this.ToggleHeadingButtonVisibility(true, this.btnNew);
                this.ToggleHeadingButtonVisibility(false, this.btnEdit);
                this.pnlSurfaceView.Visible = false;
                this.pnlSurfaceCompare.Visible = true;
                this.lnkRefresh.Visible = false;
                this.lnkBack.Visible = false;
                break;
        }
        this.upHeading.Update();
    }

    private void ToggleGridEdit(bool editMode, Repeater rptEdit, int itemID, int surfaceId)
    {
        try
        {
            // The field list is loaded once per call, so every row below is checked against the
            // same definitions for surfaceId.
            ArrayList alSurfaceFields = framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence", "pal_", false);
            // Controls[0] is the repeater's first item, normally its header, and FindControl
            // searches that item's first child; a repeater with no controls throws here and lands
            // in the catch block.
            HtmlTableCell thEdit = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell thRemove = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thRemove");
            // The header cells become Save/Cancel in edit mode and Edit/Delete otherwise; a
            // missing cell is skipped.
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

            // Only data items are in Items, so header and footer rows are not touched by this
            // loop.
            foreach (RepeaterItem rptItem in rptEdit.Items)
            {
                LinkButton lnkEdit = null, lnkDelete = null, lnkSave = null, lnkCancel = null, lnkView = null;
                lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");
                lnkSave = (LinkButton)rptItem.FindControl("lnkSaveRow");
                lnkDelete = (LinkButton)rptItem.FindControl("lnkRemove");
                lnkCancel = (LinkButton)rptItem.FindControl("lnkCancel");
                lnkView = (LinkButton)rptItem.FindControl("lnkView");

                // Edit mode puts noShow on Edit, Delete and View and takes it off Save and Cancel;
                // read mode does the reverse. A link missing from the row is skipped.
                if (editMode)
                {
                    if (lnkEdit != null)
                        lnkEdit.AddCssClass("noShow");

                    if (lnkSave != null)
                        lnkSave.RemoveCssClass("noShow");

                    if (lnkDelete != null)
                        lnkDelete.AddCssClass("noShow");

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

                    if (lnkDelete != null)
                        lnkDelete.RemoveCssClass("noShow");

                    if (lnkCancel != null)
                        lnkCancel.AddCssClass("noShow");

                    if (lnkView != null)
                        lnkView.RemoveCssClass("noShow");
                }

                // The inner loop runs per field per row, so with 10 rows and 8 fields the filter
                // below is checked 80 times.
                foreach (oSurfaceField surfaceField in alSurfaceFields)
                {
                    // Because && binds tighter than ||, a field named ParentSurfaceItemId passes
                    // even if it is not a grid field, not active or of an excluded type; all other
                    // fields must be active grid fields of a type not in this list.
                    if (surfaceField.isGrid && surfaceField.isActive
                        && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Button
                        && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.DataListConnector
                        && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.dataListViewer
                        && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.ExpandingPanel
                        && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Email
                        && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.FileUpload
                        && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.FileUploadGrid
                        && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Image
                        && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Information
                        && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.ItemList
                        && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.LabelSpace
                        && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.LiteralText
                        && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.None
                        && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Panel
                        && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.PopUpMessage
                        && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.WebsiteContent
                        || surfaceField.surfaceFieldName == "ParentSurfaceItemId"
                        )
                    {
                        {
                            // Ids come from the field name: a field "Score" is read from
                            // "lblScore", its cell from "tdScore" and its edit control from
                            // "Score".
                            Label lblEdit = (Label)rptItem.FindControl("lbl" + surfaceField.surfaceFieldName);
                            // An id with no named enum member still converts, but then matches no
                            // case in the switch below, so only the label and cell are changed.
                            pNums.FieldType fieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId);

                            if (lblEdit != null)
                                if (surfaceField.isCurrency && lblEdit.Parent.GetType() == typeof(HtmlGenericControl))
                                {
                                    HtmlGenericControl div = (HtmlGenericControl)lblEdit.Parent;
                                    if (editMode)
                                    {
                                        // The whole class value is replaced, so any other class on
                                        // the wrapper is lost; edit mode marks the label's wrapper
                                        // noShow.
                                        div.Attributes.Remove("class");
                                        div.Attributes.Add("class", "input-group noShow");
                                    }
                                    else
                                    {
                                        div.Attributes.Remove("class");
                                        div.Attributes.Add("class", "input-group");
                                    }
                                }
                                else if (editMode)
                                    lblEdit.AddCssClass("noShow");
                                else
                                    lblEdit.RemoveCssClass("noShow");

                            // The cell gets class noPad in edit mode, and leaving edit mode
                            // removes the class attribute entirely rather than only noPad.
                            HtmlTableCell td = (HtmlTableCell)rptItem.FindControl("td" + surfaceField.surfaceFieldName);

                            if (td != null)
                                if (editMode)
                                    td.Attributes.Add("class", "noPad");
                                else
                                    td.Attributes.Remove("class");

                            // The cases below handle the edit control; the label and cell above
                            // have already been switched for every type.
                            switch (fieldType)
                            {
                                case pNums.FieldType.PersonLink:
                                case pNums.FieldType.SurfaceLink:
                                case pNums.FieldType.VersionedSurfaceLink:
                                case pNums.FieldType.CompanyLink:
                                case pNums.FieldType.SurfaceDataLink:
                                case pNums.FieldType.FileLink:
                                case pNums.FieldType.DataList:
                                case pNums.FieldType.InvitationLink:
                                case pNums.FieldType.SendInvitationLink:
                                case pNums.FieldType.NotEditable:
                                case pNums.FieldType.Signature:
                                case pNums.FieldType.Personalizer:
                                case pNums.FieldType.WYSIWYGEditor:
                                case pNums.FieldType.UploadLink:
                                {
                                    // These types keep only the label and cell change above;
                                    // continue moves to the next field, as nothing follows the
                                    // switch.
                                    continue;
                                }
                                // TextBox and NumericTextBox carry noShow the opposite way to the
                                // label: shown in edit mode, hidden in read mode.
                                case pNums.FieldType.TextBox:
                                    {
                                        TextBox txtEdit = (TextBox)rptItem.FindControl(surfaceField.surfaceFieldName);

                                        if (txtEdit != null)
                                        {
                                            if (editMode)
                                                txtEdit.RemoveCssClass("noShow");
                                            else
                                                txtEdit.AddCssClass("noShow");
                                        }
                                        break;
                                    }
                                case pNums.FieldType.NumericTextBox:
                                    {
                                        TextBox txtEdit = (TextBox)rptItem.FindControl(surfaceField.surfaceFieldName);

                                        if (txtEdit != null)
                                        {
                                            if (editMode)
                                                txtEdit.RemoveCssClass("noShow");
                                            else
                                                txtEdit.AddCssClass("noShow");
                                        }
                                        break;
                                    }
                                case pNums.FieldType.Currency:
                                    {
                                        TextBox txtEdit = (TextBox)rptItem.FindControl(surfaceField.surfaceFieldName);
                                        if (txtEdit != null)
                                        {
                                            // For a currency field inside an HtmlGenericControl
                                            // the wrapper's class is rewritten, input-group in
                                            // edit mode and input-group noShow otherwise; other
                                            // currency boxes toggle noShow on the box itself.
                                            if (surfaceField.isCurrency && txtEdit.Parent.GetType() == typeof(HtmlGenericControl))
                                            {
                                                HtmlGenericControl div = (HtmlGenericControl)txtEdit.Parent;
                                                if (div != null)
                                                {
                                                    if (editMode)
                                                    {
                                                        div.Attributes.Remove("class");
                                                        div.Attributes.Add("class", "input-group");                                                        
                                                    }
                                                    else
                                                    {
                                                        div.Attributes.Remove("class");
                                                        div.Attributes.Add("class", "input-group noShow");
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (editMode)
                                                    txtEdit.RemoveCssClass("noShow");
                                                else
                                                    txtEdit.AddCssClass("noShow");
                                            }
                                        }
                                        break;
                                    }
                                case pNums.FieldType.DropDownList:
                                    {
                                        DropDownList ddlEdit = (DropDownList)rptItem.FindControl(surfaceField.surfaceFieldName);

                                        if (ddlEdit != null)
                                        {
                                            if (editMode)
                                            {
                                                // This selects the item whose text matches the label
                                                // text; with no label or no match the current
                                                // selection is kept.
                                                ListItem ddlMatch = lblEdit != null ? ddlEdit.Items.FindByText(lblEdit.Text) : null;
                                                // ClearSelection runs first because a DropDownList
                                                // cannot render with more than one item selected.
                                                if (ddlMatch != null) { ddlEdit.ClearSelection(); ddlMatch.Selected = true; }
                                                ddlEdit.RemoveCssClass("noShow");
                                            }
                                            else
                                                ddlEdit.AddCssClass("noShow");
                                        }
                                        break;
                                    }
                                case pNums.FieldType.MultiSelectList:
                                    {
                                        ListBox ddlEdit = (ListBox)rptItem.FindControl(surfaceField.surfaceFieldName);

                                        if (ddlEdit != null)
                                        {
                                            if (editMode)
                                            {
                                                // The label holds selections joined by ';': "Red;
                                                // Blue" splits into "Red" and " Blue", and the trims
                                                // below match items "Red" and "Blue".
                                                string[] ddlSelectedValues = lblEdit != null ? lblEdit.Text.Split(';') : new string[0];
                                                // With no label nothing is cleared, so the list
                                                // keeps its current selection; matching items are
                                                // only ever added to it.
                                                if (lblEdit != null) ddlEdit.ClearSelection();

                                                foreach (string ddlSelectedValue in ddlSelectedValues)
                                                {
                                                    foreach (ListItem li in ddlEdit.Items)
                                                        if (li.Text.Trim() == ddlSelectedValue.Trim())
                                                            li.Selected = true;
                                                }
                                                // This control uses Visible instead of noShow, so
                                                // outside edit mode it is not rendered at all.
                                                ddlEdit.Visible = true;
                                            }
                                            else
                                                ddlEdit.Visible = false;
                                        }
                                        break;
                                    }
                                case pNums.FieldType.Date:
                                    {
                                        TextBox txtDatePicker = (TextBox)rptItem.FindControl(surfaceField.surfaceFieldName);
                                        if (txtDatePicker == null)
                                        {
                                            break;
                                        }
                                        // The parent is cast directly, so a parent of another type
                                        // throws and is handled by the catch block.
                                        HtmlGenericControl div = (HtmlGenericControl)txtDatePicker.Parent;
                                        if (div == null)
                                        {
                                            break;
                                        }
                                        if (editMode)
                                        {
                                            // The class is replaced whole: input-group date when
                                            // editing, input-group date noShow otherwise.
                                            div.Attributes.Remove("class");
                                            div.Attributes.Add("class", "input-group date");
                                        }
                                        else
                                        {
                                            div.Attributes.Remove("class");
                                            div.Attributes.Add("class", "input-group date noShow");
                                        }
                                        break;
                                    }
                                case pNums.FieldType.Checkbox:
                                    {
                                        if (rptItem.FindControl(surfaceField.surfaceFieldName) == null)
                                        {
                                            break;
                                        }
                                        // The choice goes by the runtime type name, so a checkbox
                                        // subclass with another name takes neither branch.
                                        if (rptItem.FindControl(surfaceField.surfaceFieldName).GetType().Name == "CheckBox")
                                        {
                                            CheckBox chkEdit = (CheckBox)rptItem.FindControl(surfaceField.surfaceFieldName);
                                            // The read-only view is a second checkbox with id
                                            // "lblchk" plus the field name; if either box is
                                            // missing nothing is changed.
                                            CheckBox chkLabel = (CheckBox)rptItem.FindControl("lblchk" + surfaceField.surfaceFieldName);
                                            if (chkEdit == null || chkLabel == null)
                                            {
                                                break;
                                            }

                                            if (editMode)
                                            {
                                                chkLabel.AddCssClass("noShow");
                                                chkEdit.RemoveCssClass("noShow");
                                            }
                                            else
                                            {
                                                chkLabel.RemoveCssClass("noShow");
                                                chkEdit.AddCssClass("noShow");
                                            }
                                        }
                                        else if (rptItem.FindControl(surfaceField.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                        {
                                            HtmlInputCheckBox chkEdit = (HtmlInputCheckBox)rptItem.FindControl(surfaceField.surfaceFieldName);
                                            HtmlInputCheckBox chkLabel = (HtmlInputCheckBox)rptItem.FindControl("lblchk" + surfaceField.surfaceFieldName);
                                            if (chkEdit == null || chkLabel == null)
                                            {
                                                break;
                                            }

                                            if (editMode)
                                            {
                                                // On HTML checkboxes the class attribute is set or
                                                // removed as a whole, so editing leaves the edit box
                                                // with no class.
                                                chkLabel.Attributes.Add("class", "noShow");
                                                chkEdit.Attributes.Remove("class");
                                            }
                                            else
                                            {
                                                chkEdit.Attributes.Add("class", "noShow");
                                                chkLabel.Attributes.Remove("class");
                                            }
                                        }
                                        break;
                                    }
                                case pNums.FieldType.MultiLineText:
                                    {
                                        HtmlTextArea txtEdit = (HtmlTextArea)rptItem.FindControl(surfaceField.surfaceFieldName);

                                        if (txtEdit != null)
                                        {
                                            if (editMode)
                                            {
                                                // Entering edit mode strips the text "noShow" from
                                                // the class value and keeps any other classes; read
                                                // mode sets class to noShow alone.
                                                if (txtEdit.Attributes["class"] != null)
                                                    txtEdit.Attributes["class"] = txtEdit.Attributes["class"].Replace("noShow", "");
                                            }
                                            else
                                                txtEdit.Attributes.Add("class", "noShow");
                                        }
                                        break;
                                    }
                                case pNums.FieldType.DataLabel:
                                    {
                                        // The label was hidden above in edit mode; this puts it
                                        // back, so a DataLabel shows its label in both modes.
                                        if (lblEdit != null)
                                        {
                                            lblEdit.RemoveCssClass("noShow");
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                }
            }

        }
        catch (Exception ex)
        {
            // After logging, the redirect is issued with false, so the request is not ended here
            // and the rest of the page lifecycle still runs.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, base.Session["user"], true);
            this.Response.Redirect("/error", false);
        }
    }

    private void ToggleRowEdit(int itemId, oSurfaceItem item, bool editMode, RepeaterItem rptItem)
    {
        try
        {
            ArrayList list = new ArrayList();

            // The row's lnkEdit must exist and its CommandArgument must parse as an int, or the
            // exception goes to the catch block; SetRowMode runs only for the row whose argument
            // equals itemId, and it receives a new empty list by reference.
            if (int.Parse(((LinkButton)rptItem.FindControl("lnkEdit")).CommandArgument) == itemId)
                this.SetRowMode(rptItem, item, editMode, ref list);
        }
        catch (Exception ex)
        {
            // Errors are handled the same way as in ToggleGridEdit: logged with the session user,
            // then redirected to /error without ending the request.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, base.Session["user"], true);
            this.Response.Redirect("/error", false);
        }
    }
    #endregion
}
