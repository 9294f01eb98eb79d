/*
 * Builds the app's typed REST clients with Refit and keeps them in static properties, which stay
 * null until Create runs. Create makes one HttpClient behind a delegating handler and gives it,
 * with one Newtonsoft-based serializer setting, to every client, so all calls share the base
 * address and the handler's checks. The handler turns a failed host lookup into an
 * HttpRequestException carrying a known message. It turns a 401 or 403 answer into a sign-in
 * redirect message followed by an exception.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using BeldaRo.Abstractions;
using BeldaRo.Data.Media;
using BeldaRo.Data.Senders;
using BeldaRo.Helpers;
using Refit;
using Xamarin.Forms;

namespace BeldaRo.Data
{
	public static class RestApiClient
	{
		public static INotificationsApiService NotificationApiService { get; set; }

		public static IConfigurationApiService ConfigurationApiService { get; set; }

		public static IMediaApiService MediaApiService { get; set; }

		public static IPayersApiService PayersApiService { get; set; }

		public static IPaymentsApiService PaymentsApiService { get; set; }

		public static IPricingApiService PricingApiServiceTest { get; set; }

		public static IPricingApiService PricingApiService { get; set; }

		public static IRecipientsApiService RecipientsApiService { get; set; }

		public static ISendersApiService SendersApiService { get; set; }

		public static IUserApiService UserApiServiceTest { get; set; }

		public static IUserApiService UserApiService { get; set; }

		public static IWireApiService WireApiService { get; set; }

		/// <summary>
		/// Creates every client on one HttpClient with the given base address.
		/// </summary>
		public static void Create(string baseUrl)
		{
			// The chain runs UnauthorizedHandler first, then the platform HttpClientHandler that
			// does the actual send; every client built below reuses this one instance.
			var client = new HttpClient(new UnauthorizedHandler { InnerHandler = new HttpClientHandler() }) { BaseAddress = new Uri(baseUrl) };
			var settings = new RefitSettings(new NewtonsoftJsonContentSerializer());
			NotificationApiService = RestService.For<INotificationsApiService>(client, settings);
			ConfigurationApiService = RestService.For<IConfigurationApiService>(client, settings);
			MediaApiService = RestService.For<IMediaApiService>(client, settings);
			PayersApiService = RestService.For<IPayersApiService>(client, settings);
			PaymentsApiService = RestService.For<IPaymentsApiService>(client, settings);
			// The test and regular pricing properties start as the same client object, but each is
			// its own property, so setting one later leaves the other unchanged.
			PricingApiServiceTest = PricingApiService = RestService.For<IPricingApiService>(client, settings);
			RecipientsApiService = RestService.For<IRecipientsApiService>(client, settings);
			SendersApiService = RestService.For<ISendersApiService>(client, settings);
			// Same sharing as for pricing: both user properties refer to one client until either
			// is reassigned.
			UserApiServiceTest = UserApiService = RestService.For<IUserApiService>(client, settings);
			WireApiService = RestService.For<IWireApiService>(client, settings);
		}

		/// <summary>
		/// On a 401 or 403 answer, sends the shell to sign-in and fails the call with the message
		/// the catch blocks look for; so too when the backend's host is not found.
		/// </summary>
		private class UnauthorizedHandler : DelegatingHandler
		{
			/// <summary>
			/// Any exception other than a host-not-found socket failure passes up unchanged, and
			/// every status besides 401 and 403, including other error codes, is returned for the
			/// caller to handle.
			/// </summary>
			protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
			{
				HttpResponseMessage response;
				try
				{
					response = await base.SendAsync(request, cancellationToken);
				}
				catch (HttpRequestException e) when (e.InnerException is SocketException socket && socket.SocketErrorCode == SocketError.HostNotFound)
				{
					// The phone's network stack words a failed host lookup so; this machine's words differ.
					throw new HttpRequestException(SomethingWentWrongAlertHelper.NoSuchHostIsKnow, e);
				}

				if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
				{
					// The redirect message goes out before the throw so subscribers can navigate
					// even though the calling request still fails; 401 and 403 both end in the
					// same exception text.
					MessagingCenter.Send<string>("Redirect", "RedirectUnAuthorized");
					throw new HttpRequestException("403 - Unauthorized");
				}

				return response;
			}
		}
	}
}
