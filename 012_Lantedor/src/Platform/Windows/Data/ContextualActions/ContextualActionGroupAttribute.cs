/*
 * Attribute holding a priority and a group name kept as raw text; the one-argument constructor
 * sets the group to an empty string rather than null.
 */
using System;

namespace Lantedor.Platform.Windows.Data.ContextualActions
	{
	public class ContextualActionGroupAttribute : Attribute
		{
		#region Properties
		public int Priority { get; set; }

		public String Group { get; set; }
		#endregion

		#region Constructor
		public ContextualActionGroupAttribute(int priority) : this(priority, string.Empty)
			{
			}

		public ContextualActionGroupAttribute(int priority, string group)
			{
			Priority = priority;
			Group = group;
			}
		#endregion
		}
	}
