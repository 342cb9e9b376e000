/*
 * One callback carrying binary inputs, a title string and an EvneRex.BinaryType.
 */
using System.Collections.Generic;

namespace EvneRex
{
    public interface IStatusView
    {
        void OnStatusExpandClick(List<Veltelio.BinaryInput> statuses, string title, EvneRex.BinaryType inputType);
    }
}
