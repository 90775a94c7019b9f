using System;

namespace framework_business
{
    /// <summary>
    /// A module of the program: stored in pal_module. objectName is the entity it lists (a field's
    /// relationalObject), control the user control that shows it, displayField / valueField the
    /// columns its lists bind.
    /// </summary>
    [Serializable]
    public class oModule
    {
        public int recId { get; set; }
        public string module { get; set; } = string.Empty;
        public string objectName { get; set; } = string.Empty;
        public string control { get; set; } = string.Empty;
        public string displayField { get; set; } = string.Empty;
        public string valueField { get; set; } = string.Empty;
    }
}
