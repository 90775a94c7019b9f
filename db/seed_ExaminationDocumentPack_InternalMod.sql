-- The ExaminationDocumentPack_InternalMod surface (pal_surface recId 6): a pack's internal moderation
-- form. It is published: its code reads and writes the pack's row in publ_ExaminationDocumentPack
-- (db/schema_ExaminationDocumentPack.sql) by the item it shows (itemID), and the paper the pack belongs
-- to (ParentSurfaceItemId: an ExaminationAuthoringandModeration item) in
-- publ_ExaminationAuthoringandModeration (the pack's name, the user's role on the paper, the moderator
-- the collaboration log is written for). Its fields follow the form's controls: the pack's name and
-- revision, criteria 1 to 11 (radio lists of the pack surface's "Moderation compliance" lookups
-- 3001-3003) with their progress saves, the general remarks, the overall compliance (lookups 3004-3006),
-- its reason and the save-moderation button, and the criterion 1 compliance feedback grid: the rows of
-- surface 6001 (IMComplianceFeedbackCriterion1), edited in the form's criterion modal.
-- The field data of item 6001 is kept as well, for the field-data path (isPublished false).
-- A paper to moderate: item 6050 (subject 1001, examiner and internal moderator Ada Admin, reviewer Pat Proxy) with a
-- pack (item 6051, revision 1) and this form's own item 6001 (revision 2, criterion 1 rated, one
-- feedback row 6002, a note).

UPDATE pal_surface SET isPublished = true, isWizzard = false, isModal = false, columnCount = 2 WHERE recId = 6;

-- the criterion feedback rows of criterion 1
INSERT INTO pal_surface (recId, name, surface, columnCount) VALUES
 (6001, 'IMComplianceFeedbackCriterion1', 'Criterion 1 compliance feedback', 1);

-- the question numbers a feedback row names; the exam details the pack's name is built from
INSERT INTO pal_surfaceLookupCategory (recId, lookupCategory, isActive) VALUES
 (6001, 'Internal moderation: criterion 1 questions', true),
 (6002, 'Internal moderation: exam details', true);
INSERT INTO pal_surfaceLookup (recId, categoryId, display, customCode, wantsReason, isActive) VALUES
 (6001, 6001, '1.1', '1.1', false, true),
 (6002, 6001, '1.2', '1.2', false, true),
 (6003, 6001, '1.3', '1.3', false, true),
 (6004, 6002, 'Year-end', 'Y', false, true),
 (6005, 6002, 'Grade 12', 'G12', false, true),
 (6006, 6002, 'Paper 1', 'P1', false, true);

