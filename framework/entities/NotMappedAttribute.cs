using System;

namespace framework_business
{
    /// <summary>
    /// Marks a public property of an entity that is not a column of the entity's table
    /// (a computed value, a list or a nested object). The data helper skips such properties
    /// when it builds, reads and writes the typed tables.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class NotMappedAttribute : Attribute
    {
    }
}
