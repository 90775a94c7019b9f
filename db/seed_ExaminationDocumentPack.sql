-- The ExaminationDocumentPack surface (pal_surface 3): a pack of examination documents with its internal
-- and external moderation, belonging to an ExaminationAuthoringandModeration item (surface 2) through
-- ParentSurfaceItemId. It is published: its grid, view and form read and write publ_ExaminationDocumentPack
-- (db/schema_ExaminationDocumentPack.sql); the field data of its items is kept as well, for the field-data
-- path (isPublished false). Its fields follow the pack form's controls (tabs, groups <Tab>_<Group>, fields
-- <Group>_<Field> as the form names them). The pack has four forms over these fields and items: the
-- pack form (all tabs) and its documents, internal and external moderation forms (subsets of the
-- tabs, reached from the pack form). The documents grid lists the items of ExaminationDocuments
-- (surface 3038, db/seed_ExaminationDocumentPack_ExamDocs.sql) under the pack.
UPDATE pal_surface SET isPublished = true, columnCount = 2, linkUser = true WHERE recId = 3;

-- Compliance of a moderation criterion and the summary of a moderation (radio lists; "No" and
-- "Not approved" ask for a reason).
INSERT INTO pal_surfaceLookupCategory (recId, lookupCategory, isActive) VALUES
 (3001, 'Moderation compliance', true),
 (3002, 'Moderation summary', true);
INSERT INTO pal_surfaceLookup (recId, categoryId, display, customCode, wantsReason, isActive) VALUES
 (3001, 3001, 'Yes', 'Y', false, true),
 (3002, 3001, 'No', 'N', true, true),
 (3003, 3001, 'Partially', 'P', false, true),
 (3004, 3002, 'Approved', 'A', false, true),
 (3005, 3002, 'Approved with changes', 'C', false, true),
 (3006, 3002, 'Not approved', 'R', true, true);

-- Tabs (1), groups (2) and fields: 4 whole number, 7 date, 9 radio list, 10 button, 11 child grid,
-- 20 text, 29 label (pNums.FieldType; the labels show static text: relationalSurface "static", the text
-- in relationalValues).

