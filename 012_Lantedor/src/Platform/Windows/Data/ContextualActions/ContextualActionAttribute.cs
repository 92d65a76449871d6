/*
 * Attribute holding a priority and a group Guid for a contextual action, with the group parsed
 * from text.
 */
using System;

namespace Lantedor.Platform.Windows.Data.ContextualActions
	{
	public class ContextualActionAttribute : Attribute
		{
		#region Properties
		public Guid Group { get; set; }

		public Int32 Priority { get; set; }

		#endregion

		#region Constructor
		public ContextualActionAttribute(int priority) : this(priority, string.Empty)
			{
			}

		public ContextualActionAttribute(int priority, string group)
			{
			Priority = priority;
			Guid groupGuid;
			// An empty or unparsable group string leaves Group as Guid.Empty.
			if (Guid.TryParse(@group, out groupGuid))
				{
				this.Group = groupGuid;
				}
			}
		#endregion
		}
	}
