/*
 * Saves edited grid rows of a surface into field-data records, saves the grids of child surfaces
 * nested under a parent item, maps a number to a text through a banded lookup table, re-opens the
 * selected grid tab and starts a new item. SaveChildSurfaceData finds the active Grid fields of
 * SurfaceApp, builds panel and repeater IDs from surface and field names, and passes each repeater
 * it finds to SaveSurfaceGrid. SaveSurfaceGrid then rebinds the child grid. SaveSurfaceGrid walks
 * the repeater rows, reads each input control into an oSurfaceFieldData, and switches the row back
 * to display mode. It collects the records into insert and update batches. Most methods send
 * exceptions to the shared handler and redirect to /error without ending the response, so they
 * return normally afterwards. NewItem puts a parcel in Session and redirects to the form mode of
 * the same page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Reflection;
using telerik = Telerik.Web.UI;

using framework_library;
using framework_business;

public partial class controls_surface_custom_ExaminationDocumentPack_view : framework_business.ISurfaceBase
{
    /// <summary>
    /// Saves each repeater row that has an lnkEdit button. parentSurfaceItemId is written only into
    /// the field named ParentSurfaceItemId. Rows without lnkEdit, such as header or footer items,
    /// are left untouched.
    /// </summary>
    private void SaveSurfaceGrid(Repeater rptEdit, int surfaceId, int parentSurfaceItemId = 0)
    {
        try
        {
            // Loads every field definition of the surface once, ordered by sequence, and reuses it
            // for each row. The isActive and type filtering happens per field inside the row loop.
            ArrayList _fields = (ArrayList)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                "surfaceId", surfaceId.ToString(),
                "sequence");

            // The header cells sit in the first child of the repeater's first control. Callers in
            // this file check that Controls[0].Controls is non-empty before calling, because this
            // indexing would throw otherwise.
            HtmlTableCell thEdit = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit"); ;
            HtmlTableCell thDelete = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thDelete"); ;

            if (thEdit != null)
                thEdit.InnerText = "Edit";
            if (thDelete != null)
                thDelete.InnerText = "Delete";

            // currentSurfaceId holds the session user's recId, or 0 when no user is in session,
            // and is only used as createdBy for new items.
            int parentSurfaceId = 0; int currentSurfaceId = 0;
            if (utils.verifySession("user"))
                currentSurfaceId = ((oUser)Session["user"]).recId;

            foreach (RepeaterItem item in rptEdit.Items) //Go through rows
            {
                int surfaceItemId = 0;
                HiddenField _itemId;
                // The parent id is read only from the first row, and only on a child surface. If
                // the hidden field is missing or empty, parentSurfaceId stays 0 for every row, and
                // each row below then gets a newly created surface item.
                if (item.ItemIndex == 0) //get parentId
                {
                    if (item.FindControl("hfParentSurfaceItemId") != null && IsChildSurface)
                    {
                        _itemId = (HiddenField)item.FindControl("hfParentSurfaceItemId");
                        if (_itemId.Value != "")
                            parentSurfaceId = Convert.ToInt32(_itemId.Value);
                    }
                }
                LinkButton lnkEdit = null; LinkButton lnkSaveRow = null; LinkButton lnkRemove = null; LinkButton lnkCancel = null; LinkButton lnkView = null;
                lnkEdit = (LinkButton)item.FindControl("lnkEdit");
                lnkSaveRow = (LinkButton)item.FindControl("lnkSaveRow");
                lnkRemove = (LinkButton)item.FindControl("lnkRemove");
                lnkCancel = (LinkButton)item.FindControl("lnkCancel");
                lnkView = (LinkButton)item.FindControl("lnkView");

                if (lnkEdit != null)
                {
                    // The edit button's CommandArgument carries the row's surface item id. A
                    // non-numeric value makes int.Parse throw, and the catch at the end handles
                    // it.
                    surfaceItemId = int.Parse(lnkEdit.CommandArgument);

                    //if final surface (childsurface)
                    if (parentSurfaceId == 0 && IsChildSurface) //create surfaceItem
                    {
                        oSurfaceItem surfaceItem = new oSurfaceItem();
                        surfaceItem.createdBy = currentSurfaceId;
                        surfaceItem.dateCreated = DateTime.Now;
                        surfaceItem.isActive = true;
                        surfaceItem.isDeleted = false;
                        surfaceItem.isWizardCompleted = false;
                        surfaceItem.lastTabCompleted = 0;
                        surfaceItem.surfaceId = surfaceId;
                        surfaceItemId = xData.SaveTyped("recId", typeof(oSurfaceItem), surfaceItem);
                    }

                    // After the save the row goes back to read mode: the edit, remove and view
                    // links are shown and the save and cancel links are hidden, by toggling the
                    // noShow class.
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

                    // Records with recId 0 are inserted and the rest are updated, so each row
                    // costs at most one SaveTypedCollection and one UpdateTypedCollection call.
                    ArrayList updateFieldData = new ArrayList();
                    ArrayList saveFieldData = new ArrayList();

                    foreach (oSurfaceField surfacefield in _fields) //add surfacefields to surfaceitem
                    {
                        // A field is saved when it is an active grid field whose type id is not in
                        // the excluded list, which includes Grid itself. A field named
                        // ParentSurfaceItemId is saved whatever its flags or type.
                        if ((surfacefield.isGrid == true && surfacefield.isActive == true &&
                                surfacefield.surfaceFieldTypeId != 1 &&
                                surfacefield.surfaceFieldTypeId != 2 &&
                                surfacefield.surfaceFieldTypeId != 16 &&
                                surfacefield.surfaceFieldTypeId != 12 &&
                                surfacefield.surfaceFieldTypeId != 10 &&
                                surfacefield.surfaceFieldTypeId != 24 &&
                                surfacefield.surfaceFieldTypeId != 18 &&
                                surfacefield.surfaceFieldTypeId != 28 &&
                                surfacefield.surfaceFieldTypeId != 22 &&
                                surfacefield.surfaceFieldTypeId != 14 &&
                                surfacefield.surfaceFieldTypeId != (int)pNums.FieldType.Grid &&
                                surfacefield.surfaceFieldTypeId != 29 &&
                                surfacefield.surfaceFieldTypeId != 23 &&
                                surfacefield.surfaceFieldTypeId != 21 &&
                                surfacefield.surfaceFieldTypeId != 19 &&
                                surfacefield.surfaceFieldTypeId != 13 &&
                                surfacefield.surfaceFieldTypeId != 27) ||
                            surfacefield.surfaceFieldName == "ParentSurfaceItemId")
                        {
                            oSurfaceFieldData fieldData;

                            // Items created just above cannot have stored values yet, so a blank
                            // record is built without querying. Otherwise the existing record for
                            // this surface, item and field is fetched first.
                            if (parentSurfaceId == 0 && IsChildSurface)
                            {
                                fieldData = new oSurfaceFieldData();
                                fieldData.surfaceId = surfaceId;
                                fieldData.surfaceFieldID = surfacefield.recId;
                                fieldData.surfaceItemId = surfaceItemId;
                            }
                            else
                            {
                                // Criteria names and values are parallel comma-separated lists.
                                // For example, surface 5, item 12 and field 40 give the value
                                // string "5,12,40".
                                ArrayList _fieldData = (ArrayList)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData),
                                    "surfaceId,surfaceItemId,surfaceFieldID",
                                    surfaceId + "," + surfaceItemId + "," + surfacefield.recId,
                                    "");

                                // A field with no stored value gets a fresh record, so its entered
                                // value is saved.
                                if (_fieldData != null && _fieldData.Count > 0)
                                    fieldData = (oSurfaceFieldData)_fieldData[0];
                                else
                                {
                                    fieldData = new oSurfaceFieldData();
                                    fieldData.surfaceId = surfaceId;
                                    fieldData.surfaceFieldID = surfacefield.recId;
                                    fieldData.surfaceItemId = surfaceItemId;
                                }


                            }

                            // The template must supply the lbl and lblToSort labels next to each
                            // input. The cases below write to both whenever the input control is
                            // found, without checking the labels for null.
                            Label lblToSort = (Label)item.FindControl("lblToSort" + surfacefield.surfaceFieldName);
                            Label _label = (Label)item.FindControl("lbl" + surfacefield.surfaceFieldName);
                            // Type ids without a named case fall to default. Their record is still
                            // queued below with whatever values it already had.
                            pNums.FieldType _fType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfacefield.surfaceFieldTypeId);

                            if (_label != null) //toggle label
                                _label.RemoveCssClass("noShow");


                            // Each case hides the input, copies its value into the matching typed
                            // property of fieldData, and puts display text in both labels.
                            // lblToSort receives the plain text used for sorting.
                            switch (_fType)
                            {
                                case pNums.FieldType.Textbox:
                                    TextBox _textBox = (TextBox)item.FindControl(surfacefield.surfaceFieldName);

                                    if (_textBox != null)
                                    {
                                        _textBox.AddCssClass("noShow");
                                        fieldData.surfaceFieldValueChar = _textBox.Text;
                                        // Free text is HTML-encoded before it goes into the label,
                                        // so markup typed by the user is shown as text rather than
                                        // rendered.
                                        _label.Text = Server.HtmlEncode(fieldData.surfaceFieldValueChar);
                                        lblToSort.Text = Server.HtmlEncode(fieldData.surfaceFieldValueChar);
                                    }
                                    else
                                    {
                                        //no textbox
                                    }
                                    break;
                                case pNums.FieldType.TextboxNum:
                                    // The parent link field takes the method argument instead of a
                                    // control value. This ties every saved child row to the parent
                                    // item it was saved under.
                                    if (surfacefield.surfaceFieldName == "ParentSurfaceItemId")
                                    {
                                        fieldData.surfaceFieldValueNum = parentSurfaceItemId;
                                    }
                                    else
                                    {
                                        TextBox _numbox = (TextBox)item.FindControl(surfacefield.surfaceFieldName);

                                        if (_numbox != null)
                                        {
                                            _numbox.AddCssClass("noShow");

                                            int toInt = 0;
                                            // TryParse leaves 0 on failure, so empty or
                                            // non-numeric text such as "abc" is saved and shown as
                                            // 0.
                                            int.TryParse(_numbox.Text, out toInt);
                                            fieldData.surfaceFieldValueNum = toInt;
                                            _label.Text = fieldData.surfaceFieldValueNum.ToString();
                                            lblToSort.Text = fieldData.surfaceFieldValueNum.ToString();
                                        }
                                        else
                                        {
                                            //no numbox
                                        }
                                    }
                                    break;
                                case pNums.FieldType.TextboxDec:
                                    TextBox _decbox = (TextBox)item.FindControl(surfacefield.surfaceFieldName);

                                    if (_decbox != null)
                                    {
                                        _decbox.AddCssClass("noShow");

                                        decimal toDec = 0;
                                        // Same rule for decimals: unparseable text becomes 0. The
                                        // label shows the value after passing it through
                                        // utils.returnFormattedDecimal.
                                        decimal.TryParse(_decbox.Text, out toDec);
                                        fieldData.surfaceFieldValueDecimal = toDec;
                                        _label.Text = utils.returnFormattedDecimal(Convert.ToString(fieldData.surfaceFieldValueDecimal));
                                        lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(fieldData.surfaceFieldValueDecimal));
                                    }
                                    else
                                    {
                                        //no decbox
                                    }
                                    break;
                                case pNums.FieldType.Dropdown:
                                    DropDownList _ddl = (DropDownList)item.FindControl(surfacefield.surfaceFieldName);

                                    if (_ddl != null)
                                    {
                                        _ddl.AddCssClass("noShow");

                                        int toInt = 0;
                                        // The selected value is stored as a lookup id (0 if not
                                        // numeric), while the labels show the selected item's
                                        // text.
                                        int.TryParse(_ddl.SelectedValue, out toInt);
                                        fieldData.surfaceFieldLookupID = toInt;
                                        _label.Text = _ddl.SelectedItem.Text;
                                        lblToSort.Text = _ddl.SelectedItem.Text;
                                    }
                                    else
                                    {
                                        //no ddl
                                    }
                                    break;
                                case pNums.FieldType.DropdownMultiple:
                                    ListBox _lb = (ListBox)item.FindControl(surfacefield.surfaceFieldName);

                                    if (_lb != null)
                                    {
                                        String val = string.Empty;
                                        String txt = string.Empty;

                                        // Selected values are joined with "," for storage and
                                        // texts with "; " for display. For example, picking values
                                        // 3 and 7 with texts A and B stores "3,7" and shows "A;
                                        // B". An empty selection stores an empty string.
                                        foreach (ListItem _li in _lb.Items)
                                        {
                                            if (_li.Selected)
                                            {
                                                if (val == string.Empty)
                                                {
                                                    val = _li.Value.ToString();
                                                    txt = _li.Text.ToString();
                                                }
                                                else
                                                {
                                                    val = val + "," + _li.Value;
                                                    txt = txt + "; " + _li.Text.ToString();
                                                }
                                            }
                                        }

                                        // The list box is hidden with Visible = false rather than
                                        // the noShow class, so it is not rendered at all on this
                                        // response.
                                        _lb.Visible = false;
                                        fieldData.surfaceFieldValueChar = val;
                                        _label.Text = txt;
                                        lblToSort.Text = txt;
                                    }
                                    else
                                    {
                                        //no lb
                                    }
                                    break;
                                case pNums.FieldType.Calendar:
                                    TextBox _calbox = (TextBox)item.FindControl(surfacefield.surfaceFieldName);

                                    if (_calbox != null)
                                    {
                                        _calbox.AddCssClass("noShow");

                                        // An empty date box leaves the record's date and the
                                        // labels as they were, so clearing the box does not clear
                                        // a stored date.
                                        if (_calbox.Text != string.Empty)
                                        {
                                            // Year-only fields get "/01/01" appended before
                                            // parsing, so "2020" is parsed as "2020/01/01". Both
                                            // labels then show the date as dd/MM/yyyy.
                                            if (surfacefield.surfaceDateTypeId == pNums.SurfaceDateType.Year)
                                                fieldData.surfaceFieldValueDate = utils.formatStringToDate(_calbox.Text + "/01/01");
                                            else
                                                fieldData.surfaceFieldValueDate = utils.formatStringToDate(_calbox.Text);

                                            _label.Text = fieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                            lblToSort.Text = fieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        }
                                        else
                                        {
                                            //no cal value
                                        }
                                    }
                                    else
                                    {
                                        //no calbox
                                    }
                                    break;
                                case pNums.FieldType.Checkbox:
                                    // A checkbox field may be a server CheckBox or an
                                    // HtmlInputCheckBox, told apart by runtime type name. The twin
                                    // control prefixed lblchk shows the state in read mode, and
                                    // lblToSort gets "Yes" or "No".
                                    if (item.FindControl(surfacefield.surfaceFieldName) == null)
                                        break;
                                    if (item.FindControl(surfacefield.surfaceFieldName).GetType().Name == "CheckBox")
                                    {
                                        CheckBox _chk = (CheckBox)item.FindControl(surfacefield.surfaceFieldName);
                                        CheckBox _lblchk = (CheckBox)item.FindControl("lblchk" + surfacefield.surfaceFieldName);

                                        if (_chk != null && _lblchk != null)
                                        {
                                            _chk.AddCssClass("noShow");
                                            _lblchk.RemoveCssClass("noShow");

                                            fieldData.surfaceFieldValueBool = _chk.Checked;
                                            _lblchk.Checked = _chk.Checked;

                                            if (fieldData.surfaceFieldValueBool)
                                                lblToSort.Text = "Yes";
                                            else
                                                lblToSort.Text = "No";
                                        }
                                        else
                                        {
                                            //no chkbox
                                        }
                                    }
                                    else if (item.FindControl(surfacefield.surfaceFieldName).GetType().Name == "HtmlInputCheckBox")
                                    {
                                        HtmlInputCheckBox _chk = (HtmlInputCheckBox)item.FindControl(surfacefield.surfaceFieldName);
                                        HtmlInputCheckBox _lblchk = (HtmlInputCheckBox)item.FindControl("lblchk" + surfacefield.surfaceFieldName);

                                        if (_chk != null && _lblchk != null)
                                        {
                                            // HTML controls are toggled by setting or removing the
                                            // whole class attribute, so any other classes they
                                            // carry are dropped.
                                            _chk.Attributes.Add("class", "noShow");
                                            _lblchk.Attributes.Remove("class");

                                            fieldData.surfaceFieldValueBool = _chk.Checked;
                                            _lblchk.Checked = _chk.Checked;

                                            if (fieldData.surfaceFieldValueBool)
                                                lblToSort.Text = "Yes";
                                            else
                                                lblToSort.Text = "No";
                                        }
                                        else
                                        {
                                            //no chkbox
                                        }
                                    }
                                    break;
                                case pNums.FieldType.LabelHtml:
                                    // LabelHtml values come from a text area's Value, are stored
                                    // as text, and are HTML-encoded for the label.
                                    HtmlTextArea _textArea = (HtmlTextArea)item.FindControl(surfacefield.surfaceFieldName);

                                    if (_textArea != null)
                                    {
                                        _textArea.Attributes.Add("class", "noShow");
                                        fieldData.surfaceFieldValueChar = _textArea.Value;
                                        _label.Text = Server.HtmlEncode(fieldData.surfaceFieldValueChar);
                                        lblToSort.Text = Server.HtmlEncode(fieldData.surfaceFieldValueChar);
                                    }
                                    break;
                                default:
                                    break;
                            }


                            // A recId of 0 marks a record not yet stored, whether it was built in
                            // the child branch or because no stored value existed.
                            if (fieldData.recId == 0)
                                saveFieldData.Add(fieldData);
                            else
                                updateFieldData.Add(fieldData);


                        }
                    }

                    // Writes happen per row after all its fields are read. If a later row throws,
                    // the rows already written stay saved.
                    if (saveFieldData.Count > 0)
                        xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), saveFieldData);
                    if (updateFieldData.Count > 0)
                        xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), updateFieldData);
                }
            }
        }
        catch (Exception oException)
        {
            // The exception is logged with the method name and session user. The redirect passes
            // false for endResponse, so the method returns normally afterwards.
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, oException, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Switches a row back to display mode through SetRowMode, but only when the row's lnkEdit
    /// argument equals the item's recId. surfaceData is passed on by reference. A missing lnkEdit
    /// or non-numeric argument throws into the catch.
    /// </summary>
    private void SaveSurfaceRow(ref oSurfaceItem _surfaceItem, ref ArrayList surfaceData, RepeaterItem rptItem)
    {
        try
        {
            ArrayList _fields = (ArrayList)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                "surfaceId,isActive", _surfaceItem.surfaceId + ",1",
                "sequence");

            LinkButton lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");
            LinkButton lnkSaveRow = (LinkButton)rptItem.FindControl("lnkSaveRow");

            if (int.Parse(lnkEdit.CommandArgument) == _surfaceItem.recId)
                SetRowMode(rptItem, _surfaceItem, false, ref surfaceData);
        }
        catch (Exception oException)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, oException, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// The returned flag starts as true and nothing here changes it, so callers get true on every
    /// path, including after a caught exception.
    /// </summary>
    private bool SaveChildSurfaceData(int parentSurfaceItemId)
    {
        bool childSurfaceFinished = true;
        try
        {
            if (SurfaceApp != null)
            {
                // Only active fields of Grid type on SurfaceApp are handled. Read-only grids are
                // skipped just below.
                ArrayList surfaceFields = (ArrayList)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                    "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + ",1," +
                   ((int)pNums.FieldType.Grid)
                    ,
                    "");

                foreach (oSurfaceField gridfield in surfaceFields)
                {
                    if (gridfield.isReadOnly) continue;

                    //Look for div.
                    Panel pnlGrid = (Panel)pnlSurfaceView.FindControl("pnlSurfaceGrid_v" + SurfaceApp.recId + "_" + gridfield.surfaceFieldName);

                    if (pnlGrid != null)
                    {
                        oSurface _surface = new oSurface();
                        // relationalSurface names the child surface, and the first match is used.
                        // If none matches, the blank oSurface's recId is checked below and nothing
                        // is saved for that field.
                        foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", gridfield.relationalSurface))
                        {
                            _surface = surface;
                            break;
                        }

                        if (_surface.recId > 0)
                        {
                            //now check for tabbed surfaces
                            oSurfaceGridOptions _surfaceOptions = new oSurfaceGridOptions();
                            foreach (oSurfaceGridOptions _options in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", _surface.recId.ToString()))
                            {
                                _surfaceOptions = _options;
                                break;
                            }

                            // Saving and rebinding happen only for grids whose options have edit
                            // type 3. The first options record for the child surface is the one
                            // used.
                            if (_surfaceOptions.surfaceGridEditTypeId == 3) //group/tab
                            {
                                // Tabs are the child surface's active top-level fields (parentId
                                // 0) with type id 1, in sequence order.
                                ArrayList tabbedSurfaces = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId",
                                    _surface.recId + ",1,0,1", "sequence");

                                if (tabbedSurfaces.Count > 1 && _surfaceOptions.isTabbed) //more than 1 group/tab
                                {
                                    foreach (oSurfaceField tabbedSurface in tabbedSurfaces)
                                    {
                                        int tabId = tabbedSurface.recId;

                                        //Look for repeater.
                                        Repeater rptgrid = (Repeater)pnlGrid.FindControl("rpt" + _surface.name + "Child" + tabId + gridfield.surfaceFieldName);

                                        if (rptgrid == null) continue;

                                        // A repeater is saved only when its first control has
                                        // children, which is the same condition SaveSurfaceGrid
                                        // needs to reach its header cells.
                                        if (rptgrid.Controls.Count > 0)
                                            if (rptgrid.Controls[0].Controls.Count > 0) //we need elements
                                                SaveSurfaceGrid(rptgrid, _surface.recId, parentSurfaceItemId);
                                    }
                                }
                                else //one grid
                                {
                                    // With one tab, or tabbing turned off, the repeater is looked
                                    // up with tab id 0.
                                    int tabId = 0;
                                    //Look for repeater.
                                    Repeater rptgrid = (Repeater)pnlGrid.FindControl("rpt" + _surface.name + "Child" + tabId + gridfield.surfaceFieldName);

                                    if (rptgrid != null)
                                        if (rptgrid.Controls.Count > 0)
                                            if (rptgrid.Controls[0].Controls.Count > 0) //we need elements
                                                SaveSurfaceGrid(rptgrid, _surface.recId, parentSurfaceItemId);
                                }

                                // Rebinds the child grid after saving so it shows the stored
                                // values. This runs once per qualifying grid field, even if no
                                // repeater was found.
                                BindChildGrid(_surface.recId);
                            }
                        }




                    }
                }
            }



        }
        catch (Exception oException)
        {

            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, oException, Session["user"]);
            Response.Redirect("/error", false);
        }
        return childSurfaceFinished;
    }

    /// <summary>
    /// Finds the band of a lookup table that holds sourceValue and returns its Lookup text, or ""
    /// when none matches. Rows sorted by Bottom of (-,10,Low), (10,20,Mid), (20,-,High) give 5→Low,
    /// 15→Mid and 25→High. The first row only checks Top and the last only checks Bottom, so both
    /// ends are open.
    /// </summary>
    private string CalculateLookup(oSurfaceField lookupField, decimal sourceValue)
    {
        string returnVal = "";
        try
        {
            int dataSurfaceId = 0;
            // actionValue holds the id of the surface whose data forms the band table; a missing
            // or non-positive id returns "".
            int.TryParse(lookupField.actionValue, out dataSurfaceId);

            if (dataSurfaceId <= 0) return returnVal;

            DataTable dtable = xData.GetSurfaceDataAll(dataSurfaceId, true);


            // Columns are renamed by suffix so the loop can use fixed names, e.g. a column ending
            // "_Top" becomes "Top".
            foreach (DataColumn dcol in dtable.Columns)
            {
                if (dcol.ColumnName.EndsWith("_Bottom"))
                    dcol.ColumnName = "Bottom";
                else if (dcol.ColumnName.EndsWith("_Top"))
                    dcol.ColumnName = "Top";
                else if (dcol.ColumnName.EndsWith("_Lookup"))
                    dcol.ColumnName = "Lookup";
            }

            // The table must have all three renamed columns, otherwise no lookup is attempted and
            // "" is returned.
            if (dtable.Columns["Bottom"] == null || dtable.Columns["Top"] == null || dtable.Columns["Lookup"] == null)
                return returnVal;

            // The table is rebuilt from the sorted view, so the loop below walks rows in Bottom order.
            dtable.DefaultView.Sort = "Bottom";
            dtable = dtable.DefaultView.ToTable();

            int rowCounter = 0;
            foreach (DataRow dr in dtable.Rows)
            {
                decimal bottom = 0;
                // Bottom may fail to parse only on the first row, and Top only on the last row,
                // because those rows never compare against those bounds.
                if (decimal.TryParse(dr["Bottom"].ToString(), out bottom) || rowCounter == 0)
                {
                    decimal top = 0;
                    if (decimal.TryParse(dr["Top"].ToString(), out top) || rowCounter == (dtable.Rows.Count - 1))
                    {
                        if (rowCounter == 0)
                        {
                            if (sourceValue <= top)
                            {
                                // The first matching band wins; bands that share a boundary value
                                // resolve to the lower band because rows are checked in Bottom
                                // order.
                                returnVal = dr["Lookup"].ToString();
                                break;
                            }
                        }
                        else if (rowCounter == dtable.Rows.Count - 1)
                        {
                            if (sourceValue >= bottom)
                            {
                                returnVal = dr["Lookup"].ToString();
                                break;
                            }
                        }
                        else if (sourceValue >= bottom && sourceValue <= top)
                        {
                            returnVal = dr["Lookup"].ToString();
                            break;
                        }
                        rowCounter++;
                    }
                }
            }


        }
        catch (Exception oException)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, oException, Session["user"]);
            Response.Redirect("/error", false);
        }

        return returnVal;
    }

    /// <summary>
    /// Same band lookup as the overload above, but reads actionValue from a data row instead of a
    /// field object; both copies must change together to give the same results.
    /// </summary>
    private string CalculateLookup(DataRow lookupFieldRow, decimal sourceValue)
    {
        string returnVal = "";
        try
        {
            int dataSurfaceId = 0;
            int.TryParse(lookupFieldRow["actionValue"].ToString(), out dataSurfaceId);

            if (dataSurfaceId <= 0) return returnVal;

            DataTable dtable = xData.GetSurfaceDataAll(dataSurfaceId, true);


            foreach (DataColumn dcol in dtable.Columns)
            {
                if (dcol.ColumnName.EndsWith("_Bottom"))
                    dcol.ColumnName = "Bottom";
                else if (dcol.ColumnName.EndsWith("_Top"))
                    dcol.ColumnName = "Top";
                else if (dcol.ColumnName.EndsWith("_Lookup"))
                    dcol.ColumnName = "Lookup";
            }

            if (dtable.Columns["Bottom"] == null || dtable.Columns["Top"] == null || dtable.Columns["Lookup"] == null)
                return returnVal;

            // Rebuilding the table from the sorted view makes the loop below visit rows in Bottom
            // order, which the first-row and last-row rules depend on.
            dtable.DefaultView.Sort = "Bottom";
            dtable = dtable.DefaultView.ToTable();

            int rowCounter = 0;
            foreach (DataRow dr in dtable.Rows)
            {
                decimal bottom = 0;
                if (decimal.TryParse(dr["Bottom"].ToString(), out bottom) || rowCounter == 0)
                {
                    decimal top = 0;
                    if (decimal.TryParse(dr["Top"].ToString(), out top) || rowCounter == (dtable.Rows.Count - 1))
                    {
                        if (rowCounter == 0)
                        {
                            if (sourceValue <= top)
                            {
                                returnVal = dr["Lookup"].ToString();
                                break;
                            }
                        }
                        else if (rowCounter == dtable.Rows.Count - 1)
                        {
                            if (sourceValue >= bottom)
                            {
                                returnVal = dr["Lookup"].ToString();
                                break;
                            }
                        }
                        else if (sourceValue >= bottom && sourceValue <= top)
                        {
                            returnVal = dr["Lookup"].ToString();
                            break;
                        }
                        rowCounter++;
                    }
                }
            }


        }
        catch (Exception oException)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, oException, Session["user"]);
            Response.Redirect("/error", false);
        }

        return returnVal;
    }

    /// <summary>
    /// Re-selects the client-side tab whose grid was just used. The repeater ID minus "rpt" must be
    /// the tab's recId, e.g. "rpt31" gives 31. Anything else throws, and there is no catch here.
    /// </summary>
    private void KeepSelectedGridTab(Repeater repeater)
    {
        if (SurfaceApp != null && MainGridOptions.isTabbed) //part of grid
        {
            int _tabId = int.Parse(repeater.ID.Replace("rpt", ""));
            ArrayList tabbedSurfaces = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,parentId,surfaceFieldTypeId",
                SurfaceApp.recId + ",1,0,1", "sequence");
            int pos = 0;
            foreach (oSurfaceField tabbedSurface in tabbedSurfaces)
            {
                pos++;
                if (tabbedSurface.recId == _tabId)
                {
                    // pos counts from 1 while the jQuery :eq selector counts from 0, so the third
                    // tab gives "li:eq(2)".
                    String script = @"$('#gSurfaceTabs li:eq(" + (pos - 1).ToString() + @") a').tab('show');";
                    // Registering under the fixed key "ClickGridTab" means only one such script is
                    // emitted per page request.
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "ClickGridTab", script, true);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Builds the surface template with the control of module 10, appended to controlPath, for each
    /// module record with that id.
    /// </summary>
    private void BuildControl(oSurface surface)
    {
        int moduleId = 10;
        foreach (oModule _module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", moduleId.ToString(), ""))
            surfaceHandler.BuildSurfaceAppTemplate(surface, controlPath + _module.control, surfacePath);
    }

    /// <summary>
    /// Starts a new item by clearing the current item and tab, then hands a parcel to the form-mode
    /// request. When the setup code is "STUD-1", a user with no exam numbers left sees a modal
    /// instead and is not redirected.
    /// </summary>
    private void NewItem()
    {
        oSurface _surface = SurfaceApp;
        SurfaceAppItem = null;
        SurfaceAppItemId = 0;
        ActiveTabPanel = string.Empty;
        oSurfaceItem _surfaceItem = new oSurfaceItem();
        _surfaceItem.surfaceId = _surface.recId;


        bool needExamNumbers = false;


        if (handler.ReturnSetup(false).code == "STUD-1")
        {
            // The exam-number check runs once for each active field of type 14 with action type 5.
            // Any one of them returning no rows blocks the redirect.
            foreach (oSurfaceField _surfaceFieldTask in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                "surfaceId,isActive,surfaceFieldTypeId,actionType", _surfaceItem.surfaceId + ",1,14,5", ""))
            {
                int userId = 0;
                if (utils.verifySession("user"))
                    userId = ((oUser)Session["user"]).recId;

                List<oDynamicParam> enumparams = new List<oDynamicParam>();
                oDynamicParam enumparam = new oDynamicParam();
                enumparam.paramDisplayName = "userId";
                enumparam.paramObject = userId;
                enumparams.Add(enumparam);

                // The procedure receives the session user's recId, or 0 when no user is in
                // session.
                DataTable packcandidates = xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode),
                    "sp_GetNextSurfaceItemCodeByUserId", enumparams);

                if (packcandidates.Rows.Count == 0)
                {

                    //modal needed here to tell the user that the have no examination numbers avaiable


                    Label lblModCleanTitle = (Label)this.FindControl("lblModCleanTitle");
                    Literal litModCleanBody = (Literal)this.FindControl("litModCleanBody");

                    if (lblModCleanTitle != null && litModCleanBody != null)
                    {
                        lblModCleanTitle.Text = "All Exam Numbers used";

                        StringBuilder sbModCleanBody = new StringBuilder();
                        sbModCleanBody.AppendLine("Please note that there are no more Exam Numbers available to your user profile. Please contact Alex or Sam to re-issue Exam Numbers to your profile.");
                        litModCleanBody.Text = sbModCleanBody.ToString();
                    }


                    needExamNumbers = true;
                    // The modal element's id is "modClean" followed by the surface name, so each
                    // surface has its own modal.
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showModClean", "$('#modClean" + SurfaceApp.name + "').modal();", true);
                }
            }
        }

        if (needExamNumbers == false)
        {
            oSurfaceControlParcel sessionParam = new oSurfaceControlParcel();
            sessionParam.SurfaceApp = SurfaceApp;
            sessionParam.SurfaceAppItem = _surfaceItem;
            sessionParam.ParentSurfaceId = ParentSurfaceId;
            sessionParam.ParentSurfaceItemId = ParentSurfaceItemId;
            sessionParam.IsChildSurface = IsChildSurface;
            sessionParam.IsClone = IsClone;

            // The parcel carries the surface, the unsaved item holding only surfaceId, and the
            // parent and clone settings across the redirect to the form.
            Session["SurfaceControlParcel"] = sessionParam;

            // The existing query string is dropped before adding mode=form, so
            // ".../page?mode=list&x=1" becomes ".../page?mode=form". Passing false means the
            // response is not ended here.
            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0] + "?mode=form", false);
        }


    }
}
