using System;

namespace framework_library
{
    /// <summary>
    /// An age as returned by utils.FormatAge.
    /// </summary>
    [Serializable]
    public class oAge
    {
        public int years { get; set; }
    }

    /// <summary>
    /// A named parameter of a stored procedure (xData.GetTypedTableByProc): paramDisplayName is the
    /// parameter's name, paramObject its value.
    /// </summary>
    [Serializable]
    public class oDynamicParam
    {
        public string paramDisplayName { get; set; } = string.Empty;
        public object paramObject { get; set; }
    }
}
