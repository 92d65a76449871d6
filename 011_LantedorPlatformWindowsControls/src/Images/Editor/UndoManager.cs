/*
 * Undo and redo history built on two stacks of T snapshots. AddUndo pushes a snapshot and drops
 * all redo history. Undo and Redo each swap the caller's current snapshot with the top of the
 * opposite stack, and return null when that stack is empty. Availability events fire when a stack
 * is left with zero or one entry, so listeners can enable or disable their commands.
 */
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Windows.Controls.Images.Editor
{
	internal class UndoManager<T>
		where T : class
	{
		#region Members

		/// <summary>
		/// Filled by Undo with the snapshot that was current at that time, and emptied by Redo,
		/// AddUndo, ClearRedo and Reset.
		/// </summary>
		private readonly Stack<T> m_redos; // Undos that have happened.
		private readonly Stack<T> m_undos; // Undos that could happen.

		#endregion Members

		#region Properties

		public int NumberOfUndo
		{
			get { return m_undos.Count; }
		}

		#endregion Properties

		#region Events

		public event EventHandler<AvailabilityChangedEventArgs> RedoAvailabilityChanged;

		public event EventHandler<AvailabilityChangedEventArgs> UndoAvailabilityChanged;

		#endregion Events

		#region Constructors

		public UndoManager()
		{
			m_undos = new Stack<T>();
			m_redos = new Stack<T>();
		}

		#endregion Constructors

		#region Methods

		#region Protected Routines

		protected void OnRedoAvailabilityChanged(AvailabilityChangedEventArgs args)
		{
			if (RedoAvailabilityChanged != null)
			{
				RedoAvailabilityChanged(this, args);
			}
		}

		protected void OnUndoAvailabilityChanged(AvailabilityChangedEventArgs args)
		{
			if (UndoAvailabilityChanged != null)
			{
				UndoAvailabilityChanged(this, args);
			}
		}

		#endregion Protected Routines

		#region Public Routines

		/// <summary>
		/// A new edit makes the redo branch unreachable, so it is cleared before availability is
		/// re-evaluated.
		/// </summary>
		public void AddUndo(T undoableSource)
		{
			m_undos.Push(undoableSource);
			m_redos.Clear();
			UpdateAvailability();
		}

		/// <summary>
		/// Example: undos [A], current B. Undo(B) returns A and pushes B onto redos. Redo(A) then
		/// returns B and pushes A back onto undos.
		/// </summary>
		public T Redo(T currentSource)
		{
			T result = default(T);

			if (m_redos.Count > 0)
			{
				result = m_redos.Pop();
				m_undos.Push(currentSource);
				UpdateAvailability();
			}

			return result;
		}

		/// <summary>
		/// Raises both events with false without checking whether the stacks already held any
		/// entries.
		/// </summary>
		public void Reset()
		{
			m_undos.Clear();
			m_redos.Clear();

			OnUndoAvailabilityChanged(new AvailabilityChangedEventArgs(false));
			OnRedoAvailabilityChanged(new AvailabilityChangedEventArgs(false));
		}

		public void ClearRedo()
		{
			m_redos.Clear();
			UpdateAvailability();
		}

		public T Undo(T currentSource)
		{
			T result = default(T);

			if (m_undos.Count > 0)
			{
				result = m_undos.Pop();
				m_redos.Push(currentSource);
				UpdateAvailability();
			}

			return result;
		}

		#endregion Public Routines

		/// <summary>
		/// Only counts of 0 or 1 raise events. Going from one to two entries is silent, while
		/// dropping from two to one raises true again, so listeners see repeated true
		/// notifications.
		/// </summary>
		private void UpdateAvailability()
		{
			switch (m_undos.Count)
			{
				case 0:
					OnUndoAvailabilityChanged(new AvailabilityChangedEventArgs(false));
					break;
				case 1:
					OnUndoAvailabilityChanged(new AvailabilityChangedEventArgs(true));
					break;
			}

			switch (m_redos.Count)
			{
				case 0:
					OnRedoAvailabilityChanged(new AvailabilityChangedEventArgs(false));
					break;
				case 1:
					OnRedoAvailabilityChanged(new AvailabilityChangedEventArgs(true));
					break;
			}
		}

		#endregion Methods
	}

	#region Helper classes

	#region Event Arguments

	internal class AvailabilityChangedEventArgs : EventArgs
	{
		#region Properties

		public bool IsAvailable { get; private set; }

		#endregion Properties

		#region Constructors

		public AvailabilityChangedEventArgs(bool isAvailable)
		{
			IsAvailable = isAvailable;
		}

		#endregion Constructors
	}

	#endregion Event Arguments

	#endregion Helper classes
}
