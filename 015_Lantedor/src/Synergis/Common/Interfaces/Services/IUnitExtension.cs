using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    /// <summary>
    /// An extension that can be added to units of a type.
    /// </summary>
    public interface IUnitExtension
    {
        Guid Id { get; }

        string Name { get; }

        UnitType Type { get; }

        bool IsVisible { get; }
    }
}
