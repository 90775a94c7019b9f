-- The documents of a pack, as the pack's exam documents form (ExaminationDocumentPack_ExamDocs_form,
-- over the pack surface 3 and its item) keeps them: items of surface 3038 (ExaminationDocuments) with
-- fields 42 (document name) and 45 (ParentSurfaceItemId, the pack's item). The form's code creates
-- them with these fixed ids (btnAddExamDoc_Click), so this seed holds that surface and those two
-- fields. The pack's documents grid is the pack surface's field
-- ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid (db/seed_ExaminationDocumentPack.sql).
-- A pack to work on: an authoring and moderation item (4001, examiner Sam Staff, reviewer Pat
-- Proxy) with its pack (item 4002 of surface 3, revision 1) and two documents (items 4003, 4004).

INSERT INTO pal_surface (recId, name, surface, columnCount) VALUES
 (3038, 'ExaminationDocuments', 'Examination documents', 1);

-- the documents surface (3038): the fields the form's code writes by id
INSERT INTO pal_surfaceField (recId, surfaceId, parentId, sequence, surfaceFieldTypeId, surfaceFieldName, surfaceFieldDisplay, accessLevel, isActive, isGrid) VALUES
 (42, 3038, 0, 1, 3, 'ExaminationDocuments_ExaminationDocumentDetails_DocumentName', 'Document name', 0, true, true),
 (45, 3038, 0, 2, 4, 'ParentSurfaceItemId', 'Exam pack item', 0, true, false);

-- the documents grid's options (remove from staff up)
INSERT INTO pal_surfaceGridOptions (recId, surfaceId, surfaceGridEditTypeId, pagingCount, allowEdit, allowView, allowClone, allowRemove, addAccessType, editAccessType, viewAccessType, cloneAccessType, removeAccessType) VALUES
 (4002, 3038, 1, 10, false, false, false, true,  2, 2, 1, 4, 2);

-- the picklist entries the pack code is built from (type, grade, paper of the exam)
INSERT INTO pal_surfaceLookupCategory (recId, lookupCategory, isActive) VALUES
 (4001, 'Exam documents: exam details', true);
INSERT INTO pal_surfaceLookup (recId, categoryId, display, customCode, isActive) VALUES
 (4001, 4001, 'Year-end', 'Y', true),
 (4002, 4001, 'Grade 12', 'G12', true),
 (4003, 4001, 'Paper 2', 'P2', true);

-- the authoring and moderation item the pack belongs to, the pack and its documents
INSERT INTO pal_surfaceItem (recId, surfaceId, createdBy, dateCreated, isActive, isDeleted) VALUES
 (4001, 2,    4, '2024-02-01', true, false),
 (4002, 3,    4, '2024-02-02', true, false),
 (4003, 3038, 2, '2024-02-03', true, false),
 (4004, 3038, 2, '2024-02-03', true, false);

DO $$
BEGIN
    -- the exam's details live in the authoring and moderation surface's published table
    IF to_regclass('publ_examinationauthoringandmoderation') IS NOT NULL THEN
        INSERT INTO publ_ExaminationAuthoringandModeration (recId, itemID, surfaceId, isActive,
            SubjectOverview_SubjectInformation_Year, SubjectOverview_SubjectInformation_Type,
            SubjectOverview_SubjectInformation_Level, SubjectOverview_SubjectInformation_Paper,
            SubjectOverview_SubjectInformation_SubjectName, SubjectOverview_SubjectInformation_SubjectCode,
            SubjectOverview_SubjectInformation_Status, SubjectOverview_SubjectResources_Examiner,
            SubjectOverview_SubjectResources_Reviewer)
        VALUES (4001, 4001, 2, true, '2024-01-01', 4001, 4002, 4003, '1001', 'MATH', 0, '2', '3');
        PERFORM setval('publ_examinationauthoringandmoderation_recid_seq', (SELECT max(recId) FROM publ_ExaminationAuthoringandModeration));
    END IF;
END $$;

INSERT INTO publ_ExaminationDocumentPack (recId, itemID, surfaceId, isActive, ParentSurfaceItemId, DocumentPackInformation_DocumentPack, DocumentPackInformation_Revision) VALUES
 (4001, 4002, 3, true, 4001, '2024-Y-G12-P2-MATH-Rev1', 1);

INSERT INTO pal_surfaceFieldData (recId, surfaceId, surfaceItemId, surfaceFieldID, surfaceFieldName, surfaceFieldValueChar, surfaceFieldValueNum) VALUES
 (4005, 3,    4002, 3006, 'ParentSurfaceItemId', '', 4001),
 (4006, 3,    4002, 3007, 'DocumentPackInformation_DocumentPack', '2024-Y-G12-P2-MATH-Rev1', 0),
 (4007, 3,    4002, 3008, 'DocumentPackInformation_Revision', '', 1),
 (4001, 3038, 4003, 42, 'ExaminationDocuments_ExaminationDocumentDetails_DocumentName', 'Question paper', 0),
 (4002, 3038, 4003, 45, 'ParentSurfaceItemId', '', 4002),
 (4003, 3038, 4004, 42, 'ExaminationDocuments_ExaminationDocumentDetails_DocumentName', 'Marking guideline', 0),
 (4004, 3038, 4004, 45, 'ParentSurfaceItemId', '', 4002);

-- a note on the pack
INSERT INTO pal_note (recId, moduleId, entityId, typeId, fieldName, title, caption, userIdSaved, dateSaved, isActive) VALUES
 (4001, 10, 4002, 1, 'ExaminationDocuments_ExaminationDocuments_Notes', 'Sam (02/02/2024)', 'Question paper and memo ready for review.', 2, '2024-02-02 10:00', true);

SELECT setval('pal_surface_recid_seq', (SELECT max(recId) FROM pal_surface));
SELECT setval('pal_surfacefield_recid_seq', (SELECT max(recId) FROM pal_surfaceField));
SELECT setval('pal_surfacegridoptions_recid_seq', (SELECT max(recId) FROM pal_surfaceGridOptions));
SELECT setval('pal_surfacelookupcategory_recid_seq', (SELECT max(recId) FROM pal_surfaceLookupCategory));
SELECT setval('pal_surfacelookup_recid_seq', (SELECT max(recId) FROM pal_surfaceLookup));
SELECT setval('pal_surfaceitem_recid_seq', (SELECT max(recId) FROM pal_surfaceItem));
SELECT setval('publ_examinationdocumentpack_recid_seq', (SELECT max(recId) FROM publ_ExaminationDocumentPack));
SELECT setval('pal_surfacefielddata_recid_seq', (SELECT max(recId) FROM pal_surfaceFieldData));
SELECT setval('pal_note_recid_seq', (SELECT max(recId) FROM pal_note));
SELECT surfaceQueryRebuild(3038);
