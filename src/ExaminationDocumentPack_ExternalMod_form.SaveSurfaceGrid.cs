/*
 * Saves the edited rows of a repeater grid on a dynamic surface back to stored field data, then
 * returns each saved row to display mode. SaveSurfaceGrid loads the surface's field definitions
 * and all of its stored field data once and picks the Divide, Lookup, Lookup Field and Sum
 * actions. For the STUD-1 setup with a PrimaryCaregivers child grid, it also fetches parent income
 * totals. Each row with an edit link then yields one field data object per eligible field, built
 * by copying stored values and overlaying the row's inputs or computed results. Objects without a
 * stored recId are inserted and the rest updated, one batch each, before the row's query data is
 * refreshed. State read from the first row, and values met earlier in a row, feed later fields and
 * rows.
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
using System.Xml.Linq;

using framework_library;
using framework_business;

public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : ISurfaceBase
{
    /// <summary>
    /// This function save the information in the database
    /// </summary>
    private void SaveSurfaceGrid(Repeater rptEdit, int surfaceId, bool isChildSurface, int parentSurfaceItemId = 0)
    {
        // Saves one grid: for every repeater row that has an edit link, reads the row's inputs,
        // computes derived values, writes new and changed field data, switches the row back to
        // read-only display and refreshes the item's query data. Any exception is passed to the
        // handler and the response is redirected to the error page without ending the request.
        try
        {
            // Field definitions are read once for every row, ordered by the sequence column. That
            // order is the order in which each row's fields are processed. The same table is
            // searched again when a Divide or Lookup field needs the definition of its source
            // field.
            DataTable dtSurfaceFields = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence", "pal_", false);
            // Every stored field data record of this surface is loaded once, with no ordering, and
            // filtered in memory for each field and item. The table is not reloaded after the
            // inserts and updates below. A later row in this call therefore matches only against
            // the data that existed when the call began.
            DataTable dataFieldItemIdData = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId", surfaceId.ToString(), "", "pal_", false);
            // Both views are enumerated lazily, so each LINQ filter over them runs anew whenever
            // it is enumerated, with no further database call.
            EnumerableRowCollection<DataRow> currentSurfaceFields = dtSurfaceFields.AsEnumerable();
            EnumerableRowCollection<DataRow> surfaceFieldItemIdData = dataFieldItemIdData.AsEnumerable();

            // The header cells are found through the first child of the repeater's first control,
            // which is expected to be the header template. A repeater with no controls makes the
            // index throw, and the catch block then handles the failure before any row is saved.
            HtmlTableCell thEdit = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell thDelete = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thDelete");

            // Each header caption is set only when its cell exists, so a template that lacks
            // either column still saves normally.
            if (thEdit != null)
                thEdit.InnerText = "Edit";

            if (thDelete != null)
                thDelete.InnerText = "Delete";

            // Holds the parent surface item id taken from the first row's hidden field. It starts
            // at 0, and a 0 together with a child surface is what makes a row create a new surface
            // item.
            int maintainCommandArg = 0;
            // With no user in session the id stays 0, so any item created below carries 0 as its
            // creator.
            int userId = 0;


            // Once verifySession passes, the session value is cast straight to oUser, so any other
            // object stored under that key would throw here.
            if (utils.verifySession("user"))
                userId = ((oUser)Session["user"]).recId;

            // Parent totals are fetched once per save for this setup and surface only. They stay
            // an empty table otherwise, which the Post Interview branch checks through Rows.Count.
            DataTable dtSTU1_ParentValues = new DataTable();
            // All five conditions must hold. The SurfaceApp null check sits before the name test,
            // so a missing app short-circuits instead of throwing. The same test is repeated
            // inside the Title and Decimal2 branches. There it decides whether the income type and
            // the Pre-Interview amount are captured, and whether the Post Interview value is
            // derived.
            if (handler.ReturnSetup(false).code == "STUD-1" && isChildSurface && SurfaceApp != null && SurfaceApp.name.Contains("PrimaryCaregivers") && parentSurfaceItemId != 0)
            {
                // The procedure takes a single named parameter: the parent item id passed to this
                // call, not the id read from the first row's hidden field.
                List<oDynamicParam> dynamicParams = new List<oDynamicParam>();
                oDynamicParam dynamicParam = new oDynamicParam();
                dynamicParam.paramDisplayName = "surfaceItemId";
                dynamicParam.paramObject = parentSurfaceItemId;
                dynamicParams.Add(dynamicParam);
                // Only the first row of this result is read later, by column name. The procedure
                // decides which columns exist, and the Post Interview branch checks for the column
                // before reading it.
                dtSTU1_ParentValues = xData.GetTypedTableByProc("recId",typeof(oSurfaceFieldData), "sp_STUD1_CalculateTotalMonthlyIncomePostInterview", dynamicParams, "pal_", false);
            }

            // Each action starts as an empty object rather than null, so the recId comparisons in
            // the Function and Title branches need no null checks when an action of that kind is
            // absent.
            oSurfaceAction divideSurfaceAction = new oSurfaceAction();
            oSurfaceAction LookupActionSurfaceAction = new oSurfaceAction();
            oSurfaceAction LookupFieldActionSurfaceAction = new oSurfaceAction();
            oSurfaceAction SumSurfaceAction = new oSurfaceAction();

            // Only the first matching action of each kind is kept. The early exit waits until
            // Divide, Lookup, Lookup Field and Sum have all been found.
            foreach (oSurfaceAction oSA in xData.GetTypedCollection("recId", typeof(oSurfaceAction), "", "pal_", false))
            {
                // Names are compared exactly and case-sensitively, and actions of any other type
                // or name are passed over. Until all four kinds have been found, a later action of
                // the same kind replaces an earlier one in its variable. For example, with two
                // Divide actions before the first Sum, the second Divide is the one used.
                if (oSA.actionType == (int)pNums.ActionType.Calculation)
                {
                    if (oSA.action == "Divide") divideSurfaceAction = oSA;
                    else if (oSA.action == "Lookup") LookupActionSurfaceAction = oSA;
                    else if (oSA.action == "Lookup Field") LookupFieldActionSurfaceAction = oSA;
                }
                else if (oSA.actionType == (int)pNums.ActionType.Aggregation)
                {
                    if (oSA.action == "Sum") SumSurfaceAction = oSA;
                }

                // If an action is never found, its recId stays 0, and a field whose action id is 0
                // would then match it in the switch below.
                if ((divideSurfaceAction.recId > 0) && (LookupActionSurfaceAction.recId > 0) && (LookupFieldActionSurfaceAction.recId > 0) && (SumSurfaceAction.recId > 0))
                {
                    // Leaving early only saves reading the rest of the collection; when any kind
                    // is missing, every action is read.
                    break;
                }
            }
            
            // Each row is written in full, with inserts, updates and the query refresh, before the
            // next row begins. An exception part way through therefore leaves earlier rows saved
            // and later rows untouched.
            foreach (RepeaterItem item in rptEdit.Items)
            {

                // The item that the row's field data belongs to. A row with no edit link keeps 0,
                // and nothing is saved for it.
                int itemId = 0;

                // These two values carry across the fields of one row. The income type (a Title
                // field) and the Pre-Interview amount must be met before the Post Interview field
                // in the field order, which is sorted by sequence, or the fallback sees empty or
                // zero.
                string incomeType = string.Empty;
                decimal preInterviewIncome = 0;
                // Only the first row is read for the parent id, and the value then holds for every
                // later row of this call. Once it is non-zero, later rows never create a new item.
                // The single '&' still evaluates both operands, which is harmless here.
                if (item.ItemIndex == 0 && item.FindControl("hfParentSurfaceItemId") != null & isChildSurface)
                {
                    // The control is cast without a type check, so it must be a HiddenField.
                    // Convert.ToInt32 throws on non-numeric text, which ends the whole save
                    // through the catch block.
                    HiddenField hfPSID = (HiddenField)item.FindControl("hfParentSurfaceItemId");
                    // An empty hidden value leaves 0. On a child surface, every row with an edit
                    // link then creates its own new item.
                    if (hfPSID.Value != "")
                        maintainCommandArg = Convert.ToInt32(hfPSID.Value);
                }


                // Row command links. Any of them may be absent from the template, and each is
                // checked for null before its CSS class changes.
                LinkButton LinkButtonEdit = null;
                LinkButton LinkButtonSave = null;
                LinkButton LinkButtonRemove = null;
                LinkButton LinkButtonCancel = null;
                LinkButton LinkButtonView = null;

                LinkButtonEdit = (LinkButton)item.FindControl("lnkEdit");
                LinkButtonSave = (LinkButton)item.FindControl("lnkSaveRow");
                LinkButtonRemove = (LinkButton)item.FindControl("lnkRemove");
                LinkButtonCancel = (LinkButton)item.FindControl("lnkCancel");
                LinkButtonView = (LinkButton)item.FindControl("lnkView");

                // Only rows that carry an edit link are saved, and that link's CommandArgument
                // holds the row's surface item id.
                if (LinkButtonEdit != null)
                {
                    // int.Parse throws on empty or non-numeric text, sending the call to the catch
                    // block and leaving later rows unsaved.
                    itemId = int.Parse(LinkButtonEdit.CommandArgument);

                    // Only a child surface whose first row's hidden parent id was empty or absent
                    // creates a fresh surface item here; the edit link's argument is then replaced
                    // by the new item's id for the rest of the row.
                    if (maintainCommandArg == 0 & isChildSurface) // status when no item in grid yet . Under surface tabbing a new record is generated by default
                    {
                        // The new item is active, not deleted and has no completed tab, so its
                        // wizard starts from the beginning. It is linked only to this surface; no
                        // parent link is set on the item itself.
                        oSurfaceItem surfaceItem = new oSurfaceItem();

                        surfaceItem.createdBy = userId;
                        // DateTime.Now is the server's local time, not UTC.
                        surfaceItem.dateCreated = System.DateTime.Now;
                        surfaceItem.isActive = true;
                        surfaceItem.isDeleted = false;
                        surfaceItem.isWizardCompleted = false;
                        surfaceItem.lastTabCompleted = 0;
                        surfaceItem.surfaceId = surfaceId;

                        // SaveTyped returns the new record id. That id then serves as the item id
                        // for every field of this row and for the row's query-table refresh.
                        itemId = xData.SaveTyped("recId", typeof(oSurfaceItem), surfaceItem, "pal_", false);
                    }

                    // These toggles return the row to display mode: the edit, remove and view
                    // links are shown, and the save and cancel links are hidden.
                    if (LinkButtonEdit != null) LinkButtonEdit.RemoveCssClass("noShow");
                    if (LinkButtonSave != null) LinkButtonSave.AddCssClass("noShow");
                    if (LinkButtonRemove != null) LinkButtonRemove.RemoveCssClass("noShow");
                    if (LinkButtonCancel != null) LinkButtonCancel.AddCssClass("noShow");
                    if (LinkButtonView != null) LinkButtonView.RemoveCssClass("noShow");

                    // Both lists are rebuilt for each row and hold oSurfaceFieldData objects, so
                    // each row is written with at most one insert call and one update call.
                    ArrayList toSaveItems = new ArrayList();
                    ArrayList toUpdateItems = new ArrayList();


                    //rechercher dans Database la liste des champs pour le Tab et les sauvegarder
                    foreach (DataRow grdFields in (from g in currentSurfaceFields 
                                                  where (g.Field<bool>("isGrid").Equals(true) && g.Field<bool>("isActive").Equals(true)
                                                    && (!(g.Field<int>("surfaceFieldTypeId").Equals(1)
                                                    || g.Field<int>("surfaceFieldTypeId").Equals(2)
                                                    || g.Field<int>("surfaceFieldTypeId").Equals(16)
                                                    || g.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.Address)
                                                    || g.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.attachment)
                                                    || g.Field<int>("surfaceFieldTypeId").Equals(24)
                                                    || g.Field<int>("surfaceFieldTypeId").Equals(18)
                                                    || g.Field<int>("surfaceFieldTypeId").Equals(28)
                                                    || g.Field<int>("surfaceFieldTypeId").Equals(22)
                                                    || g.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.image)
                                                    || g.Field<int>("surfaceFieldTypeId").Equals(29)
                                                    || g.Field<int>("surfaceFieldTypeId").Equals(23)
                                                    || g.Field<int>("surfaceFieldTypeId").Equals(21)
                                                    || g.Field<int>("surfaceFieldTypeId").Equals(19)
                                                    || g.Field<int>("surfaceFieldTypeId").Equals((int)pNums.FieldType.SearchBox)
                                                    || g.Field<int>("surfaceFieldTypeId").Equals(27))))
                                                    || g.Field<string>("surfaceFieldName").Equals("ParentSurfaceItemId")
                                                  select g).ToList()) {

                        // The query above keeps active grid fields whose type is outside the
                        // excluded list. Through the outer OR, it also keeps any field named
                        // ParentSurfaceItemId, whatever its grid, active or type flags. The id and
                        // type columns are read with int.Parse and must hold integers. The
                        // optional columns below use TryParse and fall back to 0.
                        int surfaceFieldTypeId = int.Parse(grdFields["surfaceFieldTypeId"].ToString());
                        int fieldRecId = int.Parse(grdFields["recId"].ToString());
                        int surfaceDateTypeId = 0;
                        int.TryParse(grdFields["surfaceDateTypeId"].ToString(), out surfaceDateTypeId);
                        string ctrlName = grdFields["surfaceFieldName"].ToString();
                        string caption = grdFields["surfaceFieldDisplay"].ToString();
                        int actionTypeId = 0;
                        int.TryParse(grdFields["actionType"].ToString(), out actionTypeId);
                        int actionId = 0;
                        int.TryParse(grdFields["action"].ToString(), out actionId);
                        int actionSourceFieldId = 0;
                        int.TryParse(grdFields["actionSource"].ToString(), out actionSourceFieldId);
                        // actionValue is kept as text. The Divide branch reads it as the id of its
                        // second source field, the Sum branch reads it as a field id for the
                        // aggregation, and other branches ignore it.
                        string actionValue = grdFields["actionValue"].ToString();

                        // A fresh object is made for each field and row, so no value carries from
                        // one field to the next.
                        oSurfaceFieldData _surfaceFieldData = new oSurfaceFieldData();

                        // In the new-item case no existing data is looked up, so every field
                        // becomes an insert with recId 0.
                        if (maintainCommandArg == 0 & isChildSurface)
                        {
                            // Only the keys are set here. Every value starts at the object's
                            // defaults until the type branch below fills it from the row.
                            _surfaceFieldData.surfaceId = surfaceId;
                            _surfaceFieldData.surfaceFieldID = fieldRecId;
                            _surfaceFieldData.surfaceItemId = itemId;
                        }
                        else
                        {
                            // The filter is lazy, so each Count() below runs it again over the
                            // whole data table.
                            EnumerableRowCollection<DataRow> currentRecordItemIdData = surfaceFieldItemIdData
                                                              .Where(r => r.Field<int>("surfaceFieldId") == fieldRecId && r.Field<int>("surfaceItemId") == itemId);

                            // A field with no stored data and no real item id (zero or negative)
                            // is skipped entirely, so nothing is saved for it on that row.
                            if (currentRecordItemIdData.Count() == 0 && itemId <= 0)
                                continue;

                            if (currentRecordItemIdData.Count() == 0)
                            {
                                //No surface field data item so must create one
                                _surfaceFieldData.surfaceId = surfaceId;
                                _surfaceFieldData.surfaceFieldID = fieldRecId;
                                _surfaceFieldData.surfaceItemId = itemId;
                            }
                            else
                            {
                                // Existing values are copied back into the object before the
                                // switch below, so a field type the switch leaves alone is
                                // re-saved with its old values instead of defaults. If several
                                // data rows match, the last one wins.
                                foreach (DataRow recordData in currentRecordItemIdData.ToList())
                                {
                                    // Each column is parsed back from its text form. A DBNull
                                    // column becomes an empty string, so TryParse fails and the
                                    // default is kept: DateTime.MinValue for the dates, 0 for the
                                    // numbers and the lookup id, and false for the flag.
                                    _surfaceFieldData.recId = int.Parse(recordData["recId"].ToString());
                                    _surfaceFieldData.surfaceFieldID = fieldRecId;
                                    _surfaceFieldData.surfaceItemId = itemId;

                                    _surfaceFieldData.surfaceId = surfaceId;

                                    DateTime _fieldDataDate;
                                    DateTime _fieldDataTime;
                                    decimal _fieldDataDecimal;
                                    int _fieldDataNum;
                                    int _fieldLookupIDData;
                                    bool _fieldDataBool;

                                    DateTime.TryParse(recordData["surfaceFieldValueDate"].ToString(), out _fieldDataDate);
                                    _surfaceFieldData.surfaceFieldValueDate = _fieldDataDate;
                                    DateTime.TryParse(recordData["surfaceFieldValueTime"].ToString(), out _fieldDataTime);
                                    _surfaceFieldData.surfaceFieldValueTime = _fieldDataTime;
                                    // A DBNull text value becomes an empty string, not null.
                                    _surfaceFieldData.surfaceFieldValueChar = recordData["surfaceFieldValueChar"].ToString();

                                    _fieldDataDecimal = 0;
                                    decimal.TryParse(recordData["surfaceFieldValueDecimal"].ToString(), out _fieldDataDecimal);
                                    _surfaceFieldData.surfaceFieldValueDecimal = _fieldDataDecimal;
                                    _fieldDataNum = 0;
                                    int.TryParse(recordData["surfaceFieldValueNum"].ToString(), out _fieldDataNum);

                                    _surfaceFieldData.surfaceFieldValueNum = _fieldDataNum;

                                    _fieldLookupIDData = 0;

                                    int.TryParse(recordData["surfaceFieldLookupID"].ToString(), out _fieldLookupIDData);
                                    _surfaceFieldData.surfaceFieldLookupID = _fieldLookupIDData;
                                    _fieldDataBool = false;
                                    // A boolean column's text is True or False, which parses. Any
                                    // other text, such as 1 or 0, reads as false.
                                    bool.TryParse(recordData["surfaceFieldValueBool"].ToString(), out _fieldDataBool);
                                    _surfaceFieldData.surfaceFieldValueBool = _fieldDataBool;
                                }
                            }
                        }

                        // Both labels are dereferenced without a null check in most cases below,
                        // so each saved field is expected to have its "lbl" and "lblToSort"
                        // controls in the row template.
                        Label lblToSort = (Label)item.FindControl("lblToSort" + ctrlName);

                        Label lblc = (Label)item.FindControl("lbl" + ctrlName);

                        // Enum.ToObject accepts any integer. A type id with no case in the switch
                        // below therefore takes nothing from the row, and the field is saved with
                        // its loaded values or the object's defaults.
                        pNums.FieldType ft = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceFieldTypeId);

                        // The display label is shown before the type switch, even for branches
                        // that later leave its text unchanged.
                        if (lblc != null)
                            lblc.RemoveCssClass("noShow");

                        switch (ft)
                        {

                            case pNums.FieldType.Title:

                                // The textbox is hidden because the row goes back to display mode.
                                // Label text is HTML-encoded because a Label renders its Text
                                // without encoding.
                                TextBox tb = (TextBox)item.FindControl(ctrlName);
                                if (tb != null)
                                {
                                    tb.AddCssClass("noShow");

                                    // A lookup-field action overwrites whatever was typed with the
                                    // procedure's first cell for this field and item. No row gives
                                    // an empty string.
                                    if (actionTypeId == (int)pNums.ActionType.Calculation && actionId == LookupFieldActionSurfaceAction.recId)
                                    {
                                        List<oDynamicParam> dParams = new List<oDynamicParam>();
                                        oDynamicParam surfaceFieldId = new oDynamicParam();
                                        surfaceFieldId.paramDisplayName = "surfaceFieldId";
                                        surfaceFieldId.paramObject = fieldRecId;
                                        dParams.Add(surfaceFieldId);

                                        oDynamicParam surfaceItemId = new oDynamicParam();
                                        surfaceItemId.paramDisplayName = "surfaceItemId";
                                        surfaceItemId.paramObject = itemId;
                                        dParams.Add(surfaceItemId);

                                        // The procedure is keyed by this field and the row's item
                                        // id, which in the new-item case is the item just created.
                                        DataTable dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetSurfaceActionLookupFieldValue", dParams, "pal_", false);

                                        if ((dt != null) && (dt.Rows.Count > 0))
                                        {
                                            // The lookup value also replaces the text in the
                                            // hidden textbox, so the input and the stored value
                                            // agree.
                                            tb.Text = dt.Rows[0][0].ToString();
                                            _surfaceFieldData.surfaceFieldValueChar = tb.Text;
                                        }
                                        else
                                        {
                                            tb.Text = "";
                                            _surfaceFieldData.surfaceFieldValueChar = "";
                                        }
                                    }
                                    else
                                    {
                                        _surfaceFieldData.surfaceFieldValueChar = tb.Text;
                                        // The caption must equal "Type of Income" exactly, while
                                        // the Decimal2 branch tests its captions with Contains.
                                        // The single & evaluates both sides but gives the same
                                        // result as &&.
                                        if (handler.ReturnSetup(false).code == "STUD-1" & isChildSurface && SurfaceApp != null && SurfaceApp.name.Contains("PrimaryCaregivers") && parentSurfaceItemId != 0 && caption == "Type of Income")
                                            incomeType = _surfaceFieldData.surfaceFieldValueChar; //For Post Interview Pass.  Must go outside of data table
                                    }

                                    // The sort label carries the same encoded text as the visible
                                    // label.
                                    lblc.Text = Server.HtmlEncode(_surfaceFieldData.surfaceFieldValueChar);
                                    lblToSort.Text = Server.HtmlEncode(_surfaceFieldData.surfaceFieldValueChar);
                                }

                                break;

                            case pNums.FieldType.File_No:

                                // The ParentSurfaceItemId field is let through the type filter by
                                // name and always stores the parent id passed in, never a textbox
                                // value.
                                if (ctrlName == "ParentSurfaceItemId")
                                    _surfaceFieldData.surfaceFieldValueNum = parentSurfaceItemId;
                                else
                                {

                                    // Only this textbox path sets the labels. For
                                    // ParentSurfaceItemId, the labels keep their previous text.
                                    TextBox fileNoBox = (TextBox)item.FindControl(ctrlName);
                                    if (fileNoBox != null)
                                    {
                                        fileNoBox.AddCssClass("noShow");

                                        int _fileNoValue = 0;
                                        // Empty or non-numeric text stores 0. For example, "12a"
                                        // gives 0, and the labels then show 0.
                                        int.TryParse(fileNoBox.Text, out _fileNoValue);

                                        _surfaceFieldData.surfaceFieldValueNum = _fileNoValue;
                                        lblc.Text = _surfaceFieldData.surfaceFieldValueNum.ToString();
                                        lblToSort.Text = _surfaceFieldData.surfaceFieldValueNum.ToString();
                                    }
                                }

                                break;

                            case pNums.FieldType.Decimal2:

                                TextBox decimalBox = (TextBox)item.FindControl(ctrlName);
                                if (decimalBox != null)
                                {
                                    // When this holds, the textbox text is ignored and the value
                                    // is derived instead. The labels then show the derived value,
                                    // replacing what was typed.
                                    if (handler.ReturnSetup(false).code == "STUD-1" & isChildSurface && SurfaceApp != null && SurfaceApp.name.Contains("PrimaryCaregivers") && parentSurfaceItemId != 0 && caption.Contains("Post Interview"))
                                    {
                                        // The income type text is used as a column name of the
                                        // parent totals row. For example, a type equal to a column
                                        // named in that row takes that column's value. Otherwise
                                        // the row's Pre-Interview amount is used, or 0 if none has
                                        // been seen yet.
                                        if (incomeType != string.Empty && dtSTU1_ParentValues.Rows.Count > 0 && dtSTU1_ParentValues.Columns[incomeType] != null)
                                        {
                                            decimal dVal = 0;
                                            // A DBNull or non-numeric cell gives 0 rather than
                                            // falling back to the Pre-Interview amount.
                                            decimal.TryParse(dtSTU1_ParentValues.Rows[0][incomeType].ToString(), out dVal);
                                            _surfaceFieldData.surfaceFieldValueDecimal = dVal;
                                        }
                                        else
                                            _surfaceFieldData.surfaceFieldValueDecimal = preInterviewIncome;

                                    }
                                    else
                                    {


                                        decimal _fieldValueDecimal = 0;
                                        // Empty or non-numeric text stores 0.
                                        decimal.TryParse(decimalBox.Text, out _fieldValueDecimal);

                                        _surfaceFieldData.surfaceFieldValueDecimal = _fieldValueDecimal;
                                    }
                                    // The textbox is hidden in both cases, after the value is set.
                                    decimalBox.AddCssClass("noShow");

                                    // The formatted text is for display only; the stored decimal
                                    // keeps its full value.
                                    lblc.Text = utils.returnFormattedDecimal(Convert.ToString(_surfaceFieldData.surfaceFieldValueDecimal),false);
                                    lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(_surfaceFieldData.surfaceFieldValueDecimal),false);

                                    if (handler.ReturnSetup(false).code == "STUD-1" & isChildSurface && SurfaceApp != null && SurfaceApp.name.Contains("PrimaryCaregivers") && parentSurfaceItemId != 0 && caption.Contains("Pre-Interview"))
                                        preInterviewIncome = _surfaceFieldData.surfaceFieldValueDecimal; //For Post Interview Pass.  Must go outside of data table
                                }


                                break;

                            case pNums.FieldType.single_select_dropdown:

                                DropDownList ddl = (DropDownList)item.FindControl(ctrlName);
                                if (ddl != null)
                                {
                                    ddl.AddCssClass("noShow");

                                    int _fieldValueDDL = 0;
                                    int.TryParse(ddl.SelectedValue, out _fieldValueDDL);

                                    // A non-positive or non-numeric selection (the empty entry)
                                    // clears the lookup id.
                                    if (_fieldValueDDL > 0)
                                        _surfaceFieldData.surfaceFieldLookupID = _fieldValueDDL;
                                    else
                                        _surfaceFieldData.surfaceFieldLookupID = 0;

                                    // The label shows the selected entry's text even when the
                                    // lookup id was cleared to 0. A dropdown with no items has no
                                    // selected item, so reading its text throws and the save ends
                                    // in the catch block.
                                    lblc.Text = ddl.SelectedItem.Text;
                                    lblToSort.Text = ddl.SelectedItem.Text;
                                }

                                break;

                            case pNums.FieldType.List:

                                // A missing list box is skipped, and the field keeps its loaded
                                // values.
                                ListBox lb = (ListBox)item.FindControl(ctrlName);

                                if (lb != null)
                                {

                                    // Selected items are collected in list order, not in the order
                                    // they were picked.
                                    string selectedValues = string.Empty;
                                    string selectedTexts = string.Empty;

                                    foreach (ListItem li in lb.Items)
                                    {
                                        if (li.Selected)
                                        {
                                            // Values are joined with "," for storage and texts
                                            // with "; " for display. For example, values 3 and 7
                                            // store "3,7". With nothing selected, an empty string
                                            // is stored.
                                            if (selectedValues == string.Empty)
                                            {
                                                selectedValues = li.Value;
                                                selectedTexts = li.Text;
                                            }
                                            else
                                            {
                                                selectedValues = selectedValues + "," + li.Value;
                                                selectedTexts = selectedTexts + "; " + li.Text;
                                            }
                                        }
                                    }

                                    // The list box is hidden with Visible false rather than the
                                    // noShow class, so it is not rendered at all after this save.
                                    lb.Visible = false;

                                    // The stored text fully replaces any earlier selection.
                                    _surfaceFieldData.surfaceFieldValueChar = selectedValues;
                                    lblc.Text = selectedTexts;
                                    lblToSort.Text = selectedTexts;

                                }

                                break;

                            case pNums.FieldType.Date:
                                TextBox dateBox = (TextBox)item.FindControl(ctrlName);
                                if (dateBox != null)
                                {
                                    dateBox.AddCssClass("noShow");

                                    if (dateBox.Text != string.Empty)
                                    {
                                        // Date type 3 holds a year only. For example, "2020"
                                        // becomes "2020/01/01" before parsing. An empty textbox
                                        // keeps the previously loaded date.
                                        if (surfaceDateTypeId == pNums.SurfaceDateType.Year)
                                        {
                                            _surfaceFieldData.surfaceFieldValueDate = utils.formatStringToDate(dateBox.Text + "/01/01");
                                        }
                                        else
                                            _surfaceFieldData.surfaceFieldValueDate = utils.formatStringToDate(dateBox.Text);

                                        // The label shows day, month and year in that order. The
                                        // slash in the format string is replaced by the current
                                        // culture's date separator.
                                        lblc.Text = _surfaceFieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        lblToSort.Text = _surfaceFieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                    }
                                }

                                break;

                            case pNums.FieldType.CheckBox:

                                // The control may be a server CheckBox or an HtmlInputCheckBox, so
                                // the concrete type name decides how to hide it. A missing
                                // control is skipped.
                                if (item.FindControl(ctrlName) == null)
                                    break;
                                // The runtime type name is compared, not the type itself. A
                                // subclass of either control therefore matches neither branch, and
                                // the field keeps its loaded value.
                                if (item.FindControl(ctrlName).GetType().Name == "CheckBox")
                                {

                                    CheckBox cb = (CheckBox)item.FindControl(ctrlName);
                                    // The display twin is a checkbox with the lblchk prefix. Both
                                    // controls must exist, or nothing is taken from the row for
                                    // this field.
                                    CheckBox cblbl = (CheckBox)item.FindControl("lblchk" + ctrlName);

                                    if (cb != null && cblbl != null)
                                    {
                                        cb.AddCssClass("noShow");
                                        cblbl.RemoveCssClass("noShow");

                                        _surfaceFieldData.surfaceFieldValueBool = cb.Checked;
                                        // The visible twin mirrors the checkbox state, while the
                                        // sort label gets Yes or No text.
                                        cblbl.Checked = cb.Checked;

                                        if (_surfaceFieldData.surfaceFieldValueBool)
                                            lblToSort.Text = "Yes";
                                        else
                                            lblToSort.Text = "No";
                                    }
                                }
                                else if (item.FindControl(ctrlName).GetType().Name == "HtmlInputCheckBox")
                                {

                                    HtmlInputCheckBox cb = (HtmlInputCheckBox)item.FindControl(ctrlName);
                                    HtmlInputCheckBox cblbl = (HtmlInputCheckBox)item.FindControl("lblchk" + ctrlName);

                                    if (cb != null && cblbl != null)
                                    {
                                        // Attributes.Add overwrites the whole class attribute with
                                        // noShow, and Remove clears the twin's class entirely.
                                        // This differs from the CSS helpers used on the server
                                        // controls.
                                        cb.Attributes.Add("class", "noShow");
                                        cblbl.Attributes.Remove("class");

                                        _surfaceFieldData.surfaceFieldValueBool = cb.Checked;
                                        cblbl.Checked = cb.Checked;

                                        if (_surfaceFieldData.surfaceFieldValueBool)
                                            lblToSort.Text = "Yes";
                                        else
                                            lblToSort.Text = "No";
                                    }
                                }


                                break;

                            case pNums.FieldType.Character2:

                                TextBox charBox = (TextBox)item.FindControl(ctrlName);
                                if (charBox != null)
                                {
                                    charBox.AddCssClass("noShow");
                                    _surfaceFieldData.surfaceFieldValueChar = charBox.Text;
                                    lblc.Text = Server.HtmlEncode(_surfaceFieldData.surfaceFieldValueChar);
                                    lblToSort.Text = Server.HtmlEncode(_surfaceFieldData.surfaceFieldValueChar);
                                }

                                break;

                            case pNums.FieldType.Function:
                                //Always update to not show actual value from proc but the last cached one
                                _surfaceFieldData.surfaceFieldValueChar = "";

                                // A missing textbox leaves the char value cleared and everything
                                // else as loaded. This branch neither hides the textbox nor
                                // changes the labels.
                                TextBox calculatedBox = (TextBox)item.FindControl(ctrlName);
                                if (calculatedBox != null)
                                {

                                    #region FieldCalculation
                                    // Divide, Lookup and Sum are tested in that order against this
                                    // field's action id. A field matching none of them is read as
                                    // a plain textbox below.
                                    if (actionTypeId == (int)pNums.ActionType.Calculation && actionId == divideSurfaceAction.recId)
                                    {
                                        int src2FieldId = 0;
                                        // A non-numeric actionValue leaves src2FieldId at 0, and
                                        // source 2 is then sought under that id.
                                        int.TryParse(actionValue, out src2FieldId);

                                        decimal value = 0;
                                        // Nullable inputs tell a missing or non-numeric source
                                        // apart from a real zero. Only a real zero divisor is
                                        // blocked by the check after the loop.
                                        decimal? src1Input = null, src2Input = null;
                                        bool isMoney = false;

                                        // Source 1 is the action source field and source 2 is the
                                        // field id held in actionValue. Both are read from this
                                        // row's live inputs, not from stored data.
                                        foreach (DataRow sourceRow in (from g in currentSurfaceFields where g.Field<int>("recId").Equals(actionSourceFieldId) || g.Field<int>("recId").Equals(src2FieldId) select g).ToList())
                                        {
                                            // If both sources name the same field, only the source
                                            // 1 branch runs. Source 2 then stays null, and no
                                            // result is stored.
                                            int sourceFieldId = int.Parse(sourceRow["recId"].ToString());
                                            int sourceFieldTypeId = int.Parse(sourceRow["surfaceFieldTypeId"].ToString());
                                            string sourceControlName = sourceRow["surfaceFieldName"].ToString();

                                            //if sourceFieldId found
                                            if (sourceFieldId == actionSourceFieldId)
                                            {
                                                //Check types; only number types
                                                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), sourceFieldTypeId))
                                                {
                                                    case pNums.FieldType.Title:
                                                        TextBox sourceTitleBox = (TextBox)item.FindControl(sourceControlName);
                                                        // A source 1 of any other type is not parsed and
                                                        // leaves src1Input null, so no result is stored.
                                                        if (sourceTitleBox != null && decimal.TryParse(sourceTitleBox.Text, out value))
                                                            src1Input = value;
                                                        break;

                                                    case pNums.FieldType.File_No:
                                                        TextBox sourceFileNoBox = (TextBox)item.FindControl(sourceControlName);
                                                        if (sourceFileNoBox != null && decimal.TryParse(sourceFileNoBox.Text, out value))
                                                            src1Input = value;
                                                        break;
                                                    case pNums.FieldType.Decimal2:
                                                        TextBox sourceDecimalBox = (TextBox)item.FindControl(sourceControlName);
                                                        if (sourceDecimalBox != null && decimal.TryParse(sourceDecimalBox.Text, out value))
                                                            src1Input = value;
                                                        break;
                                                }

                                                // The type is checked after the switch, so a
                                                // Decimal2 source 1 marks the result as money even
                                                // if its text did not parse.
                                                if (sourceFieldTypeId == (int)pNums.FieldType.Decimal2)
                                                {
                                                    isMoney = true;
                                                }
                                            }
                                            else if (sourceFieldId == src2FieldId)
                                            {
                                                // For source 2, continue moves to the next source
                                                // row when the text is not numeric or the type is
                                                // unsupported. src2Input then stays null, just as a
                                                // break would leave it.
                                                TextBox sourceTitleBox, sourceFileNoBox, sourceDecimalBox;
                                                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), sourceFieldTypeId))
                                                {
                                                    case pNums.FieldType.Title:
                                                        sourceTitleBox = (TextBox)item.FindControl(sourceControlName);
                                                        if (sourceTitleBox != null)
                                                        {
                                                            if (decimal.TryParse(sourceTitleBox.Text, out value))
                                                                src2Input = value;
                                                            else
                                                                continue;
                                                        }
                                                        break;
                                                    case pNums.FieldType.File_No:
                                                        sourceFileNoBox = (TextBox)item.FindControl(sourceControlName);
                                                        if (sourceFileNoBox != null)
                                                        {
                                                            if (decimal.TryParse(sourceFileNoBox.Text, out value))
                                                                src2Input = value;
                                                            else
                                                                continue;
                                                        }
                                                        break;
                                                    case pNums.FieldType.Decimal2:
                                                        sourceDecimalBox = (TextBox)item.FindControl(sourceControlName);
                                                        if (sourceDecimalBox != null)
                                                        {
                                                            if (decimal.TryParse(sourceDecimalBox.Text, out value))
                                                                src2Input = value;
                                                            else
                                                                continue;
                                                        }
                                                        break;

                                                    default:
                                                        continue;
                                                }
                                            }
                                        }
                                        // Division by zero, or a missing or non-numeric source,
                                        // leaves the stored text empty. For example, a money
                                        // result of 10 / 4 is formatted from 2.5, while a
                                        // non-money result is rounded to a whole number, so 10 / 4
                                        // gives 2 with banker's rounding.
                                        if (src1Input != null && src2Input != null && src2Input != 0)
                                        {
                                            if (isMoney)
                                            {
                                                _surfaceFieldData.surfaceFieldValueChar = utils.returnFormattedDecimal((src1Input / src2Input).ToString(),false);
                                            }
                                            else

                                                _surfaceFieldData.surfaceFieldValueChar = (decimal.Round((decimal)src1Input / (decimal)src2Input, 0)).ToString();
                                        }

                                    }
                                    #endregion

                                    #region LookupAction

                                    else if (actionTypeId == (int)pNums.ActionType.Calculation && actionId == LookupActionSurfaceAction.recId)
                                    {

                                        decimal srcInput = 0;
                                        bool fieldFound = false;

                                        // Only the first definition with the source id is used. A
                                        // missing source textbox or non-numeric text leaves
                                        // fieldFound false, so the char value stays cleared.
                                        foreach (DataRow dr in (from g in currentSurfaceFields where g.Field<int>("recId").Equals(actionSourceFieldId) select g).ToList())
                                        {
                                            string lFieldName = dr["surfaceFieldName"].ToString();

                                            TextBox sourceBox = (TextBox)item.FindControl(lFieldName);
                                            if (sourceBox == null)
                                            {
                                                break;
                                            }

                                            fieldFound = decimal.TryParse(sourceBox.Text, out srcInput);
                                            break;

                                        }

                                        // CalculateLookup receives this field's whole definition
                                        // row and the parsed source number, and its text result
                                        // becomes the field's char value.
                                        if (fieldFound)
                                            _surfaceFieldData.surfaceFieldValueChar = CalculateLookup(grdFields, srcInput);
                                    }
                                    #endregion

                                    #region sum
                                    else if (actionTypeId == (int)pNums.ActionType.Aggregation && actionId == SumSurfaceAction.recId)
                                    {
                                        // The sum is given the parsed actionValue, the action
                                        // source field and this row's item id. A non-integer
                                        // actionValue stores nothing and leaves the loaded decimal
                                        // in place.
                                        int actionSourceFlId = 0;
                                        // For a sum action, actionValue must hold an integer field
                                        // id. The total comes from the aggregation over this item,
                                        // not from the textbox.
                                        if (int.TryParse(actionValue, out actionSourceFlId))
                                            _surfaceFieldData.surfaceFieldValueDecimal = xData.GetSurfaceAggregationSum(actionSourceFlId, actionSourceFieldId, itemId, false);
                                    }
                                    #endregion
                                    else
                                    {
                                        // The char value was cleared at the top of this case. A
                                        // numeric entry therefore leaves it empty, while a text
                                        // entry leaves the decimal at its loaded value. For
                                        // example, "12.5" stores 12.5 with empty text, and "abc"
                                        // stores "abc" with the old decimal.
                                        decimal _tbValue = 0;
                                        // Numeric text goes to the decimal value; anything else is
                                        // stored as text.
                                        if (decimal.TryParse(calculatedBox.Text, out _tbValue))
                                            _surfaceFieldData.surfaceFieldValueDecimal = _tbValue;
                                        else
                                            _surfaceFieldData.surfaceFieldValueChar = calculatedBox.Text;


                                        // The session key is overwritten by each such field in
                                        // each row, so the last one processed in the call is kept.
                                        if(actionTypeId == (int)pNums.ActionType.GenerateCode)
                                        {
                                            // Action type 5 puts the entered code into the session
                                            // for use elsewhere.
                                            Session["surfaceCodeUsed"] = calculatedBox.Text;
                                        }

                                    }
                                }

                                break;

                            case pNums.FieldType.DropdownWithReason:
                                // The dropdown and its reason textbox sit inside this div, which
                                // is hidden as a single unit. The div is found by the same prefix
                                // convention as the labels.
                                HtmlGenericControl div = (HtmlGenericControl)item.FindControl("div" + ctrlName);
                                DropDownList ddlBoth = (DropDownList)item.FindControl(ctrlName);
                                TextBox tbxReason = (TextBox)item.FindControl("reason" + ctrlName);

                                // Without both the div and the dropdown, nothing is taken from the
                                // row, and the loaded values are saved.
                                if (ddlBoth != null && div != null)
                                {
                                    div.Attributes.Add("class", "noShow");

                                    int _fieldValueDDLboth = 0;
                                    int.TryParse(ddlBoth.SelectedValue, out _fieldValueDDLboth);

                                    if (_fieldValueDDLboth > 0)
                                        _surfaceFieldData.surfaceFieldLookupID = _fieldValueDDLboth;
                                    else
                                        _surfaceFieldData.surfaceFieldLookupID = 0;

                                    //If is enabled, means they've chosen "Other". Store the text input in BD
                                    if (tbxReason != null && tbxReason.Enabled)
                                    {
                                        // The reason text takes the labels' place over the
                                        // dropdown text, while the lookup id is still stored from
                                        // the dropdown selection.
                                        lblc.Text = Server.HtmlEncode(tbxReason.Text);
                                        lblToSort.Text = Server.HtmlEncode(tbxReason.Text);

                                        _surfaceFieldData.surfaceFieldValueChar = tbxReason.Text;
                                    }
                                    else
                                    {                                        
                                        // As with the single dropdown, an empty list has no
                                        // selected item, and reading its text throws.
                                        lblc.Text = ddlBoth.SelectedItem.Text;
                                        lblToSort.Text = ddlBoth.SelectedItem.Text;                                     
                                        //Store empty string in DB if opted out and chose not "Other" from list
                                        _surfaceFieldData.surfaceFieldValueChar = string.Empty;

                                    }
                                }


                                break;


                            // These four types are excluded by the field query unless the field is
                            // named ParentSurfaceItemId. They take nothing from the row, so their
                            // loaded or default values are saved unchanged.
                            case pNums.FieldType.attachment:
                                break;

                            case pNums.FieldType.image:
                                break;

                            case pNums.FieldType.Address:
                                break;

                            case pNums.FieldType.SearchBox:
                                break;
                        }
                        
                        // recId stays 0 unless an existing data row was copied in, which decides
                        // between insert and update.
                        if (_surfaceFieldData.recId == 0)
                            toSaveItems.Add(_surfaceFieldData);
                        else
                            toUpdateItems.Add(_surfaceFieldData);
                    }

                    // A row whose fields were all skipped sends neither call but still runs the
                    // query-table refresh.
                    if (toSaveItems.Count > 0)
                        xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), toSaveItems, "pal_", false);

                    if (toUpdateItems.Count > 0)
                        xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), toUpdateItems, "pal_", false);

                    // Runs once per row after its inserts and updates, so the query table reflects
                    // the values just written.
                    xData.SaveSurfaceItemToQueryTable(surfaceId, itemId, false, false);
                }
            }
        }
        catch (Exception ex)
        {
            // The log names this method through reflection and receives the session user, which is
            // null when no user is stored. Rows saved before the failure stay saved, since each
            // row was already written.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
}
