/*
 * Provides a search box that waits 100 ms after the text stops changing and then raises
 * SearchLaunched with that text. Results come back through InsertResults, which replaces the list,
 * or AppendResults, which adds to it. Every result is kept in AllResults. The bound Results
 * collection shows at most four per category, grouped by Category through its default collection
 * view, followed by a see-all item or a no-result item. The list opens in a popup; arrow and page
 * keys move the selection, and Return or a click runs the item's action. CategoryToCountConverter
 * reads both collections to build each group's more-results text. Initialize must be called with a
 * workspace before items are executed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    /// <summary>
    /// Interaction logic for QuickSearchTextBox.xaml
    /// </summary>
    public partial class QuickSearchTextBox
    {
        #region Constants

        /// <summary>
        /// Defaults to an empty string, and every change restarts the debounce timer through
        /// OnPropertyTextSearchChanged.
        /// </summary>
        public static readonly DependencyProperty TextSearchProperty =
            DependencyProperty.Register("TextSearch", typeof(string),
            typeof(QuickSearchTextBox),
            new UIPropertyMetadata(string.Empty, OnPropertyTextSearchChanged));

        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register("Watermark", typeof(string),
            typeof(QuickSearchTextBox),
            new PropertyMetadata(TLanguage.GetString(2482)));

        /// <summary>
        /// No result item.
        /// </summary>
        private static readonly ResultItem NoResultItem = new ResultItem()
        {
            Name = TLanguage.GetString(5035)
        };
        /// <summary>
        /// See all results item.
        /// </summary>
        private readonly ResultItem SeeAllResultsItem = new ResultItem()
        {
            Name = TLanguage.GetString(9783),
            Priority = SeeAllResultsPriority
        };

        /// <summary>
        /// Marks the see-all item; ClearSearch compares against this value, so any item with this
        /// priority is treated as see-all.
        /// </summary>
        private const int SeeAllResultsPriority = 99999;

        #endregion

        #region Fields

        /// <summary>
        /// Debounce timer: each text change restarts it, and only a full 100 ms without changes
        /// launches a query.
        /// </summary>
        private readonly DispatcherTimer m_timer;
        /// <summary>
        /// Default view of Results, grouped by Category; the page-key handlers walk its Groups.
        /// </summary>
        private ICollectionView m_resultsView;

        #endregion

        #region Properties

        /// <summary>
        /// Gets all results.
        /// </summary>
        public List<KeyValuePair<string, ResultItem>> AllResults { get; private set; }

        /// <summary>
        /// Gets the Results.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ResultItem> Results { get; private set; }

        /// <summary>
        /// Gets the results collection view used to access the sorting and grouping functions.
        /// </summary>
        /// <value>The results view.</value>
        public ICollectionView ResultsView
        {
            get
            {
                return m_resultsView;
            }
        }

        /// <summary>
        /// Get or Set the text.
        /// </summary>
        public string TextSearch
        {
            get { return (string)GetValue(TextSearchProperty); }
            set { SetValue(TextSearchProperty, value); }
        }

        /// <summary>
        /// Gets or sets the watermark value.
        /// </summary>
        /// <value>The watermark value.</value>
        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        /// <summary>
        /// Gets the associated workspace.
        /// </summary>
        /// <value>The associated workspace.</value>
        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a search result was executed.
        /// </summary>
        public event EventHandler ResultExecuted;

        /// <summary>
        /// Occurs when a search was launched.
        /// </summary>
        public event EventHandler<QuickSearchEventArgs> SearchLaunched;

        #endregion

        #region Public methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public QuickSearchTextBox()
        {
            // Runs first, so the collections and the grouped view exist before the XAML is loaded.
            PreInitializeComponent();
            InitializeComponent();

            IsVisibleChanged += OnIsVisibleChanged;

            // The see-all item is a per-instance field because this action targets this box, while
            // NoResultItem is static and shared.
            SeeAllResultsItem.Execute = () =>
            {
                LaunchQuery(true);
                // Returning false keeps Execute from hiding the home page, since this action only
                // starts a full search.
                return false;
            };

            // This constructor overload starts the timer, so it is stopped at once and only typing
            // starts it.
            m_timer = new DispatcherTimer(TimeSpan.FromMilliseconds(100),
                DispatcherPriority.Background, OnTextChangedTick, Dispatcher);
            m_timer.Stop();

            // Focus given to the control is passed on to the inner text box.
            GotFocus += OnGotFocus;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Static callback for the dependency property; it forwards the change to the instance that
        /// owns it.
        /// </summary>
        private static void OnPropertyTextSearchChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as QuickSearchTextBox)?.OnTextSearchChanged();
        }

        private void OnButtonClearClicked(object sender, MouseButtonEventArgs e)
        {
            // The change goes through the debounce, so a query with empty text follows 100 ms
            // later.
            TextSearch = string.Empty;
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            m_searchTextbox.Focus();
        }

        private void OnHyperlinkMoreClicked(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.TextBlock textBlock)
            {
                // The clicked text block's Tag holds the category name, which is matched against
                // AllResults keys.
                string category = (string)textBlock.Tag;
                foreach (KeyValuePair<string, ResultItem> resultItem in AllResults.Where(item => item.Key == category))
                {
                    // Skips the items already shown, so only the hidden results of the category
                    // are added.
                    if (!Results.Contains(resultItem.Value))
                    {
                        Results.Add(resultItem.Value);
                    }
                }

                // Re-evaluates the text binding so CategoryToCountConverter now counts more than
                // four shown items and returns null.
                System.Windows.Data.BindingExpression be = textBlock.GetBindingExpression(System.Windows.Controls.TextBlock.TextProperty);
                be?.UpdateTarget();
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!IsVisible)
            {
                HideResults();
            }
        }

        private void OnResultItemPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handling the preview down event keeps the list item from its own mouse-down
            // handling; the action runs on button up.
            e.Handled = true;
        }

        private void OnResultItemPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The popup closes before the action runs.
            HideResults();
            if (sender is FrameworkElement el)
            {
                Execute(el.DataContext as ResultItem);
                // Raised after any item click, including an item with no action such as the
                // no-result item, because Execute returns early without throwing.
                ResultExecuted?.Invoke(this, EventArgs.Empty);
            }
            e.Handled = true;
        }

        private void OnResultItemMouseOver(object sender, MouseEventArgs e)
        {
            if (sender is System.Windows.Controls.ListBoxItem item)
            {
                // Hovering selects the item, so mouse and keyboard share one selection and Return
                // runs the hovered item.
                item.IsSelected = true;
            }
        }

        private void OnSearchTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                if (m_popup.IsOpen)
                {
                    // Down wraps: from the last item it goes back to index 0.
                    if (m_resultList.SelectedIndex < m_resultList.Items.Count - 1)
                    {
                        m_resultList.SelectedIndex++;
                    }
                    else
                    {
                        m_resultList.SelectedIndex = 0;
                    }
                    e.Handled = true;
                }
            }

            else if (e.Key == Key.Next) // page down
            {
                if (m_popup.IsOpen)
                {
                    bool selected = false;
                    object currentItem = m_resultsView.CurrentItem;
                    // Finds the group holding the view's current item and selects the first item
                    // of the next group. Example: with groups A (3 items) and B (2), a current
                    // item in A moves to B's first item.
                    for (int i = 0; i < m_resultsView.Groups.Count; ++i)
                    {
                        CollectionViewGroup view = (CollectionViewGroup)(m_resultsView.Groups[i]);
                        if (view.Items.Contains(currentItem))
                        {
                            if (i < m_resultsView.Groups.Count - 1) //judging the boundary
                            {
                                CollectionViewGroup nextView = (CollectionViewGroup)(m_resultsView.Groups[i + 1]);
                                if (nextView.ItemCount > 0)
                                {
                                    object moveTo = nextView.Items[0];
                                    m_resultList.SelectedItem = moveTo;
                                    selected = true;
                                    break;
                                }
                            }
                        }
                    }

                    // With no next group, for example when the current item is in the last group,
                    // selection goes to the last item.
                    if (!selected)
                    {
                        m_resultList.SelectedIndex = m_resultList.Items.Count - 1;
                    }

                    e.Handled = true;
                }
            }

            else if (e.Key == Key.Prior) // page up
            {
                if (m_popup.IsOpen)
                {
                    bool selected = false;
                    object currentItem = m_resultsView.CurrentItem;
                    for (int i = 0; i < m_resultsView.Groups.Count; ++i)
                    {
                        CollectionViewGroup view = (CollectionViewGroup)(m_resultsView.Groups[i]);
                        if (view.Items.Contains(currentItem))
                        {
                            // Selects the first item of the previous group; the first group has no
                            // previous group.
                            if (i > 0) //judging the boundary
                            {
                                CollectionViewGroup previousView = (CollectionViewGroup)(m_resultsView.Groups[i - 1]);
                                if (previousView.ItemCount > 0)
                                {
                                    object moveTo = previousView.Items[0];
                                    m_resultList.SelectedItem = moveTo;
                                    selected = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (!selected)
                    {
                        // With no previous group, selection goes to index 0.
                        m_resultList.SelectedIndex = 0;
                    }

                    e.Handled = true;
                }
            }

            else if (e.Key == Key.Up)
            {
                if (m_popup.IsOpen)
                {
                    // Up wraps: from index 0 it goes to the last item.
                    if (m_resultList.SelectedIndex > 0)
                    {
                        m_resultList.SelectedIndex--;
                    }
                    else
                    {
                        m_resultList.SelectedIndex = m_resultList.Items.Count - 1;
                    }
                    e.Handled = true;
                }
            }

            else if (e.Key == Key.Return)
            {
                // Stops any pending debounce so an earlier text change does not launch a second
                // query after this one.
                m_timer.Stop();
                if (m_resultList.SelectedIndex >= 0)
                {
                    ResultItem item = m_resultList.SelectedItem as ResultItem;
                    Execute(item);
                }
                else
                {
                    // With nothing selected, Return asks for a full search of the current text.
                    LaunchQuery(true);
                }
                HideResults();
                e.Handled = true;
            }

            else if (e.Key == Key.Escape)
            {
                // Escape empties the text, which triggers the debounced query with an empty
                // string.
                TextSearch = string.Empty;
                e.Handled = true;
            }
        }

        private void OnTextChangedTick(object sender, EventArgs e)
        {
            // Stops the timer so each pause in typing fires one query.
            m_timer.Stop();
            LaunchQuery();
        }

        private void OnTextSearchChanged()
        {
            // Stop then Start resets the interval, so the 100 ms count starts over on every
            // change.
            m_timer.Stop();
            m_timer.Start();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Appends the results.
        /// </summary>
        /// <param name="searchResults">The search results.</param>
        public void AppendResults(List<ResultItem> searchResults)
        {
            // Remove the special items before appending.
            Results.Remove(SeeAllResultsItem);
            // The special items are removed first so they stay at the end and are never added
            // twice.
            Results.Remove(NoResultItem);

            // New results have been appeared.
            bool firstListSelection = Results.Count > 0;

            // A null list gives a null count, so the comparison is false and nothing is added.
            if (searchResults?.Count > 0)
            {
                foreach (ResultItem searchResult in searchResults)
                {
                    AllResults.Add(new KeyValuePair<string, ResultItem>(searchResult.Category, searchResult));

                    // The count includes this item and earlier batches, so the four-per-category
                    // limit applies across every append. Example: counts 1 to 4 add the item to
                    // Results, and a fifth item stays only in AllResults.
                    var count = AllResults.Count(item => item.Key == searchResult.Category);

                    if (count < 5)
                    {
                        Results.Add(searchResult);
                    }
                }
            }

            if (Results.Count > 0)
            {
                // Selection is set only when the list was empty, so appending keeps the user's
                // current choice.
                if (!firstListSelection)
                {
                    // Set the first selected one initially
                    m_resultList.SelectedIndex = 0;
                }

                // The label is built from the localized format with the total count in AllResults,
                // not only the shown items.
                SeeAllResultsItem.Name = string.Format(TLanguage.GetString(9783), AllResults.Count);
                Results.Add(SeeAllResultsItem);
            }
            else
            {
                Results.Add(NoResultItem);
            }

            // Opens the popup if the control is visible and the popup is not already open.
            ShowResults();
        }

        /// <summary>
        /// Clears the results.
        /// </summary>
        public void ClearResults()
        {
            // Empties both collections and closes the popup; no query is launched.
            Results.Clear();
            AllResults.Clear();
            HideResults();
        }

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;

            // The converter sits in this control's resources and needs this box before it can
            // count results.
            CategoryToCountConverter converter = Resources["CategoryToCountConverter"] as CategoryToCountConverter;
            converter?.Initialize(this);
        }

        /// <summary>
        /// Inserts the results.
        /// </summary>
        /// <param name="searchResults">The search results.</param>
        public void InsertResults(List<ResultItem> searchResults)
        {
            // Replaces earlier results, unlike AppendResults, and always selects the first item.
            Results.Clear();

            AllResults.Clear();

            if (searchResults?.Count > 0)
            {
                foreach (ResultItem searchResult in searchResults)
                {
                    AllResults.Add(new KeyValuePair<string, ResultItem>(searchResult.Category, searchResult));

                    var count = AllResults.Count(item => item.Key == searchResult.Category);

                    // Same four-per-category limit as AppendResults, counted within this batch
                    // only because AllResults was just cleared.
                    if (count < 5)
                    {
                        Results.Add(searchResult);
                    }
                }
            }

            if (Results.Count > 0)
            {
                // Set the first selected one initially
                m_resultList.SelectedIndex = 0;
                SeeAllResultsItem.Name = string.Format(TLanguage.GetString(9783), AllResults.Count);
                Results.Add(SeeAllResultsItem);
            }
            else
            {
                // An empty or null result list shows only the shared no-result item.
                Results.Add(NoResultItem);
            }

            ShowResults();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Clears the search.
        /// </summary>
        /// <param name="result">The result.</param>
        private void ClearSearch(ResultItem result)
        {
            // Keeps the text after the see-all item, whose action has just launched a full search
            // for that text.
            if (result.Priority.Equals(SeeAllResultsPriority))
            {
                return;
            }

            TextSearch = string.Empty;
            // After a real result runs, focus leaves the search box for the previous element in
            // tab order.
            m_searchTextbox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
        }

        /// <summary>
        /// Executes the specified item.
        /// </summary>
        private void Execute(ResultItem item)
        {
            // Items with no action, such as the no-result item, do nothing.
            if (item?.Execute == null)
            {
                return;
            }

            try
            {
                Mouse.SetCursor(Cursors.AppStarting);
                bool canShowHomePage = item.Execute();
                // Workspace is cast to the Lantedor.Workspace interface, so Initialize must have
                // received an object that implements it. The item's Id is recorded as recently
                // used through the home service when that service is available.
                Synergis.Common.Interfaces.Services.IHomeService iHomeService = ((Lantedor.Workspace.IWorkspace)Workspace).Services.Get<Synergis.Common.Interfaces.Services.IHomeService>();
                iHomeService?.AddRecentlyUsed(item.Id);

                // The home page is hidden only if the action returned true and the active monitor
                // has an active page.
                if (canShowHomePage && ((Lantedor.Workspace.IWorkspace)Workspace)?.ActiveMonitor?.ActivePage != null)
                {
                    if (((Lantedor.Workspace.IWorkspace)Workspace).ActiveMonitor.Window is MonitorWindowBase monitorWindowBase)
                    {
                        monitorWindowBase.HideHomePage();
                    }
                }

                ClearSearch(item);
            }
            finally
            {
                // The arrow cursor is restored through the dispatcher at Loaded priority, so the
                // reset waits until higher-priority work already queued has run.
                Dispatcher.BeginInvoke(new Action(() => Mouse.SetCursor(Cursors.Arrow)), DispatcherPriority.Loaded, null);
            }
        }

        private void HideResults()
        {
            m_popup.IsOpen = false;
        }

        private void LaunchQuery()
        {
            LaunchQuery(false);
        }

        private void LaunchQuery(bool isFullSearch)
        {
            // With no subscriber, no search happens and no results arrive.
            if (SearchLaunched != null)
            {
                SearchLaunched(this, new QuickSearchEventArgs(TextSearch, isFullSearch));
            }
        }

        /// <summary>
        /// Creates the collections and the grouped default view that the constructor needs before
        /// InitializeComponent.
        /// </summary>
        private void PreInitializeComponent()
        {
            AllResults = new List<KeyValuePair<string, ResultItem>>();
            Results = new System.Collections.ObjectModel.ObservableCollection<ResultItem>();

            m_resultsView = CollectionViewSource.GetDefaultView(Results);
            m_resultsView.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
            m_resultsView.Refresh();
        }

        private void ShowResults()
        {
            // Opening is skipped while the control is hidden, so results that arrive then stay
            // unseen until the next show.
            if (IsVisible && !m_popup.IsOpen)
            {
                m_popup.PlacementTarget = m_searchTextbox;
                // With StaysOpen false, a click outside the popup closes it.
                m_popup.StaysOpen = false;
                m_popup.IsOpen = true;
            }
        }

        #endregion

        #region Inner classes

        /// <summary>
        /// Result item.
        /// </summary>
        public class ResultItem
        {
            /// <summary>
            /// Gets or sets category.
            /// </summary>
            public string Category { get; set; }

            /// <summary>
            /// Gets or sets execute action.
            /// </summary>
            public Func<bool> Execute { get; set; }

            /// <summary>
            /// Gets or sets icon.
            /// </summary>
            public ImageSource Icon { get; set; }

            /// <summary>
            /// Gets or sets id.
            /// </summary>
            public Guid Id { get; set; }

            /// <summary>
            /// Gets or sets name.
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Gets or sets priority.
            /// </summary>
            public int Priority { get; set; }
        }

        #endregion
    }

    /// <summary>
    /// Properties binding converter class between categories and their items.
    /// </summary>
    public class CategoryToCountConverter : IValueConverter
    {
        #region Fields

        /// <summary>
        /// Localized format for the more-results text, loaded once for all instances in the static
        /// constructor.
        /// </summary>
        private static readonly string s_moreResultsString;
        /// <summary>
        /// Set by Initialize; Convert reads this box's collections, so Initialize must run before
        /// any binding is evaluated.
        /// </summary>
        private QuickSearchTextBox m_textbox;

        #endregion

        #region Constructors

        static CategoryToCountConverter()
        {
            s_moreResultsString = TLanguage.GetString(9784);
        }

        #endregion

        #region Public method

        /// <summary>
        /// Converts a value.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // A null category gives no text.
            if (value == null)
            {
                return null;
            }

            string category = (string)value;
            // More than four shown items means the category was expanded through the more link, so
            // no text is needed.
            int count = m_textbox.Results.Count(item => item.Category == category);
            if (count > 4)
            {
                return null;
            }
            else
            {
                // Counts every result of the category, including the hidden ones. Example: 6
                // results with 4 shown gives a count of 2 in the text.
                int count1 = m_textbox.AllResults.Count(item => item.Key == category);
                if (count1 > 4)
                {
                    return string.Format(s_moreResultsString, count1 - 4);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // One-way only: the text cannot be turned back into a category.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Initializes the specified textbox.
        /// </summary>
        /// <param name="textbox">The textbox.</param>
        public void Initialize(QuickSearchTextBox textbox)
        {
            // Called from QuickSearchTextBox.Initialize.
            m_textbox = textbox;
        }

        #endregion
    }

    /// <summary>
    /// Quick search event arguments.
    /// </summary>
    public class QuickSearchEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets a value indicating whether the event wants to search the all content.
        /// </summary>
        /// <remarks>False by default.</remarks>
        public bool IsFullSearch { get; private set; }

        /// <summary>
        /// Gets the filter text.
        /// </summary>
        public string Text { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a quick search event args.
        /// </summary>
        /// <param name="text">The filter text.</param>
        public QuickSearchEventArgs(string text)
        {
            // IsFullSearch keeps its default of false with this constructor.
            Text = text;
        }

        /// <summary>
        /// Creates a quick search event args.
        /// </summary>
        /// <param name="text">The filter text.</param>
        /// <param name="isFullSearch">Indicates if the search request is a full search.</param>
        public QuickSearchEventArgs(string text, bool isFullSearch)
            : this(text)
        {
            // The text is set first by the chained constructor, then the full-search flag.
            IsFullSearch = isFullSearch;
        }

        #endregion
    }
}
