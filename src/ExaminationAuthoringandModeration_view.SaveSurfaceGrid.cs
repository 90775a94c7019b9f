/*
 * Saves the edited rows of repeater-based data grids to stored field-data records, and handles
 * related actions for the examination surface view. Each grid row's input controls are read by
 * field name and copied into typed values. The row is then switched to read-only labels, and its
 * records are inserted or updated in two batches. SaveChildSurfaceData finds the child grid
 * repeaters on the current surface, passes each one to SaveSurfaceGrid, and then rebinds the child
 * grid. CalculateLookup maps a decimal onto a banded range table. KeepSelectedGridTab reselects a
 * tab through a startup script. NewItem can block new items when no codes are left, and otherwise
 * hands state to a form-mode redirect through Session.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using framework_library;
using framework_business;
using System.Reflection;
using System.Text;
using System.Drawing;
using System.Dynamic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;
using Telerik.Web.UI;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_view : ISurfaceBase
{
    /// <summary>
    /// Works through every repeater row that has an edit link. That link's CommandArgument is the
    /// row's surface item id. For each qualifying field, the method finds or creates an
    /// oSurfaceFieldData record and fills it from the row's input control. It hides the input and
    /// shows the value in two labels. The parentSurfaceItemId argument is written only into the
    /// field named ParentSurfaceItemId. On a child surface whose first row has no parent id, every
    /// row is saved as a brand-new surface item.
    /// </summary>
    private void SaveSurfaceGrid(Repeater rptEdit, int surfaceId, int parentSurfaceItemId = 0)
    {
        try
        {
            // The field definitions for the surface, ordered by sequence, drive the whole save: a
            // field that is not in this list is never read from a row.
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence", "pal_");

            // The header controls are reached through Controls[0].Controls[0], so the repeater
            // must already have rendered a first item with a child. SaveChildSurfaceData checks
            // both counts before it calls this method. Without that check, this line would throw
            // and end in the catch and redirect.
            HtmlTableCell thEdit = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell thDelete = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thDelete");

            if (thEdit != null)
                thEdit.InnerText = "Edit";


            if (thDelete != null)
                thDelete.InnerText = "Delete";


            // This value is read once from the first row and kept for every later row. It alone
            // decides whether each row becomes a new surface item or updates its existing one.
            int _parentSurfaceItemId = 0;
            int userId = 0;
            // If there is no "user" in the session, userId stays 0, and new items record 0 as
            // their creator.
            if (utils.verifySession("user")) userId = ((oUser)Session["user"]).recId;
            foreach (RepeaterItem item in rptEdit.Items)
            {
                // Only the row at ItemIndex 0 carries the parent id, and only on a child surface.
                // An empty hidden value leaves the id at 0, which triggers the creation path
                // below.
                if (item.ItemIndex == 0 && item.FindControl("hfParentSurfaceItemId") != null && IsChildSurface)
                { 
                    HiddenField hf = (HiddenField)item.FindControl("hfParentSurfaceItemId");
                    if (hf.Value != "") _parentSurfaceItemId = Convert.ToInt32(hf.Value);
                }

                LinkButton lnkEditLocal = null;
                LinkButton lnkSaveRowLocal = null;
                LinkButton lnkRemoveLocal = null;
                LinkButton lnkCancelLocal = null;
                LinkButton lnkView = null;
                lnkEditLocal = (LinkButton)item.FindControl("lnkEdit");
                lnkSaveRowLocal = (LinkButton)item.FindControl("lnkSaveRow");
                lnkRemoveLocal = (LinkButton)item.FindControl("lnkRemove");
                lnkCancelLocal = (LinkButton)item.FindControl("lnkCancel");
                lnkView = (LinkButton)item.FindControl("lnkView");

                // Rows without an lnkEdit control are skipped entirely, so nothing in them is
                // saved.
                if (lnkEditLocal != null)
                {
                    // int.Parse throws on a non-numeric argument. The outer catch then logs the
                    // error and redirects, and the rows after this one are not saved.
                    int surfaceItemId = int.Parse(lnkEditLocal.CommandArgument);

                    // The new item is saved at once, and SaveTyped's returned recId replaces the
                    // id from the link, so the field records built below attach to the new item.
                    // For example, three rows here give three new items.
                    if (_parentSurfaceItemId == 0 && IsChildSurface)
                    {
                        oSurfaceItem _surfaceItem = new oSurfaceItem();
                        _surfaceItem.createdBy = userId;
                        _surfaceItem.dateCreated = DateTime.Now;
                        _surfaceItem.isActive = true;
                        _surfaceItem.isDeleted = false;
                        _surfaceItem.isWizardCompleted = false;
                        _surfaceItem.lastTabCompleted = 0;
                        _surfaceItem.surfaceId = surfaceId;
                        surfaceItemId = xData.SaveTyped("recId", typeof(oSurfaceItem), _surfaceItem, "pal_");
                    }

                    // Puts the row into display mode through the noShow class. The edit, remove
                    // and view links are shown, and the save and cancel links are hidden.
                    if(lnkEditLocal!=null) lnkEditLocal.RemoveCssClass("noShow");
                    if(lnkSaveRowLocal!=null) lnkSaveRowLocal.AddCssClass("noShow");
                    if (lnkRemoveLocal != null) lnkRemoveLocal.RemoveCssClass("noShow");
                    if (lnkCancelLocal != null) lnkCancelLocal.AddCssClass("noShow");
                    if (lnkView != null) lnkView.RemoveCssClass("noShow");

                    // Field records for this row are collected first and then written in two
                    // batches at the end of the row, split by whether they already have a recId.
                    ArrayList insertRows = new ArrayList();
                    ArrayList updateRows = new ArrayList();

                    foreach (oSurfaceField _surfaceField in surfaceFields)
                    {
                        // A field qualifies if it is an active grid field whose type is outside
                        // the excluded list. The field named ParentSurfaceItemId qualifies
                        // whatever its flags or type. A qualifying type with no case in the switch
                        // below is still added to the batch, with its values unchanged.
                        if ((_surfaceField.isGrid && _surfaceField.isActive
                            && _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.PanelNext
                            && _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.FileUpload
                            && _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Signature
                            && _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Image
                            && _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.DataGrid
                            && _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.CompetencyUnits
                            && _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.SurfaceGrids
                            && _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Audit
                            && _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.CompetencyDetailed
                            && _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.AutoLookup
                            && _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.ActionTable
                            && _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.AuditGrid
                            && _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.GridCalender
                            && _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.AuditGridDate
                            && _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Gauge
                            && _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.GaugePercentage
                            && _surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.ContactDetails)
                            || _surfaceField.surfaceFieldName == "ParentSurfaceItemId")
                        {
                            oSurfaceFieldData _surfaceFieldData;
                            // Rows just created above have no stored field data yet, so new
                            // records are built. An existing row with no record for a field gets a
                            // new one too.
                            if (_parentSurfaceItemId == 0 && IsChildSurface)
                            {
                                _surfaceFieldData = new oSurfaceFieldData();
                                _surfaceFieldData.surfaceId = surfaceId;
                                _surfaceFieldData.surfaceFieldID = _surfaceField.recId;
                                _surfaceFieldData.surfaceItemId = surfaceItemId;
                            }
                            else
                            {
                                // The three criteria values are joined with commas to match the
                                // three column names. For example, surface 5, item 12 and field 40
                                // give "5,12,40". Only the first matching record is used.
                                ArrayList _surfaceFieldDatas = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", surfaceId + "," + surfaceItemId + "," + _surfaceField.recId, "","pal_");
                                // A field with no stored record gets a fresh one, so its entered
                                // value is saved.
                                if (_surfaceFieldDatas == null || _surfaceFieldDatas.Count <= 0)
                                {
                                    _surfaceFieldData = new oSurfaceFieldData();
                                    _surfaceFieldData.surfaceId = surfaceId;
                                    _surfaceFieldData.surfaceFieldID = _surfaceField.recId;
                                    _surfaceFieldData.surfaceItemId = surfaceItemId;
                                }
                                else
                                    _surfaceFieldData = (oSurfaceFieldData)_surfaceFieldDatas[0];
                            }

                            // Each field uses three controls: the input, whose id is the field
                            // name, plus "lbl" and "lblToSort" labels. For a field "Score" these
                            // are Score, lblScore and lblToSortScore.
                            Label lblItemView = (Label)item.FindControl("lblToSort" + _surfaceField.surfaceFieldName);
                            Label lblItemEdit = (Label)item.FindControl("lbl" + _surfaceField.surfaceFieldName);
                            if (lblItemEdit != null) lblItemEdit.RemoveCssClass("noShow");

                            // Each case hides the input control, copies its value into the typed
                            // property for that field type, and writes matching display text to
                            // the labels.
                            switch ((pNums.FieldType)_surfaceField.surfaceFieldTypeId)
                            {
                                case pNums.FieldType.ShortText:
                                    TextBox _txtItem = (TextBox)item.FindControl(_surfaceField.surfaceFieldName);
                                    if (_txtItem != null)
                                    {
                                        _txtItem.AddCssClass("noShow");
                                        _surfaceFieldData.surfaceFieldValueChar = _txtItem.Text;

                                        // The text is HTML-encoded so that whatever the user typed
                                        // shows literally in the label.
                                        lblItemEdit.Text = HttpUtility.HtmlEncode(_surfaceFieldData.surfaceFieldValueChar);
                                        lblItemView.Text = HttpUtility.HtmlEncode(_surfaceFieldData.surfaceFieldValueChar);
                                    }

                                    break;
                                case pNums.FieldType.Number:

                                    // For this field the number comes from the method argument,
                                    // not from a control. Callers that omit the argument store 0.
                                    if (_surfaceField.surfaceFieldName == "ParentSurfaceItemId") _surfaceFieldData.surfaceFieldValueNum = parentSurfaceItemId;
                                    else
                                    {
                                        TextBox _numberEdit = (TextBox)item.FindControl(_surfaceField.surfaceFieldName);
                                        if (_numberEdit != null)
                                        {
                                            _numberEdit.AddCssClass("noShow");
                                            int _number = 0;
                                            // Text that is empty or not an integer is stored as 0.
                                            // For example, "12a" saves 0 and both labels then show
                                            // "0".
                                            int.TryParse(_numberEdit.Text, out _number);

                                            _surfaceFieldData.surfaceFieldValueNum = _number;

                                            lblItemEdit.Text = _surfaceFieldData.surfaceFieldValueNum.ToString();
                                            lblItemView.Text = _surfaceFieldData.surfaceFieldValueNum.ToString();
                                        }
                                    }

                                    break;
                                case pNums.FieldType.Decimal:
                                    TextBox _dec = (TextBox)item.FindControl(_surfaceField.surfaceFieldName);
                                    if (_dec != null)
                                    {
                                        _dec.AddCssClass("noShow");

                                        Decimal _decimal = 0;
                                        // Text that cannot be parsed is stored as 0. The labels
                                        // show the value through utils.returnFormattedDecimal,
                                        // applied to its string form.
                                        Decimal.TryParse(_dec.Text, out _decimal);
                                        _surfaceFieldData.surfaceFieldValueDecimal = _decimal;

                                        lblItemEdit.Text = utils.returnFormattedDecimal(Convert.ToString(_surfaceFieldData.surfaceFieldValueDecimal));
                                        lblItemView.Text = utils.returnFormattedDecimal(Convert.ToString(_surfaceFieldData.surfaceFieldValueDecimal));
                                    }

                                    break;
                                case pNums.FieldType.DropDownList:

                                    DropDownList _ddl = (DropDownList)item.FindControl(_surfaceField.surfaceFieldName);
                                    if (_ddl != null)
                                    {
                                        _ddl.AddCssClass("noShow");
                                        int _lookup = 0;
                                        // The selected value is stored as the lookup id, and 0 is
                                        // stored when the value is empty or not numeric. The
                                        // labels show the selected item's text instead.
                                        int.TryParse(_ddl.SelectedValue, out _lookup);

                                        _surfaceFieldData.surfaceFieldLookupID = _lookup;

                                        lblItemEdit.Text = HttpUtility.HtmlEncode(_ddl.SelectedItem.Text);
                                        lblItemView.Text = HttpUtility.HtmlEncode(_ddl.SelectedItem.Text);
                                    }

                                    break;
                                case pNums.FieldType.LookupMultiSelect:

                                    ListBox _lst = (ListBox)item.FindControl(_surfaceField.surfaceFieldName);

                                    if (_lst != null)
                                    {
                                        string value = string.Empty;
                                        string text = string.Empty;
                                        // Selected items are joined in list order: values with ","
                                        // and texts with "; ". Selecting values 3 and 7 with texts
                                        // A and B stores "3,7" and shows "A; B". Selecting nothing
                                        // stores an empty string.
                                        foreach (ListItem listItem in _lst.Items)
                                        {
                                            if (listItem.Selected)
                                            {
                                                if (value == string.Empty)
                                                {
                                                    value = listItem.Value.ToString();
                                                    text = listItem.Text.ToString();
                                                }
                                                else
                                                {
                                                    value += "," + listItem.Value;
                                                    text += "; " + listItem.Text.ToString();
                                                }
                                            }
                                        }

                                        // The list box is hidden by setting Visible to false, so
                                        // it is not rendered at all, unlike the other inputs,
                                        // which are hidden by CSS.
                                        _lst.Visible = false;
                                        _surfaceFieldData.surfaceFieldValueChar = value;

                                        lblItemEdit.Text = HttpUtility.HtmlEncode(text);
                                        lblItemView.Text = HttpUtility.HtmlEncode(text);
                                    }

                                    break;
                                case pNums.FieldType.Date:

                                    TextBox _date = (TextBox)item.FindControl(_surfaceField.surfaceFieldName);
                                    if (_date != null)
                                    {
                                        _date.AddCssClass("noShow");

                                        // An empty date text leaves the stored date and both
                                        // labels as they were.
                                        if (_date.Text != string.Empty)
                                        {
                                            // For year-only fields, "/01/01" is appended so that
                                            // the text parses as the first of January of that
                                            // year. Either way, the labels show the date as
                                            // dd/MM/yyyy.
                                            if (_surfaceField.surfaceDateTypeId == (int)pNums.DateType.YearOnly)
                                                _surfaceFieldData.surfaceFieldValueDate = utils.formatStringToDate(_date.Text + "/01/01");
                                            else
                                                _surfaceFieldData.surfaceFieldValueDate = utils.formatStringToDate(_date.Text);

                                            lblItemEdit.Text = _surfaceFieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                            lblItemView.Text = _surfaceFieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        }
                                    }
                                    break;
                                case pNums.FieldType.CheckBox:
                                    // The checkbox may be either a web CheckBox or an
                                    // HtmlInputCheckBox, so the exact runtime type name picks the
                                    // branch. If the control is missing, the record is still
                                    // batched with its old value.
                                    if (item.FindControl(_surfaceField.surfaceFieldName) == null)
                                        break;
                                    if (item.FindControl(_surfaceField.surfaceFieldName).GetType().Name == "CheckBox")
                                    {
                                        CheckBox _chkItem = (CheckBox)item.FindControl(_surfaceField.surfaceFieldName);
                                        // The "lblchk" checkbox is the read-only mirror of the
                                        // input. Both controls must exist, or the value is not
                                        // read.
                                        CheckBox _chkLabel = (CheckBox)item.FindControl("lblchk" + _surfaceField.surfaceFieldName);

                                        if (_chkItem != null && _chkLabel != null)
                                        {
                                            _chkItem.AddCssClass("noShow");
                                            _chkLabel.RemoveCssClass("noShow");
                                            _surfaceFieldData.surfaceFieldValueBool = _chkItem.Checked;
                                            _chkLabel.Checked = _chkItem.Checked;

                                            if (_surfaceFieldData.surfaceFieldValueBool)
                                                lblItemView.Text = "Yes";
                                            else
                                                lblItemView.Text = "No";
                                        }
                                    }
                                    else if (item.FindControl(_surfaceField.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                    {
                                        HtmlInputCheckBox _chkItem = (HtmlInputCheckBox)item.FindControl(_surfaceField.surfaceFieldName);
                                        HtmlInputCheckBox _chkLabel = (HtmlInputCheckBox)item.FindControl("lblchk" + _surfaceField.surfaceFieldName);

                                        if (_chkItem != null && _chkLabel != null)
                                        {
                                            // The class attribute is set directly, which replaces
                                            // any other classes on the input. The mirror's class
                                            // attribute is removed so that it becomes visible.
                                            _chkItem.Attributes.Add("class", "noShow");
                                            _chkLabel.Attributes.Remove("class");
                                            _surfaceFieldData.surfaceFieldValueBool = _chkItem.Checked;
                                            _chkLabel.Checked = _chkItem.Checked;

                                            if (_surfaceFieldData.surfaceFieldValueBool)
                                                lblItemView.Text = "Yes";
                                            else
                                                lblItemView.Text = "No";
                                        }
                                    }


                                    break;
                                case pNums.FieldType.TextArea:
                                    // The text area's Value is stored as character data and shown
                                    // HTML-encoded, as with short text.
                                    HtmlTextArea _txtRtxt = (HtmlTextArea)item.FindControl(_surfaceField.surfaceFieldName);

                                    if (_txtRtxt != null)
                                    {
                                        _txtRtxt.Attributes.Add("class", "noShow");
                                        _surfaceFieldData.surfaceFieldValueChar = _txtRtxt.Value;
                                        lblItemEdit.Text = HttpUtility.HtmlEncode(_surfaceFieldData.surfaceFieldValueChar);
                                        lblItemView.Text = HttpUtility.HtmlEncode(_surfaceFieldData.surfaceFieldValueChar);
                                    }
                                    break;
                            }

                            // A recId of 0 marks a record that has not been stored yet, either
                            // created above or built because no match was found.
                            if (_surfaceFieldData.recId == 0)
                                insertRows.Add(_surfaceFieldData);
                            else
                                updateRows.Add(_surfaceFieldData);
                        }
                    }

                    // Each row's batches are written before the next row is processed, so the rows
                    // already written stay saved if a later row throws.
                    if (insertRows.Count > 0)
                        xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), insertRows, "pal_");
                    if (updateRows.Count > 0)
                        xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), updateRows, "pal_");


                }
            }

        }
        catch (Exception ex)
        {
            // The error is logged with the method name and the session user. Redirect is called
            // with false, so the current request is not ended at this point.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Finds the row's edit link. When its CommandArgument equals the item's recId, SetRowMode is
    /// called with false, and surfaceData is passed by reference so that its changes reach the
    /// caller. A missing edit link throws and is handled by the catch.
    /// </summary>
    private void SaveSurfaceRow(ref oSurfaceItem _surfaceItem, ref ArrayList surfaceData, RepeaterItem rptItem)
    {
        try
        {
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence", "pal_");

            LinkButton lnkEditLocal = (LinkButton)rptItem.FindControl("lnkEdit");

            if (int.Parse(lnkEditLocal.CommandArgument) == _surfaceItem.recId) SetRowMode(rptItem, _surfaceItem, false, ref surfaceData);
            
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// For each active, writable SurfaceGrids field on the current surface, the method finds the
    /// child surface named by the field and checks that its grid uses the Grid edit type. It saves
    /// every rendered repeater for that field under parentSurfaceItemId, then rebinds the child
    /// grid.
    /// </summary>
    private bool SaveChildSurfaceData(int parentSurfaceItemId)
    {
        bool retValue = true;
        try
        {
            if (SurfaceApp != null)
            {
                // The criteria values are the surface id, 1 for active, and the SurfaceGrids type
                // number, joined with commas to match the three column names.
                ArrayList surfaceFieldGrids = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                        "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + ",1," + (int)pNums.FieldType.SurfaceGrids, "");

                foreach (oSurfaceField surfaceField in surfaceFieldGrids)
                {
                    if (surfaceField.isReadOnly) continue;
                    // The panel id is built as "pnlSurfaceGrid_v" + surface id + "_" + field name.
                    // For example, surface 8 with field "Marks" gives "pnlSurfaceGrid_v8_Marks".
                    // If no such panel is found, the field is skipped.
                    Panel pnl = (Panel)pnlSurfaceView.FindControl("pnlSurfaceGrid_v" + SurfaceApp.recId + "_" + surfaceField.surfaceFieldName);

                    if (pnl != null)
                    {
                        // The child surface is found by the name held in relationalSurface, and
                        // only the first match is used. If there is no match, recId stays 0 and
                        // the field is skipped.
                        oSurface SurfaceChild = new oSurface();
                        foreach (oSurface item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", surfaceField.relationalSurface))
                        {
                            SurfaceChild = item;
                            break;
                        }
                        if (SurfaceChild.recId > 0)
                        {
                            oSurfaceGridOptions childGridOptions = new oSurfaceGridOptions();
                            // Only the first grid-options record of the child is used. If there is
                            // none, a new default options object is tested below.
                            foreach (oSurfaceGridOptions item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", SurfaceChild.recId.ToString(), ""))
                            {
                                childGridOptions = item;
                                break;
                            }

                            if (childGridOptions.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditType.Grid)
                            {
                                // The tabs are the child's active top-level PanelNext fields
                                // (parentId 0), ordered by sequence.
                                ArrayList tabFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId",
                                                        SurfaceChild.recId + ",1,0,"+ (int)pNums.FieldType.PanelNext
                                                        , "sequence");

                                // Each tab has its own repeater, named "rpt" + child name +
                                // "Child" + tab id + field name. For example, child "Results", tab
                                // 31 and field "Marks" give "rptResultsChild31Marks". This path
                                // needs both the isTabbed flag and more than one tab.
                                if (tabFields.Count > 1 && childGridOptions.isTabbed)
                                {
                                    foreach (oSurfaceField tabfield in tabFields)
                                    {
                                        int surfaceTabId = tabfield.recId;
                                        Repeater rpt = (Repeater)pnl.FindControl("rpt" + SurfaceChild.name + "Child" + surfaceTabId + surfaceField.surfaceFieldName);
                                        // The count checks make sure the header item that
                                        // SaveSurfaceGrid reads through Controls[0].Controls[0]
                                        // exists. Repeaters that have not rendered are skipped.
                                        if (rpt != null && rpt.Controls.Count > 0 && rpt.Controls[0].Controls.Count > 0) SaveSurfaceGrid(rpt, SurfaceChild.recId, parentSurfaceItemId);
                                    }
                                }
                                else
                                {
                                    // Untabbed grids, and tabbed grids with a single tab, use tab
                                    // id 0, so the name becomes, for example,
                                    // "rptResultsChild0Marks".
                                    int surfaceTabId = 0;
                                    Repeater rpt = (Repeater)pnl.FindControl("rpt" + SurfaceChild.name + "Child" + surfaceTabId + surfaceField.surfaceFieldName);
                                    if (rpt != null && rpt.Controls.Count > 0 && rpt.Controls[0].Controls.Count > 0) SaveSurfaceGrid(rpt, SurfaceChild.recId, parentSurfaceItemId);
                                }

                                // The child grid is rebound once after all repeaters for this
                                // field have been saved.
                                BindChildGrid(SurfaceChild.recId);
                            }
                        }


                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }

        return retValue;
    }

    /// <summary>
    /// Maps sourceValue onto a band table whose setup id is held in actionValue. A missing or
    /// non-positive id returns "". Rows are sorted by Bottom. The first row matches anything up to
    /// its Top, the last row matches anything from its Bottom, and middle rows match inclusively.
    /// With bands (0,49,Fail), (50,74,Pass) and (75,100,Distinction), -5 gives Fail, 60 gives Pass,
    /// 120 gives Distinction, and 49.5 falls between bands and returns "".
    /// </summary>
    private string CalculateLookup(oSurfaceField lookupField, decimal sourceValue)
    {
        string retValue = "";
        try
        {
            int _setupId = 0;
            Int32.TryParse(lookupField.actionValue, out _setupId);
            if (_setupId <= 0) return retValue;

            DataTable _lookupTable = xData.GetSurfaceDataAll(_setupId, true, false);

            foreach (DataColumn item in _lookupTable.Columns)
            {
                // Column names are normalised by suffix, so "Score_Bottom" becomes "Bottom". If
                // two columns share a suffix, the second rename throws DuplicateNameException,
                // which the catch handles.
                if (item.ColumnName.EndsWith("_Bottom")) item.ColumnName = "Bottom";
                else if (item.ColumnName.EndsWith("_Top")) item.ColumnName = "Top";
                else if (item.ColumnName.EndsWith("_Lookup")) item.ColumnName = "Lookup";
            }

            // If any of the three columns is missing, the result is "", and no row is examined.
            if (_lookupTable.Columns["Bottom"] == null || _lookupTable.Columns["Top"] == null || _lookupTable.Columns["Lookup"] == null) return retValue;

            // DefaultView.ToTable copies the rows out in sorted order, so the loop sees the bands
            // from the lowest Bottom upwards.
            _lookupTable.DefaultView.Sort = "Bottom";
            _lookupTable = _lookupTable.DefaultView.ToTable();

            int count = 0;
            foreach (DataRow dr in _lookupTable.Rows)
            {

                decimal _bottom = 0;
                // A Bottom that cannot be parsed is accepted only on the first row, where the
                // lower bound is not used. Likewise, a Top that cannot be parsed is accepted only
                // on the last row, where the upper bound is not used.
                if (Decimal.TryParse(dr["Bottom"].ToString(),out _bottom) || count == 0)
                {
                    decimal _top = 0;
                    if (Decimal.TryParse(dr["Top"].ToString(), out _top) || count == (_lookupTable.Rows.Count - 1))
                    {
                        if (count == 0)
                        {
                            if (sourceValue <= _top)
                            {
                                retValue = dr["Lookup"].ToString();
                                break;
                            }
                        }
                        else if (count == (_lookupTable.Rows.Count - 1))
                        {
                            if (sourceValue >= _bottom)
                            {
                                retValue = dr["Lookup"].ToString();
                                break;
                            }
                        }
                        else if (sourceValue >= _bottom && sourceValue <= _top)
                        {
                            retValue = dr["Lookup"].ToString();
                            break;
                        }

                        count++;

                    }
                }
                
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
        return retValue;
    }

    /// <summary>
    /// Works the same way as the overload above, but reads the setup id from the row's
    /// "actionValue" column. If that column is missing, the row throws, and the catch handles it.
    /// </summary>
    private string CalculateLookup(DataRow lookupFieldRow, decimal sourceValue)
    {
        string retValue = "";
        try
        {
            int _setupId = 0;
            Int32.TryParse(lookupFieldRow["actionValue"].ToString(), out _setupId);
            if (_setupId <= 0) return retValue;

            DataTable _lookupTable = xData.GetSurfaceDataAll(_setupId, true, false);

            foreach (DataColumn item in _lookupTable.Columns)
            {
                if (item.ColumnName.EndsWith("_Bottom")) item.ColumnName = "Bottom";
                else if (item.ColumnName.EndsWith("_Top")) item.ColumnName = "Top";
                else if (item.ColumnName.EndsWith("_Lookup")) item.ColumnName = "Lookup";
            }

            if (_lookupTable.Columns["Bottom"] == null || _lookupTable.Columns["Top"] == null || _lookupTable.Columns["Lookup"] == null) return retValue;

            _lookupTable.DefaultView.Sort = "Bottom";
            _lookupTable = _lookupTable.DefaultView.ToTable();

            int count = 0;
            foreach (DataRow dr in _lookupTable.Rows)
            {

                decimal _bottom = 0;
                if (Decimal.TryParse(dr["Bottom"].ToString(), out _bottom) || count == 0)
                {
                    decimal _top = 0;
                    if (Decimal.TryParse(dr["Top"].ToString(), out _top) || count == (_lookupTable.Rows.Count - 1))
                    {
                        if (count == 0)
                        {
                            if (sourceValue <= _top)
                            {
                                retValue = dr["Lookup"].ToString();
                                break;
                            }
                        }
                        else if (count == (_lookupTable.Rows.Count - 1))
                        {
                            if (sourceValue >= _bottom)
                            {
                                retValue = dr["Lookup"].ToString();
                                break;
                            }
                        }
                        else if (sourceValue >= _bottom && sourceValue <= _top)
                        {
                            retValue = dr["Lookup"].ToString();
                            break;
                        }

                        count++;

                    }
                }

            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
        return retValue;
    }

    /// <summary>
    /// Reselects the grid tab that belongs to a repeater after a postback. It does this only when
    /// the current surface exists and the main grid is tabbed. It has no try block, so a parse
    /// failure goes back to the caller.
    /// </summary>
    private void KeepSelectedGridTab(Repeater repeater)
    {
        if (SurfaceApp != null && MainGridOptions.isTabbed)
        {
            // The repeater id is "rpt" followed by the tab field's id, so "rpt42" yields 42. Any
            // id that is not numeric once "rpt" is removed makes int.Parse throw.
            int surfaceFieldId = int.Parse(repeater.ID.Replace("rpt", ""));
            ArrayList tabFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId",
                                                        SurfaceApp.recId + ",1,0,"+ (int)pNums.FieldType.PanelNext, "sequence");
            int count = 0;
            foreach (oSurfaceField tabfield in tabFields)
            {
                count++;
                if (tabfield.recId == surfaceFieldId)
                {
                    // jQuery's :eq takes a zero-based index, hence count - 1: the third tab in
                    // sequence order becomes li:eq(2). The fixed key "ClickGridTab" means the
                    // script is registered at most once per request.
                    string tabscriptfix = "$('#gSurfaceTabs li:eq(" + (count - 1) + ") a').tab('show');";
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "ClickGridTab", tabscriptfix, true);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Looks up the module records matching a fixed id. For each match, it builds the surface
    /// template from controlPath plus the module's control name and surfacePath, with the final
    /// flag set to true. Being static, it depends only on static members.
    /// </summary>
    private static void BuildControl(oSurface surface)
    {
        int moduleId = 10;
        foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", moduleId.ToString(), ""))
        {
            surfaceHandler.BuildSurfaceAppTemplate(surface, controlPath + module.control, surfacePath, true);
        }
    }

    private void NewItem()
    {
        oSurface surface = SurfaceApp;
        // The current item, its id and its active tab are cleared so that the form opens without
        // any of the previous item's state.
        SurfaceAppItem = null;
        SurfaceAppItemId = 0;
        ActiveTabPanel = string.Empty;

        
        // The new item has only its surface id set and is not saved here.
        oSurfaceItem surfaceItem = new oSurfaceItem();
        surfaceItem.surfaceId = surface.recId;

        
        bool _noCodes = false;
        // The code check runs only when the setup's code equals "STUD-1". Otherwise the method
        // goes straight to the redirect.
        if (handler.ReturnSetup().code == "STUD-1")
        {
            // Only active AutoLookup fields whose action type is NextAvailableCode trigger the
            // check. If the surface has none, nothing blocks the new item.
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                        "surfaceId,isActive,surfaceFieldTypeId,actionType",
                        surfaceItem.surfaceId + ",1," + (int)pNums.FieldType.AutoLookup + "," + (int)pNums.TaskAutoLookup.NextAvailableCode);

            foreach (oSurfaceField surfaceField in surfaceFields)
            {
                int _currentUserId = 0;
                if (utils.verifySession("user")) _currentUserId = ((oUser)Session["user"]).recId;

                List<oDynamicParam> paramList = new List<oDynamicParam>();
                oDynamicParam userIdParam = new oDynamicParam();
                userIdParam.paramDisplayName = "userId";
                userIdParam.paramObject = _currentUserId;
                paramList.Add(userIdParam);

                // The stored procedure is passed the session user's id, or 0 when there is no
                // session user. An empty result means no code is left for this user.
                DataTable user_codes = xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId", paramList, "pal_");

                if (user_codes.Rows.Count == 0)
                {
                    // The dialog's title and body are filled only if both controls are found on
                    // this control. Either way, the dialog script is still registered and the
                    // redirect is suppressed.
                    Label lblModCleanTitle = (Label)this.FindControl("lblModCleanTitle");
                    Literal litModCleanBody = (Literal)this.FindControl("litModCleanBody");

                    if (lblModCleanTitle != null && litModCleanBody != null)
                    {
                        lblModCleanTitle.Text = "All Exam Numbers used";

                        StringBuilder sbContent = new StringBuilder();
                        sbContent.AppendLine("Please note that there are no more Exam Numbers available to your user profile. Please contact Jordan or Robin to re-issue Exam Numbers to your profile.");

                        litModCleanBody.Text = sbContent.ToString();

                    }

                    _noCodes = true;

                    // The dialog element id is "modClean" plus the surface name. The fixed key
                    // "showModClean" keeps the script to one registration, even when several
                    // fields find no codes.
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showModClean", "$('#modClean" + SurfaceApp.name + "').modal();", true);
                }


            }
        }



        if (!_noCodes)
        {
            // The redirect starts a new request, so the surface, the unsaved item, the parent ids
            // and the child and clone flags are handed over in Session under
            // "SurfaceControlParcel". The URL then loses its query string and gets "?mode=form".
            // Calling Redirect with false lets the current request carry on instead of ending at
            // that call.
            oSurfaceControlParcel parcel = new oSurfaceControlParcel();
            parcel.SurfaceApp = SurfaceApp;
            parcel.SurfaceAppItem = surfaceItem;
            parcel.ParentSurfaceId = ParentSurfaceId;
            parcel.ParentSurfaceItemId = ParentSurfaceItemId;
            parcel.IsChildSurface = IsChildSurface;
            parcel.IsClone = IsClone;
            Session["SurfaceControlParcel"] = parcel;

            //redirect to form tab
            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
        }
    }
}
