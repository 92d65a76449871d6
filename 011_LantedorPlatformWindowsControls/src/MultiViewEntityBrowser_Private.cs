/*
 * Holds helpers for the entity browser: a list box that turns typed keys into searches against the
 * browser's provider, an event-args wrapper carrying a browser error, and a filter that pairs a
 * text filter with an optional explicit list of entity ids. The list box must be given its browser
 * with Attach; it then follows the presenter's provider changes to set its virtualization options
 * and unhooks from the presenter on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Windows.Controls;
using Lantedor.Workspace.Interfaces;
using System.Windows.Input;
using ApplicationType = Lantedor.Synergis.Common.Enumerations.ApplicationType;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// A specialized entity browser listbox that intercepts the text input and
    /// forwards it to the browser instead of using the internal text search
    /// handling of the lower-level listbox objects.
    ///
    /// This is required because we do not get the full text collection, just a
    /// rolling window of a single character at a time, which is very slow for a
    /// data-provider driven browser.
    /// </summary>
    sealed class EntityBrowserListBox : VirtualizingListBox
    {
        /// <summary>
        /// MinValue makes the first keystroke always start a new search string.
        /// </summary>
        private DateTime m_lastTextSearchInput = DateTime.MinValue;
        private string m_textSearch = string.Empty;
        private EntityBrowser m_browser;

        public override void Dispose()
        {
            if (m_browser != null && m_browser.Presenter != null)
            {
                m_browser.Presenter.ProviderChanged -= OnBrowserProviderChanged;
                m_browser = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// On a reset of a virtualizing collection, the selection is cleared: SelectedItem in
        /// single mode, SelectedItems otherwise.
        /// </summary>
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                var collection = ItemsSource;
                if (collection != null)
                {
                    Type collectionType = collection.GetType();
                    if (collectionType.IsSubclassOfRawGeneric(typeof(Lantedor.Windows.Data.VirtualizingCollection.VirtualizingCollection<>)))
                    {
                        if (SelectionMode == System.Windows.Controls.SelectionMode.Single)
                        {
                            SelectedItem = null;
                        }
                        else
                        {
                            SelectedItems.Clear();
                        }
                    }
                }
            }

            base.OnItemsChanged(e);
        }

        /// <summary>
        /// Characters typed within three seconds of the previous one are appended to the search; a
        /// longer pause starts over. For example, "a" then "b" one second later searches "ab",
        /// while a key four seconds later searches only that key.
        /// </summary>
        protected override void OnTextInput(System.Windows.Input.TextCompositionEventArgs e)
        {
            Synergis.Windows.Controls.ITextSearchProvider provider = null;
            if (m_browser != null)
            {
                provider = m_browser.Provider as Synergis.Windows.Controls.ITextSearchProvider;
            }

            if (provider != null)
            {
                // UtcNow keeps the three-second gap unaffected by local time-zone shifts.
                DateTime now = DateTime.UtcNow;
                if (now - m_lastTextSearchInput > TimeSpan.FromSeconds(3))
                {
                    m_textSearch = string.Empty;
                }

                m_textSearch += e.Text;
                m_lastTextSearchInput = now;

                if (!String.IsNullOrEmpty(m_textSearch))
                {
                    // The provider returns the index of the match, which the list scrolls to;
                    // marking the event handled keeps the base list box from running its own
                    // search.
                    int searchResult = provider.PerformTextSearch(m_textSearch);
                    ScrollToIndex(searchResult);
                    e.Handled = true;
                }
            }
            else
            {
                // Without a text-search provider, the base list box's normal keyboard search
                // applies.
                base.OnTextInput(e);
            }
        }

        private void OnBrowserProviderChanged(object sender, EventArgs e)
        {
            AttachProvider(m_browser.Provider);
        }

        /// <summary>
        /// Applies the current provider immediately and subscribes to later provider changes;
        /// Dispose removes that subscription.
        /// </summary>
        internal void Attach(EntityBrowser browser)
        {
            m_browser = browser;
            AttachProvider(m_browser.Provider);
            m_browser.Presenter.ProviderChanged += OnBrowserProviderChanged;
        }

        /// <summary>
        /// A null provider leaves the current settings unchanged; otherwise virtual selection and
        /// deferred scrolling both follow the provider's UseDataVirtualization flag.
        /// </summary>
        private void AttachProvider(EntityBrowserProvider provider)
        {
            if (provider != null)
            {
                IsVirtualSelectionEnabled = provider.UseDataVirtualization;
                PageSize = EntityBrowserVirtualView.PageSize;
                SetValue(System.Windows.Controls.ScrollViewer.IsDeferredScrollingEnabledProperty, provider.UseDataVirtualization);
            }
        }
    }

    public class EntityBrowserErrorEventArgs : EventArgs
    {
        private readonly EntityBrowserError m_eError;

        public EntityBrowserError Error
        {
            get
            {
                return m_eError;
            }
        }

        public EntityBrowserErrorEventArgs(EntityBrowserError eError)
        {
            m_eError = eError;
        }
    }

    public class EntityBrowserFilter
    {
        private string m_textFilter;

        public IList<Guid> DataSource { get; set; }

        public IEntityTypeCollection EntityTypes { get; set; }

        public bool IsValid
        {
            get
            {
                // Valid when there is an explicit id list or non-empty text to filter by.
                return (DataSource != null || !String.IsNullOrEmpty(TextFilter));
            }
        }

        public string TextFilter
        {
            get
            {
                return m_textFilter;
            }
            // Text that parses as a Guid also sets DataSource to that single id; any other text
            // leaves DataSource as it was.
            set
            {
                m_textFilter = value;
                if (Utils.Utilities.IsGuid(value))
                {
                    var guid = new Guid(value);
                    DataSource = new List<Guid> { guid };
                }
            }
        }
    }
}
