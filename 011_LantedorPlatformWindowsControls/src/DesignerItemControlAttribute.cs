/*
 * Class-level attribute that stores one Type, given to the constructor and exposed read-only as
 * ControlType.
 */
using System;

namespace Lantedor.Platform.Windows.Controls
{
	[AttributeUsage(AttributeTargets.Class)]
	public class DesignerItemControlAttribute : Attribute
	{
		public Type ControlType { get; private set; }
		public DesignerItemControlAttribute(Type typeControl)
		{
			ControlType = typeControl;
		}
	}
}
