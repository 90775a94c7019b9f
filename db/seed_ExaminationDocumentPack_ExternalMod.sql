-- A pack's external moderation, as the pack's external moderation form (ExaminationDocumentPack_ExternalMod_form,
-- over the pack surface 3 and its item: db/seed_ExaminationDocumentPack.sql holds the fields) keeps it:
-- the ExternalModeration_* columns of the pack's row in publ_ExaminationDocumentPack (its field data on
-- the field-data path). The criteria's ratings use the pack's lookups (categories 3001 compliance, 3002
-- summary). A criterion's child rows (compliance feedback, evidence requirements, Flesch readability)
-- are items of the child surfaces 5001-5014, linked to the pack's item through their
-- ParentSurfaceItemId field; surface 5015 holds criterion 1's technical criteria (rows without a
-- parent, shown for every pack) whose numbers criterion 1's feedback offers.

INSERT INTO pal_surface (recId, name, surface, columnCount) VALUES
 (5001, 'EMComplianceFeedbackCRITERION1', 'Compliance feedback: criterion 1', 1),
 (5002, 'EMComplianceFeedbackCRITERION2', 'Compliance feedback: criterion 2', 1),
 (5003, 'EMComplianceFeedbackCRITERION3', 'Compliance feedback: criterion 3', 1),
 (5004, 'EMComplianceFeedbackCRITERION4', 'Compliance feedback: criterion 4', 1),
 (5005, 'EMComplianceFeedbackCRITERION5', 'Compliance feedback: criterion 5', 1),
 (5006, 'EMComplianceFeedbackCRITERION6', 'Compliance feedback: criterion 6', 1),
 (5007, 'EMComplianceFeedbackCRITERION7', 'Compliance feedback: criterion 7', 1),
 (5008, 'EMComplianceFeedbackCRITERION8', 'Compliance feedback: criterion 8', 1),
 (5009, 'EMComplianceFeedbackCRITERION9', 'Compliance feedback: criterion 9', 1),
 (5010, 'EMComplianceFeedbackCRITERION10', 'Compliance feedback: criterion 10', 1),
 (5011, 'EMComplianceFeedbackCRITERION11', 'Compliance feedback: criterion 11', 1),
 (5012, 'EMEvidenceRequirementsCRITERION3', 'Evidence requirements: criterion 3', 1),
 (5013, 'EMEvidenceRequirementsCRITERION5', 'Evidence requirements: criterion 5', 1),
 (5014, 'EMFleschReadabilityCRITERION6', 'Flesch readability: criterion 6', 1),
 (5015, 'EMCRITERION1TECHNICALCRITERIA', 'Criterion 1: technical criteria', 1);

-- the question numbers a criterion's row refers to (criteria other than 1), and the subject details
-- the pack's code is built from
INSERT INTO pal_surfaceLookupCategory (recId, lookupCategory, isActive) VALUES
 (5001, 'Moderation question numbers', true),
 (5002, 'External moderation subject details', true);
INSERT INTO pal_surfaceLookup (recId, categoryId, display, customCode, wantsReason, isActive) VALUES
 (5001, 5001, '1.1', '', false, true),
 (5002, 5001, '1.2', '', false, true),
 (5003, 5001, '2.1', '', false, true),
 (5004, 5001, '2.2', '', false, true),
 (5005, 5001, '3.1', '', false, true),
 (5011, 5002, 'Year-end', 'Y', false, true),
 (5012, 5002, 'Grade 12', 'G12', false, true),
 (5013, 5002, 'Paper 1', 'P1', false, true);

