/*
 * Saves the subject-management surface form and clears or refreshes its controls.
 * SaveSurfaceFormCustom runs the save add-on, copies level, name and code from the form into an
 * oSubjectManagement entity, and then updates or inserts it through xData depending on its recId.
 * After that it walks the surface's active Control-type fields and hands each one's data to its
 * module control, or to client script for BodyMap modules. ResetControls and RefreshControls both
 * drive the form from MainFieldTable rows, matching controls under pnlSurfaceForm by
 * surfaceFieldName. Each method logs errors, redirects to /error without ending the response, and
 * then returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Profile;
using framework_library;
using framework_business;


public partial class controls_surface_custom_SubjectManagement_form : ISurfaceBase
{
    #region classes

    /// <summary>
    /// Returns true only when the update reports success or the insert yields a positive key.
    /// _surfaceItem is passed by ref, so a change to its userLink reaches the caller.
    /// </summary>
    private bool SaveSurfaceFormCustom(ref oSurfaceItem _surfaceItem, ref bool createParentSurfaceItem)
    {
        // Stays false if an exception is thrown before the update or insert finishes.
        bool _returnVal = false;

        try
        {
            // Perform other saving...
            PerformCustomSaveAddOn(_surfaceItem);
            // The user is loaded before the save but is read only at the end, to decide the user
            // link.
            oUser _user = handler.ReturnUser();


            oSubjectManagement _entity = new oSubjectManagement();
            // Reuses the loaded entity so that an existing recId sends this save down the update
            // path. A fresh entity keeps its default recId and is inserted; so does a clone, whose
            // loaded entity is the cloned item's row.
            if (this.Entity != null && !IsClone) { _entity = (oSubjectManagement)this.Entity; }

            // These lines tie the entity to its surface item and force isActive to true on every
            // save, updates included.
            _entity.itemID = _surfaceItem.recId;
            _entity.surfaceId = _surfaceItem.surfaceId;
            _entity.isActive = true;

            // int.Parse throws when the selected value is not numeric, for example an empty value.
            // Control then jumps to the catch, so nothing is saved and the method returns false.
            _entity.Subjects_SubjectDetails_Level = int.Parse(Subjects_SubjectDetails_Level.SelectedValue);
            _entity.Subjects_SubjectDetails_SubjectName = Subjects_SubjectDetails_SubjectName.Text;
            _entity.Subjects_SubjectDetails_SubjectCode = Subjects_SubjectDetails_SubjectCode.Text;

            // The key picks the path. For example, a loaded entity with recId 17 is updated where
            // recId = "17", while a new entity with recId 0 is inserted.
            if (_entity.recId > 0)
            {// update
                _returnVal = xData.UpdateTyped("recId", _entity.recId.ToString(), typeof(oSubjectManagement), _entity, "publ_", false);

            }
            else
            {// insert
                // SaveTyped's return value is stored as the entity's key, and a value of 0 or less
                // counts as a failed insert.
                _entity.recId = xData.SaveTyped("recId", typeof(oSubjectManagement), _entity, "publ_", false);

                if (_entity.recId > 0) { _returnVal = true; }
            }

            #region File upload controls

            // grab all file upload type fields for the surface
            List<oSurfaceField> _fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", _surfaceItem.surfaceId + "," + (int)pNums.FieldType.Control + ",1", "sequence", "pal_", false).Cast<oSurfaceField>().ToList();
            // This loop runs whether or not the save above succeeded. It keys each field-data
            // record on _surfaceItem.recId, not on the entity's key.
            foreach (oSurfaceField _field in _fields)
            {

                oSurfaceFieldData _fieldData = new oSurfaceFieldData();
                _fieldData.surfaceFieldID = _field.recId;
                _fieldData.surfaceId = _surfaceItem.surfaceId;
                _fieldData.surfaceItemId = _surfaceItem.recId;

                string moduleObj = string.Empty;
                string controlId = string.Empty;
                // The module lookup uses the field's controlledValue as a recId. When several rows
                // come back, the last one sets moduleObj and controlId. When none come back, both
                // stay empty.
                List<oModule> _module = xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", _field.controlledValue, "", "pal_", false).Cast<oModule>().ToList();
                foreach (oModule item in _module)
                {
                    moduleObj = item.module;
                    // The control id is the module's objectName followed by the field name. For
                    // example, "ctl" and "Photo" give "ctlPhoto".
                    controlId = item.objectName + _field.surfaceFieldName;
                }

                // BodyMap data is saved in the browser instead: a startup script calls
                // formSaveClick with the item and field ids.
                if(moduleObj == "BodyMap")
                {
                    string surfaceItemId = _fieldData.surfaceItemId.ToString();
                    string surfaceFieldId = _fieldData.surfaceFieldID.ToString();
                    // The script key includes the field id, so each BodyMap field registers its
                    // own call rather than sharing one key.
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "formSaveClick" + surfaceFieldId, "formSaveClick(" + surfaceItemId + "," + surfaceFieldId + ");", true);
                }
                else
                {
                    // The control is typed dynamic because each module control is a different
                    // type, so SaveControlData is bound at run time. A control without that method
                    // throws, and the catch below handles it.
                    dynamic ctrl = this.FindControl(controlId);
                    if (ctrl != null)
                    {
                        // Passed by ref so the control can fill in or replace the field-data
                        // record.
                        ctrl.SaveControlData(ref _fieldData);
                    }

                }



            }
            #endregion
            // OPTION TO LINK USER FROM THIS SURFACE
            if (SurfaceApp.linkUser && _user.userType == 1) { _surfaceItem.userLink = _user.recId; }


        }
        catch (Exception err)
        {
            // Redirect with false does not end the response, so execution falls through to the
            // return. If the failure came after a successful save, the method still returns true.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }

        return _returnVal;
    }

    /// <summary>
    /// Acts only when the setup code is "STUD-1". The Profiles app relabels the save-and-back
    /// button, and apps whose name starts with "Device" get the save dropdown disabled through the
    /// HTML disabled attribute.
    /// </summary>
    private void PerformCustomPopulateAddOn()
    {
        try
        {

            oSetup _setup = handler.ReturnSetup(false);
            if (_setup.code == "STUD-1")
            {

                if (SurfaceApp.name == "Profiles"){ 
                    btnSaveBack.Text = "Profile Save"; }
                else if (SurfaceApp.name.StartsWith("Device")) { 
                    btnSaveDropdown.Attributes.Add("disabled", "disabled"); }

            }

        }
        catch (Exception err)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Called with the surface item at the very start of SaveSurfaceFormCustom. Any error here is
    /// logged and redirected the same way, and the save then carries on.
    /// </summary>
    private bool PerformCustomSaveAddOn(oSurfaceItem _surfaceItem)
    {
        bool _returnVal = false;

        try
        {

            oSetup _setup = handler.ReturnSetup(false);

        }
        catch (Exception err)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }

        return _returnVal;
    }

    /// <summary>
    /// Returns every field on the form to an empty or default state. Rows are grouped by
    /// surfaceFieldTypeId, and a control that cannot be found is skipped. A control of an
    /// unexpected type makes its cast throw, which stops all the resets that follow.
    /// </summary>
    private void ResetControls()
    {
        try
        {
            // The rows are filtered once per field type. Field<int> throws if a row's
            // surfaceFieldTypeId is null.
            var fieldRows = MainFieldTable.AsEnumerable();

            #region Label

            List<DataRow> _typeRows = fieldRows.Where(row => row.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Label)).ToList();
            foreach (DataRow item in _typeRows)
            {
                string ID = item["surfaceFieldName"].ToString();

                // A label's value sits in a control named "lbl" + name + "Value". For example, the
                // field Notes is cleared through lblNotesValue.
                Label _lbl = (Label)pnlSurfaceForm.FindControl("lbl" + ID + "Value");
                if (_lbl != null) {  _lbl.Text = string.Empty; }

            }
            #endregion

            #region TextBox

            _typeRows = fieldRows.Where(row => row.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Textbox)).ToList();
            foreach (DataRow item in _typeRows)
            {
                string ID = item["surfaceFieldName"].ToString();

                TextBox _txt = (TextBox)pnlSurfaceForm.FindControl(ID);
                if (_txt != null) { _txt.Text = ""; }

            }

            #endregion

            #region NumBox

            _typeRows = fieldRows.Where(row => row.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Number)).ToList();
            foreach (DataRow item in _typeRows)
            {
                // The flag is parsed leniently, so an unparsable value counts as not controlled.
                bool _isContolled = false; bool.TryParse(item["isControlled"].ToString(), out _isContolled);

                string ID = item["surfaceFieldName"].ToString();

                TextBox _num = (TextBox)pnlSurfaceForm.FindControl(ID);
                if (_num != null)
                {
                    // A controlled number field works as a counter: its current text is
                    // incremented and then locked. For example, "41" becomes "42", and an empty or
                    // non-numeric value becomes "1".
                    if (_isContolled)
                    {
                        int n = 0; int.TryParse(_num.Text, out n); 
                        n++;
                        _num.Enabled = false;
                        _num.Text = n.ToString();
                    }
                    else { _num.Text = ""; }
                }

            }

            #endregion

            #region DecBox

            _typeRows = fieldRows.Where(row => row.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Decimal)).ToList();
            foreach (DataRow item in _typeRows)
            {
                string ID = item["surfaceFieldName"].ToString();

                TextBox _txt = (TextBox)pnlSurfaceForm.FindControl(ID);
                if (_txt != null) { _txt.Text = ""; }

            }

            #endregion

            #region PicList

            _typeRows = fieldRows.Where(row => row.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Dropdown)).ToList();
            foreach (DataRow item in _typeRows)
            {
                bool _isCustomSource = false; bool.TryParse(item["isCustomSource"].ToString(), out _isCustomSource);

                string ID = item["surfaceFieldName"].ToString();
                string lblFieldName = item["surfaceFieldDisplay"].ToString();

                DropDownList _drpPicList = (DropDownList)pnlSurfaceForm.FindControl(ID);

                // The companion reason textbox is cleared even when the dropdown itself is
                // missing.
                TextBox _txtReason = (TextBox)pnlSurfaceForm.FindControl("reason" + ID);
                if (_txtReason != null) { _txtReason.Text = ""; }

                if (_drpPicList != null){
                    // The "0" item is preferred, then the "" item. If the list has neither, its
                    // selection is left as it is.
                    if (_drpPicList.Items.FindByValue("0") != null) { _drpPicList.SelectedValue = "0"; }
                    else if (_drpPicList.Items.FindByValue("") != null) { _drpPicList.SelectedValue = ""; }
                }



               
            }

            #endregion

            #region MPicList

            _typeRows = fieldRows.Where(row => row.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.ListBox)).ToList();
            foreach (DataRow item in _typeRows)
            {
                string ID = item["surfaceFieldName"].ToString();

                ListBox _list = (ListBox)pnlSurfaceForm.FindControl(ID);
                // ClearSelection deselects every item, which suits multi-select lists.
                if (_list != null) { _list.ClearSelection(); }

            }

            #endregion

            #region Date

            _typeRows = fieldRows.Where(row => row.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Date)).ToList();
            foreach (DataRow item in _typeRows)
            {
                String ID = item["surfaceFieldName"].ToString();
                // bool.Parse is strict, so anything other than a true or false string throws here
                // and ends the reset.
                bool _currentDate = bool.Parse(item["defaultToCurrent"].ToString());
                string _defaultDate = item["defaultValue"].ToString();

                int _dateType = 0;
                int.TryParse(item["surfaceDateTypeId"].ToString(), out _dateType);

                TextBox _txt = (TextBox)pnlSurfaceForm.FindControl(ID);
                if (_txt != null)
                {
                    // The format follows the date type: day/month/year by default, the full month
                    // name and year for MonthYear, or the year alone.
                    string dateFormat = "dd/MM/yyyy";
                    if (_dateType == pNums.SurfaceDateType.MonthYear) { dateFormat = "MMMM yyyy"; }
                    else if (_dateType == pNums.SurfaceDateType.Year) { dateFormat = "yyyy"; }

                    // The current date takes precedence over a stored default. The default text is
                    // used exactly as stored and is not reformatted.
                    if (_currentDate)
                        _txt.Text = DateTime.Now.ToString(dateFormat);
                    else if (_defaultDate != "")
                        _txt.Text = _defaultDate;
                    else 
                        _txt.Text = "";
                }

            }


            #endregion

            #region Checkbox

            _typeRows = fieldRows.Where(row => row.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Checkbox)).ToList();
            foreach (DataRow item in _typeRows)
            {
                string ID = item["surfaceFieldName"].ToString();

                CheckBox _cbo = (CheckBox)pnlSurfaceForm.FindControl(ID);
                if (_cbo != null) { _cbo.Checked = false; }

            }

            #endregion

            #region RadioList

            _typeRows = fieldRows.Where(row => row.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.RadioButton)).ToList();
            foreach (DataRow item in _typeRows)
            {
                string ID = item["surfaceFieldName"].ToString();

                RadioButtonList _rdo = (RadioButtonList)pnlSurfaceForm.FindControl(ID);

                TextBox _txtReason = (TextBox)pnlSurfaceForm.FindControl("reason" + ID);

                RequiredFieldValidator _reqRdo = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + ID);

                if (_rdo != null){
                    // Setting the index to -1 clears the choice. The reason box is also emptied
                    // and disabled.
                    _rdo.SelectedIndex = -1;
                    if (_txtReason != null) { 
                        _txtReason.Text = "";
                        _txtReason.Enabled = false;
                    }


                }

            }

            #endregion

            #region isCaption

            _typeRows = fieldRows.Where(row => row.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.CapsText)).ToList();
            foreach (DataRow item in _typeRows)
            {
                string ID = item["surfaceFieldName"].ToString();

                TextBox _txt = (TextBox)pnlSurfaceForm.FindControl(ID);
                if (_txt != null) { _txt.Text = ""; }

            }

            #endregion

            #region AddressField

            _typeRows = fieldRows.Where(row => row.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Address)).ToList();
            foreach (DataRow item in _typeRows)
            {
                string ID = item["surfaceFieldName"].ToString();

                // Address parts are numbered from 1 (ID1, ID2, …). The loop stops at the first
                // missing part or after 50. For example, with Addr1 to Addr4 present it clears
                // four and stops at Addr5, and a gap at Addr2 would leave Addr3 onward untouched.
                bool _exists = false;
                int i = 0;

                do
                {
                    _exists = false;
                    i++;

                    TextBox _txt = (TextBox)pnlSurfaceForm.FindControl(ID + i);
                    if (_txt != null) { 
                        _txt.Text = ""; 
                        _exists = true; 
                    }

                }while(_exists && i < 50);

                

            }

            #endregion

            #region CheckBoxList

            _typeRows = fieldRows.Where(row => row.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.CheckboxList)).ToList();
            foreach (DataRow item in _typeRows)
            {
                string ID = item["surfaceFieldName"].ToString();

                Panel _pnl = (Panel)pnlSurfaceForm.FindControl(ID);
                if (_pnl != null) {

                    // Each child container of the panel is examined. Its first child is handled
                    // only if its type is exactly CheckBox, since the GetType comparison excludes
                    // subclasses.
                    foreach (Control ctrl in _pnl.Controls)
                    {
                        if (ctrl != null && ctrl.Controls.Count > 0)
                        {
                            Control _ctrlCont = ctrl.Controls[0];                           

                            if (_ctrlCont.GetType() == typeof(CheckBox)){
                                CheckBox _cbo = (CheckBox) _ctrlCont;
                                _cbo.Checked = false;

                                // Each checkbox's text box, named after the checkbox id plus
                                // "Text", is cleared and disabled along with it.
                                TextBox _txt = (TextBox)ctrl.FindControl(_cbo.ID + "Text");
                                if (_txt != null){
                                    _txt.Text = "";
                                    _txt.Enabled = false;
                                }

                            }
                            
                        }
                    }



                }

            }

            #endregion

            #region ImgFields

            _typeRows = fieldRows.Where(row => row.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Image)).ToList();
            foreach (DataRow item in _typeRows)
            {
                string ID = item["surfaceFieldName"].ToString();

                // Image fields show their picture as a CSS background on the element named ID +
                // "Div", so a reset swaps it for the placeholder image.
                System.Web.UI.HtmlControls.HtmlGenericControl _div = (System.Web.UI.HtmlControls.HtmlGenericControl)pnlSurfaceForm.FindControl(ID + "Div");

                if (_div != null)
                {
                    string finalPath = "/images/placeholder.png";
                    _div.Style.Add("background-image", "url(" + finalPath + ")");
                }

            }

            #endregion
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Only Control-type fields are refreshed. Each row is passed with the item, and a null third
    /// argument, to SetSurfaceControlState.
    /// </summary>
    private void RefreshControls(oSurfaceItem _item)
    {
        try
        {

         
            var fieldRows = MainFieldTable.AsEnumerable();

            #region file upload

            List<DataRow> _typeRows = fieldRows.Where(row => row.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Control)).ToList();

            foreach (DataRow item in _typeRows)
                SetSurfaceControlState(_item, item, null);

            #endregion
            

        }
        catch (Exception err)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, err, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion
    #region events

    protected void Page_Init(object sender, EventArgs e)
    {
       
    }

    #endregion
}
