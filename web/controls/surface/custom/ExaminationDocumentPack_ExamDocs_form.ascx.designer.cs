// The controls of ExaminationDocumentPack_ExamDocs_form.ascx that no piece of the class in src/ declares (the markup's designer file).

public partial class controls_surface_custom_ExaminationDocumentPack_ExamDocs_form
{
    protected global::System.Web.UI.WebControls.Button btnCancelWizzard;
    protected global::System.Web.UI.WebControls.Button btnFinish;
    protected global::System.Web.UI.WebControls.Button btnGrid;
    protected global::System.Web.UI.WebControls.Button btnLookCat;
    protected global::System.Web.UI.WebControls.LinkButton btnNew;
    protected global::System.Web.UI.WebControls.LinkButton btnNewChild_3038_ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid;
    protected global::System.Web.UI.WebControls.Button btnNewField;
    protected global::System.Web.UI.WebControls.Button btnNext;
    protected global::System.Web.UI.WebControls.Button btnPrevious;
    protected global::System.Web.UI.WebControls.Button btnSave;
    protected global::System.Web.UI.WebControls.LinkButton btnSaveAndNew;
    protected global::System.Web.UI.WebControls.LinkButton btnSaveBack;
    protected global::System.Web.UI.WebControls.LinkButton btnSaveDraft;
    protected global::System.Web.UI.WebControls.Button btnSaveSingle;
    protected global::System.Web.UI.WebControls.CheckBox chkToggleLayout;
    protected global::System.Web.UI.WebControls.DropDownList ddNoteCustom;
    protected global::System.Web.UI.WebControls.DropDownList ddUserLink;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divNoteCustom;
    protected global::System.Web.UI.WebControls.TextBox DocumentPackInformation_DocumentPack;
    protected global::System.Web.UI.WebControls.TextBox DocumentPackInformation_Revision;
    protected global::System.Web.UI.WebControls.TextBox ExaminationDocuments_ExaminationDocumentDetails_DocumentName;
    protected global::System.Web.UI.WebControls.Button ExaminationDocuments_ExaminationDocuments_DocumentUploadComplete;
    protected global::System.Web.UI.WebControls.HiddenField hfFieldNameFile;
    protected global::System.Web.UI.WebControls.HiddenField hfFieldNameNote;
    protected global::System.Web.UI.WebControls.Label lblBulkUpdateResult;
    protected global::System.Web.UI.WebControls.Label lblNoteTypeCustom;
    protected global::System.Web.UI.WebControls.Label lblPipe1;
    protected global::System.Web.UI.WebControls.Label lblPipe2;
    protected global::System.Web.UI.WebControls.Label lblResult;
    protected global::System.Web.UI.WebControls.LinkButton lnkBack;
    protected global::System.Web.UI.WebControls.LinkButton lnkRefresh;
    protected global::System.Web.UI.WebControls.LinkButton lnkSave;
    protected global::System.Web.UI.WebControls.Panel pnlBulkUpdate;
    protected global::System.Web.UI.WebControls.Panel pnlBulkUpdateResult;
    protected global::System.Web.UI.WebControls.Panel pnlFormButtons;
    protected global::System.Web.UI.WebControls.Panel pnlFormButtonsSingleItem;
    protected global::System.Web.UI.WebControls.Panel pnlResult;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceCompare;
    protected global::System.Web.UI.WebControls.Panel pnlWizzardButtons;
    protected global::Telerik.Web.UI.RadEditor radNewNote;
    protected global::controls_admin_surfaceField surfaceField;
    protected global::controls_admin_surfaceGrids surfaceGrids1;
    protected global::controls_admin_surfaceLookups surfaceLookups1;
    protected global::System.Web.UI.UpdatePanel upAddFile;
    protected global::System.Web.UI.UpdatePanel upAddNote;
    protected global::System.Web.UI.UpdatePanel upBulkUpdate;
    protected global::System.Web.UI.UpdatePanel upButtons;
    protected global::System.Web.UI.UpdatePanel upExamDoc;
    protected global::System.Web.UI.UpdatePanel upHeading;
    protected global::System.Web.UI.UpdatePanel upSurface;
    protected global::System.Web.UI.UpdatePanel upSurfaceField;
}
