/*
 * Wraps an EntitySelector and refills the entity types it offers each time the Workspace
 * property changes. A static change callback forwards to the instance method. That method
 * initializes the selector with the workspace, clears its types, adds the types EntityQueryHelper
 * reports as visible for the proxy's administrator flag and security manager, and then appends
 * AccessControlEntity. Entity is a Guid dependency property that defaults to Guid.Empty, and this
 * class's code never reads or writes it.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.DataSet.Helper;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Macro
{
	/// <summary>
	/// Interaction logic for ExecutionParameterEntity.xaml
	/// </summary>
	public partial class ExecutionParameterEntity : UserControl
	{
		public static readonly DependencyProperty EntityProperty =
			DependencyProperty.Register("Entity", typeof(Guid), typeof(ExecutionParameterEntity), new PropertyMetadata(Guid.Empty));

		public static readonly DependencyProperty WorkspaceProperty =
			DependencyProperty.Register("Workspace", typeof(IWorkspace), typeof(ExecutionParameterEntity), new PropertyMetadata(null, OnWorkspacePropertyChanged));

		public Guid Entity
		{
			get { return (Guid)GetValue(EntityProperty); }
			set { SetValue(EntityProperty, value); }
		}

		public IWorkspace Workspace
		{
			get { return (IWorkspace)GetValue(WorkspaceProperty); }
			set { SetValue(WorkspaceProperty, value); }
		}

		public ExecutionParameterEntity()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Dependency property callbacks must be static, so this casts the sender back to the
		/// control and runs the instance logic.
		/// </summary>
		protected static void OnWorkspacePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			ExecutionParameterEntity control = sender as ExecutionParameterEntity;
			
			if (control != null)
			{
				control.OnWorkspaceChanged();
			}
		}

		private void OnWorkspaceChanged()
		{
			// This runs on every change of the property, including a change to null, which leaves
			// the selector as it is.
			if (Workspace == null)
			{
				return;
			}
			IDatastoreProxy proxy = Workspace.Proxy;

			m_entitiesList.Initialize(Workspace);
			// Clearing first means a second workspace change replaces the offered types instead of
			// adding them again.
			m_entitiesList.EntityTypes.Clear();

			EntityType[] entityTypeArray = EntityQueryHelper.GetVisibleEntityTypes(proxy.IsAdministrator, proxy.SecurityManager);
			foreach (EntityType type in entityTypeArray)
			{
				m_entitiesList.EntityTypes.Add(type);
			}

			// Add ALL the Synergis entities supported
			m_entitiesList.EntityTypes.Add(EntityType.AccessControlEntity);
		}
	}
}