-- The child surfaces' fields: 4 whole number, 3 text, 5 decimal, 6 pick list, 20 text area
-- (pNums.FieldType).
INSERT INTO pal_surfaceField (recId, surfaceId, parentId, sequence, surfaceFieldTypeId, surfaceFieldName, surfaceFieldDisplay, accessLevel, isActive, isReadOnly, isControlled, controlledValue, required, isCloneable, isHidden, defaultToCurrent, lookupCategory, relationalSurface, relationalFields, relationalValues) VALUES
 (5201, 5001, 0, 1, 4, 'ParentSurfaceItemId', 'Pack', 1, true, false, false, '', false, true, true, false, 0, '', '', ''),
 (5202, 5001, 0, 2, 6, 'EMComplianceFeedbackCRITERION1_Feedback_Number', 'Question', 1, true, false, false, '', true, true, false, false, 5001, '', '5015', ''),
 (5203, 5001, 0, 3, 20, 'EMComplianceFeedbackCRITERION1_Feedback_Feedback', 'Feedback', 1, true, false, false, '', true, true, false, false, 0, '', '', ''),
 (5204, 5002, 0, 4, 4, 'ParentSurfaceItemId', 'Pack', 1, true, false, false, '', false, true, true, false, 0, '', '', ''),
 (5205, 5002, 0, 5, 6, 'EMComplianceFeedbackCRITERION2_Feedback_Number', 'Question', 1, true, false, false, '', true, true, false, false, 5001, '', '0', ''),
 (5206, 5002, 0, 6, 20, 'EMComplianceFeedbackCRITERION2_Feedback_Feedback', 'Feedback', 1, true, false, false, '', true, true, false, false, 0, '', '', ''),
 (5207, 5003, 0, 7, 4, 'ParentSurfaceItemId', 'Pack', 1, true, false, false, '', false, true, true, false, 0, '', '', ''),
 (5208, 5003, 0, 8, 6, 'EMComplianceFeedbackCRITERION3_Feedback_Number', 'Question', 1, true, false, false, '', true, true, false, false, 5001, '', '0', ''),
 (5209, 5003, 0, 9, 20, 'EMComplianceFeedbackCRITERION3_Feedback_Feedback', 'Feedback', 1, true, false, false, '', true, true, false, false, 0, '', '', ''),
 (5210, 5004, 0, 10, 4, 'ParentSurfaceItemId', 'Pack', 1, true, false, false, '', false, true, true, false, 0, '', '', ''),
 (5211, 5004, 0, 11, 6, 'EMComplianceFeedbackCRITERION4_Feedback_Number', 'Question', 1, true, false, false, '', true, true, false, false, 5001, '', '0', ''),
 (5212, 5004, 0, 12, 20, 'EMComplianceFeedbackCRITERION4_Feedback_Feedback', 'Feedback', 1, true, false, false, '', true, true, false, false, 0, '', '', ''),
 (5213, 5005, 0, 13, 4, 'ParentSurfaceItemId', 'Pack', 1, true, false, false, '', false, true, true, false, 0, '', '', ''),
 (5214, 5005, 0, 14, 6, 'EMComplianceFeedbackCRITERION5_Feedback_Number', 'Question', 1, true, false, false, '', true, true, false, false, 5001, '', '0', ''),
 (5215, 5005, 0, 15, 20, 'EMComplianceFeedbackCRITERION5_Feedback_Feedback', 'Feedback', 1, true, false, false, '', true, true, false, false, 0, '', '', ''),
 (5216, 5006, 0, 16, 4, 'ParentSurfaceItemId', 'Pack', 1, true, false, false, '', false, true, true, false, 0, '', '', ''),
 (5217, 5006, 0, 17, 6, 'EMComplianceFeedbackCRITERION6_Feedback_Number', 'Question', 1, true, false, false, '', true, true, false, false, 5001, '', '0', ''),
 (5218, 5006, 0, 18, 20, 'EMComplianceFeedbackCRITERION6_Feedback_Feedback', 'Feedback', 1, true, false, false, '', true, true, false, false, 0, '', '', ''),
 (5219, 5007, 0, 19, 4, 'ParentSurfaceItemId', 'Pack', 1, true, false, false, '', false, true, true, false, 0, '', '', ''),
 (5220, 5007, 0, 20, 6, 'EMComplianceFeedbackCRITERION7_Feedback_Number', 'Question', 1, true, false, false, '', true, true, false, false, 5001, '', '0', ''),
 (5221, 5007, 0, 21, 20, 'EMComplianceFeedbackCRITERION7_Feedback_Feedback', 'Feedback', 1, true, false, false, '', true, true, false, false, 0, '', '', ''),
 (5222, 5008, 0, 22, 4, 'ParentSurfaceItemId', 'Pack', 1, true, false, false, '', false, true, true, false, 0, '', '', ''),
 (5223, 5008, 0, 23, 6, 'EMComplianceFeedbackCRITERION8_Feedback_Number', 'Question', 1, true, false, false, '', true, true, false, false, 5001, '', '0', ''),
 (5224, 5008, 0, 24, 20, 'EMComplianceFeedbackCRITERION8_Feedback_Feedback', 'Feedback', 1, true, false, false, '', true, true, false, false, 0, '', '', ''),
 (5225, 5009, 0, 25, 4, 'ParentSurfaceItemId', 'Pack', 1, true, false, false, '', false, true, true, false, 0, '', '', ''),
 (5226, 5009, 0, 26, 6, 'EMComplianceFeedbackCRITERION9_Feedback_Number', 'Question', 1, true, false, false, '', true, true, false, false, 5001, '', '0', ''),
 (5227, 5009, 0, 27, 20, 'EMComplianceFeedbackCRITERION9_Feedback_Feedback', 'Feedback', 1, true, false, false, '', true, true, false, false, 0, '', '', ''),
 (5228, 5010, 0, 28, 4, 'ParentSurfaceItemId', 'Pack', 1, true, false, false, '', false, true, true, false, 0, '', '', ''),
 (5229, 5010, 0, 29, 6, 'EMComplianceFeedbackCRITERION10_Feedback_Number', 'Question', 1, true, false, false, '', true, true, false, false, 5001, '', '0', ''),
 (5230, 5010, 0, 30, 20, 'EMComplianceFeedbackCRITERION10_Feedback_Feedback', 'Feedback', 1, true, false, false, '', true, true, false, false, 0, '', '', ''),
 (5231, 5011, 0, 31, 4, 'ParentSurfaceItemId', 'Pack', 1, true, false, false, '', false, true, true, false, 0, '', '', ''),
 (5232, 5011, 0, 32, 6, 'EMComplianceFeedbackCRITERION11_Feedback_Number', 'Question', 1, true, false, false, '', true, true, false, false, 5001, '', '0', ''),
 (5233, 5011, 0, 33, 20, 'EMComplianceFeedbackCRITERION11_Feedback_Feedback', 'Feedback', 1, true, false, false, '', true, true, false, false, 0, '', '', ''),
 (5234, 5012, 0, 34, 4, 'ParentSurfaceItemId', 'Pack', 1, true, false, false, '', false, true, true, false, 0, '', '', ''),
 (5235, 5012, 0, 35, 6, 'EMEvidenceRequirementsCRITERION3_Evidence_Number', 'Question', 1, true, false, false, '', true, true, false, false, 5001, '', '0', ''),
 (5236, 5012, 0, 36, 20, 'EMEvidenceRequirementsCRITERION3_Evidence_Evidence', 'Evidence required', 1, true, false, false, '', true, true, false, false, 0, '', '', ''),
 (5237, 5013, 0, 37, 4, 'ParentSurfaceItemId', 'Pack', 1, true, false, false, '', false, true, true, false, 0, '', '', ''),
 (5238, 5013, 0, 38, 6, 'EMEvidenceRequirementsCRITERION5_Evidence_Number', 'Question', 1, true, false, false, '', true, true, false, false, 5001, '', '0', ''),
 (5239, 5013, 0, 39, 20, 'EMEvidenceRequirementsCRITERION5_Evidence_Evidence', 'Evidence required', 1, true, false, false, '', true, true, false, false, 0, '', '', ''),
 (5240, 5014, 0, 40, 4, 'ParentSurfaceItemId', 'Pack', 1, true, false, false, '', false, true, true, false, 0, '', '', ''),
 (5241, 5014, 0, 41, 6, 'EMFleschReadabilityCRITERION6_Readability_Number', 'Question', 1, true, false, false, '', true, true, false, false, 5001, '', '0', ''),
 (5242, 5014, 0, 42, 5, 'EMFleschReadabilityCRITERION6_Readability_ReadingEase', 'Reading ease score', 1, true, false, false, '', true, true, false, false, 0, '', '', ''),
 (5243, 5014, 0, 43, 3, 'EMFleschReadabilityCRITERION6_Readability_Comment', 'Comment', 1, true, false, false, '', false, true, false, false, 0, '', '', ''),
 (5244, 5015, 0, 44, 4, 'ParentSurfaceItemId', 'Pack', 1, true, false, false, '', false, true, true, false, 0, '', '', ''),
 (5245, 5015, 0, 45, 3, 'CRITERION1TECHNICALCRITERIA_CRITERION1TECHNICALCRITERIA_Number', 'Number', 1, true, false, false, '', false, true, false, false, 0, '', '', ''),
 (5246, 5015, 0, 46, 3, 'CRITERION1TECHNICALCRITERIA_CRITERION1TECHNICALCRITERIA_Criterion', 'Criterion', 1, true, false, false, '', false, true, false, false, 0, '', '', '');

