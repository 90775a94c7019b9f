using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// the page behind /pages/{canvas-title}: finds the canvas and its surface and shows the surface's grid,
/// or its form or view for ?mode=form / ?mode=view (the control takes its parcel from the session)
/// </summary>
public partial class pages_surface : Page
{
    private const string customPath = "~/controls/surface/custom/";

    protected Label lblMessage;
    protected PlaceHolder plcSurface;
    protected PlaceHolder plcChildApp;
    protected PlaceHolder plcChildAppSub;

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);

        if (handler.ReturnUser().recId == 0)
        {
            Response.Redirect("/signin", false);
            return;
        }

        // a canvas is named after its surface: the surface's name in lower case, perhaps followed by
        // a status the grid presets as a filter
        string title = handler.GetRoutedData("canvas-title");
        oSurface surface = null;
        foreach (oCanvas canvas in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "name", title))
            foreach (oSurface candidate in xData.GetTypedCollection("recId", typeof(oSurface), "recId"))
                if (title.StartsWith(candidate.name.ToLower()) && (surface == null || candidate.name.Length > surface.name.Length))
                    surface = candidate;
        if (surface == null)
        {
            lblMessage.Text = "There is no canvas named " + Server.HtmlEncode(title) + ".";
            return;
        }

        string kind = Request.QueryString["mode"] == "form" || Request.QueryString["mode"] == "view" ? Request.QueryString["mode"] : "grid";

        // a form or view shows the parcel's surface (a child surface's form is reached on its
        // parent's canvas), or the form of that surface that Session["childAppName"] names (the
        // surface's name and a suffix, e.g. a pack's "_ExamDocs" form); on a postback the control
        // shown before is kept
        string surfaceName = surface.name;
        if (kind != "grid")
        {
            if (IsPostBack && !string.IsNullOrEmpty(Request.Form["hostSurface"]))
                surfaceName = Request.Form["hostSurface"];
            else if (utils.verifySession("SurfaceControlParcel") && ((oSurfaceControlParcel)Session["SurfaceControlParcel"]).SurfaceApp != null)
            {
                surfaceName = ((oSurfaceControlParcel)Session["SurfaceControlParcel"]).SurfaceApp.name;
                string childAppName = utils.verifySession("childAppName") ? Session["childAppName"].ToString() : string.Empty;
                if (childAppName.StartsWith(surfaceName + "_") && System.IO.File.Exists(Server.MapPath(customPath + childAppName + "_" + kind + ".ascx")))
                    surfaceName = childAppName;
                utils.disposeSession("childAppName");
            }
        }
        ClientScript.RegisterHiddenField("hostSurface", surfaceName);

        ISurfaceBase control = (ISurfaceBase)LoadControl(customPath + surfaceName + "_" + kind + ".ascx");
        control.ID = "surface";
        plcSurface.Controls.Add(control);
        if (kind == "grid")
            control.SurfaceApp = surface;

        // a child surface opened in a placeholder during the last request is loaded again, so that
        // its view state and its events find it
        if (IsPostBack)
            foreach (PlaceHolder placeHolder in new[] { plcChildApp, plcChildAppSub })
            {
                string[] child = (Request.Form["host" + placeHolder.ID] ?? string.Empty).Split('|');
                if (child.Length == 2)
                {
                    Control childControl = LoadControl(child[0]);
                    childControl.ID = child[1];
                    placeHolder.Controls.Add(childControl);
                }
            }
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        foreach (PlaceHolder placeHolder in new[] { plcChildApp, plcChildAppSub })
        {
            UserControl child = placeHolder.Controls.Count > 0 ? placeHolder.Controls[0] as UserControl : null;
            ScriptManager.RegisterHiddenField(this, "host" + placeHolder.ID, child == null ? string.Empty : child.AppRelativeVirtualPath + "|" + child.ID);
        }
    }
}
