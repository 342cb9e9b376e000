/*
 * One callback that hands over a list of MacroControllerObjectAction items.
 */
using System.Collections.Generic;

namespace EvneRex
{
    public interface IMacroView
    {
        void OnMacroExpandClick(List<Veltelio.MacroControllerObjectAction> macros);
    }
}