INSERT INTO pal_surfaceField (recId, surfaceId, parentId, sequence, surfaceFieldTypeId, surfaceDateTypeId, surfaceFieldName, surfaceFieldDisplay, accessLevel, isActive, isGrid, isFilter, isReadOnly, required, isCloneable, isComparable, isHidden, enableBulkUpdate, lookupCategory, relationalSurface, relationalValues) VALUES
 (3001, 3, 0, 1, 1, 0, 'ExaminationWorkbench', 'Document pack', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3002, 3, 0, 2, 1, 0, 'ExaminationDocuments', 'Examination documents', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3003, 3, 0, 3, 1, 0, 'InternalModeration', 'Internal moderation', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3004, 3, 0, 4, 1, 0, 'ExternalModeration', 'External moderation', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3005, 3, 3001, 5, 2, 0, 'ExaminationWorkbench_DocumentPackInformation', 'Document Pack Information', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3006, 3, 3005, 6, 4, 0, 'ParentSurfaceItemId', 'Authoring and moderation item', 1, true, false, false, false, false, false, false, true, false, 0, '', ''),
 (3007, 3, 3005, 7, 20, 0, 'DocumentPackInformation_DocumentPack', 'Document Pack', 1, true, true, true, false, true, true, true, false, false, 0, '', ''),
 (3008, 3, 3005, 8, 4, 0, 'DocumentPackInformation_Revision', 'Revision', 1, true, true, false, false, false, false, false, false, true, 0, '', ''),
 (3009, 3, 3002, 9, 2, 0, 'ExaminationWorkbench_ExaminationDocuments', 'Examination Documents', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3010, 3, 3009, 10, 11, 0, 'ExaminationWorkbench_ExaminationDocuments_ExaminationDocumentsGrid', 'Examination documents', 1, true, false, false, false, false, false, false, false, false, 0, 'ExaminationDocuments', '0'),
 (3011, 3, 3009, 11, 10, 0, 'ExaminationDocuments_ExaminationDocuments_DocumentUploadComplete', 'Document Upload Complete', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3012, 3, 3003, 12, 2, 0, 'InternalModeration_IMGENERALINSTRUCTIONS', 'General instructions', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3013, 3, 3012, 13, 29, 0, 'InternalModeration_IMGENERALINSTRUCTIONS_InternalModerationInstructions', 'Internal Moderation Instructions', 1, true, false, false, false, false, false, false, false, false, 0, 'static', 'Rate each criterion, record your feedback per question and save your progress; save the moderation when the overall compliance is decided.'),
 (3014, 3, 3003, 14, 2, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER', 'Part A: moderation of the question paper', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3015, 3, 3014, 15, 9, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance', 'Criterion 1 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3016, 3, 3014, 16, 29, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Requirementsforcomplianceandimprovement', 'Criterion 1 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3017, 3, 3014, 17, 10, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ProgressSave', 'Criterion 1 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3018, 3, 3014, 18, 9, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Compliance', 'Criterion 2 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3019, 3, 3014, 19, 29, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2Requirementsforcomplianceandimprovement', 'Criterion 2 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3020, 3, 3014, 20, 10, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION2ProgressSave', 'Criterion 2 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3021, 3, 3014, 21, 9, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Compliance', 'Criterion 3 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3022, 3, 3014, 22, 29, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3EvidenceRequirements', 'Criterion 3 evidence requirements', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3023, 3, 3014, 23, 29, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3Requirementsforcomplianceandimprovement', 'Criterion 3 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3024, 3, 3014, 24, 10, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION3ProgressSave', 'Criterion 3 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3025, 3, 3014, 25, 9, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Compliance', 'Criterion 4 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3026, 3, 3014, 26, 29, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4Requirementsforcomplianceandimprovement', 'Criterion 4 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3027, 3, 3014, 27, 10, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION4ProgressSave', 'Criterion 4 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3028, 3, 3014, 28, 9, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Compliance', 'Criterion 5 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3029, 3, 3014, 29, 29, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5EvidenceRequirements', 'Criterion 5 evidence requirements', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3030, 3, 3014, 30, 29, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5Requirementsforcomplianceandimprovement', 'Criterion 5 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3031, 3, 3014, 31, 10, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION5ProgressSave', 'Criterion 5 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3032, 3, 3014, 32, 29, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6FleschExplanation', 'Criterion 6 flesch explanation', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3033, 3, 3014, 33, 9, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Compliance', 'Criterion 6 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3034, 3, 3014, 34, 29, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6Requirementsforcomplianceandimprovement', 'Criterion 6 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3035, 3, 3014, 35, 10, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION6ProgressSave', 'Criterion 6 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3036, 3, 3014, 36, 9, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Compliance', 'Criterion 7 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3037, 3, 3014, 37, 29, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7Requirementsforcomplianceandimprovement', 'Criterion 7 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3038, 3, 3014, 38, 10, 0, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION7ProgressSave', 'Criterion 7 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3039, 3, 3003, 39, 2, 0, 'InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE', 'Part B: moderation of the marking guideline', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3040, 3, 3039, 40, 9, 0, 'InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Compliance', 'Criterion 8 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3041, 3, 3039, 41, 29, 0, 'InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8Requirementsforcomplianceandimprovement', 'Criterion 8 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3042, 3, 3039, 42, 10, 0, 'InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION8ProgressSave', 'Criterion 8 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3043, 3, 3039, 43, 9, 0, 'InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Compliance', 'Criterion 9 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3044, 3, 3039, 44, 29, 0, 'InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9Requirementsforcomplianceandimprovement', 'Criterion 9 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3045, 3, 3039, 45, 10, 0, 'InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION9ProgressSave', 'Criterion 9 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3046, 3, 3039, 46, 9, 0, 'InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Compliance', 'Criterion 10 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3047, 3, 3039, 47, 29, 0, 'InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10Requirementsforcomplianceandimprovement', 'Criterion 10 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3048, 3, 3039, 48, 10, 0, 'InternalModeration_IMPARTBMODERATIONOFMARKINGGUIDELINE_IMCRITERION10ProgressSave', 'Criterion 10 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3049, 3, 3003, 49, 2, 0, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS', 'Part C: overall impression and general remarks', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3050, 3, 3049, 50, 7, 1, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMDateModerationComplete', 'Date Moderation Complete', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3051, 3, 3049, 51, 9, 0, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Compliance', 'Criterion 11 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3052, 3, 3049, 52, 29, 0, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11Requirementsforcomplianceandimprovement', 'Criterion 11 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3053, 3, 3049, 53, 10, 0, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION11ProgressSave', 'Criterion 11 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3054, 3, 3049, 54, 20, 0, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS', 'Criterion 12 general remarks', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3055, 3, 3049, 55, 9, 0, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary', 'Criterion 12 compliance summary', 1, true, false, false, false, false, false, false, false, false, 3002, '', ''),
 (3056, 3, 3049, 56, 20, 0, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummaryReason', 'Criterion 12 compliance summary reason', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3057, 3, 3049, 57, 10, 0, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IMCRITERION12SaveModeration', 'Criterion 12 save moderation', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3058, 3, 3003, 58, 2, 0, 'InternalModeration_IMMODERATIONSUMMARY', 'Moderation summary', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3059, 3, 3004, 59, 2, 0, 'ExternalModeration_EMGENERALINSTRUCTIONS', 'General instructions', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3060, 3, 3059, 60, 29, 0, 'ExternalModeration_EMGENERALINSTRUCTIONS_ExternalModerationInstructions', 'External Moderation Instructions', 1, true, false, false, false, false, false, false, false, false, 0, 'static', 'Rate each criterion, record your feedback per question and save your progress; save the moderation when the overall compliance is decided.'),
 (3061, 3, 3004, 61, 2, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER', 'Part A: moderation of the question paper', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3062, 3, 3061, 62, 9, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance', 'Criterion 1 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3063, 3, 3061, 63, 29, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Requirementsforcomplianceandimprovement', 'Criterion 1 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3064, 3, 3061, 64, 10, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ProgressSave', 'Criterion 1 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3065, 3, 3061, 65, 9, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Compliance', 'Criterion 2 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3066, 3, 3061, 66, 29, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2Requirementsforcomplianceandimprovement', 'Criterion 2 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3067, 3, 3061, 67, 10, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ProgressSave', 'Criterion 2 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3068, 3, 3061, 68, 9, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Compliance', 'Criterion 3 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3069, 3, 3061, 69, 29, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirements', 'Criterion 3 evidence requirements', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3070, 3, 3061, 70, 29, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3Requirementsforcomplianceandimprovement', 'Criterion 3 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3071, 3, 3061, 71, 10, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ProgressSave', 'Criterion 3 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3072, 3, 3061, 72, 9, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Compliance', 'Criterion 4 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3073, 3, 3061, 73, 29, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4Requirementsforcomplianceandimprovement', 'Criterion 4 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3074, 3, 3061, 74, 10, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ProgressSave', 'Criterion 4 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3075, 3, 3061, 75, 9, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Compliance', 'Criterion 5 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3076, 3, 3061, 76, 29, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirements', 'Criterion 5 evidence requirements', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3077, 3, 3061, 77, 29, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5Requirementsforcomplianceandimprovement', 'Criterion 5 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3078, 3, 3061, 78, 10, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ProgressSave', 'Criterion 5 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3079, 3, 3061, 79, 29, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschExplanation', 'Criterion 6 flesch explanation', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3080, 3, 3061, 80, 9, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Compliance', 'Criterion 6 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3081, 3, 3061, 81, 29, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6Requirementsforcomplianceandimprovement', 'Criterion 6 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3082, 3, 3061, 82, 10, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ProgressSave', 'Criterion 6 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3083, 3, 3061, 83, 9, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Compliance', 'Criterion 7 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3084, 3, 3061, 84, 29, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7Requirementsforcomplianceandimprovement', 'Criterion 7 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3085, 3, 3061, 85, 10, 0, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ProgressSave', 'Criterion 7 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3086, 3, 3004, 86, 2, 0, 'ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE', 'Part B: moderation of the marking guideline', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3087, 3, 3086, 87, 9, 0, 'ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Compliance', 'Criterion 8 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3088, 3, 3086, 88, 29, 0, 'ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8Requirementsforcomplianceandimprovement', 'Criterion 8 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3089, 3, 3086, 89, 10, 0, 'ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ProgressSave', 'Criterion 8 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3090, 3, 3086, 90, 9, 0, 'ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Compliance', 'Criterion 9 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3091, 3, 3086, 91, 29, 0, 'ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9Requirementsforcomplianceandimprovement', 'Criterion 9 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3092, 3, 3086, 92, 10, 0, 'ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ProgressSave', 'Criterion 9 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3093, 3, 3086, 93, 9, 0, 'ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Compliance', 'Criterion 10 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3094, 3, 3086, 94, 29, 0, 'ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10Requirementsforcomplianceandimprovement', 'Criterion 10 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3095, 3, 3086, 95, 10, 0, 'ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ProgressSave', 'Criterion 10 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3096, 3, 3004, 96, 2, 0, 'ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS', 'Part C: overall impression and general remarks', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3097, 3, 3096, 97, 7, 1, 'ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMDateModerationComplete', 'Date Moderation Complete', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3098, 3, 3096, 98, 9, 0, 'ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Compliance', 'Criterion 11 compliance', 1, true, false, false, false, false, false, false, false, false, 3001, '', ''),
 (3099, 3, 3096, 99, 29, 0, 'ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11Requirementsforcomplianceandimprovement', 'Criterion 11 requirements for compliance and improvement', 1, true, false, false, false, false, false, false, false, false, 0, 'static', ''),
 (3100, 3, 3096, 100, 10, 0, 'ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ProgressSave', 'Criterion 11 progress save', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3101, 3, 3096, 101, 20, 0, 'ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12GENERALREMARKS', 'Criterion 12 general remarks', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3102, 3, 3096, 102, 9, 0, 'ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary', 'Criterion 12 compliance summary', 1, true, false, false, false, false, false, false, false, false, 3002, '', ''),
 (3103, 3, 3096, 103, 20, 0, 'ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummaryReason', 'Criterion 12 compliance summary reason', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3104, 3, 3096, 104, 10, 0, 'ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION12SaveModeration', 'Criterion 12 save moderation', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3105, 3, 3004, 105, 2, 0, 'ExternalModeration_EMMODERATIONSUMMARY', 'Moderation summary', 1, true, false, false, false, false, false, false, false, false, 0, '', ''),
 (3106, 3, 3005, 106, 20, 0, 'DocumentPackInformation_InternalModerationStatus', 'Internal moderation status', 1, true, true, true, true, false, false, false, false, false, 0, '', ''),
 (3107, 3, 3005, 107, 20, 0, 'DocumentPackInformation_ExternalModerationStatus', 'External moderation status', 1, true, true, true, true, false, false, false, false, false, 0, '', '');

-- The fields the pack's documents and moderation forms show besides the ones above: the pack's files
-- and notes (12 attachments, 21 notes), the criteria's child grids (11: the feedback, evidence and
-- readability rows of the child surfaces of db/seed_ExaminationDocumentPack_ExternalMod.sql and
-- _InternalMod.sql, hung under the pack's item by their ParentSurfaceItemId; criterion 1's technical
-- criteria are read-only rows shown for every pack) and the external moderation's notes.
INSERT INTO pal_surfaceField (recId, surfaceId, parentId, sequence, surfaceFieldTypeId, surfaceFieldName, surfaceFieldDisplay, accessLevel, isActive, isReadOnly, defaultToCurrent, relationalSurface, relationalValues) VALUES
 (3108, 3, 3009, 108, 12, 'ExaminationDocuments_ExaminationDocuments_Files', 'Files', 1, true, false, false, '', ''),
 (3109, 3, 3009, 109, 21, 'ExaminationDocuments_ExaminationDocuments_Notes', 'Notes', 1, true, false, false, '', ''),
 (3110, 3, 3014, 110, 11, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1ComplianceFeedback', 'Criterion 1 compliance feedback', 1, true, false, false, 'IMComplianceFeedbackCriterion1', ''),
 (3111, 3, 3061, 111, 11, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1TECHNICALCRITERIA', 'Criterion 1 technical criteria', 1, true, true, true, 'EMCRITERION1TECHNICALCRITERIA', '0'),
 (3112, 3, 3061, 112, 11, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1ComplianceFeedback', 'Criterion 1 compliance feedback', 1, true, false, false, 'EMComplianceFeedbackCRITERION1', '0'),
 (3113, 3, 3061, 113, 11, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION2ComplianceFeedback', 'Criterion 2 compliance feedback', 1, true, false, false, 'EMComplianceFeedbackCRITERION2', '0'),
 (3114, 3, 3061, 114, 11, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3EvidenceRequirementsTable', 'Criterion 3 evidence requirements', 1, true, false, false, 'EMEvidenceRequirementsCRITERION3', '0'),
 (3115, 3, 3061, 115, 11, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION3ComplianceFeedback', 'Criterion 3 compliance feedback', 1, true, false, false, 'EMComplianceFeedbackCRITERION3', '0'),
 (3116, 3, 3061, 116, 11, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION4ComplianceFeedback', 'Criterion 4 compliance feedback', 1, true, false, false, 'EMComplianceFeedbackCRITERION4', '0'),
 (3117, 3, 3061, 117, 11, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5EvidenceRequirementsTable', 'Criterion 5 evidence requirements', 1, true, false, false, 'EMEvidenceRequirementsCRITERION5', '0'),
 (3118, 3, 3061, 118, 11, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION5ComplianceFeedback', 'Criterion 5 compliance feedback', 1, true, false, false, 'EMComplianceFeedbackCRITERION5', '0'),
 (3119, 3, 3061, 119, 11, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6FleschReadabilityTable', 'Criterion 6 Flesch readability', 1, true, false, false, 'EMFleschReadabilityCRITERION6', '0'),
 (3120, 3, 3061, 120, 11, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION6ComplianceFeedback', 'Criterion 6 compliance feedback', 1, true, false, false, 'EMComplianceFeedbackCRITERION6', '0'),
 (3121, 3, 3061, 121, 11, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION7ComplianceFeedback', 'Criterion 7 compliance feedback', 1, true, false, false, 'EMComplianceFeedbackCRITERION7', '0'),
 (3122, 3, 3086, 122, 11, 'ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION8ComplianceFeedback', 'Criterion 8 compliance feedback', 1, true, false, false, 'EMComplianceFeedbackCRITERION8', '0'),
 (3123, 3, 3086, 123, 11, 'ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION9ComplianceFeedback', 'Criterion 9 compliance feedback', 1, true, false, false, 'EMComplianceFeedbackCRITERION9', '0'),
 (3124, 3, 3086, 124, 11, 'ExternalModeration_EMPARTBMODERATIONOFMARKINGGUIDELINE_EMCRITERION10ComplianceFeedback', 'Criterion 10 compliance feedback', 1, true, false, false, 'EMComplianceFeedbackCRITERION10', '0'),
 (3125, 3, 3096, 125, 11, 'ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EMCRITERION11ComplianceFeedback', 'Criterion 11 compliance feedback', 1, true, false, false, 'EMComplianceFeedbackCRITERION11', '0'),
 (3126, 3, 3105, 126, 21, 'ExternalModeration_EMMODERATIONSUMMARY_ModerationNotes', 'Moderation notes', 1, true, false, false, '', '');

-- The grid: edits in the form, 5 rows a page, by pack code; anyone views, staff and up add and edit,
-- proxies and up clone, administrators remove.
INSERT INTO pal_surfaceGridOptions (recId, surfaceId, surfaceGridEditTypeId, pagingCount, defaultSort, isTabbed, showAggregate, showWizardStatus,
                                    allowFilter, allowEdit, allowView, allowClone, allowRemove,
                                    addAccessType, editAccessType, viewAccessType, cloneAccessType, removeAccessType) VALUES
 (3001, 3, 1, 5, 'DocumentPackInformation_DocumentPack', false, false, false, true, true, true, true, true, 2, 2, 1, 3, 4);

-- The packs (two authoring and moderation items, 2001 and 2002, with three revisions each).
INSERT INTO pal_surfaceItem (recId, surfaceId, createdBy, dateCreated, isActive, isDeleted, isWizardCompleted) VALUES
 (3001, 3, 4, '2024-01-10', true, false, true),
 (3002, 3, 4, '2024-02-10', true, false, true),
 (3003, 3, 4, '2024-03-10', true, false, true),
 (3004, 3, 4, '2024-04-10', true, false, true),
 (3005, 3, 4, '2024-05-10', true, false, true),
 (3006, 3, 4, '2024-06-10', true, false, true);

INSERT INTO pal_surfaceFieldData (recId, surfaceId, surfaceItemId, surfaceFieldID, surfaceFieldName, surfaceFieldValueChar, surfaceFieldValueNum, surfaceFieldLookupID) VALUES
 (3001, 3, 3001, 3006, 'ParentSurfaceItemId', '', 2001, 0),
 (3002, 3, 3001, 3007, 'DocumentPackInformation_DocumentPack', '2024-Y-G12-P1-MATH-Rev1', 0, 0),
 (3003, 3, 3001, 3008, 'DocumentPackInformation_Revision', '', 1, 0),
 (3004, 3, 3001, 3106, 'DocumentPackInformation_InternalModerationStatus', 'Completed', 0, 0),
 (3005, 3, 3001, 3107, 'DocumentPackInformation_ExternalModerationStatus', 'Completed', 0, 0),
 (3006, 3, 3001, 3015, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance', '', 0, 3001),
 (3007, 3, 3001, 3062, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance', '', 0, 3001),
 (3008, 3, 3001, 3054, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS', 'Well balanced paper.', 0, 0),
 (3009, 3, 3001, 3055, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary', '', 0, 3004),
 (3010, 3, 3001, 3102, 'ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary', '', 0, 3005),
 (3011, 3, 3002, 3006, 'ParentSurfaceItemId', '', 2001, 0),
 (3012, 3, 3002, 3007, 'DocumentPackInformation_DocumentPack', '2024-Y-G12-P1-MATH-Rev2', 0, 0),
 (3013, 3, 3002, 3008, 'DocumentPackInformation_Revision', '', 2, 0),
 (3014, 3, 3002, 3106, 'DocumentPackInformation_InternalModerationStatus', 'In progress', 0, 0),
 (3015, 3, 3002, 3107, 'DocumentPackInformation_ExternalModerationStatus', 'Not started', 0, 0),
 (3016, 3, 3002, 3015, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance', '', 0, 3003),
 (3017, 3, 3003, 3006, 'ParentSurfaceItemId', '', 2002, 0),
 (3018, 3, 3003, 3007, 'DocumentPackInformation_DocumentPack', '2024-S-G11-P2-ENGC-Rev1', 0, 0),
 (3019, 3, 3003, 3008, 'DocumentPackInformation_Revision', '', 1, 0),
 (3020, 3, 3003, 3106, 'DocumentPackInformation_InternalModerationStatus', 'In progress', 0, 0),
 (3021, 3, 3003, 3107, 'DocumentPackInformation_ExternalModerationStatus', 'In progress', 0, 0),
 (3022, 3, 3003, 3015, 'InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance', '', 0, 3002),
 (3023, 3, 3003, 3062, 'ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance', '', 0, 3003),
 (3024, 3, 3003, 3054, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS', 'Section B too long.', 0, 0),
 (3025, 3, 3003, 3055, 'InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary', '', 0, 3006),
 (3026, 3, 3003, 3102, 'ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary', '', 0, 3004),
 (3027, 3, 3004, 3006, 'ParentSurfaceItemId', '', 2002, 0),
 (3028, 3, 3004, 3007, 'DocumentPackInformation_DocumentPack', '2024-S-G11-P2-ENGC-Rev2', 0, 0),
 (3029, 3, 3004, 3008, 'DocumentPackInformation_Revision', '', 2, 0),
 (3030, 3, 3004, 3106, 'DocumentPackInformation_InternalModerationStatus', 'Not started', 0, 0),
 (3031, 3, 3004, 3107, 'DocumentPackInformation_ExternalModerationStatus', 'Not started', 0, 0),
 (3032, 3, 3005, 3006, 'ParentSurfaceItemId', '', 2001, 0),
 (3033, 3, 3005, 3007, 'DocumentPackInformation_DocumentPack', '2024-Y-G12-P1-MATH-Rev3', 0, 0),
 (3034, 3, 3005, 3008, 'DocumentPackInformation_Revision', '', 3, 0),
 (3035, 3, 3005, 3106, 'DocumentPackInformation_InternalModerationStatus', 'Not started', 0, 0),
 (3036, 3, 3005, 3107, 'DocumentPackInformation_ExternalModerationStatus', 'Not started', 0, 0),
 (3037, 3, 3006, 3006, 'ParentSurfaceItemId', '', 2002, 0),
 (3038, 3, 3006, 3007, 'DocumentPackInformation_DocumentPack', '2024-S-G11-P2-ENGC-Rev3', 0, 0),
 (3039, 3, 3006, 3008, 'DocumentPackInformation_Revision', '', 3, 0),
 (3040, 3, 3006, 3106, 'DocumentPackInformation_InternalModerationStatus', 'Not started', 0, 0),
 (3041, 3, 3006, 3107, 'DocumentPackInformation_ExternalModerationStatus', 'Not started', 0, 0);

-- The same packs, published.
-- (columns of names longer than 63 characters as xData.ColumnName gives them: InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IMCRITERION1Compliance, ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EMCRITERION1Compliance, InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12GENERALREMARKS, InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_IM12ComplianceSummary, ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALREMARKS_EM12ComplianceSummary)
INSERT INTO publ_ExaminationDocumentPack (recId, itemID, surfaceId, isActive, ParentSurfaceItemId, DocumentPackInformation_DocumentPack, DocumentPackInformation_Revision,
    DocumentPackInformation_InternalModerationStatus, DocumentPackInformation_ExternalModerationStatus, InternalModeration_IMPARTAMODERATIONOFQUESTIONPAPER_IM_0a388929, ExternalModeration_EMPARTAMODERATIONOFQUESTIONPAPER_EM_1b8fcb84, InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALR_85493a48, InternalModeration_IMPARTCOVERALLIMPRESSIONANDGENERALR_7db72b1d, ExternalModeration_EMPARTCOVERALLIMPRESSIONANDGENERALR_b3029fae) VALUES
 (3001, 3001, 3, true, 2001, '2024-Y-G12-P1-MATH-Rev1', 1, 'Completed', 'Completed', 3001, 3001, 'Well balanced paper.', 3004, 3005),
 (3002, 3002, 3, true, 2001, '2024-Y-G12-P1-MATH-Rev2', 2, 'In progress', 'Not started', 3003, 0, '', 0, 0),
 (3003, 3003, 3, true, 2002, '2024-S-G11-P2-ENGC-Rev1', 1, 'In progress', 'In progress', 3002, 3003, 'Section B too long.', 3006, 3004),
 (3004, 3004, 3, true, 2002, '2024-S-G11-P2-ENGC-Rev2', 2, 'Not started', 'Not started', 0, 0, '', 0, 0),
 (3005, 3005, 3, true, 2001, '2024-Y-G12-P1-MATH-Rev3', 3, 'Not started', 'Not started', 0, 0, '', 0, 0),
 (3006, 3006, 3, true, 2002, '2024-S-G11-P2-ENGC-Rev3', 3, 'Not started', 'Not started', 0, 0, '', 0, 0);

SELECT setval('pal_surfacelookupcategory_recid_seq', (SELECT max(recId) FROM pal_surfaceLookupCategory));
SELECT setval('pal_surfacelookup_recid_seq', (SELECT max(recId) FROM pal_surfaceLookup));
SELECT setval('pal_surfacefield_recid_seq', (SELECT max(recId) FROM pal_surfaceField));
SELECT setval('pal_surfacegridoptions_recid_seq', (SELECT max(recId) FROM pal_surfaceGridOptions));
SELECT setval('pal_surfaceitem_recid_seq', (SELECT max(recId) FROM pal_surfaceItem));
SELECT setval('pal_surfacefielddata_recid_seq', (SELECT max(recId) FROM pal_surfaceFieldData));
SELECT setval('publ_examinationdocumentpack_recid_seq', (SELECT max(recId) FROM publ_ExaminationDocumentPack));
SELECT surfaceQueryRebuild(3);
