using System;

namespace Lantedor.Platform.Windows.Data.ContextualActions
	{
	/// <summary>
	/// Standard guids for the application states for knowing when to enable certain commands.
	/// </summary>
	public static class ContextualActionContextGuids
		{
		/// <summary>
		/// State of the workspace is such that the workflow will display the items for the Add New 
		/// Entity work flow.  The context workspace is Config Tool.
		/// </summary>
		public const string AddEntityString = "{CBF7DEE6-ED9C-4015-8474-7CA22F930BF4}";
		public static readonly Guid AddEntity = new Guid(AddEntityString);

		/// <summary>
		/// State of the workspace is such that the workflow will display the items for the Configuration page.
		/// The context workspace is Config Tool.
		/// </summary>
		public const string ConfigurationString = "{0C45F6A3-03CE-4753-B2EE-393DB54666A8}";
		public static readonly Guid Configuration = new Guid(ConfigurationString);

		/// <summary>
		/// State of the workspace is such that the workflow will display the items for the Entity Browser page.
		/// The context workspace is Config Tool.
		/// </summary>
		public const string EntityBrowserString = "{13F2FA1C-7B27-4AEE-B840-7BE5F1E681F4}";
		public static readonly Guid EntityBrowser = new Guid(EntityBrowserString);

		/// <summary>
		/// State of the workspace is such that the workflow will display the items for the System Status page.
		/// The context workspace is Config Tool.
		/// </summary>
		public const string SystemStatusString = "{647CC991-AB32-4485-A514-246F0FEC4106}";
		public static readonly Guid SystemStatus = new Guid(SystemStatusString);

		/// <summary>
		/// State of the workspace is such that the workflow will display the items for the Tile page.
		/// The context workspace is Sentinel Client.
		/// </summary>
		public const string TileString = "{B2E991D3-A40D-45CF-89D3-79CFF25395ED}";
		public static readonly Guid Tile = new Guid(TileString);

		/// <summary>
		/// State of the workspace is such that the workflow will display the items for the Map page.
		/// The context workspace is Sentinel Client.
		/// </summary>
		public const string MapString = "{53E56221-8912-42BE-84B7-12238BE18A17}";
		public static readonly Guid Map = new Guid(MapString);
		}
	}
