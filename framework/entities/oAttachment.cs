using System;

namespace framework_business
{
    /// <summary>
    /// A file or image uploaded for an entity of a module: stored in pal_attachment. The file lives at
    /// sourcePath + "/upload/" + folderName + "/image/" (typeId 1) or "/file/" + fileName.
    /// </summary>
    [Serializable]
    public class oAttachment
    {
        public int recId { get; set; }
        public int moduleId { get; set; }
        public int entityId { get; set; }
        public string fieldName { get; set; } = string.Empty;
        /// <summary>1 = image, otherwise a file.</summary>
        public int typeId { get; set; }
        public string display { get; set; } = string.Empty;
        public string fileName { get; set; } = string.Empty;
        public string folderName { get; set; } = string.Empty;
        public string sourcePath { get; set; } = string.Empty;
        public bool isActive { get; set; }
        public int userIdSaved { get; set; }
        public DateTime dateSaved { get; set; }
        public int userIdUpdated { get; set; }
        public DateTime dateUpdated { get; set; }
    }
}
