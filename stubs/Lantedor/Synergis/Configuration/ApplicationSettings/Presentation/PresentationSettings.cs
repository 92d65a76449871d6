// Stand-in for the framework's application settings (the framework assembly is not here): how the client presents its
// entities (<ApplicationSettings><Presentation .../></ApplicationSettings> in the program's configuration file).
using Lantedor.Configuration;

namespace Lantedor.Synergis.Configuration.ApplicationSettings.Presentation
{
    [ConfigurationClass(DefaultName = "Presentation")]
    public class PresentationSettings
    {
        /// <summary>
        /// How many entities a page of a browser holds.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 100)]
        public int PageSize { get; set; }

        /// <summary>
        /// Up to how many roots a browser expands when it is filled.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 5)]
        public int MaxRootsToExpand { get; set; }

        /// <summary>
        /// Whether a browser item with no children expands by itself.
        /// </summary>
        [ConfigurationProperty(DefaultValue = false)]
        public bool AutoExpandEmptyItems { get; set; }

        /// <summary>
        /// Whether a numeric search text also finds the entities with that logical id.
        /// </summary>
        [ConfigurationProperty(DefaultValue = true)]
        public bool ShowLogicalId { get; set; }

        /// <summary>
        /// Whether the maintenance state of an entity shows over its other states.
        /// </summary>
        [ConfigurationProperty(DefaultValue = false)]
        public bool OverwriteMaintenanceStatus { get; set; }

        /// <summary>
        /// Whether the controls are laid out for touch screens.
        /// </summary>
        [ConfigurationProperty(DefaultValue = false)]
        public bool UseTouchOptimization { get; set; }

        /// <summary>Whether WPF draws in software only.</summary>
        public bool DisableHardwareAcceleration { get; set; }

        /// <summary>
        /// Whether a picture given to an entity is kept as it was taken (not resized).
        /// </summary>
        [ConfigurationProperty(DefaultValue = false)]
        public bool KeepRawImage { get; set; }

        /// <summary>
        /// Whether the pictures of cardholders are saved as JPEG (else PNG).
        /// </summary>
        [ConfigurationProperty(DefaultValue = true)]
        public bool SaveCardholderPictureAsJpeg { get; set; }

        /// <summary>
        /// Whether the monitor windows may cover the Windows taskbar.
        /// </summary>
        [ConfigurationProperty(DefaultValue = false)]
        public bool WindowOverTaskbar { get; set; }

        /// <summary>
        /// Whether the monitor windows keep the aspect ratio of their content (letterboxing it).
        /// </summary>
        [ConfigurationProperty(DefaultValue = false)]
        public bool EnableRatioViewbox { get; set; }

        /// <summary>
        /// Whether the monitor windows may be made smaller than the usual minimum size (1024 x 768).
        /// </summary>
        [ConfigurationProperty(DefaultValue = false)]
        public bool MonitorHasNoMinSize { get; set; }

        /// <summary>
        /// Whether a page's view is moved between windows without walking its visual tree (faster layout switching).
        /// </summary>
        [ConfigurationProperty(DefaultValue = false)]
        public bool AllowFastLayoutSwitching { get; set; }
    }
}
