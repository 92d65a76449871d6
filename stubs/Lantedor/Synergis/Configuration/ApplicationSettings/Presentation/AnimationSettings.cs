// Stand-in for the framework's application settings (the framework assembly is not here): the animations of the client
// (<ApplicationSettings><Animations .../></ApplicationSettings> in the program's configuration file).
using Lantedor.Configuration;

namespace Lantedor.Synergis.Configuration.ApplicationSettings.Presentation
{
    [ConfigurationClass(DefaultName = "Animations")]
    public class AnimationSettings
    {
        [ConfigurationProperty(DefaultValue = false)]
        public bool Disabled { get; set; }

        /// <summary>The frame rate animations are limited to; null for WPF's own.</summary>
        public int? DesiredFrameRate { get; set; }
    }
}
