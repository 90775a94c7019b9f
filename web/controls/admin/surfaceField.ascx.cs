using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// Adds or edits a field of a surface (pal_surfaceField) in design mode. The surface puts itself in
/// Session["surface"] and calls ReloadControl before it opens the field modal; its save buttons call
/// SaveControlData, and on success its close button reloads the form, which then shows the field.
/// The properties the editor does not show (actions, relational lookups, content) keep their values.
/// </summary>
public partial class controls_admin_surfaceField : UserControl
{
    protected Panel pnlSurfaceField;
    protected Label lblFieldTitle;
    protected Label lblFieldName;
    protected TextBox txtFieldName;
    protected Label lblFieldDisplay;
    protected TextBox txtFieldDisplay;
    protected Label lblFieldType;
    protected DropDownList ddlFieldType;
    protected Label lblFieldParent;
    protected DropDownList ddlFieldParent;
    protected Label lblFieldSequence;
    protected TextBox txtFieldSequence;
    protected Label lblFieldAccessLevel;
    protected DropDownList ddlFieldAccessLevel;
    protected Label lblFieldLookupCategory;
    protected DropDownList ddlFieldLookupCategory;
    protected Label lblFieldRelationalSurface;
    protected DropDownList ddlFieldRelationalSurface;
    protected Label lblFieldModule;
    protected DropDownList ddlFieldModule;
    protected Label lblFieldDateType;
    protected DropDownList ddlFieldDateType;
    protected Label lblFieldDefaultValue;
    protected TextBox txtFieldDefaultValue;
    protected CheckBox chkFieldIsActive;
    protected CheckBox chkFieldRequired;
    protected CheckBox chkFieldIsGrid;
    protected CheckBox chkFieldIsFilter;
    protected CheckBox chkFieldIsReadOnly;
    protected CheckBox chkFieldIsUnique;
    protected CheckBox chkFieldIsCloneable;
    protected CheckBox chkFieldIsComparable;
    protected CheckBox chkFieldEnableBulkUpdate;
    protected CheckBox chkFieldIsCurrency;
    protected CheckBox chkFieldDefaultToCurrent;
    protected CheckBox chkFieldIsControlled;
    protected CheckBox chkFieldAlternateView;
    protected CheckBox chkFieldIsHidden;
    protected CheckBox chkFieldIsHiddenFromForm;
    protected CheckBox chkFieldIsHiddenFromView;
    protected CheckBox chkFieldIsHiddenFromWizzard;
    protected Label lblFieldResult;

    /// <summary>
    /// A field name: it becomes the id of the field's controls, so letters, digits and _ only.
    /// </summary>
    private static readonly Regex fieldNamePattern = new Regex("^[A-Za-z_][A-Za-z0-9_]*$");

    /// <summary>
    /// The field being edited (recId 0: a new one), kept across the modal's postbacks.
    /// </summary>
    private oSurfaceField Field
    {
        get { return (oSurfaceField)ViewState["Field"]; }
        set { ViewState["Field"] = value; }
    }

    #region Methods called by the surfaces

