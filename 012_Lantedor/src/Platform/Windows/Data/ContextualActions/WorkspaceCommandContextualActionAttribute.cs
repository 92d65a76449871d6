using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Windows.Data.ContextualActions
	{
	/// <summary>
	/// Replaces ContextualActionAttribute to let plugins dev add ContextualActions for ICommands.
	/// </summary>
	public class WorkspaceCommandContextualActionAttribute : Attribute
		{
		/// <summary>
		/// Groups a set of commands together.  Should be an existing Guid from ContextualActionContextGuids, but it may be a new one.
		/// </summary>
		public Guid Group { get; set; }

		/// <summary>
		/// Provides a valid list of context states for this contextual action.
		/// </summary>
		public IList<Guid> SupportedContexts { get; set; }

		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="group">String of a valid Guid.</param>
		/// <param name="supportedContexts">Variable number of strings, each of which represent a valid Guid.</param>
		public WorkspaceCommandContextualActionAttribute(string group, params string[] supportedContexts)
			{
			Guid groupGuid;
			if (Guid.TryParse(group, out groupGuid))
				{
				this.Group = groupGuid;
				}

			this.SupportedContexts = new List<Guid>();
			if (supportedContexts != null)
				{
				foreach (string context in supportedContexts)
					{
					Guid contextGuid;
					if (Guid.TryParse(context, out contextGuid))
						{
						SupportedContexts.Add(contextGuid);
						}
					}
				}
			}
		}
	}
