/*
 * Displays a string and shows every occurrence of a search string in it as a differently coloured
 * run. When the template is applied, the control finds its inner TextBlock. UpdateHighlight then
 * rebuilds that block's inlines from alternating plain and highlighted pieces cut from the
 * original text, so the original casing is kept even when matching ignores case. Changes to
 * any property with a callback rebuild the runs and invalidate the visual. OnRender writes the
 * plain text into the inner block when highlighting is
 * off or there is nothing to search for.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls.HighlightedTextBlock
{
    /// <summary>
    /// Highlights search words.
    /// </summary>
    public class HighlightedTextBlock : Control
    {
        /// <summary>
        /// Needed for XAML binding
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(HighlightedTextBlock), new UIPropertyMetadata(Brushes.White, OnForegroundChangedCallBack));

        /// <summary>
        /// Needed for XAML binding
        /// </summary>
        public static readonly DependencyProperty HighlightBackgroundProperty = DependencyProperty.Register("HighlightBackground", typeof(Brush), typeof(HighlightedTextBlock), new UIPropertyMetadata(Brushes.LemonChiffon, UpdateControlCallBack));

        /// <summary>
        /// Needed for XAML binding
        /// </summary>
        public static readonly DependencyProperty HighlightForegroundProperty = DependencyProperty.Register("HighlightForeground", typeof(Brush), typeof(HighlightedTextBlock), new UIPropertyMetadata(Brushes.Black, UpdateControlCallBack));

        /// <summary>
        /// Needed for XAML binding
        /// </summary>
        public static readonly DependencyProperty IsHighlightProperty = DependencyProperty.Register("IsHighlight", typeof(bool), typeof(HighlightedTextBlock), new UIPropertyMetadata(true, UpdateControlCallBack));

        /// <summary>
        /// Needed for XAML binding
        /// </summary>
        public static readonly DependencyProperty IsMatchCaseProperty = DependencyProperty.Register("IsMatchCase", typeof(bool), typeof(HighlightedTextBlock), new UIPropertyMetadata(false, UpdateControlCallBack));

        /// <summary>
        /// Needed for XAML binding
        /// </summary>
        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.Register("SearchText", typeof(string), typeof(HighlightedTextBlock), new UIPropertyMetadata(string.Empty, OnPropertySearchTextChanged));

        /// <summary>
        /// Needed for XAML binding
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(HighlightedTextBlock), new UIPropertyMetadata(string.Empty, UpdateControlCallBack));

        /// <summary>
        /// Needed for XAML binding
        /// </summary>
        public static readonly DependencyProperty TextTrimmingProperty = DependencyProperty.Register("TextTrimming", typeof(TextTrimming), typeof(HighlightedTextBlock), new UIPropertyMetadata(TextTrimming.CharacterEllipsis));

        /// <summary>
        /// Needed for XAML binding
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(HighlightedTextBlock), new UIPropertyMetadata(TextWrapping.Wrap));

        /// <summary>
        /// Displayed TextBlock who get inline runs for highlighting
        /// </summary>
        private TextBlock m_displayTextBlock;

        /// <summary>
        /// Gets or sets the color of the text.
        /// </summary>
        /// <value>The color of the text.</value>
        public Brush Foreground
        {
            get
            {
                return (Brush)GetValue(ForegroundProperty);
            }
            set
            {
                SetValue(ForegroundProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the highlight color.
        /// </summary>
        /// <value>The highlight color.</value>
        public Brush HighlightBackground
        {
            get
            {
                return (Brush)GetValue(HighlightBackgroundProperty);
            }
            set
            {
                SetValue(HighlightBackgroundProperty, value);
            }
        }

        /// <summary>
        /// Foreground text highlight
        /// </summary>
        /// <value>The highlight foreground.</value>
        public Brush HighlightForeground
        {
            get
            {
                return (Brush)GetValue(HighlightForegroundProperty);
            }
            set
            {
                SetValue(HighlightForegroundProperty, value);
            }
        }

        /// <summary>
        /// Toggle highlight
        /// </summary>
        public bool IsHighlight
        {
            get
            {
                return (bool)GetValue(IsHighlightProperty);
            }
            set
            {
                SetValue(IsHighlightProperty, value);
            }
        }

        /// <summary>
        /// Toggle match case
        /// </summary>
        public bool IsMatchCase
        {
            get
            {
                return (bool)GetValue(IsMatchCaseProperty);
            }
            set
            {
                SetValue(IsMatchCaseProperty, value);
            }
        }

        /// <summary>
        /// String to be highlighted in Text
        /// </summary>
        public string SearchText
        {
            get
            {
                return (string)GetValue(SearchTextProperty);
            }
            set
            {
                SetValue(SearchTextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the text;
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        /// <summary>
        /// Text trimming property
        /// </summary>
        public TextTrimming TextTrimming
        {
            get
            {
                return (TextTrimming)GetValue(TextTrimmingProperty);
            }
            set
            {
                SetValue(TextTrimmingProperty, value);
            }
        }

        /// <summary>
        /// Text wrapping property
        /// </summary>
        public TextWrapping TextWrapping
        {
            get
            {
                return (TextWrapping)GetValue(TextWrappingProperty);
            }
            set
            {
                SetValue(TextWrappingProperty, value);
            }
        }

        static HighlightedTextBlock()
        {
            try
            {
                // Merges the control's generic style dictionary into the running application's
                // resources so the default style can be found. With no current Application nothing
                // is merged, and any failure while loading is swallowed so type initialization
                // still completes.
                var resourceDictionary = new ResourceDictionary();
                resourceDictionary.Source = new Uri(@"pack://application:,,,/Lantedor.Platform.Windows.Controls;Component/HighlightedTextBlock/HighlightedTextBlock.Generic.xaml", UriKind.RelativeOrAbsolute);
                if (Application.Current != null)
                {
                    Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
                }
            }
            catch { }
            // Makes WPF look up the default style keyed by this type; it runs whether or not the
            // merge above succeeded.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HighlightedTextBlock), new FrameworkPropertyMetadata(typeof(HighlightedTextBlock)));
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Mendatory call for this method
            base.OnApplyTemplate();
            // The template must contain a TextBlock named PART_TEXT. If it is missing or of
            // another type, the field stays null and both UpdateHighlight and OnRender do nothing
            // further.
            this.m_displayTextBlock = this.Template.FindName("PART_TEXT", this) as TextBlock;
            // Runs are built here because any SearchText or Foreground change that arrived before
            // the template existed returned early in UpdateHighlight.
            this.UpdateHighlight();
        }

        private static void OnPropertySearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var hightlightedTextBlock = d as HighlightedTextBlock;

            hightlightedTextBlock?.OnSearchTextChanged();
        }

        /// <summary>
        /// When overridden in a derived class, participates in rendering operations that are directed by the layout system. The rendering instructions for this element are not used directly when this method is invoked, and are instead preserved for later asynchronous use by layout and drawing.
        /// </summary>
        /// <param name="drawingContext">The drawing instructions for a specific element. This context is provided to the layout system.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Control is not yet applied (style stil not applied)
            if (this.m_displayTextBlock == null)
            {
                return;
            }

            // Empty or null Text clears the inner block before the base rendering runs.
            if (string.IsNullOrEmpty(this.Text))
            {
                this.m_displayTextBlock.Text = string.Empty;
                base.OnRender(drawingContext);
                return;
            }

            // When highlighting is off or SearchText is empty, assigning Text replaces any runs
            // built earlier by UpdateHighlight with one plain string. Otherwise the runs already
            // in the inner block are left as they are.
            if (!this.IsHighlight || string.IsNullOrEmpty(this.SearchText))
            {
                this.m_displayTextBlock.Text = this.Text;
                base.OnRender(drawingContext);
                return;
            }

            base.OnRender(drawingContext);
        }

        /// <summary>
        /// Shared change callback for most properties. It rebuilds the highlight runs and
        /// schedules a new render, which can reach OnRender's plain-text path.
        /// </summary>
        private static void UpdateControlCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var hightlightedTextBlock = d as HighlightedTextBlock;
            hightlightedTextBlock?.UpdateHighlight();
            hightlightedTextBlock?.InvalidateVisual();
        }

        private static void OnForegroundChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var hightlightedTextBlock = d as HighlightedTextBlock;
            if (hightlightedTextBlock == null)
            {
                return;
            }
            // Foreground is also the brush of the non-highlighted runs, so the runs are rebuilt
            // before the redraw.
            hightlightedTextBlock.UpdateHighlight();
            hightlightedTextBlock.InvalidateVisual();
        }

        /// <summary>
        /// Returns null for an empty or null piece so callers can skip it, for example the empty
        /// prefix when a match starts at index 0. Highlighted runs take the highlight brushes, and
        /// plain runs copy the control's own Background and Foreground at the moment they are
        /// built.
        /// </summary>
        private Run GenerateRun(string searchedString, bool isHighlight)
        {
            if (!string.IsNullOrEmpty(searchedString))
            {
                var innerRun = new Run(searchedString) { Background = isHighlight ? this.HighlightBackground : this.Background, Foreground = isHighlight ? this.HighlightForeground : this.Foreground };
                return innerRun;
            }
            return null;
        }

        private void OnSearchTextChanged()
        {
            this.UpdateHighlight();
        }

        private void UpdateHighlight()
        {
            // Without the inner block, any text or a search string there is nothing to split, and
            // the existing inlines are kept.
            if (this.m_displayTextBlock == null || string.IsNullOrEmpty(this.Text) || string.IsNullOrEmpty(this.SearchText))
            {
                this.InvalidateVisual();
                return;
            }
            string searchString = this.SearchText;

            // Reset inner run
            this.m_displayTextBlock.Inlines.Clear();

            // Raw string
            string modifiedSearchString = this.IsMatchCase ? searchString : searchString.ToUpper();
            // Without case matching, both strings are upper-cased so the ordinal search ignores
            // case. The pieces are still cut from availableString at the indices found in the
            // searched copy, which keeps the displayed characters as typed.
            string modifiedAvailableString = this.IsMatchCase ? this.Text : this.Text.ToUpper();
            string availableString = this.Text;
            Run textRun;

            // Search for SearchedString in ModifiedAvailableString (this string can be MatchCased or completely Uppered)
            while (!string.IsNullOrEmpty(modifiedSearchString) && modifiedAvailableString.IndexOf(modifiedSearchString, StringComparison.Ordinal) >= 0)
            {

                // Worked example: Text "Foo food", SearchText "fo", no case matching. Searching
                // "FO" in "FOO FOOD" gives 0: the empty prefix is skipped, "Fo" is highlighted,
                // and both strings drop 2 characters. Searching "O FOOD" then gives 2: plain "o ",
                // highlighted "fo", leaving "od" for the tail after the loop.
                int startIndex = modifiedAvailableString.IndexOf(modifiedSearchString, StringComparison.Ordinal);

                // Not highlighted
                textRun = this.GenerateRun(availableString.Substring(0, startIndex), false);
                if (textRun != null)
                {
                    this.m_displayTextBlock.Inlines.Add(textRun);
                }

                // Highlighted
                textRun = this.GenerateRun(availableString.Substring(startIndex, modifiedSearchString.Length), true);
                if (textRun != null)
                {
                    this.m_displayTextBlock.Inlines.Add(textRun);
                }

                // Both copies advance by the same amount, past the match, so they stay aligned.
                // Because the search string is non-empty, each pass shortens them and the loop
                // ends. Matches never overlap.
                modifiedAvailableString = modifiedAvailableString.Substring(startIndex + modifiedSearchString.Length);
                availableString = availableString.Substring(startIndex + modifiedSearchString.Length);
            }

            // The tail after the last match, or the whole text when nothing matched. It is skipped
            // if empty.
            textRun = this.GenerateRun(availableString, false);
            if (textRun != null)
            {
                this.m_displayTextBlock.Inlines.Add(textRun);
            }

            this.InvalidateVisual();
        }
    }
}
