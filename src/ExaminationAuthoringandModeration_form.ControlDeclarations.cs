    using System;
    using System.Data;
    using System.Web;
    using System.Web.Profile;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Xml.Linq;
using Telerik.Web.UI;
using System.Collections.Generic;
public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : framework_business.ISurfaceBase {

    protected global::System.Web.UI.WebControls.Label lblPanelHeading;

    protected global::System.Web.UI.WebControls.Label lblSurfaceName;

    protected global::System.Web.UI.WebControls.LinkButton btnNew;

    protected global::System.Web.UI.WebControls.LinkButton lnkGridView;

    protected global::System.Web.UI.WebControls.LinkButton lnkRefresh;

    protected global::System.Web.UI.WebControls.LinkButton lnkSave;

    protected global::System.Web.UI.WebControls.LinkButton lnkBack;

    protected global::System.Web.UI.UpdatePanel upHeading;

    protected global::System.Web.UI.WebControls.CheckBox chkToggleLayout;

    protected global::System.Web.UI.WebControls.Button btnNewField;

    protected global::System.Web.UI.WebControls.Label lblPipe1;

    protected global::System.Web.UI.WebControls.Button btnGrid;

    protected global::System.Web.UI.WebControls.Label lblPipe2;

    protected global::System.Web.UI.WebControls.Button btnLookCat;

    protected global::System.Web.UI.WebControls.Panel pnlSurfaceCompare;

    protected global::System.Web.UI.WebControls.ValidationSummary valSumSurface;

    protected global::System.Web.UI.WebControls.Label lblResult;

    protected global::System.Web.UI.WebControls.Panel pnlResult;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelNone_SubjectSummary;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdNone_SubjectSummary;

    protected global::System.Web.UI.WebControls.LinkButton lnkInAdNone_SubjectSummary;

    protected global::System.Web.UI.HtmlControls.HtmlAnchor lnkInMoveNone_SubjectSummary;

    protected global::System.Web.UI.WebControls.Label lblNone_SubjectSummary_SubjectNameLabel;

    protected global::System.Web.UI.WebControls.Label lblNone_SubjectSummary_SubjectNameValue;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelNone_SubjectSummary_SubjectName;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdNone_SubjectSummary_SubjectName;

    protected global::System.Web.UI.WebControls.Panel pnlInlineNone_SubjectSummary_SubjectName;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtNone_SubjectSummary_SubjectName;

    protected global::System.Web.UI.WebControls.Label lblNone_SubjectSummary_LevelLabel;

    protected global::System.Web.UI.WebControls.Label lblNone_SubjectSummary_LevelValue;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelNone_SubjectSummary_Level;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdNone_SubjectSummary_Level;

    protected global::System.Web.UI.WebControls.Panel pnlInlineNone_SubjectSummary_Level;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtNone_SubjectSummary_Level;

    protected global::System.Web.UI.WebControls.Label lblNone_SubjectSummary_DocumentPasswordLabel;

    protected global::System.Web.UI.WebControls.Label lblNone_SubjectSummary_DocumentPasswordValue;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelNone_SubjectSummary_DocumentPassword;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdNone_SubjectSummary_DocumentPassword;

    protected global::System.Web.UI.WebControls.Panel pnlInlineNone_SubjectSummary_DocumentPassword;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtNone_SubjectSummary_DocumentPassword;

    protected global::System.Web.UI.WebControls.Label lblNone_SubjectSummary_StatusLabel;

    protected global::System.Web.UI.WebControls.Label lblNone_SubjectSummary_StatusValue;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelNone_SubjectSummary_Status;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdNone_SubjectSummary_Status;

    protected global::System.Web.UI.WebControls.Panel pnlInlineNone_SubjectSummary_Status;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtNone_SubjectSummary_Status;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divfNone_SubjectSummary;

    protected global::System.Web.UI.UpdatePanel upNone_SubjectSummary;

    protected global::System.Web.UI.WebControls.Label lbl_fSubjectOverview;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl li_fSubjectOverview;

    protected global::System.Web.UI.WebControls.Label lbl_fDocumentsandModeration;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl li_fDocumentsandModeration;

    protected global::System.Web.UI.WebControls.Label lbl_fInternalCollaborationLog;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl li_fInternalCollaborationLog;

    protected global::System.Web.UI.WebControls.Label lbl_fExternalCollaborationLog;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl li_fExternalCollaborationLog;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl fSubjectOverviewHidden72;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelSubjectOverview_SubjectInformation;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdSubjectOverview_SubjectInformation;

    protected global::System.Web.UI.WebControls.LinkButton lnkInAdSubjectOverview_SubjectInformation;

    protected global::System.Web.UI.HtmlControls.HtmlAnchor lnkInMoveSubjectOverview_SubjectInformation;

    protected global::System.Web.UI.WebControls.TextBox SubjectOverview_SubjectInformation_Year;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelSubjectOverview_SubjectInformation_Year;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdSubjectOverview_SubjectInformation_Year;

    protected global::System.Web.UI.WebControls.Panel pnlInlineSubjectOverview_SubjectInformation_Year;

    protected global::System.Web.UI.WebControls.RequiredFieldValidator reqSubjectOverview_SubjectInformation_Year;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtSubjectOverview_SubjectInformation_Year;

    protected global::System.Web.UI.WebControls.DropDownList SubjectOverview_SubjectInformation_Type;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelSubjectOverview_SubjectInformation_Type;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdSubjectOverview_SubjectInformation_Type;

    protected global::System.Web.UI.WebControls.Panel pnlInlineSubjectOverview_SubjectInformation_Type;

    protected global::System.Web.UI.WebControls.RequiredFieldValidator reqSubjectOverview_SubjectInformation_Type;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtSubjectOverview_SubjectInformation_Type;

    protected global::System.Web.UI.WebControls.DropDownList SubjectOverview_SubjectInformation_Level;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelSubjectOverview_SubjectInformation_Level;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdSubjectOverview_SubjectInformation_Level;

    protected global::System.Web.UI.WebControls.Panel pnlInlineSubjectOverview_SubjectInformation_Level;

    protected global::System.Web.UI.WebControls.RequiredFieldValidator reqSubjectOverview_SubjectInformation_Level;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtSubjectOverview_SubjectInformation_Level;

    protected global::System.Web.UI.WebControls.DropDownList SubjectOverview_SubjectInformation_Paper;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelSubjectOverview_SubjectInformation_Paper;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdSubjectOverview_SubjectInformation_Paper;

    protected global::System.Web.UI.WebControls.Panel pnlInlineSubjectOverview_SubjectInformation_Paper;

    protected global::System.Web.UI.WebControls.RequiredFieldValidator reqSubjectOverview_SubjectInformation_Paper;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtSubjectOverview_SubjectInformation_Paper;

    protected global::System.Web.UI.WebControls.DropDownList SubjectOverview_SubjectInformation_SubjectName;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelSubjectOverview_SubjectInformation_SubjectName;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdSubjectOverview_SubjectInformation_SubjectName;

    protected global::System.Web.UI.WebControls.Panel pnlInlineSubjectOverview_SubjectInformation_SubjectName;

    protected global::System.Web.UI.WebControls.RequiredFieldValidator reqSubjectOverview_SubjectInformation_SubjectName;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtSubjectOverview_SubjectInformation_SubjectName;

    protected global::System.Web.UI.WebControls.TextBox SubjectOverview_SubjectInformation_SubjectCode;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelSubjectOverview_SubjectInformation_SubjectCode;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdSubjectOverview_SubjectInformation_SubjectCode;

    protected global::System.Web.UI.WebControls.Panel pnlInlineSubjectOverview_SubjectInformation_SubjectCode;

    protected global::System.Web.UI.WebControls.RequiredFieldValidator reqSubjectOverview_SubjectInformation_SubjectCode;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtSubjectOverview_SubjectInformation_SubjectCode;

    protected global::System.Web.UI.WebControls.DropDownList SubjectOverview_SubjectInformation_Status;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelSubjectOverview_SubjectInformation_Status;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdSubjectOverview_SubjectInformation_Status;

    protected global::System.Web.UI.WebControls.Panel pnlInlineSubjectOverview_SubjectInformation_Status;

    protected global::System.Web.UI.WebControls.RequiredFieldValidator reqSubjectOverview_SubjectInformation_Status;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtSubjectOverview_SubjectInformation_Status;

    protected global::System.Web.UI.WebControls.TextBox SubjectOverview_SubjectInformation_DocumentPassword;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelSubjectOverview_SubjectInformation_DocumentPassword;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdSubjectOverview_SubjectInformation_DocumentPassword;

    protected global::System.Web.UI.WebControls.Panel pnlInlineSubjectOverview_SubjectInformation_DocumentPassword;

    protected global::System.Web.UI.WebControls.RequiredFieldValidator reqSubjectOverview_SubjectInformation_DocumentPassword;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtSubjectOverview_SubjectInformation_DocumentPassword;

    protected global::System.Web.UI.WebControls.TextBox SubjectOverview_SubjectInformation_TimeSinceStatusChange;

    protected global::System.Web.UI.WebControls.PlaceHolder SubjectOverview_SubjectInformation_PasswordPlaceholder;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelSubjectOverview_SubjectInformation_PasswordPlaceholder;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdSubjectOverview_SubjectInformation_PasswordPlaceholder;

    protected global::System.Web.UI.WebControls.Panel pnlInlineSubjectOverview_SubjectInformation_PasswordPlaceholder;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSubjectOverview_SubjectInformation_PasswordPlaceholder;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtSubjectOverview_SubjectInformation_PasswordPlaceholder;

    protected global::System.Web.UI.WebControls.Button SubjectOverview_SubjectInformation_CopyToClipboard;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelSubjectOverview_SubjectInformation_CopyToClipboard;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdSubjectOverview_SubjectInformation_CopyToClipboard;

    protected global::System.Web.UI.WebControls.Panel pnlInlineSubjectOverview_SubjectInformation_CopyToClipboard;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtSubjectOverview_SubjectInformation_CopyToClipboard;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divfSubjectOverview_SubjectInformation;

    protected global::System.Web.UI.UpdatePanel upSubjectOverview_SubjectInformation;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelSubjectOverview_SubjectResources;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdSubjectOverview_SubjectResources;

    protected global::System.Web.UI.WebControls.LinkButton lnkInAdSubjectOverview_SubjectResources;

    protected global::System.Web.UI.HtmlControls.HtmlAnchor lnkInMoveSubjectOverview_SubjectResources;

    protected global::System.Web.UI.WebControls.DropDownList SubjectOverview_SubjectResources_Examiner;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelSubjectOverview_SubjectResources_Examiner;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdSubjectOverview_SubjectResources_Examiner;

    protected global::System.Web.UI.WebControls.Panel pnlInlineSubjectOverview_SubjectResources_Examiner;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtSubjectOverview_SubjectResources_Examiner;

    protected global::System.Web.UI.WebControls.DropDownList SubjectOverview_SubjectResources_InternalModerator;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelSubjectOverview_SubjectResources_InternalModerator;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdSubjectOverview_SubjectResources_InternalModerator;

    protected global::System.Web.UI.WebControls.Panel pnlInlineSubjectOverview_SubjectResources_InternalModerator;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtSubjectOverview_SubjectResources_InternalModerator;

    protected global::System.Web.UI.WebControls.DropDownList SubjectOverview_SubjectResources_Reviewer;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelSubjectOverview_SubjectResources_Reviewer;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdSubjectOverview_SubjectResources_Reviewer;

    protected global::System.Web.UI.WebControls.Panel pnlInlineSubjectOverview_SubjectResources_Reviewer;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtSubjectOverview_SubjectResources_Reviewer;

    protected global::System.Web.UI.WebControls.DropDownList SubjectOverview_SubjectResources_ExternalModerator;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelSubjectOverview_SubjectResources_ExternalModerator;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdSubjectOverview_SubjectResources_ExternalModerator;

    protected global::System.Web.UI.WebControls.Panel pnlInlineSubjectOverview_SubjectResources_ExternalModerator;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtSubjectOverview_SubjectResources_ExternalModerator;

    protected global::System.Web.UI.WebControls.DropDownList SubjectOverview_SubjectResources_AssessmentSpecialist;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelSubjectOverview_SubjectResources_AssessmentSpecialist;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdSubjectOverview_SubjectResources_AssessmentSpecialist;

    protected global::System.Web.UI.WebControls.Panel pnlInlineSubjectOverview_SubjectResources_AssessmentSpecialist;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtSubjectOverview_SubjectResources_AssessmentSpecialist;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divfSubjectOverview_SubjectResources;

    protected global::System.Web.UI.UpdatePanel upSubjectOverview_SubjectResources;

    protected global::System.Web.UI.HtmlControls.HtmlAnchor btnSubjectOverviewLeft;

    protected global::System.Web.UI.HtmlControls.HtmlAnchor btnSubjectOverviewRight;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl fDocumentsandModerationHidden88;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelDocumentsandModeration_ExaminationDocumentPacks;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdDocumentsandModeration_ExaminationDocumentPacks;

    protected global::System.Web.UI.WebControls.LinkButton lnkInAdDocumentsandModeration_ExaminationDocumentPacks;

    protected global::System.Web.UI.HtmlControls.HtmlAnchor lnkInMoveDocumentsandModeration_ExaminationDocumentPacks;

    protected global::System.Web.UI.WebControls.LinkButton btnNewChild_3037_ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks;

    protected global::System.Web.UI.WebControls.Repeater rptExaminationDocumentPackChild0ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks;

    protected global::System.Web.UI.WebControls.Panel pnlSurfaceGrid_3041_ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks;

    protected global::System.Web.UI.UpdatePanel upSurfaceGrid3041_ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks;

    protected global::System.Web.UI.WebControls.Panel pnlInlineExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divfDocumentsandModeration_ExaminationDocumentPacks;

    protected global::System.Web.UI.UpdatePanel upDocumentsandModeration_ExaminationDocumentPacks;

    protected global::System.Web.UI.HtmlControls.HtmlAnchor btnDocumentsandModerationLeft;

    protected global::System.Web.UI.HtmlControls.HtmlAnchor btnDocumentsandModerationRight;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl fInternalCollaborationLogHidden89;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelInternalCollaborationLog_CollaborationLogExaminerandInternalModerator;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdInternalCollaborationLog_CollaborationLogExaminerandInternalModerator;

    protected global::System.Web.UI.WebControls.LinkButton lnkInAdInternalCollaborationLog_CollaborationLogExaminerandInternalModerator;

    protected global::System.Web.UI.HtmlControls.HtmlAnchor lnkInMoveInternalCollaborationLog_CollaborationLogExaminerandInternalModerator;

    protected global::controls_module_surfacenotes InternalCollaborationLog_CollaborationLogExaminerandInternalModerator_InternalLogDetails;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelInternalCollaborationLog_CollaborationLogExaminerandInternalModerator_InternalLogDetails;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdInternalCollaborationLog_CollaborationLogExaminerandInternalModerator_InternalLogDetails;

    protected global::System.Web.UI.WebControls.Panel pnlInlineInternalCollaborationLog_CollaborationLogExaminerandInternalModerator_InternalLogDetails;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtInternalCollaborationLog_CollaborationLogExaminerandInternalModerator_InternalLogDetails;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divfInternalCollaborationLog_CollaborationLogExaminerandInternalModerator;

    protected global::System.Web.UI.UpdatePanel upInternalCollaborationLog_CollaborationLogExaminerandInternalModerator;

    protected global::System.Web.UI.HtmlControls.HtmlAnchor btnInternalCollaborationLogLeft;

    protected global::System.Web.UI.HtmlControls.HtmlAnchor btnInternalCollaborationLogRight;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl fExternalCollaborationLogHidden90;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelExternalCollaborationLog_CollaborationLogAllStakeholders;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdExternalCollaborationLog_CollaborationLogAllStakeholders;

    protected global::System.Web.UI.WebControls.LinkButton lnkInAdExternalCollaborationLog_CollaborationLogAllStakeholders;

    protected global::System.Web.UI.HtmlControls.HtmlAnchor lnkInMoveExternalCollaborationLog_CollaborationLogAllStakeholders;

    protected global::controls_module_surfacenotes ExternalCollaborationLog_CollaborationLogAllStakeholders_ExternalLogDetails;

    protected global::System.Web.UI.WebControls.LinkButton lnkInDelExternalCollaborationLog_CollaborationLogAllStakeholders_ExternalLogDetails;

    protected global::System.Web.UI.WebControls.LinkButton lnkInEdExternalCollaborationLog_CollaborationLogAllStakeholders_ExternalLogDetails;

    protected global::System.Web.UI.WebControls.Panel pnlInlineExternalCollaborationLog_CollaborationLogAllStakeholders_ExternalLogDetails;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl srtExternalCollaborationLog_CollaborationLogAllStakeholders_ExternalLogDetails;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divfExternalCollaborationLog_CollaborationLogAllStakeholders;

    protected global::System.Web.UI.UpdatePanel upExternalCollaborationLog_CollaborationLogAllStakeholders;

    protected global::System.Web.UI.HtmlControls.HtmlAnchor btnExternalCollaborationLogLeft;

    protected global::System.Web.UI.HtmlControls.HtmlAnchor btnExternalCollaborationLogRight;

    protected global::System.Web.UI.WebControls.DropDownList ddUserLink;

    protected global::System.Web.UI.WebControls.Panel pnlUserLink;

    protected global::System.Web.UI.WebControls.Button btnPrevious;

    protected global::System.Web.UI.WebControls.Button btnCancelWizzard;

    protected global::System.Web.UI.WebControls.Button btnNext;

    protected global::System.Web.UI.WebControls.Button btnFinish;

    protected global::System.Web.UI.WebControls.Panel pnlWizzardButtons;

    protected global::System.Web.UI.WebControls.Button btnSave;

    protected global::System.Web.UI.HtmlControls.HtmlButton btnSaveDropdown;

    protected global::System.Web.UI.WebControls.LinkButton btnSaveAndNew;

    protected global::System.Web.UI.WebControls.LinkButton btnSaveBack;

    protected global::System.Web.UI.WebControls.LinkButton btnSaveDraft;

    protected global::System.Web.UI.WebControls.Button btnCancel;

    protected global::System.Web.UI.WebControls.Panel pnlFormButtons;

    protected global::System.Web.UI.WebControls.Button btnSaveSingle;

    protected global::System.Web.UI.WebControls.Panel pnlFormButtonsSingleItem;

    protected global::System.Web.UI.UpdatePanel upButtons;

    protected global::System.Web.UI.WebControls.Panel pnlSurfaceForm;

    protected global::System.Web.UI.UpdatePanel upSurface;

    protected global::controls_module_userLink userLink;

    protected global::Telerik.Web.UI.RadAsyncUpload radUpload;

    protected global::Telerik.Web.UI.RadProgressManager radProgress;

    protected global::System.Web.UI.WebControls.Panel pnlFiles;

    protected global::System.Web.UI.WebControls.HiddenField hfFieldNameFile;

    protected global::System.Web.UI.WebControls.Button btnCloseFileModal;

    protected global::System.Web.UI.UpdatePanel upAddFile;

    protected global::controls_admin_attachments files;

    protected global::controls_module_surfacenotes notes;

    protected global::Telerik.Web.UI.RadEditor radNewNote;

    protected global::Telerik.Web.UI.RadAsyncUpload radUploadNotes;

    protected global::Telerik.Web.UI.RadProgressManager radProgressNotes;

    protected global::System.Web.UI.WebControls.Label lblNoteTypeCustom;

    protected global::System.Web.UI.WebControls.DropDownList ddNoteCustom;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divNoteCustom;

    protected global::System.Web.UI.WebControls.Panel pnlNotes;

    protected global::System.Web.UI.WebControls.HiddenField hfFieldNameNote;

    protected global::System.Web.UI.WebControls.Button btnCancelNote;

    protected global::System.Web.UI.WebControls.Button btnSaveNote;

    protected global::System.Web.UI.UpdatePanel upAddNote;

    protected global::controls_admin_imageUpload imageUpload;

    protected global::System.Web.UI.WebControls.ValidationSummary sumBulkUpdate;

    protected global::System.Web.UI.WebControls.Label lblBulkUpdateResult;

    protected global::System.Web.UI.WebControls.Panel pnlBulkUpdateResult;

    protected global::System.Web.UI.WebControls.Panel pnlBulkUpdate;

    protected global::System.Web.UI.UpdatePanel upBulkUpdate;

    protected global::System.Web.UI.WebControls.Button btnSaveBulkUpdate;

    protected global::System.Web.UI.WebControls.Label lblModCleanTitle;

    protected global::System.Web.UI.WebControls.Literal litModCleanBody;

    protected global::controls_admin_surfaceField surfaceField;

    protected global::System.Web.UI.WebControls.Button btnSaveField;

    protected global::System.Web.UI.WebControls.Button btnCloseField;

    protected global::System.Web.UI.UpdatePanel upSurfaceField;

    protected global::controls_admin_surfaceLookups surfaceLookups1;

    protected global::System.Web.UI.WebControls.Button btnClosePicklist;

    protected global::System.Web.UI.UpdatePanel upLookups;

    protected global::controls_admin_surfaceLookupCategories surfaceLookupCategories1;

    protected global::System.Web.UI.WebControls.Button btnCloseCategory;

    protected global::System.Web.UI.UpdatePanel upLookupCategories;

    protected global::controls_admin_surfaceGrids surfaceGrids1;

    protected global::System.Web.UI.UpdatePanel upGridOptions;

    /// <summary>
    /// These are app-relative roots. They must be resolved, for example with ResolveUrl or MapPath,
    /// before they are used as real paths or URLs.
    /// </summary>
    const string surfacePath = "~/controls/surface/";
    const string controlPath = "~/controls/";
    const string tempPath = "~/upload/temp/";

    private bool mailSent = false;

    #region Session and Application Fields

    /// <summary>
    /// Gets the typed Profile object of the class.
    /// </summary>
    /// <value>The typed profile object.</value>
    protected DefaultProfile Profile
    {
        get
        {
            // This cast assumes the configured profile provider yields a DefaultProfile. Any other
            // profile type throws InvalidCastException here.
            return ((DefaultProfile)(this.Context.Profile));
        }
    }

    /// <summary>
    /// Gets the typed Application object of the class.
    /// </summary>
    /// <value>The typed application object.</value>
    protected global::ASP.global_asax ApplicationInstance
    {
        get
        {
            // This cast assumes the running application class is global_asax. Any other type
            // throws InvalidCastException here.
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
#if DUPLICATE_PIECE // built once: the fuller SurfaceGridTotals and SurfaceGridAverages stand in ExaminationAuthoringandModeration_form.NotesAndFieldAdmin.cs
    /// <summary>
    /// These are keyed by surface field name. SetAggregates fills them with zeros before summing,
    /// and they are read for the grid totals display.
    /// </summary>
    public Dictionary<string, decimal> SurfaceGridTotals { get; set; }
    /// <summary>
    /// These hold averages that share keys with SurfaceGridTotals. They are reset alongside the
    /// totals.
    /// </summary>
    public Dictionary<string, decimal> SurfaceGridAverages { get; set; }
#endif

    #endregion
    /// <summary>
    /// Repopulates the form from the item. isView and isNew come from the caller. When isPersisting
    /// is true the form is left untouched, so values posted back are not overwritten.
    /// </summary>
    public override void ReloadControl(oSurfaceItem item, bool isView, bool isNew, bool isPersisting = false)
    {
        oUser user = framework_business.handler.ReturnUser();
        // The whole block runs only when not persisting and the item is either stored (recId above
        // zero) or new. The non-short-circuit | binds tighter than &&, so this reads as
        // !isPersisting && ((recId > 0) | isNew), and both comparisons are always evaluated.
        if (!isPersisting && item.recId > 0 | isNew)
        {
            // && binds tighter than ||. Layout toggling is offered to user types above 3 other
            // than 5, or to a type-5 user whose mimicked type is above 3. So a type-5 user is
            // judged by the type they mimic, not by their own type.
            if (user.userType > 3 && user.userType != (int)pNums.UserType.Mimic || (user.mimicUserType > 3 && user.userType == (int)pNums.UserType.Mimic))
                chkToggleLayout.Visible = true;
            else
            {
                chkToggleLayout.Visible = false;
                // Users who cannot toggle the layout also lose the inline add, edit, delete and
                // move buttons, so they cannot restructure the form.
                EnableInlineButtons(false);
            }

            // A published app fills the form through the custom populate path, and an unpublished
            // one through the standard path. Exactly one of the two runs for each reload.
            if (SurfaceApp.isPublished)
                PopulateSurfaceFormCustom(item, isNew);
            else PopulateSurfaceForm(item, isNew);
            
            CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");//Patient Details
            CalculateAge("Application_PartADETAILSOFAPPLICANT_DateofBirth", "ApplicantInfo_ApplicantInformation_Age");//Applicants Info
            SetPatientType("PatientType_PatientType_PatientType");


            // This runs after population so that the form panel is the one shown once its fields
            // hold the item's values.
            TogglePanels("pnlSurfaceForm");
        }
    }

    /// <summary>
    /// The caller decides whether the save completes, stays a draft, or happens while closing.
    /// </summary>
    public override void SaveControl(bool finish, bool draft, bool closing)
    {
        // Saving is delegated entirely. The finish, draft and closing flags pass through
        // unchanged.
        PerformSave(finish, draft, closing);
    }

    /// <summary>
    /// Sets every aggregated grid field's total and average back to zero, then sums the given table
    /// into them. Only surfaces whose grid options have showAggregate set contribute keys. Fields
    /// from other surfaces already in the dictionaries are left as they were.
    /// </summary>
    private void SetAggregates(DataTable surfaceData, int surfaceId)
    {
        try
        {
            // These are the same dictionary instances as the properties, so the changes below act
            // on the properties directly. If either property is null, the first ContainsKey throws
            // and the catch below redirects to the error page.
            Dictionary<string, decimal> sTotals = SurfaceGridTotals;
            Dictionary<string, decimal> sAverages = SurfaceGridAverages;
            // Each grid option for the surface is examined. If several options have showAggregate
            // set, the inner loops run once per such option, but the remove-then-add below keeps
            // the result to one zeroed entry per field.
            foreach (oSurfaceGridOptions option in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceId.ToString(), "", "pal_", false))
            {
                if (option.showAggregate)
                {
                    foreach (oSurfaceGridAggregate gridAggregate in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridAggregate), "surfaceId", surfaceId.ToString(), "", "pal_", false))
                    {
                        // The query matches on recId, so it yields at most one field for each
                        // aggregate's surfaceFieldId. If it yields none, no key is added for that
                        // aggregate.
                        foreach (oSurfaceField surfaceField in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", gridAggregate.surfaceFieldId.ToString(), "", "pal_", false))
                        {
                            // The key is removed first because Dictionary.Add throws on a
                            // duplicate key. Together with the Add, this makes the step an
                            // idempotent reset to zero. For example, a total left at 42.5 from an
                            // earlier call becomes 0 before summing.
                            if (sTotals.ContainsKey(surfaceField.surfaceFieldName))
                                sTotals.Remove(surfaceField.surfaceFieldName);
                            sTotals.Add(surfaceField.surfaceFieldName, decimal.Zero);
                            // Averages are reset the same way as totals, so both dictionaries
                            // always hold the same field names after this loop.
                            if (sAverages.ContainsKey(surfaceField.surfaceFieldName))
                                sAverages.Remove(surfaceField.surfaceFieldName);
                            sAverages.Add(surfaceField.surfaceFieldName, decimal.Zero);
                        }
                    }
                }
            }
            // This assignment is the same reference, kept so the properties are set even though
            // they were changed in place.
            SurfaceGridTotals = sTotals;
            SurfaceGridAverages = sAverages;
            // Summing must come after the reset. Otherwise the values from a previous call would
            // be added onto the new sums, and a 10 summed twice would read as 20.
            sumDataTable(surfaceData);
        }
        catch (Exception ex)
        {
            // The failure is logged with the method name and the session user. Any error from the
            // data lookups or the summing lands here.
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            // Passing false means the current response is not ended immediately, so no
            // ThreadAbortException is raised. Code after the call in the page lifecycle still
            // runs, but the client is sent to the error page.
            Response.Redirect("/error", false);
        }
        //End setAggregates()
    }
}
