/*
 * Lets a page report go-back flags by key and run its own back navigation.
 */
using System.Collections.Generic;

namespace BeldaRo.Views.Interface
{
    public interface IBackPage
    {
        Dictionary<string, bool> isDefaultGoBack();

        void executeGoBack();
    }
}
