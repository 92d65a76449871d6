using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using Xunit;

namespace Lantedor.Tests.PlatformWorkspace
{
    public sealed class ApplicationResourcesTests
    {
        /// <summary>
        /// The client's start (PlatformApplication.InitializeApplicationSkin) merges the controls library's
        /// Templates/Templates.xaml into the application's resources; the controls and modules look their host styles up
        /// there by key. The compiled dictionaries are read as text.
        /// </summary>
        [Fact]
        public void TheTemplatesTheStartMergesHoldTheStylesLookedUpByKey()
        {
            Assembly controls = Assembly.Load("Lantedor.Platform.Windows.Controls");
            using (var reader = new ResourceReader(controls.GetManifestResourceStream("Lantedor.Platform.Windows.Controls.g.resources")))
            {
                var dictionaries = reader.Cast<DictionaryEntry>().ToDictionary(entry => (string)entry.Key, entry => Read((Stream)entry.Value));

                Assert.Contains("/Lantedor.Platform.Windows.Controls;component/Themes/PianoGlass.xaml", dictionaries["templates/templates.baml"]);
                string pianoGlass = dictionaries["themes/pianoglass.baml"];
                Assert.All(new[] { "FlatButton", "DefaultTaskBackground", "PianoGlassMenuSeparator", "PianoGlassScrollViewer", "PianoGlassTreeViewItem",
                    "LabelNormal", "yellowLabel", "redLabel" },
                    key => Assert.Contains(key, pianoGlass));
            }
        }

        static string Read(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return Encoding.UTF8.GetString(memory.ToArray());
            }
        }
    }
}
