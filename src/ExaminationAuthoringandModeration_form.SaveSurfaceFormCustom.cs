/*
 * Saves and prepares the examination subject form: SaveSurfaceFormCustom copies the form's
 * controls into the subject entity, writes a collaboration log entry when the subject's reviewer
 * changes the status, and then updates or inserts the record. After that it passes each
 * standard-park indicator field to the control that saves it. PerformCustomPopulateAddOn sets up
 * the same form for display. It locks fields on existing items, hides actions by user type and
 * subject role, and fills in a document password when the box is empty. Only the reviewer can edit
 * the status, which matches the condition the save path checks before logging a status change.
 */
using System;
using System.Web.UI;
using framework_business;
using pNums = framework_business.pNums;
using framework_library;
using examNums = exam_business.examNums;
using System.Web;
using System.Reflection;
using ListItem = System.Web.UI.WebControls.ListItem;
using sysData = System.Data;
using sysTelerikWebUi = Telerik.Web.UI;
using System.Drawing.Imaging;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class controls_surface_custom_ExaminationAuthoringandModeration_form : ISurfaceBase {
    /// <summary>
    /// Returns true only when the entity update or insert succeeds. If an exception is thrown, the
    /// error is logged, the redirect to /error is queued without ending the response, and whatever
    /// returnValue held at that moment is returned.
    /// </summary>
    private bool SaveSurfaceFormCustom(ref oSurfaceItem _surfaceItem, ref bool createParentSurfaceItem) {
        bool returnValue = false;
        try {
            // Runs before any entity work, and the caller ignores its result.
            PerformCustomSaveAddOn(_surfaceItem);

            //get current user
            oUser _currentUser = handler.ReturnUser();

            //get current exam object to assign current values
            oExaminationAuthoringandModeration _Exam = new oExaminationAuthoringandModeration();
            // An existing entity is reused so that its recId and stored status are kept; otherwise
            // a new one is built, and it is inserted later because its recId is not above zero.
            if (Entity != null) {
                _Exam = (oExaminationAuthoringandModeration)Entity;
            }
            //set item values
            _Exam.itemID = _surfaceItem.recId;
            _Exam.surfaceId = _surfaceItem.surfaceId;
            _Exam.isActive = true;
            //read new control values into entity object

            //standards park processing of year date
            if (SubjectOverview_SubjectInformation_Year.Text != string.Empty) {
                // Text that does not parse, or parses to zero or less, leaves the stored year
                // unchanged; a valid year Y is stored as January 1 of Y.
                int year = 0;
                int.TryParse(SubjectOverview_SubjectInformation_Year.Text, out year);
                if (year > 0)
                    _Exam.SubjectOverview_SubjectInformation_Year = new DateTime(year, 1, 1);
            }
            //FROM FORM
            _Exam.SubjectOverview_SubjectResources_Examiner = SubjectOverview_SubjectResources_Examiner.SelectedValue;
            _Exam.None_SubjectSummary_SubjectName = lblNone_SubjectSummary_SubjectNameValue.Text;
            _Exam.None_SubjectSummary_Level = lblNone_SubjectSummary_LevelValue.Text;
            _Exam.SubjectOverview_SubjectResources_InternalModerator = SubjectOverview_SubjectResources_InternalModerator.SelectedValue;
            // int.Parse throws on an empty or non-numeric selection, so a dropdown with no value
            // ends in the catch block and the /error redirect.
            _Exam.SubjectOverview_SubjectInformation_Type = int.Parse(SubjectOverview_SubjectInformation_Type.SelectedValue);
            _Exam.SubjectOverview_SubjectInformation_Level = int.Parse(SubjectOverview_SubjectInformation_Level.SelectedValue);
            _Exam.SubjectOverview_SubjectResources_Reviewer = SubjectOverview_SubjectResources_Reviewer.SelectedValue;
            _Exam.None_SubjectSummary_DocumentPassword = lblNone_SubjectSummary_DocumentPasswordValue.Text;
            _Exam.None_SubjectSummary_Status = lblNone_SubjectSummary_StatusValue.Text;            
            _Exam.SubjectOverview_SubjectResources_ExternalModerator = SubjectOverview_SubjectResources_ExternalModerator.SelectedValue;
            _Exam.SubjectOverview_SubjectInformation_Paper = int.Parse(SubjectOverview_SubjectInformation_Paper.SelectedValue);
            _Exam.SubjectOverview_SubjectInformation_SubjectName = SubjectOverview_SubjectInformation_SubjectName.SelectedValue;
            _Exam.SubjectOverview_SubjectResources_AssessmentSpecialist = SubjectOverview_SubjectResources_AssessmentSpecialist.SelectedValue;
            _Exam.SubjectOverview_SubjectInformation_SubjectCode = SubjectOverview_SubjectInformation_SubjectCode.Text;
            _Exam.SubjectOverview_SubjectInformation_DocumentPassword = SubjectOverview_SubjectInformation_DocumentPassword.Text;            
            // This compares the stored status with the new selection, so a log entry is considered
            // only when the status really changes and the user is the reviewer on a saved item.
            if (_Exam.SubjectOverview_SubjectInformation_Status != int.Parse(SubjectOverview_SubjectInformation_Status.SelectedValue))
                if (_Exam.SubjectOverview_SubjectResources_Reviewer == _currentUser.recId.ToString() && SurfaceAppItem.recId > 0)
                {
                    oNote LogEntry = new oNote();
                    LogEntry.entityId = SurfaceAppItem.recId;
                    // The four external moderation statuses write to the external moderation log;
                    // every other status, including unknown values, falls through to the internal
                    // moderation log.
                    switch ((examNums.SubjectStatus)Enum.ToObject(typeof(examNums.SubjectStatus), int.Parse(SubjectOverview_SubjectInformation_Status.SelectedValue)))
                    {
                        case examNums.SubjectStatus.ExternalModeration_InProgress:
                            LogEntry.title = "External Moderation Log";
                            LogEntry.fieldName = examNums.CollaborationLogField.ExternalModeration.GetHashCode().ToString();
                            break;
                        case examNums.SubjectStatus.ExternalModeration_Complete:
                            LogEntry.title = "External Moderation Log";
                            LogEntry.fieldName = examNums.CollaborationLogField.ExternalModeration.GetHashCode().ToString();
                            break;
                        case examNums.SubjectStatus.ExternalModeration_Back:
                            LogEntry.title = "External Moderation Log";
                            LogEntry.fieldName = examNums.CollaborationLogField.ExternalModeration.GetHashCode().ToString();
                            break;
                        case examNums.SubjectStatus.ExternalModeration_Ready:
                            LogEntry.title = "External Moderation Log";
                            LogEntry.fieldName = examNums.CollaborationLogField.ExternalModeration.GetHashCode().ToString();
                            break;
                        default:
                            LogEntry.fieldName = examNums.CollaborationLogField.InternalModeration.GetHashCode().ToString();
                            LogEntry.title = "Internal Moderation Log";
                            break;
                    }
                    LogEntry.isActive = true;
                    // The note is stamped with server local time, as is TimeSinceStatusChange
                    // below.
                    LogEntry.dateSaved = DateTime.Now;
                    LogEntry.typeId = pNums.NoteType.Note.GetHashCode();
                    LogEntry.moduleId = pNums.Module.EntityNoteLink.GetHashCode();
                    oCollabDetailParcel _collabDetail = new oCollabDetailParcel();
                    _collabDetail.collabMsg = "Status update";
                    _collabDetail.collabLines.Add("Updated By:", _currentUser.name + " " + _currentUser.surname);
                    // Active document packs under this subject, newest revision first; the break
                    // after the first pass means only the latest revision is described in the log,
                    // and with no packs no log is written.
                    foreach (oExaminationDocumentPack _packResource in xData.GetTypedByCriteriaSpecific("recId", typeof(oExaminationDocumentPack), "ParentSurfaceItemId,isActive", SurfaceAppItem.recId.ToString() + ",1", "DocumentPackInformation_Revision DESC", "publ_", false))
                    {
                        _collabDetail.collabLines.Add("Document Pack:", _packResource.DocumentPackInformation_DocumentPack);
                        _collabDetail.collabLines.Add("Revision:", _packResource.DocumentPackInformation_Revision.ToString());
                        _collabDetail.collabLines.Add("Status:", SubjectOverview_SubjectInformation_Status.SelectedItem.Text);
                        // The caption is built only after all the lines have been added, because
                        // ReturnCollaborationDetail formats the lines present at the time of the
                        // call.
                        LogEntry.caption = examHandler.ReturnCollaborationDetail(_collabDetail);
                        // TimeSinceStatusChange and the status email depend on the log being
                        // saved; if SaveCollaborationLog fails, the time stamp and the email are
                        // skipped.
                        if (examHandler.SaveCollaborationLog(_Exam, LogEntry))
                        {
                            _Exam.SubjectOverview_SubjectInformation_Status = int.Parse(SubjectOverview_SubjectInformation_Status.SelectedValue);
                            _Exam.SubjectOverview_SubjectInformation_TimeSinceStatusChange = DateTime.Now;                            
                            examHandler.EmailExamStatus(_Exam, _currentUser);
                            
                            // Reloads the form controls for SurfaceAppItem after a logged status
                            // change.
                            RefreshControls(SurfaceAppItem);
                        }
                        break;
                    }
                    
                }
            // The selected status is stored even when no log was written, for example when the
            // user is not the reviewer or no pack exists, so only the change-time stamp and the
            // email depend on logging.
            _Exam.SubjectOverview_SubjectInformation_Status = int.Parse(SubjectOverview_SubjectInformation_Status.SelectedValue);
            
            // A recId above zero means the row already exists and is updated; otherwise it is
            // inserted.
            if (_Exam.recId > 0)
                returnValue = xData.UpdateTyped("recId", _Exam.recId.ToString(), typeof(oExaminationAuthoringandModeration), _Exam, "publ_", false);
            else {
                // SaveTyped returns the new key, and a value above zero is treated as a successful
                // insert.
                _Exam.recId = xData.SaveTyped("recId", typeof(oExaminationAuthoringandModeration), _Exam, "publ_", false);
                if (_Exam.recId > 0)
                    returnValue = true;
            }
            //get surface field listing                
            foreach (oSurfaceField _surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", _surfaceItem.surfaceId + "," + (int)pNums.ElementHeaderType.StandardParkIndicator + ",1", "sequence", "pal_", false)) {
                oSurfaceFieldData _surfaceFieldData = new oSurfaceFieldData();
                _surfaceFieldData.surfaceFieldID = _surfaceField.recId;
                _surfaceFieldData.surfaceId = _surfaceItem.surfaceId;
                _surfaceFieldData.surfaceItemId = _surfaceItem.recId;
                string _controllerName = string.Empty;
                string _surfaceCustomControlName = string.Empty;

                // Looks up the module whose recId matches the field's controlledValue; if several
                // rows match, the last one wins, and with none both names stay empty.
                foreach (oModule _module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", _surfaceField.controlledValue, "", "pal_", false)) {
                    _controllerName = _module.module;
                    _surfaceCustomControlName = _module.objectName + _surfaceField.surfaceFieldName;
                }
                // BodyMap fields are saved by a client-side script; the key includes the field id
                // so that each field registers its own startup script instead of overwriting
                // another's.
                if (_controllerName == "BodyMap") {
                    string itemId = _surfaceFieldData.surfaceItemId.ToString();
                    string fieldId = _surfaceFieldData.surfaceFieldID.ToString();
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "formSaveClick" + fieldId, "formSaveClick(" + itemId + "," + fieldId + ");", true);
                }
                else {
                    // The control is found by the module's objectName followed by the field name
                    // and is called dynamically; a control that is not found is skipped, and one
                    // with no SaveControlData method throws into the catch block.
                    dynamic _controllerControl = FindControl(_surfaceCustomControlName);
                    if (_controllerControl != null) 
                        _controllerControl.SaveControlData(ref _surfaceFieldData);
                }
            }
            //link the current user to the item
            if (SurfaceApp.linkUser && _currentUser.userType == (int)pNums.UserType.Teacher)
                _surfaceItem.userLink = _currentUser.recId;
        }
        catch (Exception ex) {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        return returnValue;
    }
    /// <summary>
    /// Adjusts control state and visibility before display; errors are logged and lead to the
    /// /error redirect.
    /// </summary>
    private void PerformCustomPopulateAddOn() {
        try
        {
            //get reference to appropriate setup
            oSetup _setup = handler.ReturnSetup(false);
            // The subject code is never editable here, and the password box is read-only so that
            // the value can only be generated or copied.
            SubjectOverview_SubjectInformation_SubjectCode.Enabled = false;
            SubjectOverview_SubjectInformation_DocumentPassword.ReadOnly = true;
            if (SubjectOverview_SubjectInformation_DocumentPassword.Text == string.Empty)
            {
                // Four random letters, a number from RandomNumber(0, 1000) and four more letters,
                // so the length depends on how many digits the number has; this runs only when the
                // box is empty, so a saved password is kept.
                string password = utils.RandomString(4, true) + utils.RandomNumber(0, 1000) + utils.RandomString(4, true);
                SubjectOverview_SubjectInformation_DocumentPassword.Text = password;
            }
            // Returning false stops the button from posting back, so copying stays on the client.
            SubjectOverview_SubjectInformation_CopyToClipboard.OnClientClick = "copyToClipboard('#" + SubjectOverview_SubjectInformation_DocumentPassword.ClientID + "'); return false;";
            // The fields that identify the subject are locked once the item has been saved with a
            // recId above zero.
            if (SurfaceAppItem != null && SurfaceAppItem.recId>0)
            {
                SubjectOverview_SubjectInformation_Level.Enabled = false;
                SubjectOverview_SubjectInformation_Paper.Enabled = false;
                SubjectOverview_SubjectInformation_SubjectName.Enabled = false;
                SubjectOverview_SubjectInformation_Type.Enabled = false;
                SubjectOverview_SubjectInformation_Year.Enabled = false;
                // Users whose type value is below the administrator's lose the resource dropdowns
                // and both save buttons.
                if (handler.ReturnUser().userType<(int)pNums.UserType.Administrator)
                {
                    SubjectOverview_SubjectResources_Examiner.Enabled = false;
                SubjectOverview_SubjectResources_Reviewer.Enabled = false;
                SubjectOverview_SubjectResources_InternalModerator.Enabled = false;
                    SubjectOverview_SubjectResources_ExternalModerator.Enabled = false;
                SubjectOverview_SubjectResources_AssessmentSpecialist.Enabled = false;
                btnSave.Visible = false;
                btnSaveDropdown.Visible = false;
                }
                // Only the assigned reviewer can change the status, which matches the reviewer
                // check in SaveSurfaceFormCustom.
                if (SubjectOverview_SubjectResources_Reviewer.SelectedValue == handler.ReturnUser().recId.ToString())
                    SubjectOverview_SubjectInformation_Status.Enabled = true;
                else
                    SubjectOverview_SubjectInformation_Status.Enabled = false;
            int _resourceRole = 0;                
            
                //get the current user's role on the subject
                _resourceRole = examHandler.GetSubjectResourceRole(SurfaceAppItem.recId, User);
                // A role of zero, or a role that no case handles, leaves the new document pack
                // button's visibility as it was.
                if (_resourceRole > 0)
                {
                    switch ((examNums.SubjectResourceRole)Enum.ToObject(typeof(examNums.SubjectResourceRole), _resourceRole))
                    {
                        // Reviewers and examiners can add a document pack; assessment specialists
                        // and both kinds of moderator cannot.
                        case examNums.SubjectResourceRole.Reviewer:
                            btnNewChild_3037_ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks.Visible = true;
                            break;                        
                        case examNums.SubjectResourceRole.Examiner:
                            btnNewChild_3037_ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks.Visible = true;
                            break;
                        case examNums.SubjectResourceRole.AssessmentSpecialist:
                            btnNewChild_3037_ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks.Visible = false;
                            break;
                        case examNums.SubjectResourceRole.InternalModerator:
                            btnNewChild_3037_ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks.Visible = false;
                            break;
                        case examNums.SubjectResourceRole.ExternalModerator:
                            btnNewChild_3037_ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks.Visible = false;
                            break;
                    }
                }
            }
        }
        catch (Exception ex) {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Loads the setup and returns returnValue, which no statement in the method ever sets; errors
    /// go through the same logging and /error redirect as the other methods.
    /// </summary>
    private bool PerformCustomSaveAddOn(oSurfaceItem _surfaceItem) {
        bool returnValue = false;
        try {
            //get reference to appropriate setup
            oSetup _setup = handler.ReturnSetup(false);

        }
        catch (Exception ex) {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex, Session["user"], true);
            Response.Redirect("/error", false);
        }
        return returnValue;
    }
}
