// The controls of SubjectManagement_grid.ascx that no piece of the class in src/ declares (the markup's designer file).

public partial class controls_surface_custom_SubjectManagement_grid
{
    protected global::System.Web.UI.WebControls.LinkButton btnBulkUpdate;
    protected global::System.Web.UI.WebControls.LinkButton btnEdit;
    protected global::System.Web.UI.WebControls.LinkButton btnNew;
    protected global::System.Web.UI.WebControls.LinkButton btnPageBack;
    protected global::System.Web.UI.WebControls.LinkButton btnPageNext;
    protected global::System.Web.UI.WebControls.DropDownList ddNoteCustom;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divFilterColumns;
    protected global::System.Web.UI.WebControls.HiddenField hfFieldNameNote;
    protected global::System.Web.UI.WebControls.Label lblCount;
    protected global::System.Web.UI.WebControls.Label lblPageCount;
    protected global::System.Web.UI.WebControls.LinkButton lnkGridView;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceCompare;
    protected global::Telerik.Web.UI.RadEditor radNewNote;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txbSearchSurface;
    protected global::System.Web.UI.UpdatePanel upHeading;
}
