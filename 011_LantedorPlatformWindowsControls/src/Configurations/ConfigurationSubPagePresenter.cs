using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Lantedor.Sentinel.Common;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces;
using Lantedor.Sentinel.DSProxy;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.Interfaces;
using Lantedor.Diagnostics.Logging;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Themes;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Forms;

namespace Lantedor.Platform.Windows.Controls.Configurations
{
	public abstract class ConfigurationSubPagePresenter : DependencyObject, IConfigurationTabPage, ITabPage, ICommittableControl, IDisposable
	{
		#region Nested types

		/// <summary>
		/// The state of the configuration sub page presenter.
		/// </summary>
		public enum ModelState
		{
			Refreshing = 0,
			Active = 1,
			Invalid = 2,
		}

		#endregion

		#region Dependency Property

		public static readonly DependencyProperty NameProperty =
			DependencyProperty.Register("Name", typeof(string), typeof(ConfigurationSubPagePresenter));

		public static readonly DependencyProperty StateProperty =
			 DependencyProperty.Register("State", typeof(ModelState), typeof(ConfigurationSubPagePresenter), new PropertyMetadata(ModelState.Invalid));

		private static readonly DependencyPropertyKey EntityGuidPropertyKey =
			DependencyProperty.RegisterReadOnly("EntityGuid", typeof(Guid), typeof(ConfigurationSubPagePresenter), new PropertyMetadata(Guid.Empty, OnPropertyEntityGuidChanged));

		public static readonly DependencyProperty EntityGuidProperty = EntityGuidPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey IconPropertyKey =
			DependencyProperty.RegisterReadOnly("Icon", typeof(ImageSource), typeof(ConfigurationSubPagePresenter), new PropertyMetadata(null));

		public static readonly DependencyProperty IsVisibleProperty =
			DependencyProperty.Register("IsVisible", typeof(bool), typeof(ConfigurationSubPagePresenter), new PropertyMetadata(true, OnPropertyIsVisibleChanged));

		#endregion

		#region Protected fields

		/// <summary>
		/// A flag that indicates whether the presenter is subscribed to proxy events or not.
		/// </summary>
		protected bool m_isProxySubscribed;

		#endregion

		#region Private fields

		private bool m_isActive;
		private bool m_isDisposed;
		private bool m_isReadOnly;
		private bool m_isSubscribed; // This flag should only be used in the Subscribe() and the Unsubscribe() method.
		private bool m_isTabPageVisible = true;
		#endregion

		#region Abstract properties

		/// <summary>
		/// Gets the priority in tab page list.
		/// </summary>
		public abstract int Priority { get; }

		#endregion

		#region Abstract methods

		/// <summary>
		/// Creates a view instance compatible with the presenter.
		/// </summary>
		/// <returns>A <see cref="IConfigurationSubPageView"/> object is returned.</returns>
		public abstract IConfigurationSubPageView CreateView();

		/// <summary>
		/// Refreshes visual elements with the Entity.
		/// </summary>
		public abstract void RefreshData();

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the current entity.
		/// </summary>
		public IBOEntity Entity
		{
			get
			{
				if (!Proxy.Login.IsLoggedOn)
					return null;

				return Proxy.EntityManager.GetEntity<IBOEntity>(EntityGuid);
			}
			set
			{
				try
				{
					if (value != null)
					{
						EntityGuid = value.EntityGuid;

						if (IsActive)
							SetState(MonitoredValidFlags, null);

						RefreshVisibility();

                        SetReadOnly(value.IsReadOnly);
                    }
					else
					{
						ResetEntity();
					}
				}
				catch (Exception)
				{
					IsTabVisible = false;
					throw;
				}
			}
		}

		/// <summary>
		/// Gets and sets the value of the <see cref="EntityGuidProperty"/> property of the <see cref="ConfigurationSubPagePresenter"/> object.
		/// </summary>
		public Guid EntityGuid
		{
			get { return (Guid)GetValue(EntityGuidProperty); }
			private set { SetValue(EntityGuidPropertyKey, value); }
		}

		/// <summary>
		/// Gets a value indicating whether the tab is flashing or not.
		/// </summary>
		public bool Flashing =>false;

