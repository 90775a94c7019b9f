/*
 * Fills the read-only view of one surface item: it loads the surface's active field definitions in
 * sequence order and the item's stored field values, then writes each value into the matching view
 * control by field type. Control IDs are built from fixed prefixes, an optional surface id and the
 * field name, so a field whose control is missing from the panel is skipped quietly. Some fields
 * are not read from the item's own values but are computed from a sum over child items, a lookup
 * calculation, a related field in another surface, related lookup rows or the visit log. Child
 * grids are bound to repeaters, and attachments and notes are bound after all fields. Any
 * exception is logged and the user is redirected to the error page.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using framework_business;
using framework_library;

public partial class controls_surface_custom_SubjectManagement_view : ISurfaceBase
{
    #region "surface functions"
    /// <summary>
    /// Takes the item to show; isChild puts the item's surfaceId into every control ID so that
    /// several surfaces can share one panel without ID clashes. It relies on the view controls
    /// already being in pnlSurfaceView, on MainGridOptions, and on SurfaceAppItemId being set
    /// before it is called.
    /// </summary>
    private void PopulateSurfaceView(oSurfaceItem _surfaceItem, bool isChild = false)
    {
        try
        {
            // Prefix part for control IDs. For a field named "Age", a top-level item looks for
            // "lblvAge", while a child item whose surfaceId is 12 looks for "lblv12Age".
            string strSurfaceId = "";
            if (isChild) { strSurfaceId = _surfaceItem.surfaceId.ToString(); }
            // Criteria names and their values are passed as matching comma-separated lists, so
            // "surfaceId,isActive" pairs with "<surfaceId>,1" and only active fields come back,
            // ordered by their sequence column.
            DataTable dtSurfaceFields = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence");

			// All stored values for this one item. Each field case below scans this list for rows
			// whose surfaceFieldID equals the field's recId, so a field with no row keeps the
			// empty or default text its case sets first.
			ArrayList arrSurfaceFieldData = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId");

            // The field table is turned into a list of typed field objects so the loop below, and
            // the Label lookup calculation, can walk them as objects.
            ArrayList arrSurfaceFields = utils.ConvertDataTableToListParallel(dtSurfaceFields, typeof(oSurfaceField));
            // The edit button carries the item's recId so the edit handler knows which record to
            // open.
            btnEdit.CommandArgument = _surfaceItem.recId.ToString();
            
            oUser _CurrentUser = new oUser();
            // With no "user" session the default user object is used, and the access checks below
            // are made against its default type values.
            if (utils.verifySession("user")) { _CurrentUser = (oUser)Session["user"]; }
            // A mimicking user is judged by mimicUserType and any other user by userType, in both
            // cases against the grid's edit level. For example, if editAccessType were 3, a
            // non-mimic user of type 2 would not see Edit, and a mimic whose mimicUserType is 3
            // would.
            btnEdit.Visible = ((_CurrentUser.userType >= MainGridOptions.editAccessType && _CurrentUser.userType != (int)pNums.UserType.Mimic) || (_CurrentUser.mimicUserType >= MainGridOptions.editAccessType && _CurrentUser.userType == (int)pNums.UserType.Mimic));

            oSurfaceAction oSurfActionDivide = new oSurfaceAction();
            oSurfaceAction oSurfActionLookup = new oSurfaceAction();
            oSurfaceAction oSurfActionSum = new oSurfaceAction();
            // Picks the Divide and Lookup calculation actions and the Sum aggregate action out of
            // every surface action. If several match, the last one wins. If none matches, the
            // later comparisons of a field's action against recId are made against a freshly
            // constructed action object.
            foreach (oSurfaceAction oTmpSurfAction in xData.GetTypedCollection("recId", typeof(oSurfaceAction)))
            {
                if (oTmpSurfAction.actionType == (int)pNums.SurfaceActionOption.Calculations)
                {
                    if (oTmpSurfAction.action == "Divide") { oSurfActionDivide = oTmpSurfAction; }
                    else if (oTmpSurfAction.action == "Lookup") { oSurfActionLookup = oTmpSurfAction; }
                }
                else if (oTmpSurfAction.actionType == (int)pNums.SurfaceActionOption.AggregateOn && oTmpSurfAction.action == "Sum") {
                    oSurfActionSum = oTmpSurfAction;
                }
            }

            foreach (oSurfaceField _field in arrSurfaceFields)
            {
                // Dynamic-control and container fields only drive the visibility of their wrapping
                // "divv" element, using the same mimic-aware access rule as the Edit button but
                // with the field's own accessLevel.
                if (_field.surfaceFieldTypeId == (int)pNums.FieldType.DynamicControl || _field.surfaceFieldTypeId == (int)pNums.FieldType.Container)
                {
                    Control divSurface = (Control)this.pnlSurfaceView.FindControl("divv" + strSurfaceId + _field.surfaceFieldName);
                    if (divSurface != null) 
                    {
                        divSurface.Visible = ((_CurrentUser.userType >= _field.accessLevel && _CurrentUser.userType != (int)pNums.UserType.Mimic) || (_CurrentUser.mimicUserType >= _field.accessLevel && _CurrentUser.userType == (int)pNums.UserType.Mimic));
                    }
                }
                if (_field.surfaceFieldTypeId != (int)pNums.FieldType.DynamicControl || _field.surfaceFieldTypeId != (int)pNums.FieldType.Container)
                {
                    // The stored integer type id is turned into the FieldType enum. A type with no
                    // case below does nothing. A control found under the expected ID but of a
                    // different class makes the direct cast throw, and the catch at the end
                    // handles that.
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), _field.surfaceFieldTypeId))
                    {
                        // A spacer shows a label/value pair drawn from somewhere other than the
                        // item's own values: who last touched the item, when it was last touched,
                        // or a field in a related surface.
                        case pNums.FieldType.Spacer:
                            string strDisplayLabel = String.Empty;
                            string strDisplayValue = string.Empty;
                            // Set only when the related field is an image, so that the value label
                            // is left alone and the image div's background carries the value
                            // instead.
                            bool fieldHandled = false;

                            if (_field.relationalSurface == "user")
                            {
                                // Looks up the updater when updatedBy is positive and otherwise
                                // the creator, and shows that user's display name. If no user row
                                // is returned, both label and value stay empty.
                                foreach (ovUserShared _user in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", (_surfaceItem.updatedBy > 0 ? _surfaceItem.updatedBy : _surfaceItem.createdBy).ToString()))
                                {
                                    strDisplayLabel = _field.surfaceFieldDisplay;
                                    strDisplayValue = _user.userDisplay;
                                }
                            }
                            else if(_field.relationalSurface == "date")
                            {
                                strDisplayLabel = _field.surfaceFieldDisplay;
                                // A dateUpdated later than 1900-01-01 counts as set. Otherwise the
                                // creation date is shown, using the general short date/time
                                // pattern "g" of the current culture.
                                strDisplayValue = string.Format("{0:g}", (_surfaceItem.dateUpdated > new DateTime(1900,1,1) ? _surfaceItem.dateUpdated : _surfaceItem.dateCreated));
                            }
                            else { 
                                //the field relationalTo is a field in another surface
                                foreach (oSurfaceField _relField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,recId", _field.relationalSurface.ToString() + "," + _field.relationalFields.ToString(), "", "pal_"))
                                {
                                    strDisplayLabel = _relField.surfaceFieldDisplay;
                                    // Reads the related field's stored value for this same item
                                    // recId. This assumes the related surface keys its values by
                                    // the same item id.
                                    foreach (oSurfaceFieldData _fData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", _field.relationalSurface.ToString() + "," + _field.relationalFields.ToString() + "," + _surfaceItem.recId))
                                    {
                                        // The related field's type, not the spacer's, decides
                                        // which typed column of the value row is shown.
                                        pNums.FieldType _extType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), _relField.surfaceFieldTypeId);
                                        switch (_extType)
                                        {
                                            case pNums.FieldType.Label:
                                            case pNums.FieldType.Textbox:
                                            case pNums.FieldType.TextArea:
                                                strDisplayValue = _fData.surfaceFieldValueChar;
                                                break;
                                            case pNums.FieldType.Numeric:
                                                strDisplayValue = _fData.surfaceFieldValueNum.ToString();
                                                break;
                                            case pNums.FieldType.Decimal:
                                                strDisplayValue = _fData.surfaceFieldValueDecimal.ToString();
                                                break;
                                            case pNums.FieldType.Date:
                                                strDisplayValue = _fData.surfaceFieldValueDate.ToShortDateString();
                                                break;
                                            case pNums.FieldType.Image:
                                                // The image div is found with the spacer field's own
                                                // name, not the related field's name.
                                                HtmlGenericControl relatedImageDiv = (HtmlGenericControl)this.pnlSurfaceView.FindControl("v" + strSurfaceId + _field.surfaceFieldName + "Div");
                                                if (relatedImageDiv != null)
                                                {
                                                    string strImageVal = "/images/placeholder.png";

                                                    strImageVal = "/upload/surface/" + _fData.surfaceFieldValueChar;
                                                    relatedImageDiv.Style.Add("background-image", "url(" + strImageVal + ")");
                                                }
                                                fieldHandled = true;
                                                break;
                                            // A lookup value is resolved to the first matching
                                            // lookup row's display text, and it stays empty when
                                            // no row matches.
                                            case pNums.FieldType.Lookup:
                                                strDisplayValue = "";
                                                foreach (oSurfaceLookup _lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _fData.surfaceFieldLookupID.ToString()))
                                                {
                                                    strDisplayValue = _lookup.display;
                                                    break;
                                                }
                                                break;
                                        }
                                    }
                                }
                            }

                            // The label part goes to the "...Label" control and the value part to
                            // the "...Value" control. The value is HTML-encoded because it can
                            // come from free text.
                            Label lblSpacerLabel = (Label)this.pnlSurfaceView.FindControl("lblv" + strSurfaceId + _field.surfaceFieldName + "Label");
                            if (lblSpacerLabel != null) { lblSpacerLabel.Text = strDisplayLabel; }
                            if (!fieldHandled)
                            {
                                Label lblSpacerValue = (Label)this.pnlSurfaceView.FindControl("lblv" + strSurfaceId + _field.surfaceFieldName + "Value");
                                if (lblSpacerValue != null) { lblSpacerValue.Text = HttpUtility.HtmlEncode(strDisplayValue); }
                            }
                            break;
                        // A textbox is shown read-only as a Label. The first matching value row
                        // wins, and its text is HTML-encoded before display.
                        case pNums.FieldType.Textbox:
                            Label txtTextBox = (Label)this.pnlSurfaceView.FindControl("lblv" + strSurfaceId + _field.surfaceFieldName);
                            if (txtTextBox != null)
                            {
                                txtTextBox.Text = "";
                                foreach (oSurfaceFieldData _fData in arrSurfaceFieldData)
                                {
                                    if (_field.recId == _fData.surfaceFieldID)
                                    {
                                        txtTextBox.Text = HttpUtility.HtmlEncode(_fData.surfaceFieldValueChar);
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Numeric:
                            Label txtNumeric = (Label)this.pnlSurfaceView.FindControl("lblv" + strSurfaceId + _field.surfaceFieldName);
                            if (txtNumeric != null)
                            {
                                txtNumeric.Text = "";
                                // With a Sum aggregate, actionValue names the child surface id and
                                // actionSource the field to total. The child rows under this item
                                // are summed and the fraction is dropped by Math.Floor, so 12.7
                                // shows as "12" and -2.5 as "-3".
                                if (_field.actionType == (int)pNums.SurfaceActionOption.AggregateOn && _field.action == oSurfActionSum.recId)
                                {
                                    int childSurfaceId = 0;
                                    // If actionValue is not an integer, no sum is requested and
                                    // the label stays empty.
                                    if (int.TryParse(_field.actionValue, out childSurfaceId))
                                    {
                                        decimal totalValue = xData.GetSurfaceAggregationSum(childSurfaceId, _field.actionSource, _surfaceItem.recId);
                                        txtNumeric.Text = Math.Floor(totalValue).ToString();
                                    }
                                }
                                else
                                {
                                    // Without an aggregate, the first stored whole-number value
                                    // for the field is shown as is.
                                    foreach (oSurfaceFieldData _fData in arrSurfaceFieldData)
                                    {
                                        if (_field.recId == _fData.surfaceFieldID)
                                        {
                                            txtNumeric.Text = _fData.surfaceFieldValueNum.ToString();
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Decimal:
                            Label txtDecimal = (Label)this.pnlSurfaceView.FindControl("lblv" + strSurfaceId + _field.surfaceFieldName);
                            if (txtDecimal != null)
                            {
                                txtDecimal.Text = "";
                                // Same Sum path as the Numeric case, but the total keeps its
                                // fraction and goes through utils.returnFormattedDecimal instead
                                // of being floored.
                                if (_field.actionType == (int)pNums.SurfaceActionOption.AggregateOn && _field.action == oSurfActionSum.recId)
                                {
                                    int childSurfaceId = 0;
                                    if (int.TryParse(_field.actionValue, out childSurfaceId))
                                    {
                                        decimal totalValue = xData.GetSurfaceAggregationSum(childSurfaceId, _field.actionSource, _surfaceItem.recId);
                                        txtDecimal.Text = utils.returnFormattedDecimal(totalValue.ToString());
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData _fData in arrSurfaceFieldData)
                                    {
                                        if (_field.recId == _fData.surfaceFieldID)
                                        {
                                            // The stored decimal is turned into a string and
                                            // passed through the same formatter as the aggregate
                                            // total, so both paths display alike.
                                            txtDecimal.Text = utils.returnFormattedDecimal(Convert.ToString(_fData.surfaceFieldValueDecimal));
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Dropdown: // a pick list (type 6); the framework gives Lookup a value of its own
                        case pNums.FieldType.Lookup:
                            Label ddlLookup = (Label)this.pnlSurfaceView.FindControl("lblv" + strSurfaceId + _field.surfaceFieldName);
                            if (ddlLookup != null)
                            {
                                ddlLookup.Text = "";
                                foreach (oSurfaceFieldData _fData in arrSurfaceFieldData)
                                {
                                    if (_field.recId == _fData.surfaceFieldID)
                                    {
                                        // A non-empty relationalObject other than "0" means the
                                        // selection points at another surface, and the text saved
                                        // with the value is shown. Otherwise the saved lookup id
                                        // is resolved to its lookup row.
                                        if (_field.relationalObject.Length > 0 && _field.relationalObject != "0")
                                        {
                                            ddlLookup.Text = HttpUtility.HtmlEncode(_fData.surfaceFieldValueChar);
                                        }
                                        else
                                        {
                                            //not binding to another surface so set the lookup text to the selected value
                                            foreach (oSurfaceLookup _lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _fData.surfaceFieldLookupID.ToString()))
                                            {                                                
                                                // Only the first lookup row is used, and the label
                                                // stays empty when the id matches no row.
                                                ddlLookup.Text = _lookup.display;
                                                break;
                                            }
                                        }
                                        // Only the first value row for this field is considered.
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.MultiLookup:
                            Label ddlMultiLookup = (Label)this.pnlSurfaceView.FindControl("lblv" + strSurfaceId + _field.surfaceFieldName);
                            if (ddlMultiLookup != null)
                            {
                                ddlMultiLookup.Text = "";
                                foreach (oSurfaceFieldData _fData in arrSurfaceFieldData)
                                {
                                    if (_field.recId == _fData.surfaceFieldID)
                                    {
                                        // The stored text is a comma-separated list of lookup
                                        // recIds. Each id is resolved and the results are joined
                                        // with ", ". For example "4,9" becomes "Red, Blue" when
                                        // those are the two displays.
                                        string[] strFields = _fData.surfaceFieldValueChar.ToString().Split(',');
                                        foreach (string strField in strFields)
                                        {
                                            foreach (oSurfaceLookup _lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", strField))
                                            {
                                                if (ddlMultiLookup.Text != "") { ddlMultiLookup.Text += ", "; }
                                                // With alternateView on, a lookup's non-empty
                                                // customCode is shown in place of its display text.
                                                // If customCode is empty, the display text is used
                                                // as a fallback.
                                                if (_field.alternateView && _lookup.customCode != "") { ddlMultiLookup.Text += _lookup.customCode; } else { ddlMultiLookup.Text += _lookup.display; }
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Date:
                            Label txtDate = (Label)this.pnlSurfaceView.FindControl("lblv" + strSurfaceId + _field.surfaceFieldName);
                            if (txtDate != null)
                            {
                                txtDate.Text = "";
                                foreach (oSurfaceFieldData _fData in arrSurfaceFieldData)
                                {
                                    if (_field.recId == _fData.surfaceFieldID)
                                    {
                                        // The display pattern comes from surfaceDateTypeId: 2
                                        // gives month name and year, 3 gives year only, and any
                                        // other value gives day/month/year.
                                        string dateFormat = "dd/MM/yyyy";
                                        if (_field.surfaceDateTypeId == 2) dateFormat = "MMMM yyyy"; else if (_field.surfaceDateTypeId == 3) dateFormat = "yyyy";
                                        // Defaults are applied only when a value row exists for
                                        // the field: the current date if defaultToCurrent is set,
                                        // else defaultValue as typed. A field with no row at all
                                        // stays empty.
                                        if (_field.defaultToCurrent) txtDate.Text = DateTime.Now.ToString(dateFormat);
                                        else if (_field.defaultValue != "") { txtDate.Text = _field.defaultValue; } else txtDate.Text = "";
                                        // A stored date whose year is 1901 or earlier counts as
                                        // unset and does not replace the default chosen above.
                                        if (_fData.surfaceFieldValueDate.Year > 1901) { txtDate.Text = _fData.surfaceFieldValueDate.ToString(dateFormat); }
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Checkbox:
                            Label txtCheckbox = (Label)this.pnlSurfaceView.FindControl("lblv" + strSurfaceId + _field.surfaceFieldName);
                            if (txtCheckbox != null)
                            {
                                // Shows "No" unless the first matching row holds true. A missing
                                // row also shows "No".
                                txtCheckbox.Text = "No";
                                foreach (oSurfaceFieldData _fData in arrSurfaceFieldData)
                                {
                                    if (_field.recId == _fData.surfaceFieldID)
                                    {
                                        if (_fData.surfaceFieldValueBool) { txtCheckbox.Text = "Yes"; }
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Grid:
                            HtmlGenericControl gridDiv = (HtmlGenericControl)this.pnlSurfaceView.FindControl("divv" + strSurfaceId + _field.surfaceFieldName);
                            // The repeater panel's ID always uses the fixed "v0_" part and not
                            // strSurfaceId, while the wrapping div does use strSurfaceId. Both
                            // must be found before any binding happens.
                            Panel pnlRepeater = (Panel)this.pnlSurfaceView.FindControl("pnlSurfaceGrid_v0_" + _field.surfaceFieldName);
                            if (gridDiv != null && pnlRepeater != null)
                            {
                                DataTable dtSurfaceData = new DataTable();
                                int childSurfaceId = 0; bool published = false;
                                // relationalSurface holds the child surface's name here. The first
                                // surface with that name supplies the id and the published flag.
                                foreach (oSurface childSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", _field.relationalSurface))
                                { childSurfaceId = childSurface.recId; published = childSurface.isPublished; break; }

                                // Nothing is bound if the child surface is not found or the item
                                // has not been saved yet (recId 0). In that case the repeater
                                // keeps whatever it held before.
                                if (childSurfaceId > 0 && _surfaceItem.recId > 0)
                                {
                                    // relationalValues is read as a row limit. It stays 0 when the
                                    // text is not a whole number, and 0 is what the data calls
                                    // receive.
                                    int limit = 0; int.TryParse(_field.relationalValues, out limit);
                                    if (_field.isControlled)
                                    {
                                        // if the grid is controlled then we need to pull in all fields needed for the summarized view (if structured right). 
                                        List<oDynamicParam> lstWhereClause = new List<oDynamicParam>();
                                        // The three named parameters go to the summarized stored
                                        // procedure: child surface, parent item and row limit.
                                        oDynamicParam paramSurfaceId = new oDynamicParam(); paramSurfaceId.paramDisplayName = "SurfaceID"; paramSurfaceId.paramObject = childSurfaceId; lstWhereClause.Add(paramSurfaceId);
                                        oDynamicParam paramSurfaceItemId = new oDynamicParam(); paramSurfaceItemId.paramDisplayName = "ParentSurfaceItemId"; paramSurfaceItemId.paramObject = _surfaceItem.recId; lstWhereClause.Add(paramSurfaceItemId);
                                        oDynamicParam paramLimit = new oDynamicParam(); paramLimit.paramDisplayName = "RowLimit"; paramLimit.paramObject = limit; lstWhereClause.Add(paramLimit);

                                        dtSurfaceData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceDataSummarized", lstWhereClause);
                                    }
                                    else
                                    {

                                        //items ordering is done at the stored procedure level.
                                        //we are doing the sort when pulling the data rather than in the GUI as on some views we want to be able to control whether it's asc or desc,
                                        //and the sortcontrol doesn't give that granularity
                                        if (published) dtSurfaceData = xData.GetChildPublishedSurfaceData(childSurfaceId, _surfaceItem.recId, _CurrentUser.recId, limit);
                                        else dtSurfaceData = xData.GetChildSurfaceQueryData(childSurfaceId, _surfaceItem.recId, limit);

                                        // With defaultToCurrent set, an empty result is replaced
                                        // by the child rows stored under parent item id 0, so a
                                        // new item shows a starting set of rows. The published
                                        // path also passes the user id.
                                        if ((dtSurfaceData.Rows.Count == 0 && _field.defaultToCurrent) || (SurfaceAppItemId == 0 && _field.defaultToCurrent && dtSurfaceData.Rows.Count > 0))
                                        {
                                            DataTable dtSurfFields = new DataTable();
                                            ArrayList alSurafceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", childSurfaceId.ToString());
                                            if (dtSurfaceData.Rows.Count == 0) if (published) dtSurfaceData = xData.GetChildPublishedSurfaceData(childSurfaceId, 0, _CurrentUser.recId); else dtSurfaceData = xData.GetChildSurfaceQueryData(childSurfaceId, 0, 0);
                                        }
                                    }

                                    // Each Repeater placed directly in the panel gets the
                                    // aggregates from SetAggregates and is then bound to the same
                                    // child table. Repeaters nested deeper are not searched.
                                    foreach (Control ctlGrid in pnlRepeater.Controls)
                                    {
                                        if (ctlGrid.GetType() == typeof(Repeater))
                                        {
                                            Repeater rptSurfaceData = (Repeater)ctlGrid;
                                            SetAggregates(dtSurfaceData, childSurfaceId);
                                            rptSurfaceData.DataSource = dtSurfaceData;
                                            rptSurfaceData.DataBind();
                                        }
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Radiobutton:
                            // Radio button text is the display of the first lookup row for the
                            // saved lookup id. The field stays empty if there is no value row or
                            // no matching lookup.
                            Label txtRadioButton = (Label)this.pnlSurfaceView.FindControl("lblv" + strSurfaceId + _field.surfaceFieldName);
                            if (txtRadioButton != null)
                            {
                                txtRadioButton.Text = "";
                                foreach (oSurfaceFieldData _fData in arrSurfaceFieldData)
                                {
                                    if (_field.recId == _fData.surfaceFieldID)
                                    {
                                        foreach (oSurfaceLookup _lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _fData.surfaceFieldLookupID.ToString()))
                                        {
                                            txtRadioButton.Text = _lookup.display;
                                            break;
                                        }
                                        break;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.TextArea:
                            // Unlike the other text types, the text area is an HtmlTextArea whose
                            // Value is set. A Label with this ID would make the cast throw.
                            HtmlTextArea txtTextArea = (HtmlTextArea)this.pnlSurfaceView.FindControl("lblv" + strSurfaceId + _field.surfaceFieldName);
                            if (txtTextArea != null)
                            {
                                txtTextArea.Value = "";
                                foreach (oSurfaceFieldData _fData in arrSurfaceFieldData)
                                {
                                    if (_field.recId == _fData.surfaceFieldID)
                                    {
                                        txtTextArea.Value = _fData.surfaceFieldValueChar;
                                        break;
                                    }
                                }
                            }

                            break;
                        case pNums.FieldType.Label:
                            Label lblLabel = (Label)this.pnlSurfaceView.FindControl("lblv" + strSurfaceId + _field.surfaceFieldName);
                            if (lblLabel != null)
                            {
                                lblLabel.Text = "";
                                // Lookup calculation: the value of the field named by actionSource
                                // on this same item is read as a decimal and handed to
                                // CalculateLookup, whose result becomes the label text.
                                if (_field.actionType == (int)pNums.SurfaceActionOption.Calculations && _field.action == oSurfActionLookup.recId)
                                {
                                    decimal decActionValue = 0.0M;
                                    bool isNumeric = false;
                                    foreach (oSurfaceField sourceField in arrSurfaceFields)
                                    {
                                        if (sourceField.recId == _field.actionSource)
                                        {
                                            foreach (oSurfaceFieldData sourceFieldData in arrSurfaceFieldData)
                                            {
                                                if (sourceField.recId == sourceFieldData.surfaceFieldID)
                                                {
                                                    // Whole-number sources go through a string
                                                    // round-trip, decimal sources are taken directly,
                                                    // and any other type is parsed from its text. Text
                                                    // that does not parse leaves isNumeric false.
                                                    if (sourceField.surfaceFieldTypeId == (int)pNums.FieldType.Numeric) { isNumeric = decimal.TryParse(sourceFieldData.surfaceFieldValueNum.ToString(), out decActionValue); }
                                                    else if (sourceField.surfaceFieldTypeId == (int)pNums.FieldType.Decimal) { isNumeric = true; decActionValue = sourceFieldData.surfaceFieldValueDecimal; }
                                                    else { isNumeric = decimal.TryParse(sourceFieldData.surfaceFieldValueChar, out decActionValue); }
                                                    break;
                                                }
                                            }
                                            // Only the first field whose recId equals actionSource
                                            // is used, and only its first value row.
                                            break;
                                        }
                                    }
                                    // When the source field is missing, has no value, or its text
                                    // is not numeric, the label stays empty.
                                    if (isNumeric) { lblLabel.Text = CalculateLookup(_field, decActionValue); }
                                }
                                else if (_field.actionType == (int)pNums.SurfaceActionOption.AggregateOn && _field.action == oSurfActionSum.recId)
                                {
                                    int childSurfaceId = 0;
                                    if (int.TryParse(_field.actionValue, out childSurfaceId))
                                    {
                                        // Same child-surface Sum as the Decimal case: actionValue
                                        // must parse as the child surface id, and actionSource
                                        // names the child field to total.
                                        decimal totalValue = xData.GetSurfaceAggregationSum(childSurfaceId, _field.actionSource, _surfaceItem.recId);
                                        lblLabel.Text = utils.returnFormattedDecimal(totalValue.ToString());
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData _fData in arrSurfaceFieldData)
                                    {
                                        if (_field.recId == _fData.surfaceFieldID)
                                        {
                                            // A Divide calculation keeps its result as text, which
                                            // is shown HTML-encoded. Every other label shows its
                                            // stored decimal through the shared formatter.
                                            if (_field.actionType == (int)pNums.SurfaceActionOption.Calculations && _field.action == oSurfActionDivide.recId)
                                            {
                                                lblLabel.Text = HttpUtility.HtmlEncode(_fData.surfaceFieldValueChar);
                                            }
                                            else { lblLabel.Text = utils.returnFormattedDecimal(Convert.ToString(_fData.surfaceFieldValueDecimal)); }
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.MultiSelect:
                            Label lblMultiSelect = (Label)this.pnlSurfaceView.FindControl("lblv" + strSurfaceId + _field.surfaceFieldName);
                            if (lblMultiSelect != null)
                            {
                                lblMultiSelect.Text = "";
                                foreach (oSurfaceFieldData _fData in arrSurfaceFieldData)
                                {
                                    // Value rows with empty text are skipped. There is no break,
                                    // so if several non-empty rows match, the last one sets the
                                    // label.
                                    if (_field.recId == _fData.surfaceFieldID && _fData.surfaceFieldValueChar.ToString() != "")
                                    {
                                        string strLookup = "";
                                        // Entries are separated by "~|~", and an entry may carry a
                                        // "~R~" suffix that is cut off before lookup. For example
                                        // "5~R~x~|~8" resolves the ids "5" and "8".
                                        foreach (string strField in _fData.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None))
                                        {
                                            string currVal = "";
                                            if (strField.IndexOf("~R~") >= 0) { currVal = strField.Substring(0, strField.IndexOf("~R~")); } else { currVal = strField; }
                                            foreach (oSurfaceLookup _lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", currVal))
                                            {
                                                // Each id adds only its first lookup display. The
                                                // first display starts the text and later ones are
                                                // appended after ", ". An id with no lookup row adds
                                                // nothing.
                                                if (strLookup == "") { strLookup = _lookup.display; break; } else { strLookup += ", " + _lookup.display; break; }
                                            }
                                        }
                                        lblMultiSelect.Text = strLookup;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Image:
                            HtmlGenericControl imageDiv = (HtmlGenericControl)this.pnlSurfaceView.FindControl("v" + strSurfaceId + _field.surfaceFieldName + "Div");
                            if (imageDiv != null)
                            {
                                // The placeholder image is used unless the first matching row has
                                // a file name. In that case the file is served from the surface
                                // upload folder.
                                string strImageVal = "/images/placeholder.png";
                                foreach (oSurfaceFieldData _fData in arrSurfaceFieldData)
                                {
                                    if (_field.recId == _fData.surfaceFieldID)
                                    {
                                        if (_fData.surfaceFieldValueChar != "")
                                        {
                                            strImageVal = "/upload/surface/" + _fData.surfaceFieldValueChar;
                                        }
                                        else { strImageVal = "/images/placeholder.png"; }
                                        break;
                                    }
                                }

                                // The image is shown as the div's CSS background rather than
                                // through an img element, so the div's own styling decides its
                                // size.
                                imageDiv.Style.Add("background-image", "url(" + strImageVal + ")");
                            }
                                break;
                        case pNums.FieldType.BodyMap:
                            string controlType = string.Empty;
                            string controlDisplayName = string.Empty;
                            string controlId = String.Empty;

                            // controlledValue holds a module recId. The module's name decides how
                            // the value is rendered, and its objectName plus the field name form
                            // the ID of the control to reload. If no module matches, all three
                            // stay empty.
                            foreach (oModule mod in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", _field.controlledValue)) { controlType = mod.module; controlDisplayName = mod.control; controlId = mod.objectName + _field.surfaceFieldName; }
                            oSurfaceFieldData _dynControlFieldData = new oSurfaceFieldData();
                            if (arrSurfaceFieldData != null && arrSurfaceFieldData.Count > 0)
                            {
                                // Only rows for this field are kept. If several match, the last
                                // one is handed to the control.
                                ArrayList filteredResults = new ArrayList(arrSurfaceFieldData.Cast<oSurfaceFieldData>().Where(item => item.surfaceFieldID == _field.recId).ToList());
                                foreach (oSurfaceFieldData _fData in filteredResults)
                                {
                                    if (_field.recId == _fData.surfaceFieldID) _dynControlFieldData = _fData;
                                }
                            }

                            // No stored row was found, so a blank row is tied to this field, item
                            // and surface, which lets the control still render and save against
                            // the right record.
                            if (_dynControlFieldData.surfaceFieldID == 0) {
                                _dynControlFieldData.surfaceFieldID = _field.recId;
                                _dynControlFieldData.surfaceItemId = _surfaceItem.recId;
                                _dynControlFieldData.surfaceId = _surfaceItem.surfaceId;
                            }

                            if (controlType == "BodyMap")
                            {
                                string strValue = _dynControlFieldData.surfaceFieldValueChar;                                
                                // The saved text is JavaScript-string-encoded before it is placed
                                // inside the quoted argument. ScriptManager keeps only one startup
                                // script per type and key, so only one "SetupBodyParts" call is
                                // registered per request.
                                ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "SetupBodyParts", "SetupBodyParts('"+ HttpUtility.JavaScriptStringEncode(strValue) +"','1','1');", true);
                            }
                            else { 
                                // The control is searched from the whole user control, not from
                                // pnlSurfaceView. It is typed dynamic, so ReloadControl is bound
                                // at run time, and a control without that method throws into the
                                // catch below.
                                dynamic pageControlSwap = this.FindControl(controlId + "View");

                                if (pageControlSwap != null)
                                {
                                    pageControlSwap.ReloadControl(_dynControlFieldData, _field.alternateView, true);
                                }
                            }
                            break;
                        case pNums.FieldType.Button:
                            Button btnLabel = (Button)this.pnlSurfaceView.FindControl("btnv" + strSurfaceId + _field.surfaceFieldName);
                            if (btnLabel != null)
                            {
                                // Only the button for "PatientProfile_PatientStatus" is handled
                                // here. It reflects the most recent visit log of the app item, so
                                // with no visit log the button is left unchanged.
                                if (_field.surfaceFieldName == "PatientProfile_PatientStatus")
                                {
                                    // Logs are sorted newest sign-in first, and the loop stops
                                    // after the first one, so only the latest visit decides the
                                    // status.
                                    foreach (oMedicalPatientVisitLog _visitLog in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", SurfaceAppItemId.ToString(), "signInDate DESC"))
                                    {
                                        // A sign-out year of 1900 or earlier means the visit has
                                        // not been signed out, so the status is In Progress with
                                        // the success style. Otherwise it is Pending with the
                                        // warning style, and the other two colour classes are
                                        // removed so only one remains.
                                        if (_visitLog.signOutDate.Year <= 1900)
                                        {
                                            btnLabel.Text = "Status: In Progress";
                                            btnLabel.AddCssClass("btn-success");
                                            btnLabel.RemoveCssClass("btn-warning");
                                            btnLabel.RemoveCssClass("btn-danger");
                                        }
                                        else
                                        {
                                            btnLabel.Text = "Status: Pending";
                                            btnLabel.AddCssClass("btn-warning");
                                            btnLabel.RemoveCssClass("btn-success");
                                            btnLabel.RemoveCssClass("btn-danger");
                                        }
                                        break;
                                    }
                                }
                            }
                            break;
                    } //end select case
                }
            } //end foreach loop

            // Attachments and notes for the item are bound only after every field has been
            // handled, and only when no exception occurred before this point.
            BindSurfaceAttachments(_surfaceItem.recId, true);
            BindSurfaceNotes(_surfaceItem.recId, true);
        }
        catch (Exception exc)//anything that causes an error gets sent to our error log
        {
            // The error log records the method name and the session user.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, exc, Session["user"], true);
            // Passing false to Redirect does not end the current response at once, so no
            // ThreadAbortException is raised and the rest of the page lifecycle still runs.
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
