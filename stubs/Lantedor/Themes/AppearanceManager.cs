// Stand-in for the UI framework's appearance manager (the framework assembly is not here): the labels the themed
// controls show for common commands, and the display conditions they follow.
using System;
using System.Collections.Generic;

namespace Lantedor.Themes
{
    public static class AppearanceManager
    {
        static readonly List<string> s_labels = new List<string>();

        /// <summary>
        /// The labels given to InitializeLabels, in order.
        /// </summary>
        public static IList<string> Labels => s_labels.AsReadOnly();

        /// <summary>
        /// Raised when the display conditions (labels, theme) change.
        /// </summary>
        public static event EventHandler ConditionsChanged;

        /// <summary>
        /// What ends the label of a command that asks for more before it runs ("Create and notify...").
        /// </summary>
        public static string LabelEllipsisDelimiter => "...";

        public static void InitializeLabels(params string[] labels)
        {
            s_labels.Clear();
            s_labels.AddRange(labels);
            ConditionsChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
