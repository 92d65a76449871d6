// Stand-in for the framework's serialization markers (the framework assembly is not here): marks an XML record whose
// older versions must still load (it keeps unknown elements).
using System;

namespace Lantedor.Serialization
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class XmlBackwardCompatibilityCheckAttribute : Attribute
    {
    }
}
