using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// One row of a moderation criterion's child surface (compliance feedback, evidence requirements,
/// Flesch readability): the pack's moderation forms open it in their #modComplianceFeedback modal
/// (LoadCriterionFeedback) and save it with their btnCiterionSave (SaveCriterionFeedback). The row
/// is a surface item of the child surface, its values field data (pal_surfaceFieldData) and its
/// ParentSurfaceItemId field the pack item's recId; the child surface's query table row is kept
/// with it, so the forms' child grids list it.
/// </summary>
public partial class controls_module_criterionFeedback : UserControl
{
    protected Panel pnlCriterionFeedback;
    protected Label lblCriterionTitle;
    protected HiddenField hfCriterionItemId;
    protected Repeater rptCriterionFields;
    protected Label lblCriterionResult;

    #region Properties

    /// <summary>
    /// The child surface whose row is edited.
    /// </summary>
    private int SurfaceId
    {
        get { return ViewState["SurfaceId"] == null ? 0 : (int)ViewState["SurfaceId"]; }
        set { ViewState["SurfaceId"] = value; }
    }

    /// <summary>
    /// The parent (pack) item the row belongs to.
    /// </summary>
    private int ParentItemId
    {
        get { return ViewState["ParentItemId"] == null ? 0 : (int)ViewState["ParentItemId"]; }
        set { ViewState["ParentItemId"] = value; }
    }

    /// <summary>
    /// The surface whose rows' "..._Number" values are offered in the row's number pick list (the
    /// criterion's questions); 0 or a surface without such a field: the pick list's own lookups.
    /// </summary>
    private int FromSurfaceId
    {
        get { return ViewState["FromSurfaceId"] == null ? 0 : (int)ViewState["FromSurfaceId"]; }
        set { ViewState["FromSurfaceId"] = value; }
    }

    /// <summary>
    /// The row edited (its surface item's recId); 0 for a new row.
    /// </summary>
    private int ItemId
    {
        get { int itemId; int.TryParse(hfCriterionItemId.Value, out itemId); return itemId; }
        set { hfCriterionItemId.Value = value.ToString(); }
    }

    #endregion

    #region Methods called by the forms

    /// <summary>
    /// Shows the fields of the child surface (surfaceId) for a new row (itemId 0) or the values of
    /// the row itemId, the row belonging to the parent item parentItemId; fromSurfaceId names the
    /// surface whose "..._Number" values the number pick list offers (0: its own lookups).
    /// </summary>
    public void LoadCriterionFeedback(int surfaceId, int parentItemId, int fromSurfaceId, int itemId)
    {
        SurfaceId = surfaceId;
        ParentItemId = parentItemId;
        FromSurfaceId = fromSurfaceId;
        ItemId = itemId;
        lblCriterionResult.Text = string.Empty;

        lblCriterionTitle.Text = string.Empty;
        foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_", false))
            lblCriterionTitle.Text = (itemId > 0 ? "Edit " : "New ") + surface.surface;

        rptCriterionFields.DataSource = RowFields();
        rptCriterionFields.DataBind();
    }

