/*
 * Plate entry box that accepts a text of exactly "*" or "?" as alphanumeric, leaving every other
 * text to the inherited check.
 */
using System.Dynamic;
using System.Windows;
using Lantedor.Windows.Controls;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
  public sealed class PlateTextBox : EmoTextBox
  {
    protected override bool IsValueValidForAlphanumeric(string text)
    {
      if (text == "*" || text == "?")
        return true;

      return base.IsValueValidForAlphanumeric(text);
    }
  }
}
