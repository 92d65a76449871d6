/*
 * Checks UndoManager<T> on strings: Undo and Redo take the current state and return the state to
 * show, and AddUndo records a state and discards what could be redone.
 */
using System.Collections.Generic;
using Lantedor.Platform.Windows.Controls.Images.Editor;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsControls.Root
{
    public class UndoManagerTests
    {
        [Fact]
        public void UndoAndRedo_WalkTheEditHistory_AndANewEditDropsWhatWasUndone()
        {
            var history = new UndoManager<string>();
            history.AddUndo("original");
            history.AddUndo("brighter");

            // Undoing returns brighter, then original, then null once nothing is left. The null
            // step adds nothing to the redo history, so Redo returns brighter.
            Assert.Equal("brighter", history.Undo("contrasted"));
            Assert.Equal("original", history.Undo("brighter"));
            Assert.Null(history.Undo("original"));
            Assert.Equal("brighter", history.Redo("original"));

            history.AddUndo("blurred");
            Assert.Null(history.Redo("blurred"));
            // The undo history holds original, pushed back by Redo, and blurred.
            Assert.Equal(2, history.NumberOfUndo);
        }

        [Fact]
        public void TheButtons_AreToldWhenUndoAndRedoBecomeAvailable_OrNot()
        {
            var history = new UndoManager<string>();
            var undo = new List<bool>();
            var redo = new List<bool>();
            history.UndoAvailabilityChanged += (sender, e) => undo.Add(e.IsAvailable);
            history.RedoAvailabilityChanged += (sender, e) => redo.Add(e.IsAvailable);

            history.AddUndo("original");
            history.Undo("edited");
            history.Redo("original");
            history.Reset();

            // Every call raises both events, even when availability is unchanged; Reset, for
            // example, reports redo unavailable again.
            Assert.Equal(new[] { true, false, true, false }, undo);
            Assert.Equal(new[] { false, true, false, false }, redo);
        }
    }
}