-- Tabs (1), groups (2) and fields: 3 text, 4 whole number, 9 radio list, 10 button, 11 child grid,
-- 20 text area (pNums.FieldType); the summary group is shown from staff (2) up.
INSERT INTO pal_surfaceField (recId, surfaceId, parentId, sequence, surfaceFieldTypeId, surfaceFieldName, surfaceFieldDisplay, accessLevel, isActive, isGrid, isFilter, required, isControlled, controlledValue, lookupCategory, relationalSurface) VALUES
 (6001, 6, 0, 1, 1, 'DocumentPackInformation', 'Document pack', 0, true, false, false, false, false, '', 0, ''),
 (6002, 6, 0, 2, 1, 'InternalModeration', 'Internal moderation', 0, true, false, false, false, false, '', 0, ''),
 (6003, 6, 6001, 3, 2, 'DocumentPackInformation_PackDetails', 'Pack details', 0, true, false, false, false, false, '', 0, ''),
 (6004, 6, 6002, 4, 2, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER', 'Part A: moderation of the question paper', 0, true, false, false, false, false, '', 0, ''),
 (6005, 6, 6002, 5, 2, 'InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE', 'Part B: moderation of the marking guideline', 0, true, false, false, false, false, '', 0, ''),
 (6006, 6, 6002, 6, 2, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS', 'Part C: overall impression and general remarks', 0, true, false, false, false, false, '', 0, ''),
 (6007, 6, 6002, 7, 2, 'InternalModeration_IMMODERATIONSUMMARY', 'Moderation summary', 2, true, false, false, false, false, '', 0, ''),
 (6010, 6, 6003, 8, 3, 'DocumentPackInformation_DocumentPack', 'Document pack', 0, true, true, true, false, false, '', 0, ''),
 (6011, 6, 6003, 9, 4, 'DocumentPackInformation_Revision', 'Revision', 0, true, true, false, false, false, '', 0, ''),
 (6020, 6, 6004, 10, 9, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance', 'Criterion 1 compliance', 0, true, false, false, false, false, '', 3001, ''),
 (6021, 6, 6004, 11, 11, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback', 'Criterion 1 compliance feedback', 0, true, false, false, false, false, '', 0, 'IMComplianceFeedbackCriterion1'),
 (6022, 6, 6004, 12, 10, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave', 'IM - CRITERION 1: Progress Save', 0, true, false, false, false, false, '', 0, ''),
 (6023, 6, 6004, 13, 9, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance', 'Criterion 2 compliance', 0, true, false, false, false, false, '', 3001, ''),
 (6024, 6, 6004, 14, 10, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave', 'IM - CRITERION 2: Progress Save', 0, true, false, false, false, false, '', 0, ''),
 (6025, 6, 6004, 15, 9, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance', 'Criterion 3 compliance', 0, true, false, false, false, false, '', 3001, ''),
 (6026, 6, 6004, 16, 10, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave', 'IM - CRITERION 3: Progress Save', 0, true, false, false, false, false, '', 0, ''),
 (6027, 6, 6004, 17, 9, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance', 'Criterion 4 compliance', 0, true, false, false, false, false, '', 3001, ''),
 (6028, 6, 6004, 18, 10, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave', 'IM - CRITERION 4: Progress Save', 0, true, false, false, false, false, '', 0, ''),
 (6029, 6, 6004, 19, 9, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance', 'Criterion 5 compliance', 0, true, false, false, false, false, '', 3001, ''),
 (6030, 6, 6004, 20, 10, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave', 'IM - CRITERION 5: Progress Save', 0, true, false, false, false, false, '', 0, ''),
 (6031, 6, 6004, 21, 9, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance', 'Criterion 6 compliance', 0, true, false, false, false, false, '', 3001, ''),
 (6032, 6, 6004, 22, 10, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave', 'IM - CRITERION 6: Progress Save', 0, true, false, false, false, false, '', 0, ''),
 (6033, 6, 6004, 23, 9, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance', 'Criterion 7 compliance', 0, true, false, false, false, false, '', 3001, ''),
 (6034, 6, 6004, 24, 10, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave', 'IM - CRITERION 7: Progress Save', 0, true, false, false, false, false, '', 0, ''),
 (6035, 6, 6005, 25, 9, 'InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance', 'Criterion 8 compliance', 0, true, false, false, false, false, '', 3001, ''),
 (6036, 6, 6005, 26, 10, 'InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave', 'IM - CRITERION 8: Progress Save', 0, true, false, false, false, false, '', 0, ''),
 (6037, 6, 6005, 27, 9, 'InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance', 'Criterion 9 compliance', 0, true, false, false, false, false, '', 3001, ''),
 (6038, 6, 6005, 28, 10, 'InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave', 'IM - CRITERION 9: Progress Save', 0, true, false, false, false, false, '', 0, ''),
 (6039, 6, 6005, 29, 9, 'InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance', 'Criterion 10 compliance', 0, true, false, false, false, false, '', 3001, ''),
 (6040, 6, 6005, 30, 10, 'InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave', 'IM - CRITERION 10: Progress Save', 0, true, false, false, false, false, '', 0, ''),
 (6041, 6, 6006, 31, 9, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance', 'Criterion 11 compliance', 0, true, false, false, false, false, '', 3001, ''),
 (6042, 6, 6006, 32, 10, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave', 'IM - CRITERION 11: Progress Save', 0, true, false, false, false, false, '', 0, ''),
 (6043, 6, 6006, 33, 20, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS', 'General remarks', 0, true, false, false, false, false, '', 0, ''),
 (6044, 6, 6006, 34, 9, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary', 'Overall compliance', 0, true, false, false, false, false, '', 3002, ''),
 (6045, 6, 6006, 35, 20, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason', 'Reason for the overall compliance', 0, true, false, false, false, false, '', 0, ''),
 (6046, 6, 6006, 36, 10, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration', 'Save Moderation', 0, true, false, false, false, false, '', 0, '');

-- the feedback rows' fields: the pack item they belong to, the question (a pick list whose name ends
-- in _Number, as the criterion modal looks for it) and the feedback (required)
INSERT INTO pal_surfaceField (recId, surfaceId, parentId, sequence, surfaceFieldTypeId, surfaceFieldName, surfaceFieldDisplay, accessLevel, isActive, isGrid, required, lookupCategory) VALUES
 (6101, 6001, 0, 1, 4, 'ParentSurfaceItemId', 'Pack item', 0, true, false, false, 0),
 (6102, 6001, 0, 2, 6, 'IMComplianceFeedbackCriterion1_Number', 'Question', 0, true, true, false, 6001),
 (6103, 6001, 0, 3, 20, 'IMComplianceFeedbackCriterion1_Feedback', 'Feedback', 0, true, true, true, 0);

-- grid options: the form's own (edit in the form; staff and up edit, administrators remove) and the
-- feedback grid's (the whole grid is edited: its first row opens in the criterion modal)
INSERT INTO pal_surfaceGridOptions (recId, surfaceId, surfaceGridEditTypeId, pagingCount, allowEdit, allowView, allowClone, allowRemove, addAccessType, editAccessType, viewAccessType, cloneAccessType, removeAccessType) VALUES
 (6001, 6,    1, 10, true, true, false, true, 2, 2, 1, 4, 4),
 (6002, 6001, 3, 10, true, true, false, true, 2, 2, 1, 4, 2);

-- the paper, its pack and this form's item; the feedback row
INSERT INTO pal_surfaceItem (recId, surfaceId, createdBy, dateCreated, isActive, isDeleted, isWizardCompleted) VALUES
 (6050, 2,    4, '2024-03-01', true, false, true),
 (6051, 3,    4, '2024-03-02', true, false, true),
 (6001, 6,    4, '2024-03-03', true, false, true),
 (6002, 6001, 4, '2024-03-04', true, false, true);

DO $$
BEGIN
    -- the paper's details and people live in the authoring and moderation surface's published table
    IF to_regclass('publ_examinationauthoringandmoderation') IS NOT NULL THEN
        INSERT INTO publ_ExaminationAuthoringandModeration (recId, itemID, surfaceId, isActive,
            SubjectOverview_SubjectInformation_Year, SubjectOverview_SubjectInformation_Type,
            SubjectOverview_SubjectInformation_Level, SubjectOverview_SubjectInformation_Paper,
            SubjectOverview_SubjectInformation_SubjectName, SubjectOverview_SubjectInformation_SubjectCode,
            SubjectOverview_SubjectInformation_Status, SubjectOverview_SubjectResources_Examiner,
            SubjectOverview_SubjectResources_InternalModerator, SubjectOverview_SubjectResources_Reviewer)
        VALUES (6050, 6050, 2, true, '2024-01-01', 6004, 6005, 6006, '1001', 'PHYS', 0, '4', '4', '3');
        PERFORM setval('publ_examinationauthoringandmoderation_recid_seq', (SELECT max(recId) FROM publ_ExaminationAuthoringandModeration));
    END IF;
END $$;

-- the packs, published (InternalModeration_..._IMCRITERION1Compliance, ..._IM12GENERALREMARKS and
-- ..._IM12ComplianceSummary under the column names xData.ColumnName gives them)
INSERT INTO publ_ExaminationDocumentPack (recId, itemID, surfaceId, isActive, ParentSurfaceItemId, DocumentPackInformation_DocumentPack, DocumentPackInformation_Revision,
    DocumentPackInformation_InternalModerationStatus, InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IM_0a388929,
    InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALR_85493a48, InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALR_7db72b1d) VALUES
 (6051, 6051, 3, true, 6050, '2024-Y-G12-P1-PHYS-Rev1', 1, '', 0, '', 0),
 (6001, 6001, 6, true, 6050, '2024-Y-G12-P1-PHYS-Rev2', 2, 'Approved', 3001, 'Seeded general remarks.', 3004);

INSERT INTO pal_surfaceFieldData (recId, surfaceId, surfaceItemId, surfaceFieldID, surfaceFieldName, surfaceFieldValueChar, surfaceFieldValueNum, surfaceFieldLookupID) VALUES
 (6001, 6, 6001, 6010, 'DocumentPackInformation_DocumentPack', '2024-Y-G12-P1-PHYS-Rev2', 0, 0),
 (6002, 6, 6001, 6011, 'DocumentPackInformation_Revision', '', 2, 0),
 (6003, 6, 6001, 6020, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance', '', 0, 3001),
 (6004, 6, 6001, 6043, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS', 'Seeded general remarks.', 0, 0),
 (6005, 6, 6001, 6044, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary', '', 0, 3004),
 (6006, 6001, 6002, 6101, 'ParentSurfaceItemId', '', 6001, 0),
 (6007, 6001, 6002, 6102, 'IMComplianceFeedbackCriterion1_Number', '1.1', 0, 6001),
 (6008, 6001, 6002, 6103, 'IMComplianceFeedbackCriterion1_Feedback', 'Question 1.1 needs a clearer instruction.', 0, 0);

-- a note on the form's item
INSERT INTO pal_note (recId, moduleId, entityId, typeId, fieldName, title, caption, userIdSaved, dateSaved, isActive) VALUES
 (6001, 10, 6001, 1, '', 'Ada (03/03/2024)', 'Internal moderation started.', 4, '2024-03-03 10:00', true);

SELECT setval('pal_surface_recid_seq', (SELECT max(recId) FROM pal_surface));
SELECT setval('pal_surfacefield_recid_seq', (SELECT max(recId) FROM pal_surfaceField));
SELECT setval('pal_surfacegridoptions_recid_seq', (SELECT max(recId) FROM pal_surfaceGridOptions));
SELECT setval('pal_surfacelookupcategory_recid_seq', (SELECT max(recId) FROM pal_surfaceLookupCategory));
SELECT setval('pal_surfacelookup_recid_seq', (SELECT max(recId) FROM pal_surfaceLookup));
SELECT setval('pal_surfaceitem_recid_seq', (SELECT max(recId) FROM pal_surfaceItem));
SELECT setval('pal_surfacefielddata_recid_seq', (SELECT max(recId) FROM pal_surfaceFieldData));
SELECT setval('publ_examinationdocumentpack_recid_seq', (SELECT max(recId) FROM publ_ExaminationDocumentPack));
SELECT setval('pal_note_recid_seq', (SELECT max(recId) FROM pal_note));
SELECT surfaceQueryRebuild(6);
SELECT surfaceQueryRebuild(6001);
