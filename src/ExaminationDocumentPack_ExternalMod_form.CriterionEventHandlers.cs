using System;
using System.Data.SqlClient;
using System.Web.UI;
using framework_business;
using System.Web;


public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : ISurfaceBase 
{
    #region Declarations

    private const string surfacePath = "~/controls/surface/", controlPath = "~/controls/", tempPath = @"~/upload/temp/";
    private bool mailSent = false;
    #endregion

    #region Event Handlers

#if DUPLICATE_PIECE // built once: the fuller Page_Load stands in ExaminationDocumentPack_ExternalMod_form.PageAndSurfaceEvents.cs
    protected void Page_Load(object sender, System.EventArgs e)
    {
    }
#endif


    #region ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave

    /// <summary>
    /// Each progress-save button has a public handler that only forwards its private exc method to
    /// util.tryAction. The saving work lives in the private method, so a new criterion button needs
    /// both halves.
    /// </summary>
    protected void ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave_Click, e, false, false, false);
    }

    private void excExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave_Click(object sender, System.EventArgs e)
    {
		// The field key matches this button's name, and its value is passed as the string "True"
		// under the "@save<bool>" parameter. It is registered before the save call below so that
		// call can see which button fired.
		saver.field("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave", "@save<bool>", "True");
		// navigateChange(true, true) runs first, and its result is what formIsValid receives.
		// Reordering these into separate statements must keep that order.
		formIsValid(navigateChange(true, true));
		// Fields are cleared only after the save call, so this button's flag is not left set on
		// saver for any later call.
		saver.clearFields();
		// The update runs last so that grdControl is redrawn from the state left after the save.
		grdControl.Update();
		return;
    }


		#endregion

    #region ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave

    protected void ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave_Click, e, false, false, false);
    }

    private void excExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave_Click(object sender, System.EventArgs e)
    {
		// This follows the same steps as criterion 1, keyed to the criterion 2 button. Keep the
		// set, save, clear and update order.
		saver.field("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave", "@save<bool>", "True");
		formIsValid(navigateChange(true, true));
		saver.clearFields();
		grdControl.Update();
		return;
    }


		#endregion

    #region ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave

    protected void ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave_Click, e, false, false, false);
    }

    private void excExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave_Click(object sender, System.EventArgs e)
    {
		// This follows the same steps as criterion 1, keyed to the criterion 3 button.
		saver.field("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave", "@save<bool>", "True");
		formIsValid(navigateChange(true, true));
		saver.clearFields();
		grdControl.Update();
		return;
    }


		#endregion

    #region ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave

    protected void ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave_Click, e, false, false, false);
    }

    private void excExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave_Click(object sender, System.EventArgs e)
    {
		// This follows the same steps as criterion 1, keyed to the criterion 4 button.
		saver.field("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave", "@save<bool>", "True");
		formIsValid(navigateChange(true, true));
		saver.clearFields();
		grdControl.Update();
		return;
    }


		#endregion

    #region ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave

    protected void ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave_Click, e, false, false, false);
    }

    private void excExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave_Click(object sender, System.EventArgs e)
    {
		// This follows the same steps as criterion 1, keyed to the criterion 5 button.
		saver.field("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave", "@save<bool>", "True");
		formIsValid(navigateChange(true, true));
		saver.clearFields();
		grdControl.Update();
		return;
    }


		#endregion

    #region ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave

    protected void ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave_Click, e, false, false, false);
    }

    private void excExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave_Click(object sender, System.EventArgs e)
    {
		// This follows the same steps as criterion 1, keyed to the criterion 6 button.
		saver.field("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave", "@save<bool>", "True");
		formIsValid(navigateChange(true, true));
		saver.clearFields();
		grdControl.Update();
		return;
    }


		#endregion

    #region ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave

    protected void ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave_Click, e, false, false, false);
    }

    private void excExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave_Click(object sender, System.EventArgs e)
    {
		// This follows the same steps as criterion 1, keyed to the criterion 7 button, the last
		// one in part A.
		saver.field("ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave", "@save<bool>", "True");
		formIsValid(navigateChange(true, true));
		saver.clearFields();
		grdControl.Update();
		return;
    }


		#endregion

    #region ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave

    protected void ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave_Click, e, false, false, false);
    }

    private void excExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave_Click(object sender, System.EventArgs e)
    {
		// Part B starts here. The steps match part A, keyed to the criterion 8 button.
		saver.field("ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave", "@save<bool>", "True");
		formIsValid(navigateChange(true, true));
		saver.clearFields();
		grdControl.Update();
		return;
    }


		#endregion

    #region ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave

    protected void ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave_Click, e, false, false, false);
    }

    private void excExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave_Click(object sender, System.EventArgs e)
    {
		// This follows the same steps as criterion 1, keyed to the criterion 9 button.
		saver.field("ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave", "@save<bool>", "True");
		formIsValid(navigateChange(true, true));
		saver.clearFields();
		grdControl.Update();
		return;
    }


		#endregion

    #region ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave

    protected void ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave_Click, e, false, false, false);
    }

    private void excExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave_Click(object sender, System.EventArgs e)
    {
		// This follows the same steps as criterion 1, keyed to the criterion 10 button.
		saver.field("ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave", "@save<bool>", "True");
		formIsValid(navigateChange(true, true));
		saver.clearFields();
		grdControl.Update();
		return;
    }


		#endregion

    #region ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave

    protected void ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave_Click, e, false, false, false);
    }

    private void excExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave_Click(object sender, System.EventArgs e)
    {
		// Part C uses the same steps, keyed to the criterion 11 button.
		saver.field("ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave", "@save<bool>", "True");
		formIsValid(navigateChange(true, true));
		saver.clearFields();
		grdControl.Update();
		return;
    }


		#endregion

    #region ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration

    /// <summary>
    /// Criterion 12 has no progress save of its own. This button saves the whole moderation, yet in
    /// this file it goes through the same steps as the per-criterion saves.
    /// </summary>
    protected void ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration_Click, e, false, false, false);
    }

    private void excExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration_Click(object sender, System.EventArgs e)
    {
		// The only difference from the progress saves is the field key, which names the
		// SaveModeration button. Anything that tells a full save apart from a progress save has to
		// go by this key.
		saver.field("ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration", "@save<bool>", "True");
		formIsValid(navigateChange(true, true));
		saver.clearFields();
		grdControl.Update();
		return;
    }


		#endregion
		#region ExternalModeration_EMMODERATIONSUMMARY_lnkNext

    protected void ExternalModeration_EMMODERATIONSUMMARY_lnkNext_Click(object sender, System.EventArgs e)
    {
        // This is wrapped in tryAction like the other handlers, but the exc method below returns
        // at once, so the click does no work here.
        framework_business.util.tryAction(this, excExternalModeration_EMMODERATIONSUMMARY_lnkNext_Click, e, false, false, false);
    }

    private void excExternalModeration_EMMODERATIONSUMMARY_lnkNext_Click(object sender, System.EventArgs e)
    { //Unhandled
        return;
    }


    #endregion

    #endregion

    #region Child Surface Events

    #region ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback

    /// <summary>
    /// Each child grid has an add-new handler and an edit handler, and both forward to exc methods
    /// through util.tryAction. The public handler name carries the "AddNewe" spelling and a "Child"
    /// suffix, while the exc target does not. Renaming either side means updating the markup or the
    /// delegate to match.
    /// </summary>
    protected void grdAddNeweExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedbackChild_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdAddNewExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback_Click, e, false, false, false);
    }

    /// <summary>
    /// The edit handler forwards to its own exc method, separate from the add-new one, so add and
    /// edit can differ.
    /// </summary>
    private void grdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback_Click, e, false, false, false);
    }

		#endregion
		#region ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback

    protected void grdAddNeweExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedbackChild_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdAddNewExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback_Click, e, false, false, false);
    }

    private void grdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback_Click, e, false, false, false);
    }

		#endregion
		#region ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable

    /// <summary>
    /// Criterion 3 has two child grids, an evidence requirements table and compliance feedback, and
    /// each has its own add and edit pair.
    /// </summary>
    protected void grdAddNeweExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTableChild_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdAddNewExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable_Click, e, false, false, false);
    }

    private void grdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable_Click, e, false, false, false);
    }

		#endregion
		#region ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback

    protected void grdAddNeweExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedbackChild_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdAddNewExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback_Click, e, false, false, false);
    }

    private void grdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback_Click, e, false, false, false);
    }

		#endregion
		#region ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback

    protected void grdAddNeweExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedbackChild_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdAddNewExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback_Click, e, false, false, false);
    }

    private void grdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback_Click, e, false, false, false);
    }

		#endregion
		#region ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable

    /// <summary>
    /// Criterion 5 also has an evidence requirements table besides its compliance feedback, and
    /// each keeps its own handlers.
    /// </summary>
    protected void grdAddNeweExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTableChild_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdAddNewExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable_Click, e, false, false, false);
    }

    private void grdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable_Click, e, false, false, false);
    }

		#endregion
		#region ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback

    protected void grdAddNeweExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedbackChild_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdAddNewExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback_Click, e, false, false, false);
    }

    private void grdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback_Click, e, false, false, false);
    }

		#endregion
		#region ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable

    /// <summary>
    /// Criterion 6 has a Flesch readability table besides its compliance feedback, and each keeps
    /// its own handlers.
    /// </summary>
    protected void grdAddNeweExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTableChild_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdAddNewExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable_Click, e, false, false, false);
    }

    private void grdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable_Click, e, false, false, false);
    }

		#endregion
		#region ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback

    protected void grdAddNeweExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedbackChild_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdAddNewExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback_Click, e, false, false, false);
    }

    private void grdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback_Click, e, false, false, false);
    }

		#endregion
		#region ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback

    protected void grdAddNeweExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedbackChild_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdAddNewExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback_Click, e, false, false, false);
    }

    private void grdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdEditExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback_Click, e, false, false, false);
    }

		#endregion
		#region ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback

    /// <summary>
    /// From here on the part B and part C grids follow the same add and edit pattern, one pair per
    /// criterion.
    /// </summary>
    protected void grdAddNeweExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedbackChild_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdAddNewExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback_Click, e, false, false, false);
    }

    private void grdEditExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdEditExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback_Click, e, false, false, false);
    }

		#endregion
		#region ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback

    protected void grdAddNeweExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedbackChild_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdAddNewExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback_Click, e, false, false, false);
    }

    private void grdEditExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdEditExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback_Click, e, false, false, false);
    }

		#endregion
		#region ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback

    protected void grdAddNeweExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedbackChild_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdAddNewExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback_Click, e, false, false, false);
    }

    private void grdEditExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdEditExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback_Click, e, false, false, false);
    }

		#endregion
		#region ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback

    protected void grdAddNeweExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedbackChild_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdAddNewExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback_Click, e, false, false, false);
    }

    private void grdEditExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback_Click(object sender, System.EventArgs e)
    {
        framework_business.util.tryAction(this, excgrdEditExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback_Click, e, false, false, false);
    }

		#endregion

    #endregion

}
