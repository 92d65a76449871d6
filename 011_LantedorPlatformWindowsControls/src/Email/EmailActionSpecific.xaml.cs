using Lantedor.Platform.Common.Core.Email;
using Lantedor.Platform.Windows.Controls.EmailNotification;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Actions;
using Lantedor.Synergis.Resources;
using Lantedor.Synergis.Routables.Actions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Windows;
using System.Windows.Documents;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.Email
{
    /// <summary>
    /// Interaction logic for EmailActionSpecific.xaml
    /// </summary>
    public partial class EmailActionSpecific
    {
        #region Events

        /// <summary>
        /// Occurs when the Action is modified
        /// </summary>
        public event EventHandler Modified;

        #endregion

        #region Properties

        /// <summary>
        /// The backing dependency property for IsE2A.
        /// True if this is an Email to Action. False if an Action to Email.
        /// </summary>
        public static readonly DependencyProperty IsE2AProperty =
            DependencyProperty.Register(
            "IsE2A",
            typeof(bool),
            typeof(EmailActionSpecific),
            new PropertyMetadata(false));

        /// <summary>
        /// True if this is an Email to Action. False if an Action to Email.
        /// </summary>
        public bool IsE2A
        {
            get
            {
                return (bool)GetValue(IsE2AProperty);
            }
            set
            {
                SetValue(IsE2AProperty, value);
            }
        }

        #region IsEmailValid

        /// <summary>
        /// The backing dependency property for IsEmailValid
        /// </summary>
        public static readonly DependencyProperty IsEmailValidProperty =
            DependencyProperty.Register(
            "IsEmailValid",
            typeof(bool),
            typeof(EmailActionSpecific),
            new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether the email subject and body are valid
        /// </summary>
        public bool IsEmailValid
        {
            get { return (bool)GetValue(IsEmailValidProperty); }
            set { SetValue(IsEmailValidProperty, value); }
        }

        #endregion

        #region MessagePreview

        /// <summary>
        /// The backing dependency property for MessagePreview
        /// </summary>
        public static readonly DependencyProperty MessagePreviewProperty =
            DependencyProperty.Register(
            "MessagePreview",
            typeof(string),
            typeof(EmailActionSpecific),
            new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the message preview
        /// </summary>
        public string MessagePreview
        {
            get { return (string)GetValue(MessagePreviewProperty); }
            set { SetValue(MessagePreviewProperty, value); }
        }

        #endregion

        /// <summary>
        /// The list of available priorities for sending emails
        /// </summary>
        public List<MailPriority> Priorities
        {
            get { return Enum.GetValues(typeof(MailPriority)).Cast<MailPriority>().ToList(); }
        }

        /// <summary>
        /// The backing dependency property for SelectedPriority
        /// </summary>
        public static readonly DependencyProperty SelectedPriorityProperty =
            DependencyProperty.Register(
            "SelectedPriority",
            typeof(MailPriority),
            typeof(EmailActionSpecific),
            new PropertyMetadata(MailPriority.Normal, OnPropertyPriorityChanged));

        /// <summary>
        /// The selected priority for sending an email
        /// </summary>
        public MailPriority SelectedPriority
        {
            get
            {
                return (MailPriority)GetValue(SelectedPriorityProperty);
            }
            set
            {
                SetValue(SelectedPriorityProperty, value);
            }
        }

        #region Subject

        /// <summary>
        /// The backing dependency property for Subject
        /// </summary>
        public static readonly DependencyProperty SubjectProperty =
            DependencyProperty.Register(
            "Subject",
            typeof(string),
            typeof(EmailActionSpecific),
            new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the subject
        /// </summary>
        public string Subject
        {
            get { return (string)GetValue(SubjectProperty); }
            set { SetValue(SubjectProperty, value); }
        }

        #endregion

        /// <summary>
        /// The workspace
        /// </summary>
        public Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; set; }

        /// <summary>
        /// The Email Action
        /// </summary>
        public RoutableAction Action { get; set; }

        /// <summary>
        /// The EntityType of the conditional
        /// </summary>
        public EntityType ConditionalEntityType { get; set; }

        /// <summary>
        /// The EntityType of the source
        /// </summary>
        public EntityType SourceEntityType { get; set; }

        /// <summary>
        /// TheEventType of the source
        /// </summary>
        public EventTypeData SourceEventType { get; set; }

        #endregion

        #region Private variables

        private bool m_isUpdating;
        private string m_plainMessage;

        #endregion

        #region Public methods

        /// <summary>
        /// Constructor
        /// </summary>
        public EmailActionSpecific()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initialization
        /// </summary>
        public void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, RoutableAction action, ActionUsage actionUsage, EventTypeData sourceEventType, EntityType sourceEntityType, EntityType conditionalEntityType)
        {
            Workspace = workspace;
            Action = action;
            SourceEventType = sourceEventType;
            SourceEntityType = EmailHelper.GetSourceEntityType(sourceEventType, sourceEntityType);
            ConditionalEntityType = EmailHelper.GetConditionalEntityType(sourceEventType, SourceEntityType, conditionalEntityType);
            IsE2A = actionUsage == ActionUsage.EmailToActionActionUsage;
        }

        /// <summary>
        /// Update action
        /// </summary>
        public void UpdateAction(RoutableAction action)
        {
            Action = action;
            m_isUpdating = true;

            var emailAction = action as EmailAction;
            if (emailAction != null)
            {
                m_plainMessage = string.Empty;
                MessagePreview = GetMessagePreview(m_plainMessage);
                if (!string.IsNullOrEmpty(emailAction.Message))
                {
                    var document = new FlowDocument();
                    var textRange = new TextRange(document.ContentStart, document.ContentEnd);
                    Lantedor.Platform.Windows.Controls.EmailNotification.EmailTemplateEditorPresenter.ImportAsHtml(textRange, emailAction.Message);
                    m_plainMessage = textRange.Text;
                    MessagePreview = GetMessagePreview(m_plainMessage);
                }
                Subject = emailAction.Subject;
                SelectedPriority = emailAction.Priority;
                IsEmailValid = EmailHelper.Validate(Workspace?.Proxy, Subject, SourceEventType, SourceEntityType, ConditionalEntityType) && EmailHelper.Validate(Workspace?.Proxy, m_plainMessage, SourceEventType, SourceEntityType, ConditionalEntityType);
            }

            m_isUpdating = false;
        }

        /// <summary>
        /// Update source
        /// </summary>
        /// <param name="sourceEntityType">Source entity type.</param>
        /// <param name="sourceEventType">Source event type.</param>
        /// <param name="conditionalEntityType">The EntityType of the conditional</param>
        public void UpdateSource(EntityType sourceEntityType, EventTypeData sourceEventType, EntityType conditionalEntityType)
        {
            SourceEntityType = sourceEntityType;
            SourceEventType = sourceEventType;
            ConditionalEntityType = conditionalEntityType;
            IsEmailValid = EmailHelper.Validate(Workspace?.Proxy, Subject, SourceEventType, SourceEntityType, ConditionalEntityType) && EmailHelper.Validate(Workspace?.Proxy, m_plainMessage, SourceEventType, SourceEntityType, ConditionalEntityType);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Change the value of SelectedPriority dependency property.
        /// </summary>
        private static void OnPropertyPriorityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as EmailActionSpecific)?.OnPriorityChanged();
        }

        /// <summary>
        /// The EmailAction's priority has changed
        /// </summary>
        private void OnPriorityChanged()
        {
            if (m_isUpdating)
                return;

            var emailAction = Action as EmailAction;
            if (emailAction != null)
            {
                emailAction.Priority = SelectedPriority;
                OnModified();
            }
        }

        /// <summary>
        /// Open the email composer
        /// </summary>
        private void OnComposeMailClicked(object sender, RoutedEventArgs e)
        {
            var emailAction = Action as EmailAction;
            if (emailAction == null)
                return;

            using (var emailComposer = new EmailComposerDlg { Owner = Window.GetWindow(this) })
            {
                emailComposer.Initialize(Workspace, IsE2A, Subject, emailAction.Message, emailAction.IsMessageHtml, emailAction.ImageAttachments, SourceEventType, SourceEntityType, ConditionalEntityType);
                var result = emailComposer.ShowDialog();
                if (result != null && (bool)result)
                {
                    Subject = emailComposer.GetSubject();
                    m_plainMessage = emailComposer.GetPlainMessage();
                    MessagePreview = GetMessagePreview(m_plainMessage);

                    if (emailAction != null)
                    {
                        emailAction.IsMessageHtml = true;
                        emailAction.Message = emailComposer.GetMessage();
                        emailAction.Subject = Subject;
                        emailAction.Priority = SelectedPriority;
                        emailAction.ImageAttachments = emailComposer.ImageAttachments.ToList();

                        OnModified();
                    }

                    IsEmailValid = EmailHelper.Validate(Workspace?.Proxy, Subject, SourceEventType, SourceEntityType, ConditionalEntityType) && EmailHelper.Validate(Workspace?.Proxy, m_plainMessage, SourceEventType, SourceEntityType, ConditionalEntityType);
                }
            }
        }

        /// <summary>
        /// Shortens the message preview to only the first line and appends ... if there are multiple lines
        /// </summary>
        /// <param name="message">The message to truncate</param>
        /// <returns></returns>
        private string GetMessagePreview(string message)
        {
            if (string.IsNullOrEmpty(message))
                return message;

            string[] messageArray = message.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (messageArray.Length > 0)
                message = messageArray[0];

            if (messageArray.Length > 1)
                message += TLanguage.GetString(3441); // String ID -> ...

            return message;
        }

        private void OnModified()
        {
            Modified?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
