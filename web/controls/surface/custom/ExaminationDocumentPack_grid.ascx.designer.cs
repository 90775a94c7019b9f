// The controls of ExaminationDocumentPack_grid.ascx that no piece of the class in src/ declares (the markup's designer file).

public partial class controls_surface_custom_ExaminationDocumentPack_grid
{
    protected global::System.Web.UI.WebControls.LinkButton btnBulkUpdate;
    protected global::System.Web.UI.WebControls.LinkButton btnEdit;
    protected global::System.Web.UI.WebControls.LinkButton btnNew;
    protected global::System.Web.UI.WebControls.LinkButton btnPageBack;
    protected global::System.Web.UI.WebControls.LinkButton btnPageNext;
    protected global::System.Web.UI.WebControls.DropDownList ddNoteCustom;
    protected global::System.Web.UI.WebControls.DropDownList ddSurfaceEntries;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divFilterColumns;
    protected global::System.Web.UI.WebControls.HiddenField hfFieldNameNote;
    protected global::System.Web.UI.WebControls.Label lblBulkUpdateResult;
    protected global::System.Web.UI.WebControls.Label lblCount;
    protected global::System.Web.UI.WebControls.Label lblPageCount;
    protected global::System.Web.UI.WebControls.LinkButton lnkGridView;
    protected global::System.Web.UI.WebControls.Panel pnlBulkUpdate;
    protected global::System.Web.UI.WebControls.Panel pnlBulkUpdateResult;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceCompare;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceGrid;
    protected global::Telerik.Web.UI.RadEditor radNewNote;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txbPageNumber;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txbSearchSurface;
    protected global::System.Web.UI.UpdatePanel upBulkUpdate;
    protected global::System.Web.UI.UpdatePanel upHeading;
    protected global::System.Web.UI.UpdatePanel upSurface;
}
