/*
 * Keeps an observable list of editable parameter wrappers in step with an ExecutionContext's
 * parameters, and raises Modified when the user edits one. InitializeControl must supply the
 * workspace before ExecutionContext is set, because setting it rebuilds the list and throws
 * InvalidOperationException when there is no workspace. The rebuild matches parameters by name.
 * New names get a wrapper built from the parameter's type, existing wrappers get their value
 * refreshed, and names the context no longer has are removed. An edit flows back by copying the
 * wrapper's value into its proxy parameter, passing that to UpdateParameter, and then firing
 * Modified.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Macro;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Lantedor.Platform.Windows.Controls.Macro
{
	/// <summary>
	/// Interaction logic for ExecutionParametersPanel.xaml
	/// </summary>
	public partial class ExecutionParametersPanel : UserControl
	{
		#region Delegates and events

		public event EventHandler Modified;

		#endregion

		#region Member variables

		private ExecutionContext m_oExecutionContext;

		#endregion

		#region Properties

		public ExecutionContext ExecutionContext
		{
			get
			{
				return m_oExecutionContext;
			}
			set
			{
				// Setting this to null rebuilds against an empty list, which removes every
				// existing wrapper.
				m_oExecutionContext = value;

				UpdateExecutionParameters();
			}
		}

		public ObservableCollection<ExecutionParameter> ParametersList
		{
			get;
			private set;
		}

		private IWorkspace Workspace
		{
			get;
			set;
		}

		#endregion

		public ExecutionParametersPanel()
		{
			ParametersList = new ObservableCollection<ExecutionParameter>();

			InitializeComponent();
		}

		private void OnExecutionParameterValueChanged(object sender, EventArgs e)
		{
			if (ExecutionContext != null)
			{
				ExecutionParameter parameter = sender as ExecutionParameter;

				// The object cast makes this a reference comparison, so an equal value held in a
				// different instance, such as a separately boxed number, still counts as a change.
				if (parameter != null && ((object)parameter.ProxyParameter.Value != parameter.Value))
				{
					// The proxy is updated before UpdateParameter so the context receives the new
					// value.
					parameter.ProxyParameter.Value = parameter.Value;

					// Update parameter in executioncontext
					ExecutionContext.UpdateParameter(parameter.ProxyParameter);

					OnModified();
				}
			}
		}

		private void OnModified()
		{
			if (Modified != null)
			{
				Modified(this, EventArgs.Empty);
			}
		}

		#region Public method

		public void InitializeControl(IWorkspace workspace)
		{
			this.Workspace = workspace;
		}

		#endregion

		#region UpdateLayout methodes

		public void UpdateExecutionParameters()
		{
			if (ExecutionContext != null)
			{
				UpdateLayout(ExecutionContext.ExecutionParameters);
			}
			else
			{
				UpdateLayout();
			}
		}

		/// <summary>
		/// This hides UIElement.UpdateLayout only for calls inside this class; outside callers
		/// still reach the base layout method.
		/// </summary>
		private new void UpdateLayout()
		{
			UpdateLayout(new List<ExecutionContext.ExecutionParameter>());
		}

		private void UpdateLayout(IEnumerable<ExecutionContext.ExecutionParameter> parametersList)
		{
			if (Workspace == null)
			{
				throw new InvalidOperationException("Must call InitializeControl first");
			}

			// Add or update parameter
			foreach (ExecutionContext.ExecutionParameter variable in parametersList)
			{
				// Matching is by name only. If the context has two parameters with the same
				// PropertyName, the second one just overwrites the value of the wrapper created
				// for the first.
				ExecutionParameter macroParameter = ParametersList.FirstOrDefault(p => p.Name == variable.PropertyName); 

				if (macroParameter == null)
				{
					macroParameter = ExecutionParameter.Build(variable.Type);
					macroParameter.Name = variable.PropertyName;
					// The value is assigned before ValueModified is subscribed, so filling in a
					// new wrapper never triggers OnModified.
					macroParameter.Value = variable.Value;
					macroParameter.ProxyParameter = variable;
					macroParameter.Workspace = Workspace;
					macroParameter.ValueModified += OnExecutionParameterValueChanged;

					// Add it to the list
					ParametersList.Add(macroParameter);
				}
				else
				{
					// Update it
					macroParameter.ProxyParameter = variable;
					macroParameter.Value = variable.Value;
				}
			}

			// Remove non existing parameters
			List<ExecutionParameter> removedList = new List<ExecutionParameter>();
			// Removals are collected first because removing items from the collection while
			// enumerating it would throw.
			foreach (ExecutionParameter parameter in this.ParametersList)
			{
				var foundParameter = parametersList.FirstOrDefault(p => p.PropertyName == parameter.Name);
				// Previously selected, is no longer available
				if (foundParameter == null)
				{
					removedList.Add(parameter);
				}
			}
			if (removedList.Count > 0)
			{
				// Remove them
				foreach (ExecutionParameter macroParameter in removedList)
				{
					// Each removal raises a change notification on ParametersList, so bound views
					// drop that editor.
					ParametersList.Remove(macroParameter);
				}
			}
		}

		#endregion
	}
}
