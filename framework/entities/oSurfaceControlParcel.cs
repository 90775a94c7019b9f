using System;

namespace framework_business
{
    /// <summary>
    /// What one surface control hands to the next (through Session["SurfaceControlParcel"]): the
    /// surface and item to open, the parent and child-parent surface/item ids, and how to open it.
    /// </summary>
    [Serializable]
    public class oSurfaceControlParcel
    {
        [NotMapped]
        public oSurface SurfaceApp { get; set; }
        [NotMapped]
        public oSurfaceItem SurfaceAppItem { get; set; }
        public int ParentSurfaceId { get; set; }
        public int ParentSurfaceItemId { get; set; }
        public int ChildParentSurfaceId { get; set; }
        public int ChildParentSurfaceItemId { get; set; }
        public bool IsChildSurface { get; set; }
        public bool IsSubChildSurface { get; set; }
        public bool IsClone { get; set; }
        public bool IsView { get; set; }
    }
}
