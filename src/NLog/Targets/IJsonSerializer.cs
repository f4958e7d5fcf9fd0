/*
 * Declares an obsolete object-to-string serializer; any use raises a compiler warning.
 */
namespace NLog.Targets
{
    using System;

    [Obsolete("Use NLog.IJsonConverter class instead. Marked obsolete on NLog 4.5")]
    public interface IJsonSerializer
    {
        string SerializeObject(object value);
    }
}
