/*
 * Declares the app-relative folders for surface controls, general controls and temporary uploads,
 * plus a per-instance flag recording whether mail has been sent.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Net.Mail;
using System.Web.Services;
using framework_business;
using framework_library;
using Telerik.Web.UI;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : ISurfaceBase
{
    /// <summary>
    /// The leading tilde stands for the web application root when ASP.NET resolves the path.
    /// </summary>
    const string surfacePath = "~/controls/surface/";
    const string controlPath = "~/controls/";
    const string tempPath = "~/upload/temp/";
	private bool mailSent = false;
}
