using System;

namespace framework_business
{
    /// <summary>
    /// One item (record) of a surface: stored in pal_surfaceItem; its values are oSurfaceFieldData rows.
    /// </summary>
    [Serializable]
    public class oSurfaceItem
    {
        public int recId { get; set; }
        public int surfaceId { get; set; }
        /// <summary>The item a clone was made from.</summary>
        public int auxId { get; set; }
        /// <summary>The user the item is linked to.</summary>
        public int userLink { get; set; }
        public int createdBy { get; set; }
        public DateTime dateCreated { get; set; }
        public int updatedBy { get; set; }
        public DateTime dateUpdated { get; set; }
        public bool isActive { get; set; }
        public bool isDeleted { get; set; }
        public bool isWizardCompleted { get; set; }
        /// <summary>The recId of the last wizard tab (field) completed.</summary>
        public int lastTabCompleted { get; set; }
    }
}
