/*
 * Fills an exam document pack form, built from the surface field structure table, with the stored
 * values of the current surface item, then sets up tabs, buttons and accordion state. One method
 * runs a fixed series of passes over that table, and each pass handles one field type: section and
 * group visibility, read-only labels, calculated text boxes, control fields, child grids and
 * top-level tabs. The action definitions loaded at the start supply the record ids that the label
 * and calculated passes compare against each field's action. The calculated pass collects the
 * parent group ids of boxes that received text. The group pass reads that list to decide which
 * accordions open. The whole fill is skipped while the ViewState flag "saveClicked" is true, and
 * any exception is logged and ends in a redirect to the error page.
 */
using framework_library;
using framework_business;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Web.UI.HtmlControls;

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form : ISurfaceBase
    {
        /// <summary>
        /// Populates every part of the form for _surfaceItem. isNew, this.IsClone and an unfinished
        /// wizard all count as creating an item: in that case the calculated pass unlocks
        /// uncontrolled boxes even when they are read-only. The passes must keep their order.
        /// Labels and calculated boxes need the action ids read first. The accordion pass needs
        /// expandedGroupIds from the calculated pass. The tab and button setup runs last so it acts
        /// on the fully bound controls.
        /// </summary>
        private void PopulateSurfaceFormCustom(oSurfaceItem _surfaceItem, Boolean isNew = false)
        {
            // Declared outside the try and read only in the wizard branch further down. It stays
            // false unless SurfaceAppItem exists and reports a completed wizard.
            Boolean wizardCompleted = false;
            try
            {
                Boolean saveClicked = false;
                // A missing ViewState entry counts as false, so a first load always populates. A
                // stored true skips all population, which leaves the posted control values in
                // place for the save.
                if (ViewState["saveClicked"] != null)
                    saveClicked = (Boolean)ViewState["saveClicked"];
                if (!saveClicked)
                {
                    // Every pass below filters this table with Field<int>("surfaceFieldTypeId"). A
                    // row with a null in that column makes Field<int> throw an
                    // InvalidCastException, which the catch at the end handles like any other
                    // error.
                    DataTable surfaceStructure = MainFieldTable;
                    EnumerableRowCollection<DataRow> sS = surfaceStructure.AsEnumerable();

                            // Falls back to a freshly built oUser when the session has no "user"
                            // entry. Its userType drives section visibility, the wizard path and
                            // tab selection later on, and its recId drives the published child
                            // grid query.
                            oUser _activeUser = new oUser();
                            //retrieve the current user
                            if (utils.verifySession("user"))
                                _activeUser = (oUser)Session["user"];

                            handler.ReturnSetup();
                            oSurfaceAction _setDivide = new oSurfaceAction();
                            oSurfaceAction _setLookup = new oSurfaceAction();
                            oSurfaceAction _setSum = new oSurfaceAction();
                            oSurfaceAction _setAggregateSum = new oSurfaceAction();
                            oSurfaceAction _setDifference = new oSurfaceAction();
                            oSurfaceAction _setDistinctionCount = new oSurfaceAction();
                            oSurfaceAction _setFailedCount = new oSurfaceAction();
                            oSurfaceAction _setPassedCount = new oSurfaceAction();
                            // Loads the action definitions and copies each recognised one into its
                            // own oSurfaceAction. Only the name and type pairs tested below are
                            // kept: Divide and Lookup under To_Value, Sum under Aggregate, and
                            // Sum, Difference, Distinction Count, Failed Count and Passed Count
                            // under To_Field. Other rows are ignored, and when a pair appears
                            // twice the later row wins. Int32.Parse and Boolean.Parse throw on a
                            // malformed actionType, isActive or recId, and that sends the whole
                            // form to the catch block.
                            DataTable _actions = xData.GetTypedTable("recId", typeof(oSurfaceAction), "", "pal_");
                            foreach (DataRow action in _actions.Rows)
                            {
                                // The same name can mean different actions under different types.
                                // "Sum" is kept as _setAggregateSum under Aggregate and as _setSum
                                // under To_Field, so the type is checked before the name.
                                if (Int32.Parse(action["actionType"].ToString()) == (int)oSurfaceActionType.To_Value)
                                {
                                    if (action["action"].ToString() == "Divide")
                                    {
                                        _setDivide.action = action["action"].ToString();
                                        _setDivide.actionType = Int32.Parse(action["actionType"].ToString());
                                        _setDivide.isActive = Boolean.Parse(action["isActive"].ToString());
                                        _setDivide.recId = Int32.Parse(action["recId"].ToString());
                                    }
                                    else if (action["action"].ToString() == "Lookup")
                                    {
                                        _setLookup.action = action["action"].ToString();
                                        _setLookup.actionType = Int32.Parse(action["actionType"].ToString());
                                        _setLookup.isActive = Boolean.Parse(action["isActive"].ToString());
                                        _setLookup.recId = Int32.Parse(action["recId"].ToString());
                                    }
                                }
                                else if (Int32.Parse(action["actionType"].ToString()) == (int)oSurfaceActionType.Aggregate)
                                {
                                    if (action["action"].ToString() == "Sum")
                                    {
                                        _setAggregateSum.action = action["action"].ToString();
                                        _setAggregateSum.actionType = Int32.Parse(action["actionType"].ToString());
                                        _setAggregateSum.isActive = Boolean.Parse(action["isActive"].ToString());
                                        _setAggregateSum.recId = Int32.Parse(action["recId"].ToString());
                                    }
                                }
                                else if (Int32.Parse(action["actionType"].ToString()) == (int)oSurfaceActionType.To_Field)
                                {
                                    if (action["action"].ToString() == "Sum")
                                    {
                                        _setSum.action = action["action"].ToString();
                                        _setSum.actionType = Int32.Parse(action["actionType"].ToString());
                                        _setSum.isActive = Boolean.Parse(action["isActive"].ToString());
                                        _setSum.recId = Int32.Parse(action["recId"].ToString());
                                    }
                                    else if (action["action"].ToString() == "Difference")
                                    {
                                        _setDifference.action = action["action"].ToString();
                                        _setDifference.actionType = Int32.Parse(action["actionType"].ToString());
                                        _setDifference.isActive = Boolean.Parse(action["isActive"].ToString());
                                        _setDifference.recId = Int32.Parse(action["recId"].ToString());
                                    }
                                    else if (action["action"].ToString() == "Distinction Count")
                                    {
                                        _setDistinctionCount.action = action["action"].ToString();
                                        _setDistinctionCount.actionType = Int32.Parse(action["actionType"].ToString());
                                        _setDistinctionCount.isActive = Boolean.Parse(action["isActive"].ToString());
                                        _setDistinctionCount.recId = Int32.Parse(action["recId"].ToString());                                        
                                    }
                                    else if (action["action"].ToString() == "Failed Count")
                                    {
                                        _setFailedCount.action = action["action"].ToString();
                                        _setFailedCount.actionType = Int32.Parse(action["actionType"].ToString());
                                        _setFailedCount.isActive = Boolean.Parse(action["isActive"].ToString());
                                        _setFailedCount.recId = Int32.Parse(action["recId"].ToString());
                                    }
                                    else if (action["action"].ToString() == "Passed Count")
                                    {
                                        _setPassedCount.action = action["action"].ToString();
                                        _setPassedCount.actionType = Int32.Parse(action["actionType"].ToString());
                                        _setPassedCount.isActive = Boolean.Parse(action["isActive"].ToString());
                                        _setPassedCount.recId = Int32.Parse(action["recId"].ToString());
                                    }
                                }
                            }

                            // Holds parent group ids wrapped in pipes, such as "|12||40|". The
                            // calculated-field pass adds to it and the group accordion pass reads
                            // it.
                            String expandedGroupIds = "";
                                // Covers only Section and Group heads. The non-short-circuit |
                                // combines both type tests in the filter, and every matching row
                                // is evaluated.
                                foreach (DataRow frow in surfaceStructure.AsEnumerable().Where(groupHeads => groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Section) | groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Group)).ToList())
                                {
                                    String surfaceFieldName = frow["surfaceFieldName"].ToString();
                                    int surfaceType = Int32.Parse(frow["surfaceFieldTypeId"].ToString());
                                    int accessLevel = 0;
                                    // TryParse leaves accessLevel at 0 when the column is empty or
                                    // not a number. A level of 0 passes for any user whose
                                    // userType is 0 or above.
                                    Int32.TryParse(frow["accessLevel"].ToString(), out accessLevel);
                                    Control ctrl = pnlSurfaceForm.FindControl("divf" + surfaceFieldName);
                                    Boolean isHidden = false;
                                    Boolean.TryParse(frow["isHidden"].ToString(), out isHidden);
                                    // A head flagged isHidden, or one whose "divf"+name container
                                    // is not found, keeps the visibility it already had. Any other
                                    // head shows only when userType is at least accessLevel. For
                                    // example, userType 2 shows a head at level 2 and hides one at
                                    // level 3.
                                    if (ctrl != null & !isHidden)
                                        ctrl.Visible = (_activeUser.userType >= accessLevel);
                                }

                            // Label pass. Each Label row shows a value taken from another place:
                            // the item's last editor, its last change date, a static text, or a
                            // field of a related, child or parent item. The label pass writes that
                            // value into "lbl"+name+"Value", and into "lbl"+name+"Label" when the
                            // display text is empty.
                            foreach (DataRow frow in surfaceStructure.AsEnumerable().Where(labels => labels.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Label)).ToList())
                            {
                                Boolean isControlled = false;
                                Boolean isReadOnly = false;
                                Boolean.TryParse(frow["isControlled"].ToString(), out isControlled);
                                Boolean.TryParse(frow["isReadOnly"].ToString(), out isReadOnly);
                                Boolean passIfControlled = (!isReadOnly && !isControlled);

                                if ((isNew || this.IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted)) && isControlled)
                                { }

                                // Int32.Parse throws when surfaceId or recId is empty. That ends
                                // the whole fill through the catch block, not just this row.
                                Int32 surfaceId = Int32.Parse(frow["surfaceId"].ToString());
                                String surfaceFieldName = frow["surfaceFieldName"].ToString();
                                //check default and existing section name's
                                String surfaceFieldDisplay = frow["surfaceFieldDisplay"].ToString();
                                String controlText = frow["controlText"].ToString();
                                // A non-empty controlText replaces the configured display text for
                                // this label. The existing caption comment below works on that
                                // replaced value.
                                if (controlText != String.Empty)
                                    surfaceFieldDisplay = controlText;
                                // relationalSurface is either one of the literal keywords "user",
                                // "date" or "static", or the id of a surface. relationalFieldId
                                // names the field to read in that surface, and relationalValues
                                // carries the static text.
                                String relationalSurface = frow["relationalSurface"].ToString();
                                String relationalValues = frow["relationalValues"].ToString();
                                String relationalFieldId = frow["relationalFields"].ToString();

                                Boolean defaultToCurrent = false;
                                Boolean.TryParse(frow["defaultToCurrent"].ToString(), out defaultToCurrent);
                                Boolean isComparable = false;
                                Boolean.TryParse(frow["isComparable"].ToString(), out isComparable);
                                int dateTypeId = 0;
                                // dateTypeId picks the date format when the source field is a
                                // Date: Month, Year, or the day default.
                                Int32.TryParse(frow["surfaceDateTypeId"].ToString(), out dateTypeId);

                                int actionType = 0;
                                int action = 0;
                                int actionSource = 0;
                                // These are the label's own action settings. Only the Aggregate
                                // branch inside the Calculated case reads them. The other
                                // Calculated branches test the source field's actionType and
                                // action.
                                Int32.TryParse(frow["actionType"].ToString(), out actionType);
                                Int32.TryParse(frow["action"].ToString(), out action);
                                Int32.TryParse(frow["actionSource"].ToString(), out actionSource);
                                String actionValue = frow["actionValue"].ToString();
                                Int32 recId = Int32.Parse(frow["recId"].ToString());
                                // Starts as the current item's id. The child and parent lookups
                                // below may point it at another item before the source value is
                                // read.
                                int surfaceItemId = _surfaceItem.recId;
                                String surfaceItemIdStr = _surfaceItem.recId.ToString();

                                // A read-only label only has its "srt"+name control hidden. No
                                // value or caption is written into its labels.
                                if (isReadOnly)
                                {
                                    Control srt = this.FindControl("srt" + surfaceFieldName);
                                    if (srt != null) srt.Visible = false;
                                }
                                else
                                {
                                    //intercept type for User
                                    //intercept type for Date
                                    //retrieve setup for relationalSurface
                                    Boolean found = false;
                                    // Both outputs start empty. A branch that finds nothing leaves
                                    // the value label blank and lets the caption fall back to an
                                    // empty string.
                                    String outputDisplay = String.Empty;
                                    String outputValue = String.Empty;
                                    if (relationalSurface == "user")
                                    {
                                        //instantly know we getting logged in user as default value
                                        foreach (ovUserShared user in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", (_surfaceItem.updatedBy > 0 ? _surfaceItem.updatedBy : _surfaceItem.createdBy).ToString(), ""))
                                        {
                                            outputDisplay = surfaceFieldDisplay;
                                            outputValue = user.userDisplay;
                                        }
                                    }
                                    else if (relationalSurface == "date")
                                    {
                                        // Dates on or before 1 January 1901 count as unset. If
                                        // dateUpdated is set it is shown, otherwise dateCreated,
                                        // in the general "g" format of the current culture. When
                                        // neither is set the value stays empty.
                                        if (_surfaceItem.dateCreated > new DateTime(1901, 1, 1) || _surfaceItem.dateUpdated > new DateTime(1901, 1, 1))
                                        {
                                            outputDisplay = surfaceFieldDisplay;
                                            outputValue = String.Format("{0:g}", (_surfaceItem.dateUpdated > new DateTime(1901, 1, 1) ? _surfaceItem.dateUpdated : _surfaceItem.dateCreated));
                                        }
                                    }
                                    else if (relationalSurface == "static")
                                    {
                                        // The static text in relationalValues is shown as it is,
                                        // under the label's own caption.
                                        outputDisplay = surfaceFieldDisplay;
                                        outputValue = relationalValues;
                                    }
                                    else
                                    {
                                            // On a linked surface app, a label that points at a
                                            // surface other than the app's own gets only its
                                            // caption. No value is looked up for it.
                                            if (SurfaceApp.isLinkedSurface && relationalSurface != SurfaceApp.recId.ToString())
                                            {
                                                outputDisplay = surfaceFieldDisplay;
                                            }
                                            else
                                            {
                                                //2. check if relationSurface is a valid id
                                                Boolean childItemFound = false;
                                                // Child lookup, used when the label points at
                                                // another surface. It finds that surface's
                                                // "parentSurfaceItemId" field and the data rows
                                                // whose numeric value equals this item's recId. For
                                                // example, with surfaceId 7, field 31 and item 100,
                                                // the criteria are "7,31,100". Each match moves
                                                // surfaceItemId to that child item, so the last
                                                // match wins.
                                                if (relationalSurface != _surfaceItem.surfaceId.ToString())
                                                {
                                                    foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", relationalFieldId, ""))
                                                    {
                                                        foreach (oSurfaceField childItemField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", field.surfaceId.ToString() + "," + "parentSurfaceItemId", ""))
                                                        {
                                                            // The criteria string gives comma-separated values
                                                            // in the same order as the comma-separated column
                                                            // list before it.
                                                            foreach (oSurfaceFieldData fd in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceFieldValueNum", childItemField.surfaceId.ToString() + "," + childItemField.recId.ToString() + "," + _surfaceItem.recId.ToString() + ""))
                                                            {
                                                                childItemFound = true;
                                                                surfaceItemId = fd.surfaceItemId;
                                                                surfaceItemIdStr = surfaceItemId.ToString();
                                                            }
                                                        }
                                                    }
                                                }
                                                // With no child found and a different target
                                                // surface, the form's ParentSurfaceItemId is used
                                                // when it is positive. Otherwise the current item's
                                                // id stays.
                                                if (!childItemFound)
                                                {
                                                    //3. check if it is parent
                                                    if (relationalSurface != _surfaceItem.surfaceId.ToString() && ParentSurfaceItemId > 0)
                                                    {
                                                        surfaceItemId = ParentSurfaceItemId;
                                                        surfaceItemIdStr = surfaceItemId.ToString();
                                                    }
                                                }

                                                // Reads the source field definition for its caption
                                                // and type, then reads that field's stored value for
                                                // the resolved item. Each data row overwrites
                                                // outputValue, so the last row found is the one
                                                // shown.
                                                foreach (oSurfaceField sourceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,recId", relationalSurface.ToString() + "," + relationalFieldId.ToString() + ""))
                                                {
                                                    outputDisplay = sourceField.surfaceFieldDisplay;
                                                    foreach (oSurfaceFieldData fd in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", relationalSurface.ToString() + "," + relationalFieldId.ToString() + "," + surfaceItemIdStr + ""))
                                                    {
                                                        // Turns the stored value into display text by the
                                                        // source field's type. Text-like types use the char
                                                        // column, Numeric uses the integer column and
                                                        // Decimal uses the decimal column. Date, picklist,
                                                        // yes/no, calculated and checkbox types need
                                                        // conversion. Image, file and note types write into
                                                        // their own containers.
                                                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), sourceField.surfaceFieldTypeId))
                                                        {
                                                            case pNums.FieldType.Shorttext:
                                                            case pNums.FieldType.Hyperlink:
                                                            case pNums.FieldType.Phonenumber:
                                                            case pNums.FieldType.Emailaddress:
                                                                outputValue = fd.surfaceFieldValueChar;
                                                                break;
                                                            case pNums.FieldType.Numeric:
                                                                outputValue = fd.surfaceFieldValueNum.ToString();
                                                                break;
                                                            case pNums.FieldType.Decimal:
                                                                outputValue = fd.surfaceFieldValueDecimal.ToString();
                                                                break;
                                                            case pNums.FieldType.Date:
                                                                // Month gives the full month name and year, Year
                                                                // gives only the year, and any other dateTypeId
                                                                // gives day/month/year.
                                                                String dateFormat = "dd/MM/yyyy"; //default
                                                                if (dateTypeId == (int)pNums.DateType.Month)
                                                                    dateFormat = "MMMM yyyy";
                                                                else if (dateTypeId == (int)pNums.DateType.Year)
                                                                    dateFormat = "yyyy";
                                                                outputValue = fd.surfaceFieldValueDate.ToString(dateFormat);
                                                                break;
                                                            case pNums.FieldType.Dropdown:
                                                            case pNums.FieldType.Relational:
                                                                outputValue = "";
                                                                // The stored lookup id is turned into its display
                                                                // text. The first lookup returned is used, and the
                                                                // value stays empty when the id matches no lookup.
                                                                foreach (oSurfaceLookup picklistLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", fd.surfaceFieldLookupID.ToString()))
                                                                {
                                                                    outputValue = picklistLookup.display;
                                                                    break;
                                                                }
                                                                break;
                                                            case pNums.FieldType.YesNoTri:
                                                                // Shown as Yes or No from the stored boolean. There
                                                                // is no third state here.
                                                                outputValue = fd.surfaceFieldValueBool ? "Yes" : "No";
                                                                break;
                                                            case pNums.FieldType.Calculated:
                                                                outputValue = "";
                                                                // A Lookup calculation on the source field: the
                                                                // number in the field named by actionSource is
                                                                // mapped to a display through CalculateLookup.
                                                                if (sourceField.actionType == (int)oSurfaceActionType.To_Value && sourceField.action == _setLookup.recId)
                                                                {
                                                                    //convert numeric value from controller in order to get the associated display
                                                                    decimal valueDecimal = 0;
                                                                    Boolean isValueDecimalFormatted = false;
                                                                    // Finds the controlling field in this form's own
                                                                    // structure by recId. Its value is then read for the
                                                                    // source item, fd.surfaceItemId, not for the form's
                                                                    // item.
                                                                    EnumerableRowCollection<DataRow> cFields = from flds
                                                                                                                   in surfaceStructure.AsEnumerable()
                                                                                                               where flds.Field<int>("recId").Equals(sourceField.actionSource)
                                                                                                               select flds;
                                                                    foreach (DataRow cFd in cFields.ToList())
                                                                    {
                                                                        Int32 cfRecId = Int32.Parse(cFd["recId"].ToString());
                                                                        int cfType = Int32.Parse(cFd["surfaceFieldTypeId"].ToString());
                                                                        String surfaceFieldValueChar = "";
                                                                        int surfaceFieldValueNum = 0;
                                                                        decimal surfaceFieldValueDecimal = 0;
                                                                        // Only the first data row is used. With none, the
                                                                        // char value stays empty and the numbers stay 0.
                                                                        foreach (oSurfaceFieldData cfData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", cFd["surfaceId"].ToString() + "," + fd.surfaceItemId + "," + cfRecId))
                                                                        {
                                                                            surfaceFieldValueChar = cfData.surfaceFieldValueChar;
                                                                            surfaceFieldValueNum = cfData.surfaceFieldValueNum;
                                                                            surfaceFieldValueDecimal = cfData.surfaceFieldValueDecimal;
                                                                            break;
                                                                        }
                                                                        // How the controlling value becomes a decimal
                                                                        // depends on its type. A Numeric value goes through
                                                                        // its string form, a Decimal value is taken
                                                                        // directly, and any other type is parsed from its
                                                                        // text. If several structure rows match, the last
                                                                        // one decides.
                                                                        if (cfType == (int)pNums.FieldType.Numeric)
                                                                        {
                                                                            isValueDecimalFormatted = Decimal.TryParse(surfaceFieldValueNum.ToString(), out valueDecimal);
                                                                        }
                                                                        else if (cfType == (int)pNums.FieldType.Decimal)
                                                                        {
                                                                            isValueDecimalFormatted = true;
                                                                            valueDecimal = surfaceFieldValueDecimal;
                                                                        }
                                                                        else
                                                                            isValueDecimalFormatted = Decimal.TryParse(surfaceFieldValueChar, out valueDecimal);
                                                                    }
                                                                    // When the controller's text does not parse as a
                                                                    // decimal, outputValue stays empty. An example is an
                                                                    // empty char value on a non-numeric field.
                                                                    if (isValueDecimalFormatted)
                                                                        outputValue = this.CalculateLookup(frow, valueDecimal);
                                                                }
                                                                else if (sourceField.actionType == (int)oSurfaceActionType.To_Value
                                                                        && sourceField.action != _setDivide.recId)
                                                                {
                                                                    outputValue = utils.returnFormattedDecimal(Convert.ToString(fd.surfaceFieldValueDecimal), false);
                                                                    // Only the first action matching the id is checked.
                                                                    // The break after the if ends the loop whether or
                                                                    // not it was "Age".
                                                                    foreach (oSurfaceAction ageAction in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", sourceField.action.ToString()))
                                                                    {
                                                                        if (ageAction.action == "Age")
                                                                        {
                                                                            //select the age and store it on the label
                                                                            DateTime? dobValue = new DateTime?();
                                                                            // For Age, the birth date comes from the field named
                                                                            // by the source's actionSource, for the same item as
                                                                            // fd.
                                                                            foreach (oSurfaceFieldData source in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", sourceField.surfaceId + "," + fd.surfaceItemId + "," + sourceField.actionSource))
                                                                            {
                                                                                dobValue = source.surfaceFieldValueDate;
                                                                                break;
                                                                            }

                                                                            // With no birth date row found, this break leaves
                                                                            // the action loop, and the formatted decimal stays
                                                                            // as the value.
                                                                            if (dobValue == null)
                                                                                break;

                                                                            // The label shows only the whole years of the age,
                                                                            // counted from the birth date to the current server
                                                                            // time.
                                                                            outputValue = utils.FormatAge(Convert.ToDateTime(dobValue), DateTime.Now).years.ToString();
                                                                        }
                                                                        break;
                                                                    }
                                                                }
                                                                else if (actionType == (int)oSurfaceActionType.Aggregate && action == _setAggregateSum.recId)
                                                                {
                                                                    //convert numeric value from controller in order to get the associated display
                                                                    int childSurfaceId = 0;
                                                                    if (Int32.TryParse(actionValue, out childSurfaceId))
                                                                        outputValue = utils.returnFormattedDecimal(xData.GetSurfaceAggregationSum(childSurfaceId, actionSource, _surfaceItem.recId, false).ToString(), false);
                                                                }
                                                                else
                                                                    outputValue = fd.surfaceFieldValueChar;
                                                                break;
                                                            case pNums.FieldType.CheckboxList:
                                                                outputValue = "";
                                                                // The stored text holds checked entries joined by
                                                                // "~|~". Each entry may carry extra text after
                                                                // "~R~", and only the part before it is kept as the
                                                                // lookup id. For example, "12~R~x~|~15" gives ids 12
                                                                // and 15, shown as their two displays joined by ",
                                                                // ".
                                                                String[] checkFields = fd.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None);
                                                                for (int l = 0; l < checkFields.Length; l++)
                                                                {
                                                                    String checkItem = checkFields[l];
                                                                    String checkValue = "";
                                                                    if (checkItem.IndexOf("~R~") >= 0)
                                                                        checkValue = checkItem.Substring(0, checkItem.IndexOf("~R~"));
                                                                    else
                                                                        checkValue = checkItem;
                                                                    // Each id adds the display of the first lookup it
                                                                    // matches. Ids that match nothing add nothing, so
                                                                    // the list skips them without leaving empty
                                                                    // separators.
                                                                    foreach (oSurfaceLookup checkLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", checkValue))
                                                                    {
                                                                        if (outputValue == String.Empty)
                                                                            outputValue = checkLookup.display;
                                                                        else
                                                                            outputValue = outputValue + ", " + checkLookup.display;
                                                                        break;
                                                                    }
                                                                }
                                                                break;
                                                            // The image container gets the placeholder
                                                            // background and then the background for the stored
                                                            // upload file name, both under "/upload/surface/".
                                                            // found is set so the value label below is not
                                                            // overwritten.
                                                            case pNums.FieldType.ImageUpload:
                                                                HtmlGenericControl imageDZ = (HtmlGenericControl)pnlSurfaceForm.FindControl(surfaceFieldName + "Div");
                                                                if (imageDZ != null)
                                                                {
                                                                    String imagePath = "/images/placeholder.png";
                                                                    imageDZ.Style.Add("background-image", "url(" + imagePath + ")");
                                                                }
                                                                if (imageDZ != null)
                                                                {
                                                                    String imagePath = "/upload/surface/" + fd.surfaceFieldValueChar;
                                                                    imageDZ.Style.Add("background-image", "url(" + imagePath + ")");

                                                                }
                                                                found = true;
                                                                break;
                                                            // Attachments are bound for the resolved item, which
                                                            // may be a child or the parent. Nothing is bound
                                                            // when that id is not positive or the container
                                                            // "…LabelfAttachments" is missing.
                                                            case pNums.FieldType.File:
                                                                HtmlGenericControl childAttachmentList = (HtmlGenericControl)pnlSurfaceForm.FindControl(surfaceFieldName + "LabelfAttachments");
                                                                int childAttachmentSurfaceItemId = 0;
                                                                Int32.TryParse(surfaceItemIdStr, out childAttachmentSurfaceItemId);
                                                                if (childAttachmentList != null && childAttachmentSurfaceItemId > 0)
                                                                    BindAttachments(childAttachmentSurfaceItemId, childAttachmentList, sourceField.surfaceFieldName);
                                                                break;
                                                            // Notes follow the same rule as attachments, using
                                                            // the "…LabelfNotes" container and the resolved item
                                                            // id.
                                                            case pNums.FieldType.Note:
                                                                HtmlGenericControl childNoteList = (HtmlGenericControl)pnlSurfaceForm.FindControl(surfaceFieldName + "LabelfNotes");
                                                                int childNoteSurfaceItemId = 0;
                                                                Int32.TryParse(surfaceItemIdStr, out childNoteSurfaceItemId);
                                                                if (childNoteList != null && childNoteSurfaceItemId > 0)
                                                                    BindNotes(childNoteSurfaceItemId, childNoteList);
                                                                break;
                                                        }
                                                    }
                                                }                                            
                                            }
                                    }

                                            // The caption label is looked up by the
                                            // "lbl"+name+"Label" naming rule. If it is missing,
                                            // the caption is skipped without error.
                                            Label lblHeader = (Label)pnlSurfaceForm.FindControl("lbl" + surfaceFieldName + "Label");
                                            // The caption always wins over outputDisplay when it is
                                            // non-empty, so outputDisplay only shows when both display and
                                            // controlText are empty.
                                            if (lblHeader != null)
                                                if (!String.IsNullOrEmpty(surfaceFieldDisplay))
                                                    lblHeader.Text = surfaceFieldDisplay;
                                                else
                                                    lblHeader.Text = outputDisplay;
                                        

                                        // Only an image upload sets found. Every other type writes
                                        // its text into the value label, HTML-encoded so stored
                                        // text cannot add markup to the page.
                                        if (!found)
                                        {
                                            Label selectedControl = (Label)pnlSurfaceForm.FindControl("lbl" + surfaceFieldName + "Value");
                                            if (selectedControl != null)
                                                selectedControl.Text = Server.HtmlEncode(outputValue);
                                        }
                                }
                                expandedGroupIds = expandedGroupIds ?? "";
                            }

                            //now we look for calculated and preset values fields
                            //we will need itterate again since the lookup values have to be bound by this stage
                            foreach (DataRow frow in surfaceStructure.AsEnumerable().Where(fflds => fflds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Calculated)).ToList())
                            {
                                //now populate the values. we will try to cover all fieldtypes except MOA and section name's
                                Boolean isControlled = false;
                                // Calculated pass. It runs after the label pass so that the lookup
                                // values are bound first, and it fills text boxes whose ids equal
                                // the field names. required and isCloneable are parsed per row,
                                // but only isCloneable is read, and only in the clone branch
                                // below.
                                Boolean isReadOnly = false;
                                Boolean required = false;
                                Boolean isCloneable = false;
                                Boolean.TryParse(frow["isControlled"].ToString(), out isControlled);
                                Boolean.TryParse(frow["isReadOnly"].ToString(), out isReadOnly);
                                Boolean.TryParse(frow["required"].ToString(), out required);
                                Boolean.TryParse(frow["isCloneable"].ToString(), out isCloneable);
                                Boolean passIfControlled = (!isReadOnly && !isControlled);

                                // When the item is new, cloned or in an unfinished wizard, every
                                // uncontrolled box becomes editable, read-only ones included. This
                                // affects only boxes that none of the calculated branches below
                                // lock.
                                if (isNew || this.IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                                    if (!isControlled)
                                        passIfControlled = true;

                                Int32 recId = Int32.Parse(frow["recId"].ToString());
                                // Int32.Parse throws on an empty parentId. The value is the group
                                // id recorded in expandedGroupIds when this box gets text.
                                int parentId = Int32.Parse(frow["parentId"].ToString());
                                Int32 surfaceId = Int32.Parse(frow["surfaceId"].ToString());
                                String surfaceFieldName = frow["surfaceFieldName"].ToString();
                                String controlledValue = frow["controlledValue"].ToString();

                                int actionType = 0;
                                int action = 0;
                                Int32.TryParse(frow["actionType"].ToString(), out actionType);
                                Int32.TryParse(frow["action"].ToString(), out action);
                                int actionSource = 0;
                                Int32.TryParse(frow["actionSource"].ToString(), out actionSource);
                                String actionValue = frow["actionValue"].ToString();

                                // The FindControl result is cast straight to TextBox. A control
                                // with this id that is not a TextBox throws here, while a missing
                                // control only skips the row.
                                TextBox tbox = (TextBox)pnlSurfaceForm.FindControl(surfaceFieldName);
                                if (tbox != null)
                                {
                                    // The box is cleared first, so each branch starts from empty
                                    // text. The naming check below then sees only text produced in
                                    // this pass.
                                    tbox.Text = "";
                                    // Lookup calculation for the form's own item: the controlling
                                    // field's value is read with _surfaceItem.recId, unlike the
                                    // label pass, which uses the source item.
                                    if (actionType == (int)oSurfaceActionType.To_Value && action == _setLookup.recId)
                                    {
                                        //convert numeric value from controller in order to get the associated display
                                        decimal valueDecimal = 0;
                                        Boolean isValueDecimalFormatted = false;
                                        EnumerableRowCollection<DataRow> cFields = from flds
                                                                                       in surfaceStructure.AsEnumerable()
                                                                                   where flds.Field<int>("recId").Equals(actionSource)
                                                                                   select flds;
                                        foreach (DataRow cFd in cFields.ToList())
                                        {
                                            Int32 cfRecId = Int32.Parse(cFd["recId"].ToString());
                                            int cfType = Int32.Parse(cFd["surfaceFieldTypeId"].ToString());
                                            String surfaceFieldValueChar = "";
                                            int surfaceFieldValueNum = 0;
                                            decimal surfaceFieldValueDecimal = 0;
                                            // Only the first stored row of the controlling field
                                            // is read. With none, the defaults are used: empty
                                            // text, or 0.
                                            foreach (oSurfaceFieldData cfData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", cFd["surfaceId"].ToString() + "," + _surfaceItem.recId + "," + cfRecId))
                                            {
                                                surfaceFieldValueChar = cfData.surfaceFieldValueChar;
                                                surfaceFieldValueNum = cfData.surfaceFieldValueNum;
                                                surfaceFieldValueDecimal = cfData.surfaceFieldValueDecimal;
                                                break;
                                            }
                                            if (cfType == (int)pNums.FieldType.Numeric)
                                            {
                                                isValueDecimalFormatted = Decimal.TryParse(surfaceFieldValueNum.ToString(), out valueDecimal);
                                            }
                                            else if (cfType == (int)pNums.FieldType.Decimal)
                                            {
                                                isValueDecimalFormatted = true;
                                                valueDecimal = surfaceFieldValueDecimal;
                                            }
                                            else
                                                isValueDecimalFormatted = Decimal.TryParse(surfaceFieldValueChar, out valueDecimal);
                                        }
                                        // When the controller's value cannot be read as a decimal,
                                        // the box stays empty.
                                        if (isValueDecimalFormatted)
                                            tbox.Text = this.CalculateLookup(frow, valueDecimal);
                                    }
                                    else if (actionType == (int)oSurfaceActionType.Aggregate && action == _setAggregateSum.recId)
                                    {
                                        int childSurfaceId = 0;
                                        // actionValue must hold an integer child surface id. The
                                        // box then shows the formatted sum of field actionSource
                                        // over that child surface for this item, and otherwise it
                                        // stays empty.
                                        if (Int32.TryParse(actionValue, out childSurfaceId))
                                        {
                                            decimal valueDecimal = xData.GetSurfaceAggregationSum(childSurfaceId, actionSource, _surfaceItem.recId, false);                                            
                                            tbox.Text = utils.returnFormattedDecimal(valueDecimal.ToString(), false);
                                        }
                                    }
                                    else if (IsClone)
                                    {
                                        if (IsClone && isCloneable)
                                        {
                                        }
                                    }

                                    // Runs only when no branch above produced text. The stored
                                    // procedure result's first column of the first row becomes the
                                    // text, and "-1" or an empty result leaves the box empty.
                                    if (actionType == 5 && tbox.Text == "")
                                    {
                                        //Internal Naming Generator
                                        int userId = 0;
                                        if (utils.verifySession("user"))
                                            userId = ((oUser)Session["user"]).recId;
                                        // The procedure gets a single parameter, userId. It is 0
                                        // when the session has no user.
                                        List<oDynamicParam> parameters = new List<oDynamicParam>();
                                        oDynamicParam dpUser = new oDynamicParam();
                                        dpUser.paramDisplayName = "userId";
                                        dpUser.paramObject = userId;
                                        parameters.Add(dpUser);

                                        DataTable dtResult = xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId", parameters, "pal_");
                                        if (dtResult.Rows.Count > 0)
                                        {
                                            tbox.Text = dtResult.Rows[0].Field<String>(0);
                                            if (tbox.Text == "-1")
                                                tbox.Text = "";
                                        }
                                        else
                                            tbox.Text = "";
                                    }

                                    // For To_Field calculations, actionValue is passed to
                                    // GetSurfaceFieldAggregationSum with the item id, and the box
                                    // shows the formatted total. This happens for every To_Field
                                    // action, whichever of the five it is.
                                    if (actionType == (int)oSurfaceActionType.To_Field)
                                    {
                                        //exam section score
                                        var sectionSum = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, actionValue);
                                        tbox.Text = utils.returnFormattedDecimal(sectionSum.ToString(), false);
                                    }

                                    // && binds tighter than ||, so a box is locked in three cases:
                                    // a To_Value with Divide or Lookup, an Aggregate Sum, or any
                                    // To_Field. Every other box follows passIfControlled.
                                    if (actionType == (int)oSurfaceActionType.To_Value && (action == _setDivide.recId || action == _setLookup.recId)
                                        || actionType == (int)oSurfaceActionType.Aggregate && action == _setAggregateSum.recId
                                        || actionType == (int)oSurfaceActionType.To_Field)
                                        tbox.Enabled = false;
                                    else
                                        tbox.Enabled = passIfControlled;

                                    // The pipes around the id stop partial matches. With "|12|"
                                    // already stored, group 1 tests for "|1|", finds no match and
                                    // is added, giving "|12||1|".
                                    if (tbox.Text != "" && !expandedGroupIds.Contains("|" + parentId + "|"))
                                        expandedGroupIds = expandedGroupIds + "|" + parentId + "|";
                                }
                            }

                            //select the top level item for the form
                            oExaminationDocumentPack _oDocPack = new oExaminationDocumentPack();
                            // The first document pack whose itemId is this item is used. With
                            // none, an empty oExaminationDocumentPack becomes the Entity, and its
                            // default field values fill the root controls.
                            foreach (oExaminationDocumentPack pack in xData.GetTypedByCriteriaSpecific("recId", typeof(oExaminationDocumentPack), "itemId", _surfaceItem.recId.ToString(), "", "publ_"))
                            {
                                _oDocPack = pack;
                                break;
                            }
                            //===========================
                            // root level fields
                            //===========================

                            Entity = _oDocPack;
                                //populate the HTML controls section first
                                if (_oDocPack.DocumentPackInformation_DocumentPack != String.Empty)
                                    this.DocumentPackInformation_DocumentPack.Text = _oDocPack.DocumentPackInformation_DocumentPack;

                                // The revision is always written from the pack, while the pack
                                // name text box is overwritten only when the stored name is
                                // non-empty.
                                this.DocumentPackInformation_Revision.Text = _oDocPack.DocumentPackInformation_Revision.ToString();
                            

                            // RelatedFields rows first: each field they list that is a Control
                            // gets SetSurfaceControlState with both the related row and that
                            // field. Listed fields of other types are ignored.
                            foreach (DataRow frow in surfaceStructure.AsEnumerable().Where(relFlds => relFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.RelatedFields)).ToList())
                            {
                                String relationalFields = frow["relationalFields"].ToString();

                                foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", relationalFields, ""))
                                {
                                    if (field.surfaceFieldTypeId == (int)pNums.FieldType.Control)
                                        SetSurfaceControlState(_surfaceItem, frow, field);
                                }
                            }

                            // Then every Control row of this form gets SetSurfaceControlState on
                            // its own. This call comes after the related pass.
                            foreach (DataRow frow in surfaceStructure.AsEnumerable().Where(ctrlFlds => ctrlFlds.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Control)).ToList())
                                SetSurfaceControlState(_surfaceItem, frow);
                               
                            //===========================
                            // child surface fields grid
                            //===========================
                            foreach (DataRow frow in surfaceStructure.AsEnumerable().Where(grids => grids.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Grid)).ToList())
                            {
                                // Grid pass: each Grid row binds the child surface named in
                                // relationalSurface into its repeater, or shows the comparison
                                // panel instead.
                                Boolean isControlled = false;
                                Boolean isReadOnly = false;
                                Boolean.TryParse(frow["isControlled"].ToString(), out isControlled);
                                Boolean.TryParse(frow["isReadOnly"].ToString(), out isReadOnly);

                                // passIfControlled is computed here, but the editability checks
                                // below use isReadOnly and isControlled directly.
                                Boolean passIfControlled = (!isReadOnly && !isControlled);

                                if (isNew || this.IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                                {
                                    if (isControlled)
                                    { }
                                }
                                int surfaceId = Int32.Parse(frow["surfaceId"].ToString());
                                String surfaceFieldName = frow["surfaceFieldName"].ToString();

                                String relationalSurfaceName = frow["relationalSurface"].ToString();
                                String relationalValues = frow["relationalValues"].ToString();
                                Boolean defaultToCurrent = false;
                                Boolean.TryParse(frow["defaultToCurrent"].ToString(), out defaultToCurrent);
                                Boolean isComparable = false;
                                Boolean.TryParse(frow["isComparable"].ToString(), out isComparable);

                                // The containers are found by naming rule: "div"+name for the
                                // group, and "pnlSurfaceGrid_", "pnlSurfaceCompare_" or
                                // "pnlSurfaceForm_" + surfaceId + "_" + name for the panels. A
                                // grid with no "div" container is skipped entirely.
                                HtmlGenericControl htmlGroup = (HtmlGenericControl)pnlSurfaceForm.FindControl("div" + surfaceFieldName);
                                Panel gridPanel = null;
                                if (pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + surfaceId.ToString() + "_" + surfaceFieldName) != null)
                                    gridPanel = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + surfaceId.ToString() + "_" + surfaceFieldName);
                                Panel comparePanel = null;
                                if (pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + surfaceId.ToString() + "_" + surfaceFieldName) != null)
                                    comparePanel = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + surfaceId.ToString() + "_" + surfaceFieldName);
                                Panel formPanel = null;
                                if (pnlSurfaceForm.FindControl("pnlSurfaceForm_" + surfaceId.ToString() + "_" + surfaceFieldName) != null)
                                    formPanel = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceForm_" + surfaceId.ToString() + "_" + surfaceFieldName);

                                if (htmlGroup != null)
                                {
                                    DataTable childData = new DataTable();
                                    int childSurfaceId = 0;

                                    oSurface childPublishedSurface = new oSurface();
                                    Boolean childIsPublished = false;
                                    // The child surface is looked up by name, and the first match
                                    // supplies its id, its publish flag and the object used for
                                    // compare dropdowns and grid options. No match leaves
                                    // childSurfaceId at 0, and the grid is not bound.
                                    foreach (oSurface result in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", relationalSurfaceName))
                                    {
                                        childSurfaceId = result.recId;
                                        childPublishedSurface = result;
                                        childIsPublished = result.isPublished;
                                        break;
                                    }
                                    if (childSurfaceId > 0)
                                    {
                                        int rowLimit = 0;
                                        // relationalValues doubles as the row limit. A non-number
                                        // leaves it at 0, and 0 is passed on as the limit.
                                        Int32.TryParse(relationalValues, out rowLimit);
                                        String sortOrder = "";
                                        // A controlled grid gets the summarized query. Otherwise
                                        // published surfaces are read with the user's id, and
                                        // unpublished ones with the plain child query.
                                        if (isControlled)
                                            childData = xData.GetChildSurfaceQueryDataSummarized(childSurfaceId, SurfaceAppItemId, rowLimit);
                                        else
                                        {
                                            if (childIsPublished)
                                                childData = xData.GetChildPublishedSurfaceData(childSurfaceId, SurfaceAppItemId, _activeUser.recId, rowLimit, sortOrder);
                                            else
                                                childData = xData.GetChildSurfaceQueryData(childSurfaceId, SurfaceAppItemId, rowLimit);

                                            // By precedence this is true in two cases: no rows
                                            // came back with defaultToCurrent, or the app item id
                                            // is 0 with defaultToCurrent and rows present. Only
                                            // the first case reloads data, because the reload is
                                            // guarded by a zero row count.
                                            if (childData.Rows.Count == 0 & defaultToCurrent || SurfaceAppItemId == 0 & defaultToCurrent && (childData.Rows.Count > 0))
                                            {
                                                //we are creating a new item and we need
                                                //the child surface to default to the current user
                                                DataTable relationatedOptions = new DataTable();
                                                int _uid = 0;
                                                //select related surface structure
                                                if (utils.verifySession("user"))
                                                    _uid = ((oUser)Session["user"]).recId;
                                                var _childSurfaceSetup = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", childSurfaceId.ToString());
                                                // The reload asks for item 0. A published surface is
                                                // read without the row limit or sort order, and an
                                                // unpublished one with a limit of 0.
                                                if (childData.Rows.Count == 0)
                                                    if (childIsPublished)
                                                        childData = xData.GetChildPublishedSurfaceData(childSurfaceId, 0, _activeUser.recId);
                                                    else
                                                        childData = xData.GetChildSurfaceQueryData(childSurfaceId, 0, 0);                                            
                                            }
                                        }

                                        if (gridPanel != null)
                                        {
                                            Repeater rpt = null;
                                            // Every Repeater directly inside the grid panel is
                                            // bound to the same childData. rpt keeps the last one
                                            // for the checks that follow.
                                            foreach (Control ctl in gridPanel.Controls)
                                            {
                                                if (ctl.GetType() == typeof(Repeater))
                                                {
                                                    rpt = (Repeater)ctl;

                                                    // Aggregates are set from childData before binding,
                                                    // so the repeater shows totals computed from the
                                                    // data it is bound to.
                                                    SetAggregates(childData, childSurfaceId);
                                                    rpt.DataSource = childData;
                                                    rpt.DataBind();

                                                    // The "childButtons" session entry is cleared after
                                                    // each bind, which stops one grid's entry from
                                                    // reaching the next grid.
                                                    utils.disposeSession("childButtons");
                                                }
                                            }
                                            // A comparable grid with a comparison panel shows the
                                            // comparison view and hides the grid panel. The inline
                                            // edit below is then not opened.
                                            if (isComparable && comparePanel != null)
                                            {
                                                //show comparision panels
                                                BindCompareDropdowns(childPublishedSurface, surfaceFieldName);
                                                comparePanel.Visible = true;
                                                gridPanel.Visible = false;
                                            }
                                            else if (rpt != null && rpt.Items.Count > 0 && childData.Rows.Count > 0 && childData.Columns["itemId"] != null && !isReadOnly && !isControlled)
                                            {
                                                //set open if only one item
                                                foreach (oSurfaceGridOptions options in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childPublishedSurface.recId.ToString(), ""))
                                                {
                                                    // Only the first grid options record for the child
                                                    // surface is checked. When it allows inline editing,
                                                    // the first row opens for edit through EditChild.
                                                    // This needs an "itemId" column, bound rows, and a
                                                    // grid that is neither read-only nor controlled.
                                                    if (options.allowEdit && options.surfaceGridEditTypeId == oSurfaceGridEditType.Inline)
                                                    {
                                                        int itemId = Int32.Parse(childData.Rows[0]["itemId"].ToString());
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

                            //populate attachments
                            BindSurfaceAttachments(_surfaceItem.recId);

                            //populate notes
                            BindSurfaceNotes(_surfaceItem.recId);

                            // Builds the list of accordion toggles to open, such as
                            // "togGroupA,togGroupB". Only controlled groups are included, and only
                            // those whose id was recorded when a calculated box in them got text.
                            String expandAccordionIds = "";
                            foreach (DataRow frow in surfaceStructure.AsEnumerable().Where(groups => groups.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Group)).ToList())
                            {
                                Boolean isControlled = false;
                                Boolean.TryParse(frow["isControlled"].ToString(), out isControlled);
                                int recId = Int32.Parse(frow["recId"].ToString());
                                String surfaceFieldName = frow["surfaceFieldName"].ToString();
                                if (isControlled && expandedGroupIds.Contains("|" + recId + "|"))
                                {
                                    if (expandAccordionIds == string.Empty)
                                        expandAccordionIds = "tog" + surfaceFieldName;
                                    else
                                        expandAccordionIds = expandAccordionIds + ",tog" + surfaceFieldName;
                                }
                            }
                            // The list is kept in ViewState under
                            // "ExpandSurfaceGroupAccordianIds". On a postback it is also sent to
                            // the browser as a startup script that calls
                            // ExpandSurfaceGroupAccordian with the same ids.
                            ViewState["ExpandSurfaceGroupAccordianIds"] = expandAccordionIds;
                            if (Page.IsPostBack)
                                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "expandGroupsPopulate", "ExpandSurfaceGroupAccordian('" + expandAccordionIds + "');", true);

                            //if it is a wizard we will need to return tabs properly and show completed and index tabs
                            //as well as previous, next and finish buttons
                            //else we will show normal tabs, save, save&new and cancel buttons
                            if (SurfaceApp.isWizzard)
                            {
                                // In a wizard app, completion comes from SurfaceAppItem. Without
                                // an app item, the wizard counts as not completed.
                                if (SurfaceAppItem != null) wizardCompleted = SurfaceAppItem.isWizardCompleted;

                                // An unfinished wizard for userType 1 shows the wizard buttons and
                                // hides the normal save, refresh and back links. This happens only
                                // when the form has active top-level tabs.
                                if (!wizardCompleted && _activeUser.userType == 1)
                                {
                                    //make default first tab
                                    EnumerableRowCollection<DataRow> tabRows = from tabs
                                                                             in surfaceStructure.AsEnumerable()
                                                                             where (tabs.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Tab)
                                                                                && tabs.Field<Boolean>("isActive").Equals(true)
                                                                                && tabs.Field<int>("parentId").Equals(0))
                                                                             orderby (tabs.Field<int>("sequence"))
                                                                             select tabs;
                                    // Tabs are the active Tab rows with parentId 0, ordered by
                                    // sequence. Field<Boolean> on isActive and Field<int> on
                                    // sequence throw if those columns hold nulls.
                                    if (tabRows.Count() > 0)
                                    {
                                        ArrayList enabledTabs = utils.ConvertDataTableToList(tabRows.CopyToDataTable(), (typeof(oSurfaceField)));
                                        pnlWizzardButtons.Visible = true;
                                        pnlFormButtons.Visible = false;
                                        pnlFormButtonsSingleItem.Visible = false;
                                        lnkSave.Visible = false;
                                        lnkRefresh.Visible = false;
                                        lnkBack.Visible = false;
                                        // SetLastTabUsed gets the ordered tab list converted to
                                        // oSurfaceField objects.
                                        SetLastTabUsed(enabledTabs);
                                    }
                                }
                                else
                                {
                                    //make default first tab
                                    EnumerableRowCollection<DataRow> tabRows = from tabs
                                                                             in surfaceStructure.AsEnumerable()
                                                                             where (tabs.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Tab)
                                                                                && tabs.Field<Boolean>("isActive").Equals(true)
                                                                                && tabs.Field<int>("parentId").Equals(0))
                                                                             orderby (tabs.Field<int>("sequence"))
                                                                             select tabs;

                                    // Completed wizards, and wizard users whose userType is not 1,
                                    // get the normal buttons. They also get tab handling through
                                    // MaintainActiveTab and then SetTabsVisible, in that order.
                                    ArrayList enabledTabs = new ArrayList();
                                    if (tabRows.Count() > 0)
                                    {
                                        enabledTabs = utils.ConvertDataTableToList(tabRows.CopyToDataTable(), (typeof(oSurfaceField)));

                                        MaintainActiveTab(enabledTabs);
                                        SetTabsVisible(enabledTabs);
                                    }

                                    if (_activeUser.userType >= 2)
                                    {
                                        if (SurfaceApp.isWizzard)
                                        {
                                            // The tab index logic runs only for userType 2 or
                                            // above and an app item with a non-zero recId.
                                            if (SurfaceAppItem != null
                                                && SurfaceAppItem.recId != 0)
                                            {
                                                // activeTabIndex counts from 1 up to the first tab that is
                                                // hidden from the wizard and open to this user. With
                                                // no such tab, activeTabIndex equals the tab count and the
                                                // last tab is chosen.
                                                int activeTabIndex = 0;
                                                foreach (oSurfaceField tab in enabledTabs)
                                                {
                                                    activeTabIndex = activeTabIndex + 1;
                                                    if (tab.isHiddenFromWizzard & User.userType >= tab.accessLevel)
                                                    {
                                                        break;
                                                    }
                                                }
                                                // On the first request the hidden "hfTabIndex" on
                                                // the master page gets the zero-based index, so the
                                                // third tab becomes "2". On postbacks it is set to
                                                // empty. If the master page has no such field, the
                                                // assignment throws and goes to the catch block.
                                                if (activeTabIndex > 0)
                                                {
                                                    HiddenField hfActiveTab = (HiddenField)Page.Master.FindControl("hfTabIndex");
                                                    if (!Page.IsPostBack)
                                                        hfActiveTab.Value = (activeTabIndex - 1).ToString();
                                                    else
                                                        hfActiveTab.Value = ""; // default
                                                }
                                            }
                                        }
                                    }
                                    // These show the normal form buttons and the save, refresh and
                                    // back links in the wizard case, and hide the wizard buttons.
                                    pnlFormButtons.Visible = true;
                                    pnlFormButtonsSingleItem.Visible = false;
                                    pnlWizzardButtons.Visible = false;
                                    lnkSave.Visible = true;
                                    lnkRefresh.Visible = true;
                                    lnkBack.Visible = true;

                                    // The server validation groups are cleared, and each save
                                    // button instead returns the result of
                                    // ValidateSurfaceWizardTabs on the client. A false result
                                    // stops the postback.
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
                                // Without a wizard the normal buttons always show, and tabs are
                                // set by SetTabsVisibleNoWizard when the form has active top-level
                                // tabs.
                                pnlFormButtons.Visible = true;
                                pnlFormButtonsSingleItem.Visible = false;
                                pnlWizzardButtons.Visible = false;
                                lnkSave.Visible = true;
                                lnkRefresh.Visible = true;
                                lnkBack.Visible = true;

                                EnumerableRowCollection<DataRow> tabRows = from tabs
                                                                         in surfaceStructure.AsEnumerable()
                                                                         where (tabs.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Tab)
                                                                            && tabs.Field<Boolean>("isActive").Equals(true)
                                                                            && tabs.Field<int>("parentId").Equals(0))
                                                                         orderby (tabs.Field<int>("sequence"))
                                                                         select tabs;
                                if (tabRows.Count() > 0)
                                {
                                    ArrayList enabledTabs = utils.ConvertDataTableToList(tabRows.CopyToDataTable(), (typeof(oSurfaceField)));
                                    SetTabsVisibleNoWizard(enabledTabs);
                                }

                            }

                            // Form-specific visibility and add-on population run after all the
                            // generic passes, so they can override any control state set above.
                            SetCustomVisible();

                            PerformCustomPopulateAddOn();

                            // Asks the update panel to render again, so that in a partial postback
                            // the browser receives everything set in this fill.
                            upSurface.Update();
                }
            }
            catch (Exception ex)
            {
                // Any failure in the fill is logged with the method name and the session user.
                // Response.Redirect with false does not end the request at once, so the page goes
                // on running after the redirect is set.
                exception.HandleException("surface:", (System.Reflection.MethodBase.GetCurrentMethod()).Name, ex, Session["user"], true);
                Response.Redirect("/error", false);
            }
        }

    }
