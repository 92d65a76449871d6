using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls.EmailNotification
{
    /// <summary>
    /// Formats the text of an e-mail template being edited: applies the chosen font, size, colour and style to the
    /// selection, shows those of the selection, and turns the document into HTML or plain text and back.
    /// </summary>
    public class EmailTemplateEditorPresenter : DependencyObject
    {
        public static readonly DependencyProperty SelectedFontColorProperty = DependencyProperty.Register("SelectedFontColor", typeof(Color), typeof(EmailTemplateEditorPresenter), new PropertyMetadata(Colors.Black));

        public static readonly DependencyProperty SelectedFontFamilyProperty = DependencyProperty.Register("SelectedFontFamily", typeof(FontFamily), typeof(EmailTemplateEditorPresenter), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedFontSizeProperty = DependencyProperty.Register("SelectedFontSize", typeof(double), typeof(EmailTemplateEditorPresenter), new PropertyMetadata(12.0));

        private static readonly Regex s_tagPattern = new Regex(@"<(/?)([a-zA-Z0-9]+)([^>]*)>|([^<]+)", RegexOptions.Singleline);

        private static readonly Regex s_attributePattern = new Regex(@"(\w[\w-]*)\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))");

        public EmailTemplateEditorPresenter()
        {
            FontSizes = new List<double> { 8, 9, 10, 11, 12, 14, 16, 18, 20, 24, 28, 36, 48, 72 };
        }

        /// <summary>
        /// Gets or sets whether Export writes HTML when asked for it (otherwise only plain text is written).
        /// </summary>
        public bool MustExportAsHtml { get; set; }

        /// <summary>
        /// Gets whether the text changed since the template was imported.
        /// </summary>
        public bool IsModified { get; private set; }

        public List<double> FontSizes { get; }

        public Color SelectedFontColor
        {
            get { return (Color)GetValue(SelectedFontColorProperty); }
            set { SetValue(SelectedFontColorProperty, value); }
        }

        public FontFamily SelectedFontFamily
        {
            get { return (FontFamily)GetValue(SelectedFontFamilyProperty); }
            set { SetValue(SelectedFontFamilyProperty, value); }
        }

        public double SelectedFontSize
        {
            get { return (double)GetValue(SelectedFontSizeProperty); }
            set { SetValue(SelectedFontSizeProperty, value); }
        }

        /// <summary>
        /// Reads the font of the selection into the selected font properties.
        /// </summary>
        public void ProcessTextSelection(TextRange selection)
        {
            if (selection == null)
            {
                return;
            }
            if (selection.GetPropertyValue(TextElement.FontSizeProperty) is double size)
            {
                SelectedFontSize = size;
            }
            if (selection.GetPropertyValue(TextElement.ForegroundProperty) is SolidColorBrush brush)
            {
                SelectedFontColor = brush.Color;
            }
            if (selection.GetPropertyValue(TextElement.FontFamilyProperty) is FontFamily family)
            {
                SelectedFontFamily = family;
            }
        }

        public void HandleTextChange()
        {
            IsModified = true;
        }

        public void UpdateFontColorOfTextSelection(TextRange selection)
        {
            selection?.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(SelectedFontColor));
        }

        public void UpdateFontFamilyOfTextSelection(TextRange selection)
        {
            if (selection != null && SelectedFontFamily != null)
            {
                selection.ApplyPropertyValue(TextElement.FontFamilyProperty, SelectedFontFamily);
            }
        }

        public void UpdateFontSizeOfTextSelection(TextRange selection)
        {
            selection?.ApplyPropertyValue(TextElement.FontSizeProperty, SelectedFontSize);
        }

        public void ToogleFontWeightOfTextSelection(TextRange selection)
        {
            Toggle(selection, TextElement.FontWeightProperty, FontWeights.Bold, FontWeights.Normal);
        }

        public void ToogleFontItalicsOfTextSelection(TextRange selection)
        {
            Toggle(selection, TextElement.FontStyleProperty, FontStyles.Italic, FontStyles.Normal);
        }

        public void ToogleFontUnderlineOfTextSelection(TextRange selection)
        {
            if (selection == null)
            {
                return;
            }
            bool isUnderlined = selection.GetPropertyValue(Inline.TextDecorationsProperty) is TextDecorationCollection decorations && decorations.Count > 0;
            selection.ApplyPropertyValue(Inline.TextDecorationsProperty, isUnderlined ? null : TextDecorations.Underline);
        }

        /// <summary>
        /// Puts <paramref name="content"/> (HTML or plain text) at <paramref name="range"/>.
        /// </summary>
        public void Import(TextRange range, string content, bool isHtml)
        {
            if (isHtml)
            {
                ImportAsHtml(range, content);
            }
            else
            {
                range.Text = content ?? string.Empty;
            }
            IsModified = false;
        }

        /// <summary>
        /// The range as HTML (paragraphs, line breaks and the font, size, colour and style of each run) or as plain text.
        /// </summary>
        public string Export(TextRange range, bool asHtml)
        {
            if (!asHtml || !MustExportAsHtml)
            {
                return range.Text;
            }
            var html = new StringBuilder();
            FlowDocument document = range.Start.Paragraph?.Parent as FlowDocument ?? range.Start.DocumentStart.Parent as FlowDocument;
            IEnumerable<Block> blocks = document != null ? (IEnumerable<Block>)document.Blocks : new Block[0];
            foreach (Block block in blocks)
            {
                if (block is Paragraph paragraph)
                {
                    html.Append("<p>");
                    WriteInlines(html, paragraph.Inlines);
                    html.Append("</p>");
                }
            }
            return html.ToString();
        }

        /// <summary>
        /// Puts the HTML of a template at <paramref name="range"/>: each paragraph (p, div) as a paragraph, br as a line
        /// break, b/strong, i/em, u and the font and span styles as the font of their text.
        /// </summary>
        public static void ImportAsHtml(TextRange range, string html)
        {
            FlowDocument document = range.Start.DocumentStart.Parent as FlowDocument;
            if (document == null)
            {
                range.Text = WebUtility.HtmlDecode(Regex.Replace(html ?? string.Empty, "<[^>]+>", string.Empty));
                return;
            }
            document.Blocks.Clear();
            var paragraph = new Paragraph();
            var styles = new Stack<Span>();
            InlineCollection target = paragraph.Inlines;
            foreach (Match match in s_tagPattern.Matches(html ?? string.Empty))
            {
                if (match.Groups[4].Success)
                {
                    string text = WebUtility.HtmlDecode(Regex.Replace(match.Groups[4].Value, @"[\r\n]+", string.Empty));
                    if (text.Length > 0)
                    {
                        target.Add(new Run(text));
                    }
                    continue;
                }
                bool isClosing = match.Groups[1].Value == "/";
                string tag = match.Groups[2].Value.ToLowerInvariant();
                switch (tag)
                {
                    case "p":
                    case "div":
                        if (paragraph.Inlines.Count > 0 || isClosing)
                        {
                            document.Blocks.Add(paragraph);
                            paragraph = new Paragraph();
                            styles.Clear();
                            target = paragraph.Inlines;
                        }
                        break;
                    case "br":
                        target.Add(new LineBreak());
                        break;
                    case "b":
                    case "strong":
                    case "i":
                    case "em":
                    case "u":
                    case "span":
                    case "font":
                        if (isClosing)
                        {
                            if (styles.Count > 0)
                            {
                                styles.Pop();
                                target = styles.Count > 0 ? styles.Peek().Inlines : paragraph.Inlines;
                            }
                        }
                        else
                        {
                            Span span = CreateSpan(tag, match.Groups[3].Value);
                            target.Add(span);
                            styles.Push(span);
                            target = span.Inlines;
                        }
                        break;
                }
            }
            if (paragraph.Inlines.Count > 0 || document.Blocks.Count == 0)
            {
                document.Blocks.Add(paragraph);
            }
        }

        private static Span CreateSpan(string tag, string attributes)
        {
            var span = new Span();
            switch (tag)
            {
                case "b":
                case "strong":
                    span.FontWeight = FontWeights.Bold;
                    break;
                case "i":
                case "em":
                    span.FontStyle = FontStyles.Italic;
                    break;
                case "u":
                    span.TextDecorations = TextDecorations.Underline;
                    break;
            }
            foreach (Match attribute in s_attributePattern.Matches(attributes))
            {
                string name = attribute.Groups[1].Value.ToLowerInvariant();
                string value = attribute.Groups[2].Success ? attribute.Groups[2].Value : attribute.Groups[3].Success ? attribute.Groups[3].Value : attribute.Groups[4].Value;
                if (name == "style")
                {
                    foreach (string declaration in value.Split(';'))
                    {
                        int colon = declaration.IndexOf(':');
                        if (colon > 0)
                        {
                            ApplyStyle(span, declaration.Substring(0, colon).Trim().ToLowerInvariant(), declaration.Substring(colon + 1).Trim());
                        }
                    }
                }
                else if (name == "color")
                {
                    ApplyStyle(span, "color", value);
                }
                else if (name == "face")
                {
                    ApplyStyle(span, "font-family", value);
                }
            }
            return span;
        }

        private static void ApplyStyle(Span span, string property, string value)
        {
            try
            {
                switch (property)
                {
                    case "color":
                        span.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(value));
                        break;
                    case "font-size":
                        double points = double.Parse(value.Replace("pt", string.Empty).Replace("px", string.Empty), CultureInfo.InvariantCulture);
                        span.FontSize = value.EndsWith("pt", StringComparison.OrdinalIgnoreCase) ? points * 96 / 72 : points;
                        break;
                    case "font-family":
                        span.FontFamily = new FontFamily(value.Trim('\'', '"'));
                        break;
                    case "font-weight":
                        span.FontWeight = value == "bold" ? FontWeights.Bold : FontWeights.Normal;
                        break;
                    case "font-style":
                        span.FontStyle = value == "italic" ? FontStyles.Italic : FontStyles.Normal;
                        break;
                    case "text-decoration":
                        if (value.Contains("underline"))
                        {
                            span.TextDecorations = TextDecorations.Underline;
                        }
                        break;
                }
            }
            catch (FormatException)
            {
                // A style the template writes wrongly is left out; the text keeps the surrounding font.
            }
        }

        private static void WriteInlines(StringBuilder html, InlineCollection inlines)
        {
            foreach (Inline inline in inlines)
            {
                if (inline is LineBreak)
                {
                    html.Append("<br/>");
                }
                else if (inline is Run run)
                {
                    WriteStyled(html, run, () => html.Append(WebUtility.HtmlEncode(run.Text)));
                }
                else if (inline is Span span)
                {
                    WriteStyled(html, span, () => WriteInlines(html, span.Inlines));
                }
            }
        }

        private static void WriteStyled(StringBuilder html, Inline inline, Action writeContent)
        {
            var style = new StringBuilder();
            if (inline.ReadLocalValue(TextElement.FontFamilyProperty) is FontFamily family)
            {
                style.AppendFormat(CultureInfo.InvariantCulture, "font-family:{0};", family.Source);
            }
            if (inline.ReadLocalValue(TextElement.FontSizeProperty) is double size)
            {
                style.AppendFormat(CultureInfo.InvariantCulture, "font-size:{0}pt;", Math.Round(size * 72 / 96, 1));
            }
            if (inline.ReadLocalValue(TextElement.ForegroundProperty) is SolidColorBrush brush)
            {
                style.AppendFormat(CultureInfo.InvariantCulture, "color:#{0:X2}{1:X2}{2:X2};", brush.Color.R, brush.Color.G, brush.Color.B);
            }
            if (inline.ReadLocalValue(TextElement.FontWeightProperty) is FontWeight weight && weight == FontWeights.Bold)
            {
                style.Append("font-weight:bold;");
            }
            if (inline.ReadLocalValue(TextElement.FontStyleProperty) is FontStyle fontStyle && fontStyle == FontStyles.Italic)
            {
                style.Append("font-style:italic;");
            }
            if (inline.ReadLocalValue(Inline.TextDecorationsProperty) is TextDecorationCollection decorations && decorations.Count > 0)
            {
                style.Append("text-decoration:underline;");
            }
            if (style.Length == 0)
            {
                writeContent();
                return;
            }
            html.Append("<span style=\"").Append(style).Append("\">");
            writeContent();
            html.Append("</span>");
        }

        private static void Toggle(TextRange selection, DependencyProperty property, object onValue, object offValue)
        {
            if (selection == null)
            {
                return;
            }
            object current = selection.GetPropertyValue(property);
            selection.ApplyPropertyValue(property, Equals(current, onValue) ? offValue : onValue);
        }
    }
}
