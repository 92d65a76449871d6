/*
 * Dashboard-driven tool that previews and applies brightness and contrast changes to the editor's
 * captured image. Activate must come first, since it stores the editor dialog and subscribes to
 * the dialog and dashboard events. Each property change renders a preview that is raised as
 * ContentModified with false. A 300 ms DispatcherTimer throttles this: after a render, further
 * changes are marked pending and applied on the next tick. The dashboard's Apply raises the result
 * as final with true and zeroes the values, while Cancel or deactivating with a pending preview
 * renders zero values to restore the captured image.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Lantedor.Platform.Windows.Controls.Images.Editor.Converters;
using Lantedor.Platform.Windows.Controls.Images.Editor.Tools.Dashboards;
using Lantedor.Interop.PInvoke;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Graphics = System.Drawing.Graphics;

namespace Lantedor.Platform.Windows.Controls.Images.Editor.Tools
{
	[ToolId("D24EF48A-DAC9-42DF-BA9E-B6337237FDF2")]
	internal sealed class BrightnessTool : DependencyObject, IDashboardEquippedTool
	{
		#region Members

		/// <summary>
		/// Coercion caps Brightness at 100 from above only; values below pass through unchanged.
		/// </summary>
		public static readonly DependencyProperty BrightnessProperty = DependencyProperty.Register("Brightness", typeof(int), typeof(BrightnessTool),
			new PropertyMetadata(0, OnPropertyBrightnessChanged, OnPropertyBrightnessCoerceValue));

		public static readonly DependencyProperty CanApplyProperty = DependencyProperty.Register("CanApply", typeof(bool), typeof(BrightnessTool),
			new PropertyMetadata(false, OnPropertyCanApplyChanged));

		/// <summary>
		/// Coercion floors Contrast at -100 from below only; values above pass through unchanged.
		/// </summary>
		public static readonly DependencyProperty ContrastProperty = DependencyProperty.Register("Contrast", typeof(int), typeof(BrightnessTool),
			new PropertyMetadata(0, OnPropertyContrastChanged, OnPropertyContrastCoerceValue));

		private const int MaximumBrightness = 100;
		private const int MinimumContrast = -100;
		private static readonly TimeSpan ApplyValuesDelay = TimeSpan.FromMilliseconds(300);

		private readonly BrightnessDashboard m_dashboard;

		/// <summary>
		/// Set by each real render and cleared on the next timer tick; while it is set, changes are
		/// queued instead of rendered at once.
		/// </summary>
		private bool m_appliedValuesRecently;
		private DispatcherTimer m_applyValuesTimer;
		private ImageEditorDlg m_editorDlg;
		/// <summary>
		/// Marks a change that has not been rendered yet, either because it was throttled or
		/// because drawing failed.
		/// </summary>
		private bool m_hasPendingValues;
		/// <summary>
		/// Set while ResetValues zeroes the properties, so that those writes do not start previews.
		/// </summary>
		private bool m_isRefreshing;

		#endregion Members

		#region Properties

		#region ITool Members

		public int Brightness
		{
			get { return (int)GetValue(BrightnessProperty); }
			set { SetValue(BrightnessProperty, value); }
		}

		public bool CanApply
		{
			get { return (bool)GetValue(CanApplyProperty); }
			set { SetValue(CanApplyProperty, value); }
		}

		public int Contrast
		{
			get { return (int)GetValue(ContrastProperty); }
			set { SetValue(ContrastProperty, value); }
		}

		#endregion ITool Members

		#region IDashboardEquippedTool Members

		public ToolDashboard Dashboard
		{
			get { return m_dashboard; }
		}

		#endregion IDashboardEquippedTool Members

		#endregion Properties

		#region Events

		public event EventHandler<ContentModifiedEventArgs> ContentModified;

		#endregion Events

		#region Constructors

		public BrightnessTool()
		{
			m_dashboard = new BrightnessDashboard(this);
			m_applyValuesTimer = new DispatcherTimer();
			m_applyValuesTimer.Tick += OnApplyValuesTimerTick;
			m_applyValuesTimer.Interval = ApplyValuesDelay;
		}

		#endregion Constructors

		#region Methods

		#region Private Routines

		/// <summary>
		/// Both property callbacks use the same path: StartApplyValues renders now or defers to the
		/// timer.
		/// </summary>
		private static void OnPropertyBrightnessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var tool = d as BrightnessTool;
			if (tool != null && !tool.m_isRefreshing)
			{
				tool.StartApplyValues();
			}
		}

		private static object OnPropertyBrightnessCoerceValue(DependencyObject d, object baseValue)
		{
			if ((int)baseValue > MaximumBrightness)
			{
				return MaximumBrightness;
			}
			return baseValue;
		}

		private static void OnPropertyCanApplyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var tool = d as BrightnessTool;
			if (tool != null)
			{
				tool.OnCanApplyChanged((bool)e.NewValue);
			}
		}

		private static void OnPropertyContrastChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var tool = d as BrightnessTool;
			if (tool != null && !tool.m_isRefreshing)
			{
				tool.StartApplyValues();
			}
		}

		private static object OnPropertyContrastCoerceValue(DependencyObject d, object baseValue)
		{
			if ((int)baseValue < MinimumContrast)
			{
				return MinimumContrast;
			}
			return baseValue;
		}

		private void OnApplyRequested(object sender, EventArgs e)
		{
			GenerateModification();
		}

		/// <summary>
		/// The tick ends the throttle window and renders only when a change arrived during that
		/// window.
		/// </summary>
		private void OnApplyValuesTimerTick(object sender, EventArgs e)
		{
			m_appliedValuesRecently = false;
			if (m_hasPendingValues)
			{
				ApplyValues();
			}
		}

		private void OnCanApplyChanged(bool canApply)
		{
			if (canApply)
			{
				m_dashboard.GiveFocusToApplyButton(false);
			}
		}

		private void OnCancelRequested(object sender, EventArgs e)
		{
			ResetValues(true);
		}

		private void OnContentModified(ContentModifiedEventArgs args)
		{
			if(ContentModified != null)
			{
				ContentModified(this, args);
			}
		}

		/// <summary>
		/// Recaptures when another tool changes the source, so later adjustments start from the new
		/// image; changes raised by this tool are ignored.
		/// </summary>
		private void OnSourceChanged(object sender, SourceChangedEventArgs e)
		{
			if (e.ChangeOriginator != this.GetId())
			{
				m_editorDlg.CaptureSource();
			}
		}

		#region ITool Members

		public void Activate(ImageEditorDlg editorDlg)
		{
			m_editorDlg = editorDlg;
			m_dashboard.Activate(this);
			ResetTool();
		}

		public void Deactivate()
		{
			// A live preview that was never applied is reverted first, while the captured source
			// is still held.
			if (CanApply)
			{
				ResetValues(true);
			}
			m_editorDlg.ResetCapturedSource();
			UnsubscribeFromAll();
			m_dashboard.Deactivate();
			// The timer is stopped and dropped, so this tool instance is not meant to run again
			// after deactivation.
			if (m_applyValuesTimer != null)
			{
				m_applyValuesTimer.Tick -= OnApplyValuesTimerTick;
				m_applyValuesTimer.Stop();
				m_applyValuesTimer = null;
			}
		}

		/// <summary>
		/// Renders from the captured source itself rather than a clone, raises it as final with
		/// true, zeroes the values without rendering a revert, then releases the capture so the
		/// next adjustment recaptures the modified image.
		/// </summary>
		public void GenerateModification()
		{
			if (m_editorDlg.CapturedSource == null)
			{
				m_editorDlg.CaptureSource();
			}

			var modification = ApplyBrightnessAndContrast(m_editorDlg.CapturedSource, Brightness, Contrast);

			modification.Freeze();
			OnContentModified(new ContentModifiedEventArgs(modification, true));

			ResetValues(false);
			m_editorDlg.ResetCapturedSource();
		}

		#endregion ITool Members

		/// <summary>
		/// Zero for both values returns the source unchanged and does not touch the throttle flag
		/// or the timer.
		/// </summary>
		private BitmapSource ApplyBrightnessAndContrast(BitmapSource source, int brightness, int contrast)
		{
			if (brightness == 0 && contrast == 0)
			{
				return source;
			}

			m_appliedValuesRecently = true;
			var bitmap = GetBitmap(source);

			// Each channel maps to c*x + o on a 0..1 scale. Example: brightness 20, contrast 50
			// gives b=0.2, c=1.5, d=-0.25, o=-0.05, so mid-grey 0.5 becomes 0.70. With b=0, d
			// keeps 0.5 fixed for any contrast. Alpha is left unchanged.
			float b = brightness / 100f;
			float c = contrast / 100f + 1;
			float d = (1f - c) / 2f;
			float o = b + d;

			var cmxPic = new ColorMatrix(new float[][]
			{
				new float[] { c, 0,  0,  0, 0 },
				new float[] { 0, c,  0,  0, 0 },
				new float[] { 0, 0,  c,  0, 0 },
				new float[] { 0, 0,  0,  1, 0 },
				new float[] {o, o, o, 0, 1}
			});

			using (var attributes = new ImageAttributes())
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				var rect = new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				attributes.SetColorMatrix(cmxPic);

				try
				{
					// The bitmap is drawn onto itself through the colour matrix.
					g.DrawImage(bitmap, rect, 0, 0, bitmap.Width, bitmap.Height,
						  GraphicsUnit.Pixel, attributes);
				}
				catch (AccessViolationException)
				{
					// A failed draw is kept as pending, so the tick after the restarted timer
					// renders it again.
					m_hasPendingValues = true;
				}
			}

			// Stopping before starting restarts the full 300 ms window from this render.
			m_applyValuesTimer.Stop();
			m_applyValuesTimer.Start();

			return ConvertBitmapToBitmapSource(bitmap);
		}

		private void ApplyValues()
		{
			m_applyValuesTimer.Stop();
			m_hasPendingValues = false;

			if (m_editorDlg.CapturedSource == null)
			{
				m_editorDlg.CaptureSource();
			}

			// The preview works on a clone of the captured source, so the unadjusted image stays
			// available for later renders and for a revert.
			var modification = ApplyBrightnessAndContrast(m_editorDlg.CapturedSource.Clone(), Brightness, Contrast);

			modification.Freeze();
			OnContentModified(new ContentModifiedEventArgs(modification, false));

			// Each preview marks an unapplied change, which makes the dashboard focus its Apply
			// button.
			CanApply = true;
		}

		private BitmapSource ConvertBitmapToBitmapSource(Bitmap bitmap)
		{
			// Disposes the GDI+ bitmap and deletes the HBITMAP handle once WPF has built its
			// BitmapSource from it.
			using (bitmap)
			{
				IntPtr hBitmap = bitmap.GetHbitmap();
				BitmapSource bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(
										 hBitmap,
										 IntPtr.Zero,
										 System.Windows.Int32Rect.Empty,
										 BitmapSizeOptions.FromEmptyOptions());
				WindowsAPI.DeleteObject(hBitmap);

				return bitmapSource;
			}
		}

		private unsafe Bitmap GetBitmap(BitmapSource source)
		{
			int width = source.PixelWidth;
			int height = source.PixelHeight;

			// Bytes per row are rounded up from the bit depth. Example: width 100 at 32 bpp gives
			// 100 * 4 = 400.
			int stride = width * ((source.Format.BitsPerPixel + 7) / 8);
			var pixels = new byte[height * stride];

			source.CopyPixels(pixels, stride, 0);

			// The pixel array is pinned so the bitmap can wrap it as 32bpp premultiplied ARGB.
			fixed (byte* pPixels = pixels)
			{
				var ptr = (IntPtr)pPixels;
				// The bitmap over the pinned pixels is valid only here: a copy of it is returned.
				using (var bitmap = new Bitmap(width, height, stride, PixelFormat.Format32bppPArgb, ptr))
				{
					return bitmap.Clone(new Rectangle(0, 0, width, height), bitmap.PixelFormat);
				}
			}
		}

		/// <summary>
		/// Unsubscribing first keeps a repeated Activate from attaching the handlers twice.
		/// </summary>
		private void ResetTool()
		{
			UnsubscribeFromAll();
			SubscribeFromEditorDlg();
			SubscribeFromDashboard();
		}

		/// <summary>
		/// Zeroes both values with callbacks suppressed. With revertChanges, one render of zero
		/// values returns the captured image as the preview. CanApply is cleared last because
		/// ApplyValues sets it to true.
		/// </summary>
		private void ResetValues(bool revertChanges)
		{
			try
			{
				m_isRefreshing = true;
				Brightness = 0;
				Contrast = 0;
			}
			finally
			{
				m_isRefreshing = false;
			}

			if (revertChanges)
			{
				ApplyValues();
			}

			CanApply = false;
		}

		/// <summary>
		/// Within the throttle window the change only marks pending and starts the timer, which
		/// keeps an interval already running. Otherwise it renders at once.
		/// </summary>
		private void StartApplyValues()
		{
			if(m_appliedValuesRecently)
			{
				m_hasPendingValues = true;
				m_applyValuesTimer.Start();
				return;
			}

			ApplyValues();
		}

		private void SubscribeFromDashboard()
		{
			if (m_dashboard != null)
			{
				m_dashboard.ApplyRequested += OnApplyRequested;
				m_dashboard.CancelRequested += OnCancelRequested;
			}
		}

		private void SubscribeFromEditorDlg()
		{
			if (m_editorDlg != null)
			{
				m_editorDlg.SourceChanged += OnSourceChanged;
			}
		}

		private void UnsubscribeFromAll()
		{
			UnsubscribeFromEditorDlg();
			UnsubscribeFromDashboard();
		}

		private void UnsubscribeFromDashboard()
		{
			if (m_dashboard != null)
			{
				m_dashboard.ApplyRequested -= OnApplyRequested;
				m_dashboard.CancelRequested -= OnCancelRequested;
			}
		}

		private void UnsubscribeFromEditorDlg()
		{
			if (m_editorDlg != null)
			{
				m_editorDlg.SourceChanged -= OnSourceChanged;
			}
		}

		#endregion Private Routines

		#endregion Methods
	}
}
