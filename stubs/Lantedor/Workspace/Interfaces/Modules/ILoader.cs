// Stand-in for the workspace host's module contract (the host framework is not here): loads the types of a kind that a
// module's assemblies hold (its supported type) into the workspace, and unloads them.
using System;
using System.Collections.Generic;

namespace Lantedor.Workspace.Interfaces.Modules
{
    public interface ILoader
    {
        /// <summary>
        /// The type (interface or base class) of the types the loader loads.
        /// </summary>
        Type SupportedType { get; }

        /// <summary>
        /// The order of the loader: lower loads first and unloads last.
        /// </summary>
        int Priority { get; }

        bool Load(IList<Type> types);

        bool Unload(IList<Type> types);
    }
}
