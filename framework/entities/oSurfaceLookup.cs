using System;

namespace framework_business
{
    /// <summary>
    /// An entry of a lookup list: stored in pal_surfaceLookup.
    /// </summary>
    [Serializable]
    public class oSurfaceLookup
    {
        public int recId { get; set; }
        public int categoryId { get; set; }
        public string display { get; set; } = string.Empty;
        public string customCode { get; set; } = string.Empty;
        /// <summary>True when choosing the entry asks for a reason.</summary>
        public bool wantsReason { get; set; }
        public bool isActive { get; set; }
    }

    /// <summary>
    /// A lookup list (category of oSurfaceLookup entries): stored in pal_surfaceLookupCategory.
    /// </summary>
    [Serializable]
    public class oSurfaceLookupCategory
    {
        public int recId { get; set; }
        /// <summary>The category's name, e.g. "Suburbs".</summary>
        public string lookupCategory { get; set; } = string.Empty;
        public bool isActive { get; set; }
    }
}
