namespace System
{
    /// <summary>
    /// Marks a class whose instances are written to and read from JSON (agent data, settings, API
    /// answers). It carries no data of its own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum)]
    public class GardalorSerializableAttribute : Attribute
    {
    }
}
