/*
 * Event data for a swap in the list: FromItem started at FromPosition and ToItem at ToPosition,
 * and after the swap each sits at the other's position.
 */
using System;

namespace EvneRex
{
    public class BaseListItemMovedEventArgs<T> : EventArgs
    {
        #region Properties

        public T FromItem { get; set; }
        public int FromPosition { get; set; }

        public T ToItem { get; set; }
        public int ToPosition { get; set; }

        #endregion
    }
}
