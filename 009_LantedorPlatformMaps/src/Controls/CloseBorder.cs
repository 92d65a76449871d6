/*
 * Raises CloseRequested when the left mouse button is released over the templated border part, and
 * the handler is attached only once a template is applied.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantedor.Platform.Maps.Controls
{
	public sealed class CloseBorder : ContentControl
	{
		public event EventHandler CloseRequested;

		static CloseBorder()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(CloseBorder), new FrameworkPropertyMetadata(typeof(CloseBorder)));
		}

        public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// If the template lacks PART_Border or puts a non-Border there, the event is never
			// raised.
			Border border = GetTemplateChild("PART_Border") as Border;
			if (border != null)
			{
				border.MouseLeftButtonUp += OnBorderMouseLeftButtonUp;
			}
		}

		private void OnBorderMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (CloseRequested != null)
			{
				CloseRequested(this, EventArgs.Empty);
			}
		}
    }
}
