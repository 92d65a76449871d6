// Stand-in for the SDK's task marking (the framework assembly is not here): a sub-task that offers custom items (pages
// of the system configuration) rather than entities.
using System;
using Lantedor.Synergis.Common.Interfaces.Pages;

namespace Lantedor.Synergis.Common.Enumerations
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class SubTaskCustomItemAttribute : Attribute
    {
        public SubTaskCustomItemAttribute(params TaskCustomItem[] customItems)
        {
            CustomItems = customItems ?? new TaskCustomItem[0];
        }

        public TaskCustomItem[] CustomItems { get; }
    }
}
