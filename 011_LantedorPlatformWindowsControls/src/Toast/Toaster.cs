/*
 * Shows pop-up Toast windows stacked upward from the bottom-right of the work area, at most three
 * at once, each closing after 15 seconds unless the mouse rests on one. Each toast is paired with
 * a DispatcherTimer at the same index in m_toasts and m_toastTimers: ShowToast appends both, and
 * removal goes through HideAndRemoveToast(toast, timer), which removes both. A timer tick or the
 * toast's ToastClosed event fades that toast out and restacks the rest. Hovering any toast stops
 * all timers and leaving restarts them; a workspace disconnect, once Initialize has subscribed to
 * it, clears everything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Interop.PInvoke;
using Lantedor.Windows.Data;

namespace Lantedor.Platform.Windows.Controls.Toast
{
	/// <summary>
	/// Layer between a high level view model and the toast control.
	///  * It maintains a reference to each toast opened
	///  * It makes sure only a pre-determined number of toast are opened at a given time in the screen
	///  * When a toast has timed out, it closes it
	///  * When the mouse hovers any toast, all the current existing toast timers are stopped.
	///    They will resume once the mouse exits the toast.
	///  * When the mouse exits all toast, the timers will resume
	/// </summary>
	public class Toaster : IDisposable
	{
		#region Fields
		/// <summary>
		/// When this many toasts are open, ShowToast first removes the oldest one at index 0, so a
		/// fourth call leaves toasts two to four on screen.
		/// </summary>
		private const int MaxToast = 3;
		private const int ToastRightMargin = 15;
		/// <summary>
		/// In seconds; used as each timer's Interval, so a tick means the toast has been visible,
		/// unhovered, for this long.
		/// </summary>
		private const int ToastVisibilityTime = 15;
		private const int VerticalSpacingBetweenToast = 4;
		private readonly List<Toast> m_toasts = new List<Toast>();
		private readonly List<DispatcherTimer> m_toastTimers = new List<DispatcherTimer>();
		private readonly DependencyPropertyDescriptor m_isMouseOverPropertyChangeListener;
		private static WindowsAPI.HookProc s_filterFunc;
		private static nint m_hHook = IntPtr.Zero;
		private static Toaster s_this;
		/// <summary>
		/// Recomputed by OnToastMouseOverChanged; ShowToast and the mouse hook read it to decide
		/// whether timers may run.
		/// </summary>
		private bool m_isMouseOverAToast;
		private IWorkspace m_workspace;
		#endregion

		/// <summary>
		/// Gets the singleton instance value.
		/// </summary>
		public static Toaster Instance
		{
			get
			{
				// Created on first access; the private constructor leaves this property as the
				// only way to obtain a Toaster.
				if (s_this == null)
				{
					s_this = new Toaster();
				}
				return s_this;
			}
		}

		#region Ctor
		private Toaster()
		{
			// Lets OnToastMouseOverChanged be attached per toast, so it runs whenever any shown
			// toast's IsMouseOver changes.
			m_isMouseOverPropertyChangeListener = DependencyPropertyDescriptor.FromProperty(Toast.IsMouseOverProperty, typeof(Toast));

			if (s_filterFunc == null)
			{
				// Callback need to be a class attribute to avoid being garbage collected
				s_filterFunc = OnMouseHookProc;
			}
		}
		#endregion

		#region Dispose
		public void Dispose()
		{
			// Releases the hook handle held in the static m_hHook and resets it before the toasts
			// are closed.
			_ = WindowsAPI.UnhookWindowsHookEx(m_hHook);
			m_hHook = IntPtr.Zero;

			ClearAllToasts();
		}
		#endregion

		#region EventHandlers
		void OnTimerTick(object sender, EventArgs e)
		{
			DispatcherTimer timer = sender as DispatcherTimer;
			if (timer != null)
			{
				HideAndRemoveToast(timer);
			}
		}

		void OnToastClosed(object sender, EventArgs e)
		{
			Toast toast = sender as Toast;
			if (toast != null)
			{
				HideAndRemoveToast(toast);
			}
		}

		void OnToastMouseOverChanged(object sender, EventArgs e)
		{
			// The event does not say which toast changed, so the flag is rebuilt from every open
			// toast.
			m_isMouseOverAToast = false;

			foreach (Toast toast in m_toasts)
			{
				if (toast.IsMouseOver)
				{
					m_isMouseOverAToast = true;
					break;
				}
			}

			if (m_isMouseOverAToast)
			{
				foreach (DispatcherTimer toastTimer in m_toastTimers)
				{
					// Needs to be paused
					toastTimer.Stop();
				}
			}
			else
			{
				foreach (DispatcherTimer toastTimer in m_toastTimers)
				{
					// Resume the timer
					if (!toastTimer.IsEnabled)
					{
						toastTimer.Start();
					}
				}
			}
		}

		private void OnWorkspaceDisconnected(object sender, Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LoggedOffEventArgs e)
		{
			ClearAllToasts();
		}
		#endregion

		#region Public methods
		public void Initialize(IWorkspace workspace)
		{
			Guard.ArgumentNotNull(workspace, "workspace");
			m_workspace = workspace;

			m_workspace.Disconnected += OnWorkspaceDisconnected;
		}

		public void ShowToast(IToastContent toastContent)
		{
			if (m_toasts.Count == MaxToast)
			{
				HideAndRemoveToast(m_toasts[0]);
			}
			DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(ToastVisibilityTime) };
			timer.Tick += OnTimerTick;
			m_toastTimers.Add(timer);
			// If the mouse is already over a toast, this timer stays stopped with the others until
			// the mouse leaves.
			if (!m_isMouseOverAToast)
			{
				timer.Start();
			}

			Toast toast = new Toast();
			toast.Content = toastContent;
			toastContent.Closed += toast.OnClosed;
			m_toasts.Add(toast);

			ShowToast(toast);
		}
		#endregion

		#region Private methods
		void ClearAllToasts()
		{
			foreach (Toast toast in m_toasts)
			{
				m_isMouseOverPropertyChangeListener.RemoveValueChanged(toast, OnToastMouseOverChanged);
				toast.ToastClosed -= OnToastClosed;

				// The handlers are detached first, so any ToastClosed raised by this Close does
				// not reach OnToastClosed while m_toasts is being enumerated.
				toast.Close();
			}
			m_toasts.Clear();

			foreach (DispatcherTimer toastTimer in m_toastTimers)
			{
				toastTimer.Stop();
				toastTimer.Tick -= OnTimerTick;
			}
			m_toastTimers.Clear();
		}

		void HideAndRemoveToast(DispatcherTimer timer)
		{
			// Relies on the matching indices of the two lists to find the toast that owns this
			// timer.
			int timerIndex = m_toastTimers.IndexOf(timer);
			Toast toast = m_toasts[timerIndex];

			HideAndRemoveToast(toast, timer);
		}

		void HideAndRemoveToast(Toast toast)
		{
			int toastIndex = m_toasts.IndexOf(toast);
			DispatcherTimer timer = m_toastTimers[toastIndex];

			HideAndRemoveToast(toast, timer);
		}

		void HideAndRemoveToast(Toast toast, DispatcherTimer timer)
		{
			// Fades opacity to 0 over 250 ms; the window is closed only once the fade has
			// finished.
			DoubleAnimation fadeOutAnimation = new DoubleAnimation(0, new Duration(TimeSpan.FromMilliseconds(250)));

			fadeOutAnimation.Completed += (sender, e) =>
			{
				toast.Close();
			};

			toast.BeginAnimation(UIElement.OpacityProperty, fadeOutAnimation);

			m_isMouseOverPropertyChangeListener.RemoveValueChanged(toast, OnToastMouseOverChanged);

			// Detached before the delayed Close so a ToastClosed from this toast does not run
			// removal a second time.
			toast.ToastClosed -= OnToastClosed;

			timer.Stop();
			timer.Tick -= OnTimerTick;

			// Lists are updated right away, not after the fade, so the remaining toasts slide into
			// place while this one fades.
			m_toastTimers.Remove(timer);
			m_toasts.Remove(toast);
			UpdateToastsPosition();
		}

		IntPtr OnMouseHookProc(int nCode, IntPtr wParam, IntPtr lParam)
		{
			// Negative hook codes are passed straight on without being inspected.
			if (nCode >= 0)
			{
				Msg msg = (Msg)(int)wParam;
				if (msg == Msg.WM_MOUSEMOVE)
				{
					if (!m_isMouseOverAToast)
					{
						foreach (DispatcherTimer toastTimer in m_toastTimers)
						{
							// Resume the timer
							if (!toastTimer.IsEnabled)
							{
								toastTimer.Start();
							}
						}
					}
				}
			}

			// We need to always return CallNextHookEx
			return WindowsAPI.CallNextHookEx(m_hHook, nCode, wParam, lParam);
		}

		void ShowToast(Toast toast)
		{
			toast.Topmost = true;
			// Starts invisible so the fade-in begins from zero; without animation, opacity is set
			// to 1 directly below.
			toast.Opacity = 0;
			toast.ToastClosed += OnToastClosed;
			if (m_isMouseOverPropertyChangeListener != null)
			{
				m_isMouseOverPropertyChangeListener.AddValueChanged(toast, OnToastMouseOverChanged);
			}
			toast.Show();

			// Calculate the new top for existing toast
			// and animate them if needed
			UpdateToastsPosition();

			if (FrameRateHelper.DesiredFrameRate > 1)
			{
				DoubleAnimation fadeInAnimation = new DoubleAnimation(1, new Duration(TimeSpan.FromMilliseconds(500)));
				toast.BeginAnimation(UIElement.OpacityProperty, fadeInAnimation);
			}
			else
			{
				toast.Opacity = 1;
			}
		}

		void UpdateToastsPosition()
		{
			// Toasts stack upward in list order, oldest lowest: with the work area bottom at 1040
			// and 100-pixel-high toasts, tops come out as 936, 832, 728.
			double left = SystemParameters.WorkArea.Right; // Initial left
			double top = SystemParameters.WorkArea.Bottom; // Initial top

			foreach (Toast toast in m_toasts)
			{
				toast.Left = left - (toast.ActualWidth + ToastRightMargin);

				top -= (toast.ActualHeight + VerticalSpacingBetweenToast);

				// Only toasts whose target position changed are moved, so unchanged ones do not
				// restart an animation.
				if (toast.Top != top)
				{
					if (FrameRateHelper.DesiredFrameRate > 1)
					{
						DoubleAnimation slideUpAnimation = new DoubleAnimation(top, new Duration(TimeSpan.FromMilliseconds(500)));
						toast.BeginAnimation(Toast.TopProperty, slideUpAnimation);
					}
					else
					{
						toast.Top = top;
					}
				}
			}
		}
		#endregion
	}
}
