/*
 * Panel subclass whose realization step ignores the items and state it is given and always returns
 * null, so it never produces a realized result.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Lantedor.Platform.Windows.Controls
{
    public class VirtualPanelEx : VirtualPanel
    {
        protected override object RealizeOverride(IEnumerable items, object state)
        {
            return null;
        }
    }
}
