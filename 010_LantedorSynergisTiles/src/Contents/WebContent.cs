using System;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// Represents the web page of a tile plugin shown as an external application.
    /// </summary>
    public sealed class WebContent : EntityContent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WebContent"/> class.
        /// </summary>
        /// <param name="tilePluginGuid">The tile plugin whose url is shown.</param>
        public WebContent(Guid tilePluginGuid)
            : base(tilePluginGuid)
        {
        }
    }
}
