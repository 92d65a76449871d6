using System.Collections.Generic;
using Lantedor.Platform.Windows.Controls.Images.Editor;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsControls.Widgets
{
    public class UndoManagerTests
    {
        [Fact]
        public void UndoAndRedo_HandBackTheSourcesInTurn()
        {
            var manager = new UndoManager<string>();
            manager.AddUndo("first");
            manager.AddUndo("second");

            Assert.Equal("second", manager.Undo("third"));
            Assert.Equal("first", manager.Undo("second"));
            Assert.Null(manager.Undo("first"));
            Assert.Equal("second", manager.Redo("first"));
            Assert.Equal(1, manager.NumberOfUndo);
        }

        [Fact]
        public void AvailabilityIsToldWhenAStackEmptiesOrFills_AndANewUndoDropsTheRedos()
        {
            var manager = new UndoManager<string>();
            var undo = new List<bool>();
            var redo = new List<bool>();
            manager.UndoAvailabilityChanged += (s, e) => undo.Add(e.IsAvailable);
            manager.RedoAvailabilityChanged += (s, e) => redo.Add(e.IsAvailable);

            manager.AddUndo("first");
            manager.Undo("second");
            manager.AddUndo("third");

            Assert.Equal(new[] { true, false, true }, undo);
            Assert.Equal(new[] { false, true, false }, redo);
            Assert.Null(manager.Redo("fourth"));
        }
    }
}