		/// <summary>
		/// Gets a value indicating the group to which the tab items belongs.
		/// </summary>
		public ITabGroup Group => null;

		public virtual bool HasConfigurationChanged { get; protected set; }

		/// <summary>
		/// Gets and sets the value of the <see cref="IconPropertyKey"/> property of the <see cref="ConfigurationSubPagePresenter"/> object.
		/// </summary>
		public ImageSource Icon
		{
			get { return (ImageSource)GetValue(IconPropertyKey.DependencyProperty); }
			protected set { SetValue(IconPropertyKey, value); }
		}

		/// <summary>
		/// Gets a unique identifier for the sub page.
		/// </summary>
		public Guid Identifier { get; protected set; }

		/// <summary>
		/// Gets the inner control of this tab item if required.
		/// </summary>
		public System.Windows.Forms.Control InnerControl => null;

		/// <summary>
		/// Provides a value indicating that the page is related to Access Control or not.
		/// </summary>
		public virtual bool IsAccessControlRelated => false;

		/// <summary>
		/// Gets or sets a value indicating whether this page is the active, selected page.
		/// </summary>
		public bool IsActive
		{
			get { return m_isActive; }
			set
			{
				if (m_isActive != value)
				{
					m_isActive = value;

					if (value)
						OnActivated();
					else
						OnDeactivated();

					if (IsActiveChanged != null)
						IsActiveChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or protected sets the value indicating whether the page should be displayed or not.
		/// </summary>
		public bool IsTabVisible
		{
			get { return m_isTabPageVisible; }
			protected internal set
			{
				if (m_isTabPageVisible != value)
				{
					m_isTabPageVisible = value;
					OnTabStateChanged();
				}
			}
		}

		/// <summary>
		/// Defines whether or not the tab page is visible.
		/// </summary>
		public bool IsVisible
		{
			get { return (bool)GetValue(IsVisibleProperty); }
			set { SetValue(IsVisibleProperty, value); }
		}

		/// <summary>
		/// Gets and sets the friendly name of the tab page.
		/// </summary>
		public string Name
		{
			get { return (string)GetValue(NameProperty); }
			set { SetValue(NameProperty, value); }
		}

		/// <summary>
		/// Gets the proxy used to call the web service.
		/// </summary>
		public IDatastoreProxy Proxy { get; private set; }

		/// <summary>
		/// Gets a value indicating the specific configuration page UI for this tab page.
		/// </summary>
		public System.Windows.Controls.UserControl SpecificPage { get; private set; }

		/// <summary>
		/// Gets or sets the state of the configuration sub page presenter.
		/// </summary>
		public ModelState State
		{
			get { return (ModelState)GetValue(StateProperty); }
			set { SetValue(StateProperty, value); }
		}

		/// <summary>
		/// Gets a value indicating the context menu that should be used when a tab page is visible.
		/// </summary>
		public object TabContextMenu => null;

		/// <summary>
		/// Gets the image of the tab.
		/// </summary>
		public virtual ImageSource TabImage => Icon;

		/// <summary>
		/// Gets a value indicating the text of the tab.
		/// </summary>
		public virtual string TabText => Name;

		/// <summary>
		/// Gets a value indicating the tool tip of the tab.
		/// </summary>
		public string TabToolTip => TabText;

		/// <summary>
		/// Gets the shell reference that the configuration sub page presenter belongs to.
		/// </summary>
		public IWorkspace Workspace { get; private set; }

		/// <summary>
		/// Gets the category for the page instance.
		/// </summary>
		public Guid Category { get; set; } = Guid.Empty;

		/// <inheritdoc/>
		public event EventHandler CommitConfigurationCompleted;

		/// <inheritdoc/>
		public event EventHandler ConfigurationChanged;

		/// <inheritdoc/>
		public event EventHandler ConfigurationUnchanged;

		/// <inheritdoc/>
		public event EventHandler EntityChanged;

		/// <inheritdoc/>
		public event EventHandler IsActiveChanged;

		/// <inheritdoc/>
		public event EventHandler TabStateChanged;
		#endregion

		/// <summary>
		/// Gets the logger.
		/// </summary>
		protected ILogger Logger { get; private set; }

		/// <summary>
		/// Gets the <see cref="ValidFlags"/> value that this presenter monitors.
		/// </summary>
		/// <remarks>
		/// Each <see cref="ValidFlags"/> will invalidate the configuration. This property can mean two different things, depending
		/// on the derived type:
		/// <list type="bullet">
		/// <item><description>Most of our derived presenters need to refresh the presenter when a specific EventUpdateData is
		/// invalidated. In these cases, the derived presenter shouldn't override this. Override the OnCurrentEntityInvalidated
		/// method instead.</description></item>
		/// <item><description>Some of our derived classes are a collection of presenters, like 
		/// SubPagePresenterUnitConfiguration. In these cases, the derived type usually checks the value of this property to
		/// dispatch method calls to the child presenters.</description></item>
		/// </list>
		/// </remarks>
		protected virtual ValidFlags MonitoredValidFlags => ValidFlags.None;

		/// <summary>
		/// Default constructor of the ConfigurationSubPagePresenter.
		/// </summary>
		protected ConfigurationSubPagePresenter()
		{
			Identifier = Guid.NewGuid();
			Logger = GlobalLogManager.CreateInstanceLogger(this);
		}

		#region Public methods

		/// <summary>
		/// Brings the control to the front of the z-order.
		/// </summary>
		public void BringToFocus()
		{
			if (SpecificPage != null)
				SpecificPage.Focus();
		}

		/// <summary>
		/// Commits the configuration.
		/// </summary>
		/// <param name="beforeUnloading"><b>True</b> = the commit is ocurring just right before the application closes. This parameter will revert the configuration if an error is raised.</param>
		/// <returns>Returns true if the registration was successful, false otherwise.</returns>
		public bool CommitConfiguration(bool beforeUnloading)
		{
			return CommitConfiguration(beforeUnloading, false);
		}

		public bool CommitConfiguration(bool beforeUnloading, bool isAsync)
		{
			if (State != ModelState.Active)
				return false;

			State = ModelState.Refreshing;

			bool result = SaveState(beforeUnloading, isAsync);
			if (result)
			{
				EndEdit();
				BeginEdit();

				// Reset the configuration so it reflects that there's no change. Also, we raise
				// the ConfigurationUnchanged event.
				HasConfigurationChanged = false;
				if (ConfigurationUnchanged != null)
					ConfigurationUnchanged(Entity, EventArgs.Empty);
			}
			State = ModelState.Active;

			return result;
		}

		public bool CommitConfiguration()
		{
			return CommitConfiguration(false);
		}

		/// <summary>
		/// Allow you to disable the page.
		/// </summary>
		/// <param name="enable"> <b>True</b> - Enable the page | <b>False</b> - Disable the page.</param>
		public void EnablePage(bool enable)
		{
			if (SpecificPage != null)
				SpecificPage.IsEnabled = enable;
		}

		/// <summary>
		/// Raise the ConfigurationChanged event to Embed the page.
		/// </summary>
		public virtual void FireConfigurationChanged()
		{
			if (IsActive && State == ModelState.Active)
			{
				// NOTE: Entity is null when dealing with hardware inside hardware.
				if (Entity != null && Entity.Deleted)
					return;

				if (ControlBehavior.GetIsReadOnly(SpecificPage))
					return;

				HasConfigurationChanged = true;

				if (ConfigurationChanged != null)
					ConfigurationChanged(Entity, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Force a change on <see cref="IsActive"/> as true in order to reinitialize the page. 
		/// </summary>
		public void ForceReactivation()
		{
			if (IsActive)
			{
				IsActive = false;
				IsActive = true;
			}
			else
			{
				IsActive = true;
			}
		}

		/// <summary>
		/// Initialize (or reinitialize) the configuration sub page with new shell.
		/// </summary>
		/// <param name="workspace">The workspace.</param>
		public virtual void Initialize(IWorkspace workspace)
		{
			if (workspace == null)
				throw new ArgumentNullException();

			Workspace = workspace;
			UnsubscribeProxy();
			Proxy = workspace.Proxy;
			SubscribeProxy();

			var pageView = CreateView();
			pageView.Initialize(workspace, this);
			SpecificPage = pageView as System.Windows.Controls.UserControl;
		}

		/// <summary>
		/// Force the refresh of the page.
		/// </summary>
		public void RefreshPage()
		{
			if (IsActive)
				RefreshData();
		}

		/// <summary>
		/// Reset unit's status before leaving form.
		/// </summary>
		public void ResetEntity()
		{
			if (Entity != null && Entity.IsBeingEdited)
				Entity.EndEdit();

			EntityGuid = Guid.Empty;
		}

		/// <summary>
		/// Resets the configuration to reflect original entity.
		/// </summary>
		/// <returns>Returns true if the operation was successful, false otherwise.</returns>
		public bool RollbackConfiguration(bool removeFromCache)
		{
			State = ModelState.Refreshing;

			bool result = ResetState(removeFromCache);
			if (result)
			{
				HasConfigurationChanged = false;
				if (ConfigurationUnchanged != null)
					ConfigurationUnchanged(Entity, EventArgs.Empty);
			}
			State = ModelState.Active;

			return result;
		}

		public bool RollbackConfiguration()
		{
			return RollbackConfiguration(false);
		}

		/// <summary>
		/// Toggles the ReadOnly property of the Sub Page.
		/// </summary>
		public void ToggleReadOnlyState()
		{
			if (SpecificPage == null)
				return;

			m_isReadOnly = !m_isReadOnly;
			ControlBehavior.SetIsReadOnly(SpecificPage, m_isReadOnly);
		}

		/// <summary>
		/// Gets a value that could help to debug this object.
		/// </summary>    
		/// <returns>The summary of this object.</returns>
		public virtual string GetDebugSummary()
		{
			return (TabText + " (" + this.GetType().AssemblyQualifiedName + ")");
		}

		#endregion

		#region Protected methods

		protected static object CoerceIsEnabled(DependencyObject sender, object value)
		{
			var result = (bool)value;

			var slave = sender as ConfigurationSubPagePresenter;
			if (slave != null)
			{
				if (slave.m_isReadOnly)
					result = false;
			}

			return result;
		}

		protected static object CoerceIsReadOnly(DependencyObject sender, object value)
		{
			var result = (bool)value;

			var slave = sender as ConfigurationSubPagePresenter;
			if (slave != null)
			{
				if (slave.m_isReadOnly)
					result = true;
			}

			return result;
		}

		protected virtual void BeginEdit()
		{
			var entity = Entity;
			if (entity != null)
				entity.BeginEdit();
		}

		protected virtual void EndEdit()
		{
			var entity = Entity;
			if (entity != null)
			{
				try
				{
					entity.EndEdit();
				}
				catch { } // Just to avoid exceptions if another sub page already canceled the edition...
			}
		}

		protected virtual bool GetReadOnly()
		{
			return ControlBehavior.GetIsReadOnly(SpecificPage);
		}

		protected virtual bool IsRollbackNeeded(EntityInvalidatedEventArgs e)
		{
			foreach (var updated in e.Updates)
			{
				if (EntityGuid.CompareTo(updated.EntityGuid) == 0 && HasConfigurationChanged && !e.IsLocalUpdate && !updated.ValidFlag.IsStatus())
					return true;
			}

			return false;
		}

		protected virtual void RefreshVisibility()
		{
			//Left empty.
		}

		protected virtual bool ResetState(bool removeFromCache)
		{
			return this.Proxy.EntityManager.Rollback();
		}
		
		protected virtual bool SaveState(bool beforeUnloading, bool isAsync)
		{
			if (isAsync)
			{
				Proxy.EntityManager.BeginUpdateDS(OnUpdateDSCompleted, beforeUnloading);
				return true;
			}

			var result = false;
			try
			{
				result = SaveState(beforeUnloading);
			}
			catch (DirectoryProxyException ex)
			{
				EntityConfigurationHelper.HandleProxyException(ex, this);
			}
			catch (Exception ex)
			{
				string message = $"Exception occured while commiting the changes: {ex.Message}";
				global::System.Diagnostics.Trace.TraceError(message);
			}

			return result;
		}

		protected virtual bool SaveState(bool beforeUnloading)
		{
			bool result = EntityConfigurationHelper.UpdateDS(Workspace);

			// If we can't update the configuration, and we're updating it before closing the application, rollback everything.
			if (!result && beforeUnloading)
				RollbackConfiguration();

			return result;
		}

		protected virtual void SetReadOnly(bool isReadOnly)
		{
			m_isReadOnly = isReadOnly;

			var page = SpecificPage;
			if (page != null)
				ControlBehavior.SetIsReadOnly(page, m_isReadOnly);
		}

		protected void SetState(ValidFlags eValidFlag, bool? isLocalUpdate)
		{
			if (!IsActive)
				return;

			try
			{
				State = ModelState.Refreshing;

				if (isLocalUpdate != null)
				{
					if ((MonitoredValidFlags & eValidFlag) != 0)
					{
						if (ConfigurationUnchanged != null && !isLocalUpdate.Value)
							ConfigurationUnchanged(Entity, EventArgs.Empty);

						// Build the best available preRender query
						var preRenderQuery = GetPreRenderQuery();
						if (preRenderQuery != null)
							Proxy.EntityManager.EntityQuery(preRenderQuery);
					}

					RefreshPage(); // Tell the presenter that we're done refreshing
				}
			}
			finally
			{
				State = ModelState.Active;
			}
		}

		protected virtual void Subscribe()
		{
			if (!m_isSubscribed && Proxy != null)
			{
				Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
				m_isSubscribed = true;
			}
		}

		protected virtual void SubscribeProxy()
		{
			if (!m_isProxySubscribed && Proxy != null)
			{
				((ITodoRemoveFromProxy) Proxy).LoggedOn += OnProxyLoggedOn;
				((ITodoRemoveFromProxy) Proxy).LoggedOff += OnProxyLoggedOff;

				m_isProxySubscribed = true;
			}
		}

		protected virtual void Unsubscribe()
		{
			if (m_isSubscribed && Proxy != null)
			{
				Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
				m_isSubscribed = false;
			}
		}

		protected virtual void UnsubscribeProxy()
		{
			if (m_isProxySubscribed && Proxy != null)
			{
				((ITodoRemoveFromProxy) Proxy).LoggedOn -= OnProxyLoggedOn;
				((ITodoRemoveFromProxy) Proxy).LoggedOff -= OnProxyLoggedOff;

				m_isProxySubscribed = false;
			}
		}

		#endregion

		#region Protected virtual methods

		protected virtual void OnActivated()
		{
			Subscribe();
			SetState(MonitoredValidFlags, true);

			var entity = Entity;
			if (entity == null || entity.IsBeingEdited)
				return;

			BeginEdit();
		}

		protected virtual void OnCurrentEntityInvalidated(EventUpdateData update, bool isLocalUpdate)
		{
			if (update.ValidFlag.HasAtLeastOneFlag(MonitoredValidFlags))
				SetState(update.ValidFlag, isLocalUpdate);
		}

		protected virtual void OnDeactivated()
		{
			Unsubscribe();
			EndEdit();
		}

		protected virtual void OnEntityGuidChanged()
		{
			SetState(MonitoredValidFlags, null);

			if (EntityChanged != null)
				EntityChanged(this, EventArgs.Empty);
		}

		protected virtual void OnEntityInvalidationBegins()
		{

		}

		protected virtual void OnEntityInvalidationEnds()
		{

		}

		protected virtual void OnOtherEntityInvalidated(EventUpdateData update, bool isLocalUpdate, bool isLast)
		{

		}

		protected virtual void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
		{
			bool isLocalUpdate = e.IsLocalUpdate;
			IList<EventUpdateData> updates = e.Updates;

			if (IsActive && EntityGuid != Guid.Empty && updates.Count > 0)
			{
				Guid currentGuid = EntityGuid;

				OnEntityInvalidationBegins();

				// Figure out if there are any changes coming
				if (HasConfigurationChanged && !isLocalUpdate && IsRollbackNeeded(e))
				{
					RollbackConfiguration(true);

					// Launch a non-blocking message to let the user know the entity was rolled back
					var action = new Action
					(
						() =>
						{
							EmoMessageBox.Show(TLanguage.GetString(322), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Information, ((Lantedor.Workspace.IWorkspace)Workspace).ActiveMonitor.Window);
						}
					);
					// We must NOT block the current "invalidation" thread to have a smooth transition after messsage is closed
					Dispatcher.BeginInvoke(action);
				}
				else
				{
					for (int i = 0; i < updates.Count; i++)
					{
						var update = updates[i];
						var isLast = i == (updates.Count - 1);

						if (Guids.SystemConfiguration.CompareTo(update.EntityGuid) == 0)
						{
							try
							{
								State = ModelState.Refreshing;
								OnSystemConfigurationInvalidated(update, isLocalUpdate);
							}
							finally
							{
								State = ModelState.Active;
							}
						}
						else if (currentGuid.CompareTo(update.EntityGuid) == 0)
						{
							try
							{
								State = ModelState.Refreshing;
								OnCurrentEntityInvalidated(update, isLocalUpdate);
							}
							finally
							{
								State = ModelState.Active;
							}
						}
						else
						{
							try
							{
								State = ModelState.Refreshing;
								OnOtherEntityInvalidated(update, isLocalUpdate, isLast);
							}
							finally
							{
								State = ModelState.Active;
							}
						}

					}

					OnEntityInvalidationEnds();
				}
			}
		}

		protected virtual void OnProxyLoggedOff(object sender, LoggedOffEventArgs e)
		{
			EntityGuid = Guid.Empty;
		    HasConfigurationChanged = false;
		}

		protected virtual void OnProxyLoggedOn(object sender, LoggedOnEventArgs e)
		{
			// Not used.
		}

		protected virtual void OnSystemConfigurationInvalidated(EventUpdateData update, bool isLocalUpdate)
		{

		}

		protected virtual void OnTabStateChanged()
		{
			IsVisible = IsTabVisible;

			if (TabStateChanged != null)
				TabStateChanged(this, EventArgs.Empty);
		}

		#endregion

		private static void OnPropertyEntityGuidChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var presenter = d as ConfigurationSubPagePresenter;
			if (presenter != null)
				presenter.OnEntityGuidChanged();
		}

		protected virtual void OnIsVisibleChanged()
		{
			if (SpecificPage != null)
			{
				if(IsVisible)
					SpecificPage.Visibility = Visibility.Visible;
				else
					SpecificPage.Visibility = Visibility.Collapsed;
			}
		}

		private static void OnPropertyIsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var presenter = d as ConfigurationSubPagePresenter;
			if (presenter != null)
				presenter.OnIsVisibleChanged();
		}

		#region Private methods

		private void OnUpdateDSCompleted(IAsyncResult ar)
		{
			var result = Proxy.EntityManager.EndUpdateDS(ar);
			var beforeUnloading = (bool)ar.AsyncState;

			// Show a message box on failure
			if (!result.Success && result.Error != null)
				EntityConfigurationHelper.DisplayErrorMessage(Proxy, result.Error);

			// If we can't update the configuration, and we're updating it before closing the application, rollback everything.
			if (!result.Success && beforeUnloading)
				RollbackConfiguration();

			// Report the result
			if (CommitConfigurationCompleted != null)
				CommitConfigurationCompleted(this, EventArgs.Empty);
		}

		/// <summary>
		/// Returns the pre render query for the current entity GUID.
		/// </summary>
		/// <returns></returns>
		private EntityGuidQuery GetPreRenderQuery()
		{
			EntityGuidQuery query = null;
			var entity = Entity;

			if (entity != null && MonitoredValidFlags != ValidFlags.None)
			{
				query = new EntityGuidQuery();
				query.QueryData.Add(entity.EntityGuid, new EntityGuidQueryData(entity.EntityGuid, entity.Type, MonitoredValidFlags));
			}

			return query;
		}

		#endregion

		#region IDisposable Implementation

		/// <summary>
		/// Allows an object to try to free resources and perform other cleanup operations before it is reclaimed by garbage collection.
		/// </summary>
		public void Dispose()
		{
			if (!m_isDisposed)
			{
				m_isDisposed = true;
				Dispose(true);
			}
		}

		/// <summary>
		/// Allows an object to try to free resources and perform other cleanup operations before it is
		/// reclaimed by garbage collection.
		/// </summary>
		/// <param name="disposing">"True" if you dispose the specific instance, "false" if you dispose all instances.</param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				GC.SuppressFinalize(this);

				var disposable = SpecificPage as IDisposable;
				disposable?.Dispose();

				Unsubscribe();
				UnsubscribeProxy();
			}
		}

		#endregion
	}
}
