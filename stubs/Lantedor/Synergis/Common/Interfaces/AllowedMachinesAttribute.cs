// Stand-in for the SDK's module marking (the framework assembly is not here): a plug-in loaded only on some machines.
using System;
using System.Linq;

namespace Lantedor.Synergis.Common.Interfaces
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class AllowedMachinesAttribute : Attribute
    {
        public AllowedMachinesAttribute(params string[] machineNames)
        {
            MachineNames = machineNames ?? new string[0];
        }

        public string[] MachineNames { get; }

        /// <summary>
        /// Whether this machine is one of the allowed ones.
        /// </summary>
        public bool IsAvailable => MachineNames.Contains(Environment.MachineName, StringComparer.OrdinalIgnoreCase);
    }
}