-- grid options: the child rows are edited in the form's criterion modal (edit type 1)
INSERT INTO pal_surfaceGridOptions (recId, surfaceId, surfaceGridEditTypeId, pagingCount, defaultSort, allowFilter, allowEdit, allowView, allowClone, allowRemove, addAccessType, editAccessType, viewAccessType, cloneAccessType, removeAccessType) VALUES
 (5002, 5001, 1, 10, '', false, true, true, false, false, 1, 1, 1, 4, 4),
 (5003, 5002, 1, 10, '', false, true, true, false, false, 1, 1, 1, 4, 4),
 (5004, 5003, 1, 10, '', false, true, true, false, false, 1, 1, 1, 4, 4),
 (5005, 5004, 1, 10, '', false, true, true, false, false, 1, 1, 1, 4, 4),
 (5006, 5005, 1, 10, '', false, true, true, false, false, 1, 1, 1, 4, 4),
 (5007, 5006, 1, 10, '', false, true, true, false, false, 1, 1, 1, 4, 4),
 (5008, 5007, 1, 10, '', false, true, true, false, false, 1, 1, 1, 4, 4),
 (5009, 5008, 1, 10, '', false, true, true, false, false, 1, 1, 1, 4, 4),
 (5010, 5009, 1, 10, '', false, true, true, false, false, 1, 1, 1, 4, 4),
 (5011, 5010, 1, 10, '', false, true, true, false, false, 1, 1, 1, 4, 4),
 (5012, 5011, 1, 10, '', false, true, true, false, false, 1, 1, 1, 4, 4),
 (5013, 5012, 1, 10, '', false, true, true, false, false, 1, 1, 1, 4, 4),
 (5014, 5013, 1, 10, '', false, true, true, false, false, 1, 1, 1, 4, 4),
 (5015, 5014, 1, 10, '', false, true, true, false, false, 1, 1, 1, 4, 4),
 (5016, 5015, 1, 10, '', false, true, true, false, false, 1, 1, 1, 4, 4);

