// Stand-in for the WPF toolkit's wizard dialog (not available here): a window with the step tree, the title of the step,
// the current page (WPF, or Windows Forms in a host) and the Back, Next (Finish on the last page) and Cancel buttons,
// whose clicks go to the state machine.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Interop;

namespace Lantedor.Windows.Controls.Wizards
{
    public class WizardDialog : Window, IDisposable
    {
        protected readonly IWizardStateMachine m_wizardStateMachine;
        protected bool m_hasReachedEndAtLeastOnce;

        private readonly TextBlock m_title = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(4) };
        private readonly TextBlock m_subtitle = new TextBlock { Margin = new Thickness(4) };
        private readonly ListBox m_steps = new ListBox { DisplayMemberPath = "Title", Width = 150, IsHitTestVisible = false };
        private readonly ContentControl m_content = new ContentControl();
        private readonly WindowsFormsHost m_host = new WindowsFormsHost { Visibility = Visibility.Collapsed };
        private readonly Button m_back = NewButton(WizardNavigationAction.Back, "<");
        private readonly Button m_next = NewButton(WizardNavigationAction.Next, ">");
        private readonly Button m_cancel = NewButton(WizardNavigationAction.Cancel, "X");
        private IWizardPage m_contents;
        private Collection<IWizardStep> m_wizardSteps;
        private bool m_hasReachedEnd;

        public WizardDialog(IWizardStateMachine stateMachine)
        {
            m_wizardStateMachine = stateMachine;
            stateMachine.WizardDialog = this;

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            foreach (Button button in new[] { m_back, m_next, m_cancel })
            {
                button.Click += OnButtonClick;
                buttons.Children.Add(button);
            }
            var page = new Grid();
            page.Children.Add(m_content);
            page.Children.Add(m_host);
            var layout = new DockPanel();
            DockPanel.SetDock(m_steps, Dock.Left);
            DockPanel.SetDock(m_title, Dock.Top);
            DockPanel.SetDock(m_subtitle, Dock.Top);
            DockPanel.SetDock(buttons, Dock.Bottom);
            layout.Children.Add(m_steps);
            layout.Children.Add(m_title);
            layout.Children.Add(m_subtitle);
            layout.Children.Add(buttons);
            layout.Children.Add(page);
            Content = layout;
            Width = 640;
            Height = 480;
        }

        public virtual IWizardPage Contents
        {
            get { return m_contents; }
            set
            {
                m_contents = value;
                m_content.Content = value as UIElement;
                if (value != null)
                {
                    StepTitle = value.StepTitle;
                    m_steps.SelectedItem = value.Step;
                    if (value is UIElement)
                    {
                        value.BeforeShowing();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the Windows Forms page shown in the dialog's host.
        /// </summary>
        protected System.Windows.Forms.Control WinFormsHostChild
        {
            get { return m_host.Child; }
            set
            {
                m_host.Child = value;
                m_host.Visibility = value == null ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public Collection<IWizardStep> WizardSteps
        {
            get { return m_wizardSteps; }
            set
            {
                m_wizardSteps = value;
                m_steps.ItemsSource = value;
            }
        }

        public string StepTitle
        {
            get { return m_title.Text; }
            set { m_title.Text = value; }
        }

        public string StepSubtitle
        {
            get { return m_subtitle.Text; }
            set { m_subtitle.Text = value; }
        }

        public bool AreStepsVisible
        {
            get { return m_steps.Visibility == Visibility.Visible; }
            set { m_steps.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Gets or sets whether the current page is the last one: Next finishes the wizard.
        /// </summary>
        public bool HasReachedEnd
        {
            get { return m_hasReachedEnd; }
            set
            {
                m_hasReachedEnd = value;
                m_hasReachedEndAtLeastOnce |= value;
                m_next.Tag = value ? WizardNavigationAction.Finish : WizardNavigationAction.Next;
                m_next.Content = value ? "OK" : ">";
            }
        }

        public bool IsBackVisible { get { return IsVisible(m_back); } set { SetVisible(m_back, value); } }

        public bool IsBackEnabled { get { return m_back.IsEnabled; } set { m_back.IsEnabled = value; } }

        public bool IsNextVisible { get { return IsVisible(m_next); } set { SetVisible(m_next, value); } }

        public bool IsNextEnabled { get { return m_next.IsEnabled; } set { m_next.IsEnabled = value; } }

        public bool IsCancelVisible { get { return IsVisible(m_cancel); } set { SetVisible(m_cancel, value); } }

        public bool IsCancelEnabled { get { return m_cancel.IsEnabled; } set { m_cancel.IsEnabled = value; } }

        /// <summary>
        /// Sets the buttons after the state of the page: Back when it can go back, Next while it is valid, Finish on the last page.
        /// </summary>
        public void UpdateNavigation(IWizardPage page)
        {
            IsBackEnabled = page.CanGoBack && page.GetBackPage() != null;
            IsNextEnabled = page.IsStateValid;
            HasReachedEnd = page.GetNextPage() == null;
        }

        /// <summary>
        /// Closes the dialog with the given result.
        /// </summary>
        public bool PerformClose(bool result)
        {
            SetDialogResult(result);
            Close();
            return true;
        }

        protected virtual void OnButtonClick(object sender, RoutedEventArgs e)
        {
            var navigation = (WizardNavigationAction)((Button)sender).Tag;
            m_wizardStateMachine.ActionPerformed(navigation, m_contents?.Identifier ?? Guid.Empty, Guid.Empty);
        }

        protected virtual void ClearCurrentPage()
        {
            m_content.Content = null;
        }

        protected void SetDialogResult(bool result)
        {
            if (ComponentDispatcher.IsThreadModal && IsLoaded)
            {
                DialogResult = result;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        private static Button NewButton(WizardNavigationAction action, string text)
        {
            return new Button { Tag = action, Content = text, MinWidth = 75, Margin = new Thickness(4) };
        }

        private static bool IsVisible(UIElement element) => element.Visibility == Visibility.Visible;

        private static void SetVisible(UIElement element, bool visible) => element.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
    }
}
