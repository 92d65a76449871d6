using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using Lantedor.Platform.Windows.Controls.Images.Editor.Tools;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.Images.Editor
{
	/// <summary>
	/// The image editor: shows an image, lets one tool at a time modify it (the tool's dashboard shows its settings),
	/// and keeps each applied modification in an undo history. <see cref="Source"/> holds the edited image.
	/// </summary>
	internal class ImageEditorDlg : Window
	{
		private readonly UndoManager<BitmapSource> m_undoManager = new UndoManager<BitmapSource>();
		private readonly List<ITool> m_tools = new List<ITool>();
		private readonly Image m_image = new Image();
		private readonly ContentControl m_dashboardHost = new ContentControl { Width = 220 };
		private readonly Button m_undoButton;
		private readonly Button m_redoButton;
		private readonly StackPanel m_toolButtons = new StackPanel { Orientation = Orientation.Horizontal };
		private BitmapSource m_source;
		private ITool m_activeTool;

		public ImageEditorDlg(BitmapSource source)
		{
			m_source = source;
			m_image.Source = source;

			m_undoButton = new Button { Content = TLanguage.GetString(1180), IsEnabled = false, Margin = new Thickness(2) };
			m_redoButton = new Button { Content = TLanguage.GetString(1181), IsEnabled = false, Margin = new Thickness(2) };
			m_undoButton.Click += (sender, e) => Undo();
			m_redoButton.Click += (sender, e) => Redo();
			m_undoManager.UndoAvailabilityChanged += (sender, e) => m_undoButton.IsEnabled = e.IsAvailable;
			m_undoManager.RedoAvailabilityChanged += (sender, e) => m_redoButton.IsEnabled = e.IsAvailable;

			var okButton = new Button { Content = TLanguage.GetString(1739), IsDefault = true, Margin = new Thickness(2) };
			okButton.Click += (sender, e) => { ActivateTool(null); DialogResult = true; };
			var toolbar = new StackPanel { Orientation = Orientation.Horizontal };
			toolbar.Children.Add(m_undoButton);
			toolbar.Children.Add(m_redoButton);
			toolbar.Children.Add(m_toolButtons);
			toolbar.Children.Add(okButton);
			DockPanel.SetDock(toolbar, Dock.Top);
			DockPanel.SetDock(m_dashboardHost, Dock.Right);
			var root = new DockPanel();
			root.Children.Add(toolbar);
			root.Children.Add(m_dashboardHost);
			root.Children.Add(m_image);
			Content = root;

			AddTool(new BrightnessTool(), TLanguage.GetString(13118));
			Closed += (sender, e) => ActivateTool(null);
		}

		public event EventHandler<SourceChangedEventArgs> SourceChanged;

		/// <summary>
		/// The edited image: the source with every applied modification.
		/// </summary>
		public BitmapSource Source
		{
			get { return m_source; }
		}

		/// <summary>
		/// The image that the active tool modifies, captured from <see cref="Source"/>.
		/// </summary>
		public BitmapSource CapturedSource { get; private set; }

		public void CaptureSource()
		{
			CapturedSource = m_source;
		}

		public void ResetCapturedSource()
		{
			CapturedSource = null;
			m_image.Source = m_source;
		}

		/// <summary>
		/// Ends the active tool and starts the given one (none when null).
		/// </summary>
		public void ActivateTool(ITool tool)
		{
			if (m_activeTool != null)
			{
				m_activeTool.Deactivate();
				m_activeTool.ContentModified -= OnToolContentModified;
				m_dashboardHost.Content = null;
			}
			m_activeTool = tool;
			if (tool != null)
			{
				tool.ContentModified += OnToolContentModified;
				var equipped = tool as IDashboardEquippedTool;
				if (equipped != null)
				{
					m_dashboardHost.Content = equipped.Dashboard;
				}
				tool.Activate(this);
			}
		}

		public void Undo()
		{
			BitmapSource previous = m_undoManager.Undo(m_source);
			if (previous != null)
			{
				SetSource(previous, Guid.Empty);
			}
		}

		public void Redo()
		{
			BitmapSource next = m_undoManager.Redo(m_source);
			if (next != null)
			{
				SetSource(next, Guid.Empty);
			}
		}

		private void AddTool(ITool tool, string title)
		{
			m_tools.Add(tool);
			var button = new ToggleButton { Content = title, Margin = new Thickness(2) };
			button.Checked += (sender, e) => ActivateTool(tool);
			button.Unchecked += (sender, e) =>
			{
				if (m_activeTool == tool)
				{
					ActivateTool(null);
				}
			};
			m_toolButtons.Children.Add(button);
		}

		private void OnToolContentModified(object sender, ContentModifiedEventArgs e)
		{
			if (e.IsFinal)
			{
				if (e.Modification != m_source)
				{
					m_undoManager.AddUndo(m_source);
					SetSource(e.Modification, ((ITool)sender).GetId());
				}
			}
			else
			{
				m_image.Source = e.Modification;
			}
		}

		private void SetSource(BitmapSource source, Guid originator)
		{
			m_source = source;
			m_image.Source = source;
			EventHandler<SourceChangedEventArgs> handler = SourceChanged;
			if (handler != null)
			{
				handler(this, new SourceChangedEventArgs(originator));
			}
		}
	}
}