-- items: 5001 a subject (ExaminationAuthoringandModeration, surface 2; its subject the
-- SubjectManagement item 1001, as the subjects of db/seed_ExaminationAuthoringandModeration.sql) whose assessment specialist and
-- external moderator is Ada Admin (4), its examiner Sam Staff (2) and internal moderator Pat Proxy (3);
-- 5002 and 5020 its packs 2024-Y-G12-P1-EMOD-Rev1 and -Rev2 with a moderation under way; 5003 a new
-- pack of it (no code, revision 0, "Awaiting code": the form numbers and names it), each with its
-- field data as well; then the child rows (criterion feedback of pack 5002) and criterion 1's
-- technical criteria.
INSERT INTO pal_surfaceItem (recId, surfaceId, createdBy, dateCreated, isActive, isDeleted, isWizardCompleted) VALUES
 (5001, 2, 4, '2024-07-01', true, false, true),
 (5002, 3, 4, '2024-07-01', true, false, true),
 (5003, 3, 4, '2024-07-01', true, false, true),
 (5020, 3, 4, '2024-07-01', true, false, true),
 (5005, 5001, 4, '2024-07-01', true, false, true),
 (5006, 5001, 4, '2024-07-01', true, false, true),
 (5007, 5004, 4, '2024-07-01', true, false, true),
 (5008, 5015, 4, '2024-07-01', true, false, true),
 (5009, 5015, 4, '2024-07-01', true, false, true),
 (5010, 5015, 4, '2024-07-01', true, false, true),
 (5011, 5015, 4, '2024-07-01', true, false, true);
