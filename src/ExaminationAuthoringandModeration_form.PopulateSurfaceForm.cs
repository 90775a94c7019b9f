/*
 * Fills the controls of a surface form from the field definitions in MainFieldTable and the stored
 * field values of one surface item, then sets the form's tab, wizard and button state. Action
 * records are read first, so later passes can tell which fields hold computed values. Each field
 * type then gets its own pass in a fixed order: the control is cleared, a stored or computed value
 * is loaded, and the enabled state is set from flags such as isNew, IsClone and the wizard state.
 * Passes record the parent groups holding values in one shared string, which becomes accordion ids
 * in ViewState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Web.ClientServices;
using System.Web.ClientServices.Providers;
using System.Linq;
using framework_library;
using framework_business;
using Telerik.Web.UI;
using Telerik.Web;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : ISurfaceBase
{

    /// <summary>
    /// Takes the item whose stored values fill the form. Its surfaceId and recId key the value
    /// query, and its audit fields feed the user and date labels. Passing isNew as true lets fields
    /// that are not controlled become editable even when they are marked read-only, the same way a
    /// clone or an unfinished wizard does.
    /// </summary>
    private void PopulateSurfaceForm(oSurfaceItem _surfaceItem, bool isNew = false)
    {
        // Set only inside the wizard branch near the end, and read from SurfaceAppItem rather than
        // _surfaceItem; it decides whether the wizard buttons or the normal form buttons are
        // shown.
        bool wizardCompleted = false;

        try
        {
            //Want to maintain after save ctrl states at update surfaces
            bool saveClicked = false;
            // A missing ViewState key leaves saveClicked false, so the form populates. Once the
            // key holds true, everything below is skipped and the controls keep the values posted
            // back after the save.
            if (ViewState["saveClicked"] != null)
                saveClicked = (bool)ViewState["saveClicked"];

            if (!saveClicked)
            {

                // Field definition rows for the surface. Each pass below picks its rows by
                // surfaceFieldTypeId and reads per-field settings such as isReadOnly,
                // isControlled, actionType, action and parentId from them.
                DataTable mainFieldTable = MainFieldTable;
                // The data table is fetched once, when this query is built, so every later Where
                // over surfaceItemDataList re-scans the same rows in memory rather than querying
                // again. Criteria columns and values are matched by position, so a surfaceId of 12
                // and an item recId of 345 are joined into the value string "12,345".
                var surfaceItemDataList = from data in xData.GetTypedByCriteriaSpecificTable
                                              ("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId.ToString() + "," + _surfaceItem.recId.ToString(), "", "pal_", false)
                                          .AsEnumerable()
                                          select data;

                // An unfiltered view of the same field rows. Each pass filters it by type, and the
                // lookup paths also search it for the field named by actionSource.
                var mainFields = from data in mainFieldTable.AsEnumerable()
                                 select data;

                // Without a user in session, curUser stays a new oUser, so the access checks below
                // compare against whatever defaults that type has.
                oUser curUser = new oUser();
                if (framework_library.utils.verifySession("user"))
                    curUser = (oUser)Session["user"];
                // The setup code is compared against fixed codes throughout the method to switch
                // on setup-specific behaviour.
                oSetup setup = handler.ReturnSetup(false);

                //Action Assignment
                oSurfaceAction divideAction = new oSurfaceAction();
                // There is one holder per action the form understands. Field rows store an action
                // recId, and later passes compare that id with these holders' recIds to decide
                // whether a field's value is computed. A holder with no matching action row keeps
                // the values of a new oSurfaceAction, and comparisons still run against its recId.
                oSurfaceAction lookupAction = new oSurfaceAction();
                oSurfaceAction lookupFieldAction = new oSurfaceAction();
                oSurfaceAction sumAction = new oSurfaceAction();
                oSurfaceAction diffAction = new oSurfaceAction();
                oSurfaceAction distinctionCountAction = new oSurfaceAction();
                oSurfaceAction sumRateAction = new oSurfaceAction();
                oSurfaceAction failCountAction = new oSurfaceAction();
                oSurfaceAction passedCountAction = new oSurfaceAction();

                // Each action row is classified by its actionType first and its action name
                // second. The name "Sum" exists under two types: the Aggregation one fills
                // sumAction and the Child one fills sumRateAction, so only the type tells them
                // apart. If two rows share a type and a name, the later row overwrites the holder.
                foreach (DataRow dr in xData.GetTypedTable("recId", typeof(oSurfaceAction), "", "pal_", false).Rows)
                {
                    // int.Parse and bool.Parse throw on empty or non-numeric columns. The
                    // exception drops out to the catch at the end of the method and stops the
                    // whole population.
                    if (int.Parse(dr["actionType"].ToString()) == (int)pNums.ActionType.Custom)
                    {
                        if (dr["action"].ToString() == "Divide")
                        {
                            divideAction.action = dr["action"].ToString();
                            divideAction.actionType = int.Parse(dr["actionType"].ToString());
                            divideAction.isActive = bool.Parse(dr["isActive"].ToString());
                            divideAction.recId = int.Parse(dr["recId"].ToString());
                        }
                        else if (dr["action"].ToString() == "Lookup")
                        {
                            lookupAction.action = dr["action"].ToString();
                            lookupAction.actionType = int.Parse(dr["actionType"].ToString());
                            lookupAction.isActive = bool.Parse(dr["isActive"].ToString());
                            lookupAction.recId = int.Parse(dr["recId"].ToString());
                        }
                        else if (dr["action"].ToString() == "Lookup Field")
                        {
                            lookupFieldAction.action = dr["action"].ToString();
                            lookupFieldAction.actionType = int.Parse(dr["actionType"].ToString());
                            lookupFieldAction.isActive = bool.Parse(dr["isActive"].ToString());
                            lookupFieldAction.recId = int.Parse(dr["recId"].ToString());
                        }
                    }
                    else if (int.Parse(dr["actionType"].ToString()) == (int)pNums.ActionType.Aggregation)
                    {
                        if (dr["action"].ToString() == "Sum")
                        {
                            sumAction.action = dr["action"].ToString();
                            sumAction.actionType = int.Parse(dr["actionType"].ToString());
                            sumAction.isActive = bool.Parse(dr["isActive"].ToString());
                            sumAction.recId = int.Parse(dr["recId"].ToString());
                        }
                    }
                    else if (int.Parse(dr["actionType"].ToString()) == (int)pNums.ActionType.Child)
                    {
                        if (dr["action"].ToString() == "Sum")
                        {
                            sumRateAction.action = dr["action"].ToString();
                            sumRateAction.actionType = int.Parse(dr["actionType"].ToString());
                            sumRateAction.isActive = bool.Parse(dr["isActive"].ToString());
                            sumRateAction.recId = int.Parse(dr["recId"].ToString());
                        }
                        else if (dr["action"].ToString() == "Difference")
                        {
                            diffAction.action = dr["action"].ToString();
                            diffAction.actionType = int.Parse(dr["actionType"].ToString());
                            diffAction.isActive = bool.Parse(dr["isActive"].ToString());
                            diffAction.recId = int.Parse(dr["recId"].ToString());
                        }
                        else if (dr["action"].ToString() == "Distinction Count")
                        {
                            distinctionCountAction.action = dr["action"].ToString();
                            distinctionCountAction.actionType = int.Parse(dr["actionType"].ToString());
                            distinctionCountAction.isActive = bool.Parse(dr["isActive"].ToString());
                            distinctionCountAction.recId = int.Parse(dr["recId"].ToString());
                        }
                        else if (dr["action"].ToString() == "Failed Count")
                        {
                            failCountAction.action = dr["action"].ToString();
                            failCountAction.actionType = int.Parse(dr["actionType"].ToString());
                            failCountAction.isActive = bool.Parse(dr["isActive"].ToString());
                            failCountAction.recId = int.Parse(dr["recId"].ToString());
                        }
                        else if (dr["action"].ToString() == "Passed Count")
                        {
                            passedCountAction.action = dr["action"].ToString();
                            passedCountAction.actionType = int.Parse(dr["actionType"].ToString());
                            passedCountAction.isActive = bool.Parse(dr["isActive"].ToString());
                            passedCountAction.recId = int.Parse(dr["recId"].ToString());
                        }
                    }
                }

                //Group Heads Processing, Staple for when this surface is used as a grid to standalone popup.
                TextBox deanTextBox = null;
                // Collects the parent group ids of fields that end up holding a value, each
                // wrapped in pipes, for example "|10||12|". Every pass below appends to it, and
                // the group pass near the end reads it.
                string expandGroups = "";
                // Both Group_Head and Group rows are handled here. A group is left untouched when
                // its div is missing or the field is flagged hidden. Under setup SHOU-1, the
                // employer-details and medical-aid groups are also skipped, because the radio pass
                // further down sets their visibility.
                foreach (DataRow groupHeads in mainFieldTable.AsEnumerable().Where(groupHeads => groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Group_Head) || groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Group)).ToList())
                {
                    string groupName = groupHeads["surfaceFieldName"].ToString();
                    int dataType = int.Parse(groupHeads["surfaceFieldTypeId"].ToString());
                    int accessLevel = 0;

                    // A blank or non-numeric accessLevel leaves 0 as the threshold.
                    int.TryParse(groupHeads["accessLevel"].ToString(), out accessLevel);

                    // Group containers are looked up by the "divf" prefix plus the field name.
                    Control groupDiv = pnlSurfaceForm.FindControl("divf" + groupName);
                    bool isHidden = false;
                    bool.TryParse(groupHeads["isHidden"].ToString(), out isHidden);
                    // The final else pairs with the GLOB-1 test. Under GLOB-1, a Group_Head stays
                    // hidden until the item's wizard is completed; otherwise visibility follows
                    // the access level. A non-student needs a userType of at least accessLevel,
                    // and a student is judged by mimicUserType. With accessLevel 3, a non-student
                    // of userType 2 gets a hidden group, while a student whose mimicUserType is 4
                    // sees it.
                    if (groupDiv != null && !isHidden)
                        if (setup.code != "SHOU-1" || (groupName != "PatientInformation_EmployerDetailsInjuryonDuty" && groupName != "PatientInformation_MedicalAidIfapplicable"))
                            if (setup.code == "GLOB-1" && dataType == (int)pNums.FieldType.Group_Head && !_surfaceItem.isWizardCompleted)
                                groupDiv.Visible = false;
                            else
                                groupDiv.Visible = (curUser.userType >= accessLevel && curUser.userType != (int)pNums.UserType.Student) || (curUser.mimicUserType >= accessLevel && curUser.userType == (int)pNums.UserType.Student);
                }

                //Label Processing
                foreach (DataRow labels in mainFieldTable.AsEnumerable().Where(labels => labels.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Label)).ToList())
                {
                    // Matcher used to find this label's stored value. Its _recId is set to the
                    // label's recId a few lines down, before any of its predicates run.
                    var labelMatch = new ComputedFieldRow();

                    bool isReadOnly = false;
                    bool.TryParse(labels["isReadOnly"].ToString(), out isReadOnly);

                    int sId = int.Parse(labels["surfaceId"].ToString());
                    string fieldName = labels["surfaceFieldName"].ToString();
                    string propDisplay = labels["surfaceFieldDisplay"].ToString();
                    string propControlText = labels["controlText"].ToString();
                    if (propControlText != string.Empty) //Overwrite the property display if control text is available
                        propDisplay = propControlText;

                    // The relational settings choose where the label's text comes from. "user",
                    // "date" and "static" are fixed keywords. Any other value is treated as the
                    // recId of the related surface, with relationalFields holding the related
                    // field's recId.
                    string relationalSurface = labels["relationalSurface"].ToString();
                    string relationalValue = labels["relationalValues"].ToString();
                    string relationalField = labels["relationalFields"].ToString();

                    bool defaultToCurrent = false;
                    bool.TryParse(labels["defaultToCurrent"].ToString(), out defaultToCurrent);

                    bool comparable = false;
                    bool.TryParse(labels["isComparable"].ToString(), out comparable);

                    int dateType = 0;
                    int.TryParse(labels["surfaceDateTypeId"].ToString(), out dateType);

                    int relationalActionType = 0;
                    int.TryParse(labels["actionType"].ToString(), out relationalActionType);

                    int action = 0;
                    int.TryParse(labels["action"].ToString(), out action);

                    int actionSource = 0;
                    int.TryParse(labels["actionSource"].ToString(), out actionSource);

                    string actionValue = labels["actionValue"].ToString();
                    labelMatch._recId = int.Parse(labels["recId"].ToString());

                    // Both forms start as the current item's id. The related-surface branch may
                    // redirect them to a child or parent item before the value query, and the
                    // attachment and notes cases reuse the redirected string.
                    int unqSurfaceItemId = _surfaceItem.recId;
                    string surfaceItemId = unqSurfaceItemId.ToString();


                    // A read-only label has its "srt" control hidden and gets no text at all. This
                    // search runs from the user control itself rather than from pnlSurfaceForm, so
                    // the control may sit outside the form panel.
                    if (isReadOnly)
                    {
                        Control readOnlyLabelControl = this.FindControl("srt" + fieldName);
                        if (readOnlyLabelControl != null)
                            readOnlyLabelControl.Visible = false;
                    }
                    else
                    {
                        // The image case sets updatePanelExists, because it draws into a styled
                        // div instead of text. The value label is then left alone for that field.
                        bool updatePanelExists = false;
                        string dataItem = string.Empty;
                        string recordValue = string.Empty;

                        // The built-in relation keywords are checked first. Each one sets dataItem
                        // to the caption and recordValue to the text to show.
                        if (relationalSurface == "user")
                        {

                            // The last editor takes precedence over the creator, and a zero
                            // updatedBy falls back to createdBy. Each user row overwrites the
                            // text, so with several matches the last one is shown.
                            unqSurfaceItemId = _surfaceItem.updatedBy > 0 ? _surfaceItem.updatedBy : _surfaceItem.createdBy;
                            foreach (ovUserShared user in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", unqSurfaceItemId.ToString(), "", "pal_", false))
                            {
                                dataItem = propDisplay;
                                recordValue = user.userDisplay;
                            }

                        }
                        else if (relationalSurface == "date")
                        {
                            // Dates not later than the 1901 cutoff count as unset, so a label for
                            // an item never saved stays blank. The updated date is preferred when
                            // set, and the "g" format prints the culture's short date with a short
                            // time.
                            if (_surfaceItem.dateCreated > new DateTime(1901, 1, 1) || _surfaceItem.dateUpdated > new DateTime(1901, 1, 1))
                            {
                                dataItem = propDisplay;
                                recordValue = string.Format("{0:g}", _surfaceItem.dateUpdated > new DateTime(1901, 1, 1) ? _surfaceItem.dateUpdated : _surfaceItem.dateCreated);
                            }
                        }
                        else if (relationalSurface == "static")
                        {
                            // The configured relationalValues text is shown as it is.
                            dataItem = propDisplay;
                            recordValue = relationalValue;
                        }
                        else
                        {
                            // For a saved item (recId not 0), the first stored row accepted by the
                            // matcher supplies the text, and the break ignores any later rows.
                            if (surfaceItemId != "0")
                            {
                                dataItem = propDisplay;
                                foreach (DataRow dr in surfaceItemDataList.Where(labelMatch.MatchesLinkLabelRecord).ToList())
                                {
                                    recordValue = dr["surfaceFieldValueChar"].ToString();
                                    break;
                                }
                            }
                            else if (SurfaceApp.isLinkedSurface && relationalSurface != SurfaceApp.recId.ToString())
                            {
                                dataItem = propDisplay;
                                foreach (DataRow dr in surfaceItemDataList.Where(labelMatch.MatchesLabelRecord).ToList())
                                {
                                    recordValue = dr["surfaceFieldValueChar"].ToString();
                                    break;
                                }
                            }
                            else
                            {
                                //Evaluate parent vs child surface item
                                bool isChild = false;
                                // When the relation targets another surface, this chain decides
                                // whether the current item is a parent of items there. It finds
                                // the related field, then that surface's parentSurfaceItemId
                                // field, then data rows whose numeric value equals this item's
                                // recId. Each hit switches the item id to the child item holding
                                // that row, so with several children the last one found supplies
                                // the label.
                                if (relationalSurface != _surfaceItem.surfaceId.ToString())
                                    foreach (oSurfaceField relSurfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", relationalField, "", "pal_", false))
                                        foreach (oSurfaceField relSurfaceItemField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", relSurfaceField.surfaceId.ToString() + ",parentSurfaceItemId", "", "pal_", false))
                                            foreach (oSurfaceFieldData relSurfaceFieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceFieldValueNum", relSurfaceItemField.surfaceId.ToString() + "," + relSurfaceItemField.recId.ToString() + "," + _surfaceItem.recId.ToString(), "", "pal_", false))
                                            {
                                                isChild = true;
                                                unqSurfaceItemId = relSurfaceFieldData.surfaceItemId;
                                                surfaceItemId = unqSurfaceItemId.ToString();
                                            }
                                // If no child link was found and the relation still targets
                                // another surface, a positive ParentSurfaceItemId makes the label
                                // read from the parent item instead.
                                if (!isChild)
                                    if (relationalSurface != _surfaceItem.surfaceId.ToString())
                                        if (ParentSurfaceItemId > 0)
                                        {
                                            unqSurfaceItemId = ParentSurfaceItemId;
                                            surfaceItemId = unqSurfaceItemId.ToString();
                                        }

                                // The related field's display name becomes the fallback caption.
                                // That field's type, not the label's, chooses how the stored value
                                // is rendered. Each data row found for the resolved item
                                // overwrites recordValue, so the last row wins, and types not
                                // listed below leave recordValue unchanged.
                                foreach (oSurfaceField relatedField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,recId", relationalSurface.ToString() + "," + relationalField.ToString(), "", "pal_", false))
                                {
                                    var sourceField = new ActionSourceFilter() { sourceField = relatedField };
                                    dataItem = sourceField.sourceField.surfaceFieldDisplay;
                                    foreach (oSurfaceFieldData data in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", relationalSurface.ToString() + "," + relationalField.ToString() + "," + surfaceItemId, "", "pal_", false))
                                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), sourceField.sourceField.surfaceFieldTypeId))
                                        {
                                            case pNums.FieldType.Text_Box:
                                            case pNums.FieldType.Name:
                                            case pNums.FieldType.ID_Number:
                                            case pNums.FieldType.Student_Number:
                                                recordValue = data.surfaceFieldValueChar;
                                                break;
                                            case pNums.FieldType.Number_Box:
                                                recordValue = data.surfaceFieldValueNum.ToString();
                                                break;
                                            case pNums.FieldType.Decimal_Box:
                                                recordValue = data.surfaceFieldValueDecimal.ToString();
                                                break;
                                            // Full dates print day/month/year. Month_Year prints
                                            // the full month name with the year, and Year_Only
                                            // prints the year alone, matching the date boxes
                                            // further down.
                                            case pNums.FieldType.Date:
                                                string format = "dd/MM/yyyy";
                                                if (dateType == (int)pNums.DateType.Month_Year) format = "MMMM yyyy";
                                                else if (dateType == (int)pNums.DateType.Year_Only) format = "yyyy";
                                                recordValue = data.surfaceFieldValueDate.ToString(format);
                                                break;
                                            // List values are stored as a lookup recId. The
                                            // display of the first lookup found is shown, and an
                                            // unknown id leaves the text empty.
                                            case pNums.FieldType.Pick_List:
                                            case pNums.FieldType.Radio_Button_List:
                                                recordValue = "";
                                                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", data.surfaceFieldLookupID.ToString(), "", "pal_", false))
                                                {
                                                    recordValue = lookup.display;
                                                    break;
                                                }
                                                break;
                                            case pNums.FieldType.Bool:
                                                // Stored booleans are shown as Yes or No.
                                                recordValue = (data.surfaceFieldValueBool) ? "Yes" : "No";
                                                break;
                                            case pNums.FieldType.Text_Custom:
                                                recordValue = "";
                                                // A lookup action reads the value of the field named
                                                // by actionSource from this item's data. It takes
                                                // the value from the number, decimal or text column
                                                // according to that field's type and passes it to
                                                // CalculateLookup with the label row. Only the last
                                                // value that parsed is used; if nothing parses, the
                                                // text stays empty.
                                                if ((sourceField.sourceField.actionType == (int)pNums.ActionType.Custom) && (sourceField.sourceField.action == lookupAction.recId))
                                                {
                                                    decimal parsedData = 0;
                                                    bool successParse = false;

                                                    foreach (DataRow dr in mainFields.Where(sourceField.MatchesActionSource).ToList())
                                                    {
                                                        // For each field row named by actionSource, a
                                                        // matcher keyed on that row's recId picks that
                                                        // field's stored data from this item.
                                                        var lookupRow = new LookupFieldRow();
                                                        lookupRow._recIdL = int.Parse(dr["recId"].ToString());
                                                        int dataType = int.Parse(dr["surfaceFieldTypeId"].ToString());

                                                        foreach (DataRow dr2 in surfaceItemDataList.Where(lookupRow.MatchesSourceRecord).ToList())
                                                        {
                                                            string dataValue = dr2["surfaceFieldValueChar"].ToString();
                                                            // TryParse, as in the custom-field loop, so a null
                                                            // or empty number column reads as 0.
                                                            int dataValueInt = 0;
                                                            int.TryParse(dr2["surfaceFieldValueNum"].ToString(), out dataValueInt);
                                                            decimal dataValueDec = 0;
                                                            decimal.TryParse(dr2["surfaceFieldValueDecimal"].ToString(), out dataValueDec);

                                                            // A Number_Box value goes through its int text, so
                                                            // its parse succeeds. A Decimal_Box counts as parsed
                                                            // even when the column was blank and read as 0. Any
                                                            // other type must parse from its text column.
                                                            if (dataType.Equals((int)pNums.FieldType.Number_Box))
                                                                successParse = decimal.TryParse(dataValueInt.ToString(), out parsedData);
                                                            else if (dataType.Equals((int)pNums.FieldType.Decimal_Box))
                                                            {
                                                                successParse = true;
                                                                parsedData = dataValueDec;
                                                            }
                                                            else
                                                                successParse = decimal.TryParse(dataValue, out parsedData);
                                                        }
                                                    }
                                                    //Perform the calculation
                                                    if (successParse)
                                                        recordValue = CalculateLookup(labels, parsedData);
                                                }
                                                else if ((sourceField.sourceField.actionType == (int)pNums.ActionType.Custom) && (sourceField.sourceField.action != divideAction.recId))
                                                {
                                                    recordValue = utils.returnFormattedDecimal(Convert.ToString(data.surfaceFieldValueDecimal), false);

                                                    foreach (oSurfaceAction actionItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", sourceField.sourceField.action.ToString(), "", "pal_", false))
                                                    {
                                                        if (actionItem.action != "Age")
                                                            break;

                                                        DateTime? dateSource = null;

                                                        foreach (oSurfaceFieldData source in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", sourceField.sourceField.surfaceId + "," + data.surfaceItemId + "," + sourceField.sourceField.actionSource, "", "pal_", false))
                                                        {
                                                            dateSource = source.surfaceFieldValueDate;
                                                            break;
                                                        }

                                                        if (!dateSource.HasValue)
                                                            break;

                                                        recordValue = utils.FormatAge(Convert.ToDateTime(dateSource), DateTime.Now).years.ToString();
                                                        break;
                                                    }
                                                }
                                                else if ((relationalActionType == (int)pNums.ActionType.Aggregation) && (action == sumAction.recId))
                                                {
                                                    int unqId = 0;
                                                    if (int.TryParse(actionValue, out unqId))
                                                        recordValue = utils.returnFormattedDecimal(xData.GetSurfaceAggregationSum(unqId, actionSource, _surfaceItem.recId, false).ToString(), false);
                                                }
                                                else
                                                    recordValue = data.surfaceFieldValueChar;
                                                break;
                                            case pNums.FieldType.Address:
                                                {
                                                    // Address values are stored as parts separated by
                                                    // "~|~", each of which may carry a "~R~" suffix. The
                                                    // part before "~R~" is used as a lookup recId, and
                                                    // the matching displays are joined with ", ". For
                                                    // "12~|~34~R~x", lookups 12 and 34 are shown as
                                                    // their two displays separated by a comma; parts
                                                    // with no matching lookup add nothing.
                                                    string[] arrRelationDisplay = data.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None);
                                                    recordValue = "";

                                                    for (int cnt = 0; cnt < arrRelationDisplay.Length; cnt++)
                                                    {
                                                        string strParseValue = arrRelationDisplay[cnt];

                                                        string val = "";

                                                        if (strParseValue.IndexOf("~R~") >= 0)
                                                            val = strParseValue.Substring(0, strParseValue.IndexOf("~R~"));
                                                        else
                                                            val = strParseValue;

                                                        foreach (oSurfaceLookup net in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", val, "", "pal_", false))
                                                        {
                                                            if (recordValue == string.Empty)
                                                                recordValue = net.display;
                                                            else
                                                                recordValue = recordValue + ", " + net.display;
                                                            break;
                                                        }
                                                    }
                                                    break;
                                                }
                                            // The placeholder is set first. The same
                                            // background-image key is then set again to the upload
                                            // path built from the stored file name, so the stored
                                            // file replaces the placeholder whenever the frame
                                            // exists. updatePanelExists keeps the value label
                                            // below from being overwritten.
                                            case pNums.FieldType.Image_File_Upload:
                                                HtmlGenericControl imgFrame = (HtmlGenericControl)pnlSurfaceForm.FindControl(fieldName + "Div");
                                                if (imgFrame != null)
                                                {
                                                    string imageSourceDefault = "/images/placeholder.png";
                                                    imgFrame.Style.Add("background-image", "url(" + imageSourceDefault + ")");
                                                }

                                                if (imgFrame != null)
                                                {
                                                    string imgSource = "/upload/surface/" + data.surfaceFieldValueChar;
                                                    imgFrame.Style.Add("background-image", "url(" + imgSource + ")");
                                                }
                                                updatePanelExists = true;
                                                break;
                                            // Attachments and notes are bound only when their
                                            // frame exists and the item id, possibly redirected
                                            // above, parses to a positive number. An item id of 0
                                            // binds nothing.
                                            case pNums.FieldType.Attachments_Manager:
                                                {
                                                    HtmlGenericControl frame = (HtmlGenericControl)pnlSurfaceForm.FindControl(fieldName + "LabelfAttachments");
                                                    int _surfaceItemId = 0;
                                                    int.TryParse(surfaceItemId, out _surfaceItemId);

                                                    if ((frame != null) && (_surfaceItemId > 0))
                                                        BindAttachments(_surfaceItemId, frame, sourceField.sourceField.surfaceFieldName);
                                                }
                                                break;
                                            case pNums.FieldType.Notes_Manager:
                                                {
                                                    HtmlGenericControl frame = (HtmlGenericControl)pnlSurfaceForm.FindControl(fieldName + "LabelfNotes");
                                                    int _surfaceItemId = 0;
                                                    int.TryParse(surfaceItemId, out _surfaceItemId);

                                                    if ((frame != null) && (_surfaceItemId > 0))
                                                        BindNotes(_surfaceItemId, frame);
                                                }
                                                break;
                                        }
                                }
                            }
                        }

                        //The Labels
                        Label l = (Label)pnlSurfaceForm.FindControl("lbl" + fieldName + "Label");
                        if (l != null)
                            if (!string.IsNullOrEmpty(propDisplay))
                                l.Text = propDisplay;
                            else
                                l.Text = dataItem;

                        // Values are HTML-encoded, so stored text containing markup is shown as
                        // text rather than rendered.
                        if (!updatePanelExists)
                        {
                            Label v = (Label)pnlSurfaceForm.FindControl("lbl" + fieldName + "Value");
                            if (v != null)
                                v.Text = Server.HtmlEncode(recordValue);
                        }
                    }


                    expandGroups = expandGroups ?? "";
                }


                //Populate the TextBoxes
                foreach (DataRow textboxes in mainFields.Where(textboxes => textboxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Text_Box)).ToList())
                {

                    // Matcher for this text box's stored row. Its _recId is set from the field's
                    // recId before MatchesTextRecord runs.
                    var match = new TextFieldRow();

                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool cloneable = false;
                    bool.TryParse(textboxes["isControlled"].ToString(), out isControlled);
                    bool.TryParse(textboxes["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(textboxes["isCloneable"].ToString(), out cloneable);

                    // The later passes repeat this enabled rule. Read-only or controlled fields
                    // start disabled, and a new item, a clone or an unfinished wizard re-enables
                    // every field that is not controlled. For example, a read-only field that is
                    // not controlled is editable on a new item but not on an existing one, while a
                    // controlled field stays disabled in every case.
                    bool enabled = isReadOnly || isControlled ? false : true;

                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            enabled = true;


                    // parentId links the field to its group, and it is the id added to
                    // expandGroups when the field holds a value.
                    match._recId = int.Parse(textboxes["recId"].ToString());
                    int parentId = int.Parse(textboxes["parentId"].ToString());
                    string fieldName = textboxes["surfaceFieldName"].ToString();
                    int actionType = 0;
                    int.TryParse(textboxes["actionType"].ToString(), out actionType);

                    int action = 0;
                    int.TryParse(textboxes["action"].ToString(), out action);

                    // Controls are found by the bare field name inside pnlSurfaceForm. A field
                    // with no rendered control is skipped entirely, including its group expansion.
                    TextBox textBox = (TextBox)pnlSurfaceForm.FindControl(fieldName);
                    if (textBox != null)
                    {
                        //Default ~ Clear the drop down
                        textBox.Text = "";

                        // A lookup-field action takes its text from a stored procedure given this
                        // field's recId and the current item's recId. The first column of the
                        // first row is shown, and the box is disabled afterwards.
                        if ((actionType == (int)pNums.ActionType.Custom) && (action == lookupFieldAction.recId))
                        {
                            List<oDynamicParam> dynParamList = new List<oDynamicParam>();
                            oDynamicParam dynamicParam = new oDynamicParam();
                            dynamicParam.paramDisplayName = "surfaceFieldId";
                            dynamicParam.paramObject = match._recId;

                            dynParamList.Add(dynamicParam);

                            oDynamicParam dynamicParamSurfaceItem = new oDynamicParam();
                            dynamicParamSurfaceItem.paramDisplayName = "surfaceItemId";
                            dynamicParamSurfaceItem.paramObject = _surfaceItem.recId;

                            dynParamList.Add(dynamicParamSurfaceItem);


                            // A null or empty result leaves the box blank from the clearing step
                            // above.
                            DataTable lookupFieldValue = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", dynParamList, "pal_", false);

                            if ((lookupFieldValue != null) && lookupFieldValue.Rows.Count > 0)
                                textBox.Text = lookupFieldValue.Rows[0][0].ToString();

                            enabled = false;

                        }
                        else if (!IsClone || (IsClone && cloneable))
                            foreach (DataRow match_ in surfaceItemDataList.Where(match.MatchesTextRecord).ToList())
                            {
                                textBox.Text = match_["surfaceFieldValueChar"].ToString();
                                break;
                            }




                        // Under STUD-1 on the Profiles surface, an empty dean box is remembered so
                        // that the pick list pass, which runs after this one, can fill it from the
                        // school selected there. Moving the pick list pass before this one would
                        // leave deanTextBox null at that point.
                        if ((setup.code == "STUD-1") && (SurfaceApp.name == "Profiles") && fieldName.EndsWith("Dean") && (textBox.Text == ""))
                            deanTextBox = textBox;

                        // Under STUD-1 on DeviceManagement, fields whose names contain Profiles
                        // are locked.
                        if ((setup.code == "STUD-1") && (SurfaceApp.name == "DeviceManagement") && fieldName.Contains("Profiles"))
                            enabled = false;

                        textBox.Enabled = enabled;
                        // expandGroups stores parent ids wrapped in pipes, so a test for "|1|"
                        // cannot match a stored "|12|". A box with text marks its parent group as
                        // holding data.
                        if ((textBox.Text != "") && !expandGroups.Contains("|" + parentId.ToString() + "|"))
                            expandGroups = expandGroups + "|" + parentId.ToString() + "|";
                    }
                }

                //START BIND NUMBER BOX OVER WRITE ~ FIELDS POPULATED WITH ACTION VALUES

                //Populate the Number Boxes
                foreach (DataRow numboxes in mainFields.Where(numboxes => numboxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Number_Box)).ToList())
                {
                    // Number box pass, using the same enabled rule as the text boxes.
                    var matchInt = new IntegerFieldRow();

                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool cloneable = false;
                    bool.TryParse(numboxes["isControlled"].ToString(), out isControlled);
                    bool.TryParse(numboxes["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(numboxes["isCloneable"].ToString(), out cloneable);

                    bool enabled = isReadOnly || isControlled ? false : true;

                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            enabled = true;


                    matchInt._recId = int.Parse(numboxes["recId"].ToString());
                    int parentId = int.Parse(numboxes["parentId"].ToString());
                    string fieldName = numboxes["surfaceFieldName"].ToString();
                    string propDisplay = numboxes["surfaceFieldDisplay"].ToString();
                    string controlledValue = numboxes["controlledValue"].ToString();
                    int actionType = 0;
                    int.TryParse(numboxes["actionType"].ToString(), out actionType);

                    int action = 0;
                    int.TryParse(numboxes["action"].ToString(), out action);
                    int actionSource = 0;
                    int.TryParse(numboxes["actionSource"].ToString(), out actionSource);

                    string actionValue = numboxes["actionValue"].ToString();

                    TextBox textBox = (TextBox)pnlSurfaceForm.FindControl(fieldName);
                    if (textBox != null)
                    {
                        // A controlled box shows controlledValue plus one and is locked, so "4"
                        // displays 5 and a blank value displays 1. A stored number read later in
                        // this pass replaces it, except on a clone of a field that is not
                        // cloneable.
                        if (isControlled)
                        {
                            int intVal = 0;
                            int.TryParse(controlledValue, out intVal);
                            intVal = intVal + 1;
                            textBox.Enabled = false;
                            textBox.Text = intVal.ToString();
                        }
                        else
                            textBox.Text = "";

                        // Under STUD-1, three number fields are recognised by their display prefix
                        // and filled from stored procedures keyed on the surface id and
                        // SurfaceAppItemId. The first cell is floored, so 66.7 shows 66, and an
                        // empty or missing result leaves the box as set above. The box is locked
                        // only when SurfaceAppItemId is not zero.
                        if ((setup.code == "STUD-1") && (propDisplay.StartsWith("% of Subjects Failed")))
                        {
                            if (SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> dynParamList = new List<oDynamicParam>();
                                oDynamicParam dynamicParam = new oDynamicParam();
                                dynamicParam.paramDisplayName = "surfaceId";
                                dynamicParam.paramObject = _surfaceItem.surfaceId;

                                dynParamList.Add(dynamicParam);

                                oDynamicParam dynamicParamSurfaceItem = new oDynamicParam();
                                dynamicParamSurfaceItem.paramDisplayName = "surfaceItemId";
                                dynamicParamSurfaceItem.paramObject = SurfaceAppItemId;

                                dynParamList.Add(dynamicParamSurfaceItem);

                                DataTable percentageVal = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculatePercentageTertiarySubjectsFailed", dynParamList, "pal_", false);

                                if ((percentageVal != null) && (percentageVal.Rows.Count > 0) && (percentageVal.Rows[0][0].ToString() != ""))
                                {
                                    // Convert.ToDecimal parses the cell text with the current
                                    // culture.
                                    decimal percentage = Convert.ToDecimal(percentageVal.Rows[0][0].ToString());
                                    textBox.Text = Math.Floor(percentage).ToString();

                                }

                                enabled = false;
                            }
                        }
                        else if ((setup.code == "STUD-1") && (propDisplay.StartsWith("% of Subjects Passed")))
                        {
                            // Same pattern as the failed percentage, using the passed-subjects
                            // procedure.
                            if (SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> dynParamList = new List<oDynamicParam>();
                                oDynamicParam dynamicParam = new oDynamicParam();
                                dynamicParam.paramDisplayName = "surfaceId";
                                dynamicParam.paramObject = _surfaceItem.surfaceId;

                                dynParamList.Add(dynamicParam);

                                oDynamicParam dynamicParamSurfaceItem = new oDynamicParam();
                                dynamicParamSurfaceItem.paramDisplayName = "surfaceItemId";
                                dynamicParamSurfaceItem.paramObject = SurfaceAppItemId;

                                dynParamList.Add(dynamicParamSurfaceItem);

                                DataTable percentageVal = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculatePercentageTertiarySubjectsPassed", dynParamList, "pal_", false);

                                if ((percentageVal != null) && (percentageVal.Rows.Count > 0) && (percentageVal.Rows[0][0].ToString() != ""))
                                {
                                    decimal percentage = Convert.ToDecimal(percentageVal.Rows[0][0].ToString());
                                    textBox.Text = Math.Floor(percentage).ToString();

                                }

                                enabled = false;
                            }
                        }
                        else if ((setup.code == "STUD-1") && (propDisplay.StartsWith("Course Aggregate")))
                        {
                            // Same pattern again, for the course aggregate.
                            if (SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> dynParamList = new List<oDynamicParam>();
                                oDynamicParam dynamicParam = new oDynamicParam();
                                dynamicParam.paramDisplayName = "surfaceId";
                                dynamicParam.paramObject = _surfaceItem.surfaceId;

                                dynParamList.Add(dynamicParam);

                                oDynamicParam dynamicParamSurfaceItem = new oDynamicParam();
                                dynamicParamSurfaceItem.paramDisplayName = "surfaceItemId";
                                dynamicParamSurfaceItem.paramObject = SurfaceAppItemId;

                                dynParamList.Add(dynamicParamSurfaceItem);

                                DataTable courseAggregateVal = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculateTertiaryAggregate", dynParamList, "pal_", false);

                                if ((courseAggregateVal != null) && (courseAggregateVal.Rows.Count > 0) && (courseAggregateVal.Rows[0][0].ToString() != ""))
                                {
                                    decimal courseAggregate = Convert.ToDecimal(courseAggregateVal.Rows[0][0].ToString());
                                    textBox.Text = Math.Floor(courseAggregate).ToString();

                                }

                                enabled = false;
                            }
                        }
                        else
                            if (!IsClone || (IsClone && !isControlled) || (IsClone && isControlled && cloneable))
                            if ((actionType == (int)pNums.ActionType.Aggregation) && (action == sumAction.recId))
                            {
                                int intVal = 0;
                                if (int.TryParse(actionValue, out intVal))
                                {
                                    decimal data = xData.GetSurfaceAggregationSum(intVal, actionSource, _surfaceItem.recId, false);
                                    textBox.Text = Math.Floor(data).ToString();
                                }
                            }
                            else if ((actionType == (int)pNums.ActionType.Child) && (action == sumRateAction.recId))
                            {
                                decimal data = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, actionValue, false);
                                textBox.Text = Math.Floor(data).ToString();
                            }
                            else if ((actionType == (int)pNums.ActionType.Child) && (action == distinctionCountAction.recId))
                            {
                                decimal count = xData.GetSurfaceFieldAggregationDistinction(_surfaceItem.recId, actionValue, false);
                                textBox.Text = Math.Floor(count).ToString();
                            }
                            else if ((actionType == (int)pNums.ActionType.Child) && (action == failCountAction.recId))
                            {
                                decimal count = xData.GetSurfaceFieldAggregationFailed(_surfaceItem.recId, actionValue, false);
                                textBox.Text = Math.Floor(count).ToString();
                            }
                            else if ((actionType == (int)pNums.ActionType.Child) && (action == passedCountAction.recId))
                            {
                                decimal count = xData.GetSurfaceFieldAggregationPassed(_surfaceItem.recId, actionValue, false);
                                textBox.Text = Math.Floor(count).ToString();
                            }
                            else
                                foreach (DataRow match in surfaceItemDataList.Where(matchInt.MatchesNumberRecord).ToList())
                                {
                                    textBox.Text = match["surfaceFieldValueNum"].ToString();
                                    break;
                                }



                        // Every action-derived number box is locked, whatever the enabled rule
                        // says. Other boxes take the computed enabled flag, which the STUD-1
                        // branches may have cleared.
                        if (((actionType == (int)pNums.ActionType.Aggregation) && (action == sumAction.recId)) ||
                            ((actionType == (int)pNums.ActionType.Child) && (action == distinctionCountAction.recId)) ||
                            ((actionType == (int)pNums.ActionType.Child) && (action == failCountAction.recId)) ||
                            ((actionType == (int)pNums.ActionType.Child) && (action == passedCountAction.recId)) ||
                            ((actionType == (int)pNums.ActionType.Child) && (action == sumRateAction.recId)))
                            textBox.Enabled = false;
                        else
                            textBox.Enabled = enabled;

                        if ((textBox.Text != "") && !expandGroups.Contains("|" + parentId.ToString() + "|"))
                            expandGroups = expandGroups + "|" + parentId.ToString() + "|";

                    }
                }

                //START BIND DECIMAL BOX OVER WRITE ~ FIELDS POPULATED WITH ACTION VALUES

                //Populate the Decimal Boxes
                foreach (DataRow decboxes in mainFields.Where(decboxes => decboxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Decimal_Box)).ToList())
                {
                    // Decimal box pass. It uses the same enabled rule, but values are formatted
                    // with returnFormattedDecimal instead of being floored.
                    var matchDec = new DecimalFieldRow();

                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool cloneable = false;
                    bool.TryParse(decboxes["isControlled"].ToString(), out isControlled);
                    bool.TryParse(decboxes["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(decboxes["isCloneable"].ToString(), out cloneable);

                    bool enabled = isReadOnly || isControlled ? false : true;

                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            enabled = true;


                    matchDec._recId = int.Parse(decboxes["recId"].ToString());
                    int parentId = int.Parse(decboxes["parentId"].ToString());
                    string fieldName = decboxes["surfaceFieldName"].ToString();
                    string propDisplay = decboxes["surfaceFieldDisplay"].ToString();

                    int actionType = 0;
                    int.TryParse(decboxes["actionType"].ToString(), out actionType);

                    int action = 0;
                    int.TryParse(decboxes["action"].ToString(), out action);
                    int actionSource = 0;
                    int.TryParse(decboxes["actionSource"].ToString(), out actionSource);

                    string actionValue = decboxes["actionValue"].ToString();

                    TextBox textBox = (TextBox)pnlSurfaceForm.FindControl(fieldName);

                    if (textBox != null)
                    {
                        textBox.Text = "";
                        // Under STUD-1, the income portion field also passes an option taken from
                        // its display text: "Primary" when it contains that word, otherwise
                        // "Member" when that word is present, otherwise empty. Unlike the number
                        // procedures, the result cell goes to the formatter even when it is empty.
                        if ((setup.code == "STUD-1") && (propDisplay.StartsWith("Portion of Total Monthly Income")))
                        {
                            if (SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> dynParamList = new List<oDynamicParam>();
                                oDynamicParam dynamicParam = new oDynamicParam();
                                dynamicParam.paramDisplayName = "surfaceId";
                                dynamicParam.paramObject = _surfaceItem.surfaceId;

                                dynParamList.Add(dynamicParam);

                                oDynamicParam dynamicParamSurfaceItem = new oDynamicParam();
                                dynamicParamSurfaceItem.paramDisplayName = "surfaceItemId";
                                dynamicParamSurfaceItem.paramObject = SurfaceAppItemId;

                                dynParamList.Add(dynamicParamSurfaceItem);

                                oDynamicParam dynamicParamOption = new oDynamicParam();
                                dynamicParamOption.paramDisplayName = "option";
                                dynamicParamOption.paramObject = propDisplay.Contains("Primary") ? "Primary" : propDisplay.Contains("Member") ? "Member" : "";

                                dynParamList.Add(dynamicParamOption);

                                DataTable monthlyIncomeVal = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculatePortionOfTotalMonthlyIncome", dynParamList, "pal_", false);

                                if ((monthlyIncomeVal != null) && (monthlyIncomeVal.Rows.Count > 0))
                                {
                                    textBox.Text = utils.returnFormattedDecimal(monthlyIncomeVal.Rows[0][0].ToString(), false);
                                }

                                enabled = false;
                            }
                        }
                        else if ((actionType == (int)pNums.ActionType.Aggregation) && (action == sumAction.recId))
                        {
                            int intVal = 0;
                            if (int.TryParse(actionValue, out intVal))
                            {
                                decimal data = xData.GetSurfaceAggregationSum(intVal, actionSource, _surfaceItem.recId, false);
                                textBox.Text = utils.returnFormattedDecimal(Convert.ToString(data), false);
                            }
                        }
                        else if ((actionType == (int)pNums.ActionType.Child) && (action == sumRateAction.recId))
                        {
                            decimal data = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, actionValue, false);
                            textBox.Text = utils.returnFormattedDecimal(data.ToString(), false);
                        }
                        else if ((actionType == (int)pNums.ActionType.Child) && (action == diffAction.recId))
                        {
                            decimal data = xData.GetSurfaceFieldAggregationDiff(_surfaceItem.recId, actionValue, false);
                            textBox.Text = utils.returnFormattedDecimal(data.ToString(), false);
                        }
                        else if ((actionType == (int)pNums.ActionType.Child) && (action == sumRateAction.recId))
                        {
                            decimal data = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, actionValue, false);
                            textBox.Text = utils.returnFormattedDecimal(data.ToString(), false);
                        }
                        else if ((actionType == (int)pNums.ActionType.Child) && (action == diffAction.recId))
                        {
                            decimal data = xData.GetSurfaceFieldAggregationDiff(_surfaceItem.recId, actionValue, false);
                            textBox.Text = utils.returnFormattedDecimal(data.ToString(), false);
                        }
                        else if (!IsClone || (IsClone && cloneable))
                            foreach (DataRow dr in surfaceItemDataList.Where(matchDec.MatchesDecimalRecord).ToList())
                            {
                                textBox.Text = utils.returnFormattedDecimal(dr["surfaceFieldValueDecimal"].ToString(), false);
                                break;
                            }


                        // && binds tighter than ||, so the box is locked for an Aggregation sum or
                        // for any Child action type, whichever child action it is.
                        if ((actionType == (int)pNums.ActionType.Aggregation) && (action == sumAction.recId) || ((actionType == (int)pNums.ActionType.Child)))
                            textBox.Enabled = false;
                        else
                            textBox.Enabled = enabled;

                        if ((textBox.Text != "") && !expandGroups.Contains("|" + parentId.ToString() + "|"))
                            expandGroups = expandGroups + "|" + parentId.ToString() + "|";
                    }
                }

                //START BIND PICKLIST OVER WRITE ~ FIELDS POPULATED WITH ACTION VALUES

                //Populate the Picklist
                foreach (DataRow piclists in mainFields.Where(piclists => piclists.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Pick_List)).ToList())
                {
                    // Pick list pass. The list is bound to its source, then the stored value is
                    // selected, and an optional reason box is kept in step with the selected
                    // lookup.
                    var matchSource = new PicklistFieldRow();

                    bool isCustomSource = false;
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool cloneable = false;
                    bool.TryParse(piclists["isCustomSource"].ToString(), out isCustomSource);
                    bool.TryParse(piclists["isControlled"].ToString(), out isControlled);
                    bool.TryParse(piclists["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(piclists["isCloneable"].ToString(), out cloneable);

                    bool enabled = isReadOnly || isControlled ? false : true;

                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            enabled = true;


                    matchSource._recId = int.Parse(piclists["recId"].ToString());
                    int parentId = int.Parse(piclists["parentId"].ToString());
                    string fieldName = piclists["surfaceFieldName"].ToString();
                    string propDisplay = piclists["surfaceFieldDisplay"].ToString();
                    string relationalObjects = piclists["relationalObject"].ToString();
                    string relationalFields = piclists["relationalFields"].ToString();
                    string relationalValue = piclists["relationalValues"].ToString();
                    string relationalOrderBy = piclists["relationalOrderBy"].ToString(); ;
                    string relationalWhere = piclists["relationalWhere"].ToString();
                    int lookupCategory = 0;

                    int.TryParse(piclists["lookupCategory"].ToString(), out lookupCategory);

                    var dropDown = (DropDownList)pnlSurfaceForm.FindControl(fieldName);

                    // The optional reason box and its validator are found by the "reason" and
                    // "req" prefixes plus the field name; either may be absent.
                    var txtReason = (TextBox)pnlSurfaceForm.FindControl("reason" + fieldName);
                    var reqReason = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + fieldName);


                    if (txtReason != null)
                        txtReason.Text = "";

                    if ((dropDown != null) && !saveClicked)
                    {
                        // A custom source builds its own query. relationalValues is the value
                        // column, and the comma-separated relationalFields are joined into one
                        // Display column with spaces between them, so "FirstName,LastName" becomes
                        // "FirstName + ' ' + LastName". Optional WHERE and ORDER BY text is
                        // appended as it is, and a "select" item with value "0" heads the list.
                        if (isCustomSource)
                        {
                            if (relationalObjects != string.Empty)
                            {
                                string commaDelimitedFields = string.Empty;
                                string[] arrRelation = relationalFields.Split(char.Parse(","));
                                for (int cnt = 0; cnt < arrRelation.Length; cnt++)
                                {
                                    string val = arrRelation[cnt];
                                    if (commaDelimitedFields == string.Empty)
                                        commaDelimitedFields = val;
                                    else
                                        commaDelimitedFields = commaDelimitedFields + " + ' ' + " + val;
                                }

                                string query = "Select " + relationalValue + ", " + commaDelimitedFields + " AS Display FROM " + relationalObjects + " ";
                                if (relationalWhere != string.Empty)
                                    query = query + "WHERE " + relationalWhere + " ";

                                if (relationalOrderBy != string.Empty)
                                    query = query + "ORDER By " + relationalOrderBy + " ";


                                // The query runs through GetCustomTypedTable, and the list binds
                                // with Display as text and the relationalValues column as value.
                                DataTable source = xData.GetCustomTypedTable(query, false);

                                dropDown.DataSource = source;
                                dropDown.DataTextField = "Display";
                                dropDown.DataValueField = relationalValue;
                                dropDown.DataBind();

                                dropDown.Items.Insert(0, new ListItem("select", "0"));
                            }
                        }
                        else
                            dropDown.SelectedIndex = -1;

                        // Under STUD-1, email fields on DeviceManagement or Mentorship surfaces
                        // list profile email addresses from a procedure, using option "1" for
                        // DeviceManagement and "2" otherwise. The "Select" item is inserted even
                        // when the procedure returns nothing.
                        if ((setup.code == "STUD-1") && ((SurfaceApp.name == "DeviceManagement") || (SurfaceApp.name.StartsWith("Mentorship"))) && fieldName.EndsWith("Email"))
                        {
                            List<oDynamicParam> dynParamList = new List<oDynamicParam>();
                            oDynamicParam dynamicParam = new oDynamicParam();
                            dynamicParam.paramDisplayName = "option";
                            dynamicParam.paramObject = SurfaceApp.name == "DeviceManagement" ? "1" : "2";

                            dynParamList.Add(dynamicParam);

                            DataTable emails = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetProfileEmailAddresses", dynParamList, "pal_", false);

                            if (emails != null)
                            {
                                dropDown.DataSource = emails;
                                dropDown.DataValueField = "itemId";
                                dropDown.DataTextField = "Email";
                                dropDown.DataBind();
                            }

                            dropDown.Items.Insert(0, new ListItem("Select", "0"));
                        }
                        else if ((relationalObjects.Length > 0) && (relationalObjects != "0"))
                            if (relationalObjects == "oSurface")
                            {
                                int surfaceId = 0;
                                int.TryParse(piclists["relationalFields"].ToString(), out surfaceId);
                                DataTable source = xData.GetSurfaceModulePicklist(surfaceId, false);

                                dropDown.DataSource = source;
                                dropDown.DataTextField = "DataText";
                                dropDown.DataValueField = "DataValue";
                                dropDown.DataBind();

                                if (dropDown.Items.Count == 0)
                                {
                                    enabled = false;
                                    dropDown.Items.Insert(0, new ListItem("No available items", "0"));
                                }
                                else
                                    dropDown.Items.Insert(0, new ListItem("Select", "0"));
                            }
                            else
                            {
                                // Any other relational object name is resolved as a type in the
                                // assembly that holds oModule, and its module row names the value
                                // and display columns. With several module rows, the last one's
                                // settings are used, and binding happens once after the loop.
                                Type type = typeof(oModule).Assembly.GetType(relationalObjects);

                                foreach (DataRow row in xData.GetTypedByCriteriaSpecificTable("recId", typeof(oModule), "objectName", relationalObjects, "", "pal_", false).Rows)
                                {
                                    DataTable dataSource = xData.GetTypedByCriteriaSpecificTable("recId", type, "", "", "", "pal_", false);

                                    dropDown.DataSource = dataSource;
                                    dropDown.DataValueField = row["valueField"].ToString();
                                    dropDown.DataTextField = row["displayField"].ToString();
                                }

                                dropDown.DataBind();

                                if (dropDown.Items.Count == 0)
                                {
                                    enabled = false;
                                    dropDown.Items.Insert(0, new ListItem("No available items", "0"));
                                }
                                else
                                    dropDown.Items.Insert(0, new ListItem("Select", "0"));
                            }


                        if (!IsClone || (IsClone && cloneable))
                        {
                            // Stored values are matched only for items that are not clones, or for
                            // cloneable fields. Each branch below stops after the first row it
                            // handles.
                            var match = surfaceItemDataList.Where(matchSource.MatchesPicklistRecord);
                            if (match.Count() > 0)
                            {
                                foreach (DataRow dr in match.ToList())
                                {
                                    string recordValue = dr["surfaceFieldValueChar"].ToString();

                                    // Email lists hold the addresses as item text, so the stored
                                    // text is matched against item text.
                                    if (setup.code == "STUD-1")
                                        if ((SurfaceApp.name == "DeviceManagement") || (SurfaceApp.name.StartsWith("Mentorship")))
                                            if (fieldName.EndsWith("Email"))
                                            {
                                                if (dropDown.Items.FindByText(recordValue) != null)
                                                    dropDown.Items.FindByText(recordValue).Selected = true;
                                                break;
                                            }

                                    if ((relationalObjects.Length > 0) && (relationalObjects != "0"))
                                    {
                                        if (relationalObjects == "oSurface")
                                        {
                                            // oSurface lists store the display text, so selection
                                            // is by text rather than by value.
                                            if (dropDown.Items.FindByText(recordValue) != null)
                                            {
                                                dropDown.Items.FindByText(recordValue).Selected = true;

                                                //School dean lookup
                                                if (setup.code == "STUD-1" && SurfaceApp.name == "Profiles" && fieldName.EndsWith("School") && deanTextBox != null && recordValue != "")
                                                {
                                                    string schoolName = recordValue;

                                                    foreach (oSurface surf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "surface", "School Setup", "", "pal_", false))
                                                    {
                                                        DataTable dtChildSurface = xData.GetSurfaceQueryDataPaged(surf.recId, 0, 100, "", "", User.recId, 0, "", false, false);

                                                        DataColumn schoolColumn = null;
                                                        DataColumn deanColumn = null;

                                                        // If several columns end in School, or several end
                                                        // in Dean, the last of each is used.
                                                        foreach (DataColumn col in dtChildSurface.Columns)
                                                            if (col.ColumnName.EndsWith("School"))
                                                                schoolColumn = col;
                                                            else if (col.ColumnName.EndsWith("Dean"))
                                                                deanColumn = col;

                                                        if (schoolColumn != null && deanColumn != null)
                                                            foreach (DataRow schoolRow in dtChildSurface.Rows)
                                                            {
                                                                if (schoolRow[schoolColumn].ToString() == schoolName)
                                                                {
                                                                    deanTextBox.Text = schoolRow[deanColumn].ToString();
                                                                    break;
                                                                }
                                                            }

                                                    }
                                                }
                                            }

                                            break;
                                        }
                                        else
                                        {
                                            // Other relational lists select by stored value only
                                            // when an item with that value exists, so an unknown
                                            // value leaves the current selection.
                                            if (dropDown.Items.FindByValue(recordValue) != null)
                                                dropDown.SelectedValue = recordValue;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Lookup-based lists store the lookup recId in
                                        // surfaceFieldLookupID. A blank column parses to 0 and
                                        // selects nothing unless an item has the value 0.
                                        int surfaceFieldLookupID = 0;
                                        int.TryParse(dr["surfaceFieldLookupID"].ToString(), out surfaceFieldLookupID);

                                        if (dropDown.Items.FindByValue(surfaceFieldLookupID.ToString()) != null)
                                            dropDown.SelectedValue = surfaceFieldLookupID.ToString();

                                        // The reason box shows the stored text. It is visible only
                                        // when the lookup category has any lookup that wants a
                                        // reason. It is enabled, with the validator pointed at it,
                                        // only when the selected lookup itself wants a reason;
                                        // otherwise its text is cleared.
                                        if (txtReason != null)
                                        {
                                            txtReason.Text = recordValue;
                                            ArrayList wantsReason = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", lookupCategory + ",1", "", "pal_", false);
                                            if (wantsReason != null && wantsReason.Count > 0)
                                            {
                                                txtReason.Visible = true;
                                                txtReason.Enabled = false;
                                                foreach (oSurfaceLookup _lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", surfaceFieldLookupID.ToString(), "", "pal_", false))
                                                    if (_lookup.wantsReason)
                                                    {
                                                        txtReason.Enabled = true;
                                                        if (reqReason != null)
                                                            reqReason.ControlToValidate = txtReason.ID;
                                                    }
                                                    else
                                                    {
                                                        txtReason.Enabled = false;
                                                        txtReason.Text = "";
                                                    }
                                            }
                                            else
                                                txtReason.Visible = false;
                                        }
                                        break;
                                    }

                                }
                            }
                            else
                            {
                                // Without a stored row, the reason box stays disabled and is shown
                                // only when its category has a lookup that wants a reason.
                                if (txtReason != null)
                                {
                                    txtReason.Enabled = false;

                                    ArrayList wantsReason = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", lookupCategory + ",1", "", "pal_", false);
                                    if (wantsReason != null && wantsReason.Count > 0)
                                        txtReason.Visible = true;
                                    else
                                        txtReason.Visible = false;
                                }
                            }
                        }
                        else
                        {
                            // Clones of fields that are not cloneable get the same reason-box
                            // treatment as an item with no stored value.
                            if (txtReason != null)
                            {
                                txtReason.Enabled = false;
                                ArrayList wantsReason = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", lookupCategory + ",1", "", "pal_", false);
                                if (wantsReason != null && wantsReason.Count > 0)
                                    txtReason.Visible = true;
                                else
                                    txtReason.Visible = false;
                            }
                        }

                        // A disabled list also locks its reason box, whatever the lookup decided
                        // above.
                        dropDown.Enabled = enabled;
                        if (txtReason != null)
                            if (!dropDown.Enabled)
                                txtReason.Enabled = false;

                        // This field name triggers SetPatientType after its value is selected.
                        if (fieldName == "PatientType_PatientType_PatientType")
                            SetPatientType("PatientType_PatientType_PatientType");

                        // Only a real selection, one whose value is not "0", marks the parent
                        // group as holding data.
                        if ((dropDown.SelectedItem != null) && (dropDown.SelectedIndex != -1) && (dropDown.SelectedValue != "0") && !expandGroups.Contains("|" + parentId.ToString() + "|"))
                            expandGroups = expandGroups + "|" + parentId.ToString() + "|";

                        // Lists that post back get their toggle-view actions applied for the value
                        // just selected.
                        if (dropDown.AutoPostBack)
                            SetToggleViewActionVisibilityPicklist(dropDown);

                    }
                }

                //Populate the Multi Selects
                foreach (DataRow piclists in mainFields.Where(piclists => piclists.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.MultiSelect)).ToList())
                {
                    // Multi-select pass, bound like the relational pick lists but with no header
                    // item.
                    var matchSource = new MultiSelectFieldRow();

                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool cloneable = false;
                    bool.TryParse(piclists["isControlled"].ToString(), out isControlled);
                    bool.TryParse(piclists["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(piclists["isCloneable"].ToString(), out cloneable);

                    bool enabled = isReadOnly || isControlled ? false : true;

                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            enabled = true;


                    matchSource._recId = int.Parse(piclists["recId"].ToString());
                    int parentId = int.Parse(piclists["parentId"].ToString());
                    string fieldName = piclists["surfaceFieldName"].ToString();
                    string relationalObjects = piclists["relationalObject"].ToString();
                    int lookupCategory = 0;

                    int.TryParse(piclists["lookupCategory"].ToString(), out lookupCategory);

                    var listBox = (ListBox)pnlSurfaceForm.FindControl(fieldName);


                    if (listBox != null)
                    {
                        if ((relationalObjects.Length > 0) && (relationalObjects != "0"))
                        {
                            // Same type-name resolution as the pick lists. With several module
                            // rows, the last row's columns are used.
                            Type type = typeof(oModule).Assembly.GetType(relationalObjects);

                            foreach (DataRow row in xData.GetTypedByCriteriaSpecificTable("recId", typeof(oModule), "objectName", relationalObjects, "", "pal_", false).Rows)
                            {
                                DataTable dataSource = xData.GetTypedByCriteriaSpecificTable("recId", type, "", "", "", "pal_", false);

                                listBox.DataSource = dataSource;
                                listBox.DataValueField = row["valueField"].ToString();
                                listBox.DataTextField = row["displayField"].ToString();
                            }

                            listBox.DataBind();
                        }

                        // Selections are cleared before the stored values are applied.
                        listBox.ClearSelection();

                        var match = surfaceItemDataList.Where(matchSource.MatchesPicklistValue);

                        if (!IsClone || (IsClone && cloneable))
                        {
                            foreach (DataRow dr in match.ToList())
                            {
                                // Stored selections are comma-separated values: "3,7" selects the
                                // items with values 3 and 7, and values with no matching item are
                                // ignored. Every matching row is applied.
                                string matchVal = dr["surfaceFieldValueChar"].ToString();
                                string[] matchAll = matchVal.Split(',');

                                for (int cnt = 0; cnt < matchAll.Length; cnt++)
                                {
                                    string val = matchAll[cnt];

                                    // Each value selects at most one item, the first one whose
                                    // value is equal.
                                    foreach (ListItem _listItem in listBox.Items)
                                    {
                                        if (_listItem.Value == val)
                                        {
                                            _listItem.Selected = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        listBox.Enabled = enabled;

                        if ((listBox.GetSelectedIndices().Count() > 0) && !expandGroups.Contains("|" + parentId.ToString() + "|"))
                            expandGroups = expandGroups + "|" + parentId.ToString() + "|";
                    }

                }


                //Populate the DateBoxes
                foreach (DataRow dates in mainFields.Where(dates => dates.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Date)).ToList())
                {
                    // Date box pass.
                    var matchDate = new DateFieldRow();

                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool cloneable = false;
                    bool.TryParse(dates["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dates["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(dates["isCloneable"].ToString(), out cloneable);

                    bool enabled = isReadOnly || isControlled ? false : true;

                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            enabled = true;

                    matchDate._recId = int.Parse(dates["recId"].ToString());
                    int parentId = int.Parse(dates["parentId"].ToString());
                    string fieldName = dates["surfaceFieldName"].ToString();
                    // bool.Parse throws on a blank or non-boolean defaultToCurrent, which ends the
                    // run through the catch.
                    bool defaultValueToCurrent = bool.Parse(dates["defaultToCurrent"].ToString());
                    string defaultValue = dates["defaultValue"].ToString();
                    int dateType = 0;
                    int.TryParse(dates["surfaceDateTypeId"].ToString(), out dateType);

                    var textBox = (TextBox)pnlSurfaceForm.FindControl(fieldName);
                    if (textBox != null)
                    {
                        // The format follows surfaceDateTypeId, as in the label pass.
                        string format = "dd/MM/yyyy";
                        if (dateType == (int)pNums.DateType.Month_Year) format = "MMMM yyyy";
                        else if (dateType == (int)pNums.DateType.Year_Only) format = "yyyy";

                        // Before any stored value is applied, the box shows today's date in the
                        // field's format, the configured default text, or nothing.
                        if (defaultValueToCurrent)
                            textBox.Text = DateTime.Now.ToString(format);
                        else
                            if (defaultValue != "")
                            textBox.Text = defaultValue;
                        else
                            textBox.Text = "";



                        // A clone copies the stored date for any field that does not default to
                        // today, cloneable or not. A field that defaults to today copies only when
                        // cloneable; otherwise it keeps today's date.
                        if (!IsClone || (IsClone && !defaultValueToCurrent) || (IsClone && defaultValueToCurrent && cloneable))
                        {
                            foreach (DataRow match in surfaceItemDataList.Where(matchDate.MatchesPicklistItem).ToList())
                            {
                                if (match["surfaceFieldValueDate"].ToString() != "")
                                {
                                    // The stored date is parsed with the current culture and
                                    // reformatted for display. A stored value equal to 1900/01/01
                                    // blanks the box.
                                    textBox.Text = DateTime.Parse(match["surfaceFieldValueDate"].ToString()).ToString(format);
                                    if (DateTime.Parse(match["surfaceFieldValueDate"].ToString()) == DateTime.Parse("1900/01/01"))
                                        textBox.Text = "";
                                }

                                // Only some dates expand the group: a value equal to today, or to
                                // the item's creation date in this format, or to 1900/01/01 does
                                // not. A field that merely defaulted to today therefore leaves its
                                // group collapsed.
                                if (textBox.Text != "")
                                    if (textBox.Text != DateTime.Now.ToString(format))
                                        if (textBox.Text != _surfaceItem.dateCreated.ToString(format))
                                            if (match["surfaceFieldValueDate"].ToString() != "" && DateTime.Parse(match["surfaceFieldValueDate"].ToString()) != DateTime.Parse("1900/01/01"))
                                                if (!expandGroups.Contains("|" + parentId.ToString() + "|"))
                                                    expandGroups = expandGroups + "|" + parentId.ToString() + "|";
                            }
                        }

                        textBox.Enabled = enabled;
                    }
                }

                //Populate the Boxes
                foreach (DataRow boxes in mainFields.Where(boxes => boxes.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Bool)).ToList())
                {
                    var matchCheckbox = new CheckBoxFieldRow();

                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool cloneable = false;
                    bool.TryParse(boxes["isControlled"].ToString(), out isControlled);
                    bool.TryParse(boxes["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(boxes["isCloneable"].ToString(), out cloneable);

                    bool enabled = isReadOnly || isControlled ? false : true;

                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            enabled = true;

                    matchCheckbox._recId = int.Parse(boxes["recId"].ToString());
                    int parentId = int.Parse(boxes["parentId"].ToString());
                    string fieldName = boxes["surfaceFieldName"].ToString();


                    var checkbox = (CheckBox)pnlSurfaceForm.FindControl(fieldName);
                    if (checkbox != null)
                    {
                        // Checkboxes start unchecked. The first stored row sets them, and a blank
                        // boolean column leaves them unchecked.
                        checkbox.Checked = false;

                        if (!IsClone || (IsClone && cloneable))
                        {
                            foreach (DataRow match in surfaceItemDataList.Where(matchCheckbox.MatchesCheckboxRecord).ToList())
                            {
                                if (match["surfaceFieldValueBool"].ToString() != "")
                                    checkbox.Checked = bool.Parse(match["surfaceFieldValueBool"].ToString());
                                break;
                            }
                        }

                        checkbox.Enabled = enabled;

                        if (checkbox.Checked && !expandGroups.Contains("|" + parentId.ToString() + "|"))
                            expandGroups = expandGroups + "|" + parentId.ToString() + "|";
                    }
                }

                //Populate the Radio List
                foreach (DataRow radios in mainFields.Where(radios => radios.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Radio_Button_List)).ToList())
                {
                    // Radio list pass. As with pick lists, a custom source builds its own query,
                    // but no header item is added.
                    var matchRadio = new RadioFieldRow();

                    bool isCustomSource = false;
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool cloneable = false;

                    bool.TryParse(radios["isCustomSource"].ToString(), out isCustomSource);
                    bool.TryParse(radios["isControlled"].ToString(), out isControlled);
                    bool.TryParse(radios["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(radios["required"].ToString(), out required);
                    bool.TryParse(radios["isCloneable"].ToString(), out cloneable);

                    bool enabled = isReadOnly || isControlled ? false : true;

                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            enabled = true;

                    matchRadio._recId = int.Parse(radios["recId"].ToString());
                    int parentId = int.Parse(radios["parentId"].ToString());
                    string fieldName = radios["surfaceFieldName"].ToString();
                    string relationalObject = radios["relationalObject"].ToString();
                    string relationalFields = radios["relationalFields"].ToString();
                    string relationalValue = radios["relationalValues"].ToString();
                    string relationalOrderBy = radios["relationalOrderBy"].ToString(); ;
                    string relationalWhere = radios["relationalWhere"].ToString();
                    int lookupCategory = 0;

                    int.TryParse(radios["lookupCategory"].ToString(), out lookupCategory);

                    var list = (RadioButtonList)pnlSurfaceForm.FindControl(fieldName);
                    var txtReason = (TextBox)pnlSurfaceForm.FindControl("reason" + fieldName);
                    var reqReason = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + fieldName);

                    if (list != null)
                    {
                        if (isCustomSource)
                        {
                            if (relationalObject != string.Empty)
                            {
                                string commaDelimitedFields = string.Empty;
                                string[] arrRelation = relationalFields.Split(char.Parse(","));
                                for (int cnt = 0; cnt < arrRelation.Length; cnt++)
                                {
                                    string val = arrRelation[cnt];
                                    if (commaDelimitedFields == string.Empty)
                                        commaDelimitedFields = val;
                                    else
                                        commaDelimitedFields = commaDelimitedFields + " + ' ' + " + val;
                                }

                                string query = "Select " + relationalValue + ", " + commaDelimitedFields + " AS Display FROM " + relationalObject + " ";
                                if (relationalWhere != string.Empty)
                                    query = query + "WHERE " + relationalWhere + " ";

                                if (relationalOrderBy != string.Empty)
                                    query = query + "ORDER By " + relationalOrderBy + " ";

                                DataTable source = xData.GetCustomTypedTable(query, false);

                                list.DataSource = source;
                                list.DataTextField = "Display";
                                list.DataValueField = relationalValue;
                                list.DataBind();
                            }
                        }
                        else
                        {
                            // Lists that are not custom-sourced start unselected. Their reason box
                            // is cleared and disabled, and shown only if the category has a lookup
                            // that wants a reason.
                            list.SelectedIndex = -1;
                            if (txtReason != null)
                            {
                                txtReason.Text = "";
                                txtReason.Enabled = false;

                                ArrayList wantsReason = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", lookupCategory + ",1", "", "pal_", false);
                                if (wantsReason != null && wantsReason.Count > 0)
                                    txtReason.Visible = true;
                                else
                                    txtReason.Visible = false;
                            }
                        }


                        if (!IsClone || (IsClone && cloneable))
                        {
                            var match = surfaceItemDataList.Where(matchRadio.MatchesRadioRecord);
                            if (match.Count() > 0)
                            {
                                foreach (DataRow dr in match.ToList())
                                {
                                    var recordValue = dr["surfaceFieldValueChar"].ToString();
                                    var surfaceFieldLookupID = 0;
                                    int.TryParse(dr["surfaceFieldLookupID"].ToString(), out surfaceFieldLookupID);

                                    // Custom sources store the value column text, while lookup
                                    // lists store the lookup recId.
                                    if (isCustomSource)
                                    {
                                        if (list.Items.FindByValue(recordValue) != null)
                                            list.SelectedValue = recordValue;
                                    }
                                    else
                                        if (list.Items.FindByValue(surfaceFieldLookupID.ToString()) != null)
                                        list.SelectedValue = surfaceFieldLookupID.ToString();


                                    // This radio shows the injury-on-duty employer section on
                                    // "Yes" and the medical aid section otherwise, then refreshes
                                    // both update panels. With no matching item, the employer
                                    // section is hidden and the medical aid section is shown.
                                    if (list.ID == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryOnDuty")
                                    {
                                        Control divfPatientInformation_EmployerDetailsInjuryonDuty = pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty");
                                        if (divfPatientInformation_EmployerDetailsInjuryonDuty != null)
                                            divfPatientInformation_EmployerDetailsInjuryonDuty.Visible = list.SelectedItem != null && list.SelectedItem.Text == "Yes";
                                        Control divfPatientInformation_MedicalAidIfapplicable = pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable");
                                        if (divfPatientInformation_MedicalAidIfapplicable != null)
                                            divfPatientInformation_MedicalAidIfapplicable.Visible = list.SelectedItem == null || list.SelectedItem.Text != "Yes";

                                        UpdatePanel upfPatientInformation_EmployerDetailsInjuryonDuty = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty");
                                        if (upfPatientInformation_EmployerDetailsInjuryonDuty != null)
                                            upfPatientInformation_EmployerDetailsInjuryonDuty.Update();
                                        UpdatePanel upfPatientInformation_MedicalAidIfapplicable = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable");
                                        if (upfPatientInformation_MedicalAidIfapplicable != null)
                                            upfPatientInformation_MedicalAidIfapplicable.Update();
                                    }

                                    // The reason box follows the selected lookup: the lookup's own
                                    // category decides visibility, and its wantsReason flag
                                    // enables the box. The validator is enabled only when the
                                    // field is required. The box keeps the stored text either way.
                                    if (txtReason != null)
                                    {
                                        txtReason.Text = "";

                                        txtReason.Text = recordValue;
                                        foreach (oSurfaceLookup _lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", surfaceFieldLookupID.ToString(), "", "pal_", false))
                                        {
                                            ArrayList wantsReason = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", _lookup.categoryId + ",1", "", "pal_", false);
                                            if (wantsReason != null && wantsReason.Count > 0)
                                            {
                                                txtReason.Visible = true;
                                                if (_lookup.wantsReason)
                                                {
                                                    txtReason.Enabled = true;
                                                    if (reqReason != null)
                                                        if (required)
                                                        {
                                                            reqReason.ControlToValidate = txtReason.ID;
                                                            reqReason.Enabled = true;
                                                        }
                                                        else
                                                            reqReason.Enabled = false;
                                                }
                                                else
                                                    txtReason.Enabled = false;
                                            }
                                            else
                                                txtReason.Visible = false;
                                        }
                                    } //End if reason available

                                }

                            }
                            else
                            {

                                if (list.ID == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryOnDuty")
                                {
                                    Control divfPatientInformation_EmployerDetailsInjuryonDuty = pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty");
                                    if (divfPatientInformation_EmployerDetailsInjuryonDuty != null)
                                        divfPatientInformation_EmployerDetailsInjuryonDuty.Visible = false;
                                    Control divfPatientInformation_MedicalAidIfapplicable = pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable");
                                    if (divfPatientInformation_MedicalAidIfapplicable != null)
                                        divfPatientInformation_MedicalAidIfapplicable.Visible = true;

                                    UpdatePanel upfPatientInformation_EmployerDetailsInjuryonDuty = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty");
                                    if (upfPatientInformation_EmployerDetailsInjuryonDuty != null)
                                        upfPatientInformation_EmployerDetailsInjuryonDuty.Update();
                                    UpdatePanel upfPatientInformation_MedicalAidIfapplicable = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable");
                                    if (upfPatientInformation_MedicalAidIfapplicable != null)
                                        upfPatientInformation_MedicalAidIfapplicable.Update();
                                }

                            }

                        }

                        // Toggle-view actions run before Enabled is set, using the selection
                        // applied above.
                        if (list.AutoPostBack)
                            SetToggleViewActionVisibilityRadioButtonList(list);

                        list.Enabled = enabled;

                        if (txtReason != null)
                            if (!list.Enabled)
                                txtReason.Enabled = false;

                        if ((list.SelectedItem != null) && !expandGroups.Contains("|" + parentId.ToString() + "|"))
                            expandGroups = expandGroups + "|" + parentId.ToString() + "|";
                    }
                }

                //Populate the Captcha Images
                foreach (DataRow captions in mainFields.Where(captions => captions.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Memo)).ToList())
                {
                    // Handles Memo fields. There is no break, so unlike most passes the last
                    // matching stored row sets the text.
                    var matchCaption = new CaptionRecordFilter();

                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;

                    bool.TryParse(captions["isControlled"].ToString(), out isControlled);
                    bool.TryParse(captions["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(captions["required"].ToString(), out required);

                    bool enabled = isReadOnly || isControlled ? false : true;

                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            enabled = true;

                    matchCaption._recId = int.Parse(captions["recId"].ToString());
                    int parentId = int.Parse(captions["parentId"].ToString());
                    string fieldName = captions["surfaceFieldName"].ToString();

                    var textBox = (TextBox)pnlSurfaceForm.FindControl(fieldName);

                    if (textBox != null)
                    {
                        textBox.Text = "";

                        var match = surfaceItemDataList.Where(matchCaption.MatchesCaptionRecord);
                        if (match.Count() > 0)
                        {
                            foreach (DataRow dr in match.ToList())
                            {
                                textBox.Text = dr["surfaceFieldValueChar"].ToString();
                            }
                        }

                        textBox.Enabled = enabled;
                        if ((textBox.Text != "") && !expandGroups.Contains("|" + parentId.ToString() + "|"))
                            expandGroups = expandGroups + "|" + parentId.ToString() + "|";
                    }
                }

                //Populate the Custom Text Fields
                foreach (DataRow customFields in mainFields.Where(customFields => customFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Text_Custom)).ToList())
                {
                    // Custom text pass. actionMatch carries both the field's recId and its
                    // actionSource, which the lookup and aggregation paths use.
                    var actionMatch = new ActionFieldFilter();

                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool cloneable = false;
                    bool.TryParse(customFields["isControlled"].ToString(), out isControlled);
                    bool.TryParse(customFields["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(customFields["required"].ToString(), out required);
                    bool.TryParse(customFields["isCloneable"].ToString(), out cloneable);

                    bool enabled = isReadOnly || isControlled ? false : true;

                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            enabled = true;

                    actionMatch._recId = int.Parse(customFields["recId"].ToString());
                    int parentId = int.Parse(customFields["parentId"].ToString());
                    // This is the field row's own surface id, used to find the Age source date.
                    int surfaceId = int.Parse(customFields["surfaceId"].ToString());
                    string fieldName = customFields["surfaceFieldName"].ToString();

                    int actionType = 0;
                    int.TryParse(customFields["actionType"].ToString(), out actionType);

                    int action = 0;
                    int.TryParse(customFields["action"].ToString(), out action);

                    actionMatch._actionSource = 0;
                    int.TryParse(customFields["actionSource"].ToString(), out actionMatch._actionSource);

                    string actionValue = customFields["actionValue"].ToString();

                    TextBox textBox = (TextBox)pnlSurfaceForm.FindControl(fieldName);
                    if (textBox != null)
                    {
                        textBox.Text = "";

                        // A lookup action reads the stored value of the actionSource field from
                        // this item, choosing the column by that field's type as in the label
                        // pass. CalculateLookup gets this field's row and the last value that
                        // parsed. If nothing parses, the box stays empty.
                        if ((actionType == (int)pNums.ActionType.Custom) && (action == lookupAction.recId))
                        {
                            decimal parsedData = 0;
                            bool successParse = false;

                            foreach (DataRow sourceRow in mainFields.Where(actionMatch.MatchesActionSourceRecord).ToList())
                            {
                                var aggregateRow = new AggregateFieldRow();
                                aggregateRow._srcRecId = int.Parse(sourceRow["recId"].ToString());
                                int dataType = int.Parse(sourceRow["surfaceFieldTypeId"].ToString());

                                var sourceData = surfaceItemDataList.Where(aggregateRow.MatchesSourceFieldRecord);
                                if (sourceData.Count() > 0)
                                {
                                    foreach (DataRow dataRow in sourceData.ToList())
                                    {
                                        int dataValueInt = 0;
                                        int.TryParse(dataRow["surfaceFieldValueNum"].ToString(), out dataValueInt);
                                        decimal dataValueDec = 0;
                                        decimal.TryParse(dataRow["surfaceFieldValueDecimal"].ToString(), out dataValueDec);
                                        string dataValue = dataRow["surfaceFieldValueChar"].ToString();

                                        if (dataType.Equals((int)pNums.FieldType.Number_Box))
                                            successParse = decimal.TryParse(dataValueInt.ToString(), out parsedData);
                                        else if (dataType.Equals((int)pNums.FieldType.Decimal_Box))
                                        {
                                            successParse = true;
                                            parsedData = dataValueDec;
                                        }
                                        else
                                            successParse = decimal.TryParse(dataValue, out parsedData);
                                    }
                                }
                            }

                            //Perform the calculation
                            if (successParse)
                                textBox.Text = CalculateLookup(customFields, parsedData);
                        }
                        else if ((actionType == (int)pNums.ActionType.Aggregation) && (action == sumAction.recId))
                        {
                            int unqId = 0;
                            // A non-numeric actionValue leaves the box empty. Otherwise the sum
                            // uses the actionSource held by actionMatch.
                            if (int.TryParse(actionValue, out unqId))
                            {
                                decimal data = xData.GetSurfaceAggregationSum(unqId, actionMatch._actionSource, _surfaceItem.recId, false);
                                textBox.Text = utils.returnFormattedDecimal(data.ToString(), false);
                            }
                        }
                        else if (!IsClone || (IsClone && cloneable))
                        {
                            var fieldData = surfaceItemDataList.Where(actionMatch.MatchesActionFieldRecord);
                            if (fieldData.Count() > 0)
                            {
                                foreach (DataRow dataRow in fieldData.ToList())
                                {
                                    string dataValue = dataRow["surfaceFieldValueChar"].ToString();
                                    decimal dataValueDec = 0;
                                    decimal.TryParse(dataRow["surfaceFieldValueDecimal"].ToString(), out dataValueDec);
                                    int dataItemId = int.Parse(dataRow["surfaceItemId"].ToString());

                                    // Divide results are stored as text and shown as they are.
                                    if ((actionType == (int)pNums.ActionType.Custom) && (action == divideAction.recId))
                                        textBox.Text = dataValue;
                                    else
                                    {
                                        // Any other custom action skips the generic display below
                                        // through continue. Only an action named "Age" writes a
                                        // value, the whole years between the actionSource date on
                                        // the same item and now. Any other such action shows
                                        // nothing from its stored row.
                                        if ((actionType == (int)pNums.ActionType.Custom) && (action != divideAction.recId))
                                        {
                                            foreach (oSurfaceAction actionItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", action.ToString(), "", "pal_", false))
                                            {
                                                if (actionItem.action != "Age")
                                                    break;

                                                DateTime? dateSource = null;

                                                foreach (oSurfaceFieldData source in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", surfaceId + "," + dataItemId + "," + actionMatch._actionSource, "", "pal_", false))
                                                {
                                                    dateSource = source.surfaceFieldValueDate;
                                                    break;
                                                }

                                                if (!dateSource.HasValue)
                                                    break;

                                                textBox.Text = utils.FormatAge(Convert.ToDateTime(dateSource), DateTime.Now).years.ToString();
                                                textBox.Enabled = false;
                                                break;
                                            }
                                            continue;
                                        }

                                        // Plain fields show the decimal column when it is not
                                        // zero, and the text column then overrides it when
                                        // present. A decimal of 12.5 with empty text shows the
                                        // formatted 12.5, while any stored text wins.
                                        if (dataValueDec != decimal.Zero)
                                            textBox.Text = utils.returnFormattedDecimal(Convert.ToString(dataValueDec), false);

                                        if (dataValue != string.Empty)
                                            textBox.Text = dataValue;
                                    }
                                }
                            }
                        }

                        // Item_Code fields that are still empty ask a procedure for the next code
                        // of the session user, or of user 0 when there is no session. A returned
                        // "-1" or an empty result leaves the box blank.
                        if ((actionType == (int)pNums.ActionType.Item_Code) && (textBox.Text == ""))
                        {
                            int userId = 0;
                            if (framework_library.utils.verifySession("user"))
                                userId = ((oUser)Session["user"]).recId;

                            List<oDynamicParam> dynParamList = new List<oDynamicParam>();
                            oDynamicParam dynamicParam = new oDynamicParam();
                            dynamicParam.paramDisplayName = "userId";
                            dynamicParam.paramObject = userId;

                            dynParamList.Add(dynamicParam);

                            DataTable itemCode = xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId", dynParamList, "pal_", false);

                            if (itemCode.Rows.Count > 0)
                            {
                                textBox.Text = itemCode.Rows[0].Field<string>(0);
                                if (textBox.Text == "-1")
                                    textBox.Text = "";
                            }
                            else
                                textBox.Text = "";
                        }

                        // Any Child action type replaces whatever was set above with a child
                        // aggregation sum over the current item. This step has to stay after the
                        // other value steps for that reason.
                        if (actionType == (int)pNums.ActionType.Child)
                        {
                            decimal data = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, actionValue, false);
                            textBox.Text = utils.returnFormattedDecimal(data.ToString(), false);
                        }

                        // Divide, lookup, Aggregation sum and every Child action produce computed
                        // values, so those boxes are locked; the others take the enabled rule.
                        if (((actionType == (int)pNums.ActionType.Custom) && ((action == divideAction.recId) || (action == lookupAction.recId))) ||
                            ((actionType == (int)pNums.ActionType.Aggregation) && (action == sumAction.recId)) ||
                            (actionType == (int)pNums.ActionType.Child))
                            textBox.Enabled = false;
                        else
                            textBox.Enabled = enabled;

                        if ((textBox.Text != "") && !expandGroups.Contains("|" + parentId.ToString() + "|"))
                            expandGroups = expandGroups + "|" + parentId.ToString() + "|";
                    }
                }

                //Populate the Addresses
                foreach (DataRow addresses in mainFields.Where(addresses => addresses.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Address)).ToList())
                {
                    // Address pass. An address is rendered as numbered line controls named by the
                    // field name plus 1, 2, 3 and so on.
                    var addressMatch = new AddressFieldRow();

                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool cloneable = false;
                    bool.TryParse(addresses["isControlled"].ToString(), out isControlled);
                    bool.TryParse(addresses["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(addresses["required"].ToString(), out required);
                    bool.TryParse(addresses["isCloneable"].ToString(), out cloneable);

                    bool enabled = isReadOnly || isControlled ? false : true;

                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            enabled = true;

                    addressMatch._recId = int.Parse(addresses["recId"].ToString());
                    int parentId = int.Parse(addresses["parentId"].ToString());
                    string fieldName = addresses["surfaceFieldName"].ToString();

                    //Clear the address lines
                    bool lineFound = false;
                    int linePart = 0;
                    do
                    {
                        lineFound = false;
                        linePart++;

                        if ((linePart == 2) && (setup.code == "STUD-1"))
                        {
                            DropDownList suburbs = (DropDownList)pnlSurfaceForm.FindControl(fieldName + linePart + "dd");
                            if (suburbs != null)
                            {
                                lineFound = true;
                                suburbs.DataSource = SuburbTable;
                                suburbs.DataValueField = "display";
                                suburbs.DataTextField = "display";
                                suburbs.DataBind();
                                suburbs.Items.Insert(0, new ListItem("Select", "0"));
                                suburbs.SelectedIndex = 0;
                            }
                        }
                        else
                        {
                            TextBox addressLine = (TextBox)pnlSurfaceForm.FindControl(fieldName + linePart);
                            if (addressLine != null)
                            {
                                addressLine.Text = "";
                                lineFound = true;
                                if ((linePart == 4) && (setup.code == "STUD-1"))
                                {
                                    addressLine.Text = "Western Cape";
                                    addressLine.Enabled = false;
                                }
                            }
                        }
                    } while (lineFound && linePart < 50);

                    if (!IsClone || (IsClone && cloneable))
                    {
                        var match = surfaceItemDataList.Where(addressMatch.MatchesAddressRecord);
                        if (match.Count() > 0)
                        {
                            foreach (DataRow dr in match.ToList())
                            {
                                string addressValue = dr["surfaceFieldValueChar"].ToString();
                                int part = 0;
                                string[] arrAddress = addressValue.Split(new string[] { "~|~" }, StringSplitOptions.None);

                                for (int cnt = 0; cnt < arrAddress.Length; cnt++)
                                {
                                    string val = arrAddress[cnt];
                                    part++;

                                    if ((part == 2) && (setup.code == "STUD-1"))
                                    {
                                        DropDownList suburbs = (DropDownList)pnlSurfaceForm.FindControl(fieldName + part + "dd");
                                        if (suburbs != null)
                                        {
                                            // Under STUD-1, the suburb list for part 2 is rebuilt
                                            // from SuburbTable and headed by "Select". The text
                                            // after the stored prefix selects a suburb only when
                                            // it is listed, and the line number is not checked for
                                            // this part.
                                            suburbs.Items.Clear();
                                            if (SuburbTable.Rows.Count > 0)
                                            {
                                                suburbs.DataSource = SuburbTable;
                                                suburbs.DataValueField = "display";
                                                suburbs.DataTextField = "display";
                                                suburbs.DataBind();
                                            }

                                            suburbs.Items.Insert(0, new ListItem("Select", "0"));
                                            suburbs.SelectedIndex = 0;

                                            if ((val != string.Empty) && (suburbs.Items.FindByValue(val.Substring(3)) != null))
                                                suburbs.SelectedValue = val.Substring(3);
                                        }
                                    }
                                    else
                                    {
                                        TextBox addressLine = (TextBox)pnlSurfaceForm.FindControl(fieldName + part);
                                        if ((addressLine != null) && (val != string.Empty) && (val.Substring(1, 1) == part.ToString()))
                                        {
                                            addressLine.Enabled = enabled;
                                            addressLine.Text = val.Substring(3);

                                            if ((part == 4) && (setup.code == "STUD-1"))
                                            {
                                                addressLine.Text = "Western Cape";
                                                addressLine.Enabled = false;
                                            }

                                            if ((addressLine.Text != "") && !expandGroups.Contains("|" + parentId.ToString() + "|"))
                                                expandGroups = expandGroups + "|" + parentId.ToString() + "|";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //Populate the Checkbox Lists
                foreach (DataRow checkLists in mainFields.Where(checkLists => checkLists.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.CheckBoxList)).ToList())
                {
                    // Checkbox list pass, with two renderings chosen by alternateView.
                    var checkMatch = new CharValueFilter();

                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool cloneable = false;
                    bool.TryParse(checkLists["isControlled"].ToString(), out isControlled);
                    bool.TryParse(checkLists["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(checkLists["required"].ToString(), out required);
                    bool.TryParse(checkLists["isCloneable"].ToString(), out cloneable);

                    bool alternateView = false;
                    bool.TryParse(checkLists["alternateView"].ToString(), out alternateView);

                    bool enabled = isReadOnly || isControlled ? false : true;

                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            enabled = true;

                    checkMatch._recId = int.Parse(checkLists["recId"].ToString());
                    int parentId = int.Parse(checkLists["parentId"].ToString());
                    string fieldName = checkLists["surfaceFieldName"].ToString();

                    // alternateView uses a CheckBoxList. Stored values are separated by "~|~",
                    // each optionally followed by "~R~" and a reason. Items whose value matches
                    // the part before "~R~" are checked, and the reason is ignored here.
                    if (alternateView)
                    {
                        CheckBoxList checkBoxList = (CheckBoxList)pnlSurfaceForm.FindControl(fieldName);
                        if (checkBoxList != null)
                        {
                            checkBoxList.SelectedIndex = -1;

                            if (!IsClone || (IsClone && cloneable))
                            {
                                var match = surfaceItemDataList.Where(checkMatch.MatchesCharValue);
                                if (match.Count() > 0)
                                {
                                    foreach (DataRow dr in match.ToList())
                                    {
                                        string[] arrValues = dr["surfaceFieldValueChar"].ToString().Split(new string[] { "~|~" }, StringSplitOptions.None);

                                        for (int cnt = 0; cnt < arrValues.Length; cnt++)
                                        {
                                            string strParseValue = arrValues[cnt];
                                            string val = "";

                                            if (strParseValue.IndexOf("~R~") >= 0)
                                                val = strParseValue.Substring(0, strParseValue.IndexOf("~R~"));
                                            else
                                                val = strParseValue;

                                            if (checkBoxList.Items.FindByValue(val) != null)
                                                checkBoxList.Items.FindByValue(val).Selected = true;
                                        }
                                    }
                                }
                            }

                            checkBoxList.Enabled = enabled;

                            if ((checkBoxList.Items.GetSelectedItems().Count() > 0) && !expandGroups.Contains("|" + parentId.ToString() + "|"))
                                expandGroups = expandGroups + "|" + parentId.ToString() + "|";
                        }
                    }
                    else
                    {
                        // Otherwise the field is a panel of rows. Each row is led by a CheckBox
                        // and may have a reason box whose id is the checkbox id plus "Text".
                        Panel checkPanel = (Panel)pnlSurfaceForm.FindControl(fieldName);
                        if (checkPanel != null)
                        {
                            //Clear the checkboxes and their reasons
                            foreach (Control checkRow in checkPanel.Controls)
                            {
                                if (checkRow != null && checkRow.Controls.Count > 0)
                                {
                                    Control firstControl = checkRow.Controls[0];
                                    if (firstControl.GetType() == typeof(CheckBox))
                                    {
                                        CheckBox checkBox = (CheckBox)firstControl;
                                        checkBox.Checked = false;

                                        TextBox reasonText = (TextBox)checkRow.FindControl(checkBox.ID + "Text");
                                        if (reasonText != null)
                                        {
                                            reasonText.Text = "";
                                            reasonText.Enabled = false;
                                        }
                                    }
                                }
                            }

                            if (!IsClone || (IsClone && cloneable))
                            {
                                // Each stored part "value~R~reason" checks the checkbox named
                                // fieldName_value, then fills and enables its reason box.
                                // "4~R~late~|~7" checks _4 with the reason "late" and checks _7
                                // with an empty reason. Every checked box marks the parent group.
                                var match = surfaceItemDataList.Where(checkMatch.MatchesCharValueAlternate);
                                if (match.Count() > 0)
                                {
                                    foreach (DataRow dr in match.ToList())
                                    {
                                        string[] arrValues = dr["surfaceFieldValueChar"].ToString().Split(new string[] { "~|~" }, StringSplitOptions.None);

                                        for (int cnt = 0; cnt < arrValues.Length; cnt++)
                                        {
                                            string strParseValue = arrValues[cnt];
                                            string val = "";
                                            string reason = "";

                                            if (strParseValue.IndexOf("~R~") >= 0)
                                            {
                                                val = strParseValue.Substring(0, strParseValue.IndexOf("~R~"));
                                                reason = strParseValue.Substring(strParseValue.IndexOf("~R~") + 3);
                                            }
                                            else
                                                val = strParseValue;

                                            foreach (Control checkRow in checkPanel.Controls)
                                            {
                                                // The checkbox id must be exactly fieldName_value,
                                                // so values with no such checkbox check nothing.
                                                CheckBox checkBox = (CheckBox)checkRow.FindControl(fieldName + "_" + val);
                                                if (checkBox != null)
                                                {
                                                    checkBox.Checked = true;

                                                    TextBox reasonText = (TextBox)checkBox.Parent.FindControl(checkBox.ID + "Text");
                                                    if (reasonText != null)
                                                    {
                                                        reasonText.Text = reason;
                                                        reasonText.Enabled = true;
                                                    }

                                                    if (!expandGroups.Contains("|" + parentId.ToString() + "|"))
                                                        expandGroups = expandGroups + "|" + parentId.ToString() + "|";
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            foreach (Control checkControl in checkPanel.Controls)
                            {
                                // A row may be the CheckBox itself or a container led by one. The
                                // target is therefore the control when it is a CheckBox or has no
                                // children, and otherwise its first child. Checkboxes that post
                                // back get their toggle-view actions applied.
                                Control checkTarget = (checkControl is CheckBox || checkControl.Controls.Count == 0) ? checkControl : checkControl.Controls[0];
                                if (checkTarget.GetType() == typeof(CheckBox))
                                {
                                    CheckBox checkBox = (CheckBox)checkTarget;
                                    if (checkBox.AutoPostBack)
                                        SetToggleViewActionVisibilityCheckboxList(checkBox);
                                }
                            }

                            // Enabled is applied to the whole panel, covering its checkboxes and
                            // reason boxes together.
                            checkPanel.Enabled = enabled;
                        }
                    }
                }

                //Set the controlled surface states
                var relationalFieldRows = mainFields.Where(relFields => relFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.RelatedFields));
                foreach (DataRow relationalRow in relationalFieldRows.ToList())
                {
                    string relationalFieldId = relationalRow["relationalFields"].ToString();
                    foreach (oSurfaceField controlField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", relationalFieldId, "", "pal_", false))
                        if (controlField.surfaceFieldTypeId == (int)pNums.FieldType.Control)
                            SetSurfaceControlState(_surfaceItem, surfaceItemDataList, relationalRow, controlField);
                }

                foreach (DataRow controlRow in mainFields.Where(ctrlFields => ctrlFields.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Control)).ToList())
                    SetSurfaceControlState(_surfaceItem, surfaceItemDataList, controlRow, null);

                //Patient status buttons
                foreach (DataRow statusRow in relationalFieldRows.ToList())
                {
                    string fieldName = statusRow["surfaceFieldName"].ToString();
                    // The related-field rows are scanned again to find the status button by name.
                    Button statusButton = (Button)pnlSurfaceForm.FindControl(fieldName);

                    // The status is taken from the newest visit log only. A sign-out year after
                    // 1900 means a real sign-out and gives "Pending"; otherwise the status is
                    // "In Progress".
                    if (statusButton != null && fieldName == "PatientProfile_PatientStatus")
                    {
                        // Without a visit log for SurfaceAppItemId, the button text and classes
                        // stay as they were. The two branches swap the success and warning classes
                        // and both drop the danger class, so the button carries only one of the
                        // three.
                        foreach (oMedicalPatientVisitLog visitLog in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", SurfaceAppItemId.ToString(), "signInDate DESC", "pal_", false))
                        {
                            if (visitLog.signOutDate.Year <= 1900)
                            {
                                statusButton.Text = "Status: In Progress";
                                webControlsExtensions.AddCssClass(statusButton, "btn-success");
                                webControlsExtensions.RemoveCssClass(statusButton, "btn-warning");
                                webControlsExtensions.RemoveCssClass(statusButton, "btn-danger");
                            }
                            else
                            {
                                statusButton.Text = "Status: Pending";
                                webControlsExtensions.AddCssClass(statusButton, "btn-warning");
                                webControlsExtensions.RemoveCssClass(statusButton, "btn-success");
                                webControlsExtensions.RemoveCssClass(statusButton, "btn-danger");
                            }
                            break;
                        }
                    }
                }

                //Populate the Images
                foreach (DataRow images in mainFields.Where(images => images.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Image_File_Upload)).ToList())
                {
                    // Image pass. The frame shows the placeholder unless a stored row names an
                    // uploaded file, which also marks the group. With no break, the last matching
                    // row wins.
                    var imageMatch = new ImageFieldRow();

                    bool cloneable = false;
                    bool.TryParse(images["isCloneable"].ToString(), out cloneable);

                    imageMatch._recId = int.Parse(images["recId"].ToString());
                    int parentId = int.Parse(images["parentId"].ToString());
                    string fieldName = images["surfaceFieldName"].ToString();

                    HtmlGenericControl imgFrame = (HtmlGenericControl)pnlSurfaceForm.FindControl(fieldName + "Div");
                    if (imgFrame != null)
                    {
                        string imgSource = "/images/placeholder.png";

                        if (!IsClone || (IsClone && cloneable))
                        {
                            var match = surfaceItemDataList.Where(imageMatch.MatchesImageValue);
                            if (match.Count() > 0)
                            {
                                foreach (DataRow dr in match.ToList())
                                {
                                    imgSource = "/upload/surface/" + dr["surfaceFieldValueChar"].ToString();
                                    if (!expandGroups.Contains("|" + parentId.ToString() + "|"))
                                        expandGroups = expandGroups + "|" + parentId.ToString() + "|";
                                }
                            }
                        }

                        imgFrame.Style.Add("background-image", "url(" + imgSource + ")");
                    }
                }

                //Populate the Child Surface Grids
                foreach (DataRow grids in mainFields.Where(grids => grids.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Grid)).ToList())
                {
                    // Child grid pass. The child surface is the first oSurface whose name equals
                    // relationalSurface, and relationalValues gives the row limit, which is 0 when
                    // it is not numeric.
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool.TryParse(grids["isControlled"].ToString(), out isControlled);
                    bool.TryParse(grids["isReadOnly"].ToString(), out isReadOnly);

                    int sId = int.Parse(grids["surfaceId"].ToString());
                    string fieldName = grids["surfaceFieldName"].ToString();
                    string relationalSurface = grids["relationalSurface"].ToString();
                    string relationalValue = grids["relationalValues"].ToString();

                    bool defaultToCurrent = false;
                    bool.TryParse(grids["defaultToCurrent"].ToString(), out defaultToCurrent);

                    bool comparable = false;
                    bool.TryParse(grids["isComparable"].ToString(), out comparable);

                    HtmlGenericControl gridDiv = (HtmlGenericControl)pnlSurfaceForm.FindControl("div" + fieldName);

                    Panel gridPanel = null;
                    // The grid and compare panels are named by surface id and field name, for
                    // example pnlSurfaceGrid_12_Field.
                    if (pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + sId.ToString() + "_" + fieldName) != null)
                        gridPanel = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + sId.ToString() + "_" + fieldName);

                    Panel comparePanel = null;
                    if (pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + sId.ToString() + "_" + fieldName) != null)
                        comparePanel = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + sId.ToString() + "_" + fieldName);

                    if (gridDiv != null)
                    {
                        DataTable childData = new DataTable();
                        int childSurfaceId = 0;
                        oSurface childSurface = new oSurface();
                        bool isPublished = false;

                        foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", relationalSurface, "", "pal_", false))
                        {
                            childSurfaceId = surface.recId;
                            childSurface = surface;
                            isPublished = surface.isPublished;
                            break;
                        }

                        if (childSurfaceId > 0)
                        {
                            int rowLimit = 0;
                            int.TryParse(relationalValue, out rowLimit);

                            // Under STUD-1, two child grids come from dedicated procedures. Device
                            // management under Profiles also disables the grid panel. For
                            // mentorship under ScholarInformation, a field name containing MENTEE
                            // selects option "2" and any other name selects option "1".
                            if ((setup.code == "STUD-1") && (SurfaceApp.name == "Profiles") && childSurface.name.EndsWith("DeviceManagement"))
                            {
                                List<oDynamicParam> dynParamList = new List<oDynamicParam>();
                                oDynamicParam dynamicParam = new oDynamicParam();
                                dynamicParam.paramDisplayName = "itemId";
                                dynamicParam.paramObject = SurfaceAppItemId;

                                dynParamList.Add(dynamicParam);

                                childData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetDeviceManagerChildData", dynParamList, "pal_", false);

                                if (gridPanel != null)
                                    gridPanel.Enabled = false;
                            }
                            else if ((setup.code == "STUD-1") && (SurfaceApp.name == "ScholarInformation") && childSurface.name.Contains("Mentorship"))
                            {
                                List<oDynamicParam> dynParamList = new List<oDynamicParam>();
                                oDynamicParam dynamicParam = new oDynamicParam();
                                dynamicParam.paramDisplayName = "ProfilesItemId";
                                dynamicParam.paramObject = SurfaceAppItemId;

                                dynParamList.Add(dynamicParam);

                                oDynamicParam dynamicParamOption = new oDynamicParam();
                                dynamicParamOption.paramDisplayName = "option";
                                dynamicParamOption.paramObject = fieldName.ToUpper().Contains("MENTEE") ? "2" : "1";

                                dynParamList.Add(dynamicParamOption);

                                childData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetMentorshipChildSurfaceData", dynParamList, "pal_", false);
                            }
                            else if (isControlled)
                                childData = xData.GetChildSurfaceQueryDataSummarized(childSurfaceId, SurfaceAppItemId, rowLimit, false);
                            else
                            {
                                if (isPublished)
                                    childData = xData.GetChildPublishedSurfaceData(childSurfaceId, SurfaceAppItemId, curUser.recId, rowLimit, "", false);
                                else
                                    childData = xData.GetChildSurfaceQueryData(childSurfaceId, SurfaceAppItemId, rowLimit, false);

                                // A defaultToCurrent grid that found no rows is read again with an
                                // item id of 0 and a row limit of 0.
                                if ((childData.Rows.Count == 0 && defaultToCurrent) || (SurfaceAppItemId == 0 && defaultToCurrent && childData.Rows.Count > 0))
                                {
                                    if (childData.Rows.Count == 0)
                                        if (isPublished)
                                            childData = xData.GetChildPublishedSurfaceData(childSurfaceId, 0, curUser.recId, 0, "", false);
                                        else
                                            childData = xData.GetChildSurfaceQueryData(childSurfaceId, 0, 0, false);
                                }
                            }

                            if (gridPanel != null)
                            {
                                Repeater childRepeater = null;

                                // Each Repeater directly inside the grid panel gets aggregates set
                                // for the child surface and is then bound. The childButtons
                                // session entry is disposed after each bind.
                                foreach (Control gridControl in gridPanel.Controls)
                                {
                                    if (gridControl.GetType() == typeof(Repeater))
                                    {
                                        childRepeater = (Repeater)gridControl;
                                        SetAggregates(childData, childSurfaceId);
                                        childRepeater.DataSource = childData;
                                        childRepeater.DataBind();
                                        utils.disposeSession("childButtons");
                                    }
                                }

                                // Comparable grids show the compare panel in place of the grid.
                                if (comparable && comparePanel != null)
                                {
                                    BindCompareDropdowns(childSurface, fieldName);
                                    comparePanel.Visible = true;
                                    gridPanel.Visible = false;
                                }
                                else if ((childRepeater != null) && (childRepeater.Items.Count > 0) && (childData.Rows.Count > 0) && (childData.Columns["itemId"] != null) && !isReadOnly && !isControlled)
                                {
                                    foreach (oSurfaceGridOptions gridOptions in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", childSurface.recId.ToString(), "", "pal_", false))
                                    {
                                        if (gridOptions.allowEdit && gridOptions.surfaceGridEditTypeId == (int)gridEdittypes.BatchEdit)
                                        {
                                            int childItemId = int.Parse(childData.Rows[0]["itemId"].ToString());
                                            EditChild(childItemId, childRepeater.Items[0], false);
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // Item-level attachments and notes are bound once all fields are filled.
                BindSurfaceAttachments(_surfaceItem.recId, false);
                BindSurfaceNotes(_surfaceItem.recId, false);

                //Expand the controlled groups holding values
                string expandGroupIds = "";
                // Only controlled groups are expanded: a Group row whose recId appears in
                // expandGroups adds "tog" plus its name. With controlled groups 10 and 12, named A
                // and B and both holding values, expandGroups "|10||12|" gives "togA,togB".
                foreach (DataRow groups in mainFields.Where(groups => groups.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Group)).ToList())
                {
                    bool isControlled = false;
                    bool.TryParse(groups["isControlled"].ToString(), out isControlled);
                    // A group's own recId is the value its child fields hold as parentId.
                    int parentId = int.Parse(groups["recId"].ToString());
                    string fieldName = groups["surfaceFieldName"].ToString();
                    if (isControlled && expandGroups.Contains("|" + parentId + "|"))
                        if (expandGroupIds == string.Empty)
                            expandGroupIds = "tog" + fieldName;
                        else
                            expandGroupIds = expandGroupIds + ",tog" + fieldName;

                }

                // The list is stored even when it is empty, so a previous list is replaced on
                // every load that populates.
                ViewState["ExpandSurfaceGroupAccordianIds"] = expandGroupIds;

                //In case of a wizard the chek if complete and show relevant modules.
                if (SurfaceApp.isWizzard)
                {
                    if (SurfaceAppItem != null)
                        wizardCompleted = SurfaceAppItem.isWizardCompleted;

                    if ((!wizardCompleted) && ((curUser.userType == 1) || (curUser.mimicUserType == 1) || (setup.code == "GLOB-1")))
                    {
                        var tabSummary = (from tabs in mainFields
                                          where ((tabs.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Tab_Head)) && (tabs.Field<bool>("isActive").Equals(true)) && (tabs.Field<int>("parentId").Equals(0)))
                                          orderby tabs.Field<int>("sequence")
                                          select tabs).ToList();

                        if (tabSummary.Count() > 0)
                        {
                            // The tab rows are copied into a table and converted to oSurfaceField
                            // objects for the tab helpers.
                            ArrayList tabList = utils.ConvertDataTableToList(tabSummary.CopyToDataTable(), typeof(oSurfaceField));

                            pnlWizzardButtons.Visible = true;
                            pnlFormButtons.Visible = false;
                            pnlFormButtonsSingleItem.Visible = false;
                            lnkSave.Visible = false;
                            lnkRefresh.Visible = false;
                            lnkBack.Visible = false;

                            SetLastTabUsed(tabList);
                        }
                    }
                    else
                    {
                        // Completed wizards, and users outside that condition, keep the tabs
                        // active and visible as on a normal form.
                        var tabSummary = (from tabs in mainFields
                                          where ((tabs.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Tab_Head)) && (tabs.Field<bool>("isActive").Equals(true)) && (tabs.Field<int>("parentId").Equals(0)))
                                          orderby tabs.Field<int>("sequence")
                                          select tabs).ToList();

                        ArrayList tabList = new ArrayList();

                        if (tabSummary.Count() > 0)
                        {
                            tabList = utils.ConvertDataTableToList(tabSummary.CopyToDataTable(), typeof(oSurfaceField));
                            MaintainActiveTab(tabList, false);
                            SetTabsVisible(tabList, false);
                        }



                        // For SHOU-1 or GLOB-1 users at Nurse level or above on a saved item, with
                        // students judged by mimicUserType, the first tab hidden from the wizard
                        // and open to User becomes the selected index, its position minus one.
                        // With tabs A, B and C where only B qualifies, the index is "1". If none
                        // qualifies, the loop ends on the last tab.
                        if (setup.code == "SHOU-1" || setup.code == "GLOB-1")
                            if (((curUser.userType >= (int)pNums.UserType.Nurse) && (curUser.userType != (int)pNums.UserType.Student)) || ((curUser.mimicUserType >= (int)pNums.UserType.Nurse) && (curUser.userType == (int)pNums.UserType.Student)))
                                if ((SurfaceApp.isWizzard) && (SurfaceAppItem != null))
                                    if (SurfaceAppItem.recId != 0)
                                    {
                                        int hiddenTabPosition = 0;
                                        foreach (oSurfaceField sf in tabList)
                                        {
                                            hiddenTabPosition++;
                                            if (sf.isHiddenFromWizzard && (((User.userType >= sf.accessLevel) && (User.userType != (int)pNums.UserType.Student)) || ((User.mimicUserType >= sf.accessLevel) && (User.userType == (int)pNums.UserType.Student))))
                                                break;

                                        }

                                        if (hiddenTabPosition > 0)
                                        {
                                            // The hidden field sits on the master page. It is set
                                            // only on a first load and cleared on postbacks.
                                            var hfTabIndex = Page.Master.FindControl("hfTabIndex") as HiddenField;
                                            if (!Page.IsPostBack)
                                                hfTabIndex.Value = (hiddenTabPosition - 1).ToString();
                                            else
                                                hfTabIndex.Value = "";
                                        }
                                    }


                        // SHOU-1 users below Nurse get the single-item save button, and everyone
                        // else gets the full button set. In both cases the validation groups are
                        // cleared, and saving is gated by the ValidateSurfaceWizardTabs script
                        // instead.
                        if ((setup.code == "SHOU-1") && (((curUser.userType < (int)pNums.UserType.Nurse) && (curUser.userType != (int)pNums.UserType.Student)) || ((curUser.mimicUserType < (int)pNums.UserType.Nurse) && (curUser.userType == (int)pNums.UserType.Student))))
                        {
                            pnlFormButtons.Visible = false;
                            pnlFormButtonsSingleItem.Visible = true;

                            pnlWizzardButtons.Visible = false;
                            lnkSave.Visible = false;
                            lnkRefresh.Visible = false;
                            lnkBack.Visible = false;

                            btnSaveSingle.ValidationGroup = "";
                            btnSaveSingle.OnClientClick = "javascript:return ValidateSurfaceWizardTabs();";
                        }
                        else
                        {
                            pnlFormButtons.Visible = true;
                            pnlFormButtonsSingleItem.Visible = false;

                            pnlWizzardButtons.Visible = false;
                            lnkSave.Visible = true;
                            lnkRefresh.Visible = true;
                            lnkBack.Visible = true;

                            //For tabs required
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
                    // Non-wizard surfaces use the standard buttons and set tab visibility without
                    // the wizard rules.
                    pnlFormButtons.Visible = true;
                    pnlFormButtonsSingleItem.Visible = false;

                    pnlWizzardButtons.Visible = false;
                    lnkSave.Visible = true;
                    lnkRefresh.Visible = true;
                    lnkBack.Visible = true;

                    var tabSummary = (from tabs in mainFields
                                      where ((tabs.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Tab_Head)) && (tabs.Field<bool>("isActive").Equals(true)) && (tabs.Field<int>("parentId").Equals(0)))
                                      orderby tabs.Field<int>("sequence")
                                      select tabs).ToList();

                    if (tabSummary.Count() > 0)
                        SetTabsVisibleNoWizard(utils.ConvertDataTableToList(tabSummary.CopyToDataTable(), typeof(oSurfaceField)), false);
                }


                // Custom visibility and the custom populate hook run after every control has its
                // value, and the update panel is then refreshed so a partial postback shows the
                // new state.
                SetCustomVisible();


                PerformCustomPopulateAddOn();

                upSurface.Update();


            }
        }
        catch (Exception exc)
        {
            // The exception is logged with the session user. The redirect passes false, so the
            // current request is not ended by the redirect itself.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }


}
