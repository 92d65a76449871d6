/*
 * A small WPF control that shows a preview time as text, with dependency properties for the time,
 * an image and a grabbed flag; each change callback casts the sender to this control and forwards
 * to an instance method that updates the view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System;

namespace Lantedor.Platform.Windows.Controls.Timeline
{
	/// <summary>
	/// Interaction logic for SimpleBubblePreview.xaml
	/// </summary>
	public partial class SimpleBubblePreview : UserControl
	{
		/// <summary>
		/// The change callback runs only when the value actually changes, so m_textTime keeps its
		/// XAML text until PreviewTime is first set to something other than DateTime.MinValue.
		/// </summary>
		public static readonly DependencyProperty PreviewTimeProperty =
			DependencyProperty.Register("PreviewTime", typeof(DateTime), typeof(SimpleBubblePreview),
				new PropertyMetadata(DateTime.MinValue, OnPropertyPreviewTimeChanged));

		public DateTime PreviewTime
		{
			get { return (DateTime)GetValue(PreviewTimeProperty); }
			set { SetValue(PreviewTimeProperty, value); }
		}

		public static readonly DependencyProperty PreviewImageProperty =
			DependencyProperty.Register("PreviewImage", typeof(BitmapSource), typeof(SimpleBubblePreview),
				new PropertyMetadata(null, OnPropertyPreviewImageChanged));

		public BitmapSource PreviewImage
		{
			get { return (BitmapSource)GetValue(PreviewImageProperty); }
			set { SetValue(PreviewImageProperty, value); }
		}

		/// <summary>
		/// Has no change callback; its value is only held in the property system for others to read
		/// or bind.
		/// </summary>
		public static readonly DependencyProperty IsThumbGrabbedProperty =
			DependencyProperty.Register("IsThumbGrabbed", typeof(bool), typeof(SimpleBubblePreview), new PropertyMetadata(false));

		public bool IsThumbGrabbed
		{
			get { return (bool)GetValue(IsThumbGrabbedProperty); }
			set { SetValue(IsThumbGrabbedProperty, value); }
		}

		public SimpleBubblePreview()
		{
			InitializeComponent();
		}

		private static void OnPropertyPreviewTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var playbackThumb = d as SimpleBubblePreview;

			if (playbackThumb != null)
				playbackThumb.OnPreviewTimeChanged();
		}

		private void OnPreviewTimeChanged()
		{
			// ToLongTimeString follows the current culture, e.g. 14:05:09 shows as "2:05:09 PM"
			// under en-US.
			m_textTime.Text = PreviewTime.ToLongTimeString();
		}

		private static void OnPropertyPreviewImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var playbackThumb = d as SimpleBubblePreview;

			if (playbackThumb != null)
				playbackThumb.OnPreviewImageChanged();
		}

		private void OnPreviewImageChanged()
		{
		}
	}
}
