/*
 * Scroll listener that forwards every scroll event of a RecyclerView to one callback, ignoring the
 * scroll distances; a null callback does nothing.
 */
using System;
using AndroidX.RecyclerView.Widget;

namespace EvneRex
{
	public class RecyclerViewOnScrollListener : RecyclerView.OnScrollListener
	{
		private Action _action;

		public RecyclerViewOnScrollListener(Action action)
		{
			this._action = action;
		}

		public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
		{
			base.OnScrolled(recyclerView, dx, dy);
			_action?.Invoke();
		}
	}
}
