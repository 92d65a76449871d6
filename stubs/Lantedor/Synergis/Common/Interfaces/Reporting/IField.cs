// Stand-in for the SDK's report field contract (the framework assembly is not here): a column of a report or search
// result.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Reporting
{
    public interface IField
    {
        string Name { get; }

        string Title { get; }

        Type Type { get; }

        bool IsDisplayable { get; }

        bool IsVisible { get; set; }

        double Width { get; set; }

        /// <summary>Who may see the field's values.</summary>
        FieldSecurity Security { get; }
    }
}
