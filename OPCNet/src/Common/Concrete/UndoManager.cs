/*
 * Records undo actions on a stack: each recording call pushes a closure that reverses one edit,
 * and Undo pops and runs the latest. Every push, undo or clear raises Changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OPCNet.Common.Interfaces;

namespace OPCNet.Common.Concrete
{
	public class UndoManager : IUndoManager
	{
		private readonly Stack<Action> _undoActions = new Stack<Action>();

		public bool CanUndo => _undoActions.Count > 0;

		public event EventHandler Changed;

		public void AddElement(IList collection, object element)
		{
			Push(() => collection.Remove(element));
		}

		public void RemoveElement(IList collection, object element, int index)
		{
			// The index is clamped to the count; index 5 in a list that now holds 3 inserts at the
			// end, at position 3.
			Push(() => collection.Insert(Math.Min(index, collection.Count), element));
		}

		public void ChangeProperty(object target, string propertyName, object oldValue, Action restoreReplaced = null)
		{
			// The property is looked up at recording time; on undo, restoreReplaced runs before
			// the old value is set back.
			var property = target.GetType().GetProperty(propertyName);
			Push(() =>
			{
				restoreReplaced?.Invoke();
				property.SetValue(target, oldValue);
			});
		}

		public void Undo()
		{
			if (!CanUndo) return;
			_undoActions.Pop()();
			Changed?.Invoke(this, EventArgs.Empty);
		}

		public void Clear()
		{
			_undoActions.Clear();
			Changed?.Invoke(this, EventArgs.Empty);
		}

		private void Push(Action undo)
		{
			_undoActions.Push(undo);
			Changed?.Invoke(this, EventArgs.Empty);
		}
	}
}
