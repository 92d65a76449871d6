/*
 * Looks up a command Guid in the workspace's command manager and returns that command's icon, or
 * null when there is no workspace or no match.
 */
using System;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Windows.Data.Converters;
using Lantedor.Workspace.Commands;

namespace Lantedor.Platform.Windows.Data.Converters
	{
	public sealed class GuidToWorkspaceCommandIconConverter : WorkspaceConverter
		{
		#region Methods

		#region Overriden methods/methodes surchargees

		/// <summary>
		/// Converts the specified value.
		/// </summary>
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
			// Null or empty input becomes Guid.Empty; any other value that is not a boxed Guid
			// throws on the cast below.
			if (value == null || string.IsNullOrEmpty(value.ToString()))
				value = Guid.Empty;

			Guid commandGuid = (Guid)value;
			IWorkspaceCommand cmd;
			if (Workspace != null && Workspace.CommandManager.Commands.TryGetValue(commandGuid, out cmd))
				return cmd.Icon;
			return null;
			}
		#endregion
		#endregion
		}
	}
