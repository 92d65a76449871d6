// Stand-in for the workspace host's options contract (the host framework is not here): the options extensions of a
// workspace, which it saves, exports and imports.
using System;
using System.Collections.Generic;

namespace Lantedor.Workspace.Options
{
    public interface IOptionsCollection : IEnumerable<IOptionsExtension>
    {
        IOptionsExtension this[string name] { get; }

        /// <summary>
        /// The XML of the options of the extensions that the persistence attributes mark.
        /// </summary>
        string Export(IEnumerable<Type> persistenceAttributes, IEnumerable<IOptionsExtension> extensions);

        /// <summary>
        /// Applies the options of an export that the persistence attributes mark to the extensions; the log tells what
        /// was done.
        /// </summary>
        bool Import(string xml, IEnumerable<Type> persistenceAttributes, IEnumerable<IOptionsExtension> extensions, out string log);

        void Save();
    }
}
