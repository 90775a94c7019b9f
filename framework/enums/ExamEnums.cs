namespace exam_business
{
    /// <summary>Enumerations of the examination surfaces.</summary>
    public static class examNums
    {
        /// <summary>The collaboration log a note belongs to (oNote.fieldName holds the number).</summary>
        public enum CollaborationLogField
        {
            ExternalModeration = 1,
            ExternalModerationLog = 1,
            InternalModeration = 2,
            InternalModerationLog = 2,
            ExamDocs = 3
        }

        /// <summary>The role a user has on a subject (the people of an examination authoring and
        /// moderation item): 1 examiner, 2 internal moderator, 3 reviewer, 4 external moderator,
        /// 5 assessment specialist. Each switch of the code lists five names, one for each role.</summary>
        public enum SubjectResourceRole
        {
            Examiner = 1,
            AuthoringOwner = 1,
            Examination_Manager = 1,
            InternalModerator = 2,
            Internal_Moderator = 2,
            Reviewer = 3,
            AuthoringEditor = 3,
            Quality_Assurer = 3,
            ExternalModerator = 4,
            Contractor = 4,
            AssessmentSpecialist = 5,
            InternalModerator2 = 5,
            Administrator = 5
        }

        /// <summary>Status of an examination authoring and moderation item
        /// (SubjectOverview_SubjectInformation_Status).</summary>
        public enum SubjectStatus
        {
            ExamDocsUploaded = 1,
            RevDocsUploaded = 2,
            ExternalModeration_Ready = 3,
            ExternalModeration_InProgress = 4,
            ExternalModeration_Back = 5,
            ExternalModeration_Complete = 6
        }
    }
}
