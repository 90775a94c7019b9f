/*
 * Fills a subject-management form from its field metadata (MainFieldTable) and stored field data,
 * and skips everything when the ViewState flag saveClicked is true. It first reads the
 * calculation, aggregate and wizard action records. It then works through the rows by field type,
 * in order: group and section visibility, read-only value labels, computed text boxes, the subject
 * record, control-event states, child grids, attachments and notes, accordion groups to expand,
 * and finally the wizard or normal buttons and tabs. The action holders and the
 * initControlledGroups token string are shared between these passes, so the read order matters.
 * Any exception is logged and the user is sent to /error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Telerik.Web.UI;
using System.Web.UI.WebControls;
using System.Net.Mail;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Drawing.Imaging;
using System.Reflection;
using framework_business;
using framework_library;

public partial class controls_surface_custom_SubjectManagement_form : ISurfaceBase
{

    /// <summary>
    /// _surfaceItem is the item being shown; its recId is the default item whose data is read.
    /// isNew, like a clone or an unfinished wizard item, relaxes the edit rules so that read-only
    /// fields become editable and only isControlled blocks editing. Because the whole body sits
    /// inside one try block, the first int.Parse or cast that fails stops all later passes and goes
    /// straight to the error redirect.
    /// </summary>
    private void PopulateSurfaceFormCustom(oSurfaceItem _surfaceItem, bool isNew = false)
    {
        // This stays false unless the wizard branch near the end reads it from SurfaceAppItem. It
        // is declared outside the try block, but only the wizard branch uses it.
        bool isWizardCompleted = false;
        try
        {
            bool saveClicked = false;
            // When an earlier click stored true under saveClicked, the method does nothing at all.
            // The controls then keep whatever values they already hold. A missing key counts as
            // false.
            if (ViewState["saveClicked"] != null)
                saveClicked = (bool)ViewState["saveClicked"];

            if (!saveClicked)
            {
                // dataRows is a LINQ view over the same table as defaultTable, and each pass below
                // filters it by surfaceFieldTypeId. Field<int> on that column throws if a row
                // holds DBNull there.
                DataTable defaultTable = MainFieldTable;            
                EnumerableRowCollection<DataRow> dataRows = defaultTable.AsEnumerable();  
                
                // Without a valid session the fresh oUser is used as is, so its default userType
                // and recId drive the access checks and child-data queries below.
                oUser user = new oUser();            
                if (utils.verifySession(framework_library._enum.user))
                    user = (oUser)Session[framework_library._enum.user];

                handler.ReturnSetup(false);
                
                //Custom aggregate section
                oSurfaceAction divideSum = new oSurfaceAction();
                // Each holder receives the row values of the last matching action row, if any. A
                // holder with no matching row keeps its freshly constructed values. Later passes
                // compare a field's action id against these recIds to decide how the field is
                // computed.
                oSurfaceAction lookupValue = new oSurfaceAction();
                oSurfaceAction aggregateSum = new oSurfaceAction(); ;
                oSurfaceAction wizardSum = new oSurfaceAction();
                oSurfaceAction differenceSum = new oSurfaceAction();
                
                oSurfaceAction distinctionTotalCount = new oSurfaceAction();
                oSurfaceAction failedTotalCount = new oSurfaceAction();
                oSurfaceAction passedTotalCount = new oSurfaceAction();
                

                // The action catalogue is read once per call. Each row is classified first by its
                // numeric actionType and then by its action name. int.Parse and bool.Parse throw
                // on malformed values, which ends the method through the catch block.
                DataTable actions = xData.GetTypedTable("recId", typeof(oSurfaceAction), "", "pal_");
                foreach (DataRow oRow in actions.Rows)
                {
                    // The calculation type has two recognised names: the literal "Divide" and the
                    // name of the Lookup enum member. Any other calculation name leaves both
                    // holders untouched.
                    if (int.Parse(oRow["actionType"].ToString()) == (int)_enum.surfaceActionType.calculation)
                    {
                        if (oRow["action"].ToString() == "Divide")
                        {
                            divideSum.action = (oRow["action"].ToString());
                            divideSum.actionType = (int.Parse(oRow["actionType"].ToString()));
                            divideSum.isActive = (bool.Parse(oRow["isActive"].ToString()));
                            divideSum.recId = (int.Parse(oRow["recId"].ToString()));
                        }
                        else if (oRow["action"].ToString() == _enum.calculation.Lookup.ToString())
                        {
                            lookupValue.action = (oRow["action"].ToString());
                            lookupValue.actionType = (int.Parse(oRow["actionType"].ToString()));
                            lookupValue.isActive = (bool.Parse(oRow["isActive"].ToString()));
                            lookupValue.recId = (int.Parse(oRow["recId"].ToString()));
                        }
                    }
                    else if (int.Parse(oRow["actionType"].ToString()) == (int)_enum.surfaceActionType.aggregate)
                    {
                        if (oRow["action"].ToString() == _enum.aggregate.Sum.ToString())
                        {
                            aggregateSum.action = (oRow["action"].ToString());
                            aggregateSum.actionType = (int.Parse(oRow["actionType"].ToString()));
                            aggregateSum.isActive = (bool.Parse(oRow["isActive"].ToString()));
                            aggregateSum.recId = (int.Parse(oRow["recId"].ToString()));
                        }
                    }
                    else if (int.Parse(oRow["actionType"].ToString()) == (int)_enum.surfaceActionType.wizard)
                    {
                        if (oRow["action"].ToString() == _enum.wizard.Sum.ToString())
                        {
                            wizardSum.action = (oRow["action"].ToString());
                            wizardSum.actionType = (int.Parse(oRow["actionType"].ToString()));
                            wizardSum.isActive = (bool.Parse(oRow["isActive"].ToString()));
                            wizardSum.recId = (int.Parse(oRow["recId"].ToString()));
                        }
                        else if (oRow["action"].ToString() == _enum.wizard.Difference.ToString())
                        {
                            differenceSum.action = (oRow["action"].ToString());
                            differenceSum.actionType = (int.Parse(oRow["actionType"].ToString()));
                            differenceSum.isActive = (bool.Parse(oRow["isActive"].ToString()));
                            differenceSum.recId = (int.Parse(oRow["recId"].ToString()));
                        }
                        else if (oRow["action"].ToString() == "Distinction Count")
                        {
                            distinctionTotalCount.action = (oRow["action"].ToString());
                            distinctionTotalCount.actionType = (int.Parse(oRow["actionType"].ToString()));
                            distinctionTotalCount.isActive = (bool.Parse(oRow["isActive"].ToString()));
                            distinctionTotalCount.recId = (int.Parse(oRow["recId"].ToString()));
                        }
                        else if (oRow["action"].ToString() == "Failed Count")
                        {
                            failedTotalCount.action = (oRow["action"].ToString());
                            failedTotalCount.actionType = (int.Parse(oRow["actionType"].ToString()));
                            failedTotalCount.isActive = (bool.Parse(oRow["isActive"].ToString()));
                            failedTotalCount.recId = (int.Parse(oRow["recId"].ToString()));
                        }
                        else if (oRow["action"].ToString() == "Passed Count")
                        {
                            passedTotalCount.action = (oRow["action"].ToString());
                            passedTotalCount.actionType = (int.Parse(oRow["actionType"].ToString()));
                            passedTotalCount.isActive = (bool.Parse(oRow["isActive"].ToString()));
                            passedTotalCount.recId = (int.Parse(oRow["recId"].ToString()));
                        }
                    }
                }

                #region Check Group Access
                // This string is filled with "|parentId|" tokens by the text-box pass and read by
                // the accordion pass near the end. The pipes keep the ids apart: with parent ids 4
                // and 12 it holds "|4||12|", so Contains("|1|") is false and group 1 is not
                // matched by mistake.
                string initControlledGroups = String.Empty;
                // The Section and Group pass shows each container ("divf" plus the field name)
                // only when the user's type is at least the row's accessLevel. For example,
                // accessLevel 2 with userType 1 gives Visible false. An unparsable accessLevel
                // counts as 0. Rows flagged isHidden, and containers that are not found, are left
                // as they are.
                foreach (DataRow groupHeads in defaultTable.AsEnumerable().Where(groupHeads => groupHeads.Field<int>(_enum.subjectmanageenum.surfaceFieldTypeId).Equals((int)pNums.FieldType.Section) || groupHeads.Field<int>(_enum.subjectmanageenum.surfaceFieldTypeId).Equals((int)pNums.FieldType.Group)).ToList())
                {                    
                    string controlName = groupHeads[_enum.subjectmanageenum.surfaceFieldName].ToString();
                    int surfaceFieldTypeId = int.Parse(groupHeads[_enum.subjectmanageenum.surfaceFieldTypeId].ToString());
                    int accessLevel = 0;
                    int.TryParse(groupHeads[_enum.subjectmanageenum.accessLevel].ToString(), out accessLevel);
                    Control groupControl = pnlSurfaceForm.FindControl("divf" + controlName);
                    bool isHidden = false;
                    bool.TryParse(groupHeads[_enum.subjectmanageenum.isHidden].ToString(), out isHidden);
                    if (groupControl != null && !isHidden)
                    {
                        groupControl.Visible = user.userType >= accessLevel;
                    }
                }
                #endregion

                // Label pass: each Label field gets a caption and a value text. The value may be
                // resolved from a related surface, item or lookup before it is written into two
                // Label controls.
                foreach (DataRow dataRow in dataRows.Where(labels => labels.Field<int>(_enum.subjectmanageenum.surfaceFieldTypeId).Equals((int)pNums.FieldType.Label)).ToList())
                {
                    bool _isReadonly = false;
                    bool.TryParse(dataRow[_enum.subjectmanageenum.isReadOnly].ToString(), out _isReadonly);

                    bool _isControlled = false;
                    bool.TryParse(dataRow[_enum.subjectmanageenum.isControlled].ToString(), out _isControlled);

                    bool editCheck = !_isReadonly && !_isControlled;

                    // For a new item, a clone, or an unfinished wizard item, isReadOnly no longer
                    // matters and only isControlled blocks editing.
                    if (isNew || base.IsClone || (base.SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        editCheck = !_isControlled;

                    int surfaceId = int.Parse(dataRow[_enum.subjectmanageenum.surfaceId].ToString());
                    string controlName = dataRow[_enum.subjectmanageenum.surfaceFieldName].ToString();
                    string displayName = dataRow[_enum.subjectmanageenum.surfaceFieldDisplay].ToString();
                    string altText = dataRow[_enum.subjectmanageenum.controlText].ToString();
                    // A non-empty controlText replaces the display name, so the caption written
                    // later prefers it.
                    if (altText != string.Empty)
                        displayName = altText;
                    // For this pass relationalSurface is either one of the special words handled
                    // below or a surface id in text form. relationalFields holds the related field
                    // id.
                    string relativeSurface = dataRow[_enum.subjectmanageenum.relationalSurface].ToString();
                    string relativeSurfaceItemValue = dataRow[_enum.subjectmanageenum.relationalValues].ToString();
                    string relativeFieldId = dataRow[_enum.subjectmanageenum.relationalFields].ToString();
                    bool useCurrent = false;
                    bool.TryParse(dataRow[_enum.subjectmanageenum.defaultToCurrent].ToString(), out useCurrent);
                    bool isComparable = false;
                    bool.TryParse(dataRow[_enum.subjectmanageenum.isComparable].ToString(), out isComparable);
                    int dateType = 0;
                    int.TryParse(dataRow[_enum.subjectmanageenum.surfaceDateTypeId].ToString(), out dateType);
                    int actionType = 0;
                    int.TryParse(dataRow[_enum.subjectmanageenum.actionType].ToString(), out actionType);
                    int action = 0;
                    int.TryParse(dataRow[_enum.subjectmanageenum.action].ToString(), out action);
                    int actionSource = 0;
                    int.TryParse(dataRow[_enum.subjectmanageenum.actionSource].ToString(), out actionSource);
                    string actionValue = dataRow[_enum.subjectmanageenum.actionValue].ToString();
                    // int.Parse throws on a blank or non-numeric recId, which stops the whole
                    // method through the catch block.
                    int recId = int.Parse(dataRow[_enum.subjectmanageenum.recId].ToString());
                    // itemId starts as the current item and may be moved below to a child or
                    // parent item. All data lookups for this label then use the moved id.
                    int surfaceItemId = _surfaceItem.recId;
                    string itemId = surfaceItemId.ToString();

                    // For a read-only label only its "srt"-prefixed control is hidden, and no
                    // caption or value is written for it.
                    if (_isReadonly)
                    {
                        Control ctrl = this.FindControl(_enum.subjectmanageenum.srt + controlName);
                        if (ctrl != null)
                            ctrl.Visible = false;
                    }
                    else
                    {
                        #region populate labels
                        // valMain is only the caption fallback, used when displayName is empty.
                        // valSecond becomes the value text. controlImage marks an attachment
                        // image, so that the value label is not overwritten.
                        bool controlImage = false;
                        string valMain = string.Empty;
                        string valSecond = string.Empty;

                        // The names "user", "date" and "static" are special relationalSurface
                        // values. Any other value is treated as a surface id, and is only resolved
                        // while itemId is not "0" or a parent item is set.
                        if (relativeSurface == "user")
                        {
                            // The user shown is updatedBy when it is above 0, otherwise createdBy.
                            // If the query returns several rows, the last one wins.
                            foreach (ovUserShared userRow in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", (_surfaceItem.updatedBy > 0 ? (_surfaceItem.updatedBy.ToString()) : (_surfaceItem.createdBy.ToString())), "", "pal_"))
                            {
                                valMain = displayName;
                                valSecond = userRow.userDisplay;
                            }
                        }
                        else if (relativeSurface == "date")
                        {
                            // A date at or before 1901-01-01 counts as unset. dateUpdated is
                            // preferred when it is set. The "g" format gives the general short
                            // date and time in the current culture.
                            if (_surfaceItem.dateCreated > new DateTime(1901, 1, 1) || _surfaceItem.dateUpdated > new DateTime(1901, 1, 1))
                            {
                                valMain = displayName;
                                valSecond = string.Format("{0:g}", (_surfaceItem.dateUpdated > new DateTime(1901, 1, 1) ? _surfaceItem.dateUpdated : _surfaceItem.dateCreated));
                            }
                        }
                        else if (relativeSurface == "static")
                        {
                            // The "static" source shows the relationalValues text itself as the
                            // value, with no lookup.
                            valMain = displayName;
                            valSecond = relativeSurfaceItemValue;
                        }
                        else if (itemId != "0" || base.ParentSurfaceItemId > 0)
                        {
                            // On a linked surface, a label that points at any surface other than
                            // the app's own gets only its caption. The goto jumps past every value
                            // lookup, straight to the label assignment.
                            if (base.SurfaceApp.isLinkedSurface)
                            {
                                if (relativeSurface != base.SurfaceApp.recId.ToString())
                                {
                                    valMain = displayName;
                                    goto PopulationComplete;
                                }
                            }

                            // For a saved item on another surface, this finds the related field,
                            // then the parentSurfaceItemId field on that field's surface, then
                            // data whose numeric value equals this item's recId. That is a child
                            // item pointing back here. For example, item 57 with child 90
                            // (parentSurfaceItemId = 57) moves itemId to "90". With several
                            // children, the last one found wins.
                            bool defaultComparisonFound = false;
                            if (relativeSurface != _surfaceItem.surfaceId.ToString() && itemId != "0")
                            {
                                foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", relativeFieldId, "", "pal_"))
                                {
                                    // The criteria columns and their values are passed as matching
                                    // comma-separated lists. Here the surface id is paired with
                                    // the literal field name parentSurfaceItemId.
                                    foreach (oSurfaceField sField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceField.surfaceId.ToString() + ",parentSurfaceItemId", "", "pal_"))
                                    {                                    
                                        foreach (oSurfaceFieldData surfaceFieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceFieldValueNum", sField.surfaceId + "," + sField.recId + "," + _surfaceItem.recId, "", "pal_"))
                                        {
                                            defaultComparisonFound = true;
                                            surfaceItemId = surfaceFieldData.surfaceItemId;
                                            itemId = surfaceItemId.ToString();
                                        }
                                    }
                                }

                            }

                            // When no child item was found, the label falls back to the parent
                            // item, if one is set. If neither applies, itemId stays at the current
                            // item.
                            if (!defaultComparisonFound && relativeSurface != _surfaceItem.surfaceId.ToString())
                            {
                                if (base.ParentSurfaceItemId > 0)
                                {
                                    surfaceItemId = base.ParentSurfaceItemId;
                                    itemId = surfaceItemId.ToString();
                                }
                            }
                            // The related field definition supplies the caption. Its stored data
                            // for the chosen itemId supplies the value. If several data rows
                            // match, each later one overwrites valSecond.
                            foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,recId", relativeSurface.ToString() + "," + relativeFieldId.ToString(), "", "pal_"))
                            {
                                valMain = surfaceField.surfaceFieldDisplay;

                                #region get value and display it
                                foreach (oSurfaceFieldData surfaceFieldDataTxt in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", relativeSurface.ToString() + "," + relativeFieldId.ToString() + "," + itemId, "", "pal_"))
                                {
                                    // The value format is chosen by the related field's own type,
                                    // not by the label's type. Types not listed here leave
                                    // valSecond unchanged.
                                    switch ((pNums.FieldType)System.Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId))
                                    {
                                        case pNums.FieldType.TextBox:
                                        case pNums.FieldType.Textarea:
                                        case pNums.FieldType.Email:
                                        case pNums.FieldType.DropdownManual:
                                            valSecond = surfaceFieldDataTxt.surfaceFieldValueChar;
                                            break;
                                        case pNums.FieldType.Count:
                                            valSecond = surfaceFieldDataTxt.surfaceFieldValueNum.ToString();
                                            break;
                                        case pNums.FieldType.Decimal:
                                            valSecond = surfaceFieldDataTxt.surfaceFieldValueDecimal.ToString();
                                            break;
                                        case pNums.FieldType.DateTime:
                                            // The date format is day/month/year by default. The
                                            // Month date type shows the full month name and year,
                                            // and the Year type shows only the four-digit year.
                                            string sFormat = "dd/MM/yyyy";
                                            if (dateType == (int)_enum.surfaceFieldDate.Month)
                                                sFormat = "MMMM yyyy";
                                            else if (dateType == (int)_enum.surfaceFieldDate.Year)
                                                sFormat = "yyyy";

                                            valSecond = surfaceFieldDataTxt.surfaceFieldValueDate.ToString(sFormat);
                                            break;
                                        case pNums.FieldType.Dropdown:
                                        case pNums.FieldType.AutoComplete:
                                            // For Dropdown and AutoComplete, the stored lookup id
                                            // becomes the display text of its first matching
                                            // lookup row. If no row matches, the value stays
                                            // empty.
                                            valSecond = "";
                                            foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", surfaceFieldDataTxt.surfaceFieldLookupID.ToString(), "", "pal_"))
                                            {
                                                valSecond = lookup.display;
                                                break;
                                            }
                                            break;
                                        case pNums.FieldType.Checkbox:
                                            // For a checkbox the stored bool is shown as the words
                                            // Yes or No.
                                            valSecond = surfaceFieldDataTxt.surfaceFieldValueBool ? "Yes" : "No";
                                            break;
                                        case pNums.FieldType.WebControl:
                                            // WebControl sources are computed fields. The branches
                                            // below choose between a lookup calculation, other
                                            // calculations, an aggregate sum, or the raw stored
                                            // text.
                                            valSecond = "";

                                            #region calculations
                                            // Lookup calculation: the source field is found in
                                            // this form's rows by actionSource, and its first
                                            // stored value for the same item is read. That value
                                            // is turned into a decimal by the source type: Count
                                            // from the integer, Decimal directly, anything else by
                                            // parsing the text. CalculateLookup then produces the
                                            // shown value. If parsing fails, the value stays
                                            // empty.
                                            if (surfaceField.actionType == (int)_enum.surfaceActionType.calculation && surfaceField.action == lookupValue.recId)
                                            {
                                                decimal decValue = 0;
                                                bool isNumber = false;
                                                foreach (DataRow sdr in dataRows.Where(d => d.Field<int>(_enum.subjectmanageenum.recId).Equals(surfaceField.actionSource)).ToList())
                                                {
                                                    int recid = int.Parse(sdr[_enum.subjectmanageenum.recId].ToString());
                                                    int surfaceFieldTyp = int.Parse(sdr[_enum.subjectmanageenum.surfaceFieldTypeId].ToString());
                                                    string defVal = "";
                                                    int defInt = 0;
                                                    decimal defDec = 0;
                                                    foreach (oSurfaceFieldData srcData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", surfaceField.surfaceId + "," + surfaceFieldDataTxt.surfaceItemId + "," + recid, "", "pal_"))
                                                    {
                                                        defVal = srcData.surfaceFieldValueChar;
                                                        defInt = srcData.surfaceFieldValueNum;
                                                        defDec = Convert.ToDecimal(srcData.surfaceFieldValueDecimal);
                                                        break;
                                                    }

                                                    if (surfaceFieldTyp == (int)pNums.FieldType.Count)
                                                        isNumber = decimal.TryParse(defInt.ToString(), out decValue);
                                                    else if (surfaceFieldTyp == (int)pNums.FieldType.Decimal)
                                                    {
                                                        isNumber = true;
                                                        decValue = defDec;
                                                    }
                                                    else
                                                        isNumber = decimal.TryParse(defVal, out decValue);
                                                }

                                                if (isNumber)
                                                    valSecond = CalculateLookup(dataRow, decValue);
                                            }
                                            else if (surfaceField.actionType == (int)_enum.surfaceActionType.calculation && surfaceField.action != divideSum.recId)
                                            {
                                                valSecond = utils.returnFormattedDecimal(Convert.ToString(surfaceFieldDataTxt.surfaceFieldValueDecimal), false);
                                                foreach (oSurfaceAction surfaceAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", surfaceField.action.ToString(), "", "pal_"))
                                                {
                                                    if (surfaceAction.action == _enum.calculation.Age.ToString())
                                                    {
                                                        DateTime? dtf = null;
                                                        foreach (oSurfaceFieldData surfaceFieldDataDtf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", surfaceField.surfaceId + "," + surfaceFieldDataTxt.surfaceItemId + "," + surfaceField.actionSource, "", "pal_"))
                                                        {
                                                            dtf = surfaceFieldDataDtf.surfaceFieldValueDate;
                                                            break;
                                                        }
                                                        if (dtf != null)
                                                            valSecond = utils.FormatAge(Convert.ToDateTime(dtf), DateTime.Now).years.ToString();
                                                    }
                                                    break;
                                                }
                                            }
                                            else if (actionType == (int)_enum.surfaceActionType.aggregate && action == aggregateSum.recId)
                                            {
                                                int aggregateSurface = 0;
                                                if (int.TryParse(actionValue, out aggregateSurface))
                                                    valSecond = utils.returnFormattedDecimal(xData.GetSurfaceAggregationSum(aggregateSurface, actionSource, _surfaceItem.recId, false).ToString(), false);
                                            }
                                            else
                                                valSecond = surfaceFieldDataTxt.surfaceFieldValueChar;
                                            #endregion
                                            break;
                                        case pNums.FieldType.MultiCheckbox:
                                            valSecond = "";
                                            // Stored multi-choice values are lookup ids separated
                                            // by "~|~", and anything from "~R~" onward in an entry
                                            // is ignored. For example, "12~R~x~|~15" yields ids 12
                                            // and 15, whose display texts are joined with ", ".
                                            // Ids with no lookup row are skipped.
                                            string[] lookups = surfaceFieldDataTxt.surfaceFieldValueChar.Split(new string[1] { "~|~" }, StringSplitOptions.None);
                                            for (int j = 0; j < lookups.Length; j++)
                                            {
                                                string lookupIdVal = lookups[j];
                                                string lookupId = "";
                                                if (lookupIdVal.IndexOf("~R~") >= 0)
                                                    lookupId = lookupIdVal.Substring(0, lookupIdVal.IndexOf("~R~"));
                                                else
                                                    lookupId = lookupIdVal;

                                                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", lookupId, "", "pal_"))
                                                {
                                                    if (valSecond == string.Empty)
                                                        valSecond = lookup.display;
                                                    else
                                                        valSecond += ", " + lookup.display;
                                                    break;
                                                }
                                            }
                                            break;
                                        case pNums.FieldType.Attachment:
                                            // Both writes set the same background-image key on the
                                            // container, and the upload path is written last.
                                            // Setting controlImage keeps the value label from
                                            // being filled with text for this field.
                                            HtmlGenericControl contImg = (HtmlGenericControl)(pnlSurfaceForm.FindControl(controlName + _enum.appfieldenum.Div));
                                            if (contImg != null)
                                            {
                                                string url = "/images/placeholder.png";
                                                contImg.Style.Add("background-image", "url(" + url + ")");
                                            }
                                            if (contImg != null)
                                            {
                                                string url = "/upload/surface/" + surfaceFieldDataTxt.surfaceFieldValueChar;
                                                contImg.Style.Add("background-image", "url(" + url + ")");
                                            }
                                            controlImage = true;
                                            break;
                                        // Attachment grids and notes are bound only when itemId,
                                        // possibly moved to a child or parent, parses to a number
                                        // above 0.
                                        case pNums.FieldType.AttachmentGrid:
                                            HtmlGenericControl gridAttachments = (HtmlGenericControl)(pnlSurfaceForm.FindControl(controlName + _enum.appfieldenum.LabelfAttachments));
                                            int itemIdint = 0;
                                            int.TryParse(itemId, out itemIdint);
                                            if (gridAttachments != null && itemIdint > 0)
                                                BindAttachments(itemIdint, gridAttachments, surfaceField.surfaceFieldName);
                                            break;
                                        case pNums.FieldType.Notes:
                                            HtmlGenericControl gridNotes = (HtmlGenericControl)(pnlSurfaceForm.FindControl(controlName + _enum.appfieldenum.LabelfNotes));
                                            int itemIdtextint = 0;
                                            int.TryParse(itemId, out itemIdtextint);
                                            if (gridNotes != null && itemIdtextint > 0)
                                                BindNotes(itemIdtextint, gridNotes);
                                            break;
                                    }
                                }
                                #endregion
                            }
                        }

                    // Every label that is not read-only reaches this point, either normally or by
                    // the linked-surface goto, so its caption and value are always assigned when
                    // the controls exist.
                    PopulationComplete:
                        #endregion

                        //populate labels - no source
                        Label ctrlLabel = (Label)(pnlSurfaceForm.FindControl(_enum.subjectmanageenum.lbl + controlName + _enum.subjectmanageenum.Label));
                        if (ctrlLabel != null)
                        {
                            if (!string.IsNullOrEmpty(displayName))
                                ctrlLabel.Text = displayName;
                            else
                                ctrlLabel.Text = valMain;
                        }

                        if (!controlImage)
                        {
                            Label ctrlValue = (Label)(pnlSurfaceForm.FindControl(_enum.subjectmanageenum.lbl + controlName + _enum.subjectmanageenum.Value));
                            if (ctrlValue != null)
                            {
                                // HtmlEncode makes stored markup display as literal text. For
                                // example, "<b>" shows as the characters rather than bold.
                                ctrlValue.Text = Server.HtmlEncode(valSecond);
                            }
                        }
                    }
                    initControlledGroups = initControlledGroups ?? "";
                }
            
                // Text-box pass: each WebControl field's TextBox, named exactly after the field,
                // is cleared and then filled by the first rule that applies. Auto-number and
                // wizard rules run after the calculation and aggregate rules and can replace their
                // result.
                foreach (DataRow dataRow in dataRows.Where(fflds => fflds.Field<int>(_enum.subjectmanageenum.surfaceFieldTypeId).Equals((int)pNums.FieldType.WebControl)).ToList())
                {
                    bool _isControlled = false;
                    bool _isReadonly = false;
                    bool _isRequired = false;
                    bool _isCloneable = false;
                    bool.TryParse(dataRow[_enum.subjectmanageenum.isControlled].ToString(), out _isControlled);
                    bool.TryParse(dataRow[_enum.subjectmanageenum.isReadOnly].ToString(), out _isReadonly);
                    bool.TryParse(dataRow[_enum.subjectmanageenum.required].ToString(), out _isRequired);
                    bool.TryParse(dataRow[_enum.subjectmanageenum.isCloneable].ToString(), out _isCloneable);
                    bool editCheck = !_isReadonly && !_isControlled;

                    // For new items, clones and unfinished wizard items, a field that is not
                    // controlled becomes editable even if it is flagged read-only.
                    if (isNew || base.IsClone || (base.SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!_isControlled)
                            editCheck = true;

                    int recId = int.Parse(dataRow[_enum.subjectmanageenum.recId].ToString());
                    int parentId = int.Parse(dataRow[_enum.subjectmanageenum.parentId].ToString());
                    int surfaceId = int.Parse(dataRow[_enum.subjectmanageenum.surfaceId].ToString());
                    string controlName = dataRow[_enum.subjectmanageenum.surfaceFieldName].ToString();
                    string sourceField = dataRow[_enum.subjectmanageenum.controlledValue].ToString();
                    int actionType = 0;
                    int.TryParse(dataRow[_enum.subjectmanageenum.actionType].ToString(), out actionType);
                    int action = 0;
                    int.TryParse(dataRow[_enum.subjectmanageenum.action].ToString(), out action);

                    int _actionSource = 0;
                    int.TryParse(dataRow[_enum.subjectmanageenum.actionSource].ToString(), out _actionSource);
                    string actionValue = dataRow[_enum.subjectmanageenum.actionValue].ToString();

                    TextBox control = (TextBox)(pnlSurfaceForm.FindControl(controlName));
                    if (control != null)
                    {
                        control.Text = "";
                        // Same lookup rule as in the label pass, but the source value is read from
                        // this row's surface for the current item's recId. A failed parse leaves
                        // the box empty.
                        if (actionType == (int)_enum.surfaceActionType.calculation && action == lookupValue.recId)
                        {
                            decimal decValue = 0;
                            bool isNumber = false;

                            foreach (DataRow sdr in dataRows.Where(d => d.Field<int>(_enum.subjectmanageenum.recId).Equals(_actionSource)).ToList())
                            {
                                int recid = int.Parse(sdr[_enum.subjectmanageenum.recId].ToString());
                                int surfaceFieldTyp = int.Parse(sdr[_enum.subjectmanageenum.surfaceFieldTypeId].ToString());
                                string defVal = "";
                                int defInt = 0;
                                decimal defDec = 0;
                                foreach (oSurfaceFieldData srcData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", surfaceId + "," + _surfaceItem.recId + "," + recid, "", "pal_"))
                                {
                                    defVal = srcData.surfaceFieldValueChar;
                                    defInt = srcData.surfaceFieldValueNum;
                                    defDec = Convert.ToDecimal(srcData.surfaceFieldValueDecimal);
                                    break;
                                }

                                if (surfaceFieldTyp == (int)pNums.FieldType.Count)
                                    isNumber = decimal.TryParse(defInt.ToString(), out decValue);
                                else if (surfaceFieldTyp == (int)pNums.FieldType.Decimal)
                                {
                                    isNumber = true;
                                    decValue = defDec;
                                }
                                else
                                    isNumber = decimal.TryParse(defVal, out decValue);
                            }

                            if (isNumber)
                                control.Text = CalculateLookup(dataRow, decValue);
                        }
                        else if (actionType == (int)_enum.surfaceActionType.aggregate && action == aggregateSum.recId)
                        {
                            int aggregateSurface = 0;
                            if (int.TryParse(actionValue, out aggregateSurface))
                            {
                                decimal aggregateDecimal = xData.GetSurfaceAggregationSum(aggregateSurface, _actionSource, _surfaceItem.recId, false);
                                control.Text = utils.returnFormattedDecimal(aggregateDecimal.ToString(), false);
                            }
                        }

                        // Auto-number runs only while the box is still empty. The stored procedure
                        // receives the session user id, or 0 without a session. The first column
                        // of its first row becomes the code, and the value "-1" or an empty result
                        // leaves the box blank.
                        if (actionType == (int)_enum.surfaceActionType.autoNumber && control.Text == "")
                        {
                            int current_user = 0;
                            if (utils.verifySession(_enum.user))
                                current_user = ((oUser)Session[_enum.user]).recId;

                            List<oDynamicParam> dynParams = new List<oDynamicParam>();
                            oDynamicParam userIdparam = new oDynamicParam();
                            userIdparam.paramDisplayName = "userId";
                            userIdparam.paramObject = current_user;
                            dynParams.Add(userIdparam);

                            DataTable itemCodes = xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId", dynParams, "pal_");
                            if (itemCodes.Rows.Count > 0)
                            {
                                control.Text = itemCodes.Rows[0].Field<string>(0);
                                if (control.Text == "-1")
                                    control.Text = "";
                            }
                            else
                                control.Text = "";
                        }
                        // Any wizard-type action replaces earlier text with the field aggregation
                        // sum for actionValue on the current item, formatted as a decimal.
                        if (actionType == (int)_enum.surfaceActionType.wizard)
                        {
                            decimal wizSum = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId,actionValue, false);
                            control.Text = utils.returnFormattedDecimal(wizSum.ToString(),false);
                        }

                        // Divide, lookup, aggregate-sum and wizard fields are always disabled.
                        // Every other box follows editCheck.
                        if ((actionType == (int)_enum.surfaceActionType.calculation && (action == divideSum.recId || action == lookupValue.recId))
                            || (actionType == (int)_enum.surfaceActionType.aggregate && action == aggregateSum.recId)
                            || actionType == (int)_enum.surfaceActionType.wizard)
                            control.Enabled = false;
                        else
                            control.Enabled = editCheck;

                        // A filled box marks its parent group id for expansion. The Contains check
                        // keeps each id from being added twice.
                        if (control.Text != "" && !initControlledGroups.Contains("|" + parentId + "|"))
                            initControlledGroups += "|" + parentId + "|";
                    }
                }

                // Only the first subject record whose itemId matches the current item is used.
                // Without one, a new empty oSubjectManagement is kept and also assigned to Entity.
                oSubjectManagement subjManage = new oSubjectManagement();
                foreach (oSubjectManagement row in xData.GetTypedByCriteriaSpecific("recId", typeof(oSubjectManagement), "itemId", _surfaceItem.recId.ToString(), "", "publ_"))
                {
                    subjManage = row;
                    break;
                }
                Entity = subjManage;

                // A level is selected only if the list already holds that value, because setting
                // SelectedValue to a value not in the list throws.
                if (Subjects_SubjectDetails_Level.Items.FindByValue(subjManage.Subjects_SubjectDetails_Level.ToString()) != null)
                    Subjects_SubjectDetails_Level.SelectedValue = subjManage.Subjects_SubjectDetails_Level.ToString();

                // Empty name and code values leave the text boxes as they are instead of clearing
                // them.
                if (subjManage.Subjects_SubjectDetails_SubjectName != string.Empty)
                    Subjects_SubjectDetails_SubjectName.Text = subjManage.Subjects_SubjectDetails_SubjectName;

                if (subjManage.Subjects_SubjectDetails_SubjectCode != string.Empty)
                    Subjects_SubjectDetails_SubjectCode.Text = subjManage.Subjects_SubjectDetails_SubjectCode;


                // Relational fields whose source field is a ControlEvent are handled first, with
                // that source field passed in. After that, every ControlEvent field is handled
                // with no source, so the relational states are applied before the plain ones.
                foreach (DataRow dataRow in dataRows.Where(relFlds => relFlds.Field<int>(_enum.subjectmanageenum.surfaceFieldTypeId).Equals((int)pNums.FieldType.Relational)).ToList())
                {
                    string sourceFields = dataRow[_enum.subjectmanageenum.relationalFields].ToString();
                    foreach (oSurfaceField sField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", sourceFields, "", "pal_"))
                        if (sField.surfaceFieldTypeId == (int)pNums.FieldType.ControlEvent)
                            SetSurfaceControlState(_surfaceItem, dataRow, sField);
                }

                foreach (DataRow dataRow in dataRows.Where(ctrlFlds => ctrlFlds.Field<int>(_enum.subjectmanageenum.surfaceFieldTypeId).Equals((int)pNums.FieldType.ControlEvent)).ToList())
                    SetSurfaceControlState(_surfaceItem, dataRow, null);


                // Grid pass: here relationalSurface is looked up as a surface name, not compared
                // as an id, and relationalValues is parsed as a row limit, which is 0 when
                // unparsable. The container, grid panel, compare panel and form panel are each
                // found by prefix plus surface id and field name.
                foreach (DataRow dataRow in dataRows.Where(grids => grids.Field<int>(_enum.subjectmanageenum.surfaceFieldTypeId).Equals((int)pNums.FieldType.Grid)).ToList())
                {
                    bool _isControlled = false;
                    bool _isReadonly = false;
                    bool.TryParse(dataRow[_enum.subjectmanageenum.isControlled].ToString(), out _isControlled);
                    bool.TryParse(dataRow[_enum.subjectmanageenum.isReadOnly].ToString(), out _isReadonly);

                    int surfaceId = int.Parse(dataRow[_enum.subjectmanageenum.surfaceId].ToString());
                    string controlName = dataRow[_enum.subjectmanageenum.surfaceFieldName].ToString();
                    string relativeSurface = dataRow[_enum.subjectmanageenum.relationalSurface].ToString();
                    string relativeSurfaceItemValue = dataRow[_enum.subjectmanageenum.relationalValues].ToString();

                    bool useCurrent = false;
                    bool.TryParse(dataRow[_enum.subjectmanageenum.defaultToCurrent].ToString(), out useCurrent);

                    bool isComparable = false;
                    bool.TryParse(dataRow[_enum.subjectmanageenum.isComparable].ToString(), out isComparable);
                    bool editCheck = !_isReadonly && !_isControlled;

                    if (isNew || base.IsClone || (base.SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!_isControlled)
                            editCheck = !_isControlled;

                    HtmlGenericControl contGrid = (HtmlGenericControl)(pnlSurfaceForm.FindControl(_enum.builderenum.div + controlName)); //"div" + controlName
                    Panel gridPanel = null;
                    if (pnlSurfaceForm.FindControl(_enum.builderenum.pnlSurfaceGrid_ + surfaceId + "_" + controlName) != null)
                        gridPanel = (Panel)(pnlSurfaceForm.FindControl(_enum.builderenum.pnlSurfaceGrid_ + surfaceId + "_" + controlName));

                    Panel comparePanel = null;
                    if (pnlSurfaceForm.FindControl(_enum.builderenum.pnlSurfaceCompare_ + surfaceId + "_" + controlName) != null)
                        comparePanel = (Panel)(pnlSurfaceForm.FindControl(_enum.builderenum.pnlSurfaceCompare_ + surfaceId + "_" + controlName));

                    Panel formPanel = null;
                    if (pnlSurfaceForm.FindControl(_enum.builderenum.pnlSurfaceForm_ + surfaceId + "_" + controlName) != null)
                        formPanel = ((Panel)(pnlSurfaceForm.FindControl(_enum.builderenum.pnlSurfaceForm_ + surfaceId + "_" + controlName)));

                    if (contGrid != null)//gride exists
                    {
                        DataTable dt = new DataTable();

                        int foreignSurfaceId = 0;
                        bool foreignSurfacePublished = false;
                        oSurface foreignSurface = new oSurface();

                        foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", relativeSurface, "", "pal_"))
                        {
                            foreignSurfaceId  = surface.recId;
                            foreignSurface  = surface;
                            foreignSurfacePublished = surface.isPublished;
                            break;
                        }

                        if (foreignSurfaceId > 0)
                        {
                            int rowLimit = 0;
                            int.TryParse(relativeSurfaceItemValue, out rowLimit);

                            // Controlled grids use the summarized child query. The others use
                            // published data, filtered with the user's recId, or the plain child
                            // query, depending on whether the foreign surface is published.
                            if (_isControlled)
                            {
                                dt = xData.GetChildSurfaceQueryDataSummarized(foreignSurfaceId, SurfaceAppItemId, rowLimit, false);
                            }
                            else
                            { 
                                if (foreignSurfacePublished)
                                    dt = xData.GetChildPublishedSurfaceData(foreignSurfaceId, SurfaceAppItemId, user.recId, rowLimit, "", false);
                                else
                                    dt = xData.GetChildSurfaceQueryData(foreignSurfaceId, SurfaceAppItemId, rowLimit, false);

                                // With useCurrent, an empty child result is refetched with item id
                                // 0 and limit 0. When SurfaceAppItemId is 0 but rows were found,
                                // the block is entered, yet dt is only replaced when it is empty,
                                // so those rows stay.
                                if ((dt.Rows.Count == 0 && useCurrent) || (SurfaceAppItemId == 0 && useCurrent && dt.Rows.Count > 0))
                                {
                                    //get current data nevetheless
                                    DataTable firstTable = new DataTable();
                                    int currentUserId = 0;
                                    if (utils.verifySession(_enum.user))
                                        currentUserId = ((oUser)Session[_enum.user]).recId;

                                    xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", foreignSurfaceId.ToString(), "", "pal_");

                                    //repeat surface settings - get form data
                                    if (dt.Rows.Count == 0)
                                    {
                                        if (foreignSurfacePublished)
                                            dt = xData.GetChildPublishedSurfaceData(foreignSurfaceId, 0, user.recId, 0, "", false);
                                        else
                                            dt = xData.GetChildSurfaceQueryData(foreignSurfaceId, 0, 0, false);
                                    }
                                }
                            }

                            // Every Repeater directly inside the grid panel gets aggregates set
                            // from dt, is bound to it, and then clears the childButtons session
                            // entry. grid ends up as the last Repeater found.
                            if (gridPanel != null)
                            {
                                Repeater grid = null;
                                foreach (Control gridControl in gridPanel.Controls)
                                {
                                    if (gridControl.GetType() == typeof(Repeater))
                                    {
                                        grid = (Repeater)gridControl;
                                        SetAggregates(dt, foreignSurfaceId);
                                        grid.DataSource = dt;
                                        grid.DataBind();
                                        utils.disposeSession(_enum.appattribute.childButtons);
                                    }
                                }

                                // Comparable grids show the compare panel with its dropdowns
                                // instead of the grid.
                                if (isComparable && comparePanel != null)
                                {
                                    BindCompareDropdowns(foreignSurface, controlName);
                                    comparePanel.Visible = true;
                                    gridPanel.Visible = false;
                                }
                                else if (grid != null && grid.Items.Count > 0 && dt.Rows.Count > 0 && dt.Columns[_enum.subjectmanageenum.itemId] != null)
                                {
                                    if (!_isReadonly && !_isControlled)
                                    {
                                        foreach (oSurfaceGridOptions gridOptions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", foreignSurface.recId.ToString(), "", "pal_"))
                                        {
                                            if (gridOptions.allowEdit)
                                            {
                                                if (gridOptions.surfaceGridEditTypeId == (int)_enum.surfaceGridEditType.InLine)
                                                {
                                                    int itemId = int.Parse(dt.Rows[0][_enum.subjectmanageenum.itemId].ToString());
                                                    RepeaterItem item = grid.Items[0];
                                                    EditChild(itemId, item, false);
                                                }
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }  
                }
            
                // The item-level attachments and notes are bound after all field passes, for the
                // current item's recId.
                BindSurfaceAttachments(_surfaceItem.recId,false);
                BindSurfaceNotes(_surfaceItem.recId,false);

                // Controlled groups whose recId appears among the parent-id tokens collected from
                // filled text boxes are listed as the tog prefix plus the group name, joined by
                // the comma constant. The list is kept in ViewState.
                string expandAccordianIds = "";
                foreach (DataRow dataRow in dataRows.Where(groups => groups.Field<int>(_enum.subjectmanageenum.surfaceFieldTypeId).Equals((int)pNums.FieldType.Group)).ToList())
                {
                    bool _isControlled = false;
                    bool.TryParse(dataRow[_enum.subjectmanageenum.isControlled].ToString(), out _isControlled);

                    int id = int.Parse(dataRow[_enum.subjectmanageenum.recId].ToString());                
                    string controlName = dataRow[_enum.subjectmanageenum.surfaceFieldName].ToString();
                    if (_isControlled && initControlledGroups.Contains("|" + id + "|"))
                        if (expandAccordianIds == string.Empty)
                            expandAccordianIds = _enum.appattribute.tog + controlName;
                        else
                            expandAccordianIds += _enum.subjectmanageenum.comma + _enum.appattribute.tog + controlName;
                }
                ViewState[_enum.subjectmanageenum.ExpandSurfaceGroupAccordianIds] = expandAccordianIds;

                // The expand script is registered only on postbacks. On the first load only the
                // ViewState value is set.
                if (Page.IsPostBack)
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "expandGroupsPopulate", "ExpandSurfaceGroupAccordian('" + expandAccordianIds + "');", true);


                // Wizard apps split by role. An administrator on an unfinished wizard item gets
                // the wizard buttons and the last used tab. Everyone else gets the normal form
                // buttons, with the tab logic below.
                if (base.SurfaceApp.isWizzard)
                {
                    if (base.SurfaceAppItem != null)
                        isWizardCompleted = base.SurfaceAppItem.isWizardCompleted;

                    if (!isWizardCompleted && user.userType == (int)framework_library._enum.UserType.Administrator)
                    {
                        // Visible tabs are active FormTab rows at the top level (parentId 0),
                        // ordered by sequence.
                        var tabsVisible = (from tabs in dataRows.AsEnumerable()
                                               where tabs.Field<int>(_enum.subjectmanageenum.surfaceFieldTypeId).Equals((int)pNums.FieldType.FormTab)
                                                     && tabs.Field<bool>(_enum.subjectmanageenum.isActive).Equals(true)
                                                     && tabs.Field<int>(_enum.subjectmanageenum.parentId).Equals(0)
                                               orderby tabs.Field<int>(_enum.subjectmanageenum.sequence)
                                               select tabs);
                        // The count guard matters because CopyToDataTable throws on an empty
                        // sequence.
                        if (tabsVisible.Count() > 0)
                        {
                            ArrayList tabFields = framework_library.utils.ConvertDataTableToList(tabsVisible.CopyToDataTable<DataRow>(), typeof(oSurfaceField));
                            // In wizard mode the normal button panels and the save, refresh and
                            // back links are hidden, so the wizard buttons are the only ones
                            // shown.
                            pnlWizzardButtons.Visible = true;
                            pnlFormButtons.Visible = false;
                            pnlFormButtonsSingleItem.Visible = false;
                            lnkSave.Visible = false;
                            lnkRefresh.Visible = false;
                            lnkBack.Visible = false;

                            SetLastTabUsed(tabFields);

                        }
                    }
                    else
                    {
                        var tabsVisible = (from tabs in dataRows.AsEnumerable()
                                               where tabs.Field<int>(_enum.subjectmanageenum.surfaceFieldTypeId).Equals((int)pNums.FieldType.FormTab)
                                                     && tabs.Field<bool>(_enum.subjectmanageenum.isActive).Equals(true)
                                                     && tabs.Field<int>(_enum.subjectmanageenum.parentId).Equals(0)
                                               orderby tabs.Field<int>(_enum.subjectmanageenum.sequence)
                                               select tabs);
                        // tabFields stays an empty list when there are no tabs, so the index loop
                        // below then counts nothing.
                        ArrayList tabFields = new ArrayList();
                        if (tabsVisible.Count() > 0)
                        {
                            tabFields = framework_library.utils.ConvertDataTableToList(tabsVisible.CopyToDataTable<DataRow>(), typeof(oSurfaceField));
                            MaintainActiveTab(tabFields, false);
                            SetTabsVisible(tabFields, false);
                        }

                        // For managers on a saved wizard item, i counts tabs up to and including
                        // the first one that is hidden from the wizard and open to User. With tabs
                        // A, B, C where B qualifies, i = 2 and the stored index is "1". If none
                        // qualifies, i equals the tab count and points at the last tab.
                        if (user.userType >= (int)framework_library._enum.UserType.Manager && base.SurfaceApp.isWizzard && base.SurfaceAppItem != null && base.SurfaceAppItem.recId != 0)
                        {
                            int i = 0;
                            foreach (oSurfaceField surfaceField in tabFields)
                            {
                                i += 1;
                                if (surfaceField.isHiddenFromWizzard && User.userType >= surfaceField.accessLevel)
                                {
                                    break;
                                }
                            }
                            if (i > 0)
                            {
                                // The zero-based tab index is written to the master page's hidden
                                // field only on the first load. On a postback the field is cleared
                                // instead.
                                HiddenField hfTabIndex = this.Page.Master.FindControl("hfTabIndex") as HiddenField;
                                if (!Page.IsPostBack)
                                    hfTabIndex.Value = (i - 1).ToString();
                                else
                                    hfTabIndex.Value = "";
                            }
                        }

                        pnlFormButtons.Visible = true;
                        pnlFormButtonsSingleItem.Visible = false;
                        pnlWizzardButtons.Visible = false;                    
                        lnkSave.Visible = true;
                        lnkRefresh.Visible = true;
                        lnkBack.Visible = true;

                        // Validation groups are cleared and each save button runs
                        // ValidateSurfaceWizardTabs first. A false return from that onclick
                        // handler cancels the postback.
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
                    // Non-wizard apps always show the normal buttons and let
                    // SetTabsVisibleNoWizard handle the tabs.
                    pnlFormButtons.Visible = true;
                    pnlFormButtonsSingleItem.Visible = false;
                    pnlWizzardButtons.Visible = false;                
                    lnkSave.Visible = true;
                    lnkRefresh.Visible = true;
                    lnkBack.Visible = true;

                    var tabsVisible = (from tabs in dataRows.AsEnumerable()
                                           where tabs.Field<int>(_enum.subjectmanageenum.surfaceFieldTypeId).Equals((int)pNums.FieldType.FormTab)
                                                 && tabs.Field<bool>(_enum.subjectmanageenum.isActive).Equals(true)
                                                 && tabs.Field<int>(_enum.subjectmanageenum.parentId).Equals(0)
                                           orderby tabs.Field<int>(_enum.subjectmanageenum.sequence)
                                           select tabs);
                    if (tabsVisible.Count() > 0)
                    {
                        ArrayList tabFields = framework_library.utils.ConvertDataTableToList(tabsVisible.CopyToDataTable<DataRow>(), typeof(oSurfaceField));
                        SetTabsVisibleNoWizard(tabFields, false);
                    }
                }

                // The custom visibility and add-on hooks run after all standard population, so
                // they see and can change the final control states. upSurface is refreshed last.
                SetCustomVisible();
                PerformCustomPopulateAddOn();

                upSurface.Update();
            }
        }
        catch (Exception ex)
        {
            // The error is logged with the method name and the session user. Redirect is called
            // with endResponse false, so the current request is not aborted at this point.
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session[framework_library._enum.user], true);
            base.Response.Redirect("/error", false);
        }
    }




}
