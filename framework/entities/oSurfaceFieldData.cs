using System;

namespace framework_business
{
    /// <summary>
    /// The value of one field of one surface item: stored in pal_surfaceFieldData.
    /// </summary>
    [Serializable]
    public class oSurfaceFieldData
    {
        public int recId { get; set; }
        public int surfaceId { get; set; }
        public int surfaceItemId { get; set; }
        public int surfaceFieldID { get; set; }
        public string surfaceFieldName { get; set; } = string.Empty;
        /// <summary>The chosen oSurfaceLookup of a lookup field.</summary>
        public int surfaceFieldLookupID { get; set; }
        public string surfaceFieldValueChar { get; set; } = string.Empty;
        public int surfaceFieldValueNum { get; set; }
        public decimal surfaceFieldValueDecimal { get; set; }
        public bool surfaceFieldValueBool { get; set; }
        public DateTime surfaceFieldValueDate { get; set; }
        public DateTime surfaceFieldValueTime { get; set; }
    }
}
