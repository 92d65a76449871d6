using System;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Platform.Windows.Controls.UnitExtensions.Model
{
    /// <summary>
    /// A unit extension as the add extensions dialog lists it; two items of the same extension are equal.
    /// </summary>
    public class ExtensionItem : IEquatable<ExtensionItem>
    {
        public ExtensionItem(IUnitExtension extension)
        {
            Extension = extension ?? throw new ArgumentNullException(nameof(extension));
        }

        public IUnitExtension Extension { get; }

        public Guid Id => Extension.Id;

        public string Name => Extension.Name;

        public bool Equals(ExtensionItem other) => other != null && other.Id == Id;

        public override bool Equals(object obj) => Equals(obj as ExtensionItem);

        public override int GetHashCode() => Id.GetHashCode();

        public override string ToString() => Name;
    }
}
