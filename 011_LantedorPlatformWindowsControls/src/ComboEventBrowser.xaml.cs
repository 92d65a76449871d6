/*
 * Hosts an EventBrowser as the only item of a ContainerComboBox, so event types are picked from a
 * drop-down instead of a full browser. EventTypeData, SelectedEntityType and IsSelectionValid
 * forward to that browser, and its EventTypeDataChanged is re-raised from this control. One of the
 * Initialize overloads has to run before a selection can show in the combo box, because
 * UpdateSelection does nothing while Proxy is null. When the browser's selection changes, the
 * selected item's name and image are copied into the combo box and the drop-down closes. Dispose
 * detaches all handlers and releases the browser.
 */
using Lantedor.Synergis.Windows.Data.Events;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Lantedor.Platform.Windows.Controls
{
    public class ComboEventBrowser : ContentControl
    {
        private readonly ContainerComboBox m_combo = new ContainerComboBox();
        /// <summary>
        /// Set to null by Dispose(bool), after its handlers are detached.
        /// </summary>
        protected EventBrowser m_browser = new EventBrowser();

        /// <summary>
        /// Re-raised by OnBrowserEventTypeDataChanged with the browser as sender, not this control.
        /// </summary>
        public event EventHandler EventTypeDataChanged;

        public EventTypeData EventTypeData
        {
            get => m_browser.EventTypeData;
            set => m_browser.EventTypeData = value;
        }

        public bool IsSelectionValid => m_browser.IsSelectionValid;

        protected IWorkspace Workspace { get; private set; }

        protected IDatastoreProxy Proxy { get; private set; }

        public EntityType SelectedEntityType
        {
            get => m_browser.SelectedEntityType;
            set => m_browser.SelectedEntityType = value;
        }

        /// <summary>
        /// Static, so the dictionary is loaded once for the type and shared by every instance; it
        /// supplies the combo box template.
        /// </summary>
        private static readonly ResourceDictionary ResourcesProvider = Application.LoadComponent(new Uri("Lantedor.Platform.Windows.Controls;;;Component\\EventBrowser/Resources.xaml", UriKind.Relative)) as ResourceDictionary;

        /// <summary>
        /// Browser handlers are attached before the browser is added to the combo box, and bindings
        /// are applied last, once both controls are configured.
        /// </summary>
        public ComboEventBrowser()
        {
            m_browser.MaxHeight = 300;
            m_browser.HorizontalAlignment = HorizontalAlignment.Stretch;
            // The search box is not focused at construction; OnComboBoxDropDownOpened focuses it
            // each time the drop-down opens.
            m_browser.IsSearchFocused = false;
            SubscribeEntityBrowser();

            m_combo.Items.Add(m_browser);

            Content = m_combo;
            m_combo.Foreground = System.Windows.Media.Brushes.White;
            // Keeps the drop-down open while the user edits text, so typing in the browser's
            // search does not dismiss it.
            m_combo.StaysOpenOnEdit = true;
            m_combo.Style = (Style)Application.Current.Resources["PianoGlassComboBox"];
            // A locally set Template takes precedence over any template the style above supplies.
            m_combo.Template = ResourcesProvider["ComboEventBrowserControlTemplate"] as ControlTemplate;
            SubscribeComboBox();
            ApplyBindings();
        }

        /// <summary>
        /// Must be called explicitly; afterwards members that reach the browser have no browser to
        /// use.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnsubscribeComboBox();
                if (m_browser != null)
                {
                    UnsubscribeEntityBrowser();
                    m_browser = null;
                }
            }
        }

        /// <summary>
        /// Marking the press handled stops it from bubbling up to the combo box's normal handlers,
        /// so clicks inside the browser are consumed there.
        /// </summary>
        private static void OnBrowserMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private static void OnBrowserMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Virtual so derived controls can change what happens when the drop-down opens.
        /// </summary>
        protected virtual void OnComboBoxDropDownOpened(object sender, EventArgs e)
        {
            m_browser.SearchFocus();
        }

        private void OnBrowserEventTypeDataChanged(object sender, EventArgs e)
        {
            // The null check avoids invoking an event that has no subscribers.
            if (EventTypeDataChanged != null)
            {
                EventTypeDataChanged(sender, e);
            }
        }

        /// <summary>
        /// The combo box is disabled while its displayed text and image are replaced, then enabled
        /// again. The drop-down stays open while the browser is applying a filter, so a selection
        /// change caused by typing a filter does not close it.
        /// </summary>
        private void OnBrowserSelectionChanged(object sender, EventArgs e)
        {
            m_combo.IsEnabled = false;
            UpdateSelection();
            if (!m_browser.IsApplyingFilter)
            {
                m_combo.IsDropDownOpen = false;
            }

            m_combo.IsEnabled = true;
        }

        /// <summary>
        /// Each overload stores the workspace and its proxy first, then initializes the browser
        /// with the same workspace.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            InitializeInternal(workspace);
            m_browser.Initialize(workspace);
        }

        public void Initialize(IWorkspace workspace, IList<EventTypeData> events)
        {
            InitializeInternal(workspace);
            m_browser.Initialize(workspace, events);
        }

        public void Initialize(IWorkspace workspace, EntityType entityType)
        {
            InitializeInternal(workspace);
            m_browser.Initialize(workspace, entityType);
        }

        public void Refresh()
        {
            m_browser.Refresh();
        }

        private void ApplyBindings()
        {
            // The browser's width follows this control's actual width, so the drop-down content is
            // exactly as wide as the control.
            var browserBinding = new Binding
            {
                Source = this,
                Path = new PropertyPath(ActualWidthProperty),
                Mode = BindingMode.OneWay
            };
            m_browser.SetBinding(WidthProperty, browserBinding);

            // The drop-down's maximum height follows the browser's actual height, which the
            // constructor caps at 300.
            var comboBinding = new Binding
            {
                Source = m_browser,
                Path = new PropertyPath(ActualHeightProperty),
                Mode = BindingMode.OneWay
            };
            m_combo.SetBinding(ComboBox.MaxDropDownHeightProperty, comboBinding);
        }

        private void InitializeInternal(IWorkspace workspace)
        {
            Workspace = workspace;
            // A null workspace throws here, before the browser is initialized.
            Proxy = workspace.Proxy;
        }

        private void SubscribeComboBox()
        {
            if (m_combo != null)
            {
                m_combo.DropDownOpened += OnComboBoxDropDownOpened;
            }
        }

        private void SubscribeEntityBrowser()
        {
            if (m_browser != null)
            {
                m_browser.EventTypeDataChanged += OnBrowserEventTypeDataChanged;
                m_browser.MouseLeftButtonDown += OnBrowserMouseLeftButtonDown;
                m_browser.MouseLeftButtonUp += OnBrowserMouseLeftButtonUp;
                m_browser.SelectionChanged += OnBrowserSelectionChanged;
            }
        }

        private void UnsubscribeComboBox()
        {
            if (m_combo != null)
            {
                m_combo.DropDownOpened -= OnComboBoxDropDownOpened;
            }
        }

        private void UnsubscribeEntityBrowser()
        {
            if (m_browser != null)
            {
                m_browser.EventTypeDataChanged -= OnBrowserEventTypeDataChanged;
                m_browser.MouseLeftButtonDown -= OnBrowserMouseLeftButtonDown;
                m_browser.MouseLeftButtonUp -= OnBrowserMouseLeftButtonUp;
                m_browser.SelectionChanged -= OnBrowserSelectionChanged;
            }
        }

        /// <summary>
        /// Mirrors the browser's selected event in the closed combo box: its name becomes the
        /// displayed text and tooltip, and its image becomes the displayed image.
        /// </summary>
        private void UpdateSelection()
        {
            if (m_browser == null || Proxy == null)
            {
                return;
            }

            if (m_browser.SelectedEvent != null)
            {
                EventTypeItem selectedItem = m_browser.SelectedEvent;

                m_combo.DisplayedText = selectedItem.Name;
                m_combo.DisplayedImage = ImageProvider.GetImageSourceWPF(selectedItem.Image);
                m_combo.ToolTip = m_combo.DisplayedText;
            }
            else
            {
                // With no selected event, the text, image and tooltip are all cleared.
                m_combo.DisplayedText = null;
                m_combo.DisplayedImage = null;
                m_combo.ToolTip = null;
            }
        }
    }
}
