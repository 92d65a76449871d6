/*
 * Checks a macro map object through its saved form and through its update batching. One test
 * writes a fully set object to XML and reads it into a fresh instance, which must come back equal,
 * valid and linked to the same macro. Another gives it text that is not the object's data and
 * expects a refusal that leaves the instance invalid and with nothing to prefetch. The last nests
 * BeginUpdate and EndUpdate calls and counts the Invalidated events raised.
 */
using System;
using System.Linq;
using System.Windows;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;
using Xunit;

namespace Lantedor.Tests.PlatformMaps
{
    public class MapObjectTests
    {
        [Fact]
        public void SavedMapObject_ReadsBackItsPlaceLinkAndOwnValues()
        {
            Guid macro = Guid.NewGuid();
            var saved = new MOMacro
            {
                Link = macro,
                Latitude = 45.5,
                Longitude = -73.57,
                RelativeWidth = 0.01,
                RelativeHeight = 0.02,
                Rotation = 30,
                Scale = new Point(2, 2),
                ZIndex = 4,
                ExecutionContext = "<ExecutionContext />",
                UseExecutionContext = true
            };

            string xml = saved.Serialize(Guid.Empty);
            var read = new MOMacro();
            // The reader takes the saved object's Guid before reading, so the Equals check below
            // compares two objects that share an identity.
            read.SetInitialParameters(saved.Guid, Guid.NewGuid());

            Assert.True(read.Deserialize(Guid.Empty, xml));
            Assert.True(read.Equals(saved));
            Assert.True(read.IsValid());
            Assert.Equal("<ExecutionContext />", read.ExecutionContext);
            Assert.True(read.UseExecutionContext);
            // Prefetch yields the linked entity as a single entry whose Guid is the macro set as
            // Link.
            Assert.Equal(macro, read.Prefetch().Single().Guid);
        }

        [Fact]
        public void Deserialize_RefusesTextThatIsNotTheObjectsData()
        {
            var macro = new MOMacro();

            // Both a foreign element and empty text are refused, and a failed read must not leave
            // the object valid.
            Assert.False(macro.Deserialize(Guid.Empty, "<Device />"));
            Assert.False(macro.Deserialize(Guid.Empty, string.Empty));
            Assert.False(macro.IsValid());
            Assert.Empty(macro.Prefetch());
        }

        [Fact]
        public void EndUpdate_RaisesInvalidatedOnceForNestedUpdates()
        {
            var macro = new MOMacro();
            int raised = 0;
            macro.Invalidated += (s, e) => raised++;

            macro.BeginUpdate(true);
            macro.BeginUpdate(true);
            // Two BeginUpdate calls nest, so the first EndUpdate only closes the inner one and
            // nothing is raised yet.
            macro.EndUpdate();
            Assert.Equal(0, raised);
            macro.EndUpdate();
            // This third EndUpdate has no BeginUpdate to match, and the count staying at one shows
            // it raises no extra event.
            macro.EndUpdate();

            Assert.Equal(1, raised);
        }
    }
}
