-- The SubjectManagement surface (pal_surface 1): subjects with a name, a code and a level. It is
-- published, so its grid, form and view read and write publ_SubjectManagement; the field data of
-- its items is kept as well, for the field-data path (isPublished false). Its items can be linked
-- to a user (linkUser): an end user (type 1) sees only the subjects linked to them.
UPDATE pal_surface SET isPublished = true, linkUser = true, columnCount = 2 WHERE recId = 1;

-- The levels a subject is offered at (a pick list; the examination authoring surface's level
-- field lists the same category, so its chosen level matches Subjects_SubjectDetails_Level).
INSERT INTO pal_surfaceLookupCategory (recId, lookupCategory, isActive) VALUES
 (1001, 'Subject levels', true);
INSERT INTO pal_surfaceLookup (recId, categoryId, display, customCode, isActive) VALUES
 (1001, 1001, 'NQF Level 2', 'L2', true),
 (1002, 1001, 'NQF Level 3', 'L3', true),
 (1003, 1001, 'NQF Level 4', 'L4', true);

-- Tab Subjects, group Subjects_SubjectDetails, its fields (pNums.FieldType: 1 tab, 2 group,
-- 3 text box, 6 pick list).
-- The code is unique (checked when saved through the field data); the level can be set for many
-- subjects at once (bulk update) and filters the grid.
INSERT INTO pal_surfaceField (recId, surfaceId, parentId, sequence, surfaceFieldTypeId, surfaceFieldName, surfaceFieldDisplay, accessLevel, isActive, isGrid, isFilter, required, isCloneable, isUnique, enableBulkUpdate, lookupCategory) VALUES
 (1001, 1, 0,    1, 1, 'Subjects',                            'Subjects',        1, true, false, false, false, false, false, false, 0),
 (1002, 1, 1001, 2, 2, 'Subjects_SubjectDetails',             'Subject details', 1, true, false, false, false, false, false, false, 0),
 (1003, 1, 1002, 3, 3, 'Subjects_SubjectDetails_SubjectName', 'Subject name',    1, true, true,  false, true,  true,  false, false, 0),
 (1004, 1, 1002, 4, 3, 'Subjects_SubjectDetails_SubjectCode', 'Subject code',    1, true, true,  false, true,  true,  true,  false, 0),
 (1005, 1, 1002, 5, 6, 'Subjects_SubjectDetails_Level',       'Level',           1, true, true,  true,  true,  true,  false, true,  1001);

-- The grid: edits in the form, 10 rows a page, by name; anyone views, staff and up add, edit and
-- clone, administrators remove.
INSERT INTO pal_surfaceGridOptions (recId, surfaceId, surfaceGridEditTypeId, pagingCount, defaultSort, isTabbed, showAggregate, showWizardStatus,
                                    allowFilter, allowEdit, allowView, allowClone, allowRemove,
                                    addAccessType, editAccessType, viewAccessType, cloneAccessType, removeAccessType) VALUES
 (1001, 1, 1, 10, 'Subjects_SubjectDetails_SubjectName', false, false, false, true, true, true, true, true, 2, 2, 1, 2, 4);

-- The subjects (Mathematics is linked to Una User).
INSERT INTO pal_surfaceItem (recId, surfaceId, userLink, createdBy, dateCreated, isActive, isDeleted, isWizardCompleted) VALUES
 (1001, 1, 1, 4, '2024-01-15', true, false, true),
 (1002, 1, 0, 4, '2024-01-15', true, false, true),
 (1003, 1, 0, 4, '2024-01-15', true, false, true),
 (1004, 1, 0, 4, '2024-01-15', true, false, true),
 (1005, 1, 0, 4, '2024-01-15', true, false, true),
 (1006, 1, 0, 4, '2024-01-15', true, false, true);