    /// <summary>
    /// Shows a field of the surface in Session["surface"] for editing. isNew starts a new field from
    /// the one given (the surfaces preset its type and the group it goes in), else the field given
    /// is edited. isReloadLookups only refills the picklists (after the picklist or category modal
    /// closed), keeping the field and what was typed.
    /// </summary>
    public void ReloadControl(bool isNew, oSurfaceField field, bool isReloadLookups = false)
    {
        if (isReloadLookups)
        {
            BindLookupCategories(ddlFieldLookupCategory.SelectedValue);
            return;
        }

        oSurface surface = (oSurface)Session["surface"];
        field = field ?? new oSurfaceField();
        if (field.surfaceId == 0 && surface != null)
            field.surfaceId = surface.recId;

        if (isNew)
        {
            field.recId = 0;
            field.isActive = true;
            if (field.surfaceFieldTypeId == 0)
                field.surfaceFieldTypeId = (int)pNums.FieldType.Textbox;
            if (field.accessLevel == 0)
                field.accessLevel = (int)pNums.UserType.User;
            if (field.sequence == 0)
                foreach (oSurfaceField last in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", field.surfaceId.ToString(), "sequence DESC", "pal_", false))
                {
                    field.sequence = last.sequence + 1;
                    break;
                }
        }

        Field = field;
        lblFieldTitle.Text = Server.HtmlEncode((field.recId > 0 ? "Edit field " + field.surfaceFieldName : "New field") + (surface == null ? string.Empty : " of " + surface.name));
        lblFieldResult.Text = string.Empty;
        BindLists(field);
        ShowField(field);
    }

    /// <summary>
    /// Saves the field from the editor (adds it, or updates it once saved); false, with the reason
    /// shown, when no surface is open, the name is not a valid identifier or another field of the
    /// surface already has it, or the position is not a whole number.
    /// </summary>
    public bool SaveControlData()
    {
        oSurfaceField field = Field ?? new oSurfaceField();
        if (field.surfaceId == 0 && Session["surface"] != null)
            field.surfaceId = ((oSurface)Session["surface"]).recId;
        if (field.surfaceId <= 0)
        {
            lblFieldResult.Text = "Open a surface first.";
            return false;
        }

        string name = txtFieldName.Text.Trim();
        if (!fieldNamePattern.IsMatch(name))
        {
            lblFieldResult.Text = "Give the field a name of letters, digits and _ (not starting with a digit).";
            return false;
        }
        bool taken = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", field.surfaceId.ToString(), "", "pal_", false)
            .Cast<oSurfaceField>()
            .Any(f => f.recId != field.recId && string.Equals(f.surfaceFieldName, name, StringComparison.OrdinalIgnoreCase));
        if (taken)
        {
            lblFieldResult.Text = "Another field of this surface is named " + Server.HtmlEncode(name) + ".";
            return false;
        }
        int sequence = 0;
        if (txtFieldSequence.Text.Trim() != string.Empty && !int.TryParse(txtFieldSequence.Text.Trim(), out sequence))
        {
            lblFieldResult.Text = "The position must be a whole number.";
            return false;
        }

        field.surfaceFieldName = name;
        field.surfaceFieldDisplay = txtFieldDisplay.Text.Trim() == string.Empty ? name : txtFieldDisplay.Text.Trim();
        field.surfaceFieldTypeId = int.Parse(ddlFieldType.SelectedValue);
        field.parentId = int.Parse(ddlFieldParent.SelectedValue);
        field.sequence = sequence;
        field.accessLevel = int.Parse(ddlFieldAccessLevel.SelectedValue);
        field.lookupCategory = int.Parse(ddlFieldLookupCategory.SelectedValue);
        field.relationalSurface = ddlFieldRelationalSurface.SelectedValue;
        field.controlledValue = ddlFieldModule.SelectedValue;
        field.surfaceDateTypeId = int.Parse(ddlFieldDateType.SelectedValue);
        field.defaultValue = txtFieldDefaultValue.Text;
        field.isActive = chkFieldIsActive.Checked;
        field.required = chkFieldRequired.Checked;
        field.isGrid = chkFieldIsGrid.Checked;
        field.isFilter = chkFieldIsFilter.Checked;
        field.isReadOnly = chkFieldIsReadOnly.Checked;
        field.isUnique = chkFieldIsUnique.Checked;
        field.isCloneable = chkFieldIsCloneable.Checked;
        field.isComparable = chkFieldIsComparable.Checked;
        field.enableBulkUpdate = chkFieldEnableBulkUpdate.Checked;
        field.isCurrency = chkFieldIsCurrency.Checked;
        field.defaultToCurrent = chkFieldDefaultToCurrent.Checked;
        field.isControlled = chkFieldIsControlled.Checked;
        field.alternateView = chkFieldAlternateView.Checked;
        field.isHidden = chkFieldIsHidden.Checked;
        field.isHiddenFromForm = chkFieldIsHiddenFromForm.Checked;
        field.isHiddenFromView = chkFieldIsHiddenFromView.Checked;
        field.isHiddenFromWizzard = chkFieldIsHiddenFromWizzard.Checked;

        if (field.recId > 0)
            xData.UpdateTyped("recId", field.recId.ToString(), typeof(oSurfaceField), field, "pal_", false);
        else
            field.recId = xData.SaveTyped("recId", typeof(oSurfaceField), field, "pal_", false);

        Field = field;
        lblFieldTitle.Text = Server.HtmlEncode("Edit field " + field.surfaceFieldName);
        lblFieldResult.Text = "Field saved.";
        return true;
    }

    #endregion

    #region Lists

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
            BindLists(Field ?? new oSurfaceField());
    }

