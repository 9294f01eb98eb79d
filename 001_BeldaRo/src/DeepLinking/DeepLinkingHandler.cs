/*
 * Satisfies IDeepLinkingHandler without acting on links: it keeps the navigation object it is
 * given, completes every app link request at once and ignores reported errors.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeldaRo.Abstractions;
using Xamarin.Forms;

namespace BeldaRo.DeepLinking
{
    public class DeepLinkingHandler : IDeepLinkingHandler
    {
        private readonly INavigation _navigationService;

        public DeepLinkingHandler(INavigation navigationService)
        {
            _navigationService = navigationService;
        }
        public Task OnAppLinkRequestAsync(IDictionary<string, object> arguments)
        {
            return Task.CompletedTask;
        }

        public void OnAppLinkRequestError(string errorMessage, int errorCode)
        {
        }
    }
}
