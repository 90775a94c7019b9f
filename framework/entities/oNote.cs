using System;

namespace framework_business
{
    /// <summary>
    /// A note (or log entry) on an entity of a module: stored in pal_note.
    /// </summary>
    [Serializable]
    public class oNote
    {
        public int recId { get; set; }
        /// <summary>The module (pNums.Module) and the entity (e.g. surface item) the note belongs to.</summary>
        public int moduleId { get; set; }
        public int entityId { get; set; }
        /// <summary>pNums.NoteType value.</summary>
        public int typeId { get; set; }
        public string fieldName { get; set; } = string.Empty;
        public string title { get; set; } = string.Empty;
        public string caption { get; set; } = string.Empty;
        public string customValue { get; set; } = string.Empty;
        public int userIdSaved { get; set; }
        public DateTime dateSaved { get; set; }
        public bool isActive { get; set; }
    }

    /// <summary>
    /// A type of note: stored in pal_noteType; customItem captions the note's custom value.
    /// </summary>
    [Serializable]
    public class oNoteType
    {
        public int recId { get; set; }
        public string customItem { get; set; } = string.Empty;
    }
}
