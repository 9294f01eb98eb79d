using BeldaRo.Abstractions;
using BeldaRo.Data.Media;
using BeldaRo.Data.Senders;
using Refit;

namespace BeldaRo.Data
{
	/// <summary>
	/// Shared holder for the backend service clients; every property starts null until assigned,
	/// and any caller reading one before that gets null.
	/// </summary>
	public static class RestApiClient
	{
		public static INotificationsApiService NotificationApiService { get; set; }

		public static IConfigurationApiService ConfigurationApiService { get; set; }

		public static IMediaApiService MediaApiService { get; set; }

		public static IPayersApiService PayersApiService { get; set; }

		public static IPaymentsApiService PaymentsApiService { get; set; }

		/// <summary>
		/// Kept beside PricingApiService as a second, separately assigned client of the same
		/// interface.
		/// </summary>
		public static IPricingApiService PricingApiServiceTest { get; set; }

		public static IPricingApiService PricingApiService { get; set; }

		public static IRecipientsApiService RecipientsApiService { get; set; }

		public static ISendersApiService SendersApiService { get; set; }

		public static IUserApiService UserApiServiceTest { get; set; }

		public static IUserApiService UserApiService { get; set; }

		public static IWireApiService WireApiService { get; set; }
	}
}
