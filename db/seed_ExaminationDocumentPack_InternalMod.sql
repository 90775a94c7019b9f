-- A pack's internal moderation, as the pack's internal moderation form (ExaminationDocumentPack_InternalMod_form,
-- over the pack surface 3 and its item: db/seed_ExaminationDocumentPack.sql holds the fields) keeps it:
-- the InternalModeration_* columns of the pack's row in publ_ExaminationDocumentPack (its field data on
-- the field-data path), and the paper the pack belongs to (ParentSurfaceItemId: an
-- ExaminationAuthoringandModeration item) in publ_ExaminationAuthoringandModeration (the pack's name,
-- the user's role on the paper, the moderator the collaboration log is written for). The criterion 1
-- compliance feedback grid shows the rows of surface 6001 (IMComplianceFeedbackCriterion1) under the
-- pack's item, edited in the form's criterion modal.
-- A paper to moderate: item 6050 (subject 1001, examiner and internal moderator Ada Admin, reviewer Pat
-- Proxy) with two packs: 6051 (revision 1) and 6001 (revision 2, criterion 1 rated, one feedback row
-- 6002, a note).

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

-- the feedback rows' fields: the pack item they belong to, the question (a pick list whose name ends
-- in _Number, as the criterion modal looks for it) and the feedback (required)
INSERT INTO pal_surfaceField (recId, surfaceId, parentId, sequence, surfaceFieldTypeId, surfaceFieldName, surfaceFieldDisplay, accessLevel, isActive, isGrid, required, lookupCategory) VALUES
 (6101, 6001, 0, 1, 4, 'ParentSurfaceItemId', 'Pack item', 0, true, false, false, 0),
 (6102, 6001, 0, 2, 6, 'IMComplianceFeedbackCriterion1_Number', 'Question', 0, true, true, false, 6001),
 (6103, 6001, 0, 3, 20, 'IMComplianceFeedbackCriterion1_Feedback', 'Feedback', 0, true, true, true, 0);

-- the feedback grid's options (the whole grid is edited: its first row opens in the criterion modal)
INSERT INTO pal_surfaceGridOptions (recId, surfaceId, surfaceGridEditTypeId, pagingCount, allowEdit, allowView, allowClone, allowRemove, addAccessType, editAccessType, viewAccessType, cloneAccessType, removeAccessType) VALUES
 (6002, 6001, 3, 10, true, true, false, true, 2, 2, 1, 4, 2);

-- the paper, its packs and the feedback row
INSERT INTO pal_surfaceItem (recId, surfaceId, createdBy, dateCreated, isActive, isDeleted, isWizardCompleted) VALUES
 (6050, 2,    4, '2024-03-01', true, false, true),
 (6051, 3,    4, '2024-03-02', true, false, true),
 (6001, 3,    4, '2024-03-03', true, false, true),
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
 (6001, 6001, 3, true, 6050, '2024-Y-G12-P1-PHYS-Rev2', 2, 'Approved', 3001, 'Seeded general remarks.', 3004);

INSERT INTO pal_surfaceFieldData (recId, surfaceId, surfaceItemId, surfaceFieldID, surfaceFieldName, surfaceFieldValueChar, surfaceFieldValueNum, surfaceFieldLookupID) VALUES
 (6001, 3, 6001, 3007, 'DocumentPackInformation_DocumentPack', '2024-Y-G12-P1-PHYS-Rev2', 0, 0),
 (6002, 3, 6001, 3008, 'DocumentPackInformation_Revision', '', 2, 0),
 (6003, 3, 6001, 3015, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance', '', 0, 3001),
 (6004, 3, 6001, 3054, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS', 'Seeded general remarks.', 0, 0),
 (6005, 3, 6001, 3055, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary', '', 0, 3004),
 (6009, 3, 6001, 3006, 'ParentSurfaceItemId', '', 6050, 0),
 (6010, 3, 6001, 3106, 'DocumentPackInformation_InternalModerationStatus', 'Approved', 0, 0),
 (6011, 3, 6051, 3006, 'ParentSurfaceItemId', '', 6050, 0),
 (6012, 3, 6051, 3007, 'DocumentPackInformation_DocumentPack', '2024-Y-G12-P1-PHYS-Rev1', 0, 0),
 (6013, 3, 6051, 3008, 'DocumentPackInformation_Revision', '', 1, 0),
 (6006, 6001, 6002, 6101, 'ParentSurfaceItemId', '', 6001, 0),
 (6007, 6001, 6002, 6102, 'IMComplianceFeedbackCriterion1_Number', '1.1', 0, 6001),
 (6008, 6001, 6002, 6103, 'IMComplianceFeedbackCriterion1_Feedback', 'Question 1.1 needs a clearer instruction.', 0, 0);

-- a note on the pack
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
SELECT surfaceQueryRebuild(6001);
