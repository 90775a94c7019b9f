using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;

using framework_business;
using framework_library;

using System.Collections;
using System.Data.SqlClient;

public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : ISurfaceBase
{
    /// <summary>
    /// The isNew flag only feeds the binding rule, where it makes every field that is not
    /// controlled editable. _surfaceItem supplies the item and surface ids used to read stored
    /// data, its creator, updater and dates for label fields, and its wizard-completed state. The
    /// method returns nothing: it writes control values, visibility and enabled state, and it
    /// reports failures through its catch block rather than to the caller.
    /// </summary>
    private void PopulateSurfaceForm(oSurfaceItem _surfaceItem, bool isNew = false)
    {
        // The whole body sits in one try block, so an int.Parse, bool.Parse, cast or
        // DateTime.Parse failure in any region stops all later regions and ends in the logging and
        // redirect at the bottom.
        try
        {
            // saveGC starts as the ViewState flag saveClicked. While it is true the form is not
            // repopulated, so the values the user posted stay in the controls instead of being
            // overwritten with stored data. A missing flag counts as false. The same variable is
            // reused later in the Wizard Check region with a different meaning.
            bool saveGC = false;
            if (ViewState["saveClicked"] != null)
                saveGC = (bool)ViewState["saveClicked"];

            if (!saveGC)
            {
                // MainFieldTable holds one row per field of the surface, with its type, name,
                // parent group id and flags. It is read several times below, and every region
                // filters it by surfaceFieldTypeId.
                DataTable dtFields = MainFieldTable;

                // Reads all stored values of this item once. The column names and the values are
                // passed as two comma-joined strings in the same order; for example, surfaceId 5
                // and recId 120 give "5,120". Each region then filters these rows in memory by
                // surfaceFieldId instead of querying per field.
                var dtData = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "", "pal_", false).AsEnumerable();

                // Same rows as dtFields, kept as an enumerable so the regions can query them with
                // LINQ. Each query enumerates the table again.
                var dtFieldDisplay = dtFields.AsEnumerable();

                // When no user is in session, an empty oUser is used, so the access checks below
                // compare accessLevel against the default values of that object's fields.
                oUser loggedInUser = new oUser();
                if (utils.verifySession("user"))
                    loggedInUser = (oUser)Session["user"];

                // The setup code selects the client-specific branches below (SHOU-1, GLOB-1,
                // STUD-1). Several regions call handler.ReturnSetup again instead of reusing this
                // object.
                oSetup setup = handler.ReturnSetup(false);

                // One holder per known action name. Fields do not store the action name, only its
                // recId, so a field is recognised as, say, a Lookup calculation by comparing its
                // action code with actionLookup.recId. A holder whose name has no row keeps the
                // values it was constructed with.
                oSurfaceAction actionDivide = new oSurfaceAction();
                oSurfaceAction actionLookup = new oSurfaceAction();
                oSurfaceAction actionLookupField = new oSurfaceAction();

                oSurfaceAction actionSum = new oSurfaceAction();
                oSurfaceAction actionAggregateSum = new oSurfaceAction();
                oSurfaceAction actionDifference = new oSurfaceAction();

                oSurfaceAction actionDistinctionCount = new oSurfaceAction();
                oSurfaceAction actionFailedCount = new oSurfaceAction();
                oSurfaceAction actionPassedCount = new oSurfaceAction();

                // Scans every action row and copies a matching one into its holder by exact,
                // case-sensitive name and by action type. When two rows share a type and a name,
                // the later row overwrites the earlier one, so the last one read wins. A
                // non-numeric actionType or recId, or an isActive value that bool.Parse rejects,
                // throws and ends in the catch block. isActive is copied, but no branch here
                // checks it.
                foreach (DataRow actionRow in xData.GetTypedTable("recId", typeof(oSurfaceAction), "", "pal_", false).Rows)
                {
                    #region Divide (Lookup)
                    // Calculation rows fill the Divide, Lookup and Lookup Field holders. Any other
                    // calculation name, such as Age, is not kept here and is looked up per field
                    // later.
                    if (int.Parse(actionRow["actionType"].ToString()) == (int)pNums.ActionType.Calculation)//calculation
                    {
                        if (actionRow["action"].ToString() == "Divide")
                        {
                            actionDivide.action = actionRow["action"].ToString();
                            actionDivide.actionType = int.Parse(actionRow["actionType"].ToString());
                            actionDivide.isActive = bool.Parse(actionRow["isActive"].ToString());

                            actionDivide.recId = int.Parse(actionRow["recId"].ToString());
                        }
                        else if (actionRow["action"].ToString() == "Lookup")
                        {
                            actionLookup.action = actionRow["action"].ToString();
                            actionLookup.actionType = int.Parse(actionRow["actionType"].ToString());
                            actionLookup.isActive = bool.Parse(actionRow["isActive"].ToString());

                            actionLookup.recId = int.Parse(actionRow["recId"].ToString());
                        }
                        else if (actionRow["action"].ToString() == "Lookup Field")
                        {
                            actionLookupField.action = actionRow["action"].ToString();
                            actionLookupField.actionType = int.Parse(actionRow["actionType"].ToString());
                            actionLookupField.isActive = bool.Parse(actionRow["isActive"].ToString());

                            actionLookupField.recId = int.Parse(actionRow["recId"].ToString());
                        }
                    }
                    #endregion
                    else if (int.Parse(actionRow["actionType"].ToString()) == (int)pNums.ActionType.Aggregation)//aggregate field
                    {
                        if (actionRow["action"].ToString() == "Sum")
                        {
                            actionSum.action = actionRow["action"].ToString();
                            actionSum.actionType = int.Parse(actionRow["actionType"].ToString());
                            actionSum.isActive = bool.Parse(actionRow["isActive"].ToString());

                            actionSum.recId = int.Parse(actionRow["recId"].ToString());
                        }
                    }
                    else if (int.Parse(actionRow["actionType"].ToString()) == 8)//aggregate field
                    {
                        #region Aggregate Actions
                        if (actionRow["action"].ToString() == "Sum")
                        {
                            actionAggregateSum.action = actionRow["action"].ToString();
                            actionAggregateSum.actionType = int.Parse(actionRow["actionType"].ToString());
                            actionAggregateSum.isActive = bool.Parse(actionRow["isActive"].ToString());

                            actionAggregateSum.recId = int.Parse(actionRow["recId"].ToString());
                        }
                        else if (actionRow["action"].ToString() == "Difference")
                        {
                            actionDifference.action = actionRow["action"].ToString();
                            actionDifference.actionType = int.Parse(actionRow["actionType"].ToString());
                            actionDifference.isActive = bool.Parse(actionRow["isActive"].ToString());

                            actionDifference.recId = int.Parse(actionRow["recId"].ToString());
                        }
                        else if (actionRow["action"].ToString() == "Distinction Count")
                        {
                            actionDistinctionCount.action = actionRow["action"].ToString();
                            actionDistinctionCount.actionType = int.Parse(actionRow["actionType"].ToString());
                            actionDistinctionCount.isActive = bool.Parse(actionRow["isActive"].ToString());

                            actionDistinctionCount.recId = int.Parse(actionRow["recId"].ToString());
                        }
                        else if (actionRow["action"].ToString() == "Failed Count")
                        {
                            actionFailedCount.action = actionRow["action"].ToString();
                            actionFailedCount.actionType = int.Parse(actionRow["actionType"].ToString());
                            actionFailedCount.isActive = bool.Parse(actionRow["isActive"].ToString());

                            actionFailedCount.recId = int.Parse(actionRow["recId"].ToString());
                        }
                        else if (actionRow["action"].ToString() == "Passed Count")
                        {
                            actionPassedCount.action = actionRow["action"].ToString();
                            actionPassedCount.actionType = int.Parse(actionRow["actionType"].ToString());
                            actionPassedCount.isActive = bool.Parse(actionRow["isActive"].ToString());

                            actionPassedCount.recId = int.Parse(actionRow["recId"].ToString());
                        }
                        #endregion
                    }
                }

                // Picks group headings and groups, the containers whose visibility depends only on
                // the user's access level. The fields inside them are handled by the type regions
                // below.
                List<DataRow> groupdtFieldDisplay = dtFields.AsEnumerable().Where(groupHeads => groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.GroupHeading) || groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Group)).ToList();
                // Set in the text-box region when, under STUD-1 on the Profiles app, an empty
                // field whose name ends in Dean is found. The picklist region then fills it from
                // the School Setup surface when a School is selected. The text-box region must
                // therefore run before the picklist region, or this stays null and the Dean lookup
                // is skipped.
                TextBox deanTextBox = null;
                // Collects the parent group ids of fields that hold a value, in the "|id|" form
                // described in the text-box region. The Expand Groups region reads it at the end.
                string filledGroupIds = "";
                foreach (DataRow drField in groupdtFieldDisplay)
                {
                    string surfaceFieldName = drField["surfaceFieldName"].ToString();
                    int surfaceFieldTypeId = int.Parse(drField["surfaceFieldTypeId"].ToString());
                    int accessLevel = 0;
                    // An empty or non-numeric accessLevel stays 0.
                    int.TryParse(drField["accessLevel"].ToString(), out accessLevel);

                    // Each group's wrapper is found as "divf" plus the field name. Groups without
                    // such a control, and groups flagged hidden, keep whatever visibility the
                    // markup gave them.
                    Control hideFieldControl = pnlSurfaceForm.FindControl("divf" + surfaceFieldName);
                    bool isHidden = false;
                    bool.TryParse(drField["isHidden"].ToString(), out isHidden);

                    if (hideFieldControl != null && !isHidden)
                    {
                        // Under SHOU-1 these two groups are skipped here because the radio-list
                        // region sets their visibility from the injury-on-duty answer. If the
                        // access rule also set them, it could undo that choice.
                        if (setup.code == "SHOU-1")
                            if (surfaceFieldName == "PatientInformation_EmployerDetailsInjuryonDuty" || surfaceFieldName == "PatientInformation_MedicalAidIfapplicable")
                                continue;

                        // Under GLOB-1 a group heading stays hidden until the item's wizard is
                        // completed. Otherwise the group shows when the user's level reaches
                        // accessLevel: a normal user is compared by userType, a mimic user by
                        // mimicUserType. For example, with accessLevel 2 a normal user of type 3
                        // sees the group, and a mimic user whose mimicUserType is 1 does not.
                        if (setup.code == "GLOB-1" && surfaceFieldTypeId == (int)pNums.FieldType.GroupHeading && !_surfaceItem.isWizardCompleted)
                            hideFieldControl.Visible = false;
                        else
                            hideFieldControl.Visible = (loggedInUser.userType >= accessLevel && loggedInUser.userType != (int)pNums.UserType.Mimic) || (loggedInUser.mimicUserType >= accessLevel && loggedInUser.userType == (int)pNums.UserType.Mimic);
                    }
                }

                #region Declare_Labels
                // Label fields only display text. They show a fixed value, the item's author or
                // date, or a value read from another field, possibly on another surface.
                var labels = dtFieldDisplay.Where(field => field.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Label));
                foreach (DataRow dr in labels.ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dr["isReadOnly"].ToString(), out isReadOnly);

                    // This binding rule is repeated in every region. A field is editable only when
                    // it is neither read-only nor controlled, but for a new item, a clone, or a
                    // wizard item not yet completed, every field that is not controlled becomes
                    // editable even when read-only. For example, isReadOnly true and isControlled
                    // false give false on an existing item and true on a new one; isControlled
                    // true always gives false. Flags that fail to parse count as false.
                    bool binding = (!isReadOnly) && (!isControlled);
                    if (isNew
                        || IsClone
                        || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            binding = true;

                    int surfaceId = int.Parse(dr["surfaceId"].ToString());
                    string surfaceFieldNameLabel = dr["surfaceFieldName"].ToString();
                    string surfaceFieldDisplayLabel = dr["surfaceFieldDisplay"].ToString();
                    string controlText = dr["controlText"].ToString();
                    // A non-empty controlText replaces the display name, and it is also what the
                    // caption label shows further down.
                    if (controlText != string.Empty)
                        surfaceFieldDisplayLabel = controlText;

                    // relationalSurface selects how the label gets its value. "user", "date" and
                    // "static" are keywords; any other value is taken as the id of the surface
                    // that holds the source field named in relationalFields.
                    string relationalSurface = dr["relationalSurface"].ToString();
                    string relationalValues = dr["relationalValues"].ToString();
                    string relationalFields = dr["relationalFields"].ToString();

                    bool defaultToCurrent = false;
                    bool.TryParse(dr["defaultToCurrent"].ToString(), out defaultToCurrent);

                    bool isComparable = false;
                    bool.TryParse(dr["isComparable"].ToString(), out isComparable);

                    int surfaceDateTypeId = 0;
                    int.TryParse(dr["surfaceDateTypeId"].ToString(), out surfaceDateTypeId);

                    int actionType = 0;
                    int.TryParse(dr["actionType"].ToString(), out actionType);

                    int action = 0;
                    int.TryParse(dr["action"].ToString(), out action);

                    int actionSource = 0;
                    int.TryParse(dr["actionSource"].ToString(), out actionSource);
                    string actionValue = dr["actionValue"].ToString();

                    int fieldRecIdLabel = int.Parse(dr["recId"].ToString());
                    string parentItemIdLabel = _surfaceItem.recId.ToString();
                    // A read-only label writes no text. Its "srt" companion control is hidden, and
                    // the caption and value labels keep what the markup gave them.
                    if (isReadOnly)
                    {
                        Control srtControl = this.FindControl("srt" + surfaceFieldNameLabel);
                        if (srtControl != null)
                            srtControl.Visible = false;
                    }
                    else
                    {
                        #region Label Logic
                        bool bind = false;

                        string labelValue = string.Empty;
                        string labelText = string.Empty;
                        #region labels
                        // "user" shows who last changed the item: the updater when updatedBy is
                        // above 0, otherwise the creator. For example, updatedBy 0 and createdBy
                        // 17 look up user 17. If several rows come back, the last one's display
                        // name is kept; if none, the label stays empty.
                        if (relationalSurface == "user")
                        {
                            foreach (ovUserShared us in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", _surfaceItem.updatedBy > 0 ? _surfaceItem.updatedBy.ToString() : _surfaceItem.createdBy.ToString(), "", "pal_", false))
                            {
                                labelText = surfaceFieldDisplayLabel;
                                labelValue = us.userDisplay;
                            }
                        }
                        else if (relationalSurface == "date")
                        {
                            // Dates on or before 1 January 1901 count as unset. The updated date
                            // wins when set; otherwise the created date is shown. The "g" format
                            // gives the short date and short time of the current culture. When
                            // neither date is set, the caption text and the value both stay empty.
                            if (_surfaceItem.dateCreated > new DateTime(1901, 1, 1) || _surfaceItem.dateUpdated > new DateTime(1901, 1, 1))
                            {
                                labelText = surfaceFieldDisplayLabel;
                                labelValue = string.Format("{0:g}", (_surfaceItem.dateUpdated > new DateTime(1901, 1, 1) ? _surfaceItem.dateUpdated : _surfaceItem.dateCreated));
                            }
                        }
                        else if (relationalSurface == "static")
                        {
                            // "static" shows the configured relationalValues text as it stands.
                            labelText = surfaceFieldDisplayLabel;
                            labelValue = relationalValues;
                        }
                        else
                        {
                            // For a saved item (recId not 0), any non-keyword label shows the
                            // first stored character value of the label's own field, whatever
                            // relationalSurface names. The lookup into another surface below only
                            // runs for an unsaved item.
                            if (parentItemIdLabel != "0")
                            {
                                labelText = surfaceFieldDisplayLabel;

                                foreach (DataRow drData in dtData.Where(data => data["surfaceFieldId"].ToString() == fieldRecIdLabel.ToString()).ToList())
                                {
                                    labelValue = drData["surfaceFieldValueChar"].ToString();
                                    break;
                                }
                            }
                            else if (SurfaceApp.isLinkedSurface && relationalSurface != SurfaceApp.recId.ToString())
                            {
                                labelText = surfaceFieldDisplayLabel;

                                foreach (DataRow drData in dtData.Where(data => data["surfaceFieldId"].ToString() == fieldRecIdLabel.ToString()).ToList())
                                {
                                    labelValue = drData["surfaceFieldValueChar"].ToString();
                                    break;
                                }
                            }
                            else
                            {
                                // Otherwise the label reads its value from a parent item, which is
                                // found in three steps: the fields named in relationalFields, the
                                // field called parentSurfaceItemId on each of their surfaces, and
                                // the data rows of that field whose numeric value equals this
                                // item's recId. Each match sets parentItemIdLabel to the row's
                                // item id, so the last match wins; found records whether any match
                                // happened.
                                bool found = false;
                                if (relationalSurface != _surfaceItem.surfaceId.ToString())
                                {
                                    foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", relationalFields, "", "pal_", false))
                                    {
                                        foreach (oSurfaceField sfInner in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", sf.surfaceId.ToString() + ",parentSurfaceItemId", "", "pal_", false))
                                        {
                                            foreach (oSurfaceFieldData sfd in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceFieldValueNum", sfInner.surfaceId + "," + sfInner.recId + "," + _surfaceItem.recId, "", "pal_", false))
                                            {
                                                found = true;
                                                parentItemIdLabel = sfd.surfaceItemId.ToString();
                                            }
                                        }
                                    }
                                }

                                // With no match, and the label pointing at another surface, the
                                // form's ParentSurfaceItemId is used when it is above 0. Otherwise
                                // parentItemIdLabel stays as it was.
                                if (!found && relationalSurface != _surfaceItem.surfaceId.ToString() && this.ParentSurfaceItemId > 0)
                                {
                                    parentItemIdLabel = ParentSurfaceItemId.ToString();
                                }

                                // Reads the source field, identified by relationalSurface as its
                                // surface id and relationalFields as its recId, and then its
                                // stored value for the parent item. The caption comes from the
                                // source field's display name, and the value is formatted by the
                                // source field's type. When several data rows come back, the last
                                // one formatted wins.
                                foreach (oSurfaceField pSurfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,recId", relationalSurface + "," + relationalFields, "", "pal_", false))
                                {
                                    labelText = pSurfaceField.surfaceFieldDisplay;

                                    foreach (oSurfaceFieldData sfd in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", relationalSurface + "," + relationalFields + "," + parentItemIdLabel, "", "pal_", false))
                                    {
                                        switch (pSurfaceField.surfaceFieldTypeId)
                                        {
                                            case (int)pNums.FieldType.Text:
                                            case (int)pNums.FieldType.TextMultiLine:
                                            case (int)pNums.FieldType.Address:
                                            case (int)pNums.FieldType.ListBox:
                                                labelValue = sfd.surfaceFieldValueChar;
                                                break;
                                            case (int)pNums.FieldType.Number:
                                                labelValue = sfd.surfaceFieldValueNum.ToString();
                                                break;
                                            case (int)pNums.FieldType.Decimal:
                                                labelValue = sfd.surfaceFieldValueDecimal.ToString();
                                                break;
                                            case (int)pNums.FieldType.Date:
                                                // The date format comes from the label row's
                                                // surfaceDateTypeId, not the source field's. Day,
                                                // month and year is the default, full month name and
                                                // year is used for MonthYear, and the year alone for
                                                // Year.
                                                string dateFormat = "dd/MM/yyyy";
                                                if (surfaceDateTypeId == pNums.SurfaceDateType.MonthYear)
                                                    dateFormat = "MMMM yyyy";
                                                else if (surfaceDateTypeId == pNums.SurfaceDateType.Year)
                                                    dateFormat = "yyyy";

                                                labelValue = sfd.surfaceFieldValueDate.ToString(dateFormat);
                                                break;
                                            case (int)pNums.FieldType.Picklist:
                                            case (int)pNums.FieldType.RadioList:
                                                // The stored lookup id is shown as that lookup's
                                                // display text. An id with no lookup row leaves the
                                                // value empty.
                                                labelValue = "";
                                                foreach (oSurfaceLookup sl in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", sfd.surfaceFieldLookupID.ToString(), "", "pal_", false))
                                                {
                                                    labelValue = sl.display;
                                                    break;
                                                }
                                                break;
                                            case (int)pNums.FieldType.Checkbox:
                                                // A stored boolean is shown as "Yes" or "No".
                                                labelValue = sfd.surfaceFieldValueBool ? "Yes" : "No";
                                                break;
                                            case (int)pNums.FieldType.CalculatedLookup:
                                                labelValue = "";
                                                // A Lookup calculation on the source field. The
                                                // number to look up is taken from the field whose
                                                // recId is the source field's actionSource, using
                                                // this form's field table and this item's own stored
                                                // data, not the parent item's. When several data
                                                // rows exist, the last one decides. CalculateLookup
                                                // then turns that number into the text shown, using
                                                // the label row.
                                                if (pSurfaceField.actionType == (int)pNums.ActionType.Calculation && pSurfaceField.action == actionLookup.recId)//Lookup
                                                {
                                                    decimal dividend = 0;
                                                    bool success = false;

                                                    foreach (DataRow drVal in dtFieldDisplay.Where(vals => vals.Field<int>("recId").Equals(pSurfaceField.actionSource)).ToList())
                                                    {
                                                        int lookupRecId = int.Parse(drVal["recId"].ToString());
                                                        int lookupFieldTypeId = int.Parse(drVal["surfaceFieldTypeId"].ToString());
                                                        var dataVals = dtData.Where(dtVals => dtVals.Field<int>("surfaceFieldId").Equals(lookupRecId));
                                                        foreach (DataRow drInnerVal in dataVals.ToList())
                                                        {
                                                            string value = drInnerVal["surfaceFieldValueChar"].ToString();
                                                            // An empty or non-numeric number or decimal column
                                                            // is read as 0.
                                                            int numValue = 0;
                                                            int.TryParse(drInnerVal["surfaceFieldValueNum"].ToString(), out numValue);
                                                            decimal decimalValue = 0;
                                                            decimal.TryParse(drInnerVal["surfaceFieldValueDecimal"].ToString(), out decimalValue);

                                                            // How the number is read depends on the type of the
                                                            // actionSource field. A Number field goes through
                                                            // int and back to decimal, so a stored "42" gives
                                                            // 42, and an empty or non-numeric value still
                                                            // succeeds with 0. A Decimal field always succeeds,
                                                            // with 0 when empty. Any other type must parse from
                                                            // the character column, and text such as "n/a"
                                                            // leaves success false, so no value is shown.
                                                            if (lookupFieldTypeId == (int)pNums.FieldType.Number)
                                                            {
                                                                success = decimal.TryParse(numValue.ToString(), out dividend);
                                                            }
                                                            else if (lookupFieldTypeId == (int)pNums.FieldType.Decimal)
                                                            {
                                                                success = true;
                                                                dividend = decimalValue;
                                                            }
                                                            else
                                                            {
                                                                success = decimal.TryParse(value, out dividend);
                                                            }
                                                        }
                                                    }
                                                    if (success)
                                                        labelValue = CalculateLookup(dr, dividend);
                                                }
                                                else if (pSurfaceField.actionType == (int)pNums.ActionType.Calculation && pSurfaceField.action != actionDivide.recId)
                                                {
                                                    labelValue = utils.returnFormattedDecimal(Convert.ToString(sfd.surfaceFieldValueDecimal), false);

                                                    foreach (oSurfaceAction sa in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", pSurfaceField.action.ToString(), "", "pal_", false))
                                                    {
                                                        if (sa.action != "Age")
                                                            break;

                                                        DateTime? dateOfBirth = null;
                                                        foreach (oSurfaceFieldData sfdAge in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", pSurfaceField.surfaceId + "," + sfd.surfaceItemId + "," + pSurfaceField.actionSource, "", "pal_", false))
                                                        {
                                                            dateOfBirth = sfdAge.surfaceFieldValueDate;
                                                            break;
                                                        }

                                                        if (!dateOfBirth.HasValue)
                                                            break;

                                                        oAge age = utils.FormatAge(Convert.ToDateTime(dateOfBirth), DateTime.Now);

                                                        labelValue = age.years.ToString();

                                                        break;
                                                    }
                                                }
                                                else if (actionType == (int)pNums.ActionType.Aggregation && action == actionSum.recId)
                                                {
                                                    int aggregateSiteFieldId = 0;
                                                    if (int.TryParse(actionValue, out aggregateSiteFieldId))
                                                    {
                                                        labelValue = utils.returnFormattedDecimal(xData.GetSurfaceAggregationSum(aggregateSiteFieldId, actionSource, _surfaceItem.recId).ToString(), false);
                                                    }
                                                }
                                                else
                                                {
                                                    // Remaining cases, including Divide calculations
                                                    // when the label itself has no Aggregation Sum
                                                    // action, show the stored character value.
                                                    labelValue = sfd.surfaceFieldValueChar;
                                                }
                                                break;
                                            case (int)pNums.FieldType.CheckBoxList:
                                                labelValue = "";

                                                // Check-box list values are stored as tokens joined
                                                // by "~|~". A token may carry extra text after
                                                // "~R~", and only the part before it is the lookup
                                                // id. For example, "4~R~more text~|~7" gives ids 4
                                                // and 7 and shows the display texts of both, joined
                                                // by a comma and a space. Ids with no lookup row are
                                                // left out.
                                                string[] values = sfd.surfaceFieldValueChar.Split(new[] { "~|~" }, StringSplitOptions.None);
                                                for (int i = 0; i < values.Length; i++)
                                                {
                                                    string value = values[i];

                                                    string val = "";
                                                    if (value.IndexOf("~R~") >= 0)
                                                        val = value.Substring(0, value.IndexOf("~R~"));
                                                    else val = value;

                                                    foreach (oSurfaceLookup sl in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", val, "", "pal_", false))
                                                    {
                                                        if (labelValue == string.Empty)
                                                            labelValue = sl.display;
                                                        else
                                                            labelValue += ", " + sl.display;
                                                        break;
                                                    }
                                                }
                                                break;
                                            case (int)pNums.FieldType.Image:
                                                // Image labels set a placeholder background first
                                                // and then the uploaded file path, so the stored
                                                // file name decides the picture. bind is set so that
                                                // the value label below is not overwritten with the
                                                // file name.
                                                HtmlGenericControl imageDiv = (HtmlGenericControl)pnlSurfaceForm.FindControl(surfaceFieldNameLabel + "Div");
                                                if (imageDiv != null)
                                                {
                                                    string result = "/images/placeholder.png";

                                                    imageDiv.Style.Add("background-image", "url(" + result + ")");
                                                }

                                                if (imageDiv != null)
                                                {
                                                    string result = "/upload/surface/" + sfd.surfaceFieldValueChar;

                                                    imageDiv.Style.Add("background-image", "url(" + result + ")");
                                                }
                                                bind = true;
                                                break;
                                            case (int)pNums.FieldType.Attachment:
                                                // Attachments and notes belong to the item whose id
                                                // is in parentItemIdLabel. They are bound only when
                                                // that id parses to a number above 0 and the
                                                // matching container exists.
                                                HtmlGenericControl divLabelfAttachments = (HtmlGenericControl)pnlSurfaceForm.FindControl(surfaceFieldNameLabel + "LabelfAttachments");
                                                int itemIdLabel = 0;
                                                int.TryParse(parentItemIdLabel, out itemIdLabel);
                                                if (divLabelfAttachments != null && itemIdLabel > 0)
                                                    BindAttachments(itemIdLabel, divLabelfAttachments, pSurfaceField.surfaceFieldName);
                                                break;
                                            case (int)pNums.FieldType.Notes:
                                                HtmlGenericControl divLabelfNotes = (HtmlGenericControl)pnlSurfaceForm.FindControl(surfaceFieldNameLabel + "LabelfNotes");
                                                int notesItemIdLabel = 0;
                                                int.TryParse(parentItemIdLabel, out notesItemIdLabel);
                                                if (divLabelfNotes != null && notesItemIdLabel > 0)
                                                    BindNotes(notesItemIdLabel, divLabelfNotes);

                                                break;
                                        }
                                    }
                                }
                            }
                        }
                        #endregion

                        // The caption shows the label's display name, or its controlText when set.
                        // labelText, which may hold the source field's name, is used only when
                        // both are empty.
                        Label captionLabelLabel = (Label)pnlSurfaceForm.FindControl("lbl" + surfaceFieldNameLabel + "Label");
                        if (captionLabelLabel != null)
                        {
                            if (!string.IsNullOrEmpty(surfaceFieldDisplayLabel))
                                captionLabelLabel.Text = surfaceFieldDisplayLabel;
                            else
                                captionLabelLabel.Text = labelText;
                        }

                        // The value is HTML-encoded before display, so stored text containing
                        // markup is shown as text. Image labels skip this step.
                        if (!bind)
                        {
                            Label valueLabel = (Label)pnlSurfaceForm.FindControl("lbl" + surfaceFieldNameLabel + "Value");
                            if (valueLabel != null)
                                valueLabel.Text = Server.HtmlEncode(labelValue);
                        }
                        #endregion
                    }
                    // filledGroupIds is never null here. The line only keeps it non-null.
                    filledGroupIds = (filledGroupIds == null) ? "" : filledGroupIds;
                }
                #endregion

                #region Declare_Textboxes
                // Plain text fields. Each gets the stored character value, a value from a Lookup
                // Field procedure, or nothing.
                var textboxes = dtFieldDisplay.Where(field => field.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Text));
                foreach (DataRow dr in textboxes.ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dr["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(dr["isCloneable"].ToString(), out isCloneable);

                    bool binding = (!isReadOnly) && (!isControlled);
                    if (isNew
                        || IsClone
                        || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            binding = true;

                    int fieldRecIdText = int.Parse(dr["recId"].ToString());
                    int groupRecIdText = int.Parse(dr["parentId"].ToString());
                    string textSurfaceFieldName = dr["surfaceFieldName"].ToString();

                    int actionTypeText = 0;
                    int.TryParse(dr["actionType"].ToString(), out actionTypeText);

                    int actionText = 0;
                    int.TryParse(dr["action"].ToString(), out actionText);

                    // The control's ID is the field name itself. A field with no such control is
                    // skipped entirely and does not count toward its group being filled.
                    TextBox textBox = (TextBox)pnlSurfaceForm.FindControl(textSurfaceFieldName);
                    if (textBox != null)
                    {
                        // Cleared first so that, when no stored value applies, the box is empty
                        // instead of keeping a value from view state.
                        textBox.Text = "";

                        // A Lookup Field takes its text from a stored procedure called with this
                        // field's id and this item's recId. Only the first column of the first row
                        // is used, and no row leaves the box empty. The box ends up disabled
                        // because binding is forced to false.
                        if (actionTypeText == (int)pNums.ActionType.Calculation && actionText == actionLookupField.recId)//Lookup Field
                        {
                            List<oDynamicParam> prms = new List<oDynamicParam>();
                            oDynamicParam prm = new oDynamicParam();
                            prm.paramDisplayName = "surfaceFieldId";
                            prm.paramObject = fieldRecIdText;
                            prms.Add(prm);

                            prm = new oDynamicParam();
                            prm.paramDisplayName = "surfaceItemId";
                            prm.paramObject = _surfaceItem.recId;
                            prms.Add(prm);

                            DataTable dtLookupField = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", prms, "pal_", false);
                            if (dtLookupField != null && dtLookupField.Rows.Count > 0)
                                textBox.Text = dtLookupField.Rows[0][0].ToString();
                            binding = false;
                        }
                        else if ((!IsClone) || (IsClone && isCloneable))
                        {
                            // Only the first stored row for the field is used.
                            foreach (DataRow drData in dtData.Where(data => data["surfaceFieldId"].ToString() == fieldRecIdText.ToString()).ToList())
                            {
                                textBox.Text = drData["surfaceFieldValueChar"].ToString();
                                break;
                            }
                        }
                        // Under STUD-1 on the Profiles app, an empty field whose name ends in Dean
                        // is remembered so the picklist region can fill it from the selected
                        // School. When several fields qualify, the last one processed is the one
                        // filled.
                        if (handler.ReturnSetup(false).code == "STUD-1")
                            if (SurfaceApp.name == "Profiles")
                                if (textSurfaceFieldName.EndsWith("Dean"))
                                    if (textBox.Text == "")
                                        deanTextBox = textBox;

                        // Under STUD-1 on the DeviceManagement app, any text field whose name
                        // contains Profiles is shown but not editable.
                        if (handler.ReturnSetup(false).code == "STUD-1")
                            if (SurfaceApp.name == "DeviceManagement")
                                if (textSurfaceFieldName.Contains("Profiles"))
                                    binding = false;

                        textBox.Enabled = binding;

                        // filledGroupIds collects the parent group ids of fields that hold
                        // data, as "|id|" tokens. For example, "|12||40|". The Expand Groups
                        // section opens only groups listed here. The delimiters keep id 1 from
                        // matching inside "|12|".
                        if (textBox.Text != "" && !filledGroupIds.Contains("|" + groupRecIdText + "|"))
                            filledGroupIds = filledGroupIds + "|" + groupRecIdText + "|";
                    }
                }
                #endregion

                #region Declare_Numberboxes
                // Whole-number fields. Several of the branches below fill them from a stored
                // procedure or an aggregate and then round down.
                var numboxes = dtFieldDisplay.Where(field => field.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Number));
                foreach (DataRow dr in numboxes.ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dr["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(dr["isCloneable"].ToString(), out isCloneable);

                    bool binding = (!isReadOnly) && (!isControlled);
                    if (isNew
                        || IsClone
                        || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            binding = true;

                    int fieldRecId = int.Parse(dr["recId"].ToString());
                    int groupRecId = int.Parse(dr["parentId"].ToString());
                    string surfaceFieldName = dr["surfaceFieldName"].ToString();
                    string surfaceFieldDisplay = dr["surfaceFieldDisplay"].ToString();
                    string controlledValue = dr["controlledValue"].ToString();

                    int actionType = 0;
                    int.TryParse(dr["actionType"].ToString(), out actionType);

                    int actionCode = 0;
                    int.TryParse(dr["action"].ToString(), out actionCode);

                    int actionSource = 0;
                    int.TryParse(dr["actionSource"].ToString(), out actionSource);
                    string actionValue = dr["actionValue"].ToString();

                    TextBox numberBox = (TextBox)pnlSurfaceForm.FindControl(surfaceFieldName);
                    if (numberBox != null)
                    {
                        // A controlled field shows the next number after controlledValue: "41"
                        // shows 42, and an empty or non-numeric value shows 1. The box is
                        // disabled. A computed or stored value further down replaces this number,
                        // so the incremented value stays only when nothing later applies, such as
                        // an item with no stored value for this field, or a clone whose field is
                        // not cloneable.
                        if (isControlled)
                        {
                            int cValue = 0;
                            int.TryParse(controlledValue, out cValue);

                            cValue++;
                            numberBox.Enabled = false;
                            numberBox.Text = cValue.ToString();
                        }
                        else
                            numberBox.Text = "";

                        // Under STUD-1 three fields are matched by the start of their display name
                        // and filled by stored procedures. This happens only when SurfaceAppItemId
                        // is not 0, and the box is then also locked. With an id of 0 the branch is
                        // still taken, so none of the later branches run and the box keeps its
                        // cleared or controlled value.
                        if (setup.code == "STUD-1" && surfaceFieldDisplay.StartsWith("% of Subjects Failed"))
                        {
                            if (SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> prms = new List<oDynamicParam>();
                                oDynamicParam prm = new oDynamicParam();
                                prm.paramDisplayName = "surfaceId";
                                prm.paramObject = _surfaceItem.surfaceId;
                                prms.Add(prm);

                                prm = new oDynamicParam();
                                prm.paramDisplayName = "surfaceItemId";
                                prm.paramObject = SurfaceAppItemId;
                                prms.Add(prm);

                                DataTable dtResult = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculatePercentageTertiarySubjectsFailed", prms, "pal_", false);
                                // The first column of the first row is rounded down, so 66.7 shows
                                // 66. An empty result leaves the box as it was. Convert.ToDecimal
                                // reads the text with the current culture.
                                if (dtResult != null)
                                    if (dtResult.Rows.Count > 0)
                                        if (dtResult.Rows[0][0].ToString() != "")
                                        {
                                            decimal pVal = Convert.ToDecimal(dtResult.Rows[0][0].ToString());
                                            numberBox.Text = Math.Floor(pVal).ToString();
                                        }

                                binding = false;
                            }
                        }
                        else if (setup.code == "STUD-1" && surfaceFieldDisplay.StartsWith("% of Subjects Passed"))
                        {
                            if (SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> prms = new List<oDynamicParam>();
                                oDynamicParam prm = new oDynamicParam();
                                prm.paramDisplayName = "surfaceId";
                                prm.paramObject = _surfaceItem.surfaceId;
                                prms.Add(prm);

                                prm = new oDynamicParam();
                                prm.paramDisplayName = "surfaceItemId";
                                prm.paramObject = SurfaceAppItemId;
                                prms.Add(prm);

                                DataTable dtResult = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculatePercentageTertiarySubjectsPassed", prms, "pal_", false);
                                if (dtResult != null)
                                    if (dtResult.Rows.Count > 0)
                                        if (dtResult.Rows[0][0].ToString() != "")
                                        {
                                            decimal pVal = Convert.ToDecimal(dtResult.Rows[0][0].ToString());
                                            numberBox.Text = Math.Floor(pVal).ToString();
                                        }

                                binding = false;
                            }
                        }
                        else if (setup.code == "STUD-1" && surfaceFieldDisplay.StartsWith("Course Aggregate"))
                        {
                            if (SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> prms = new List<oDynamicParam>();
                                oDynamicParam prm = new oDynamicParam();
                                prm.paramDisplayName = "surfaceId";
                                prm.paramObject = _surfaceItem.surfaceId;
                                prms.Add(prm);

                                prm = new oDynamicParam();
                                prm.paramDisplayName = "surfaceItemId";
                                prm.paramObject = SurfaceAppItemId;
                                prms.Add(prm);

                                DataTable dtResult = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculateTertiaryAggregate", prms, "pal_", false);
                                if (dtResult != null)
                                    if (dtResult.Rows.Count > 0)
                                        if (dtResult.Rows[0][0].ToString() != "")
                                        {
                                            decimal pVal = Convert.ToDecimal(dtResult.Rows[0][0].ToString());
                                            numberBox.Text = Math.Floor(pVal).ToString();
                                        }

                                binding = false;
                            }
                        }
                        else if ((!IsClone) || (IsClone && (!isControlled || (IsClone && isCloneable))))
                        {
                            // An Aggregation Sum field needs a whole number in actionValue;
                            // otherwise the box stays as it was. The sum is rounded down, so 12.9
                            // shows 12.
                            if (actionType == (int)pNums.ActionType.Aggregation && actionCode == actionSum.recId)//Aggregates
                            {
                                int aggregateSiteFieldId = 0;
                                if (int.TryParse(actionValue, out aggregateSiteFieldId))
                                {
                                    decimal sum = xData.GetSurfaceAggregationSum(aggregateSiteFieldId, actionSource, _surfaceItem.recId);
                                    numberBox.Text = Math.Floor(sum).ToString();
                                }
                            }
                            else if (actionType == 8 && actionCode == actionAggregateSum.recId)//Aggregates
                            {
                                decimal aggregateValue = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, actionValue);
                                numberBox.Text = Math.Floor(aggregateValue).ToString();
                            }
                            else if (actionType == 8 && actionCode == actionDistinctionCount.recId)//Aggregates
                            {
                                decimal aggregateValue = xData.GetSurfaceFieldAggregationDistinction(_surfaceItem.recId, actionValue);
                                numberBox.Text = Math.Floor(aggregateValue).ToString();
                            }
                            else if (actionType == 8 && actionCode == actionFailedCount.recId)//Aggregates
                            {
                                decimal aggregateValue = xData.GetSurfaceFieldAggregationFailed(_surfaceItem.recId, actionValue);
                                numberBox.Text = Math.Floor(aggregateValue).ToString();
                            }
                            else if (actionType == 8 && actionCode == actionPassedCount.recId)//Aggregates
                            {
                                decimal aggregateValue = xData.GetSurfaceFieldAggregationPassed(_surfaceItem.recId, actionValue);
                                numberBox.Text = Math.Floor(aggregateValue).ToString();
                            }
                            else
                            {
                                // Any other number field shows the first stored numeric value for
                                // the field.
                                foreach (DataRow drData in dtData.Where(data => data["surfaceFieldId"].ToString() == fieldRecId.ToString()).ToList())
                                {
                                    numberBox.Text = drData["surfaceFieldValueNum"].ToString();
                                    break;
                                }
                            }
                        }
                        // Aggregate number fields are disabled whatever the binding rule says,
                        // including an Aggregation Sum whose actionValue was not a number. Type 8
                        // fields with the Difference code, or any other code, follow the binding
                        // rule instead.
                        if ((actionType == (int)pNums.ActionType.Aggregation && actionCode == actionSum.recId)
                            || (actionType == 8 && actionCode == actionDistinctionCount.recId)
                            || (actionType == 8 && actionCode == actionFailedCount.recId)
                            || (actionType == 8 && actionCode == actionPassedCount.recId)
                            || (actionType == 8 && actionCode == actionAggregateSum.recId))//Aggregates
                            numberBox.Enabled = false;
                        else
                            numberBox.Enabled = binding;
                        if (numberBox.Text != "" && !filledGroupIds.Contains("|" + groupRecId + "|"))
                            filledGroupIds = filledGroupIds + "|" + groupRecId + "|";
                    }
                }
                #endregion

                #region Declare_Decimalboxes
                // Decimal fields. This region has the same shape as the number region, but results
                // go through returnFormattedDecimal instead of being rounded down.
                var decboxes = dtFieldDisplay.Where(field => field.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Decimal));
                foreach (DataRow dr in decboxes.ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dr["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(dr["isCloneable"].ToString(), out isCloneable);

                    bool binding = (!isReadOnly) && (!isControlled);
                    if (isNew
                        || IsClone
                        || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            binding = true;

                    int fieldRecId = int.Parse(dr["recId"].ToString());
                    int groupRecId = int.Parse(dr["parentId"].ToString());
                    string surfaceFieldName = dr["surfaceFieldName"].ToString();
                    string surfaceFieldDisplay = dr["surfaceFieldDisplay"].ToString();

                    int actionType = 0;
                    int.TryParse(dr["actionType"].ToString(), out actionType);

                    int actionCode = 0;
                    int.TryParse(dr["action"].ToString(), out actionCode);

                    int actionSource = 0;
                    int.TryParse(dr["actionSource"].ToString(), out actionSource);
                    string actionValue = dr["actionValue"].ToString();

                    TextBox decimalBox = (TextBox)pnlSurfaceForm.FindControl(surfaceFieldName);
                    if (decimalBox != null)
                    {
                        decimalBox.Text = "";

                        // Under STUD-1 a field whose display name starts with this text is filled
                        // by a stored procedure, and locked, when SurfaceAppItemId is not 0. The
                        // option parameter comes from the display name: "Primary" when it contains
                        // that word, else "Member" when it contains that word, else empty. A name
                        // containing both gives "Primary".
                        if (setup.code == "STUD-1" && surfaceFieldDisplay.StartsWith("Portion of Total Monthly Income"))
                        {
                            if (SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> prms = new List<oDynamicParam>();
                                oDynamicParam prm = new oDynamicParam();
                                prm.paramDisplayName = "surfaceId";
                                prm.paramObject = _surfaceItem.surfaceId;
                                prms.Add(prm);

                                prm = new oDynamicParam();
                                prm.paramDisplayName = "surfaceItemId";
                                prm.paramObject = SurfaceAppItemId;
                                prms.Add(prm);

                                prm = new oDynamicParam();
                                prm.paramDisplayName = "option";
                                prm.paramObject = surfaceFieldDisplay.Contains("Primary") ? "Primary" : (surfaceFieldDisplay.Contains("Member") ? "Member" : "");
                                prms.Add(prm);

                                DataTable dtResult = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_CalculatePortionOfTotalMonthlyIncome", prms, "pal_", false);
                                if (dtResult != null)
                                    if (dtResult.Rows.Count > 0)
                                        decimalBox.Text = utils.returnFormattedDecimal(dtResult.Rows[0][0].ToString(),false);

                                binding = false;
                            }
                        }
                        else if (actionType == (int)pNums.ActionType.Aggregation && actionCode == actionSum.recId)//Aggregates
                        {
                            int aggregateSiteFieldId = 0;
                            if (int.TryParse(actionValue, out aggregateSiteFieldId))
                            {
                                decimal decSum = xData.GetSurfaceAggregationSum(aggregateSiteFieldId, actionSource, _surfaceItem.recId);
                                decimalBox.Text = utils.returnFormattedDecimal(Convert.ToString(decSum),false);
                            }
                        }
                        else if (actionType == 8 && actionCode == actionAggregateSum.recId)//Aggregates
                        {
                            decimal aggregateValue = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, actionValue);
                            decimalBox.Text = utils.returnFormattedDecimal(Convert.ToString(aggregateValue),false);
                        }
                        else if (actionType == 8 && actionCode == actionDifference.recId)//Aggregates
                        {
                            decimal aggregateValue = xData.GetSurfaceFieldAggregationDiff(_surfaceItem.recId, actionValue);
                            decimalBox.Text = utils.returnFormattedDecimal(Convert.ToString(aggregateValue),false);
                        }
                        else if (actionType == 8 && actionCode == actionAggregateSum.recId)//Aggregates
                        {
                            decimal aggregateValue = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, actionValue);
                            decimalBox.Text = utils.returnFormattedDecimal(Convert.ToString(aggregateValue), false);
                        }
                        else if (actionType == 8 && actionCode == actionDifference.recId)//Aggregates
                        {
                            decimal aggregateValue = xData.GetSurfaceFieldAggregationDiff(_surfaceItem.recId, actionValue);
                            decimalBox.Text = utils.returnFormattedDecimal(Convert.ToString(aggregateValue), false);
                        }
                        else if ((!IsClone) || (IsClone && isCloneable))
                        {
                            foreach (DataRow drData in dtData.Where(data => data["surfaceFieldId"].ToString() == fieldRecId.ToString()).ToList())
                            {
                                decimalBox.Text = utils.returnFormattedDecimal(drData["surfaceFieldValueDecimal"].ToString(),false);
                                break;
                            }
                        }

                        // Every action type 8 decimal field is disabled, whatever its action code,
                        // and so is an Aggregation Sum field. All other decimal fields follow the
                        // binding rule.
                        if (actionType == (int)pNums.ActionType.Aggregation && actionCode == actionSum.recId)//Aggregates
                        {
                            decimalBox.Enabled = false;
                        }
                        else if (actionType == 8)//Aggregates
                        {
                            decimalBox.Enabled = false;
                        }
                        else
                            decimalBox.Enabled = binding;
                        if (decimalBox.Text != "" && !filledGroupIds.Contains("|" + groupRecId + "|"))
                            filledGroupIds = filledGroupIds + "|" + groupRecId + "|";
                    }
                }
                #endregion

                #region Declare_Picklist
                // Drop-down fields. Items come from a custom SQL source, a STUD-1 email procedure,
                // another surface, or a module type. The stored value is then selected and any
                // reason box is set up.
                var piclists = dtFieldDisplay.Where(field => field.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Picklist));
                foreach (DataRow dr in piclists.ToList())
                {
                    bool isCustomSource = false;
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;
                    bool.TryParse(dr["isCustomSource"].ToString(), out isCustomSource);
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dr["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(dr["isCloneable"].ToString(), out isCloneable);

                    bool binding = (!isReadOnly) && (!isControlled);
                    if (isNew
                        || IsClone
                        || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            binding = true;

                    int fieldRecId = int.Parse(dr["recId"].ToString());
                    int groupRecId = int.Parse(dr["parentId"].ToString());
                    string surfaceFieldName = dr["surfaceFieldName"].ToString();
                    string surfaceFieldDisplay = dr["surfaceFieldDisplay"].ToString();
                    string relationalObject = dr["relationalObject"].ToString();
                    string relationalFields = dr["relationalFields"].ToString();
                    string relationalValues = dr["relationalValues"].ToString();
                    string relationalOrderBy = dr["relationalOrderBy"].ToString();
                    string relationalWhere = dr["relationalWhere"].ToString();

                    int relationalCategoryId = 0;
                    int.TryParse(dr["lookupCategory"].ToString(), out relationalCategoryId);

                    DropDownList ddPIC = (DropDownList)pnlSurfaceForm.FindControl(surfaceFieldName);

                    // A picklist may have a reason text box, "reason" plus the field name, and a
                    // validator, "req" plus the field name. Both are optional.
                    TextBox tbReason = (TextBox)pnlSurfaceForm.FindControl("reason" + surfaceFieldName);
                    RequiredFieldValidator rfvReason = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + surfaceFieldName);

                    if (tbReason != null)
                        tbReason.Text = "";

                    if (ddPIC != null)
                    {
                        if (!saveGC)
                        {
                            // A custom source builds a query from the field's settings:
                            // relationalValues is the value column, and the relationalFields
                            // columns are joined with a space into the Display column. For
                            // example, values Id, fields FirstName,LastName and object People give
                            // "Select Id, FirstName + ' ' + LastName AS Display FROM People ",
                            // with WHERE and ORDER By added when set. A "select" item with value 0
                            // is put first.
                            if (isCustomSource)
                            {
                                if (relationalObject != string.Empty)
                                {
                                    string displayExpression = string.Empty;
                                    foreach (string column in relationalFields.Split(char.Parse(",")))
                                    {
                                        if (displayExpression == string.Empty)
                                            displayExpression = column;
                                        else
                                            displayExpression = displayExpression + " + ' ' + " + column;
                                    }

                                    string sql = "Select " + relationalValues + ", " + displayExpression + " AS Display FROM " + relationalObject + " ";
                                    if (relationalWhere != string.Empty)
                                        sql = sql + "WHERE " + relationalWhere + " ";
                                    if (relationalOrderBy != string.Empty)
                                        sql = sql + "ORDER By " + relationalOrderBy + " ";

                                    DataTable dt = xData.GetCustomTypedTable(sql, false);
                                    ddPIC.DataSource = dt;
                                    ddPIC.DataTextField = "Display";
                                    ddPIC.DataValueField = relationalValues;
                                    ddPIC.DataBind();
                                    ddPIC.Items.Insert(0, new ListItem("select", "0"));
                                }
                            }
                            else
                            {
                                // Without a custom source the selection is cleared, so a value
                                // from view state is not carried over.
                                ddPIC.SelectedIndex = -1;
                            }
                            // Under STUD-1, email picklists on the DeviceManagement and Mentorship
                            // apps list profile email addresses, with option "1" for
                            // DeviceManagement and "2" for Mentorship apps. A "Select" item with
                            // value 0 goes first even when the procedure returned nothing. These
                            // bindings run after the custom source, so when both apply the later
                            // binding replaces the items.
                            if (handler.ReturnSetup(false).code == "STUD-1"
                                && (SurfaceApp.name == "DeviceManagement" || SurfaceApp.name.StartsWith("Mentorship"))
                                && surfaceFieldName.EndsWith("Email"))
                            {
                                List<oDynamicParam> prms = new List<oDynamicParam>();
                                oDynamicParam prm = new oDynamicParam();
                                prm.paramDisplayName = "option";
                                prm.paramObject = SurfaceApp.name == "DeviceManagement" ? "1" : "2";
                                prms.Add(prm);

                                DataTable dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetProfileEmailAddresses", prms, "pal_", false);
                                if (dt != null)
                                {
                                    ddPIC.DataSource = dt;
                                    ddPIC.DataValueField = "itemId";
                                    ddPIC.DataTextField = "Email";
                                    ddPIC.DataBind();
                                }

                                ddPIC.Items.Insert(0, new ListItem("Select", "0"));
                            }
                            else if (relationalObject.Length > 0 && relationalObject != "0")
                            {
                                // For "oSurface", relationalFields holds a surface id, and that
                                // surface's items fill the list. With no items the list shows one
                                // "No available items" entry and is disabled; otherwise "Select"
                                // with value 0 goes first.
                                if (relationalObject == "oSurface")
                                {
                                    int relationalObjectValues = 0;
                                    int.TryParse(dr["relationalFields"].ToString(), out relationalObjectValues);

                                    DataTable dt = xData.GetSurfaceModulePicklist(relationalObjectValues);
                                    ddPIC.DataSource = dt;
                                    ddPIC.DataTextField = "DataText";
                                    ddPIC.DataValueField = "DataValue";
                                    ddPIC.DataBind();

                                    if (ddPIC.Items.Count == 0)
                                    {
                                        binding = false;
                                        ddPIC.Items.Insert(0, new ListItem("No available items", "0"));
                                    }
                                    else
                                        ddPIC.Items.Insert(0, new ListItem("Select", "0"));
                                }
                                else
                                {
                                    // Any other relational object names a type in the same
                                    // assembly as oModule. The oModule row with that objectName
                                    // gives the value and display column names, and the records
                                    // fetched for that type with empty criteria become the data
                                    // source. With several module rows, the last one's column
                                    // names are used. An empty result is handled as for oSurface.
                                    Type t = typeof(oModule).Assembly.GetType(relationalObject);

                                    foreach (DataRow moduleData in xData.GetTypedByCriteriaSpecificTable("recId", typeof(oModule), "objectName", relationalObject, "", "pal_", false).Rows)
                                    {
                                        ddPIC.DataSource = xData.GetTypedByCriteriaSpecificTable("recId", t, "", "", "", "pal_", false);
                                        ddPIC.DataValueField = moduleData["valueField"].ToString();
                                        ddPIC.DataTextField = moduleData["displayField"].ToString();
                                    }

                                    ddPIC.DataBind();

                                    if (ddPIC.Items.Count == 0)
                                    {
                                        binding = false;
                                        ddPIC.Items.Insert(0, new ListItem("No available items", "0"));
                                    }
                                    else
                                        ddPIC.Items.Insert(0, new ListItem("Select", "0"));
                                }
                            }
                            if (!IsClone
                                || (IsClone
                                    && isCloneable))
                            {
                                // Stored rows for this field decide the selection. Every path
                                // through the loop ends in a break, so only the first row is used.
                                var dataPICRows = dtData.Where(dataPIC => dataPIC.Field<int>("surfaceFieldId").Equals(fieldRecId));
                                if (dataPICRows.Count() > 0)
                                {
                                    foreach (DataRow drData in dataPICRows.ToList())
                                    {
                                        string recIdValueChar = drData["surfaceFieldValueChar"].ToString();

                                        // Under STUD-1 the email picklists store the email text,
                                        // so the item is selected by text and the reason handling
                                        // is skipped.
                                        if (handler.ReturnSetup(false).code == "STUD-1")
                                            if (SurfaceApp.name == "DeviceManagement" || SurfaceApp.name.StartsWith("Mentorship"))
                                                if (surfaceFieldName.EndsWith("Email"))
                                                {
                                                    if (ddPIC.Items.FindByText(recIdValueChar) != null)
                                                        ddPIC.Items.FindByText(recIdValueChar).Selected = true;
                                                    break;
                                                }
                                        // For "oSurface" lists, the stored character value is the
                                        // item's display text; text not found in the list leaves
                                        // nothing selected and skips the reason box. For module
                                        // lists, the stored character value is the item's value.
                                        if (relationalObject.Length > 0 && relationalObject != "0")
                                            if (relationalObject == "oSurface")
                                            {
                                                if (ddPIC.Items.FindByText(recIdValueChar) == null)
                                                    break;

                                                ddPIC.Items.FindByText(recIdValueChar).Selected = true;

                                                // Under STUD-1 on the Profiles app, selecting a
                                                // School also fills the Dean box captured by the
                                                // text-box region, but only if that box was empty.
                                                // The Dean comes from the School Setup surface.
                                                if (handler.ReturnSetup(false).code == "STUD-1")
                                                    if (SurfaceApp.name == "Profiles")
                                                        if (surfaceFieldName.EndsWith("School"))
                                                            if (deanTextBox != null)
                                                                if (recIdValueChar != "")
                                                                {
                                                                    String school = recIdValueChar;

                                                                    foreach (oSurface schoolSetup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "surface", "School Setup", "", "pal_", false))
                                                                    {
                                                                        // Reads the School Setup surface through the paged
                                                                        // query with 0 and 100 as its paging arguments, then
                                                                        // finds its school and dean columns by name suffix.
                                                                        // If several columns end the same way, the last one
                                                                        // wins. Rows are compared by exact school text, and
                                                                        // the first matching row's dean is copied. Without
                                                                        // both columns nothing is filled.
                                                                        DataTable dtSetups = xData.GetSurfaceQueryDataPaged(schoolSetup.recId, 0, 100, "", "", User.recId, 0, "", false);

                                                                        //loop through data and find the required columns
                                                                        DataColumn dcSchool = null;
                                                                        DataColumn dcDean = null;
                                                                        foreach (DataColumn col in dtSetups.Columns)
                                                                        {
                                                                            if (col.ColumnName.EndsWith("School"))
                                                                                dcSchool = col;
                                                                            if (col.ColumnName.EndsWith("Dean"))
                                                                                dcDean = col;
                                                                        }

                                                                        if (dcSchool != null && dcDean != null)
                                                                        {
                                                                            foreach (DataRow setupRow in dtSetups.Rows)
                                                                            {
                                                                                if (setupRow[dcSchool].ToString() == school)
                                                                                {
                                                                                    deanTextBox.Text = setupRow[dcDean].ToString();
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
                                                if (ddPIC.Items.FindByValue(recIdValueChar) != null)
                                                    ddPIC.SelectedValue = recIdValueChar;
                                                break;
                                            }

                                        // Plain lookup picklists store the lookup id in
                                        // surfaceFieldLookupID. A missing or non-numeric id
                                        // becomes 0, which selects the value-0 entry when the list
                                        // has one.
                                        int recIdValueNum = 0;
                                        int.TryParse(drData["surfaceFieldLookupID"].ToString(), out recIdValueNum);

                                        if (ddPIC.Items.FindByValue(recIdValueNum.ToString()) != null)
                                            ddPIC.SelectedValue = recIdValueNum.ToString();

                                        // The reason box shows the stored character text. It is
                                        // visible only if the field's lookup category has at least
                                        // one lookup that wants a reason, and editable only when
                                        // the selected lookup wants one; in that case the
                                        // validator is pointed at the box. A selected lookup that
                                        // wants no reason also clears the text.
                                        if (tbReason != null)
                                        {
                                            tbReason.Text = recIdValueChar;

                                            var reasonLookups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", relationalCategoryId + ",1", "", "pal_", false);
                                            if (reasonLookups != null && reasonLookups.Count > 0)
                                            {
                                                tbReason.Visible = true;
                                                tbReason.Enabled = false;

                                                foreach (oSurfaceLookup sl in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", recIdValueNum.ToString(), "", "pal_", false))
                                                {
                                                    if (sl.wantsReason)
                                                    {
                                                        tbReason.Enabled = true;

                                                        if (rfvReason != null)
                                                            rfvReason.ControlToValidate = tbReason.ID;
                                                    }
                                                    else
                                                    {
                                                        tbReason.Enabled = false;
                                                        tbReason.Text = "";
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                tbReason.Visible = false;
                                            }
                                        }
                                        break;
                                    }
                                }
                                else
                                {
                                    #region Declare_Blank
                                    // With no stored value the reason box starts disabled. It is
                                    // visible only when the category has some lookup that wants a
                                    // reason, so it can be enabled later when such a lookup is
                                    // chosen.
                                    if (tbReason != null)
                                    {
                                        tbReason.Enabled = false;
                                        var reasonLookups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", relationalCategoryId + ",1", "", "pal_", false);
                                        if (reasonLookups != null && reasonLookups.Count > 0)
                                            tbReason.Visible = true;
                                        else
                                            tbReason.Visible = false;
                                    }
                                    #endregion
                                }
                            }
                            else
                            {
                                #region Declare_Blank
                                // A clone of a field that is not cloneable treats its reason box
                                // the same way as a field with no stored value.
                                if (tbReason != null)
                                {
                                    tbReason.Enabled = false;
                                    var reasonLookups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", relationalCategoryId + ",1", "", "pal_", false);
                                    if (reasonLookups != null && reasonLookups.Count > 0)
                                        tbReason.Visible = true;
                                    else
                                        tbReason.Visible = false;
                                }
                                #endregion
                            }

                            // Disabled picklists also lock their reason box, so a reason cannot be
                            // edited on its own.
                            ddPIC.Enabled = binding;

                            if (tbReason != null && !ddPIC.Enabled)
                                tbReason.Enabled = false;

                            // Runs after the selection is set, so SetPatientType sees the stored
                            // patient type.
                            if (surfaceFieldName == "PatientType_PatientType_PatientType")
                                SetPatientType("PatientType_PatientType_PatientType");

                            // A picklist counts as filled only when something other than the
                            // value-0 entry is selected.
                            if (ddPIC.SelectedItem != null && ddPIC.SelectedIndex != -1 && ddPIC.SelectedValue != "0")
                                if (!filledGroupIds.Contains("|" + groupRecId + "|"))
                                    filledGroupIds = filledGroupIds + "|" + groupRecId + "|";
                        }

                        // Lists that post back on change run their show-and-hide action for the
                        // current selection, so dependent controls match the loaded value without
                        // a user change.
                        if (ddPIC.AutoPostBack)
                            SetToggleViewActionVisibilityPicklist(ddPIC);
                    }
                }
                #endregion

                #region Declare_Lists
                // Multi-select list boxes. Items come from a module type, as in the picklist
                // region, and several stored values can be selected.
                var cpiclists = dtFieldDisplay.Where(field => field.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.ListBox));

                foreach (DataRow dr in cpiclists.ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dr["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(dr["isCloneable"].ToString(), out isCloneable);

                    bool binding = (!isReadOnly) && (!isControlled);
                    if (isNew
                        || IsClone
                        || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            binding = true;

                    int fieldRecId = int.Parse(dr["recId"].ToString());
                    int groupRecId = int.Parse(dr["parentId"].ToString());
                    string surfaceFieldName = dr["surfaceFieldName"].ToString();
                    string relationalObject = dr["relationalObject"].ToString();
                    int relationalCategoryId = 0;
                    int.TryParse(dr["lookupCategory"].ToString(), out relationalCategoryId);

                    ListBox listBox = (ListBox)pnlSurfaceForm.FindControl(surfaceFieldName);

                    if (listBox != null)
                    {
                        // Items are bound from the module type named by relationalObject, using
                        // the column names of the last matching oModule row. Without a relational
                        // object the list keeps its markup items.
                        if (relationalObject.Length > 0 && relationalObject != "0")
                        {
                            Type t = typeof(oModule).Assembly.GetType(relationalObject);

                            foreach (DataRow moduleData in xData.GetTypedByCriteriaSpecificTable("recId", typeof(oModule), "objectName", relationalObject, "", "pal_", false).Rows)
                            {
                                listBox.DataSource = xData.GetTypedByCriteriaSpecificTable("recId", t, "", "", "", "pal_", false);
                                listBox.DataValueField = moduleData["valueField"].ToString();
                                listBox.DataTextField = moduleData["displayField"].ToString();
                            }

                            listBox.DataBind();
                        }

                        // Cleared so that only stored values end up selected.
                        listBox.ClearSelection();

                        var matchingValues = dtData.Where(dataPIC => dataPIC.Field<int>("surfaceFieldId").Equals(fieldRecId));

                        if (!IsClone
                            || (IsClone
                                && isCloneable))
                        {
                            // Unlike the single-value regions, every stored row is applied. Values
                            // are comma-separated, so "3,9" selects the items with values 3 and 9;
                            // values with no item are ignored.
                            foreach (DataRow drData in matchingValues.ToList())
                            {
                                string selectedValues = drData["surfaceFieldValueChar"].ToString();

                                string[] selectedValuesArr = selectedValues.Split(',');

                                for (int i = 0; i < selectedValuesArr.Length; i++)
                                {
                                    string value = selectedValuesArr[i];
                                    foreach (ListItem li in listBox.Items)
                                    {
                                        if (li.Value == value)
                                        {
                                            li.Selected = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        listBox.Enabled = binding;

                        // The list counts as filled when at least one item is selected.
                        if (listBox.GetSelectedIndices().Count() > 0)
                            if (!filledGroupIds.Contains("|" + groupRecId + "|"))
                                filledGroupIds = filledGroupIds + "|" + groupRecId + "|";
                    }
                }
                #endregion

                #region Declare_Date
                // Date fields, shown as text in the format chosen by surfaceDateTypeId.
                var dates = dtFieldDisplay.Where(field => field.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Date));
                foreach (DataRow dr in dates.ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dr["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(dr["isCloneable"].ToString(), out isCloneable);

                    bool binding = (!isReadOnly) && (!isControlled);
                    if (isNew
                        || IsClone
                        || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            binding = true;

                    int fieldRecId = int.Parse(dr["recId"].ToString());
                    int groupRecId = int.Parse(dr["parentId"].ToString());
                    string surfaceFieldName = dr["surfaceFieldName"].ToString();
                    // Unlike the other flags, this one uses bool.Parse, so an empty or non-boolean
                    // defaultToCurrent throws and ends in the catch block.
                    bool defaultToCurrent = bool.Parse(dr["defaultToCurrent"].ToString());
                    string defaultValue = dr["defaultValue"].ToString();

                    int surfaceDateTypeId = 0;
                    int.TryParse(dr["surfaceDateTypeId"].ToString(), out surfaceDateTypeId);

                    TextBox dateBox = (TextBox)pnlSurfaceForm.FindControl(surfaceFieldName);
                    if (dateBox != null)
                    {
                        string dateFormat = "dd/MM/yyyy";
                        if (surfaceDateTypeId == pNums.SurfaceDateType.MonthYear)
                            dateFormat = "MMMM yyyy";
                        else if (surfaceDateTypeId == pNums.SurfaceDateType.Year)
                            dateFormat = "yyyy";

                        // The box starts with today's date when defaultToCurrent is set, else with
                        // the configured default text as it stands, else empty. Stored data below
                        // replaces it.
                        if (defaultToCurrent)
                            dateBox.Text = DateTime.Now.ToString(dateFormat);
                        else
                        {
                            if (defaultValue != "")
                                dateBox.Text = defaultValue;
                            else
                                dateBox.Text = "";
                        }

                        // A clone copies the stored date unless the field defaults to today and is
                        // not cloneable; such a field keeps today's date.
                        if ((!IsClone)
                            || (IsClone
                                && !defaultToCurrent)
                            || (IsClone
                                && isCloneable))
                        {
                            foreach (DataRow drData in dtData.Where(data => data["surfaceFieldId"].ToString() == fieldRecId.ToString()).ToList())
                            {
                                // The stored date is shown in the field's format, and the value
                                // 1900/01/01 is treated as no date and shows an empty box. An
                                // empty stored value leaves the default in place.
                                if (drData["surfaceFieldValueDate"].ToString() != "")
                                {
                                    dateBox.Text = DateTime.Parse(drData["surfaceFieldValueDate"].ToString()).ToString(dateFormat);
                                    if (DateTime.Parse(drData["surfaceFieldValueDate"].ToString()) == DateTime.Parse("1900/01/01"))
                                        dateBox.Text = "";
                                }
                                // A date marks its group filled only when it is a real stored date
                                // that differs, in the field's format, from today and from the
                                // item's creation date. A date equal to one of these defaults does
                                // not open the group, for example a stored date that is the day
                                // the item was created.
                                if (dateBox.Text != "")
                                    if (dateBox.Text != DateTime.Now.ToString(dateFormat))
                                        if(dateBox.Text != _surfaceItem.dateCreated.ToString(dateFormat))
                                            if (drData["surfaceFieldValueDate"].ToString() != "" && DateTime.Parse(drData["surfaceFieldValueDate"].ToString()) != DateTime.Parse("1900/01/01"))
                                                if (!filledGroupIds.Contains("|" + groupRecId + "|"))
                                                    filledGroupIds = filledGroupIds + "|" + groupRecId + "|";
                            }
                        }
                        dateBox.Enabled = binding;
                    }
                }
                #endregion

                #region Declare_Checkbox
                // Single check boxes, unchecked unless a stored value says otherwise.
                var boxes = dtFieldDisplay.Where(field => field.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Checkbox));
                foreach (DataRow dr in boxes.ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dr["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(dr["isCloneable"].ToString(), out isCloneable);

                    bool binding = (!isReadOnly) && (!isControlled);
                    if (isNew
                        || IsClone
                        || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            binding = true;

                    int fieldRecId = int.Parse(dr["recId"].ToString());
                    int groupRecId = int.Parse(dr["parentId"].ToString());
                    string surfaceFieldName = dr["surfaceFieldName"].ToString();

                    CheckBox checkBox = (CheckBox)pnlSurfaceForm.FindControl(surfaceFieldName);
                    if (checkBox != null)
                    {
                        checkBox.Checked = false;

                        if ((!IsClone)
                            || (IsClone
                                && isCloneable))
                        {
                            foreach (DataRow drData in dtData.Where(data => data["surfaceFieldId"].ToString() == fieldRecId.ToString()).ToList())
                            {
                                // An empty stored value leaves the box unchecked.
                                if (drData["surfaceFieldValueBool"].ToString() != "")
                                    checkBox.Checked = bool.Parse(drData["surfaceFieldValueBool"].ToString());
                                // Only the first stored row is used.
                                break;
                            }
                        }
                        checkBox.Enabled = binding;

                        // An unchecked box never marks its group filled, so a stored false counts
                        // as empty.
                        if (checkBox.Checked)
                            if (!filledGroupIds.Contains("|" + groupRecId + "|"))
                                filledGroupIds = filledGroupIds + "|" + groupRecId + "|";
                    }
                }
                #endregion

                #region Declare_Radios
                // Radio lists work like picklists without a placeholder item. They also drive the
                // injury-on-duty groups and the reason box.
                var radios = dtFieldDisplay.Where(field => field.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.RadioList));
                foreach (DataRow dr in radios.ToList())
                {
                    bool isCustomSource = false;
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool isCloneable = false;
                    bool.TryParse(dr["isCustomSource"].ToString(), out isCustomSource);
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dr["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(dr["required"].ToString(), out required);
                    bool.TryParse(dr["isCloneable"].ToString(), out isCloneable);

                    bool binding = (!isReadOnly) && (!isControlled);
                    if (isNew
                        || IsClone
                        || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            binding = true;

                    int fieldRecId = int.Parse(dr["recId"].ToString());
                    int groupRecId = int.Parse(dr["parentId"].ToString());
                    string surfaceFieldName = dr["surfaceFieldName"].ToString();

                    string relationalObject = dr["relationalObject"].ToString();
                    string relationalFields = dr["relationalFields"].ToString();
                    string relationalValues = dr["relationalValues"].ToString();
                    string relationalOrderBy = dr["relationalOrderBy"].ToString();
                    string relationalWhere = dr["relationalWhere"].ToString();

                    int relationalCategoryId = 0;
                    int.TryParse(dr["lookupCategory"].ToString(), out relationalCategoryId);

                    RadioButtonList radioList = (RadioButtonList)pnlSurfaceForm.FindControl(surfaceFieldName);

                    TextBox tbReason = (TextBox)pnlSurfaceForm.FindControl("reason" + surfaceFieldName);
                    RequiredFieldValidator rfvReason = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + surfaceFieldName);

                    if (radioList != null)
                    {
                        // A custom source is queried with the same SQL shape as in the picklist
                        // region.
                        if (isCustomSource)
                        {
                            if (relationalObject != string.Empty)
                            {
                                string displayExpression = string.Empty;
                                foreach (string column in relationalFields.Split(char.Parse(",")))
                                {
                                    if (displayExpression == string.Empty)
                                        displayExpression = column;
                                    else
                                        displayExpression = displayExpression + " + ' ' + " + column;
                                }

                                string sql = "Select " + relationalValues + ", " + displayExpression + " AS Display FROM " + relationalObject + " ";
                                if (relationalWhere != string.Empty)
                                    sql = sql + "WHERE " + relationalWhere + " ";
                                if (relationalOrderBy != string.Empty)
                                    sql = sql + "ORDER By " + relationalOrderBy + " ";

                                DataTable dt = xData.GetCustomTypedTable(sql, false);
                                radioList.DataSource = dt;
                                radioList.DataTextField = "Display";
                                radioList.DataValueField = relationalValues;
                                radioList.DataBind();
                            }
                        }
                        else
                        {
                            // Without a custom source, the selection and the reason box are reset.
                            // The reason box is visible only when the category has a lookup that
                            // wants a reason.
                            radioList.SelectedIndex = -1;
                            if (tbReason != null)
                            {
                                tbReason.Text = "";
                                tbReason.Enabled = false;
                                var reasonLookups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", relationalCategoryId + ",1", "", "pal_", false);
                                if (reasonLookups != null && reasonLookups.Count > 0)
                                    tbReason.Visible = true;
                                else
                                    tbReason.Visible = false;
                            }
                        }

                        if ((!IsClone)
                            || (IsClone
                                && isCloneable))
                        {
                            var dataPICRows = dtData.Where(dataPIC => dataPIC.Field<int>("surfaceFieldId").Equals(fieldRecId));
                            if (dataPICRows.Count() > 0)
                            {
                                foreach (DataRow drData in dataPICRows.ToList())
                                {
                                    string recIdValueChar = drData["surfaceFieldValueChar"].ToString();
                                    int lookupId = 0;
                                    int.TryParse(drData["surfaceFieldLookupID"].ToString(), out lookupId);

                                    // A custom-source list stores the item's value in the
                                    // character column; other lists store the lookup id. A value
                                    // not in the list leaves the selection unchanged.
                                    if (isCustomSource)
                                    {
                                        if (radioList.Items.FindByValue(recIdValueChar) != null)
                                            radioList.SelectedValue = recIdValueChar;
                                    }
                                    else
                                        if (radioList.Items.FindByValue(lookupId.ToString()) != null)
                                        radioList.SelectedValue = lookupId.ToString();

                                    // This one radio list decides which of the two groups skipped
                                    // in the group region is shown. Employer details show when
                                    // "Yes" is selected, and medical aid shows otherwise,
                                    // including when nothing is selected. Both update panels are
                                    // refreshed so a partial postback redraws them.
                                    if (radioList.ID == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryOnDuty")
                                    {
                                        Control divLabelfInjuryOnDuty = pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty");
                                        if (divLabelfInjuryOnDuty != null)
                                            divLabelfInjuryOnDuty.Visible = radioList.SelectedItem != null && radioList.SelectedItem.Text == "Yes";
                                        Control divLabelfNotInjuryOnDuty = pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable");
                                        if (divLabelfNotInjuryOnDuty != null)
                                            divLabelfNotInjuryOnDuty.Visible = radioList.SelectedItem == null || radioList.SelectedItem.Text != "Yes";
                                        UpdatePanel upPnlInjury = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty");
                                        if (upPnlInjury != null)
                                            upPnlInjury.Update();
                                        UpdatePanel upPnlNotInjury = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable");
                                        if (upPnlNotInjury != null)
                                            upPnlNotInjury.Update();
                                    }

                                    // The reason text comes from the character column. Unlike the
                                    // picklist region, the category is the selected lookup's own
                                    // categoryId. The validator is pointed at the box and enabled
                                    // only when the field is required. If the selected lookup
                                    // wants no reason, the box is disabled but its text is kept.
                                    if (tbReason != null)
                                    {
                                        tbReason.Text = "";

                                        tbReason.Text = recIdValueChar;

                                        foreach (oSurfaceLookup sl in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", lookupId.ToString(), "", "pal_", false))
                                        {
                                            ArrayList reasonLookups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", sl.categoryId + ",1", "", "pal_", false);
                                            if (reasonLookups != null && reasonLookups.Count > 0)
                                            {
                                                tbReason.Visible = true;
                                                if (sl.wantsReason)
                                                {
                                                    tbReason.Enabled = true;

                                                    if (rfvReason != null)
                                                    {
                                                        if (required)
                                                        {
                                                            rfvReason.ControlToValidate = tbReason.ID;
                                                            rfvReason.Enabled = true;
                                                        }
                                                        else
                                                        {
                                                            rfvReason.Enabled = false;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    tbReason.Enabled = false;
                                                }
                                            }
                                            else
                                            {
                                                tbReason.Visible = false;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With no stored value, the medical aid group shows and the
                                // employer group is hidden.
                                if (radioList.ID == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryOnDuty")
                                {
                                    Control divLabelfInjuryOnDuty = pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty");
                                    if (divLabelfInjuryOnDuty != null)
                                        divLabelfInjuryOnDuty.Visible = false;
                                    Control divLabelfNotInjuryOnDuty = pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable");
                                    if (divLabelfNotInjuryOnDuty != null)
                                        divLabelfNotInjuryOnDuty.Visible = true;
                                    UpdatePanel upPnlInjury = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty");
                                    if (upPnlInjury != null)
                                        upPnlInjury.Update();
                                    UpdatePanel upPnlNotInjury = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable");
                                    if (upPnlNotInjury != null)
                                        upPnlNotInjury.Update();
                                }
                            }
                        }

                        // Runs before Enabled is set, so the show-and-hide action sees the list's
                        // loaded selection.
                        if (radioList.AutoPostBack)
                            SetToggleViewActionVisibilityRadioButtonList(radioList);

                        radioList.Enabled = binding;

                        // A disabled list also locks its reason box.
                        if (tbReason != null)
                            if(!radioList.Enabled)
                                tbReason.Enabled = false;

                        if (radioList.SelectedItem != null)
                            if (!filledGroupIds.Contains("|" + groupRecId + "|"))
                                filledGroupIds = filledGroupIds + "|" + groupRecId + "|";
                    }
                }
                #endregion

                #region Declare_CalendarInterval
                // Fields of type 20 are shown as plain text boxes holding their stored character
                // value.
                var caps = dtFieldDisplay.Where(field => field.Field<int>("surfaceFieldTypeId").Equals(20));
                foreach (DataRow dr in caps.ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dr["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(dr["required"].ToString(), out required);

                    bool binding = (!isReadOnly) && (!isControlled);
                    if (isNew
                        || IsClone
                        || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            binding = true;

                    int fieldRecId = int.Parse(dr["recId"].ToString());
                    int groupRecId = int.Parse(dr["parentId"].ToString());
                    string surfaceFieldName = dr["surfaceFieldName"].ToString();

                    TextBox captionBox = (TextBox)pnlSurfaceForm.FindControl(surfaceFieldName);
                    if (captionBox != null)
                    {
                        captionBox.Text = "";

                        var matchingValues = dtData.Where(dataPIC => dataPIC.Field<int>("surfaceFieldId").Equals(fieldRecId));
                        // Every stored row is written in turn, so the last row wins. Unlike most
                        // regions there is no clone check, so a clone copies this value whether or
                        // not the field is cloneable.
                        if (matchingValues.Count() > 0)
                        {
                            foreach (DataRow drData in matchingValues.ToList())
                            {
                                captionBox.Text = drData["surfaceFieldValueChar"].ToString();
                            }
                        }
                        captionBox.Enabled = binding;

                        if (captionBox.Text != "" && !filledGroupIds.Contains("|" + groupRecId + "|"))
                            filledGroupIds = filledGroupIds + "|" + groupRecId + "|";
                    }
                }
                #endregion

                #region Declare_CalculatedFields
                // Calculated fields. Lookup and Aggregation Sum are computed, Divide and Age show
                // their own results, and other values come from storage; code generation and
                // action type 8 aggregation may then override the result.
                var calculatedFields = dtFieldDisplay.Where(field => field.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.CalculatedLookup));
                foreach (DataRow dr in calculatedFields.ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool isCloneable = false;
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dr["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(dr["required"].ToString(), out required);
                    bool.TryParse(dr["isCloneable"].ToString(), out isCloneable);

                    bool binding = (!isReadOnly) && (!isControlled);
                    if (isNew
                        || IsClone
                        || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            binding = true;

                    int fieldRecId = int.Parse(dr["recId"].ToString());
                    int groupRecId = int.Parse(dr["parentId"].ToString());
                    int surfaceId = int.Parse(dr["surfaceId"].ToString());
                    string surfaceFieldName = dr["surfaceFieldName"].ToString();
                    string controlledValue = dr["controlledValue"].ToString();

                    int actionType = 0;
                    int.TryParse(dr["actionType"].ToString(), out actionType);

                    int actionCode = 0;
                    int.TryParse(dr["action"].ToString(), out actionCode);

                    int actionSource = 0;
                    int.TryParse(dr["actionSource"].ToString(), out actionSource);
                    string actionValue = dr["actionValue"].ToString();

                    TextBox tbCalculatedField = (TextBox)pnlSurfaceForm.FindControl(surfaceFieldName);
                    if (tbCalculatedField != null)
                    {
                        tbCalculatedField.Text = "";

                        // Same steps as the Lookup case in the label region. The number comes from
                        // the field whose recId is actionSource, read from this item's stored
                        // data, with the last row winning, and CalculateLookup produces the text.
                        // No stored source value leaves the box empty.
                        if (actionType == (int)pNums.ActionType.Calculation && actionCode == actionLookup.recId)//Lookup
                        {
                            decimal dividend = 0;
                            bool success = false;

                            foreach (DataRow drSource in dtFieldDisplay.Where(src => src.Field<int>("recId").Equals(actionSource)).ToList())
                            {
                                int sourceRecId = int.Parse(drSource["recId"].ToString());
                                int sourceFieldTypeId = int.Parse(drSource["surfaceFieldTypeId"].ToString());
                                var sourceData = dtData.Where(data => data.Field<int>("surfaceFieldId").Equals(sourceRecId));
                                if (sourceData.Count() > 0)
                                {
                                    foreach (DataRow drSourceData in sourceData.ToList())
                                    {
                                        int numValue = 0;
                                        int.TryParse(drSourceData["surfaceFieldValueNum"].ToString(), out numValue);
                                        decimal decimalValue = 0;
                                        decimal.TryParse(drSourceData["surfaceFieldValueDecimal"].ToString(), out decimalValue);
                                        string value = drSourceData["surfaceFieldValueChar"].ToString();

                                        if (sourceFieldTypeId == (int)pNums.FieldType.Number)
                                        {
                                            success = decimal.TryParse(numValue.ToString(), out dividend);
                                        }
                                        else if (sourceFieldTypeId == (int)pNums.FieldType.Decimal)
                                        {
                                            success = true;
                                            dividend = decimalValue;
                                        }
                                        else
                                        {
                                            success = decimal.TryParse(value, out dividend);
                                        }
                                    }
                                }
                            }
                            if (success)
                                tbCalculatedField.Text = CalculateLookup(dr, dividend);
                        }
                        else if (actionType == (int)pNums.ActionType.Aggregation && actionCode == actionSum.recId)//Aggregates
                        {
                            int aggregateSiteFieldId = 0;
                            if (int.TryParse(actionValue, out aggregateSiteFieldId))
                            {
                                decimal sum = xData.GetSurfaceAggregationSum(aggregateSiteFieldId, actionSource, _surfaceItem.recId);
                                tbCalculatedField.Text = utils.returnFormattedDecimal(sum.ToString(), false);
                            }
                        }
                        else if ((!IsClone) || (IsClone && isCloneable))
                        {
                            var fieldData = dtData.Where(data => data.Field<int>("surfaceFieldId").Equals(fieldRecId));
                            if (fieldData.Count() > 0)
                            {
                                foreach (DataRow drData in fieldData.ToList())
                                {
                                    string valueChar = drData["surfaceFieldValueChar"].ToString();
                                    decimal valueDecimal = 0;
                                    decimal.TryParse(drData["surfaceFieldValueDecimal"].ToString(), out valueDecimal);
                                    int itemId = int.Parse(drData["surfaceItemId"].ToString());

                                    // Divide fields show the stored character value.
                                    if (actionType == (int)pNums.ActionType.Calculation && actionCode == actionDivide.recId)
                                        tbCalculatedField.Text = valueChar;
                                    else
                                    {
                                        // Other calculation fields get a value only from an action
                                        // named Age: the whole years from the date of birth stored
                                        // in the actionSource field of the same surface and item
                                        // up to now. The continue then skips the stored decimal
                                        // and text, so a calculation that is not Age, or an Age
                                        // with no date of birth, leaves the box empty.
                                        if (actionType == (int)pNums.ActionType.Calculation && actionCode != actionDivide.recId)
                                        {
                                            foreach (oSurfaceAction sa in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", actionCode.ToString(), "", "pal_", false))
                                            {
                                                if (sa.action != "Age")
                                                    break;

                                                DateTime? dateOfBirth = null;
                                                foreach (oSurfaceFieldData sfdAge in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", surfaceId + "," + itemId + "," + actionSource, "", "pal_", false))
                                                {
                                                    dateOfBirth = sfdAge.surfaceFieldValueDate;
                                                    break;
                                                }

                                                if (!dateOfBirth.HasValue)
                                                    break;

                                                oAge age = utils.FormatAge(Convert.ToDateTime(dateOfBirth), DateTime.Now);
                                                tbCalculatedField.Text = age.years.ToString();
                                                tbCalculatedField.Enabled = false;
                                                break;
                                            }
                                            continue;
                                        }

                                        // A non-zero stored decimal is shown formatted, and a
                                        // non-empty character value replaces it; decimal 0 with
                                        // text "A12" shows "A12". With several rows, the last one
                                        // that sets a value wins.
                                        if (valueDecimal != 0)
                                            tbCalculatedField.Text = utils.returnFormattedDecimal(Convert.ToString(valueDecimal), false);
                                        if (valueChar != string.Empty)
                                            tbCalculatedField.Text = valueChar;
                                    }
                                }
                            }
                        }

                        // A GenerateCode field that is still empty after the steps above asks a
                        // procedure for the next item code of the session user, or of user 0 when
                        // no one is in session. The first column of the first row is shown; "-1"
                        // or no row gives an empty box. A stored code is never replaced, because
                        // this only runs when the box is empty.
                        if (actionType == (int)pNums.ActionType.GenerateCode && tbCalculatedField.Text == "")
                        {
                            int userId = 0;
                            if (utils.verifySession("user"))
                                userId = ((oUser)Session["user"]).recId;

                            List<oDynamicParam> prms = new List<oDynamicParam>();
                            oDynamicParam prm = new oDynamicParam();
                            prm.paramDisplayName = "userId";
                            prm.paramObject = userId;
                            prms.Add(prm);

                            DataTable dtCode = xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId", prms, "pal_", false);
                            if (dtCode.Rows.Count > 0)
                            {
                                tbCalculatedField.Text = dtCode.Rows[0].Field<string>(0);
                                if (tbCalculatedField.Text == "-1")
                                    tbCalculatedField.Text = "";
                            }
                            else
                                tbCalculatedField.Text = "";
                        }

                        // Action type 8 calculated fields show the aggregation sum for this item
                        // and the actionValue text, whatever their action code, replacing any
                        // value set above.
                        if (actionType == 8)//Aggregates
                        {
                            decimal aggregateValue = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, actionValue);
                            tbCalculatedField.Text = utils.returnFormattedDecimal(aggregateValue.ToString(), false);
                        }
                        if (actionType == 8)//Aggregates
                        {
                            decimal aggregateValue = xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, actionValue);
                            tbCalculatedField.Text = utils.returnFormattedDecimal(aggregateValue.ToString(), false);
                        }

                        // Computed fields are locked: Divide and Lookup calculations, Aggregation
                        // Sum, and all action type 8 fields. All others, including Age fields,
                        // follow the binding rule.
                        if ((actionType == (int)pNums.ActionType.Calculation && (actionCode == actionDivide.recId || actionCode == actionLookup.recId))
                            || (actionType == (int)pNums.ActionType.Aggregation && actionCode == actionSum.recId)
                            || actionType == 8)
                            tbCalculatedField.Enabled = false;
                        else
                            tbCalculatedField.Enabled = binding;

                        if (tbCalculatedField.Text != "" && !filledGroupIds.Contains("|" + groupRecId + "|"))
                            filledGroupIds = filledGroupIds + "|" + groupRecId + "|";
                    }
                }
                #endregion

                #region Declare_Address
                // Address fields are split over numbered part controls named after the field, such
                // as the name plus "1" and the name plus "2". Under STUD-1, part 2 is a suburb
                // drop-down whose name has "dd" added.
                var addresses = dtFieldDisplay.Where(field => field.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Address));
                foreach (DataRow dr in addresses.ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool isCloneable = false;
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dr["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(dr["required"].ToString(), out required);
                    bool.TryParse(dr["isCloneable"].ToString(), out isCloneable);

                    bool binding = (!isReadOnly) && (!isControlled);
                    if (isNew
                        || IsClone
                        || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            binding = true;

                    int fieldRecId = int.Parse(dr["recId"].ToString());
                    int groupRecId = int.Parse(dr["parentId"].ToString());
                    int surfaceId = int.Parse(dr["surfaceId"].ToString());
                    string surfaceFieldName = dr["surfaceFieldName"].ToString();

                    bool partFound = false;
                    int partIndex = 0;
                    // First clears each part, counting up from 1 until a part control is missing
                    // or part 50 is reached, so a gap in the numbering stops the clearing there.
                    // Under STUD-1 the suburb drop-down is bound to SuburbTable with a "Select"
                    // entry first, and part 4 is set to a fixed text and locked.
                    do
                    {
                        partFound = false;
                        partIndex++;
                        if (partIndex == 2 && setup.code == "STUD-1")
                        {
                            DropDownList partDropDown = (DropDownList)pnlSurfaceForm.FindControl(surfaceFieldName + partIndex + "dd");
                            if (partDropDown != null)
                            {
                                partFound = true;
                                partDropDown.DataSource = SuburbTable;
                                partDropDown.DataValueField = "display";
                                partDropDown.DataTextField = "display";
                                partDropDown.DataBind();
                                partDropDown.Items.Insert(0, new ListItem("Select", "0"));
                                partDropDown.SelectedIndex = 0;
                            }
                        }
                        else
                        {
                            TextBox partTextBox = (TextBox)pnlSurfaceForm.FindControl(surfaceFieldName + partIndex);
                            if (partTextBox != null)
                            {
                                partTextBox.Text = "";
                                partFound = true;
                                if (partIndex == 4 && setup.code == "STUD-1")
                                {
                                    partTextBox.Text = "Western Cape";
                                    partTextBox.Enabled = false;
                                }
                            }
                        }
                    } while (partFound && partIndex < 50);

                    if ((!IsClone)
                        || (IsClone
                            && isCloneable))
                    {
                        var matchingValues = dtData.Where(dataPIC => dataPIC.Field<int>("surfaceFieldId").Equals(fieldRecId));
                        if (matchingValues.Count() > 0)
                        {
                            foreach (DataRow drData in matchingValues.ToList())
                            {
                                string surfaceFieldValueChar = drData["surfaceFieldValueChar"].ToString();

                                int partNumber = 0;
                                // The stored text holds one token per part, joined by "~|~". A
                                // token's second character must equal its part number, and the
                                // value starts at its fourth character. For example, the third
                                // token must have "3" as its second character, and part 3 then
                                // shows the token from its fourth character on; a token whose
                                // second character does not match is ignored.
                                string[] surfaceFieldValueCharArr = surfaceFieldValueChar.Split(new[] { "~|~" }, StringSplitOptions.None);
                                for (int i = 0; i < surfaceFieldValueCharArr.Length; i++)
                                {
                                    string value = surfaceFieldValueCharArr[i];
                                    partNumber++;
                                    // Under STUD-1 part 2 is rebound, and it selects the suburb
                                    // whose value is the token from its fourth character, without
                                    // checking the part number. A suburb not in SuburbTable leaves
                                    // "Select" chosen.
                                    if (partNumber == 2 && setup.code == "STUD-1")
                                    {
                                        DropDownList suburbDropDown = (DropDownList)pnlSurfaceForm.FindControl(surfaceFieldName + partNumber + "dd");
                                        if (suburbDropDown != null)
                                        {
                                            suburbDropDown.Items.Clear();

                                            if (SuburbTable.Rows.Count > 0)
                                            {
                                                suburbDropDown.DataSource = SuburbTable;
                                                suburbDropDown.DataValueField = "display";
                                                suburbDropDown.DataTextField = "display";
                                                suburbDropDown.DataBind();
                                            }

                                            suburbDropDown.Items.Insert(0, new ListItem("Select", "0"));

                                            suburbDropDown.SelectedIndex = 0;
                                            if (value != string.Empty)
                                                if (suburbDropDown.Items.FindByValue(value.Substring(3)) != null)
                                                    suburbDropDown.SelectedValue = value.Substring(3);
                                        }
                                    }
                                    else
                                    {
                                        TextBox partTextBox = (TextBox)pnlSurfaceForm.FindControl(surfaceFieldName + partNumber);
                                        if (partTextBox != null)
                                            if (value != string.Empty && value.Substring(1, 1) == partNumber.ToString())
                                            {
                                                // Only parts that receive a stored value have their
                                                // Enabled state set here. The others keep the state
                                                // the markup or the clearing loop gave them. Part 4
                                                // under STUD-1 is reset to its fixed text.
                                                partTextBox.Enabled = binding;
                                                partTextBox.Text = value.Substring(3);
                                                if (partNumber == 4 && setup.code == "STUD-1")
                                                {
                                                    partTextBox.Text = "Western Cape";
                                                    partTextBox.Enabled = false;
                                                }
                                                if (partTextBox.Text != "" && !filledGroupIds.Contains("|" + groupRecId + "|"))
                                                    filledGroupIds = filledGroupIds + "|" + groupRecId + "|";
                                            }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Declare_TextboxList
                // Check-box list fields have two layouts, chosen by alternateView: a CheckBoxList
                // control, or a panel of option containers, each holding a check box and possibly
                // a text box for extra detail.
                var tlists = dtFieldDisplay.Where(field => field.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.CheckBoxList));
                foreach (DataRow dr in tlists.ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool isCloneable = false;
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dr["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(dr["required"].ToString(), out required);
                    bool.TryParse(dr["isCloneable"].ToString(), out isCloneable);

                    bool alternatePanel = false;
                    bool.TryParse(dr["alternateView"].ToString(), out alternatePanel);

                    bool binding = (!isReadOnly) && (!isControlled);
                    if (isNew
                        || IsClone
                        || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            binding = true;

                    int fieldRecId = int.Parse(dr["recId"].ToString());
                    int groupRecId = int.Parse(dr["parentId"].ToString());
                    int surfaceId = int.Parse(dr["surfaceId"].ToString());
                    string surfaceFieldName = dr["surfaceFieldName"].ToString();

                    if (alternatePanel)
                    {
                        CheckBoxList checkBoxList = (CheckBoxList)pnlSurfaceForm.FindControl(surfaceFieldName);
                        if (checkBoxList != null)
                        {
                            checkBoxList.SelectedIndex = -1;
                            if ((!IsClone)
                                || (IsClone
                                    && isCloneable))
                            {
                                var matchingValues = dtData.Where(dataPIC => dataPIC.Field<int>("surfaceFieldId").Equals(fieldRecId));
                                if (matchingValues.Count() > 0)
                                {
                                    foreach (DataRow drData in matchingValues.ToList())
                                    {
                                        // The stored tokens are joined by "~|~", and only the part
                                        // before "~R~" is matched against item values. The extra
                                        // text is not used in this layout.
                                        string[] selectedValues = drData["surfaceFieldValueChar"].ToString().Split(new[] { "~|~" }, StringSplitOptions.None);
                                        for (int i = 0; i < selectedValues.Length; i++)
                                        {
                                            string value = selectedValues[i];

                                            string title = "";
                                            if (value.IndexOf("~R~") >= 0)
                                                title = value.Substring(0, value.IndexOf("~R~"));
                                            else
                                                title = value;

                                            var listItem = checkBoxList.Items.FindByValue(title);
                                            if (listItem != null)
                                                listItem.Selected = true;
                                        }
                                    }
                                }
                            }
                            checkBoxList.Enabled = binding;

                            // The field counts as filled when any item is selected.
                            if (Extensions.GetSelectedItems(checkBoxList.Items).Count() > 0)
                                if (!filledGroupIds.Contains("|" + groupRecId + "|"))
                                    filledGroupIds = filledGroupIds + "|" + groupRecId + "|";
                        }
                    }
                    else
                    {
                        // Each child of the panel is an option container whose first child is the
                        // check box. A text box named with "Text" after the check box ID holds the
                        // extra detail. All options are unchecked, and their text boxes emptied
                        // and locked, before stored values are applied.
                        Panel checkPanel = (Panel)pnlSurfaceForm.FindControl(surfaceFieldName);
                        if (checkPanel != null)
                        {
                            foreach (Control ct in checkPanel.Controls)
                            {
                                if (ct != null)
                                    if (ct.Controls.Count > 0)
                                    {
                                        Control c = ct.Controls[0];
                                        if (c.GetType() == typeof(CheckBox))
                                        {
                                            CheckBox cb = (CheckBox)c;
                                            cb.Checked = false;

                                            TextBox tb = (TextBox)ct.FindControl(cb.ID + "Text");
                                            if (tb != null)
                                            {
                                                tb.Text = "";
                                                tb.Enabled = false;
                                            }
                                        }
                                    }
                            }

                            if ((!IsClone)
                                || (IsClone
                                    && isCloneable))
                            {
                                var matchingValues = dtData.Where(dataPIC => dataPIC.Field<int>("surfaceFieldId").Equals(fieldRecId));
                                if (matchingValues.Count() > 0)
                                {

                                    foreach (DataRow drData in matchingValues.ToList())
                                    {
                                        string[] selectedValues = drData["surfaceFieldValueChar"].ToString().Split(new[] { "~|~" }, StringSplitOptions.None);
                                        for (int i = 0; i < selectedValues.Length; i++)
                                        {
                                            string value = selectedValues[i];
                                            string title = "";
                                            string extra = "";
                                            // For example, the token "12~R~more detail" checks the
                                            // box named with the field name plus "_12" and puts
                                            // "more detail" in its text box, which is then
                                            // enabled. A token without "~R~" checks the box and
                                            // sets its text to empty. Every option container is
                                            // searched; the loop does not stop at the first match.
                                            if (value.IndexOf("~R~") >= 0)
                                            {
                                                title = value.Substring(0, value.IndexOf("~R~"));
                                                extra = value.Substring(value.IndexOf("~R~") + 3);
                                            }
                                            else
                                                title = value;

                                            foreach (Control pnl in checkPanel.Controls)
                                            {
                                                CheckBox optionCheckBox = (CheckBox)pnl.FindControl(surfaceFieldName + "_" + title);
                                                if (optionCheckBox != null)
                                                {
                                                    optionCheckBox.Checked = true;

                                                    TextBox optionTextBox =
                                                        (TextBox)optionCheckBox.Parent.FindControl(optionCheckBox.ID + "Text");
                                                    if (optionTextBox != null)
                                                    {
                                                        optionTextBox.Text = extra;
                                                        optionTextBox.Enabled = true;
                                                    }

                                                    if (!filledGroupIds.Contains("|" + groupRecId + "|"))
                                                        filledGroupIds = filledGroupIds + "|" + groupRecId + "|";
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Only direct children of the panel that are themselves check boxes
                            // get their show-and-hide action. Check boxes inside option containers
                            // are not visited here.
                            foreach (Control ct in checkPanel.Controls)
                            {
                                Control c = ct;
                                if (c.GetType() == typeof(CheckBox))
                                {
                                    CheckBox cb = (CheckBox)c;
                                    if (cb.AutoPostBack)
                                        SetToggleViewActionVisibilityCheckboxList(cb);
                                }
                            }

                            // Disabling the panel disables every option inside it, including text
                            // boxes that were just enabled for extra detail.
                            checkPanel.Enabled = binding;
                        }
                    }
                }

                #endregion

                #region Declare_Relational_Controls
                // A related-fields entry names another field in relationalFields. When that field
                // is a Control type, SetSurfaceControlState is run with both rows. Control fields
                // themselves are then run with no related field.
                var relFlds = dtFieldDisplay.Where(field => field.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.RelatedFields));
                foreach (DataRow fieldRow in relFlds.ToList())
                {
                    string relatedFieldId = fieldRow["relationalFields"].ToString();
                    foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", relatedFieldId, "", "pal_", false))
                    {
                        if (sf.surfaceFieldTypeId == (int)pNums.FieldType.Control)
                            SetSurfaceControlState(_surfaceItem, dtData, fieldRow, sf);
                    }
                }

                var ctrlFlds = dtFieldDisplay.Where(field => field.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Control));
                foreach (DataRow fieldRow in ctrlFlds.ToList())
                {
                    SetSurfaceControlState(_surfaceItem, dtData, fieldRow, null);
                }
                #endregion

                #region Declare_UPLOADS
                // Button fields. Only the patient status button gets its text set here.
                var btnFlds = dtFieldDisplay.Where(field => field.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Button));
                foreach (DataRow dr in btnFlds.ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dr["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(dr["required"].ToString(), out required);

                    bool binding = (!isReadOnly) && (!isControlled);
                    if (isNew
                        || IsClone
                        || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            binding = true;

                    int fieldRecId = int.Parse(dr["recId"].ToString());
                    int groupRecId = int.Parse(dr["parentId"].ToString());

                    string surfaceFieldName = dr["surfaceFieldName"].ToString();

                    Button btnFieldValue = (Button)pnlSurfaceForm.FindControl(surfaceFieldName);
                    if (btnFieldValue != null)
                    {
                        if (surfaceFieldName == "PatientProfile_PatientStatus")
                        {
                            // Only the most recent visit log counts, since rows are ordered by
                            // signInDate descending and the loop breaks after the first. A
                            // visit not yet signed out shows "In Progress". Otherwise the status
                            // is "Pending".
                            foreach (oMedicalPatientVisitLog mVisitLog in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", SurfaceAppItemId.ToString(), "signInDate DESC", "pal_", false))
                            {
                                // The button keeps exactly one of the three colour classes:
                                // success for a visit in progress, warning for pending. With no
                                // visit log, the button keeps its markup text and classes.
                                if (mVisitLog.signOutDate.Year <= 1900)
                                {
                                    btnFieldValue.Text = "Status: In Progress";
                                    btnFieldValue.AddCssClass("btn-success");
                                    btnFieldValue.RemoveCssClass("btn-warning");
                                    btnFieldValue.RemoveCssClass("btn-danger");
                                }
                                else
                                {
                                    btnFieldValue.Text = "Status: Pending";
                                    btnFieldValue.AddCssClass("btn-warning");
                                    btnFieldValue.RemoveCssClass("btn-success");
                                    btnFieldValue.RemoveCssClass("btn-danger");
                                }
                                break;
                            }
                        }
                    }
                }
                #endregion

                #region Declare_Images
                // Image fields show their uploaded file as a CSS background, or a placeholder
                // image.
                var imgFlds = dtFieldDisplay.Where(field => field.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Image));
                foreach (DataRow dr in imgFlds.ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool isCloneable = false;
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dr["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(dr["required"].ToString(), out required);
                    bool.TryParse(dr["isCloneable"].ToString(), out isCloneable);

                    bool alternatePanel = false;
                    bool.TryParse(dr["alternateView"].ToString(), out alternatePanel);

                    bool binding = (!isReadOnly) && (!isControlled);
                    if (isNew
                        || IsClone
                        || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            binding = true;

                    int fieldRecId = int.Parse(dr["recId"].ToString());
                    int groupRecId = int.Parse(dr["parentId"].ToString());
                    int surfaceId = int.Parse(dr["surfaceId"].ToString());
                    string surfaceFieldName = dr["surfaceFieldName"].ToString();

                    HtmlGenericControl imageDiv = (HtmlGenericControl)pnlSurfaceForm.FindControl(surfaceFieldName + "Div");
                    if (imageDiv != null)
                    {
                        string result = "/images/placeholder.png";
                        if ((!IsClone)
                            || (IsClone
                                && isCloneable))
                        {
                            // The last stored row decides the file. Any stored row, even one with
                            // an empty file name, marks the group filled. A clone keeps the
                            // placeholder unless the field is cloneable.
                            foreach (DataRow drData in dtData.Where(data => data["surfaceFieldId"].ToString() == fieldRecId.ToString()).ToList())
                            {
                                result = "/upload/surface/" + drData["surfaceFieldValueChar"].ToString();

                                if (!filledGroupIds.Contains("|" + groupRecId + "|"))
                                    filledGroupIds = filledGroupIds + "|" + groupRecId + "|";
                            }
                        }

                        imageDiv.Style.Add("background-image", "url(" + result + ")");
                    }
                }
                #endregion

                #region Declare_Panels
                // Grid fields show the child items of another surface in a repeater, or a
                // comparison panel instead.
                var groups = dtFieldDisplay.Where(panel => panel.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Grid));
                foreach (DataRow dr in groups.ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dr["isReadOnly"].ToString(), out isReadOnly);

                    bool binding = (!isReadOnly) && (!isControlled);
                    if (isNew
                        || IsClone
                        || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                        if (!isControlled)
                            binding = true;

                    int surfaceId = int.Parse(dr["surfaceId"].ToString());
                    string surfaceFieldName = dr["surfaceFieldName"].ToString();

                    string relationalObject = dr["relationalSurface"].ToString();
                    string relationalValues = dr["relationalValues"].ToString();

                    bool defaultToCurrent = false;
                    bool.TryParse(dr["defaultToCurrent"].ToString(), out defaultToCurrent);

                    bool isComparable = false;
                    bool.TryParse(dr["isComparable"].ToString(), out isComparable);

                    // The containers are found by name: "div" plus the field name for the wrapper,
                    // and a prefix followed by the surface id and field name, joined with
                    // underscores, for the grid, compare and form panels. Nothing is done without
                    // the wrapper.
                    HtmlGenericControl pnlSurfaceFormGroup = (HtmlGenericControl)pnlSurfaceForm.FindControl("div" + surfaceFieldName);
                    Panel pnlSurfaceGrid = null;
                    if (pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + surfaceId.ToString() + "_" + surfaceFieldName) != null)
                        pnlSurfaceGrid = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + surfaceId.ToString() + "_" + surfaceFieldName);
                    Panel pnlSurfaceCompare = null;
                    if (pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + surfaceId.ToString() + "_" + surfaceFieldName) != null)
                        pnlSurfaceCompare = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + surfaceId.ToString() + "_" + surfaceFieldName);
                    Panel pnlSurfaceGroup = null;
                    if (pnlSurfaceForm.FindControl("pnlSurfaceForm_" + surfaceId.ToString() + "_" + surfaceFieldName) != null)
                        pnlSurfaceGroup = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceForm_" + surfaceId.ToString() + "_" + surfaceFieldName);

                    if (pnlSurfaceFormGroup != null)
                    {
                        #region Populate Grids
                        DataTable dtSource = new DataTable();
                        int relationalSurfaceId = 0;

                        oSurface relationalSurface = new oSurface();

                        bool relationalSurfaceIsPublished = false;
                        // The relationalSurface column holds the child surface's name. The first
                        // surface with that name is used; with none, the grid is left unbound.
                        foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", relationalObject, "", "pal_", false))
                        {
                            relationalSurfaceId = surface.recId;
                            relationalSurface = surface;
                            relationalSurfaceIsPublished = surface.isPublished;
                            break;
                        }

                        if (relationalSurfaceId > 0)
                        {
                            int relObject = 0;
                            int.TryParse(relationalValues, out relObject);

                            // Under STUD-1 the Profiles app reads device-manager children from a
                            // procedure keyed by the app item, and the grid is disabled.
                            if (handler.ReturnSetup(false).code == "STUD-1" && SurfaceApp.name == "Profiles" && relationalSurface.name.EndsWith("DeviceManagement"))
                            {
                                List<oDynamicParam> prms = new List<oDynamicParam>();
                                oDynamicParam prm = new oDynamicParam();
                                prm.paramDisplayName = "itemId";
                                prm.paramObject = SurfaceAppItemId;
                                prms.Add(prm);

                                dtSource = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetDeviceManagerChildData", prms, "pal_", false);

                                if (pnlSurfaceGrid != null)
                                    pnlSurfaceGrid.Enabled = false;
                            }
                            else if (handler.ReturnSetup(false).code == "STUD-1" && SurfaceApp.name == "ScholarInformation" && relationalSurface.name.Contains("Mentorship"))
                            {
                                List<oDynamicParam> prms = new List<oDynamicParam>();
                                oDynamicParam prm = new oDynamicParam();
                                prm.paramDisplayName = "ProfilesItemId";
                                prm.paramObject = SurfaceAppItemId;
                                prms.Add(prm);

                                prm = new oDynamicParam();
                                prm.paramDisplayName = "option";
                                prm.paramObject = surfaceFieldName.ToUpper().Contains("MENTEE") ? "2" : "1";
                                prms.Add(prm);

                                dtSource = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_STUD1_GetMentorshipChildSurfaceData", prms, "pal_", false);
                            }
                            else if (isControlled)
                            {
                                dtSource = xData.GetChildSurfaceQueryDataSummarized(relationalSurfaceId, SurfaceAppItemId, relObject, false);
                            }
                            else
                            {
                                if (relationalSurfaceIsPublished)
                                    dtSource = xData.GetChildPublishedSurfaceData(relationalSurfaceId, SurfaceAppItemId, loggedInUser.recId, relObject);
                                else
                                    dtSource = xData.GetChildSurfaceQueryData(relationalSurfaceId, SurfaceAppItemId, relObject);

                                // With defaultToCurrent and no child rows, the query is repeated
                                // with 0 for the item and for the relational value, and its rows
                                // are shown instead. When rows were already found, nothing
                                // changes.
                                if ((dtSource.Rows.Count == 0 && defaultToCurrent) || (SurfaceAppItemId == 0 && defaultToCurrent && dtSource.Rows.Count > 0))//populate initial item
                                {
                                    DataTable dtMatchingColumns = new DataTable();

                                    var surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", relationalSurfaceId.ToString(), "", "pal_", false);
                                    if (dtSource.Rows.Count == 0)
                                        if (relationalSurfaceIsPublished)
                                            dtSource = xData.GetChildPublishedSurfaceData(relationalSurfaceId, 0, loggedInUser.recId, 0);
                                        else
                                            dtSource = xData.GetChildSurfaceQueryData(relationalSurfaceId, 0, 0);
                                }
                            }

                            if (pnlSurfaceGrid != null)
                            {
                                Repeater rpGrid = null;
                                foreach (Control ct in pnlSurfaceGrid.Controls)
                                {
                                    if (ct.GetType() == typeof(Repeater))
                                    {
                                        rpGrid = (Repeater)ct;

                                        // SetAggregates is given the rows before they are bound,
                                        // and the childButtons session entry is removed after each
                                        // binding.
                                        SetAggregates(dtSource, relationalSurfaceId);

                                        rpGrid.DataSource = dtSource;
                                        rpGrid.DataBind();
                                        utils.disposeSession("childButtons");
                                    }
                                }

                                #endregion
                                // A comparable grid with a compare panel shows the compare
                                // drop-downs and hides the grid.
                                if (isComparable && pnlSurfaceCompare != null)
                                {
                                    BindCompareDropdowns(relationalSurface, surfaceFieldName);
                                    pnlSurfaceCompare.Visible = true;
                                    pnlSurfaceGrid.Visible = false;
                                }
                                else
                                {
                                    if (rpGrid != null)
                                    {
                                        if (rpGrid.Items.Count > 0)
                                        {
                                            if (dtSource.Rows.Count > 0)
                                            {
                                                if (dtSource.Columns["itemId"] != null)
                                                {
                                                    // For an editable grid, the first grid options
                                                    // record of the child surface decides. When it
                                                    // allows edits inline, the first child row opens in
                                                    // edit mode with the first row's itemId. Grids whose
                                                    // rows have no itemId column are skipped.
                                                    if (!isReadOnly && !isControlled)
                                                    {
                                                        foreach (oSurfaceGridOptions sfgo in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", relationalSurface.recId.ToString(), "", "pal_", false))
                                                        {
                                                            if (sfgo.allowEdit)
                                                            {
                                                                if (sfgo.surfaceGridEditTypeId == (int)pNums.SurfaceGridEditType.Inline)
                                                                {
                                                                    int childItemId = int.Parse(dtSource.Rows[0]["itemId"].ToString());
                                                                    RepeaterItem childRow = rpGrid.Items[0];
                                                                    EditChild(childItemId, childRow, false);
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
                            }
                        }
                    }
                }
                #endregion

                #region BindAttachments
                // Attachments and notes of this item are bound after the fields, using its recId.
                BindSurfaceAttachments(_surfaceItem.recId, false);
                #endregion

                #region BindNotes
                BindSurfaceNotes(_surfaceItem.recId, false);
                #endregion

                #region Expand Groups

                // Builds the list of accordion groups to open. Only controlled groups whose recId
                // appears in filledGroupIds are listed, as "tog" plus the group name, joined by
                // commas. For example, groups A (recId 12, filled) and B (recId 40, empty) give
                // "togA". The list is left in ViewState under ExpandSurfaceGroupAccordianIds.
                string expandValues = "";
                var groupsExpand = dtFields.AsEnumerable().Where(field => field.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Group));
                foreach (DataRow dr in groupsExpand.ToList())
                {
                    bool isControlled = false;
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);

                    int groupRecId = int.Parse(dr["recId"].ToString());
                    string surfaceFieldName = dr["surfaceFieldName"].ToString();

                    if (isControlled)
                        if (filledGroupIds.Contains("|" + groupRecId + "|"))
                            if (expandValues == string.Empty)
                                expandValues = "tog" + surfaceFieldName;
                            else
                                expandValues = expandValues + ",tog" + surfaceFieldName;
                }

                ViewState["ExpandSurfaceGroupAccordianIds"] = expandValues;

                #endregion

                #region Wizzard Check

                // saveGC now means the wizard is completed and is taken from SurfaceAppItem. With
                // no SurfaceAppItem it keeps its value, which is false at this point.
                if (SurfaceApp.isWizzard)
                {
                    if (SurfaceAppItem != null)
                        saveGC = SurfaceAppItem.isWizardCompleted;

                    // An unfinished wizard shows the wizard buttons to users of type 1, to mimic
                    // users of mimic type 1, and to everyone under GLOB-1. Tabs are the active
                    // top-level Tab fields in sequence order. With no tabs, the button panels stay
                    // as they were.
                    if (!saveGC && (loggedInUser.userType == 1 || loggedInUser.mimicUserType == 1 || setup.code == "GLOB-1"))
                    {
                        var tabs = (dtFields.AsEnumerable().Where(field => field.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Tab) && field.Field<bool>("isActive").Equals(true) && field.Field<int>("parentId").Equals(0)).OrderBy(field => field.Field<int>("sequence")));
                        if (tabs.Count() > 0)
                        {
                            ArrayList items = utils.ConvertDataTableToList(tabs.CopyToDataTable(), typeof(oSurfaceField));
                            pnlWizzardButtons.Visible = true;
                            pnlFormButtons.Visible = false;
                            pnlFormButtonsSingleItem.Visible = false;
                            lnkSave.Visible = false;
                            lnkRefresh.Visible = false;
                            lnkBack.Visible = false;
                            SetLastTabUsed(items);
                        }
                    }
                    else
                    {
                        // Otherwise the same tabs keep the active tab and set tab visibility, and
                        // the save buttons are chosen below.
                        var tabs = (dtFields.AsEnumerable().Where(field => field.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Tab) && field.Field<bool>("isActive").Equals(true) && field.Field<int>("parentId").Equals(0)).OrderBy(field => field.Field<int>("sequence")));
                        ArrayList items = new ArrayList();
                        if (tabs.Count() > 0)
                        {
                            items = utils.ConvertDataTableToList(tabs.CopyToDataTable(), typeof(oSurfaceField));

                            MaintainActiveTab(items, false);
                            SetTabsVisible(items, false);
                        }

                        // Under SHOU-1 or GLOB-1, users of level 2 or above on a saved wizard item
                        // start at the first tab that is hidden from the wizard and open to the
                        // current User. The count runs up to and including that tab, so tabs A, B,
                        // C with B hidden give index 1. With no such tab the count is the number
                        // of tabs, and the last tab is chosen. On a postback the index is cleared.
                        if (setup.code == "SHOU-1" || setup.code == "GLOB-1")
                            if (loggedInUser.userType >= 2 && loggedInUser.userType != (int)pNums.UserType.Mimic
                                || loggedInUser.mimicUserType >= 2 && loggedInUser.userType == (int)pNums.UserType.Mimic)
                                if (SurfaceApp.isWizzard && SurfaceAppItem != null && SurfaceAppItem.recId != 0)
                                {
                                    int wizzardHideTab = 0;
                                    foreach (oSurfaceField sf in items)
                                    {
                                        wizzardHideTab++;
                                        if (sf.isHiddenFromWizzard && (User.userType >= sf.accessLevel && User.userType != (int)pNums.UserType.Mimic
                                            || User.mimicUserType >= sf.accessLevel && User.userType == (int)pNums.UserType.Mimic)
                                        )
                                            break;
                                    }

                                    if (wizzardHideTab > 0)
                                    {
                                        HiddenField hfTabIndex = this.Page.Master.FindControl("hfTabIndex") as HiddenField;
                                        if (!Page.IsPostBack)
                                            hfTabIndex.Value = (wizzardHideTab - 1).ToString();
                                        else
                                            hfTabIndex.Value = "";
                                    }
                                }

                        // Under SHOU-1, users below level 2 get a single save button, and everyone
                        // else gets the full set. In both cases the validation group is cleared
                        // and ValidateSurfaceWizardTabs runs in the browser before the save.
                        if (setup.code == "SHOU-1"
                            && (loggedInUser.userType < 2 && loggedInUser.userType != (int)pNums.UserType.Mimic
                                || loggedInUser.mimicUserType < 2 && loggedInUser.userType == (int)pNums.UserType.Mimic))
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
                    // Forms that are not wizards show the standard buttons and set tab visibility
                    // without wizard rules.
                    pnlFormButtons.Visible = true;
                    pnlFormButtonsSingleItem.Visible = false;
                    pnlWizzardButtons.Visible = false;
                    lnkSave.Visible = true;
                    lnkRefresh.Visible = true;
                    lnkBack.Visible = true;
                    var tabs = (dtFields.AsEnumerable().Where(field => field.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Tab) && field.Field<bool>("isActive").Equals(true) && field.Field<int>("parentId").Equals(0)).OrderBy(field => field.Field<int>("sequence")));
                    if (tabs.Count() > 0)
                    {
                        ArrayList items = utils.ConvertDataTableToList(tabs.CopyToDataTable(), typeof(oSurfaceField));
                        SetTabsVisibleNoWizard(items, false);
                    }
                }
                #endregion

                // Custom visibility and the add-on hook run after all standard population, so they
                // can override anything set above.
                SetCustomVisible();

                PerformCustomPopulateAddOn();

                // Refreshes the surface update panel so a partial postback redraws the populated
                // form. It runs last so that all the changes above are included.
                upSurface.Update();
            }
        }

        catch (Exception e)
        {
            // The failure is logged with this method's name and the session user, then the browser
            // is redirected. Passing false means the response is not ended at once, so the rest of
            // the page lifecycle still runs.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
