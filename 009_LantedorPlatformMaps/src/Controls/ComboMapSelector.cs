/*
 * Configures the inherited entity drop-down so only maps and map bundles can be picked, with a
 * localized empty-selection message set at construction.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Platform.Maps.EntityBrowser;

namespace Lantedor.Platform.Maps.Controls
{
	public sealed class ComboMapSelector : ComboEntityBrowser
	{
		public ComboMapSelector()
		{
			base.EmptySelectionMessage = TLanguage.GetString(12127);
		}

		public override void Initialize(IWorkspace workspace)
		{
			base.Initialize(workspace);
			base.ViewType = typeof(EntityBrowserMapView);
			// Clearing first makes sure only these two types stay selectable, whatever the list
			// held before.
			base.SelectableEntityTypes.Clear();
			base.SelectableEntityTypes.Add(EntityType.Map);
			base.SelectableEntityTypes.Add(EntityType.MapBundleRuntime);
			base.Refresh();
			base.Reset();
		}
	}
}
