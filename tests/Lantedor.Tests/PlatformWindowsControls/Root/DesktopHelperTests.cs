/*
 * Compares DesktopHelper's screen geometry with what System.Windows.Forms.Screen reports for the
 * current monitors, so the expected values follow whatever layout the machine has.
 */
using System.Linq;
using System.Windows.Forms;
using Lantedor.Platform.Windows.Controls;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsControls.Root
{
    public class DesktopHelperTests
    {
        [Fact]
        public void TheDesktop_CoversEveryScreen_FromTheOrigin()
        {
            Screen[] screens = Screen.AllScreens;
            int left = screens.Min(s => s.Bounds.Left);
            int top = screens.Min(s => s.Bounds.Top);

            System.Windows.Rect desktop = DesktopHelper.GetAbsoluteDesktopBounds();

            // The desktop is moved to the origin. With screens from -1920 to 0 and from 0 to 1920,
            // the left edge is -1920, the width is 3840 and the primary offset is 1920.
            Assert.Equal(new System.Windows.Rect(0, 0, screens.Max(s => s.Bounds.Right) - left, screens.Max(s => s.Bounds.Bottom) - top), desktop);
            Assert.Equal(new System.Windows.Point(System.Math.Abs(left), System.Math.Abs(top)), DesktopHelper.GetPrimaryScreenOffset());
            Assert.Equal(screens.OrderBy(s => s.Bounds.Left).First().Bounds, DesktopHelper.GetLeftScreen().Bounds);
        }

        [Fact]
        public void AScreenId_CountsFromOne_AndAnUnknownIdGivesThePrimaryScreen()
        {
            Screen[] screens = Screen.AllScreens;

            // Ids count from one, so id 1 is the first entry of AllScreens; 0 and one past the
            // last fall back to the primary screen.
            Assert.Equal(screens[0].Bounds, DesktopHelper.GetScreenFromId(1).Bounds);
            Assert.Equal(Screen.PrimaryScreen.Bounds, DesktopHelper.GetScreenFromId(0).Bounds);
            Assert.Equal(Screen.PrimaryScreen.Bounds, DesktopHelper.GetScreenFromId(screens.Length + 1).Bounds);
        }

        [Fact]
        public void TheTaskbar_IsThePartOfTheScreenOutsideItsWorkingArea()
        {
            Screen screen = Screen.PrimaryScreen;
            System.Drawing.Rectangle bounds = screen.Bounds;
            System.Drawing.Rectangle work = screen.WorkingArea;

            System.Drawing.Rectangle taskbar = DesktopHelper.GetTaskbarBounds(screen);

            if (work == bounds)
            {
                Assert.Equal(System.Drawing.Rectangle.Empty, taskbar);
            }
            else
            {
                // Only the area is compared, because the taskbar's edge is unknown. For example, a
                // 1920 by 1080 screen with a 1920 by 1040 working area needs a 76800-pixel strip
                // outside it.
                Assert.Equal(bounds.Width * bounds.Height - work.Width * work.Height, taskbar.Width * taskbar.Height);
                Assert.False(taskbar.IntersectsWith(work));
            }
        }
    }
}
