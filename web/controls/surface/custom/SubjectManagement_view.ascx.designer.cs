// The controls of SubjectManagement_view.ascx that no piece of the class in src/ declares (the markup's designer file).

public partial class controls_surface_custom_SubjectManagement_view
{
    protected global::System.Web.UI.WebControls.LinkButton btnEdit;
    protected global::System.Web.UI.WebControls.LinkButton btnNew;
    protected global::System.Web.UI.WebControls.Label lblvSubjects_SubjectDetails_Level;
    protected global::System.Web.UI.WebControls.Label lblvSubjects_SubjectDetails_SubjectCode;
    protected global::System.Web.UI.WebControls.Label lblvSubjects_SubjectDetails_SubjectName;
    protected global::System.Web.UI.WebControls.LinkButton lnkBack;
    protected global::System.Web.UI.WebControls.LinkButton lnkCompareView;
    protected global::System.Web.UI.WebControls.LinkButton lnkGridView;
    protected global::System.Web.UI.WebControls.LinkButton lnkRefresh;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceCompare;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceView;
    protected global::System.Web.UI.UpdatePanel upHeading;
    protected global::System.Web.UI.UpdatePanel upSurface;
}
