// Stand-in for the larger program's sign-in service (not rebuilt here): it lists the seeded users and
// puts the one picked into Session["user"], where handler.ReturnUser() finds it.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;

public partial class pages_signin : Page
{
    protected Repeater rptUsers;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            rptUsers.DataSource = xData.GetTypedCollection("recId", typeof(oUser), "recId");
            rptUsers.DataBind();
        }
    }

    protected void rptUsers_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        foreach (oUser user in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", e.CommandArgument.ToString()))
            Session["user"] = user;
        Response.Redirect("/home", false);
    }
}