    /// <summary>
    /// Saves the row shown: refuses it when a required field is empty; otherwise creates the
    /// surface item (a new row), writes each field's value and the ParentSurfaceItemId link, and
    /// rewrites the row in the child surface's query table. Returns the child surface's recId (so
    /// the form can bind that grid again), or 0 when nothing was saved.
    /// </summary>
    public int SaveCriterionFeedback()
    {
        try
        {
            if (SurfaceId <= 0)
                return 0;

            oUser user = handler.ReturnUser();
            Dictionary<int, oSurfaceField> fields = new Dictionary<int, oSurfaceField>();
            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", SurfaceId + ",1", "sequence", "pal_", false))
                fields[field.recId] = field;

            // the values entered, refused when a required one is empty
            List<KeyValuePair<oSurfaceField, RepeaterItem>> entries = new List<KeyValuePair<oSurfaceField, RepeaterItem>>();
            foreach (RepeaterItem row in rptCriterionFields.Items)
            {
                int fieldId;
                int.TryParse(((HiddenField)row.FindControl("hfFieldId")).Value, out fieldId);
                if (!fields.ContainsKey(fieldId))
                    continue;
                oSurfaceField field = fields[fieldId];
                if (field.required && EnteredValue(field, row) == string.Empty)
                {
                    lblCriterionResult.Text = HtmlEncode(field.surfaceFieldDisplay) + " is required.";
                    return 0;
                }
                entries.Add(new KeyValuePair<oSurfaceField, RepeaterItem>(field, row));
            }

            // the row's surface item
            oSurfaceItem item = null;
            if (ItemId > 0)
                foreach (oSurfaceItem found in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", ItemId.ToString(), "", "pal_", false))
                    item = found;
            if (item == null)
            {
                item = new oSurfaceItem();
                item.surfaceId = SurfaceId;
                item.isActive = true;
                item.createdBy = user.recId;
                item.dateCreated = DateTime.Now;
                item.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), item, "pal_", false);
                if (item.recId <= 0)
                    return 0;
                ItemId = item.recId;
            }
            else
            {
                item.updatedBy = user.recId;
                item.dateUpdated = DateTime.Now;
                xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSurfaceItem), item, "pal_", false);
            }

            foreach (KeyValuePair<oSurfaceField, RepeaterItem> entry in entries)
            {
                oSurfaceFieldData data = FieldData(item.recId, entry.Key);
                SetValue(data, entry.Key, entry.Value);
                SaveFieldData(data);
            }

            // the link to the parent item
            foreach (oSurfaceField field in fields.Values)
                if (field.surfaceFieldName.Equals("ParentSurfaceItemId", StringComparison.OrdinalIgnoreCase))
                {
                    oSurfaceFieldData data = FieldData(item.recId, field);
                    data.surfaceFieldValueNum = ParentItemId;
                    SaveFieldData(data);
                }

            xData.SaveSurfaceItemToQueryTable(SurfaceId, item.recId, false, false);
            return SurfaceId;
        }
        catch (Exception ex)
        {
            exception.HandleException("Criterion feedback:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            lblCriterionResult.Text = "The row could not be saved.";
            return 0;
        }
    }

    #endregion

    #region Events

    /// <summary>
    /// Shows the editor of the field's type with the row's value: a pick list (pick list or radio
    /// list fields) or a text box (multi-line for text areas and notes).
    /// </summary>
    protected void rptCriterionFields_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType != ListItemType.Item && e.Item.ItemType != ListItemType.AlternatingItem)
            return;

        oSurfaceField field = (oSurfaceField)e.Item.DataItem;
        TextBox txtValue = (TextBox)e.Item.FindControl("txtValue");
        DropDownList ddlValue = (DropDownList)e.Item.FindControl("ddlValue");
        oSurfaceFieldData data = FieldData(ItemId, field);

        bool isList = IsList(field);
        txtValue.Visible = !isList;
        ddlValue.Visible = isList;
        if (isList)
        {
            ddlValue.Items.Add(new ListItem("Select", ""));
            foreach (ListItem option in Options(field))
                ddlValue.Items.Add(option);
            string selected = data.surfaceFieldLookupID > 0 ? data.surfaceFieldLookupID.ToString() : data.surfaceFieldValueChar;
            if (ddlValue.Items.FindByValue(selected ?? string.Empty) != null)
                ddlValue.SelectedValue = selected;
        }
        else
        {
            if (field.surfaceFieldTypeId == 20 || field.surfaceFieldTypeId == 21)
            {
                txtValue.TextMode = TextBoxMode.MultiLine;
                txtValue.Rows = 4;
            }
            switch (field.surfaceFieldTypeId)
            {
                case 4: txtValue.Text = data.recId > 0 ? data.surfaceFieldValueNum.ToString() : string.Empty; break;
                case 5: txtValue.Text = data.recId > 0 ? data.surfaceFieldValueDecimal.ToString() : string.Empty; break;
                default: txtValue.Text = data.surfaceFieldValueChar; break;
            }
        }
    }

    #endregion

    #region Helpers

    /// <summary>
    /// The fields a row is entered with: the child surface's active fields, except its tabs, groups
    /// and the ParentSurfaceItemId link.
    /// </summary>
    private ArrayList RowFields()
    {
        ArrayList fields = new ArrayList();
        foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", SurfaceId + ",1", "sequence", "pal_", false))
        {
            if (field.surfaceFieldTypeId == 1 || field.surfaceFieldTypeId == 2 || field.surfaceFieldTypeId == 16)
                continue;
            if (field.surfaceFieldName.Equals("ParentSurfaceItemId", StringComparison.OrdinalIgnoreCase))
                continue;
            fields.Add(field);
        }
        return fields;
    }

    private static bool IsList(oSurfaceField field)
    {
        return field.surfaceFieldTypeId == 6 || field.surfaceFieldTypeId == 9;
    }

    /// <summary>
    /// The choices of a pick list: for the "..._Number" field, the numbers of the FromSurfaceId
    /// surface's rows under the parent item (else its rows without a parent), stored as text;
    /// otherwise, and when that surface gives none, the field's lookups (stored by recId).
    /// </summary>
    private List<ListItem> Options(oSurfaceField field)
    {
        List<ListItem> options = new List<ListItem>();
        if (field.surfaceFieldName.EndsWith("_Number") && FromSurfaceId > 0)
        {
            foreach (oSurfaceField numberField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", FromSurfaceId + ",1", "sequence", "pal_", false))
            {
                if (!numberField.surfaceFieldName.EndsWith("_Number"))
                    continue;
                DataTable rows = xData.GetChildSurfaceQueryData(FromSurfaceId, ParentItemId, 0, false);
                if (rows.Rows.Count == 0)
                    rows = xData.GetChildSurfaceQueryData(FromSurfaceId, 0, 0, false);
                if (rows.Columns.Contains(numberField.surfaceFieldName))
                    foreach (DataRow row in rows.Rows)
                    {
                        string number = Convert.ToString(row[numberField.surfaceFieldName]);
                        if (number != string.Empty && options.Find(o => o.Value == number) == null)
                            options.Add(new ListItem(number, number));
                    }
                break;
            }
            // in question order: 1.2 before 1.10
            options.Sort((a, b) => NumberKey(a.Value).CompareTo(NumberKey(b.Value)));
        }
        if (options.Count == 0)
            foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,isActive", field.lookupCategory + ",1", "recId", "pal_", false))
                options.Add(new ListItem(lookup.display, lookup.recId.ToString()));
        return options;
    }

    /// <summary>
    /// A number's sort key: each dotted part padded, so "1.2" sorts before "1.10".
    /// </summary>
    private static string NumberKey(string number)
    {
        return string.Join(".", number.Split('.').Select(part => part.PadLeft(6, '0')));
    }

    /// <summary>
    /// The value entered for the field in its row (empty when none).
    /// </summary>
    private static string EnteredValue(oSurfaceField field, RepeaterItem row)
    {
        if (IsList(field))
            return ((DropDownList)row.FindControl("ddlValue")).SelectedValue.Trim();
        return ((TextBox)row.FindControl("txtValue")).Text.Trim();
    }

    /// <summary>
    /// Puts the entered value into the column the field's type keeps it in: a lookup's recId (and
    /// its display), a chosen number as text, whole numbers, decimals, or text.
    /// </summary>
    private static void SetValue(oSurfaceFieldData data, oSurfaceField field, RepeaterItem row)
    {
        string value = EnteredValue(field, row);
        if (IsList(field))
        {
            DropDownList ddlValue = (DropDownList)row.FindControl("ddlValue");
            int lookupId;
            bool isLookup = !field.surfaceFieldName.EndsWith("_Number") || ddlValue.SelectedItem == null || ddlValue.SelectedItem.Text != value;
            if (isLookup && int.TryParse(value, out lookupId))
            {
                data.surfaceFieldLookupID = lookupId;
                data.surfaceFieldValueChar = ddlValue.SelectedItem.Text;
            }
            else
            {
                data.surfaceFieldLookupID = 0;
                data.surfaceFieldValueChar = value;
            }
            return;
        }
        switch (field.surfaceFieldTypeId)
        {
            case 4:
                int number;
                int.TryParse(value, out number);
                data.surfaceFieldValueNum = number;
                break;
            case 5:
                decimal amount;
                decimal.TryParse(value, out amount);
                data.surfaceFieldValueDecimal = amount;
                break;
            default:
                data.surfaceFieldValueChar = value;
                break;
        }
    }

    /// <summary>
    /// The row's stored value of the field, or a new value row for it.
    /// </summary>
    private oSurfaceFieldData FieldData(int itemId, oSurfaceField field)
    {
        if (itemId > 0)
            foreach (oSurfaceFieldData found in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", itemId + "," + field.recId, "recId", "pal_", false))
                return found;

        oSurfaceFieldData data = new oSurfaceFieldData();
        data.surfaceId = field.surfaceId;
        data.surfaceItemId = itemId;
        data.surfaceFieldID = field.recId;
        data.surfaceFieldName = field.surfaceFieldName;
        data.surfaceFieldValueChar = string.Empty;
        data.surfaceFieldValueDate = new DateTime(1900, 1, 1);
        data.surfaceFieldValueTime = new DateTime(1900, 1, 1);
        return data;
    }

    private static void SaveFieldData(oSurfaceFieldData data)
    {
        if (data.recId > 0)
            xData.UpdateTyped("recId", data.recId.ToString(), typeof(oSurfaceFieldData), data, "pal_", false);
        else
            data.recId = xData.SaveTyped("recId", typeof(oSurfaceFieldData), data, "pal_", false);
    }

    private static string HtmlEncode(string text)
    {
        return System.Web.HttpUtility.HtmlEncode(text);
    }

    #endregion
}
