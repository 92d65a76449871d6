// Stand-in for the framework (the framework assembly is not here): a component that the pages of a monitor share, such
// as its map engine, known by the id of its kind.
using System;

namespace Lantedor.Workspace.SharedComponents
{
    public interface ISharedComponent
    {
        /// <summary>
        /// The kind of the component (one of Lantedor.Epsilon.Common.Interfaces.SharedComponents.SharedComponents).
        /// </summary>
        Guid Type { get; }
    }
}
