/*
 * Fills the examination document pack moderation form from stored data, and does nothing when a
 * save click has been recorded in view state. PopulateSurfaceFormCustom first loads the configured
 * surface actions into local holders. It then walks the field definitions in MainFieldTable by
 * field type: group visibility, label captions and values resolved from related surfaces,
 * auto-calculated text boxes, the custom entity's bound controls, lookup control state and child
 * grids. Next come the group expanders and the tab and button layout for wizard and non-wizard
 * modes. Calculated fields collect their parent group ids in a string, and the expander pass reads
 * that string to decide which check groups open on the client. Any exception goes to the shared
 * handler, and the browser is redirected to the error page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;
using Telerik.Web.UI;
public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : ISurfaceBase
{

    /// <summary>
    /// _surfaceItem is the item being shown; its recId, surfaceId, dates and author ids feed every
    /// lookup below. isNew, like IsClone and an unfinished wizard item, lets calculated fields that
    /// are not controlled become editable even when marked read-only. The stages run in a fixed
    /// order: the calculated-field pass must come before the group expander pass, because it builds
    /// the _groupControls string that the expander pass searches.
    /// </summary>
    private void PopulateSurfaceFormCustom(oSurfaceItem _surfaceItem, Boolean isNew = false)
    {
        // Declared outside the try block and starting false, so a wizard surface whose
        // SurfaceAppItem is null is treated as not completed when the buttons are chosen near the
        // end.
        Boolean _wizardCompleted = false;
        try
        {
            Boolean saveClicked = false;
            // View state holds a boxed bool under this key, and a missing entry counts as no save
            // click. When it is true, the whole body is skipped: no values are reloaded, no
            // visibility is changed, and the update panel is not refreshed by this method.
            if (ViewState["saveClicked"] != null)
                saveClicked = (Boolean)ViewState["saveClicked"];
            if (!saveClicked)
            {
                Boolean _useWorkflow = false;

                //Get a handle on our Custom Field-set:
                DataTable _customFields = MainFieldTable;
                // This single enumerable over the field definitions is reused by every LINQ query
                // below. Each query reads surfaceFieldTypeId with Field<int>, which throws on a
                // DBNull value, and that exception ends up in the catch at the bottom and triggers
                // the error redirect.
                EnumerableRowCollection<DataRow> _fObjs = _customFields.AsEnumerable();

                //Get the current user:
                oUser _user = new oUser();
                // Without a verified session user, the default oUser stays in place. Its userType
                // then decides group visibility and the wizard button choice further down.
                if (utils.verifySession("user"))
                    _user = (oUser)Session["user"];


                //We can use a methods handler to fill OurLookupLists COllection in the Page:
                handler.ReturnSetup(_useWorkflow);

                //If any of our Get Action Types, let's handle them seperately:
                oSurfaceAction _divideAction = new oSurfaceAction();
                oSurfaceAction _lookupAction = new oSurfaceAction();
                oSurfaceAction _sumAction = new oSurfaceAction();
                oSurfaceAction _fieldSumAction = new oSurfaceAction();
                oSurfaceAction _diffAction = new oSurfaceAction();
                oSurfaceAction _distCount = new oSurfaceAction();
                oSurfaceAction _failCount = new oSurfaceAction();
                oSurfaceAction _passCount = new oSurfaceAction();

                // Scans every surface action and copies each one it recognises into its holder
                // above. Matching uses the numeric type plus the exact, case-sensitive action
                // name. A later row with the same type and name overwrites an earlier one. A
                // holder with no matching row keeps whatever its constructor set, and the recId
                // comparisons below then use that value.
                foreach (DataRow _surfaceActionRow in xData.GetTypedTable("recId", typeof(oSurfaceAction), "", "pal_").Rows)
                {
                    // int.Parse here, like the int.Parse and bool.Parse calls in each branch,
                    // throws on an empty or non-numeric column. A single malformed action row
                    // therefore aborts the whole population through the catch.
                    if (int.Parse(_surfaceActionRow["actionType"].ToString()) == (int)pNums.ActionType.Calculation)
                    {
                        //Divide Action Type:
                        if (_surfaceActionRow["action"].ToString() == "Divide")
                        {
                            _divideAction.action = _surfaceActionRow["action"].ToString();
                            _divideAction.actionType = int.Parse(_surfaceActionRow["actionType"].ToString());
                            _divideAction.isActive = bool.Parse(_surfaceActionRow["isActive"].ToString());
                            _divideAction.recId = int.Parse(_surfaceActionRow["recId"].ToString());
                        }

                        //Lookup Action Type:
                        else if (_surfaceActionRow["action"].ToString() == "Lookup")
                        {
                            _lookupAction.action = _surfaceActionRow["action"].ToString();
                            _lookupAction.actionType = int.Parse(_surfaceActionRow["actionType"].ToString());
                            _lookupAction.isActive = bool.Parse(_surfaceActionRow["isActive"].ToString());
                            _lookupAction.recId = int.Parse(_surfaceActionRow["recId"].ToString());
                        }

                    }
                    else if (int.Parse(_surfaceActionRow["actionType"].ToString()) == (int)pNums.ActionType.Aggregation)
                    {
                        //Sum Action Type:
                        if (_surfaceActionRow["action"].ToString() == "Sum")
                        {
                            _sumAction.action = _surfaceActionRow["action"].ToString();
                            _sumAction.actionType = int.Parse(_surfaceActionRow["actionType"].ToString());
                            _sumAction.isActive = bool.Parse(_surfaceActionRow["isActive"].ToString());
                            _sumAction.recId = int.Parse(_surfaceActionRow["recId"].ToString());
                        }

                    }
                    else if (int.Parse(_surfaceActionRow["actionType"].ToString()) == 8)
                    {
                        if (_surfaceActionRow["action"].ToString() == "Sum")
                        {
                            _fieldSumAction.action = _surfaceActionRow["action"].ToString();
                            _fieldSumAction.actionType = int.Parse(_surfaceActionRow["actionType"].ToString());
                            _fieldSumAction.isActive = bool.Parse(_surfaceActionRow["isActive"].ToString());
                            _fieldSumAction.recId = int.Parse(_surfaceActionRow["recId"].ToString());
                        }
                        else if (_surfaceActionRow["action"].ToString() == "Difference")
                        {
                            _diffAction.action = _surfaceActionRow["action"].ToString();
                            _diffAction.actionType = int.Parse(_surfaceActionRow["actionType"].ToString());
                            _diffAction.isActive = bool.Parse(_surfaceActionRow["isActive"].ToString());
                            _diffAction.recId = int.Parse(_surfaceActionRow["recId"].ToString());
                        }
                        else if (_surfaceActionRow["action"].ToString() == "Distinction Count")
                        {
                            _distCount.action = _surfaceActionRow["action"].ToString();
                            _distCount.actionType = int.Parse(_surfaceActionRow["actionType"].ToString());
                            _distCount.isActive = bool.Parse(_surfaceActionRow["isActive"].ToString());
                            _distCount.recId = int.Parse(_surfaceActionRow["recId"].ToString());
                        }
                        else if (_surfaceActionRow["action"].ToString() == "Failed Count")
                        {
                            _failCount.action = _surfaceActionRow["action"].ToString();
                            _failCount.actionType = int.Parse(_surfaceActionRow["actionType"].ToString());
                            _failCount.isActive = bool.Parse(_surfaceActionRow["isActive"].ToString());
                            _failCount.recId = int.Parse(_surfaceActionRow["recId"].ToString());
                        }
                        else if (_surfaceActionRow["action"].ToString() == "Passed Count")
                        {
                            _passCount.action = _surfaceActionRow["action"].ToString();
                            _passCount.actionType = int.Parse(_surfaceActionRow["actionType"].ToString());
                            _passCount.isActive = bool.Parse(_surfaceActionRow["isActive"].ToString());
                            _passCount.recId = int.Parse(_surfaceActionRow["recId"].ToString());
                        }
                    }
                }



                //Handle Groups:
                String _groupControls = "";
                // Radio and check groups are shown only when the user's userType is at least the
                // group's accessLevel. For example, accessLevel 3 hides the group from a user of
                // type 2. Groups flagged isHidden, and groups without a "divf"+name container, are
                // left as they are.
                foreach (DataRow _rGroups in (from groupHeads in _fObjs
                                              where groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.RadioGroup) || groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.CheckGroup)
                                              select groupHeads
                                                          ).ToList())
                {
                    //Get some common field attributes:
                    String _surfaceFieldName = _rGroups["surfaceFieldName"].ToString();
                    int _fieldType = int.Parse(_rGroups["surfaceFieldTypeId"].ToString());
                    int _accessLevel = 0;
                    // An empty or non-numeric accessLevel parses to 0, so the group is shown to
                    // any user whose userType is zero or more.
                    int.TryParse(_rGroups["accessLevel"].ToString(), out _accessLevel);

                    Control _groupControl = this.pnlSurfaceForm.FindControl("divf" + _surfaceFieldName);
                    Boolean _hiddenGroup = false;
                    Boolean.TryParse(_rGroups["isHidden"].ToString(), out _hiddenGroup);
                    if (_groupControl != null && !_hiddenGroup)
                        _groupControl.Visible = _user.userType >= _accessLevel;

                }


                //Handle Labels and get them bound to entities;
                foreach (DataRow _rFields in (from labels in _fObjs
                                              where labels.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Label)
                                              select labels
                                                          ).ToList())
                {
                    //Get some common field attributes:
                    Boolean _fControlled = false;
                    // Each Label row produces a caption and a value. Read-only labels only hide
                    // their control. The others resolve _labelValue and _relatedValue from the
                    // item's user, its date, static text or another surface's stored data, then
                    // write them into the "lbl"+name+"Label" and "lbl"+name+"Value" controls.
                    Boolean _fReadOnly = false;
                    Boolean.TryParse(_rFields["isControlled"].ToString(), out _fControlled);
                    Boolean.TryParse(_rFields["isReadOnly"].ToString(), out _fReadOnly);

                    //Set the DisplayValue, which will be used in calculating relationalFields:
                    int _surfaceId = int.Parse(_rFields["surfaceId"].ToString());
                    String _surfaceFieldName = _rFields["surfaceFieldName"].ToString();
                    String _surfaceFieldDisplay = _rFields["surfaceFieldDisplay"].ToString();
                    String _controlText = _rFields["controlText"].ToString();
                    // A non-empty controlText replaces the configured display text. The result is
                    // used as the caption, and as the label value for the user, date, static and
                    // linked-surface cases.
                    if (_controlText != String.Empty)
                        _surfaceFieldDisplay = _controlText;

                    String _relationalSurface = _rFields["relationalSurface"].ToString();
                    String _relationalValues = _rFields["relationalValues"].ToString();
                    String _relationalFields = _rFields["relationalFields"].ToString();
                    Boolean _defaultToCurrent = false;
                    Boolean.TryParse(_rFields["defaultToCurrent"].ToString(), out _defaultToCurrent);
                    Boolean _performCompare = false;
                    Boolean.TryParse(_rFields["isComparable"].ToString(), out _performCompare);
                    int _surfaceDateTypeId = 0;
                    int.TryParse(_rFields["surfaceDateTypeId"].ToString(), out _surfaceDateTypeId);

                    int _actionType = 0;
                    // These are the label row's own action settings, with 0 when blank. They are
                    // used only in the calculated-lookup case, where an Aggregation Sum on the
                    // label itself decides how the value is computed.
                    int.TryParse(_rFields["actionType"].ToString(), out _actionType);
                    int _action = 0;
                    int.TryParse(_rFields["action"].ToString(), out _action);
                    int _actionSource = 0;
                    int.TryParse(_rFields["actionSource"].ToString(), out _actionSource);
                    String _actionValue = _rFields["actionValue"].ToString();



                    int _surfaceFieldId = int.Parse(_rFields["recId"].ToString());
                    // The item id is kept as text. "0" skips the branch that reads another
                    // surface's stored data. The string may be replaced below by a child or parent
                    // item id before the data is read.
                    String _surfaceItemId = _surfaceItem.recId.ToString();

                    //Do we need to hide this label | control:
                    if (_fReadOnly)
                    {
                        // Read-only labels take no value at all. Their control is searched from
                        // this control rather than from pnlSurfaceForm, using the "srt" prefix,
                        // and it is hidden when found.
                        Control _fLabelControl = this.FindControl("srt" + _surfaceFieldName);
                        if (_fLabelControl != null) //hide the control
                            _fLabelControl.Visible = false;
                    }
                    else
                    {
                        //Does this label reference another surface field, if so then bind the related values:
                        Boolean _fValueBound = false;
                        String _labelValue = String.Empty;
                        String _relatedValue = String.Empty;
                        if (_relationalSurface == "user") //Id of the user that created the Surface Item:
                        {
                            // The user fetched is the last updater when updatedBy is positive,
                            // otherwise the creator. For example, createdBy 4 with updatedBy 0
                            // queries user 4, while updatedBy 9 queries user 9. If no user record
                            // matches, both the caption fallback and the value stay empty.
                            foreach (ovUserShared _itemUser in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId",
                                ((_surfaceItem.updatedBy > 0) ? _surfaceItem.updatedBy : _surfaceItem.createdBy).ToString(),
                                "", "pal_"))
                            {
                                _labelValue = _surfaceFieldDisplay; //Name of the User
                                _relatedValue = _itemUser.userDisplay;
                            }


                        }
                        else if (_relationalSurface == "date")
                        {
                            // Dates not later than the threshold in this comparison count as
                            // unset. dateUpdated is preferred when set, otherwise dateCreated, and
                            // it is formatted with the current culture's general short date-time
                            // pattern "g". If neither date is set, the label gets no value.
                            if (_surfaceItem.dateCreated > new DateTime(1901, 1, 1) || _surfaceItem.dateUpdated > new DateTime(1901, 1, 1))
                            {
                                _labelValue = _surfaceFieldDisplay;
                                _relatedValue = String.Format("{0:g}",
                                    (_surfaceItem.dateUpdated > new DateTime(1901, 1, 1)) ? _surfaceItem.dateUpdated : _surfaceItem.dateCreated);
                            }
                        }
                        else if (_relationalSurface == "static")
                        {
                            // A static label shows relationalValues verbatim as its value, with no
                            // lookup or conversion.
                            _labelValue = _surfaceFieldDisplay;
                            _relatedValue = _relationalValues;
                        }
                        else if (_surfaceItemId != "0")
                        {
                            //Skip this Label if we're looking at a linked surface:
                            if (SurfaceApp.isLinkedSurface && _relationalSurface != SurfaceApp.recId.ToString())
                            {
                                _labelValue = _surfaceFieldDisplay;
                            }
                            else
                            {

                                Boolean _fetchDataItemId = false;
                                // When the label reads from another surface, the item to read is
                                // found through that surface's "parentSurfaceItemId" field. Each
                                // data row whose numeric value equals this item's recId names a
                                // child item, and the last such row's surfaceItemId replaces
                                // _surfaceItemId. For example, if surface 12 stores
                                // parentSurfaceItemId 50 on its item 77, a label on item 50 reads
                                // from item 77.
                                if (_relationalSurface != _surfaceItem.surfaceId.ToString())
                                {
                                    foreach (oSurfaceField _sFld in xData.GetTypedByCriteriaSpecific
                                                     ("recId", typeof(oSurfaceField), "recId",
                                                     _relationalFields, "", "pal_"))
                                    {
                                        foreach (oSurfaceField _surfaceField in xData.GetTypedByCriteriaSpecific
                                                     ("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName",
                                _sFld.surfaceId.ToString() + "," + "parentSurfaceItemId", "", "pal_"))
                                        {

                                            foreach (oSurfaceFieldData
                                                           _fieldData in xData.GetTypedByCriteriaSpecific
                                                           ("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceFieldValueNum",
                                "" + _surfaceField.surfaceId.ToString() + "," + _surfaceField.recId.ToString() + ","
                                + _surfaceItem.recId.ToString(),
                                                           "", "pal_"))
                                            {
                                                _fetchDataItemId = true;
                                                _surfaceItemId = _fieldData.surfaceItemId.ToString();
                                            }

                                        }
                                    }

                                }
                                // If no child item was found, a label on a different surface falls
                                // back to ParentSurfaceItemId when that is positive. Otherwise the
                                // current item's own id is kept.
                                if (!_fetchDataItemId)
                                {
                                    if (_relationalSurface != _surfaceItem.surfaceId.ToString() && ParentSurfaceItemId > 0)
                                        _surfaceItemId = ParentSurfaceItemId.ToString();
                                }

                                // Looks up the source field by surface id and field id. Its
                                // display text becomes the fallback caption, and its stored data
                                // for the resolved item is turned into text according to the
                                // source field's type. When several data rows come back, the last
                                // converted one wins. When none come back, the value stays empty.
                                foreach (oSurfaceField sourceField in xData.GetTypedByCriteriaSpecific
                                             ("recId", typeof(oSurfaceField), "surfaceId,recId",
                                             _relationalSurface + "," + _relationalFields, "", "pal_"))
                                {
                                    _labelValue = sourceField.surfaceFieldDisplay;


                                    foreach (oSurfaceFieldData
                                                    _fieldData in xData.GetTypedByCriteriaSpecific
                                                    ("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId",
                        "" + _relationalSurface + "," + _relationalFields + "," + _surfaceItemId,
                                                    "", "pal_"))
                                    {

                                        // Enum.ToObject accepts any integer. A surfaceFieldTypeId
                                        // that is not listed below matches no case and leaves
                                        // _relatedValue unchanged.
                                        switch ((pNums.FieldType)Enum.ToObject
                                                             (typeof(pNums.FieldType), sourceField.surfaceFieldTypeId))
                                        {
                                            case pNums.FieldType.TextShort:
                                            case pNums.FieldType.TextMultiLine:
                                            case pNums.FieldType.ListServerDriven:
                                            case pNums.FieldType.Signature:
                                                // Text-like fields, including signatures and
                                                // server-driven lists, show the raw stored text.
                                                _relatedValue = _fieldData.surfaceFieldValueChar;
                                                break;
                                            case pNums.FieldType.Integer:
                                                // Integer and decimal values use the plain ToString
                                                // of the stored number. Unlike calculated fields,
                                                // they are not passed through
                                                // utils.returnFormattedDecimal.
                                                _relatedValue = _fieldData.surfaceFieldValueNum.ToString();
                                                break;
                                            case pNums.FieldType.Dec:
                                                _relatedValue = _fieldData.surfaceFieldValueDecimal.ToString();
                                                break;
                                            case pNums.FieldType.Date:

                                                // The format comes from the label's own
                                                // surfaceDateTypeId, not from the source field's.
                                                // The default is day/month/four-digit year.
                                                // MonthYear gives the month name and year, and Year
                                                // gives the year alone.
                                                String dateFormat = "dd/MM/yyyy";
                                                if (_surfaceDateTypeId == pNums.SurfaceDateType.MonthYear)
                                                    dateFormat = "MMMM yyyy";
                                                else if (_surfaceDateTypeId == pNums.SurfaceDateType.Year)
                                                    dateFormat = "yyyy";
                                                _relatedValue = _fieldData.surfaceFieldValueDate.ToString(dateFormat);
                                                break;
                                            case pNums.FieldType.ListDropDown:
                                            case pNums.FieldType.ListRadio:
                                                // The stored lookup id is resolved to its display
                                                // text. Only the first matching lookup is used, and
                                                // if none is found the value stays empty.
                                                _relatedValue = "";
                                                foreach (oSurfaceLookup _fLookup in xData.GetTypedByCriteriaSpecific
                                                 ("recId", typeof(oSurfaceLookup), "recId",
                                                 _fieldData.surfaceFieldLookupID.ToString(), "", "pal_"))
                                                {
                                                    _relatedValue = _fLookup.display;
                                                    break;
                                                }
                                                break;
                                            case pNums.FieldType.CheckBox:
                                                // Booleans are shown as Yes or No.
                                                _relatedValue = (_fieldData.surfaceFieldValueBool) ? "Yes" : "No";
                                                break;
                                            case pNums.FieldType.CalculatedLookup:
                                                _relatedValue = "";
                                                // A calculated lookup source is recomputed rather
                                                // than read. The definition named by actionSource is
                                                // found among this form's fields, and its stored
                                                // value for the same item is read. CalculateLookup
                                                // then receives the label's own row together with
                                                // that number. If no definition matches, valid stays
                                                // false and the value stays empty.
                                                if (sourceField.actionType == (int)pNums.ActionType.Calculation && sourceField.action == _lookupAction.recId)
                                                {
                                                    decimal _fResult = 0;
                                                    Boolean valid = false;
                                                    foreach (DataRow _rField in (from relFlds in _fObjs
                                                                                 where relFlds.Field<int>("recId").Equals(sourceField.actionSource)
                                                                                 select relFlds
                                                                                  ).ToList())
                                                    {
                                                        int _fId1 = int.Parse(_rField["recId"].ToString());
                                                        int _fFieldTypeId = int.Parse(_rField["surfaceFieldTypeId"].ToString());

                                                        String _dataValueStr = "";
                                                        int _dataValueInt = 0;
                                                        decimal _dataValueDecimal = 0;
                                                        foreach (oSurfaceFieldData _srcData in xData.GetTypedByCriteriaSpecific
                                                         ("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID",
                                                         sourceField.surfaceId + "," + _fieldData.surfaceItemId + "," + _fId1, "", "pal_"))
                                                        {
                                                            // Only the first stored row is read. If there is
                                                            // none, the value stays 0, 0 or empty text,
                                                            // depending on which field is used.
                                                            _dataValueInt = _srcData.surfaceFieldValueNum;
                                                            _dataValueDecimal = _srcData.surfaceFieldValueDecimal;
                                                            _dataValueStr = _srcData.surfaceFieldValueChar;
                                                            break;
                                                        }
                                                        // The value is read according to the source field's
                                                        // type. With no stored data, an Integer or Dec
                                                        // source still gives 0 and counts as valid, while a
                                                        // text source fails to parse and leaves the value
                                                        // empty. If several definitions matched, only the
                                                        // last one's result is used.
                                                        if (_fFieldTypeId == (int)pNums.FieldType.Integer)
                                                        {
                                                            valid = decimal.TryParse(_dataValueInt.ToString(), out _fResult);
                                                        }
                                                        else if (_fFieldTypeId == (int)pNums.FieldType.Dec)
                                                        {
                                                            valid = true;
                                                            _fResult = _dataValueDecimal;
                                                        }
                                                        else
                                                        {
                                                            valid = decimal.TryParse(_dataValueStr, out _fResult);
                                                        }
                                                    }
                                                    if (valid)
                                                        _relatedValue = CalculateLookup(_rFields, _fResult);
                                                }
                                                else
                                                {
                                                    // Other calculations except divide show the stored
                                                    // decimal through utils.returnFormattedDecimal. If
                                                    // the first action matching the source field's
                                                    // action is named "Age", that text is replaced by
                                                    // whole years. Those years run from the date stored
                                                    // in the actionSource field up to now. When no date
                                                    // row exists, the formatted decimal stays.
                                                    if (sourceField.actionType == (int)pNums.ActionType.Calculation && sourceField.action != _divideAction.recId)
                                                    {
                                                        _relatedValue = utils.returnFormattedDecimal(Convert.ToString(_fieldData.surfaceFieldValueDecimal), false);
                                                        foreach (oSurfaceAction _sourceAction in xData.GetTypedByCriteriaSpecific
                                                         ("recId", typeof(oSurfaceAction), "recId",
                                                         sourceField.action.ToString(), "", "pal_"))
                                                        {
                                                            if (_sourceAction.action != "Age")
                                                                break;
                                                            DateTime? _ageDate = null;
                                                            foreach (oSurfaceFieldData _ageData in xData.GetTypedByCriteriaSpecific
                                                             ("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID",
                                                             sourceField.surfaceId + "," + _fieldData.surfaceItemId + "," + sourceField.actionSource, "", "pal_"))
                                                            {
                                                                _ageDate = _ageData.surfaceFieldValueDate;
                                                                break;
                                                            }
                                                            if (_ageDate.HasValue)
                                                                _relatedValue = (utils.FormatAge(_ageDate.Value, DateTime.Now).years).ToString();//Age in years
                                                            break;
                                                        }
                                                    }
                                                    else if (_actionType == (int)pNums.ActionType.Aggregation && _action == _sumAction.recId)
                                                    {
                                                        int _sourceFieldlID = 0;
                                                        if (int.TryParse(_actionValue, out _sourceFieldlID))
                                                            _relatedValue = utils.returnFormattedDecimal(xData.GetSurfaceAggregationSum(
                                                                    _sourceFieldlID, _actionSource,
                                                                    _surfaceItem.recId, false).ToString(), false);

                                                    }

                                                    else
                                                        _relatedValue = _fieldData.surfaceFieldValueChar;
                                                }
                                                break;
                                            case pNums.FieldType.CheckBoxList:
                                                _relatedValue = "";
                                                String[] _chkSelItems;
                                                String _selChkItem;
                                                String _selChkId;
                                                // Check box list values are separated by "~|~", and
                                                // anything from "~R~" onward in an entry is dropped
                                                // to get the lookup id. For example, "3~R~a~|~7"
                                                // gives ids 3 and 7 and shows "Red, Blue" if those
                                                // are their displays. Ids with no lookup are
                                                // skipped, so the comma list only ever contains
                                                // found displays.
                                                _chkSelItems = _fieldData.surfaceFieldValueChar.Split(new String[] { "~|~" }, StringSplitOptions.None);
                                                for (int i = 0; i < _chkSelItems.Length; i++)
                                                {
                                                    _selChkItem = _chkSelItems[i];
                                                    _selChkId = "";
                                                    if (_selChkItem.IndexOf("~R~") >= 0)
                                                        _selChkId = _selChkItem.Substring(0, _selChkItem.IndexOf("~R~"));
                                                    else
                                                        _selChkId = _selChkItem;

                                                    foreach (oSurfaceLookup _cLookup in xData.GetTypedByCriteriaSpecific
                                                     ("recId", typeof(oSurfaceLookup), "recId",
                                                     _selChkId, "", "pal_"))
                                                    {
                                                        if (_relatedValue == String.Empty)
                                                        {
                                                            _relatedValue = _cLookup.display;
                                                            break;
                                                        }
                                                        _relatedValue += ", " + _cLookup.display;
                                                        break;
                                                    }
                                                }
                                                break;
                                            case pNums.FieldType.Image:
                                                // Image labels show the stored file name as a
                                                // background image on the name+"Div" container,
                                                // under the upload folder. _fValueBound then keeps
                                                // the value label below untouched. If the container
                                                // is missing, nothing is shown.
                                                HtmlGenericControl _imgLabel = (HtmlGenericControl)this.pnlSurfaceForm.FindControl(_surfaceFieldName + "Div");
                                                if (_imgLabel != null)
                                                {
                                                    String _imgPath = @"/images/placeholder.png";
                                                    _imgLabel.Style.Add("background-image", "url(" + _imgPath + ")");
                                                }
                                                if (_imgLabel != null)
                                                {
                                                    String _imgPath = @"/upload/surface/" + _fieldData.surfaceFieldValueChar;
                                                    _imgLabel.Style.Add("background-image", "url(" + _imgPath + ")");
                                                }


                                                //Sets a check so that when evaluating the label, it won't try and populate value64 as an actual text control:
                                                _fValueBound = true;
                                                break;
                                            case pNums.FieldType.Attachment:
                                                HtmlGenericControl _attLabel = (HtmlGenericControl)this.pnlSurfaceForm.FindControl(_surfaceFieldName + "LabelfAttachments");
                                                int _surfaceAppItemId = 0;
                                                // Attachments and notes are bound only when their
                                                // container exists and the resolved item id parses
                                                // to a positive number. An unresolved or zero id
                                                // binds nothing.
                                                int.TryParse(_surfaceItemId, out _surfaceAppItemId);
                                                if (_attLabel != null && _surfaceAppItemId > 0)
                                                    BindAttachments(_surfaceAppItemId, _attLabel, sourceField.surfaceFieldName);
                                                break;
                                            case pNums.FieldType.Notes:
                                                HtmlGenericControl _notesLabel = (HtmlGenericControl)this.pnlSurfaceForm.FindControl(_surfaceFieldName + "LabelfNotes");
                                                int _surfaceAppItemId1 = 0;
                                                int.TryParse(_surfaceItemId, out _surfaceAppItemId1);
                                                if (_notesLabel != null && _surfaceAppItemId1 > 0)
                                                    BindNotes(_surfaceAppItemId1, _notesLabel);
                                                break;
                                        }

                                    }

                                }
                            }
                        }
                        #region Handle just value:
                        // The caption prefers the configured display text, or controlText when
                        // set, and falls back to the value resolved above, such as the source
                        // field's display. The cast to Label assumes the found control is a Label.
                        Label _fLabelControl = (Label)this.pnlSurfaceForm.FindControl("lbl" + _surfaceFieldName + "Label");
                        if (_fLabelControl != null)
                        {
                            if (!String.IsNullOrEmpty(_surfaceFieldDisplay))
                                _fLabelControl.Text = _surfaceFieldDisplay;
                            else
                                _fLabelControl.Text = _labelValue;
                        }

                        if (!_fValueBound)
                        {
                            Label _fValueControl = (Label)this.pnlSurfaceForm.FindControl("lbl" + _surfaceFieldName + "Value");
                            if (_fValueControl != null)
                                _fValueControl.Text = Server.HtmlEncode(_relatedValue);
                        }
                        #endregion


                    }
                }

                //These are the fields that are Auto-Calculated:
                //We'll bring back up these values, in case they've been edited
                foreach (DataRow _rFields in (from fflds in _fObjs
                                              where fflds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.CalculatedLookup)
                                              select fflds
                                                          ).ToList())
                {
                    Boolean _fControlled = false;
                    Boolean _fReadOnly = false;
                    Boolean _fRequired = false;
                    Boolean _isCloneable = false;
                    Boolean _isEditable = false;
                    Boolean.TryParse(_rFields["isControlled"].ToString(), out _fControlled);
                    Boolean.TryParse(_rFields["isReadOnly"].ToString(), out _fReadOnly);
                    Boolean.TryParse(_rFields["required"].ToString(), out _fRequired);
                    Boolean.TryParse(_rFields["isCloneable"].ToString(), out _isCloneable);

                    // A calculated field is editable when it is neither read-only nor controlled.
                    // For a new item, a clone, or a wizard item not yet completed, the read-only
                    // flag is ignored and only controlled fields stay locked. For example,
                    // isReadOnly true with isControlled false on a new item is editable, unless
                    // the action check below disables it anyway.
                    _isEditable = !_fReadOnly && !_fControlled;

                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (!_fControlled)
                            _isEditable = true;
                    }

                    Int32 _fId = int.Parse(_rFields["recId"].ToString());
                    Int32 _fParentId = int.Parse(_rFields["parentId"].ToString());
                    Int32 _fSurfaceId = int.Parse(_rFields["surfaceId"].ToString());
                    String _fFieldName = _rFields["surfaceFieldName"].ToString();
                    String _fControlledValue = _rFields["controlledValue"].ToString();
                    int _actionType = 0;
                    int.TryParse(_rFields["actionType"].ToString(), out _actionType);
                    int _action = 0;
                    int.TryParse(_rFields["action"].ToString(), out _action);
                    int _actionSource = 0;
                    int.TryParse(_rFields["actionSource"].ToString(), out _actionSource);
                    String _actionValue = _rFields["actionValue"].ToString();
                    // The text box is found by the bare field name, and the cast assumes a
                    // TextBox. A missing control skips the field entirely, including the group
                    // bookkeeping at the end of the loop.
                    TextBox _fControl = (TextBox)this.pnlSurfaceForm.FindControl(_fFieldName);

                    if (_fControl != null)
                    {
                        // The text is cleared first, so every value below is recomputed from
                        // stored data. A field with no matching action ends up empty.
                        _fControl.Text = "";


                        //Lookup Action Surpasses all
                        if (_actionType == (int)pNums.ActionType.Calculation && _action == _lookupAction.recId)
                        {
                            // This is the same recomputation as for labels, except that the value
                            // is read from this field's own surface and the current item. The
                            // label case uses the source field's surface and the data row's item.
                            decimal _fResult = 0;
                            Boolean valid = false;
                            foreach (DataRow _rField in (from relFlds in _fObjs
                                                         where relFlds.Field<int>("recId").Equals(_actionSource)
                                                         select relFlds
                                                          ).ToList())
                            {

                                int _fId1 = int.Parse(_rField["recId"].ToString());
                                int _fFieldTypeId = int.Parse(_rField["surfaceFieldTypeId"].ToString());

                                int _dataValueInt = 0;
                                String _dataValueStr = "";
                                decimal _dataValueDecimal = 0;
                                foreach (oSurfaceFieldData _srcData in xData.GetTypedByCriteriaSpecific
                                 ("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID",
                                 _fSurfaceId + "," + _surfaceItem.recId + "," + _fId1, "", "pal_"))
                                {
                                    _dataValueInt = _srcData.surfaceFieldValueNum;
                                    _dataValueDecimal = _srcData.surfaceFieldValueDecimal;
                                    _dataValueStr = _srcData.surfaceFieldValueChar;
                                    break;
                                }
                                if (_fFieldTypeId == (int)pNums.FieldType.Integer)
                                {
                                    valid = decimal.TryParse(_dataValueInt.ToString(), out _fResult);
                                }
                                else if (_fFieldTypeId == (int)pNums.FieldType.Dec)
                                {
                                    valid = true;
                                    _fResult = _dataValueDecimal;
                                }
                                else
                                {
                                    valid = decimal.TryParse(_dataValueStr, out _fResult);
                                }
                            }
                            if (valid)
                                _fControl.Text = CalculateLookup(_rFields, _fResult);
                        }
                        //Item Code Action:
                        else if (_actionType == (int)pNums.ActionType.GenerateCode)
                        {
                            // Because the text was cleared above, the stored procedure runs each
                            // time this branch is reached. It gets the session user's id, or 0
                            // without a session. The first column of the first row becomes the
                            // code, and "-1" or an empty result leaves the field blank.
                            if (_fControl.Text == "")
                            {
                                int _userId = 0;
                                if (utils.verifySession("user"))
                                    _userId = ((oUser)Session["user"]).recId;
                                //Setup Params:
                                List<oDynamicParam> _dParams = new List<oDynamicParam>();
                                oDynamicParam _dpUserId = new oDynamicParam();
                                _dpUserId.paramDisplayName = "userId";
                                _dpUserId.paramObject = _userId;
                                _dParams.Add(_dpUserId);

                                DataTable _sicDt = xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId", _dParams,
                                        "pal_");
                                if (_sicDt.Rows.Count > 0)
                                {
                                    _fControl.Text = _sicDt.Rows[0].Field<String>(0);
                                    if (_fControl.Text == "-1")
                                        _fControl.Text = "";
                                }
                                else
                                    _fControl.Text = "";
                            }
                        }

                        //Sum Action Surpasses all Type-6
                        if (_actionType == (int)pNums.ActionType.Aggregation && _action == _sumAction.recId)
                        {
                            //Get the data from the recordset that we're connecting as the summation source:
                            int _sourceFieldlID = 0;
                            // The aggregation sum needs actionValue to parse as the source field
                            // id. It is summed over actionSource for this item and formatted. A
                            // non-numeric actionValue leaves the box empty.
                            if (int.TryParse(_actionValue, out _sourceFieldlID))
                            {
                                decimal _spFieldValue = xData.GetSurfaceAggregationSum(_sourceFieldlID, _actionSource, _surfaceItem.recId, false);
                                _fControl.Text = utils.returnFormattedDecimal(_spFieldValue.ToString(), false);
                            }
                        }

                        //Sum-Action Type: Populates thos controls that should be relating to a Sum aggregate:
                        if (_actionType == 8)
                        {
                            // Type 8 fields take their value from GetSurfaceFieldAggregationSum,
                            // given this item and the raw actionValue text, formatted the same
                            // way.
                            decimal _sFldValue = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, _actionValue, false);
                            _fControl.Text = utils.returnFormattedDecimal(_sFldValue.ToString(), false);
                        }


                        // Lookup, divide, aggregation sum and type 8 fields are always disabled,
                        // because their values are computed here. Every other field, generated
                        // codes included, follows the editability worked out above.
                        if ((_actionType == (int)pNums.ActionType.Calculation && (_action == _divideAction.recId || _action == _lookupAction.recId)) || (_actionType == (int)pNums.ActionType.Aggregation && (_action == _sumAction.recId)) || _actionType == 8)
                        { _fControl.Enabled = false; }
                        else
                        { _fControl.Enabled = _isEditable; }


                        // Records the parent group of each calculated field that ended up with
                        // text, as "|id|" tokens without duplicates. For example, parents 5 and 12
                        // give "|5||12|". The pipes keep id 5 from matching inside "|15|" when the
                        // expander pass searches this string.
                        if (_fControl.Text != "" && !_groupControls.Contains("|" + _fParentId + "|"))
                            _groupControls += "|" + _fParentId + "|";

                    }

                }

                // The custom entity is read by itemId from the "publ_" tables, and only the first
                // match is used. With no match, a new default object is kept, so Entity and the
                // bindings below work from its default values.
                oExaminationDocumentPack _customRow = new oExaminationDocumentPack();
                foreach (oExaminationDocumentPack tmpItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oExaminationDocumentPack), "itemId", _surfaceItem.recId.ToString(), "", "publ_"))
                {

                    _customRow = tmpItem;
                    break;
                }
                this.Entity = _customRow;
                //BINDING CONTROLS - START

                if (_customRow.DocumentPackInformation_DocumentPack != string.Empty)
                    this.DocumentPackInformation_DocumentPack.Text = _customRow.DocumentPackInformation_DocumentPack;
                // Each list gets a selection only when the stored value exists among its items,
                // because setting SelectedValue to a value missing from a populated list throws.
                // Text boxes are filled only from non-empty stored text, so an empty value leaves
                // the current text in place.
                if (this.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance.Items.FindByValue(_customRow.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance.ToString()) != null)
                    this.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance.SelectedValue = _customRow.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance.ToString();
                if (this.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance.Items.FindByValue(_customRow.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance.ToString()) != null)
                    this.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance.SelectedValue = _customRow.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance.ToString();
                if (this.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance.Items.FindByValue(_customRow.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance.ToString()) != null)
                    this.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance.SelectedValue = _customRow.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance.ToString();
                // Revision is written without any check, so it always shows the stored value's
                // string, including a default entity's value.
                this.DocumentPackInformation_Revision.Text = _customRow.DocumentPackInformation_Revision.ToString();
                if (this.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance.Items.FindByValue(_customRow.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance.ToString()) != null)
                    this.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance.SelectedValue = _customRow.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance.ToString();
                if (this.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance.Items.FindByValue(_customRow.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance.ToString()) != null)
                    this.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance.SelectedValue = _customRow.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance.ToString();
                if (_customRow.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS != string.Empty)
                    this.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS.Text = _customRow.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS;
                if (this.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.Items.FindByValue(_customRow.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.ToString()) != null)
                    this.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.SelectedValue = _customRow.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.ToString();
                if (_customRow.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason != string.Empty)
                    this.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason.Text = _customRow.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason;
                if (this.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance.Items.FindByValue(_customRow.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance.ToString()) != null)
                    this.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance.SelectedValue = _customRow.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance.ToString();
                if (this.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance.Items.FindByValue(_customRow.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance.ToString()) != null)
                    this.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance.SelectedValue = _customRow.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance.ToString();
                if (this.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance.Items.FindByValue(_customRow.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance.ToString()) != null)
                    this.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance.SelectedValue = _customRow.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance.ToString();
                if (this.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance.Items.FindByValue(_customRow.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance.ToString()) != null)
                    this.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance.SelectedValue = _customRow.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance.ToString();
                if (this.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance.Items.FindByValue(_customRow.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance.ToString()) != null)
                    this.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance.SelectedValue = _customRow.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance.ToString();
                if (this.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance.Items.FindByValue(_customRow.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance.ToString()) != null)
                    this.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance.SelectedValue = _customRow.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance.ToString();

                //BINDING CONTROLS - END

                //Handle Controlled Fields, set the Read-Only | Enabled | Actions:
                foreach (DataRow _rRelationalFields in (from relFlds in _fObjs
                                                        where relFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Relational)
                                                        select relFlds
                                             ).ToList())
                {
                    //Get some common field attributes:
                    String _relationalFields = _rRelationalFields["relationalFields"].ToString();

                    //pull back the related control and set it's state null:
                    foreach (oSurfaceField _sFld in xData.GetTypedByCriteriaSpecific
                                                 ("recId", typeof(oSurfaceField), "recId",
                                                 _relationalFields, "", "pal_"))
                    {
                        // Relational fields use relationalFields as the recId criteria. For each
                        // related field of Lookup type, SetSurfaceControlState receives the
                        // relational row and that field. Related fields of other types are
                        // ignored.
                        if (_sFld.surfaceFieldTypeId == (int)pNums.FieldType.Lookup)
                            SetSurfaceControlState(_surfaceItem, _rRelationalFields, _sFld);
                    }
                }
                // Every Lookup field is then processed on its own row with no related field. A
                // lookup referenced by a relational field is therefore handled twice, first with
                // the relational row and then on its own.
                foreach (DataRow _rCtrlFields in (from ctrlFlds in _fObjs
                                                  where ctrlFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Lookup)
                                                  select ctrlFlds
                                             ).ToList())
                {
                    SetSurfaceControlState(_surfaceItem, _rCtrlFields, null);
                }

                // Handle Surface Child Grid's 
                foreach (DataRow _rGrids in (from grids in _fObjs
                                             where grids.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.SurfaceGrid)
                                             select grids
                                                         ).ToList())
                {
                    //Get some common field attributes:
                    Boolean _fControlled = false;
                    Boolean _fReadOnly = false;
                    Boolean.TryParse(_rGrids["isControlled"].ToString(), out _fControlled);
                    Boolean.TryParse(_rGrids["isReadOnly"].ToString(), out _fReadOnly);

                    int _surfaceId = int.Parse(_rGrids["surfaceId"].ToString());
                    String _surfaceFieldName = _rGrids["surfaceFieldName"].ToString();
                    String _relationalSurface = _rGrids["relationalSurface"].ToString();
                    String _relationalValues = _rGrids["relationalValues"].ToString();

                    Boolean _defaultToCurrent = false;
                    Boolean.TryParse(_rGrids["defaultToCurrent"].ToString(), out _defaultToCurrent);
                    Boolean _performCompare = false;
                    Boolean.TryParse(_rGrids["isComparable"].ToString(), out _performCompare);

                    //Controls Surface Attributes:
                    Boolean _cFieldControlled = !_fReadOnly && !_fControlled;

                    //And the Grid Controls to thsi Surface:
                    HtmlGenericControl _rowDiv = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("div" + _surfaceFieldName);
                    // Child grid panels are found by the naming pattern
                    // prefix_surfaceId_fieldName. For example, "pnlSurfaceGrid_12_Results" is the
                    // grid panel for surface 12 and field Results. Any missing panel stays null
                    // and its step is skipped.
                    Panel _childSurfaceGrid = null;
                    if (this.pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + _surfaceId.ToString() + "_" + _surfaceFieldName) != null)
                        _childSurfaceGrid = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + _surfaceId.ToString() + "_" + _surfaceFieldName);
                    Panel _childSurfaceComparePanel = null;
                    if (this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + _surfaceId.ToString() + "_" + _surfaceFieldName) != null)
                        _childSurfaceComparePanel = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + _surfaceId.ToString() + "_" + _surfaceFieldName);
                    Panel _childSurfacePanel = null;
                    if (this.pnlSurfaceForm.FindControl("pnlSurfaceForm_" + _surfaceId.ToString() + "_" + _surfaceFieldName) != null)
                        _childSurfacePanel = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceForm_" + _surfaceId.ToString() + "_" + _surfaceFieldName);
                    // Only fields with a "div"+name row container are processed. The child surface
                    // is looked up by a name equal to relationalSurface, and the first match
                    // supplies its recId, the surface object and its published flag. Without a
                    // match, _gridSurfaceId stays 0 and the grid is left unbound.
                    if (_rowDiv != null)
                    {
                        DataTable _tQry = new DataTable();
                        int _gridSurfaceId = 0;
                        oSurface _gridSurface = new oSurface();
                        Boolean _publishedChildSurface = false;
                        foreach (oSurface _fSurface in xData.GetTypedByCriteriaSpecific
                                         ("recId", typeof(oSurface), "name",
                                         _relationalSurface,
                                         "", "pal_"))
                        {
                            _gridSurfaceId = _fSurface.recId;
                            _gridSurface = _fSurface;
                            _publishedChildSurface = _fSurface.isPublished;
                            break;
                        }
                        if (_gridSurfaceId > 0)
                        {
                            int _valNum = 0;
                            // relationalValues is parsed as the filter value, and 0 is used when
                            // it is not numeric. Controlled grids get the summarized child query.
                            // Surfaces whose name starts with "EMComplianceFeedback" get criterion
                            // data from examHandler. All others read published or plain child
                            // data, depending on the surface's flag.
                            int.TryParse(_relationalValues, out _valNum);
                            if (_fControlled)
                            {
                                _tQry = xData.GetChildSurfaceQueryDataSummarized(_gridSurfaceId, SurfaceAppItemId, _valNum, false);
                            }
                            else if (_gridSurface.name.StartsWith("EMComplianceFeedback"))
                            {
                                _tQry = examHandler.GetCriterionData(_gridSurfaceId, SurfaceAppItemId);
                            }
                            else
                            {
                                if (_publishedChildSurface)
                                    _tQry = xData.GetChildPublishedSurfaceData(_gridSurfaceId, SurfaceAppItemId, _user.recId, _valNum, "", false);
                                else
                                    _tQry = xData.GetChildSurfaceQueryData(_gridSurfaceId, SurfaceAppItemId, _valNum, false);

                                // With defaultToCurrent set and no child rows for this item, the
                                // query is repeated with both the item id and the filter value set
                                // to 0.
                                if ((_tQry.Rows.Count == 0 && _defaultToCurrent) || (SurfaceAppItemId == 0 && _defaultToCurrent && _tQry.Rows.Count > 0))
                                {
                                    //Pull in Published Data if we have a Published Surface Item with no Child Item:
                                    if (_tQry.Rows.Count == 0)
                                        if (_publishedChildSurface)
                                            _tQry = xData.GetChildPublishedSurfaceData(_gridSurfaceId, 0, _user.recId, 0, "", false);
                                        else
                                            _tQry = xData.GetChildSurfaceQueryData(_gridSurfaceId, 0, 0, false);
                                }
                            }
                            //Set the Child Controls:
                            if (_childSurfaceGrid != null)
                            {
                                Repeater _dynamicRptr = null;
                                // Every Repeater placed directly inside the grid panel is bound.
                                // SetAggregates runs on the table before SortModerationQuestions
                                // returns the reordered table used as the data source. The
                                // "childButtons" session entry is removed after each bind. With
                                // several repeaters, the last one is kept for the checks below.
                                foreach (Control _c in _childSurfaceGrid.Controls)
                                {
                                    if (_c.GetType() == typeof(Repeater))
                                    {
                                        _dynamicRptr = (Repeater)_c;
                                        SetAggregates(_tQry, _gridSurfaceId);
                                        _tQry = SortModerationQuestions(_tQry, _gridSurface);
                                        _dynamicRptr.DataSource = _tQry;
                                        _dynamicRptr.DataBind();
                                        utils.disposeSession("childButtons");
                                    }
                                }
                                // Comparable grids switch to the compare panel with its dropdowns
                                // bound, and the grid itself is hidden. Otherwise, an editable
                                // grid whose first grid option allows inline editing opens its
                                // first row for editing. That needs bound items, at least one row,
                                // and an itemId column whose first value parses as an int.
                                if (_performCompare && _childSurfaceComparePanel != null)
                                {
                                    BindCompareDropdowns(_gridSurface, _surfaceFieldName);
                                    _childSurfaceComparePanel.Visible = true;
                                    _childSurfaceGrid.Visible = false;
                                }
                                else if (_dynamicRptr != null && _dynamicRptr.Items.Count > 0 && _tQry.Rows.Count > 0 && _tQry.Columns["itemId"] != null)
                                {
                                    if (!_fReadOnly && !_fControlled)
                                    {
                                        foreach (oSurfaceGridOptions gridOption in xData.GetTypedByCriteriaSpecific
                                             ("recId", typeof(oSurfaceGridOptions), "surfaceId", _gridSurface.recId.ToString(), "", "pal_"))
                                        {
                                            if (gridOption.allowEdit && gridOption.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditType.Inline)
                                            {
                                                int _childItemId = int.Parse(_tQry.Rows[0]["itemId"].ToString());
                                                RepeaterItem _rptrItem = _dynamicRptr.Items[0];
                                                EditChild(_childItemId, _rptrItem, false);
                                            }
                                            // The break means only the first grid option row
                                            // returned for the child surface is ever considered.
                                            break;
                                        }
                                    }
                                }
                            }


                        }
                    }
                }
                //Set Attachments & Notes:
                BindSurfaceAttachments(_surfaceItem.recId, false);
                BindSurfaceNotes(_surfaceItem.recId, false);

                //Lets reset our group-expander:
                String _groupToggleButtons = "";
                foreach (DataRow _rGroups in (from groups in _fObjs
                                              where groups.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.CheckGroup)
                                              select groups
                                                          ).ToList())
                {
                    Boolean _fControlled = false;
                    Boolean.TryParse(_rGroups["isControlled"].ToString(), out _fControlled);

                    // Only controlled check groups whose recId appears as a parent token in
                    // _groupControls get a toggle id "tog"+name. The ids are joined by commas, for
                    // example "togA,togB". Radio groups are not considered here.
                    int _fId = int.Parse(_rGroups["recId"].ToString());
                    String _groupName = _rGroups["surfaceFieldName"].ToString();

                    if (_fControlled)
                    {
                        if (_groupControls.Contains("|" + _fId + "|"))
                        {
                            if (_groupToggleButtons == string.Empty)
                                _groupToggleButtons = "tog" + _groupName;
                            else
                                _groupToggleButtons += "," + "tog" + _groupName;
                        }
                    }

                }
                // The toggle list is always stored in view state. On post backs it is also sent as
                // a startup script that calls ExpandSurfaceGroupAccordian with the list, which may
                // be empty.
                this.ViewState["ExpandSurfaceGroupAccordianIds"] = _groupToggleButtons;
                if (this.Page.IsPostBack)
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "expandGroupsPopulate", "ExpandSurfaceGroupAccordian('" + _groupToggleButtons + "');", true);

                //Wizard Buttons:
                if (SurfaceApp.isWizzard)
                {
                    if (this.SurfaceAppItem != null)
                        _wizardCompleted = this.SurfaceAppItem.isWizardCompleted;
                    // Admins on an unfinished wizard get the wizard buttons instead of the normal
                    // form buttons, and SetLastTabUsed receives the active top-level tabs in
                    // sequence order. This happens only when at least one such tab exists. Tab
                    // rows need non-null isActive, parentId and sequence values for Field<> to
                    // succeed.
                    if (!_wizardCompleted && _user.userType == (int)pNums.UserType.Admin)
                    {
                        EnumerableRowCollection<DataRow> _tabs = from tabs in _fObjs
                                                                 where (tabs.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Tab) && (tabs.Field<bool>("isActive").Equals(true) && tabs.Field<int>("parentId").Equals(0)))
                                                                 orderby tabs.Field<int>("sequence")
                                                                 select tabs;
                        //Since we have a Wizzard path, take the user back to the first step:
                        if (_tabs.Count() > 0)
                        {
                            // The matching tab rows are copied to a table and converted to
                            // oSurfaceField objects for the tab helpers. CopyToDataTable throws on
                            // an empty sequence, and the count check above prevents that.
                            ArrayList _tabResults = utils.ConvertDataTableToList(_tabs.CopyToDataTable(), typeof(oSurfaceField));

                            pnlWizzardButtons.Visible = true;
                            pnlFormButtons.Visible = false;
                            pnlFormButtonsSingleItem.Visible = false;
                            lnkSave.Visible = false;
                            lnkRefresh.Visible = false;
                            lnkBack.Visible = false;
                            SetLastTabUsed(_tabResults);
                        }
                    }
                    else
                    {
                        EnumerableRowCollection<DataRow> _tabs = from tabs in _fObjs
                                                                 where (tabs.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Tab) && (tabs.Field<bool>("isActive").Equals(true) && tabs.Field<int>("parentId").Equals(0)))
                                                                 orderby tabs.Field<int>("sequence")
                                                                 select tabs;
                        ArrayList _tabResults = new ArrayList();
                        //Since we have a Wizzard path, take the user back to the first step:
                        if (_tabs.Count() > 0)
                        {
                            _tabResults = utils.ConvertDataTableToList(_tabs.CopyToDataTable(), typeof(oSurfaceField));
                            // For every other wizard case, the active tab is maintained and tab
                            // visibility is set on the same ordered list, before any tab index is
                            // chosen.
                            MaintainActiveTab(_tabResults, false);
                            SetTabsVisible(_tabResults, false);
                        }

                        // Tab positioning applies only to users whose userType is at least User,
                        // and only for an item that has been saved. The comparison inside the loop
                        // reads User.userType, not the session user loaded at the top.
                        if (_user.userType >= (int)pNums.UserType.User && SurfaceApp.isWizzard && (this.SurfaceAppItem != null && this.SurfaceAppItem.recId != 0))
                        {
                            // _tTab counts tabs in sequence up to and including the first one
                            // hidden from the wizard whose accessLevel the user meets, or all tabs
                            // if there is none. For example, with four tabs and the second
                            // qualifying, _tTab is 2 and the stored index becomes 1.
                            int _tTab = 0;
                            foreach (oSurfaceField _tField in _tabResults)
                            {
                                _tTab++;
                                if (_tField.isHiddenFromWizzard && User.userType >= _tField.accessLevel)
                                    break;
                            }

                            //Set first Visible Tab Active:
                            if (_tTab > 0)
                            {

                                // The tab index lives in a hidden field on the master page. It is
                                // set only on first load and cleared on post backs.
                                HiddenField _fTabIndex = this.Page.Master.FindControl("hfTabIndex") as HiddenField;
                                if (!this.Page.IsPostBack)
                                    _fTabIndex.Value = (_tTab - 1).ToString();
                                else
                                    _fTabIndex.Value = "";
                            }
                        }


                        pnlFormButtons.Visible = true;
                        pnlFormButtonsSingleItem.Visible = false;
                        pnlWizzardButtons.Visible = false;
                        lnkSave.Visible = true;
                        lnkRefresh.Visible = true;
                        lnkBack.Visible = true;

                        // Validation groups are cleared, and each save button instead runs
                        // ValidateSurfaceWizardTabs on the client. A false return from that script
                        // cancels the post back.
                        btnSave.ValidationGroup = "";
                        btnSaveAndNew.ValidationGroup = "";
                        btnSaveBack.ValidationGroup = "";
                        btnSave.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                        btnSaveAndNew.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                        btnSaveBack.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                    }
                }
                else
                {
                    // Non-wizard surfaces always show the normal form buttons. Their active
                    // top-level tabs are set up in sequence order by SetTabsVisibleNoWizard, and
                    // only when such tabs exist.
                    pnlFormButtons.Visible = true;
                    pnlFormButtonsSingleItem.Visible = false;
                    pnlWizzardButtons.Visible = false;
                    lnkSave.Visible = true;
                    lnkRefresh.Visible = true;
                    lnkBack.Visible = true;

                    EnumerableRowCollection<DataRow> _tabs = from tabs in _customFields.AsEnumerable()
                                                             where (tabs.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Tab) && (tabs.Field<bool>("isActive").Equals(true) && tabs.Field<int>("parentId").Equals(0)))
                                                             orderby tabs.Field<int>("sequence")
                                                             select tabs;
                    ArrayList _tabResults = new ArrayList();
                    if (_tabs.Count() > 0)
                    {
                        _tabResults = utils.ConvertDataTableToList(_tabs.CopyToDataTable(), typeof(oSurfaceField));
                        SetTabsVisibleNoWizard(_tabResults, false);
                    }
                }

                //We can use a methods handler to fill OurLookupLists COllection in the Page:
                SetCustomVisible();
                // The custom visibility and add-on hooks run last, after all standard binding.
                // upSurface.Update then refreshes the update panel with everything set above.
                PerformCustomPopulateAddOn();
                upSurface.Update();
            }
        }
        catch (Exception _loadError)
        {
            // Any failure is logged through the shared handler with this method's name and the
            // session user. The browser is then redirected to the error page with false, so the
            // redirect does not end the current response.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, _loadError, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
