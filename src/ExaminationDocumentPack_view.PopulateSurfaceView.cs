/*
 * Fills a read-only view panel with one stored surface item: it loads the surface's active fields
 * in sequence order and all stored values for the item, then writes each value into the control
 * whose ID is built from the field name. Access checks come first. The edit button and each group
 * or section container are shown only to users whose level (or, for candidates, whose mimicked
 * level) reaches the required threshold. A switch on each field's type then picks how the value is
 * read, looked up, aggregated or formatted. Attachments and notes are bound last, and any
 * exception is logged before the page is redirected to the error page.
 */
using framework_business;
using framework_library;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class controls_surface_custom_ExaminationDocumentPack_view : ISurfaceBase
{
    /// <summary>
    /// Renders every active field of the given surface item into pnlSurfaceView. Pass isChild as
    /// true when the item belongs to a nested surface: control IDs are then prefixed with the
    /// surface id so they do not clash with the parent's controls.
    /// </summary>
    private void PopulateSurfaceView(oSurfaceItem _surfaceItem, bool isChild = false)
    {
        try
        {
            // Child surfaces prefix control IDs with their surface id. For surfaceId 42 and field
            // "Name" the label is "lblv42Name"; for a top-level surface it is "lblvName".
            string divNamePrefix = ""; if (isChild) divNamePrefix = _surfaceItem.surfaceId.ToString();
            // Criteria are passed as comma-joined column and value lists. Here that means
            // surfaceId = the item's surface and isActive = 1, ordered by sequence, so fields are
            // handled in display order.
            DataTable fieldTable = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence", "pal_");
            // Holds every stored value of this one item across all of its fields. Each field case
            // below scans this list for entries whose surfaceFieldID matches the field's recId.
            ArrayList arrSurfaceFieldData = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId");
            ArrayList fieldlist = utils.ConvertDataTableToListParallel(fieldTable, typeof(oSurfaceField));
            // The edit button carries the item id, so its command handler knows which item to
            // open.
            btnEdit.CommandArgument = _surfaceItem.recId.ToString();

            oUser currentUser = new oUser();
            // currentUser keeps a freshly constructed oUser unless a "user" session entry passes
            // verifySession.
            if (utils.verifySession("user")) currentUser = (oUser)Session["user"];
            // Non-candidates are checked by their own userType, and candidates by mimicUserType.
            // With editAccessType 3, a userType 4 staff user sees the button, while a candidate
            // with mimicUserType 2 does not.
            btnEdit.Visible = (currentUser.userType >= MainGridOptions.editAccessType && currentUser.userType != (int)enumUserSecurityLevel.CANDIDATE) || (currentUser.mimicUserType >= MainGridOptions.editAccessType && currentUser.userType == (int)enumUserSecurityLevel.CANDIDATE);

            // Each action stays a freshly constructed object unless a matching row is found below.
            // Its recId is compared later against field.action to decide which special rendering
            // path a field takes.
            oSurfaceAction divideAction = new oSurfaceAction(); oSurfaceAction lookupAction = new oSurfaceAction(); oSurfaceAction sumAction = new oSurfaceAction();
            // Loads every surface action and keeps the Divide and Lookup calculation actions and
            // the Sum aggregation action. If several rows share a name, the last one read wins.
            foreach (oSurfaceAction action in xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_"))
            {
                if (action.actionType == (int)pNums.ActionType.Calculation)
                {
                    if (action.action == "Divide") divideAction = action;
                    else if (action.action == "Lookup") lookupAction = action;
                }
                else if (action.actionType == (int)pNums.ActionType.Aggregation)
                {
                    if (action.action == "Sum") sumAction = action;
                }
            }

            foreach (oSurfaceField field in fieldlist)
            {
                // Group and Section fields are containers, so only their visibility is set here,
                // using the same level rule as the edit button but with the field's accessLevel.
                if (field.surfaceFieldTypeId == (int)pNums.FieldType.Group || field.surfaceFieldTypeId == (int)pNums.FieldType.Section)
                {
                    // Containers use the "divv" prefix, unlike value labels, which use "lblv".
                    Control plc = pnlSurfaceView.FindControl("divv" + divNamePrefix + field.surfaceFieldName);
                    if (plc != null)
                        plc.Visible = ((currentUser.userType >= field.accessLevel && currentUser.userType != (int)enumUserSecurityLevel.CANDIDATE) || (currentUser.mimicUserType >= field.accessLevel && currentUser.userType == (int)enumUserSecurityLevel.CANDIDATE));
                }

                if (field.surfaceFieldTypeId != (int)pNums.FieldType.Group || field.surfaceFieldTypeId != (int)pNums.FieldType.Section)
                {
                    // Converts the stored integer type id to the FieldType enum. A value with no
                    // matching case falls through the switch, so nothing is written for it.
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                    {
                        // A case-study label shows a caption in the "Label" control and a value in
                        // the "Value" control. The source is chosen by relationalSurface: "user",
                        // "date", or otherwise a linked field on another surface.
                        case pNums.FieldType.CaseStudyLabel:
                            string strForm = string.Empty;
                            string fieldValue = string.Empty;
                            bool useCustomBgImage = false;
                            // For "user", the value shown is the display name of the last updater,
                            // or of the creator when updatedBy is not above 0. The caption is this
                            // field's own display text.
                            if (field.relationalSurface == "user")
                                foreach (ovUserShared _user in xData.GetTypedByCriteriaSpecific("recId", typeof(ovUserShared), "recId", (_surfaceItem.updatedBy > 0 ? _surfaceItem.updatedBy : _surfaceItem.createdBy).ToString()))
                                {
                                    strForm = field.surfaceFieldDisplay;
                                    fieldValue = _user.userDisplay;
                                }
                            else if (field.relationalSurface == "date")
                            {
                                strForm = field.surfaceFieldDisplay;
                                // Dates on or before 1900-01-01 count as unset, so the creation
                                // date is shown instead. "{0:g}" is the general short
                                // date-and-time pattern of the current culture.
                                fieldValue = string.Format("{0:g}", _surfaceItem.dateUpdated > new DateTime(1900, 1, 1) ? _surfaceItem.dateUpdated : _surfaceItem.dateCreated);
                            }
                            else
                            {
                                // Here relationalSurface is used as a surface id and
                                // relationalFields as a field recId, joined with a comma to match
                                // the two criteria columns. The caption comes from that linked
                                // field.
                                foreach (oSurfaceField caseStudyLinkedField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,recId", field.relationalSurface + "," + field.relationalFields))
                                {
                                    strForm = caseStudyLinkedField.surfaceFieldDisplay;
                                    // Reads the linked field's value stored against this same item
                                    // id. Each match overwrites fieldValue, so the last row read
                                    // is shown.
                                    foreach (oSurfaceFieldData caseStudyLinkedLabelFieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", field.relationalSurface + "," + field.relationalFields + "," + _surfaceItem.recId))
                                    {
                                        // The linked field's own type decides which typed value
                                        // column is read and how it is turned into text.
                                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), caseStudyLinkedField.surfaceFieldTypeId))
                                        {
                                            case pNums.FieldType.Text:
                                            case pNums.FieldType.TextArea:
                                            case pNums.FieldType.RadioButtons:
                                                // Free-text values are HTML-encoded before they go
                                                // into the label.
                                                fieldValue = HttpUtility.HtmlEncode(caseStudyLinkedLabelFieldData.surfaceFieldValueChar);
                                                break;
                                            case pNums.FieldType.Number:
                                                fieldValue = caseStudyLinkedLabelFieldData.surfaceFieldValueNum.ToString();
                                                break;
                                            case pNums.FieldType.Decimal:
                                                fieldValue = caseStudyLinkedLabelFieldData.surfaceFieldValueDecimal.ToString();
                                                break;
                                            case pNums.FieldType.Date:
                                                fieldValue = caseStudyLinkedLabelFieldData.surfaceFieldValueDate.ToShortDateString();
                                                break;
                                            case pNums.FieldType.Image:
                                                // Image values do not go in a label. They become the
                                                // background of the "v…Div" element, using the same
                                                // ID scheme as the Image case further down.
                                                HtmlGenericControl linkedDivImage = (HtmlGenericControl)pnlSurfaceView.FindControl("v" + divNamePrefix + field.surfaceFieldName + "Div");
                                                if (linkedDivImage != null)
                                                {
                                                    string linkedImagePath = "/upload/surface/" + caseStudyLinkedLabelFieldData.surfaceFieldValueChar;
                                                    linkedDivImage.Style.Add("background-image", "url(" + linkedImagePath + ")");
                                                }
                                                // Set even when the div is not found, so the value
                                                // label is then left untouched.
                                                useCustomBgImage = true;
                                                break;
                                            case pNums.FieldType.LookupTableDropdown:
                                                // Cleared first, so a lookup id with no matching row
                                                // gives an empty value instead of an earlier one.
                                                fieldValue = "";
                                                foreach (oSurfaceLookup _lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", caseStudyLinkedLabelFieldData.surfaceFieldLookupID.ToString()))
                                                { fieldValue = _lookup.display; break; }
                                                break;
                                        }
                                    }
                                }
                            }

                            // The caption label is set even when it is still empty, so a field
                            // with no matched source shows a blank caption.
                            Label lblHeaderCaseStud = (Label)pnlSurfaceView.FindControl("lblv" + divNamePrefix + field.surfaceFieldName + "Label");
                            if (lblHeaderCaseStud != null) lblHeaderCaseStud.Text = strForm;

                            // When an image background was used, the value label is skipped.
                            if (!useCustomBgImage)
                            {
                                Label lblValueCaseStud = (Label)pnlSurfaceView.FindControl("lblv" + divNamePrefix + field.surfaceFieldName + "Value");
                                if (lblValueCaseStud != null) lblValueCaseStud.Text = fieldValue;
                            }
                            break;


                        case pNums.FieldType.Text:
                            Label lblText = (Label)pnlSurfaceView.FindControl("lblv" + divNamePrefix + field.surfaceFieldName);
                            if (lblText != null)
                            {
                                // Cleared first so the label is blank when the item has no stored
                                // value for this field. The first matching value is taken,
                                // HTML-encoded.
                                lblText.Text = "";

                                foreach (oSurfaceFieldData data in arrSurfaceFieldData)
                                {
                                    if (field.recId == data.surfaceFieldID)
                                    {
                                        lblText.Text = HttpUtility.HtmlEncode(data.surfaceFieldValueChar);
                                        break;
                                    }
                                }
                            }
                            break;

                        case pNums.FieldType.Number:
                            Label lblNumber = (Label)pnlSurfaceView.FindControl("lblv" + divNamePrefix + field.surfaceFieldName);
                            if (lblNumber != null)
                            {
                                lblNumber.Text = "";
                                // When the field is linked to the Sum aggregation, actionValue
                                // must parse as the id of the surface to total. If it does not
                                // parse, the label stays blank. actionSource and this item's id
                                // are passed to the sum query.
                                if (field.actionType == (int)pNums.ActionType.Aggregation && field.action == sumAction.recId)
                                {
                                    int surfaceID = 0;
                                    if (int.TryParse(field.actionValue, out surfaceID))
                                    {
                                        decimal total = xData.GetSurfaceAggregationSum(surfaceID, field.actionSource, _surfaceItem.recId);
                                        // The total is rounded down for whole-number display. For
                                        // example, 12.7 shows as "12" and -2.5 as "-3".
                                        lblNumber.Text = Math.Floor(total).ToString();
                                    }
                                }
                                else
                                {

                                    foreach (oSurfaceFieldData data in arrSurfaceFieldData)
                                    {
                                        if (field.recId == data.surfaceFieldID)
                                        {
                                            // Without aggregation, the first stored integer value
                                            // for the field is shown.
                                            lblNumber.Text = data.surfaceFieldValueNum.ToString();
                                            break;
                                        }
                                    }
                                }
                            }
                            break;

                        case pNums.FieldType.Decimal:
                            Label lblDecimal = (Label)pnlSurfaceView.FindControl("lblv" + divNamePrefix + field.surfaceFieldName);
                            if (lblDecimal != null)
                            {
                                lblDecimal.Text = "";
                                // Same Sum rule as the Number case, but the total keeps its
                                // decimals and goes through the shared decimal formatter.
                                if (field.actionType == (int)pNums.ActionType.Aggregation && field.action == sumAction.recId)
                                {
                                    int surfaceID = 0;
                                    if (int.TryParse(field.actionValue, out surfaceID))
                                    {
                                        decimal total = xData.GetSurfaceAggregationSum(surfaceID, field.actionSource, _surfaceItem.recId);
                                        lblDecimal.Text = utils.returnFormattedDecimal(total.ToString(), false);
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData data in arrSurfaceFieldData)
                                    {
                                        if (field.recId == data.surfaceFieldID)
                                        {
                                            lblDecimal.Text = utils.returnFormattedDecimal(Convert.ToString(data.surfaceFieldValueDecimal), false);
                                            break;
                                        }
                                    }
                                }
                            }
                            break;

                        case pNums.FieldType.LookupTableDropdown:
                            Label lblLookupTableDropdown = (Label)pnlSurfaceView.FindControl("lblv" + divNamePrefix + field.surfaceFieldName);
                            if (lblLookupTableDropdown != null)
                            {
                                lblLookupTableDropdown.Text = "";
                                foreach (oSurfaceFieldData data in arrSurfaceFieldData)
                                {
                                    if (field.recId == data.surfaceFieldID)
                                    {
                                        // When relationalObject is set to anything other than "0",
                                        // the text stored with the value is shown as is,
                                        // HTML-encoded. Otherwise surfaceFieldLookupID is resolved
                                        // to the display of the first matching lookup row.
                                        if (field.relationalObject.Length > 0 && field.relationalObject != "0")
                                            lblLookupTableDropdown.Text = HttpUtility.HtmlEncode(data.surfaceFieldValueChar);
                                        else
                                            foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", data.surfaceFieldLookupID.ToString()))
                                            { lblLookupTableDropdown.Text = lookup.display; break; }
                                        break;
                                    }
                                }
                            }
                            break;

                        case pNums.FieldType.LookupTableRadioButtons:
                            Label lblLookupTableRadioButtons = (Label)pnlSurfaceView.FindControl("lblv" + divNamePrefix + field.surfaceFieldName);
                            if (lblLookupTableRadioButtons != null)
                            {
                                lblLookupTableRadioButtons.Text = "";
                                foreach (oSurfaceFieldData data in arrSurfaceFieldData)
                                {
                                    if (field.recId == data.surfaceFieldID)
                                    {
                                        // Several choices are stored as comma-separated lookup
                                        // ids. For example, "4,9" shows as "display of 4, display
                                        // of 9". An id with no lookup row adds nothing.
                                        foreach (string ddValue in data.surfaceFieldValueChar.ToString().Split(','))
                                        {
                                            foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", ddValue))
                                            {
                                                if (lblLookupTableRadioButtons.Text != "") lblLookupTableRadioButtons.Text += ", ";
                                                // With alternateView on, a lookup's customCode is
                                                // shown in place of its display, but only when that
                                                // code is not empty.
                                                if (field.alternateView && lookup.customCode != "")
                                                    lblLookupTableRadioButtons.Text += lookup.customCode;
                                                else
                                                    lblLookupTableRadioButtons.Text += lookup.display;
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                            break;

                        case pNums.FieldType.Date:
                            Label lblDate = (Label)pnlSurfaceView.FindControl("lblv" + divNamePrefix + field.surfaceFieldName);
                            if (lblDate != null)
                            {
                                lblDate.Text = "";
                                foreach (oSurfaceFieldData data in arrSurfaceFieldData)
                                {
                                    if (field.recId == data.surfaceFieldID)
                                    {
                                        // Date fields default to day/month/year. MonthYear shows
                                        // the full month name and year, and Year shows the year
                                        // only.
                                        string format = "dd/MM/yyyy";
                                        if (field.surfaceDateTypeId == pNums.SurfaceDateType.MonthYear) format = "MMMM yyyy";
                                        else if (field.surfaceDateTypeId == pNums.SurfaceDateType.Year) format = "yyyy";

                                        // These fallbacks apply only when a stored entry exists
                                        // for the field. They are replaced below when the stored
                                        // date's year is after 1901. If there is no entry at all,
                                        // the label stays blank.
                                        if (field.defaultToCurrent) lblDate.Text = DateTime.Now.ToString(format);
                                        else if (field.defaultValue != "") lblDate.Text = field.defaultValue;
                                        else lblDate.Text = "";

                                        // A stored year of 1901 or earlier is treated as empty, so
                                        // the current-date default or defaultValue stays visible.
                                        if (data.surfaceFieldValueDate.Year > 1901) { lblDate.Text = data.surfaceFieldValueDate.ToString(format); break; }
                                        else break;
                                    }
                                }
                            }
                            break;

                        case pNums.FieldType.CheckBox:
                            Label lblCheckBox = (Label)pnlSurfaceView.FindControl("lblv" + divNamePrefix + field.surfaceFieldName);
                            if (lblCheckBox != null)
                            {
                                // Shows "No" unless the first matching stored entry has a true
                                // value.
                                lblCheckBox.Text = "No";
                                foreach (oSurfaceFieldData data in arrSurfaceFieldData)
                                {
                                    if (field.recId == data.surfaceFieldID)
                                    {
                                        if (data.surfaceFieldValueBool) { lblCheckBox.Text = "Yes"; break; }
                                        else break;
                                    }
                                }
                            }
                            break;

                        case pNums.FieldType.Repeater:
                            // Repeater fields need both their container div and a grid panel. The
                            // panel ID uses the fixed "v0_" form, without the child prefix.
                            HtmlGenericControl repeaterDiv = (HtmlGenericControl)pnlSurfaceView.FindControl("divv" + divNamePrefix + field.surfaceFieldName);
                            Panel subview = (Panel)pnlSurfaceView.FindControl("pnlSurfaceGrid_v0_" + field.surfaceFieldName);
                            if (repeaterDiv != null && subview != null)
                            {
                                DataTable dtRepeater = new DataTable();
                                int tSurfaceId = 0; bool isPublishedSurface = false;
                                // For repeaters, relationalSurface holds the child surface's name.
                                // The first surface with that name gives the id and the published
                                // flag.
                                foreach (oSurface tSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", field.relationalSurface))
                                {
                                    tSurfaceId = tSurface.recId; isPublishedSurface = tSurface.isPublished;
                                    break;
                                }

                                // Child rows are loaded only for a saved parent item, since they
                                // are found by the parent's recId.
                                if (tSurfaceId > 0 && _surfaceItem.recId > 0)
                                {
                                    int rowLimit = 0;
                                    // relationalValues holds the row limit. A value that does not
                                    // parse leaves rowLimit at 0, which is passed on to the
                                    // queries below.
                                    Int32.TryParse(field.relationalValues, out rowLimit);

                                    if (field.isControlled)
                                    {
                                        #region controlled event
                                        // Controlled repeaters read summarised child data from a
                                        // stored procedure. Its three named parameters are the
                                        // child surface id, the parent item id and the row limit.
                                        List<oDynamicParam> @params = new List<oDynamicParam>();
                                        oDynamicParam param1 = new oDynamicParam();
                                        param1.paramDisplayName = "SurfaceID";
                                        param1.paramObject = tSurfaceId;
                                        @params.Add(param1);
                                        oDynamicParam param2 = new oDynamicParam();
                                        param2.paramDisplayName = "ParentSurfaceItemId";
                                        param2.paramObject = _surfaceItem.recId;
                                        @params.Add(param2);
                                        oDynamicParam param3 = new oDynamicParam();
                                        param3.paramDisplayName = "RowLimit";
                                        param3.paramObject = rowLimit;
                                        @params.Add(param3);
                                        dtRepeater = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceDataSummarized", @params, "pal_");
                                        #endregion
                                    }
                                    else
                                    {
                                        #region de-controlled event
                                        // Published child surfaces are queried with the current
                                        // user's id, and unpublished ones without it.
                                        if (isPublishedSurface)
                                            dtRepeater = xData.GetChildPublishedSurfaceData(tSurfaceId, _surfaceItem.recId, currentUser.recId, rowLimit);
                                        else
                                            dtRepeater = xData.GetChildSurfaceQueryData(tSurfaceId, _surfaceItem.recId, rowLimit);

                                        // With defaultToCurrent on, the table is reloaded only
                                        // when the first query returned no rows. The reload uses
                                        // parent id 0 and row limit 0.
                                        if ((dtRepeater.Rows.Count == 0 && field.defaultToCurrent) || (SurfaceAppItemId == 0 && field.defaultToCurrent && dtRepeater.Rows.Count > 0))
                                        {
                                            if (dtRepeater.Rows.Count == 0)
                                                if (isPublishedSurface)
                                                    dtRepeater = xData.GetChildPublishedSurfaceData(tSurfaceId, 0, currentUser.recId, 0);
                                                else
                                                    dtRepeater = xData.GetChildSurfaceQueryData(tSurfaceId, 0, 0);
                                        }
                                        #endregion
                                    }

                                    // Only Repeaters placed directly in the grid panel are bound.
                                    // SetAggregates runs with the table and child surface id
                                    // before each bind.
                                    foreach (Control child in subview.Controls)
                                    {
                                        if (child.GetType() == typeof(Repeater))
                                        {
                                            Repeater rpt = (Repeater)child;
                                            SetAggregates(dtRepeater, tSurfaceId);
                                            rpt.DataSource = dtRepeater;
                                            rpt.DataBind();
                                        }
                                    }
                                }
                            }
                            break;

                        case pNums.FieldType.DropDown:
                            Label lblDropDown = (Label)pnlSurfaceView.FindControl("lblv" + divNamePrefix + field.surfaceFieldName);
                            if (lblDropDown != null)
                            {
                                lblDropDown.Text = "";
                                foreach (oSurfaceFieldData data in arrSurfaceFieldData)
                                {
                                    if (field.recId == data.surfaceFieldID)
                                    {
                                        // A plain dropdown always resolves its stored lookup id to
                                        // the first matching lookup row's display. It has no
                                        // relationalObject branch.
                                        foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", data.surfaceFieldLookupID.ToString()))
                                        { lblDropDown.Text = lookup.display; break; }
                                        break;
                                    }
                                }
                            }
                            break;

                        case pNums.FieldType.TextArea:
                            // Text areas are HtmlTextArea controls even though they use the "lblv"
                            // prefix, so their Value is set with the raw stored text.
                            HtmlTextArea lblTextArea = (HtmlTextArea)pnlSurfaceView.FindControl("lblv" + divNamePrefix + field.surfaceFieldName);
                            if (lblTextArea != null)
                            {
                                lblTextArea.Value = "";
                                foreach (oSurfaceFieldData data in arrSurfaceFieldData)
                                {
                                    if (field.recId == data.surfaceFieldID)
                                    {
                                        lblTextArea.Value = data.surfaceFieldValueChar;
                                        break;
                                    }
                                }
                            }
                            break;

                        case pNums.FieldType.ReadOnlyText:
                            Label lblReadOnlyText = (Label)pnlSurfaceView.FindControl("lblv" + divNamePrefix + field.surfaceFieldName);

                            if (lblReadOnlyText != null)
                            {
                                lblReadOnlyText.Text = "";
                                // The Lookup path is chosen by the field's own actionType and by
                                // its action matching the Lookup action's recId. It looks up the
                                // source field named by actionSource among this surface's fields,
                                // then finds that field's value on this item.
                                if (field.actionType == (int)pNums.ActionType.MathmaticalSymbol && field.action == lookupAction.recId)
                                {
                                    decimal lookupVal; lookupVal = 0; bool numericResult = false;
                                    foreach (oSurfaceField tField in fieldlist)
                                    {
                                        if (tField.recId == field.actionSource)
                                        {
                                            foreach (oSurfaceFieldData data in arrSurfaceFieldData)
                                            {
                                                if (tField.recId == data.surfaceFieldID)
                                                {
                                                    // Reads a numeric value according to the source
                                                    // field's type: integer via its string form, decimal
                                                    // directly, anything else by parsing the stored text
                                                    // in the current culture.
                                                    if (tField.surfaceFieldTypeId == (int)pNums.FieldType.Number)
                                                    {
                                                        numericResult = decimal.TryParse(data.surfaceFieldValueNum.ToString(), out lookupVal);
                                                        break;
                                                    }
                                                    else if (tField.surfaceFieldTypeId == (int)pNums.FieldType.Decimal)
                                                    {
                                                        numericResult = true;
                                                        lookupVal = data.surfaceFieldValueDecimal;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        numericResult = decimal.TryParse(data.surfaceFieldValueChar, out lookupVal);
                                                        break;
                                                    }
                                                }
                                            }
                                            break;
                                        }
                                    }

                                    // CalculateLookup runs only when a number was obtained. A
                                    // missing or non-numeric source leaves the label blank.
                                    if (numericResult)
                                        lblReadOnlyText.Text = CalculateLookup(field, lookupVal);
                                }
                                else if (field.actionType == (int)pNums.ActionType.Aggregation && field.action == sumAction.recId)
                                {
                                    int surfaceID = 0;
                                    // Same Sum aggregation rule as the Number and Decimal cases,
                                    // shown through the decimal formatter.
                                    if (int.TryParse(field.actionValue, out surfaceID))
                                    {
                                        decimal total = xData.GetSurfaceAggregationSum(surfaceID, field.actionSource, _surfaceItem.recId);
                                        lblReadOnlyText.Text = utils.returnFormattedDecimal(total.ToString(), false);
                                    }
                                }
                                else
                                {
                                    foreach (oSurfaceFieldData data in arrSurfaceFieldData)
                                    {
                                        if (field.recId == data.surfaceFieldID)
                                        {
                                            // Fields tied to the Divide action show their stored
                                            // text, HTML-encoded. Other read-only fields show the
                                            // stored decimal, formatted.
                                            if (field.actionType == (int)pNums.ActionType.MathmaticalSymbol && field.action == divideAction.recId)
                                                lblReadOnlyText.Text = HttpUtility.HtmlEncode(data.surfaceFieldValueChar);
                                            else
                                                lblReadOnlyText.Text = utils.returnFormattedDecimal(Convert.ToString(data.surfaceFieldValueDecimal), false);
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.TextGrid:
                            Label lblTextGrid = (Label)pnlSurfaceView.FindControl("lblv" + divNamePrefix + field.surfaceFieldName);
                            if (lblTextGrid != null)
                            {
                                lblTextGrid.Text = "";
                                foreach (oSurfaceFieldData data in arrSurfaceFieldData)
                                {
                                    // Only non-empty stored values are read. Each matching entry
                                    // overwrites the label, so the last one read is shown.
                                    if (field.recId == data.surfaceFieldID && data.surfaceFieldValueChar.ToString() != "")
                                    {
                                        string gridvalue = "";
                                        // Rows are separated by "~|~". Within a row, the lookup id
                                        // is the part before "~R~". For example, "12~R~x~|~15"
                                        // resolves lookups 12 and 15 and shows "display12,
                                        // display15".
                                        foreach (string gridRow in data.surfaceFieldValueChar.Split(new string[] { "~|~"}, StringSplitOptions.None))
                                        {
                                            string gridlookup = "";
                                            if (gridRow.IndexOf("~R~") >= 0) gridlookup = gridRow.Substring(0, gridRow.IndexOf("~R~"));
                                            else gridlookup = gridRow;

                                            foreach (oSurfaceLookup lkp in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", gridlookup))
                                            {
                                                if (gridvalue == "") { gridvalue = lkp.display; break; }
                                                else
                                                {
                                                    gridvalue = gridvalue + ", " + lkp.display; break;
                                                }
                                            }
                                        }

                                        lblTextGrid.Text = gridvalue;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Image:
                            HtmlGenericControl divImage = (HtmlGenericControl)pnlSurfaceView.FindControl("v" + divNamePrefix + field.surfaceFieldName + "Div");
                            if (divImage != null)
                            {
                                // Shows a placeholder until a non-empty stored file name is found.
                                // That name is then served from the surface upload folder.
                                string imagePath = "/images/placeholder.png";

                                foreach (oSurfaceFieldData data in arrSurfaceFieldData)
                                {
                                    if (field.recId == data.surfaceFieldID)
                                    {
                                        if (data.surfaceFieldValueChar != "")
                                        {
                                            imagePath = "/upload/surface/" + data.surfaceFieldValueChar;
                                            break;
                                        }
                                        else break;
                                    }
                                }

                                divImage.Style.Add("background-image", "url(" + imagePath + ")");
                            }
                            break;
                        case pNums.FieldType.BodyMap:
                            string controlType = string.Empty;
                            string thecontrol = string.Empty;

                            // controlledValue is a module id. The last matching module sets the
                            // control type and the child control's base name (objectName + field
                            // name).
                            foreach (oModule mod in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", field.controlledValue))
                            {
                                controlType = mod.module;
                                thecontrol = mod.objectName + field.surfaceFieldName;
                            }

                            oSurfaceFieldData bodyMapData = new oSurfaceFieldData();

                            if (arrSurfaceFieldData != null && arrSurfaceFieldData.Count > 0)
                            {
                                // Takes the last stored entry for this field, if any.
                                foreach (oSurfaceFieldData data in new ArrayList(arrSurfaceFieldData.Cast<oSurfaceFieldData>().Where(x => x.surfaceFieldID == field.recId).ToList()))
                                    if (field.recId == data.surfaceFieldID)
                                        bodyMapData = data;
                            }


                            // When nothing is stored, the new entry is tied to this field, item
                            // and surface so the child control still gets a complete record.
                            if (bodyMapData.surfaceFieldID == 0)
                            {
                                bodyMapData.surfaceFieldID = field.recId;
                                bodyMapData.surfaceItemId = _surfaceItem.recId;
                                bodyMapData.surfaceId = _surfaceItem.surfaceId;
                            }


                            if (controlType == "BodyMap")
                            {
                                string filename = bodyMapData.surfaceFieldValueChar;
                                // The "BodyMap" module is set up by a client-side script call with
                                // the JavaScript-escaped file name. Because the script key is
                                // fixed, ScriptManager registers only the first such call per page
                                // type during one request.
                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(),
                                        "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(filename) + "','1','1');",
                                        true);
                            }


                            else
                            {
                                // Other modules are user controls named thecontrol + "View".
                                // ReloadControl is bound at run time through dynamic, so a control
                                // without that method throws, and the exception goes to the catch
                                // block below.
                                dynamic cntrl = this.FindControl(thecontrol + "View");
                                if (cntrl != null)
                                {
                                    cntrl.ReloadControl(bodyMapData, field.alternateView, true);
                                }
                            }
                            break;

                        case pNums.FieldType.Button:
                            Button tcButton = (Button)pnlSurfaceView.FindControl("btnv" + divNamePrefix + field.surfaceFieldName);
                            if (tcButton != null)
                            {
                                // Only the patient status button is handled. It reflects the most
                                // recent visit log for SurfaceAppItemId, ordered by signInDate
                                // descending, and only the first log is examined.
                                if (field.surfaceFieldName == "PatientProfile_PatientStatus")
                                {
                                    foreach (oMedicalPatientVisitLog visitLog in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", SurfaceAppItemId.ToString(), "signInDate DESC"))
                                    {
                                        // A sign-out year of 1900 or earlier means the visit has
                                        // not been signed out, so it is shown as in progress. If
                                        // there are no logs, the button is left as it is.
                                        if (visitLog.signOutDate.Year <= 1900)
                                        {
                                            tcButton.Text = "Status: In Progress";
                                            webControlsExtensions.AddCssClass(tcButton, "btn-success");
                                            webControlsExtensions.RemoveCssClass(tcButton, "btn-warning");
                                            webControlsExtensions.RemoveCssClass(tcButton, "btn-danger");
                                        }
                                        else
                                        {
                                            tcButton.Text = "Status: Pending";
                                            webControlsExtensions.AddCssClass(tcButton, "btn-warning");
                                            webControlsExtensions.RemoveCssClass(tcButton, "btn-success");
                                            webControlsExtensions.RemoveCssClass(tcButton, "btn-danger");
                                        }
                                        break;
                                    }
                                }
                            }
                            break;
                    }
                }
            }

            // Attachments and notes for the item are bound after all fields have been rendered.
            BindSurfaceAttachments(_surfaceItem.recId, true);
            BindSurfaceNotes(_surfaceItem.recId, true);
        }
        catch (Exception ex)
        {
            // Logs the failure under this method's name with the session user, then redirects.
            // Passing false to Redirect does not end the response at once, so the request
            // continues after this line.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
