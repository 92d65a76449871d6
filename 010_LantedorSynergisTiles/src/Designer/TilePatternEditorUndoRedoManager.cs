/*
 * Keeps undo and redo history for the tile pattern designer as two stacks of presenter-list
 * snapshots and exposes their availability as bindable flags. Callers push and pop the stacks
 * directly and must then call EvaluateUndoRedoAvailability, because stack changes alone never
 * update the flags.
 */
using System.Collections.Generic;
using System.Windows;

namespace Lantedor.Synergis.Tiles.Designer
{
    public sealed class TilePatternEditorUndoRedoManager : DependencyObject
    {
        private readonly Stack<List<PatternDesignerTilePresenter>> m_redoStack = new Stack<List<PatternDesignerTilePresenter>>();

        private readonly Stack<List<PatternDesignerTilePresenter>> m_undoStack = new Stack<List<PatternDesignerTilePresenter>>();

        public bool CanRedo
        {
            get { return (bool)GetValue(CanRedoProperty); }
            set { SetValue(CanRedoProperty, value); }
        }

        public bool CanUndo
        {
            get { return (bool)GetValue(CanUndoProperty); }
            set { SetValue(CanUndoProperty, value); }
        }

        public Stack<List<PatternDesignerTilePresenter>> RedoStack
        {
            get { return m_redoStack; }
        }

        public Stack<List<PatternDesignerTilePresenter>> UndoStack
        {
            get { return m_undoStack; }
        }

        public static readonly DependencyProperty CanRedoProperty =
            DependencyProperty.Register("CanRedo", typeof(bool), typeof(TilePatternEditorUndoRedoManager),
            new PropertyMetadata(false));

        public static readonly DependencyProperty CanUndoProperty =
            DependencyProperty.Register("CanUndo", typeof(bool), typeof(TilePatternEditorUndoRedoManager),
            new PropertyMetadata(false));

        /// <summary>
        /// With two snapshots on the undo stack and an empty redo stack, CanUndo becomes true and
        /// CanRedo false.
        /// </summary>
        public void EvaluateUndoRedoAvailability()
        {
            CanUndo = UndoStack.Count > 0;
            CanRedo = RedoStack.Count > 0;
        }
    }
}
