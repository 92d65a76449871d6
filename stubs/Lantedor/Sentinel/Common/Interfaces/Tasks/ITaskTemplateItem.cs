// Stand-in for the framework's task contract (the framework assembly is not here): a saved task as a template: the
// task type it opens and the fields it was saved with.
using System;
using System.Collections.Generic;

namespace Lantedor.Sentinel.Common.Interfaces.Tasks
{
    public interface ITaskTemplateItem
    {
        string Name { get; }

        Guid TaskType { get; }

        Guid TaskSubType { get; }

        List<string> Fields { get; }
    }
}
