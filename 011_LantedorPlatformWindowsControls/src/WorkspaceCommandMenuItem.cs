/*
 * Menu item that mirrors one workspace command, looked up by CommandId in the workspace's command
 * manager, and executes it when clicked. Initialize runs either when called directly or when
 * Workspace is first set. It subscribes the item to the workspace's Initialized event and to the
 * command manager's CommandInvalidated event, and through InternalCommand to the command's gesture
 * changes; Dispose removes these subscriptions and the appearance handler. Most property changes,
 * invalidations and appearance changes lead to Update, which evaluates the command, sets header,
 * tooltip, icon and IsEnabled, and stores the found command in InternalCommand. Visibility is
 * bound to IsAvailable, which UpdateVisibility sets from whether a command was found.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;
using Lantedor.Themes;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Windows.Data;
using Lantedor.Windows.Data.Converters;
using Lantedor.Windows.Data.Input;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Monitors;
using Lantedor.Platform.Resources;
using FeatureManager = Lantedor.Synergis.Windows.Data.FeatureManager;

namespace Lantedor.Platform.Windows.Controls
{
	public class WorkspaceCommandMenuItem : MenuItem, IDisposable
	{
		/// <summary>
		/// Changing the id copies it into m_commandId and re-runs Update.
		/// </summary>
		public static readonly DependencyProperty CommandIdProperty = DependencyProperty.Register("CommandId", typeof(Guid), typeof(WorkspaceCommandMenuItem), new PropertyMetadata(Guid.Empty, OnPropertyCommandIdChanged));
		public static readonly DependencyProperty ContextProperty = DependencyProperty.Register("Context", typeof(object), typeof(WorkspaceCommandMenuItem), new PropertyMetadata(null, OnPropertyContextChanged));
		/// <summary>
		/// Registered with no metadata, so it starts false until UpdateVisibility sets it from
		/// InternalCommand.
		/// </summary>
		public static readonly DependencyProperty IsAvailableProperty = DependencyProperty.Register("IsAvailable", typeof(bool), typeof(WorkspaceCommandMenuItem));
		public static readonly DependencyProperty IsInputGestureTextDisplayedProperty = DependencyProperty.Register("IsInputGestureTextDisplayed", typeof(bool), typeof(WorkspaceCommandMenuItem), new PropertyMetadata(true, OnPropertyIsInputGestureTextDisplayedChanged));
		public static readonly DependencyProperty ParameterProperty = DependencyProperty.Register("Parameter", typeof(object), typeof(WorkspaceCommandMenuItem), new PropertyMetadata(null, OnPropertyParameterChanged));
		public static readonly DependencyProperty TargetMonitorProperty = DependencyProperty.Register("TargetMonitor", typeof(IMonitor), typeof(WorkspaceCommandMenuItem), new PropertyMetadata(null, OnPropertyTargetMonitorChanged));
		/// <summary>
		/// Whether a thunk is set or bound decides which ExecuteCommand and EvaluateCommand
		/// overloads are used; see HasThunk.
		/// </summary>
		public static readonly DependencyProperty ThunkProperty = DependencyProperty.Register("Thunk", typeof(ICommandThunk), typeof(WorkspaceCommandMenuItem), new PropertyMetadata(null, OnPropertyThunkChanged));
		public static readonly DependencyProperty WorkspaceProperty = DependencyProperty.Register("Workspace", typeof(IWorkspace), typeof(WorkspaceCommandMenuItem), new PropertyMetadata(null, OnPropertyWorkspaceChanged));

		/// <summary>
		/// Read-only property written only by Update. Its change callback moves the gesture
		/// subscription from the old command to the new one.
		/// </summary>
		private static readonly DependencyPropertyKey InternalCommandPropertyKey = DependencyProperty.RegisterReadOnly("InternalCommand", typeof(IWorkspaceCommand), typeof(WorkspaceCommandMenuItem), new PropertyMetadata(null, OnPropertyInternalCommandChanged));
		/// <summary>
		/// Mirror of CommandId, written by its change callback. OnClick, Update and the
		/// invalidation filter read this field instead of the dependency property.
		/// </summary>
		public Guid m_commandId;
		/// <summary>
		/// One Image instance reused as the Icon; Update and Initialize only swap its Source.
		/// </summary>
		private readonly Image m_image = new Image();
		/// <summary>
		/// Set once by the first Initialize and never cleared, so later calls and workspace changes
		/// do not repeat the setup.
		/// </summary>
		private bool m_isInitialized;
		/// <summary>
		/// Cached lookup of the ForegroundBrush resource. It is cleared on appearance changes so
		/// the next icon render looks it up again.
		/// </summary>
		private SolidColorBrush m_foregroundBrush;

		/// <summary>
		/// Runs once per AppDomain. If the application defines a "PianoGlassMenuItem" style, a
		/// style based on it is registered under this type's key so it acts as the implicit style.
		/// Any exception is swallowed, for example when there is no current Application or the key
		/// is already in the dictionary.
		/// </summary>
		static WorkspaceCommandMenuItem()
		{
			try
			{
				Style implicitStyle = Application.Current.Resources["PianoGlassMenuItem"] as Style;
				if (implicitStyle != null)
				{
					var style = new Style(typeof(WorkspaceCommandMenuItem),
																		implicitStyle);
					Application.Current.Resources.Add(typeof(WorkspaceCommandMenuItem), style);
				}
			}
			catch { }
		}

		/// <summary>
		/// Visibility is bound to IsAvailable on the item itself, so hiding and showing follow
		/// UpdateVisibility. The appearance subscription keeps this item referenced by the event
		/// until Dispose removes it.
		/// </summary>
		public WorkspaceCommandMenuItem()
		{
			//
			// Visibility
			//

			var binding = new Binding(IsAvailableProperty.Name)
			{
				Converter = new BoolToVisibilityConverter(),
				RelativeSource = RelativeSource.Self
			};
			SetBinding(VisibilityProperty, binding);

			//
			// Default
			//

			IsInputGestureTextDisplayed = true;

			AppearanceManager.ConditionsChanged += OnAppearanceManagerConditionsChanged;
		}

		/// <summary>
		/// Gets or sets the command ID.
		/// </summary>
		public Guid CommandId
		{
			get
			{
				return (Guid)GetValue(CommandIdProperty);
			}
			set
			{
				this.SetValue(CommandIdProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the command context.
		/// </summary>
		public Object Context
		{
			get
			{
				return GetValue(ContextProperty);
			}
			set
			{
				this.SetValue(ContextProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets whether we should display the shortcut key as text.
		/// </summary>
		public Boolean IsInputGestureTextDisplayed
		{
			get
			{
				return (Boolean)GetValue(IsInputGestureTextDisplayedProperty);
			}
			set
			{
				this.SetValue(IsInputGestureTextDisplayedProperty, value);
			}
		}

		/// <summary>
		/// Gets the availability state of the linked command.
		/// </summary>
		public Boolean IsAvailable
		{
			get
			{
				return (Boolean)GetValue(IsAvailableProperty);
			}
			private set
			{
				this.SetValue(IsAvailableProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the command parameter.
		/// </summary>
		public Object Parameter
		{
			get
			{
				return GetValue(ParameterProperty);
			}
			set
			{
				this.SetValue(ParameterProperty, value);
			}
		}
		/// <summary>
		/// Plain CLR property with no change callback. Changing Scope does not re-run Update; it is
		/// read the next time a CommandContext is built.
		/// </summary>
		public CommandScope? Scope
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the target monitor.
		/// </summary>
		public IMonitor TargetMonitor
		{
			get
			{
				return (IMonitor)GetValue(TargetMonitorProperty);
			}
			set
			{
				this.SetValue(TargetMonitorProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the command thunk.
		/// </summary>
		public ICommandThunk Thunk
		{
			get
			{
				return (ICommandThunk)GetValue(ThunkProperty);
			}
			set
			{
				this.SetValue(ThunkProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the hosting workspace.
		/// </summary>
		public IWorkspace Workspace
		{
			get
			{
				return (IWorkspace)GetValue(WorkspaceProperty);
			}
			set
			{
				this.SetValue(WorkspaceProperty, value);
			}
		}

		/// <summary>
		/// Gets whether a command thunk is linked to this command menu item.
		/// </summary>
		private Boolean HasThunk
		{
			// Also true when Thunk is bound but the binding currently yields null, so the thunk
			// overloads can receive a null thunk.
			get
			{
				if (Thunk != null)
				{
					return true;
				}

				var expression = this.GetBindingExpression(ThunkProperty);
				if (expression != null)
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Gets the internal command associated to this command menu item.
		/// </summary>
		private IWorkspaceCommand InternalCommand
		{
			get
			{
				return (IWorkspaceCommand)GetValue(InternalCommandPropertyKey.DependencyProperty);
			}
			set
			{
				this.SetValue(InternalCommandPropertyKey, value);
			}
		}

		/// <summary>
		/// Disposes the current instance.
		/// </summary>
		public void Dispose()
		{
			UnsubscribeCommandManager();
			UnsubscribeCommand(InternalCommand);
			UnsubscribeWorkspace();
			AppearanceManager.ConditionsChanged -= OnAppearanceManagerConditionsChanged;
		}

		/// <summary>
		/// Stores the new id before calling OnCommandIdChanged, because Update reads m_commandId.
		/// </summary>
		private static void OnPropertyCommandIdChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var control = sender as WorkspaceCommandMenuItem;
			if (control != null)
			{
				control.m_commandId = (Guid)e.NewValue;
				control.OnCommandIdChanged();
			}
		}

		private static void OnPropertyContextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var control = sender as WorkspaceCommandMenuItem;
			if (control != null)
			{
				control.OnContextChanged();
			}
		}

		private static void OnPropertyIsInputGestureTextDisplayedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as WorkspaceCommandMenuItem;
			if (control != null)
			{
				control.OnIsInputGestureTextDisplayedChanged();
			}
		}

		/// <summary>
		/// Detaches from the old command before refreshing, so gesture events from the old command
		/// no longer update this item. It then refreshes visibility and gesture text, and attaches
		/// to the new command last. Null old or new values are skipped by the helpers.
		/// </summary>
		private static void OnPropertyInternalCommandChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var control = sender as WorkspaceCommandMenuItem;
			if (control != null)
			{
				control.UnsubscribeCommand(e.OldValue as IWorkspaceCommand);

				control.OnInternalCommandChanged();

				control.SubscribeCommand(e.NewValue as IWorkspaceCommand);
			}
		}

		private static void OnPropertyParameterChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var control = sender as WorkspaceCommandMenuItem;
			if (control != null)
			{
				control.OnParameterChanged();
			}
		}

		private static void OnPropertyTargetMonitorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var control = sender as WorkspaceCommandMenuItem;
			if (control != null)
			{
				control.OnTargetMonitorChanged();
			}
		}

		private static void OnPropertyThunkChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var control = sender as WorkspaceCommandMenuItem;
			if (control != null)
			{
				control.OnThunkChanged();
			}
		}

		/// <summary>
		/// Only after initialization is the command manager subscription moved. The handler is
		/// removed from the old workspace's manager, and SubscribeCommandManager then attaches to
		/// the new one, since Workspace already holds the new value here. Before initialization,
		/// OnWorkspaceChanged performs the first Initialize instead.
		/// </summary>
		private static void OnPropertyWorkspaceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var control = sender as WorkspaceCommandMenuItem;
			if (control != null)
			{
				var oldWorkspace = e.OldValue as IWorkspace;
				if (control.m_isInitialized && oldWorkspace != null)
				{
					if (oldWorkspace.CommandManager != null)
					{
						oldWorkspace.CommandManager.CommandInvalidated -= control.OnCommandManagerCommandInvalidated;
					}

					control.SubscribeCommandManager();
				}

				control.OnWorkspaceChanged();
			}
		}

		/// <summary>
		/// Occurs when we need to re-evaluate this command.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnAppearanceManagerConditionsChanged(object sender, EventArgs e)
		{
			// We need to recreate the image source.
			m_foregroundBrush = null;

			// Re-evaluate/update this command.
			Update();
		}

		/// <summary>
		/// base.OnClick runs first, so Click handlers and any WPF Command run before the workspace
		/// command. With no Workspace the click only does the base behavior. Unlike Update, both
		/// branches here pass a full CommandContext with Scope and TargetMonitor.
		/// </summary>
		protected override void OnClick()
		{
			base.OnClick();

			if (Workspace != null)
			{
				var context = new CommandContext(Parameter, Scope) { TargetMonitor = TargetMonitor };

				if (HasThunk)
				{
					Workspace.CommandManager.ExecuteCommand(m_commandId, context, Thunk);
				}
				else
				{
					Workspace.CommandManager.ExecuteCommand(m_commandId, context);
				}
			}
		}

		protected virtual void OnCommandIdChanged()
		{
			Update();
		}

		protected virtual void OnContextChanged()
		{
			Update();
		}

		private void OnIsInputGestureTextDisplayedChanged()
		{
			UpdateInputGestureText();
		}

		protected virtual void OnParameterChanged()
		{
			Update();
		}

		protected virtual void OnTargetMonitorChanged()
		{
			Update();
		}

		protected virtual void OnThunkChanged()
		{
			Update();
		}

		/// <summary>
		/// When Initialize sets Workspace itself, m_isInitialized is already true, so the nested
		/// Initialize call returns at once.
		/// </summary>
		protected virtual void OnWorkspaceChanged()
		{
			if (Workspace != null)
			{
				Initialize(Workspace);
			}
		}

		/// <summary>
		/// Occurs when one the linked command gesture changed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnCommandInputGesturesModified(object sender, EventArgs e)
		{
			UpdateInputGestureText();
		}

		/// <summary>
		/// Occurs when our command invalidation flag changed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnCommandManagerCommandInvalidated(object sender, CommandInvalidatedEventArgs e)
		{
			if (e.Command.Id == m_commandId && e.Context == Context)
			{
				Update();
			}
		}

		/// <summary>
		/// Runs on every InternalCommand change, including to null, so the item hides and its
		/// gesture text clears when the command disappears.
		/// </summary>
		private void OnInternalCommandChanged()
		{
			UpdateVisibility();
			UpdateInputGestureText();
		}

		/// <summary>
		/// Occurs when our workspace context is available.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnWorkspaceInitialized(object sender, InitializedEventArgs e)
		{
			Update();
			UnsubscribeWorkspace();
		}

		/// <summary>
		/// Initializes the command menu item.
		/// </summary>
		/// <param name="workspace">The hosting workspace.</param>
		public void Initialize(IWorkspace workspace)
		{
			if (!m_isInitialized)
			{
				if (workspace == null)
				{
					throw new ArgumentNullException();
				}

				m_isInitialized = true;
				Workspace = workspace;

				if (workspace.IsInitialized == false)
				{
					SubscribeWorkspace();
				}

				SubscribeCommandManager();

				m_image.Height = m_image.Width = 16;
				m_image.SnapsToDevicePixels = true;
				m_image.UseLayoutRounding = true;
				m_image.Stretch = Stretch.UniformToFill;

				Icon = m_image;

				Update();
			}
		}

		/// <summary>
		/// Initializes the command menu item.
		/// </summary>
		/// <param name="workspace">The hosting workspace.</param>
		/// <param name="commandId">The command ID.</param>
		public void Initialize(IWorkspace workspace, Guid commandId)
		{
			CommandId = commandId;
			Initialize(workspace);

			// The lookup uses the Workspace property. After an earlier Initialize, that property
			// keeps the earlier workspace rather than the argument.
			IWorkspaceCommand command = Workspace.CommandManager[commandId];
			if (command == null)
			{
				// An unknown id leaves Header, ToolTip and the image as Update last set them.
				return;
			}

			// Sets the plain command name and icon, without the overrides Update gets from
			// EvaluateCommand.
			Header = command.Name;
			ToolTip = command.Name;
			ImageSource icon;
			// In compact mode, a command with shape geometry is drawn as a 16-pixel image in the
			// foreground brush instead of using its bitmap icon.
			if (FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact && command.ShapeGeometry != null)
			{
				EnsureForegroundBrush();
				icon = ShapeProvider.GetImageSource(command.ShapeGeometry, 16, m_foregroundBrush as Brush);
			}
			else
			{
				icon = command.Icon;
			}

			m_image.Source = icon;
		}

		/// <summary>
		/// Updates the state of this command menu item.
		/// </summary>
		public void Invalidate()
		{
			Update();
		}

		/// <summary>
		/// Subscribes to the specified command.
		/// </summary>
		/// <param name="command">The command to subscribe to.</param>
		private void SubscribeCommand(ICommandInfo command)
		{
			// Called from the InternalCommand change callback with the new command.
			if (command != null)
			{
				command.InputGesturesModified += OnCommandInputGesturesModified;
			}
		}

		/// <summary>
		/// Subscribes to command manager events.
		/// </summary>
		private void SubscribeCommandManager()
		{
			// Skipped when there is no workspace or command manager; nothing retries it later
			// except a workspace change after initialization.
			if (Workspace != null && Workspace.CommandManager != null)
			{
				Workspace.CommandManager.CommandInvalidated += OnCommandManagerCommandInvalidated;
			}
		}

		/// <summary>
		/// Subscribes to the workspace events.
		/// </summary>
		private void SubscribeWorkspace()
		{
			if (Workspace != null)
			{
				Workspace.Initialized += OnWorkspaceInitialized;
			}
		}

		/// <summary>
		/// Unsubscribes from the specified command.
		/// </summary>
		/// <param name="command">The command to unsubscribe from.</param>
		private void UnsubscribeCommand(ICommandInfo command)
		{
			if (command != null)
			{
				command.InputGesturesModified -= OnCommandInputGesturesModified;
			}
		}

		/// <summary>
		/// Unsubscribes from the command manager events.
		/// </summary>
		private void UnsubscribeCommandManager()
		{
			if (Workspace != null && Workspace.CommandManager != null)
			{
				Workspace.CommandManager.CommandInvalidated -= OnCommandManagerCommandInvalidated;
			}
		}

		/// <summary>
		/// Unsubscribes from the workspace events.
		/// </summary>
		private void UnsubscribeWorkspace()
		{
			if (Workspace != null)
			{
				Workspace.Initialized -= OnWorkspaceInitialized;
			}
		}

		/// <summary>
		/// Updates the state of this command menu item.
		/// </summary>
		private void Update()
		{
			IWorkspaceCommand command = null;
			Boolean isEnabled = false;

			if (Workspace != null)
			{
				command = Workspace.CommandManager[m_commandId];

				if (command != null)
				{
					EvaluateCommandEventArgs e;
					// With a thunk, only Parameter is passed, so Scope and TargetMonitor do not
					// affect evaluation on that path.
					if (HasThunk)
					{
						e = Workspace.CommandManager.EvaluateCommand(m_commandId, Parameter, Thunk);
					}
					else
					{
						var context = new CommandContext(Parameter, Scope) { TargetMonitor = TargetMonitor };
						e = Workspace.CommandManager.EvaluateCommand(m_commandId, context);
					}

					isEnabled = e.CanExecute;

					// Icon priority: first the compact-mode shape render, then the icon from
					// evaluation, then the command's own icon. If all are null, the previous
					// Source stays.
					if (FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact && command.ShapeGeometry != null)
					{
						EnsureForegroundBrush();
						m_image.Source = ShapeProvider.GetImageSource(command.ShapeGeometry, 16, m_foregroundBrush as Brush);
					}

					else if (e.OverridenIcon != null)
					{
						m_image.Source = e.OverridenIcon;
					}
					else if (command.Icon != null)
					{
						m_image.Source = command.Icon;
					}

					// An overridden name from evaluation replaces the command name in both Header
					// and ToolTip.
					if (e.OverridenName != null)
					{
						Header = e.OverridenName;
						ToolTip = e.OverridenName;
					}
					else
					{
						Header = command.Name;
						ToolTip = command.Name;
					}
				}
				else
				{
					UpdateVisibility();
				}
			}

			// Assigning this raises the InternalCommand change callback when the command differs,
			// which updates visibility, gesture text and gesture subscriptions.
			InternalCommand = command;
			IsEnabled = isEnabled;

			// A command whose type the feature manager reports as unavailable is collapsed and
			// disabled regardless of evaluation. SetCurrentValue changes the value while keeping
			// the Visibility binding in place.
			if (command != null && FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable(command.GetType()) == false)
			{
				// In this case, there's nothing else to do, we'll always be disabled.
				this.SetCurrentValue(VisibilityProperty, Visibility.Collapsed);
				this.IsEnabled = false;
			}
		}

		/// <summary>
		/// Looks the resource up only while the cache is empty. If the resource is missing or not a
		/// SolidColorBrush, the cache stays null and null is passed to GetImageSource.
		/// </summary>
		private void EnsureForegroundBrush()
		{
			if (m_foregroundBrush == null)
			{
				m_foregroundBrush = Application.Current.TryFindResource("ForegroundBrush") as SolidColorBrush;
			}
		}

		/// <summary>
		/// Updates the input gesture text.
		/// </summary>
		private void UpdateInputGestureText()
		{
			String inputGestureText = String.Empty;

			if (IsInputGestureTextDisplayed && InternalCommand != null)
			{
				foreach (InputGesture inputGesture in InternalCommand.InputGestures)
				{
					KeyGesture keyGesture = inputGesture as KeyGesture;
					if (keyGesture != null)
					{
						inputGestureText = keyGesture.GetDisplayStringForCulture(System.Globalization.CultureInfo.CurrentCulture);

						break;
					}

					SingleKeyGesture sskeyGesture = inputGesture as SingleKeyGesture;
					if (sskeyGesture != null)
					{
						inputGestureText = sskeyGesture.GetDisplayStringForCulture(System.Globalization.CultureInfo.CurrentCulture);

						break;
					}
				}
			}

			InputGestureText = inputGestureText;
		}

		/// <summary>
		/// Sets IsAvailable, then forces whichever binding is on Visibility to re-read it: a
		/// single, multi or priority binding, checked in that order, refreshing only the first
		/// found. With a plain local value on Visibility, no refresh happens.
		/// </summary>
		private void UpdateVisibility()
		{
			IsAvailable = InternalCommand != null;

			var updated = false;
			var expression = BindingOperations.GetBindingExpression(this, VisibilityProperty);
			if (expression != null)
			{
				updated = true;
				expression.UpdateTarget();
			}

			if (updated == false)
			{
				var multiBindingExpression = BindingOperations.GetMultiBindingExpression(this, VisibilityProperty);
				if (multiBindingExpression != null)
				{
					updated = true;
					multiBindingExpression.UpdateTarget();
				}
			}

			if (updated == false)
			{
				var priorityBindingExpression = BindingOperations.GetPriorityBindingExpression(this, VisibilityProperty);
				if (priorityBindingExpression != null)
				{
					updated = true;
					priorityBindingExpression.UpdateTarget();
				}
			}
		}
	}
}
