using Lantedor.Sentinel.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Data;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor
{
    namespace Common
    {
        namespace Controls
        {
            namespace Converters
            {
                /// <summary>
                /// A value converter that changes an enumeration value to is localizable description.
                /// </summary> 
                public class EnumToTextConverter : IValueConverter
                {
                    /// <summary>
                    /// Gets or sets a value indicating whether flags should be ignored.
                    /// </summary>
                    public bool IgnoreFlags { get; set; }

                    /// <summary>
                    /// Gets or sets a valie indicating if <c>None</c> should be a part of the resulting string.
                    /// </summary>
                    public bool ShowNone { get => m_showNone; set { m_showNone = value; } }
                    /// <summary>
                    /// Defaults to true, so a zero member appears in flag text unless a binding
                    /// turns this off.
                    /// </summary>
                    private bool m_showNone = true;

                    /// <summary>
                    /// Converts an <see cref="System.Enum"/> into its string representation, using the current language settings.
                    /// </summary>
                    /// <param name="enum">The value to convert.</param>
                    /// <returns>The value of the enumeration in the current language, or an empty string for <c>Visible = false</c>.</returns>
                    public static string ConvertEnumToText(Enum @enum)
                    {
                        // Passes -1 so the text is never shortened.
                        return ConvertEnumToText(@enum, true, false, -1);
                    }

                    /// <summary>
                    /// Converts an <see cref="System.Enum"/> into its string representation, using the current language settings.
                    /// </summary>
                    /// <param name="enum">The value to convert.</param>
                    /// <param name="showNone">True to show none in text.</param>
                    /// <returns>The value of the enumeration in the current language, or an empty string for <c>Visible = false</c>.</returns>
                    public static string ConvertEnumToText(Enum @enum, bool showNone)
                    {
                        return ConvertEnumToText(@enum, showNone, false, -1);
                    }

                    /// <summary>
                    /// Converts an <see cref="System.Enum"/> into its string representation, using the current language settings.
                    /// </summary>
                    /// <param name="enum">The value to convert.</param>
                    /// <param name="showNone">True to show none in text.</param>
                    /// <param name="ignoredFlags">True to hide values that are not visible</param>
                    /// <returns>The value of the enumeration in the current language, or an empty string for <c>Visible = false</c>.</returns>
                    public static string ConvertEnumToText(Enum @enum, bool showNone, bool ignoredFlags)
                    {
                        return ConvertEnumToText(@enum, showNone, ignoredFlags, -1);
                    }

                    /// <summary>
                    /// Converts an <see cref="System.Enum"/> into its string representation, using the current language settings.
                    /// </summary>
                    /// <param name="enum">The value to convert.</param>
                    /// <param name="showNone">True to show none in text.</param>
                    /// <param name="ignoreFlags">True to hide values that are not visible</param>
                    /// <param name="maxLength">Maximum length of the rendering, set to 0 to disable.</param>
                    /// <returns>The value of the enumeration in the current language, or an empty string for <c>Visible = false</c>.</returns>
                    public static string ConvertEnumToText(Enum @enum, bool showNone, bool ignoreFlags, int maxLength)
                    {
                        Type type = @enum.GetType();

                        // Numeric enumerations show their integer value instead of localized text,
                        // in every branch.
                        bool isNumeric = IsNumericEnumeration(type);
                        // Widening to long lets enums of any underlying type share the bit tests;
                        // a ulong value above long.MaxValue would make this conversion throw.
                        long value = System.Convert.ToInt64(@enum);

                        object[] flagsAttribute = type.GetCustomAttributes(typeof(FlagsAttribute), false);

                        if (flagsAttribute.Length > 0)
                        {
                            StringBuilder text = new StringBuilder();
                            Array values = @enum.GetValues();

                            // A zero value or ignoreFlags renders the value as a single name
                            // rather than splitting it into flags.
                            if (value != 0 && !ignoreFlags)
                            {
                                foreach (Enum e in values)
                                {
                                    long currentVal = System.Convert.ToInt64(e);
                                    // A zero member always passes the bit test, so it is listed
                                    // only when showNone is set; since value is nonzero here, that
                                    // text is shown beside the set flags.
                                    if (currentVal != 0 || showNone)
                                    {
                                        // A member matches only when all of its bits are set in
                                        // value, so a combined member is listed along with its
                                        // parts when all those parts are present.
                                        if ((value & currentVal) == currentVal)
                                        {
                                            string currentText;
                                            EnumerationAttribute attribute = e.GetEnumerationAttribute(true);
                                            if (attribute != null)
                                            {
                                                // Display enumeration only if "Visible"
                                                if (!attribute.Visible)
                                                    continue;

                                                currentText = isNumeric ? currentVal.ToString() : TLanguage.GetString(attribute.ResourceId);
                                            }
                                            else
                                            {
                                                currentText = isNumeric ? currentVal.ToString() : e.GetDescription();
                                            }

                                            text.Append(currentText + ", ");
                                        }
                                    }

                                }
                                // Removes the trailing ", " from the last entry; when nothing
                                // matched or every match was invisible, the result is empty.
                                if (text.Length > 0)
                                    text.Remove(text.Length - 2, 2);
                            }
                            else
                            {
                                // On this path the Visible flag is not checked, so a zero value
                                // whose member is marked invisible is still shown.
                                EnumerationAttribute attribute = @enum.GetEnumerationAttribute(ignoreFlags);
                                if (attribute != null)
                                {
                                    text.Append(isNumeric ? value.ToString() : TLanguage.GetString(attribute.ResourceId));
                                }
                                else
                                {
                                    // Falls back to the framework name, which for a combination
                                    // with no defined member is a comma list or a number.
                                    text.Append(isNumeric ? value.ToString() : @enum.ToString());
                                }
                            }
                            return Format(text.ToString(), maxLength);
                        }
                        else
                        {
                            // Non-flags enumerations return an empty string for invisible members,
                            // so bound text can appear blank.
                            EnumerationAttribute attribute = @enum.GetEnumerationAttribute();
                            if (attribute != null)
                            {
                                // Display enumeration only if "Visible"
                                if (attribute.Visible == false)
                                    return string.Empty;

                                return Format((isNumeric ? value.ToString() : TLanguage.GetString(attribute.ResourceId)), maxLength);
                            }
                            else
                            {
                                return Format((isNumeric ? value.ToString() : @enum.GetDescription()), maxLength);
                            }
                        }
                    }

                    /// <summary>
                    /// Converts the enumeration to an object.
                    /// </summary>
                    /// <param name="value">The value of the enumeration.</param>
                    /// <param name="targetType">Type of the order of the enumeration.</param>
                    /// <param name="parameter">The parameter.</param>
                    /// <param name="culture">The culture info.</param>
                    /// <returns>
                    /// The value of the enumeration in the current language, or an empty string for <c>Visible = false</c>
                    /// </returns>
                    public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
                    {
                        Enum @enum = value as Enum;

                        // Non-enum or null inputs yield null rather than text.
                        if (@enum == null)
                            return null;

                        int maxLength = -1;
                        // A parameter that is not a string of digits leaves the text untruncated;
                        // a parsed 0 or a negative number also disables truncation.
                        if (parameter is string param && Int32.TryParse(param, out maxLength))
                        {
                            return ConvertEnumToText(@enum, ShowNone, IgnoreFlags, maxLength);
                        }

                        return ConvertEnumToText(@enum, ShowNone, IgnoreFlags);
                    }

                    /// <summary>
                    /// Not implemented.
                    /// </summary>
                    /// <param name="value">The value.</param>
                    /// <param name="targetType">Type of the target.</param>
                    /// <param name="parameter">The parameter.</param>
                    /// <param name="culture">The culture.</param>
                    /// <returns>Not implemented.</returns>
                    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
                    {
                        // Display only; one-way bindings must be used.
                        throw new NotImplementedException();
                    }

                    private static string Format(string text, int maxLength)
                    {
                        // Zero or a negative maxLength turns truncation off; the ellipsis is added
                        // after the cut, so the result can be up to three characters longer than
                        // maxLength.
                        if ((maxLength > 0) && (text.Length > maxLength))
                        {
                            // We start looping at the first word simply to avoid edge cases where the string is too small to meet the maximum length
                            // while not having at least one whitespace
                            int currentLength = 0;
                            foreach (string word in text.Split(' '))
                            {
                                // The check leaves out the separating space, so a word that ends
                                // exactly at maxLength is kept.
                                if (currentLength + word.Length > maxLength)
                                    break;

                                currentLength += word.Length + 1;
                            }

                            // No word fit whole, so the first word alone is longer than maxLength;
                            // cut hard at maxLength instead. Example: "Administrators" with
                            // maxLength 5 gives "Admin...".
                            if (currentLength == 0)
                                return text.Substring(0, maxLength) + "...";

                            // currentLength counts one trailing space per kept word, so drop one
                            // character. Example: "Access granted now" with maxLength 10 keeps
                            // "Access" and "granted" (6 + 1 + 7 + 1 = 16 would exceed, so only
                            // "Access", currentLength 7) and returns "Access...".
                            return text.Substring(0, currentLength - 1) + "...";
                        }

                        return text;
                    }

                    /// <summary>
                    /// Determines whether the enumeration is numeric or not.
                    /// </summary>
                    /// <param name="type">The type of the enumeration.</param>
                    /// <returns>True if the enumeration type is numeric; otherwise false.</returns>
                    private static bool IsNumericEnumeration(Type type)
                    {
                        bool isNumeric = false;
                        // Only the attribute declared directly on the enum type is read; when it
                        // is absent, the enumeration is treated as not numeric.
                        EnumerationTypeAttribute[] attributes = (EnumerationTypeAttribute[])type.GetCustomAttributes(typeof(EnumerationTypeAttribute), false);

                        if (attributes.Length > 0)
                            isNumeric = attributes[0].IsNumeric;

                        return isNumeric;
                    }
                }
            }
        }
    }
}
