/*
 * Hosts one IPage through ActivePage, with the window itself as DataContext. The DataContext is
 * set before InitializeComponent so the XAML bindings resolve against the window. Whenever the
 * page is replaced or cleared, the change callback disposes the previous page and ignores any
 * exception that disposal throws.
 */
using System.Windows;
using Lantedor.Workspace.Pages;

namespace Lantedor.Platform.Windows.Controls.Windows;
/// <summary>
/// Interaction logic for TaskWindow.xaml
/// </summary>
public partial class TaskWindow : WorkspaceWindow
{
	public static readonly DependencyProperty ActivePageProperty = DependencyProperty.Register("ActivePage", typeof(IPage), typeof(TaskWindow), new PropertyMetadata(null, OnPropertyActivePageChanged));

	public IPage ActivePage
	{
		get
		{
			return (IPage)GetValue(ActivePageProperty);
		}
		set
		{
			SetValue(ActivePageProperty, value);
		}
	}

	public TaskWindow()

    {
        DataContext = this;
        InitializeComponent();
    }

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Clearing ActivePage sends the current page through the change callback, so it is
			// disposed along with the window.
			ActivePage = null;
		}
		base.Dispose(disposing);
	}

	private static void OnPropertyActivePageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is TaskWindow taskWindow)
		{
			taskWindow.OnActivePageChanged(e.OldValue as IPage);
		}
	}

	private void OnActivePageChanged(IPage oldPage)
	{
		if (oldPage == null)
		{
			return;
		}
		try
		{
			oldPage.Dispose();
		}
		catch
		{
		}
	}
}
