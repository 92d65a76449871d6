/*
 * Lets the user tune one extra map layer, given by MapTreeItem, through a 0–100 opacity slider, a
 * refresh-interval picker and an auto-refresh switch. Each change is first written to MapTreeItem.
 * When MapEngine implements IMapEngineAdditionalLayersSupport, the change is then applied to the
 * engine, but only after PopulateLayers has been awaited for that item. While MapTreeItem is null,
 * only IsDirty changes. Turning auto-refresh on or off rewrites RefreshRate, which runs the
 * refresh-rate handler again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.Mapping;
using Lantedor.Mapping.Interface;
using Lantedor.Windows.Controls;

namespace Lantedor.Platform.Maps.Layers.Controls
{
    /// <summary>
    /// Interaction logic for LayerAdvancedSelection.xaml
    /// </summary>
    public partial class LayerAdvancedSelection : UserControl
    {
        /// <summary>
        /// Is AutoRefresh Dependency Property
        /// </summary>
        public static readonly DependencyProperty IsAutoRefreshProperty = DependencyProperty.Register(nameof(IsAutoRefresh), typeof(bool), typeof(LayerAdvancedSelection), new PropertyMetadata(false, OnIsAutoRefreshPropertyChanged));

        /// <summary>
        /// Layer opacity Dependency Property, in percent.
        /// </summary>
        public static readonly DependencyProperty LayerOpacityProperty = DependencyProperty.Register(nameof(LayerOpacity), typeof(int), typeof(LayerAdvancedSelection));

        /// <summary>
        /// Refresh Rate Dependency Property
        /// </summary>
        public static readonly DependencyProperty RefreshRateProperty = DependencyProperty.Register(nameof(RefreshRate), typeof(TimeSpan), typeof(LayerAdvancedSelection), new PropertyMetadata(TimeSpan.Zero, OnRefreshRateValueChanged));

        /// <summary>
        /// Map Tree Item associated to layer
        /// </summary>
        public static readonly DependencyProperty MapTreeItemProperty = DependencyProperty.Register(nameof(MapTreeItem), typeof(MapTreeItem), typeof(LayerAdvancedSelection));

        /// <summary>
        /// IsAutoRefresh property
        /// </summary>
        public bool IsAutoRefresh
        {
            get { return (bool)GetValue(IsAutoRefreshProperty); }
            set { SetValue(IsAutoRefreshProperty, value); }
        }

        /// <summary>
        /// Layer Opacity Property
        /// </summary>
        public int LayerOpacity
        {
            // Holds a whole percent between 0 and 100 from the slider. It is divided by 100 before
            // it reaches the engine.
            get { return (int)GetValue(LayerOpacityProperty); }
            set { SetValue(LayerOpacityProperty, value); }
        }

        /// <summary>
        /// Store Layer Map Item abstraction when user selects the Advanced Mode 
        /// </summary>
        public MapTreeItem MapTreeItem
        {
            get { return (MapTreeItem)GetValue(MapTreeItemProperty); }
            set { SetValue(MapTreeItemProperty, value); }
        }

        /// <summary>
        /// Map engine the layer settings are applied to
        /// </summary>
        public IMapEngine MapEngine { get; set; }

        /// <summary>
        /// Refresh Rate property
        /// </summary>
        public TimeSpan RefreshRate
        {
            // TimeSpan.Zero means no automatic refresh.
            get { return (TimeSpan)GetValue(RefreshRateProperty); }
            set { SetValue(RefreshRateProperty, value); }
        }

        /// <summary>
        /// Dirty property
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// Default Constructor (Used by XAML)
        /// </summary>
        public LayerAdvancedSelection()
        {
            InitializeComponent();
        }

        private static void OnIsAutoRefreshPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is LayerAdvancedSelection layerAdvancedSelection)
            {
                layerAdvancedSelection.OnIsAutoRefreshChanged();
            }
        }

        private static void OnRefreshRateValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is LayerAdvancedSelection layerAdvancedSelection)
            {
                layerAdvancedSelection.RefreshRateValueChanged();
            }
        }

        private async void OnIsAutoRefreshChanged()
        {

            // Set before the MapTreeItem check, so the flag is raised even when nothing can be
            // applied. Refresh-rate edits alone never set it.
            IsDirty = true;

            if (MapTreeItem != null)
            {
                if (IsAutoRefresh == false)
                {
                    // Turning auto-refresh off zeroes the rate on both the item and this control.
                    // If the rate was not already zero, assigning RefreshRate also fires
                    // RefreshRateValueChanged, which pushes the zero to the engine a second time.
                    MapTreeItem.RefreshRate = new TimeSpan(0, 0, 0, 0);
                    RefreshRate = new TimeSpan(0, 0, 0, 0);

                    if (MapEngine is IMapEngineAdditionalLayersSupport additionalLayersSupportEngine)
                    {
                        // The rate is set only after PopulateLayers completes for this item.
                        await additionalLayersSupportEngine.PopulateLayers(MapTreeItem);

                        additionalLayersSupportEngine.SetSpecificLayerRefreshRate(MapTreeItem, new TimeSpan(0, 0, 0, 0));
                    }
                }
                else
                {
                    if (MapEngine is IMapEngineAdditionalLayersSupport additionalLayersSupportEngine)
                    {
                        await additionalLayersSupportEngine.PopulateLayers(MapTreeItem);

                        // With auto-refresh on, a zero rate gets a default of five minutes; the
                        // TimeSpan arguments are days, hours, minutes and seconds. A nonzero rate
                        // that the item already had is kept and reapplied.
                        if (MapTreeItem.RefreshRate == new TimeSpan(0, 0, 0, 0))
                        {
                            MapTreeItem.RefreshRate = new TimeSpan(0, 0, 5, 0);
                            RefreshRate = new TimeSpan(0, 0, 5, 0);
                        }

                        additionalLayersSupportEngine.SetSpecificLayerRefreshRate(MapTreeItem, MapTreeItem.RefreshRate);
                    }
                }
            }
        }

        private async void OnSliderOpacityValueChanged(object sender, RoutedPropertyChangedEventArgs<double> propertyChangedEventArgs)
        {
            IsDirty = true;

            if (MapTreeItem != null)
            {
                // The item keeps the whole percent, while the engine receives a fraction:
                // LayerOpacity 75 is sent as 0.75.
                MapTreeItem.Opacity = LayerOpacity;

                if (MapEngine is IMapEngineAdditionalLayersSupport additionalLayersSupportEngine)
                {
                    await additionalLayersSupportEngine.PopulateLayers(MapTreeItem);

                    additionalLayersSupportEngine.SetSpecificLayerOpacity(MapTreeItem, LayerOpacity / 100d);
                }
            }
        }

        private void OnTimeSpanPickerMouseMove(object sender, MouseEventArgs e)
        {
            // Both the tunneling and the bubbling mouse-move events are marked handled here. As a
            // result, ancestors' MouseMove handlers and the picker's inner PreviewMouseMove
            // handlers do not run for moves over the picker.
            e.Handled = true;
        }

        private async void RefreshRateValueChanged()
        {
            if (MapTreeItem != null)
            {
                // This handler does not set IsDirty. It also runs when OnIsAutoRefreshChanged
                // assigns RefreshRate.
                MapTreeItem.RefreshRate = RefreshRate;

                if (MapEngine is IMapEngineAdditionalLayersSupport additionalLayersSupportEngine)
                {
                    await additionalLayersSupportEngine.PopulateLayers(MapTreeItem);
                    additionalLayersSupportEngine.SetSpecificLayerRefreshRate(MapTreeItem, RefreshRate);
                }
            }
        }
    }
}
