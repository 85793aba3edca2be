namespace System
{
    /// <summary>
    /// Marks a class that is stored as a whole (the settings file, the problem journal). It carries
    /// no data of its own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum)]
    public class AlarusSerializableAttribute : Attribute
    {
    }
}
