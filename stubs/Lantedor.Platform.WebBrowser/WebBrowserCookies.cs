// Stand-in for the platform's embedded web browser (the browser engine is not here): the cookies of the browser, which
// the stand-in browser (Internet Explorer's engine, through WPF) keeps per process: clearing them ends its session.
using System;
using System.Runtime.InteropServices;

namespace Lantedor.Platform.WebBrowser
{
    public class WebBrowserCookies
    {
        private const int InternetOptionEndBrowserSession = 42;

        public void Clear()
        {
            try
            {
                InternetSetOption(IntPtr.Zero, InternetOptionEndBrowserSession, IntPtr.Zero, 0);
            }
            catch (DllNotFoundException)
            {
                // No WinINet here: the browser keeps no cookies to clear.
            }
            catch (EntryPointNotFoundException)
            {
            }
        }

        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr handle, int option, IntPtr buffer, int length);
    }
}
