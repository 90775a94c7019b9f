/*
 * Fills every control of the surface form from the field definitions in MainFieldTable and the
 * values stored for _surfaceItem, and does nothing when a save has just been clicked. It first
 * gathers the action definitions, so that computed fields (lookups, aggregate sums and counts,
 * ages, auto numbers) can be told apart from fields that only show stored values. It then walks
 * the field types in a fixed order; each block finds its control by field name, sets its value and
 * enabled state, and adds the parent group id to listGroupReadOnlyIds when the control ends up
 * with a value. The Groups step turns those ids into accordion ids saved in ViewState. Tabs and
 * button panels are then arranged by wizard state, user type and config code, the custom hooks run
 * and upSurface is refreshed. Any exception is passed to the exception handler and the response
 * redirects to the error page.
 */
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
using framework_business;
using framework_library;
using Telerik.Web.UI;
using constants = framework_business.constants;
using FieldType = framework_business.pNums.FieldType;
using SurfaceDateType = framework_business.pNums.SurfaceDateType;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : ISurfaceBase
{
    /// <summary>
    /// Rebuilds the form for one item. isNew, IsClone and an unfinished wizard widen editability:
    /// in those cases a field that is not controlled is enabled even when it is marked read-only.
    /// In most blocks IsClone also limits the stored values that are copied to fields flagged
    /// isCloneable.
    /// </summary>
    private void PopulateSurfaceForm(oSurfaceItem _surfaceItem, bool isNew = false)
    {
        // Stays false unless the wizard branch near the end reads isWizardCompleted from
        // base.SurfaceAppItem; that value then chooses between the wizard button panel and the
        // normal form buttons.
        bool wizardCompleted = false;
        try
        {
            bool saveClicked = false;
            // saveClicked defaults to false when the ViewState key was never set. When it is true
            // the whole body is skipped, so the controls keep the values posted by the save
            // instead of being reset from the stored data.
            if (ViewState["saveClicked"] != null)
                saveClicked = (bool)ViewState["saveClicked"];

            if (!saveClicked)
            {
                // Each row of MainFieldTable is one field definition of the surface: its type,
                // name, flags, parent group and action settings. Every block below filters these
                // rows by surfaceFieldTypeId and finds the matching control in pnlSurfaceForm by
                // the field's surfaceFieldName.
                DataTable dt = MainFieldTable;
                // rows is a lazy view over the same table. It serves the lookup source scans and
                // the address, control, button and tab queries, and each Where over it reads the
                // table again when it is enumerated.
                var rows = dt.AsEnumerable();
                EnumerableRowCollection<DataRow> rows2;
                // Holds, as text, the id of the item whose data a label reads. Each label resets
                // it to the current item's recId, and the child-surface branch may put a related
                // or parent item id in its place before querying.
                string SurfaceItemsIds = "";

                // rows2 holds every stored value for this surface and item. The blocks below match
                // on its surfaceFieldID column against the field's recId, together with
                // surfaceFieldName.
                rows2 =
                    framework_business.xData.GetTypedByCriteriaSpecificTable("recId",
                        typeof(oSurfaceFieldData),
                        "surfaceId,surfaceItemId",
                        _surfaceItem.surfaceId + "," + _surfaceItem.recId, "", "pal_", false).AsEnumerable();

                // With no user in the session, u stays a new oUser. The access checks below then
                // compare that object's default userType and mimicUserType against each field's
                // accessLevel.
                oUser u = new oUser();
                if (utils.verifySession("user"))
                    u = (oUser) HttpContext.Current.Session["user"];

                // config.code selects the site-specific branches below: the codes SHOU-1, STUD-1
                // and GLOB-1 switch on extra queries, fixed values and button layouts. Several
                // later blocks call ReturnSetup again instead of reusing config.
                oSetup config = framework_business.handler.ReturnSetup(false);

                // Each of these nine objects holds one named action definition. A field stores an
                // action recId in its action column, so tests such as action == luLookup.recId
                // tell which computation the field uses. If the action table has no row for a
                // name, that object keeps the recId of a new oSurfaceAction.
                oSurfaceAction divide = new oSurfaceAction();
                oSurfaceAction luLookup = new oSurfaceAction();
                oSurfaceAction luLookupField = new oSurfaceAction();
                oSurfaceAction aggregateSum = new oSurfaceAction();
                oSurfaceAction fieldAggregateSum = new oSurfaceAction();
                oSurfaceAction diff = new oSurfaceAction();
                oSurfaceAction count = new oSurfaceAction();
                oSurfaceAction failed = new oSurfaceAction();
                oSurfaceAction passed = new oSurfaceAction();

                // Reads every action definition and sorts it into the objects above by actionType
                // and action name. When two rows share a type and a name, the later row overwrites
                // the earlier one. int.Parse and bool.Parse throw on a blank or malformed column,
                // which sends control to the catch at the end.
                foreach (DataRow actionRow in framework_business.xData.GetTypedTable("recId",
                    typeof(oSurfaceAction),
                    "", "pal_").Rows)
                {
                    // Numerical actions: only Divide, Lookup and Lookup Field are captured here.
                    // Other numerical names, such as Age, are matched later by loading the action
                    // row that a field's action id points to.
                    if (int.Parse(actionRow["actionType"].ToString()) == (int)framework_business.constants.SurfaceActionType.Numerical)
                    {
                        if (actionRow["action"].ToString() == "Divide")
                        {
                            divide.action = actionRow["action"].ToString();
                            divide.actionType = int.Parse(actionRow["actionType"].ToString());
                            divide.isActive = bool.Parse(actionRow["isActive"].ToString());
                            divide.recId = int.Parse(actionRow["recId"].ToString());
                        }
                        else if (actionRow["action"].ToString() == "Lookup")
                        {
                            luLookup.action = actionRow["action"].ToString();
                            luLookup.actionType = int.Parse(actionRow["actionType"].ToString());
                            luLookup.isActive = bool.Parse(actionRow["isActive"].ToString());
                            luLookup.recId = int.Parse(actionRow["recId"].ToString());
                        }
                        else if (actionRow["action"].ToString() == "Lookup Field")
                        {
                            luLookupField.action = actionRow["action"].ToString();
                            luLookupField.actionType = int.Parse(actionRow["actionType"].ToString());
                            luLookupField.isActive = bool.Parse(actionRow["isActive"].ToString());
                            luLookupField.recId = int.Parse(actionRow["recId"].ToString());
                        }
                    }
                    else if (int.Parse(actionRow["actionType"].ToString()) == (int)framework_business.constants.SurfaceActionType.Aggregate)
                    {
                        if (actionRow["action"].ToString() == "Sum")
                        {
                            aggregateSum.action = actionRow["action"].ToString();
                            aggregateSum.actionType = int.Parse(actionRow["actionType"].ToString());
                            aggregateSum.isActive = bool.Parse(actionRow["isActive"].ToString());
                            aggregateSum.recId = int.Parse(actionRow["recId"].ToString());
                        }
                    }
                    else if (int.Parse(actionRow["actionType"].ToString()) == (int)framework_business.constants.SurfaceActionType.SurfaceFieldAggregate)
                    {
                        // The "Sum" found under SurfaceFieldAggregate goes into fieldAggregateSum, not
                        // aggregateSum. The two sums are told apart by action type.
                        if (actionRow["action"].ToString() == "Sum")
                        {
                            fieldAggregateSum.action = actionRow["action"].ToString();
                            fieldAggregateSum.actionType = int.Parse(actionRow["actionType"].ToString());
                            fieldAggregateSum.isActive = bool.Parse(actionRow["isActive"].ToString());
                            fieldAggregateSum.recId = int.Parse(actionRow["recId"].ToString());
                        }
                        else if (actionRow["action"].ToString() == "Difference")
                        {
                            // Difference feeds GetSurfaceFieldAggregationDiff, which only the
                            // Decimals block calls.
                            diff.action = actionRow["action"].ToString();
                            diff.actionType = int.Parse(actionRow["actionType"].ToString());
                            diff.isActive = bool.Parse(actionRow["isActive"].ToString());
                            diff.recId = int.Parse(actionRow["recId"].ToString());
                        }
                        else if (actionRow["action"].ToString() == "Distinction Count")
                        {
                            // Distinction Count, Failed Count and Passed Count are used only in
                            // the Numbers block, where each is paired with its own xData
                            // aggregation call. In the Actions block every SurfaceFieldAggregate
                            // field is summed instead.
                            count.action = actionRow["action"].ToString();
                            count.actionType = int.Parse(actionRow["actionType"].ToString());
                            count.isActive = bool.Parse(actionRow["isActive"].ToString());
                            count.recId = int.Parse(actionRow["recId"].ToString());
                        }
                        else if (actionRow["action"].ToString() == "Failed Count")
                        {
                            failed.action = actionRow["action"].ToString();
                            failed.actionType = int.Parse(actionRow["actionType"].ToString());
                            failed.isActive = bool.Parse(actionRow["isActive"].ToString());
                            failed.recId = int.Parse(actionRow["recId"].ToString());
                        }
                        else if (actionRow["action"].ToString() == "Passed Count")
                        {
                            passed.action = actionRow["action"].ToString();
                            passed.actionType = int.Parse(actionRow["actionType"].ToString());
                            passed.isActive = bool.Parse(actionRow["isActive"].ToString());
                            passed.recId = int.Parse(actionRow["recId"].ToString());
                        }
                    }
                }

                // Set in the Textboxes block when a STUD-1 Profiles field whose name ends in Dean
                // is still empty. The Picklists block later fills it from School Setup once the
                // School dropdown matches a stored value, so Textboxes has to run before
                // Picklists.
                TextBox emptyDeanBox = null;

                #region Group Order
                // Collects the parent group id of every field that ends up showing a value, each
                // id wrapped in pipes, for example "|12||34|". Tests use Contains("|" + id + "|"),
                // so an id of 12 does not match an entry of 123, and an id is only added once.
                string listGroupReadOnlyIds = "";

                // Sections and groups: this loop only sets the visibility of each group's
                // container div. The values of their fields come from the type blocks that follow.
                foreach (DataRow groupHead in dt.AsEnumerable().Where(groupHeads => (groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)FieldType.Section) || groupHeads.Field<int>("surfaceFieldTypeId").Equals((int)FieldType.Group))).ToList())
                {
                    string surfaceFieldName = groupHead["surfaceFieldName"].ToString();
                    int surfaceFieldTypeId = int.Parse(groupHead["surfaceFieldTypeId"].ToString());
                    int accessLevel = 0;
                    // A blank or non-numeric accessLevel leaves 0, so every user type at or above
                    // 0 passes the access test below.
                    int.TryParse(groupHead["accessLevel"].ToString(), out accessLevel);

                    // The container of a section or group is the control named "divf" plus the
                    // field name.
                    Control groupDiv = pnlSurfaceForm.FindControl("divf" + surfaceFieldName);

                    bool isHidden = false;
                    // isHidden defaults to false on a blank value. A hidden field, or a name with
                    // no matching div, is left exactly as the markup set it.
                    bool.TryParse(groupHead["isHidden"].ToString(), out isHidden);

                    if (groupDiv != null && !isHidden)
                    {
                        // Under SHOU-1 the employer and medical aid sections are skipped here,
                        // because this unbraced if governs the whole if/else below it; the
                        // InjuryOnDuty radio list sets their visibility later. GLOB-1 hides every
                        // Section until the item's wizard is completed. Otherwise a non-client
                        // sees the div when userType is at least accessLevel, and a client sees it
                        // when mimicUserType is. Example: with accessLevel 3, a client with
                        // mimicUserType 4 sees the div and one with mimicUserType 2 does not.
                        if(!(config.code == "SHOU-1" && (surfaceFieldName == "PatientInformation_EmployerDetailsInjuryonDuty" || surfaceFieldName == "PatientInformation_MedicalAidIfapplicable")))
                        if (config.code == "GLOB-1" && surfaceFieldTypeId == (int)FieldType.Section && !_surfaceItem.isWizardCompleted)
                            groupDiv.Visible = false;
                        else
                            groupDiv.Visible = (u.userType >= accessLevel && u.userType != (int)pNums.UserType.Client) || (u.mimicUserType >= accessLevel && u.userType == (int)pNums.UserType.Client);
                    }
                }
                #endregion

                #region Labels
                // Label fields show text only: a caption in the Label named lbl + name + Label and
                // a value in lbl + name + Value. The relationalSurface column picks the source:
                // "user", "date", "static", or a surface id whose field (relationalFields) and
                // item are resolved below.
                foreach (DataRow labels in dt.AsEnumerable().Where(labels => labels.Field<int>("surfaceFieldTypeId").Equals((int)FieldType.Label)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;

                    bool.TryParse(labels["isControlled"].ToString(), out isControlled);
                    bool.TryParse(labels["isReadOnly"].ToString(), out isReadOnly);

                    bool accessReadOnly = false;
                    if (!isReadOnly && !isControlled)
                        accessReadOnly = true;

                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (isControlled == false)
                            accessReadOnly = true;
                    }

                    string name = "";
                    string label = "";

                    int surfaceId = int.Parse(labels["surfaceId"].ToString());
                    name = labels["surfaceFieldName"].ToString();
                    label = labels["surfaceFieldDisplay"].ToString();
                    // A non-empty controlText replaces surfaceFieldDisplay as the caption. Because
                    // the caption is then non-empty, it also wins over any sourceLabel found
                    // later.
                    string ctrltext = labels["controlText"].ToString();

                    if (ctrltext != string.Empty)
                        label = ctrltext;

                    string relSurface = labels["relationalSurface"].ToString();
                    string relVals = labels["relationalValues"].ToString();
                    string relFields = labels["relationalFields"].ToString();
                    bool defaultToCurrent = false;
                    bool.TryParse(labels["defaultToCurrent"].ToString(), out defaultToCurrent);
                    bool isComparable = false;
                    bool.TryParse(labels["isComparable"].ToString(), out isComparable);

                    int dateTypeId = 0;
                    // dateTypeId only matters when the source is a DateTime field. It picks
                    // MonthYear or Year formatting, and any other value keeps dd/MM/yyyy.
                    int.TryParse(labels["surfaceDateTypeId"].ToString(), out dateTypeId);

                    int actionType = 0;
                    // actionType, action, actionSource and actionValue are this label's own action
                    // settings. actionValue names the stored field to read for an existing item,
                    // and the other three drive the Aggregate branch below.
                    int.TryParse(labels["actionType"].ToString(), out actionType);

                    int action = 0;
                    int.TryParse(labels["action"].ToString(), out action);

                    int actionSource = 0;
                    int.TryParse(labels["actionSource"].ToString(), out actionSource);

                    string actionValue = labels["actionValue"].ToString();

                    int fieldId = int.Parse(labels["recId"].ToString());

                    // Reset for every label, so the item id swapped in for one label does not
                    // carry over to the next.
                    SurfaceItemsIds = _surfaceItem.recId.ToString();

                    // A read-only label gets no caption and no value. Instead its wrapper, the
                    // control named "srt" plus the name, is hidden; that control is searched from
                    // the whole user control rather than from pnlSurfaceForm.
                    if (isReadOnly)
                    {
                        Control div = this.FindControl("srt" + name);
                        if (div != null)
                            div.Visible = false;
                    }
                    else
                    {
                        // noValue is set only by an Image source, whose picture goes into a div
                        // background; the value label is then left untouched. sourceLabel and
                        // sourceValue stay empty when no source yields anything.
                        bool noValue = false;
                        string sourceLabel = string.Empty;
                        string sourceValue = string.Empty;

                        // "user" shows who last touched the item.
                        if (relSurface == "user")
                        {
                            int createdBy;

                            // The most recent editor wins: updatedBy when it is above zero,
                            // otherwise createdBy. Each matching ovUserShared row overwrites the
                            // value, so the last row returned is the one shown.
                            if (_surfaceItem.updatedBy > 0)
                                createdBy = _surfaceItem.updatedBy;
                            else
                                createdBy = _surfaceItem.createdBy;

                            foreach (ovUserShared record in framework_business.xData.GetTypedByCriteriaSpecific("recId",
                                typeof(ovUserShared),
                             "recId",
                                createdBy.ToString(), "", "pal_"))
                            {
                                sourceLabel = label;
                                sourceValue = record.userDisplay;
                            }
                        }
                        else if (relSurface == "date")
                        {
                            // "date" shows when the item was last touched. Dates that are not
                            // after the fixed cutoff count as unset; if both are unset, caption
                            // and value stay empty. The updated date is preferred, and "{0:g}"
                            // gives short date and short time in the current culture.
                            if (_surfaceItem.dateCreated > new DateTime(1901, 01, 01) || _surfaceItem.dateUpdated > new DateTime(1901, 01, 01))
                            {
                                sourceLabel = label;

                                if (_surfaceItem.dateUpdated > new DateTime(1901, 01, 01))
                                    sourceValue = String.Format("{0:g}", _surfaceItem.dateUpdated);
                                else
                                    sourceValue = String.Format("{0:g}", _surfaceItem.dateCreated);
                            }
                        }
                        else if (relSurface == "static")
                        {
                            // "static" shows the relationalValues text as it is, under the label's
                            // own caption.
                            sourceLabel = label;
                            sourceValue = relVals;
                        }
                        else
                        {
                            // Any other relSurface on an existing item (recId not 0): the value is
                            // the first row of rows2 whose surfaceFieldName equals this label's
                            // actionValue and whose surfaceItemId is the item's recId. With no
                            // match the caption is still set and the value stays empty.
                            if (SurfaceItemsIds != "0")
                            {
                                sourceLabel = label;

                                foreach (DataRow labelData in rows2.Where(delegate(DataRow r)
                                {
                                    if (r.Field<string>("surfaceFieldName").Equals(actionValue) && r.Field<int>("surfaceItemId").Equals(_surfaceItem.recId)) return true;
                                    return false;
                                }).ToList())
                                {
                                    sourceValue = labelData["surfaceFieldValueChar"].ToString();
                                    break;
                                }
                            }
                            else if (SurfaceApp.isLinkedSurface && relSurface != SurfaceApp.recId.ToString())
                            {
                                sourceLabel = label;

                                foreach (DataRow labelData in rows2.Where(delegate(DataRow r)
                                {
                                    if (r.Field<string>("surfaceFieldName").Equals(actionValue) && r.Field<int>("surfaceItemId").Equals(SurfaceApp.recId)) return true;
                                    return false;
                                }).ToList())
                                {
                                    sourceValue = labelData["surfaceFieldValueChar"].ToString();
                                    break;
                                }
                            }
                            else
                            {
                                // Otherwise the value comes from another item of relSurface.
                                // isChildSurface records whether that item was found through a
                                // parentSurfaceItemId link.
                                var isChildSurface = false;

                                // When relSurface is not this item's own surface, each relFields
                                // field is traced to its surface's parentSurfaceItemId field. Data
                                // rows of that field whose numeric value equals this item's recId
                                // name a related item. Each hit sets isChildSurface and replaces
                                // SurfaceItemsIds with that row's surfaceItemId, so the last hit
                                // wins; a hit on item 120 makes SurfaceItemsIds "120".
                                if (relSurface != _surfaceItem.surfaceId.ToString())
                                {
                                    foreach (
                                        oSurfaceField relationalSurfaceFields in
                                            framework_business.xData.GetTypedByCriteriaSpecific(
                                                "recId",
                                                typeof(oSurfaceField),
                                                "recId",
                                                relFields, "", "pal_"))
                                    {
                                        foreach (
                                            oSurfaceField parentSurfaceField in
                                                framework_business.xData.GetTypedByCriteriaSpecific("recId",
                                                    typeof(oSurfaceField),
                                                    "surfaceId,surfaceFieldName",
                                                    relationalSurfaceFields.surfaceId + ",parentSurfaceItemId", "", "pal_"))
                                        {
                                            foreach (oSurfaceFieldData parentSurfaceItemData in framework_business.xData.GetTypedByCriteriaSpecific("recId",
                                                typeof(oSurfaceFieldData),
                                                "surfaceId,surfaceFieldID,surfaceFieldValueNum",
                                                parentSurfaceField.surfaceId + "," + parentSurfaceField.recId + "," +
                                                _surfaceItem.recId, "", "pal_"))
                                            {
                                                isChildSurface = true;
                                                SurfaceItemsIds = parentSurfaceItemData.surfaceItemId.ToString();
                                            }
                                        }
                                    }
                                }

                                // With no link found, a foreign relSurface falls back to
                                // base.ParentSurfaceItemId when that is above zero. Otherwise
                                // SurfaceItemsIds keeps the current item's id.
                                if (!isChildSurface)
                                {
                                    if (relSurface != _surfaceItem.surfaceId.ToString() && base.ParentSurfaceItemId > 0)
                                        SurfaceItemsIds = base.ParentSurfaceItemId.ToString();
                                }


                                // Reads the source field definition (surface relSurface, recId
                                // relFields) and then its stored data for item SurfaceItemsIds.
                                // The field's display name becomes sourceLabel, which is shown
                                // only when this label has no caption of its own. Each data row
                                // overwrites sourceValue, so the last row wins, and no row leaves
                                // the value empty.
                                foreach (
                                    oSurfaceField sourceField in
                                        framework_business.xData.GetTypedByCriteriaSpecific("recId",
                                            typeof(oSurfaceField),
                                            "surfaceId,recId",
                                            relSurface.ToString() + "," + relFields.ToString(), "", "pal_"))
                                {
                                    sourceLabel = sourceField.surfaceFieldDisplay;
                                    foreach (
                                        oSurfaceFieldData data in
                                            framework_business.xData.GetTypedByCriteriaSpecific("recId",
                                                typeof(oSurfaceFieldData),
                                                "surfaceId,surfaceFieldID,surfaceItemId",
                                                relSurface.ToString() + "," + relFields.ToString() + "," +
                                                SurfaceItemsIds, "", "pal_"))
                                    {
                                        // The source field's type decides which value column is
                                        // read and how it is rendered. A type not listed here
                                        // leaves sourceValue as it was.
                                        switch ((FieldType) Enum.ToObject(typeof (FieldType), sourceField.surfaceFieldTypeId))
                                        {
                                            case FieldType.Textbox:
                                            case FieldType.CapsText:
                                            case FieldType.AddressLine:
                                            case FieldType.LookupListBox:
                                                sourceValue = data.surfaceFieldValueChar;
                                                break;
                                            case FieldType.NumberBox:
                                                sourceValue = data.surfaceFieldValueNum.ToString();
                                                break;
                                            case FieldType.Decimal:
                                                sourceValue = data.surfaceFieldValueDecimal.ToString();
                                                break;
                                            case FieldType.DateTime: //no date setting on relational fields
                                                // The format follows this label's own
                                                // surfaceDateTypeId, not the source field's:
                                                // MonthYear gives full month name and year, Year
                                                // gives the year alone, and any other type gives
                                                // day/month/year.
                                                string defaultDateFormat = "dd/MM/yyyy";
                                                if (dateTypeId == SurfaceDateType.MonthYear)
                                                    defaultDateFormat = "MMMM yyyy";
                                                else if (dateTypeId == SurfaceDateType.Year)
                                                    defaultDateFormat = "yyyy";

                                                sourceValue = data.surfaceFieldValueDate.ToString(defaultDateFormat);
                                            break;
                                            case FieldType.LookupDropdown:
                                            case FieldType.LookupList:
                                                // The stored lookup id is turned into its display
                                                // text. Only the first matching oSurfaceLookup is
                                                // used, and an id with no match shows an empty
                                                // value.
                                                sourceValue = "";
                                                foreach (
                                                    oSurfaceLookup lookuptable in
                                                        framework_business.xData.GetTypedByCriteriaSpecific("recId",
                                                            typeof(oSurfaceLookup), "recId",
                                                            data.surfaceFieldLookupID.ToString(), "", "pal_"))
                                                {
                                                    sourceValue = lookuptable.display;
                                                    break;
                                                }
                                                break;
                                            case FieldType.Check_Box:
                                                // A checkbox source is shown as the words Yes or No,
                                                // never as True or False.
                                                sourceValue = data.surfaceFieldValueBool ? "Yes" : "No";
                                                break;
                                            case FieldType.Action:

                                                // Action sources start empty; each branch below
                                                // fills the value only when its computation
                                                // succeeds.
                                                sourceValue = "";

                                                // The source field uses the Numerical Lookup action,
                                                // so the value is computed through CalculateLookup
                                                // rather than read from storage.
                                                if (sourceField.actionType == (int)constants.SurfaceActionType.Numerical && sourceField.action == luLookup.recId)
                                                {

                                                    decimal lookupSourceValue = 0;
                                                    bool success = false;

                                                    // Scans the field definitions whose type equals the
                                                    // source field's actionSource, then their stored
                                                    // rows, and parses each value by field type:
                                                    // NumberBox takes surfaceFieldValueNum, Decimal
                                                    // takes surfaceFieldValueDecimal, and any other type
                                                    // parses surfaceFieldValueChar. The last row
                                                    // processed sets both lookupSourceValue and success.
                                                    foreach (DataRow labelData in rows.Where(records => records.Field<int>("surfaceFieldTypeId") == sourceField.actionSource).ToList())
                                                    {
                                                        var srcRecId = int.Parse(labelData["recId"].ToString());
                                                        int srcFld = int.Parse(labelData["surfaceFieldTypeId"].ToString());

                                                        foreach (DataRow relationalLabelData in rows2.Where(records => records.Field<int>("surfaceFieldTypeId") == srcRecId).ToList())
                                                        {
                                                            var str = relationalLabelData["surfaceFieldValueChar"].ToString();
                                                            var num = int.Parse(relationalLabelData["surfaceFieldValueNum"].ToString());
                                                            var dec = decimal.Parse(relationalLabelData["surfaceFieldValueDecimal"].ToString());

                                                            if (srcFld == (int)FieldType.NumberBox)
                                                            {
                                                                success = decimal.TryParse(num.ToString(), out lookupSourceValue);
                                                            }
                                                            else if (srcFld == (int)FieldType.Decimal)
                                                            {
                                                                success = true;
                                                                lookupSourceValue = dec;
                                                            }
                                                            else
                                                            success = decimal.TryParse(str, out lookupSourceValue);
                                                        }
                                                    }

                                                    if (success)
                                                    {
                                                        // CalculateLookup receives this label's definition
                                                        // row and the parsed number, and returns the text to
                                                        // show. When nothing parsed, sourceValue stays
                                                        // empty.
                                                        sourceValue = CalculateLookup(labels, lookupSourceValue);
                                                    }
                                                }
                                                else if (sourceField.actionType == (int)constants.SurfaceActionType.Numerical && sourceField.action != divide.recId)
                                                {
                                                    sourceValue = utils.returnFormattedDecimal(Convert.ToString(data.surfaceFieldValueDecimal), false);
                                                    foreach (
                                                        oSurfaceAction sourceAction in
                                                            framework_business.xData.GetTypedByCriteriaSpecific("recId",
                                                                typeof(oSurfaceAction), "recId",
                                                                sourceField.action.ToString(), "", "pal_"))
                                                    {
                                                        // Age is the whole years from the date stored in the
                                                        // actionSource field of the same item, counted up to
                                                        // now.
                                                        if (sourceAction.action == "Age")
                                                        {
                                                            DateTime? dateValue = null;
                                                            foreach (
                                                                oSurfaceFieldData dateData in
                                                                    framework_business.xData.GetTypedByCriteriaSpecific(
                                                                        "recId",
                                                                        typeof(oSurfaceFieldData),
                                                                        "surfaceId,surfaceItemId,surfaceFieldID",
                                                                        sourceField.surfaceId + "," +
                                                                        data.surfaceItemId + "," +
                                                                        sourceField.actionSource,
                                                                        "", "pal_"))
                                                            {
                                                                dateValue = dateData.surfaceFieldValueDate;
                                                                break;
                                                            }

                                                            // With no date row, this break leaves the foreach
                                                            // over actions, so the formatted decimal stays as
                                                            // the value.
                                                            if (!dateValue.HasValue)
                                                            {
                                                                break;
                                                            }


                                                            // utils.FormatAge returns an oAge. Only its years
                                                            // part is shown, so an age of thirty years and
                                                            // eleven months shows 30.
                                                            oAge age = utils.FormatAge(Convert.ToDateTime(dateValue),
                                                                DateTime.Now);
                                                            sourceValue = age.years.ToString();
                                                        }
                                                        // Only the first action row returned for the id is
                                                        // looked at.
                                                        break;
                                                    }
                                                }
                                                else if (actionType == (int)constants.SurfaceActionType.Aggregate && action == aggregateSum.recId)
                                                {
                                                    int aggregationSurfaceId = 0;
                                                    if (int.TryParse(actionValue, out aggregationSurfaceId))
                                                    {
                                                        sourceValue =
                                                            utils.returnFormattedDecimal(
                                                                framework_business.xData.GetSurfaceAggregationSum(
                                                                    aggregationSurfaceId, actionSource, _surfaceItem.recId).ToString(), false);
                                                    }
                                                }
                                                else
                                                {
                                                    sourceValue = data.surfaceFieldValueChar;
                                                }

                                                break;
                                            case FieldType.CheckBoxList:

                                                sourceValue = "";

                                                // A checkbox list stores its choices joined by
                                                // "~|~", each as a lookup recId optionally followed
                                                // by "~R~" and free text. Only the recId part is
                                                // used here. Example: "4~|~7~R~other" shows the
                                                // displays of lookups 4 and 7, joined by a comma and
                                                // a space.
                                                var split = data.surfaceFieldValueChar.Split(new[] { "~|~" }, StringSplitOptions.None);
                                                for (int x = 0; x < split.Length; x++)
                                                {
                                                    var strVal = split[x];
                                                    var strRecId = "";

                                                    if (strVal.IndexOf("~R~") >= 0)
                                                        strRecId = strVal.Substring(0, strVal.IndexOf("~R~"));
                                                    else
                                                        strRecId = strVal;

                                                    foreach (oSurfaceLookup val in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", strRecId, "", "pal_"))
                                                    {
                                                        // A recId with no lookup row is skipped and adds no
                                                        // stray separator.
                                                        if (sourceValue == string.Empty)
                                                            sourceValue = val.display;
                                                        else
                                                            sourceValue = sourceValue + ", " + val.display;
                                                        break;
                                                    }
                                                }
                                                break;
                                            case FieldType.Image:
                                                // The image is painted as the background of the div
                                                // named name + Div. Nothing changes when that div is
                                                // absent.
                                                HtmlGenericControl targetDiv = (HtmlGenericControl) pnlSurfaceForm.FindControl(name + "Div");
                                                if (targetDiv != null)
                                                {
                                                    var placeHolder = @"/images/placeholder.png";
                                                    targetDiv.Style.Add("background-image", "url(" + placeHolder + ")");
                                                }

                                                if (targetDiv != null)
                                                {
                                                    var fileClientURL = @"/upload/surface/" + data.surfaceFieldValueChar;
                                                    targetDiv.Style.Add("background-image", "url(" + fileClientURL + ")");
                                                }

                                                // The value label is left alone for images, because
                                                // the picture is the value.
                                                noValue = true;
                                                break;
                                            case FieldType.Attachment:
                                                // Attachments of the resolved item are bound into
                                                // the div named name + LabelfAttachments. A
                                                // non-numeric or zero SurfaceItemsIds binds nothing.
                                                HtmlGenericControl attachmentsDiv = (HtmlGenericControl) pnlSurfaceForm.FindControl(name + "LabelfAttachments");

                                                int itemId = 0;
                                                int.TryParse(SurfaceItemsIds, out itemId);
                                                if (attachmentsDiv != null && itemId > 0)
                                                        BindAttachments(itemId, attachmentsDiv, sourceField.surfaceFieldName);
                                                break;
                                            case FieldType.Notes:

                                                // Notes follow the same rule, using the div name +
                                                // LabelfNotes.
                                                HtmlGenericControl notesDiv = (HtmlGenericControl)pnlSurfaceForm.FindControl(name + "LabelfNotes");

                                                int itemIdNotes = 0;
                                                int.TryParse(SurfaceItemsIds, out itemIdNotes);
                                                if (notesDiv != null && itemIdNotes > 0)
                                                    BindNotes(itemIdNotes, notesDiv);
                                                break;
                                            
                                        }

                                    }
                                }
                            }
                        }

                        // The label's own caption (controlText or display) wins; the source
                        // field's display name is used only when that caption is empty.
                        Label lblLabel = (Label) pnlSurfaceForm.FindControl("lbl" + name + "Label");
                        if (lblLabel != null)
                        {
                            if (!string.IsNullOrEmpty(label))
                                lblLabel.Text = label;
                            else
                                lblLabel.Text = sourceLabel;
                        }

                        // The value is HTML-encoded, so stored markup is shown as text instead of
                        // being rendered.
                        if (!noValue)
                        {
                            Label myLabel = (Label) pnlSurfaceForm.FindControl("lbl" + name + "Value");
                            if (myLabel != null)
                                myLabel.Text = Server.HtmlEncode(sourceValue);
                        }
                    }
                    listGroupReadOnlyIds = listGroupReadOnlyIds ?? "";
                }
                #endregion

                #region Texboxes
                // Plain text boxes, each found by its field name. A box is cleared, filled from
                // the Lookup Field procedure or from the stored char value, enabled by the access
                // rule, and marks its parent group when it ends up non-empty.
                foreach (DataRow textboxes in dt.AsEnumerable().Where(textboxes => textboxes.Field<int>("surfaceFieldTypeId").Equals((int)FieldType.Textbox)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;

                    bool.TryParse(textboxes["isControlled"].ToString(), out isControlled);
                    bool.TryParse(textboxes["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(textboxes["isCloneable"].ToString(), out isCloneable);

                    // accessReadOnly is the value given to Enabled, so true means editable. A
                    // field that is neither read-only nor controlled is editable. On a new item, a
                    // clone or an unfinished wizard, every field that is not controlled is
                    // editable too. Example: isReadOnly true and isControlled false on a new item
                    // gives an enabled box; a controlled field stays disabled in every case.
                    bool accessReadOnly = false;
                    if (!isReadOnly && !isControlled) accessReadOnly = true;

                    // && binds tighter than ||, so the wizard clause reads as
                    // (SurfaceApp.isWizzard && !isWizardCompleted).
                    if (isNew || IsClone || SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted)
                    {
                        if (isControlled == false)
                            accessReadOnly = true;
                    }

                    int fieldId = int.Parse(textboxes["recId"].ToString());
                    int parent = int.Parse(textboxes["parentId"].ToString());
                    string name = textboxes["surfaceFieldName"].ToString();

                    int actionType = 0;
                    int.TryParse(textboxes["actionType"].ToString(), out actionType);

                    int action = 0;
                    int.TryParse(textboxes["action"].ToString(), out action);

                    TextBox myText = (TextBox) pnlSurfaceForm.FindControl(name);
                    if (myText != null)
                    {
                        // Cleared first, so no value from an earlier population survives when
                        // nothing below writes the box.
                        myText.Text = "";

                        // The Lookup Field action reads its value from
                        // sp_GetSurfaceActionLookupFieldValue, using this field's id and the item
                        // id. Only the first cell of the first row is used, and the box is then
                        // disabled.
                        if (actionType == (int)constants.SurfaceActionType.Numerical && action == luLookupField.recId)
                        {
                            List<oDynamicParam> param = new List<oDynamicParam>();

                            oDynamicParam param1 = new oDynamicParam();
                            param1.paramDisplayName = "surfaceFieldId";
                            param1.paramObject = fieldId;
                            param.Add(param1);

                            oDynamicParam param2 = new oDynamicParam();
                            param2.paramDisplayName = "surfaceItemId";
                            param2.paramObject = _surfaceItem.recId;
                            param.Add(param2);

                            DataTable procResult = framework_business.xData.GetTypedTableByProc("recId",
                                typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", param, "pal_");

                            if (procResult != null && procResult.Rows.Count > 0)
                                myText.Text = procResult.Rows[0][0].ToString();

                            accessReadOnly = false;
                        }
                        else
                        {
                            // A normal load copies the stored value. A clone copies it only when
                            // the field is isCloneable, and otherwise leaves the box blank.
                            if (!IsClone || (IsClone && isCloneable))
                            {

                                // The stored row must match both surfaceFieldID and
                                // surfaceFieldName. The first match wins.
                                foreach (DataRow labelData in rows2.Where(childRecord => childRecord.Field<int>("surfaceFieldID") == fieldId && childRecord.Field<string>("surfaceFieldName") == name).ToList())
                                {
                                    myText.Text = labelData["surfaceFieldValueChar"].ToString();
                                    break;
                                }
                            }
                        }

                        // STUD-1 Profiles: an empty Dean box is remembered, so the School dropdown
                        // in the Picklists block can fill it from School Setup.
                        if (framework_business.handler.ReturnSetup(false).code == "STUD-1" &&
                            SurfaceApp.name == "Profiles" &&
                                name.EndsWith("Dean") &&
                                    myText.Text == string.Empty)
                            emptyDeanBox = myText;

                        // STUD-1 DeviceManagement: any text box whose name contains Profiles is
                        // disabled whatever the flags say.
                        if (framework_business.handler.ReturnSetup(false).code == "STUD-1" &&
                            SurfaceApp.name == "DeviceManagement" &&
                                name.Contains("Profiles"))
                            accessReadOnly = false;

                        myText.Enabled = accessReadOnly;

                        // Only a non-empty box marks its parent group as holding data.
                        if (myText.Text != "" && !listGroupReadOnlyIds.Contains("|" + parent + "|"))
                            listGroupReadOnlyIds = listGroupReadOnlyIds + "|" + parent + "|";
                    }
                }

                #endregion

                #region Numbers
                // Number boxes share the text box pattern. In addition they can show an
                // incremented control value, the result of a STUD-1 procedure, or an aggregate,
                // each rounded down to a whole number.
                foreach (DataRow numboxes in dt.AsEnumerable().Where(numboxes => numboxes.Field<int>("surfaceFieldTypeId").Equals((int)FieldType.NumberBox)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;

                    bool.TryParse(numboxes["isControlled"].ToString(), out isControlled);
                    bool.TryParse(numboxes["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(numboxes["isCloneable"].ToString(), out isCloneable);

                    bool accessReadOnly = false;
                    if (!isReadOnly && !isControlled) accessReadOnly = true;

                    if (isNew || IsClone || SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted)
                    {
                        if (isControlled == false)
                            accessReadOnly = true;
                    }

                    int fieldId = int.Parse(numboxes["recId"].ToString());
                    int parent = int.Parse(numboxes["parentId"].ToString());

                    string name = numboxes["surfaceFieldName"].ToString();
                    string label = numboxes["surfaceFieldDisplay"].ToString();

                    string controlVal = numboxes["controlledValue"].ToString();

                    int actionType = 0;
                    int.TryParse(numboxes["actionType"].ToString(), out actionType);

                    int action = 0;
                    int.TryParse(numboxes["action"].ToString(), out action);

                    int actionSource = 0;
                    int.TryParse(numboxes["actionSource"].ToString(), out actionSource);

                    string actionValue = numboxes["actionValue"].ToString();

                    TextBox myText = (TextBox)pnlSurfaceForm.FindControl(name);
                    if (myText != null)
                    {
                        // A controlled number box shows controlledValue plus one and is disabled.
                        // "41" gives 42, and a blank or non-numeric value gives 1. On a normal
                        // load the stored-value branch below can still replace that number.
                        if (isControlled)
                        {
                            int val = 0;
                            int.TryParse(controlVal, out val);
                            val++;
                            myText.Enabled = false;
                            myText.Text = val.ToString();
                        }
                        else myText.Text = "";


                        // STUD-1 percentage and aggregate boxes are chosen by their label's prefix
                        // and computed by a procedure from the surface id and
                        // base.SurfaceAppItemId. Nothing runs while SurfaceAppItemId is 0. An
                        // empty first cell leaves the box as it was.
                        if (config.code == "STUD-1" && label.StartsWith("% of Subjects Failed"))
                        {
                            if (base.SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> param = new List<oDynamicParam>();

                                oDynamicParam param1 = new oDynamicParam();
                                param1.paramDisplayName = "surfaceId";
                                param1.paramObject = _surfaceItem.surfaceId;
                                param.Add(param1);

                                oDynamicParam param2 = new oDynamicParam();
                                param2.paramDisplayName = "surfaceItemId";
                                param2.paramObject = base.SurfaceAppItemId;
                                param.Add(param2);

                                DataTable procResult = framework_business.xData.GetTypedTableByProc("recId",
                                    typeof(oSurfaceFieldData), "sp_STUD1_CalculatePercentageTertiarySubjectsFailed", param, "pal_");

                                if (procResult != null && procResult.Rows.Count > 0)
                                {
                                    if (procResult.Rows[0][0].ToString() != "")
                                    {
                                        decimal v = Convert.ToDecimal(procResult.Rows[0][0].ToString());
                                        // Math.Floor drops the fraction toward negative infinity,
                                        // so 67.8 shows 67 and -2.5 shows -3.
                                        myText.Text = Math.Floor(v).ToString();
                                    }
                                }

                                // A computed box is disabled, because the final Enabled assignment
                                // below reads accessReadOnly.
                                accessReadOnly = false;
                            }
                        }
                        else if (config.code == "STUD-1" && label.StartsWith("% of Subjects Passed"))
                        {
                            if (base.SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> param = new List<oDynamicParam>();

                                oDynamicParam param1 = new oDynamicParam();
                                param1.paramDisplayName = "surfaceId";
                                param1.paramObject = _surfaceItem.surfaceId;
                                param.Add(param1);

                                oDynamicParam param2 = new oDynamicParam();
                                param2.paramDisplayName = "surfaceItemId";
                                param2.paramObject = base.SurfaceAppItemId;
                                param.Add(param2);

                                DataTable procResult = framework_business.xData.GetTypedTableByProc("recId",
                                    typeof(oSurfaceFieldData), "sp_STUD1_CalculatePercentageTertiarySubjectsPassed", param, "pal_");

                                if (procResult != null && procResult.Rows.Count > 0)
                                {
                                    if (procResult.Rows[0][0].ToString() != "")
                                    {
                                        decimal v = Convert.ToDecimal(procResult.Rows[0][0].ToString());
                                        myText.Text = Math.Floor(v).ToString();
                                    }
                                }

                                accessReadOnly = false;
                            }
                        }
                        else if (config.code == "STUD-1" && label.StartsWith("Course Aggregate"))
                        {
                            if (base.SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> param = new List<oDynamicParam>();

                                oDynamicParam param1 = new oDynamicParam();
                                param1.paramDisplayName = "surfaceId";
                                param1.paramObject = _surfaceItem.surfaceId;
                                param.Add(param1);

                                oDynamicParam param2 = new oDynamicParam();
                                param2.paramDisplayName = "surfaceItemId";
                                param2.paramObject = base.SurfaceAppItemId;
                                param.Add(param2);

                                DataTable procResult = framework_business.xData.GetTypedTableByProc("recId",
                                    typeof(oSurfaceFieldData), "sp_STUD1_CalculateTertiaryAggregate", param, "pal_");

                                if (procResult != null && procResult.Rows.Count > 0)
                                {
                                    if (procResult.Rows[0][0].ToString() != "")
                                    {
                                        decimal v = Convert.ToDecimal(procResult.Rows[0][0].ToString());
                                        myText.Text = Math.Floor(v).ToString();
                                    }
                                }

                                accessReadOnly = false;
                            }
                        }
                        else if (!IsClone || (IsClone && !isControlled) || (IsClone && isCloneable))
                        {
                            // The cross-surface sum needs actionValue to parse as the aggregation
                            // surface id; if it does not, the box stays as set above.
                            if (actionType == (int)constants.SurfaceActionType.Aggregate && action == aggregateSum.recId)
                            {
                                int aggregationSurfaceId = 0;
                                if (int.TryParse(actionValue, out aggregationSurfaceId))
                                {
                                    decimal total = framework_business.xData.GetSurfaceAggregationSum(aggregationSurfaceId, actionSource, _surfaceItem.recId);
                                    // Aggregates are shown rounded down; a total of 12.9 shows 12.
                                    myText.Text = Math.Floor(total).ToString();
                                }
                            }
                            else if (actionType == (int)constants.SurfaceActionType.SurfaceFieldAggregate && action == fieldAggregateSum.recId)
                            {
                                // SurfaceFieldAggregate variants pass the item id and actionValue
                                // to the xData call that matches the action: Sum, Distinction
                                // Count, Failed Count or Passed Count.
                                decimal total = framework_business.xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, actionValue);
                                myText.Text = Math.Floor(total).ToString();
                            }
                            else if (actionType == (int)constants.SurfaceActionType.SurfaceFieldAggregate && action == count.recId)
                            {
                                decimal total = framework_business.xData.GetSurfaceFieldAggregationDistinction(_surfaceItem.recId, actionValue);
                                myText.Text = Math.Floor(total).ToString();
                            }
                            else if (actionType == (int)constants.SurfaceActionType.SurfaceFieldAggregate && action == failed.recId)
                            {
                                decimal total = framework_business.xData.GetSurfaceFieldAggregationFailed(_surfaceItem.recId, actionValue);
                                myText.Text = Math.Floor(total).ToString();
                            }
                            else if (actionType == (int)constants.SurfaceActionType.SurfaceFieldAggregate && action == passed.recId)
                            {
                                decimal total = framework_business.xData.GetSurfaceFieldAggregationPassed(_surfaceItem.recId, actionValue);
                                myText.Text = Math.Floor(total).ToString();
                            }
                            else
                            {
                                // A plain number box shows the first stored row's
                                // surfaceFieldValueNum.
                                foreach (DataRow labelData in rows2.Where(childRecord => childRecord.Field<int>("surfaceFieldID") == fieldId && childRecord.Field<string>("surfaceFieldName") == name).ToList())
                                {
                                    myText.Text = labelData["surfaceFieldValueNum"].ToString();
                                    break;
                                }
                            }
                        }

                        // A box driven by any of the five aggregate actions is always read-only;
                        // every other box follows the access rule.
                        if (actionType == (int)constants.SurfaceActionType.Aggregate && action == aggregateSum.recId || (actionType == (int)constants.SurfaceActionType.SurfaceFieldAggregate && action == fieldAggregateSum.recId) || (actionType == (int)constants.SurfaceActionType.SurfaceFieldAggregate && action == count.recId) || (actionType == (int)constants.SurfaceActionType.SurfaceFieldAggregate && action == failed.recId) || (actionType == (int)constants.SurfaceActionType.SurfaceFieldAggregate && action == passed.recId))
                            myText.Enabled = false;
                        else
                            myText.Enabled = accessReadOnly;


                        if (myText.Text != "" && !listGroupReadOnlyIds.Contains("|" + parent + "|"))
                            listGroupReadOnlyIds = listGroupReadOnlyIds + "|" + parent + "|";
                    }
                }
                #endregion

                #region Decimals
                // Decimal boxes follow the number box pattern, but values go through
                // returnFormattedDecimal instead of being rounded down.
                foreach (DataRow decboxes in dt.AsEnumerable().Where(decboxes => decboxes.Field<int>("surfaceFieldTypeId").Equals((int)FieldType.Decimal)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;

                    bool.TryParse(decboxes["isControlled"].ToString(), out isControlled);
                    bool.TryParse(decboxes["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(decboxes["isCloneable"].ToString(), out isCloneable);

                    bool accessReadOnly = false;
                    if (!isReadOnly && !isControlled) accessReadOnly = true;

                    if (isNew || IsClone || SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted)
                    {
                        if (isControlled == false)
                            accessReadOnly = true;
                    }

                    int fieldId = int.Parse(decboxes["recId"].ToString());
                    int parent = int.Parse(decboxes["parentId"].ToString());

                    string name = decboxes["surfaceFieldName"].ToString();
                    string label = decboxes["surfaceFieldDisplay"].ToString();

                    int actionType = 0;
                    int.TryParse(decboxes["actionType"].ToString(), out actionType);

                    int action = 0;
                    int.TryParse(decboxes["action"].ToString(), out action);

                    int actionSource = 0;
                    int.TryParse(decboxes["actionSource"].ToString(), out actionSource);

                    string actionValue = decboxes["actionValue"].ToString();

                    TextBox myText = (TextBox)pnlSurfaceForm.FindControl(name);

                    if (myText != null)
                    {
                        myText.Text = "";
                        // STUD-1: a box whose label starts with Portion of Total Monthly Income is
                        // computed by a procedure. Nothing runs while SurfaceAppItemId is 0.
                        if (config.code == "STUD-1" && label.StartsWith("Portion of Total Monthly Income"))
                        {
                            if (base.SurfaceAppItemId != 0)
                            {
                                List<oDynamicParam> param = new List<oDynamicParam>();

                                oDynamicParam param1 = new oDynamicParam();
                                param1.paramDisplayName = "surfaceId";
                                param1.paramObject = _surfaceItem.surfaceId;
                                param.Add(param1);

                                oDynamicParam param2 = new oDynamicParam();
                                param2.paramDisplayName = "surfaceItemId";
                                param2.paramObject = base.SurfaceAppItemId;
                                param.Add(param2);

                                oDynamicParam param3 = new oDynamicParam();
                                param3.paramDisplayName = "option";

                                // The option passed to the procedure comes from the label: Primary
                                // when it contains Primary, else Member when it contains Member,
                                // else an empty string.
                                string option = "";
                                if (label.Contains("Primary"))
                                    option = "Primary";
                                else if (label.Contains("Member"))
                                    option = "Member";

                                param3.paramObject = option;
                                param.Add(param3);

                                DataTable procResult = framework_business.xData.GetTypedTableByProc("recId",
                                    typeof(oSurfaceFieldData), "sp_STUD1_CalculatePortionOfTotalMonthlyIncome", param, "pal_");

                                // The first cell is formatted and then the box is disabled through
                                // accessReadOnly.
                                if (procResult != null && procResult.Rows.Count > 0)
                                    myText.Text = utils.returnFormattedDecimal(procResult.Rows[0][0].ToString());

                                accessReadOnly = false;
                            }
                        }
                        else if (actionType == (int)constants.SurfaceActionType.Aggregate && action == aggregateSum.recId)
                        {
                            int aggregationSurfaceId = 0;
                            if (int.TryParse(actionValue, out aggregationSurfaceId))
                            {
                                decimal totalSalary;
                                totalSalary = framework_business.xData.GetSurfaceAggregationSum(aggregationSurfaceId, actionSource, _surfaceItem.recId);
                                myText.Text = utils.returnFormattedDecimal(Convert.ToString(totalSalary));
                            }
                        }
                        else if (actionType == (int)constants.SurfaceActionType.SurfaceFieldAggregate && action == fieldAggregateSum.recId)
                        {
                            decimal total = framework_business.xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, actionValue);
                            myText.Text = utils.returnFormattedDecimal(total.ToString());
                        }
                        else if (actionType == (int)constants.SurfaceActionType.SurfaceFieldAggregate && action == diff.recId)
                        {
                            decimal total = framework_business.xData.GetSurfaceFieldAggregationDiff(_surfaceItem.recId, actionValue);
                            myText.Text = utils.returnFormattedDecimal(total.ToString());
                        }
                        else if (!IsClone || (IsClone && isCloneable))
                        {
                            foreach (DataRow childRecord in rows2.Where(crds => crds.Field<int>("surfaceFieldID").Equals(fieldId) && crds.Field<string>("surfaceFieldName").Equals(name)).ToList())
                            {
                                myText.Text = utils.returnFormattedDecimal(childRecord["surfaceFieldValueDecimal"].ToString());
                                break;
                            }
                        }

                        // Every SurfaceFieldAggregate field is read-only here whatever its action,
                        // which is broader than the Numbers block.
                        if (actionType == (int)constants.SurfaceActionType.Aggregate && action == aggregateSum.recId || actionType == (int)constants.SurfaceActionType.SurfaceFieldAggregate)
                            myText.Enabled = false;
                        else
                            myText.Enabled = accessReadOnly;

                        if (myText.Text != "" && !listGroupReadOnlyIds.Contains("|" + parent + "|"))
                            listGroupReadOnlyIds = listGroupReadOnlyIds + "|" + parent + "|";
                    }
                }
                #endregion

                #region Picklists
                // Dropdowns: the item list comes from a custom SQL source, a STUD-1 email
                // procedure, a surface picklist or a module type. The stored choice is then
                // selected, and an optional reason box and its validator follow the selected
                // lookup.
                foreach (DataRow piclists in dt.AsEnumerable().Where(piclists => piclists.Field<int>("surfaceFieldTypeId").Equals((int)FieldType.LookupDropdown)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;
                    bool isCustomDatasource = false;

                    // isCustomSource switches to building a SELECT from the relational columns
                    // below.
                    bool.TryParse(piclists["isCustomSource"].ToString(), out isCustomDatasource);
                    bool.TryParse(piclists["isControlled"].ToString(), out isControlled);
                    bool.TryParse(piclists["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(piclists["isCloneable"].ToString(), out isCloneable);

                    bool accessReadOnly = false;
                    if (!isReadOnly && !isControlled) accessReadOnly = true;


                    if (isNew || IsClone || SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted)
                    {
                        if (isControlled == false)
                            accessReadOnly = true;
                    }

                    int fieldId = int.Parse(piclists["recId"].ToString());
                    int parent = int.Parse(piclists["parentId"].ToString());
                    string name = piclists["surfaceFieldName"].ToString();
                    string label = piclists["surfaceFieldDisplay"].ToString();

                    string sourceObject = piclists["relationalObject"].ToString();
                    string fieldsSourceObject = piclists["relationalFields"].ToString();
                    string valueSourceObject = piclists["relationalValues"].ToString();
                    string orderBy = piclists["relationalOrderBy"].ToString();
                    string where = piclists["relationalWhere"].ToString();
                    // modules holds the relationalObject text: "oSurface", the name of a type in
                    // the oModule assembly, or empty or "0" for a plain lookup list.
                    string modules = sourceObject;
                    int lookupCategory = 0;
                    int.TryParse(piclists["lookupCategory"].ToString(), out lookupCategory);

                    DropDownList myDrop = (DropDownList)pnlSurfaceForm.FindControl(name);
                    // The reason box is named "reason" plus the field name and its validator "req"
                    // plus the field name; either can be absent.
                    TextBox myReason = (TextBox)pnlSurfaceForm.FindControl("reason" + name);
                    RequiredFieldValidator myReasonValid = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + name);

                    if (myReason != null)
                        myReason.Text = "";

                    if (myDrop != null && !saveClicked)
                    {
                        // A custom source needs relationalObject, which is used as the FROM
                        // target. With an empty relationalObject the dropdown keeps its existing
                        // items.
                        if (isCustomDatasource)
                        {
                            if (sourceObject != string.Empty)
                            {
                                string concatFld = string.Empty;
                                // relationalFields names the display columns, joined with a space
                                // in SQL. "firstName,lastName" becomes firstName + ' ' + lastName.
                                var spl = fieldsSourceObject.Split(',');
                                for (int x = 0; x < spl.Length; x++)
                                {
                                    var fld = spl[x];
                                    if (concatFld == string.Empty)
                                        concatFld = fld;
                                    else
                                        concatFld = concatFld + " + ' ' + " + fld;
                                }

                                // relationalValues is the value column. With that example,
                                // relationalObject "People" and relationalOrderBy "lastName" the
                                // text is "Select id, firstName + ' ' + lastName AS Display FROM
                                // People ORDER By lastName ".
                                var sql = "Select " + valueSourceObject + ", " + concatFld + " AS Display FROM " + sourceObject + " ";

                                if (where != string.Empty)
                                    sql = sql + "WHERE " + where + " ";

                                if (orderBy != string.Empty)
                                    sql = sql + "ORDER By " + orderBy + " ";

                                DataTable customSource = framework_business.xData.GetCustomTypedTable(sql, false);

                                myDrop.DataSource = customSource;
                                myDrop.DataTextField = "Display";
                                myDrop.DataValueField = valueSourceObject;
                                myDrop.DataBind();
                                // A "select" entry with value 0 is put at the top, so the dropdown
                                // starts without a real choice.
                                myDrop.Items.Insert(0, new ListItem("select", "0"));
                            }
                        }
                        else
                            myDrop.SelectedIndex = -1;

                        // STUD-1 DeviceManagement or Mentorship dropdowns whose names end in Email
                        // list profile addresses from sp_STUD1_GetProfileEmailAddresses. The
                        // option is 1 for DeviceManagement and 2 for Mentorship, and module
                        // binding is skipped for them.
                        if (framework_business.handler.ReturnSetup(false).code == "STUD-1"
                            && (SurfaceApp.name == "DeviceManagement" || SurfaceApp.name.StartsWith("Mentorship"))
                            && name.EndsWith("Email"))
                        {
                            List<oDynamicParam> param = new List<oDynamicParam>();

                            oDynamicParam param2 = new oDynamicParam();
                            param2.paramDisplayName = "option";
                            param2.paramObject = (SurfaceApp.name == "DeviceManagement") ? "1" : "2";
                            param.Add(param2);

                            DataTable procResult = framework_business.xData.GetTypedTableByProc("recId",
                                typeof(oSurfaceFieldData), "sp_STUD1_GetProfileEmailAddresses", param, "pal_");

                            if (procResult != null)
                            {
                                myDrop.DataSource = procResult;
                                myDrop.DataValueField = "itemId";
                                myDrop.DataTextField = "Email";
                                myDrop.DataBind();
                            }
                            // The Select entry is added even when the procedure returned nothing.
                            myDrop.Items.Insert(0, new ListItem("Select", "0"));

                        }

                        else if (modules.Length > 0 && modules != "0")
                        {
                            if (modules == "oSurface")
                            {
                                int relationalSurfaceId = 0;

                                // For oSurface, relationalFields holds the source surface id; text
                                // that does not parse gives 0.
                                int.TryParse(piclists["relationalFields"].ToString(), out relationalSurfaceId);

                                var picklistData = framework_business.xData.GetSurfaceModulePicklist(relationalSurfaceId);

                                myDrop.DataSource = picklistData;
                                myDrop.DataTextField = "DataText";
                                myDrop.DataValueField = "DataValue";
                                myDrop.DataBind();

                                // An empty list shows "No available items" and disables the
                                // dropdown. Otherwise a "Select" entry with value 0 is put first.
                                if (myDrop.Items.Count == 0)
                                {
                                    accessReadOnly = false;
                                    myDrop.Items.Insert(0, new ListItem("No available items", "0"));
                                }
                                else
                                    myDrop.Items.Insert(0, new ListItem("Select", "0"));
                            }
                            else
                            {
                                // The module type is resolved by name from the assembly that holds
                                // oModule. Each oModule row for that name supplies the value and
                                // display column names, and the whole table of the type is loaded
                                // without criteria.
                                var type = typeof(oModule).Assembly.GetType(modules);

                                foreach (
                                    DataRow drow in
                                        framework_business.xData.GetTypedByCriteriaSpecificTable("recId",
                                            typeof(oModule),
                                            "objectName",
                                            modules,
                                            "", "pal_").Rows)
                                {
                                    DataTable moduleData = framework_business.xData.GetTypedByCriteriaSpecificTable("recId",
                                        type,
                                        "",
                                        "", "", "pal_");
                                    myDrop.DataSource = moduleData;
                                    myDrop.DataValueField = drow["valueField"].ToString();
                                    myDrop.DataTextField = drow["displayField"].ToString();
                                }

                                // DataBind runs once after the loop, so with several module rows
                                // the last row's columns and data are the ones bound.
                                myDrop.DataBind();

                                if (myDrop.Items.Count == 0)
                                {
                                    accessReadOnly = false;
                                    myDrop.Items.Insert(0, new ListItem("No available items", "0"));
                                }
                                else
                                    myDrop.Items.Insert(0, new ListItem("Select", "0"));
                            }
                        }

                        // The stored choice is applied on a normal load, or on a clone only when
                        // the field is cloneable.
                        if (!IsClone || (IsClone && isCloneable))
                        {
                            var findChildRecords =
                            rows2.Where(
                                expr =>
                                    expr.Field<int>("surfaceFieldID").Equals(fieldId) &&
                                    expr.Field<string>("surfaceFieldName").Equals(name));

                            // Only the first stored row is applied; the break at the end of the
                            // loop body stops the loop after it.
                            if (findChildRecords.Count() > 0)
                            {
                                foreach (DataRow childRecord in findChildRecords.AsEnumerable().ToList())
                                {
                                    String labelText = childRecord["surfaceFieldValueChar"].ToString();

                                    // STUD-1 email dropdowns select by item text rather than
                                    // value, and the break skips all other matching and the reason
                                    // handling.
                                    if (framework_business.handler.ReturnSetup(false).code == "STUD-1" && (SurfaceApp.name == "DeviceManagement" || SurfaceApp.name.StartsWith("Mentorship")))
                                    {
                                        if (name.EndsWith("Email"))
                                        {
                                            if (myDrop.Items.FindByText(labelText) != null)
                                                myDrop.Items.FindByText(labelText).Selected = true;
                                            break;
                                        }
                                    }

                                    // An oSurface list selects by item text. A module list selects
                                    // by value, and only when that value is present, so an unknown
                                    // value leaves the list with no stored choice selected.
                                    if (modules.Length > 0 && modules != "0")
                                    {
                                        if (modules == "oSurface")
                                        {
                                            if (myDrop.Items.FindByText(labelText) != null)
                                            {
                                                myDrop.Items.FindByText(labelText).Selected = true;

                                                // STUD-1 Profiles: once a School dropdown has a
                                                // stored, non-empty school selected, the Dean box
                                                // left empty by the Textboxes block is filled from
                                                // School Setup.
                                                if (framework_business.handler.ReturnSetup(false).code == "STUD-1" &&
                                                SurfaceApp.name == "Profiles" &&
                                                    name.EndsWith("School") &&
                                                        emptyDeanBox != null &&
                                                            labelText != string.Empty)
                                                {
                                                    string schoolVal = labelText;

                                                    foreach (
                                                        oSurface setup in
                                                            framework_business.xData.GetTypedByCriteriaSpecific("recId",
                                                                typeof(oSurface), "surface", "School Setup", "", "pal_")
                                                        )
                                                    {
                                                        // Reads the first page of up to 100 School Setup
                                                        // rows and finds the column ending in School and the
                                                        // one ending in Dean. If either is missing, nothing
                                                        // is filled.
                                                        DataTable setupData = framework_business.xData.GetSurfaceQueryDataPaged(setup.recId, 0, 100, "", "", User.recId, 0);
                                                        DataColumn colSchool = null;
                                                        DataColumn colDean = null;

                                                        foreach (DataColumn column in setupData.Columns)
                                                        {
                                                            if (column.ColumnName.EndsWith("School")) colSchool = column;
                                                            else if (column.ColumnName.EndsWith("Dean")) colDean = column;
                                                        }

                                                        if (colSchool != null && colDean != null)
                                                        {
                                                            foreach (DataRow record in setupData.Rows)
                                                            {
                                                                // The first row whose school text equals the
                                                                // selected school supplies the dean. When no row
                                                                // matches, the Dean box stays empty.
                                                                if (record[colSchool].ToString() == schoolVal)
                                                                {
                                                                    emptyDeanBox.Text = record[colDean].ToString();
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
                                            if (myDrop.Items.FindByValue(labelText) != null)
                                            myDrop.SelectedValue = labelText;
                                        }
                                    }
                                    else
                                    {
                                        // Plain lookup lists select by surfaceFieldLookupID. An id
                                        // that is not in the list leaves no stored choice
                                        // selected.
                                        int lookupId = 0;
                                        int.TryParse(childRecord["surfaceFieldLookupID"].ToString(), out lookupId);
                                        if (myDrop.Items.FindByValue(lookupId.ToString()) != null)
                                            myDrop.SelectedValue = lookupId.ToString();

                                        // The reason box shows the stored char value. It is
                                        // visible when the field's lookup category has at least
                                        // one entry with wantsReason, and it starts disabled.
                                        if (myReason != null)
                                        {
                                            myReason.Text = labelText;

                                            ArrayList reasonLookups =
                                                framework_business.xData.GetTypedByCriteriaSpecific("recId",
                                                    typeof(oSurfaceLookup), "categoryId,wantsReason",
                                                    lookupCategory + ",1", "", "pal_");

                            
                                            if (reasonLookups != null && reasonLookups.Count > 0)
                                            {
                                                myReason.Visible = true;
                                                myReason.Enabled = false;

                                                foreach (
                                                    oSurfaceLookup selectedLookup in
                                                        framework_business.xData.GetTypedByCriteriaSpecific("recId",
                                                            typeof(oSurfaceLookup), "recId", lookupId.ToString(), "", "pal_")
                                                    )
                                                {
                                                    // The box is enabled, and the validator pointed at
                                                    // it, only when the selected lookup wants a reason.
                                                    // A lookup that does not want one clears the text.
                                                    if (selectedLookup.wantsReason)
                                                    {
                                                        myReason.Enabled = true;

                                                        if (myReasonValid != null)
                                                            myReasonValid.ControlToValidate = myReason.ID;
                                                    }
                                                    else
                                                    {
                                                        myReason.Enabled = false;
                                                        myReason.Text = "";
                                                    }
                                                }
                                            }
                                            else
                                                myReason.Visible = false;
                                        }
                                    }

                                    break;
                                }
                            }
                            else
                            {
                                // With no stored row, the reason box is disabled and shown only
                                // when the category has a lookup that wants a reason.
                                if (myReason != null)
                                {
                                    myReason.Enabled = false;

                                    ArrayList reasonLookups =
                                        framework_business.xData.GetTypedByCriteriaSpecific("recId",
                                            typeof(oSurfaceLookup), "categoryId,wantsReason",
                                            lookupCategory + ",1", "", "pal_");

                                    if (reasonLookups != null && reasonLookups.Count > 0)
                                        myReason.Visible = true;
                                    else
                                        myReason.Visible = false;
                                }
                            }
                        }
                        else
                        {
                            // A clone of a field that is not cloneable treats the reason box the
                            // same way as an item with no stored value.
                            if (myReason != null)
                            {
                                myReason.Enabled = false;
                                ArrayList reasonLookups =
                                    framework_business.xData.GetTypedByCriteriaSpecific("recId",
                                        typeof(oSurfaceLookup), "categoryId,wantsReason",
                                        lookupCategory + ",1", "", "pal_");

                                if (reasonLookups != null && reasonLookups.Count > 0)
                                    myReason.Visible = true;
                                else
                                    myReason.Visible = false;
                            }
                        }

                        // Set after the reason handling, so the next check can disable the reason
                        // box whenever the dropdown itself is disabled.
                        myDrop.Enabled = accessReadOnly;

                        if (myReason != null)
                            if (myDrop.Enabled == false) myReason.Enabled = false;

                        // The patient type dropdown also runs SetPatientType once its value is
                        // restored.
                        if (name == "PatientType_PatientType_PatientType")
                            SetPatientType("PatientType_PatientType_PatientType");

                        // A dropdown marks its group only when a real item is selected, not the
                        // placeholder with value 0.
                        if (myDrop.SelectedItem != null && myDrop.SelectedIndex != -1 && myDrop.SelectedValue != "0" && !listGroupReadOnlyIds.Contains("|" + parent + "|"))
                            listGroupReadOnlyIds = listGroupReadOnlyIds + "|" + parent + "|";

                        // Dropdowns that post back also apply their toggle visibility for the
                        // restored selection.
                        if (myDrop.AutoPostBack)
                            SetToggleViewActionVisibilityPicklist(myDrop);
                    }
                }
                #endregion

                #region ListBoxes
                // List boxes allow several choices. Items come from a module type, and the stored
                // comma-separated values are selected.
                foreach (DataRow piclists in dt.AsEnumerable().Where(piclists => piclists.Field<int>("surfaceFieldTypeId").Equals((int)FieldType.LookupListBox)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;

                    bool.TryParse(piclists["isControlled"].ToString(), out isControlled);
                    bool.TryParse(piclists["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(piclists["isCloneable"].ToString(), out isCloneable);

                    bool accessReadOnly = false;
                    if (!isReadOnly && !isControlled) accessReadOnly = true;

                    if (isNew || IsClone || SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted)
                    {
                        if (isControlled == false)
                            accessReadOnly = true;
                    }

                    int fieldId = int.Parse(piclists["recId"].ToString());
                    int parent = int.Parse(piclists["parentId"].ToString());

                    string name = piclists["surfaceFieldName"].ToString();

                    string modules = piclists["relationalObject"].ToString();

                    int lookupCategory = 0;
                    int.TryParse(piclists["lookupCategory"].ToString(), out lookupCategory);

                    ListBox myDrop = (ListBox)pnlSurfaceForm.FindControl(name);

                    if (myDrop != null)
                    {
                        // Module binding works as in the Picklists block: the last oModule row's
                        // columns are used and no placeholder item is added.
                        if (modules.Length > 0 && modules != "0")
                        {
                            var type = typeof(oModule).Assembly.GetType(modules);

                            foreach (
                                DataRow drow in
                                    framework_business.xData.GetTypedByCriteriaSpecificTable("recId",
                                        typeof(oModule),
                                        "objectName",
                                        modules,
                                        "", "pal_").Rows)
                            {
                                DataTable moduleData = framework_business.xData.GetTypedByCriteriaSpecificTable("recId",
                                    type,
                                    "",
                                    "", "", "pal_");
                                myDrop.DataSource = moduleData;
                                myDrop.DataValueField = drow["valueField"].ToString();
                                myDrop.DataTextField = drow["displayField"].ToString();
                            }

                            myDrop.DataBind();
                        }

                        // Clears any earlier selection, so only stored values end up selected.
                        myDrop.ClearSelection();


                        var findChildRecords =
                            rows2.Where(
                                expr =>
                                    expr.Field<int>("surfaceFieldID").Equals(fieldId) &&
                                    expr.Field<string>("surfaceFieldName").Equals(name));

                        if (!IsClone || (IsClone && isCloneable))
                        {
                            foreach (DataRow childRecord in findChildRecords.ToList())
                            {
                                // Each stored row is a comma-separated list of item values, and
                                // every value selects its first matching item. "3,8" selects the
                                // items with values 3 and 8. All stored rows are applied.
                                String[] split = childRecord["surfaceFieldValueChar"].ToString().Split(',');

                                for (int x = 0; x < split.Length; x++)
                                {
                                    var str = split[x];

                                    foreach (ListItem val in myDrop.Items)
                                    {
                                        if (val.Value == str)
                                        {
                                            val.Selected = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        myDrop.Enabled = accessReadOnly;

                        // Any selected item marks the parent group.
                        if (myDrop.GetSelectedIndices().Count() > 0 && !listGroupReadOnlyIds.Contains("|" + parent + "|"))
                            listGroupReadOnlyIds = listGroupReadOnlyIds + "|" + parent + "|";
                    }
                }

                #endregion

                #region Dates
                // Date boxes are text boxes that show the date as text in the field's date format,
                // with a default of today or defaultValue when nothing is stored.
                foreach (DataRow dates in dt.AsEnumerable().Where(dates => dates.Field<int>("surfaceFieldTypeId").Equals((int)FieldType.DateTime)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;

                    bool.TryParse(dates["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dates["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(dates["isCloneable"].ToString(), out isCloneable);

                    bool accessReadOnly = false;
                    if (!isReadOnly && !isControlled) accessReadOnly = true;

                    if (isNew || IsClone || SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted)
                    {
                        if (isControlled == false)
                            accessReadOnly = true;
                    }

                    int fieldId = int.Parse(dates["recId"].ToString());
                    int parent = int.Parse(dates["parentId"].ToString());

                    string name = dates["surfaceFieldName"].ToString();

                    // Unlike the other flags, this column goes through bool.Parse, so it must hold
                    // True or False; anything else throws and ends in the catch.
                    bool defaultToCurrent = bool.Parse(dates["defaultToCurrent"].ToString());
                    string defaultValue = dates["defaultValue"].ToString();

                    int dateTypeId = 0;
                    int.TryParse(dates["surfaceDateTypeId"].ToString(), out dateTypeId);

                    TextBox myDrop = (TextBox)pnlSurfaceForm.FindControl(name);

                    if (myDrop != null)
                    {
                        // The format follows the field's date type: full month name and year for
                        // MonthYear, the year alone for Year, and otherwise day/month/year.
                        string defaultDateFormat = "dd/MM/yyyy";
                        if (dateTypeId == SurfaceDateType.MonthYear)
                            defaultDateFormat = "MMMM yyyy";
                        else if (dateTypeId == SurfaceDateType.Year)
                            defaultDateFormat = "yyyy";


                        // The default is today's date when defaultToCurrent is set, otherwise
                        // defaultValue exactly as stored, otherwise empty.
                        if (defaultToCurrent)
                            myDrop.Text = DateTime.Now.ToString(defaultDateFormat);
                        else if (defaultValue != "")
                            myDrop.Text = defaultValue;
                        else
                            myDrop.Text = "";

                        // Stored dates are copied on a normal load. On a clone they are copied
                        // when the field does not default to today or when it is cloneable, so a
                        // cloned default-to-today field shows today.
                        if (!IsClone || (IsClone && !defaultToCurrent) || (IsClone && isCloneable))
                        {
                            foreach (DataRow childRecord in rows2.Where(expr => expr.Field<int>("surfaceFieldID").Equals(fieldId) && expr.Field<string>("surfaceFieldName").Equals(name)).ToList())
                            {
                                if (childRecord["surfaceFieldValueDate"].ToString() != "")
                                {
                                    // A stored date replaces the default. The fixed marker date
                                    // parsed here stands for "no date" and clears the box.
                                    myDrop.Text = DateTime.Parse(childRecord["surfaceFieldValueDate"].ToString()).ToString(defaultDateFormat);

                                    if (DateTime.Parse(childRecord["surfaceFieldValueDate"].ToString()) == DateTime.Parse("1900/01/01"))
                                        myDrop.Text = "";

                                }

                                // The group is marked only for a date that is not empty, differs
                                // from today and from the item's creation date (both as formatted
                                // text), and is not the marker. So a date that merely matches
                                // today or the creation date does not open the group.
                                if (myDrop.Text != "")
                                    if (myDrop.Text != DateTime.Now.ToString(defaultDateFormat))
                                        if (myDrop.Text != _surfaceItem.dateCreated.ToString(defaultDateFormat))
                                            if (childRecord["surfaceFieldValueDate"].ToString() != "" && DateTime.Parse(childRecord["surfaceFieldValueDate"].ToString()) != DateTime.Parse("1900/01/01"))
                                                    if (!listGroupReadOnlyIds.Contains("|" + parent + "|"))
                                                        listGroupReadOnlyIds = listGroupReadOnlyIds + "|" + parent + "|";
                            }
                        }


                        myDrop.Enabled = accessReadOnly;
                    }


                }
                #endregion

                #region CheckBoxes
                // Check boxes start unchecked and take the first stored bool.
                foreach (DataRow boxes in dt.AsEnumerable().Where(boxes => boxes.Field<int>("surfaceFieldTypeId").Equals((int)FieldType.Check_Box)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool isCloneable = false;

                    bool.TryParse(boxes["isControlled"].ToString(), out isControlled);
                    bool.TryParse(boxes["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(boxes["isCloneable"].ToString(), out isCloneable);

                    bool accessReadOnly = false;
                    if (!isReadOnly && !isControlled) accessReadOnly = true;

                    if (isNew || IsClone || SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted)
                    {
                        if (isControlled == false)
                            accessReadOnly = true;
                    }

                    int fieldId = int.Parse(boxes["recId"].ToString());
                    int parent = int.Parse(boxes["parentId"].ToString());
                    string name = boxes["surfaceFieldName"].ToString();

                    CheckBox myBox = (CheckBox)pnlSurfaceForm.FindControl(name);
                    if (myBox != null)
                    {
                        myBox.Checked = false;

                        // On a clone only cloneable boxes take their stored value; the rest stay
                        // unchecked.
                        if (!IsClone || (IsClone && isCloneable))
                        {
                            foreach (DataRow childRecord in rows2.Where(expr => expr.Field<int>("surfaceFieldID").Equals(fieldId) && expr.Field<string>("surfaceFieldName").Equals(name)).ToList())
                            {
                                // An empty stored bool leaves the box unchecked.
                                if (childRecord["surfaceFieldValueBool"].ToString() != "")
                                    myBox.Checked = bool.Parse(childRecord["surfaceFieldValueBool"].ToString());
                                break;
                            }
                        }

                        myBox.Enabled = accessReadOnly;

                        // Only a checked box marks its parent group.
                        if (myBox.Checked && !listGroupReadOnlyIds.Contains("|" + parent + "|"))
                            listGroupReadOnlyIds = listGroupReadOnlyIds + "|" + parent + "|";
                    }
                }
                #endregion

                #region RadioButtonLists
                // Radio lists work like dropdowns: the items come from custom SQL or the markup,
                // the stored choice is selected, and a reason box follows the selected lookup.
                // This block also toggles the InjuryOnDuty sections.
                foreach (DataRow radios in dt.AsEnumerable().Where(radios => radios.Field<int>("surfaceFieldTypeId").Equals((int)FieldType.LookupList)).ToList())
                {

                    bool isCustomDataSource = false;
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool isCloneable = false;

                    bool.TryParse(radios["isCustomSource"].ToString(), out isCustomDataSource);
                    bool.TryParse(radios["isControlled"].ToString(), out isControlled);
                    bool.TryParse(radios["isReadOnly"].ToString(), out isReadOnly);
                    // required decides whether the reason validator is switched on when the
                    // selected answer wants a reason.
                    bool.TryParse(radios["required"].ToString(), out required);
                    bool.TryParse(radios["isCloneable"].ToString(), out isCloneable);

                    bool accessReadOnly = false;
                    if (!isReadOnly && !isControlled) accessReadOnly = true;

                    if (isNew || IsClone || SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted)
                    {
                        if (isControlled == false)
                            accessReadOnly = true;
                    }

                    int fieldId = int.Parse(radios["recId"].ToString());
                    int parent = int.Parse(radios["parentId"].ToString());
                    string name = radios["surfaceFieldName"].ToString();

                    string sourceObject = radios["relationalObject"].ToString();
                    string fieldsSourceObject = radios["relationalFields"].ToString();
                    string valueSourceObject = radios["relationalValues"].ToString();
                    string orderBy = radios["relationalOrderBy"].ToString();
                    string where = radios["relationalWhere"].ToString();
                    int lookupCategory = 0;
                    int.TryParse(radios["lookupCategory"].ToString(), out lookupCategory);

                    RadioButtonList myList = (RadioButtonList)pnlSurfaceForm.FindControl(name);

                    TextBox myreason = (TextBox)pnlSurfaceForm.FindControl("reason" + name);
                    RequiredFieldValidator myReasonValid = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + name);

                    if (myList != null)
                    {
                        // The custom SQL is built exactly as in the Picklists block, but no
                        // placeholder item is added.
                        if (isCustomDataSource)
                        {
                            if (sourceObject != string.Empty)
                            {
                                string concatFld = string.Empty;
                                var spl = fieldsSourceObject.Split(',');
                                for (int x = 0; x < spl.Length; x++)
                                {
                                    var fld = spl[x];
                                    if (concatFld == string.Empty)
                                        concatFld = fld;
                                    else
                                        concatFld = concatFld + " + ' ' + " + fld;
                                }

                                var sql = "Select " + valueSourceObject + ", " + concatFld + " AS Display FROM " + sourceObject + " ";

                                if (where != string.Empty)
                                    sql = sql + "WHERE " + where + " ";

                                if (orderBy != string.Empty)
                                    sql = sql + "ORDER By " + orderBy + " ";

                                DataTable customSource = framework_business.xData.GetCustomTypedTable(sql, false);

                                myList.DataSource = customSource;
                                myList.DataTextField = "Display";
                                myList.DataValueField = valueSourceObject;
                                myList.DataBind();
                            }
                        }
                        else
                        {
                            // Non-custom lists lose their selection, and their reason box is
                            // cleared, disabled and shown only when the category has a lookup that
                            // wants a reason.
                            myList.SelectedIndex = -1;

                            if (myreason != null)
                            {
                                myreason.Text = "";
                                myreason.Enabled = false;

                                ArrayList reasonLookups = framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", lookupCategory + ",1", "", "pal_");
                                if (reasonLookups != null && reasonLookups.Count > 0)
                                    myreason.Visible = true;
                                else
                                    myreason.Visible = false;
                            }
                        }

                        // Stored choices are applied on a normal load, or on a clone only when the
                        // field is cloneable.
                        if (!IsClone || (IsClone && isCloneable))
                        {
                            var findChildRecords =
                            rows2.Where(
                                expr =>
                                    expr.Field<int>("surfaceFieldID").Equals(fieldId) &&
                                    expr.Field<string>("surfaceFieldName").Equals(name));

                            if (findChildRecords.Count() > 0)
                            {
                                foreach (DataRow childRecord in findChildRecords.AsEnumerable().ToList())
                                {
                                    String labelText = childRecord["surfaceFieldValueChar"].ToString();

                                    int lookupId = 0;
                                    int.TryParse(childRecord["surfaceFieldLookupID"].ToString(), out lookupId);

                                    // A custom source selects by the stored char value; a lookup
                                    // list selects by surfaceFieldLookupID. Values not in the list
                                    // select nothing.
                                    if (isCustomDataSource)
                                    {
                                        if (myList.Items.FindByValue(labelText) != null)
                                            myList.SelectedValue = labelText;
                                    }
                                    else
                                    {
                                        if (myList.Items.FindByValue(lookupId.ToString()) != null)
                                            myList.SelectedValue = lookupId.ToString();
                                    }

                                    // The InjuryOnDuty answer toggles the employer and medical aid
                                    // sections. "Yes" shows the employer section and hides medical
                                    // aid. A stored id that matches no item counts as not "Yes".
                                    if (myList.ID == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryOnDuty")
                                    {
                                        // The sections use the "divf" prefix and their
                                        // UpdatePanels the "up" prefix. Calling Update on each
                                        // panel makes a partial postback render the new
                                        // visibility.
                                        Control injuryTogDiv = pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty");
                                        if (injuryTogDiv != null)
                                            injuryTogDiv.Visible = (myList.SelectedItem != null && myList.SelectedItem.Text == "Yes") ? true : false;

                                        Control medicalAidDiv = pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable");
                                        if (medicalAidDiv != null)
                                            medicalAidDiv.Visible = (myList.SelectedItem != null && myList.SelectedItem.Text == "Yes") ? false : true;

                                        UpdatePanel injuryTog = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty");
                                        if (injuryTog != null)
                                            injuryTog.Update();

                                        UpdatePanel medicalAid = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable");
                                        if (medicalAid != null)
                                            medicalAid.Update();
                                    }

                                    // The reason box shows the stored char value, and its
                                    // visibility is decided by the category of the selected lookup
                                    // rather than by the field's lookupCategory.
                                    if (myreason != null)
                                    {
                                        myreason.Text = "";
                                        myreason.Text = labelText;

                                        foreach (
                                            oSurfaceLookup selectedLookup in
                                                framework_business.xData.GetTypedByCriteriaSpecific("recId",
                                                    typeof(oSurfaceLookup), "recId", lookupId.ToString(), "", "pal_")
                                            )
                                        {
                                            ArrayList reasonLookups =
                                                framework_business.xData.GetTypedByCriteriaSpecific("recId",
                                                    typeof(oSurfaceLookup), "categoryId,wantsReason",
                                                    selectedLookup.categoryId + ",1", "", "pal_");
                                            if (reasonLookups != null && reasonLookups.Count > 0)
                                            {
                                                myreason.Visible = true;
                                                // An answer that wants a reason enables the box. The
                                                // validator is pointed at the box and enabled only
                                                // when the field is required, and switched off
                                                // otherwise.
                                                if (selectedLookup.wantsReason)
                                                {
                                                    myreason.Enabled = true;

                                                    if (myReasonValid != null)
                                                        if (required)
                                                        {
                                                            myReasonValid.ControlToValidate = myreason.ID;
                                                            myReasonValid.Enabled = true;
                                                        }
                                                        else
                                                            myReasonValid.Enabled = false;
                                                }
                                                else
                                                    myreason.Enabled = false;
                                            }
                                            else
                                                myreason.Visible = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With no stored answer the employer section is hidden and medical
                                // aid is shown, the same as a non-Yes answer.
                                if (myList.ID == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryOnDuty")
                                {
                                    Control injuryTogDiv = pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty");
                                    if (injuryTogDiv != null)
                                        injuryTogDiv.Visible = false;

                                    Control medicalAidDiv = pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable");
                                    if (medicalAidDiv != null)
                                        medicalAidDiv.Visible = true;

                                    UpdatePanel injuryTog = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty");
                                    if (injuryTog != null)
                                        injuryTog.Update();

                                    UpdatePanel medicalAid = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable");
                                    if (medicalAid != null)
                                        medicalAid.Update();
                                }
                            }
                        }


                        // Toggle visibility is applied for the restored answer before Enabled is
                        // set.
                        if (myList.AutoPostBack)
                            SetToggleViewActionVisibilityRadioButtonList(myList);

                        // A disabled list also disables its reason box.
                        myList.Enabled = accessReadOnly;

                        if (myreason != null)
                            if (myList.Enabled == false) myreason.Enabled = false;

                        // Any selected answer marks the parent group.
                        if (myList.SelectedItem != null && !listGroupReadOnlyIds.Contains("|" + parent + "|"))
                            listGroupReadOnlyIds = listGroupReadOnlyIds + "|" + parent + "|";

                    }
                }
                #endregion

                #region Caps
                // Caps text boxes take the stored char value with no clone check, and when several
                // stored rows match the last one wins.
                foreach (DataRow caps in dt.AsEnumerable().Where(caps => caps.Field<int>("surfaceFieldTypeId").Equals((int)FieldType.CapsText)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;

                    bool.TryParse(caps["isControlled"].ToString(), out isControlled);
                    bool.TryParse(caps["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(caps["required"].ToString(), out required);

                    bool accessReadOnly = false;
                    if (!isReadOnly && !isControlled) accessReadOnly = true;
                    if (isNew || IsClone || SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted)
                    {
                        if (isControlled == false)
                            accessReadOnly = true;
                    }

                    int fieldId = int.Parse(caps["recId"].ToString());
                    int parent = int.Parse(caps["parentId"].ToString());

                    string name = caps["surfaceFieldName"].ToString();

                    TextBox myText = (TextBox)pnlSurfaceForm.FindControl(name);
                    if (myText != null)
                    {
                        myText.Text = "";

                        var findChildRecords = rows2.Where(crds => crds.Field<int>("surfaceFieldID").Equals(fieldId) && crds.Field<string>("surfaceFieldName").Equals(name));
                        if (findChildRecords.Count() > 0)
                        {
                            foreach (DataRow childRecord in findChildRecords.ToList())
                            {
                                myText.Text = childRecord["surfaceFieldValueChar"].ToString();
                            }
                        }

                        myText.Enabled = accessReadOnly;

                        if (myText.Text != "" && !listGroupReadOnlyIds.Contains("|" + parent + "|"))
                            listGroupReadOnlyIds = listGroupReadOnlyIds + "|" + parent + "|";
                    }
                }
                #endregion

                #region Actions
                // Action fields show computed or stored results: a lookup, a cross-surface sum, an
                // age, a divide result, an auto number or a surface field sum. The order of the
                // steps decides which result the box keeps.
                foreach (DataRow actionFields in dt.AsEnumerable().Where(fflds => fflds.Field<int>("surfaceFieldTypeId").Equals((int)FieldType.Action)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool isCloneable = false;

                    bool.TryParse(actionFields["isControlled"].ToString(), out isControlled);
                    bool.TryParse(actionFields["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(actionFields["required"].ToString(), out required);
                    bool.TryParse(actionFields["isCloneable"].ToString(), out isCloneable);

                    bool accessReadOnly = false;
                    if (!isReadOnly && !isControlled) accessReadOnly = true;

                    if (isNew || IsClone || SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted)
                    {
                        if (isControlled == false)
                            accessReadOnly = true;
                    }

                    int fieldId = int.Parse(actionFields["recId"].ToString());
                    int parent = int.Parse(actionFields["parentId"].ToString());
                    int surface = int.Parse(actionFields["surfaceId"].ToString());
                    string name = actionFields["surfaceFieldName"].ToString();

                    // controlledValue is read here; the box's text comes only from the steps
                    // below.
                    string controlledValue = actionFields["controlledValue"].ToString();

                    int actionType = 0;
                    int.TryParse(actionFields["actionType"].ToString(), out actionType);

                    int action = 0;
                    int.TryParse(actionFields["action"].ToString(), out action);

                    int actionSource = 0;
                    int.TryParse(actionFields["actionSource"].ToString(), out actionSource);

                    string actionValue = actionFields["actionValue"].ToString();

                    TextBox myText = (TextBox)pnlSurfaceForm.FindControl(name);
                    if (myText != null)
                    {
                        myText.Text = "";

                        // The Lookup action parses the source value as in the Labels block, using
                        // TryParse throughout, so blank columns give 0 instead of throwing.
                        if (actionType == (int)constants.SurfaceActionType.Numerical && action == luLookup.recId)
                        {
                            decimal lookupSourceValue = 0;
                            bool success = false;

                            // Every matching stored row overwrites lookupSourceValue and success,
                            // so the last row processed is the one passed on.
                            foreach (DataRow sourceRow in rows.Where(records => records.Field<int>("surfaceFieldTypeId") == actionSource).ToList())
                            {
                                int srcRecId = int.Parse(sourceRow["recId"].ToString());
                                int srcFld = int.Parse(sourceRow["surfaceFieldTypeId"].ToString());

                                var sourceData = rows2.Where(records => records.Field<int>("surfaceFieldTypeId") == srcRecId);
                                if (sourceData.Count() > 0)
                                {
                                    foreach (DataRow dataRow in sourceData.ToList())
                                    {
                                        int num = 0;
                                        int.TryParse(dataRow["surfaceFieldValueNum"].ToString(), out num);
                                        decimal dec = 0;
                                        decimal.TryParse(dataRow["surfaceFieldValueDecimal"].ToString(), out dec);
                                        string str = dataRow["surfaceFieldValueChar"].ToString();

                                        if (srcFld == (int)FieldType.NumberBox)
                                            success = decimal.TryParse(num.ToString(), out lookupSourceValue);
                                        else if (srcFld == (int)FieldType.Decimal)
                                        {
                                            success = true;
                                            lookupSourceValue = dec;
                                        }
                                        else
                                            success = decimal.TryParse(str, out lookupSourceValue);
                                    }
                                }
                            }

                            // CalculateLookup gets this field's definition row. When nothing
                            // parsed, the box stays empty.
                            if (success)
                                myText.Text = CalculateLookup(actionFields, lookupSourceValue);
                        }
                        else if (actionType == (int)constants.SurfaceActionType.Aggregate && action == aggregateSum.recId)
                        {
                            int aggregationSurfaceId = 0;
                            if (int.TryParse(actionValue, out aggregationSurfaceId))
                            {
                                decimal total = framework_business.xData.GetSurfaceAggregationSum(aggregationSurfaceId, actionSource, _surfaceItem.recId);
                                myText.Text = utils.returnFormattedDecimal(total.ToString(), false);
                            }
                        }
                        else if (!IsClone || (IsClone && isCloneable))
                        {
                            var findChildRecords = rows2.Where(childRecord => childRecord.Field<int>("surfaceFieldID") == fieldId && childRecord.Field<string>("surfaceFieldName") == name);
                            if (findChildRecords.Count() > 0)
                            {
                                foreach (DataRow childRecord in findChildRecords.ToList())
                                {
                                    string strValue = childRecord["surfaceFieldValueChar"].ToString();
                                    decimal decValue = 0;
                                    decimal.TryParse(childRecord["surfaceFieldValueDecimal"].ToString(), out decValue);
                                    int itemId = int.Parse(childRecord["surfaceItemId"].ToString());

                                    // A Divide result is shown as the stored char value.
                                    if (actionType == (int)constants.SurfaceActionType.Numerical && action == divide.recId)
                                        myText.Text = strValue;
                                    else if (actionType == (int)constants.SurfaceActionType.Numerical && action != divide.recId)
                                    {
                                        // For other Numerical actions only an Age action row
                                        // changes the box; it shows the years from the date in the
                                        // actionSource field of the same surface and item.
                                        foreach (oSurfaceAction sourceAction in framework_business.xData.GetTypedByCriteriaSpecific("recId",
                                            typeof(oSurfaceAction), "recId", action.ToString(), "", "pal_"))
                                        {
                                            if (sourceAction.action == "Age")
                                            {
                                                DateTime? dateValue = null;
                                                foreach (oSurfaceFieldData dateData in framework_business.xData.GetTypedByCriteriaSpecific("recId",
                                                    typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID",
                                                    surface + "," + itemId + "," + actionSource, "", "pal_"))
                                                {
                                                    dateValue = dateData.surfaceFieldValueDate;
                                                    break;
                                                }

                                                // Without a stored date the break leaves the action
                                                // loop and the box stays empty.
                                                if (!dateValue.HasValue)
                                                    break;

                                                oAge age = utils.FormatAge(Convert.ToDateTime(dateValue), DateTime.Now);
                                                myText.Text = age.years.ToString();
                                                myText.Enabled = false;
                                            }
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Any other action shows the stored decimal when it is
                                        // non-zero, and a non-empty char value then takes its
                                        // place. Decimal 12.5 with an empty char gives the
                                        // formatted 12.5; a char value of "A-7" gives "A-7".
                                        if (decValue != decimal.Zero)
                                            myText.Text = utils.returnFormattedDecimal(Convert.ToString(decValue), false);

                                        if (strValue != string.Empty)
                                            myText.Text = strValue;
                                    }
                                }
                            }
                        }

                        // AutoNumber fields that are still empty ask
                        // sp_GetNextSurfaceItemCodeByUserId for the next code of the session user,
                        // or of user 0 when there is none. A returned "-1", or no row at all,
                        // leaves the box empty.
                        if (actionType == (int)pNums.WizardActionType.AutoNumber && myText.Text == "")
                        {
                            int userId = 0;
                            if (utils.verifySession("user"))
                                userId = ((oUser)Session["user"]).recId;

                            List<oDynamicParam> param = new List<oDynamicParam>();

                            oDynamicParam param1 = new oDynamicParam();
                            param1.paramDisplayName = "userId";
                            param1.paramObject = userId;
                            param.Add(param1);

                            DataTable codes = framework_business.xData.GetTypedTableByProc("recId",
                                typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId", param, "pal_");

                            if (codes.Rows.Count > 0)
                            {
                                myText.Text = codes.Rows[0].Field<string>(0);
                                if (myText.Text == "-1")
                                    myText.Text = "";
                            }
                            else
                                myText.Text = "";
                        }

                        // Any SurfaceFieldAggregate field ends with the surface field sum for
                        // actionValue, which replaces whatever the steps above wrote.
                        if (actionType == (int)constants.SurfaceActionType.SurfaceFieldAggregate)
                        {
                            decimal total = framework_business.xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, actionValue);
                            myText.Text = utils.returnFormattedDecimal(total.ToString(), false);
                        }

                        // Divide, Lookup, the cross-surface sum and every surface field aggregate
                        // are read-only; all other action fields follow the access rule.
                        if (actionType == (int)constants.SurfaceActionType.Numerical && (action == divide.recId || action == luLookup.recId) || (actionType == (int)constants.SurfaceActionType.Aggregate && action == aggregateSum.recId) || actionType == (int)constants.SurfaceActionType.SurfaceFieldAggregate)
                            myText.Enabled = false;
                        else
                            myText.Enabled = accessReadOnly;

                        if (myText.Text != "" && !listGroupReadOnlyIds.Contains("|" + parent + "|"))
                            listGroupReadOnlyIds = listGroupReadOnlyIds + "|" + parent + "|";
                    }
                }
                #endregion

                #region AddressFields
                // Address fields are split over numbered parts: text boxes name1, name2 and so on.
                // Under STUD-1, part 2 is a suburb dropdown named name2dd and part 4 holds a fixed
                // region name.
                List<DataRow> addrRow = rows.Where(addrFlds => addrFlds.Field<int>("surfaceFieldTypeId").Equals((int)FieldType.AddressLine)).ToList();
                if (addrRow.Count > 0)
                {
                    foreach (DataRow addrFields in addrRow)
                    {
                        bool isControlled = false;
                        bool isReadOnly = false;
                        bool required = false;
                        bool isCloneable = false;

                        bool.TryParse(addrFields["isControlled"].ToString(), out isControlled);
                        bool.TryParse(addrFields["isReadOnly"].ToString(), out isReadOnly);
                        bool.TryParse(addrFields["required"].ToString(), out required);
                        bool.TryParse(addrFields["isCloneable"].ToString(), out isCloneable);

                        bool accessReadOnly = false;
                        if (!isReadOnly && !isControlled) accessReadOnly = true;

                        if (isNew || IsClone || SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted)
                        {
                            if (isControlled == false)
                                accessReadOnly = true;
                        }

                        int fieldId = int.Parse(addrFields["recId"].ToString());
                        int parent = int.Parse(addrFields["parentId"].ToString());
                        int surface = int.Parse(addrFields["surfaceId"].ToString());
                        string name = addrFields["surfaceFieldName"].ToString();

                        bool found = false;
                        int index = 0;
                        // Clears the parts by probing name + 1, name + 2 and so on until a control
                        // is missing or index reaches 50. Example: boxes name1 to name3 exist and
                        // name4 does not, so parts 1 to 3 are cleared and the loop ends at index
                        // 4. Under STUD-1 a missing name2dd ends the loop at part 2.
                        do
                        {
                            found = false;
                            index++;

                            if (index == 2 && framework_business.handler.ReturnSetup(false).code == "STUD-1")
                            {
                                DropDownList ddl = (DropDownList)pnlSurfaceForm.FindControl(name + index + "dd");
                                if (ddl != null)
                                {
                                    found = true;
                                    // The suburb dropdown is bound to SuburbTable, with display as
                                    // both text and value, and starts on the Select entry.
                                    ddl.DataSource = SuburbTable;
                                    ddl.DataValueField = "display";
                                    ddl.DataTextField = "display";
                                    ddl.DataBind();
                                    ddl.Items.Insert(0, new ListItem("Select", "0"));
                                    ddl.SelectedIndex = 0;
                                }
                            }
                            else
                            {
                                TextBox tb = (TextBox)pnlSurfaceForm.FindControl(name + index);
                                if (tb != null)
                                {
                                    tb.Text = "";
                                    found = true;

                                    // STUD-1 part 4 is filled with the fixed region name and
                                    // disabled.
                                    if (index == 4 && framework_business.handler.ReturnSetup(false).code == "STUD-1")
                                    {
                                        tb.Text = "Western Cape";
                                        tb.Enabled = false;
                                    }
                                }
                            }
                        } while (found && index < 50);

                        if (!IsClone || (IsClone && isCloneable))
                        {
                            var findChildRecords = rows2.Where(childRecords => childRecords.Field<int>("surfaceFieldID").Equals(fieldId) && childRecords.Field<string>("surfaceFieldName").Equals(name));
                            if (findChildRecords.Count() > 0)
                            {
                                foreach (DataRow childRecord in findChildRecords.ToList())
                                {
                                    var addressValue = childRecord["surfaceFieldValueChar"].ToString();
                                    var subVal = 0;
                                    // A stored address is a "~|~"-joined list of segments, and
                                    // segment n belongs to part n.
                                    var sq = addressValue.Split(new string[] { "~|~" }, StringSplitOptions.None);
                                    for (int x = 0; x < sq.Length; x++)
                                    {
                                        var lit = sq[x];
                                        subVal++;

                                        // Under STUD-1, segment 2 is rebound to SuburbTable and
                                        // selects the value taken from the segment's fourth
                                        // character on, when the list holds it.
                                        if (subVal == 2 && framework_business.handler.ReturnSetup(false).code == "STUD-1")
                                        {
                                            DropDownList ddl = (DropDownList)pnlSurfaceForm.FindControl(name + subVal + "dd");
                                            if (ddl != null)
                                            {
                                                ddl.Items.Clear();

                                                if (SuburbTable.Rows.Count > 0)
                                                {
                                                    ddl.DataSource = SuburbTable;
                                                    ddl.DataValueField = "display";
                                                    ddl.DataTextField = "display";
                                                    ddl.DataBind();
                                                }

                                                ddl.Items.Insert(0, new ListItem("Select", "0"));
                                                ddl.SelectedIndex = 0;

                                                if (lit != string.Empty)
                                                    if (ddl.Items.FindByValue(lit.Substring(3)) != null)
                                                        ddl.SelectedValue = lit.Substring(3);
                                            }
                                        }
                                        else
                                        {
                                            TextBox tb = (TextBox)pnlSurfaceForm.FindControl(name + subVal);
                                            if (tb != null)
                                            {
                                                // A text box is filled only when the segment's
                                                // character at index 1 equals the part number; the
                                                // text is taken from index 3 on. Example: segment 3
                                                // with '3' at index 1 fills name3, and an empty
                                                // segment leaves its part blank.
                                                if (lit != string.Empty)
                                                    if (lit.Substring(1, 1) == subVal.ToString())
                                                    {
                                                        // Enabled is set only for parts that receive a
                                                        // stored value; other parts keep the state they
                                                        // already had.
                                                        tb.Enabled = accessReadOnly;
                                                        tb.Text = lit.Substring(3);

                                                        // STUD-1 part 4 keeps the fixed region name even
                                                        // when another value is stored.
                                                        if (subVal == 4 && framework_business.handler.ReturnSetup(false).code == "STUD-1")
                                                        {
                                                            tb.Text = "Western Cape";
                                                            tb.Enabled = false;
                                                        }

                                                        if (tb.Text != "" && !listGroupReadOnlyIds.Contains("|" + parent + "|"))
                                                            listGroupReadOnlyIds = listGroupReadOnlyIds + "|" + parent + "|";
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

                #region CheckBoxLists
                // Checkbox lists come in two forms. With alternateView the control is a real
                // CheckBoxList; otherwise it is a Panel of option containers, each with a CheckBox
                // as its first control and an optional TextBox named after the box plus Text.
                foreach (DataRow checkLists in dt.AsEnumerable().Where(checkblsts => checkblsts.Field<int>("surfaceFieldTypeId").Equals((int)FieldType.CheckBoxList)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool isCloneable = false;

                    bool.TryParse(checkLists["isControlled"].ToString(), out isControlled);
                    bool.TryParse(checkLists["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(checkLists["required"].ToString(), out required);
                    bool.TryParse(checkLists["isCloneable"].ToString(), out isCloneable);

                    bool alternateView = false;
                    bool.TryParse(checkLists["alternateView"].ToString(), out alternateView);

                    bool accessReadOnly = false;
                    if (!isReadOnly && !isControlled) accessReadOnly = true;

                    if (isNew || IsClone || SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted)
                    {
                        if (isControlled == false)
                            accessReadOnly = true;
                    }

                    int fieldId = int.Parse(checkLists["recId"].ToString());
                    int parent = int.Parse(checkLists["parentId"].ToString());
                    int surface = int.Parse(checkLists["surfaceId"].ToString());
                    string name = checkLists["surfaceFieldName"].ToString();

                    if (alternateView)
                    {
                        CheckBoxList myList = (CheckBoxList)pnlSurfaceForm.FindControl(name);
                        if (myList != null)
                        {
                            // Clears the selection before the stored values are applied.
                            myList.SelectedIndex = -1;

                            if (!IsClone || (IsClone && isCloneable))
                            {
                                var findChildRecords = rows2.Where(childRecord => childRecord.Field<int>("surfaceFieldID") == fieldId && childRecord.Field<string>("surfaceFieldName") == name);
                                if (findChildRecords.Count() > 0)
                                {
                                    foreach (DataRow childRecord in findChildRecords.ToList())
                                    {
                                        // Each stored entry is a lookup recId, optionally followed
                                        // by "~R~" and text, and the entries are joined by "~|~".
                                        // Only the recId is used, and it selects the matching item
                                        // when one exists.
                                        var split = childRecord["surfaceFieldValueChar"].ToString().Split(new[] { "~|~" }, StringSplitOptions.None);
                                        for (int x = 0; x < split.Length; x++)
                                        {
                                            var strVal = split[x];
                                            var strRecId = "";

                                            if (strVal.IndexOf("~R~") >= 0)
                                                strRecId = strVal.Substring(0, strVal.IndexOf("~R~"));
                                            else
                                                strRecId = strVal;

                                            if (myList.Items.FindByValue(strRecId) != null)
                                                myList.Items.FindByValue(strRecId).Selected = true;
                                        }
                                    }
                                }
                            }

                            // Enabled comes from the access rule, and any selected item marks the
                            // parent group.
                            myList.Enabled = accessReadOnly;

                            if (myList.Items.GetSelectedItems().Count() > 0 && !listGroupReadOnlyIds.Contains("|" + parent + "|"))
                                listGroupReadOnlyIds = listGroupReadOnlyIds + "|" + parent + "|";
                        }
                    }
                    else
                    {
                        Panel myPanel = (Panel)pnlSurfaceForm.FindControl(name);
                        if (myPanel != null)
                        {
                            // Every option is reset first: its box unchecked and its text box
                            // emptied and disabled.
                            foreach (Control item in myPanel.Controls)
                            {
                                if (item != null && item.Controls.Count > 0)
                                {
                                    Control firstControl = item.Controls[0];
                                    if (firstControl.GetType() == typeof(CheckBox))
                                    {
                                        CheckBox myBox = (CheckBox)firstControl;
                                        myBox.Checked = false;

                                        TextBox myBoxText = (TextBox)item.FindControl(myBox.ID + "Text");
                                        if (myBoxText != null)
                                        {
                                            myBoxText.Text = "";
                                            myBoxText.Enabled = false;
                                        }
                                    }
                                }
                            }

                            if (!IsClone || (IsClone && isCloneable))
                            {
                                var findChildRecords = rows2.Where(childRecord => childRecord.Field<int>("surfaceFieldTypeId") == fieldId && childRecord.Field<string>("surfaceFieldName") == name);
                                if (findChildRecords.Count() > 0)
                                {
                                    foreach (DataRow childRecord in findChildRecords.ToList())
                                    {
                                        var split = childRecord["surfaceFieldValueChar"].ToString().Split(new[] { "~|~" }, StringSplitOptions.None);
                                        for (int x = 0; x < split.Length; x++)
                                        {
                                            var strVal = split[x];
                                            var strRecId = "";
                                            var strText = "";

                                            if (strVal.IndexOf("~R~") >= 0)
                                            {
                                                strRecId = strVal.Substring(0, strVal.IndexOf("~R~"));
                                                // The text after "~R~" is the option's free text.
                                                // "5~R~note" checks the box named name_5 and puts
                                                // "note" into its enabled text box.
                                                strText = strVal.Substring(strVal.IndexOf("~R~") + 3);
                                            }
                                            else
                                                strRecId = strVal;

                                            foreach (Control item in myPanel.Controls)
                                            {
                                                // The box is searched in every container, and every
                                                // box found marks the parent group.
                                                CheckBox myBox = (CheckBox)item.FindControl(name + "_" + strRecId);
                                                if (myBox != null)
                                                {
                                                    myBox.Checked = true;

                                                    TextBox myBoxText = (TextBox)myBox.Parent.FindControl(myBox.ID + "Text");
                                                    if (myBoxText != null)
                                                    {
                                                        myBoxText.Text = strText;
                                                        myBoxText.Enabled = true;
                                                    }

                                                    if (!listGroupReadOnlyIds.Contains("|" + parent + "|"))
                                                        listGroupReadOnlyIds = listGroupReadOnlyIds + "|" + parent + "|";
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Toggle visibility is applied for CheckBox controls placed directly
                            // in the panel that post back.
                            foreach (Control item in myPanel.Controls)
                            {
                                if (item.GetType() == typeof(CheckBox))
                                {
                                    CheckBox myBox = (CheckBox)item;
                                    if (myBox.AutoPostBack)
                                        SetToggleViewActionVisibilityCheckboxList(myBox);
                                }
                            }

                            // Disabling the panel disables every option inside it.
                            myPanel.Enabled = accessReadOnly;
                        }
                    }
                }
                #endregion

                #region Controls
                // Relational dropdowns whose related fields include Control fields set those
                // controls' state through SetSurfaceControlState, with the related field passed
                // in.
                var relationalRows = rows.Where(relFlds => relFlds.Field<int>("surfaceFieldTypeId").Equals((int)FieldType.relationalDropdown));

                foreach (DataRow relFields in relationalRows.ToList())
                {
                    string relationalFieldIds = relFields["relationalFields"].ToString();

                    foreach (oSurfaceField relationalField in framework_business.xData.GetTypedByCriteriaSpecific("recId",
                        typeof(oSurfaceField), "recId", relationalFieldIds, "", "pal_"))
                    {
                        if (relationalField.surfaceFieldTypeId == (int)FieldType.Control)
                            SetSurfaceControlState(_surfaceItem, rows2, relFields, relationalField);
                    }
                }

                // Then every Control field sets its own state, with no related field.
                foreach (DataRow ctrlFields in rows.Where(ctrlFlds => ctrlFlds.Field<int>("surfaceFieldTypeId").Equals((int)FieldType.Control)).ToList())
                {
                    SetSurfaceControlState(_surfaceItem, rows2, ctrlFields, null);
                }
                #endregion

                #region Buttons
                // Buttons: the only change made here is the patient status text and colour on
                // PatientProfile_PatientStatus.
                var buttonRows = rows.Where(btnFlds => btnFlds.Field<int>("surfaceFieldTypeId").Equals((int)FieldType.Button));

                foreach (DataRow buttons in buttonRows.ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;

                    bool.TryParse(buttons["isControlled"].ToString(), out isControlled);
                    bool.TryParse(buttons["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(buttons["required"].ToString(), out required);

                    bool accessReadOnly = false;
                    if (!isReadOnly && !isControlled) accessReadOnly = true;

                    if (isNew || IsClone || SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted)
                    {
                        if (isControlled == false)
                            accessReadOnly = true;
                    }

                    int fieldId = int.Parse(buttons["recId"].ToString());
                    int parent = int.Parse(buttons["parentId"].ToString());
                    string name = buttons["surfaceFieldName"].ToString();

                    Button myButton = (Button)pnlSurfaceForm.FindControl(name);
                    // Patient status follows the latest visit. A visit not yet signed out shows In
                    // Progress; otherwise the status is Pending.
                    if (myButton != null && name == "PatientProfile_PatientStatus")
                    {
                        // Visit logs are read for base.SurfaceAppItemId, newest sign-in first, and
                        // only the first log is checked. With no log the button keeps its markup
                        // text.
                        foreach (oMedicalPatientVisitLog visitLog in framework_business.xData.GetTypedByCriteriaSpecific("recId",
                            typeof(oMedicalPatientVisitLog), "surfaceItemId", base.SurfaceAppItemId.ToString(), "signInDate DESC", "pal_"))
                        {
                            if (visitLog.signOutDate.Year <= 1900)
                            {
                                myButton.Text = "Status: In Progress";
                                // One of btn-success and btn-warning is added and the other
                                // removed, and btn-danger is always removed, so exactly one status
                                // colour remains.
                                myButton.AddCssClass("btn-success");
                                myButton.RemoveCssClass("btn-warning");
                                myButton.RemoveCssClass("btn-danger");
                            }
                            else
                            {
                                myButton.Text = "Status: Pending";
                                myButton.AddCssClass("btn-warning");
                                myButton.RemoveCssClass("btn-success");
                                myButton.RemoveCssClass("btn-danger");
                            }
                            break;
                        }
                    }
                }
                #endregion

                #region Images
                // Images are shown as the background of the div named name + Div. Without a stored
                // file the placeholder image is used.
                foreach (DataRow imgFields in dt.AsEnumerable().Where(imgFlds => imgFlds.Field<int>("surfaceFieldTypeId").Equals((int)FieldType.Image)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool isCloneable = false;
                    bool alternateView = false;

                    bool.TryParse(imgFields["isControlled"].ToString(), out isControlled);
                    bool.TryParse(imgFields["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(imgFields["required"].ToString(), out required);
                    bool.TryParse(imgFields["isCloneable"].ToString(), out isCloneable);
                    bool.TryParse(imgFields["alternateView"].ToString(), out alternateView);


                    bool accessReadOnly = false;
                    if (!isReadOnly && !isControlled) accessReadOnly = true;

                    if (isNew || IsClone || SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted)
                    {
                        if (isControlled == false)
                            accessReadOnly = true;
                    }

                    int fieldId = int.Parse(imgFields["recId"].ToString());
                    int parent = int.Parse(imgFields["parentId"].ToString());
                    int surface = int.Parse(imgFields["surfaceId"].ToString());
                    string name = imgFields["surfaceFieldName"].ToString();

                    HtmlGenericControl dyanmicDiv = (HtmlGenericControl)pnlSurfaceForm.FindControl(name + "Div");
                    if (dyanmicDiv != null)
                    {
                        var placeHolder = @"/images/placeholder.png";

                        // A stored file name is placed under the upload folder path. When several
                        // rows match, the last one wins, and each marks the parent group.
                        if (!IsClone || (IsClone && isCloneable))
                        {
                            var findChildRecords = rows2.Where(childRecords => childRecords.Field<int>("surfaceFieldTypeId").Equals(fieldId) && childRecords.Field<string>("surfaceFieldName").Equals(name));
                            if (findChildRecords.Count() > 0)
                            {
                                foreach (DataRow childRecord in findChildRecords.ToList())
                                {
                                    placeHolder = @"/upload/surface/" + childRecord["surfaceFieldValueChar"].ToString();

                                    if (!listGroupReadOnlyIds.Contains("|" + parent + "|"))
                                        listGroupReadOnlyIds = listGroupReadOnlyIds + "|" + parent + "|";
                                }
                            }
                        }

                        // The chosen URL is written into the div's background-image style.
                        dyanmicDiv.Style.Add("background-image", "url(" + placeHolder + ")");

                    }
                }
                #endregion

                #region Grids
                // Grid fields list the items of a child surface. The child surface is found by
                // name, its data is loaded by one of several routes, bound into the Repeater in
                // the grid panel, and can be shown as a compare view or open its first row for
                // editing.
                foreach (DataRow grids in dt.AsEnumerable().Where(grids => grids.Field<int>("surfaceFieldTypeId").Equals((int)FieldType.Grid)).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;

                    bool.TryParse(grids["isControlled"].ToString(), out isControlled);
                    bool.TryParse(grids["isReadOnly"].ToString(), out isReadOnly);

                    int surface = int.Parse(grids["surfaceId"].ToString());
                    string name = grids["surfaceFieldName"].ToString();

                    // relationalSurface holds the child surface's name, and relationalValues a
                    // numeric user filter.
                    string relSource = grids["relationalSurface"].ToString();

                    string reltags = grids["relationalValues"].ToString();

                    bool defaultToCurrent = false;
                    bool.TryParse(grids["defaultToCurrent"].ToString(), out defaultToCurrent);

                    bool isComparable = false;
                    bool.TryParse(grids["isComparable"].ToString(), out isComparable);

                    bool accessReadOnly = false;
                    if (!isReadOnly && !isControlled) accessReadOnly = true;

                    if (isNew || IsClone || SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted)
                    {
                        if (isControlled == false)
                            accessReadOnly = true;
                    }

                    // Nothing happens without the div named "div" plus the field name. The grid,
                    // compare and form panels are named by prefix, surface id and field name, as
                    // in pnlSurfaceGrid_12_Visits for surface 12 and field Visits.
                    HtmlGenericControl childDiv = (HtmlGenericControl)pnlSurfaceForm.FindControl("div" + name);

                    Panel pnlGrid = null;
                    if (pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + surface + "_" + name) != null)
                        pnlGrid = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + surface + "_" + name);

                    Panel pnlCompare = null;
                    if (pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + surface + "_" + name) != null)
                        pnlCompare = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + surface + "_" + name);

                    Panel pnlForm = null;
                    if (pnlSurfaceForm.FindControl("pnlSurfaceForm_" + surface + "_" + name) != null)
                        pnlForm = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceForm_" + surface + "_" + name);


                    if (childDiv != null)
                    {
                        DataTable gridData = new DataTable();
                        int childSurfaceId = 0;
                        oSurface childSurface = new oSurface();
                        bool IsPublished = false;

                        // The first surface with that name is used; with no match childSurfaceId
                        // stays 0 and nothing is loaded.
                        foreach (oSurface surfaceMatch in framework_business.xData.GetTypedByCriteriaSpecific("recId",
                            typeof(oSurface), "name", relSource, "", "pal_"))
                        {
                            childSurfaceId = surfaceMatch.recId;
                            childSurface = surfaceMatch;
                            IsPublished = surfaceMatch.isPublished;
                            break;
                        }


                        if (childSurfaceId > 0)
                        {
                            int userFilterObject = 0;
                            // A non-numeric relationalValues gives filter 0.
                            int.TryParse(reltags, out userFilterObject);

                            // STUD-1 Profiles showing a DeviceManagement child reads its rows from
                            // a procedure keyed by the app item, and the grid panel is disabled.
                            if (framework_business.handler.ReturnSetup(false).code == "STUD-1" && SurfaceApp.name == "Profiles" && childSurface.name.EndsWith("DeviceManagement"))
                            {
                                List<oDynamicParam> param = new List<oDynamicParam>();

                                oDynamicParam param1 = new oDynamicParam();
                                param1.paramDisplayName = "itemId";
                                param1.paramObject = base.SurfaceAppItemId;
                                param.Add(param1);

                                gridData = framework_business.xData.GetTypedTableByProc("recId",
                                    typeof(oSurfaceFieldData), "sp_STUD1_GetDeviceManagerChildData", param, "pal_");

                                if (pnlGrid != null)
                                    pnlGrid.Enabled = false;
                            }
                            else if (framework_business.handler.ReturnSetup(false).code == "STUD-1" && SurfaceApp.name == "ScholarInformation" && childSurface.name.Contains("Mentorship"))
                            {
                                List<oDynamicParam> param = new List<oDynamicParam>();

                                oDynamicParam param1 = new oDynamicParam();
                                param1.paramDisplayName = "ProfilesItemId";
                                param1.paramObject = base.SurfaceAppItemId;
                                param.Add(param1);

                                oDynamicParam param2 = new oDynamicParam();
                                param2.paramDisplayName = "option";
                                param2.paramObject = (name.ToUpper().Contains("MENTEE")) ? "2" : "1";
                                param.Add(param2);

                                gridData = framework_business.xData.GetTypedTableByProc("recId",
                                    typeof(oSurfaceFieldData), "sp_STUD1_GetMentorshipChildSurfaceData", param, "pal_");
                            }
                            else if (isControlled)
                            {
                                gridData = framework_business.xData.GetChildSurfaceQueryDataSummarized(childSurfaceId, base.SurfaceAppItemId, userFilterObject);
                            }
                            else
                            {
                                // Other grids read published or query data for the app item and
                                // user filter, depending on whether the child surface is
                                // published.
                                if (IsPublished)
                                    gridData = framework_business.xData.GetChildPublishedSurfaceData(childSurfaceId, base.SurfaceAppItemId, u.recId, userFilterObject, "");
                                else
                                    gridData = framework_business.xData.GetChildSurfaceQueryData(childSurfaceId, base.SurfaceAppItemId, userFilterObject);

                                // When defaultToCurrent is set and nothing was found, the grid is
                                // reloaded with item 0 and filter 0. When rows were already found,
                                // the grid keeps them.
                                if ((gridData.Rows.Count == 0 && defaultToCurrent) ||
                             (base.SurfaceAppItemId == 0 && defaultToCurrent && gridData.Rows.Count > 0))
                                {
                                    DataTable childData = new DataTable();
                                    var childParentFlds = framework_business.xData.GetTypedByCriteriaSpecific("recId",
                                        typeof(oSurfaceField), "surfaceId", childSurfaceId.ToString(), "", "pal_");

                                    if (gridData.Rows.Count == 0)
                                    {
                                        if (IsPublished)
                                            gridData = framework_business.xData.GetChildPublishedSurfaceData(childSurfaceId, 0, u.recId, 0, "");
                                        else
                                            gridData = framework_business.xData.GetChildSurfaceQueryData(childSurfaceId, 0, 0);
                                    }
                                }
                            }

                            if (pnlGrid != null)
                            {
                                Repeater childGridRepeater = null;

                                // Every Repeater directly inside the grid panel gets aggregates
                                // set by SetAggregates and is then bound to gridData, and after
                                // each bind the childButtons session value is disposed.
                                foreach (Control child in pnlGrid.Controls)
                                {
                                    if (child.GetType() == typeof(Repeater))
                                    {
                                        childGridRepeater = (Repeater)child;

                                        SetAggregates(gridData, childSurfaceId);

                                        childGridRepeater.DataSource = gridData;
                                        childGridRepeater.DataBind();
                                        utils.disposeSession("childButtons");
                                    }
                                }

                                // A comparable grid shows the compare panel, with dropdowns bound
                                // for the child surface, and hides the grid.
                                if (isComparable && pnlCompare != null)
                                {
                                    BindCompareDropdowns(childSurface, name);
                                    pnlCompare.Visible = true;
                                    pnlGrid.Visible = false;
                                }
                                else if (childGridRepeater != null && childGridRepeater.Items.Count > 0 && gridData.Rows.Count > 0 &&
                                         gridData.Columns["itemId"] != null && !isReadOnly && !isControlled)
                                {
                                    // An editable grid that has rows and an itemId column opens
                                    // its first row for editing, but only when the child surface's
                                    // first grid option allows editing by any user.
                                    foreach (
                                        oSurfaceGridOptions userGrid in
                                            framework_business.xData.GetTypedByCriteriaSpecific("recId",
                                                typeof(oSurfaceGridOptions), "surfaceId", childSurface.recId.ToString(), "", "pal_"))
                                    {
                                        if (userGrid.allowEdit && userGrid.surfaceGridEditTypeId == (int)pNums.SurfaceGridUserOptions.AnyUser)
                                        {
                                            // The first data row's itemId and the first Repeater
                                            // item are passed to EditChild together.
                                            int firstItemId = Int32.Parse(gridData.Rows[0]["itemId"].ToString());

                                            RepeaterItem repeaterItemToEdit = childGridRepeater.Items[0];

                                            EditChild(firstItemId, repeaterItemToEdit);
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Attachments
                // Attachments and notes of the whole item are bound after the field blocks.
                BindSurfaceAttachments(_surfaceItem.recId, false);
                BindSurfaceNotes(_surfaceItem.recId, false);
                #endregion

                #region Groups
                // Builds a comma-separated list of "tog" plus group name for every controlled
                // group whose id is in listGroupReadOnlyIds.
                var expandedGroupIds = "";

                foreach (DataRow groupData in dt.AsEnumerable().Where(groups => groups.Field<int>("surfaceFieldTypeId").Equals((int)FieldType.Group)).ToList())
                {
                    bool isControlled = false;
                    bool.TryParse(groupData["isControlled"].ToString(), out isControlled);

                    int id = int.Parse(groupData["recId"].ToString());
                    string surfaceGroupName = groupData["surfaceFieldName"].ToString();

                    // Example: with listGroupReadOnlyIds "|7||9|" and controlled groups 7 (named
                    // A) and 8 (named B), the result is "togA".
                    if (isControlled && listGroupReadOnlyIds.Contains("|" + id + "|"))
                        if (expandedGroupIds == string.Empty)
                            expandedGroupIds = "tog" + surfaceGroupName;
                        else
                            expandedGroupIds = expandedGroupIds + "," + "tog" + surfaceGroupName;
                }

                // Saved in ViewState under ExpandSurfaceGroupAccordianIds.
                ViewState["ExpandSurfaceGroupAccordianIds"] = expandedGroupIds;

                #endregion

                // Wizard surfaces choose between stepping through tabs and the normal tabbed form;
                // other surfaces always get the normal form buttons.
                if (SurfaceApp.isWizzard)
                {
                    if (base.SurfaceAppItem != null)
                        wizardCompleted = SurfaceAppItem.isWizardCompleted;

                    // An unfinished wizard switches to the wizard buttons, either for a user whose
                    // userType or mimicUserType is 1, or under GLOB-1. SetLastTabUsed then
                    // receives the active top-level tabs in sequence order.
                    if (!wizardCompleted && ((u.userType == 1 || u.mimicUserType == 1) || config.code == "GLOB-1"))
                    {
                        // Active tabs are the Tab rows with isActive true and parentId 0, ordered
                        // by sequence.
                        var activeTabs = rows.Where(tabs =>
                            tabs.Field<int>("surfaceFieldTypeId")
                                .Equals((int)FieldType.Tab) &&
                            tabs.Field<bool>("isActive").Equals(true) &&
                            tabs.Field<int>("parentId").Equals(0)).OrderBy(tabs => tabs.Field<int>("sequence"));

                        // The Count check comes first because CopyToDataTable throws on an empty
                        // sequence.
                        if (activeTabs.Count() > 0)
                        {
                            ArrayList list = utils.ConvertDataTableToList(activeTabs.CopyToDataTable(),
                                typeof(oSurfaceField));
                            pnlWizzardButtons.Visible = true;
                            pnlFormButtons.Visible = false;
                            pnlFormButtonsSingleItem.Visible = false;
                            lnkSave.Visible = false;
                            lnkRefresh.Visible = false;
                            lnkBack.Visible = false;

                            SetLastTabUsed(list);
                        }
                    }
                    else
                    {
                        //Get Active Tabs
                        var activeTabs = rows.Where(tabs =>
                                    tabs.Field<int>("surfaceFieldTypeId")
                                        .Equals((int)FieldType.Tab) &&
                                    tabs.Field<bool>("isActive").Equals(true) &&
                                    tabs.Field<int>("parentId").Equals(0)).OrderBy(tabs => tabs.Field<int>("sequence"));

                        // Otherwise, with the wizard completed or for other users, the active tabs
                        // go to MaintainActiveTab and then to SetTabsVisible.
                        ArrayList myTabs = new ArrayList();
                        if (activeTabs.Count() > 0)
                        {
                            myTabs = utils.ConvertDataTableToList(activeTabs.CopyToDataTable(),
                                typeof(oSurfaceField));

                            MaintainActiveTab(myTabs);
                            SetTabsVisible(myTabs);
                        }

                        // SHOU-1 and GLOB-1 staff-level users on a saved wizard item open on the
                        // first tab that is hidden from the wizard and that they can access.
                        if (config.code == "SHOU-1" || config.code == "GLOB-1")
                            if (u.userType >= (int)pNums.UserType.Staff && u.userType != (int)pNums.UserType.Client || (u.mimicUserType >= (int)pNums.UserType.Staff && u.userType == (int)pNums.UserType.Client))
                                if (SurfaceApp.isWizzard && SurfaceAppItem != null && SurfaceAppItem.recId != 0)
                                {
                                    int tabCount = 0;
                                    foreach (oSurfaceField tab in myTabs)
                                    {
                                        tabCount++;
                                        // tabCount counts tabs up to and including that tab.
                                        // Example: tabs A, B (hidden and accessible), C give
                                        // tabCount 2, so index 1; with no such tab, tabCount is
                                        // the number of tabs.
                                        if (tab.isHiddenFromWizzard && (User.userType >= tab.accessLevel &&
                                                                           User.userType != (int)pNums.UserType.Client ||
                                                                           (User.mimicUserType >= tab.accessLevel &&
                                                                            User.userType == (int)pNums.UserType.Client)))
                                            break;
                                    }

                                    if (tabCount > 0)
                                    {
                                        HiddenField hfIndex = (HiddenField)Page.Master.FindControl("hfTabIndex");

                                        // The index is written into the master page's hfTabIndex
                                        // only on the first load; on a postback it is cleared.
                                        if (!Page.IsPostBack)
                                            hfIndex.Value = (tabCount - 1).ToString();
                                        else
                                            hfIndex.Value = "";
                                    }
                                }

                        //Replace Buttons with No Submit
                        if (config.code == "SHOU-1" &&
                            (u.userType < (int)pNums.UserType.Staff && u.userType != (int)pNums.UserType.Client ||
                            (u.mimicUserType < (int)pNums.UserType.Staff && u.userType == (int)pNums.UserType.Client)))
                        {
                            // SHOU-1 users below Staff level get only the single save button,
                            // which validates through ValidateSurfaceWizardTabs on the client.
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
                            // Everyone else gets the full save buttons. Their validation groups
                            // are cleared, and each runs ValidateSurfaceWizardTabs on the client.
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
                    // Non-wizard surfaces always show the standard form buttons and pass their
                    // active tabs to SetTabsVisibleNoWizard.
                    pnlFormButtons.Visible = true;
                    pnlFormButtonsSingleItem.Visible = false;
                    pnlWizzardButtons.Visible = false;
                    lnkSave.Visible = true;
                    lnkRefresh.Visible = true;
                    lnkBack.Visible = true;

                    //Get Active Tabs
                    var activeTabs = rows.Where(tabs =>
                                tabs.Field<int>("surfaceFieldTypeId")
                                    .Equals((int)FieldType.Tab) &&
                                tabs.Field<bool>("isActive").Equals(true) &&
                                tabs.Field<int>("parentId").Equals(0)).OrderBy(tabs => tabs.Field<int>("sequence"));

                    if (activeTabs.Count() > 0)
                    {
                        ArrayList myTabs = utils.ConvertDataTableToList(activeTabs.CopyToDataTable(),
                            typeof(oSurfaceField));
                        SetTabsVisibleNoWizard(myTabs);
                    }
                }

                //Run after population (this doesnt affect behaviour)
                SetCustomVisible();

                //Run after population - Specific to the surfaces custom custom code behind
                PerformCustomPopulateAddOn();

                // A single Update of upSurface sends all of these changes back in a partial
                // postback.
                upSurface.Update();
            }
        }
        catch (Exception ex)
        {
            // The exception is logged with the session user. Redirect is called with endResponse
            // false, so the request is not aborted at this point, and the browser is sent to the
            // error page.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
