// Stand-in for the SDK's task contract (the framework assembly is not here): the description of a task type.
using System;
using System.Windows.Media;

namespace Lantedor.Synergis.Common.Interfaces.Tasks
{
    public interface ITaskDescriptorBase
    {
        Guid Identifier { get; }

        Guid Category { get; }

        string Name { get; }

        string Description { get; }

        ImageSource Icon { get; }

        ImageSource Thumbnail { get; }

        int Order { get; }

        bool IsValid { get; }

        bool IsVisible { get; }

        Type Type { get; }

        void Initialize();
    }
}
