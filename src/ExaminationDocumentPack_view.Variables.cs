/*
 * Holds the view control's app-relative folder paths for surface controls, shared controls and
 * temporary uploads, plus a flag for whether mail was sent.
 */
using System.Web;
using System.Net.Mail;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using framework_business;



public partial class controls_surface_custom_ExaminationDocumentPack_view : ISurfaceBase
{
    #region Variables

    private const string surfacePath = "~/controls/surface/";
    private const string controlPath = "~/controls/";
    private const string tempPath = "~/upload/temp/";


    /// <summary>
    /// Instance field that starts false for each new control instance.
    /// </summary>
    bool mailSent = false;
    
    #endregion



}
