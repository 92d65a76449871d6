using System;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>
    /// The kinds of content that a content builder makes.
    /// </summary>
    [Flags]
    public enum ContentTypes
    {
        None = 0,
        Entities = 1,
        Services = 2,
        All = Entities | Services,

        /// <summary>
        /// What a workspace tile shows of dragged data: the entities and the services.
        /// </summary>
        Workspace = Entities | Services
    }
}
