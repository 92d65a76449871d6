/*
 * Drives the specific coverage form's yearly calendar the way a user would, by pressing and
 * releasing the mouse over day cells. Month finds one month calendar inside the form's yearly
 * calendar. Drag presses on one day and releases on another. Mouse calls Control's protected mouse
 * handlers through reflection at the centre of a day's cell. The tests check the selection events,
 * and that the form edits the caller's own collection of dates while keeping the dates of other
 * years.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls;
using Lantedor.Platform.Windows.Controls.Coverage;
using Xunit;
using MonthCalendar = Lantedor.Outsourcing.UI.PaboLibrary.DateTimeControls.MonthCalendar;

namespace Lantedor.Tests.PlatformWindowsControls.Coverage
{
    public class SpecificCoverageEditFormTests
    {
        [Fact]
        public void ClickingDays_SelectsAndDeselectsThem_InTheCallersCollection()
        {
            using (var form = new SpecificCoverageEditForm())
            {
                // The collection holds one day of the shown year and one day of the next year.
                var dates = new Collection<DateTime> { new DateTime(2024, 3, 5), new DateTime(2025, 1, 1) };
                form.CurrentYear = 2024;
                form.SelectedDates = dates;
                var selected = new List<string>();
                var deselected = new List<string>();
                form.DaySelected += (s, e) => selected.AddRange(e.Days);
                form.DayDeselected += (s, e) => deselected.AddRange(e.Days);

                // Dragging across three unselected days selects all three and adds them to the
                // collection.
                Drag(Month(form, 3), new DateTime(2024, 3, 10), new DateTime(2024, 3, 12));
                // Pressing and releasing on a day that is already selected deselects it.
                Drag(Month(form, 3), new DateTime(2024, 3, 5), new DateTime(2024, 3, 5));

                Assert.Equal(3, selected.Count);
                Assert.Equal(new DateTime(2024, 3, 5), DateTime.Parse(deselected.Single()));
                // The form changes the given collection in place rather than replacing it.
                Assert.Same(dates, form.SelectedDates);
                // The deselected day is removed, the other year's day stays first, and the new
                // days are appended in order.
                Assert.Equal(new[] { new DateTime(2025, 1, 1), new DateTime(2024, 3, 10), new DateTime(2024, 3, 11), new DateTime(2024, 3, 12) }, dates);
            }
        }

        [Fact]
        public void ChangingTheYear_KeepsTheStoredDates_AndShowsThoseOfTheNewYear()
        {
            using (var form = new SpecificCoverageEditForm())
            {
                form.CurrentYear = 2024;
                form.SelectedDates = new Collection<DateTime> { new DateTime(2024, 1, 1), new DateTime(2025, 1, 1) };

                form.CurrentYear = 2025;
                // The new year's first day is already stored, so it shows as selected and this
                // click deselects it.
                Drag(Month(form, 1), new DateTime(2025, 1, 1), new DateTime(2025, 1, 1));

                Assert.Equal(2025, Month(form, 1).ActiveMonth.Year);
                // Only the earlier year's date remains, because switching years kept it.
                Assert.Equal(new[] { new DateTime(2024, 1, 1) }, form.SelectedDates);
            }
        }

        static MonthCalendar Month(SpecificCoverageEditForm form, int month)
        {
            // Single throws unless there is exactly one yearly calendar and exactly one matching
            // month.
            YearlyCalendar calendar = form.Controls.OfType<YearlyCalendar>().Single();
            return calendar.Controls.OfType<MonthCalendar>().Single(c => c.ActiveMonth.Month == month);
        }

        static void Drag(MonthCalendar calendar, DateTime from, DateTime to)
        {
            Mouse(calendar, "OnMouseDown", calendar.DayRectangle(from));
            Mouse(calendar, "OnMouseUp", calendar.DayRectangle(to));
        }

        static void Mouse(Control control, string method, System.Drawing.Rectangle cell)
        {
            // An empty rectangle means the day is not shown in this month calendar.
            Assert.False(cell.IsEmpty);
            var args = new MouseEventArgs(MouseButtons.Left, 1, cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0);
            // OnMouseDown and OnMouseUp are protected on Control, so they are looked up as
            // non-public instance methods and invoked directly.
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { args });
        }
    }
}