INSERT INTO pal_surfaceFieldData (recId, surfaceId, surfaceItemId, surfaceFieldID, surfaceFieldName, surfaceFieldValueChar, surfaceFieldLookupID) VALUES
 (1001, 1, 1001, 1003, 'Subjects_SubjectDetails_SubjectName', 'Mathematics', 0),
 (1002, 1, 1001, 1004, 'Subjects_SubjectDetails_SubjectCode', 'MATH2', 0),
 (1003, 1, 1001, 1005, 'Subjects_SubjectDetails_Level', '', 1001),
 (1004, 1, 1002, 1003, 'Subjects_SubjectDetails_SubjectName', 'English Communication', 0),
 (1005, 1, 1002, 1004, 'Subjects_SubjectDetails_SubjectCode', 'ENGC2', 0),
 (1006, 1, 1002, 1005, 'Subjects_SubjectDetails_Level', '', 1001),
 (1007, 1, 1003, 1003, 'Subjects_SubjectDetails_SubjectName', 'Mathematical Literacy', 0),
 (1008, 1, 1003, 1004, 'Subjects_SubjectDetails_SubjectCode', 'MLIT3', 0),
 (1009, 1, 1003, 1005, 'Subjects_SubjectDetails_Level', '', 1002),
 (1010, 1, 1004, 1003, 'Subjects_SubjectDetails_SubjectName', 'Life Orientation', 0),
 (1011, 1, 1004, 1004, 'Subjects_SubjectDetails_SubjectCode', 'LIFO3', 0),
 (1012, 1, 1004, 1005, 'Subjects_SubjectDetails_Level', '', 1002),
 (1013, 1, 1005, 1003, 'Subjects_SubjectDetails_SubjectName', 'Business Studies', 0),
 (1014, 1, 1005, 1004, 'Subjects_SubjectDetails_SubjectCode', 'BUSS4', 0),
 (1015, 1, 1005, 1005, 'Subjects_SubjectDetails_Level', '', 1003),
 (1016, 1, 1006, 1003, 'Subjects_SubjectDetails_SubjectName', 'Information Technology', 0),
 (1017, 1, 1006, 1004, 'Subjects_SubjectDetails_SubjectCode', 'INFT4', 0),
 (1018, 1, 1006, 1005, 'Subjects_SubjectDetails_Level', '', 1003);

-- The same subjects, published.
INSERT INTO publ_SubjectManagement (recId, itemID, surfaceId, isActive, Subjects_SubjectDetails_SubjectName, Subjects_SubjectDetails_SubjectCode, Subjects_SubjectDetails_Level) VALUES
 (1001, 1001, 1, true, 'Mathematics', 'MATH2', 1001),
 (1002, 1002, 1, true, 'English Communication', 'ENGC2', 1001),
 (1003, 1003, 1, true, 'Mathematical Literacy', 'MLIT3', 1002),
 (1004, 1004, 1, true, 'Life Orientation', 'LIFO3', 1002),
 (1005, 1005, 1, true, 'Business Studies', 'BUSS4', 1003),
 (1006, 1006, 1, true, 'Information Technology', 'INFT4', 1003);

SELECT setval('pal_surfacelookupcategory_recid_seq', (SELECT max(recId) FROM pal_surfaceLookupCategory));
SELECT setval('pal_surfacelookup_recid_seq', (SELECT max(recId) FROM pal_surfaceLookup));
SELECT setval('pal_surfacefield_recid_seq', (SELECT max(recId) FROM pal_surfaceField));
SELECT setval('pal_surfacegridoptions_recid_seq', (SELECT max(recId) FROM pal_surfaceGridOptions));
SELECT setval('pal_surfaceitem_recid_seq', (SELECT max(recId) FROM pal_surfaceItem));
SELECT setval('pal_surfacefielddata_recid_seq', (SELECT max(recId) FROM pal_surfaceFieldData));
SELECT setval('publ_subjectmanagement_recid_seq', (SELECT max(recId) FROM publ_SubjectManagement));
SELECT surfaceQueryRebuild(1);
