// Stand-in for the workspace host's command manager (the host framework is not here; its input handling is WPF, which
// does not run under Mono): the commands of a workspace, by id. A command is evaluated and executed by the object its
// scope gives (ExtractCommandThunk: the workspace or a monitor, which handle it or hand it to the command's own
// handlers), or by the command's own handlers. Keys typed on the keyboard or received from an input manager select
// the command bound to them (its gesture); digits typed before fill the scratchpad, the command's number parameter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Lantedor.Diagnostics.Logging;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Workspace.Commands
{
    public abstract class CommandManager : ICommandManager, IDisposable
    {
        protected readonly ILogger m_logger;

        readonly Dictionary<Guid, IWorkspaceCommand> m_commands = new Dictionary<Guid, IWorkspaceCommand>();
        readonly Dictionary<string, Action> m_handlers = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        readonly List<IKeyboardInputManagerService> m_inputManagers = new List<IKeyboardInputManagerService>();
        int m_scratchPad = -1;

        protected CommandManager(IWorkspace workspace)
        {
            Workspace = workspace;
            m_logger = GlobalLogManager.GetClassLogger(GetType());
        }

        public event EventHandler<CommandInvalidatedEventArgs> CommandInvalidated;

        public IWorkspace Workspace { get; }

        public IDictionary<Guid, IWorkspaceCommand> Commands => m_commands;

        public IWorkspaceCommand this[Guid commandId]
        {
            get { return m_commands.TryGetValue(commandId, out IWorkspaceCommand command) ? command : null; }
        }

        /// <summary>
        /// The number typed before a command (a tile, a monitor, an entity), or -1.
        /// </summary>
        public int ScratchPad
        {
            get { return m_scratchPad; }
            protected set
            {
                if (m_scratchPad != value)
                {
                    m_scratchPad = value;
                    OnScratchPadChanged();
                }
            }
        }

        public virtual void Initialize()
        {
            InputManager.Current.PostProcessInput += OnInputManagerPostProcessInput;
            if (Workspace.IsInitialized)
            {
                OnWorkspaceInitialized();
            }
            else
            {
                Workspace.Initialized += (sender, e) => OnWorkspaceInitialized();
            }
        }

        public virtual void RegisterCommand(IWorkspaceCommand command)
        {
            m_commands[command.Id] = command;
        }

        public void RegisterHandler(string name, Action handler)
        {
            m_handlers[name] = handler;
        }

        public void RegisterInputManager(IKeyboardInputManagerService inputManager)
        {
            if (!m_inputManagers.Contains(inputManager))
            {
                m_inputManagers.Add(inputManager);
                inputManager.InputReceived += OnInputManagerInputReceived;
            }
        }

        public void UnregisterInputManager(IKeyboardInputManagerService inputManager)
        {
            if (m_inputManagers.Remove(inputManager))
            {
                inputManager.InputReceived -= OnInputManagerInputReceived;
            }
        }

        public EvaluateCommandEventArgs EvaluateCommand(Guid commandId, object context)
        {
            return EvaluateCommand(commandId, context, null);
        }

        public EvaluateCommandEventArgs EvaluateCommand(Guid commandId, object context, ICommandThunk thunk)
        {
            var args = new EvaluateCommandEventArgs(Parameter(context));
            IWorkspaceCommand command = this[commandId];
            if (command == null)
            {
                return args;
            }
            thunk = thunk ?? ExtractCommandThunk(command, context as ICommandContext);
            if (thunk is Workspace workspace)
            {
                workspace.EvaluateCommand(command, args);
            }
            else if (thunk is Monitors.MonitorBase monitor)
            {
                monitor.EvaluateCommand(command, args);
            }
            else
            {
                command.Evaluate(args);
            }
            return args;
        }

        public void ExecuteCommand(Guid commandId)
        {
            ExecuteCommand(commandId, null, null);
        }

        public void ExecuteCommand(Guid commandId, object context)
        {
            ExecuteCommand(commandId, context, null);
        }

        public void ExecuteCommand(Guid commandId, object context, ICommandThunk thunk)
        {
            IWorkspaceCommand command = this[commandId];
            if (command == null || !EvaluateCommand(commandId, context, thunk).CanExecute)
            {
                return;
            }
            var args = new ExecuteCommandEventArgs(Parameter(context));
            thunk = thunk ?? ExtractCommandThunk(command, context as ICommandContext);
            if (thunk is Workspace workspace)
            {
                workspace.ExecuteCommand(command, args);
            }
            else if (thunk is Monitors.MonitorBase monitor)
            {
                monitor.ExecuteCommand(command, args);
            }
            else
            {
                command.Execute(args);
            }
        }

        public void InvalidateCommand(Guid commandId)
        {
            InvalidateCommand(commandId, null);
        }

        public void InvalidateCommand(Guid commandId, object context)
        {
            IWorkspaceCommand command = this[commandId];
            if (command != null)
            {
                CommandInvalidated?.Invoke(this, new CommandInvalidatedEventArgs(command, context));
            }
        }

        public void Dispose()
        {
            InputManager.Current.PostProcessInput -= OnInputManagerPostProcessInput;
            foreach (IKeyboardInputManagerService inputManager in m_inputManagers.ToList())
            {
                UnregisterInputManager(inputManager);
            }
        }

        /// <summary>
        /// The object that carries the command out for its scope (the workspace, the active monitor...), or null for
        /// the command's own handlers.
        /// </summary>
        protected virtual ICommandThunk ExtractCommandThunk(IWorkspaceCommand command, ICommandContext context)
        {
            CommandScope scope = context?.Scope ?? command.Scope;
            if (scope == CommandScope.Workspace)
            {
                return Workspace;
            }
            return scope == CommandScope.Monitor ? context?.TargetMonitor ?? Workspace.ActiveMonitor : null;
        }

        protected virtual void OnWorkspaceInitialized()
        {
        }

        protected virtual void OnScratchPadChanged()
        {
        }

        protected void ClearScratchPad()
        {
            ScratchPad = -1;
        }

        /// <summary>
        /// The command one of whose input gestures the input matches, or null.
        /// </summary>
        protected IWorkspaceCommand FindCommand(InputEventArgs args)
        {
            return m_commands.Values.FirstOrDefault(command => command.InputGestures != null && command.InputGestures.Cast<InputGesture>().Any(gesture => gesture.Matches(null, args)));
        }

        /// <summary>
        /// Whether a key is not for commands: a digit goes to the scratchpad instead.
        /// </summary>
        protected bool MustIgnoreKey(KeyEventArgs args)
        {
            int digit = Digit(args.Key);
            if (digit < 0)
            {
                return false;
            }
            if (args.IsDown && !args.IsRepeat)
            {
                ScratchPad = Math.Max(ScratchPad, 0) * 10 + digit;
            }
            return true;
        }

        /// <summary>
        /// Processes the input received from the keyboard of the application.
        /// </summary>
        protected virtual void OnInputManagerPostProcessInput(object sender, ProcessInputEventArgs e)
        {
            var keyArgs = e.StagingItem.Input as KeyEventArgs;
            if (keyArgs != null && !MustIgnoreKey(keyArgs))
            {
                ProcessInput(keyArgs, keyArgs.IsRepeat);
            }
        }

        protected virtual void ProcessInput(InputEventArgs args, bool isRepeatedKey)
        {
            IWorkspaceCommand command = FindCommand(args);
            if (command != null && !(isRepeatedKey && command.IsLocalOnly))
            {
                ExecuteCommand(command.Id, new CommandContext(ScratchPad, null));
                args.Handled = true;
                ClearScratchPad();
            }
        }

        protected virtual void ProcessInputFromInputManager(InputEventArgs args)
        {
            ProcessInput(args, false);
        }

        void OnInputManagerInputReceived(object sender, InputEventArgs e)
        {
            ProcessInputFromInputManager(e);
        }

        static object Parameter(object context)
        {
            return context is ICommandContext commandContext ? commandContext.Parameter : context;
        }

        static int Digit(Key key)
        {
            if (key >= Key.D0 && key <= Key.D9)
            {
                return key - Key.D0;
            }
            return key >= Key.NumPad0 && key <= Key.NumPad9 ? key - Key.NumPad0 : -1;
        }
    }
}
