using System;

namespace framework_business
{
    /// <summary>
    /// A field of a surface: stored in pal_surfaceField. Its type is surfaceFieldTypeId (a pNums.FieldType value).
    /// </summary>
    [Serializable]
    public class oSurfaceField
    {
        public int recId { get; set; }
        public int surfaceId { get; set; }
        /// <summary>The group (or tab) field this field sits in; 0 for a top-level field.</summary>
        public int parentId { get; set; }
        public int sequence { get; set; }
        public int surfaceFieldTypeId { get; set; }
        public int surfaceDateTypeId { get; set; }
        public string surfaceFieldName { get; set; } = string.Empty;
        public string surfaceFieldDisplay { get; set; } = string.Empty;
        /// <summary>Text shown instead of surfaceFieldDisplay when set.</summary>
        public string controlText { get; set; } = string.Empty;
        /// <summary>The lowest userType that sees the field.</summary>
        public int accessLevel { get; set; }
        public bool isActive { get; set; }
        public bool isGrid { get; set; }
        public bool isFilter { get; set; }
        public bool enableBulkUpdate { get; set; }
        public bool isReadOnly { get; set; }
        public bool isControlled { get; set; }
        public string controlledValue { get; set; } = string.Empty;
        public bool isCloneable { get; set; }
        public bool isComparable { get; set; }
        public bool isCurrency { get; set; }
        public bool isCustomSource { get; set; }
        public bool isUnique { get; set; }
        public bool required { get; set; }
        public bool isHidden { get; set; }
        public bool isHiddenFromForm { get; set; }
        public bool isHiddenFromView { get; set; }
        public bool isHiddenFromWizzard { get; set; }
        public bool alternateView { get; set; }
        public bool defaultToCurrent { get; set; }
        public string defaultValue { get; set; } = string.Empty;
        /// <summary>The oCanvas / oContent shown by a content field.</summary>
        public int contentId { get; set; }
        /// <summary>The oSurfaceLookupCategory of a lookup field.</summary>
        public int lookupCategory { get; set; }
        /// <summary>Action type (pNums.ActionType), the oSurfaceAction recId, its source field and value.</summary>
        public int actionType { get; set; }
        public int action { get; set; }
        public int actionSource { get; set; }
        public string actionValue { get; set; } = string.Empty;
        /// <summary>The related object (an oModule objectName, "oSurface", ...) of a lookup field; "0" or empty for none.</summary>
        public string relationalObject { get; set; } = string.Empty;
        public string relationalSurface { get; set; } = string.Empty;
        public string relationalFields { get; set; } = string.Empty;
        public string relationalValues { get; set; } = string.Empty;
        public string relationalWhere { get; set; } = string.Empty;
        public string relationalOrderBy { get; set; } = string.Empty;

        /// <summary>Field types under the names the grids use here (values of pNums.FieldType).</summary>
        public enum FieldType
        {
            /// <summary>A grid column shown by access level (type 22, the literal the other grids compare).</summary>
            accessRow = 22,
            date = (int)pNums.FieldType.date
        }

        /// <summary>Field types under the names grid.8 uses (values of pNums.FieldType).</summary>
        public enum surfaceFieldType
        {
            TextBox = (int)pNums.FieldType.Textbox,
            /// <summary>A grid column shown by access level (type 22, the literal the other grids compare).</summary>
            PassWord = (int)FieldType.accessRow
        }
    }
}
