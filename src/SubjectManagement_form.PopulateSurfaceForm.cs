/*
 * Fills the controls of the surface form from the surface's field definitions in MainFieldTable
 * and the values stored for the current item. Each field type gets its own pass, and the group,
 * tab and button visibility are set last. The action records are read first because every later
 * pass compares field rows against their recIds. The text box pass runs before the picklist pass
 * because it records the STUD-1 Dean box that the School picklist later fills. Every pass adds
 * filled fields' parent group ids to ControlGroups, and the final step reads that string to choose
 * which toggle groups to expand. Nothing runs when ViewState says save was clicked, and any
 * exception is logged and the browser is sent to /error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using Telerik.Web.UI;
using framework_library;
using framework_business;

public partial class controls_surface_custom_SubjectManagement_form : ISurfaceBase
{
    #region Populate Surface
    /// <summary>
    /// Fills the form for _surfaceItem, whose surfaceId and recId select the stored values and
    /// whose audit fields, dates and wizard flag drive the label, group and wizard branches. When
    /// isNew is true, every field that is not controlled is enabled, even one marked read-only.
    /// IsClone has the same effect and also limits copied values to cloneable fields.
    /// </summary>
    private void PopulateSurfaceForm(oSurfaceItem _surfaceItem, bool isNew = false)
    {
        // Stays false unless the wizard section finds a SurfaceAppItem. A new item with no
        // SurfaceAppItem therefore shows the wizard buttons when the user and setup checks allow
        // it.
        bool isWizardCompleted = false;
        
        // Every exception thrown anywhere below, including failed int.Parse or bool.Parse calls on
        // field rows and invalid casts from FindControl, ends in the catch handler at the bottom.
        try
        {
            bool clickedSave = false;
            // When the flag is true, none of the population below runs, so the controls keep the
            // values that came back with the postback.
            if (ViewState["saveClicked"] != null)
            {
                // The ViewState entry must hold a boxed bool. Any other stored type makes this
                // cast throw, which sends the request to the catch handler.
                clickedSave = (bool)ViewState["saveClicked"];
            }
            if (!clickedSave)
            {

                // Each row of this table defines one field of the surface: its type, name, parent
                // group, flags and action settings. Every pass below filters it by
                // surfaceFieldTypeId.
                DataTable fieldTable = base.MainFieldTable;
                // Loads the stored values for this surface and item. The second string lines up
                // with the criteria names, so surfaceId 12 and recId 345 give "12,345". The result
                // is an EnumerableRowCollection, so each Where over it below scans the rows again.
                EnumerableRowCollection<DataRow> fieldData = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "", "pal_").AsEnumerable();
                // Enumerated many times below, once per field type. Each pass calls ToList on its
                // filter before looping.
                EnumerableRowCollection<DataRow> fieldTableRows = fieldTable.AsEnumerable();
                // When no user is in session, the access checks below run against a newly
                // constructed oUser.
                oUser _user = new oUser();
                if (utils.verifySession("user"))
                { _user = (oUser)Session["user"]; }

                // The setup code picks the client-specific branches (SHOU-1, GLOB-1 and STUD-1).
                // Several later checks call handler.ReturnSetup() again instead of using this
                // local.
                oSetup _setup = handler.ReturnSetup();
                // Nine action records are matched by type and name below. Field rows hold an
                // action recId, and the passes compare it with these items' recId to decide how a
                // value is computed. An action that is absent from the table leaves its item as
                // constructed.
                oSurfaceAction _divideActionItem = new oSurfaceAction();
                oSurfaceAction _lookupActionItem = new oSurfaceAction();
                oSurfaceAction _lookupFieldActionItem = new oSurfaceAction();
                oSurfaceAction _sumActionItem = new oSurfaceAction();
                oSurfaceAction _diffIntActionItem = new oSurfaceAction();
                oSurfaceAction _sumIntActionItem = new oSurfaceAction();
                oSurfaceAction _distinctionCountActionItem = new oSurfaceAction();
                oSurfaceAction _failedActionItem = new oSurfaceAction();
                oSurfaceAction _passedActionItem = new oSurfaceAction();
                // Scans every action row. If two rows share a type and an action name, the later
                // row overwrites the earlier one, so the last match wins.
                foreach (DataRow _actionRow in xData.GetTypedTable("recId", typeof(oSurfaceAction), "", "pal_").Rows)
                {
                    // actionType and recId go through int.Parse, and isActive through bool.Parse,
                    // so a row with an empty or non-numeric value throws and the whole population
                    // goes to the catch handler.
                    if (int.Parse(_actionRow["actionType"].ToString()) == 1)
                    {
                        // Action type 1 holds the Divide, Lookup and Lookup Field actions. Any
                        // other name under type 1 is ignored.
                        if (_actionRow["action"].ToString() == "Divide")
                        {
                            _divideActionItem.action = _actionRow["action"].ToString();
                            _divideActionItem.actionType = int.Parse(_actionRow["actionType"].ToString());
                            _divideActionItem.isActive = bool.Parse(_actionRow["isActive"].ToString());
                            // This recId is the value that each field row's "action" column is
                            // compared against in the passes below.
                            _divideActionItem.recId = int.Parse(_actionRow["recId"].ToString());
                        }
                        else if (_actionRow["action"].ToString() == "Lookup")
                        {
                            _lookupActionItem.action = _actionRow["action"].ToString();
                            _lookupActionItem.actionType = int.Parse(_actionRow["actionType"].ToString());
                            _lookupActionItem.isActive = bool.Parse(_actionRow["isActive"].ToString());
                            _lookupActionItem.recId = int.Parse(_actionRow["recId"].ToString());
                        }
                        else if (_actionRow["action"].ToString() == "Lookup Field")
                        {
                            _lookupFieldActionItem.action = _actionRow["action"].ToString();
                            _lookupFieldActionItem.actionType = int.Parse(_actionRow["actionType"].ToString());
                            _lookupFieldActionItem.isActive = bool.Parse(_actionRow["isActive"].ToString());
                            _lookupFieldActionItem.recId = int.Parse(_actionRow["recId"].ToString());
                        }
                    }
                    else if (int.Parse(_actionRow["actionType"].ToString()) == 6)
                    {
                        if (_actionRow["action"].ToString() == "Sum")
                        {
                            _sumActionItem.action = _actionRow["action"].ToString();
                            _sumActionItem.actionType = int.Parse(_actionRow["actionType"].ToString());
                            _sumActionItem.isActive = bool.Parse(_actionRow["isActive"].ToString());
                            _sumActionItem.recId = int.Parse(_actionRow["recId"].ToString());
                        }
                    }
                    else if (int.Parse(_actionRow["actionType"].ToString()) == 8)
                    {
                        if (_actionRow["action"].ToString() == "Sum")
                        {
                            _sumIntActionItem.action = _actionRow["action"].ToString();
                            _sumIntActionItem.actionType = int.Parse(_actionRow["actionType"].ToString());
                            _sumIntActionItem.isActive = bool.Parse(_actionRow["isActive"].ToString());
                            _sumIntActionItem.recId = int.Parse(_actionRow["recId"].ToString());
                        }
                        else if (_actionRow["action"].ToString() == "Difference")
                        {
                            _diffIntActionItem.action = _actionRow["action"].ToString();
                            _diffIntActionItem.actionType = int.Parse(_actionRow["actionType"].ToString());
                            _diffIntActionItem.isActive = bool.Parse(_actionRow["isActive"].ToString());
                            _diffIntActionItem.recId = int.Parse(_actionRow["recId"].ToString());
                        }
                        else if (_actionRow["action"].ToString() == "Distinction Count")
                        {
                            _distinctionCountActionItem.action = _actionRow["action"].ToString();
                            _distinctionCountActionItem.actionType = int.Parse(_actionRow["actionType"].ToString());
                            _distinctionCountActionItem.isActive = bool.Parse(_actionRow["isActive"].ToString());
                            _distinctionCountActionItem.recId = int.Parse(_actionRow["recId"].ToString());
                        }
                        else if (_actionRow["action"].ToString() == "Failed Count")
                        {
                            _failedActionItem.action = _actionRow["action"].ToString();
                            _failedActionItem.actionType = int.Parse(_actionRow["actionType"].ToString());
                            _failedActionItem.isActive = bool.Parse(_actionRow["isActive"].ToString());
                            _failedActionItem.recId = int.Parse(_actionRow["recId"].ToString());
                        }
                        else if (_actionRow["action"].ToString() == "Passed Count")
                        {
                            _passedActionItem.action = _actionRow["action"].ToString();
                            _passedActionItem.actionType = int.Parse(_actionRow["actionType"].ToString());
                            _passedActionItem.isActive = bool.Parse(_actionRow["isActive"].ToString());
                            _passedActionItem.recId = int.Parse(_actionRow["recId"].ToString());
                        }
                    }
                }

                // Set in the text box pass for a STUD-1 Profiles field ending in "Dean" that has
                // no stored text. The picklist pass fills it later from School Setup when a School
                // value is stored. If several boxes qualify, the last one found is kept.
                TextBox _dean = null;
                // Collects "|id|" tokens for parent groups that have at least one filled control,
                // for example "|14||22|". The delimiters keep the check for group 14 ("|14|") from
                // matching "|140|". The toggle step near the end reads this string.
                string ControlGroups = "";

                #region Group Fields
                // Sets visibility for the Group and Section containers, whose panel ids are "divf"
                // plus the field name. A missing panel or a row with isHidden true is left as it
                // is.
                foreach (DataRow _row in fieldTableRows.Where(groupHeads => groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Group) || groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Section)).ToList())
                {
                    string fieldName = _row["surfaceFieldName"].ToString();
                    int fieldType = int.Parse(_row["surfaceFieldTypeId"].ToString());
                    int accessLevel = 0;
                    // An empty or non-numeric accessLevel stays 0, which every user type of 0 or
                    // more passes.
                    int.TryParse(_row["accessLevel"].ToString(), out accessLevel);
                    Control _groupPanel = pnlSurfaceForm.FindControl("divf" + fieldName);
                    bool hidden = false;
                    bool.TryParse(_row["isHidden"].ToString(), out hidden);
                    if (_groupPanel != null && !hidden)
                    {
                        // SHOU-1 leaves the injury and medical aid blocks as they are
                        if (_setup.code == "SHOU-1" && (fieldName == "PatientInformation_EmployerDetailsInjuryonDuty" || fieldName == "PatientInformation_MedicalAidIfapplicable"))
                        {
                        }
                        // GLOB-1 hides type 16 groups until the wizard is completed
                        else if (_setup.code == "GLOB-1" && fieldType == (int)pNums.FieldType.Section && !_surfaceItem.isWizardCompleted)
                        {
                            _groupPanel.Visible = false;
                        }
                        else
                        {
                            // A Mimic user is judged by mimicUserType and everyone else by
                            // userType. With accessLevel 2, a non-mimic user of type 1 is hidden,
                            // and a Mimic user whose mimicUserType is 3 sees the group.
                            _groupPanel.Visible = (_user.userType >= accessLevel && _user.userType != (int)pNums.UserType.Mimic) || (_user.mimicUserType >= accessLevel && _user.userType == (int)pNums.UserType.Mimic);
                        }
                    }
                }
                #endregion


                #region Labels
                // Label fields show read-only text: a caption label "lbl" + name + "Label" and a
                // value label "lbl" + name + "Value". The value can come from the audit user, the
                // audit dates, a fixed string, this item's data or another surface's field.
                foreach (DataRow _row in fieldTableRows.Where(labels => labels.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Label)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool.TryParse(_row["isControlled"].ToString(), out isControlled);
                    bool.TryParse(_row["isReadOnly"].ToString(), out isReadOnly);

                    int surfaceId = int.Parse(_row["surfaceId"].ToString());
                    string fieldName = _row["surfaceFieldName"].ToString();
                    string fieldDisplay = _row["surfaceFieldDisplay"].ToString();
                    string controlTextDB = _row["controlText"].ToString();
                    // A non-empty controlText replaces the display text, and the caption below
                    // uses it ahead of any related field's display name.
                    if (controlTextDB != string.Empty)
                    {
                        fieldDisplay = controlTextDB;
                    }
                    // relationalSurface chooses the value source: "user", "date" or "static", or
                    // otherwise the id of a surface whose field, named by relationalFields,
                    // supplies the value.
                    string relationalSurface = _row["relationalSurface"].ToString();
                    string relationalValues = _row["relationalValues"].ToString();
                    string relationalFields = _row["relationalFields"].ToString();
                    bool defaultToCurrent = false;
                    bool.TryParse(_row["defaultToCurrent"].ToString(), out defaultToCurrent);
                    bool isComparable = false;
                    bool.TryParse(_row["isComparable"].ToString(), out isComparable);
                    int surfaceDateTypeId = 0;
                    int.TryParse(_row["surfaceDateTypeId"].ToString(), out surfaceDateTypeId);
                    int actionType = 0;
                    int.TryParse(_row["actionType"].ToString(), out actionType);
                    int action = 0;
                    int.TryParse(_row["action"].ToString(), out action);
                    int actionSource = 0;
                    int.TryParse(_row["actionSource"].ToString(), out actionSource);
                    string actionValue = _row["actionValue"].ToString();
                    int _recId = int.Parse(_row["recId"].ToString());
                    // Starts as the current item's recId. The cross-surface branch may replace it
                    // with a child or parent item id, and the attachment and note bindings read it
                    // as well.
                    string _itemid = _surfaceItem.recId.ToString();

                    // For a read-only label, the control "srt" + name is searched from this user
                    // control rather than pnlSurfaceForm and is hidden. Neither the caption nor
                    // the value label is set.
                    if (isReadOnly)
                    {
                        Control _ctrl = FindControl("srt" + fieldName);
                        if (_ctrl != null)
                        {
                            _ctrl.Visible = false;
                        }
                    }
                    else
                    {
                        bool overrideVisibility = false;
                        string fieldText = string.Empty;
                        string fieldText1 = string.Empty;
                        if (relationalSurface == "user")
                        {
                            // Shows the last editor, or the creator when updatedBy is 0 or less.
                            // If several users matched, the last one would win.
                            foreach (ovUserShared _user1 in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", _surfaceItem.updatedBy > 0 ? _surfaceItem.updatedBy.ToString() : _surfaceItem.createdBy.ToString()))
                            {
                                fieldText = fieldDisplay;
                                fieldText1 = _user1.userDisplay;
                            }
                        }
                        else if (relationalSurface == "date")
                        {
                            // Dates on or before 1901-01-01 count as unset. The value uses
                            // dateUpdated when it is set and dateCreated otherwise, in the "g"
                            // format (short date and short time of the current culture). With
                            // neither date set, both texts stay empty.
                            if (_surfaceItem.dateCreated > new DateTime(1901, 1, 1) || _surfaceItem.dateUpdated > new DateTime(1901, 1, 1))
                            {
                                fieldText = fieldDisplay;
                                fieldText1 = string.Format("{0:g}", _surfaceItem.dateUpdated > new DateTime(1901, 1, 1) ? _surfaceItem.dateUpdated : _surfaceItem.dateCreated);
                            }
                        }
                        else if (relationalSurface == "static")
                        {
                            // relationalValues is shown as a literal, so the value label carries
                            // exactly that configured text.
                            fieldText = fieldDisplay;
                            fieldText1 = relationalValues;
                        }
                        else
                        {
                            // For a saved item, the first stored row for this label's recId
                            // supplies the text. If none exists, the value label is set to empty.
                            if (_itemid != "0")
                            {
                                fieldText = fieldDisplay;
                                foreach (DataRow _dr in fieldData.Where(a => a.Field<int>("surfaceFieldID").Equals(int.Parse(_row["recId"].ToString()))).ToList())
                                {
                                    fieldText1 = _dr["surfaceFieldValueChar"].ToString();
                                    break;
                                }
                            }
                            else if (SurfaceApp.isLinkedSurface && relationalSurface != SurfaceApp.recId.ToString())
                            {
                                fieldText = fieldDisplay;
                                foreach (DataRow _dr in fieldData.Where(a => a.Field<int>("surfaceFieldID").Equals(int.Parse(_row["recId"].ToString()))).ToList())
                                {
                                    fieldText1 = _dr["surfaceFieldValueChar"].ToString();
                                    break;
                                }

                            }
                            else
                            {
                                // Reads a field from another surface. The item id on that surface
                                // is resolved first, then the value is formatted according to the
                                // related field's type.
                                bool isParentDataAvailbale = false;
                                // For each field named in relationalFields, this looks on that
                                // field's surface for a "parentSurfaceItemId" field whose numeric
                                // value equals this item's recId. The owning item of such a row, a
                                // related item that points back at this one, becomes _itemid, and
                                // the last match wins.
                                if (relationalSurface != _surfaceItem.surfaceId.ToString())
                                {
                                    foreach (oSurfaceField _table in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", relationalFields))
                                    {
                                        foreach (oSurfaceField _field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", _table.surfaceId.ToString() + ",parentSurfaceItemId"))
                                        {
                                            foreach (oSurfaceFieldData _data in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceFieldValueNum", _field.surfaceId.ToString() + "," + _field.recId.ToString() + "," + _surfaceItem.recId.ToString()))
                                            {
                                                isParentDataAvailbale = true;
                                                _itemid = _data.surfaceItemId.ToString();
                                            }
                                        }
                                    }
                                }
                                // With no child found, a surface other than this item's own falls
                                // back to the form's ParentSurfaceItemId when it is positive.
                                // Otherwise _itemid keeps this item's recId.
                                if (!isParentDataAvailbale)
                                {
                                    if (relationalSurface != _surfaceItem.surfaceId.ToString() && ParentSurfaceItemId > 0)
                                    {
                                        _itemid = ParentSurfaceItemId.ToString();
                                    }
                                }

                                // For the related field, its display name becomes the caption
                                // fallback. Each stored row for the resolved item is formatted by
                                // type, so for most types the last row decides the text.
                                foreach (oSurfaceField _field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,recId", relationalSurface.ToString() + "," + relationalFields.ToString()))
                                {
                                    fieldText = _field.surfaceFieldDisplay;
                                    foreach (oSurfaceFieldData _data in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", relationalSurface.ToString() + "," + relationalFields.ToString() + "," + _itemid))
                                    {
                                        // The related field's type id is converted to the enum. An
                                        // id that matches no case leaves fieldText1 unchanged.
                                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), _field.surfaceFieldTypeId))
                                        {
                                            case pNums.FieldType.Text:
                                            case pNums.FieldType.Email:
                                            case pNums.FieldType.ClearText:
                                            case pNums.FieldType.MultiLineText:
                                                fieldText1 = _data.surfaceFieldValueChar;
                                                break;
                                            case pNums.FieldType.Number:
                                                fieldText1 = _data.surfaceFieldValueNum.ToString();
                                                break;
                                            case pNums.FieldType.Decimal:
                                                fieldText1 = _data.surfaceFieldValueDecimal.ToString();
                                                break;
                                            case pNums.FieldType.Date:

                                                // The format comes from the label row's
                                                // surfaceDateTypeId, not from the related field's.
                                                // MonthYear gives the full month name and the year,
                                                // Year gives the four-digit year, and anything else
                                                // gives day/month/year.
                                                string dateFormat = "dd/MM/yyyy";
                                                if (surfaceDateTypeId == pNums.SurfaceDateType.MonthYear)
                                                {
                                                    dateFormat = "MMMM yyyy";
                                                }
                                                else if (surfaceDateTypeId == pNums.SurfaceDateType.Year)
                                                {
                                                    dateFormat = "yyyy";
                                                }
                                                fieldText1 = _data.surfaceFieldValueDate.ToString(dateFormat);
                                                break;

                                            // The stored lookup id is turned into the lookup's
                                            // display text. When no lookup row matches, the text
                                            // is empty.
                                            case pNums.FieldType.Lookup:
                                            case pNums.FieldType.StudentApplicationStatePicklist:
                                                fieldText1 = "";
                                                foreach (oSurfaceLookup _item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _data.surfaceFieldLookupID.ToString()))
                                                {
                                                    fieldText1 = _item.display;
                                                    break;
                                                }
                                                break;
                                            case pNums.FieldType.Checkbox:
                                                // A stored true shows "Yes" and anything else shows
                                                // "No".
                                                if (_data.surfaceFieldValueBool)
                                                {
                                                    fieldText1 = "Yes";
                                                }
                                                else
                                                {
                                                    fieldText1 = "No";
                                                }
                                                break;
                                            // Calculated fields have four branches: a Lookup
                                            // action recomputes the value through CalculateLookup,
                                            // other type 1 actions show the decimal or an age, a
                                            // type 6 Sum on the label row aggregates, and
                                            // everything else shows the stored text.
                                            case pNums.FieldType.Calculation:
                                                fieldText1 = "";

                                                // The source field is looked up in this form's own
                                                // field table by recId == actionSource, and its
                                                // value comes from this item's stored data. The last
                                                // stored row sets _returnValue. For a Number source
                                                // whose stored value is 7, _returnValue becomes 7
                                                // and the label shows CalculateLookup(_row, 7).
                                                if (_field.actionType == 1 && _field.action == _lookupActionItem.recId)
                                                {
                                                    decimal _returnValue = 0;
                                                    bool _result = false;
                                                    foreach (DataRow _row1 in fieldTableRows.Where(field => field.Field<int>("recId").Equals(_field.actionSource)).ToList())
                                                    {
                                                        int _linkedRecId = int.Parse(_row1["recId"].ToString());

                                                        int _calculationFieldType = int.Parse(_row1["surfaceFieldTypeId"].ToString());
                                                        foreach (DataRow _row2 in fieldData.Where(field1 => field1.Field<int>("surfaceFieldID").Equals(_linkedRecId)).ToList())
                                                        {
                                                            string _char = _row2["surfaceFieldValueChar"].ToString();
                                                            // An empty or non-numeric number or decimal column
                                                            // is read as 0.
                                                            int _number = 0;
                                                            int.TryParse(_row2["surfaceFieldValueNum"].ToString(), out _number);
                                                            decimal _decimal = 0;
                                                            decimal.TryParse(_row2["surfaceFieldValueDecimal"].ToString(), out _decimal);
                                                            if (_calculationFieldType == (int)pNums.FieldType.Number)
                                                            {
                                                                // Parsing an int's own string always succeeds, so a
                                                                // Number source always sets _result to true.
                                                                _result = decimal.TryParse(_number.ToString(), out _returnValue);
                                                            }
                                                            else if (_calculationFieldType == (int)pNums.FieldType.Decimal)
                                                            {
                                                                _result = true;
                                                                _returnValue = _decimal;
                                                            }
                                                            else
                                                            {
                                                                // Any other source type is parsed from its text.
                                                                // "abc" fails, _result is false, and the label is
                                                                // left empty.
                                                                _result = decimal.TryParse(_char, out _returnValue);
                                                            }
                                                        }
                                                    }
                                                    // _result stays false when the source field has no
                                                    // stored row or its text is not numeric, and then
                                                    // the empty text stands.
                                                    if (_result)
                                                    {
                                                        fieldText1 = CalculateLookup(_row, _returnValue);
                                                    }
                                                }
                                                else if (_field.actionType == 1 && _field.action != _divideActionItem.recId)
                                                {
                                                    fieldText1 = utils.returnFormattedDecimal(Convert.ToString(_data.surfaceFieldValueDecimal));

                                                    foreach (oSurfaceAction _oSurfaceAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", _field.action.ToString()))
                                                    {
                                                        if (_oSurfaceAction.action != "Age") { break; }
                                                        DateTime? ddate = null;
                                                        // The source date comes from the same surface and
                                                        // the same item as the stored value, in the field
                                                        // named by actionSource. Only the first match is
                                                        // used.
                                                        foreach (oSurfaceFieldData _sourceData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", _field.surfaceId + "," + _data.surfaceItemId + "," + _field.actionSource))
                                                        {
                                                            ddate = _sourceData.surfaceFieldValueDate;
                                                            break;
                                                        }
                                                        if (ddate == null) { break; }
                                                        fieldText1 = utils.FormatAge(Convert.ToDateTime(ddate), DateTime.Now).years.ToString();
                                                        break;
                                                    }
                                                }
                                                else if (actionType == 6 && action == _sumActionItem.recId)
                                                {
                                                    int _value = 0;
                                                    if (int.TryParse(actionValue, out _value))
                                                    {
                                                        fieldText1 = utils.returnFormattedDecimal(xData.GetSurfaceAggregationSum(_value, actionSource, _surfaceItem.recId).ToString());
                                                    }
                                                }
                                                else
                                                {
                                                    // Any other calculation, including a Divide action
                                                    // on the related field, shows the stored text as it
                                                    // is.
                                                    fieldText1 = _data.surfaceFieldValueChar;
                                                }
                                                break;
                                            // Stored text is a "~|~"-separated list of lookup ids,
                                            // each of which may carry "~R~" followed by reason
                                            // text, which is dropped. For "4~|~9~R~late", lookups
                                            // 4 and 9 are looked up and their display texts are
                                            // joined with ", ". Ids with no lookup row are
                                            // skipped.
                                            case pNums.FieldType.MultipleCheckboxes:
                                                fieldText1 = string.Empty;
                                                string[] _multipleCheckBoxValues = _data.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None);
                                                for (int index = 0; index < _multipleCheckBoxValues.Length; index++)
                                                {
                                                    string _value = _multipleCheckBoxValues[index];
                                                    string _newValue = string.Empty;
                                                    if (_value.IndexOf("~R~") >= 0)
                                                    {
                                                        _newValue = _value.Substring(0, _value.IndexOf("~R~"));
                                                    }
                                                    else
                                                    {
                                                        _newValue = _value;
                                                    }
                                                    foreach (oSurfaceLookup _item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _newValue))
                                                    {
                                                        if (fieldText1 == string.Empty)
                                                        {
                                                            fieldText1 = _item.display;
                                                        }
                                                        else
                                                        {
                                                            fieldText1 = fieldText1 + ", " + _item.display;
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            // The div with id name + "Div" gets the stored file
                                            // under /upload/surface/ as its background. Setting
                                            // overrideVisibility keeps the value label below from
                                            // being written.
                                            case pNums.FieldType.Picture:
                                                HtmlGenericControl _editDiv = (HtmlGenericControl)pnlSurfaceForm.FindControl(fieldName + "Div");
                                                if (_editDiv != null)
                                                {
                                                    string _src = "/images/placeholder.png";
                                                    _editDiv.Style.Add("background-image", "url(" + _src + ")");
                                                }
                                                if (_editDiv != null)
                                                {
                                                    string _src = "/upload/surface/" + _data.surfaceFieldValueChar;
                                                    _editDiv.Style.Add("background-image", "url(" + _src + ")");
                                                }
                                                overrideVisibility = true;
                                                break;
                                            case pNums.FieldType.Attachment:

                                                // Find the container.
                                                var _attachmentPanel = (HtmlGenericControl)pnlSurfaceForm.FindControl(
                                                    string.Format("{0}LabelfAttachments", fieldName));
                                                // A non-numeric or zero item id skips the binding,
                                                // so an unsaved item shows no attachments. The
                                                // related field's own name is passed along with the
                                                // panel.
                                                int _surfaceItemId = 0;
                                                int.TryParse(_itemid, out _surfaceItemId);

                                                if (_attachmentPanel != null && _surfaceItemId > 0)
                                                {
                                                    // Bind to the database.
                                                    BindAttachments(_surfaceItemId, _attachmentPanel, _field.surfaceFieldName);
                                                }

                                                break;
                                            case pNums.FieldType.NoteControl:

                                                var _noteContainer = (HtmlGenericControl)pnlSurfaceForm.FindControl(
                                                    string.Format("{0}LabelfNotes", fieldName));
                                                // As with attachments, notes bind only for a
                                                // positive resolved item id and only when the
                                                // "LabelfNotes" container exists.
                                                int _notesItemId = 0;
                                                int.TryParse(_itemid, out _notesItemId);
                                                if (_noteContainer != null && _notesItemId > 0)
                                                {
                                                    BindNotes(_notesItemId, _noteContainer);
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                        }

                        // The caption uses fieldDisplay, which controlText may have replaced, and
                        // uses the related field's display name only when that is empty.
                        Label _label = (Label)pnlSurfaceForm.FindControl("lbl" + fieldName + "Label");
                        if (_label != null)
                        {
                            if (!string.IsNullOrEmpty(fieldDisplay))
                            {
                                _label.Text = fieldDisplay;
                            }
                            else
                            {
                                _label.Text = fieldText;
                            }
                        }

                        // The value is HTML-encoded before display, so stored markup shows as
                        // text. Picture fields skip this step because their value went into the
                        // div's background.
                        if (!overrideVisibility)
                        {
                            Label _fieldValue = (Label)pnlSurfaceForm.FindControl("lbl" + fieldName + "Value");
                            if (_fieldValue != null) _fieldValue.Text = Server.HtmlEncode(fieldText1);
                        }
                    }
                    ControlGroups = ControlGroups ?? "";
                }
                // END LABELS
                #endregion

                #region Text Boxes
                foreach (DataRow _row in fieldTableRows.Where(textboxes => textboxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Textbox)).ToList())
                {
                    // Text box pass. The control's id equals surfaceFieldName, and a control of
                    // another type makes the cast throw.
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;
                    bool.TryParse(_row["isControlled"].ToString(), out isControlled);
                    bool.TryParse(_row["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(_row["isCloneable"].ToString(), out isCloneable);
                    // This enable rule is used by every editable pass: read-only or controlled
                    // fields start disabled. New items, clones and unfinished wizard items
                    // re-enable every field that is not controlled. For example, isReadOnly true,
                    // isControlled false and isNew true gives an enabled box.
                    bool enableControl = isReadOnly || isControlled ? false : true;
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (!isControlled)
                        { enableControl = true; }
                    }

                    int _recId = int.Parse(_row["recId"].ToString());
                    int parentRecId = int.Parse(_row["parentId"].ToString());
                    string fieldName = _row["surfaceFieldName"].ToString();
                    int actionType = 0;
                    int.TryParse(_row["actionType"].ToString(), out actionType);
                    int action = 0;
                    int.TryParse(_row["action"].ToString(), out action);

                    TextBox _txtBx = (TextBox)pnlSurfaceForm.FindControl(fieldName);
                    if (_txtBx != null)
                    {
                        // The box is cleared first so that an item with no stored value shows
                        // empty text instead of text left over from the previous state.
                        _txtBx.Text = "";
                        // A Lookup Field action takes its value from
                        // sp_GetSurfaceActionLookupFieldValue for this field and item, using the
                        // first column of the first row. The box is always disabled because the
                        // value is computed.
                        if (actionType == 1 && action == _lookupFieldActionItem.recId)
                        {
                            List<oDynamicParam> sqlparam = new List<oDynamicParam>();
                            oDynamicParam paramLookupFieldSurfaceFieldId = new oDynamicParam();
                            paramLookupFieldSurfaceFieldId.paramDisplayName = "surfaceFieldId";
                            paramLookupFieldSurfaceFieldId.paramObject = _recId;
                            sqlparam.Add(paramLookupFieldSurfaceFieldId);

                            oDynamicParam paramLookupFieldSurfaceItemId = new oDynamicParam();
                            paramLookupFieldSurfaceItemId.paramDisplayName = "surfaceItemId";
                            paramLookupFieldSurfaceItemId.paramObject = _surfaceItem.recId;
                            sqlparam.Add(paramLookupFieldSurfaceItemId);

                            DataTable _returnValue = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), 
                                "sp_GetSurfaceActionLookupFieldValue", sqlparam);
                            if (_returnValue != null && _returnValue.Rows.Count > 0)
                            {
                                _txtBx.Text = _returnValue.Rows[0][0].ToString();
                            }
                            enableControl = false;

                        }
                        else if (!IsClone || (IsClone && isCloneable))
                        {
                            foreach (DataRow _row1 in fieldData.Where(field => field.Field<int>("surfaceFieldID").Equals(_recId)).ToList())
                            {
                                _txtBx.Text = _row1["surfaceFieldValueChar"].ToString();
                                break;
                            }
                        } 
                        
                        // Records the empty Dean box so the School picklist below can fill it.
                        // This check only works because this pass runs before the picklist pass.
                        if (handler.ReturnSetup().code == "STUD-1" &&
                             base.SurfaceApp.name == "Profiles"
                            && fieldName.EndsWith("Dean")
                            && _txtBx.Text == "")
                        {
                            _dean = _txtBx;
                        }

                        // In STUD-1 DeviceManagement, any text box whose name contains "Profiles"
                        // is always disabled, overriding the rule above.
                        if (handler.ReturnSetup().code == "STUD-1" && 
                            base.SurfaceApp.name == "DeviceManagement" &&
                            fieldName.Contains("Profiles"))
                        {
                            enableControl = false;
                        }

                        _txtBx.Enabled = enableControl;

                        // A box with text marks its parent group as filled, which lets a toggle
                        // group holding it be expanded.
                        if (_txtBx.Text != "" && !ControlGroups.Contains("|" + parentRecId + "|"))
                        { ControlGroups = ControlGroups + "|" + parentRecId + "|"; };
                    }
                } // TEXTBOX
                #endregion

                #region Number Boxes

                // NUMBERBOX
                foreach (DataRow _row in fieldTableRows.Where(numboxes => numboxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Number)).ToList())
                {
                    #region Load Number Box

                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;
                    bool.TryParse(_row["isControlled"].ToString(), out isControlled);
                    bool.TryParse(_row["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(_row["isCloneable"].ToString(), out isCloneable);
                    // Uses the same enable rule as the text boxes. A controlled box stays disabled
                    // because enableControl is false for it.
                    bool enableControl = isReadOnly || isControlled ? false : true;
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (!isControlled)
                        { enableControl = true; }   
                    }

                    int _recId = int.Parse(_row["recId"].ToString());
                    int parentRecId = int.Parse(_row["parentId"].ToString());
                    string fieldName = _row["surfaceFieldName"].ToString();
                    string displayName = _row["surfaceFieldDisplay"].ToString();
                    string controlledValue = _row["controlledValue"].ToString();
                    int actionType = 0;
                    int.TryParse(_row["actionType"].ToString(), out actionType);
                    int action = 0;
                    int.TryParse(_row["action"].ToString(), out action);
                    int actionSource = 0;
                    int.TryParse(_row["actionSource"].ToString(), out actionSource);
                    string actionValue = _row["actionValue"].ToString();

                    TextBox _txtNum = (TextBox)pnlSurfaceForm.FindControl(fieldName);
                    if (_txtNum != null)
                    {

                        #region Set Controlled Value
                        // A controlled box shows controlledValue plus one and is disabled. For
                        // example, "41" becomes "42", and an empty or non-numeric value becomes
                        // "1".
                        if (isControlled)
                        {
                            int iControlledValue = 0;
                            int.TryParse(controlledValue, out iControlledValue);
                            iControlledValue++;

                            _txtNum.Enabled = false;
                            _txtNum.Text = iControlledValue.ToString();
                        }
                        else
                            _txtNum.Text = "";
                        #endregion

                        #region Set Control State and Value

                        // STUD-1 boxes whose display name starts with "% of Subjects Failed" are
                        // computed by a stored procedure from the surface id and the app item id.
                        // The value is floored, so 66.7 shows "66". An empty result leaves the
                        // text as it was, a non-numeric one throws into the catch handler, and an
                        // app item id of 0 skips the call and leaves the box's enable state alone.
                        if (_setup.code == "STUD-1" && displayName.StartsWith("% of Subjects Failed"))
                        {
                            if (this.SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> _controlDataParams = new List<oDynamicParam>();
                                oDynamicParam paramSurfaceId = new oDynamicParam();
                                paramSurfaceId.paramDisplayName = "surfaceId";
                                paramSurfaceId.paramObject = _surfaceItem.surfaceId;
                                _controlDataParams.Add(paramSurfaceId);

                                oDynamicParam paramParentSurfaceItemId = new oDynamicParam();
                                paramParentSurfaceItemId.paramDisplayName = "surfaceItemId";
                                paramParentSurfaceItemId.paramObject = this.SurfaceAppItemId;
                                _controlDataParams.Add(paramParentSurfaceItemId);

                                DataTable _returnValue = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData),
                                    "sp_STUD1_CalculatePercentageTertiarySubjectsFailed", _controlDataParams);
                                if (_returnValue != null && _returnValue.Rows.Count > 0)
                                {
                                    if (_returnValue.Rows[0][0].ToString() != "")
                                    {
                                        decimal returnValue = Convert.ToDecimal(_returnValue.Rows[0][0].ToString());
                                        _txtNum.Text = Math.Floor(returnValue).ToString();
                                    }
                                }
                                enableControl = false;
                            }
                        }
                        else if (_setup.code == "STUD-1" 
                            && displayName.StartsWith("% of Subjects Passed"))
                        {
                            if (this.SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> _controlDataParams = new List<oDynamicParam>();
                                oDynamicParam paramSurfaceId = new oDynamicParam();
                                paramSurfaceId.paramDisplayName = "surfaceId";
                                paramSurfaceId.paramObject = _surfaceItem.surfaceId;
                                _controlDataParams.Add(paramSurfaceId);

                                oDynamicParam paramParentSurfaceItemId = new oDynamicParam();
                                paramParentSurfaceItemId.paramDisplayName = "surfaceItemId";
                                paramParentSurfaceItemId.paramObject = this.SurfaceAppItemId;
                                _controlDataParams.Add(paramParentSurfaceItemId);

                                DataTable _returnValue = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData),
                                    "sp_STUD1_CalculatePercentageTertiarySubjectsPassed", _controlDataParams);
                                if (_returnValue != null && _returnValue.Rows.Count > 0)
                                {
                                    if (_returnValue.Rows[0][0].ToString() != "")
                                    {
                                        decimal returnValue = Convert.ToDecimal(_returnValue.Rows[0][0].ToString());
                                        _txtNum.Text = Math.Floor(returnValue).ToString();
                                    }
                                }
                                enableControl = false;
                            }
                        }
                        else if (_setup.code == "STUD-1" && 
                                displayName.StartsWith("Course Aggregate"))
                        {
                            if (this.SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> _controlDataParams = new List<oDynamicParam>();
                                oDynamicParam paramSurfaceId = new oDynamicParam();
                                paramSurfaceId.paramDisplayName = "surfaceId";
                                paramSurfaceId.paramObject = _surfaceItem.surfaceId;
                                _controlDataParams.Add(paramSurfaceId);

                                oDynamicParam paramParentSurfaceItemId = new oDynamicParam();
                                paramParentSurfaceItemId.paramDisplayName = "surfaceItemId";
                                paramParentSurfaceItemId.paramObject = this.SurfaceAppItemId;
                                _controlDataParams.Add(paramParentSurfaceItemId);

                                DataTable _returnValue = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData),
                                    "sp_STUD1_CalculateTertiaryAggregate", _controlDataParams);
                                if (_returnValue != null && _returnValue.Rows.Count > 0)
                                {
                                    if (_returnValue.Rows[0][0].ToString() != "")
                                    {
                                        decimal returnValue = Convert.ToDecimal(_returnValue.Rows[0][0].ToString());
                                        _txtNum.Text = Math.Floor(returnValue).ToString();
                                    }
                                }
                                enableControl = false;
                            }
                        }
                        else if (!IsClone || (IsClone && isCloneable) || (IsClone && !isControlled))
                        {
                            // Every aggregate result is floored to a whole number for display, so
                            // a sum of 12.9 shows "12".
                            if (actionType == 6 && action == _sumActionItem.recId)
                            {
                                int _value = 0;
                                if (int.TryParse(actionValue, out _value))
                                {
                                    decimal _returnValue = xData.GetSurfaceAggregationSum(_value, actionSource, _surfaceItem.recId);
                                    _txtNum.Text = Math.Floor(_returnValue).ToString();
                                }
                            }
                            else if (actionType == 8 && action == _sumIntActionItem.recId)
                            {
                                decimal _returnValue = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, actionValue);
                                _txtNum.Text = Math.Floor(_returnValue).ToString();
                            }
                            else if (actionType == 8 && action == _distinctionCountActionItem.recId) //Action Distinction Count
                            {
                                decimal _returnValue = xData.GetSurfaceFieldAggregationDistinction(_surfaceItem.recId, actionValue);
                                _txtNum.Text = Math.Floor(_returnValue).ToString();
                            }
                            else if (actionType == 8 && action == _failedActionItem.recId) //Action Failed Count
                            {
                                decimal _returnValue = xData.GetSurfaceFieldAggregationFailed(_surfaceItem.recId, actionValue);
                                _txtNum.Text = Math.Floor(_returnValue).ToString();
                            }
                            else if (actionType == 8 && action == _passedActionItem.recId) //Action Passed Count
                            {
                                decimal _returnValue = xData.GetSurfaceFieldAggregationPassed(_surfaceItem.recId, actionValue);
                                _txtNum.Text = Math.Floor(_returnValue).ToString();
                            }

                            else
                            {
                                // Fields with no action show the first stored numeric value. If
                                // none exists, the text keeps what the controlled step set.
                                foreach (DataRow _row1 in fieldData.Where(field => field.Field<int>("surfaceFieldID").Equals(_recId)).ToList())
                                {
                                    _txtNum.Text = _row1["surfaceFieldValueNum"].ToString();
                                    break;
                                }
                            }
                        }
                        // && binds tighter than ||, so each pair is tested on its own. Any of the
                        // five aggregate actions locks the box whatever the enable rule said.
                        if (actionType == 6 && action == _sumActionItem.recId || actionType == 8 && action == _distinctionCountActionItem.recId || actionType == 8 && action == _failedActionItem.recId || actionType == 8 && action == _passedActionItem.recId
                            || actionType == 8 && action == _sumIntActionItem.recId)
                        {
                            _txtNum.Enabled = false;
                        }
                        else
                        {
                            _txtNum.Enabled = enableControl;
                        }

                        #endregion
                        
                        // Records the parent group when the box has text, including text that came
                        // from a controlled value or an aggregate.
                        if (_txtNum.Text != "" && !ControlGroups.Contains("|" + parentRecId + "|"))
                        { ControlGroups = ControlGroups + "|" + parentRecId + "|"; }

                    }
                    // END NUMBERBOX

                    #endregion
                } // NUMBERBOX
                #endregion

                #region Decimal Boxes
                // DECIMALBOX
                foreach (DataRow _row in fieldTableRows.Where(decboxes => decboxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Decimal)).ToList())
                {
                    #region Load Dec Box

                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;
                    bool.TryParse(_row["isControlled"].ToString(), out isControlled);
                    bool.TryParse(_row["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(_row["isCloneable"].ToString(), out isCloneable);
                    // Same enable rule as the other passes. The decimal branches below then
                    // overwrite the enable state for computed values.
                    bool enableControl = isReadOnly || isControlled ? false : true;
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (!isControlled)
                        { enableControl = true; }   
                    }

                    int _recId = int.Parse(_row["recId"].ToString());
                    int parentRecId = int.Parse(_row["parentId"].ToString());
                    string fieldName = _row["surfaceFieldName"].ToString();
                    string fieldLabel = _row["surfaceFieldDisplay"].ToString();
                    int actionType = 0;
                    int.TryParse(_row["actionType"].ToString(), out actionType);
                    int action = 0;
                    int.TryParse(_row["action"].ToString(), out action);
                    int actionSource = 0;
                    int.TryParse(_row["actionSource"].ToString(), out actionSource);
                    string actionValue = _row["actionValue"].ToString();

                    TextBox _txtDec = (TextBox)pnlSurfaceForm.FindControl(fieldName);
                    if (_txtDec != null)
                    {
                        _txtDec.Text = "";
                        // STUD-1 income-portion fields send an option derived from their label:
                        // "Primary" when the label contains "Primary", otherwise "Member" when it
                        // contains "Member", otherwise empty. A label holding both words gets
                        // "Primary".
                        if (_setup.code == "STUD-1" && fieldLabel.StartsWith("Portion of Total Monthly Income"))
                        {
                            if (this.SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> _controlDataParams = new List<oDynamicParam>();
                                oDynamicParam paramSurfaceId = new oDynamicParam();
                                paramSurfaceId.paramDisplayName = "surfaceId";
                                paramSurfaceId.paramObject = _surfaceItem.surfaceId;
                                _controlDataParams.Add(paramSurfaceId);

                                oDynamicParam paramParentSurfaceItemId = new oDynamicParam();
                                paramParentSurfaceItemId.paramDisplayName = "surfaceItemId";
                                paramParentSurfaceItemId.paramObject = this.SurfaceAppItemId;
                                _controlDataParams.Add(paramParentSurfaceItemId);

                                oDynamicParam paramOption = new oDynamicParam();
                                paramOption.paramDisplayName = "option";
                                paramOption.paramObject = fieldLabel.Contains("Primary") ? "Primary" : fieldLabel.Contains("Member") ? "Member" : "";
                                _controlDataParams.Add(paramOption);

                                DataTable _returnValue = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), 
                                    "sp_STUD1_CalculatePortionOfTotalMonthlyIncome", _controlDataParams);
                                if (_returnValue != null && _returnValue.Rows.Count > 0)
                                {
                                    _txtDec.Text = utils.returnFormattedDecimal(_returnValue.Rows[0][0].ToString());
                                }
                                enableControl = false;
                            }
                        }
                        else if (actionType == 6 && action == _sumActionItem.recId)
                        {
                            int _value = 0;
                            if (int.TryParse(actionValue, out _value))
                            {
                                decimal _returnValue = xData.GetSurfaceAggregationSum(_value, actionSource, _surfaceItem.recId);
                                _txtDec.Text = utils.returnFormattedDecimal(Convert.ToString(_returnValue));
                            }
                        }

                        else if (actionType == 8 && action == _sumIntActionItem.recId)
                        {
                            decimal _returnValue = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, actionValue);
                            _txtDec.Text = utils.returnFormattedDecimal(_returnValue.ToString());
                        }
                        else if (actionType == 8 && action == _diffIntActionItem.recId)
                        {
                            decimal _returnValue = xData.GetSurfaceFieldAggregationDiff(_surfaceItem.recId, actionValue);
                            _txtDec.Text = utils.returnFormattedDecimal(_returnValue.ToString());
                        }
                        else if (!IsClone || (IsClone && isCloneable))
                        {
                            foreach (DataRow _row1 in fieldData.Where(field => field.Field<int>("surfaceFieldID").Equals(_recId)).ToList())
                            {
                                _txtDec.Text = utils.returnFormattedDecimal(_row1["surfaceFieldValueDecimal"].ToString());
                                break;
                            }
                        }
                        // Unlike the number pass, any type 8 action disables the box, even one
                        // that matched none of the branches above.
                        if (actionType == 6 && action == _sumActionItem.recId || actionType == 8)
                        {
                            _txtDec.Enabled = false;
                        }
                        else
                        {
                            _txtDec.Enabled = enableControl;
                        }

                        if (_txtDec.Text != "" && !ControlGroups.Contains("|" + parentRecId + "|"))
                        { ControlGroups = ControlGroups + "|" + parentRecId + "|"; };
                    }
                    // END DECIMALBOX

                    #endregion
                } // DECIMALBOX

                #endregion

                #region Picklist
                // PICKLIST
                foreach (DataRow _row in fieldTableRows.Where(piclists => piclists.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Dropdown)).ToList())
                {
                    #region Load Pick List

                    // Picklist pass. isCustomSource means the items come from a SQL query built
                    // from the row's relational columns instead of from lookups or modules.
                    bool isCustomSource = false;
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;
                    bool.TryParse(_row["isCustomSource"].ToString(), out isCustomSource);
                    bool.TryParse(_row["isControlled"].ToString(), out isControlled);
                    bool.TryParse(_row["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(_row["isCloneable"].ToString(), out isCloneable);
                    bool enableControl = isReadOnly || isControlled ? false : true;
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (!isControlled)
                        { enableControl = true; }   
                    }

                    int _recId = int.Parse(_row["recId"].ToString());
                    int parentRecId = int.Parse(_row["parentId"].ToString());
                    string fieldName = _row["surfaceFieldName"].ToString();
                    string displayName = _row["surfaceFieldDisplay"].ToString();
                    string relObj = _row["relationalObject"].ToString();
                    string relField = _row["relationalFields"].ToString();
                    string relValue = _row["relationalValues"].ToString();
                    string relOrder = _row["relationalOrderBy"].ToString();
                    string relWhere = _row["relationalWhere"].ToString();
                    int lookupCategory = 0;
                    int.TryParse(_row["lookupCategory"].ToString(), out lookupCategory);
                    DropDownList _ctrl = (DropDownList)pnlSurfaceForm.FindControl(fieldName);
                    // The optional reason box ("reason" + name) and its validator ("req" + name)
                    // go with the picklist. The reason text is cleared first and refilled only
                    // from a stored value below.
                    TextBox _reason = (TextBox)pnlSurfaceForm.FindControl("reason" + fieldName);
                    RequiredFieldValidator _reqReason = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + fieldName);
                    if (_reason != null)
                        _reason.Text = "";
                    if (_ctrl != null && !clickedSave)
                    {
                        #region Custom Source
                        // Builds the query from the relational columns. With relValue "Id",
                        // relField "First,Last" and relObj "People", it gives "Select Id, First +
                        // ' ' + Last AS Display FROM People ". The WHERE and ORDER BY parts are
                        // added only when configured, and a "select" item with value "0" goes
                        // first.
                        if (isCustomSource)
                        {
                            if (relObj != string.Empty)
                            {
                                string fields = string.Empty;
                                string[] fieldsData = relField.Split(char.Parse(","));
                                for (int _index = 0; _index < fieldsData.Length; _index++)
                                {
                                    string _field = fieldsData[_index];
                                    if (fields == string.Empty)
                                    {
                                        fields = _field;
                                    }
                                    else
                                    {
                                        fields = fields + " + ' ' + " + _field;
                                    }
                                }

                                string sql = "Select " + relValue + ", " + fields + " AS Display FROM " + relObj + " ";
                                if (relWhere != string.Empty)
                                { sql = sql + "WHERE " + relWhere + " "; }

                                if (relOrder != string.Empty)
                                { sql = sql + "ORDER By " + relOrder + " "; }

                                DataTable _custData = xData.GetCustomTypedTable(sql);
                                _ctrl.DataSource = _custData;
                                _ctrl.DataTextField = "Display";
                                _ctrl.DataValueField = relValue;
                                _ctrl.DataBind();
                                _ctrl.Items.Insert(0, new ListItem("select", "0"));
                            }
                        }
                        else
                        {
                            // Without a custom source, the existing selection is cleared so the
                            // stored value below decides what is shown.
                            _ctrl.SelectedIndex = -1;
                        }
                        #endregion

                        #region System Lookup Source
                        // STUD-1 Email picklists on DeviceManagement or Mentorship surfaces are
                        // rebound from the profile email procedure, with option "1" for
                        // DeviceManagement and "2" otherwise. The "Select" item is inserted even
                        // when the procedure returns nothing.
                        if (handler.ReturnSetup().code == "STUD-1" 
                            && (base.SurfaceApp.name == "DeviceManagement" || base.SurfaceApp.name.StartsWith("Mentorship"))
                            && fieldName.EndsWith("Email"))
                        {
                            List<oDynamicParam> _controlDataParams = new List<oDynamicParam>();
                            oDynamicParam paramOption = new oDynamicParam();
                            paramOption.paramDisplayName = "option";
                            paramOption.paramObject = (base.SurfaceApp.name == "DeviceManagement" ? "1" : "2");
                            _controlDataParams.Add(paramOption);

                            DataTable _custData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData),
                                "sp_STUD1_GetProfileEmailAddresses", _controlDataParams);
                            if (_custData != null)
                            {
                                _ctrl.DataSource = _custData;
                                _ctrl.DataValueField = "itemId";
                                _ctrl.DataTextField = "Email";
                                _ctrl.DataBind();
                            }
                            _ctrl.Items.Insert(0, new ListItem("Select", "0"));
                        }
                        else if (relObj.Length > 0 && relObj != "0")
                        {
                            // For "oSurface" the relationalFields column holds the source surface
                            // id, and a non-numeric value becomes 0. An empty list shows "No
                            // available items" and the field is disabled.
                            if (relObj == "oSurface")
                            {
                                int iSurfaceID = 0;
                                int.TryParse((_row["relationalFields"]).ToString(), out iSurfaceID);

                                DataTable _custData = xData.GetSurfaceModulePicklist(iSurfaceID);
                                _ctrl.DataSource = _custData;
                                _ctrl.DataTextField = "DataText";
                                _ctrl.DataValueField = "DataValue";
                                _ctrl.DataBind();

                                if (_ctrl.Items.Count == 0)
                                {
                                    enableControl = false;
                                    _ctrl.Items.Insert(0, new ListItem("No available items", "0"));
                                }
                                else
                                {
                                    _ctrl.Items.Insert(0, new ListItem("Select", "0"));
                                }
                            }
                            else
                            {
                                // For other objects, the type is resolved by name from the
                                // assembly that defines oModule. The module rows named relObj
                                // supply the value and display column names, and the last module
                                // row wins. Items then follow the same empty and placeholder rule
                                // as "oSurface".
                                Type type = typeof(oModule).Assembly.GetType(relObj);
                                foreach (DataRow _row1 in xData.GetTypedByCriteriaSpecificTable("recId", typeof(oModule), "objectName", relObj, "", "pal_").Rows)
                                {
                                    DataTable _custData = xData.GetTypedByCriteriaSpecificTable("recId", type, "", "", "", "pal_");
                                    _ctrl.DataSource = _custData;
                                    _ctrl.DataValueField = _row1["valueField"].ToString();
                                    _ctrl.DataTextField = _row1["displayField"].ToString();
                                }
                                _ctrl.DataBind();

                                if (_ctrl.Items.Count == 0)
                                {
                                    enableControl = false;
                                    _ctrl.Items.Insert(0, new ListItem("No available items", "0"));
                                }
                                else
                                {
                                    _ctrl.Items.Insert(0, new ListItem("Select", "0"));
                                }
                            }
                        }

                        #endregion

                        #region Load Picklist Item

                        // On a clone, only cloneable picklists restore their stored choice. Every
                        // branch inside breaks after the first stored row, so only that row is
                        // used.
                        if (!IsClone || (IsClone && isCloneable))
                        {
                            EnumerableRowCollection<DataRow> savedRows = fieldData.Where(field => field.Field<int>("surfaceFieldID").Equals(_recId));
                            if (savedRows.Count() > 0)
                            {
                                foreach (DataRow _row1 in savedRows.ToList())
                                {
                                    string _storedValue = _row1["surfaceFieldValueChar"].ToString();

                                    if (handler.ReturnSetup().code == "STUD-1" && (base.SurfaceApp.name == "DeviceManagement" || base.SurfaceApp.name.StartsWith("Mentorship"))
                                        && fieldName.EndsWith("Email"))
                                    {
                                        // Email picklists are matched by the stored text, the
                                        // address itself, because their item values are item ids.
                                        if (_ctrl.Items.FindByText(_storedValue) != null)
                                        {
                                            _ctrl.Items.FindByText(_storedValue).Selected = true;
                                        }
                                        break;
                                    }

                                    if (relObj.Length > 0 && relObj != "0")
                                    {
                                        // Surface-sourced picklists are matched by display text.
                                        // When the stored text is not among the items, the loop
                                        // ends and nothing is selected.
                                        if (relObj == "oSurface")
                                        {
                                            if (_ctrl.Items.FindByText(_storedValue) == null)
                                            { break; }
                                            _ctrl.Items.FindByText(_storedValue).Selected = true;
                                            // For a STUD-1 Profiles School field, this fills the
                                            // empty Dean box from the School Setup surface. It
                                            // reads up to 100 rows, finds the columns whose names
                                            // end in "School" and "Dean", and copies the dean of
                                            // the first row whose school equals the stored value.
                                            if (handler.ReturnSetup().code == "STUD-1" && base.SurfaceApp.name == "Profiles" 
                                                && fieldName.EndsWith("School") && _dean != null && _storedValue != "")
                                            {
                                                string _school = _storedValue;
                                                foreach (oSurface _surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "surface", "School Setup"))
                                                {
                                                    DataTable _schools = xData.GetSurfaceQueryDataPaged(_surface.recId, 0, 100, "", "", User.recId, 0, "");
                                                    DataColumn _schoolColumn = null;
                                                    DataColumn _deanColumn = null;
                                                    // If several columns end in "School" or "Dean", the
                                                    // last one of each is used. When either column is
                                                    // missing, the Dean box stays empty.
                                                    foreach(DataColumn _column in _schools.Columns) 
                                                    {
                                                        if (_column.ColumnName.EndsWith("School"))
                                                        {
                                                            _schoolColumn = _column;
                                                        }
                                                        else if (_column.ColumnName.EndsWith("Dean"))
                                                        {
                                                            _deanColumn = _column;
                                                        }
                                                    }
                                                    if (_schoolColumn != null && _deanColumn != null)
                                                    {
                                                        foreach (DataRow _schoolRow in _schools.Rows)
                                                        {
                                                            if (_schoolRow[_schoolColumn].ToString() == _school)
                                                            {
                                                                _dean.Text = _schoolRow[_deanColumn].ToString();
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else if (_ctrl.Items.FindByValue(_storedValue) != null)
                                        {
                                            // Module-sourced picklists are matched by value, and
                                            // an unknown stored value leaves the list unselected.
                                            _ctrl.SelectedValue = _storedValue;
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        // Lookup-based picklists store the chosen lookup's id. An
                                        // empty or non-numeric id becomes 0, which selects the
                                        // placeholder item when it is present.
                                        int _actionLookup = 0;
                                        int.TryParse(_row1["surfaceFieldLookupID"].ToString(), out _actionLookup);


                                        if (_ctrl.Items.FindByValue(_actionLookup.ToString()) != null)
                                        {
                                            _ctrl.SelectedValue = _actionLookup.ToString();
                                        }

                                        if (_reason != null)
                                        {
                                            // The reason box is shown only when the picklist's
                                            // lookup category has at least one lookup that wants a
                                            // reason. It is enabled, and the validator pointed at
                                            // it, only when the selected lookup wants a reason.
                                            // Otherwise the box is disabled and cleared.
                                            _reason.Text = _storedValue;
                                            //reset visibility for reason
                                            ArrayList _lookup = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", lookupCategory.ToString() + ",1");
                                            if (_lookup != null && _lookup.Count > 0)
                                            {
                                                _reason.Visible = true;
                                                _reason.Enabled = false;
                                                //reset enable state for reason
                                                foreach (oSurfaceLookup _rLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _actionLookup.ToString()))
                                                {
                                                    if (_rLookup.wantsReason)
                                                    {
                                                        _reason.Enabled = true;
                                                        if (_reqReason != null)
                                                            _reqReason.ControlToValidate = _reason.ID;
                                                    }
                                                    else
                                                    {
                                                        _reason.Enabled = false;
                                                        _reason.Text = "";
                                                    }
                                                    break;
                                                }
                                            }
                                            else
                                                _reason.Visible = false;
                                        }
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // With no stored value, the reason box is disabled. Its visibility
                                // still follows whether the category has any reason-wanting
                                // lookup.
                                if (_reason != null)
                                {
                                    _reason.Enabled = false;
                                    ArrayList _lookup = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", lookupCategory.ToString() + ",1");
                                    if (_lookup != null && _lookup.Count > 0)
                                        _reason.Visible = true;
                                    else
                                        _reason.Visible = false;
                                }
                            }
                        }
                        else
                        {
                            // A clone of a non-cloneable picklist gets the same reset reason state
                            // as an item with no stored value.
                            if (_reason != null)
                            {
                                _reason.Enabled = false;
                                ArrayList _lookup = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", lookupCategory.ToString() + ",1");
                                if (_lookup != null && _lookup.Count > 0)
                                    _reason.Visible = true;
                                else
                                    _reason.Visible = false;
                            }
                        }
                        // Applied after binding so that an empty source, which set enableControl
                        // to false, stays disabled. A disabled list always disables its reason
                        // box, even one enabled above.
                        _ctrl.Enabled = enableControl;
                        if (_reason != null && !_ctrl.Enabled)
                        {
                            _reason.Enabled = false;
                        }




                        // This one field name also runs SetPatientType on itself after its value
                        // has been restored.
                        if (fieldName == "PatientType_PatientType_PatientType")
                        { SetPatientType("PatientType_PatientType_PatientType"); }
                        #endregion

                        // Every placeholder item uses the value "0", so only a real choice marks
                        // the parent group as filled.
                        if (_ctrl.SelectedItem != null && _ctrl.SelectedIndex != -1 && _ctrl.SelectedValue != "0")
                        {
                            if (!ControlGroups.Contains("|" + parentRecId + "|"))
                            { ControlGroups = ControlGroups + "|" + parentRecId + "|"; };
                        }
                        // Lists that post back on change also get their dependent visibility
                        // applied for the restored selection.
                        if (_ctrl.AutoPostBack)
                        { SetToggleViewActionVisibilityPicklist(_ctrl); }
                    }
                    // END PICKLIST

                    #endregion
                } // PICKLIST

                #endregion

                #region Multi Picklist
                // MULTIPLE PICKLIST
                foreach (DataRow _row in fieldTableRows.Where(mpiclists => mpiclists.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.ListBox)).ToList())
                {
                    #region Load Multiple Pick Lists

                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;
                    bool.TryParse(_row["isControlled"].ToString(), out isControlled);
                    bool.TryParse(_row["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(_row["isCloneable"].ToString(), out isCloneable);
                    // Same enable rule as the other passes. Multi-select lists have no reason
                    // boxes and no placeholder item.
                    bool enableControl = isReadOnly || isControlled ? false : true;
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (!isControlled)
                        { enableControl = true; }   
                    }

                    int _recId = int.Parse(_row["recId"].ToString());
                    int parentRecId = int.Parse(_row["parentId"].ToString());
                    string fieldName = _row["surfaceFieldName"].ToString();
                    string relObj = _row["relationalObject"].ToString();
                    int lookupCategory = 0;
                    int.TryParse(_row["lookupCategory"].ToString(), out lookupCategory);
                    ListBox _ctrl = (ListBox)pnlSurfaceForm.FindControl(fieldName);
                    if (_ctrl != null)
                    {
                        // The items are bound from the module definition as in the picklist pass.
                        // When relObj is empty or "0", the existing items are kept.
                        if (relObj.Length > 0 && relObj != "0")
                        {
                            Type type = typeof(oModule).Assembly.GetType(relObj);
                            foreach (DataRow _row1 in xData.GetTypedByCriteriaSpecificTable("recId", typeof(oModule), "objectName", relObj, "", "pal_").Rows)
                            {
                                DataTable _custData = xData.GetTypedByCriteriaSpecificTable("recId", type, "", "", "", "pal_");
                                _ctrl.DataSource = _custData;
                                _ctrl.DataValueField = _row1["valueField"].ToString();
                                _ctrl.DataTextField = _row1["displayField"].ToString();
                            }
                            _ctrl.DataBind();

                        }

                        // Clears any previous selection so that only the stored values end up
                        // selected.
                        _ctrl.ClearSelection();

                        EnumerableRowCollection<DataRow> savedRows = fieldData.Where(field => field.Field<int>("surfaceFieldID").Equals(_recId));
                        if (!IsClone || (IsClone && isCloneable))
                        {
                            foreach (DataRow _row1 in savedRows.ToList())
                            {
                                // Stored text is a comma-separated list of item values. "3,7"
                                // selects the items whose values are 3 and 7, and unknown values
                                // are skipped. All stored rows are applied.
                                string[] items = _row1["surfaceFieldValueChar"].ToString().Split(',');
                                for (int _index = 0; _index < items.Length; _index++)
                                {
                                    string _item = items[_index];
                                    foreach (ListItem _listItem in _ctrl.Items)
                                    {
                                        if (_listItem.Value == _item)
                                        {
                                            _listItem.Selected = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        _ctrl.Enabled = enableControl;

                        // Any selected item marks the parent group.
                        if (_ctrl.GetSelectedIndices().Count() > 0)
                        {
                            if (!ControlGroups.Contains("|" + parentRecId + "|"))
                            { ControlGroups = ControlGroups + "|" + parentRecId + "|"; };
                        }
                    }
                    #endregion
                }
                // END MULTIPLE PICKLIST

                #endregion

                #region Date Boxes
                // DATEBOX
                foreach (DataRow _row in fieldTableRows.Where(dates => dates.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Date)).ToList())
                {
                    #region Load Date Box

                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;
                    bool.TryParse(_row["isControlled"].ToString(), out isControlled);
                    bool.TryParse(_row["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(_row["isCloneable"].ToString(), out isCloneable);
                    // Same enable rule as the other passes. Date boxes also pick a default text
                    // before stored values are read.
                    bool enableControl = isReadOnly || isControlled ? false : true;
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (!isControlled)
                        { enableControl = true; }   
                    }

                    int _recId = int.Parse(_row["recId"].ToString());
                    int parentRecId = int.Parse(_row["parentId"].ToString());
                    string fieldName = _row["surfaceFieldName"].ToString();
                    // bool.Parse here needs the column to hold a bool text. An empty value throws
                    // and sends the whole population to the catch handler.
                    bool defaultToCurrent = bool.Parse(_row["defaultToCurrent"].ToString());
                    string defaultValue = _row["defaultValue"].ToString();
                    int surfaceDateTypeId = 0;
                    int.TryParse(_row["surfaceDateTypeId"].ToString(), out surfaceDateTypeId);

                    TextBox _txtDte = (TextBox)pnlSurfaceForm.FindControl(fieldName);
                    if (_txtDte != null)
                    {
                        string dateFormat = "dd/MM/yyyy";
                        if (surfaceDateTypeId == pNums.SurfaceDateType.MonthYear)
                        {
                            dateFormat = "MMMM yyyy";
                        }
                        else if (surfaceDateTypeId == pNums.SurfaceDateType.Year)
                        {
                            dateFormat = "yyyy";
                        }

                        // The default text is today's date in the chosen format when
                        // defaultToCurrent is set, otherwise the configured defaultValue as
                        // written, otherwise empty.
                        if (defaultToCurrent)
                        { _txtDte.Text = DateTime.Now.ToString(dateFormat); }
                        else if (defaultValue != "")
                        { _txtDte.Text = defaultValue; }
                        else
                        { _txtDte.Text = ""; }

                        // On a clone, a field that defaults to today keeps today's date unless it
                        // is cloneable. Every other field is restored from storage.
                        if (!IsClone || (IsClone && !defaultToCurrent) || (IsClone && isCloneable))
                        {
                            foreach (DataRow _row1 in fieldData.Where(field => field.Field<int>("surfaceFieldID").Equals(_recId)).ToList())
                            {
                                // The stored date is shown in the field's format. The sentinel
                                // date 1900/01/01 is shown as empty. Both parses use the server
                                // culture.
                                if (_row1["surfaceFieldValueDate"].ToString() != "")
                                {
                                    _txtDte.Text = DateTime.Parse(_row1["surfaceFieldValueDate"].ToString()).ToString(dateFormat);
                                    if (DateTime.Parse(_row1["surfaceFieldValueDate"].ToString()) == DateTime.Parse("1900/01/01"))
                                    {
                                        _txtDte.Text = "";
                                    }
                                }

                                // A date marks its group only when it differs from today and from
                                // the item's creation date and is not the sentinel. Dates that
                                // match a default therefore do not expand a group.
                                if (_txtDte.Text != "")
                                {
                                    if (_txtDte.Text != DateTime.Now.ToString(dateFormat))
                                    {
                                        if (_txtDte.Text != _surfaceItem.dateCreated.ToString(dateFormat))
                                        {
                                            if (_row1["surfaceFieldValueDate"].ToString() != "" && DateTime.Parse(_row1["surfaceFieldValueDate"].ToString()) != DateTime.Parse("1900/01/01"))
                                            {
                                                if (!ControlGroups.Contains("|" + parentRecId + "|"))
                                                { ControlGroups = ControlGroups + "|" + parentRecId + "|"; };
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        _txtDte.Enabled = enableControl;
                    }
                    // END DATEBOX

                    #endregion
                } // DATEBOX
                #endregion
         
                #region CheckBox
                // CHECKBOX
                foreach (DataRow _row in fieldTableRows.Where(boxes => boxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Checkbox)).ToList())
                {
                    // CHECKBOXES
                    #region Load Check Boxes

                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;
                    bool.TryParse(_row["isControlled"].ToString(), out isControlled);
                    bool.TryParse(_row["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(_row["isCloneable"].ToString(), out isCloneable);
                    // Same enable rule as the other passes. Each checkbox starts unchecked before
                    // its stored value is read.
                    bool enableControl = isReadOnly || isControlled ? false : true;
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (!isControlled)
                        { enableControl = true; }   
                    }

                    int _recId = int.Parse(_row["recId"].ToString());
                    int parentRecId = int.Parse(_row["parentId"].ToString());
                    string fieldName = _row["surfaceFieldName"].ToString();
            
                    CheckBox _chkBx = (CheckBox)pnlSurfaceForm.FindControl(fieldName);
                    if (_chkBx != null)
                    {
                        _chkBx.Checked = false;
                        if (!IsClone || (IsClone && isCloneable))
                        {
                            // Only the first stored row is used. A non-empty bool column must hold
                            // a bool text, or the parse throws.
                            foreach (DataRow _row1 in fieldData.Where(field => field.Field<int>("surfaceFieldID").Equals(_recId)).ToList())
                            {
                                // An empty stored bool column leaves the box unchecked.
                                if (_row1["surfaceFieldValueBool"].ToString() != "")
                                    _chkBx.Checked = bool.Parse(_row1["surfaceFieldValueBool"].ToString());
                                break;
                            }
                        }

                        _chkBx.Enabled = enableControl;

                        // Only a checked box marks its parent group.
                        if (_chkBx.Checked && !ControlGroups.Contains("|" + parentRecId + "|"))
                        { ControlGroups = ControlGroups + "|" + parentRecId + "|"; };
                    }
                    // END CHECKBOXES

                    #endregion
                } // CHECKBOX
                #endregion

                #region Radio Buttons
                // RADIOBUTTONLIST
                foreach (DataRow _row in fieldTableRows.Where(radios => radios.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.RadioButton)).ToList())
                {
                    bool isCustomSource = false;
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool isCloneable = false;
                    bool.TryParse(_row["isCustomSource"].ToString(), out isCustomSource);
                    bool.TryParse(_row["isControlled"].ToString(), out isControlled);
                    bool.TryParse(_row["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(_row["required"].ToString(), out required);
                    bool.TryParse(_row["isCloneable"].ToString(), out isCloneable);
                    // Same enable rule as the other passes. The required flag read above decides
                    // whether the reason validator is switched on.
                    bool enableControl = isReadOnly || isControlled ? false : true;
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (!isControlled)
                        { enableControl = true; }
                    }

                    int _recId = int.Parse(_row["recId"].ToString());
                    int parentRecId = int.Parse(_row["parentId"].ToString());
                    string fieldName = _row["surfaceFieldName"].ToString();
                    string relObj = _row["relationalObject"].ToString();
                    string relField = _row["relationalFields"].ToString();
                    string relValue = _row["relationalValues"].ToString();
                    string relOrder = _row["relationalOrderBy"].ToString();
                    string relWhere = _row["relationalWhere"].ToString();
                    int lookupCategory = 0;
                    int.TryParse(_row["lookupCategory"].ToString(), out lookupCategory);
                    RadioButtonList _ctrl = (RadioButtonList)pnlSurfaceForm.FindControl(fieldName);
                    TextBox _reason = (TextBox)pnlSurfaceForm.FindControl("reason" + fieldName);
                    RequiredFieldValidator _reqReason = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + fieldName);
                    if (_ctrl != null)
                    {
                        // The query is built the same way as for custom-source picklists, but no
                        // placeholder item is inserted.
                        if (isCustomSource)
                        {
                            if (relObj != string.Empty)
                            {
                                string fields = string.Empty;
                                string[] fieldsData = relField.Split(char.Parse(","));
                                for (int _index = 0; _index < fieldsData.Length; _index++)
                                {
                                    string _field = fieldsData[_index];
                                    if (fields == string.Empty)
                                    {
                                        fields = _field;
                                    }
                                    else
                                    {
                                        fields = fields + " + ' ' + " + _field;
                                    }
                                }

                                string sql = "Select " + relValue + ", " + fields + " AS Display FROM " + relObj + " ";
                                if (relWhere != string.Empty)
                                { sql = sql + "WHERE " + relWhere + " "; }

                                if (relOrder != string.Empty)
                                { sql = sql + "ORDER By " + relOrder + " "; }

                                DataTable _custData = xData.GetCustomTypedTable(sql);
                                _ctrl.DataSource = _custData;
                                _ctrl.DataTextField = "Display";
                                _ctrl.DataValueField = relValue;
                                _ctrl.DataBind();
                            }
                        }
                        else
                        {
                            // Without a custom source, the selection is cleared. The reason box is
                            // emptied, disabled and shown only if the lookup category has a
                            // reason-wanting lookup.
                            _ctrl.SelectedIndex = -1;
                            if (_reason != null)
                            {
                                _reason.Text = "";
                                _reason.Enabled = false;
                                ArrayList _lookup = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", lookupCategory.ToString() + ",1");
                                if (_lookup != null && _lookup.Count > 0)
                                    _reason.Visible = true;
                                else
                                    _reason.Visible = false;
                            }
                        }

                        // Every stored row is applied, so the last row's value stands. On a clone,
                        // only cloneable lists are restored.
                        if (!IsClone || (IsClone && isCloneable))
                        {
                            EnumerableRowCollection<DataRow> savedRows = fieldData.Where(field => field.Field<int>("surfaceFieldID").Equals(_recId));
                            if (savedRows.Count() > 0)
                            {
                                foreach (DataRow _row1 in savedRows.ToList())
                                {
                                    string _value = _row1["surfaceFieldValueChar"].ToString();
                                    int _lookupId = 0;
                                    int.TryParse(_row1["surfaceFieldLookupID"].ToString(), out _lookupId);
                                    // Custom-source lists store the item value as text. The others
                                    // store a lookup id, and an unknown value leaves the list
                                    // unselected.
                                    if (isCustomSource)
                                    {
                                        if (_ctrl.Items.FindByValue(_value) != null)
                                            _ctrl.SelectedValue = _value;
                                    }
                                    else if (_ctrl.Items.FindByValue(_lookupId.ToString()) != null)
                                    {
                                        _ctrl.SelectedValue = _lookupId.ToString();
                                    }

                                    // This radio list drives two blocks. The employer block shows
                                    // only for "Yes" and the medical aid block otherwise. The
                                    // SHOU-1 group pass leaves these blocks alone so that this
                                    // choice decides them, and both UpdatePanels are refreshed.
                                    if (_ctrl.ID == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryOnDuty")
                                    {
                                        Control _employerBlock = pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty");
                                        // With no selected item the answer counts as not "Yes".
                                        if (_employerBlock != null)
                                            _employerBlock.Visible = _ctrl.SelectedItem != null && _ctrl.SelectedItem.Text == "Yes";
                                        Control _medicalAidBlock = pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable");
                                        if (_medicalAidBlock != null)
                                            _medicalAidBlock.Visible = _ctrl.SelectedItem == null || _ctrl.SelectedItem.Text != "Yes";
                                        UpdatePanel _employerPanel = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty");
                                        if (_employerPanel != null)
                                            _employerPanel.Update();
                                        UpdatePanel _medicalAidPanel = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable");
                                        if (_medicalAidPanel != null)
                                            _medicalAidPanel.Update();
                                    }

                                    // The reason visibility uses the category of the selected
                                    // lookup itself, not the row's lookupCategory. The validator
                                    // is enabled only when the field is required and the lookup
                                    // wants a reason.
                                    if (_reason != null)
                                    {
                                        _reason.Text = _value;
                                        foreach (oSurfaceLookup _rLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _lookupId.ToString()))
                                        {
                                            ArrayList _lookup = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", _rLookup.categoryId.ToString() + ",1");
                                            if (_lookup != null && _lookup.Count > 0)
                                            {
                                                _reason.Visible = true;
                                                if (_rLookup.wantsReason)
                                                {
                                                    _reason.Enabled = true;
                                                    if (_reqReason != null)
                                                    {
                                                        if (required)
                                                        {
                                                            _reqReason.ControlToValidate = _reason.ID;
                                                            _reqReason.Enabled = true;
                                                        }
                                                        else
                                                        {
                                                            _reqReason.Enabled = false;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    _reason.Enabled = false;
                                                }
                                            }
                                            else
                                                _reason.Visible = false;
                                        }
                                    }
                                }
                            }
                            else if (_ctrl.ID == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryOnDuty")
                            {
                                // With nothing stored, the blocks default to the not-"Yes" state:
                                // employer hidden and medical aid shown.
                                Control _employerBlock = pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty");
                                if (_employerBlock != null)
                                    _employerBlock.Visible = false;
                                Control _medicalAidBlock = pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable");
                                if (_medicalAidBlock != null)
                                    _medicalAidBlock.Visible = true;
                                UpdatePanel _employerPanel = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty");
                                if (_employerPanel != null)
                                    _employerPanel.Update();
                                UpdatePanel _medicalAidPanel = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable");
                                if (_medicalAidPanel != null)
                                    _medicalAidPanel.Update();
                            }
                        }

                        // Toggles run before the enable state is applied. A disabled list then
                        // also disables its reason box.
                        if (_ctrl.AutoPostBack)
                        { SetToggleViewActionVisibilityRadioButtonList(_ctrl); }
                        _ctrl.Enabled = enableControl;
                        if (_reason != null && !_ctrl.Enabled)
                        {
                            _reason.Enabled = false;
                        }

                        // Any selected radio item marks the parent group.
                        if (_ctrl.SelectedItem != null && !ControlGroups.Contains("|" + parentRecId + "|"))
                        { ControlGroups = ControlGroups + "|" + parentRecId + "|"; };
                    }
                } // RADIOBUTTONLIST
                #endregion

                #region Caps Text Boxes
                // CAPS TEXTBOX
                foreach (DataRow _row in fieldTableRows.Where(caps => caps.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.CapsText)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool.TryParse(_row["isControlled"].ToString(), out isControlled);
                    bool.TryParse(_row["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(_row["required"].ToString(), out required);
                    // Caps text boxes use the same enable rule but have no clone check, so a clone
                    // always copies their stored text.
                    bool enableControl = isReadOnly || isControlled ? false : true;
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (!isControlled)
                        { enableControl = true; }
                    }

                    int _recId = int.Parse(_row["recId"].ToString());
                    int parentRecId = int.Parse(_row["parentId"].ToString());
                    string fieldName = _row["surfaceFieldName"].ToString();

                    TextBox _txtCaps = (TextBox)pnlSurfaceForm.FindControl(fieldName);
                    if (_txtCaps != null)
                    {
                        // Every stored row is applied in turn, so the last one's text is shown.
                        _txtCaps.Text = "";
                        EnumerableRowCollection<DataRow> savedRows = fieldData.Where(field => field.Field<int>("surfaceFieldID").Equals(_recId));
                        if (savedRows.Count() > 0)
                        {
                            foreach (DataRow _row1 in savedRows.ToList())
                            {
                                _txtCaps.Text = _row1["surfaceFieldValueChar"].ToString();
                            }
                        }

                        _txtCaps.Enabled = enableControl;

                        if (_txtCaps.Text != "" && !ControlGroups.Contains("|" + parentRecId + "|"))
                        { ControlGroups = ControlGroups + "|" + parentRecId + "|"; };
                    }
                } // CAPS TEXTBOX
                #endregion

                #region Formula Fields
                // FORMULA
                foreach (DataRow _row in fieldTableRows.Where(fflds => fflds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Calculation)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool isCloneable = false;
                    bool.TryParse(_row["isControlled"].ToString(), out isControlled);
                    bool.TryParse(_row["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(_row["required"].ToString(), out required);
                    bool.TryParse(_row["isCloneable"].ToString(), out isCloneable);
                    // Same enable rule as the other passes. The computed branches below override
                    // the enable state.
                    bool enableControl = isReadOnly || isControlled ? false : true;
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (!isControlled)
                        { enableControl = true; }
                    }

                    int _recId = int.Parse(_row["recId"].ToString());
                    int parentRecId = int.Parse(_row["parentId"].ToString());
                    int surfaceId = int.Parse(_row["surfaceId"].ToString());
                    string fieldName = _row["surfaceFieldName"].ToString();
                    string controlledValue = _row["controlledValue"].ToString();
                    int actionType = 0;
                    int.TryParse(_row["actionType"].ToString(), out actionType);
                    int action = 0;
                    int.TryParse(_row["action"].ToString(), out action);
                    int actionSource = 0;
                    int.TryParse(_row["actionSource"].ToString(), out actionSource);
                    string actionValue = _row["actionValue"].ToString();

                    TextBox _txtFormula = (TextBox)pnlSurfaceForm.FindControl(fieldName);
                    if (_txtFormula != null)
                    {
                        _txtFormula.Text = "";
                        // Same lookup computation as the label pass. The value comes from the
                        // source field named by actionSource in this item's data, the last stored
                        // row wins, and CalculateLookup receives this formula row. For a Decimal
                        // source storing 2.5, the text is CalculateLookup(_row, 2.5).
                        if (actionType == 1 && action == _lookupActionItem.recId)
                        {
                            decimal _returnValue = 0;
                            bool _result = false;
                            foreach (DataRow _sourceRow in fieldTableRows.Where(field => field.Field<int>("recId").Equals(actionSource)).ToList())
                            {
                                int _sourceRecId = int.Parse(_sourceRow["recId"].ToString());
                                int _sourceFieldType = int.Parse(_sourceRow["surfaceFieldTypeId"].ToString());
                                EnumerableRowCollection<DataRow> sourceData = fieldData.Where(field => field.Field<int>("surfaceFieldID").Equals(_sourceRecId));
                                if (sourceData.Count() > 0)
                                {
                                    foreach (DataRow _row1 in sourceData.ToList())
                                    {
                                        int _number = 0;
                                        int.TryParse(_row1["surfaceFieldValueNum"].ToString(), out _number);
                                        decimal _decimal = 0;
                                        decimal.TryParse(_row1["surfaceFieldValueDecimal"].ToString(), out _decimal);
                                        string _char = _row1["surfaceFieldValueChar"].ToString();
                                        if (_sourceFieldType == (int)pNums.FieldType.Number)
                                        {
                                            _result = decimal.TryParse(_number.ToString(), out _returnValue);
                                        }
                                        else if (_sourceFieldType == (int)pNums.FieldType.Decimal)
                                        {
                                            _result = true;
                                            _returnValue = _decimal;
                                        }
                                        else
                                        {
                                            _result = decimal.TryParse(_char, out _returnValue);
                                        }
                                    }
                                }
                            }
                            if (_result)
                            {
                                _txtFormula.Text = CalculateLookup(_row, _returnValue);
                            }
                        }
                        else if (actionType == 6 && action == _sumActionItem.recId)
                        {
                            int _value = 0;
                            if (int.TryParse(actionValue, out _value))
                            {
                                decimal _returnValue = xData.GetSurfaceAggregationSum(_value, actionSource, _surfaceItem.recId);
                                _txtFormula.Text = utils.returnFormattedDecimal(_returnValue.ToString());
                            }
                        }
                        else if (!IsClone || (IsClone && isCloneable))
                        {
                            EnumerableRowCollection<DataRow> savedRows = fieldData.Where(field => field.Field<int>("surfaceFieldID").Equals(_recId));
                            if (savedRows.Count() > 0)
                            {
                                foreach (DataRow _row1 in savedRows.ToList())
                                {
                                    string _char = _row1["surfaceFieldValueChar"].ToString();
                                    decimal _decimal = 0;
                                    decimal.TryParse(_row1["surfaceFieldValueDecimal"].ToString(), out _decimal);
                                    // The stored row's own item id is used to find the Age source
                                    // date on the same surface.
                                    int _itemId = int.Parse(_row1["surfaceItemId"].ToString());
                                    // A Divide result is shown as the stored text, without
                                    // recomputing it.
                                    if (actionType == 1 && action == _divideActionItem.recId)
                                    {
                                        _txtFormula.Text = _char;
                                    }
                                    else
                                    {
                                        if (actionType == 1 && action != _divideActionItem.recId)
                                        {
                                            // Other type 1 actions show an age only when the
                                            // action is named "Age" and the source date exists.
                                            // The age also disables the box. The continue skips
                                            // the decimal and text fallback, so other type 1
                                            // actions leave the box empty.
                                            foreach (oSurfaceAction _oSurfaceAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", action.ToString()))
                                            {
                                                if (_oSurfaceAction.action != "Age") { break; }
                                                DateTime? ddate = null;
                                                foreach (oSurfaceFieldData _sourceData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", surfaceId + "," + _itemId + "," + actionSource))
                                                {
                                                    ddate = _sourceData.surfaceFieldValueDate;
                                                    break;
                                                }
                                                if (ddate == null) { break; }
                                                _txtFormula.Text = utils.FormatAge(Convert.ToDateTime(ddate), DateTime.Now).years.ToString();
                                                _txtFormula.Enabled = false;
                                                break;
                                            }
                                            continue;
                                        }
                                        // A decimal of 0 is not shown, and any non-empty stored
                                        // text replaces the decimal. Decimal 2.5 with empty text
                                        // shows the formatted 2.5, and decimal 0 with text "x"
                                        // shows "x".
                                        if (_decimal != 0)
                                        {
                                            _txtFormula.Text = utils.returnFormattedDecimal(Convert.ToString(_decimal));
                                        }
                                        if (_char != string.Empty)
                                        {
                                            _txtFormula.Text = _char;
                                        }
                                    }
                                }
                            }
                        }

                        // Type 5 fields that are still empty get the next item code for the
                        // session user, or for user 0 when there is none. The first column must be
                        // a string, and a returned "-1" or an empty result leaves the box empty.
                        if (actionType == 5 && _txtFormula.Text == "")
                        {
                            int _userId = 0;
                            if (utils.verifySession("user"))
                            { _userId = ((oUser)Session["user"]).recId; }

                            List<oDynamicParam> sqlparam = new List<oDynamicParam>();
                            oDynamicParam paramUserId = new oDynamicParam();
                            paramUserId.paramDisplayName = "userId";
                            paramUserId.paramObject = _userId;
                            sqlparam.Add(paramUserId);

                            DataTable _codeTable = xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId", sqlparam);
                            if (_codeTable.Rows.Count > 0)
                            {
                                _txtFormula.Text = _codeTable.Rows[0].Field<string>(0);
                                if (_txtFormula.Text == "-1")
                                {
                                    _txtFormula.Text = "";
                                }
                            }
                            else
                            {
                                _txtFormula.Text = "";
                            }
                        }

                        // Every type 8 action on a formula field runs the field sum, whichever
                        // type 8 action is set, and it overwrites any text set above.
                        if (actionType == 8)
                        {
                            decimal _returnValue = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, actionValue);
                            _txtFormula.Text = utils.returnFormattedDecimal(_returnValue.ToString());
                        }

                        // && binds tighter than ||. Divide and Lookup under type 1, Sum under type
                        // 6, and every type 8 action lock the box. An Age result was already
                        // disabled above.
                        if (actionType == 1 && (action == _divideActionItem.recId || action == _lookupActionItem.recId) || actionType == 6 && action == _sumActionItem.recId || actionType == 8)
                        {
                            _txtFormula.Enabled = false;
                        }
                        else
                        {
                            _txtFormula.Enabled = enableControl;
                        }

                        if (_txtFormula.Text != "" && !ControlGroups.Contains("|" + parentRecId + "|"))
                        { ControlGroups = ControlGroups + "|" + parentRecId + "|"; };
                    }
                } // FORMULA
                #endregion

                #region Address
                // ADDRESS
                foreach (DataRow _row in fieldTableRows.Where(addrFlds => addrFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Address)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool isCloneable = false;
                    bool.TryParse(_row["isControlled"].ToString(), out isControlled);
                    bool.TryParse(_row["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(_row["required"].ToString(), out required);
                    bool.TryParse(_row["isCloneable"].ToString(), out isCloneable);
                    // Same enable rule as the other passes. It applies only to address parts that
                    // a stored segment fills.
                    bool enableControl = isReadOnly || isControlled ? false : true;
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (!isControlled)
                        { enableControl = true; }
                    }

                    int _recId = int.Parse(_row["recId"].ToString());
                    int parentRecId = int.Parse(_row["parentId"].ToString());
                    int surfaceId = int.Parse(_row["surfaceId"].ToString());
                    string fieldName = _row["surfaceFieldName"].ToString();

                    // Address parts are controls named with the field name plus 1, 2, 3 and so on.
                    // Probing stops at the first missing part or after 50. With parts 1 to 5
                    // present, the loop ends when part 6 is not found.
                    bool _partFound = false;
                    int _partIndex = 0;
                    do
                    {
                        _partFound = false;
                        _partIndex++;
                        // For STUD-1, part 2 is a dropdown (name + "2dd") bound to SuburbTable's
                        // display column, with "Select" as the first item, and part 4 is fixed
                        // text and disabled.
                        if (_partIndex == 2 && handler.ReturnSetup().code == "STUD-1")
                        {
                            DropDownList _ddSuburb = (DropDownList)pnlSurfaceForm.FindControl(fieldName + _partIndex + "dd");
                            if (_ddSuburb != null)
                            {
                                _partFound = true;
                                _ddSuburb.DataSource = SuburbTable;
                                _ddSuburb.DataValueField = "display";
                                _ddSuburb.DataTextField = "display";
                                _ddSuburb.DataBind();
                                _ddSuburb.Items.Insert(0, new ListItem("Select", "0"));
                                _ddSuburb.SelectedIndex = 0;
                            }
                        }
                        else
                        {
                            TextBox _txtPart = (TextBox)pnlSurfaceForm.FindControl(fieldName + _partIndex);
                            if (_txtPart != null)
                            {
                                _txtPart.Text = "";
                                _partFound = true;
                                if (_partIndex == 4 && handler.ReturnSetup().code == "STUD-1")
                                {
                                    _txtPart.Text = "Western Cape";
                                    _txtPart.Enabled = false;
                                }
                            }
                        }
                    } while (_partFound && _partIndex < 50);

                    // On a clone, only cloneable addresses are restored. Every stored row is
                    // applied in turn.
                    if (!IsClone || (IsClone && isCloneable))
                    {
                        EnumerableRowCollection<DataRow> savedRows = fieldData.Where(field => field.Field<int>("surfaceFieldID").Equals(_recId));
                        if (savedRows.Count() > 0)
                        {
                            foreach (DataRow _row1 in savedRows.ToList())
                            {
                                string _address = _row1["surfaceFieldValueChar"].ToString();
                                int _part = 0;
                                // The stored address is split on "~|~". Each segment has a
                                // three-character prefix whose middle character is the part
                                // number, and the text after the prefix is the value. Only
                                // single-digit part numbers can match, and a segment shorter than
                                // three characters throws.
                                string[] _addressParts = _address.Split(new string[] { "~|~" }, StringSplitOptions.None);
                                for (int _index = 0; _index < _addressParts.Length; _index++)
                                {
                                    string _partValue = _addressParts[_index];
                                    _part++;
                                    if (_part == 2 && handler.ReturnSetup().code == "STUD-1")
                                    {
                                        DropDownList _ddSuburb = (DropDownList)pnlSurfaceForm.FindControl(fieldName + _part + "dd");
                                        if (_ddSuburb != null)
                                        {
                                            // The suburb dropdown is rebound and reset to
                                            // "Select". It is then set to the stored suburb only
                                            // when that value is among SuburbTable's entries.
                                            _ddSuburb.Items.Clear();
                                            if (SuburbTable.Rows.Count > 0)
                                            {
                                                _ddSuburb.DataSource = SuburbTable;
                                                _ddSuburb.DataValueField = "display";
                                                _ddSuburb.DataTextField = "display";
                                                _ddSuburb.DataBind();
                                            }
                                            _ddSuburb.Items.Insert(0, new ListItem("Select", "0"));
                                            _ddSuburb.SelectedIndex = 0;
                                            if (_partValue != string.Empty && _ddSuburb.Items.FindByValue(_partValue.Substring(3)) != null)
                                            {
                                                _ddSuburb.SelectedValue = _partValue.Substring(3);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        TextBox _txtPart = (TextBox)pnlSurfaceForm.FindControl(fieldName + _part);
                                        // A segment fills a text part only when its prefix number
                                        // equals the current position. A segment that is out of
                                        // order is skipped, and that part stays empty.
                                        if (_txtPart != null && _partValue != string.Empty && _partValue.Substring(1, 1) == _part.ToString())
                                        {
                                            _txtPart.Enabled = enableControl;
                                            _txtPart.Text = _partValue.Substring(3);
                                            if (_part == 4 && handler.ReturnSetup().code == "STUD-1")
                                            {
                                                _txtPart.Text = "Western Cape";
                                                _txtPart.Enabled = false;
                                            }
                                            if (_txtPart.Text != "" && !ControlGroups.Contains("|" + parentRecId + "|"))
                                            { ControlGroups = ControlGroups + "|" + parentRecId + "|"; };
                                        }
                                    }
                                }
                            }
                        }
                    }
                } // ADDRESS
                #endregion

                #region Checkbox Lists
                // CHECKBOX LIST
                foreach (DataRow _row in fieldTableRows.Where(checkblsts => checkblsts.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.CheckboxList)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool isCloneable = false;
                    bool.TryParse(_row["isControlled"].ToString(), out isControlled);
                    bool.TryParse(_row["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(_row["required"].ToString(), out required);
                    bool.TryParse(_row["isCloneable"].ToString(), out isCloneable);
                    // alternateView picks the rendering: a single CheckBoxList, or a panel of
                    // separate checkboxes with optional reason boxes.
                    bool alternateView = false;
                    bool.TryParse(_row["alternateView"].ToString(), out alternateView);
                    // Same enable rule as the other passes. In panel mode it is applied to the
                    // whole panel.
                    bool enableControl = isReadOnly || isControlled ? false : true;
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (!isControlled)
                        { enableControl = true; }
                    }

                    int _recId = int.Parse(_row["recId"].ToString());
                    int parentRecId = int.Parse(_row["parentId"].ToString());
                    int surfaceId = int.Parse(_row["surfaceId"].ToString());
                    string fieldName = _row["surfaceFieldName"].ToString();

                    if (alternateView)
                    {
                        CheckBoxList _chkList = (CheckBoxList)pnlSurfaceForm.FindControl(fieldName);
                        if (_chkList != null)
                        {
                            // Clears the selection before the stored values are applied. Entries
                            // are split on "~|~", any "~R~" reason text is dropped, and items are
                            // matched by value.
                            _chkList.SelectedIndex = -1;
                            if (!IsClone || (IsClone && isCloneable))
                            {
                                EnumerableRowCollection<DataRow> savedRows = fieldData.Where(field => field.Field<int>("surfaceFieldID").Equals(_recId));
                                if (savedRows.Count() > 0)
                                {
                                    foreach (DataRow _row1 in savedRows.ToList())
                                    {
                                        string[] _values = _row1["surfaceFieldValueChar"].ToString().Split(new string[] { "~|~" }, StringSplitOptions.None);
                                        for (int _index = 0; _index < _values.Length; _index++)
                                        {
                                            string _value = _values[_index];
                                            string _newValue = "";
                                            if (_value.IndexOf("~R~") >= 0)
                                            {
                                                _newValue = _value.Substring(0, _value.IndexOf("~R~"));
                                            }
                                            else
                                            {
                                                _newValue = _value;
                                            }
                                            if (_chkList.Items.FindByValue(_newValue) != null)
                                            {
                                                _chkList.Items.FindByValue(_newValue).Selected = true;
                                            }
                                        }
                                    }
                                }
                            }

                            _chkList.Enabled = enableControl;

                            // Any selected item marks the parent group.
                            if (_chkList.Items.GetSelectedItems().Count() > 0 && !ControlGroups.Contains("|" + parentRecId + "|"))
                            { ControlGroups = ControlGroups + "|" + parentRecId + "|"; };
                        }
                    }
                    else
                    {
                        // In panel mode, the first child of each container is reset when it is a
                        // CheckBox: it is unchecked, and its reason box (the checkbox id + "Text")
                        // is cleared and disabled.
                        Panel _chkPanel = (Panel)pnlSurfaceForm.FindControl(fieldName);
                        if (_chkPanel != null)
                        {
                            foreach (Control _item in _chkPanel.Controls)
                            {
                                if (_item != null && _item.Controls.Count > 0)
                                {
                                    Control _first = _item.Controls[0];
                                    if (_first.GetType() == typeof(CheckBox))
                                    {
                                        CheckBox _chk = (CheckBox)_first;
                                        _chk.Checked = false;
                                        TextBox _chkText = (TextBox)_item.FindControl(_chk.ID + "Text");
                                        if (_chkText != null)
                                        {
                                            _chkText.Text = "";
                                            _chkText.Enabled = false;
                                        }
                                    }
                                }
                            }

                            if (!IsClone || (IsClone && isCloneable))
                            {
                                EnumerableRowCollection<DataRow> savedRows = fieldData.Where(field => field.Field<int>("surfaceFieldID").Equals(_recId));
                                if (savedRows.Count() > 0)
                                {
                                    foreach (DataRow _row1 in savedRows.ToList())
                                    {
                                        // Each entry names a checkbox by field name + "_" + value,
                                        // and the text after "~R~" goes into that box's reason
                                        // field. For field "Skills", "12~R~note" checks
                                        // "Skills_12" and enables "Skills_12Text" with "note".
                                        string[] _values = _row1["surfaceFieldValueChar"].ToString().Split(new string[] { "~|~" }, StringSplitOptions.None);
                                        for (int _index = 0; _index < _values.Length; _index++)
                                        {
                                            string _value = _values[_index];
                                            string _newValue = "";
                                            string _reasonText = "";
                                            if (_value.IndexOf("~R~") >= 0)
                                            {
                                                _newValue = _value.Substring(0, _value.IndexOf("~R~"));
                                                _reasonText = _value.Substring(_value.IndexOf("~R~") + 3);
                                            }
                                            else
                                            {
                                                _newValue = _value;
                                            }
                                            foreach (Control _item in _chkPanel.Controls)
                                            {
                                                CheckBox _chk = (CheckBox)_item.FindControl(fieldName + "_" + _newValue);
                                                if (_chk != null)
                                                {
                                                    _chk.Checked = true;
                                                    TextBox _chkText = (TextBox)_chk.Parent.FindControl(_chk.ID + "Text");
                                                    if (_chkText != null)
                                                    {
                                                        _chkText.Text = _reasonText;
                                                        _chkText.Enabled = true;
                                                    }
                                                    if (!ControlGroups.Contains("|" + parentRecId + "|"))
                                                    { ControlGroups = ControlGroups + "|" + parentRecId + "|"; };
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Toggle visibility is applied only to checkboxes that are direct
                            // children of the panel and post back on change.
                            foreach (Control _item in _chkPanel.Controls)
                            {
                                if (_item.GetType() == typeof(CheckBox))
                                {
                                    CheckBox _chk = (CheckBox)_item;
                                    if (_chk.AutoPostBack)
                                    { SetToggleViewActionVisibilityCheckboxList(_chk); }
                                }
                            }

                            // Enabling or disabling the panel applies the enable rule to every
                            // checkbox inside it at once.
                            _chkPanel.Enabled = enableControl;
                        }
                    }
                } // CHECKBOX LIST
                #endregion

                #region Relational and Control Fields
                // RelatedFields rows point to fields on other surfaces. Each referenced field of
                // type Control has its state set with the related row, before this surface's own
                // Control fields are handled with no referenced field.
                EnumerableRowCollection<DataRow> relationalFieldRows = fieldTableRows.Where(relFlds => relFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.RelatedFields));
                foreach (DataRow _row in relationalFieldRows.ToList())
                {
                    string relationalFields = _row["relationalFields"].ToString();
                    foreach (oSurfaceField _field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", relationalFields))
                    {
                        if (_field.surfaceFieldTypeId == (int)pNums.FieldType.Control)
                        {
                            SetSurfaceControlState(_surfaceItem, fieldData, _row, _field);
                        }
                    }
                }

                // The form's own Control fields are handled after the related ones, with null
                // passed for the referenced field.
                foreach (DataRow _row in fieldTableRows.Where(ctrlFlds => ctrlFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Control)).ToList())
                {
                    SetSurfaceControlState(_surfaceItem, fieldData, _row, null);
                }
                #endregion

                #region Status Buttons
                foreach (DataRow _row in relationalFieldRows.ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool.TryParse(_row["isControlled"].ToString(), out isControlled);
                    bool.TryParse(_row["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(_row["required"].ToString(), out required);

                    int _recId = int.Parse(_row["recId"].ToString());
                    int parentRecId = int.Parse(_row["parentId"].ToString());
                    string fieldName = _row["surfaceFieldName"].ToString();

                    Button _btn = (Button)pnlSurfaceForm.FindControl(fieldName);
                    // Only the first visit, the one with the latest signInDate, decides the
                    // status. A visit not yet signed out shows "In Progress", and any
                    // other shows "Pending". With no visits the button is left as it is.
                    if (_btn != null && fieldName == "PatientProfile_PatientStatus")
                    {
                        foreach (oMedicalPatientVisitLog _visit in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", SurfaceAppItemId.ToString(), "signInDate DESC"))
                        {
                            // A sign-out date in or before 1900 counts as not signed out.
                            if (_visit.signOutDate.Year <= 1900)
                            {
                                _btn.Text = "Status: In Progress";
                                _btn.AddCssClass("btn-success");
                                _btn.RemoveCssClass("btn-warning");
                                _btn.RemoveCssClass("btn-danger");
                                break;
                            }
                            _btn.Text = "Status: Pending";
                            _btn.AddCssClass("btn-warning");
                            _btn.RemoveCssClass("btn-success");
                            _btn.RemoveCssClass("btn-danger");
                            break;
                        }
                    }
                }
                #endregion

                #region Image
                // PICTURE
                foreach (DataRow _row in fieldTableRows.Where(imgFlds => imgFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Image)).ToList())
                {
                    // Override visibility for pictures
                    #region Load Pictures

                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool isCloneable = false;
                    bool.TryParse(_row["isControlled"].ToString(), out isControlled);
                    bool.TryParse(_row["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(_row["required"].ToString(), out required);
                    bool.TryParse(_row["isCloneable"].ToString(), out isCloneable);
                    // Only the field name and, below, the recId and parent id decide what the
                    // image shows. The flags read above do not change it.
                    bool alternateView = false;
                    bool.TryParse(_row["alternateView"].ToString(), out alternateView);

                    int _recId = int.Parse(_row["recId"].ToString());
                    int parentRecId = int.Parse(_row["parentId"].ToString());
                    int surfaceId = int.Parse(_row["surfaceId"].ToString());
                    string fieldName = _row["surfaceFieldName"].ToString();

                    // The background is the placeholder image unless stored values exist, and then
                    // the last stored file name under /upload/surface/ wins. Any stored row marks
                    // the parent group, even one with empty text.
                    HtmlGenericControl _editDiv = (HtmlGenericControl)pnlSurfaceForm.FindControl(fieldName + "Div");
                    if (_editDiv != null)
                    {
                        string _src = "/images/placeholder.png";
                        if (!IsClone || (IsClone && isCloneable))
                        {
                            EnumerableRowCollection<DataRow> savedRows = fieldData.Where(field => field.Field<int>("surfaceFieldID").Equals(_recId));
                            if (savedRows.Count() > 0)
                            {
                                foreach (DataRow _row1 in savedRows.ToList())
                                {
                                    _src = "/upload/surface/" + _row1["surfaceFieldValueChar"].ToString();
                                    if (!ControlGroups.Contains("|" + parentRecId + "|"))
                                    { ControlGroups = ControlGroups + "|" + parentRecId + "|"; };
                                }
                            }
                        }

                        _editDiv.Style.Add("background-image", "url(" + _src + ")");
                    }
                    // END PICTURE
                    #endregion
                } // PICTURE

                #endregion

                #region Grid
                // GRID
                foreach (DataRow _row in fieldTableRows.Where(grids => grids.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.SurfaceGrid)).ToList())
                {
                    // SURFACE GRID
                    #region Load Grids

                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool.TryParse(_row["isControlled"].ToString(), out isControlled);
                    bool.TryParse(_row["isReadOnly"].ToString(), out isReadOnly);
                    // Grid fields show child items of another surface, named by relationalSurface,
                    // inside panels whose ids combine this surface's id and the field name.
                    // Surface 7 and field "Orders" give "pnlSurfaceGrid_7_Orders".
                    int surfaceId = int.Parse(_row["surfaceId"].ToString());
                    string fieldName = _row["surfaceFieldName"].ToString();
                    string relSurface = _row["relationalSurface"].ToString();
                    string relValues = _row["relationalValues"].ToString();
                    bool defaultToCurrent = false;
                    bool.TryParse(_row["defaultToCurrent"].ToString(), out defaultToCurrent);
                    bool isComparable = false;
                    bool.TryParse(_row["isComparable"].ToString(), out isComparable);
                    HtmlGenericControl _groupField = (HtmlGenericControl)pnlSurfaceForm.FindControl("div" + fieldName);
                    Panel _surfaceGridPanel = null;
                    if (pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + surfaceId.ToString() + "_" + fieldName) != null)
                    {
                        _surfaceGridPanel = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + surfaceId.ToString() + "_" + fieldName);
                    }
                    Panel _surfaceComparePanel = null;
                    if (pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + surfaceId.ToString() + "_" + fieldName) != null)
                    {
                        _surfaceComparePanel = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + surfaceId.ToString() + "_" + fieldName);
                    }
                    Panel _surfaceFormPanel = null;
                    if (pnlSurfaceForm.FindControl("pnlSurfaceForm_" + surfaceId.ToString() + "_" + fieldName) != null)
                    {
                        _surfaceFormPanel = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceForm_" + surfaceId.ToString() + "_" + fieldName);
                    }

                    // Nothing loads unless the "div" + name container exists.
                    if (_groupField != null)
                    {
                        #region Load Surface Grid Data

                        DataTable _result = new DataTable();
                        int _surfaceId = 0;

                        oSurface _surface = new oSurface();

                        bool _published = false;
                        // The related surface is found by name, and only the first match is used.
                        foreach (oSurface _oSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", relSurface, "", "pal_"))
                        {
                            _surfaceId = _oSurface.recId;
                            _surface = _oSurface;
                            _published = _oSurface.isPublished;
                            break;
                        }
                        if (_surfaceId > 0)
                        {
                            #region Load Grid Data
                            int _rowLimit = 0;
                            // relValues holds the row limit. A non-numeric value becomes 0, which
                            // is then passed through unchanged.
                            int.TryParse(relValues, out _rowLimit);
                            // For STUD-1 Profiles, a DeviceManagement child grid is loaded from a
                            // procedure keyed by the app item and is disabled, so its rows cannot
                            // be changed here.
                            if (handler.ReturnSetup().code == "STUD-1"
                                && base.SurfaceApp.name == "Profiles"
                                && (_surface.name.EndsWith("DeviceManagement")))
                            {
                                List<oDynamicParam> _controlDataParams = new List<oDynamicParam>();
                                oDynamicParam paramItemId = new oDynamicParam();
                                paramItemId.paramDisplayName = "itemId";
                                paramItemId.paramObject = this.SurfaceAppItemId;
                                _controlDataParams.Add(paramItemId);

                                _result = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData),
                                    "sp_STUD1_GetDeviceManagerChildData", _controlDataParams);
                                if (_surfaceGridPanel != null)
                                    _surfaceGridPanel.Enabled = false;
                            }
                            else if (handler.ReturnSetup().code == "STUD-1"
                                && base.SurfaceApp.name == "ScholarInformation"
                                && (_surface.name.Contains("Mentorship")))
                            {
                                List<oDynamicParam> _controlDataParams = new List<oDynamicParam>();
                                oDynamicParam paramItemId = new oDynamicParam();
                                paramItemId.paramDisplayName = "ProfilesItemId";
                                paramItemId.paramObject = base.SurfaceAppItemId;
                                _controlDataParams.Add(paramItemId);

                                oDynamicParam paramOption = new oDynamicParam();
                                paramOption.paramDisplayName = "option";
                                // ToUpper makes the match case-insensitive. A field name
                                // containing "mentee" sends option "2", and any other name sends
                                // "1".
                                paramOption.paramObject = (fieldName.ToUpper().Contains("MENTEE") ? "2" : "1");
                                _controlDataParams.Add(paramOption);

                                _result = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData),
                                    "sp_STUD1_GetMentorshipChildSurfaceData", _controlDataParams);
                            }
                            else if (isControlled)
                            {
                                // Controlled grids show the summarized child query for this app
                                // item, up to the row limit.
                                _result = xData.GetChildSurfaceQueryDataSummarized(_surfaceId, this.SurfaceAppItemId, _rowLimit);
                            }
                            else
                            {
                                // Published surfaces load through the published query, which also
                                // takes the current user's recId. Unpublished surfaces use the
                                // plain child query.
                                if (_published)
                                {
                                    _result = xData.GetChildPublishedSurfaceData(_surfaceId, this.SurfaceAppItemId, _user.recId, _rowLimit, "");
                                }
                                else
                                {
                                    _result = xData.GetChildSurfaceQueryData(_surfaceId, this.SurfaceAppItemId, _rowLimit);
                                }
                                // With defaultToCurrent, a grid that found no child rows is
                                // reloaded with parent item 0 (and 0 for the other limits), so it
                                // is not left empty. When rows were found, the reload does not
                                // run.
                                if (_result.Rows.Count == 0 && defaultToCurrent ||
                                    (this.SurfaceAppItemId == 0 && defaultToCurrent) && _result.Rows.Count > 0)
                                {
                                    // default to current operational surface item, hence lookup
                                    ArrayList _surfaceFields = xData.GetTypedByCriteriaSpecific("recId",
                                        typeof(oSurfaceField), "surfaceId", _surfaceId.ToString());
                                    if (_result.Rows.Count == 0)
                                    {
                                        if (_published)
                                        {
                                            _result = xData.GetChildPublishedSurfaceData(_surfaceId, 0, _user.recId, 0, "");
                                        }
                                        else
                                        {
                                            _result = xData.GetChildSurfaceQueryData(_surfaceId, 0, 0);
                                        }
                                    }
                                }
                            }
                            #endregion
                            if (_surfaceGridPanel != null)
                            {
                                Repeater _repeater = null;
                                // Each Repeater placed directly in the grid panel gets aggregates
                                // set for the result and is bound to it, and the "childButtons"
                                // session entry is cleared after each binding.
                                foreach (Control _control in _surfaceGridPanel.Controls)
                                {
                                    if (_control.GetType() == typeof(Repeater))
                                    {
                                        _repeater = (Repeater)_control;
                                        SetAggregates(_result, _surfaceId);
                                        _repeater.DataSource = _result;
                                        _repeater.DataBind();

                                        utils.disposeSession("childButtons");
                                    }
                                }

                                // Comparable grids show the compare panel with its dropdowns bound
                                // and hide the grid panel.
                                if (isComparable && _surfaceComparePanel != null)
                                {
                                    BindCompareDropdowns(_surface, fieldName);
                                    _surfaceComparePanel.Visible = true;
                                    _surfaceGridPanel.Visible = false;
                                }
                                // default to child
                                else if (_repeater != null &&
                                    _repeater.Items.Count > 0 &&
                                    _result.Rows.Count > 0 &&
                                    _result.Columns["itemId"] != null &&
                                    !isReadOnly && !isControlled)
                                {
                                    // Only the surface's first grid-options row is checked. When
                                    // it allows inline-form editing, the first child item is
                                    // opened for editing. The result's itemId column must hold an
                                    // integer.
                                    foreach (oSurfaceGridOptions _options in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", _surface.recId.ToString()))
                                    {
                                        if (!_options.allowEdit || _options.surfaceGridEditTypeId != (int)pNums.GridEditType.InlineForm)
                                        { break; }
                                        int itemId = int.Parse(_result.Rows[0]["itemId"].ToString());
                                        RepeaterItem item = _repeater.Items[0];
                                        EditChild(itemId, item, false);
                                        break;
                                    }


                                }
                            }
                        }
                        #endregion
                    }
                    // END SURFACE GRID
                    #endregion
                } // SURFACE GRID

                #endregion

                #region Surface attachments
                // Attachments and notes for the whole item are bound after the field passes, using
                // the item's own recId.
                BindSurfaceAttachments(_surfaceItem.recId, false);
                #endregion

                #region Surface notes
                BindSurfaceNotes(_surfaceItem.recId, false);
                #endregion Surface Notes

                // Process column toggles.
                string _expandList = "";
                // Builds a comma-separated list of "tog" + name for Group rows whose isControlled
                // flag is set and whose recId appears in ControlGroups. With groups A (14) and B
                // (22) both flagged and ControlGroups "|14|", the list is "togA".
                foreach (DataRow _row in fieldTableRows.Where(groups => groups.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Group)).ToList())
                {
                    bool isToggleOn = false;
                    bool.TryParse(_row["isControlled"].ToString(), out isToggleOn);
                    int parentRecId = int.Parse(_row["recId"].ToString());
                    string fieldName = _row["surfaceFieldName"].ToString();
                    if (isToggleOn && ControlGroups.Contains("|" + parentRecId + "|"))
                        if (_expandList == string.Empty)
                            _expandList = "tog" + fieldName;
                        else
                            _expandList = _expandList + "," + "tog" + fieldName;
                }
                // Overwritten on every population. It is empty when no flagged group has filled
                // fields.
                ViewState["ExpandSurfaceGroupAccordianIds"] = _expandList;

                // Process surface wizard.
                if (SurfaceApp.isWizzard)
                {
                    // Check if surfaceAppItem is new or existing.
                    if (SurfaceAppItem != null)
                        isWizardCompleted = SurfaceAppItem.isWizardCompleted;

                    // Show wizard buttons
                    if (!isWizardCompleted &&
                        (_user.userType == 1 ||
                        _user.mimicUserType == 1 ||
                        _setup.code == "GLOB-1"))
                    {
                        // Hide from students
                        var _rowsVisible = from _data in fieldTableRows.Where(tabs => tabs.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Tab) && (tabs.Field<bool>("isActive").Equals(true)) && tabs.Field<int>("parentId").Equals(0)) orderby _data.Field<int>("sequence") select _data;
                        // Top-level active tabs are ordered by sequence. With at least one, only
                        // the wizard buttons are shown and the last-used tab is restored. With
                        // none, the button panels keep their current visibility.
                        if (_rowsVisible.Count() > 0)
                        {
                            ArrayList _list = utils.ConvertDataTableToList(_rowsVisible.CopyToDataTable(), typeof(oSurfaceField));
                            pnlWizzardButtons.Visible = true;
                            pnlFormButtons.Visible = false;
                            pnlFormButtonsSingleItem.Visible = false;
                            lnkSave.Visible = false;
                            lnkRefresh.Visible = false;
                            lnkBack.Visible = false;
                            SetLastTabUsed(_list);
                        }
                    }
                    else
                    {
                        // Always show tabs that are not hidden.
                        var _rowsVisible = from _data in fieldTableRows.Where(tabs => tabs.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Tab) && (tabs.Field<bool>("isActive").Equals(true)) && tabs.Field<int>("parentId").Equals(0)) orderby _data.Field<int>("sequence") select _data;
                        ArrayList _list = new ArrayList();
                        if (_rowsVisible.Count() > 0)
                        {
                            // The ordered tab list feeds both the active-tab restore and the
                            // visibility pass. Without tabs, _list stays empty, which also skips
                            // the tab positioning below.
                            _list = utils.ConvertDataTableToList(_rowsVisible.CopyToDataTable(), typeof(oSurfaceField));
                            MaintainActiveTab(_list);
                            SetTabsVisible(_list);
                        }

                        // If administrator, set to one before hidden tab.
                        if (_setup.code == "SHOU-1" ||
                            _setup.code == "GLOB-1")
                        {
                            // Type 2 and above counts as administrator here. A Mimic user is
                            // judged by mimicUserType.
                            if ((_user.userType >= 2 && _user.userType != (int)pNums.UserType.Mimic) ||
                                (_user.mimicUserType >= 2 && _user.userType == (int)pNums.UserType.Mimic))
                            {
                                if ((SurfaceApp).isWizzard && SurfaceAppItem != null && SurfaceAppItem.recId != 0)
                                {
                                    // Counts tabs up to and including the first wizard-hidden tab
                                    // this user may access, and stores that tab's zero-based
                                    // position on the first load. For tabs A, B (hidden and
                                    // accessible) and C, the count is 2 and the stored value is
                                    // "1". If no tab qualifies, the last tab's position is used,
                                    // and a postback clears the value.
                                    int hiddenTabIndex = 0;
                                    foreach (oSurfaceField _field in _list)
                                    {
                                        hiddenTabIndex++;
                                        if (_field.isHiddenFromWizzard && (
                                            (User.userType >= _field.accessLevel && User.userType != (int)pNums.UserType.Mimic) ||
                                            (User.mimicUserType >= _field.accessLevel && User.userType == (int)pNums.UserType.Mimic)))
                                        {
                                            break;
                                        }
                                    }
                                    if (hiddenTabIndex > 0)
                                    {
                                        HiddenField _tabState = this.Page.Master.FindControl("hfTabIndex") as HiddenField;
                                        if (!Page.IsPostBack)
                                        {
                                            _tabState.Value = (hiddenTabIndex - 1).ToString();
                                        }
                                        else
                                        {
                                            _tabState.Value = "";
                                        }
                                    }
                                }
                            }
                        }

                        // if student, show single save button
                        if (_setup.code == "SHOU-1" &&
                            (_user.userType < 2 && _user.userType != (int)pNums.UserType.Mimic ||
                            _user.mimicUserType < 2 && _user.userType == (int)pNums.UserType.Mimic))
                        {
                            // SHOU-1 users below type 2 get the single save button, whose
                            // client-side check validates every wizard tab.
                            pnlFormButtons.Visible = false;
                            pnlFormButtonsSingleItem.Visible = true;
                            pnlWizzardButtons.Visible = false;
                            lnkSave.Visible = false;
                            lnkRefresh.Visible = false;
                            lnkBack.Visible = false;
                            btnSaveSingle.ValidationGroup = "";
                            btnSaveSingle.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                        }
                        // else standard buttons
                        else
                        {
                            // Everyone else gets the standard buttons. Their validation groups are
                            // cleared and the client check validates the wizard tabs instead.
                            pnlFormButtons.Visible = true;
                            pnlFormButtonsSingleItem.Visible = false;
                            pnlWizzardButtons.Visible = false;
                            lnkSave.Visible = true;
                            lnkRefresh.Visible = true;
                            lnkBack.Visible = true;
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
                    // Non-wizard surfaces always show the standard buttons and make their
                    // top-level active tabs visible in sequence order.
                    pnlFormButtons.Visible = true;
                    pnlFormButtonsSingleItem.Visible = false;
                    pnlWizzardButtons.Visible = false;
                    lnkSave.Visible = true;
                    lnkRefresh.Visible = true;
                    lnkBack.Visible = true;

                    var _rowsVisible = from _data in fieldTableRows.Where(tabs => tabs.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Tab) && (tabs.Field<bool>("isActive").Equals(true)) && tabs.Field<int>("parentId").Equals(0)) orderby _data.Field<int>("sequence") select _data;
                    if (_rowsVisible.Count() > 0)
                    {
                        ArrayList _list = utils.ConvertDataTableToList(_rowsVisible.CopyToDataTable(), typeof(oSurfaceField));
                        SetTabsVisibleNoWizard(_list);
                    }
                }
                // These run after every pass above, so anything they set is not overwritten by
                // this method. The update panel is then refreshed so an asynchronous postback
                // renders the new state.
                SetCustomVisible();
                PerformCustomPopulateAddOn();
                upSurface.Update();
            }
        }
        catch (Exception ex)
        {
            // The error is logged with the session user. The redirect does not end the response,
            // so the method simply returns afterwards.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    #endregion 
}
