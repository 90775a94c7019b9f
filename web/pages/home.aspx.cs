/*
 * Greets the signed-in user by name and binds all canvases to the repeater, or sends a user whose
 * recId is zero to sign-in instead.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;

/// <summary>
/// the start page: lists the canvases
/// </summary>
public partial class pages_home : Page
{
    protected Label lblUser;
    protected Repeater rptCanvases;

    protected void Page_Load(object sender, EventArgs e)
    {
        oUser user = handler.ReturnUser();
        if (user.recId == 0)
        {
            Response.Redirect("/signin", false);
            // Redirect with false does not end the request, so this return skips the greeting and
            // the binding.
            return;
        }
        lblUser.Text = Server.HtmlEncode(user.name + " " + user.surname);
        rptCanvases.DataSource = xData.GetTypedCollection("recId", typeof(oCanvas), "recId");
        rptCanvases.DataBind();
    }
}
