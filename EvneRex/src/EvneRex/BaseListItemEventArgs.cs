/*
 * Event data naming a list item and the position it had when the change happened; ItemRemoved uses
 * it.
 */
using System;

namespace EvneRex
{
    public class BaseListItemEventArgs<T> : EventArgs
    {
        #region Properties

        public T Item { get; set; }
        public int Position { get; set; }

        #endregion
    }
}
