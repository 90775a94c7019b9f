-- The published subjects (oSubjectManagement): the typed table the SubjectManagement surface reads and
-- writes while it is published (pal_surface.isPublished), one row per subject item (itemID = the
-- pal_surfaceItem recId). Subjects_SubjectDetails_Level holds the recId of the chosen level
-- (pal_surfaceLookup, category 1001 "Subject levels"); the examination authoring surface lists the
-- subjects of a level from here.
CREATE TABLE publ_SubjectManagement (
    recId serial PRIMARY KEY,
    itemID integer DEFAULT 0,
    surfaceId integer DEFAULT 0,
    isActive boolean DEFAULT false,
    Subjects_SubjectDetails_SubjectName text DEFAULT '',
    Subjects_SubjectDetails_SubjectCode text DEFAULT '',
    Subjects_SubjectDetails_Level integer DEFAULT 0
);