INSERT INTO pal_surfaceFieldData (recId, surfaceId, surfaceItemId, surfaceFieldID, surfaceFieldName, surfaceFieldValueChar, surfaceFieldValueNum, surfaceFieldLookupID, surfaceFieldValueDecimal) VALUES
 (5001, 5001, 5005, 5201, 'ParentSurfaceItemId', '', 5002, 0, 0),
 (5002, 5001, 5005, 5202, 'EMComplianceFeedbackCRITERION1_Feedback_Number', '1.2', 0, 0, 0),
 (5003, 5001, 5005, 5203, 'EMComplianceFeedbackCRITERION1_Feedback_Feedback', 'Question 1.2 gives no mark allocation.', 0, 0, 0),
 (5004, 5001, 5006, 5201, 'ParentSurfaceItemId', '', 5002, 0, 0),
 (5005, 5001, 5006, 5202, 'EMComplianceFeedbackCRITERION1_Feedback_Number', '1.10', 0, 0, 0),
 (5006, 5001, 5006, 5203, 'EMComplianceFeedbackCRITERION1_Feedback_Feedback', 'Question 1.10 repeats question 1.3.', 0, 0, 0),
 (5007, 5004, 5007, 5210, 'ParentSurfaceItemId', '', 5002, 0, 0),
 (5008, 5004, 5007, 5211, 'EMComplianceFeedbackCRITERION4_Feedback_Number', '2.1', 0, 5003, 0),
 (5009, 5004, 5007, 5212, 'EMComplianceFeedbackCRITERION4_Feedback_Feedback', 'The text of question 2.1 is too long.', 0, 0, 0),
 (5010, 5015, 5008, 5244, 'ParentSurfaceItemId', '', 0, 0, 0),
 (5011, 5015, 5008, 5245, 'CRITERION1TECHNICALCRITERIA_CRITERION1TECHNICALCRITERIA_Number', '1.1', 0, 0, 0),
 (5012, 5015, 5008, 5246, 'CRITERION1TECHNICALCRITERIA_CRITERION1TECHNICALCRITERIA_Criterion', 'The paper has a cover page.', 0, 0, 0),
 (5013, 5015, 5009, 5244, 'ParentSurfaceItemId', '', 0, 0, 0),
 (5014, 5015, 5009, 5245, 'CRITERION1TECHNICALCRITERIA_CRITERION1TECHNICALCRITERIA_Number', '1.2', 0, 0, 0),
 (5015, 5015, 5009, 5246, 'CRITERION1TECHNICALCRITERIA_CRITERION1TECHNICALCRITERIA_Criterion', 'Each question shows its mark allocation.', 0, 0, 0),
 (5016, 5015, 5010, 5244, 'ParentSurfaceItemId', '', 0, 0, 0),
 (5017, 5015, 5010, 5245, 'CRITERION1TECHNICALCRITERIA_CRITERION1TECHNICALCRITERIA_Number', '1.10', 0, 0, 0),
 (5018, 5015, 5010, 5246, 'CRITERION1TECHNICALCRITERIA_CRITERION1TECHNICALCRITERIA_Criterion', 'The paper ends with an end-of-paper line.', 0, 0, 0),
 (5019, 5015, 5011, 5244, 'ParentSurfaceItemId', '', 0, 0, 0),
 (5020, 5015, 5011, 5245, 'CRITERION1TECHNICALCRITERIA_CRITERION1TECHNICALCRITERIA_Number', '1.3', 0, 0, 0),
 (5021, 5015, 5011, 5246, 'CRITERION1TECHNICALCRITERIA_CRITERION1TECHNICALCRITERIA_Criterion', 'The instructions are clear.', 0, 0, 0),
 (5022, 3, 5002, 3006, 'ParentSurfaceItemId', '', 5001, 0, 0),
 (5023, 3, 5002, 3007, 'DocumentPackInformation_DocumentPack', '2024-Y-G12-P1-EMOD-Rev1', 0, 0, 0),
 (5024, 3, 5002, 3008, 'DocumentPackInformation_Revision', '', 1, 0, 0),
 (5025, 3, 5002, 3062, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance', '', 0, 3001, 0),
 (5026, 3, 5002, 3065, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance', '', 0, 3003, 0),
 (5027, 3, 5003, 3006, 'ParentSurfaceItemId', '', 5001, 0, 0),
 (5028, 3, 5003, 3106, 'DocumentPackInformation_InternalModerationStatus', 'Awaiting code', 0, 0, 0),
 (5029, 3, 5020, 3006, 'ParentSurfaceItemId', '', 5001, 0, 0),
 (5030, 3, 5020, 3007, 'DocumentPackInformation_DocumentPack', '2024-Y-G12-P1-EMOD-Rev2', 0, 0, 0),
 (5031, 3, 5020, 3008, 'DocumentPackInformation_Revision', '', 2, 0, 0);

-- the packs, published
INSERT INTO publ_ExaminationDocumentPack (recId, itemID, surfaceId, isActive, ParentSurfaceItemId, DocumentPackInformation_DocumentPack, DocumentPackInformation_Revision,
    DocumentPackInformation_InternalModerationStatus, DocumentPackInformation_ExternalModerationStatus,
    ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EM_1b8fcb84, ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EM_ce6f063e,
    ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALR_5c156d3d) VALUES
 (5001, 5002, 3, true, 5001, '2024-Y-G12-P1-EMOD-Rev1', 1, 'Completed', 'In progress', 3001, 3003, 'Criteria 1 and 2 moderated.'),
 (5002, 5003, 3, true, 5001, '', 0, 'Awaiting code', '', 0, 0, ''),
 (5003, 5020, 3, true, 5001, '2024-Y-G12-P1-EMOD-Rev2', 2, 'Completed', 'In progress', 3001, 3001, '');

-- the subject, published (its table is the ExaminationAuthoringandModeration surface's: written only
-- where that table is there)
DO $$
BEGIN
    IF to_regclass('publ_examinationauthoringandmoderation') IS NOT NULL THEN
        INSERT INTO publ_ExaminationAuthoringandModeration (recId, itemID, surfaceId, isActive, SubjectOverview_SubjectInformation_Year,
            SubjectOverview_SubjectInformation_Type, SubjectOverview_SubjectInformation_Level, SubjectOverview_SubjectInformation_Paper,
            SubjectOverview_SubjectInformation_SubjectName, SubjectOverview_SubjectInformation_SubjectCode, SubjectOverview_SubjectInformation_Status,
            SubjectOverview_SubjectResources_Examiner, SubjectOverview_SubjectResources_InternalModerator, SubjectOverview_SubjectResources_ExternalModerator,
            SubjectOverview_SubjectResources_Reviewer, SubjectOverview_SubjectResources_AssessmentSpecialist)
        VALUES (5001, 5001, 2, true, '2024-01-01', 5011, 5012, 5013, '1001', 'EMOD', 1, '2', '3', '4', '', '4');
        PERFORM setval('publ_examinationauthoringandmoderation_recid_seq', (SELECT max(recId) FROM publ_ExaminationAuthoringandModeration));
    END IF;
END $$;

SELECT setval('pal_surface_recid_seq', (SELECT max(recId) FROM pal_surface));
SELECT setval('pal_surfacelookupcategory_recid_seq', (SELECT max(recId) FROM pal_surfaceLookupCategory));
SELECT setval('pal_surfacelookup_recid_seq', (SELECT max(recId) FROM pal_surfaceLookup));
SELECT setval('pal_surfacefield_recid_seq', (SELECT max(recId) FROM pal_surfaceField));
SELECT setval('pal_surfacegridoptions_recid_seq', (SELECT max(recId) FROM pal_surfaceGridOptions));
SELECT setval('pal_surfaceitem_recid_seq', (SELECT max(recId) FROM pal_surfaceItem));
SELECT setval('pal_surfacefielddata_recid_seq', (SELECT max(recId) FROM pal_surfaceFieldData));
SELECT setval('publ_examinationdocumentpack_recid_seq', (SELECT max(recId) FROM publ_ExaminationDocumentPack));
SELECT surfaceQueryRebuild(recId) FROM pal_surface WHERE recId IN (2, 3) OR recId BETWEEN 5001 AND 5015;
