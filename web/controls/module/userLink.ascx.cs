using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// The user a surface item is linked to (pal_surfaceItem.userLink, the recId of a pal_user row; 0 for
/// none): shows the linked user, links another one or removes the link. The surfaces put the item's
/// recId in Session["userLinkItemId"] and call ReloadControl before they open the modal.
/// </summary>
public partial class controls_module_userLink : IControlBase
{
    protected UpdatePanel upUserLink;
    protected Panel pnlUserLink;
    protected Label lblLinkedUser;
    protected DropDownList ddUsers;
    protected Button btnLinkUser;
    protected Button btnRemoveUserLink;
    protected Label lblUserLinkResult;

    /// <summary>
    /// The item whose link is shown (kept across the modal's own postbacks).
    /// </summary>
    private int ItemId
    {
        get { return ViewState["ItemId"] == null ? 0 : (int)ViewState["ItemId"]; }
        set { ViewState["ItemId"] = value; }
    }

    #region Methods called by the surfaces

    /// <summary>
    /// Shows the link of the item in Session["userLinkItemId"].
    /// </summary>
    public override void ReloadControl()
    {
        int itemId;
        int.TryParse(Convert.ToString(Session["userLinkItemId"]), out itemId);
        ItemId = itemId;
        lblUserLinkResult.Text = string.Empty;
        BindUserLink();
    }

    #endregion

    #region Events

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
            BindUserLink();
    }

    protected void btnLinkUser_Click(object sender, EventArgs e)
    {
        try
        {
            int userId;
            int.TryParse(ddUsers.SelectedValue, out userId);
            if (userId <= 0)
            {
                lblUserLinkResult.Text = "Choose a user first.";
                return;
            }
            if (SaveUserLink(userId))
                lblUserLinkResult.Text = "User linked.";
            BindUserLink();
        }
        catch (Exception ex)
        {
            exception.HandleException("userLink:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    protected void btnRemoveUserLink_Click(object sender, EventArgs e)
    {
        try
        {
            if (SaveUserLink(0))
                lblUserLinkResult.Text = "Link removed.";
            BindUserLink();
        }
        catch (Exception ex)
        {
            exception.HandleException("userLink:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }

    #endregion

    #region User link

    /// <summary>
    /// Writes the user into the item's userLink; false when there is no such item.
    /// </summary>
    private bool SaveUserLink(int userId)
    {
        foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", ItemId.ToString(), "", "pal_", false))
        {
            item.userLink = userId;
            return xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSurfaceItem), item, "pal_", false);
        }
        lblUserLinkResult.Text = "Open an item first.";
        return false;
    }

    /// <summary>
    /// Shows the item's linked user and lists the active users to link, the linked one selected.
    /// </summary>
    private void BindUserLink()
    {
        int linkedUserId = 0;
        foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", ItemId.ToString(), "", "pal_", false))
            linkedUserId = item.userLink;

        ddUsers.Items.Clear();
        ddUsers.Items.Add(new ListItem("(choose a user)", "0"));
        lblLinkedUser.Text = "none";
        foreach (oUser user in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "isActive", "1", "name, surname", "pal_", false))
        {
            string display = (user.name + " " + user.surname).Trim() + (string.IsNullOrEmpty(user.email) ? string.Empty : " (" + user.email + ")");
            ddUsers.Items.Add(new ListItem(display, user.recId.ToString()));
            if (user.recId == linkedUserId)
                lblLinkedUser.Text = Server.HtmlEncode(display);
        }
        if (linkedUserId > 0 && ddUsers.Items.FindByValue(linkedUserId.ToString()) != null)
            ddUsers.SelectedValue = linkedUserId.ToString();

        btnRemoveUserLink.Visible = linkedUserId > 0;
    }

    #endregion
}
