using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Tabs of configuration items that the user adds (through a last "add" tab) and removes (with the Delete key),
    /// within a minimum and a maximum count; default tabs cannot be removed.
    /// </summary>
    public class ConfigurationTabControl : ContentControl, IDisposable
    {
        public static readonly DependencyProperty IsAddSupportedProperty = DependencyProperty.Register("IsAddSupported", typeof(bool), typeof(ConfigurationTabControl), new PropertyMetadata(true, OnPropertyAddTabChanged));

        public static readonly DependencyProperty IsRemoveSupportedProperty = DependencyProperty.Register("IsRemoveSupported", typeof(bool), typeof(ConfigurationTabControl), new PropertyMetadata(true));

        public static readonly DependencyProperty MaximumCountProperty = DependencyProperty.Register("MaximumCount", typeof(int), typeof(ConfigurationTabControl), new PropertyMetadata(int.MaxValue, OnPropertyAddTabChanged));

        public static readonly DependencyProperty MinimumCountProperty = DependencyProperty.Register("MinimumCount", typeof(int), typeof(ConfigurationTabControl), new PropertyMetadata(0));

        private readonly ObservableCollection<ConfigurationTabItem> m_items = new ObservableCollection<ConfigurationTabItem>();
        private readonly ConfigurationTabItem m_addTab = new ConfigurationTabItem { IsAddTab = true, ItemName = "+" };
        private readonly TabControl m_tabControl = new TabControl();
        private int m_selectedIndex = -1;

        public ConfigurationTabControl()
        {
            m_addTab.PreviewMouseLeftButtonDown += OnAddTabMouseLeftButtonDown;
            m_tabControl.SelectionChanged += OnTabControlSelectionChanged;
            m_tabControl.KeyDown += OnTabControlKeyDown;
            Content = m_tabControl;
            UpdateAddTab();
        }

        public event EventHandler<MouseButtonEventArgs> AddTabClicked;

        public event EventHandler<TabItemAddedEventArgs> ItemAdded;

        public event EventHandler<TabItemRemovedEventArgs> ItemRemoved;

        public event EventHandler<TabSelectionChangedEventArgs> SelectionChanged;

        public string AddTabHeaderText
        {
            get { return m_addTab.ItemName; }
            set { m_addTab.ItemName = value; }
        }

        public bool CanAddItems => IsAddSupported && Count < MaximumCount;

        public int Count => m_items.Count;

        public bool IsAddSupported
        {
            get { return (bool)GetValue(IsAddSupportedProperty); }
            set { SetValue(IsAddSupportedProperty, value); }
        }

        /// <summary>
        /// While set, added tabs are not selected.
        /// </summary>
        public bool IsInitializing { get; set; }

        public bool IsRemoveSupported
        {
            get { return (bool)GetValue(IsRemoveSupportedProperty); }
            set { SetValue(IsRemoveSupportedProperty, value); }
        }

        /// <summary>
        /// The tabs of the items, the add tab excepted.
        /// </summary>
        public ReadOnlyObservableCollection<ConfigurationTabItem> Items => new ReadOnlyObservableCollection<ConfigurationTabItem>(m_items);

        public int MaximumCount
        {
            get { return (int)GetValue(MaximumCountProperty); }
            set { SetValue(MaximumCountProperty, value); }
        }

        public int MinimumCount
        {
            get { return (int)GetValue(MinimumCountProperty); }
            set { SetValue(MinimumCountProperty, value); }
        }

        public ConfigurationTabItem SelectedItem => m_tabControl.SelectedItem is ConfigurationTabItem item && !item.IsAddTab ? item : null;

        public Dock TabsPosition
        {
            get { return m_tabControl.TabStripPlacement; }
            set { m_tabControl.TabStripPlacement = value; }
        }

        public void AddDefaultItem(ConfigurationTabItem item)
        {
            item.IsDefault = true;
            AddItem(item);
        }

        public void AddItem(ConfigurationTabItem item)
        {
            if (!CanAddItems || m_items.Contains(item))
            {
                return;
            }
            m_items.Add(item);
            m_tabControl.Items.Insert(m_items.Count - 1, item);
            UpdateAddTab();
            ItemAdded?.Invoke(this, new TabItemAddedEventArgs(m_items.Count - 1));
            if (!IsInitializing)
            {
                SelectItem(m_items.Count - 1);
            }
        }

        /// <summary>
        /// Removes every tab, the last first.
        /// </summary>
        public void Clear()
        {
            for (int index = m_items.Count - 1; index >= 0; index--)
            {
                RemoveAt(index);
            }
        }

        public void Dispose()
        {
            Clear();
            m_addTab.PreviewMouseLeftButtonDown -= OnAddTabMouseLeftButtonDown;
            m_tabControl.SelectionChanged -= OnTabControlSelectionChanged;
            m_tabControl.KeyDown -= OnTabControlKeyDown;
        }

        /// <summary>
        /// The content shown in the tab at the index.
        /// </summary>
        public object GetItemControl(int index)
        {
            return index >= 0 && index < m_items.Count ? m_items[index].Content : null;
        }

        /// <summary>
        /// Removes the tab at the index, unless removing is not supported, the tab is a default one or the minimum count is reached.
        /// </summary>
        public void RemoveItem(int index)
        {
            if (IsRemoveSupported && index >= 0 && index < m_items.Count && !m_items[index].IsDefault && m_items.Count > MinimumCount)
            {
                RemoveAt(index);
            }
        }

        public void SelectItem(int index)
        {
            if (index >= 0 && index < m_items.Count)
            {
                m_tabControl.SelectedItem = m_items[index];
            }
        }

        private static void OnPropertyAddTabChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ConfigurationTabControl)d).UpdateAddTab();
        }

        private void OnAddTabMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AddTabClicked?.Invoke(this, e);
            e.Handled = true;
        }

        private void OnTabControlKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete && SelectedItem != null)
            {
                RemoveItem(m_items.IndexOf(SelectedItem));
                e.Handled = true;
            }
        }

        private void OnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!ReferenceEquals(e.OriginalSource, m_tabControl))
            {
                return;
            }
            ConfigurationTabItem item = SelectedItem;
            int index = item != null ? m_items.IndexOf(item) : -1;
            if (item == null && m_tabControl.SelectedItem == m_addTab)
            {
                // The add tab is not a page: the previous tab stays selected.
                SelectItem(m_selectedIndex);
                return;
            }
            if (index != m_selectedIndex)
            {
                m_selectedIndex = index;
                SelectionChanged?.Invoke(this, new TabSelectionChangedEventArgs(item, index));
            }
        }

        private void RemoveAt(int index)
        {
            ConfigurationTabItem item = m_items[index];
            m_items.RemoveAt(index);
            m_tabControl.Items.Remove(item);
            UpdateAddTab();
            ItemRemoved?.Invoke(this, new TabItemRemovedEventArgs(index));
        }

        private void UpdateAddTab()
        {
            bool shown = m_tabControl.Items.Contains(m_addTab);
            if (CanAddItems && !shown)
            {
                m_tabControl.Items.Add(m_addTab);
            }
            else if (!CanAddItems && shown)
            {
                m_tabControl.Items.Remove(m_addTab);
            }
        }
    }
}
