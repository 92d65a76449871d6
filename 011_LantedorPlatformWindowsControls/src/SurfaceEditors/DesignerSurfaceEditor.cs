/*
 * A content control whose default look comes from a style keyed to its own type, set up once in
 * the static constructor before first use.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.SurfaceEditors
{
    public class DesignerSurfaceEditor : ContentControl
    {
        static DesignerSurfaceEditor()
        {
            // Without this override, WPF would keep looking up ContentControl's default style
            // instead of one keyed to this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DesignerSurfaceEditor), new FrameworkPropertyMetadata(typeof(DesignerSurfaceEditor)));
            GenericThemeDictionary.EnsureMerged();
        }
    }
}
