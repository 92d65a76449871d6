using System.Diagnostics;
using System.Windows.Forms;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Display a document using the registered application, or WebBrowserDlg if it wasn't possible to find a browser
    /// </summary>
    public static class WebLauncher
    {
        /// <summary>
        /// Display a url
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static bool Display(string url)
        {
            if (!string.IsNullOrWhiteSpace(url))
            {
                try
                {
                    Process.Start(url);
                }
                // If a browser could not be launched through standard means, default back to the embedded control
                catch
                {
                    using (var windowsBrowser = new WebBrowserDlg())
                        windowsBrowser.ShowDialog(null, url);
                }
                return true;
            }

            return false;
        }
    }
}
