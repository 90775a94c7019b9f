using System.Web.UI.WebControls;
using framework_business;

/// <summary>
/// The fixed choices the design-mode editors (surfaceField, surfaceGrids) offer in their lists:
/// the values the framework stores (pNums) with their captions.
/// </summary>
public static class controls_admin_choices
{
    /// <summary>
    /// Fills a list with the user types (oUser.userType; an access type is the lowest one allowed).
    /// </summary>
    public static void BindUserTypes(DropDownList list)
    {
        list.Items.Clear();
        list.Items.Add(new ListItem("1 - end user", ((int)pNums.UserType.User).ToString()));
        list.Items.Add(new ListItem("2 - staff", ((int)pNums.UserType.Staff).ToString()));
        list.Items.Add(new ListItem("3 - senior staff", ((int)pNums.UserType.Proxy).ToString()));
        list.Items.Add(new ListItem("4 - administrator", ((int)pNums.UserType.Administrator).ToString()));
        list.Items.Add(new ListItem("5 - mimic", ((int)pNums.UserType.Mimic).ToString()));
    }

    /// <summary>
    /// Fills a list with the grid edit types (oSurfaceGridOptions.surfaceGridEditTypeId).
    /// </summary>
    public static void BindGridEditTypes(DropDownList list)
    {
        list.Items.Clear();
        list.Items.Add(new ListItem("Form", ((int)pNums.SurfaceGridEditType.Form).ToString()));
        list.Items.Add(new ListItem("Row in the grid", ((int)pNums.SurfaceGridEditType.Row).ToString()));
        list.Items.Add(new ListItem("Whole grid", ((int)pNums.SurfaceGridEditType.Grid).ToString()));
    }

    /// <summary>
    /// Fills a list with the field types (oSurfaceField.surfaceFieldTypeId).
    /// </summary>
    public static void BindFieldTypes(DropDownList list)
    {
        list.Items.Clear();
        list.Items.Add(new ListItem("Tab", ((int)pNums.FieldType.Tab).ToString()));
        list.Items.Add(new ListItem("Group (inside a tab)", ((int)pNums.FieldType.Group).ToString()));
        list.Items.Add(new ListItem("Text box", ((int)pNums.FieldType.Textbox).ToString()));
        list.Items.Add(new ListItem("Whole number", ((int)pNums.FieldType.Number).ToString()));
        list.Items.Add(new ListItem("Decimal / currency", ((int)pNums.FieldType.Decimal).ToString()));
        list.Items.Add(new ListItem("Pick list", ((int)pNums.FieldType.DropDownList).ToString()));
        list.Items.Add(new ListItem("Date", ((int)pNums.FieldType.Date).ToString()));
        list.Items.Add(new ListItem("Check box", ((int)pNums.FieldType.CheckBox).ToString()));
        list.Items.Add(new ListItem("Radio button list", ((int)pNums.FieldType.RadioButtonList).ToString()));
        list.Items.Add(new ListItem("Button", ((int)pNums.FieldType.Button).ToString()));
        list.Items.Add(new ListItem("Child surface grid", ((int)pNums.FieldType.Grid).ToString()));
        list.Items.Add(new ListItem("Attachments", ((int)pNums.FieldType.Attachment).ToString()));
        list.Items.Add(new ListItem("Relational field", ((int)pNums.FieldType.RelatedFields).ToString()));
        list.Items.Add(new ListItem("Calculated field", ((int)pNums.FieldType.Calculated).ToString()));
        list.Items.Add(new ListItem("Auto-numbered code", ((int)pNums.FieldType.AutoNumber).ToString()));
        list.Items.Add(new ListItem("Group heading", ((int)pNums.FieldType.GroupHeading).ToString()));
        list.Items.Add(new ListItem("Image upload", ((int)pNums.FieldType.Image).ToString()));
        list.Items.Add(new ListItem("Multi-line text", ((int)pNums.FieldType.TextMultiLine).ToString()));
        list.Items.Add(new ListItem("Notes", ((int)pNums.FieldType.Notes).ToString()));
        list.Items.Add(new ListItem("Address", ((int)pNums.FieldType.Address).ToString()));
        list.Items.Add(new ListItem("Check box list", ((int)pNums.FieldType.CheckBoxList).ToString()));
        list.Items.Add(new ListItem("Controlled field (user control)", ((int)pNums.FieldType.Module).ToString()));
        list.Items.Add(new ListItem("Label", ((int)pNums.FieldType.Label).ToString()));
        list.Items.Add(new ListItem("Multi-select list box", ((int)pNums.FieldType.SelectMultiple).ToString()));
    }

    /// <summary>
    /// Selects a value in a list, adding it (captioned by the value) when the list lacks it, so
    /// that a stored value the list does not name is kept.
    /// </summary>
    public static void Select(DropDownList list, string value)
    {
        if (list.Items.FindByValue(value) == null)
            list.Items.Add(new ListItem(value, value));
        list.ClearSelection();
        list.SelectedValue = value;
    }
}
