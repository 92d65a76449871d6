/*
 * Popup content of an output on a map: the output's behaviors, one per line; choosing one triggers
 * the output with it.
 */
using System.Windows.Controls;
using Lantedor.Platform.Maps.Items;
using Lantedor.Synergis.Common.Objects;

namespace Lantedor.Platform.Maps.Controls
{
    internal sealed class OutputTriggerList : ListBox
    {
        private readonly Device m_device;

        public OutputTriggerList(Device device)
        {
            m_device = device;
            ItemsSource = device.OutputBehaviors;
            DisplayMemberPath = nameof(OutputBehaviorItem.Name);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var behavior = SelectedItem as OutputBehaviorItem;
            if (behavior != null)
            {
                m_device.Trigger(behavior);
                SelectedItem = null;
            }
        }
    }
}
