/*
 * Tile file store addressed by string keys. It can check, open as a stream, delete or rename a
 * file, give an access string per key, and validate itself, reporting diagnostic errors.
 */
using Lantedor.Synergis.Routables.Actions.Diagnostic;
using System.Collections.Generic;
using System.IO;

namespace Lantedor.Platform.Maps.Interfaces
{
    public interface ITilesStorage
    {
        void Delete(string fileKey);

        bool Exists(string fileKey);

        string GetFileAccess(string fileKey);

        Stream GetStream(string fileKey, FileAccess access);

        bool IsValid(out IList<DiagnosticLogItem> errors);

        void Rename(string fileKey, string name);
    }
}
