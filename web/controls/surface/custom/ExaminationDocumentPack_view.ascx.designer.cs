// The controls of ExaminationDocumentPack_view.ascx that no piece of the class in src/ declares (the markup's designer file).

public partial class controls_surface_custom_ExaminationDocumentPack_view
{
    protected global::System.Web.UI.WebControls.LinkButton btnEdit;
    protected global::System.Web.UI.WebControls.LinkButton btnNew;
    protected global::System.Web.UI.WebControls.Label lblvDocumentPackInformation_DocumentPack;
    protected global::System.Web.UI.WebControls.Label lblvDocumentPackInformation_ExternalModerationStatusValue;
    protected global::System.Web.UI.WebControls.Label lblvDocumentPackInformation_InternalModerationStatusValue;
    protected global::System.Web.UI.WebControls.Label lblvDocumentPackInformation_Revision;
    protected global::System.Web.UI.WebControls.Label lblvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance;
    protected global::System.Web.UI.WebControls.Label lblvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance;
    protected global::System.Web.UI.WebControls.Label lblvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance;
    protected global::System.Web.UI.WebControls.Label lblvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance;
    protected global::System.Web.UI.WebControls.Label lblvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance;
    protected global::System.Web.UI.WebControls.Label lblvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance;
    protected global::System.Web.UI.WebControls.Label lblvExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance;
    protected global::System.Web.UI.WebControls.Label lblvExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance;
    protected global::System.Web.UI.WebControls.Label lblvExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance;
    protected global::System.Web.UI.WebControls.Label lblvExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance;
    protected global::System.Web.UI.WebControls.Label lblvExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary;
    protected global::System.Web.UI.HtmlControls.HtmlTextArea lblvExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason;
    protected global::System.Web.UI.HtmlControls.HtmlTextArea lblvExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS;
    protected global::System.Web.UI.WebControls.Label lblvExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance;
    protected global::System.Web.UI.WebControls.Label lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance;
    protected global::System.Web.UI.WebControls.Label lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance;
    protected global::System.Web.UI.WebControls.Label lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance;
    protected global::System.Web.UI.WebControls.Label lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance;
    protected global::System.Web.UI.WebControls.Label lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance;
    protected global::System.Web.UI.WebControls.Label lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance;
    protected global::System.Web.UI.WebControls.Label lblvInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance;
    protected global::System.Web.UI.WebControls.Label lblvInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance;
    protected global::System.Web.UI.WebControls.Label lblvInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance;
    protected global::System.Web.UI.WebControls.Label lblvInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance;
    protected global::System.Web.UI.WebControls.Label lblvInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary;
    protected global::System.Web.UI.HtmlControls.HtmlTextArea lblvInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason;
    protected global::System.Web.UI.HtmlControls.HtmlTextArea lblvInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS;
    protected global::System.Web.UI.WebControls.Label lblvInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance;
    protected global::System.Web.UI.WebControls.LinkButton lnkBack;
    protected global::System.Web.UI.WebControls.LinkButton lnkCompareView;
    protected global::System.Web.UI.WebControls.LinkButton lnkGridView;
    protected global::System.Web.UI.WebControls.LinkButton lnkRefresh;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceCompare;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceView;
    protected global::System.Web.UI.UpdatePanel upHeading;
    protected global::System.Web.UI.UpdatePanel upSurface;
}
