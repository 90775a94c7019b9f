/*
 * Fills the controls of a dynamically built surface form with the stored values of one surface
 * item, and does nothing at all when ViewState records that a save was clicked. It takes the field
 * definitions from MainFieldTable and the stored values for the item, and first reads the
 * configured formula, aggregation and other actions into local holders. It then walks the field
 * table once per field type, setting each control's text or selection and its enabled state, and
 * adds the parent group id of every field that shows a value to a pipe-delimited string. That
 * string becomes a comma-separated list of group toggle ids kept in ViewState, after which wizard,
 * tab and button panels are arranged for the user's type and setup code. Custom hooks run last and
 * the update panel is refreshed; any exception is logged and the request is sent to the error
 * page.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using framework_library;
using framework_business;
using System.Web.UI.WebControls;
using System.Collections;
using System.Collections.Generic;
using System.Web;

#region surfaceForm
public partial class controls_surface_custom_ExaminationDocumentPack_form : ISurfaceBase
{
    /// <summary>
    /// Sets every control on pnlSurfaceForm for _surfaceItem. The field loops share _table
    /// (definitions), _tableData (stored values keyed by surfaceFieldID), the action holders, user,
    /// o_setup and expandAccordian. They must keep their order because later steps read what
    /// earlier ones wrote: the empty dean textbox held in _tb, and the group tokens read by the
    /// group loop near the end. isNew, like IsClone or an item whose wizard is unfinished, widens
    /// which fields are enabled.
    /// </summary>
    private void PopulateSurfaceForm(oSurfaceItem _surfaceItem, bool isNew = false)
    {
        // Only the wizard branch near the end assigns this, from SurfaceAppItem. It then decides
        // whether wizard buttons replace the normal form buttons.
        bool wizardCompleted = false;
        try
        {
            // A missing ViewState entry counts as no save. When the flag is true the whole body is
            // skipped, so nothing on the form is reset or reloaded and the controls keep the
            // values already on the page.
            bool saveClicked = false;
            if (ViewState["saveClicked"] != null)
                saveClicked = (bool)ViewState["saveClicked"];
            if (saveClicked == false)
            {
                // _table holds one row per field definition of the surface, and every field loop
                // below selects its rows from it by surfaceFieldTypeId. The statement that follows
                // loads _tableData, the stored value rows whose surfaceId and surfaceItemId match
                // this item. Each field finds its own values by comparing a row's surfaceFieldID
                // with the field's recId.
                DataTable _table = MainFieldTable;

                // dt of all fields that have values
                var _tableData = xData.GetTypedByCriteriaSpecificTable(
                    "recId",                                                                // table iden
                    typeof(oSurfaceFieldData),                                              // object
                    "surfaceId,surfaceItemId",                                              // criteria fields
                    _surfaceItem.surfaceId + "," + _surfaceItem.recId,                      // criteria values
                    "",                                                                     // order by
                    "pal_",                                                                 // table prefix
                    false                                                                   // archive
                    ).AsEnumerable();

                // all the fields of the surface
                var _rowCollection = _table.AsEnumerable();

                // Without a session user the default oUser is kept, and the access checks below
                // compare that object's userType and mimicUserType against each access level.
                oUser user = new oUser();

                if (utils.verifySession("user"))
                    user = (oUser)Session["user"];

                // Its code is compared with literal setup codes throughout the method to switch
                // setup-specific behaviour on or off.
                oSetup o_setup = handler.ReturnSetup(false);

                // One holder per recognised action. A holder whose action row is never found keeps
                // the recId of a freshly created oSurfaceAction, and field comparisons such as
                // _action == _sumAggAction.recId are then made against that value.
                oSurfaceAction _divideAction = new oSurfaceAction();
                oSurfaceAction _lookupAction = new oSurfaceAction();
                oSurfaceAction _lookupFieldAction = new oSurfaceAction();
                oSurfaceAction _sumAggAction = new oSurfaceAction();
                oSurfaceAction _sumAction = new oSurfaceAction();
                oSurfaceAction _diffAction = new oSurfaceAction();
                oSurfaceAction _distAction = new oSurfaceAction();
                oSurfaceAction _failedAction = new oSurfaceAction();
                oSurfaceAction _passedAction = new oSurfaceAction();

                // Reads every action row and copies the row for each recognised pair of actionType
                // and action name into its holder, so a later row with the same pair replaces an
                // earlier one. Sum appears under both the Aggregation and the Other type and fills
                // two different holders. int.Parse and bool.Parse throw on an empty or malformed
                // column, which ends population through the catch at the end.
                foreach (DataRow _drAction in xData.GetTypedTable("recId", typeof(oSurfaceAction), "", "pal_", false).Rows)
                {
                    // Divide, Lookup and Lookup Field are the formula names recognised here. Any
                    // other formula name, such as Age, is not held and is found later by the
                    // field's action recId.
                    if (int.Parse(_drAction["actionType"].ToString()) == (int)pNums.SurfaceActionType.Formula)
                    {
                        if (_drAction["action"].ToString() == "Divide")
                        {
                            _divideAction.action = _drAction["action"].ToString();
                            _divideAction.actionType = int.Parse(_drAction["actionType"].ToString());
                            _divideAction.isActive = bool.Parse(_drAction["isActive"].ToString());
                            _divideAction.recId = int.Parse(_drAction["recId"].ToString());
                        }
                        else if (_drAction["action"].ToString() == "Lookup")
                        {
                            _lookupAction.action = _drAction["action"].ToString();
                            _lookupAction.actionType = int.Parse(_drAction["actionType"].ToString());
                            _lookupAction.isActive = bool.Parse(_drAction["isActive"].ToString());
                            _lookupAction.recId = int.Parse(_drAction["recId"].ToString());
                        }
                        else if (_drAction["action"].ToString() == "Lookup Field")
                        {
                            _lookupFieldAction.action = _drAction["action"].ToString();
                            _lookupFieldAction.actionType = int.Parse(_drAction["actionType"].ToString());
                            _lookupFieldAction.isActive = bool.Parse(_drAction["isActive"].ToString());
                            _lookupFieldAction.recId = int.Parse(_drAction["recId"].ToString());
                        }
                    }
                    else if (int.Parse(_drAction["actionType"].ToString()) == (int)pNums.SurfaceActionType.Aggregation)
                    {
                        // Sum is the only name recognised for the Aggregation type.
                        if (_drAction["action"].ToString() == "Sum")
                        {
                            _sumAggAction.action = _drAction["action"].ToString();
                            _sumAggAction.actionType = int.Parse(_drAction["actionType"].ToString());
                            _sumAggAction.isActive = bool.Parse(_drAction["isActive"].ToString());
                            _sumAggAction.recId = int.Parse(_drAction["recId"].ToString());
                        }
                    }
                    else if (int.Parse(_drAction["actionType"].ToString()) == (int)pNums.SurfaceActionType.Other)
                    {
                        // For the Other type the recognised names are Sum, Difference, Distinction
                        // Count, Failed Count and Passed Count. Each drives a different xData
                        // aggregation call in the number, decimal and calculated loops.
                        if (_drAction["action"].ToString() == "Sum")
                        {
                            _sumAction.action = _drAction["action"].ToString();
                            _sumAction.actionType = int.Parse(_drAction["actionType"].ToString());
                            _sumAction.isActive = bool.Parse(_drAction["isActive"].ToString());
                            _sumAction.recId = int.Parse(_drAction["recId"].ToString());
                        }
                        else if (_drAction["action"].ToString() == "Difference")
                        {
                            _diffAction.action = _drAction["action"].ToString();
                            _diffAction.actionType = int.Parse(_drAction["actionType"].ToString());
                            _diffAction.isActive = bool.Parse(_drAction["isActive"].ToString());
                            _diffAction.recId = int.Parse(_drAction["recId"].ToString());
                        }
                        else if (_drAction["action"].ToString() == "Distinction Count")
                        {
                            _distAction.action = _drAction["action"].ToString();
                            _distAction.actionType = int.Parse(_drAction["actionType"].ToString());
                            _distAction.isActive = bool.Parse(_drAction["isActive"].ToString());
                            _distAction.recId = int.Parse(_drAction["recId"].ToString());
                        }
                        else if (_drAction["action"].ToString() == "Failed Count")
                        {
                            _failedAction.action = _drAction["action"].ToString();
                            _failedAction.actionType = int.Parse(_drAction["actionType"].ToString());
                            _failedAction.isActive = bool.Parse(_drAction["isActive"].ToString());
                            _failedAction.recId = int.Parse(_drAction["recId"].ToString());
                        }
                        else if (_drAction["action"].ToString() == "Passed Count")
                        {
                            _passedAction.action = _drAction["action"].ToString();
                            _passedAction.actionType = int.Parse(_drAction["actionType"].ToString());
                            _passedAction.isActive = bool.Parse(_drAction["isActive"].ToString());
                            _passedAction.recId = int.Parse(_drAction["recId"].ToString());
                        }
                    }
                }

                // the empty dean textbox, filled in once the school is known
                TextBox _tb = null;

                // ids of the groups that hold values, so that only those groups are expanded
                string expandAccordian = "";

                // show or hide the group and sub tab containers by access level
                foreach (DataRow _groupHeadRow in (from _frms in _table.AsEnumerable()
                                                   where
                                                       _frms.Field<int>("surfaceFieldTypeId") == (int)pNums.FieldType.SubTab ||
                                                       _frms.Field<int>("surfaceFieldTypeId") == (int)pNums.FieldType.GroupField
                                                   select _frms).ToList())
                {
                    // Each SubTab or GroupField row owns a wrapper control named divf plus its
                    // field name. When that wrapper is absent or the field is flagged hidden, its
                    // visibility is left as it was.
                    var _surfaceFieldName = _groupHeadRow["surfaceFieldName"].ToString();
                    int _surfaceFieldTypeId = int.Parse(_groupHeadRow["surfaceFieldTypeId"].ToString());

                    int _accessLevel = 0;
                    // An empty or non-numeric access level becomes 0, so the group is then shown
                    // to any user whose effective type is 0 or more.
                    int.TryParse(_groupHeadRow["accessLevel"].ToString(), out _accessLevel);

                    Control _divControl = pnlSurfaceForm.FindControl("divf" + _surfaceFieldName);

                    bool _hidden = false;
                    bool.TryParse(_groupHeadRow["isHidden"].ToString(), out _hidden);

                    // For SHOU-1 the employer-details and medical-aid groups are skipped here,
                    // because the injury-on-duty radio list further down sets their visibility.
                    // For GLOB-1, sub-tabs stay hidden until the item's wizard is completed.
                    // Otherwise the container is shown when the effective user type reaches the
                    // access level: the real userType for ordinary users, and mimicUserType for a
                    // SuperUser. For example, access level 3 with userType 2 (not SuperUser) hides
                    // it, while a SuperUser mimicking type 3 sees it.
                    if (_divControl != null && !_hidden)
                        if (o_setup.code != "SHOU-1" ||
                            (_surfaceFieldName != "PatientInformation_EmployerDetailsInjuryonDuty" &&
                             _surfaceFieldName != "PatientInformation_MedicalAidIfapplicable"))
                            if (o_setup.code == "GLOB-1" && _surfaceFieldTypeId == (int)pNums.FieldType.SubTab && !_surfaceItem.isWizardCompleted)
                                _divControl.Visible = false;
                            else
                                _divControl.Visible = (user.userType >= _accessLevel && user.userType != (int)pNums.SystemUserType.SuperUser) ||
                                    (user.mimicUserType >= _accessLevel && user.userType == (int)pNums.SystemUserType.SuperUser);
                }

                // A label field shows a caption and a read-only value, both taken from one of
                // several sources chosen by relationalSurface.
                foreach (DataRow _labelRow in (from _frms in _table.AsEnumerable()
                                               where
                                                   _frms.Field<int>("surfaceFieldTypeId") == (int)pNums.FieldType.Label
                                               select _frms).ToList())
                {
                    int _fieldRecId = 0;

                    bool _controlled = false,
                        _readOnly = false;

                    // These flags and the values parsed below fall back to false or 0 when the
                    // column is empty or unparseable, because TryParse leaves the default in its
                    // out argument on failure.
                    bool.TryParse(_labelRow["isControlled"].ToString(), out _controlled);
                    bool.TryParse(_labelRow["isReadOnly"].ToString(), out _readOnly);

                    int _surfaceId = int.Parse(_labelRow["surfaceId"].ToString());

                    var _surfaceFieldName = _labelRow["surfaceFieldName"].ToString();
                    var _surfaceFieldDisplay = _labelRow["surfaceFieldDisplay"].ToString();

                    // A non-empty controlText replaces the display name as the caption. The
                    // caption chosen here wins over any display name found later from a related
                    // field.
                    var _controlText = _labelRow["controlText"].ToString();
                    if (_controlText != string.Empty)
                        _surfaceFieldDisplay = _controlText;

                    // relationalSurface is either one of the keywords user, date and static, or a
                    // surface id. relationalValues is the static text, and relationalFields is a
                    // field recId used by the cross-surface lookup.
                    var _relationalSurface = _labelRow["relationalSurface"].ToString();
                    var _relationalValues = _labelRow["relationalValues"].ToString();
                    var _relationalFields = _labelRow["relationalFields"].ToString();

                    bool _defaultToCurrent = false;
                    bool.TryParse(_labelRow["defaultToCurrent"].ToString(), out _defaultToCurrent);

                    bool _isComparable = false;
                    bool.TryParse(_labelRow["isComparable"].ToString(), out _isComparable);

                    // The date type sets the display format when the related value is a date, in
                    // the date case of the switch further down.
                    int _surfaceDateTypeId = 0;
                    int.TryParse(_labelRow["surfaceDateTypeId"].ToString(), out _surfaceDateTypeId);

                    // 1 => Action Type: Formula
                    int _actionType = 0;
                    // _actionType, _action, _actionSource and _actionValue belong to the label row
                    // itself. Only the Aggregation sum branch of the calculated case uses them;
                    // the other calculated branches use the related field's own action settings.
                    int.TryParse(_labelRow["actionType"].ToString(), out _actionType);

                    int _action = 0;
                    int.TryParse(_labelRow["action"].ToString(), out _action);

                    int _actionSource = 0;
                    int.TryParse(_labelRow["actionSource"].ToString(), out _actionSource);

                    var _actionValue = _labelRow["actionValue"].ToString();

                    // int.Parse throws on a malformed recId. The value is the key matched against
                    // surfaceFieldID in the stored data.
                    _fieldRecId = int.Parse(_labelRow["recId"].ToString());

                    // Starts as the current item's id. The value "0" sends the label past the
                    // saved-item branch to the linked or profile branches below, and the profile
                    // branch may replace it with the id of a related parent item.
                    var _parentItemId = _surfaceItem.recId.ToString();

                    // we have a label on a surface mobile report
                    // that just displays the query value
                    // in which case we want no value
                    if (_readOnly)
                    {
                        // Searched on the whole user control rather than only the panel. A
                        // read-only label only hides this control and skips every value lookup, so
                        // its caption and value labels are left untouched.
                        Control _controlMobile = this.FindControl("srt" + _surfaceFieldName);
                        if (_controlMobile != null)
                            _controlMobile.Visible = false;
                    }
                    else
                    {
                        // The image case sets this because its own control shows the value; the
                        // value label is then not written.
                        bool _userControl = false;

                        string _labelDisplay = string.Empty, _labelValue = string.Empty;
                        // Order matters. The three keyword sources are tested first, then any item
                        // whose id is not "0" reads its own stored value, so the linked-surface
                        // and profile branches are reached only while the item id is "0".
                        if (_relationalSurface == "user")
                        {
                            // Reads the user who last updated the item, or its creator when
                            // updatedBy is not positive. With several matches the last one's
                            // display name is used, and with none the value stays empty.
                            foreach (ovUserShared _user in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared),
                                "recId", _surfaceItem.updatedBy > 0 ? _surfaceItem.updatedBy.ToString() : _surfaceItem.createdBy.ToString()))
                            {
                                _labelDisplay = _surfaceFieldDisplay;
                                _labelValue = _user.userDisplay;
                            }
                        }
                        else if (_relationalSurface == "date")
                        {
                            // only show a date value if the item was actually persisted
                            if (_surfaceItem.dateCreated > new DateTime(1901, 01, 01) ||
                                _surfaceItem.dateUpdated > new DateTime(1901, 01, 01))
                            {
                                // Uses the update time when it is past the cutoff, otherwise the
                                // creation time, formatted with the current culture's general
                                // short date and time pattern. An item with neither past the
                                // cutoff shows no value.
                                _labelDisplay = _surfaceFieldDisplay;
                                _labelValue = string.Format("{0:g}", (_surfaceItem.dateUpdated > new DateTime(1901, 01, 01) ?
                                    _surfaceItem.dateUpdated :
                                    _surfaceItem.dateCreated));
                            }
                        }
                        else if (_relationalSurface == "static")
                        {
                            // The relationalValues text is shown exactly as stored in the
                            // definition.
                            _labelDisplay = _surfaceFieldDisplay;
                            _labelValue = _relationalValues;
                        }
                        else if (_parentItemId != "0")
                        {
                            // look in current surface
                            _labelDisplay = _surfaceFieldDisplay;

                            // Takes the first stored row for this label's own field id and shows
                            // its char column. With no row the value stays empty.
                            foreach (var _prow in (from _frms in _tableData
                                                   where
                                                       _frms.Field<int>("surfaceFieldID") == _fieldRecId
                                                   select _frms).ToList())
                            {
                                _labelValue = _prow["surfaceFieldValueChar"].ToString();
                                break;
                            }
                        }
                        else if (SurfaceApp.isLinkedSurface && _relationalSurface != SurfaceApp.recId.ToString())
                        {
                            // a linked surface where the current label is coming from a diff surface
                            _labelDisplay = _surfaceFieldDisplay;

                            // Reads the same stored data as the saved-item branch, matched on this
                            // label's field id. It is only reached for an item whose id is "0", on
                            // a linked surface whose id differs from relationalSurface.
                            foreach (var _prow in (from _frms in _tableData
                                                   where
                                                       _frms.Field<int>("surfaceFieldID") == _fieldRecId
                                                   select _frms).ToList())
                            {
                                _labelValue = _prow["surfaceFieldValueChar"].ToString();

                                break;
                            }
                        }
                        else
                        {
                            // should only be the case with profiles
                            bool foundData = false;

                            // When the related surface is a different surface, a chain of lookups
                            // runs. It finds the field named by relationalFields, then that
                            // surface's field called parentSurfaceItemId, then stored rows of that
                            // field whose numeric value equals this item's recId. The
                            // surfaceItemId of the last such row becomes the parent item whose
                            // values are shown.
                            if (_relationalSurface != _surfaceItem.surfaceId.ToString())
                            {
                                foreach (oSurfaceField _surfField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", _relationalFields))
                                {
                                    foreach (oSurfaceField _surfFieldSource in xData.GetTypedByCriteriaSpecific("recId",
                                        typeof(oSurfaceField), "surfaceId,surfaceFieldName",
                                        _surfField.surfaceId + ",parentSurfaceItemId"))
                                    {
                                        foreach (oSurfaceFieldData _surfFieldData in xData.GetTypedByCriteriaSpecific("recId",
                                            typeof(oSurfaceFieldData),
                                            "surfaceId,surfaceFieldID,surfaceFieldValueNum",
                                            _surfFieldSource.surfaceId + "," +
                                            _surfFieldSource.recId + "," + _surfaceItem.recId))
                                        {
                                            foundData = true;
                                            _parentItemId = _surfFieldData.surfaceItemId.ToString();
                                        }
                                    }
                                }
                            }

                            if (!foundData)
                            {
                                // When no parent link was found, a positive ParentSurfaceItemId
                                // from the base class is used instead; otherwise _parentItemId
                                // stays as the current item's id.
                                if (_relationalSurface != _surfaceItem.surfaceId.ToString() &&
                                    base.ParentSurfaceItemId > 0) _parentItemId = base.ParentSurfaceItemId.ToString();
                            }

                            // Loads the related field definition, whose display name becomes the
                            // fallback caption, then every stored row of that field on the parent
                            // item. Each row overwrites the value, so the last row wins.
                            foreach (oSurfaceField _surfField in xData.GetTypedByCriteriaSpecific("recId",
                                    typeof(oSurfaceField), "surfaceId,recId",
                                    _relationalSurface.ToString() + "," + _relationalFields.ToString()))
                            {
                                _labelDisplay = _surfField.surfaceFieldDisplay;

                                foreach (oSurfaceFieldData _surfFieldData in xData.GetTypedByCriteriaSpecific("recId",
                                    typeof(oSurfaceFieldData),
                                    "surfaceId,surfaceFieldID,surfaceItemId",
                                    _relationalSurface.ToString() + "," +
                                    _relationalFields.ToString() + "," + _parentItemId))
                                {
                                    // The related field's type picks the stored column that is
                                    // read. It may be char text, a whole number, a decimal, a
                                    // date, a lookup display, Yes/No, a calculation or joined
                                    // checkbox-list displays. Image, attachment and notes bind a
                                    // control instead of producing text, and types not listed
                                    // leave the value as it was.
                                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), _surfField.surfaceFieldTypeId))
                                    {
                                        case pNums.FieldType.TextBox:
                                        case pNums.FieldType.CapturedAudio:
                                        case pNums.FieldType.AddressField:
                                        case pNums.FieldType.PickListMultiSelect:
                                            _labelValue = _surfFieldData.surfaceFieldValueChar;
                                            break;
                                        // Whole numbers and decimals use their default string form
                                        // here, not the formatted-decimal helper used for
                                        // calculated values.
                                        case pNums.FieldType.NumberTextBox:
                                            _labelValue = _surfFieldData.surfaceFieldValueNum.ToString();
                                            break;
                                        case pNums.FieldType.DecimalBox:
                                            _labelValue = _surfFieldData.surfaceFieldValueDecimal.ToString();
                                            break;
                                        case pNums.FieldType.Date:
                                            // Full dates show two-digit day and month and the
                                            // year. The MonthYear type shows the full month name
                                            // and year, and the Year type only the four-digit
                                            // year.
                                            string _df = "dd/MM/yyyy";
                                            if (_surfaceDateTypeId == pNums.SurfaceDateType.MonthYear)
                                                _df = "MMMM yyyy";
                                            else if (_surfaceDateTypeId == pNums.SurfaceDateType.Year)
                                                _df = "yyyy";
                                            _labelValue = _surfFieldData.surfaceFieldValueDate.ToString(_df);
                                            break;
                                        // Radio and pick-list values are stored as a lookup id.
                                        // The display of the first matching lookup is shown, and
                                        // an unknown id gives an empty value.
                                        case pNums.FieldType.RadioButtonList:
                                        case pNums.FieldType.PickList:
                                            _labelValue = string.Empty;
                                            foreach (oSurfaceLookup _lookUp in
                                                xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup),
                                                "recId", _surfFieldData.surfaceFieldLookupID.ToString()))
                                            {
                                                _labelValue = _lookUp.display;
                                                break;
                                            }
                                            break;
                                        case pNums.FieldType.CheckBoxOption:
                                            // Only a stored true shows Yes; anything else shows
                                            // No.
                                            _labelValue = _surfFieldData.surfaceFieldValueBool == true ? "Yes" : "No";
                                            break;
                                        case pNums.FieldType.CalculatedField:
                                            // Calculated values are resolved in priority order. A
                                            // Lookup formula is recomputed from its source field,
                                            // any other formula except Divide shows the stored
                                            // decimal or an age, the label's own Aggregation sum
                                            // is queried, and otherwise the stored char text is
                                            // shown.
                                            _labelValue = string.Empty;

                                            if (_surfField.actionType == (int)pNums.SurfaceActionType.Formula &&
                                                _surfField.action == _lookupAction.recId)
                                            {
                                                decimal _calculatedValue = 0;
                                                bool _calculate = false;

                                                // Finds the source field definition whose recId is
                                                // the related field's actionSource, then its stored
                                                // rows in _tableData. The column used depends on the
                                                // source type, and the last row seen wins. A
                                                // NumberTextBox integer is converted to decimal, so
                                                // a stored 12 yields 12. For other non-decimal types
                                                // a non-numeric char value leaves _calculate false
                                                // and the label empty.
                                                foreach (DataRow _dataRow in (from _frms in _table.AsEnumerable()
                                                                              where
                                                                                  _frms.Field<int>("recId") == _surfField.actionSource
                                                                              select _frms).ToList())
                                                {
                                                    int _sourceRecId = int.Parse(_dataRow["recId"].ToString());
                                                    int _surfaceFieldTypeId = int.Parse(_dataRow["surfaceFieldTypeId"].ToString());

                                                    foreach (DataRow _srow in (from _frms in _tableData
                                                                               where
                                                                                   _frms.Field<int>("surfaceFieldID") == _sourceRecId
                                                                               select _frms).ToList())
                                                    {
                                                        var _stringValue = _srow["surfaceFieldValueChar"].ToString();
                                                        // An empty or non-numeric number or decimal
                                                        // column is read as 0.
                                                        int _numberValue = 0;
                                                        int.TryParse(_srow["surfaceFieldValueNum"].ToString(), out _numberValue);
                                                        decimal _decimalValue = 0;
                                                        decimal.TryParse(_srow["surfaceFieldValueDecimal"].ToString(), out _decimalValue);

                                                        if (_surfaceFieldTypeId == (int)pNums.FieldType.NumberTextBox)
                                                            _calculate = decimal.TryParse(_numberValue.ToString(), out _calculatedValue);
                                                        else if (_surfaceFieldTypeId == (int)pNums.FieldType.DecimalBox)
                                                        {
                                                            _calculate = true;
                                                            _calculatedValue = _decimalValue;
                                                        }
                                                        else
                                                            _calculate = decimal.TryParse(_stringValue, out _calculatedValue);
                                                    }
                                                }
                                                // CalculateLookup receives the label's own row
                                                // together with the source value, and its result
                                                // string becomes the label value.
                                                if (_calculate)
                                                    _labelValue = CalculateLookup(_labelRow, _calculatedValue);
                                            }
                                            else if (_surfField.actionType == (int)pNums.SurfaceActionType.Formula &&
                                                _surfField.action != _divideAction.recId)
                                            {
                                                // The stored decimal is shown first. If the action
                                                // record named by the field's action is Age, it is
                                                // replaced below by an age in years whenever a
                                                // source date exists.
                                                _labelValue = utils.returnFormattedDecimal(_surfFieldData.surfaceFieldValueDecimal.ToString());
                                                foreach (oSurfaceAction _act in
                                                    xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction),
                                                    "recId", _surfField.action.ToString()))
                                                {
                                                    // Only the first action record found is examined,
                                                    // because of the break after this block.
                                                    if (_act.action == "Age")
                                                    {
                                                        DateTime? _dateVal = null;
                                                        // The date comes from the source field on the same
                                                        // surface and the same stored item as the calculated
                                                        // value, using the first matching row. The age is
                                                        // counted from that date up to now and shown as
                                                        // whole years.
                                                        foreach (oSurfaceFieldData _sfdSource in
                                                            xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData),
                                                            "surfaceId,surfaceItemId,surfaceFieldID",
                                                            _surfField.surfaceId + "," + _surfFieldData.surfaceItemId + "," + _surfField.actionSource))
                                                        {
                                                            _dateVal = _sfdSource.surfaceFieldValueDate;
                                                            break;
                                                        }
                                                        if (_dateVal != null)
                                                            _labelValue = utils.FormatAge(Convert.ToDateTime(_dateVal), DateTime.Now).years.ToString();
                                                    }
                                                    break;
                                                }
                                            }
                                            else if (_actionType == (int)pNums.SurfaceActionType.Aggregation && _action == _sumAggAction.recId)
                                            {
                                                // actionValue must parse as an integer lookup id,
                                                // otherwise the label stays empty. The sum covers
                                                // that lookup, the label's actionSource and the
                                                // current item.
                                                int _sourceLookup = 0;
                                                if (int.TryParse(_actionValue, out _sourceLookup))
                                                {
                                                    _labelValue = utils.returnFormattedDecimal(xData.GetSurfaceAggregationSum(_sourceLookup,
                                                        _actionSource, _surfaceItem.recId).ToString());
                                                }
                                            }
                                            else
                                            {
                                                // Calculated fields that match no rule show their
                                                // stored char text.
                                                _labelValue = _surfFieldData.surfaceFieldValueChar;
                                            }
                                            break;
                                        case pNums.FieldType.CheckBoxList:
                                            {
                                                _labelValue = string.Empty;
                                                // Stored checkbox-list values separate entries with
                                                // "~|~", and an entry may carry a reason after
                                                // "~R~", which is dropped here. For example
                                                // "4~|~9~R~text" looks up ids 4 and 9 and joins
                                                // their displays with a comma and a space. An id
                                                // with no lookup adds nothing.
                                                var _selectedIndices = _surfFieldData.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None);
                                                for (var _i = 0; _i < _selectedIndices.Length; _i++)
                                                {
                                                    var _listValue = _selectedIndices[_i];
                                                    var _selectValue = "";

                                                    if (_listValue.IndexOf("~R~") >= 0)
                                                        _selectValue = _listValue.Substring(0, _listValue.IndexOf("~R~"));
                                                    else
                                                        _selectValue = _listValue;

                                                    foreach (oSurfaceLookup _lookUp in
                                                        xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _selectValue))
                                                    {
                                                        if (_labelValue == string.Empty)
                                                            _labelValue = _lookUp.display;
                                                        else
                                                            _labelValue = _labelValue + ", " + _lookUp.display;

                                                        break;
                                                    }
                                                }
                                            }
                                            break;
                                        case pNums.FieldType.Image:
                                            // set the image control
                                            HtmlGenericControl _labelImage = (HtmlGenericControl)pnlSurfaceForm.FindControl(_surfaceFieldName + "Div");
                                            // The Div is first given the placeholder background
                                            // and then the upload path built from the stored char
                                            // value, so the upload path is what remains. The value
                                            // label is skipped because _userControl is set.
                                            if (_labelImage != null)
                                            {
                                                var _imageUrl = "/images/placeholder.png";
                                                _labelImage.Style.Add("background-image", "url(" + _imageUrl + ")");
                                            }

                                            if (_labelImage != null)
                                            {
                                                var _imageUrl = "/upload/surface/" + _surfFieldData.surfaceFieldValueChar;
                                                _labelImage.Style.Add("background-image", "url(" + _imageUrl + ")");
                                            }

                                            _userControl = true;
                                            break;
                                        case pNums.FieldType.Attachment:
                                            // set the attachment control
                                            HtmlGenericControl _labelAttachments = (HtmlGenericControl)pnlSurfaceForm.FindControl(_surfaceFieldName + "LabelfAttachments");

                                            int _itemId = 0;
                                            int.TryParse(_parentItemId, out _itemId);
                                            // Attachments are bound only when the item id resolved
                                            // above parses to a positive number and the named
                                            // container exists.
                                            if (_labelAttachments != null && _itemId > 0)
                                                BindAttachments(_itemId, _labelAttachments, _surfField.surfaceFieldName);
                                            break;
                                        case pNums.FieldType.Notes:
                                            // set the notes control
                                            HtmlGenericControl _labelNotes = (HtmlGenericControl)pnlSurfaceForm.FindControl(_surfaceFieldName + "LabelfNotes");

                                            int _iId = 0;
                                            int.TryParse(_parentItemId, out _iId);

                                            // Notes follow the same rule: a positive resolved item
                                            // id and an existing container.
                                            if (_labelNotes != null && _iId > 0)
                                                BindNotes(_iId, _labelNotes);
                                            break;
                                    }
                                }
                            }
                        }

                        // set the label value
                        Label _label = (Label)this.pnlSurfaceForm.FindControl("lbl" + _surfaceFieldName + "Label");
                        // The caption prefers this label's own display name or controlText, and
                        // falls back to the related field's display only when that is empty.
                        if (_label != null)
                            if (string.IsNullOrEmpty(_surfaceFieldDisplay))
                                _label.Text = _labelDisplay;
                            else
                                _label.Text = _surfaceFieldDisplay;

                        if (!_userControl)
                        {
                            Label _lblVal = (Label)this.pnlSurfaceForm.FindControl("lbl" + _surfaceFieldName + "Value");
                            if (_lblVal != null)
                                _lblVal.Text = Server.HtmlEncode(_labelValue);
                        }
                    }
                    expandAccordian = expandAccordian ?? "";
                }

                // Plain textboxes. This loop must run before the picklist loop, because the empty
                // dean textbox it keeps in _tb is filled there once a school selection is found.
                foreach (DataRow _textboxRow in (from _frms in _table.AsEnumerable()
                                                 where
                                                     _frms.Field<int>("surfaceFieldTypeId") == ((int)pNums.FieldType.TextBox)
                                                 select _frms).ToList())
                {
                    int _fieldRecId = 0;

                    bool _controlled = false,
                        _readOnly = false,
                        _cloneable = false;

                    bool.TryParse(_textboxRow["isControlled"].ToString(), out _controlled);
                    bool.TryParse(_textboxRow["isReadOnly"].ToString(), out _readOnly);
                    bool.TryParse(_textboxRow["isCloneable"].ToString(), out _cloneable);

                    // only set the values of controlled fields if the item is new
                    var _enabled = !_readOnly && (!_controlled);
                    // Enabling rule shared by most field loops. A field starts enabled only when
                    // it is neither read-only nor controlled. For a new item, a clone, or an item
                    // whose wizard is unfinished, any field that is not controlled is enabled even
                    // if it is read-only. For example, a read-only field that is not controlled is
                    // disabled on an existing item but enabled on a new one, while a controlled
                    // field is disabled in every case.
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (_controlled == false) _enabled = true;
                    }

                    _fieldRecId = int.Parse(_textboxRow["recId"].ToString());
                    // parentId is the recId of the field's group. It is the id recorded in
                    // expandAccordian when the field holds a value.
                    int _parentId = int.Parse(_textboxRow["parentId"].ToString());
                    var _surfaceFieldName = _textboxRow["surfaceFieldName"].ToString();

                    // 1 => Action Type: Formula
                    int _actionType = 0;
                    int.TryParse(_textboxRow["actionType"].ToString(), out _actionType);

                    int _action = 0;
                    int.TryParse(_textboxRow["action"].ToString(), out _action);

                    // The control carries the field name as its ID. When the panel has no such
                    // control, the field is skipped and nothing below applies to it.
                    TextBox _textbox = (TextBox)this.pnlSurfaceForm.FindControl(_surfaceFieldName);
                    if (_textbox != null)
                    {
                        // Cleared first, so a field with no stored row shows empty text rather
                        // than whatever the control already held.
                        _textbox.Text = "";

                        // the textbox is also set as determined - it's a lookup field
                        if (_actionType == (int)pNums.SurfaceActionType.Formula && _actionType != 0 &&
                            _action == _lookupFieldAction.recId)
                        {
                            // to help us build the name of the field
                            List<oDynamicParam> _params = new List<oDynamicParam>();

                            // The stored procedure receives this field's recId and the item's
                            // recId. Lookup fields are disabled even when no row comes back.
                            oDynamicParam _param = new oDynamicParam();
                            _param.paramDisplayName = "surfaceFieldId";
                            _param.paramObject = _fieldRecId;
                            _params.Add(_param);

                            oDynamicParam _param2 = new oDynamicParam();
                            _param2.paramDisplayName = "surfaceItemId";
                            _param2.paramObject = _surfaceItem.recId;
                            _params.Add(_param2);

                            var _lookupTable = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", _params);

                            // The result is read by position, so the procedure's first column of
                            // its first row is the text shown.
                            if (_lookupTable != null && _lookupTable.Rows.Count > 0)
                                _textbox.Text = _lookupTable.Rows[0][0].ToString();

                            _enabled = false;
                        }
                        else
                            if ((IsClone == false) || (IsClone == true && _cloneable == true))
                            {
                                // A clone copies the value only when the field is cloneable. In
                                // every other case the first stored row's char value is shown.
                                foreach (DataRow _dataRow in (from _frms in _tableData
                                                              where
                                                                  _frms.Field<int>("surfaceFieldID") == _fieldRecId
                                                              select _frms).ToList())
                                {
                                    _textbox.Text = _dataRow["surfaceFieldValueChar"].ToString();
                                    break;
                                }
                            }

                        // remember the empty dean textbox so that it can be filled in from the school
                        if (o_setup.code == "STUD-1" && SurfaceApp.name == "Profiles" &&
                            _surfaceFieldName.EndsWith("Dean") && _textbox.Text == "")
                            _tb = _textbox;

                        // For STUD-1, textboxes on DeviceManagement whose name contains Profiles
                        // are disabled whatever the enabling rule gave.
                        if (o_setup.code == "STUD-1" && SurfaceApp.name == "DeviceManagement" && _surfaceFieldName.Contains("Profiles"))
                            _enabled = false;

                        _textbox.Enabled = _enabled;

                        // Group ids are stored wrapped in pipes, as in "|12||30|", so looking for
                        // "|12|" cannot match group 112. A group is added once, however many of
                        // its fields have values.
                        if (_textbox.Text != "" && expandAccordian.Contains("|" + _parentId + "|") == false)
                            expandAccordian = expandAccordian + "|" + _parentId + "|";
                    }
                }

                // Number textboxes. Controlled fields get a running number, some STUD-1 fields
                // come from stored procedures, action fields come from aggregation calls, and the
                // rest from the stored integer.
                foreach (DataRow _numberBoxRow in (from _frms in _table.AsEnumerable()
                                                   where
                                                       _frms.Field<int>("surfaceFieldTypeId") == ((int)pNums.FieldType.NumberTextBox)
                                                   select _frms).ToList())
                {
                    int _fieldRecId = 0;

                    bool _controlled = false,
                        _readOnly = false,
                        _cloneable = false;

                    bool.TryParse(_numberBoxRow["isControlled"].ToString(), out _controlled);
                    bool.TryParse(_numberBoxRow["isReadOnly"].ToString(), out _readOnly);
                    bool.TryParse(_numberBoxRow["isCloneable"].ToString(), out _cloneable);

                    // only set the values of controlled fields if the item is new
                    var _enabled = !_readOnly && (!_controlled);
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (_controlled == false) _enabled = true;
                    }

                    _fieldRecId = int.Parse(_numberBoxRow["recId"].ToString());
                    int _parentId = int.Parse(_numberBoxRow["parentId"].ToString());
                    var _surfaceFieldName = _numberBoxRow["surfaceFieldName"].ToString();
                    var _surfaceFieldDisplay = _numberBoxRow["surfaceFieldDisplay"].ToString();

                    // if controlled and we need to increment a number
                    var _controlledValue = _numberBoxRow["controlledValue"].ToString();

                    // 1 => Action Type: Formula
                    int _actionType = 0;
                    int.TryParse(_numberBoxRow["actionType"].ToString(), out _actionType);

                    int _action = 0;
                    int.TryParse(_numberBoxRow["action"].ToString(), out _action);

                    int _actionSource = 0;
                    int.TryParse(_numberBoxRow["actionSource"].ToString(), out _actionSource);

                    var _actionValue = _numberBoxRow["actionValue"].ToString();

                    TextBox _textbox = (TextBox)this.pnlSurfaceForm.FindControl(_surfaceFieldName);
                    if (_textbox != null)
                    {
                        // A controlled number shows the stored controlledValue plus one and is
                        // disabled, so a controlledValue of 41 shows 42 and an empty one shows 1.
                        // On an item that is not a clone, the stored-value step below still runs
                        // and replaces this with the saved number when a row exists.
                        if (_controlled)
                        {
                            int _current = 0;
                            int.TryParse(_controlledValue, out _current);
                            _current = _current + 1;

                            _textbox.Enabled = false;
                            _textbox.Text = _current.ToString();
                        }
                        else
                        {
                            _textbox.Text = "";
                        }

                        // For STUD-1, fields whose display starts with one of three captions are
                        // computed by a stored procedure from the surface id and SurfaceAppItemId,
                        // instead of from stored data. The result is rounded down, so 66.7 shows
                        // 66. Nothing is computed while SurfaceAppItemId is 0, and an empty result
                        // leaves the text as it was. A non-numeric result makes Convert.ToDecimal
                        // throw into the catch.
                        if (o_setup.code == "STUD-1" && _surfaceFieldDisplay.StartsWith("% of Subjects Failed"))
                        {
                            if (SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> _params = new List<oDynamicParam>();

                                oDynamicParam _param = new oDynamicParam();
                                _param.paramDisplayName = "surfaceId";
                                _param.paramObject = _surfaceItem.surfaceId;
                                _params.Add(_param);

                                oDynamicParam _param2 = new oDynamicParam();
                                _param2.paramDisplayName = "surfaceItemId";
                                _param2.paramObject = SurfaceAppItemId;
                                _params.Add(_param2);

                                var _procTable = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculatePercentageTertiarySubjectsFailed", _params);
                                if (_procTable != null && _procTable.Rows.Count > 0 && _procTable.Rows[0][0].ToString() != "")
                                {
                                    Decimal _regResult = Convert.ToDecimal(_procTable.Rows[0][0].ToString());
                                    _textbox.Text = Math.Floor(_regResult).ToString();
                                }
                                // Disabling here takes effect through the final Enabled assignment
                                // below, which uses _enabled for fields that are not aggregation
                                // actions.
                                _enabled = false;
                            }
                        }
                        else if (o_setup.code == "STUD-1" && _surfaceFieldDisplay.StartsWith("% of Subjects Passed"))
                        {
                            // Same procedure call as the failed-percentage branch, using the
                            // passed-percentage procedure and the same rounding.
                            if (SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> _params = new List<oDynamicParam>();

                                oDynamicParam _param = new oDynamicParam();
                                _param.paramDisplayName = "surfaceId";
                                _param.paramObject = _surfaceItem.surfaceId;
                                _params.Add(_param);

                                oDynamicParam _param2 = new oDynamicParam();
                                _param2.paramDisplayName = "surfaceItemId";
                                _param2.paramObject = SurfaceAppItemId;
                                _params.Add(_param2);

                                var _procTable = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculatePercentageTertiarySubjectsPassed", _params);
                                if (_procTable != null && _procTable.Rows.Count > 0 && _procTable.Rows[0][0].ToString() != "")
                                {
                                    Decimal _regResult = Convert.ToDecimal(_procTable.Rows[0][0].ToString());
                                    _textbox.Text = Math.Floor(_regResult).ToString();
                                }
                                _enabled = false;
                            }
                        }
                        else if (o_setup.code == "STUD-1" && _surfaceFieldDisplay.StartsWith("Course Aggregate"))
                        {
                            // Same procedure call again, using the aggregate procedure; the result
                            // is also rounded down.
                            if (SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> _params = new List<oDynamicParam>();

                                oDynamicParam _param = new oDynamicParam();
                                _param.paramDisplayName = "surfaceId";
                                _param.paramObject = _surfaceItem.surfaceId;
                                _params.Add(_param);

                                oDynamicParam _param2 = new oDynamicParam();
                                _param2.paramDisplayName = "surfaceItemId";
                                _param2.paramObject = SurfaceAppItemId;
                                _params.Add(_param2);

                                var _procTable = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculateTertiaryAggregate", _params);
                                if (_procTable != null && _procTable.Rows.Count > 0 && _procTable.Rows[0][0].ToString() != "")
                                {
                                    Decimal _regResult = Convert.ToDecimal(_procTable.Rows[0][0].ToString());
                                    _textbox.Text = Math.Floor(_regResult).ToString();
                                }
                                _enabled = false;
                            }
                        }
                        else
                            if ((IsClone == false) || (IsClone == true && _controlled == false) || (IsClone == true && _cloneable == true))
                            {
                                // Clones also copy a number when the field is not controlled.
                                // Action fields take an aggregation over the item instead of the
                                // stored value. The Aggregation sum needs actionValue to parse as
                                // an integer, while the Other sum, distinction, failed and passed
                                // counts pass actionValue unchanged. After this step each of these
                                // five action fields is disabled, and every other field follows
                                // _enabled.
                                if (_actionType == (int)pNums.SurfaceActionType.Aggregation && _action == _sumAggAction.recId)
                                {
                                    int _sourceLookup = 0;
                                    if (int.TryParse(_actionValue, out _sourceLookup))
                                    {
                                        decimal _sum = xData.GetSurfaceAggregationSum(_sourceLookup, _actionSource, _surfaceItem.recId);

                                        // Math.Floor rounds toward negative infinity, so a sum of
                                        // 7.9 shows 7 and -1.2 shows -2. The same rounding is
                                        // applied to every aggregation result in this loop.
                                        _textbox.Text = Math.Floor(_sum).ToString();
                                    }
                                }
                                else if (_actionType == (int)pNums.SurfaceActionType.Other && _action == _sumAction.recId)
                                {
                                    decimal _sum = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, _actionValue);
                                    _textbox.Text = Math.Floor(_sum).ToString();
                                }
                                else if (_actionType == (int)pNums.SurfaceActionType.Other && _action == _distAction.recId)
                                {
                                    decimal _dist = xData.GetSurfaceFieldAggregationDistinction(_surfaceItem.recId, _actionValue);
                                    _textbox.Text = Math.Floor(_dist).ToString();
                                }
                                else if (_actionType == (int)pNums.SurfaceActionType.Other && _action == _failedAction.recId)
                                {
                                    decimal _failed = xData.GetSurfaceFieldAggregationFailed(_surfaceItem.recId, _actionValue);
                                    _textbox.Text = Math.Floor(_failed).ToString();
                                }
                                else if (_actionType == (int)pNums.SurfaceActionType.Other && _action == _passedAction.recId)
                                {
                                    decimal _passed = xData.GetSurfaceFieldAggregationPassed(_surfaceItem.recId, _actionValue);
                                    _textbox.Text = Math.Floor(_passed).ToString();
                                }
                                else
                                {
                                    foreach (DataRow _dataRow in (from _frms in _tableData
                                                                  where
                                                                      _frms.Field<int>("surfaceFieldID") == _fieldRecId
                                                                  select _frms).ToList())
                                    {
                                        // The first stored row's integer column is shown as text;
                                        // a database null shows as empty.
                                        _textbox.Text = _dataRow["surfaceFieldValueNum"].ToString();
                                        break;
                                    }
                                }
                            }

                        // for actions add further rules 
                        if (_actionType == (int)pNums.SurfaceActionType.Aggregation && _action == _sumAggAction.recId ||
                            _actionType == (int)pNums.SurfaceActionType.Other && _action == _distAction.recId ||
                            _actionType == (int)pNums.SurfaceActionType.Other && _action == _failedAction.recId ||
                            _actionType == (int)pNums.SurfaceActionType.Other && _action == _passedAction.recId ||
                            _actionType == (int)pNums.SurfaceActionType.Other && _action == _sumAction.recId)
                            _textbox.Enabled = false;
                        else
                            _textbox.Enabled = _enabled;

                        // Number boxes record their group whenever any text is shown, including a
                        // computed or running number.
                        if (_textbox.Text != "" && expandAccordian.Contains("|" + _parentId + "|") == false)
                            expandAccordian = expandAccordian + "|" + _parentId + "|";
                    }
                }

                // Decimal boxes follow the number loop but show formatted decimals. Here any field
                // of the Other action type is disabled, whatever its action, as is the Aggregation
                // sum field.
                foreach (DataRow _decimalBoxRow in (from _frms in _table.AsEnumerable()
                                                    where
                                                        _frms.Field<int>("surfaceFieldTypeId") == ((int)pNums.FieldType.DecimalBox)
                                                    select _frms).ToList())
                {
                    int _fieldRecId = 0;

                    bool _controlled = false,
                        _readOnly = false,
                        _cloneable = false;

                    bool.TryParse(_decimalBoxRow["isControlled"].ToString(), out _controlled);
                    bool.TryParse(_decimalBoxRow["isReadOnly"].ToString(), out _readOnly);
                    bool.TryParse(_decimalBoxRow["isCloneable"].ToString(), out _cloneable);

                    // only set the values of controlled fields if the item is new
                    var _enabled = !_readOnly && (!_controlled);
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (_controlled == false) _enabled = true;
                    }

                    _fieldRecId = int.Parse(_decimalBoxRow["recId"].ToString());
                    int _parentId = int.Parse(_decimalBoxRow["parentId"].ToString());
                    var _surfaceFieldName = _decimalBoxRow["surfaceFieldName"].ToString();
                    var _surfaceFieldDisplay = _decimalBoxRow["surfaceFieldDisplay"].ToString();

                    // 1 => Action Type: Formula
                    int _actionType = 0;
                    int.TryParse(_decimalBoxRow["actionType"].ToString(), out _actionType);

                    int _action = 0;
                    int.TryParse(_decimalBoxRow["action"].ToString(), out _action);

                    int _actionSource = 0;
                    int.TryParse(_decimalBoxRow["actionSource"].ToString(), out _actionSource);

                    var _actionValue = _decimalBoxRow["actionValue"].ToString();

                    TextBox _textbox = (TextBox)this.pnlSurfaceForm.FindControl(_surfaceFieldName);
                    if (_textbox != null)
                    {
                        _textbox.Text = "";

                        // For STUD-1, a field whose display starts with the monthly-income caption
                        // is filled by a stored procedure. It receives the surface id,
                        // SurfaceAppItemId and an option of Primary or Member taken from the
                        // display text, or empty when the text has neither. Nothing is computed,
                        // and the box is not forced disabled, while SurfaceAppItemId is 0.
                        if (o_setup.code == "STUD-1" && (_surfaceFieldDisplay.StartsWith("Portion of Total Monthly Income")))
                        {
                            if (SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> _params = new List<oDynamicParam>();

                                oDynamicParam _param = new oDynamicParam();
                                _param.paramDisplayName = "surfaceId";
                                _param.paramObject = _surfaceItem.surfaceId;
                                _params.Add(_param);

                                oDynamicParam _param2 = new oDynamicParam();
                                _param2.paramDisplayName = "surfaceItemId";
                                _param2.paramObject = SurfaceAppItemId;
                                _params.Add(_param2);

                                oDynamicParam _param3 = new oDynamicParam();
                                _param3.paramDisplayName = "option";
                                _param3.paramObject = _surfaceFieldDisplay.Contains("Primary") ? "Primary" : (_surfaceFieldDisplay.Contains("Member") ? "Member" : "");
                                _params.Add(_param3);

                                var _procTable = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculatePortionOfTotalMonthlyIncome", _params);
                                // Unlike the number procedures, the first cell is passed to
                                // returnFormattedDecimal without an empty check.
                                if (_procTable != null && _procTable.Rows.Count > 0)
                                    _textbox.Text = utils.returnFormattedDecimal(_procTable.Rows[0][0].ToString());
                                _enabled = false;
                            }
                        }
                        else if (_actionType == (int)pNums.SurfaceActionType.Aggregation && _action == _sumAggAction.recId)
                        {
                            // The Aggregation sum needs actionValue to parse as an integer lookup
                            // id; any other value leaves the box empty.
                            int _sourceLookup = 0;
                            if (int.TryParse(_actionValue, out _sourceLookup))
                            {
                                _textbox.Text = utils.returnFormattedDecimal(Convert.ToString(xData.GetSurfaceAggregationSum(_sourceLookup,
                                    _actionSource, _surfaceItem.recId)));
                            }
                        }
                        else if (_actionType == (int)pNums.SurfaceActionType.Other && _action == _sumAction.recId)
                        {
                            // The Other sum and Other difference pass actionValue unchanged to
                            // their aggregation calls, and both results go through
                            // returnFormattedDecimal.
                            _textbox.Text = utils.returnFormattedDecimal(xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId,
                                _actionValue).ToString());
                        }
                        else if (_actionType == (int)pNums.SurfaceActionType.Other && _action == _diffAction.recId)
                        {
                            _textbox.Text = utils.returnFormattedDecimal(xData.GetSurfaceFieldAggregationDiff(_surfaceItem.recId,
                                _actionValue).ToString());
                        }
                        else
                            if ((IsClone == false) || (IsClone == true && _cloneable == true))
                            {
                                // Non-action decimals show the first stored row's decimal,
                                // formatted, under the same clone rule as textboxes.
                                foreach (DataRow _dataRow in (from _frms in _tableData
                                                              where
                                                                  _frms.Field<int>("surfaceFieldID") == _fieldRecId
                                                              select _frms).ToList())
                                {
                                    _textbox.Text = utils.returnFormattedDecimal(_dataRow["surfaceFieldValueDecimal"].ToString());
                                    break;
                                }
                            }

                        // for actions add further rules 
                        if (_actionType == (int)pNums.SurfaceActionType.Aggregation && _action == _sumAggAction.recId ||
                            _actionType == (int)pNums.SurfaceActionType.Other)
                            _textbox.Enabled = false;
                        else
                            _textbox.Enabled = _enabled;

                        if (_textbox.Text != "" && expandAccordian.Contains("|" + _parentId + "|") == false)
                            expandAccordian = expandAccordian + "|" + _parentId + "|";
                    }
                }

                // Pick lists are handled in stages. The item source is bound first (custom query,
                // email procedure, surface module list or module object), then the stored
                // selection is applied, and finally the reason textbox and enabled state are
                // settled.
                foreach (DataRow _picklistRow in (from _frms in _table.AsEnumerable()
                                                  where
                                                      _frms.Field<int>("surfaceFieldTypeId") == ((int)pNums.FieldType.PickList)
                                                  select _frms).ToList())
                {
                    int _fieldRecId = 0;

                    bool _isCustomSource = false,
                        _controlled = false,
                        _readOnly = false,
                        _cloneable = false;

                    bool.TryParse(_picklistRow["isCustomSource"].ToString(), out _isCustomSource);
                    bool.TryParse(_picklistRow["isControlled"].ToString(), out _controlled);
                    bool.TryParse(_picklistRow["isReadOnly"].ToString(), out _readOnly);
                    bool.TryParse(_picklistRow["isCloneable"].ToString(), out _cloneable);

                    // only set the values of controlled fields if the item is new
                    var _enabled = !_readOnly && (!_controlled);
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (_controlled == false) _enabled = true;
                    }

                    _fieldRecId = int.Parse(_picklistRow["recId"].ToString());
                    int _parentId = int.Parse(_picklistRow["parentId"].ToString());
                    var _surfaceFieldName = _picklistRow["surfaceFieldName"].ToString();

                    var _surfaceFieldDisplay = _picklistRow["surfaceFieldDisplay"].ToString();
                    var _relationalObject = _picklistRow["relationalObject"].ToString();
                    var _relationalFields = _picklistRow["relationalFields"].ToString();
                    var _relationalValues = _picklistRow["relationalValues"].ToString();
                    var _relationalOrderBy = _picklistRow["relationalOrderBy"].ToString();
                    var _relationalWhere = _picklistRow["relationalWhere"].ToString();

                    int _lookupCategory = 0;
                    int.TryParse(_picklistRow["lookupCategory"].ToString(), out _lookupCategory);

                    DropDownList _dropdown = (DropDownList)this.pnlSurfaceForm.FindControl(_surfaceFieldName);
                    // Both the reason textbox and its validator are optional, found by prefixing
                    // the field name with reason and req.
                    TextBox _textboxReason = (TextBox)this.pnlSurfaceForm.FindControl("reason" + _surfaceFieldName);
                    RequiredFieldValidator _requiredReason = (RequiredFieldValidator)this.pnlSurfaceForm.FindControl("req" + _surfaceFieldName);
                    if (_textboxReason != null)
                        _textboxReason.Text = "";

                    if (_dropdown != null && saveClicked == false)
                    {
                        // For a custom source the query is assembled from the row's columns.
                        // relationalValues is the value column, and the comma-separated
                        // relationalFields are joined with a space into the Display column. For
                        // example, fields "A,B" give "A + ' ' + B AS Display", followed by FROM
                        // relationalObject and the optional WHERE and ORDER By clauses.
                        if (_isCustomSource)
                        {
                            if (_relationalObject != string.Empty)
                            {
                                // build the field name
                                string _fields = string.Empty;
                                // A blank relationalFields yields a single empty field name.
                                string[] _relFields = _relationalFields.Split(char.Parse(","));
                                for (var i = 0; i < _relFields.Length; i++)
                                {
                                    var _relField = _relFields[i];

                                    if (_fields == string.Empty)
                                        _fields = _relField;
                                    else
                                        _fields = _fields + " + ' ' + " + _relField;
                                }

                                // build the query
                                var _qry = "Select " + _relationalValues + ", " + _fields + " AS Display " +
                                           "FROM " + _relationalObject + " ";

                                // WHERE and ORDER By are appended only when their columns are
                                // non-empty, each followed by a space.
                                if (_relationalWhere != string.Empty)
                                    _qry = _qry + "WHERE " + _relationalWhere + " ";

                                if (_relationalOrderBy != string.Empty)
                                    _qry = _qry + "ORDER By " + _relationalOrderBy + " ";

                                // get our data table
                                DataTable _dt = xData.GetCustomTypedTable(_qry);

                                _dropdown.DataSource = _dt;
                                _dropdown.DataTextField = "Display";
                                _dropdown.DataValueField = _relationalValues;
                                _dropdown.DataBind();
                                // The select placeholder with value 0 is added at the top after
                                // binding.
                                _dropdown.Items.Insert(0, new ListItem("select", "0"));
                            }
                        }
                        else
                        {
                            // Non-custom lists keep their existing items and only lose their
                            // selection here.
                            _dropdown.SelectedIndex = -1;
                        }

                        // For STUD-1, dropdowns whose name ends in Email list profile email
                        // addresses, on DeviceManagement or on a surface whose name starts with
                        // Mentorship. The procedure gets option 1 for DeviceManagement and 2
                        // otherwise, and the stored value is later matched by the email text.
                        bool _isEmailList = o_setup.code == "STUD-1" &&
                            (SurfaceApp.name == "DeviceManagement" || SurfaceApp.name.StartsWith("Mentorship")) &&
                            _surfaceFieldName.EndsWith("Email");

                        if (_isEmailList)
                        {
                            List<oDynamicParam> _params = new List<oDynamicParam>();

                            oDynamicParam _param = new oDynamicParam();
                            _param.paramDisplayName = "option";
                            _param.paramObject = (SurfaceApp.name == "DeviceManagement" ? "1" : "2");
                            _params.Add(_param);

                            DataTable _dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetProfileEmailAddresses", _params);

                            // A null procedure result leaves the list unbound, but the Select
                            // placeholder is still added.
                            if (_dt != null)
                            {
                                _dropdown.DataSource = _dt;
                                _dropdown.DataValueField = "itemId";
                                _dropdown.DataTextField = "Email";
                                _dropdown.DataBind();
                            }

                            _dropdown.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select", "0"));
                        }
                        else if (_relationalObject.Length > 0 && _relationalObject != "0")
                        {
                            // For the oSurface object, relationalFields holds a surface id (0 if
                            // not numeric), and that surface's module picklist supplies DataText
                            // and DataValue.
                            if (_relationalObject == "oSurface")
                            {
                                int _surfaceIdValue = 0;
                                int.TryParse(_picklistRow["relationalFields"].ToString(), out _surfaceIdValue);
                                DataTable _dt = xData.GetSurfaceModulePicklist(_surfaceIdValue);
                                _dropdown.DataSource = _dt;
                                _dropdown.DataTextField = "DataText";
                                _dropdown.DataValueField = "DataValue";
                                _dropdown.DataBind();
                            }
                            else
                            {
                                // Any other object name is resolved as a type in the assembly that
                                // defines oModule. The module rows with that objectName supply the
                                // value and display columns, and the data is every row of that
                                // type.
                                Type t = typeof(oModule).Assembly.GetType(_relationalObject); // this somehow gets your type from your classname
                                foreach (DataRow _dr in xData.GetTypedByCriteriaSpecificTable("recId", typeof(oModule),
                                    "objectName", _relationalObject).Rows)
                                {
                                    // With several module rows for one object name, the last row's
                                    // value and display columns are the ones bound, and DataBind
                                    // runs once after the loop.
                                    var _dt = xData.GetTypedByCriteriaSpecificTable("recId", t, "", "");

                                    _dropdown.DataSource = _dt;
                                    _dropdown.DataValueField = _dr["valueField"].ToString();
                                    _dropdown.DataTextField = _dr["displayField"].ToString();
                                }
                                _dropdown.DataBind();
                            }

                            // A bound list with no items is disabled and shows No available items;
                            // otherwise a Select placeholder with value 0 goes on top.
                            if (_dropdown.Items.Count == 0)
                            {
                                _enabled = false;
                                _dropdown.Items.Insert(0, new System.Web.UI.WebControls.ListItem("No available items", "0"));
                            }
                            else
                                _dropdown.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select", "0"));
                        }

                        if ((IsClone == false) || (IsClone == true && _cloneable == true))
                        {
                            var _queryData = from _frms in _tableData
                                             where
                                                 _frms.Field<int>("surfaceFieldID") == _fieldRecId
                                             select _frms;

                            if (_queryData.Count() > 0)
                            {
                                // only the first value is used
                                foreach (DataRow _dataRow in _queryData.ToList())
                                {
                                    var _value = _dataRow["surfaceFieldValueChar"].ToString();

                                    // Email lists and oSurface lists are matched by item text,
                                    // other object lists by value, and lookup lists by the stored
                                    // surfaceFieldLookupID. A value with no matching item leaves
                                    // the list unselected.
                                    if (_isEmailList)
                                    {
                                        if (_dropdown.Items.FindByText(_value) != null)
                                            _dropdown.Items.FindByText(_value).Selected = true;
                                    }
                                    else if (_relationalObject.Length > 0 && _relationalObject != "0")
                                    {
                                        if (_relationalObject == "oSurface")
                                        {
                                            if (_dropdown.Items.FindByText(_value) != null)
                                            {
                                                _dropdown.Items.FindByText(_value).Selected = true;

                                                // Is school and we need the dean
                                                if (o_setup.code == "STUD-1" && SurfaceApp.name == "Profiles" &&
                                                    _surfaceFieldName.EndsWith("School") && _tb != null && _value != "")
                                                {
                                                    // Determination of dean
                                                    var _id = _value;
                                                    // When a school is selected on the Profiles surface,
                                                    // the dean is looked up in the first 100 rows of
                                                    // each surface named School Setup. The last columns
                                                    // whose names end in School and in Dean are used.
                                                    // The first row whose school cell equals the
                                                    // selected text fills the empty dean textbox kept by
                                                    // the textbox loop.
                                                    foreach (oSurface _surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "surface", "School Setup"))
                                                    {
                                                        // Get Schools from linked data
                                                        var _schoolTable = xData.GetSurfaceQueryDataPaged(_surface.recId, 0, 100, "", "", this.User.recId);
                                                        DataColumn _titleSchool = null;
                                                        DataColumn _titleDean = null;
                                                        foreach (DataColumn _dc in _schoolTable.Columns)
                                                        {
                                                            if (_dc.ColumnName.EndsWith("School"))
                                                                _titleSchool = _dc;
                                                            else if (_dc.ColumnName.EndsWith("Dean"))
                                                                _titleDean = _dc;
                                                        }
                                                        if (_titleSchool != null && _titleDean != null)
                                                        {
                                                            foreach (DataRow _dr in _schoolTable.Rows)
                                                            {
                                                                if (_dr[_titleSchool].ToString() == _id)
                                                                {
                                                                    _tb.Text = _dr[_titleDean].ToString();
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (_dropdown.Items.FindByValue(_value) != null)
                                                _dropdown.SelectedValue = _value;
                                        }
                                    }
                                    else
                                    {
                                        // A missing or non-numeric lookup id becomes 0, and is
                                        // selected only if an item with that value exists.
                                        int _lookupId = 0;
                                        int.TryParse(_dataRow["surfaceFieldLookupID"].ToString(), out _lookupId);
                                        if (_dropdown.Items.FindByValue(_lookupId.ToString()) != null)
                                            _dropdown.SelectedValue = _lookupId.ToString();

                                        if (_textboxReason != null)
                                        {
                                            // The reason box shows the stored char value. It is
                                            // visible only when the field's lookup category has a
                                            // lookup that wants a reason. It is editable, with the
                                            // validator pointed at it, only when the selected
                                            // lookup itself wants one; otherwise it is disabled
                                            // and cleared.
                                            _textboxReason.Text = _value;

                                            // read the lookup for reason control
                                            ArrayList _reasonLookups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup),
                                                "categoryId,wantsReason", _lookupCategory.ToString() + ",1");

                                            // A lookup category of 0, from an empty column, is
                                            // queried like any other category.
                                            if (_reasonLookups != null && _reasonLookups.Count > 0)
                                            {
                                                _textboxReason.Visible = true;
                                                _textboxReason.Enabled = false;

                                                // read the lookup for the picklist value
                                                foreach (oSurfaceLookup _lookUp in
                                                    xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup),
                                                    "recId", _lookupId.ToString()))
                                                {
                                                    // The validator's ControlToValidate is set only
                                                    // here; its Enabled state is left as it was.
                                                    if (_lookUp.wantsReason)
                                                    {
                                                        _textboxReason.Enabled = true;
                                                        if (_requiredReason != null)
                                                            _requiredReason.ControlToValidate = _textboxReason.ID;
                                                    }
                                                    else
                                                    {
                                                        _textboxReason.Enabled = false;
                                                        _textboxReason.Text = string.Empty;
                                                    }
                                                }
                                            }
                                            else
                                                _textboxReason.Visible = false;
                                        }
                                    }
                                    break;
                                }
                            }
                            else if (_textboxReason != null)
                            {
                                // Without stored data the reason box is disabled, and shown only
                                // when the category has a lookup that wants a reason.
                                _textboxReason.Enabled = false;

                                ArrayList _reasonLookups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup),
                                            "categoryId,wantsReason", _lookupCategory.ToString() + ",1");
                                _textboxReason.Visible = _reasonLookups != null && _reasonLookups.Count > 0;
                            }
                        }
                        else if (_textboxReason != null)
                        {
                            // A clone of a non-cloneable list applies the same reason-box rule as
                            // a list without stored data.
                            _textboxReason.Enabled = false;

                            ArrayList _reasonLookups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup),
                                            "categoryId,wantsReason", _lookupCategory.ToString() + ",1");
                            _textboxReason.Visible = _reasonLookups != null && _reasonLookups.Count > 0;
                        }

                        // The reason box is then disabled whenever its dropdown is, so it cannot
                        // be edited on its own.
                        _dropdown.Enabled = _enabled;

                        if (_textboxReason != null)
                        {
                            if (_dropdown.Enabled == false)
                                _textboxReason.Enabled = false;
                        }

                        // this can move to the surface item code
                        // so that it only loads and saves once
                        if (_surfaceFieldName == "PatientType_PatientType_PatientType")
                        {
                            // SetPatientType is called only for this one field name, after the
                            // stored selection has been applied.
                            SetPatientType("PatientType_PatientType_PatientType");
                        }

                        // A selection counts as a value only when it is not the 0 placeholder.
                        if (_dropdown.SelectedItem != null && _dropdown.SelectedIndex != -1)
                            if (_dropdown.SelectedValue != "0")
                                if (expandAccordian.Contains("|" + _parentId + "|") == false)
                                    expandAccordian = expandAccordian + "|" + _parentId + "|";

                        // then check for toggle view
                        if (_dropdown.AutoPostBack)
                            SetToggleViewActionVisibilityPicklist(_dropdown);
                    }
                }

                foreach (DataRow _mpicklist in (from _frms in _table.AsEnumerable()
                                                where
                                                  _frms.Field<int>("surfaceFieldTypeId") == ((int)pNums.FieldType.PickListMultiSelect)
                                                select _frms).ToList())
                {
                    int _fieldRecId = 0;

                    bool _controlled = false,
                        _readOnly = false,
                        _cloneable = false;

                    bool.TryParse(_mpicklist["isControlled"].ToString(), out _controlled);
                    bool.TryParse(_mpicklist["isReadOnly"].ToString(), out _readOnly);
                    bool.TryParse(_mpicklist["isCloneable"].ToString(), out _cloneable);

                    // only set the values of controlled fields if the item is new
                    var _enabled = !_readOnly && (!_controlled);
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (_controlled == false) _enabled = true;
                    }

                    _fieldRecId = int.Parse(_mpicklist["recId"].ToString());
                    int _parentId = int.Parse(_mpicklist["parentId"].ToString());
                    var _surfaceFieldName = _mpicklist["surfaceFieldName"].ToString();

                    var _relationalObject = _mpicklist["relationalObject"].ToString();

                    int _lookupCategory = 0;
                    int.TryParse(_mpicklist["lookupCategory"].ToString(), out _lookupCategory);

                    ListBox _listbox = (ListBox)this.pnlSurfaceForm.FindControl(_surfaceFieldName);

                    if (_listbox != null)
                    {
                        // Only lists with a module object are rebound; other multi-select lists
                        // keep their existing items.
                        if (_relationalObject.Length > 0 && _relationalObject != "0")
                        {
                            Type t = typeof(oModule).Assembly.GetType(_relationalObject); // this somehow gets your type from your classname
                            foreach (DataRow _dr in xData.GetTypedByCriteriaSpecificTable("recId", typeof(oModule),
                                "objectName", _relationalObject).Rows)
                            {
                                var _dt = xData.GetTypedByCriteriaSpecificTable("recId", t, "", "");

                                _listbox.DataSource = _dt;
                                _listbox.DataValueField = _dr["valueField"].ToString();
                                _listbox.DataTextField = _dr["displayField"].ToString();
                            }

                            _listbox.DataBind();
                        }

                        // clear our selected indexes in multiselect ListBox
                        _listbox.ClearSelection();

                        // now set our values
                        var _queryData = from _frms in _tableData
                                         where
                                             _frms.Field<int>("surfaceFieldID") == _fieldRecId
                                         select _frms;

                        // Unlike single pick lists, every stored row is applied and selections
                        // accumulate. Each row's char value is a comma-separated list of item
                        // values matched exactly, so "3,7" selects items 3 and 7, while an entry
                        // with a leading space matches nothing.
                        if ((IsClone == false) || (IsClone == true && _cloneable == true))
                        {
                            foreach (DataRow _dataRow in _queryData.ToList())
                            {
                                var _selectedIndices = _dataRow["surfaceFieldValueChar"].ToString().Split(',');

                                // check if any are currently selected
                                for (var i = 0; i < _selectedIndices.Length; i++)
                                {
                                    string _lookupId = _selectedIndices[i];

                                    // check list items
                                    foreach (ListItem _item in _listbox.Items)
                                    {
                                        // Matching stops at the first item with the value, so a
                                        // duplicated item value selects only its first item.
                                        if (_item.Value == _lookupId)
                                        {
                                            _item.Selected = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        _listbox.Enabled = _enabled;

                        // The group is recorded when at least one item is selected.
                        if (_listbox.GetSelectedIndices().Count() > 0)
                            if (expandAccordian.Contains("|" + _parentId + "|") == false)
                                expandAccordian = expandAccordian + "|" + _parentId + "|";
                    }
                }

                // Date textboxes. A default is set first and a stored date replaces it; every
                // stored row is applied in turn.
                foreach (DataRow _dateRow in (from _frms in _table.AsEnumerable()
                                              where
                                                  _frms.Field<int>("surfaceFieldTypeId") == ((int)pNums.FieldType.Date)
                                              select _frms).ToList())
                {
                    int _fieldRecId = 0;

                    bool _controlled = false,
                        _readOnly = false,
                        _cloneable = false;

                    bool.TryParse(_dateRow["isControlled"].ToString(), out _controlled);
                    bool.TryParse(_dateRow["isReadOnly"].ToString(), out _readOnly);
                    bool.TryParse(_dateRow["isCloneable"].ToString(), out _cloneable);

                    // only set the values of controlled fields if the item is new
                    var _enabled = !_readOnly && (!_controlled);
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (_controlled == false) _enabled = true;
                    }

                    _fieldRecId = int.Parse(_dateRow["recId"].ToString());
                    int _parentId = int.Parse(_dateRow["parentId"].ToString());
                    var _surfaceFieldName = _dateRow["surfaceFieldName"].ToString();

                    // bool.Parse throws on an empty or non-boolean defaultToCurrent, which ends
                    // population through the catch; the other flags in this loop use TryParse.
                    bool _defaultToCurrent = bool.Parse(_dateRow["defaultToCurrent"].ToString());
                    var _defaultValue = _dateRow["defaultValue"].ToString();

                    int _surfaceDateTypeId = 0;
                    int.TryParse(_dateRow["surfaceDateTypeId"].ToString(), out _surfaceDateTypeId);

                    TextBox _textbox = (TextBox)this.pnlSurfaceForm.FindControl(_surfaceFieldName);
                    if (_textbox != null)
                    {
                        // The same three formats as the date case in the label loop.
                        string _df = "dd/MM/yyyy";
                        if (_surfaceDateTypeId == pNums.SurfaceDateType.MonthYear)
                            _df = "MMMM yyyy";
                        else if (_surfaceDateTypeId == pNums.SurfaceDateType.Year)
                            _df = "yyyy";

                        // The default is today's date in the chosen format, otherwise defaultValue
                        // as written, otherwise empty.
                        if (_defaultToCurrent)
                            _textbox.Text = DateTime.Now.ToString(_df);
                        else if (_defaultValue != "")
                            _textbox.Text = _defaultValue;
                        else
                            _textbox.Text = "";

                        // Clones also copy a date when the field does not default to the current
                        // date.
                        if ((IsClone == false) || (IsClone == true && _defaultToCurrent == false) || (IsClone == true && _cloneable == true))
                        {
                            foreach (DataRow _dataRow in (from _frms in _tableData
                                                          where
                                                              _frms.Field<int>("surfaceFieldID") == _fieldRecId
                                                          select _frms).ToList())
                            {
                                if (_dataRow["surfaceFieldValueDate"].ToString() != "")
                                {
                                    // DateTime.Parse follows the current culture, so the stored
                                    // column's string form must parse under it. The sentinel value
                                    // compared next empties the box.
                                    _textbox.Text = DateTime.Parse(_dataRow["surfaceFieldValueDate"].ToString()).ToString(_df);

                                    if (DateTime.Parse(_dataRow["surfaceFieldValueDate"].ToString()) == DateTime.Parse("1900/01/01"))
                                        _textbox.Text = "";
                                }

                                // The group is recorded only for a real stored date that differs,
                                // in the display format, from today and from the item's creation
                                // date. A date equal to either default therefore does not open the
                                // group.
                                if (_textbox.Text != "")
                                    if (_textbox.Text != DateTime.Now.ToString(_df))
                                        if (_textbox.Text != _surfaceItem.dateCreated.ToString(_df))
                                            if (_dataRow["surfaceFieldValueDate"].ToString() != "" && DateTime.Parse(_dataRow["surfaceFieldValueDate"].ToString()) != DateTime.Parse("1900/01/01"))
                                                if (expandAccordian.Contains("|" + _parentId + "|") == false)
                                                    expandAccordian = expandAccordian + "|" + _parentId + "|";
                            }
                        }

                        _textbox.Enabled = _enabled;
                    }
                }

                foreach (DataRow _checkboxRow in (from _frms in _table.AsEnumerable()
                                                  where
                                                      _frms.Field<int>("surfaceFieldTypeId") == ((int)pNums.FieldType.CheckBoxOption)
                                                  select _frms).ToList())
                {
                    int _fieldRecId = 0;

                    bool _controlled = false,
                        _readOnly = false,
                        _cloneable = false;

                    bool.TryParse(_checkboxRow["isControlled"].ToString(), out _controlled);
                    bool.TryParse(_checkboxRow["isReadOnly"].ToString(), out _readOnly);
                    bool.TryParse(_checkboxRow["isCloneable"].ToString(), out _cloneable);

                    // only set the values of controlled fields if the item is new
                    var _enabled = !_readOnly && (!_controlled);
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (_controlled == false) _enabled = true;
                    }

                    _fieldRecId = int.Parse(_checkboxRow["recId"].ToString());
                    int _parentId = int.Parse(_checkboxRow["parentId"].ToString());
                    var _surfaceFieldName = _checkboxRow["surfaceFieldName"].ToString();

                    CheckBox _checkbox = (CheckBox)this.pnlSurfaceForm.FindControl(_surfaceFieldName);
                    if (_checkbox != null)
                    {
                        // Unchecked first, so a field with no stored row shows unchecked; only the
                        // first stored row is read.
                        _checkbox.Checked = false;

                        if ((IsClone == false) || (IsClone == true && _cloneable == true))
                        {
                            foreach (DataRow _dataRow in (from _frms in _tableData
                                                          where
                                                              _frms.Field<int>("surfaceFieldID") == _fieldRecId
                                                          select _frms).ToList())
                            {
                                // An empty stored value leaves the box unchecked; any other value
                                // that is not "True" or "False" throws here.
                                if (_dataRow["surfaceFieldValueBool"].ToString() != "")
                                    _checkbox.Checked = bool.Parse(_dataRow["surfaceFieldValueBool"].ToString());
                                break;
                            }
                        }

                        _checkbox.Enabled = _enabled;

                        // Only a checked box records its group.
                        if (_checkbox.Checked)
                            if (expandAccordian.Contains("|" + _parentId + "|") == false)
                                expandAccordian = expandAccordian + "|" + _parentId + "|";
                    }
                }

                // Radio lists. Items come from a custom query or are already present, and the
                // stored selection is applied. The injury-on-duty list also shows or hides two
                // patient groups, and the reason box follows the selected lookup.
                foreach (DataRow _radioRow in (from _frms in _table.AsEnumerable()
                                               where
                                                   _frms.Field<int>("surfaceFieldTypeId") == ((int)pNums.FieldType.RadioButtonList)
                                               select _frms).ToList())
                {
                    int _fieldRecId = 0;

                    bool _isCustomSource = false,
                        _controlled = false,
                        _readOnly = false,
                        _required = false,
                        _cloneable = false;

                    bool.TryParse(_radioRow["isCustomSource"].ToString(), out _isCustomSource);
                    bool.TryParse(_radioRow["isControlled"].ToString(), out _controlled);
                    bool.TryParse(_radioRow["isReadOnly"].ToString(), out _readOnly);
                    // required only decides whether the reason validator is enabled.
                    bool.TryParse(_radioRow["required"].ToString(), out _required);
                    bool.TryParse(_radioRow["isCloneable"].ToString(), out _cloneable);

                    // only set the values of controlled fields if the item is new
                    var _enabled = !_readOnly && (!_controlled);
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (_controlled == false) _enabled = true;
                    }

                    _fieldRecId = int.Parse(_radioRow["recId"].ToString());
                    int _parentId = int.Parse(_radioRow["parentId"].ToString());
                    var _surfaceFieldName = _radioRow["surfaceFieldName"].ToString();

                    var _relationalObject = _radioRow["relationalObject"].ToString();
                    var _relationalFields = _radioRow["relationalFields"].ToString();
                    var _relationalValues = _radioRow["relationalValues"].ToString();
                    var _relationalOrderBy = _radioRow["relationalOrderBy"].ToString();
                    var _relationalWhere = _radioRow["relationalWhere"].ToString();

                    int _lookupCategory = 0;
                    int.TryParse(_radioRow["lookupCategory"].ToString(), out _lookupCategory);

                    RadioButtonList _radiolist = (RadioButtonList)this.pnlSurfaceForm.FindControl(_surfaceFieldName);
                    TextBox _textboxReason = (TextBox)this.pnlSurfaceForm.FindControl("reason" + _surfaceFieldName);
                    RequiredFieldValidator _requiredReason = (RequiredFieldValidator)this.pnlSurfaceForm.FindControl("req" + _surfaceFieldName);

                    if (_radiolist != null)
                    {
                        // Same query assembly as custom-source pick lists, but no placeholder item
                        // is added.
                        if (_isCustomSource)
                        {
                            if (_relationalObject != string.Empty)
                            {
                                // build the field name
                                string _fields = string.Empty;
                                string[] _relFields = _relationalFields.Split(char.Parse(","));
                                for (var i = 0; i < _relFields.Length; i++)
                                {
                                    var _relField = _relFields[i];

                                    if (_fields == string.Empty)
                                        _fields = _relField;
                                    else
                                        _fields = _fields + " + ' ' + " + _relField;
                                }

                                // build the query
                                var _qry = "Select " + _relationalValues + ", " + _fields + " AS Display " +
                                           "FROM " + _relationalObject + " ";

                                if (_relationalWhere != string.Empty)
                                    _qry = _qry + "WHERE " + _relationalWhere + " ";

                                if (_relationalOrderBy != string.Empty)
                                    _qry = _qry + "ORDER By " + _relationalOrderBy + " ";

                                // get our data table
                                DataTable _dt = xData.GetCustomTypedTable(_qry);

                                _radiolist.DataSource = _dt;
                                _radiolist.DataTextField = "Display";
                                _radiolist.DataValueField = _relationalValues;
                                _radiolist.DataBind();
                            }
                        }
                        else
                        {
                            // Lookup-based lists drop their selection. The reason box is emptied,
                            // disabled, and shown only when the field's lookup category has a
                            // lookup that wants a reason.
                            _radiolist.SelectedIndex = -1;
                            if (_textboxReason != null)
                            {
                                _textboxReason.Text = "";
                                _textboxReason.Enabled = false;

                                var _visiable = false;
                                // read the lookup for reason control
                                foreach (oSurfaceLookup _lookUp in
                                    xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup),
                                     "categoryId,wantsReason", _lookupCategory.ToString() + ",1"))
                                {
                                    _visiable = true;
                                }
                                _textboxReason.Visible = _visiable;
                            }
                        }

                        if ((IsClone == false) || (IsClone == true && _cloneable == true))
                        {
                            // Every stored row is applied, so with several rows the last matching
                            // selection remains.
                            var _queryData = _tableData.Where(_frms => _frms.Field<int>("surfaceFieldID") == _fieldRecId);
                            if (_queryData.Count() > 0)
                                foreach (DataRow _dataRow in _queryData.ToList())
                                {
                                    var _value = _dataRow["surfaceFieldValueChar"].ToString();
                                    // related to pharma dependant on action source
                                    var _lookupId = 0;
                                    // The lookup id is read for both kinds of list: lookup lists
                                    // match on it, and it also drives the reason lookup below.
                                    int.TryParse(_dataRow["surfaceFieldLookupID"].ToString(), out _lookupId);

                                    // Custom-source radio lists are matched on the stored char
                                    // value, and lookup-based ones on the stored lookup id, each
                                    // only when that item exists.
                                    if (_isCustomSource)
                                    {
                                        if (_radiolist.Items.FindByValue(_value) != null)
                                            _radiolist.SelectedValue = _value;
                                    }
                                    else
                                    {
                                        if (_radiolist.Items.FindByValue(_lookupId.ToString()) != null)
                                            _radiolist.SelectedValue = _lookupId.ToString();
                                    }

                                    // I.D is what it shows on surfaces with surfaceFieldName
                                    if (_radiolist.ID == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryOnDuty")
                                    {
                                        // inside the if because fails otherwise - when content not placed in listing page
                                        var _ctrl = this.pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty");
                                        // The employer-details group shows only when Yes is
                                        // selected, and the medical-aid group shows in every other
                                        // case, including no selection.
                                        if (_ctrl != null) _ctrl.Visible = _radiolist.SelectedItem != null && _radiolist.SelectedItem.Text == "Yes"; 
                                        var _ctrl2 = this.pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable");
                                        if (_ctrl2 != null) _ctrl2.Visible = _radiolist.SelectedItem == null || _radiolist.SelectedItem.Text != "Yes"; 
                                        var _ctrlUp = (UpdatePanel)this.pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty");
                                        // UpdatePanel.Update makes each panel re-render during a
                                        // partial postback, so the visibility change reaches the
                                        // page.
                                        if (_ctrlUp != null) _ctrlUp.Update();
                                        var _ctrlUp2 = (UpdatePanel)this.pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable");
                                        if (_ctrlUp2 != null) _ctrlUp2.Update();
                                    }

                                    // The reason box is refilled with the stored char value. Its
                                    // visibility comes from the category of the selected lookup,
                                    // not the field's lookupCategory, and it is editable only when
                                    // that lookup wants a reason. The validator is then bound to
                                    // it and enabled only for required fields. When no lookup
                                    // matches the stored id, the text stays and visibility is not
                                    // changed.
                                    if (_textboxReason != null)
                                    {
                                        // clear it here no mater what
                                        _textboxReason.Text = "";

                                        _textboxReason.Text = _value;

                                        // read the lookup for the picklist value
                                        foreach (oSurfaceLookup _lookUp in
                                            xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup),
                                            "recId", _lookupId.ToString()))
                                        {
                                            // read the lookup for reason control
                                            ArrayList _reasonLookups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup),
                                                 "categoryId,wantsReason", _lookUp.categoryId.ToString() + ",1");

                                            if (_reasonLookups != null && _reasonLookups.Count > 0)
                                            {
                                                _textboxReason.Visible = true;

                                                if (_lookUp.wantsReason)
                                                {
                                                    _textboxReason.Enabled = true;
                                                    if (_requiredReason != null)
                                                    {
                                                        if (_required)
                                                        {
                                                            _requiredReason.ControlToValidate = _textboxReason.ID;
                                                            _requiredReason.Enabled = true;
                                                        }
                                                        else
                                                            _requiredReason.Enabled = false;
                                                    }
                                                }
                                                else
                                                {
                                                    _textboxReason.Enabled = false;
                                                }
                                            }
                                            else
                                                _textboxReason.Visible = false;
                                        }
                                    }
                                }
                            else
                            {
                                // I.D is what it shows on surfaces with surfaceFieldName
                                if (_radiolist.ID == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryOnDuty")
                                {
                                    // inside the if because fails otherwise - when content not placed in listing page
                                    var _ctrl = this.pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty");
                                    // Without stored data the injury-on-duty list has no
                                    // selection, so the employer group is hidden and the
                                    // medical-aid group shown.
                                    if (_ctrl != null) _ctrl.Visible = false;
                                    var _ctrl2 = this.pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable");
                                    if (_ctrl2 != null) _ctrl2.Visible = true; 
                                    var _ctrlUp = (UpdatePanel)this.pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty");
                                    if (_ctrlUp != null) _ctrlUp.Update();
                                    var _ctrlUp2 = (UpdatePanel)this.pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable");
                                    if (_ctrlUp2 != null) _ctrlUp2.Update();
                                }
                            }
                        }

                        // then check for toggle view
                        if (_radiolist.AutoPostBack)
                            SetToggleViewActionVisibilityRadioButtonList(_radiolist);

                        // Enabled is applied after toggle-view processing, and a disabled list
                        // also disables its reason box.
                        _radiolist.Enabled = _enabled;

                        if (_textboxReason != null)
                        {
                            if (_radiolist.Enabled == false)
                                _textboxReason.Enabled = false;
                        }

                        // Radio lists get no placeholder item in this method, so any selected item
                        // records the group.
                        if (_radiolist.SelectedItem != null)
                            if (expandAccordian.Contains("|" + _parentId + "|") == false)
                                expandAccordian = expandAccordian + "|" + _parentId + "|";
                    }
                }

                // Captured-audio fields show their stored char value, with the last stored row
                // winning; there is no clone check in this loop.
                foreach (DataRow _capRow in (from _frms in _table.AsEnumerable()
                                             where
                                                 _frms.Field<int>("surfaceFieldTypeId") == ((int)pNums.FieldType.CapturedAudio)
                                             select _frms).ToList())
                {
                    int _fieldRecId = 0;

                    bool _controlled = false,
                       _readOnly = false,
                       _required = false;

                    bool.TryParse(_capRow["isControlled"].ToString(), out _controlled);
                    bool.TryParse(_capRow["isReadOnly"].ToString(), out _readOnly);
                    bool.TryParse(_capRow["required"].ToString(), out _required);

                    // only set the values of controlled fields if the item is new
                    var _enabled = !_readOnly && (!_controlled);
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (_controlled == false) _enabled = true;
                    }

                    _fieldRecId = int.Parse(_capRow["recId"].ToString());
                    int _parentId = int.Parse(_capRow["parentId"].ToString());
                    var _surfaceFieldName = _capRow["surfaceFieldName"].ToString();

                    TextBox _textbox = (TextBox)this.pnlSurfaceForm.FindControl(_surfaceFieldName);

                    if (_textbox != null)
                    {
                        _textbox.Text = "";

                        var _queryData = from _frms in _tableData
                                         where
                                             _frms.Field<int>("surfaceFieldID") == _fieldRecId
                                         select _frms;

                        if (_queryData.Count() > 0)
                        {
                            foreach (DataRow _dataRow in _queryData.ToList())
                            {
                                _textbox.Text = _dataRow["surfaceFieldValueChar"].ToString();
                            }
                        }

                        _textbox.Enabled = _enabled;

                        if (_textbox.Text != "" && expandAccordian.Contains("|" + _parentId + "|") == false)
                            expandAccordian = expandAccordian + "|" + _parentId + "|";
                    }
                }

                // Calculated fields. Lookup formulas are recomputed from their source field and
                // Aggregation sums are queried, while other values come from storage or an age.
                // System-generated codes are fetched when the box is empty, and Other actions are
                // replaced by a sum.
                foreach (DataRow _calculatedRow in (from _frms in _table.AsEnumerable()
                                                    where
                                                        _frms.Field<int>("surfaceFieldTypeId") == ((int)pNums.FieldType.CalculatedField)
                                                    select _frms).ToList())
                {
                    int _fieldRecId = 0;

                    bool _controlled = false,
                        _readOnly = false,
                        _required = false,
                        _cloneable = false;

                    bool.TryParse(_calculatedRow["isControlled"].ToString(), out _controlled);
                    bool.TryParse(_calculatedRow["isReadOnly"].ToString(), out _readOnly);
                    bool.TryParse(_calculatedRow["required"].ToString(), out _required);
                    bool.TryParse(_calculatedRow["isCloneable"].ToString(), out _cloneable);

                    // only set the values of controlled fields if the item is new
                    var _enabled = !_readOnly && (!_controlled);
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (_controlled == false) _enabled = true;
                    }

                    _fieldRecId = int.Parse(_calculatedRow["recId"].ToString());
                    int _parentId = int.Parse(_calculatedRow["parentId"].ToString());
                    int _surfaceId = int.Parse(_calculatedRow["surfaceId"].ToString());
                    var _surfaceFieldName = _calculatedRow["surfaceFieldName"].ToString();

                    var _controlledValue = _calculatedRow["controlledValue"].ToString();

                    // 1 => Action Type: Formula
                    int _actionType = 0;
                    int.TryParse(_calculatedRow["actionType"].ToString(), out _actionType);

                    int _action = 0;
                    int.TryParse(_calculatedRow["action"].ToString(), out _action);

                    int _aggregationActionSource = 0;
                    int.TryParse(_calculatedRow["actionSource"].ToString(), out _aggregationActionSource);

                    var _actionValue = _calculatedRow["actionValue"].ToString();

                    TextBox _textbox = (TextBox)this.pnlSurfaceForm.FindControl(_surfaceFieldName);
                    if (_textbox != null)
                    {
                        _textbox.Text = "";

                        // Same source lookup as in the label loop: the source field's stored
                        // value, read by its type, is passed to CalculateLookup with this field's
                        // row. A non-numeric source leaves the box empty.
                        if (_actionType == (int)pNums.SurfaceActionType.Formula &&
                            _action == _lookupAction.recId)
                        {
                            decimal _calculatedValue = 0;
                            bool _calculate = false;

                            foreach (DataRow _dataRow in (from _frms in _table.AsEnumerable()
                                                          where
                                                              _frms.Field<int>("recId") == _aggregationActionSource
                                                          select _frms).ToList())
                            {
                                int _sourceRecId = int.Parse(_dataRow["recId"].ToString());
                                int _surfaceFieldTypeId = int.Parse(_dataRow["surfaceFieldTypeId"].ToString());

                                var _sourceData = from _frms in _tableData
                                                  where
                                                      _frms.Field<int>("surfaceFieldID") == _sourceRecId
                                                  select _frms;

                                // If the source field has several stored rows, the last one
                                // decides the value.
                                if (_sourceData.Count() > 0)
                                    foreach (DataRow _srow in _sourceData.ToList())
                                    {
                                        int _numberValue = 0;
                                        int.TryParse(_srow["surfaceFieldValueNum"].ToString(), out _numberValue);
                                        decimal _decimalValue = 0;
                                        decimal.TryParse(_srow["surfaceFieldValueDecimal"].ToString(), out _decimalValue);
                                        var _stringValue = _srow["surfaceFieldValueChar"].ToString();

                                        if (_surfaceFieldTypeId == (int)pNums.FieldType.NumberTextBox)
                                            _calculate = decimal.TryParse(_numberValue.ToString(), out _calculatedValue);
                                        else if (_surfaceFieldTypeId == (int)pNums.FieldType.DecimalBox)
                                        {
                                            _calculate = true;
                                            _calculatedValue = _decimalValue;
                                        }
                                        else
                                            _calculate = decimal.TryParse(_stringValue, out _calculatedValue);
                                    }
                            }
                            if (_calculate)
                                _textbox.Text = CalculateLookup(_calculatedRow, _calculatedValue);
                        }
                        else if (_actionType == (int)pNums.SurfaceActionType.Aggregation && _action == _sumAggAction.recId)
                        {
                            int _sourceLookup = 0;
                            if (int.TryParse(_actionValue, out _sourceLookup))
                            {
                                // The sum covers the lookup id in actionValue, the actionSource
                                // field and the current item; a non-integer actionValue leaves the
                                // box empty.
                                decimal _sum = xData.GetSurfaceAggregationSum(_sourceLookup,
                                    _aggregationActionSource, _surfaceItem.recId);

                                _textbox.Text = utils.returnFormattedDecimal(_sum.ToString());
                            }
                        }
                        else
                            if ((IsClone == false) || (IsClone == true && _cloneable == true))
                            {
                                var _queryData = from _frms in _tableData
                                                 where
                                                     _frms.Field<int>("surfaceFieldID") == _fieldRecId
                                                 select _frms;

                                if (_queryData.Count() > 0)
                                    foreach (DataRow _dataRow in _queryData.ToList())
                                    {
                                        var _stringValue = _dataRow["surfaceFieldValueChar"].ToString();
                                        decimal _decimalValue = 0;
                                        decimal.TryParse(_dataRow["surfaceFieldValueDecimal"].ToString(), out _decimalValue);
                                        // int.Parse throws if the stored row has no item id,
                                        // ending population through the catch.
                                        var _itemId = int.Parse(_dataRow["surfaceItemId"].ToString());

                                        // Divide results are shown as stored in the char column
                                        // rather than recomputed.
                                        if (_actionType == (int)pNums.SurfaceActionType.Formula && _action == _divideAction.recId)
                                        {
                                            _textbox.Text = _stringValue;
                                        }
                                        // we might just need an age
                                        else if (_actionType == (int)pNums.SurfaceActionType.Formula && _action != _divideAction.recId)
                                        {
                                            // Only the first action record is checked. For Age,
                                            // the first stored date of the source field on the
                                            // same surface and item gives whole years up to now;
                                            // without a date the box is left as it was.
                                            foreach (oSurfaceAction _action2 in
                                                xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction),
                                                "recId", _action.ToString()))
                                            {
                                                if (_action2.action == "Age")
                                                {
                                                    DateTime? _dateVal = null;
                                                    foreach (oSurfaceFieldData _sfdSource in
                                                        xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData),
                                                        "surfaceId,surfaceItemId,surfaceFieldID",
                                                        _surfaceId + "," + _itemId + "," + _aggregationActionSource))
                                                    {
                                                        _dateVal = _sfdSource.surfaceFieldValueDate;
                                                        break;
                                                    }
                                                    if (_dateVal != null)
                                                    {
                                                        _textbox.Text = utils.FormatAge(Convert.ToDateTime(_dateVal), DateTime.Now).years.ToString();
                                                        _textbox.Enabled = false;
                                                    }
                                                }
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            // we have a value here that is set by the surface item code
                                            // so this calc field wasn't relied on as part of a formula field
                                            if (_decimalValue != 0)
                                                _textbox.Text = utils.returnFormattedDecimal(Convert.ToString(_decimalValue));
                                            // The char value overrides the formatted decimal, so a
                                            // row holding both shows the char text. A zero decimal
                                            // with empty text leaves the box empty.
                                            if (_stringValue != string.Empty)
                                                _textbox.Text = _stringValue;
                                        }
                                    }
                            }

                        // we need to get the surfaceitem code without it being saved to get a perfect fit
                        // for the next surfaceitem code
                        if (_actionType == (int)pNums.SurfaceActionType.SystemGenerated && _textbox.Text == "")
                        {
                            // A system-generated field that is still empty asks the procedure for
                            // the next code for the session user, using user id 0 without a
                            // session. The first column of the first row is read as a string.
                            int _userId = 0;
                            if (utils.verifySession("user"))
                                _userId = ((oUser)Session["user"]).recId;

                            List<oDynamicParam> _params = new List<oDynamicParam>();

                            oDynamicParam _param = new oDynamicParam();
                            _param.paramDisplayName = "userId";
                            _param.paramObject = _userId;
                            _params.Add(_param);

                            var _codeTable = xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId", _params);

                            if (_codeTable.Rows.Count > 0)
                            {
                                _textbox.Text = _codeTable.Rows[0].Field<string>(0);
                                // A result of -1, like an empty result table, is shown as an empty
                                // box.
                                if (_textbox.Text == "-1")
                                    _textbox.Text = "";
                            }
                            else
                                _textbox.Text = "";
                        }

                        // Any Other action replaces the text with the aggregation sum for
                        // actionValue on this item, overriding everything set above.
                        if (_actionType == (int)pNums.SurfaceActionType.Other)
                        {
                            decimal _sum = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, _actionValue);
                            _textbox.Text = utils.returnFormattedDecimal(_sum.ToString());
                        }

                        if (_actionType == (int)pNums.SurfaceActionType.Other)
                        {
                            decimal _diff = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, _actionValue);
                            _textbox.Text = utils.returnFormattedDecimal(_diff.ToString());
                        }

                        // Divide, Lookup, Aggregation sum and all Other fields are disabled here;
                        // the rest follow _enabled.
                        if (_actionType == (int)pNums.SurfaceActionType.Formula && _action == _divideAction.recId ||
                            _actionType == (int)pNums.SurfaceActionType.Formula && _action == _lookupAction.recId ||
                            _actionType == (int)pNums.SurfaceActionType.Aggregation && _action == _sumAggAction.recId ||
                            _actionType == (int)pNums.SurfaceActionType.Other)
                            _textbox.Enabled = false;
                        else
                            _textbox.Enabled = _enabled;

                        if (_textbox.Text != "" && expandAccordian.Contains("|" + _parentId + "|") == false)
                            expandAccordian = expandAccordian + "|" + _parentId + "|";
                    }
                }

                // Address fields are split over numbered part controls named with the field name
                // followed by 1, 2, 3 and so on.
                foreach (DataRow _addrRow in (from _frms in _table.AsEnumerable()
                                              where
                                                  _frms.Field<int>("surfaceFieldTypeId") == ((int)pNums.FieldType.AddressField)
                                              select _frms).ToList())
                {
                    int _fieldRecId = 0;

                    bool _controlled = false,
                        _readOnly = false,
                        _required = false,
                        _cloneable = false;

                    bool.TryParse(_addrRow["isControlled"].ToString(), out _controlled);
                    bool.TryParse(_addrRow["isReadOnly"].ToString(), out _readOnly);
                    bool.TryParse(_addrRow["required"].ToString(), out _required);
                    bool.TryParse(_addrRow["isCloneable"].ToString(), out _cloneable);


                    // only set the values of controlled fields if the item is new
                    var _enabled = !_readOnly && (!_controlled);
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (_controlled == false) _enabled = true;
                    }

                    _fieldRecId = int.Parse(_addrRow["recId"].ToString());
                    int _parentId = int.Parse(_addrRow["parentId"].ToString());
                    int _surfaceId = int.Parse(_addrRow["surfaceId"].ToString());
                    var _surfaceFieldName = _addrRow["surfaceFieldName"].ToString();

                    // clear the address parts until no further part is found
                    bool _modified = false;
                    // The loop clears parts 1, 2, 3 in turn and stops at the first index with no
                    // control, or after 50. For example, with parts 1 to 5 present, indexes 1 to 5
                    // are cleared and index 6 ends the loop. For STUD-1, part 2 is a dropdown
                    // named with a dd suffix and part 4 gets fixed text and is disabled.
                    int i = 0;
                    do
                    {
                        _modified = false;
                        i++;

                        // this is for the dropdownlist suburb for STUD-1
                        // field2dd is the suburb
                        if (i == 2 && o_setup.code == "STUD-1")
                        {
                            DropDownList _tempD = (DropDownList)this.pnlSurfaceForm.FindControl(
                                _surfaceFieldName + i.ToString() + "dd");

                            if (_tempD != null)
                            {
                                _modified = true;

                                // SuburbTable supplies both value and text from its display
                                // column, so a stored suburb is matched by its text.
                                _tempD.DataSource = SuburbTable;
                                _tempD.DataValueField = "display";
                                _tempD.DataTextField = "display";
                                _tempD.DataBind();

                                _tempD.Items.Insert(0, new ListItem("Select", "0"));
                                _tempD.SelectedIndex = 0;
                            }
                        }
                        else
                        {
                            // Any other part index is a TextBox named with the field name plus the
                            // index; when none exists the loop ends.
                            TextBox _textbox = (TextBox)this.pnlSurfaceForm.FindControl(_surfaceFieldName + i.ToString());
                            if (_textbox != null)
                            {
                                _textbox.Text = "";
                                _modified = true;

                                // this is for the county field for STUD-1
                                if (i == 4 && o_setup.code == "STUD-1")
                                {
                                    _textbox.Text = "Western Cape";
                                    _textbox.Enabled = false;
                                }
                            }
                        }
                    } while (_modified && i < 50);

                    if ((IsClone == false) || (IsClone == true && _cloneable == true))
                    {
                        var _queryData = from _frms in _tableData
                                         where
                                             _frms.Field<int>("surfaceFieldID") == _fieldRecId
                                         select _frms;

                        if (_queryData.Count() > 0)
                            foreach (DataRow _dataRow in _queryData.ToList())
                            {
                                var _value = _dataRow["surfaceFieldValueChar"].ToString();
                                var _i = 0;

                                // Stored parts are separated by "~|~", and each carries a
                                // three-character prefix: the character at index 1 must equal the
                                // part's position, and the text starts at index 3. Only positions
                                // 1 to 9 can match, and a part whose marker differs is skipped. A
                                // non-empty part too short for these positions makes Substring
                                // throw into the catch.
                                string[] _parts = _value.Split(new string[] { "~|~" }, StringSplitOptions.None);
                                for (var f = 0; f < _parts.Length; f++)
                                {
                                    var _part = _parts[f];
                                    _i = _i + 1;

                                    // for STUD1
                                    if (_i == 2 && o_setup.code == "STUD-1")
                                    {
                                        // For STUD-1, part 2 rebuilds the suburb dropdown from
                                        // scratch: it is cleared, bound only when SuburbTable has
                                        // rows, and given the Select placeholder.
                                        DropDownList _tempD = (DropDownList)this.pnlSurfaceForm.FindControl(
                                        _surfaceFieldName + _i.ToString() + "dd");

                                        if (_tempD != null)
                                        {
                                            _tempD.Items.Clear();

                                            if (SuburbTable.Rows.Count > 0)
                                            {
                                                _tempD.DataSource = SuburbTable;
                                                _tempD.DataValueField = "display";
                                                _tempD.DataTextField = "display";
                                                _tempD.DataBind();
                                            }

                                            _tempD.Items.Insert(0, new ListItem("Select", "0"));
                                            _tempD.SelectedIndex = 0;

                                            // The dropdown value is taken from index 3 onward
                                            // without checking the position marker. A value not in
                                            // the table keeps the Select placeholder.
                                            if (_part != string.Empty)
                                                if (_tempD.Items.FindByValue(_part.Substring(3)) != null)
                                                    _tempD.SelectedValue = _part.Substring(3);
                                        }
                                    }
                                    else
                                    {
                                        TextBox _tempT = (TextBox)this.pnlSurfaceForm.FindControl(_surfaceFieldName + _i.ToString());

                                        if (_tempT != null)
                                        {
                                            if (_part != string.Empty)
                                            {
                                                if (_part.Substring(1, 1) == _i.ToString())
                                                {
                                                    // A matched part applies _enabled to its box. Boxes
                                                    // whose part is empty or unmatched keep their
                                                    // earlier enabled state.
                                                    _tempT.Enabled = _enabled;

                                                    _tempT.Text = _part.Substring(3);

                                                    // for STUD1
                                                    if (_i == 4 && o_setup.code == "STUD-1")
                                                    {
                                                        // For STUD-1 the fixed text replaces whatever was
                                                        // stored for part 4, and the box stays disabled.
                                                        _tempT.Text = "Western Cape";
                                                        _tempT.Enabled = false;
                                                    }

                                                    // Only textbox parts with text record the group; the
                                                    // suburb dropdown never does.
                                                    if (_tempT.Text != "" && expandAccordian.Contains("|" + _parentId + "|") == false)
                                                        expandAccordian = expandAccordian + "|" + _parentId + "|";
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                    }
                }

                // Checkbox lists are read from the same "~|~" entry format as in the label loop in
                // both views. Only the way items are found and reasons are shown differs.
                foreach (DataRow _checkListRow in (from _frms in _table.AsEnumerable()
                                                   where
                                                       _frms.Field<int>("surfaceFieldTypeId") == ((int)pNums.FieldType.CheckBoxList)
                                                   select _frms).ToList())
                {
                    int _fieldRecId = 0;

                    bool _controlled = false,
                        _readOnly = false,
                        _required = false,
                        _cloneable = false;

                    bool.TryParse(_checkListRow["isControlled"].ToString(), out _controlled);
                    bool.TryParse(_checkListRow["isReadOnly"].ToString(), out _readOnly);
                    bool.TryParse(_checkListRow["required"].ToString(), out _required);
                    bool.TryParse(_checkListRow["isCloneable"].ToString(), out _cloneable);

                    bool _alternative = false;
                    bool.TryParse(_checkListRow["alternateView"].ToString(), out _alternative);

                    // only set the values of controlled fields if the item is new
                    var _enabled = !_readOnly && (!_controlled);
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (_controlled == false) _enabled = true;
                    }

                    _fieldRecId = int.Parse(_checkListRow["recId"].ToString());
                    int _parentId = int.Parse(_checkListRow["parentId"].ToString());
                    int _surfaceId = int.Parse(_checkListRow["surfaceId"].ToString());
                    var _surfaceFieldName = _checkListRow["surfaceFieldName"].ToString();

                    if (_alternative)
                    {
                        // the alternate view is a plain checkbox list
                        CheckBoxList _checkList = (CheckBoxList)this.pnlSurfaceForm.FindControl(_surfaceFieldName);
                        if (_checkList != null)
                        {
                            // SelectedIndex -1 clears every selection before the stored entries
                            // are reapplied.
                            _checkList.SelectedIndex = -1;

                            if ((IsClone == false) || (IsClone == true && _cloneable == true))
                            {
                                var _queryData = from _frms in _tableData
                                                 where
                                                     _frms.Field<int>("surfaceFieldID") == _fieldRecId
                                                 select _frms;

                                if (_queryData.Count() > 0)
                                    foreach (DataRow _dataRow in _queryData.ToList())
                                    {
                                        // The text after "~R~" is dropped in this view. All stored
                                        // rows add to the selection, and ids not among the items
                                        // are ignored.
                                        var _selectedIndices = _dataRow["surfaceFieldValueChar"].ToString().Split(new string[] { "~|~" }, StringSplitOptions.None);
                                        for (var _i = 0; _i < _selectedIndices.Length; _i++)
                                        {
                                            var _listValue = _selectedIndices[_i];
                                            var _selectValue = "";

                                            if (_listValue.IndexOf("~R~") >= 0)
                                                _selectValue = _listValue.Substring(0, _listValue.IndexOf("~R~"));
                                            else
                                                _selectValue = _listValue;

                                            if (_checkList.Items.FindByValue(_selectValue) != null)
                                                _checkList.Items.FindByValue(_selectValue).Selected = true;
                                        }
                                    }
                            }

                            _checkList.Enabled = _enabled;

                            if (_checkList.Items.GetSelectedItems().Count() > 0 && expandAccordian.Contains("|" + _parentId + "|") == false)
                                expandAccordian = expandAccordian + "|" + _parentId + "|";
                        }
                    }
                    else
                    {
                        // each option is a checkbox with an optional reason textbox
                        Panel _checkPanel = (Panel)this.pnlSurfaceForm.FindControl(_surfaceFieldName);
                        if (_checkPanel != null)
                        {
                            // Each direct child of the panel whose first control is exactly a
                            // CheckBox is reset: unchecked, and its reason box, found by the
                            // checkbox ID plus Text, emptied and disabled. The GetType comparison
                            // excludes subclasses of CheckBox.
                            foreach (Control _ctrl in _checkPanel.Controls)
                            {
                                if (_ctrl != null && _ctrl.Controls.Count > 0)
                                {
                                    Control _firstControl = _ctrl.Controls[0];
                                    if (_firstControl.GetType() == typeof(CheckBox))
                                    {
                                        CheckBox _checkbox = (CheckBox)_firstControl;
                                        _checkbox.Checked = false;

                                        TextBox _reason = (TextBox)_ctrl.FindControl(_checkbox.ID + "Text");
                                        if (_reason != null)
                                        {
                                            _reason.Text = "";
                                            _reason.Enabled = false;
                                        }
                                    }
                                }
                            }

                            if ((IsClone == false) || (IsClone == true && _cloneable == true))
                            {
                                var _queryData = from _frms in _tableData
                                                 where
                                                     _frms.Field<int>("surfaceFieldID") == _fieldRecId
                                                 select _frms;

                                if (_queryData.Count() > 0)
                                    foreach (DataRow _dataRow in _queryData.ToList())
                                    {
                                        var _selectedIndices = _dataRow["surfaceFieldValueChar"].ToString().Split(new string[] { "~|~" }, StringSplitOptions.None);
                                        for (var _i = 0; _i < _selectedIndices.Length; _i++)
                                        {
                                            var _listValue = _selectedIndices[_i];
                                            var _selectValue = "";
                                            var _reasonValue = "";

                                            if (_listValue.IndexOf("~R~") >= 0)
                                            {
                                                _selectValue = _listValue.Substring(0, _listValue.IndexOf("~R~"));
                                                _reasonValue = _listValue.Substring(_listValue.IndexOf("~R~") + 3);
                                            }
                                            else
                                                _selectValue = _listValue;

                                            // Each entry's id selects the checkbox named with the
                                            // field name, an underscore and the id, searched
                                            // inside each child. Its reason box gets the text
                                            // after "~R~" and is enabled. For example "5~R~note"
                                            // checks the box ending in _5 and writes note into its
                                            // reason box; a checked box also records the group.
                                            foreach (Control _ctrl in _checkPanel.Controls)
                                            {
                                                CheckBox _checkbox = (CheckBox)_ctrl.FindControl(_surfaceFieldName + "_" + _selectValue);
                                                if (_checkbox != null)
                                                {
                                                    _checkbox.Checked = true;

                                                    // The reason box is looked up beside the checkbox,
                                                    // in the checkbox's own parent.
                                                    TextBox _reason = (TextBox)_checkbox.Parent.FindControl(_checkbox.ID + "Text");
                                                    if (_reason != null)
                                                    {
                                                        _reason.Text = _reasonValue;
                                                        _reason.Enabled = true;
                                                    }

                                                    if (expandAccordian.Contains("|" + _parentId + "|") == false)
                                                        expandAccordian = expandAccordian + "|" + _parentId + "|";
                                                }
                                            }
                                        }
                                    }
                            }

                            // then check for toggle view
                            foreach (Control _ctrl in _checkPanel.Controls)
                            {
                                // Toggle-view rules are checked only for CheckBoxes that are
                                // direct children of the panel and have AutoPostBack set.
                                if (_ctrl.GetType() == typeof(CheckBox))
                                {
                                    CheckBox _checkbox = (CheckBox)_ctrl;
                                    if (_checkbox.AutoPostBack)
                                        SetToggleViewActionVisibilityCheckboxList(_checkbox);
                                }
                            }

                            // Disabling the panel also renders the checkboxes and reason boxes
                            // inside it as disabled.
                            _checkPanel.Enabled = _enabled;
                        }
                    }
                }

                // relational fields that point at a surface control
                var _relationalRows = from _frms in _table.AsEnumerable()
                                      where
                                          _frms.Field<int>("surfaceFieldTypeId") == ((int)pNums.FieldType.RelationalField)
                                      select _frms;

                // A relational field whose related field, found by the recId in relationalFields,
                // is a SurfaceControl passes both rows to SetSurfaceControlState. SurfaceControl
                // fields themselves follow, with no related field.
                foreach (DataRow _relRow in _relationalRows.ToList())
                {
                    var _relationalFields = _relRow["relationalFields"].ToString();

                    foreach (oSurfaceField _relField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", _relationalFields))
                    {
                        if (_relField.surfaceFieldTypeId == (int)pNums.FieldType.SurfaceControl)
                            SetSurfaceControlState(_surfaceItem, _tableData, _relRow, _relField);
                    }
                }

                foreach (DataRow _controlRow in (from _frms in _table.AsEnumerable()
                                                 where
                                                     _frms.Field<int>("surfaceFieldTypeId") == ((int)pNums.FieldType.SurfaceControl)
                                                 select _frms).ToList())
                {
                    SetSurfaceControlState(_surfaceItem, _tableData, _controlRow, null);
                }

                var _buttonRows = from _frms in _table.AsEnumerable()
                                  where
                                      _frms.Field<int>("surfaceFieldTypeId") == ((int)pNums.FieldType.Button)
                                  select _frms;

                // Only the patient status button is handled. The most recent visit for
                // SurfaceAppItemId, by sign-in date, decides its text and CSS classes. With no
                // visits the button is left unchanged.
                foreach (DataRow _buttonRow in _buttonRows.ToList())
                {
                    var _surfaceFieldName = _buttonRow["surfaceFieldName"].ToString();

                    Button _button = (Button)this.pnlSurfaceForm.FindControl(_surfaceFieldName);
                    if (_button != null && _surfaceFieldName == "PatientProfile_PatientStatus")
                    {
                        // the status follows the latest visit
                        foreach (oMedicalPatientVisitLog _visit in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog),
                            "surfaceItemId", SurfaceAppItemId.ToString(), "signInDate DESC", "pal_", false))
                        {
                            // A sign-out year up to 1900 shows In Progress; a later year shows
                            // Pending.
                            if (_visit.signOutDate.Year <= 1900)
                            {
                                _button.Text = "Status: In Progress";
                                _button.AddCssClass("btn-success");
                                _button.RemoveCssClass("btn-warning");
                                _button.RemoveCssClass("btn-danger");
                            }
                            else
                            {
                                _button.Text = "Status: Pending";
                                _button.AddCssClass("btn-warning");
                                _button.RemoveCssClass("btn-success");
                                _button.RemoveCssClass("btn-danger");
                            }
                            break;
                        }
                    }
                }

                foreach (DataRow _imgRow in (from _frms in _table.AsEnumerable()
                                             where
                                                 _frms.Field<int>("surfaceFieldTypeId") == ((int)pNums.FieldType.Image)
                                             select _frms).ToList())
                {
                    int _fieldRecId = 0;

                    bool _controlled = false,
                        _readOnly = false,
                        _required = false,
                        _cloneable = false;

                    bool.TryParse(_imgRow["isControlled"].ToString(), out _controlled);
                    bool.TryParse(_imgRow["isReadOnly"].ToString(), out _readOnly);
                    bool.TryParse(_imgRow["required"].ToString(), out _required);
                    bool.TryParse(_imgRow["isCloneable"].ToString(), out _cloneable);

                    bool _alternative = false;
                    bool.TryParse(_imgRow["alternateView"].ToString(), out _alternative);

                    _fieldRecId = int.Parse(_imgRow["recId"].ToString());
                    int _parentId = int.Parse(_imgRow["parentId"].ToString());
                    int _surfaceId = int.Parse(_imgRow["surfaceId"].ToString());
                    var _surfaceFieldName = _imgRow["surfaceFieldName"].ToString();

                    // Parent div
                    HtmlGenericControl _imageControl = (HtmlGenericControl)this.pnlSurfaceForm.FindControl(_surfaceFieldName + "Div");
                    if (_imageControl != null)
                    {
                        // Images show the placeholder unless the clone rule allows a stored value.
                        var _imageUrl = "/images/placeholder.png";

                        if ((IsClone == false) || (IsClone == true && _cloneable == true))
                        {
                            var _queryData = from _frms in _tableData
                                             where
                                                 _frms.Field<int>("surfaceFieldID") == _fieldRecId
                                             select _frms;

                            if (_queryData.Count() > 0)
                            foreach (DataRow _dataRow in _queryData.ToList())
                            {
                                // Each stored row overwrites the path, so the last row's file name
                                // is used. The group is recorded whenever a row exists, even when
                                // its name is empty.
                                _imageUrl = "/upload/surface/" + _dataRow["surfaceFieldValueChar"].ToString();

                                if (expandAccordian.Contains("|" + _parentId + "|") == false)
                                    expandAccordian = expandAccordian + "|" + _parentId + "|";
                            }
                        }

                        _imageControl.Style.Add("background-image", "url(" + _imageUrl + ")");
                    }
                }

                // section for bound grids on surfaces
                foreach (DataRow _gridRow in (from _frms in _table.AsEnumerable()
                                              where
                                                  _frms.Field<int>("surfaceFieldTypeId") == ((int)pNums.FieldType.ChildSurface)
                                              select _frms).ToList())
                {
                    // Child-surface fields bind a grid of related child items inside panels named
                    // from the surface id and the field name.
                    bool _controlled = false,
                        _readOnly = false;

                    bool.TryParse(_gridRow["isControlled"].ToString(), out _controlled);
                    bool.TryParse(_gridRow["isReadOnly"].ToString(), out _readOnly);

                    int _surfaceId = int.Parse(_gridRow["surfaceId"].ToString());
                    var _surfaceFieldName = _gridRow["surfaceFieldName"].ToString();

                    var _relationalSurface = _gridRow["relationalSurface"].ToString();
                    var _relationalValues = _gridRow["relationalValues"].ToString();

                    bool _defaultToNull = false;
                    // For grids the defaultToCurrent column is read as a default-to-null flag.
                    bool.TryParse(_gridRow["defaultToCurrent"].ToString(), out _defaultToNull);

                    bool _isComparable = false;
                    bool.TryParse(_gridRow["isComparable"].ToString(), out _isComparable);

                    // the panel that houses the grid and needs to be hidden if the grid is not visible
                    HtmlGenericControl _panel = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("div" + _surfaceFieldName);

                    // the panel that houses the grid
                    System.Web.UI.WebControls.Panel _gridPanel = null;
                    // Grid and compare panels are optional, but the outer div named div plus the
                    // field name must exist for anything in this loop to happen.
                    if (this.pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + _surfaceId.ToString() + "_" + _surfaceFieldName) != null)
                        _gridPanel = (System.Web.UI.WebControls.Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + _surfaceId.ToString() + "_" +
                            _surfaceFieldName);

                    // the panel that houses the compare
                    System.Web.UI.WebControls.Panel _comparePanel = null;
                    if (this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + _surfaceId.ToString() + "_" + _surfaceFieldName) != null)
                        _comparePanel = (System.Web.UI.WebControls.Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + _surfaceId.ToString() + "_" +
                            _surfaceFieldName);

                    if (_panel != null)
                    {
                        DataTable _dt = new DataTable();

                        int _childSurfaceId = 0;
                        oSurface _surface = new oSurface();

                        bool _isPublished = false;

                        // The child surface is the first surface returned for the name in
                        // relationalSurface; without one the grid is left as it is.
                        foreach (oSurface _osurface in xData.GetTypedByCriteriaSpecific(
                            "recId", typeof(oSurface), "name", _relationalSurface, "", "pal_", false))
                        {
                            _childSurfaceId = _osurface.recId;
                            _surface = _osurface;
                            _isPublished = _osurface.isPublished;
                            break;
                        }

                        if (_childSurfaceId > 0)
                        {
                            var _relField = 0;
                            // relationalValues holds the relating field id; a non-numeric value
                            // becomes 0.
                            int.TryParse(_relationalValues, out _relField);

                            // Grid sources are chosen in order. For STUD-1 on Profiles, a
                            // DeviceManagement child grid comes from a procedure keyed by the
                            // current item, and the Mentorship grid on ScholarInformation comes
                            // from its own procedure. Controlled grids use the summarized query,
                            // published child surfaces use published data for the current user,
                            // and the rest use the query data.
                            if (o_setup.code == "STUD-1" &&
                                SurfaceApp.name == "Profiles" &&
                                _surface.name.EndsWith("DeviceManagement"))
                            {
                                List<oDynamicParam> _params = new List<oDynamicParam>();

                                oDynamicParam _param = new oDynamicParam();
                                _param.paramDisplayName = "itemId";
                                _param.paramObject = SurfaceAppItemId;
                                _params.Add(_param);

                                _dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData),
                                    "sp_STUD1_GetDeviceManagerChildData", _params);

                                // The grid panel is disabled so the device rows cannot be edited
                                // from here.
                                if (_gridPanel != null)_gridPanel.Enabled = false;

                            }
                            // For now just show mentorship from ScholarInformation
                            // we don't want to show on profiles
                            else if (o_setup.code == "STUD-1" &&
                                SurfaceApp.name == "ScholarInformation" &&
                                _surface.name.Contains("Mentorship"))
                            {
                                // The Mentorship procedure gets option 2 when the field name
                                // contains MENTEE in any letter case, and 1 otherwise.
                                List<oDynamicParam> _params = new List<oDynamicParam>();

                                oDynamicParam _param = new oDynamicParam();
                                _param.paramDisplayName = "ProfilesItemId";
                                _param.paramObject = SurfaceAppItemId;
                                _params.Add(_param);

                                oDynamicParam _param2 = new oDynamicParam();
                                _param2.paramDisplayName = "option";
                                _param2.paramObject = (_surfaceFieldName.ToUpper().Contains("MENTEE") ? "2" : "1");
                                _params.Add(_param2);

                                _dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetMentorshipChildSurfaceData",
                                    _params);
                            }
                            else if (_controlled)
                                _dt = xData.GetChildSurfaceQueryDataSummarized(_childSurfaceId, SurfaceAppItemId, _relField);
                            else
                            {
                                // we need to get published data, otherwise standard code sample will be displayed
                                if (_isPublished)
                                    _dt = xData.GetChildPublishedSurfaceData(_childSurfaceId, SurfaceAppItemId,
                                    user.recId, _relField);
                                else
                                {
                                    //get the child surface data
                                    _dt = xData.GetChildSurfaceQueryData(_childSurfaceId, SurfaceAppItemId, _relField);
                                }

                                // do we want to default this grid to null if no child data row exists
                                if ((_dt.Rows.Count == 0 && _defaultToNull) || (SurfaceAppItemId == 0 && _defaultToNull && _dt.Rows.Count > 0))
                                {
                                    // With the default-to-null flag set and no child rows, the
                                    // grid is reloaded with item 0 and field 0 from published or
                                    // query data, as before. When rows already exist, nothing is
                                    // reloaded.
                                    if (_dt.Rows.Count == 0)
                                    {
                                        if (_isPublished)
                                            _dt = xData.GetChildPublishedSurfaceData(_childSurfaceId,
                                            0,
                                            user.recId, 0);
                                        else
                                            _dt = xData.GetChildSurfaceQueryData(_childSurfaceId, 0, 0);
                                    }
                                }
                            }

                            if (_gridPanel != null)
                            {
                                Repeater _gridRepeater = null;
                                // Each Repeater directly inside the grid panel gets SetAggregates
                                // run on the same table just before it is bound. The childButtons
                                // session entry is disposed after each bind.
                                foreach (Control _ctrl in _gridPanel.Controls)
                                {
                                    if (_ctrl.GetType() == typeof(Repeater))
                                    {
                                        _gridRepeater = (Repeater)_ctrl;

                                        SetAggregates(_dt, _childSurfaceId);

                                        _gridRepeater.DataSource = _dt;
                                        _gridRepeater.DataBind();

                                        utils.disposeSession("childButtons");
                                    }
                                }

                                // A comparable grid with a compare panel shows the compare
                                // dropdowns and hides the grid.
                                if (_isComparable && (_comparePanel != null))
                                {
                                    BindCompareDropdowns(_surface, _surfaceFieldName);
                                    _comparePanel.Visible = true;
                                    _gridPanel.Visible = false;
                                }
                                else if (_gridRepeater != null && _gridRepeater.Items.Count > 0)
                                {
                                    // Edit in place applies only when the grid is neither
                                    // read-only nor controlled. If the first grid-options record
                                    // of the child surface allows Detail edits, the first row's
                                    // itemId is opened for editing in the first repeater item.
                                    // Only that first record is examined, because of the break.
                                    if ((_dt.Rows.Count > 0) && (_dt.Columns["itemId"] != null))
                                    {
                                        // open any item that requires edit in place
                                        if ((_readOnly == false) && (_controlled == false))
                                            foreach (oSurfaceGridOptions _surfGridOptions in
                                                xData.GetTypedByCriteriaSpecific(
                                                    "recId",
                                                    typeof(oSurfaceGridOptions),
                                                    "surfaceId",
                                                    _surface.recId.ToString()))
                                            {
                                                if ((_surfGridOptions.allowEdit == true) &&
                                                    (_surfGridOptions.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditType.Detail))
                                                {
                                                    // int.Parse throws if the first row's itemId is
                                                    // empty, ending population through the catch.
                                                    int _childEditItemIdValue = int.Parse(_dt.Rows[0]["itemId"].ToString());
                                                    RepeaterItem _repeaterItem = _gridRepeater.Items[0];
                                                    this.EditChild(_childEditItemIdValue, _repeaterItem, false);
                                                }
                                                break;
                                            }
                                    }
                                }
                            }
                        }
                    }
                }

                // this is to add the attachment rows
                BindSurfaceAttachments(_surfaceItem.recId, false);

                // this is to add the note rows
                BindSurfaceNotes(_surfaceItem.recId, false);

                //set groups in ViewState["ExpandSurfaceGroupAccordianIds"]
                string _expandSurfaceGroupIds = "";
                // Only controlled groups that own at least one field showing a value are listed.
                // For example, with expandAccordian "|12||30|" and controlled group 12 named G,
                // the list becomes togG, and an uncontrolled group 30 is left out.
                foreach (DataRow _groupRow in (from _frms in _table.AsEnumerable()
                                               where
                                                   _frms.Field<int>("surfaceFieldTypeId") == ((int)pNums.FieldType.GroupField)
                                               select _frms).ToList())
                {
                    var _surfaceFieldIsControlled = false;
                    bool.TryParse(_groupRow["isControlled"].ToString(), out _surfaceFieldIsControlled);

                    var _surfaceFieldId = int.Parse(_groupRow["recId"].ToString());
                    var _surfaceFieldName = _groupRow["surfaceFieldName"].ToString();

                    // Group ids are matched as pipe-wrapped tokens, the same form used when they
                    // were recorded.
                    if (_surfaceFieldIsControlled == true &&
                        expandAccordian.Contains("|" + _surfaceFieldId + "|") == true)
                        if (_expandSurfaceGroupIds == string.Empty)
                            _expandSurfaceGroupIds = "tog" + _surfaceFieldName;
                        else
                            _expandSurfaceGroupIds = _expandSurfaceGroupIds + "," + "tog" + _surfaceFieldName;
                }

                //populate viewstate for use in comparing with whats coming from 
                //the surface badge
                this.ViewState["ExpandSurfaceGroupAccordianIds"] = _expandSurfaceGroupIds;

                // On wizard surfaces, an unfinished item seen by a system admin (real or mimicked)
                // or by any GLOB-1 user gets the wizard buttons. Everyone else gets the tabs with
                // the normal or single-save buttons.
                if (SurfaceApp.isWizzard)
                {
                    if (this.SurfaceAppItem != null)
                        wizardCompleted = this.SurfaceAppItem.isWizardCompleted;

                    // only show the wizzard if the item has not been completed
                    // and the user has editing rights
                    if (wizardCompleted == false &&
                        (user.userType == (int)pNums.SystemUserType.SystemAdmin ||
                         user.mimicUserType == (int)pNums.SystemUserType.SystemAdmin ||
                         o_setup.code == "GLOB-1"))
                    {
                        // now get our tabs and add them to our wizzard
                        var _queryData = from _frms in _table.AsEnumerable()
                                         where
                                             _frms.Field<int>("surfaceFieldTypeId") == ((int)pNums.FieldType.Tab)
                                             && _frms.Field<bool>("isActive").Equals(true)
                                             && _frms.Field<int>("parentId").Equals(0)
                                         orderby _frms.Field<int>("sequence")
                                         select _frms;

                        // Active top-level tabs are taken in sequence order. With none, the
                        // buttons are left as they were and SetLastTabUsed is not called.
                        if (_queryData.Count() > 0)
                        {
                            ArrayList oSurfaceFields = utils.ConvertDataTableToList(_queryData.CopyToDataTable(), typeof(oSurfaceField));

                            // The wizard panel replaces both form button panels and the save,
                            // refresh and back links.
                            pnlWizzardButtons.Visible = true;
                            pnlFormButtons.Visible = false;
                            pnlFormButtonsSingleItem.Visible = false;

                            lnkSave.Visible = false;
                            lnkRefresh.Visible = false;
                            lnkBack.Visible = false;

                            // check if there is a data value in the first tab or not
                            // if there is a value, dont go back to the first tab
                            SetLastTabUsed(oSurfaceFields);
                        }
                    }
                    else
                    {
                        // set the tabs as visible but do not return to the first tab
                        var _queryData = from _frms in _table.AsEnumerable()
                                         where
                                             _frms.Field<int>("surfaceFieldTypeId") == ((int)pNums.FieldType.Tab)
                                             && _frms.Field<bool>("isActive").Equals(true)
                                             && _frms.Field<int>("parentId").Equals(0)
                                         orderby _frms.Field<int>("sequence")
                                         select _frms;

                        // The tab list stays empty when there are no tabs, so the index step below
                        // finds nothing.
                        ArrayList oSurfaceFields = new ArrayList();
                        if (_queryData.Count() > 0)
                        {
                            oSurfaceFields = utils.ConvertDataTableToList(
                                _queryData.CopyToDataTable(), typeof(oSurfaceField));

                            // MaintainActiveTab runs before SetTabsVisible, both with false.
                            MaintainActiveTab(oSurfaceFields, false);
                            SetTabsVisible(oSurfaceFields, false);
                        }

                        // Applies to SHOU-1 or GLOB-1 users whose effective type reaches User, on
                        // a saved wizard item. The counter stops at the first tab hidden from the
                        // wizard that the user may see. For tabs A, B and C with only B such a
                        // tab, the counter is 2 and index 1 is stored; with no such tab it ends at
                        // the tab count.
                        if (o_setup.code == "SHOU-1" || o_setup.code == "GLOB-1")
                            if (user.userType >= (int)pNums.SystemUserType.User && user.userType != (int)pNums.SystemUserType.SuperUser ||
                            user.mimicUserType >= (int)pNums.SystemUserType.User && user.userType == (int)pNums.SystemUserType.SuperUser)

                                // only do for a wizard and for item that was previously saved
                                if (SurfaceApp.isWizzard && this.SurfaceAppItem != null && this.SurfaceAppItem.recId != 0)
                                {
                                    var _firstTab = 0;
                                    foreach (oSurfaceField _tabField in oSurfaceFields)
                                    {
                                        _firstTab++;
                                        // This check uses the User property rather than the local
                                        // user, and SuperUsers are compared by their mimicked
                                        // type.
                                        if (_tabField.isHiddenFromWizzard && (User.userType >= _tabField.accessLevel && User.userType != (int)pNums.SystemUserType.SuperUser ||
                                            User.mimicUserType >= _tabField.accessLevel && User.userType == (int)pNums.SystemUserType.SuperUser))
                                            break;
                                    }

                                    // set the wizzard to the first current tab
                                    if (_firstTab > 0)
                                    {
                                        // The hidden field on the master page gets the zero-based
                                        // tab index on the first load and is cleared on postbacks.
                                        HiddenField _hiddenField = this.Page.Master.FindControl("hfTabIndex") as HiddenField;
                                        if (!Page.IsPostBack)
                                            _hiddenField.Value = (_firstTab - 1).ToString();
                                        else
                                            _hiddenField.Value = string.Empty;
                                    }
                                }

                        // it might be new and it must only allow entry at first instance and save when wizzard has completed
                        if (o_setup.code == "SHOU-1" &&
                            (user.userType < (int)pNums.SystemUserType.User && user.userType != (int)pNums.SystemUserType.SuperUser ||
                             user.mimicUserType < (int)pNums.SystemUserType.User && user.userType == (int)pNums.SystemUserType.SuperUser))
                        {
                            // SHOU-1 users whose effective type is below User get the single save
                            // button, with its validation group cleared and client-side wizard tab
                            // validation attached instead.
                            pnlFormButtons.Visible = false;
                            pnlFormButtonsSingleItem.Visible = true;
                            pnlWizzardButtons.Visible = false;

                            lnkSave.Visible = false;
                            lnkRefresh.Visible = false;
                            lnkBack.Visible = false;

                            // Release the wizard saves button
                            btnSaveSingle.ValidationGroup = "";
                            // The client function's return value decides whether the click posts
                            // back.
                            btnSaveSingle.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                        }
                        else
                        {
                            // and finally for everyone else
                            pnlFormButtons.Visible = true;
                            // Everyone else gets the full button set, and each save button
                            // validates the wizard tabs on the client instead of through a
                            // validation group.
                            pnlFormButtonsSingleItem.Visible = false;
                            pnlWizzardButtons.Visible = false;

                            lnkSave.Visible = true;
                            lnkRefresh.Visible = true;
                            lnkBack.Visible = true;

                            // Release the wizard saves button
                            btnSave.ValidationGroup = "";
                            btnSaveAndNew.ValidationGroup = "";
                            btnSaveBack.ValidationGroup = "";
                            btnSave.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                            btnSaveAndNew.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                            btnSaveBack.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                        }
                    }
                }
                else
                {
                    // Non-wizard surfaces get the full button set, and their tabs are set visible
                    // without wizard handling.
                    pnlFormButtons.Visible = true;
                    pnlFormButtonsSingleItem.Visible = false;
                    pnlWizzardButtons.Visible = false;

                    lnkSave.Visible = true;
                    lnkRefresh.Visible = true;
                    lnkBack.Visible = true;

                    // now get our tabs
                    var _queryData = from _frms in _table.AsEnumerable()
                                     where
                                         _frms.Field<int>("surfaceFieldTypeId") == ((int)pNums.FieldType.Tab)
                                         && _frms.Field<bool>("isActive").Equals(true)
                                         && _frms.Field<int>("parentId").Equals(0)
                                     orderby _frms.Field<int>("sequence")
                                     select _frms;

                    if (_queryData.Count() > 0)
                    {
                        ArrayList oSurfaceFields = utils.ConvertDataTableToList(_queryData.CopyToDataTable(), typeof(oSurfaceField));
                        SetTabsVisibleNoWizard(oSurfaceFields, false);
                    }
                }

                // SetCustomVisible and PerformCustomPopulateAddOn run after every field is set, so
                // they see, and can change, the final control state before upSurface is refreshed
                // for partial postbacks.
                SetCustomVisible();

                PerformCustomPopulateAddOn();

                upSurface.Update();
            }
        }
        catch (Exception ex)
        {
            // Any exception thrown above, including the int.Parse, bool.Parse and cast failures,
            // is logged with the method name and the session user. The redirect passes false, so
            // the current request is not aborted.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
#endregion
