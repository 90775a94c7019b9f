/*
 * Edits the grid options of the surface held in Session["surface"]. ReloadControl loads that
 * surface's first stored options row, or builds defaults when there is none, and keeps it in
 * ViewState through GridOptions. It then fills the lists and puts the values into the controls.
 * The save button checks rows per page, copies the controls back into that same object, and
 * updates or inserts it. ReloadControl has to run before a save; otherwise the save stops with
 * "Open a surface first."
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// The grid options of a surface (pal_surfaceGridOptions, one row per surfaceId): rows per page,
/// default sort, edit type, the allow flags and the lowest user type allowed to add, edit, view,
/// clone and remove. The surface puts itself in Session["surface"] and calls ReloadControl before
/// it opens the modal; the options are saved with the control's own button.
/// </summary>
public partial class controls_admin_surfaceGrids : UserControl
{
    protected Panel pnlGridOptions;
    protected Label lblGridSurface;
    protected Label lblPagingCount;
    protected TextBox txtPagingCount;
    protected Label lblDefaultSort;
    protected TextBox txtDefaultSort;
    protected Label lblEditType;
    protected DropDownList ddlEditType;
    protected CheckBox chkAllowFilter;
    protected CheckBox chkAllowEdit;
    protected CheckBox chkAllowView;
    protected CheckBox chkAllowClone;
    protected CheckBox chkAllowRemove;
    protected CheckBox chkIsTabbed;
    protected CheckBox chkShowAggregate;
    protected CheckBox chkShowWizardStatus;
    protected Label lblAddAccessType;
    protected DropDownList ddlAddAccessType;
    protected Label lblEditAccessType;
    protected DropDownList ddlEditAccessType;
    protected Label lblViewAccessType;
    protected DropDownList ddlViewAccessType;
    protected Label lblCloneAccessType;
    protected DropDownList ddlCloneAccessType;
    protected Label lblRemoveAccessType;
    protected DropDownList ddlRemoveAccessType;
    protected Button btnSaveGridOptions;
    protected Label lblGridOptionsResult;

    /// <summary>
    /// The options being edited (kept across the modal's own postbacks).
    /// </summary>
    private oSurfaceGridOptions GridOptions
    {
        // Null until ReloadControl has found a surface; the save handler depends on that null to
        // refuse saving.
        get { return (oSurfaceGridOptions)ViewState["GridOptions"]; }
        set { ViewState["GridOptions"] = value; }
    }

    #region Methods called by the surfaces

    /// <summary>
    /// Shows the grid options of the surface in Session["surface"] (a surface without options yet
    /// starts from 10 rows per page, form editing and every action allowed to every user).
    /// </summary>
    public void ReloadControl()
    {
        // Clears the message from an earlier save so it does not show against freshly loaded
        // options.
        lblGridOptionsResult.Text = string.Empty;
        oSurface surface = (oSurface)Session["surface"];
        if (surface == null)
        {
            // Clearing the kept options makes a later save stop with a message instead of writing
            // to a surface opened before.
            GridOptions = null;
            lblGridSurface.Text = "Open a surface first.";
            return;
        }

        oSurfaceGridOptions options = null;
        // Only the first row for the surfaceId is used; any further rows are ignored.
        foreach (oSurfaceGridOptions option in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surface.recId.ToString(), "", "pal_", false))
        {
            options = option;
            break;
        }
        if (options == null)
        {
            // A new object here is inserted by the save handler, because the save updates only
            // when recId is above 0.
            options = new oSurfaceGridOptions();
            options.surfaceId = surface.recId;
            options.pagingCount = 10;
            options.surfaceGridEditTypeId = (int)pNums.SurfaceGridEditType.Form;
            options.allowEdit = options.allowView = options.allowClone = options.allowRemove = options.allowFilter = true;
            // User is the first entry of the access lists, so every user type may add, edit, view,
            // clone and remove.
            options.addAccessType = options.editAccessType = options.viewAccessType = options.cloneAccessType = options.removeAccessType = (int)pNums.UserType.User;
        }
        GridOptions = options;

        // The surface's own caption is shown, falling back to its name when that is empty; it is
        // encoded because the label renders it as markup.
        lblGridSurface.Text = Server.HtmlEncode(surface.surface == string.Empty ? surface.name : surface.surface);
        // The lists must be filled before the Select calls below, because Select looks values up
        // in the items; binding afterwards would clear the selections.
        BindLists();
        txtPagingCount.Text = options.pagingCount.ToString();
        txtDefaultSort.Text = options.defaultSort;
        // A stored edit type missing from the list is added, captioned by its number, so saving
        // keeps it.
        controls_admin_choices.Select(ddlEditType, options.surfaceGridEditTypeId.ToString());
        chkAllowFilter.Checked = options.allowFilter;
        chkAllowEdit.Checked = options.allowEdit;
        chkAllowView.Checked = options.allowView;
        chkAllowClone.Checked = options.allowClone;
        chkAllowRemove.Checked = options.allowRemove;
        chkIsTabbed.Checked = options.isTabbed;
        chkShowAggregate.Checked = options.showAggregate;
        chkShowWizardStatus.Checked = options.showWizardStatus;
        controls_admin_choices.Select(ddlAddAccessType, options.addAccessType.ToString());
        controls_admin_choices.Select(ddlEditAccessType, options.editAccessType.ToString());
        controls_admin_choices.Select(ddlViewAccessType, options.viewAccessType.ToString());
        controls_admin_choices.Select(ddlCloneAccessType, options.cloneAccessType.ToString());
        controls_admin_choices.Select(ddlRemoveAccessType, options.removeAccessType.ToString());
    }

    #endregion

    #region Events

    protected void Page_Load(object sender, EventArgs e)
    {
        // On postbacks the items come back from view state; rebinding here would clear them and
        // lose the posted selection.
        if (!IsPostBack)
            BindLists();
    }

    protected void btnSaveGridOptions_Click(object sender, EventArgs e)
    {
        try
        {
            // This is the object kept in ViewState; changes reach the database only through the
            // update or insert below.
            oSurfaceGridOptions options = GridOptions;
            if (options == null)
            {
                lblGridOptionsResult.Text = "Open a surface first.";
                return;
            }

            int pagingCount;
            // A blank or non-numeric entry is rejected, and so is a negative one. For example,
            // "25" gives 25, "0" is kept, and "-1" is refused.
            if (!int.TryParse(txtPagingCount.Text.Trim(), out pagingCount) || pagingCount < 0)
            {
                lblGridOptionsResult.Text = "Rows per page must be a whole number (0: the grid's own choice).";
                return;
            }

            options.pagingCount = pagingCount;
            options.defaultSort = txtDefaultSort.Text.Trim();
            // Every item value is the text of an int, including values added by Select, so these
            // parses succeed.
            options.surfaceGridEditTypeId = int.Parse(ddlEditType.SelectedValue);
            options.allowFilter = chkAllowFilter.Checked;
            options.allowEdit = chkAllowEdit.Checked;
            options.allowView = chkAllowView.Checked;
            options.allowClone = chkAllowClone.Checked;
            options.allowRemove = chkAllowRemove.Checked;
            options.isTabbed = chkIsTabbed.Checked;
            options.showAggregate = chkShowAggregate.Checked;
            options.showWizardStatus = chkShowWizardStatus.Checked;
            options.addAccessType = int.Parse(ddlAddAccessType.SelectedValue);
            options.editAccessType = int.Parse(ddlEditAccessType.SelectedValue);
            options.viewAccessType = int.Parse(ddlViewAccessType.SelectedValue);
            options.cloneAccessType = int.Parse(ddlCloneAccessType.SelectedValue);
            options.removeAccessType = int.Parse(ddlRemoveAccessType.SelectedValue);

            // An insert returns the new recId, which is kept so that a second click updates the
            // same row instead of adding another.
            if (options.recId > 0)
                xData.UpdateTyped("recId", options.recId.ToString(), typeof(oSurfaceGridOptions), options, "pal_", false);
            else
                options.recId = xData.SaveTyped("recId", typeof(oSurfaceGridOptions), options, "pal_", false);

            // Storing the object again keeps the new recId across the modal's postbacks.
            GridOptions = options;
            lblGridOptionsResult.Text = "Grid options saved.";
        }
        catch (Exception ex)
        {
            // Passing false to Redirect lets the request finish without ending the response at
            // once.
            exception.HandleException("surfaceGrids:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion

    /// <summary>
    /// Fills the edit type and access type lists.
    /// </summary>
    private void BindLists()
    {
        // Each Bind call clears its list and refills it, so the five access lists always hold the
        // same five user types.
        controls_admin_choices.BindGridEditTypes(ddlEditType);
        controls_admin_choices.BindUserTypes(ddlAddAccessType);
        controls_admin_choices.BindUserTypes(ddlEditAccessType);
        controls_admin_choices.BindUserTypes(ddlViewAccessType);
        controls_admin_choices.BindUserTypes(ddlCloneAccessType);
        controls_admin_choices.BindUserTypes(ddlRemoveAccessType);
    }
}
