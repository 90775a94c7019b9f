-- The published typed table of the ExaminationAuthoringandModeration surface (pal_surface recId 2): one
-- row per authoring item (itemID = pal_surfaceItem.recId), a column per property of
-- oExaminationAuthoringandModeration (framework/entities). Type, Level, Paper and Status hold the
-- recId of the chosen pal_surfaceLookup (Level from the subject levels of SubjectManagement, Status an
-- examNums.SubjectStatus value); SubjectName holds the publ_SubjectManagement itemID of the subject;
-- the resources hold pal_user recIds as text; Year keeps only its year; the None_SubjectSummary_
-- columns hold the display text of the form's summary labels.
CREATE TABLE publ_ExaminationAuthoringandModeration (
    recId serial PRIMARY KEY,
    itemID integer DEFAULT 0,
    surfaceId integer DEFAULT 0,
    isActive boolean DEFAULT false,
    SubjectOverview_SubjectInformation_Year timestamp DEFAULT '0001-01-01',
    SubjectOverview_SubjectInformation_Type integer DEFAULT 0,
    SubjectOverview_SubjectInformation_Level integer DEFAULT 0,
    SubjectOverview_SubjectInformation_Paper integer DEFAULT 0,
    SubjectOverview_SubjectInformation_SubjectName text DEFAULT '',
    SubjectOverview_SubjectInformation_SubjectCode text DEFAULT '',
    SubjectOverview_SubjectInformation_DocumentPassword text DEFAULT '',
    SubjectOverview_SubjectInformation_Status integer DEFAULT 0,
    SubjectOverview_SubjectInformation_TimeSinceStatusChange timestamp DEFAULT '0001-01-01',
    SubjectOverview_SubjectResources_Examiner text DEFAULT '',
    SubjectOverview_SubjectResources_InternalModerator text DEFAULT '',
    SubjectOverview_SubjectResources_ExternalModerator text DEFAULT '',
    SubjectOverview_SubjectResources_Reviewer text DEFAULT '',
    SubjectOverview_SubjectResources_AssessmentSpecialist text DEFAULT '',
    None_SubjectSummary_SubjectName text DEFAULT '',
    None_SubjectSummary_Level text DEFAULT '',
    None_SubjectSummary_Status text DEFAULT '',
    None_SubjectSummary_DocumentPassword text DEFAULT ''
);
