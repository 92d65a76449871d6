using System;
using System.Windows.Input;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls.Wizards.Pages
{
	/// <summary>
	/// ViewModel for the AddEntityPage Options
	/// </summary>
	public class AddEntityNextAction
	{
		#region Private members

		/// <summary>
		/// Actions executed when the button is clicked
		/// </summary>
		private ICommand m_actionCommand;

		#endregion

		#region Public properties

		// Delegates to be called when the button is clicked. Called if not Null.
		public OnActionClickedDelegate ActionClickedDelegate
		{
			get;
			set;
		}

		/// <summary>
		/// Actions executed when the button is clicked
		/// </summary>
		public ICommand ActionCommand
		{
			get
			{
				return m_actionCommand ?? (m_actionCommand = new RelayCommand(param => Execute(), param => CanExecute()));
			}
		}

		// Option description
		public string Description
		{
			get;
			set;
		}

		// Indicates if the button is enabled
		public bool Enabled
		{
			get;
			set;
		}

		// Button icon
		public ImageSource Icon
		{
			get;
			set;
		}

		#endregion

		#region Commands

		private bool CanExecute()
		{
			return Enabled;
		}

		private void Execute()
		{
			if (ActionClickedDelegate == null)
			{
				return;
			}

			ActionClickedDelegate(this, new EventArgs());
		}

		#endregion

		private class RelayCommand : ICommand
		{
			#region Fields

			readonly Predicate<object> m_canExecute;
			readonly Action<object> m_execute;

			#endregion

			#region Constructors

			public RelayCommand(Action<object> execute, Predicate<object> canExecute)
			{
				if (execute == null)
					throw new ArgumentNullException("execute");

				m_execute = execute;
				m_canExecute = canExecute;
			}

			public RelayCommand(Action<object> execute)
				: this(execute, null)
			{ }

			#endregion

			#region ICommand Members

			[System.Diagnostics.DebuggerStepThrough]
			public bool CanExecute(object parameters)
			{
				return m_canExecute == null ? true : m_canExecute(parameters);
			}

			public event EventHandler CanExecuteChanged
			{
				add
				{
					CommandManager.RequerySuggested += value;
				}
				remove
				{
					CommandManager.RequerySuggested -= value;
				}
			}

			public void Execute(object parameters)
			{
				m_execute(parameters);
			}

			#endregion
		}
	}
}