    /// <summary>
    /// Fills the editor's lists for a field of its surface.
    /// </summary>
    private void BindLists(oSurfaceField field)
    {
        controls_admin_choices.BindFieldTypes(ddlFieldType);
        controls_admin_choices.BindUserTypes(ddlFieldAccessLevel);

        // the tabs and groups of the surface that a field can sit in
        ddlFieldParent.Items.Clear();
        ddlFieldParent.Items.Add(new ListItem("(none)", "0"));
        foreach (oSurfaceField parent in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", field.surfaceId.ToString(), "sequence", "pal_", false))
            if (parent.recId != field.recId
                && (parent.surfaceFieldTypeId == (int)pNums.FieldType.Tab || parent.surfaceFieldTypeId == (int)pNums.FieldType.Group || parent.surfaceFieldTypeId == (int)pNums.FieldType.GroupHeading))
                ddlFieldParent.Items.Add(new ListItem(parent.surfaceFieldDisplay + " (" + parent.surfaceFieldName + ")", parent.recId.ToString()));

        BindLookupCategories(string.Empty);

        ddlFieldRelationalSurface.Items.Clear();
        ddlFieldRelationalSurface.Items.Add(new ListItem("(none)", string.Empty));
        foreach (oSurface surface in xData.GetTypedCollection("recId", typeof(oSurface), "name", "pal_", false))
            ddlFieldRelationalSurface.Items.Add(new ListItem(surface.name, surface.name));

        ddlFieldModule.Items.Clear();
        ddlFieldModule.Items.Add(new ListItem("(none)", string.Empty));
        foreach (oModule module in xData.GetTypedCollection("recId", typeof(oModule), "module", "pal_", false))
            ddlFieldModule.Items.Add(new ListItem(module.module, module.recId.ToString()));

        ddlFieldDateType.Items.Clear();
        ddlFieldDateType.Items.Add(new ListItem("(none)", "0"));
        ddlFieldDateType.Items.Add(new ListItem("Full date", ((int)pNums.DateType.CUSTOMDATE).ToString()));
        ddlFieldDateType.Items.Add(new ListItem("Month and year", ((int)pNums.DateType.Month_Year).ToString()));
        ddlFieldDateType.Items.Add(new ListItem("Year only", ((int)pNums.DateType.Year_Only).ToString()));
    }

    /// <summary>
    /// Fills the picklists list with the active categories and selects the one given.
    /// </summary>
    private void BindLookupCategories(string selected)
    {
        ddlFieldLookupCategory.Items.Clear();
        ddlFieldLookupCategory.Items.Add(new ListItem("(none)", "0"));
        foreach (oSurfaceLookupCategory category in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory), "isActive", "1", "lookupCategory", "pal_", false))
            ddlFieldLookupCategory.Items.Add(new ListItem(category.lookupCategory, category.recId.ToString()));
        if (ddlFieldLookupCategory.Items.FindByValue(selected) != null)
            ddlFieldLookupCategory.SelectedValue = selected;
    }

    /// <summary>
    /// Puts the field's values into the editor.
    /// </summary>
    private void ShowField(oSurfaceField field)
    {
        txtFieldName.Text = field.surfaceFieldName;
        txtFieldDisplay.Text = field.surfaceFieldDisplay;
        controls_admin_choices.Select(ddlFieldType, field.surfaceFieldTypeId.ToString());
        controls_admin_choices.Select(ddlFieldParent, field.parentId.ToString());
        txtFieldSequence.Text = field.sequence.ToString();
        controls_admin_choices.Select(ddlFieldAccessLevel, field.accessLevel.ToString());
        controls_admin_choices.Select(ddlFieldLookupCategory, field.lookupCategory.ToString());
        controls_admin_choices.Select(ddlFieldRelationalSurface, field.relationalSurface ?? string.Empty);
        controls_admin_choices.Select(ddlFieldModule, field.controlledValue ?? string.Empty);
        controls_admin_choices.Select(ddlFieldDateType, field.surfaceDateTypeId.ToString());
        txtFieldDefaultValue.Text = field.defaultValue;
        chkFieldIsActive.Checked = field.isActive;
        chkFieldRequired.Checked = field.required;
        chkFieldIsGrid.Checked = field.isGrid;
        chkFieldIsFilter.Checked = field.isFilter;
        chkFieldIsReadOnly.Checked = field.isReadOnly;
        chkFieldIsUnique.Checked = field.isUnique;
        chkFieldIsCloneable.Checked = field.isCloneable;
        chkFieldIsComparable.Checked = field.isComparable;
        chkFieldEnableBulkUpdate.Checked = field.enableBulkUpdate;
        chkFieldIsCurrency.Checked = field.isCurrency;
        chkFieldDefaultToCurrent.Checked = field.defaultToCurrent;
        chkFieldIsControlled.Checked = field.isControlled;
        chkFieldAlternateView.Checked = field.alternateView;
        chkFieldIsHidden.Checked = field.isHidden;
        chkFieldIsHiddenFromForm.Checked = field.isHiddenFromForm;
        chkFieldIsHiddenFromView.Checked = field.isHiddenFromView;
        chkFieldIsHiddenFromWizzard.Checked = field.isHiddenFromWizzard;
    }

    #endregion
}
