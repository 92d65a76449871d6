/*
 * Keeps one home-page tooltip popup open at a time and delays switching between popups with two
 * shared dispatcher timers. Entering records the popup under the mouse as the next one, then
 * starts the 100 ms timer if a tooltip is already open or the 400 ms timer if none is. Leaving
 * restarts the 400 ms timer while a tooltip is current. When either timer fires, the current popup
 * closes if its owner is no longer hovered, the next popup opens if its owner still is, and both
 * timers stop. Initialize must run before Entering, because Entering starts the timers without a
 * null check.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Lantedor.Workspace.Interfaces;

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    /// <summary>
    /// An attempt to make tooltip have seamless transitions when moving in between tooltipped elements.
    /// </summary>
    public static class HomePageTooltipService
    {
        /// <summary>
        /// Short delay, used when moving from one open tooltip to another element.
        /// </summary>
        private const int BetweenDelay = 100;
        private const int InitialDelay = 400;
        /// <summary>
        /// Both timers are shared by every caller and run OnTimerTooltip.
        /// </summary>
        private static DispatcherTimer s_timerBetween;
        private static DispatcherTimer s_timerInOut;
        /// <summary>
        /// The open popup and its owner, which are set and cleared together.
        /// </summary>
        private static Popup s_tooltip;
        private static UIElement s_tooltipOwner;
        /// <summary>
        /// The pending popup and its owner, which become current when the next popup opens.
        /// </summary>
        private static Popup s_tooltipNext;
        private static UIElement s_tooltipOwnerNext;

        private static void OnTimerTooltip(object sender, EventArgs e)
        {
            if (s_tooltip != null && s_tooltipOwner != null && !s_tooltipOwner.IsMouseOver && s_tooltip.IsOpen)
            {
                CloseCurrentTooltip();
            }

            if (s_tooltipNext != null && s_tooltipOwnerNext != null && s_tooltipOwnerNext.IsMouseOver && !s_tooltipNext.IsOpen)
            {
                OpenNextTooltip();
            }

            // Both timers stop here, so each Entering or Leaving call leads to at most one tick.
            s_timerInOut?.Stop();
            s_timerBetween?.Stop();
        }

        /// <summary>
        /// Called when the mouse enters a tooltipped element.
        /// </summary>
        public static void Entering(Popup tooltip, UIElement owner)
        {
            bool isCurrentTooltipOpen = s_tooltip != null && s_tooltip.IsOpen;
            s_tooltipNext = tooltip;
            s_tooltipOwnerNext = owner;

            if (s_tooltipNext != null)
            {
                if (isCurrentTooltipOpen)
                {
                    // A tooltip is already showing, so the switch uses the shorter 100 ms delay.
                    s_timerBetween.Start();
                }
                else
                {
                    s_timerInOut.Start();
                }
            }
        }

        /// <summary>
        /// Initializes the service
        /// </summary>
        public static void Initialize(UIElement owner)
        {
            // Only the first call creates the timers, so they use the first owner's Dispatcher and
            // later calls change nothing.
            if (s_timerInOut == null)
            {
                s_timerInOut = new DispatcherTimer(TimeSpan.FromMilliseconds(InitialDelay), DispatcherPriority.Background, OnTimerTooltip, owner.Dispatcher);
                // This DispatcherTimer constructor overload starts the timer, so it is stopped
                // right away until Entering or Leaving needs it.
                s_timerInOut.Stop();
            }

            if (s_timerBetween == null)
            {
                s_timerBetween = new DispatcherTimer(TimeSpan.FromMilliseconds(BetweenDelay), DispatcherPriority.Background, OnTimerTooltip, owner.Dispatcher);
                s_timerBetween.Stop();
            }
        }

        /// <summary>
        /// Called when the mouse leaves a tooltipped element.
        /// </summary>
        public static void Leaving()
        {
            // With no current tooltip there is nothing to close, so leaving starts no timer.
            if (s_tooltip != null && s_timerInOut != null)
            {
                s_timerInOut.Start();
            }
        }

        /// <summary>
        /// Resets tooltips
        /// </summary>
        public static void Reset()
        {
            CloseCurrentTooltip();
            s_tooltipNext = null;
            s_tooltipOwnerNext = null;
            s_timerInOut?.Stop();
            s_timerBetween?.Stop();
        }

        /// <summary>
        /// Shows the next tooltip right away.
        /// </summary>
        public static void Show()
        {
            if (s_tooltipNext != null)
            {
                // Skips the delay: swaps popups and cancels any pending tick that would do the
                // same.
                CloseCurrentTooltip();
                OpenNextTooltip();
                s_timerInOut?.Stop();
                s_timerBetween?.Stop();
            }
        }

        private static void CloseCurrentTooltip()
        {
            if (s_tooltip != null)
            {
                s_tooltip.IsOpen = false;
                s_tooltip = null;
                s_tooltipOwner = null;
            }
        }

        private static void OpenNextTooltip()
        {
            if (s_tooltipNext != null)
            {
                // Moves the pending pair into the current slots and clears the pending slots
                // before opening, so a later tick cannot open this popup again.
                s_tooltip = s_tooltipNext;
                s_tooltipOwner = s_tooltipOwnerNext;
                s_tooltipNext = null;
                s_tooltipOwnerNext = null;
                s_tooltip.IsOpen = true;
            }
        }
    }
}
