using System;

namespace framework_business
{
    /// <summary>
    /// A surface (an application built from fields): stored in pal_surface.
    /// </summary>
    [Serializable]
    public class oSurface
    {
        public int recId { get; set; }
        /// <summary>The surface's unique name, used in control ids and paths.</summary>
        public string name { get; set; } = string.Empty;
        /// <summary>The surface's caption.</summary>
        public string surface { get; set; } = string.Empty;
        /// <summary>Number of columns the form lays its fields out in.</summary>
        public int columnCount { get; set; }
        public bool isComparable { get; set; }
        public bool isDefaultToForm { get; set; }
        public bool isPublished { get; set; }
        public bool isWizzard { get; set; }
        public bool isModal { get; set; }
        public bool isLinkedSurface { get; set; }
        public bool isDisableRequired { get; set; }
        /// <summary>True when an item of the surface is linked to a user.</summary>
        public bool linkUser { get; set; }
        /// <summary>The surface action run after an item is saved (0 = none).</summary>
        public int surfaceActionId { get; set; }
    }
}
