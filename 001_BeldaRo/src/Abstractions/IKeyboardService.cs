/*
 * Exposes keyboard visibility as two parameterless-data events, one for shown and one for hidden.
 */
using System;

namespace BeldaRo.Abstractions
{

    public interface IKeyboardService
    {
        event EventHandler KeyboardIsShown;

        event EventHandler KeyboardIsHidden;
    }
}
