/*
 * Edits picklist categories in place. The edit command copies a stored row into the form and keeps
 * its recId in view state. The save button writes the form back, inserting when that recId is 0
 * and updating otherwise. The list is rebound in OnPreRender, after every click handler has run,
 * so a save shows up in the same response. Failures are logged with the signed-in user and send
 * the browser to the error page.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// The picklists (pal_surfaceLookupCategory: a category of pal_surfaceLookup values): lists them,
/// adds one and edits one (its name and active flag). It needs nothing set: the surface shows it in
/// its categories modal and, when that closes, reloads the field editor and the picklist values.
/// </summary>
public partial class controls_admin_surfaceLookupCategories : UserControl
{
    protected Panel pnlLookupCategories;
    protected Repeater rptCategories;
    protected Label lblCategoryName;
    protected TextBox txtCategoryName;
    protected CheckBox chkCategoryActive;
    protected Button btnSaveCategory;
    protected Button btnNewCategory;
    protected Label lblCategoryResult;

    /// <summary>
    /// The category being edited (0: a new one).
    /// </summary>
    private int CategoryId
    {
        // View state keeps the id across postbacks; before any edit or save it reads as 0, so the
        // form starts as a new category.
        get { return ViewState["CategoryId"] == null ? 0 : (int)ViewState["CategoryId"]; }
        set { ViewState["CategoryId"] = value; }
    }

    #region Events

    protected void rptCategories_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        try
        {
            if (e.CommandName != "edit")
                return;

            // When the query returns no row, the loop body never runs and the form is left
            // unchanged.
            foreach (oSurfaceLookupCategory category in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory), "recId", e.CommandArgument.ToString(), "", "pal_", false))
            {
                CategoryId = category.recId;
                txtCategoryName.Text = category.lookupCategory;
                chkCategoryActive.Checked = category.isActive;
                lblCategoryName.Text = "Picklist";
                lblCategoryResult.Text = string.Empty;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookupCategories:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false lets the response finish instead of ending the thread, so the catch
            // block returns normally.
            Response.Redirect("/error", false);
        }
    }

    protected void btnNewCategory_Click(object sender, EventArgs e)
    {
        CategoryId = 0;
        txtCategoryName.Text = string.Empty;
        chkCategoryActive.Checked = true;
        lblCategoryName.Text = "New picklist";
        lblCategoryResult.Text = string.Empty;
    }

    protected void btnSaveCategory_Click(object sender, EventArgs e)
    {
        try
        {
            string name = txtCategoryName.Text.Trim();
            // The name is trimmed first, so a name made only of spaces is refused too.
            if (name == string.Empty)
            {
                lblCategoryResult.Text = "Give the picklist a name.";
                return;
            }

            oSurfaceLookupCategory category = new oSurfaceLookupCategory();
            // For an id with no stored row, the fresh object is kept.
            foreach (oSurfaceLookupCategory existing in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory), "recId", CategoryId.ToString(), "", "pal_", false))
                category = existing;

            category.lookupCategory = name;
            category.isActive = chkCategoryActive.Checked;
            if (category.recId > 0)
                xData.UpdateTyped("recId", category.recId.ToString(), typeof(oSurfaceLookupCategory), category, "pal_", false);
            else
                category.recId = xData.SaveTyped("recId", typeof(oSurfaceLookupCategory), category, "pal_", false);

            // Keeping the recId that SaveTyped returned means a second click on save updates this
            // category rather than inserting a copy.
            CategoryId = category.recId;
            lblCategoryName.Text = "Picklist";
            lblCategoryResult.Text = "Picklist saved.";
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookupCategories:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        // No isActive criterion is passed here, so inactive categories stay listed and can be
        // edited back to active, unlike the picklist dropdown of the values control.
        rptCategories.DataSource = xData.GetTypedCollection("recId", typeof(oSurfaceLookupCategory), "lookupCategory", "pal_", false);
        rptCategories.DataBind();
    }

    #endregion
}
