/*
 * Saves the internal-moderation form for an examination document pack. Control values are copied
 * into the bound entity, or into a new one on a first save. When a new overall compliance summary
 * is chosen and the current user is the parent item's internal moderator, a log note is written to
 * the parent record. The entity is then inserted or updated, and each active module field of the
 * surface saves its own data. Any exception is logged and the user is redirected to the error
 * page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using framework_business;
using static framework_business.pNums;
using exam_business;
using oModule = framework_business.oModule;

public partial class controls_surface_custom_ExaminationDocumentPack_InternalMod_form : ISurfaceBase
{
    #region save surface custom
    /// <summary>
    /// Returns true only when the update reports success or the insert yields a recId above zero.
    /// _surfaceItem supplies the ids and may receive userLink; createParentSurfaceItem is neither
    /// read nor set in this body.
    /// </summary>
    private bool SaveSurfaceFormCustom(ref oSurfaceItem _surfaceItem, ref bool createParentSurfaceItem)
    {
        bool returnValue = false;

        try
        {
            // Runs before the entity is built, so any change it makes to _surfaceItem is seen by
            // the id assignments below.
            this.PerformCustomSaveAddOn(_surfaceItem);

            oUser _user = handler.ReturnUser();

            oExaminationDocumentPack _oItem;

            // A null Entity means a first save; otherwise the bound entity keeps its recId, which
            // picks insert or update at the end.
            if (this.Entity == null)
            {
                _oItem = new oExaminationDocumentPack();
            }
            else
            {
                _oItem = (oExaminationDocumentPack)this.Entity;
            }

            
            _oItem.itemID = _surfaceItem.recId;
            _oItem.surfaceId = _surfaceItem.surfaceId;
            _oItem.isActive = true;
            _oItem.ParentSurfaceItemId = base.ParentSurfaceItemId;
            _oItem.DocumentPackInformation_DocumentPack = DocumentPackInformation_DocumentPack.Text;
            // An empty selection leaves the stored value as it is rather than clearing it. A
            // non-numeric value makes Int32.Parse throw, which lands in the catch block and aborts
            // the whole save.
            if (InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance.SelectedValue != String.Empty) { _oItem.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance = Int32.Parse(InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance.SelectedValue); }
            if (InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance.SelectedValue != String.Empty) { _oItem.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance = Int32.Parse(InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance.SelectedValue); }
            if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance.SelectedValue != String.Empty) { _oItem.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance = Int32.Parse(InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance.SelectedValue); }
            // Revision is free text: "3" becomes 3, but "3a" throws and nothing is saved.
            if (DocumentPackInformation_Revision.Text != String.Empty) { _oItem.DocumentPackInformation_Revision = Int32.Parse(DocumentPackInformation_Revision.Text); }
            // These caption fields are overwritten with fixed text on every save, whatever the
            // user entered.
            _oItem.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave = "IM - CRITERION 1: Progress Save";
            _oItem.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave = "IM - CRITERION 8: Progress Save";
            _oItem.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave = "IM - CRITERION 11: Progress Save";
            _oItem.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration = "Save Moderation";
            if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance.SelectedValue != String.Empty) { _oItem.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance = Int32.Parse(InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance.SelectedValue); }
            if (InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance.SelectedValue != String.Empty) { _oItem.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance = Int32.Parse(InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance.SelectedValue); }
            // Text fields are copied as they are, so an empty box clears the stored remark.
            _oItem.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS = InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS.Text;
            _oItem.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason = InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason.Text;
            _oItem.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave = "IM - CRITERION 9: Progress Save";
            _oItem.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave = "IM - CRITERION 2: Progress Save";
            if (InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance.SelectedValue != String.Empty) { _oItem.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance = Int32.Parse(InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance.SelectedValue); }
            if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance.SelectedValue != String.Empty) { _oItem.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance = Int32.Parse(InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance.SelectedValue); }
            _oItem.InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave = "IM - CRITERION 10: Progress Save";
            _oItem.ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave = "EM - CRITERION 10: Progress Save";
            _oItem.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave = "IM - CRITERION 3: Progress Save";
            if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance.SelectedValue != String.Empty) { _oItem.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance = Int32.Parse(InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance.SelectedValue); }
            _oItem.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave = "IM - CRITERION 4: Progress Save";
            if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance.SelectedValue != String.Empty) { _oItem.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance = Int32.Parse(InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance.SelectedValue); }
            _oItem.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave = "IM - CRITERION 5: Progress Save";
            if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance.SelectedValue != String.Empty) { _oItem.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance = Int32.Parse(InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance.SelectedValue); }
            _oItem.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave = "IM - CRITERION 6: Progress Save";
            if (InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance.SelectedValue != String.Empty) { _oItem.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance = Int32.Parse(InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance.SelectedValue); }
            _oItem.InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave = "IM - CRITERION 7: Progress Save";

            // Logging happens only when a summary is chosen and it differs from the stored one.
            // Example: a new item holds 0, and selecting "5" compares "5" with "0", so it
            // proceeds. Re-saving with "5" already stored skips the log.
            if (InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.SelectedValue != String.Empty)
            {
                if (InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.SelectedValue != _oItem.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.ToString())
                {
                    // Every branch in this loop ends with break, so only the first parent record
                    // returned is ever examined.
                    foreach (oExaminationAuthoringandModeration _oExaminationAuthoringandModeration in xData.GetTypedByCriteriaSpecific("recId", typeof(oExaminationAuthoringandModeration), "itemID", base.ParentSurfaceItemId.ToString(), "", "publ_", false))
                    {
                        // The moderator field holds a user id as a string. If the first record
                        // names someone else, no note is written and no completion date is set,
                        // but the summary is still stored further down.
                        if (_oExaminationAuthoringandModeration.SubjectOverview_SubjectResources_InternalModerator == _user.recId.ToString())
                        {
                            oNote _oNote = new oNote();
                            _oNote.entityId = base.ParentSurfaceItemId;
                            // The log field and note type are stored as the enum members'
                            // GetHashCode values.
                            _oNote.fieldName = examNums.CollaborationLogField.InternalModerationLog.GetHashCode().ToString();
                            _oNote.isActive = true;
                            _oNote.dateSaved = DateTime.Now;
                            _oNote.typeId = NoteType.Internal.GetHashCode();
                            _oNote.moduleId = Module.AuthoringandModeration.GetHashCode();
                            _oNote.title = "Internal Moderation Log";

                            oCollabDetailParcel _oCollabDetailParcel = new oCollabDetailParcel();
                            _oCollabDetailParcel.collabMsg = "Internal moderation completed";
                            _oCollabDetailParcel.collabLines.Add("Moderated By:", _user.name + " " + _user.surname);
                            _oCollabDetailParcel.collabLines.Add("Document Pack:", DocumentPackInformation_DocumentPack.Text);
                            _oCollabDetailParcel.collabLines.Add("Revision:", DocumentPackInformation_Revision.Text);
                            // The table is built from _oItem, which already holds the criteria
                            // just copied, but still holds the old summary value at this point.
                            _oCollabDetailParcel.collabMsgBlock = examHandler.ReturnComplianceStatusTable(_oItem, false);
                            _oCollabDetailParcel.collabMsgExtra = "<strong>OVERALL COMPLIANCE STATUS:</strong><br>";
                            // Only the first matching lookup row is used; its recId picks a CSS
                            // class that wraps its display text. If no row matches, the extra text
                            // is just the heading.
                            foreach (oSurfaceLookup _oSurfaceLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.SelectedValue, "", "pal_", false))
                            {
                                string _sClass = string.Empty;
                                _sClass = examHandler.ReturnOverallComplianceClass(_oSurfaceLookup.recId);
                                _oCollabDetailParcel.collabMsgExtra = _oCollabDetailParcel.collabMsgExtra + @"<span class=""" + _sClass + @"""><strong>" + _oSurfaceLookup.display + "</strong></span>";
                                break;
                            }
                            _oNote.caption = examHandler.ReturnCollaborationDetail(_oCollabDetailParcel);

                            // If the log cannot be saved, the completion date stays unset and the
                            // panel is not refreshed.
                            if (examHandler.SaveCollaborationLog(_oExaminationAuthoringandModeration, _oNote) == false)
                            {
                                break;
                            }
                            else
                            {
                                // After a successful log the date is stamped and the summary is
                                // set before ReturnComplianceSummary runs, so the panel reflects
                                // the new choice.
                                _oItem.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMDateModerationComplete = DateTime.Now;
                                _oItem.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary = Int32.Parse(InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.SelectedValue);
                                this.lblModerationSummary.Text = examHandler.ReturnComplianceSummary(_oItem, _user, false);
                                this.upInternalModeration_IMMODERATIONSUMMARY.Update();
                            }
                            break;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            // The selected summary is stored whatever happened above, including when the log was
            // skipped or failed; after a successful log the same value is simply assigned again.
            if (InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.SelectedValue != String.Empty) { _oItem.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary = Int32.Parse(InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.SelectedValue); }
            // A summary above zero has its lookup display text copied into the status field; with
            // zero the previous status text is kept.
            if (_oItem.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary > 0)
            {
                foreach (oSurfaceLookup _oSurfaceLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _oItem.InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary.ToString(), "", "pal_", false))
                {
                    _oItem.DocumentPackInformation_InternalModerationStatus = _oSurfaceLookup.display;
                    break;
                }
            }

            // recId above zero means the row already exists and is updated. Otherwise SaveTyped
            // returns the new recId, which is also kept on _oItem.
            if (_oItem.recId > 0) returnValue = xData.UpdateTyped("recId", _oItem.recId.ToString(), typeof(oExaminationDocumentPack), _oItem, "publ_", false);
            else {
                _oItem.recId = xData.SaveTyped("recId", typeof(oExaminationDocumentPack), _oItem, "publ_", false); if (_oItem.recId > 0) returnValue = true;
            }

            // Selects the active fields of this surface whose type is Module, in sequence order.
            // The criteria string joins the values with commas to match the comma-separated field
            // list.
            foreach (oSurfaceField _oSurfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", _surfaceItem.surfaceId + "," + SurfaceFieldType.Module.GetHashCode() + ",1", "sequence", "pal_", false))
            {
                // Each field gets its own data object keyed by field, surface and item id; it is
                // passed by ref to the control that fills and saves it.
                oSurfaceFieldData _surfaceFieldData = new oSurfaceFieldData();
                _surfaceFieldData.surfaceFieldID = _oSurfaceField.recId;
                _surfaceFieldData.surfaceId = _surfaceItem.surfaceId;
                _surfaceFieldData.surfaceItemId = _surfaceItem.recId;

                string module = string.Empty;
                string controlName = string.Empty;

                // controlledValue is used as the module recId. If several rows match, the last one
                // wins; if none match, module and controlName stay empty.
                foreach (oModule _oModule in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", _oSurfaceField.controlledValue, "", "pal_", false))
                {
                    module = _oModule.module;
                    controlName = _oModule.objectName + _oSurfaceField.surfaceFieldName;
                }

                // A BodyMap field is saved by the browser: a startup script calls formSaveClick
                // with the item and field ids. Each BodyMap field registers its script under its
                // own key, built from "formSaveClick" and the field id.
                if (module == "BodyMap")
                {
                    // The browser performs this save. Keying the script by field id lets several
                    // BodyMap fields each register a separate call.
                    string surfaceItemId = _surfaceFieldData.surfaceItemId.ToString();
                    string surfaceFieldId = _surfaceFieldData.surfaceFieldID.ToString();
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "formSaveClick" + surfaceFieldId, "formSaveClick(" + surfaceItemId + "," + surfaceFieldId + ");", true);
                }
                else
                {
                    // The control is dynamic, so SaveControlData is bound at run time. A control
                    // without that method throws here, and the catch block handles it.
                    dynamic _control = FindControl(controlName);
                    if (_control != null)
                    {
                        _control.SaveControlData(ref _surfaceFieldData);
                    }
                }
            }

            // Only when user linking is enabled and the user is a student; because _surfaceItem is
            // passed by ref, the caller sees userLink.
            if (SurfaceApp.linkUser && _user.userType == (int)pNums.UserType.Student) { _surfaceItem.userLink = _user.recId; }
        }
        catch (Exception ex)
        {
            // If the error happens after the entity save, for example in the field loop,
            // returnValue may already be true and is still returned.
            framework_library.exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, this.Session["user"], true);
            // Passing false lets the method carry on to return its value after the redirect
            // instead of ending the response at once.
            Response.Redirect("/error", false);
        }

        return returnValue;
    }

    #endregion
}
