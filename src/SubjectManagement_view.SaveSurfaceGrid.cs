/*
 * Saves inline-edited grid rows of a surface view back to field data, resolves banded lookup
 * values, restores the selected grid tab and starts a new item. SaveChildSurfaceData finds the
 * editable grid fields of the current surface and resolves each one's related child surface and
 * grid options. It then locates that grid's repeater by a composed control id, passes it to
 * SaveSurfaceGrid and rebinds the child grid. SaveSurfaceGrid reads each row's input controls by
 * field type into typed field-data records, and batches them as inserts or updates by recId.
 * NewItem clears the current item state and may block with a modal; otherwise it hands a parcel to
 * form mode through Session and redirects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Linq.Expressions;
using Telerik.Web.UI;
using framework_business;
using framework_library;

public partial class controls_surface_custom_SubjectManagement_view : ISurfaceBase
{
    /// <summary>
    /// Writes the edited values of every row in a grid repeater back to field data and switches
    /// each row back to read mode. When this grid is a child grid with no parent id yet, each row
    /// gets a new item and new field data. Otherwise the field data is updated, and a field with
    /// none yet gets a new record.
    /// </summary>
    private void SaveSurfaceGrid(Repeater rptEdit, int surfaceId, int parentSurfaceItemId = 0)
    {
        // The whole save runs inside one try, so an exception on any row ends the loop; rows
        // already written stay written, and the catch logs the error and redirects without ending
        // the response.
        try
        {
            //gets the surface fields from the surface
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence", "pal_", false);

            //set edit column header
            HtmlTableCell thEdit = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            // The header cells are searched under the repeater's first item's first child, where
            // the header template renders; SaveChildSurfaceData checks that both levels exist
            // before calling, because indexing an empty collection here would throw.
            HtmlTableCell thDelete = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thDelete");

            // A missing header cell is skipped, so grids without edit or delete columns still
            // save.
            if (thEdit != null)
                thEdit.InnerText = "Edit";
            if (thDelete != null)
                thDelete.InnerText = "Delete";

            // parentId stays 0 unless the first row carries a non-empty parent hidden field on a
            // child surface; together with IsChildSurface it decides below whether rows get brand
            // new items or update existing data.
            int parentId = 0;
            int userId = 0;

            // Without a session user, userId stays 0 and new items are stamped with createdBy 0.
            if (utils.verifySession("user"))
                userId = ((oUser)Session["user"]).recId;

            foreach (RepeaterItem rptItem in rptEdit.Items)
            {

                // Only the first row's hidden field is read, and its value applies to every row in
                // the grid; for example a value of "42" sets parentId to 42, so all rows take the
                // update path.
                if (rptItem.ItemIndex == 0)
                {
                    if (rptItem.FindControl("hfParentSurfaceItemId") != null && IsChildSurface)
                    {
                        HiddenField hfParentSurfaceItemId = (HiddenField)rptItem.FindControl("hfParentSurfaceItemId");

                        // An empty value leaves parentId at 0; a non-numeric value makes
                        // Convert.ToInt32 throw, which ends the save through the catch.
                        if (hfParentSurfaceItemId.Value != "")
                            parentId = Convert.ToInt32(hfParentSurfaceItemId.Value);
                    }
                }

                LinkButton lnkEdit = null;
                LinkButton lnkSaveRow = null;
                LinkButton lnkRemove = null;
                LinkButton lnkCancel = null;
                LinkButton lnkView = null;

                // FindControl returns null for any button the row template does not contain, and
                // each one is null-checked before use.
                lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");
                lnkSaveRow = (LinkButton)rptItem.FindControl("lnkSaveRow");
                lnkRemove = (LinkButton)rptItem.FindControl("lnkRemove");
                lnkCancel = (LinkButton)rptItem.FindControl("lnkCancel");
                lnkView = (LinkButton)rptItem.FindControl("lnkView");

                if (lnkEdit != null) // only save row if there is a edit command button
                {
                    // The edit button's CommandArgument holds the row's item id; int.Parse throws
                    // on an empty or non-numeric argument, stopping the save at this row.
                    int surfaceItemId = int.Parse(lnkEdit.CommandArgument);

                    oSurfaceItem surfaceItem;

                    // On a child surface with no parent id yet, each row gets its own freshly
                    // inserted item, and SaveTyped's return value replaces surfaceItemId so the
                    // field data built below attach to that new item instead of the id from the
                    // button.
                    if (parentId == 0 && IsChildSurface) //need to create an item for the child surface
                    {

                        surfaceItem = new oSurfaceItem();
                        surfaceItem.createdBy = userId;
                        surfaceItem.dateCreated = DateTime.Now;
                        surfaceItem.isActive = true;
                        surfaceItem.isDeleted = false;
                        surfaceItem.isWizardCompleted = false;
                        surfaceItem.lastTabCompleted = 0;
                        surfaceItem.surfaceId = surfaceId;

                        // The value returned by SaveTyped is used as the new item's recId and
                        // carried into every field-data record of this row.
                        surfaceItemId = xData.SaveTyped("recId", typeof(oSurfaceItem), surfaceItem, "pal_", false);

                    }

                    // Toggling the noShow class returns the row to read mode: edit, remove and
                    // view are shown, save and cancel are hidden.
                    if (lnkEdit != null)
                        lnkEdit.RemoveCssClass("noShow");
                    if (lnkSaveRow != null)
                        lnkSaveRow.AddCssClass("noShow");
                    if (lnkRemove != null)
                        lnkRemove.RemoveCssClass("noShow");
                    if (lnkCancel != null)
                        lnkCancel.AddCssClass("noShow");
                    if (lnkView != null)
                        lnkView.RemoveCssClass("noShow");

                    // Records are split by recId so each row needs at most one insert batch and
                    // one update batch after its per-field reads.
                    ArrayList saveFieldData = new ArrayList();
                    ArrayList updateFieldData = new ArrayList();

                    foreach (oSurfaceField surfaceField in surfaceFields)
                    {
                        // Only active grid fields of plain input types pass; the listed types such
                        // as buttons, tabs, groupings, uploads, maps and multi-lookups are
                        // skipped. Because of the outer ||, a field named ParentSurfaceItemId is
                        // included even when it is inactive or not marked as a grid field.
                        if (surfaceField.isGrid == true && surfaceField.isActive == true && (surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Button
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Tab
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Grid
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.CascadeLookup
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Email
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Email
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.FieldGrouping
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.GeometryPoint
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Google
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Group
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.ImageUpload
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Label
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.ListBox
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.MultiLookup
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Password
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.SectionGrouping
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.SliderImage
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Spacer
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Slider
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.TabGrouping
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.TimePicker
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Token
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Upload
                                                                                          && surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Map)
                        || surfaceField.surfaceFieldName == "ParentSurfaceItemId")
                        {

                            oSurfaceFieldData surfaceData;

                            // An item inserted just above can have no stored field data, so a new
                            // record is built without querying the database.
                            if (parentId == 0 && IsChildSurface)
                            {
                                surfaceData = new oSurfaceFieldData();
                                surfaceData.surfaceId = surfaceId;
                                surfaceData.surfaceFieldID = surfaceField.recId;
                                surfaceData.surfaceItemId = surfaceItemId;
                            }
                            else
                            {
                                // The criteria are two parallel comma-joined lists, field names
                                // and values; for example surfaceId 7, item 15 and field 3 give
                                // "7,15,3". Only the first matching record is used.
                                ArrayList surfaceDataArray = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", surfaceId + "," + surfaceItemId + "," + surfaceField.recId, "", "pal_", false);

                                // A field with no stored data for an existing item gets a fresh
                                // record with recId 0, so its entered value is saved.
                                if (surfaceDataArray == null || surfaceDataArray.Count == 0)
                                {
                                    surfaceData = new oSurfaceFieldData();
                                    surfaceData.surfaceId = surfaceId;
                                    surfaceData.surfaceFieldID = surfaceField.recId;
                                    surfaceData.surfaceItemId = surfaceItemId;
                                }
                                else
                                    surfaceData = (oSurfaceFieldData)surfaceDataArray[0];
                            }

                            // Control ids come from the field name: a field named "Age" is edited
                            // in control "Age", shown in "lblAge" and sorted by "lblToSort" +
                            // "Age". The label lookups are not null-checked in the cases below, so
                            // each case relies on the row template rendering both labels.
                            Label lblToSort = (Label)rptItem.FindControl("lblToSort" + surfaceField.surfaceFieldName);
                            Label lbl = (Label)rptItem.FindControl("lbl" + surfaceField.surfaceFieldName);

                            // Enum.ToObject accepts any integer, so an id with no named member
                            // falls to the default case and its record is still queued for saving
                            // unchanged.
                            pNums.FieldType surfaceFieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId);

                            if (lbl != null)
                                lbl.RemoveCssClass("noShow");

                            // Each case hides its input, copies the entered value into the
                            // matching typed slot of surfaceData and writes the display text into
                            // both labels. When the input control is missing, surfaceData keeps
                            // its old values but is still saved or updated below.
                            switch (surfaceFieldType)
                            {
                                case pNums.FieldType.Char:
                                    TextBox txtChar = (TextBox)rptItem.FindControl(surfaceField.surfaceFieldName);

                                    if (txtChar != null)
                                    {
                                        txtChar.AddCssClass("noShow");
                                        surfaceData.surfaceFieldValueChar = txtChar.Text;
                                        // The raw text is stored, while the labels receive the
                                        // HTML-encoded form so markup typed into the cell is shown
                                        // as text.
                                        lbl.Text = Server.HtmlEncode(surfaceData.surfaceFieldValueChar);
                                        lblToSort.Text = Server.HtmlEncode(surfaceData.surfaceFieldValueChar);
                                    }
                                    else
                                    {

                                    }
                                    break;
                                case pNums.FieldType.Integer:

                                    // The parent link field takes the parentSurfaceItemId argument
                                    // instead of a textbox, tying the child row to the parent
                                    // item; the argument defaults to 0 when the caller passes
                                    // none.
                                    if (surfaceField.surfaceFieldName == "ParentSurfaceItemId")
                                        surfaceData.surfaceFieldValueNum = parentSurfaceItemId;
                                    else
                                    {
                                        TextBox txtNum = (TextBox)rptItem.FindControl(surfaceField.surfaceFieldName);

                                        if (txtNum != null)
                                        {
                                            txtNum.AddCssClass("noShow");
                                            int iNum = 0;
                                            // A failed TryParse leaves iNum at 0, so an empty box
                                            // or text such as "12a" is stored as 0.
                                            int.TryParse(txtNum.Text, out iNum);
                                            surfaceData.surfaceFieldValueNum = iNum;
                                            lbl.Text = surfaceData.surfaceFieldValueNum.ToString();
                                            lblToSort.Text = surfaceData.surfaceFieldValueNum.ToString();
                                        }
                                        else
                                        {

                                        }
                                    }
                                    break;
                                case pNums.FieldType.Decimal:
                                    TextBox txtDecimal = (TextBox)rptItem.FindControl(surfaceField.surfaceFieldName);

                                    if (txtDecimal != null)
                                    {
                                        txtDecimal.AddCssClass("noShow");
                                        decimal dDecimal = new decimal();
                                        // As with integers, unparseable text stores 0, and both
                                        // labels show the value through
                                        // utils.returnFormattedDecimal.
                                        decimal.TryParse(txtDecimal.Text, out dDecimal);
                                        surfaceData.surfaceFieldValueDecimal = dDecimal;
                                        lbl.Text = utils.returnFormattedDecimal(Convert.ToString(surfaceData.surfaceFieldValueDecimal), false);
                                        lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(surfaceData.surfaceFieldValueDecimal), false);
                                    }
                                    else
                                    {

                                    }
                                    break;
                                case pNums.FieldType.DropDown:
                                    DropDownList ddlList = (DropDownList)rptItem.FindControl(surfaceField.surfaceFieldName);

                                    if (ddlList != null)
                                    {
                                        ddlList.AddCssClass("noShow");
                                        int iSelectedValue = 0;
                                        // The selected value is stored as a lookup id, and a
                                        // non-numeric value stores 0; the labels show the selected
                                        // item's text, so a list with no items would throw here.
                                        int.TryParse(ddlList.SelectedValue, out iSelectedValue);
                                        surfaceData.surfaceFieldLookupID = iSelectedValue;
                                        lbl.Text = ddlList.SelectedItem.Text;
                                        lblToSort.Text = ddlList.SelectedItem.Text;
                                    }
                                    else
                                    {

                                    }
                                    break;
                                case pNums.FieldType.DropDownMulti:
                                    ListBox lstList = (ListBox)rptItem.FindControl(surfaceField.surfaceFieldName);
                                    if (lstList != null)
                                    {
                                        string value = string.Empty;
                                        string text = string.Empty;

                                        // Selected values are joined with commas for storage and
                                        // their texts with "; " for display. For example,
                                        // selecting (1, "Red") and (3, "Blue") stores "1,3" and
                                        // shows "Red; Blue"; with nothing selected both are empty.
                                        foreach (ListItem li in lstList.Items)
                                        {
                                            if (li.Selected == true)
                                            {
                                                if (value == string.Empty)
                                                {
                                                    value = li.Value;
                                                    text = li.Text;
                                                }
                                                else
                                                {
                                                    value = value + "," + li.Value;
                                                    text = text + "; " + li.Text;
                                                }
                                            }
                                        }

                                        lstList.Visible = false; //needed in edit to hide the list
                                        surfaceData.surfaceFieldValueChar = value;
                                        lbl.Text = text;
                                        lblToSort.Text = text;
                                    }
                                    else
                                    {

                                    }
                                    break;
                                case pNums.FieldType.Date:
                                    TextBox txtDate = (TextBox)rptItem.FindControl(surfaceField.surfaceFieldName);

                                    if (txtDate != null)
                                    {
                                        txtDate.AddCssClass("noShow");

                                        // An empty date box leaves the stored date and the labels
                                        // unchanged, so clearing a date in the grid does not erase
                                        // it.
                                        if (txtDate.Text != string.Empty)
                                        {
                                            if (surfaceField.surfaceDateTypeId == (int)pNums.DateType.Years) //if only a year is required append dummy month and day and reformat date
                                            {
                                                // The year-only branch appends "/01/01" so
                                                // utils.formatStringToDate receives a full year,
                                                // month and day string.
                                                surfaceData.surfaceFieldValueDate = utils.formatStringToDate(txtDate.Text + "/01/01");
                                            }
                                            else
                                                surfaceData.surfaceFieldValueDate = utils.formatStringToDate(txtDate.Text);

                                            // Both labels show the stored date in day/month/year
                                            // order.
                                            lbl.Text = surfaceData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                            lblToSort.Text = surfaceData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        }
                                        else
                                        {

                                        }
                                    }
                                    break;
                                case pNums.FieldType.Bool:

                                    // A Bool field may be rendered as a server CheckBox or an
                                    // HtmlInputCheckBox, so the control's runtime type name picks
                                    // the branch; a missing control leaves the case before any
                                    // cast.
                                    if (rptItem.FindControl(surfaceField.surfaceFieldName) == null)
                                        break;
                                    if (rptItem.FindControl(surfaceField.surfaceFieldName).GetType().Name == "CheckBox")
                                    {

                                        CheckBox chkBool = (CheckBox)rptItem.FindControl(surfaceField.surfaceFieldName);
                                        // The companion "lblchk" checkbox is the read-mode
                                        // display; it is shown and set to the edited state, and
                                        // the sort label gets "Yes" or "No".
                                        CheckBox chkLabel = (CheckBox)rptItem.FindControl("lblchk" + surfaceField.surfaceFieldName);

                                        if (chkBool != null && chkLabel != null)
                                        {
                                            chkBool.AddCssClass("noShow");
                                            chkLabel.RemoveCssClass("noShow");
                                            surfaceData.surfaceFieldValueBool = chkBool.Checked;
                                            chkLabel.Checked = chkBool.Checked;

                                            if (surfaceData.surfaceFieldValueBool == true)
                                                lblToSort.Text = "Yes";
                                            else
                                                lblToSort.Text = "No";
                                        }
                                    }
                                    else if (rptItem.FindControl(surfaceField.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                    {
                                        HtmlInputCheckBox chkBool = (HtmlInputCheckBox)rptItem.FindControl(surfaceField.surfaceFieldName);
                                        HtmlInputCheckBox chkLabel = (HtmlInputCheckBox)rptItem.FindControl("lblchk" + surfaceField.surfaceFieldName);

                                        if (chkBool != null && chkLabel != null)
                                        {
                                            // HtmlInputCheckBox is handled through its attribute
                                            // collection: the editor's class attribute is replaced
                                            // with noShow and the display box's class attribute is
                                            // removed entirely.
                                            chkBool.Attributes.Add("class", "noShow");
                                            chkLabel.Attributes.Remove("class");
                                            surfaceData.surfaceFieldValueBool = chkBool.Checked;
                                            chkLabel.Checked = chkBool.Checked;

                                            if (surfaceData.surfaceFieldValueBool == true)
                                                lblToSort.Text = "Yes";
                                            else
                                                lblToSort.Text = "No";
                                        }
                                    }

                                    break;

                                case pNums.FieldType.TextArea:
                                    // The text area's value goes into the same char slot as a Char
                                    // field, and its class attribute is replaced with noShow to
                                    // hide it.
                                    HtmlTextArea txtArea = (HtmlTextArea)rptItem.FindControl(surfaceField.surfaceFieldName);

                                    if (txtArea != null)
                                    {
                                        txtArea.Attributes.Add("class", "noShow");
                                        surfaceData.surfaceFieldValueChar = txtArea.Value;
                                        lbl.Text = surfaceData.surfaceFieldValueChar;
                                        lblToSort.Text = surfaceData.surfaceFieldValueChar;
                                    }

                                    break;

                                // Types that pass the filter above but have no case leave
                                // surfaceData as it was, and it is still queued for saving.
                                default: //stray types
                                    break;
                            }

                            // recId 0 marks a record that has never been stored, whether built for
                            // a new item or for an existing item lacking data for this field.
                            if (surfaceData.recId == 0)
                                saveFieldData.Add(surfaceData);
                            else
                                updateFieldData.Add(surfaceData);
                        }
                    }

                    // Both batches are written once per row after all its fields are read, and an
                    // empty batch skips its call.
                    if (saveFieldData.Count > 0)
                        xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), saveFieldData, "pal_", false);
                    if (updateFieldData.Count > 0)
                        xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), updateFieldData, "pal_", false);
                }
            }
        }
        catch (Exception ex)
        {
            // Logs through the shared exception handler, then redirects with endResponse false, so
            // the thread is not aborted.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Switches one row back to read mode by calling SetRowMode with false, but only when the row's
    /// edit button argument equals the item's recId; surfaceData is passed on by reference, so
    /// SetRowMode can change the caller's list.
    /// </summary>
    private void SaveSurfaceRow(ref oSurfaceItem _surfaceItem, ref ArrayList surfaceData, RepeaterItem rptItem)
    {
        try
        {
            //gets the surface fields from the surface
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence", "pal_", false);
            // A row without lnkEdit makes the CommandArgument read throw, and the catch below then
            // logs and redirects.
            LinkButton lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");
            LinkButton lnkSaveRow = (LinkButton)rptItem.FindControl("lnkSaveRow");

            if (int.Parse(lnkEdit.CommandArgument) == _surfaceItem.recId)
                SetRowMode(rptItem, _surfaceItem, false, ref surfaceData);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// For each editable grid field of the current surface, resolves the child surface named in
    /// relationalSurface, saves its inline-edited repeaters under parentSurfaceItemId and rebinds
    /// that child grid.
    /// </summary>
    private bool SaveChildSurfaceData(int parentSurfaceItemId)
    {
        bool saved = true;

        try
        {
            // With no current surface nothing is saved.
            if (SurfaceApp != null)
            {
                //get all surface fields that are "grid" types
                ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + ",1," + (int)pNums.FieldType.Grid, "", "pal_", false);

                // The query takes active fields of the Grid type only; each names its child
                // surface in relationalSurface.
                foreach (oSurfaceField surfaceField in surfaceFields)
                {
                    // Read-only grid fields are skipped, since their rows have no editors to read.
                    if (!surfaceField.isReadOnly)
                    {
                        // The panel id is composed from the surface id and field name; for example
                        // surface 12 with field "Lessons" gives "pnlSurfaceGrid_v12_Lessons". A
                        // grid that was not rendered gives null and is skipped.
                        Panel pnlChildGrid = (Panel)pnlSurfaceView.FindControl("pnlSurfaceGrid_v" + SurfaceApp.recId + "_" + surfaceField.surfaceFieldName);

                        if (pnlChildGrid != null)
                        {
                            oSurface surface = new oSurface();

                            // Only the first surface whose name matches relationalSurface is
                            // taken; the recId check below handles the case where the placeholder
                            // object remains.
                            foreach (oSurface tSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", surfaceField.relationalSurface, "", "pal_", false))
                            {
                                surface = tSurface;
                                break;
                            }

                            if (surface.recId > 0)
                            {
                                oSurfaceGridOptions surfaceOptions = new oSurfaceGridOptions();

                                // The first grid-options record of the child surface is used, or
                                // the default object when none exists.
                                foreach (oSurfaceGridOptions tSurfaceOptions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surface.recId.ToString(), "", "pal_", false))
                                {
                                    surfaceOptions = tSurfaceOptions;
                                    break;
                                }

                                // Only child grids whose options select the Edit mode have inline
                                // editors to read back.
                                if (surfaceOptions.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditType.Edit)
                                {

                                    // Top-level tab fields (parentId 0) of the child surface are
                                    // fetched in sequence order to decide how the grid was split.
                                    ArrayList surfaceFieldsChild = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", surface.recId + ",1,0," + (int)pNums.FieldType.Tab, "sequence", "pal_", false);

                                    // A tabbed child grid with more than one tab has one repeater
                                    // per tab, with the tab field's recId in its id; for example
                                    // surface "Lesson", tab 57 and field "Lessons" give
                                    // "rptLessonChild57Lessons". Otherwise the single repeater
                                    // uses 0 in that position.
                                    if (surfaceFieldsChild.Count > 1 && surfaceOptions.isTabbed)
                                    {
                                        foreach (oSurfaceField surfaceFieldChild in surfaceFieldsChild)
                                        {
                                            int parentSurfaceFieldId = surfaceFieldChild.recId;
                                            Repeater rptEdit = (Repeater)pnlChildGrid.FindControl("rpt" + surface.name + "Child" + parentSurfaceFieldId + surfaceField.surfaceFieldName);

                                            if (rptEdit != null)
                                            {
                                                // Both count checks guard the
                                                // Controls[0].Controls[0] header lookup that
                                                // SaveSurfaceGrid performs first.
                                                if (rptEdit.Controls.Count > 0)
                                                {
                                                    if (rptEdit.Controls[0].Controls.Count > 0)
                                                        SaveSurfaceGrid(rptEdit, surface.recId, parentSurfaceItemId);
                                                }
                                            }
                                        }

                                    }
                                    else
                                    {
                                        // Without tabs the repeater id uses 0 where a tab's recId
                                        // would go, matching the single-repeater case.
                                        int parentSurfaceFieldId = 0;
                                        Repeater rptEdit = (Repeater)pnlChildGrid.FindControl("rpt" + surface.name + "Child" + parentSurfaceFieldId + surfaceField.surfaceFieldName);

                                        if (rptEdit != null)
                                        {
                                            if (rptEdit.Controls.Count > 0)
                                            {
                                                if (rptEdit.Controls[0].Controls.Count > 0)
                                                    SaveSurfaceGrid(rptEdit, surface.recId, parentSurfaceItemId);
                                            }
                                        }
                                    }

                                    // The child grid is rebound after the save attempt whether or
                                    // not any repeater was found.
                                    BindChildGrid(surface.recId);

                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

        return saved;

    }
    /// <summary>
    /// Maps sourceValue to a band in another surface's data: actionValue holds that surface's id,
    /// its rows carry Bottom, Top and Lookup columns, and the Lookup text of the matching band is
    /// returned, or "" when none matches.
    /// </summary>
    private string CalculateLookup(oSurfaceField lookupField, decimal sourceValue)
    {
        string lookup = "";
        try
        {
            int lookupSurfaceId = 0;
            // A non-numeric or empty actionValue leaves the id at 0, so the method returns ""
            // without querying.
            int.TryParse(lookupField.actionValue, out lookupSurfaceId);

            if (lookupSurfaceId > 0)
            {
                DataTable surfaceData = xData.GetSurfaceDataAll(lookupSurfaceId, true, false); //calling this for all rows as we don't know if this list has a clientId/appType etc

                //normalize lookup surface field names
                foreach (DataColumn col in surfaceData.Columns)
                {
                    // Columns are renamed by suffix so any lookup surface's prefixed names work;
                    // for example "Fee_Bottom" becomes "Bottom". Two columns with the same suffix
                    // would make the second rename throw, which the catch handles.
                    if (col.ColumnName.EndsWith("_Bottom"))
                        col.ColumnName = "Bottom";
                    else if (col.ColumnName.EndsWith("_Top"))
                        col.ColumnName = "Top";
                    else if (col.ColumnName.EndsWith("_Lookup"))
                        col.ColumnName = "Lookup";
                }

                // All three columns must exist after renaming, otherwise "" is returned.
                if (surfaceData.Columns["Bottom"] != null && surfaceData.Columns["Top"] != null && surfaceData.Columns["Lookup"] != null) //must have columns
                {
                    // Rows are walked in ascending Bottom order, so the first row is the
                    // open-ended lowest band and the last row the open-ended highest band.
                    surfaceData.DefaultView.Sort = "Bottom"; //going to order here, so we could have upper and lower appfees as one unit
                    int cnt = 0;

                    foreach (DataRow row in surfaceData.DefaultView.ToTable().Rows)
                    {
                        decimal bottom = 0;

                        // The first row may leave Bottom blank and the last may leave Top blank; a
                        // failed parse there leaves 0 in that variable, which the open-ended
                        // comparisons below do not read. cnt counts only rows that pass both
                        // checks.
                        if (decimal.TryParse(row["Bottom"].ToString(), out bottom) || cnt == 0) //only return if can be converted to decimal
                        {
                            decimal top = 0;

                            if (decimal.TryParse(row["Top"].ToString(), out top) || cnt == surfaceData.Rows.Count - 1)
                            {
                                // Worked example with bands (blank, 100, A), (100.01, 500, B),
                                // (500.01, blank, C): 50 matches the first row's Top and returns
                                // A, 300 falls inside the middle band and returns B, and 900
                                // reaches the last row and, being at least its Bottom, returns C.
                                if (cnt == 0) //this is the upper bound
                                {
                                    if (sourceValue <= top)
                                    {
                                        lookup = row["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (cnt == surfaceData.Rows.Count - 1) //this is the lower bound
                                {
                                    if (sourceValue >= bottom)
                                    {
                                        lookup = row["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else
                                {
                                    if (sourceValue >= bottom && sourceValue <= top)
                                    {
                                        lookup = row["Lookup"].ToString();
                                        break;
                                    }
                                }

                                cnt++;
                            }

                        }
                    }
                }
            }

        }
        catch (Exception ex)
        {
            // After an error the redirect is queued and "" is returned to the caller.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

        return lookup;

    }
    /// <summary>
    /// Same band search as the oSurfaceField overload, reading the lookup surface id from a
    /// DataRow's actionValue column; changes to the band logic need to be made in both.
    /// </summary>
    private string CalculateLookup(DataRow lookupFieldRow, decimal sourceValue)
    {
        string lookup = "";

        try
        {

            int lookupSurfaceId = 0;
            // A DBNull in actionValue converts to an empty string, so the id stays 0 and "" is
            // returned.
            int.TryParse(lookupFieldRow["actionValue"].ToString(), out lookupSurfaceId);

            if (lookupSurfaceId > 0)
            {
                DataTable surfaceData = xData.GetSurfaceDataAll(lookupSurfaceId, true, false);

                //normalize lookup surface field names
                foreach (DataColumn col in surfaceData.Columns)
                {
                    if (col.ColumnName.EndsWith("_Bottom"))
                        col.ColumnName = "Bottom";
                    else if (col.ColumnName.EndsWith("_Top"))
                        col.ColumnName = "Top";
                    else if (col.ColumnName.EndsWith("_Lookup"))
                        col.ColumnName = "Lookup";
                }

                if (surfaceData.Columns["Bottom"] != null && surfaceData.Columns["Top"] != null && surfaceData.Columns["Lookup"] != null) //must have columns
                {
                    // As in the other overload, sorting by Bottom places the lowest band first and
                    // the highest last.
                    surfaceData.DefaultView.Sort = "Bottom"; //going to order here, so we could have upper and lower appfees as one unit
                    int cnt = 0;

                    foreach (DataRow row in surfaceData.DefaultView.ToTable().Rows)
                    {
                        decimal bottom = 0;

                        // Only the first row may have an unparseable Bottom and only the last an
                        // unparseable Top; other rows failing either parse are skipped without
                        // advancing cnt.
                        if (decimal.TryParse(row["Bottom"].ToString(), out bottom) || cnt == 0) //only return if can be converted to decimal
                        {
                            decimal top = 0;

                            if (decimal.TryParse(row["Top"].ToString(), out top) || cnt == surfaceData.Rows.Count - 1)
                            {
                                // The first row is open below, the last open above, and middle
                                // rows match inclusively on both ends.
                                if (cnt == 0) //this is the upper bound
                                {
                                    if (sourceValue <= top)
                                    {
                                        lookup = row["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else if (cnt == surfaceData.Rows.Count - 1) //this is the lower bound
                                {
                                    if (sourceValue >= bottom)
                                    {
                                        lookup = row["Lookup"].ToString();
                                        break;
                                    }
                                }
                                else
                                {
                                    if (sourceValue >= bottom && sourceValue <= top)
                                    {
                                        lookup = row["Lookup"].ToString();
                                        break;
                                    }
                                }

                                cnt++;

                            }
                        }
                    }
                }
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }

        return lookup;

    }
    /// <summary>
    /// Re-selects the client-side tab whose grid repeater raised the postback, so the user stays on
    /// that tab after the page reloads.
    /// </summary>
    private void KeepSelectedGridTab(Repeater repeater)
    {
        if (SurfaceApp != null && MainGridOptions.isTabbed)
        {
            // The repeater id is "rpt" followed by the tab field's recId, for example "rpt57"
            // gives 57; a non-numeric remainder makes Int32.Parse throw, and this method has no
            // catch.
            int parentSurfaceFieldId = Int32.Parse(repeater.ID.Replace("rpt", ""));
            ArrayList surfaceFieldsChild = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + (int)pNums.FieldType.Tab, "sequence", "pal_", false);
            int tabCount = 0;

            foreach (oSurfaceField surfaceField in surfaceFieldsChild)
            {
                // tabCount is the one-based position of the tab in sequence order, and the script
                // uses tabCount - 1 because jQuery's :eq is zero-based; with tabs 40, 57 and 63,
                // tab 57 produces ":eq(1)".
                tabCount++;

                if (surfaceField.recId == parentSurfaceFieldId)
                {
                    string js = "$('#gSurfaceTabs li:eq(" + (tabCount - 1) + ") a').tab('show');";

                    // ScriptManager registers a script once per type and key, so repeated calls in
                    // one request do not stack.
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "ClickGridTab", js, true);

                    break;
                }
            }
        }
    }
    /// <summary>
    /// Builds the surface app template for each module record whose recId is the Administrator
    /// module, using that module's control under controlPath and the shared surfacePath.
    /// </summary>
    private static void BuildControl(oSurface surface)
    {
        foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", ((int)pNums.Module.Administrator).ToString(), "", "pal_", false)) //only admin
        {
            surfaceHandler.BuildSurfaceAppTemplate(surface, controlPath + module.control, surfacePath, true);
        }

    }
    /// <summary>
    /// Clears the current item, tab and id state, prepares an unsaved item for the current surface
    /// and either blocks with a modal or redirects to form mode.
    /// </summary>
    private void NewItem()
    {
        oSurface surface = SurfaceApp;

        SurfaceAppItem = null;
        SurfaceAppItemId = 0;
        ActiveTabPanel = string.Empty;

        oSurfaceItem surfaceItem = new oSurfaceItem();

        surfaceItem.surfaceId = surface.recId;

        bool isBlocking = false;

        // The exam-number check runs only when the setup code equals "STUD-1"; any other setup
        // goes straight to the redirect.
        if (handler.ReturnSetup(false).code == "STUD-1")
        {
            // The check runs once per active CloneSurfaceBox button field on the surface; a
            // surface with no such button is never blocked.
            foreach (object surfaceFieldO in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId,actionType", surfaceItem.surfaceId + ",1," + (int)pNums.FieldType.Button + "," + (int)pNums.ButtonActionType.CloneSurfaceBox, "", "pal_", false))
            {
                oSurfaceField surfaceField = (oSurfaceField)surfaceFieldO;

                int userId = 0;

                if (utils.verifySession("user"))
                    userId = ((oUser)Session["user"]).recId;

                List<oDynamicParam> queryParams = new List<oDynamicParam>();

                oDynamicParam userParam = new oDynamicParam();
                userParam.paramDisplayName = "userId";
                userParam.paramObject = userId;
                queryParams.Add(userParam);

                // The stored procedure receives the session user's id, or 0 without a session;
                // zero rows returned means no item code remains for that user.
                DataTable examNoData = xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId", queryParams, "pal_", false);

                if(examNoData.Rows.Count == 0)
                {
                    // Both modal controls must exist for their text to be set, but the block and
                    // the modal script apply regardless.
                    Label lblModCleanTitle = (Label)FindControl("lblModCleanTitle");
                    Literal litModCleanBody = (Literal)FindControl("litModCleanBody");

                    if (lblModCleanTitle != null && litModCleanBody != null)
                    {
                        lblModCleanTitle.Text = "All Exam Numbers used";
                        StringBuilder sbContent = new StringBuilder();
                        sbContent.AppendLine("Please note that there are no more Exam Numbers available to your user profile. Please contact Jane or Mary to re-issue Exam Numbers to your profile.");
                        litModCleanBody.Text = sbContent.ToString();
                    }

                    isBlocking = true;
                    // The modal element's id is "modClean" followed by the surface name, so each
                    // surface view opens its own modal.
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showModClean", "$('#modClean" + SurfaceApp.name + "').modal();", true);
                }

            }
        }

        if (!isBlocking)
        {
            // The parcel carries the unsaved item and the parent, child and clone context through
            // Session to the form-mode page; the item is not stored here.
            oSurfaceControlParcel surfaceControlParcel = new oSurfaceControlParcel();

            surfaceControlParcel.SurfaceApp = SurfaceApp;
            surfaceControlParcel.SurfaceAppItem = surfaceItem;
            surfaceControlParcel.ParentSurfaceId = ParentSurfaceId;
            surfaceControlParcel.ParentSurfaceItemId = ParentSurfaceItemId;
            surfaceControlParcel.IsChildSurface = IsChildSurface;
            surfaceControlParcel.IsClone = IsClone;

            Session["SurfaceControlParcel"] = surfaceControlParcel;

            // Splitting on '?' drops any existing query string, so a request for "page?mode=grid"
            // becomes "page?mode=form"; endResponse false keeps the thread from being aborted.
            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
        }
    }
}
