using System;

namespace framework_business
{
    /// <summary>
    /// An action a field can run (Sum, Divide, Lookup, Visible, ...): stored in pal_surfaceAction.
    /// </summary>
    [Serializable]
    public class oSurfaceAction
    {
        public int recId { get; set; }
        /// <summary>The action's name, e.g. "Sum", "Divide", "Lookup".</summary>
        public string action { get; set; } = string.Empty;
        public int actionType { get; set; }
        public bool isActive { get; set; }

        /// <summary>Action types (actionType) under the names the subject grid uses.</summary>
        public enum oActionType
        {
            /// <summary>The toggle-view action ("Visible").</summary>
            VisibilityAndRequired = (int)pNums.ActionType.ToggleView
        }
    }
}
