// Stand-in for the reporting framework (the framework assembly is not here): the process platforms (32 or 64 bits) a
// report type runs on; an unmarked type runs on both.
using System;
using System.Reflection;

namespace Lantedor.Synergis.Reporting
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class SupportedPlatformAttribute : Attribute
    {
        public SupportedPlatformAttribute(bool supports32Bit, bool supports64Bit)
        {
            Supports32Bit = supports32Bit;
            Supports64Bit = supports64Bit;
        }

        public bool Supports32Bit { get; }

        public bool Supports64Bit { get; }

        public static bool IsSupported(Type type)
        {
            SupportedPlatformAttribute attribute = type.GetCustomAttribute<SupportedPlatformAttribute>(true);
            return attribute == null || (Environment.Is64BitProcess ? attribute.Supports64Bit : attribute.Supports32Bit);
        }
    }
}
