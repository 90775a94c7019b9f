/*
 * Renders a read-only view of one surface item. It loads the surface's active field definitions in
 * sequence order and the item's stored field values. For each field it finds the matching control
 * in pnlSurfaceView by a naming pattern built from a prefix ("lblv", "divv", "v" or "btnv"), an
 * optional child suffix and the field name, then writes a formatted value into it. The edit button
 * and section containers are shown or hidden by comparing the user's type with the required level,
 * using the mimic type when the user is mimicking. Fields with calculation or aggregation actions
 * use the Divide, Lookup and Sum action records found before the field loop. Child surface fields
 * fill a Repeater, and attachments and notes are bound after all fields; any exception is logged
 * and the user is sent to the error page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using framework_library;
using framework_business;
using Telerik.Web.UI;
using System.Web.UI.WebControls.Expressions;
using System.Reflection;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_view : ISurfaceBase
{
    /// <summary>
    /// Fills the view controls for _surfaceItem. isChild only changes the control IDs that are
    /// searched for, so the same markup pattern can be repeated for a nested surface without ID
    /// clashes.
    /// </summary>
    private void PopulateSurfaceView(oSurfaceItem _surfaceItem, bool isChild = false)
    {
        try
        {
            //load fields
            string divIdSuffix = "";
            // For a child view the suffix is the surface id, so surface 12 with field "Score"
            // looks for "lblv12Score" instead of "lblvScore" at the top level.
            if (isChild)
            {
                divIdSuffix = _surfaceItem.surfaceId.ToString();
            }

            // The criteria lists pair column names with comma-separated values, so this asks for
            // surfaceId = item's surface and isActive = 1, ordered by sequence, which sets the
            // order fields are processed in.
            DataTable dtSurfaceFields = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", (_surfaceItem.surfaceId + ",1"), "sequence", "pal_");
            // All stored values for this one item; each field later takes its value by matching
            // fldData.surfaceFieldID to field.recId.
            ArrayList alSurfaceFieldData = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId", "pal_");

            // The typed list is what the field loop and the MediumText lookup calculation walk, so
            // both see the same definitions.
            ArrayList alSurfaceFields = utils.ConvertDataTableToListParallel(dtSurfaceFields, typeof(oSurfaceField));

            // The item's recId travels with the edit button so its command handler knows which
            // item to open.
            btnEdit.CommandArgument = _surfaceItem.recId.ToString();
            // If the session check fails, a new oUser is used and every access check below runs
            // against that object's default values.
            oUser user = new oUser();
            if (utils.verifySession("user"))
                user = (oUser)Session["user"];
            // && binds tighter than ||, so this reads as (own type high enough and not mimicking)
            // or (mimicked type high enough and mimicking). For a mimic user only mimicUserType
            // counts.
            if (user.userType >= MainGridOptions.editAccessType && user.userType != (int)pNums.UserType.Mimic || (user.mimicUserType >= MainGridOptions.editAccessType && user.userType == (int)pNums.UserType.Mimic))
                btnEdit.Visible = true;
            else
                btnEdit.Visible = false;

            // Loads every action record so the matching ones can be told apart by recId when
            // fields are checked.
            ArrayList additionalActions = xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_", false);
            oSurfaceAction divideAction = new oSurfaceAction();
            oSurfaceAction lookupAction = new oSurfaceAction();
            oSurfaceAction sumAction = new oSurfaceAction();
            // If several records share a name, the last one in the loop is kept. If none match,
            // the new empty objects remain, and fields are compared against their recId.
            foreach (oSurfaceAction action in additionalActions)  //to get divide action
            {
                if (action.actionType == (int)pNums.ActionType.Calculation)
                {
                    if (action.action == "Divide")
                        divideAction = action;
                    else if (action.action == "Lookup")
                        lookupAction = action;
                }
                else if (action.actionType == (int)pNums.ActionType.Aggregation)
                {
                    if (action.action == "Sum")
                        sumAction = action;
                }
            }

            foreach (oSurfaceField field in alSurfaceFields)
            {
                // Sections and subsections only toggle their "divv" container, using the field's
                // own accessLevel with the same mimic rule as the edit button.
                if (field.surfaceFieldTypeId == (int)pNums.FieldType.Section || field.surfaceFieldTypeId == (int)pNums.FieldType.SubSection)
                {
                    Control parent = pnlSurfaceView.FindControl("divv" + divIdSuffix + field.surfaceFieldName);
                    if (parent != null)
                    {
                        if ((user.userType >= field.accessLevel && user.userType != (int)pNums.UserType.Mimic) || (user.mimicUserType >= field.accessLevel && user.userType == (int)pNums.UserType.Mimic))
                            parent.Visible = true;
                        else
                            parent.Visible = false;
                    }

                }
                if (field.surfaceFieldTypeId != (int)pNums.FieldType.Section || field.surfaceFieldTypeId != (int)pNums.FieldType.SubSection )
                {
                    // _label and _value are only read by the Popup case. Each Popup branch sets
                    // them before they are read.
                    string _label;
                    string _value;
                    bool isSpecial = false;

                    // The stored integer is turned into the enum for the switch. Field types with
                    // no case below leave their controls untouched.
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                    {
                        case pNums.FieldType.Popup:
                            _label = String.Empty;
                            _value = String.Empty;
                            isSpecial = false;
                            // The "user" popup shows who last touched the item: updatedBy when it
                            // is greater than 0, otherwise createdBy.
                            if (field.relationalSurface == "user")
                            {
                                // If no user record matches, _label and _value stay empty and the
                                // labels below are cleared.
                                foreach (ovUserShared sharedUser in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", (_surfaceItem.updatedBy > 0 ? _surfaceItem.updatedBy : _surfaceItem.createdBy).ToString()))
                                {
                                    _label = field.surfaceFieldDisplay;
                                    _value = HttpUtility.HtmlEncode(sharedUser.userDisplay);
                                }
                            }
                            else if (field.relationalSurface == "date")
                            {
                                _label = field.surfaceFieldDisplay;
                                // dateUpdated is used only when it is after 1900-01-01, otherwise
                                // dateCreated. "{0:g}" gives the general short date and time
                                // pattern of the current culture.
                                _value = String.Format("{0:g}", _surfaceItem.dateUpdated > new DateTime(1900, 1, 1) ? _surfaceItem.dateUpdated : _surfaceItem.dateCreated);
                            }
                            else
                            {
                                // In this branch relationalSurface and relationalFields are used
                                // as a surface id and a field id. The label comes from that
                                // field's definition and the value from its data for this item's
                                // recId.
                                foreach (oSurfaceField fld in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,recId", field.relationalSurface.ToString() + "," + field.relationalFields.ToString()))
                                {
                                    _label = fld.surfaceFieldDisplay;
                                    // Where several data rows match, each later row overwrites
                                    // _value, so the last one returned is shown.
                                    foreach (oSurfaceFieldData fldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", field.relationalSurface.ToString() + "," + field.relationalFields.ToString() + "," + _surfaceItem.recId))
                                    {
                                        pNums.FieldType fieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), fld.surfaceFieldTypeId);
                                        switch (fieldType)
                                        {
                                            case pNums.FieldType.LongText:
                                            case pNums.FieldType.ShortText:
                                                // Plain text is HTML-encoded before display. Rich
                                                // text below is kept as raw markup so its formatting
                                                // renders.
                                                _value = HttpUtility.HtmlEncode(fldData.surfaceFieldValueChar);
                                                break;
                                            case pNums.FieldType.RichText:
                                                _value = fldData.surfaceFieldValueChar;
                                                break;
                                            case pNums.FieldType.Number:
                                                _value = fldData.surfaceFieldValueNum.ToString();
                                                break;
                                            case pNums.FieldType.Decimal:
                                                _value = fldData.surfaceFieldValueDecimal.ToString();
                                                break;
                                            case pNums.FieldType.DateTime:
                                                _value = fldData.surfaceFieldValueDate.ToShortDateString();
                                                break;
                                            case pNums.FieldType.Image:
                                                // An image is shown as the background of the "v…Div"
                                                // element instead of in a label. isSpecial stops the
                                                // value label from being set.
                                                var imgControl = (HtmlGenericControl)pnlSurfaceView.FindControl("v" + divIdSuffix + field.surfaceFieldName + "Div");
                                                if (imgControl != null)
                                                {
                                                    var imgSrc = "/images/placeholder.png";
                                                    imgSrc = "/upload/surface/" + fldData.surfaceFieldValueChar;
                                                    imgControl.Style.Add("background-image", "url(" + imgSrc + ")"); 
                                                }
                                                isSpecial = true;
                                                break;
                                            case pNums.FieldType.Lookup:
                                                _value = "";
                                                // The stored lookup id is resolved to its display
                                                // text, and only the first matching lookup is used.
                                                foreach (oSurfaceLookup lkup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup)
                                                    , "recId", fldData.surfaceFieldLookupID.ToString()))
                                                {
                                                    _value = lkup.display;
                                                    break;
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                            // Popup fields have two labels, "lblv…Label" for the caption and
                            // "lblv…Value" for the value. A missing control is skipped.
                            var pLabel = (Label)pnlSurfaceView.FindControl("lblv" + divIdSuffix + field.surfaceFieldName + "Label");
                            if (pLabel != null)
                            { pLabel.Text = _label; }
                            if (!isSpecial)
                            {
                                var fLabel = (Label)pnlSurfaceView.FindControl("lblv" + divIdSuffix + field.surfaceFieldName + "Value");
                                if (fLabel != null)
                                { fLabel.Text = _value; }
                            }
                            break;

                        case pNums.FieldType.ShortText:
                            // Short text: the label is cleared first, then takes the first
                            // matching stored value, HTML-encoded.
                            var stLabel = (Label)pnlSurfaceView.FindControl("lblv" + divIdSuffix + field.surfaceFieldName);
                            if (stLabel != null)
                            {
                                stLabel.Text = "";
                                foreach (oSurfaceFieldData fldData in alSurfaceFieldData)
                                {
                                    if (field.recId == fldData.surfaceFieldID)
                                    {
                                        stLabel.Text = HttpUtility.HtmlEncode(fldData.surfaceFieldValueChar);
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Number:
                            var nLabel = (Label)pnlSurfaceView.FindControl("lblv" + divIdSuffix + field.surfaceFieldName);
                            if (nLabel != null)
                            {
                                nLabel.Text = "";
                                // A Sum aggregation ignores this item's stored number. actionValue
                                // must parse as the source surface's recId, and actionSource is
                                // passed as the field to total for children of this item.
                                if (field.actionType == (int)pNums.ActionType.Aggregation && field.action == sumAction.recId)
                                {
                                    //field calc action in use to calc value.
                                    int sourceSurfaceRecid = 0;
                                    // If actionValue is not a whole number, the label stays empty.
                                    if (Int32.TryParse(field.actionValue, out sourceSurfaceRecid))
                                    {
                                        decimal calcValue = xData.GetSurfaceAggregationSum(sourceSurfaceRecid, field.actionSource, _surfaceItem.recId);
                                        // Math.Floor drops the fraction toward negative infinity:
                                        // 7.9 shows "7" and -2.5 shows "-3".
                                        nLabel.Text = Math.Floor(calcValue).ToString();
                                    }

                                }
                                else
                                {
                                    foreach (oSurfaceFieldData fldData in alSurfaceFieldData)
                                    {
                                        if (field.recId == fldData.surfaceFieldID)
                                        {
                                            // Without an aggregation action, the stored integer is
                                            // shown, or an empty label if the item has no value
                                            // for this field.
                                            nLabel.Text = fldData.surfaceFieldValueNum.ToString();
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Decimal:
                            var dLabel = (Label)pnlSurfaceView.FindControl("lblv" + divIdSuffix + field.surfaceFieldName);
                            if (dLabel != null)
                            {
                                dLabel.Text = "";
                                // Same Sum rule as Number fields, but the total keeps its fraction
                                // and goes through utils.returnFormattedDecimal.
                                if (field.actionType == (int)pNums.ActionType.Aggregation && field.action == sumAction.recId)
                                {
                                    //field calc action in use to calc value.
                                    int sourceSurfaceRecid = 0;
                                    if (Int32.TryParse(field.actionValue, out sourceSurfaceRecid))
                                    {
                                        decimal calcValue = xData.GetSurfaceAggregationSum(sourceSurfaceRecid, field.actionSource, _surfaceItem.recId);
                                        dLabel.Text = utils.returnFormattedDecimal(calcValue.ToString());
                                    }

                                }
                                else
                                {
                                    foreach (oSurfaceFieldData fldData in alSurfaceFieldData)
                                    {
                                        if (field.recId == fldData.surfaceFieldID)
                                        {
                                            // The stored decimal is turned into a string first
                                            // because returnFormattedDecimal takes text.
                                            dLabel.Text = utils.returnFormattedDecimal(Convert.ToString(fldData.surfaceFieldValueDecimal));
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.DateTime:
                            var dtLabel = (Label)pnlSurfaceView.FindControl("lblv" + divIdSuffix + field.surfaceFieldName);
                            if (dtLabel != null)
                            {
                                dtLabel.Text = "";
                                // The label is set only when a data row exists for the field. With
                                // no row it stays empty and no default is applied.
                                foreach (oSurfaceFieldData fldData in alSurfaceFieldData)
                                {
                                    if (field.recId == fldData.surfaceFieldID)
                                    {
                                        // The format follows the field's date type: day/month/year
                                        // by default, full month name plus year for MonthYear, and
                                        // the year alone for Year.
                                        var formatDate = "dd/MM/yyyy";
                                        if (field.surfaceDateTypeId == pNums.SurfaceDateType.MonthYear)
                                            formatDate = "MMMM yyyy";
                                        else if (field.surfaceDateTypeId == pNums.SurfaceDateType.Year)
                                            formatDate = "yyyy";

                                        // The default is written first (the current time in the
                                        // chosen format, or the configured default text) and is
                                        // kept only when the stored date is not usable.
                                        if (field.defaultToCurrent)
                                            dtLabel.Text = DateTime.Now.ToString(formatDate);
                                        else if (field.defaultValue != "")
                                            dtLabel.Text = field.defaultValue;
                                        else
                                            dtLabel.Text = "";


                                        // A stored year of 1901 or earlier is treated as no value,
                                        // so the default set above stays. Any later date replaces
                                        // it.
                                        if (fldData.surfaceFieldValueDate.Year <= 1901)
                                        {
                                            // wasn't a valid value
                                        }
                                        else
                                            dtLabel.Text = fldData.surfaceFieldValueDate.ToString(formatDate);

                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Boolean:
                            var bLabel = (Label)pnlSurfaceView.FindControl("lblv" + divIdSuffix + field.surfaceFieldName);
                            if (bLabel != null)
                            {
                                // A boolean shows "No" unless a matching row holds true, so a
                                // missing value also reads as "No".
                                bLabel.Text = "No";
                                foreach (oSurfaceFieldData fldData in alSurfaceFieldData)
                                {
                                    if (field.recId == fldData.surfaceFieldID)
                                    {
                                        if (fldData.surfaceFieldValueBool)
                                            bLabel.Text = "Yes";
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Surface:
                            // A child surface needs both its "divv" container and a panel named
                            // "pnlSurfaceGrid_v0_" plus the field name. The panel ID never
                            // includes the child suffix.
                            HtmlGenericControl divControl = (HtmlGenericControl)pnlSurfaceView.FindControl("divv" + divIdSuffix + field.surfaceFieldName);
                            Panel pnlControl = (Panel)pnlSurfaceView.FindControl("pnlSurfaceGrid_v0_" + field.surfaceFieldName);
                            if (divControl != null && pnlControl != null)
                            {
                                DataTable childSurfaceData = new DataTable();
                                int surfaceId = 0;
                                bool surfaceIsPublished = false;
                                // Here relationalSurface is matched against the surface name. Only
                                // the first match is used, and its id and published flag drive the
                                // queries below.
                                foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", field.relationalSurface))
                                {
                                    surfaceId = surface.recId;
                                    surfaceIsPublished = surface.isPublished;
                                    break;
                                }
                                // Child rows are loaded only when the child surface exists and
                                // this item has a recId greater than 0; otherwise the grid is not
                                // bound.
                                if (surfaceId > 0 && _surfaceItem.recId > 0)
                                {
                                    int rowLimit = 0;
                                    // relationalValues is read as the row limit. Text that is not
                                    // a number leaves it at 0.
                                    Int32.TryParse(field.relationalValues, out rowLimit);
                                    // Controlled child surfaces are read through the summarizing
                                    // stored procedure, passing the surface id, the parent item id
                                    // and the row limit as named parameters.
                                    if (field.isControlled)
                                    {
                                        List<oDynamicParam> _params = new List<oDynamicParam>();
                                        oDynamicParam parm1 = new oDynamicParam();
                                        parm1.paramDisplayName = "SurfaceID";
                                        parm1.paramObject = surfaceId;
                                        _params.Add(parm1);
                                        oDynamicParam parm2 = new oDynamicParam();
                                        parm2.paramDisplayName = "ParentSurfaceItemId";
                                        parm2.paramObject = _surfaceItem.recId;
                                        _params.Add(parm2);
                                        oDynamicParam parm3 = new oDynamicParam();
                                        parm3.paramDisplayName = "RowLimit";
                                        parm3.paramObject = rowLimit;
                                        _params.Add(parm3);
                                        childSurfaceData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceDataSummarized", _params);
                                    }
                                    else
                                    {
                                        // Published surfaces are queried with the current user's
                                        // recId as well. Unpublished ones use the query-data call
                                        // with only the surface, parent item and limit.
                                        if (surfaceIsPublished)
                                            childSurfaceData = xData.GetChildPublishedSurfaceData(surfaceId, _surfaceItem.recId, user.recId, rowLimit);
                                        else
                                            childSurfaceData = xData.GetChildSurfaceQueryData(surfaceId, _surfaceItem.recId, rowLimit);
                                        // With defaultToCurrent, an empty result is replaced by
                                        // the same query without the parent item filter and row
                                        // limit. When rows already exist, the inner check leaves
                                        // the data unchanged.
                                        if (((childSurfaceData.Rows.Count == 0 && field.defaultToCurrent) || (SurfaceAppItemId == 0 && field.defaultToCurrent && childSurfaceData.Rows.Count > 0)))
                                        {
                                            DataTable defaultSurface = new DataTable();
                                            ArrayList alChildSurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString());
                                            if (childSurfaceData.Rows.Count == 0)
                                                if (surfaceIsPublished)
                                                    childSurfaceData = xData.GetChildPublishedSurfaceData(surfaceId, 0, user.recId);
                                                else
                                                    childSurfaceData = xData.GetChildSurfaceQueryData(surfaceId);
                                        }
                                    }

                                    // Each Repeater directly inside the panel gets the same table.
                                    // SetAggregates runs on the table with the child surface id
                                    // before each bind.
                                    foreach (Control ctrl in pnlControl.Controls)
                                    {
                                        if (ctrl.GetType() == typeof(System.Web.UI.WebControls.Repeater))
                                        {
                                            Repeater grid = (Repeater)ctrl;
                                            SetAggregates(childSurfaceData, surfaceId);
                                            grid.DataSource = childSurfaceData;
                                            grid.DataBind();
                                        }
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Lookup:
                            var lLabel = (Label)pnlSurfaceView.FindControl("lblv" + divIdSuffix + field.surfaceFieldName);
                            if (lLabel != null)
                            {
                                lLabel.Text = "";
                                foreach (oSurfaceFieldData fldData in alSurfaceFieldData)
                                {
                                    if (field.recId == fldData.surfaceFieldID)
                                    {
                                        // When relationalObject is non-empty and not "0", the
                                        // stored text is shown as is (HTML-encoded). Otherwise the
                                        // stored lookup id is resolved to its display text.
                                        if (field.relationalObject.Length > 0 && field.relationalObject != "0")
                                        {
                                            lLabel.Text = HttpUtility.HtmlEncode(fldData.surfaceFieldValueChar);
                                            break;
                                        }
                                        // No matching lookup record leaves the label empty. Only
                                        // the first record found is used.
                                        foreach (oSurfaceLookup lkup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup)
                                            , "recId", fldData.surfaceFieldLookupID.ToString()))
                                        {
                                            lLabel.Text = lkup.display;
                                            break;
                                        }
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.RadioList:
                            var rLabel = (Label)pnlSurfaceView.FindControl("lblv" + divIdSuffix + field.surfaceFieldName);
                            if (rLabel != null)
                            {
                                rLabel.Text = "";
                                foreach (oSurfaceFieldData fldData in alSurfaceFieldData)
                                {
                                    if (field.recId == fldData.surfaceFieldID)
                                    {
                                        // Radio lists store one lookup id, resolved the same way
                                        // as a plain lookup.
                                        foreach (oSurfaceLookup lkup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup)
                                            , "recId", fldData.surfaceFieldLookupID.ToString()))
                                        {
                                            rLabel.Text = lkup.display;
                                            break;
                                        }
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.MultiSelectList:
                            var mlLabel = (Label)pnlSurfaceView.FindControl("lblv" + divIdSuffix + field.surfaceFieldName);
                            if (mlLabel != null)
                            {
                                mlLabel.Text = "";
                                foreach (oSurfaceFieldData fldData in alSurfaceFieldData)
                                {
                                    if (field.recId == fldData.surfaceFieldID)
                                    {
                                        // Multi-select values are comma-separated lookup ids, each
                                        // looked up in turn and joined with ", "; for example
                                        // "4,9" gives "Red, Blue" when those are the two displays.
                                        foreach (string lkupId in fldData.surfaceFieldValueChar.ToString().Split(','))
                                        {
                                            foreach (oSurfaceLookup lkup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup)
                                                , "recId", lkupId))
                                            {
                                                if (mlLabel.Text != "")
                                                    mlLabel.Text += ", ";
                                                // With alternateView, a lookup's customCode is shown
                                                // instead of its display, but only when customCode
                                                // is not empty.
                                                if (field.alternateView && lkup.customCode != "")
                                                    mlLabel.Text += lkup.customCode;
                                                else
                                                    mlLabel.Text += lkup.display;
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.LongText:
                            // Long text is rendered in an HtmlTextArea, so the control found by
                            // this ID must be a textarea. Any other control type fails the cast
                            // and is handled by the catch below.
                            var lxLabel = (HtmlTextArea)pnlSurfaceView.FindControl("lblv" + divIdSuffix + field.surfaceFieldName);
                            if (lxLabel != null)
                            {
                                lxLabel.Value = "";
                                foreach (oSurfaceFieldData fldData in alSurfaceFieldData)
                                {
                                    if (field.recId == fldData.surfaceFieldID)
                                    {
                                        lxLabel.Value = fldData.surfaceFieldValueChar;
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.MediumText:
                            var mLabel = (Label)pnlSurfaceView.FindControl("lblv" + divIdSuffix + field.surfaceFieldName);
                            if (mLabel != null)
                            {
                                mLabel.Text = "";
                                // MediumText has three modes: a Lookup calculation from another
                                // field, a Sum aggregation over a child surface, or the stored
                                // value.
                                if (field.actionType == (int)pNums.ActionType.Calculation && field.action == lookupAction.recId)
                                {
                                    //field calc action in use to calc value.
                                    decimal sourceValue;
                                    sourceValue = 0;
                                    bool valueFound = false;
                                    //goto each source and add that value.
                                    foreach (oSurfaceField fld in alSurfaceFields)
                                    {
                                        // actionSource holds the recId of the source field on this
                                        // same surface. Only the first matching field definition
                                        // and its first data row are used.
                                        if (fld.recId == field.actionSource)
                                        {
                                            foreach (oSurfaceFieldData fldData in alSurfaceFieldData)
                                            {
                                                if (fld.recId == fldData.surfaceFieldID)
                                                {
                                                    // The source value is read by the source field's
                                                    // type. Numbers are converted via their string form,
                                                    // decimals are used directly, and anything else must
                                                    // parse from its text.
                                                    if (fld.surfaceFieldTypeId == (int)pNums.FieldType.Number)
                                                    {
                                                        valueFound = Decimal.TryParse(fldData.surfaceFieldValueNum.ToString(), out sourceValue);

                                                    }
                                                    else if (fld.surfaceFieldTypeId == (int)pNums.FieldType.Decimal)
                                                    {
                                                        valueFound = true;
                                                        sourceValue = fldData.surfaceFieldValueDecimal;
                                                    }
                                                    else
                                                    {
                                                        // Text that does not parse as a decimal leaves
                                                        // valueFound false, so the label stays empty.
                                                        valueFound = Decimal.TryParse(fldData.surfaceFieldValueChar, out sourceValue);

                                                    }
                                                    break;
                                                }

                                            }
                                            break;
                                        }
                                    }
                                    if (valueFound)
                                        mLabel.Text = CalculateLookup(field, sourceValue);
                                }
                                else if (field.actionType == (int)pNums.ActionType.Aggregation && field.action == sumAction.recId)
                                {
                                    //field calc action in use to calc value.
                                    int sourceSurfaceRecid = 0;
                                    // Same Sum rule as Decimal fields: actionValue must be the
                                    // source surface's recId, and the total is formatted as a
                                    // decimal.
                                    if (Int32.TryParse(field.actionValue, out sourceSurfaceRecid))
                                    {
                                        decimal calcValue = xData.GetSurfaceAggregationSum(sourceSurfaceRecid, field.actionSource, _surfaceItem.recId);
                                        mLabel.Text = utils.returnFormattedDecimal(calcValue.ToString());
                                    }

                                }
                                else
                                {
                                    foreach (oSurfaceFieldData fldData in alSurfaceFieldData)
                                    {
                                        if (field.recId == fldData.surfaceFieldID)
                                        {
                                            // A Divide-calculated field keeps its result as stored
                                            // text, shown encoded. Any other MediumText shows its
                                            // stored decimal, formatted.
                                            if (field.actionType == (int)pNums.ActionType.Calculation && field.action == divideAction.recId)
                                            {
                                                mLabel.Text = HttpUtility.HtmlEncode(fldData.surfaceFieldValueChar);
                                            }
                                            else
                                            {
                                                mLabel.Text = utils.returnFormattedDecimal(Convert.ToString(fldData.surfaceFieldValueDecimal));
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.MultiCheckList:
                            var mlxLabel = (Label)pnlSurfaceView.FindControl("lblv" + divIdSuffix + field.surfaceFieldName);
                            if (mlxLabel != null)
                            {
                                mlxLabel.Text = "";
                                foreach (oSurfaceFieldData fldData in alSurfaceFieldData)
                                {
                                    if (field.recId == fldData.surfaceFieldID)
                                    {
                                        // An empty stored value leaves the label empty.
                                        if (fldData.surfaceFieldValueChar.ToString() != "")
                                        {
                                            var selectedValues = "";
                                            // Entries are separated by "~|~". Any part from "~R~"
                                            // onward is dropped before lookup, so "5~R~x~|~8"
                                            // looks up ids "5" and "8".
                                            foreach (string lkupValue in fldData.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None))
                                            {
                                                var lkupId = "";
                                                if (lkupValue.IndexOf("~R~") >= 0)
                                                    lkupId = lkupValue.Substring(0, lkupValue.IndexOf("~R~"));
                                                else
                                                    lkupId = lkupValue;
                                                foreach (oSurfaceLookup lkup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup)
                                                , "recId", lkupId))
                                                {
                                                    // Displays are joined with ", ", and only the first
                                                    // lookup record per id is used.
                                                    if (selectedValues == "")
                                                        selectedValues = lkup.display;
                                                    else
                                                        selectedValues += ", " + lkup.display;
                                                    break;
                                                }
                                            }
                                            mlxLabel.Text = selectedValues;
                                        }
                                    }
                                }
                            }
                            break;

                        case pNums.FieldType.Image:
                            var imgDiv = (HtmlGenericControl)pnlSurfaceView.FindControl("v" + divIdSuffix + field.surfaceFieldName + "Div");
                            if (imgDiv != null)
                            {
                                // The placeholder is kept when there is no stored row or the
                                // stored file name is empty. Otherwise the name is appended to
                                // "/upload/surface/".
                                var imgSrc = "/images/placeholder.png";
                                foreach (oSurfaceFieldData fldData in alSurfaceFieldData)
                                {
                                    if (field.recId == fldData.surfaceFieldID)
                                    {
                                        if (fldData.surfaceFieldValueChar != String.Empty)
                                            imgSrc = "/upload/surface/" + fldData.surfaceFieldValueChar;
                                        break;
                                    }
                                }
                                imgDiv.Style.Add("background-image", "url(" + imgSrc + ")");
                            }
                            break;
                        case pNums.FieldType.BodyMap:
                            string module = string.Empty,
                            controlPath = string.Empty, objectName = string.Empty;
                            // controlledValue selects the module record. If several match, the
                            // last one sets the module name, the control path and the control ID
                            // base, which is the module's objectName plus the field name.
                            foreach (oModule mod in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", field.controlledValue))
                            {
                                module = mod.module;
                                controlPath = mod.control;
                                objectName = mod.objectName + field.surfaceFieldName;
                            }
                            oSurfaceFieldData _fieldValue = new oSurfaceFieldData();
                            if (alSurfaceFieldData != null && alSurfaceFieldData.Count > 0)
                            {
                                // Only rows for this field are kept, and the last one becomes
                                // _fieldValue.
                                var output = new ArrayList(alSurfaceFieldData.Cast<oSurfaceFieldData>().Where(c => c.surfaceFieldID == field.recId).ToList());
                                foreach (oSurfaceFieldData fldData in output)
                                    if (field.recId == fldData.surfaceFieldID)
                                        _fieldValue = fldData;
                            }
                            // With no stored row, a blank value is tagged with this field, item
                            // and surface so the control below receives an identified value.
                            if (_fieldValue.surfaceFieldID == 0)
                            {
                                _fieldValue.surfaceFieldID = field.recId;
                                _fieldValue.surfaceItemId = _surfaceItem.recId;
                                _fieldValue.surfaceId = _surfaceItem.surfaceId;
                            }
                            if (module == "BodyMap")
                            {
                                // The assignment text is JavaScript-string-encoded because it is
                                // placed inside single quotes in the startup call.
                                var assignments = HttpUtility.JavaScriptStringEncode(_fieldValue.surfaceFieldValueChar);
                                // The script is registered under the key "SetupBodyParts" for the
                                // page type. ASP.NET keeps only the first registration per type
                                // and key, so one body map per page gets its setup call.
                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + assignments + "','1','1');", true);
                            }
                            else
                            {
                                // Other modules use a control with ID objectName + "View". dynamic
                                // resolves ReloadControl at run time, and a control without a
                                // matching method throws, which the catch below handles.
                                dynamic ctrl = FindControl(objectName + "View");
                                if (ctrl != null)
                                {
                                    ctrl.ReloadControl(_fieldValue, field.alternateView, true);
                                }
                            }
                            break;
                        case pNums.FieldType.AutomatedAction:
                            var actionButton = (Button)pnlSurfaceView.FindControl("btnv" + divIdSuffix + field.surfaceFieldName);
                            if (actionButton != null)
                            {
                                // Only the field named "PatientProfile_PatientStatus" is handled.
                                // Its button reflects the newest visit log for SurfaceAppItemId,
                                // since logs are ordered by signInDate descending and the loop
                                // stops after one.
                                if (field.surfaceFieldName == "PatientProfile_PatientStatus")
                                {                                    
                                    foreach (oMedicalPatientVisitLog visitLog in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", SurfaceAppItemId.ToString(), "signInDate DESC"))
                                    {
                                        // A sign-out year of 1900 or earlier means the visit has
                                        // no sign-out yet, so it shows as in progress in the
                                        // success style. Any real sign-out shows pending in the
                                        // warning style.
                                        if (visitLog.signOutDate.Year <= 1900)
                                        {
                                            actionButton.Text = "Status: In Progress";
                                            actionButton.AddCssClass("btn-success");
                                            actionButton.RemoveCssClass("btn-warning");
                                            actionButton.RemoveCssClass("btn-danger");
                                        }
                                        else
                                        {
                                            actionButton.Text = "Status: Pending";
                                            actionButton.AddCssClass("btn-warning");
                                            actionButton.RemoveCssClass("btn-success");
                                            actionButton.RemoveCssClass("btn-danger");
                                        }
                                        break;
                                    }
                                }
                            }
                            break;

                    }
                }
            }

            // Attachments and notes are bound only when every field completed without an
            // exception.
            BindSurfaceAttachments(_surfaceItem.recId);
            BindSurfaceNotes(_surfaceItem.recId);

        }
        catch (Exception ex)
        {
            // The exception is logged with this method's name and the session user, then Redirect
            // with false avoids ending the response with a thread abort, and return stops further
            // work.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
            return;
        }
    }
}
