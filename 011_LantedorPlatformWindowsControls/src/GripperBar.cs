/*
 * GridSplitter with a left and a right DockPanel, each with its own visibility flag and background
 * brush, all exposed as dependency properties. The static constructor registers the properties,
 * loads a GripperBar resource dictionary and merges it into the application resources when an
 * application exists. Each instance then takes its control template from those application
 * resources by key.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls
{
    public class GripperBar : GridSplitter
    {
        public static readonly DependencyProperty IsLeftItemsVisibleProperty;
        public static readonly DependencyProperty IsRightItemsVisibleProperty;
        public static readonly DependencyProperty LeftBackgroundProperty;
        public static readonly DependencyProperty LeftItemsProperty;
        public static readonly DependencyProperty RightBackgroundProperty;
        public static readonly DependencyProperty RightItemsProperty;

        [System.ComponentModel.Bindable(true)]
        public bool IsLeftItemsVisible
        {
            get { return (bool)GetValue(IsLeftItemsVisibleProperty); }
            set { SetValue(IsLeftItemsVisibleProperty, value); }
        }

        [System.ComponentModel.Bindable(true)]
        public bool IsRightItemsVisible
        {
            get { return (bool)GetValue(IsRightItemsVisibleProperty); }
            set { SetValue(IsRightItemsVisibleProperty, value); }
        }

        [System.ComponentModel.Bindable(true)]
        public Brush LeftBackground
        {
            get { return (Brush)GetValue(LeftBackgroundProperty); }
            set { SetValue(LeftBackgroundProperty, value); }
        }

        /// <summary>
        /// Content serialization tells designers to serialize the panel's children rather than a
        /// reference to the panel.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public DockPanel LeftItems
        {
            get { return (DockPanel)GetValue(LeftItemsProperty); }
            set { SetValue(LeftItemsProperty, value); }
        }

        [System.ComponentModel.Bindable(true)]
        public Brush RightBackground
        {
            get { return (Brush)GetValue(RightBackgroundProperty); }
            set { SetValue(RightBackgroundProperty, value); }
        }

        [System.ComponentModel.Bindable(true)]
        public DockPanel RightItems
        {
            get { return (DockPanel)GetValue(RightItemsProperty); }
            set { SetValue(RightItemsProperty, value); }
        }

        static GripperBar()
        {
            // Registered before the try, so all six properties exist even if the dictionary fails
            // to load.
            IsLeftItemsVisibleProperty = DependencyProperty.Register("IsLeftItemsVisible", typeof(bool), typeof(GripperBar), new PropertyMetadata(true));
            IsRightItemsVisibleProperty = DependencyProperty.Register("IsRightItemsVisible", typeof(bool), typeof(GripperBar), new PropertyMetadata(true));
            // This brush is created once at registration and shared as the default by every
            // GripperBar that does not set LeftBackground. RightBackground gets its own brush of
            // the same color.
            LeftBackgroundProperty = DependencyProperty.Register("LeftBackground", typeof(Brush), typeof(GripperBar), new PropertyMetadata(new SolidColorBrush(Color.FromRgb(0x33, 0x33, 0x33))));
            LeftItemsProperty = DependencyProperty.Register("LeftItems", typeof(DockPanel), typeof(GripperBar), new PropertyMetadata(null));
            RightBackgroundProperty = DependencyProperty.Register("RightBackground", typeof(Brush), typeof(GripperBar), new PropertyMetadata(new SolidColorBrush(Color.FromRgb(0x33, 0x33, 0x33))));
            RightItemsProperty = DependencyProperty.Register("RightItems", typeof(DockPanel), typeof(GripperBar), new PropertyMetadata(null));
            try
            {
                ResourceDictionary dictionary = Application.LoadComponent(new Uri("Lantedor.Platform.Windows.Controls;;;Component\\GripperBar/Resources.xaml", UriKind.Relative)) as ResourceDictionary;
                // The null check keeps the merge out of hosts without a WPF Application. Load
                // errors are still swallowed by the empty catch.
                if (Application.Current != null)
                    Application.Current.Resources.MergedDictionaries.Add(dictionary);
            }
            catch
            { }
        }

        public GripperBar()
        {
            // Set as a local value, so it takes precedence over any Background a style setter
            // supplies.
            this.Background = Brushes.Black;
            // Resolves only if a merged application dictionary defines "GridSplitterTemplate". A
            // missing key or a non-template value makes the as cast give null. With no
            // Application, the inherited default template stays.
            if (Application.Current != null)
                this.Template = (Application.Current.Resources["GridSplitterTemplate"] as ControlTemplate);
        }
    }
}
