-- The ExaminationAuthoringandModeration surface (pal_surface 2): a subject's paper for a year, its
-- people and its document packs. It is published, so its grid, form and view read and write
-- publ_ExaminationAuthoringandModeration; the field data of its items is kept as well, for the
-- field-data path (isPublished false).
UPDATE pal_surface SET isPublished = true, columnCount = 2 WHERE recId = 2;

-- Pick lists: examination types, papers and the subject statuses. The level field lists the subject
-- levels of SubjectManagement (category 1001), so a chosen level matches Subjects_SubjectDetails_Level.
-- The status values are examNums.SubjectStatus values (the form casts the chosen status to it and the
-- document forms set it), so their lookups carry those numbers as recIds.
INSERT INTO pal_surfaceLookupCategory (recId, lookupCategory, isActive) VALUES
 (2001, 'Examination types', true),
 (2002, 'Examination papers', true),
 (2003, 'Subject statuses', true);
INSERT INTO pal_surfaceLookup (recId, categoryId, display, customCode, isActive) VALUES
 (2001, 2001, 'Final examination', 'FIN', true),
 (2002, 2001, 'Supplementary examination', 'SUP', true),
 (2004, 2002, 'Paper 1', 'P1', true),
 (2005, 2002, 'Paper 2', 'P2', true),
 (2006, 2002, 'Paper 3', 'P3', true);
INSERT INTO pal_surfaceLookup (recId, categoryId, display, customCode, isActive) VALUES
 (1, 2003, 'Exam documents uploaded', 'S1', true),
 (2, 2003, 'Revised documents uploaded', 'S2', true),
 (3, 2003, 'Ready for external moderation', 'S3', true),
 (4, 2003, 'External moderation in progress', 'S4', true),
 (5, 2003, 'Back from external moderation', 'S5', true),
 (6, 2003, 'External moderation complete', 'S6', true)
ON CONFLICT (recId) DO NOTHING;

-- The collaboration logs are "Surface Notes" module fields (pNums.FieldType 28, controlledValue = this
-- module); the surfaces find their notes control by objectName + field name.
INSERT INTO pal_module (recId, module, objectName, control) VALUES
 (2001, 'Surface Notes', '', 'module/surfacenotes.ascx');

