/*
 * Checks WebLauncher.Display by opening an executable shell script that shows it was launched by
 * creating a marker file. It also passes empty addresses, which must open nothing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Lantedor.Platform.Windows.Controls;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsControls.Root
{
    public class WebLauncherTests
    {
        [Fact]
        public void ADocument_IsOpenedWithItsRegisteredApplication()
        {
            string folder = Path.Combine(Path.GetTempPath(), "weblauncher-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            string marker = Path.Combine(folder, "opened");
            string document = Path.Combine(folder, "open.sh");
            File.WriteAllText(document, "#!/bin/sh\ntouch '" + marker + "'\n");
            // WaitForExit makes sure the script is executable before Display opens it.
            Process.Start("chmod", "+x '" + document + "'").WaitForExit();

            Assert.True(WebLauncher.Display(document));

            // The script runs in its own process, so the marker is polled up to 50 times at 100
            // ms, five seconds in all.
            for (int i = 0; i < 50 && !File.Exists(marker); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(File.Exists(marker));
            System.IO.Directory.Delete(folder, true);
        }

        [Fact]
        public void NoAddress_OpensNothing()
        {
            Assert.False(WebLauncher.Display(null));
            Assert.False(WebLauncher.Display("  "));
        }
    }
}
