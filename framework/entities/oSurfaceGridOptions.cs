using System;

namespace framework_business
{
    /// <summary>
    /// How a surface's grid behaves and who may use its row actions: stored in pal_surfaceGridOptions.
    /// The access types are the lowest userType allowed.
    /// </summary>
    [Serializable]
    public class oSurfaceGridOptions
    {
        public int recId { get; set; }
        public int surfaceId { get; set; }
        public int surfaceGridEditTypeId { get; set; }
        public int pagingCount { get; set; }
        public string defaultSort { get; set; } = string.Empty;
        public bool isTabbed { get; set; }
        public bool showAggregate { get; set; }
        public bool showWizardStatus { get; set; }
        public bool allowFilter { get; set; }
        public bool allowEdit { get; set; }
        public bool allowView { get; set; }
        public bool allowClone { get; set; }
        public bool allowRemove { get; set; }
        public int addAccessType { get; set; }
        public int editAccessType { get; set; }
        public int viewAccessType { get; set; }
        public int cloneAccessType { get; set; }
        public int removeAccessType { get; set; }
    }

    /// <summary>
    /// A field of a surface whose grid shows an aggregate: stored in pal_surfaceGridAggregate.
    /// </summary>
    [Serializable]
    public class oSurfaceGridAggregate
    {
        public int recId { get; set; }
        public int surfaceId { get; set; }
        public int surfaceFieldId { get; set; }
    }

    /// <summary>
    /// A user's running item code: stored in pal_surfaceItemCode.
    /// </summary>
    [Serializable]
    public class oSurfaceItemCode
    {
        public int recId { get; set; }
        public int userId { get; set; }
        public string status { get; set; } = string.Empty;
        public int lastUsed { get; set; }
    }
}
