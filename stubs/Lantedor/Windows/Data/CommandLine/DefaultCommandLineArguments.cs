// Stand-in for the UI framework's command line (the framework assembly is not here): the arguments every client
// application takes. Arguments are switches, "/Name value", "-Name value", "/Name:value" or "/Name=value", matched to
// the public settable properties of the arguments object by name, case ignored; a bool property given without a value
// is set to true. Unknown switches and loose values are kept in Unparsed.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Lantedor.Windows.Data.CommandLine
{
    public class DefaultCommandLineArguments
    {
        public string Language { get; set; }

        public bool? Fullscreen { get; set; }

        public bool? ForceFullscreen { get; set; }

        public bool? TestMode { get; set; }

        public string ApplicationGuid { get; set; }

        public int? Monitor { get; set; }

        public string InitialWidth { get; set; }

        public string InitialHeight { get; set; }

        /// <summary>
        /// The seconds the application waits at start (its main window is brought to the front once shown).
        /// </summary>
        public int? Wait { get; set; }

        /// <summary>
        /// Leaves the custom modules out.
        /// </summary>
        public bool? SafeMode { get; set; }

        /// <summary>
        /// The options file to import at start instead of the default one.
        /// </summary>
        public string ImportOptions { get; set; }

        public IList<string> Unparsed { get; } = new List<string>();

        /// <summary>
        /// Sets the properties the arguments name.
        /// </summary>
        public void Parse(IEnumerable<string> arguments)
        {
            List<string> tokens = arguments.ToList();
            for (int i = 0; i < tokens.Count; i++)
            {
                string token = tokens[i];
                if (token.Length < 2 || (token[0] != '/' && token[0] != '-'))
                {
                    Unparsed.Add(token);
                    continue;
                }
                string name = token.Substring(1);
                string value = null;
                int separator = name.IndexOfAny(new[] { ':', '=' });
                if (separator > 0)
                {
                    value = name.Substring(separator + 1);
                    name = name.Substring(0, separator);
                }
                PropertyInfo property = GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property == null || !property.CanWrite)
                {
                    Unparsed.Add(token);
                    continue;
                }
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                if (value == null)
                {
                    bool nextIsValue = i + 1 < tokens.Count && !(tokens[i + 1].StartsWith("/") || tokens[i + 1].StartsWith("-"));
                    if (type == typeof(bool) && !(nextIsValue && bool.TryParse(tokens[i + 1], out _)))
                    {
                        property.SetValue(this, true);
                        continue;
                    }
                    if (!nextIsValue)
                    {
                        throw new ArgumentException("The argument " + token + " needs a value.");
                    }
                    value = tokens[++i];
                }
                property.SetValue(this, TypeDescriptor.GetConverter(type).ConvertFromString(null, CultureInfo.InvariantCulture, value));
            }
        }
    }
}
