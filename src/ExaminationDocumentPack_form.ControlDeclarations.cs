/*
 * Declares protected, fully typed references to the server controls of one large Web Forms
 * surface, plus three application-relative folder constants and a per-request flag. The class is
 * partial, so any other part of it can read and write these same fields. ASP.NET's generated class
 * assigns each field whose name matches a control ID when it builds the control tree, and a field
 * with no matching control stays null. The fields fall into runs that share a name suffix: an
 * input or display control sits beside LinkButtons, Panels and HtmlGenericControls, and tabular
 * parts add a Repeater and an UpdatePanel. Nothing here executes, and field order has no effect on
 * behaviour.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Net.Mail;
using Telerik.Web.UI;
using System.Web.Services;
using framework_business;
using framework_library;
using framework = framework_library;

public partial class controls_surface_custom_ExaminationDocumentPack_form : ISurfaceBase
{
    /// <summary>
    /// A Label renders as a span and writes its Text without HTML encoding, so any markup in the
    /// assigned text reaches the browser as markup. The field is protected rather than private
    /// because the class ASP.NET generates from the markup derives from this one and must be able
    /// to assign it.
    /// </summary>
    protected System.Web.UI.WebControls.Label lblPanelHeading;
    /// <summary>
    /// Label text set on one request survives the next postback only through view state. If view
    /// state is off for this control or a parent, the text has to be set again on every request or
    /// it comes back empty.
    /// </summary>
    protected System.Web.UI.WebControls.Label lblSurfaceName;
    /// <summary>
    /// A LinkButton renders an anchor whose href calls the page's __doPostBack script, so it does
    /// nothing in a browser with script disabled. Its Click handler runs on the server only after
    /// every control's posted data has been loaded.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton btnNew;
    /// <summary>
    /// LinkButtons default to CausesValidation true. Clicking this one therefore runs the
    /// validators of its ValidationGroup first, and a handler that checks Page.IsValid sees their
    /// result.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton lnkGridView;
    /// <summary>
    /// Returning false from an OnClientClick script on a LinkButton cancels the postback, and no
    /// server handler runs for that click.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton lnkRefresh;
    protected System.Web.UI.WebControls.LinkButton lnkSave;
    protected System.Web.UI.WebControls.LinkButton lnkBack;
    /// <summary>
    /// An UpdatePanel needs a ScriptManager on the page, or rendering throws. With the default
    /// UpdateMode of Always it re-renders on every asynchronous postback. With Conditional it
    /// re-renders only for its own triggers, for postbacks from its children, or after an explicit
    /// Update() call.
    /// </summary>
    protected System.Web.UI.UpdatePanel upHeading;
    /// <summary>
    /// A browser posts nothing for an unchecked box, so ASP.NET reads that absence as Checked
    /// false. AutoPostBack is false by default, so a toggle reaches the server only with the next
    /// postback some other control causes.
    /// </summary>
    protected System.Web.UI.WebControls.CheckBox chkToggleLayout;
    /// <summary>
    /// With the default UseSubmitBehavior of true, a Button renders as input type submit. Pressing
    /// Enter in a text box can then submit the form through whichever submit button the browser
    /// picks, unless a Panel's DefaultButton names one.
    /// </summary>
    protected System.Web.UI.WebControls.Button btnNewField;
    protected System.Web.UI.WebControls.Label lblPipe1;
    /// <summary>
    /// Setting Visible false on a Button removes it from the output entirely, so client script that
    /// looks it up by ID finds nothing. Hiding it with a CSS style keeps it in the page.
    /// </summary>
    protected System.Web.UI.WebControls.Button btnGrid;
    protected System.Web.UI.WebControls.Label lblPipe2;
    /// <summary>
    /// When PostBackUrl is set, a Button posts to that other page instead of this one. Left empty,
    /// a click posts back here and raises Click after the posted data has loaded.
    /// </summary>
    protected System.Web.UI.WebControls.Button btnLookCat;
    /// <summary>
    /// A Panel renders as a div. Setting its Visible to false suppresses every control nested
    /// inside it, whatever those children's own Visible values are.
    /// </summary>
    protected System.Web.UI.WebControls.Panel pnlSurfaceCompare;
    /// <summary>
    /// After validation, the summary lists the ErrorMessage of each failed validator in its own
    /// ValidationGroup, and renders nothing when they all pass. Validators in another group never
    /// appear here.
    /// </summary>
    protected System.Web.UI.WebControls.ValidationSummary valSumSurface;
    protected System.Web.UI.WebControls.Label lblResult;
    /// <summary>
    /// Hiding this Panel also hides lblResult whenever that Label is nested inside it in the
    /// markup, even if the Label's own Visible is true.
    /// </summary>
    protected System.Web.UI.WebControls.Panel pnlResult;
    /// <summary>
    /// Opens the ExaminationWorkbench_DocumentPackInformation section: three LinkButtons and one
    /// HtmlAnchor carry the section suffix. The same lnkInDel, lnkInEd, lnkInAd and lnkInMove set
    /// recurs for each top-level section further down, so a change to one section's set must be
    /// repeated in the others to keep them alike.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton lnkInDelExaminationWorkbench_DocumentPackInformation;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExaminationWorkbench_DocumentPackInformation;
    protected System.Web.UI.WebControls.LinkButton lnkInAdExaminationWorkbench_DocumentPackInformation;
    /// <summary>
    /// An HtmlAnchor renders a plain a element. It reaches the server only through a ServerClick
    /// handler; otherwise a click follows HRef or runs client script, with no postback.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlAnchor lnkInMoveExaminationWorkbench_DocumentPackInformation;
    /// <summary>
    /// A TextBox reloads its Text from the posted form on every postback, so the server sees
    /// whatever the browser sent back. When ReadOnly is true, ASP.NET ignores the posted value and
    /// keeps the one from view state.
    /// </summary>
    protected System.Web.UI.WebControls.TextBox ParentSurfaceItemId;
    /// <summary>
    /// The field name joins the section name and the value name with an underscore. The two
    /// LinkButtons, the Panel and the HtmlGenericControl after it reuse the same
    /// DocumentPackInformation_DocumentPack suffix behind their own prefixes, and that suffix is
    /// the only thing tying them together in this list.
    /// </summary>
    protected System.Web.UI.WebControls.TextBox DocumentPackInformation_DocumentPack;
    /// <summary>
    /// The DocumentPack and Revision runs show the companion shape that later value controls
    /// repeat: lnkInDel, lnkInEd, pnlInline, then srt, each ending in the value's own suffix.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton lnkInDelDocumentPackInformation_DocumentPack;
    protected System.Web.UI.WebControls.LinkButton lnkInEdDocumentPackInformation_DocumentPack;
    protected System.Web.UI.WebControls.Panel pnlInlineDocumentPackInformation_DocumentPack;
    /// <summary>
    /// An HtmlGenericControl takes its TagName from the markup element. On output InnerText is
    /// HTML-encoded and InnerHtml is not, and setting either one replaces the element's child
    /// controls.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtDocumentPackInformation_DocumentPack;
    /// <summary>
    /// TextChanged fires only on a postback where the posted text differs from the stored text. It
    /// runs after Load and before the Click of whichever button caused the postback.
    /// </summary>
    protected System.Web.UI.WebControls.TextBox DocumentPackInformation_Revision;
    protected System.Web.UI.WebControls.LinkButton lnkInDelDocumentPackInformation_Revision;
    protected System.Web.UI.WebControls.LinkButton lnkInEdDocumentPackInformation_Revision;
    protected System.Web.UI.WebControls.Panel pnlInlineDocumentPackInformation_Revision;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtDocumentPackInformation_Revision;
    /// <summary>
    /// Attributes set on an HtmlGenericControl, such as class or style, are written verbatim onto
    /// its tag. Values added on one request last into the next only through view state.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlGenericControl divfExaminationWorkbench_DocumentPackInformation;
    /// <summary>
    /// On an asynchronous postback the full page lifecycle still runs on the server, but only the
    /// refreshed UpdatePanels' contents return to the browser. A control outside those panels keeps
    /// its old markup on screen even if its properties changed.
    /// </summary>
    protected System.Web.UI.UpdatePanel upExaminationWorkbench_DocumentPackInformation;
    /// <summary>
    /// There are three lbl_f and li_f pairs: fExaminationDocuments, fInternalModeration and
    /// fExternalModeration. These are the same stems as the fExaminationDocumentsHidden48,
    /// fInternalModerationHidden173 and fExternalModerationHidden174 containers, and as the three
    /// section prefixes declared below.
    /// </summary>
    protected System.Web.UI.WebControls.Label lbl_fExaminationDocuments;
    /// <summary>
    /// ASP.NET uses HtmlGenericControl for any runat server element it has no more specific class
    /// for. The element's tag name is kept in TagName.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlGenericControl li_fExaminationDocuments;
    protected System.Web.UI.WebControls.Label lbl_fInternalModeration;
    protected System.Web.UI.HtmlControls.HtmlGenericControl li_fInternalModeration;
    protected System.Web.UI.WebControls.Label lbl_fExternalModeration;
    protected System.Web.UI.HtmlControls.HtmlGenericControl li_fExternalModeration;
    /// <summary>
    /// The digits are part of the ID and must match the markup exactly. With Visible false this
    /// element is not rendered at all, unlike a CSS display rule, which leaves it in the page for
    /// client script to find.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlGenericControl fExaminationDocumentsHidden48;
    /// <summary>
    /// Link set for the ExaminationWorkbench_ExaminationDocuments section, with the same
    /// four-control shape as the DocumentPackInformation set above it.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton lnkInDelExaminationWorkbench_ExaminationDocuments;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExaminationWorkbench_ExaminationDocuments;
    protected System.Web.UI.WebControls.LinkButton lnkInAdExaminationWorkbench_ExaminationDocuments;
    protected System.Web.UI.HtmlControls.HtmlAnchor lnkInMoveExaminationWorkbench_ExaminationDocuments;
    /// <summary>
    /// The only btnNewChild field in the ExaminationDocuments section. Every btnNewChild_ field in
    /// this list carries a different four-digit number, while the grid Panel and UpdatePanel beside
    /// each one share 3037.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3038_ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid;
    /// <summary>
    /// Controls inside a Repeater's ItemTemplate get no fields here; each item creates its own
    /// copies, reached with e.Item.FindControl in ItemDataBound or ItemCommand. The Repeater does
    /// not keep its DataSource across postbacks, so after the data changes it shows the old rows
    /// until DataSource is set and DataBind is called again.
    /// </summary>
    protected System.Web.UI.WebControls.Repeater rptExaminationDocumentsChild0ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid;
    /// <summary>
    /// Every pnlSurfaceGrid_ and upSurfaceGrid field in this list carries 3037, so only the suffix
    /// after it tells one grid from another. Code that builds these IDs as strings must reproduce
    /// that suffix exactly, or FindControl returns null.
    /// </summary>
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid;
    /// <summary>
    /// A grid's own UpdatePanel lets it refresh without redrawing the rest of the section, but only
    /// under UpdateMode Conditional. Under the default Always, every asynchronous postback
    /// re-renders it anyway.
    /// </summary>
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid;
    protected System.Web.UI.WebControls.Panel pnlInlineExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid;
    /// <summary>
    /// A Button whose Click runs only on a postback it caused. By then every control's posted data
    /// and change events have already been processed.
    /// </summary>
    protected System.Web.UI.WebControls.Button ExaminationDocuments_ExaminationDocuments_DocumentUploadComplete;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExaminationDocuments_ExaminationDocuments_DocumentUploadComplete;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExaminationDocuments_ExaminationDocuments_DocumentUploadComplete;
    protected System.Web.UI.WebControls.Panel pnlInlineExaminationDocuments_ExaminationDocuments_DocumentUploadComplete;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExaminationDocuments_ExaminationDocuments_DocumentUploadComplete;
    /// <summary>
    /// A divf HtmlGenericControl and an up UpdatePanel close the run for each section prefix. This
    /// pair ends the ExaminationDocuments section, and the same pair ends every later section.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlGenericControl divfExaminationWorkbench_ExaminationDocuments;
    protected System.Web.UI.UpdatePanel upExaminationWorkbench_ExaminationDocuments;
    /// <summary>
    /// Left and Right anchors are declared for ExaminationDocuments here, and again after the
    /// InternalModeration and ExternalModeration blocks. As HtmlAnchor controls they post back only
    /// if a ServerClick handler is wired to them.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlAnchor btnExaminationDocumentsLeft;
    protected System.Web.UI.HtmlControls.HtmlAnchor btnExaminationDocumentsRight;
    /// <summary>
    /// Opens the InternalModeration_ declarations. The ExternalModeration_ block, starting at
    /// fExternalModerationHidden174, repeats this block's control types in the same order with IM
    /// replaced by EM. A control added to one block must also be added to the other if the two are
    /// to stay parallel.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlGenericControl fInternalModerationHidden173;
    /// <summary>
    /// Link set for the IMGENERALINSTRUCTIONS section, which declares just one content control: the
    /// instructions Label.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMGENERALINSTRUCTIONS;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMGENERALINSTRUCTIONS;
    protected System.Web.UI.WebControls.LinkButton lnkInAdInternalModeration_IMGENERALINSTRUCTIONS;
    protected System.Web.UI.HtmlControls.HtmlAnchor lnkInMoveInternalModeration_IMGENERALINSTRUCTIONS;
    /// <summary>
    /// A Label posts nothing back. Whatever the server assigns on a request, or restores from view
    /// state, is its only content.
    /// </summary>
    protected System.Web.UI.WebControls.Label InternalModeration_IMGENERALINSTRUCTIONS_InternalModerationInstructions;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMGENERALINSTRUCTIONS_InternalModerationInstructions;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMGENERALINSTRUCTIONS_InternalModerationInstructions;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMGENERALINSTRUCTIONS_InternalModerationInstructions;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMGENERALINSTRUCTIONS_InternalModerationInstructions;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divfInternalModeration_IMGENERALINSTRUCTIONS;
    protected System.Web.UI.UpdatePanel upInternalModeration_IMGENERALINSTRUCTIONS;
    /// <summary>
    /// The IMPARTAMODERATIONOFQUESTIONPAPER section covers criteria 1 to 7. Each criterion opens
    /// with a Repeater-backed grid named after it, then declares its Compliance list and reason
    /// box, a Requirements label, a ComplianceFeedback grid with its btnNewChild, and a
    /// ProgressSave button. Criteria 3, 5 and 6 add extra controls.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER;
    protected System.Web.UI.WebControls.LinkButton lnkInAdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER;
    protected System.Web.UI.HtmlControls.HtmlAnchor lnkInMoveInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER;
    /// <summary>
    /// The rows of this criterion's grid come only from whatever the Repeater is bound to. Binding
    /// to an empty source renders just the header and footer templates, and a Repeater that is
    /// never bound renders nothing.
    /// </summary>
    protected System.Web.UI.WebControls.Repeater rptIMCRITERION1TECHNICALCRITERIAChild0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1TECHNICALCRITERIA;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1TECHNICALCRITERIA;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1TECHNICALCRITERIA;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1TECHNICALCRITERIA;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1TECHNICALCRITERIA;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1TECHNICALCRITERIA;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1TECHNICALCRITERIA;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1TECHNICALCRITERIA;
    /// <summary>
    /// SelectedIndex stays -1 while no option is chosen, so SelectedItem is null in that case.
    /// Calling DataBind on the list during a postback rebuilds its items and discards the choice
    /// the browser just posted.
    /// </summary>
    protected System.Web.UI.WebControls.RadioButtonList InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance;
    /// <summary>
    /// Declared right after the Compliance list, with the same suffix and a reason prefix. Every
    /// Compliance RadioButtonList in both moderation blocks, and each ComplianceSummary list, has
    /// this TextBox partner.
    /// </summary>
    protected System.Web.UI.WebControls.TextBox reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance;
    /// <summary>
    /// A display-only Label for this criterion. Nothing typed by the user reaches it on postback.
    /// </summary>
    protected System.Web.UI.WebControls.Label InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Requirementsforcomplianceandimprovement;
    /// <summary>
    /// Declared just before the feedback Repeater. If it sits outside that Repeater's templates,
    /// its click reaches the server as an ordinary Click, not as the Repeater's ItemCommand.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3062_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback;
    /// <summary>
    /// A LinkButton with a CommandName inside this Repeater's items raises ItemCommand on the
    /// Repeater. There e.Item gives the row and e.CommandArgument gives whatever the template
    /// bound, which lets a handler tell rows apart.
    /// </summary>
    protected System.Web.UI.WebControls.Repeater rptIMComplianceFeedbackCRITERION1Child0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback;
    /// <summary>
    /// Every criterion in both moderation blocks has its own ProgressSave Button, so the form holds
    /// many submit buttons. The posted button name identifies which one was clicked, and only that
    /// button's Click handler runs.
    /// </summary>
    protected System.Web.UI.WebControls.Button InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave;
    /// <summary>
    /// Criterion 2 repeats criterion 1's shape control for control. Only the CRITERION number and
    /// the btnNewChild number change.
    /// </summary>
    protected System.Web.UI.WebControls.Repeater rptIMCRITERION2INTERNALMODERATIONChild0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2INTERNALMODERATION;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2INTERNALMODERATION;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2INTERNALMODERATION;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2INTERNALMODERATION;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2INTERNALMODERATION;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2INTERNALMODERATION;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2INTERNALMODERATION;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2INTERNALMODERATION;
    /// <summary>
    /// RepeatDirection and RepeatLayout decide whether the options render as a table, a flow or a
    /// list. They change the markup only; the posted value is still the Value of the chosen
    /// ListItem.
    /// </summary>
    protected System.Web.UI.WebControls.RadioButtonList InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance;
    protected System.Web.UI.WebControls.TextBox reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance;
    protected System.Web.UI.WebControls.Label InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3063_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ComplianceFeedback;
    protected System.Web.UI.WebControls.Repeater rptIMComplianceFeedbackCRITERION2Child0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ComplianceFeedback;
    /// <summary>
    /// A Button with CausesValidation true validates before Click. If validators for different
    /// criteria share one ValidationGroup, this criterion's button also checks the other criteria's
    /// fields.
    /// </summary>
    protected System.Web.UI.WebControls.Button InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave;
    /// <summary>
    /// Criterion 3 adds an EvidenceRequirements Label, and an EvidenceRequirementsTable grid with
    /// its own btnNewChild, between its Compliance pair and its Requirements label. Criterion 5 has
    /// the same addition.
    /// </summary>
    protected System.Web.UI.WebControls.Repeater rptIMCRITERION3CONTENTCOVERAGEChild0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3CONTENTCOVERAGE;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3CONTENTCOVERAGE;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3CONTENTCOVERAGE;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3CONTENTCOVERAGE;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3CONTENTCOVERAGE;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3CONTENTCOVERAGE;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3CONTENTCOVERAGE;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3CONTENTCOVERAGE;
    protected System.Web.UI.WebControls.RadioButtonList InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance;
    protected System.Web.UI.WebControls.TextBox reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance;
    /// <summary>
    /// The first display Label in the criterion 3 run. Its Requirements label comes later, after
    /// the evidence grid.
    /// </summary>
    protected System.Web.UI.WebControls.Label InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirements;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirements;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirements;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirements;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirements;
    /// <summary>
    /// The btnNewChild for the evidence grid, separate from criterion 3's feedback button
    /// btnNewChild_3065, so each grid gets its own add control.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3064_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirementsTable;
    /// <summary>
    /// A Repeater writes only what its templates contain and adds no wrapping element of its own.
    /// Any table markup for this grid comes from its HeaderTemplate and FooterTemplate, not from
    /// the Repeater.
    /// </summary>
    protected System.Web.UI.WebControls.Repeater rptIMEvidenceRequirementsCRITERION3Child0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirementsTable;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirementsTable;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirementsTable;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.Label InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3065_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ComplianceFeedback;
    protected System.Web.UI.WebControls.Repeater rptIMComplianceFeedbackCRITERION3Child0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ComplianceFeedback;
    /// <summary>
    /// Criterion 3's ProgressSave follows its second grid. Its Click still receives the posted
    /// values of the whole form, not only this criterion's.
    /// </summary>
    protected System.Web.UI.WebControls.Button InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave;
    /// <summary>
    /// Criterion 4 returns to the plain shape used by criteria 1 and 2, with no evidence grid.
    /// </summary>
    protected System.Web.UI.WebControls.Repeater rptIMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONSChild0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS;
    protected System.Web.UI.WebControls.RadioButtonList InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance;
    protected System.Web.UI.WebControls.TextBox reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance;
    protected System.Web.UI.WebControls.Label InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3066_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ComplianceFeedback;
    protected System.Web.UI.WebControls.Repeater rptIMComplianceFeedbackCRITERION4Child0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ComplianceFeedback;
    protected System.Web.UI.WebControls.Button InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave;
    /// <summary>
    /// Criterion 5 carries the evidence addition again. Its evidence-table button is
    /// btnNewChild_3074 and its feedback button is btnNewChild_3067, so the numbers are not in
    /// criterion order, and lookups must use them exactly.
    /// </summary>
    protected System.Web.UI.WebControls.Repeater rptIMCRITERION5COGNITIVESKILLSChild0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5COGNITIVESKILLS;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5COGNITIVESKILLS;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5COGNITIVESKILLS;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5COGNITIVESKILLS;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5COGNITIVESKILLS;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5COGNITIVESKILLS;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5COGNITIVESKILLS;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5COGNITIVESKILLS;
    protected System.Web.UI.WebControls.RadioButtonList InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance;
    protected System.Web.UI.WebControls.TextBox reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance;
    protected System.Web.UI.WebControls.Label InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirements;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirements;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirements;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirements;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirements;
    /// <summary>
    /// The one btnNewChild in the IM part A block whose number, 3074, breaks the 3062 to 3069 run
    /// the other part A buttons follow.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3074_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.Repeater rptIMEvidenceRequirementsCRITERION5Child0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirementsTable;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirementsTable;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirementsTable;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.Label InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3067_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ComplianceFeedback;
    protected System.Web.UI.WebControls.Repeater rptIMComplianceFeedbackCRITERION5Child0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ComplianceFeedback;
    protected System.Web.UI.WebControls.Button InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave;
    /// <summary>
    /// Criterion 6 adds a second grid, FleschReadabilityTable, and a FleschExplanation Label before
    /// its Compliance pair. Unlike the feedback and evidence grids, no btnNewChild field is
    /// declared for the FleschReadabilityTable grid.
    /// </summary>
    protected System.Web.UI.WebControls.Repeater rptIMCRITERION6LANGUAGEANDBIASChild0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6LANGUAGEANDBIAS;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6LANGUAGEANDBIAS;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6LANGUAGEANDBIAS;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6LANGUAGEANDBIAS;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6LANGUAGEANDBIAS;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6LANGUAGEANDBIAS;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6LANGUAGEANDBIAS;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6LANGUAGEANDBIAS;
    /// <summary>
    /// No add control is declared for this grid, so its rows change only through whatever data it
    /// is bound to.
    /// </summary>
    protected System.Web.UI.WebControls.Repeater rptIMFleschReadabilityCRITERION6Child0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschReadabilityTable;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschReadabilityTable;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschReadabilityTable;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschReadabilityTable;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschReadabilityTable;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschReadabilityTable;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschReadabilityTable;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschReadabilityTable;
    /// <summary>
    /// A display Label placed between the second grid and the Compliance pair. Like the other
    /// Labels, it posts nothing back.
    /// </summary>
    protected System.Web.UI.WebControls.Label InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschExplanation;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschExplanation;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschExplanation;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschExplanation;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschExplanation;
    protected System.Web.UI.WebControls.RadioButtonList InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance;
    protected System.Web.UI.WebControls.TextBox reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance;
    protected System.Web.UI.WebControls.Label InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3068_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ComplianceFeedback;
    protected System.Web.UI.WebControls.Repeater rptIMComplianceFeedbackCRITERION6Child0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ComplianceFeedback;
    protected System.Web.UI.WebControls.Button InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave;
    /// <summary>
    /// Criterion 7, the last criterion in part A, uses the plain criterion shape.
    /// </summary>
    protected System.Web.UI.WebControls.Repeater rptIMCRITERION7PREDICTABILITYChild0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7PREDICTABILITY;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7PREDICTABILITY;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7PREDICTABILITY;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7PREDICTABILITY;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7PREDICTABILITY;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7PREDICTABILITY;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7PREDICTABILITY;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7PREDICTABILITY;
    protected System.Web.UI.WebControls.RadioButtonList InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance;
    protected System.Web.UI.WebControls.TextBox reasonInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance;
    protected System.Web.UI.WebControls.Label InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3069_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ComplianceFeedback;
    protected System.Web.UI.WebControls.Repeater rptIMComplianceFeedbackCRITERION7Child0InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ComplianceFeedback;
    protected System.Web.UI.WebControls.Button InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave;
    /// <summary>
    /// Closes part A. Hiding this container hides all seven criteria at once.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlGenericControl divfInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER;
    /// <summary>
    /// When the criterion grid UpdatePanels are nested inside this one, a refresh of this panel
    /// re-renders all of them too, because a parent UpdatePanel's refresh includes the panels
    /// inside it.
    /// </summary>
    protected System.Web.UI.UpdatePanel upInternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER;
    /// <summary>
    /// The IMPARTBMODERATIONOFMARKINGGUIDELINE section covers criteria 8 to 10, each in the plain
    /// criterion shape with no evidence or extra grid.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE;
    protected System.Web.UI.WebControls.LinkButton lnkInAdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE;
    protected System.Web.UI.HtmlControls.HtmlAnchor lnkInMoveInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE;
    /// <summary>
    /// Criterion 8's grid. The btnNewChild numbers in part B continue from 3070.
    /// </summary>
    protected System.Web.UI.WebControls.Repeater rptIMCRITERION8DEVELOPMENTChild0InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8DEVELOPMENT;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8DEVELOPMENT;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8DEVELOPMENT;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8DEVELOPMENT;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8DEVELOPMENT;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8DEVELOPMENT;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8DEVELOPMENT;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8DEVELOPMENT;
    /// <summary>
    /// A RadioButtonList with AutoPostBack false sends its choice only with the next postback. The
    /// SelectedIndexChanged event then fires during that postback's change-event phase, before the
    /// Click of the button that posted.
    /// </summary>
    protected System.Web.UI.WebControls.RadioButtonList InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance;
    protected System.Web.UI.WebControls.TextBox reasonInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance;
    protected System.Web.UI.WebControls.Label InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3070_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ComplianceFeedback;
    protected System.Web.UI.WebControls.Repeater rptIMComplianceFeedbackCRITERION8Child0InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ComplianceFeedback;
    protected System.Web.UI.WebControls.Button InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave;
    /// <summary>
    /// Criterion 9, declared in the same order as criterion 8.
    /// </summary>
    protected System.Web.UI.WebControls.Repeater rptIMCRITERION9CONFORMITYWITHQUESTIONPAPERChild0InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9CONFORMITYWITHQUESTIONPAPER;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9CONFORMITYWITHQUESTIONPAPER;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9CONFORMITYWITHQUESTIONPAPER;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9CONFORMITYWITHQUESTIONPAPER;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9CONFORMITYWITHQUESTIONPAPER;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9CONFORMITYWITHQUESTIONPAPER;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9CONFORMITYWITHQUESTIONPAPER;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9CONFORMITYWITHQUESTIONPAPER;
    protected System.Web.UI.WebControls.RadioButtonList InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance;
    protected System.Web.UI.WebControls.TextBox reasonInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance;
    protected System.Web.UI.WebControls.Label InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3071_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ComplianceFeedback;
    protected System.Web.UI.WebControls.Repeater rptIMComplianceFeedbackCRITERION9Child0InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ComplianceFeedback;
    protected System.Web.UI.WebControls.Button InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave;
    /// <summary>
    /// Criterion 10 closes part B. Its feedback button is btnNewChild_3072.
    /// </summary>
    protected System.Web.UI.WebControls.Repeater rptIMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINEChild0InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE;
    protected System.Web.UI.WebControls.RadioButtonList InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance;
    protected System.Web.UI.WebControls.TextBox reasonInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance;
    protected System.Web.UI.WebControls.Label InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3072_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ComplianceFeedback;
    protected System.Web.UI.WebControls.Repeater rptIMComplianceFeedbackCRITERION10Child0InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ComplianceFeedback;
    protected System.Web.UI.WebControls.Button InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave;
    /// <summary>
    /// Closes part B.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlGenericControl divfInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE;
    protected System.Web.UI.UpdatePanel upInternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE;
    /// <summary>
    /// The IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS section holds a date box, criterion 11, and
    /// the IM12 summary controls ending in the SaveModeration Button.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS;
    protected System.Web.UI.WebControls.LinkButton lnkInAdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS;
    protected System.Web.UI.HtmlControls.HtmlAnchor lnkInMoveInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS;
    /// <summary>
    /// A TextBox holds only a string, and the field itself enforces no date format. If the text is
    /// parsed with DateTime.Parse, the current thread culture decides its meaning, so the same text
    /// can map to different dates under different culture settings.
    /// </summary>
    protected System.Web.UI.WebControls.TextBox InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMDateModerationComplete;
    /// <summary>
    /// Criterion 11's grid is the only criterion grid in part C.
    /// </summary>
    protected System.Web.UI.WebControls.Repeater rptIMCRITERION11OVERALLIMPRESSIONChild0InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11OVERALLIMPRESSION;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11OVERALLIMPRESSION;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11OVERALLIMPRESSION;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11OVERALLIMPRESSION;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11OVERALLIMPRESSION;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11OVERALLIMPRESSION;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11OVERALLIMPRESSION;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11OVERALLIMPRESSION;
    protected System.Web.UI.WebControls.RadioButtonList InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance;
    protected System.Web.UI.WebControls.TextBox reasonInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance;
    protected System.Web.UI.WebControls.Label InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3073_InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ComplianceFeedback;
    protected System.Web.UI.WebControls.Repeater rptIMComplianceFeedbackCRITERION11Child0InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ComplianceFeedback;
    /// <summary>
    /// The last ProgressSave in the InternalModeration_ block.
    /// </summary>
    protected System.Web.UI.WebControls.Button InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave;
    /// <summary>
    /// A PlaceHolder renders no tag of its own, only its children. Setting Visible false on it
    /// removes their output, and there is no wrapper element to style.
    /// </summary>
    protected System.Web.UI.WebControls.PlaceHolder InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12SpacerRow;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12SpacerRow;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12SpacerRow;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12SpacerRow;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12SpacerRow;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12SpacerRow;
    /// <summary>
    /// With TextMode MultiLine a TextBox renders as a textarea. MaxLength is not applied to a
    /// textarea, and for single-line boxes it is enforced only in the browser, so any length limit
    /// must also be checked on the server.
    /// </summary>
    protected System.Web.UI.WebControls.TextBox InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS;
    /// <summary>
    /// Declared like the per-criterion Compliance lists and given a reason box, but it carries the
    /// IM12 prefix instead of a CRITERION number.
    /// </summary>
    protected System.Web.UI.WebControls.RadioButtonList InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary;
    protected System.Web.UI.WebControls.TextBox reasonInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary;
    /// <summary>
    /// A second summary text box, separate from
    /// reasonInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.
    /// The two have distinct IDs, and neither copies the other's Text.
    /// </summary>
    protected System.Web.UI.WebControls.TextBox InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason;
    /// <summary>
    /// The only SaveModeration Button in the InternalModeration_ block, distinct from the
    /// per-criterion ProgressSave buttons. Its Click handler sees the posted values of every input
    /// in the form, because any postback, full or asynchronous, sends the whole form.
    /// </summary>
    protected System.Web.UI.WebControls.Button InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration;
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration;
    protected System.Web.UI.WebControls.Panel pnlInlineInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divfInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS;
    protected System.Web.UI.UpdatePanel upInternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS;
    /// <summary>
    /// The IMMODERATIONSUMMARY section declares only its link set, container and UpdatePanel, with
    /// no input or Label field.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton lnkInDelInternalModeration_IMMODERATIONSUMMARY;
    protected System.Web.UI.WebControls.LinkButton lnkInEdInternalModeration_IMMODERATIONSUMMARY;
    protected System.Web.UI.WebControls.LinkButton lnkInAdInternalModeration_IMMODERATIONSUMMARY;
    protected System.Web.UI.HtmlControls.HtmlAnchor lnkInMoveInternalModeration_IMMODERATIONSUMMARY;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divfInternalModeration_IMMODERATIONSUMMARY;
    protected System.Web.UI.UpdatePanel upInternalModeration_IMMODERATIONSUMMARY;
    /// <summary>
    /// Navigation anchors for the InternalModeration_ block, the counterparts of
    /// btnExaminationDocumentsLeft and btnExaminationDocumentsRight.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlAnchor btnInternalModerationLeft;
    protected System.Web.UI.HtmlControls.HtmlAnchor btnInternalModerationRight;
    /// <summary>
    /// Opens the ExternalModeration_ block, which mirrors the InternalModeration_ declarations with
    /// EM names and btnNewChild numbers from 3088 to 3100.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlGenericControl fExternalModerationHidden174;
    /// <summary>
    /// EM general instructions link set. It holds one Label, just like its IM counterpart.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMGENERALINSTRUCTIONS;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMGENERALINSTRUCTIONS;
    protected System.Web.UI.WebControls.LinkButton lnkInAdExternalModeration_EMGENERALINSTRUCTIONS;
    protected System.Web.UI.HtmlControls.HtmlAnchor lnkInMoveExternalModeration_EMGENERALINSTRUCTIONS;
    protected System.Web.UI.WebControls.Label ExternalModeration_EMGENERALINSTRUCTIONS_ExternalModerationInstructions;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMGENERALINSTRUCTIONS_ExternalModerationInstructions;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMGENERALINSTRUCTIONS_ExternalModerationInstructions;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMGENERALINSTRUCTIONS_ExternalModerationInstructions;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMGENERALINSTRUCTIONS_ExternalModerationInstructions;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divfExternalModeration_EMGENERALINSTRUCTIONS;
    protected System.Web.UI.UpdatePanel upExternalModeration_EMGENERALINSTRUCTIONS;
    /// <summary>
    /// Part A of the EM block covers criteria 1 to 7 in the same shapes as IM part A, including the
    /// evidence grids on criteria 3 and 5 and the Flesch controls on criterion 6.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER;
    protected System.Web.UI.WebControls.LinkButton lnkInAdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER;
    protected System.Web.UI.HtmlControls.HtmlAnchor lnkInMoveExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER;
    /// <summary>
    /// Criterion 1's EM grid. Its ID differs from the IM grid only in the IM to EM swap, so
    /// string-built lookups must use the right prefix in both places.
    /// </summary>
    protected System.Web.UI.WebControls.Repeater rptEMCRITERION1TECHNICALCRITERIAChild0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA;
    /// <summary>
    /// The EM criterion 1 Compliance list, paired as usual with a reason TextBox under the same
    /// suffix.
    /// </summary>
    protected System.Web.UI.WebControls.RadioButtonList ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance;
    protected System.Web.UI.WebControls.TextBox reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance;
    protected System.Web.UI.WebControls.Label ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Requirementsforcomplianceandimprovement;
    /// <summary>
    /// The EM feedback buttons start at btnNewChild_3088, rather than continuing the IM numbering.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3088_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback;
    protected System.Web.UI.WebControls.Repeater rptEMComplianceFeedbackCRITERION1Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback;
    /// <summary>
    /// EM criterion 1's ProgressSave. As a separate control from the IM one, it raises its own
    /// Click.
    /// </summary>
    protected System.Web.UI.WebControls.Button ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave;
    /// <summary>
    /// The name keeps INTERNALMODERATION inside the ExternalModeration_ prefix, as the IM block's
    /// criterion 2 does. IDs must be copied exactly as written.
    /// </summary>
    protected System.Web.UI.WebControls.Repeater rptEMCRITERION2INTERNALMODERATIONChild0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2INTERNALMODERATION;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2INTERNALMODERATION;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2INTERNALMODERATION;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2INTERNALMODERATION;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2INTERNALMODERATION;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2INTERNALMODERATION;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2INTERNALMODERATION;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2INTERNALMODERATION;
    protected System.Web.UI.WebControls.RadioButtonList ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance;
    protected System.Web.UI.WebControls.TextBox reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance;
    protected System.Web.UI.WebControls.Label ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3089_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback;
    protected System.Web.UI.WebControls.Repeater rptEMComplianceFeedbackCRITERION2Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback;
    protected System.Web.UI.WebControls.Button ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave;
    protected System.Web.UI.WebControls.Repeater rptEMCRITERION3CONTENTCOVERAGEChild0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3CONTENTCOVERAGE;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3CONTENTCOVERAGE;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3CONTENTCOVERAGE;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3CONTENTCOVERAGE;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3CONTENTCOVERAGE;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3CONTENTCOVERAGE;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3CONTENTCOVERAGE;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3CONTENTCOVERAGE;
    protected System.Web.UI.WebControls.RadioButtonList ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance;
    protected System.Web.UI.WebControls.TextBox reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance;
    /// <summary>
    /// The EM evidence Label for criterion 3, mirroring the IM one.
    /// </summary>
    protected System.Web.UI.WebControls.Label ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirements;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirements;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirements;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirements;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirements;
    /// <summary>
    /// The EM evidence-table button for criterion 3 is btnNewChild_3090, and the feedback button is
    /// btnNewChild_3091.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3090_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.Repeater rptEMEvidenceRequirementsCRITERION3Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.Label ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3091_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback;
    protected System.Web.UI.WebControls.Repeater rptEMComplianceFeedbackCRITERION3Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback;
    protected System.Web.UI.WebControls.Button ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave;
    protected System.Web.UI.WebControls.Repeater rptEMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONSChild0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4TEXTSELECTIONTYPESANDQUALITYOFQUESTIONS;
    protected System.Web.UI.WebControls.RadioButtonList ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance;
    protected System.Web.UI.WebControls.TextBox reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance;
    protected System.Web.UI.WebControls.Label ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3092_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback;
    protected System.Web.UI.WebControls.Repeater rptEMComplianceFeedbackCRITERION4Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback;
    protected System.Web.UI.WebControls.Button ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave;
    protected System.Web.UI.WebControls.Repeater rptEMCRITERION5COGNITIVESKILLSChild0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5COGNITIVESKILLS;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5COGNITIVESKILLS;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5COGNITIVESKILLS;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5COGNITIVESKILLS;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5COGNITIVESKILLS;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5COGNITIVESKILLS;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5COGNITIVESKILLS;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5COGNITIVESKILLS;
    protected System.Web.UI.WebControls.RadioButtonList ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance;
    protected System.Web.UI.WebControls.TextBox reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance;
    protected System.Web.UI.WebControls.Label ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirements;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirements;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirements;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirements;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirements;
    /// <summary>
    /// As in the IM block, criterion 5's evidence button number, 3100, sits outside the run its
    /// feedback buttons follow.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3100_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.Repeater rptEMEvidenceRequirementsCRITERION5Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable;
    protected System.Web.UI.WebControls.Label ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3093_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback;
    protected System.Web.UI.WebControls.Repeater rptEMComplianceFeedbackCRITERION5Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback;
    protected System.Web.UI.WebControls.Button ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave;
    protected System.Web.UI.WebControls.Repeater rptEMCRITERION6LANGUAGEANDBIASChild0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6LANGUAGEANDBIAS;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6LANGUAGEANDBIAS;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6LANGUAGEANDBIAS;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6LANGUAGEANDBIAS;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6LANGUAGEANDBIAS;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6LANGUAGEANDBIAS;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6LANGUAGEANDBIAS;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6LANGUAGEANDBIAS;
    /// <summary>
    /// The EM Flesch grid. Like the IM one, it has no btnNewChild declared for it.
    /// </summary>
    protected System.Web.UI.WebControls.Repeater rptEMFleschReadabilityCRITERION6Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable;
    protected System.Web.UI.WebControls.Label ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschExplanation;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschExplanation;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschExplanation;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschExplanation;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschExplanation;
    protected System.Web.UI.WebControls.RadioButtonList ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance;
    protected System.Web.UI.WebControls.TextBox reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance;
    protected System.Web.UI.WebControls.Label ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3094_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback;
    protected System.Web.UI.WebControls.Repeater rptEMComplianceFeedbackCRITERION6Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback;
    protected System.Web.UI.WebControls.Button ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave;
    protected System.Web.UI.WebControls.Repeater rptEMCRITERION7PREDICTABILITYChild0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7PREDICTABILITY;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7PREDICTABILITY;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7PREDICTABILITY;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7PREDICTABILITY;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7PREDICTABILITY;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7PREDICTABILITY;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7PREDICTABILITY;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7PREDICTABILITY;
    protected System.Web.UI.WebControls.RadioButtonList ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance;
    protected System.Web.UI.WebControls.TextBox reasonExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance;
    protected System.Web.UI.WebControls.Label ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3095_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback;
    protected System.Web.UI.WebControls.Repeater rptEMComplianceFeedbackCRITERION7Child0ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback;
    protected System.Web.UI.WebControls.Button ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave;
    /// <summary>
    /// Closes EM part A.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlGenericControl divfExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER;
    protected System.Web.UI.UpdatePanel upExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER;
    /// <summary>
    /// EM part B covers criteria 8 to 10 in the plain criterion shape.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE;
    protected System.Web.UI.WebControls.LinkButton lnkInAdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE;
    protected System.Web.UI.HtmlControls.HtmlAnchor lnkInMoveExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE;
    protected System.Web.UI.WebControls.Repeater rptEMCRITERION8DEVELOPMENTChild0ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8DEVELOPMENT;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8DEVELOPMENT;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8DEVELOPMENT;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8DEVELOPMENT;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8DEVELOPMENT;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8DEVELOPMENT;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8DEVELOPMENT;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8DEVELOPMENT;
    protected System.Web.UI.WebControls.RadioButtonList ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance;
    protected System.Web.UI.WebControls.TextBox reasonExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance;
    protected System.Web.UI.WebControls.Label ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3096_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback;
    protected System.Web.UI.WebControls.Repeater rptEMComplianceFeedbackCRITERION8Child0ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback;
    protected System.Web.UI.WebControls.Button ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave;
    protected System.Web.UI.WebControls.Repeater rptEMCRITERION9CONFORMITYWITHQUESTIONPAPERChild0ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9CONFORMITYWITHQUESTIONPAPER;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9CONFORMITYWITHQUESTIONPAPER;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9CONFORMITYWITHQUESTIONPAPER;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9CONFORMITYWITHQUESTIONPAPER;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9CONFORMITYWITHQUESTIONPAPER;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9CONFORMITYWITHQUESTIONPAPER;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9CONFORMITYWITHQUESTIONPAPER;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9CONFORMITYWITHQUESTIONPAPER;
    protected System.Web.UI.WebControls.RadioButtonList ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance;
    protected System.Web.UI.WebControls.TextBox reasonExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance;
    protected System.Web.UI.WebControls.Label ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3097_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback;
    protected System.Web.UI.WebControls.Repeater rptEMComplianceFeedbackCRITERION9Child0ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback;
    protected System.Web.UI.WebControls.Button ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave;
    protected System.Web.UI.WebControls.Repeater rptEMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINEChild0ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ACCURACYANDRELIABILITYOFMARKINGGUIDELINE;
    protected System.Web.UI.WebControls.RadioButtonList ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance;
    protected System.Web.UI.WebControls.TextBox reasonExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance;
    protected System.Web.UI.WebControls.Label ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3098_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback;
    protected System.Web.UI.WebControls.Repeater rptEMComplianceFeedbackCRITERION10Child0ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback;
    protected System.Web.UI.WebControls.Button ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divfExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE;
    protected System.Web.UI.UpdatePanel upExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE;
    /// <summary>
    /// EM part C mirrors IM part C: a date box, criterion 11, the EM12 summary controls and a
    /// SaveModeration Button.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS;
    protected System.Web.UI.WebControls.LinkButton lnkInAdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS;
    protected System.Web.UI.HtmlControls.HtmlAnchor lnkInMoveExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS;
    /// <summary>
    /// Like its IM counterpart, this date is only text until something parses it.
    /// </summary>
    protected System.Web.UI.WebControls.TextBox ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMDateModerationComplete;
    protected System.Web.UI.WebControls.Repeater rptEMCRITERION11OVERALLIMPRESSIONChild0ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11OVERALLIMPRESSION;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11OVERALLIMPRESSION;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11OVERALLIMPRESSION;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11OVERALLIMPRESSION;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11OVERALLIMPRESSION;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11OVERALLIMPRESSION;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11OVERALLIMPRESSION;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11OVERALLIMPRESSION;
    protected System.Web.UI.WebControls.RadioButtonList ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance;
    protected System.Web.UI.WebControls.TextBox reasonExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance;
    protected System.Web.UI.WebControls.Label ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Requirementsforcomplianceandimprovement;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Requirementsforcomplianceandimprovement;
    protected System.Web.UI.WebControls.LinkButton btnNewChild_3099_ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback;
    protected System.Web.UI.WebControls.Repeater rptEMComplianceFeedbackCRITERION11Child0ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlSurfaceGrid_3037_ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback;
    protected System.Web.UI.UpdatePanel upSurfaceGrid3037_ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback;
    protected System.Web.UI.WebControls.Button ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave;
    /// <summary>
    /// A PlaceHolder with no markup of its own, matching IM12SpacerRow.
    /// </summary>
    protected System.Web.UI.WebControls.PlaceHolder ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12SpacerRow;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12SpacerRow;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12SpacerRow;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12SpacerRow;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12SpacerRow;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12SpacerRow;
    protected System.Web.UI.WebControls.TextBox ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS;
    /// <summary>
    /// The EM summary list. A choice made in it is independent of the IM summary list's, since the
    /// two are separate controls.
    /// </summary>
    protected System.Web.UI.WebControls.RadioButtonList ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary;
    protected System.Web.UI.WebControls.TextBox reasonExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary;
    protected System.Web.UI.WebControls.TextBox ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason;
    /// <summary>
    /// The EM block's only SaveModeration Button. It is separate from IMCRITERION12SaveModeration,
    /// and each raises only its own Click.
    /// </summary>
    protected System.Web.UI.WebControls.Button ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration;
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration;
    protected System.Web.UI.WebControls.Panel pnlInlineExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration;
    protected System.Web.UI.HtmlControls.HtmlGenericControl srtExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divfExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS;
    protected System.Web.UI.UpdatePanel upExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS;
    /// <summary>
    /// As in the IM block, the summary section declares no content field.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton lnkInDelExternalModeration_EMMODERATIONSUMMARY;
    protected System.Web.UI.WebControls.LinkButton lnkInEdExternalModeration_EMMODERATIONSUMMARY;
    protected System.Web.UI.WebControls.LinkButton lnkInAdExternalModeration_EMMODERATIONSUMMARY;
    protected System.Web.UI.HtmlControls.HtmlAnchor lnkInMoveExternalModeration_EMMODERATIONSUMMARY;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divfExternalModeration_EMMODERATIONSUMMARY;
    protected System.Web.UI.UpdatePanel upExternalModeration_EMMODERATIONSUMMARY;
    protected System.Web.UI.HtmlControls.HtmlAnchor btnExternalModerationLeft;
    protected System.Web.UI.HtmlControls.HtmlAnchor btnExternalModerationRight;
    /// <summary>
    /// A DropDownList with items always has one selected, index 0 by default, so it has no empty
    /// state unless an item for it is added. If two items share a Value, selecting by that value
    /// picks the first one.
    /// </summary>
    protected System.Web.UI.WebControls.DropDownList ddUserLink;
    protected System.Web.UI.WebControls.Panel pnlUserLink;
    /// <summary>
    /// Four wizard Buttons and pnlWizzardButtons are declared alongside the pnlFormButtons set.
    /// Which set the user sees depends on the Visible values assigned at run time.
    /// </summary>
    protected System.Web.UI.WebControls.Button btnPrevious;
    /// <summary>
    /// A cancel Button still validates unless CausesValidation is false. With client-side
    /// validation and invalid input, the browser blocks the postback and no Click runs.
    /// </summary>
    protected System.Web.UI.WebControls.Button btnCancelWizzard;
    protected System.Web.UI.WebControls.Button btnNext;
    protected System.Web.UI.WebControls.Button btnFinish;
    protected System.Web.UI.WebControls.Panel pnlWizzardButtons;
    /// <summary>
    /// The main save Button. Its CausesValidation and ValidationGroup settings decide which
    /// validators gate it.
    /// </summary>
    protected System.Web.UI.WebControls.Button btnSave;
    /// <summary>
    /// HtmlButton renders a button element and raises ServerClick on the server when a handler is
    /// attached to it.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlButton btnSaveDropdown;
    /// <summary>
    /// The save variants are LinkButtons, so they need client script to post back, unlike the
    /// submit-type btnSave beside them.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton btnSaveAndNew;
    protected System.Web.UI.WebControls.LinkButton btnSaveBack;
    protected System.Web.UI.WebControls.LinkButton btnSaveDraft;
    protected System.Web.UI.WebControls.Button btnCancel;
    protected System.Web.UI.WebControls.Panel pnlFormButtons;
    /// <summary>
    /// The single-item save Button has its own Panel, so it can be shown in place of pnlFormButtons
    /// by toggling the two panels.
    /// </summary>
    protected System.Web.UI.WebControls.Button btnSaveSingle;
    protected System.Web.UI.WebControls.Panel pnlFormButtonsSingleItem;
    /// <summary>
    /// Because the buttons have their own UpdatePanel, Visible changes to them reach the browser on
    /// an asynchronous postback only if this panel re-renders. Under Conditional mode that takes a
    /// call to upButtons.Update().
    /// </summary>
    protected System.Web.UI.UpdatePanel upButtons;
    protected System.Web.UI.WebControls.Panel pnlSurfaceForm;
    /// <summary>
    /// The outer UpdatePanel. When it refreshes, every UpdatePanel nested inside it re-renders as
    /// well.
    /// </summary>
    protected System.Web.UI.UpdatePanel upSurface;
    /// <summary>
    /// A field typed to the controls_module_userLink class, so that class's public members can be
    /// called directly through it. It stays null if no control with this ID exists.
    /// </summary>
    protected controls_module_userLink userLink;
    /// <summary>
    /// RadAsyncUpload sends the chosen files to a temporary location in the background, before the
    /// form posts. It exposes them in UploadedFiles on the next postback, and server code must save
    /// each one, for example with SaveAs, for it to be kept.
    /// </summary>
    protected Telerik.Web.UI.RadAsyncUpload radUpload;
    /// <summary>
    /// RadProgressManager renders no visible interface. It lets Telerik progress controls report
    /// upload progress for the request.
    /// </summary>
    protected Telerik.Web.UI.RadProgressManager radProgress;
    protected System.Web.UI.WebControls.Panel pnlFiles;
    /// <summary>
    /// A HiddenField's Value comes back from the browser on each postback, and client script can
    /// change it in between. ValueChanged fires when the posted value differs from the stored one.
    /// </summary>
    protected System.Web.UI.WebControls.HiddenField hfFieldNameFile;
    protected System.Web.UI.WebControls.Button btnCloseFileModal;
    protected System.Web.UI.UpdatePanel upAddFile;
    protected controls_admin_attachments files;
    protected controls_module_surfacenotes notes;
    /// <summary>
    /// RadEditor's Content property holds the edited HTML, while Text returns the same content with
    /// markup stripped.
    /// </summary>
    protected Telerik.Web.UI.RadEditor radNewNote;
    /// <summary>
    /// A second RadAsyncUpload with its own UploadedFiles collection. Files chosen here never
    /// appear in radUpload's collection, and files chosen there never appear here.
    /// </summary>
    protected Telerik.Web.UI.RadAsyncUpload radUploadNotes;
    protected Telerik.Web.UI.RadProgressManager radProgressNotes;
    protected System.Web.UI.WebControls.Label lblNoteTypeCustom;
    /// <summary>
    /// A separate DropDownList for notes. Its selection defaults to the first item, just as
    /// ddUserLink's does.
    /// </summary>
    protected System.Web.UI.WebControls.DropDownList ddNoteCustom;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divNoteCustom;
    protected System.Web.UI.WebControls.Panel pnlNotes;
    /// <summary>
    /// Like hfFieldNameFile, its Value makes a round trip through the browser on each postback.
    /// </summary>
    protected System.Web.UI.WebControls.HiddenField hfFieldNameNote;
    protected System.Web.UI.WebControls.Button btnCancelNote;
    protected System.Web.UI.WebControls.Button btnSaveNote;
    protected System.Web.UI.UpdatePanel upAddNote;
    protected controls_admin_imageUpload imageUpload;
    /// <summary>
    /// A second ValidationSummary. If it and valSumSurface share a ValidationGroup, a failed
    /// validator is listed in both; if their groups differ, each lists only its own.
    /// </summary>
    protected System.Web.UI.WebControls.ValidationSummary sumBulkUpdate;
    protected System.Web.UI.WebControls.Label lblBulkUpdateResult;
    protected System.Web.UI.WebControls.Panel pnlBulkUpdateResult;
    protected System.Web.UI.WebControls.Panel pnlBulkUpdate;
    protected System.Web.UI.UpdatePanel upBulkUpdate;
    protected System.Web.UI.WebControls.Button btnSaveBulkUpdate;
    protected System.Web.UI.WebControls.Label lblModCleanTitle;
    /// <summary>
    /// A Literal adds no tag of its own, so it cannot be styled. In its default Transform mode its
    /// Text reaches an HTML browser unchanged; Mode Encode would HTML-encode it.
    /// </summary>
    protected System.Web.UI.WebControls.Literal litModCleanBody;
    /// <summary>
    /// A field typed to controls_admin_surfaceField. It is assigned by ID the same way as every
    /// other field here.
    /// </summary>
    protected controls_admin_surfaceField surfaceField;
    protected System.Web.UI.WebControls.Button btnSaveField;
    protected System.Web.UI.WebControls.Button btnCloseField;
    protected System.Web.UI.UpdatePanel upSurfaceField;
    /// <summary>
    /// The trailing 1 is part of the control ID, and the markup must use the same ID for this field
    /// to be assigned.
    /// </summary>
    protected controls_admin_surfaceLookups surfaceLookups1;
    protected System.Web.UI.WebControls.Button btnClosePicklist;
    protected System.Web.UI.UpdatePanel upLookups;
    protected controls_admin_surfaceLookupCategories surfaceLookupCategories1;
    protected System.Web.UI.WebControls.Button btnCloseCategory;
    protected System.Web.UI.UpdatePanel upLookupCategories;
    protected controls_admin_surfaceGrids surfaceGrids1;
    protected System.Web.UI.UpdatePanel upGridOptions;

    /// <summary>
    /// A string beginning with ~ is resolved against the application root only by methods such as
    /// ResolveUrl, MapPath or LoadControl. Written raw into HTML, the browser would not understand
    /// it. As a const, its value is compiled into each place that uses it.
    /// </summary>
    private const string surfacePath = "~/controls/surface/";
    /// <summary>
    /// Both folder paths end in a slash, so a file name can be appended directly. For example,
    /// controlPath + "a.ascx" gives "~/controls/a.ascx", and surfacePath lies inside this folder.
    /// </summary>
    private const string controlPath = "~/controls/";
    /// <summary>
    /// Under an application mounted at /app, ResolveUrl(tempPath) yields "/app/upload/temp/", and
    /// MapPath(tempPath) yields the matching physical folder on the server.
    /// </summary>
    private const string tempPath = "~/upload/temp/";
    /// <summary>
    /// A plain instance field, so it starts false on each request, because ASP.NET builds a new
    /// control instance per request. A true value set during one postback is gone on the next
    /// unless it is stored in view state or session.
    /// </summary>
    private bool mailSent = false;
}
