/*
 * Contract for app links: an async handler receives the link's arguments as a dictionary, and a
 * separate one gets an error message and code.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BeldaRo.Abstractions
{
    public interface IDeepLinkingHandler
    {

        Task OnAppLinkRequestAsync(IDictionary<string, object> arguments);

        void OnAppLinkRequestError(string errorMessage, int errorCode);
    }
}
