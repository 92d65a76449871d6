namespace Lantedor.Platform.Windows.Controls
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Input;
	using Lantedor.Platform;
	using Lantedor.Windows.Controls;
	using Lantedor.Workspace;
	using Lantedor.Workspace.Commands;
	using Lantedor.Workspace.Monitors;
	using System.Windows.Interop;
	using System.Windows.Markup;

	public class WorkspaceCommandVectorButton : VectorButton, IDisposable
	{
		public WorkspaceCommandVectorButton()
		{
			IconPosition = Dock.Left;

			var style = Application.Current.TryFindResource( typeof( VectorButton ) ) as Style;
			if( style != null )
			{
				Style = style;
			}
		}

		#region IDisposable

		public void Dispose()
		{
			UnsubscribeCommandManager();
			UnsubscribeWorkspace();
			UnsubscribeCommand( InternalCommand );
		}

		#endregion

		#region Methods

		/// <summary>
		///    Returns true if a command thunk is set or bound, false otherwise.
		/// </summary>
		protected bool HasThunk
		{
			get
			{
				return Thunk != null || GetBindingExpression( ThunkProperty ) != null;
			}
		}

		/// <summary>
		///    Returns the hosted image if any.
		/// </summary>
		protected Image Image { get; private set; }

		/// <summary>
		///     Gets the internal <see cref="IWorkspaceCommand" />.
		/// </summary>
		/// <value>
		///     The <see cref="IWorkspaceCommand" />.
		/// </value>
		protected IWorkspaceCommand InternalCommand
		{
			get
			{
				return (IWorkspaceCommand)GetValue( InternalCommandPropertyKey.DependencyProperty );
			}
			set
			{
				SetValue( InternalCommandPropertyKey, value );
			}
		}

		/// <summary>
		///    Returns the hosted text if any.
		/// </summary>
		protected TextBlock Text { get; private set; }

		private void OnCommandInputGesturesModified( object sender, EventArgs e )
		{
		}

		private void OnCommandManagerCommandInvalidated( object sender, CommandInvalidatedEventArgs e )
		{
			if( e.Context == Context )
			{
				if( e.Command.Id == CommandDown ||
					( e.Command.Id == CommandUp && CommandDown == Guid.Empty ) )
				{
					Update();
				}
			}
		}

		private void OnInternalCommandChanged()
		{
			UpdateVisibility();
		}

		private void OnWorkspaceInitialized( object sender, InitializedEventArgs e )
		{
			UpdateContent();
			Update();
			UnsubscribeWorkspace();
		}

		/// <summary>
		///    Initializes the specified workspace.
		/// </summary>
		public virtual void Initialize( IWorkspace workspace )
		{
			if( !m_isInitialized )
			{
				if( workspace == null )
				{
					throw new ArgumentNullException();
				}

				if( Workspace == null || Workspace != workspace )
				{
					Workspace = workspace;
				}

				if( m_isInitialized )
				{
					return;
				}

				// If the workspace hasn't been initialized, we must defer our initialization and wait
				// for an Initialized event.
				if( !workspace.IsInitialized )
				{
					SubscribeWorkspace();
				}

				SubscribeCommandManager();

				m_isInitialized = true;
				m_hasCustomContent = HasContent;

				UpdateContent();
				Update();
			}
		}

		/// <summary>
		///    Initializes the specified workspace.
		/// </summary>
		public void Initialize( IWorkspace workspace, Guid commandDown, Guid commandUp )
		{
			CommandDown	= commandDown;
			CommandUp = commandUp;
			Workspace = workspace;
		}

		/// <summary>
		///    Initializes the specified workspace.
		/// </summary>
		public void Initialize( IWorkspace workspace, Guid commandId )
		{
			if( ClickMode == ClickMode.Press )
			{
				CommandDown = commandId;
			}
			else
			{
				CommandUp = commandId;
			}

			Workspace = workspace;
		}

		/// <summary>
		/// Initializes the specified command id.
		/// </summary>
		/// <param name="commandId">The command id.</param>
		/// <param name="enhancedCommandId">The enhanced command id.</param>
		/// <param name="workspace">The workspace.</param>
		public void Initialize( Guid commandId, Guid enhancedCommandId, IWorkspace workspace )
		{
			if( ClickMode == ClickMode.Press )
			{
				CommandDown = commandId;
				EnhancedDownCommand = enhancedCommandId;
			}
			else
			{
				CommandUp = commandId;
				EnhancedUpCommand = enhancedCommandId;
			}

			Workspace = workspace;
		}

		/// <summary>
		/// Initializes the specified command down.
		/// </summary>
		/// <param name="commandDown">The command down.</param>
		/// <param name="commandUp">The command up.</param>
		/// <param name="enhancedDownCommandId">The enhanced down command id.</param>
		/// <param name="enhancedUpCommandId">The enhanced up command id.</param>
		/// <param name="workspace">The workspace.</param>
		public void Initialize( Guid commandDown, Guid commandUp, Guid enhancedDownCommandId, Guid enhancedUpCommandId, IWorkspace workspace )
		{
			CommandDown					   = commandDown;
			CommandUp					   = commandUp;
			EnhancedDownCommand		= enhancedDownCommandId;
			EnhancedUpCommand			= enhancedUpCommandId;
			Workspace					  = workspace;
		}

		/// <summary>
		///    Forces an invalidation of this button state and contents.
		/// </summary>
		public void Invalidate()
		{
			Update();
		}

		/// <summary>
		///    Executes the down command.
		/// </summary>
		protected virtual void ExecuteDownCommand()
		{
			if( Workspace != null )
			{
				var context = new CommandContext( Parameter, Scope );
				context.TargetMonitor = TargetMonitor;

				if( HasThunk )
				{
					Workspace.CommandManager.ExecuteCommand( CommandDown, context, Thunk );
				}
				else
				{
					Workspace.CommandManager.ExecuteCommand( CommandDown, context );
				}
			}
		}

		/// <summary>
		///    Executes the up command.
		/// </summary>
		protected virtual void ExecuteUpCommand()
		{
			if( Workspace != null )
			{
				var context = new CommandContext( Parameter, Scope );
				context.TargetMonitor = TargetMonitor;

				if( HasThunk )
				{
					Workspace.CommandManager.ExecuteCommand( CommandUp, context, Thunk );
				}
				else
				{
					Workspace.CommandManager.ExecuteCommand( CommandUp, context );
				}
			}
		}

		/// <summary>
		/// Executes the enhanced down command.
		/// </summary>
		protected virtual void ExecuteEnhancedDownCommand()
		{
			if( Workspace != null )
			{
				var context = new CommandContext( Parameter, Scope );
				context.TargetMonitor = TargetMonitor;

				if( HasThunk )
				{
					Workspace.CommandManager.ExecuteCommand( EnhancedDownCommand, context, Thunk );
				}
				else
				{
					Workspace.CommandManager.ExecuteCommand( EnhancedDownCommand, context );
				}
			}
		}

		/// <summary>
		/// Executes the enhanced up command.
		/// </summary>
		protected virtual void ExecuteEnhancedUpCommand()
		{
			if( Workspace != null )
			{
				var context = new CommandContext( Parameter, Scope );
				context.TargetMonitor = TargetMonitor;

				if( HasThunk )
				{
					Workspace.CommandManager.ExecuteCommand( EnhancedUpCommand, context, Thunk );
				}
				else
				{
					Workspace.CommandManager.ExecuteCommand( EnhancedUpCommand, context );
				}
			}
		}

		/// <summary>
		///    Updates the button state and content.
		/// </summary>
		protected virtual void Update()
		{
			IWorkspaceCommand command = null;
			bool enabled = false;

			if( Workspace != null )
			{
				var commandId = CommandDown;

				if( commandId == Guid.Empty )
				{
					commandId = CommandUp;
				}

				command = Workspace.CommandManager[commandId];

				if( command != null )
				{
					EvaluateCommandEventArgs args;
					if( HasThunk )
					{
						args = Workspace.CommandManager.EvaluateCommand( commandId, Parameter, Thunk );
					}
					else
					{
						var context = new CommandContext( Parameter, Scope );
						context.TargetMonitor = TargetMonitor;

						args = Workspace.CommandManager.EvaluateCommand( commandId, context );
					}

					enabled = args.CanExecute;

					if( args.OverridenIcon != null && Image != null )
					{
						Image.Source = args.OverridenIcon;
					}

					if( args.OverridenName != null )
					{
						if( Text != null )
						{
							Text.Text = args.OverridenName;
						}

						if( ToolTip != null )
						{
							ToolTip = args.OverridenName;
						}
					}
				}
				else
				{
					UpdateVisibility();
				}
			}

			InternalCommand = command;

			IsEnabled = enabled;
		}

		/// <summary>
		///    Updates the visibility.
		/// </summary>
		protected void UpdateVisibility()
		{
			// If we don't have a command, collapse.
			if( InternalCommand == null )
			{
				SetCurrentValue( VisibilityProperty, Visibility.Collapsed );
			}
			// If we have a command and no explicit Visibility binding, show.
			else
			{
				// However, let's preserve any potential existing binding expression first.
				bool hasExpression = false;
				var visiblityBindingExpression = BindingOperations.GetBindingExpression( this, VisibilityProperty );

				if( visiblityBindingExpression != null )
				{
					hasExpression = true;

					// Update the target to eventually reevaluate the binding.
					visiblityBindingExpression.UpdateTarget();
				}

				if( !hasExpression )
				{
					var multiVisibilityBindingExpression = BindingOperations.GetMultiBindingExpression( this, VisibilityProperty );

					if( multiVisibilityBindingExpression != null )
					{
						hasExpression = true;

						// Update the target to eventually reevaluate the binding.
						multiVisibilityBindingExpression.UpdateTarget();
					}
				}

				if( !hasExpression )
				{
					var priorityVisibilityBindingExpression = BindingOperations.GetPriorityBindingExpression( this, VisibilityProperty );

					if( priorityVisibilityBindingExpression != null )
					{
						hasExpression = true;

						// Update the target to eventually reevaluate the binding.
						priorityVisibilityBindingExpression.UpdateTarget();
					}
				}

				// As a last resort, set the visibility to visible.
				if( !hasExpression )
				{
					Visibility = Visibility.Visible;
				}
			}
		}

		private IWorkspaceCommand GetCommand()
		{
			IWorkspaceCommand result = Workspace.CommandManager[CommandDown];

			if( result == null )
			{
				result = Workspace.CommandManager[CommandUp];
			}

			return result;
		}

		/// <summary>
		///    Subscribes to the specified command events.
		/// </summary>
		private void SubscribeCommand( IWorkspaceCommand command )
		{
			if( command != null )
			{
				command.InputGesturesModified += OnCommandInputGesturesModified;
			}
		}

		/// <summary>
		///    Subscribes to the command manager events.
		/// </summary>
		private void SubscribeCommandManager()
		{
			if( Workspace != null && 
				Workspace.CommandManager != null )
			{
				Workspace.CommandManager.CommandInvalidated += OnCommandManagerCommandInvalidated;
			}
		}

		/// <summary>
		///    Subscribes to the workspace events.
		/// </summary>
		private void SubscribeWorkspace()
		{
			if( Workspace != null )
			{
				Workspace.Initialized += OnWorkspaceInitialized;
			}
		}

		/// <summary>
		///    Unsubscribes from the specified command events.
		/// </summary>
		private void UnsubscribeCommand( IWorkspaceCommand command )
		{
			if( command != null )
			{
				command.InputGesturesModified -= OnCommandInputGesturesModified;
			}
		}

		/// <summary>
		///    Unsubscribes from the command manager events.
		/// </summary>
		private void UnsubscribeCommandManager()
		{
			if( Workspace != null && 
				Workspace.CommandManager != null )
			{
				Workspace.CommandManager.CommandInvalidated -= OnCommandManagerCommandInvalidated;
			}
		}

		/// <summary>
		///    Unsubscribes from the workspace events.
		/// </summary>
		private void UnsubscribeWorkspace()
		{
			if( Workspace != null )
			{
				Workspace.Initialized -= OnWorkspaceInitialized;
			}
		}

		private void UpdateContent()
		{
			var command = GetCommand();

			if( command == null )
			{
				return;
			}

			if( m_hasCustomContent )
			{
				return;
			}

			IconGeometry = command.ShapeGeometry;

			Title = IsLabelVisible ? command.Name : null;
			ToolTip = command.Name;
		}

		/// <summary>
		///    Manages the <see cref="CommandDown" /> changed event.
		/// </summary>
		private static void OnPropertyCommandChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			var vectorButton = sender as WorkspaceCommandVectorButton;

			if( vectorButton != null )
			{
				vectorButton.OnCommandChanged();
			}
		}

		/// <summary>
		///    Manages the <see cref="Context" /> changed event.
		/// </summary>
		private static void OnPropertyContextChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			var vectorButton = sender as WorkspaceCommandVectorButton;

			if( vectorButton != null )
			{
				vectorButton.OnContextChanged();
			}
		}

		private static void OnPropertyInternalCommandChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			var vectorButton = sender as WorkspaceCommandVectorButton;

			if( vectorButton != null )
			{
				vectorButton.UnsubscribeCommand( e.OldValue as IWorkspaceCommand );
				vectorButton.OnInternalCommandChanged();
				vectorButton.SubscribeCommand( e.NewValue as IWorkspaceCommand );
			}
		}

		/// <summary>
		///    Manages the <see cref="IsLabelVisible" /> changed event.
		/// </summary>
		private static void OnPropertyIsLabelVisibleChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			var vectorButton = sender as WorkspaceCommandVectorButton;

			if( vectorButton != null )
			{
				vectorButton.OnIsLabelVisibleChanged();
			}
		}

		/// <summary>
		///    Manages the <see cref="Parameter" /> changed event.
		/// </summary>
		private static void OnPropertyParameterChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			var vectorButton = sender as WorkspaceCommandVectorButton;

			if( vectorButton != null )
			{
				vectorButton.OnParameterChanged();
			}
		}

		/// <summary>
		///    Manages the <see cref="TargetMonitor" /> changed event.
		/// </summary>
		private static void OnPropertyTargetMonitorChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			var vectorButton = sender as WorkspaceCommandVectorButton;

			if( vectorButton != null )
			{
				vectorButton.OnTargetMonitorChanged();
			}
		}

		/// <summary>
		///    Manages the <see cref="Thunk" /> changed event.
		/// </summary>
		private static void OnPropertyThunkChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			var vectorButton = sender as WorkspaceCommandVectorButton;

			if( vectorButton != null )
			{
				vectorButton.OnThunkChanged();
			}
		}

		/// <summary>
		///    Manages the <see cref="Workspace" /> changed event.
		/// </summary>
		private static void OnPropertyWorkspaceChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			var vectorButton = sender as WorkspaceCommandVectorButton;

			if( vectorButton != null )
			{
				if( vectorButton.m_isInitialized )
				{
					var oldWorkspace = e.OldValue as IWorkspace;
					if( oldWorkspace != null && oldWorkspace.CommandManager != null )
					{
						oldWorkspace.CommandManager.CommandInvalidated -= vectorButton.OnCommandManagerCommandInvalidated;
					}

					vectorButton.SubscribeCommandManager();
				}

				vectorButton.OnWorkspaceChanged();
			}
		}

		/// <summary>
		///    Raises the <see cref="CommandDown" /> changed event.
		/// </summary>
		protected virtual void OnCommandChanged()
		{
			Update();
		}

		/// <summary>
		///    Raises the <see cref="Context" /> changed event.
		/// </summary>
		protected virtual void OnContextChanged()
		{
			Update();
		}

		/// <summary>
		///    Raises the <see cref="IsLabelVisible" /> changed event.
		/// </summary>
		protected virtual void OnIsLabelVisibleChanged()
		{
			if( m_isInitialized && Workspace != null )
			{
				UpdateContent();
			}

			Update();
		}

		/// <summary>
		///    Raises the <see cref="UIElement.KeyDown" /> attached event.
		/// </summary>
		/// <param name="e"> KeyEventArgs that contains the event data. </param>
		protected override void OnKeyDown( KeyEventArgs e )
		{
			if( e.Handled )
			{
				return;
			}

			base.OnKeyDown( e );

			if( ClickMode != ClickMode.Hover )
			{
				if( e.Key == Key.Space )
				{
					if( ( ( Keyboard.Modifiers & ( ModifierKeys.Alt | ModifierKeys.Control ) ) != ModifierKeys.Alt ) &&
						( e.OriginalSource == this ) )
					{
						if( CommandDown != Guid.Empty )
						{
							ExecuteDownCommand();
						}

						e.Handled = true;
					}
				}
				else if( e.Key == Key.Return )
				{
					// NOTE: If you look carefully at the original ButtonBase code,
					// [Space] is not OK, only [Return] is.
					if( ( (bool)GetValue( KeyboardNavigation.AcceptsReturnProperty ) ) &&
						( e.OriginalSource == this ) )
					{
						if( CommandDown != Guid.Empty )
						{
							ExecuteDownCommand();
						}
						else if( CommandUp != Guid.Empty )
						{
							ExecuteUpCommand();
						}

						e.Handled = true;
					}
				}
			}
		}

		/// <summary>
		///    Raises the <see cref="UIElement.KeyUp" /> attached event.
		/// </summary>
		/// <param name="e"> KeyEventArgs that contains the event data. </param>
		protected override void OnKeyUp( KeyEventArgs e )
		{
			if( e.Handled )
			{
				return;
			}

			base.OnKeyUp( e );

			if( ClickMode != ClickMode.Hover &&
				( e.Key == Key.Space ) )
			{
				if( ( ( Keyboard.Modifiers & ( ModifierKeys.Alt | ModifierKeys.Control ) ) != ModifierKeys.Alt ) &&
					( e.OriginalSource == this ) )
				{
					if( CommandUp != Guid.Empty )
					{
						ExecuteUpCommand();
					}

					e.Handled = true;
				}
			}
		}

		/// <summary>
		///    Called when <see cref="E:System.Windows.UIElement.MouseLeftButtonDown" /> is raised on this element.
		/// </summary>
		/// <param name="e"> Event data for the event. </param>
		protected override void OnMouseLeftButtonDown( MouseButtonEventArgs e )
		{
			m_lastDownCommandId = null;

			if( e.Handled )
			{
				return;
			}

			base.OnMouseLeftButtonDown( e );

			if( EnhancedDownCommand != Guid.Empty )
			{
				if( Keyboard.IsKeyDown( Key.LeftCtrl ) || Keyboard.IsKeyDown( Key.RightCtrl ) )
				{
					if( Keyboard.IsKeyDown( Key.LeftShift ) || Keyboard.IsKeyDown( Key.RightShift ) )
					{
						ExecuteEnhancedDownCommand();
						m_lastDownCommandId = EnhancedDownCommand;
						return;
					}
				}
			}

			if( CommandDown != Guid.Empty )
			{
				ExecuteDownCommand();
				m_lastDownCommandId = CommandDown;
			}
		}

		/// <summary>
		///    Called when <see cref="E:System.Windows.UIElement.MouseLeftButtonUp" /> is raised on this element.
		/// </summary>
		/// <param name="e"> Event data for the event. </param>
		protected override void OnMouseLeftButtonUp( MouseButtonEventArgs e )
		{
			if( e.Handled )
			{
				return;
			}

			base.OnMouseLeftButtonUp( e );

			if( ClickMode == ClickMode.Release &&
				!IsMouseOver )
			{
				return;
			}

			var isEnhancedDown = ( Keyboard.IsKeyDown( Key.LeftCtrl ) || Keyboard.IsKeyDown( Key.RightCtrl ) ) &&
						( Keyboard.IsKeyDown( Key.LeftShift ) || Keyboard.IsKeyDown( Key.RightShift ) );

			if( EnhancedUpCommand != Guid.Empty &&
				m_lastDownCommandId != CommandDown &&
				( isEnhancedDown || m_lastDownCommandId == EnhancedDownCommand ) )
			{
				ExecuteEnhancedUpCommand();
			}
			else if( CommandUp != Guid.Empty &&
					 m_lastDownCommandId != EnhancedDownCommand )
			{
				ExecuteUpCommand();
			}
		}

		/// <summary>
		///    Raises the <see cref="Parameter" /> changed event.
		/// </summary>
		protected virtual void OnParameterChanged()
		{
			Update();
		}

		/// <summary>
		///    Raises the <see cref="TargetMonitor" /> changed event.
		/// </summary>
		protected virtual void OnTargetMonitorChanged()
		{
			Update();
		}

		/// <summary>
		///    Raises the <see cref="Thunk" /> changed event.
		/// </summary>
		protected virtual void OnThunkChanged()
		{
			Update();
		}

		/// <summary>
		///    Raises the <see cref="Workspace" /> changed event.
		/// </summary>
		protected virtual void OnWorkspaceChanged()
		{
			if( Workspace != null )
			{
				Initialize( Workspace );
			}
		}

		#endregion

		#region Properties

		/// <summary>
		///     Gets or sets the <see cref="ICommand" /> Id to use on mouse button down.
		/// </summary>
		/// <value>
		///     The <see cref="ICommand" /> to use on mouse button down.
		/// </value>
		public Guid CommandDown
		{
			get
			{
				return (Guid)GetValue( CommandDownProperty );
			}
			set
			{
				SetValue( CommandDownProperty, value );
			}
		}

		/// <summary>
		///     Gets or sets the <see cref="ICommand" /> Id to use on mouse button up.
		/// </summary>
		/// <value>
		///     The <see cref="ICommand" /> to use on mouse button up.
		/// </value>
		public Guid CommandUp
		{
			get
			{
				return (Guid)GetValue( CommandUpProperty );
			}
			set
			{
				SetValue( CommandUpProperty, value );
			}
		}

		/// <summary>
		///    Gets or sets the context.
		/// </summary>
		/// <value>
		///    The context.
		/// </value>
		public object Context
		{
			get
			{
				return GetValue( ContextProperty );
			}
			set
			{
				SetValue( ContextProperty, value );
			}
		}

		/// <summary>
		///    Gets or sets a value indicating whether the command name is shown as the label.
		/// </summary>
		/// <value>
		///     <c>true</c> if the label is visible; otherwise, <c>false</c>.
		/// </value>
		public bool IsLabelVisible
		{
			get
			{
				return (bool)GetValue( IsLabelVisibleProperty );
			}
			set
			{
				SetValue( IsLabelVisibleProperty, value );
			}
		}

		/// <summary>
		///    Gets or sets the parameter.
		/// </summary>
		/// <value>
		///    The parameter.
		/// </value>
		public object Parameter
		{
			get
			{
				return GetValue( ParameterProperty );
			}
			set
			{
				SetValue( ParameterProperty, value );
			}
		}

		/// <summary>
		///    Gets or sets the scope.
		/// </summary>
		/// <value>
		///    The scope.
		/// </value>
		public CommandScope? Scope { get; set; }

		/// <summary>
		///    Gets or sets the target monitor.
		/// </summary>
		/// <value>
		///    The target monitor.
		/// </value>
		public IMonitor TargetMonitor
		{
			get
			{
				return (IMonitor)GetValue( TargetMonitorProperty );
			}
			set
			{
				SetValue( TargetMonitorProperty, value );
			}
		}

		/// <summary>
		///     Gets or sets the command thunk.
		/// </summary>
		public ICommandThunk Thunk
		{
			get
			{
				return (ICommandThunk)GetValue( ThunkProperty );
			}
			set
			{
				SetValue( ThunkProperty, value );
			}
		}

		/// <summary>
		///    Gets or sets the workspace.
		/// </summary>
		/// <value>
		///    The workspace.
		/// </value>
		public IWorkspace Workspace
		{
			get
			{
				return (IWorkspace)GetValue( WorkspaceProperty );
			}
			set
			{
				SetValue( WorkspaceProperty, value );
			}
		}

		/// <summary>
		///    Defines the <see cref="CommandDown" /> property.
		/// </summary>
		public static readonly DependencyProperty CommandDownProperty = DependencyProperty.Register( "CommandDown", typeof( Guid ),
																									 typeof( WorkspaceCommandVectorButton ),
																									 new PropertyMetadata( Guid.Empty, OnPropertyCommandChanged ) );

		/// <summary>
		///    Defines the <see cref="CommandUp" /> property.
		/// </summary>
		public static readonly DependencyProperty CommandUpProperty = DependencyProperty.Register( "CommandUp", typeof( Guid ),
																								   typeof( WorkspaceCommandVectorButton ),
																								   new PropertyMetadata( Guid.Empty, OnPropertyCommandChanged ) );

		/// <summary>
		///    Defines the <see cref="Context" /> property.
		/// </summary>
		public static readonly DependencyProperty ContextProperty = DependencyProperty.Register( "Context", typeof( object ),
																								 typeof( WorkspaceCommandVectorButton ),
																								 new PropertyMetadata( null, OnPropertyContextChanged ) );

		/// <summary>
		///    Defines the <see cref="IsLabelVisible" /> property.
		/// </summary>
		public static readonly DependencyProperty IsLabelVisibleProperty = DependencyProperty.Register( "IsLabelVisible", typeof( bool ),
																									 typeof( WorkspaceCommandVectorButton ),
																									 new PropertyMetadata( false,
																														   OnPropertyIsLabelVisibleChanged ) );

		/// <summary>
		///    Defines the <see cref="Parameter" /> property.
		/// </summary>
		public static readonly DependencyProperty ParameterProperty = DependencyProperty.Register( "Parameter", typeof( object ),
																								   typeof( WorkspaceCommandVectorButton ),
																								   new PropertyMetadata( null,
																														 OnPropertyParameterChanged ) );

		/// <summary>
		///    Defines the <see cref="TargetMonitor" /> property.
		/// </summary>
		public static readonly DependencyProperty TargetMonitorProperty = DependencyProperty.Register( "TargetMonitor", typeof( IMonitor ),
																									   typeof( WorkspaceCommandVectorButton ),
																									   new PropertyMetadata( null,
																															 OnPropertyTargetMonitorChanged ) );

		/// <summary>
		///    Defines the <see cref="Thunk" /> property.
		/// </summary>
		public static readonly DependencyProperty ThunkProperty = DependencyProperty.Register( "Thunk", typeof( ICommandThunk ),
																							   typeof( WorkspaceCommandVectorButton ),
																							   new PropertyMetadata( null,
																													 OnPropertyThunkChanged ) );

		/// <summary>
		///    Defines the <see cref="Workspace" /> property.
		/// </summary>
		public static readonly DependencyProperty WorkspaceProperty = DependencyProperty.Register( "Workspace", typeof( IWorkspace ),
																								   typeof( WorkspaceCommandVectorButton ),
																								   new PropertyMetadata( null,
																														 OnPropertyWorkspaceChanged ) );

		#endregion
		private static readonly DependencyPropertyKey InternalCommandPropertyKey =
			DependencyProperty.RegisterReadOnly( "InternalCommand",
				typeof( IWorkspaceCommand ), typeof( WorkspaceCommandVectorButton ), new PropertyMetadata( null, OnPropertyInternalCommandChanged ) );

		private bool m_hasCustomContent;
		private bool m_isInitialized;
		private Guid? m_lastDownCommandId;
		/// <summary>
		///     Gets or sets the Enhanced <see cref="ICommand" /> Id to use on left mouse button down.
		///	CTRL+SHIFT+left click on the button will invoke it.
		/// </summary>
		/// <value>
		///     The Enhanced <see cref="ICommand" /> to use on left mouse button down.
		/// </value>
		public Guid EnhancedDownCommand
		{
			get
			{
				return (Guid)GetValue( EnhancedDownCommandProperty );
			}
			set
			{
				SetValue( EnhancedDownCommandProperty, value );
			}
		}
		/// <summary>
		///     Gets or sets the Enhanced <see cref="ICommand" /> Id to use on left mouse button up.
		///	CTRL+SHIFT+left click on the button will invoke it.
		/// </summary>
		/// <value>
		///     The Enhanced <see cref="ICommand" /> to use on left mouse button up.
		/// </value>
		public Guid EnhancedUpCommand
		{
			get
			{
				return (Guid)GetValue( EnhancedUpCommandProperty );
			}
			set
			{
				SetValue( EnhancedUpCommandProperty, value );
			}
		}
		/// <summary>
		///    Defines the <see cref="EnhancedDownCommand" /> property.
		/// </summary>
		public static readonly DependencyProperty EnhancedDownCommandProperty =
			DependencyProperty.Register( "EnhancedDownCommand", typeof( Guid ), typeof( WorkspaceCommandVectorButton ),
				new PropertyMetadata( Guid.Empty, OnPropertyCommandChanged ) );

		/// <summary>
		///    Defines the <see cref="EnhancedUpCommand" /> property.
		/// </summary>
		public static readonly DependencyProperty EnhancedUpCommandProperty =
			DependencyProperty.Register( "EnhancedUpCommand", typeof( Guid ), typeof( WorkspaceCommandVectorButton ),
				new PropertyMetadata( Guid.Empty, OnPropertyCommandChanged ) );
	}
}