-- Tabs (1), groups (2) and fields: 4 whole number, 3 text box, 6 pick list (a lookup category, or a
-- custom source: the SQL of relationalObject/Values/Fields/Where/OrderBy), 11 child grid (the
-- item's document packs, ExaminationDocumentPack rows whose ParentSurfaceItemId is the item),
-- 28 module field (the collaboration logs). The resources group is for staff and up.
INSERT INTO pal_surfaceField (recId, surfaceId, parentId, sequence, surfaceFieldTypeId, surfaceFieldName, surfaceFieldDisplay, accessLevel, isActive,
                              isGrid, isFilter, required, isCloneable, lookupCategory, isCustomSource, controlledValue,
                              relationalObject, relationalSurface, relationalFields, relationalValues, relationalWhere, relationalOrderBy) VALUES
 (2001, 2, 0,    1,  1, 'SubjectOverview',                      'Subject overview',            1, true, false, false, false, false, 0, false, '', '', '', '', '', '', ''),
 (2002, 2, 0,    2,  1, 'DocumentsandModeration',               'Documents and moderation',    1, true, false, false, false, false, 0, false, '', '', '', '', '', '', ''),
 (2003, 2, 0,    3,  1, 'InternalCollaborationLog',             'Internal collaboration log',  1, true, false, false, false, false, 0, false, '', '', '', '', '', '', ''),
 (2004, 2, 0,    4,  1, 'ExternalCollaborationLog',             'External collaboration log',  1, true, false, false, false, false, 0, false, '', '', '', '', '', '', ''),
 (2005, 2, 2001, 5,  2, 'SubjectOverview_SubjectInformation',   'Subject information',         1, true, false, false, false, false, 0, false, '', '', '', '', '', '', ''),
 (2006, 2, 2001, 6,  2, 'SubjectOverview_SubjectResources',     'Subject resources',           2, true, false, false, false, false, 0, false, '', '', '', '', '', '', ''),
 (2007, 2, 2002, 7,  2, 'DocumentsandModeration_ExaminationDocumentPacks', 'Examination document packs', 1, true, false, false, false, false, 0, false, '', '', '', '', '', '', ''),
 (2008, 2, 2003, 8,  2, 'InternalCollaborationLog_CollaborationLogExaminerandInternalModerator', 'Collaboration log: examiner and internal moderator', 1, true, false, false, false, false, 0, false, '', '', '', '', '', '', ''),
 (2009, 2, 2004, 9,  2, 'ExternalCollaborationLog_CollaborationLogAllStakeholders', 'Collaboration log: all stakeholders', 1, true, false, false, false, false, 0, false, '', '', '', '', '', '', ''),
 (2010, 2, 2005, 10, 4, 'SubjectOverview_SubjectInformation_Year',             'Year',              1, true, true,  true,  true,  false, 0,    false, '', '', '', '', '', '', ''),
 (2011, 2, 2005, 11, 6, 'SubjectOverview_SubjectInformation_Type',             'Type',              1, true, true,  true,  true,  true,  2001, false, '', '', '', '', '', '', ''),
 (2012, 2, 2005, 12, 6, 'SubjectOverview_SubjectInformation_Level',            'Level',             1, true, true,  true,  true,  true,  1001, false, '', '', '', '', '', '', ''),
 (2013, 2, 2005, 13, 6, 'SubjectOverview_SubjectInformation_Paper',            'Paper',             1, true, true,  true,  true,  true,  2002, false, '', '', '', '', '', '', ''),
 (2014, 2, 2005, 14, 6, 'SubjectOverview_SubjectInformation_SubjectName',      'Subject',           1, true, true,  true,  true,  true,  0,    true,  '',
        'publ_SubjectManagement', '', 'Subjects_SubjectDetails_SubjectName', 'itemID', '', 'Subjects_SubjectDetails_SubjectName'),
 (2015, 2, 2005, 15, 3, 'SubjectOverview_SubjectInformation_SubjectCode',      'Subject code',      1, true, true,  false, true,  true,  0,    false, '', '', '', '', '', '', ''),
 (2016, 2, 2005, 16, 6, 'SubjectOverview_SubjectInformation_Status',           'Status',            1, true, true,  true,  false, true,  2003, false, '', '', '', '', '', '', ''),
 (2017, 2, 2005, 17, 3, 'SubjectOverview_SubjectInformation_DocumentPassword', 'Document password', 1, true, false, false, true,  false, 0,    false, '', '', '', '', '', '', ''),
 (2018, 2, 2006, 18, 6, 'SubjectOverview_SubjectResources_Examiner',           'Examiner',          2, true, false, false, false, true,  0,    true,  '',
        'pal_User', '', 'surname,name', 'recId', 'isActive = 1 AND customerCode = ''EXAM-1''', 'surname'),
 (2019, 2, 2006, 19, 6, 'SubjectOverview_SubjectResources_InternalModerator',  'Internal moderator', 2, true, false, false, false, true, 0,    true,  '',
        'pal_User', '', 'surname,name', 'recId', 'isActive = 1 AND customerCode = ''EXAM-1''', 'surname'),
 (2020, 2, 2006, 20, 6, 'SubjectOverview_SubjectResources_Reviewer',           'Reviewer',          2, true, false, false, false, true,  0,    true,  '',
        'pal_User', '', 'surname,name', 'recId', 'isActive = 1 AND customerCode = ''EXAM-1''', 'surname'),
 (2021, 2, 2006, 21, 6, 'SubjectOverview_SubjectResources_ExternalModerator',  'External moderator', 2, true, false, false, false, true, 0,    true,  '',
        'pal_User', '', 'surname,name', 'recId', 'isActive = 1 AND customerCode = ''EXAM-1''', 'surname'),
 (2022, 2, 2006, 22, 6, 'SubjectOverview_SubjectResources_AssessmentSpecialist', 'Assessment specialist', 2, true, false, false, false, true, 0, true, '',
        'pal_User', '', 'surname,name', 'recId', 'isActive = 1 AND customerCode = ''EXAM-1''', 'surname'),
 (2023, 2, 2007, 23, 11, 'ExaminationWorkbench_ExaminationDocumentPacks_ExaminationDocumentPacks', 'Examination document packs', 1, true, false, false, false, false, 0, false, '',
        '', 'ExaminationDocumentPack', '', '', '', ''),
 (2024, 2, 2008, 24, 28, 'InternalCollaborationLog_CollaborationLogExaminerandInternalModerator_InternalLogDetails', 'Internal log', 1, true, false, false, false, false, 0, false, '2001', '', '', '', '', '', ''),
 (2025, 2, 2009, 25, 28, 'ExternalCollaborationLog_CollaborationLogAllStakeholders_ExternalLogDetails', 'External log', 1, true, false, false, false, false, 0, false, '2001', '', '', '', '', '', '');

-- The subject code can be set on several items at once (the grid's bulk update).
UPDATE pal_surfaceField SET enableBulkUpdate = true WHERE recId = 2015;

-- The grid: edits in the form, 10 rows a page, by year; anyone views, staff and up add, edit and clone,
-- administrators remove.
INSERT INTO pal_surfaceGridOptions (recId, surfaceId, surfaceGridEditTypeId, pagingCount, defaultSort, isTabbed, showAggregate, showWizardStatus,
                                    allowFilter, allowEdit, allowView, allowClone, allowRemove,
                                    addAccessType, editAccessType, viewAccessType, cloneAccessType, removeAccessType) VALUES
 (2001, 2, 1, 10, 'SubjectOverview_SubjectInformation_Year', false, false, false, true, true, true, true, true, 2, 2, 1, 2, 4);

-- Three papers: examiner Sam Staff (2), internal moderator Pat Proxy (3), reviewer Ada Admin (4),
-- external moderator Mia Mimic (5), assessment specialist Una User (1) on the first.
INSERT INTO pal_surfaceItem (recId, surfaceId, createdBy, dateCreated, isActive, isDeleted, isWizardCompleted) VALUES
 (2001, 2, 4, '2024-02-01', true, false, true),
 (2002, 2, 4, '2024-02-01', true, false, true),
 (2003, 2, 4, '2024-02-01', true, false, true);

INSERT INTO pal_surfaceFieldData (recId, surfaceId, surfaceItemId, surfaceFieldID, surfaceFieldName, surfaceFieldValueChar, surfaceFieldValueNum, surfaceFieldLookupID) VALUES
 (2001, 2, 2001, 2010, 'SubjectOverview_SubjectInformation_Year', '', 2024, 0),
 (2002, 2, 2001, 2011, 'SubjectOverview_SubjectInformation_Type', '', 0, 2001),
 (2003, 2, 2001, 2012, 'SubjectOverview_SubjectInformation_Level', '', 0, 1001),
 (2004, 2, 2001, 2013, 'SubjectOverview_SubjectInformation_Paper', '', 0, 2004),
 (2005, 2, 2001, 2014, 'SubjectOverview_SubjectInformation_SubjectName', '1001', 0, 0),
 (2006, 2, 2001, 2015, 'SubjectOverview_SubjectInformation_SubjectCode', 'MATH2', 0, 0),
 (2007, 2, 2001, 2016, 'SubjectOverview_SubjectInformation_Status', '', 0, 1),
 (2008, 2, 2001, 2017, 'SubjectOverview_SubjectInformation_DocumentPassword', 'kQzt417pWmx', 0, 0),
 (2009, 2, 2001, 2018, 'SubjectOverview_SubjectResources_Examiner', '2', 0, 0),
 (2010, 2, 2001, 2019, 'SubjectOverview_SubjectResources_InternalModerator', '3', 0, 0),
 (2011, 2, 2001, 2020, 'SubjectOverview_SubjectResources_Reviewer', '4', 0, 0),
 (2012, 2, 2001, 2021, 'SubjectOverview_SubjectResources_ExternalModerator', '5', 0, 0),
 (2013, 2, 2001, 2022, 'SubjectOverview_SubjectResources_AssessmentSpecialist', '1', 0, 0),
 (2014, 2, 2002, 2010, 'SubjectOverview_SubjectInformation_Year', '', 2024, 0),
 (2015, 2, 2002, 2011, 'SubjectOverview_SubjectInformation_Type', '', 0, 2001),
 (2016, 2, 2002, 2012, 'SubjectOverview_SubjectInformation_Level', '', 0, 1002),
 (2017, 2, 2002, 2013, 'SubjectOverview_SubjectInformation_Paper', '', 0, 2005),
 (2018, 2, 2002, 2014, 'SubjectOverview_SubjectInformation_SubjectName', '1003', 0, 0),
 (2019, 2, 2002, 2015, 'SubjectOverview_SubjectInformation_SubjectCode', 'MLIT3', 0, 0),
 (2020, 2, 2002, 2016, 'SubjectOverview_SubjectInformation_Status', '', 0, 3),
 (2021, 2, 2002, 2017, 'SubjectOverview_SubjectInformation_DocumentPassword', 'bHrw902xTqa', 0, 0),
 (2022, 2, 2002, 2018, 'SubjectOverview_SubjectResources_Examiner', '2', 0, 0),
 (2023, 2, 2002, 2020, 'SubjectOverview_SubjectResources_Reviewer', '4', 0, 0),
 (2024, 2, 2003, 2010, 'SubjectOverview_SubjectInformation_Year', '', 2025, 0),
 (2025, 2, 2003, 2011, 'SubjectOverview_SubjectInformation_Type', '', 0, 2002),
 (2026, 2, 2003, 2012, 'SubjectOverview_SubjectInformation_Level', '', 0, 1003),
 (2027, 2, 2003, 2013, 'SubjectOverview_SubjectInformation_Paper', '', 0, 2004),
 (2028, 2, 2003, 2014, 'SubjectOverview_SubjectInformation_SubjectName', '1005', 0, 0),
 (2029, 2, 2003, 2015, 'SubjectOverview_SubjectInformation_SubjectCode', 'BUSS4', 0, 0),
 (2030, 2, 2003, 2016, 'SubjectOverview_SubjectInformation_Status', '', 0, 4),
 (2031, 2, 2003, 2017, 'SubjectOverview_SubjectInformation_DocumentPassword', 'nVcd233kLop', 0, 0),
 (2032, 2, 2003, 2018, 'SubjectOverview_SubjectResources_Examiner', '3', 0, 0),
 (2033, 2, 2003, 2020, 'SubjectOverview_SubjectResources_Reviewer', '4', 0, 0);

-- The same papers, published.
INSERT INTO publ_ExaminationAuthoringandModeration (recId, itemID, surfaceId, isActive,
    SubjectOverview_SubjectInformation_Year, SubjectOverview_SubjectInformation_Type, SubjectOverview_SubjectInformation_Level,
    SubjectOverview_SubjectInformation_Paper, SubjectOverview_SubjectInformation_SubjectName, SubjectOverview_SubjectInformation_SubjectCode,
    SubjectOverview_SubjectInformation_DocumentPassword, SubjectOverview_SubjectInformation_Status, SubjectOverview_SubjectInformation_TimeSinceStatusChange,
    SubjectOverview_SubjectResources_Examiner, SubjectOverview_SubjectResources_InternalModerator, SubjectOverview_SubjectResources_ExternalModerator,
    SubjectOverview_SubjectResources_Reviewer, SubjectOverview_SubjectResources_AssessmentSpecialist,
    None_SubjectSummary_SubjectName, None_SubjectSummary_Level, None_SubjectSummary_Status, None_SubjectSummary_DocumentPassword) VALUES
 (2001, 2001, 2, true, '2024-01-01', 2001, 1001, 2004, '1001', 'MATH2', 'kQzt417pWmx', 1, '2024-02-01', '2', '3', '5', '4', '1',
  'Mathematics', 'NQF Level 2', 'Exam documents uploaded', 'kQzt417pWmx'),
 (2002, 2002, 2, true, '2024-01-01', 2001, 1002, 2005, '1003', 'MLIT3', 'bHrw902xTqa', 3, '2024-02-01', '2', '', '', '4', '',
  'Mathematical Literacy', 'NQF Level 3', 'Ready for external moderation', 'bHrw902xTqa'),
 (2003, 2003, 2, true, '2025-01-01', 2002, 1003, 2004, '1005', 'BUSS4', 'nVcd233kLop', 4, '2024-02-01', '3', '', '', '4', '',
  'Business Studies', 'NQF Level 4', 'External moderation in progress', 'nVcd233kLop');

SELECT setval('pal_surfacelookupcategory_recid_seq', (SELECT max(recId) FROM pal_surfaceLookupCategory));
SELECT setval('pal_surfacelookup_recid_seq', (SELECT max(recId) FROM pal_surfaceLookup));
SELECT setval('pal_module_recid_seq', (SELECT max(recId) FROM pal_module));
SELECT setval('pal_surfacefield_recid_seq', (SELECT max(recId) FROM pal_surfaceField));
SELECT setval('pal_surfacegridoptions_recid_seq', (SELECT max(recId) FROM pal_surfaceGridOptions));
SELECT setval('pal_surfaceitem_recid_seq', (SELECT max(recId) FROM pal_surfaceItem));
SELECT setval('pal_surfacefielddata_recid_seq', (SELECT max(recId) FROM pal_surfaceFieldData));
SELECT setval('publ_examinationauthoringandmoderation_recid_seq', (SELECT max(recId) FROM publ_ExaminationAuthoringandModeration));
SELECT surfaceQueryRebuild(2);
