/*
 * Saves one examination document pack from the form's controls. SaveSurfaceFormCustom copies text
 * boxes and selection lists into an oExaminationDocumentPack, reusing the loaded Entity when there
 * is one, and writes fixed progress-save labels. When the overall compliance summary changes, it
 * may write an external moderation audit note against the parent record. It then sets the status
 * display from a lookup, updates or inserts the record, and triggers saves for the attachment
 * fields. On an exception it logs the error, redirects to /error and returns the flag as it stood
 * when the failure happened.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using exam_business;

public partial class controls_surface_custom_ExaminationDocumentPack_ExternalMod_form : framework_business.ISurfaceBase
{
	/// <summary>
	/// Returns true only when UpdateTyped reports success or SaveTyped yields a positive recId. The
	/// item passed by ref can come back with userLink set.
	/// </summary>
	private bool SaveSurfaceFormCustom(ref oSurfaceItem _surfaceItem, ref bool createParentSurfaceItem)
	{
		bool returnBool = false;
		try
		{
			//custom code before
			PerformCustomSaveAddOn(_surfaceItem);
			// The current user is used three times: to match the parent record's external
			// moderator, as the audit author, and for the userLink at the end.
			oUser _user = framework_business.handler.ReturnUser();
			oExaminationDocumentPack _Entity = new oExaminationDocumentPack();
			// Reusing the loaded Entity keeps its recId and stored values, so the save later takes
			// the update path. Otherwise a fresh object is filled, and its recId decides between
			// update and insert.
			if (Entity != null)
			{
				_Entity = (oExaminationDocumentPack)Entity;
			}
			_Entity.itemID = _surfaceItem.recId;
			_Entity.surfaceId = _surfaceItem.surfaceId;
			_Entity.isActive = true;
			_Entity.ParentSurfaceItemId = base.ParentSurfaceItemId;
			_Entity.DocumentPackInformation_DocumentPack = DocumentPackInformation_DocumentPack.Text;
			
				// An empty selection leaves the entity's current value untouched. A non-numeric
				// value makes int.Parse throw, and the outer catch handles it.
				if ( ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance.SelectedValue != string.Empty ){
					_Entity.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance = int.Parse (ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance.SelectedValue);
				}
			
				if ( ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance.SelectedValue != string.Empty ){
					_Entity.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance = int.Parse (ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance.SelectedValue);
				}
			
				if ( ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance.SelectedValue != string.Empty ){
					_Entity.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance = int.Parse (ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance.SelectedValue);
				}
			
				// The revision text follows the same rule: empty keeps the old number, and
				// non-numeric text throws into the catch.
				if ( DocumentPackInformation_Revision.Text != string.Empty ){
					_Entity.DocumentPackInformation_Revision = int.Parse (DocumentPackInformation_Revision.Text);
				}
			// Each save overwrites the progress-save and save-moderation fields with fixed labels,
			// whatever the user entered.
			_Entity.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave = "EM - CRITERION 1: Progress Save";
			_Entity.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave = "EM - CRITERION 8: Progress Save";
			_Entity.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave = "EM - CRITERION 11: Progress Save";
			_Entity.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration = "Save Moderation";
				if ( ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance.SelectedValue != string.Empty ){
					_Entity.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance = int.Parse (ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance.SelectedValue);
				}
			_Entity.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS = ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS.Text;
			_Entity.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason = ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason.Text;
			_Entity.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave = "EM - CRITERION 9: Progress Save";
			_Entity.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave = "EM - CRITERION 2: Progress Save";
				if ( ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance.SelectedValue != string.Empty ){
					_Entity.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance = int.Parse (ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance.SelectedValue);
				}
				if ( ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance.SelectedValue != string.Empty ){
					_Entity.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance = int.Parse (ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance.SelectedValue);
				}
				if ( ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance.SelectedValue != string.Empty ){
					_Entity.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance = int.Parse (ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance.SelectedValue);
				}
			_Entity.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave = "EM - CRITERION 3: Progress Save";
				if ( ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance.SelectedValue != string.Empty ){
					_Entity.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance = int.Parse (ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance.SelectedValue);
				}
			_Entity.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave = "EM - CRITERION 4: Progress Save";
			// The internal moderation criterion 4 label is also written here, alongside the
			// external ones.
			_Entity.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave = "IM - CRITERION 4: Progress Save";
				if ( ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance.SelectedValue != string.Empty ){
					_Entity.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance = int.Parse (ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance.SelectedValue);
				}
			_Entity.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave = "EM - CRITERION 5: Progress Save";
				if ( ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance.SelectedValue != string.Empty ){
					_Entity.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance = int.Parse (ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance.SelectedValue);
				}
			_Entity.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave = "EM - CRITERION 6: Progress Save";
				if ( ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance.SelectedValue != string.Empty ){
					_Entity.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance = int.Parse (ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance.SelectedValue);
				}
			_Entity.ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave = "EM - CRITERION 7: Progress Save";
			
				if ( ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.SelectedValue != string.Empty ){
					// The audit path runs only when the new selection differs from the stored
					// value as text. For example, a stored 3 with a selected "5" compares "5" to
					// "3" and logs; reselecting "3" skips the log.
					if (ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.SelectedValue != _Entity.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.ToString())
					{
						// Loads the parent record by itemID. The break after the if means only the
						// first returned record is ever examined, whether or not it matches.
						foreach (oExaminationAuthoringandModeration _record in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof (oExaminationAuthoringandModeration), "itemID", base.ParentSurfaceItemId.ToString(), "","publ_", false)) {
							// Only the assigned external moderator creates the log and the
							// completion date. Anyone else changing the summary just has the value
							// stored below.
							if (_record.SubjectOverview_SubjectResources_ExternalModerator == _user.recId.ToString())
							{
								//save audit
								oNote _log = new oNote();
								_log.entityId = base.ParentSurfaceItemId;
								_log.fieldName = ((int)examNums.CollaborationLogField.ExternalModerationLog).ToString();
								_log.isActive = true;
								_log.dateSaved = DateTime.Now;
								_log.typeId = (int)framework_business.pNums.NoteType.AuditTrail;
								_log.moduleId = (int)framework_business.pNums.Module.ExaminationInspector;
								_log.title = "External Moderation Log";
								oCollabDetailParcel _parcel = new oCollabDetailParcel();
								_parcel.collabMsg = "External moderation completed";
								_parcel.collabLines.Add("Moderated By:",_user.name + " " + _user.surname);
								_parcel.collabLines.Add("Document Pack:",DocumentPackInformation_DocumentPack.Text);
								_parcel.collabLines.Add("Revision:",DocumentPackInformation_Revision.Text);
								// The status table is built from the entity after this save's
								// criterion values were copied in, but before the summary field is
								// updated.
								_parcel.collabMsgBlock = examHandler.ReturnComplianceStatusTable(_Entity, true);
								_parcel.collabMsgExtra = "<strong>OVERALL COMPLIANCE STATUS:</strong><br>";
								
								// Looks up the selected summary's display text and style class.
								// The break uses only the first match, and with no match the
								// heading gets no status span.
								foreach (oSurfaceLookup _sa in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.SelectedValue,"","pal_", false)) {
									var _overallComplianceClass = examHandler.ReturnOverallComplianceClass(_sa.recId);
									_parcel.collabMsgExtra += "<span class=\"" + _overallComplianceClass + "\"><strong>" + _sa.display + "</strong></span>";
									break;
								}
								
								_log.caption = examHandler.ReturnCollaborationDetail(_parcel);
								// The completion date, summary and refreshed label are set only if
								// the log saves. Update() pushes the new label text to the client
								// in a partial postback.
								if (examHandler.SaveCollaborationLog(_record, _log))
								{
									_Entity.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMDateModerationComplete = DateTime.Now;
									_Entity.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary = int.Parse (ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.SelectedValue);
									lblModerationSummary.Text = examHandler.ReturnComplianceSummary(_Entity, _user, true);
									upExternalModeration_EMMODERATIONSUMMARY.Update();

								}
							}
							break;
						}
					}
					// The selected summary is stored whether or not a log was written, so a change
					// by a non-moderator is still saved.
					_Entity.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary = int.Parse (ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.SelectedValue);
				}
				//change item display
				if (_Entity.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary > 0) {
					foreach (oSurfaceLookup _sa in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _Entity.ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary.ToString(),"","pal_", false)) {
						_Entity.DocumentPackInformation_ExternalModerationStatus = _sa.display;
						break;
					}
				}
				// A positive recId means an existing row to update. Otherwise SaveTyped inserts
				// the row and returns the new id, and a non-positive id leaves the result false.
				if (_Entity.recId > 0)
				{
					returnBool = framework_business.xData.UpdateTyped("recId", _Entity.recId.ToString(), typeof(oExaminationDocumentPack), _Entity, "publ_", false);
				}
				else  
				{
					_Entity.recId = framework_business.xData.SaveTyped("recId",  typeof(oExaminationDocumentPack), _Entity, "publ_", false);
					if (_Entity.recId > 0) returnBool = true;
				}
				//go save control fields
				foreach (oSurfaceField _sf in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", _surfaceItem.surfaceId + "," + ((int)framework_business.pNums.SurfaceFieldType.Attachment).ToString() + ",1", "sequence", "pal_", false))
				{
						oSurfaceFieldData _sfd = new oSurfaceFieldData();
						_sfd.surfaceFieldID = _sf.recId;
						_sfd.surfaceId = _surfaceItem.surfaceId;
						_sfd.surfaceItemId = _surfaceItem.recId;
						string _moduleName = string.Empty;
						string _controlId = string.Empty;
						// controlledValue is used as a module recId. If several modules match, the
						// last one wins; if none match, both names stay empty and the lookup below
						// uses an empty id.
						foreach (oModule _mod in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", _sf.controlledValue, "","pal_", false))
						{
							_moduleName = _mod.module;
							_controlId = _mod.objectName + _sf.surfaceFieldName;
						}
						// BodyMap fields are not saved on the server. Each one gets a startup
						// script that calls formSaveClick with the item id and field id.
						if (_moduleName == "BodyMap")
						{
							string _strItemId = _sfd.surfaceItemId.ToString();
							string _strSurfaceFieldId = _sfd.surfaceFieldID.ToString();
							// BodyMap fields are saved client side. Each field of this kind
							// registers under its own key, built from "formSaveClick" and the
							// field id.
							ScriptManager.RegisterStartupScript(Page, Page.GetType(), "formSaveClick" + _strSurfaceFieldId, "formSaveClick(" + _strItemId + "," + _strSurfaceFieldId + ");", true);
						}
						else
						{
							// The control is dynamic, so SaveControlData is bound at runtime. A
							// control without that method throws, and the outer catch handles it.
							dynamic _control = this.FindControl(_controlId);
							if (_control != null)
							{
								_control.SaveControlData(ref _sfd);
							}
						}
				}
				// Only system users are linked, and the link is written to the ref item so the
				// caller sees it.
				if (SurfaceApp.linkUser)
				{
					if (_user.userType == (int)framework_business.pNums.UserType.SystemUser)
					{
						_surfaceItem.userLink = _user.recId;
					}
				}
			} catch (Exception ex) {
				// Passes the session user into the error handler.
				framework_library.exception.HandleException
					("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
				// Passing false to Redirect lets execution continue, so the method still reaches
				// the return. returnBool may already be true if the failure came after a
				// successful save.
				Response.Redirect("/error", false);
			}
			// Returns the save result.
			return returnBool;
		}
	}
