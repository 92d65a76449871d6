// Stand-in for the platform's embedded web browser engine (the browser engine is not here): the browser controls it
// makes show pages with the WPF web browser (Internet Explorer's engine), which needs no initialization.
using System.Threading.Tasks;
using Lantedor.Platform.WebBrowser.Wpf;

namespace Lantedor.Platform.WebBrowser
{
    public static class WebBrowserEngine
    {
        public static Task FinishInitializingAsync()
        {
            return Task.FromResult(true);
        }

        public static WpfWebBrowserControl CreateWpfBrowserControl()
        {
            return new WpfWebBrowserControl();
        }
    }
}
