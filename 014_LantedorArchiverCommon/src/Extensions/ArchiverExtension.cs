namespace Lantedor.Archiver.Common.Extensions
{
    using System;

    /// <summary>
    /// Definition of the Archiver extension
    /// </summary>
    public class ArchiverExtension
    {
        private static readonly Guid ExtensionGuid = new Guid("{7A5A508F-8BB1-4147-A892-C4E3B2083984}");

        /// <summary>
        /// Gets the extension guid.
        /// </summary>
        /// <value>
        /// The extension identifier.
        /// </value>
        public static Guid ExtensionId { get { return ExtensionGuid; } }
    }
}
