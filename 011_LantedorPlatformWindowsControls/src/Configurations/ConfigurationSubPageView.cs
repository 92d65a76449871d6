using System;
using System.Windows;
using Lantedor.Diagnostics;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Epsilon.Common.Interfaces.Workspace;


namespace Lantedor.Platform.Windows.Controls.Configurations
{
	/// <summary>
	/// A basic implementation of the view where the presenter is of type <see cref="ConfigurationSubPagePresenter"/>.
	/// </summary>
	public class ConfigurationSubPageView : ConfigurationSubPageView<ConfigurationSubPagePresenter>
	{
	}

	/// <summary>
	/// Basic implementation of IConfigurationSubPageView.
	/// </summary>
	public class ConfigurationSubPageView<T> : System.Windows.Controls.UserControl, IConfigurationSubPageView<T>, IConfigurationSubPageView, IDisposable where T : ConfigurationSubPagePresenter
	{
		#region Dependency properties

		private static readonly DependencyPropertyKey PresenterPropertyKey =
			DependencyProperty.RegisterReadOnly("Presenter", typeof(ConfigurationSubPagePresenter), typeof(ConfigurationSubPageView<T>), new PropertyMetadata(null));

		#endregion

		#region Private fields

		private bool m_isInitialized = false;

		#endregion

		#region Public properties

		/// <summary>
		/// A reference to the configuration sub page presenter.
		/// </summary>
		public T Presenter
		{
			get { return (T)GetValue(PresenterPropertyKey.DependencyProperty); }
			private set { SetValue(PresenterPropertyKey, value); }
		}

		/// <summary>
		/// Gets the reference to the proxy.
		/// </summary>
		public IDatastoreProxy Proxy { get; private set; }

		/// <summary>
		/// Gets the reference to the shell.
		/// </summary>
		public IWorkspace Workspace { get; private set; }

		#endregion

		#region Interface implementations

		#region IConfigurationSubPage<T>

		ConfigurationSubPagePresenter IConfigurationSubPageView.Presenter
		{
			get { return Presenter; }
		}

		#endregion

		#endregion

		#region Constructors and destructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ConfigurationSubPageView()
		{
			MemoryProfiler.AddInstance(this);
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Disposing this object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		/// <inheritdoc/>
		public void Initialize(IWorkspace workspace, ConfigurationSubPagePresenter presenter)
		{
			Initialize(workspace, (T)presenter);
		}

		/// <inheritdoc/>
		public void Initialize(IWorkspace workspace, T presenter)
		{
			if (!m_isInitialized)
			{
				Workspace = workspace;
				Proxy = workspace.Proxy;
				Presenter = presenter;

				SubscribePresenter();

				Initialize();

				m_isInitialized = true;
			}
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Allows an object to try to free resources and perform other cleanup operations before it is
		/// reclaimed by garbage collection.
		/// </summary>
		/// <param name="disposing">"True" if you dispose the specific instance, "false" if you dispose all instances.</param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				UnsubscribePresenter();
			}
		}

		#endregion

		#region Protected virtual methods

		/// <summary>
		/// Initializes the view.
		/// </summary>
		protected virtual void Initialize()
		{
			// nop
		}

		/// <summary>
		/// Subscribes to presenter events.
		/// </summary>
		protected virtual void SubscribePresenter()
		{
			// nop
		}

		/// <summary>
		/// Unsubscribes from presenter events.
		/// </summary>
		protected virtual void UnsubscribePresenter()
		{
			// nop
		}

		#endregion

		#region Finalizer

		~ConfigurationSubPageView()
		{
			Dispose(false);

			MemoryProfiler.RemoveInstance(this);
		}

		#endregion
	}
}
