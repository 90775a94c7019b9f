-- The program's start: its setup, a user of each user type (pNums.UserType: 1 user, 2 staff,
-- 3 proxy, 4 administrator, 5 mimic acting as mimicUserType; the access checks read mimicUserType
-- only for the mimic type, and the others carry their own type there), the top surfaces and their canvases
-- (a canvas is named after its surface in lower case). Each surface's fields, options and items are
-- in db/seed_<Surface>.sql.
INSERT INTO pal_setup (recId, code, vatRegistered, vatRate) VALUES (1, 'EXAM-1', true, 15);

INSERT INTO pal_user (recId, name, surname, email, userDisplay, userType, mimicUserType, customerCode, isActive) VALUES
 (1, 'Una', 'User', 'una@example.org', 'Una User', 1, 1, 'EXAM-1', true),
 (2, 'Sam', 'Staff', 'sam@example.org', 'Sam Staff', 2, 2, 'EXAM-1', true),
 (3, 'Pat', 'Proxy', 'pat@example.org', 'Pat Proxy', 3, 3, 'EXAM-1', true),
 (4, 'Ada', 'Admin', 'ada@example.org', 'Ada Admin', 4, 4, 'EXAM-1', true),
 (5, 'Mia', 'Mimic', 'mia@example.org', 'Mia Mimic', 5, 4, 'EXAM-1', true);
SELECT setval('pal_user_recid_seq', 5);

INSERT INTO pal_surface (recId, name, surface, columnCount) VALUES
 (1, 'SubjectManagement', 'Subject management', 2),
 (2, 'ExaminationAuthoringandModeration', 'Examination authoring and moderation', 2),
 (3, 'ExaminationDocumentPack', 'Examination document pack', 2);
SELECT setval('pal_surface_recid_seq', (SELECT max(recId) FROM pal_surface));

INSERT INTO pal_canvas (recId, name, display) VALUES
 (1, 'subjectmanagement', 'Subjects'),
 (2, 'examinationauthoringandmoderation', 'Examination authoring and moderation'),
 (3, 'examinationdocumentpack', 'Examination document packs');
SELECT setval('pal_canvas_recid_seq', 3);
