using Lantedor.Platform.Common.Core.Email;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Config;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace Lantedor.Platform.Windows.Controls.EmailNotification
{
    /// <summary>
    /// Logique d'interaction pour EmailComposerDlg.xaml
    /// </summary>
    public partial class EmailComposerDlg : WorkspaceWindow
    {
        #region Members

        private EntityType m_conditionalEntityType;
        private EntityType m_entityType;
        private EventTypeData m_eventTypeData;
        private bool m_isValidating;
        private bool m_isMessageValidationPending;
        private bool m_isSubjectValidationPending;
        private TextSelection m_lastTextSelection;
        private System.Threading.Timer m_validationTimer;
        private RoutedEventHandler m_pasteSubjectHandler;

        // Set when the user pastes into the subject text box, so that the pasted
        // content is re-imported as plain text on the next text change.
        private bool m_hasPastedInSubject = false;
        private bool m_isHandlingPaste = false;

        #endregion

        #region Static fields

        public static readonly DependencyProperty ImageAttachmentsProperty =
            DependencyProperty.Register("ImageAttachments", typeof(ObservableCollection<string>), typeof(EmailComposerDlg),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ImageFieldsMenuProperty =
            DependencyProperty.Register("ImageFieldsMenu", typeof(ContextMenu), typeof(EmailComposerDlg),
            new PropertyMetadata(null));


        public static readonly DependencyProperty IsE2AProperty =
            DependencyProperty.Register("IsE2A", typeof(bool), typeof(EmailComposerDlg),
            new PropertyMetadata(false));

        public static readonly DependencyProperty MessageFieldMenuProperty =
            DependencyProperty.Register("MessageFieldMenu", typeof(ContextMenu), typeof(EmailComposerDlg));

        public static readonly DependencyProperty PresenterProperty =
            DependencyProperty.Register("Presenter", typeof(EmailTemplateEditorPresenter), typeof(EmailComposerDlg),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="SelectedImageFile"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedImageFileProperty =
            DependencyProperty.Register("SelectedImageFile", typeof(string), typeof(EmailComposerDlg),
            new PropertyMetadata(null));

        public static readonly DependencyProperty SubjectFieldMenuProperty =
            DependencyProperty.Register("SubjectFieldMenu", typeof(ContextMenu), typeof(EmailComposerDlg));

        public static RoutedUICommand AddImageFieldEntity = new RoutedUICommand("AddImageFieldEntity", "AddImageFieldEntity", typeof(EmailComposerDlg));

        public static RoutedUICommand DeleteImageFieldEntity = new RoutedUICommand("DeleteImageFieldEntity", "DeleteImageFieldEntity", typeof(EmailComposerDlg));
        #endregion

        #region Properties
        public ObservableCollection<string> ImageAttachments
        {
            get { return (ObservableCollection<string>)GetValue(ImageAttachmentsProperty); }
            set { SetValue(ImageAttachmentsProperty, value); }
        }

        public ContextMenu ImageFieldsMenu
        {
            get { return (ContextMenu)GetValue(ImageFieldsMenuProperty); }
            set { SetValue(ImageFieldsMenuProperty, value); }
        }

        public bool IsE2A
        {
            get { return (bool)GetValue(IsE2AProperty); }
            set { SetValue(IsE2AProperty, value); }
        }

        public ContextMenu MessageFieldMenu
        {
            get { return (ContextMenu)GetValue(MessageFieldMenuProperty); }
            set { SetValue(MessageFieldMenuProperty, value); }
        }

        /// <summary>
        /// Gets or sets the presenter instance used to handle font manipulations.
        /// </summary>
        public EmailTemplateEditorPresenter Presenter
        {
            get { return (EmailTemplateEditorPresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the image file path.
        /// </summary>
        public string SelectedImageFile
        {
            get { return (string)GetValue(SelectedImageFileProperty); }
            set { SetValue(SelectedImageFileProperty, value); }
        }

        public ContextMenu SubjectFieldMenu
        {
            get { return (ContextMenu)GetValue(SubjectFieldMenuProperty); }
            set { SetValue(SubjectFieldMenuProperty, value); }
        }

        #endregion

        #region Constructors / Destructors

        public EmailComposerDlg()
        {
            // We need at least one valid initialization, otherwise exceptions will spawn during databinding.
            InitializeComponent();
            Presenter = new EmailTemplateEditorPresenter { MustExportAsHtml = true };
            UpdateFontAttributesFromCurrentSelection();

            m_pasteSubjectHandler = OnSubjectCommandExecuted;
            SubjectTextBox.AddHandler(CommandManager.ExecutedEvent, m_pasteSubjectHandler, true);

        }
        #endregion

        #region Protected methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_validationTimer?.Dispose();
            }
            
            if (m_pasteSubjectHandler != null)
            {
                SubjectTextBox.RemoveHandler(CommandManager.ExecutedEvent, m_pasteSubjectHandler);
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Called when a command is executed on the subject text box.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnSubjectCommandExecuted(object sender, RoutedEventArgs e)
        {
            if (!(e is ExecutedRoutedEventArgs))
            {
                return;
            }
            if ((e as ExecutedRoutedEventArgs).Command == ApplicationCommands.Paste && e.Handled)
            {
                m_hasPastedInSubject = true;
                OnSubjectTextBoxTextChanged(SubjectTextBox, null);
            }

            // Workaround for a known issue in WPF where copying/cutting a selected text
            // using the mouse will add extra formatting info into the clipboard. Pasting
            // those clipboard content in another RichTextBox will sometimes cause
            // weird multi-line behavior.
            if (((e as ExecutedRoutedEventArgs).Command == ApplicationCommands.Copy || (e as ExecutedRoutedEventArgs).Command == ApplicationCommands.Cut))
            {
                if (e.Handled)
                {
                    try
                    {
                        string txt = System.Windows.Clipboard.GetText(TextDataFormat.Text);
                        System.Windows.Clipboard.SetText(txt, TextDataFormat.Text);
                    }
                    catch (COMException) { }
                }
            }
        }

        /// <summary>
        /// Called when the add field button is clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnAddFieldButtonClicked(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            ContextMenu contextMenu = button?.ContextMenu;
            if (contextMenu != null)
            {
                contextMenu.IsOpen = true;
            }
        }

        private void OnImageAttachmentClicked(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            ContextMenu contextMenu = element?.ContextMenu;
            if (contextMenu != null)
            {
                contextMenu.Placement = PlacementMode.Top;
                contextMenu.PlacementTarget = element;
                contextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Called when the body text selection is changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnBodySelectionChanged(object sender, RoutedEventArgs e)
        {
            UpdateFontAttributesFromCurrentSelection();
        }

        /// <summary>
        /// Called when the context menu of the body text box is about to open.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnBodyTextBoxContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            RichTextBox textBox = sender as RichTextBox;
            if (textBox == null)
            {
                return;
            }

            ContextMenu contextMenu = textBox.ContextMenu;
            contextMenu.PlacementTarget = textBox;
            contextMenu.Placement = PlacementMode.RelativePoint;
            TextPointer endPoint = textBox.Selection.End;
            Rect position = endPoint.GetCharacterRect(LogicalDirection.Forward);
            contextMenu.HorizontalOffset = position.X;
            contextMenu.VerticalOffset = position.Y + position.Height;
            contextMenu.IsOpen = true;
            e.Handled = true;
        }

        /// <summary>
        /// Called when the body text box loses focus.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnBodyTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            m_lastTextSelection = BodyTextBox.Selection;
        }

        /// <summary>
        /// Called when the text of the body text box is changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnBodyTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_isValidating)
            {
                return;
            }
            m_isMessageValidationPending = true;
            Presenter.HandleTextChange();
        }

        /// <summary>
        /// Called when the cancel button is clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnCancelClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Called when the font color of the current selection changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnColorPickerCurrentColorChanged(object sender, EventArgs e)
        {
            if (m_lastTextSelection != null)
            {
                Presenter.UpdateFontColorOfTextSelection(m_lastTextSelection);
            }
            ForcePreviousTextSelection();
        }

        /// <summary>
        /// Called when the font family selection gets closed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnFontFamilySelectionClosed(object sender, EventArgs e)
        {
            Presenter.UpdateFontFamilyOfTextSelection(BodyTextBox.Selection);
            ForcePreviousTextSelection();
        }

        /// <summary>
        /// Called when the font size selection gets closed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnFontSizeSelectionClosed(object sender, EventArgs e)
        {
            Presenter.UpdateFontSizeOfTextSelection(BodyTextBox.Selection);
            ForcePreviousTextSelection();
        }

        /// <summary>
        /// Called when a field menu item is clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="routedEventArgs">The event data.</param>
        private void OnMessageFieldItemClicked(object sender, RoutedEventArgs routedEventArgs)
        {
            MenuItem menuItem = sender as MenuItem;
            string name = menuItem?.Tag as string;
            if (name != null)
            {
                InsertMessageField(name);
            }
        }

        /// <summary>
        /// Called when the save button is clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnSaveClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Called when a field menu item is clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="routedEventArgs">The event data.</param>
        private void OnSubjectFieldItemClicked(object sender, RoutedEventArgs routedEventArgs)
        {
            MenuItem menuItem = sender as MenuItem;
            string name = menuItem?.Tag as string;
            if (name != null)
            {
                InsertSubjectField(name);
            }
        }

        /// <summary>
        /// Called when the text of the subject text box is changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnSubjectTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_isHandlingPaste)
            {
                return;
            }

            if (m_hasPastedInSubject)
            {
                m_isHandlingPaste = true;
                string pastedText = GetSubject();
                SubjectTextBox.Document.Blocks.Clear();
                Presenter.Import(new TextRange(SubjectTextBox.CaretPosition, SubjectTextBox.CaretPosition),
                                      pastedText,
                                      false);

                SubjectTextBox.CaretPosition = SubjectTextBox.Document.ContentEnd;
                m_hasPastedInSubject = false;
                m_isHandlingPaste = false;
                return;
            }
            if (m_isValidating)
            {
                return;
            }
            m_isSubjectValidationPending = true;
            Presenter.HandleTextChange();
        }

        private void OnImageFieldItemClicked(object sender, RoutedEventArgs routedEventArgs)
        {
            MenuItem menuItem = sender as MenuItem;
            string name = menuItem?.Tag as string;
            if (name != null)
            {
                AddAttachment(name);
            }
        }

        /// <summary>
        /// Called when a formatting toggle button's check value is changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnToggleButtonCheckChanged(object sender, RoutedEventArgs e)
        {
            ForcePreviousTextSelection();
        }

        private void OnToggleFontItalics(object sender, ExecutedRoutedEventArgs e)
        {
            Presenter.ToogleFontItalicsOfTextSelection(BodyTextBox.Selection);
        }

        private void OnToggleFontUnderline(object sender, ExecutedRoutedEventArgs e)
        {
            Presenter.ToogleFontUnderlineOfTextSelection(BodyTextBox.Selection);
        }

        private void OnToggleFontWeight(object sender, ExecutedRoutedEventArgs e)
        {
            Presenter.ToogleFontWeightOfTextSelection(BodyTextBox.Selection);
        }

        /// <summary>
        /// Called when the message or subject timer ticks (this is raised every 500 milliseconds).
        /// </summary>
        /// <param name="state">The state retrieved from Timer constructor.</param>
        private void OnValidationTimerTick(object state)
        {
            if (m_isMessageValidationPending)
            {
                m_isMessageValidationPending = false;
                Dispatcher.BeginInvoke((Action)delegate
                {
                    Validate(BodyTextBox.Document);
                });
            }
            if (m_isSubjectValidationPending)
            {
                m_isSubjectValidationPending = false;
                Dispatcher.BeginInvoke((Action)delegate
                {
                    Validate(SubjectTextBox.Document);
                });
            }
        }

        private void OnRemoveImageAttachmentClicked(object sender, RoutedEventArgs e)
        {
            string imageToRemove = m_imageFilesListbox.SelectedItem as string;
            if (!string.IsNullOrEmpty(imageToRemove) && ImageAttachments.Contains(imageToRemove))
            {
                ImageAttachments.Remove(imageToRemove);
            }
        }

        #endregion

        #region Public methods

        public string GetMessage()
        {
            return GetHtml(BodyTextBox.Document);
        }

        public string GetPlainMessage()
        {
            return GetPlainText(BodyTextBox.Document);
        }

        public string GetSubject()
        {
            return GetPlainText(SubjectTextBox.Document);
        }

        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, bool isE2A, string subject, string message, bool isMessageHtml, List<string> imageAttachments,
            EventTypeData eventTypeData, EntityType entityType, EntityType conditionnalEntityType)
        {
            base.Initialize(workspace);

            SubjectTextBox.Focus();
            m_conditionalEntityType = conditionnalEntityType;
            m_eventTypeData = eventTypeData;
            m_entityType = entityType;

            if (imageAttachments != null)
            {
                ImageAttachments = new ObservableCollection<string>();
                var targetImageFields = EmailHelper.GetEventImageFields(Proxy, m_eventTypeData, m_entityType, m_conditionalEntityType).Select(f => f.Name).ToList();
                if (targetImageFields.Count > 0)
                {
                    // Keep only the attachments that still match an image field of the event type.
                    foreach (var attachment in imageAttachments)
                    {
                        if (targetImageFields.Contains(attachment))
                        {
                            ImageAttachments.Add(attachment);
                        }
                    }

                }
            }

            IsE2A = isE2A;
            Import(SubjectTextBox, subject, false);
            Import(BodyTextBox, message, isMessageHtml);

            if (isE2A)
            {
                SubjectFieldMenu = BuildFieldMenu(OnSubjectFieldItemClicked);
                MessageFieldMenu = BuildFieldMenu(OnMessageFieldItemClicked);
                ImageFieldsMenu = BuildImageFieldsMenu(this.OnImageFieldItemClicked);

                m_validationTimer = new Timer(OnValidationTimerTick, null, 500, 500);
            }
        }

        /// <summary>
        /// Updates the font attributes from current selection.
        /// </summary>
        public void UpdateFontAttributesFromCurrentSelection()
        {
            TextSelection textSelection = BodyTextBox.Selection;
            Presenter.ProcessTextSelection(textSelection);
        }

        public bool Validate(FlowDocument document)
        {
            try
            {
                m_isValidating = true;
                return EmailHelper.Validate(Proxy, document, m_eventTypeData, m_entityType, m_conditionalEntityType);
            }
            finally
            {
                m_isValidating = false;
            }
        }

        #endregion

        #region Private methods

        #region Field menu building

        private ContextMenu BuildFieldMenu(RoutedEventHandler itemClickHandler)
        {
            IList<EmailField> fields = EmailHelper.GetEventFields(Proxy, m_eventTypeData, m_entityType, m_conditionalEntityType);
            if (fields.Count > 0)
            {
                var menu = GetContextMenuFromFields(itemClickHandler, fields);
                return menu;
            }

            return null;
        }

        private static ContextMenu GetContextMenuFromFields(RoutedEventHandler itemClickHandler, IList<EmailField> fields)
        {
            ContextMenu menu = new ContextMenu();
            IEnumerable<IGrouping<string, EmailField>> groups = fields.GroupBy(f => f.GroupTitle);
            foreach (var group in groups)
            {
                MenuItem groupItem = null;
                if (!string.IsNullOrEmpty(group.Key))
                {
                    groupItem = new MenuItem { Header = group.Key };
                    menu.Items.Add(groupItem);
                }

                foreach (var field in group)
                {
                    MenuItem menuItem = new MenuItem
                    {
                        Header = field.Title,
                        Tag = field.Name
                    };
                    menuItem.Click += itemClickHandler;

                    if (groupItem != null)
                    {
                        groupItem.Items.Add(menuItem);
                    }
                    else
                    {
                        menu.Items.Add(menuItem);
                    }
                }
            }

            return menu;
        }

        private ContextMenu BuildImageFieldsMenu(RoutedEventHandler itemClickHandler)
        {
            IList<EmailField> fields = EmailHelper.GetEventImageFields(Proxy, m_eventTypeData, m_entityType, m_conditionalEntityType);
            if (fields.Count > 0)
            {
                var menu = GetContextMenuFromFields(itemClickHandler, fields);
                return menu;
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Forces the previous text selection.
        /// </summary>
        private void ForcePreviousTextSelection()
        {
            if (m_lastTextSelection == null)
            {
                return;
            }
            BodyTextBox.Focus();
            BodyTextBox.Selection.Select(m_lastTextSelection.Start, m_lastTextSelection.End);
        }

        /// <summary>
        /// Gets the HTML from the specified document.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns>The HTML.</returns>
        private string GetHtml(FlowDocument document)
        {
            EmailHelper.ClearValidationStyle(document);
            TextRange range = new TextRange(document.ContentStart, document.ContentEnd);
            string result = Presenter.Export(range, true);
            return result;
        }

        /// <summary>
        /// Gets the plain text from the specified document.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns>The plain text.</returns>
        private string GetPlainText(FlowDocument document)
        {
            TextRange range = new TextRange(document.ContentStart, document.ContentEnd);
            return Presenter.Export(range, false).TrimEnd('\r', '\n');
        }

        /// <summary>
        /// Imports the specified content into the text box.
        /// </summary>
        /// <param name="textBox">The target text box.</param>
        /// <param name="content">The content.</param>
        /// <param name="isHtml">Whether the content is HTML.</param>
        private void Import(RichTextBox textBox, string content, bool isHtml)
        {
            if (!string.IsNullOrEmpty(content))
            {
                TextRange range = new TextRange(textBox.CaretPosition, textBox.CaretPosition);
                Presenter.Import(range, content, isHtml);
            }
        }

        /// <summary>
        /// Inserts the specified field at the caret position.
        /// </summary>
        /// <param name="name">Name of the field.</param>
        private void InsertMessageField(string name)
        {
            BodyTextBox.CaretPosition = BodyTextBox.CaretPosition.GetPositionAtOffset(0, LogicalDirection.Forward);
            BodyTextBox.CaretPosition.InsertTextInRun("{" + name + "}");
            BodyTextBox.Focus();
        }

        private void InsertSubjectField(string name)
        {
            SubjectTextBox.CaretPosition = SubjectTextBox.CaretPosition.GetPositionAtOffset(0, LogicalDirection.Forward);
            SubjectTextBox.CaretPosition.InsertTextInRun("{" + name + "}");
            SubjectTextBox.Focus();
        }

        private void AddAttachment(string fieldName)
        {
            if (ImageAttachments == null)
            {
                ImageAttachments = new ObservableCollection<string>();
            }

            if (!ImageAttachments.Contains(fieldName))
            {
                ImageAttachments.Add(fieldName);
            }
        }

        #endregion
    }

    public class SubjectWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Convert.ToBoolean(value) ? 500.0 : 560.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
