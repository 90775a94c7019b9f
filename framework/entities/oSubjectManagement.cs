using System;

namespace framework_business
{
    /// <summary>
    /// A subject: a published surface entity, stored in publ_SubjectManagement (itemID = the surface
    /// item). Level holds an oSurfaceLookup recId.
    /// </summary>
    [Serializable]
    public class oSubjectManagement
    {
        public int recId { get; set; }
        public int itemID { get; set; }
        public int surfaceId { get; set; }
        public bool isActive { get; set; }
        public string Subjects_SubjectDetails_SubjectName { get; set; } = string.Empty;
        public string Subjects_SubjectDetails_SubjectCode { get; set; } = string.Empty;
        public int Subjects_SubjectDetails_Level { get; set; }
    }
}
