using Lantedor.Platform.Interfaces.Input;
using Lantedor.Platform.Interfaces.Services;
using Lantedor.Synergis.Windows.Data.Modules;
using Lantedor.Workspace;

namespace Lantedor.Platform.Windows.Data.Modules.Loaders
{
	/// <summary>
	/// Input listener module loader.
	/// </summary>
	public sealed class InputListenerLoader : InstanceLoader<IInputListener>
		{
		#region Private members

		private IInputDetectionService m_inputDetectionService;

		#endregion

		#region Properties

		public override int Priority
			{
			get
				{
				return 1000;
				}
			}

		/// <summary>
		/// Gets the input detection service.
		/// </summary>
		private IInputDetectionService InputDetectionService
			{
			get
				{
				if (m_inputDetectionService == null && Workspace != null)
					{
					m_inputDetectionService = Workspace.Services.Get<IInputDetectionService>();
					}
				return m_inputDetectionService;
				}
			}
		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="InputListenerLoader"/> class.
		/// </summary>
		public InputListenerLoader(IWorkspace workspace)
			: base(workspace)
			{
			}
		#endregion

		#region Protected methods

		/// <summary>
		/// Loads the instance.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <returns>True if successful.</returns>
		protected override bool Load(IInputListener instance)
			{
			bool result = false;

			if (InputDetectionService != null)
				{
				instance.Initialize(Workspace);

				InputDetectionService.RegisterInputListener(instance);
				result = true;
				}

			return result;
			}

		/// <summary>
		/// Unloads the instance.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <returns>True if successful.</returns>
		protected override bool Unload(IInputListener instance)
			{
			bool result = false;

			if (InputDetectionService != null)
				{
				InputDetectionService.UnregisterInputListener(instance);
				result = true;
				}

			return result;
			}
		#endregion
		}
}
