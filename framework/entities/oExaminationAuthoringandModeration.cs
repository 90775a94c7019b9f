using System;

namespace framework_business
{
    /// <summary>
    /// A subject's examination authoring and moderation record: a published surface entity, stored in
    /// publ_ExaminationAuthoringandModeration (itemID = the surface item). Level, Paper, Status and Type
    /// hold oSurfaceLookup recIds (Status an examNums.SubjectStatus value); the resources hold user recIds
    /// as text; Year keeps only its year.
    /// </summary>
    [Serializable]
    public class oExaminationAuthoringandModeration
    {
        public int recId { get; set; }
        public int itemID { get; set; }
        public int surfaceId { get; set; }
        public bool isActive { get; set; }
        public DateTime SubjectOverview_SubjectInformation_Year { get; set; }
        public int SubjectOverview_SubjectInformation_Type { get; set; }
        public int SubjectOverview_SubjectInformation_Level { get; set; }
        public int SubjectOverview_SubjectInformation_Paper { get; set; }
        public string SubjectOverview_SubjectInformation_SubjectName { get; set; } = string.Empty;
        public string SubjectOverview_SubjectInformation_SubjectCode { get; set; } = string.Empty;
        public string SubjectOverview_SubjectInformation_DocumentPassword { get; set; } = string.Empty;
        public int SubjectOverview_SubjectInformation_Status { get; set; }
        public DateTime SubjectOverview_SubjectInformation_TimeSinceStatusChange { get; set; }
        public string SubjectOverview_SubjectResources_Examiner { get; set; } = string.Empty;
        public string SubjectOverview_SubjectResources_InternalModerator { get; set; } = string.Empty;
        public string SubjectOverview_SubjectResources_ExternalModerator { get; set; } = string.Empty;
        public string SubjectOverview_SubjectResources_Reviewer { get; set; } = string.Empty;
        public string SubjectOverview_SubjectResources_AssessmentSpecialist { get; set; } = string.Empty;
        public string None_SubjectSummary_SubjectName { get; set; } = string.Empty;
        public string None_SubjectSummary_Level { get; set; } = string.Empty;
        public string None_SubjectSummary_Status { get; set; } = string.Empty;
        public string None_SubjectSummary_DocumentPassword { get; set; } = string.Empty;
    }
}
