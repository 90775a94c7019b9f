/*
 * Fills the controls of a surface form from one surface item's stored field data, and does nothing
 * when view state records that save was clicked. Stored values for the item are fetched once into
 * fieldValues, and field definitions come from MainFieldTable. Action records are matched by type
 * and name into local action objects, and later branches compare a field's action id against them.
 * The definitions are then walked one field type at a time, each pass setting values, editability
 * and selection on controls found in pnlSurfaceForm by field name; a field left holding a value
 * adds its parent group id to a pipe-delimited string. That string becomes the accordion ids kept
 * in view state, then wizard, tab and button state is set, custom hooks run and the update panel
 * is refreshed; an exception is logged and the response redirected to /error.
 */
using framework_business;
using framework_library;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using static framework_business.pNums;
using oModule = framework_business.oModule;

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : ISurfaceBase
{
    /// <summary>
    /// isNew changes nothing about what is loaded; it only feeds the editability rule repeated in
    /// each field-type pass, where it re-enables fields that are read-only but not controlled.
    /// Stored values are still looked up by _surfaceItem.recId, so a new item with recId 0 matches
    /// only data rows whose surfaceItemId is 0.
    /// </summary>
    private void PopulateSurfaceForm(oSurfaceItem _surfaceItem, bool isNew = false)
    {
        // Declared outside the try so it stays in scope for the whole body. It is assigned only
        // near the end, from SurfaceAppItem when the surface is a wizard, and it decides whether
        // the wizard buttons or the normal form buttons are shown.
        bool wizardCompleted = false;
        try
        {
            // When a save click has been recorded in view state the whole body is skipped, so
            // controls keep the values posted back by the user rather than being reloaded from the
            // database and overwriting their input. No update panel refresh happens in that case
            // either.
            bool saveClicked = false;
            if (ViewState["saveClicked"] != null)
            {
                saveClicked = (bool)ViewState["saveClicked"];
            }
            if (!saveClicked)
            {
                // Field definitions for the form, one row per field, carrying the columns read
                // below: surfaceFieldTypeId, surfaceFieldName, recId, parentId, the
                // isReadOnly/isControlled/isCloneable flags, relational settings and action
                // settings. Every pass below filters this table by surfaceFieldTypeId.
                DataTable dtSurfaceFields = this.MainFieldTable;
                // All stored data rows for this item, fetched once and filtered in memory by the
                // passes below. The criteria are a comma list of column names paired by position
                // with a comma list of values, so "surfaceId,surfaceItemId" with "14,203" asks for
                // surfaceId 14 and surfaceItemId 203. Clone lookups that use auxId or
                // SurfaceAppItemId filter this same set, so they only find rows that share this
                // item's surfaceId and recId criteria.
                EnumerableRowCollection<DataRow> fieldValues = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId).AsEnumerable();
                // Despite its name, this enumerates the field definition table rather than stored
                // values; the passes filter it by field type and read control names and flags from
                // it.
                EnumerableRowCollection<DataRow> exposedFieldValues = dtSurfaceFields.AsEnumerable();

                // Starts as a default-constructed user and is replaced by the session user only
                // when utils.verifySession reports one. Visibility, tab and button rules read
                // userType and mimicUserType from it, so without a session those rules see the
                // defaults of oUser.
                oUser currentUser = new oUser();
                if (utils.verifySession("user"))
                {
                    currentUser = (oUser)Session["user"];
                }

                // setup.code is compared against literal codes throughout the method to switch on
                // installation-specific branches; code outside those branches runs for every
                // setup.
                oSetup setup = handler.ReturnSetup();

                // Each of these starts as a new object and is filled only if a matching action row
                // exists. When none matches, its recId keeps the default of a new oSurfaceAction,
                // and the comparisons such as action == sum.recId below compare a field's action
                // id against that default.
                oSurfaceAction divide = new oSurfaceAction();
                oSurfaceAction lookup = new oSurfaceAction();
                oSurfaceAction lookupField = new oSurfaceAction();
                oSurfaceAction sum = new oSurfaceAction();
                oSurfaceAction difference = new oSurfaceAction();
                oSurfaceAction fieldSum = new oSurfaceAction();
                oSurfaceAction fieldDistinctionCount = new oSurfaceAction();
                oSurfaceAction fieldFailedCount = new oSurfaceAction();
                oSurfaceAction fieldPassedcount = new oSurfaceAction();

                // Every action row is read, and a row is copied into a local object when both its
                // actionType and its action name match. If two rows share a type and name, the
                // later row overwrites the earlier one. int.Parse and bool.Parse throw on
                // malformed rows, which sends control to the catch block and the error redirect.
                foreach (DataRow action in xData.GetTypedTable("recId", typeof(oSurfaceAction)).Rows)
                {
                    // Action type 1 holds the Divide, Lookup and Lookup Field actions; the
                    // calculated, label and text passes test a field's action against their
                    // recIds.
                    if (int.Parse(action["actionType"].ToString()) == 1)
                    {
                        if (action["action"].ToString() == "Divide")
                        {
                            divide.action = action["action"].ToString();
                            divide.actionType = int.Parse(action["actionType"].ToString());
                            divide.isActive = bool.Parse(action["isActive"].ToString());
                            divide.recId = int.Parse(action["recId"].ToString());
                        }
                        else if (action["action"].ToString() == "Lookup")
                        {
                            lookup.action = action["action"].ToString();
                            lookup.actionType = int.Parse(action["actionType"].ToString());
                            lookup.isActive = bool.Parse(action["isActive"].ToString());
                            lookup.recId = int.Parse(action["recId"].ToString());
                        }
                        else if (action["action"].ToString() == "Lookup Field")
                        {
                            lookupField.action = action["action"].ToString();
                            lookupField.actionType = int.Parse(action["actionType"].ToString());
                            lookupField.isActive = bool.Parse(action["isActive"].ToString());
                            lookupField.recId = int.Parse(action["recId"].ToString());
                        }
                    }
                    else if (int.Parse(action["actionType"].ToString()) == 6)
                    {
                        if (action["action"].ToString() == "Sum")
                        {
                            sum.action = action["action"].ToString();
                            sum.actionType = int.Parse(action["actionType"].ToString());
                            sum.isActive = bool.Parse(action["isActive"].ToString());
                            sum.recId = int.Parse(action["recId"].ToString());
                        }
                    }
                    else if (int.Parse(action["actionType"].ToString()) == 8)
                    {
                        if (action["action"].ToString() == "Sum")
                        {
                            fieldSum.action = action["action"].ToString();
                            fieldSum.actionType = int.Parse(action["actionType"].ToString());
                            fieldSum.isActive = bool.Parse(action["isActive"].ToString());
                            fieldSum.recId = int.Parse(action["recId"].ToString());
                        }
                        else if (action["action"].ToString() == "Difference")
                        {
                            difference.action = action["action"].ToString();
                            difference.actionType = int.Parse(action["actionType"].ToString());
                            difference.isActive = bool.Parse(action["isActive"].ToString());
                            difference.recId = int.Parse(action["recId"].ToString());
                        }
                        else if (action["action"].ToString() == "Distinction Count")
                        {
                            fieldDistinctionCount.action = action["action"].ToString();
                            fieldDistinctionCount.actionType = int.Parse(action["actionType"].ToString());
                            fieldDistinctionCount.isActive = bool.Parse(action["isActive"].ToString());
                            fieldDistinctionCount.recId = int.Parse(action["recId"].ToString());
                        }
                        else if (action["action"].ToString() == "Failed Count")
                        {
                            fieldFailedCount.action = action["action"].ToString();
                            fieldFailedCount.actionType = int.Parse(action["actionType"].ToString());
                            fieldFailedCount.isActive = bool.Parse(action["isActive"].ToString());
                            fieldFailedCount.recId = int.Parse(action["recId"].ToString());
                        }
                        else if (action["action"].ToString() == "Passed Count")
                        {
                            fieldPassedcount.action = action["action"].ToString();
                            fieldPassedcount.actionType = int.Parse(action["actionType"].ToString());
                            fieldPassedcount.isActive = bool.Parse(action["isActive"].ToString());
                            fieldPassedcount.recId = int.Parse(action["recId"].ToString());
                        }
                    }
                }

                // Shared between two passes: the text-box pass stores the empty Dean box here for
                // STUD-1 Profiles forms, and the picklist pass, which runs later, fills it from
                // the School Setup surface when a school is selected. Moving the picklist pass
                // before the text pass would leave this null and skip the dean lookup.
                TextBox tbDean = null;

                #region hide groups
                // Parent group ids of fields that ended up holding a value, each wrapped in pipes,
                // as in "|12||30|". The pipes make Contains("|1|") fail against "|12|", so group 1
                // is not mistaken for group 12. Near the end this string is compared against group
                // recIds to choose which accordions open.
                string expandedGroupIds = "";

                // Only Group and Translate fields are handled here; their wrapper is the control
                // named "divf" plus the field name.
                foreach (var item in dtSurfaceFields.AsEnumerable().Where(groupHeads => (groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Group) || groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Translate))).ToList())
                {
                    string surfaceFieldName = item["surfaceFieldName"].ToString();
                    int surfaceFieldTypeId = int.Parse(item["surfaceFieldTypeId"].ToString());
                    int surfaceAccessLevel = 0;
                    // A missing or unparsable access level becomes 0, so the level test below
                    // passes for any user type of 0 or more.
                    int.TryParse(item["accessLevel"].ToString(), out surfaceAccessLevel);


                    Control ctl = pnlSurfaceForm.FindControl("divf" + surfaceFieldName);
                    bool fieldIsHidden = false;
                    bool.TryParse(item["isHidden"].ToString(), out fieldIsHidden);
                    // Groups flagged as hidden, or whose wrapper is not on the page, are left
                    // untouched here, so their visibility stays as the markup set it.
                    if (ctl != null && fieldIsHidden == false)
                    {
                        // For SHOU-1 these two patient groups are skipped on purpose; their
                        // visibility is set later by the InjuryOnDuty radio-button handling, which
                        // shows one and hides the other depending on the selection.
                        if (setup.code == "SHOU-1" && (surfaceFieldName == "PatientInformation_EmployerDetailsInjuryonDuty" || surfaceFieldName == "PatientInformation_MedicalAidIfapplicable"))
                        {

                        }
                        else
                        {
                            // On GLOB-1, Translate groups stay hidden while the item's wizard is
                            // not yet completed, whatever the user's level.
                            if (setup.code == "GLOB-1" && surfaceFieldTypeId == (int)pNums.FieldType.Translate && _surfaceItem.isWizardCompleted == false)
                            {
                                ctl.Visible = false;
                            }
                            else
                            {
                                // Non-mimic users are judged by userType and mimic users by
                                // mimicUserType, each against the group's access level. Example:
                                // accessLevel 3 hides the group from a non-mimic user of type 2,
                                // but shows it to a mimic user whose mimicUserType is 4.
                                ctl.Visible = (((currentUser.userType >= surfaceAccessLevel) && (currentUser.userType != (int)pNums.UserType.Mimic)) || ((currentUser.mimicUserType >= surfaceAccessLevel) && (currentUser.userType == (int)pNums.UserType.Mimic)));
                            }
                        }
                    }
                }
                #endregion

                #region labels
                // Label fields show a caption and a computed value; the value comes from the
                // item's own data, a related surface, the editing user, the item's dates or static
                // text, chosen by relationalSurface.
                foreach (DataRow labelRow in exposedFieldValues.Where(labels => labels.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Label)).ToList())
                {
                    bool isReadOnly = false;
                    bool.TryParse(labelRow["isReadOnly"].ToString(), out isReadOnly);

                    int surfaceId = int.Parse(labelRow["surfaceId"].ToString());
                    var surfaceFieldName = labelRow["surfaceFieldName"].ToString();
                    var surfaceFieldDisplay = labelRow["surfaceFieldDisplay"].ToString();
                    var controlText = labelRow["controlText"].ToString();

                    // A non-empty controlText replaces the field's display text, and that text
                    // later takes priority over the source field's display for the caption.
                    if (controlText != string.Empty)
                    {
                        surfaceFieldDisplay = controlText;
                    }
                    var relationalSurface = labelRow["relationalSurface"].ToString();
                    var relationalValues = labelRow["relationalValues"].ToString();
                    var relationalFields = labelRow["relationalFields"].ToString();
                    var defaultToCurrent = false;
                    bool.TryParse(labelRow["defaultToCurrent"].ToString(), out defaultToCurrent);
                    var isComparable = false;
                    bool.TryParse(labelRow["isComparable"].ToString(), out isComparable);
                    int dateType = 0;
                    int.TryParse(labelRow["surfaceDateTypeId"].ToString(), out dateType);
                    int actionType = 0;
                    int.TryParse(labelRow["actionType"].ToString(), out actionType);
                    int action = 0;
                    int.TryParse(labelRow["action"].ToString(), out action);
                    int actionSource = 0;
                    int.TryParse(labelRow["actionSource"].ToString(), out actionSource);
                    var actionValue = labelRow["actionValue"].ToString();

                    int fieldRecId = int.Parse(labelRow["recId"].ToString());
                    var itemId = _surfaceItem.recId.ToString();

                    // A read-only label shows nothing: its "srt" control is hidden, and it is
                    // searched from the user control itself rather than pnlSurfaceForm. No caption
                    // or value is written in this case.
                    if (isReadOnly)
                    {
                        Control ctl = this.FindControl("srt" + surfaceFieldName);
                        if (ctl != null) { ctl.Visible = false; }
                    }
                    else
                    {
                        bool SetText = false;
                        var outputValue = String.Empty;
                        var outputDisplay = String.Empty;

                        // relationalSurface carries either one of the keywords "user", "date" or
                        // "static", or the id of a surface whose field value should be shown.
                        if (relationalSurface == "user")
                        {
                            // Shows the display name of the last user to update the item, falling
                            // back to the creator when updatedBy is 0 or less. The loop has no
                            // break, so if several users came back the last one would win.
                            foreach (ovUserShared user in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", (_surfaceItem.updatedBy > 0 ? _surfaceItem.updatedBy : _surfaceItem.createdBy).ToString()))
                            {
                                outputDisplay = surfaceFieldDisplay;
                                outputValue = user.userDisplay;
                            }
                        }
                        else if (relationalSurface == "date")
                        {
                            // Dates on or before 1901-01-01 are treated as unset. The updated date
                            // is preferred over the created date, and "{0:g}" formats it as a
                            // short date and time in the current culture. With neither date set,
                            // both outputs stay empty.
                            if (_surfaceItem.dateCreated > new DateTime(1901, 1, 1) || _surfaceItem.dateUpdated > new DateTime(1901, 1, 1))
                            {
                                outputDisplay = surfaceFieldDisplay;
                                outputValue = string.Format("{0:g}", (_surfaceItem.dateUpdated > new DateTime(1901, 1, 1) ? _surfaceItem.dateUpdated : _surfaceItem.dateCreated));
                            }
                        }
                        else if (relationalSurface == "static")
                        {
                            // Static labels show relationalValues verbatim as their value.
                            outputDisplay = surfaceFieldDisplay;
                            outputValue = relationalValues;
                        }
                        else
                        {
                            // For a saved item, relationalFields is read as a field id on this
                            // same surface and its first stored character value is shown.
                            // int.Parse runs inside the filter, so a non-numeric relationalFields
                            // throws as soon as a data row is tested.
                            if (itemId != "0")
                            {
                                outputDisplay = surfaceFieldDisplay;

                                foreach (var fdFilteredRow in fieldValues.Where(fieldValue => fieldValue.Field<int?>("surfaceId") == _surfaceItem.surfaceId && fieldValue.Field<int?>("surfaceFieldId") == int.Parse(relationalFields) && fieldValue.Field<int?>("surfaceItemId").ToString() == itemId).ToList<DataRow>())
                                {
                                    outputValue = fdFilteredRow["surfaceFieldValueChar"].ToString();
                                    break;
                                }
                            }
                            else if (base.SurfaceApp.isLinkedSurface && relationalSurface != base.SurfaceApp.recId.ToString())
                            {
                                outputDisplay = surfaceFieldDisplay;

                                foreach (var fdFilteredRow in xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", relationalSurface + "," + base.SurfaceAppItemId).AsEnumerable().Where(fieldValue => fieldValue.Field<int?>("surfaceId") == Convert.ToInt32(relationalSurface) && fieldValue.Field<int?>("surfaceFieldId") == int.Parse(relationalFields) && fieldValue.Field<int?>("surfaceItemId") == base.SurfaceAppItemId).ToList<DataRow>())
                                {
                                    outputValue = fdFilteredRow["surfaceFieldValueChar"].ToString();
                                    break;
                                }
                            }
                            else
                            {
                                // Otherwise the item to read from is resolved in steps: first a
                                // child item that points back here, then the parent item, and
                                // failing both itemId stays "0".
                                bool childItemFound = false;
                                // Looks up the field(s) named in relationalFields, then on their
                                // surface the field named "parentSurfaceItemId", then data rows
                                // whose numeric value in that field equals this item's recId. The
                                // last such row's surfaceItemId becomes itemId, so the label reads
                                // from a child item that points at this one.
                                if (relationalSurface != _surfaceItem.surfaceId.ToString())
                                {
                                    foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", relationalFields))
                                    {
                                        foreach (oSurfaceField childItemField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", field.surfaceId + ",parentSurfaceItemId"))
                                        {
                                            foreach (oSurfaceFieldData value in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceFieldValueNum", childItemField.surfaceId + "," + childItemField.recId + "," + _surfaceItem.recId))
                                            {
                                                childItemFound = true;
                                                itemId = value.surfaceItemId.ToString();
                                            }
                                        }
                                    }
                                }
                                // With no child found and a different related surface, the parent
                                // item id is used when it is positive; otherwise itemId remains
                                // "0".
                                if (!childItemFound && relationalSurface != _surfaceItem.surfaceId.ToString())
                                {
                                    if (base.ParentSurfaceItemId > 0)
                                    {
                                        itemId = base.ParentSurfaceItemId.ToString();
                                    }
                                }

                                // Reads the source field definition from the related surface. Its
                                // display text becomes the fallback caption, used only when this
                                // label has no display text of its own.
                                foreach (oSurfaceField sourceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,recId", relationalSurface.ToString() + "," + relationalFields.ToString()))
                                {
                                    outputDisplay = sourceField.surfaceFieldDisplay;

                                    // Each stored value of the source field for the resolved item
                                    // is turned into text according to the source field's type.
                                    // Most cases just overwrite outputValue, so with several rows
                                    // the last one shown wins.
                                    foreach (oSurfaceFieldData value in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", relationalSurface.ToString() + "," + relationalFields.ToString() + "," + itemId, "", "pal_"))
                                    {
                                        // The stored type id is converted to FieldType; an id that
                                        // matches no case below leaves outputValue unchanged.
                                        switch ((FieldType)Enum.ToObject(typeof(FieldType), sourceField.surfaceFieldTypeId))
                                        {
                                            case FieldType.Text:
                                            case FieldType.Memo:
                                            case FieldType.PicklistMulti:
                                            case FieldType.Html:
                                                outputValue = value.surfaceFieldValueChar;
                                                break;
                                            case FieldType.Numeric:
                                                outputValue = value.surfaceFieldValueNum.ToString();
                                                break;
                                            case FieldType.Decimal:
                                                outputValue = value.surfaceFieldValueDecimal.ToString();
                                                break;
                                            // The label's own surfaceDateTypeId picks the format:
                                            // full month name and four-digit year for MonthYear,
                                            // the year alone for Year, and day/month/year
                                            // otherwise.
                                            case FieldType.Date:
                                                string dateFormat = "dd/MM/yyyy";
                                                if (dateType == pNums.SurfaceDateType.MonthYear)
                                                {
                                                    dateFormat = "MMMM yyyy";
                                                }
                                                else if (dateType == pNums.SurfaceDateType.Year)
                                                {
                                                    dateFormat = "yyyy";
                                                }
                                                outputValue = value.surfaceFieldValueDate.ToString(dateFormat);
                                                break;
                                            // Picklist and radio values show the display text of
                                            // the stored lookup id, or nothing when that lookup no
                                            // longer exists.
                                            case FieldType.Picklist:
                                            case FieldType.RadioButton:
                                                outputValue = "";

                                                foreach (oSurfaceLookup picklistLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", value.surfaceFieldLookupID.ToString()))
                                                {
                                                    outputValue = picklistLookup.display;
                                                    break;
                                                }

                                                break;
                                            // Comparing with true also treats a null value as
                                            // "No".
                                            case FieldType.Bit:
                                                outputValue = value.surfaceFieldValueBool == true ? "Yes" : "No";
                                                break;
                                            // Calculated source fields have three derivations
                                            // depending on the action they carry, and fall back to
                                            // their stored character value.
                                            case FieldType.Calculated:
                                                outputValue = "";

                                                // Lookup action: the source field must also be
                                                // defined on this form, because its definition is
                                                // looked up in the current field table. Its stored
                                                // value for the resolved item is read as a number
                                                // and passed to CalculateLookup together with this
                                                // label's row. With several values, the last one is
                                                // used.
                                                if (sourceField.actionType == 1 && sourceField.action == lookup.recId)
                                                {
                                                    decimal derivedSum = 0;
                                                    bool exists = false;

                                                    foreach (DataRow sourceFieldValue in exposedFieldValues.Where(source => source.Field<int?>("surfaceId") == sourceField.surfaceId && source.Field<int?>("surfaceFieldId") == sourceField.recId).ToList<DataRow>())
                                                    {
                                                        int lookupRecId = int.Parse(sourceFieldValue["recId"].ToString());
                                                        int sourceFieldTypeId = int.Parse(sourceFieldValue["surfaceFieldTypeId"].ToString());

                                                        foreach (DataRow lookupFieldValue in fieldValues.Where(lku => lku.Field<int?>("surfaceFieldId") == lookupRecId && lku.Field<int?>("surfaceItemId").ToString() == itemId).ToList<DataRow>())
                                                        {
                                                            string lookupFieldValueChar = lookupFieldValue["surfaceFieldValueChar"].ToString();
                                                            // Empty or unparsable numeric columns are read as 0.
                                                            int lookupFieldValueNum = 0;
                                                            int.TryParse(lookupFieldValue["surfaceFieldValueNum"].ToString(), out lookupFieldValueNum);
                                                            decimal lookupFieldValueDecimal = 0;
                                                            decimal.TryParse(lookupFieldValue["surfaceFieldValueDecimal"].ToString(), out lookupFieldValueDecimal);

                                                            // A numeric source is read from its integer column
                                                            // and converted to decimal; that conversion succeeds
                                                            // for any integer, so exists becomes true once any
                                                            // value row is found. A decimal source is taken as
                                                            // is, and other types count only when their text
                                                            // parses as a decimal.
                                                            if (sourceFieldTypeId == (int)pNums.FieldType.Numeric)
                                                            {
                                                                exists = decimal.TryParse(lookupFieldValueNum.ToString(), out derivedSum);
                                                            }
                                                            else if (sourceFieldTypeId == (int)pNums.FieldType.Decimal)
                                                            {
                                                                exists = true;
                                                                derivedSum = lookupFieldValueDecimal;
                                                            }
                                                            else
                                                            {
                                                                exists = decimal.TryParse(lookupFieldValueChar, out derivedSum);
                                                            }
                                                        }
                                                    }

                                                    if (exists)
                                                    {
                                                        outputValue = CalculateLookup(labelRow, derivedSum);
                                                    }
                                                }
                                                else if (sourceField.actionType == 1 && sourceField.action != divide.recId)
                                                {
                                                    outputValue = utils.returnFormattedDecimal(Convert.ToString(value.surfaceFieldValueDecimal), false);
                                                    foreach (oSurfaceAction ageAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", sourceField.action.ToString()))
                                                    {
                                                        if (ageAction.action == "Age")
                                                        {
                                                            DateTime? dobValue = null;

                                                            // The date of birth is read from the field named by
                                                            // the source's actionSource on the same item. When
                                                            // no such value exists, the break leaves the
                                                            // formatted decimal as the output.
                                                            foreach (oSurfaceFieldData source in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", sourceField.surfaceId + "," + value.surfaceItemId + "," + sourceField.actionSource))
                                                            {
                                                                dobValue = source.surfaceFieldValueDate;
                                                                break;
                                                            }

                                                            if (dobValue == null)
                                                            {
                                                                break;
                                                            }

                                                            // utils.FormatAge measures from the birth date to
                                                            // now, and only its whole years are shown.
                                                            oAge dobAges = utils.FormatAge(Convert.ToDateTime(dobValue), DateTime.Now);
                                                            outputValue = dobAges.years.ToString();
                                                        }
                                                        break;
                                                    }
                                                }
                                                else if (actionType == 6 && action == sum.recId)
                                                {
                                                    int actionSourceSum = 0;
                                                    if (int.TryParse(actionValue, out actionSourceSum))
                                                    {
                                                        outputValue = utils.returnFormattedDecimal(xData.GetSurfaceAggregationSum(actionSourceSum, actionSource, _surfaceItem.recId).ToString(), false);
                                                    }
                                                }
                                                else
                                                {
                                                    outputValue = value.surfaceFieldValueChar;
                                                }
                                                break;
                                            // Check-box list values are joined with "~|~", and
                                            // each item may carry "~R~" followed by reason text.
                                            // Only the part before "~R~" is used as a lookup id.
                                            // Example: "5~R~late~|~7" looks up ids 5 and 7 and
                                            // shows their displays joined with ", ".
                                            case FieldType.CheckBoxList:
                                                outputValue = "";

                                                foreach (var checkItem in value.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None))
                                                {
                                                    string checkValue = "";

                                                    if (checkItem.IndexOf("~R~") >= 0)
                                                    {
                                                        checkValue = checkItem.Substring(0, checkItem.IndexOf("~R~"));
                                                    }
                                                    else
                                                    {
                                                        checkValue = checkItem;
                                                    }

                                                    foreach (oSurfaceLookup checkLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", checkValue))
                                                    {
                                                        if (outputValue == string.Empty)
                                                        {
                                                            outputValue = checkLookup.display;
                                                        }
                                                        else
                                                        {
                                                            outputValue = outputValue + ", " + checkLookup.display;
                                                        }
                                                        break;
                                                    }
                                                }
                                                break;
                                            // Both lookups return the same div. The placeholder
                                            // background is set first and the uploaded file path
                                            // under /upload/surface/ is set after it. SetText
                                            // stops the value label from being written for
                                            // pictures.
                                            case FieldType.Picture:
                                                HtmlGenericControl img0 = (HtmlGenericControl)pnlSurfaceForm.FindControl(surfaceFieldName + "Div");
                                                if (img0 != null)
                                                {
                                                    string path = "/images/placeholder.png";
                                                    img0.Style.Add("background-image", "url("
                                                        + path + ")");
                                                }

                                                HtmlGenericControl img1 = (HtmlGenericControl)pnlSurfaceForm.FindControl(surfaceFieldName + "Div");
                                                if (img1 != null)
                                                {
                                                    string path = "/upload/surface/" + value.surfaceFieldValueChar;
                                                    img1.Style.Add("background-image", "url("
                                                        + path + ")");
                                                }

                                                SetText = true;
                                                break;
                                            // Attachments are bound only when itemId parses to a
                                            // positive id and the "LabelfAttachments" container
                                            // exists; an unsaved item shows none.
                                            case FieldType.Attachment:
                                                HtmlGenericControl attachmentList = (HtmlGenericControl)pnlSurfaceForm.FindControl(surfaceFieldName + "LabelfAttachments");
                                                int attachmentItemId = 0;
                                                int.TryParse(itemId, out attachmentItemId);

                                                if (attachmentList != null && attachmentItemId > 0)
                                                {
                                                    BindAttachments(attachmentItemId, attachmentList, sourceField.surfaceFieldName);
                                                }
                                                break;
                                            // Notes follow the same rule as attachments, using the
                                            // "LabelfNotes" container.
                                            case FieldType.Notes:
                                                HtmlGenericControl notesSection = (HtmlGenericControl)pnlSurfaceForm.FindControl(surfaceFieldName + "LabelfNotes");
                                                int noteItemId = 0;
                                                int.TryParse(itemId, out noteItemId);
                                                if (notesSection != null && noteItemId > 0)
                                                {
                                                    BindNotes(noteItemId, notesSection);
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                        }

                        // The caption prefers this label's own display text (or its controlText);
                        // outputDisplay from the source is used only when that is empty.
                        Label lb = ((Label)pnlSurfaceForm.FindControl("lbl" + surfaceFieldName + "Label"));
                        if (lb != null)
                        {
                            if (!string.IsNullOrEmpty(surfaceFieldDisplay))
                            {
                                lb.Text = surfaceFieldDisplay;
                            }
                            else
                            {
                                lb.Text = outputDisplay;
                            }
                        }
                        // The value label is HTML-encoded, so stored text shows literally instead
                        // of being rendered as markup. Pictures skip this because their value went
                        // into a background image instead.
                        if (!SetText)
                        {
                            Label lbv = ((Label)pnlSurfaceForm.FindControl("lbl" + surfaceFieldName + "Value"));
                            if (lbv != null)
                            {
                                lbv.Text = Server.HtmlEncode(outputValue);
                            }
                        }
                    }
                }
                #endregion

                #region textBoxes
                // Plain text fields. This pass also decides the field's editability and may hand
                // the Dean box to the picklist pass through tbDean.
                foreach (DataRow textRow in exposedFieldValues.Where(textboxes => textboxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Text)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool customSource = false;

                    bool.TryParse(textRow["isControlled"].ToString(), out isControlled);
                    bool.TryParse(textRow["isReadOnly"].ToString(), out isReadOnly);
                    // Here the flag read is isCloneable, stored in customSource; in the picklist
                    // and radio passes the same variable name holds isCustomSource instead.
                    bool.TryParse(textRow["isCloneable"].ToString(), out customSource);

                    // Editability rule used by every input pass: a field starts editable and is
                    // locked when read-only or controlled. It is re-enabled for new items, clones
                    // and unfinished wizard items, unless it is controlled. Example: a read-only,
                    // uncontrolled field is editable on a new item, while a controlled field stays
                    // locked in every mode.
                    bool editable = true;

                    if (isReadOnly || isControlled)
                    {
                        editable = false;
                    }

                    if (isNew || (this.IsClone || ((base.SurfaceApp.isWizzard) && (_surfaceItem.isWizardCompleted == false))))
                    {
                        if (!isControlled)
                        {
                            editable = true;
                        }
                    }

                    int fieldRecId = int.Parse(textRow["recId"].ToString());
                    int fieldParentId = int.Parse(textRow["parentId"].ToString());
                    var txtId = textRow["surfaceFieldName"].ToString();
                    int actionType = 0;
                    int.TryParse(textRow["actionType"].ToString(), out actionType);
                    int action = 0;
                    int.TryParse(textRow["action"].ToString(), out action);

                    // The control id equals the field name. The explicit cast throws if a control
                    // of another type has that id, which ends in the catch block.
                    TextBox tbox = (TextBox)(pnlSurfaceForm.FindControl(txtId));

                    if (tbox != null)
                    {
                        // Cleared first so text restored from view state does not survive when the
                        // item has no stored value.
                        tbox.Text = "";

                        // A Lookup Field action takes its text from a stored procedure, given this
                        // field's id and the item id, using the first column of the first row. The
                        // box is locked whatever the editability rule said.
                        if (actionType == 1 && action == lookupField.recId)
                        {
                            List<oDynamicParam> parameters = new List<oDynamicParam>();

                            oDynamicParam dpField = new oDynamicParam();
                            dpField.paramDisplayName = "surfaceFieldId";
                            dpField.paramObject = fieldRecId;
                            parameters.Add(dpField);

                            oDynamicParam dpItem = new oDynamicParam();
                            dpItem.paramDisplayName = "surfaceItemId";
                            dpItem.paramObject = _surfaceItem.recId;
                            parameters.Add(dpItem);

                            DataTable dtLookupFieldValue = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", parameters);

                            if (dtLookupFieldValue != null && dtLookupFieldValue.Rows.Count > 0)
                            {
                                tbox.Text = dtLookupFieldValue.Rows[0][0].ToString();
                            }

                            editable = false;
                        }
                        else if (!this.IsClone || (this.IsClone && customSource))
                        {
                            foreach (DataRow fdRow in fieldValues.Where(fieldValue => fieldValue.Field<int?>("surfaceId") == _surfaceItem.surfaceId
                                                                    && fieldValue.Field<int?>("surfaceFieldId") == fieldRecId
                                                                    && (fieldValue.Field<int?>("surfaceItemId") == (base.IsClone
                                                                                                                    ? _surfaceItem.auxId
                                                                                                                    : _surfaceItem.recId))).ToList<DataRow>())
                            {
                                tbox.Text = fdRow["surfaceFieldValueChar"].ToString();
                                break;
                            }
                        }

                        // On STUD-1 Profiles forms, an empty text box whose name ends in "Dean" is
                        // kept so the school picklist can fill it later.
                        if (setup.code == "STUD-1" && base.SurfaceApp.name == "Profiles" && txtId.EndsWith("Dean") && tbox.Text == "")
                        {
                            tbDean = tbox;
                        }

                        // On STUD-1 DeviceManagement forms, text boxes whose names contain
                        // "Profiles" are locked.
                        if (setup.code == "STUD-1" && base.SurfaceApp.name == "DeviceManagement" && txtId.Contains("Profiles"))
                        {
                            editable = false;
                        }

                        tbox.Enabled = editable;

                        // A box left with text marks its parent group to be expanded, adding the
                        // id once.
                        if (tbox.Text != "" && !expandedGroupIds.Contains("|" + fieldParentId + "|"))
                        {
                            expandedGroupIds += "|" + fieldParentId + "|";
                        }
                    }
                }
                #endregion

                #region numberBoxes
                // Numeric fields, which add controlled sequence values, STUD-1 percentage
                // procedures and the type 6 and 8 aggregations to the text-box rules.
                foreach (DataRow numberRow in exposedFieldValues.Where(numboxes => numboxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Numeric)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool customSource = false;
                    bool.TryParse(numberRow["isControlled"].ToString(), out isControlled);
                    bool.TryParse(numberRow["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(numberRow["isCloneable"].ToString(), out customSource);

                    bool editable = true;

                    if (isReadOnly || isControlled)
                    {
                        editable = false;
                    }

                    if (isNew || (this.IsClone || ((base.SurfaceApp.isWizzard) && (_surfaceItem.isWizardCompleted == false))))
                    {
                        if (!isControlled)
                        {
                            editable = true;
                        }
                    }

                    int fieldRecId = int.Parse(numberRow["recId"].ToString());
                    int fieldParentId = int.Parse(numberRow["parentId"].ToString());
                    var txtId = numberRow["surfaceFieldName"].ToString();
                    var textDisplay = numberRow["surfaceFieldDisplay"].ToString();
                    var controlledValue = numberRow["controlledValue"].ToString();
                    int actionType = 0;
                    int.TryParse(numberRow["actionType"].ToString(), out actionType);
                    int action = 0;
                    int.TryParse(numberRow["action"].ToString(), out action);
                    int actionSource = 0;
                    int.TryParse(numberRow["actionSource"].ToString(), out actionSource);
                    var actionValue = numberRow["actionValue"].ToString();

                    TextBox tbox = (TextBox)(pnlSurfaceForm.FindControl(txtId));

                    if (tbox != null)
                    {
                        // A controlled numeric shows the controlled value plus one, locked: "41"
                        // becomes "42", and an unparsable value becomes "1". The stored-value
                        // lookup below can replace this text, so the incremented value remains
                        // only when that lookup is skipped or finds nothing.
                        if (isControlled)
                        {
                            int controlledInt = 0;
                            int.TryParse(controlledValue, out controlledInt);
                            controlledInt = controlledInt + 1;
                            tbox.Enabled = false;
                            tbox.Text = controlledInt.ToString();
                        }
                        else
                        {
                            tbox.Text = "";
                        }

                        // On STUD-1, fields whose display starts with these captions are computed
                        // by stored procedures from the surface id and the app's current item. The
                        // result is floored, so 66.7 shows as 66. The field is locked only when
                        // there is a current app item; an empty result leaves the box blank.
                        if (setup.code == "STUD-1" && textDisplay.StartsWith("% of Subjects Failed"))
                        {
                            if (base.SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> parameters = new List<oDynamicParam>();

                                oDynamicParam dpSurface = new oDynamicParam();
                                dpSurface.paramDisplayName = "surfaceId";
                                dpSurface.paramObject = _surfaceItem.surfaceId;
                                parameters.Add(dpSurface);

                                oDynamicParam dpItem = new oDynamicParam();
                                dpItem.paramDisplayName = "surfaceItemId";
                                dpItem.paramObject = base.SurfaceAppItemId;
                                parameters.Add(dpItem);

                                DataTable dtResult = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculatePercentageTertiarySubjectsFailed", parameters);

                                if (dtResult != null && dtResult.Rows.Count > 0 && dtResult.Rows[0][0].ToString() != "")
                                {
                                    var decPercen = Convert.ToDecimal(dtResult.Rows[0][0].ToString());
                                    tbox.Text = Math.Floor(decPercen).ToString();
                                }

                                editable = false;
                            }
                        }

                        else if (setup.code == "STUD-1" && textDisplay.StartsWith("% of Subjects Passed"))
                        {
                            if (base.SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> parameters = new List<oDynamicParam>();

                                oDynamicParam dpSurface = new oDynamicParam();
                                dpSurface.paramDisplayName = "surfaceId";
                                dpSurface.paramObject = _surfaceItem.surfaceId;
                                parameters.Add(dpSurface);

                                oDynamicParam dpItem = new oDynamicParam();
                                dpItem.paramDisplayName = "surfaceItemId";
                                dpItem.paramObject = base.SurfaceAppItemId;
                                parameters.Add(dpItem);

                                DataTable dtResult = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculatePercentageTertiarySubjectsPassed", parameters);

                                if (dtResult != null && dtResult.Rows.Count > 0 && dtResult.Rows[0][0].ToString() != "")
                                {
                                    var decPercen = Convert.ToDecimal(dtResult.Rows[0][0].ToString());
                                    tbox.Text = Math.Floor(decPercen).ToString();
                                }

                                editable = false;
                            }
                        }
                        else if (setup.code == "STUD-1" && textDisplay.StartsWith("Course Aggregate"))
                        {
                            if (base.SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> parameters = new List<oDynamicParam>();

                                oDynamicParam dpSurface = new oDynamicParam();
                                dpSurface.paramDisplayName = "surfaceId";
                                dpSurface.paramObject = _surfaceItem.surfaceId;
                                parameters.Add(dpSurface);

                                oDynamicParam dpItem = new oDynamicParam();
                                dpItem.paramDisplayName = "surfaceItemId";
                                dpItem.paramObject = base.SurfaceAppItemId;
                                parameters.Add(dpItem);

                                DataTable dtResult = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculateTertiaryAggregate", parameters);

                                if (dtResult != null && dtResult.Rows.Count > 0 && dtResult.Rows[0][0].ToString() != "")
                                {
                                    var decPercen = Convert.ToDecimal(dtResult.Rows[0][0].ToString());
                                    tbox.Text = Math.Floor(decPercen).ToString();
                                }

                                editable = false;
                            }
                        }
                        else if (!this.IsClone || (this.IsClone && !isControlled) || (this.IsClone && customSource))
                        {
                            // Type 6 Sum calls GetSurfaceAggregationSum only when actionValue is
                            // an integer; the other branches call the matching field aggregation
                            // with the raw actionValue. Every result is floored to a whole number.
                            if (actionType == 6 && action == sum.recId)
                            {
                                int actionSourceSum = 0;
                                if (int.TryParse(actionValue, out actionSourceSum))
                                {
                                    decimal sumValue = xData.GetSurfaceAggregationSum(actionSourceSum, actionSource, _surfaceItem.recId);
                                    tbox.Text = Math.Floor(sumValue).ToString();
                                }
                            }
                            else if (actionType == 8 && action == fieldSum.recId)
                            {
                                decimal fieldSumValue = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, actionValue);
                                tbox.Text = Math.Floor(fieldSumValue).ToString();
                            }
                            else if (actionType == 8 && action == fieldDistinctionCount.recId)
                            {
                                decimal fieldDistinctions = xData.GetSurfaceFieldAggregationDistinction(_surfaceItem.recId, actionValue);
                                tbox.Text = Math.Floor(fieldDistinctions).ToString();
                            }
                            else if (actionType == 8 && action == fieldFailedCount.recId)
                            {
                                decimal fieldFails = xData.GetSurfaceFieldAggregationFailed(_surfaceItem.recId, actionValue);
                                tbox.Text = Math.Floor(fieldFails).ToString();
                            }
                            else if (actionType == 8 && action == fieldPassedcount.recId)
                            {
                                decimal fieldPass = xData.GetSurfaceFieldAggregationPassed(_surfaceItem.recId, actionValue);
                                tbox.Text = Math.Floor(fieldPass).ToString();
                            }
                            else
                            {
                                // Stored numerics are read from surfaceFieldValueNum, taking the
                                // first matching row.
                                foreach (DataRow fdRow in fieldValues.Where(fieldValue => fieldValue.Field<int?>("surfaceId") == _surfaceItem.surfaceId
                                                                    && fieldValue.Field<int?>("surfaceFieldId") == fieldRecId
                                                                    && (fieldValue.Field<int?>("surfaceItemId") == (base.IsClone
                                                                                                                    ? _surfaceItem.auxId
                                                                                                                    : _surfaceItem.recId))).ToList<DataRow>())
                                {
                                    tbox.Text = fdRow["surfaceFieldValueNum"].ToString();
                                    break;
                                }
                            }
                        }
                        // Aggregated numerics are locked whatever the editability rule says; all
                        // others take the computed editability, which the STUD-1 branches may
                        // already have cleared.
                        if ((actionType == 6 && action == sum.recId)
                            || (actionType == 8 && action == fieldDistinctionCount.recId)
                            || (actionType == 8 && action == fieldFailedCount.recId)
                            || (actionType == 8 && action == fieldPassedcount.recId)
                            || (actionType == 8 && action == fieldSum.recId))
                        {
                            tbox.Enabled = false;
                        }
                        else
                        {
                            tbox.Enabled = editable;
                        }

                        if (tbox.Text != "" && !expandedGroupIds.Contains("|" + fieldParentId + "|"))
                        {
                            expandedGroupIds += "|" + fieldParentId + "|";
                        }
                    }
                }
                #endregion

                #region decimalBoxes
                // Decimal fields, following the numeric pass but formatting values with
                // utils.returnFormattedDecimal instead of flooring them.
                foreach (DataRow decimalRow in exposedFieldValues.Where(decboxes => decboxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Decimal)).ToList())
                {

                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool customSource = false;
                    bool.TryParse(decimalRow["isControlled"].ToString(), out isControlled);
                    bool.TryParse(decimalRow["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(decimalRow["isCloneable"].ToString(), out customSource);

                    bool editable = true;

                    if (isReadOnly || isControlled)
                    {
                        editable = false;
                    }

                    if (isNew || (this.IsClone || ((base.SurfaceApp.isWizzard) && (_surfaceItem.isWizardCompleted == false))))
                    {
                        if (!isControlled)
                        {
                            editable = true;
                        }
                    }

                    int fieldRecId = int.Parse(decimalRow["recId"].ToString());
                    int fieldParentId = int.Parse(decimalRow["parentId"].ToString());
                    var txtId = decimalRow["surfaceFieldName"].ToString();
                    var textDisplay = decimalRow["surfaceFieldDisplay"].ToString();
                    int actionType = 0;
                    int.TryParse(decimalRow["actionType"].ToString(), out actionType);
                    int action = 0;
                    int.TryParse(decimalRow["action"].ToString(), out action);
                    int actionSource = 0;
                    int.TryParse(decimalRow["actionSource"].ToString(), out actionSource);
                    var actionValue = decimalRow["actionValue"].ToString();

                    TextBox tbox = (TextBox)(pnlSurfaceForm.FindControl(txtId));

                    if (tbox != null)
                    {
                        tbox.Text = "";

                        // On STUD-1, the monthly-income portion is computed by a procedure whose
                        // option argument is "Primary" or "Member" when the caption contains that
                        // word, and empty otherwise. The result is formatted without checking for
                        // an empty value.
                        if (setup.code == "STUD-1" && textDisplay.StartsWith("Portion of Total Monthly Income"))
                        {
                            if (base.SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> parameters = new List<oDynamicParam>();

                                oDynamicParam dpSurface = new oDynamicParam();
                                dpSurface.paramDisplayName = "surfaceId";
                                dpSurface.paramObject = _surfaceItem.surfaceId;
                                parameters.Add(dpSurface);

                                oDynamicParam dpItem = new oDynamicParam();
                                dpItem.paramDisplayName = "surfaceItemId";
                                dpItem.paramObject = base.SurfaceAppItemId;
                                parameters.Add(dpItem);

                                oDynamicParam dpOption = new oDynamicParam();
                                dpOption.paramDisplayName = "option";
                                dpOption.paramObject = (textDisplay.Contains("Primary") ? "Primary" : textDisplay.Contains("Member") ? "Member" : "");
                                parameters.Add(dpOption);

                                DataTable dtResult = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculatePortionOfTotalMonthlyIncome", parameters);

                                if (dtResult != null && dtResult.Rows.Count > 0)
                                {
                                    tbox.Text = utils.returnFormattedDecimal(dtResult.Rows[0][0].ToString(), false);
                                }

                                editable = false;
                            }
                        }

                        else if (actionType == 6 && action == sum.recId)
                        {
                            int actionSourceSum = 0;
                            if (int.TryParse(actionValue, out actionSourceSum))
                            {
                                decimal sumValue = xData.GetSurfaceAggregationSum(actionSourceSum, actionSource, _surfaceItem.recId);
                                tbox.Text = utils.returnFormattedDecimal(Convert.ToString(sumValue), false);
                            }
                        }
                        else if (actionType == 8 && action == fieldSum.recId)
                        {
                            decimal fieldSumValue = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, actionValue);
                            tbox.Text = utils.returnFormattedDecimal(fieldSumValue.ToString(), false);
                        }
                        else if (actionType == 8 && action == difference.recId)
                        {
                            decimal fieldDiff = xData.GetSurfaceFieldAggregationDiff(_surfaceItem.recId, actionValue);
                            tbox.Text = utils.returnFormattedDecimal(fieldDiff.ToString(), false);
                        }
                        else if (!this.IsClone || (this.IsClone && customSource))
                        {
                            foreach (DataRow fdRow in fieldValues.Where(fieldValue => fieldValue.Field<int?>("surfaceId") == _surfaceItem.surfaceId
                                                                    && fieldValue.Field<int?>("surfaceFieldId") == fieldRecId
                                                                    && (fieldValue.Field<int?>("surfaceItemId") == (base.IsClone
                                                                                                                    ? _surfaceItem.auxId
                                                                                                                    : _surfaceItem.recId))).ToList<DataRow>())
                            {
                                tbox.Text = utils.returnFormattedDecimal(fdRow["surfaceFieldValueDecimal"].ToString(), false);
                                break;
                            }
                        }

                        // Any type 8 action locks the box, even one that matched none of the
                        // branches above.
                        if ((actionType == 6 && action == sum.recId) ||
                            (actionType == 8))
                        {
                            tbox.Enabled = false;
                        }
                        else
                        {
                            tbox.Enabled = editable;
                        }

                        if (tbox.Text != "" && (!expandedGroupIds.Contains("|" + fieldParentId + "|")))
                        {
                            expandedGroupIds += "|" + fieldParentId + "|";
                        }
                    }
                }
                #endregion

                #region lookups
                // Single-choice picklists. Items come from custom SQL, a profile-email procedure,
                // the module's surfaces or a reflected object type; the selection comes from the
                // first stored value; a reason text box is shown when the lookup category has
                // entries that ask for one.
                foreach (DataRow picklistRow in exposedFieldValues.Where(piclists => piclists.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Picklist)).ToList())
                {
                    // Here customSource holds isCustomSource, while cloning is governed by the
                    // separate isCloneable flag.
                    bool customSource = false;
                    bool.TryParse(picklistRow["isCustomSource"].ToString(), out customSource);

                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;

                    bool.TryParse(picklistRow["isControlled"].ToString(), out isControlled);
                    bool.TryParse(picklistRow["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(picklistRow["isCloneable"].ToString(), out isCloneable);

                    bool editable = true;

                    if (isReadOnly || isControlled)
                    {
                        editable = false;
                    }

                    if (isNew || (this.IsClone || ((base.SurfaceApp.isWizzard) && (_surfaceItem.isWizardCompleted == false))))
                    {
                        if (!isControlled)
                        {
                            editable = true;
                        }
                    }
                    int fieldRecId = int.Parse(picklistRow["recId"].ToString());
                    int fieldParentId = int.Parse(picklistRow["parentId"].ToString());
                    var txtId = picklistRow["surfaceFieldName"].ToString();
                    var textDisplay = picklistRow["surfaceFieldDisplay"].ToString();
                    var relationalObject = picklistRow["relationalObject"].ToString();
                    var relationalFields = picklistRow["relationalFields"].ToString();
                    var relationalValues = picklistRow["relationalValues"].ToString();
                    var relationalOrderBy = picklistRow["relationalOrderBy"].ToString();
                    var relationalWhere = picklistRow["relationalWhere"].ToString();
                    int lookupCategory = 0;
                    int.TryParse(picklistRow["lookupCategory"].ToString(), out lookupCategory);

                    DropDownList ddl = (DropDownList)(pnlSurfaceForm.FindControl(txtId));
                    // Companion controls are found by name prefix: "reason" for the reason text
                    // box and "req" for its required validator. Either may be absent.
                    TextBox tb = (TextBox)(pnlSurfaceForm.FindControl("reason" + txtId));
                    RequiredFieldValidator rfv = (RequiredFieldValidator)(pnlSurfaceForm.FindControl("req" + txtId));

                    if (tb != null)
                    {
                        tb.Text = "";
                    }

                    if (ddl != null && !saveClicked)
                    {
                        if (customSource)
                        {
                            if (relationalObject != string.Empty)
                            {
                                // Builds the item query from field settings: value column, display
                                // columns joined with spaces, source, optional WHERE and ORDER BY.
                                // Example: relationalFields "ColA,ColB", relationalValues "Id",
                                // relationalObject "TableX" give "Select Id, ColA + ' ' + ColB AS
                                // Display FROM TableX ". The text is passed to GetCustomTypedTable
                                // as written.
                                string columns = string.Empty;
                                string[] fields = relationalFields.Split(new char[] { char.Parse(",") });
                                foreach (var field in fields)
                                {
                                    if (columns == string.Empty)
                                    {
                                        columns = field;
                                    }
                                    else
                                    {
                                        columns = columns + " + ' ' + " + field;
                                    }
                                }

                                string sql = "Select " + relationalValues + ", " + columns + " AS Display FROM " + relationalObject + " ";

                                if (relationalWhere != string.Empty)
                                {
                                    sql = sql + "WHERE " + relationalWhere + " ";
                                }

                                if (relationalOrderBy != string.Empty)
                                {
                                    sql = sql + "ORDER By " + relationalOrderBy + " ";
                                }

                                DataTable data = xData.GetCustomTypedTable(sql);
                                ddl.DataSource = data;
                                ddl.DataTextField = "Display";
                                ddl.DataValueField = relationalValues;
                                ddl.DataBind();

                                // A placeholder with value "0" is put first; the expansion check
                                // later treats "0" as no selection.
                                ddl.Items.Insert(0, new ListItem("select", "0"));
                            }
                        }
                        else
                        {
                            // Without a custom source, the list keeps its existing items and only
                            // the selection is cleared.
                            ddl.SelectedIndex = -1;
                        }

                        // STUD-1 email picklists on DeviceManagement or Mentorship forms are
                        // rebound from a procedure, with option "1" for DeviceManagement and "2"
                        // otherwise. The "Select" placeholder is inserted even when the procedure
                        // returns no table.
                        if (setup.code == "STUD-1" && (base.SurfaceApp.name == "DeviceManagement" || base.SurfaceApp.name.StartsWith("Mentorship")) && txtId.EndsWith("Email"))
                        {
                            List<oDynamicParam> parameters = new List<oDynamicParam>();

                            oDynamicParam dpOption = new oDynamicParam();
                            dpOption.paramDisplayName = "option";
                            dpOption.paramObject = (base.SurfaceApp.name == "DeviceManagement") ? "1" : "2";
                            parameters.Add(dpOption);

                            DataTable dtEmailResults = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetProfileEmailAddresses", parameters);

                            if (dtEmailResults != null)
                            {
                                ddl.DataSource = dtEmailResults;
                                ddl.DataValueField = "itemId";
                                ddl.DataTextField = "Email";
                                ddl.DataBind();
                            }

                            ddl.Items.Insert(0, new ListItem("Select", "0"));
                        }
                        else if (relationalObject.Length > 0 && relationalObject != "0")
                        {
                            // For "oSurface" the picklist lists the surfaces of a module whose id
                            // is stored in relationalFields. An empty result locks the list behind
                            // a "No available items" entry.
                            if (relationalObject == "oSurface")
                            {
                                int moduleId = 0;
                                int.TryParse(picklistRow["relationalFields"].ToString(), out moduleId);

                                DataTable surfaceList = xData.GetSurfaceModulePicklist(moduleId);
                                ddl.DataSource = surfaceList;
                                ddl.DataTextField = "DataText";
                                ddl.DataValueField = "DataValue";
                                ddl.DataBind();

                                if (ddl.Items.Count == 0)
                                {
                                    editable = false;
                                    ddl.Items.Insert(0, new ListItem("No available items", "0"));
                                }
                                else
                                {
                                    ddl.Items.Insert(0, new ListItem("Select", "0"));
                                }
                            }
                            else
                            {
                                // Otherwise relationalObject names a type in the assembly that
                                // defines oModule. The oModule rows with that objectName supply
                                // the value and display column names; if several rows match, the
                                // last one's columns apply. DataBind runs even when no oModule row
                                // matched.
                                Type assemblyType = typeof(oModule).Assembly.GetType(relationalObject);

                                foreach (DataRow dr in xData.GetTypedByCriteriaSpecificTable("recId", typeof(oModule), "objectName", relationalObject).Rows)
                                {
                                    DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", assemblyType, "", "");
                                    ddl.DataSource = dt;
                                    ddl.DataValueField = dr["valueField"].ToString();
                                    ddl.DataTextField = dr["displayField"].ToString();
                                }

                                ddl.DataBind();

                                if (ddl.Items.Count == 0)
                                {
                                    editable = false;
                                    ddl.Items.Insert(0, new ListItem("No available items", "0"));
                                }
                                else
                                {
                                    ddl.Items.Insert(0, new ListItem("Select", "0"));
                                }
                            }
                        }

                        // Clones read a picklist from the app's current item (SurfaceAppItemId),
                        // while the text and numeric passes use auxId. Non-cloneable picklists on
                        // a clone go to the final else, where only the reason box is set up.
                        if (!this.IsClone || (this.IsClone && isCloneable))
                        {
                            EnumerableRowCollection<DataRow> values = fieldValues.Where(fieldValue => fieldValue.Field<int?>("surfaceId") == _surfaceItem.surfaceId
                                                          && fieldValue.Field<int?>("surfaceFieldId") == fieldRecId
                                                          && (fieldValue.Field<int?>("surfaceItemId") == (base.IsClone
                                                                                                            ? base.SurfaceAppItemId
                                                                                                            : (_surfaceItem.recId))));

                            if (values.Count() > 0)
                            {
                                foreach (DataRow fdPiclistRow in values.ToList<DataRow>())
                                {
                                    // Only the first stored row is applied: every path through
                                    // this loop ends in a break.
                                    string dropdownValue = fdPiclistRow["surfaceFieldValueChar"].ToString();
                                    // Email picklists store the shown text, so the selection is
                                    // matched by text.
                                    if (setup.code == "STUD-1" && (base.SurfaceApp.name == "DeviceManagement" || base.SurfaceApp.name.StartsWith("Mentorship")) && txtId.EndsWith("Email"))
                                    {
                                        if (ddl.Items.FindByText(dropdownValue) != null)
                                        {
                                            ddl.Items.FindByText(dropdownValue).Selected = true;
                                        }
                                        break;
                                    }

                                    if (relationalObject.Length > 0 && relationalObject != "0")
                                    {
                                        // Surface picklists are also matched by the stored text.
                                        if (relationalObject == "oSurface")
                                        {
                                            if (ddl.Items.FindByText(dropdownValue) != null)
                                            {
                                                ddl.Items.FindByText(dropdownValue).Selected = true;

                                                // When a STUD-1 Profiles school is selected and an
                                                // empty Dean box was found earlier, the School Setup
                                                // surface is queried and the Dean column of the
                                                // first row whose School column equals the selection
                                                // fills that box. Columns are found by name suffix,
                                                // and the last column ending with each suffix is
                                                // used.
                                                if (setup.code == "STUD-1" && base.SurfaceApp.name == "Profiles" && txtId.EndsWith("School") && tbDean != null && dropdownValue != "")
                                                {
                                                    string school = dropdownValue;

                                                    foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "surface", "School Setup"))
                                                    {
                                                        DataTable dtSchool = xData.GetSurfaceQueryDataPaged(surface.recId, 0, 100, "", "", this.User.recId);
                                                        DataColumn dataColSchool = null;
                                                        DataColumn dataColDean = null;

                                                        foreach (DataColumn col in dtSchool.Columns)
                                                        {
                                                            if (col.ColumnName.EndsWith("School"))
                                                            {
                                                                dataColSchool = col;
                                                            }
                                                            else if (col.ColumnName.EndsWith("Dean"))
                                                            {
                                                                dataColDean = col;
                                                            }
                                                        }

                                                        if (dataColSchool != null && dataColDean != null)
                                                        {
                                                            foreach (DataRow schoolRow in dtSchool.Rows)
                                                            {
                                                                if (schoolRow[dataColSchool].ToString() == school)
                                                                {
                                                                    tbDean.Text = schoolRow[dataColDean].ToString();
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
                                            // Other relational objects are matched by value.
                                            // Setting SelectedValue to a value the list lacks
                                            // would throw, hence the check before it.
                                            if (ddl.Items.FindByValue(dropdownValue) != null)
                                            {
                                                ddl.SelectedValue = dropdownValue;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Lookup picklists select by the stored lookup id; the
                                        // stored character value is shown in the reason box.
                                        int lookupId = 0;
                                        int.TryParse(fdPiclistRow["surfaceFieldLookupID"].ToString(), out lookupId);

                                        if (ddl.Items.FindByValue(lookupId.ToString()) != null)
                                            ddl.SelectedValue = lookupId.ToString();

                                        if (tb != null)
                                        {
                                            tb.Text = dropdownValue;

                                            // The reason box is shown when the category has any
                                            // lookup that wants a reason, but it is enabled, with
                                            // the validator pointed at it, only when the selected
                                            // lookup itself wants one. Otherwise its text is
                                            // cleared.
                                            ArrayList lkcLookups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", lookupCategory + ",1");

                                            if (lkcLookups != null && lkcLookups.Count > 0)
                                            {
                                                tb.Visible = true;
                                                tb.Enabled = false;

                                                foreach (oSurfaceLookup reasonLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", lookupId.ToString()))
                                                {
                                                    if (reasonLookup.wantsReason == true)
                                                    {
                                                        tb.Enabled = true;
                                                        if (rfv != null)
                                                        {
                                                            rfv.ControlToValidate = tb.ID;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        tb.Enabled = false;
                                                        tb.Text = "";
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                tb.Visible = false;
                                            }
                                        }
                                    }
                                    break;
                                }
                            }
                            else
                            {
                                // With no stored value, the reason box is disabled and shown only
                                // if the category has a lookup that wants a reason.
                                if (tb != null)
                                {
                                    tb.Enabled = false;
                                    ArrayList lkcLookups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", lookupCategory + ",1");

                                    if (lkcLookups != null && lkcLookups.Count > 0)
                                    {
                                        tb.Visible = true;
                                    }
                                    else
                                    {
                                        tb.Visible = false;

                                    }
                                }
                            }
                        }
                        else
                        {
                            if (tb != null)
                            {
                                tb.Enabled = false;
                                ArrayList lkcLookups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", lookupCategory + ",1");

                                if (lkcLookups != null && lkcLookups.Count > 0)
                                {
                                    tb.Visible = true;
                                }
                                else
                                {
                                    tb.Visible = false;
                                }
                            }
                        }

                        ddl.Enabled = editable;

                        if (tb != null)
                        {
                            // A locked list also locks its reason box, overriding the enabling
                            // done above.
                            if (ddl.Enabled == false)
                                tb.Enabled = false;
                        }

                        // This patient-type field gets extra handling through SetPatientType after
                        // its value is set.
                        if (txtId == "PatientType_PatientType_PatientType")
                        {
                            SetPatientType(txtId);
                        }

                        // A group expands only for a real selection; the "0" placeholder does not
                        // count.
                        if (ddl.SelectedItem != null && ddl.SelectedIndex != -1 && ddl.SelectedValue != "0" && !expandedGroupIds.Contains("|" + fieldParentId + "|"))
                        {
                            expandedGroupIds += "|" + fieldParentId + "|";
                        }

                        // Lists that post back also drive which dependent views are visible, based
                        // on the selection just restored.
                        if (ddl.AutoPostBack)
                        {
                            SetToggleViewActionVisibilityPicklist(ddl);
                        }
                    }
                }
                #endregion

                #region lookupMultis
                // Multi-select picklists held in a ListBox; stored values are comma-separated item
                // values.
                foreach (DataRow multiPicklistRow in exposedFieldValues.Where(mpiclists => mpiclists.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.PicklistMulti)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;
                    bool.TryParse(multiPicklistRow["isControlled"].ToString(), out isControlled);
                    bool.TryParse(multiPicklistRow["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(multiPicklistRow["isCloneable"].ToString(), out isCloneable);

                    bool editable = true;

                    if (isReadOnly || isControlled)
                    {
                        editable = false;
                    }

                    if (isNew || (this.IsClone || ((base.SurfaceApp.isWizzard) && (_surfaceItem.isWizardCompleted == false))))
                    {
                        if (!isControlled)
                        {
                            editable = true;
                        }
                    }

                    int fieldRecId = int.Parse(multiPicklistRow["recId"].ToString());
                    int fieldParentId = int.Parse(multiPicklistRow["parentId"].ToString());
                    var txtId = multiPicklistRow["surfaceFieldName"].ToString();

                    var relationalObject = multiPicklistRow["relationalObject"].ToString();
                    int lookupCategory = 0;
                    int.TryParse(multiPicklistRow["lookupCategory"].ToString(), out lookupCategory);

                    ListBox ddl = (ListBox)(pnlSurfaceForm.FindControl(txtId));
                    if (ddl != null)
                    {
                        // Items are bound from the reflected type named by relationalObject, as in
                        // the single picklist; lists without one keep their markup items.
                        if (relationalObject.Length > 0 && relationalObject != "0")
                        {
                            Type assemblyType = typeof(oModule).Assembly.GetType(relationalObject);

                            foreach (DataRow dr in xData.GetTypedByCriteriaSpecificTable("recId", typeof(oModule), "objectName", relationalObject).Rows)
                            {
                                DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", assemblyType, "", "");
                                ddl.DataSource = dt;
                                ddl.DataValueField = dr["valueField"].ToString();
                                ddl.DataTextField = dr["displayField"].ToString();
                            }
                            ddl.DataBind();
                        }
                        ddl.ClearSelection();

                        // Unlike single picklists, multi-selects always read this item's own
                        // values, even for a clone.
                        EnumerableRowCollection<DataRow> values = fieldValues.Where(fP => (fP.Field<int?>("surfaceId") == _surfaceItem.surfaceId)
                                                                    && (fP.Field<int?>("surfaceFieldId") == fieldRecId)
                                                                    && (fP.Field<int?>("surfaceItemId") == (_surfaceItem.recId)));
                        if (!this.IsClone || (this.IsClone && isCloneable))
                        {
                            foreach (DataRow row in values.ToList<DataRow>())
                            {
                                // Each comma-separated value selects the first item with the same
                                // value. Example: "3,8" selects items 3 and 8; values with no
                                // matching item are ignored.
                                foreach (string fd in row["surfaceFieldValueChar"].ToString().Split(new string[] { "," }, StringSplitOptions.None))
                                {
                                    foreach (ListItem li in ddl.Items)
                                    {
                                        if (li.Value == fd)
                                        {
                                            li.Selected = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        ddl.Enabled = editable;

                        // Any selected entry expands the parent group.
                        if (ddl.GetSelectedIndices().Count() > 0 && !expandedGroupIds.Contains("|" + fieldParentId + "|"))
                        {
                            expandedGroupIds += "|" + fieldParentId + "|";
                        }
                    }
                }
                #endregion

                #region dates
                // Date fields shown in text boxes, with default values and a format that depends
                // on the date type.
                foreach (DataRow dates in exposedFieldValues.Where(dates => dates.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Date)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;
                    bool.TryParse(dates["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dates["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(dates["isCloneable"].ToString(), out isCloneable);

                    bool editable = true;

                    if (isReadOnly || isControlled)
                    {
                        editable = false;
                    }

                    if (isNew || (this.IsClone || ((base.SurfaceApp.isWizzard) && (_surfaceItem.isWizardCompleted == false))))
                    {
                        if (!isControlled)
                        {
                            editable = true;
                        }
                    }

                    int fieldRecId = int.Parse(dates["recId"].ToString());
                    int fieldParentId = int.Parse(dates["parentId"].ToString());
                    var txtId = dates["surfaceFieldName"].ToString();
                    // Unlike the flags above, this uses bool.Parse, so the defaultToCurrent column
                    // must hold true or false text here; anything else throws into the catch
                    // block.
                    bool defaultToCurrent = bool.Parse(dates["defaultToCurrent"].ToString());

                    string defaultValue = dates["defaultValue"].ToString();
                    int dateType = 0;
                    int.TryParse(dates["surfaceDateTypeId"].ToString(), out dateType);

                    TextBox tbox = (TextBox)(pnlSurfaceForm.FindControl(txtId));

                    if (tbox != null)
                    {
                        string dateFormat = "dd/MM/yyyy";
                        if (dateType == pNums.SurfaceDateType.MonthYear)
                        {
                            dateFormat = "MMMM yyyy";
                        }
                        else if (dateType == pNums.SurfaceDateType.Year)
                        {
                            dateFormat = "yyyy";
                        }

                        // The default is today's date in the field's format, or defaultValue as
                        // typed, or empty. A stored value found below replaces it.
                        if (defaultToCurrent)
                        {
                            string defaultDate = DateTime.Now.ToString(dateFormat);
                            tbox.Text = defaultDate;
                        }
                        else if (defaultValue != "")
                        {
                            tbox.Text = defaultValue;
                        }
                        else
                        {
                            tbox.Text = "";
                        }

                        // A clone keeps a default-to-today date unless the field is cloneable;
                        // other date fields are copied from the app's current item.
                        if (!this.IsClone || (this.IsClone && !defaultToCurrent) || (this.IsClone && isCloneable))
                        {
                            foreach (DataRow row in fieldValues.Where(fP => (fP.Field<int?>("surfaceId") == _surfaceItem.surfaceId)
                                                                     && (fP.Field<int?>("surfaceFieldId") == fieldRecId)
                                                                     && (fP.Field<int?>("surfaceItemId") == (base.IsClone
                                                                                                             ? base.SurfaceAppItemId
                                                                                                             : (_surfaceItem.recId)))).ToList<DataRow>())
                            {
                                // 1900/01/01 is stored for an empty date and is shown as a blank
                                // box.
                                if (row["surfaceFieldValueDate"].ToString() != "")
                                {
                                    tbox.Text = DateTime.Parse(row["surfaceFieldValueDate"].ToString()).ToString(dateFormat);
                                    if (DateTime.Parse(row["surfaceFieldValueDate"].ToString()) == DateTime.Parse("1900/01/01"))
                                    {
                                        tbox.Text = "";
                                    }
                                }

                                // Groups expand only for real entries: a date equal to today or to
                                // the creation date, as rendered in the field's format, does not
                                // count. Example: with format "yyyy", any stored date in the
                                // current year leaves the group collapsed.
                                if (tbox.Text != "")
                                {
                                    if (tbox.Text != DateTime.Now.ToString(dateFormat))
                                    {
                                        if (tbox.Text != _surfaceItem.dateCreated.ToString(dateFormat))
                                        {
                                            if (row["surfaceFieldValueDate"].ToString() != "" && DateTime.Parse(row["surfaceFieldValueDate"].ToString()) != DateTime.Parse("1900/01/01") && !expandedGroupIds.Contains("|" + fieldParentId + "|"))
                                            {
                                                expandedGroupIds += "|" + fieldParentId + "|";
                                            }
                                        }
                                    }
                                }

                            }
                        }

                        tbox.Enabled = editable;
                    }
                }
                #endregion

                #region checkboxes
                // Bit fields shown as single check boxes, reset to unchecked before the stored
                // value is applied.
                foreach (DataRow boxes in exposedFieldValues.Where(boxes => boxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Bit)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;
                    bool.TryParse(boxes["isControlled"].ToString(), out isControlled);
                    bool.TryParse(boxes["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(boxes["isCloneable"].ToString(), out isCloneable);

                    bool editable = true;

                    if (isReadOnly || isControlled)
                    {
                        editable = false;
                    }

                    if (isNew || (this.IsClone || ((base.SurfaceApp.isWizzard) && (_surfaceItem.isWizardCompleted == false))))
                    {
                        if (!isControlled)
                        {
                            editable = true;
                        }
                    }

                    int fieldRecId = int.Parse(boxes["recId"].ToString());
                    int fieldParentId = int.Parse(boxes["parentId"].ToString());
                    var txtId = boxes["surfaceFieldName"].ToString();

                    CheckBox cb = (CheckBox)(pnlSurfaceForm.FindControl(txtId));

                    if (cb != null)
                    {
                        cb.Checked = false;

                        // Clones read from the app's current item, and only when the field is
                        // cloneable; the first matching row wins.
                        if (!this.IsClone || (this.IsClone && isCloneable))
                        {
                            foreach (DataRow row in fieldValues.Where(fP => (fP.Field<int?>("surfaceId") == _surfaceItem.surfaceId)
                                                                     && (fP.Field<int?>("surfaceFieldId") == fieldRecId)
                                                                     && (fP.Field<int?>("surfaceItemId") == (base.IsClone
                                                                                                                    ? base.SurfaceAppItemId
                                                                                                                    : (_surfaceItem.recId)))).ToList<DataRow>())
                            {
                                // An empty surfaceFieldValueBool in a stored row leaves the box
                                // unchecked.
                                if (row["surfaceFieldValueBool"].ToString() != "")
                                    cb.Checked = bool.Parse(row["surfaceFieldValueBool"].ToString());
                                break;
                            }
                        }
                        cb.Enabled = editable;

                        // A checked box expands its parent group; an unchecked one never does.
                        if (cb.Checked == true)
                        {
                            if (!expandedGroupIds.Contains("|" + fieldParentId + "|"))
                            {
                                expandedGroupIds += "|" + fieldParentId + "|";
                            }
                        }
                    }
                }
                #endregion

                #region radiobuttons
                // Radio-button fields, which add a reason box and the InjuryOnDuty visibility
                // switch to the picklist rules.
                foreach (DataRow radioRow in exposedFieldValues.Where(radios => radios.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.RadioButton)).ToList())
                {
                    bool customSource = false;
                    bool.TryParse(radioRow["isCustomSource"].ToString(), out customSource);

                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool isCloneable = false;
                    bool.TryParse(radioRow["isControlled"].ToString(), out isControlled);
                    bool.TryParse(radioRow["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(radioRow["required"].ToString(), out required);
                    bool.TryParse(radioRow["isCloneable"].ToString(), out isCloneable);

                    bool editable = true;

                    if (isReadOnly || isControlled)
                    {
                        editable = false;
                    }

                    if (isNew || (this.IsClone || ((base.SurfaceApp.isWizzard) && (_surfaceItem.isWizardCompleted == false))))
                    {
                        if (!isControlled)
                        {
                            editable = true;
                        }
                    }

                    int fieldRecId = int.Parse(radioRow["recId"].ToString());
                    int fieldParentId = int.Parse(radioRow["parentId"].ToString());
                    var txtId = radioRow["surfaceFieldName"].ToString();
                    var relationalObject = radioRow["relationalObject"].ToString();
                    var relationalFields = radioRow["relationalFields"].ToString();
                    var relationalValues = radioRow["relationalValues"].ToString();
                    var relationalOrderBy = radioRow["relationalOrderBy"].ToString();
                    var relationalWhere = radioRow["relationalWhere"].ToString();
                    int lookupCategory = 0;
                    int.TryParse(radioRow["lookupCategory"].ToString(), out lookupCategory);

                    RadioButtonList rbl = (RadioButtonList)(pnlSurfaceForm.FindControl(txtId));
                    TextBox tb = (TextBox)(pnlSurfaceForm.FindControl("reason" + txtId));
                    RequiredFieldValidator rfv = (RequiredFieldValidator)(pnlSurfaceForm.FindControl("req" + txtId));

                    if (rbl != null)
                    {
                        // Custom-source items are built from the same query pattern as custom
                        // picklists, but no placeholder item is added.
                        if (customSource)
                        {
                            if (relationalObject != string.Empty)
                            {
                                string columns = string.Empty;
                                string[] fields = relationalFields.Split(new char[] { char.Parse(",") });
                                foreach (var field in fields)
                                {
                                    if (columns == string.Empty)
                                    {
                                        columns = field;
                                    }
                                    else
                                    {
                                        columns = columns + " + ' ' + " + field;
                                    }
                                }

                                string sql = "Select " + relationalValues + ", " + columns + " AS Display FROM " + relationalObject + " ";

                                if (relationalWhere != string.Empty)
                                {
                                    sql = sql + "WHERE " + relationalWhere + " ";
                                }

                                if (relationalOrderBy != string.Empty)
                                {
                                    sql = sql + "ORDER By " + relationalOrderBy + " ";
                                }

                                DataTable data = xData.GetCustomTypedTable(sql);
                                rbl.DataSource = data;
                                rbl.DataTextField = "Display";
                                rbl.DataValueField = relationalValues;
                                rbl.DataBind();
                            }
                        }
                        else
                        {
                            // Without a custom source, the selection and reason box are reset
                            // before any stored value is applied.
                            rbl.SelectedIndex = -1;
                            if (tb != null)
                            {
                                tb.Text = "";
                                tb.Enabled = false;
                                ArrayList lkcLookups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", lookupCategory + ",1");

                                if (lkcLookups != null && lkcLookups.Count > 0)
                                {
                                    tb.Visible = true;
                                }
                                else
                                {
                                    tb.Visible = false;
                                }
                            }
                        }

                        if (!this.IsClone || (this.IsClone && isCloneable))
                        {
                            EnumerableRowCollection<DataRow> values = fieldValues.Where(fieldValue => fieldValue.Field<int?>("surfaceId") == _surfaceItem.surfaceId
                                                          && fieldValue.Field<int?>("surfaceFieldId") == fieldRecId
                                                          && (fieldValue.Field<int?>("surfaceItemId") == (base.IsClone
                                                                                                            ? base.SurfaceAppItemId
                                                                                                            : (_surfaceItem.recId))));
                            // Every stored row is applied in turn, so with several rows the last
                            // one decides the selection and reason text.
                            if (values.Count() > 0)
                            {
                                foreach (DataRow fdRadioRow in values.ToList<DataRow>())
                                {
                                    var radioValue = fdRadioRow["surfaceFieldValueChar"].ToString();

                                    int lookupId = 0;
                                    int.TryParse(fdRadioRow["surfaceFieldLookupID"].ToString(), out lookupId);

                                    // Custom radios are selected by the stored text. Lookup radios
                                    // are selected by the stored lookup id. Either is selected
                                    // only when that item exists.
                                    if (customSource)
                                    {
                                        if (rbl.Items.FindByValue(radioValue) != null)
                                            rbl.SelectedValue = radioValue;
                                    }
                                    else if (rbl.Items.FindByValue(lookupId.ToString()) != null)
                                        rbl.SelectedValue = lookupId.ToString();

                                    // This radio decides which of two patient groups shows: "Yes"
                                    // shows the employer-details group and hides the medical-aid
                                    // group, and anything else does the reverse. Both update
                                    // panels are refreshed so partial postbacks render the change.
                                    // The group pass skips these two groups on SHOU-1 so this
                                    // result stands.
                                    if (txtId == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryOnDuty")
                                    {
                                        Control ctlEMPL = pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty");
                                        if (ctlEMPL != null)
                                            ctlEMPL.Visible = rbl.SelectedItem != null && rbl.SelectedItem.Text == "Yes";

                                        Control ctlMED = pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable");
                                        if (ctlMED != null)
                                            ctlMED.Visible = rbl.SelectedItem == null || rbl.SelectedItem.Text != "Yes";

                                        UpdatePanel upEMPL = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty");
                                        if (upEMPL != null) upEMPL.Update();

                                        UpdatePanel upMED = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable");
                                        if (upMED != null) upMED.Update();
                                    }

                                    if (tb != null)
                                    {
                                        tb.Text = "";
                                        tb.Text = radioValue;

                                        // The reason box is shown when the selected lookup's
                                        // category has any lookup wanting a reason. It is enabled
                                        // only when the selected lookup wants one, and the
                                        // validator is enabled only for required fields.
                                        foreach (oSurfaceLookup reasonLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", lookupId.ToString()))
                                        {
                                            ArrayList lkcLookups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", reasonLookup.categoryId + ",1");

                                            if (lkcLookups != null && lkcLookups.Count > 0)
                                            {
                                                tb.Visible = true;
                                                if (reasonLookup.wantsReason == true)
                                                {
                                                    tb.Enabled = true;
                                                    if (rfv != null)
                                                    {
                                                        if (required)
                                                        {
                                                            rfv.ControlToValidate = tb.ID;
                                                            rfv.Enabled = true;
                                                        }
                                                        else
                                                        {
                                                            rfv.Enabled = false;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    tb.Enabled = false;
                                                }
                                            }
                                            else
                                            {
                                                tb.Visible = false;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With no stored value, the InjuryOnDuty pair falls back to
                                // employer details hidden and medical aid shown.
                                if (txtId == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryOnDuty")
                                {
                                    Control ctlEMPL = pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty");
                                    if (ctlEMPL != null) ctlEMPL.Visible = false;

                                    Control ctlMED = pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable");
                                    if (ctlMED != null) ctlMED.Visible = true;

                                    UpdatePanel upEMPL = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty");
                                    if (upEMPL != null) upEMPL.Update();

                                    UpdatePanel upMED = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable");
                                    if (upMED != null) upMED.Update();
                                }
                            }
                        }

                        // The toggle runs before Enabled is set, so dependent views follow the
                        // restored selection even when the list ends up locked.
                        if (rbl.AutoPostBack)
                        {
                            SetToggleViewActionVisibilityRadioButtonList(rbl);
                        }

                        rbl.Enabled = editable;

                        if (tb != null)
                        {
                            if (rbl.Enabled == false)
                                tb.Enabled = false;

                        }

                        if (rbl.SelectedItem != null && (!expandedGroupIds.Contains("|" + fieldParentId + "|")))
                        {
                            expandedGroupIds += "|" + fieldParentId + "|";
                        }
                    }
                }
                #endregion

                #region caps
                // Memo fields. The stored text is applied without the clone checks used by the
                // other passes, and with several rows the last one wins.
                foreach (DataRow caps in exposedFieldValues.Where(caps => caps.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Memo)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool.TryParse(caps["isControlled"].ToString(), out isControlled);
                    bool.TryParse(caps["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(caps["required"].ToString(), out required);

                    bool editable = true;

                    if (isReadOnly || isControlled)
                    {
                        editable = false;
                    }

                    if (isNew || (this.IsClone || ((base.SurfaceApp.isWizzard) && (_surfaceItem.isWizardCompleted == false))))
                    {
                        if (!isControlled)
                        {
                            editable = true;
                        }
                    }

                    int fieldRecId = int.Parse(caps["recId"].ToString());
                    int fieldParentId = int.Parse(caps["parentId"].ToString());
                    var txtId = caps["surfaceFieldName"].ToString();
                    TextBox tbox = (TextBox)(pnlSurfaceForm.FindControl(txtId));

                    if (tbox != null)
                    {
                        tbox.Text = "";

                        EnumerableRowCollection<DataRow> capValues = fieldValues.Where(fieldValue => fieldValue.Field<int?>("surfaceId") == _surfaceItem.surfaceId
                                                          && fieldValue.Field<int?>("surfaceFieldId") == fieldRecId
                                                          && (fieldValue.Field<int?>("surfaceItemId") == _surfaceItem.recId));
                        if (capValues.Count() > 0)
                        {
                            foreach (DataRow capRow in capValues.ToList())
                            {
                                tbox.Text = capRow["surfaceFieldValueChar"].ToString();
                            }
                        }

                        tbox.Enabled = editable;

                        if (tbox.Text != "" && !expandedGroupIds.Contains("|" + fieldParentId + "|"))
                        {
                            expandedGroupIds += "|" + fieldParentId + "|";
                        }
                    }
                }
                #endregion

                #region calculated
                // Calculated fields, filled from lookup and sum actions, stored divide or age
                // results, generated item codes and field aggregations. Later steps can replace
                // text set by earlier ones.
                foreach (DataRow calcFlds in exposedFieldValues.Where(fflds => fflds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Calculated)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool isCloneable = false;
                    bool.TryParse(calcFlds["isControlled"].ToString(), out isControlled);
                    bool.TryParse(calcFlds["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(calcFlds["required"].ToString(), out required);
                    bool.TryParse(calcFlds["isCloneable"].ToString(), out isCloneable);

                    bool editable = true;

                    if (isReadOnly || isControlled)
                    {
                        editable = false;
                    }

                    if (isNew || (this.IsClone || ((base.SurfaceApp.isWizzard) && (_surfaceItem.isWizardCompleted == false))))
                    {
                        if (!isControlled)
                        {
                            editable = true;
                        }
                    }

                    int fieldRecId = int.Parse(calcFlds["recId"].ToString());
                    int fieldParentId = int.Parse(calcFlds["parentId"].ToString());
                    int fieldSurfaceId = int.Parse(calcFlds["surfaceId"].ToString());
                    var txtId = calcFlds["surfaceFieldName"].ToString();
                    int actionType = 0;
                    int.TryParse(calcFlds["actionType"].ToString(), out actionType);
                    int action = 0;
                    int.TryParse(calcFlds["action"].ToString(), out action);
                    int actionSource = 0;
                    int.TryParse(calcFlds["actionSource"].ToString(), out actionSource);
                    var actionValue = calcFlds["actionValue"].ToString();

                    TextBox tbox = (TextBox)(pnlSurfaceForm.FindControl(txtId));

                    if (tbox != null)
                    {
                        tbox.Text = "";

                        // Lookup action: the source is the field definition whose recId equals
                        // actionSource, read for this item. The last value that parses is passed
                        // to CalculateLookup with this field's row; with no value the box stays
                        // empty.
                        if (actionType == 1 && action == lookup.recId)
                        {
                            decimal derivedSum = 0;
                            bool exists = false;

                            foreach (DataRow sourceRow in exposedFieldValues.Where(source => source.Field<int>("recId") == actionSource).ToList<DataRow>())
                            {
                                int sourceRecId = int.Parse(sourceRow["recId"].ToString());
                                int sourceFieldTypeId = int.Parse(sourceRow["surfaceFieldTypeId"].ToString());

                                EnumerableRowCollection<DataRow> sourceValues = fieldValues.Where(lku => lku.Field<int?>("surfaceFieldId") == sourceRecId
                                                                  && lku.Field<int?>("surfaceItemId") == _surfaceItem.recId);
                                if (sourceValues.Count() > 0)
                                {
                                    foreach (DataRow sourceValue in sourceValues.ToList())
                                    {
                                        int sourceValueNum = 0;
                                        int.TryParse(sourceValue["surfaceFieldValueNum"].ToString(), out sourceValueNum);
                                        decimal sourceValueDecimal = 0;
                                        decimal.TryParse(sourceValue["surfaceFieldValueDecimal"].ToString(), out sourceValueDecimal);
                                        string sourceValueChar = sourceValue["surfaceFieldValueChar"].ToString();

                                        if (sourceFieldTypeId == (int)pNums.FieldType.Numeric)
                                        {
                                            exists = decimal.TryParse(sourceValueNum.ToString(), out derivedSum);
                                        }
                                        else if (sourceFieldTypeId == (int)pNums.FieldType.Decimal)
                                        {
                                            exists = true;
                                            derivedSum = sourceValueDecimal;
                                        }
                                        else
                                        {
                                            exists = decimal.TryParse(sourceValueChar, out derivedSum);
                                        }
                                    }
                                }
                            }

                            if (exists)
                            {
                                tbox.Text = CalculateLookup(calcFlds, derivedSum);
                            }
                        }
                        else if (actionType == 6 && action == sum.recId)
                        {
                            int actionSourceSum = 0;
                            if (int.TryParse(actionValue, out actionSourceSum))
                            {
                                decimal sumValue = xData.GetSurfaceAggregationSum(actionSourceSum, actionSource, _surfaceItem.recId);
                                tbox.Text = utils.returnFormattedDecimal(sumValue.ToString(), false);
                            }
                        }
                        else if (!this.IsClone || (this.IsClone && isCloneable))
                        {
                            EnumerableRowCollection<DataRow> calcValues = fieldValues.Where(fieldValue => fieldValue.Field<int?>("surfaceId") == _surfaceItem.surfaceId
                                                          && fieldValue.Field<int?>("surfaceFieldId") == fieldRecId
                                                          && (fieldValue.Field<int?>("surfaceItemId") == _surfaceItem.recId));
                            if (calcValues.Count() > 0)
                            {
                                foreach (DataRow calcRow in calcValues.ToList())
                                {
                                    string calcValueChar = calcRow["surfaceFieldValueChar"].ToString();
                                    decimal calcValueDecimal = 0;
                                    decimal.TryParse(calcRow["surfaceFieldValueDecimal"].ToString(), out calcValueDecimal);
                                    int calcItemId = int.Parse(calcRow["surfaceItemId"].ToString());

                                    // Divide results are stored as text and shown as stored.
                                    if (actionType == 1 && action == divide.recId)
                                    {
                                        tbox.Text = calcValueChar;
                                    }
                                    else
                                    {
                                        // Other type 1 actions are shown only when the action
                                        // record is "Age": years from the date of birth in
                                        // actionSource on the same item, with the box locked. For
                                        // any other action, or a missing birth date, the continue
                                        // skips the stored decimal and text, so the box stays
                                        // empty.
                                        if (actionType == 1 && action != divide.recId)
                                        {
                                            foreach (oSurfaceAction ageAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", action.ToString()))
                                            {
                                                if (ageAction.action != "Age")
                                                {
                                                    break;
                                                }

                                                DateTime? dobValue = null;

                                                foreach (oSurfaceFieldData source in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", fieldSurfaceId + "," + calcItemId + "," + actionSource))
                                                {
                                                    dobValue = source.surfaceFieldValueDate;
                                                    break;
                                                }

                                                if (dobValue == null)
                                                {
                                                    break;
                                                }

                                                oAge dobAges = utils.FormatAge(Convert.ToDateTime(dobValue), DateTime.Now);
                                                tbox.Text = dobAges.years.ToString();
                                                tbox.Enabled = false;
                                                break;
                                            }
                                            continue;
                                        }

                                        // A non-zero stored decimal is shown formatted, and a
                                        // non-empty stored text replaces it, so text wins when
                                        // both are present.
                                        if (calcValueDecimal != 0)
                                        {
                                            tbox.Text = utils.returnFormattedDecimal(Convert.ToString(calcValueDecimal), false);
                                        }
                                        if (calcValueChar != string.Empty)
                                        {
                                            tbox.Text = calcValueChar;
                                        }
                                    }
                                }
                            }
                        }

                        // Action type 5 fills an empty box with the next item code from a stored
                        // procedure for the session user, or user 0 when there is none. A returned
                        // "-1" or an empty result leaves the box blank. Field<string> requires the
                        // first column to be a string.
                        if (actionType == 5 && tbox.Text == "")
                        {
                            int userId = 0;
                            if (utils.verifySession("user"))
                            {
                                userId = ((oUser)Session["user"]).recId;
                            }

                            List<oDynamicParam> parameters = new List<oDynamicParam>();

                            oDynamicParam dpUser = new oDynamicParam();
                            dpUser.paramDisplayName = "userId";
                            dpUser.paramObject = userId;
                            parameters.Add(dpUser);

                            DataTable dtCode = xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId", parameters);

                            if (dtCode.Rows.Count > 0)
                            {
                                tbox.Text = dtCode.Rows[0].Field<string>(0);
                                if (tbox.Text == "-1")
                                {
                                    tbox.Text = "";
                                }
                            }
                            else
                            {
                                tbox.Text = "";
                            }
                        }

                        // Type 8 replaces whatever was set above with the field aggregation sum
                        // for this item.
                        if (actionType == 8)
                        {
                            decimal aggregateSum = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, actionValue);
                            tbox.Text = utils.returnFormattedDecimal(aggregateSum.ToString(), false);
                        }

                        // Divide, lookup, type 6 sum and every type 8 field are locked; other
                        // calculated fields follow the editability rule.
                        if ((actionType == 1 && (action == divide.recId || action == lookup.recId))
                            || (actionType == 6 && action == sum.recId)
                            || actionType == 8)
                        {
                            tbox.Enabled = false;
                        }
                        else
                        {
                            tbox.Enabled = editable;
                        }

                        if (tbox.Text != "" && !expandedGroupIds.Contains("|" + fieldParentId + "|"))
                        {
                            expandedGroupIds += "|" + fieldParentId + "|";
                        }
                    }
                }
                #endregion

                #region addresses
                // Html-type fields are rendered as a set of numbered inputs, named by field name
                // plus part number, and stored as one "~|~"-joined string.
                foreach (DataRow addrFlds in exposedFieldValues.Where(addrFlds => addrFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Html)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool isCloneable = false;
                    bool.TryParse(addrFlds["isControlled"].ToString(), out isControlled);
                    bool.TryParse(addrFlds["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(addrFlds["required"].ToString(), out required);
                    bool.TryParse(addrFlds["isCloneable"].ToString(), out isCloneable);

                    bool editable = true;

                    if (isReadOnly || isControlled)
                    {
                        editable = false;
                    }

                    if (isNew || (this.IsClone || ((base.SurfaceApp.isWizzard) && (_surfaceItem.isWizardCompleted == false))))
                    {
                        if (!isControlled)
                        {
                            editable = true;
                        }
                    }

                    int fieldRecId = int.Parse(addrFlds["recId"].ToString());
                    int fieldParentId = int.Parse(addrFlds["parentId"].ToString());
                    int fieldSurfaceId = int.Parse(addrFlds["surfaceId"].ToString());
                    var txtId = addrFlds["surfaceFieldName"].ToString();

                    // Probes inputs named with the field name plus 1, 2, 3 and so on, clearing
                    // each one, until an input is missing or 50 parts are reached. On STUD-1, part
                    // 2 is a dropdown named with a "dd" suffix bound to SuburbTable, and part 4 is
                    // set to the fixed text in the code and locked. A missing part stops the
                    // probe, so later parts are not reset.
                    bool more = false;
                    int rowCounter = 0;
                    do
                    {
                        more = false;
                        rowCounter = rowCounter + 1;

                        if ((rowCounter == 2) && (setup.code == "STUD-1"))
                        {
                            DropDownList ddlAddress = (DropDownList)(pnlSurfaceForm.FindControl(txtId + rowCounter + "dd"));
                            if (ddlAddress != null)
                            {
                                more = true;
                                ddlAddress.DataSource = SuburbTable;
                                ddlAddress.DataValueField = "display";
                                ddlAddress.DataTextField = "display";
                                ddlAddress.DataBind();

                                ddlAddress.Items.Insert(0, new ListItem("Select", "0"));
                                ddlAddress.SelectedIndex = 0;
                            }
                        }
                        else
                        {
                            TextBox txtAddress = (TextBox)(pnlSurfaceForm.FindControl(txtId + rowCounter));
                            if (txtAddress != null)
                            {
                                txtAddress.Text = "";
                                more = true;

                                if ((rowCounter == 4) && (setup.code == "STUD-1"))
                                {
                                    txtAddress.Text = "Western Cape";
                                    txtAddress.Enabled = false;
                                }
                            }
                        }
                    } while (more && rowCounter < 50);

                    if (!this.IsClone || (this.IsClone && isCloneable))
                    {
                        EnumerableRowCollection<DataRow> addrValues = fieldValues.Where(fieldValue => fieldValue.Field<int?>("surfaceId") == _surfaceItem.surfaceId
                                                          && fieldValue.Field<int?>("surfaceFieldId") == fieldRecId
                                                          && (fieldValue.Field<int?>("surfaceItemId") == _surfaceItem.recId));

                        if (addrValues.Count() > 0)
                        {
                            foreach (DataRow adrRow in addrValues.ToList())
                            {
                                var adrValues = adrRow["surfaceFieldValueChar"].ToString();

                                int partNumber = 0;
                                // Each stored part has a three-character prefix whose second
                                // character is its part number. The text from the fourth character
                                // on goes into the input with that number. Example: for part 3, an
                                // item whose second character is "3" fills input 3; with a
                                // different digit the input is left blank. From part 10 on, the
                                // single character never equals the number, so those parts are not
                                // filled.
                                foreach (var addressItem in adrValues.Split(new string[] { "~|~" }, StringSplitOptions.None))
                                {
                                    partNumber = partNumber + 1;

                                    if ((partNumber == 2) && (setup.code == "STUD-1"))
                                    {
                                        DropDownList ddlAddress = (DropDownList)(pnlSurfaceForm.FindControl(txtId + partNumber + "dd"));
                                        if (ddlAddress != null)
                                        {
                                            // The STUD-1 dropdown is rebuilt with a "Select"
                                            // entry, and the stored part after its prefix is
                                            // selected only if it is one of the listed values; its
                                            // prefix digit is not checked.
                                            ddlAddress.Items.Clear();

                                            if (SuburbTable.Rows.Count > 0)
                                            {
                                                ddlAddress.DataSource = SuburbTable;
                                                ddlAddress.DataValueField = "display";
                                                ddlAddress.DataTextField = "display";
                                                ddlAddress.DataBind();
                                            }

                                            ddlAddress.Items.Insert(0, new ListItem("Select", "0"));
                                            ddlAddress.SelectedIndex = 0;

                                            // An item shorter than 3 characters holds no value
                                            // and is skipped.
                                            if (addressItem.Length >= 3)
                                            {
                                                if (ddlAddress.Items.FindByValue(addressItem.Substring(3)) != null)
                                                    ddlAddress.SelectedValue = addressItem.Substring(3);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        TextBox tbAddress = (TextBox)(pnlSurfaceForm.FindControl(txtId + partNumber));
                                        if (tbAddress != null && addressItem.Length >= 3 && (addressItem.Substring(1, 1) == partNumber.ToString()))
                                        {
                                            // Inputs get the editability rule only when a value is
                                            // loaded into them; inputs without stored text keep
                                            // their earlier Enabled state.
                                            tbAddress.Enabled = editable;
                                            tbAddress.Text = addressItem.Substring(3);
                                            if ((partNumber == 4) && (setup.code == "STUD-1"))
                                            {
                                                tbAddress.Text = "Western Cape";
                                                tbAddress.Enabled = false;
                                            }

                                            if (tbAddress.Text != "" && !expandedGroupIds.Contains("|" + fieldParentId + "|"))
                                            {
                                                expandedGroupIds += "|" + fieldParentId + "|";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                #region checkboxlists
                // Check-box lists come in two forms: a real CheckBoxList when alternateView is
                // set, or a Panel of containers each holding a CheckBox first and an optional
                // "<checkbox id>Text" reason box. Stored values are "~|~"-joined items, optionally
                // suffixed with "~R~" and reason text.
                foreach (DataRow checkblsts in exposedFieldValues.Where(checkblsts => checkblsts.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.CheckBoxList)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool isCloneable = false;
                    bool.TryParse(checkblsts["isControlled"].ToString(), out isControlled);
                    bool.TryParse(checkblsts["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(checkblsts["required"].ToString(), out required);
                    bool.TryParse(checkblsts["isCloneable"].ToString(), out isCloneable);
                    bool alternateView = false;
                    bool.TryParse(checkblsts["alternateView"].ToString(), out alternateView);

                    bool editable = true;

                    if (isReadOnly || isControlled)
                    {
                        editable = false;
                    }

                    if (isNew || (this.IsClone || ((base.SurfaceApp.isWizzard) && (_surfaceItem.isWizardCompleted == false))))
                    {
                        if (!isControlled)
                        {
                            editable = true;
                        }
                    }

                    int fieldRecId = int.Parse(checkblsts["recId"].ToString());
                    int fieldParentId = int.Parse(checkblsts["parentId"].ToString());
                    int fieldSurfaceId = int.Parse(checkblsts["surfaceId"].ToString());
                    var txtId = checkblsts["surfaceFieldName"].ToString();

                    if (alternateView == true)
                    {
                        // In the list form a stored item selects the list entry with the same
                        // value, and the reason part after "~R~" is dropped.
                        CheckBoxList cbl = (CheckBoxList)pnlSurfaceForm.FindControl(txtId);
                        if (cbl != null)
                        {
                            cbl.SelectedIndex = -1;
                            if (!this.IsClone || (this.IsClone && isCloneable))
                            {
                                EnumerableRowCollection<DataRow> cblValues = fieldValues.Where(fieldValue => fieldValue.Field<int?>("surfaceId") == _surfaceItem.surfaceId
                                                              && fieldValue.Field<int?>("surfaceFieldId") == fieldRecId
                                                              && (fieldValue.Field<int?>("surfaceItemId") == _surfaceItem.recId));
                                if (cblValues.Count() > 0)
                                {
                                    foreach (DataRow cblRow in cblValues.ToList())
                                    {
                                        var csvCblValues = cblRow["surfaceFieldValueChar"].ToString();

                                        foreach (var cblItem in csvCblValues.Split(new string[] { "~|~" }, StringSplitOptions.None))
                                        {
                                            string cblVC = "";

                                            if (cblItem.IndexOf("~R~") >= 0)
                                            {
                                                cblVC = cblItem.Substring(0, cblItem.IndexOf("~R~"));
                                            }
                                            else
                                            {
                                                cblVC = cblItem;
                                            }

                                            if (cbl.Items.FindByValue(cblVC) != null) cbl.Items.FindByValue(cblVC).Selected = true;
                                        }
                                    }
                                }
                            }

                            cbl.Enabled = editable;

                            if (cbl.Items.GetSelectedItems().Count() > 0 && !expandedGroupIds.Contains("|" + fieldParentId + "|"))
                            {
                                expandedGroupIds += "|" + fieldParentId + "|";
                            }
                        }
                    }
                    else
                    {
                        Panel pnl = (Panel)pnlSurfaceForm.FindControl(txtId);
                        if (pnl != null)
                        {
                            // Resets the panel form first: each container whose first child is a
                            // CheckBox has it unchecked and its reason box cleared and disabled.
                            foreach (Control ctrl in pnl.Controls)
                            {
                                if ((ctrl != null) && (ctrl.Controls.Count > 0))
                                {
                                    Control checkBoxItem = ctrl.Controls[0];
                                    if (checkBoxItem.GetType() == typeof(CheckBox))
                                    {
                                        CheckBox cb = (CheckBox)checkBoxItem;
                                        cb.Checked = false;

                                        TextBox tb = (TextBox)(ctrl.FindControl(cb.ID + "Text"));
                                        if (tb != null)
                                        {
                                            tb.Text = "";
                                            tb.Enabled = false;
                                        }
                                    }
                                }
                            }

                            if (!this.IsClone || (this.IsClone && isCloneable))
                            {
                                EnumerableRowCollection<DataRow> cblValues = fieldValues.Where(fieldValue => fieldValue.Field<int?>("surfaceId") == _surfaceItem.surfaceId
                                                              && fieldValue.Field<int?>("surfaceFieldId") == fieldRecId
                                                              && (fieldValue.Field<int?>("surfaceItemId") == _surfaceItem.recId));
                                if (cblValues.Count() > 0)
                                {
                                    foreach (DataRow cblRow in cblValues.ToList())
                                    {
                                        var csvCblValues = cblRow["surfaceFieldValueChar"].ToString();

                                        foreach (var cblItem in csvCblValues.Split(new string[] { "~|~" }, StringSplitOptions.None))
                                        {
                                            string cblVC = "";
                                            string input = "";

                                            if (cblItem.IndexOf("~R~") >= 0)
                                            {
                                                cblVC = cblItem.Substring(0, cblItem.IndexOf("~R~"));
                                                // The reason text starts three characters after
                                                // "~R~", just past the marker. Example: "4~R~late"
                                                // gives value "4" and reason "late".
                                                input = cblItem.Substring(cblItem.IndexOf("~R~") + 3);
                                            }
                                            else
                                            {
                                                cblVC = cblItem;
                                            }

                                            foreach (Control ctrlr in pnl.Controls)
                                            {
                                                // The check box for a value is named with the field
                                                // name, "_" and the value; its reason box, if any,
                                                // receives the stored reason and is enabled.
                                                CheckBox cbSelect = (CheckBox)ctrlr.FindControl(txtId + "_" + cblVC);
                                                if (cbSelect != null)
                                                {
                                                    cbSelect.Checked = true;

                                                    TextBox tb = (TextBox)(cbSelect.Parent.FindControl(cbSelect.ID + "Text"));

                                                    if (tb != null)
                                                    {
                                                        tb.Text = input;
                                                        tb.Enabled = true;
                                                    }

                                                    if (!expandedGroupIds.Contains("|" + fieldParentId + "|"))
                                                    {
                                                        expandedGroupIds += "|" + fieldParentId + "|";
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Only check boxes that sit directly in the panel are tested for
                            // AutoPostBack here, not those inside the child containers handled
                            // above.
                            foreach (Control ctrln in pnl.Controls)
                            {
                                if (ctrln.GetType() == typeof(CheckBox))
                                {
                                    CheckBox cb = (CheckBox)ctrln;
                                    if (cb.AutoPostBack)
                                    {
                                        SetToggleViewActionVisibilityCheckboxList(cb);
                                    }
                                }
                            }

                            pnl.Enabled = editable;
                        }
                    }
                }
                #endregion

                #region multiActions
                // Related-field rows name other fields in relationalFields; those that are
                // controller controls have their state set through SetSurfaceControlState with
                // both the related row and the target field.
                IEnumerable<DataRow> relatedFields = exposedFieldValues.Where(relFlds => relFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.RelatedFields));

                foreach (DataRow relationalRows in relatedFields.ToList())
                {
                    string relationalFields = relationalRows["relationalFields"].ToString();
                    foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", relationalFields))
                    {
                        if (field.surfaceFieldTypeId == (int)FieldType.ControllerControl)
                        {
                            SetSurfaceControlState(_surfaceItem, fieldValues, relationalRows, field);
                        }
                    }
                }

                /*Go through Controller Control fields*/
                foreach (DataRow ctrlFlds in exposedFieldValues.Where(ctrlFlds => ctrlFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.ControllerControl)).ToList())
                {
                    SetSurfaceControlState(_surfaceItem, fieldValues, ctrlFlds, null);
                }

                EnumerableRowCollection<DataRow> buttons = exposedFieldValues.Where(btnFlds => btnFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Button));

                /*Go through Button fields*/
                foreach (DataRow btnFlds in buttons.ToList())
                {
                    int fieldRecId = int.Parse(btnFlds["recId"].ToString());
                    int fieldParentId = int.Parse(btnFlds["parentId"].ToString());
                    var txtId = btnFlds["surfaceFieldName"].ToString();
                    Button btn = (Button)(pnlSurfaceForm.FindControl(txtId));
                    if (btn != null)
                    {
                        // Only the patient-status button is handled. Its text and classes come
                        // from the newest visit log for the app's current item: no sign-out
                        // recorded (year 1900 or earlier) shows "In Progress", otherwise
                        // "Pending". With no log, the button is unchanged.
                        if (txtId == "PatientProfile_PatientStatus")
                        {
                            foreach (oMedicalPatientVisitLog log in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", base.SurfaceAppItemId.ToString(), "signInDate DESC"))
                            {
                                if (log.signOutDate.Year <= 1900)
                                {
                                    btn.Text = "Status: In Progress";
                                    btn.AddCssClass("btn-success");
                                    btn.RemoveCssClass("btn-warning");
                                    btn.RemoveCssClass("btn-danger");
                                }
                                else
                                {
                                    btn.Text = "Status: Pending";
                                    btn.AddCssClass("btn-warning");
                                    btn.RemoveCssClass("btn-success");
                                    btn.RemoveCssClass("btn-danger");
                                }
                                break;
                            }
                        }
                    }
                }

                #endregion

                #region images
                // Picture fields show the placeholder unless a stored file name exists, in which
                // case the div's background points to that upload; with several rows the last one
                // wins.
                IEnumerable<DataRow> imageFields = exposedFieldValues.Where(imgFlds => imgFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Picture));

                foreach (DataRow imageRows in imageFields.ToList())
                {
                    bool isCloneable = false;
                    bool.TryParse(imageRows["isCloneable"].ToString(), out isCloneable);

                    int fieldRecId = int.Parse(imageRows["recId"].ToString());
                    int fieldParentId = int.Parse(imageRows["parentId"].ToString());
                    int fieldSurfaceId = int.Parse(imageRows["surfaceId"].ToString());
                    var txtId = imageRows["surfaceFieldName"].ToString();

                    HtmlGenericControl img = (HtmlGenericControl)pnlSurfaceForm.FindControl(txtId + "Div");

                    if (img != null)
                    {
                        string path = "/images/placeholder.png";
                        if (!this.IsClone || (this.IsClone && isCloneable))
                        {
                            EnumerableRowCollection<DataRow> imgList = fieldValues.Where(fieldValue => fieldValue.Field<int?>("surfaceId") == _surfaceItem.surfaceId
                                                          && fieldValue.Field<int?>("surfaceFieldId") == fieldRecId
                                                          && (fieldValue.Field<int?>("surfaceItemId") == _surfaceItem.recId));
                            if (imgList.Count() > 0)
                            {
                                foreach (DataRow imgListRow in imgList.ToList())
                                {
                                    path = "/upload/surface/" + imgListRow["surfaceFieldValueChar"].ToString();

                                    if (!expandedGroupIds.Contains("|" + fieldParentId + "|"))
                                    {
                                        expandedGroupIds += "|" + fieldParentId + "|";
                                    }
                                }
                            }
                        }

                        img.Style.Add("background-image", "url("
                            + path + ")");
                    }
                }
                #endregion

                #region GRIDS
                /* Populate grids*/
                foreach (DataRow grids in exposedFieldValues.Where(grids => grids.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Grid)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;

                    bool.TryParse(grids["isControlled"].ToString(), out isControlled);
                    bool.TryParse(grids["isReadOnly"].ToString(), out isReadOnly);

                    int surfaceId = int.Parse(grids["surfaceId"].ToString());
                    string fieldName = grids["surfaceFieldName"].ToString();
                    string relationalSurface = grids["relationalSurface"].ToString();
                    string relationalValues = grids["relationalValues"].ToString();

                    bool defaultToCurrent = false;
                    bool.TryParse(grids["defaultToCurrent"].ToString(), out defaultToCurrent);
                    bool isComparable = false;
                    bool.TryParse(grids["isComparable"].ToString(), out isComparable);

                    // The grid is processed only when its "div" wrapper exists; the grid, compare
                    // and form panels are optional and found by surface id and field name.
                    HtmlGenericControl htmlGroup = (HtmlGenericControl)pnlSurfaceForm.FindControl("div" + fieldName);

                    Panel gridPanel = null;
                    if (pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + surfaceId + "_" + fieldName) != null)
                        gridPanel = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + surfaceId + "_" + fieldName);

                    Panel comparePanel = null;
                    if (pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + surfaceId + "_" + fieldName) != null)
                        comparePanel = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + surfaceId + "_" + fieldName);

                    Panel formPanel = null;
                    if (pnlSurfaceForm.FindControl("pnlSurfaceForm_" + surfaceId + "_" + fieldName) != null)
                        formPanel = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceForm_" + surfaceId + "_" + fieldName);

                    if (htmlGroup != null)
                    {
                        DataTable childSurfaceItems = new DataTable();

                        int relationalSurfaceId = 0;
                        oSurface relationalSurfaceObject = new oSurface();

                        // The first surface with the given name supplies the id. With none,
                        // relationalSurfaceId stays 0 and the grid is skipped.
                        foreach (oSurface result in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", relationalSurface))
                        {
                            relationalSurfaceId = result.recId;
                            relationalSurfaceObject = result;
                            break;
                        }

                        if (relationalSurfaceId > 0)
                        {
                            // relationalValues is parsed as the child lookup id passed to the
                            // child queries; a non-numeric value becomes 0.
                            int childLookup = 0;
                            int.TryParse(relationalValues, out childLookup);

                            // On STUD-1 Profiles forms, DeviceManagement child grids come from a
                            // procedure keyed on the current app item, and their grid panel is
                            // disabled.
                            if (setup.code == "STUD-1" && base.SurfaceApp.name == "Profiles" && relationalSurfaceObject.name.EndsWith("DeviceManagement"))
                            {
                                List<oDynamicParam> parameters = new List<oDynamicParam>();

                                oDynamicParam dpSurface = new oDynamicParam();
                                dpSurface.paramDisplayName = "itemId";
                                dpSurface.paramObject = base.SurfaceAppItemId;
                                parameters.Add(dpSurface);

                                childSurfaceItems = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetDeviceManagerChildData", parameters);

                                if (gridPanel != null)
                                {
                                    gridPanel.Enabled = false;
                                }
                            }
                            else if (setup.code == "STUD-1" && base.SurfaceApp.name == "ScholarInformation" && relationalSurfaceObject.name.Contains("Mentorship"))
                            {
                                List<oDynamicParam> parameters = new List<oDynamicParam>();

                                oDynamicParam dpProfilesSurface = new oDynamicParam();
                                dpProfilesSurface.paramDisplayName = "ProfilesItemId";
                                dpProfilesSurface.paramObject = base.SurfaceAppItemId;
                                parameters.Add(dpProfilesSurface);

                                oDynamicParam dpOption = new oDynamicParam();
                                dpOption.paramDisplayName = "option";
                                // The mentorship procedure gets option "2" when the field name
                                // contains "MENTEE" in any letter case, and "1" otherwise.
                                dpOption.paramObject = (fieldName.ToUpper().Contains("MENTEE")) ? "2" : "1";
                                parameters.Add(dpOption);

                                childSurfaceItems = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetMentorshipChildSurfaceData", parameters);
                            }
                            else if (isControlled)
                            {
                                childSurfaceItems = xData.GetChildSurfaceQueryDataSummarized(relationalSurfaceId, base.SurfaceAppItemId, childLookup);
                            }
                            else
                            {
                                // Published surfaces are queried with the current user's id as
                                // well; unpublished ones are not.
                                if (relationalSurfaceObject.isPublished)
                                {
                                    childSurfaceItems = xData.GetChildPublishedSurfaceData(relationalSurfaceId, base.SurfaceAppItemId, currentUser.recId, childLookup);
                                }
                                else
                                {
                                    childSurfaceItems = xData.GetChildSurfaceQueryData(relationalSurfaceId, base.SurfaceAppItemId, childLookup);
                                }

                                // With defaultToCurrent set and no child rows for this item, the
                                // grid reloads rows for item 0 with lookup 0. When rows already
                                // exist, they stay as loaded.
                                if ((childSurfaceItems.Rows.Count == 0 && defaultToCurrent == true) || (base.SurfaceAppItemId == 0 && defaultToCurrent == true && childSurfaceItems.Rows.Count > 0))
                                {
                                    xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", relationalSurfaceId.ToString());

                                    if (childSurfaceItems.Rows.Count == 0)
                                    {
                                        if (relationalSurfaceObject.isPublished)
                                        {
                                            childSurfaceItems = xData.GetChildPublishedSurfaceData(relationalSurfaceId, 0, currentUser.recId, 0);
                                        }
                                        else
                                        {
                                            childSurfaceItems = xData.GetChildSurfaceQueryData(relationalSurfaceId, 0, 0);
                                        }
                                    }

                                }
                            }

                            if (gridPanel != null)
                            {
                                Repeater rpt = null;
                                // Every Repeater directly inside the grid panel gets aggregates
                                // set and the child rows bound, and the "childButtons" session
                                // entry is removed after each bind.
                                foreach (Control ctl in gridPanel.Controls)
                                {
                                    if (ctl.GetType() == typeof(Repeater))
                                    {
                                        rpt = (Repeater)ctl;
                                        SetAggregates(childSurfaceItems, relationalSurfaceId);

                                        rpt.DataSource = childSurfaceItems;
                                        rpt.DataBind();
                                        utils.disposeSession("childButtons");
                                    }
                                }

                                // Comparable grids show the compare panel, with its dropdowns
                                // bound, instead of the grid.
                                if (isComparable && comparePanel != null)
                                {
                                    BindCompareDropdowns(relationalSurfaceObject, fieldName);

                                    comparePanel.Visible = true;
                                    gridPanel.Visible = false;
                                }
                                else if (rpt != null && rpt.Items.Count > 0 && childSurfaceItems.Rows.Count > 0 && childSurfaceItems.Columns["itemId"] != null && !isReadOnly && !isControlled)
                                {
                                    // Only the first grid options row for the related surface is
                                    // considered. If it allows editing in grid mode, the first
                                    // child row opens for inline editing, provided the grid is
                                    // neither read-only nor controlled.
                                    foreach (oSurfaceGridOptions options in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", relationalSurfaceObject.recId.ToString()))
                                    {
                                        if (options.allowEdit == true && options.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditType.Grid)
                                        {
                                            int itemId = int.Parse(childSurfaceItems.Rows[0]["itemId"].ToString());
                                            RepeaterItem rptItem = rpt.Items[0];

                                            EditChild(itemId, rptItem, false);
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion
                // Attachments and notes of the item itself are bound after all fields are filled.
                BindSurfaceAttachments(_surfaceItem.recId, false);
                BindSurfaceNotes(_surfaceItem.recId, false);

                /*Set expand accordion ids*/
                string expandAccordionIds = "";
                // Controlled groups whose recId was collected as a parent id become accordion
                // toggles named "tog" plus the group name. Example: groups named A and B both
                // collected give "togA,togB". Uncontrolled groups are not listed even when they
                // hold values.
                foreach (DataRow groups in exposedFieldValues.Where(groups => groups.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Group)).ToList())
                {
                    bool isControlled = false;
                    bool.TryParse(groups["isControlled"].ToString(), out isControlled);
                    int fieldRecId = int.Parse(groups["recId"].ToString());
                    var txtId = groups["surfaceFieldName"].ToString();

                    if (isControlled && expandedGroupIds.Contains("|" + fieldRecId + "|"))
                    {
                        if (expandAccordionIds == string.Empty)
                        {
                            expandAccordionIds = "tog" + txtId;
                        }
                        else
                        {
                            expandAccordionIds = expandAccordionIds + "," + "tog" + txtId;
                        }
                    }
                }
                // The comma-separated toggle ids are kept in view state under this key.
                ViewState["ExpandSurfaceGroupAccordianIds"] = expandAccordionIds;

                if (base.SurfaceApp.isWizzard)
                {
                    if (base.SurfaceAppItem != null)
                    {
                        // The completion flag comes from the app's current item, not from
                        // _surfaceItem; with no current item it stays false.
                        wizardCompleted = base.SurfaceAppItem.isWizardCompleted;
                    }

                    // An unfinished wizard switches to wizard buttons for user type 1, mimic type
                    // 1 or GLOB-1, with active top-level tabs in sequence order. The save, refresh
                    // and back links are hidden and SetLastTabUsed restores the tab. With no
                    // active tabs nothing changes here.
                    if (!wizardCompleted && (currentUser.userType == 1 || currentUser.mimicUserType == 1 || setup.code == "GLOB-1"))
                    {
                        OrderedEnumerableRowCollection<DataRow> tabRows = exposedFieldValues.Where(tabs => ((tabs.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Tab))
                                                                                && (tabs.Field<bool>("isActive").Equals(true))
                                                                                && (tabs.Field<int>("parentId").Equals(0))
                                                                                )).OrderBy(tabs => tabs.Field<int>("sequence"));
                        if (tabRows.Count() > 0)
                        {
                            ArrayList enabledTabs = utils.ConvertDataTableToList(tabRows.CopyToDataTable<DataRow>(), typeof(oSurfaceField));

                            pnlWizzardButtons.Visible = true;
                            pnlFormButtons.Visible = false;
                            pnlFormButtonsSingleItem.Visible = false;
                            lnkSave.Visible = false;
                            lnkRefresh.Visible = false;
                            lnkBack.Visible = false;

                            SetLastTabUsed(enabledTabs);
                        }
                    }
                    else
                    {
                        OrderedEnumerableRowCollection<DataRow> tabRows = exposedFieldValues.Where(tabs => ((tabs.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Tab))
                                                                                    && (tabs.Field<bool>("isActive").Equals(true))
                                                                                    && (tabs.Field<int>("parentId").Equals(0))
                                                                                    )).OrderBy(tabs => tabs.Field<int>("sequence"));
                        ArrayList enabledTabs = new ArrayList();
                        if (tabRows.Count() > 0)
                        {
                            enabledTabs = utils.ConvertDataTableToList(tabRows.CopyToDataTable<DataRow>(), typeof(oSurfaceField));

                            // Otherwise the active tab is kept and tab visibility set, then
                            // buttons are chosen by setup and user level.
                            MaintainActiveTab(enabledTabs, false);
                            SetTabsVisible(enabledTabs, false);
                        }

                        if (setup.code == "SHOU-1" || setup.code == "GLOB-1")
                        {
                            if ((currentUser.userType >= 2 && currentUser.userType != (int)pNums.UserType.Mimic) || (currentUser.mimicUserType >= 2 && currentUser.userType == (int)pNums.UserType.Mimic))
                            {
                                if (base.SurfaceApp.isWizzard)
                                {
                                    // For saved items, the active tab becomes the first
                                    // wizard-hidden tab the user may access, or the last tab when
                                    // none is found, because the counter then equals the tab
                                    // count. Example: tabs A, B (hidden, accessible), C give index
                                    // 2, stored as "1" on first load. On postback the hidden field
                                    // is cleared. This check reads this.User, not currentUser.
                                    if (base.SurfaceAppItem != null && base.SurfaceAppItem.recId != 0)
                                    {
                                        int activeTabIndex = 0;
                                        foreach (oSurfaceField tab in enabledTabs)
                                        {
                                            activeTabIndex++;

                                            if (tab.isHiddenFromWizzard)
                                            {
                                                if ((this.User.userType >= tab.accessLevel && this.User.userType != (int)pNums.UserType.Mimic)
                                                        || (this.User.mimicUserType >= tab.accessLevel && this.User.userType == (int)pNums.UserType.Mimic))
                                                {
                                                    break;
                                                }
                                            }
                                        }

                                        if (activeTabIndex > 0)
                                        {
                                            HiddenField hfActiveTab = this.Page.Master.FindControl("hfTabIndex") as HiddenField;
                                            if (!this.Page.IsPostBack)
                                            {
                                                hfActiveTab.Value = (activeTabIndex - 1).ToString();
                                            }
                                            else
                                            {
                                                hfActiveTab.Value = "";
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // On SHOU-1, lower-level users get only the single-save button. Other
                        // users get the full button set. Both clear the validation group and run
                        // ValidateSurfaceWizardTabs on the client before posting.
                        if (setup.code == "SHOU-1" && ((currentUser.userType < 2 && currentUser.userType != (int)pNums.UserType.Mimic) || (currentUser.mimicUserType < 2 && currentUser.userType == (int)pNums.UserType.Mimic)))
                        {
                            pnlFormButtons.Visible = false;
                            pnlFormButtonsSingleItem.Visible = true;
                            pnlWizzardButtons.Visible = false;
                            lnkSave.Visible = false;
                            lnkRefresh.Visible = false;
                            lnkBack.Visible = false;

                            btnSaveSingle.ValidationGroup = "";
                            btnSaveSingle.OnClientClick = @"javascript:return ValidateSurfaceWizardTabs();";
                        }
                        else
                        {
                            pnlFormButtons.Visible = true;
                            pnlFormButtonsSingleItem.Visible = false;
                            pnlWizzardButtons.Visible = false;
                            lnkSave.Visible = true;
                            lnkRefresh.Visible = true;
                            lnkBack.Visible = true;

                            btnSave.ValidationGroup = "";
                            btnSaveAndNew.ValidationGroup = "";
                            btnSaveBack.ValidationGroup = "";

                            btnSave.OnClientClick = @"javascript:return ValidateSurfaceWizardTabs();";
                            btnSaveAndNew.OnClientClick = @"javascript:return ValidateSurfaceWizardTabs();";
                            btnSaveBack.OnClientClick = @"javascript:return ValidateSurfaceWizardTabs();";
                        }
                    }
                }
                else
                {
                    // Non-wizard surfaces get the full button set and tabs made visible without
                    // wizard rules.
                    pnlFormButtons.Visible = true;
                    pnlFormButtonsSingleItem.Visible = false;
                    pnlWizzardButtons.Visible = false;
                    lnkSave.Visible = true;
                    lnkRefresh.Visible = true;
                    lnkBack.Visible = true;

                    OrderedEnumerableRowCollection<DataRow> tabRows = exposedFieldValues.Where(tabs => ((tabs.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Tab))
                                                                                        && (tabs.Field<bool>("isActive").Equals(true))
                                                                                        && (tabs.Field<int>("parentId").Equals(0))
                                                                                        )).OrderBy(tabs => tabs.Field<int>("sequence"));
                    if (tabRows.Count() > 0)
                    {
                        ArrayList enabledTabs = utils.ConvertDataTableToList(tabRows.CopyToDataTable<DataRow>(), typeof(oSurfaceField));

                        SetTabsVisibleNoWizard(enabledTabs, false);
                    }
                }

                // These hooks run after everything else, so they can override any visibility or
                // value set above.
                SetCustomVisible();

                PerformCustomPopulateAddOn();

                // The update panel is refreshed only on this load path; a post after a save click
                // returns without it.
                upSurface.Update();

            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false means the response is not ended at once, so the redirect does not
            // abort the request thread.
            Response.Redirect("/error", false);
        }
    }
}
