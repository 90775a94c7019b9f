/*
 * Manages the values of one picklist at a time. The dropdown decides which category is listed,
 * edited and saved into, and LookupId in view state decides whether a save inserts (0) or updates.
 * Click handlers only change the dropdown and the form; OnPreRender then reads the dropdown again
 * and rebinds the value list, so every response shows the category chosen at that moment.
 * ClearLookup is the reset shared by the new button, a category change, a finished save and
 * ReloadControl.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// The values of a picklist (pal_surfaceLookup, categoryId = the pal_surfaceLookupCategory): pick a
/// picklist, then list its values, add one and edit one (display, code, asks a reason, active).
/// ReloadControl refills the picklists after they were changed in the categories modal.
/// </summary>
public partial class controls_admin_surfaceLookups : UserControl
{
    protected Panel pnlLookups;
    protected Label lblLookupCategory;
    protected DropDownList ddlLookupCategory;
    protected Repeater rptLookups;
    protected Panel pnlEditLookup;
    protected Label lblLookupDisplay;
    protected TextBox txtLookupDisplay;
    protected Label lblLookupCode;
    protected TextBox txtLookupCode;
    protected CheckBox chkLookupWantsReason;
    protected CheckBox chkLookupActive;
    protected Button btnSaveLookup;
    protected Button btnNewLookup;
    protected Label lblLookupResult;

    /// <summary>
    /// The value being edited (0: a new one).
    /// </summary>
    private int LookupId
    {
        // Reads 0 until the edit command stores a value's recId.
        get { return ViewState["LookupId"] == null ? 0 : (int)ViewState["LookupId"]; }
        set { ViewState["LookupId"] = value; }
    }

    #region Methods called by the surfaces

    /// <summary>
    /// Refills the picklists (keeping the chosen one when it is still there) and starts a new value.
    /// </summary>
    public void ReloadControl()
    {
        BindCategories();
        ClearLookup();
    }

    #endregion

    #region Events

    protected void Page_Load(object sender, EventArgs e)
    {
        // On postbacks the dropdown keeps its items through view state, so it is filled only on
        // the first load; category edits made elsewhere reach it through ReloadControl.
        if (!IsPostBack)
            BindCategories();
    }

    protected void ddlLookupCategory_SelectedIndexChanged(object sender, EventArgs e)
    {
        // A value loaded from the previous category is dropped, so a save after switching cannot
        // move that value into the new category.
        ClearLookup();
    }

    protected void rptLookups_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        try
        {
            if (e.CommandName != "edit")
                return;

            foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", e.CommandArgument.ToString(), "", "pal_", false))
            {
                LookupId = lookup.recId;
                txtLookupDisplay.Text = lookup.display;
                txtLookupCode.Text = lookup.customCode;
                chkLookupWantsReason.Checked = lookup.wantsReason;
                chkLookupActive.Checked = lookup.isActive;
                lblLookupDisplay.Text = "Value";
                lblLookupResult.Text = string.Empty;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnNewLookup_Click(object sender, EventArgs e)
    {
        ClearLookup();
    }

    protected void btnSaveLookup_Click(object sender, EventArgs e)
    {
        try
        {
            int categoryId;
            // When no category is active the dropdown is empty and SelectedValue is empty;
            // TryParse then leaves 0 and the save is refused.
            int.TryParse(ddlLookupCategory.SelectedValue, out categoryId);
            if (categoryId <= 0)
            {
                lblLookupResult.Text = "Choose a picklist first.";
                return;
            }
            string display = txtLookupDisplay.Text.Trim();
            if (display == string.Empty)
            {
                lblLookupResult.Text = "Give the value a text.";
                return;
            }

            oSurfaceLookup lookup = new oSurfaceLookup();
            // When no stored row matches LookupId, the fresh object is kept; its recId then
            // decides between insert and update.
            foreach (oSurfaceLookup existing in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", LookupId.ToString(), "", "pal_", false))
                lookup = existing;

            // The category comes from the dropdown at save time, not from the stored row.
            lookup.categoryId = categoryId;
            lookup.display = display;
            lookup.customCode = txtLookupCode.Text.Trim();
            lookup.wantsReason = chkLookupWantsReason.Checked;
            lookup.isActive = chkLookupActive.Checked;
            if (lookup.recId > 0)
                xData.UpdateTyped("recId", lookup.recId.ToString(), typeof(oSurfaceLookup), lookup, "pal_", false);
            else
                lookup.recId = xData.SaveTyped("recId", typeof(oSurfaceLookup), lookup, "pal_", false);

            // Clearing comes before the message because ClearLookup empties lblLookupResult; it
            // also resets LookupId, so the next save adds a new value.
            ClearLookup();
            lblLookupResult.Text = "Value saved.";
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);

        int categoryId;
        int.TryParse(ddlLookupCategory.SelectedValue, out categoryId);
        // Without a chosen category the edit panel is hidden and the repeater is bound to null,
        // which renders no rows.
        pnlEditLookup.Visible = categoryId > 0;
        rptLookups.DataSource = categoryId > 0
            ? xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId", categoryId.ToString(), "display", "pal_", false)
            : null;
        rptLookups.DataBind();
        // The hint is written only when nothing else was, so a validation or save message from
        // this postback is not replaced.
        if (categoryId <= 0 && lblLookupResult.Text == string.Empty)
            lblLookupResult.Text = "Add a picklist first.";
    }

    #endregion

    #region Lookups

    /// <summary>
    /// Fills the picklists list with the active categories, keeping the chosen one.
    /// </summary>
    private void BindCategories()
    {
        // The selected value is read before Items.Clear, which loses it.
        string selected = ddlLookupCategory.SelectedValue;
        ddlLookupCategory.Items.Clear();
        // Only active categories are offered, so a category deactivated in the categories control
        // disappears from this list.
        foreach (oSurfaceLookupCategory category in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory), "isActive", "1", "lookupCategory", "pal_", false))
            ddlLookupCategory.Items.Add(new ListItem(category.lookupCategory, category.recId.ToString()));
        // Setting SelectedValue to a value the list lacks would throw, so it is set only when that
        // category is still present; otherwise the first item stays selected.
        if (ddlLookupCategory.Items.FindByValue(selected) != null)
            ddlLookupCategory.SelectedValue = selected;
    }

    /// <summary>
    /// Empties the value's inputs for a new value.
    /// </summary>
    private void ClearLookup()
    {
        LookupId = 0;
        txtLookupDisplay.Text = string.Empty;
        txtLookupCode.Text = string.Empty;
        chkLookupWantsReason.Checked = false;
        chkLookupActive.Checked = true;
        lblLookupDisplay.Text = "New value";
        lblLookupResult.Text = string.Empty;
    }

    #endregion
}
