/*
 * Fills the examination document pack surface form for one surface item, using the field rows in
 * MainFieldTable. All of this is skipped when ViewState says Save was clicked. The method works
 * through the field rows in a fixed order of passes: group heading visibility, label fields,
 * calculated ReadOnlyText boxes, the pack's own record copied into the moderation controls,
 * surface-control state, child grids, then attachments and notes. A pipe-delimited string of
 * parent ids, built during the calculated pass, is read by the final pass to decide which
 * controlled group accordions open. Last, it lays out tabs and buttons for wizard or normal mode,
 * runs the custom hooks and refreshes the update panel. Any exception is logged and the response
 * is redirected to the error page.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.Web.UI;
using framework_business;
using framework_library;
using System.Collections.Generic;
using System.Reflection;

public partial class controls_surface_custom_ExaminationDocumentPack_form : ISurfaceBase
{
    /// <summary>
    /// _surfaceItem supplies the record id, surface id, audit users and dates used throughout the
    /// passes. isNew only widens which calculated text boxes stay editable in the ReadOnlyText
    /// pass. Results go into page controls, ViewState, Entity and the master page's tab index field
    /// rather than a return value.
    /// </summary>
    private void PopulateSurfaceFormCustom(oSurfaceItem _surfaceItem, bool isNew = false)
    {
        // Defaults to false. For a wizard surface with no SurfaceAppItem, the item is therefore
        // treated as not completed, and the wizard-button branch near the end can run.
        bool populatedCompleted = false;

        // Every step sits inside this try. Any parse failure, failed cast or data-layer error ends
        // in the catch block's logging and redirect rather than escaping the method.
        try
        {

            bool saveClicked = false;

            // We dont want to do any of the formatting if the Save button has been clicked... Save button will call populate form again and
            // if it is any of the clicks then do formatting. Otherwise the formatting will call it again if the form hasntbeen loaded. Causing it to run again
            // The double database call affects the success of double clicking as the first click posts back before the second post...
            if (ViewState["saveClicked"] != null)
            {
                // The ViewState entry is an object, so this cast expects it to have been stored as
                // a bool. A missing entry leaves saveClicked false and the form populates
                // normally.
                saveClicked = (bool)ViewState["saveClicked"];
            }

            // When saveClicked is true, nothing below runs, not even the update panel refresh. The
            // controls then keep whatever state the Save handler left in them.
            if (!saveClicked)
            {
                // MainFieldTable holds one row per configured surface field. Each pass below
                // filters it by surfaceFieldTypeId, so the order of the passes decides which
                // values already exist when later passes read them.
                DataTable MainTable = MainFieldTable;
                var MainFieldView = MainTable.AsEnumerable();

                // A new oUser is used when the session holds no user. Later reads of userType and
                // recId then work on that object instead of a null reference.
                oUser user = new oUser();

                if (framework_library.utils.verifySession("user"))
                {
                    user = (oUser)Session["user"];
                }

                framework_business.handler.ReturnSetup(false);
                // These objects are filled from the action table below, and later code reads their
                // recId. That id is compared with the action id stored on a field row to tell
                // which calculation the field is set up for.
                oSurfaceAction actionDivide = new oSurfaceAction();
                oSurfaceAction actionLookup = new oSurfaceAction();
                oSurfaceAction actionSum = new oSurfaceAction();
                oSurfaceAction actionSumSurfaceGrid = new oSurfaceAction();
                oSurfaceAction actionDifference = new oSurfaceAction();
                oSurfaceAction actionDistinctionCount = new oSurfaceAction();
                oSurfaceAction actionFailCount = new oSurfaceAction();
                oSurfaceAction actionPassCount = new oSurfaceAction();

                // get action ids
                DataTable surfaceActions = framework_business.xData.GetTypedTable("recId", typeof(oSurfaceAction), "", "pal_", false);

                // Each row is matched by both actionType and name; a row that matches no pair is
                // skipped. When two rows share a type and name, the later one overwrites the
                // earlier. int.Parse and bool.Parse throw on blank or malformed text, which sends
                // control straight to the catch block.
                foreach (DataRow dr in surfaceActions.Rows)
                {
                    // Type 1 rows supply Divide and Lookup, the math actions the label and
                    // calculated passes compare against a field's action id.
                    if (int.Parse(dr["actionType"].ToString()).Equals(1))
                    {
                        if (dr["action"].ToString().Equals("Divide"))
                        {
                            actionDivide.action = dr["action"].ToString();
                            actionDivide.actionType = int.Parse(dr["actionType"].ToString());
                            actionDivide.isActive = bool.Parse(dr["isActive"].ToString());
                            actionDivide.recId = int.Parse(dr["recId"].ToString());
                        }
                        if (dr["action"].ToString().Equals("Lookup"))
                        {
                            actionLookup.action = dr["action"].ToString();
                            actionLookup.actionType = int.Parse(dr["actionType"].ToString());
                            actionLookup.isActive = bool.Parse(dr["isActive"].ToString());
                            actionLookup.recId = int.Parse(dr["recId"].ToString());
                        }
                    }
                    // Type 6 supplies the Sum that the label and calculated passes use, together
                    // with actionValue and actionSource, to call GetSurfaceAggregationSum.
                    if (int.Parse(dr["actionType"].ToString()).Equals(6))
                    {
                        if (dr["action"].ToString().Equals("Sum"))
                        {
                            actionSum.action = dr["action"].ToString();
                            actionSum.actionType = int.Parse(dr["actionType"].ToString());
                            actionSum.isActive = bool.Parse(dr["isActive"].ToString());
                            actionSum.recId = int.Parse(dr["recId"].ToString());
                        }
                    }
                    // Type 8 Sum is kept in a separate object from the type 6 Sum. A field
                    // configured with the type 8 action id therefore does not match
                    // actionSum.recId in the passes below.
                    if (int.Parse(dr["actionType"].ToString()).Equals(8))
                    {
                        if (dr["action"].ToString().Equals("Sum"))
                        {
                            actionSumSurfaceGrid.action = dr["action"].ToString();
                            actionSumSurfaceGrid.actionType = int.Parse(dr["actionType"].ToString());
                            actionSumSurfaceGrid.isActive = bool.Parse(dr["isActive"].ToString());
                            actionSumSurfaceGrid.recId = int.Parse(dr["recId"].ToString());
                        }
                        if (dr["action"].ToString().Equals("Difference"))
                        {
                            actionDifference.action = dr["action"].ToString();
                            actionDifference.actionType = int.Parse(dr["actionType"].ToString());
                            actionDifference.isActive = bool.Parse(dr["isActive"].ToString());
                            actionDifference.recId = int.Parse(dr["recId"].ToString());
                        }
                        if (dr["action"].ToString().Equals("Distinction Count"))
                        {
                            actionDistinctionCount.action = dr["action"].ToString();
                            actionDistinctionCount.actionType = int.Parse(dr["actionType"].ToString());
                            actionDistinctionCount.isActive = bool.Parse(dr["isActive"].ToString());
                            actionDistinctionCount.recId = int.Parse(dr["recId"].ToString());
                        }
                        if (dr["action"].ToString().Equals("Failed Count"))
                        {
                            actionFailCount.action = dr["action"].ToString();
                            actionFailCount.actionType = int.Parse(dr["actionType"].ToString());
                            actionFailCount.isActive = bool.Parse(dr["isActive"].ToString());
                            actionFailCount.recId = int.Parse(dr["recId"].ToString());
                        }
                        if (dr["action"].ToString().Equals("Passed Count"))
                        {
                            actionPassCount.action = dr["action"].ToString();
                            actionPassCount.actionType = int.Parse(dr["actionType"].ToString());
                            actionPassCount.isActive = bool.Parse(dr["isActive"].ToString());
                            actionPassCount.recId = int.Parse(dr["recId"].ToString());
                        }
                    }
                }

                // Starts empty and collects parent ids as |id| tokens while calculated boxes get
                // text. The accordion pass near the end searches this string, so it must be built
                // before that pass runs.
                string surfaceGroup = "";

                // first do the groups so that they are shown... as well as the fields
                foreach (DataRow dr in MainFieldView.AsEnumerable().ToList().Where((groupHeads) =>
                {
                    return groupHeads.Field<Int32>("surfaceFieldTypeId").Equals((int)pNums.FieldType.GroupHeading) ||
                           groupHeads.Field<Int32>("surfaceFieldTypeId").Equals((int)pNums.FieldType.GroupFieldSet);
                }).ToList())
                {
                    string surfaceFieldName = dr["surfaceFieldName"].ToString();
                    int surfaceFieldTypeId = int.Parse(dr["surfaceFieldTypeId"].ToString());
                    int accessLevel = 0;
                    // A blank or non-numeric accessLevel leaves 0, so the heading is visible to
                    // any user whose userType is 0 or more.
                    int.TryParse(dr["accessLevel"].ToString(), out accessLevel);

                    // The container is found as divf plus the field name inside pnlSurfaceForm. A
                    // heading with no such container is skipped.
                    System.Web.UI.Control c = this.pnlSurfaceForm.FindControl("divf" + surfaceFieldName);
                    bool isHidden = false;
                    bool.TryParse(dr["isHidden"].ToString(), out isHidden);

                    // Fields flagged hidden are left alone, so this pass never re-shows something
                    // the configuration hides. For example, accessLevel 3 hides the heading from
                    // userType 2 and shows it to userType 3 or higher.
                    if (c != null && !isHidden)
                    {
                        c.Visible = (user.userType >= accessLevel);   // check access level of group heading visibility
                    }
                }

                // Label fields show text pulled from elsewhere into a paired lbl…Label caption and
                // lbl…Value control. The source is chosen by relationalSurface: the audit user,
                // the audit date, a fixed text, or another surface's stored data.
                foreach (DataRow dr in MainFieldView.AsEnumerable().ToList().Where((labels) =>
                {
                    return labels.Field<Int32>("surfaceFieldTypeId").Equals((int)pNums.FieldType.label);
                }).ToList())
                {
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dr["isReadOnly"].ToString(), out isReadOnly);
                    bool bEnabled = (!isReadOnly && !isControlled ? true : false);

                    int surfaceId = int.Parse(dr["surfaceId"].ToString());
                    string surfaceFieldName = dr["surfaceFieldName"].ToString();
                    string surfaceFieldDisplay = dr["surfaceFieldDisplay"].ToString();

                    // A non-empty controlText replaces the display caption. Because
                    // surfaceFieldDisplay is then non-empty, the caption choice at the end of this
                    // loop uses it instead of the source field's name.
                    string controlText = dr["controlText"].ToString();
                    if (controlText != string.Empty)
                        surfaceFieldDisplay = controlText;

                    string relationalSurface = dr["relationalSurface"].ToString();
                    string relationalValues = dr["relationalValues"].ToString();
                    string relationalFields = dr["relationalFields"].ToString();
                    bool defaultToCurrent = false;  // if true, let control default to current surfaceitem id else try to figure out which
                    bool.TryParse(dr["defaultToCurrent"].ToString(), out defaultToCurrent);
                    bool isComparable = false;
                    bool.TryParse(dr["isComparable"].ToString(), out isComparable);

                    int surfaceDateTypeId = 0;
                    int.TryParse(dr["surfaceDateTypeId"].ToString(), out surfaceDateTypeId);
                    int actionType = 0;
                    // These action settings belong to the label row itself and are read only by
                    // the legacy Sum branch under ReadOnlyText. TryParse leaves 0 when the column
                    // is blank or non-numeric.
                    int.TryParse(dr["actionType"].ToString(), out actionType);
                    int action = 0;
                    int.TryParse(dr["action"].ToString(), out action);
                    int actionSource = 0;
                    int.TryParse(dr["actionSource"].ToString(), out actionSource);
                    string actionValue = dr["actionValue"].ToString();
                    int recId = int.Parse(dr["recId"].ToString());

                    // Stays "0" for a new item. The surface-relation branch below looks values up
                    // for a saved item, or for a new item that has a parent item.
                    string surfaceItemId = _surfaceItem.recId.ToString();

                    // Read-only label fields are not filled at all. Their srt control is hidden,
                    // and no caption or value text is written for them in this pass.
                    if (isReadOnly)
                    {
                        // Hide view label
                        System.Web.UI.Control c = this.FindControl("srt" + surfaceFieldName);
                        if (c != null)
                        {
                            c.Visible = false;
                        }
                    }
                    else
                    {
                        // Set only by the Image case, where the value appears as a background
                        // picture rather than text. That keeps the value label below from being
                        // overwritten.
                        bool bDataFound = false;

                        string labelName = string.Empty;
                        string labelValue = string.Empty;
                        // Get related data

                        if (relationalSurface.Equals("user"))
                        {
                            // For relationalSurface user, the value shows who last touched the
                            // item: updatedBy when positive, otherwise createdBy. Only the first
                            // matching user's userDisplay is kept; with no match the value stays
                            // empty.
                            var fldLabel = from ovUserShared ous in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId",
                                                   ((_surfaceItem.updatedBy > 0) ? _surfaceItem.updatedBy :_surfaceItem.createdBy).ToString(), "", "pal_", false)
                                           select ous;

                            labelName = surfaceFieldDisplay;
                            foreach (ovUserShared oui in fldLabel)
                            {
                                labelValue = oui.userDisplay;
                                break;
                            }
                        }
                        else if (relationalSurface.Equals("date"))
                        {
                            // Dates at or before the fixed cutoff count as unset, so an item with
                            // default dates gets neither caption nor value. Otherwise the updated
                            // date wins when set, else the created date, shown in the general
                            // short date and time format.
                            if (_surfaceItem.dateCreated > new DateTime(1901, 01, 01) || _surfaceItem.dateUpdated > new DateTime(1901, 01, 01))
                            {
                                labelName = surfaceFieldDisplay;
                                if (_surfaceItem.dateUpdated > new DateTime(1901, 01, 01))
                                    labelValue = string.Format("{0:g}", _surfaceItem.dateUpdated);
                                else
                                    labelValue = string.Format("{0:g}", _surfaceItem.dateCreated);
                            }
                        }
                        else if (relationalSurface.Equals("static"))
                        {
                            // For static labels, the text stored in relationalValues becomes the
                            // value exactly as stored, with no lookup.
                            labelName = surfaceFieldDisplay;
                            labelValue = relationalValues;

                            // Cant really have a relational field if its not from a surface... but the field name is stored in the values
                        }
                        else
                        {
                            // A new item with no parent item has nothing to look up. Label and
                            // value stay empty here, and only the configured caption is written
                            // below.
                            if (surfaceItemId != "0" || base.ParentSurfaceItemId > 0)
                            {

                                // If it is linked, It will need a different surface and a different surfaceItem id in the query. 
                                if ((SurfaceApp.isLinkedSurface) && (relationalSurface != SurfaceApp.recId.ToString()))
                                {
                                    // Only the caption is set for a linked app pointing at another
                                    // surface. labelValue stays empty because no data query runs
                                    // in this case.
                                    labelName = surfaceFieldDisplay;    // This surface doesnt relate to the Linked surface...
                                }
                                else
                                {

                                    // Becomes true when a record on the related surface is found
                                    // whose parentSurfaceItemId field points at this item.
                                    // surfaceItemId then switches to that record's id.
                                    bool bGetDataFromParent = false;

                                    // The nested queries walk from the relational field to its
                                    // surface, then to that surface's field named
                                    // parentSurfaceItemId, then to data rows whose numeric value
                                    // equals this item's recId. With no break, the last hit wins.
                                    // For example, if item 57 stores 12 there and this item is 12,
                                    // values are read from item 57.
                                    if (relationalSurface != _surfaceItem.surfaceId.ToString())
                                    {
                                        // Need to get parent data if its not the same surface
                                        foreach (oSurfaceField sfp in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", relationalFields, "", "pal_", false))
                                        {
                                            foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", sfp.surfaceId + "," + "parentSurfaceItemId", "", "pal_", false))
                                            {
                                                foreach (oSurfaceFieldData sfd in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData),
                                                                     "surfaceId,surfaceFieldID,surfaceFieldValueNum", sf.surfaceId + "," + sf.recId + "," + _surfaceItem.recId,
                                                                     "", "pal_", false))
                                                {
                                                    // Got the Surface it is on.. the field... this is the Item it is on...
                                                    bGetDataFromParent = true;
                                                    surfaceItemId = sfd.surfaceItemId.ToString();
                                                }
                                            }
                                        }
                                    }

                                    // When no child record was found, a label that points at
                                    // another surface reads from the parent item instead. A label
                                    // on this item's own surface keeps this item's id.
                                    if (!bGetDataFromParent)
                                    {
                                        // Try to get From current...
                                        if ((relationalSurface != _surfaceItem.surfaceId.ToString()) && (base.ParentSurfaceItemId > 0))
                                        {
                                            surfaceItemId = base.ParentSurfaceItemId.ToString();
                                        }
                                    }

                                    // The surfaceFieldName of the suface that it relates to will allow the field datatype used to pass back the result... which will be returned in the labelName/Value sorted by the field the relational field relates to
                                    foreach (oSurfaceField sourceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,recId", relationalSurface.ToString() + "," + relationalFields.ToString(), "", "pal_", false))
                                    {
                                        labelName = sourceField.surfaceFieldDisplay;

                                        // Get the value of this field from this surface item id
                                        foreach (oSurfaceFieldData sfd in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData),
                                                                       "surfaceId,surfaceFieldID,surfaceItemId", relationalSurface.ToString() + "," + relationalFields.ToString() + "," + surfaceItemId.ToString(),
                                                                        "", "pal_", false))
                                        {
                                            // The switch uses the source field's type, not the
                                            // label's, because the data row carries no type. Types
                                            // with no case leave labelValue unchanged.
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), sourceField.surfaceFieldTypeId))
                                            {
                                                // process this later for all their respective actions
                                                case pNums.FieldType.Math:
                                                // Text-like types keep their value in
                                                // surfaceFieldValueChar and are shown unchanged.
                                                case pNums.FieldType.Text:
                                                case pNums.FieldType.Percentage:
                                                case pNums.FieldType.folder:
                                                    labelValue = sfd.surfaceFieldValueChar;
                                                    break;

                                                // Value dependant on Action
                                                case pNums.FieldType.number:
                                                    // Number values come from the integer column, and
                                                    // money values from the decimal column below. Both
                                                    // use default ToString formatting, with no currency
                                                    // or grouping applied.
                                                    labelValue = sfd.surfaceFieldValueNum.ToString();

                                                    break;

                                                case pNums.FieldType.money:
                                                    labelValue = sfd.surfaceFieldValueDecimal.ToString();
                                                    break;

                                                case pNums.FieldType.date:
                                                    // The default is day/month/year. surfaceDateTypeId,
                                                    // read from the label row rather than the source
                                                    // field, switches this to full month name and year,
                                                    // or to the year alone.
                                                    string format = "dd/MM/yyyy";
                                                    if (surfaceDateTypeId == pNums.SurfaceDateType.MonthYear)
                                                        format = "MMMM yyyy";
                                                    else if (surfaceDateTypeId == pNums.SurfaceDateType.Year)
                                                        format = "yyyy";
                                                    labelValue = sfd.surfaceFieldValueDate.ToString(format);
                                                    break;

                                                case pNums.FieldType.DropDown:
                                                case pNums.FieldType.multiSelect:

                                                    // Cleared first, so a missing lookup row shows
                                                    // nothing. Otherwise the display text of the single
                                                    // lookup row named by surfaceFieldLookupID is used,
                                                    // so a multiSelect here shows one entry.
                                                    labelValue = "";
                                                    foreach (oSurfaceLookup sl in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", sfd.surfaceFieldLookupID.ToString(), "", "pal_", false))
                                                    {
                                                        labelValue = sl.display;
                                                        break;
                                                    }

                                                    break;

                                                case pNums.FieldType.tickbox:
                                                    // Booleans are rendered as the words Yes or No.
                                                    labelValue = (sfd.surfaceFieldValueBool ? "Yes" : "No");
                                                    break;

                                                // ReadOnlyText sources are calculated fields, so the
                                                // shown value depends on the source field's action.
                                                // It can be a lookup result, an age, a formatted
                                                // math value, a legacy sum, or simply the stored
                                                // text.
                                                case pNums.FieldType.ReadOnlyText:

                                                    // the fieldvalues do not contain the field type... so we need to evaluate it in the source field
                                                    labelValue = "";

                                                    // Lookup case: reads the value of the field named by
                                                    // the source's actionSource on the same related
                                                    // item. That number is passed, with this label row,
                                                    // to CalculateLookup.
                                                    if (sourceField.actionType == (int)pNums.ActionSourceType.Math && sourceField.action == actionLookup.recId)
                                                    {
                                                        decimal firstValue = 0;
                                                        bool bExecuteDivide = false;
                                                        // The filter runs over MainFieldView by recId, so
                                                        // the actionSource field has to be one of this
                                                        // form's own field rows. When none matches,
                                                        // bExecuteDivide stays false and the label stays
                                                        // empty.
                                                        foreach (DataRow drs in MainFieldView.AsEnumerable().ToList().Where((fields) =>
                                                                    {
                                                                        return fields.Field<Int32>("recId").Equals(sourceField.actionSource);
                                                                    }).ToList())
                                                        {
                                                            int recId2 = int.Parse(drs["recId"].ToString());
                                                            int surfaceFieldTypeId = int.Parse(drs["surfaceFieldTypeId"].ToString());
                                                            string labelValueTemp = "";
                                                            // The temporaries below are loaded from the source
                                                            // field's stored data on the related item.
                                                            int fldValueTemp = 0;
                                                            decimal fldValueNumTemp = 0;
                                                            // Only the first stored data row for that field and
                                                            // related item is read. With no row, the temporaries
                                                            // keep their empty and zero values.
                                                            foreach (oSurfaceFieldData sfdTemp in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData),
                                                                                           "surfaceId,surfaceFieldID,surfaceItemId", drs["surfaceId"].ToString() + "," + recId2 + "," + sfd.surfaceItemId,
                                                                                           "", "pal_", false))
                                                            {
                                                                labelValueTemp = sfdTemp.surfaceFieldValueChar;
                                                                fldValueTemp = sfdTemp.surfaceFieldValueNum;
                                                                fldValueNumTemp = sfdTemp.surfaceFieldValueDecimal;
                                                                break;
                                                            }

                                                            // Number fields are read from the integer column,
                                                            // money from the decimal column, and any other type
                                                            // must parse from its text. For example, money 12.50
                                                            // becomes firstValue 12.50 directly, while a text
                                                            // value of abc fails the parse and no lookup is
                                                            // done.
                                                            if (surfaceFieldTypeId.Equals((int)pNums.FieldType.number))
                                                            {
                                                                bExecuteDivide = decimal.TryParse(fldValueTemp.ToString(), out firstValue);
                                                            }
                                                            else
                                                                if (surfaceFieldTypeId.Equals((int)pNums.FieldType.money))
                                                                {
                                                                    bExecuteDivide = true;
                                                                    firstValue = fldValueNumTemp;
                                                                }
                                                                else
                                                                {
                                                                    // must be a dropdown or readonly text
                                                                    bExecuteDivide = decimal.TryParse(labelValueTemp, out firstValue);
                                                                }
                                                        }

                                                        if (bExecuteDivide)
                                                        {
                                                            // CalculateLookup receives the label row dr together
                                                            // with the number found on the source field, and its
                                                            // string result becomes the label value.
                                                            labelValue = CalculateLookup(dr, firstValue);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Math actions other than Divide start from the
                                                        // stored decimal, formatted by
                                                        // returnFormattedDecimal. The Age action below may
                                                        // then replace that value.
                                                        if (sourceField.actionType == (int)pNums.ActionSourceType.Math &&
                                                            sourceField.action != actionDivide.recId)
                                                        {
                                                            // the remainder of these calcualtions cant be done like this...
                                                            labelValue = framework_library.utils.returnFormattedDecimal(
                                                                          System.Convert.ToString(sfd.surfaceFieldValueDecimal), false);

                                                            // Only the first action row with the source's action
                                                            // id is examined. Action names other than Age keep
                                                            // the formatted decimal already set.
                                                            foreach (oSurfaceAction sa in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", sourceField.action.ToString(), "", "pal_", false))
                                                            {
                                                                switch (sa.action)
                                                                {
                                                                    case "Age":
                                                                        DateTime? fldDOB = null;

                                                                        // Reads the date stored in the source's actionSource
                                                                        // field on the same related item. fldDOB stays null
                                                                        // when no row exists, and the label then keeps the
                                                                        // formatted decimal.
                                                                        foreach (oSurfaceFieldData sfd2 in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData),
                                                                                                                 "surfaceId,surfaceItemId,surfaceFieldID", sourceField.surfaceId + "," + sfd.surfaceItemId + "," + sourceField.actionSource,
                                                                                                                 "", "pal_", false))
                                                                        {
                                                                            fldDOB = sfd2.surfaceFieldValueDate;
                                                                            break;
                                                                        }

                                                                        if (!fldDOB.HasValue)
                                                                        {
                                                                            break;
                                                                        }
                                                                        else
                                                                        {
                                                                            // FormatAge compares the stored date with the
                                                                            // current time, and only its whole years are shown.
                                                                            labelValue = framework_library.utils.FormatAge(System.Convert.ToDateTime(fldDOB), DateTime.Now).years.ToString();
                                                                        }

                                                                        break;
                                                                }

                                                                break;
                                                            }
                                                        }
                                                        else
                                                        {   
                                                            // These values come from the label row, not the
                                                            // source field. When the label's action is the type
                                                            // 6 Sum and actionValue parses as a field id, the
                                                            // aggregate over this item becomes the value.
                                                            // Otherwise labelValue stays empty, as set above.
                                                            if (actionType == 6 && action == actionSum.recId)
                                                            {
                                                                // cant do it this way anymore... so do it in the old legacy manner...
                                                                int relFieldId = 0;
                                                                if (int.TryParse(actionValue, out relFieldId))
                                                                    labelValue = framework_library.utils.returnFormattedDecimal(framework_business.xData.GetSurfaceAggregationSum(relFieldId, actionSource, _surfaceItem.recId, false).ToString(), false);
                                                            }
                                                            else
                                                            {
                                                                // Any other ReadOnlyText source shows its stored
                                                                // text as is.
                                                                labelValue = sfd.surfaceFieldValueChar;
                                                            }
                                                        }
                                                    }
                                                    break;

                                                case pNums.FieldType.multiselectdropdown:
                                                    labelValue = "";
                                                    // The stored text is split on ~|~ into entries, and
                                                    // each entry's lookup id is the part before ~R~, or
                                                    // the whole entry. For example, 12~R~x~|~15 gives
                                                    // ids 12 and 15, and the label shows both display
                                                    // texts joined by a comma and a space. Ids with no
                                                    // lookup row add nothing.
                                                    string[] arrItems = sfd.surfaceFieldValueChar.Split(new string[] { "~|~" }, System.StringSplitOptions.None);
                                                    for (int i = 0; i < arrItems.Length; i++)
                                                    {
                                                        string v = arrItems[i];
                                                        string lookupId = "";
                                                        if (v.IndexOf("~R~") >= 0)
                                                            lookupId = v.Substring(0, v.IndexOf("~R~"));
                                                        else
                                                            lookupId = v;

                                                        foreach (oSurfaceLookup sl in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", lookupId, "", "pal_", false))
                                                        {
                                                            if (labelValue == string.Empty)
                                                            {
                                                                labelValue = sl.display;
                                                                break;
                                                            }

                                                            labelValue = labelValue + ", " + sl.display;
                                                            break;
                                                        }
                                                    }
                                                    break;

                                                case pNums.FieldType.Image:
                                                    // The picture is the background of the div named
                                                    // after the field plus Div. The placeholder is added
                                                    // first, then the upload path built from the stored
                                                    // text, which replaces it on the same style key
                                                    // whenever the div exists.
                                                    System.Web.UI.HtmlControls.HtmlGenericControl divImage = (System.Web.UI.HtmlControls.HtmlGenericControl)pnlSurfaceForm.FindControl(surfaceFieldName + "Div");
                                                    if (divImage != null)
                                                    {
                                                        string defaultImageUrl = "/images/placeholder.png";
                                                        divImage.Style.Add("background-image", "url(" + defaultImageUrl + ")");
                                                    }

                                                    if (divImage != null)
                                                    {
                                                        string imageUrl = "/upload/surface/" + sfd.surfaceFieldValueChar;
                                                        divImage.Style.Add("background-image", "url(" + imageUrl + ")");
                                                    }

                                                    // Marks the value as handled, so the text value
                                                    // label below is not written for this field.
                                                    bDataFound = true;
                                                    break;

                                                case pNums.FieldType.attachment:

                                                    // Attachments and notes are bound into their own
                                                    // divs using the resolved surfaceItemId, which may
                                                    // be a child or parent item. Ids that fail to parse
                                                    // or are not positive bind nothing.
                                                    HtmlGenericControl AttachmentDisplayDiv = (HtmlGenericControl)pnlSurfaceForm.FindControl(surfaceFieldName + "LabelfAttachments");

                                                    int attachmentSurfaceItemId = 0;
                                                    int.TryParse(surfaceItemId, out attachmentSurfaceItemId);

                                                    if ((AttachmentDisplayDiv != null) && attachmentSurfaceItemId > 0)
                                                        BindAttachments(attachmentSurfaceItemId, AttachmentDisplayDiv, sourceField.surfaceFieldName);

                                                    break;

                                                case pNums.FieldType.notes:
                                                    HtmlGenericControl NotesDisplayDiv = (HtmlGenericControl)pnlSurfaceForm.FindControl(surfaceFieldName + "LabelfNotes");

                                                    int notesSurfaceItemId = 0;
                                                    int.TryParse(surfaceItemId, out notesSurfaceItemId);

                                                    if ((NotesDisplayDiv != null) && notesSurfaceItemId > 0)
                                                        BindNotes(notesSurfaceItemId, NotesDisplayDiv);
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The caption prefers the configured display text. It falls back to the
                        // source field's display name only when the label's own display text is
                        // empty.
                        var lbl = (System.Web.UI.WebControls.Label)pnlSurfaceForm.FindControl("lbl" + surfaceFieldName + "Label");
                        if (lbl != null)
                        {
                            if (!string.IsNullOrEmpty(surfaceFieldDisplay))
                                lbl.Text = surfaceFieldDisplay;
                            else
                                lbl.Text = labelName;
                        }

                        // The value is HTML-encoded, so stored text renders literally rather than
                        // as markup.
                        if (!bDataFound)
                        {
                            var lbl1 = (System.Web.UI.WebControls.Label)pnlSurfaceForm.FindControl("lbl" + surfaceFieldName + "Value");
                            if (lbl1 != null)
                                lbl1.Text = Server.HtmlEncode(labelValue);
                        }

                    }

                    surfaceGroup = (surfaceGroup == null ? "" : surfaceGroup);
                }

                // Now process the calculations that may or maynot be controlled... This must be done last as there may be calculations that need to be updated
                // after calculated fields have the correct formatted values ...
                foreach (System.Data.DataRow dr in MainFieldView.AsEnumerable().ToList().Where((fflds) =>
                {
                    return fflds.Field<Int32>("surfaceFieldTypeId").Equals((int)pNums.FieldType.ReadOnlyText);
                }).ToList())
                {
                    // Calculated ReadOnlyText boxes run after the labels. Each box is blanked,
                    // recalculated from stored data or aggregates, then locked or enabled, and its
                    // parentId is recorded in surfaceGroup when it ends up with text.
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool required = false;
                    bool isCloneable = false;
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dr["isReadOnly"].ToString(), out isReadOnly);
                    bool.TryParse(dr["required"].ToString(), out required);
                    bool.TryParse(dr["isCloneable"].ToString(), out isCloneable);

                    bool bEnabled = (!isReadOnly && !isControlled);

                    // New, cloned or unfinished wizard items make every uncontrolled box editable,
                    // even one marked read-only. Controlled boxes keep bEnabled false.
                    if (isNew || IsClone || (SurfaceApp.isWizzard && !_surfaceItem.isWizardCompleted))
                    {
                        if (!isControlled)
                        {
                            bEnabled = true;
                        }
                    }

                    int recId = int.Parse(dr["recId"].ToString());
                    int parentId = int.Parse(dr["parentId"].ToString());
                    int surfaceId = int.Parse(dr["surfaceId"].ToString());
                    string surfaceFieldName = dr["surfaceFieldName"].ToString();
                    string controlledValue = dr["controlledValue"].ToString();  // consider previous sibling as a controlled value....

                    int actionType = 0;
                    int.TryParse(dr["actionType"].ToString(), out actionType);
                    int action = 0;
                    int.TryParse(dr["action"].ToString(), out action);
                    int actionSource = 0;
                    int.TryParse(dr["actionSource"].ToString(), out actionSource);
                    string actionValue = dr["actionValue"].ToString();

                    // The TextBox uses the field name as its ID. Rows with no matching box are
                    // skipped entirely, including the surfaceGroup update.
                    TextBox txt = (System.Web.UI.WebControls.TextBox)pnlSurfaceForm.FindControl(surfaceFieldName);
                    if (txt != null)
                    {
                        // Blanked first, so text from an earlier population never survives when no
                        // calculation applies. The autonumber step below relies on this empty
                        // text.
                        txt.Text = "";
                        bool bDataFound = false;

                        // no need to get parent siblings because this is controlled surface
                        if (actionType == (int)pNums.ActionSourceType.Math && action == actionLookup.recId)
                        {
                            decimal firstValue = 0;

                            foreach (DataRow drs in MainFieldView.AsEnumerable().ToList().Where((fields) =>
                            {
                                return fields.Field<Int32>("recId").Equals(actionSource);
                            }).ToList())
                            {
                                int recId2 = int.Parse(drs["recId"].ToString());
                                int surfaceFieldTypeId = int.Parse(drs["surfaceFieldTypeId"].ToString());
                                string labelValue = "";
                                // These values are loaded from the source field's stored data on
                                // this item.
                                int fldValue = 0;
                                decimal fldValueNum = 0;
                                // Only the first stored row is used. The ToString and TryParse
                                // round trips leave 0 when a stored value does not parse.
                                foreach (oSurfaceFieldData sfd in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData),
                                                               "surfaceId,surfaceFieldID,surfaceItemId", drs["surfaceId"].ToString() + "," + recId2 + "," + _surfaceItem.recId,
                                                               "", "pal_", false))
                                {
                                    labelValue = sfd.surfaceFieldValueChar;
                                    int.TryParse(sfd.surfaceFieldValueNum.ToString(), out fldValue);
                                    decimal.TryParse(sfd.surfaceFieldValueDecimal.ToString(), out fldValueNum);
                                    break;
                                }

                                // The field type picks the column, as in the label pass: number
                                // from the integer column, money from the decimal column, anything
                                // else parsed from text. bDataFound stays false when the text does
                                // not parse, and the box stays blank.
                                if (surfaceFieldTypeId.Equals((int)pNums.FieldType.number))
                                {
                                    bDataFound = decimal.TryParse(fldValue.ToString(), out firstValue);
                                }
                                else
                                    if (surfaceFieldTypeId.Equals((int)pNums.FieldType.money))
                                    {
                                        bDataFound = true;
                                        firstValue = fldValueNum;
                                    }
                                    else
                                    {
                                        // must be a dropdown or readonly text
                                        bDataFound = decimal.TryParse(labelValue, out firstValue);
                                    }
                            }

                            if (bDataFound)
                            {
                                txt.Text = CalculateLookup(dr, firstValue);
                            }
                        }
                        else
                        {
                            // Type 6 Sum: actionValue must parse as a field id. The aggregate for
                            // actionSource over this item is then formatted into the box, and a
                            // non-numeric actionValue leaves the box blank.
                            if (actionType == 6 && action == actionSum.recId)
                            {
                                int relFieldId = 0;
                                if (int.TryParse(actionValue, out relFieldId))
                                {
                                    decimal gridTotal = framework_business.xData.GetSurfaceAggregationSum(relFieldId, actionSource, _surfaceItem.recId, false);
                                    txt.Text = framework_library.utils.returnFormattedDecimal(gridTotal.ToString(), false);
                                }
                            }
                        }

                        // Runs only when nothing above wrote text, so a calculated value is never
                        // replaced by a new code. The user id passed is 0 when the session holds
                        // no user.
                        if (actionType == (int)pNums.ActionSourceType.NextAutonumberByUserId && String.IsNullOrEmpty(txt.Text)) 
                        {
                            int userId = 0;
                            if (framework_library.utils.verifySession("user"))
                            {
                                userId = ((oUser)Session["user"]).recId;
                            }
                            List<oDynamicParam> dynParams = new List<oDynamicParam>();
                            dynParams.Add(new oDynamicParam {paramDisplayName = "userId",paramObject = userId});
                            // The stored procedure's first column of its first row becomes the box
                            // text. A result with no rows leaves the box blank.
                            var personCodeDT = framework_business.xData.GetTypedTableByProc("recId", typeof(oSurfaceItemCode), "sp_GetNextSurfaceItemCodeByUserId", dynParams, "pal_", false);
                            if (personCodeDT.Rows.Count > 0)
                            {
                                txt.Text = personCodeDT.Rows[0].Field<string>(0);
                                if (txt.Text == "-1")
                                {
                                    // cannot add any more items... peronCode limit reached...
                                    txt.Text = "";

                                }
                            }
                            else 
                            {
                                txt.Text = "";
                            }

                        }
                        // Grid totals pass actionValue unchanged to GetSurfaceFieldAggregationSum,
                        // together with this item's recId. The total is formatted the same way as
                        // the Sum case.
                        if (actionType == (int)pNums.ActionSourceType.SurfaceGridData)
                        {
                            decimal gridTotal = framework_business.xData.GetSurfaceFieldAggregationSum(_surfaceItem.recId, actionValue, false);
                            txt.Text = framework_library.utils.returnFormattedDecimal(gridTotal.ToString(), false);
                            // be sure to set totals to calculated fields as well as surface grid totals ... this way the next field can be percentage and calculate appropriately...
                        }


                        // Divide, Lookup, Sum and grid totals are always locked, so the user
                        // cannot overwrite a derived value. All other boxes follow bEnabled.
                        if ((actionType == (int)pNums.ActionSourceType.Math && ((action == actionDivide.recId) || (action == actionLookup.recId)))
                            || (actionType == 6 && action == actionSum.recId)
                            || actionType == (int)pNums.ActionSourceType.SurfaceGridData)
                        {
                            // These must be locked fields regardless...
                            txt.Enabled = false;
                        }
                        else
                        {
                            txt.Enabled = bEnabled;
                        }

                        // A box that ends with text records its parentId once; for example,
                        // parentId 40 adds |40|. The pipes keep a later search for |4| from
                        // matching |40| when the accordion pass runs.
                        if (txt.Text != "")
                        {
                            // So we can check if data has been loaded after we know the parentID ... for manual data load checks below...
                            if (!surfaceGroup.Contains("|" + parentId + "|"))
                                surfaceGroup = surfaceGroup + ("|" + parentId + "|");
                        }
                    }
                }

                // The pack record is found by itemId equal to the surface item's recId, and the
                // first match is used. With no match, the newly constructed object stays in use
                // for every control below.
                oExaminationDocumentPack objexam = new oExaminationDocumentPack();
                foreach (oExaminationDocumentPack item in xData.GetTypedByCriteriaSpecific("recId", typeof(oExaminationDocumentPack), "itemId", _surfaceItem.recId.ToString(), "", "publ_", false))
                {
                    objexam = item;
                    break;
                }
                // Entity is assigned before the controls are filled, whether or not a stored
                // record was found.
                Entity = objexam;

                // Text fields are written only when the record holds non-empty text. Otherwise the
                // box keeps its current text.
                if (objexam.DocumentPackInformation_DocumentPack != "")
                    DocumentPackInformation_DocumentPack.Text = objexam.DocumentPackInformation_DocumentPack;
                
                // Each compliance list is set only when the stored value, as text, exists among
                // its items. Setting SelectedValue to a value the list lacks would throw, so an
                // unknown value leaves the current selection unchanged.
                if (ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance.Items.FindByValue(objexam.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance.ToString()) != null)
                    ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance.SelectedValue = objexam.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance.ToString();
                if (ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance.Items.FindByValue(objexam.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance.ToString()) != null)
                    ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance.SelectedValue = objexam.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance.ToString();
                if (ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance.Items.FindByValue(objexam.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance.ToString()) != null)
                    ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance.SelectedValue = objexam.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance.ToString();                
                if (InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance.Items.FindByValue(objexam.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance.ToString()) != null)
                    InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance.SelectedValue = objexam.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance.ToString();                
                if (InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance.Items.FindByValue(objexam.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance.ToString()) != null)
                    InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance.SelectedValue = objexam.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance.ToString();                
                if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance.Items.FindByValue(objexam.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance.ToString()) != null)
                    InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance.SelectedValue = objexam.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance.ToString();                
                // Revision is written unconditionally through ToString, so it shows the record's
                // value even for an item with no stored pack.
                DocumentPackInformation_Revision.Text = objexam.DocumentPackInformation_Revision.ToString();
                if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance.Items.FindByValue(objexam.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance.ToString()) != null)
                    InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance.SelectedValue = objexam.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance.ToString();
                if (InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance.Items.FindByValue(objexam.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance.ToString()) != null)
                    InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance.SelectedValue = objexam.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance.ToString();
                if (objexam.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS != "")
                    InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS.Text = objexam.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS;
                if (ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance.Items.FindByValue(objexam.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance.ToString()) != null)
                    ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance.SelectedValue = objexam.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance.ToString();
                if (ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance.Items.FindByValue(objexam.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance.ToString()) != null)
                    ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance.SelectedValue = objexam.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance.ToString();
                if (objexam.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS != "")
                    ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS.Text = objexam.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS;
                // The internal and external compliance summary lists use the same guarded
                // selection as the criterion lists. Their reason text boxes follow the non-empty
                // rule used for the other text fields.
                if (ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.Items.FindByValue(objexam.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.ToString()) != null)
                    ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.SelectedValue = objexam.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.ToString();
                if (InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.Items.FindByValue(objexam.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.ToString()) != null)
                    InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.SelectedValue = objexam.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.ToString();
                if (objexam.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason != "")
                    InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason.Text = objexam.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason;
                if (objexam.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason != "")
                    ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason.Text = objexam.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason;
                if (ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance.Items.FindByValue(objexam.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance.ToString()) != null)
                    ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance.SelectedValue = objexam.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance.ToString();                
                if (ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance.Items.FindByValue(objexam.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance.ToString()) != null)
                    ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance.SelectedValue = objexam.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance.ToString();
                if (InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance.Items.FindByValue(objexam.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance.ToString()) != null)
                    InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance.SelectedValue = objexam.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance.ToString();                
                if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance.Items.FindByValue(objexam.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance.ToString()) != null)
                    InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance.SelectedValue = objexam.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance.ToString();                
                if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance.Items.FindByValue(objexam.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance.ToString()) != null)
                    InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance.SelectedValue = objexam.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance.ToString();
                if (ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance.Items.FindByValue(objexam.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance.ToString()) != null)
                    ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance.SelectedValue = objexam.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance.ToString();
                if (ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance.Items.FindByValue(objexam.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance.ToString()) != null)
                    ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance.SelectedValue = objexam.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance.ToString();                
                if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance.Items.FindByValue(objexam.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance.ToString()) != null)
                    InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance.SelectedValue = objexam.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance.ToString();
                if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance.Items.FindByValue(objexam.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance.ToString()) != null)
                    InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance.SelectedValue = objexam.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance.ToString();
                if (ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance.Items.FindByValue(objexam.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance.ToString()) != null)
                    ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance.SelectedValue = objexam.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance.ToString();
                if (ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance.Items.FindByValue(objexam.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance.ToString()) != null)
                    ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance.SelectedValue = objexam.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance.ToString();
                if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance.Items.FindByValue(objexam.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance.ToString()) != null)
                    InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance.SelectedValue = objexam.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance.ToString();

                // lookup the controlField and determine updatable fields...
                foreach (DataRow dr in MainFieldView.AsEnumerable().ToList().Where((relFlds) =>
                {
                    return relFlds.Field<Int32>("surfaceFieldTypeId").Equals((int)pNums.FieldType.surfaceControl);
                }).ToList())
                {
                    // For each surfaceControl row, the fields listed in relationalFields are
                    // fetched by recId. Only hidden-type fields are passed on, paired with the
                    // control row, to SetSurfaceControlState.
                    string relationalFields = dr["relationalFields"].ToString();

                    foreach (oSurfaceField sfp in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", relationalFields, "", "pal_", false))
                    {
                        if (sfp.surfaceFieldTypeId == (int)pNums.FieldType.hidden)
                            SetSurfaceControlState(_surfaceItem, dr, sfp);
                    }
                }

                // this is just in case there is a surface Control without a controlled field...
                foreach (DataRow dr in MainFieldView.AsEnumerable().ToList().Where((ctrlFlds) =>
                {
                    // Every hidden field row is also passed to SetSurfaceControlState with no
                    // related field. A hidden field that no surfaceControl lists is therefore
                    // still handled.
                    return ctrlFlds.Field<Int32>("surfaceFieldTypeId").Equals((int)pNums.FieldType.hidden);
                }).ToList())
                    SetSurfaceControlState(_surfaceItem, dr, null);

                // Do the fields last as the drops are dependant on the grids loaded...
                foreach (DataRow dr in MainFieldView.AsEnumerable().ToList().Where((grids) =>
                {
                    return grids.Field<Int32>("surfaceFieldTypeId").Equals((int)pNums.FieldType.grid);
                }).ToList())
                {
                    // Grid fields come after labels and calculated boxes. Each one fetches child
                    // rows of the related surface and binds them into the Repeater in its grid
                    // panel, or shows the comparison panel instead.
                    bool isControlled = false;
                    bool isReadOnly = false;
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                    bool.TryParse(dr["isReadOnly"].ToString(), out isReadOnly);

                    int surfaceId = int.Parse(dr["surfaceId"].ToString());
                    string surfaceFieldName = dr["surfaceFieldName"].ToString();

                    string relationalSurface = dr["relationalSurface"].ToString();
                    string relationalValues = dr["relationalValues"].ToString();
                    bool defaultToCurrent = false;  // if true, let control default to current surfaceitem id else try to figure out which
                    bool.TryParse(dr["defaultToCurrent"].ToString(), out defaultToCurrent);
                    bool isComparable = false;
                    bool.TryParse(dr["isComparable"].ToString(), out isComparable);

                    bool bEnabled = (!isReadOnly && !isControlled);

                    // Nothing is loaded for a grid whose div is missing. The three panel ids
                    // combine the surface id and field name, and any of the panels may be absent.
                    HtmlGenericControl divField = (System.Web.UI.HtmlControls.HtmlGenericControl)this.pnlSurfaceForm.FindControl("div" + surfaceFieldName);

                    // Only one of these will show
                    Panel pnlGrid = null;
                    if (this.pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + surfaceId.ToString()+"_" + surfaceFieldName) != null)
                        pnlGrid = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + surfaceId.ToString() + "_" + surfaceFieldName);

                    Panel pnlCompare = null;
                    if (this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + surfaceId.ToString() + "_" + surfaceFieldName) != null)
                        pnlCompare = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + surfaceId.ToString() + "_" + surfaceFieldName); 

                    Panel pnlForm = null;
                    if (this.pnlSurfaceForm.FindControl("pnlSurfaceForm_" + surfaceId.ToString() + "_" + surfaceFieldName) != null)
                        pnlForm = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceForm_" + surfaceId.ToString() + "_" + surfaceFieldName);

                    // find the controls inside the divField and work through what is supposed to be spread in...
                    if (divField != null)
                    {
                        DataTable fieldDT = new DataTable();
                        int surfaceFieldId = 0;

                        oSurface relationalSurfaceObj = new oSurface();
                        bool isPublishedSurface = false;

                        //////////////////// check if its a relational surface
                        foreach (oSurface s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", relationalSurface, "", "pal_", false))
                        {
                            // Here relationalSurface is matched against a surface name, and
                            // surfaceFieldId ends up holding that surface's recId. Only the first
                            // surface with the name is used; with none, it stays 0 and the grid is
                            // not bound.
                            surfaceFieldId = s.recId;
                            relationalSurfaceObj = s;//get the object from the database
                            isPublishedSurface = s.isPublished;
                            break;
                        }

                        if (surfaceFieldId > 0)
                        {
                            int value1 = 0;
                            // A non-numeric relationalValues gives 0, which every child query
                            // below then receives as its field filter.
                            int.TryParse(relationalValues, out value1); //value1 has the surfaceField recid that we want to get data for

                            if (isControlled)
                            {
                                // Controlled grids always use the summarized query and never reach
                                // the default-to-current fallback.
                                fieldDT = framework_business.xData.GetChildSurfaceQueryDataSummarized(surfaceFieldId, SurfaceAppItemId, value1, false);
                            }
                            else
                            {
                                //if item is published, then we need to do summarized queries otherwise just retrieve normally

                                if (isPublishedSurface)
                                    fieldDT = framework_business.xData.GetChildPublishedSurfaceData(surfaceFieldId, SurfaceAppItemId, user.recId, value1, "", false);
                                else
                                    fieldDT = framework_business.xData.GetChildSurfaceQueryData(surfaceFieldId, SurfaceAppItemId, value1, false);

                                //set default -- if grid is empty and default to current is true, then we need to query for SurfaceItem=0
                                if ((fieldDT.Rows.Count == 0) && (defaultToCurrent) ||
                                    (SurfaceAppItemId == 0 && defaultToCurrent && fieldDT.Rows.Count > 0))
                                {
                                    // The fallback re-query below runs only when the table is
                                    // empty. It then asks the published or normal query for item 0
                                    // with field filter 0.
                                    DataTable parentDT = new DataTable();

                                    int userId = 0;
                                    if (framework_library.utils.verifySession("user"))
                                        userId = ((oUser)Session["user"]).recId;

                                    framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceFieldId.ToString(), "", "pal_", false);
                                    
                                    if (fieldDT.Rows.Count == 0)
                                    {
                                        if (isPublishedSurface)
                                            fieldDT = framework_business.xData.GetChildPublishedSurfaceData(surfaceFieldId, 0, user.recId, 0, "", false);
                                        else
                                        {
                                            fieldDT = framework_business.xData.GetChildSurfaceQueryData(surfaceFieldId, 0, 0, false);
                                        }
                                    }
                                }
                            }

                            if (pnlGrid != null)
                            {
                                //forms
                                Repeater dataRepeater = null;

                                // Every Repeater directly inside the grid panel is bound. When
                                // there are several, dataRepeater ends as the last one, which the
                                // form override below uses.
                                foreach (Control c2 in pnlGrid.Controls)
                                {
                                    if (c2.GetType() == typeof(Repeater))
                                    {
                                        dataRepeater = (Repeater)c2;

                                        // Set Aggregate values on the grid so that it is already displayed when the grid is loaded...

                                        SetAggregates(fieldDT, surfaceFieldId);

                                        // Aggregates are set from the same table before binding,
                                        // so totals are already in place when the repeater
                                        // renders.
                                        dataRepeater.DataSource = fieldDT;
                                        dataRepeater.DataBind();

                                        utils.disposeSession("childButtons");
                                    }
                                }

                                // Process the comparison dropdowns if is comparable

                                if (isComparable && pnlCompare != null)
                                {
                                    //populate comparison dropdowns
                                    BindCompareDropdowns(relationalSurfaceObj, surfaceFieldName);

                                    // Comparable grids bind the comparison dropdowns, show the
                                    // comparison panel and hide the grid panel, even though the
                                    // repeater was already bound above.
                                    pnlCompare.Visible = true;
                                    pnlGrid.Visible = false;
                                }
                                else
                                {
                                    // The form override needs a bound repeater item, a non-empty
                                    // table and an itemId column, because the first row's itemId
                                    // chooses the record to edit.
                                    if ((dataRepeater != null) && (dataRepeater.Items.Count > 0) && (fieldDT.Rows.Count > 0) && (fieldDT.Columns["itemId"] != null))
                                    {
                                        if (!isReadOnly && !isControlled)
                                        {
                                            // populate the form and override the Grid
                                            foreach (oSurfaceGridOptions ogo in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId",
                                                                                        relationalSurfaceObj.recId.ToString(), "", "pal_", false))
                                            {
                                                // Only the first grid options row for the related
                                                // surface is checked. When it allows edit and has
                                                // edit type 3, the first row is opened through
                                                // EditChild on the first repeater item.
                                                if (ogo.allowEdit && ogo.surfaceGridEditTypeId == 3 /*form*/)
                                                {
                                                        int itemId = int.Parse(fieldDT.Rows[0]["itemId"].ToString());
                                                        RepeaterItem item = dataRepeater.Items[0];
                                                        EditChild(itemId, item, false);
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

                // Attachments and notes of the item itself are bound only after every field pass
                // has run.
                BindSurfaceAttachments(_surfaceItem.recId, false);
                BindSurfaceNotes(_surfaceItem.recId, false);

                // Comma-separated list of accordion toggle ids, each made of tog plus a group
                // heading's field name.
                string expandSurfaceGroupAccordianIds = "";

                // Now that its all populated, with the pages loaded appropriately... work out which group accordians need to be expanded due to its decendants having
                // data... it has loaded so ok...
                foreach (DataRow dr in MainFieldView.AsEnumerable().ToList().Where((groups) =>
                {
                    return groups.Field<Int32>("surfaceFieldTypeId").Equals((int)pNums.FieldType.GroupHeading);
                }).ToList())
                {
                    bool isControlled = false;
                    
                    bool.TryParse(dr["isControlled"].ToString(), out isControlled);
                    
                    int recId = int.Parse(dr["recId"].ToString());

                    string surfaceFieldName = dr["surfaceFieldName"].ToString();
                    
                    // Only controlled group headings can expand, and only when a calculated box
                    // under them got text. For example, with surfaceGroup |40|, a controlled
                    // heading with recId 40 named Marks adds togMarks, and a second match makes
                    // togMarks,togOther.
                    if (isControlled && surfaceGroup.Contains("|" + recId + "|"))
                    {
                        if (expandSurfaceGroupAccordianIds == string.Empty)
                            expandSurfaceGroupAccordianIds = "tog" + surfaceFieldName;
                        else
                            expandSurfaceGroupAccordianIds = expandSurfaceGroupAccordianIds + "," + "tog" + surfaceFieldName;
                    }
                }

                // Stored in ViewState on every population. Only postbacks also register the
                // startup script that calls ExpandSurfaceGroupAccordian with the comma list.
                this.ViewState["ExpandSurfaceGroupAccordianIds"] = expandSurfaceGroupAccordianIds;

                if (this.Page.IsPostBack)
                    System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "expandGroupsPopulate", "ExpandSurfaceGroupAccordian('" + expandSurfaceGroupAccordianIds + "');", true);

                // Wizard surfaces choose between wizard navigation and the normal buttons, using
                // the app item's completion flag and the user type. Non-wizard surfaces always get
                // the normal buttons.
                if (SurfaceApp.isWizzard)
                {
                    if (SurfaceAppItem != null)
                        populatedCompleted = SurfaceAppItem.isWizardCompleted;


                    // Only an unfinished wizard item combined with a user whose userType equals 1
                    // gets the wizard buttons. Finished items and all other users fall through to
                    // the normal tab layout.
                    if (!populatedCompleted && user.userType.Equals(1))
                    {
                        // Do the tabs... This will also take into account pnlWizzardNavigation.Visble... 
                        // Find the tabs. Sorted... then hide them all... based on the isActive...

                        var orderedTabs = from tabRow in MainFieldView
                                          where tabRow.Field<Int32>("surfaceFieldTypeId").Equals((int)pNums.FieldType.tab) &&
                                          tabRow.Field<Boolean>("isActive").Equals(true) &&
                                          tabRow.Field<Int32>("parentId").Equals(0)
                                          orderby tabRow.Field<Int32>("sequence")
                                          select tabRow;   // Execute the query


                        // CopyToDataTable throws on an empty sequence, so the count check has to
                        // come first. With no tabs, the button panels stay as they were.
                        if (orderedTabs.AsEnumerable().Count() > 0)
                        {
                            var objFields = framework_library.utils.ConvertDataTableToList(orderedTabs.AsEnumerable().CopyToDataTable(), typeof(oSurfaceField));

                            pnlWizzardButtons.Visible = true;
                            pnlFormButtons.Visible = false;
                            pnlFormButtonsSingleItem.Visible = false;
                            lnkSave.Visible = false;
                            lnkRefresh.Visible = false;
                            lnkBack.Visible = false;

                            // Wizard mode swaps the form buttons and the save, refresh and back
                            // links for the wizard button panel, then passes the ordered tab list
                            // to SetLastTabUsed.
                            SetLastTabUsed(objFields);
                        }
                    }
                    else
                    {
                        // Do the tabs... This will also take into account pnlWizzardNavigation.Visble... 
                        // Find the tabs. Sorted... then hide them all... based on the isActive...
                        var orderedTabs = from tabRow in MainFieldView
                                          where tabRow.Field<Int32>("surfaceFieldTypeId").Equals((int)pNums.FieldType.tab) &&
                                          tabRow.Field<Boolean>("isActive").Equals(true) &&
                                          tabRow.Field<Int32>("parentId").Equals(0)
                                          orderby tabRow.Field<Int32>("sequence")
                                          select tabRow;   // Execute the query

                        // Starts empty so the admin step below can loop over it even when no tabs
                        // exist.
                        ArrayList objFields = new ArrayList();
                        if (orderedTabs.AsEnumerable().Count() > 0)
                        {
                            objFields = framework_library.utils.ConvertDataTableToList(orderedTabs.AsEnumerable().CopyToDataTable(), typeof(oSurfaceField));

                            // MaintainActiveTab runs before SetTabsVisible, and both receive the
                            // same ordered tab list.
                            MaintainActiveTab(objFields, false);

                            this.SetTabsVisible(objFields, false);
                        }

                        // An admin-level user opening a saved wizard item is sent to a later tab
                        // on first load instead of the first tab.
                        if ((user.userType >= (int)SurfaceAccessType.Admin)         
                            && SurfaceApp.isWizzard
                            && SurfaceAppItem != null
                            && SurfaceAppItem.recId != 0) // force to the final page in this case...
                        {

                            int tabCount = 0;
                            // Counts tabs up to and including the first one hidden from the wizard
                            // whose accessLevel User.userType reaches; with no such tab, the count
                            // is the number of tabs. For example, with four tabs and the third
                            // hidden and reachable, tabCount is 3 and hfTabIndex gets 2.
                            foreach (oSurfaceField of in objFields)
                            {
                                tabCount++;

                                if (of.isHiddenFromWizzard && User.userType >= of.accessLevel)
                                    break;
                            }

                            if (tabCount > 0)
                            {
                                // hfTabIndex is found on the master page. On postbacks its value
                                // is cleared instead of being set to the computed index.
                                var userJavaHidden = (HiddenField)this.Page.Master.FindControl("hfTabIndex");
                                
                                if (!this.Page.IsPostBack)
                                    userJavaHidden.Value = (tabCount - 1) + ""; // Since its 0 based its max is one less than the count...
                                else
                                    userJavaHidden.Value = "";
                            }
                        }
                        pnlFormButtons.Visible = true;
                        pnlFormButtonsSingleItem.Visible = false;
                        pnlWizzardButtons.Visible = false;
                        lnkSave.Visible = true;
                        lnkRefresh.Visible = true;
                        lnkBack.Visible = true;

                        // Validation groups are cleared, and each save button runs
                        // ValidateSurfaceWizardTabs on the client. Because the call is returned, a
                        // false result stops the postback.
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
                    // Non-wizard surfaces always show the normal form buttons and links. Tab
                    // visibility is then set by SetTabsVisibleNoWizard when any tabs exist.
                    pnlFormButtons.Visible = true;
                    pnlFormButtonsSingleItem.Visible = false;
                    pnlWizzardButtons.Visible = false;
                    lnkSave.Visible = true;
                    lnkRefresh.Visible = true;
                    lnkBack.Visible = true;
                    var orderedTabs = from tabRow in MainFieldView
                                      where tabRow.Field<Int32>("surfaceFieldTypeId").Equals((int)pNums.FieldType.tab) &&
                                      tabRow.Field<Boolean>("isActive").Equals(true) &&
                                      tabRow.Field<Int32>("parentId").Equals(0)
                                      orderby tabRow.Field<Int32>("sequence")
                                      select tabRow;   // Execute the query

                    if (orderedTabs.AsEnumerable().Count() > 0)
                    {
                        var objFields = framework_library.utils.ConvertDataTableToList(orderedTabs.AsEnumerable().CopyToDataTable(), typeof(oSurfaceField));

                        this.SetTabsVisibleNoWizard(objFields, false);
                    }
                }

                // SetCustomVisible and PerformCustomPopulateAddOn run only after all standard
                // population has finished.
                SetCustomVisible();

                PerformCustomPopulateAddOn();

                // Refreshes the surface update panel, so a partial postback returns the filled
                // controls.
                this.upSurface.Update();
            }
        }
        catch (Exception ex)
        {
            // Logs the exception through HandleException with this method's name and the session
            // user, which is null when no user is stored.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false lets the current request finish instead of aborting its thread.
            // Nothing follows the redirect in this method.
            Response.Redirect("/error", false);
        }
    }
}
